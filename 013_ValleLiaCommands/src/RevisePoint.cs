using System;
using ValleLia.Drawing;
using ValleLia.Math;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
    /// <summary>
    /// Straightening of a picked point against a base point, in the plane the point is picked in:
    /// the plane of the view (its drawing plane, or its paper plane when the view revises on
    /// paper), or the paper itself when there is no view. The plane's X axis is turned by the base
    /// angle (degrees); angles are measured from it, counter-clockwise. Pitches of 0 leave the
    /// angle or length as it is.
    /// </summary>
    public static class RevisePoint
    {
        /// <summary>The X, Y and normal vectors of the plane, X and Y turned by baseAngle.</summary>
        private static void GetPlane(Viewport viewport, double baseAngle, bool viewportReviseOnPaper, out Point xv, out Point yv, out Point normal)
        {
            if (viewport == null)
            {
                xv = Point.XVector;
                yv = Point.YVector;
                normal = Point.ZVector;
            }
            else if (viewport.PointReviseOnPaper || viewportReviseOnPaper)
            {
                xv = viewport.Vector;
                yv = viewport.YVector;
                normal = viewport.Normal;
            }
            else
            {
                xv = viewport.BasePlaneVector;
                yv = viewport.BasePlaneYVector;
                normal = viewport.BasePlaneNormal;
            }
            if (baseAngle != 0)
            {
                Matrix rotation = Matrix.RotationV(normal, baseAngle);
                xv *= rotation;
                yv *= rotation;
            }
        }

        private static Point GetDirection(Point xv, Point yv, double angle)
        {
            double radian = Angle.ToRadian(angle);
            return xv * System.Math.Cos(radian) + yv * System.Math.Sin(radian);
        }

        /// <summary>Rounds value to the nearest multiple of pitch; a pitch of 0 leaves it.</summary>
        private static double RoundToPitch(double value, double pitch)
        {
            if (pitch <= 0)
            {
                return value;
            }
            return System.Math.Round(value / pitch) * pitch;
        }

        /// <summary>
        /// The point straightened to the nearest multiple of anglePitch around basePoint, at a
        /// length rounded to lengthPitch (or exactly lengthPitch in fixed-length mode).
        /// </summary>
        public static RevisePointInfo GetRevisePointInfo(Viewport viewport, Point basePoint, Point point, double baseAngle, double anglePitch, double lengthPitch, bool fixLengthMode, bool viewportReviseOnPaper)
        {
            Point xv, yv, normal;
            GetPlane(viewport, baseAngle, viewportReviseOnPaper, out xv, out yv, out normal);
            Point vector = point - basePoint;
            double x = Point.Dot(vector, xv);
            double y = Point.Dot(vector, yv);
            double angle = Angle.ToDegree(System.Math.Atan2(y, x));
            double length = System.Math.Sqrt(x * x + y * y);
            if (anglePitch > 0)
            {
                angle = RoundToPitch(angle, anglePitch);
            }
            length = fixLengthMode ? lengthPitch : RoundToPitch(length, lengthPitch);
            RevisePointInfo info = new RevisePointInfo();
            info.Mode = 1;
            info.BaseAngle = baseAngle;
            info.Angle = Angle.Revise360(angle);
            info.HoldAngle = info.Angle;
            info.Length = length;
            // The height of the pick above the plane is kept.
            info.Point = basePoint + GetDirection(xv, yv, angle) * length + normal * Point.Dot(vector, normal);
            return info;
        }

        /// <summary>
        /// The point taken onto the line from basePoint at the held angle, at a length rounded to
        /// lengthPitch (or exactly lengthPitch in fixed-length mode).
        /// </summary>
        public static RevisePointInfo GetRevisePointInfoByHold(Viewport viewport, Point basePoint, Point point, double baseAngle, double angle, double lengthPitch, bool fixLengthMode, bool viewportReviseOnPaper)
        {
            Point xv, yv, normal;
            GetPlane(viewport, baseAngle, viewportReviseOnPaper, out xv, out yv, out normal);
            Point direction = GetDirection(xv, yv, angle);
            Point vector = point - basePoint;
            double length = Point.Dot(vector, direction);
            length = fixLengthMode ? lengthPitch : RoundToPitch(length, lengthPitch);
            RevisePointInfo info = new RevisePointInfo();
            info.Mode = 2;
            info.BaseAngle = baseAngle;
            info.Angle = Angle.Revise360(angle);
            info.HoldAngle = angle;
            info.Length = length;
            info.Point = basePoint + direction * length + normal * Point.Dot(vector, normal);
            return info;
        }

        /// <summary>
        /// The point straightened along the plane's X and Y axes from basePoint, each distance
        /// rounded to its pitch (or set to it in fixed-length mode).
        /// </summary>
        public static RevisePointInfoByXY GetRevisePointInfoByXY(Viewport viewport, Point basePoint, Point point, double baseAngle, double lengthPitchX, double lengthPitchY, bool fixLengthMode, bool viewportReviseOnPaper)
        {
            Point xv, yv, normal;
            GetPlane(viewport, baseAngle, viewportReviseOnPaper, out xv, out yv, out normal);
            Point vector = point - basePoint;
            double x = Point.Dot(vector, xv);
            double y = Point.Dot(vector, yv);
            if (fixLengthMode)
            {
                x = System.Math.Sign(x) * lengthPitchX;
                y = System.Math.Sign(y) * lengthPitchY;
            }
            else
            {
                x = RoundToPitch(x, lengthPitchX);
                y = RoundToPitch(y, lengthPitchY);
            }
            RevisePointInfoByXY info = new RevisePointInfoByXY();
            info.Plane = GetViewPlane(normal);
            info.Axis = View.Axis.Z;
            info.BaseAngle = baseAngle;
            info.LengthX = x;
            info.LengthY = y;
            info.VectorX = xv * x;
            info.VectorY = yv * y;
            info.Point = basePoint + info.VectorX + info.VectorY + normal * Point.Dot(vector, normal);
            return info;
        }

        /// <summary>
        /// The drag from the snapped point along the held angle: its length (rounded to pitch),
        /// the offset and the unit vector of the direction.
        /// </summary>
        public static HoldDragPointInfo GetDragPointInfoByHold(Viewport viewport, Point searchPoint, Point point, Point offsetVector, double baseAngle, double angle, double pitch, bool viewportReviseOnPaper)
        {
            Point xv, yv, normal;
            GetPlane(viewport, baseAngle, viewportReviseOnPaper, out xv, out yv, out normal);
            Point direction = GetDirection(xv, yv, angle);
            // The drag is measured from where the revised point sits, not from the snap point.
            double length = RoundToPitch(Point.Dot(point - searchPoint - offsetVector, direction), pitch);
            HoldDragPointInfo info = new HoldDragPointInfo();
            info.Length = length;
            info.UnitVector = direction;
            info.Vector = direction * length;
            return info;
        }

        /// <summary>
        /// The drag from the snapped point along the plane's axes, each distance rounded to pitch.
        /// A distance within toleranceLength counts as none, so a drag close to one axis moves
        /// along that axis only.
        /// </summary>
        public static DragPointInfo GetDragPointInfo(Viewport viewport, Point searchPoint, Point point, double baseAngle, double pitch, double toleranceLength, bool viewportReviseOnPaper)
        {
            Point xv, yv, normal;
            GetPlane(viewport, baseAngle, viewportReviseOnPaper, out xv, out yv, out normal);
            Point vector = point - searchPoint;
            double x = Point.Dot(vector, xv);
            double y = Point.Dot(vector, yv);
            DragPointInfo info = new DragPointInfo();
            bool useX = System.Math.Abs(x) > toleranceLength;
            bool useY = System.Math.Abs(y) > toleranceLength;
            info.Axis = useX && useY ? View.Axis.Z : useX ? View.Axis.X : useY ? View.Axis.Y : View.Axis.None;
            info.LengthX = useX ? RoundToPitch(x, pitch) : 0;
            info.LengthY = useY ? RoundToPitch(y, pitch) : 0;
            info.UnitVectorX = useX ? xv : Point.Empty;
            info.UnitVectorY = useY ? yv : Point.Empty;
            info.VectorX = xv * info.LengthX;
            info.VectorY = yv * info.LengthY;
            return info;
        }

        /// <summary>The standard plane nearest to the plane with that normal.</summary>
        private static View.Plane GetViewPlane(Point normal)
        {
            double ax = System.Math.Abs(normal.X);
            double ay = System.Math.Abs(normal.Y);
            double az = System.Math.Abs(normal.Z);
            if (az >= ax && az >= ay)
            {
                return View.Plane.XY;
            }
            return ay >= ax ? View.Plane.ZX : View.Plane.YZ;
        }
    }
}
