/*
 * Route-connection helpers for the container's node graph. The connect methods move joint nodes,
 * flag them RemakeUnconditional and trim them, then create and link the nodes between them; they
 * lean on the pure geometry helpers to work out skew and 45° lines. The finder methods walk
 * straight chains outward from a node, at most two directions, via
 * GetStraightNodeWithBranchingNodeOfOtherNodeSide and pick the node nearest a point. The size,
 * length and rack-path helpers fill in per-group defaults, and RutCnt_UnionNode merges two nodes,
 * rewiring neighbours and the Nodes root.
 */
using ValleLia.Math;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Databases;

using ValleLia.Tools;

using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Joins two joints with a skewed segment. It creates a node from the first joint toward
		/// the second joint's origin and rebuilds parts. It then moves the new segment's ends and
		/// both joints onto the line from RutCnt_GetSkewRouteLine. It returns null if creation
		/// fails, either entity lookup fails, either entity has no chained items, or no skew line
		/// exists.
		/// </summary>
		ContainerNode RutCnt_ConnectElbow
		(
			Plane plane,
			RouteConnectInfo info,
			ContainerNode node1,
			ContainerNode node2,
			ContainerNode nodeJoint1,
			ContainerNode nodeJoint2,
			Point[] points
		)
		{
			ContainerNode roundRouteNode = null;
			Point join2Point = nodeJoint2.Movement.OrignPoint;

			// Make route.
			roundRouteNode = CreateNode(nodeJoint1, join2Point);
			if (roundRouteNode is null)
			{
				return null;
			}

			// Node 0 of the created node is the segment whose movement is later reset to the skew
			// line; it is also the value returned on success.
			ContainerNode zeroNode = roundRouteNode.get_Node(0);
			if (zeroNode is null)
			{
				return null;
			}

			ConnectContainerToNode(roundRouteNode, nodeJoint2.Movement.OrignPoint, nodeJoint2, nodeJoint2.Movement.OrignPoint);

			// Change connection.
			if (zeroNode.IsBranchOrParent(roundRouteNode))
			{
				nodeJoint2 = roundRouteNode;
			}

			// Set size.
			string setting = "StaticSettings.Facility.AutomaticDivisionDuct";
			Boolean automaticDivisionDuct = DrawingSettings.GetBoolean(setting, true);
			DrawingSettings.set_Boolean(setting, false);
			CreateParts(0u, null, false);
			DrawingSettings.set_Boolean(setting, automaticDivisionDuct);

			FacilityEntity f1 = FindEntity(node1.ID) as FacilityEntity;
			FacilityEntity f2 = FindEntity(node2.ID) as FacilityEntity;
			if (!(f1 is null) && !(f2 is null))
			{
				Point middle = (nodeJoint1.Movement.OrignPoint + nodeJoint2.Movement.OrignPoint) * 0.5;

				ChainedItem smallSize = null;
				// Chained items are indexed from 1. The loop keeps the item whose point is closest
				// to the joints' midpoint, and the strict comparison lets the earliest item win
				// ties.
				for (int i = 1; i <= f1.ChainedItems.Count; i++)
				{
					if (i == 1)
					{
						smallSize = f1.get_ChainedItem(1);
					}
					else if (middle.Distance(smallSize.Point) > middle.Distance(f1.get_ChainedItem((short)i).Point))
					{
						smallSize = f1.get_ChainedItem((short)i);
					}
				}

				ChainedItem smallSize2 = null;
				for (int i = 1; i <= f2.ChainedItems.Count; i++)
				{
					if (i == 1)
					{
						smallSize2 = f2.get_ChainedItem(1);
					}
					else if (middle.Distance(smallSize2.Point) > middle.Distance(f2.get_ChainedItem((short)i).Point))
					{
						smallSize2 = f2.get_ChainedItem((short)i);
					}
				}

				if (!(smallSize is null) && !(smallSize2 is null))
				{
					Line line = new Line();
					// The skew line follows the unit direction from node1's origin to the first
					// joint. Its offset is scaled by Value2 of the nearest item's size on the
					// first entity.
					Point vector = (nodeJoint1.Movement.OrignPoint - node1.Movement.OrignPoint).UnitVector();

					if (RutCnt_GetSkewRouteLine(smallSize.Point, smallSize2.Point, vector, smallSize.Size.Value2, ref line))
					{
						// The segment's start and end are given in the order matching how it hangs
						// off the second joint: reversed when that joint is its parent.
						if (zeroNode.Parent == nodeJoint2)
						{
							zeroNode.Movement.Set(line.E, line.S);
						}
						else
						{
							zeroNode.Movement.Set(line.S, line.E);
						}
						nodeJoint1.Movement.Set(line.S);
						nodeJoint2.Movement.Set(line.E);
						zeroNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						nodeJoint1.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						nodeJoint2.Flag = ContainerNode.WorkFlag.RemakeUnconditional;

						// Trimming comes after the RemakeUnconditional flags so both joints are
						// rebuilt at their new positions.
						TrimNode(nodeJoint1);
						TrimNode(nodeJoint2);

						return zeroNode;
					}
					return null;
				}
				return null;
			}
			return null;
		}
		/// <summary>
		/// Shifts both joints by half their distance along the unit direction from the first joint
		/// toward node1; the first joint adds the shift and the second subtracts it. For example,
		/// joints 800 apart each move 400. It then creates an elbow from the second joint to the
		/// first and connects it to the first joint.
		/// </summary>
		ContainerNode RutCnt_Connect45Elbow
		(
			Plane plane,
			RouteConnectInfo info,
			ContainerNode node1,
			ContainerNode node2,
			ContainerNode nodeJoint1,
			ContainerNode nodeJoint2,
			Point[] points
		)
		{
			ContainerNode roundRouteNode = null;
			Point vector;
			Point move;
			Point join2Point = nodeJoint2.Movement.OrignPoint;
			Point join1Point = nodeJoint1.Movement.OrignPoint;

			// 2つの接合点の長さの半分の値
			double length = join1Point.Distance(join2Point) * 0.5;

			// node1 と node2の向きを合わせる
			vector = (node1.Movement.OrignPoint - nodeJoint1.Movement.OrignPoint).UnitVector();

			// 2つの接合点の距離の半分
			move = vector * length;
			join1Point.op_AdditionAssignment(move);
			nodeJoint1.Movement.Set(join1Point);

			// node1 と node2の向きを合わせて長さを移動点を合わせる
			move = vector * length;
			join2Point.op_SubtractionAssignment(move);
			nodeJoint2.Movement.Set(join2Point);

			nodeJoint1.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
			nodeJoint2.Flag = ContainerNode.WorkFlag.RemakeUnconditional;

			TrimNode(nodeJoint1);
			TrimNode(nodeJoint2);
			// The rack parts path is set on the second joint before the elbow node is created from
			// it.
			RutCnt_SetBendrackPath(RutCnt_Types.None, info, nodeJoint2);

			// 曲管を作成[Elbow]
			join2Point = nodeJoint1.Movement.OrignPoint;
			roundRouteNode = CreateNode(nodeJoint2, join2Point);

			Point join11Point = nodeJoint1.Movement.OrignPoint;
			Point join12Point = nodeJoint1.Movement.OrignPoint;
			// The node returned by ConnectContainerToNode replaces the created one, so that node
			// gets the path and is returned.
			roundRouteNode = ConnectContainerToNode(nodeJoint1, join12Point, roundRouteNode, join11Point);

			RutCnt_SetBendrackPath(RutCnt_Types.None, info, roundRouteNode);

			return roundRouteNode;
		}
		/// <summary>
		/// Finds where a skewed connection leaves s and reaches e. It solves fa·x² + fb·x − p = 0
		/// for its + root and scales it by r into a distance along vector. It returns false,
		/// leaving line untouched, when no usable root exists.
		/// </summary>
		Boolean RutCnt_GetSkewRouteLine(Point s, Point e, Point vector, double r, ref Line line)
		{
			double fa;
			double p;
			double fb;
			double ratio;
			double fc;
			double ip;
			Point ir;
			Point fpr;
			Point irv;
			Point ipv;
			Point fpv;
			Point fir;
			Point fi;
			Point fp;
			// ip is the absolute length of e − s along vector, and irv is what remains after
			// subtracting vector·ip; fpv is irv's unit direction and p the length of e − s along
			// it.
			ir = e - s;
			ip = System.Math.Abs(ir.ComponentsOfVector(vector));
			fpr = vector * ip;
			irv = (e - s) - fpr;

			fpv = irv.UnitVector();

			ipv = e - s;

			p = System.Math.Abs(ipv.ComponentsOfVector(fpv));

			fa = p - r * 4.0;
			fb = ip * 2.0;
			// fc is the discriminant fb² + 4·fa·p, because subtracting fa·4·(−p) adds that term.
			fc = fb * fb - fa * 4.0 * -p;

			// No line is produced when the discriminant is zero or negative, or when fa is zero,
			// which happens when p equals 4r.
			if (!(fc <= 0.0 || fa == 0.0))
			{
				// Example: r 100, p 1000, ip 500 give fa 600, fb 1000 and fc 3,400,000. √fc ≈
				// 1843.9, so the root is ≈ 0.7033 and ratio ≈ 70.3.
				ratio = (System.Math.Sqrt(fc) - fb) / (fa * 2.0) * r;

				fir = vector * ratio;
				fi = s + fir;

				// Both ends shift by the same ratio: S forward from s along vector and E backward
				// from e.
				line.S = fi;

				fpv = vector * ratio;
				fp = e - fpv;
				line.E = fp;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Walks the straight chains on up to two sides of node and returns a node for point. It
		/// returns at once when point matches a route's end or lies on its line. Otherwise it
		/// returns the main node of the nearest parent or first-branch origin seen on route nodes,
		/// or null.
		/// </summary>
		ContainerNode RutCnt_FindNearNode(ContainerNode node, Point point)
		{
			if (node == null)
			{
				return null;
			}
			ContainerNode foundNode = null;
			ContainerNode[] checkNodes = new ContainerNode[2];

			// Neighbours are gathered with the parent first, then non-null branches, stopping at
			// two. A node with a parent and several branches is searched only toward its parent
			// and first branch.
			int j = 0;
			if (node.Parent != null)
			{
				checkNodes[0] = node.Parent;
				j = 1;
			}
			for (int i = 0; i < node.BranchNodeCount; i++)
			{
				if (node.get_Branch(i) != null)
				{
					checkNodes[j] = node.get_Branch(i);
					j = j + 1;
				}
				if (j == 2)
				{
					break;
				}
			}

			ContainerNode workNode;
			ContainerNode prevNode;

			double r, s;
			double workDistance = 0d;

			foundNode = null;
			// Each side starts with prevNode at node itself, so node is examined before the walk
			// moves outward.
			for (int i = 0; i < 2; i++)
			{
				prevNode = node;
				if (checkNodes[i] != null)
				{
					do
					{
						// Only route nodes are tested here, and the distance candidate further
						// down is also recorded only for them.
						if (prevNode.Movement.IsRoute())
						{
							ContainerNode s1 = prevNode.GetMainNodeOfParentSide();
							ContainerNode e1 = prevNode.GetMainNodeOfBranchSide();

							if (!(s1 is null) && !(e1 is null))
							{
								Line line = prevNode.GetLineByExpandStraightRoutes();
								// For a zero-length expanded line, point must equal the movement
								// line's start. An end node (one connection) is preferred; when
								// both ends are ends, the ID-0 start wins, otherwise the
								// branch-side end.
								if (line.IsZeroLength())
								{
									if (prevNode.Movement.GetLine().S.IsEqual(point))
									{
										Boolean isEnd1 = s1.ParentNodeCount + s1.BranchNodeCount == 1;
										Boolean isEnd2 = e1.ParentNodeCount + e1.BranchNodeCount == 1;

										if (isEnd1)
										{
											if (isEnd2)
											{
												if (s1.ID == 0u)
												{
													return s1;
												}
												return e1;
											}
											return s1;
										}
										return e1;
									}
								}
								else
								{
									Point prevNodeVector = prevNode.Movement.Vector;

									Line prevNodeLine = prevNode.Movement.GetLine();

									Point prevNodeLineVector = prevNodeLine.Vector;

									double alongLine = prevNodeLineVector.ComponentsOfVector(prevNodeVector);

									// When the movement line runs against the movement vector, the
									// parent-side and branch-side main nodes are swapped so s1
									// lies at the lower point.
									if (alongLine < 0.0)
									{
										s1 = prevNode.GetMainNodeOfBranchSide();
										e1 = prevNode.GetMainNodeOfParentSide();
									}

									if (prevNode.Movement.IsOnLowerPoint(point))
									{
										if (!(s1 is null))
										{
											// A point on both the lower and upper point picks the
											// far end's main node if the near end's main node is
											// not a plain end.
											if (prevNode.Movement.IsOnUpperPoint(point) && !(prevNode.get_Branch(0) is null) && !(s1.GetMainNode() is null))
											{
												ContainerNode mainNode = s1.GetMainNode();
												if (mainNode.ParentNodeCount + mainNode.BranchNodeCount != 1)
												{
													return e1.GetMainNode();
												}
											}
											return s1.GetMainNode();
										}
									}
									else if (prevNode.Movement.IsOnUpperPoint(point))
									{
										if (!(prevNode.get_Branch(0) is null))
										{
											return e1.GetMainNode();
										}
									}
									else if (prevNode.Movement.IsOnLine(point))
									{
										return prevNode;
									}
								}
							}

							// Nearest-candidate tracking: the closer of the parent and
							// first-branch origins wins, with branch 0 chosen on a tie. A new
							// candidate replaces the old one only when strictly closer.
							if (!(prevNode.Parent is null) && !(prevNode.get_Branch(0) is null))
							{
								Point parentOrign = prevNode.Parent.Movement.OrignPoint;

								s = point.Distance(parentOrign);

								Point branch0Orign = prevNode.get_Branch(0).Movement.OrignPoint;

								r = point.Distance(branch0Orign);

								if (foundNode is null || workDistance > System.Math.Min(s, r))
								{
									ContainerNode mn;
									if (s < r)
									{
										mn = prevNode.Parent.GetMainNode();
									}
									else
									{
										mn = prevNode.get_Branch(0).GetMainNode();
									}
									foundNode = mn;
									workDistance = System.Math.Min(s, r);
								}
							}
						}

						// The walk ends when no further straight node exists beyond the current
						// pair.
						workNode = checkNodes[i].GetStraightNodeWithBranchingNodeOfOtherNodeSide(prevNode);

						if (workNode is null)
						{
							break;
						}
						prevNode = checkNodes[i];
						checkNodes[i] = workNode;
					}
					while (!(checkNodes[i] is null));
				}
			}
			return foundNode;
		}
		/// <summary>
		/// Like RutCnt_FindNearNode but only end nodes qualify, meaning nodes with at most one
		/// connection. Each side's walk also stops once it reaches crossPoint.
		/// </summary>
		ContainerNode RutCnt_FindNearEndNode(ContainerNode node, Point crossPoint, Point point)
		{
			if (node == null)
			{
				return null;
			}
			ContainerNode foundNode = null;
			ContainerNode[] checkNodes = new ContainerNode[2];

			int j = 0;
			if (node.Parent != null)
			{
				checkNodes[0] = node.Parent;
				j = 1;
			}
			for (int i = 0; i < node.BranchNodeCount; i++)
			{
				if (node.get_Branch(i) != null)
				{
					checkNodes[j] = node.get_Branch(i);
					j = j + 1;
				}
				if (j == 2)
				{
					break;
				}
			}

			double distance;
			double workDistance = 0d;

			ContainerNode workNode;
			ContainerNode prevNode;

			ContainerNode checkNode;
			ContainerNode mainNode;

			foundNode = null;
			for (int i = 0; i < 2; i++)
			{
				prevNode = node;

				// A side is dropped unless its neighbour's main node is an end or a cut-length
				// node.
				checkNode = checkNodes[i]?.GetMainNode();
				if (!(checkNode is null) && checkNode.ParentNodeCount + checkNode.BranchNodeCount != 1)
				{
					if (!IsCutLengthNode(Database, checkNodes[i].GetMainNode()))
					{
						checkNodes[i] = null;
					}
				}
				if (checkNodes[i] != null)
				{
					do
					{
						if (prevNode.Movement.IsRoute())
						{
							Boolean isCrossed = false;
							// The walk stops when any wedge's projection onto the lower line lies
							// at crossPoint. It also stops when the current neighbour's origin
							// lies at crossPoint, or when both point the same way from crossPoint,
							// meaning the crossing has been reached or passed.
							foreach (ContainerNode wNode in GetWedgeList(prevNode))
							{
								Point orign = wNode.Movement.OrignPoint;
								Line line = prevNode.Movement.GetLowerLine();

								Point newPoint = line.Project(orign);

								if (newPoint.IsNear(crossPoint))
								{
									isCrossed = true;
									break;
								}

								Point checkOrign = checkNodes[i].Movement.OrignPoint;

								if (checkOrign.IsNear(crossPoint))
								{
									isCrossed = true;
									break;
								}

								Point checkOrignVector = checkNodes[i].Movement.OrignPoint - crossPoint;

								Point newPointVector = newPoint - crossPoint;

								if (newPointVector.IsSameDirection(checkOrignVector))
								{
									isCrossed = true;
									break;
								}
							}
							if (isCrossed)
							{
								break;
							}

							// A point on a route's lower or upper point returns the adjacent end's
							// main node directly.
							if (prevNode.Movement.IsOnLowerPoint(point))
							{
								if (!(prevNode.Parent is null))
								{
									if (prevNode.Parent.ParentNodeCount + prevNode.Parent.BranchNodeCount <= 1)
									{
										return prevNode.Parent.GetMainNode();
									}
								}
							}
							else if (prevNode.Movement.IsOnUpperPoint(point))
							{
								if (!(prevNode.get_Branch(0) is null))
								{
									if (prevNode.get_Branch(0).ParentNodeCount + prevNode.get_Branch(0).BranchNodeCount <= 1)
									{
										return prevNode.get_Branch(0).GetMainNode();
									}
								}
							}
						}

						// End candidates are recorded for every visited node, route or not. Ties
						// keep the earlier candidate, and on an equal distance the parent beats
						// branch 0.
						if (!(prevNode.Parent is null))
						{
							if (prevNode.Parent.ParentNodeCount + prevNode.Parent.BranchNodeCount <= 1)
							{
								Point parentOrign = prevNode.Parent.Movement.OrignPoint;

								distance = point.Distance(parentOrign);

								if (foundNode is null || workDistance > distance)
								{
									foundNode = prevNode.Parent.GetMainNode();
									workDistance = distance;
								}
							}
						}
						if (!(prevNode.get_Branch(0) is null))
						{
							if (prevNode.get_Branch(0).ParentNodeCount + prevNode.get_Branch(0).BranchNodeCount <= 1)
							{
								Point branchOrign = prevNode.get_Branch(0).Movement.OrignPoint;
								distance = point.Distance(branchOrign);

								if (foundNode is null || workDistance > distance)
								{
									foundNode = prevNode.get_Branch(0).GetMainNode();
									workDistance = distance;
								}
							}
						}

						workNode = checkNodes[i].GetStraightNodeWithBranchingNodeOfOtherNodeSide(prevNode);

						if (workNode is null)
						{
							break;
						}

						// The walk does not pass through a non-route node whose main node joins
						// more than one connection, unless that node is a cut-length node.
						if (!workNode.IsRoute())
						{
							mainNode = workNode.GetMainNode();
							if (mainNode.ParentNodeCount + mainNode.BranchNodeCount != 1)
							{
								if (!IsCutLengthNode(Database, workNode.GetMainNode()))
								{
									break;
								}
							}
						}

						prevNode = checkNodes[i];
						checkNodes[i] = workNode;
					}
					while (!(checkNodes[i] is null));
				}
			}

			return foundNode;
		}
		/// <summary>
		/// Returns prm2's direction, not normalised, with zero-length lines replaced by the route
		/// node's movement vector. It is first flipped to whichever sign gives the larger
		/// Point.Valvavan value with prm1's direction. It is then flipped again by where point lies
		/// relative to prm1's line.
		/// </summary>
		Point RutCnt_GetParallelVector(Point point, RutCntParameter prm1, RutCntParameter prm2)
		{
			Point vector1 = prm1.line.Vector;
			if (prm1.line.IsZeroLength())
			{
				vector1 = prm1.routeNode.Movement.Vector;
			}
			Point vector2 = prm2.line.Vector;
			if (prm2.line.IsZeroLength())
			{
				vector2 = prm2.routeNode.Movement.Vector;
			}
			Point unitVector = vector2 * -1d;
			if (Point.Valvavan(vector1, vector2) < Point.Valvavan(vector1, unitVector))
			{
				vector2.op_MultiplicationAssignment(-1d);
			}

			// For a zero-length line, the vector is flipped if point lies behind line.S along it.
			// Otherwise it is flipped when point is nearer S than E.
			if (prm1.line.IsZeroLength())
			{
				Point tempVector = point - prm1.line.S;
				if (tempVector.ComponentsOfVector(vector2) < 0d)
				{
					vector2.op_MultiplicationAssignment(-1d);
				}
			}
			else if (point.Distance(prm1.line.S) < point.Distance(prm1.line.E))
			{
				vector2.op_MultiplicationAssignment(-1d);
			}

			return vector2;
		}
		/// <summary>
		/// Returns a unit direction leading away from point. A zero-length line uses the route
		/// node's movement vector, flipped when point lies ahead of line.S along it. Otherwise the
		/// direction runs from the nearer end to the farther end, from E on a tie.
		/// </summary>
		Point RutCnt_GetStraightVector(Point point, RutCntParameter prm)
		{
			Point vector;
			Point sPoint;
			Point ePoint;
			if (prm.line.IsZeroLength())
			{
				vector = prm.routeNode.Movement.Vector;
				Point tempVector = point - prm.line.S;
				if (tempVector.ComponentsOfVector(vector) > 0d)
				{
					vector.op_MultiplicationAssignment(-1d);
				}
				return vector.UnitVector();
			}

			sPoint = new Point();
			ePoint = new Point();

			if (point.Distance(prm.line.S) < point.Distance(prm.line.E))
			{
				sPoint = prm.line.S;
				ePoint = prm.line.E;
			}
			else
			{
				sPoint = prm.line.E;
				ePoint = prm.line.S;
			}

			Point unitVector = ePoint - sPoint;
			return unitVector.UnitVector();
		}
		/// <summary>
		/// Setback of an elbow: tan(angle/2) × the size across the bend, with angle in degrees. For
		/// example, 90° with size 400 gives 400, and 45° gives about 165.7. Only chained item 1 of
		/// the entity is read.
		/// </summary>
		double RutCnt_GetElbowDistance(Boolean w, double angle, Plane plane, RutCntParameter prm)
		{
			ChainedItem chainedItem = prm.fEntity.ChainedItems[1];

			double size = chainedItem.Size.Value1;
			if (chainedItem.Size.IsDuctType())
			{
				Point yVector = chainedItem.YVector;
				// For duct sizes, the dimension is picked by comparing how strongly the plane
				// normal relates to the item's normal versus its Y vector, then by w.
				if (System.Math.Abs(Point.Valvavan(plane.Normal, chainedItem.Normal)) < System.Math.Abs(Point.Valvavan(plane.Normal, yVector)))
				{
					size = w ? chainedItem.Size.Value1 : chainedItem.Size.Value2;
				}
				else
				{
					size = w ? chainedItem.Size.Value2 : chainedItem.Size.Value1;
				}
			}
			double distance = System.Math.Tan(Angle.ToRadian(angle * 0.5)) * size;

			return distance;
		}
		/// <summary>
		/// Returns edgeNode itself if it is a route. Otherwise it returns routeNode when edgeNode's
		/// origin is on its line, or else the first route along up to two straight chains from
		/// edgeNode whose line holds that origin. It falls back to routeNode, and returns null if
		/// either argument is null.
		/// </summary>
		ContainerNode RutCnt_FindNearRouteNode(ContainerNode edgeNode, ContainerNode routeNode)
		{
			if (!(routeNode is null) && !(edgeNode is null))
			{
				if (edgeNode.Movement.IsRoute())
				{
					return edgeNode;
				}
				else
				{
					Point point = edgeNode.Movement.OrignPoint;

					if (routeNode.Movement.IsOnLine(point))
					{
						return routeNode;
					}

					int i;

					Line edgeLneOfRutNode = routeNode.Movement.GetLine();
					for (i = 0; i < edgeNode.ParentNodeCount + edgeNode.BranchNodeCount && i < 2; i++)
					{
						ContainerNode prevNode = edgeNode;
						ContainerNode node = edgeNode.get_Node(i);
						if (!(node is null))
						{
							ContainerNode nextNode;

							// The immediate neighbour itself is never tested; only nodes reached
							// from it onward are checked.
							while (!((nextNode = node.GetStraightNodeWithBranchingNodeOfOtherNodeSide(prevNode)) is null))
							{
								if (nextNode.Movement.IsRoute())
								{
									Point orignPoint = edgeNode.Movement.OrignPoint;

									if (nextNode.Movement.IsOnLine(orignPoint))
									{
										return nextNode;
									}
								}
								prevNode = node;
								node = nextNode;
							}
						}
					}

					return routeNode;
				}
			}
			return null;
		}
		/// <summary>
		/// Gives edgeNode's node 0 a work size: a new Size copied from the item Peek returns on
		/// routeNode's work sizes, or GetSize when none exist. Any null input makes it return with
		/// no change.
		/// </summary>
		void RutCnt_CopyWorkSize(ContainerNode routeNode, ContainerNode edgeNode)
		{
			if (edgeNode is null || edgeNode.get_Node(0) is null || routeNode is null)
			{
				return;
			}
			Size size = GetSize(routeNode, null);
			if (!(routeNode.WorkSize is null) && routeNode.WorkSize.Count > 0)
			{
				size = new Size();
				size.Copy(routeNode.WorkSize.Peek());
			}
			edgeNode.get_Node(0).SetWorkSize(size);
		}
		/// <summary>
		/// Same move, flag and trim sequence the connect methods use for joints.
		/// </summary>
		void RutCnt_TrimedgeNode(ContainerNode edgeNode, Point point)
		{
			edgeNode.Movement.Set(point);
			edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
			TrimNode(edgeNode);
		}
		/// <summary>
		/// Only the two duct groups get a length; others get 0. Type HB uses the distance between
		/// the points; otherwise the stored hopper length is used, with
		/// DuctJoint.DefaultHopperLength when it is near zero.
		/// </summary>
		double RutCnt_GetDefaultHopperLength(RouteConnectInfo info, RutCntParameter prm, Point point1, Point point2)
		{
			double length = 0.0;
			if (info.GroupId == "Duct.Duct" || info.GroupId == "CircleDuct.CircleDuct")
			{
				if (info.HopperType == "HB")
				{
					length = point1.Distance(point2);
				}
				else
				{
					length = info.HopperLength;
					if (Calc.IsNearZero(length))
					{
						length = DuctJoint.DefaultHopperLength;
					}
				}
			}
			return length;
		}
		/// <summary>
		/// Only the "Duct.Duct" group gets a length, so circular ducts get 0. HB uses the point
		/// distance; otherwise the stored S-curve length is used, or 1700 when it is near zero.
		/// </summary>
		double RutCnt_GetDefaultScurveLength(RouteConnectInfo info, RutCntParameter prm, Point point1, Point point2)
		{
			double length = 0.0;
			if (info.GroupId == "Duct.Duct")
			{
				if (info.HopperType == "HB")
				{
					length = point1.Distance(point2);
				}
				else
				{
					length = info.ScurveLength;
					if (Calc.IsNearZero(length))
					{
						length = 1700d;
					}
				}
			}
			return length;
		}
		/// <summary>
		/// Acts only for the rack group. None picks the parts name by RackType RA or RB, and does
		/// nothing for other rack types; Vertical uses the first name, and S and Horizontal use the
		/// second.
		/// </summary>
		void RutCnt_SetBendrackPath(RutCnt_Types type, RouteConnectInfo info, ContainerNode node)
		{
			if (info.GroupId == "ElRack.ElRack")
			{
				switch (type)
				{
					case RutCnt_Types.None:
						if (info.RackType == "RA")
						{
							node.SetWorkPath(RutCnt_GetPartsPath(node, "自在継ぎ金具"));
						}
						else if (info.RackType == "RB")
						{
							node.SetWorkPath(RutCnt_GetPartsPath(node, "ベンドラック"));
						}
						break;
					case RutCnt_Types.Vertical:

						node.SetWorkPath(RutCnt_GetPartsPath(node, "自在継ぎ金具"));
						break;
					case RutCnt_Types.S:
					case RutCnt_Types.Horizontal:

						node.SetWorkPath(RutCnt_GetPartsPath(node, "ベンドラック"));
						break;
				}
			}
		}
		/// <summary>
		/// Acts only for electric entities that are neither pipes nor cable pipes. Racks call
		/// ElBetweenNode with a parts path chosen like RutCnt_SetBendrackPath, and types without a
		/// case here make no call.
		/// </summary>
		void RutCnt_ElBetweenNode(RutCnt_Types type, RouteConnectInfo info, RutCntParameter prm, ContainerNode edgeNode1, ContainerNode edgeNode2, ContainerNode routeNode2)
		{
			if (prm.fEntity.IsElectric() && !prm.fEntity.IsElPipe() && !prm.fEntity.IsElCablePipe())
			{
				if (info.GroupId == "ElRack.ElRack")
				{
					switch (type)
					{
						case RutCnt_Types.None:
							if (info.RackType == "RA")
							{
								String nameSort = "";
								ElBetweenNode(edgeNode1, edgeNode2, routeNode2, RutCnt_GetPartsPath(edgeNode1, "自在継ぎ金具"), nameSort);
							}
							else if (info.RackType == "RB")
							{
								String nameSort = "";
								ElBetweenNode(edgeNode1, edgeNode2, routeNode2, RutCnt_GetPartsPath(edgeNode1, "ベンドラック"), nameSort);
							}
							break;
						case RutCnt_Types.Vertical:

							String nameSort2 = "";
							ElBetweenNode(edgeNode1, edgeNode2, routeNode2, RutCnt_GetPartsPath(edgeNode1, "自在継ぎ金具"), nameSort2);
							break;
						case RutCnt_Types.Horizontal:
							String nameSort3 = "";
							ElBetweenNode(edgeNode1, edgeNode2, routeNode2, RutCnt_GetPartsPath(edgeNode1, "ベンドラック"), nameSort3);
							break;
					}
					return;
				}

				// Groups other than racks are joined without a parts path.
				ElBetweenNode(edgeNode1, edgeNode2, routeNode2);
			}
		}
		Boolean RutCnt_Get45RouteLine(Point line1s, Point line1e, Point line2s, Point line2e, ref Line line)
		{
			double a;
			double c;
			double d;
			double alpha;
			double delta;
			double root;

			double 誤差 = Application.Settings.GetDouble("StaticSettings.Facility.MarginOfError", 2.0);

			Boolean rv;

			Point vector;
			Point sPoint;

			Point vector2;
			Point ePoint;

			alpha = 45.0 + 誤差 - 0.1;	//ルート折り曲げ角度

			delta = System.Math.Tan(Angle.ToRadian(alpha));   //角度により辺の長さが出せないので数値を出す

			// With t = tan(alpha) and a = d², c² = a(t² + 1)/(t² − 1) and root² = c² − a. Example:
			// d 1000 and the default margin give t ≈ 1.0686, c ≈ 3884 and root ≈ 3754.
			d = line1s.Distance(line2s);
			a = d * d;

			//赤点から次Cell始点までの長さ
			c = System.Math.Sqrt((-((delta * delta) * a) - a) / (1.0 - (delta * delta)));

			//曲管の長さ
			root = System.Math.Sqrt(c * c - a);

			vector = line1e - line1s;
			vector = vector.UnitVector() * root;
			sPoint = line1s + vector;	//移動した差分を足したルートの始点
			line.S = sPoint;

			vector2 = line2e - line2s;
			vector2 = vector2.UnitVector() * c;
			ePoint = line2s + vector2;	//赤点から次Cell始点までの長さ分移動したルートの終点
			line.E = ePoint;

			//①始点がConnectStart.MovementのLine内にあるか
			//②始点がConnectEnd.MovementのLine内にあるか
			if (Line.IsOnLine(line1s, line1e, line.S) && Line.IsOnLine(line2s, line2e, line.E))
			{
				rv = true;
			}
			else
			{
				rv = false;
			}

			return rv;
		}
		Boolean RutCnt_Get45AngleLength(ref Line line1, ref Line line2)
		{
			double angle;
			double delta;
			double minValue;
			double maxValue;
			double alpha;
			Point vector;
			Point vector2;
			Point point;
			Point distance;
			Boolean rv;

			vector = line1.Vector;
			vector2 = line2.Vector;

			angle = vector.Angle(vector2);
			alpha = 45d;
			delta = 0d;

			// Only lines meeting at about 90° or more are searched, and up to 95° alpha takes the
			// margin setting. For smaller angles delta stays 0, the starts do not move, and the
			// result just compares the angle with 45.
			if (Calc.IsNearValue(angle, 90d) || 90d <= angle)
			{
				if (angle <= 95d)
				{
					double 誤差 = Application.Settings.GetDouble("StaticSettings.Facility.MarginOfError", 2.0);
					alpha = 45.0 + 誤差 - 0.1;
				}

				minValue = 0.0;

				maxValue = 1000000.0;

				//計算毎に差の割合がかなり小さいので近似値算出
				if (!Calc.IsNearValue(0, 1000000.0))
				{
					// Bisection over delta in [0, 1,000,000]: an angle clearly above alpha raises
					// the lower bound, anything else lowers the upper bound. It stops once the
					// bounds are nearly equal.
					do
					{
						delta = (maxValue + minValue) * 0.5;

						point = vector * delta;
						Point sPoint = line1.S + point;//移動した差分を足した値が始点

						Point point2 = vector2 * delta;
						Point sPoint2 = line2.S + point2;//移動した差分を足した値が別の始点

						distance = sPoint - sPoint2;//始点座標間の距離

						angle = Point.Angle(distance.UnitVector(), vector);//始点座標間の距離とベクトルで角度

						if (!Calc.IsNearValue(angle, alpha) && !(angle < alpha))
						{
							//近似値探し 下限
							minValue = delta;
						}
						else
						{
							//近似値探し 上限
							maxValue = delta;
						}
					}
					while (!Calc.IsNearValue(minValue, maxValue));
				}
			}

			// The last midpoint tried is the delta applied to both starts through the ref lines.
			point = vector * delta;
			line1.S.op_AdditionAssignment(point);

			point = vector2 * delta;
			line2.S.op_AdditionAssignment(point);

			rv = Calc.IsNearValue(angle, alpha, 1.0);

			return rv;
		}
		/// <summary>
		/// Merges two distinct nodes, keeping one and deleting the other after moving its links to
		/// the kept node. It returns the kept node, or null if either is null, they are the same,
		/// or both are junctions.
		/// </summary>
		ContainerNode RutCnt_UnionNode(ContainerNode targetNode0, ContainerNode targetNode1)
		{
			if (targetNode0 != null && targetNode1 != null && targetNode0 != targetNode1)
			{
				if (targetNode0.Movement.IsJunction() && targetNode1.Movement.IsJunction())
				{
					return null;
				}

				ContainerNode parentNode = targetNode0;
				ContainerNode takeNode = targetNode1;
				// targetNode0 is kept unless one of two cases holds. In the first, targetNode1 has
				// a nonzero ID and fewer than two links while targetNode0 is an ID-0 node with
				// exactly one link. In the second, targetNode1 is a junction.
				if (targetNode0.ParentNodeCount + targetNode0.BranchNodeCount >= 2 ||
					targetNode0.ID == 0 ||
					targetNode1.ParentNodeCount + targetNode1.BranchNodeCount != 1 ||
					targetNode1.ID != 0)
				{
					if (targetNode1.ParentNodeCount + targetNode1.BranchNodeCount < 2 && targetNode1.ID != 0 && targetNode0.ParentNodeCount + targetNode0.BranchNodeCount == 1 && targetNode0.ID == 0)
					{
						parentNode = targetNode1;
						takeNode = targetNode0;
					}
					else if (targetNode1.Movement.IsJunction())
					{
						parentNode = targetNode1;
						takeNode = targetNode0;
					}
				}
				RemoveNotch(takeNode);
				DeleteEntity(takeNode);
				ContainerNode otherSideNode = null;
				// Each neighbour of the removed node is detached from it. It becomes the kept
				// node's parent when the kept node has none and the neighbour has one; otherwise
				// it is added as a branch.
				for (int i = 0; i < takeNode.ParentNodeCount + takeNode.BranchNodeCount; i++)
				{
					otherSideNode = takeNode.get_Node(i);
					otherSideNode.ReplaceOfNodeSide(takeNode, null);
					if (parentNode.Parent == null && otherSideNode.Parent != null)
					{
						otherSideNode.AddBranch(parentNode);
					}
					else
					{
						parentNode.AddBranch(otherSideNode);
					}
				}

				PartsSubSetCheck(parentNode);
				// If the removed node was the container's root, the root moves to the last
				// neighbour relinked.
				if (ReferenceEquals(takeNode, Nodes))
				{
					Nodes = otherSideNode;
				}

				// The kept node is trimmed, has its origin point recomputed, and is trimmed again
				// against that new origin.
				TrimNode(parentNode);
				SetOrignPoint(parentNode, false, true);
				TrimNode(parentNode);

				return parentNode;
			}

			return null;
		}
	}
}
