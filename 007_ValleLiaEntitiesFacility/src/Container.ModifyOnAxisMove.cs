/*
 * Edits a container's node graph in several ways: stretching a route along its axis, realigning
 * ferrules, aligning notches with chained vectors, syncing joint pipe types, converting joints to
 * cleanout joints, and shifting nodes near a point. The methods that reshape the graph take a
 * backup and then mark nodes with work flags. They then move, trim, divide or delete nodes, and
 * finish with CreateParts, which rebuilds parts from the edited graph, so it must come after all
 * graph edits. The axis-move method overwrites shared DrawingSettings flange keys for the duration
 * of that rebuild and writes them back afterwards. Boolean results and flags are marshalled as
 * one-byte values.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities.FacilityItems;


using Application = ValleLia.Application;
using Size = ValleLia.Entities.FacilityItems.Size;
using ValleLia.Forms;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ダクトクラス
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// 本管にくっついた枝管を伸縮します。
		/// </summary>
		/// <param name="ductRouteID"></param>
		/// <param name="parentMove">自分の親ノードが伸縮しようとした？。くっついている自分もモードする。</param>
		/// <param name="moveVector"></param>
		/// <param name="divide">ノードを分ける（トリミングする）</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ModifyOnAxisMoveContainer(uint ductRouteID, [MarshalAs(UnmanagedType.U1)]bool parentMove, Point moveVector, [MarshalAs(UnmanagedType.U1)]bool divide)
		{
			// Without a node collection there is nothing to stretch, and false tells the caller
			// nothing changed.
			if(Nodes == null)
			{
				return false;
			}
			ContainerNode routeNode = this.GetNode(ductRouteID);
			// Only a node whose movement is a route can be stretched; an unknown ID or another
			// movement type falls through to the final false.
			if(routeNode != null && routeNode.Movement.IsRoute())
			{
				// oldNode is the end that stays and newNode is the end whose main node moves. By
				// default the parent stays and branch 0 moves; parentMove swaps the roles so the
				// parent side is moved instead.
				var oldNode = routeNode.Parent;
				ContainerNode newNode = routeNode.get_Branch(0);
				if(parentMove) {
					oldNode = routeNode.get_Branch(0);
					newNode = routeNode.Parent;
				}
				// Module route nodes are excluded, and a missing end returns false before any
				// backup or setting change.
				if(newNode != null && oldNode != null && !IsModuleNodeAndRouteNode(newNode))
				{
					ContainerNode mainNode = newNode.GetMainNode();

					// ベロウズバンドフランジを自動付加しない。
					bool isFlange = false;
					// The four electrical flange keys are read up front so their user values can
					// be written back at the end, after this method may have forced them to false.
					string enabledName = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
					bool automaticEditBusDuctFlange = DrawingSettings.GetBoolean(enabledName, true);

					enabledName = "StaticSettings.Facility.AutomaticEditElRackFlange";
					bool automaticEditElRackFlange = DrawingSettings.GetBoolean(enabledName, true);
					enabledName = "StaticSettings.Facility.AutomaticEditElDuctFlange";
					bool automaticEditElDuctFlange = DrawingSettings.GetBoolean(enabledName, true);
					enabledName = "StaticSettings.Facility.AutomaticEditElRacewayFlange";
					bool automaticEditElRacewayFlange = DrawingSettings.GetBoolean(enabledName, true);

					// isFlange comes from the key matching the route's kind, checked in this
					// order: bus duct, rack, duct, raceway, then rectangular or circular duct. A
					// route of none of these kinds leaves isFlange false.
					PartsSubSet partsSubSet = FindEntity(routeNode.PartsSubSetID) as PartsSubSet;
					if (IsElBusDuctNode(routeNode, partsSubSet)) {
						enabledName = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
						isFlange = DrawingSettings.GetBoolean(enabledName, true);
					}
					else if (IsElRackNode(routeNode, partsSubSet))
					{
						enabledName = "StaticSettings.Facility.AutomaticEditElRackFlange";
						isFlange = DrawingSettings.GetBoolean(enabledName, true);
					}
					else if (IsElDuctNode(routeNode, partsSubSet))
					{
						enabledName = "StaticSettings.Facility.AutomaticEditElDuctFlange";
						isFlange = DrawingSettings.GetBoolean(enabledName, true);
					}
					else if (IsElRacewayNode(routeNode, partsSubSet))
					{
						enabledName = "StaticSettings.Facility.AutomaticEditElRacewayFlange";
						isFlange = DrawingSettings.GetBoolean(enabledName, true);
					}
					else if(IsRectDuctOrCircleDuctNode(routeNode, partsSubSet))
					{
						// For rectangular or circular duct the plan-mode key wins when present;
						// otherwise the fallback is the general flange key, treated as true
						// whenever the application is in plan mode. Example: general key absent
						// and PlanMode true give isFlange true.
						enabledName = "StaticSettings.Facility.AutomaticEditFlange";
						bool isFlange2 = DrawingSettings.GetBoolean(enabledName, false) || Application.PlanMode;

						enabledName = "StaticSettings.Facility.AutomaticEditFlangePlanMode";
						isFlange = DrawingSettings.GetBoolean(enabledName, isFlange2);
					}
					
					// cutlength対応
					if ((!mainNode.IsSeparate() && !IsCutLengthNode(Database, mainNode, true) && !IsCutLengthNode_Spiral(Database, mainNode, true)) || divide)
					{
						// A near-zero move is rejected before any backup is taken.
						if (moveVector.IsNear())
						{
							GC.KeepAlive(this);
							return false;
						}
						// The target is the moved end: moveVector is added to the line's end for a
						// branch-side move, or to its start for a parent-side move. Example: end
						// (1000,0,0) and moveVector (-300,0,0) give (700,0,0).
						Line result = GetRealLengthLineForModifyOnAxis(routeNode, true);
						Point point = moveVector;
						if (!parentMove)
						{
							point += result.E;
						}
						else
						{
							point += result.S;
						}

						// The line is fetched again with the other flag to test the target. A
						// target off this line leaves the graph unchanged, yet parts are still
						// rebuilt and true is returned below.
						result = GetRealLengthLineForModifyOnAxis(routeNode, false);

						if(result.IsOnLine(point))
						{
							base.Backup();
							
							// The target is projected onto the route axis and DivideNode splits
							// the route there; the returned node then gets a gasket path and, for
							// spiral duct, the fixed movement path.
							Point p = routeNode.Movement.GetOnLinePoint(point);
							//ここが肝
							ContainerNode inputNode = DivideNode(routeNode, p);

							PartsSubSet gasketPartsSubSet = null;
							SetGasketPathForDivisionNode(inputNode, ref gasketPartsSubSet);

							var fc = FindEntity(routeNode.ID) as FacilityEntity;
							// Spiral duct routes get the fixed path string on the divided node and
							// have their nipples refreshed along the same route.
							if (fc != null && fc.IsSpiralDuct())
							{
								string path = "S(S)";

								inputNode.Movement.Set(path);
								SetS_NippleOfSpiralDuctOnSameRoute(routeNode);
							}

							// ベロウズバンドフランジを自動付加しない。設定が有効な時はオートのフランジ付加を無効にする。
							if (isFlange)
							{
								// Forcing all five flange keys off makes the CreateParts call
								// below run without automatic flanges; the four electrical keys
								// are restored and the plan-mode key removed after parts are
								// rebuilt.
								enabledName = "StaticSettings.Facility.AutomaticEditFlangePlanMode"; 
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditElRackFlange";
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditElDuctFlange";
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditElRacewayFlange";
								DrawingSettings.set_Boolean(enabledName, false);
							}
						}
					}
					else
					{
						// In the cut-length branch, oldNode is lifted to its main node so the
						// spiral minimum-length check measures between main-node origins.
						oldNode = oldNode.GetMainNode();
						ContainerNode otherOldNode = null;
						PartsSubSet partsSubset = FindPartsSubSet(routeNode.PartsSubSetID);

						double divisionValue_2 = 0;
						double divisionValue = 0;
						double divisionValue_k = 0;

						// IsAutomaticDivision reports whether constant-length division applies for
						// this main node and parts subset, filling three division values by
						// reference.
						bool isAutomaticDivision = IsAutomaticDivision(mainNode, partsSubset
							, ref divisionValue_2, ref divisionValue, ref divisionValue_k);



						// For a separated main node, the other route attached to the same main
						// node is needed; without it the move is abandoned before any backup.
						if (mainNode.IsSeparate())
						{
							otherOldNode = GetRouteNode_OtherRouteNode(mainNode, routeNode);
							if (otherOldNode == null)
							{
								return false;
							}
							base.Backup();
							// Route data is copied in both directions between the two routes
							// before the geometry changes.
							CopyRouteEntity(routeNode, otherOldNode);
							CopyRouteEntity(otherOldNode, routeNode);

							// The target is the main node's origin shifted by moveVector.
							Point point = mainNode.Movement.OrignPoint + moveVector;

							Line realLineRoute = GetRealLengthLineForModifyOnAxis(routeNode, false);
							Line realLineOtherRoute = GetRealLengthLineForModifyOnAxis(otherOldNode, false);
							// If the target lies on neither route line, the main node is
							// reconnected between the two routes. If it lies on either line, the
							// main node is moved and trimmed, and the first attached route that
							// DeleteNode accepts is removed.
							if (!realLineRoute.IsOnLine(point) 
								&& !realLineOtherRoute.IsOnLine(point))
							{
								ConnectNode(mainNode, routeNode, otherOldNode);



								// Automatic division runs only when it is allowed and flanges are
								// not being suppressed. Its direction comes from the sign of
								// moveVector along the other route. Example: route vector (1,0,0)
								// and moveVector (-100,0,0) give -100, so isReverse is true.
								if (isAutomaticDivision && !isFlange)
								{
									Point vector = otherOldNode.Movement.Vector;
									bool isReverse = moveVector.ComponentsOfVector(vector) < 0.0;
									ContainerNode parentSideNode = otherOldNode.GetMainNodeOfParentSide();
									if (parentSideNode != null)
									{
										AutomaticDivisionToConstantLength(parentSideNode, isReverse);
									}
								}

								{
									// After reconnection, the first dividable node up to the
									// cut-length node whose real line contains the target is split
									// there. The new piece becomes a proxy with a fixed path, and
									// only one split is made.
									List<ContainerNode> nextNodes = GetNodes_ToCutLengthNode(otherOldNode);
									if (nextNodes != null && nextNodes.Count > 1)
									{
										for (int i = 0; nextNodes.Count > i; ++i)
										{
											ContainerNode inputNode = nextNodes[i];
											if (inputNode.Movement.CanDivide())
											{
												Line realLine = GetRealLengthLineForModifyOnAxis(inputNode, false);
												if (realLine.IsOnLine(point))
												{
													Point p = inputNode.Movement.GetOnLinePoint(point);
													ContainerNode dinputNode = DivideNode(inputNode, p);
													ReplaceMovement(dinputNode, "Proxy");
													string path = "S";
													dinputNode.Movement.Set(path);
													break;
												}
											}
										}
									}
								}
							}
							else
							{
								MoveNode(mainNode, moveVector);
								TrimNode(mainNode);
								// Route slots cover parents and branches together, and the loop
								// stops after the first successful deletion.
								for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; ++i)
								{
									ContainerNode ductRoute = mainNode.GetRouteNode(i);
									if (ductRoute != null)
									{
										if (DeleteNode(mainNode, ductRoute, false))
										{
											// 進入路判定をリストを作って一つのノードが全て重なっていたらBREAKとしましたが
											// ここで伸縮を行うと全てそうでは無くなる場合もあり…
											// 調整します。
											break;
										}
									}
								}
							}
						}
						else
						{
							// For a non-separated cut-length node, the nodes from the moving side
							// toward the cut-length node are collected, using the spiral variant
							// for spiral duct.
							var fc = FindEntity(ductRouteID) as FacilityEntity;
							List<ContainerNode> nextNodes;
							if(fc != null && fc.IsSpiralDuct())
							{
								// 旋廻ダクトの場合はS_Nippleのパスがあってサイズもある。
								nextNodes = GetNextNodes_ToCutLengthNode_Spiral(newNode, routeNode);
							}
							else
							{
								nextNodes = GetNextNodes_ToCutLengthNode(newNode, routeNode);
							}
							// More than two nodes are required. Entries before mainNode are
							// dropped, then the first route node in the trimmed list becomes
							// otherOldNode. Example: [a, b, main, r, c] trims to [main, r, c], and
							// r is picked when it is the only route there.
							if (nextNodes != null && nextNodes.Count > 2)
							{
								if (nextNodes.Count > 0)
								{
									while (!Object.ReferenceEquals(nextNodes[0], mainNode))
									{
										nextNodes.RemoveAt(0);
										if (nextNodes.Count <= 0)
										{
											break;
										}
									}
								}

								for(int i = 0; nextNodes.Count > i; ++i)
								{
									if (nextNodes[i].Movement.IsRoute())
									{
										otherOldNode = nextNodes[i];
										break;
									}
								}
								
							}

							// This return happens before the backup and before any setting
							// changes, so nothing needs restoring.
							if (otherOldNode == null)
							{
								GC.KeepAlive(this);
								return false;
							}
							base.Backup();
							// The main node is flagged for a move remake, then shifted and
							// trimmed; the route entities are reconciled only after trimming.
							mainNode.FlagOr = ContainerNode.WorkFlag.RemakeMove;
							MoveNode(mainNode, moveVector);
							TrimNode(mainNode);
							if (fc != null && fc.IsSpiralDuct())
							{
								SetS_NippleOfSpiralDuctOnSameRoute(routeNode);

								// Spiral duct has a minimum length setting, default 200. When the
								// old main node ends up closer than that to the moved main node
								// (or within tolerance of it), or the parent side moved, the old
								// main node is rebuilt unconditionally. Example: a distance of 150
								// with the default marks it.
								string enabledName1 = "StaticSettings.Facility.SpiralDuctMinimumLength";
								double minimumLength = DrawingSettings.GetDouble(enabledName1, 200.0);
								var mainOrigin = mainNode.Movement.OrignPoint;
								var oldOrigin = oldNode.Movement.OrignPoint;
								var dist = oldOrigin.Distance(mainOrigin);

								if (dist < minimumLength || Calc.IsNearValue(dist, minimumLength) || parentMove)
								{
									oldNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
								}

								// For a branch-side move with a non-empty vector, the main node on
								// the far side of the other route is also rebuilt.
								if (!parentMove && !moveVector.IsEmpty())
								{
									var otherMainNode = otherOldNode.GetMainNodeOfOtherMainNodeSide(mainNode);
									if (otherMainNode != null)
									{
										otherMainNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
									}
								}
							}

							CopyRouteEntity(routeNode, otherOldNode);
							CopyRouteEntity(otherOldNode, routeNode);

							// Wedge nodes of both routes are gathered now and transferred only
							// after deletions and divisions have reshaped the graph.
							List<ContainerNode> wedgeList = GetWedgeList(routeNode, false);
							wedgeList.AddRange(GetWedgeList(otherOldNode, false));

							if (isFlange)
							{
								enabledName = "StaticSettings.Facility.AutomaticEditFlangePlanMode";
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditElRackFlange";
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditElDuctFlange";
								DrawingSettings.set_Boolean(enabledName, false);
								enabledName = "StaticSettings.Facility.AutomaticEditElRacewayFlange";
								DrawingSettings.set_Boolean(enabledName, false);
							}
							// An inverted other route is deleted, with a different final
							// DeleteNode argument for spiral duct. Then the route beyond it, found
							// from the side that moved, is reconciled with routeNode and its
							// wedges are collected.
							if (otherOldNode.Movement.IsInversion())
							{
								if (fc != null && fc.IsSpiralDuct())
								{
									DeleteNode(otherOldNode, null, 0u, null, mainNode, true);
								}
								else
								{
									DeleteNode(otherOldNode, null, 0u, null, mainNode, false);
								}

								List<ContainerNode> nextNodes2 = null;
								if (parentMove)
								{
									if (routeNode.Parent != null)
									{
										nextNodes2 = GetNextNodes_ToCutLengthNode(routeNode.Parent, routeNode);
									}
								}
								else
								{
									if (routeNode.get_Branch(0) != null)
									{
										nextNodes2 = GetNextNodes_ToCutLengthNode(routeNode.get_Branch(0), routeNode);
									}
								}

								if (nextNodes2 != null && nextNodes2.Count > 2)
								{
									for (int i = 0; nextNodes2.Count > i; ++i)
									{
										if (nextNodes2[i].Movement.IsRoute())
										{
											CopyRouteEntity(routeNode, nextNodes2[i]);
											CopyRouteEntity(nextNodes2[i], routeNode);

											wedgeList.AddRange(GetWedgeList(nextNodes2[i], false));
											break;
										}
									}

								}
							}
							else
							{
								// Otherwise, constant-length division restarts from the moved main
								// node for a branch-side move. For a parent-side move it starts
								// from the first later entry that is a non-route main node; index
								// 0 is mainNode after the trimming above.
								if (!parentMove)
								{
									AutomaticDivisionToConstantLength(mainNode, true);
								}
								else
								{
									for (int i = 1; nextNodes.Count > i; ++i)
									{
										if (nextNodes[i].Movement.IsRoute() || !nextNodes[i].IsMainNode())
											continue;
										else
										{
											AutomaticDivisionToConstantLength(nextNodes[i], false);
											break;
										}
									}

								}
							}

							if (wedgeList != null 
								&& wedgeList.Count > 0)
							{
								foreach (ContainerNode node in wedgeList)
								{
									WedgeTransfer(node);
								}
							}

						}
					}

					// Both paths converge here. Parts are rebuilt under the possibly forced flange
					// settings and spiral nipples are refreshed. Then the four saved electrical
					// keys are restored and the plan-mode key removed, so later reads use their
					// defaults.
					CreateParts(0u, null);
					SetS_NippleOfSpiralDuctOnSameRoute(routeNode);

					enabledName = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
					DrawingSettings.set_Boolean(enabledName, automaticEditBusDuctFlange);
					enabledName = "StaticSettings.Facility.AutomaticEditElRackFlange";
					DrawingSettings.set_Boolean(enabledName, automaticEditElRackFlange);
					enabledName = "StaticSettings.Facility.AutomaticEditElDuctFlange";
					DrawingSettings.set_Boolean(enabledName, automaticEditElDuctFlange);
					enabledName = "StaticSettings.Facility.AutomaticEditElRacewayFlange";
					DrawingSettings.set_Boolean(enabledName, automaticEditElRacewayFlange);

					enabledName = "StaticSettings.Facility.AutomaticEditFlangePlanMode";
					DrawingSettings.Remove(enabledName);

					// GC.KeepAlive keeps this instance from being collected before this point.
					GC.KeepAlive(this);
					return true;
				}
				// A missing end or a module route returns false without changing anything.
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Realigns ferrules against adjacent pipes. A ferrule qualifies when its main node is a
		/// non-route node that can change parts and turn. For such a ferrule, every path that ends
		/// in a pipe not shown as a primitive yields an offset from SetBackNode, and the main node
		/// and its surrounding notches move by that offset before trimming. Nodes in the none state
		/// are prepared instead: routes are flagged for remake and other nodes are backed up. The
		/// result is CreateParts's, or true when there are no nodes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool UpdateContainerCorrectFerrule()
		{
			var nodes = Nodes?.GetAllNodes();
			if(nodes != null && nodes.Count > 0)
			{

				foreach (ContainerNode node in nodes)
				{
					if (!node.IsNone())
					{
						var fc = FindFacilityEntity(node);
						if (fc != null && fc.IsFerrule())
						{
							ContainerNode routeNode = node.GetMainNode();
							if (routeNode != null && !routeNode.Movement.IsRoute()
								&& routeNode.Movement.CanChangeParts() && routeNode.Movement.CanTurn())
							{
								for (int i = 0; i < routeNode.ParentNodeCount + routeNode.BranchNodeCount; i++)
								{
									List<ContainerNode> nextNodes = routeNode.GetNodesToRouteNode(i);

									if (nextNodes != null && nextNodes.Count > 1)
									{
										int lastIndex = nextNodes.Count - 1;
										var lastEntity = FindFacilityEntity(nextNodes[lastIndex]);
										if (lastEntity is Pipe pipe)
										{
											if (!pipe.IsDisplayPrimitive())
											{
												// The offset is computed from the last path node
												// back toward the one before it, and a near-zero
												// offset skips the move.
												int index = nextNodes.Count - 2;
												int nindex = nextNodes.Count - 1;
												Point point = SetBackNode(nextNodes[nindex], nextNodes[index], null);
												if (!point.IsNear())
												{
													MoveNode(routeNode, point);
													// Notches around the main node receive the same
													// offset so they stay attached before trimming.
													var nnotchs = routeNode.GetAroundNotchNodes();
													if(nnotchs != null && nnotchs.Count > 0)
													{
														foreach(ContainerNode notch in nnotchs)
														{
															MoveNode(notch, point);	
														}
													}
													TrimNode(routeNode);
												}
											}
										}
									}
								}
							}
						}
					}
					else
					{
						if (node.Movement.IsRoute())
						{
							node.Flag = ContainerNode.WorkFlag.Remake;
						}
						else
						{
							var facility = FindFacilityEntity(node);
							if (facility != null)
							{
								facility.Backup();
							}
						}
					}
				}

				GC.KeepAlive(this);
				return CreateParts(0u, null);
			}
			return true;
		}

		/// <summary>
		/// Rebuilds parts from the current graph without changing nodes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool UpdateContainer()
		{
			return CreateParts(0u, null);
		}

		//chainselect
		public void UpdateContainer(DbEntities entities, int setWorkFlag)
		{
			// For each entity that has a node, each route path from its main node that has more
			// than two nodes and contains that node gets its last node flagged for unconditional
			// remake, and CreateParts rebuilds them. A nonzero setWorkFlag returns at the first
			// entity with a node, after backup, without flagging or rebuilding.
			if (Nodes == null)
			{
				return;
			}
			base.Backup();
			foreach (DbEntity entity in entities)
			{
				ContainerNode node = GetNode(entity.ID);
				if (node == null)
				{
					continue;
				}
				if (setWorkFlag != 0)
				{
					GC.KeepAlive(this);
					return;
				}
				ContainerNode routeNode = node.GetMainNode();

				for (int i = 0; i < routeNode.NodeCount; i++)
				{
					var nextNodes = routeNode.GetNodesToRouteNode(i);
					if (nextNodes != null && nextNodes.Count > 2 && nextNodes.Contains(node))
					{
						nextNodes[nextNodes.Count - 1].Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					}
				}
			}
			CreateParts(0u, null);
		}

		//joint chain
		public void UpdateNotchByChainVector(FacilityEntity fent)
		{
			// Aligns the nodes leading to notches on each port of fent with the vector and normal
			// of that port's chained item. Nodes with ID 0, and nodes already matching both
			// values, are skipped. Changed facilities are backed up and their alignment written to
			// both entity and node movement; parts are not rebuilt here.
			ContainerNode node = GetNode(fent.ID);
			if (node == null)
			{
				GC.KeepAlive(this);
				return;
			}
			base.Backup();
			for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
			{
				List<ContainerNode> nodes = node.GetNodesToNotchNodeOfNodeSide(node.get_Node(i));
				if (nodes == null || nodes.Count <= 0)
				{
					continue;
				}
				// The port number of neighbour i selects the chained item, and ports without one
				// are left alone.
				int portNo = node.GetPortNo(node.get_Node(i));
				if (fent.get_ChainedItem(Convert.ToInt16(portNo)) != null)
				{
					Point point = fent.get_ChainedItem(Convert.ToInt16(portNo)).Vector;
					Point normal = fent.get_ChainedItem(Convert.ToInt16(portNo)).Normal;

					foreach (ContainerNode nextNode in nodes)
					{
						if (nextNode.ID == 0u)
						{
							continue;
						}

						Point inputVector = nextNode.Movement.Vector;
						if (inputVector.IsNear(point))
						{
							var inputNormal = nextNode.Movement.Normal;

							if (inputNormal.IsNear(normal))
							{
								continue;
							}
						}

						FacilityEntity facility = FindFacilityEntity(nextNode);
						if (facility != null)
						{
							facility.Backup(true);

							// The alignment info is read, changed and assigned back as a whole,
							// and the same info then drives the node movement.
							PartsAlignmentInfo info = facility.PartsAlignmentInfo;
							info.Vector = point;
							info.Normal = normal;
							facility.PartsAlignmentInfo = info;
							nextNode.Movement.Set(info);

						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ジョイント内のパイプ種別を接続パーツに合わせます。
		/// </summary>
		/// <param name="entities"></param>
		public void UpdatePipeChainedItem(DbEntities entities, [MarshalAs(UnmanagedType.U1)]bool downConvert)
		{
			// For every joint with chained items and a node, only items whose pipe type name
			// matches the one selected by downConvert are processed. Such a name is copied onto
			// the neighbouring route facility's chained item on the port facing the joint, with a
			// backup first, and only when the names differ. No parts are rebuilt here.
			foreach (DbEntity e in entities)
			{
				var joint = e as Joint;
				if (joint != null && joint.ChainedItems != null && joint.ChainedItems.Count > 0)
				{
					ContainerNode node = GetNode(e.ID);
					if (node == null)
					{
						continue;
					}
					foreach (ChainedItem jointItem in joint.ChainedItems.Values)
					{
						if (downConvert)
						{
							if (jointItem.PipeTypeName != "硬質塩化ビニル管")
							{
								continue;
							}
						}
						else if (jointItem.PipeTypeName != "ACドレン管")
						{
							continue;
						}

						// The neighbour on the item's port is found, and only route neighbours are
						// updated.
						ContainerNode nextNode = node.GetNodeOfPortNoSide(jointItem.No);
						if (nextNode != null && nextNode.IsRoute())
						{
							FacilityEntity facility = FindFacilityEntity(nextNode.ID);
							if (facility != null)
							{
								int portNo = nextNode.GetPortNo(node);

								ChainedItem item = facility.GetChainedItem(Convert.ToInt16(portNo));

								if (item != null && item.PipeTypeName != jointItem.PipeTypeName)
								{
									item.PipeTypeName = jointItem.PipeTypeName;
									facility.Backup(true);
									facility.UpdateChainedItem(item);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}



		/// <summary>
		/// ジョイントをクリーンアウト付きジョイントに変換します。
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="path"></param>
		/// <param name="addCleanoutwithL45Elbow">クリーンアウト付きジョイントにおいてL45エルボを反対側も挿します。</param>
		/// <param name="createParts"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool JointChangeToJointWithCleanout(FacilityEntity entity, string path, [MarshalAs(UnmanagedType.U1)]bool addCleanoutwithL45Elbow, [MarshalAs(UnmanagedType.U1)]bool createParts)
		{
			// Returns true only once a cleanout node has been added; passing createParts false
			// lets a caller batch conversions and rebuild once.
			bool result = false;
			ContainerNode node = GetNode(entity.ID);
			if (node == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Module route nodes are not converted, and no backup is taken.
			if (IsModuleNodeAndRouteNode(node))
			{
				return false;
			}

			PartsSubSet set = FindPartsSubSet(node, null);
			if (set != null)
			{
				// An empty path is derived from the size table, entity and parts subset, with the
				// L45 suffix appended when requested; a path passed in is used as given.
				if (string.IsNullOrEmpty(path))
				{
					path = GetJointwithCleanoutPath(Size.GetSizeTable(DocumentSettings), entity, set, Database);

					if (addCleanoutwithL45Elbow)
					{
						path += "+L-45";
					}
				}

				if (!string.IsNullOrEmpty(path))
				{
					base.Backup();


					// L→T
					string connectType = entity.PartsShapeType.Replace("L", "T");
					string path2 = null;
					string path3 = null;
					string path4 = null;
					string path5 = null;
					// SplitCapPath splits the path: path2 becomes the joint's work path, path3 the
					// cleanout's, and a non-empty path4 is passed on to AddCleanoutNode as true.
					PartsSubSet.SplitCapPath(path, ref path2, ref path3, ref path4, ref path5);

					node.SetWorkPath(path2);
					node.SetWorkShapeType(connectType);

					//まず現状のジョイントをクリーンアウト付きジョイントに
					FacilityEntity joint = CreateJoint(node, set, 0u, null);

					if (joint != null)
					{
						// The joint vector from before the cleanout is added is kept so
						// orientation can be compared once the joint is rebuilt.
						Point p = joint.Vector;

						ContainerNode branch0ForCleanout = null;
						ChainedItem cleanoutChainedItem = GetCleanoutChainedItem(node, ref branch0ForCleanout);

						ContainerNode addCleanoutTarget = AddCleanoutNode(node, branch0ForCleanout, cleanoutChainedItem, !string.IsNullOrEmpty(path4) ? true : false);

						if (addCleanoutTarget != null)
						{
							addCleanoutTarget.SetWorkPath(path3);
							addCleanoutTarget.SetWorkShapeType("C");
							//クリーンアウト追加時はmain-routeのベンド角度が０度として登録して強制変曲可否を評価する。
							//このため正常(!)変曲可否は追加後に行わなければならない
							addCleanoutTarget.SetWorkAngle(0);

							//先ずクリーンジョイントで形状判定を行い
							var j3 = CreateJoint(node, set, 0u, null);
							// If the rebuilt joint's vector is parallel but opposite, the node's
							// reverse flag is toggled. Example: p (1,0,0) and p3 (-1,0,0) give -1,
							// so it flips.
							if (j3 != null)
							{
								Point p2 = j3.Vector;
								//向きがどうか。
								if (p.IsParallel(p2))
								{
									Point p3 = j3.Vector;
									if (p.ComponentsOfVector(p3) < 0.0)
									{
										node.Movement.Set(!node.Movement.ReverseFlag);
									}
								}
							}

							// An unfixed size on the original entity is carried over to the
							// cleanout joint.
							if (entity.UnfixedSize)
							{
								var jointT = CreateJoint(addCleanoutTarget, set, 0u, null);
								if (jointT != null)
								{
									jointT.UnfixedSize = entity.UnfixedSize;
								}
							}

							// For a cleanout joint of that parts kind, rotation is matched against
							// the original entity's chained item at key 2.
							var j2 = CreateJoint(addCleanoutTarget, set, 0u, null);
							if (j2 != null)
							{
								if (j2.PartsID.IsMdJointCo())
								{
									AgreementRotateCapJoint(entity.ChainedItems[2], j2, addCleanoutTarget);
								}
							}
							result = true;
						}
					}


					if (createParts)
						CreateParts(0u, null);

				}

			}
			return result;
		}


		/// <summary>
		/// ジョイントをクリーンアウト付きジョイントに変換します。
		/// </summary>
		/// <param name="entities"></param>
		/// <param name="addCleanoutwithL45Elbow">クリーンアウト付きジョイントにおいてL45エルボを反対側も挿します。</param>
		public void JointChangeToJointWithCleanout(DbEntities entities, [MarshalAs(UnmanagedType.U1)]bool addCleanoutwithL45Elbow)
		{
			// The call sits before || so every entity is converted even after one succeeds; parts
			// are rebuilt once at the end, and only if any conversion succeeded.
			bool result = false;
			foreach (DbEntity item in entities.Values)
			{
				FacilityEntity entity = item as FacilityEntity;
				if (entity != null)
				{
					result = JointChangeToJointWithCleanout(entity, null, addCleanoutwithL45Elbow, false) || result;
				}
			}

			if (result)
				CreateParts(0u, null);
		}


		/// <summary>
		/// Stretches selected nodes. Every node in each selection group is flagged for
		/// unconditional remake. Trimmable nodes have their line ends shifted by one offset
		/// wherever the parent or a branch has exactly one node, and that neighbour moves too. The
		/// offset is OldVector times Value in on-line mode, otherwise Vector; e.g. OldVector
		/// (0,1,0) and Value 50 give (0,50,0). Boundary routes then get their origin points
		/// replaced, parts are rebuilt, and the method returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ModifyNearPointContainer(DbEntities entities, ModifyNearPointArg arg)
		{
			base.Backup();
			foreach (SelectionNodes nodes in MakeSelectionNodes(entities, 256, Point.Empty))
			{

				if (arg.ModifyOnLineMode)
				{
					foreach (ContainerNode node in nodes.Selection)
					{
						node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
						if (node.Movement.CanTrim())
						{
							Line routeLine = node.Movement.GetLine();
							if (node.Parent != null && node.Parent.NodeCount == 1)
							{
								routeLine.S += arg.OldVector * arg.Value;
								node.Parent.Movement.Move(arg.OldVector * arg.Value);
							}
							for (int j = 0; j < node.BranchNodeCount; j++)
							{
								if (node.get_Branch(j).NodeCount == 1)
								{
									routeLine.E += arg.OldVector * arg.Value;
									node.get_Branch(j).Movement.Move(arg.OldVector * arg.Value);
								}
							}
							// The route is rebuilt from the shifted ends while keeping its
							// existing Y direction.
							Point point = node.Movement.YVector;
							node.Movement.Set(routeLine.S, routeLine.E, point);
						}
					}
				}
				else
				{
					foreach (ContainerNode node2 in nodes.Selection)
					{
						node2.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
						if (node2.Movement.CanTrim())
						{
							Line line = node2.Movement.GetLine();
							if (node2.Parent != null && node2.Parent.NodeCount == 1)
							{
								line.S += arg.Vector;
								node2.Parent.Movement.Move(arg.Vector);
							}
							for (int i = 0; i < node2.BranchNodeCount; i++)
							{
								if (node2.get_Branch(i).NodeCount == 1)
								{
									line.E += arg.Vector;
									node2.get_Branch(i).Movement.Move(arg.Vector);
								}
							}
							Point point = node2.Movement.YVector;
							node2.Movement.Set(line.S, line.E, point);
						}
					}
				}
				foreach (ContainerNode routeNode in nodes.Boundary)
				{
					ReplaceOrignPoint(routeNode);
				}
			}
			CreateParts(0u, null);
			return true;
		}

	}
}
