/*
 * Static degree helpers that convert between degrees and radians, normalise an angle into several
 * ranges, map angles on an ellipse between polar and eccentric form, compare with a tolerance,
 * test ranges and snap to right angles. Revise360 is the base normalisation that Revise,
 * ReviseHalf, ReviseHalf180, GetSweepAngle and ReviseAngleTo90Multiple build on. The struct keeps
 * no instance state; every member is static, and all angles are in degrees except the radian side
 * of ToRadian and ToDegree.
 */
using System;

namespace ValleLia.Math
{
    public struct Angle
    {
        /// <summary>
        /// Default tolerance in degrees used by the IsNear and IsInRange overloads that take no
        /// epsilon; a difference must be strictly smaller than it to count.
        /// </summary>
        public const double Epsilon = 0.001;

        /// <summary>
        /// 度をラジアンに変換する
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static double ToRadian(double degree)
        {
            return degree / 180 * Calc.PI;
        }

        /// <summary>
        /// ラジアンを度に変換する
        /// </summary>
        /// <param name="radian"></param>
        /// <returns></returns>
        public static double ToDegree(double radian)
        {
            return radian / Calc.PI * 180;
        }

        /// <summary>
        /// 360度の角度を-180度から180度の値に再計算する
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static double Revise(double degree)
        {
            double ret = Revise360(degree);
            // Folds (180, 360) down by one turn so the result lies in (-180, 180]; 190 becomes
            // -170, while 180 stays 180.
            if (ret > 180)
            {
                ret -= 360;
            }
            return ret;
        }

        /// <summary>
        /// 360度の角度を0度から360度の値に再計算する
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static double Revise360(double degree)
        {
            // Truncate keeps the sign of degree, so this remainder lies in (-360, 360): 725 gives
            // 725 - 2*360 = 5, and -30 gives -30 - 0 = -30, which the next step lifts to 330.
            double ret = degree - System.Math.Truncate(degree / 360) * 360;
            if (ret < 0)
            {
                ret += 360;
            }
            // Adding 360 to a tiny negative remainder can round up to exactly 360 in floating
            // point; this step keeps the result in [0, 360).
            if (ret >= 360)
            {
                ret -= 360;
            }
            return ret;
        }

        /// <summary>
        /// 360度の角度を-90度から90度の値に再計算する
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static double ReviseHalf(double degree)
        {
            double angle = Revise360(degree);
            if (angle > 180)
            {
                angle -= 360;
            }
            double result = angle;
            // Angles in the other half-plane are turned by 180 to point along the same line,
            // giving [-90, 90]: 135 becomes -45, -135 becomes 45, and both 90 and -90 are kept as
            // they are.
            if (angle > 90)
            {
                result = angle - 180;
            }
            else if (angle < -90)
            {
                result = angle + 180;
            }
            return result;
        }

        /// <summary>
        /// 360度の角度を0度から180度の値に再計算する
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static double ReviseHalf180(double degree)
        {
            double angle = Revise360(degree);
            // Directions 180 apart collapse to one value in [0, 180): 270 becomes 90 and 180
            // becomes 0.
            if (angle >= 180)
            {
                angle -= 180;
            }
            return angle;
        }

        /// <summary>
        /// Computes atan2(sin(degree) * xRadius, cos(degree) * yRadius) in degrees, then shifts the
        /// (-180, 180] result by whole turns so it follows the input across revolutions. With
        /// xRadius 2, yRadius 1 and degree 45 it gives atan2(2, 1), about 63.43. A degree of
        /// exactly zero returns the raw atan2 value.
        /// </summary>
        public static double ToEccentric(double xRadius, double yRadius, double degree)
        {
            double c = degree / 180 * Calc.PI;
            double scaledCos = System.Math.Cos(c) * yRadius;
            c = System.Math.Atan2(System.Math.Sin(c) * xRadius, scaledCos) / Calc.PI * 180;
            if (degree > 0)
            {
                if (c < 0)
                {
                    c += 360;
                }
                // For positive input, turns is one less than the whole turns in degree, because
                // the cast truncates toward zero: 800 gives -1 - (-2) = 1, so c moves up 360; 400
                // gives 0 and nothing is added.
                int turns = -1 - (int)(degree / (-360));
                if (turns > 0)
                {
                    c = (double)turns * 360 + c;
                }
                // Adds whole turns until c is no more than 180 below degree. Tracing 800 with
                // equal radii: c starts at 80, turns lift it to 440, and one loop pass yields 800.
                if (degree - c > 180)
                {
                    do
                    {
                        c += 360;
                    }
                    while (degree - c > 180);
                }
            }
            else if (degree < 0)
            {
                if (c > 0)
                {
                    c -= 360;
                }
                // Mirror of the positive branch: -400 gives 1 - 1 = 0 turns, c stays -40, and the
                // loop below subtracts 360 once to reach -400.
                int turns = 1 - (int)(degree / (-360));
                if (turns < 0)
                {
                    c = (double)turns * 360 + c;
                }
                // Stops once c is less than 180 above degree, keeping c on the same revolution as
                // the negative input.
                if (degree - c <= -180)
                {
                    do
                    {
                        c -= 360;
                    }
                    while (degree - c <= -180);
                }
            }
            return c;
        }

