/*
 * Splits duct fittings inside the container's node graph into several smaller fittings: elbows
 * into shorter elbows, S-curves into two elbows, and hoppers into a chain of shorter hoppers. Each
 * public method walks the given entities, finds the matching ContainerNode, cuts the route with
 * DivideNode or BetweenNode, moves or rotates the new route segments, and rebuilds joints with
 * CreateJoint. A gasket found next to a fitting is carried onto the new division. Every method
 * calls Backup before changing the graph and finishes with a single CreateParts over all changes.
 * An early false return skips that final CreateParts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 設備コンテナ
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// ダクトのエルボを指定された角度で分割
		/// </summary>
		/// <param name="entities">対象設備</param>
		public bool ElbowToElbows(DbEntities entities, double divAngle, int divCount, bool rev)
		{
			// Collects every route segment created for every processed elbow, so the inversion
			// check after CreateParts can cover all of them.
			List<ContainerNode> createdNodes = new List<ContainerNode>();
			foreach (DbEntity entity in entities.Values)
			{
				DuctJoint ductJoint = entity as DuctJoint;
				if (ductJoint != null)
				{
					// Only elbows allowed to divide, with at least two connections and a readable
					// CurvatureAdjust value, are split. Other entities are skipped without error.
					if (ductJoint.CanDividAndJoinElbow(true))
					{
						ContainerNode node = GetNode(entity.ID);
						if (node != null)
						{
							if (node.ParentNodeCount + node.BranchNodeCount >= 2)
							{
								string angleAdjust = null;
								if (ductJoint.GetParameter("CurvatureAdjust", ref angleAdjust))
								{
									// The original curvature adjustment; every rebuilt joint must
									// report this same value or the split is rejected.
									double adjustAngle = StringConvert.ToDouble(angleAdjust);
									double angle = divAngle;
									int divideCount = divCount;
									// A positive divCount fixes the number of pieces and derives
									// the angle, e.g. 90 / 3 = 30 degrees. Otherwise divAngle is
									// used and the count is rounded up, e.g. 90 / 40 = 2.25 gives
									// 3 pieces.
									if (divCount > 0)
										angle = ductJoint.ElbowAngle / divCount;
									else
										divideCount = (int)Calc.RoundUp(ductJoint.ElbowAngle / divAngle, 0);

									// Rejects a piece angle that equals or exceeds the whole
									// elbow, e.g. 60 degrees on a 45 degree elbow, with the error
									// in the else branch.
									if ((Angle.IsNear(ductJoint.ElbowAngle, angle) || ductJoint.ElbowAngle < angle) == false)
									{
										// If the elbow has no parent-side route, branch 0 plays
										// the parent role and branch 1 becomes the opposite side.
										List<ContainerNode> parentNodes = node.GetNodesToRouteNodeOfParentSide();
										List<ContainerNode> testNodes = node.GetNodesToRouteNodeOfBranchSide(0);
										if (parentNodes == null)
										{
											parentNodes = testNodes;
											testNodes = node.GetNodesToRouteNodeOfBranchSide(1);
										}

										if (parentNodes == null || testNodes == null || parentNodes.Count < 1 || testNodes.Count < 1)
										{
											return false;
										}

										// The indexer node is the route node next to the elbow,
										// where the cuts are made. The node before it in the list,
										// if present, may be a gasket.
										ContainerNode indexerNode = parentNodes[parentNodes.Count - 1];
										Gasket gasket = null;
										if (parentNodes.Count > 1)
										{
											var gasketNode = parentNodes[parentNodes.Count - 2];
											gasket = FindFacilityEntity(gasketNode) as Gasket;
										}

										short portNo = 1;
										// portNo is the elbow port that faces the indexer node.
										if (!Object.ReferenceEquals(node.GetRouteNodeOfPortNoSide(1), indexerNode))
										{
											portNo = 2;
										}

										short ductPortNo = (short)((portNo == 1) ? 2 : 1);

										Size size = ductJoint.get_ChainedItem(2).Size;
										bool isSameTable = ductJoint.get_ChainedItem(1).Size.IsEquals(size, Size.GetSizeTable(DocumentSettings));
										// Cutting switches to the opposite side when both ports
										// share a size and rev is set, or when the sizes differ
										// and the port facing the indexer is narrower. With
										// differing sizes, cutting therefore starts from the wider
										// end.
										if ((isSameTable && rev) || (isSameTable == false && ductJoint.get_ChainedItem(portNo).Size.W < ductJoint.get_ChainedItem(ductPortNo).Size.W))
										{
											indexerNode = testNodes[testNodes.Count - 1];
											if (testNodes.Count > 1)
											{
												var gasketNode = testNodes[testNodes.Count - 2];
												gasket = FindFacilityEntity(gasketNode) as Gasket;
											}
										}

										// The port is recomputed because the indexer node may have
										// just switched sides.
										portNo = 1;
										if (!Object.ReferenceEquals(node.GetRouteNodeOfPortNoSide(1), indexerNode))
										{
											portNo = 2;
										}

										short otherPortNo = (short)((portNo == 1) ? 2 : 1);

										FacilityEntity entity2 = FindFacilityEntity(indexerNode);
										bool isDifferentSizeTableWH = false;
										if ((entity2 != null) && (entity2.get_ChainedItem(1) != null))
										{
											var size2 = entity2.get_ChainedItem(1).Size;
											// When the elbow port size does not match the
											// adjoining entity's port 1 size, each target size is
											// later built with W and H swapped.
											isDifferentSizeTableWH = !(ductJoint.get_ChainedItem(portNo).Size.IsEquals(size2, Size.GetSizeTable(DocumentSettings)));
										}

										Point orignPoint = default(Point);
										Point indexerPoint = default(Point);
										Point moveVector = default(Point);
										Matrix echange = default(Matrix);
										double r = 0.0;

										// The straight edge lengths are saved and then zeroed on
										// the original elbow. They are put back only on the two
										// outermost joints: the first new joint gets the portNo
										// edge and the remaining elbow gets the other edge.
										double[] edges = new double[2] { 0.0, 0.0 };
										angleAdjust = "";
										ductJoint.GetParameter("EdgeLength1", ref angleAdjust);
										edges[0] = StringConvert.ToDouble(angleAdjust);

										angleAdjust = "";
										ductJoint.GetParameter("EdgeLength2", ref angleAdjust);
										edges[1] = StringConvert.ToDouble(angleAdjust);

										// Supplies the first cut origin, the step direction, the
										// step length r and the rotation per piece. If it fails,
										// this elbow is left unchanged and the loop moves to the
										// next entity.
										if (ductJoint.GetDividElbowPointAndMatrix(portNo, angle, edges, ref orignPoint, ref moveVector, ref r, ref echange))
										{
											Backup();
											ductJoint.ClearFabricate();

											var workIdList = new List<ContainerNode>();

											Size toSize = null;
											string rad = null;
											ductJoint.GetParameter("CurveRadiusOfInsideAdjust", ref rad);

											double radOfOutside = 0.0;
											double radOfInside = 0.0;
											ductJoint.SetParameter("EdgeLength1", "0.0");
											ductJoint.SetParameter("EdgeLength2", "0.0");

											// Makes divideCount - 1 cuts. Each cut splits off one
											// piece, and the original elbow node keeps the last
											// piece.
											for (int i = 0; i < (divideCount - 1); i++)
											{
												if (isSameTable == false)
												{
													if (ductJoint.GetDivideElbowParameters(portNo, indexerNode, angle, ref orignPoint, ref indexerPoint, ref moveVector, ref r, ref echange, ref toSize, ref radOfOutside, ref radOfInside) == false)
													{
														return false;
													}
												}
												Point point = moveVector * r;
												Point point2 = orignPoint + point;
												// Stops cutting early once the next cut point no
												// longer lies on the indexer segment.
												if (indexerNode.Movement.IsOnLine(point2) == false)
												{
													break;
												}
												ContainerNode newContainerNode = DivideNode(indexerNode, point2);
												newContainerNode.Movement.Set(node.Movement.ReverseFlag);
												DbEntity newTagEntity = CreateEntity(entity);
												newContainerNode.ID = newTagEntity.ID;
												// nextNode is the route segment between the new
												// joint and the original elbow. It is rotated into
												// the next piece's direction.
												ContainerNode nextNode = GetBetweenRouteNode(newContainerNode, node);
												if (nextNode == null)
												{
													return false;
												}
												createdNodes.Add(nextNode);

												// The gasket notch is moved onto the first division
												// only; clearing the gasket keeps later divisions
												// from repeating it.
												if (gasket != null)
												{
													var divideNode = GetBetweenNodes(node, newContainerNode);
													ReplaceNotchToDivideNode(divideNode, gasket.ID);
													gasket = null;
												}

												FacilityEntity entity3 = FindFacilityEntity(nextNode);
												if (entity3 != null)
													SetCommonAttribute(entity3, ductJoint);
												// Rotates the segment about the cut point: translate
												// it to the origin, apply the per-piece rotation,
												// then translate it back.
												Point vector = -point2;
												nextNode.Movement.Move(vector);
												nextNode.Movement.Rotate(echange);
												nextNode.Movement.Move(point2);

												if (isSameTable == false)
												{
													if (toSize != null)
													{
														var cloneToSize = toSize.Clone();
														if (isDifferentSizeTableWH)
															cloneToSize.SwapWHSize();
														nextNode.WorkSize.Clear();
														nextNode.SetWorkSize(cloneToSize);
													}
												}

												// Defaults to a value that differs from the
												// original, so a joint that cannot be found or has
												// no CurvatureAdjust also counts as a mismatch and
												// aborts.
												double sizeTableAdjust = (adjustAngle + 1.0);
												CreateJoint(newContainerNode);
												var newDuctJoint = FindEntity(newContainerNode.ID) as DuctJoint;
												if (newDuctJoint != null)
												{
													string attgle = null;
													if (newDuctJoint.GetParameter("CurvatureAdjust", ref attgle))
														sizeTableAdjust = StringConvert.ToDouble(attgle);
													if (i == 0)
													{
														double val = edges[portNo - 1];
														if (val > 0.0)
														{
															string propertyName = "EdgeLength";
															newDuctJoint.SetParameter(propertyName + portNo.ToString(), val.ToString());
														}
													}
												}
												if (sizeTableAdjust != adjustAngle)
												{
													Message.Stock.Error("曲率が維持できないため、分割できません。");

													return false;
												}

												if (isSameTable == false)
												{
													newDuctJoint.SetParameter("CurvatureAdjust", "0");
													newDuctJoint.SetParameter("CurveRadiusOfInsideAdjust", rad);
													string propertyName = "CurveRadiusOfOutsideAdjust";
													newDuctJoint.SetParameter(propertyName, radOfOutside.ToString());
												}

												// After trimming, the step direction is rotated for
												// the next piece. With equal sizes the next origin
												// is one more step of length r along that direction.
												// With differing sizes it is the point from
												// GetDivideElbowParameters. Cutting then continues
												// on the segment just rotated.
												SetOrignPoint(node, false);
												TrimNode(node);
												moveVector.op_MultiplicationAssignment(echange);
												orignPoint = isSameTable ? (point2 + moveVector * r) : indexerPoint;
												indexerNode = nextNode;
												// Keeps only the last iteration's new joint, segment
												// and original elbow node, for use in the repair
												// below.
												workIdList.Clear();
												workIdList.Add(newContainerNode);
												workIdList.Add(nextNode);
												workIdList.Add(node);
											}

											// Same default-mismatch idea as in the loop, applied
											// to the joint rebuilt on the original elbow node.
											double tagAdjust = adjustAngle + 1.0;
											CreateJoint(node);
											var tagDuctJoint = FindEntity(node.ID) as DuctJoint;
											if (tagDuctJoint != null)
											{
												string angle2 = null;
												if (tagDuctJoint.GetParameter("CurvatureAdjust", ref angle2))
												{
													tagAdjust = StringConvert.ToDouble(angle2);
												}
											}
											if (tagAdjust != adjustAngle)
											{
												// A curvature mismatch on the last piece cannot be
												// repaired with only two pieces, or when no cut was
												// made.
												if (divideCount == 2 || workIdList.Count < 3)
												{
													Message.Stock.Error("曲率が維持できないため、分割できません。");
													return false;
												}

												// Finds the route from the original elbow node that
												// passes through the last created segment, trying
												// branch 0 and then branch 1.
												List<ContainerNode> divideWorkNodes = workIdList[2].GetNodesToRouteNode(0);
												if (divideWorkNodes == null || divideWorkNodes.Contains(workIdList[1]) == false)
												{
													divideWorkNodes = workIdList[2].GetNodesToRouteNode(1);
													if (divideWorkNodes == null || divideWorkNodes.Contains(workIdList[1]) == false)
													{
														divideWorkNodes = null;
													}
												}

												if (divideWorkNodes != null)
												{
													if (divideWorkNodes.Count > 1)
													{
														var ganode = divideWorkNodes[divideWorkNodes.Count - 1];
														var ganode2 = divideWorkNodes[divideWorkNodes.Count - 2];
														// Extends the list node by node across branching
														// nodes until it reaches the last created joint,
														// revisits a node, or runs out of nodes.
														var ganode3 = ganode.GetNodeToBranchingNodeOfOtherNodeSide(ganode2);
														if (ganode3 != null)
														{
															while (divideWorkNodes.Contains(ganode3) == false)
															{
																divideWorkNodes.Add(ganode3);
																if (Object.ReferenceEquals(ganode3, workIdList[0]))
																	break;

																var ganode4 = ganode;
																ganode = ganode3;
																ganode3 = ganode3.GetNodeToBranchingNodeOfOtherNodeSide(ganode4);
																if (ganode3 == null)
																	break;
															}
														}
													}

													// Removes the collected nodes between the original
													// elbow and the last created joint, then re-trims
													// the original elbow.
													if (divideWorkNodes.Count > 2)
													{
														divideWorkNodes.Reverse();
														RemoveNodes(divideWorkNodes);
														SetOrignPoint(node, false);
														TrimNode(node);
													}
												}
											}

											if (isSameTable == false)
											{
												if (tagDuctJoint == null)
												{
													Message.Stock.Error("曲率が維持できないため、分割できません。");
													return false;
												}
												tagDuctJoint.SetParameter("CurvatureAdjust", "0");
												tagDuctJoint.SetParameter("CurveRadiusOfInsideAdjust", rad);
												string propertyName = "CurveRadiusOfOutsideAdjust";
												tagDuctJoint.SetParameter(propertyName, radOfInside.ToString());
											}

											if (tagDuctJoint != null)
											{
												double val2 = edges[otherPortNo - 1];
												if (val2 > 0.0)
												{
													string propertyName = "EdgeLength";
													tagDuctJoint.SetParameter(propertyName + otherPortNo.ToString(), val2.ToString());
												}
											}
										}
									}
									else
									{
										Message.Stock.Error("分割元のエルボより大きい角度が入力されています。");

										return false;
									}
								}
							}
						}
					}
				}
			}

			// Parts are rebuilt once for all elbows. Any created segment that produced an inverted
			// duct route turns the whole call into a failure.
			CreateParts(0, null);
			foreach (ContainerNode createdNode in createdNodes)
			{
				Duct duct = FindFacilityEntity(createdNode.ID) as Duct;
				if (duct != null)
				{
					if (duct.IsInversionRoute())
					{
						Message.Stock.Error("曲率が維持できないため、分割できません。");
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// ダクトのSカーブをエルボに分割
		/// </summary>
		/// <param name="entities">対象設備</param>
		public bool ScurveToElbows(DbEntities entities)
		{
			// The gasket settings are saved here because they are changed temporarily below and
			// must be restored on every exit.
			bool isGasketEnabled = DrawingSettings.GetBoolean("StaticSettings.Facility.Gasket", false);
			double gasketLength = DrawingSettings.GetDouble("StaticSettings.Facility.GasketLength", 5.0);

			foreach (DbEntity entity in entities.Values)
			{
				DuctJoint ductJoint = entity as DuctJoint;
				if (ductJoint != null)
				{
					if (ductJoint.CanDividScurve())
					{
						string length = null;
						if (ductJoint.GetParameter("Length", ref length))
						{
							double lengthValue = StringConvert.ToDouble(length);
							if ((ductJoint.get_ChainedItem(1) != null) && (ductJoint.get_ChainedItem(2) != null))
							{
								// Copies of both port items are kept because moving and rebuilding
								// the node changes the joint's own chained items.
								var item = ductJoint.get_ChainedItem(1);
								ChainedItem item2 = new ChainedItem();
								item2.Copy(item);
								item = ductJoint.get_ChainedItem(2);
								ChainedItem item3 = new ChainedItem();
								item3.Copy(item);
								ContainerNode node = GetNode(entity.ID);
								if (node != null)
								{
									if (node.ParentNodeCount + node.BranchNodeCount >= 2)
									{
										double sAngle = 0.0;
										double sLength = 0.0;
										Point center = default(Point);
										if (ductJoint.GetScurveAngleAndCenterLength(ref sAngle, ref sLength, ref center, true))
										{
											// Snaps the S-curve angle up to a 5 degree step, e.g.
											// 37.2 gives 7.44 steps, rounded up to 8, which is 40
											// degrees. The angle is capped at 90.
											sAngle = (Calc.RoundUp(sAngle / 5.0, 0) * 5.0);
											if (sAngle > 90.0)
											{
												sAngle = 90.0;
											}
											short port = 2;
											Point moveVector = default(Point);
											Point orignPoint = node.Movement.OrignPoint;
											// The origin's end decides both the move direction,
											// half the fitting length back along that port's
											// vector, and the port side searched for neighbouring
											// nodes. The reverse flag can flip the port.
											if (item2.Point.IsNear(orignPoint))
											{
												moveVector = -item2.Vector * (lengthValue * 0.5);
												if (node.Movement.ReverseFlag)
													port = 1;
											}
											else
											{
												moveVector = -item3.Vector * (lengthValue * 0.5);
												port = (node.Movement.ReverseFlag == false) ? (short)1 : port;
											}
											List<ContainerNode> nodes = node.GetNodesOfPortNoSide(port);
											if (nodes != null)
											{
												// A split needs at least two nodes on that side.
												// nodes[1] may be a gasket.
												if (nodes.Count > 1)
												{
													var gasketNode = nodes[1];
													var gasket = FindFacilityEntity(gasketNode) as Gasket;
													Backup();
													// The fitting node is moved half its length, and a
													// new node is inserted between it and the port side.
													// The segment between the two nodes becomes the
													// middle leg.
													MoveNode(node, moveVector);
													TrimNode(node);
													List<ContainerNode> newConnectNodes = null;
													ContainerNode node3 = BetweenNode(node, nodes, newConnectNodes, true);
													node3.Movement.Set(node.Movement.ReverseFlag);
													ContainerNode node4 = GetBetweenRouteNode(node3, node);
													node4.WorkID = entity.ID;
													ValleLia.Math.Line line = node4.Movement.GetLine();
													Point point = line.Middle;
													// The middle leg is rotated about its midpoint by
													// -(90 - sAngle), e.g. -50 degrees for a 40 degree
													// S-curve, using the rotation built around the
													// S-curve center.
													Matrix matrix = Matrix.RotationV(center, -(90.0 - sAngle));
													Point vector = -point;
													node4.Movement.Move(vector);
													node4.Movement.Rotate(matrix);
													node4.Movement.Move(point);
													SetOrignPoint(node3);
													TrimNode(node3);
													SetOrignPoint(node);
													TrimNode(node);
													DuctJoint joint = CreateJoint(node) as DuctJoint;
													if (joint != null)
													{
														if ((joint.IsElbow()) && (joint.get_ChainedItem(1) != null) && (joint.get_ChainedItem(2) != null))
														{
															line = node4.Movement.GetLine();
															double length3 = (double)(line.Length() * 0.5);
															// When neither new port points like the old port 1,
															// the contact length is measured along the old port
															// 2 item. Otherwise it is measured along port 1,
															// from the port point to the projection of the new
															// origin.
															if (((joint.get_ChainedItem(1).Vector.IsSameDirection(item2.Vector) == false) && (joint.get_ChainedItem(2).Vector.IsSameDirection(item2.Vector) == false)))
															{
																Point maxPointOfContact = item3.Project(node.Movement.OrignPoint);
																lengthValue = (double)(item3.Point.Distance(maxPointOfContact));
															}
															else
															{
																Point point5 = item2.Project(node.Movement.OrignPoint);
																lengthValue = (double)(item2.Point.Distance(point5));
															}
															Point moveDirection = default(Point);
															double distanceOfContact;
															// Compares half the middle leg with the contact
															// length; the shorter one is the contact distance,
															// and the difference becomes the edge length. For
															// example, half-leg 100 and contact 150 give contact
															// 100 and edge 50 along the port 1 vector. Half-leg
															// 200 and contact 150 give contact 150 and edge 50
															// along the leg.
															if (length3 < lengthValue)
															{
																moveDirection = item2.Vector;
																distanceOfContact = length3;
																length3 = lengthValue - length3;
															}
															else
															{
																moveDirection = node4.Movement.Vector;
																distanceOfContact = (double)lengthValue;
																length3 -= lengthValue;
															}
															double elbowRadiusByContactLength = joint.GetElbowRadiusByContactLength(distanceOfContact);
															// Subtracts half of the port 1 size Value1 from the
															// radius at the contact point before it is converted
															// into a curvature adjustment.
															elbowRadiusByContactLength = (double)(elbowRadiusByContactLength - (joint.get_ChainedItem(1).Size.Value1 * 0.5));
															Size fromSize = joint.get_ChainedItem(2).Size;
															Size toSize = joint.get_ChainedItem(1).Size;
															double curveRadiusByContactRadius = (double)(joint.GetElbowInsIdeRadiusToCurve(toSize.Value1, fromSize.Value1, elbowRadiusByContactLength));
															joint.SetParameter("CurvatureAdjust", curveRadiusByContactRadius.ToString());
															string r = null;
															// The value is read back; if the joint did not keep
															// it, the split fails and the saved gasket settings
															// are restored first.
															if (joint.GetParameter("CurvatureAdjust", ref r))
															{
																double tValue = (double)(StringConvert.ToDouble(r));
																if ((Calc.IsNearValue(curveRadiusByContactRadius, tValue) == false))
																{
																	Message.Stock.Error("フランジ位置が維持できないため、分割できません。");
																	DrawingSettings.set_Boolean("StaticSettings.Facility.Gasket", isGasketEnabled);
																	DrawingSettings.set_Double("StaticSettings.Facility.GasketLength", gasketLength);
																	return (false);
																}
															}
															// The inserted node gets a copy of the adjusted
															// joint, so both elbows start from the same
															// curvature.
															node3.ID = CreateEntity(joint).ID;
															DuctJoint item4 = CreateJoint(node3) as DuctJoint;
															int jointCount = 0;
															// Puts the edge length on whichever port of each of
															// the two elbows is parallel to the move direction.
															// At most two joints are visited.
															while (joint != null)
															{
																if ((joint.get_ChainedItem(1) != null) && moveDirection.IsParallel(joint.get_ChainedItem(1).Vector))
																{
																	joint.SetParameter("EdgeLength1", length3.ToString());
																}
																else if ((joint.get_ChainedItem(2) != null) && moveDirection.IsParallel(joint.get_ChainedItem(2).Vector))
																{
																	joint.SetParameter("EdgeLength2", length3.ToString());
																}
																if (joint.ID == item4.ID)
																{
																	break;
																}
																joint = item4;
																jointCount += 1;
																if (jointCount >= 2)
																{
																	break;
																}
															}
															if (gasket != null)
															{
																// Re-adds the gasket at the far port-side node, with
																// the gasket setting forced on at the old gasket's
																// length. The NewEntity flag is set only for the
																// duration of AddNotchNode.
																PartsSubSet parent = FindEntity(node3.PartsSubSetID) as PartsSubSet;
																if (parent != null)
																{
																	DrawingSettings.set_Boolean("StaticSettings.Facility.Gasket", true);
																	DrawingSettings.set_Double("StaticSettings.Facility.GasketLength", gasket.Length);
																	node3.FlagOr = ContainerNode.WorkFlag.NewEntity;
																	AddNotchNode(nodes[nodes.Count - 1], parent, 0, null, node3, null, null, false);
																	node3.FlagXor = ContainerNode.WorkFlag.NewEntity;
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
						}
					}
				}
			}

			// CreateParts runs with the gasket setting off, and then both saved settings are
			// restored.
			DrawingSettings.set_Boolean("StaticSettings.Facility.Gasket", false);
			CreateParts(0, null);
			DrawingSettings.set_Boolean("StaticSettings.Facility.Gasket", isGasketEnabled);
			DrawingSettings.set_Double("StaticSettings.Facility.GasketLength", gasketLength);
			return true;
		}

		/// <summary>
		/// ホッパーを指定された数で分割
		/// </summary>
		/// <param name="entities">対象設備</param>
		public bool HopperToHoppers(DbEntities entities, int divCount)
		{
			// Only hoppers with at least two connections and a readable Length are split.
			foreach (DbEntity entity in entities.Values)
			{
				DuctJoint ductJoint = entity as DuctJoint;
				if (ductJoint != null)
				{
					if (ductJoint.IsHopper())
					{
						var node = GetNode(entity.ID);
						if (node != null)
						{
							if (node.ParentNodeCount + node.BranchNodeCount >= 2)
							{
								string length = null;
								if (ductJoint.GetParameter("Length", ref length))
								{
									double lengthValue = StringConvert.ToDouble(length);
									if ((ductJoint.get_ChainedItem(1) != null) && (ductJoint.get_ChainedItem(2) != null))
									{
										var item = ductJoint.get_ChainedItem(1);
										ChainedItem item2 = new ChainedItem();
										item2.Copy(item);
										item = ductJoint.get_ChainedItem(2);
										ChainedItem item3 = new ChainedItem();
										item3.Copy(item);
										Backup();
										Point orignPoint = node.Movement.OrignPoint;

										// The split assumes the node origin lies at port 1; any
										// other layout aborts the whole call.
										if (item2.Point.IsNear(orignPoint) == false)
										{
											return false;
										}

										// When the two port normals are not parallel, the port 1
										// size is swapped so that its W and H line up with port 2.
										if ((item2.Normal.IsParallel(item3.Normal) == false))
											item2.Size.Copy(item2.SwapRectDuctSize());

										double dividedLength = (double)divCount;
										// Each piece's length is rounded down to a multiple of 5,
										// e.g. 1000 mm in 3 pieces gives 333.3 / 5 = 66.67, which
										// becomes 66, so 330.
										double tag = (double)(Calc.RoundDown(lengthValue / dividedLength / 5.0, 0) * 5.0);

										ContainerNode divideNode = null;
										List<ContainerNode> nodes = node.GetNodesOfPortNoSide(2);
										if (nodes != null && nodes.Count >= 2)
										{
											ContainerNode node3 = nodes[nodes.Count - 1];
											Gasket gasket = null;
											if (nodes.Count > 2)
											{
												gasket = FindFacilityEntity(nodes[1]) as Gasket;
											}

											double sizeWLength = item2.Size.W - item3.Size.W;
											// The width and height drop per piece are rounded the
											// same way, e.g. W 600 to 300 in 3 pieces gives a step
											// of 100.
											double adjustWLength = (double)(Calc.RoundDown(sizeWLength / dividedLength / 5.0, 0) * 5.0);

											double sizeHLength = item2.Size.H - item3.Size.H;
											double adjustHLength = (double)(Calc.RoundDown(sizeHLength / dividedLength / 5.0, 0) * 5.0);

											Point translation = item3.YVector;
											Point vector = item2.Point - item3.Point;
											double distance = vector.ComponentsOfVector(translation);

											vector = item2.Point - item3.Point;
											double normalDistance = vector.ComponentsOfVector(item3.Normal);

											// The port offset along the Y vector and along the
											// normal is spread over the pieces in proportion to
											// the size step. When the size does not change in that
											// direction, it is spread in proportion to the piece
											// length instead.
											double translationHeight = Calc.IsNearZero(sizeWLength) ? ((distance * tag) / lengthValue) : ((distance * adjustWLength) / sizeWLength);
											double height2 = Calc.IsNearZero(sizeHLength) ? ((normalDistance * tag) / lengthValue) : ((normalDistance * adjustHLength) / sizeHLength);

											Size moveSize = item2.Size.Clone();

											// The original hopper becomes the first piece. Copies
											// made later in the loop start from this shortened
											// length.
											ductJoint.SetParameter("Length", tag.ToString());
											node.FlagOr = ContainerNode.WorkFlag.RemakeSize;

											Point point3 = node3.GetRoutePointOfNodeSide(node);
											// The offset starts as the vector from the neighbour's
											// route point to the hopper origin and grows by one
											// per-piece shift each cut, so later pieces are moved
											// further.
											Point moveOffset = node.Movement.OrignPoint - point3;

											Point point6 = item3.Normal * height2;
											Point point = -((item3.YVector * translationHeight) + point6);

											int gasketNo = 1;
											// Makes divCount - 1 cuts. Each cut shrinks the size
											// by one step and removes one piece length from the
											// remaining length.
											while (gasketNo < divCount)
											{
												Size tagSize = moveSize.Clone();

												tagSize.W -= adjustWLength;
												tagSize.H -= adjustHLength;
												tagSize.WOutside -= adjustWLength;
												tagSize.HOutside -= adjustHLength;
												lengthValue -= (double)tag;

												Point moveVector = item2.Vector * tag;
												Point vector4 = point3 - moveVector;
												// A cut point beyond the neighbour segment ends the
												// loop, and the method then returns false.
												if (node3.Movement.IsOnLine(vector4) == false)
												{
													node3 = null;
													break;
												}

												divideNode = DivideNode(node3, vector4);
												divideNode.ID = CreateEntity(ductJoint).ID;

												divideNode.Movement.Set(node.Movement.ReverseFlag);
												SetMovement(divideNode, "FlexibleNode");

												ContainerNode fromNode = GetBetweenRouteNode(divideNode, node);
												if (fromNode == null)
												{
													node3 = null;
													break;
												}

												// Unlike the elbow split, the gasket notch is moved
												// onto every division.
												if (gasket != null)
												{
													var divideNode2 = GetBetweenNodes(node, divideNode);
													ReplaceNotchToDivideNode(divideNode2, gasket.ID);
												}

												FacilityEntity fe = FindFacilityEntity(fromNode);
												if (fe != null)
													SetCommonAttribute(fe, ductJoint);
												moveOffset += point;
												MoveNode(fromNode, moveOffset);
												MoveNode(divideNode, moveOffset);

												fromNode.WorkSize.Clear();
												fromNode.SetWorkSize(tagSize);
												divideNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
												fromNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;

												moveSize = tagSize;
												node = divideNode;

												// When the cut consumed the whole neighbour segment,
												// the next route node past it becomes the segment to
												// cut.
												if (Object.ReferenceEquals(fromNode, node3))
												{
													node3 = null;
													var gasketRoute = GetRouteNodes_OtherRouteNode(divideNode, fromNode);
													if ((gasketRoute != null) && (gasketRoute.Count > 1))
													{
														node3 = gasketRoute[gasketRoute.Count - 1];
													}
												}

												if (node3 == null)
													return false;

												point3 = node3.GetRoutePointOfNodeSide(divideNode);

												gasketNo++;
											}

											if ((node3 == null) || (divideNode == null))
											{
												return false;
											}

											// The last piece takes the remaining length, e.g. 1000
											// - 2 * 330 = 340.
											DuctJoint joint = FindEntity(divideNode.ID) as DuctJoint;
											if (joint != null)
											{
												joint.SetParameter("Length", lengthValue.ToString());
											}
										}
									}
								}
							}
						}
					}
				}
			}

			CreateParts(0, null);
			return true;
		}

		/// <summary>
		/// 指定されたダクト接続が、経路となっているか調査
		/// </summary>
		public bool IsModuleByAroundRoute(DbEntity entity)
		{
			// Looks up the entity's container node and reports whether it is a module node and a
			// route node.
			bool test = IsModuleNodeAndRouteNode(GetNode(entity.ID));
			return test;
		}
	}
}
