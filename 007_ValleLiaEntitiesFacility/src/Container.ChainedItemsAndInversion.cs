/*
 * Works out how ducts and fittings meet. It finds the connection items on both sides of a
 * route-to-fitting pair and the extra straight length a route needs after a move or inversion. It
 * also picks the notch and packing parts for a joint, finds the facility entity a node belongs to,
 * and places a route's end point with any insert length. The methods walk the ContainerNode graph
 * through parent, branch and route-node lists, look up entities by node ID, WorkID or parts
 * subset, and read connection items by port number. Most paths call GC.KeepAlive(this) just before
 * returning.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.ComponentModel;
using System.Windows.Forms.Design;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// 合流分岐の接続方向（接続）を取得
		/// </summary>
		private bool GetChainedItem(ContainerNode targetNode1, ContainerNode targetNode2, ref FacilityItems.ChainedItem item1To2, ref FacilityItems.ChainedItem item2To1)
		{
			// Both outputs are cleared first, so every false return leaves them null.
			item1To2 = null;
			item2To1 = null;
			// Exactly one node must be a route; when both or neither are, there is no
			// route-to-fitting pair to resolve.
			if (targetNode1.IsRoute() == targetNode2.IsRoute())
			{
				GC.KeepAlive(this);
				return false;
			}
			// After the optional swap, node is always the non-route node and targetNode the route
			// node, whichever order the caller used.
			ContainerNode node = targetNode1;
			ContainerNode targetNode = targetNode2;
			if (targetNode1.IsRoute())
			{
				node = targetNode2;
				targetNode = targetNode1;
			}
			{
				ContainerNode routeNode = node;
				// When the route is not a direct parent or branch of node, the link chain that
				// contains the route is used and its second-to-last entry becomes routeNode; for a
				// chain [A, B, T], routeNode is B.
				if (!targetNode.IsBranchOrParent(node))
				{
					routeNode = null;
					// The bound is parent count plus branch count, so i visits every link of node;
					// chains of one entry are skipped because they have no second-to-last element.
					for (short i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
					{
						List<ContainerNode> l = node.GetNodesToRouteNode(i);
						if (l != null && l.Count > 1)
						{
							if (l.Contains(targetNode))
							{
								routeNode = l[l.Count - 2];
								break;
							}
						}
					}
				}
				if (routeNode == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				// The fitting-side item is looked up by routeNode's ID and the port routeNode uses
				// toward the route.
				short portNo = (short)routeNode.GetPortNo(targetNode);
				FacilityItems.ChainedItem item = GetChainedItem(routeNode.ID, portNo);
				// portNo is reused for the other side: the port on the route node that points back
				// at routeNode.
				portNo = (short)targetNode.GetPortNo(routeNode);
				FacilityItems.ChainedItem item_2 = null;
				FacilityEntity entity = FindFacilityEntity(targetNode);
				if (entity != null)
				{
					Point targetVector = targetNode.Movement.Vector;
					Point entityVector = entity.Vector;
					// When the entity faces a different way from the node's movement, port 1
					// becomes 2 and any other port becomes 1, so a reversed entity reads the item
					// at its opposite end.
					if (!entityVector.IsSameDirection(targetVector))
					{
						if (portNo == 1)
						{
							portNo = 2;
						}
						else
						{
							portNo = 1;
						}
					}
					// With no facility entity for the route node, item_2 stays null and the method
					// returns false.
					item_2 = entity.GetChainedItem(portNo);
				}
				// The results are mapped back to the caller's order, so item1To2 is always the
				// item on targetNode1's own side.
				if (targetNode1.IsRoute())
				{
					item1To2 = item_2;
					item2To1 = item;
				}
				else
				{
					item1To2 = item;
					item2To1 = item_2;
				}
			}
			GC.KeepAlive(this);
			// True only when both sides were resolved.
			if (item1To2 != null && item2To1 != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// 反転サブセット座標に対する不足直線ダクトの長さを取得
		/// </summary>
		private Point InversionRoute(ContainerNode targetNode, Point vector, Viewport viewport)
		{
			// nodevector holds the accepted length vector; it comes back Empty for a null node or
			// when no link qualifies.
			Point nodevector = Point.Empty;
			if (targetNode == null)
			{
				GC.KeepAlive(this);
				return nodevector;
			}
			ContainerNode mainNode = targetNode.GetMainNode();
			Point result = Point.Empty;
			// The loop stops as soon as nodevector is non-zero, so the first link of the main node
			// that produces an accepted vector decides the result.
			for (int n = 0; n < mainNode.ParentNodeCount + mainNode.BranchNodeCount && Calc.IsNearZero(nodevector.Length()); n++)
			{
				// For link n, the chain runs away from mainNode to a route; its last entry is the
				// route examined below and the entry before it is that route's neighbour.
				List<ContainerNode> routeNodes = mainNode.get_Node(n).GetNodesToRouteNodeOfOtherNodeSide(mainNode);
				if (routeNodes != null && routeNodes.Count > 1)
				{
					// On a wedge, only a route end with exactly two links is processed.
					if (IsWedgeNode(mainNode))
					{
						ContainerNode targetRouteNode = routeNodes[routeNodes.Count - 1];
						if (targetRouteNode.ParentNodeCount + targetRouteNode.BranchNodeCount != 2)
						{
							continue;//ウエッジは接続長さを取れないので何もしない
						}
					}
					if (IsEdgeCapeMoveRoute(routeNodes[routeNodes.Count - 1]))
					{
						continue;//エッジキャップは接続長さを取れないので何もしない
					}
					// For a remake move, the route is skipped when the far-side branch node has a
					// single link, ID 0 and the route is not a display primitive.
					if (routeNodes[routeNodes.Count - 1].IsOnRemakeMove())
					{
						ContainerNode targetRouteNodeBranch = routeNodes[routeNodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(routeNodes[routeNodes.Count - 2]);
						if (targetRouteNodeBranch != null)
						{
							if (targetRouteNodeBranch.ParentNodeCount + targetRouteNodeBranch.BranchNodeCount == 1)
							{
								if (targetRouteNodeBranch.ID == 0)
								{
									//分岐点で方向指示などにより、その１つ手前とも方向が違う場合は接続長さを取らない
									if (!IsRouteDisplayPrimitive(routeNodes[routeNodes.Count - 1]))
									{
										continue;
									}
								}
							}
						}
					}
					// isSideLineAdjust marks duct kinds whose flange position can be adjusted.
					// isConstLengthAuto reads that kind's setting, which defaults to true for the
					// four electrical kinds.
					bool isSideLineAdjust = false;
					bool isConstLengthAuto = false;
					if (IsElBusDuctNode(mainNode, null))
					{
						isSideLineAdjust = true;
						string scope = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
						isConstLengthAuto = DrawingSettings.GetBoolean(scope, true);
					}
					else if (IsElRackNode(mainNode, null))
					{
						isSideLineAdjust = true;
						string scope = "StaticSettings.Facility.AutomaticEditElRackFlange";
						isConstLengthAuto = DrawingSettings.GetBoolean(scope, true);
					}
					else if (IsElDuctNode(mainNode, null))
					{
						isSideLineAdjust = true;
						string scope = "StaticSettings.Facility.AutomaticEditElDuctFlange";
						isConstLengthAuto = DrawingSettings.GetBoolean(scope, true);
					}
					else if (IsElRacewayNode(mainNode, null))
					{
						isSideLineAdjust = true;
						string scope = "StaticSettings.Facility.AutomaticEditElRacewayFlange";
						isConstLengthAuto = DrawingSettings.GetBoolean(scope, true);
					}
					//変更時フランジ取り付け位置調整処理（四角ダクトと丸ダクトのみ）
					else if (IsRectDuctOrCircleDuctNode(mainNode, null))
					{
						isSideLineAdjust = true;
						string scope = "StaticSettings.Facility.AutomaticEditFlange";
						// For rectangular and circular ducts, the plan-mode setting's default is
						// the general setting or plan mode itself.
						bool defaultValue = DrawingSettings.GetBoolean(scope, false) || Application.PlanMode;
						scope = "StaticSettings.Facility.AutomaticEditFlangePlanMode";
						isConstLengthAuto = DrawingSettings.GetBoolean(scope, defaultValue);
					}
					//変更時のフランジ取り付け位置調整処理
					Point routeNodesVector = routeNodes[routeNodes.Count - 1].Movement.Vector;
					// When the move runs along the route and automatic constant-length division is
					// off for an adjustable kind, the route is divided first. routeNodes is then
					// rebuilt because the division changes the chain.
					if (vector.IsParallel(routeNodesVector) && !isConstLengthAuto && isSideLineAdjust)
					{
						ContainerNode fixedNode = null;
						ContainerNode branch = routeNodes[routeNodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(routeNodes[routeNodes.Count - 2]);
						if (branch != null)
						{
							// If the far-side node is a branch of the route, mainNode is divided;
							// otherwise the main node of that branch is divided as the fixed side.
							if (routeNodes[routeNodes.Count - 1].IsBranch(branch))
							{
								AutomaticDivisionToConstantLength(mainNode, true);
								routeNodes = mainNode.get_Node(n).GetNodesToRouteNodeOfOtherNodeSide(mainNode);
							}
							else
							{
								fixedNode = branch.GetMainNode();
								ContainerNode targetNode2 = fixedNode;
								AutomaticDivisionToConstantLength(targetNode2, false);
								routeNodes = mainNode.get_Node(n).GetNodesToRouteNodeOfOtherNodeSide(mainNode);
							}
						}
					}
					// 接続長さの取得
					ContainerNode backNodeDIF = null;
					// The viewport reaches SetBackNode only in plan mode; otherwise null is
					// passed.
					Viewport shrinkViewport = viewport;
					if (!Application.PlanMode)
					{
						shrinkViewport = null;
					}
					// SetBackNode returns the connection-length vector between the route end and
					// mainNode and may fill backNodeDIF with the node on the far side.
					result = SetBackNode(routeNodes[routeNodes.Count - 1], mainNode, ref backNodeDIF, false, true, true, shrinkViewport);
					// A near-zero result skips every adjustment below and can never become
					// nodevector.
					if (!result.IsNear())
					{
						if (!vector.IsNear())
						{
							if (!double.IsNaN(vector.X) && !double.IsNaN(vector.Y) && !double.IsNaN(vector.Z))
							{
								// A vertical result under height adjustment is kept as it is
								// rather than being reshaped.
								bool isHeightAdjustVertical = IsHeightAdjust(vector) && result.IsParallel(Point.ZVector);
								if (!isHeightAdjustVertical && routeNodes[routeNodes.Count - 1].IsOnRemakeMove())
								{
									// When the far node is a straight DIF that cannot change parts
									// and is also on a remake move, no length is taken.
									if (backNodeDIF != null && !backNodeDIF.Movement.CanChangeParts() && backNodeDIF.IsOnRemakeMove())
									{
										result = Point.Empty;//両サイドDIF直線は接続長さを取らない
									}
									else if (routeNodes[routeNodes.Count - 1].Movement.Vector.IsParallel(result.UnitVector()))
									{
										if (!vector.IsParallel(result.UnitVector()))
										{
											Point routeNodesVectorBack = routeNodes[routeNodes.Count - 1].Movement.Vector;//元ベクトル
											ContainerNode otherBranchNode = null;
											if (backNodeDIF != null)
											{
												if (backNodeDIF.Movement.CanChangeParts())
												{
													otherBranchNode = GetRouteNode_OtherParalleVector(backNodeDIF, routeNodesVectorBack);
												}
											}
											ContainerNode otherRouteNode = null;
											if (mainNode.Movement.CanChangeParts())
											{
												otherRouteNode = GetRouteNode_OtherParalleVector(mainNode, routeNodesVectorBack);
											}
											bool isDirectionCheck = true;
											if (otherBranchNode != null && otherRouteNode != null)
											{
												Point otherRouteVector = otherRouteNode.Movement.Vector;
												Point otherBranchVector = otherBranchNode.Movement.Vector;
												Point useResultVector = result;
												// Vectors that are not tilted vertical get Z = 0, so
												// a slight slope counts as horizontal in the tests
												// that follow.
												if (!FacilityItems.Movement.IsTiltVertical(otherRouteVector))
												{
													otherRouteVector.Z = 0.0f;//少しでも傾いていたら垂直判定にしない
												}
												if (!FacilityItems.Movement.IsTiltVertical(otherBranchVector))
												{
													otherBranchVector.Z = 0.0f;
												}
												if (!FacilityItems.Movement.IsTiltVertical(routeNodesVectorBack))
												{
													routeNodesVectorBack.Z = 0.0f;
												}
												// If the route, the other route and the other branch
												// are each perpendicular or parallel to the move, no
												// length is needed.
												if ((routeNodesVectorBack.IsVertical(vector) || routeNodesVectorBack.IsParallel(vector)) && (otherRouteVector.IsVertical(vector) || otherRouteVector.IsParallel(vector)) && (otherBranchVector.IsVertical(vector) || otherBranchVector.IsParallel(vector)))
												{
													result = Point.Empty;//垂直方向や平行方向は無視する
												}
												else
												{
													if (!FacilityItems.Movement.IsTiltVertical(useResultVector))
													{
														useResultVector.Z = 0.0f;
													}
													// Otherwise the length is shared by angle. With a =
													// tan of the branch angle and b = tan of the route
													// angle, h = b/a and the length becomes |L·b/(h+1)|,
													// which equals L·a·b/(a+b). For two 45° angles, a =
													// b = 1 and the length is L/2.
													if (!useResultVector.IsVertical(otherRouteVector) || !useResultVector.IsVertical(otherBranchVector))
													{
														isDirectionCheck = false;
														Point otherRouteDirection = otherRouteNode.Movement.Vector;
														double otherRouteAngle = Point.Angle(result, otherRouteDirection);
														otherRouteAngle = Angle.ToRadian(otherRouteAngle);
														Point otherBranchDirection = otherBranchNode.Movement.Vector;
														double otherBranchAngle = Point.Angle(result, otherBranchDirection);
														otherBranchAngle = Angle.ToRadian(otherBranchAngle);
														double aTanLine = System.Math.Tan(otherBranchAngle);
														double bTanLine = System.Math.Tan(otherRouteAngle);
														double resultLength = result.Length();
														// Rotating result 90° about the normal of result and
														// vector gives a perpendicular in their plane; it is
														// flipped to point against the move.
														Matrix mat = Matrix.RotationV(Point.Cross(result, vector), 90.0f);
														Point verticalVector1 = result * mat;
														Point verticalVector = verticalVector1.UnitVector();
														if (verticalVector.ComponentsOfVector(vector) > 0)
														{
															verticalVector.op_MultiplicationAssignment(-1.0f);
														}
														bool isCalculated = false;
														if (!Calc.IsNearZero(aTanLine))
														{
															double h = bTanLine / aTanLine;
															if (!Calc.IsNearValue(h, -1.0f))
															{
																result = verticalVector * System.Math.Abs(resultLength * bTanLine / (h + 1.0f));
																isCalculated = true;
															}
														}
														// When a is near zero or h is near −1, the formula
														// would divide by zero or blow up, so half the
														// length is used instead.
														if (!isCalculated)
														{
															result = verticalVector * System.Math.Abs(resultLength * 0.5f);
														}
													}
												}
											}
											// The sign of result is aligned with the neighbour's
											// vector toward the route unless the two are
											// perpendicular.
											if (isDirectionCheck)
											{
												int nextNodeCountIndex = routeNodes.Count - 2;
												int nodeCountIndex = routeNodes.Count - 1;
												Point targetNodeVector = routeNodes[nextNodeCountIndex].GetVectorOfRouteNodeSide(routeNodes[nodeCountIndex]);
												if (!result.IsVertical(targetNodeVector))
												{
													if (targetNodeVector.ComponentsOfVector(result) < 0)
													{
														result = -result;
													}
												}
											}
										}
									}
								}
								else if (!isHeightAdjustVertical)
								{
									// parallelVector becomes the direction of another link's
									// remake-move route that is not parallel to this route; a
									// later link overwrites an earlier one.
									Point parallelVector = Point.Empty;
									for (short mcn = 0; mcn < mainNode.ParentNodeCount + mainNode.BranchNodeCount; mcn++)
									{
										if (n != mcn)
										{
											List<ContainerNode> otherRouteNodes = mainNode.get_Node(mcn).GetNodesToRouteNodeOfOtherNodeSide(mainNode);
											if (otherRouteNodes != null && otherRouteNodes.Count >= 2)
											{
												if (otherRouteNodes[otherRouteNodes.Count - 1].IsOnRemakeMove())
												{
													Point routeNodesVectorOther = routeNodes[routeNodes.Count - 1].Movement.Vector;
													Point otherRouteNodesVector = otherRouteNodes[otherRouteNodes.Count - 1].Movement.Vector;
													if (!otherRouteNodesVector.IsParallel(routeNodesVectorOther))
													{
														parallelVector = otherRouteNodes[otherRouteNodes.Count - 1].Movement.Vector;
													}
												}
											}
										}
									}
									//　処理項目の外積方向を検査し、必要に応じて修正する
									if (!parallelVector.IsNear() && !result.IsParallel(vector))
									{
										Point resultUnitVector = result.UnitVector();
										Point parallelUnitVector = parallelVector.UnitVector();
										Point vectorNew1 = Point.Cross(parallelUnitVector, resultUnitVector);
										Point vectorNew = vectorNew1.UnitVector();
										bool isTiltAdjusted = false;
										// For a horizontal move with a tiltable, non-vertical
										// result and a non-vertical neighbour, both vectors are
										// flattened to XY instead of being projected.
										if (vector.IsVertical(Point.ZVector))
										{
											if (!result.IsParallel(Point.ZVector))
											{
												if (FacilityItems.Movement.CanTilt(result))
												{
													if (!parallelVector.IsParallel(Point.ZVector))
													{
														if (!vector.IsVertical(vectorNew))
														{
															result.Z = 0.0f;
															parallelVector = parallelVector.UnitVectorXY();
															isTiltAdjusted = true;
														}
													}
												}
											}
										}
										if (!isTiltAdjusted)
										{
											// Otherwise the move is projected onto the plane of
											// vectorNew and parallelVector. If the projection
											// differs from the move, a new normal is built from
											// two cross products. When that normal has a Z
											// component, result and parallelVector are taken into
											// that plane, flattened, and brought back.
											Point adjustParallel_vectorUnit_ = parallelVector.UnitVector();
											Matrix adjustParallelTrans = Matrix.ToPlane(vectorNew, adjustParallel_vectorUnit_);
											Point adjustParallelVector_ = vector * adjustParallelTrans;
											Point adjustParallelVector = adjustParallelVector_.UnitVector();
											if (!adjustParallelVector.IsParallel(vector))
											{
												Point vectorUnit = vector.UnitVector();
												Point BtoC_Cross1 = Point.Cross(adjustParallelVector, vectorUnit);
												vectorNew = BtoC_Cross1.UnitVector();
												Point vectorUnit_ = vector.UnitVector();
												Point BtoCorss2 = Point.Cross(vectorNew, vectorUnit_);
												vectorNew = BtoCorss2.UnitVector();
												if (!vectorNew.IsNear())
												{
													if (!Calc.IsNearZero(vectorNew.Z))
													{
														Point vectorUnit2 = vector.UnitVector();
														Matrix toPlane = Matrix.ToPlane(vectorNew, vectorUnit2);
														Point vectorUnit1 = vector.UnitVector();
														Matrix fromPlane = Matrix.FromPlane(vectorNew, vectorUnit1);
														result.op_MultiplicationAssignment(toPlane);
														parallelVector.op_MultiplicationAssignment(toPlane);
														result.Z = 0.0f;
														parallelVector.Z = 0.0f;
														result.op_MultiplicationAssignment(fromPlane);
														parallelVector.op_MultiplicationAssignment(fromPlane);
														parallelVector = parallelVector.UnitVector();
													}
												}
											}
										}
										//　支線長さの計算
										if (!vector.IsParallel(parallelVector))
										{
											Point minusResultVector = -result;//- 計算値
											double angle1 = Point.Angle(minusResultVector, parallelVector);//1番目の支線と指定したベクトルの角度
											Point minusParallelVector = -parallelVector;//- 計算値
											double angle2 = Point.Angle(vector, minusParallelVector);
											double resultLength = System.Math.Sin(Angle.ToRadian(angle1)) * result.Length();//設定値：支線長さ
											resultLength = resultLength / System.Math.Sin(Angle.ToRadian(angle2));
											Point minusResultVector1 = vector * resultLength;
											if (minusResultVector1.ComponentsOfVector(result) < 0)
											{
												result = -vector.UnitVector() * resultLength;
											}
											else
											{
												result = vector.UnitVector() * resultLength;
											}
										}
									}
								}
							}
						}
						// A vector is accepted only if it is longer than the current one and not
						// perpendicular to the move, unless the move is zero.
						if (nodevector.Length() < result.Length())
						{
							if (!result.IsVertical(vector) || vector.IsNear())
							{
								nodevector = result;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return nodevector;
		}
		/// <summary>
		/// オスメス継手部分を取得
		/// </summary>
		private void GetNotchShapePath(PartsID partsID, uint purposeID, ref PartsID notchPartsID, ref PartsID packingPartsID, ref double packinLength)
		{
			// Both part IDs are cleared first; packinLength is written only through IsUsePacking.
			notchPartsID = null;
			packingPartsID = null;
			if (partsID != null)
			{
				if (!partsID.IsEmpty())
				{
					PartsFolder partsFolder = GetPartsFolder(partsID.SheetID, partsID.FolderID);
					if (partsFolder != null)
					{
						//干渉部材かどうか
						if (partsFolder.GetPropertyValue("動作タイプ") == "Notch")
						{
							///パッキンに対応した干渉部材を変更する
							notchPartsID = new PartsID(partsID.SheetID, partsID.FolderID);

							bool useS304 = false;
							bool hasFlare = false;
							bool hasInlet = false;
							bool isPureWater = false;
							bool hasJoint = false;
							bool hasCo = false;
							string packingKiloName = "";
							///パッキンの処理を行う
							if (IsUsePacking(purposeID, ref packinLength))
							{
								string folderProperty = "";
								// Only the first two connection-type properties, with suffixes ①
								// and ②, are read. A packing type sets the kilo name, with the
								// later one winning, plus the inner, pure-water, union and CF
								// flags; any other type is checked only for flare.
								for (int i = 0; i < 2; i++)
								{
									string name = "接合工法タイプ";
									folderProperty = partsFolder.GetPropertyValue(name + "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳"[i]);
									if (FacilityItems.ChainedItem.IsPackingConnectType(folderProperty))
									{
										packingKiloName = FacilityItems.ChainedItem.GetPackingKiloName(folderProperty);
										if (FacilityItems.ChainedItem.IsInnerPackingConnectType(folderProperty))
										{
											hasInlet = true;
										}
										if (FacilityItems.ChainedItem.IsFlangePureWaterConnectType(folderProperty))
										{
											isPureWater = true;
										}
										if (FacilityItems.ChainedItem.IsFlangeUnionConnectType(folderProperty))
										{
											hasJoint = true;
										}
										if (FacilityItems.ChainedItem.IsFlangeCFConnectType(folderProperty))
										{
											hasCo = true;
										}
									}
									else
									{
										if (FacilityItems.ChainedItem.IsFlareConnectType(folderProperty))
										{
											hasFlare = true;
										}
									}
								}
								// S304 is chosen when a flare or inner-packing connection was
								// seen.
								if (hasFlare || hasInlet)
									useS304 = true;
							}
							// The packing folder is looked up even when IsUsePacking returned
							// false, with an empty kilo name and all flags false; a found ID takes
							// the item ID of the input part.
							PartsID packingTypePartsID = GetPackingFolderPartsID(notchPartsID.GetPartsLanguage(), packingKiloName, useS304, isPureWater, hasJoint, hasCo);
							packingPartsID = packingTypePartsID;
							if(packingPartsID != null)
							{
								if(!packingPartsID.IsEmpty())
								{
									packingPartsID.ItemID = partsID.ItemID;
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 接続しているシステム機器を取得
		/// </summary>
		private FacilityEntity GetNearFacilityEntity(ContainerNode node, ref uint partsSubSetID)
		{
			// checkList holds each visited node, so the walk ends when it meets one again and a
			// cycle cannot loop forever.
			List<ContainerNode> checkList = new List<ContainerNode>();
			checkList.Add(node);
			
			FacilityEntity parentFacilityEntity = null;
			ContainerNode parentNode = node.Parent;
			// The walk goes up through parents until an entity is found by node ID or WorkID. A
			// junction or a revisited node ends it with parentNode set to null.
			while (parentNode != null && parentFacilityEntity == null)
			{
				if (!parentNode.Movement.IsJunction() && !checkList.Contains(parentNode))
				{
					checkList.Add(parentNode);
					// 自分がシステム機器内にあればシステム機器を返す
					parentFacilityEntity = FindFacilityEntity(parentNode.ID);
					// 自分のグループIDがシステム機器だった時
					if (parentFacilityEntity == null)
					{
						parentFacilityEntity = FindFacilityEntity(parentNode.WorkID);
						if (parentFacilityEntity == null)
						{
							parentNode = parentNode.Parent;
						}
					}
				}
				else
				{
					parentNode = null;
				}
			}
			// A parent hit is returned at once only when it shares node's parts subset.
			if (parentFacilityEntity != null)
			{
				if (parentNode != null)
				{
					if (node.PartsSubSetID == parentNode.PartsSubSetID)
					{
						partsSubSetID = node.PartsSubSetID;
						GC.KeepAlive(this);
						return parentFacilityEntity;
					}
				}
			}
			FacilityEntity branchFacilityEntity = null;
			// The walk then follows first branches down under the same rules.
			ContainerNode branchNode = node.get_Branch(0);
			while (branchNode != null && branchFacilityEntity == null)
			{
				if (!branchNode.Movement.IsJunction() && !checkList.Contains(branchNode))
				{
					checkList.Add(branchNode);
					// 自分がシステム機器内にあればシステム機器を返す
					branchFacilityEntity = FindFacilityEntity(branchNode.ID);
					// 自分のグループIDがシステム機器だった時
					if (branchFacilityEntity == null)
					{
						branchFacilityEntity = FindFacilityEntity(branchNode.WorkID);
						if (branchFacilityEntity == null)
						{
							branchNode = branchNode.get_Branch(0);
						}
					}
				}
				else
				{
					branchNode = null;
				}
			}
			// A branch hit wins when it shares node's subset or when the parent walk found
			// nothing. For node subset 5, a parent hit in subset 7 and a branch hit in subset 5,
			// the branch entity is returned with subset 5.
			if (branchFacilityEntity != null && branchNode != null)
			{
				if (node.PartsSubSetID == branchNode.PartsSubSetID || parentFacilityEntity == null || parentNode == null)
				{
					parentFacilityEntity = branchFacilityEntity;
					parentNode = branchNode;
				}
			}
			else if (parentFacilityEntity == null || parentNode == null)
			{
				parentNode = node;
			}
			if (parentNode != null)
			{
				partsSubSetID = parentNode.PartsSubSetID;
			}
			GC.KeepAlive(this);
			return parentFacilityEntity;
		}
		/// <summary>
		/// 接続しているシステム機器を取得
		/// </summary>
		private FacilityEntity GetNearFacilityEntity(ContainerNode node)
		{
			// Wrapper for callers that do not need the subset ID.
			uint partsSubSetID = 0;
			return GetNearFacilityEntity(node, ref partsSubSetID);
		}
		/// <summary>
		/// 接続しているシステム機器を取得
		/// </summary>
		private FacilityEntity GetNearFacilityEntity(ContainerNode node, ref ContainerNode outRouteNode)
		{
			FacilityEntity nearFacilityEntity = null;
			// Route-node slots 1 and then 0 are tried; the first non-null one with a non-zero ID
			// sets outRouteNode, even if no entity matches it.
			int n = 1;
			while (node.GetRouteNode(n) == null || node.GetRouteNode(n).ID == 0)
			{
				n--;
				if (n < 0)
					break;
			}
			if (n >= 0)
			{
				outRouteNode = node.GetRouteNode(n);
				nearFacilityEntity = FindFacilityEntity(node.GetRouteNode(n).ID);
			}
			// If that gave no entity, the bent-node chains on links 1 and then 0 are searched. A
			// trailing junction or a node with more than two links is dropped, and the first route
			// with a non-zero ID is used.
			for (n = 1; n >= 0; n--)
			{
				if (nearFacilityEntity != null)
					break;
				List<ContainerNode> routeNodes = node.get_Node(n) != null ? node.get_Node(n).GetNodes_BentnessNodeOfOtherNodeSide(node) : null;
				if (routeNodes != null && routeNodes.Count > 0)
				{
					if (routeNodes[routeNodes.Count - 1].Movement.IsJunction() || routeNodes[routeNodes.Count - 1].ParentNodeCount + routeNodes[routeNodes.Count - 1].BranchNodeCount > 2)
					{
						routeNodes.RemoveAt(routeNodes.Count - 1);
					}
					foreach (ContainerNode targetNode in routeNodes)
					{
						if (targetNode.ID != 0 && targetNode.Movement.IsRoute())
						{
							outRouteNode = targetNode;
							nearFacilityEntity = FindFacilityEntity(targetNode.ID);
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return nearFacilityEntity;
		}
		/// <summary>
		/// 継手を追加する場合、接続サイズを継手あり機器に対して実施
		/// </summary>
		private FacilityItems.ChainedItem AddNotch_GetChainedItem(PartsSubSet partsSubSet, ContainerNode node, ContainerNode routenode)
		{
			FacilityItems.ChainedItem item = GetChainedItem(node, routenode);
			if (item != null)
			{
				// For a junction node with a sized item and a positive port number, the size is
				// registered as a junction size on the route's parts subset.
				if (item.Size != null && !item.Size.IsEmpty() && node != null && node.Movement.IsJunction() && routenode != null && item.No > 0)
				{
					uint partsSubSetID = routenode.PartsSubSetID;
					// When routenode is not a route, the subset comes from the route node on the
					// link of node that is routenode.
					if (!routenode.Movement.IsRoute())
					{
						for (int nn = 0; nn < node.ParentNodeCount + node.BranchNodeCount; nn++)
						{
							if (ReferenceEquals(routenode, node.get_Node(nn)))
							{
								ContainerNode rn = node.GetRouteNode(nn);
								if (rn != null)
								{
									partsSubSetID = rn.PartsSubSetID;
									break;
								}
							}
						}
					}
					{
						PartsSubSet routePoartsSubSet = partsSubSet;
						// The given subset is reused only when its ID matches; otherwise it is
						// looked up by ID.
						if (partsSubSet == null || partsSubSetID != ((DbEntity)partsSubSet).ID)
						{
							routePoartsSubSet = FindEntity(partsSubSetID) as PartsSubSet;
						}
						if (routePoartsSubSet != null)
						{
							routePoartsSubSet.FindJunctionSize(item.Size);
						}
					}
				}
				else
				{
					if (item.Size != null)
					{
						if (!item.Size.IsEmpty())
						{
							// An item with a negative port number gets its first size value set to
							// 0.
							if (item.No < 0)
							{
								item.Size.Value1 = 0;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return item;
		}
		/// <summary>
		/// システム機器間の別のパーツ（自由な分岐継手等）Chamberは特殊
		/// </summary>
		public static FacilityItems.ChainedItem GetChainedItem_FreeChainedItemParts(FacilityEntity routeOrDiffuserEntity, FacilityItems.ChainedItem routeOrDiffuserItem, FacilityEntity freeChainedItemEntity)
		{
			Point selectEntityPoint = ((DbEntity)freeChainedItemEntity).ExternalBasePoint;
			// pEntityPoint is the route entity's offset from the free entity's base point; the
			// route item's geometry is shifted by it before matching on the free entity.
			Point pEntityPoint = ((DbEntity)routeOrDiffuserEntity).ExternalBasePoint - selectEntityPoint;//基準位置を指定していなければ選択順位により自由分岐の方向が変更する為
			FacilityItems.ChainedItem item = null;
			if (routeOrDiffuserEntity.IsNeck() || routeOrDiffuserEntity.IsDiffuser())
			{
				Chamber ch = freeChainedItemEntity as Chamber;
				if (ch != null)
				{
					Math.Rectangle rect = routeOrDiffuserItem.GetRectangle(true);
					// The neck rectangle's normal is reversed so it faces the chamber.
					rect.Normal.op_MultiplicationAssignment(-1.0f);//反転処理する
					rect.Move(pEntityPoint);
					item = ch.GetChainedItemByNeck(rect);
				}
			}
			if (item == null)
			{
				// As a fallback, the item is matched by the shifted point and the reversed vector.
				Point vector = -routeOrDiffuserItem.Vector;
				Point point = routeOrDiffuserItem.Point + pEntityPoint;
				item = freeChainedItemEntity.GetChainedItem(point, vector);
			}
			return item;
		}
		/// <summary>
		/// システム機器間の別のパーツ（自由な分岐継手等）Chamberは特殊
		/// </summary>
		private FacilityItems.ChainedItem GetChainedItem_FreeChainedItemParts(ContainerNode node, FacilityEntity nodeEntity, short nodePortNo, ContainerNode routeNode, Point point, Point vector)
		{
			// Without a route node there is nothing to connect.
			if (routeNode == null)
				return null;

			FacilityItems.ChainedItem item = null;

			/// 始点側の自由位置とネック継手の結合
			FacilityItems.ChainedItem neckItem = GetNeckChainedItem(routeNode, node);
			Chamber chamber = nodeEntity as Chamber;
			if (chamber == null)
			{
				chamber = FindFacilityEntity(node) as Chamber;
			}
			if (neckItem != null && chamber != null)
			{
				//システム機器の接続点の方向と反転にしてチェンバーを接続する指示に変更する
				neckItem.Vector.op_MultiplicationAssignment(-1.0);
				Math.Rectangle neckRect = neckItem.GetRectangle(true);
				item = chamber.GetChainedItemByNeck(neckRect);
			}

			/// 始点側の自由位置結合
			if (item == null && neckItem == null)
			{
				item = GetChainedItem(routeNode);
				if (!routeNode.Movement.IsShapeFlexible() || Application.PlanMode)
				{
					// In plan mode the route's own item is always dropped. A route that is not
					// shape-flexible keeps it only when the item belongs to a rectangular or
					// polygon cardboard duct category.
					if (item == null || ((!item.Size.IsRectCardboardDuctCategory() && !item.Size.IsPolygonCardboardDuctCategory()) || Application.PlanMode))
					{
						item = null;
					}
				}
				
				FacilityItems.ChainedItem context = GetChainedItem(nodeEntity, point, vector, item, nodePortNo);//継手を取得する場合に必要な情報
				GC.KeepAlive(this);
				return context;
			}
			GC.KeepAlive(this);
			return item;

		}
		/// <summary>
		/// 始点位置及び終点位置での経路ノードの位置を算出する
		/// </summary>
		private bool GetChainedItemRouteEdgePoint(ContainerNode node, ContainerNode routenode, ref Point routeEdge, ref bool cardboardDuct)
		{
			if (node != null && routenode != null)
			{
				// The default edge is node's origin projected onto the route line.
				Point node1EdgePoint = node.Movement.OrignPoint;
				Point routeEdge1_f = routenode.Movement.GetOnLinePoint(node1EdgePoint);
				routeEdge = routeEdge1_f;
				// For a node with ID 0, a positive cardboard insert length moves the edge along
				// the route entity's item vector at that port. This branch always returns false.
				if (node.ID == 0)
				{
					// 経路でない場合：ここから
					FacilityEntity cardboardDuctRouteEntity = FindFacilityEntity(routenode);
					double ductLength = GetCardboardDuctInsertLength(0.0f, this.GetSize(routenode, cardboardDuctRouteEntity), null, node);
					if (ductLength > 0)
					{
						cardboardDuct = true;
						// 経路場合は分岐・結合点から見つけた必要がある
						short portNo = (short)routenode.GetPortNo(node);
						if (cardboardDuctRouteEntity != null)
						{
							FacilityItems.ChainedItem item = cardboardDuctRouteEntity.get_ChainedItem(portNo);
							if (item != null)
							{
								Point vector1 = item.Vector * ductLength;
								routeEdge.op_AdditionAssignment(vector1);//中心線なので接続端から接続長さを移動する
							}
						}
					}
					GC.KeepAlive(this);
					return false;
				}
				short portNo2 = (short)node.GetPortNo(routenode);
				// Port 0 means node is not linked to the route.
				if (portNo2 == 0)
				{
					GC.KeepAlive(this);
					return false;
				}
				FacilityEntity nodeEntity = FindEntity(node.ID) as FacilityEntity;
				if (nodeEntity != null)
				{
					if (nodeEntity.get_ChainedItem(portNo2) != null)
					{
						string inserLength = null;
						double insertLength = 0.0f;
						bool hasConnectLength = false;
						// Ports 1 to 20 can carry a connection-length parameter named with a
						// circled-digit suffix. A non-zero value is used, except that a male
						// ("オス") insert type uses 0.
						int arrayIndex = portNo2 - 1;
						if (arrayIndex >= 0 && arrayIndex < 20)
						{
							string array = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
							if (nodeEntity.GetParameter(FacilityEntity.ConnectLength + array[arrayIndex], ref inserLength))
							{
								insertLength = StringConvert.ToDouble(inserLength);
								hasConnectLength = insertLength != 0.0f;
							}
						}
						if (hasConnectLength)
						{
							if (nodeEntity.get_ChainedItem(portNo2).InsertTypeName == "オス")
							{
								insertLength = 0.0f;
							}
						}
						else
						{
							// Without a connection-length parameter, the cardboard insert length
							// is used instead.
							insertLength = GetCardboardDuctInsertLength(0.0f, GetSize(routenode, FindFacilityEntity(routenode)), nodeEntity, node);
							if (insertLength > 0)
							{
								cardboardDuct = true;
							}
						}
						// The edge is the item point moved back by the insert length, then
						// projected onto the route: point (0,0,0), vector (1,0,0) and length 30
						// give (−30,0,0) before projection.
						Point vector = nodeEntity.get_ChainedItem(portNo2).Vector * insertLength;
						Point point = nodeEntity.get_ChainedItem(portNo2).Point - vector;
						routeEdge = point;
						Point routeEdge01 = routenode.Movement.GetOnLinePoint(routeEdge);
						routeEdge = routeEdge01;
						GC.KeepAlive(this);
						// True only when the edge came from the node entity's own port item.
						return true;
					}
					else
					{
						return false;
					}
				}

			}
			return false;
		}
		private bool GetChainedItemRouteEdgePoint(ContainerNode node, ContainerNode routenode, ref Point routeEdge)
		{
			// Wrapper that discards the cardboard-duct flag.
			bool cardboardDuct = false;
			return GetChainedItemRouteEdgePoint(node, routenode, ref routeEdge, ref cardboardDuct);
		}

	}
}
