/*
 * Collects groups of connected container nodes by walking each node's parent and branch links from
 * a starting node. The groups are runs parallel to a transformed direction, runs whose slope stays
 * within a tilt limit, runs sharing one tilt, the neighbour order used for numbering, the nodes
 * out to a damper on both sides, and the path between two nodes through their parent chains. The
 * recursive walks share one result list passed by ref and check it before adding or descending, so
 * it also serves as the visited set. Parent-side searches climb first and then call the
 * branch-side search of the same node, so one call covers both directions.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナノートクラス
    /// </summary>
    public partial class ContainerNode
    {
		#region 並行しているノード検索

		/// <summary>
		/// 並行しているノードを検索する
		/// </summary>
		/// <param name="paperVector">ベクトル</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetNodes_ParallelNodeWithVerticalRouteNode(Point paperVector, Matrix mat4, ref List<ContainerNode> nodes, [MarshalAs(UnmanagedType.U1)] bool addFlag)
        {
			ContainerNode branchNode;
			string defval_MoveVirticalRouteLength;
			double line3length;
			Line line;
			int node_idx;
			List<ContainerNode> nodes2;
			Point dpoint2;
			Point vector2;
			int node2idx;
			ContainerNode connodeA;
			ContainerNode connodeB;
			int cntA;
			int cntB;
			int maxNodes;
			// Caps the summed length of a horizontal straight run that a neighbour may lead into,
			// with 2000 as the default.
			defval_MoveVirticalRouteLength = "StaticSettings.Facility.MoveVirticalRouteLength";
			line3length = Settings.GetDouble(defval_MoveVirticalRouteLength, 2000.0);
			// When IsNodeSide places this node on its caller's parent side, the caller passes
			// false and the node goes to the front; otherwise it goes to the end, so the list is
			// built outward from both ends.
			if (addFlag)
			{
				nodes.Add(this);
			}
			else
			{
				nodes.Insert(0, this);
			}
			vector2 = default(Point);
			node_idx = 0;
			// Index runs over every branch plus one more slot when a parent exists, so get_Node
			// reaches all neighbours.
			while (true)
			{
				int parentCount;
				if (parent != null)
				{
					parentCount = 1;
				}
				else
				{
					parentCount = 0;
				}
				maxNodes = parentCount;
				if (node_idx >= BranchNodeCount + maxNodes)
				{
					break;
				}
				branchNode = get_Node(node_idx);
				// Skipping collected nodes keeps the recursion from returning to the node that
				// called it.
				if (!nodes.Contains(branchNode))
				{
					if (branchNode.movement.IsRoute())
					{
						line = branchNode.movement.GetLine();
						vector2 = line.Vector * mat4;
						// For a reference vector that passes IsNearXY, the neighbour's transformed
						// vector must be fully parallel. Otherwise it passes if it is parallel in
						// XY or itself passes IsNearXY.
						if (paperVector.IsNearXY())
						{
							if (!paperVector.IsParallel(vector2))
							{
								branchNode = null;
							}
						}
						else if (!paperVector.IsParallelXY(vector2) && !vector2.IsNearXY())
						{
							branchNode = null;
						}
						else
						{
							// The untransformed segment is tested here; only IsNearXY segments go
							// on to the straight-run length check.
							dpoint2 = line.Vector;
							if (dpoint2.IsNearXY())
							{
								nodes2 = branchNode.GetStraight();
								if (nodes2.Count > 1)
								{
									// A straight run that ends in a junction at either end drops
									// the neighbour.
									if (!nodes2[nodes2.Count - 1].movement.IsJunction() && !nodes2[0].movement.IsJunction())
									{
										connodeA = nodes2[nodes2.Count - 1];
										int parentCountA;
										if (connodeA.parent != null)
										{
											parentCountA = 1;
										}
										else
										{
											parentCountA = 0;
										}
										cntA = parentCountA;
										// A link count of exactly one (branches plus parent) marks
										// an end with no other connection; both ends must be like
										// that before the length is checked.
										if (connodeA.BranchNodeCount + cntA == 1)
										{
											connodeB = nodes2[0];
											int parentCountB;
											if (connodeB.parent != null)
											{
												parentCountB = 1;
											}
											else
											{
												parentCountB = 0;
											}
											cntB = parentCountB;
											if (connodeB.BranchNodeCount + cntB == 1 && vector2.IsNearXY())
											{
												// Sums the segment lengths from index 1 and stops at
												// the first overflow. With a limit of 2000 and
												// segments of 800, 900 and 500, the totals are 800,
												// 1700 and 2200, so the neighbour is dropped at the
												// third.
												double totalLength = 0.0;
												node2idx = 1;
												if (1 < nodes2.Count)
												{
													while (branchNode != null)
													{
														Line line3 = nodes2[node2idx].movement.GetLine();
														totalLength = line3.Length() + totalLength;
														if (totalLength > line3length)
														{
															branchNode = null;
														}
														node2idx++;
														if (node2idx >= nodes2.Count)
														{
															break;
														}
													}
												}
											}
										}
									}
									else
									{
										branchNode = null;
									}
								}
							}
						}
					}
					if (branchNode != null)
					{
						// Non-route nodes stay only if they can move, route nodes only if
						// straight, and separate nodes are dropped.
						if (!branchNode.movement.IsRoute() && !branchNode.movement.CanMove() || branchNode.movement.IsRoute() && !branchNode.movement.IsStraight())
						{
							branchNode = null;
						}
						else if (branchNode.IsSeparate())
                        {
							branchNode = null;
                        }
						if (branchNode != null)
						{
							if (IsNodeSide(branchNode, parent))
							{
								branchNode.GetNodes_ParallelNodeWithVerticalRouteNode(paperVector, mat4, ref nodes, addFlag: false);
							}
							else
							{
								branchNode.GetNodes_ParallelNodeWithVerticalRouteNode(paperVector, mat4, ref nodes, addFlag: true);
							}
						}
					}
				}
				node_idx++;
			}
			// Keeps this node reachable until the walk has finished.
			GC.KeepAlive(this);
			// Always true; the result is carried in nodes.
			return true;
		}

		/// <summary>
		/// 並行しているノードを検索する
		/// </summary>
		public List<ContainerNode> GetNodes_ParallelNodeWithVerticalRouteNode(Matrix mat4)
		{
			// Non-straight or non-route nodes return a list holding only themselves.
			List<ContainerNode> nodes = null;
            nodes = new List<ContainerNode>();
            if (movement.IsStraight() && movement.IsRoute())
            {
                Line line = movement.GetLine();
				Point vector1 = line.Vector * mat4;
                this.GetNodes_ParallelNodeWithVerticalRouteNode(vector1, mat4, ref nodes, true);
				// For an IsNearXY direction, a second pass starts a fresh parallel search from
				// each collected non-route node. It follows every uncollected neighbour that has a
				// route node, using that route's own direction.
				if (vector1.IsNearXY())
				{
					// The non-route nodes are copied out first because the inner searches grow
					// nodes, and enumerating a List while it changes throws.
					List<ContainerNode> nodes2 = new List<ContainerNode>();
					foreach (var item in nodes)
					{
						if (!item.movement.IsRoute())
						{
							nodes2.Add(item);
						}
					}
					foreach (var item2 in nodes2)
					{
						for (var j = 0; j < item2.BranchNodeCount + (item2.parent != null ? 1 : 0); ++j)
						{
							if (!nodes.Contains(item2.get_Node(j)))
							{
								ContainerNode node = item2.GetRouteNode(j);
								if (node != null)
								{
									Point vector2 = node.movement.Vector * mat4;
									item2.get_Node(j).GetNodes_ParallelNodeWithVerticalRouteNode(vector2, mat4, ref nodes, true);
								}
							}
						}
					}
				}
            }
            else
            {
                nodes.Add(this);
            }


            return nodes;
		}
		#endregion

		#region 同じ高さのノード検索

		/// <summary>
		/// 傾斜による同じ高さのノードを検索
		/// </summary>
		private void GetNodes_SameHeightOfBranchSide(double maxTilt, ref List<ContainerNode> nodes)
		{
			// Descends through the branches. Separate nodes are added without descending,
			// non-route nodes are followed unless they are junctions, and route nodes are followed
			// only when neither end vector is near the Z vector and the tilt is within the limit.
			Point vector3;
			Point vector4;
			Point vector5;
			Point vector6;
			Point vector1;
			Point vector2;
			int branch;
			ContainerNode branchNode;
			ContainerNode connode;
			ContainerNode connode2;
			branch = 0;
			if (0 < BranchNodeCount)
			{
				do
				{
					branchNode = get_Branch(branch);
					if (!nodes.Contains(branchNode))
					{
						if (branchNode.IsSeparate())
						{
							nodes.Add(branchNode);
						}
						else
						{
							if (!branchNode.movement.IsRoute())
							{
								if (!branchNode.movement.IsJunction())
								{
									nodes.Add(branchNode);
									branchNode.GetNodes_SameHeightOfBranchSide(maxTilt, ref nodes);
								}
							}
							else
							{
								vector3 = Point.ZVector;
								Point lower = branchNode.movement.LowerVector;
								if (!lower.IsNear(vector3))
								{
									vector4 = Point.ZVector;
									Point upper = branchNode.movement.UpperVector;
									if (!upper.IsNear(vector4))
									{
										vector1 = branchNode.movement.Vector;
										// The 0.001 allowance accepts values just over the limit;
										// with maxTilt 2.0, a tilt of 2.0005 passes.
										if (vector1.Tilt() <= maxTilt + 0.001)
										{
											nodes.Add(branchNode);
											branchNode.GetNodes_SameHeightOfBranchSide(maxTilt, ref nodes);
										}
									}
								}
							}
						}
					}
					branch++;
				}
				while (branch < BranchNodeCount);
			}
            // The parent is then judged by the same rules, and the walk continues upward through
            // the parent-side search, which itself returns to the branch side.
            connode = this.parent;
			if(connode != null)
            {
				connode2 = connode;
                if (!nodes.Contains(connode2))
                {
					connode2 = parent;
					if (connode2.IsSeparate())
					{
						nodes.Add(connode2);
					}
					else if (!connode2.movement.IsRoute())
					{
						if (!connode2.movement.IsJunction())
						{
							nodes.Add(connode2);
							connode2.GetNodes_SameHeightOParentSide(maxTilt, ref nodes);
						}
					}
					else
					{
						vector5 = Point.ZVector;
						Point upper = connode2.movement.UpperVector;
						if (!upper.IsNear(vector5))
						{
							vector6 = Point.ZVector;
							Point lower = connode2.movement.LowerVector;
							if (!lower.IsNear(vector6))
							{
								vector2 = connode2.movement.Vector;
								if (vector2.Tilt() <= maxTilt + 0.001)
								{
									nodes.Add(connode2);
									connode2.GetNodes_SameHeightOParentSide(maxTilt, ref nodes);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 傾斜による同じ高さのノードを検索
		/// </summary>
		private void GetNodes_SameHeightOParentSide(double maxTilt, ref List<ContainerNode> nodes)
		{
			// Climbs to the parent under the same rules as the branch side, then always searches
			// this node's branches as well. The shared list stops the two searches from revisiting
			// each other.
			Point vector3;
			Point vector4;
			Point vector2;
			ContainerNode connode;
			ContainerNode connode2;
			connode = parent;
			if (connode != null)
			{
				connode2 = connode;
				if (!nodes.Contains(connode2))
				{
					connode2 = parent;
					if (connode2.IsSeparate())
                    {
						nodes.Add(connode2);
                    }
					else if (!connode2.movement.IsRoute())
					{
						if (!connode2.movement.IsJunction())
						{
							nodes.Add(connode2);
							connode2.GetNodes_SameHeightOParentSide(maxTilt, ref nodes);
						}
					}
					else
					{
						vector3 = Point.ZVector;
						Point upper = connode2.movement.UpperVector;
						if (!upper.IsNear(vector3))
						{
							vector4 = Point.ZVector;
							Point lower = connode2.movement.LowerVector;
							if (!lower.IsNear(vector4))
							{
								vector2 = connode2.movement.Vector;
								if (vector2.Tilt() <= maxTilt + 0.001)
								{
									nodes.Add(connode2);
									connode2.GetNodes_SameHeightOParentSide(maxTilt, ref nodes);
								}
							}
						}
					}
				}
			}
			GetNodes_SameHeightOfBranchSide(maxTilt, ref nodes);
		}
		/// <summary>
		/// 傾斜による同じ高さのノードを検索
		/// </summary>
		public List<ContainerNode> GetNodes_SameHeight()
		{
			double value;
			string name;
			name = "StaticSettings.Facility.TiltMax";
			// Values below 0.001, including zero and negatives, fall back to 2.0.
			value = Settings.GetDouble(name, 2.0);
			if (value < 0.001)
			{
				value = 2.0;
			}
			GC.KeepAlive(this);
			return GetNodes_SameHeight(value);
		}

		/// <summary>
		/// 傾斜による同じ高さのノードを検索
		/// </summary>
		public List<ContainerNode> GetNodes_SameHeight(double maxTilt)
		{
			Point vector1;
			Point vector2;
			List<ContainerNode> nodes = null;
			nodes = new List<ContainerNode>();
			// The start node is always first in the result.
			nodes.Add(this);
			if (movement.IsRoute())
			{
				bool notVertical = false;
				vector1 = Point.ZVector;
				Point lower = movement.LowerVector;
				if (!lower.IsNear( vector1))
				{
					vector2 = Point.ZVector;
					Point upper = movement.UpperVector;
					if (!upper.IsNear(vector2))
					{
						notVertical = true;
					}
				}
				// A route node whose lower or upper end vector is near the Z vector yields only
				// itself.
				if (!notVertical)
				{
					GC.KeepAlive(this);
					return nodes;
				}
			}
			GetNodes_SameHeightOParentSide(maxTilt, ref nodes);
			return nodes;
		} 
		#endregion

		#region 同じ傾斜のノード検索

		/// <summary>
		/// Works like the height search, but junctions are followed too and there is no end-vector
		/// check. A route node joins only when its tilt equals the reference tilt within
		/// Calc.IsNearZero.
		/// </summary>
		private void GetNodes_SameTiltOfBranchSide(Point vector, ref List<ContainerNode> nodes)
		{
			double tilt2;
			double tilt1;
			int branch;
			ContainerNode connode;
			branch = 0;
			if (0 < BranchNodeCount)
			{
				do
				{
					connode = get_Branch(branch);
					if (!nodes.Contains(connode))
					{
						if (connode.IsSeparate())
						{
							nodes.Add(connode);
						}
						else
						{
							if (!connode.movement.IsRoute())
							{
								nodes.Add(connode);
								connode.GetNodes_SameTiltOfBranchSide(vector, ref nodes);
							}
							else
							{
								Point d1 = connode.movement.Vector;
								tilt2 = d1.Tilt();
								tilt1 = vector.Tilt();
								if (Calc.IsNearZero(tilt2 - tilt1))
								{
									nodes.Add(connode);
									connode.GetNodes_SameTiltOfBranchSide(vector, ref nodes);
								}
							}
						}
					}
					branch++;
				}
				while (branch < BranchNodeCount);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Climbs through the parent by the same tilt rule, then searches this node's branches.
		/// </summary>
		private void GetNodes_SameTiltOfParentSide(Point vector, ref List<ContainerNode> nodes)
		{
			double tilt2;
			double tilt1;
			ContainerNode connode;
			ContainerNode connode2;
			connode = parent;
			if (connode != null)
			{
				connode2 = connode;
				if (!nodes.Contains(connode2))
				{
					connode2 = parent;
					if (connode2.IsSeparate())
					{
						nodes.Add(connode2);
					}
					else if (!connode2.movement.IsRoute())
					{
						nodes.Add(connode2);
						connode2.GetNodes_SameTiltOfParentSide(vector, ref nodes);
					}
					else
					{
						Point d1 = connode2.movement.Vector;
						tilt2 = d1.Tilt();
						tilt1 = vector.Tilt();
						if (Calc.IsNearZero(tilt2 - tilt1))
						{
							nodes.Add(connode2);
							connode2.GetNodes_SameTiltOfParentSide(vector, ref nodes);
						}
					}
				}
			}
			GetNodes_SameTiltOfBranchSide(vector, ref nodes);
		}

		/// <summary>
		/// 傾斜が同じノードを検索する
		/// </summary>
		public List<ContainerNode> GetNodes_SameTilt()
		{
			Point vector1;
			List<ContainerNode> nodes = null;
			nodes = new List<ContainerNode>();
			nodes.Add(this);
			// A non-route start returns only itself; otherwise its own direction becomes the
			// reference tilt.
			if (!movement.IsRoute())
			{
				GC.KeepAlive(this);
				return nodes;
			}
			vector1 = movement.Vector;
			GetNodes_SameTiltOfParentSide(vector1, ref nodes);
			GC.KeepAlive(this);
			return nodes;
		} 
		#endregion

		#region 付番ノードの取得

		/// <summary>
		/// 他ノード側（指定に遡るようにノードを通常の付番順に並べる
		/// </summary>
		public ContainerNode GetNumberingNodeOfOtherNodeSide(ContainerNode beforenode, List<ContainerNode> branches)
		{
			// Returns the neighbour that continues the run coming from beforenode through this
			// node and appends the remaining neighbours to branches. Each fallback below runs only
			// while no target has been found.
			int i;
			Point vector1;
			int j;
			int maxi;
			double tempLen;
			int targetIdx;
			double target1Max;
			List<ContainerNode> nodes;
			List<ContainerNode> sortedNodes;
			ContainerNode target1;
			List<double> distances;
			Line line1;
			List<ContainerNode> tdnodes;
			int cnt;
			int cnt2;
			int cnt3;
			Point vector2;
			Point vector3;
			List<ContainerNode> backNodes = null;
			// A missing predecessor returns null and leaves branches untouched.
			if (beforenode == null)
			{
				return null;
			}
			target1 = null;

			if (movement.IsRoute())
			{
				target1 = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
			}
			else
			{
				int parentCount;
				if (parent != null)
				{
					parentCount = 1;
				}
				else
				{
					parentCount = 0;
				}
				cnt = parentCount;
				// A fitting with exactly two links is handled the same as a route; a fitting with
				// one link returns null with branches unchanged.
				if (BranchNodeCount + cnt == 2)
				{
					target1 = GetNodeToBranchingNodeOfOtherNodeSide(beforenode);
				}
				else
				{
					int parentCount2;
					if (parent != null)
					{
						parentCount2 = 1;
					}
					else
					{
						parentCount2 = 0;
					}
					cnt2 = parentCount2;
					if (BranchNodeCount + cnt2 == 1)
					{
						return null;
					}
				}
			}
			// First fallback: the parent, then the branches in order, are checked for a direction
			// parallel to the one toward beforenode.
			vector1 = GetVectorOfRouteNodeSide(beforenode);
			ContainerNode containerNode = parent;
			if (containerNode != null && target1 == null && !ReferenceEquals(containerNode, beforenode))
			{
				Point item = GetVectorOfRouteNodeSide(parent);
				if (vector1.IsParallel(item))
				{
					target1 = parent;
				}
			}
			i = 0;
			if (0 < BranchNodeCount)
			{
				while (target1 == null)
				{
					if (!ReferenceEquals(get_Branch(i), beforenode))
					{
						Point item2 = GetVectorOfRouteNodeSide(get_Branch(i));
						if (vector1.IsParallel(item2))
						{
							target1 = get_Branch(i);
						}
					}
					i++;
					if (i >= BranchNodeCount)
					{
						break;
					}
				}
			}
			// Second fallback picks the branch with the greatest summed route length. For lengths
			// 300, 1200 and 800, the best becomes 300, then 1200, and 800 does not beat it, so
			// index 1 wins.
			target1Max = -1.0;
			targetIdx = -1;
			
			j = 0;
			if (0 < BranchNodeCount)
			{
				while (target1 == null)
				{
					if (!ReferenceEquals(get_Branch(j), beforenode))
					{
						tempLen = 0.0;
						nodes = new List<ContainerNode>();
						get_Branch(j).GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(this, false, ref nodes);
						tdnodes = nodes;
						if (nodes != null)
						{
							maxi = 0;
							if (0 < tdnodes.Count) 
							{ 
								while (true) 
								{
									if (tdnodes[maxi].IsRoute())
									{
										Line line2 = tdnodes[maxi].movement.GetLine();
										tempLen = line2.Length() + tempLen;
									}
									maxi++;
									if (maxi >= tdnodes.Count)
									{
										break;
									}
								}
							}
						}
						if (target1Max == 0.0 || target1Max < tempLen)
						{
							target1Max = tempLen;
							targetIdx = j;
						}
					}
					j++;
					if (j >= BranchNodeCount)
					{
						break;
					}
				}
				if (targetIdx != -1)
				{
					target1 = get_Branch(targetIdx);
				}
			}
			// Last fallback is the first branch that is not beforenode.
			for (int i2 = 0; target1 == null && i2 < BranchNodeCount; i2++)
			{
				if (!ReferenceEquals(get_Branch(i2), beforenode))
				{
					target1 = get_Branch(i2);
				}
			}
			// Every remaining non-null neighbour other than beforenode and the target is kept for
			// branches.
			backNodes = new List<ContainerNode>();
			cnt3 = parent != null ? 1 : 0;
			for (int i3 = 0; i3 < BranchNodeCount + cnt3; i3++)
			{
				if (get_Node(i3) != null && !ReferenceEquals(get_Node(i3), beforenode) && !ReferenceEquals(get_Node(i3), target1))
				{
					backNodes.Add(get_Node(i3));
				}
			}
			sortedNodes = new List<ContainerNode>();
			distances = new List<double>();
			// With two or more remaining neighbours on a route or junction, they are
			// insertion-sorted by descending projection onto the direction toward beforenode.
			// Routes are projected by their line's start point and other nodes by their origin
			// point. Projections 5, 12 and 3 come out as 12, 5, 3, and ties keep arrival order.
			if (backNodes.Count > 1 && (movement.IsRoute() || IsJunction()))
			{
				vector3 = default(Point);
				vector3 = GetVectorOfRouteNodeSide(beforenode);
				
				foreach (ContainerNode backNode in backNodes)
				{
					if (backNode.IsRoute())
					{
						line1 = backNode.movement.GetLine();
						tempLen = line1.S.ComponentsOfVector(vector3);
					}
					else
					{
						vector2 = backNode.movement.OrignPoint;
						tempLen = vector2.ComponentsOfVector(vector3);
					}
					for (i = 0; i < distances.Count; i++)
					{
						if (tempLen > distances[i])
						{
							distances.Insert(i, tempLen);
							sortedNodes.Insert(i, backNode);
							break;
						}
					}
					// A value below every existing entry was not inserted, so it is appended at
					// the end.
					if (i < distances.Count)
					{
						continue;
					}
					distances.Add(tempLen);
					sortedNodes.Add(backNode);
				}
				foreach (ContainerNode sortedNode in sortedNodes)
				{
					branches.Add(sortedNode);
				}
			}
			else
			{
				foreach (ContainerNode backNode in backNodes)
				{
					branches.Add(backNode);
				}
			}
			GC.KeepAlive(this);
			return target1;
		}

		#endregion

		#region 火災ノードの取得

		/// <summary>
		/// 防火区画ノード
		/// </summary>
		public List<ContainerNode> GetFireCompartmentNodes(Databases.Database database)
		{
			// Builds an ordered list: branch-0 side nodes reversed, then this node, then parent
			// side nodes. Element 0 of each side list is skipped. Each side stops after a
			// non-route node with a nonzero id that is neither L nor S shaped, or whose database
			// entity is a Damper; that stopping node is still included.
			int i;
			int j;
			List<ContainerNode> parentNodes;
			List<ContainerNode> branchNodes;
			List<ContainerNode> branchNodes2;
			ContainerNode connode;
			uint fireDamperCode;
			object acadobj;
			ContainerNode connode2;
			uint fireDamperCode2;
			object acadobj2;
			List<ContainerNode> parentNodes2 = null;
			parentNodes = null;
			branchNodes = new List<ContainerNode>();
			// A node with no branch 0 is not handled here; get_Branch(0) is called
			// unconditionally.
			connode = get_Branch(0);
			parentNodes2 = new List<ContainerNode>();
			GetNodes_BentnessNodeOfOtherNodeSide(connode, ref parentNodes2);
			parentNodes = parentNodes2;
			if (parentNodes2 != null && parentNodes.Count > 0)
			{
				j = 1;
				if (1 < parentNodes.Count)
				{
					do
					{
						branchNodes.Add(parentNodes[j]);
						if (!parentNodes[j].IsRoute() && parentNodes[j].id != 0)
						{
							if (!parentNodes[j].IsShapeL() && !parentNodes[j].IsShapeS())
							{
								break;
							}
							fireDamperCode = parentNodes[j].id;
							acadobj = database.FindEntity(fireDamperCode);
							if (acadobj is Damper)
							{
								break;
							}
						}
						j++;
					}
					while (j < parentNodes.Count);
				}
			}
			// Reversing makes the branch side read toward this node before this node is appended.
			branchNodes.Reverse();
			branchNodes.Add(this);
			connode2 = parent;
			List<ContainerNode> nodes2 = new List<ContainerNode>();
			GetNodes_BentnessNodeOfOtherNodeSide(connode2, ref nodes2);
			branchNodes2 = nodes2;
			if (nodes2 != null && branchNodes2.Count > 0)
			{
				i = 1;
				if (1 < branchNodes2.Count)
				{
					do
					{
						branchNodes.Add(branchNodes2[i]);
						if (!branchNodes2[i].IsRoute() && branchNodes2[i].id != 0)
						{
							if (!branchNodes2[i].IsShapeL() && !branchNodes2[i].IsShapeS())
							{
								break;
							}
							fireDamperCode2 = branchNodes2[i].id;
							acadobj2 = database.FindEntity(fireDamperCode2);
							if (acadobj2 is Damper)
							{
								break;
							}

						}
						i++;
					}
					while (i < branchNodes2.Count);
				}
			}
			GC.KeepAlive(this);
			return branchNodes;
		}
		#endregion

        #region 仕様外の複数ノードを同行範囲から取得

		/// <summary>
		/// Builds the parent chains of both nodes up to the root, stopping early on a repeated
		/// node, then walks both from the root end until their ids differ. It joins nodeA's chain
		/// up to the shared ancestor with nodeB's chain below it. For chains [A,P,R] and [B,P,R],
		/// the shared P is found at offset 2, giving [A,P] plus [B], so the result is [A,P,B]. If
		/// nodeA's chain has fewer than two nodes, the result stays empty.
		/// </summary>
		private void GetBetweenNodes_OfParentSide(ContainerNode nodeA, ContainerNode nodeB, ref List<ContainerNode> nodes)
        {
			// The caller's list is replaced, not extended.
			nodes = new List<ContainerNode>();
            List<ContainerNode> _list = new List<ContainerNode>();
            List<ContainerNode> _list2 = new List<ContainerNode>();
			
            ContainerNode containerNode = nodeA;
            if (nodeA != null)
            {
                while (!_list.Contains(containerNode))
                {
                    _list.Add(containerNode);
                    containerNode = containerNode.parent;
                    if (containerNode == null)
                    {
						break;
                    }
                }
            }
            ContainerNode containerNode2 = nodeB;
            if (nodeB != null)
            {
                while (!_list2.Contains(containerNode2))
                {
                    _list2.Add(containerNode2);
                    containerNode2 = containerNode2.parent;
                    if (containerNode2 == null)
                    {
						break;
                    }
                }
            }
            int offsetFromEnd = 1;
            if (_list.Count - 2 >= 0)
            {
                bool found = false;
                while (true)
                {
                    if (_list2.Count - offsetFromEnd - 1 >= 0 && _list.Count - offsetFromEnd - 1 < _list.Count && _list2.Count - offsetFromEnd - 1 < _list2.Count)
                    {
						if (_list.Count - 1 != offsetFromEnd && _list2.Count - 1 != offsetFromEnd && _list.Count - offsetFromEnd - 1 >= 0 && _list2.Count - offsetFromEnd - 1 >= 0)
						{
							if (_list[_list.Count - offsetFromEnd - 1].id != _list2[_list2.Count - offsetFromEnd - 1].id)
							{
								found = true;
								break;
							}
						}
						else
						{
							found = true;
							break;
						}
                        offsetFromEnd++;
                        if (_list.Count - offsetFromEnd - 1 < 0)
                        {
                            break;
                        }
                        continue;
                    }
                    break;
                }
                if (found)
                {
                    if (_list[_list.Count - offsetFromEnd - 1].id != _list2[_list2.Count - offsetFromEnd - 1].id)
                    {
                        int firstCount = _list.Count + 1 - offsetFromEnd;
                        nodes.AddRange(_list.GetRange(0, firstCount));
                    }
                    else
                    {
                        int firstCount = _list.Count - offsetFromEnd;
                        nodes.AddRange(_list.GetRange(0, firstCount));
                    }
                    if (_list2.Count > 0)
                    {
                        int secondCount = _list2.Count - offsetFromEnd;
                        if (_list[_list.Count - offsetFromEnd - 1].id == _list2[_list2.Count - offsetFromEnd - 1].id)
                        {
                            secondCount--;
                        }
                        nodes.AddRange(_list2.GetRange(0, secondCount));
                    }
                }
            }
			
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Looks up the other node with Find and returns the path between this node and it through
        /// their parent chains.
        /// </summary>
        public List<ContainerNode> GetBetweenNodes_OfParentSide(uint id)
        {
            List<ContainerNode> nodes = null;
            GetBetweenNodes_OfParentSide(this, Find(id), ref nodes);
            return nodes;
        }

        #endregion
    }
}
