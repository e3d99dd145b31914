/*
 * Describes a camera by a Position, a Direction angle about Z, an Elevation angle and a Distance
 * to the point it looks at. The walk vectors are fixed axes turned about Z by -Direction, and the
 * sky and view vectors are first turned about X by Elevation. TargetPoint adds the view offset to
 * Position, and SetTarget subtracts the same offset from a point. Move, Walk and the Rotate
 * methods change the view by one step. SweepMove, SweepWalk and RotateTargetView step it toward
 * another view and return true on arrival, so they are called repeatedly. GetLapTime and
 * GetMovieView time and interpolate a move between two views.
 */
using System;
using System.Linq;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Shading
{
    [Serializable]
    public struct ShadingView
    {
        /// <summary>
        /// Rotate keeps Elevation in 0..180, and RotateHorizon and Round draw it toward 90;
        /// BasePlaneVector treats values up to 45 or from 135 as looking along Z.
        /// </summary>
        public float Elevation;
        /// <summary>
        /// Angle in degrees about Z; Rotate passes it through Angle.Revise and Round snaps it to 0,
        /// ±90 or ±180.
        /// </summary>
        public float Direction;
        /// <summary>
        /// Distance from Position to TargetPoint along the view; a Z step in Move changes it and
        /// never leaves it below 0.
        /// </summary>
        public float Distance;
        public PointF Position;

        /// <summary>
        /// Position plus (0, 0, -Distance) turned like ViewVector, that is, the point Distance
        /// ahead along the view.
        /// </summary>
        public PointF TargetPoint
        {
            get
            {
                PointF vector = new PointF(0, 0, -Distance);
                vector.RotateX(Elevation);
                vector.RotateZ(-Direction);
                vector += Position;

                return vector;
            }
        }

        /// <summary>
        /// The walk vectors turn only by Direction, so WalkX and WalkY stay in the XY plane
        /// whatever the Elevation, and WalkZ stays vertical.
        /// </summary>
        public PointF WalkXVector
        {
            get
            {
                PointF vector = new PointF(1, 0, 0);
                vector.RotateZ(-Direction);

                return vector;
            }
        }

        public PointF WalkYVector
        {
            get
            {
                PointF vector = new PointF(0, 1, 0);
                vector.RotateZ(-Direction);

                return vector;
            }
        }

        public PointF WalkZVector
        {
            get
            {
                PointF vector = new PointF(0, 0, 1);
                vector.RotateZ(-Direction);

                return vector;
            }
        }

        /// <summary>
        /// Sky vectors follow both Elevation and Direction, so Move shifts in the camera's own
        /// frame; SkyZVector is the same vector as ViewVector.
        /// </summary>
        public PointF SkyXVector
        {
            get
            {
                PointF vector = new PointF(-1, 0, 0);
                vector.RotateX(Elevation);
                vector.RotateZ(-Direction);

                return vector;
            }
        }

        public PointF SkyYVector
        {
            get
            {
                PointF vector = new PointF(0, -1, 0);
                vector.RotateX(Elevation);
                vector.RotateZ(-Direction);

                return vector;
            }
        }

        public PointF SkyZVector
        {
            get
            {
                PointF vector = new PointF(0, 0, -1);
                vector.RotateX(Elevation);
                vector.RotateZ(-Direction);

                return vector;
            }
        }

        public PointF ViewVector
        {
            get
            {
                PointF vector = new PointF(0, 0, -1);
                vector.RotateX(Elevation);
                vector.RotateZ(-Direction);

                return vector;
            }
            // Reverses the getter: Direction comes from the vector's angle in the XY plane, the
            // vector is turned back about Z by that angle to undo the getter's -Direction turn,
            // and Elevation is 90 plus the angle of its (Y, Z) components.
            set
            {
                float angleZ = (float)(-(value.AngleXY() - 90));
                Direction = angleZ;
                value.RotateZ(angleZ);

                PointF tempVector = new PointF(value.Y, value.Z, 0);
                Elevation = tempVector.AngleXY() + 90;
            }
        }

        public PointF ViewZVector
        {
            get
            {
                PointF vector = new PointF(0, 1, 0);
                vector.RotateX(Elevation);
                vector.RotateZ(-Direction);

                return vector;
            }
        }

        /// <summary>
        /// Chooses a world axis from the view angles: Elevation up to 45 gives +Z and from 135
        /// gives -Z. Between those, Direction picks ±X or ±Y by 90-degree sectors centred on 0, ±90
        /// and 180. Example: Elevation 90 with Direction 100 gives -X, and with Direction -170
        /// gives +Y.
        /// </summary>
        public PointF BasePlaneVector
        {
            get
            {
                PointF unitVector = new PointF();
                float e = this.Elevation;
                if (e <= 45)
                {
                    unitVector = PointF.ZVector;
                }
                else if (e >= 135)
                {
                    unitVector = -PointF.ZVector;
                }
                else
                {
                    float d = this.Direction;
                    if (d >= 135 || d <= -135)
                    {
                        unitVector = PointF.YVector;
                    }
                    else if (d > 45)
                    {
                        unitVector = -PointF.XVector;
                    }
                    else if (d < -45)
                    {
                        unitVector = PointF.XVector;
                    }
                    else
                    {
                        unitVector = -PointF.YVector;
                    }
                }

                return unitVector;
            }
        }

        /// <summary>
        /// Snaps near-axis views, as judged by Calc.IsNearValue with tolerance 5: Elevation near 90
        /// becomes 90, and Direction near 0, ±90 or ±180 takes that value; for example Direction 87
        /// becomes 90.
        /// </summary>
        public void Round()
        {
            if (Calc.IsNearValue(Elevation, 90, 5))
            {
                Elevation = 90;
            }

            if (Calc.IsNearValue(Direction, 0, 5))
            {
                Direction = 0;
            }
            else if (Calc.IsNearValue(Direction, 90, 5))
            {
                Direction = 90;
            }
            else if (Calc.IsNearValue(Direction, 180, 5))
            {
                Direction = 180;
            }
            else if (Calc.IsNearValue(Direction, -90, 5))
            {
                Direction = -90;
            }
            else if (Calc.IsNearValue(Direction, -180, 5))
            {
                Direction = -180;
            }
        }

        /// <summary>
        /// X moves along SkyXVector. Y is subtracted along SkyYVector, which is the turned -Y axis,
        /// so a positive moveY goes along the turned +Y. Z moves along the view and shrinks
        /// Distance by the same amount. Example: Distance 10 with moveZ 4 leaves 6; moveZ 15 would
        /// give -5, which is clamped to 0.
        /// </summary>
        public void Move(float moveX, float moveY, float moveZ)
        {
            if (moveX != 0)
            {
                PointF tempVector = SkyXVector * moveX;
                Position += tempVector;
            }

            if (moveY != 0)
            {
                PointF tempVector = SkyYVector * moveY;
                Position -= tempVector;
            }

            if (moveZ != 0)
            {
                PointF tempVector = SkyZVector * moveZ;
                Position += tempVector;

                float distance = (float)(Distance - moveZ);
                Distance = distance;
                if (distance < 0) Distance = 0;
            }
        }

        /// <summary>
        /// Moves along the walk vectors only, so Elevation has no effect and Distance is unchanged.
        /// </summary>
        public void Walk(float moveX, float moveY, float moveZ)
        {
            if (moveX != 0)
            {
                PointF tempVector = WalkXVector * moveX;
                Position += tempVector;
            }

            if (moveY != 0)
            {
                PointF tempVector = WalkYVector * moveY;
                Position += tempVector;
            }

            if (moveZ != 0)
            {
                PointF tempVector = WalkZVector * moveZ;
                Position += tempVector;
            }
        }

        /// <summary>
        /// Adds rotateXY to Direction and normalizes it with Angle.Revise; subtracts rotateZ from
        /// Elevation and clamps it to 0..180. Example: Elevation 170 with rotateZ -20 gives 190,
        /// which is stored as 180. A zero argument leaves that angle untouched.
        /// </summary>
        public void Rotate(float rotateXY, float rotateZ)
        {
            if (rotateXY != 0)
            {
                float dir = (float)(Direction + rotateXY);
                Direction = dir;
                Direction = (float)Angle.Revise(dir);
            }

            if (rotateZ != 0)
            {
                float elv = (float)(Elevation - rotateZ);
                Elevation = elv;
                if (elv < 0)
                    Elevation = 0;
                else if (elv > 180)
                    Elevation = 180;
            }
        }

        /// <summary>
        /// Orbits the current target: the target is captured before the angles change, then
        /// SetTarget puts Position back at Distance from that same point. Capturing it after Rotate
        /// would orbit the new target instead.
        /// </summary>
        public void RotateTarget(float rotateXY, float rotateZ)
        {
            PointF targetPoint = TargetPoint;

            Rotate(rotateXY, rotateZ);

            SetTarget(targetPoint);
        }

        /// <summary>
        /// Steps Elevation 3 degrees toward 90 without overshooting and reports whether it is now
        /// exactly 90. Example: 88 becomes 91, is clamped to 90 and returns true; 100 becomes 97
        /// and returns false.
        /// </summary>
        public bool RotateHorizon()
        {
            float elv = Elevation;
            if (elv < 90)
            {
                elv = elv + 3;
                Elevation = elv;

                if (elv > 90)
                    Elevation = 90;
            }
            else if (elv > 90)
            {
                elv = elv - 3;
                Elevation = elv;

                if (elv < 90)
                    Elevation = 90;
            }

            return (Elevation == 90);
        }

        /// <summary>
        /// Puts the camera at point plus (0, 0, Distance) turned like ViewVector, the opposite
        /// offset from the one TargetPoint uses.
        /// </summary>
        public void SetTarget(PointF point)
        {
            PointF vector = new PointF(0, 0, Distance);
            Position = vector;

            Position.RotateX(Elevation);
            Position.RotateZ(-Direction);

            Position += point;
        }

        /// <summary>
        /// Moves only Position toward sweepPoint's position by moveLength per call and returns true
        /// on arrival. It snaps when within 1 unit. When more than twice SweepDistance remains,
        /// each step covers at least a quarter of the gap: a gap of 400 with SweepDistance 100 and
        /// moveLength 10 gives a step of 100, a Lerp ratio of 0.25. A step at least as long as the
        /// gap lands exactly on the target.
        /// </summary>
        public bool SweepMove(ShadingView sweepPoint, double moveLength)
        {
            float length = Position.Distance(sweepPoint.Position);
            if (Calc.IsNearZero(length, 1))
            {
                Position = sweepPoint.Position;
            }
            else
            {
                if (length > (Application.ShadingSettings.SweepDistance * 2))
                {
                    double length2 = length * 0.25;
                    if (moveLength < length2)
                    {
                        moveLength = length2;
                    }
                }

                if (moveLength < length)
                {
                    Line line = new Line(Position, sweepPoint.Position);
                    PointF lerpPoint = (PointF)line.Lerp((float)(moveLength / length));
                    Position = lerpPoint;
                }
                else
                {
                    Position = sweepPoint.Position;
                }
            }

            return (sweepPoint.Position == Position);
        }

        /// <summary>
        /// Steps toward a standoff point and then tilts Elevation toward the destination. The
        /// standoff is sweepPoint's view moved to the current height and pulled back by a
        /// horizontal distance distH along its own walk Y axis. Returns true when Position reaches
        /// that standoff point.
        /// </summary>
        public bool SweepWalk(ShadingView sweepPoint, double moveLength)
        {
            float ratio = 1;
            bool isChangeWalkMove = false;

            ShadingView dstViewPoint = sweepPoint;

            //--------------------------------
            // 移動処理

            // 目標水平距離、垂直距離
            double distH, distV;
            // distV is the height difference, and distH is chosen so the destination is seen
            // SweepAngle off horizontal. Example: distV 50 and SweepAngle 45 give distH 50 and a
            // line of sight of about 70.7.
            distV = System.Math.Abs((float)(sweepPoint.Position.Z - Position.Z));

            double viewAngle = Application.ShadingSettings.SweepAngle;
            if (viewAngle == 0)
            { // 0で除算を防ぐ
                viewAngle = 0.001;
            }

            distH = distV / System.Math.Tan(Angle.ToRadian(viewAngle));
            double distance = distV / System.Math.Sin(Angle.ToRadian(viewAngle));

            // 注視点からの距離が最小距離以下にならないように、水平距離を補正する
            if (distance < Application.ShadingSettings.SweepDistance)
            {
                // A line of sight shorter than SweepDistance is stretched: distH becomes the
                // horizontal part of SweepDistance at SweepAngle, and the flag makes the tilt
                // below aim straight at the destination.
                double minDist = Application.ShadingSettings.SweepDistance;

                distH = System.Math.Cos(Angle.ToRadian(viewAngle)) * minDist;

                isChangeWalkMove = true;
            }
            else
            {
                // 届かない場合は引き寄せ
                if (distance > sweepPoint.Position.Distance(Position))
                {
                    // Keeps the standoff no farther away than the camera's present straight-line
                    // distance to the destination, again with the flag set.
                    distH = sweepPoint.Position.Distance(Position);
                    isChangeWalkMove = true;
                }
            }

            // sweepPoint is moved to the current height and walked back by distH; it becomes the
            // standoff point for the step below and for the return value.
            sweepPoint.Position.Z = Position.Z;
            sweepPoint.Walk(0, (float)-System.Math.Abs(distH), 0);

            float length = Position.Distance(sweepPoint.Position);

            //--------------------------------
            if (Calc.IsNearZero(length, 1))
            {
                Position = sweepPoint.Position;
            }
            else
            {
                // Uses the same step rule as SweepMove; ratio keeps the fraction used so the tilt
                // below can follow it.
                if (length > (Application.ShadingSettings.SweepDistance * 2))
                {
                    double length2 = length * 0.25;
                    if (moveLength < length2)
                    {
                        moveLength = length2;
                    }
                }

                if (moveLength < length)
                {
                    ratio = (float)(moveLength / Position.Distance(sweepPoint.Position));
                    // A ratio close to 1 lands directly instead of interpolating.
                    if (Calc.IsNearValue(ratio, 1))
                    {
                        Position = sweepPoint.Position;
                    }
                    else
                    {
                        Line line = new Line(Position, sweepPoint.Position);
                        PointF lerpPoint = (PointF)line.Lerp(ratio);
                        Position = lerpPoint;
                    }
                }
                else
                {
                    Position = sweepPoint.Position;
                }
            }

            //--------------------------------
            // 「見下ろし」 「見上げ」処理
            if (!dstViewPoint.Position.IsNear(Position))
            {
                double elv;
                // The tilt runs 0.2 ahead of the move fraction, capped at 1, so Elevation settles
                // before Position; a snapped move leaves ratio at 1 and sets Elevation outright.
                // Example: ratio 0.5 moves Elevation 70% of the way to its target.
                ratio = ratio + 0.2f;
                if (ratio > 1) ratio = 1;

                if (!isChangeWalkMove)
                {
                    // Without the flag, Elevation aims at 90 plus or minus SweepAngle, with the
                    // sign set by whether the destination is above the camera.
                    if (dstViewPoint.Position.Z > Position.Z)
                    {
                        elv = viewAngle;
                    }
                    else
                    {
                        elv = -viewAngle;
                    }

                    elv = elv + 90;
                }
                else
                {
                    // With the flag, Elevation is 180 minus the angle between the unit vector to
                    // the destination and +Z.
                    PointF vector = dstViewPoint.Position - Position;
                    vector = vector.UnitVector();

                    Point v = vector;
                    Point b = Point.ZVector;
                    elv = 180 - Point.Angle(v, b);
                }

                if (ratio == 1)
                {
                    Elevation = (float)elv;
                }
                else
                {
                    float currentElevation = Elevation;
                    Elevation = (float)((float)(elv - currentElevation) * ratio + currentElevation);
                }
            }

            return (sweepPoint.Position == Position);
        }

        /// <summary>
        /// Steps toward sweepPoint while keeping targetPoint in view. Elevation and Direction each
        /// move by at most angle degrees. Position is then placed on the new view line through
        /// targetPoint, with its distance change and sideways shift limited by length. Returns true
        /// once the position and both angles equal sweepPoint's.
        /// </summary>
        public bool RotateTargetView(ShadingView sweepPoint, PointF targetPoint, double length, double angle)
        {
            // 移動前のビューを保存
            ShadingView currentViewPoint = this;

            // Z回転補正
            float elv = sweepPoint.Elevation;
            // Elevation takes the target value if it is within angle, and otherwise moves angle
            // degrees toward it.
            if (System.Math.Abs(Elevation - elv) <= angle)
            {
                Elevation = elv;
            }
            else
            {
                float currentElv = Elevation;
                if (currentElv > elv)
                {
                    Elevation = (float)(currentElv - angle);
                }
                else
                {
                    Elevation = (float)(currentElv + angle);
                }
            }

            // XY回転補正
            double rotideg_xy = Angle.Revise360(Direction);
            float dir = sweepPoint.Direction;
            double rotideg_xy_sweep = Angle.Revise360(dir);
            // Both directions are compared after Angle.Revise360; when they differ by more than
            // 180, both are turned by 180 so the comparison takes the short way round. Example: if
            // they come out as 350 and 10, they become 170 and 190, and with angle 5 Direction
            // grows by 5 toward 10.
            if (System.Math.Abs(rotideg_xy - rotideg_xy_sweep) > 180)
            {
                rotideg_xy = Angle.Revise360(rotideg_xy + 180);
                rotideg_xy_sweep = Angle.Revise360(rotideg_xy_sweep + 180);
            }
            if (System.Math.Abs(rotideg_xy - rotideg_xy_sweep) <= angle)
            {
                Direction = dir;
            }
            else if (rotideg_xy > rotideg_xy_sweep)
            {
                Direction = (float)Angle.Revise(Direction - angle);
            }
            else
            {
                Direction = (float)Angle.Revise(Direction + angle);
            }

            // 基準位置を注視点に変更
            // 注視点と現在位置の距離を求める
            double currDistBase = targetPoint.Distance(sweepPoint.Position);
            double dist;

            {
                // A scratch copy on targetPoint is backed off along the new view by the distance
                // from targetPoint to sweepPoint's position.
                ShadingView tempViewPoint = this;
                tempViewPoint.Position = targetPoint;

                // 「注視点」を基準とした距離を移動前の距離に保つ
                tempViewPoint.Move(0, 0, -(float)currDistBase);

                // dist is measured from the unchanged current Position; if it differs from that
                // base by more than length, the scratch view moves by half the difference, ending
                // midway between the two distances.
                dist = targetPoint.Distance(Position);

                // 距離の差を補正する
                double diffDist = dist - currDistBase;
                if (System.Math.Abs(diffDist) > length)
                {
                    tempViewPoint.Move(0, 0, -(float)diffDist * 0.5f); // 移動
                }

                Position = tempViewPoint.Position;
            }
            // The view from before this call is pushed forward by its distance to targetPoint, and
            // vector is how far that point on its old line of sight misses targetPoint.
            currentViewPoint.Move(0, 0, currentViewPoint.Position.Distance(targetPoint));

            PointF vector = currentViewPoint.Position - targetPoint;

            // Any miss beyond length is added to Position, so the sideways shift per call stays
            // within length.
            if (vector.Length() > length)
            {
                PointF vector2 = vector.UnitVector() * (float)length;
                PointF vector3 = vector - vector2;
                Position = Position + vector3;
            }
            // Within 10 units of sweepPoint's position the camera snaps onto it.
            if (Position.IsNear(sweepPoint.Position, 10))
            {
                Position = sweepPoint.Position;
            }

            return Position == sweepPoint.Position
                        && Elevation == elv && Direction == dir;
        }

        /// <summary>
        /// A move takes as long as its slowest part: pan distance over distancePerSecond, tilt over
        /// anglePerSecond, and the Direction change after Angle.Revise over anglePerSecond.
        /// Example: 100 units at 50 per second and a 30-degree tilt at 20 per second give max(2,
        /// 1.5) = 2 seconds, provided the turn takes no longer.
        /// </summary>
        public float GetLapTime(ShadingView nextView, float distancePerSecond, float anglePerSecond)
        {
            float panSec = (float)(this.Position.Distance(nextView.Position) / distancePerSecond);
            float tiltSec = (float)(System.Math.Abs(nextView.Elevation - this.Elevation) / anglePerSecond);
            float rotationSec = (float)(System.Math.Abs((float)Angle.Revise(nextView.Direction - this.Direction)) / anglePerSecond);

            return System.Math.Max(System.Math.Max(panSec, tiltSec), rotationSec);
        }

        /// <summary>
        /// Blends linearly toward nextView: ratio 0 returns this view, and ratio 1 reaches
        /// nextView's position and elevation. Direction turns by the Angle.Revise'd difference
        /// times ratio, and Distance is kept from this view. Example: Elevation 60 to 90 at ratio
        /// 0.5 gives 75.
        /// </summary>
        public ShadingView GetMovieView(ShadingView nextView, float ratio)
        {
            ShadingView result = this;

            PointF vector = (nextView.Position - result.Position) * ratio;
            result.Position = result.Position + vector;

            float elv = result.Elevation;
            result.Elevation = (float)((nextView.Elevation - elv) * ratio + elv);

            double rotationAngle = (float)Angle.Revise(nextView.Direction - result.Direction) * ratio;
            result.Direction = (float)(result.Direction + rotationAngle);

            return result;
        }

        /// <summary>
        /// Carries Position and the current ViewVector; Distance and the angles are not copied.
        /// </summary>
        public ShadingViewPoint GetViewPoint()
        {
            ShadingViewPoint vp = new ShadingViewPoint();
            vp.Position = this.Position;
            PointF vector = this.ViewVector;
            vp.Vector = vector;

            return vp;
        }

        /// <summary>
        /// Normalizes Direction with Angle.Revise and Elevation with Angle.ReviseHalf180.
        /// </summary>
        public void Revise()
        {
            Direction = (float)Angle.Revise(Direction);
            Elevation = (float)Angle.ReviseHalf180(Elevation);
        }

        /// <summary>
        /// An angle of exactly ±180 skips Angle.Revise and is returned as given; any other angle is
        /// normalized. Either way the result is rounded to 3 decimals by Calc.Round.
        /// </summary>
        public static double GetReviseAngle(double angle)
        {
            double result = angle;
            if (System.Math.Abs(angle) != 180)
            {
                result = Angle.Revise(angle);
            }

            return Calc.Round(result, 3);
        }

        /// <summary>
        /// Follows the same rule, using Angle.ReviseHalf180.
        /// </summary>
        public static double GetReviseHalf180Angle(double angle)
        {
            double result = angle;
            if (System.Math.Abs(angle) != 180)
            {
                result = Angle.ReviseHalf180(angle);
            }

            return Calc.Round(result, 3);
        }

        /// <summary>
        /// Requires exact equality of Direction, Elevation, Position and Distance, with no
        /// tolerance; this is why SweepMove and SweepWalk assign the target position outright when
        /// they snap.
        /// </summary>
        public static bool operator ==(ShadingView view1, ShadingView view2)
        {
            return (view1.Direction == view2.Direction)
                    && (view1.Elevation == view2.Elevation)
                    && (view1.Position == view2.Position)
                    && (view1.Distance == view2.Distance)
                    ;
        }
        public static bool operator !=(ShadingView view1, ShadingView view2)
        {
            return !(view1 == view2);
        }
    }
}