        /// <summary>
        /// Same unwinding as ToEccentric but with the radii swapped, atan2(sin * yRadius, cos *
        /// xRadius), so it maps the value back: about 63.43 with radii 2 and 1 returns about 45.
        /// </summary>
        public static double ToPolarc(double xRadius, double yRadius, double degree)
        {
            double c = degree / 180 * Calc.PI;
            double scaledCos = System.Math.Cos(c) * xRadius;
            c = System.Math.Atan2(System.Math.Sin(c) * yRadius, scaledCos) / Calc.PI * 180;
            if (degree > 0)
            {
                if (c < 0)
                {
                    c += 360;
                }
                int turns = -1 - (int)(degree / (-360));
                if (turns > 0)
                {
                    c = (double)turns * 360 + c;
                }
                if (degree - c > 180)
                {
                    do
                    {
                        c += 360;
                    }
                    while (degree - c > 180);
                }
            }
            else if (degree < 0)
            {
                if (c > 0)
                {
                    c -= 360;
                }
                int turns = 1 - (int)(degree / (-360));
                if (turns < 0)
                {
                    c = (double)turns * 360 + c;
                }
                if (degree - c <= -180)
                {
                    do
                    {
                        c -= 360;
                    }
                    while (degree - c <= -180);
                }
            }
            return c;
        }

        /// <summary>
        /// True only when the difference is strictly under epsilon; angles are compared as given,
        /// so 0 and 360 are not near.
        /// </summary>
        public static bool IsNear(double degree1, double degree2, double epsilon)
        {
            return System.Math.Abs(degree1 - degree2) < epsilon;
        }

        public static bool IsNear(double degree1, double degree2)
        {
            return System.Math.Abs(degree1 - degree2) < Epsilon;
        }

        /// <summary>
        /// 指定角度が角度範囲に存在するかどうかを返す
        /// </summary>
        /// <param name="startDegree"></param>
        /// <param name="sweepDegree"></param>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static bool IsInRange(double startDegree, double sweepDegree, double degree, double epsilon)
        {
            // Either end within epsilon counts as inside before the strict interval test, so a
            // zero sweep is inside only at its start. Values are compared as given without
            // wrapping: for start 350 and sweep 20, the degree 370 is inside but 10 is not.
            if (System.Math.Abs(startDegree - degree) < epsilon)
            {
                return true;
            }
            else
            {
                double endDegree;
                endDegree = startDegree + sweepDegree;
                if (System.Math.Abs(endDegree - degree) < epsilon)
                {
                    return true;
                }
                else
                {
                    // A positive sweep tests start < degree < end; a negative sweep tests end <
                    // degree < start.
                    if (sweepDegree > 0)
                    {
                        if ((startDegree < degree) && (degree < endDegree))
                        {
                            return true;
                        }
                    }
                    else if (sweepDegree < 0)
                    {
                        if ((startDegree > degree) && (degree > endDegree))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 指定角度が角度範囲に存在するかどうかを返す
        /// </summary>
        /// <param name="startDegree"></param>
        /// <param name="sweepDegree"></param>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static bool IsInRange(double startDegree, double sweepDegree, double degree)
        {
            return IsInRange(startDegree, sweepDegree, degree, Epsilon);
        }

        /// <summary>
        /// 始点角度から終点角度まで掃引する角度を返す
        /// </summary>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <returns></returns>
        public static double GetSweepAngle(double startAngle, double endAngle)
        {
            // Both ends are normalised to [0, 360) and the end is lifted a turn when it falls
            // before the start, so the sweep always runs in the increasing direction and lies in
            // [0, 360): start 300, end 30 gives 390 - 300 = 90, and equal ends give 0 rather than
            // 360.
            double revisedStartAngle = Angle.Revise360(startAngle);
            double revisedEndAngle = Angle.Revise360(endAngle);

            if (revisedStartAngle > revisedEndAngle)
            {
                revisedEndAngle = revisedEndAngle + 360;
            }
            return revisedEndAngle - revisedStartAngle;
        }

        public static double Round(double degree)
        {
            // Rounds to three decimal places, with midpoints going away from zero rather than to
            // even.
            return System.Math.Round(degree, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 角度を90度の倍数に調整する
        /// </summary>
        public static double ReviseAngleTo90Multiple(double angle)
        {
            //値を修正
            double wAngle = Revise360(angle);
            // wAngle in (-180, 180] lets the band around 0, which wraps past 360, be tested with
            // one comparison; the other bands use wAngle2 in [0, 360).
            if (wAngle > 180)
                wAngle -= 360;
            double wAngle2 = Revise360(angle);

            // Each band includes its upper edge: 45 snaps to 0, 46 to 90, 135 to 90, and 315,
            // which is -45 in wAngle, falls through to 270. The result is always one of 0, 90, 180
            // or 270.
            if (wAngle > -45 && wAngle <= 45)
            {
                angle = 0;
            }
            else if (wAngle2 > 45 && wAngle2 <= 135)
            {
                angle = 90;
            }
            else if (wAngle2 > 135 && wAngle2 <= 225)
            {
                angle = 180;
            }
            else
            {
                angle = 270;
            }
            return angle;
        }
    }
}
