/*
 * Holds the shape data of a pillar entity and derives its 3D corner, edge and axis points from it.
 * Each stored value sits in a private field behind a setter that calls Backup before overwriting
 * it, and skips the call when the value is unchanged; length setters round through
 * Calc.RoundEntity first. The lower face is built from BasePoint, the unit directions Vector and
 * YVector, Width and Height. The upper face is that face lifted by Normal * Depth plus a width or
 * height offset, then, for sloped shapes, partly projected onto a cut plane whose normal is
 * CutVector. Cylinder shapes read points off the lower and upper ellipses instead, and the
 * get_OnLine methods interpolate along the resulting edges.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 謚倶ｻ倥＞迥ｶ
    /// </summary>
    [Serializable]
    public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
    {
        public APillar()
        {
        }

        /// <summary>
        /// Backing field for Type; the setter below seeds default thicknesses before this field
        /// changes.
        /// </summary>
        PillarType type;

        /// <summary>
        /// 謚倶ｻ倥＞迥ｶ迥ｶ諷具ｼ・-謗ｲ陦ｨ遉ｺ, 1-謷ｷ陦ｨ遉ｺ)
        /// </summary>
        public PillarType Type
        {
            get
            {
                return type;
            }
            set
            {
                // Re-selecting the current type does nothing: no Backup call and no thickness
                // seeding.
                if (value != type)
                {
                    // Backup runs once, before the seeding assignments and before type changes, so
                    // it sees the entity exactly as it was under the old type.
                    Backup();


                    // 遉ｺ驥丞､画峩縺ｧ縺阪ｋ謚倶ｻ倥＞迥ｶ縺ｮ蜃ｺ迴ｾ譎ゅ・蛻晄悄蛟､繧剃ｸ主ｮ壹・蟒ｺ縺賂ｺ
                    if (value == PillarType.HType)
                    {
                        // Seeds only fill values still at zero. A pillar switched to HType with
                        // WebThickness 12 keeps 12, and only a zero FlangeThickness becomes 37.
                        // Values set under one type are never reset, so they survive switching
                        // away and back.
                        if (WebThickness == 0)
                        {
                            WebThickness = 19;
                        }
                        if (FlangeThickness == 0)
                        {
                            FlangeThickness = 37;
                        }
                    }
                    else if (value == PillarType.OType)
                    {
                        // Same zero-only rule for OType: an existing Thickness is kept and a zero
                        // one becomes 20.
                        if (Thickness == 0)
                        {
                            Thickness = 20;
                        }
                    }

                    // Assigned last, so the seeding assignments above run while type still holds
                    // the old value.
                    type = value;
                }
            }
        }

        string baseFloorName;

        /// <summary>
        /// Centre of the lower face. Every lower corner and CenterPointOfLower derive from it, and
        /// the two interval setters shift its Z directly.
        /// </summary>
        ValleLia.Math.Point basePoint;

        /// <summary>
        /// 謚倶ｻ倥＞迥ｶ諠・ｱ縺ｮ蝓ｺ貅也せ繝輔Ο繧｢蜷阪ｒ蜿門ｾ励☆繧区橿蜑凌ointInfo
        /// 豌ｴ蟷ｳ譁ｹ蜷代↑縺ｩ蝓ｺ貅門ｱ､縺溘ｒ譛ｪ閠・焚縺ｮ蛟､縺ｪ繧牙・蛯吶＠縺ｦ謖・ｮ壹☆繧俳oint
        /// </summary>
        public override ValleLia.Math.Point BasePoint
        {
            get
            {
                return basePoint;
            }
            set
            {
                // Assigning an equal point returns early, so Backup records nothing for a no-op
                // assignment.
                if (basePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                basePoint = value;
            }
        }


        /// <summary>
        /// Extrusion direction. The upper face lies Normal * Depth away from the lower one, and
        /// Normal also enters the YVector cross product.
        /// </summary>
        ValleLia.Math.Point normal;

        /// <summary>
        /// 豕慕ｷ壹・繧ｯ繝医Ν
        /// </summary>
        public ValleLia.Math.Point Normal
        {
            get
            {
                return normal;
            }
            set
            {
                if (normal == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                normal = value;
            }
        }

        /// <summary>
        /// Width direction of the cross-section. The left and right lower points lie half a Width
        /// along it, on either side of BasePoint.
        /// </summary>
        ValleLia.Math.Point vector;

        /// <summary>
        /// 譁ｹ蜷代・繧ｯ繝医Ν
        /// </summary>
        public ValleLia.Math.Point Vector
        {
            get
            {
                return vector;
            }
            set
            {
                if (vector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                vector = value;
            }
        }

        ValleLia.Math.Point cutVector;

        /// <summary>
        /// Y譁ｹ蜷・
        /// </summary>
        public ValleLia.Math.Point YVector
        {
            get
            {
                // Recomputed on every read from Normal and Vector, so it follows changes to
                // either. With Cross as a × b, Normal (0,0,1) and Vector (1,0,0) give (0,1,0).
                ValleLia.Math.Point yVector = ValleLia.Math.Point.Cross(Normal, Vector);
                // Normalised because the raw cross product shrinks with the angle between Normal
                // and Vector. This way Height * 0.5 and OffsetOfHeight stay true lengths along
                // YVector.
                ValleLia.Math.Point result = yVector.UnitVector();
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Width, Height, Depth and both offsets share one setter pattern: round, compare, then
        /// Backup and assign.
        /// </summary>
        double width;

        /// <summary>
        /// 蟷・
        /// </summary>
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                // Rounding comes before the comparison. Otherwise a change that vanishes after
                // rounding would still trigger Backup.
                value = Calc.RoundEntity(value);
                if (value != width)
                {
                    Backup();
                    width = value;
                }
            }
        }

        double height;

        /// <summary>
        /// 鬮倥＆
        /// </summary>
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != height)
                {
                    Backup();
                    height = value;
                }
            }
        }

        /// <summary>
        /// Distance from the lower to the upper face along Normal. It feeds IntervalFromTop and
        /// every upper-face point.
        /// </summary>
        double depth;

        /// <summary>
        /// 豺ｱ縺・
        /// </summary>
        public double Depth
        {
            get
            {
                return depth;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != depth)
                {
                    Backup();
                    depth = value;
                }
            }
        }

        /// <summary>
        /// Shift of the upper face along Vector. The width-sloped branches add it, together with
        /// Normal * Depth, to the lower corners.
        /// </summary>
        double offsetOfWidth;

        /// <summary>
        /// 蟷・婿蜷代・蜊願｣懷縺九ｉ縺ｮ繧ｪ繝輔そ繝・ヨ[mm]
        /// </summary>
        public double OffsetOfWidth
        {
            get
            {
                return offsetOfWidth;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != offsetOfWidth)
                {
                    Backup();
                    offsetOfWidth = value;
                }
            }
        }

        /// <summary>
        /// Shift of the upper face along YVector, used the same way in the height-sloped branches.
        /// </summary>
        double offsetOfHeight;

        /// <summary>
        /// 鬮倩ｷ嶺婿蜷代・蜊願｣懷縺九ｉ縺ｮ繧ｪ繝輔そ繝・ヨ[mm]
        /// </summary>
        public double OffsetOfHeight
        {
            get
            {
                return offsetOfHeight;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != offsetOfHeight)
                {
                    Backup();
                    offsetOfHeight = value;
                }
            }
        }

        /// <summary>
        /// 荳矩擇縺矩ｫ倥＆[mm]繧貞叙蠕・☆繧・
        /// 荳矩擇蠎ｧ讓呻ｼ砂asePoint.Z 縺ｨ蠎雁捷譌・ｸｯ菴咲ｽｮ縺ｨ縺ｮ陲ｫ隕・・逧・↑蟾ｮ蛻・ｒ隕九ｋ縺溘ａ菴ｿ逕ｨ縺吶ｋ蛟､
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                ValleLia.Math.Point point = BasePoint;
                // Only BasePoint.Z and the floor name are passed, so the horizontal position has
                // no effect on the reported height.
                double height = FloorHeightSetting.GetReviceHeightFromFloor(point.Z, BaseFloorName);
                GC.KeepAlive(this);
                return height;
            }
            set
            {
                // Unlike the other setters there is no equality check, so Backup runs even when
                // the requested interval equals the current one.
                value = Calc.RoundEntity(value);
                Backup();
                // The current interval is read before Z changes, and the gap is added to Z.
                // Example: if the getter reports 300 and 450 is assigned, Z rises by 150.
                double difference = value - IntervalFromBottom;
                // Writes the field rather than the BasePoint setter, so Backup is not called a
                // second time. Only Z moves, so the plan position is kept.
                basePoint.Z = basePoint.Z + difference;
            }
        }

        /// <summary>
        /// 鬆らｫｯ謚倶ｻ倥＞迥ｶ縺ｮ荳矩擇縺九ｉ鬆らｫｯ謚倶ｻ倥＞迥ｶ縺ｾ縺ｧ縺ｮ鬮倥＆ 鬆らｫｯ謚倶ｻ倥＞迥ｶ縺ｮ蠎雁捷譌・ｸｯ菴咲ｽｮ縺ｨ陲ｫ隕・・逧・↑蟾ｮ蛻・ｒ隕九ｋ縺溘ａ菴ｿ逕ｨ縺吶ｋ蛟､
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                // The top point is the lower centre moved Depth along Normal. Example: BasePoint Z
                // 0, Normal (0,0,1) and Depth 3000 give a top Z of 3000. The local basePoint
                // shadows the field only inside this getter.
                ValleLia.Math.Point verticalOffset = Normal * Depth;
                ValleLia.Math.Point basePoint = BasePoint + verticalOffset;
                double height = FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, BaseFloorName);
                GC.KeepAlive(this);
                return height;
            }
            set
            {
                value = Calc.RoundEntity(value);
                Backup();
                // The whole pillar moves: BasePoint.Z shifts by the difference and Depth is left
                // as is. Example: top reported at 3000 and 3200 assigned raises Z by 200.
                double difference = value - IntervalFromTop;
                // Here basePoint is the field again, since the getter's local of the same name is
                // not in scope.
                basePoint.Z = basePoint.Z + difference;
            }
        }

        double webThickness;

        double flangeThickness;

        bool haveBrokenLine;

        bool resistCover;

        ResistCoverSetting resistCoverSetting;

        double thickness;

        /// <summary>
        /// Both envelope flags return true unconditionally for this entity.
        /// </summary>
        public override bool CanManualEnvelope
        {
            get
            {
                return true;
            }
        }

        public override bool CanAutoEnvelope
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Constant identifier, the same for every instance.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Architecture.APillar.APillar";
            }
        }

        public override string ToolTipMessage
        {
            get
            {
                // The tooltip is built from two Application.PropertyInfos entries looked up by key
                // and rendered for this entity through GetPropertyText.
                ValleLia.Tools.PropertyInfo floorNameInfo = Application.PropertyInfos["Route.BaseFloorName"];
                string message = GetPropertyText(floorNameInfo);
                ValleLia.Tools.PropertyInfo bottomHeightInfo = Application.PropertyInfos["Route.BottomHeight"];
                // The unit suffix is stripped so the number can be parsed and appended bare.
                string bottomHeight = GetPropertyText(bottomHeightInfo).Replace("mm", "");
                // Only non-negative heights need an explicit plus sign, because negative text
                // already starts with a minus. Example: floor text 2F with 150mm gives 2F+150, and
                // with -50mm gives 2F-50.
                if (StringConvert.ToDouble(bottomHeight) >= 0)
                {
                    message = message + "+" + bottomHeight;
                }
                else
                {
                    message = message + bottomHeight;
                }
                GC.KeepAlive(this);
                return message;
            }
        }

        short penColor;

        /// <summary>
        /// PenColor, PenWidth, PenPattern, Paint and CGColor all use the plain compare, Backup,
        /// assign pattern, with no rounding.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return penColor;
            }
            set
            {
                if (penColor != value)
                {
                    Backup();
                    penColor = value;
                }
            }
        }

        short penWidth;

        public override short PenWidth
        {
            get
            {
                return penWidth;
            }
            set
            {
                if (penWidth != value)
                {
                    Backup();
                    penWidth = value;
                }
            }
        }

        short penPattern;

        public override short PenPattern
        {
            get
            {
                return penPattern;
            }
            set
            {
                if (penPattern != value)
                {
                    Backup();
                    penPattern = value;
                }
            }
        }

        short hatchStyle;

        public override short HatchStyle
        {
            get
            {
                return hatchStyle;
            }
            set
            {
                if (hatchStyle != value)
                {
                    Backup();
                    hatchStyle = value;
                    // Choosing a style also replaces the pitch with that style's own pitch from
                    // Application.HatchStyles, discarding any custom pitch.
                    this.hatchPitch = Application.HatchStyles.GetHatchPitch(value);

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// The type is not stored; it is looked up from the current hatchStyle on every read.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                short type = Application.HatchStyles.GetHatchStyleType(this.hatchStyle);
                GC.KeepAlive(this);
                return type;
            }
            set
            {
                // The requested type and the current pitch are mapped to the nearest style id, and
                // only that id is stored.
                short id = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (hatchStyle != id)
                {
                    Backup();

                    hatchStyle = id;
                    // The pitch is refreshed only when the new id is positive and the stored pitch
                    // is still below 0.1, so an earlier pitch is kept. Example: stored 0 with id 3
                    // loads style 3's pitch, while a stored 2.5 stays 2.5.
                    if (id > 0 && this.hatchPitch < 0.1f)
                    {
                        // 繝上ャ繝√Φ繧ｰ繝斐ャ繝・メ縺悟・譛溷､縺ｮ縺ｾ縺ｾ縺ｪ繧峨・繝√ャ繝√・驤阪・蛟､縺後そ繝・ヨ縺輔ｌ繧具ｼ井ｺ海鋤尉・・
                        this.hatchPitch = Application.HatchStyles.GetHatchPitch(id);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        float hatchPitch;

        public override float HatchPitch
        {
            get
            {
                // Stored pitches below 0.1 count as unset.
                float pitch = this.hatchPitch;
                // 繝上ャ繝√Φ繧ｰ縺ｮ逶ｮ髢馴囈縺悟ｰ上＆縺ｪ蛟､・・・mm譛ｪ貅・峨・蝣ｴ蜷亥、繧貞叙蠕励＠逶ｴ縺・
                if (pitch < 0.1f)
                {
                    short currentStyle = this.hatchStyle;

                    // The fallback is computed per read and not written back, so hatchPitch stays
                    // below 0.1 until a real pitch is assigned.
                    pitch = Application.HatchStyles.GetHatchPitch(currentStyle);
                }
                GC.KeepAlive(this);
                return pitch;
            }
            set
            {
                // Values below 0.1 are refused silently, which keeps that range reserved for the
                // getter's fallback.
                if (this.hatchPitch != value && !(value < 0.1f))
                {
                    Backup();
                    this.hatchPitch = value;
                    // HatchStyleType is read while hatchStyle still holds the old id, so the style
                    // family is kept and only the id nearest the new pitch changes. Assigning the
                    // field rather than the HatchStyle setter keeps the new pitch from being
                    // overwritten.
                    this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }

        short hatchWidth;

        public override short HatchWidth
        {
            get
            {
                short currentWidth = this.hatchWidth;
                // A stored 0 reads as 1, so callers never see a zero width.
                short width = (currentWidth == 0) ? (short)1 : currentWidth;
                return width;
            }
            set
            {
                // Zero is refused, so once set the width stays non-zero. A width never set reads
                // as 1 through the getter.
                if (hatchWidth != value && value != 0)
                {
                    Backup();
                    this.hatchWidth = value;
                }
            }
        }



        PaintFlags paint;

        public override PaintFlags Paint
        {
            get
            {
                return paint;
            }
            set
            {
                if (paint != value)
                {
                    Backup();
                    paint = value;
                }
            }
        }

        uint cgColor;

        /// <summary>
        /// CG邱ｨ髮・・蟇ｾ雎｡縺ｫ縺吶ｋ繧ｿ繧､繝励・謔ｪ蟄倡ｷｨ髮・釜譚仙濠繝輔ぃ繧､繝ｫID
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return cgColor;
            }
            set
            {
                if (cgColor != value)
                {
                    Backup();
                    cgColor = value;
                }
            }
        }

        #region EntityInfo螳溯｣・

        /// <summary>
        /// 荳頑橿迥ｶ譎ゅ↓謠乗嚊譚先寺謌醍ｰ｡譏灘ｺｧ讓呵ｨ育ｮ乗凾縺ｯ蝓ｺ逶､譟ｱ蟄倥・荳顔ｫｯ蠎ｧ讓吶・HLeftpoint
        /// </summary>
        public ValleLia.Math.Point CenterPointOfUpper
        {
            get
            {
                ValleLia.Math.Point upperLine;
                ValleLia.Math.Point lowerLine;
                // Cylinders return the upper ellipse centre directly. Box shapes average the two
                // edge points chosen below.
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    return ellipse.Center;
                }
                else if (IsShapeSlopeHeight())
                {
                    // 鬮倩ｷ壼､画峩謖・焚縺後・繝ｩ繧ｹ・亥磯Μ莉・ｼ峨・蝣ｴ蜷医・譁懊ａ閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point upperLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + TopPointOfLower;
                    ValleLia.Math.Point lowerLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + BottomPointOfLower;

                    // CutAngle's sign picks which edge keeps its lifted position. Here a
                    // non-negative angle keeps the top. The bottom is then projected onto the
                    // plane through the top point, with CutVector as the plane normal.
                    if (CutAngle >= 0)
                    {
                        // 隗貞ｺｦ0縺ｧ蟷・ｽ「縺檎ｷ壹¥驕ｸ謚槭＆繧後◆蝣ｴ蜷医・蝓ｺ貅匁署蜒乗だ蜻ｳ縺ｮ蝓ｺ貅也せ繧定｡晉､ｺ縺輔○繧・
                        upperLine = upperLeftTopBasePoint;
                        // The projection direction is the normalised lift offset Normal * Depth +
                        // YVector * OffsetOfHeight. It is the same for every corner, since each
                        // corner is lifted by that identical vector.
                        lowerLine = ValleLia.Math.Plane.Project(upperLeftTopBasePoint, CutVector, lowerLeftTopBasePoint, (upperLeftTopBasePoint - TopPointOfLower).UnitVector());
                    }
                    else
                    {
                        upperLine = ValleLia.Math.Plane.Project(lowerLeftTopBasePoint, CutVector, upperLeftTopBasePoint, (lowerLeftTopBasePoint - BottomPointOfLower).UnitVector());
                        lowerLine = lowerLeftTopBasePoint;
                    }
                }
                else
                {
                    // 蟷・､画峩謖・焚縺後・繝ｩ繧ｹ・咎・譁懊ａ・峨・蝣ｴ蜷医・荅門ｴ狗せ蟷・ｒ荅門ｴ狗せ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point leftTopBasePoint = Normal * Depth + Vector * OffsetOfWidth + LeftPointOfLower;
                    ValleLia.Math.Point rightBottomBasePoint = Normal * Depth + Vector * OffsetOfWidth + RightPointOfLower;
                    if (CutAngle >= 0)
                    {
                        lowerLine = rightBottomBasePoint;
                        upperLine = ValleLia.Math.Plane.Project(rightBottomBasePoint, CutVector, leftTopBasePoint, (rightBottomBasePoint - RightPointOfLower).UnitVector());
                    }
                    else
                    {
                        lowerLine = ValleLia.Math.Plane.Project(leftTopBasePoint, CutVector, rightBottomBasePoint, (leftTopBasePoint - LeftPointOfLower).UnitVector());
                        upperLine = leftTopBasePoint;
                    }
                }

                // Midpoint of the two edge points. Example: (-300,0,3000) and (300,0,3200) give
                // (0,0,3100).
                ValleLia.Math.Point result = (lowerLine + upperLine) * 0.5;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 荳頑橿迥ｶ譎ゅ↓謠乗嚊譚先寺謌醍ｰ｡譏灘ｺｧ讓呵ｨ育ｮ乗凾縺ｯ蝓ｺ逶､譟ｱ蟄倥・蟾ｦ遶ｯ蠎ｧ讓吶・HLeftpoint
        /// </summary>
        public ValleLia.Math.Point LeftPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    // Cylinders use angle 180 on the upper ellipse. Every point property uses the
                    // same layout: 0 right, 45 right-top, 90 top, 135 left-top, 180 left, 225
                    // left-bottom, 270 bottom and 315 right-bottom.
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(180);
                    GC.KeepAlive(this);
                    return result;
                }

                // Box shapes average the two left corners of the upper face, which can sit at
                // different heights when the face is sloped.
                ValleLia.Math.Point lowerPoint = LeftBottomPointOfUpper;
                ValleLia.Math.Point upperPoint = LeftTopPointOfUpper;

                ValleLia.Math.Point points = (upperPoint + lowerPoint) * 0.5;
                GC.KeepAlive(this);
                return points;
            }
        }

        /// <summary>
        /// 荳頑橿迥ｶ譎ゅ↓謠乗嚊譚先寺謌醍ｰ｡譏灘ｺｧ讓呵ｨ育ｮ乗凾縺ｯ蝓ｺ逶､譟ｱ蟄倥・蜿ｳ遶ｯ蠎ｧ讓吶・HLeftpoint
        /// </summary>
        public ValleLia.Math.Point RightPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(0);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point lowerPoint = RightBottomPointOfUpper;
                ValleLia.Math.Point upperPoint = RightTopPointOfUpper;

                ValleLia.Math.Point points = (upperPoint + lowerPoint) * 0.5;
                GC.KeepAlive(this);
                return points;
            }
        }

        /// <summary>
        /// 荳頑橿迥ｶ譎ゅ↓謠乗嚊譚先寺謌醍ｰ｡譏灘ｺｧ讓呵ｨ育ｮ乗凾縺ｯ蝓ｺ逶､譟ｱ蟄倥・荳頑綾蠎ｧ讓呻ｼ・
        /// </summary>
        public ValleLia.Math.Point TopPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(90);
                    GC.KeepAlive(this);
                    return result;
                }

                // Midpoint of the right-top and left-top upper corners, whatever the local names
                // say.
                ValleLia.Math.Point lowerPoint = RightTopPointOfUpper;
                ValleLia.Math.Point upperPoint = LeftTopPointOfUpper;

                ValleLia.Math.Point points = (upperPoint + lowerPoint) * 0.5;
                GC.KeepAlive(this);
                return points;
            }
        }

        /// <summary>
        /// 荳頑橿迥ｶ譎ゅ↓謠乗嚊譚先寺謌醍ｰ｡譏灘ｺｧ讓呵ｨ育ｮ乗凾縺ｯ蝓ｺ逶､譟ｱ蟄倥・荳矩擇蠎ｧ讓呻ｼ・
        /// </summary>
        public ValleLia.Math.Point BottomPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(270);
                    GC.KeepAlive(this);
                    return result;
                }
                ValleLia.Math.Point lowerPoint = RightBottomPointOfUpper;
                ValleLia.Math.Point upperPoint = LeftBottomPointOfUpper;

                ValleLia.Math.Point points = (upperPoint + lowerPoint) * 0.5;
                GC.KeepAlive(this);
                return points;
            }
        }

        /// <summary>
        /// Each upper corner repeats the CenterPointOfUpper construction for one lower corner. With
        /// CutAngle &gt;= 0 the top corners stay in the height slope and the right corners in the
        /// width slope; otherwise the bottom or left corners stay and the opposite ones are
        /// projected.
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(135);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point upperLine;
                ValleLia.Math.Point lowerLine;
                if (IsShapeSlopeHeight())
                {
                    // 鬮倩ｷ壼､画峩謖・焚縺後・繝ｩ繧ｹ・亥磯Μ莉・ｼ峨・蝣ｴ蜷医・譁懊ａ閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point upperLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + LeftTopPointOfLower;
                    ValleLia.Math.Point lowerLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + LeftBottomPointOfLower;
                    if (CutAngle >= 0)
                    {
                        upperLine = upperLeftTopBasePoint;
                    }
                    else
                    {
                        // Negative angle in the height slope: this top corner is projected onto
                        // the cut plane through the lifted left-bottom corner.
                        upperLine = ValleLia.Math.Plane.Project(lowerLeftTopBasePoint, CutVector, upperLeftTopBasePoint, (lowerLeftTopBasePoint - LeftBottomPointOfLower).UnitVector());
                    }
                }
                else
                {
                    // 蟷・､画峩謖・焚縺後・繝ｩ繧ｹ・咎・譁懊ａ・峨・蝣ｴ蜷医・閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point leftTopBasePoint = Normal * Depth + Vector * OffsetOfWidth + LeftTopPointOfLower;
                    ValleLia.Math.Point rightBottomBasePoint = Normal * Depth + Vector * OffsetOfWidth + RightTopPointOfLower;
                    if (CutAngle >= 0)
                    {
                        // Non-negative angle in the width slope: this left corner is projected
                        // onto the cut plane through the lifted right-top corner, along the shared
                        // lift direction.
                        upperLine = ValleLia.Math.Plane.Project(rightBottomBasePoint, CutVector, leftTopBasePoint, (rightBottomBasePoint - RightTopPointOfLower).UnitVector());
                    }
                    else
                    {
                        upperLine = leftTopBasePoint;
                    }
                }
                GC.KeepAlive(this);
                return upperLine;
            }
        }

        public ValleLia.Math.Point LeftBottomPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(225);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point upperLine;
                ValleLia.Math.Point lowerLine;
                if (IsShapeSlopeHeight())
                {
                    // 鬮倩ｷ壼､画峩謖・焚縺後・繝ｩ繧ｹ・亥磯Μ莉・ｼ峨・蝣ｴ蜷医・譁懊ａ閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point upperLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + LeftTopPointOfLower;
                    ValleLia.Math.Point lowerLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + LeftBottomPointOfLower;
                    if (CutAngle >= 0)
                    {
                        // Height slope with CutAngle >= 0: the bottom corner is projected onto the
                        // plane through the lifted left-top corner.
                        lowerLine = ValleLia.Math.Plane.Project(upperLeftTopBasePoint, CutVector, lowerLeftTopBasePoint, (upperLeftTopBasePoint - LeftTopPointOfLower).UnitVector());
                    }
                    else
                    {
                        lowerLine = lowerLeftTopBasePoint;
                    }
                }
                else
                {
                    // 蟷・､画峩謖・焚縺後・繝ｩ繧ｹ・咎・譁懊ａ・峨・蝣ｴ蜷医・閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point leftBottomBasePoint = Normal * Depth + Vector * OffsetOfWidth + LeftBottomPointOfLower;
                    ValleLia.Math.Point rightBottomBasePoint = Normal * Depth + Vector * OffsetOfWidth + RightBottomPointOfLower;
                    if (CutAngle >= 0)
                    {
                        // Width slope with CutAngle >= 0: the left-bottom corner is projected onto
                        // the plane through the lifted right-bottom corner.
                        lowerLine = ValleLia.Math.Plane.Project(rightBottomBasePoint, CutVector, leftBottomBasePoint, (rightBottomBasePoint - RightBottomPointOfLower).UnitVector());
                    }
                    else
                    {
                        lowerLine = leftBottomBasePoint;
                    }
                }
                GC.KeepAlive(this);
                return lowerLine;
            }
        }

        public ValleLia.Math.Point RightTopPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(45);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point upperLine;
                ValleLia.Math.Point lowerLine;
                if (IsShapeSlopeHeight())
                {
                    // 鬮倩ｷ壼､画峩謖・焚縺後・繝ｩ繧ｹ・亥磯Μ莉・ｼ峨・蝣ｴ蜷医・譁懊ａ閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point upperLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + RightTopPointOfLower;
                    ValleLia.Math.Point lowerLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + RightBottomPointOfLower;
                    if (CutAngle >= 0)
                    {
                        upperLine = upperLeftTopBasePoint;
                    }
                    else
                    {
                        // Negative angle in the height slope: the right-top corner is projected
                        // onto the plane through the lifted right-bottom corner.
                        upperLine = ValleLia.Math.Plane.Project(lowerLeftTopBasePoint, CutVector, upperLeftTopBasePoint, (lowerLeftTopBasePoint - RightBottomPointOfLower).UnitVector());
                    }
                }
                else
                {
                    // 蟷・､画峩謖・焚縺後・繝ｩ繧ｹ・咎・譁懊ａ・峨・蝣ｴ蜷医・閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point leftTopBasePoint = Normal * Depth + Vector * OffsetOfWidth + LeftTopPointOfLower;
                    ValleLia.Math.Point rightBottomBasePoint = Normal * Depth + Vector * OffsetOfWidth + RightTopPointOfLower;
                    if (CutAngle >= 0)
                    {
                        upperLine = rightBottomBasePoint;
                    }
                    else
                    {
                        // Negative angle in the width slope: the right-top corner is projected
                        // onto the plane through the lifted left-top corner.
                        upperLine = ValleLia.Math.Plane.Project(leftTopBasePoint, CutVector, rightBottomBasePoint, (leftTopBasePoint - LeftTopPointOfLower).UnitVector());
                    }
                }
                GC.KeepAlive(this);
                return upperLine;
            }
        }

        public ValleLia.Math.Point RightBottomPointOfUpper
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(315);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point upperLine;
                ValleLia.Math.Point lowerLine;
                if (IsShapeSlopeHeight())
                {
                    // 鬮倩ｷ壼､画峩謖・焚縺後・繝ｩ繧ｹ・亥磯Μ莉・ｼ峨・蝣ｴ蜷医・譁懊ａ閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point upperLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + RightTopPointOfLower;
                    ValleLia.Math.Point lowerLeftTopBasePoint = Normal * Depth + YVector * OffsetOfHeight + RightBottomPointOfLower;
                    if (CutAngle >= 0)
                    {
                        // Height slope with CutAngle >= 0: the right-bottom corner is projected
                        // onto the plane through the lifted right-top corner.
                        lowerLine = ValleLia.Math.Plane.Project(upperLeftTopBasePoint, CutVector, lowerLeftTopBasePoint, (upperLeftTopBasePoint - RightTopPointOfLower).UnitVector());
                    }
                    else
                    {
                        lowerLine = lowerLeftTopBasePoint;
                    }
                }
                else
                {
                    // 蟷・､画峩謖・焚縺後・繝ｩ繧ｹ・咎・譁懊ａ・峨・蝣ｴ蜷医・閧ｩ蟷・ｒ閧ｩ蟷・宛髯仙､画峩謖・焚縺ｫ隧ｲ蠖薙＆縺帙◆謠帙・阯迚ｧ逕ｨ蜈ｬ蠑上ｒ菴ｿ逕ｨ縺吶ｋ
                    ValleLia.Math.Point leftBottomBasePoint = Normal * Depth + Vector * OffsetOfWidth + LeftBottomPointOfLower;
                    ValleLia.Math.Point rightBottomBasePoint = Normal * Depth + Vector * OffsetOfWidth + RightBottomPointOfLower;
                    if (CutAngle >= 0)
                    {
                        lowerLine = rightBottomBasePoint;
                    }
                    else
                    {
                        // Negative angle in the width slope: the right-bottom corner is projected
                        // onto the plane through the lifted left-bottom corner.
                        lowerLine = ValleLia.Math.Plane.Project(leftBottomBasePoint, CutVector, rightBottomBasePoint, (leftBottomBasePoint - LeftBottomPointOfLower).UnitVector());
                    }
                }
                GC.KeepAlive(this);
                return lowerLine;
            }
        }

        /// <summary>
        /// The lower centre is BasePoint itself, for cylinders as well.
        /// </summary>
        public ValleLia.Math.Point CenterPointOfLower
        {
            get
            {
                return BasePoint;
            }
        }

        public ValleLia.Math.Point LeftPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(180);
                    GC.KeepAlive(this);
                    return result;
                }

                // Half the width along Vector. Example: BasePoint (0,0,0), Vector (1,0,0) and
                // Width 600 give (-300,0,0), and RightPointOfLower gives (300,0,0).
                ValleLia.Math.Point delta = Vector * Width * 0.5;
                ValleLia.Math.Point result2 = BasePoint - delta;
                GC.KeepAlive(this);
                return result2;
            }
        }

        public ValleLia.Math.Point RightPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(0);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point delta = Vector * Width * 0.5;
                ValleLia.Math.Point result2 = BasePoint + delta;
                GC.KeepAlive(this);
                return result2;
            }
        }


        public ValleLia.Math.Point TopPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(90);
                    GC.KeepAlive(this);
                    return result;
                }

                // Half the height along YVector. With Height 400 and YVector (0,1,0), the top
                // point for a BasePoint at the origin is (0,200,0).
                ValleLia.Math.Point delta = YVector * Height * 0.5;
                ValleLia.Math.Point result2 = BasePoint + delta;
                GC.KeepAlive(this);
                return result2;
            }
        }

        public ValleLia.Math.Point BottomPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(270);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point delta = YVector * Height * 0.5;
                ValleLia.Math.Point result2 = BasePoint - delta;
                GC.KeepAlive(this);
                return result2;
            }
        }

        public ValleLia.Math.Point LeftTopPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(135);
                    GC.KeepAlive(this);
                    return result;
                }

                // Corners add both half-offsets. From LeftPointOfLower (-300,0,0) in the example
                // above this gives (-300,200,0).
                ValleLia.Math.Point delta = YVector * Height * 0.5;
                ValleLia.Math.Point result2 = LeftPointOfLower + delta;
                GC.KeepAlive(this);
                return result2;
            }
        }

        public ValleLia.Math.Point LeftBottomPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(225);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point delta = YVector * Height * 0.5;
                ValleLia.Math.Point result2 = LeftPointOfLower - delta;
                GC.KeepAlive(this);
                return result2;
            }
        }

        public ValleLia.Math.Point RightTopPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(45);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point delta = YVector * Height * 0.5;
                ValleLia.Math.Point result2 = RightPointOfLower + delta;
                GC.KeepAlive(this);
                return result2;
            }
        }

        public ValleLia.Math.Point RightBottomPointOfLower
        {
            get
            {
                if (IsShapeCylinder())
                {
                    ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                    ValleLia.Math.Point result = ellipse.GetPointInCircumference(315);
                    GC.KeepAlive(this);
                    return result;
                }

                ValleLia.Math.Point delta = YVector * Height * 0.5;
                ValleLia.Math.Point result2 = RightPointOfLower - delta;
                GC.KeepAlive(this);
                return result2;
            }
        }

        public ValleLia.Math.Point CenterPoint
        {
            get
            {
                ValleLia.Math.Point midPoint = CenterPointOfUpper;
                // Midpoint of the lower and upper centres. Example: (0,0,0) and (0,0,3000) give
                // (0,0,1500).
                ValleLia.Math.Point center = (CenterPointOfLower + midPoint) * 0.5;
                GC.KeepAlive(this);
                return center;
            }
        }

        #region 閾ｪ蜉戒ｺ､轤ｹ蛯呵・逕ｨ

        /// <summary>
        /// The get_OnLine methods find a point on one edge with Line.Lerp. For the usual a + (b -
        /// a) * t, interpolater 0 gives the first argument, 1 the second and 0.5 the midpoint. This
        /// edge runs from right-bottom to right-top of the upper face.
        /// </summary>
        public ValleLia.Math.Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            ValleLia.Math.Point top = RightTopPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(RightBottomPointOfUpper, top, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Top edge of the upper face, from right-top (0) to left-top (1).
        /// </summary>
        public ValleLia.Math.Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            ValleLia.Math.Point right = LeftTopPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(RightTopPointOfUpper, right, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Left edge of the upper face, from top (0) to bottom (1).
        /// </summary>
        public ValleLia.Math.Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            ValleLia.Math.Point bottom = LeftBottomPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(LeftTopPointOfUpper, bottom, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Bottom edge of the upper face, from left (0) to right (1).
        /// </summary>
        public ValleLia.Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            ValleLia.Math.Point left = RightBottomPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(LeftBottomPointOfUpper, left, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The lower-face edges keep the same start and end order as their upper counterparts.
        /// </summary>
        public ValleLia.Math.Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            ValleLia.Math.Point top = RightTopPointOfLower;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(RightBottomPointOfLower, top, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            ValleLia.Math.Point right = LeftTopPointOfLower;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(RightTopPointOfLower, right, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            ValleLia.Math.Point bottom = LeftBottomPointOfLower;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(LeftTopPointOfLower, bottom, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            ValleLia.Math.Point left = RightBottomPointOfLower;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(LeftBottomPointOfLower, left, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The four vertical edges run from the lower corner (0) to the upper corner (1). Example:
        /// 0.25 gives a point a quarter of the way up the right-bottom edge.
        /// </summary>
        public ValleLia.Math.Point get_OnLineRightBottomPoint(double interpolater)
        {
            ValleLia.Math.Point top = RightBottomPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(RightBottomPointOfLower, top, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineRightTopPoint(double interpolater)
        {
            ValleLia.Math.Point top = RightTopPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(RightTopPointOfLower, top, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineLeftTopPoint(double interpolater)
        {
            ValleLia.Math.Point top = LeftTopPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(LeftTopPointOfLower, top, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineLeftBottomPoint(double interpolater)
        {
            ValleLia.Math.Point top = LeftBottomPointOfUpper;
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(LeftBottomPointOfLower, top, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineOfLowerPoint(double interpolater)
        {
            // Here interpolater is an ellipse angle, not a fraction, so 90 gives the same point as
            // TopPointOfLower for cylinders.
            if (IsShapeCylinder())
            {
                ValleLia.Math.Ellipse ellipse = ShapeOfLowerEllipse;
                ValleLia.Math.Point point = ellipse.GetPointInCircumference(interpolater);
                GC.KeepAlive(this);
                return point;
            }
            // Box shapes ignore interpolater and return the lower centre.
            GC.KeepAlive(this);
            return CenterPointOfLower;
        }

        public ValleLia.Math.Point get_OnLineOfUpperPoint(double interpolater)
        {
            if (IsShapeCylinder())
            {
                ValleLia.Math.Ellipse ellipse = ShapeOfUpperEllipse;
                ValleLia.Math.Point point = ellipse.GetPointInCircumference(interpolater);
                GC.KeepAlive(this);
                return point;
            }
            GC.KeepAlive(this);
            return CenterPointOfUpper;
        }

        public ValleLia.Math.Point get_OnLineRidgePoint(double angle, double interpolater)
        {
            ValleLia.Math.Point center = CenterPointOfLower;
            // The axis from lower to upper centre serves as the projection direction below.
            ValleLia.Math.Point axisVector = CenterPointOfUpper - center;
            ValleLia.Math.Point axisUV = axisVector.UnitVector();
            ValleLia.Math.Ellipse lowerEllipse = ShapeOfLowerEllipse;
            ValleLia.Math.Ellipse upperEllipse = ShapeOfUpperEllipse;
            ValleLia.Math.Point axisPoint = lowerEllipse.GetPointInCircumference(angle);
            // The lower rim point at the given angle is carried along the axis onto the upper
            // ellipse's plane, which gives the matching rim point on a sloped top. Lerp then runs
            // from the bottom rim (0) to the top rim (1).
            ValleLia.Math.Point projectPoint = ValleLia.Math.Plane.Project(upperEllipse.Center, upperEllipse.Normal, axisPoint, axisUV);
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(axisPoint, projectPoint, interpolater);
            GC.KeepAlive(this);
            return result;
        }

        public ValleLia.Math.Point get_OnLineCenter(double interpolater)
        {
            ValleLia.Math.Point midPoint = CenterPointOfUpper;
            // Point on the central axis; interpolater 0.5 gives the same point as CenterPoint.
            ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(CenterPointOfLower, midPoint, interpolater);
            GC.KeepAlive(this);
            return result;
        }


        #endregion

        #endregion
    }
}
