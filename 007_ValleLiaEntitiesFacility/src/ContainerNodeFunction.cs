/*
 * Part of Container that propagates a vertical move (tilt) through the container node graph and
 * handles related joint bookkeeping. TiltNodesInteractive walks outward from a node through parent
 * and branch links. It moves route nodes and movable parts along Z and sets the carried height to
 * zero where a route or part cannot follow. GetTiltNodesInteractive repeats the same walk without
 * moving anything, and IsLoopRoute uses it to detect walks that come back to their start.
 * MoveRoutesForMatchStep calls IsLoopRoute before a real tilt. The remaining methods compute
 * target heights from cell steps or grades, tilt edge caps, decide joint keeping on delete, and
 * snapshot and reapply duct joint equal-side flags.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using System.Linq;

namespace ValleLia.Entities.Facility {
	public partial class Container:SystemEntity,IMove,IFireCompartmentRoute {

		/// <summary>
		/// Recursive tilt step from befornode into node. nodes is the shared visited list, so each
		/// node is entered with a nonzero height only once. The height passed to the neighbours is
		/// the value left after this node's rules. When it has been reset to 0, the neighbours are
		/// only flagged for remake and the recursion ends there.
		/// </summary>
		private void TiltNodesInteractive(ContainerNode node,ContainerNode befornode,double height,ContainerNodeCollection deleteNodes,List<ContainerNode> nodes) {
			// A node in deleteNodes is tilted only when its entity is a non-symbol Cell, an anchor
			// route is found, befornode's route is not parallel to Z, and the anchor point lies on
			// befornode's lower line in XY. Otherwise the walk stops silently here.
			if(deleteNodes != null && deleteNodes.Contains(node)) {
				var fcl = FindFacilityEntity(node) as Cell;
				if(fcl == null || fcl.IsDesignSymbol()) return;

				var anchorNodes = new List<ContainerNode>();
				var anchorNodeChainedItems = new List<ChainedItem>();
				Point anchorPoint = new Point();

				var nearRouteIndex = this.GetCellAnchorRoute(node,fcl,deleteNodes,anchorNodes,anchorNodeChainedItems,ref anchorPoint);
				if(nearRouteIndex < 0 || anchorNodes.Count <= nearRouteIndex) return;

				Point zv = Point.ZVector;
				if(Point.IsParallel(befornode.Movement.Vector,zv)) return;
				Line bLine = befornode.Movement.GetLowerVectorLine();
				var tempPoint = bLine.ProjectXY(anchorPoint);
				if(!tempPoint.IsNearXY(anchorPoint)) return;
			}

			// The flag is set before the zero-height test, so a node reached with no height is
			// still marked for remake.
			node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
			// A zero-height node is not added to nodes and does not recurse. For a non-route node,
			// its main node is also flagged, unless that main node was already visited.
			if(Calc.IsNearZero(height)) {
				if(node.Movement.IsRoute() == false) {
					var mainNode = node.GetMainNode();
					if(nodes.Contains(mainNode) == false) {
						mainNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
					}
				}
				return;
			}
			else
				nodes.Add(node);

			if(node.Movement.IsRoute()) {
				// The wedge branch point is refreshed before the route vector is read below.
				SetWedgeBranchRoutePoint(node);
				if(node.Movement is MvRoute mr) {
					if(IsModuleNode(node)) {
						Point move = (Point.ZVector * height);
						this.MoveNode(node,move);
					} else {
						Point v = mr.Vector;
						// A route whose vector passes IsNearXY absorbs the tilt: height becomes 0
						// and nothing past it moves.
						if(v.IsNearXY()) {
							height = 0;
						} else if(this.CanTilt(node) == false) {
							// A route that cannot tilt is lifted as a whole only when the resolved
							// port number is above 2. The starting value is node's port on
							// befornode. If the side group leads on, the far end of the second
							// node's chain decides instead. An end shape starting with S, B or L
							// forces 3. Any other end uses that end's port toward the node before
							// it. Example: far end "B…" gives 3, so node moves up by height.
							short no = (short)befornode.GetPortNo(node);

							ContainerNode sideNode = null;
							List<ContainerNode> child = node.GetNodesToMainNodeOfOtherNodeSide(befornode);
							if(child != null && 1 < child.Count) {
								sideNode = child[child.Count - 1];
								var nodes1 = node.GetNodesToMainNodeOfOtherNodeSide(child[1]);
								if(nodes1 != null && 1 < nodes1.Count) {
									if(nodes1[nodes1.Count - 1].ShapeType.StartsWith("S")) {
										no = 3;
									} else if(nodes1[nodes1.Count - 1].ShapeType.StartsWith("B")) {
										no = 3;
									} else if(nodes1[nodes1.Count - 1].ShapeType.StartsWith("L")) {
										no = 3;
									} else {
										ContainerNode beforNode = nodes1[nodes1.Count - 2];
										ContainerNode otherNode = nodes1[nodes1.Count - 1];
										no = (short)otherNode.GetPortNo(beforNode);
									}
								}
							}
							if(no > 2) {
								Point move = (Point.ZVector * height);
								this.MoveNode(node,move);
								node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
								// A side node with exactly two links, and not an S shape, stops
								// the tilt. Its origin is recomputed and trimmed. If
								// FindNoOrignRoute then reports routes, the origin saved in cp is
								// put back.
								if(sideNode != null && sideNode.ParentNodeCount + sideNode.BranchNodeCount == 2) {
									if(!sideNode.ShapeType.StartsWith("S")) {
										height = 0;
										Point cp = sideNode.Movement.OrignPoint;
										this.SetOrignPoint(sideNode);
										this.TrimNode(sideNode);
										List<ContainerNode> r = this.FindNoOrignRoute(sideNode);
										if(r != null && 0 < r.Count)
											sideNode.Movement.Set(cp);
									}
								} else {
									height = 0;
								}
							} else {
								height = 0;
							}
						} else {
							Point move = (Point.ZVector * height);
							this.MoveNode(node,move);
						}
					}
				}
			} else {
				// Fixed parts: an auto-mode cell part absorbs the move by changing depth. Example:
				// height 50 lowers CellDepth by 50, and height stays 50 for the neighbours.
				// Route-driven parts are moved. Any other fixed part stops the tilt.
				if(node.Movement.IsRoute() == false && node.Movement.CanChangeParts() == false) {
					FacilityEntity fe = null;
					if(this.IsPartsCellParts(node,ref fe) && this.IsAutoModeCellParts(node,ref fe)) {
						var cp = fe as Cell;
						if(cp != null) {
							cp.CellDepth -= height;
						} else {
							height = 0;
						}
					} else if(IsMoveByRoute(node,ref fe)) {
						Point move = (Point.ZVector * height);
						this.MoveNode(node,move);
					} else {
						height = 0;
					}
				} else {
					Point move = (Point.ZVector * height);
					this.MoveNode(node,move);
				}
			}

			// Unvisited neighbours are tilted with the possibly reduced height. When a non-route
			// node with a Parent has a tiltable route neighbour, its main node is trimmed once
			// after all neighbours are done.
			bool loop = false;
			if(0 < node.ParentNodeCount + node.BranchNodeCount) {
				for(var ii = 0;ii < node.ParentNodeCount + node.BranchNodeCount;++ii) {
					if(nodes.Contains(node.GetNode(ii)) == false) {
						this.TiltNodesInteractive(node.GetNode(ii),node,height,deleteNodes,nodes);
						if(node.GetNode(ii).Movement.IsRoute() && this.CanTilt(node.GetNode(ii)) && node.Movement.IsRoute() == false) {
							if(node.Parent != null)
								loop = true;
						}
					}
				}
				if(loop) {
					var mainNode = node.GetMainNode();
					this.TrimNode(mainNode);
				}
			}
		}
		/// <summary>
		/// Chooses the route node in selected closest to referencePosition. A route whose line
		/// contains the point wins at once. Otherwise the smallest distance to the point's
		/// projection on each segment wins. Example: distances 5 and 2 pick the second. Returns
		/// false for a null or empty list, or when it holds no route node.
		/// </summary>
		bool GetTiltReferencePosition(List<ContainerNode> selected,Point referencePosition,ref ContainerNode nearNode) {
			if(selected == null || selected.Count == 0) return false;
			double nearDistance = -1;
			nearNode = null;
			foreach(var n in selected) {
				if(n.Movement.IsRoute()) {
					this.SetWedgeBranchRoutePoint(n);
					var line = n.Movement.GetLine();
					if(line.IsOnLine(referencePosition) == true) {
						nearNode = n;
						break;
					}
					var tempPoint = line.ProjectOnSegment(referencePosition);
					var distance = tempPoint.Distance(referencePosition);
					if(nearNode == null || distance < nearDistance) {
						nearNode = n;
						nearDistance = distance;
					}
				}
			}
			if(nearNode == null) return false;
			return true;
		}
		/// <summary>
		/// A junction is a tilt junction only when it is not a route, its main node can neither
		/// change parts nor move, and it is not cell parts.
		/// </summary>
		bool IsTiltJunctionNode(ContainerNode junctionNode,ContainerNode routeNode) {
			if(junctionNode == null) return false;
			if(junctionNode.Movement.IsRoute()) return false;
			var main = junctionNode.GetMainNode();
			if(main.Movement.CanChangeParts() == false && main.Movement.CanMove() == false) {
				FacilityEntity fe = null;
				bool isCellParts = this.IsCellParts(junctionNode,ref fe);
				if(!isCellParts)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Height by which routeNode's end at node must move to meet beforRouteNode. A nonzero
		/// CellStep snaps to befornode's end height plus or minus one step. Otherwise the result
		/// follows a grade line. Returns 0 when any node is null or the entity is not a non-parts
		/// Cell.
		/// </summary>
		double GetHeightbyCellStep(ContainerNode node,ContainerNode beforRouteNode,ContainerNode routeNode,double grade,Dictionary<UInt32,double> gradeList) {
			if(node != null && beforRouteNode != null && routeNode != null) {
				var cell = this.FindEntity(node.ID) as Cell;
				if(cell != null && cell.IsPartsCell() == false) {
					double cs = cell.CellStep;
					double baseOffset = 0;
					{
						ChainedItem bi = this.GetChainedItem(beforRouteNode);
						ChainedItem ri = this.GetChainedItem(routeNode);
						// When both sides are pipes, half the difference of their outside sizes is
						// subtracted from the result. Example: outside sizes 100 and 60 give 20.
						if(bi != null && bi.Size.IsPipeType() && ri != null && ri.Size.IsPipeType()) {
							double bd = bi.Size.Outside;
							baseOffset = (bd - ri.Size.Outside) * 0.5;
						}
					}
					if(Calc.IsNearZero(cs) == false) {
						double height;
						double baseHeight;
						// The chosen base is befornode's end at node: S when befornode is node's
						// parent side, E otherwise. The one-step shift applies only when befornode
						// is sloped. gradeList must then contain routeNode.ID, or the indexer
						// throws. Example: S.Z 1000, E.Z 1200, grade -0.01, routeNode on the
						// parent side, step 50. The base becomes 950, and a route end at 900 gives
						// height 50 minus the offset.
						if(beforRouteNode.IsParent(node)) {
							Line line = beforRouteNode.Movement.GetLine();
							baseHeight = line.S.Z;
							line = beforRouteNode.Movement.GetLine();
							if(!Calc.IsNearValue(beforRouteNode.Movement.GetLine().E.Z,line.S.Z)) {
								line = beforRouteNode.Movement.GetLine();
								if(line.E.Z > baseHeight) {
									double baseSide = gradeList[routeNode.ID];
									if(routeNode.IsParent(node)) {
										if(baseSide < 0) baseHeight -= cs;
									} else {
										if(baseSide > 0) baseHeight -= cs;
									}
								} else {
									var gs = gradeList[routeNode.ID];
									if(routeNode.IsParent(node)) {
										if(gs > 0) baseHeight += cs;
									} else {
										if(gs < 0) baseHeight += cs;
									}
								}
							}
						} else {
							Line line = beforRouteNode.Movement.GetLine();
							baseHeight = line.E.Z;
							line = beforRouteNode.Movement.GetLine();
							if(!Calc.IsNearValue(beforRouteNode.Movement.GetLine().E.Z,line.S.Z)) {
								line = beforRouteNode.Movement.GetLine();
								if(line.S.Z > baseHeight) {
									var gs = gradeList[routeNode.ID];
									if(routeNode.IsParent(node)) {
										if(gs < 0) baseHeight -= cs;
									} else {
										if(gs > 0) baseHeight -= cs;
									}
								} else {
									var gs = gradeList[routeNode.ID];
									if(routeNode.IsParent(node)) {
										if(gs > 0) baseHeight += cs;
									} else {
										if(gs < 0) baseHeight += cs;
									}
								}
							}
						}
						if(routeNode.IsParent(node)) {
							Line line = routeNode.Movement.GetLine();
							height = (baseHeight - line.S.Z) - baseOffset;
						} else {
							Line line = routeNode.Movement.GetLine();
							height = (baseHeight - line.E.Z) - baseOffset;
						}
						return height;
					}
					// Grade mode. The plane's normal is befornode's horizontal direction, and cur
					// is that direction with Z set to the grade slope, normalized. Example:
					// (1,0,0) with grade 0.02 gives about (0.9998,0,0.02). A grade stored for
					// befornode in gradeList overrides grade.
					Point point = new Point(),cur = new Point();
					Plane plane = new Plane();
					Point v = beforRouteNode.Movement.Vector;
					Point hv = v.UnitVectorXY();
					plane.Normal = hv;
					double gradeSlope = grade;
					if(gradeList != null && gradeList.ContainsKey(beforRouteNode.ID))
						gradeSlope = gradeList[beforRouteNode.ID];
					cur = plane.Normal;
					cur.Z = gradeSlope;
					cur = cur.UnitVector();
					// For a sloped befornode, the end point is carried along cur onto the plane
					// through the cell's BasePoint. For a level one, the plane stays at the end
					// point.
					if(beforRouteNode.IsParent(node)) {
						Line line = beforRouteNode.Movement.GetLine();
						point = line.S;
						plane.Point = point;
						var bLine = beforRouteNode.Movement.GetLine();
						if(!Calc.IsNearValue(beforRouteNode.Movement.GetLine().E.Z,bLine.S.Z)) {
							Point basePoint = cell.BasePoint;
							plane.Point = basePoint;
							Point ps = plane.Project(point,cur);
							plane.Point = ps;
						}
					} else {
						Line line = beforRouteNode.Movement.GetLine();
						point = line.E;
						plane.Point = point;
						var bLine1 = beforRouteNode.Movement.GetLine();
						if(!Calc.IsNearValue(beforRouteNode.Movement.GetLine().E.Z,bLine1.S.Z)) {
							Point basePoint = cell.BasePoint;
							plane.Point = basePoint;
							Point ps = plane.Project(point,cur);
							plane.Point = ps;
						}
					}

					// When the plane point moved, the normal is oriented by the sign of the shift
					// along cur. The plane is then pushed by the XY distance to routeNode's end,
					// and the point is projected along cur again to get the grade height there.
					if(point.IsNear(plane.Point) == false) {
						Point op = plane.Point - point;
						if(cur.ComponentsOfVector(op) < 0) {
							Point on = -plane.Normal;
							plane.Normal = on;
						}
						if(routeNode.IsParent(node)) {
							Line line1 = routeNode.Movement.GetLine();
							Point po = (plane.Normal * plane.Point.DistanceXY(line1.S));
							plane.Point += po;
							point = plane.Project(point,cur);
						} else {
							Line line = routeNode.Movement.GetLine();
							Point po = (plane.Normal * plane.Point.DistanceXY(line.E));
							plane.Point = plane.Point + po;
							point = plane.Project(point,cur);
						}
					}
					// Result is target Z minus routeNode's end Z minus the pipe offset.
					if(routeNode.IsParent(node)) {
						Line line = routeNode.Movement.GetLine();
						double height = (point.Z - line.S.Z) - baseOffset;
						return height;
					} else {
						Line line = routeNode.Movement.GetLine();
						double height = (point.Z - line.E.Z) - baseOffset;
						return height;
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// Dry-run loop check before a real tilt. befornode seeds the visited list, so the walk
		/// leaves it and detects a return to it. If no loop is found, the far end of befornode's
		/// main route is checked too. This happens only when that end is not node and is flagged
		/// for a remake move. The parent side is used when the main node has a Parent, branch 0
		/// otherwise.
		/// </summary>
		bool IsLoopRoute(ContainerNode node,ContainerNode befornode,double height) {
			List<ContainerNode> nodes;
			List<ContainerNode> deleteNodes = null;
			if(node != null && befornode != null) {
				deleteNodes = new List<ContainerNode>();
				deleteNodes.Add(befornode);
				bool loop = this.GetTiltNodesInteractive(node,befornode,height,ref deleteNodes);
				if(loop == false) {
					var main = befornode.GetMainNode();
					if(main.Parent != null)
						nodes = main.GetNodesToRouteNodeOfParentSide();
					else
						nodes = main.GetNodesToRouteNodeOfBranchSide(0);
					if(nodes != null && 1 < nodes.Count && ReferenceEquals(nodes[nodes.Count - 1],node) == false
						&& nodes[nodes.Count - 1].IsOnRemakeMove()) {
						deleteNodes.Clear();
						deleteNodes.Add(nodes[nodes.Count - 2]);
						loop = this.GetTiltNodesInteractive(nodes[nodes.Count - 1],nodes[nodes.Count - 2],height,ref deleteNodes);
					}
				}
				return loop;
			}
			return true; //安全側
		}
		/// <summary>
		/// Applies the tilt rules without moving anything and reports whether the walk reaches
		/// nodes[0] again. A zero height ends a branch with false. Example: seed B, walk B→A→X. If
		/// X links back to B and X is not nodes[1], the result is a loop.
		/// </summary>
		bool GetTiltNodesInteractive(ContainerNode node,ContainerNode befornode,double height,ref List<ContainerNode> nodes) {
			if(Calc.IsNearZero(height)) return false;

			nodes.Add(node);
			List<ContainerNode> child;
			if(node.Movement.IsRoute()) {
				if(node.Movement is MvRoute mr) {
					Point v = mr.Vector;
					if(v.IsNearXY()) {
						height = 0;
					} else if(this.CanTilt(node) == false) {
						short no = (short)befornode.GetPortNo(node);

						bool 分岐でないＴ管が先行 = false;
						var 側面ノードグループ = node.GetNodesToMainNodeOfOtherNodeSide(befornode);
						if(側面ノードグループ != null && 1 < 側面ノードグループ.Count) {
							if(側面ノードグループ[側面ノードグループ.Count - 1].ShapeType.StartsWith("S")) 分岐でないＴ管が先行 |= true;
							child = node.GetNodesToMainNodeOfOtherNodeSide(側面ノードグループ[1]);
							if(child != null && 1 < child.Count) {
								if(child[child.Count - 1].ShapeType.StartsWith("S") == false && child[child.Count - 1].ShapeType.StartsWith("B") == false) {
									ContainerNode beforNode = child[child.Count - 2];
									ContainerNode otherNode = child[child.Count - 1];
									no = (short)otherNode.GetPortNo(beforNode);
								} else no = 3;
							}
						}
						// Unlike the real tilt, a non-tiltable route passes the height on only
						// when the port is above 2 and the side group ends in an S shape.
						if(no <= 2 || 分岐でないＴ管が先行 == false) height = 0;
					}
				}
			} else {
				if(node.Movement.IsRoute() == false && node.Movement.CanChangeParts() == false) {
					height = 0; //parts shapeに向かう経路で傾上げしない
				}
			}
			bool loop = false;
			if(0 < node.ParentNodeCount + node.BranchNodeCount) {
				// Neighbours are scanned until a loop is found or every link has been checked.
				for(var ii = 0;loop == false;++ii) {
					if(nodes.Contains(node.GetNode(ii)) == false) {
						loop = this.GetTiltNodesInteractive(node.GetNode(ii),node,height,ref nodes);
					} else {
						if(1 < nodes.Count && ReferenceEquals(nodes[0],node.GetNode(ii))) //逆方向で移動の原点経路にいる
							if(ReferenceEquals(nodes[1],node) == false) loop = true;
					}
					if(ii + 1 >= node.ParentNodeCount + node.BranchNodeCount) break;
				}
			}
			return loop;
		}

		/// <summary>
		/// Applies only to a zero-length route whose next chain ends in a "C" node. Every next node
		/// is lifted by height. When the main node on the other side is a rigid L shape, the nodes
		/// between it and routeNode plus nextNodes are rotated about its origin. The rotation turns
		/// the L's chained-item direction onto its other route's direction.
		/// </summary>
		void RouteEdgeCapeTilt(ContainerNode routeNode,List<ContainerNode> nextNodes,double height) {
			if(routeNode != null && routeNode.Movement.IsRoute() && nextNodes != null && 1 < nextNodes.Count && nextNodes[nextNodes.Count - 1].ShapeType == "C" && IsZeroRoute(routeNode)) {
				ContainerNode side = routeNode.GetMainNodeOfParentSide();
				if(ReferenceEquals(nextNodes[nextNodes.Count - 1],side))
					side = routeNode.GetMainNodeOfBranchSide();
				if(side != null) {
					for(int ii = 0;ii < nextNodes.Count;ii++) {
						Point move = Point.ZVector * height;
						this.MoveNode(nextNodes[ii],move);
					}
					if(side.ShapeType.StartsWith("L") && !side.Movement.IsFlexible()) {
						List<ContainerNode> csn = null,dbns = new List<ContainerNode>();
						for(int jj = 0;jj < side.ParentNodeCount + side.BranchNodeCount;++jj) {
							var ddd = side.GetNodesToRouteNode(jj);
							if(ddd != null && 1 < ddd.Count) {
								if(ReferenceEquals(ddd[ddd.Count - 1],routeNode)) {
									for(int kk = 1;kk < ddd.Count - 1;kk++) {
										dbns.Add(ddd[kk]);
									}
								} else {
									csn = ddd;
								}
							}
						}
						if(csn != null && 1 < csn.Count) {
							short no = (short)csn[0].GetPortNo(csn[1]);
							FacilityEntity fcl = this.FindFacilityEntity(csn[0]);
							if(fcl != null) {
								var itm = fcl.GetChainedItem(no);
								if(itm != null) {
									int to = csn.Count - 2,from = csn.Count - 1;
									var v = csn[from].GetVector(csn[to]);
									// The rotation is about the cross product by the angle between
									// the vectors. If that misses v, the sign is flipped. The
									// rotation is applied only when the result matches v. Each
									// node is shifted to the origin, rotated, shifted back and
									// flagged.
									if(!itm.Vector.IsParallel(v)) {
										var a = itm.Vector.Angle(v);
										Point cr = Point.Cross(itm.Vector,v);
										Matrix ma = Matrix.RotationV(cr.UnitVector(),a);
										Point rv = itm.Vector * ma;
										if(!v.IsNear(rv)) {
											Point cp = Point.Cross(itm.Vector,v);
											ma = Matrix.RotationV(cp.UnitVector(),-a);
										}
										rv = itm.Vector * ma;
										if(v.IsNear(rv)) {
											dbns.AddRange(nextNodes);
											for(int ii = 0;ii < dbns.Count;++ii) {
												Point o = -side.Movement.OrignPoint;
												dbns[ii].Movement.Move(o);
												dbns[ii].Movement.Rotate(ma);
												Point po = side.Movement.OrignPoint;
												dbns[ii].Movement.Move(po);
												dbns[ii].FlagOr = ContainerNode.WorkFlag.Remake;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// スポット設備に面一を合せるために経路を傾ける。
		/// </summary>
		bool MoveRoutesForMatchStep(ContainerNode node,FacilityEntity spotEntity) {
			// Returns false only when the node is not eligible for a tilt. Otherwise it returns
			// true, including for design symbols and null input. Each leg not on port 1 is tilted
			// by the Z gap between the spot item's point and the leg's end line at that XY.
			// Example: item Z 3000 over a line at 2950 tilts by 50, unless a loop is reported.
			if(node != null && spotEntity != null) {
				if(spotEntity.IsDesignSymbol()) {
					return true;
				}
				if(node.Movement.CanChangeParts() && !node.Movement.IsFlexible() && !spotEntity.IsQuestionParts() && node.CanTilt_AroundRouteNode()) {
					bool update_flag = false;
					for(int ii = 0;ii < node.ParentNodeCount + node.BranchNodeCount;++ii) {
						List<ContainerNode> nodes = node.GetNodesToRouteNode(ii);
						if(nodes != null && 2 <= nodes.Count) {
							short routeSide = (short)node.GetPortNo(nodes[1]);
							if(routeSide != 1) { //原点側は面一合せと関係ない
								ChainedItem info = spotEntity.GetChainedItem(routeSide);
								if(info != null) {
									var oppLine = nodes[nodes.Count - 1].Movement.GetLowerVectorLine();
									Point pr = oppLine.ProjectXY(info.Point);
									// The XY projection parameter is turned back into a 3D point
									// on the line, so pr carries the line's own Z.
									double temp = oppLine.GetProjectInterpolaterXY(pr);
									pr = oppLine.Lerp(temp);
									var a_v = Point.ZVector;
									double h = Point.ComponentsOfVector((info.Point - pr),a_v);
									if(!Calc.IsNearZero(h) && !IsLoopRoute(nodes[1],node,h)) {
										update_flag |= true;
										List<ContainerNode> cd = new List<ContainerNode>();
										this.TiltNodesInteractiveAndTrim(nodes[1],node,h,null,cd);
									}
								}
							}
						}
					}
					// Origin and trim run once, after all legs are done.
					if(update_flag) {
						this.SetOrignPoint(node);
						this.TrimNode(node);
					}
					return true;
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Off keeps and On deletes. Any other mode keeps the joint only when the entity's port 1
		/// chained item has a rectangular duct size. Every missing piece along the way gives false.
		/// </summary>
		bool JointKeep(DbEntity ent,DeleteMode mode) {
			if(mode == DeleteMode.Off) {
				return true;
			}
			if(mode == DeleteMode.On) {
				return false;
			}

			if(ent == null) {
				return false;
			}
			FacilityEntity target = ent as FacilityEntity;
			if(target == null) {
				return false;
			}

			var ci = target.GetChainedItem(1);
			if(ci == null) {
				return false;
			}

			Size size = ci.Size;
			if(size == null) {
				return false;
			}

			if(size.IsRectDuctType()) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// True when any surrounding node, wedge and notch nodes included, with a nonzero ID and
		/// not being deleted belongs to a module entity.
		/// </summary>
		bool JointKeepByModule(ContainerNode node,DbEntities deleteEnts) {
			List<ContainerNode> child = node.GetAroundWithWedgeAndNotchNodes();
			if(child != null && 0 < child.Count) {
				foreach(ContainerNode temp in child) {
					if(temp.ID != 0 && deleteEnts.Contains(temp.ID) == false) {
						FacilityEntity mod = this.FindFacilityEntity(temp);
						if(mod != null && mod.IsModule) return true;
					}
				}
			} else {
				return false;
			}
			return false;
		}

		/// <summary>
		/// Snapshot keyed by node ID for "S(H)" or T-shaped nodes whose entity is a DuctJoint with
		/// a nonzero equal-side flag. The result has the shape SetEqualSideDictionary reads.
		/// </summary>
		private Dictionary<UInt32,EqualSideFlag> GetEqualSideDictionary() {
			Dictionary<UInt32,EqualSideFlag> dic = new Dictionary<UInt32,EqualSideFlag>();
			foreach(ContainerNode node in this.nodes.GetAllNodes()) {
				if(node.ID != 0 && (node.Movement.ShapeType == "S(H)" || node.IsShapeT())) {
					DuctJoint joint = this.FindEntity(node.ID) as DuctJoint;
					if(joint != null) {
						EqualSideFlag es = joint.GetEqualSide();
						if(es != 0) {
							dic[node.ID] = es;
						}
					}
				}
			}

			return dic;
		}

		/// <summary>
		/// Only hopper and branch joints are handled. FIRST_SIDE_ONLY selects port 2 and takes
		/// precedence over SECOND_SIDE_ONLY, which selects port 3. The joint chain and the move
		/// vector come from GetEqualSurfaceMoveVector. Entities are moved by the vector and then
		/// the container nodes by MoveContainer.
		/// </summary>
		private void SetEqualSideDictionary(Dictionary<UInt32,EqualSideFlag> equalSideDic) {
			if(equalSideDic != null && 0 < equalSideDic.Count) {
				this.CheckEqualSideDictionary(equalSideDic);

				foreach(UInt32 key in equalSideDic.Keys) {
					DuctJoint dj = this.FindEntity(key) as DuctJoint;
					if(dj != null && (dj.EntityTypeName == "Facility.DuctJoint.Hopper" || dj.EntityTypeName == "Facility.DuctJoint.Branch")) {
						int pNo = 0;
						if((equalSideDic[key] & EqualSideFlag.FIRST_SIDE_ONLY) != 0) {
							pNo = 2;
						} else if((equalSideDic[key] & EqualSideFlag.SECOND_SIDE_ONLY) != 0) {
							pNo = 3;
						}
						string partsFolderId = dj.PartsFolderFullID;
						string partsShapeType = dj.PartsShapeType;
						if(pNo != 0) {
							List<ContainerNode> prs = null;
							Point pr = new Point();
							if(this.GetEqualSurfaceMoveVector(dj.ID,pNo,ref prs,ref pr) && prs != null && 0 < prs.Count && !pr.IsNear()) {
								DbEntities ens = new DbEntities();
								for(int ii = 0;ii < prs.Count;ii++) {
									var temp = this.FindEntity(prs[ii].ID);
									if(temp != null) {
										var hopper = temp as DuctJoint;
										if(hopper != null) {
											Point m = pr.UnitVector();
											// The first hopper that is not straight along the move
											// direction is excluded, and collection stops there,
											// so later entities stay put.
											if(hopper.IsStraight(m) == false) break; //その方向への直線的流れが無い
										}
										ens.Add(temp);
									}
								}
								MoveArg ma = new MoveArg();
								ma.MoveVector = pr;
								foreach(DbEntity temp in ens.Values) {
									IMove move = temp as IMove;
									if(move != null) {
										move.Move(ma);
									}
								}
								MoveContainer(ens,ma.MoveVector,false);
							}
						}
					}
				}
			}
		}
	}
}
