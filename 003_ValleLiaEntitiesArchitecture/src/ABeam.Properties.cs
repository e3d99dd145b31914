/*
 * Exposes the beam's editable and derived properties: floor-relative heights of its ends, cut
 * angles at both ends, fire-resistant cover settings, beam number codes and a search box below the
 * beam. It also holds shape predicates, an arc reconstruction and rectangle outlines used when
 * clipping against a viewport. Most setters round or compare first and call Backup only when the
 * value really changes, so a no-op assignment leaves no undo entry. Height getters read corner
 * points of the beam and pass a Z through FloorHeightSetting to get a height relative to
 * BaseFloorName. Fire cover members share one ResistCoverSetting that is created on first write
 * and report fixed defaults while it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Drawing;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 梁
    /// </summary>
    public partial class ABeam : ArchitectureEntity
        , IMove
        , IRotate
        , IScale
        , IReverse
        , ICreatePrimitiveList
        , IMeasure
        , IModifyOnAxis
        , IModifyAngle
        , IModifyTilt
        , IRoute
        , IRouteInfomation
        , IFrameRoute
        , IFrameArcRoute
        , IBaseFloorName
        , IBeamPenetrationAreaTarget
        , IBeamNumber
        , IBeamUnderDistance
        , IFireCompartmentArchitecture
    {
        /// <summary>
        /// 点筆点(下側から)
        /// </summary>
        public double IntervalFromUpperBottom
        {
            // For a straight beam whose two upper ends sit at different heights, takes the higher
            // upper end, moves it back along Normal by BackOfBeamWithOffsetOfBack and returns its
            // Z as a height above BaseFloorName. Example with Normal equal to +Z: left upper Z
            // 3000, right upper Z 2800 and a depth of 600 give a point at Z 2400, which is then
            // converted relative to the floor.
            get
            {
                if (false == IsShapeArc())
                {
                    // 逆梁の場合
                    if (LeftPointOfUpperIgnoreCut.Z > RightPointOfUpperIgnoreCut.Z)
                    {
                        var offset = Normal * this.BackOfBeamWithOffsetOfBack;
                        var temp = LeftPointOfUpperIgnoreCut - offset;
                        return FloorHeightSetting.GetReviceHeightFromFloor(temp.Z, this.BaseFloorName);
                    }
                    else if (LeftPointOfUpperIgnoreCut.Z < RightPointOfUpperIgnoreCut.Z)
                    {
                        var offset = Normal * this.BackOfBeamWithOffsetOfBack;
                        var temp = RightPointOfUpperIgnoreCut - offset;
                        return FloorHeightSetting.GetReviceHeightFromFloor(temp.Z, this.BaseFloorName);
                    }
                }
                // Reached for arc-shaped beams and when both upper ends are at the same Z, so in
                // those cases the tilt-specific value equals the general one.
                return this.IntervalFromBottom;
            }
        }

        /// <summary>
        /// 点筆野(下側から)
        /// </summary>
        public double IntervalFromLowerBottom
        {
            // Mirror of IntervalFromUpperBottom that uses the lower of the two upper ends: when
            // the left end is higher the right end is measured, and the other way round. Both
            // properties give the same value for level or arc beams.
            get
            {
                if (false == IsShapeArc())
                {
                    // 逆梁の場合
                    if (LeftPointOfUpperIgnoreCut.Z > RightPointOfUpperIgnoreCut.Z)
                    {
                        var offset = Normal * this.BackOfBeamWithOffsetOfBack;
                        var temp = RightPointOfUpperIgnoreCut - offset;
                        return FloorHeightSetting.GetReviceHeightFromFloor(temp.Z, this.BaseFloorName);
                    }
                    else if (LeftPointOfUpperIgnoreCut.Z < RightPointOfUpperIgnoreCut.Z)
                    {
                        var offset = Normal * this.BackOfBeamWithOffsetOfBack;
                        var temp = LeftPointOfUpperIgnoreCut - offset;
                        return FloorHeightSetting.GetReviceHeightFromFloor(temp.Z, this.BaseFloorName);
                    }
                }
                return this.IntervalFromBottom;
            }
        }

        /// <summary>
        /// 捨点筆点(梁桁下高さ計算用)
        /// </summary>
        public double IntervalFromBottommost
        {
            // For straight beams, takes the lowest Z of the two lower end points and converts it
            // to a height above BaseFloorName; arc-shaped beams return IntervalFromBottom instead.
            get
            {
                // 円弧か否か?
                if (false == IsShapeArc())
                {
                    var zList = new List<double>()
                        {
                            this.LeftPointOfLower.Z
                            , this.RightPointOfLower.Z
                        };

                    var h = zList.Min();
                    return FloorHeightSetting.GetReviceHeightFromFloor(h, this.BaseFloorName);
                }
                return this.IntervalFromBottom;
            }

            // The setter moves the beam vertically instead of storing a value: it rounds the
            // input, records an undo point, measures the gap to the current getter result and
            // shifts basePoint.Z by that gap. Example: a current value of 2400 and a new value of
            // 2500 give a delta of 100, so basePoint.Z rises by 100.
            set
            {
                value = Calc.RoundEntity(value);
                this.Backup();
                // The delta is taken from the getter, which reads the lowest lower end, so for a
                // sloped beam the requested height applies to its lowest end rather than to the
                // base point.
                var delta = value - this.IntervalFromBottommost;
                this.basePoint.Z = this.basePoint.Z + delta;
            }
        }

        /// <summary>
        /// 捨点筆点(下側から)
        /// </summary>
        public double IntervalFromUpperBottommost
        {
            // Uses the same end choice as IntervalFromUpperBottom, but returns the lower-corner Z
            // of that end with cuts ignored, instead of offsetting the upper point by the beam
            // depth. Level or arc beams fall back to IntervalFromBottommost.
            get
            {
                if (false == IsShapeArc())
                {
                    // 逆梁の場合
                    if (LeftPointOfUpperIgnoreCut.Z > RightPointOfUpperIgnoreCut.Z)
                    {
                        return FloorHeightSetting.GetReviceHeightFromFloor(this.LeftPointOfLowerIgnoreCut.Z, this.BaseFloorName);
                    }
                    else if (LeftPointOfUpperIgnoreCut.Z < RightPointOfUpperIgnoreCut.Z)
                    {
                        return FloorHeightSetting.GetReviceHeightFromFloor(this.RightPointOfLowerIgnoreCut.Z, this.BaseFloorName);
                    }
                }
                return this.IntervalFromBottommost;
            }
        }

        /// <summary>
        /// 捨点筆野(下側から)
        /// </summary>
        public double IntervalFromLowerBottommost
        {
            // Counterpart that uses the end whose upper point is lower; for a beam rising from
            // left to right it reports the left lower corner.
            get
            {
                if (false == IsShapeArc())
                {
                    // 逆梁の場合
                    if (LeftPointOfUpperIgnoreCut.Z > RightPointOfUpperIgnoreCut.Z)
                    {
                        return FloorHeightSetting.GetReviceHeightFromFloor(this.RightPointOfLowerIgnoreCut.Z, this.BaseFloorName);
                    }
                    else if (LeftPointOfUpperIgnoreCut.Z < RightPointOfUpperIgnoreCut.Z)
                    {
                        return FloorHeightSetting.GetReviceHeightFromFloor(this.LeftPointOfLowerIgnoreCut.Z, this.BaseFloorName);
                    }
                }
                return this.IntervalFromBottommost;
            }
        }
        ///
        /// IBaseFloorName
        ///
        /// <summary>
        /// ベースフロア
        /// </summary>
        public virtual string BaseFloorName
        {
            // When no floor name is stored, the floor is derived on every read from BasePoint.Z
            // through GetReviceHeight. The derived name is returned but not written back, so it
            // follows the beam when the beam is moved.
            get
            {
                var baseFloorName = this.baseFloorName;
                if(string.IsNullOrEmpty(baseFloorName))
                {
                    // Only the floor name filled through ref is used; the height that
                    // GetReviceHeight fills is discarded.
                    double dummy = 0.0;
                    this.FloorHeightSetting.GetReviceHeight(this.BasePoint.Z, ref baseFloorName, ref dummy);
                }
                return baseFloorName;
            }
            set
            {
                // Equal names return early so that no undo entry is recorded.
                if (this.baseFloorName == value) return;
                this.Backup();
                this.baseFloorName = value;
            }
        }

        /// <summary>
        /// 腹板の厚さ
        /// </summary>
        public double WebThickness
        {
            get { return this.webThickness; }
            set
            {
                // The value is rounded before the comparison, so an input that rounds to the
                // current thickness changes nothing.
                value = Calc.RoundEntity(value);
                if (this.webThickness != value)
                {
                    this.Backup();
                    this.webThickness = value;
                    // A real change to the web thickness re-runs the optimization of linked beam
                    // penetration areas; a flange thickness change does not trigger it.
                    LinkedBeamPenetrationAreaOptimization();
                }
            }
        }

        /// <summary>
        /// 上下フランジの厚さ
        /// </summary>
        public double FlangeThickness
        {
            get { return this.flangeThickness; }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.flangeThickness != value)
                {
                    this.Backup();
                    this.flangeThickness = value;
                }
            }
        }

        /// <summary>
        /// 始点側切断部ベクトル
        /// </summary>
        public Point CutVector1
        {
            get { return this.cutVector1; }
            set
            {
                // Cut vectors are stored exactly as given; CutAngle1 and CutAngle2 read them back
                // as signed angles.
                if (this.cutVector1 == value)
                {
                    return;
                }
                this.Backup();
                this.cutVector1 = value;
            }
        }

        /// <summary>
        /// 終点側切断部ベクトル
        /// </summary>
        public Point CutVector2
        {
            get { return this.cutVector2; }
            set
            {
                if (this.cutVector2 == value)
                {
                    return;
                }
                this.Backup();
                this.cutVector2 = value;
            }
        }

        /// <summary>
        /// 始点側切断部角度(度)
        /// </summary>
        public double CutAngle1
        {
            // Measures the start cut vector against the reversed beam direction, because the start
            // end faces backwards. The angle is made negative when the cut vector is less than 90°
            // from YVector. Example: a cut vector equal to -Vector yields 0, and one turned 30°
            // toward YVector yields -30.
            get
            {
                var base1 = -this.Vector;
                var angle = this.CutVector1.Angle(base1);
                var ry = this.YVector.Angle(this.CutVector1);

                if (ry < 90.0)
                {
                    angle = -angle;
                }

                return angle;
            }
            set
            {
                // The comparison uses the computed angle within tolerance, so re-applying the
                // displayed angle keeps the stored vector and creates no undo entry.
                if (Calc.IsNearValue(this.CutAngle1, value))
                {
                    return;
                }
                this.Backup();
                // The vector is rebuilt from the reversed beam direction and rotated about Normal
                // by the given degrees, so any earlier cut vector is replaced, not adjusted.
                this.cutVector1 = -this.Vector;
                this.cutVector1.RotateV(this.Normal, value);
            }
        }

        /// <summary>
        /// 終点側切断部角度(度)
        /// </summary>
        public double CutAngle2
        {
            // Measures against Vector itself, and the sign rule is the reverse of CutAngle1
            // (negative when ry is 90° or more) to match the opposite base vector. A cut turned
            // 30° toward YVector gives +30 here, while the same turn at the start end gives -30.
            get
            {
                var angle = this.CutVector2.Angle(this.Vector);
                var ry = this.YVector.Angle(this.CutVector2);

                if (ry >= 90.0)
                {
                    angle = -angle;
                }

                return angle;
            }
            set
            {
                if (Calc.IsNearValue(this.CutAngle2, value))
                {
                    return;
                }
                this.Backup();
                // As in the CutAngle1 setter, the stored vector is replaced by Vector rotated
                // about Normal.
                this.cutVector2 = this.Vector;
                this.cutVector2.RotateV(this.Normal, value);
            }
        }

        /// <summary>
        /// 建築寸法表示タイトル
        /// </summary>
        public override string ArchitectureTypeName
        {
            // Beam types other than the three checked return an empty string.
            get
            {
                string dmyStr = "";
                if (Type == BeamType.Cube)
                {
                    dmyStr = "梁";
                }
                else if (Type == BeamType.HType)
                {
                    dmyStr = "H鋼梁";
                }
                else if (Type == BeamType.ArcType)
                {
                    dmyStr = "円弧梁";
                }
                return dmyStr;
            }
        }

        /// <summary>
        /// 検索範囲上限床名
        /// </summary>
        public virtual string SearchFloorName
        {
            get
            {
                // A null field is turned into an empty string on read, so this property never
                // returns null.
                if (this.searchFloorName == null)
                {
                    this.searchFloorName = "";
                }
                return this.searchFloorName;
            }
            set
            {
                if (this.searchFloorName == value) return;
                this.Backup();
                this.searchFloorName = value;
            }
        }

        /// <summary>
        /// 始点(幅方向中央)
        /// </summary>
        public virtual Point StartPoint
        {
            get
            {
                // The midpoint of the left upper and left lower points; EndPoint does the same
                // with the right points.
                var lpl = LeftPointOfLower;
                return (LeftPointOfUpper + lpl) * 0.5;
            }
        }

        /// <summary>
        /// 終点(幅方向中央)
        /// </summary>
        public virtual Point EndPoint
        {
            get
            {
                var rpl = RightPointOfLower;
                return (RightPointOfUpper + rpl) * 0.5;
            }
        }

        /// <summary>
        /// 折れ線を含むか否か
        /// </summary>
        public bool HaveBrokenLine
        {
            get { return this.haveBrokenLine; }
            set
            {
                if (this.haveBrokenLine != value)
                {
                    this.Backup();
                    this.haveBrokenLine = value;
                }
            }
        }

        /// <summary>
        /// 寸法表示テキスト形式
        /// </summary>
        public string FormatedSize
        {
            get
            {
                // Builds a fallback pattern from breadth and depth rounded to whole numbers, for
                // example 300 and 600 give "300×600H". It is passed as the default to
                // Settings.GetString for the configured key, and the chosen pattern is then
                // expanded by GetPropertyTextByFormat.
                string formatDefault = Calc.Round(this.BreadthOfBeam, 0) + "×" + Calc.Round(this.BackOfBeam, 0) + "H";
                const string settingString = "StaticSettings.Facility.SizeFormatBeam";
                var format = Settings.GetString(settingString, formatDefault);
                return this.GetPropertyTextByFormat(format);
            }
        }

        /// <summary>
        /// 耐火被覆する/しない
        /// </summary>
        public bool IsResistCover
        {
            get { return this.resistCover; }
            set
            {
                if (this.IsResistCover != value)
                {
                    this.Backup();
                    // The old flag is read before the assignment, so the setting is created if
                    // needed and reset through CommandReset only on an off-to-on change; turning
                    // the cover off keeps the setting object as it is.
                    if (this.resistCover == false)
                    {
                        if (this.resistCoverSetting == null)
                        {
                            this.resistCoverSetting = new ResistCoverSetting();
                        }
                        this.resistCoverSetting.CommandReset();
                    }
                    this.resistCover = value;
                }
            }
        }

        /// <summary>
        /// 被覆形状
        /// </summary>
        public ResistCoverSetting.Shape ResistCoverShape
        {
            // While no setting object exists the getter reports HShape. The setter compares
            // against that reported value, so assigning HShape to a beam without a setting creates
            // nothing; any other value creates the setting after Backup.
            get { return this.resistCoverSetting == null ? ResistCoverSetting.Shape.HShape : this.resistCoverSetting.CoverShape; }
            set
            {
                if (this.ResistCoverShape != value)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.CoverShape = value;
                }
            }
        }

        /// <summary>
        /// 被覆厚さ
        /// </summary>
        public int ResistCoverThickness
        {
            // Reads 25 while no setting exists, so assigning 25 then leaves the setting uncreated.
            get { return this.resistCoverSetting == null ? 25 : this.resistCoverSetting.Thickness; }
            set
            {
                if (this.ResistCoverThickness != value)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.Thickness = value;
                }
            }
        }

        /// <summary>
        /// データ持ちで耐火被覆表示をスキップする
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("NonShowResistCover")]
        public bool this[uint viewID]
        {
            // The IndexerName attribute exposes this indexer under the name NonShowResistCover.
            // Each view ID maps to its own skip flag, and a missing setting reads as false for
            // every view.
            get { return this.resistCoverSetting == null ? false : this.resistCoverSetting[viewID]; }
            set
            {
                // Writes for view ID 0 are ignored, so view 0 can never be marked as skipped.
                if (this[viewID] != value && viewID != 0)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting[viewID] = value;
                }
            }
        }

        /// <summary>
        /// 線色
        /// </summary>
        public short ResistCoverColor
        {
            // Reads 0 while no setting exists; as with the other cover setters, the setting is
            // created only when the new value differs from that default.
            get { return this.resistCoverSetting == null ? (short)0 : this.resistCoverSetting.Color; }
            set
            {
                if (this.ResistCoverColor != value)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.Color = value;
                }
            }
        }

        /// <summary>
        /// 線種
        /// </summary>
        public short ResistCoverWidth
        {
            // Reads 1 while no setting exists.
            get { return this.resistCoverSetting == null ? (short)1 : this.resistCoverSetting.Width; }
            set
            {
                if (this.ResistCoverWidth != value)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.Width = value;
                }
            }
        }

        /// <summary>
        /// ハッチングパターン
        /// </summary>
        public short ResistCoverPattern
        {
            // Reads 2 while no setting exists.
            get { return this.resistCoverSetting == null ? (short)2 : this.resistCoverSetting.Pattern; }
            set
            {
                if (this.ResistCoverPattern != value)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.Pattern = value;
                }
            }
        }

        /// <summary>
        /// ハッチングスタイル
        /// </summary>
        public short ResistCoverHatchStyleType
        {
            get { return this.resistCoverSetting == null ? (short)0 : this.resistCoverSetting.HatchStyleType; }
            set
            {
                if (this.ResistCoverHatchStyleType != value)
                {
                    this.Backup();
                    if (resistCoverSetting == null)
                    {
                        resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.HatchStyleType = value;
                    // Choosing a hatch style above 0 while the stored pitch is below 0.1 seeds the
                    // pitch with that style's pitch from Application.HatchStyles. Style 0 leaves
                    // the pitch untouched.
                    if (resistCoverSetting.HatchStyleType > 0 && resistCoverSetting.HatchPitch < 0.1f)
                    {
                        this.resistCoverSetting.HatchPitch = Application.HatchStyles.GetHatchPitch(resistCoverSetting.HatchStyleType);
                    }
                }
            }
        }

        /// <summary>
        /// ハッチングピッチ
        /// </summary>
        public float ResistCoverHatchPitch
        {
            get
            {
                // Returns 0 when there is no setting at all. A stored pitch below 0.1 counts as
                // unset and is replaced on read by the style's pitch, without being stored.
                if (this.resistCoverSetting == null) return 0;
                float pitch = this.resistCoverSetting.HatchPitch;
                if(pitch<0.1f)
                {
                    pitch = Application.HatchStyles.GetHatchPitch(this.resistCoverSetting.HatchStyleType);
                }
                return pitch;
            }
            set
            {
                // Pitches below 0.1 are ignored, matching the getter's threshold for an unset
                // pitch. Because the comparison is against the getter, assigning the style's pitch
                // while the stored pitch is unset stores nothing.
                if (this.ResistCoverHatchPitch != value && value >= 0.1f)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.HatchPitch = value;
                }
            }
        }

        /// <summary>
        /// ハッチング線幅
        /// </summary>
        public short ResistCoverHatchWidth
        {
            // A missing setting or a stored width of 0 both read as 1, and the setter ignores 0,
            // so the reported hatch width is never 0.
            get { return this.resistCoverSetting == null ? (short)1 : (short)(this.resistCoverSetting.HatchWidth == 0 ? 1 : resistCoverSetting.HatchWidth); }
            set
            {
                if (this.ResistCoverHatchWidth != value && value != 0)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.HatchWidth = value;
                }
            }
        }

        /// <summary>
        /// 塗潰し
        /// </summary>
        public PaintFlags ResistCoverPaint
        {
            // default(PaintFlags) is reported while no setting exists.
            get { return this.resistCoverSetting == null ? default(PaintFlags) : this.resistCoverSetting.Paint; }
            set
            {
                if (this.ResistCoverPaint != value)
                {
                    this.Backup();
                    if (this.resistCoverSetting == null)
                    {
                        this.resistCoverSetting = new ResistCoverSetting();
                    }
                    this.resistCoverSetting.Paint = value;
                }
            }
        }
        #region 梁桁下高さ, 梁開口用梁の書き出し用共通処理
        /// <summary>
        /// 下端レベル比較用図形があるか否か
        /// </summary>
        public virtual bool IsBeamPenetrationAreaTarget
        {
            // Arc-shaped beams are left out of penetration-area comparisons; an arc-type beam with
            // zero arc offset still takes part, because IsShapeArc returns false for it.
            get { return !IsShapeArc(); }
        }

        /// <summary>
        /// 主梁、間柱高さ用途
        /// </summary>
        public virtual bool IsBeamAndPillar
        {
            get { return !IsShapeArc(); }
        }
        #endregion
        /// <summary>
        /// 梁符号有効化
        /// </summary>
        public virtual bool EnableBeamNumber
        {
            get { return true; }
        }

        /// <summary>
        /// 梁符号コード
        /// </summary>
        public virtual string BeamNumberCode
        {
            get { return this.beamNumberCode; }
            set
            {
                // Null and empty codes count as the same value, so switching between them records
                // no undo entry.
                if (string.IsNullOrEmpty(this.beamNumberCode) && string.IsNullOrEmpty(value))
                {
                    return;
                }
                else if (this.beamNumberCode == value)
                {
                    return;
                }
                this.Backup();
                this.beamNumberCode = value;
            }
        }

        /// <summary>
        /// 梁符号コード枝番
        /// </summary>
        public virtual string BeamNumberSubCode
        {
            get { return this.beamNumberSubCode; }
            set
            {
                // Same null/empty equivalence as BeamNumberCode.
                if (string.IsNullOrEmpty(this.beamNumberSubCode) && string.IsNullOrEmpty(value))
                {
                    return;
                }
                else if (this.beamNumberSubCode == value)
                {
                    return;
                }
                this.Backup();
                this.beamNumberSubCode = value;
            }
        }


        /// <summary>
        /// 切抜き法線と断面Y軸ベクトルにより線表示の有効／無効を制御する
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            // Returns BOTH unconditionally; GetRectangles passes it to GetClipLineResult.
            get { return ViewportClip.CutTypes.BOTH; }
        }

        /// <summary>
        /// 任意入力ユーザ入力したか否か
        /// </summary>
        public virtual bool IsUserInput
        {
            get { return this.isUserInput; }
            set
            {
                if (this.isUserInput != value)
                {
                    this.Backup();
                    this.isUserInput = value;
                }
            }
        }

        /// <summary>
        /// ユーザ入力した任意入力の離れ
        /// </summary>
        public virtual double UserInputDistance
        {
            get { return this.userInputDistance; }
            set
            {
                value = Calc.RoundEntity(value);
                // Every assignment marks the distance as user input. Even an unchanged value
                // records an undo point and sets the flag when the flag was still false.
                if (value != this.userInputDistance || this.isUserInput == false)
                {
                    this.Backup();
                    this.userInputDistance = value;
                    this.isUserInput = true;
                }
            }
        }

        /// <summary>
        /// 梁桁下検討用の探索検討用ボックス
        /// </summary>
        public virtual Box SearchAreaBox
        {
            get
            {
                // An empty Box is returned in each unsupported case: Normal not parallel to Z,
                // four lower-face corners not at one Z, or a clearance height that is zero or
                // negative.
                var ret = new Box();
                var zVector = Point.ZVector;

                // 法線ベクトルが鉛直方向に平行で、下面が水平な場合のみ有効
                if (this.Normal.IsParallel(zVector) && Calc.IsNearValue(this.LeftBottomPointOfLower.Z, this.LeftTopPointOfLower.Z) && Calc.IsNearValue(this.LeftTopPointOfLower.Z, this.RightTopPointOfLower.Z) && Calc.IsNearValue(this.LeftTopPointOfLower.Z, this.RightBottomPointOfLower.Z))
                {
                    var fh = this.FloorHeightSetting;
                    string searchLevel = "";
                    double height = 0.0;
                    // With no search floor name, GetReviceHeight(true, ...) supplies the clearance
                    // for the lower face centre and the level name it fills is unused. Otherwise
                    // the clearance is the height of that centre relative to SearchFloorName.
                    if (string.IsNullOrEmpty(this.SearchFloorName))
                    {
                        fh.GetReviceHeight(true, this.CenterPointOfLower.Z, ref searchLevel, ref height);
                    }
                    else
                    {
                        height = fh.GetReviceHeightFromFloor(this.CenterPointOfLower.Z, this.SearchFloorName);
                    }
                    if (height <= 0.0) return ret;

                    // This branch tests Type, not IsShapeArc, so an arc-type beam with zero offset
                    // also builds its box from the bounding box. The centre moves down YVector by
                    // half the beam depth plus the clearance, then along the box normal by half
                    // the bounding depth.
                    if (this.Type == BeamType.ArcType)
                    {
                        var bb = this.GetBoundingBox();
                        var n = bb.Normal * bb.Depth * 0.5;
                        var vec2 = bb.YVector * ((this.BackOfBeam * 0.5) + height);
                        var p = bb.Center - vec2 + n;
                        ret.Center = p;
                        ret.Vector = bb.Vector;
                        ret.Normal = bb.YVector;
                        ret.Width = bb.Width;
                        ret.Height = bb.Depth;
                    }
                    else
                    {
                        // For other beams the centre is lowered along Normal by the clearance from
                        // the lower face centre, with length by breadth as the footprint and the
                        // clearance as the depth. Example: a clearance of 2500 with Normal +Z puts
                        // the centre 2500 below the lower face centre.
                        var offset = this.Normal * height;
                        var center = this.CenterPointOfLower - offset;
                        ret.Center = center;

                        var v = this.Vector;
                        ret.Vector = v;

                        var n = this.Normal;
                        ret.Normal = n;
                        ret.Width = this.Length;
                        ret.Height = this.BreadthOfBeam;
                    }
                    ret.Depth = height;
                }
                return ret;
            }
        }
        /// <summary>
        /// 形状判定、円弧
        /// </summary>
        /// <returns>円弧の場合 真、円弧以外の場合 偽</returns>
        public bool IsShapeArc()
        {
            // Requires both ArcType and a nonzero OffsetOfArc; the test is an exact comparison
            // with 0.0, so any nonzero offset counts as an arc.
            return this.Type == BeamType.ArcType && this.OffsetOfArc != 0.0 ? true : false;
        }

        /// <summary>
        /// 形状判定、斜め材
        /// </summary>
        /// <returns>斜め材の場合 真、斜め材以外の場合 偽</returns>
        public bool IsShapeOffsetOfBack()
        {
            // True only for non-arc types with a nonzero OffsetOfBack.
            return this.Type != BeamType.ArcType && this.OffsetOfBack != 0.0 ? true : false;
        }

        /// <summary>
        /// 形状判定、左側納め
        /// </summary>
        /// <returns>左側納めの場合 真、左側納め以外の場合 偽</returns>
        public bool IsShapeLeftCut()
        {
            // A cut applies to a non-arc beam only when it has no back offset and a start cut
            // angle that is not near zero.
            return this.Type != BeamType.ArcType && this.OffsetOfBack == 0.0 && !Calc.IsNearZero(this.CutAngle1) ? true : false;
        }

        /// <summary>
        /// 形状判定、左側ハンチ
        /// </summary>
        /// <returns>左側ハンチの場合 真、左側ハンチ以外の場合 偽</returns>
        public bool IsShapeLeftHaunch()
        {
            // Only Cube and HType beams can have a haunch, and only when the start end is not cut
            // (a back offset exists or the cut angle is near zero). Because of this,
            // IsShapeLeftCut and IsShapeLeftHaunch are never both true.
            if (this.Type == BeamType.Cube || this.Type == BeamType.HType)
            {
                if (this.OffsetOfBack != 0.0 || Calc.IsNearZero(this.CutAngle1))
                {
                    if (this.HaunchStyle1 != HaunchStyle.None)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 形状判定、右側納め
        /// </summary>
        /// <returns>右側納めの場合 真、右側納め以外の場合 偽</returns>
        public bool IsShapeRightCut()
        {
            return this.Type != BeamType.ArcType && this.OffsetOfBack == 0.0 && !Calc.IsNearZero(this.CutAngle2) ? true : false;
        }

        /// <summary>
        /// 形状判定、右側ハンチ
        /// </summary>
        /// <returns>右側ハンチの場合 真、右側ハンチ以外の場合 偽</returns>
        public bool IsShapeRightHaunch()
        {
            // Same rule at the end point, using CutAngle2 and HaunchStyle2, so it excludes
            // IsShapeRightCut.
            if (this.Type == BeamType.Cube || this.Type == BeamType.HType)
            {
                if (this.OffsetOfBack != 0.0 || Calc.IsNearZero(this.CutAngle2))
                {
                    if (this.HaunchStyle2 != HaunchStyle.None)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 形状判定、H型鋼パラメーター有効
        /// </summary>
        /// <returns>H型鋼パラメーター有効の場合 真、それ以外の場合 偽</returns>
        public bool IsShapeHType()
        {
            return this.Type == BeamType.HType ? true : false;
        }

        /// <summary>
        /// 形状判定、坂勾配有効
        /// </summary>
        /// <returns>坂勾配有効の場合 真、それ以外の場合 偽</returns>
        public bool IsShapeSloped()
        {
            // A back offset counts as sloped outright; otherwise the beam is sloped unless
            // Point.ZVector.IsVertical(Vector) holds.
            return this.IsShapeOffsetOfBack() ? true : Point.ZVector.IsVertical(this.Vector) ? false : true;
        }

        /// <summary>
        /// 形状判定、ハンチ
        /// </summary>
        /// <returns>ハンチ形状の場合 真、それ以外の場合 偽</returns>
        public bool IsShapeHaunch()
        {
            return IsShapeLeftHaunch() || IsShapeRightHaunch() ? true : false;
        }

        /// <summary>
        /// GetArc
        /// </summary>
        /// <returns></returns>
        public Arc GetArc()
        {
            // Rebuilds the arc from half the chord, l = Length/2, and the sagitta ofs =
            // OffsetOfArc: ang is half the central angle and r = l / sin(ang). Example: l 1000 and
            // ofs 500 give atan2 ≈ 1.107, ang ≈ 0.927 rad (53.13°), r = 1250 and a sweep of about
            // 106.26°.
            var l = this.Length * 0.5;
            var ofs = OffsetOfArc;

            var ang = System.Math.PI - ((System.Math.Atan2(l, ofs) * 2.0));
            var r = l / (System.Math.Sin(ang));
            // The centre sits r - ofs behind BasePoint along YVector, which is 1250 - 500 = 750 in
            // the example. A negative ofs makes ang and r negative (ofs -500 gives r -1250 and a
            // centre 750 ahead along YVector), so Normal is flipped and the radius and sweep are
            // taken as absolute values.
            var offset = this.YVector * (r - ofs);
            var centerP = this.BasePoint - offset;

            // The arc starts at the direction toward the upper right point and sweeps from
            // StartAngle 0.
            var vec = (this.RightPointOfUpper - centerP).UnitVector();

            var n = ofs < 0 ? -this.Normal : this.Normal;

            var sweep = System.Math.Abs(Angle.ToDegree(ang * 2.0));

            var arc = new Arc()
            {
                Center = centerP
                , Vector = vec
                , Normal = n
                , Radius = System.Math.Abs(r)
                , StartAngle = 0.0
                , SweepAngle = sweep
            };
            return arc;
        }

        #region 深線検討領域
        /// <summary>
        /// 短手ボックス表示エリア
        /// </summary>
        /// <returns></returns>
        protected Rectangle GetRectangle()
        {
            // Builds one rectangle for the whole beam, centred at BasePoint, with length by
            // breadth along the beam direction.
            var rec = new Rectangle();
            var zVec = Point.ZVector;
            var n1 = this.Normal;
            bool cutNormal = false;
            // IsParallel reports through cutNormal, and when the flag is set the rectangle normal
            // is reversed.
            n1.IsParallel(zVec, ref cutNormal);

            rec.Center = this.BasePoint;
            rec.Width = this.Length;
            rec.Height = this.BreadthOfBeam;
            rec.Vector = this.Vector;
            if (cutNormal)
            {
                rec.Normal = -this.Normal;
            }
            else
            {
                rec.Normal = this.Normal;
            }
            return rec;
        }

        /// <summary>
        /// クリッピング後の表示エリアリスト
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="clipCheck"></param>
        /// <returns></returns>
        protected List<Rectangle> GetRectangles(Viewport viewport, bool clipCheck)
        {
            var ret = new List<Rectangle>();

            //クリッピング
            var ccb = this.GetClipLineResult(this.ClipCutType, false, this.GetClipBaseLine(), viewport, clipCheck);
            // When clipping leaves the base line's start and end unchanged, the single whole-beam
            // rectangle is returned; otherwise one rectangle is built per clipped segment.
            if (ccb.IsNotChangeSE())
            {
                ret.Add(this.GetRectangle());
            }
            else
            {
                // クリッピングした長手中心線
                foreach (var lcc in ccb)
                {
                    //梁中心位置にシフト
                    var clipMidLine = lcc.Line;
                    // Both ends of each segment move along Normal by half of
                    // BackOfBeamWithOffsetOfBack. For example, a depth of 600 moves each end 300,
                    // and a 2000-long segment becomes a rectangle 2000 wide centred on its shifted
                    // midpoint.
                    clipMidLine.S += Normal * BackOfBeamWithOffsetOfBack * 0.5;
                    clipMidLine.E += Normal * BackOfBeamWithOffsetOfBack * 0.5;
                    var rec = new Rectangle();

                    var zVec = Point.ZVector;
                    var n1 = this.Normal;
                    bool cutNormal = false;
                    // Uses the same normal orientation rule as GetRectangle, so clipped and
                    // unclipped rectangles face the same way.
                    n1.IsParallel(zVec, ref cutNormal);
                    rec.Center = clipMidLine.Middle;
                    rec.Width = clipMidLine.Length();
                    rec.Height = this.BreadthOfBeam;
                    rec.Vector = this.Vector;
                    if (cutNormal)
                    {
                        rec.Normal = -this.Normal;
                    }
                    else
                    {
                        rec.Normal = this.Normal;
                    }
                    ret.Add(rec);
                }
            }
            return ret;
        }
        #endregion
    }
}
