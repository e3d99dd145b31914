/*
 * Works out how a container route node may follow a drag or a rotation, and provides geometry,
 * lookup and parsing helpers for that work. GetDrop and the two GetVectorAndDrop overloads start
 * from the target's main node and pick a reference route node: the parent-side node, or else
 * branch 0 when there is more than one branch. They then intersect the reference line with moved
 * branch lines through GetRouteCrossPoint to get a vertical drop or a constrained move vector. The
 * remaining members compute flexible pipe radii, parse type-change strings, find purposes and
 * facility entities, rewrite ID references in text formats, read parts-sheet cache values and
 * build rotation matrices between chained item axes. Most methods end with GC.KeepAlive(this).
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using static ValleLia.Math.View;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>コンテナ</summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// ターゲットに合わせてドロップを取得
		/// </summary>
		/// <param name="targetNode">移動対象ノード</param>
		/// <param name="vector">移動ベクトル</param>
		/// <param name="viewport">ビューポート</param>
		private Point GetDrop(ContainerNode targetNode, Point vector, Viewport viewport)
		{
			// drop stays empty unless the main node allows part changes and a reference node is
			// found that is not itself being remade.
			Point drop = Point.Empty;

			ContainerNode node = targetNode.GetMainNode();
			if (node.Movement.CanChangeParts())
			{
				int minType = 0;

				Line checkLine = new Line();

				Point nodevector = new Point();
				// The parent-side route node is the reference. If there is none and the node has
				// more than one branch, branch 0 becomes the reference, and minType = 1 makes the
				// loop below skip it.
				ContainerNode parentMainNode = node.GetRouteNodeOfParentSide( );

				if (parentMainNode != null)
				{
					checkLine = parentMainNode.Movement.GetUpperVectorLine( );
					nodevector = parentMainNode.Movement.UpperVector;
				}
				else if (1 < node.BranchNodeCount)
				{
					parentMainNode = node.GetRouteNodeOfBranchSide(0);

					checkLine = parentMainNode.Movement.GetLowerVectorLine();
					nodevector = parentMainNode.Movement.UpperVector;
					minType = 1;
				}

				// When the reference node is itself being remade (IsRemakeMove), no drop is
				// computed and Point.Empty is returned.
				if ((parentMainNode != null) && (!parentMainNode.IsRemakeMove( )))
				{
					// Each branch that is being remade is shifted by vector and intersected with
					// the reference line. branchMin is overwritten each time, so the last branch
					// that crosses decides it. Example: a branch starting at Z 10 that now crosses
					// at Z 7 gives 3.
					double branchMin = 0.0;
					for (int minBranchNum = minType; minBranchNum < node.BranchNodeCount; minBranchNum++)
					{
						ContainerNode targetBranchMainNode = node.GetRouteNodeOfBranchSide(minBranchNum);
						if ((targetBranchMainNode != null) && targetBranchMainNode.IsRemakeMove())
						{
							Line branchLine = targetBranchMainNode.Movement.GetLine();
							// The start Z is taken before Move, so branchMin measures the height
							// change from the branch's original position.
							double stemp = branchLine.S.Z;

							branchLine.Move(vector);

							Line cross = new Line();
							if (GetRouteCrossPoint(parentMainNode.Movement.GetLine(), branchLine, ref cross))
							{
								branchMin = stemp - cross.E.Z;
							}
						}
					}

					// Rebuilds the check line as the reference start plus the reference's upper
					// vector, whatever end the Get…VectorLine call returned.
					checkLine.E = checkLine.S + nodevector;

					// The view-based projection is used only when a viewport exists and either its
					// base axis is not Z or the reference direction is nearly horizontal.
					// Otherwise the drop comes from a plan (XY) projection.
					if ((null != viewport) && ((viewport.BaseAxis != Axis.Z) || (nodevector.IsNearXY())))
					{
						// When the view's plane normal is parallel to the reference direction, the
						// line collapses to a point and only branchMin can contribute.
						if (viewport.BasePlaneNormal.IsParallel(nodevector))
						{
							checkLine.E = checkLine.S;
						}
						else
						{
							Point basePoint = checkLine.S + vector;

							// The moved start is projected onto the reference line in the
							// viewport. drop is the part of the resulting displacement along the
							// base plane normal, so it can have X and Y as well as Z.
							checkLine.E = viewport.ProjectPointToLine(checkLine.S, checkLine.E, basePoint);

							Point viewVector = checkLine.E - checkLine.S;
							drop = viewport.BasePlaneNormal * viewVector.ComponentsOfVector(viewport.BasePlaneNormal);
						}
					}
					else
					{
						Point m_vector = checkLine.S + vector;

						// The moved start is projected in plan onto the reference line, and the Z
						// difference between that point and the start becomes the drop.
						checkLine.E = checkLine.ProjectXY(m_vector);

						drop.Z = checkLine.E.Z - checkLine.S.Z;
					}

					// The branch correction is added in both projection cases.
					drop.Z = drop.Z + branchMin;
				}
			}

			GC.KeepAlive(this);
			return drop;
		}

		private bool GetVectorAndDrop(ContainerNode targetNode, RotateArg arg, ref Point drop,
			Viewport viewport, List<ContainerNode> selectlist)
		{
			// Returns true when a reference node exists and is not in selectlist. Only drop.Z is
			// ever set, and it stays 0 when the reference cannot tilt.
			bool ret = false;

			drop = Point.Empty;

			ContainerNode node = targetNode.GetMainNode();
			if (node.Movement.CanChangeParts())
			{
				int minType = 0;

				Line checkLine = new Line();

				Point nodevector = new Point();
				ContainerNode parentMainNode = node.GetRouteNodeOfParentSide();

				if (parentMainNode != null)
				{
					parentMainNode.Movement.GetUpperVectorLine();
					nodevector = parentMainNode.Movement.UpperVector;
				}
				else if (1 < node.BranchNodeCount)
				{
					parentMainNode = node.GetRouteNodeOfBranchSide(0);

					parentMainNode.Movement.GetLowerVectorLine();
					nodevector = parentMainNode.Movement.UpperVector;
					minType = 1;
				}

				// When the reference node is itself selected, it rotates with the selection, so no
				// drop is needed and false is returned.
				if ((parentMainNode != null) && (!selectlist.Contains(parentMainNode)))
				{
					double branchMin = 0.0;

					// For a reference that cannot tilt, the loop is skipped: ret is still true
					// with a zero drop.
					if (CanTilt(parentMainNode))
					{
						for (int minBranchNum = minType; minBranchNum < node.BranchNodeCount; minBranchNum++)
						{
							ContainerNode targetBranchMainNode = node.GetRouteNodeOfBranchSide(minBranchNum);
							if ((targetBranchMainNode != null) && selectlist.Contains(targetBranchMainNode))
							{
								Line parentLine = parentMainNode.Movement.GetLine();

								Line traceLine = targetBranchMainNode.Movement.GetLine();
								// The original start is taken before the line is transformed, so
								// the Z change can be measured afterwards.
								Point stemp = traceLine.S;

								// Moving by −BasePoint, rotating and moving back rotates the
								// branch line about arg.BasePoint. Rotating without the moves
								// would turn it about the origin.
								Point vector = - arg.BasePoint;

								traceLine.Move(vector);
								traceLine.Rotate(arg.RotateMatrix);
								traceLine.Move(arg.BasePoint);

								Line cross = new Line();
								if (GetRouteCrossPoint(parentLine, traceLine, ref cross))
								{
									// Adds the crossing's height above the parent end to the
									// branch start's drop to the crossing. Example: cross.S.Z 5,
									// parent end Z 4, start Z 10, cross.E.Z 8 gives 1 + 2 = 3. A
									// later crossing branch overwrites this value.
									branchMin = cross.S.Z - parentLine.E.Z + (stemp.Z - cross.E.Z);
								}
							}
						}
					}

					drop.Z = drop.Z + branchMin;

					ret = true;
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		private bool GetVectorAndDrop(ContainerNode targetNode, ref Point m_vector, ref Point drop,
			Viewport viewport, List<ContainerNode> selectlist)
		{
			// Rewrites m_vector in place into an allowed direction and may set drop.Z. Returns
			// true only when a reference node and a viewport both exist.
			bool ret = false;

			drop = Point.Empty;

			ContainerNode node = targetNode.GetMainNode();
			if (node.Movement.CanChangeParts())
			{
				int minType = 0;

				Line checkLine = new Line();

				Point nodevector = new Point();
				ContainerNode parentMainNode = node.GetRouteNodeOfParentSide();

				if (parentMainNode != null)
				{
					checkLine = parentMainNode.Movement.GetUpperVectorLine();
					nodevector = parentMainNode.Movement.UpperVector;
				}
				else if (1 < node.BranchNodeCount)
				{
					parentMainNode = node.GetRouteNodeOfBranchSide(0);

					checkLine = parentMainNode.Movement.GetLowerVectorLine();
					nodevector = parentMainNode.Movement.UpperVector;
					minType = 1;
				}

				if ((parentMainNode != null) && (null != viewport))
				{
					// Works in model space when the view looks along Z and the reference direction
					// is not nearly horizontal, or when the view plane normal is near Z. Otherwise
					// the else branch converts everything to paper space first.
					if (((viewport.BaseAxis == Axis.Z) && !nodevector.IsNearXY()) || viewport.BasePlaneNormal.IsNear(Point.ZVector))
					{
						bool parentMain = false;
						Point parentVector = new Point();

						// When the reference is not selected it stays fixed, so the move defaults
						// to sliding along the reference direction (parentMain), which may add a
						// drop.
						if (!selectlist.Contains(parentMainNode))
						{
							parentMain = true;
							parentVector = nodevector;

							ContainerNode targetBranchMainNode = null;
							// Picks one selected branch. The first selected branch is kept until a
							// remade branch appears, which replaces it. If two selected branches
							// are both being remade, none is chosen. Example: A (selected, not
							// remade) then B (selected, remade) gives B. A third remade branch C
							// gives null.
							for (int minBranchNum = minType; minBranchNum < node.BranchNodeCount; minBranchNum++)
							{
								if (selectlist.Contains(node.GetRouteNodeOfBranchSide(minBranchNum)))
								{
									if (null == targetBranchMainNode)
									{
										targetBranchMainNode = node.GetRouteNodeOfBranchSide(minBranchNum);
									}
									else
									{
										if (node.GetRouteNodeOfBranchSide(minBranchNum).IsRemakeMove())
										{
											if (targetBranchMainNode.IsRemakeMove())
											{
												targetBranchMainNode = null;
												break;
											}

											targetBranchMainNode = node.GetRouteNodeOfBranchSide(minBranchNum);
										}
									}
								}
							}

							if (null != targetBranchMainNode)
							{
								Line traceLine = targetBranchMainNode.Movement.GetLine();

								Point parentFaceVector = targetBranchMainNode.Movement.UpperVector;

								// A nearly horizontal branch face lets the move keep its own
								// direction, with no drop.
								if (parentFaceVector.IsNearXY())
								{
									parentVector = m_vector.UnitVector();
									parentMain = false;
								}
								else if (!CanTilt(parentMainNode))
								{
									parentVector = parentFaceVector.Vertical();
									parentMain = false;
								}
								else
								{
									Point ptemp = traceLine.S;

									traceLine.Move(m_vector);

									Line cross = new Line();

									// Only the plan directions are compared. When they are not
									// parallel and the shifted branch line crosses the check line,
									// m_vector is changed to reach the crossing from the branch's
									// original start.
									Point parentHorizon = parentFaceVector;
									Point parentCheckHorizon = nodevector;
									parentHorizon.Z = 0.0;
									parentCheckHorizon.Z = 0.0;

									parentHorizon = parentHorizon.UnitVector();
									parentCheckHorizon = parentCheckHorizon.UnitVector();
									if (!parentHorizon.IsParallel(parentCheckHorizon) && GetRouteCrossPoint(checkLine, traceLine, ref cross))
									{
										m_vector = cross.E - ptemp;

										parentVector = nodevector;
									}
									else
									{
										parentVector = parentFaceVector.Vertical();
									}
								}
							}

							ret = true;
						}
						else
						{
							// The reference is selected and moves too: an untiltable reference
							// keeps the drag direction, and a tiltable one moves perpendicular to
							// its direction.
							if (!CanTilt(parentMainNode))
							{
								parentVector = m_vector.UnitVector();
							}
							else
							{
								parentVector = nodevector.Vertical();
							}
							ret = true;
						}

						// The direction is flattened to XY. If it has almost no length, m_vector
						// is left as it was. Otherwise m_vector is reduced to its component along
						// that unit direction.
						parentVector.Z = 0.0; 
						if (!parentVector.IsNear())
						{
							{
								parentVector = parentVector.UnitVector();

								m_vector = parentVector * m_vector.ComponentsOfVector(parentVector);

								// Only a fixed reference gets a drop: the Z rise of the check line
								// under the constrained move.
								if (parentMain)
								{
									Point basePoint = checkLine.S + m_vector;

									checkLine.E = checkLine.ProjectXY(basePoint);

									drop.Z = checkLine.E.Z - checkLine.S.Z;
								}
							}
						}
					}
					else
					{
						bool parentMain = false;
						Point parentVector = new Point();

						// In this branch every line and vector is converted to paper coordinates,
						// so all the tests below work in paper space. m_vector is converted back
						// to the model at the end.
						checkLine.S = viewport.PointToPaper(checkLine.S);
						checkLine.E = viewport.PointToPaper(checkLine.E);

						nodevector = viewport.VectorToPaper(nodevector);
						m_vector = viewport.VectorToPaper(m_vector);

						if (!selectlist.Contains(parentMainNode))
						{
							parentMain = true;
							parentVector = nodevector;

							ContainerNode targetBranchMainNode = null;
							for (int minBranchNum = minType; minBranchNum < node.BranchNodeCount; minBranchNum++)
							{
								if (selectlist.Contains(node.GetRouteNodeOfBranchSide(minBranchNum)))
								{
									if (null == targetBranchMainNode)
									{
										targetBranchMainNode = node.GetRouteNodeOfBranchSide(minBranchNum);
									}
									else
									{
										if (node.GetRouteNodeOfBranchSide(minBranchNum).IsRemakeMove())
										{
											if (targetBranchMainNode.IsRemakeMove())
											{
												targetBranchMainNode = null;
												break;
											}

											targetBranchMainNode = node.GetRouteNodeOfBranchSide(minBranchNum);
										}
									}
								}
							}

							if (null != targetBranchMainNode)
							{
								Line traceLine = targetBranchMainNode.Movement.GetLine();

								Point parentFaceVector = targetBranchMainNode.Movement.UpperVector;

								traceLine.S = viewport.PointToPaper(traceLine.S);
								traceLine.E = viewport.PointToPaper(traceLine.E);

								parentFaceVector = viewport.VectorToPaper(parentFaceVector);

								if (parentFaceVector.IsNearXY())
								{
									parentVector = m_vector.UnitVector();
									parentMain = false;
								}
								else if (nodevector.IsNearXY())
								{
									if (CanTilt(targetBranchMainNode))
									{
										parentVector = viewport.VectorToPaper(Point.ZVector);
									}
									else
									{
										parentVector = parentFaceVector.Vertical();
									}
									parentMain = false;
								}
								else
								{
									Point ptemp = traceLine.S;

									traceLine.Move(m_vector);

									Line cross = new Line();

									Point parentHorizon = parentFaceVector;
									Point parentCheckHorizon = nodevector;
									parentHorizon.Z = 0.0;
									parentCheckHorizon.Z = 0.0;

									parentHorizon = parentHorizon.UnitVector();
									parentCheckHorizon = parentCheckHorizon.UnitVector();
									if (!parentHorizon.IsParallel(parentCheckHorizon) && GetRouteCrossPoint(checkLine, traceLine, ref cross))
									{
										m_vector = cross.E - ptemp;

										parentVector = nodevector;
									}
									else if (CanTilt(targetBranchMainNode))
									{
										parentVector = viewport.VectorToPaper(Point.ZVector);
									}
									else
									{
										parentVector = parentFaceVector.Vertical();
									}
								}
							}

							ret = true;
						}
						else
						{
							if (nodevector.IsNearXY())
							{
								parentVector = m_vector.UnitVector();
							}
							else if (CanTilt(parentMainNode))
							{
								parentVector = viewport.VectorToPaper(Point.ZVector);
							}
							else
							{

								parentVector = nodevector.Vertical();
							}

							ret = true;
						}

						parentVector.Z = 0.0;
						if (!parentVector.IsNear())
						{
							{
								parentVector = parentVector.UnitVector();

								m_vector = parentVector * m_vector.ComponentsOfVector(parentVector);

								// The rise is added to m_vector.Z only when the check line is not
								// level and the reference is fixed. On this path drop always stays
								// empty.
								if (!Calc.IsNearZero(checkLine.S.Z - checkLine.E.Z))
								{
									if (parentMain)
									{
										Point basePoint = checkLine.S + m_vector;

										checkLine.E = checkLine.ProjectXY(basePoint);

										m_vector.Z = checkLine.E.Z - checkLine.S.Z + m_vector.Z;
									}
								}
							}
						}

						// Converts back to model space, so callers always receive a model-space
						// vector.
						m_vector = viewport.VectorToModel(m_vector);
					}
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ２線の交差を求める
		/// </summary>
		/// <param name="s0">線１の開始点</param>
		/// <param name="e0">線１の終点</param>
		/// <param name="tiltCheck0">線１の傾斜検査をする場合 trueで検査</param>
		/// <param name="s1">線２の開始点</param>
		/// <param name="e1">線２の終点</param>
		/// <param name="tiltCheck1">線２の傾斜検査をする場合 trueで検査</param>
		/// <param name="cross">交差点</param>
		/// <returns>交差した場合trueを返す</returns>
		public static bool GetRouteCrossPoint(Point s0, Point e0, bool tiltCheck0, Point s1, Point e1, bool tiltCheck1, ref Line cross)
		{
			// Returns false when either line has nearly zero length or the two are parallel in 3D.
			Point v0 = s0 - e0;
			Point v1 = s1 - e1;

			if (!v0.IsNear() && !v1.IsNear())
			{
				v0 = v0.UnitVector();
				v1 = v1.UnitVector();

				if (!Point.IsParallel(v0, v1))
				{
					if (s0.IsNearXY(e0))
					{
						if (s1.IsNearXY(e1))
						{
							return false;
						}

						double t = Line.GetProjectInterpolaterXY(s1, e1, s0);
						cross.E = Line.Lerp(s1, e1, t);
						cross.S = s0;
						cross.S.Z = cross.E.Z;

						return true;
					}

					if (s1.IsNearXY(e1))
					{
						double t = Line.GetProjectInterpolaterXY(s0, e0, s1);
						cross.S = Line.Lerp(s0, e0, t);
						cross.E = s1;
						cross.E.Z = cross.S.Z;

						return true;
					}

					// This flag, read from application settings with a default of false, is used
					// only in the final rejection test below.
					bool startNodeFlag = Application.Settings.GetBoolean("StaticSettings.Facility.StartNodeFlag", false);

					// Each tilt flag comes from the slope (start Z minus end Z divided by plan
					// length) passed to Movement.CanTilt. The plan length is nonzero here because
					// vertical lines were handled above.
					bool tilt0;
					{
						Point line0 = s0 - e0;
						double stemp = s0.Z;
						double etemp = e0.Z;

						double zpos = stemp - etemp;

						tilt0 = Movement.CanTilt(zpos / line0.LengthXY());
					}
					bool tilt1;
					{
						Point line0 = s1 - e1;
						double stemp = e1.Z;
						double etemp = s1.Z;

						double zpos = etemp - stemp;

						tilt1 = Movement.CanTilt(zpos / line0.LengthXY());
					}

					Point pos = new Point();

					v0 = v0.UnitVectorXY();
					v1 = v1.UnitVectorXY();

					if (!Point.IsParallelXY(v0, v1) && Line.GetCrossPointXY(s0, e0, s1, e1, ref pos))
					{
						{
							double t = Line.GetProjectInterpolaterXY(s0, e0, pos);
							Point res = Line.Lerp(s0, e0, t);

							cross.S = res;
						}

						{
							double t = Line.GetProjectInterpolaterXY(s1, e1, pos);
							Point res = Line.Lerp(s1, e1, t);

							cross.E = res;
						}

						if (tiltCheck0)
						{
							if (!tilt0)
							{
								if( tiltCheck1 )
								{
									if( !tilt1 )
									{
										return false;
									}
								}

								double stemp = s0.Z;
								double etemp = e0.Z;

								Point ss = Line.Lerp(s0, e0, (cross.E.Z - stemp) / (etemp - stemp));

								cross.S = ss;
							}
						}

						if (tiltCheck1)
						{
							if (!tilt1)
							{
								double stemp = s1.Z;
								double etemp = e1.Z;

								Point es = Line.Lerp(s1, e1, (cross.S.Z - stemp) / (etemp - stemp));

								cross.E = es;
							}
						}

						return true;
					}

					// There is no plan crossing. Two checked, tiltable lines are rejected unless
					// StartNodeFlag is set. Otherwise the plain 3D Line.GetCrossPoint decides.
					if( !startNodeFlag && tiltCheck0 && tilt0 && tiltCheck1 && tilt1 )
					{
						return false;
					}

					return Line.GetCrossPoint(s0, e0, s1, e1, ref cross);
				}
			}
			return false;
		}

		/// <summary>
		/// ２線の交差を求める
		/// </summary>
		/// <param name="s0">線１の開始点</param>
		/// <param name="e0">線１の終点</param>
		/// <param name="s1">線２の開始点</param>
		/// <param name="e1">線２の終点</param>
		/// <param name="cross">交差点</param>
		/// <returns>交差した場合trueを返す</returns>
		public static bool GetRouteCrossPoint(Point s0, Point e0, Point s1, Point e1, ref Line cross)
		{
			// Both lines are tilt-checked.
			return(GetRouteCrossPoint(s0, e0, true, s1, e1, true, ref cross));
		}

		/// <summary>
		/// ２線の交差を求める
		/// </summary>
		/// <param name="line0">線１</param>
		/// <param name="line1">線２</param>
		/// <param name="cross">交差点</param>
		/// <returns>交差した場合trueを返す</returns>
		public static bool GetRouteCrossPoint(Line line0, Line line1, ref Line cross)
		{
			return(GetRouteCrossPoint(line0.S, line0.E, line1.S, line1.E, ref cross));
		}

		/// <summary>
		/// ルートノードと交差する直線を求める
		/// </summary>
		/// <param name="targetNode">チェック対象のノード</param>
		/// <param name="addLine">対象線</param>
		/// <param name="cross">交点</param>
		/// <returns>交差した場合trueを返す</returns>
		private bool GetRouteCrossPoint(ContainerNode targetNode, Line addLine, ref Line cross)
		{
			// Null or wedge nodes never give a crossing.
			if (null == targetNode)
			{
				return false;
			}

			ContainerNode node1 = targetNode.GetMainNode();
			if (null == node1)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (IsWedgeNode(node1))
			{
				return false;
			}

			int j = 0;

			List<ContainerNode> checknodes = new List<ContainerNode>();
			Line checkLine = new Line();

			// The parent side is tried first. A route needs at least two nodes, and its last
			// node's upper vector line becomes the check line.
			if (null != node1.Parent)
			{
				checknodes = node1.Parent.GetNodesToRouteNodeOfOtherNodeSide(node1);
				if (2 <= checknodes.Count)
				{
					checkLine = checknodes[ checknodes.Count - 1 ].Movement.GetUpperVectorLine();
				}
			}

			// If the parent side gave no route, branches are tried in order until one gives at
			// least two nodes, stopping after the last branch. Lower vector lines are swapped so
			// their direction matches the parent-side case.
			if (0 < node1.BranchNodeCount)
			{
				while( checknodes.Count < 2 )
				{
					checknodes = node1.get_Branch(j).GetNodesToRouteNodeOfOtherNodeSide(node1);
					if (2 <= checknodes.Count)
					{
						checkLine = checknodes[ checknodes.Count - 1 ].Movement.GetLowerVectorLine();
						checkLine.Swap();
					}

					if (node1.BranchNodeCount <= (++j))
					{
						break;
					}
				}
			}

			#region 交差直線チェック

			// The check line is passed end first (E, S) to the static overload with both tilt
			// checks on.
			if ((2 <= checknodes.Count) && GetRouteCrossPoint(checkLine.E, checkLine.S, addLine.S, addLine.E, ref cross))
			{
				GC.KeepAlive(this);
				return true;
			}

			#endregion 交差直線チェック

			return false;
		}

		/// <summary>
		/// 点に対しての、傾斜ラインから水平ラインへ対応する点の接地点を取得
		/// </summary>
		/// <param name="checkLine">チェック対象ライン</param>
		/// <param name="projectPoint">投影点</param>
		private Point GetTiltToFlatProjectPoint(Line checkLine, Point projectPoint)
		{
			// On a tiltable line, the point is found by plan position: the XY interpolation
			// parameter is applied to the 3D line. Otherwise an ordinary 3D projection is used.
			if (Movement.CanTilt(checkLine.Vector))
			{
				double t = checkLine.GetProjectInterpolaterXY(projectPoint);

				Point basePoint = checkLine.Lerp(t);

				GC.KeepAlive(this);
				return basePoint;
			}

			Point tiltPoint = checkLine.Project(projectPoint);

			GC.KeepAlive(this);
			return tiltPoint;
		}

		/// <summary>
		/// ベクトルに対しての、傾斜ラインから水平ラインへ対応するベクトルへ変換
		/// </summary>
		/// <param name="vector">変換ベクトル</param>
		/// <returns>水平ベクトル</returns>
		private Point GetTiltToFlatVector(Point vector)
		{
			// A tiltable vector is flattened to a unit vector in plan. Any other vector is
			// returned unchanged.
			if (Movement.CanTilt(vector))
			{
				Point flatVector = vector.UnitVectorXY();

				GC.KeepAlive(this);
				return flatVector;
			}

			GC.KeepAlive(this);
			return vector;
		}

		/// <summary>
		/// フレキシブル管の最小半径を取得
		/// </summary>
		/// <param name="spoint">開始点</param>
		/// <param name="centerpoint">中心点</param>
		/// <param name="epoint">終点</param>
		/// <returns>半径</returns>
		private double GetFlexiblePipeMinRadius(Point spoint, Point centerpoint, Point epoint)
		{
			// Takes half of the shorter arm from the center and multiplies it by the tangent of
			// half the angle between the arms (in degrees), then subtracts 0.001. Example: arms of
			// 200 and 100 at 90° give 50 × tan 45° − 0.001 = 49.999.
			double ret = 0.0;

			double const0 = spoint .Distance(centerpoint);

			double constMax = 0.5 * const0;

			double const1 = epoint.Distance(centerpoint);

			if (const0 > const1)
			{
				constMax = 0.5 * const1;
			}

			double constAngle;

			Point vEnd = epoint - centerpoint;

			constAngle = 0.5 * Point.Angle(spoint - centerpoint, vEnd);

			const0 = System.Math.Tan(Angle.ToRadian(constAngle)) * constMax;

			ret = const0 - 0.001;

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 変形に使用する情報の取得
		/// </summary>
		/// <param name="typeData">対象情報</param>
		/// <param name="elshapeType">対象タイプ</param>
		/// <param name="elshapePath">対象のパス</param>
		/// <param name="elductJointData">対象のジョイントデータ</param>
		/// <returns>変形可能な場合はtrueを返す</returns>
		private bool GetTypeChangePath(string typeData, ref string elshapeType, ref string elshapePath, ref SettingsProvider elductJointData)
		{
			// The format is type|path followed by key|value pairs. Pairs start at index 2, so
			// "T|P|k1|v1|k2" stores only k1 = v1, and a trailing key without a value is ignored.
			bool ret = false;

			if (!string.IsNullOrEmpty(typeData))
			{
				string[] path = typeData.Split('|');
				if (path.Length > 1)
				{
					elshapeType = path[0];
					elshapePath = path[1];

					// The joint data and the outputs are replaced whenever there are at least two
					// parts, even when the result is false because the type or path is empty.
					elductJointData = new SettingsProvider();

					for (int i = 3; i < path.Length; i += 2)
					{
						elductJointData[path[i - 1]] = path[i];
					}

					if (!string.IsNullOrEmpty(elshapeType))
					{
						ret = (((!string.IsNullOrEmpty(elshapePath))) || ret);
					}
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>非ダクトの用途を探す</summary>
		/// <returns>非ダクトの用途</returns>
		private Purpose FindNonDuctPurpose( )
		{
			// Looks up the purpose whose type name equals this fixed literal. Null when none
			// exists.
			return(this.FindPurpose("未設定のダクト"));
		}

		/// <summary>用途IDの用途を探す</summary>
		/// <param name="id">用途ID</param>
		/// <returns>用途</returns>
		private Purpose FindPurpose(uint id)
		{
			// ID 0 means no purpose. An entity that is not a Purpose also gives null.
			if (id == 0)
			{
				return null;
			}

			return(this.FindEntity(id) as Purpose);
		}

		/// <summary>用途名称の用途を探す</summary>
		/// <param name="purposeType">用途名称</param>
		/// <returns>用途</returns>
		private Purpose FindPurpose(string purposeType)
		{
			// Returns the first purpose with an exactly matching type name, in the collection's
			// enumeration order. Null when there is no match or no purpose collection.
			DbEntities purposes = FindEntities(typeof(Purpose));
			if (null != purposes)
			{
				foreach (Purpose purpose in purposes.Values)
				{
					if (purpose.PurposeType == purposeType)
					{
						GC.KeepAlive(this);
						return purpose;
					}
				}
			}

			return(null);
		}

		/// <summary>施設機器を探す</summary>
		/// <param name="node">ノード</param>
		/// <returns>施設機器</returns>
		public FacilityEntity FindFacilityEntity(ContainerNode node)
		{
			// A null node gives null. Otherwise the node's ID is resolved as a facility entity,
			// where ID 0 or an entity of another type also gives null.
			if (null == node)
			{
				return null;
			}

			uint id = node.ID;

			GC.KeepAlive(this);
			return (FindFacilityEntity(id));
		}

		/// <summary>施設機器を探す</summary>
		/// <param name="id">施設機器のID</param>
		/// <returns>施設機器</returns>
		private FacilityEntity FindFacilityEntity(uint id)
		{
			if (id == 0)
			{
				return null;
			}

			return(this.FindEntity(id) as FacilityEntity);
		}

		/// <summary>テキストの主単位の変換</summary>
		/// <param name="stringFormat">値</param>
		/// <param name="oldID">IDの値</param>
		/// <param name="newEntity">新しいエンティティー</param>
		/// <returns>変換後の値</returns>
		private string GetTextStringFormat(string stringFormat, uint oldID, DbEntity newEntity)
		{
			// The format is split into parallel collections. Each entry whose value equals the old
			// ID is switched to the new ID. The new entity's property text must then match the
			// recorded text, or the whole result is null.
			StringCollection text = new StringCollection();
			StringCollection stringList = new StringCollection();
			StringCollection stringIndexList = new StringCollection();
			StringCollection valueIndex = new StringCollection();
			StringCollection formatList = new StringCollection();

			StringConvert.DivStringFormat(stringFormat, text, stringList, stringIndexList, valueIndex, formatList);

			string oldstr = oldID.ToString();
			for (int i = 0; i < formatList.Count; i++)
			{
				if (stringList[i] == oldstr)
				{
					stringList[i] = newEntity.ID.ToString();
					if (formatList[i] != newEntity.GetPropertyText(Application.PropertyInfos[stringIndexList[i]], valueIndex[i]))
					{
						GC.KeepAlive(this);
						return null;
					}
				}
			}

			string ret = StringConvert.JoinStringFormat(text, stringList, stringIndexList, valueIndex, formatList);

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>部材シートに格納している対象エンティティの名称を取得</summary>
		/// <param name="shapePath">対象部材のパス</param>
		/// <returns>エンティティタイプの名称</returns>
		private string GetEntityTypeNameToCacheParts(string shapePath)
		{
			// An empty path or an uncached parts folder gives an empty string, never null.
			string ret = "";

			if (String.IsNullOrEmpty(shapePath))
			{
				GC.KeepAlive(this);
				return ret;
			}

			PartsFolder pf = this.Database.CachePartsSheets.GetPartsFolder(shapePath);
			if (pf != null)
			{
				ret = pf.EntityTypeName;
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>部材シートに格納している対象エンティティのパラメータの値を取得</summary>
		/// <param name="shapePath">対象部材のパス</param>
		/// <param name="parameterKey">対象のパラメータキー</param>
		/// <returns>パラメータの値</returns>
		private string GetParameterToCacheParts(string shapePath, string parameterKey)
		{
			PartsFolder folder;
			string ret = "";

			if (String.IsNullOrEmpty(shapePath))
			{
				GC.KeepAlive(this);
				return ret;
			}

			// An empty string is also returned when the folder lacks the key.
			folder = Database.CachePartsSheets.GetPartsFolder(shapePath);

			if (folder != null && folder.ContainsProperty(parameterKey))
			{
				ret = folder.GetPropertyValue(parameterKey);
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>主軸と副軸の成分の回転行列を求める</summary>
		/// <param name="routeItem">主軸</param>
		/// <param name="branchRouteItem">副軸</param>
		/// <param name="handleVector">チェックする点のベクトル</param>
		/// <returns>回転行列</returns>
		private Matrix GetMatrixforChainedItem(ChainedItem routeItem, ChainedItem branchRouteItem, Point handleVector)
		{
			// branchNormal is perpendicular to the route axis, lies in the plane of the route and
			// branch, and points toward the branch. The rotation about the route axis that takes
			// it to handleVector is tried with +angle, then −angle. Identity is returned when an
			// item is null, the axes are parallel, or it already matches.
			Matrix route = Matrix.Identity;

			if (null != routeItem && null != branchRouteItem && !routeItem.Vector.IsParallel(branchRouteItem.Vector))
			{
				Point vectorCross = Point.Cross(routeItem.Vector, branchRouteItem.Vector);
				Point basecros = vectorCross.UnitVector();

				Point branchCross = Point.Cross(routeItem.Vector, basecros);

				Point branchNormal = branchCross.UnitVector();

				if (branchNormal.ComponentsOfVector(branchRouteItem.Vector) < 0.0)
				{
					branchNormal = - branchNormal;
				}

				if (!handleVector.IsNear(branchNormal))
				{
					double angle = Point.Angle(handleVector, branchNormal);

					route = Matrix.RotationV(routeItem.Vector, angle);
					branchNormal *= route;

					if (!handleVector.IsNear(branchNormal))
					{
						route = Matrix.RotationV(routeItem.Vector, -angle);
					}
				}
			}

			GC.KeepAlive(this);
			return route;
		}

		/// <summary>主軸に対しての、非垂直関係の成分の回転行列を求める</summary>
		/// <param name="routeVector">主軸</param>
		/// <param name="chainedItemVector">非垂直軸</param>
		/// <param name="isParallel">二軸が平行の場合に回転させるかのフラグ　trueの場合回転を行わせる</param>
		/// <returns>回転行列 trueが指定されていない場合で二軸の状態により回転行列が求まらない場合は、Identityを返す</returns>
		private Matrix GetMatrixforChainedItem(Point routeVector, Point chainedItemVector, bool isParallel)
		{
			// The rotation of −angle is about the unit normal of the two axes. For parallel axes
			// with isParallel set, the normal is taken against Z, or against X when the route is
			// along Z. Without isParallel, Identity is returned.
			double angle = -Point.Angle(routeVector, chainedItemVector);

			Point basecros = new Point();

			if (!routeVector.IsParallel(chainedItemVector))
			{
				Point vectorCross = Point.Cross(routeVector, chainedItemVector);
				basecros = vectorCross.UnitVector();
			}
			else
			{
				if (isParallel)
				{
					if (!routeVector.IsParallel(Point.ZVector))
					{
						basecros = Point.Cross(routeVector, Point.ZVector).UnitVector();
					}
					else
					{
						basecros = Point.Cross(routeVector, Point.XVector).UnitVector();
					}
				}
				else
				{
					GC.KeepAlive(this);
					return Matrix.Identity;
				}
			}

			Matrix m = Matrix.RotationV(basecros , angle);

			GC.KeepAlive(this);
			return m;
		}

		/// <summary>主軸に対しての、非垂直関係の成分の回転行列を求める</summary>
		/// <param name="routeVector">主軸</param>
		/// <param name="chainedItemVector">非垂直軸</param>
		/// <returns>回転行列</returns>
		private Matrix GetMatrixforChainedItem(Point routeVector, Point chainedItemVector)
		{
			// Parallel axes give Identity.
			return GetMatrixforChainedItem(routeVector, chainedItemVector, false);
		}

		/// <summary>主軸と副軸の成分の回転行列を求める</summary>
		/// <param name="routeitem">主軸</param>
		/// <param name="item">指定軸</param>
		/// <returns>回転行列</returns>
		private Matrix GetMatrixforChainedItem(ChainedItem routeitem, ChainedItem item)
		{
			Matrix ret = Matrix.Identity;
			if (null != routeitem && null != item)
			{
				// Parallel item axes still get a rotation here, because isParallel is true.
				ret = GetMatrixforChainedItem(routeitem.Vector, item.Vector, true);
			}

			return ret;
		}

		/// <summary>ノード位置を交換</summary>
		/// <param name="node1">交換する位置にあるノード１</param>
		/// <param name="node2">交換する位置にあるノード２</param>
		private void SwapNode(ref ContainerNode node1, ref ContainerNode node2)
		{
			// Swaps only the caller's two references. The nodes themselves are not changed.
			ContainerNode temp = node1;
			node1 = node2;
			node2 = temp;
		}
	}
}
