/*
 * Defines the abstract base for pipe routing items. It has three groups of members. Static
 * geometry helpers compare end directions and positions and turn them into shape-name strings such
 * as "S", "L-90(U)", "T-45(D)" or "X-90". Tilt helpers and shape-name helpers check gradients,
 * port counts and name matches. Virtual members return neutral defaults (false, Point.Empty, the
 * identity matrix or null) for derived types to override. Every angle test reads
 * "StaticSettings.Facility.MarginOfError" from Settings, with 2 when unset. The shape name
 * returned by ShapeType drives IsParallel and the port-count checks through GetEnoughNo.
 */
namespace ValleLia.Entities.FacilityItems
{
    using System;
    using System.Collections.Generic;

    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// Declares no instance fields, so all state belongs to derived types, which must supply Copy,
    /// Read, Write and Clone; most other members here are overridable defaults.
    /// </summary>
    [Serializable()]
    public abstract class Movement
    {
        #region ========== コンストラクタ ==========
        /// <summary>
        /// Does nothing, because the base class holds no state to set up.
        /// </summary>
        public Movement()
        {
        }
        #endregion

        #region ========== メソッド ==========

        #region  ----- 抽象 -----
        /// <summary>
        /// 配管情報をコピーする
        /// </summary>
        public abstract void Copy(Movement movement);

        /// <summary>
        /// 配管情報を読み込む
        /// </summary>
        public abstract void Read(DictionaryReader reader, string key);

        /// <summary>
        /// 配管情報を書き込む
        /// </summary>
        public abstract void Write(DictionaryWriter writer, string key);

        /// <summary>
        /// 複製を作成する
        /// </summary>
        public abstract Movement Clone();
        #endregion

        #region  ----- static -----
        /// <summary>
        /// 配管情報を取得する
        /// </summary>
        public static PartsAlignmentInfo GetPartsAlignmentInfo(Point originPoint, Point mainvector, Point branchvector)
        {
            // Builds an alignment frame: Vector is the reversed, normalized main direction, Normal
            // is a unit vector perpendicular to it, Point is the origin, and Scale is fixed at 1.
            Point originvector = new Point();
            Point vector = new Point();
            Point normal = new Point();
            PartsAlignmentInfo alignInfo = new PartsAlignmentInfo();

            alignInfo.Scale = 1;
            // The main direction is negated before use, so Vector points back along the main run
            // rather than along it.
            vector = -mainvector;
            originvector = branchvector;
            // Both inputs are normalized so that the parallel test and the cross product below
            // depend only on direction, not on length.
            vector.Normalize();
            originvector.Normalize();

            alignInfo.Vector = vector;

            //ベクトルが直角だった場合法線ベクトルは求まらないので、垂直ベクトルを法線とする
            if (vector.IsParallel(originvector))
            {
                // Parallel or anti-parallel directions give a zero cross product, which has no
                // usable direction, so a perpendicular from Vertical() serves as the normal
                // instead.
                Point newVector = vector.Vertical();
                alignInfo.Normal = newVector;
            }
            else
            {
                //法線ベクトルを求める 
                Point crossVector = Point.Cross(vector, originvector);
                // Example: main (1,0,0) gives vector (-1,0,0); with branch (0,1,0) the cross
                // product is (0,0,-1), which becomes the normal.
                normal = crossVector.UnitVector();

                alignInfo.Normal = normal;

            }
            //アラインメント座標
            alignInfo.Point = originPoint;

            return alignInfo;
        }
        /// <summary>
        /// 原点ベクトルから角度角度触手ベクトルを計算する
        /// </summary>
        /// <param name="originVector"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Point GetHandleVector(Point originvector, double angle)
        {

            // Produces a unit handle direction perpendicular to the origin direction, then rotates
            // it about the origin axis by the given angle.
            Point handleVector;
            handleVector = new Point();
            // For an origin lying near the XY plane the start direction is the X axis, rotated
            // about Z by the angle; no frame from the origin direction is built in this case.
            if (originvector.IsNearXY())
            {
                handleVector = Point.XVector;
                Matrix mat = Matrix.RotationZ(angle);
                handleVector *= mat;
            }
            else
            {
                Point vector = -originvector;
                //XY平面に水平移動させるベクトルを求める
                Point h = Point.Cross(Point.ZVector, vector);
                // Crossing Z with the reversed origin gives a horizontal vector perpendicular to
                // the origin, which fixes the frame's sideways axis.
                handleVector = h.UnitVector();

                //触手ベクトルを求める
                Point v = Point.Cross(-originvector, handleVector);
                // Crossing the reversed origin with that horizontal axis gives a vector
                // perpendicular to both, lying in the vertical plane that contains the origin
                // direction; it is the zero-angle handle.
                handleVector = v.UnitVector();

                // The final rotation spins that zero-angle handle around the origin direction
                // itself, so the result stays perpendicular to the origin.
                Matrix mat = Matrix.RotationV(originvector, angle);
                handleVector *= mat;
            }

            return handleVector;

        }
        /// <summary>
        /// 原点ベクトルから触手ベクトルの角度を求める
        /// </summary>
        /// <param name="originVector"></param>
        /// <param name="handleVector"></param>
        /// <returns></returns>
        public static double GetHandleAngle(Point originvector, Point handleVector)
        {

            // Stays 0 when the two directions are parallel, because a handle along the origin axis
            // has no defined rotation about it.
            double angle = 0;


            if (!originvector.IsParallel(handleVector))
            {
                // A near-horizontal origin is measured directly by the handle's own XY angle, with
                // no frame change.
                if (originvector.IsNearXY())
                {
                    angle = handleVector.AngleXY();
                }
                else
                {//XY平面に移動させるベクトルを求める？

                    // Builds a unit vector perpendicular to both the origin and its Vertical()
                    // result, to serve as the plane normal for the frame below.
                    Point h = Point.Cross(originvector.Vertical(), originvector);
                    Point newNormal = h.UnitVector();


                    //原点ベクトルをXY平面と平行にする
                    Matrix mat = Matrix.ToPlane(originvector, newNormal);
                    // The handle is mapped into a plane frame built from the origin and the new
                    // normal, so its XY angle there is the rotation about the origin.
                    Point newHandle = handleVector * mat;

                    // The sign is flipped before return; callers get the negated XY angle in the
                    // transformed frame.
                    angle = -newHandle.AngleXY();
                }

            }
            return angle;


        }

