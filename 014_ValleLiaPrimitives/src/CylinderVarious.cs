/*
 * Models a solid that starts at a lower elliptic section, runs straight along that section's
 * normal, bends by Theta about the lower ellipse's negative YVector, and then runs straight again
 * to an upper ellipse that may have other radii and may be shifted sideways along YVector. Only
 * ShapeOfLower is stored as a frame; the pass, bend and upper sections are recomputed from it and
 * the scalar fields each time they are read. CreateMeshSideFace turns those five sections into a
 * ring-by-ring vertex mesh, and the draw, hidden-line, shading, 2D explode and hide-mesh paths all
 * build on it. Type chooses how each side ridge of the bend is shaped.
 */
using System;
using System.Collections.Generic;

using ValleLia;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    /// <summary>
    /// All state lives in public fields, and Copy, Read, Write, GetParameter and SetParameter each
    /// list those fields by hand, so a new field has to be added to every one of them to survive
    /// cloning, saving and parameter editing.
    /// </summary>
    [Serializable]
    public class CylinderVarious : Primitive
    {
        #region  変数

        /// <summary>
        /// Values 0 to 8 each name a pair of ridge styles: the first word is what TypeIn reports
        /// and the second is what TypeOut reports, while a single word such as Straight or Corner
        /// means that style on both sides. CreateMeshSideFace has cases only for Curve and Corner,
        /// so a Straight side keeps just the bare line between the two pass-section edge points.
        /// </summary>
        public enum TypeFlag : short
        {
            Curve = 0,
            CurveCorner = 1,
            CurveStraight = 2,
            Straight = 3,
            StraightCorner = 4,
            StraightCurve = 5,
            Corner = 6,
            CornerStraight = 7,
            CornerCurve = 8,
            // shape names that 010's entity compares with; no mesh of this part is built for them
            Line = 9,
            /// <summary>
            /// In the TypeIn and TypeOut getters and in every drawing switch these values reach the
            /// default branch and act as Curve on both sides; the TypeIn setter leaves Type
            /// unchanged while it holds one of them, whereas the TypeOut setter replaces it with a
            /// value whose first word is Curve.
            /// </summary>
            Reverse = 10,
            Bend_Bend = 11,
            Bend_Straight = 12,
            Bend_Straight_Bend = 13,
            Bend_Straight_Straight = 14,
            CornerCyllinder = 15,
            Straight_Bend = 16,
            Straight_Bend_Straight = 17,
            Straight_Straight_Straight = 18,
            StraitCurve = 19,
        }

        /// <summary>
        /// Pen index used for outlines, hatch and paint color; Read also looks it up in
        /// Application.Colors to fill CGColor when no CGColor key is stored.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;

        /// <summary>
        /// Zero turns hatching off in every draw path; any other value is an index passed with
        /// HatchPitch to Application.HatchStyles.GetHatchStyle, and a null style from that lookup
        /// skips hatching as well.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        /// <summary>
        /// Packed ARGB color used by the shading path; Read derives it from the pen color's palette
        /// entry through ToArgb when the stored key is absent.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// Holds both ridge styles at once; read it through TypeIn and TypeOut, or change one half
        /// through their setters so the other half is kept.
        /// </summary>
        public TypeFlag Type;

        /// <summary>
        /// The only stored placement: Move and Rotate touch just this ellipse, and every other
        /// section is rebuilt from its Center, Normal, Vector and YVector, so transforming it
        /// carries the whole solid along.
        /// </summary>
        public Math.Ellipse ShapeOfLower;        // 下の円又は立体下面の楕円
        public Double XRadiusOfUpper;       // 上部立体上面X軸方向半径
        public Double YRadiusOfUpper;       // 上部立体上面Y軸方向半径 
        public Double OffsetOfYVector;      // 上部立体上面Y軸方向のオフセット
        /// <summary>
        /// Degrees, as handed to Matrix.RotationV and Angle.ToRadian; its sign also decides which
        /// side ridge takes the TypeIn style in CreateMeshSideFace.
        /// </summary>
        public Double Theta;                // θの大きさ
        public Double DeflectionOfLower;    // 下部立体偏位寸法
        public Double DeflectionOfUpper;    // 上部立体偏位寸法
        /// <summary>
        /// CylinderOfLower returns null unless this is positive, and a value of 0 makes the lower
        /// straight faces disappear from the side mesh.
        /// </summary>
        public Double StraightOfLower;      // 下部立体の直部寸法
        public Double StraightOfUpper;      // 上部立体の直部寸法
        /// <summary>
        /// Besides hiding a cap, these flags clear that cap's outline edge flags in the side mesh,
        /// leave its cap fan unflagged in CreateMesh, and make AddDrawItemTo draw the cap ellipse
        /// into the hidden-line item; Read and Write store both in one byte.
        /// </summary>
        public Boolean HideShapeOfLower;    // 下部立体下面表示/非表示属性
        public Boolean HideShapeOfUpper;    // 上部立体上面表示/非表示属性

        #endregion

        #region Shape properties

        /// <summary>
        /// End of the lower straight run: the lower ellipse with its center moved StraightOfLower
        /// along its own normal, so Center (0,0,0), Normal (0,0,1) and StraightOfLower 100 give
        /// Center (0,0,100) with the same radii and axes.
        /// </summary>
        public Math.Ellipse ShapeOfPassLower
        {
            get
            {
                // ShapeOfLower通過面楕円
                Math.Ellipse shape = ShapeOfLower;
                shape.Center += ShapeOfLower.Normal * StraightOfLower;
                return shape;
            }
        }

        /// <summary>
        /// Section at the bend, built in three steps: find a point on the edge-0 side, aim the
        /// ellipse's x axis at that point with XRadius reaching it, then set YRadius and a sideways
        /// shift by the share of the total deflection that lies below the bend.
        /// </summary>
        public Math.Ellipse ShapeOfBend
        {
            get
            {
                Math.Line line = new Math.Line();

                // With no bend the two edge rays are parallel and have no crossing, so the point
                // used instead lies DeflectionOfLower behind the lower center along its normal.
                if (Calc.IsNearValue(0, Theta))
                {
                    // 直線上に楕円ががっ付いている
                    Math.Point pt = ShapeOfLower.Normal * DeflectionOfLower;
                    Math.Point s = ShapeOfLower.Center - pt;
                    line.S = s;
                }
                else
                {
                    Math.Point s, e;

                    // Second ray: from the upper ellipse's edge 0, one unit along the upper
                    // normal; together with the ray from the lower edge 0 it is handed to
                    // GetCrossPoint, and only the resulting line.S is used below.
                    e = ShapeOfUpper.get_Edge(0) + ShapeOfUpper.Normal;
                    s = ShapeOfUpper.get_Edge(0);
                    
                    Math.Point p1 = ShapeOfLower.get_Edge(0);
                    Math.Point p2 = p1 + ShapeOfLower.Normal;   // ShapeOfLower.Normal にシフトした点

                    Math.Line.GetCrossPoint(p1, p2, s, e, ref line);
                }

                // Turns a vector 90 degrees about -YVector; applied after the x axis is set, it
                // gives the bend ellipse's normal from that axis.
                Matrix mat = Matrix.RotationV(- ShapeOfLower.YVector, 90);
                // If both deflections are zero, the two ratios below divide 0 by 0 and yield NaN
                // in double arithmetic, which then spreads into YRadius and the center.
                double totalDeflection = DeflectionOfUpper + DeflectionOfLower;
                double diffRadius = YRadiusOfUpper - ShapeOfLower.YRadius;

                // 偏心楕円を作成
                Math.Ellipse e0 = ShapeOfLower;
                // The bend center sits StraightOfLower plus DeflectionOfLower along the lower
                // normal, the same point at which ShapeOfUpper switches over to the rotated
                // normal.
                Math.Point s0 = ShapeOfLower.Normal * (StraightOfLower + DeflectionOfLower);
                e0.Center += s0;
                // XRadius is the distance to the chosen point, so the ellipse reaches it along its
                // x axis; with Theta near 0, StraightOfLower 100 and DeflectionOfLower 50 the
                // point is 50 behind the lower center and the bend center 150 ahead, giving 200.
                e0.XRadius = line.S.Distance(e0.Center);
                // Linear blend weighted by deflection: lower YRadius 100, YRadiusOfUpper 160,
                // DeflectionOfLower 30 and DeflectionOfUpper 60 give 100 + 30 / 90 * 60 = 120.
                e0.YRadius = (DeflectionOfLower / totalDeflection) * diffRadius + e0.YRadius;

                // 楕円を回転
                Math.Point v = line.S - e0.Center;
                Math.Point v1 = v.UnitVector();
                e0.Vector = v1;

                Math.Point n = e0.Vector * mat;
                e0.Normal = n;

                // The Y offset is shared out the same way: with those deflections and
                // OffsetOfYVector 90 the center moves 30 / 90 * 90 = 30 along the lower YVector.
                Math.Point e1 = ShapeOfLower.YVector * (DeflectionOfLower / totalDeflection * OffsetOfYVector);
                e0.Center += e1;

                return e0;
            }
        }

        /// <summary>
        /// Start of the upper straight run: ShapeOfUpper pulled back StraightOfUpper along its own
        /// normal, so when StraightOfUpper is 0 it equals ShapeOfUpper and CreateMeshSideFace skips
        /// the upper straight faces.
        /// </summary>
        public Math.Ellipse ShapeOfPassUpper
        {
            get
            {
                // ShapeOfUpper通過面楕円
                Math.Ellipse shape = ShapeOfUpper;
                shape.Center -= ShapeOfUpper.Normal * StraightOfUpper;
                return shape;
            }
        }

        /// <summary>
        /// Built by turning the lower normal and x vector by Theta about -YVector, then walking the
        /// center StraightOfLower + DeflectionOfLower along the old normal, StraightOfUpper +
        /// DeflectionOfUpper along the turned one and OffsetOfYVector along YVector; with 100 + 50,
        /// 80 + 30 and 20 the center moves 150, then 110, then 20 sideways. The radii are then
        /// replaced by the upper ones.
        /// </summary>
        public Math.Ellipse ShapeOfUpper
        {
            get
            {
                Matrix mat = Matrix.RotationV(-ShapeOfLower.YVector, Theta);

                Math.Ellipse result = ShapeOfLower;
                // Normal and Vector are both turned about the same -YVector axis, so they stay
                // perpendicular to each other and to that axis, and the bend lies in the plane
                // that axis defines.
                result.Normal *= mat;
                result.Vector *= mat;

                Math.Point pt1 = ShapeOfLower.Normal * (StraightOfLower + DeflectionOfLower);
                result.Center += pt1;

                Math.Point pt2 = result.Normal * (StraightOfUpper + DeflectionOfUpper);
                result.Center += pt2;

                Math.Point pt3 = ShapeOfLower.YVector * OffsetOfYVector;
                result.Center += pt3;

                result.XRadius = XRadiusOfUpper;
                result.YRadius = YRadiusOfUpper;

                return result;
            }
        }

        /// <summary>
        /// A circle in the bend plane with normal -YVector, centered at the bend point shifted by
        /// half the Y offset, with radius DeflectionOfUpper and its x vector aimed at the
        /// pass-upper center.
        /// </summary>
        public Math.Circle ShapeOfTheta
        {
            get
            {
                Math.Circle result = new Math.Circle();

                result.Center = ShapeOfLower.Center;
                result.Center += ShapeOfLower.Normal * StraightOfLower;
                result.Center += ShapeOfLower.Normal * DeflectionOfLower;
                // Half the offset, giving the same point that AddSearchPoints registers when
                // |Theta| is at most 90.
                result.Center += ShapeOfLower.YVector * (OffsetOfYVector * 0.5);
                result.Radius = DeflectionOfUpper;
                result.Normal = ShapeOfLower.YVector * -1;  // 符号を反転させる

                Math.Point vector = ShapeOfPassUpper.Center - result.Center;
                result.Vector = vector.UnitVector();

                return result;
            }
        }

        /// <summary>
        /// Returns null when StraightOfUpper is zero or negative, so callers must test for null;
        /// otherwise the cylinder's lower section is the pass-upper section and its depth is
        /// StraightOfUpper.
        /// </summary>
        public EllipticCylinder CylinderOfUpper
        {
            get
            {
                EllipticCylinder cylinder = null;
                if (0 < StraightOfUpper)
                {
                    cylinder = new EllipticCylinder();
                    Math.Ellipse ellipse = ShapeOfPassUpper;
                    cylinder.ShapeOfLower = ellipse;
                    cylinder.Depth = StraightOfUpper;
                }
                return cylinder;
            }
        }

        /// <summary>
        /// Returns null when StraightOfLower is zero or negative; otherwise the cylinder starts at
        /// the stored lower ellipse with depth StraightOfLower.
        /// </summary>
        public EllipticCylinder CylinderOfLower
        {
            get
            {
                EllipticCylinder cylinder = null;
                if (0 < StraightOfLower)
                {
                    cylinder = new EllipticCylinder();
                    cylinder.ShapeOfLower = ShapeOfLower;
                    cylinder.Depth = StraightOfLower;
                }
                return cylinder;
            }
        }

        /// <summary>
        /// The getter reads the first word of Type's name; the setter swaps that first word and
        /// keeps TypeOut, so Type StraightCorner with TypeIn set to Curve becomes CurveCorner.
        /// </summary>
        public TypeFlag TypeIn
        {
            get
            {
                switch (Type)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.CurveCorner:
                    case TypeFlag.CurveStraight:
                        return TypeFlag.Curve;

                    case TypeFlag.Straight:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.StraightCurve:
                        return TypeFlag.Straight;

                    case TypeFlag.Corner:
                    case TypeFlag.CornerStraight:
                    case TypeFlag.CornerCurve:
                        return TypeFlag.Corner;
                }
                return TypeFlag.Curve;
            }

            set
            { 
                // Only Curve, Straight and Corner are handled as values; any other value leaves
                // Type as it is.
                switch (value)
                {
                    case TypeFlag.Curve:
                        // The inner switch groups the current Type by its TypeOut half (Curve,
                        // Corner or Straight) and keeps that half while the outer case supplies
                        // the new first word.
                        switch (Type)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.StraightCurve:
                            case TypeFlag.CornerCurve:
                                Type = TypeFlag.Curve;
                                break;
                            case TypeFlag.CurveCorner:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.Corner:
                                Type = TypeFlag.CurveCorner;
                                break;
                            case TypeFlag.CurveStraight:
                            case TypeFlag.Straight:
                            case TypeFlag.CornerStraight:
                                Type = TypeFlag.CurveStraight;
                                break;
                        }
                        break;
                    case TypeFlag.Straight:
                        switch (Type)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.StraightCurve:
                            case TypeFlag.CornerCurve:
                                Type = TypeFlag.StraightCurve;
                                break;
                            case TypeFlag.CurveCorner:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.Corner:
                                Type = TypeFlag.StraightCorner;
                                break;
                            case TypeFlag.CurveStraight:
                            case TypeFlag.Straight:
                            case TypeFlag.CornerStraight:
                                Type = TypeFlag.Straight;
                                break;
                        }
                        break;
                    case TypeFlag.Corner:
                        switch (Type)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.StraightCurve:
                            case TypeFlag.CornerCurve:
                                Type = TypeFlag.CornerCurve;
                                break;
                            case TypeFlag.CurveCorner:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.Corner:
                                Type = TypeFlag.Corner;
                                break;
                            case TypeFlag.CurveStraight:
                            case TypeFlag.Straight:
                            case TypeFlag.CornerStraight:
                                Type = TypeFlag.CornerStraight;
                                break;
                        }
                        break;
                }

            
            }
        }

        /// <summary>
        /// The getter reads the second word of Type's name, or the single word when there is only
        /// one, so CurveCorner gives Corner and Straight gives Straight.
        /// </summary>
        public TypeFlag TypeOut
        {
            get
            {
                switch (Type)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.StraightCurve:
                    case TypeFlag.CornerCurve:
                        return TypeFlag.Curve;

                    case TypeFlag.CurveCorner:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.Corner:
                        return TypeFlag.Corner;

                    case TypeFlag.CurveStraight:
                    case TypeFlag.Straight:
                    case TypeFlag.CornerStraight:
                        return TypeFlag.Straight;
                }
                return TypeFlag.Curve;
            }

            set
            {
                // TypeIn is recomputed inline here with the same mapping as the TypeIn getter,
                // including the Curve default for values above 8.
                TypeFlag typeIn;
                switch (Type)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.CurveCorner:
                    case TypeFlag.CurveStraight:
                        typeIn = TypeFlag.Curve;
                        break;

                    case TypeFlag.Straight:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.StraightCurve:
                        typeIn = TypeFlag.Straight;
                        break;

                    case TypeFlag.Corner:
                    case TypeFlag.CornerStraight:
                    case TypeFlag.CornerCurve:
                        typeIn = TypeFlag.Corner;
                        break;

                    default:
                        typeIn = TypeFlag.Curve;
                        break;
                }
                // Joins the kept TypeIn with the new TypeOut, so TypeIn Corner with value Straight
                // gives CornerStraight; a value other than the three styles changes nothing.
                switch (typeIn)
                {
                    case TypeFlag.Curve:
                        switch(value)
                        {
                            case TypeFlag.Curve:
                                Type = TypeFlag.Curve;
                                break;
                            case TypeFlag.Straight:
                                Type = TypeFlag.CurveStraight;
                                break;
                            case TypeFlag.Corner:
                                Type = TypeFlag.CurveCorner;
                                break;
                        }
                        break;
                    case TypeFlag.Straight:
                        switch (value)
                        {
                            case TypeFlag.Curve:
                                Type = TypeFlag.StraightCurve;
                                break;
                            case TypeFlag.Straight:
                                Type = TypeFlag.Straight;
                                break;
                            case TypeFlag.Corner:
                                Type = TypeFlag.StraightCorner;
                                break;
                        }
                        break;
                    case TypeFlag.Corner:
                        switch (value)
                        {
                            case TypeFlag.Curve:
                                Type = TypeFlag.CornerCurve;
                                break;
                            case TypeFlag.Straight:
                                Type = TypeFlag.CornerStraight;
                                break;
                            case TypeFlag.Corner:
                                Type = TypeFlag.Corner;
                                break;
                        }
                        break;
                }
            }
        
        }

        /// <summary>
        /// Fixed at false, so callers treat this part as a solid with depth.
        /// </summary>
        public override bool Is2D
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Read Write

        /// <summary>
        /// Reads with the same key suffixes Write uses, so both must change together; note that
        /// Get/SetParameter use StartXRadius and StartYRadius for the lower radii instead of the
        /// XRadius and YRadius keys used here.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);

            byte hideShape = 0;
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            // Only this read's result is checked, because a missing CGColor has a fallback derived
            // from the pen color.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
            {
                // CGColorがない場合はペンカラーから設定する
                int penIndex = PenColor;
                // The palette is consulted only for a valid index; any other index leaves CGColor
                // at 0, which as a packed ARGB value is black with zero alpha.
                if (Application.Colors.IsEnableIndex(penIndex))
                {
                    CGColor = (uint)Application.Colors[(PenColor)].Color.ToArgb();
 
                }
                else
                {
                    CGColor = 0;
                }
            }
            
            // hideShape starts at 0, so if this read leaves it untouched both caps end up shown.
            reader.ReadByte(key + "HideShapeBits", ref hideShape);

            // These five keys fill the parts of the lower ellipse in place, through ref to its
            // fields.
            reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref ShapeOfLower.Center);
            reader.ReadDouble(key + "XRadius", ref ShapeOfLower.XRadius);
            reader.ReadDouble(key + "YRadius", ref ShapeOfLower.YRadius);
            reader.ReadEnum(key + "Type", ref Type);
            reader.ReadDouble(key + "XRadiusOfUpper", ref XRadiusOfUpper);
            reader.ReadDouble(key + "YRadiusOfUpper", ref YRadiusOfUpper);
            reader.ReadDouble(key + "OffsetOfYVector", ref OffsetOfYVector);
            reader.ReadDouble(key + "Theta", ref Theta);
            reader.ReadDouble(key + "DeflectionOfLower", ref DeflectionOfLower);
            reader.ReadDouble(key + "DeflectionOfUpper", ref DeflectionOfUpper);
            reader.ReadDouble(key + "StraightOfLower", ref StraightOfLower);
            reader.ReadDouble(key + "StraightOfUpper", ref StraightOfUpper);

            // Bit 0 is the lower cap and bit 1 the upper cap, matching Write; a stored 3 hides
            // both caps and a stored 2 hides only the upper one.
            HideShapeOfLower = (hideShape & 0x01) != 0;
            HideShapeOfUpper = ((hideShape & 0x02) >> 1) != 0;
        }

        /// <summary>
        /// Mirrors Read key for key; CGColor is written unconditionally here, so Read's pen-color
        /// fallback applies only to data that lacks that key.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            // Packs the two cap flags into one byte: lower alone gives 1, upper alone 2, both 3.
            byte hideShape = 0;
            if (HideShapeOfLower)
            {
                hideShape |= 1;
            }
            if (HideShapeOfUpper)
            {
                hideShape |= 2;
            }


            short penColor = PenColor;
            writer.WriteInt16(key + "PenColor", penColor);
            short penWidth = PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            short penPattern = PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);
            short hatchStyle = HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            float hatchPitch = HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            short hatchWidth = HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);

            uint cgColor = CGColor;
            writer.WriteUInt32(key + "CGColor", cgColor);

            
            writer.WriteByte(key + "HideShapeBits", hideShape);
            writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", ShapeOfLower.Center);

            double xRadius = ShapeOfLower.XRadius;
            writer.WriteDouble(key + "XRadius", xRadius);
            double yRadius = ShapeOfLower.YRadius;
            writer.WriteDouble(key + "YRadius", yRadius);
            TypeFlag typeFlag = Type;
            writer.WriteEnum(key + "Type", typeFlag);
            double xRadiusOfUpper = XRadiusOfUpper;
            writer.WriteDouble(key + "XRadiusOfUpper", xRadiusOfUpper);
            double yRadiusOfUpper = YRadiusOfUpper;
            writer.WriteDouble(key + "YRadiusOfUpper", yRadiusOfUpper);
            double offsetOfYVector = OffsetOfYVector;
            writer.WriteDouble(key + "OffsetOfYVector", offsetOfYVector);
            double theta = Theta;
            writer.WriteDouble(key + "Theta", theta);
            double deflectionOfLower = DeflectionOfLower;
            writer.WriteDouble(key + "DeflectionOfLower", deflectionOfLower);
            double deflectionOfUpper = DeflectionOfUpper;
            writer.WriteDouble(key + "DeflectionOfUpper", deflectionOfUpper);
            double straightOfLower = StraightOfLower;
            writer.WriteDouble(key + "StraightOfLower", straightOfLower);
            double straightOfUpper = StraightOfUpper;
            writer.WriteDouble(key + "StraightOfUpper", straightOfUpper);
        }

        #endregion

        #region AddDrawItems/AddSearchPoints/AddCrossPoints

        /// <summary>
        /// Works on a clone moved into the drawing surface's frame so this object is left
        /// unchanged; the side mesh is built at most once and shared by the outline, hatch and
        /// paint steps through the sideFaceMesh local.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // A zero scale would collapse every section to a point, so nothing is drawn; a null
            // surface skips both this test and the transform and draws in model coordinates.
            if (drawingSurface != null && drawingSurface.TransformScale == 0)
            {
                return;
            }
            // The clone takes Rotate and Scale and the five sections below are read from it, while
            // flags, Type and Theta are read from this object, which the clone matches.
            CylinderVarious cylinder = Clone() as CylinderVarious;

            if (drawingSurface != null)
            {
                Matrix mat = drawingSurface.TransformMatrix;
                // Rotate turns only ShapeOfLower, and Scale multiplies it together with every
                // length field, so all derived sections follow both steps.
                cylinder.Rotate(mat);
                cylinder.Scale(drawingSurface.TransformScale);
            }

            Math.Ellipse ellipseOfLower = cylinder.ShapeOfLower;
            Math.Ellipse ellipseOfPassLower = cylinder.ShapeOfPassLower;
            Math.Ellipse shapeOfBend = cylinder.ShapeOfBend;
            Math.Ellipse ellipseOfPassUpper = cylinder.ShapeOfPassUpper;
            Math.Ellipse ellipseOfUpper = cylinder.ShapeOfUpper;

            //メッシュ属性と構成面の作成
            Math.Mesh sideFaceMesh = null;

            GdiItem itemShow = null;
            // Shown lines are skipped once the entity's hidden-line pass has finished, unless
            // hidden-line removal is off for this part or the part is drawn as hidden anyway.
            if (!NoneShowPart)
            {
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    itemShow = new GdiItem();
                    itemShow.Hide = HideShowPart;
                    itemShow.PenColor = PenColor;
                    itemShow.PenWidth = PenWidth;
                    itemShow.PenPattern = PenPattern;
                }
            }
            GdiItem itemHide = null;
            // The hidden item always has Hide set; AddDrawItemTo fills it with the mesh's cross
            // lines and the ellipse of any cap whose HideShape flag is set.
            if (!NoneHidePart)
            {
                itemHide = new GdiItem();
                itemHide.Hide = true;
                itemHide.PenColor = PenColor;
                itemHide.PenWidth = PenWidth;
                itemHide.PenPattern = PenPattern;

            }
            if (itemShow != null || itemHide != null)
            {
                // typeTop takes the same value as the TypeOut getter and typeBottom the same as
                // the TypeIn getter; AddDrawItemTo receives them as typeIn = typeBottom and
                // typeOut = typeTop.
                TypeFlag typeTop;
                switch (Type)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.StraightCurve:
                    case TypeFlag.CornerCurve:
                        typeTop = TypeFlag.Curve;
                        break;
                    case TypeFlag.CurveCorner:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.Corner:
                        typeTop = TypeFlag.Corner;
                        break;
                    case TypeFlag.CurveStraight:
                    case TypeFlag.Straight:
                    case TypeFlag.CornerStraight:
                        typeTop = TypeFlag.Straight;
                        break;
                    default:
                        typeTop = TypeFlag.Curve;
                        break;
                }
                TypeFlag typeBottom;
                switch (Type)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.CurveCorner:
                    case TypeFlag.CurveStraight:
                        typeBottom = TypeFlag.Curve;
                        break;
                    case TypeFlag.Straight:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.StraightCurve:
                        typeBottom = TypeFlag.Straight;
                        break;
                    case TypeFlag.Corner:
                    case TypeFlag.CornerStraight:
                    case TypeFlag.CornerCurve:
                        typeBottom = TypeFlag.Corner;
                        break;
                    default:
                        typeBottom = TypeFlag.Curve;
                        break;
                }



                // Fills both items from one side-mesh build and hands that mesh back through ref,
                // so the hatch and paint steps below can reuse it.
                AddDrawItemTo(itemShow, itemHide, typeBottom, typeTop, Theta, ellipseOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, ref sideFaceMesh);
                if (itemShow != null)
                {
                    drawEntity.AddGdiItem(itemShow);
                }
                if (itemHide != null)
                {
                    drawEntity.AddGdiItem(itemHide);
                }
            }


            if (!NoneShowPart)
            {
                // Hatching needs the same visibility condition as the shown outline, a nonzero
                // HatchStyle and a style that the lookup actually finds.
                if (HatchStyle != 0)
                {
                    if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                    {
                        float hatchPitch = HatchPitch;
                        short hatchStyleIndex = HatchStyle;
                        HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleIndex, hatchPitch);
                        if (hatchStyle != null)
                        {
                            GdiItem hatchItem = new GdiItem();
                            hatchItem.Hide = HideShowPart;
                            hatchItem.PenColor = PenColor;
                            // Hatch lines use their own width, derived from the style and
                            // HatchWidth, and a fixed pen pattern of 1 rather than the part's
                            // pattern.
                            hatchItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                            hatchItem.PenPattern = 1;
                            if (!HideShapeOfLower)
                            {
                                // The lower cap's outward side is opposite its Normal, so it is
                                // hatched only when Normal.Z is at most -0.001, facing +Z; the
                                // small margin leaves out caps seen edge-on. The upper cap uses
                                // the mirrored test on its own Normal.
                                if (ellipseOfLower.Normal.Z <= -0.001)
                                {
                                    hatchItem.AddHatch(ellipseOfLower, hatchStyle);
                                }
                            }
                            if (!HideShapeOfUpper)
                            {
                                if (ellipseOfUpper.Normal.Z >= 0.001)
                                {
                                    hatchItem.AddHatch(ellipseOfUpper, hatchStyle);
                                }
                            }
                            // Reached when neither outline item was made, so AddDrawItemTo did not
                            // build the mesh; the type pair is derived here in the same way as
                            // above.
                            if (sideFaceMesh == null)
                            {
                                TypeFlag typeTop;
                                switch (Type)
                                {
                                    case TypeFlag.Curve:
                                    case TypeFlag.StraightCurve:
                                    case TypeFlag.CornerCurve:
                                        typeTop = TypeFlag.Curve;
                                        break;
                                    case TypeFlag.CurveCorner:
                                    case TypeFlag.StraightCorner:
                                    case TypeFlag.Corner:
                                        typeTop = TypeFlag.Corner;
                                        break;
                                    case TypeFlag.CurveStraight:
                                    case TypeFlag.Straight:
                                    case TypeFlag.CornerStraight:
                                        typeTop = TypeFlag.Straight;
                                        break;
                                    default:
                                        typeTop = TypeFlag.Curve;
                                        break;
                                }
                                TypeFlag typeBottom;
                                switch (Type)
                                {
                                    case TypeFlag.Curve:
                                    case TypeFlag.CurveCorner:
                                    case TypeFlag.CurveStraight:
                                        typeBottom = TypeFlag.Curve;
                                        break;
                                    case TypeFlag.Straight:
                                    case TypeFlag.StraightCorner:
                                    case TypeFlag.StraightCurve:
                                        typeBottom = TypeFlag.Straight;
                                        break;
                                    case TypeFlag.Corner:
                                    case TypeFlag.CornerStraight:
                                    case TypeFlag.CornerCurve:
                                        typeBottom = TypeFlag.Corner;
                                        break;
                                    default:
                                        typeBottom = TypeFlag.Curve;
                                        break;
                                }

                                double theta = Theta;
                                bool hideUpper = HideShapeOfUpper;
                                bool hideLower = HideShapeOfLower;
                                sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, typeBottom, typeTop, theta, ellipseOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, hideLower, hideUpper);
                            }
                            // The side surface is hatched too, so the hatch item carries the side
                            // mesh's hatch even when both caps are skipped.
                            hatchItem.AddHatch(sideFaceMesh, hatchStyle);
                            drawEntity.AddGdiItem(hatchItem);
                        }
                    }
                }
            }

            // Paint uses PenColor as its fill color and is skipped entirely when the entity
            // disables paint.
            if (ShowPaint && !drawEntity.NonePaint)
            {
                FillItem item = new FillItem();
                item.PenColor = PenColor;
                item.Alpha = AlphaPaint;
                item.Always = AlwaysPaint;
                if (!HideShapeOfLower)
                {
                    if (ellipseOfLower.Normal.Z <= -0.001)
                    {
                        item.AddEllipse(ellipseOfLower);
                    }
                }
                if (!HideShapeOfUpper)
                {
                    if (ellipseOfUpper.Normal.Z >= 0.001)
                    {
                        item.AddEllipse(ellipseOfUpper);
                    }
                }
                if (sideFaceMesh == null)
                {
                    TypeFlag typeTop;
                    switch (Type)
                    {
                        case TypeFlag.Curve:
                        case TypeFlag.StraightCurve:
                        case TypeFlag.CornerCurve:
                            typeTop = TypeFlag.Curve;
                            break;
                        case TypeFlag.CurveCorner:
                        case TypeFlag.StraightCorner:
                        case TypeFlag.Corner:
                            typeTop = TypeFlag.Corner;
                            break;
                        case TypeFlag.CurveStraight:
                        case TypeFlag.Straight:
                        case TypeFlag.CornerStraight:
                            typeTop = TypeFlag.Straight;
                            break;
                        default:
                            typeTop = TypeFlag.Curve;
                            break;
                    }
                    TypeFlag typeBottom;
                    switch (Type)
                    {
                        case TypeFlag.Curve:
                        case TypeFlag.CurveCorner:
                        case TypeFlag.CurveStraight:
                            typeBottom = TypeFlag.Curve;
                            break;
                        case TypeFlag.Straight:
                        case TypeFlag.StraightCorner:
                        case TypeFlag.StraightCurve:
                            typeBottom = TypeFlag.Straight;
                            break;
                        case TypeFlag.Corner:
                        case TypeFlag.CornerStraight:
                        case TypeFlag.CornerCurve:
                            typeBottom = TypeFlag.Corner;
                            break;
                        default:
                            typeBottom = TypeFlag.Curve;
                            break;
                    }

                    bool hideUpper = HideShapeOfUpper;
                    bool hideLower = HideShapeOfLower;
                    double theta = Theta;

                    sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, typeBottom, typeTop, theta, ellipseOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, hideLower, hideUpper);
                }
                // Side faces are packed in batches: once an item's Count passes 2000 it is handed
                // over and a new FillItem with the same color, alpha and always flag is started;
                // if Count grows by one per face, 4500 faces and no caps split into 2001, 2001 and
                // 498.
                foreach (Math.Mesh.Face mesh in sideFaceMesh.Faces)
                {
                    if (item.Count > 2000)
                    {
                        drawEntity.AddFillItem(item);
                        item = new FillItem();
                        item.PenColor = PenColor;
                        item.Alpha = AlphaPaint;
                        item.Always = AlwaysPaint;
                    }
                    item.AddMeshFace(mesh);
                }
                // The last batch is added even if nothing went into it after the final split.
                drawEntity.AddFillItem(item);
            }
        }

        /// <summary>
        /// Builds one HiddenEntityItem holding the part's outline and hatch lines when it is shown,
        /// plus a hide mesh that the same item lists under several roles chosen by the HL_ flags.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            CylinderVarious cylinder = Clone() as CylinderVarious;
            if (drawingSurface != null)
            {
                Matrix mat = drawingSurface.TransformMatrix;
                cylinder.Rotate(mat);

                cylinder.Scale(drawingSurface.TransformScale);
            }

            Math.Ellipse ellipseOfLower = cylinder.ShapeOfLower;
            Math.Ellipse ellipseOfPassLower = cylinder.ShapeOfPassLower;
            Math.Ellipse shapeOfBend = cylinder.ShapeOfBend;
            Math.Ellipse ellipseOfPassUpper = cylinder.ShapeOfPassUpper;
            Math.Ellipse ellipseOfUpper = cylinder.ShapeOfUpper;


            HiddenEntityItem item = new HiddenEntityItem();
            item.HiddenLineInEntity = !HL_NotHiddenInEntity;
            item.HiddenLineInItem = true;
            item.Insulation = InsulationMesh;
            item.CrossLinePenColor = PenColor;
            item.CrossLinePenWidth = PenWidth;
            item.CrossLinePenPattern = PenPattern;



            Math.Mesh sideFaceMesh = null;
            // Outlines go in only when the part is shown and not hidden, hidden-line removal
            // applies to it, and the entity's hidden-line pass has not finished yet.
            if (!NoneShowPart && !HideShowPart)
            {
                if (!HL_NoneHiddenLine)
                {
                    if (!hiddenEntity.FinishedHiddenLine)
                    {
                        HiddenLine line = new HiddenLine();
                        line.PenColor = PenColor;
                        line.PenWidth = PenWidth;
                        line.PenPattern = PenPattern;

                        // Here typeBottom takes the TypeOut value and typeTop the TypeIn value;
                        // since AddDrawItemTo receives typeTop first, the mesh still gets the
                        // TypeIn value as typeIn, as in the draw path.
                        TypeFlag typeBottom;
                        switch (Type)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.StraightCurve:
                            case TypeFlag.CornerCurve:
                                typeBottom = TypeFlag.Curve;
                                break;
                            case TypeFlag.CurveCorner:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.Corner:
                                typeBottom = TypeFlag.Corner;
                                break;
                            case TypeFlag.CurveStraight:
                            case TypeFlag.Straight:
                            case TypeFlag.CornerStraight:
                                typeBottom = TypeFlag.Straight;
                                break;
                            default:
                                typeBottom = TypeFlag.Curve;
                                break;
                        }
                        TypeFlag typeTop;
                        switch (Type)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.CurveCorner:
                            case TypeFlag.CurveStraight:
                                typeTop = TypeFlag.Curve;
                                break;
                            case TypeFlag.Straight:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.StraightCurve:
                                typeTop = TypeFlag.Straight;
                                break;
                            case TypeFlag.Corner:
                            case TypeFlag.CornerStraight:
                            case TypeFlag.CornerCurve:
                                typeTop = TypeFlag.Corner;
                                break;
                            default:
                                typeTop = TypeFlag.Curve;
                                break;
                        }



                        // No hide item is passed, so only shown lines are collected into this
                        // HiddenLine; the side mesh built here is kept for the hatch step below.
                        AddDrawItemTo(line, null, typeTop, typeBottom, Theta, ellipseOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, ref sideFaceMesh);
                        item.HiddenLines.Add(line);



                    }
                }
            }
            // The hatch lines follow the same conditions folded into one test, plus a nonzero
            // HatchStyle; the side mesh is reused if the outline step built it.
            if (!NoneShowPart && !HideShowPart && HatchStyle != 0 && !HL_NoneHiddenLine)
            {
                if (!hiddenEntity.FinishedHiddenLine)
                {
                    float hatchPitch = HatchPitch;
                    short hatchStyleIndex = HatchStyle;
                    HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleIndex, hatchPitch);
                    if (hatchStyle != null)
                    {
                        HiddenLine line = new HiddenLine();
                        line.PenColor = PenColor;
                        line.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                        line.PenPattern = 1;
                        if (!HideShapeOfLower)
                        {
                            if (ellipseOfLower.Normal.Z <= -0.001)
                            {
                                line.AddHatch(ellipseOfLower, hatchStyle);
                            }
                        }
                        if (!HideShapeOfUpper)
                        {
                            if (ellipseOfUpper.Normal.Z >= 0.001)
                            {
                                line.AddHatch(ellipseOfUpper, hatchStyle);
                            }
                        }
                        if (sideFaceMesh == null)
                        {
                            TypeFlag typeTop;
                            switch (Type)
                            {
                                case TypeFlag.Curve:
                                case TypeFlag.StraightCurve:
                                case TypeFlag.CornerCurve:
                                    typeTop = TypeFlag.Curve;
                                    break;
                                case TypeFlag.CurveCorner:
                                case TypeFlag.StraightCorner:
                                case TypeFlag.Corner:
                                    typeTop = TypeFlag.Corner;
                                    break;
                                case TypeFlag.CurveStraight:
                                case TypeFlag.Straight:
                                case TypeFlag.CornerStraight:
                                    typeTop = TypeFlag.Straight;
                                    break;
                                default:
                                    typeTop = TypeFlag.Curve;
                                    break;
                            }
                            TypeFlag typeBottom;
                            switch (Type)
                            {
                                case TypeFlag.Curve:
                                case TypeFlag.CurveCorner:
                                case TypeFlag.CurveStraight:
                                    typeBottom = TypeFlag.Curve;
                                    break;
                                case TypeFlag.Straight:
                                case TypeFlag.StraightCorner:
                                case TypeFlag.StraightCurve:
                                    typeBottom = TypeFlag.Straight;
                                    break;
                                case TypeFlag.Corner:
                                case TypeFlag.CornerStraight:
                                case TypeFlag.CornerCurve:
                                    typeBottom = TypeFlag.Corner;
                                    break;
                                default:
                                    typeBottom = TypeFlag.Curve;
                                    break;
                            }

                            bool hideUpper = HideShapeOfUpper;
                            bool hideLower = HideShapeOfLower;
                            double theta = Theta;
                            sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, typeBottom, typeTop, theta, ellipseOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, hideLower, hideUpper);
                        }
                        line.AddHatch(sideFaceMesh, hatchStyle);
                        item.HiddenLines.Add(line);
                    }
                }
            }
            // CreateHideMesh clones and transforms this object again on its own, so the local
            // clone above is not used for it; back faces are dropped and unused vertices purged
            // before the mesh is stored.
            Math.Mesh mesh = CreateHideMesh(drawingSurface, 0);
            mesh.DeleteBackFace();
            mesh.PurgeVertex();
            if (!HL_NoneHideMesh)
            {
                // The same mesh object goes into each list that its flag allows, so one mesh can
                // serve as hide mesh, cross-line mesh and both in-entity roles at once.
                item.HideMeshes.Add(mesh);
                if (!HL_NoneGapHideMesh)
                {
                    // A gap mesh is built only for a positive gap; CreateHideMesh grows the radii
                    // and straight runs by that gap before meshing.
                    float gap = hiddenEntity.Gap;
                    if (gap > 0f)
                    {
                        Math.Mesh gapMesh = CreateHideMesh(drawingSurface, gap);
                        gapMesh.DeleteBackFace();
                        gapMesh.PurgeVertex();
                        item.GapHideMeshes.Add(gapMesh);
                    }
                }
            }
            if (!HL_NoneCrossLineMesh)
            {
                item.CrossLineMeshes.Add(mesh);
            }
            if (!HL_NoneHideMeshInEntity)
            {
                item.HideMeshesInEntity.Add(mesh);
            }
            if (!HL_NoneCrossLineMeshInEntity)
            {
                item.CrossLineMeshesInEntity.Add(mesh);
            }
            hiddenEntity.Add(item);
        }

        /// <summary>
        /// Builds shading geometry in model coordinates with the application's shading divide
        /// setting: optional caps first, then the side mesh's vertices with per-ring normals, then
        /// triangle loops joining the rings in the mesh's ring order.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (!NoneShowPart && !HideShowPart)
            {
                ShadingItem shadingItem = new ShadingItem();
                shadingItem.Color = CGColor;
                shadingItem.AlphaType = ShadingAlphaType;

                DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
                // This must equal the ring size that CreateMeshSideFace computes from the same
                // divide setting and the same lower and upper ellipses, since all the loop
                // indexing below depends on it.
                int divCountXY = GetDivCountXY(divideSetting, ShapeOfLower, ShapeOfUpper);
                if (!HideShapeOfLower)
                {
                    Math.Ellipse ellipse = ShapeOfLower;
                    // The lower cap is reversed so its normal points out of the solid, away from
                    // the straight run; the upper cap's Normal already points outward.
                    ellipse.Normal.Reverse();
                    shadingItem.AddPrimitive(ellipse, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType), divCountXY);
                }
                if (!HideShapeOfUpper)
                {
                    Math.Ellipse ellipse = ShapeOfUpper;
                    shadingItem.AddPrimitive(ellipse, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType), divCountXY);
                }
                Math.Ellipse ellipseOfUpper = ShapeOfUpper;
                Math.Ellipse ellipseOfPassUpper = ShapeOfPassUpper;
                Math.Ellipse shapeOfBend = ShapeOfBend;
                Math.Ellipse ellipseOfPassLower = ShapeOfPassLower;
                TypeFlag typeTop;
                switch (Type)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.StraightCurve:
                    case TypeFlag.CornerCurve:
                        typeTop = TypeFlag.Curve;
                        break;
                    case TypeFlag.CurveCorner:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.Corner:
                        typeTop = TypeFlag.Corner;
                        break;
                    case TypeFlag.CurveStraight:
                    case TypeFlag.Straight:
                    case TypeFlag.CornerStraight:
                        typeTop = TypeFlag.Straight;
                        break;
                    default:
                        typeTop = TypeFlag.Curve;
                        break;
                }
                TypeFlag typeBottom;
                switch (Type)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.CurveCorner:
                    case TypeFlag.CurveStraight:
                        typeBottom = TypeFlag.Curve;
                        break;
                    case TypeFlag.Straight:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.StraightCurve:
                        typeBottom = TypeFlag.Straight;
                        break;
                    case TypeFlag.Corner:
                    case TypeFlag.CornerStraight:
                    case TypeFlag.CornerCurve:
                        typeBottom = TypeFlag.Corner;
                        break;
                    default:
                        typeBottom = TypeFlag.Curve;
                        break;
                }

                // Passes ShapeOfLower and the HideShape flags straight through; an empty mesh,
                // from coinciding end centers or a caught failure, skips every loop below.
                Math.Mesh mesh = CreateMeshSideFace(divideSetting, typeBottom, typeTop, Theta, ShapeOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, HideShapeOfLower, HideShapeOfUpper);
                if (mesh.Faces.Count > 0)
                {
                    // The caps were added first, so side-mesh vertex i becomes shading vertex
                    // vertexStart + i.
                    int vertexStart = shadingItem.VertexCount;
                    for (int i = 0; i < mesh.Vertexs.Count; i++)
                    {
                        Math.Point normal = Math.Point.Empty;
                        // Ring number in CreateMeshSideFace's layout: 0 lower, 1 pass lower, 2
                        // upper, 3 pass upper, 4 onward cross sections.
                        int ring = i / divCountXY;
                        if ((ring == 0) || (ring == 2))
                        {
                            // Partner half a turn round the same ring; divCountXY is a multiple of
                            // 4, so the half is exact. With 16 points per ring, vertex 3 pairs
                            // with 11 and vertex 35 on ring 2 pairs with 43.
                            int oppositeIndex = ((((i % divCountXY) + (divCountXY / 2)) % divCountXY) + (ring * divCountXY));
                            // Only the two end rings get a normal here, pointing from the opposite
                            // vertex through this one; every other ring starts with Point.Empty
                            // before ReCalcNormal(true) runs on the whole item.
                            normal = (mesh.Vertexs[i].Point - mesh.Vertexs[oppositeIndex].Point);
                            normal = normal.UnitVector();
                        }

                        Math.Point vertex = mesh.Vertexs[i].Point;
                        shadingItem.AddVertex(vertex, normal);
                    }
                    // Indices are cast to short, so vertexStart plus the side mesh's vertex count
                    // must stay below 32768.
                    short loopCount = (short)divCountXY;
                    int passLowerStart = vertexStart + divCountXY;
                    // Joins ring 0 to ring 1, the lower straight run; the next three calls join
                    // ring 3 to ring 2, ring 1 to the first cross section on ring 4, and the last
                    // ring back to ring 3.
                    shadingItem.AddTriangleLoop((short)vertexStart, (short)passLowerStart, loopCount);
                    int passUpperStart = (divCountXY * 3) + vertexStart;
                    shadingItem.AddTriangleLoop((short)passUpperStart, (short)((divCountXY * 2) + vertexStart), loopCount);
                    int crossStart = (divCountXY * 4) + vertexStart;
                    shadingItem.AddTriangleLoop((short)passLowerStart, (short)crossStart, loopCount);
                    // Start of the last ring: 11 rings of 16 give Vertexs.Count 176 and lastStart
                    // = vertexStart + 160, which is ring 10.
                    int lastStart = mesh.Vertexs.Count + (vertexStart - divCountXY);
                    shadingItem.AddTriangleLoop((short)lastStart, (short)passUpperStart, loopCount);
                    // ringCount is the ring count minus one, so ringCount - 4 loops cover ring 4
                    // to the last ring; 11 rings give ringCount 10 and six loops, ring 4 to 5
                    // through ring 9 to 10.
                    int ringCount = (mesh.Vertexs.Count / divCountXY) - 1;
                    // With a single cross-section ring ringCount is 4 and nothing needs chaining;
                    // the guard also keeps the unsigned counter from entering the do-while at
                    // zero.
                    if (4 < ringCount)
                    {
                        int current = crossStart;
                        uint remaining = (uint)(ringCount - 4);
                        do
                        {
                            int next = current + divCountXY;
                            shadingItem.AddTriangleLoop((short)current, (short)next, loopCount);
                            current = next;
                            remaining--;
                        }
                        while (remaining > 0);
                    }
                }
                shadingItem.ReCalcNormal(true);
                shadingEntity.Add(shadingItem);
            }
        }

        /// <summary>
        /// Turns the solid into 2D primitives by collecting outlines, hatch and paint into
        /// PrimitiveCreator objects and exploding every created primitive in turn; the geometry is
        /// used untransformed, and the whole solid is skipped when its bounding box lies fully
        /// outside the settings' range.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            double theta;
            bool hideLower;
            bool hideUpper;
            Math.Mesh sideFaceMesh = null;
            PrimitiveList list = new PrimitiveList();
            Box boundingBox = GetBoundingBox();
            // Partial overlap still explodes everything; only a box reported as fully outside
            // returns the empty list.
            if (explode2DSettings.Range.Contains3D(boundingBox) != Math.Rectangle.ContainsRes.Out)
            {
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
                {
                    // Outlines are skipped once hidden-line processing has finished, unless this
                    // part opts out of hidden-line removal.
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
                    {
                        PrimitiveCreator primitiveCreator = new PrimitiveCreator();
                        primitiveCreator.PenColor = PenColor;
                        primitiveCreator.PenWidth = PenWidth;
                        primitiveCreator.PenPattern = PenPattern;
                        Math.Ellipse ellipseOfUpper = ShapeOfUpper;
                        Math.Ellipse ellipseOfPassUpper = ShapeOfPassUpper;
                        Math.Ellipse shapeOfBend = ShapeOfBend;
                        Math.Ellipse ellipseOfPassLower = ShapeOfPassLower;

                        TypeFlag typeTop;
                        TypeFlag kind = Type;
                        switch (kind)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.StraightCurve:
                            case TypeFlag.CornerCurve:
                                typeTop = TypeFlag.Curve;
                                break;
                            case TypeFlag.CurveCorner:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.Corner:
                                typeTop = TypeFlag.Corner;
                                break;
                            case TypeFlag.CurveStraight:
                            case TypeFlag.Straight:
                            case TypeFlag.CornerStraight:
                                typeTop = TypeFlag.Straight;
                                break;
                            default:
                                typeTop = TypeFlag.Curve;
                                break;
                        }

                        TypeFlag typeBottom;
                        switch (kind)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.CurveCorner:
                            case TypeFlag.CurveStraight:
                                typeBottom = TypeFlag.Curve;
                                break;
                            case TypeFlag.Straight:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.StraightCurve:
                                typeBottom = TypeFlag.Straight;
                                break;
                            case TypeFlag.Corner:
                            case TypeFlag.CornerStraight:
                            case TypeFlag.CornerCurve:
                                typeBottom = TypeFlag.Corner;
                                break;
                            default:
                                typeBottom = TypeFlag.Curve;
                                break;
                        }

                        // Builds the side mesh into sideFaceMesh, so the hatch and paint steps
                        // below can reuse it.
                        AddDrawItemTo(primitiveCreator, null, typeBottom, typeTop, Theta, ShapeOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, ref sideFaceMesh);
                        foreach (Primitive primitive in primitiveCreator.List)
                        {
                            // Each created primitive inherits this part's HL_NoneHiddenLine before
                            // its own Explode2D runs, which gets no envelope data.
                            primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                            list.AddRange(primitive.Explode2D(explode2DSettings, null));
                        }


                        // Hatch primitives are produced only inside the outline branch, so a
                        // paint-only pass produces none.
                        if (HatchStyle != 0)
                        {
                            float hatchPitch = HatchPitch;
                            short hatchStyleIndex = HatchStyle;
                            HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleIndex, hatchPitch);
                            if (hatchStyle != null)
                            {
                                PrimitiveCreator hatchPrimitiveCreator = new PrimitiveCreator();
                                hatchPrimitiveCreator.PenColor = PenColor;
                                hatchPrimitiveCreator.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                                hatchPrimitiveCreator.PenPattern = 1;
                                if (!HideShapeOfLower)
                                {
                                    if (ShapeOfLower.Normal.Z <= -0.001)
                                    {
                                        hatchPrimitiveCreator.AddHatch(ShapeOfLower, hatchStyle);
                                    }
                                }
                                if (!HideShapeOfUpper)
                                {
                                    Math.Ellipse shape = ShapeOfUpper;
                                    if (shape.Normal.Z >= 0.001)
                                    {

                                        Math.Ellipse ellipseUpper = ShapeOfUpper;
                                        hatchPrimitiveCreator.AddHatch(ellipseUpper, hatchStyle);
                                    }
                                }
                                if (sideFaceMesh == null)
                                {
                                    ellipseOfUpper = ShapeOfUpper;
                                    ellipseOfPassUpper = ShapeOfPassUpper;
                                    shapeOfBend = ShapeOfBend;
                                    ellipseOfPassLower = ShapeOfPassLower;
                                    kind = Type;
                                    switch (kind)
                                    {
                                        case TypeFlag.Curve:
                                        case TypeFlag.StraightCurve:
                                        case TypeFlag.CornerCurve:
                                            typeTop = TypeFlag.Curve;
                                            break;
                                        case TypeFlag.CurveCorner:
                                        case TypeFlag.StraightCorner:
                                        case TypeFlag.Corner:
                                            typeTop = TypeFlag.Corner;
                                            break;
                                        case TypeFlag.CurveStraight:
                                        case TypeFlag.Straight:
                                        case TypeFlag.CornerStraight:
                                            typeTop = TypeFlag.Straight;
                                            break;
                                        default:
                                            typeTop = TypeFlag.Curve;
                                            break;
                                    }

                                    switch (kind)
                                    {
                                        case TypeFlag.Curve:
                                        case TypeFlag.CurveCorner:
                                        case TypeFlag.CurveStraight:
                                            typeBottom = TypeFlag.Curve;
                                            break;
                                        case TypeFlag.Straight:
                                        case TypeFlag.StraightCorner:
                                        case TypeFlag.StraightCurve:
                                            typeBottom = TypeFlag.Straight;
                                            break;
                                        case TypeFlag.Corner:
                                        case TypeFlag.CornerStraight:
                                        case TypeFlag.CornerCurve:
                                            typeBottom = TypeFlag.Corner;
                                            break;
                                        default:
                                            typeBottom = TypeFlag.Curve;
                                            break;
                                    }

                                    hideUpper = HideShapeOfUpper;
                                    hideLower = HideShapeOfLower;
                                    theta = Theta;
                                    sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, typeBottom, typeTop, theta, ShapeOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, hideLower, hideUpper);
                                }
                                hatchPrimitiveCreator.AddHatch(sideFaceMesh, hatchStyle);
                                foreach (Primitive hatchPrimitive in hatchPrimitiveCreator.List)
                                {
                                    hatchPrimitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                    list.AddRange(hatchPrimitive.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                    }
                }
                // Paint is made when ShowPaint is on, except when the settings exclude paint while
                // AlwaysPaint is off, or ask for paint only while AlwaysPaint is on; PaintOnly
                // with AlwaysPaint off still paints as long as NonePaint is off.
                if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
                {
                    PrimitiveCreator paintCreator = new PrimitiveCreator();
                    paintCreator.PenColor = PenColor;
                    paintCreator.AlphaPaint = AlphaPaint;
                    paintCreator.AlwaysPaint = AlwaysPaint;
                    if (!HideShapeOfLower)
                    {
                        if (ShapeOfLower.Normal.Z <= -0.001)
                        {
                            paintCreator.AddPaint(ShapeOfLower);
                        }
                    }
                    if (!HideShapeOfUpper)
                    {
                        Math.Ellipse paintShape = ShapeOfUpper;
                        if (paintShape.Normal.Z >= 0.001)
                        {

                            Math.Ellipse paintUpper = ShapeOfUpper;
                            paintCreator.AddPaint(paintUpper);
                        }
                    }
                    // Reached when the outline branch did not run, for example in a paint-only
                    // pass, so the mesh is built here.
                    if (sideFaceMesh == null)
                    {
                        Math.Ellipse ellipseOfUpper = ShapeOfUpper;
                        Math.Ellipse ellipseOfPassUpper = ShapeOfPassUpper;
                        Math.Ellipse shapeOfBend = ShapeOfBend;
                        Math.Ellipse ellipseOfPassLower = ShapeOfPassLower;
                        TypeFlag typeTop;
                        TypeFlag kind = Type;
                        switch (kind)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.StraightCurve:
                            case TypeFlag.CornerCurve:
                                typeTop = TypeFlag.Curve;
                                break;
                            case TypeFlag.CurveCorner:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.Corner:
                                typeTop = TypeFlag.Corner;
                                break;
                            case TypeFlag.CurveStraight:
                            case TypeFlag.Straight:
                            case TypeFlag.CornerStraight:
                                typeTop = TypeFlag.Straight;
                                break;
                            default:
                                typeTop = TypeFlag.Curve;
                                break;
                        }

                        TypeFlag typeBottom;
                        switch (kind)
                        {
                            case TypeFlag.Curve:
                            case TypeFlag.CurveCorner:
                            case TypeFlag.CurveStraight:
                                typeBottom = TypeFlag.Curve;
                                break;
                            case TypeFlag.Straight:
                            case TypeFlag.StraightCorner:
                            case TypeFlag.StraightCurve:
                                typeBottom = TypeFlag.Straight;
                                break;
                            case TypeFlag.Corner:
                            case TypeFlag.CornerStraight:
                            case TypeFlag.CornerCurve:
                                typeBottom = TypeFlag.Corner;
                                break;
                            default:
                                typeBottom = TypeFlag.Curve;
                                break;
                        }

                        hideUpper = HideShapeOfUpper;
                        hideLower = HideShapeOfLower;
                        theta = Theta;
                        sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, typeBottom, typeTop, theta, ShapeOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, hideLower, hideUpper);
                    }
                    if (sideFaceMesh != null)
                    {
                        paintCreator.AddPaint(sideFaceMesh);
                    }
                    foreach (Primitive paintPrimitive in paintCreator.List)
                    {
                        list.AddRange(paintPrimitive.Explode2D(explode2DSettings, null));
                    }
                }

            }
            return list;
        }

        /// <summary>
        /// Registers snap points: the center and the four get_Edge points of each end and pass
        /// section (20 points), up to two bend points depending on Theta, and the two end ellipses
        /// as lines.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);

            for (int i = 0; i < 4; i++)
            {
                Math.Point lowerEdge = ShapeOfLower.get_Edge(i);
                searchPoints.AddPrimitivePoint(lowerEdge, drawingSurface);
            }

            Math.Ellipse upperShape = ShapeOfUpper;
            searchPoints.AddPrimitivePoint(upperShape.Center, drawingSurface);
            for (int j = 0; j < 4; j++)
            {
                Math.Ellipse upper = ShapeOfUpper;
                Math.Point upperEdge = upper.get_Edge(j);
                searchPoints.AddPrimitivePoint(upperEdge, drawingSurface);
            }

            Math.Ellipse passLowerShape = ShapeOfPassLower;
            searchPoints.AddPrimitivePoint(passLowerShape.Center, drawingSurface);
            
            for (int k = 0; k < 4; k++)
            {
                Math.Ellipse passLower = ShapeOfPassLower;
                Math.Point passLowerEdge = passLower.get_Edge(k);
                searchPoints.AddPrimitivePoint(passLowerEdge, drawingSurface);
            }

            Math.Ellipse passUpperShape = ShapeOfPassUpper;
            searchPoints.AddPrimitivePoint(passUpperShape.Center, drawingSurface);
            
            for (int l = 0; l < 4; l++)
            {
                Math.Ellipse passUpper = ShapeOfPassUpper;
                Math.Point passUpperEdge = passUpper.get_Edge(l);
                searchPoints.AddPrimitivePoint(passUpperEdge, drawingSurface);
            }

            // Below 5 degrees the tangent of half the angle nears zero and the distance grows
            // without bound; already at 5 degrees with DeflectionOfLower 50 it is about 50 /
            // 0.0437, roughly 1145.
            if (System.Math.Abs(Theta) >= 5.0)
            {
                Math.Ellipse bendShape = ShapeOfPassLower;
                Math.Point point = bendShape.Center;
                double deflectionOfLower = DeflectionOfLower;
                double radian = Angle.ToRadian((Theta * 0.5));
                // Deflection divided by tan(Theta/2): with Theta 90 and DeflectionOfLower 50 the
                // point lies 50 from the pass-lower center against the lower Vector; a negative
                // Theta makes the tangent negative and moves it the other way.
                double distance = deflectionOfLower / System.Math.Tan(radian);
                Math.Point value = ShapeOfLower.Vector * distance;
                point -= value;
                searchPoints.AddPrimitivePoint(point, drawingSurface);
            }
            // The bend point shifted by half the Y offset, the same center that ShapeOfTheta uses.
            if (System.Math.Abs(Theta) <= 90.0)
            {
                Math.Point offsetY = ShapeOfLower.YVector * (OffsetOfYVector * 0.5);
                Math.Point offsetNormal = ShapeOfLower.Normal * (StraightOfLower + DeflectionOfLower);
                Math.Point pt = ShapeOfLower.Center + offsetNormal + offsetY;
                searchPoints.AddPrimitivePoint(pt, drawingSurface);
            }
            Math.Ellipse upperLine = ShapeOfUpper;
            searchPoints.AddPrimitiveLine(upperLine, drawingSurface);
            searchPoints.AddPrimitiveLine(ShapeOfLower, drawingSurface);
        }

        #endregion

        #region Base methods

        /// <summary>
        /// Only ShapeOfLower moves; every derived section is computed relative to it, so the whole
        /// solid follows.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            ShapeOfLower.Move(vector);
        }

        /// <summary>
        /// Turning ShapeOfLower's frame turns every derived section with it, because ShapeOfUpper
        /// and the others are built from its Normal, Vector and YVector; Theta needs no change
        /// since it is measured in that frame.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            ShapeOfLower.Rotate(mat);
        }

        /// <summary>
        /// Every length scales while Theta, an angle, stays, so the shape keeps its proportions;
        /// the draw path returns before reaching a zero surface scale.
        /// </summary>
        public override void Scale(double scale)
        {
            ShapeOfLower.Scale(scale);
            XRadiusOfUpper *= scale;
            YRadiusOfUpper *= scale;
            OffsetOfYVector *= scale;
            DeflectionOfLower *= scale;
            DeflectionOfUpper *= scale;
            StraightOfLower *= scale;
            StraightOfUpper *= scale;
        }

        /// <summary>
        /// Counts mirrored axes by toggling: one or three axes leave rev true and two leave it
        /// false, so x and y toggle true then false; OffsetOfYVector is negated only for an odd
        /// count.
        /// </summary>
        public override void Reverse(Boolean x, Boolean y, Boolean z)
        {
            ShapeOfLower.Reverse(x, y, z);

            Boolean rev = false;
            if (x) rev = true;
            if (y) rev = !rev;
            if (z) rev = !rev;
            if (rev)
            {
                OffsetOfYVector = -OffsetOfYVector;
            }
        }

        /// <summary>
        /// Box in the lower ellipse's frame: points are taken into plane coordinates with ToPlane,
        /// sorted along each axis to find extents, and the center is rebuilt in model space from
        /// those extents.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Matrix mat = Matrix.ToPlane(ShapeOfLower.Normal, ShapeOfLower.Vector);
            PointArray sortX = new PointArray();
            PointArray sortY = new PointArray();
            PointArray sortZ = new PointArray();
            for (int i = 0; i < 4; ++i)
            {
                // The four get_Edge points of the lower and upper ellipses supply the X, Y and Z
                // extents used for bends up to 90 degrees.
                Math.Point pt = ShapeOfLower.get_Edge(i) * mat;
                sortX.AddXSort(pt);
                sortY.AddYSort(pt);
                sortZ.AddZSort(pt);
                pt = ShapeOfUpper.get_Edge(i) * mat;
                sortX.AddXSort(pt);
                sortY.AddYSort(pt);
                sortZ.AddZSort(pt);
            }
            // For bends beyond 90 degrees, the points GetCrossPoint reports for the edge-0 rays
            // and for the edge-2 rays (each ray 100 units long) go into the Z list only; the X and
            // Y extents stay those of the end sections.
            if (Theta > 90.0 || Theta < -90.0)
            {
                Math.Line line;
                Math.Line crossLine = new Math.Line();
                Math.Point pt;
                line = new Math.Line(ShapeOfLower.get_Edge(0), ShapeOfLower.get_Edge(0) + ShapeOfLower.Normal * 100);
                if (line.GetCrossPoint(ShapeOfUpper.get_Edge(0), ShapeOfUpper.get_Edge(0) + ShapeOfUpper.Normal * 100, ref crossLine))
                {
                    pt = crossLine.S * mat;
                    sortZ.AddZSort(pt);
                    pt = crossLine.E * mat;
                    sortZ.AddZSort(pt);
                }
                line = new Math.Line(ShapeOfLower.get_Edge(2), ShapeOfLower.get_Edge(2) + ShapeOfLower.Normal * 100);
                if (line.GetCrossPoint(ShapeOfUpper.get_Edge(2), ShapeOfUpper.get_Edge(2) + ShapeOfUpper.Normal * 100, ref crossLine))
                {
                    pt = crossLine.S * mat;
                    sortZ.AddZSort(pt);
                    pt = crossLine.E * mat;
                    sortZ.AddZSort(pt);
                }
            }

            Box box = new Box();
            box.Normal = ShapeOfLower.Normal;
            box.Vector = ShapeOfLower.Vector;


            Math.Point minX = sortX[0];
            Math.Point maxX = sortX[sortX.Count - 1];
            box.Width = System.Math.Abs(minX.X - maxX.X);
            Math.Point minY = sortY[0];
            Math.Point maxY = sortY[sortY.Count - 1];
            box.Height = System.Math.Abs(minY.Y - maxY.Y);
            Math.Point minZ = sortZ[0];
            Math.Point maxZ = sortZ[sortZ.Count - 1];
            box.Depth = System.Math.Abs(minZ.Z - maxZ.Z);
            // The center starts at lower edge 3 and is shifted along Normal to the smallest Z, so
            // along the normal it sits at that smallest value rather than at the midpoint.
            box.Center = ShapeOfLower.get_Edge(3);
            Math.Point basePoint = box.Center * mat;
            Math.Point value = ShapeOfLower.Normal * (sortZ[0].Z - basePoint.Z);
            box.Center += value;
            Math.Point firstX = sortX[0];
            double x = basePoint.X;
            // The two half shifts add up to the X midpoint: minimum X -40, maximum 100 and base X
            // 0 move the center by -20 and then +50, ending at 30. Y is handled the same way along
            // YVector.
            Math.Point value2 = ShapeOfLower.Vector * ((firstX.X - x) * 0.5);
            box.Center += value2;
            Math.Point lastX = sortX[sortX.Count - 1];
            Math.Point value3 = ShapeOfLower.Vector * ((lastX.X - x) * 0.5);
            box.Center += value3;
            Math.Point firstY = sortY[0];
            Math.Point yVector = ShapeOfLower.YVector;
            double y = basePoint.Y;
            Math.Point point = yVector * ((firstY.Y - y) * 0.5);
            box.Center += point;
            Math.Point lastY = sortY[sortY.Count - 1];
            Math.Point value4 = ShapeOfLower.YVector * ((lastY.Y - y) * 0.5);
            box.Center += value4;
            return box;
        }

        #endregion

        #region GetParameter/SetParameter

        /// <summary>
        /// Publishes every stored field under targetName plus a suffix; SetParameter reads the same
        /// suffixes back, and here the lower radii appear as StartXRadius and StartYRadius rather
        /// than the keys used by Read and Write.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + "PenColor", PenColor);
            parameter.SetValue(targetName + "PenWidth", PenWidth);
            parameter.SetValue(targetName + "PenPattern", PenPattern);
            parameter.SetValue(targetName + "HatchStyle", HatchStyle);
            parameter.SetValue(targetName + "HatchPitch", HatchPitch);
            parameter.SetValue(targetName + "HatchWidth", HatchWidth);
            parameter.SetValue(targetName + "CGColor", CGColor);
            parameter.SetValue(targetName + "Type", Type);
            parameter.SetValue(targetName + "Center", ShapeOfLower.Center);
            parameter.SetValue(targetName + "Normal", ShapeOfLower.Normal);
            parameter.SetValue(targetName + "Vector", ShapeOfLower.Vector);
            double xRadius = ShapeOfLower.XRadius;
            parameter.SetValue(targetName + "StartXRadius", xRadius);
            double yRadius = ShapeOfLower.YRadius;
            parameter.SetValue(targetName + "StartYRadius", yRadius);
            double xRadiusOfUpper = XRadiusOfUpper;
            parameter.SetValue(targetName + "XRadiusOfUpper", xRadiusOfUpper);
            double yRadiusOfUpper = YRadiusOfUpper;
            parameter.SetValue(targetName + "YRadiusOfUpper", yRadiusOfUpper);
            double offsetOfYVector = OffsetOfYVector;
            parameter.SetValue(targetName + "OffsetOfYVector", offsetOfYVector);
            double theta = Theta;
            parameter.SetValue(targetName + "Theta", theta);
            double deflectionOfLower = DeflectionOfLower;
            parameter.SetValue(targetName + "DeflectionOfLower", deflectionOfLower);
            double deflectionOfUpper = DeflectionOfUpper;
            parameter.SetValue(targetName + "DeflectionOfUpper", deflectionOfUpper);
            double straightOfLower = StraightOfLower;
            parameter.SetValue(targetName + "StraightOfLower", straightOfLower);
            double straightOfUpper = StraightOfUpper;
            parameter.SetValue(targetName + "StraightOfUpper", straightOfUpper);
            bool hiddenLowerShape = HideShapeOfLower;
            parameter.SetValue(targetName + "HideShapeOfLower", hiddenLowerShape);
            bool hideShapeOfUpper = HideShapeOfUpper;
            parameter.SetValue(targetName + "HideShapeOfUpper", hideShapeOfUpper);
        }

        /// <summary>
        /// Each local starts from the current field value and is written back after GetValue, so if
        /// the provider leaves a value untouched the field keeps what it had.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
            uint value = CGColor;
            parameter.GetValue(targetName + "CGColor", ref value);
            CGColor = value;
            parameter.GetValue(targetName + "Type", ref Type);
            parameter.GetValue(targetName + "Center", ref ShapeOfLower.Center);
            parameter.GetValue(targetName + "Normal", ref ShapeOfLower.Normal);
            parameter.GetValue(targetName + "Vector", ref ShapeOfLower.Vector);
            double xRadius = ShapeOfLower.XRadius;
            parameter.GetValue(targetName + "StartXRadius", ref xRadius);
            ShapeOfLower.XRadius = xRadius;
            double yRadius = ShapeOfLower.YRadius;
            parameter.GetValue(targetName + "StartYRadius", ref yRadius);
            ShapeOfLower.YRadius = yRadius;
            double xRadiusOfUpper = XRadiusOfUpper;
            parameter.GetValue(targetName + "XRadiusOfUpper", ref xRadiusOfUpper);
            XRadiusOfUpper = xRadiusOfUpper;
            double yRadiusOfUpper = YRadiusOfUpper;
            parameter.GetValue(targetName + "YRadiusOfUpper", ref yRadiusOfUpper);
            YRadiusOfUpper = yRadiusOfUpper;
            double offsetOfYVector = OffsetOfYVector;
            parameter.GetValue(targetName + "OffsetOfYVector", ref offsetOfYVector);
            OffsetOfYVector = offsetOfYVector;
            double theta = Theta;
            parameter.GetValue(targetName + "Theta", ref theta);
            Theta = theta;
            double deflectionOfLower = DeflectionOfLower;
            parameter.GetValue(targetName + "DeflectionOfLower", ref deflectionOfLower);
            DeflectionOfLower = deflectionOfLower;
            double deflectionOfUpper = DeflectionOfUpper;
            parameter.GetValue(targetName + "DeflectionOfUpper", ref deflectionOfUpper);
            DeflectionOfUpper = deflectionOfUpper;
            double straightOfLower = StraightOfLower;
            parameter.GetValue(targetName + "StraightOfLower", ref straightOfLower);
            StraightOfLower = straightOfLower;
            double straightOfUpper = StraightOfUpper;
            parameter.GetValue(targetName + "StraightOfUpper", ref straightOfUpper);
            StraightOfUpper = straightOfUpper;
            bool hiddenLowerShape = HideShapeOfLower;
            parameter.GetValue(targetName + "HideShapeOfLower", ref hiddenLowerShape);
            HideShapeOfLower = hiddenLowerShape;
            bool hideShapeOfUpper = HideShapeOfUpper;
            parameter.GetValue(targetName + "HideShapeOfUpper", ref hideShapeOfUpper);
            HideShapeOfUpper = hideShapeOfUpper;
        }

        /// <summary>
        /// Exposes only the lower center, which is also what GetBasePoint returns.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + "Center", ShapeOfLower.Center);
        }

        /// <summary>
        /// Matches the requested axis to the nearest of the lower ellipse's Vector, YVector and
        /// Normal and exposes only the sizes that run along the axis found.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            Math.Point[] axisVector = new Math.Point[]
            {
                ShapeOfLower.Vector,
                ShapeOfLower.YVector,
                ShapeOfLower.Normal
            };
            ParameterAxis nearAxis = GetNearAxis(axis, vectorBaseAxis, axisVector);
            // X exposes the upper deflection and straight run, Y the sideways offset, XY all four
            // radii, and Z the lower straight run and deflection; any other result exposes
            // nothing.
            switch (nearAxis)
            {
                case ParameterAxis.X:
                    {
                        double deflectionOfUpper = DeflectionOfUpper;
                        parameter.SetValue(targetName + "DeflectionOfUpper", deflectionOfUpper);
                        double straightOfUpper = StraightOfUpper;
                        parameter.SetValue(targetName + "StraightOfUpper", straightOfUpper);
                        break;
                    }
                case ParameterAxis.Y:
                    {
                        double offsetOfYVector = OffsetOfYVector;
                        parameter.SetValue(targetName + "OffsetOfYVector", offsetOfYVector);
                        break;
                    }
                case ParameterAxis.XY:
                    {
                        double xRadius = ShapeOfLower.XRadius;
                        parameter.SetValue(targetName + "StartXRadius", xRadius);
                        double xRadiusOfUpper = XRadiusOfUpper;
                        parameter.SetValue(targetName + "XRadiusOfUpper", xRadiusOfUpper);
                        double yRadius = ShapeOfLower.YRadius;
                        parameter.SetValue(targetName + "StartYRadius", yRadius);
                        double yRadiusOfUpper = YRadiusOfUpper;
                        parameter.SetValue(targetName + "YRadiusOfUpper", yRadiusOfUpper);
                        break;
                    }
                case ParameterAxis.Z:
                    {
                        double straightOfLower = StraightOfLower;
                        parameter.SetValue(targetName + "StraightOfLower", straightOfLower);
                        double deflectionOfLower = DeflectionOfLower;
                        parameter.SetValue(targetName + "DeflectionOfLower", deflectionOfLower);
                        break;
                    }
            }
        }

        #endregion

        #region Get/Set

        /// <summary>
        /// These accessors read and write the pen, hatch and color fields directly, without range
        /// checks.
        /// </summary>
        public override Int16 GetPenColor()
        {
            return this.PenColor;
        }

        public override Int16 GetPenWidth()
        {
            return this.PenWidth;
        }

        public override Int16 GetPenPattern()
        {
            return this.PenPattern;
        }

        public override Int16 GetHatchStyle()
        {
            return this.HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return this.HatchPitch;
        }

        public override Int16 GetHatchWidth()
        {
            return this.HatchWidth;
        }

        public override uint GetCGColor()
        {
            return this.CGColor;
        }

        public override void SetPenColor(Int16 penColor)
        {
            this.PenColor = penColor;
        }

        public override void SetPenWidth(Int16 penWidth)
        {
            this.PenWidth = penWidth;
        }


        public override void SetPenPattern(Int16 penPattern)
        {
            this.PenPattern = penPattern;
        }

        public override void SetHatchStyle(Int16 hatchStyle)
        {
            this.HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(Int16 hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        #endregion  

        #region Material

        /// <summary>
        /// True when any of the four end radii is below 0.1, such as a lower YRadius of 0.05; all
        /// four must be at least 0.1 for a false result.
        /// </summary>
        public override Boolean IsIfcSurfaceModelShape()
        {
            if ((ShapeOfLower.XRadius < 0.1) ||
                (ShapeOfLower.YRadius < 0.1) ||
                (XRadiusOfUpper < 0.1) ||
                (YRadiusOfUpper < 0.1))
            {
                return (true);
            }

            return (false);
        }

        #endregion

        #region GetBasePoint

        /// <summary>
        /// The lower center, the point the whole solid is placed and moved by.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            return ShapeOfLower.Center;
        }

        #endregion

        #region IsNear

        /// <summary>
        /// Compares Type exactly and the lower ellipse and every geometric scalar within epsilon;
        /// pen, hatch and color fields and the hide flags are not compared, so parts differing only
        /// in those count as near.
        /// </summary>
        public override Boolean IsNear(Primitive primitive, double epsilon)
        {
            CylinderVarious cylinder = primitive as CylinderVarious;
            if (cylinder == null)
            {
                return false;
            }
            if (Type != cylinder.Type)
            {
                return false;
            }
            if (!ShapeOfLower.IsNear(cylinder.ShapeOfLower, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(XRadiusOfUpper, cylinder.XRadiusOfUpper, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(YRadiusOfUpper, cylinder.YRadiusOfUpper, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(OffsetOfYVector, cylinder.OffsetOfYVector, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(Theta, cylinder.Theta, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(DeflectionOfLower, cylinder.DeflectionOfLower, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(DeflectionOfUpper, cylinder.DeflectionOfUpper, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(StraightOfLower, cylinder.StraightOfLower, epsilon))
            {
                return false;
            }
            return Calc.IsNearValue(StraightOfUpper, cylinder.StraightOfUpper, epsilon);
        }

        #endregion

        #region メソッド

        #region メッシュ作成

        /// <summary>
        /// 側面メッシュから表示線と隠線を追加する
        /// </summary>
        private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, TypeFlag typeIn, TypeFlag typeOut, double theta, Math.Ellipse shapeOfLower, Math.Ellipse shapeOfPassLower, Math.Ellipse shapeOfBend, Math.Ellipse shapeOfPassUpper, Math.Ellipse shapeOfUpper, ref Math.Mesh sideFaceMesh)
        {
            // Builds the side mesh only when the caller has none yet, using this object's hide
            // flags, and hands it back through ref so later steps reuse it.
            if (sideFaceMesh == null)
            {
                bool hideLower = HideShapeOfLower;
                bool hideUpper = HideShapeOfUpper;
                sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, typeIn, typeOut, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, hideLower, hideUpper);
            }
            List<PointFArray> showLines = null;
            List<PointFArray> crossLines = null;
            // A list is created only for an item that exists, and GetDrawLine receives null for
            // the other one.
            if (showItem != null)
            {
                showLines = new List<PointFArray>();
            }
            if (hideItem != null)
            {
                crossLines = new List<PointFArray>();
            }
            // Shown lines and cross lines both come out of this one call on the mesh, based on its
            // face edge flags.
            sideFaceMesh.GetDrawLine(showLines, crossLines);


            if (showItem != null)
            {
                showItem.AddPolyline(showLines);
            }
            if (hideItem != null)
            {
                hideItem.AddPolyline(crossLines);

                // A hidden cap is drawn as an ellipse in the hidden item, while a shown cap's
                // outline comes from the mesh's edge flags instead.
                if (HideShapeOfLower)
                {
                    hideItem.AddEllipse(shapeOfLower);
                }
                if (HideShapeOfUpper)
                {
                    hideItem.AddEllipse(shapeOfUpper);
                }
            }
        }

        /// <summary>
        /// 尾根円弧の半径を求める
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static double GetRidgeRadius(double angle, double distance)
        {
            // Returns distance * cos(r) / sin(r) with r = 90 - angle/2, which is distance times
            // tan(angle/2): angle 90 with distance 50 gives 50 and angle 120 gives about 86.6.
            // Angle 0 gives 0; at 180, sin(r) is 0 and a positive distance gives infinity.
            double radian = Angle.ToRadian(90.0 - angle * 0.5);
            double num = System.Math.Cos(radian) * distance;
            return num / System.Math.Sin(radian);
        }

        /// <summary>
        /// 尾根円弧を求める
        /// </summary>
        /// <param name="isRight"></param>
        /// <param name="theta"></param>
        /// <param name="shapeOfPassLower"></param>
        /// <param name="shapeOfBend"></param>
        /// <param name="shapeOfPassUpper"></param>
        /// <returns></returns>
        public static Math.Arc GetRidgeArc(Boolean isRight, double theta, Math.Ellipse shapeOfPassLower, Math.Ellipse shapeOfBend, Math.Ellipse shapeOfPassUpper)
        {
            Math.Arc result = new Math.Arc();
            // theta2 is the angle between the two legs, and SweepAngle works out to theta itself:
            // theta 60 gives theta2 120 and a sweep of (90 - 60) * 2 = 60.
            double theta2 = 180.0 - theta;
            result.Normal = -shapeOfBend.YVector;
            result.SweepAngle = (90.0 - theta2 * 0.5) * 2.0;
            // Edge 0 is the right ridge and edge 2 the left one, matching CreateMeshSideFace.
            int edgeIndex = isRight ? 0 : 2;

            Math.Point bendEdge = shapeOfBend.get_Edge(edgeIndex);
            Math.Point lowerEdge = shapeOfPassLower.get_Edge(edgeIndex);
            Math.Point upperEdge = shapeOfPassUpper.get_Edge(edgeIndex);
            // The arc is fitted from the shorter leg between a pass edge and the bend edge; its
            // radius is that of a circle tangent to both legs at that distance, so leg 50 with
            // theta 60 gives 50 * cot 30, about 86.6.
            if (lowerEdge.Distance(bendEdge) < upperEdge.Distance(bendEdge))
            {
                result.Radius = GetRidgeRadius(theta2, lowerEdge.Distance(bendEdge));
                result.Vector = shapeOfPassLower.Vector;
                Math.Point offset = result.Vector * result.Radius;
                // The center lies Radius back along the pass-lower Vector from the pass-lower
                // edge, and the arc starts at angle 0.
                result.Center = lowerEdge - offset;
                result.StartAngle = 0.0;
            }
            else
            {
                result.Radius = GetRidgeRadius(theta2, upperEdge.Distance(bendEdge));
                // From the upper side the x vector is turned by 180 - theta2 = theta about
                // -YVector, the same turn ShapeOfUpper applies, and a start angle of 360 - sweep
                // makes the sweep end at 360.
                Matrix mat = Matrix.RotationV(-shapeOfPassLower.YVector, 180.0 - theta2);
                result.Vector = shapeOfPassLower.Vector * mat;
                Math.Point offset = result.Vector * result.Radius;
                result.Center = upperEdge - offset;
                result.StartAngle = 360.0 - result.SweepAngle;
            }
            return result;
        }

        public static double GetSinValue(double offset, double length, double totalLengtn)
        {
            // Eases from 0 to offset as length runs from 0 to totalLengtn along half a cosine
            // wave, passing offset/2 at the midpoint: offset 40 and total 100 give about 5.86 at
            // length 25 and 34.14 at 75. A zero offset or zero length returns 0 at once.
            if (Calc.IsNearValue(offset, 0.0))
            {
                return 0;
            }
            if (Calc.IsNearValue(length, 0.0))
            {
                return 0;
            }
            double result2;

            double halfLength = totalLengtn * 0.5;
            if (Calc.IsNearValue(length, halfLength))
            {
                result2 = offset * 0.5;
            }
            else if (Calc.IsNearValue(length, totalLengtn))
            {
                result2 = offset;
            }
            else
            {
                // First half: offset/2 times (1 - cos of the progress to the midpoint), which
                // starts flat at length 0.
                if (length * 2.0 < totalLengtn)
                {
                    double firstHalfOffset = offset * 0.5;
                    result2 = firstHalfOffset - (System.Math.Sin(Angle.ToRadian(90.0 - length / halfLength * 90.0)) * firstHalfOffset);
                }
                else
                {
                    // totalLengtn is reused as the half length, so the angle runs from 0 at the
                    // midpoint to 90 at the full length.
                    totalLengtn = halfLength;
                    double secondHalfOffset = offset * 0.5;
                    result2 = (System.Math.Sin(Angle.ToRadian((length - totalLengtn) / totalLengtn * 90.0)) * secondHalfOffset) + secondHalfOffset;
                }
            }
            return result2;
        }

        public static void AddRidgeSpline(DivideSetting divideSetting, int edgeIndex, double rOffset, ref PointArray points, Math.Ellipse shapeOfLower, Math.Point cross, Math.Ellipse shapeOfUpper)
        {
            double len;
            int count;
            double total;
            double totalLen;
            double distanceVector;
            double totalV;
            double distanceNormal;

            // Builds a ridge path in two halves meeting beside cross: points run from the lower
            // section's edge toward cross, then from near cross to the upper section's edge, each
            // half easing sideways along its own section's Vector.
            Math.Point edge = shapeOfLower.get_Edge(edgeIndex);
            len = edge.Distance(cross);
            // distanceVector and distanceNormal measure cross from the edge point along the
            // section's Vector and Normal, as Plane.GetDistance reports them.
            distanceVector = Plane.GetDistance(shapeOfLower.get_Edge(edgeIndex), shapeOfLower.Vector, cross);
            distanceNormal = Plane.GetDistance(shapeOfLower.get_Edge(edgeIndex), shapeOfLower.Normal, cross);
            // Four times the divide count for the edge-to-cross length; a count of zero or less
            // adds no points for this half.
            count = Calc.GetDivideCount(divideSetting, 360, len) * 4;
            if (0 < count)
            {
                total = count;
                totalLen = len * 2.0;
                totalV = distanceVector * 2.0;
                for (int i = 0; i < count; i++)
                {
                    // ratio runs from 0 to (count - 1) / count, so this half stops one step short
                    // of cross, while the normal component grows linearly with ratio.
                    double ratio = i / total;
                    // Lengths up to len against a total of 2 * len use only the first half of
                    // GetSinValue's curve, so the shift rises from 0 with zero slope to
                    // distanceVector at cross: distanceVector 10 and ratio 0.5 give 10 - 10 sin
                    // 45, about 2.93.
                    double sin = GetSinValue(totalV, ratio * len, totalLen);
                    Math.Point pt = shapeOfLower.get_Edge(edgeIndex);
                    pt += shapeOfLower.Normal * (ratio * distanceNormal);

                    // The shift's direction depends on the edge and the sign of rOffset: edge 0
                    // with positive or edge 2 with negative rOffset add along Vector, and every
                    // other case subtracts, including rOffset 0.
                    if (((edgeIndex == 2) && (rOffset < 0)) || ((edgeIndex == 0) && (rOffset > 0)))
                    {
                        pt += shapeOfLower.Vector * sin;
                    }
                    else
                    {
                        pt -= shapeOfLower.Vector * sin;
                    }

                    points.Add(pt);
                }
            }

            // The upper half measures cross from the upper section's edge in the same way.
            distanceVector = Plane.GetDistance(shapeOfUpper.get_Edge(edgeIndex), shapeOfUpper.Vector, cross);
            edge = shapeOfUpper.get_Edge(edgeIndex);
            len = edge.Distance(cross);
            distanceNormal = Plane.GetDistance(shapeOfUpper.get_Edge(edgeIndex), shapeOfUpper.Normal, cross);
            count = Calc.GetDivideCount(divideSetting, 360, len) * 4;
            if (count - 1 >= 0)
            {
                total = count;
                totalLen = len * 2.0;
                totalV = distanceVector * 2.0;
                // Counting down makes ratio fall from near 1 to 0, so points go from beside cross
                // to exactly the upper edge, keeping the whole list ordered from lower to upper.
                for (int i = count - 1; i >= 0; i--)
                {
                    double ratio = i / total;
                    double sin = GetSinValue(totalV, ratio * len, totalLen);
                    Math.Point pt = shapeOfUpper.get_Edge(edgeIndex);
                    pt -= shapeOfUpper.Normal * (ratio * distanceNormal);

                    // The direction rule is mirrored from the lower half: edge 0 with negative or
                    // edge 2 with positive rOffset add along Vector.
                    if (((edgeIndex == 0) && (rOffset < 0)) || ((edgeIndex == 2) && (rOffset > 0)))
                    {
                        pt += shapeOfUpper.Vector * sin;
                    }
                    else
                    {
                        pt -= shapeOfUpper.Vector * sin;
                    }

                    points.Add(pt);
                }
            }
        }

        public static int GetDivCountXY(DivideSetting divideSetting, Math.Ellipse shapeOfLower, Math.Ellipse shapeOfUpper)
        {
            // Takes the largest of the four radii, so the widest section decides the ring size
            // used for every ring.
            double maxRadius = shapeOfLower.YRadius;
            double radius;
            if (maxRadius < shapeOfLower.XRadius)
            {
                maxRadius = shapeOfLower.XRadius;
            }
            radius = shapeOfUpper.XRadius;
            if (maxRadius < radius)
            {
                maxRadius = radius;
            }
            radius = shapeOfUpper.YRadius;
            if (maxRadius < radius)
            {
                maxRadius = radius;
            }
            // Rounds up to the next multiple of 4 above the divide count, and at least 4: 30 gives
            // (7 + 1) * 4 = 32 and 32 gives 36. That keeps divCountXY / 2 and divCountXY / 4 whole
            // numbers.
            return (Calc.GetDivideCount(divideSetting, 360, maxRadius) / 4 + 1) * 4;
        }

        public static Math.Mesh CreateMeshSideFace(DivideSetting divideSetting, TypeFlag typeIn, TypeFlag typeOut, double theta, Math.Ellipse shapeOfLower, Math.Ellipse shapeOfPassLower, Math.Ellipse shapeOfBend, Math.Ellipse shapeOfPassUpper, Math.Ellipse shapeOfUpper, Boolean hideShapeOfLower, Boolean hideShapeOfUpper)
        {
            // Vertex rings are stored in this order, each divideCountCircle points long: 0 lower,
            // 1 pass lower, 2 upper, 3 pass upper, then cross sections from 4 on; face indices
            // here and the shading code both rely on these positions.
            const int indexLower = 0;
            const int indexPassLower = 1;
            const int indexUpper = 2;
            const int indexPassUpper = 3;
            const int indexCross = 4;

            // メッシュ属性と構成面の作成
            Math.Mesh mesh = new Math.Mesh();
            PointArray ridgeRight = null;
            PointArray ridgeLeft = null;
            // Any exception inside is logged and replaced by an empty mesh, so callers get a mesh
            // object in every case.
            try
            {
                TypeFlag typeLeft;
                // The sign of theta decides which ridge takes typeIn: non-negative theta gives it
                // to the left (edge 2) ridge and typeOut to the right (edge 0), and negative theta
                // swaps them.
                if (theta >= 0.0)
                {
                    typeLeft = typeIn;
                }
                else
                {
                    typeLeft = typeOut;
                }
                TypeFlag typeRight;
                if (theta < 0.0)
                {
                    typeRight = typeIn;
                }
                else
                {
                    typeRight = typeOut;
                }

                int divideCountCircle = GetDivCountXY(divideSetting, shapeOfLower, shapeOfUpper);
                // Ends that coincide within 0.0001 give an empty mesh with no vertices at all.
                if (shapeOfLower.Center.IsNear(shapeOfUpper.Center, 0.0001))
                {
                    return mesh;
                }

                // Ring 0 comes from the lower ellipse and ring 1 from the pass-lower ellipse; both
                // use the same count, so index i on one ring lines up with index i on the other.
                PointArray points = shapeOfLower.Divide(divideCountCircle);
                for (int i = 0; i < divideCountCircle; i++)
                {
                    mesh.AddVertex((PointF)points[i]);
                }
                points = shapeOfPassLower.Divide(divideCountCircle);
                for (int i = 0; i < divideCountCircle; i++)
                {
                    mesh.AddVertex((PointF)points[i]);
                }

                // When StraightOfLower is 0 the two rings coincide and the straight faces are
                // skipped; the lower outline flag then moves to the first faces of the bend below.
                Boolean isNearShapeLower = shapeOfLower.Center.IsNear(shapeOfPassLower.Center);
                if (!isNearShapeLower)
                {
                    Math.Mesh.FaceEdgeFlags edgeFlags = Math.Mesh.FaceEdgeFlags.None;
                    if (!hideShapeOfLower)
                    {
                        // The flag sits on the first edge of each quad, the one along ring 0:
                        // Visible for a positive Normal.Z, Outline otherwise, and none for a
                        // hidden cap.
                        if (shapeOfLower.Normal.Z > 0.0)
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
                        }
                        else
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Outline;
                        }
                    }
                    for (int i = 0; i < divideCountCircle; i++)
                    {
                        int next;
                        if (i < (divideCountCircle - 1))
                        {
                            next = 1;
                        }
                        else
                        {
                            // Wraps the last quad back to the ring start: with 16 points, i 15
                            // gets next -15 and joins vertex 15 to vertex 0.
                            next = 1 - divideCountCircle;
                        }
                        int startRow = indexLower * divideCountCircle;
                        int endRow = indexPassLower * divideCountCircle;
                        mesh.AddFace((short)(startRow + i), (short)(startRow + next + i), (short)(endRow + next + i), (short)(endRow + i), edgeFlags, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
                    }
                }

                points = shapeOfUpper.Divide(divideCountCircle);
                for (int i = 0; i < divideCountCircle; i++)
                {
                    mesh.AddVertex((PointF)points[i]);
                }
                points = shapeOfPassUpper.Divide(divideCountCircle);
                for (int i = 0; i < divideCountCircle; i++)
                {
                    mesh.AddVertex((PointF)points[i]);
                }

                // Mirrors the lower run for the upper one: quads between rings 3 and 2, the flag
                // on the third edge, which runs along ring 2, and Visible for a negative Normal.Z.
                Boolean isNearShapeUpper = shapeOfUpper.Center.IsNear(shapeOfPassUpper.Center);
                if (!isNearShapeUpper)
                {
                    Math.Mesh.FaceEdgeFlags edgeFlags = Math.Mesh.FaceEdgeFlags.None;
                    if (!hideShapeOfUpper)
                    {
                        if (shapeOfUpper.Normal.Z < 0.0)
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
                        }
                        else
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Outline;
                        }
                    }
                    for (int i = 0; i < divideCountCircle; i++)
                    {
                        int next;
                        if (i < (divideCountCircle - 1))
                        {
                            next = 1;
                        }
                        else
                        {
                            next = 1 - divideCountCircle;
                        }
                        int endRow = indexUpper * divideCountCircle;
                        int startRow = indexPassUpper * divideCountCircle;
                        mesh.AddFace((short)(i + startRow), (short)(next + i + startRow), (short)(next + i + endRow), (short)(i + endRow), Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, edgeFlags, Math.Mesh.FaceEdgeFlags.None);
                    }
                }

                // offsetY is the pass-upper center's distance from the plane through the
                // pass-lower center with YVector as normal, with its sign set by the Valvavan test
                // on the pass direction.
                double offsetY = Plane.GetDistance(shapeOfPassLower.Center, shapeOfPassLower.YVector, shapeOfPassUpper.Center);
                Math.Point passDirection = shapeOfPassUpper.Center - shapeOfPassLower.Center;

                // ｙ寸法の積を見て、ｙ寸法の符合を決めている
                if (0.0 > Math.Point.Valvavan(passDirection, shapeOfPassLower.YVector))
                {
                    offsetY = offsetY * -1;
                }

                // Both centers are pressed into that plane so the ridges are built without the
                // sideways offset; the offset is added back to each cross-section center through
                // GetSinValue below.
                shapeOfBend.Center = Plane.Project(shapeOfPassLower.Center, shapeOfPassLower.YVector, shapeOfBend.Center);
                shapeOfPassUpper.Center = Plane.Project(shapeOfPassLower.Center, shapeOfPassLower.YVector, shapeOfPassUpper.Center);
                // Change in YRadius between the pass sections; besides easing each section's
                // YRadius, its sign steers the ridge cross point and the spline's shift direction.
                double radiusOffset = shapeOfPassUpper.YRadius - shapeOfPassLower.YRadius;
                ridgeRight = new PointArray();
                ridgeLeft = new PointArray();
                double cornerLengthLeft = 0.0;
                double cornerLengthRight = 0.0;

                // isInvertedRight stays true unless the edge-0 step from pass lower to the bend
                // and the step from the bend to pass upper both test non-negative with Valvavan
                // against their section normals; it picks the spline over the arc for a Curve
                // ridge and the midpoint over the bend edge for a Corner ridge.
                Boolean isInvertedRight = true;
                Math.Point directionRightLower = shapeOfBend.get_Edge(0) - shapeOfPassLower.get_Edge(0);
                directionRightLower = directionRightLower.UnitVector();
                if (!(0.0 > Math.Point.Valvavan(shapeOfPassLower.Normal, directionRightLower)))
                {
                    Math.Point directionRightUpper = shapeOfPassUpper.get_Edge(0) - shapeOfBend.get_Edge(0);
                    directionRightUpper = directionRightUpper.UnitVector();
                    if (!(0.0 > Math.Point.Valvavan(shapeOfPassUpper.Normal, directionRightUpper)))
                    {
                        isInvertedRight = false;
                    }
                }

                // The same test on edge 2 decides the left ridge.
                Boolean isInvertedLeft = true;
                Math.Point directionLeftLower = shapeOfBend.get_Edge(2) - shapeOfPassLower.get_Edge(2);
                directionLeftLower = directionLeftLower.UnitVector();
                if (!(0.0 > Math.Point.Valvavan(shapeOfPassLower.Normal, directionLeftLower)))
                {
                    Math.Point directionLeftUpper = shapeOfPassUpper.get_Edge(2) - shapeOfBend.get_Edge(2);
                    directionLeftUpper = directionLeftUpper.UnitVector();
                    if (!(0.0 > Math.Point.Valvavan(shapeOfPassUpper.Normal, directionLeftUpper)))
                    {
                        isInvertedLeft = false;
                    }
                }

                // Set when a Curve ridge's calcValue exceeds baseValue; that ridge then keeps only
                // its two end points.
                Boolean isConvexRight = false;
                Boolean isConvexLeft = false;

                // 右側の尾根線
                switch (typeRight)
                {
                    case TypeFlag.Curve:
                        if (isInvertedRight)
                        {
                            // baseValue and calcValue are either two angles at the bend center or
                            // a radius change and an in-plane distance, picked by the signs of
                            // radiusOffset and theta; their ratio places the cross point.
                            double baseValue;
                            double calcValue;
                            if (radiusOffset < 0.0)
                            {
                                if (theta > 0.0)
                                {
                                    baseValue = Math.Point.Angle(shapeOfPassLower.Center - shapeOfBend.Center, shapeOfPassLower.get_Edge(0) - shapeOfBend.Center);
                                    calcValue = Math.Point.Angle(shapeOfPassLower.Center - shapeOfBend.Center, shapeOfBend.get_Edge(0) - shapeOfBend.Center);
                                }
                                else
                                {
                                    baseValue = System.Math.Abs(radiusOffset);
                                    calcValue = Plane.GetDistance(shapeOfPassLower.get_Edge(0), shapeOfPassLower.Vector, shapeOfPassUpper.get_Edge(0));
                                }
                            }
                            else if (theta > 0.0)
                            {
                                baseValue = Math.Point.Angle(shapeOfPassUpper.Center - shapeOfBend.Center, shapeOfPassUpper.get_Edge(0) - shapeOfBend.Center);
                                calcValue = Math.Point.Angle(shapeOfPassUpper.Center - shapeOfBend.Center, shapeOfBend.get_Edge(0) - shapeOfBend.Center);
                            }
                            else
                            {
                                baseValue = System.Math.Abs(radiusOffset);
                                calcValue = Plane.GetDistance(shapeOfPassUpper.get_Edge(0), shapeOfPassUpper.Vector, shapeOfPassLower.get_Edge(0));
                            }

                            Math.Line ridgeLine = new Math.Line(shapeOfPassUpper.get_Edge(0), shapeOfPassLower.get_Edge(0));
                            Math.Point cross;
                            // With no bend the cross point is simply the middle of the line
                            // between the pass edges.
                            if (Calc.IsNearValue(theta, 0.0))
                            {
                                cross = ridgeLine.Middle;
                            }
                            else
                            {
                                double ratio;
                                // For the right ridge, negative theta maps calcValue / baseValue
                                // into 0 to 0.5 and positive theta into 0.5 to 1: calc 10 and base
                                // 40 give 0.125 or 0.625.
                                if (calcValue > baseValue)
                                {
                                    ratio = 0.0;
                                    isConvexRight = true;
                                }
                                else if (theta < 0.0)
                                {
                                    ratio = calcValue / baseValue * 0.5;
                                }
                                else
                                {
                                    ratio = calcValue / baseValue * 0.5 + 0.5;
                                }
                                // ridgeLine runs from the pass-upper edge to the pass-lower edge;
                                // a non-negative radiusOffset uses 1 - ratio, so 0.625 becomes
                                // Lerp(0.375).
                                if (radiusOffset < 0.0)
                                {
                                    cross = ridgeLine.Lerp(ratio);
                                }
                                else
                                {
                                    cross = ridgeLine.Lerp(1.0 - ratio);
                                }
                            }
                            if (!isConvexRight)
                            {
                                AddRidgeSpline(divideSetting, 0, radiusOffset, ref ridgeRight, shapeOfPassLower, cross, shapeOfPassUpper);
                            }
                        }
                        else
                        {
                            // A non-inverted Curve ridge becomes a fillet arc from GetRidgeArc,
                            // divided into twice the count found for the summed center distances
                            // of the two legs.
                            Math.Arc ridgeArc = GetRidgeArc(true, theta, shapeOfPassLower, shapeOfBend, shapeOfPassUpper);
                            int divideCountArc = Calc.GetDivideCount(divideSetting, 180.0, shapeOfPassLower.Center.Distance(shapeOfBend.Center) + shapeOfPassUpper.Center.Distance(shapeOfBend.Center));
                            ridgeRight = ridgeArc.Divide(divideCountArc * 2);
                        }
                        break;
                    case TypeFlag.Corner:
                        {
                            // cornerLengthRight is the ridge length from the pass-lower edge to
                            // the bend edge; the cross-section loops snap one section onto it so a
                            // section lies exactly at the corner.
                            Math.Point bendEdge = shapeOfBend.get_Edge(0);
                            Math.Point lowerEdge = shapeOfPassLower.get_Edge(0);
                            cornerLengthRight = lowerEdge.Distance(bendEdge);
                            if (!isInvertedRight)
                            {
                                ridgeRight.Add(shapeOfBend.get_Edge(0));
                            }
                            else
                            {
                                // An inverted corner uses the middle of the two pass edges in
                                // place of the bend edge, and zeroing the corner length turns the
                                // snapping off.
                                Math.Point middle = (shapeOfPassLower.get_Edge(0) + shapeOfPassUpper.get_Edge(0)) / 2.0;
                                ridgeRight.Add(middle);
                                cornerLengthRight = 0.0;
                            }
                        }
                        break;
                }
                // Every ridge, whatever its type, is framed by the pass-lower and pass-upper edge
                // points; a Straight ridge or a convex Curve ridge consists of just these two.
                ridgeRight.Insert(0, shapeOfPassLower.get_Edge(0));
                ridgeRight.Add(shapeOfPassUpper.get_Edge(0));

                // 左側の尾根線
                switch (typeLeft)
                {
                    // The left ridge mirrors the right one on edge 2, with the theta tests in the
                    // base/calc choice and in the 0 to 0.5 mapping swapped.
                    case TypeFlag.Curve:
                        if (isInvertedLeft)
                        {
                            double baseValue;
                            double calcValue;
                            if (radiusOffset < 0.0)
                            {
                                if (theta > 0.0)
                                {
                                    baseValue = System.Math.Abs(radiusOffset);
                                    calcValue = Plane.GetDistance(shapeOfPassLower.get_Edge(2), shapeOfPassLower.Vector, shapeOfPassUpper.get_Edge(2));
                                }
                                else
                                {
                                    baseValue = Math.Point.Angle(shapeOfPassLower.Center - shapeOfBend.Center, shapeOfPassLower.get_Edge(2) - shapeOfBend.Center);
                                    calcValue = Math.Point.Angle(shapeOfPassLower.Center - shapeOfBend.Center, shapeOfBend.get_Edge(2) - shapeOfBend.Center);
                                }
                            }
                            else if (theta > 0.0)
                            {
                                baseValue = System.Math.Abs(radiusOffset);
                                calcValue = Plane.GetDistance(shapeOfPassUpper.get_Edge(2), shapeOfPassUpper.Vector, shapeOfPassLower.get_Edge(2));
                            }
                            else
                            {
                                baseValue = Math.Point.Angle(shapeOfPassUpper.Center - shapeOfBend.Center, shapeOfPassUpper.get_Edge(2) - shapeOfBend.Center);
                                calcValue = Math.Point.Angle(shapeOfPassUpper.Center - shapeOfBend.Center, shapeOfBend.get_Edge(2) - shapeOfBend.Center);
                            }

                            Math.Line ridgeLine = new Math.Line(shapeOfPassUpper.get_Edge(2), shapeOfPassLower.get_Edge(2));
                            Math.Point cross;
                            if (Calc.IsNearValue(theta, 0.0))
                            {
                                cross = ridgeLine.Middle;
                            }
                            else
                            {
                                double ratio;
                                if (calcValue > baseValue)
                                {
                                    ratio = 0.0;
                                    isConvexLeft = true;
                                }
                                else if (theta > 0.0)
                                {
                                    ratio = calcValue / baseValue * 0.5;
                                }
                                else
                                {
                                    ratio = calcValue / baseValue * 0.5 + 0.5;
                                }
                                if (radiusOffset < 0.0)
                                {
                                    cross = ridgeLine.Lerp(ratio);
                                }
                                else
                                {
                                    cross = ridgeLine.Lerp(1.0 - ratio);
                                }
                            }
                            if (!isConvexLeft)
                            {
                                AddRidgeSpline(divideSetting, 2, radiusOffset, ref ridgeLeft, shapeOfPassLower, cross, shapeOfPassUpper);
                            }
                        }
                        else
                        {
                            Math.Arc ridgeArc = GetRidgeArc(false, theta, shapeOfPassLower, shapeOfBend, shapeOfPassUpper);
                            int divideCountArc = Calc.GetDivideCount(divideSetting, 180.0, shapeOfPassLower.Center.Distance(shapeOfBend.Center) + shapeOfPassUpper.Center.Distance(shapeOfBend.Center));
                            ridgeLeft = ridgeArc.Divide(divideCountArc * 2);
                        }
                        break;
                    case TypeFlag.Corner:
                        {
                            Math.Point bendEdge = shapeOfBend.get_Edge(2);
                            Math.Point lowerEdge = shapeOfPassLower.get_Edge(2);
                            cornerLengthLeft = lowerEdge.Distance(bendEdge);
                            if (!isInvertedLeft)
                            {
                                ridgeLeft.Add(shapeOfBend.get_Edge(2));
                            }
                            else
                            {
                                Math.Point middle = (shapeOfPassLower.get_Edge(2) + shapeOfPassUpper.get_Edge(2)) / 2.0;
                                ridgeLeft.Add(middle);
                                cornerLengthLeft = 0.0;
                            }
                        }
                        break;
                }
                ridgeLeft.Insert(0, shapeOfPassLower.get_Edge(2));
                ridgeLeft.Add(shapeOfPassUpper.get_Edge(2));

                // The cross-section count comes from a quarter of the longer ridge, passed to
                // GetDivideCount with 180 degrees.
                double lengthRight = ridgeRight.GetTotalLength();
                double lengthLeft = ridgeLeft.GetTotalLength();
                double maxLength;
                if (lengthRight > lengthLeft)
                {
                    maxLength = lengthRight * 0.25;
                }
                else
                {
                    maxLength = lengthLeft * 0.25;
                }
                int divideCountCross = Calc.GetDivideCount(divideSetting, 180.0, maxLength);

                // 断面中心の累積長さ
                double totalLength = 0.0;
                // Holds the cumulative center-path length at each step; only indices 0 to
                // divideCountCross + 1 are filled.
                double[] lengths = new double[divideCountCross + 4];
                Math.Point prevCenter = shapeOfPassLower.Center;
                Boolean checkLeft = 0.0 < cornerLengthLeft;
                Boolean checkRight = 0.0 < cornerLengthRight;
                // Pass one walks both ridges in equal fractions of their own lengths and sums the
                // distances between successive section centers, ending at the pass-upper center,
                // so GetSinValue can later ease by path length rather than by step count.
                for (int i = 0; i <= divideCountCross + 1; i++)
                {
                    Math.Point center;
                    if (i < divideCountCross + 1)
                    {
                        double count = divideCountCross;
                        double pitchRight = lengthRight / count;
                        double position = i;
                        double positionRight = position * pitchRight;
                        if (checkRight)
                        {
                            // Snaps to the corner once, at the first step within half a pitch of
                            // it: lengthRight 120 over 6 steps (pitch 20) with a corner at 47
                            // snaps step 2, since 40 + 10 reaches 47, to exactly 47.
                            if ((pitchRight * 0.5) + positionRight >= cornerLengthRight || Calc.IsNearValue(positionRight, cornerLengthRight))
                            {
                                positionRight = cornerLengthRight;
                                checkRight = false;
                            }
                        }
                        double pitchLeft = lengthLeft / count;
                        double positionLeft = pitchLeft * position;
                        if (checkLeft)
                        {
                            if ((pitchLeft * 0.5) + positionLeft >= cornerLengthLeft || Calc.IsNearValue(positionLeft, cornerLengthLeft))
                            {
                                positionLeft = cornerLengthLeft;
                                checkLeft = false;
                            }
                        }
                        Math.Point pointLeft = ridgeLeft.GetLengthPoint(positionLeft);
                        // The center is the midpoint of the two ridge points found at those
                        // lengths.
                        center = (ridgeRight.GetLengthPoint(positionRight) + pointLeft) / 2.0;
                    }
                    else
                    {
                        center = shapeOfPassUpper.Center;
                    }
                    totalLength = prevCenter.Distance(center) + totalLength;
                    lengths[i] = totalLength;
                    prevCenter = center;
                }

                // 断面楕円の作成
                int addedCount = 0;
                // Pass two repeats the same walk and snapping, so each section matches the center
                // whose length was recorded for it.
                checkLeft = 0.0 < cornerLengthLeft;
                checkRight = 0.0 < cornerLengthRight;
                for (int i = 1; i < divideCountCross; i++)
                {
                    Boolean isCorner = false;
                    double count = divideCountCross;
                    double pitchRight = lengthRight / count;
                    double position = i;
                    double positionRight = position * pitchRight;
                    if (checkRight)
                    {
                        if ((pitchRight * 0.5) + positionRight >= cornerLengthRight || Calc.IsNearValue(positionRight, cornerLengthRight))
                        {
                            positionRight = cornerLengthRight;
                            checkRight = false;
                            // With a divide setting the snapped section is added twice; addedCount
                            // grows so the face loops below also cover the extra ring.
                            if (divideSetting != null)
                            {
                                isCorner = true;
                            }
                        }
                    }
                    double pitchLeft = lengthLeft / count;
                    double positionLeft = position * pitchLeft;
                    if (checkLeft)
                    {
                        if ((pitchLeft * 0.5) + positionLeft >= cornerLengthLeft || Calc.IsNearValue(positionLeft, cornerLengthLeft))
                        {
                            positionLeft = cornerLengthLeft;
                            checkLeft = false;
                            if (divideSetting != null)
                            {
                                isCorner = true;
                            }
                        }
                    }
                    Math.Point pointRight = ridgeRight.GetLengthPoint(positionRight);
                    Math.Point pointLeft = ridgeLeft.GetLengthPoint(positionLeft);
                    double length = lengths[i];

                    Math.Ellipse section = new Math.Ellipse();
                    section.Center = (pointRight + pointLeft) / 2.0;
                    // The sideways offset comes back here, eased by path length, so offsetY 40
                    // reaches 20 at half the total center-path length.
                    section.Center += shapeOfPassLower.YVector * GetSinValue(offsetY, length, totalLength);
                    Math.Point sectionVector = pointRight - pointLeft;
                    section.Vector = sectionVector.UnitVector();
                    // The section normal is its x vector turned 90 degrees about -YVector, the
                    // same rule ShapeOfBend uses.
                    Matrix mat = Matrix.RotationV(-shapeOfPassLower.YVector, 90);
                    section.Normal = section.Vector * mat;
                    // XRadius spans half the gap between the ridges, while YRadius eases from the
                    // pass-lower YRadius by radiusOffset along the path.
                    section.XRadius = pointLeft.Distance(pointRight) * 0.5;
                    section.YRadius = shapeOfPassLower.YRadius;
                    section.YRadius = GetSinValue(radiusOffset, length, totalLength) + section.YRadius;
                    mesh.AddVertex(section.Divide(divideCountCircle));
                    if (isCorner)
                    {
                        mesh.AddVertex(section.Divide(divideCountCircle));
                        addedCount++;
                    }
                }
                // From here on, divideCountCross - 1 is the number of cross-section rings,
                // duplicates included.
                divideCountCross = divideCountCross + addedCount;

                // 下部通過面から最初の断面までの面
                int fromRow = indexPassLower * divideCountCircle;
                // The first band joins ring 1 to ring 4 with two triangles per step, each written
                // as a quad whose last two indices repeat the apex.
                int toRow = indexCross * divideCountCircle;
                for (int i = 0; i < divideCountCircle; i++)
                {
                    Math.Mesh.FaceEdgeFlags edgeFlags = Math.Mesh.FaceEdgeFlags.None;
                    // The lower outline lands here only when the lower straight faces were
                    // skipped, on the edge that runs along ring 1.
                    if (!hideShapeOfLower && isNearShapeLower)
                    {
                        if (shapeOfLower.Normal.Z > 0.0)
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
                        }
                        else
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Outline;
                        }
                    }
                    int next;
                    if (i < (divideCountCircle - 1))
                    {
                        next = 1;
                    }
                    else
                    {
                        next = 1 - divideCountCircle;
                    }
                    int apex = i + toRow;
                    int offset = next + i;
                    int fromNext = fromRow + offset;
                    mesh.AddFace((short)(i + fromRow), (short)fromNext, (short)apex, (short)apex, edgeFlags, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
                    mesh.AddFace((short)fromNext, (short)(toRow + offset), (short)apex, (short)apex, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
                }

                // 断面同士の面
                for (int row = 0; row < divideCountCross - 2; row++)
                {
                    // divideCountCross - 2 bands join the divideCountCross - 1 section rings, ring
                    // 4 + row to ring 5 + row.
                    for (int i = 0; i < divideCountCircle; i++)
                    {
                        int rowStart = (row + indexCross) * divideCountCircle;
                        int next;
                        if (i < (divideCountCircle - 1))
                        {
                            next = 1;
                        }
                        else
                        {
                            next = 1 - divideCountCircle;
                        }
                        int current = rowStart + i;
                        int upper = current + divideCountCircle;
                        int currentNext = next + rowStart + i;
                        // Two triangles per step: this vertex, its neighbor and the vertex above,
                        // then the neighbor, the vertex above it and that same vertex above.
                        mesh.AddFace((short)current, (short)currentNext, (short)upper, (short)upper, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
                        mesh.AddFace((short)currentNext, (short)(currentNext + divideCountCircle), (short)upper, (short)upper, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
                    }
                }

                // 最後の断面から上部通過面までの面
                fromRow = (divideCountCross + indexCross - 2) * divideCountCircle;
                // The last band starts at the last section ring, 4 + (divideCountCross - 1) - 1,
                // and ends at ring 3; five section rings on rings 4 to 8 make it start at ring 8.
                toRow = indexPassUpper * divideCountCircle;
                for (int i = 0; i < divideCountCircle; i++)
                {
                    Math.Mesh.FaceEdgeFlags edgeFlags = Math.Mesh.FaceEdgeFlags.None;
                    // The upper outline lands here when the upper straight faces were skipped, on
                    // the second triangle's second edge, which runs along ring 3.
                    if (!hideShapeOfUpper && isNearShapeUpper)
                    {
                        if (shapeOfUpper.Normal.Z < 0.0)
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
                        }
                        else
                        {
                            edgeFlags = Math.Mesh.FaceEdgeFlags.Outline;
                        }
                    }
                    int next;
                    if (i < (divideCountCircle - 1))
                    {
                        next = 1;
                    }
                    else
                    {
                        next = 1 - divideCountCircle;
                    }
                    int apex = i + toRow;
                    int offset = next + i;
                    int fromNext = fromRow + offset;
                    mesh.AddFace((short)(i + fromRow), (short)fromNext, (short)apex, (short)apex, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
                    mesh.AddFace((short)fromNext, (short)(toRow + offset), (short)apex, (short)apex, Math.Mesh.FaceEdgeFlags.None, edgeFlags, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged, and the partly built mesh is replaced by an empty
                // one.
                Application.Message.Debug(string.Format("CylinderVarious::CreateMeshSideFaceでエラー!{0}", ex.Message));
                mesh = new Math.Mesh();
            }

            return mesh;
        }

        /// <summary>
        /// 主な作成メソッド
        /// </summary>
        /// <param name="divideSetting"></param>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // Gathers the derived sections and the type pair in the same order as the draw paths,
            // the TypeIn value first, and delegates to the static overload.
            Math.Ellipse ellipseOfUpper = this.ShapeOfUpper;
            Math.Ellipse ellipseOfPassUpper = this.ShapeOfPassUpper;
            Math.Ellipse shapeOfBend = this.ShapeOfBend;
            Math.Ellipse ellipseOfPassLower = this.ShapeOfPassLower;
            TypeFlag typeTop;
            TypeFlag kind = this.Type;
            switch (kind)
            {
                case TypeFlag.Curve:
                case TypeFlag.StraightCurve:
                case TypeFlag.CornerCurve:
                    typeTop = TypeFlag.Curve;
                    break;
                case TypeFlag.CurveCorner:
                case TypeFlag.StraightCorner:
                case TypeFlag.Corner:
                    typeTop = TypeFlag.Corner;
                    break;
                case TypeFlag.CurveStraight:
                case TypeFlag.Straight:
                case TypeFlag.CornerStraight:
                    typeTop = TypeFlag.Straight;
                    break;
                default:
                    typeTop = TypeFlag.Curve;
                    break;
            }

            TypeFlag typeBottom;
            switch (kind)
            {
                case TypeFlag.Curve:
                case TypeFlag.CurveCorner:
                case TypeFlag.CurveStraight:
                    typeBottom = TypeFlag.Curve;
                    break;
                case TypeFlag.Straight:
                case TypeFlag.StraightCorner:
                case TypeFlag.StraightCurve:
                    typeBottom = TypeFlag.Straight;
                    break;
                case TypeFlag.Corner:
                case TypeFlag.CornerStraight:
                case TypeFlag.CornerCurve:
                    typeBottom = TypeFlag.Corner;
                    break;
                default:
                    typeBottom = TypeFlag.Curve;
                    break;
            }
            return CreateMesh(divideSetting, typeBottom, typeTop, this.Theta, this.ShapeOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper);
        }

        public static Math.Mesh CreateMesh(DivideSetting divideSetting, TypeFlag typeIn, TypeFlag typeOut, double theta, Math.Ellipse shapeOfLower, Math.Ellipse shapeOfPassLower, Math.Ellipse shapeOfBend, Math.Ellipse shapeOfPassUpper, Math.Ellipse shapeOfUpper, Boolean hideShapeOfLower, Boolean hideShapeOfUpper)
        {
            // Adds the two caps to the side mesh as triangle fans; divCountXY has to match the
            // ring size CreateMeshSideFace used, which holds because both compute it from the same
            // arguments.
            int divCountXY = GetDivCountXY(divideSetting, shapeOfLower, shapeOfUpper);
            Math.Mesh mesh = CreateMeshSideFace(divideSetting, typeIn, typeOut, theta, shapeOfLower, shapeOfPassLower, shapeOfBend, shapeOfPassUpper, shapeOfUpper, hideShapeOfLower, hideShapeOfUpper);

            // 下面
            Math.Mesh.FaceEdgeFlags edgeFlags = !hideShapeOfLower ? Math.Mesh.FaceEdgeFlags.Visible : Math.Mesh.FaceEdgeFlags.None;
            // The lower cap's center vertex goes after all side vertices, and its fan uses ring 0,
            // indices 0 to divCountXY - 1.
            short lowerCenterIndex = (short)mesh.Vertexs.Count;
            mesh.AddVertex((PointF)shapeOfLower.Center);
            for (int i = 0; i < divCountXY; i++)
            {
                int next;
                if (i < divCountXY - 1)
                {
                    next = 1;
                }
                else
                {
                    next = 1 - divCountXY;
                }
                // The winding runs next then current, the reverse of the upper fan below, so the
                // two caps face opposite ways.
                mesh.AddFace((short)(next + i), (short)i, lowerCenterIndex, lowerCenterIndex, edgeFlags, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
            }

            // 上面
            edgeFlags = !hideShapeOfUpper ? Math.Mesh.FaceEdgeFlags.Visible : Math.Mesh.FaceEdgeFlags.None;
            // The upper cap's center follows the lower one, and its fan uses ring 2, starting at
            // index 2 * divCountXY.
            short upperCenterIndex = (short)mesh.Vertexs.Count;
            mesh.AddVertex((PointF)shapeOfUpper.Center);
            int upperStart = divCountXY * 2;
            for (int i = 0; i < divCountXY; i++)
            {
                int next;
                if (i < divCountXY - 1)
                {
                    next = 1;
                }
                else
                {
                    next = 1 - divCountXY;
                }
                mesh.AddFace((short)(i + upperStart), (short)(next + i + upperStart), upperCenterIndex, upperCenterIndex, edgeFlags, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
            }
            return mesh;
        }

        /// <summary>
        /// Builds a closed mesh for hiding, grown by gap: radii rise by gap, the lower center steps
        /// back gap along the normal and both straight runs lengthen by gap, so each end reaches
        /// gap further while the pass sections and the bend center stay in place; gap 0 gives the
        /// plain shape.
        /// </summary>
        public Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface, double gap)
        {
            CylinderVarious cylinder = Clone() as CylinderVarious;
            if (drawingSurface != null)
            {
                Matrix mat = drawingSurface.TransformMatrix;
                cylinder.Rotate(mat);
                cylinder.Scale(drawingSurface.TransformScale);
            }
            Math.Point pt0 = cylinder.ShapeOfLower.Normal * gap;
            cylinder.ShapeOfLower.Center -= pt0;
            cylinder.ShapeOfLower.YRadius += gap;
            cylinder.ShapeOfLower.XRadius += gap;
            cylinder.YRadiusOfUpper += gap;
            cylinder.XRadiusOfUpper += gap;
            cylinder.StraightOfLower += gap;
            cylinder.StraightOfUpper += gap;

            Math.Ellipse ellipseOfLower = cylinder.ShapeOfLower;
            Math.Ellipse ellipseOfPassLower = cylinder.ShapeOfPassLower;
            Math.Ellipse ellipseOfPassUpper = cylinder.ShapeOfPassUpper;
            Math.Ellipse ellipseOfUpper = cylinder.ShapeOfUpper;
            Math.Ellipse shapeOfBend = cylinder.ShapeOfBend;
            double theta = Theta;
            TypeFlag typeTop;
            TypeFlag typeBottom;

            TypeFlag kind = Type;
            // With non-negative theta, typeTop takes the TypeIn value and typeBottom the TypeOut
            // value, and negative theta swaps them; passed as typeIn = typeTop, this combines with
            // CreateMeshSideFace's own sign swap so the left ridge gets the TypeIn value and the
            // right ridge the TypeOut value for either sign of theta.
            if (theta >= 0)
            {
                switch (kind)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.CurveCorner:
                    case TypeFlag.CurveStraight:
                        typeTop = TypeFlag.Curve;

                        break;
                    case TypeFlag.Straight:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.StraightCurve:
                        typeTop = TypeFlag.Straight;
                        break;
                    case TypeFlag.Corner:
                    case TypeFlag.CornerStraight:
                    case TypeFlag.CornerCurve:
                        typeTop = TypeFlag.Corner;
                        break;
                    default:
                        typeTop = TypeFlag.Curve;
                        break;
                }
            }
            else
            {
                switch (kind)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.StraightCurve:
                    case TypeFlag.CornerCurve:
                        typeTop = TypeFlag.Curve;

                        break;
                    case TypeFlag.CurveCorner:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.Corner:
                        typeTop = TypeFlag.Corner;
                        break;
                    case TypeFlag.CurveStraight:
                    case TypeFlag.Straight:
                    case TypeFlag.CornerStraight:
                        typeTop = TypeFlag.Straight;
                        break;
                    default:
                        typeTop = TypeFlag.Curve;
                        break;
                }
            }

            if (theta < 0)
            {
                switch (kind)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.CurveCorner:
                    case TypeFlag.CurveStraight:
                        typeBottom = TypeFlag.Curve;

                        break;
                    case TypeFlag.Straight:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.StraightCurve:
                        typeBottom = TypeFlag.Straight;
                        break;
                    case TypeFlag.Corner:
                    case TypeFlag.CornerStraight:
                    case TypeFlag.CornerCurve:
                        typeBottom = TypeFlag.Corner;
                        break;
                    default:
                        typeBottom = TypeFlag.Curve;
                        break;
                }
            }
            else
            {
                switch (kind)
                {
                    case TypeFlag.Curve:
                    case TypeFlag.StraightCurve:
                    case TypeFlag.CornerCurve:
                        typeBottom = TypeFlag.Curve;

                        break;
                    case TypeFlag.CurveCorner:
                    case TypeFlag.StraightCorner:
                    case TypeFlag.Corner:
                        typeBottom = TypeFlag.Corner;
                        break;
                    case TypeFlag.CurveStraight:
                    case TypeFlag.Straight:
                    case TypeFlag.CornerStraight:
                        typeBottom = TypeFlag.Straight;
                        break;
                    default:
                        typeBottom = TypeFlag.Curve;
                        break;
                }
            }
            Boolean hideUpper = HideShapeOfUpper;
            Boolean hideLower = HideShapeOfLower;
            // Meshes with the default divide setting, whatever setting other callers use.
            Math.Mesh result = CylinderVarious.CreateMesh(Calc.DefaultDivideSetting, typeTop, typeBottom, theta, ellipseOfLower, ellipseOfPassLower, shapeOfBend, ellipseOfPassUpper, ellipseOfUpper, hideLower, hideUpper);

            return result;

        }

        #endregion

        #region Clone/Copy

        public override Primitive Clone()
        {
            // A fresh instance filled through Copy, so Clone carries exactly the fields Copy
            // copies.
            CylinderVarious c = new CylinderVarious();
            c.Copy(this);
            return c;
        }

        public override void Copy(Primitive sourcePrimitive)
        {
            // Base fields are copied first; a source of any other type contributes only those.
            base.Copy(sourcePrimitive);
            CylinderVarious source = sourcePrimitive as CylinderVarious;
            if (source != null)
            {
                PenColor = source.PenColor;
                PenWidth = source.PenWidth;
                PenPattern = source.PenPattern;

                HatchStyle = source.HatchStyle;
                HatchPitch = source.HatchPitch;
                HatchWidth = source.HatchWidth;
                CGColor = source.CGColor;

                Type = source.Type;
                ShapeOfLower = source.ShapeOfLower;
                XRadiusOfUpper = source.XRadiusOfUpper;
                YRadiusOfUpper = source.YRadiusOfUpper;
                OffsetOfYVector = source.OffsetOfYVector;
                Theta = source.Theta;
                DeflectionOfLower = source.DeflectionOfLower;
                DeflectionOfUpper = source.DeflectionOfUpper;
                StraightOfLower = source.StraightOfLower;
                StraightOfUpper = source.StraightOfUpper;
                HideShapeOfLower = source.HideShapeOfLower;
                HideShapeOfUpper = source.HideShapeOfUpper;
            }
        }

        #endregion

        #endregion
    }

}
