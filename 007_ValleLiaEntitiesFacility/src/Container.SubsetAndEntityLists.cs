/*
 * Picks a parts subset entity for a container node or route by size category, by route or folder
 * assembly path, by pipe language or by pipe kind. Each picker ranks its matches the same way: the
 * lowest position in a PartsSubSetOrder wins, and the last unranked match is the fallback. The
 * file also builds vertical and horizontal offset vectors for chained items and gathers database
 * entities from container nodes, single lines and containers. It also copies insulation attributes
 * between entities. A pair of static helpers switches the automatic-division settings off and
 * later writes the saved values back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Moves a duct node to another subset only when the node's current duct subset has a
		/// different size category from the duct-category size. The subset order is loaded from the
		/// document settings and passed with addFlag 1 to GetSubsetToSizeCategory, and the result
		/// is checked against the category again. It returns true only when the node's subset and
		/// movement string were both replaced, and false in every other case, leaving the node
		/// untouched.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetSubsetToSizeCategory(ContainerNode node, Size size)
		{
			PartsSubSet ps = base.FindEntity(node.PartsSubSetID) as PartsSubSet;
			if ((object)ps != null && ps.IsDuct() && size.IsDuctCategory() && ps.GetSizeCategory() != size.Category)
			{
				PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
				partsSubSetOrder.Load(base.DocumentSettings);
				uint subsetID = GetSubsetToSizeCategory(base.FindEntities(typeof(ValleLia.Entities.Facility.PartsSubSet)), partsSubSetOrder, size.Category, 1);
				PartsSubSet partsSubSet = base.FindEntity(subsetID) as PartsSubSet;
				if ((object)partsSubSet != null && partsSubSet.GetSizeCategory() == size.Category)
				{
					node.PartsSubSetID = subsetID;
					// The movement string depends only on whether the new subset is
					// shape-flexible.
					if (partsSubSet.IsShapeFlexible())
					{
						string route2 = "S(F)";
						node.Movement.Set(route2);
					}
					else
					{
						string route = "S(T)";
						node.Movement.Set(route);
					}
					// GC.KeepAlive keeps this container reachable up to this point; the same call
					// comes before the returns throughout the instance methods here.
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a world-Z offset of half the section height: flag 1 gives it downward, flag 2
		/// upward, and any other flag gives zero. For example, height 200 with flag 1 gives (0, 0,
		/// -100).
		/// </summary>
		public static Point GetOffsetVectorV(Point s, Point e, Size size, int offsetFlagV)
		{
			Point point = new Point(0.0, 0.0, 0.0);
			if (offsetFlagV != 0 && size != null)
			{
				Point pZVector;
				double halfHeight;
				Point pMidleVec;
				// No offset is applied when the unit direction from e to s reports IsNearXY, so
				// the zero vector is returned.
				if (!(pMidleVec = (s - e).UnitVector()).IsNearXY())
				{
					halfHeight = size.Height * 0.5;
					PartsChainedItem.CreateNormal(pMidleVec);
					pZVector = Point.ZVector;
					switch (offsetFlagV)
					{
					case 1:
						point = -pZVector * halfHeight;
						break;
					case 2:
						point = pZVector * halfHeight;
						break;
					}
				}
			}
			return point;
		}

		/// <summary>
		/// Same Z offset rule as the Size overload, but the magnitude is half of
		/// item.LUOutsideSize. The item's Size must also be non-null and not empty; for example,
		/// LUOutsideSize 250 with flag 2 gives (0, 0, 125).
		/// </summary>
		public static Point GetOffsetVectorV(Point s, Point e, ChainedItem item, int offsetFlagV)
		{
			Point point = new Point(0.0, 0.0, 0.0);
			if (offsetFlagV != 0 && item != null)
			{
				Point pZVector;
				double halfOutsideSize;
				Size size = item.Size;
				Point pTwoPointVec;
				if (size != null && !size.IsEmpty() && !(pTwoPointVec = (s - e).UnitVector()).IsNearXY())
				{
					halfOutsideSize = (double)item.LUOutsideSize * 0.5;
					pZVector = Point.ZVector;
					switch (offsetFlagV)
					{
					case 1:
						point = -pZVector * halfOutsideSize;
						break;
					case 2:
						point = pZVector * halfOutsideSize;
						break;
					}
				}
			}
			return point;
		}

		/// <summary>
		/// Builds the horizontal offset of item1 along its own Y axis. Without item1, or for a null
		/// or refrigerant-pipe size, the result is the zero vector. Flag 0 returns only the base
		/// shift taken from item0, flag 1 adds YVector × (halfWidth − offsetLength), flag 2
		/// subtracts it, and other flags give zero. Without item0, item1 of width 300 with
		/// offsetLength 20 and flag 1 gives YVector × 130.
		/// </summary>
		private Point GetOffsetVectorH(ChainedItem item0, ChainedItem item1, int offsetFlagH, double offsetLength)
		{
			Point point;
			double halfWidth;
			Point point2 = new Point(0.0, 0.0, 0.0);
			if (item1 != null)
			{
				Size size = item1.Size;
				if (size != null && !size.IsRefrigerantPipeType())
				{
					point = new Point(0.0, 0.0, 0.0);
					halfWidth = item1.Size.Width * 0.5;
					if (item0 != null)
					{
						// When the two Y axes are parallel, the base shift runs from the point
						// that Line.Project returns for item1.Point to item0.Point. halfWidth
						// becomes the signed half width difference: item0 width 400 and item1
						// width 300 give −50.
						if (item1.YVector.IsParallel(item0.YVector))
						{
							Point pTwoPointVec9 = item0.Point + item1.YVector;
							Point point10 = Line.Project(item0.Point, pTwoPointVec9, item1.Point);
							point = item0.Point - point10;
							double item0Width = item0.Size.Width;
							halfWidth = -(item0Width - item1.Size.Width) * 0.5;
						}
						else if (item1.YVector.IsParallel(item0.Normal))
						{
							Point pTwoPointVec6 = item0.Point + item1.YVector;
							Point point7 = Line.Project(item0.Point, pTwoPointVec6, item1.Point);
							point = item0.Point - point7;
							double item0Height = item0.Size.Height;
							halfWidth = -(item0Height - item1.Size.Width) * 0.5;
						}
					}
					switch (offsetFlagH)
					{
					case 0:
						point2 = point;
						break;
					case 1:
					{
						Point pVector2 = item1.YVector * (halfWidth - offsetLength);
						point2 = point + pVector2;
						break;
					}
					case 2:
					{
						Point pVector = item1.YVector * (halfWidth - offsetLength);
						point2 = point - pVector;
						break;
					}
					}
				}
			}
			GC.KeepAlive(this);
			return point2;
		}

		/// <summary>
		/// Splits entities into enabled facility entities keyed by ContainerID and everything else.
		/// Facility entities with IsStatusEnable false end up in neither result. otherEntities is
		/// always replaced with a new collection, and null or empty input gives an empty
		/// dictionary.
		/// </summary>
		public static Dictionary<uint, DbEntities> GetContainerEntities(DbEntities entities, ref DbEntities otherEntities)
		{
			otherEntities = new DbEntities();
			Dictionary<uint, DbEntities> dictionary = new Dictionary<uint, DbEntities>();
			if (entities != null && entities.Count > 0)
			{
				Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = entities.Values.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						DbEntity current = enumerator.Current;
						FacilityEntity facilityEntity = current as FacilityEntity;
						if ((object)facilityEntity != null)
						{
							if (!facilityEntity.IsStatusEnable)
							{
								continue;
							}
							// A container's bucket is created on its first entity, so every key in
							// the result has at least one entity.
							if (!dictionary.ContainsKey(facilityEntity.ContainerID))
							{
								dictionary.Add(facilityEntity.ContainerID, new DbEntities());
							}
							dictionary[facilityEntity.ContainerID].Add(facilityEntity);
						}
						else
						{
							otherEntities.Add(current);
						}
					}
					while (enumerator.MoveNext());
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Convenience overload that discards the non-facility entities.
		/// </summary>
		public static Dictionary<uint, DbEntities> GetContainerEntities(DbEntities entities)
		{
			DbEntities otherEntities = null;
			return GetContainerEntities(entities, ref otherEntities);
		}

		/// <summary>
		/// Finds the subset whose single pipe has an assembly path equal to
		/// routePartsID.FolderFullID. With no order, the first match in enumeration order is
		/// returned. Otherwise the match with the lowest order index wins; if no match is in the
		/// order, the last match seen is returned, and 0 means none.
		/// </summary>
		public static uint GetSubsetToRoutePartsID(DbEntities ents, PartsSubSetOrder order, PartsID routePartsID)
		{
			uint result = 0u;
			uint result2 = 0u;
			if (ents != null)
			{
				// Starting at order.Count means only indices found in the order can set the ranked
				// result.
				int bestIndex = 0;
				if (order != null)
				{
					bestIndex = order.Count;
				}
				foreach (DbEntity current in ents.Values)
				{
					PartsSubSet partsSubSet = current as PartsSubSet;
					if ((object)partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count == 1 && partsSubSet.Pipes[0].AssemblyPath == routePartsID.FolderFullID)
					{
						if (order == null)
						{
							return current.ID;
						}
						int orderIndex = order.IndexOf(partsSubSet.Name);
						// Unranked matches, and ranked ones that do not beat the current best,
						// overwrite the fallback. For order [A, B] and matches seen as C, B, A,
						// the result is A; with only C, it is C.
						if (orderIndex >= 0 && bestIndex > orderIndex)
						{
							bestIndex = orderIndex;
							result = current.ID;
						}
						else
						{
							result2 = current.ID;
						}
					}
				}
				if (result != 0)
				{
					result2 = result;
				}
			}
			return result2;
		}

		/// <summary>
		/// Returns the subsets whose pipe parts are not empty and whose pipe language equals the
		/// argument. ents must not be null, because Count is read directly.
		/// </summary>
		public static DbEntities FindPartsSubSetEntities(SpotPartsTreeLanguage language, DbEntities ents)
		{
			DbEntities dbEntities = new DbEntities();
			if (ents.Count > 0)
			{
				Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = ents.Values.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						DbEntity current = enumerator.Current;
						PartsSubSet partsSubSet = current as PartsSubSet;
						if (partsSubSet != null && !partsSubSet.IsEmptyPipeParts() && partsSubSet.GetPipeLanguage() == language)
						{
							dbEntities.Add(current);
						}
					}
					while (enumerator.MoveNext());
				}
			}
			return dbEntities;
		}

		/// <summary>
		/// Maps a subset to the equivalent subset in another language. If the language already
		/// matches, the same ID comes back; a non-subset or a subset without a size category gives
		/// 0. Spiral and flexible ducts are searched under the fixed category literal with addFlag
		/// 1 or 2, so the duct kind is kept. Other subsets are searched under their own category
		/// with no kind filter.
		/// </summary>
		public static uint FindPartsSubSetByLanguage(SpotPartsTreeLanguage language, DbEntity partsSubSetEnt, DbEntities entities, PartsSubSetOrder partsSubSetOrder)
		{
			string item = null;
			PartsSubSet partsSubSet = partsSubSetEnt as PartsSubSet;
			if ((object)partsSubSet == null)
			{
				return 0u;
			}
			if (partsSubSet.GetPipeLanguage() == language)
			{
				return partsSubSetEnt.ID;
			}
			uint subsetID = 0u;
			DbEntities partsSubSetEntities = FindPartsSubSetEntities(language, entities);
			item = null;
			if (partsSubSet.GetSizeCategory(ref item))
			{
				if (partsSubSet.IsSpiraDuct())
				{
					subsetID = GetSubsetToSizeCategory(partsSubSetEntities, partsSubSetOrder, "スパイラルダクト系", 1);
				}
				else if (partsSubSet.IsShapeFlexible())
				{
					subsetID = GetSubsetToSizeCategory(partsSubSetEntities, partsSubSetOrder, "スパイラルダクト系", 2);
				}
				else
				{
					subsetID = GetSubsetToSizeCategory(partsSubSetEntities, partsSubSetOrder, item, 0);
				}
			}
			return subsetID;
		}

		/// <summary>
		/// Returns the best-ranked subset for a size category, ranked exactly as in
		/// GetSubsetToRoutePartsID. Entities that are not subsets, or have no size category, are
		/// skipped.
		/// </summary>
		public static uint GetSubsetToSizeCategory(DbEntities ents, PartsSubSetOrder order, string strCategory, int addFlag)
		{
			string result = null;
			int bestIndex = 0;
			uint result2 = 0u;
			uint result3 = 0u;
			if (ents != null)
			{
				bestIndex = 0;
				if (order != null)
				{
					bestIndex = order.Count;
				}
				foreach (DbEntity current in ents.Values)
				{
					PartsSubSet partsSubSet = current as PartsSubSet;
					if ((object)partsSubSet == null)
					{
						continue;
					}
					result = null;
					if (!partsSubSet.GetSizeCategory(ref result))
					{
						continue;
					}
					// Another category is accepted only when strCategory is null or empty and the
					// candidate category is neither electric nor duct. For example, with an empty
					// strCategory an ordinary pipe category passes, while a duct category is
					// rejected.
					if (result != strCategory && (!string.IsNullOrEmpty(strCategory) || Size.IsElCategory(result) || Size.IsDuctCategory(result)))
					{
						continue;
					}
					// Even under an empty strCategory, the second and third refrigerant pipe
					// categories only match when asked for by name.
					if (result != strCategory && (Size.IsRefrigerantPipe2Category(result) || Size.IsRefrigerantPipe3Category(result)))
					{
						continue;
					}
					// The addFlag filter only applies when strCategory is a spiral duct category:
					// 1 needs a spiral duct, 2 a flexible shape, 3 IsNewhope, and 4 a flexible
					// shape that is not IsNewhope. Flag 0 and any other value accept every
					// candidate.
					if (!(addFlag == 0 || !Size.IsSpiralDuctCategory(strCategory) || ((addFlag != 1 || partsSubSet.IsSpiraDuct()) && (addFlag != 2 || partsSubSet.IsShapeFlexible()) && (addFlag != 3 || partsSubSet.IsNewhope()) && (addFlag != 4 || (partsSubSet.IsShapeFlexible() && !partsSubSet.IsNewhope())))))
					{
						continue;
					}
					if (order == null)
					{
						return current.ID;
					}
					int orderIndex = order.IndexOf(partsSubSet.Name);
					if (orderIndex >= 0 && bestIndex > orderIndex)
					{
						bestIndex = orderIndex;
						result2 = current.ID;
					}
					else
					{
						result3 = current.ID;
					}
				}
				if (result2 != 0)
				{
					result3 = result2;
				}
			}
			return result3;
		}

		/// <summary>
		/// Same ranking as GetSubsetToRoutePartsID. A subset matches here when its first pipe's
		/// assembly path equals folderID, and it may have more than one pipe.
		/// </summary>
		public static uint GetSubsetFromFolderID(DbEntities ents, PartsSubSetOrder order, string folderID)
		{
			uint result = 0u;
			uint result2 = 0u;
			if (ents != null)
			{
				int bestIndex = 0;
				if (order != null)
				{
					bestIndex = order.Count;
				}
				foreach (DbEntity current in ents.Values)
				{
					PartsSubSet partsSubSet = current as PartsSubSet;
					if ((object)partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count != 0 && partsSubSet.Pipes[0].AssemblyPath == folderID)
					{
						if (order == null)
						{
							return current.ID;
						}
						int orderIndex = order.IndexOf(partsSubSet.Name);
						if (orderIndex >= 0 && bestIndex > orderIndex)
						{
							bestIndex = orderIndex;
							result = current.ID;
						}
						else
						{
							result2 = current.ID;
						}
					}
				}
				if (result != 0)
				{
					result2 = result;
				}
			}
			return result2;
		}

		/// <summary>
		/// Picks the highest-ranked non-electric subset whose IsPipe equals isPipe. With a null
		/// order it is the first such subset, and with no candidates it is 0.
		/// </summary>
		public static uint GetOrderFirstSubset(DbEntities ents, PartsSubSetOrder order, [MarshalAs(UnmanagedType.U1)] bool isPipe)
		{
			uint result = 0u;
			uint result2 = 0u;
			if (ents != null)
			{
				int bestIndex = 0;
				if (order != null)
				{
					bestIndex = order.Count;
				}
				foreach (DbEntity current in ents.Values)
				{
					PartsSubSet partsSubSet = current as PartsSubSet;
					if ((object)partsSubSet != null && !partsSubSet.IsElectric() && isPipe == partsSubSet.IsPipe())
					{
						if (order == null)
						{
							return current.ID;
						}
						int orderIndex = order.IndexOf(partsSubSet.Name);
						if (orderIndex >= 0 && bestIndex > orderIndex)
						{
							bestIndex = orderIndex;
							result = current.ID;
						}
						else
						{
							result2 = current.ID;
						}
					}
				}
				if (result != 0)
				{
					result2 = result;
				}
			}
			return result2;
		}

		/// <summary>
		/// Copies insulation settings onto entity, but only when entity itself is an
		/// insulation-capable entity. With no commonAttribute they come from sourceEntity if that
		/// is also insulation-capable. With a commonAttribute they come from it, but only when
		/// sourceEntity is not insulation-capable. The viewport ID list is cleared and refilled,
		/// never merged.
		/// </summary>
		private void SetCommonAttributeforInsulation(FacilityEntity entity, FacilityEntity sourceEntity, FacilityCommonAttribute commonAttribute)
		{
			if ((object)entity != null && (object)sourceEntity != null)
			{
				if (!entity.IsDefInsulationEnt())
				{
					GC.KeepAlive(this);
					return;
				}
				if (commonAttribute == null)
				{
					if (sourceEntity.IsDefInsulationEnt())
					{
						entity.IsAutoInsulation = sourceEntity.IsAutoInsulation;
						entity.InsulationThickness = sourceEntity.InsulationThickness;
						entity.InsulationBasicNotDisp = sourceEntity.InsulationBasicNotDisp;
						entity.InsulationDispViewportIDClear();
						if (sourceEntity.InsulationDispViewportIDCount() > 0)
						{
							List<uint>.Enumerator enumerator = sourceEntity.InsulationDispViewportIDs.GetEnumerator();
							if (enumerator.MoveNext())
							{
								do
								{
									uint current = enumerator.Current;
									entity.InsulationDispViewportIDAdd(current);
								}
								while (enumerator.MoveNext());
							}
						}
					}
				}
				else if (!sourceEntity.IsDefInsulationEnt())
				{
					entity.IsAutoInsulation = commonAttribute.IsAutoInsulation;
					entity.InsulationThickness = commonAttribute.InsulationThickness;
					entity.InsulationBasicNotDisp = commonAttribute.InsulationBasicNotDisp;
					entity.InsulationDispViewportIDClear();
					uint[] insulationDisplayViewIDs = commonAttribute.InsulationDisplayViewIDs;
					if (insulationDisplayViewIDs != null)
					{
						foreach (uint viewportID in insulationDisplayViewIDs)
						{
							entity.InsulationDispViewportIDAdd(viewportID);
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Produces one entity set per inner node list and always replaces the output list. Inner
		/// lists that yield no entities are dropped, so output positions need not line up with
		/// input positions.
		/// </summary>
		public void GetNodesEntities(List<List<ContainerNode>> nodelist, ref List<DbEntities> entities)
		{
			DbEntities dbEntities = null;
			entities = new List<DbEntities>();
			foreach (List<ContainerNode> item in nodelist)
			{
				dbEntities = null;
				GetNodesEntities(item, ref dbEntities);
				if (dbEntities != null && dbEntities.Count > 0)
				{
					entities.Add(dbEntities);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Appends to the caller's set, or creates it when null. Nodes with ID 0 are skipped, and
		/// so are IDs already present, so entries from an earlier call are kept once.
		/// </summary>
		public void GetNodesEntities(List<ContainerNode> nodelist, ref DbEntities entities)
		{
			if (nodelist != null)
			{
				if (entities == null)
				{
					entities = new DbEntities();
				}
				foreach (ContainerNode node in nodelist)
				{
					if (node.ID != 0)
					{
						if (!entities.Contains(node.ID))
						{
							entities.Add(FindEntity(node.ID));
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Unlike the list overload, this one does not check for duplicates. It skips only nodes
		/// whose ID is 0 and returns an empty set for a null collection.
		/// </summary>
		public DbEntities GetNodesEntities(ContainerNodeCollection nodeCollection)
		{
			DbEntities dbEntities = new DbEntities();
			if (nodeCollection != null)
			{
				IEnumerator enumerator = nodeCollection.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ContainerNode containerNode = (ContainerNode)enumerator.Current;
						if (containerNode.ID != 0)
						{
							dbEntities.Add(FindEntity(containerNode.ID));
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				GC.KeepAlive(this);
				return dbEntities;
			}
			GC.KeepAlive(this);
			return dbEntities;
		}

		/// <summary>
		/// Resolves the single-line IDs of a route node with a nonzero ID. Duplicate IDs and IDs
		/// that FindEntity cannot resolve are skipped; a non-route node gives an empty set.
		/// </summary>
		public DbEntities GetNodesSingleLineEntities(ContainerNode node)
		{
			DbEntities dbEntities = new DbEntities();
			if (node.IsRoute() && node.ID != 0)
			{
				int index = 0;
				if (index < node.SingleIDCount)
				{
					while (true)
					{
						if (!dbEntities.Contains(node.get_SingleID(index)))
						{
							DbEntity dbEntity = FindEntity(node.get_SingleID(index));
							if (dbEntity != null)
							{
								dbEntities.Add(dbEntity);
							}
						}
						index++;
						if (index >= node.SingleIDCount)
						{
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return dbEntities;
		}

		/// <summary>
		/// Each node's single-line set is added into the caller's set, which is created when null.
		/// </summary>
		public void GetNodesSingleLineEntities(ContainerNodeCollection nodeCollection, ref DbEntities entities)
		{
			if (nodeCollection != null)
			{
				if (entities == null)
				{
					entities = new DbEntities();
				}
				IEnumerator enumerator = nodeCollection.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ContainerNode node = (ContainerNode)enumerator.Current;
						entities.Add(GetNodesSingleLineEntities(node));
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			GC.KeepAlive(this);
		}

		public void GetNodesSingleLineEntities(List<ContainerNode> nodelist, ref DbEntities entities)
		{
			if (nodelist != null)
			{
				if (entities == null)
				{
					entities = new DbEntities();
				}
				foreach (ContainerNode node in nodelist)
				{
					entities.Add(GetNodesSingleLineEntities(node));
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Maps entities to their container nodes through GetNode, and entities without a node are
		/// left out. entities must not be null.
		/// </summary>
		private List<ContainerNode> ToNodeList(DbEntities entities)
		{
			List<ContainerNode> list = new List<ContainerNode>();
			Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = entities.Values.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					DbEntity current = enumerator.Current;
					ContainerNode node = GetNode(current.ID);
					if (node != null)
					{
						list.Add(node);
					}
				}
				while (enumerator.MoveNext());
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Expands each entity whose exact type is SingleLine into the facility entities on it;
		/// subclasses of SingleLine and all other entities pass through unchanged. IDs already in
		/// the result are skipped.
		/// </summary>
		public DbEntities GetEntitiesSingleToDouble(DbEntities entities)
		{
			int index = 0;
			DbEntities dbEntities = new DbEntities();
			if (entities != null && entities.Count > 0)
			{
				Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = entities.Values.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						DbEntity current = enumerator.Current;
						if (current.GetType() == typeof(SingleLine))
						{
							List<uint> onLineIDs = ((SingleLine)current).OnLineIDs;
							if (onLineIDs != null && onLineIDs.Count != 0)
							{
								// Stays −1 until the first route, so non-route items before any
								// route are ignored. For OnLineIDs [F0, R1, F1, R2, F2] the output
								// is R1, F1, R2, and F0 and F2 are dropped.
								int lastRouteIndex = -1;
								DbEntities dbEntities2 = new DbEntities();
								index = 0;
								if (index < onLineIDs.Count)
								{
									while (true)
									{
										if (!dbEntities.Contains(onLineIDs[index]))
										{
											FacilityEntity facilityEntity = base.FindEntity(onLineIDs[index]) as FacilityEntity;
											if ((object)facilityEntity != null)
											{
												if (facilityEntity.IsRoute())
												{
													// Non-route items are gathered only after a route
													// has been found. Each new route adds the
													// pending batch first and then clears it, so the
													// batch is only flushed when a later route arrives.
													lastRouteIndex = index;
													dbEntities.Add(dbEntities2);
													dbEntities2.Clear();
													dbEntities.Add(facilityEntity);
												}
												else if (lastRouteIndex >= 0)
												{
													dbEntities2.Add(facilityEntity);
												}
											}
										}
										index++;
										if (index >= onLineIDs.Count)
										{
											break;
										}
									}
								}
							}
						}
						else
						{
							dbEntities.Add(current);
						}
					}
					while (enumerator.MoveNext());
				}
			}
			GC.KeepAlive(this);
			return dbEntities;
		}

		/// <summary>
		/// Saves the five automatic-division flags into the ref arguments, reading each with true
		/// passed as the default, and then sets all five to false. Pass the saved values to
		/// OriginalSettingAutomaticDivision afterwards to restore them.
		/// </summary>
		public static void OffSettingAutomaticDivision(SettingsProvider data, ref bool isAutomaticDivisionDuct, ref bool isAutomaticDivisionElBusDuct, ref bool isAutomaticDivisionElRack, ref bool isAutomaticDivisionElDuct, ref bool isAutomaticDivisionElRaceway)
		{
			isAutomaticDivisionDuct = data.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
			isAutomaticDivisionElBusDuct = data.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
			isAutomaticDivisionElRack = data.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
			isAutomaticDivisionElDuct = data.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
			isAutomaticDivisionElRaceway = data.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);
		}

		/// <summary>
		/// Writes back the five flags saved by OffSettingAutomaticDivision, under the same keys.
		/// </summary>
		public static void OriginalSettingAutomaticDivision(SettingsProvider data, [MarshalAs(UnmanagedType.U1)] bool isAutomaticDivisionDuct, [MarshalAs(UnmanagedType.U1)] bool isAutomaticDivisionElBusDuct, [MarshalAs(UnmanagedType.U1)] bool isAutomaticDivisionElRack, [MarshalAs(UnmanagedType.U1)] bool isAutomaticDivisionElDuct, [MarshalAs(UnmanagedType.U1)] bool isAutomaticDivisionElRaceway)
		{
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", isAutomaticDivisionDuct);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", isAutomaticDivisionElBusDuct);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", isAutomaticDivisionElRack);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", isAutomaticDivisionElDuct);
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", isAutomaticDivisionElRaceway);
		}

		/// <summary>
		/// True only for a non-null entity that reports IsCanvas.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsChainedItemChangeDuctPartsByRouteMaterial(FacilityEntity entity)
		{
			int isCanvas;
			if ((object)entity != null && entity.IsCanvas())
			{
				isCanvas = 1;
			}
			else
			{
				isCanvas = 0;
			}
			return (byte)isCanvas != 0;
		}

		/// <summary>
		/// Returns the first node (top true) or the last node (top false) whose movement IsRoute
		/// equals route. It returns null for a null or empty list, or when no node matches.
		/// </summary>
		private ContainerNode FindNode(List<ContainerNode> nodelist, [MarshalAs(UnmanagedType.U1)] bool route, [MarshalAs(UnmanagedType.U1)] bool top)
		{
			if (nodelist != null && nodelist.Count != 0)
			{
				if (top)
				{
					for (int index = 0; index < nodelist.Count; index++)
					{
						if (nodelist[index].Movement.IsRoute() == route)
						{
							ContainerNode result = nodelist[index];
							GC.KeepAlive(this);
							return result;
						}
					}
				}
				else
				{
					for (int index = nodelist.Count - 1; index >= 0; index--)
					{
						if (nodelist[index].Movement.IsRoute() == route)
						{
							ContainerNode result3 = nodelist[index];
							GC.KeepAlive(this);
							return result3;
						}
					}
				}
				GC.KeepAlive(this);
				return null;
			}
			GC.KeepAlive(this);
			return null;
		}
	}
}
