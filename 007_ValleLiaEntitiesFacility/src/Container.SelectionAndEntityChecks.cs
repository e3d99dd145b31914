/*
 * Predicates on a Container that classify container nodes and the facility entities, purposes and
 * parts subsets behind them, for route collection, connection, shape and cut-length checks. The
 * largest, AddSelectionToNodeCollection, runs a candidate node through a fixed sequence of filters
 * driven by a GetRouteArg: junction handling, separate points, purpose, tilt, size, height and
 * route type. It appends the node to the caller's nodeCollection only when every filter passes,
 * and in a few junction and chamber cases it appends the node yet still returns false. Most
 * instance helpers look up an entity or subset for a node and return false when that lookup yields
 * null. The static IsCutLengthNode overloads work from a Database instead of the instance.
 */
using System;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// <para>コンテナ.</para>
	/// <para>設備エンティティをリレーションシップしてコンテナを形成する.</para>
	/// <para>設備名は"Container"という文字列を使用する.</para>
	/// </summary>
	public partial class Container : SystemEntity
		, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// <para>ルート設備が非表示かを判定する.</para>
		/// </summary>
		private bool IsNonDisplayRoute(ContainerNode routenode)
		{
			bool ret;
			// True only when the node resolves to a route facility entity that is not displayed; a
			// missing or non-route entity gives false.
			FacilityEntity fent = FindFacilityEntity(routenode);
			if (fent != null && fent.IsRoute())
			{
				ret = !fent.IsDisplayPrimitive();
				GC.KeepAlive(this);
				return ret;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// <para>選択ノードをノードコレクションに追加する</para>
		/// </summary>
		/// <param name="arg"></param>
		/// <param name="beforeNode"></param>
		/// <param name="selectNode"></param>
		/// <param name="nodeCollection"></param>
		/// <returns></returns>
		private bool AddSelectionToNodeCollection(GetRouteArg arg, ContainerNode beforeNode, ContainerNode selectNode, ContainerNodeCollection nodeCollection)
		{
			FacilityEntity fentity = null;
			FacilityEntity selsrouteent = null;
			bool isDivideSimulationBox = false;
			string entityName;
			Point vector, dirVector1;
			double maxTilt;
			// A node already collected is rejected before any other test, so a revisited node ends
			// the walk and is not added twice here.
			if (nodeCollection.Contains(selectNode))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!arg.JunctionFlag)
			{
				if (selectNode.Movement.IsJunction())
				{
					fentity = null;
					// A junction is pass-through when it is cell parts, or poly header parts on a
					// non-Main route, each test applying only when its Non...Judgment flag is off;
					// fentity is passed by ref to these tests and to IsChamberParts below.
					bool isPassThroughParts = (!arg.NonCellPartsJudgmentJunction && IsCellParts(selectNode, ref fentity))
						|| (!arg.NonPolyHeaderPartsJudgmentJunction && arg.RouteTypeFlag != GetRouteArg.RouteType.Main && IsPolyHeaderParts(selectNode, ref fentity));
					if (!isPassThroughParts)
					{
						// A blocking junction is still recorded: always under AddJunction, or
						// under AddLowerJunction when the previous node is not its parent, while
						// the method goes on to report false.
						if (arg.AddJunction)
						{
							nodeCollection.Add(selectNode);
						}
						else if (arg.AddLowerJunction && beforeNode != null)
						{
							if (beforeNode.Parent != selectNode)
							{	//線分点でないならcontainerに含める
								nodeCollection.Add(selectNode);
							}
						}

						// Only a chamber junction with BoxFlag set goes on to the common filters,
						// unless DivideSimulationBoxFlag is set and the chamber divides the
						// simulation.
						if (!arg.BoxFlag || !IsChamberParts(selectNode, ref fentity))
						{
							return false;
						}
						if (arg.DivideSimulationBoxFlag && fentity as Chamber != null && ((Chamber)fentity).DivideSimulation)
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
				else if (IsInpreMachineNode(selectNode) && !arg.AddInpreMachine)
				{
					// Outside junction mode, an in-pre-machine node is refused unless
					// AddInpreMachine is set.
					return false;
				}
			}
			else
			{
				fentity = null;
				// In junction mode, cell parts and non-Main poly header parts skip this block and
				// go straight to the common filters.
				if (!IsCellParts(selectNode, ref fentity)
					&& (arg.RouteTypeFlag == GetRouteArg.RouteType.Main || !IsPolyHeaderParts(selectNode, ref fentity)))
				{
					if (selectNode.Movement.IsJunction() && (!arg.BoxFlag || !IsChamberParts(selectNode, ref fentity)))
					{
						// A junction that cannot be crossed is added, then checked against its
						// parents and branches.
						if (!arg.AcrossJunction && (!arg.AcrossMovableJunction || !IsMoveByRoute(selectNode, ref fentity)))
						{
							nodeCollection.Add(selectNode);
							// If any neighbour is already in the collection, the walk has reached
							// a collected side, so false is returned with the junction already
							// added.
							for (int i = 0; i < selectNode.ParentNodeCount + selectNode.BranchNodeCount; i++)
							{
								if (nodeCollection.Contains(selectNode.get_Node(i)))
								{
									GC.KeepAlive(this);
									return false;
								}
							}
						}
						else
						{
							// Crossing needs the junction's entity; when none is found, the names
							// of entities around the node are joined for the error, e.g.
							// neighbours A and B give
							// "[AddSelectionToNodeCollection]A,Bに続く要素を取得できません。".
							if (fentity == null)
							{
								entityName = "";
								foreach (ContainerNode node in selectNode.GetAroundRouteNodes())
								{
									FacilityEntity fent1 = FindFacilityEntity(node);
									if (fent1 != null)
									{
										if (string.IsNullOrEmpty(entityName))
										{
											entityName = fent1.EntityName;
										}
										else
										{
											entityName += "," + fent1.EntityName;
										}
									}
								}
								if (!string.IsNullOrEmpty(entityName))
								{
									entityName += "に続く";
								}

								string emsg = "要素を取得できません。";
								throw new Exception("[AddSelectionToNodeCollection]" + entityName + emsg);
							}
							// The flag is set when the entity does not enable the purpose
							// property, or under AcrossJunction when its PurposeID is 0; it
							// exempts the node from the purpose match below.
							isDivideSimulationBox = !fentity.EnablePropertyPurpose;
							if (arg.AcrossJunction && !isDivideSimulationBox && fentity.PurposeID == 0)
							{
								isDivideSimulationBox = true;
							}
						}
					}
					else if (IsInpreMachineNode(selectNode, ref fentity))
					{
						// In-pre-machine nodes follow the same cross-or-stop rule as junctions
						// above.
						if (!arg.AcrossJunction && (!arg.AcrossMovableJunction || !IsMoveByRoute(selectNode, ref fentity)))
						{
							nodeCollection.Add(selectNode);
							for (int i = 0; i < selectNode.ParentNodeCount + selectNode.BranchNodeCount; i++)
							{
								if (nodeCollection.Contains(selectNode.get_Node(i)))
								{
									GC.KeepAlive(this);
									return false;
								}
							}
						}
						else
						{
							isDivideSimulationBox = !fentity.EnablePropertyPurpose;
							if (arg.AcrossJunction && !isDivideSimulationBox && fentity.PurposeID == 0)
							{
								isDivideSimulationBox = true;
							}
						}
					}
					else if (fentity != null)
					{
						// A chamber that divides the simulation is added as a boundary and ends
						// the walk with false.
						if (fentity as Chamber != null && ((Chamber)fentity).DivideSimulation)
						{
							nodeCollection.Add(selectNode);
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}

			// From here each filter rejects the node without adding it.
			if (arg.SeparatePointFlag && selectNode.IsSeparate())
			{
				GC.KeepAlive(this);
				return false;
			}
			// The node's PurposeID must equal arg.PurposeID unless the divide-simulation flag
			// exempted it.
			if (!isDivideSimulationBox && arg.PurposeFlag && arg.PurposeID != selectNode.PurposeID)
			{
				GC.KeepAlive(this);
				return false;
			}
			//設備傾き判定
			if (arg.TiltFlag && selectNode.Movement.IsRoute())
			{
				// The route tilt must be near arg.Tilt by Calc.IsNearValue, so a smaller tilt
				// fails as well as a larger one.
				vector = selectNode.Movement.Vector;
				maxTilt = arg.Tilt;
				if (!Calc.IsNearValue(vector.Tilt(), maxTilt))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			//サイズ判定
			if (arg.SizeTypeFlag == GetRouteArg.SizeType.Equal)
			{
				// With Equal sizing, a node whose entity is found must share arg.UnfixedSize
				// before sizes are compared.
				selsrouteent = FindEntity(selectNode.ID) as FacilityEntity;
				if (selsrouteent != null)
				{
					bool unfixedSize = arg.UnfixedSize;
					if (unfixedSize != selsrouteent.UnfixedSize)
					{	// サイズの固定区分違いエラー
						GC.KeepAlive(this);
						return false;
					}
				}
				ValleLia.Entities.FacilityItems.Size afterSize = GetSize(selectNode, (FacilityEntity)null, true);

				if (selectNode.Movement.IsRoute())
				{
					if (!arg.VerticalRouteNormal.IsEmpty())
					{
						// For a route parallel to Z whose YVector is parallel to
						// VerticalRouteNormal, a rectangular duct size has width and height
						// swapped before the comparison.
						dirVector1 = Point.ZVector;
						vector = selectNode.Movement.Vector;
						if (vector.IsParallel(dirVector1))
						{
							vector = selectNode.Movement.YVector;
							if (arg.VerticalRouteNormal.IsParallel(vector) && afterSize != null && afterSize.IsRectDuctType())
							{
								afterSize.SwapWHSize();
							}
						}
					}
					if (!arg.Size.IsEquals(afterSize, ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)))
					{
						// Unequal sizes still pass when UnfixedSize is set and both sizes share a
						// Type.
						if (!(afterSize != null && arg.UnfixedSize && arg.Size.Type == afterSize.Type))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}

				//Ｙ字：横走りはサイズ違いｓ
				if (selectNode.IsWedgeNode())
				{
					// A wedge node reached from its parent route side also needs the route on the
					// other branching side to match arg.Size; no such node rejects.
					if (beforeNode != null && beforeNode.IsWedgeParentRouteNode(selectNode))
					{
						var otherNode = selectNode.GetNodeToBranchingNodeOfOtherNodeSide(beforeNode);
						if (otherNode == null)
						{
							GC.KeepAlive(this);
							return false;
						}
						if (otherNode.Movement.IsRoute())
						{
							if (!arg.Size.IsEquals(GetSize(otherNode, (FacilityEntity)null, true), ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)))
							{
								GC.KeepAlive(this);
								return false;
							}
						}
					}
				}
			}

			if (arg.SizeTypeFlag == GetRouteArg.SizeType.EqualUpper)
			{
				if (selectNode.Movement.IsRoute())
				{
					// EqualUpper and EqualLower call Size.IsExceed with arg.Size and the node size
					// in opposite orders; a true result rejects the route node.
					if (ValleLia.Entities.FacilityItems.Size.IsExceed(arg.Size, GetSize(selectNode, (FacilityEntity)null, true), ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			if (arg.SizeTypeFlag == GetRouteArg.SizeType.EqualLower)
			{
				if (selectNode.Movement.IsRoute())
				{
					ValleLia.Entities.FacilityItems.Size afterSize = arg.Size;
					if (ValleLia.Entities.FacilityItems.Size.IsExceed(GetSize(selectNode, (FacilityEntity)null, true), afterSize, ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}

			if (arg.HeightFlag || arg.SameHeightFlag)
			{
				// Route nodes whose upper or lower vector is near Z are rejected under either
				// height flag; non-route nodes skip these tests.
				if (selectNode.Movement.IsRoute())
				{
					dirVector1 = Point.ZVector;
					if (!selectNode.Movement.UpperVector.IsNear(dirVector1))
					{
						dirVector1 = Point.ZVector;
						if (!selectNode.Movement.LowerVector.IsNear(dirVector1))
						{

							if (arg.HeightFlag)
							{
								vector = selectNode.Movement.Vector;
								maxTilt = arg.MaxTilt;
								// HeightFlag rejects routes tilted beyond arg.MaxTilt.
								if (vector.Tilt() > maxTilt)
								{
									GC.KeepAlive(this);
									return false;
								}
							}
							double centerHeight = 0, upperHeight = 0, lowerHeight = 0;
							if (arg.SameHeightFlag)
							{
								vector = selectNode.Movement.Vector;
								// SameHeightFlag needs a level route (tilt at most 0.001) and
								// GetHeight success, with at least one of the centre, upper or
								// lower heights near the arg value.
								if (vector.Tilt() > 0.001)
								{
									GC.KeepAlive(this);
									return false;
								}

								if (!GetHeight(selectNode, ref centerHeight, ref upperHeight, ref lowerHeight)
								|| !(Calc.IsNearValue(arg.CenterHeight, centerHeight)
								|| Calc.IsNearValue(arg.UpperHeight, upperHeight)
								|| Calc.IsNearValue(arg.LowerHeight, lowerHeight)))
								{
									GC.KeepAlive(this);
									return false;
								}
							}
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
			}

			if (arg.RouteTypeFlag == GetRouteArg.RouteType.Straight)
			{
				if (selectNode.Movement.IsRoute())
				{
					// A non-straight route is still accepted when it has three or more parents and
					// branches; every accepted route must be parallel to arg.Vector.
					if (!selectNode.Movement.IsStraight() && selectNode.ParentNodeCount + selectNode.BranchNodeCount < 3)
					{
						GC.KeepAlive(this);
						return false;
					}
					vector = selectNode.Movement.Vector;
					if (!arg.Vector.IsParallel(vector))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else
				{
					// Non-route "S(H)" nodes whose entity type is "Facility.DuctJoint.S-Curve" end
					// a Straight search.
					if (selectNode.Movement.ShapeType == "S(H)")
					{
						var selsrouteent1 = FindEntity(selectNode.ID) as FacilityEntity;
						if (selsrouteent1 != null)
						{
							if (selsrouteent1.EntityTypeName == "Facility.DuctJoint.S-Curve")
							{
								GC.KeepAlive(this);
								return false;
							}
						}

					}
					else if (selectNode.IsWedgeNode())
					{
						if (beforeNode != null && beforeNode.IsWedgeParentRouteNode(selectNode))
						{	//Y字は検索方向に対して前方分枝ノードが存在するときは取得しない
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}
			// Main searches apply the same wedge rule as Straight for non-route and route nodes
			// alike.
			if (arg.RouteTypeFlag == GetRouteArg.RouteType.Main)
			{
				if (selectNode.IsWedgeNode())
				{
					if (beforeNode != null && beforeNode.IsWedgeParentRouteNode(selectNode))
					{	//Y字は検索方向に対して前方分枝ノードが存在するときは取得しない
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			// Every filter passed, so the node is added and true is returned.
			nodeCollection.Add(selectNode);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>目的がない、もしくは設定対象外かを判断する</summary>
		private bool IsNoSettingPurpose(ContainerNode node)
		{
			// A null node, a PurposeID that does not resolve to a Purpose, or a junction whose
			// entity disables the purpose property all give false, the same as in
			// IsSettingPurpose, so the two are not complements.
			if (node == null)
			{
				return false;
			}
			Purpose purpose = FindEntity(node.PurposeID) as Purpose;
			if (purpose == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (node.IsJunction())
			{	//[13Ｄ][13ＤＸ][ダンパー]タブでの目的設定を行っていない設備は、目的を取得しても不明とする
				var ownEntity = FindFacilityEntity(node);
				if (ownEntity != null && !ownEntity.EnablePropertyPurpose)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			bool ret = purpose.IsNoSetting();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>目的が設定されているか(設定対象外を除く)を判断する</summary>
		private bool IsSettingPurpose(ContainerNode node)
		{
			// Returns the negation of purpose.IsNoSetting() under the same false-on-missing rules
			// as IsNoSettingPurpose.
			if (node == null)
			{
				return false;
			}
			Purpose purpose = FindEntity(node.PurposeID) as Purpose;
			if (purpose == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (node.IsJunction())
			{	//[13Ｄ][13ＤＸ][ダンパー]タブでの目的設定を行っていない設備は、目的を取得しても不明とする
				var ownEntity = FindFacilityEntity(node);
				if (ownEntity != null && !ownEntity.EnablePropertyPurpose)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			bool ret = !purpose.IsNoSetting();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>接続点が継手かどうかを判定</summary>
		private bool IsFreeJointEntity(ContainerNode node)
		{
			// True only when the node resolves to an entity and IsFreeJoint reports true.
			var ent = FindFacilityEntity(node);
			if (ent != null && ent.IsFreeJoint())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
		/// <summary> 部材を接続可能かを判定 </summary>
		/// <param name="no">判定したいポートNo</param>
		/// <param name="node">判定したい部材のコンテナノード</param>
		/// <param name="facilityEntity">判定したい部材の設備エンティティ</param>
		/// <param name="selectMode">ジャンクション選択時 : true 選択結果に含める  / 分岐元線分点選択時 : false 選択結果に含めない</param>
		/// <returns>Y字の場合はポートNoが合致してかつ部材が接続可能な時のみ</returns>
		private bool IsSameSizeChainedItemNo(short no, ContainerNode node, FacilityEntity facilityEntity, bool selectMode)
		{
			// Cases traced: unmatched port gives false; W or Y shape returns selectMode; B shape
			// on port 1 gives false; separator entities return selectMode; ports 1 or 2 give true;
			// any other port, e.g. 3 on a plain shape, gives false.
			if (node == null)
			{
				return false;
			}

			// ポートNoが一致する部材は部材の接続判定を行う
			if (node.IsMatchPortNoForShapeType(no))
			{
				// W形・Y形で0ポートは接続有として処理しておしまい
				if (!node.IsShapeW() && !node.IsShapeY())
				{
					// 実形状が取り出し口で取り出し口の部材の場合は接続無として処理
					if (node.IsShapeB() && no == 1)
					{
						GC.KeepAlive(this);
						return false;
					}

					// セパレータ接続無し判定 ※そもそも接続判定ができない部材となるためおしまい
					if (facilityEntity != null)
					{
						if (facilityEntity.IsSeparater() || facilityEntity.IsSeparater3())
						{
							GC.KeepAlive(this);
							return selectMode;
						}
					}

					// 1,2ポートは選択ノードを元に部材の判定を行う
					if (no == 1 || no == 2)
					{
						return true; //部材の接続判定へ
					}
				}
				else
				{
					GC.KeepAlive(this);
					return selectMode; //ここでおしまい
				}
			}

			return false;
		}

		/// <summary>設備エンティティがルート設備、接続点がダクト部材で径のサイズが設備のサイズと異なるか判定する</summary>
		private bool IsUseRouteSizeNode(FacilityEntity fent, ContainerNode node, ContainerNode routeNode, ref ValleLia.Entities.FacilityItems.ChainedItem ductPipeSizeItem)
		{
			// The out item is cleared first and is set to the chained item at the port toward
			// routeNode when its size is pipe type in the duct category.
			ductPipeSizeItem = null;
			if (fent is DuctParts && node != null && routeNode != null)
			{
				var chainedItem = fent.GetChainedItem((short)node.GetPortNo(routeNode));
				if (chainedItem != null && chainedItem.Size.IsPipeType() && chainedItem.Size.IsDuctCategory())
				{
					ductPipeSizeItem = chainedItem;
					var otherMainNode = routeNode.GetMainNodeOfOtherMainNodeSide(node);
					if (otherMainNode != null)
					{
						// False is returned only when the main node across routeNode has a single
						// neighbour and ID 0 and both route endpoints are near or behind the item
						// point along its vector; all other cases, including non-DuctParts, give
						// true.
						if (otherMainNode.ParentNodeCount + otherMainNode.BranchNodeCount == 1 && otherMainNode.ID == 0)
						{
							ValleLia.Math.Line line = routeNode.Movement.GetLine();
							Point distance = line.S - chainedItem.Point;
							Point otherDistance = line.E - chainedItem.Point;
							// Each value projects an endpoint offset onto the item direction, e.g.
							// item at origin facing +X with line from (-100,0,0) to (0,0,0) gives
							// x = -100 and a near E, so false.
							double x = distance.ComponentsOfVector(chainedItem.Vector);
							double tX = otherDistance.ComponentsOfVector(chainedItem.Vector);
							if ((distance.IsNear() || x <= 0) && (otherDistance.IsNear() || tX <= 0))
							{
								GC.KeepAlive(this);
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>設備エンティティがルート設備、接続点がダクト部材で径のサイズが設備のサイズと異なるか判定する</summary>
		private bool IsUseRouteSizeNode(FacilityEntity fent, ContainerNode node, ContainerNode routeNode)
		{
			// Convenience overload that discards the duct pipe size item.
			ValleLia.Entities.FacilityItems.ChainedItem ductPipeSizeItem = null;
			return IsUseRouteSizeNode(fent, node, routeNode, ref ductPipeSizeItem);
		}

		/// <summary>2つのベクトルのなす角が鋭角かを判定する</summary>
		private bool IsAcuteCornerNode(Point vector1, Point vector2)
		{
			double angle = ValleLia.Math.Angle.ReviseHalf180(vector1.Angle(vector2));
			// Acute means the revised angle is not near 90 and not above it, so 60 gives true
			// while near 90 gives false.
			if (!ValleLia.Math.Angle.IsNear(angle, 90) && !(angle > 90))
			{
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>求解点候補の接続点を始点、終点として指定された接続点へ向かうベクトルによって鋭角か判定する</summary>
		private bool IsAcuteCornerNode(ContainerNode targetCornerNode, ContainerNode route1, ContainerNode route2)
		{
			// Vectors run from each route node toward the corner with tilt removed; any null
			// argument gives false.
			if (targetCornerNode != null && route1 != null && route2 != null)
			{
				Point vector1 = route1.GetRemoveTiltVector(targetCornerNode);
				Point vector2 = route2.GetRemoveTiltVector(targetCornerNode);
				// Returns true when the vectors toward both route nodes form an acute
				// corner.
				return IsAcuteCornerNode(vector1, vector2);
			}
			return false;
		}

		/// <summary>配管の溶接点であることを判定する</summary>
		private bool IsPipeWeldPoint(ContainerNode node)
		{
			if (node != null)
			{
				// When the work path has entries only the one returned by Peek is tested;
				// otherwise the entity's PartsID is used.
				if (node.WorkPath.Count > 0)
				{
					if (new ValleLia.Tools.PartsID(node.WorkPath.Peek()).IsPipeWeldPoint())
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				else
				{
					var fent = FindFacilityEntity(node);
					if (fent != null && fent.PartsID != null)
					{
						if (fent.PartsID.IsPipeWeldPoint())
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>同じ梱包物であることを判定する</summary>
		private bool IsPackingEntity(ContainerNode node, bool chipCheck, ref string folderFullID)
		{
			// folderFullID is cleared first and set only for a packing entity; chipCheck limits
			// the test to chip movements.
			folderFullID = null;
			if (node != null)
			{
				if (!chipCheck || node.Movement.IsChip())
				{
					var fent = FindFacilityEntity(node);
					if (fent != null && fent.IsPacking())
					{
						folderFullID = fent.PartsID.FolderFullID;
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>同じ梱包物であることを判定する</summary>
		private bool IsPackingEntity(ContainerNode node)
		{
			string folderFullID = null;
			return IsPackingEntity(node, false, ref folderFullID);
		}

		/// <summary>フランジ設備かどうかを判定する</summary>
		private bool IsFlangeEntity(ContainerNode node)
		{
			if (node != null)
			{
				var fent = FindFacilityEntity(node);
				if (fent != null && fent.IsFlange())
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>飛び出して配置される設備から伸びるコンテナノードかどうかを判定する</summary>
		private bool IsPopInContainerEdgeNode(ContainerNode edgeNode)
		{
			// Candidates are end nodes (one neighbour) whose parts can change; ID 0 counts as a
			// facility start and is accepted at once.
			if (edgeNode != null && edgeNode.ParentNodeCount + edgeNode.BranchNodeCount == 1 && edgeNode.Movement.CanChangeParts())
			{
				if (edgeNode.ID != 0)
				{
					//取り出し口と継ぎ手、モジュール設備は除く
					if (edgeNode.IsShapeC())
					{
						GC.KeepAlive(this);
						return false;
					}
					if (!edgeNode.Movement.CanTurn() && !edgeNode.IsShapeS())
					{
						GC.KeepAlive(this);
						return false;
					}
					if (IsModuleNodeAndRouteNode(edgeNode))
					{	//モジュール設備のルート線分点ではない
						if (!edgeNode.IsShapeS())
						{	//ただしＳ字形状は除く（継ぎ手）
							GC.KeepAlive(this);
							return false;
						}
					}
					return true;
				}
				else
				{
					//設備始点
					return true;
				}
			}
			return false;
		}

		/// <summary> 代替調整ノードかどうかを判定する
		/// <para>isMove : true で設備移動周り、false で変化形状接続周りの判定とする</para>
		/// </summary>
		private bool IsReplacementAdjustmentNode(ContainerNode node, bool isMove)
		{
			FacilityEntity fent = null;
			// Route nodes, changeable parts and chambers qualify for either mode; cell and poly
			// header parts qualify only when isMove is true.
			if (node.IsRoute())
			{
				GC.KeepAlive(this);
				return true;
			}
			if (node.Movement.CanChangeParts())
			{
				GC.KeepAlive(this);
				return true;
			}
			fent = FindFacilityEntity(node);
			if (fent != null && fent.IsChamber())
			{
				GC.KeepAlive(this);
				return true;
			}
			if (isMove)
			{
				if (IsCellParts(node, ref fent) || IsPolyHeaderParts(node, ref fent))
				{	// 仕分け架台とポリヘッダーも代替調整ノード対象
					return true;
				}
			}
			return false;
		}
		/// <summary>ディフューザー、ネック、ダクトボックス(チャンバーを想定)で構成されているかを判定する</summary>
		public bool IsDiffuserToBoxOnlyContainer()
		{
			// Public form that discards the found entities.
			ContainerNodeCollection allNodes = GetAllNodes();
			FacilityEntity ductBoxEntity = null, neckEntity = null, diffuserEntity = null;
			return IsDiffuserToBoxOnlyContainer(allNodes, ref ductBoxEntity, ref neckEntity, ref diffuserEntity);
		}
		/// <summary>ディフューザー、ネック、ダクトボックス(チャンバーを想定)で構成されているかを判定する</summary>
		private bool IsDiffuserToBoxOnlyContainer(ContainerNodeCollection allNodes, ref FacilityEntity ductBoxEntity, ref FacilityEntity neckEntity, ref FacilityEntity diffuserEntity)
		{
			ductBoxEntity = null;
			neckEntity = null;
			diffuserEntity = null;
			FacilityEntity chamberEntity = null;
			// Exactly three nodes are needed; each resolves to the first unseen duct box, chamber,
			// neck or diffuser, and repeats or anything else count as other.
			if (allNodes != null && allNodes.Count == 3)
			{
				int noSetting = 0;
				FacilityEntity otherEntity = null, duximchEntity = null;
				foreach (ContainerNode node in allNodes)
				{
					var fent = FindFacilityEntity(node);
					if (fent == null)
					{
						noSetting++;
					}
					else if (fent.IsDuctBox() && duximchEntity == null)
					{
						duximchEntity = fent;
					}
					else if (fent.IsChamber() && chamberEntity == null)
					{
						chamberEntity = fent;
					}
					else if (fent.IsNeck() && neckEntity == null)
					{
						neckEntity = fent;
					}
					else if (fent.IsDiffuser() && diffuserEntity == null)
					{
						diffuserEntity = fent;
					}
					else
					{
						otherEntity = fent;
					}
				}
				// Needs no unresolved entity, no other, a neck, a diffuser and exactly one of duct
				// box or chamber, e.g. neck, diffuser and chamber give true with ductBoxEntity set
				// to the chamber.
				if (otherEntity == null && noSetting == 0 && neckEntity != null && diffuserEntity != null)
				{
					if (duximchEntity != null && chamberEntity != null)
					{
						return false;
					}
					else if (duximchEntity != null)
					{
						ductBoxEntity = duximchEntity;
						GC.KeepAlive(this);
						return true;
					}
					else if (chamberEntity != null)
					{
						ductBoxEntity = chamberEntity;
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>フランジ加工配管サブセットかを判定する</summary>
		private bool IsFlangedPipeSubset(ContainerNode routenode)
		{
			if (routenode == null)
			{
				return false;
			}
			// The subset found by the node's PartsSubSetID decides, using the node's size.
			PartsSubSet subSet = FindPartsSubSet(routenode.PartsSubSetID);
			if (subSet == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			bool isFlang = subSet.IsFlangedPipe(GetSize(routenode, (FacilityEntity)null));
			GC.KeepAlive(this);
			return isFlang;
		}
		/// <summary>配管のサブセットであり、そのサイズが冷凍配管でないかの判定</summary>
		private bool IsPartsIDValidSubset_CutlengthContainerM(ContainerNode node)
		{
			if (node == null)
			{
				return false;
			}
			PartsSubSet subSet = FindPartsSubSet(node.PartsSubSetID);
			if (subSet == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// True for a pipe subset that is not refrigerant pipe; a null node or missing subset
			// gives false.
			bool ret = subSet.IsPipe() && !subSet.IsRefrigerantPipe();
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>飛び出して設置されているコンテナノード同士で設備を接続可能か判定する</summary>
		private bool CanConnectWedgeNodeByPopInContainer(ContainerNode routenode, ContainerNode node)
		{
			if (routenode != null && node != null)
			{
				// Rejects only a nonzero-ID B-shape pipe or electric entity parallel to the route
				// whose origin lies on the line away from both endpoints; other non-null pairs
				// give true.
				if (node.ID != 0 && node.IsShapeB())
				{
					var nodeEnt = FindFacilityEntity(node);
					if (nodeEnt != null)
					{	//取り出し口取り付け
						if ((nodeEnt.IsPipe() || nodeEnt.IsElectric()))
						{
							Point selectVector = routenode.Movement.Vector;
							Point nodeEntityVector = nodeEnt.Vector;
							if (nodeEntityVector.IsParallel(selectVector))
							{	//平行線
								if (routenode.Movement.IsOnLine(node.Movement.OrignPoint, false))
								{	//ライン上にある
									if (!routenode.Movement.IsOnUpperPoint(node.Movement.OrignPoint))
									{   //原点に接していない
										if (!routenode.Movement.IsOnLowerPoint(node.Movement.OrignPoint))
										{   //原点に接していない
											GC.KeepAlive(this);
											return false;
										}
									}
								}
							}
						}
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>垂直ルートで、内挿値が線分の内側にあるか、端点に飛び出して配置された設備が接続しているかを判定する</summary>
		private bool IsOnLineInterpolaterByPopIn(ContainerNode routenode, double interpolater, Point edgePoint)
		{
			// Only vertical routes qualify; num starts at -1, so the parent-side main node is
			// tested first, then num becomes 1 and the branch side is tested, and 3 ends the loop.
			if (routenode.Movement.IsVertical())
			{
				ContainerNode mainnode = routenode.GetMainNodeOfParentSide();
				double num = -1;
				if (mainnode != null)
				{
					while (num < 2)
					{
						if (mainnode.ParentNodeCount + mainnode.BranchNodeCount == 1)
						{
							if (mainnode.Movement.CanChangeParts())
							{
								if (mainnode.Movement.CanTurn())
								{
									// A tested main node that is a changeable, turnable end at
									// edgePoint gives true; a null parent side skips the branch
									// side.
									if (mainnode.Movement.OrignPoint.IsNear(edgePoint))
									{
										GC.KeepAlive(this);
										return true;
									}
								}
							}
						}
						num += 2;
						mainnode = routenode.GetMainNodeOfBranchSide();
						if (mainnode == null)
						{
							break;
						}
					}
				}
				// Otherwise the interpolater must lie strictly inside 0 to 1, e.g. 0.5 gives true
				// but 0 or 1 give false.
				if (interpolater < 1 && interpolater > 0)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>切断長する接続点かを判定</summary>
		public static bool IsCutLengthNode(ValleLia.Databases.Database database, ContainerNode node)
		{
			// Public form that also requires matching attributes on both route sides.
			return IsCutLengthNode(database, node, true);
		}

		/// <summary>切断長する接続点かを判定</summary>
		private static bool IsCutLengthNode(ValleLia.Databases.Database database, ContainerNode node, bool checkPartsSubSetID)
		{
			if (!node.IsAvailableCutLengthNode())
			{
				return false;
			}
			// ID 0, a chip main node or any of the four cut-length parts checks accept the node,
			// optionally subject to the attribute check; other available nodes fall back to
			// CanMoveOnRoute.
			if (node.ID == 0 || (node.Movement.IsChip() && node.IsMainNode()) || IsBusductCutLengthParts(database, node) || IsElRackCutLengthParts(database, node) || IsElDuctCutLengthParts(database, node) || IsElRacewayCutLengthParts(database, node))
			{
				if (checkPartsSubSetID)
				{
					return IsCutLengthNodeSameAttribute(database, node);
				}
				return true;
			}
			return node.Movement.CanMoveOnRoute();
		}

		/// <summary>切断長する接続点かを判定</summary>
		private static bool IsCutLengthNode(ValleLia.Databases.Database database, ContainerNode node, bool rectDuct, bool editFlang)
		{
			// Rectangular ducts count only with editFlang, through the attribute-checking
			// overload; other kinds use CanMoveOnRoute alone.
			if (rectDuct)
			{
				if (editFlang)
				{
					return IsCutLengthNode(database, node);
				}
				return false;
			}
			return node.Movement.CanMoveOnRoute();
		}

		/// <summary>切断長する配管（線分点）の同一属性の判定</summary>
		private static bool IsCutLengthNodeSameAttribute(ValleLia.Databases.Database database, ContainerNode node)
		{
			bool ret = true;
			var node1 = node.GetRouteNode(0);
			var node2 = node.GetRouteNode(1);
			// Different subset IDs fail only when both route nodes exist; otherwise IsT16 must
			// agree on both sides.
			if (node1 != null && node2 != null && node1.PartsSubSetID != node2.PartsSubSetID)
			{
				ret = false;
			}
			else
			{
				ret = IsT16(database, node1) == IsT16(database, node2) ? ret : false;
			}
			return ret;
		}
	}
}
