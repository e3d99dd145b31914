/*
 * Moves the panel's camera over time and in response to mouse input. A timer calls
 * ChangeViewEvent, which measures the milliseconds since lastTime. It then either plays a movie by
 * interpolating between the first two entries of MovieFrames, or steps the view for the current
 * ActionType. The Timer methods set ActionType and lastTime before ticks begin, and TimerStop
 * resets the action and stops the movie panel. MouseMoveEvent derives a view from DragStartView
 * and the total drag offset, or moves or rotates a selected cut plane. The fit methods compute a
 * view framing boxes or a point, then either assign View directly or store it in sweepPoint and
 * start a MouseLDoubleDown action that the timer sweeps toward.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using ValleLia.Math;

namespace ValleLia.Shading
{
    public partial class ShadingPanel
    {

        /// <summary>
        /// EventHandler of ChangeView
        /// </summary>
        /// <param name="sender">Object that sent the message</param>
        /// <param name="e">EventArgs</param>
        public void ChangeViewEvent(object sender, EventArgs e)
        {
            // If the form is not active during movie playback, playback is stopped instead of
            // advanced.
            if (!ShadingForm.IsActive() && ActionType == ActionTypes.MoviePlay)
            {
                TimerStop();
                return;
            }

            // Debug
            if (Application.Debug)
                Application.Message.Debug("CGのデバッグ", "ShadingPanel::ChangeViewEvent " + DateTime.Now.Millisecond);

            // Without a document, or while the device is disabled, the tick does nothing. lastTime
            // is left untouched, so the next usable tick measures from whenever it was last set.
            if (shadingDocument == null || DeviceDisabled)
                return;

            float interval;     //MoveSpeed

            // timeSpan is the wall-clock milliseconds since the previous tick. lastTime is reset
            // immediately so each tick measures only its own interval. For example, ticks at 0 ms
            // and 33 ms give timeSpan 33 and elapsedSeconds 0.033 further down.
            var moveSpeed = MoveSpeed;
            var t = DateTime.Now - lastTime;
            var timeSpan = (float)t.TotalMilliseconds;
            lastTime = DateTime.Now;

            // With zero MoveSpeed, or a non-positive interval, nothing moves. lastTime has already
            // been updated, so the skipped time is not added to a later tick.
            if ((moveSpeed.X == 0 && moveSpeed.Y == 0) || timeSpan <= 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The rotate flag stays set only while the button-rotate action is the one running.
            if (ActionType != ActionTypes.BtnRotate)
                IsSetRotate = false;

            // shadingView starts as a copy of the current view and is compared with View at the
            // end to decide whether to redraw.
            ShadingView shadingView = View;

            // Set when the next movie scene needs its CG area updated. It forces the scene switch
            // and redraw at the end even if the view did not move.
            var isPartsSearched = false;

            // Movie playback consumes MovieFrames from the front. MoviePositonTime is how far
            // playback has progressed from frame 0 toward frame 1.
            if (ActionType == ActionTypes.MoviePlay)
            {
                if (MovieFrames == null || MovieFrames.Count == 0)
                {
                    TimerStop();
                    return;
                }

                // After a frame boundary or scene change, a pause was requested, and it is carried
                // out once here.
                if (MovieSleep)
                {
                    // spdRate is Speed/50, multiplied by the second frame's SafeFrameSpeed when
                    // one exists; the thread running this handler then sleeps 500/spdRate ms. For
                    // example, Speed 50 with frame speed 2 gives spdRate 2 and a 250 ms sleep, so
                    // a higher Speed shortens the pause.
                    var spdRate = ShadingForm.MoviePanel.Speed / 50f;

                    if (MovieFrames.Count >= 2)
                        spdRate = (float)(MovieFrames[1].SafeFrameSpeed * spdRate);

                    // Sleep
                    Thread.Sleep((int)(500d / spdRate)); // 一度待ってscene変更待ちを実施
                    lastTime = DateTime.Now;             // Sleepしていた間はいらないので再挿入

                    MovieSleep = false;

                    // The tick ends here on the first frame, or when the next scene differs and
                    // its CG area was already updated. Movement then resumes on a later tick.
                    var nextScene = MovieNextScene;
                    if (nextScene != null && (FirstMovieFrame || !nextScene.IsSame && nextScene.IsCGAreaUpdated))
                        return;
                }

                // With one frame left there is nothing to interpolate toward, so SetNextMovie is
                // asked for more and the list is checked again.
                if (MovieFrames.Count == 1)
                {
                    ShadingForm.MoviePanel.SetNextMovie();

                    if (MovieFrames.Count == 0)
                    {
                        TimerStop();
                    }
                    else
                    {
                        // The remaining first frame is shown as it is, the position restarts at 0,
                        // and the next tick pauses.
                        shadingView = MovieFrames[0].View;
                        MoviePositonTime = 0;

                        MovieSleep = true;
                    }
                }
                // If interference check screen, process according to the time of interference check frame
                else if (IsInterference)
                {
                    // Counts 0 and 1 were handled above, so at least two frames exist here and
                    // MovieFrames[1] is valid. The panel selection is synced at the start of each
                    // segment, when the position is 0.
                    if (MoviePositonTime == 0)
                    {
                        ShadingForm.MoviePanel.UpdateSelectedByMoviePlay();
                    }

                    //Position   //face camera
                    interval = MovieFrames[0].View.GetLapTime(MovieFrames[1].View, MovieLength, MovieAngle);

                    // interval, from GetLapTime with MovieLength and MovieAngle, is the position
                    // span that must be covered to move from frame 0 to frame 1.
                    if (MovieNextScene != null && MovieNextScene.CGAreaShouldUpdate)
                    {
                        // A zero span would end the segment immediately. When a scene update is
                        // due, the span is replaced by 5 so the frame holds for 5 position units.
                        if (Calc.IsNearZero(interval))  //カメラ移動なし（ゼロ割防止）
                            interval = 5f; //補間間隔　調整値

                        isPartsSearched = true;
                    }

                    // The position advance is Speed × seconds × frame 1's SafeFrameSpeed. For
                    // example, Speed 50, 40 ms and speed 1 add 2 units.
                    var xLength = ShadingForm.MoviePanel.Speed * (timeSpan / 1000d);
                    var moveDistance = MovieFrames[1].SafeFrameSpeed * xLength;
                    MoviePositonTime = (float)(MoviePositonTime + moveDistance);

                    // In this interference branch, at most one frame is dropped per tick. Any
                    // overshoot past interval is discarded because the position restarts at 0.
                    if (MoviePositonTime >= interval || Calc.IsNearZero(interval))    // Next Frame
                    {
                        MovieFrames.RemoveAt(0);
                        FirstMovieFrame = false;

                        // The next scene is prepared from the new frame 1 only while at least two
                        // frames remain; with one left, the single-frame branch runs next tick.
                        if (MovieNextScene != null)
                        {
                            if (MovieFrames.Count >= 2)
                            {
                                MovieNextScene.Update(MovieFrames[1], ShadingForm.ScenePanel.Scenes);
                            }
                        }

                        shadingView = MovieFrames[0].View;
                        MoviePositonTime = 0;

                        MovieSleep = true;
                    }
                    else
                    {
                        // Otherwise the view is interpolated. For example, position 2 of interval
                        // 10 gives ratio 0.2 of the way from frame 0 to frame 1.
                        var xTimeRatio = (float)MoviePositonTime / (float)interval;
                        shadingView = MovieFrames[0].View.GetMovieView(MovieFrames[1].View, xTimeRatio);
                    }
                }
                else
                {
                    //Position     //face camera
                    interval = MovieFrames[0].View.GetLapTime(MovieFrames[1].View, MovieLength, MovieAngle);

                    if (MovieNextScene != null && MovieNextScene.CGAreaShouldUpdate)
                    {
                        if (Calc.IsNearZero(interval))  //カメラ移動なし（ゼロ割防止）
                            interval = 5f; //補間間隔　調整値

                        isPartsSearched = true;
                    }

                    var elapsedTimeTimesSpeed = (float)ShadingForm.MoviePanel.Speed * (timeSpan / 1000d);
                    var timeSpanTimeFrameSpeed = MovieFrames[1].SafeFrameSpeed * elapsedTimeTimesSpeed;
                    MoviePositonTime = (float)(MoviePositonTime + timeSpanTimeFrameSpeed);
                    // Unlike the interference branch, this loop can drop several frames in one
                    // tick and carries the overshoot forward. With position 25 and intervals of
                    // 10, two frames are dropped and 5 remains. A near-zero interval counts as an
                    // immediate boundary, so frames with no camera movement are passed in the same
                    // tick.
                    while (MoviePositonTime >= interval || Calc.IsNearZero(interval))    // Next Frame
                    {
                        MovieFrames.RemoveAt(0);
                        FirstMovieFrame = false;

                        ShadingForm.MoviePanel.UpdateSelectedByMoviePlay();
                        // Fewer than two frames cannot be interpolated, so the position is reset
                        // and the single remaining frame is shown below.
                        if (MovieFrames.Count < 2)
                        {
                            MoviePositonTime = 0;
                            break;
                        }

                        if (MovieNextScene != null)
                        {
                            MovieNextScene.Update(MovieFrames[1], ShadingForm.ScenePanel.Scenes);
                        }

                        // The old interval is subtracted before the next one is measured, so the
                        // leftover distance carries into the new segment.
                        MoviePositonTime = (float)(MoviePositonTime - interval);

                        interval = MovieFrames[0].View.GetLapTime(MovieFrames[1].View, MovieLength, MovieAngle);

                        if (MovieNextScene != null && MovieNextScene.CGAreaShouldUpdate)
                        {
                            if (Calc.IsNearZero(interval))  //カメラ移動なし（ゼロ割防止）
                                interval = 5f; //補間間隔　調整値

                            isPartsSearched = true;
                        }
                    }

                    // The loop only breaks with exactly one frame left. That frame is shown
                    // unchanged and a pause is requested; the next tick then takes the
                    // single-frame branch.
                    if (MovieFrames.Count < 2)
                    {
                        shadingView = MovieFrames[0].View;
                        MovieSleep = true;
                    }
                    else if (!Calc.IsNearZero(interval)) //カメラ静止中
                    {
                        var xTimeSpanTimeFrameSpeed = (float)MoviePositonTime / (float)interval;
                        shadingView = MovieFrames[0].View.GetMovieView(MovieFrames[1].View, xTimeSpanTimeFrameSpeed);
                    }

                    // The selection is synced once on every tick here, in addition to once per
                    // frame dropped inside the loop.
                    ShadingForm.MoviePanel.UpdateSelectedByMoviePlay();
                }
            }
            else
            {
                // Interactive actions scale their per-second settings by elapsed time, so speed
                // does not depend on the tick rate. For example, BtnAngle 90, Speed 1 and 50 ms
                // give an angle step of 4.5.
                var elapsedSeconds = timeSpan / 1000d;
                var angle = (float)(BtnAngle * Speed * elapsedSeconds);
                var length = (float)(BtnLength * Speed * elapsedSeconds);

                // RotateHorizon, SweepMove, RotateTargetView and SweepWalk each return a flag. The
                // timer stops on true, which ends the action and resets ActionType to None.
                if (ActionType == ActionTypes.BtnRotateHorizon || ActionType == ActionTypes.MouseRDoubleDown)
                {
                    if (shadingView.RotateHorizon())
                    {
                        TimerStop();
                    }
                }
                else if (ActionType == ActionTypes.MouseLDoubleDown)
                {
                    // The fit methods below store sweepPoint and start MouseLDoubleDown, so their
                    // animated moves run through this call. The step length is SweepLength ×
                    // elapsed seconds.
                    var isSweepLength = Application.ShadingSettings.SweepLength * elapsedSeconds;
                    if (shadingView.SweepMove(sweepPoint, isSweepLength))
                    {
                        TimerStop();
                    }
                }
                else if (ActionType == ActionTypes.RotateTargetView)
                {
                    // Rotates toward sweepPoint about the center point of searchCrossPointInfo.
                    // Both the length and angle steps are scaled by elapsed seconds.
                    var rtvLength = Application.ShadingSettings.PanelRotateTargetLength * elapsedSeconds;
                    var rtvAngle = Application.ShadingSettings.PanelRotateTargetAngle * elapsedSeconds;
                    if (shadingView.RotateTargetView(sweepPoint, searchCrossPointInfo.CenterPoint, rtvLength, rtvAngle))
                    {
                        TimerStop();
                    }
                }
                else if (ActionType == ActionTypes.BtnSweep)
                {
                    var isSweepLength = Application.ShadingSettings.SweepLength * elapsedSeconds;
                    if (shadingView.SweepWalk(sweepPoint, isSweepLength))
                    {
                        TimerStop();
                    }
                }
                else if (ActionType == ActionTypes.BtnRotate)
                {
                    // MoveSpeed's X and Y act as signed multipliers on the angle step for each
                    // axis.
                    var x = (float)(moveSpeed.X * angle);
                    var y = (float)(moveSpeed.Y * angle);
                    shadingView.RotateTarget(x, y);
                }
                else if (ActionType == ActionTypes.BtnMove || ActionType == ActionTypes.BtnWalk || ActionType == ActionTypes.BtnRotateUpDown)
                {
                    // Distance is set to 0 while the walk or rotate step runs and restored
                    // afterwards. The step therefore operates with zero distance, and the stored
                    // distance survives unchanged.
                    var dis = shadingView.Distance;
                    shadingView.Distance = 0;
                    if (ActionType == ActionTypes.BtnWalk)
                    {
                        // When moving backward (Y at -1 or below), the horizontal turn is
                        // mirrored, so the same X input turns the other way while reversing.
                        if (moveSpeed.Y > -1)
                            shadingView.Rotate((float)(moveSpeed.X * angle), 0);
                        else
                            shadingView.Rotate((float)(moveSpeed.X * angle * -1), 0);

                        shadingView.Walk(0, (float)(moveSpeed.Y * length), 0);
                    }
                    else if (ActionType == ActionTypes.BtnMove)      //z方向を除いた移動
                    {
                        // BtnMove translates along the first and third Walk components with
                        // nothing in the second. It uses the length step, not the angle step.
                        var z = (float)(moveSpeed.Y * length);
                        shadingView.Walk((float)(moveSpeed.X * length), 0, z);
                    }
                    else if (ActionType == ActionTypes.BtnRotateUpDown)   // 上下移動
                    {
                        var y = (float)(moveSpeed.Y * angle);
                        shadingView.Rotate(0, y);
                    }

                    shadingView.Distance = dis;
                }
            }

            // A redraw happens when the view differs from View or a scene update was flagged. The
            // scene switch is done before View is assigned.
            if (View != shadingView || isPartsSearched)
            {
                if (isPartsSearched && MovieNextScene != null)
                {
                    // After the switch, MovieSleep makes the next tick pause, and IsCGAreaUpdated
                    // lets the check after that pause end the tick early for this scene.
                    ShadingForm.ChangeSceneForMovie(MovieNextScene.Scene, MovieNextScene.ViewpointIndex);

                    MovieSleep = true;
                    MovieNextScene.IsCGAreaUpdated = true;
                }

                View = shadingView;

                RefreshAndRedraw(ActionType == ActionTypes.MoviePlay);
            }
        }
        #region Mouse control events

        /// <summary>
        /// EventHandler of MouseMove
        /// </summary>
        /// <param name="location">Move position of the mouse</param>
        public void MouseMoveEvent(System.Drawing.Point location)
        {
            // Holding Shift suspends the height lock for this move only.
            var isHeightLock = IsHeightLock && !Application.ModifierKeys.Shift;
            var heightLock = isHeightLock;

            // Each move starts again from DragStartView, so the result depends only on the total
            // offset from the drag start, not on earlier moves.
            var v = DragStartView;
            switch (ActionType)
            {
                case ActionTypes.MouseRDown:
                    {
                        // A negative selectCutPlaneIndex means no cut plane is selected and the
                        // drag moves the camera. Otherwise the drag edits the selected plane.
                        if (selectCutPlaneIndex < 0)
                        {
                            #region 通常のドラッグ

                            // pixelToDeg converts a pixel offset into degrees: 1/PixelToMm ×
                            // PanelMouseAngle. With the height lock, the vertical part is dropped.
                            var pixelToMm = 1d / PixelToMm;
                            var figureMoveSpeed = Application.ShadingSettings.PanelMouseAngle;
                            var pixelToDeg = pixelToMm * figureMoveSpeed;
                            var imageWidth = (location.X - DragStartLocation.X) * pixelToDeg;
                            var imageHeigth = (location.Y - DragStartLocation.Y) * pixelToDeg;

                            if (heightLock)
                                imageHeigth = 0;

                            // After rotating, the point at DragStartLocation and DragStartDistance
                            // is recomputed for the rotated view. The position is then shifted by
                            // its difference from DragStartPoint, so the view turns about the
                            // grabbed point. With the lock, Z is pinned to keep the height.
                            v.Rotate((float)imageWidth, (float)imageHeigth);
                            var p1 = GetPoint(DragStartLocation, DragStartDistance, v);
                            var delta = (PointF)(v.Position + p1);

                            if (heightLock)
                                delta.Z = DragStartPoint.Z;

                            var deltaMouse = DragStartPoint - delta;
                            v.Position += deltaMouse;
                            #endregion
                        }
                        else
                        {
                            var diffX = location.X - DragStartLocation.X;
                            var diffY = location.Y - DragStartLocation.Y;

                            var pixelToMm = 1d / PixelToMm;
                            var figureMoveSpeed = Application.ShadingSettings.PanelMouseAngle;
                            var pixelToDeg = pixelToMm * figureMoveSpeed;

                            // Cut-plane rotation snaps to 45-degree steps. A drag worth 30 degrees
                            // rounds to one step (45); a drag worth 20 rounds to none.
                            var direX = Calc.Round((diffX * pixelToDeg) / 45.0, 0) * 45.0;
                            var direY = Calc.Round((diffY * pixelToDeg) / 45.0, 0) * 45.0;

                            // The first drag that reaches a step fixes the mode: 1 for mostly
                            // horizontal (rotate about Z), 2 for mostly vertical (tilt). Once the
                            // mode is nonzero this code leaves it, so later diagonal motion does
                            // not switch axes.
                            if (cutPlaneRotateMode == 0)
                            {
                                if ((!Calc.IsNearZero(direX) || !Calc.IsNearZero(direY)))
                                {
                                    if (System.Math.Abs(direX) >= System.Math.Abs(direY))
                                    {
                                        cutPlaneRotateMode = 1;
                                    }
                                    else
                                    {
                                        cutPlaneRotateMode = 2;
                                    }
                                }
                            }

                            if (cutPlaneRotateMode != 0)
                            {
                                // Rotation starts from selectCutPlaneNormal on every move, not
                                // from the plane's current normal, so the total snapped angle is
                                // applied exactly once.
                                var normal = selectCutPlaneNormal;

                                if (cutPlaneRotateMode == 2)
                                {
                                    // For a normal near the XY plane, the tilt axis is world X or
                                    // Y. It is chosen by whichever component of the view's
                                    // SkyZVector is larger, with the sign taken from that
                                    // component. Other normals tilt about normal.Vertical().
                                    if (normal.IsNearXY())
                                    {
                                        var skyZVector = View.SkyZVector.op_Implicit();
                                        var axis = new Point();

                                        if (System.Math.Abs(skyZVector.Y) > System.Math.Abs(skyZVector.X))
                                        {
                                            if (skyZVector.Y > 0)
                                                axis = -Point.XVector;
                                            else
                                                axis = Point.XVector;
                                        }
                                        else
                                        {
                                            if (skyZVector.X > 0)
                                                axis = Point.YVector;
                                            else
                                                axis = -Point.YVector;
                                        }

                                        normal.RotateV((PointF)axis, -direY);
                                    }
                                    else
                                    {
                                        var axis = normal.Vertical();

                                        normal.RotateV(axis, -direY);
                                    }
                                }
                                else if (cutPlaneRotateMode == 1)
                                    normal.RotateZ(direX);

                                // The document is written and redrawn only when the normal
                                // actually changes, so moves within one snap step do nothing.
                                if (ShadingDocument.CutPlanes[selectCutPlaneIndex].Normal != normal)
                                {
                                    ShadingDocument.CutPlanes[selectCutPlaneIndex].Normal = normal;

                                    RefreshAndRedraw();
                                }
                            }
                        }

                        break;
                    }
                case ActionTypes.MouseMDown:
                    {
                        if (selectCutPlaneIndex < 0)
                        {
                            #region 通常のドラッグ
                            // Panning shifts the position by the gap between DragStartPoint and
                            // the point GetMouseLocation returns for the new location. With the
                            // lock, that point keeps DragStartPoint's Z.
                            var deltaMouse = GetMouseLocation(location, DragStartPoint, v);
                            if (heightLock)
                                deltaMouse.Z = DragStartPoint.Z;
                            v.Position += (DragStartPoint - deltaMouse);
                            #endregion
                        }
                        else
                        {
                            // With a plane selected, the ray through the cursor and the current
                            // Position go to ParallelMove, which reports whether the plane moved.
                            var ray = GetRay(location);
                            var point = Position.op_Implicit();

                            if (ShadingDocument.CutPlanes.ParallelMove(selectCutPlaneIndex, point, ray))
                            {
                                RefreshAndRedraw();
                            }
                        }
                        break;
                    }
                case ActionTypes.MouseLDown:
                    {
                        if (selectCutPlaneIndex < 0)
                        {
                            #region 通常のドラッグ

                            var pixelToMm = 1d / PixelToMm;
                            var figureMoveSpeed = Application.ShadingSettings.PanelMouseAngle;
                            var pixelToDeg = pixelToMm * figureMoveSpeed;
                            var imageWidth = (location.X - DragStartLocation.X) * pixelToDeg;
                            var imageHeigth = (location.Y - DragStartLocation.Y) * pixelToDeg;

                            // On a left drag, the height lock adds a 40-degree dead zone to the
                            // vertical turn: 30 becomes 0, 55 becomes 15, and -55 becomes -15.
                            if (heightLock)
                            {
                                if (40 >= System.Math.Abs(imageHeigth)) // 40deg ( 0.1 * 20 )
                                    imageHeigth = 0;
                                else if (0 < imageHeigth)
                                    imageHeigth -= 40; // 40deg ( 0.1 * 20 )
                                else
                                    imageHeigth += 40; // 40deg ( 0.1 * 20 )
                            }

                            // Gesture and legacy touch input turn in the opposite direction at one
                            // eighth of the rate. For example, 80 degrees' worth of drag gives
                            // -10.
                            if (gestureEvent || Application.TouchWindow.IsLegacyEvent())
                                v.Rotate((float)(-imageWidth * 0.125f), (float)(-imageHeigth) * 0.125f); //■ クロスプラットフォーム対応
                            else
                                v.Rotate((float)imageWidth, (float)imageHeigth); //■ クロスプラットフォーム対応

                            v.Round();

                            #endregion
                        }
                        else
                        {
                            // The vertical move also receives selectCutPlanePoint along with the
                            // cursor ray and Position.
                            var ray = GetRay(location);
                            var point = Position.op_Implicit();

                            if (ShadingDocument.CutPlanes.VerticalMove(selectCutPlaneIndex, selectCutPlanePoint, point, ray))
                            {
                                RefreshAndRedraw();
                            }
                        }

                        break;
                    }

                case ActionTypes.MouseWheel:
                    {
                        #region マウスホイールによる拡大・縮小

                        // The wheel step is PanelMouseWheel × Speed. Gesture input scales it by
                        // moveSpeed.Y/120; otherwise only the sign of moveSpeed.Y matters, and a
                        // negative value reverses the step. Ctrl then doubles it.
                        var mouseWheelDistance = Application.ShadingSettings.PanelMouseWheel;
                        var speed = Speed;
                        var power = mouseWheelDistance * speed;

                        if (gestureEvent)
                        {
                            power = (moveSpeed.Y / 120d) * power;
                        }
                        else
                        {
                            if (moveSpeed.Y < 0) // 前方向
                                power = -power;
                        }

                        if (Application.ModifierKeys.Ctrl) // 速度2倍 Ctrlキー
                        {
                            power *= 2;
                        }

                        var direction = new PointF();

                        // With the height lock, motion follows the view's WalkYVector; without it,
                        // motion follows the ray under the cursor.
                        if (heightLock)
                        {
                            direction = v.WalkYVector;
                        }
                        else
                        {
                            direction = (PointF)GetRay(location);
                        }

                        // Only the first wheel event searches for the surface under the cursor and
                        // stores its distance. While enableWheelDistance stays set, later events
                        // reuse wheelDistance, which is reduced by each applied step.
                        if (!enableWheelDistance)
                        {
                            enableWheelDistance = true;
                            wheelDistancePoint = location;

                            // When rendering only scene-comment targets, the hit search is limited
                            // to sceneCommentTargets.
                            var targets = isRenderOnlySceneCommentTargets ? sceneCommentTargets : null;
                            var crossInfo = shadingDocument.SearchCrossPoint(location, Position, direction, moveEntityManager, targets);

                            // No hit sets nonWheelDistance, which turns off the step clamping
                            // below.
                            if (crossInfo != null)
                            {
                                wheelDistance = crossInfo.NearDistance;
                                nonWheelDistance = false;
                            }
                            else
                            {
                                wheelDistance = 0;
                                nonWheelDistance = true;
                            }
                        }

                        if (!nonWheelDistance)
                        {
                            // Moving forward with the hit at least ZNear away, the step is kept
                            // between a tenth and a third of the distance. At 300, a step of 10
                            // becomes 30 and a step of 200 becomes 100.
                            if (power > 0)
                            {
                                var distance = wheelDistance;

                                if (distance >= shadingDocument.Settings.ZNear)
                                {
                                    var minDistance = distance / 10d;
                                    if (power <= minDistance)
                                    {
                                        power = minDistance;
                                    }
                                    else
                                    {
                                        var maxDistance = distance / 3d;
                                        if (power >= maxDistance)
                                            power = maxDistance;
                                    }
                                }
                            }
                            else //マウスホイールが（下方向）→（手前）
                            {
                                // Moving back, the step is kept between a ninth and a half of the
                                // distance. At 300, -10 becomes about -33.3 and -200 becomes -150.
                                var distance = wheelDistance;

                                if ((distance - power) >= shadingDocument.Settings.ZNear)
                                {
                                    var powerAbs = -power;
                                    var minDistance = distance / 9d;

                                    if (powerAbs <= minDistance)
                                    {
                                        power = -minDistance;
                                    }
                                    else
                                    {
                                        var maxDistance = distance * 0.5;

                                        if (powerAbs >= maxDistance)
                                        {
                                            power = -maxDistance;
                                        }
                                    }
                                }
                            }
                        }

                        // wheelDistance shrinks by the applied step, so the next clamp uses the
                        // updated distance to the same surface; stepping back makes it grow.
                        var moveDistance = (float)power;

                        var move = direction * moveDistance;
                        v.Position += move;

                        wheelDistance -= moveDistance;
                        #endregion
                    }
                    break;
            }

            // A redraw happens only if the derived view differs from the current one.
            if (View != v)
            {
                View = v;

                RefreshAndRedraw();
            }
        }

        #endregion //Mouse control events

        #region Timer操作

        /// <summary>
        /// start timer
        /// </summary>
        /// <param name="type">Operation Type</param>
        public void TimerStart(ActionTypes type)
        {
            // The shading entities buffer is built on demand when vertex buffers are enabled but
            // not yet available.
            ShadingDocument sd = shadingDocument;

            if (sd.Settings.UseVertexBuffer && !sd.EnableVertexBuffer)
                shadingDocument.CreateShadingEntitiesBuffer();

            // Stopping first ends any previous action, including a playing movie, before the new
            // action starts.
            TimerStop();

            MoveSpeed = new System.Drawing.Point(0, 0); //タイマが起動していないときには、0移動
            // Resetting lastTime makes the first tick measure from now rather than from the
            // previous run.
            lastTime = DateTime.Now;
            ActionType = type;
            timerAction.Start();

            // Benchmarking applies only to movie playback; it records the start time and zeroes
            // the frame count.
            if (Application.EasterEggs.Benchmark && ActionType == ActionTypes.MoviePlay)
            {
                benchmark = true;
                benchmarkStartTime = DateTime.Now;
                benchmarkFrameCount = 0;
            }
        }

        /// <summary>
        /// stop timer
        /// </summary>
        public void TimerStop()
        {
            // Stopping always clears the sweep-button flag and stops the movie panel, whatever
            // action was running.
            IsSweepBtnClick = false;

            timerAction.Stop();
            ActionType = ActionTypes.None;                  //動きはNoneにする。（キー操作や、ボタン操作で。）

            ShadingForm.MoviePanel.StopMovie();

            if (benchmark)
            {
                benchmark = false;

                // The benchmark report gives elapsed seconds, benchmarkFrameCount and their ratio.
                // For example, 600 frames in 20 s report 30 fps.
                var time = DateTime.Now - benchmarkStartTime;
                var second = time.TotalSeconds;

                Application.Message.Normal("再生時間：{0:#,##0.#}秒、総フレーム数：{1}枚、１秒間のフレーム数：{2:#,##0.#}fps",
                    second, benchmarkFrameCount, benchmarkFrameCount / second);
            }

            // GC.KeepAlive keeps this instance reachable at least until this point in the method.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一時停止
        /// </summary>
        public void TimerPause()
        {
            // Unlike TimerStop, pausing keeps ActionType and the movie state, so TimerRestart
            // resumes the same action.
            timerAction.Stop();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// start timer
        /// </summary>
        public void TimerRestart()
        {
            // Resetting lastTime keeps the paused time out of the next tick's timeSpan.
            lastTime = DateTime.Now;
            timerAction.Start();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// timer実行中ですか？
        /// </summary>
        /// <param name="type">Operation Type</param>
        /// <returns>timer実行中ですか？</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TimerEnabled(ActionTypes type)
        {
            // Returns true only when the timer is running and the running action is the one
            // requested. The result is marshalled as a one-byte boolean.
            return (timerAction.Enabled && ActionType == type);
        }

        /// <summary>
        /// timer実行中ですか？
        /// </summary>
        /// <returns>timer実行中ですか？</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TimerEnabled()
        {
            bool ret = timerAction.Enabled;
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// upd interference movie frame
        /// </summary>
        public void UpdateInterferenceMovieFrame()
        {
            // This method and the next ones forward to the ShadingForm method of the same name,
            // adding only the KeepAlive call.
            ShadingForm.UpdateInterferenceMovieFrame();
            GC.KeepAlive(this);
        }

        public void InitializeMovieFrame()
        {
            ShadingForm.InitializeMovieFrame();
            GC.KeepAlive(this);
        }

        public void UpdatePartsOutline()
        {
            ShadingForm.UpdatePartsOutline();
            GC.KeepAlive(this);
        }

        public void UpdatePartsOutlineProperties(PartsProperties properties)
        {
            ShadingForm.UpdatePartsOutlineProperties(properties);
            GC.KeepAlive(this);
        }

        public void ShadingScenePanelUpdate(string selectSceneGuid, string tabName)
        {
            ShadingForm.ShadingScenePanelUpdate(selectSceneGuid, tabName);
            GC.KeepAlive(this);
        }

        public void ShadingPanelPartsSearch(Box boundingBox, double distance)
        {
            // Stops any action and assigns the framing view directly, without a sweep.
            TimerStop();

            //中央
            var bbCircle = new Circle();
            // The bounding circle's center is the box center moved half the depth along Normal.
            // Its radius is half the largest of width, height and depth.
            var height = boundingBox.Depth;
            var heightLen = boundingBox.Normal * height * 0.5;
            var center = boundingBox.Center + heightLen;
            bbCircle.Center = center;

            //半径
            var isSweepLength = System.Math.Max(System.Math.Max(boundingBox.Width, boundingBox.Height), height) * 0.5;
            bbCircle.Radius = isSweepLength;

            //キャラの位置にぴったり移動する距離
            var len = Application.ShadingSettings.FieldOfViewY * 0.5;
            // The fit distance is r / tan(FieldOfViewY/2) + r + distance. With r 1000 and a
            // 60-degree field, 1000/tan 30° ≈ 1732, giving about 2732 plus distance.
            var distance2 = isSweepLength / System.Math.Tan(Angle.ToRadian(len)) + isSweepLength + distance;

            var point = new PointF((float)bbCircle.Center.X, (float)bbCircle.Center.Y, (float)bbCircle.Center.Z);

            var v = View;

            // The center becomes the view position and Distance the span to the current Position.
            // Move then shifts the view by -distance2 along its Z.
            v.Position = point;
            v.Distance = point.Distance(Position);

            v.Move(0, 0, -(float)distance2);

            View = v;
        }

        public void ShadingPanelEntityFit(Box[] boundingBoxes, double distance, [MarshalAs(UnmanagedType.U1)] bool autoDirection)
        {
            TimerStop();

            // An empty array returns with the timer already stopped and the view unchanged.
            if (boundingBoxes.Length == 0)
                return;

            var v = View;

            // Each box becomes a circle using the same center and radius rule as the single-box
            // methods.
            var circles = new List<Circle>();
            for (var i = 0; i < boundingBoxes.Length; ++i)
            {
                var item = boundingBoxes[i];
                var circle = new Circle();
                var height = item.Depth;
                var heightLen = item.Normal * height * 0.5;
                var center = item.Center + heightLen;
                circle.Center = center;
                circle.Radius = System.Math.Max(System.Math.Max(item.Width, item.Height), height) * 0.5;
                circles.Add(circle);
            }

            var point = v.WalkXVector;
            var walkXv = point.op_Implicit();
            point = v.WalkYVector;
            var walkYv = point.op_Implicit();
            point = v.WalkZVector;
            var walkZv = point.op_Implicit();

            // The extremes start from the first circle. Each circle's points at ± radius along
            // each walk axis replace the current extreme when they lie at or beyond it along that
            // axis.
            var maxX = circles[0].Center + (walkXv * circles[0].Radius);
            var minX = circles[0].Center - (walkXv * circles[0].Radius);
            var maxY = circles[0].Center + (walkYv * circles[0].Radius);
            var minY = circles[0].Center - (walkYv * circles[0].Radius);
            var maxZ = circles[0].Center + (walkZv * circles[0].Radius);
            var minZ = circles[0].Center - (walkZv * circles[0].Radius);
            foreach (var item in circles)
            {
                var point3 = item.Center + (walkXv * item.Radius);
                if ((point3 - maxX).ComponentsOfVector(walkXv) >= 0)
                    maxX = point3;

                point3 = item.Center - (walkXv * item.Radius);
                if ((point3 - minX).ComponentsOfVector(-walkXv) >= 0)
                    minX = point3;

                point3 = item.Center + (walkYv * item.Radius);
                if ((point3 - maxY).ComponentsOfVector(walkYv) >= 0)
                    maxY = point3;

                point3 = item.Center - (walkYv * item.Radius);
                if ((point3 - minY).ComponentsOfVector(-walkYv) >= 0)
                    minY = point3;

                point3 = item.Center + (walkZv * item.Radius);
                if ((point3 - maxZ).ComponentsOfVector(walkZv) >= 0)
                    maxZ = point3;

                point3 = item.Center - (walkZv * item.Radius);
                if ((point3 - minZ).ComponentsOfVector(-walkZv) >= 0)
                    minZ = point3;
            }

            // Size to fit Frustum
            var sizeX = ((maxX - minX).ComponentsOfVector(walkXv) * 0.5);
            // These are half-extents along each walk axis. X and Z determine the fit distance,
            // while Y is added as depth.
            var sizeZ = ((maxZ - minZ).ComponentsOfVector(walkZv) * 0.5);
            var sizeY = ((maxY - minY).ComponentsOfVector(walkYv) * 0.5);

            // Distance from viewer to each surface
            var len = Application.ShadingSettings.FieldOfViewY * 0.5;
            // Each half-extent is converted to a distance with the same field-of-view formula as
            // the single-box fit.
            var distance4X = sizeX / System.Math.Tan(Angle.ToRadian(len));
            var distance4Z = sizeZ / System.Math.Tan(Angle.ToRadian(len));

            // Middle point
            var midZ = (maxZ + minZ) * 0.5;
            // The target combines each axis midpoint's component along its own walk vector.
            var midZ2 = walkZv * midZ.ComponentsOfVector(walkZv);
            var midY = (maxY + minY) * 0.5;
            var midY2 = walkYv * midY.ComponentsOfVector(walkYv);
            var midX = (maxX + minX) * 0.5;
            var midX2 = walkXv * midX.ComponentsOfVector(walkXv);
            var point3d = midX2 + midY2 + midZ2;

            // The distance is the larger of the X and Z fit distances, plus half the Y extent,
            // plus distance, so the wider dimension decides.
            var distance2 = System.Math.Max(distance4X, distance4Z) + sizeY + distance;

            var point2d = new PointF((float)point3d.X, (float)point3d.Y, (float)point3d.Z);
            var targetPoint = point2d;

            v.Position = targetPoint;
            var point2P = Position;
            v.Distance = targetPoint.Distance(point2P);

            v.Move(0, 0, -(float)distance2);

            // Instead of jumping, the target is stored in sweepPoint and MouseLDoubleDown is
            // started. ChangeViewEvent then sweeps toward it and stops when SweepMove returns
            // true.
            sweepPoint = v;

            ActionType = ActionTypes.MouseLDoubleDown;
            TimerStart(ActionType);
            // TimerStart writes MoveSpeed as (0,0), and ChangeViewEvent returns early while
            // MoveSpeed is (0,0). moveSpeed is written with (1,1) only after TimerStart.
            var point4 = new System.Drawing.Point(1, 1);
            moveSpeed = point4;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same circle and distance math as ShadingPanelPartsSearch, but sweeps to the
        /// result instead of assigning it.
        /// </summary>
        public void ShadingPanelEntityFit(Box boundingBox, double distance, [MarshalAs(UnmanagedType.U1)] bool autoDirection)
        {
            TimerStop();

            //中央
            var bbCircle = new Circle();
            var height = boundingBox.Depth;
            var heightLen = boundingBox.Normal * height * 0.5;
            var center = boundingBox.Center + heightLen;
            bbCircle.Center = center;

            //半径
            var isSweepLength = System.Math.Max(System.Math.Max(boundingBox.Width, boundingBox.Height), height) * 0.5;
            bbCircle.Radius = isSweepLength;

            //キャラの位置にぴったり移動する距離
            var len = Application.ShadingSettings.FieldOfViewY * 0.5;
            var distance2 = isSweepLength / System.Math.Tan(Angle.ToRadian(len)) + isSweepLength + distance;

            var point = new PointF((float)bbCircle.Center.X, (float)bbCircle.Center.Y, (float)bbCircle.Center.Z);

            var v = View;

            v.Position = point;
            v.Distance = point.Distance(Position);

            v.Move(0, 0, -(float)distance2);

            sweepPoint = v;

            ActionType = ActionTypes.MouseLDoubleDown;
            TimerStart(ActionType);
            var point2 = new System.Drawing.Point(1, 1);
            moveSpeed = point2;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Centers on a point at the given distance. sweep chooses between an animated
        /// MouseLDoubleDown move and an immediate assignment.
        /// </summary>
        public void ShadingPanelEntityFit(Point point, double distance, [MarshalAs(UnmanagedType.U1)] bool sweep)
        {
            TimerStop();

            var v = View;

            var point2 = new PointF((float)point.X, (float)point.Y, (float)point.Z);

            v.Position = point2;
            var point2P = Position;
            // Distance is set to the span from the point to the current Position before backing
            // off by distance.
            v.Distance = point2.Distance(point2P);

            v.Move(0, 0, -(float)distance);

            if (sweep)
            {
                sweepPoint = v;

                ActionType = ActionTypes.MouseLDoubleDown;
                TimerStart(ActionType);

                var point3 = new System.Drawing.Point(1, 1);
                moveSpeed = point3;
            }
            else
                View = v;
        }

        /// <summary>
        /// Stops any running action, then adopts the given view as it is.
        /// </summary>
        public void ShadingPanelEntityFit(ShadingView view)
        {
            TimerStop();

            View = view;
        }

        /// <summary>
        /// Forwards the save to ShadingForm and returns its result, marshalled as a one-byte
        /// boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ShadingPanelSaveRebroScene([MarshalAs(UnmanagedType.U1)] bool isSelectUpdateScenes)
        {
            var ret = ShadingForm.ShadingScenePanelSaveRebroScene(isSelectUpdateScenes);
            GC.KeepAlive(this);
            return ret;
        }


        #endregion //Timer操作
    }
}
