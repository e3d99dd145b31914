/*
 * Handles the frame-creation command's input events: point picks, picking an arc angle, choosing
 * the context panel, refreshing the layer display, and entity pick. OnSelectChangedPoint runs each
 * time the pick list changes. It checks the drawing plane, sets the panel's angle pitch, and then,
 * by frameStyle and input mode, builds the element, sets a base point, or removes the element. For
 * the two arc styles in center-and-start/end mode, two picks switch SelectItem to
 * selectAngleOnPlane. OnMoveAngleOnPlane then previews the arc, and OnSelectAngleOnPlane creates
 * it and switches SelectItem back to selectPoint. The shared state is selectPoint, rubberItem,
 * isSetBasePoint, frameStyle and panelStyle.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 構造物生成コマンドクラス
    /// </summary>
    public partial class FrameCreate : Command
    {
        /// <summary>
        /// 角度選択時の動作
        /// </summary>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
			// Runs on every pointer move while an angle is being picked, so the preview is cleared
			// and rebuilt each time instead of piling up.
			rubberItem.Clear();

            // tempPoint is assigned further down from the start pick, and ends up as the rotated
            // end point used by the third marker and the second spoke.
            Point tempPoint;
            // The angle comes from the plane that OnSelectChangedPoint set on selectAngleOnPlane.
            // Its reference direction runs from the center to the start point, so an angle of 0
            // keeps the end point on the start point.
            double angle = tempItem.Angle;

            // 2点目から1点目(ベース)を引いた座標値を求める
            Point tempPoint2 = selectPoint[1].Point;
            Point basePoint1 = selectPoint[0].Point;

            Line randLine = new Line(basePoint1, tempPoint2);
            Point normal = randLine.Vector;

            angle = tempItem.Angle;

            // The start point is shifted so the center sits at the origin before rotating. Without
            // this, RotateZ would turn the point about the world origin and not about the arc
            // center.
            tempPoint = selectPoint[1].Point;
            // selectPoint[0] is the arc center and selectPoint[1] is the start point. Both stay in
            // the list for the whole of angle selection, because OnSelectAngleOnPlane clears the
            // list only after creating the element.
            Point basePoint = selectPoint[0].Point;
            tempPoint -= basePoint;
            // 角度を適用
            tempPoint.RotateZ(angle);

            // 1点目(ベース)を足してターゲットポイント位置にシフト
            Point tempPoint3 = selectPoint[0].Point;
            // Adding the center back moves the rotated point to its place around the center. For
            // example, with center (5,5), start (15,5) and a quarter turn, the offset (10,0)
            // becomes (0,10), and the end point is (5,15).
            tempPoint += tempPoint3;

            // The preview shows the center, the start point and the rotated end point, plus two
            // spokes from the center to each end.
            Point point = selectPoint[0].Point;
            // The center marker is added first, then the start point, then the moving end point.
            // Only the third marker changes between calls, since the first two come straight from
            // the stored picks.
            AddRubberPoint(selectPoint[0], point);
            Point point1 = selectPoint[1].Point;
            AddRubberPoint(selectPoint[0], point1);
            // tempPoint already holds the rotated end point here, so this marker follows the angle
            // under the cursor.
            AddRubberPoint(selectPoint[0], tempPoint);
            Point point2 = selectPoint[1].Point;
            Point point3 = selectPoint[0].Point;
            // The first spoke runs from the center to the fixed start point and shows where the
            // angle is measured from.
            AddRubberLine(selectPoint[0], point3, point2);

            Point point4 = selectPoint[0].Point;
            // The second spoke ends at the rotated point, so the gap between the two spokes shows
            // the swept angle.
            AddRubberLine(selectPoint[0], point4, tempPoint);
            Layout layout = selectPoint[0].Layout;
            // The preview must carry the layout of the picked points so it is drawn in the same
            // layout as the element.
            rubberItem.LayoutID = layout.ID;
            // Visible is set on every call because the Clear at the top ran first. The markers and
            // spokes show for every style, whether or not an element is built below.
            rubberItem.Visible = true;

            FrameCreateStyles enumStyle = frameStyle;

            // Only the two arc styles enter angle selection, so only they build a live element
            // here. Other styles show just the points and spokes.
            if (enumStyle == FrameCreateStyles.BeamArcType)
            {
                // The beam arc is built from the angle item tempItem itself, not from tempPoint.
                // The rotated point above feeds only the rubber markers and spoke.
                CreateBeamArcType1(tempItem);
                // A rubber redraw is requested only after a live element was built. For other
                // styles this method makes no redraw request.
                SetRedrawRubber();
            }
            else if (enumStyle == FrameCreateStyles.WallArcType)
            {
                // Walls take the same path: the wall arc is rebuilt from the same angle item on
                // every move.
                CreateWallArcType1(tempItem);
                SetRedrawRubber();
            }
        }

        /// <summary>
        /// 角度選択モード終了時の動作 (OnMoveAngleOnPlaneの逆処理)
        /// </summary>
        public override void OnLeaveAngleOnPlane()
        {
            // Leaving angle selection drops the element built during the preview, so an arc that
            // was not confirmed is not left behind.
            SetEntityNullptr();
        }

        /// <summary>
        /// 角度選択時動作 (クリック時動作)
        /// </summary>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            // A non-zero result means the layer or floor does not fit the drawing plane. The click
            // is then ignored, and the points and angle state stay as they were so the user can
            // try again.
            if (CheckLayerIDAndFloor(panelStyle.SelectedFloorName) != 0)
            {
                // GC.KeepAlive only keeps this instance reachable up to this call and changes no
                // state, so the return below leaves the command exactly as it was before the
                // click.
                GC.KeepAlive(this);
                // 作図平面エラー
                return;
            }

            // Styles other than the two arc styles create nothing here, but they still reach the
            // reset below, which clears the picks and leaves angle selection.
            FrameCreateStyles enumStyle = frameStyle;
            if (enumStyle == FrameCreateStyles.BeamArcType)
            {
                // The final element is built from the clicked angle, just as the preview was. The
                // parameter check then runs on that result.
                this.CreateBeamArcType1(item);
                // The beam parameter check runs after creation, on the element just built from the
                // clicked angle.
                CheckParametersOfBeam();
            }
            else if (enumStyle == FrameCreateStyles.WallArcType)
            {
                this.CreateWallArcType1(item);
                // Walls use their own parameter check, in the same create-then-check order as the
                // beam path.
                CheckParametersOfWall();
            }

            // After creating the element, the preview and the picked points are reset. Input then
            // goes back to point picking with no base point, so the next arc starts fresh.
            rubberItem.Clear();

            selectPoint.Clear();
            selectPoint.SetBasePoint();

			// Switching SelectItem back to selectPoint ends angle selection. The switch has to go
			// with the Clear above, because OnMoveAngleOnPlane indexes selectPoint[0] and
			// selectPoint[1], and these no longer exist once the list is empty.
			SelectItem = selectPoint;


            // The prompt is refreshed only on this path. The plane-error return above skips it, so
            // the earlier prompt stays after a rejected click.
            SetOperationMessage();
		}

		/// <summary>
		/// 選択中の点が変更された際の動作
		/// </summary>
		public override void OnSelectChangedPoint()
		{
            // Four-side and opposing-corner modes work on the drawing plane. When the last point's
            // normal is at 90 degrees to the Z axis, the Z axis lies in that plane, which these
            // modes do not accept.
            if (IsFourSideMode() || IsOpposingCornerMode())
            {
                // The Count guard keeps the index Count - 1 valid. With an empty list the plane
                // check is skipped, and the method goes on to the pitch settings and the element
                // switch.
                if (selectPoint.Count > 0)
                {
                    Point zVector = Point.ZVector;
                    // Only the most recently added point's normal is checked. Earlier points were
                    // already checked when they were added.
                    double curAngle = Point.Angle(selectPoint[selectPoint.Count - 1].Normal, zVector);
                    // A normal at 90 degrees from Z rejects the pick. A normal along Z, at 0
                    // degrees, passes and the method carries on.
                    if (Angle.IsNear(curAngle, 90)) // ( Z軸 == 作図平面 ) なら
                    {
                        // 作図平面エラー
                        selectPoint.Clear();
                        // Clear drops every pick, not just the last one, so the user has to start
                        // the shape again from the first point.
                        GC.KeepAlive(this);
                        // The return skips the pitch settings, the element switch and
                        // SetOperationMessage. On this path the method does not call
                        // SetEntityNullptr, and the prompt is not refreshed.
                        return;
                    }
                }
            }

            // オブジェクト表示フォームのパネルに各パラメータを設定
            if (
                frameStyle == FrameCreateStyles.PillarCube &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.PillarHType &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.PillarOType &&
                    IsOpposingCornerMode() ||
                frameStyle == 0 &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.BeamHType &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.WallNormal&&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.Floor &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.Ceiling &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.Roof &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.FootingCube &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.FootingCubeLean &&
                    IsOpposingCornerMode() ||
                frameStyle == FrameCreateStyles.FootingHType &&
                    IsOpposingCornerMode()
            )
            {
                // The condition above relies on && binding tighter than ||, so each style is
                // paired only with its own mode test. The pitch is written only when the first
                // point has just arrived, and later picks leave the panel as it is.
                if (selectPoint.Count == 1)
                {
                    // Opposing-corner modes use the "X,Y" pitch so the second corner follows the
                    // axes.
                    string anglePitch = "X,Y";
                    // The pitch is written to the panel that belongs to selectPoint, so it applies
                    // to the picks that follow the first one.
                    selectPoint.Panel.AnglePitch = anglePitch;
                    // Every branch of this chain writes LengthPitchModel 0 along with its angle
                    // pitch.
                    selectPoint.Panel.LengthPitchModel = 0;
				}
			}
			else if
            (
                frameStyle == 0 &&
                    (IsEdgeMode() ||
                        IsContinuouslyEdgeMode()) ||
                frameStyle == FrameCreateStyles.BeamArcType &&
                    IsEdgeMode() ||
                frameStyle == FrameCreateStyles.BeamArcType &&
                    IsEdgeAndOffsetMode() ||
                frameStyle == FrameCreateStyles.BeamHType &&
                    (IsEdgeMode() ||
                        IsContinuouslyEdgeMode() ||
                        IsEdgeSizeMode() ||
                        IsContinuouslyEdgeSizeMode()) ||
                frameStyle == FrameCreateStyles.PillarCylinder &&
                    IsCenterAndRadiusMode()  ||
                frameStyle == FrameCreateStyles.WallNormal &&
                    (IsEdgeMode() ||
                        IsContinuouslyEdgeMode()) ||
                frameStyle == FrameCreateStyles.WallArcType &&
                    IsEdgeMode() ||
                frameStyle == FrameCreateStyles.WallArcType &&
                    IsEdgeAndOffsetMode() ||
                frameStyle == FrameCreateStyles.Floor &&
                    IsMultiPointMode() ||
                frameStyle == FrameCreateStyles.Ceiling &&
                    IsMultiPointMode() ||
                frameStyle == FrameCreateStyles.Roof &&
                    IsMultiPointMode()
            )
            {
                // Style value 0 is listed here only with the two plain edge modes. The switch
                // below also handles it in the two size modes, but this list does not, so for
                // style 0 in a size mode no pitch is written.
                if (selectPoint.Count == 1)
                {
                    // Edge, continuous, center-and-radius and multi-point modes use a 15 pitch for
                    // the direction from the base point.
                    string anglePitch = "15";
                    selectPoint.Panel.AnglePitch = anglePitch;
                    selectPoint.Panel.LengthPitchModel = 0;
				}
			}
			else if (frameStyle == FrameCreateStyles.BeamArcType && IsCenterAndSEPointMode() || 
				     frameStyle == FrameCreateStyles.WallArcType && IsCenterAndSEPointMode())
            {
                // This branch has no Count check, so the 15 pitch is written on every change in
                // center-and-start/end mode, including for an empty list and at the second pick.
                string anglePitch = "15";
                selectPoint.Panel.AnglePitch = anglePitch;
                selectPoint.Panel.LengthPitchModel = 0;
			}
			else if
            (
                frameStyle == FrameCreateStyles.PillarCube &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.PillarHType &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.PillarOType &&
                    IsFourSideMode() ||
                frameStyle == 0 &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.BeamHType &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.WallNormal &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.Floor &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.Ceiling &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.Roof &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.FootingCube &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.FootingCubeLean &&
                    IsFourSideMode() ||
                frameStyle == FrameCreateStyles.FootingHType &&
                    IsFourSideMode()
            )
            {
                // If no branch of the chain matches, for example any style in one-point mode, the
                // panel pitch is left untouched.
                if (selectPoint.Count == 1)
                {
                    // Four-side modes use a 45 pitch.
                    string anglePitch = "45";
                    selectPoint.Panel.AnglePitch = anglePitch;
                    selectPoint.Panel.LengthPitchModel = 0;
				}
			}

            // Each style and mode builds the element once enough points exist. With exactly one
            // point it sets the base point for the preview, and with none it removes the element
            // and clears the base point. A count between one and the required number does nothing
            // here.
            FrameCreateStyles enumStyle = frameStyle;
            // A style with no case below leaves the switch without building or removing anything,
            // and only the prompt is refreshed after it.
            switch (enumStyle)
            {
                // case 0 matches the style whose enum value is zero, the same value tested as
                // frameStyle == 0 in the pitch chain above.
                case 0:
                    {
                        if (IsOpposingCornerMode())
                        {
                            // Two or more points build the element from selectPoint[1]. Extra
                            // points beyond two are not read.
                            if (selectPoint.Count >= 2)
                            {
                                // CreateBeam1 is given only the second corner. The first corner
                                // was stored as the base point when the count was one.
                                CreateBeam1(selectPoint[1]);
                                CheckParametersOfBeam();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                // The base point lets the rubber band run from the first pick to
                                // the cursor before a second pick exists.
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();

                                // SetBasePoint with no argument is the empty-list counterpart of
                                // SetBasePoint(point): it takes away the anchor that was set at
                                // one pick.
                                selectPoint.SetBasePoint();
                            }
                        }
                        else if (IsEdgeMode() || IsEdgeSizeMode())
                        {
                            // Edge and edge-size modes share one branch, so both build with
                            // CreateBeam2 from the second pick. Nothing in this method tells the
                            // two modes apart.
                            if (selectPoint.Count >= 2)
                            {
                                CreateBeam2(selectPoint[1]);
                                CheckParametersOfBeam();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsContinuouslyEdgeMode() || IsContinuouslyEdgeSizeMode())
                        {
                            // In continuous edge mode each click may leave only one point in the
                            // list. The isSetBasePoint flag records whether a base from the
                            // previous segment exists. When it does, the next segment runs from
                            // that base to the single new point, which chains the segments
                            // together.
                            if (selectPoint.Count >= 2)
                            {
                                // With two or more picks the segment is built from selectPoint[1],
                                // as in plain edge mode. The isSetBasePoint flag is neither read
                                // nor changed on this path.
                                CreateBeam2(selectPoint[1]);
                                CheckParametersOfBeam();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // When isSetBasePoint is already true, the single point is the end
                                // of a new segment and not a new start.
                                if (isSetBasePoint)
                                {
                                    // Example: the first click stores A as base and sets the flag.
                                    // When the list later holds only a new point B, CreateBeam2
                                    // builds the segment from A to B. GetBasePoint returns the
                                    // stored base, not a list entry.
                                    Point tempPoint = selectPoint.GetBasePoint();
                                    CreateBeam2(tempPoint, selectPoint[0]);
                                    CheckParametersOfBeam();
								}
                                else
                                {
                                    // 1点のみのときは基点を設定する
                                    Point tempPoint = selectPoint[0].Point;
                                    selectPoint.SetBasePoint(tempPoint);
                                    // Marks that the next lone point should be joined to this
                                    // base.
                                    isSetBasePoint = true;
								}
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
								// With no points the chain is broken, so the flag is reset. The
								// next click then starts a new base and does not join an old one.
								isSetBasePoint = false;
							}
						}
                        else if (IsFourSideMode())
                        {
                            // Four points are needed. The element is built from the fourth point,
                            // and the preview is cleared because no further rubber band is wanted
                            // once the shape is complete.
                            if (selectPoint.Count >= 4)
                            {
                                // Only selectPoint[3] is passed to CreateBeam3 here. Any picks
                                // after the fourth are not read by this branch.
                                CreateBeam3(selectPoint[3]);
                                CheckParametersOfBeam();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                // This else runs for an empty list and also for two or three
                                // picks. So on each of those picks, an incomplete four-side input
                                // removes the element and clears the base point.
                                selectPoint.SetBasePoint();
							}
						}
                        // Every case ends with break, because C# does not allow a non-empty case
                        // to fall into the next case label.
                        break;
					}
             
                case FrameCreateStyles.BeamArcType:
                    {
                        // Only center-and-start/end mode switches input to angle picking. The edge
                        // modes below build the arc straight from picked points.
                        if (IsCenterAndSEPointMode())
                        {
                            // Exactly two points, the center and the start point, switch input to
                            // angle selection. The plane passes through the center with the first
                            // point's normal, and the reference direction runs from the center to
                            // the start point, so an angle of 0 lies on the start point.
                            if (selectPoint.Count == 2)
                            {
                                // The count must be exactly two here. A third pick goes to the
                                // final else below and removes the element and base point, just as
                                // an empty list does.
                                Point tempPoint3 = selectPoint[1].Point;
                                Point tempPoint4 = selectPoint[0].Point;
                                // The line runs from the center to the start point, and its Vector
                                // becomes the zero-angle direction passed to SetPlane.
                                Line tempLine = new Line(tempPoint4, tempPoint3);
                                Point tempNormal = tempLine.Vector;

                                // The plane normal is taken from the center pick only. The start
                                // pick adds just its position.
                                Point normal = selectPoint[0].Normal;
                                Point point = selectPoint[0].Point;
                                // FullAngle lets the end angle fall anywhere around the circle.
                                this.selectAngleOnPlane.SetPlane(DrawingMode, point, normal, tempNormal, 0.0, SelectAngleOnPlane.AngleRangeMode.FullAngle);

                                // From here the angle handlers above take the clicks until the arc
                                // is created and SelectItem is set back to selectPoint.
                                this.SelectItem = this.selectAngleOnPlane;
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                SetEntityNullptr();
                                // Unlike most one-point branches, this one removes the element
                                // first, so nothing built earlier stays while only the center is
                                // picked.
                                Point point = selectPoint[0].Point;
                                selectPoint.SetBasePoint(point);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsEdgeMode())
                        {
                            // Beam arc edge mode needs two picks and builds from the second. At
                            // one pick it sets the base without removing the element, unlike the
                            // center branch above.
                            if (selectPoint.Count >= 2)
                            {
                                this.CreateBeamArcType2(selectPoint[1]);
                                CheckParametersOfBeam();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsEdgeAndOffsetMode())
                        {
                            // Edge-and-offset mode needs three points, two edge ends and an
                            // offset, and builds from the third.
                            if (selectPoint.Count >= 3)
                            {
                                // The third pick is the one passed to CreateBeamArcType3. The two
                                // earlier picks are the edge ends.
                                this.CreateBeamArcType3(selectPoint[2]);
                                CheckParametersOfBeam();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                // This else also runs when exactly two picks exist. So after the
                                // second edge pick, the element is removed and the base cleared
                                // until the third pick arrives.
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}
             
                // BeamHType uses the same calls as case 0 (CreateBeam1, CreateBeam2 and
                // CreateBeam3) in the same four modes, so its point handling is the same.
                case FrameCreateStyles.BeamHType:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateBeam1(selectPoint[1]);
                                CheckParametersOfBeam();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsEdgeMode() || IsEdgeSizeMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateBeam2(selectPoint[1]);
                                CheckParametersOfBeam();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsContinuouslyEdgeMode() || IsContinuouslyEdgeSizeMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateBeam2(selectPoint[1]);
                                CheckParametersOfBeam();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // The chaining rule matches case 0: with the flag set, a lone pick
                                // becomes the end of a segment that starts at the stored base.
                                if (isSetBasePoint)
                                {
                                    Point tempPoint = selectPoint.GetBasePoint();
                                    CreateBeam2(tempPoint, selectPoint[0]);
                                    CheckParametersOfBeam();
								}
                                else
                                {
                                    // 1点のみのときは基点を設定する
                                    Point tempPoint = selectPoint[0].Point;
                                    selectPoint.SetBasePoint(tempPoint);
                                    isSetBasePoint = true;
								}
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
								isSetBasePoint = false;
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreateBeam3(selectPoint[3]);
                                CheckParametersOfBeam();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                // As in case 0, two or three picks reach this else and remove the
                                // element and base point.
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}
             
                // PillarCube has no edge or continuous modes. Its modes are opposing corner, one
                // point and four sides.
                case FrameCreateStyles.PillarCube:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                // Pillars take the second corner through CreatePillar1, just as
                                // beams use CreateBeam1, and are then checked with the pillar
                                // parameter check.
                                CreatePillar1(selectPoint[1]);
                                CheckParametersOfPillar();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsOnePointMode())
                        {
                            // One-point mode places the element at the first point as soon as it
                            // exists. It has no base-point stage.
                            if (selectPoint.Count >= 1)
                            {
                                // Only selectPoint[0] is used, so picks after the first do not
                                // change the pillar in this branch.
                                CreatePillar2(selectPoint[0]);
                                CheckParametersOfPillar();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreatePillar3(selectPoint[3]);
                                CheckParametersOfPillar();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                // Two or three picks in four-side mode also land here and remove
                                // the pillar.
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}
             
                case FrameCreateStyles.PillarCylinder:
                    {
                        // PillarCylinder has only opposing-corner and one-point branches.
                        // Center-and-radius mode, which gets a 15 pitch above, matches neither
                        // branch, so in that mode this switch builds nothing.
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                // The cylinder has its own create calls but uses the same pillar
                                // parameter check as the other pillars.
                                CreatePillarCylinder1(selectPoint[1]);
                                CheckParametersOfPillar();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsOnePointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                CreatePillarCylinder2(selectPoint[0]);
                                CheckParametersOfPillar();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}
             
                // PillarHType uses the same CreatePillar1, CreatePillar2 and CreatePillar3 calls
                // as PillarCube.
                case FrameCreateStyles.PillarHType:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreatePillar1(selectPoint[1]);
                                CheckParametersOfPillar();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsOnePointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                CreatePillar2(selectPoint[0]);
                                CheckParametersOfPillar();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreatePillar3(selectPoint[3]);
                                CheckParametersOfPillar();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}

                // PillarOType also shares the PillarCube calls. Within this switch, only the case
                // label tells the three styles apart.
                case FrameCreateStyles.PillarOType:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreatePillar1(selectPoint[1]);
                                CheckParametersOfPillar();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsOnePointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                CreatePillar2(selectPoint[0]);
                                CheckParametersOfPillar();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreatePillar3(selectPoint[3]);
                                CheckParametersOfPillar();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}

                // WallNormal follows the beam modes, but it checks only plain edge and plain
                // continuous edge. The size variants handled for beams are not tested here.
                case FrameCreateStyles.WallNormal:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateWall1(selectPoint[1]);
                                CheckParametersOfWall();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsEdgeMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateWall2(selectPoint[1]);
                                CheckParametersOfWall();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsContinuouslyEdgeMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                // The two-pick path builds a wall without trimming. Only the
                                // chained one-pick path below calls WallTrim.
                                CreateWall2(selectPoint[1]);
                                CheckParametersOfWall();
							}
                            else if (selectPoint.Count == 1)
                            {
                                if (isSetBasePoint)
                                {
                                    Point tempPoint = selectPoint.GetBasePoint();
                                    // WallTrim is given entityWall right after CreateWall2, so it
                                    // works on whatever CreateWall2 left in that field.
                                    CreateWall2(tempPoint, selectPoint[0]);
                                    // Each chained wall segment is trimmed so it joins the wall
                                    // before it. Beams in the same mode are not trimmed.
                                    WallTrim(entityWall);
                                    CheckParametersOfWall();
								}
                                else
                                {
                                    // 1点のみのときは基点を設定する
                                    Point tempPoint = selectPoint[0].Point;
                                    selectPoint.SetBasePoint(tempPoint);
                                    isSetBasePoint = true;
								}
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
                                isSetBasePoint = false;
							}
						}
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreateWall3(selectPoint[3]);
                                CheckParametersOfWall();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                // Two or three picks in four-side mode reach this else too and
                                // remove the wall.
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}
             
                // WallArcType follows BeamArcType, with the wall create calls and the wall
                // parameter check in place of the beam ones.
                case FrameCreateStyles.WallArcType:
                    {
                        if (IsCenterAndSEPointMode())
                        {
                            if (selectPoint.Count == 2)
                            {
                                Point tempPoint3 = selectPoint[1].Point;
                                Point tempPoint4 = selectPoint[0].Point;
                                Line tempLine = new Line(tempPoint4, tempPoint3);
                                Point tempNormal = tempLine.Vector;

                                Point normal = selectPoint[0].Normal;
                                Point point = selectPoint[0].Point;
                                // The plane is set up as for the beam arc: the center point, the
                                // center normal, the center-to-start direction, 0.0, and a
                                // full-circle range.
                                this.selectAngleOnPlane.SetPlane(DrawingMode, point, normal, tempNormal, 0.0, SelectAngleOnPlane.AngleRangeMode.FullAngle);

                                // From here, clicks go to OnSelectAngleOnPlane, which creates the
                                // wall arc through CreateWallArcType1.
                                this.SelectItem = this.selectAngleOnPlane;
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                SetEntityNullptr();
                                Point point = selectPoint[0].Point;
                                selectPoint.SetBasePoint(point);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsEdgeMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                this.CreateWallArcType2(selectPoint[1]);

                                CheckParametersOfWall();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                SetEntityNullptr();
                                // Wall arc edge mode removes the element at one pick, while the
                                // beam arc edge branch only sets the base.
                                Point point = selectPoint[0].Point;
                                selectPoint.SetBasePoint(point);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsEdgeAndOffsetMode())
                        {
                            if (selectPoint.Count >= 3)
                            {
                                this.CreateWallArcType3(selectPoint[2]);
                                CheckParametersOfWall();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point point = selectPoint[0].Point;
                                selectPoint.SetBasePoint(point);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                // With exactly two picks this else runs as well, so the wall arc
                                // is removed until the offset pick arrives.
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}

                // Floor, Ceiling and Roof add multi-point mode to the opposing-corner, one-point
                // and four-side modes.
                case FrameCreateStyles.Floor:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateFloor1(selectPoint[1]);
                                CheckParametersOfFloor();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsOnePointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                // One-point mode builds the floor from the first pick as soon as
                                // it exists, and ignores any later picks.
                                CreateFloor2(selectPoint[0]);
                                CheckParametersOfFloor();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreateFloor3(selectPoint[3]);
                                CheckParametersOfFloor();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsMultiPointMode())
                        {
                            // Multi-point mode rebuilds the outline from the whole point list on
                            // every click, with no single point passed in. The last point then
                            // becomes the base, so the rubber band runs from it to the cursor.
                            if (selectPoint.Count >= 1)
                            {
                                // CreateFloor4 is passed null, not a pick. Example: with picks P0,
                                // P1 and P2, the outline is rebuilt from the list and P2 becomes
                                // the base for the next rubber band segment.
                                CreateFloor4(null);

                                // Count is at least one here, so lastIndex is never negative.
                                int lastIndex = selectPoint.Count - 1;
                                Point tempPoint = selectPoint[lastIndex].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        break;
					}

                case FrameCreateStyles.Ceiling:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateCeiling1(selectPoint[1]);
                                CheckParametersOfCeiling();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsOnePointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                CreateCeiling2(selectPoint[0]);
                                CheckParametersOfCeiling();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreateCeiling3(selectPoint[3]);
                                CheckParametersOfCeiling();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsMultiPointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                // Ceiling multi-point follows the floor path: it rebuilds with
                                // null, then moves the base to the newest pick.
                                CreateCeiling4(null);

                                int lastIndex = selectPoint.Count - 1;
                                Point tempPoint = selectPoint[lastIndex].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        break;
					}

                case FrameCreateStyles.Roof:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                CreateRoof1(selectPoint[1]);
                                CheckParametersOfRoof();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsOnePointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                CreateRoof2(selectPoint[0]);
                                CheckParametersOfRoof();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreateRoof3(selectPoint[3]);
                                CheckParametersOfRoof();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsMultiPointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                // Roof multi-point follows the same rebuild-then-move-base order
                                // as floor and ceiling.
                                CreateRoof4(null);

                                int lastIndex = selectPoint.Count - 1;
                                Point tempPoint = selectPoint[lastIndex].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        break;
					}

                // The three footing styles share the same point handling. They differ only in the
                // context panel shown.
                case FrameCreateStyles.FootingCube:
                // C# allows stacked case labels with no code between them, so all three footing
                // styles reach the same block.
                case FrameCreateStyles.FootingCubeLean:
                case FrameCreateStyles.FootingHType:
                    {
                        if (IsOpposingCornerMode())
                        {
                            if (selectPoint.Count >= 2)
                            {
                                // All footing styles use the CreateFooting calls and the footing
                                // parameter check, and frameStyle is not tested again inside this
                                // block.
                                CreateFooting1(selectPoint[1]);
                                CheckParametersOfFooting();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
						}
                        else if (IsOnePointMode())
                        {
                            if (selectPoint.Count >= 1)
                            {
                                CreateFooting2(selectPoint[0]);
                                CheckParametersOfFooting();
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                selectPoint.SetBasePoint();
							}
                        }
                        else if (IsFourSideMode())
                        {
                            if (selectPoint.Count >= 4)
                            {
                                CreateFooting3(selectPoint[3]);
                                CheckParametersOfFooting();

                                rubberItem.Clear();
							}
                            else if (selectPoint.Count == 1)
                            {
                                // 1点のみのときは基点を設定する
                                Point tempPoint = selectPoint[0].Point;
                                selectPoint.SetBasePoint(tempPoint);
							}
                            else
                            {
                                // 点が指定されていないときは図形を削除する
                                SetEntityNullptr();
                                // Two or three picks in four-side mode also reach this else and
                                // remove the footing.
                                selectPoint.SetBasePoint();
							}
						}
                        break;
					}
            }

			// The prompt is refreshed after every change so it matches the new point count and
			// mode.
			SetOperationMessage();
		}

		/// <summary>
		/// 状況に応じたオブジェクト表示フォームを設定
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// 作図パネル表示
			switch (frameStyle)
			{
				// Each time the form is shown, a new panel is built from the settings stored in
				// panelStyle for the current style. A style not listed here leaves
				// contextForm.Panel as it was.
				case FrameCreateStyles.BeamCube:

					// Each panel is constructed from the settings object kept in panelStyle for
					// its style, so a panel shown again for the same style starts from those
					// stored settings.
					BeamCubeCreateContextPanel beamCubeCreatePanel = new BeamCubeCreateContextPanel(panelStyle.beamCubeCreatePanel);
					contextForm.Panel = beamCubeCreatePanel;

					break;
				case FrameCreateStyles.BeamArcType:
					BeamArcTypeCreateContextPanel beamArcTypeCreatePanel = new BeamArcTypeCreateContextPanel(panelStyle.beamArcTypeCreatePanel);
					contextForm.Panel = beamArcTypeCreatePanel;

					break;
				case FrameCreateStyles.BeamHType:
					BeamHTypeCreateContextPanel beamHTypeCreatePanel = new BeamHTypeCreateContextPanel(panelStyle.beamHTypeCreatePanel);
					contextForm.Panel = beamHTypeCreatePanel;

					break;
				case FrameCreateStyles.PillarCube:
					PillarCubeCreateContextPanel pillarCubeCreatePanel = new PillarCubeCreateContextPanel(panelStyle.pillarCubeCreatePanel);
					contextForm.Panel = pillarCubeCreatePanel;

					break;
				case FrameCreateStyles.PillarCylinder:
					PillarCylinderCreateContextPanel pillarCylinderCreatePanel = new PillarCylinderCreateContextPanel(panelStyle.pillarCylinderCreatePanel);
					contextForm.Panel = pillarCylinderCreatePanel;

					break;
				case FrameCreateStyles.PillarHType:
					PillarHTypeCreateContextPanel pillarHTypeCreatePanel = new PillarHTypeCreateContextPanel(panelStyle.pillarHTypeCreatePanel);
					contextForm.Panel = pillarHTypeCreatePanel;

					break;
				case FrameCreateStyles.PillarOType:
					PillarOTypeCreateContextPanel pillarOTypeCreatePanel = new PillarOTypeCreateContextPanel(panelStyle.pillarOTypeCreatePanel);
					contextForm.Panel = pillarOTypeCreatePanel;

					break;
				case FrameCreateStyles.WallNormal:
					WallNormalCreateContextPanel wallNormalCreatePanel = new WallNormalCreateContextPanel(panelStyle.wallNormalCreatePanel);
					contextForm.Panel = wallNormalCreatePanel;

					break;
				case FrameCreateStyles.WallArcType:
					WallArcTypeCreateContextPanel wallArcTypeCreatePanel = new WallArcTypeCreateContextPanel(panelStyle.wallArcTypeCreatePanel);
					contextForm.Panel = wallArcTypeCreatePanel;

					break;
				case FrameCreateStyles.Floor:
					FloorCreateContextPanel floorCreatePanel = new FloorCreateContextPanel(panelStyle.floorCreatePanel);
					contextForm.Panel = floorCreatePanel;

					break;
				case FrameCreateStyles.Ceiling:
					CeilingCreateContextPanel ceilingCreatePanel = new CeilingCreateContextPanel(panelStyle.ceilingCreatePanel);
					contextForm.Panel = ceilingCreatePanel;

					break;
				case FrameCreateStyles.Roof:
					RoofCreateContextPanel roofCreatePanel = new RoofCreateContextPanel(panelStyle.roofCreatePanel);
					contextForm.Panel = roofCreatePanel;

					break;
				// Each footing style gets its own panel, even though the point handling treats the
				// three alike.
				case FrameCreateStyles.FootingCube:
					FootingCubeCreateContextPanel footingCubeCreatePanel = new FootingCubeCreateContextPanel(panelStyle.footingCubeCreatePanel);
					contextForm.Panel = footingCubeCreatePanel;

					break;
				case FrameCreateStyles.FootingCubeLean:
					FootingCubeLeanCreateContextPanel footingCubeLeanCreatePanel = new FootingCubeLeanCreateContextPanel(panelStyle.footingCubeLeanCreatePanel);
					contextForm.Panel = footingCubeLeanCreatePanel;

					break;
				case FrameCreateStyles.FootingHType:
					FootingHTypeCreateContextPanel footingHTypeCreatePanel = new FootingHTypeCreateContextPanel(panelStyle.footingHTypeCreatePanel);
					contextForm.Panel = footingHTypeCreatePanel;

					break;
			}

			// GC.KeepAlive only keeps this instance reachable up to here, and the panel choice
			// above is already complete.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図レイヤーの表示を更新する
		/// </summary>
		public override void OnLayerChanged()
		{
			// The layer display is updated only when the display panel exists and the current
			// layer is found. Otherwise the panel keeps its earlier color, width and pattern.
			if (panelDisplay != null)
			{
				// レイヤーを検索
				Layer tempLayer = Layers.FindLayer(GetLayerID());
				// Color, width and pattern are written together from one layer, so the panel shows
				// all three from the same layer.
				if (tempLayer != null)
				{
					// 色
					panelDisplay.LayerColor = tempLayer.PenColor;
					// 太さ
					panelDisplay.LayerWidth = tempLayer.PenWidth;
					// 線種
					panelDisplay.LayerPattern = tempLayer.PenPattern;
				}
			}

			// As in the other handlers, GC.KeepAlive changes no state and only keeps this instance
			// reachable up to this point.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形スポイト実行時の動作
		/// </summary>
		/// <param name="key">キー文字列</param>
		/// <param name="entity">図形</param>
		/// <returns>イベント禁止可能フラグ</returns>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // Always returns true, whatever the key or entity, so the entity pick is allowed for
            // this command.
            return true;
        }
    }
}