        /// <summary>
        /// ベクトルの誤差を許容して平行かどうかを判断する  
        /// 特別平行で無い場合はFalseを返す
        /// </summary>
        /// <param name="lowerPoint"></param>
        /// <param name="UpperPoint"></param>
        /// <param name="margin"></param>
        /// <returns></returns>
        public static bool IsNear(Point lowerVector, Point upperVector)
        {
            double angle;
            double margin;

           // The tolerance comes from settings with 2 as the fallback and is passed to
           // Angle.IsNear together with each target angle.
           margin = Settings.GetDouble("StaticSettings.Facility.MarginOfError", 2);

            angle = Point.Angle(lowerVector, upperVector);

            // The angle is wrapped into the 0–360 range and rounded, so a hair under 360 and a
            // hair over 0 both count as the same direction.
            angle = Angle.Round(Angle.Revise360(angle));

            // Only same-direction vectors pass: with margin 2, an angle of 1.5 returns true, while
            // 180 (opposite) returns false, unlike the static IsParallel, which also accepts 180.
            if (!(Angle.IsNear(angle, 0, margin)) && !(Angle.IsNear(angle, 360, margin)))
            {

                return false;
            }

            return true;
        }
        /// <summary>
        /// 並行配管用のMovementかどうかの判定を行う
        /// 配管情報の形状名からパラレル判定する
        /// </summary>
        public virtual bool IsParallel()
        {
            // Any shape name beginning with "S" counts, so "S", "S(H)" and "S(S)" return true and
            // "L-90" returns false; the base ShapeType is empty and so always yields false.
            string ShapeType_S = "S";
            //S直線配管属性のみを追加する
            if (ShapeType.StartsWith(ShapeType_S))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// ベクトルの誤差を許容して平行かどうかを判断する
        /// </summary>
        /// <param name="lowerPoint"></param>
        /// <param name="UpperPoint"></param>
        /// <param name="margin"></param>
        /// <returns></returns>
        public static bool IsParallel(Point lowerVector, Point upperVector)
        {
            double angle;
            double margin;

            // Uses the same configurable tolerance as IsNear.
            margin = Settings.GetDouble("StaticSettings.Facility.MarginOfError", 2);
            angle = Point.Angle(lowerVector, upperVector);

            angle = Angle.Round(Angle.Revise360(angle));

            // Accepts both same and opposite directions: an angle of 179 with margin 2 is near 180
            // and returns true, while 90 returns false.
            if (!(Angle.IsNear(angle, 0, margin)) && !(Angle.IsNear(angle, 360, margin)) && !(Angle.IsNear(angle, 180, margin)))
            {

                return false;
            }

            return true;
        }


        /// <summary>
        /// 形状名を取得する
        /// </summary>
        public static string GetPartsShapeName1(Point originPoint, Point originvector, Point vector)
        {
            // Returns "C" whatever the arguments are; GetEnoughNo maps "C" to one port.
            string shapeType = "C";

            return shapeType;
        }


        /// <summary>
        /// 形状名を取得する
        /// </summary>
        public static string GetPartsShapeName2(Point originPoint, Point originvector, Point main1Point, Point main1vector, ref Point vector)
        {
            // Starts empty so that the final fallback can detect when no named bend matched; the
            // ref vector is written only on some paths and keeps the caller's value otherwise.
            string shapeType = "";
            Point oppositeOriginVector = new Point();

            double angle;
            Point projectionPoint = new Point();
            double margin;
            double tempLength;
            double checkMargin;

            // The angle tolerance comes from the same setting as the other shape tests.
            margin = Settings.GetDouble("StaticSettings.Facility.MarginOfError", 2);


            // Compares the reversed origin direction with the main end's direction: near 0 or 360
            // means a straight run and leads to the "S" branch, and anything else is a bend.
            oppositeOriginVector = -originvector;
            angle = Point.Angle(oppositeOriginVector, main1vector);

            angle = Angle.Round(Angle.Revise360(angle));

            /*原点配管の始点から直線を出して、端末配管の端点に合っている場合には
             * 直線でよい １と２（置き換え可能）で直線。
             */

            // 線の上に乗ってますかチェック
            Point tempPoint = originPoint + oppositeOriginVector;
            // Projects the main end point onto the line running from the origin point along the
            // reversed origin direction; the distance to that projection tells whether the main
            // end lies on the straight continuation.
            projectionPoint = Line.Project(originPoint, tempPoint, main1Point);

            if (!(Angle.IsNear(angle, 0, margin)) && !(Angle.IsNear(angle, 360, margin)))
            {

                // For a right angle, an on-line main end gives plain "L-90", while an offset main
                // end gets a U or D suffix from the side it sits on.
                if (Angle.IsNear(angle, 90, margin))
                {
                    vector = main1vector;
                    Point tempVector = projectionPoint - main1Point;
                    // The on-line test uses a fixed length tolerance of 0.02, which is independent
                    // of the angle margin.
                    if (Calc.IsNearZero(tempVector.Length(), 0.02))
                    {
                        shapeType = "L-90";
                    }
                    else
                    {

                        // The cross product of the two directions is the reference axis that
                        // decides which side the offset falls on.
                        Point crossVector = Point.Cross(oppositeOriginVector, main1vector);
                        Point tempVector2;

                        tempVector2 = main1Point - projectionPoint;
                        Point unvector = tempVector2.UnitVector();

                        // The offset direction's component along that axis picks the suffix:
                        // positive gives "(U)", and zero or negative gives "(D)".
                        double lengthx = unvector.ComponentsOfVector(crossVector);
                        if (lengthx > 0)
                        {
                            shapeType = "L-90(U)";
                        }
                        else
                        {
                            shapeType = "L-90(D)";
                        }

                    }

                }
                else if (Angle.IsNear(angle, 135, margin))
                {
                    // At 135 and 45 the name is fixed with no offset check, and the ref vector
                    // becomes the main direction.
                    vector = main1vector;
                    shapeType = "L-135";
                }
                else if (Angle.IsNear(angle, 45, margin))
                {
                    vector = main1vector;
                    shapeType = "L-45";
                }
                else
                {
                    // Holds the smallest deviation found so far; starting at 180 guarantees that
                    // the first matching candidate is taken.
                    tempLength = 180;

                    // Each candidate below has to be within the margin and also closer than the
                    // best so far, so the nearest named angle wins. Example with margin 2: an
                    // angle of 21 is 1.5 from 22.5 and outside the margin of 30 and 11.25, so the
                    // result is "L-22.5".
                    if (Angle.IsNear(angle, 30, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 30);
                        if (checkMargin < 180)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-30";
                        }

                    }

                    if (Angle.IsNear(angle, 22.5, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 22.5);
                        if (checkMargin < tempLength)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-22.5";
                        }

                    }
                    if (Angle.IsNear(angle, 11.25, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 11.25);
                        if (checkMargin < tempLength)
                        {

                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-11.25";
                        }

                    }
                    if (Angle.IsNear(angle, 5.625, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 5.625);
                        if (checkMargin < tempLength)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-5.625";
                        }

                    }
                    // 80, 10 and 60 use the same closest-wins rule as the angles before them.
                    if (Angle.IsNear(angle, 80, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 80);
                        if (checkMargin < tempLength)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-80";
                        }

                    }
                    if (Angle.IsNear(angle, 10, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 10);
                        if (checkMargin < tempLength)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-10";
                        }

                    }

