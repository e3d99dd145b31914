/*
 * Builds the drawing primitives a duct contributes (single-line rectangles, plan faces, boxes,
 * clip marks and section marks) and handles edits to it: rotation, mirroring and moves driven by
 * dimension handles. The primitive helpers read the duct's chained end items 1 and 2. When the
 * surface allows single-line depiction they rescale sizes by the per-viewport single scale, and a
 * near-zero size is replaced by a fixed symbol size. Neighbour lookups walk the container tree, to
 * the parent for end 1 and to the first branch for end 2. The edit methods call Backup before
 * changing state, and MeasureMove passes its move and new size to the parent container so that
 * connected parts follow.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Duct : FacilityEntity, ValleLia.Entities.IMeasure, ValleLia.Entities.IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		//
		// ダクトの近接表記の長方形をPrimitiveで取得
		//
		private Primitive GetPrimitiveRect(ChainedItem item, IDrawingSurface drawingSurface)
		{
			// The rectangle is built in the item's cross-section plane. Its Normal comes from the
			// item's Vector and its Vector from the item's Normal, so the item's direction axis
			// becomes the rectangle's facing direction.
			ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
			rect.Shape.Center = item.Point;
			rect.Shape.Normal = item.Vector;
			rect.Shape.Vector = item.Normal;
			// Width takes the outside H and Height (below) takes the outside W, which matches the
			// swapped axes set just above.
			rect.Shape.Width = item.Size.HOutside;

			//サイズが0の場合はシンボル化表示
			if (Math.Calc.IsNearZero(rect.Shape.Width))
			{
				// A zero-sized duct still gets a visible square of GetSingleLength(1.4, surface) *
				// 2 on each side. The single-scale branch below is skipped in that case, so the
				// symbol is never scaled twice.
				rect.Shape.Width = GetSingleLength(1.4, drawingSurface) * 2;
			}
			else if (canSingleDepiction(drawingSurface))
			{
				//図番ごとの近接表記のスケールを反映
				rect.Shape.Width = this.get_SingleScale(drawingSurface.ViewportID) * rect.Shape.Width;
			}
			
			// Height follows the same rule as Width: a near-zero size becomes the fixed symbol
			// size, and any other size is multiplied by the viewport's single scale only when
			// single depiction is possible.
			rect.Shape.Height = item.Size.WOutside;

			//サイズが0の場合はシンボル化表示
			if (Math.Calc.IsNearZero(rect.Shape.Height))
			{
				rect.Shape.Height = GetSingleLength(1.4, drawingSurface) * 2;
			}
			else if (canSingleDepiction(drawingSurface))
			{
				//図番ごとの近接表記のスケールを反映
				rect.Shape.Height = this.get_SingleScale(drawingSurface.ViewportID) * rect.Shape.Height;
			}
			
			// GC.KeepAlive keeps this object reachable until the method ends. The same call sits
			// before the returns throughout the file.
			GC.KeepAlive(this);
			return rect;
		}
		//
		// ダクトの平面図の長方形をPrimitiveで取得
		//
		private Primitive GetPrimitiveFace(ChainedItem item, IDrawingSurface drawingSurface)
		{
			// Starts from the item's own rectangle and then replaces its Width and Height
			// according to orientation and depiction mode.
			ValleLia.Math.Rectangle rect = item.GetRectangle();

			// yz becomes true when the item's Y vector is not horizontal on this surface. In that
			// case the width and height sources are swapped in the branch below.
			bool yz = false;
			Point yVec = item.YVector;
			// The test depends on the surface, so the same duct can take either branch in
			// different views.
			if (!IsHorizontalVector(yVec, drawingSurface))
			{
				yz = true;
			}
			// Horizontal case: Width uses the W paper size and Height uses the H paper size.
			if (yz == false)
			{
				//サイズが0の場合はシンボル化表示
				if (Math.Calc.IsNearZero(rect.Width))
				{
					rect.Width = GetSingleLength(1.4, drawingSurface) * 2;
				}
				else if (canSingleDepiction(drawingSurface))
				{
					//近接表記でのみ垂直ダクト紙面寸法指定フラグを判定する
					if (SingleLineSetting.VertialDuctPaperSize)
					{
						// With the vertical-duct paper-size flag on, the size is a fixed paper
						// length divided by TransformScale, which turns it into model units. For
						// example, a paper size of 5 at a TransformScale of 0.01 gives 500.
						rect.Width = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
					}
					else
					{
						//図番ごとの近接表記のスケールを反映
						rect.Width = this.get_SingleScale(drawingSurface.ViewportID) * rect.Width;
					}
				}
				//サイズが0の場合はシンボル化表示
				if (Math.Calc.IsNearZero(rect.Height))
				{
					// A near-zero height becomes the symbol size here as well, independent of the
					// width decision above.
					rect.Height = GetSingleLength(1.4, drawingSurface) * 2;
				}
				else if (canSingleDepiction(drawingSurface))
				{
					//近接表記でのみ垂直ダクト紙面寸法指定フラグを判定する
					if (SingleLineSetting.VertialDuctPaperSize)
					{
						// Same paper-to-model conversion as for the width, but using the H paper
						// size.
						rect.Height = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
					}
					else
					{
						//図番ごとの近接表記のスケールを反映
						rect.Height = this.get_SingleScale(drawingSurface.ViewportID) * rect.Height;
					}
				}
			}
			else
			{
				//サイズが0の場合はシンボル化表示
				if (Math.Calc.IsNearZero(rect.Width))
				{
					// Non-horizontal (yz) case: the roles are swapped, so Width is driven by the H
					// paper size and Height by the W paper size.
					rect.Width = GetSingleLength(1.4, drawingSurface) * 2;
				}
				else if (canSingleDepiction(drawingSurface))
				{
					//近接表記でのみ垂直ダクト紙面寸法指定フラグを判定する
					if (SingleLineSetting.VertialDuctPaperSize)
					{
						// The H paper size feeds Width here, the reverse of the horizontal branch.
						rect.Width = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
					}
					else
					{
						//図番ごとの近接表記のスケールを反映
						rect.Width = this.get_SingleScale(drawingSurface.ViewportID) * rect.Width;
					}
				}
				//サイズが0の場合はシンボル化表示
				if (Math.Calc.IsNearZero(rect.Height))
				{
					// The zero-size fallback for Height is the same in both orientations.
					rect.Height = GetSingleLength(1.4, drawingSurface) * 2;
				}
				else if (canSingleDepiction(drawingSurface))
				{
					//近接表記でのみ垂直ダクト紙面寸法指定フラグを判定する
					if (SingleLineSetting.VertialDuctPaperSize)
					{
						// The W paper size feeds Height, completing the swap made for the yz
						// orientation.
						rect.Height = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
					}
					else
					{
						//図番ごとの近接表記のスケールを反映
						rect.Height = this.get_SingleScale(drawingSurface.ViewportID) * rect.Height;
					}
				}
			}

			//四角形のプリミティブを生成
			ValleLia.Primitives.Face face = new ValleLia.Primitives.Face();
			// The four rectangle edges are copied in order into the face's corner points, so the
			// face keeps the rectangle's winding.
			face.Point0 = rect.Edges[0];
			face.Point1 = rect.Edges[1];
			face.Point2 = rect.Edges[2];
			face.Point3 = rect.Edges[3];

			GC.KeepAlive(this);
			return face;
		}

		//
		// 長方体のPrimitiveを取得
		//
		private Primitive GetPrimitiveDuct
			(Point point, double length, Point normal, Point vector,
			bool hideShapeOfLower, bool hideShapeOfUpper, IDrawingSurface drawingSurface)
		{
			// The cube's cross-section comes from the duct's own size field, not from an item. The
			// position, axes and length come from the arguments.
			ValleLia.Primitives.Cube cube = new ValleLia.Primitives.Cube();

			// The lower face takes WOutside as width and HOutside as height, and Depth extrudes it
			// along the normal.
			cube.ShapeOfLower.Width = size.WOutside;
			cube.ShapeOfLower.Height = size.HOutside;
			cube.ShapeOfLower.Center = point;
			cube.ShapeOfLower.Normal = normal;
			cube.ShapeOfLower.Vector = vector;
			cube.Depth = length;
			// The hide flags let the caller suppress an end face, for example where the duct meets
			// a neighbour.
			cube.HideShapeOfLower = hideShapeOfLower;
			cube.HideShapeOfUpper = hideShapeOfUpper;

			// When T16 is set, hatching is added to the cube before it is returned.
			if (T16)
			{
				SetT16HatchDuct(cube, drawingSurface);
			}
			return cube;
		}

		//
		// クリップ処理
		//
		private bool GetPrimitivesClipMarks(ValleLia.Primitives.Primitives primitives, ref ValleLia.Math.Line dispLine, ValleLia.Math.Line clipDispLine,
			ChainedItem item1, ChainedItem item2, ref bool sEdge, ref bool eEdge,
			bool clipMark, int clipNo, IDrawingSurface drawingSurface, Point viewNormal,
			List<System.Drawing.Color> colorList, List<int> clipMarkVisibleList, bool isSlantForViewInDispHideMark)
		{
			// s and e start as the displayed segment's ends. They are then moved and validated
			// before dispLine is overwritten.
			Point s = dispLine.S;
			Point e = dispLine.E;

			//ダクトのセパレートなければ線延長
			if (sEdge && item1 != null)
				s = item1.GetHideMarkPoint(viewNormal, dispLine.S, 0, false);
			// When an end is flagged as an edge and has an item, the end point is pushed out to
			// that item's hide-mark point.
			if (eEdge && item2 != null)
				e = item2.GetHideMarkPoint(viewNormal, dispLine.E, 0, false);

			// ClipOnLine reports through clipE and clipS which clip boundary cuts the segment.
			// clipE moves the start point and clipS moves the end point.
			bool clipS = false;
			bool clipE = false;

			// If ClipOnLine returns false the segment is not clipped, and the method returns false
			// without changing dispLine.
			if (ClipOnLine(dispLine, clipDispLine, ref clipE, ref clipS))
			{
				if (clipE)
				{
					s = clipDispLine.S;
					// The start edge flag now depends only on whether clip marks are requested.
					sEdge = clipMark;

					if (clipMark)
					{
						//部分割表示かつ、隠線表示が無ければ作成しない
						//clipMarkVisibleList == null:部分割図以外の処理を継続する。
						if (clipMarkVisibleList == null || (clipNo < clipMarkVisibleList.Count && (clipMarkVisibleList[clipNo] & 1) > 0))
						{
							//ダクトのセパレートなければ線延長
							if (item1 != null)
							{
								s = item1.GetHideMarkPoint(viewNormal, clipDispLine.S, 0, false);
							}

							// The hide-mark primitives are generated at the clip boundary point,
							// not at the possibly extended s.
							var clipSPrimitives = GetPrimitivesDuctHideMarks(drawingSurface, clipDispLine.S, isSlantForViewInDispHideMark);
							if (clipSPrimitives != null)
							{
								foreach (string key in clipSPrimitives.Keys)
								{
									//生成する短い線分に部分割図の隠線表示色を適用する
									if (colorList != null)
									{
										// Pen and fill colours are both taken from
										// colorList[clipNo]. This assumes colorList has at least
										// clipNo + 1 entries whenever it is not null.
										clipSPrimitives[key].SetPenColor(colorList[clipNo]);
										clipSPrimitives[key].SetCGColor(colorList[clipNo]);
									}

									if (T16)
									{
										SetT16HatchDuct(clipSPrimitives[key], drawingSurface);
									}

									// The key joins a side prefix, the source key and clipNo, so
									// marks from different clips and from the two sides do not
									// collide in the collection.
									primitives.Add("clipS" + key + clipNo, clipSPrimitives[key]);
								}
							}
						}
					}
				}

				if (clipS)
				{
					// Mirror of the start handling: the end point is moved to the clip line's end
					// and eEdge follows clipMark.
					e = clipDispLine.E;
					eEdge = clipMark;

					if (clipMark)
					{
						//部分割表示かつ、隠線表示が無ければ作成しない
						//clipMarkVisibleList == null:部分割図以外の処理を継続する。
						if (clipMarkVisibleList == null || (clipNo < clipMarkVisibleList.Count && (clipMarkVisibleList[clipNo] & 2) > 0))
						{
							//ダクトのセパレートなければ線延長
							if (item2 != null)
							{
								e = item2.GetHideMarkPoint(viewNormal, clipDispLine.E, 0, false);
							}

							var clipEPrimitives = GetPrimitivesDuctHideMarks(drawingSurface, clipDispLine.E, isSlantForViewInDispHideMark);
							if (clipEPrimitives != null)
							{
								foreach (string key in clipEPrimitives.Keys)
								{
									//生成する短い線分に部分割図の隠線表示色を適用する
									if (colorList != null)
									{
										clipEPrimitives[key].SetPenColor(colorList[clipNo]);
										clipEPrimitives[key].SetCGColor(colorList[clipNo]);
									}

									if (T16)
									{
										SetT16HatchDuct(clipEPrimitives[key], drawingSurface);
									}

									// End-side marks use the "clipE" prefix so they sit next to
									// the start-side ones without overwriting them.
									primitives.Add("clipE" + key + clipNo, clipEPrimitives[key]);
								}
							}
						}
					}
				}

				// The clipped segment counts as valid only if it still points the same way as the
				// original line. A zero or reversed result means nothing is left to draw.
				Point vec = e - s;

				if (dispLine.Vector.ComponentsOfVector(vec) > 0)
				{
					// dispLine is updated only on success. The caller's line is left untouched
					// when false is returned from the clipped path.
					dispLine.S = s;
					dispLine.E = e;
					GC.KeepAlive(this);
					return true;
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		//
		// ダクト単線図のプリミティブ用のItemを取得
		//
		private ChainedItem GetSingleEdgeChainedItem(short no, IDrawingSurface drawingSurface)
		{
			// Only end numbers 1 and 2 are handled. Any other value returns null.
			ChainedItem routeItem = null;

			if (no == 1)
			{
				routeItem = this.items[1];

				if (routeItem != null)
				{
					// An end already connected to another part gets no single-line edge symbol.
					if (routeItem.ConnectEnd == true)
					{
						routeItem = null;
					}
					else
					{
						bool border = false;
						ContainerNode bunki = GetBunkiNode(1);
						ContainerNode route = GetRouteNode(1);

                        // IsSingleEdgeSymbol decides from the neighbouring branch node and route
                        // node whether a symbol is drawn. It also reports through border whether
                        // the end lies on a boundary.
                        if (!this.IsSingleEdgeSymbol(bunki, route, drawingSurface, ref border))
						{
							routeItem = null;
						}
						else
						{
							if (border)
							{
								// On a boundary, a copy of the item is returned with ConnectEnd
								// forced to true. This keeps the duct's own item unchanged while
								// the drawing code treats the end as connected.
								ChainedItem tmpItem = new ChainedItem();
								tmpItem.Copy(routeItem);
								routeItem = tmpItem;
								tmpItem.ConnectEnd = true;

							}
						}
					}
				}
			}
			else if (no == 2)
			{
				// End 2 repeats the end 1 logic, using items[2] and the branch-side nodes.
				routeItem = this.items[2];

				if (routeItem != null)
				{
					if (routeItem.ConnectEnd == true)
					{
						routeItem = null;
					}
					else
					{
						bool border = false;
						ContainerNode bunki = GetBunkiNode(2);
						ContainerNode route = GetRouteNode(2);

						if (!this.IsSingleEdgeSymbol(bunki, route, drawingSurface, ref border))
						{
							routeItem = null;
						}
						else
						{
							if (border)
							{
								ChainedItem tmpItem = new ChainedItem();
								tmpItem.Copy(routeItem);
								routeItem = tmpItem;
								tmpItem.ConnectEnd = true;

							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return routeItem;
		}

		//
		// ダクト単線図の副箱接続を見る分岐を取得
		//
		private ContainerNode GetBunkiNode(short no)
		{
			// Returns the main node next to the chosen end: the parent's main node for end 1 and
			// the first branch's main node for end 2. If that neighbour is missing, the duct's own
			// container node is returned unchanged. An unknown number gives null.
			ContainerNode ret = null;

			if (no == 1)
			{
				ret = GetContainerNode();

				if (ret != null && ret.Parent != null)
				{
					ret = ret.Parent.GetMainNode(); ;
				}
			}
			else if (no == 2)
			{
				ret = GetContainerNode();

				if (ret != null && ret.get_Branch(0) != null)
				{
					ret = ret.get_Branch(0).GetMainNode();
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		//
		// ダクト単線図をダクトの「路線」で副箱にまわっていく。
		//
		private ContainerNode GetRouteNode(short no)
		{
			// Same fallback as GetBunkiNode: without a parent or first branch the own container
			// node is returned. Otherwise the neighbour's route node is resolved through the
			// container.
			ContainerNode ret = null;

			if (no == 1)
			{
				ret = GetContainerNode();

				if (ret != null && ret.Parent != null)
				{
					ret = ret.GetRouteNodeOfParentSide();
				}
			}
			else if (no == 2)
			{
				ret = GetContainerNode();

				if (ret != null && ret.get_Branch(0) != null)
				{
					ret = ret.GetRouteNodeOfBranchSide(0);
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		//
		//端部形状のフランジ状態を取得。
		//
		private void GetFlangeDesignFlag
			(ChainedItem sItem, ChainedItem eItem, FlangeTypeFlag dispFlag,
			ref double sW, ref double eW, ref bool sflange, ref bool eflange, ref bool sEedgeHide, ref bool eEedgeHide)
		{
			// Cardboard rectangular ducts never show flanges or hide their edges, and sW and eW
			// are left as passed in.
			if (sItem.Size.IsRectCardboardDuctCategory() == true)
			{
				sflange = false;
				eflange = false;
				sEedgeHide = false;
				eEedgeHide = false;
			}
			else
			{
				// Any non-zero display flag clears both end widths before the flange flags are
				// set.
				if (dispFlag != 0)
				{
					sW = 0;
					eW = 0;
				}

				// Only Flange0 turns flanges on, and only at ends not connected to another part.
				// For other flag values the flange and hide outputs keep whatever the caller
				// passed in.
				if (dispFlag == FlangeTypeFlag.Flange0)
				{
					//副箱
					if (sItem.ConnectEnd == false)
					{
						sflange = true;
						sEedgeHide = true;
					}
					if (eItem.ConnectEnd == false)
					{
						eflange = true;
						eEedgeHide = true;
					}
				}

				// These checks run after the Flange0 step, so they override it. An unconnected end
				// of a separate-point connect type ends up without a flange or edge hiding.
				if (sItem.IsSeparatePointConnectType())
				{
					//未連結端部のフランジを非表示する
					if (sItem.ConnectEnd == false)
					{
						sflange = false;
						sEedgeHide = false;
					}
				}
				if (eItem.IsSeparatePointConnectType())
				{
					//未連結端部のフランジを非表示する
					if (eItem.ConnectEnd == false)
					{
						eflange = false;
						eEedgeHide = false;
					}
				}
			}
			GC.KeepAlive(this);
		}

		private int GetSectionMarkType()
		{
			// A duct with no purpose reports -1 as its section mark type.
			Purpose purp = GetPurpose();
			if (purp == null)
				return -1;
			int sectionMarkType = purp.SectionMarkType;
			GC.KeepAlive(this);
			return sectionMarkType;
		}

		//
		// 断面マークを追加する
		//
		private void CreateSectionMarkPrimitives(short chainNo, IDrawingSurface drawingSurface, ValleLia.Primitives.Primitives primitives)
		{
			// Nothing is drawn without a target collection, a valid end number (1 or 2), a surface
			// and both chained items.
			if (primitives == null)
				return;

			if (chainNo < 1 || chainNo > 2)
				return;

			if (drawingSurface == null)
				return;

			if (get_ChainedItem(1) == null || get_ChainedItem(2) == null)
				return;

			// If the end qualifies for a single-line edge symbol, the purpose's section mark is
			// drawn at that end.
			ChainedItem routeItem = GetSingleEdgeChainedItem(chainNo, drawingSurface);

			if (routeItem != null)
			{
				ValleLia.Primitives.Primitives primitiveSingleOfEateless = GetPrimitivesSectionMark(GetSectionMarkType(),
					routeItem, drawingSurface);
				if (primitiveSingleOfEateless != null)
				{
					foreach (string key in primitiveSingleOfEateless.Keys)
					{
						// Section mark keys are prefixed with "SectionMark" to keep them apart
						// from the duct's other primitives.
						primitives.Add("SectionMark" + key, primitiveSingleOfEateless[key]);
					}
				}
			}
			else
			{
				// Otherwise a V mark is drawn only at an unconnected end whose neighbour container
				// has ID 0 and a wedge movement.
				if (get_ChainedItem(chainNo).ConnectEnd == false)
				{
					ContainerNode container = ContainerNode;

					if (container != null)
					{
						if (
							  (chainNo == 1 && container.Parent != null && container.Parent.ID == 0 && container.Parent.Movement.IsWedge() == true) ||
							  (chainNo == 2 && container.get_Branch(0) != null && container.get_Branch(0).ID == 0 && container.get_Branch(0).Movement.IsWedge() == true)
						   )
						{
							ContainerNode node = null;

							if (chainNo == 1)
								node = container.Parent.GetWedgeParentRouteNode();
							else
								node = container.get_Branch(0).GetWedgeBranchRouteNode();

							// The mark is drawn at 0 and 180 degrees by default. It switches to 90
							// and 270 when the wedge's route line is parallel to this end's
							// normal.
							var primitiveDirections = new double[] { 0, 180 };

							if (node != null)
							{
								var parallelLine = node.Movement.GetLine();
								var parallelVecotr = parallelLine.Vector;
								if (parallelVecotr.IsParallel(get_ChainedItem(chainNo).Normal))
								{
									primitiveDirections = new double[] { 90, 270 };
								}
							}

							ValleLia.Primitives.Primitives primitiveSingleOfEateless = GetPrimitivesSingleVMark(get_ChainedItem(chainNo),
								get_ShowSectionMark(drawingSurface.BaseViewportID),
								drawingSurface, primitiveDirections);

							foreach (string key in primitiveSingleOfEateless.Keys)
							{
								// V mark keys get an "S" suffix, which differs from the prefix
								// form used above.
								primitives.Add(key + "S", primitiveSingleOfEateless[key]);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		//
		//隣接ダクトの側面のベクトル情報を取得。
		//
		private bool GetAlongside(ref Point sidevector, ref double len)
		{
			// Looks for a side vector and length from an adjacent duct joint, first on the parent
			// side and then on the first branch. The first non-empty result wins and the method
			// returns true.
			ContainerNode containerCatch = ContainerNode;
			if (containerCatch == null)
			{
				return false;
			}

			// 親側のデータを探索
			if (containerCatch.Parent != null && containerCatch.Parent.GetMainNode().ID != 0)
			{
				var upFacilityCatch = FindEntity(containerCatch.Parent.GetMainNode().ID) as FacilityEntity;

				if (upFacilityCatch != null)
				{
					// 搬出入口からの取得
					if (upFacilityCatch.EntityTypeName == "Facility.DuctJoint.Hopper")
					{
						// no is the joint port this duct attaches to. The opposite port is 3 - no,
						// so 1 pairs with 2 and 2 with 1. Any other port number skips the lookup.
						short no = (short)(containerCatch.GetPortNo(containerCatch.Parent.GetMainNode()));

						if (upFacilityCatch.get_ChainedItem(1) != null &&
						 upFacilityCatch.get_ChainedItem(2) != null)
						{
							short rNo = 0;

							if (no == 1)
							{
								rNo = 2;
							}
							else if (no == 2)
							{
								rNo = 1;
							}

							if (rNo != 0)
							{
								// GetRectDuctSide writes sidevector and len through ref. An empty
								// vector means the joint gave no side, and the search continues.
								upFacilityCatch.get_ChainedItem(no).GetRectDuctSide(upFacilityCatch.get_ChainedItem(rNo),
									ref sidevector, ref len);

								if (!sidevector.IsEmpty())
								{
									GC.KeepAlive(this);
									return true;
								}
							}
						}
					}

					// 分岐からの取得
					if (upFacilityCatch.EntityTypeName == "Facility.DuctJoint.Branch")
					{
						// The Branch case uses the same port pairing as the Hopper case above.
						var noB = (short)(containerCatch.GetPortNo(containerCatch.Parent.GetMainNode()));

						if (upFacilityCatch.get_ChainedItem(1) != null &&
						 upFacilityCatch.get_ChainedItem(2) != null)
						{
							short rNoB = 0;

							if (noB == 1)
							{
								rNoB = 2;
							}
							else if (noB == 2)
							{
								rNoB = 1;
							}

							if (rNoB != 0)
							{
								upFacilityCatch.get_ChainedItem(noB).GetRectDuctSide(upFacilityCatch.get_ChainedItem(rNoB),
									ref sidevector, ref len);

								if (!sidevector.IsEmpty())
								{
									GC.KeepAlive(this);
									return true;
								}
							}
						}
					}
				}
			}

			// 分岐側のデータを探索
			if (containerCatch.BranchNodeCount > 0 && containerCatch.get_Branch(0) != null && containerCatch.get_Branch(0).GetMainNode().ID != 0)
			{
				// Branch-side search: only the first branch is examined, and only when its main
				// node has a non-zero ID.
				var downFacilityCatch = FindEntity(containerCatch.get_Branch(0).GetMainNode().ID) as FacilityEntity;

				if (downFacilityCatch != null)
				{
					// 搬出入口からの取得
					if (downFacilityCatch.EntityTypeName == "Facility.DuctJoint.Hopper")
					{
						// The branch-side search takes the port number from the branch's
						// main node.
						var nn = (short)(containerCatch.GetPortNo(containerCatch.get_Branch(0).GetMainNode()));

						if (downFacilityCatch.get_ChainedItem(1) != null &&
							downFacilityCatch.get_ChainedItem(2) != null)
						{
							short qq = 0;

							if (nn == 1)
							{
								qq = 2;
							}
							else if (nn == 2)
							{
								qq = 1;
							}

							if (qq != 0)
							{
								// Same opposite-port pairing as on the parent side, here applied
								// to the downstream joint.
								downFacilityCatch.get_ChainedItem(nn).GetRectDuctSide(downFacilityCatch.get_ChainedItem(qq),
									ref sidevector, ref len);

								if (!sidevector.IsEmpty())
								{
									GC.KeepAlive(this);
									return true;
								}
							}
						}
					}

					// 分岐からの取得
					if (downFacilityCatch.EntityTypeName == "Facility.DuctJoint.Branch")
					{
						var nm = (short)(containerCatch.GetPortNo(containerCatch.get_Branch(0).GetMainNode()));

						if (downFacilityCatch.get_ChainedItem(1) != null &&
							downFacilityCatch.get_ChainedItem(2) != null)
						{
							short rm = 0;

							if (nm == 1)
							{
								rm = 2;
							}
							else if (nm == 2)
							{
								rm = 1;
							}

							if (rm != 0)
							{
								// If no joint yields a vector, sidevector and len may still hold
								// whatever the last GetRectDuctSide call wrote, and false is
								// returned.
								downFacilityCatch.get_ChainedItem(nm).GetRectDuctSide(downFacilityCatch.get_ChainedItem(rm),
									ref sidevector, ref len);

								if (!sidevector.IsEmpty())
								{
									GC.KeepAlive(this);
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		//
		//回転
		//
		public override void Rotate(RotateArg arg)
		{
			// Backup is taken before the base rotation so the change can be reverted.
			base.Backup();
			base.Rotate(arg);
			// After rotating, a stored input slope that no longer matches the duct's slope is
			// discarded.
			if (!IsEqualSlopeForInputSlope())
			{
				ClearInputSlope();
			}
		}

		//
		// 反転
		//
		public override void Reverse(ReverseArg arg)
		{
			// Mirrors the duct about arg.BasePoint: each position is shifted so the mirror origin
			// sits at zero, reversed on the selected axes, and shifted back.
			base.Backup();

			//参照位置を基準に戻す
			Point tmpPoint = BasePoint - arg.BasePoint;
			// BasePoint is made relative to the mirror origin before the alignment data is
			// reversed, then restored by adding arg.BasePoint back.
			BasePoint = tmpPoint;

			// The alignment info is read into a local, changed and assigned back, so the property
			// setter receives the mirrored point, normal and vector.
			PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
			partsAlignmentInfo.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			partsAlignmentInfo.Normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			partsAlignmentInfo.Vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			PartsAlignmentInfo = partsAlignmentInfo;

			//参照位置を反転
			tmpPoint = BasePoint + arg.BasePoint;
			BasePoint = tmpPoint;

			//隠線表示範囲
			if (HideAreas != null)
			{
				foreach (HideAreaList hideAreas in HideAreas.Values)
				{
					// Each hide area is moved by -BasePoint, reversed and moved back. For example,
					// a point at x = 120 mirrored in X about a base at x = 100 goes 120 → 20 → -20
					// → 80.
					Point movePoint = -arg.BasePoint;
					hideAreas.Move(movePoint);
					hideAreas.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
					hideAreas.Move(arg.BasePoint);
				}
			}

			//図影部分割図マーク点列情報
			if (PurposeMarkPoints != null)
			{
				// Partial-view mark point lists are mirrored with the same translate, reverse and
				// translate-back sequence as the hide areas.
				foreach (PointArray markPoints in PurposeMarkPoints.Values)
				{
					Point movePoint = -arg.BasePoint;
					markPoints.Move(movePoint);
					markPoints.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
					markPoints.Move(arg.BasePoint);
				}
			}
			GC.KeepAlive(this);
		}

		//
		// 寸法操作による移動
		//
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Applies a dimension-handle drag to the duct's width or height. It moves the duct,
			// updates its stored size and tells the parent container. It returns false for any
			// other axis or on failure.
			string param = null;

			// 寸法操作の基点と移動点のパラメ―タ名が同じなら
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}

			Backup();

			// 寸法操作の基点の座標をパラメ―タから取得

			param = null;

			// Both points are stored as named parameters and parsed from their string form. A
			// missing name ends the operation with false, after Backup has already run.
			if (GetParameter(arg.BasePointName, ref param) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			var measureBasePoint = Point.Parse(param);

			// 移動点の座標をパラメ―タから取得
			if (GetParameter(arg.MovePointName, ref param) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			var measureMovePoint = Point.Parse(param);

			// The drag direction is classified against the duct's Normal and Vector to decide
			// which dimension changes.
			switch (arg.GetAxisType(Normal, Vector))
			{
				case MeasureArg.AxisTypes.Error:
					GC.KeepAlive(this);
					return false;

				case MeasureArg.AxisTypes.Width:
					var parentID = this.ContainerID;
					ValleLia.Math.Rectangle rect = new Math.Rectangle();
					// The measured rectangle lies between the two end centres, shifted by -Normal
					// * HOutside / 2, which puts it on one side face of the duct.
					var VecNormal = (Normal * (Size.HOutside / 2.0));
					var CenterNormalLen = ((get_ChainedItem(2).CenterPoint + get_ChainedItem(1).CenterPoint) / 2 - VecNormal);
					rect.Center = CenterNormalLen;
					// Rectangle width is the distance between the end centres and its height is
					// the outside width, so a drag changes rect.Height.
					rect.Width = (get_ChainedItem(2).CenterPoint - get_ChainedItem(1).CenterPoint).Length();
					rect.Height = Size.WOutside;
					rect.Normal = Normal;
					rect.Vector = Vector;

					// MeasureMoveRectangle edits rect in place from the drag points. A false
					// result aborts with no move.
					if (!arg.MeasureMoveRectangle(ref rect, measureBasePoint, measureMovePoint))
					{
						GC.KeepAlive(this);
						return false;
					}

					Container measurePointParentContainer = FindEntity(parentID) as Container;

					if (measurePointParentContainer != null)
					{
						var partsSubSet = GetPartsSubSet();

						if (partsSubSet == null)
						{
							GC.KeepAlive(this);
							return false;
						}

						//移動すべきベクトルを取得
						var args = new MoveArg();

						// 移動ベクトル
						var vec1 = rect.Center - CenterNormalLen;
						// The duct moves by how far the rectangle centre shifted, and the parent
						// container then moves the same set by the same vector.
						args.MoveVector = vec1;

						// 移動
						Move(args);

						var arrayList = new DbEntities();
						arrayList.Add(this);
						measurePointParentContainer.MoveContainer(arrayList, args.MoveVector);

						double newWidth = rect.Height;  //幅

						// For cardboard ducts the stored W excludes both walls. For example, a
						// measured 300 with a 25 thickness stores 250.
						if (IsRectCardboardDuct())
						{
							newWidth = newWidth - this.GetDuctThickness() * 2;
						}

						Size replaceSize = new Size();

						replaceSize.Copy(Size);
						// Only W is replaced. The other size fields are kept from the current
						// Size.
						replaceSize.W = newWidth;

						//属性値として値情報を更新する。
						partsSubSet.UpdateRectDuctOutsize(replaceSize);

						//ダクト属性値として寸法情報を更新する。
						measurePointParentContainer.ChangeSize(this, replaceSize);
					}
					else
					{
						GC.KeepAlive(this);
						return false;
					}
					break;

				case MeasureArg.AxisTypes.Height:
					parentID = this.ContainerID;
					ValleLia.Math.Rectangle heightMesureRect = new Math.Rectangle();
					var VecNormal02 = (Normal * (Size.HOutside / 2.0));
					var CenterNormalLen02 = ((get_ChainedItem(2).CenterPoint + get_ChainedItem(1).CenterPoint) / 2 - VecNormal02);
					heightMesureRect.Center = CenterNormalLen02;
					heightMesureRect.Width = (get_ChainedItem(2).CenterPoint - get_ChainedItem(1).CenterPoint).Length();
					heightMesureRect.Normal = Normal;
					heightMesureRect.Vector = Vector;

					double realMoveLength = 0.0;
					// MeasureMoveDepth returns the new overall height through realMoveLength.
					if (!arg.MeasureMoveDepth(heightMesureRect, ref realMoveLength, measureBasePoint, measureMovePoint, false))
					{
						GC.KeepAlive(this);
						return false;
					}


					Container heightMesureParentContainer = FindEntity(parentID) as Container;

					if (heightMesureParentContainer != null)
					{
						var partsSubSet = GetPartsSubSet();

						if (partsSubSet == null)
						{
							GC.KeepAlive(this);
							return false;
						}

						//移動すべきベクトルを取得
						var args = new MoveArg();

						// 移動ベクトル
						if (arg.Vector.IsSameDirection(Normal))
						{
							var vec1 = Normal * ((realMoveLength - Size.HOutside) / 2.0);
							args.MoveVector = vec1;
						}
						else
						{
							var vec1 = -(Normal * ((realMoveLength - Size.HOutside) / 2.0));
							args.MoveVector = vec1;
						}

						// 移動
						Move(args);

						var arrayList = new DbEntities();
						arrayList.Add(this);
						heightMesureParentContainer.MoveContainer(arrayList, args.MoveVector);

						double newHeight = realMoveLength;  //高さ

						// The cardboard wall deduction works as for width: twice the duct
						// thickness is subtracted.
						if (IsRectCardboardDuct())
						{
							newHeight = newHeight - this.GetDuctThickness() * 2;
						}

						Size replaceSize = new Size();

						replaceSize.Copy(Size);
						replaceSize.H = newHeight;

						//属性値として値情報を更新する。
						partsSubSet.UpdateRectDuctOutsize(replaceSize);

						//ダクト属性値として寸法情報を更新する。
						heightMesureParentContainer.ChangeSize(this, replaceSize);
					}
					else
					{
						GC.KeepAlive(this);
						return false;
					}

					break;
				// Depth and rotation drags are not supported for ducts and return false.
				case MeasureArg.AxisTypes.Depth:
				case MeasureArg.AxisTypes.RotateH:
				case MeasureArg.AxisTypes.RotateV1:
				case MeasureArg.AxisTypes.RotateV2:
				case MeasureArg.AxisTypes.Rotate:
				default:
					GC.KeepAlive(this);
					return false;
			}

			return true;
		}

		//
		//寸法線で描画するW,H長さを取得
		//寸法線で使用できる場合trueを返す
		//
		public virtual bool GetWHLength(string linkedPointName0, string linkedPointName1, Point vector, ref double wLength, ref double hLength)
		{
			// Reports the duct's W and H for a dimension line, but only when the two linked points
			// lie on opposite outer faces across the measured direction.
			string param = null;
			Point yVec = this.YVector;
			if (vector.IsParallel(yVec))
			{
				// For a direction parallel to YVector, the faces are W/2 either side of
				// items[1].Point along YVector, and the result is (W, H).
				double dx_width = this.Size.WOutside;
				double dx_height = this.Size.HOutside;

				//上下位置チェック用の平面を２つ決める
				//下側の平面
				double dx_3_height = dx_width / 2;
				// The two planes face opposite ways, one along YVector and one against it, each
				// offset from the end 1 point.
				Plane lowerPlane = new Plane();
				var yVecctor = this.YVector;
				lowerPlane.Normal = yVecctor;
				Point lowerPoint = lowerPlane.Normal * dx_3_height;
				Point lowerPoint2 = this.items[1].Point + lowerPoint;
				lowerPlane.Point = lowerPoint2;
				//上側の平面
				Plane higherPlane = new Plane();
				var yVecor = -(this.YVector);
				higherPlane.Normal = yVecor;
				Point higherPoint = higherPlane.Normal * dx_3_height;
				Point higherPoint2 = this.items[1].Point + higherPoint;
				higherPlane.Point = higherPoint2;

				//パラメータリストから座標を取得
				param = null;

				if (GetParameter(linkedPointName0, ref param) == false)
				{
					return false;
				}
				var pos = Point.Parse(param);

				//パラメータリストから座標を取得
				param = null;

				if (GetParameter(linkedPointName1, ref param) == false)
				{
					return false;
				}
				var pos1 = Point.Parse(param);



				// The points may lie either way round, one on each plane. Two points on the same
				// face do not match.
				if (lowerPlane.Contains(pos) &&
					higherPlane.Contains(pos1) ||
					lowerPlane.Contains(pos1) &&
					higherPlane.Contains(pos))
				{
					wLength = dx_width;
					hLength = dx_height;
					GC.KeepAlive(this);
					return true;
				}
			}
			else if (vector.IsParallel(Normal))
			{
				// For a direction parallel to Normal, the offset is H/2 along Normal and the
				// outputs swap to (H, W).
				double dz_width = this.Size.HOutside;
				double dz_height = this.Size.WOutside;

				//上下位置チェック用の平面を２つ決める
				//下側の平面
				double dz_3_height = dz_width / 2;
				Plane lowerPlane = new Plane();
				var normal = this.Normal;
				lowerPlane.Normal = normal;
				Point lowerPoint = lowerPlane.Normal * dz_3_height;
				Point lowerPoint2 = this.items[1].Point + lowerPoint;
				lowerPlane.Point = lowerPoint2;
				//上側の平面
				Plane higherPlane = new Plane();
				var normal2 = -(this.Normal);
				higherPlane.Normal = normal2;
				Point higherPoint = higherPlane.Normal * dz_3_height;
				Point higherPoint2 = this.items[1].Point + higherPoint;
				higherPlane.Point = higherPoint2;

				//パラメータリストから座標を取得
				param = null;

				if (GetParameter(linkedPointName0, ref param) == false)
				{
					return false;
				}
				var pos = Point.Parse(param);

				//パラメータリストから座標を取得
				param = null;

				if (GetParameter(linkedPointName1, ref param) == false)
				{
					return false;
				}
				var pos1 = Point.Parse(param);



				// Same either-order face test as in the YVector branch.
				if (lowerPlane.Contains(pos) &&
					higherPlane.Contains(pos1) ||
					lowerPlane.Contains(pos1) &&
					higherPlane.Contains(pos))
				{
					wLength = dz_width;
					hLength = dz_height;
					GC.KeepAlive(this);
					return true;
				}
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			// Reached when a direction matched but the points were not on opposite faces. wLength
			// and hLength are left unchanged.
			return false;
		}
	}
}
