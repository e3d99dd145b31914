/*
 * Adjusts the heights of connected nodes in a container's route network. FittingRouteToRoute lifts
 * or lowers a set of nodes by the Z gap between two horizontal routes, then re-seats each moved
 * route's far end by trimming, reversing or moving a chained item. The two Check methods decide
 * whether an end position needs a T or L fixed connection and report the direction in upDn.
 * TiltNodes applies a grade to one node and passes the resulting height changes to its branches
 * and parent through the TiltNodesChild and TiltNodesParent recursion. Some junction nodes go into
 * a deferred list that TiltNodes drains afterwards, and every step records its changes in WorkFlag
 * bits so nodes are rebuilt later.
 */
using System;
using System.Collections.Generic;

using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;

using static ValleLia.Math.Calc;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region privae method

        #region 配置の金具つなぎ処理

        /// <summary>
        /// 配置を金具つなぎするかの判定処理、配置同士の金具つなぎ
        /// </summary>
        private bool FittingRouteToRoute(
		    ContainerNodeCollection moveNodes, ContainerNode routeNode0, ContainerNode routeNode1
		)
        {
            // Z that a vertical chained item is moved to; it stays 0 when no moved route has an
            // end outside moveNodes.
            double baseHeight = 0;

            // 共に水平配置の場合（鉛直配置除外）
            if (routeNode0 != null && routeNode1 != null)
            {
                // Only a pair of horizontal routes is handled; null or vertical routes fall
                // through to the final return false.
                if (routeNode0.Movement.IsVertical() == false &&
                    routeNode1.Movement.IsVertical() == false)
                {
                    // 反対側の配置に金具つなぎする為のルート取得
                    Line moveRoad = routeNode0.Movement.GetLowerVectorLine();
                    Line baseRoad = routeNode1.Movement.GetLowerVectorLine();

                    // 2つの配置に交点があり、Z座標が同じなら金具つなぎ不要
                    Line
                        road = default(Line);
                    // When the lower lines cross, road is the connecting segment; if its two ends
                    // share a Z, the routes already meet.
                    if (GetRouteCrossPoint(moveRoad, baseRoad, ref road))
                    {
                        if (IsNearValue(road.S.Z, road.E.Z))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Z軸と直交しない配置、またはZ座標が同じなら金具つなぎ不要
                        Point mzv = routeNode0.Movement.Vector;
                        Point zv = Point.ZVector;
                        // Without a crossing, the routes are joined only when node 0 moves
                        // perpendicular to Z and the end heights differ.
                        if (zv.IsVertical(mzv) == false)
                        {
                            return false;
                        }
                        if (IsNearValue(moveRoad.E.Z, baseRoad.E.Z))
                        {
                            return false;
                        }
                    }

                    // 平面図モードの場合、金具は配管の中心高さの場所に取付いている
                    if (ValleLia.Application.PlanMode)
                    {
                        // Stays null; GetSize is always called here without an entity.
                        FacilityEntity con = null;

                        // ダクトは下辺で検索しているので中心に補正する
                        Size routeSize0 = this.GetSize(routeNode0, con, true);
                        if (routeSize0 != null && routeSize0.IsRectDuctType())
                        {
                            // Rectangular ducts were measured at their lower edge, so half the
                            // height is taken off both ends; e.g. Height 200 lowers S and E by
                            // 100.
                            moveRoad.S.Z -= routeSize0.Height * 0.5d;
                            moveRoad.E.Z -= routeSize0.Height * 0.5d;
                        }

                        Size routeSize1 = this.GetSize(routeNode1, con, true);
                        if (routeSize1 != null && routeSize1.IsRectDuctType())
                        {
                            baseRoad.S.Z -= routeSize1.Height * 0.5d;
                            baseRoad.E.Z -= routeSize1.Height * 0.5d;
                        }
                    }

                    // Only Z is set, so difzv is a pure vertical shift applied to every moved
                    // node.
                    Point difzv = Point.Empty;
                    Line
                        l = default(Line);
                    if (GetRouteCrossPoint(moveRoad, baseRoad, ref l))
                    {
                        // Example without a crossing: base end Z 3000 and move end Z 2800 give
                        // difzv.Z = 200, raising all moveNodes by 200.
                        difzv.Z = (l.E.Z - l.S.Z);
                    }
                    else
                    {
                        difzv.Z = baseRoad.E.Z - moveRoad.E.Z;
                    }

                    if (difzv.IsNear())
                    {
                        return false;
                    }

                    // 金具つなぎ処理
                    if (moveNodes != null && moveNodes.Count > 0)
                    {
                        // Every node is shifted before the second loop runs, so the lines read
                        // there already show the new heights.
                        foreach (ContainerNode t in moveNodes)
                        {
                            this.MoveNode(t, difzv);
                            t.FlagOr = ContainerNode.WorkFlag.RemakeMove;
                        }

                        // Only route nodes are re-seated; other moved nodes keep just the shift
                        // and the RemakeMove flag.
                        foreach (ContainerNode t in moveNodes)
                        {
                            if (t.Movement.IsRoute() == false)
                            {
                                continue;
                            }

                            // 末端の配管が対象かの確認
                            List<ContainerNode>
                                toNodes = t.GetNodesToMainNodeOfParentSide();
                            // If the parent-side path ends inside moveNodes, the branch side is
                            // tried; if both ends are inside, toNodes becomes null and nothing is
                            // re-seated. baseHeight is taken from the end of the side that leaves
                            // the moved set.
                            if (toNodes != null &&
                                toNodes.Count > 1 &&
                                moveNodes.Contains(toNodes[toNodes.Count - 1]))
                            {
                                toNodes = t.GetNodesToMainNodeOfBranchSide();
                                if (toNodes != null &&
                                    toNodes.Count > 1 &&
                                    moveNodes.Contains(toNodes[toNodes.Count - 1]))
                                {
                                    toNodes = null;
                                }
                                else
                                {
                                    Line
                                        line = t.Movement.GetLine();
                                    baseHeight = line.E.Z;
                                }
                            }
                            else
                            {
                                Line
                                    line = t.Movement.GetLine();
                                baseHeight = line.S.Z;
                            }

			                // At least two nodes are needed so the end node and its neighbour both
			                // exist.
			                if (toNodes != null && toNodes.Count >= 2)
			                {
			                    if (!t.Movement.IsVertical())
								{
									// 水平配管の場合
									if (toNodes[toNodes.Count - 1].Movement.CanChangeParts())
									{
										// 最後の配管のＺ座標を、補正として移動した配管と同座標にする
										this.TrimNode(toNodes[toNodes.Count - 1]);
										toNodes[toNodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
									}
                                }
								else
								{
									// 鉛直接続配管の場合
									int bi = (toNodes.Count - 2), ai = (toNodes.Count - 1);
									// Port of the end node that faces its neighbour, used to find
									// the chained item on that port.
									short portType = (short)toNodes[ai].GetPortNo(toNodes[bi]);

									bool chained = false;
									FacilityEntity entity = this.FindFacilityEntity(toNodes[toNodes.Count - 1]);
									ChainedItem chainedItem = this.GetChainedItem(entity, portType);
									if (entity != null && chainedItem != null)
									{
										Point zv = Point.ZVector;
										// Only a Z-parallel item on an extendable port, or on a
										// negative port in plan mode, is moved to baseHeight
										// instead of reshaping the route.
										if (chainedItem.Vector.IsParallel(zv))
										{
											if (entity.IsExtendChainedItemNo(portType) ||
												(portType < 0 && ValleLia.Application.PlanMode))
											{
												// 延長可能つなぎ金具or止め金具による鉛直取り合い
												chainedItem.Point.Z = baseHeight;
												entity.UpdateChainedItem(chainedItem);
												chained = true;
											}
										}
									}

									// Otherwise the end node is trimmed and the vertical route
									// reversed so the pipe follows the new height.
									if (chained == false)
									{
										// 末端ノードの方向反転で位置を合わせる
										this.TrimNode(toNodes[toNodes.Count - 1]);
										// 鉛直配管を反転させる
										this.ReverseNode(t);
									}
								}
							}
                        }
                    }

                    // True for any horizontal pair that needed a shift, even when moveNodes was
                    // empty.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 配置を組んだときに、金具つなぎが処理されるかの判定
        /// </summary>
        private bool IsFittingRouteNode(ContainerNode node)
        {
            // A node that can both move and turn qualifies only if its ID is non-zero and it has
            // exactly one neighbour. A node lacking either ability always qualifies.
            if (node.Movement.CanMove() && node.Movement.CanTurn())
            {
                if (node.ID != 0)
                {
                    if ((node.ParentNodeCount + node.BranchNodeCount) == 1)
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }
		#endregion

		#region 末端位置取り・取り合いT固定つなぎ
		/// <summary>
		/// 末端位置取りにおけるT固定つなぎ処理を要するかの判定
		/// </summary>
		private bool CheckAddRouteTypeT(
			Line maxline, ContainerNode lowerEdgeNode, ContainerNode upperEdgeNode,
			List<ContainerNode> verticalRoutes, double offsetHeight, 
			ref Point ioPoint, ref int upDn
			)
		{
			int i;
			// upDn: -1 at the lower end, 1 at the upper end, 0 inside the line. ioPoint is pushed
			// offsetHeight along Z in the same direction.
			upDn = 0;

		    // Example: at maxline.S with a joint lower edge and offsetHeight 50, ioPoint.Z drops
		    // by 50 and upDn is -1.
		    if (ioPoint.IsNear(maxline.S))
		    {
		        if (lowerEdgeNode.IsJoint())
		        {
		            upDn = -1;
		            Point addZv = Point.ZVector * -offsetHeight;
		            ioPoint += addZv;
		        }
				else
				{
					return false;
				}
			}
		    else
		    {
		        if (ioPoint.IsNear(maxline.E))
		        {
		            if (upperEdgeNode.IsJoint())
		            {
	                    upDn = 1;
	                    Point addZv = Point.ZVector * offsetHeight;
	                    ioPoint += addZv;
                    }
					else
					{
						return false;
					}
                }
                else
                {
	                // For a point off the line, the nearer end decides, and that end must be a
	                // joint or have ShapeType "S".
	                if (maxline.IsOnLine(ioPoint) == false)
	                {
	                    if (maxline.S.Distance(ioPoint) < maxline.E.Distance(ioPoint))
	                    {
		                    string lower = "S";
		                    if (lowerEdgeNode.IsJoint() || (lowerEdgeNode.ShapeType == lower))
	                        {
	                            upDn = -1;
	                            Point
	                                addZv = Point.ZVector * -offsetHeight;
	                            ioPoint += addZv;
	                        }
							else
			                {
				                return false;
			                }
	                    }
	                    else
	                    {
		                    string upper = "S";
				            if (upperEdgeNode.IsJoint() || (upperEdgeNode.ShapeType == upper))
	                        {
	                            upDn = 1;
	                            Point addZv = Point.ZVector * offsetHeight;
	                            ioPoint += addZv;
                            }
							else
							{
								return false;
							}
	                    }
	                }
	                else
	                {
	                    // For a point inside the line, ioPoint and upDn stay unchanged unless the
	                    // point sits on the origin of a vertical node that is neither a route nor
	                    // a joint.
	                    for (i = 0; i < verticalRoutes.Count; i++)
	                    {
	                        if (verticalRoutes[i].IsRoute() == false && verticalRoutes[i].IsJoint() == false)
	                        {
	                            Point fp = verticalRoutes[i].Movement.OrignPoint;
	                            if (ioPoint.IsNear(fp))
	                            {
		                            // 範囲外浮き補正がついている部分で補正すると
		                            // 不正な配管となる為
		                            return false;
	                            }
	                        }
	                    }
	                }
                }
		    }
            return true;
        }
		#endregion

		#region 末端位置取り・取り合いL、取り合いT換気ダンパ固定つなぎ
		/// <summary>
		/// 末端位置取りにおけるL、T換気ダンパ固定つなぎ処理を要するかの判定
		/// </summary>
		private bool CheckAddRouteTypeL(
			Line maxline, ContainerNode upperEdgeNode, ContainerNode upperRouteNode, Point onPoint, Point mvVector, 
			ref int upDn
			)
		{
			upDn = 0;
			// The upper end must allow its parts to change; otherwise no L connection is made.
			if (upperEdgeNode.Movement.CanChangeParts() == false)
			{
				return false;
			}

			if (onPoint.IsNear(maxline.E))
			{
				// 末端ノードで接続点のため不要な処理
				if (upperEdgeNode.IsJoint())
				{
					return true;
				}

				return false;
			}
			else
			{
			    // The path from upperRouteNode to its cut node needs at least three nodes.
			    List<ContainerNode> routeNodes = this.GetNodes_ToCutLengthNode(upperRouteNode);
                if (routeNodes != null && routeNodes.Count >= 3)
                {
	                ContainerNode lowerNode = null;
					// Set before the checks below, so upDn is 1 even when a later branch returns
					// false.
					upDn = 1;

					// Reversed when needed so routeNodes[0] is the end opposite upperEdgeNode;
					// that end becomes lowerNode.
					if (routeNodes[0] == upperEdgeNode)
                    {
                        routeNodes.Reverse();
                    }

                    for (int i = 0; i < routeNodes.Count; i++)
                    {
                        if (routeNodes[i].IsRoute() == true)
						{
							Point
								prev_point = routeNodes[i].GetRoutePointOfNodeSide(routeNodes[0]);
							// maxline.S is replaced by the first route node's point on the
							// lowerNode side.
							maxline.S = prev_point;

							lowerNode = routeNodes[0];

							break;
						}
					}

					// At the new start, both ends must be joints with a single neighbour. The
					// state is backed up and the whole path moved by mvVector.
					if (onPoint.IsNear(maxline.S))
					{
						if (upperEdgeNode.IsJoint() && (upperEdgeNode.ParentNodeCount + upperEdgeNode.BranchNodeCount) == 1)
						{
							if (lowerNode.IsJoint() && (lowerNode.ParentNodeCount + lowerNode.BranchNodeCount) == 1)
							{
								if (mvVector.IsEmpty() == false)
								{
									base.Backup();
									this.MoveNode(routeNodes, mvVector);
								}
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						if (maxline.IsOnLine(onPoint) == false)
						{
							// Beyond the start, mvVector is lengthened by the distance to
							// maxline.S. E.g. a 100-long vector with onPoint 30 away becomes 130
							// long in the same direction.
							if (maxline.S.Distance(onPoint) < maxline.E.Distance(onPoint))
							{
								if (upperEdgeNode.IsJoint() && (upperEdgeNode.ParentNodeCount + upperEdgeNode.BranchNodeCount) == 1)
								{
									if (lowerNode.IsJoint() && (lowerNode.ParentNodeCount + lowerNode.BranchNodeCount) == 1)
									{
										if (mvVector.IsEmpty() == false)
										{
											Point
												moveVector = mvVector.UnitVector() * onPoint.Distance(maxline.S);
											mvVector += moveVector;
											base.Backup();
											this.MoveNode(routeNodes, mvVector);
										}
									}
									else
									{
										return false;
									}
								}
								else
								{
									return false;
								}
							}
							else
							{
								// Nearer the far end, nothing is moved; the result depends only on
								// the upper end being a joint or of shape "S".
								if (upperEdgeNode.IsJoint())
								{
									return true;
								}

								string upper = "S";
								if (upperEdgeNode.ShapeType == upper)
								{
									return true;
								}

								return false;
							}
						}
						else
						{
							// Inside the line, it succeeds only when the upper end is a joint with
							// one neighbour.
							if (upperEdgeNode.IsJoint() && (upperEdgeNode.ParentNodeCount + upperEdgeNode.BranchNodeCount) == 1)
							{
								return true;
							}

							return false;
						}
					}

					return true;
				}
				else
				{
					return false;
				}
			}
		}
		#endregion

		#region TiltNode  勾配をつけた配管や支管の移動処理

		/// <summary>
		/// 勾配をつけた配管や支管の移動処理ルートノードの場合
		/// </summary>
		private bool TiltNodes(
			ContainerNode nearNode, Point referencePosition, double grade, List<ContainerNode> selected, 
			double height, bool gradeHeightMode, 
			Dictionary<uint, double> gradeList,
			List<ContainerNode> machineNodes
			)
		{
			List<TiltForBranchNode>
				fbNodes = null;

			// 支管が無い場合、処理を戻る
			if (nearNode.BranchNodeCount == 0)
			{
		        return false;
			}

			ContainerNode
				parentNode, branchNode, target;
			Line refLine;
			double mover;

			refLine = nearNode.Movement.GetLine();
		    double gradeTemp = grade;
			// A per-node grade in gradeList, keyed by node ID, overrides the common grade.
			if (gradeList != null && gradeList.ContainsKey(nearNode.ID))
			{
				gradeTemp = gradeList[nearNode.ID];
			}
		
			parentNode = nearNode.Parent;
			branchNode = nearNode.get_Branch(0);
			// With both a parent and a first branch, the node is tilted about referencePosition.
			// If that point is an end, the cell tilt gap toward that neighbour lifts the node,
			// refLine and referencePosition together.
			if (parentNode != null && branchNode != null)
			{
				this.SetWedgeBranchRoutePoint(nearNode);

			    this.TiltNode(nearNode, referencePosition, gradeTemp);

			    target = null;
			    if (refLine.S.IsNear(referencePosition))
			    {
			        target = parentNode;
			    }
			    if (refLine.E.IsNear(referencePosition))
			    {
			        target = branchNode;
			    }
			    if (target != null)
			    {
			        double
			            tilted_gap = this.GetCellTiltGap(0, null, target, nearNode, grade, gradeList);
			        if (!IsNearZero(tilted_gap))
			        {
			            Point
			                vec = Point.ZVector * tilted_gap;
			            this.MoveNode(nearNode, vec);
			            vec = Point.ZVector * tilted_gap;
			            refLine += vec;
			            vec = Point.ZVector * tilted_gap;
			            referencePosition += vec;
			        }
				}
			}
			else
			{
				// A node missing a parent or first branch is not tilted here and is rebuilt
				// unconditionally.
				nearNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
			}

		    nearNode.FlagOr = ContainerNode.WorkFlag.Remake;
			if (gradeHeightMode)
			{
				// In grade-height mode the node is moved so referencePosition lands at height;
				// e.g. height 2500 and Z 2450 move it up 50.
				Point
					mov = Point.ZVector * (height - referencePosition.Z);
				nearNode.Movement.Move(mov);
			}
   
			Line
				nodeLine = nearNode.Movement.GetLine();
	        // mover and outer are the Z changes at the start and end compared with before; e.g. S
	        // 2000→2010 and E 2000→1990 give mover 10 and outer -10.
	        mover = nodeLine.S.Z - refLine.S.Z;
	        double outer = nodeLine.E.Z - refLine.E.Z;

	        fbNodes = new List<TiltForBranchNode>();

			// 親側の主ノードを上下して、高さ位置を合わせる
			ContainerNode parent = nearNode.GetMainNodeOfParentSide();
		    // The parent-side main node is raised by mover while the branches are processed, then
		    // lowered back further down.
		    if (parent != null)
		    {
		        Point mov = Point.ZVector * mover;
		        parent.Movement.Move(mov);
		        parent.FlagOr = ContainerNode.WorkFlag.Remake;
			}

			// 子配管に傾斜勾配を入れる
			foreach (ContainerNode cld in nearNode.Branches)
			{
				if (cld.Movement.IsRoute() == false)
		        {
		            target = cld;

		            ContainerNode organ = nearNode;
					if (nearNode.Movement.IsRoute())
					{
						if (!cld.IsWedgeNode() || nearNode.BranchNodeCount == 1)
						{
							List<ContainerNode>
								asideNodes = nearNode.GetNodesToMainNodeOfOtherNodeSide(nearNode.Parent);
							if (asideNodes != null && asideNodes.Count > 1)
							{
								target = asideNodes[asideNodes.Count - 1];
								organ = asideNodes[asideNodes.Count - 2];
							}
						}
					}
					else
					{
						List<ContainerNode>
							asideNodes = cld.GetNodesToRouteNodeOfOtherNodeSide(nearNode);
						if (asideNodes != null && asideNodes.Count > 1)
						{
							target = asideNodes[asideNodes.Count - 1];
							organ = asideNodes[asideNodes.Count - 2];
							if (target.Movement.IsRoute() == false)
							{
								target = null;
							}
						}
					}

					if (target != null)
					{
						double
							hgt = 1;
						if (target.Movement.CanChangeParts())
						{
							Point
								ctl = target.Movement.OrignPoint;
							// hgt is the target's origin projected on refLine in XY, interpolating
							// between the two end changes. With mover 10, outer -10 and hgt 0.5
							// the height is 0; without interpolation hgt 1 gives outer.
							hgt = refLine.GetProjectInterpolaterXY(ctl);
						}

						TiltNodesChild(target, ((outer - mover) * hgt) + mover, grade,
							selected, organ, gradeList, ref fbNodes, machineNodes);
					}
				}
				else
				{
					// A route branch takes the end change outer directly.
					TiltNodesChild(cld, outer, grade, selected, nearNode, gradeList, ref fbNodes, machineNodes);
				}
			}

			// 親側の主ノードを元の高さに戻し、親配管に傾斜勾配を入れる
			if (parent != null)
			{
				// After the restore, the flag is set to None, which clears Remake and any other
				// bit on the parent main node.
				Point mvd = -Point.ZVector * mover;
				parent.Movement.Move(mvd);
				parent.Flag = ContainerNode.WorkFlag.None;
			}
			// The parent side receives the start change mover.
			TiltNodesParent(nearNode, mover, grade, selected, gradeList, ref fbNodes, machineNodes);

			// 残りの支管を移動
			if (fbNodes.Count > 0)
			{
				// Deferred junctions are processed one at a time, starting with the one nearest up
				// nearNode's parent chain. Processing can add entries, so the loop runs until the
				// list is empty.
				do
				{
					// A fresh collection each pass lets the parent walk detect cycles on its own.
					ContainerNodeCollection chkNodes = new ContainerNodeCollection();
					int
						n = GetBranchNodesCount(nearNode.Parent, fbNodes, chkNodes);

					TiltForBranchNode fbNode = fbNodes[n];
					fbNodes.RemoveAt(n);

					TiltNodesChild(fbNode.node, fbNode.height, grade, selected, null, gradeList,
						ref fbNodes, machineNodes);
				} while (fbNodes.Count > 0);
			}

			ContainerNode main = nearNode.GetMainNodeOfParentSide();
			if (main != null)
			{
				// The main nodes on both sides get their points recalculated.
				main.FlagOr = ContainerNode.WorkFlag.RemakePoint;
			}
		    main = nearNode.GetMainNodeOfBranchSide();
			if (main != null)
			{
				main.FlagOr = ContainerNode.WorkFlag.RemakePoint;
			}

		    return true;
		}

		/// <summary>
		/// 親方向にたどり、支管リスト中のノードの番号を取得
		/// </summary>
		private int GetBranchNodesCount(
			ContainerNode node, List<TiltForBranchNode> forBranchNodes, ContainerNodeCollection loopNodes
			)
		{
			// Walks up the parent chain and returns the index of the first deferred entry whose
			// node, by reference, is on it. It returns 0 at the top of the chain or on a revisited
			// node, so 0 also means not found.
			if (node == null)
			{
				return 0;
			}

			if (loopNodes.Contains(node))
			{
				return 0;
			}
			loopNodes.Add(node);
			
			for (int i = 0; i < forBranchNodes.Count; i++)
			{
				if (ReferenceEquals(forBranchNodes[i].node, node))
				{
					return i;
				}
			}
			
			int count = this.GetBranchNodesCount(node.Parent, forBranchNodes, loopNodes);

			return count;
		}

        /// <summary>
        /// 子配管節点の傾斜勾配を入れる
        /// </summary>
        private void TiltNodesChild(ContainerNode targetRouteNode, ContainerNode befornode, double height)
        {
            // A zero height change needs no work.
            if (IsNearZero(height))
            {
                return;
            }

		    // ループルートか判定
		    if (!this.IsLoopRoute(targetRouteNode, befornode, height))
            {
	            // トリム配管をチェックするリスト
	            List<ContainerNode> trimList = new List<ContainerNode>();

                // 配管の移動処理
                this.TiltNodesInteractiveAndTrim(targetRouteNode, befornode, height, null, trimList);
			}
        }

		/// <summary>
		/// 子配管の節点の傾斜勾配を入れる
		/// </summary>
		private void TiltNodesChild(
			ContainerNode node, double height, double grade, List<ContainerNode> selected,
			ContainerNode befornode, Dictionary<uint, double> gradeList,
			ref List<TiltForBranchNode> forBranchNodes,
			List<ContainerNode> machineNodes
			)
		{
			// A node whose IsNone is false is not tilted again; only a non-route one gets a
			// RemakePoint flag.
			if (node.IsNone() == false)
			{
				if (node.Movement.IsRoute() == false)
				{
					// 末端配管と支管ノードは配置し直しが必要
					node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
				}
				return;
			}

			// Index of this node in the deferred list, or -1 if it is not there.
			int circle = -1;
			int i;
			for (i = 0; i < forBranchNodes.Count; i++)
			{
				if (ReferenceEquals(forBranchNodes[i].node, node))
				{
					circle = i;
					break;
				}
			}

			// A changeable non-route junction with several neighbours, reached through a port
			// above 2 with a non-zero ID, is deferred once with its height. Any other node is
			// processed now and removed from the deferred list if present.
			if ((node.Movement.IsRoute() == false) && node.Movement.CanChangeParts() &&
				((node.ParentNodeCount + node.BranchNodeCount) > 1) && befornode != null &&
				node.GetPortNo(befornode) > 2 && node.ID != 0)
			{
				if (circle < 0)
				{
					TiltForBranchNode fbNode = new TiltForBranchNode(
						node, befornode, height
					);
					forBranchNodes.Add(fbNode);
				}
			}
			else
			{
				if (circle >= 0)
				{
					forBranchNodes.RemoveAt(circle);
					node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
				}

				// 移動前の移動元高さ（水平の場合）
				double last_bs = height;

			    double gap = height;
			    ContainerNode base_c_node = null;
			    ContainerNode base_b_node = null;
			    ContainerNode base_ev_node = null;

			    this.TiltNodesChildMove(node, ref height, grade, selected, befornode, gradeList,
			        ref last_bs, ref gap, ref base_b_node, ref base_c_node, ref base_ev_node);

			    Line
					l;
				double
					st;
				double
					bs;
				// For a plain route, bs and st hold the height before and after; they differ only
				// when the node is actually tilted.
				if (node.Movement.IsRoute() && !IsModuleRouteNode(node))
				{
					bs = 0;
					st = height;
					if (selected.Contains(node) && CanTilt(node))
					{
					    double
					        g = grade;
					    if (gradeList != null && gradeList.ContainsKey(node.ID))
					    {
					        g = gradeList[node.ID];
					    }

					    // The node is tilted about the end away from befornode. E.g. S.Z 1000
					    // becomes 1020 with height 5, giving gap 25, st 1025 and bs 1000.
					    if (IsAgainstNode(node, befornode))
					    {
					        Line
					            org;
					        org = node.Movement.GetLine();
					        gap = org.S.Z;
					        bs = gap;

					        TiltNode(node, org.E, g);
					    
					        l = node.Movement.GetLine();
					        gap = l.S.Z + height - gap;

					        l = node.Movement.GetLine();
					        st = l.S.Z + height;
					    }
					    else
					    {
					        Line
					            org;
					        org = node.Movement.GetLine();
					        gap = org.E.Z;
					        bs = gap;

					        TiltNode(node, org.S, g);
					    
					        l = node.Movement.GetLine();
					        gap = l.E.Z + height - gap;

					        l = node.Movement.GetLine();
					        st = l.E.Z + height;
					    }


					    // A further cell tilt gap between befornode and this node moves it again
					    // and adds to gap.
					    double
					        tlt_gap = GetCellTiltGap(0, null, befornode, node, grade, gradeList);
					    if (!IsNearZero(tlt_gap))
					    {
					        Point
					            vec = Point.ZVector * tlt_gap;
					        this.MoveNode(node, vec);
					        gap += tlt_gap;
					    }
					}

					if (base_ev_node != null)
					{
						// When the base node cannot be tilted as a junction, or is selected, it is
						// queued in machineNodes if that list is given. Otherwise the height
						// change is undone on the following nodes.
						if (!CanTiltJunction(base_ev_node) || selected.Contains(base_ev_node))
						{
							if (machineNodes != null)
							{
								machineNodes.Add(base_ev_node);
							}
							else
							{
								if (IsNearValue(st, bs) == false)
								{
									List<ContainerNode> trimList = new List<ContainerNode>();

									// 勾配を伝える処理
									List<ContainerNode> nodeinpList = node.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(base_c_node);

									// Collects nodes from the start of the chain up to the first
									// vertical route or route already marked for remaking.
									for (i = 0; i < nodeinpList.Count; i++)
									{
										if (nodeinpList[i].Movement.IsRoute() == false ||
											((nodeinpList[i].Movement.IsVertical() == false) && (nodeinpList[i].IsOnRemake() == false)))
										{
											trimList.Add(nodeinpList[i]);
										}
										else
										{
											break;
										}
									}

									if (trimList.Count > 0)
									{
										Point
											mov = Point.ZVector * (bs - st);
										foreach (ContainerNode n in trimList)
										{
											this.MoveNode(n, mov);
										}
										trimList[trimList.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakePoint;
									}
								}
							}
							return;
						}
					}
				}

				// 子配管に傾斜勾配を入れる
				if (node.BranchNodeCount > 0)
				{
					foreach (ContainerNode cld in node.Branches)
					{
						if (cld.Movement.IsRoute() == false)
						{
							ContainerNode target;
							ContainerNode organ;
							target = cld;
							organ = node;
							// 配置なら
							if (node.Movement.IsRoute())
							{
								// 支管なら末端の配管まで戻し、末端の配管を基準にする
								if (cld.IsWedgeNode() == false || node.BranchNodeCount == 1)
								{
									List<ContainerNode>
										top = node.GetNodesToMainNodeOfOtherNodeSide(node.Parent);
									if (top != null && top.Count > 1)
									{
										target = top[top.Count - 1];
										organ = top[top.Count - 2];
									}
								}
							}
							else
							{
								List<ContainerNode>
									top = cld.GetNodesToRouteNodeOfOtherNodeSide(node);
								if (top != null && top.Count > 1)
								{
									target = top[top.Count - 1];
									organ = top[top.Count - 2];
									if (target.Movement.IsRoute() == false)
									{
										target = null;
									}
								}
							}

							if (target != null)
							{
								double
									hgt = 1;
								if (target.Movement.CanChangeParts())
								{
									Point
										ctl = target.Movement.OrignPoint;
									l = node.Movement.GetLine();
									// Interpolates between last_bs and gap along this node's
									// current line, as in TiltNodes.
									hgt = l.GetProjectInterpolaterXY(ctl);
								}

							    TiltNodesChild(target, ((gap - last_bs) * hgt) + last_bs, grade, selected, organ, gradeList,
									ref forBranchNodes, machineNodes);
							}
						}
						else
						{
							if (!node.Movement.CanChangeParts())
							{
								if (selected.Contains(cld) && base_b_node != null)
								{
									// A new gap from the cell step also carries over to later
									// children and to the parent call below.
									gap = this.GetHeightbyCellStep(node, base_b_node, cld, grade, gradeList);
								}
							}
							TiltNodesChild(cld, gap, grade, selected, node, gradeList,
								ref forBranchNodes, machineNodes);
						}
					}
				}
				if (node.Movement.CanChangeParts() == false)
				{
					// 親配管の段差から高さを求める
					ContainerNode target = node.Parent;
					if (target != null && target.Movement.IsRoute() && selected.Contains(target))
					{
						if (base_b_node != null)
						{
							// A selected parent route on an unchangeable node gets its height from
							// the cell step between node and base_b_node.
							gap = this.GetHeightbyCellStep(node, base_b_node, target, grade, gradeList);
						}
					}
				}
				// 親配管に傾斜勾配を入れる
				TiltNodesParent(node, gap, grade, selected, gradeList, ref forBranchNodes, machineNodes);
			}
		}


		#endregion
		#endregion
	}
}
