/*
 * Makes the unrouted ends of a four-ended fitting follow the sizes and type names of its routed
 * ends. For each end, a non-null route item stands for its replacement, and a null one means the
 * end keeps its original item. ReplaceShape_AddChainedItem picks the route item or the original
 * for one end. ReplaceShape_GetChainedItemsAndAlter collects the four picks in order, then resizes
 * and relabels the unrouted entries from the routed ones. ReplaceShape_RemakeAttributeSameSizeCopy
 * separately copies a route size onto unrouted ends whose size matched the routed end's original
 * size. Every change is made in place on the passed items and their Size objects.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility {
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute {
		/// <summary>
		/// Each end with a route item acts as a source. Any other end that has no route item, has
		/// the same size category and has a size that Size.IsEquals judges equal to the source
		/// end's original size gets its Size copied from the source route size. It is then passed
		/// to SwapRectDuctSize with that route's Normal and YVector. When checkCategory is true,
		/// only targets whose size is a pipe type are touched. Sources run in order 0 to 3, so a
		/// target rewritten by an earlier source is compared by its new size later.
		/// </summary>
		private void ReplaceShape_RemakeAttributeSameSizeCopy(ChainedItem item0, ChainedItem item1, ChainedItem item2, ChainedItem item3, ChainedItem routeitem0, ChainedItem routeitem1, ChainedItem routeitem2, ChainedItem routeitem3, [MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool checkCategory) {
			ValleLia.Math.Point point;
			ValleLia.Math.Point point2;
			ValleLia.Math.Point point3;
			ValleLia.Math.Point point4;
			ValleLia.Math.Point point5;
			ValleLia.Math.Point point6;
			ValleLia.Math.Point point7;
			ValleLia.Math.Point point8;
			ValleLia.Math.Point point9;
			ValleLia.Math.Point point10;
			ValleLia.Math.Point point11;
			ValleLia.Math.Point point12;
			if (routeitem0 != null && routeitem0.Size != null && item0 != null && item0.Size != null) {
				if (routeitem1 == null && item1 != null) {
					Size size23 = item1.Size;
					// The category test comes first, then Size.IsEquals using the size table from
					// the document settings.
					if (size23 != null && (!checkCategory || size23.IsPipeType()) && item0.Size.Category == item1.Size.Category && item0.Size.IsEquals(item1.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item1.Size.Copy(routeitem0.Size);
						point = routeitem0.YVector;
						item1.SwapRectDuctSize(routeitem0.Normal, point);
					}
				}
				if (routeitem2 == null && item2 != null) {
					Size size24 = item2.Size;
					if (size24 != null && (!checkCategory || size24.IsPipeType()) && item0.Size.Category == item2.Size.Category && item0.Size.IsEquals(item2.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item2.Size.Copy(routeitem0.Size);
						point2 = routeitem0.YVector;
						item2.SwapRectDuctSize(routeitem0.Normal, point2);
					}
				}
				if (routeitem3 == null && item3 != null) {
					Size size25 = item3.Size;
					if (size25 != null && (!checkCategory || size25.IsPipeType()) && item0.Size.Category == item3.Size.Category && item0.Size.IsEquals(item3.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item3.Size.Copy(routeitem0.Size);
						point3 = routeitem0.YVector;
						item3.SwapRectDuctSize(routeitem0.Normal, point3);
					}
				}
			}
			// Source end 1: item2 or item3 may already hold route 0's size from the block above
			// and are compared with that value.
			if (routeitem1 != null && routeitem1.Size != null && item1 != null && item1.Size != null) {
				if (routeitem0 == null && item0 != null) {
					Size size26 = item0.Size;
					if (size26 != null && (!checkCategory || size26.IsPipeType()) && item1.Size.Category == item0.Size.Category && item1.Size.IsEquals(item0.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item0.Size.Copy(routeitem1.Size);
						point4 = routeitem1.YVector;
						item0.SwapRectDuctSize(routeitem1.Normal, point4);
					}
				}
				if (routeitem2 == null && item2 != null) {
					Size size27 = item2.Size;
					if (size27 != null && (!checkCategory || size27.IsPipeType()) && item1.Size.Category == item2.Size.Category && item1.Size.IsEquals(item2.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item2.Size.Copy(routeitem1.Size);
						point5 = routeitem1.YVector;
						item2.SwapRectDuctSize(routeitem1.Normal, point5);
					}
				}
				if (routeitem3 == null && item3 != null) {
					Size size28 = item3.Size;
					if (size28 != null && (!checkCategory || size28.IsPipeType()) && item1.Size.Category == item3.Size.Category && item1.Size.IsEquals(item3.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item3.Size.Copy(routeitem1.Size);
						point6 = routeitem1.YVector;
						item3.SwapRectDuctSize(routeitem1.Normal, point6);
					}
				}
			}
			// From source end 2, ends 0 and 1 change only together. Both must be unrouted, of the
			// same category and equal in size, or neither is touched. Example: with a route only
			// on end 2, if end 0 matches but end 1 differs, both keep their sizes, while end 3 is
			// still checked on its own.
			if (routeitem2 != null && routeitem2.Size != null && item2 != null && item2.Size != null) {
				bool end0Matches = false;
				bool end1Matches = false;
				if (routeitem0 == null && item0 != null) {
					Size size29 = item0.Size;
					if (size29 != null && (!checkCategory || size29.IsPipeType()) && item2.Size.Category == item0.Size.Category) {
						bool newEnd0Matches;
						if (!item2.Size.IsEquals(item0.Size, Size.GetSizeTable(base.DocumentSettings))) {
							newEnd0Matches = end0Matches;
						} else {
							newEnd0Matches = true;
						}
						end0Matches = newEnd0Matches;
					}
				}
				if (routeitem1 == null && item1 != null) {
					Size size30 = item1.Size;
					if (size30 != null && (!checkCategory || size30.IsPipeType()) && item2.Size.Category == item1.Size.Category) {
						bool newEnd1Matches;
						if (!item2.Size.IsEquals(item1.Size, Size.GetSizeTable(base.DocumentSettings))) {
							newEnd1Matches = end1Matches;
						} else {
							newEnd1Matches = true;
						}
						end1Matches = newEnd1Matches;
					}
				}
				// Both flags true implies item0 and item1 are non-null, because each flag can only
				// become true inside its own null check.
				if (end0Matches && end1Matches) {
					item0.Size.Copy(routeitem2.Size);
					point7 = routeitem2.YVector;
					item0.SwapRectDuctSize(routeitem2.Normal, point7);
					item1.Size.Copy(routeitem2.Size);
					point8 = routeitem2.YVector;
					item1.SwapRectDuctSize(routeitem2.Normal, point8);
				}
				if (routeitem3 == null && item3 != null) {
					Size size31 = item3.Size;
					if (size31 != null && (!checkCategory || size31.IsPipeType()) && item2.Size.Category == item3.Size.Category && item2.Size.IsEquals(item3.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item3.Size.Copy(routeitem2.Size);
						point9 = routeitem2.YVector;
						item3.SwapRectDuctSize(routeitem2.Normal, point9);
					}
				}
			}
			// Mirrors the end 2 block with end 3 as the source. It runs afterwards, so ends 0 and
			// 1 rewritten there are compared here by their new sizes.
			if (routeitem3 != null && routeitem3.Size != null && item3 != null && item3.Size != null) {
				bool end0Matches = false;
				bool end1Matches = false;
				if (routeitem0 == null && item0 != null) {
					Size size32 = item0.Size;
					if (size32 != null && (!checkCategory || size32.IsPipeType()) && item3.Size.Category == item0.Size.Category) {
						bool newEnd0Matches;
						if (!item3.Size.IsEquals(item0.Size, Size.GetSizeTable(base.DocumentSettings))) {
							newEnd0Matches = end0Matches;
						} else {
							newEnd0Matches = true;
						}
						end0Matches = newEnd0Matches;
					}
				}
				if (routeitem1 == null && item1 != null) {
					Size size33 = item1.Size;
					if (size33 != null && (!checkCategory || size33.IsPipeType()) && item3.Size.Category == item1.Size.Category) {
						bool newEnd1Matches;
						if (!item3.Size.IsEquals(item1.Size, Size.GetSizeTable(base.DocumentSettings))) {
							newEnd1Matches = end1Matches;
						} else {
							newEnd1Matches = true;
						}
						end1Matches = newEnd1Matches;
					}
				}
				if (end0Matches && end1Matches) {
					item0.Size.Copy(routeitem3.Size);
					point10 = routeitem3.YVector;
					item0.SwapRectDuctSize(routeitem3.Normal, point10);
					item1.Size.Copy(routeitem3.Size);
					point11 = routeitem3.YVector;
					item1.SwapRectDuctSize(routeitem3.Normal, point11);
				}
				if (routeitem2 == null && item2 != null) {
					Size size34 = item2.Size;
					if (size34 != null && (!checkCategory || size34.IsPipeType()) && item3.Size.Category == item2.Size.Category && item3.Size.IsEquals(item2.Size, Size.GetSizeTable(base.DocumentSettings))) {
						item2.Size.Copy(routeitem3.Size);
						point12 = routeitem3.YVector;
						item2.SwapRectDuctSize(routeitem3.Normal, point12);
					}
				}
			}
			// Keeps this instance reachable until the method returns.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns a new collection holding, for each end in order, its route item or else its
		/// original item, and adjusts those entries in place.
		/// </summary>
		private ChainedItems ReplaceShape_GetChainedItemsAndAlter(ChainedItem item0, ChainedItem item1, ChainedItem item2, ChainedItem item3, ChainedItem routeitem0, ChainedItem routeitem1, ChainedItem routeitem2, ChainedItem routeitem3, FacilityEntity fentity) {
			ChainedItems chainedItems = new ChainedItems();
			// When the facility entity reports IsChainedItemChangeDuctPartsByRouteMaterial, route
			// items are added unchanged, and the resize and type-name passes below are skipped.
			if (IsChainedItemChangeDuctPartsByRouteMaterial(fentity)) {
				this.ReplaceShape_AddChainedItem(chainedItems, item0, routeitem0, true);
				this.ReplaceShape_AddChainedItem(chainedItems, item1, routeitem1, true);
				this.ReplaceShape_AddChainedItem(chainedItems, item2, routeitem2, true);
				this.ReplaceShape_AddChainedItem(chainedItems, item3, routeitem3, true);
				return chainedItems;
			}
			this.ReplaceShape_AddChainedItem(chainedItems, item0, routeitem0, false);
			this.ReplaceShape_AddChainedItem(chainedItems, item1, routeitem1, false);
			this.ReplaceShape_AddChainedItem(chainedItems, item2, routeitem2, false);
			this.ReplaceShape_AddChainedItem(chainedItems, item3, routeitem3, false);

			// Resize pass, which reads entries 1 to 4 as ends 0 to 3. A routed end is a source
			// only if its route size is neither circle nor rect duct and differs from its original
			// size. Unrouted ends whose category equals the source's original category are then
			// set to the source entry's size, converted by ExchangeSizeCategory into their own
			// category. Ends numbered after the source are set when Size.IsExceed(target, source)
			// holds, and ends before it when Size.IsLess(target, source) holds.
			if (chainedItems[1] != null && routeitem0 != null && chainedItems[1].Size != null && !chainedItems[1].Size.IsCircleDuctType() && !chainedItems[1].Size.IsRectDuctType() && item0 != null && item0.Size != null
				&& !item0.Size.IsEquals(routeitem0.Size, Size.GetSizeTable(base.DocumentSettings))) {
				if (chainedItems[2] != null && routeitem1 == null && chainedItems[2].Size != null
					&& Size.IsExceed(chainedItems[2].Size, chainedItems[1].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item0.Size.Category == chainedItems[2].Size.Category) {
					// The target keeps its own category, and only the size value comes from the
					// source.
					chainedItems[2].Size.Set(chainedItems[1].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[2].Size.Category));
				}
				if (chainedItems[3] != null && routeitem2 == null && chainedItems[3].Size != null
					&& Size.IsExceed(chainedItems[3].Size, chainedItems[1].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item0.Size.Category == chainedItems[3].Size.Category) {
					chainedItems[3].Size.Set(chainedItems[1].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[3].Size.Category));
				}
				if (chainedItems[4] != null && routeitem3 == null && chainedItems[4].Size != null
					&& Size.IsExceed(chainedItems[4].Size, chainedItems[1].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item0.Size.Category == chainedItems[4].Size.Category) {
					chainedItems[4].Size.Set(chainedItems[1].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[4].Size.Category));
				}
			}
			// Example: a route only on end 1 tests entry 1 with IsLess and entries 3 and 4 with
			// IsExceed.
			if (chainedItems[2] != null && routeitem1 != null && chainedItems[2].Size != null && !chainedItems[2].Size.IsCircleDuctType() && !chainedItems[2].Size.IsRectDuctType() && item1 != null && item1.Size != null
				&& !item1.Size.IsEquals(routeitem1.Size, Size.GetSizeTable(base.DocumentSettings))) {
				if (chainedItems[1] != null && routeitem0 == null && chainedItems[1].Size != null
					&& Size.IsLess(chainedItems[1].Size, chainedItems[2].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item1.Size.Category == chainedItems[1].Size.Category) {
					chainedItems[1].Size.Set(chainedItems[2].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[1].Size.Category));
				}
				if (chainedItems[3] != null && routeitem2 == null && chainedItems[3].Size != null
					&& Size.IsExceed(chainedItems[3].Size, chainedItems[2].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item1.Size.Category == chainedItems[3].Size.Category) {
					chainedItems[3].Size.Set(chainedItems[2].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[3].Size.Category));
				}
				if (chainedItems[4] != null && routeitem3 == null && chainedItems[4].Size != null
					&& Size.IsExceed(chainedItems[4].Size, chainedItems[2].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item1.Size.Category == chainedItems[4].Size.Category) {
					chainedItems[4].Size.Set(chainedItems[2].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[4].Size.Category));
				}
			}
			// A target can be set by several sources. Because sources run from 0 to 3, the last
			// one whose test passes decides the final size.
			if (chainedItems[3] != null && routeitem2 != null && chainedItems[3].Size != null && !chainedItems[3].Size.IsCircleDuctType() && !chainedItems[3].Size.IsRectDuctType() && item2 != null && item2.Size != null
				&& !item2.Size.IsEquals(routeitem2.Size, Size.GetSizeTable(base.DocumentSettings))) {
				if (chainedItems[1] != null && routeitem0 == null && chainedItems[1].Size != null
					&& Size.IsLess(chainedItems[1].Size, chainedItems[3].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item2.Size.Category == chainedItems[1].Size.Category) {
					chainedItems[1].Size.Set(chainedItems[3].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[1].Size.Category));
				}
				if (chainedItems[2] != null && routeitem1 == null && chainedItems[2].Size != null
					&& Size.IsLess(chainedItems[2].Size, chainedItems[3].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item2.Size.Category == chainedItems[2].Size.Category) {
					chainedItems[2].Size.Set(chainedItems[3].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[2].Size.Category));
				}
				if (chainedItems[4] != null && routeitem3 == null && chainedItems[4].Size != null
					&& Size.IsExceed(chainedItems[4].Size, chainedItems[3].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item2.Size.Category == chainedItems[4].Size.Category) {
					chainedItems[4].Size.Set(chainedItems[3].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[4].Size.Category));
				}
			}
			if (chainedItems[4] != null && routeitem3 != null && chainedItems[4].Size != null && !chainedItems[4].Size.IsCircleDuctType() && !chainedItems[4].Size.IsRectDuctType() && item3 != null && item3.Size != null
				&& !item3.Size.IsEquals(routeitem3.Size, Size.GetSizeTable(base.DocumentSettings))) {
				if (chainedItems[1] != null && routeitem0 == null && chainedItems[1].Size != null
					&& Size.IsLess(chainedItems[1].Size, chainedItems[4].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item3.Size.Category == chainedItems[1].Size.Category) {
					chainedItems[1].Size.Set(chainedItems[4].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[1].Size.Category));
				}
				if (chainedItems[2] != null && routeitem1 == null && chainedItems[2].Size != null
					&& Size.IsLess(chainedItems[2].Size, chainedItems[4].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item3.Size.Category == chainedItems[2].Size.Category) {
					chainedItems[2].Size.Set(chainedItems[4].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[2].Size.Category));
				}
				if (chainedItems[3] != null && routeitem2 == null && chainedItems[3].Size != null
					&& Size.IsExceed(chainedItems[3].Size, chainedItems[4].Size, Size.GetSizeTable(base.DocumentSettings))
					&& item3.Size.Category == chainedItems[3].Size.Category) {
					chainedItems[3].Size.Set(chainedItems[4].Size.ExchangeSizeCategory(Size.GetSizeTable(base.DocumentSettings), chainedItems[3].Size.Category));
				}
			}

			// Insert type names are copied only when the entity's own chained items report a mixed
			// empty insert type.
			bool isMixedInsertType = fentity.ChainedItems.IsMixedEmptyInsertType();
			// The type-name source is route 0, or route 1 when end 0 has no route. Routes 2 and 3
			// never serve as a source, so when neither route 0 nor route 1 exists, no names are
			// copied.
			ChainedItem chainedItem = routeitem0;
			if (routeitem0 == null) {
				chainedItem = routeitem1;
				// End 0 is unrouted here, so it takes route 1's connect type, its insert type when
				// mixed, and its pipe type only when its own is null or empty. Duct-category
				// entries are left as they are.
				if (routeitem1 != null && chainedItems[1] != null && !chainedItems[1].Size.IsDuctCategory()) {
					chainedItems[1].ConnectTypeName = routeitem1.ConnectTypeName;
					if (isMixedInsertType) {
						chainedItems[1].InsertTypeName = routeitem1.InsertTypeName;
					}
					if (string.IsNullOrEmpty(chainedItems[1].PipeTypeName)) {
						chainedItems[1].PipeTypeName = routeitem1.PipeTypeName;
					}
				}
			}
			if (chainedItem != null) {
				// Each unrouted, non-duct entry for ends 1 to 3 takes the same names from the
				// source by the same rules.
				if (routeitem1 == null && chainedItems[2] != null && !chainedItems[2].Size.IsDuctCategory()) {
					chainedItems[2].ConnectTypeName = chainedItem.ConnectTypeName;
					if (isMixedInsertType) {
						chainedItems[2].InsertTypeName = chainedItem.InsertTypeName;
					}
					if (string.IsNullOrEmpty(chainedItems[2].PipeTypeName)) {
						chainedItems[2].PipeTypeName = chainedItem.PipeTypeName;
					}
				}
				if (routeitem2 == null && chainedItems[3] != null && !chainedItems[3].Size.IsDuctCategory()) {
					chainedItems[3].ConnectTypeName = chainedItem.ConnectTypeName;
					if (isMixedInsertType) {
						chainedItems[3].InsertTypeName = chainedItem.InsertTypeName;
					}
					if (string.IsNullOrEmpty(chainedItems[3].PipeTypeName)) {
						chainedItems[3].PipeTypeName = chainedItem.PipeTypeName;
					}
				}
				if (routeitem3 == null && chainedItems[4] != null && !chainedItems[4].Size.IsDuctCategory()) {
					chainedItems[4].ConnectTypeName = chainedItem.ConnectTypeName;
					if (isMixedInsertType) {
						chainedItems[4].InsertTypeName = chainedItem.InsertTypeName;
					}
					if (string.IsNullOrEmpty(chainedItems[4].PipeTypeName)) {
						chainedItems[4].PipeTypeName = chainedItem.PipeTypeName;
					}
				}
			}
			// Keeps this instance reachable until the collection is returned.
			GC.KeepAlive(this);
			return chainedItems;
		}

		/// <summary>
		/// Adds one end's entry to items: the route item when present, otherwise the original item.
		/// When both are null nothing is added, which leaves the collection shorter.
		/// </summary>
		private void ReplaceShape_AddChainedItem(ChainedItems items, ChainedItem item0, ChainedItem routeitem0, [MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool prioritizeRouteItem) {
			if (routeitem0 != null) {
				// Applies to a rect duct end replaced by a non-rect route item, unless
				// prioritizeRouteItem is set. The original's Point is moved to its projection
				// through routeitem0.Project, then routeitem0.Copy is called with the original,
				// and the route item is still the one added.
				if (item0.Size.IsRectDuctType() && !routeitem0.Size.IsRectDuctType() && !prioritizeRouteItem) {
					ValleLia.Math.Point point = routeitem0.Project(item0.Point);
					item0.Point = point;
					routeitem0.Copy(item0);
				}
				items.Add(routeitem0);
			} else if (item0 != null) {
				items.Add(item0);
			}
			// Keeps this instance reachable until the method returns.
			GC.KeepAlive(this);
		}
	}
}
