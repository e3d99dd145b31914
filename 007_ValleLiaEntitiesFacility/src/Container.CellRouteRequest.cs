/*
 * Handles three jobs on the route graph: it refits the route segments attached to a moved cell,
 * moves one end of a pipe route, and switches entities between single and double display for a
 * viewport. Each method calls Backup() before it changes any node. Nodes needing a rebuild are
 * marked by OR-ing a ContainerNode.WorkFlag into FlagOr. The rebuild itself comes later through
 * CreateParts, CreateParts_Route or ReplaceContainer. In the single/double methods a DbEntities
 * set (es) records every entity already backed up, so each neighbour is backed up at most once per
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using Point = ValleLia.Math.Point;



namespace ValleLia.Entities.Facility
{
	public partial class Container
	{
		/// <summary>
		/// Refits the straight segments between a cell and the entities at the far end of each
		/// adjacent route. crank only matters for parts cells and picks the whole-node replacement
		/// path. routeMustRecreated forces the remake flags even when an end did not move.
		/// createParts rebuilds parts at the end, including after an early exit. Null or non-Cell
		/// entities do nothing and make no backup.
		/// </summary>
		public void CellRouteEdgeMoveContainerforCell(FacilityEntity entity, Point movePoint,[MarshalAs(UnmanagedType.U1)]bool crank, [MarshalAs(UnmanagedType.U1)]bool createParts, [MarshalAs(UnmanagedType.U1)]bool routeMustRecreated)
		{
			if (entity != null)
			{
				if (entity is Cell cel)
				{
					Backup();
					ContainerNode node = GetNode(entity.ID);
					if (node != null)
					{
						// Guard scan: if any adjacent chain ends at a module route node, or that
						// end's opposite main node is both a module node and a route node, all
						// moves are skipped via EndFlag.
						for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
						{
							List<ContainerNode> Nodes = node.GetNodesToRouteNode(i) as List<ContainerNode>;
							if (Nodes != null && Nodes.Count > 1)
							{
								if (IsModuleRouteNode(Nodes[Nodes.Count - 1]))
									goto EndFlag;

								ContainerNode n = GetMainNode_OtherMainNode(Nodes[Nodes.Count - 1], node);
								if (n != null && IsModuleNodeAndRouteNode(n))
									goto EndFlag;

							}
						}

					}

					// A parts cell with crank set is not refitted end by end; its node is flagged
					// and re-placed through ReplaceOrignPoint_List with a zero vector.
					if ((cel).IsPartsCell() && crank && node != null)
					{
						node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
						Point p = Point.ZVector;
						ReplaceOrignPoint_List(node, SetDrop(node), p, null, true, false, false, 0.0, false, ValleLia.Application.PlanMode);
					}
					else
					{
						// Only non-route cell nodes are refitted; route nodes fall through to
						// EndFlag.
						if (node != null && !node.Movement.IsRoute())
						{
							List<ContainerNode> Nodes;
							List<ContainerNode> otherNode;
							for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
							{
								// The port number from Nodes[0] to Nodes[1] is later used as the
								// cell's chained item index, so the order of Nodes matters here.
								Nodes = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
								if (Nodes != null && Nodes.Count > 1)
								{
									ValleLia.Math.Line line = Nodes[Nodes.Count - 1].Movement.GetLine();
									int n1 = Nodes.Count - 2, n2 = Nodes.Count - 1;
									// Orientation is normalised here: after the optional Swap,
									// line.S is the end facing Nodes and line.E the end facing
									// otherNode. The comparisons further down rely on this.
									if (Nodes[n2].IsParent(Nodes[n1]))
									{
										otherNode = Nodes[Nodes.Count - 1].GetNodesToMainNodeOfBranchSide();
									}
									else
									{
										otherNode = Nodes[Nodes.Count - 1].GetNodesToMainNodeOfParentSide();
										line.Swap();
									}
									ChainedItem s_ci = null, e_ci = null;
									int Code = Nodes[0].GetPortNo(Nodes[1]);
									if (cel.IsPartsCell())
										s_ci = cel.get_ChainedItem((short)Code);
									// With a chained item, S snaps to the parts cell's cross point
									// for that item; otherwise S just shifts by movePoint.
									if (s_ci != null)
									{
										Point s_p = cel.GetPartsCellCrossPoint(s_ci.Point);
										line.S = s_p;
									}
									else
									{
										line.S += movePoint;
									}

									if (otherNode != null && otherNode.Count > 1)
									{
										// Reversed so otherNode[0] is the far entity, and its port
										// toward otherNode[1] selects the far chained item. Design
										// symbol cells at the far end are never snapped.
										otherNode.Reverse();
										Cell oCel = FindEntity(otherNode[0].ID) as Cell;
										if (oCel != null && !oCel.IsDesignSymbol())
										{
											int Code2 = otherNode[0].GetPortNo(otherNode[1]);
											if (oCel.IsPartsCell())
												e_ci = oCel.get_ChainedItem((short)Code2);
											if (e_ci != null)
											{
												Point e_p = oCel.GetPartsCellCrossPoint(e_ci.Point);
												line.E = e_p;
											}
										}
									}

									// Slope as rise over horizontal length. It stays zero for a
									// zero-length line or a vertical last node, which cancels the
									// Z corrections below. Example: S.Z 0, E.Z 100, XY length 1000
									// gives tan 0.1.
									double tan = 0.0;
									if (!line.IsZeroLength() && !Nodes[Nodes.Count - 1].IsVerticalVector())
									{
										double dH = line.E.Z - line.S.Z;
										tan = dH / line.LengthXY();
									}

									// Ends are pulled from the cross points back to the chained
									// item points while staying on the slope. The start is raised
									// and the end lowered by XY distance times tan; e.g. tan 0.1
									// over 150 moves Z by 15.
									ValleLia.Math.Line orgLine = line;
									if (s_ci != null)
									{
										line.S = s_ci.Point;
										line.S.Z += orgLine.S.DistanceXY(s_ci.Point) * tan;
									}
									if (e_ci != null)
									{
										line.E = e_ci.Point;
										line.E.Z -= orgLine.E.DistanceXY(e_ci.Point) * tan;
									}

									// The current edge is compared with the new start: its S when
									// not swapped, its E when swapped. Only a difference beyond
									// IsNear triggers RouteEdgeMove and flags both chain ends.
									// Otherwise the ends are flagged only when routeMustRecreated
									// is set.
									int n1_ = Nodes.Count - 2, n2_ = Nodes.Count - 1;
									if (Nodes[n2_].IsParent(Nodes[n1_]))
									{
										ValleLia.Math.Line line2 = Nodes[Nodes.Count - 1].Movement.GetLine();
										if (line2.S.IsNear(line.S) == false)
										{
											RouteEdgeMove(Nodes, line.S);
											Nodes[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
											Nodes[Nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
										}
										else
										{
											if (routeMustRecreated)
											{
												Nodes[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
												Nodes[Nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
											}
										}
									}
									else
									{
										ValleLia.Math.Line line3 = Nodes[Nodes.Count - 1].Movement.GetLine();
										if (line3.E.IsNear(line.S) == false)
										{
											RouteEdgeMove(Nodes, line.S);
											Nodes[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
											Nodes[Nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

										}
										else
										{
											if (routeMustRecreated)
											{
												Nodes[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
												Nodes[Nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

											}
										}
									}

									// Same check for the far chain, using line.E as the target
									// point.
									if (otherNode != null && otherNode.Count > 1)
									{
										int n1__ = otherNode.Count - 2, n2__ = otherNode.Count - 1;
										if (otherNode[n2__].IsParent(otherNode[n1__]))
										{
											ValleLia.Math.Line line5 = otherNode[otherNode.Count - 1].Movement.GetLine();
											if (line5.S.IsNear(line.E) == false)
											{
												RouteEdgeMove(otherNode, line.E);
												otherNode[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
												otherNode[otherNode.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

											}
											else
											{
												if (routeMustRecreated)
												{
													otherNode[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
													otherNode[otherNode.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

												}
											}
										}
										else
										{
											ValleLia.Math.Line line5 = otherNode[otherNode.Count - 1].Movement.GetLine();
											if (line5.E.IsNear(line.E) == false)
											{
												RouteEdgeMove(otherNode, line.E);
												otherNode[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
												otherNode[otherNode.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

											}
											else
											{
												if (routeMustRecreated)
												{
													otherNode[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
													otherNode[otherNode.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

												}
											}
										}
									}
								}
							}
						}
					}
					// Reached both after normal processing and from the module guard's early exit.
					EndFlag:
					if (createParts)
					{
						CreateParts(0, null);
						SeparateCreateParts();
					}
				}

			}

		}

		/// <summary>
		/// Moves one end of a pipe's route by movePoint. no 1 uses line.S and branch 0; no 2 uses
		/// line.E and the parent. Any other no, an empty movePoint, a module or a non-pipe entity
		/// changes nothing.
		/// </summary>
		public void CellRouteEdgeMoveContainer(FacilityEntity entity, int no, Point movePoint, [MarshalAs(UnmanagedType.U1)]bool createParts)
		{
			if (entity != null)
			{
				if (no == 1 || no == 2)
				{
					if (movePoint.IsEmpty() == false)
					{
						// These branches do no work beyond keeping this instance reachable.
						if (entity.IsModule)
							GC.KeepAlive(this);
						else
						{
							if (entity is Pipe p)
							{
								Backup();
								ContainerNode node = GetNode(entity.ID);
								// Only route nodes are moved; a pipe whose node is missing or not
								// a route still reaches the createParts step.
								if (node != null && node.Movement.IsRoute())
								{
									List<ContainerNode> Nodes;
									ContainerNode otherNode;
									Point p1 = new Point();
									if (no == 1)
									{
										Nodes = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Branch(0));
										ValleLia.Math.Line line = node.Movement.GetLine();
										p1 = line.S + movePoint;
										otherNode = node.get_Branch(0);
									}
									else
									{
										Nodes = node.GetNodesToMainNodeOfOtherNodeSide(node.Parent);
										ValleLia.Math.Line line1 = node.Movement.GetLine();
										p1 = line1.E + movePoint;
										otherNode = node.Parent;
									}
									// When one end of the pipe is a cell-connect item and the
									// other end is neither cell-connect nor ConnectEnd, the
									// opposite main node must allow both a parts change and a
									// turn. Otherwise Nodes is cleared and the move is abandoned.
									// When both ends are cell-connect, no restriction applies.
									if (p.get_ChainedItem(1) != null && p.get_ChainedItem(1).IsCellConnectType())
									{
										if (p.get_ChainedItem(2) == null || (p.get_ChainedItem(2).IsCellConnectType() == false && p.get_ChainedItem(2).ConnectEnd == false))
										{
											if (otherNode != null)
											{
												otherNode = otherNode.GetMainNode();
												if (otherNode.Movement.CanChangeParts() == false || otherNode.Movement.CanTurn() == false)
													Nodes = null;
											}
											else Nodes = null;
										}


									}
									else if (p.get_ChainedItem(2) != null && p.get_ChainedItem(2).IsCellConnectType())
									{
										if (p.get_ChainedItem(1) == null || (p.get_ChainedItem(1).IsCellConnectType() == false && p.get_ChainedItem(1).ConnectEnd == false))
										{
											if (otherNode != null)
											{
												otherNode = otherNode.GetMainNode();
												if (otherNode.Movement.CanChangeParts() == false || otherNode.Movement.CanTurn() == false)
													Nodes = null;
											}
											else Nodes = null;
										}
									}


									// n1 is the last chain node and n2 the one before it; the port
									// is read from the last toward the previous node. The move
									// proceeds only if that last entity is a free-size pipe cell
									// with a negative port, a pipe parts cell, or the node has ID
									// 0.
									if (Nodes != null && Nodes.Count > 1)
									{
										int n2 = Nodes.Count - 2;
										int n1 = Nodes.Count - 1;
										short Code = (short)Nodes[n1].GetPortNo(Nodes[n2]);
										FacilityEntity fe = FindFacilityEntity(Nodes[Nodes.Count - 1]);

										if ((fe != null && ((fe.IsPipe_FreeSizeCell() && Code < 0) || fe.IsPipe_PartsCell()))
											|| Nodes[Nodes.Count - 1].ID == 0)
										{

											node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
											node.Movement.EdgeMove((short)no, p1);
											Nodes[Nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
										}
									}
								}
								// Parts are rebuilt for every pipe reaching here, whether or not
								// an edge actually moved.
								if (createParts)
								{
									CreateParts(0, null);
									SeparateCreateParts();
								}
							}
						}

					}
				}
				else GC.KeepAlive(this);
			}
			else GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets each selected entity to single display for viewID and backs up every entity whose
		/// drawing may depend on it. Returns false with no backup for null or empty input, and true
		/// otherwise.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ChangeSingle(DbEntities entities, uint viewID)
		{
			if (entities != null && entities.Count != 0)
			{
				Backup();
				DbEntities es = new DbEntities();

				bool isReCreateParts = false;
				foreach (ValleLia.Databases.DbEntity db in entities.Values)
				{
					ContainerNode node;
					node = GetNode(db.ID);
					if (node != null)
					{
						FacilityEntity fe = db as FacilityEntity;
						if (fe != null)
						{
							uint Code = viewID;
							bool IsChangeSingle = false;
							// Non-route nodes become candidates unless they cannot move or are
							// sprinklers. A route node with no single IDs is flagged RemakeSingle
							// and triggers CreateParts_Route after the loop. Route nodes still
							// reach SetSingle directly.
							if (node.Movement.IsRoute() == false)
							{
								IsChangeSingle = true;
								if (node.Movement.CanMove() == false)
									IsChangeSingle = false;
								if (fe.IsPipe_Sprinkler())
									IsChangeSingle = false;
							}
							else if (node.SingleIDCount == 0)
							{
								isReCreateParts = true;
								node.FlagOr = ContainerNode.WorkFlag.RemakeSingle;
							}

							bool IsContinue = false;
							if (IsChangeSingle)
							{

								// Collects neighbouring route nodes outside the selection. For a
								// main node these are its own route nodes. Otherwise each chain
								// from its main node that contains this node contributes its last
								// entry.
								List<ContainerNode> Nodes = new List<ContainerNode>();

								ContainerNode mNode = node.GetMainNode();
								if (object.ReferenceEquals(mNode, node))
								{
									for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
									{
										ContainerNode n = node.GetRouteNode(i);
										if (n != null)
										{
											if (entities.Contains(n.ID) == false)
											{
												Nodes.Add(n);
											}
										}
									}
								}
								else
								{
									for (int i = 0; i < mNode.ParentNodeCount + mNode.BranchNodeCount; i++)
									{
										List<ContainerNode> ns = mNode.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(mNode) as List<ContainerNode>;
										if (ns != null && ns.Count > 1)
										{
											if (ns.Contains(node))
											{
												if (entities.Contains(ns[ns.Count - 1].ID) == false)
													Nodes.Add(ns[ns.Count - 1]);
											}
										}

									}
								}



								foreach (ContainerNode n in Nodes)
								{
									FacilityEntity temp = FindFacilityEntity(n.ID);
									if (temp != null)
									{
										// Neighbours already single are ignored. With viewID 0,
										// single means single with no viewport IDs; otherwise it
										// means single in viewID.
										if (viewID == 0)
										{
											if (temp.IsSingle() && temp.ViewportIDCount() <= 0)
												continue;
										}
										else
										{
											if (temp.IsSingle(viewID))
												continue;
										}

										// A neighbour single in the current viewport makes this
										// entity take that viewport's ID. Otherwise the neighbour
										// blocks the change (IsContinue), and a display primitive
										// stops the scan still blocked. The block is lifted only
										// if a main node at either end of the neighbour is another
										// selected entity; then the neighbour is set single too.
										if (CurrentViewportID != 0 && temp.IsSingle(CurrentViewportID))
											Code = CurrentViewportID;
										else
										{
											IsContinue = true;

											if (temp.IsDisplayPrimitive())
												break;
											// Visits only the first and last connection index: 3
											// connections give step 2, so i = 0 and 2; 2
											// connections give step 1, so 0 and 1; 0 or 1 give
											// step 1.
											int step = System.Math.Max(1, n.ParentNodeCount + n.BranchNodeCount - 1);
											for (int i = 0; i < n.ParentNodeCount + n.BranchNodeCount; i += step)
											{
												ContainerNode n1 = n.get_Node(i).GetMainNode();
												if (n1 != null)
												{
													if (object.ReferenceEquals(node, n1) == false && entities.Contains(n1.ID))
													{
														IsContinue = false;
														temp.SetSingle(Code);
													}
												}
											}
										}

									}
								}
								// IsContinue holds the result of the last neighbour that reached
								// the blocking branch; true skips SetSingle and all backups for
								// this entity.
								if (IsContinue)
									continue;
							}
							// Backs up, once each through es, the entities on this node's single
							// IDs and center IDs. For a non-route node it also backs up
							// surrounding notch nodes and the single IDs and continuum nodes of
							// each route neighbour.
							fe.SetSingle(Code);
							for (int i = 0; i < node.SingleIDCount; i++)
							{
								if (node.get_SingleID(i) != 0 && es.Contains(node.get_SingleID(i)) == false)
								{
									FacilityEntity s_fe = FindFacilityEntity(node.get_SingleID(i));
									if (s_fe != null)
									{
										s_fe.Backup();
										es.Add(s_fe);
									}
								}
							}
							for (int i = 0; i < node.CenterIDCount; i++)
							{
								if (node[i] != 0 && es.Contains(node[i]) == false)
								{
									FacilityEntity s_fe = FindFacilityEntity(node[i]);
									if (s_fe != null)
									{
										s_fe.Backup();
										es.Add(s_fe);
									}
								}
							}
							if (node.Movement.IsRoute() == false)
							{
								List<ContainerNode> ns = node.GetAroundNotchNodes() as List<ContainerNode>;
								if (ns != null && ns.Count > 0)
								{
									for (int i = 0; i < ns.Count; i++)
									{
										if (ns[i].ID != 0 && es.Contains(ns[i].ID) == false)
										{
											FacilityEntity s_fe = FindFacilityEntity(ns[i].ID);
											if (s_fe != null)
											{
												s_fe.Backup();
												es.Add(s_fe);
											}
										}
									}
								}

								for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
								{
									if (node.GetRouteNode(i) != null)
									{
										if (node.GetRouteNode(i).SingleIDCount > 0)
										{
											for (int j = 0; j < node.GetRouteNode(i).SingleIDCount; j++)
											{
												if (node.GetRouteNode(i).get_SingleID(j) != 0 && es.Contains(node.GetRouteNode(i).get_SingleID(j)) == false)
												{
													FacilityEntity s_fe = FindFacilityEntity(node.GetRouteNode(i).get_SingleID(j));
													if (s_fe != null)
													{
														s_fe.Backup();
														es.Add(s_fe);
													}
												}
											}
										}
										List<ContainerNode> cs = GetContinuumNode(node.GetRouteNode(i));
										if (cs != null && cs.Count > 0)
										{
											for (int j = 0; j < cs.Count; j++)
											{
												if (cs[j].ID != 0 && es.Contains(cs[j].ID) == false)
												{
													FacilityEntity s_fe = FindFacilityEntity(cs[j].ID);
													if (s_fe != null)
													{
														s_fe.Backup();
														es.Add(s_fe);
													}
												}
											}
										}
									}
								}
							}
							// Exact type comparison, so subclasses of Chamber or Duct are not
							// matched. For a chamber, the connected diffuser is backed up. For the
							// four diffuser kinds listed, the single entities on the chamber
							// node's route neighbours are also backed up.
							if (fe.GetType() == typeof(Chamber))
							{
								Chamber ch = (Chamber)fe;
								Diffuser d = ch.GetConnectedDiffuser() as Diffuser;
								if (d != null)
								{
									d.Backup();
									if (d.IsPan2() || d.IsAnemo2() || d.IsLinear2() || d.IsRegister2())
									{
										ContainerNode node2 = ch.GetContainerNode();
										if (node2 != null)
										{
											for (int i = 0; i < node2.ParentNodeCount + node2.BranchNodeCount; i++)
											{
												if (node2.GetRouteNode(i) != null && node2.GetRouteNode(i).SingleIDCount > 0)
												{
													for (int j = 0; j < node2.GetRouteNode(i).SingleIDCount; j++)
													{
														if (node2.GetRouteNode(i).get_SingleID(j) != 0 && es.Contains(node2.GetRouteNode(i).get_SingleID(j)) == false)
														{
															FacilityEntity s_fe = FindFacilityEntity(node2.GetRouteNode(i).get_SingleID(j));
															if (s_fe != null)
															{
																s_fe.Backup();
																es.Add(s_fe);
															}
														}
													}
												}
											}
										}
									}
								}
							}
							else if (fe.GetType() == typeof(Duct))
							{
								// Connected diffusers of a duct are backed up but not added to es.
								Duct duct = (Duct)fe;
								DbEntities dbs = duct.GetConnectedDiffusers();
								foreach (DbEntity db1 in dbs)
								{
									if (db1 is Diffuser d1)
									{
										d1.Backup();
									}
								}

							}
						}

					}

				}
				// Parts are rebuilt only when some route node was flagged RemakeSingle above.
				if (isReCreateParts)
				{
					bool IsCreateCancel = false;
					CreateParts_Route(0, null, true, true, ref IsCreateCancel, null, null);
				}
				return true;
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Sets selected entities, plus non-route entities reached along their chains, to double
		/// display for viewID through a queue. Returns false for null or empty input without
		/// backing up.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ChangeDouble(DbEntities entities, uint viewID)
		{

			if (entities != null && entities.Count != 0)
			{
				ContainerNode node, node1;
				DbEntities es = new DbEntities();
				DbEntities reverseUpDown = new DbEntities();

				Backup();
				Queue<FacilityEntity> q = new Queue<FacilityEntity>();

				foreach (ValleLia.Databases.DbEntity db in entities.Values)
				{
					node = GetNode(db.ID);
					if (node != null)
					{
						FacilityEntity fe = db as FacilityEntity;
						if (fe != null)
						{
							q.Enqueue(fe);

							// For a route entity, each chain toward a main node loses its first
							// entry and is reversed. IDs of 0 and selected IDs are skipped, route
							// entities are skipped, a sprinkler ends that chain's walk, and
							// everything else is queued.
							if (fe.IsRoute())
							{
								for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
								{
									List<ContainerNode> ns = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Node(i)) as List<ContainerNode>;
									if (ns != null && ns.Count > 1)
									{
										ns.RemoveAt(0);
										ns.Reverse();
										foreach (ContainerNode n in ns)
										{
											if (n.ID != 0 && entities.Contains(n.ID) == false)
											{
												FacilityEntity temp = FindFacilityEntity(n.ID);
												if (temp != null)
												{
													if (temp.IsRoute())
														continue;
													if (temp.IsPipe_Sprinkler())
														break;

													q.Enqueue(temp);
												}
											}
										}
									}
								}
							}
							if (fe.GetType() == typeof(Chamber))
							{
								Chamber ch = (Chamber)fe;
								Diffuser d = ch.GetConnectedDiffuser() as Diffuser;
								if (d != null)
								{
									d.Backup();
									if (d.IsPan2() || d.IsAnemo2() || d.IsLinear2() || d.IsRegister2())
									{
										ContainerNode node2 = ch.GetContainerNode();
										if (node2 != null)
										{
											for (int i = 0; i < node2.ParentNodeCount + node2.BranchNodeCount; i++)
											{
												if (node2.GetRouteNode(i) != null && node2.GetRouteNode(i).SingleIDCount > 0)
												{
													for (int j = 0; j < node2.GetRouteNode(i).SingleIDCount; j++)
													{
														if (node2.GetRouteNode(i).get_SingleID(j) != 0 && es.Contains(node2.GetRouteNode(i).get_SingleID(j)) == false)
														{
															FacilityEntity s_fe = FindFacilityEntity(node2.GetRouteNode(i).get_SingleID(j));
															if (s_fe != null)
															{
																s_fe.Backup();
																es.Add(s_fe);
															}
														}
													}
												}
											}
										}
									}
								}
							}
							else if (fe.GetType() == typeof(Duct))
							{
								Duct duct = (Duct)fe;
								DbEntities dbs = duct.GetConnectedDiffusers();
								foreach (DbEntity db1 in dbs)
								{
									if (db1 is Diffuser d1)
									{
										d1.Backup();
									}
								}

							}
							List<FacilityEntity> ducts = new List<FacilityEntity>();

							// The queue is drained inside each selected entity's iteration, while
							// es and reverseUpDown span the whole call. An entity queued twice
							// gets SetDouble twice, but its neighbours are backed up only once.
							if (q.Count > 0)
							{
								do
								{
									FacilityEntity e = q.Dequeue();
									node = GetNode(e.ID);
									if (node != null)
									{
										e.SetDouble(viewID);
										if (e.IsDuctBox())
											ducts.Add(e);
										// Free joints are gathered for a single container rebuild
										// after every entity has been processed.
										if (e.IsFreeJoint())
											reverseUpDown.Add(e);

										// Same backup set as in ChangeSingle: single IDs, center
										// IDs, and for non-route nodes the notch, route-neighbour
										// single and continuum entities.
										for (int i = 0; i < node.SingleIDCount; i++)
										{
											if (node.get_SingleID(i) != 0 && es.Contains(node.get_SingleID(i)) == false)
											{
												FacilityEntity s_fe = FindFacilityEntity(node.get_SingleID(i));
												if (s_fe != null)
												{
													s_fe.Backup();
													es.Add(s_fe);
												}
											}
										}
										for (int i = 0; i < node.CenterIDCount; i++)
										{
											if (node[i] != 0 && es.Contains(node[i]) == false)
											{
												FacilityEntity s_fe = FindFacilityEntity(node[i]);
												if (s_fe != null)
												{
													s_fe.Backup();
													es.Add(s_fe);
												}
											}
										}
										if (node.Movement.IsRoute() == false)
										{
											List<ContainerNode> ns = node.GetAroundNotchNodes() as List<ContainerNode>;
											if (ns != null && ns.Count > 0)
											{
												for (int i = 0; i < ns.Count; i++)
												{
													if (ns[i].ID != 0 && es.Contains(ns[i].ID) == false)
													{
														FacilityEntity s_fe = FindFacilityEntity(ns[i].ID);
														if (s_fe != null)
														{
															s_fe.Backup();
															es.Add(s_fe);
														}
													}
												}
											}

											for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
											{
												if (node.GetRouteNode(i) != null)
												{
													if (node.GetRouteNode(i).SingleIDCount > 0)
													{
														for (int j = 0; j < node.GetRouteNode(i).SingleIDCount; j++)
														{
															if (node.GetRouteNode(i).get_SingleID(j) != 0 && es.Contains(node.GetRouteNode(i).get_SingleID(j)) == false)
															{
																FacilityEntity s_fe = FindFacilityEntity(node.GetRouteNode(i).get_SingleID(j));
																if (s_fe != null)
																{
																	s_fe.Backup();
																	es.Add(s_fe);
																}
															}
														}
													}
													List<ContainerNode> cs = GetContinuumNode(node.GetRouteNode(i));
													if (cs != null && cs.Count > 0)
													{
														for (int j = 0; j < cs.Count; j++)
														{
															if (cs[j].ID != 0 && es.Contains(cs[j].ID) == false)
															{
																FacilityEntity s_fe = FindFacilityEntity(cs[j].ID);
																if (s_fe != null)
																{
																	s_fe.Backup();
																	es.Add(s_fe);
																}
															}
														}
													}
												}
											}
										}
									}
								} while (q.Count > 0);
							}
						}
					}
				}
				// Only free joints are rebuilt here with RemakeUnconditional; no parts creation
				// follows in this method.
				if (reverseUpDown.Count > 0)
				{
					ReplaceContainer(reverseUpDown, ContainerNode.WorkFlag.RemakeUnconditional);

				}

				return true;
			}


			GC.KeepAlive(this);
			return false;
		}
	}
}
