/*
 * Builds the display and geometry data for one diffuser part on a duct drawing. Each property
 * reads text properties through GetPropertyValue and branches on the part type (IsRegister2,
 * IsSmoke2, IsHood and so on) to produce size labels, center-line end points, box-combined
 * settings and smoke-exhaust values. The with-box values come from the withBoxParameters field
 * when it is present, otherwise from the connected Chamber. The base floor name and the
 * smokeExhaustAreaId field depend on each other: each setter can write through the other, so the
 * order of writes inside them matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Zone = ValleLia.Drawing.Zone;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 吹出口クラス
    /// </summary>
    [Serializable]
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        /// <summary>
        /// When non-null, this holds manually entered box values that take precedence over the
        /// connected Chamber in every WithBox* getter; null means the values are read from the
        /// connected box.
        /// </summary>
        private WithBoxParameters withBoxParameters;

        private Dictionary<uint, bool> hideCenterLineViews = null;

        private SymbolRatioByViewScale symbolRatioByViewScale;

        private SymbolRatioByViewScale symbolRatioByViewScaleH;

        /// <summary>
        /// Zero means the diffuser is not linked to a smoke exhaust area; any other value is looked
        /// up in Database.SmokeExhaustAreas.
        /// </summary>
        private uint smokeExhaustAreaId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Diffuser()
        {
            // Only the first scale-ratio object is created here; the other fields keep their
            // default values (null or 0) until set elsewhere.
            this.symbolRatioByViewScale = new SymbolRatioByViewScale();
        }
        
        /// <summary>
        /// 旧形式のサイズ表記
        /// </summary>
        public String OldFormatedSize
        {
            get
            {
                // A non-empty abbreviation gets one trailing space so it can be prefixed to the
                // size; an empty abbreviation adds nothing, so no leading space appears.
                String abb = GetPropertyValue("略号");
                if(!String.IsNullOrEmpty(abb))
                {
                    abb += " ";
                }

                // For Register2 and Smoke2 this label puts 縦サイズ before 横サイズ, the reverse of
                // FormatedSize for the same types; every other type falls through to FormatedSize.
                if(this.IsRegister2())
                {
                    return abb + GetPropertyValue("縦サイズ") + "×" + GetPropertyValue("横サイズ");
                }
                if(this.IsSmoke2())
                {
                    return PartsItemName + " " + abb + GetPropertyValue("縦サイズ") + "×" +
                           GetPropertyValue("横サイズ");
                }

                return FormatedSize;
            }
        }

        /// <summary>
        /// 表示モデル上の吹き出し口で利用されるラベルのためのプロパティです
        /// </summary>
        public String FormatedSize
        {
            get
            {
                String abb = GetPropertyValue("略号");
                if(!String.IsNullOrEmpty(abb))
                {
                    abb += " ";
                }

                // The checks run in a fixed order and the first type that matches decides the
                // format, so a part matching several checks is formatted by the earliest one;
                // Anemo/Pan types show only the abbreviation and item name.
                if(this.IsAnemo() || this.IsPan() || this.IsAnemo2() || this.IsPan2())
                {
                    return abb + PartsItemName;
                }
                // Register puts vertical before horizontal and Register2 horizontal before
                // vertical; for example 略号 "SA", 縦サイズ 400 and 横サイズ 600 give "SA 400×600" for
                // Register and "SA 600×400" for Register2.
                if(this.IsRegister())
                {
                    String result = abb +
                                    GetPropertyValue("縦サイズ") +
                                    "×" +
                                    GetPropertyValue("横サイズ");
                    return result;
                }
                if(this.IsRegister2())
                {
                    String result = abb +
                                    GetPropertyValue("横サイズ") +
                                    "×" +
                                    GetPropertyValue("縦サイズ");
                    return result;
                }
                if(this.IsSmoke())
                {
                    String result = PartsItemName + " " + abb + GetPropertyValue("縦サイズ") + "×" +
                                    GetPropertyValue("横サイズ");
                    return result;
                }
                if(this.IsSmoke2())
                {
                    String result = PartsItemName + " " + abb + GetPropertyValue("横サイズ") + "×" +
                                    GetPropertyValue("縦サイズ");
                    return result;
                }
                // Linear shows box width by length, while Linear2 shows only the length with an
                // "L" suffix, for example "SA 1200L".
                if(this.IsLinear())
                {
                    return abb + GetPropertyValue("ボックスの幅") + "×" + GetPropertyValue("長さ");
                }
                if(this.IsLinear2())
                {
                    return abb + GetPropertyValue("長さ") + "L";
                }
                // A hood label is built from the parent folder's 名称 followed by width, depth and
                // height, for example "name SA 600×400×300H"; with no parent folder the name stays
                // empty and the label begins with a space.
                if(this.IsHood())
                {
                    String name = "";
                    PartsFolder parent = GetPartsFolder();
                    if(parent != null)
                    {
                        name = parent.PropertyDatasReferrer.GetValue("名称", name);
                    }

                    String result = name +
                                    " " +
                                    abb +
                                    GetPropertyValue("横") +
                                    "×" +
                                    GetPropertyValue("縦") +
                                    "×" +
                                    GetPropertyValue("高さ") +
                                    "H";
                    return result;
                }
                // Gallery types prefix the item name and give width by height.
                if(this.IsGallery() || this.IsGallery2())
                {
                    String result = PartsItemName +
                                    " " +
                                    abb +
                                    GetPropertyValue("幅") +
                                    "×" +
                                    GetPropertyValue("高さ");
                    return result;
                }

                // Types that match none of the checks above fall back to abbreviation plus item
                // name.
                return abb + PartsItemName;
            }
        }

        /// <summary>
        /// 表示モデル上の吹き出し口で利用されるラベルのためのプロパティです
        /// 略号だけをラベルに利用する場合は、このプロパティを使うようにしてください
        /// </summary>
        public String PartsSubSetCode
        {
            // Returns the abbreviation alone, without the trailing space added in the size labels.
            get { return GetPropertyValue("略号"); }
        }

        /// <summary>
        /// 右側の位置をもらう
        /// </summary>
        public Point CenterLineEdgePointRight
        {
            get
            {
                // 中心からEdgePoint
                string xClProtrusion = @"StaticSettings.Facility.DiffuserCenterLineProtrusion";
                // The protrusion is how far the center line extends past the part's outer edge;
                // 150 is passed as the default for the setting.
                double pt = this.DrawingSettings.GetDouble(xClProtrusion, 150);
                // Anemo2 and Pan2 are handled after this block, using half the outer frame width
                // or diameter.
                if(!this.IsAnemo2() && !this.IsPan2())
                {
                    // For Linear2 the offset along the alignment vector is the full FW plus half
                    // the length plus the protrusion; for example 長さ 1000, FW 50 and protrusion
                    // 150 give 50 + 500 + 150 = 700.
                    if(this.IsLinear2())
                    {
                        // リニアタイプの場合
                        double w = (StringConvert.ToDouble(GetPropertyValue("長さ")) * 0.5);
                        double r = (StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)")) + w + pt);
                        Point to = (this.PartsAlignmentInfo.Vector * r);
                        return this.PartsAlignmentInfo.Point + to;
                    }

                    // Types other than Linear2, Register2, Smoke2 and Hood return the alignment
                    // point itself, so both ends of the center line collapse to the part's center.
                    if(!this.IsRegister2() && !this.IsSmoke2())
                    {
                        if(this.IsHood())
                        {
                            // フードの場合
                            double ir = StringConvert.ToDouble(this.GetPropertyValue("横")) * 0.5 + pt;
                            Point ip = this.PartsAlignmentInfo.Vector * ir;
                            return this.PartsAlignmentInfo.Point + ip;
                        }
                        else
                        {
                            return this.PartsAlignmentInfo.Point;
                        }
                    }

                    // Register2 and Smoke2 use half the horizontal size plus the full FW plus the
                    // protrusion; for example 横サイズ 600, FW 40 and protrusion 150 give 300 + 40 +
                    // 150 = 490.
                    double df = StringConvert.ToDouble(GetPropertyValue("横サイズ")) * 0.5;
                    double iw = (StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)")) + df + pt);
                    Point v = (this.PartsAlignmentInfo.Vector * iw);
                    return this.PartsAlignmentInfo.Point + v;
                }

                // A square (角型) Anemo2/Pan2 uses half the outer frame width; any other 種別 value
                // uses half the outer diameter, for example FD 300 with protrusion 150 gives 150 +
                // 150 = 300.
                double ff;
                if(GetPropertyValue("種別") == "角型")
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)")) * 0.5 + pt);
                }
                else
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)")) * 0.5 + pt);
                }

                Point g = (this.PartsAlignmentInfo.Vector * ff);
                return this.PartsAlignmentInfo.Point + g;
            }
        }

        /// <summary>
        /// 左側の位置をもらう
        /// </summary>
        public Point CenterLineEdgePointLeft
        {
            // Mirrors CenterLineEdgePointRight: the same distances are computed but subtracted
            // from the alignment point, so the two ends are symmetric about the center.
            get
            {
                // 中心からEdgePoint
                string xClProtrusion = @"StaticSettings.Facility.DiffuserCenterLineProtrusion";
                double pt = this.DrawingSettings.GetDouble(xClProtrusion, 150);
                if(!this.IsAnemo2() && !this.IsPan2())
                {
                    if(this.IsLinear2())
                    {
                        // リニアタイプの場合
                        double w = (StringConvert.ToDouble(GetPropertyValue("長さ")) * 0.5);
                        double r = (StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)")) + w + pt);
                        Point to = (this.PartsAlignmentInfo.Vector * r);
                        return this.PartsAlignmentInfo.Point - to;
                    }

                    if(!this.IsRegister2() && !this.IsSmoke2())
                    {
                        if(this.IsHood())
                        {
                            // フードの場合
                            double ir = StringConvert.ToDouble(this.GetPropertyValue("横")) * 0.5 + pt;
                            Point ip = this.PartsAlignmentInfo.Vector * ir;
                            return this.PartsAlignmentInfo.Point - ip;
                        }
                        else
                        {
                            return this.PartsAlignmentInfo.Point;
                        }
                    }

                    double df = StringConvert.ToDouble(GetPropertyValue("横サイズ")) * 0.5;
                    double iw = (StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)")) + df + pt);
                    Point v = (this.PartsAlignmentInfo.Vector * iw);
                    return this.PartsAlignmentInfo.Point - v;
                }

                double ff;
                if(GetPropertyValue("種別") == "角型")
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)")) * 0.5 + pt);
                }
                else
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)")) * 0.5 + pt);
                }

                Point g = (this.PartsAlignmentInfo.Vector * ff);
                return this.PartsAlignmentInfo.Point - g;
            }
        }

        /// <summary>
        /// 上側の位置をもらう
        /// </summary>
        public Point CenterLineEdgePointTop
        {
            // The vertical counterpart of the horizontal edge points: it uses YVector and the
            // vertical dimensions (幅, FH, 縦, 縦サイズ) in place of the horizontal ones.
            get
            {
                // 中心からEdgePoint
                string xClProtrusion = @"StaticSettings.Facility.DiffuserCenterLineProtrusion";
                double pt = this.DrawingSettings.GetDouble(xClProtrusion, 150);
                if(!this.IsAnemo2() && !this.IsPan2())
                {
                    if(this.IsLinear2())
                    {
                        // リニアタイプの場合
                        double w = (StringConvert.ToDouble(GetPropertyValue("幅")) * 0.5);
                        double r = (StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)")) + w + pt);
                        Point to = (this.PartsAlignmentInfo.YVector * r);
                        return this.PartsAlignmentInfo.Point + to;
                    }

                    if(!this.IsRegister2() && !this.IsSmoke2())
                    {
                        if(this.IsHood()) // フードの場合
                        {
                            double ir = StringConvert.ToDouble(this.GetPropertyValue("縦")) * 0.5 + pt;
                            Point ip = this.PartsAlignmentInfo.YVector * ir;
                            return this.PartsAlignmentInfo.Point + ip;
                        }

                        return this.PartsAlignmentInfo.Point;
                    }

                    double df = StringConvert.ToDouble(GetPropertyValue("縦サイズ")) * 0.5;
                    double iw = (StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)")) + df + pt);
                    Point v = (this.PartsAlignmentInfo.YVector * iw);
                    return this.PartsAlignmentInfo.Point + v;
                }

                double ff;
                if(GetPropertyValue("種別") == "角型")
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)")) * 0.5 + pt);
                }
                else
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)")) * 0.5 + pt);
                }

                Point g = (this.PartsAlignmentInfo.YVector * ff);
                return this.PartsAlignmentInfo.Point + g;
            }
        }

        /// <summary>
        /// 下側の位置をもらう
        /// </summary>
        public Point CenterLineEdgePointBottom
        {
            // Mirrors CenterLineEdgePointTop by subtracting the same YVector offset.
            get
            {
                // 中心からEdgePoint
                string xClProtrusion = @"StaticSettings.Facility.DiffuserCenterLineProtrusion";
                double pt = this.DrawingSettings.GetDouble(xClProtrusion, 150);
                if(!this.IsAnemo2() && !this.IsPan2())
                {
                    if(this.IsLinear2())
                    {
                        // リニアタイプの場合
                        double w = (StringConvert.ToDouble(GetPropertyValue("幅")) * 0.5);
                        double r = (StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)")) + w + pt);
                        Point to = (this.PartsAlignmentInfo.YVector * r);
                        return this.PartsAlignmentInfo.Point - to;
                    }

                    if(!this.IsRegister2() && !this.IsSmoke2())
                    {
                        if(this.IsHood()) // フードの場合
                        {
                            double ir = StringConvert.ToDouble(this.GetPropertyValue("縦")) * 0.5 + pt;
                            Point ip = this.PartsAlignmentInfo.YVector * ir;
                            return this.PartsAlignmentInfo.Point - ip;
                        }

                        return this.PartsAlignmentInfo.Point;
                    }

                    double df = StringConvert.ToDouble(GetPropertyValue("縦サイズ")) * 0.5;
                    double iw = (StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)")) + df + pt);
                    Point v = (this.PartsAlignmentInfo.YVector * iw);
                    return this.PartsAlignmentInfo.Point - v;
                }

                double ff;
                if(GetPropertyValue("種別") == "角型")
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)")) * 0.5 + pt);
                }
                else
                {
                    ff = (StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)")) * 0.5 + pt);
                }

                Point g = (this.PartsAlignmentInfo.YVector * ff);
                return this.PartsAlignmentInfo.Point - g;
            }
        }

        /// <summary>
        /// 出吹出口の図形が表示された状態での裏にあるエンティティの点線の種類
        /// </summary>
        public short DiffuserHiddenPattern
        {
            // Line pattern used for entities hidden behind the diffuser symbol, read from drawing
            // settings with 2 passed as the default.
            get { return this.DrawingSettings.GetInt16("StaticSettings.Facility.DiffuserHiddenPenPattern", 2); }
        }

        /// <summary>
        /// 抜き勾配か否か
        /// </summary>
        public bool HoodTaper
        {
            get
            {
                bool result;
                bool def = false;
                const String RootName = "Taper";
                // The default passed in is false.ToString(), that is "False", and the setter
                // stores value.ToString(), so the property holds "True" or "False".
                result = StringConvert.ToBoolean(GetPropertyValue(RootName, def.ToString()));
                return result;
            }
            set { SetPropertyValue("Taper", value.ToString()); }
        }
        
        /// <summary>
        /// ボックスとの複合タイプか
        /// </summary>
        public bool IsManualDiffuserWithBox
        {
            // The manual with-box mode is not stored as a flag; it is defined solely by whether
            // withBoxParameters exists.
            get { return (withBoxParameters != null) ? true : false; }
            set
            {
                // Backup runs only when the mode actually changes; switching on copies values from
                // GetWithBoxParametersFromCtrl, and switching off discards them, so the getters
                // read the connected box again.
                if(IsManualDiffuserWithBox != value)
                {
                    Backup();

                    if(value)
                    {
                        withBoxParameters = GetWithBoxParametersFromCtrl();
                    }
                    else
                    {
                        withBoxParameters = null;
                    }
                }
            }
        }

        /// <summary>
        /// ボックスと一体での保温
        /// </summary>
        public bool WithBoxInsulation
        {
            get
            {
                // Lookup order: manual parameters first, then the connected Chamber, then false
                // when neither exists.
                if(withBoxParameters != null)
                {
                    return withBoxParameters.IsInsulationEnabled;
                }

                Chamber box = GetConnectedBox();
                if(box != null)
                {
                    return box.IsInsulation;
                }

                return false;
            }
            set
            {
                if(WithBoxInsulation != value)
                {
                    Backup();

                    // Setting any single with-box value creates withBoxParameters when it is
                    // missing, which also turns IsManualDiffuserWithBox on; the other values in
                    // the new object start at their defaults, not at the box's values.
                    if(withBoxParameters == null)
                    {
                        withBoxParameters = new WithBoxParameters();
                    }

                    withBoxParameters.IsInsulationEnabled = value;
                }
            }
        }

        /// <summary>
        /// ボックスと一体での保温厚みの数値
        /// </summary>
        public double WithBoxInsulationThickness
        {
            get
            {
                if(withBoxParameters != null)
                {
                    return withBoxParameters.InsulationThickness;
                }

                Chamber box = GetConnectedBox();
                if(box != null)
                {
                    return box.InsulationThickness;
                }

                return 0;
            }
            set
            {
                // The comparison uses the effective getter value, so writing a value equal to the
                // connected box's thickness makes no change and does not create manual parameters.
                if(WithBoxInsulationThickness != value)
                {
                    Backup();

                    if(withBoxParameters == null)
                    {
                        withBoxParameters = new WithBoxParameters();
                    }

                    withBoxParameters.InsulationThickness = value;
                }
            }
        }

        /// <summary>
        /// ボックスと一体での外断熱内断熱のチェック
        /// </summary>
        public Boolean WithBoxInsulationType
        {
            get
            {
                if(withBoxParameters != null)
                {
                    return withBoxParameters.IsInsulationOuter;
                }

                Chamber box = GetConnectedBox();
                if(box != null)
                {
                    return box.InsulationType;
                }

                return false;
            }
            set
            {
                if(WithBoxInsulationType != value)
                {
                    Backup();

                    if(withBoxParameters == null)
                    {
                        withBoxParameters = new WithBoxParameters();
                    }

                    withBoxParameters.IsInsulationOuter = value;
                }
            }
        }

        /// <summary>
        /// ボックスと一体での幅サイズ
        /// </summary>
        public double WithBoxWidthSizeL
        {
            get
            {
                if(withBoxParameters != null)
                {
                    return withBoxParameters.WidthSizeL;
                }

                Chamber box = GetConnectedBox();
                if(box != null)
                {
                    // The parameter name is chosen per box by GetBoxParameterNameWidthSizeL, and
                    // the returned text is converted to a number.
                    return StringConvert.ToDouble(box.GetParameter(GetBoxParameterNameWidthSizeL(box)));
                }

                return 0;
            }
            set
            {
                if(WithBoxWidthSizeL != value)
                {
                    Backup();

                    if(withBoxParameters == null)
                    {
                        withBoxParameters = new WithBoxParameters();
                    }

                    withBoxParameters.WidthSizeL = value;
                }
            }
        }

        /// <summary>
        /// 高さのサイズの数値
        /// </summary>
        public double WithBoxHeightSizeW
        {
            get
            {
                if(withBoxParameters != null)
                {
                    return withBoxParameters.HeightSizeW;
                }

                Chamber box = GetConnectedBox();
                if(box != null)
                {
                    return StringConvert.ToDouble(box.GetParameter(GetBoxParameterNameHeightSizeW(box)));
                }

                return 0;
            }
            set
            {
                if(WithBoxHeightSizeW != value)
                {
                    Backup();

                    if(withBoxParameters == null)
                    {
                        withBoxParameters = new WithBoxParameters();
                    }

                    withBoxParameters.HeightSizeW = value;
                }
            }
        }

        /// <summary>
        /// 奥行きのサイズの数値
        /// </summary>
        public double WithBoxDepthSizeH
        {
            get
            {
                if(withBoxParameters != null)
                {
                    return withBoxParameters.DepthSizeH;
                }

                Chamber box = GetConnectedBox();
                if(box != null)
                {
                    return StringConvert.ToDouble(box.GetParameter(GetBoxParameterNameDepthSizeH(box)));
                }

                return 0;
            }
            set
            {
                if(WithBoxDepthSizeH != value)
                {
                    Backup();

                    if(withBoxParameters == null)
                    {
                        withBoxParameters = new WithBoxParameters();
                    }

                    withBoxParameters.DepthSizeH = value;
                }
            }
        }

        /// <summary>
        /// ボックスと一体での丸ダクトサイズ
        /// </summary>
        public double WithBoxNeckSize
        {
            get
            {
                // The neck size is taken from the chained item at index 1; a missing item, a
                // missing size or a non-circular duct all give 0.
                ChainedItem pipe = get_ChainedItem(1);
                if(pipe != null)
                {
                    Size ductSize = pipe.Size;
                    if(ductSize != null)
                    {
                        if(ductSize.Type == SizeType.CircleDuct)
                        {
                            return pipe.Size.Value1;
                        }
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// ボックスと一体での角ダクトサイズW（幅）
        /// </summary>
        public double WithBoxNeckSizeW
        {
            get
            {
                // Returns the rectangular duct's width only when the size type is RectDuct;
                // circular ducts give 0 here and are covered by WithBoxNeckSize.
                ChainedItem pipe = get_ChainedItem(1);
                if(pipe != null)
                {
                    Size ductSize = pipe.Size;
                    if(ductSize != null)
                    {
                        if(ductSize.Type == SizeType.RectDuct)
                        {
                            return pipe.Size.W;
                        }
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// ボックスと一体での角ダクトサイズH（高さ）
        /// </summary>
        public double WithBoxNeckSizeH
        {
            get
            {
                ChainedItem pipe = get_ChainedItem(1);
                if(pipe != null)
                {
                    Size ductSize = pipe.Size;
                    if(ductSize != null)
                    {
                        if(ductSize.Type == SizeType.RectDuct)
                        {
                            return pipe.Size.H;
                        }
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// 基準階名（排煙区画に所属している場合は排煙区画の基準階名）
        /// </summary>
        public override String BaseFloorName
        {
            get
            {
                // The smoke exhaust area's base floor name is used only if this diffuser's
                // FloorHeightSetting contains it; otherwise the base class value is returned.
                if(this.IsEnabledSmokeExhaustArea && this.SmokeExhaustAreaID != 0)
                {
                    SmokeExhaustArea smokeExhaustArea = Database.SmokeExhaustAreas[this.SmokeExhaustAreaID];
                    if(smokeExhaustArea != null)
                    {
                        if(this.FloorHeightSetting.Contains(smokeExhaustArea.BaseFloorName))
                        {
                            return smokeExhaustArea.BaseFloorName;
                        }
                    }
                }

                return base.BaseFloorName;
            }
            set
            {
                // The current effective name is recomputed here with the same rule as the getter,
                // so it can be compared with the new value.
                if(this.IsEnabledSmokeExhaustArea)
                {
                    // 現在のベースフロア名
                    string baseFloorName = this.BaseFloorName;
                    if(this.SmokeExhaustAreaID != 0)
                    {
                        SmokeExhaustArea smokeExhaustArea = Database.SmokeExhaustAreas[this.SmokeExhaustAreaID];
                        if(smokeExhaustArea != null)
                        {
                            if(this.FloorHeightSetting.Contains(smokeExhaustArea.BaseFloorName))
                            {
                                // 所属している排煙区画のベースフロア名
                                baseFloorName = smokeExhaustArea.BaseFloorName;
                            }
                        }
                    }

                    // Writing happens if either the raw stored name or the effective name differs
                    // from the new value; for example, raw "3F" linked to an area on "2F" with
                    // value "3F" still writes, because the effective name is "2F".
                    if((this.RawBaseFloorName != value) ||
                       (baseFloorName != value))
                    {
                        base.Backup();

                        // Continuing that example, the raw name stays "3F" and, for a diffuser
                        // that is not external, the area link is set to 0 because "2F" differs
                        // from "3F", so the getter stops returning the area's floor.
                        this.RawBaseFloorName = value;

                        // 所属している排煙区画のベースフロア名と異なるベースフロア名を設定しようとした場合は、排煙区画との結びつきを切る
                        if(!this.IsExternal && (baseFloorName != value))
                        {
                            this.smokeExhaustAreaId = 0;
                        }
                    }
                }
                else
                {
                    // When the smoke exhaust area does not apply, the base class handles the name
                    // unchanged.
                    base.BaseFloorName = value;
                }
            }
        }

        /// <summary>
        /// 基準階が排煙区画の場合、依存してる所属排煙区画ID。排煙区画ではない場合、0を返す。
        /// </summary>
        public virtual uint SmokeExhaustAreaID
        {
            get
            {
                return this.smokeExhaustAreaId;
            }
            set
            {
                // Nothing changes, and Backup is not called, when the ID already has the requested
                // value.
                if(this.SmokeExhaustAreaID != value)
                {
                    base.Backup();

                    if(value == 0)
                    {
                        // The current effective name is read before the link is cleared and then
                        // written back, so the floor the diffuser showed while linked becomes its
                        // own stored name.
                        string baseFloorName = this.BaseFloorName;
                        this.smokeExhaustAreaId = 0;
                        this.BaseFloorName = baseFloorName;
                    }
                    else
                    {
                        // The ID is stored before BaseFloorName is assigned; in that setter the
                        // effective name then already equals the area's name, so the link just
                        // made is not cut again.
                        this.smokeExhaustAreaId = value;

                        SmokeExhaustArea baseFloorNameSmokeExhaustArea = Database.SmokeExhaustAreas[this.SmokeExhaustAreaID];
                        if(baseFloorNameSmokeExhaustArea != null)
                        {
                            // If the area's floor is not in FloorHeightSetting, the ID is kept but
                            // the base floor name is left as it was.
                            if(this.FloorHeightSetting.Contains(baseFloorNameSmokeExhaustArea.BaseFloorName))
                            {
                                this.BaseFloorName = baseFloorNameSmokeExhaustArea.BaseFloorName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ベースフロアの排煙区画情報を有効にするか
        /// </summary>
        public virtual bool IsEnabledSmokeExhaustArea
        {
            get
            {
                // With a purpose set: a smoke exhaust purpose enables the area; an unset-duct
                // purpose enables it only for Smoke2 parts; any other purpose disables it. With no
                // purpose, Smoke2 alone decides.
                Purpose purpose = this.GetPurpose();
                if(purpose != null)
                {
                    if(purpose.IsSmokeExhaust())
                    {
                        return true;
                    }

                    if(purpose.IsNotSetDuct())
                    {
                        return (this.IsSmoke2());
                    }
                    else
                    {
                        return false;
                    }
                }

                return (this.IsSmoke2());
            }
        }

        /// <summary>
        /// 所属している部屋のEntityKey。所属がない場合、EntityKey.Empty。
        /// </summary>
        public virtual EntityKey BelongRoomEntktyKey
        {
            get
            {
                // A missing room gives EntityKey.Empty; otherwise the key pairs the room's
                // ExternalID with its ID.
                Zone belongRoom = this.GetBelongRoom(true);
                if(belongRoom == null)
                {
                    return EntityKey.Empty;
                }

                EntityKey result = new EntityKey(belongRoom.ExternalID, belongRoom.ID);
                return result;
            }
        }

        /// <summary>
        /// 出力のための品種（排煙設備系の吹出口、排煙口で使われるプロパティ）
        /// </summary>
        public virtual string SmokeExhaustDiffuserKind
        {
            get { return EntityName; }
        }

        /// <summary>
        /// 出力のための開口比
        /// </summary>
        public virtual double SmokeExhaustDiffuserApertureRatio
        {
            get
            {
                double result;
                string con = null;
                // 開口比 is read as a percentage and scaled to a fraction, for example 80 becomes
                // 0.8.
                GetParameter("開口比", ref con);
                result = StringConvert.ToDouble(con);
                return result * 0.01;
            }
        }

        /// <summary>
        /// 出力のための位置をもらう
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                // External parts add their ExternalBasePoint offset, for example BasePoint (100,
                // 200) with an offset (1000, 0) gives (1100, 200); other parts use BasePoint
                // unchanged.
                if(this.IsExternal)
                {
                    Point delta = this.ExternalBasePoint;
                    Point point = this.BasePoint + delta;
                    return point;
                }
                else
                {
                    return this.BasePoint;
                }
            }
        }

    }
}
