/*
 * These methods edit a container's graph of connected nodes to move or replace duct fittings. They
 * work by moving and trimming nodes, relinking or removing them, and setting each node's work
 * flags, shape path and duct parameters. CreateParts, CreateJoint or CreateJointAndNotch then
 * rebuild the parts from that pending state. Except for CopyByDesignSymbolEdit, each method calls
 * Backup before its first change. ElbowToWedge calls it only after its shape check passes. The two
 * S-curve conversions report failures through Message.Stock.Error and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Shading;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 座標ノードで構築されたコンテナ
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Moves the main node of the given node by moveVector, carrying along notch main nodes
		/// found on each parent branch. It then may pull the node back to avoid overlap, transfers
		/// wedges and rebuilds all parts. A null node does nothing.
		/// </summary>
		public void MoveSpotPartsAlignment(FacilityEntity fEntity, ContainerNode node, Point moveVector, bool ngOverLap, Viewport viewport)
		{
			if (node != null)
			{
				Backup();

				ContainerNode mainNode = node.GetMainNode();

				// Temporarily forces an unconditional rebuild of one node's joint and notch, then
				// restores its previous flag so its pending work state is not lost.
				void createNotchAndJoint(ContainerNode target)
				{
					ContainerNode.WorkFlag previousFlag = target.Flag;
					target.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					CreateJointAndNotch(target);
					target.Flag = previousFlag;
				};

				// notches holds one notch list per parent branch, and shapeSArounds records the
				// notch main nodes that were moved along. shapeS is decided only by branch 0 and
				// otherwise stays true.
				List<List<ContainerNode>> notches = new List<List<ContainerNode>>();
				List<ContainerNode> shapeSArounds = new List<ContainerNode>();
				List<ContainerNode> routeList;
				List<ContainerNode> notchList;
				bool shapeS = true;
				for (int i = 0; i < mainNode.CountParentBranch; ++i)
				{
					routeList = mainNode.GetNodesToRouteNode(i);
					if (routeList != null && routeList.Count > 1)
					{
						// shapeS is true only when GetRouteNode_OtherParalleVector finds no other
						// route node parallel to the last route node's vector.
						if (i == 0)
							shapeS = GetRouteNode_OtherParalleVector(mainNode, routeList[routeList.Count - 1].Movement.Vector) == null ? true : false;
						// Uses the last two entries of the route, which is why Count must exceed
						// 1. With Count 3, before is 1 and after is 2.
						int before = routeList.Count - 2;
						int after = routeList.Count - 1;
						notchList = routeList[after].GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(routeList[before]);
						if (notchList != null && notchList.Count > 0)
							notches.Add(notchList);
					}
				}

				// With a near-zero vector nothing is moved here, but the overlap back-off, wedge
				// transfer and rebuild below still run.
				if (!moveVector.IsNear())
				{
					// In each notch list, route nodes are skipped. The first node that is not
					// S-shaped, or a main node with no entity or an entity not in create status,
					// ends the scan of that list only. Non-main S-shaped nodes pass without
					// action.
					foreach (List<ContainerNode> notchs in notches)
					{
						foreach (ContainerNode n in notchs)
						{
							if (n.IsRoute())
								continue;
							if (!n.IsShapeS())
								break;
							if (n.IsMainNode())
							{
								FacilityEntity f = FindFacilityEntity(n);
								if (f == null || !f.IsStatusCreate)
									break;
								shapeSArounds.Add(n);
								// Moves the notch main node and its own notch nodes by the same
								// vector so they stay aligned, then trims.
								MoveNode(n, moveVector);
								MoveNode(n.GetAroundNotchNodes(), moveVector);
								TrimNode(n);
							}
						}
					}
					// The main node is moved after its notch neighbours, then its joint and notch
					// are regenerated.
					MoveNode(mainNode, moveVector);
					TrimNode(mainNode);

					CreateJointAndNotch(mainNode);

				}

				// The overlap back-off is skipped only when fEntity's exact type is Chamber;
				// subclasses still take it.
				if (fEntity == null || fEntity.GetType() != typeof(Chamber))
				{
					if (ngOverLap && shapeS)
					{
						// The notch main nodes moved above are rebuilt first, so SetBackNode works
						// from their current shapes.
						foreach (ContainerNode node1 in shapeSArounds)
						{
							createNotchAndJoint(node1);
						}
						bool canMove = true;
						// A poly header disallows moving; a null fEntity keeps canMove true.
						if (fEntity != null)
							canMove = fEntity.IsPolyHeader() ? false : canMove;
						// SetBackNode returns a correction vector; a near-zero result means no
						// further move.
						Point backNodeMoveVector = SetBackNode(mainNode, canMove, viewport);
						if (!backNodeMoveVector.IsNear())
						{
							MoveNode(mainNode, backNodeMoveVector);
							TrimNode(mainNode);
						}

					}
				}

				// For an S-shaped main node, wedges are gathered from the route node of each
				// parent branch and transferred one by one.
				if (mainNode.IsShapeS())
				{
					List<ContainerNode> elbowList = new List<ContainerNode>();
					for (int i = 0; i < mainNode.CountParentBranch; ++i)
					{
						ContainerNode elbow = mainNode.GetRouteNode(i);
						if (elbow != null)
							elbowList.AddRange(GetWedgeList(elbow, true));
					}
					if (elbowList.Count > 0)
					{
						foreach (ContainerNode node1 in elbowList)
						{
							WedgeTransfer(node1);
						}
					}
				}

				// Marks the nodes around the main node for unconditional remake so the following
				// part creation rebuilds them.
				mainNode.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeUnconditional);
				CreateParts();

				SeparateCreateParts();
			}
		}


		/// <summary>
		///  旧データをコピー
		/// </summary>
		/// <param name="facilityEntity"></param>
		public void CopyByDesignSymbolEdit(FacilityEntity facilityEntity)
		{
			// Passes the given entity to CopyByDesignSymbolEdit of every notch entity around its
			// node that is in create status. A null entity, or an ID with no node, does nothing.
			if (facilityEntity != null)
			{
				ContainerNode node = this.GetNode(facilityEntity.ID);
				if (node == null)
				{
					GC.KeepAlive(this);
					return;
				}
				List<ContainerNode> notches = node.GetAroundNotchNodes();
				if (notches != null && notches.Count > 0)
				{
					foreach(ContainerNode notchNode in notches) 
					{
						FacilityEntity entity1 = this.FindFacilityEntity(notchNode);
						if (entity1 != null && entity1.IsStatusCreate)
							entity1.CopyByDesignSymbolEdit(facilityEntity,true);
					}
				}
				GC.KeepAlive(this);
				return;
			}
		}


		/// <summary>
		/// エルボを収斂管に変更
		/// </summary>
		/// <param name="elbowID"></param>
		/// <param name="routeVector"></param>
		/// <param name="arg"></param>
		/// <param name="top"></param>
		/// <param name="routeID"></param>
		/// <param name="itemNo"></param>
		/// <returns></returns>
		public bool ElbowToWedge(uint elbowID,Point routeVector,CreateContainerArg arg,bool top, ref uint routeID,ref short itemNo)
		{
			// Fails when there are no nodes, the elbow is missing or is a route, it lacks exactly
			// two parent branches, or no route node is parallel to routeVector or opposite it. It
			// also fails when the computed shape name does not start with "L".
			if (this.Nodes == null)
				return false;
			ContainerNode elbow = this.GetNode(elbowID);
			if (elbow != null && !elbow.Movement.IsRoute())
			{
				if (elbow.CountParentBranch != 2)
				{
					GC.KeepAlive(this);
					return false;
				}

				ContainerNode route = GetRouteNode_ParalleVector(elbow,routeVector);
				if (route == null)
				{
					return false;
				}
				ContainerNode elbow2 = GetRouteNode_OtherRouteNode(elbow,route);
				if (elbow2 == null)
				{
					return false;
				}

				// branchP (Point.Empty) serves as both branch points and the ref output; only
				// routeVector and elbow2's vector vary.
				Point branchP = Point.Empty;
				Point otherV = elbow2.Movement.Vector;
				string str = Movement.GetPartsShapeName2(branchP, routeVector, branchP, otherV, ref branchP);
				if (!string.IsNullOrEmpty(str) && str.StartsWith("L"))
				{
					// itemNo is 1 when the route is the elbow's parent and 2 otherwise. Both out
					// values are set before any change.
					routeID = route.ID;
					itemNo = (short)(route.IsParent(elbow) == true ? 1 : 2);
					this.Backup();

					// The elbow's notch and entity are removed before its movement is reused with
					// the name "C".
					this.RemoveNotch(elbow);
					this.DeleteEntity(elbow);
					string furName = "C";
					elbow.Movement.Set(furName);
					Point p = elbow.Movement.OrignPoint;
					// A new node at the elbow's origin takes the route's purpose and subset, and
					// WorkID records the route. The elbow–elbow2 link is cut and replaced by the
					// chain route, node1, elbow2.
					ContainerNode node1 = this.CreateNode(route.PurposeID, route.PartsSubSetID, p);
					node1.WorkID = route.ID;
					elbow.RemoveOfNodeSide(elbow2);
					elbow2.RemoveOfNodeSide(elbow);
					route.AddBranch(node1);
					node1.AddBranch(elbow2);
					// top selects the Top* settings, otherwise the plain ones. Reverse flips
					// ReverseFlag, and a shape path sets path and type; both assign RemakeShape,
					// replacing the flag. Duct joint data only ORs in RemakePoint.
					if (arg != null)
					{
						if (top)
						{
							if (arg.TopReverse)
							{
								node1.Movement.Set(!node1.Movement.ReverseFlag);
								node1.Flag = ContainerNode.WorkFlag.RemakeShape;
							}
							if (!string.IsNullOrEmpty(arg.TopShapePath))
							{
								node1.Flag = ContainerNode.WorkFlag.RemakeShape;
								node1.SetWorkPath(arg.TopShapePath);
								node1.SetWorkShapeType(arg.TopShapeType);
							}
							SettingsProvider d = arg.TopDuctJointData;
							if (d != null && d.Count > 0)
							{
								node1.FlagOr = ContainerNode.WorkFlag.RemakePoint;
								node1.WorkDuctParameter = arg.TopDuctJointData;
							}
							// The used settings are cleared on arg, so a later call with the same
							// arg sees them empty.
							arg.TopDuctJointData = null;
							arg.TopReverse = false;
							arg.TopShapePath = null;
							arg.TopShapeType = null;
							arg.TopUseSaddle = false;
						}
						else
						{
							if (arg.Reverse)
							{
								node1.Movement.Set(!node1.Movement.ReverseFlag);
								node1.Flag = ContainerNode.WorkFlag.RemakeShape;
							}
							if (!string.IsNullOrEmpty(arg.ShapePath))
							{
								node1.Flag = ContainerNode.WorkFlag.RemakeShape;
								node1.SetWorkPath(arg.ShapePath);
								node1.SetWorkShapeType(arg.ShapeType);
							}
							SettingsProvider d = arg.DuctJointData;
							if (d != null && d.Count > 0)
							{
								node1.FlagOr = ContainerNode.WorkFlag.RemakePoint;
								node1.WorkDuctParameter = arg.DuctJointData;
							}
							arg.DuctJointData = null;
							arg.Reverse = false;
							arg.ShapePath = null;
							arg.ShapeType = null;
							arg.UseSaddle = false;
						}
					}
					// Called last, after node1 is linked and configured.
					ReplaceOrignPoint(node1);

					return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// エルボからＳ管に変更
		/// </summary>
		/// <param name="entities"></param>
		/// <param name="scurve"></param>
		/// <returns></returns>
		public bool ElbowToScurve(DbEntities entities, bool scurve)
		{
			this.Backup();

			// エルボ取得
			FacilityEntity elbowEntity1 = null;
			FacilityEntity elbowEntity2 = null;
			ContainerNode elbow1 = null;
			ContainerNode elbow2 = null;
			foreach (DbEntity dbEntity in entities.Values)
			{
				FacilityEntity fEntity = dbEntity as FacilityEntity;
				if (fEntity != null)
				{
					string typeName = "Facility.DuctJoint.Elbow";
					if (fEntity.EntityTypeName == typeName)
					{
						ContainerNode node = this.GetNode(fEntity.ID);
						if (node != null)
						{
							if (elbow1 == null)
							{
								elbow1 = node;
								elbowEntity1 = fEntity;
							}
							else
							{
								if (elbow2 != null)
								{
									elbow1 = null;
									break;
								}
								elbow2 = node;
								elbowEntity2 = fEntity;
							}
						}
					}
				}
			}

			if (elbow1 != null && elbow2 != null)
			{
				// Ｓ管にするノードリスト作成
				List<ContainerNode> shapeS = null;
				bool reversF = true;
				// Finds the branch of elbow1 whose straight run, taken away from elbow1, reaches
				// elbow2. reversF turns false when elbow1 is the parent of that branch node.
				for (int p = 0; p < elbow1.CountParentBranch; ++p)
				{
					ContainerNode p1 = elbow1.get_Node(p);
					if (p1 != null)
					{
						List<ContainerNode> straightNodes = p1.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(elbow1);
						if (straightNodes != null && straightNodes.Contains(elbow2))
						{
							shapeS = straightNodes;
							reversF = !elbow1.IsParent(p1) ? reversF : false;
							break;
						}
					}
				}

				if (shapeS != null)
				{
					// elbow1 is put at the front. Every node other than the two elbows must be
					// movable on the route, unless it is a route with no wedge; otherwise the list
					// is cleared.
					shapeS.Insert(0, elbow1);
					foreach (ContainerNode node in shapeS)
					{
						if (node == elbow1 || node == elbow2)
							continue;
						if (node.IsRoute() && !node.HaveWedgeNode())
							continue;
						if (!node.Movement.CanMoveOnRouteM())
						{
							shapeS.Clear();
							break;
						}
					}
					// At least one node between the elbows is required. A shorter or cleared list
					// falls to the "elements that cannot be deleted" error.
					if (shapeS.Count >= 3)
					{
						List<ContainerNode> elbow1RouteNodes = null;
						List<ContainerNode> elbow2RouteNodes = null;
						ChainedItem c3 = null;
						ChainedItem c5 = null;
						// c3 and c5 are the chained items of each elbow toward the first node on
						// its outer side, the side not in shapeS.
						for (int p = 0; c3 == null && p < elbow1.CountParentBranch; ++p)
						{
							elbow1RouteNodes = elbow1.get_Node(p).GetNodesToRouteNodeOfOtherNodeSide(elbow1);
							if (elbow1RouteNodes != null && elbow1RouteNodes.Count > 1 && !shapeS.Contains(elbow1RouteNodes[1]))
							{
								c3 = GetChainedItem(elbow1, elbow1RouteNodes[1]);
							}
						}
						for (int p = 0; c5 == null && p < elbow2.CountParentBranch; ++p)
						{
							elbow2RouteNodes = elbow2.get_Node(p).GetNodesToRouteNodeOfOtherNodeSide(elbow2);
							if (elbow2RouteNodes != null && elbow2RouteNodes.Count > 1 && !shapeS.Contains(elbow2RouteNodes[1]))
							{
								c5 = GetChainedItem(elbow2, elbow2RouteNodes[1]);
							}
						}
						// length is the distance along c3's direction from c3.Point to c5.Point's
						// projection. For example, c3 at (0,0) pointing along X and c5 at
						// (300,150) give 300. It stays 0 if either item is missing or they are not
						// parallel.
						double length = 0;
						if (c3 != null && c5 != null && c3.Vector.IsParallel(c5.Vector))
						{
							Point pp = c3.Project(c5.Point) - c3.Point;
							length = pp.Length();
						}

						if (Calc.IsNearZero(length))
						{
							Message.Stock.Error("Ｓ管の長さが求められません");
							GC.KeepAlive(this);
							return false;
						}

						string path = null;
						// When reversF is true, links are removed from the front until only elbow1
						// remains, and elbow1 is moved to c3.Point. Otherwise removal runs from
						// the back, leaving the list's last node, and elbow2 goes to c5.Point.
						if (reversF)
						{
							if (shapeS.Count > 1)
							{
								do
								{
									RemoveNode(shapeS[0], shapeS[1]);
									shapeS.RemoveAt(1);
								}
								while (shapeS.Count > 1);
							}
							// scurve chooses between the two S-curve parts folders found from
							// elbow1's part folders.
							PartsID id1;
							if (scurve)
								id1 = FacilityEntity.GetDuctScurveFolderPartsID(elbowEntity1.GetPartsFolders(true));
							else
								id1 = FacilityEntity.GetDuctScurve2FolderPartsID(elbowEntity1.GetPartsFolders(true));
							if (id1 != null)
								path = id1.FolderFullID;
							TrimNode(elbow1RouteNodes[elbow1RouteNodes.Count - 1], elbow1, c3.Point);
							elbow1.Movement.Set(c3.Point);
						}
						else
						{
							if (shapeS.Count > 1)
							{
								do
								{
									RemoveNode(shapeS[shapeS.Count - 1], shapeS[shapeS.Count - 2]);
									shapeS.RemoveAt(shapeS.Count - 2);
								}
								while (shapeS.Count > 1);
							}
							PartsID id1;
							if (scurve)
								id1 = FacilityEntity.GetDuctScurveFolderPartsID(elbowEntity2.GetPartsFolders(true));
							else
								id1 = FacilityEntity.GetDuctScurve2FolderPartsID(elbowEntity2.GetPartsFolders(true));
							if (id1 != null)
								path = id1.FolderFullID;
							TrimNode(elbow2RouteNodes[elbow2RouteNodes.Count - 1], elbow2, c5.Point);
							elbow2.Movement.Set(c5.Point);
						}
						// An empty path means no matching parts folder was found, and the method
						// fails after the nodes were already removed.
						if (string.IsNullOrEmpty(path))
						{
							Message.Stock.Error("材料が求められません");
							GC.KeepAlive(this);
							return false;
						}

						// The remaining node gets the S-curve path, its Length parameter as text
						// and RemakeShape, then all parts are rebuilt.
						shapeS[0].SetWorkPath(path);
						SettingsProvider settings = new SettingsProvider();
						settings["Length"] = length.ToString();
						shapeS[0].WorkDuctParameter = settings;
						shapeS[0].FlagOr = ContainerNode.WorkFlag.RemakeShape;

						CreateParts();


						return true;
					}
				}
				Message.Stock.Error("エルボ間に削除できない要素があります");
				GC.KeepAlive(this);
				return false;
			}
			Message.Stock.Error("変更するエルボが特定できません");
			GC.KeepAlive(this);
			return false;
		}


		/// <summary>
		/// 角スパイラル管専用
		/// エルボをＳ管に変更
		/// </summary>
		/// <param name="entities"></param>
		/// <returns></returns>
		public bool ElbowToScurveForSpiral(DbEntities entities)
		{
			// Like ElbowToScurve, but only spiral duct joints on a spiral parts sheet whose shape
			// type starts with "L-" count. A third match clears both elbows.
			this.Backup();

			// エルボ取得
			ContainerNode spiralElbow1 = null;
			ContainerNode spiralElbow2 = null;
			FacilityEntity facilityEntity1 = null;
			foreach (DbEntity dbEntity in entities)
			{
				FacilityEntity fEntity = dbEntity as FacilityEntity;
				if (fEntity == null)
					continue;
				string typeName = "Facility.Joint.SpiralDuctJoint";
				if (fEntity.EntityTypeName != typeName)
					continue;
				if (!fEntity.PartsID.IsSpiralPartsSheet())
					continue;
				if (!fEntity.PartsShapeType.StartsWith("L-"))
					continue;

				ContainerNode node = this.GetNode(fEntity.ID);
				if (node == null)
					continue;

				if (spiralElbow1 == null)
				{
					facilityEntity1 = fEntity;
					spiralElbow1 = node;
				}
				else
				{
					if (spiralElbow2 != null)
					{
						spiralElbow1 = null;
						spiralElbow2 = null;
						break;
					}
					spiralElbow2 = node;
				}
			}
			if (facilityEntity1 != null && spiralElbow1 != null && spiralElbow2 != null)
			{
				// Ｓ管にするノードリスト作成
				List<ContainerNode> shapeS = null;
				// Searches for a branch of spiralElbow1 whose straight run contains spiralElbow2.
				// Unlike ElbowToScurve, spiralElbow1 is not added to the list.
				for (int p = 0; p < spiralElbow1.CountParentBranch; ++p)
				{
					ContainerNode p1 = spiralElbow1.get_Node(p);
					if (p1 != null)
					{
						List<ContainerNode> straightNodes = p1.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(spiralElbow1);
						if (straightNodes.Contains(spiralElbow2))
						{
							shapeS = straightNodes;
							break;
						}
					}
				}
				if (shapeS == null)
				{
					Message.Stock.Error("エルボ間に削除できない要素があります");
					GC.KeepAlive(this);
					return false;
				}

				foreach (ContainerNode node in shapeS)
				{
					if (node == spiralElbow2)
						continue;
					if (node.IsRoute() && !node.HaveWedgeNode())
						continue;
					if (!node.Movement.CanMoveOnRouteM())
					{
						Message.Stock.Error("エルボ間に削除できない要素があります");
						GC.KeepAlive(this);
						return false;
					}
				}

				ContainerNode spiral1 = null;
				ChainedItem c1 = null;
				ContainerNode spiral2 = null;
				ChainedItem c2 = null;
				// On each elbow, the first branch whose second node lies outside shapeS is used.
				// The chained item is set only when the run's last node belongs to a
				// non-rectangular duct subset, and the search stops at that branch either way.
				for (int p = 0; p < spiralElbow1.CountParentBranch; ++p)
				{
					ContainerNode p1 = spiralElbow1.get_Node(p);
					if (p1 != null)
					{
						List<ContainerNode> nodes = p1.GetNodesToRouteNodeOfOtherNodeSide(spiralElbow1);
						if (!shapeS.Contains(nodes[1]))
						{
							PartsSubSet subSet = base.FindEntity(nodes[nodes.Count - 1].PartsSubSetID) as PartsSubSet;
							if (subSet != null && !subSet.IsRectDuct())
							{
								spiral1 = nodes[1];
								short portNo1 = (short)nodes[1].GetPortNo(nodes[0]);
								FacilityEntity n1 = FindFacilityEntity(spiral1);
								c1 = GetChainedItem(n1, portNo1);
							}
							break;
						}
					}
				}

				for (int p = 0; p < spiralElbow2.CountParentBranch; ++p)
				{
					ContainerNode p1 = spiralElbow2.get_Node(p);
					if (p1 != null)
					{
						List<ContainerNode> nodes = p1.GetNodesToRouteNodeOfOtherNodeSide(spiralElbow2);
						if (!shapeS.Contains(nodes[1]))
						{
							PartsSubSet subSet = base.FindEntity(nodes[nodes.Count - 1].PartsSubSetID) as PartsSubSet;
							if (subSet != null && !subSet.IsRectDuct())
							{
								spiral2 = nodes[1];
								short portNo1 = (short)nodes[1].GetPortNo(nodes[0]);
								FacilityEntity n1 = FindFacilityEntity(spiral2);
								c2 = GetChainedItem(n1, portNo1);
							}
							break;
						}
					}
				}

				// length is the distance from c2.Point to its projection on c1's line. For
				// example, c1 at (0,0) along X and c2 at (500,200) give 200. It stays 0 unless
				// IsParallel reports parallel vectors.
				double length = 0;
				if (c1 != null && c2 != null)
				{
					bool isParallel = false;
					if (c1.Vector.IsParallel(c2.Vector, ref isParallel))
					{
						if (isParallel)
						{
							Point p = c1.Project(c2.Point);
							length = c2.Point.Distance(p);
						}
					}
				}

				if (Calc.IsNearZero(length))
				{
					Message.Stock.Error("Ｓ管の長さが求められません");
					GC.KeepAlive(this);
					return false;
				}

				// パーツ
				PartsID id1 = new PartsID(facilityEntity1.PartsID.SheetID, "129");

				// 不要な継手削除
				foreach (ContainerNode n in shapeS)
				{
					// Every node in shapeS is removed from spiralElbow1, which becomes the single
					// S-curve fitting.
					RemoveNode(spiralElbow1, n);
				}
				// 部材を変更
				SettingsProvider settings = new SettingsProvider();
				// The length is stored as text in the parameter set, and the new parts path comes
				// from the same sheet as the first elbow.
				settings.set_String("パラメータＸ", length.ToString());
				spiralElbow1.SetWorkPath(id1.FolderFullID);
				spiralElbow1.WorkDuctParameter = settings;
				spiralElbow1.FlagOr = ContainerNode.WorkFlag.RemakeShape;

				// パーツ作成
				CreateJoint(spiralElbow1);

				// S管の位置を合わせる
				ChainedItem ci = GetChainedItem(spiralElbow1, spiral1);
				// c1 is non-null here because length was non-zero. The new joint is shifted so its
				// connection toward spiral1 meets c1.Point.
				if (ci != null)
				{
					Point mov = c1.Point - ci.Point;
					MoveNode(spiralElbow1, mov);
					TrimNode(spiralElbow1);
				}

				// すべてのパーツ作成
				spiralElbow1.FlagOr = ContainerNode.WorkFlag.Remake;
				CreateParts();

				return true;
			}

			Message.Stock.Error("変更するエルボが特定できません");
			GC.KeepAlive(this);
			return false;
		}
	}
}