                    if (Angle.IsNear(angle, 60, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 60);
                        if (checkMargin < tempLength)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-60";
                        }

                    }
                    if (Angle.IsNear(angle, 110, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 110);
                        if (checkMargin < tempLength)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-110";
                        }

                    }

                    // 68 and 70 lie within a doubled margin of each other. For an angle of 69 both
                    // are 1 away; 68 is checked first and sets the best to 1, and 70 then fails
                    // the strict less-than test, so the result is "L-68".
                    if (Angle.IsNear(angle, 68, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 68);
                        if (checkMargin < tempLength)
                        {
                            tempLength = checkMargin;
                            vector = main1vector;
                            shapeType = "L-68";
                        }

                    }
                    if (Angle.IsNear(angle, 70, margin))
                    {
                        checkMargin = Math.Abs(Math.Abs(angle) - 70);
                        if (checkMargin < tempLength)
                        {
                            // Unlike the earlier candidates, this match does not update
                            // tempLength; no later candidate compares against it.
                            vector = main1vector;
                            shapeType = "L-70";
                        }

                    }
                    // A near-180 angle overrides any earlier pick and becomes "U", the reversing
                    // bend.
                    if (Angle.IsNear(angle, 180, margin))
                    {
                        vector = main1vector;
                        shapeType = "U";
                    }
                    // Any angle that matched no candidate, for example 100 with margin 2, falls
                    // back to plain "L" with the main direction.
                    if ((string.IsNullOrEmpty(shapeType)))
                    {
                        vector = main1vector;
                        shapeType = "L";
                    }
                }
            }
            else
            {
                // In the straight case, a main end that lies on the origin's line makes an aligned
                // straight, "S".
                Point tempLengthPoint = projectionPoint - main1Point;
                tempLength = tempLengthPoint.Length();
                if (Calc.IsNearZero(tempLength, 0.02))
                {
                    shapeType = "S";
                }
                else
                {
                    // Projects the origin onto the main end's own line as well, so two lines that
                    // are colinear when viewed from either end still count as plain "S".
                    Point temp = main1Point + main1vector;
                    Point PPtemp = Line.Project(main1Point, temp, originPoint);
                    PPtemp = PPtemp - originPoint;
                    tempLength = PPtemp.Length();
                    if (Calc.IsNearZero(tempLength, 0.02))
                    {
                        shapeType = "S";
                    }
                    else
                    {
                        // Two parallel lines that stay apart make a shifted straight: "S(H)". The
                        // ref vector becomes the unit offset from the projection to the main end
                        // point, which is the direction of the shift.
                        shapeType = "S(H)";
                        Point v = main1Point - projectionPoint;
                        Point tempVector = v.UnitVector();
                        vector = tempVector;
                    }

                }

            }


            return shapeType;
        }



        /// <summary>
        /// 形状を判定する
        /// </summary>
        public static string GetPartsShapeName3(Point originPoint, Point originvector, Point main1Point, Point main1vector, Point branchPoint, Point branchvector, ref Point vector)
        {
            string shapeType = "";
            double angle = 0.00;
            Point tempVector;
            double margin;
            tempVector = -originvector;
            margin = Settings.GetDouble("StaticSettings.Facility.MarginOfError", 2);
            // Defaults to "Y" with the main direction as the ref vector; each test below either
            // replaces the name or leaves "Y" standing.
            shapeType = "Y";
            vector = main1vector;

            // The coplanarity check below runs only when neither the main nor the branch direction
            // is parallel to the reversed origin, because a parallel pair would give a zero cross
            // product.
            if ((!(tempVector.IsParallel(branchvector)) & (!(tempVector.IsParallel(main1vector)))))
            {
                Point tempVectorCross1 = Point.Cross(tempVector, main1vector);
                Point tempVectorCross2 = Point.Cross(tempVector, branchvector);

                if (tempVectorCross1.IsParallel(tempVectorCross2))
                {
                    Point tempVector3 = -(tempVector.UnitVector());
                    // Parallel cross products mean the three directions share a plane; the matrix
                    // maps that plane onto XY so that left/right tests can compare them.
                    Matrix tempMatrix = Matrix.ToPlane(tempVectorCross2.UnitVector(), tempVector3);
                    Point temporigin = -tempVector * tempMatrix;
                    Point tempv1 = main1vector * tempMatrix;
                    Point tempv2 = branchvector * tempMatrix;

                    // If any one of the three directions has the other two on the same side, all
                    // three lie within a half-plane. That returns a single space, " ", which is
                    // not empty and for which GetEnoughNo gives 0.
                    if ((temporigin.IsLeftVectorXY(tempv1)) == (temporigin.IsLeftVectorXY(tempv2)))
                    {
                        shapeType = " ";
                        return shapeType;
                    }
                    else if ((tempv1.IsLeftVectorXY(temporigin)) == (tempv1.IsLeftVectorXY(tempv2)))
                    {
                        shapeType = " ";
                        return shapeType;
                    }
                    else if ((tempv2.IsLeftVectorXY(tempv1)) == (tempv2.IsLeftVectorXY(temporigin)))
                    {
                        shapeType = " ";
                        return shapeType;
                    }
                }
            }
            // The main angle decides the family: a bend (not 0 or 360) leads to Y-90, X-90 or V,
            // and a straight-through main leads to the T or W tests.
            angle = Point.Angle(tempVector, main1vector);
            angle = Angle.Round(Angle.Revise360(angle));


            if (!(Angle.IsNear(angle, 0, margin)) && !(Angle.IsNear(angle, 360, margin)))
            {
                if (Angle.IsNear(angle, 90, margin))
                {
                    angle = Point.Angle(tempVector, branchvector);
                    angle = Angle.Revise360(angle);
                    // With the main at 90, a branch also at 90 gives "Y-90" when main and branch
                    // are 90 apart, or "X-90" when they are 180 apart; for other spreads the name
                    // stays "Y".
                    if (Angle.IsNear(angle, 90, margin))
                    {
                        double temp1 = Point.Angle(main1vector, branchvector);
                        temp1 = Angle.Revise360(temp1);

                        if (Angle.IsNear(temp1, 90, margin))
                        {
                            shapeType = "Y-90";
                        }

                        if (Angle.IsNear(temp1, 180, margin))
                        {
                            shapeType = "X-90";
                        }
                    }
                    else
                    {
                        // A branch that is not at 90 but lies in the origin-main plane (parallel
                        // cross products) gives "V"; out of plane, the name stays "Y".
                        Point tempVectorCross = Point.Cross(tempVector, main1vector);
                        Point tempVectorCross2 = Point.Cross(tempVector, branchvector);
                        if (tempVectorCross.IsParallel(tempVectorCross2))
                        {
                            shapeType = "V";
                        }

                    }
                }
                else
                {
                    // The same coplanar test applies to every non-right-angle bend: coplanar gives
                    // "V", and anything else keeps "Y".
                    Point tempVectorCross = Point.Cross(tempVector, main1vector);
                    Point tempVectorCross2 = Point.Cross(tempVector, branchvector);
                    if (tempVectorCross.IsParallel(tempVectorCross2))
                    {
                        shapeType = "V";

                    }

                }
            }
            else
            {
                // This angle is not rounded or wrapped, unlike the main angle above, and it is
                // kept for the T-angle naming below.
                angle = Point.Angle(tempVector, branchvector);
                if (!(Angle.IsNear(angle, 0, margin)) && !(Angle.IsNear(angle, 360, margin)))
                {
                    // A straight-through main with an angled branch is a tee, and the ref vector
                    // becomes the branch direction.
                    shapeType = "T";
                    vector = branchvector;

                    Point tempPointY = originPoint + tempVector;
                    Point projectionPointY = Line.Project(originPoint, tempPointY, main1Point);

                    // Uses the 0.02 length tolerance to check whether the main end lies on the
                    // origin's line.
                    if (projectionPointY.IsNear(main1Point, 0.02))
                    {

                        Point tempPointT = originPoint + tempVector;
                        // A branch point on that same line gives an unsuffixed T name chosen by
                        // the branch angle.
                        Point projectionPointT = Line.Project(originPoint, tempPointT, branchPoint);
                        if (projectionPointT.IsNear(branchPoint, 0.02))
                        {
                            if (Angle.IsNear(angle, 45, margin))
                            {
                                shapeType = "T-45";

                            }
                            else if (Angle.IsNear(angle, 68, margin))
                            {
                                shapeType = "T-68";
                            }
                            else if (Angle.IsNear(angle, 90, margin))
                            {
                                shapeType = "T-90";

                            }
                            else if (Angle.IsNear(angle, 112, margin))
                            {
                                shapeType = "T-112";

                            }
                            else if (Angle.IsNear(angle, 135, margin))
                            {
                                shapeType = "T-135";
                            }
                            else if (angle > 90)
                            {
                                // Any angle above 90 that is not 112 or 135 becomes "T-180"; for
                                // example, 100 gives "T-180". Angles below 90 other than 45, 68
                                // and 90, such as 30, keep plain "T".
                                shapeType = "T-180";
                            }
                        }
                        else
                        {
                            // An offset branch point takes its U/D suffix from the sign of the
                            // offset's component along the origin×branch axis; negative gives D.
                            Point p1 = branchPoint - projectionPointT;
                            Point unp = p1.UnitVector();
                            Point p2 = Point.Cross(tempVector, branchvector);
                            Point unp2 = p2.UnitVector();
                            bool pointFlag;
                            if (unp.ComponentsOfVector(unp2) < 0)
                            {
                                pointFlag = true;
                            }
                            else
                            {
                                pointFlag = false;
                            }

                            // The offset case has no 68 or 112 entries: 68 keeps plain "T", and
                            // 112 falls through to "T-180(U/D)".
                            if (Angle.IsNear(angle, 45, margin))
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-45(U)";
                                }
                                else
                                {
                                    shapeType = "T-45(D)";
                                }
                            }
                            else if (Angle.IsNear(angle, 90, margin))
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-90(U)";
                                }
                                else
                                {
                                    shapeType = "T-90(D)";
                                }
                            }
                            else if (Angle.IsNear(angle, 135, margin))
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-135(U)";
                                }
                                else
                                {
                                    shapeType = "T-135(D)";
                                }
                            }
                            else if (angle > 90)
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-180(U)";
                                }
                                else
                                {
                                    shapeType = "T-180(D)";
                                }
                            }
                        }
                    }
                    else
                    {
                        Point tempPointB = originPoint + tempVector;
                        // When the main end is off the origin line, the branch point is first
                        // tested against the origin's line.
                        projectionPointY = Line.Project(originPoint, tempPointB, branchPoint);
                        if (projectionPointY.IsNear(branchPoint, 0.02))
                        {
                            // A branch point lying on the origin line is then tested against a
                            // parallel line through the main end instead; if it also lies on that
                            // line, the name stays plain "T".
                            Point tempPointT = main1Point + tempVector;
                            projectionPointY = Line.Project(main1Point, tempPointT, branchPoint);
                        }
                        // Off either line, the branch gets the same U/D naming as the offset case
                        // above.
                        if (!projectionPointY.IsNear(branchPoint, 0.02))
                        {
                            Point p1 = branchPoint - projectionPointY;
                            Point unp = p1.UnitVector();
                            Point p2 = Point.Cross(tempVector, branchvector);
                            Point unp2 = p2.UnitVector();
                            bool pointFlag;
                            if (unp.ComponentsOfVector(unp2) < 0)
                            {
                                pointFlag = true;
                            }
                            else
                            {
                                pointFlag = false;
                            }

                            if (Angle.IsNear(angle, 45, margin))
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-45(U)";
                                }
                                else
                                {
                                    shapeType = "T-45(D)";
                                }
                            }
                            else if (Angle.IsNear(angle, 90, margin))
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-90(U)";
                                }
                                else
                                {
                                    shapeType = "T-90(D)";
                                }
                            }
                            else if (Angle.IsNear(angle, 135, margin))
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-135(U)";
                                }
                                else
                                {
                                    shapeType = "T-135(D)";
                                }
                            }
                            else if (angle > 90)
                            {
                                if (!pointFlag)
                                {
                                    shapeType = "T-180(U)";
                                }
                                else
                                {
                                    shapeType = "T-180(D)";
                                }
                            }
                        }
                    }

                }
                else
                {
                    // With both main and branch straight through, a main end lying off the
                    // branch's line makes "W". The ref vector becomes the unit offset from the
                    // main point to its projection; on the line, the name stays "Y".
                    Point temp = branchPoint + branchvector;
                    Point projection = Line.Project(branchPoint, temp, main1Point);
                    if (!projection.IsNear(main1Point, 0.02))
                    {
                        shapeType = "W";

                        Point v = projection - main1Point;
                        Point tempVector2 = v.UnitVector();
                        vector = tempVector2;
                    }



                }

            }


            return shapeType;
        }

        /// <summary>
        /// 形状名を取得する
        /// </summary>
        public static string GetPartsShapeName4(Point originPoint, Point originvector, Point main1Point, Point main1vector, Point branchPoint1, Point branchvector1, Point branchPoint2, Point branchvector2, ref Point vector)
        {
            string shapeType = "";
            // Defaults the ref vector to the first branch direction; it is replaced only by the
            // X-family results that compute a mid direction.
            vector = branchvector1;
            double margin;
            Point originvect;
            double angle1;
            double angle2;
            margin = Settings.GetDouble("StaticSettings.Facility.MarginOfError", 2);
            double smallM;


            // Stays "Q" unless the main runs straight or exactly reversed relative to the origin.
            shapeType = "Q";
            originvect = -originvector;
            angle1 = Point.Angle(originvect, main1vector);
            angle1 = Angle.Round(Angle.Revise360(angle1));

            // A main at 0, 360 or 180 sets the base name "X"; the branch angles then refine it,
            // and a pair that matches none of the cases keeps plain "X".
            if (Angle.IsNear(angle1, 0, margin) || Angle.IsNear(angle1, 360, margin) || Angle.IsNear(angle1, 180, margin))
            {
                shapeType = "X";
                angle1 = Point.Angle(originvect, branchvector1);
                angle2 = Point.Angle(originvect, branchvector2);

                // Each unit normal is perpendicular to the plane of the origin and one branch;
                // comparing the two normals shows how the branch planes relate.
                Point branchvectorOutProd1 = Point.Cross(originvect, branchvector1);
                Point unbranchvector1 = branchvectorOutProd1.UnitVector();

                Point branchvectorOutProd2 = Point.Cross(originvect, branchvector2);
                Point unbranchvector2 = branchvectorOutProd2.UnitVector();
                if (Angle.IsNear(angle1, 90, margin) && Angle.IsNear(angle2, 90, margin))
                {

                    // Normals that fold to an angle near 0 under a doubled margin, together with a
                    // negative component between them, mean the two branches leave on opposite
                    // sides of one plane, which gives a cross.
                    double angle3 = Math.Abs(Angle.ReviseHalf(unbranchvector1.Angle(unbranchvector2)));
                    smallM = margin * 2;
                    if (Angle.IsNear(angle3, 0, smallM) && unbranchvector1.ComponentsOfVector(unbranchvector2) < 0)
                    {
                        // The ref vector is the unit of branch1 minus branch2; halving does not
                        // change the direction. Example: branches (0,1,0) and (0,-1,0) give
                        // (0,2,0)/2, whose unit is (0,1,0).
                        Point tempVector = branchvector1 - branchvector2;
                        Point unitV = tempVector / 2;
                        Point unit = unitV.UnitVector();
                        vector = unit;
                        shapeType = "X-90";
                    }
                    else if (Angle.IsNear(angle3, 90, smallM))
                    {
                        // Normals about 90 apart mean the branches lie in perpendicular planes,
                        // giving "Z-90" with the ref vector left at branch1.
                        shapeType = "Z-90";
                    }

                }
                else if (Angle.IsNear(angle1, 45, margin) && Angle.IsNear(angle2, 45, margin))
                {
                    // The 45, 68, 112 and 135 cases use the same opposite-sides test as the 90
                    // case and name the cross after the shared angle.
                    double angle3 = Math.Abs(Angle.ReviseHalf(unbranchvector1.Angle(unbranchvector2)));
                    if (Angle.IsNear(angle3, 0, (margin * 2)) && (unbranchvector1.ComponentsOfVector(unbranchvector2) < 0))
                    {
                        Point tempVector = branchvector1 - branchvector2;
                        Point unitV = tempVector / 2;
                        Point unit = unitV.UnitVector();
                        vector = unit;
                        shapeType = "X-45";
                    }
                }
                else if (Angle.IsNear(angle1, 68, margin) && Angle.IsNear(angle2, 68, margin))
                {
                    double angle3 = Math.Abs(Angle.ReviseHalf(unbranchvector1.Angle(unbranchvector2)));
                    if (Angle.IsNear(angle3, 0, (margin * 2)) && (unbranchvector1.ComponentsOfVector(unbranchvector2) < 0))
                    {
                        Point tempVector = branchvector1 - branchvector2;
                        Point unitV = tempVector / 2;
                        Point unit = unitV.UnitVector();
                        vector = unit;
                        shapeType = "X-68";
                    }
                }
                else if (Angle.IsNear(angle1, 112, margin) && Angle.IsNear(angle2, 112, margin))
                {
                    double angle3 = Math.Abs(Angle.ReviseHalf(unbranchvector1.Angle(unbranchvector2)));
                    if (Angle.IsNear(angle3, 0, (margin * 2)) && (unbranchvector1.ComponentsOfVector(unbranchvector2) < 0))
                    {
                        Point tempVector = branchvector1 - branchvector2;
                        Point unitV = tempVector / 2;
                        Point unit = unitV.UnitVector();
                        vector = unit;
                        shapeType = "X-112";
                    }
                }
                else if (Angle.IsNear(angle1, 135, margin) && Angle.IsNear(angle2, 135, margin))
                {
                    double angle3 = Math.Abs(Angle.ReviseHalf(unbranchvector1.Angle(unbranchvector2)));
                    if (Angle.IsNear(angle3, 0, (margin * 2)) && (unbranchvector1.ComponentsOfVector(unbranchvector2) < 0))
                    {
                        Point tempVector = branchvector1 - branchvector2;
                        Point unitV = tempVector / 2;
                        Point unit = unitV.UnitVector();
                        vector = unit;
                        shapeType = "X-135";
                    }
                }
                else if (angle1 > 90.001 || angle2 > 90.001)
                {
                    // Reached only when some branch exceeds 90.001. Both branches must be at least
                    // 89.999: 100 and 120 give "X-180", while 80 and 100 keep "X".
                    if (angle1 >= 89.999 && angle2 >= 89.999)
                    {
                        shapeType = "X-180";
                    }

                }
            }
            return shapeType;
        }
        #endregion
        //部品マスタと形状参照
        /// <summary>
        ///UIF-形状名検索の包含関係（引き出し寸法指示配管）
        /// </summary>
        /// <param name="partsShapeType"></param>
        /// <returns></returns>
        public static bool IsInclusionShapeType(string partsShapeType, string shapeType)
        {
            // A prefix test: parts "T-90" covers "T-90(U)", and parts "T" covers "T-45". An empty
            // or null parts name never matches.
            if ((!(string.IsNullOrEmpty(partsShapeType))) && shapeType.StartsWith(partsShapeType))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 形状名検索の完全一致のみ検索
        /// </summary>
        /// <param name="partsShapeType"></param>
        /// <returns></returns>
        public static bool IsEqualsShapeType(string partsShapeType, string shapeType)
        {
            // Two empty or null names count as equal; exactly one empty name does not.
            if (string.IsNullOrEmpty(partsShapeType))
            {
                if (string.IsNullOrEmpty(shapeType))
                {
                    return true;
                }
                return false;
            }
            else if (string.IsNullOrEmpty(shapeType))
            {
                return false;
            }

            // "S" and "S(S)" are treated as the same straight in either order; "S(H)" is not
            // included.
            if ((shapeType == "S") && (partsShapeType == "S(S)"))
            {
                return true;
            }
            if ((shapeType == "S(S)") && (partsShapeType == "S"))
            {
                return true;
            }

            // Besides exact equality, a name matches when it is the other plus a hyphen suffix.
            // "L" matches "L-90", but "T-90" does not match "T-90(U)" because the suffix there is
            // not hyphen-led.
            if (shapeType == partsShapeType)
            {
                return true;
            }
            else if (shapeType.StartsWith(partsShapeType + "-") || partsShapeType.StartsWith(shapeType + "-"))
            {
                return true;
            }
            else
            {
                return false;
            }


        }
        #region ----- 傾斜 -----
        /// <summary>
        /// TILT可能かどうかを判定する
        /// </summary>
        /// <returns></returns>
        public virtual bool CanTilt()
        {
            // The base type never tilts; derived types opt in by overriding.
            return false;
        }
        /// <summary>
        /// tilt最大値度とgradeを判定して傾斜可能かどうかを判定する
        /// </summary>
        /// <param name="grade"></param>
        public static bool CanTilt(double grade, double tiltMax)
        {
            // NaN grades are rejected explicitly, because every range comparison with NaN would be
            // false and the range checks would otherwise let NaN pass.
            if (double.IsNaN(grade))
            {
                return false;
            }
            // The bound is inclusive with a 0.001 slack. With tiltMax 0.05, a grade of 0.0505
            // passes and 0.052 fails, and the negative side is symmetric.
            if (grade > (tiltMax + 0.001))
            {
                return false;
            }
            if (grade < (-tiltMax - 0.001))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// StaticSettings.Facility.TiltMaxとgradeを判定して傾斜可能かどうかを判定する
        /// </summary>
        /// <param name="grade"></param>
        public static bool CanTilt(double grade)
        {
            double TiltMax;
            // TiltMax is read in degrees with 2 as the fallback, and any value under 0.001
            // (including 0 or negative) also resets to 2.
            TiltMax = Settings.GetDouble("StaticSettings.Facility.TiltMax", 2);
            if (TiltMax < 0.001)
            {
                TiltMax = 2;
            }
            // Converts the degree limit into a gradient (rise over run): 2 degrees gives tan ≈
            // 0.0349, so grades up to about 0.0359 pass after the 0.001 slack.
            TiltMax = Math.Tan(Angle.ToRadian(TiltMax));
            if (double.IsNaN(grade))
            {
                return false;
            }
            if (grade > (TiltMax + 0.001))
            {
                return false;
            }
            if (grade < (-TiltMax - 0.001))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ベクトルを判定して傾斜可能ベクトルに移動できるかどうか判定する
        /// </summary>
        /// <param name="vector"></param>
        public static bool CanTilt(Point vector)
        {
            //水平移動中でＺベクトルが０
            if (vector.IsNearXY())
            {
                // A horizontal vector has no slope to tilt, so it is reported as not tiltable.
                return false;
            }

            double zVector = vector.Z;


            // The grade is Z over the horizontal length. (100,0,3) gives 0.03 and passes at the
            // 2-degree default. A purely vertical vector divides by zero, giving infinity or NaN,
            // and is rejected.
            if (!CanTilt(zVector / vector.LengthXY()))
            {

                return false;
            }

            return true;


        }

        /// <summary>
        /// ベクトルを判定して傾斜可能かどうかを判定する
        /// </summary>
        /// <param name="grade"></param>
        public static bool IsTiltVertical(Point vector)
        {
            //水平移動中でＺベクトルが０
            if (vector.IsNearXY())
            {
                // Treats horizontal vectors as vertical for this purpose and returns true, the
                // opposite of CanTilt(Point) on the same input.
                return true;
            }


            // Steeper than the tilt limit counts as vertical: (1,0,1) has grade 1 and returns
            // true, while the gently sloped (100,0,3) returns false.
            if (!CanTilt(vector.Z / vector.LengthXY()))
            {

                return true;
            }

            return false;


        }
        #endregion

        #region ----- 形状判定 -----

        /// <summary>
        /// 継手の数による形状種類判定 仮関数
        /// </summary>
        public static int GetEnoughNo(string ShapeType)
        {
            // "C" is checked before the null or empty test; this is safe because string equality
            // handles null.
            if (ShapeType == "C")
            {
                return 1;//チップ
            }
            else if (string.IsNullOrEmpty(ShapeType))
            {
                // Empty or null shapes report zero ports. The earlier non-empty guarantee is what
                // makes the Substring(0,1) calls below valid.
                return 0;
            }
            else if (ShapeType.Substring(0, 1) == "S")
            {
                // Only the first letter counts from here on, so "S(H)" and "S" both give 2, and
                // "T-90(U)" gives 3.
                return 2;//直線
            }
            else if (ShapeType.Substring(0, 1) == "L")
            {
                return 2;//曲線
            }
            else if (ShapeType.Substring(0, 1) == "T")
            {
                return 3;//三叉
            }
            else if (ShapeType.Substring(0, 1) == "V")
            {
                return 3;//平行抽出三叉
            }
            else if (ShapeType.Substring(0, 1) == "X")
            {
                return 4;//平行抽出四叉
            }
            else if (ShapeType.Substring(0, 1) == "Z")
            {
                return 4;//平行抽出四叉
            }
            else
            {
                // Any other initial, including "Y", "U", "W", "Q" and the single-space result,
                // gives 0.
                return 0;
            }
        }

        private bool IsShapeTypeMatchNo(short no)
        {
            // Reads the virtual ShapeType, so the answer follows whatever shape name the derived
            // type reports.
            bool ret = IsShapeTypeMatchNo(ShapeType, no);

            // GC.KeepAlive keeps this instance reachable until after the check finishes.
            GC.KeepAlive(this);
            return ret;
        }

        private static bool IsShapeTypeMatchNo(string ShapeType, short no)
        {
            int enoughNo;
            bool b = true;
            // A port number at or below the shape's port count matches. Example: "T-90" with no 3
            // is true and with no 4 is false.
            enoughNo = GetEnoughNo(ShapeType);
            if (no <= enoughNo)
            {
                return b;
            }
            else
            {
                // A known count of 1 to 4 rejects larger numbers, but a count of 0 (unknown or
                // empty shape) falls through and accepts any number.
                switch (enoughNo)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        return false;
                    default:
                        break;
                }
            }

            return b;
        }
        /// <summary>
        /// NoがPortの配列数に一致するかどうかを判定する
        /// </summary>
        /// <param name="no"></param>
        /// <param name="ShapeType"></param>
        /// <returns></returns>
        public bool IsMatchPortNoForShapeType(short no)
        {
            // Same check as the private instance overload, using this item's current ShapeType.
            bool ret = IsShapeTypeMatchNo(ShapeType, no);

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// NoがPortの配列数に一致するかどうかを判定する
        /// </summary>
        /// <param name="no"></param>
        /// <param name="ShapeType"></param>
        /// <returns></returns>
        public static bool IsMatchPortNoForShapeType(string shapeType, short no)
        {
            // Static form for callers that have a shape name but no Movement instance.
            return IsShapeTypeMatchNo(shapeType, no);
        }

        #endregion

        #region ----- 点座標判定 -----


        /// <summary>
        /// lineからスナップポイントを求める
        /// </summary>
        public virtual bool IsOnLine(Point point, Matrix toPaperMatrix, bool vertical)
        {
            // The base type never reports a hit; the paper-space overload must be overridden to do
            // real testing.
            return false;
        }



        /// <summary>
        /// lineからスナップポイントを求める
        /// </summary>
        public virtual bool IsOnLine(Point point, bool vertical)
        {
            return false;
        }

        /// <summary>
        /// lineからスナップポイントを求める
        /// </summary>
        public virtual bool IsOnLine(Point point)
        {
            // Forwards with vertical set to true; in the base type that still returns false unless
            // IsOnLine(Point, bool) is overridden.
            return this.IsOnLine(point, true);


        }


        /// <summary>
        /// 線上かどうか判定する
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lPoint"></param>
        /// <param name="uPoint"></param>
        /// <param name="toPaperMatrix"></param>
        /// <returns></returns>
        public static bool IsOnLine(Point point, Point lPoint, Point uPoint, Matrix toPaperMatrix, bool vertical)
        {
            double length;
            // All three points are moved into paper space first, so the XY tests below work on the
            // drawn view.
            Point newPoint = point * toPaperMatrix;
            Point upperPoint = uPoint * toPaperMatrix;
            Point lowerPoint = lPoint * toPaperMatrix;
            Point endPoint;

            // Gets the point's projected position along lower→upper in XY, and the test below uses
            // it as a fraction of the segment.
            length = Line.GetProjectInterpolaterXY(lowerPoint, upperPoint, newPoint);

            // Strict bounds exclude both end points, so a point projecting exactly onto an end is
            // not on the line.
            if ((length > 0) && (length < 1))
            {
                // With vertical set to true, the position along the segment alone is enough. For
                // example, lower (0,0), upper (10,0) and point (5,3) give 0.5 and return true even
                // though the point is 3 off the segment.
                if (vertical)
                {
                    return true;
                }
                else
                {
                    endPoint = uPoint * toPaperMatrix;
                    // Otherwise the XY distance to the line must also be near zero, so the same
                    // (5,3) point is rejected.
                    if (Calc.IsNearZero(Line.DistanceXY(lowerPoint, endPoint, newPoint)))
                    {
                        return true;
                    }

                }

            }
            return false;
        }

        /// <summary>
        /// True only for an exact "S" from GetPartsShapeName2; "S(H)" and the bends give false, and
        /// the direction written to the ref vector is discarded.
        /// </summary>
        public static bool IsGetPartsShapeNameS(Point originPoint, Point originvector, Point main1Point, Point main1vector)
        {
            string shapetype;
            Point tempVector2;
            tempVector2 = new Point();
            shapetype = "S";

            if (GetPartsShapeName2(originPoint, originvector, main1Point, main1vector, ref tempVector2) == shapetype)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #endregion

        #region ========== プロパティ ==========

        #region ----- 座標 -----
        /// <summary>
        /// 配管を構成する座標
        /// </summary>
        public virtual Point OrignPoint
        {
            get
            {

                // The base type has no origin and reports Point.Empty.
                Point resultProperty = Point.Empty;


                GC.KeepAlive(this);
                return resultProperty;


            }

        }

        /// <summary>
        /// 配管の座標回転値
        /// </summary>
        public virtual Matrix PartsRotateMatrix
        {
            get
            {
                // The base type applies no rotation, so callers get the identity matrix.
                Matrix resultProperty = Matrix.Identity;
                GC.KeepAlive(this);
                return resultProperty;
            }

        }
        /// <summary>
        /// 配管の形状名
        /// </summary>
        public virtual string ShapeType
        {
            get
            {
                // An empty name makes IsParallel false, gives GetEnoughNo 0 and lets any port
                // number match.
                return string.Empty;
            }


        }
        /// <summary>
        /// 配管線分反転フラグ
        /// </summary>
        public virtual bool ReverseFlag
        {
            get
            {
                return false;
            }


        }
        /// <summary>
        /// 配管情報
        /// </summary>
        public virtual PartsAlignmentInfo PartsAlignmentInfo
        {
            get
            {
                // A fresh PartsAlignmentInfo is created on every read; the base type keeps none.
                PartsAlignmentInfo alignmentinfo = new PartsAlignmentInfo();
                return alignmentinfo;
            }
        }
        /// <summary>
        /// 方向ベクトルと垂直な法線ベクトル
        /// </summary>
        public virtual Point Normal
        {
            get
            {
                // Normal, Vector and YVector default to Point.Empty; the Lower/Upper and XY
                // properties below are derived from them.
                Point resultProperty = Point.Empty;
                GC.KeepAlive(this);
                return resultProperty;

            }

        }
        /// <summary>
        /// 配管の方向ベクトル
        /// </summary>
        public virtual Point Vector
        {
            get
            {

                Point resultProperty = Point.Empty;
                GC.KeepAlive(this);
                return resultProperty;


            }

        }
        /// <summary>
        /// Vectorと直行するベクトル
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual Point YVector
        {
            get
            {
                Point resultProperty = Point.Empty;


                GC.KeepAlive(this);
                return resultProperty;
            }

        }
        /// <summary>
        /// 下座標の押し出しベクトル
        /// </summary>
        public virtual Point LowerNormal
        {
            get
            {

                // Reads fall back to Normal.
                return Normal;

            }
            // Assignments are ignored in the base type, so a value written here is not kept unless
            // a derived type overrides the setter.
            set
            {
            }

        }
        /// <summary>
        /// 下座標方向ベクトル
        /// </summary>
        public virtual Point LowerVector
        {
            get
            {

                // The lower end direction equals Vector.
                return Vector;
            }
            set
            {

            }

        }
        /// <summary>
        /// 上座標の押し出しベクトル
        /// </summary>
        public virtual Point UpperNormal
        {
            get
            {

                return Normal;
            }
            set
            {

            }


        }
        /// <summary>
        /// 上座標方向ベクトル
        /// </summary>
        public virtual Point UpperVector
        {
            get
            {

                // The upper end direction is Vector negated, so a derived type that overrides only
                // Vector gets opposite end directions.
                Point resultProperty = -Vector;


                GC.KeepAlive(this);
                return resultProperty;
            }
            set
            {

            }

        }
        /// <summary>
        /// 下側と上側の方向ベクトルのなす角（度）
        /// </summary>
        public virtual double InnerAngle
        {
            // With the default Lower/Upper pair (v and -v) this is the angle between opposite
            // vectors, 180 for any non-zero Vector, as for a straight pipe.
            get { return Point.Angle(LowerVector, UpperVector); }
        }
        /// <summary>
        /// インデックスで配管座標を取得する
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("PassPoint")]
        public virtual Point this[int idx]
        {
            // IndexerName exposes this indexer as "PassPoint" to other .NET languages; the base
            // type returns Point.Empty for every index.
            get
            {

                Point resultProperty = Point.Empty;
                GC.KeepAlive(this);
                return resultProperty;
            }

            // Writes are ignored in the base type.
            set
            {

            }

        }


        /// <summary>
        /// 配管XY平面上ベクトル
        /// </summary>
        public virtual Point XYVector
        {
            get
            {

                // Returns Vector as is, without projecting it onto XY.
                return Vector;
            }

        }


        #endregion

        #region ----- ライン -----
        /// <summary>
        /// 方向ベクトルから求めた線分リスト
        /// </summary>
        public virtual List<Line> GetLines()
        {
            // Returns null rather than an empty list, so callers must check for null.
            return null;
        }
        /// <summary>
        /// 方向ベクトルから求めた線
        /// </summary>
        public virtual Line GetLine()
        {
        Point pt1 = Point.Empty;
        Point pt2 = Point.Empty;
            // A degenerate line between two empty points; note that the arguments are passed as
            // pt2, pt1.
            Line resultProperty = new Line(pt2, pt1);

            GC.KeepAlive(this);
            return resultProperty;


        }
        /// <summary>
        /// 方向ベクトルから求めた線
        /// </summary>
        public virtual Line GetLineForTextPoint()
        {
        Point pt1 = Point.Empty;
        Point pt2 = Point.Empty;
            // Same degenerate line as GetLine.
            Line resultProperty = new Line(pt2, pt1);
            GC.KeepAlive(this);
            return resultProperty;

        }
        /// <summary>
        /// 上押し出しベクトルから求めた線
        /// </summary>
        public virtual Line GetUpperVectorLine()
        {

            // The four Upper/Lower line getters all delegate to GetLine, so overriding GetLine
            // alone changes all four.
            return this.GetLine();
        }
        /// <summary>
        /// 下押し出しベクトルから求めた線
        /// </summary>
        public virtual Line GetLowerVectorLine()
        {

            return this.GetLine();

        }
        /// <summary>
        /// 上座標から求めた線
        /// </summary>
        public virtual Line GetUpperLine()
        {

            return this.GetLine();
        }
        /// <summary>
        /// 下座標から求めた線
        /// </summary>
        public virtual Line GetLowerLine()
        {
            return this.GetLine();
        }
        #endregion

        #region ----- 取得 -----

        /// <summary>
        /// lineからスナップポイントを求める
        /// </summary>
        public virtual Point GetOnLinePoint(Point point, Matrix toPaperMatrix)
        {
            // The base type does no snapping and returns the input point unchanged; the same holds
            // for the two overloads below.
            Point ret = point;
            return ret;
        }

        /// <summary>
        /// ベクトルからスナップポイントを求める
        /// </summary>
        public virtual Point GetOnLinePoint(Point point, Point vector)
        {
            Point ret = point;

            return ret;
        }

        /// <summary>
        /// 配管から最もスナップポイントに近い点を返す
        /// </summary>
        public virtual Point GetOnLinePoint(Point point)
        {

            Point ret = point;

            return ret;
        }
        /// <summary>
        /// 配管の並行点を求める
        /// </summary>
        public virtual PointArray GetPassPoint()
        {
            // Returns null rather than an empty array, so callers must check for null.
            return null;
        }
        #endregion

        #region ----- 配管形状 -----


        /// <summary>
        /// 下座標上にPointがあればTrueを返す
        /// </summary>
        public virtual bool IsOnLowerPoint(Point point)
        {
            // The base type recognizes no end, edge or origin hits; each of these tests returns
            // false until overridden.
            return false;

        }
        /// <summary>
        /// 上座標上にPointがあればTrueを返す
        /// </summary>
        public virtual bool IsOnUpperPoint(Point point)
        {
            return false;

        }

        /// <summary>
        /// 配管から最もスナップポイントに近い線分の点を返す
        /// </summary>
        public virtual bool IsOnLineWithEdge(Point point)
        {
            bool ret = false;
            return ret;
        }



        /// <summary>
        /// 原点上にPointがあればTrueを返す
        /// </summary>
        public virtual bool IsOnOrignPoint(Point point)
        {
            return false;

        }
        /// <summary>
        /// 上と下座標の形状を判定して反転してるかどうかを求める
        /// </summary>
        public virtual bool IsInversion(Point upperpoint, Point lowerpoint)
        {
            // The three IsInversion overloads each return false on their own; none forwards to
            // another.
            return false;
        }
        /// <summary>
        /// 上と下座標の形状を判定して反転してるかどうかを求める
        /// </summary>
        public virtual bool IsInversion(Point checkVector)
        {
            return false;
        }
        /// <summary>
        /// 上と下座標の形状を判定して反転してるかどうかを求める
        /// </summary>
        public virtual bool IsInversion()
        {
            return false;
        }
        /// <summary>
        /// 配管が直線かどうか判定する
        /// </summary>
        public virtual bool IsStraight()
        {
            // The shape-kind predicates default to false, so a derived type answers true only for
            // the kinds it overrides.
            return false;
        }
        /// <summary>
        /// 配管がチップかどうか判定する
        /// </summary>
        public virtual bool IsChip()
        {
            return false;
        }
        /// <summary>
        /// 配管がジャンクションかどうか判定する
        /// </summary>
        public virtual bool IsJunction()
        {
            return false;
        }
        /// <summary>
        /// 配管プロキシかどうか判定する
        /// </summary>
        public virtual bool IsProxy()
        {
            return false;
        }
        /// <summary>
        /// 配管がノッチかどうか判定する
        /// </summary>
        public virtual bool IsNotch()
        {
            return false;
        }
        /// <summary>
        /// 配管がウエッジかどうか判定する
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual bool IsWedge()
        {
            return false;
        }
        /// <summary>
        /// 配管がフレキシブルかどうか判定する
        /// </summary>
        public virtual bool IsFlexible()
        {
            return false;
        }
        /// <summary>
        /// 配管がルートかどうか判定する
        /// </summary>
        public virtual bool IsRoute()
        {
            return false;
        }
        /// <summary>
        /// 配管が垂直かどうか判定する
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual bool IsVertical()
        {
            return false;
        }
        /// <summary>
        /// 配管がフレキシブル形状かどうか判定する
        /// </summary>
        public virtual bool IsShapeFlexible()
        {
            return false;
        }

        /// <summary>
        /// 配管がスポットかどうか判定する
        /// </summary>
        public virtual bool IsSpot()
        {
            return false;
        }
        #endregion

        #region ----- 可能か -----
        /// <summary>
        /// 部品変更が可能かどうかを判定する
        /// </summary>
        public virtual bool CanChangeParts()
        {
            // The Can* capability checks all default to false, which blocks the matching edit
            // operations for a type that does not override them.
            return false;
        }
        /// <summary>
        /// ターンが可能かどうかを判定する
        /// </summary>
        public virtual bool CanTurn()
        {
            return false;
        }
        /// <summary>
        /// TRIMが可能かどうかを判定する
        /// </summary>
        public virtual bool CanTrim()
        {
            return false;
        }
        /// <summary>
        /// DIVが可能かどうかを判定する
        /// </summary>
        public virtual bool CanDivide()
        {
            return false;
        }
        /// <summary>
        /// FOLLOWが可能かどうかを判定する
        /// </summary>
        public virtual bool CanFollow()
        {
            return false;
        }
        /// <summary>
        /// MOVEが可能かどうかを判定する
        /// </summary>
        public virtual bool CanMove()
        {
            return false;
        }
        /// <summary>
        /// サイズ変更が可能かどうかを判定する
        /// </summary>
        public virtual bool CanChangeSize()
        {
            return false;
        }
        /// <summary>
        /// ルート上を移動できるかどうか
        /// </summary>
        public virtual bool CanMoveOnRoute()
        {
            return false;
        }
        /// <summary>
        /// ルート上を移動できるかどうか
        /// </summary>
        public virtual bool CanMoveOnRouteM()
        {
            // Delegates to CanMoveOnRoute, so overriding that one method changes both answers.
            return CanMoveOnRoute();
        }
        /// <summary>
        /// 反転できるかどうか
        /// </summary>
        public virtual bool CanInversion()
        {
            return false;
        }
        #endregion

        #region ----- 操作メソッド -----
        /// <summary>
        /// 配管を短くする
        /// </summary>
        public virtual bool Trim(short no, Point movePoint, Point vector)
        {
            // Drops the vector and forwards to the two-argument Trim.
            return Trim(no, movePoint);
        }
        /// <summary>
        ///配管を短くする
        /// </summary>
        public virtual bool Trim(short no, Point movePoint)
        {
            // Reports success without changing anything, so callers cannot tell from the result
            // whether a trim actually happened.
            return true;
        }

        /// <summary>
        /// 指定した点を配管エッジの移動
        /// </summary>
        public virtual bool EdgeMove(short no, Point movePoint)
        {

            // Likewise reports success without moving anything in the base type.
            return true;
        }

        /// <summary>
        ///配管を移動する
        /// </summary>
        public virtual void Move(Point move)
        {

        }
        /// <summary>
        /// 配管を回転する
        /// </summary>
        public virtual void Rotate(Matrix matrix)
        {
        }
        /// <summary>
        /// 配管を拡大縮小する
        /// </summary>
        public virtual void Scale(double scale)
        {
        }
        /// <summary>
        /// 配管を反転する
        /// </summary>
        public virtual void Reverse(bool x, bool y, bool z)
        {
        }

        /// <summary>
        /// 配管を傾斜する
        /// </summary>
        public virtual void Tilt(double grade)
        {
        }
        /// <summary>
        /// 配管の高さ調整を行う
        /// </summary>
        public virtual void AdjustHeight(double height)
        {
            // The one-argument form adjusts both ends by passing true for both the lower and upper
            // flags.
            AdjustHeight(height, true, true);
        }
        /// <summary>
        /// 配管の高さ調整を行う
        /// </summary>
        public virtual void AdjustHeight(double height, bool lowerVectorFlag, bool upperVectorFlag)
        {
        }
        /// <summary>
        /// 配管を分割する
        /// </summary>
        public virtual bool Divide(short no, Point movePoint)
        {

            // Returns true in the base type even though nothing is split.
            return true;
        }
        /// <summary>
        /// ルートを反転させる
        /// </summary>
        /// <returns></returns>
        public virtual void ReverseRoute()
        {
        }

        /// <summary>
        /// 傾斜を反転させる
        /// </summary>
        public virtual void ReverseTilt()
        {
        }
        /// <summary>
        /// 配管の鉛直方向法線を入れ替える
        /// </summary>
        public virtual void SwapRectDuctNormal()
        {

        }
        /// <summary>
        /// 配管上の座標を移動する
        /// </summary>
        public virtual void SetPassPoint(int index, Point newPoint, bool connectedStart, bool connectedEnd)
        {
        }

        /// <summary>
        /// 配管上の座標を移動する
        /// </summary>
        public virtual void SetPassLine(int index, Point newPoint, bool connectedStart, bool connectedEnd)
        {
        }
        #endregion

        #region ----- Set -----

        /// <summary>
        /// 途中終点情報取得1
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(bool rev)
        {
            // Every Set overload returns false in the base type, so callers treat a false result
            // as no information set.
            return false;
        }

        /// <summary>
        /// 途中終点情報取得2
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(PartsAlignmentInfo info)
        {
            // Does not store the alignment info in the base type.
            return false;
        }        /// <summary>
        /// 途中終点情報取得3
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(string type)
        {
            // Does not store the shape type in the base type.
            return false;
        }

        /// <summary>
        /// 途中終点情報取得3.5
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point originPoint, Point originvector, Point main1Point, Point main1vector, Point branchPoint1, Point branchvector1, Point branchPoint2, Point branchvector2)
        {
            // The four-end form takes the same points and vectors as GetPartsShapeName4.
            return false;
        }       

        /// <summary>
        /// 途中終点情報取得4
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point originPoint, Point originvector, Point main1Point, Point main1vector, Point branchPoint, Point branchvector)
        {
            // The three-end form takes the same points and vectors as GetPartsShapeName3.
            return false;
        }
        /// <summary>
        /// 途中終点情報取得5
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point originPoint, Point originvector, Point branchPoint, Point branchvector, Point vector, bool nonresetConnect)
        {
            // Adds a flag that is not used in the base type.
            return false;
        }
        /// <summary>
        /// 途中終点情報取得6
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point originPoint, Point originvector, Point branchPoint, Point branchvector, Point vector)
        {
            // Returns false without using the given points.
            return false;
        }
        /// <summary>
        /// 途中終点情報取得7
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point originPoint)
        {
            // Returns false without using the given point.
            return false;
        }

        /// <summary>
        /// 途中終点情報取得9
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(PointArray points)
        {
            // Returns false without using the given points.
            return false;
        }

        /// <summary>
        /// 途中終点情報取得9
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point lowerpoint, Point upperpoint)
        {
            // Returns false without using the end points.
            return false;
        }
        /// <summary>
        /// 途中終点情報取得10
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point lowerpoint, Point upperpoint, Point v_normal)
        {
            // Returns false without using the end points or the normal.
            return false;
        }
        /// <summary>
        /// 途中終点情報取得11
        /// </summary>
        /// <returns></returns>
        public virtual bool Set(Point lowerpoint, Point upperpoint, Point v_vector, Point v_normal)
        {
            // Returns false without using the end points, vector or normal.
            return false;
        }


        #endregion
        #endregion
    }




}
