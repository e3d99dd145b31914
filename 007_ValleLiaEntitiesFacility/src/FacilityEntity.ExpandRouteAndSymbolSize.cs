/*
 * Gathers the database entities that belong to a facility entity's route inside its container, for
 * route expansion, bend-route selection and the target-room text, and derives symbol size scales.
 * Most route queries resolve this entity's container and node, ask the container or node for
 * related nodes, then turn node IDs back into entities through FindEntity, skipping IDs that no
 * longer resolve. GetExpandRoute turns a mode into GetRouteArg flags and passes them to
 * GetRouteWithParameter, which GetTargetRooms also reuses with both directions and the purpose and
 * junction flags set. Symbol sizing divides a parts-item base size by a per-key scale, and
 * view-scale ratios come from the single-line settings for the same key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		/// <summary>
		/// Returns the entities lying strictly between this entity and the given one along their
		/// shared container, excluding both ends. When the other entity is exactly a SingleLine
		/// (subclasses fail the exact type test), the call is made on it with the roles swapped. A
		/// null entity, a zero ContainerID or different containers all yield an empty collection,
		/// never null.
		/// </summary>
		public virtual DbEntities GetRouteBetween(FacilityEntity entity, Viewport viewport)
		{
			if (entity != null && entity.GetType() == typeof(SingleLine))
			{
				return entity.GetRouteBetween(this, viewport);
			}
			DbEntities dbEntities = new DbEntities();
			if (entity == null)
			{
				return dbEntities;
			}
			if (ContainerID > 0u && ContainerID == entity.ContainerID)
			{
				ContainerNode containerNode = GetContainerNode();
				if (containerNode != null)
				{
					List<ContainerNode> betweenNodes = containerNode.GetBetweenNodes(entity.GetContainerNode());
					if (betweenNodes != null && betweenNodes.Count > 0)
					{
						foreach (ContainerNode item in betweenNodes)
						{
							if (item.ID != base.ID && item.ID != entity.ID)
							{
								// Between-nodes whose ID no longer resolves to a FacilityEntity
								// are skipped rather than added.
								if (!(base.FindEntity(item.ID) is FacilityEntity facilityEntity))
								{
									continue;
								}
								// A Pipe or Duct shown in single-line form in this viewport
								// contributes its single-line entity IDs instead of itself, and
								// IDs already collected are not added again. With a null viewport
								// every between-entity is added whole.
								if (viewport != null && facilityEntity.canSingleDepiction(viewport) && (facilityEntity.GetType() == typeof(Pipe) || facilityEntity.GetType() == typeof(Duct)))
								{
									for (int i = 0; i < item.SingleIDCount; i++)
									{
										if (!dbEntities.Contains(item.get_SingleID(i)))
										{
											DbEntity dbEntity = base.FindEntity(item.get_SingleID(i));
											if (dbEntity != null)
											{
												dbEntities.Add(dbEntity);
											}
										}
									}
								}
								else
								{
									dbEntities.Add(facilityEntity);
								}
							}
						}
						return dbEntities;
					}
					return dbEntities;
				}
				return dbEntities;
			}
			return dbEntities;
		}

		/// <summary>
		/// Returns null, not an empty collection, when this entity has no container, the container
		/// ID does not resolve to a Container, or this entity has no node in it; GetTargetRooms
		/// tests for that null.
		/// </summary>
		public virtual DbEntities GetRouteWithParameter(Viewport viewport, GetRouteArg arg)
		{
			if (ContainerID == 0)
			{
				return null;
			}
			ContainerNode containerNode;
			if (base.FindEntity(ContainerID) is Container container && (containerNode = GetContainerNode()) != null)
			{
				ContainerNodeCollection nodesWithParameter = container.GetNodesWithParameter(arg, containerNode);
				return GetEntities(nodesWithParameter, viewport);
			}
			return null;
		}

		/// <summary>
		/// The base version ignores both arguments and returns the same frame as the parameterless
		/// overload.
		/// </summary>
		public virtual ExpandRouteInfo GetExpandRouteInfo(Point selectPoint, Viewport viewport)
		{
			return GetExpandRouteInfo();
		}

		/// <summary>
		/// Builds a local frame at BasePoint: WVector is the unit vector of Vector.Vertical() and
		/// HVector the unit cross product of Vector and WVector, so all axes derive from Vector
		/// alone. W, H and L are zero in this base version.
		/// </summary>
		public virtual ExpandRouteInfo GetExpandRouteInfo()
		{
			return new ExpandRouteInfo
			{
				Point = BasePoint,
				UpperVector = base.Vector,
				WVector = base.Vector.Vertical().UnitVector(),
				HVector = Point.Cross(base.Vector, base.Vector.Vertical().UnitVector()).UnitVector(),
				W = 0.0,
				H = 0.0,
				L = 0.0
			};
		}

		public virtual DbEntities GetExpandRoute(ExpandRouteArg arg)
		{
			// At least one direction is required; with neither Upper nor Lower set the result is
			// null before the mode is looked at.
			if (!arg.Upper && !arg.Lower)
			{
				return null;
			}
			DbEntities dbEntities = null;
			// Each mode copies Upper, Lower and PortNo into a fresh GetRouteArg and sets only its
			// own narrowing flags; a mode not listed leaves the result null. All and Root differ
			// only in Root also requesting the Main route type, while StraightBranch requests Main
			// without the junction flag.
			switch (arg.Mode)
			{
			case ExpandRouteMode.All:
			{
				// With the named debug switch on, All ignores the argument flags and returns every
				// node of the container; a null container then gives an empty collection rather
				// than null.
				if (Application.get_Debug("機器を超えて系統選択"))
				{
					dbEntities = new DbEntities();
					Container container = GetContainer();
					if (container == null)
					{
						break;
					}
					foreach (ContainerNode node in container.GetAllNodes())
					{
						DbEntity dbEntity = base.FindEntity(node.ID);
						if (dbEntity != null)
						{
							dbEntities.Add(dbEntity);
						}
					}
					break;
				}
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.JunctionFlag = true;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.NoJunction:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.Root:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.JunctionFlag = true;
				getRouteArg.RouteTypeFlag = GetRouteArg.RouteType.Main;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.Straight:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.RouteTypeFlag = GetRouteArg.RouteType.Straight;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.StraightBranch:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.RouteTypeFlag = GetRouteArg.RouteType.Main;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.Height:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.HeightFlag = true;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.Purpose:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.PurposeFlag = true;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.Size:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.SizeTypeFlag = GetRouteArg.SizeType.Equal;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			case ExpandRouteMode.Horizontal:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.SameHeightFlag = true;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			// Tilt bypasses GetRouteArg and asks the container directly for nodes sharing this
			// node's tilt; the result stays null when there is no container or node.
			case ExpandRouteMode.Tilt:
			{
				if (ContainerID != 0 && base.FindEntity(ContainerID) is Container container && GetContainerNode() is ContainerNode node)
				{
					List<ContainerNode> nodesWithSameTilt = container.GetNodesWithSameTilt(arg.Upper, arg.Lower, arg.PortNo, node);
					dbEntities = GetEntities(nodesWithSameTilt, arg.Viewport);
				}
				break;
			}
			// Combines the Purpose flag with JunctionFlag and AcrossJunction, the same flag set
			// GetTargetRooms uses.
			case ExpandRouteMode.PurposeAcrossJunction:
			{
				GetRouteArg getRouteArg = new GetRouteArg();
				getRouteArg.UpperFlag = arg.Upper;
				getRouteArg.LowerFlag = arg.Lower;
				getRouteArg.PortNo = arg.PortNo;
				getRouteArg.PurposeFlag = true;
				getRouteArg.JunctionFlag = true;
				getRouteArg.AcrossJunction = true;
				dbEntities = GetRouteWithParameter(arg.Viewport, getRouteArg);
				break;
			}
			}
			return dbEntities;
		}

		/// <summary>
		/// Delegates to GetConnectPointNo, so a property name maps to the same point number a
		/// connection-point lookup gives.
		/// </summary>
		public virtual short GetExternalReferencePointNo(string propertyName)
		{
			return GetConnectPointNo(propertyName);
		}

		/// <summary>
		/// 円管選択時に拡大されるエンティティを取得
		/// </summary>
		public DbEntities GetBendRouteEntities()
		{
			// Turns each ID from GetBendRouteIDs back into an entity, dropping IDs that no longer
			// resolve; returns null when the ID list is null or empty.
			List<uint> bendRouteIDs = GetBendRouteIDs();
			if (bendRouteIDs != null && bendRouteIDs.Count > 0)
			{
				DbEntities dbEntities = new DbEntities();
				foreach (uint item in bendRouteIDs)
				{
					DbEntity dbEntity = base.FindEntity(item);
					if (dbEntity != null)
					{
						dbEntities.Add(dbEntity);
					}
				}
				return dbEntities;
			}
			return null;
		}

		/// <summary>
		/// 円管選択時に拡大されるエンティティのIDのリストを取得
		/// </summary>
		public List<uint> GetBendRouteIDs()
		{
			// Defaults to this entity's own ID alone; when the container reports bend-route nodes,
			// the list is replaced by their IDs in node order, skipping zero and repeated IDs.
			// Example: nodes with IDs 12, 0, 15, 12 give [12, 15].
			List<uint> list = new List<uint>();
			list.Add(base.ID);
			Container container = null;
			if (ContainerID > 0u)
			{
				container = (base.FindEntity(ContainerID) as Container);
			}
			if (container != null)
			{
				List<ContainerNode> bendRouteNodes = container.GetBendRouteNodes(this);
				if (bendRouteNodes != null && bendRouteNodes.Count > 0)
				{
					list.Clear();
					foreach (ContainerNode item in bendRouteNodes)
					{
						if (item.ID != 0 && !list.Contains(item.ID))
						{
							list.Add(item.ID);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// 円管選択時に拡大されるエンティティを取得
		/// </summary>
		public DbEntities GetBendRouteEntitiesWithNipple(uint nippleID)
		{
			// Same conversion as GetBendRouteEntities, but over the nipple-aware ID list.
			List<uint> bendRouteIDsWithNipple = GetBendRouteIDsWithNipple(nippleID);
			if (bendRouteIDsWithNipple != null && bendRouteIDsWithNipple.Count > 0)
			{
				DbEntities dbEntities = new DbEntities();
				foreach (uint item in bendRouteIDsWithNipple)
				{
					DbEntity dbEntity = base.FindEntity(item);
					if (dbEntity != null)
					{
						dbEntities.Add(dbEntity);
					}
				}
				return dbEntities;
			}
			return null;
		}

		/// <summary>
		/// 円管選択時に拡大されるエンティティのIDのリストを取得（エルボの場合片足エルボのみ）
		/// </summary>
		public List<uint> GetBendRouteIDsWithNipple(uint nippleID)
		{
			List<uint> list = new List<uint>();
			list.Add(base.ID);
			Container container = null;
			if (ContainerID > 0u)
			{
				container = (base.FindEntity(ContainerID) as Container);
			}
			if (container != null)
			{
				List<ContainerNode> bendRouteNodes = container.GetBendRouteNodes(this);
				// Two or more bend nodes are needed because both ends are examined with a
				// neighbour: the first node is paired with the second, the last with the one
				// before it. For three nodes, index 0 pairs with 1 and index 2 with 1.
				if (bendRouteNodes != null && bendRouteNodes.Count > 1)
				{
					list.Clear();
					foreach (ContainerNode item in bendRouteNodes)
					{
						if (item.ID != 0 && !list.Contains(item.ID))
						{
							list.Add(item.ID);
						}
					}
					// The node GetNodeToBranchingNodeOfOtherNodeSide returns for each end is
					// appended unless it is null or is the nipple itself.
					ContainerNode firstBranchNode = bendRouteNodes[0].GetNodeToBranchingNodeOfOtherNodeSide(bendRouteNodes[1]);
					if (firstBranchNode != null && firstBranchNode.ID != nippleID)
					{
						list.Add(firstBranchNode.ID);
					}
					int beforeLastIndex = bendRouteNodes.Count - 2;
					int lastIndex = bendRouteNodes.Count - 1;
					ContainerNode lastBranchNode = bendRouteNodes[lastIndex].GetNodeToBranchingNodeOfOtherNodeSide(bendRouteNodes[beforeLastIndex]);
					if (lastBranchNode != null && lastBranchNode.ID != nippleID)
					{
						list.Add(lastBranchNode.ID);
					}
				}
				else
				{
					// With fewer than two bend nodes, the list falls back to this entity plus the
					// main nodes on its branch side and parent side, each left out when absent or
					// equal to nippleID.
					list.Clear();
					list.Add(base.ID);
					ContainerNode ownNode = GetContainerNode();
					if (ownNode.GetMainNodeOfBranchSide() != null && ownNode.GetMainNodeOfBranchSide().ID != nippleID)
					{
						list.Add(ownNode.GetMainNodeOfBranchSide().ID);
					}
					if (ownNode.GetMainNodeOfParentSide() != null && ownNode.GetMainNodeOfParentSide().ID != nippleID)
					{
						list.Add(ownNode.GetMainNodeOfParentSide().ID);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// 上下左右の円管統合を拡大しない機器の場合、過去の拡大方法で拡大される配管のIDを取得
		/// ※梯子型の取り出し配管をエルボの子機で拡大した場合
		/// </summary>
		public bool TryGetBendTypeRouteID(ref uint id)
		{
			// Three or more IDs are required; the list is sorted ascending and the smallest ID is
			// reported, so the choice depends on ID values, not route order. Example: IDs 42, 17,
			// 30 yield 17. Fewer IDs leave id untouched and return false.
			List<uint> bendRouteIDsSingleFriendly = GetBendRouteIDsSingleFriendly();
			if (bendRouteIDsSingleFriendly != null && bendRouteIDsSingleFriendly.Count >= 3)
			{
				bendRouteIDsSingleFriendly.Sort();
				id = bendRouteIDsSingleFriendly[0];
				return true;
			}
			return false;
		}

		/// <summary>
		/// 機器選択をせずに配管を選択した場合の管の選択を行うかどうかの判定
		/// エルボは親子連結部を含む
		/// </summary>
		public virtual List<uint> GetBendRouteIDsSingleFriendly()
		{
			// The base reuses GetBendRouteIDs, so an entity outside any container yields only its
			// own ID and TryGetBendTypeRouteID then returns false.
			return GetBendRouteIDs();
		}

		public override bool TryGetParentGUIDEntity(ref DbEntity entity)
		{
			// Reports the entity for the smallest ID of a bend route with three or more IDs;
			// otherwise entity is left as passed in and false is returned.
			uint id = 0u;
			if (TryGetBendTypeRouteID(ref id))
			{
				entity = FindEntity(id);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 自分の対象階機能を使用できる機能
		/// </summary>
		public bool IsEnableTargetRooms()
		{
			// Only the duct, pipe, air-faucet and moving-object categories allow the target-room
			// feature; every other category returns false.
			switch (base.EntityCategoryType)
			{
			case EntityInfo.CategoryTypes.Duct:
			case EntityInfo.CategoryTypes.Pipe:
			case EntityInfo.CategoryTypes.AirFaucet:
			case EntityInfo.CategoryTypes.MovingObject:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// 自分から系統を辿って最上流の機器を見つけ、その対象室を名称並べの文字列として返す
		/// </summary>
		public string GetTargetRooms()
		{
			// A stored non-empty targetRooms value wins and no route is traced; otherwise the text
			// is rebuilt on every call, as nothing here stores it.
			if (!string.IsNullOrEmpty(targetRooms))
			{
				return targetRooms;
			}
			GetRouteArg getRouteArg = new GetRouteArg();
			getRouteArg.UpperFlag = true;
			getRouteArg.LowerFlag = true;
			getRouteArg.PurposeFlag = true;
			getRouteArg.JunctionFlag = true;
			getRouteArg.AcrossJunction = true;
			FacilityEntity facilityEntity = this;
			// Without a node there is nothing to trace, so the fixed not-set text is returned; the
			// same text ends every later failure path.
			if (this.ContainerNode == null)
			{
				return "対象室未設定";
			}
			// A junction is not traced from itself: a neighbouring route entity with a resolvable
			// purpose is chosen instead. A duct purpose beats a non-duct one, and within the same
			// kind the lowest index in the document's purpose order wins, ties keeping the first
			// seen. Example: non-duct at 3, then duct at 5, then duct at 2 ends with the duct at
			// 2.
			if (IsJunction())
			{
				facilityEntity = null;
				int bestOrder = -1;
				bool bestIsDuct = false;
				PurposeOrder purposeOrder = new PurposeOrder(Application.PurposeList);
				purposeOrder.Load(base.Database.DocumentSettings);
				foreach (ContainerNode aroundNode in this.ContainerNode.GetAroundRouteNodes())
				{
					if (!(base.FindEntity(aroundNode.ID) is FacilityEntity aroundEntity) || !(base.FindEntity(aroundNode.PurposeID) is Purpose purpose))
					{
						continue;
					}
					int order = purposeOrder.IndexOf(purpose.Name);
					bool isDuct = purpose.IsDuct();
					if (facilityEntity != null && ((bestIsDuct && !isDuct) || (bestIsDuct == isDuct && order >= bestOrder)))
					{
						continue;
					}
					facilityEntity = aroundEntity;
					bestOrder = order;
					bestIsDuct = isDuct;
				}
			}
			if (facilityEntity == null)
			{
				return "対象室未設定";
			}
			// The start entity is appended so it is examined too; when this entity is a junction,
			// that start is the neighbour chosen above. A null route means the start had no
			// container or node.
			DbEntities routeWithParameter = facilityEntity.GetRouteWithParameter(null, getRouteArg);
			if (routeWithParameter == null)
			{
				return "対象室未設定";
			}
			routeWithParameter.Add(facilityEntity);
			FloorAndRoomCollection floorAndRoomCollection = new FloorAndRoomCollection();
			foreach (DbEntity item in routeWithParameter)
			{
				// Only junctions and entities for which IsEdgeWovenWire holds supply rooms, and
				// this entity itself is skipped.
				if (item.ID == base.ID || !(item is FacilityEntity routeEntity) || (!routeEntity.IsJunction() && !routeEntity.IsEdgeWovenWire()))
				{
					continue;
				}
				ContainerNode junctionNode = routeEntity.ContainerNode;
				if (junctionNode == null)
				{
					continue;
				}
				ContainerNode routeNode = null;
				// The entity is dropped when the first route neighbour found lies on its parent
				// side and a later one on its branch side, or the reverse, since the route then
				// passes through it; with no route neighbour at all, routeNode stays null and it
				// is dropped too.
				foreach (ContainerNode aroundNode in junctionNode.GetAroundRouteNodes())
				{
					if (!routeWithParameter.Contains(aroundNode.ID))
					{
						continue;
					}
					if (routeNode == null)
					{
						routeNode = aroundNode;
						continue;
					}
					if (routeNode.IsParentSide(junctionNode) && aroundNode.IsBranchSide(junctionNode))
					{
						routeNode = null;
						break;
					}
					if (routeNode.IsBranchSide(junctionNode) && aroundNode.IsParentSide(junctionNode))
					{
						routeNode = null;
						break;
					}
				}
				if (routeNode == null)
				{
					continue;
				}
				// Entities without a floor-and-room pair are skipped without ending the search.
				FloorAndRoomKeyPair floorAndRoom = routeEntity.GetFloorAndRoom(false);
				if (floorAndRoom != null)
				{
					floorAndRoomCollection.Add(floorAndRoom);
				}
			}
			if (floorAndRoomCollection.Count == 0)
			{
				return "対象室未設定";
			}
			// Pairs are ordered by the floor height settings and the zone settings' room
			// categories, then each is written as floor followed by room and joined with the
			// ideographic comma.
			FloorAndRoomKeyPair[] sortedArray = floorAndRoomCollection.GetSortedArray(base.FloorHeightSetting, base.Database.ZoneSettingWithExternal.GetRoomCategory());
			List<string> list = new List<string>();
			for (int i = 0; i < sortedArray.Length; i++)
			{
				FloorAndRoomKeyPair floorAndRoomKeyPair = sortedArray[i];
				list.Add(floorAndRoomKeyPair.Floor + floorAndRoomKeyPair.Room);
			}
			return string.Join("、", list.ToArray());
		}

		public void CheckViewportIDs()
		{
			// Each of the three viewport ID lists is pruned in place of IDs that no longer resolve
			// to an entity of the viewport type; a null list stays null. After RemoveAt the index
			// steps back so the element that slid into that slot is checked: with [5, 9, 7] and 9
			// stale, index 1 is checked again and then holds 7.
			if (viewportIDs != null)
			{
				for (int i = 0; i < viewportIDs.Count; i++)
				{
					DbEntity dbEntity = base.FindEntity(viewportIDs[i]);
					if (dbEntity != null && dbEntity.EntityType == "ValleLia.Drawing.Viewport.Viewport")
					{
						continue;
					}
					viewportIDs.RemoveAt(i);
					i--;
				}
			}
			if (hideViewportIDs != null)
			{
				for (int j = 0; j < hideViewportIDs.Count; j++)
				{
					DbEntity dbEntity = base.FindEntity(hideViewportIDs[j]);
					if (dbEntity != null && dbEntity.EntityType == "ValleLia.Drawing.Viewport.Viewport")
					{
						continue;
					}
					hideViewportIDs.RemoveAt(j);
					j--;
				}
			}
			if (insulationDispViewportIDs != null)
			{
				for (int k = 0; k < insulationDispViewportIDs.Count; k++)
				{
					DbEntity dbEntity = base.FindEntity(insulationDispViewportIDs[k]);
					if (dbEntity != null && dbEntity.EntityType == "ValleLia.Drawing.Viewport.Viewport")
					{
						continue;
					}
					insulationDispViewportIDs.RemoveAt(k);
					k--;
				}
			}
		}

		/// <summary>
		/// キーを見て長バーの接続品なら番号を返す
		/// </summary>
		public short GetBarbChainedItemNo(string key)
		{
			// Reads the second underscore-separated segment; it counts only if it is exactly eight
			// characters and starts with the seven-letter prefix, and its eighth character is
			// converted. Example: "A_Chained3" gives 3, while "A_Chained12" or a key without an
			// underscore gives -1. The key must be non-null, since Split is called on it.
			string prefix = "Chained";
			string[] array = key.Split('_');
			if (array.Length > 1)
			{
				string part = array[1];
				if (part.Length == 8 && part.Substring(0, 7).Equals(prefix))
				{
					return StringConvert.ToInt16(part.Substring(7));
				}
			}
			return -1;
		}

		/// <summary>
		/// 記号サイズのキーから基本スケールを取得する
		/// </summary>
		public double GetBasicScaleOfSymbolScaleKey()
		{
			// Divisor for GetSymbolBaseSize: a null or empty key gives 1.4, a key not listed gives
			// 1.0, and each listed key has a fixed factor.
			string symbolScaleKey = GetSymbolScaleKey();
			if (string.IsNullOrEmpty(symbolScaleKey))
			{
				return 1.4;
			}
			switch (symbolScaleKey)
			{
			default:
				return 1.0;
			case "一般":
			case "排水":
			case "排水2":
			case "排水3":
				return 1.4;
			case "汚水":
				return 2.5;
			case "弁類":
				return 2.6;
			case "冷媒":
			case "ダンパー類":
				return 2.0;
			case "キャンバス":
				return 4.0;
			case "VAV・CAV":
			case "消音エルボ":
				return 5.0;
			case "ダクト1":
			case "ダクト2":
			case "ダクト3":
			case "ダクト4":
			// Duct keys and any key starting with the spiral prefix use 2.0 for an entity that is
			// not a DuctJoint or is a hopper or circular duct part, and 1.4 for other duct joints;
			// the pattern case is tried only after the constant labels fail to match.
			case string spiralKey when spiralKey.StartsWith("スパイラル"):
			{
				DuctJoint ductJoint = this as DuctJoint;
				if (ductJoint == null || ductJoint.IsHopperCategory() || ductJoint.IsCircleDuctParts())
				{
					return 2.0;
				}
				return 1.4;
			}
			}
		}

		/// <summary>
		/// プロパティテキストセットで現在選択されているテキストを取得する
		/// </summary>
		public string GetPartsSubSetText()
		{
			// Intersects this entity's property IDs with the IDs listed under the subset
			// property's category and name, and returns the text of one whose state is not None.
			// Without that property info or any such set ID, the result is an empty string.
			if (Application.PropertyInfos.GetInfo("PartsSubSet.PartsSubSet") is PropertyInfo propertyInfo)
			{
				string name = propertyInfo.Name;
				string category = propertyInfo.Category;
				var subSetIDs = Application.PropertyInfos.GetIDs(category, name);
				HashSet<string> hashSet = new HashSet<string>(GetPropertyIDs().OfType<string>());
				hashSet.IntersectWith(subSetIDs.OfType<string>());
				foreach (string item in hashSet)
				{
					if (GetPropertyState(item) != DbEntity.PropertyState.None)
					{
						return GetPropertyText(item);
					}
				}
			}
			return "";
		}

		/// <summary>
		/// サイズのドット比率の取得
		/// </summary>
		public double GetSymbolBaseSize(Point vector)
		{
			// With per-axis sizing enabled, the local X, Y and Normal axes are scaled by their own
			// factors, each combined with vector through Point.Valvavan, and the absolute results
			// become the components of a point whose length is returned. Example: values 3, 4 and
			// 0 give 5.
			if (EnablePropertySingleSizeAxis)
			{
				double x = System.Math.Abs(Point.Valvavan(base.Vector * GetSymbolBaseSizeX(), vector));
				double y = System.Math.Abs(Point.Valvavan(base.YVector * GetSymbolBaseSizeY(), vector));
				double z = System.Math.Abs(Point.Valvavan(base.Normal * GetSymbolBaseSizeZ(), vector));
				Point point = new Point(x, y, z);
				return point.Length();
			}
			return GetSymbolBaseSize();
		}

		/// <summary>
		/// サイズのドット比率の取得
		/// </summary>
		public virtual double GetSymbolBaseSize()
		{
			// The parts-item base size is divided by the per-key scale; for example 2.8 with a key
			// mapped to 1.4 gives 2.0. The divisor is never zero, as every branch of
			// GetBasicScaleOfSymbolScaleKey returns a positive constant.
			double num = GetSymbolSizeBaseBySymbolPartsItem();
			return num / GetBasicScaleOfSymbolScaleKey();
		}

		/// <summary>
		/// サイズのドット比率の取得
		/// </summary>
		public virtual double GetSymbolBaseSizeX()
		{
			// Per-axis factors default to 1.0, so without overrides the axis-sized path weighs all
			// three axes equally.
			return 1.0;
		}

		/// <summary>
		/// サイズのドット比率の取得
		/// </summary>
		public virtual double GetSymbolBaseSizeY()
		{
			return 1.0;
		}

		/// <summary>
		/// サイズのドット比率の取得
		/// </summary>
		public virtual double GetSymbolBaseSizeZ()
		{
			return 1.0;
		}

		/// <summary>
		/// 記号サイズが使用可能かどうか
		/// </summary>
		public bool IsEnabledSymbolSize()
		{
			// The symbol parts item is preferred and the general parts item is the fallback; the
			// size is usable only when the stored value converts to a non-zero number. The X, Y
			// and Z checks below follow the same pattern with their own property keys.
			PartsItem partsItem = GetSymbolPartsItem();
			if (partsItem == null)
			{
				partsItem = GetPartsItem();
				if (partsItem == null)
				{
					return false;
				}
			}
			return StringConvert.ToDouble(partsItem.GetPropertyValue("記号サイズ")) != 0.0;
		}

		/// <summary>
		/// 記号サイズ(X)が使用可能かどうか
		/// </summary>
		public bool IsEnabledSymbolSizeX()
		{
			PartsItem partsItem = GetSymbolPartsItem();
			if (partsItem == null)
			{
				partsItem = GetPartsItem();
				if (partsItem == null)
				{
					return false;
				}
			}
			return StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeX")) != 0.0;
		}

		/// <summary>
		/// 記号サイズ(Y)が使用可能かどうか
		/// </summary>
		public bool IsEnabledSymbolSizeY()
		{
			PartsItem partsItem = GetSymbolPartsItem();
			if (partsItem == null)
			{
				partsItem = GetPartsItem();
				if (partsItem == null)
				{
					return false;
				}
			}
			return StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeY")) != 0.0;
		}

		/// <summary>
		/// 記号サイズ(Z)が使用可能かどうか
		/// </summary>
		public bool IsEnabledSymbolSizeZ()
		{
			PartsItem partsItem = GetSymbolPartsItem();
			if (partsItem == null)
			{
				partsItem = GetPartsItem();
				if (partsItem == null)
				{
					return false;
				}
			}
			return StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeZ")) != 0.0;
		}

		public double GetSymbolBaseSizeW(ref PartsItem.SymbolRegisterAxis axis)
		{
			// Unlike the IsEnabled checks there is no fallback to the general parts item: without
			// a symbol parts item the width is 0.0. The axis is passed by reference, so callers
			// see any value the parts item sets.
			PartsItem partsItem = GetSymbolPartsItem();
			if (partsItem == null)
			{
				return 0.0;
			}
			return partsItem.GetDesignSymbolSizeW(ref axis);
		}

		public double GetSymbolBaseSizeW()
		{
			// Starts from X_UP and discards whatever axis the lookup reports back; the height
			// overload below works the same way.
			PartsItem.SymbolRegisterAxis axis = PartsItem.SymbolRegisterAxis.X_UP;
			return GetSymbolBaseSizeW(ref axis);
		}

		public double GetSymbolBaseSizeH(ref PartsItem.SymbolRegisterAxis axis)
		{
			PartsItem partsItem = GetSymbolPartsItem();
			if (partsItem == null)
			{
				return 0.0;
			}
			return partsItem.GetDesignSymbolSizeH(ref axis);
		}

		public double GetSymbolBaseSizeH()
		{
			PartsItem.SymbolRegisterAxis axis = PartsItem.SymbolRegisterAxis.X_UP;
			return GetSymbolBaseSizeH(ref axis);
		}

		protected double GetSymbolRatioByViewScale(IDrawingSurface drawingSurface)
		{
			// A null surface or a zero TransformScale yields the neutral ratio 1.0, which also
			// avoids dividing by zero; otherwise the view scale is the reciprocal, so a
			// TransformScale of 0.01 becomes a view scale of 100.
			if (drawingSurface == null)
			{
				return 1.0;
			}
			if (drawingSurface.TransformScale == 0.0)
			{
				return 1.0;
			}
			double viewScale = 1.0 / drawingSurface.TransformScale;
			return GetSymbolRatioByViewScale(viewScale);
		}

		public virtual double GetSymbolRatioByViewScale(double viewScale)
		{
			// The ratio comes from the single-line purpose symbol size registered for this
			// entity's symbol scale key; without one the ratio is 1.0.
			string symbolScaleKey = GetSymbolScaleKey();
			SingleLinePurposeSymbolSize singleLinePurposeSymbolSize = base.SingleLineSetting.get_PurposeSymbolSize(symbolScaleKey);
			if (singleLinePurposeSymbolSize == null)
			{
				return 1.0;
			}
			return singleLinePurposeSymbolSize.GetSymbolSize(viewScale);
		}

		/// <summary>
		/// Same guards and reciprocal as the general version, then dispatched through the virtual W
		/// overload so derived types can give width its own ratio.
		/// </summary>
		protected double GetSymbolRatioByViewScaleW(IDrawingSurface drawingSurface)
		{
			if (drawingSurface == null)
			{
				return 1.0;
			}
			if (drawingSurface.TransformScale == 0.0)
			{
				return 1.0;
			}
			double viewScale = 1.0 / drawingSurface.TransformScale;
			return GetSymbolRatioByViewScaleW(viewScale);
		}

		public virtual double GetSymbolRatioByViewScaleW(double viewScale)
		{
			// In the base version the width ratio equals the general ratio.
			return GetSymbolRatioByViewScale(viewScale);
		}
	}
}
