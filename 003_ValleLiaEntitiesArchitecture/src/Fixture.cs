using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Entities.Architecture
{
    using Point = ValleLia.Math.Point;
    using Rectangle = ValleLia.Math.Rectangle;
    using Box = ValleLia.Math.Box;
    using Line = ValleLia.Primitives.Line;
    using Arc = ValleLia.Primitives.Arc;
    using PolygonMesh = ValleLia.Primitives.PolygonMesh;
    using StringCollection = System.Collections.Specialized.StringCollection;

    /// <summary>
    /// 開口（窓・扉）を扱うエンティティクラスです。
    /// </summary>
    [Serializable()]
    public class Fixture : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure,
        IModifyOnAxis, IRouteInfomation, IBaseFloorName
    {
        #region variables

        /// <summary>
        /// When null or empty, the BaseFloorName getter works out a floor from BasePoint.Z on every
        /// read instead of storing one, so an unnamed opening follows its height to another floor.
        /// </summary>
        private string baseFloorName; // 基準階
        /// <summary>
        /// Center of the opening's lower face, in the middle of the wall thickness; every derived
        /// point, primitive and box is an offset from it, and IntervalFromBottom and
        /// IntervalFromTop edit only its Z component.
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// Width direction. Derived points multiply it by half widths without normalizing it, so
        /// distances match Breadth only while it has unit length; Rotate and Reverse change it,
        /// while Move and Scale leave it alone.
        /// </summary>
        private Point vector;
        /// <summary>
        /// Height direction along which Depth runs from basePoint to the upper face; together with
        /// vector it defines YVector, the direction across the wall.
        /// </summary>
        private Point normal;
        private PaintFlags paint;
        private short penColor;
        private short penWidth;
        private short penPattern;
        private short hatchStyle;
        /// <summary>
        /// Hatch spacing; any value below 0.1 counts as unset, and the HatchPitch getter then
        /// reports the pitch registered for hatchStyle instead.
        /// </summary>
        private float hatchPitch;
        /// <summary>
        /// Dash pattern factor; a stored zero is read back as 1 and the setter refuses to store
        /// zero.
        /// </summary>
        private short hatchWidth;
        private uint cgColor;
        private FixtureCategoryFlags fixtureCategory; // 開口分類（窓・扉）
        private FixtureTypeFlags fixtureType;
        /// <summary>
        /// Width of the main leaf. For MainAndExt the extension leaf is added to it, and for
        /// SwingBoth it already spans both leaves, which is why switching FixtureType into or out
        /// of SwingBoth doubles or halves it.
        /// </summary>
        private double breadthOfMain;
        /// <summary>
        /// Exposed as BreadthOfExtension and saved under that key; BreadthIncludeFrame counts it
        /// only while fixtureType is MainAndExt, so for other types it can hold any value without
        /// changing the size.
        /// </summary>
        private double breadthOfChild; // 子幅
        /// <summary>
        /// Extent along normal from basePoint to the upper face, not counting the frame.
        /// </summary>
        private double depth;
        /// <summary>
        /// Extent across the wall along YVector, centered on basePoint; AttachToParentWall replaces
        /// it with the parent wall's thickness.
        /// </summary>
        private double thickness;
        private bool haveFrame; // 額縁の有無
        /// <summary>
        /// Added once at each side of the width; along the depth it is added twice for windows and
        /// once for every other category, see DepthIncludeFrame.
        /// </summary>
        private double frameWidth;
        /// <summary>
        /// Also added on both faces of the wall to framed corner points and frame rectangles, and
        /// twice to the GetRectangle height.
        /// </summary>
        private double frameLugSize; // 額縁の飛び出し寸法
        /// <summary>
        /// Mirrors the leaf layout: it moves door hinges to the other end, swaps the main and
        /// extension leaf sides, and puts sliding panels on the opposite faces; Reverse toggles it
        /// and IFC export maps it to RIGHT instead of LEFT operation types.
        /// </summary>
        private bool partsReverse;

        #endregion

        #region methods

        #region RemoveAutoEnv

        /// <summary>
        /// 手動エンベロープ要素を表すかどうかを取得します。
        /// </summary>
        public override bool CanManualEnvelope => false;

        /// <summary>
        /// 自動エンベロープ要素を表すかどうかを取得します。
        /// </summary>
        public override bool CanAutoEnvelope => false;

        #endregion

        /// <summary>
        /// スクリプトで使用される、エンティティの名称を取得します。
        /// </summary>
        public override string EntityType
        {
            // Only Window and Door get their own script names; Common, DecorationParts, Device and
            // Frame all fall to the generic name, and GetExpSelGroup and GetExpSelItem prefix
            // their keys with whichever name is returned here.
            get
            {
                switch (this.fixtureCategory)
                {
                    case FixtureCategoryFlags.Window:
                        return "Architecture.Fixture.Window";

                    case FixtureCategoryFlags.Door:
                        return "Architecture.Fixture.Door";

                    default:
                        return "Architecture.Fixture.Fixture";
                }
            }
        }

        /// <summary>
        /// このエンティティに割り当てられたツールチップメッセージを
        /// 取得します。
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // Builds the floor name followed by the signed bottom height, both as property
                // texts. The unit suffix is stripped so the text can be parsed, and a non-negative
                // value gets an explicit plus sign: a bottom height text of 900mm becomes +900,
                // while -300mm stays -300 because the minus sign is already there.
                string curMessage;
                curMessage = this.GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);
                const string unit = "mm";
                string test = this.GetPropertyText(Application.PropertyInfos["Route.BottomHeight"]).Replace(unit, "");
                if (test.ToDouble() >= 0)
                    curMessage += "+" + test;
                else
                    curMessage += test;

                // GC.KeepAlive keeps this instance reachable until this point; most members below
                // that read several properties before returning end with the same call.
                GC.KeepAlive(this);
                return curMessage;
            }
        }

        /// <summary>
        /// このエンティティの外周線、フレームの色を取得または設定します。
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.penColor;
            }
            set
            {
                // Backup runs only when the value really changes, so assigning the current value
                // records nothing; the other plain setters in this class follow the same compare,
                // Backup, assign order.
                if (this.penColor != value)
                {
                    Backup();

                    this.penColor = value;
                }
            }
        }

        /// <summary>
        /// このエンティティの外周線、フレームの太さ番号を取得または設定します。
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return this.penWidth;
            }
            set
            {
                if (this.penWidth != value)
                {
                    Backup();

                    this.penWidth = value;
                }
            }
        }

        /// <summary>
        /// このエンティティの外周線、フレームの線種を取得または設定します。
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return this.penPattern;
            }
            set
            {
                if (this.penPattern != value)
                {
                    Backup();

                    this.penPattern = value;
                }
            }
        }

        /// <summary>
        /// このエンティティに割り当てられた
        /// ハッチングパターン連番を取得または設定します。
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return this.hatchStyle;
            }
            set
            {
                // Only a different style number triggers Backup and the pitch reset below.
                if (this.hatchStyle != value)
                {
                    Backup();

                    this.hatchStyle = value;

                    // A new style overwrites any custom pitch with the default pitch that
                    // Application.HatchStyles holds for that style.
                    this.hatchPitch = Application.HatchStyles.GetHatchPitch(value);

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチングパターン表示タイプを取得または設定します。
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                // The display type is not stored; it is looked up from the current style number on
                // every read, so it changes whenever HatchStyle or HatchPitch picks another style.
                short retValue = Application.HatchStyles.GetHatchStyleType(this.hatchStyle);
                GC.KeepAlive(this);
                return retValue;
            }
            set
            {
                // A type becomes a style number by asking HatchStyles for the nearest ID with that
                // type and the current pitch; the HatchPitch getter is used, so an unset pitch is
                // replaced by the current style's default during the lookup.
                short newHatchStyle = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.hatchStyle != newHatchStyle)
                {
                    Backup();

                    this.hatchStyle = newHatchStyle;

                    // The stored pitch is refilled only when a real style was found (number above
                    // zero) and the pitch is still unset below 0.1, so a pitch chosen earlier
                    // survives a change of type.
                    if (newHatchStyle > 0)
                    {
                        if (this.hatchPitch < 0.1f)
                        {
                            this.hatchPitch = Application.HatchStyles.GetHatchPitch(newHatchStyle);
                        }
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// このエンティティに割り当てられた、
        /// ハッチングパターン間隔（mm単位）を取得または設定します。
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                // Values under 0.1 are treated as unset, so the registered pitch of the current
                // style is reported instead of a near-zero spacing.
                float candidate = this.hatchPitch;
                if (candidate < 0.1f)
                    candidate = Application.HatchStyles.GetHatchPitch(this.hatchStyle);

                GC.KeepAlive(this);
                return candidate;
            }
            set
            {
                if (this.hatchPitch != value)
                {
                    // Values under 0.1 are ignored without Backup, so the setter never stores a
                    // pitch that the getter would treat as unset.
                    if (value >= 0.1f)
                    {
                        Backup();

                        // The pitch is stored before the nearest-ID lookup so that the HatchPitch
                        // getter in the next line already returns the new value; the style number
                        // may change with it while the display type is kept.
                        this.hatchPitch = value;
                        this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);

                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// このエンティティに割り当てられた、
        /// 破線パターン倍率を取得または設定します。
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short retVal = this.hatchWidth;
                // Zero is reported as 1, matching the setter that refuses zero; a stored zero can
                // only come from an unset field or from Read.
                if (retVal == 0) retVal = 1;
                return retVal;
            }
            set
            {
                if (this.hatchWidth != value)
                {
                    // Zero is rejected silently, without Backup.
                    if (value != 0)
                    {
                        Backup();
                        this.hatchWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// このエンティティに塗りつぶしパターンを設定するかどうかを取得または設定します。
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                return this.paint;
            }
            set
            {
                if (this.paint != value)
                {
                    Backup();

                    this.paint = value;
                }
            }
        }

        /// <summary>
        /// このエンティティに割り当てられている、確認モード時の立体表示色クラス番号を取得または設定します。
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return this.cgColor;
            }
            set
            {
                if (this.cgColor != value)
                {
                    Backup();

                    this.cgColor = value;
                }
            }
        }

        /// <summary>
        /// エンティティの基点座標を取得または設定します。
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                return this.basePoint;
            }
            set
            {
                // Compared with the point type's inequality operator, so only a changed point
                // triggers Backup.
                if (this.basePoint != value)
                {
                    Backup();

                    this.basePoint = value;
                }
            }
        }

        /// <summary>
        /// 開口の高さ方向を表す Normal Vector を取得または設定します。
        /// </summary>
        public Point Normal
        {
            get
            {
                return this.normal;
            }
            set
            {
                if (this.normal != value)
                {
                    Backup();

                    this.normal = value;
                }
            }
        }

        /// <summary>
        /// 開口の幅方向を表す Vector を取得または設定します。
        /// </summary>
        public Point Vector
        {
            get
            {
                return this.vector;
            }
            set
            {
                if (this.vector != value)
                {
                    Backup();

                    this.vector = value;
                }
            }
        }

        /// <summary>
        /// Normal と Vector の外積から求めた、厚さ方向の単位ベクトル YVector を取得します。
        /// </summary>
        public Point YVector
        {
            get
            {
                // Computed on every read as the normalized cross product of Normal and Vector, so
                // it follows any change to either; normalizing keeps the Thickness and
                // FrameLugSize offsets exact even when Normal or Vector is not unit length.
                Point n = this.Normal;
                Point v = this.Vector;
                Point y = Point.Cross(n, v);
                Point retVal = y.UnitVector();

                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// 開口の分類を用いた名称を取得します。
        /// </summary>
        public string FixtureTypeName
        {
            get
            {
                ValueList iSet = null;
                string retVal = null;
                // Only Window and Door select a value list; for every other category both iSet and
                // retVal stay null and the property returns null.
                switch (this.FixtureCategory)
                {
                    case FixtureCategoryFlags.Window:
                        iSet = Application.ValueLists["WindowType"];
                        if (iSet == null) retVal = "窓";
                        break;

                    case FixtureCategoryFlags.Door:
                        iSet = Application.ValueLists["DoorType"];
                        if (iSet == null) retVal = "扉";
                        break;
                }
                // With a list available the name is looked up by the enum member name of
                // FixtureType, for example Side or OverlapTwo; the fixed fallback names are used
                // only when the list itself is missing.
                if (iSet != null) retVal = iSet.get_NameOfValue(this.FixtureType.ToString());

                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// 開口の分類を取得または設定します。
        /// </summary>
        public FixtureCategoryFlags FixtureCategory
        {
            get
            {
                return this.fixtureCategory;
            }
            set
            {
                if (value != this.fixtureCategory)
                {
                    Backup();
                    this.fixtureCategory = value;
                }
            }
        }

        /// <summary>
        /// 開口の種類を取得または設定します。
        /// </summary>
        public FixtureTypeFlags FixtureType
        {
            get
            {
                return this.fixtureType;
            }
            set
            {
                if (value != this.fixtureType)
                {
                    // Backup runs before the width adjustments below, which go through the
                    // BreadthOfMain and BreadthOfExtension setters and may back up again.
                    Backup();
                    // AddPrimitivesSwingBoth draws each leaf at half of BreadthOfMain, so entering
                    // SwingBoth doubles the width to keep each leaf as wide as before: 800 becomes
                    // 1600 and is drawn as two 800 leaves.
                    if (value == FixtureTypeFlags.SwingBoth)
                    {
                        this.BreadthOfMain *= 2;
                    }
                    else
                    {
                        // Leaving SwingBoth halves the width again, 1600 back to 800; the test
                        // reads the old type because fixtureType is assigned only at the end.
                        if (this.fixtureType == FixtureTypeFlags.SwingBoth)
                        {
                            this.BreadthOfMain *= 0.5;
                        }
                        // Entering MainAndExt clamps the extension leaf: an extension of zero or
                        // one wider than the main leaf is set equal to it, so main 900 with
                        // extension 0 becomes 900 plus 900, a BreadthIncludeFrame of 1800 without
                        // frame.
                        if (value == FixtureTypeFlags.MainAndExt)
                        {
                            if (this.BreadthOfExtension == 0 || this.BreadthOfExtension > this.BreadthOfMain)
                                this.BreadthOfExtension = this.BreadthOfMain;
                        }
                    }
                    // Assigned last so the checks above still compare against the previous type.
                    this.fixtureType = value;
                }
            }
        }

        /// <summary>
        /// 対象フロアの床面から下部基点までの高さ（mm単位）を取得または設定します。
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                Point centerLower = this.CenterPointOfLower;
                // Height of the base point relative to the floor named by BaseFloorName, as worked
                // out by FloorHeightSetting.
                double retVal = this.FloorHeightSetting.GetReviceHeightFromFloor(centerLower.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                // The target is rounded and Backup runs even when it equals the current height;
                // the base point Z then moves by the difference, so a bottom height of 900 set to
                // 1000 lifts the whole opening by 100 while Depth stays the same.
                value = Calc.RoundEntity(value);
                this.Backup();
                double oldValue = value - this.IntervalFromBottom;
                // The field is changed directly, bypassing the BasePoint setter and its second
                // Backup.
                this.basePoint.Z += oldValue;
            }
        }

        /// <summary>
        /// 対象フロアの床面から上部基点までの高さ（mm単位）を取得または設定します。
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                Point centerUpper = this.CenterPointOfUpper;
                // Measured at CenterPointOfUpper, BasePoint plus Normal times Depth, so any frame
                // above it is not counted.
                double retVal = this.FloorHeightSetting.GetReviceHeightFromFloor(centerUpper.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                value = Calc.RoundEntity(value);
                this.Backup();
                // Only the base point moves, so the bottom follows the top: with Depth 2000, a top
                // height of 2000 set to 2100 lifts the base by 100 as well.
                double oldValue = value - this.IntervalFromTop;
                this.basePoint.Z += oldValue;
            }
        }

        /// <summary>
        /// 基準階名称を取得または設定します。
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                // A stored name wins; otherwise the floor is resolved from the current base point
                // Z through FloorHeightSetting, and the revised height it also returns is
                // discarded.
                string floorName = this.baseFloorName;
                if (string.IsNullOrEmpty(floorName))
                {
                    double reviseHeight = 0;
                    this.FloorHeightSetting.GetReviceHeight(this.BasePoint.Z, ref floorName, ref reviseHeight);
                }
                GC.KeepAlive(this);
                return floorName;
            }
            set
            {
                if (this.baseFloorName != value)
                {
                    this.Backup();
                    this.baseFloorName = value;
                }
            }
        }

        /// <summary>
        /// [幅]×[厚さ]×[高さ]の形式の文字列を取得します。
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string st;
                // Width, thickness and depth text: MainAndExt shows the extension in parentheses,
                // so main 800, extension 400, thickness 150 and depth 2000 read
                // 800(400)×150×2000H. Frame sizes never appear; the same text feeds GetExpSelItem
                // and the FormatedSize, OldFormatedSize and PartsItemName parameters.
                if (this.FixtureType == FixtureTypeFlags.MainAndExt)
                    st = "" + Calc.Round(this.BreadthOfMain, 0) + "(" + Calc.Round(this.BreadthOfExtension, 0) + ")";
                else
                    st = "" + Calc.Round(this.BreadthOfMain, 0);
                st += "×" + Calc.Round(this.Thickness, 0) + "×" + Calc.Round(this.Depth, 0) + "H";

                GC.KeepAlive(this);
                return st;
            }
        }

        /// <summary>
        /// 戸の全体長さを含まない主戸の幅を取得または設定します。
        /// </summary>
        public double BreadthOfMain
        {
            get
            {
                return this.breadthOfMain;
            }
            set
            {
                // Rounded with Calc.RoundEntity before comparing, so a value that rounds to the
                // current width does nothing and records no Backup; the other size setters below
                // share this order.
                value = Calc.RoundEntity(value);
                if (this.breadthOfMain != value)
                {
                    Backup();
                    this.breadthOfMain = value;
                }
            }
        }

        /// <summary>
        /// 戸の全体長さを含まない子戸の幅を取得または設定します。
        /// </summary>
        public double BreadthOfExtension
        {
            get
            {
                return this.breadthOfChild;
            }
            set
            {
                // This setter accepts any width; the FixtureType setter and the PassCenterPoint
                // branch of ModifyOnAxis are where the extension is brought back to no wider than
                // the main leaf.
                value = Calc.RoundEntity(value);
                if (this.breadthOfChild != value)
                {
                    Backup();
                    this.breadthOfChild = value;
                }
            }
        }

        /// <summary>
        /// 全体の厚さを取得または設定します。
        /// </summary>
        public double Depth
        {
            get
            {
                return this.depth;
            }
            set
            {
                value = Calc.RoundEntity(value);
                // Stores the height without frame; CheckParameters reports values below 1, but
                // this setter accepts them.
                if (this.depth != value)
                {
                    Backup();
                    this.depth = value;
                }
            }
        }

        /// <summary>
        /// 躯体の厚さを取得または設定します。
        /// </summary>
        public double Thickness
        {
            get
            {
                return this.thickness;
            }
            set
            {
                value = Calc.RoundEntity(value);
                // Every Top and Bottom corner point sits half a thickness to either side of the
                // base, so changing this moves all of them.
                if (this.thickness != value)
                {
                    Backup();
                    this.thickness = value;
                }
            }
        }

        /// <summary>
        /// 額縁の有無を取得または設定します。
        /// </summary>
        public bool HaveFrame
        {
            get
            {
                return this.haveFrame;
            }
            set
            {
                if (this.haveFrame != value)
                {
                    Backup();
                    this.haveFrame = value;
                }
            }
        }

        /// <summary>
        /// 額縁の太さを取得または設定します。
        /// </summary>
        public double FrameWidth
        {
            get
            {
                return this.frameWidth;
            }
            set
            {
                value = Calc.RoundEntity(value);
                // Changes BreadthIncludeFrame and DepthIncludeFrame while Breadth and Depth stay
                // as they are.
                if (this.frameWidth != value)
                {
                    Backup();
                    this.frameWidth = value;
                }
            }
        }

        /// <summary>
        /// 額縁の飛び出し寸法を取得または設定します。
        /// </summary>
        public double FrameLugSize
        {
            get
            {
                return this.frameLugSize;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.frameLugSize != value)
                {
                    Backup();
                    this.frameLugSize = value;
                }
            }
        }

        /// <summary>
        /// 片引きで向きが反対であることを表す PartsReverse を取得または設定します。
        /// </summary>
        public bool PartsReverse
        {
            get
            {
                return this.partsReverse;
            }
            set
            {
                if (this.partsReverse != value)
                {
                    Backup();
                    this.partsReverse = value;
                }
            }
        }

        /// <summary>
        /// フレームを含む全体の幅を取得または設定します。
        /// </summary>
        public double BreadthIncludeFrame
        {
            get
            {
                double retVal;
                // Only MainAndExt adds the extension leaf; for SwingBoth breadthOfMain already
                // spans both leaves, and every other type draws a single width.
                if (this.fixtureType != FixtureTypeFlags.MainAndExt)
                    retVal = this.breadthOfMain;
                else
                    retVal = this.breadthOfChild + this.breadthOfMain;
                // One frame width on each side: main 800 and extension 400 with a 50 frame give
                // 1200 plus 100, so 1300.
                if (this.haveFrame) retVal = this.frameWidth * 2 + retVal;
                return retVal;
            }
            set
            {
                // The frame is taken off both the old and the new width so only the leaves are
                // resized, and the frame keeps its own width.
                value = Calc.RoundEntity(value);
                if (this.BreadthIncludeFrame != value)
                {
                    this.Backup();
                    double oldWidth = this.BreadthIncludeFrame;
                    if (this.haveFrame)
                    {
                        double tmp = this.frameWidth * 2;
                        oldWidth -= tmp;
                        value -= tmp;
                    }
                    if (this.fixtureType == FixtureTypeFlags.MainAndExt)
                    {
                        // MainAndExt keeps the old main-to-extension ratio: main 800, extension
                        // 400, frame 50 set to 1600 gives old 1200, new 1500, ratio two thirds, so
                        // main 1000 and extension 500. A near-zero old width falls back to an even
                        // split.
                        double rate = 0.5;
                        if (!Calc.IsNearZero(oldWidth)) rate = this.breadthOfMain / oldWidth;
                        this.BreadthOfMain = rate * value;
                        this.BreadthOfExtension = (1 - rate) * value;
                    }
                    else
                    {
                        this.BreadthOfMain = value;
                    }
                }
            }
        }

        /// <summary>
        /// フレームを含む全体の厚さを取得または設定します。
        /// </summary>
        public double DepthIncludeFrame
        {
            get
            {
                // Windows get a frame below and above the opening, other categories only one frame
                // width: depth 2000 with a 40 frame gives 2080 for a window and 2040 for a door,
                // the same span as from CenterPointOfLower2 to CenterPointOfUpper2.
                double retVal = this.depth;
                if (this.haveFrame)
                {
                    switch (this.fixtureCategory)
                    {
                        case FixtureCategoryFlags.Window:
                            retVal = 2 * this.frameWidth + retVal;
                            break;
                        default:
                            retVal = this.frameWidth + retVal;
                            break;
                    }
                }
                return retVal;
            }
            set
            {
                // Removes the same frame share as the getter adds and hands the rest to Depth, so
                // the frame width itself never changes here.
                value = Calc.RoundEntity(value);
                if (this.DepthIncludeFrame != value)
                {
                    this.Backup();
                    if (this.haveFrame)
                    {
                        switch (this.fixtureCategory)
                        {
                            case FixtureCategoryFlags.Window:
                                value -= this.frameWidth * 2;
                                break;
                            default:
                                value -= this.frameWidth;
                                break;
                        }
                    }
                    this.Depth = value;
                }
            }
        }

        /// <summary>
        /// 戸が開口に対して占める幅（鏡面幅）を取得または設定します。
        /// </summary>
        public double Breadth
        {
            get
            {
                // With or without frame this comes out as breadthOfMain, or breadthOfMain plus
                // breadthOfChild for MainAndExt, because BreadthIncludeFrame adds exactly the
                // frame widths removed here.
                if (this.haveFrame)
                {
                    double tmp = this.frameWidth * 2;
                    return (this.BreadthIncludeFrame - tmp);
                }
                else
                {
                    return (this.BreadthIncludeFrame);
                }
            }
            set
            {
                value = Calc.RoundEntity(value);
                // The setter goes through BreadthIncludeFrame after adding the frame back, so
                // MainAndExt keeps its leaf ratio; Backup here is followed by another one inside
                // that setter.
                if (this.Breadth != value)
                {
                    this.Backup();
                    if (this.haveFrame)
                    {
                        this.BreadthIncludeFrame = this.frameWidth * 2 + value;
                    }
                    else
                    {
                        this.BreadthIncludeFrame = value;
                    }
                }
            }
        }

        /// <summary>
        /// CenterOfLowerFrame を取得します。
        /// </summary>
        public Point CenterPointOfLower2
        {
            get
            {
                // Only framed windows get a frame below the opening, so only they move the lower
                // frame center down by one FrameWidth along Normal; doors and other categories
                // keep the base point.
                if (this.HaveFrame && this.FixtureCategory == FixtureCategoryFlags.Window)
                {
                    Point delta = this.Normal * this.FrameWidth;
                    Point retVal = this.BasePoint - delta;
                    GC.KeepAlive(this);
                    return retVal;
                }
                else
                {
                    GC.KeepAlive(this);
                    return this.BasePoint;
                }
            }
        }

        /// <summary>
        /// CenterOfLower を取得します。
        /// </summary>
        public Point CenterPointOfLower
        {
            get
            {
                // Same as BasePoint; IntervalFromBottom, the lower depth tracker and the Cube
                // primitive all start from here.
                return this.BasePoint;
            }
        }

        /// <summary>
        /// CenterOfMiddle を取得します。
        /// </summary>
        public Point CenterPoint
        {
            get
            {
                // Half way along Normal between the lower and upper faces, frame not counted.
                Point delta = this.Normal * this.Depth * 0.5;
                Point retVal = this.BasePoint + delta;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// CenterOfUpper を取得します。
        /// </summary>
        public Point CenterPointOfUpper
        {
            get
            {
                // Upper face center, Depth along Normal above the base point.
                Point delta = this.Normal * this.Depth;
                Point retVal = this.BasePoint + delta;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// CenterOfUpperFrame を取得します。
        /// </summary>
        public Point CenterPointOfUpper2
        {
            get
            {
                // Any framed category has a frame above, so the upper frame center sits FrameWidth
                // beyond the upper face; the span from CenterPointOfLower2 to here equals
                // DepthIncludeFrame.
                if (this.HaveFrame)
                {
                    Point delta = this.Normal * (this.Depth + this.FrameWidth);
                    Point retVal = this.BasePoint + delta;
                    GC.KeepAlive(this);
                    return retVal;
                }
                else
                {
                    Point delta = this.Normal * this.Depth;
                    Point retVal = this.BasePoint + delta;
                    GC.KeepAlive(this);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// CenterEdgeOfLower を取得します。
        /// </summary>
        public Point RightPointOfLower
        {
            get
            {
                // Lower face points step half of Breadth along Vector, so with Breadth 800 the
                // right point is 400 units along Vector from the base, given unit length Vector.
                Point delta = this.Vector * this.Breadth * 0.5;
                Point retVal = this.BasePoint + delta;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightEdgeOfLower を取得します。
        /// </summary>
        public Point RightTopPointOfLower
        {
            get
            {
                // Top corners step half a Thickness toward +YVector: Breadth 800 and Thickness 150
                // place this corner at the base plus 400 along Vector plus 75 along YVector.
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                Point retVal = this.BasePoint + deltaV + deltaH;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftEdgeOfLower を取得します。
        /// </summary>
        public Point LeftTopPointOfLower
        {
            get
            {
                // Mirror of RightTopPointOfLower across the base point along Vector: half Breadth
                // toward −Vector, half Thickness toward +YVector.
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                Point retVal = this.BasePoint - deltaV + deltaH;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPointOfLower を取得します。
        /// </summary>
        public Point LeftPointOfLower
        {
            get
            {
                // Left end of the lower face's center line, half Breadth toward −Vector.
                Point delta = this.Vector * this.Breadth * 0.5;
                Point retVal = this.BasePoint - delta;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPlugOfLower を取得します。
        /// </summary>
        public Point LeftBottomPointOfLower
        {
            get
            {
                // Bottom corners step half a Thickness toward −YVector; with the two Top corners
                // they close the lower face rectangle used by the IFC mesh and the OnLine edges.
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                Point retVal = this.BasePoint - deltaV - deltaH;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightPlugOfLower を取得します。
        /// </summary>
        public Point RightBottomPointOfLower
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                // Right end, −YVector face: together with LeftBottomPointOfLower it bounds the
                // lower face's bottom edge.
                Point retVal = this.BasePoint + deltaV - deltaH;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// CenterEdgeOfUpper を取得します。
        /// </summary>
        public Point RightPointOfUpper
        {
            get
            {
                // Each Upper point is its Lower counterpart moved by Normal times Depth, so the
                // upper face is the lower face lifted by the unframed height.
                Point deltaD = this.Normal * this.Depth;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                Point retVal = this.BasePoint + deltaV + deltaD;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightEdgeOfUpper を取得します。
        /// </summary>
        public Point RightTopPointOfUpper
        {
            get
            {
                Point deltaD = this.Normal * this.Depth;
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                // Upper corner on the +Vector, +YVector side.
                Point retVal = this.BasePoint + deltaV + deltaH + deltaD;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftEdgeOfUpper を取得します。
        /// </summary>
        public Point LeftTopPointOfUpper
        {
            get
            {
                Point deltaD = this.Normal * this.Depth;
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                // Upper corner on the −Vector, +YVector side.
                Point retVal = this.BasePoint - deltaV + deltaH + deltaD;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPointOfUpper を取得します。
        /// </summary>
        public Point LeftPointOfUpper
        {
            get
            {
                Point deltaD = this.Normal * this.Depth;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                Point retVal = this.BasePoint - deltaV + deltaD;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPlugOfUpper を取得します。
        /// </summary>
        public Point LeftBottomPointOfUpper
        {
            get
            {
                Point deltaD = this.Normal * this.Depth;
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                // Upper corner on the −Vector, −YVector side.
                Point retVal = this.BasePoint - deltaV - deltaH + deltaD;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightPlugOfUpper を取得します。
        /// </summary>
        public Point RightBottomPointOfUpper
        {
            get
            {
                Point deltaD = this.Normal * this.Depth;
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.Breadth * 0.5;
                // Upper corner on the +Vector, −YVector side.
                Point retVal = this.BasePoint + deltaV - deltaH + deltaD;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// CenterEdgeOfLowerFrame を取得します。
        /// </summary>
        public Point RightPointOfLower2
        {
            get
            {
                // The Lower2 family measures from CenterPointOfLower2 with BreadthIncludeFrame, so
                // it describes the outline including the frame, not the leaves.
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                Point retVal = this.CenterPointOfLower2 + deltaV;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightEdgeOfLowerFrame を取得します。
        /// </summary>
        public Point RightTopPointOfLower2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                // Framed corners stick out a further FrameLugSize across the wall:
                // BreadthIncludeFrame 900, Thickness 150 and lug 20 place this corner 450 along
                // Vector and 95 along YVector from the lower frame center.
                Point retVal = this.CenterPointOfLower2 + deltaV + deltaH;
                if (this.HaveFrame)
                {
                    Point deltaLug = this.YVector * this.FrameLugSize;
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftEdgeOfLowerFrame を取得します。
        /// </summary>
        public Point LeftTopPointOfLower2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                Point retVal = this.CenterPointOfLower2 - deltaV + deltaH;
                if (this.HaveFrame)
                {
                    Point deltaLug = this.YVector * this.FrameLugSize;
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPointOfLowerFrame を取得します。
        /// </summary>
        public Point LeftPointOfLower2
        {
            get
            {
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                // Left end of the framed lower center line, half BreadthIncludeFrame toward
                // −Vector.
                Point retVal = this.CenterPointOfLower2 - deltaV;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPlugOfLowerFrame を取得します。
        /// </summary>
        public Point LeftBottomPointOfLower2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                Point retVal = this.CenterPointOfLower2 - deltaV - deltaH;
                if (this.HaveFrame)
                {
                    // Bottom frame corners push the lug toward −YVector, so framed corners stand
                    // out by FrameLugSize on both faces of the wall.
                    Point deltaLug = -(this.YVector * this.FrameLugSize);
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightPlugOfLowerFrame を取得します。
        /// </summary>
        public Point RightBottomPointOfLower2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                Point retVal = this.CenterPointOfLower2 + deltaV - deltaH;
                if (this.HaveFrame)
                {
                    Point deltaLug = -(this.YVector * this.FrameLugSize);
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// CenterEdgeOfUpperFrame を取得します。
        /// </summary>
        public Point RightPointOfUpper2
        {
            get
            {
                // The Upper2 family starts from CenterPointOfUpper2, which is already one
                // FrameWidth above the upper face when framed.
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                Point retVal = this.CenterPointOfUpper2 + deltaV;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightEdgeOfUpperFrame を取得します。
        /// </summary>
        public Point RightTopPointOfUpper2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                // Same offsets as RightTopPointOfLower2, taken from the upper frame center.
                Point retVal = this.CenterPointOfUpper2 + deltaV + deltaH;
                if (this.HaveFrame)
                {
                    Point deltaLug = this.YVector * this.FrameLugSize;
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftEdgeOfUpperFrame を取得します。
        /// </summary>
        public Point LeftTopPointOfUpper2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                // Same offsets as LeftTopPointOfLower2, taken from the upper frame center.
                Point retVal = this.CenterPointOfUpper2 - deltaV + deltaH;
                if (this.HaveFrame)
                {
                    Point deltaLug = this.YVector * this.FrameLugSize;
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPointOfUpperFrame を取得します。
        /// </summary>
        public Point LeftPointOfUpper2
        {
            get
            {
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                Point retVal = this.CenterPointOfUpper2 - deltaV;
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// LeftPlugOfUpperFrame を取得します。
        /// </summary>
        public Point LeftBottomPointOfUpper2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                // Lug goes toward −YVector, as for the lower bottom corners.
                Point retVal = this.CenterPointOfUpper2 - deltaV - deltaH;
                if (this.HaveFrame)
                {
                    Point deltaLug = -(this.YVector * this.FrameLugSize);
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// RightPlugOfUpperFrame を取得します。
        /// </summary>
        public Point RightBottomPointOfUpper2
        {
            get
            {
                Point deltaH = this.YVector * this.Thickness * 0.5;
                Point deltaV = this.Vector * this.BreadthIncludeFrame * 0.5;
                // Right bottom frame corner above the upper face, lug toward −YVector.
                Point retVal = this.CenterPointOfUpper2 + deltaV - deltaH;
                if (this.HaveFrame)
                {
                    Point deltaLug = -(this.YVector * this.FrameLugSize);
                    retVal += deltaLug;
                }
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// OnLineTopOfLower を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineTopOfLowerPoint(double interpolator)
        {
            Point vleft = this.LeftTopPointOfLower;
            // Interpolates along the lower top edge between RightTopPointOfLower and
            // LeftTopPointOfLower; CreateSearchPoints registers the same pair in the same order
            // under OnLineTopOfLower, and GetParameter passes the bracketed number it parses as
            // interpolator.
            Point retVal = Math.Line.Lerp(this.RightTopPointOfLower, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineLeftofLower を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineLeftOfLowerPoint(double interpolator)
        {
            Point vleft = this.LeftBottomPointOfLower;
            // Lower left edge across the wall, from LeftTopPointOfLower to LeftBottomPointOfLower.
            Point retVal = Math.Line.Lerp(this.LeftTopPointOfLower, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineBottomOfLower を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineBottomOfLowerPoint(double interpolator)
        {
            Point vleft = this.RightBottomPointOfLower;
            // Lower bottom edge from LeftBottomPointOfLower to RightBottomPointOfLower.
            Point retVal = Math.Line.Lerp(this.LeftBottomPointOfLower, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineRightOfLower を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineRightOfLowerPoint(double interpolator)
        {
            Point vleft = this.RightTopPointOfLower;
            // Lower right edge across the wall, from RightBottomPointOfLower to
            // RightTopPointOfLower.
            Point retVal = Math.Line.Lerp(this.RightBottomPointOfLower, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineTopOfUpper を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineTopOfUpperPoint(double interpolator)
        {
            Point vleft = this.LeftTopPointOfUpper;
            // Upper face counterpart of the lower top edge, from RightTopPointOfUpper to
            // LeftTopPointOfUpper.
            Point retVal = Math.Line.Lerp(this.RightTopPointOfUpper, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineLeftOfUpper を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineLeftOfUpperPoint(double interpolator)
        {
            Point vleft = this.LeftBottomPointOfUpper;
            // Upper left edge, from LeftTopPointOfUpper to LeftBottomPointOfUpper.
            Point retVal = Math.Line.Lerp(this.LeftTopPointOfUpper, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineBottomOfUpper を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineBottomOfUpperPoint(double interpolator)
        {
            Point vleft = this.RightBottomPointOfUpper;
            // Upper bottom edge, from LeftBottomPointOfUpper to RightBottomPointOfUpper.
            Point retVal = Math.Line.Lerp(this.LeftBottomPointOfUpper, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineRightOfUpper を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineRightOfUpperPoint(double interpolator)
        {
            Point vleft = this.RightTopPointOfUpper;
            // Upper right edge, from RightBottomPointOfUpper to RightTopPointOfUpper.
            Point retVal = Math.Line.Lerp(this.RightBottomPointOfUpper, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineRightTop を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineRightTopPoint(double interpolator)
        {
            Point vleft = this.RightTopPointOfUpper;
            // Vertical edge along Normal from the lower RightTop corner up to the upper one,
            // covering Depth only.
            Point retVal = Math.Line.Lerp(this.RightTopPointOfLower, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineLeftTop を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineLeftTopPoint(double interpolator)
        {
            Point vleft = this.LeftTopPointOfUpper;
            // Vertical edge from the lower LeftTop corner to the upper LeftTop corner.
            Point retVal = Math.Line.Lerp(this.LeftTopPointOfLower, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineLeftBottom を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        public Point get_OnLineLeftBottomPoint(double interpolator)
        {
            Point vleft = this.LeftBottomPointOfUpper;
            // Vertical edge from the lower LeftBottom corner to the upper LeftBottom corner.
            Point retVal = Math.Line.Lerp(this.LeftBottomPointOfLower, vleft, interpolator);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// OnLineRightBottom を取得します。
        /// </summary>
        /// <param name="interpolator"> interpolator に対する Point を取得します。</param>
        [IndexerName("OnLineRightBottomPoint")]
        public Point this[double interpolator]
        {
            get
            {
                // The IndexerName attribute exposes this indexer as OnLineRightBottomPoint; it is
                // the vertical edge counterpart of the methods above, and GetParameter reaches it
                // through this[interpolator].
                Point vleft = this.RightBottomPointOfUpper;
                Point retVal = Math.Line.Lerp(this.RightBottomPointOfLower, vleft, interpolator);
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// ClipListと曲面の作成時に使用される、Clipの基線を表すLineを取得します。
        /// </summary>
        /// <returns></returns>
        protected Math.Line GetClipBaseLine()
        {
            Point bp = this.BasePoint;
            // A zero-length line with both ends at the base point.
            Math.Line retVal = new Math.Line(bp, bp);
            GC.KeepAlive(this);
            return retVal;
        }

        #endregion

        #region Drawing

        #region PrimitiveManager

        #region PrimitiveList

        /// <summary>
        /// このオブジェクトが描画に使用すべきプリミティブのコレクションを、指定したサーフェス用に作成して返します。
        /// </summary>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Plan symbols are drawn only for a surface whose TransformMatrix turns Normal
            // parallel to the Z axis with the IsParallel flag left false and whose type is
            // MirrorPlane; a null surface, used by shading and CreatePrimitiveList, always yields
            // the Cube.
            PrimitiveList retVal = new PrimitiveList();
            Point normal = this.Normal;
            bool drawPlan = false;
            if (drawingSurface != null)
            {
                Point zVector = Point.ZVector;
                Matrix mat = drawingSurface.TransformMatrix;
                Point vec = normal * mat;
                bool checkResult = false;
                if (vec.IsParallel(zVector, ref checkResult) && !checkResult &&
                    drawingSurface.Type == DrawingSurfaceType.MirrorPlane)
                {
                    drawPlan = true;
                }
            }
            if (drawPlan)
            {
                // Each type adds its leaves or panels centered on the base point; the jamb or
                // frame pieces are added afterwards for every type.
                switch (this.FixtureType)
                {
                    case FixtureTypeFlags.Side:
                        this.AddPrimitivesSide(retVal, drawingSurface);
                        break;

                    case FixtureTypeFlags.MainAndExt:
                        this.AddPrimitivesMainAndExt(retVal, drawingSurface);
                        break;

                    case FixtureTypeFlags.SwingSide:
                        this.AddPrimitivesSwingSide(retVal, drawingSurface);
                        break;

                    case FixtureTypeFlags.SwingBoth:
                        this.AddPrimitivesSwingBoth(retVal, drawingSurface);
                        break;

                    case FixtureTypeFlags.Fix:
                        this.AddPrimitivesFix(retVal, drawingSurface);
                        break;

                    case FixtureTypeFlags.OverlapTwo:
                        this.AddPrimitivesOverlap2(retVal, drawingSurface);
                        break;

                    case FixtureTypeFlags.OverlapThree:
                        this.AddPrimitivesOverlap3(retVal, drawingSurface);
                        break;

                    case FixtureTypeFlags.OverlapFour:
                        this.AddPrimitivesOverlap4(retVal, drawingSurface);
                        break;

                    // Every FixtureTypeFlags value other than the eight handled ones, such as None
                    // or Sliding, is drawn as a single straight line like FixtureTypeFlags.Fix.
                    default:
                        this.AddPrimitivesFix(retVal, drawingSurface);
                        break;
                }
                if (this.HaveFrame)
                {
                    const double devd = 0.5;
                    // Frame rectangles sit in the middle of each frame strip, half of Breadth plus
                    // FrameWidth from the base: Breadth 800 with a 50 frame puts them at ±425,
                    // covering 400 to 450 on each side.
                    Point dltLeft = this.Vector * (this.Breadth + this.FrameWidth) * devd;
                    Point centRigLeft = this.BasePoint - dltLeft;
                    this.AddPrimitivesFrame(retVal, drawingSurface, centRigLeft,
                        this.FrameWidth, this.FrameLugSize);

                    Point dltRight = this.Vector * (this.Breadth + this.FrameWidth) * devd;
                    Point centRigRight = this.BasePoint + dltRight;
                    this.AddPrimitivesFrame(retVal, drawingSurface, centRigRight,
                        this.FrameWidth, this.FrameLugSize);
                }
                else
                {
                    const double devd = 0.5;
                    // Without a frame BreadthIncludeFrame equals Breadth, so the jamb lines across
                    // the wall sit exactly at the leaf ends.
                    Point dltLeft = this.Vector * this.BreadthIncludeFrame * devd;
                    Point centRigLeft = this.BasePoint - dltLeft;
                    this.AddPrimitivesSide(retVal, drawingSurface, centRigLeft);
                    Point dltRight = this.Vector * this.BreadthIncludeFrame * devd;
                    Point centRigRight = this.BasePoint + dltRight;
                    this.AddPrimitivesSide(retVal, drawingSurface, centRigRight);
                }
            }
            else
            {
                // Any other surface gets one solid: the lower face is Breadth by Thickness
                // centered on the base point and extruded by Depth, so the frame is not part of
                // it.
                Cube prim = new Cube();
                prim.PenColor = this.PenColor;
                prim.PenWidth = this.PenWidth;
                prim.PenPattern = this.PenPattern;
                // Left unpainted; CreateDrawEntity turns unpainted primitives painted when
                // DrawingsComparison is set.
                prim.Paint = PaintFlags.Invalid;
                prim.CGColor = this.CGColor;
                prim.Depth = this.Depth;
                Point center = this.CenterPointOfLower;
                prim.ShapeOfLower.Center = center;
                Point test = this.Vector;
                prim.ShapeOfLower.Vector = test;
                Point normalTest = this.Normal;
                prim.ShapeOfLower.Normal = normalTest;
                prim.ShapeOfLower.Width = this.Breadth;
                prim.ShapeOfLower.Height = this.Thickness;
                retVal.Add(prim);
            }
            GC.KeepAlive(this);
            return retVal;
        }

        #region GetPrimitives

        #region AddPrimitivesSide

        /// <summary>
        /// 開口端部を表す、厚さ方向の線分を生成し、
        /// prims に追加します。
        /// </summary>
        protected void AddPrimitivesSide(PrimitiveList prims, IDrawingSurface drawingSurface, Point center)
        {
            Line prim = new Line();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            prim.CGColor = this.CGColor;
            // A line across the wall through center, half a Thickness toward each face.
            Point yVector = this.YVector * this.Thickness * 0.5;
            Point start = center - yVector;
            prim.Shape.S = start;
            Point yVector2 = this.YVector * this.Thickness * 0.5;
            Point end = center + yVector2;
            prim.Shape.E = end;
            prims.Add(prim);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// drawingSurface に描画すべき開戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">開戸部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesSide(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            // A single swing leaf spanning the whole Breadth, hinged at the end that PartsReverse
            // selects.
            Point normal = this.YVector;
            Point vector = this.Vector;
            Point center = this.BasePoint;
            this.AddPrimitivesDoor(prims, drawingSurface, center, vector, normal, this.Breadth,
                this.PartsReverse);
        }

        /// <summary>
        /// drawingSurface に描画すべき親子戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">開戸部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesMainAndExt(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            if (this.PartsReverse == false)
            {
                Point normal = this.YVector;
                Point vector = this.Vector;
                // Not reversed, the main leaf sits at the −Vector end: Breadth 1200 with main 800
                // centers it 200 toward −Vector so it spans −600 to 200, and its hinge goes at
                // that outer end.
                Point delta = this.Vector * (this.Breadth - this.BreadthOfMain) * 0.5;
                Point center = this.BasePoint - delta;

                this.AddPrimitivesDoor(prims, drawingSurface, center, vector, normal, this.BreadthOfMain,
                    false);
                Point normal2 = this.YVector;
                Point vector2 = this.Vector;
                // The extension leaf takes the +Vector end, centered 400 along Vector for
                // extension 400 and spanning 200 to 600, hinged at its outer end so both leaves
                // meet at the split.
                Point delta2 = this.Vector * (this.Breadth - this.BreadthOfExtension) * 0.5;
                Point center2 = this.BasePoint + delta2;
                this.AddPrimitivesDoor(prims, drawingSurface, center2, vector2, normal2, this.BreadthOfExtension,
                    true);
            }
            else
            {
                Point normal = this.YVector;
                Point vector = this.Vector;
                // Reversed, the extension leaf moves to the −Vector end and the main leaf to the
                // +Vector end, each still hinged at its outer end.
                Point delta = this.Vector * (this.Breadth - this.BreadthOfExtension) * 0.5;
                Point center = this.BasePoint - delta;

                this.AddPrimitivesDoor(prims, drawingSurface, center, vector, normal, this.BreadthOfExtension,
                    false);
                Point normal2 = this.YVector;
                Point vector2 = this.Vector;
                Point delta2 = this.Vector * (this.Breadth - this.BreadthOfMain) * 0.5;
                Point center2 = this.BasePoint + delta2;
                this.AddPrimitivesDoor(prims, drawingSurface, center2, vector2, normal2, this.BreadthOfMain,
                    true);
            }
        }

        /// <summary>
        /// drawingSurface に描画すべき両開き戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">開戸部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesSwingSide(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            Point normal = this.YVector;
            Point vector = this.Vector;
            Point center = this.BasePoint;
            // First leaf swings toward +YVector over the whole Breadth.
            this.AddPrimitivesDoor(prims, drawingSurface, center, vector, normal, this.Breadth,
                this.PartsReverse);
            // The second leaf uses negated YVector and Vector plus the opposite reverse flag, so
            // AddPrimitivesDoor puts its hinge at the same end of the opening but on the other
            // face and swings it to the other side.
            bool partsReverse2 = !this.PartsReverse;
            Point normal2 = -this.YVector;
            Point vector2 = -this.Vector;
            Point center2 = this.BasePoint;
            this.AddPrimitivesDoor(prims, drawingSurface, center2, vector2, normal2, this.Breadth,
                partsReverse2);
        }

        /// <summary>
        /// drawingSurface に描画すべき観音開戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">開戸部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesSwingBoth(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            const double devd = 0.5;
            // Each of the four leaves is half of BreadthOfMain, and their centers sit a quarter of
            // Breadth to either side: BreadthOfMain 1600 gives 800 wide leaves centered at ±400.
            double wid = this.BreadthOfMain * devd;
            if (this.PartsReverse == false)
            {
                Point normal = this.YVector;
                Point vector = this.Vector;
                Point delta = this.Vector * (this.Breadth - wid) * devd;
                Point center = this.BasePoint - delta;

                // The first pair opens toward +YVector, hinged at the two outer ends so they meet
                // at the middle.
                this.AddPrimitivesDoor(prims, drawingSurface, center, vector, normal, wid, false);
                Point normal2 = this.YVector;
                Point vector2 = this.Vector;
                Point delta2 = this.Vector * (this.Breadth - wid) * devd;
                Point center2 = this.BasePoint + delta2;
                this.AddPrimitivesDoor(prims, drawingSurface, center2, vector2, normal2, wid, true);
                Point normal3 = -this.YVector;
                Point vector3 = -this.Vector;
                Point delta3 = this.Vector * (this.Breadth - wid) * devd;
                Point center3 = this.BasePoint - delta3;
                // The second pair uses negated Vector and YVector, which with these reverse flags
                // puts the same outer-end hinges on the other face.
                this.AddPrimitivesDoor(prims, drawingSurface, center3, vector3, normal3, wid, true);
                Point normal4 = -this.YVector;
                Point vector4 = -this.Vector;
                Point delta4 = this.Vector * (this.Breadth - wid) * devd;
                Point center4 = this.BasePoint + delta4;
                this.AddPrimitivesDoor(prims, drawingSurface, center4, vector4, normal4, wid, false);
            }
            else
            {
                Point normal = this.YVector;
                Point vector = this.Vector;
                Point delta = this.Vector * (this.Breadth - wid) * devd;
                Point center = this.BasePoint - delta;
                this.AddPrimitivesDoor(prims, drawingSurface, center, vector, normal, wid, false);
                Point normal2 = this.YVector;
                Point vector2 = this.Vector;
                Point delta2 = this.Vector * (this.Breadth - wid) * devd;
                Point center2 = this.BasePoint + delta2;
                this.AddPrimitivesDoor(prims, drawingSurface, center2, vector2, normal2, wid, true);
                Point normal3 = -this.YVector;
                Point vector3 = -this.Vector;
                Point delta3 = this.Vector * (this.Breadth - wid) * devd;
                Point center3 = this.BasePoint - delta3;
                this.AddPrimitivesDoor(prims, drawingSurface, center3, vector3, normal3, wid, true);
                Point normal4 = -this.YVector;
                Point vector4 = -this.Vector;
                Point delta4 = this.Vector * (this.Breadth - wid) * devd;
                Point center4 = this.BasePoint + delta4;
                this.AddPrimitivesDoor(prims, drawingSurface, center4, vector4, normal4, wid, false);
            }
            // Center line across the full thickness where the leaves meet.
            Line prim = new Line();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            Point yVector = this.YVector * this.Thickness * devd;
            Point start = this.BasePoint - yVector;
            prim.Shape.S = start;
            Point yVector2 = this.YVector * this.Thickness * devd;
            Point end = this.BasePoint + yVector2;
            prim.Shape.E = end;
            prims.Add(prim);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// drawingSurface に描画すべき固定部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">固定部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesFix(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            Line prim = new Line();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            // One line along the wall center spanning BreadthOfMain; it is drawn for
            // FixtureTypeFlags.Fix and for every type without its own drawing.
            Point vector = this.Vector * this.BreadthOfMain * 0.5;
            Point start = this.BasePoint - vector;
            prim.Shape.S = start;
            Point vector2 = this.Vector * this.BreadthOfMain * 0.5;
            Point end = this.BasePoint + vector2;
            prim.Shape.E = end;
            prims.Add(prim);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// drawingSurface に描画すべき２枚引き違い戸の戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">２枚引き違い戸の戸部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesOverlap2(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            const double hei = 0.333;
            // Panels sit a third of the thickness apart: Thickness 150 gives d of 49.95, so each
            // panel runs 24.975 off the wall center.
            double d = this.Thickness * hei;
            Point normal = this.YVector;
            // PartsReverse flips the local thickness direction, swapping which face each panel
            // lies on.
            if (this.PartsReverse)
            {
                normal.Reverse();
            }
            Line prim = new Line();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            // First panel from the −Vector jamb to d/2 past the center, on the +normal side:
            // BreadthOfMain 1600 runs it from −800 to about +25.
            Point normal2 = normal * d * 0.5;
            Point vector = this.Vector * this.BreadthOfMain * 0.5;
            Point start = this.BasePoint - vector + normal2;
            prim.Shape.S = start;
            Point normal3 = normal * d * 0.5;
            Point vector2 = this.Vector * d * 0.5;
            Point end = this.BasePoint + vector2 + normal3;
            prim.Shape.E = end;

            prims.Add(prim);
            Line prim2 = new Line();
            prim2.PenColor = this.PenColor;
            prim2.PenWidth = this.PenWidth;
            prim2.PenPattern = this.PenPattern;
            // Second panel from d/2 before the center to the +Vector jamb on the −normal side,
            // overlapping the first by d at the middle.
            Point normal4 = normal * d * 0.5;
            Point vector3 = this.Vector * d * 0.5;
            Point start2 = this.BasePoint - vector3 - normal4;
            prim2.Shape.S = start2;
            Point normal5 = normal * d * 0.5;
            Point vector4 = this.Vector * this.BreadthOfMain * 0.5;
            Point end2 = this.BasePoint + vector4 - normal5;
            prim2.Shape.E = end2;
            prims.Add(prim2);

            Line prim3 = new Line();
            prim3.PenColor = this.PenColor;
            prim3.PenWidth = this.PenWidth;
            prim3.PenPattern = this.PenPattern;
            // Meeting line across both panels at the center, d toward each side.
            Point normal6 = normal * d;
            Point vector5 = this.BasePoint - normal6;
            prim3.Shape.S = vector5;
            Point normal7 = normal * d;
            Point vector6 = this.BasePoint + normal7;
            prim3.Shape.E = vector6;
            prims.Add(prim3);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// drawingSurface に描画すべき3枚引き違い戸の戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">3枚引き違い戸の戸部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesOverlap3(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            const double heiTotal = 0.5;
            const double heiMain = 0.333;
            // Outer panels sit half the thickness apart and the middle panel on the center line;
            // dcnt is half of a third of the thickness and sets how far the panels overlap.
            double dTot = this.Thickness * heiTotal;
            double dMain = this.Thickness * heiMain;
            Point normal = this.YVector;
            if (this.PartsReverse)
            {
                normal.Reverse();
            }
            double dcnt = dMain * 0.5;
            Line prim = new Line();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            // With Thickness 150 and BreadthOfMain 1800, the first outer panel runs from −900 to
            // −274.725 along Vector at +37.5 across the wall.
            Point normal2 = normal * dTot * 0.5;
            Point vector = this.Vector * this.BreadthOfMain * 0.5;
            Point start = this.BasePoint - vector + normal2;
            prim.Shape.S = start;
            Point normal3 = normal * dTot * 0.5;
            Point vector2 = this.Vector * (this.BreadthOfMain * heiMain * 0.5 - dcnt);
            Point end = this.BasePoint - vector2 + normal3;
            prim.Shape.E = end;

            prims.Add(prim);
            Line prim2 = new Line();
            prim2.PenColor = this.PenColor;
            prim2.PenWidth = this.PenWidth;
            prim2.PenPattern = this.PenPattern;
            // Middle panel on the wall center, about a third of the width plus dMain: −324.675 to
            // +324.675 in the same example.
            Point vector3 = this.Vector * (this.BreadthOfMain * heiMain * 0.5 + dcnt);
            Point start2 = this.BasePoint - vector3;
            prim2.Shape.S = start2;
            Point vector4 = this.Vector * (this.BreadthOfMain * heiMain * 0.5 + dcnt);
            Point end2 = this.BasePoint + vector4;
            prim2.Shape.E = end2;
            prims.Add(prim2);
            Line prim3 = new Line();
            prim3.PenColor = this.PenColor;
            prim3.PenWidth = this.PenWidth;
            prim3.PenPattern = this.PenPattern;
            // Second outer panel mirrors the first on the −normal side, from +274.725 to +900.
            Point normal4 = normal * dTot * 0.5;
            Point vector5 = this.Vector * (this.BreadthOfMain * heiMain * 0.5 - dcnt);
            Point start3 = this.BasePoint + vector5 - normal4;
            prim3.Shape.S = start3;
            Point normal5 = normal * dTot * 0.5;
            Point vector6 = this.Vector * this.BreadthOfMain * 0.5;
            Point end3 = this.BasePoint + vector6 - normal5;
            prim3.Shape.E = end3;
            prims.Add(prim3);
            Line prim4 = new Line();
            prim4.PenColor = this.PenColor;
            prim4.PenWidth = this.PenWidth;
            prim4.PenPattern = this.PenPattern;
            // Meeting lines at ±299.7 span half of dMain plus dTot to each side, 62.475 in the
            // example, covering both panel offsets.
            double d1 = dMain + dTot;
            Point normal6 = normal * d1 * 0.5;
            Point vector7 = this.Vector * this.BreadthOfMain * heiMain * 0.5;
            Point start4 = this.BasePoint - vector7 - normal6;
            prim4.Shape.S = start4;
            Point normal7 = normal * d1 * 0.5;
            Point vector8 = this.Vector * this.BreadthOfMain * heiMain * 0.5;
            Point end4 = this.BasePoint - vector8 + normal7;
            prim4.Shape.E = end4;
            prims.Add(prim4);
            Line prim5 = new Line();
            prim5.PenColor = this.PenColor;
            prim5.PenWidth = this.PenWidth;
            prim5.PenPattern = this.PenPattern;
            Point normal8 = normal * d1 * 0.5;
            Point vector9 = this.Vector * this.BreadthOfMain * heiMain * 0.5;
            Point start5 = this.BasePoint + vector9 - normal8;
            prim5.Shape.S = start5;
            Point normal9 = normal * d1 * 0.5;
            Point vector10 = this.Vector * this.BreadthOfMain * heiMain * 0.5;
            Point end5 = this.BasePoint + vector10 + normal9;
            prim5.Shape.E = end5;
            prims.Add(prim5);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// drawingSurface に描画すべき4枚引き違い戸の戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">4枚引き違い戸の戸部品を描画するサーフェスを指定します。</param>
        protected void AddPrimitivesOverlap4(PrimitiveList prims, IDrawingSurface drawingSurface)
        {
            const double heiMain = 0.333;
            // Four panels on two tracks dMain apart, a third of the thickness; dcnt sets the
            // overlap at the quarter points.
            double dMain = this.Thickness * heiMain;
            Point normal = this.YVector;
            Line prim = new Line();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            // Outer left panel from the −Vector jamb to just past the left quarter point, on the
            // −YVector track: BreadthOfMain 2400 and Thickness 150 run it from −1200 to −575.025.
            Point normal2 = normal * dMain * 0.5;
            Point vector = this.Vector * this.BreadthOfMain * 0.5;
            Point start = this.BasePoint - vector - normal2;
            prim.Shape.S = start;
            Point normal3 = normal * dMain * 0.5;
            double dcnt = dMain * 0.5;
            Point vector2 = this.Vector * (this.BreadthOfMain * 0.25 - dcnt);
            Point end = this.BasePoint - vector2 - normal3;
            prim.Shape.E = end;

            prims.Add(prim);
            Line prim2 = new Line();
            prim2.PenColor = this.PenColor;
            prim2.PenWidth = this.PenWidth;
            prim2.PenPattern = this.PenPattern;
            Point normal4 = normal * dMain * 0.5;
            // Middle pair drawn as one line on the +YVector track, from −624.975 to +624.975 in
            // that example.
            Point vector3 = this.Vector * (this.BreadthOfMain * 0.25 + dcnt);
            Point start2 = this.BasePoint - vector3 + normal4;
            prim2.Shape.S = start2;
            Point normal5 = normal * dMain * 0.5;
            Point vector4 = this.Vector * (this.BreadthOfMain * 0.25 + dcnt);
            Point end2 = this.BasePoint + vector4 + normal5;
            prim2.Shape.E = end2;
            prims.Add(prim2);
            Line prim3 = new Line();
            prim3.PenColor = this.PenColor;
            prim3.PenWidth = this.PenWidth;
            prim3.PenPattern = this.PenPattern;
            // Outer right panel on the −YVector track, from +575.025 to the +Vector jamb.
            Point normal6 = normal * dMain * 0.5;
            Point vector5 = this.Vector * (this.BreadthOfMain * 0.25 - dcnt);
            Point start3 = this.BasePoint + vector5 - normal6;
            prim3.Shape.S = start3;
            Point normal7 = normal * dMain * 0.5;
            Point vector6 = this.Vector * this.BreadthOfMain * 0.5;
            Point end3 = this.BasePoint + vector6 - normal7;
            prim3.Shape.E = end3;
            prims.Add(prim3);
            Line prim4 = new Line();
            prim4.PenColor = this.PenColor;
            prim4.PenWidth = this.PenWidth;
            prim4.PenPattern = this.PenPattern;
            // Meeting lines at the left quarter, the center and the right quarter span a full
            // dMain to each side.
            Point normal8 = normal * dMain;
            Point vector7 = this.Vector * this.BreadthOfMain * 0.25;
            Point start4 = this.BasePoint - vector7 - normal8;
            prim4.Shape.S = start4;
            Point normal9 = normal * dMain;
            Point vector8 = this.Vector * this.BreadthOfMain * 0.25;
            Point end4 = this.BasePoint - vector8 + normal9;
            prim4.Shape.E = end4;
            prims.Add(prim4);
            Line prim5 = new Line();
            prim5.PenColor = this.PenColor;
            prim5.PenWidth = this.PenWidth;
            prim5.PenPattern = this.PenPattern;
            Point normal10 = normal * dMain;
            Point start5 = this.BasePoint - normal10;
            prim5.Shape.S = start5;
            Point normal11 = normal * dMain;
            Point end5 = this.BasePoint + normal11;
            prim5.Shape.E = end5;
            prims.Add(prim5);
            Line prim6 = new Line();
            prim6.PenColor = this.PenColor;
            prim6.PenWidth = this.PenWidth;
            prim6.PenPattern = this.PenPattern;
            Point normal12 = normal * dMain;
            Point vector9 = this.Vector * this.BreadthOfMain * 0.25;
            Point start6 = this.BasePoint + vector9 - normal12;
            prim6.Shape.S = start6;
            Point normal13 = normal * dMain;
            Point vector10 = this.Vector * this.BreadthOfMain * 0.25;
            Point end6 = this.BasePoint + vector10 + normal13;
            prim6.Shape.E = end6;
            prims.Add(prim6);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// drawingSurface に描画すべき開戸部品を、PrimitiveList として作成します。
        /// </summary>
        /// <param name="drawingSurface">開戸部品を描画するサーフェスを指定します。</param>
        /// <param name="center">開戸部品の中央位置を指定します。</param>
        /// <param name="vector">開戸部品の基線の方向を指定します。</param>
        /// <param name="yvector">開口躯体の厚さ方向を指定します。</param>
        /// <param name="width">戸の鏡面幅を指定します。</param>
        protected void AddPrimitivesDoor(PrimitiveList prims, IDrawingSurface drawingSurface, Point center, Point vector,
            Point yvector, double width, [MarshalAs(UnmanagedType.U1)] bool partsReverse)
        {
            // Door leaves are drawn with the full opening thickness.
            double d = this.Thickness;
            Line line = new Line();
            line.PenColor = this.PenColor;
            line.PenWidth = this.PenWidth;
            line.PenPattern = this.PenPattern;
            line.CGColor = this.CGColor;
            // The hinge sits on the +yvector face at the +vector end when reversed and at the
            // −vector end otherwise: width 800 and Thickness 150 put an unreversed hinge at center
            // minus 400 along vector plus 75 along yvector.
            if (partsReverse)
            {
                Point origin = center + (vector * width * 0.5) + (yvector * d * 0.5);
                line.Shape.S = origin;
            }
            else
            {
                Point origin2 = center - (vector * width * 0.5) + (yvector * d * 0.5);
                line.Shape.S = origin2;
            }
            // The open leaf is a line of the leaf width straight out along yvector from the hinge.
            Point offset = yvector * width;
            Point offset2 = line.Shape.S + offset;
            line.Shape.E = offset2;

            prims.Add(line);
            Arc prim = new Arc();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            prim.CGColor = this.CGColor;
            // The arc lies in the plane given by the supplied vector and this entity's Normal,
            // centered on the hinge with the leaf width as radius, so it sweeps from the closed
            // leaf position to the open one.
            prim.Shape.Vector = vector;
            Point normal = this.Normal;
            prim.Shape.Normal = normal;
            prim.Shape.Center = line.Shape.S;
            // A quarter arc starting at 90 degrees for reversed leaves and 0 otherwise, sweeping
            // 90 in both cases.
            if (partsReverse)
            {
                prim.Shape.StartAngle = 90.0;
            }
            else
            {
                prim.Shape.StartAngle = 0.0;
            }
            prim.Shape.SweepAngle = 90.0;
            prim.Shape.Radius = width;
            prims.Add(prim);
            GC.KeepAlive(this);
        }

        protected void AddPrimitivesFrame(PrimitiveList prims, IDrawingSurface drawingSurface, Point center,
            double width, double lugSize)
        {
            // Each frame piece is one rectangle, the only primitive here that carries Paint and
            // the hatch settings.
            Primitives.Rectangle prim = new Primitives.Rectangle();
            prim.PenColor = this.PenColor;
            prim.PenWidth = this.PenWidth;
            prim.PenPattern = this.PenPattern;
            prim.CGColor = this.CGColor;
            prim.Paint = this.Paint;
            prim.HatchStyle = this.HatchStyle;
            prim.HatchPitch = this.HatchPitch;
            prim.HatchWidth = this.HatchWidth;
            prim.Shape.Center = center;
            Point vector = this.Vector;
            prim.Shape.Vector = vector;
            Point normal = this.Normal;
            prim.Shape.Normal = normal;
            prim.Shape.Width = width;
            // Spans the thickness plus a lug on both faces: Thickness 150 with lug 20 gives 190.
            prim.Shape.Height = this.Thickness + lugSize * 2.0;
            prims.Add(prim);
            GC.KeepAlive(this);
        }

        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Normal, vector 方向から見た向きを想定し、
        /// 開口が占める範囲をObb(Object Bounding Box)で表現した矩形を取得します。
        /// </summary>
        public Rectangle GetRectangle()
        {
            Rectangle rect = new Rectangle();
            Point zv = Point.ZVector;
            Point n = this.Normal;
            bool verticalize = false;
            // The return value of IsParallel is ignored; only the flag it sets through ref decides
            // whether Normal is negated below.
            n.IsParallel(zv, ref verticalize);

            Point cen = this.BasePoint;
            rect.Center = cen;
            // Width covers the frame; the height is built up in steps below.
            rect.Width = this.BreadthIncludeFrame;
            rect.Height = this.Thickness;
            Point vec = this.Vector;
            rect.Vector = vec;
            if (verticalize) n = -n;
            rect.Normal = n;
            if (this.HaveFrame)
            {
                // Framed openings add the lug on both faces.
                rect.Height = this.FrameLugSize * 2 + rect.Height;
            }
            // Twice the thickness is added on top, so Thickness 150 with a framed lug of 20 ends
            // at 150 + 40 + 300, a height of 490.
            rect.Height = this.Thickness * 2 + rect.Height;

            return rect;
        }

        /// <summary>
        /// 開口の外周矩形の頂点を順番に取得します。
        /// </summary>
        public PointArray GetPolygonPoints()
        {
            // The four corners of GetRectangle in get_Edge order 0 to 3;
            // CreateAutoEnvelopeRangeInfo bounds them in XY when Vector is not axis-aligned.
            Rectangle outRect = this.GetRectangle();
            PointArray retVal = new PointArray();
            Point p0 = outRect.get_Edge(0);
            retVal.Add(p0);
            Point p1 = outRect.get_Edge(1);
            retVal.Add(p1);
            Point p2 = outRect.get_Edge(2);
            retVal.Add(p2);
            Point p3 = outRect.get_Edge(3);
            retVal.Add(p3);
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// 親壁のセンターラインと要素の基点を合わせます。
        /// </summary>
        /// <param name="compulsorily">開口と親壁の高さが計算結果に含まれない場合でも、
        /// 強制的にセンターラインに配置する場合 true 。それ以外は false 。</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AttachToParentWall([MarshalAs(UnmanagedType.U1)] bool compulsorily)
        {
            // Returns false without changes when no parent wall is linked.
            AWall wall = this.GetParentWall();
            if (wall != null)
            {
                AutoEnvelopeRangeInfo range = wall.CreateAutoEnvelopeRangeInfo();
                bool overlaps = true;
                if (compulsorily == false)
                {
                    // Without compulsorily, the wall's envelope Z range must overlap the framed Z
                    // span with a 0.001 margin: a wall from 0 to 3000 accepts an opening spanning
                    // 900 to 3100, but not one whose lower frame starts at 3000.
                    overlaps = range != null
                        && range.Maximum.Z > this.CenterPointOfLower2.Z + 0.001
                        && range.Minimum.Z < this.CenterPointOfUpper2.Z - 0.001;
                }
                if (overlaps)
                {
                    // The wall thickness is copied before the position test, so it stays even if
                    // placement fails and false is returned.
                    this.Thickness = wall.ThicknessOfWall;
                    // Arc walls with a nonzero OffsetOfArc are snapped to their circle; arc walls
                    // with zero offset use the straight-wall branch below.
                    if (wall.Type == AWall.WallType.ArcType && wall.OffsetOfArc != 0.0)
                    {
                        Math.Arc arc = wall.GetArc();
                        Math.Circle circle = new Math.Circle();
                        circle.Center = arc.Center;
                        circle.Vector = arc.Vector;
                        circle.Normal = arc.Normal;
                        circle.Radius = arc.Radius;
                        // The base point is projected onto the wall circle and keeps its own Z.
                        Point vectCirPnt = circle.Project(this.BasePoint);
                        vectCirPnt.Z = this.BasePoint.Z;
                        Point versorCirPnt = vectCirPnt - circle.Center;
                        // The cross product of the circle normal with the radius vector lies along
                        // the tangent at the projected point, and is flattened to a unit XY
                        // direction.
                        Point vector = Point.Cross(circle.Normal, versorCirPnt);
                        Point versor = vector.UnitVectorXY();
                        // The sign of Point.Valvavan on the two unit XY directions decides the
                        // tangent's sense: non-negative keeps it, negative flips it, so the
                        // opening keeps the sense of its current Vector.
                        Point versor2 = (Point.Valvavan(this.Vector.UnitVectorXY(), versor) >= 0.0) ? versor : -versor;
                        // One end of the opening, half of BreadthIncludeFrame along the tangent,
                        // lies off the circle; a line from it in the radius direction is
                        // intersected with the circle in XY to pull that end onto the wall.
                        Point offsetVectCirPnt = vectCirPnt - versor2 * this.BreadthIncludeFrame * 0.5;
                        Point tangentLineBase = vectCirPnt - circle.Center;
                        PointArray alOffsetCrossPnt = circle.GetCrossPointXY(offsetVectCirPnt, offsetVectCirPnt + tangentLineBase);
                        if (alOffsetCrossPnt.Count > 0)
                        {
                            if (alOffsetCrossPnt.Count == 2)
                            {
                                // Of two intersections the one nearer the off-circle end point is
                                // taken; with none, the end stays where the tangent put it.
                                if (alOffsetCrossPnt[0].DistanceXY(offsetVectCirPnt) > alOffsetCrossPnt[1].DistanceXY(offsetVectCirPnt))
                                {
                                    offsetVectCirPnt = alOffsetCrossPnt[1];
                                }
                                else
                                {
                                    offsetVectCirPnt = alOffsetCrossPnt[0];
                                }
                            }
                            else
                            {
                                offsetVectCirPnt = alOffsetCrossPnt[0];
                            }
                        }
                        // The other end is pulled onto the circle the same way.
                        Point offsetVectCirPnt2 = vectCirPnt + versor2 * this.BreadthIncludeFrame * 0.5;
                        Point tanLineBase2 = vectCirPnt - circle.Center;
                        PointArray alOffsetCrossPnt2 = circle.GetCrossPointXY(offsetVectCirPnt2, offsetVectCirPnt2 + tanLineBase2);
                        if (alOffsetCrossPnt2.Count > 0)
                        {
                            if (alOffsetCrossPnt2.Count == 2)
                            {
                                if (alOffsetCrossPnt2[0].DistanceXY(offsetVectCirPnt2) > alOffsetCrossPnt2[1].DistanceXY(offsetVectCirPnt2))
                                {
                                    offsetVectCirPnt2 = alOffsetCrossPnt2[1];
                                }
                                else
                                {
                                    offsetVectCirPnt2 = alOffsetCrossPnt2[0];
                                }
                            }
                            else
                            {
                                offsetVectCirPnt2 = alOffsetCrossPnt2[0];
                            }
                        }
                        // The midpoint of the two pulled-back ends becomes the new center, so the
                        // opening's width chord rather than its center lies on the curve.
                        vectCirPnt = (offsetVectCirPnt + offsetVectCirPnt2) * 0.5;
                        // The angle of that point, normalized by Angle.Revise360, must lie within
                        // the arc's start and sweep unless compulsorily; only then are base point
                        // and Vector replaced.
                        double d = Angle.Revise360(arc.GetAngle(vectCirPnt));
                        if (compulsorily || Angle.IsInRange(arc.StartAngle, arc.SweepAngle, d))
                        {
                            Point vectCirPntZ = new Point(vectCirPnt.X, vectCirPnt.Y, this.BasePoint.Z);
                            this.BasePoint = vectCirPntZ;
                            this.Vector = versor2;
                            return true;
                        }
                    }
                    else
                    {
                        // Straight walls use the line from the wall's LeftPointOfLower to its
                        // RightPointOfLower.
                        Point basePoint = wall.RightPointOfLower;
                        Point basePoint2 = wall.LeftPointOfLower;
                        Math.Line line = new Math.Line(basePoint2, basePoint);
                        // The base point is projected onto that line in XY and keeps its own Z; it
                        // is moved only if its interpolator along the line lies within 0 to 1, or
                        // when compulsorily.
                        Point vectPnt = line.ProjectXY(this.BasePoint);
                        vectPnt.Z = this.BasePoint.Z;
                        double d2 = line.GetProjectInterpolaterXY(vectPnt);
                        if (compulsorily || (d2 >= 0.0 && d2 <= 1.0))
                        {
                            this.BasePoint = vectPnt;
                            Point versor3 = line.Vector.UnitVectorXY();
                            // The wall direction is taken as a unit vector, with its sign matched
                            // to the current Vector.
                            Point versor4 = (Point.Valvavan(this.Vector.UnitVectorXY(), versor3) >= 0.0) ? line.Vector : -line.Vector;
                            // The assigned value is line.Vector itself with the chosen sign; the
                            // unit vector only decides that sign.
                            this.Vector = versor4;
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                // Reached whenever placement did not return true, including an out-of-range
                // position; the opening is removed from the wall's auto envelope targets before
                // false is returned.
                wall.RemoveAutoEnvelopeTarget(this.ID);
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 親壁のセンターラインと要素の基点を合わせます。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AttachToParentWall()
        {
            // Default attach: placement only where heights overlap and the position falls within
            // the wall.
            return this.AttachToParentWall(false);
        }

        /// <summary>
        /// この要素を配置している親壁を取得します。
        /// </summary>
        /// <returns></returns>
        public AWall GetParentWall()
        {
            // リンクしているエンティティの ID 一覧
            List<uint> ownerIDs = GetLinkedList();
            // A null list gives null; otherwise each linked ID is looked up and the first wall
            // that lists this entity's ID under a linkage name beginning with AutoEnvelope is
            // returned.
            if (ownerIDs != null)
            {
                foreach (uint ownerID in ownerIDs)
                {
                    AWall retWall = FindEntity(ownerID) as AWall;
                    // オーナーエンティティが取得できた時
                    if (retWall != null)
                    {
                        foreach (LinkageItem item in retWall.GetLinkageItems())
                        {
                            // 自動エンベロープ要素としてつけられたリンク情報名称を持っていて、
                            // 自身の ID と一致するならその壁を親壁とみなす
                            if (item.Name.StartsWith("AutoEnvelope")
                                && item.ID == this.ID)
                            {
                                GC.KeepAlive(this);
                                return retWall;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 親壁にリンクしている場合 true を返します。
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLinkedParentWall()
        {
            return (this.GetParentWall() != null);
        }

        /// <summary>
        /// フレームを含むかどうかを指定して、開口の境界立体を取得します。
        /// </summary>
        public Box GetOpeningBox([MarshalAs(UnmanagedType.U1)] bool includeFrame)
        {
            // A box oriented by Vector and Normal, centered on the lower frame center, so a framed
            // window starts below the base point.
            Box retVal = new Box();
            Point vec = this.Vector;
            retVal.Vector = vec;
            Point nrm = this.Normal;
            retVal.Normal = nrm;
            Point cnt = this.CenterPointOfLower2;
            retVal.Center = cnt;
            // includeFrame switches both width and depth between the framed and unframed sizes;
            // the height across the wall is always Thickness, without lugs.
            double w = (includeFrame) ? this.BreadthIncludeFrame : this.Breadth;
            retVal.Width = w;
            retVal.Height = this.Thickness;
            double d = (includeFrame) ? this.DepthIncludeFrame : this.Depth;
            retVal.Depth = d;
            Point localY = retVal.YVector;
            // The result is rebuilt through GetSameBox from the box's own YVector and Vector, and
            // that box is what callers receive.
            Box retBox = retVal.GetSameBox(localY, retVal.Vector);
            GC.KeepAlive(this);
            return retBox;
        }

        #endregion

        #endregion

        #region interchange_Ifc

        public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // Overall height is DepthIncludeFrame and overall width BreadthIncludeFrame, both
            // written as plain number text under IfcPositiveLengthMeasure keys.
            IfcEntityClass retVal = base.GetIfcEntityClass(representationType, schemaVersion);
            retVal.InitIfcEntityInfos();
            {
                double val = DepthIncludeFrame;
                string key = "OverallHeight.IfcPositiveLengthMeasure";
                retVal.AddEntityClassKey(key, val.ToString(), true);
            }
            {
                double val = BreadthIncludeFrame;
                string key = "OverallWidth.IfcPositiveLengthMeasure";
                retVal.AddEntityClassKey(key, val.ToString(), true);
            }

            // Doors map their type to an OperationType value, with PartsReverse choosing RIGHT
            // over LEFT for single and double swings.
            if (this.FixtureCategory == FixtureCategoryFlags.Door)
            {
                string key;
                key = "OperationType";
                switch (this.FixtureType)
                {
                    // ［片開き戸］
                    case FixtureTypeFlags.Side:
                        if (this.PartsReverse)
                        {
                            retVal.AddTypeClassKey(key, "SINGLE_SWING_RIGHT", true);
                        }
                        else
                        {
                            retVal.AddTypeClassKey(key, "SINGLE_SWING_LEFT", true);
                        }
                        break;

                    // ［親子戸］
                    case FixtureTypeFlags.MainAndExt:
                        retVal.AddTypeClassKey(key, "DOUBLE_DOOR_SINGLE_SWING", true);
                        break;

                    // ［両開き戸］
                    case FixtureTypeFlags.SwingSide:
                        if (this.PartsReverse)
                        {
                            retVal.AddTypeClassKey(key, "DOUBLE_SWING_RIGHT", true);
                        }
                        else
                        {
                            retVal.AddTypeClassKey(key, "DOUBLE_SWING_LEFT", true);
                        }
                        break;

                    // ［観音開き戸］
                    case FixtureTypeFlags.SwingBoth:
                        retVal.AddTypeClassKey(key, "DOUBLE_DOOR_DOUBLE_SWING", true);
                        break;

                    // 「固定」は扉側に対応する種別がないので USERDEFINED とする
                    case FixtureTypeFlags.Fix:
                        retVal.AddTypeClassKey(key, "USERDEFINED", true);
                        break;
                    // ［２枚引き違い戸］［３枚引き違い戸］［４枚引き違い戸］
                    case FixtureTypeFlags.OverlapTwo:
                    case FixtureTypeFlags.OverlapThree:
                    case FixtureTypeFlags.OverlapFour:
                        retVal.AddTypeClassKey(key, "DOUBLE_DOOR_SLIDING", true);
                        break;

                    default:
                        retVal.AddTypeClassKey(key, "USERDEFINED", true);
                        break;
                }
            }
            else
            {
                string key;
                key = "PartitioningType";
                // Windows use PartitioningType, or OperationType for an Ifc2x3 schema, and only
                // FixtureTypeFlags.Fix, OverlapTwo and OverlapThree get named panel values.
                if (schemaVersion == IfcSchemaVersionInfo.Versions.Ifc2x3) key = "OperationType"; // Ifc2x3 の場合キーが違う
                switch (this.FixtureType)
                {
                    // 固定
                    case FixtureTypeFlags.Fix:
                        retVal.AddTypeClassKey(key, "SINGLE_PANEL", true);
                        break;

                    // ［２枚建具（引き違い）］
                    case FixtureTypeFlags.OverlapTwo:
                        retVal.AddTypeClassKey(key, "DOUBLE_PANEL_VERTICAL", true);
                        break;

                    // ［３枚建具（引き違い）］
                    case FixtureTypeFlags.OverlapThree:
                        retVal.AddTypeClassKey(key, "TRIPLE_PANEL_VERTICAL", true);
                        break;

                    // その他は USERDEFINED とする
                    default:
                        retVal.AddTypeClassKey(key, "USERDEFINED", true);
                        break;
                }
            }
            GC.KeepAlive(this);
            return retVal;
        }

        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            // Returns null for a zero width or depth; otherwise builds a closed box from the eight
            // unframed corners, so the frame and lugs are not exported.
            if (!Calc.IsNearZero(this.BreadthIncludeFrame) && !Calc.IsNearZero(this.Depth))
            {
                PolygonMesh prim = new PolygonMesh();
                Math.PolygonMesh poly = new Math.PolygonMesh();
                PrimitiveList retVal = new PrimitiveList();
                Math.PointF bol = (Math.PointF)this.LeftTopPointOfLower;
                Math.PointF bor = (Math.PointF)this.LeftBottomPointOfLower;
                Math.PointF bcr = (Math.PointF)this.RightBottomPointOfLower;
                Math.PointF bcl = (Math.PointF)this.RightTopPointOfLower;
                // Lower face from the four lower corners.
                poly.AddVertexAndFace(bcl, bcr, bor, bol);
                Math.PointF tcr = (Math.PointF)this.RightBottomPointOfUpper;
                Math.PointF tol = (Math.PointF)this.LeftBottomPointOfUpper;
                Math.PointF tor = (Math.PointF)this.LeftTopPointOfUpper;
                Math.PointF tcl = (Math.PointF)this.RightTopPointOfUpper;
                // Upper face from the four upper corners.
                poly.AddVertexAndFace(tcl, tor, tol, tcr);

                Math.PointF bsr = (Math.PointF)this.RightBottomPointOfLower;
                Math.PointF bolR = (Math.PointF)this.LeftBottomPointOfLower;
                Math.PointF tolR = (Math.PointF)this.LeftBottomPointOfUpper;
                Math.PointF tsr = (Math.PointF)this.RightBottomPointOfUpper;
                // Face on the −YVector side of the wall.
                poly.AddVertexAndFace(tsr, tolR, bolR, bsr);

                Math.PointF bclR = (Math.PointF)this.RightTopPointOfLower;
                Math.PointF bcrR = (Math.PointF)this.RightBottomPointOfLower;
                Math.PointF tcrR = (Math.PointF)this.RightBottomPointOfUpper;
                Math.PointF tclR = (Math.PointF)this.RightTopPointOfUpper;
                // End face at the +Vector end.
                poly.AddVertexAndFace(tclR, tcrR, bcrR, bclR);

                Math.PointF bolL = (Math.PointF)this.LeftTopPointOfLower;
                Math.PointF bcrL = (Math.PointF)this.RightTopPointOfLower;
                Math.PointF tcrL = (Math.PointF)this.RightTopPointOfUpper;
                Math.PointF tolL = (Math.PointF)this.LeftTopPointOfUpper;
                // Face on the +YVector side of the wall.
                poly.AddVertexAndFace(tolL, tcrL, bcrL, bolL);

                Math.PointF borRR = (Math.PointF)this.LeftBottomPointOfLower;

                Math.PointF bolRR = (Math.PointF)this.LeftTopPointOfLower;
                Math.PointF tolRR = (Math.PointF)this.LeftTopPointOfUpper;
                Math.PointF tslRR = (Math.PointF)this.LeftBottomPointOfUpper;

                // End face at the −Vector end, closing the six-faced mesh.
                poly.AddVertexAndFace(tslRR, tolRR, bolRR, borRR);

                prim.SetShape(poly);
                prim.PenColor = this.PenColor;
                prim.PenWidth = this.PenWidth;
                prim.PenPattern = this.PenPattern;
                prim.CGColor = this.CGColor;
                retVal.Add(prim);
                GC.KeepAlive(this);
                return retVal;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        public override string[] GetArchitectureCEQFormat(double fileVersion, Viewport activeViewport, [MarshalAs(UnmanagedType.U1)] bool isIfcLoad)
        {
            AWall wall = this.GetParentWall();
            // Openings without a parent wall produce no CEQ record.
            if (wall == null) return null;

            Point2DArray prjPoints = new Point2DArray();

            // Uses the unframed box, so the opening size excludes frame and lugs.
            Box boundingBox = this.GetOpeningBox(false);
            ArchitectureEntity.CEQOpeningType openingType = (this.fixtureCategory == FixtureCategoryFlags.Window) ?
                ArchitectureEntity.CEQOpeningType.Window :
                ArchitectureEntity.CEQOpeningType.Door;

            // ボックス生成システムに基づき、右左手系を Front から見た 左 ⇒ 下，右 ⇒ 上、となるよう注意しつつ作成
            double halfH = boundingBox.Height * 0.5;
            // Profile corners counterclockwise from (+half width, +half height), taken from the
            // box after GetSameBox.
            double halfW = boundingBox.Width * 0.5;
            Point2D p0 = new Point2D(halfW, halfH);
            prjPoints.Add(p0);
            double devW = -boundingBox.Width * 0.5;
            Point2D p1 = new Point2D(devW, halfH);
            prjPoints.Add(p1);
            double devH = -boundingBox.Height * 0.5;
            Point2D p2 = new Point2D(devW, devH);
            prjPoints.Add(p2);
            Point2D p3 = new Point2D(halfW, devH);
            prjPoints.Add(p3);

            // The record gets YVector, the reversed Normal, Vector and the wall thickness as its
            // direction and depth data.
            Point toSpotNormal = this.YVector;
            Point toInnerNormal = -this.Normal;
            Point toSpotVector = this.Vector;
            string[] retVal = ArchitectureEntity.GetOpeningCEQFormat(fileVersion, prjPoints, openingType,
                boundingBox.Center, toSpotVector, toInnerNormal, toSpotNormal, wall.ThicknessOfWall);
            GC.KeepAlive(this);
            return retVal;
        }
        #endregion

        #region file_io

        /// <summary>
        /// このエンティティの複製を作成して返します。
        /// </summary>
        public override DbEntity Clone()
        {
            Fixture clone = new Fixture();
            // Copy sets every Fixture field, so the clone matches the source state.
            clone.Copy(this);

            return clone;
        }

        /// <summary>
        /// 複製を作成するメソッドの下請け関数です。
        /// sourceEntity の内容をこのエンティティにコピーします。
        /// </summary>
        /// <param name="sourceEntity">複製元のエンティティ変数を指定します。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // 自身の本体をコピー
            base.Copy(sourceEntity);

            // 自身の派生情報をコピー
            Fixture source = sourceEntity as Fixture;
            // Fields are copied directly without Backup; a source that is not a Fixture gets only
            // the base copy.
            if (source != null)
            {
                this.basePoint = source.basePoint;
                this.vector = source.vector;
                this.normal = source.normal;
                this.baseFloorName = source.baseFloorName;
                this.paint = source.paint;
                this.penColor = source.penColor;
                this.penWidth = source.penWidth;
                this.penPattern = source.penPattern;
                this.hatchStyle = source.hatchStyle;
                // Pitch and dash factor come through their getters, so an unset source pitch
                // becomes the style's default and a zero factor becomes 1 in the copy.
                this.hatchPitch = source.HatchPitch;
                this.hatchWidth = source.HatchWidth;
                this.cgColor = source.cgColor;
                this.fixtureCategory = source.fixtureCategory; // 開口分類（窓・扉）
                this.fixtureType = source.fixtureType;
                this.breadthOfMain = source.breadthOfMain;
                this.breadthOfChild = source.breadthOfChild; // 子幅
                this.depth = source.depth;
                this.thickness = source.thickness;
                this.haveFrame = source.haveFrame; // 額縁の有無
                this.frameWidth = source.frameWidth;
                this.frameLugSize = source.frameLugSize; // 額縁の飛び出し寸法
                this.partsReverse = source.partsReverse;
            }
        }

        /// <summary>
        /// 指定されたストリームからこのエンティティのデータを読み込みます。
        /// </summary>
        /// <param name="reader">データの読み込み元を、
        /// DictionaryReader オブジェクト変数で指定します。</param>
        public override void Read(DictionaryReader reader)
        {
            // Keys match Write one for one; breadthOfChild is read under BreadthOfExtension.
            base.Read(reader);

            reader.ReadPoint("BasePoint", ref this.basePoint);

            reader.ReadVector("Vector", ref this.vector);

            reader.ReadVector("Normal", ref this.normal);

            reader.ReadString("BaseFloorName", ref this.baseFloorName);

            reader.ReadInt16("PenColor", ref this.penColor);

            reader.ReadInt16("PenWidth", ref this.penWidth);

            reader.ReadInt16("PenPattern", ref this.penPattern);

            reader.ReadInt16("HatchStyle", ref this.hatchStyle);

            reader.ReadSingle("HatchPitch", ref this.hatchPitch);

            reader.ReadInt16("HatchWidth", ref this.hatchWidth);

            reader.ReadEnum<PaintFlags>("Paint", ref this.paint);

            // Only the CG color read is checked: when it is missing the color of the pen color
            // index is used as ARGB, or zero when the index is not a valid color.
            bool res = reader.ReadUInt32("CGColor", ref this.cgColor);
            if (res == false)
            {
                int val = this.penColor;
                if (Application.Colors.IsEnableIndex(val))
                    this.cgColor = (uint)Application.Colors[this.penColor].Color.ToArgb();
                else
                    this.cgColor = 0;
            }

            reader.ReadEnum<FixtureCategoryFlags>("FixtureCategory", ref this.fixtureCategory);

            reader.ReadEnum<FixtureTypeFlags>("FixtureType", ref this.fixtureType);

            reader.ReadDouble("BreadthOfMain", ref this.breadthOfMain);

            reader.ReadDouble("BreadthOfExtension", ref this.breadthOfChild);

            reader.ReadDouble("Depth", ref this.depth);

            reader.ReadDouble("Thickness", ref this.thickness);

            reader.ReadBoolean("HaveFrame", ref this.haveFrame);

            reader.ReadDouble("FrameWidth", ref this.frameWidth);

            reader.ReadDouble("FrameLugSize", ref this.frameLugSize);

            reader.ReadBoolean("PartsReverse", ref this.partsReverse);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// このエンティティのデータを指定されたストリームに格納します。
        /// </summary>
        /// <param name="writer">データの書き込み先を、
        /// DictionaryWriter オブジェクト変数で指定します。</param>
        public override void Write(DictionaryWriter writer)
        {
            // Writes the raw fields, so an unset pitch and a zero dash factor are saved as stored
            // rather than as the getters report them.
            base.Write(writer);

            writer.WritePoint("BasePoint", this.basePoint);

            writer.WriteVector("Vector", this.vector);

            writer.WriteVector("Normal", this.normal);

            writer.WriteString("BaseFloorName", this.baseFloorName);

            writer.WriteInt16("PenColor", this.penColor);

            writer.WriteInt16("PenWidth", this.penWidth);

            writer.WriteInt16("PenPattern", this.penPattern);

            writer.WriteInt16("HatchStyle", this.hatchStyle);

            writer.WriteSingle("HatchPitch", this.hatchPitch);

            writer.WriteInt16("HatchWidth", this.hatchWidth);

            writer.WriteEnum<PaintFlags>("Paint", this.paint);

            writer.WriteUInt32("CGColor", this.cgColor);

            writer.WriteEnum<FixtureCategoryFlags>("FixtureCategory", this.fixtureCategory);

            writer.WriteEnum<FixtureTypeFlags>("FixtureType", this.fixtureType);

            writer.WriteDouble("BreadthOfMain", this.breadthOfMain);

            writer.WriteDouble("BreadthOfExtension", this.breadthOfChild);

            writer.WriteDouble("Depth", this.depth);

            writer.WriteDouble("Thickness", this.thickness);

            writer.WriteBoolean("HaveFrame", this.haveFrame);

            writer.WriteDouble("FrameWidth", this.frameWidth);

            writer.WriteDouble("FrameLugSize", this.frameLugSize);

            writer.WriteBoolean("PartsReverse", this.partsReverse);

            GC.KeepAlive(this);
        }

        #endregion

        #region execute_message

        #region Modify

        /// <summary>
        /// このエンティティに対して name で指定されたパラメータを返します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            // The base class gets the first chance; otherwise the name is reduced by
            // GetParameterName before matching.
            if (base.GetParameter(name, ref value)) return true;

            string parameter = name.GetParameterName();
            if (parameter == "Normal")
            {
                Point val = this.Normal;
                value = val.ToString();
            }
            else if (parameter == "Vector")
            {
                Point val = this.Vector;
                value = val.ToString();
            }
            else if (parameter == "YVector")
            {
                Point val = this.YVector;
                value = val.ToString();
            }
            else if (parameter == "PenColor")
            {
                short val = this.PenColor;
                value = val.ToString();
            }
            else if (parameter == "PenWidth")
            {
                short val = this.PenWidth;
                value = val.ToString();
            }
            else if (parameter == "PenPattern")
            {
                short val = this.PenPattern;
                value = val.ToString();
            }
            else if (parameter == "HatchStyleType")
            {
                short val = this.HatchStyleType;
                value = val.ToString();
            }
            else if (parameter == "HatchPitch")
            {
                float val = this.HatchPitch;
                value = val.ToString();
            }
            else if (parameter == "HatchWidth")
            {
                short val = this.HatchWidth;
                value = val.ToString();
            }
            else if (parameter == "Paint")
            {
                value = this.Paint.ToString();
            }
            else if (parameter == "CGColor")
            {
                uint val = this.CGColor;
                value = val.ToString();
            }
            else if (parameter == "BottomHeight")
            {
                // Heights are rounded with Calc.RoundEntity; the _Meter variants multiply by
                // 0.001, so 1234 becomes 1.234.
                double val = Calc.RoundEntity(this.IntervalFromBottom);
                value = val.ToString();
            }
            else if (parameter == "BottomHeight_Meter")
            {
                double val = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
                value = val.ToString();
            }
            else if (parameter == "TopHeight")
            {
                double val = Calc.RoundEntity(this.IntervalFromTop);
                value = val.ToString();
            }
            else if (parameter == "TopHeight_Meter")
            {
                double val = Calc.RoundEntity(this.IntervalFromTop) * 0.001;
                value = val.ToString();
            }
            else if (parameter == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (parameter == "DoorType")
            {
                // DoorType and WindowType both report FixtureType, whatever the category.
                value = this.FixtureType.ToString();
            }
            else if (parameter == "WindowType")
            {
                value = this.FixtureType.ToString();
            }
            else if (parameter == "BreadthOfWindow")
            {
                double val = this.BreadthOfMain;
                value = val.ToString();
            }
            else if (parameter == "BreadthOfDoor")
            {
                double val = this.BreadthOfMain;
                value = val.ToString();
            }
            else if (parameter == "BreadthOfMainDoor")
            {
                double val = this.BreadthOfMain;
                value = val.ToString();
            }
            else if (parameter == "BreadthOfExtensionDoor")
            {
                double val = this.BreadthOfExtension;
                value = val.ToString();
            }
            else if (parameter == "Depth")
            {
                double val = this.Depth;
                value = val.ToString();
            }
            else if (parameter == "Thickness")
            {
                double val = this.Thickness;
                value = val.ToString();
            }
            else if (parameter == "HaveFrame")
            {
                bool val = this.HaveFrame;
                value = val.ToString();
            }
            else if (parameter == "FrameWidth")
            {
                double val = this.FrameWidth;
                value = val.ToString();
            }
            else if (parameter == "FrameLugSize")
            {
                double val = this.FrameLugSize;
                value = val.ToString();
            }
            else if (parameter == "PartsReverse")
            {
                bool val = this.PartsReverse;
                value = val.ToString();
            }
            else if (parameter == "BasePoint")
            {
                Point val = this.BasePoint;
                value = val.ToString();
            }
            else if (parameter == "FixtureTypeName")
            {
                value = this.FixtureTypeName;
            }
            else if (parameter == "OldFormatedSize")
            {
                value = this.FormatedSize;
            }
            else if (parameter == "FormatedSize")
            {
                value = this.FormatedSize;
            }
            else if (parameter == "PartsItemName")
            {
                value = this.FormatedSize;
            }
            else
            {
                // Point names parse the bracketed number first; only the OnLine names use it, and
                // MeasureMove reads these point strings by name.
                double interpolator = name.GetParameterBracketToDouble(0);
                if (parameter == "CenterPoint")
                {
                    Point val = this.CenterPoint;
                    value = val.ToString();
                }
                else if (parameter == "CenterPointOfLower2")
                {
                    Point val = this.CenterPointOfLower2;
                    value = val.ToString();
                }
                else if (parameter == "CenterPointOfUpper2")
                {
                    Point val = this.CenterPointOfUpper2;
                    value = val.ToString();
                }
                else if (parameter == "CenterPointOfLower")
                {
                    Point val = this.CenterPointOfLower;
                    value = val.ToString();
                }
                else if (parameter == "CenterPointOfUpper")
                {
                    Point val = this.CenterPointOfUpper;
                    value = val.ToString();
                }
                else if (parameter == "RightPointOfLower2")
                {
                    Point val = this.RightPointOfLower2;
                    value = val.ToString();
                }
                else if (parameter == "LeftPointOfLower2")
                {
                    Point val = this.LeftPointOfLower2;
                    value = val.ToString();
                }
                else if (parameter == "RightPointOfUpper2")
                {
                    Point val = this.RightPointOfUpper2;
                    value = val.ToString();
                }
                else if (parameter == "LeftPointOfUpper2")
                {
                    Point val = this.LeftPointOfUpper2;
                    value = val.ToString();
                }
                else if (parameter == "RightPointOfLower")
                {
                    Point val = this.RightPointOfLower;
                    value = val.ToString();
                }
                else if (parameter == "LeftPointOfLower")
                {
                    Point val = this.LeftPointOfLower;
                    value = val.ToString();
                }
                else if (parameter == "RightPointOfUpper")
                {
                    Point val = this.RightPointOfUpper;
                    value = val.ToString();
                }
                else if (parameter == "LeftPointOfUpper")
                {
                    Point val = this.LeftPointOfUpper;
                    value = val.ToString();
                }
                else if (parameter == "RightTopPointOfLower2")
                {
                    Point val = this.RightTopPointOfLower2;
                    value = val.ToString();
                }
                else if (parameter == "LeftTopPointOfLower2")
                {
                    Point val = this.LeftTopPointOfLower2;
                    value = val.ToString();
                }
                else if (parameter == "LeftBottomPointOfLower2")
                {
                    Point val = this.LeftBottomPointOfLower2;
                    value = val.ToString();
                }
                else if (parameter == "RightBottomPointOfLower2")
                {
                    Point val = this.RightBottomPointOfLower2;
                    value = val.ToString();
                }
                else if (parameter == "RightTopPointOfUpper2")
                {
                    Point val = this.RightTopPointOfUpper2;
                    value = val.ToString();
                }
                else if (parameter == "LeftTopPointOfUpper2")
                {
                    Point val = this.LeftTopPointOfUpper2;
                    value = val.ToString();
                }
                else if (parameter == "LeftBottomPointOfUpper2")
                {
                    Point val = this.LeftBottomPointOfUpper2;
                    value = val.ToString();
                }
                else if (parameter == "RightBottomPointOfUpper2")
                {
                    Point val = this.RightBottomPointOfUpper2;
                    value = val.ToString();
                }
                else if (parameter == "RightTopPointOfLower")
                {
                    Point val = this.RightTopPointOfLower;
                    value = val.ToString();
                }
                else if (parameter == "LeftTopPointOfLower")
                {
                    Point val = this.LeftTopPointOfLower;
                    value = val.ToString();
                }
                else if (parameter == "LeftBottomPointOfLower")
                {
                    Point val = this.LeftBottomPointOfLower;
                    value = val.ToString();
                }
                else if (parameter == "RightBottomPointOfLower")
                {
                    Point val = this.RightBottomPointOfLower;
                    value = val.ToString();
                }
                else if (parameter == "RightTopPointOfUpper")
                {
                    Point val = this.RightTopPointOfUpper;
                    value = val.ToString();
                }
                else if (parameter == "LeftTopPointOfUpper")
                {
                    Point val = this.LeftTopPointOfUpper;
                    value = val.ToString();
                }
                else if (parameter == "LeftBottomPointOfUpper")
                {
                    Point val = this.LeftBottomPointOfUpper;
                    value = val.ToString();
                }
                else if (parameter == "RightBottomPointOfUpper")
                {
                    Point val = this.RightBottomPointOfUpper;
                    value = val.ToString();
                }
                else if (parameter == "OnLineTopOfLower")
                {
                    Point val = this.get_OnLineTopOfLowerPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineLeftOfLower")
                {
                    Point val = this.get_OnLineLeftOfLowerPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineBottomOfLower")
                {
                    Point val = this.get_OnLineBottomOfLowerPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineRightOfLower")
                {
                    Point val = this.get_OnLineRightOfLowerPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineTopOfUpper")
                {
                    Point val = this.get_OnLineTopOfUpperPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineLeftOfUpper")
                {
                    Point val = this.get_OnLineLeftOfUpperPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineBottomOfUpper")
                {
                    Point val = this.get_OnLineBottomOfUpperPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineRightOfUpper")
                {
                    Point val = this.get_OnLineRightOfUpperPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineRightTop")
                {
                    Point val = this.get_OnLineRightTopPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineLeftTop")
                {
                    Point val = this.get_OnLineLeftTopPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineLeftBottom")
                {
                    Point val = this.get_OnLineLeftBottomPoint(interpolator);
                    value = val.ToString();
                }
                else if (parameter == "OnLineRightBottom")
                {
                    Point val = this[interpolator];
                    value = val.ToString();
                }
                else
                {
                    // Unknown names return false; every name matched above returns true.
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// このエンティティに対して指定されたパラメータを設定します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            // Names are matched as given here, without GetParameterName.
            if (base.SetParameter(name, value)) return true;

            if (name == "Normal")
            {
                Point val = Point.Parse(value);
                this.Normal = val;
            }
            else if (name == "Vector")
            {
                Point val = Point.Parse(value);
                this.Vector = val;
            }
            else if (name == "PenColor")
            {
                short val = value.ToInt16();
                this.PenColor = val;
            }
            else if (name == "PenWidth")
            {
                short val = value.ToInt16();
                this.PenWidth = val;
            }
            else if (name == "PenPattern")
            {
                short val = value.ToInt16();
                this.PenPattern = val;
            }
            else if (name == "HatchStyleType")
            {
                short val = value.ToInt16();
                this.HatchStyleType = val;
            }
            else if (name == "HatchPitch")
            {
                float val = value.ToSingle();
                this.HatchPitch = val;
            }
            else if (name == "HatchWidth")
            {
                short val = value.ToInt16();
                this.HatchWidth = val;
            }
            else if (name == "Paint")
            {
                PaintFlags val = value.ToEnum<PaintFlags>();
                this.Paint = val;
            }
            else if (name == "CGColor")
            {
                uint val = value.ToUInt32();
                this.CGColor = val;
            }
            else if (name == "BottomHeight")
            {
                double val = value.ToDouble();
                // Most size and position changes call AttachToParentWall afterwards, so the
                // opening snaps back to its wall or is unlinked when it no longer overlaps.
                this.IntervalFromBottom = val;
                this.AttachToParentWall();
            }
            else if (name == "TopHeight")
            {
                double val = value.ToDouble();
                this.IntervalFromTop = val;
                this.AttachToParentWall();
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == "DoorType")
            {
                FixtureTypeFlags val = value.ToEnum<FixtureTypeFlags>();
                this.FixtureType = val;
                this.AttachToParentWall();
            }
            else if (name == "WindowType")
            {
                FixtureTypeFlags val = value.ToEnum<FixtureTypeFlags>();
                this.FixtureType = val;
                this.AttachToParentWall();
            }
            else if (name == "BreadthOfWindow")
            {
                double val = value.ToDouble();
                this.BreadthOfMain = val;
                this.AttachToParentWall();
            }
            else if (name == "BreadthOfDoor")
            {
                double val = value.ToDouble();
                this.BreadthOfMain = val;
                this.AttachToParentWall();
            }
            else if (name == "BreadthOfMainDoor")
            {
                double val = value.ToDouble();
                this.BreadthOfMain = val;
                this.AttachToParentWall();
            }
            else if (name == "BreadthOfExtensionDoor")
            {
                double val = value.ToDouble();
                this.BreadthOfExtension = val;
                this.AttachToParentWall();
            }
            else if (name == "Depth")
            {
                double val = value.ToDouble();
                this.Depth = val;
                this.AttachToParentWall();
            }
            else if (name == "Thickness")
            {
                double val = value.ToDouble();
                // Not followed by an attach; the next successful attach replaces this with the
                // wall's thickness.
                this.Thickness = val;
            }
            else if (name == "HaveFrame")
            {
                bool val = value.ToBoolean();
                this.HaveFrame = val;
                this.AttachToParentWall();
            }
            else if (name == "FrameWidth")
            {
                double val = value.ToDouble();
                this.FrameWidth = val;
                this.AttachToParentWall();
            }
            else if (name == "FrameLugSize")
            {
                double val = value.ToDouble();
                this.FrameLugSize = val;
            }
            else if (name == "PartsReverse")
            {
                bool val = value.ToBoolean();
                this.PartsReverse = val;
            }
            else if (name == "BasePoint")
            {
                Point val = Point.Parse(value);
                this.BasePoint = val;
                this.AttachToParentWall();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// パラメータが設定可能かどうかを調べます。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            bool retVal = true;
            // Both checks run, so errs can receive two messages; a null errs only suppresses the
            // messages.
            if (this.Breadth < 1)
            {
                retVal = false;
                if (errs != null) errs.Add("建具幅に1未満の数値は指定できません");
            }
            if (this.Depth < 1)
            {
                retVal = false;
                if (errs != null) errs.Add("建具高さに1未満の数値は指定できません");
            }

            GC.KeepAlive(this);
            return retVal;
        }

        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // The breadth keys are built from the category enum name, so a MainAndExt door lists
            // Route.BreadthOfMainDoor and Route.BreadthOfExtensionDoor, matching SetParameter
            // names.
            StringCollection retVal = base.GetParameterNamesOfParameterLink();
            retVal.Add("Design.PenColor");
            retVal.Add("Design.PenWidth");
            retVal.Add("Design.PenPattern");
            retVal.Add("Design.HatchStyleType");
            retVal.Add("Design.HatchPitch");
            retVal.Add("Design.HatchWidth");
            retVal.Add("Design.Paint");
            retVal.Add("Design.CGColor");
            retVal.Add("Route.BaseFloorName");
            retVal.Add("Route.BottomHeight");
            retVal.Add("Route.TopHeight");
            // Every category other than Door lists WindowType.
            if (this.FixtureCategory == FixtureCategoryFlags.Door)
            {
                retVal.Add("Route.DoorType");
            }
            else
            {
                retVal.Add("Route.WindowType");
            }
            if (this.FixtureType == FixtureTypeFlags.MainAndExt)
            {
                retVal.Add("Route.BreadthOfMain" + this.FixtureCategory);
                retVal.Add("Route.BreadthOfExtension" + this.FixtureCategory);
            }
            else
            {
                retVal.Add("Route.BreadthOf" + this.FixtureCategory);
            }
            retVal.Add("Route.Depth");
            retVal.Add("Route.Thickness");
            retVal.Add("Route.HaveFrame");
            retVal.Add("Route.FrameWidth");
            retVal.Add("Route.FrameLugSize");
            retVal.Add("Geometry.PartsReverse");
            retVal.Add("Geometry.BasePoint");
            retVal.Add("Display.HaveBrokenLine");
            retVal.Add("FormatedString.FormatedSize");

            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// このエンティティのプロパティ ID の一覧を返します。
        /// </summary>
        /// <param name="arg"></param>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Same list as GetParameterNamesOfParameterLink, including the breadth keys built from
            // the category name.
            StringCollection retVal = base.GetPropertyIDs(arg);
            retVal.Add("Design.PenColor");
            retVal.Add("Design.PenWidth");
            retVal.Add("Design.PenPattern");
            retVal.Add("Design.HatchStyleType");
            retVal.Add("Design.HatchPitch");
            retVal.Add("Design.HatchWidth");
            retVal.Add("Design.Paint");
            retVal.Add("Design.CGColor");
            retVal.Add("Route.BaseFloorName");
            retVal.Add("Route.BottomHeight");
            retVal.Add("Route.TopHeight");
            if (this.FixtureCategory == FixtureCategoryFlags.Door)
            {
                retVal.Add("Route.DoorType");
            }
            else
            {
                retVal.Add("Route.WindowType");
            }
            if (this.FixtureType == FixtureTypeFlags.MainAndExt)
            {
                retVal.Add("Route.BreadthOfMain" + this.FixtureCategory);
                retVal.Add("Route.BreadthOfExtension" + this.FixtureCategory);
            }
            else
            {
                retVal.Add("Route.BreadthOf" + this.FixtureCategory);
            }
            retVal.Add("Route.Depth");
            retVal.Add("Route.Thickness");
            retVal.Add("Route.HaveFrame");
            retVal.Add("Route.FrameWidth");
            retVal.Add("Route.FrameLugSize");
            retVal.Add("Geometry.PartsReverse");
            retVal.Add("Geometry.BasePoint");
            retVal.Add("Display.HaveBrokenLine");
            retVal.Add("FormatedString.FormatedSize");

            GC.KeepAlive(this);
            return retVal;
        }

        #endregion

        #region Draw

        /// <summary>
        /// 複数のスレッドから再入可能な、drawingSurface に対応する DrawEntity のインスタンスを作成して返します。
        /// </summary>
        /// <param name="drawingSurface"></param>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // No base draw entity means nothing is drawn and null is returned.
            DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null) return null;

            Color newColor = new Color();
            if (this.CheckMode == true)
            {
                newColor = this.GetDisplayCheckColor();
            }

            // 陰線処理が済んでいなければエンベロープデータを用意する
            EnvelopeData envData = null;
            // Envelope data is needed only while hidden-line processing has not finished, and is
            // moved into surface coordinates first.
            if (drawEntity.FinishedHiddenLine == false)
            {
                envData = this.GetEnvelopeData(drawingSurface);
                if (envData != null)
                {
                    envData.Transform(drawingSurface, false);
                }
            }

            PrimitiveList items = this.GetPrimitives(drawingSurface);
            if (items != null && items.Count > 0)
            {
                foreach (Primitive prim in items)
                {
                    // Drawing comparison turns unpainted primitives such as the Cube into painted
                    // ones; check mode recolors every pen.
                    if (this.DrawingsComparison && prim.Paint == PaintFlags.Invalid)
                        prim.Paint = PaintFlags.Valid;
                    if (this.CheckMode == true)
                    {
                        prim.SetPenColor(newColor);
                    }
                    prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, envData);
                }
            }

            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// 複数のスレッドから再入可能な、drawingSurface に対応する SearchPoints のインスタンスを作成して返します。
        /// </summary>
        /// <param name="drawingSurface"></param>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Snap points: fixed names for centers and corners, then the points each primitive
            // adds.
            SearchPoints retVal = new SearchPoints();

            // 特定の座標（回転、ストレッチ、移動）を作成
            {
                Point bp = this.CenterPoint;
                retVal.AddPoint("CenterPoint", bp, drawingSurface);
            }
            {
                Point bp = this.CenterPointOfLower;
                retVal.AddPoint("CenterPointOfLower", bp, drawingSurface);
            }
            {
                Point bp = this.CenterPointOfUpper;
                retVal.AddPoint("CenterPointOfUpper", bp, drawingSurface);
            }

            bool haveNearMirror = false;
            {
                // Framed points are offered only for framed openings when Normal, taken through
                // the surface TransformMatrix, passes IsNearXY.
                if (this.HaveFrame && drawingSurface != null)
                {
                    Matrix mat = drawingSurface.TransformMatrix;
                    Point n = this.Normal * mat;
                    haveNearMirror = n.IsNearXY();
                }
            }
            if (haveNearMirror)
            {
                Point bp = this.CenterPointOfLower2;
                retVal.AddPoint("CenterPointOfLower2", bp, drawingSurface);
                bp = this.CenterPointOfUpper2;
                retVal.AddPoint("CenterPointOfUpper2", bp, drawingSurface);
            }
            {
                Point bp = this.RightPointOfLower;
                retVal.AddPoint("RightPointOfLower", bp, drawingSurface);
                bp = this.LeftPointOfLower;
                retVal.AddPoint("LeftPointOfLower", bp, drawingSurface);
                bp = this.RightPointOfUpper;
                retVal.AddPoint("RightPointOfUpper", bp, drawingSurface);
                bp = this.LeftPointOfUpper;
                retVal.AddPoint("LeftPointOfUpper", bp, drawingSurface);
            }
            if (haveNearMirror)
            {
                Point bp = this.RightPointOfLower2;
                retVal.AddPoint("RightPointOfLower2", bp, drawingSurface);
                bp = this.LeftPointOfLower2;
                retVal.AddPoint("LeftPointOfLower2", bp, drawingSurface);
                bp = this.RightPointOfUpper2;
                retVal.AddPoint("RightPointOfUpper2", bp, drawingSurface);
                bp = this.LeftPointOfUpper2;
                retVal.AddPoint("LeftPointOfUpper2", bp, drawingSurface);
            }
            {
                Point bp = this.RightTopPointOfLower;
                retVal.AddPoint("RightTopPointOfLower", bp, drawingSurface);
                bp = this.LeftTopPointOfLower;
                retVal.AddPoint("LeftTopPointOfLower", bp, drawingSurface);
                bp = this.LeftBottomPointOfLower;
                retVal.AddPoint("LeftBottomPointOfLower", bp, drawingSurface);
                bp = this.RightBottomPointOfLower;
                retVal.AddPoint("RightBottomPointOfLower", bp, drawingSurface);
                bp = this.RightTopPointOfUpper;
                retVal.AddPoint("RightTopPointOfUpper", bp, drawingSurface);
                bp = this.LeftTopPointOfUpper;
                retVal.AddPoint("LeftTopPointOfUpper", bp, drawingSurface);
                bp = this.LeftBottomPointOfUpper;
                retVal.AddPoint("LeftBottomPointOfUpper", bp, drawingSurface);
                bp = this.RightBottomPointOfUpper;
                retVal.AddPoint("RightBottomPointOfUpper", bp, drawingSurface);
            }
            if (haveNearMirror)
            {
                Point bp = this.RightTopPointOfLower2;
                retVal.AddPoint("RightTopPointOfLower2", bp, drawingSurface);
                bp = this.LeftTopPointOfLower2;
                retVal.AddPoint("LeftTopPointOfLower2", bp, drawingSurface);
                bp = this.LeftBottomPointOfLower2;
                retVal.AddPoint("LeftBottomPointOfLower2", bp, drawingSurface);
                bp = this.RightBottomPointOfLower2;
                retVal.AddPoint("RightBottomPointOfLower2", bp, drawingSurface);
                bp = this.RightTopPointOfUpper2;
                retVal.AddPoint("RightTopPointOfUpper2", bp, drawingSurface);
                bp = this.LeftTopPointOfUpper2;
                retVal.AddPoint("LeftTopPointOfUpper2", bp, drawingSurface);
                bp = this.LeftBottomPointOfUpper2;
                retVal.AddPoint("LeftBottomPointOfUpper2", bp, drawingSurface);
                bp = this.RightBottomPointOfUpper2;
                retVal.AddPoint("RightBottomPointOfUpper2", bp, drawingSurface);
            }
            {
                Point lt = this.LeftTopPointOfLower;
                Point rt = this.RightTopPointOfLower;
                // Each edge pair is registered in the same order as the matching get_OnLine method
                // interpolates it.
                retVal.AddOnLine("OnLineTopOfLower", rt, lt, drawingSurface);
                Point lb = this.LeftBottomPointOfLower;
                Point lt2 = this.LeftTopPointOfLower;
                retVal.AddOnLine("OnLineLeftOfLower", lt2, lb, drawingSurface);
                Point rb = this.RightBottomPointOfLower;
                Point lb2 = this.LeftBottomPointOfLower;
                retVal.AddOnLine("OnLineBottomOfLower", lb2, rb, drawingSurface);
                Point rt2 = this.RightTopPointOfLower;
                Point rb2 = this.RightBottomPointOfLower;
                retVal.AddOnLine("OnLineRightOfLower", rb2, rt2, drawingSurface);
                Point lt3 = this.LeftTopPointOfUpper;
                Point rt3 = this.RightTopPointOfUpper;
                retVal.AddOnLine("OnLineTopOfUpper", rt3, lt3, drawingSurface);
                Point lb3 = this.LeftBottomPointOfUpper;
                Point lt4 = this.LeftTopPointOfUpper;
                retVal.AddOnLine("OnLineLeftOfUpper", lt4, lb3, drawingSurface);
                Point rb3 = this.RightBottomPointOfUpper;
                Point lb4 = this.LeftBottomPointOfUpper;
                retVal.AddOnLine("OnLineBottomOfUpper", lb4, rb3, drawingSurface);
                Point rt4 = this.RightTopPointOfUpper;
                Point rb4 = this.RightBottomPointOfUpper;
                retVal.AddOnLine("OnLineRightOfUpper", rb4, rt4, drawingSurface);
                Point rt5 = this.RightTopPointOfUpper;
                Point rt6 = this.RightTopPointOfLower;
                retVal.AddOnLine("OnLineRightTop", rt6, rt5, drawingSurface);
                Point lt5 = this.LeftTopPointOfUpper;
                Point lt6 = this.LeftTopPointOfLower;
                retVal.AddOnLine("OnLineLeftTop", lt6, lt5, drawingSurface);
                Point lb5 = this.LeftBottomPointOfUpper;
                Point lb6 = this.LeftBottomPointOfLower;
                retVal.AddOnLine("OnLineLeftBottom", lb6, lb5, drawingSurface);
                Point rb5 = this.RightBottomPointOfUpper;
                Point rb6 = this.RightBottomPointOfLower;
                retVal.AddOnLine("OnLineRightBottom", rb6, rb5, drawingSurface);
            }

            // プリミティブから座標を作成
            {
                // Primitive points come from the same GetPrimitives call used for drawing, so plan
                // swings add their own snap points.
                PrimitiveList prims = this.GetPrimitives(drawingSurface);
                if (prims != null && prims.Count > 0)
                {
                    foreach (Primitive prim in prims)
                    {
                        prim.AddSearchPoints(retVal, drawingSurface);
                    }
                }
            }

            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// 複数のスレッドから再入可能な、drawingSurface に対応する Trackers のインスタンスを作成して返します。
        /// </summary>
        /// <param name="drawingSurface"></param>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers retVal = new Trackers();

            Tracker tracker;
            {
                // The left handle drags along −Vector with the right end as reference;
                // ModifyOnAxis keeps the other end fixed.
                Point basePoint = this.LeftPointOfLower;
                Point currPoint = this.RightPointOfLower;
                Point vector = -this.Vector;
                tracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfLower",
                    basePoint, currPoint, vector);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.OnAxis;
                    retVal.Add(tracker);
                }
            }
            {
                Point basePoint = this.RightPointOfLower;
                Point currPoint = this.LeftPointOfLower;
                Point vector = this.Vector;
                tracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfLower",
                    basePoint, currPoint, vector);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.OnAxis;
                    retVal.Add(tracker);
                }
            }
            // MainAndExt adds a handle on the leaf split: LeftPointOfLower plus the left leaf
            // width, 800 along Vector for main 800 unreversed, or the extension width when
            // reversed.
            if (this.FixtureType == FixtureTypeFlags.MainAndExt)
            {
                Point center = new Point();
                if (this.PartsReverse)
                {
                    Point cenDlt = this.Vector * this.BreadthOfExtension;
                    center = this.LeftPointOfLower + cenDlt;
                }
                else
                {
                    Point cenDlt = this.Vector * this.BreadthOfMain;
                    center = this.LeftPointOfLower + cenDlt;
                }
                Point vector;
                if (this.PartsReverse)
                {
                    vector = -this.Vector;
                }
                else
                {
                    vector = this.Vector;
                }
                tracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "PassCenterPoint",
                    center, center, vector);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Rotate;
                    tracker.ClientColorNo = SystemColorNo.LightRed;
                    retVal.Add(tracker);
                }
            }
            {
                // Depth handles sit on the lower and upper centers, each dragging away from the
                // other.
                Point basePoint = this.CenterPointOfLower;
                Point currPoint = this.CenterPointOfUpper;
                Point vector = -this.Normal;
                tracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower",
                    basePoint, currPoint, vector);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.OnAxis;
                    retVal.Add(tracker);
                }
                Point vector2 = this.Normal;
                tracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfUpper",
                    currPoint, basePoint, vector2);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.OnAxis;
                    retVal.Add(tracker);
                }
            }
            {
                Point cp = this.BasePoint;
                tracker = this.CreateMoveTracker(drawingSurface, cp);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.Move;
                    retVal.Add(tracker);
                }
            }
            // Only an opening without a parent wall gets a rotate handle; inside a wall its
            // direction follows the wall.
            AWall wall = this.GetParentWall();
            {
                if (wall == null)
                {
                    Point origin = this.BasePoint;
                    Point normal = this.Normal;
                    Point vector = this.Vector;
                    double rot = this.GetRotateTrackerAngle(normal, vector, null);
                    tracker = this.CreateRotateTracker(drawingSurface, origin, rot);
                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.Move;
                        retVal.Add(tracker);
                    }
                }
            }
            {
                Point cp = this.BasePoint;
                // The direction handle moves when in a wall and rotates otherwise.
                tracker = this.CreateModifyDirectionTracker(drawingSurface, "BasePoint", cp);
                if (tracker != null)
                {
                    if (wall != null)
                    {
                        tracker.Mode = TrackerMode.Move;
                    }
                    else
                    {
                        tracker.Mode = TrackerMode.Rotate;
                    }
                    retVal.Add(tracker);
                }
            }

            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// 複数のスレッドから再入可能な、drawingSurface と gap に対応する HiddenEntity のインスタンスを作成して返します。
        /// </summary>
        /// <param name="drawingSurface"></param>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // Unlike drawing, hidden-line output always fetches envelope data.
            HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null) return null;

            EnvelopeData envData = this.GetEnvelopeData(drawingSurface);
            if (envData != null)
            {
                envData.Transform(drawingSurface, false);
            }

            PrimitiveList items = this.GetPrimitives(drawingSurface);
            if (items != null && items.Count > 0)
            {
                foreach (Primitive prim in items)
                {
                    prim.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, envData);
                }
            }

            GC.KeepAlive(this);
            return hiddenEntity;
        }
        #endregion

        #region simulation

        /// <summary>
        /// 複数のスレッドから再入可能な、shadingDocument に対応する ShadingEntity のインスタンスを作成して返します。
        /// </summary>
        /// <param name="shadingDocument"></param>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shdEntity = this.CreateBasicShadingEntity(shadingDocument);
            if (shdEntity == null) return null;

            Color newColor = new Color();
            if (this.CheckMode == true)
            {
                newColor = this.GetDisplayCheckColor();
            }

            // A null surface makes GetPrimitives return the Cube, so shading always uses the
            // solid, never the plan symbols.
            PrimitiveList prims = this.GetPrimitives(null);
            if (prims != null && prims.Count > 0)
            {
                foreach (Primitive prim in prims)
                {
                    if (this.CheckMode == true)
                    {
                        prim.SetCGColor(newColor);
                    }
                    prim.AddShadingItemsToShadingEntity(shdEntity, shadingDocument.Settings);
                }
            }

            GC.KeepAlive(this);
            return shdEntity;
        }
        #endregion

        #region layout_measure

        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // Only center and orientation are set here; no size is given.
            Box retVal = new Box();
            Point cen = this.BasePoint;
            retVal.Center = cen;
            Point vec = this.Vector;
            retVal.Vector = vec;
            Point nrm = this.Normal;
            retVal.Normal = nrm;
            return retVal;
        }

        public override Box GetBoundingBox()
        {
            // Framed extents from the lower frame center: width with frame, Thickness across the
            // wall, depth with frame.
            Box retVal = new Box();
            Point vec = this.Vector;
            retVal.Vector = vec;
            Point nrm = this.Normal;
            retVal.Normal = nrm;
            Point cen = this.CenterPointOfLower2;
            retVal.Center = cen;
            retVal.Width = this.BreadthIncludeFrame;
            retVal.Height = this.Thickness;
            retVal.Depth = this.DepthIncludeFrame;
            return retVal;
        }

        #endregion

        #region BoundingDrawingArea

        /// <summary>
        /// この要素が指定された描画サーフェスに描画される場合の範囲を取得します。
        /// </summary>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            // Starts at the base point; with primitives, the first primitive's box center replaces
            // it and every box corner, seen in the entity's orientation, expands the area.
            Box retVal = new Box();
            Point n = this.Normal;
            Point v = this.Vector;
            retVal.Normal = n;
            retVal.Vector = v;
            Point c = this.BasePoint;
            retVal.Center = c;
            PrimitiveList prims = this.GetPrimitives(drawingSurface);
            if (prims != null)
            {
                bool isFirst = true;
                foreach (Primitive prim in prims)
                {
                    Box test = prim.GetBoundingBox(n, v);
                    if (isFirst)
                    {
                        retVal.Center = test.Center;
                        isFirst = false;
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        Point p = test.get_Edge(i);
                        retVal.ExpandArea(p);
                    }
                }
            }
            GC.KeepAlive(this);
            return retVal;
        }
        #endregion

        #region intersect

        /// <summary>
        /// この要素の基点がビューポートの視界クリップボックスに含まれるかどうかを返します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            Point bp = this.BasePoint;
            // Only the base point is tested, not the full extent.
            bool retVal = viewport.ClipBox.Intersects(bp);
            GC.KeepAlive(this);
            return retVal;
        }
        #endregion

        #endregion

        #region search_manager

        /// <summary>
        /// 名称探索可能オブジェクトならば true を返します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsExpSelItem()
        {
            // Every fixture can be found by name search.
            return true;
        }

        /// <summary>
        /// このエンティティの基準階名称を取得します。
        /// </summary>
        public override string GetExpSelFloor()
        {
            return this.BaseFloorName;
        }

        /// <summary>
        /// このエンティティの装置グループ名称を取得します。
        /// </summary>
        public override string GetExpSelGroup()
        {
            // The group key joins EntityType and the type name, for example the door name followed
            // by a backslash and Side; GetExpSelItem appends FormatedSize.
            string retVal = this.EntityType + "\\" + this.FixtureType;
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// このエンティティの装置項目インスタンス名称を取得します。
        /// </summary>
        public override string GetExpSelItem()
        {
            string retVal = this.EntityType + "\\" + this.FixtureType + "\\" + this.FormatedSize;
            GC.KeepAlive(this);
            return retVal;
        }
        #endregion

        #region envelope_manager

        /// <summary>
        /// 手動エンベロープ情報から、このエンティティの描画に不要な線を取り除いたものを返します。
        /// </summary>
        public override EnvelopeData GetNormalizedEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            // 手動エンベロープ情報がないなら、何も出来ない
            if (envelopeData != null && envelopeData.IsEmpty == false)
            {
                // 本来の手動エンベロープを複製
                EnvelopeData baseData = envelopeData.Clone();

                // 作業用に配置サーフェスの変形を掛けておく
                baseData.Transform(drawingSurface, false);

                // プリミティブごとに削除対象の線をチェックする
                baseData.StartCheck();
                // Lines are checked on a transformed clone, and the flags from EndCheck are
                // applied to a fresh untransformed clone, so the returned data stays in its stored
                // coordinates.
                PrimitiveList prims = this.GetPrimitives(drawingSurface);
                if (prims != null && prims.Count > 0)
                {
                    foreach (Primitive prim in prims)
                    {
                        prim.CheckEnvelopeData(drawingSurface, baseData);
                    }
                }
                bool[] removeLinesTest = baseData.EndCheck();

                // 実際の削除作業を行う
                EnvelopeData result = envelopeData.Clone();
                result.RemoveLines(removeLinesTest);

                GC.KeepAlive(this);
                return result;
            }
            // Null or empty envelope data gives null.
            GC.KeepAlive(this);
            return null;
        }
        #endregion

        #region AnonymousFunction

        #region AutoEnvManager
        #region GetAutoEnvs

        /// <summary>
        /// 指定要素を自動エンベロープの対象にできるかどうかを返します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool EnableAutoEnvelopeTarget(ArchitectureEntity entity)
        {
            // Fixtures never take other elements as auto envelope targets.
            return false;
        }

        /// <summary>
        /// 自動エンベロープ要素の生成に必要な範囲等の情報を生成して返します。
        /// </summary>
        public override AutoEnvelopeRangeInfo CreateAutoEnvelopeRangeInfo()
        {
            AutoEnvelopeRangeInfo retVal = new AutoEnvelopeRangeInfo();

            // 生成に必要な基本情報を入れる
            retVal.Entity = this;

            // 範囲の小さな直方体内に自身を包含しておく
            {
                Point normal = this.Normal;
                // A downward Normal puts the Z range below the lower frame center; otherwise it
                // runs upward by Depth, both shrunk by epsilonEnvAuto at each end.
                if (normal.Z < 0) // 天井なら
                {
                    retVal.Minimum.Z = (this.CenterPointOfLower2.Z - this.Depth) + epsilonEnvAuto;
                    retVal.Maximum.Z = this.CenterPointOfLower2.Z - epsilonEnvAuto;
                }
                else // 床・不明ともに床扱いとする
                {
                    retVal.Minimum.Z = this.CenterPointOfLower2.Z + epsilonEnvAuto;
                    retVal.Maximum.Z = (this.CenterPointOfLower2.Z + this.Depth) - epsilonEnvAuto;
                }

                // 基点のXY位置
                Point cen = new Point();

                // 建具要素の幅方向が X軸・Y軸と一致するかどうか
                bool nearlyXVector;
                bool nearlyYVector;
                {
                    Point xVector = Point.XVector;
                    // Vector is compared exactly with the unit X and Y axes; a negated axis or any
                    // slight skew goes to the polygon branch.
                    nearlyXVector = (this.Vector == xVector);
                    Point yVector = Point.YVector;
                    nearlyYVector = (this.Vector == yVector);
                }

                // 建具要素が Y軸平行でも X軸平行でもない場合は外周の頂点から範囲を求める
                if (nearlyXVector == false && nearlyYVector == false)
                {
                    // Skewed openings use the XY bounds of GetPolygonPoints, whose height includes
                    // the extra thickness and lugs of GetRectangle.
                    PointArray points = this.GetPolygonPoints();

                    // バウンディングを求めるための初期化
                    Point init = points[0];
                    double initX = init.X;
                    double maximumX = initX;
                    double minimumX = initX;
                    double initY = init.Y;
                    double maximumY = initY;
                    double minimumY = initY;

                    // バウンディングの算出
                    for (int i = 1; i < points.Count; i++)
                    {
                        Point tmp = points[i];
                        double x = tmp.X;
                        double y = tmp.Y;
                        if (x > maximumX)
                        {
                            maximumX = x;
                        }
                        else if (x < minimumX)
                        {
                            minimumX = x;
                        }
                        if (y > maximumY)
                        {
                            maximumY = y;
                        }
                        else if (y < minimumY)
                        {
                            minimumY = y;
                        }
                    }
                    // マージン考慮して基点位置を移動
                    cen.X = (minimumX + maximumX) * 0.5;
                    cen.Y = (minimumY + maximumY) * 0.5;
                    {
                        // The bounds grow outward by epsilonEnvAuto on every side.
                        double width = (maximumX - minimumX) * 0.5;
                        double heiht = (maximumY - minimumY) * 0.5;
                        retVal.Minimum.X = cen.X - width - epsilonEnvAuto;
                        retVal.Minimum.Y = cen.Y - heiht - epsilonEnvAuto;
                        retVal.Maximum.X = cen.X + width + epsilonEnvAuto;
                        retVal.Maximum.Y = cen.Y + heiht + epsilonEnvAuto;
                    }
                }
                else
                {
                    // Axis-aligned openings use the unframed thickness and the framed width
                    // directly.
                    cen = this.CenterPointOfLower2;
                    double halfWidth;
                    double halfHeiht;
                    if (nearlyYVector == true)
                    {
                        // Y軸に沿わせて配置されているので幅・厚さを縦横に置き換えた軸平行の矩形を構成
                        halfWidth = this.Thickness * 0.5;
                        // Along Y, width and thickness swap roles in XY.
                        halfHeiht = this.BreadthIncludeFrame * 0.5;
                    }
                    else
                    {
                        // X軸に沿わせて配置されているので幅・厚さそのままを使い軸平行の矩形を構成
                        halfWidth = this.BreadthIncludeFrame * 0.5;
                        halfHeiht = this.Thickness * 0.5;
                    }

                    // マージン考慮して基点位置を移動
                    retVal.Minimum.X = (cen.X - halfWidth) - epsilonEnvAuto;
                    retVal.Minimum.Y = (cen.Y - halfHeiht) - epsilonEnvAuto;
                    retVal.Maximum.X = (cen.X + halfWidth) + epsilonEnvAuto;
                    retVal.Maximum.Y = (cen.Y + halfHeiht) + epsilonEnvAuto;
                }
            }

            GC.KeepAlive(this);
            return retVal;
        }
        #endregion

        #region AutoEnvLinkage

        /// <summary>
        /// 指定の linkageName が自身の持つリンク情報オブジェクトと比較して一致する場合、
        /// または自身が該当名称を持つリンク情報オブジェクトを持たない場合に
        /// 連携処理の通知を行います。
        /// </summary>
        /// <param name="linkageName">DesignItem名称(フルパス)か、
        /// パブリックな接点議題名称の１つを指定します。</param>
        /// <param name="senderEntity">通知元のエンティティを指定します。</param>
        /// <param name="parameter1">パブリックな接点議題名称の１つ。</param>
        /// <param name="parameter2">任意の単一文字列パラメータ。通常、
        /// 変更のあったパラメータ名称または設計項目名称などを指定します。</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity,
            string parameter1, string parameter2)
        {
            // 基本の連携処理を行う
            return base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);
        }

        /// <summary>
        /// 指定の linkageName が自身の持つリンク情報オブジェクトと比較して一致する場合、
        /// または自身が該当名称を持つリンク情報オブジェクトを持たない場合に
        /// 削除の連携処理の通知を行います。
        /// </summary>
        /// <param name="linkageName">DesignItem名称(フルパス)か、
        /// パブリックな接点議題名称の１つを指定します。</param>
        /// <param name="senderEntity">通知元のエンティティを指定します。</param>
        /// <param name="parameter1">パブリックな接点議題名称の１つ。</param>
        /// <param name="parameter2">任意の単一文字列パラメータ。通常、
        /// 変更のあったパラメータ名称または設計項目名称などを指定します。</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity,
            string parameter1, string parameter2)
        {
            // 基本の連携処理を行う
            return base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2);
        }
        #endregion
        #endregion

        #region PrivateMethod

        public Tracker CreateModifyDirectionTracker(IDrawingSurface drawingSurface, string name, Point basePoint)
        {
            // Tracker data joins the handle name, base point, Vector and YVector with vertical
            // bars for the direction command.
            string param = String.Format("TrackerInfo|{0}|{1}|{2}|{3}",
                name, basePoint, this.Vector, this.YVector);
            Tracker tracker = this.CreateBasicTracker(drawingSurface, basePoint,
                "Cmd.Architecture.FixtureModifyDirection", param);
            if (tracker == null)
                return null;
            tracker.ClientColorNo = SystemColorNo.HaveStockAccepting;
            tracker.CursorName = "Reverse";
            tracker.Mode = TrackerMode.Move;
            string message = tracker.ToolTipText;
            // The tooltip text is used as a format and receives the display name looked up for the
            // handle name.
            tracker.ToolTipText = String.Format(message, Application.get_Names(name));
            // The handle is drawn 24 units off along X rotated by the screen angle of the opening,
            // rounded, with Y inverted for screen offsets.
            Point offset = new Point(24.0, 0.0, 0.0);
            Point vector = this.Vector;
            Point normal = this.Normal;
            double rot = this.GetRotateTrackerAngle(normal, vector, null);
            offset.RotateZ(rot);
            offset.Round(0);
            tracker.Offset.Width = (int)offset.X;
            tracker.Offset.Height = (int)(-offset.Y);
            GC.KeepAlive(this);
            return tracker;
        }
        #endregion

        #region Ray

        public override Point GetInterferenceNormal()
        {
            return this.Normal;
        }

        public override Point GetInterferenceVector()
        {
            return this.Vector;
        }

        #endregion

        #region ICreatePrimitiveList メンバ

        /// <summary>
        /// このインスタンスのプロパティに基づき配置したプリミティブのコレクションを返します。
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // A null surface yields the Cube, not plan symbols.
            return this.GetPrimitives(null);
        }
        #endregion

        #region IMove メンバ

        /// <summary>
        /// このインスタンスを指定引数により移動させます。
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Move(MoveArg arg)
        {
            this.Backup();
            // Only the base point moves; directions stay, and the manual envelope moves with it.
            this.basePoint += arg.MoveVector;
            this.MoveManualEnvelopeData(arg);
        }

        #endregion

        #region IRotate メンバ

        /// <summary>
        /// このインスタンスを指定引数により回転させます。
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            // Rotation about arg.BasePoint: shift to it, rotate the base point and both
            // directions, then shift back.
            this.basePoint -= arg.BasePoint;
            {
                this.basePoint *= arg.RotateMatrix;
                this.normal *= arg.RotateMatrix;
                this.vector *= arg.RotateMatrix;
            }
            this.basePoint += arg.BasePoint;
            this.RotateManualEnvelopeData(arg);
        }

        #endregion

        #region IScale メンバ

        /// <summary>
        /// このインスタンスを指定引数により拡縮変形させます。
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            // Scaling about arg.BasePoint with one factor: base 100 from it at factor 2 ends 200
            // away, and every length doubles while directions stay.
            this.basePoint -= arg.BasePoint;
            {
                this.basePoint *= arg.Scale;
                this.depth = arg.Scale * this.depth;
                this.breadthOfMain = arg.Scale * this.breadthOfMain;
                this.breadthOfChild = arg.Scale * this.breadthOfChild;
                this.frameWidth = arg.Scale * this.frameWidth;
                this.frameLugSize = arg.Scale * this.frameLugSize;
                this.thickness = arg.Scale * this.thickness;
            }
            this.basePoint += arg.BasePoint;
            GC.KeepAlive(this);
        }

        #endregion

        #region IReverse メンバ

        /// <summary>
        /// このインスタンスに鏡像変形を掛けます。
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            // The base point is mirrored about arg.BasePoint; Vector is negated and then mirrored,
            // Normal is only mirrored, and partsReverse toggles.
            this.basePoint -= arg.BasePoint;
            this.basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.vector.Reverse();
            this.vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.partsReverse = !this.partsReverse;
            this.basePoint += arg.BasePoint;
            GC.KeepAlive(this);
        }

        #endregion

        #region IMeasure メンバ

        /// <summary>
        /// このインスタンスを指定引数部の形状計測システムによる抽出位置の変化に対応し、再形成させます。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // 開始点と変化点が等しい場合、無視する
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Backup runs before the point lookups, so a later failure still leaves a backup.
            this.Backup();
            string testBase = null;
            if (this.GetParameter(arg.BasePointName, ref testBase) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            Point pointVar = Point.Parse(testBase);
            if (this.GetParameter(arg.MovePointName, ref testBase) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            Point pointArg = Point.Parse(testBase);

            // The measured axis relative to Normal and Vector decides between width and height
            // handling; any other axis returns false.
            MeasureArg.AxisTypes axisType = arg.GetAxisType(this.Normal, this.Vector); // 軸
            switch (axisType)
            {
                case MeasureArg.AxisTypes.AXIS_X: // 幅方向
                    {
                        string baseLabel = arg.BasePointLabel;
                        string moveLabel = arg.MovePointLabel;
                        // Labels starting Left or Right and ending 2 are frame edges; other Left,
                        // Right and OnLineLeft or OnLineRight labels are leaf edges.
                        bool baseLeft2 = baseLabel.StartsWith("Left") && baseLabel.EndsWith("2");
                        bool baseRight2 = baseLabel.StartsWith("Right") && baseLabel.EndsWith("2");
                        bool moveLeft2 = moveLabel.StartsWith("Left") && moveLabel.EndsWith("2");
                        bool moveRight2 = moveLabel.StartsWith("Right") && moveLabel.EndsWith("2");
                        bool baseLeftSide = (baseLabel.StartsWith("Left") && !baseLabel.EndsWith("2"))
                            || baseLabel.StartsWith("OnLineLeft");
                        bool baseRightSide = (baseLabel.StartsWith("Right") && !baseLabel.EndsWith("2"))
                            || baseLabel.StartsWith("OnLineRight");
                        bool moveLeftSide = (moveLabel.StartsWith("Left") && !moveLabel.EndsWith("2"))
                            || moveLabel.StartsWith("OnLineLeft");
                        bool moveRightSide = (moveLabel.StartsWith("Right") && !moveLabel.EndsWith("2"))
                            || moveLabel.StartsWith("OnLineRight");

                        // Frame edge to frame edge resizes the framed width; the result must
                        // exceed both frame widths plus 1.
                        if ((baseLeft2 && moveRight2) || (moveLeft2 && baseRight2))
                        {
                            // フレームの左右端どうし
                            Rectangle rect = new Rectangle();
                            rect.Center = this.BasePoint;
                            rect.Width = this.BreadthIncludeFrame;
                            rect.Height = this.Thickness;
                            rect.Vector = this.Vector;
                            rect.Normal = this.Normal;

                            if (arg.MeasureMoveRectangle(ref rect, pointVar, pointArg) == false)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if ((this.HaveFrame && rect.Width < (this.FrameWidth * 2.0) + 1.0) || rect.Width < 1.0)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            this.BasePoint = rect.Center;
                            this.BreadthIncludeFrame = rect.Width;
                        }
                        else if ((baseLeft2 && moveRightSide) || (moveLeft2 && baseRightSide))
                        {
                            // 左フレーム端と右鏡面端
                            Rectangle rect = new Rectangle();
                            rect.Center = this.BasePoint;
                            rect.Width = this.Breadth;
                            rect.Height = this.Thickness;
                            rect.Vector = this.Vector;
                            rect.Normal = this.Normal;

                            // The rectangle shifts half a FrameWidth along +Vector and widens by
                            // one, spanning −Breadth/2 to Breadth/2 plus FrameWidth around the
                            // base.
                            if (this.HaveFrame)
                            {
                                Point devVec = (this.Vector * this.FrameWidth) * 0.5;
                                rect.Center += devVec;
                                double width = rect.Width;
                                rect.Width = this.FrameWidth + width;
                            }

                            if (arg.MeasureMoveRectangle(ref rect, pointVar, pointArg) == false)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if ((this.HaveFrame && rect.Width < this.FrameWidth + 1.0) || rect.Width < 1.0)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            this.BasePoint = rect.Center;
                            this.Breadth = rect.Width;
                            // The shift and extra width come off again: if measuring returns width
                            // 950 centered 75 along Vector, the base ends at 50 and Breadth at
                            // 900.
                            if (this.HaveFrame)
                            {
                                Point vector = ((this.Vector * this.FrameWidth) * 0.5);
                                Point basePoint = this.BasePoint - vector;
                                this.BasePoint = basePoint;
                                this.Breadth = this.Breadth - this.FrameWidth;
                            }
                        }
                        else if ((baseLeftSide && moveRight2) || (moveLeftSide && baseRight2))
                        {
                            // 左鏡面端と右フレーム端
                            Rectangle rect = new Rectangle();
                            rect.Center = this.BasePoint;
                            rect.Width = this.Breadth;
                            rect.Height = this.Thickness;
                            rect.Vector = this.Vector;
                            rect.Normal = this.Normal;

                            // Mirror case: the rectangle shifts toward −Vector, spanning
                            // −Breadth/2 − FrameWidth to Breadth/2.
                            if (this.HaveFrame)
                            {
                                Point devVec = (this.Vector * this.FrameWidth) * 0.5;
                                rect.Center -= devVec;
                                double width = rect.Width;
                                rect.Width = this.FrameWidth + width;
                            }

                            if (arg.MeasureMoveRectangle(ref rect, pointVar, pointArg) == false)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if ((this.HaveFrame && rect.Width < this.FrameWidth + 1.0) || rect.Width < 1.0)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            this.BasePoint = rect.Center;
                            this.Breadth = rect.Width;
                            // The shift is undone toward +Vector and the extra frame width taken
                            // off.
                            if (this.HaveFrame)
                            {
                                Point vector = ((this.Vector * this.FrameWidth) * 0.5);
                                Point basePoint = this.BasePoint + vector;
                                this.BasePoint = basePoint;
                                this.Breadth = this.Breadth - this.FrameWidth;
                            }
                        }
                        else if ((baseLeftSide && moveRightSide) || (moveLeftSide && baseRightSide))
                        {
                            // 鏡面の左右端どうし
                            Rectangle rect = new Rectangle();
                            rect.Center = this.BasePoint;
                            rect.Width = this.Breadth;
                            rect.Height = this.Thickness;
                            rect.Vector = this.Vector;
                            rect.Normal = this.Normal;

                            // Leaf edge to leaf edge resizes Breadth directly, at least 1.
                            if (arg.MeasureMoveRectangle(ref rect, pointVar, pointArg) == false)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            if (rect.Width < 1.0)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }

                            this.BasePoint = rect.Center;
                            this.Breadth = rect.Width;
                        }
                    }
                    break;

                // Height uses the lower center and the framed width; heights below 1 are refused.
                case MeasureArg.AxisTypes.AXIS_Z: // 高さ方向
                    {
                        Rectangle rect = new Rectangle();
                        rect.Center = this.CenterPointOfLower;
                        rect.Width = this.BreadthIncludeFrame;
                        rect.Height = this.Thickness;
                        rect.Vector = this.Vector;
                        rect.Normal = this.Normal;

                        double height = 0;
                        if (arg.MeasureMoveDepth(rect, ref height, pointVar, pointArg, false) == true)
                        {
                            if (height < 1.0)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            // Only lower-to-upper label pairs change Depth; labels ending OfLower2
                            // do not match, and true is still returned.
                            if ((arg.BasePointLabel.EndsWith("OfLower")
                                && arg.MovePointLabel.EndsWith("OfUpper"))
                            || (arg.MovePointLabel.EndsWith("OfLower")
                                && arg.BasePointLabel.EndsWith("OfUpper")))
                            {
                                // Moving the lower point shifts the base by Normal times the old
                                // Depth minus the new, so the top stays: 2000 to 2200 lowers the
                                // base by 200.
                                if (arg.MovePointLabel.EndsWith("OfLower"))
                                {
                                    Point dlt = this.Normal * (this.Depth - height);
                                    this.BasePoint += dlt;
                                }
                                this.Depth = height;
                            }
                        }
                    }
                    break;

                default: //　認識できない対象
                    GC.KeepAlive(this);
                    return false;
            }
            return true;
        }

        /// <summary>
        /// このインスタンスを示す ModifyOnAxisArg と指定引数から計算して求める座標の対象軸成分の
        /// 変化に対応し、再形成させます。
        /// </summary>
        /// <param name="arg"></param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup runs for every handle, even when the value is refused.
            this.Backup();

            if (arg.Name == "PassCenterPoint")
            {
                // The split handle moves width from extension to main, keeping their sum: main 800
                // and extension 400 with −300 give 500 and 700.
                this.BreadthOfMain = this.BreadthOfMain + arg.Value;
                this.BreadthOfExtension = this.BreadthOfExtension - arg.Value;

                // A wider extension swaps the widths and toggles PartsReverse, so the example ends
                // main 700, extension 500, reversed.
                if (this.BreadthOfExtension > this.BreadthOfMain)
                {
                    this.PartsReverse = !this.PartsReverse;

                    double dim = this.BreadthOfMain;
                    this.BreadthOfMain = this.BreadthOfExtension;
                    this.BreadthOfExtension = dim;
                }
            }
            else if (arg.Name == "CenterPointOfUpper")
            {
                // The value is the new Depth, at least 1; the base stays.
                double val = arg.Value;
                if (val >= 1.0)
                    this.Depth = val;
                else
                    GC.KeepAlive(this);
            }
            else if (arg.Name == "CenterPointOfLower")
            {
                if (arg.Value >= 1.0)
                {
                    // The lower handle keeps the top fixed: Depth 2000 set to 2300 moves the base
                    // 300 against Normal.
                    double dim = Calc.RoundEntity(arg.Value - this.Depth);
                    this.Depth = arg.Value;
                    Point dlt = this.Normal * dim;
                    Point test = this.BasePoint - dlt;
                    this.BasePoint = test;
                }
                else
                    GC.KeepAlive(this);
            }
            else
            {
                if (arg.Value >= 1.0)
                {
                    // Width handles keep the opposite end fixed: Breadth 800 set to 1000 from the
                    // right moves the base 100 along Vector; other names resize symmetrically.
                    double wid = Calc.RoundEntity((arg.Value - this.Breadth) * 0.5);
                    if (arg.Name == "RightPointOfLower")
                    {
                        Point dlt = this.Vector * wid;
                        Point test = this.BasePoint + dlt;
                        this.BasePoint = test;
                    }
                    else if (arg.Name == "LeftPointOfLower")
                    {
                        Point dlt = this.Vector * wid;
                        Point test = this.BasePoint - dlt;
                        this.BasePoint = test;
                    }
                    this.Breadth = arg.Value;
                    // Linked openings re-snap to their wall after resizing.
                    if (this.GetParentWall() != null)
                        this.AttachToParentWall();
                }
                else
                    GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ルート情報の算出に使用される、要素の配置基点を取得します。
        /// </summary>
        /// <param name="connectCenter">可能なら配置ベースラインを繋げる場合 true 。
        /// ハンドリングしやすい配置基点を繋げる場合 false 。</param>
        public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter)
        {
            // connectCenter is not used; the base point is returned in both cases.
            return this.BasePoint;
        }
        #endregion

        #region InterferenceDuplication メンバ

        /// <summary>
        /// このインスタンスが引数とするエンティティと干渉しているというだけで、
        /// 存在が重複していると見なせるかどうかを返します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {
            // Two fixtures count as duplicates only if their placement and every size match;
            // external base point offsets are added first.
            Fixture test = entity as Fixture;
            if (test == null)
            {
                return false;
            }

            Point basePointO = this.BasePoint;
            Point basePointA = test.BasePoint;
            if (this.IsExternal)
            {
                Point dlt = this.ExternalBasePoint;
                basePointO += dlt;
            }
            if (entity.IsExternal == true)
            {
                Point dlt = entity.ExternalBasePoint;
                basePointA += dlt;
            }
            if (basePointO.IsNear(basePointA) == false)
            {
                return false;
            }
            Point versorO = this.Vector;
            Point versorA = test.Vector;
            if (versorO.IsNear(versorA) == false)
            {
                return false;
            }
            Point normalO = this.Normal;
            Point normalA = test.Normal;
            if (normalO.IsNear(normalA) == false)
            {
                return false;
            }
            if (this.FixtureCategory != test.FixtureCategory)
            {
                return false;
            }
            if (this.FixtureType != test.FixtureType)
            {
                return false;
            }
            if ((Calc.IsNearValue(this.BreadthOfMain, test.BreadthOfMain)) == false)
            {
                return false;
            }
            // The extension width is compared only for MainAndExt, and frame sizes only when both
            // have a frame.
            if ((this.FixtureType == FixtureTypeFlags.MainAndExt)
                 && (Calc.IsNearValue(this.BreadthOfExtension, test.BreadthOfExtension) == false))
            {
                return false;
            }
            if ((Calc.IsNearValue(this.Depth, test.Depth)) == false)
            {
                return false;
            }
            if ((Calc.IsNearValue(this.Thickness, test.Thickness)) == false)
            {
                return false;
            }
            if (this.HaveFrame != test.HaveFrame)
            {
                return false;
            }
            if (this.HaveFrame == true)
            {
                if ((Calc.IsNearValue(this.FrameWidth, test.FrameWidth)) == false)
                {
                    return false;
                }
                if ((Calc.IsNearValue(this.FrameLugSize, test.FrameLugSize)) == false)
                {
                    return false;
                }
            }
            if (this.PartsReverse != test.PartsReverse)
            {
                return false;
            }
            return true;
        }

        #endregion
        #endregion

        #region enums

        /// <summary>
        /// 開口の分類（窓・扉）を表します。
        /// </summary>
        public enum FixtureCategoryFlags : int
        {
            /// <summary>
            /// Only Window and Door have their own branches here; Common and the other categories
            /// fall into defaults.
            /// </summary>
            Window = 0,
            Door = 1,
            Common = 2,
            DecorationParts = 3,
            Device = 4,
            Frame = 5,
        }

        /// <summary>
        /// 開口の種類を表します。
        /// </summary>
        public enum FixtureTypeFlags : int
        {
            /// <summary>
            /// Only values 0 to 7 have their own drawing and IFC branches; the rest draw like
            /// FixtureTypeFlags.Fix and export as USERDEFINED. The values are compared with ==,
            /// never combined.
            /// </summary>
            Side = 0,
            MainAndExt = 1,
            SwingSide = 2,
            SwingBoth = 3,
            Fix = 4,
            OverlapTwo = 5,
            OverlapThree = 6,
            OverlapFour = 7,
            None = 8,
            Door = 9,
            DoorDouble = 10,
            DoorSingle = 11,
            DoorSwing = 12,
            Fixed = 13,
            Hung = 14,
            Louver = 15,
            OffsetRevise = 16,
            Ordinary = 17,
            Revolving = 18,
            Sliding = 19,
            SwingSliding = 20,
            SwingTransom = 21,
            Window = 22,
        }

        #endregion
    }
}
