/*
 * Implements a facility entity for a general-purpose part that draws either its full shape or a
 * symbol, and keeps the symbol's placement per viewport. A default symbol offset plus a table of
 * per-viewport overrides feeds GetSinglePartsAlignmentInfo. That method combines them with the
 * view-scale ratios and the symbol rotation angle to place the symbol, and GetPrimitives, the
 * trackers and the chain-number marks all use the result. Other paths build export rows, aggregate
 * records and IFC identifiers from the parts definition and the property values, and compare two
 * parts for equal shape. The maintenance-space linkage stores this part's pose relative to a
 * machine as parameter strings and rebuilds that pose when the machine changes. Most mutating
 * members call Backup before changing state; Copy carries every field, and Read and Write persist
 * all fields except the search data.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Primitives.PolygonMesh;
using StringCollection = System.Collections.Specialized.StringCollection;
using PointF = System.Drawing.PointF;
using Zone = ValleLia.Drawing.Zone;

#nullable disable

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 汎用部品の設備要素クラスです
    /// </summary>
    [Serializable] // バイナリシリアライズ属性
    public partial class UserPart : FacilityEntity, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustMachine, IDesignSymbolRotateAngle
    {
        /// <summary>
        /// メンテナンススペースのリンケージ名
        /// </summary>
        private const string MaintenanceSpaceLinkageName = "MaintenanceSpace";

        /// <summary>
        /// 記号表示座標値
        /// </summary>
        private Point singleOffset;
        /// <summary>
        /// 記号ビューポート別表示座標値
        /// </summary>
        private Dictionary<uint, Point> singleOffsets;
        /// <summary>
        /// 記号表示座標値の倍率は、図面縮尺による効果であることを表す true の場合は図面縮尺の変更で変更されます。false の場合は変更されません。
        /// </summary>
        private bool isDefaultSingleOffsetSimplePaperScale;
        /// <summary>
        /// 参照先の部品リビジョンID
        /// </summary>
        private string partsRevisionID;
        /// <summary>
        /// 記号サーチデータ
        /// </summary>
        private PrimitiveList singleSearchDatas;
        /// <summary>
        /// 記号の簡易表示を行う/行わないを指定する true で行う、false で行わない
        /// </summary>
        private bool singlePlaneDisp;
        /// <summary>
        /// 記号表示比率
        /// </summary>
        private SymbolRatioByViewScale symbolRatioByViewScale;
        /// <summary>
        /// 記号高さ表示比率
        /// </summary>
        private SymbolRatioByViewScale symbolRatioByViewScaleH;
        /// <summary>
        /// 設備記号の回転角度
        /// </summary>
        private double designSymbolRotateAngle;
        /// <summary>
        /// コンストラクター
        /// </summary>
        public UserPart()
            : base()
        {
            // The general ratio object is created here and its reference is never replaced in this
            // class. The setter, Copy and Read all write into this same instance. The height
            // ratio, by contrast, stays null until it is first assigned, copied from a source that
            // has one, or read successfully.
            this.symbolRatioByViewScale = new SymbolRatioByViewScale();
        }
        #region プロパティー

        /// <summary>
        /// 記号表示座標値
        /// </summary>
        public override Point DefaultSingleOffset
        {
            get { return this.singleOffset; }
            set
            {
                // Returning early on an equal value keeps Backup from recording a change that does
                // not happen. GC.KeepAlive only keeps this object reachable up to that point and
                // has no other effect on the result.
                if (this.singleOffset == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Backup runs before the field is overwritten, the same order every setter in this
                // class follows.
                this.Backup();
                this.singleOffset = value;
            }
        }
        /// <summary>
        /// 記号表示座標値
        /// </summary>
        /// <param name="viewportID">ビューポートID</param>
        public override Point get_SingleOffset(uint viewportID)
        {
            // The table is read into a local once. A null table means no viewport has ever
            // received an override in this instance's lifetime, so the default offset answers for
            // every viewport.
            Dictionary<uint, Point> singleOffsets = this.singleOffsets;
            if (singleOffsets == null)
            {
                return this.singleOffset;
            }
            // A viewport without its own entry falls back to the default. Example: default (5,0,0)
            // and an entry only for viewport 3 of (8,2,0) give (8,2,0) for viewport 3 and (5,0,0)
            // for any other ID.
            if (singleOffsets.ContainsKey(viewportID))
            {
                Point singleOffsetValue = singleOffsets[viewportID];
                GC.KeepAlive(this);
                return singleOffsetValue;
            }
            GC.KeepAlive(this);
            return this.singleOffset;
        }
        /// <summary>
        /// 記号表示座標値
        /// </summary>
        /// <param name="viewportID">ビューポートID</param>
        public override void set_SingleOffset(uint viewportID, Point value)
        {
            // The comparison is made against the effective offset, which is either the override or
            // the default. A set that changes nothing therefore returns before Backup runs and
            // before the table is created.
            Point current = get_SingleOffset(viewportID);
            if (current == value)
            {
                GC.KeepAlive(this);
                return;
            }
            this.Backup();
            if (this.singleOffsets == null)
            {
                this.singleOffsets = new Dictionary<uint, Point>();
            }
            // Setting a viewport to the same value as the default removes its entry instead of
            // storing a copy. The table therefore only ever holds offsets that differ from the
            // default, and IsSingleOffset and IsSingleOffsetExistByViewport report only those
            // viewports.
            if (value.IsEqual(this.singleOffset))
            {
                this.singleOffsets.Remove(viewportID);
            }
            else
            {
                // Indexer assignment either adds a new entry or replaces an existing one, so
                // setting the same viewport twice still leaves a single entry.
                this.singleOffsets[viewportID] = value;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 記号表示座標値がビューポート別設定かを指定する
        /// </summary>
        /// <param name="viewportID">ビューポートID</param>
        public new bool this[uint viewportID]
        {
            get
            {
                // Returns true when the viewport has no entry of its own, meaning it uses the
                // default offset. A null table returns false here, which get_IsDefaultSingleOffset
                // handles separately.
                Dictionary<uint, Point> so = this.singleOffsets;
                if (so == null)
                {
                    return false;
                }
                bool value = !so.ContainsKey(viewportID);
                GC.KeepAlive(this);
                return value;
            }
        }
        /// <summary>
        /// ビューポートIDに対する符号オフセット量が初期設定かを判定（上の指定と同じ）
        /// </summary>
        /// <param name="viewportID">ビューポートID</param>
        public override bool get_IsDefaultSingleOffset(uint viewportID)
        {
            // Before any override has ever been set every viewport uses the default, as after a
            // load, where the table always exists.
            return this.singleOffsets == null || this[viewportID];
        }
        /// <summary>
        /// 記号表示座標値の倍率は、図面縮尺による効果を取得または設定する
        /// <para>true の場合は図面縮尺の変更で変更されます。false の場合は変更されません。</para>
        /// </summary>
        public override bool IsDefaultSingleOffsetSimplePaperScale
        {
            get { return this.isDefaultSingleOffsetSimplePaperScale; }
            set
            {
                // Only a real change takes a backup and stores the flag.
                if (this.isDefaultSingleOffsetSimplePaperScale != value)
                {
                    this.Backup();
                    this.isDefaultSingleOffsetSimplePaperScale = value;
                }
            }
        }
        /// <summary>
        /// 記号表示用の倍率を取得。
        /// 記号表示座標値に適用する
        /// </summary>
        public override double SingleBaseScale
        {
            get
            {
                // Design symbols ignore the parts definition's scale and always report 1.
                if (this.IsDesignSymbol())
                {
                    return 1;
                }
                PartsItem partsItem = this.GetPartsItem();
                if (partsItem != null)
                {
                    double result = partsItem.SingleBaseScale;
                    // A missing definition, or a definition scale of zero or below, falls back to
                    // 1. Callers such as GetSinglePartsAlignmentInfo and the paper-mode branch of
                    // GetPrimitives therefore never divide by zero here. Example: a definition
                    // scale of 0 yields 1, and 2.5 yields 2.5.
                    if (result > 0)
                    {
                        return result;
                    }
                }
                GC.KeepAlive(this);
                return 1;
            }
        }
        /// <summary>
        /// 参照先の部品リビジョンIDを取得または設定する
        /// </summary>
        public override string PartsRevisionID
        {
            get
            {
                // The revision is resolved lazily on first read, from the parts sheet whose ID is
                // PartsSheetID.
                if (this.partsRevisionID == null)
                {
                    PartsSheets partsSheets = this.GetPartsSheets();
                    if (partsSheets != null)
                    {
                        PartsSheet partsSheet = partsSheets.GetPartsSheet(this.PartsSheetID);
                        if (partsSheet != null)
                        {
                            this.partsRevisionID = partsSheet.SheetRevisionID;
                        }
                    }
                    // When neither a sheet nor its revision can be found, the literal string
                    // "nullptr" is cached. The field is then non-null, so the sheet lookup is not
                    // repeated on later reads. GetPartsSheet, UseParts, GetIfcShapeID and
                    // IsNearShape all use this literal as the revision.
                    if (this.partsRevisionID == null)
                    {
                        this.partsRevisionID = "nullptr";
                    }
                }
                return this.partsRevisionID;
            }
            set
            {
                // The comparison reads through the getter, so the lazy lookup runs first.
                // Assigning the already resolved revision is then a no-op with no backup.
                if (this.PartsRevisionID == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.partsRevisionID = value;
            }
        }
        /// <summary>
        /// 記号の簡易表示を行う/行わないを指定する
        /// </summary>
        public bool SinglePlaneDisp
        {
            get { return this.singlePlaneDisp; }
            set
            {
                // Same pattern as the other setters: a backup is taken only on a real change.
                if (this.singlePlaneDisp != value)
                {
                    this.Backup();
                    this.singlePlaneDisp = value;
                }
            }
        }
        /// <summary>
        /// 設備記号の回転角度
        /// </summary>
        public virtual double DesignSymbolRotateAngle
        {
            get { return this.designSymbolRotateAngle; }
            set
            {
                // The current value is read through the virtual property, so an override of the
                // getter takes part in the comparison.
                if (this.DesignSymbolRotateAngle != value)
                {
                    this.Backup();
                    this.designSymbolRotateAngle = value;
                }
            }
        }
        /// <summary>
        /// 記号表示比率を取得または設定する
        /// </summary>
        public virtual SymbolRatioByViewScale SymbolRatioByViewScale
        {
            get { return this.symbolRatioByViewScale; }
            set
            {
                // The value is checked with Equals against the stored object. On a change, the
                // incoming values are copied into the existing instance; the stored reference is
                // not replaced by the caller's object.
                if (this.symbolRatioByViewScale.Equals(value))
                {
                    GC.KeepAlive(this);
                    return; // 同じなので何もしない
                }
                this.Backup();
                this.symbolRatioByViewScale.Copy(value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 記号表示比率W(幅)を取得または設定する
        /// </summary>
        public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW
        {
            get
            {
                // The width ratio is the general ratio object itself, so reading or writing the
                // width reads or writes the general ratio.
                return this.SymbolRatioByViewScale;
            }
            set
            {
                this.SymbolRatioByViewScale = value;
            }
        }
        /// <summary>
        /// 記号表示比率H(高さ)を取得または設定する
        /// </summary>
        public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH
        {
            get
            {
                // While no height ratio is set, each read returns a new default object. Changes
                // made to that returned object are not stored on this entity.
                return this.symbolRatioByViewScaleH ?? new SymbolRatioByViewScale();
            }
            set
            {
                // The first assignment always takes a backup and creates the height object, even
                // when the incoming value equals the defaults. Later assignments skip equal
                // values.
                if (this.symbolRatioByViewScaleH != null && this.symbolRatioByViewScaleH.Equals(value))
                {
                    GC.KeepAlive(this);
                    return; // 同じなので何もしない
                }
                this.Backup();
                if (this.symbolRatioByViewScaleH == null)
                {
                    this.symbolRatioByViewScaleH = new SymbolRatioByViewScale();
                }
                this.symbolRatioByViewScaleH.Copy(value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 記号用の部品定義があればその設定、なければ部品定義の
        /// PartsItem.IsPlaneViewInSingle プロパティーの設定を取得する
        /// </summary>
        public bool IsPlaneViewInSingle
        {
            get
            {
                // A symbol parts definition, when one exists, takes precedence over the regular
                // definition for this flag.
                PartsItem symbolPartsItem = this.GetSymbolPartsItem();
                PartsItem partsItem = symbolPartsItem != null ? symbolPartsItem : this.GetPartsItem();
                bool result = partsItem.IsPlaneViewInSingle;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// 集計グループキーが Fan の場合 true
        /// </summary>
        public virtual bool IsSmokeExhaustMachine
        {
            get
            {
                // The comparison is an exact string match, so only the group key "Fan" written in
                // exactly that way qualifies. The result gates the room lookup in
                // BelongRoomEntktyKey.
                bool value = this.AggregateGroupKey == "Fan";
                GC.KeepAlive(this);
                return value;
            }
        }
        /// <summary>
        /// 所属する室のエンティティキー
        /// </summary>
        public virtual EntityKey BelongRoomEntktyKey
        {
            get
            {
                // Parts that are not smoke exhaust machines return EntityKey.Empty, and so does a
                // machine for which no room is found.
                if (this.IsSmokeExhaustMachine == false)
                {
                    return EntityKey.Empty;
                }
                Zone zone = this.GetBelongRoom(true);
                if (zone == null)
                {
                    return EntityKey.Empty;
                }
                // The key pairs the room's external ID with its ID.
                var key = new EntityKey(zone.ExternalID, zone.ID);
                var result = key;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// スパイダープラス側の位置を取得
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                // For external parts the external base offset is added to the base point.
                // GetDordeNoData applies the same adjustment before it projects a point onto
                // paper.
                if (this.IsExternal == false)
                {
                    return this.BasePoint;
                }
                var extBase = this.ExternalBasePoint;
                return this.BasePoint + extBase;
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// スパイダープラスの出力データ
        /// </summary>
        /// <param name="type">ＳＰＩＤＥＲＰＬＵＳの出力種類</param>
        /// <param name="exportCurrentLayout">出力カレントレイアウトタブ</param>
        /// <param name="exportCurrentViewport">現在の(カレント)ビューポート</param>
        /// <returns>データ文字配列</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Each export type fills an array of its own length. A type, or a group key within a
            // type, that no branch handles falls through to return null, so callers can skip the
            // entity.
            string power = null;
            string[] harray = null;
            string[] parray = null;
            string[] earray = null;

            // Air rows are produced only for the four listed group keys. Any other key breaks out
            // of the switch and ends at the final null.
            if (type == IDordeNoExport.DordeNoExportType.Air)
            {
                switch (this.AggregateGroupKey)
                {
                    case "AHU":
                    case "PAC":
                    case "DiffuserCircle":
                    case "DiffuserSquare":
                        // Thirteen slots are allocated but only slots 0 to 10 are filled, so slots
                        // 11 and 12 stay null. Slots 3 and 8 are set to empty strings.
                        harray = new string[13];
                        harray[0] = this.GUID;
                        harray[1] = this.Appellation; // 名称
                        harray[2] = this.PartsCode; // 機器番号
                        harray[3] = ""; // 設置場所
                        harray[4] = this.BaseFloorName; // 設置階
                        harray[5] = this.GetParameter("DependZoneProperty____ROOM___"); // 設置部屋

                        // The paper Y value is measured down from the layout height. Example: a
                        // layout height of 297 and a paper Y of 100 give 197. Both the height and
                        // the final coordinates pass through Calc.Round with 2.
                        double hh = Calc.Round(exportCurrentLayout.Size.Height, 2);
                        Point hPos = this.BasePoint;
                        if (this.IsExternal)
                        {
                            Point hext = this.ExternalBasePoint;
                            hPos = this.BasePoint + hext;
                        }
                        // The model point, including any external offset, is projected onto paper
                        // through the viewport passed in.
                        Point hppt = exportCurrentViewport.PointToPaper(hPos);
                        double hpy = hh - hppt.Y;
                        hppt.Y = hpy;

                        double hx = Calc.Round(hppt.X, 2);
                        harray[6] = hx.ToString(); // 座標X

                        double hy = Calc.Round(hpy, 2);
                        harray[7] = hy.ToString(); // 座標Y
                        harray[8] = ""; // 桁数
                        harray[9] = this.LayerName; // レイヤー

                        // Slot 10 holds a fixed Japanese label chosen by the same group key that
                        // admitted the row.
                        switch (this.AggregateGroupKey)
                        {
                            case "AHU":
                                harray[10] = "空調機";
                                break;
                            case "PAC":
                                harray[10] = "パッケージエアコン";
                                break;
                            case "DiffuserCircle":
                                harray[10] = "制気口(丸)";
                                break;
                            case "DiffuserSquare":
                                harray[10] = "制気口(角)";
                                break;
                            default:
                                break;
                        }

                        GC.KeepAlive(this);
                        return harray;
                    default:
                        break;
                }
            }
            else if (type == IDordeNoExport.DordeNoExportType.Power)
            {
                // Power rows are produced only for the "Outlet" group key. All other keys return
                // null.
                switch (this.AggregateGroupKey)
                {
                    case "Outlet":
                        parray = new string[10];
                        parray[0] = this.GUID;
                        parray[1] = this.ElCircuitNumberName; // 回路番号
                        parray[2] = this.Appellation; // 名称
                        parray[3] = this.PartsCode; // 機器番号
                        // power starts as an empty string, so slot 4 keeps that value whenever
                        // GetParameter leaves the reference unchanged.
                        power = "";
                        this.GetParameter("ElVoltage", ref power);
                        parray[4] = power; // 電圧
                        parray[5] = this.BaseFloorName; // 設置階
                        parray[6] = this.GetParameter("DependZoneProperty____ROOM___"); // 設置部屋

                        double ph = Calc.Round(exportCurrentLayout.Size.Height, 2);
                        Point pPos = this.BasePoint;
                        if (this.IsExternal)
                        {
                            Point pext = this.ExternalBasePoint;
                            pPos = this.BasePoint + pext;
                        }
                        Point ppt = exportCurrentViewport.PointToPaper(pPos);
                        double py = ph - ppt.Y;
                        ppt.Y = py;

                        double px = Calc.Round(ppt.X, 2);
                        parray[7] = px.ToString(); // 座標X

                        py = Calc.Round(py, 2);
                        parray[8] = py.ToString(); // 座標Y
                        parray[9] = this.LayerName; // レイヤー

                        return parray;
                    default:
                        break;
                }
            }
            else if (type == IDordeNoExport.DordeNoExportType.Psdf)
            {
                // Psdf rows are produced for every group key. Slots 1 to 3, 5, 6 and 12 are never
                // assigned and stay null.
                harray = new string[13];
                harray[0] = this.GUID;
                harray[4] = this.Appellation; // 名称
                harray[7] = this.BaseFloorName; // 設置階
                harray[8] = this.GetParameter("DependZoneProperty____ROOM___"); // 設置部屋

                Point hPos = this.BasePoint;
                if (this.IsExternal)
                {
                    Point hext = this.ExternalBasePoint;
                    hPos = this.BasePoint + hext;
                }
                Point ppt = exportCurrentViewport.PointToPaper(hPos);
                double hy = Calc.Round(exportCurrentLayout.Size.Height, 2) - ppt.Y;
                ppt.Y = hy;

                double hx = Calc.Round(ppt.X, 2);
                harray[9] = hx.ToString(); // 座標X

                hy = Calc.Round(hy, 2);
                harray[10] = hy.ToString(); // 座標Y
                harray[11] = this.LayerName; // レイヤー

                return harray;
            }
            else if (type == IDordeNoExport.DordeNoExportType.Light)
            {
                // Light rows require an emergency lighting list; without one the method returns
                // null.
                if (this.GetFullEmergencyLightingItemList() != null)
                {
                    earray = new string[10];
                    earray[0] = this.GUID;
                    earray[1] = this.BaseFloorName; // 照明設置階
                    earray[2] = this.GetParameter("DependZoneProperty____ROOM___"); // 設置部屋

                    earray[3] = ""; // タイプ
                    // The list fetched with true decides the lamp label. An Illuminance of exactly
                    // 2 selects the first label and any other value selects the second. A missing
                    // list leaves the slot empty.
                    EmergencyLightingItemList item = this.GetFullEmergencyLightingItemList(true);
                    if (item == null)
                    {
                        earray[4] = "";
                    }
                    else
                    {
                        if (item.Illuminance == 2f)
                        {
                            earray[4] = "蛍光灯/LED";
                        }
                        else
                        {
                            earray[4] = "白熱電球";
                        }
                    }

                    Point point = this.BasePoint;
                    if (this.IsExternal)
                    {
                        Point ext = this.ExternalBasePoint;
                        point = this.BasePoint + ext;
                    }
                    // The installation height is the point's Z value converted through the floor
                    // height setting for the base floor, then rounded.
                    double z = this.FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
                    double zz = Calc.Round(z, 2);
                    earray[5] = zz.ToString(); // 設置高さ

                    double height = Calc.Round(exportCurrentLayout.Size.Height, 2);
                    Point pt = exportCurrentViewport.PointToPaper(point);
                    double y = height - pt.Y;
                    pt.Y = y;

                    double yy = Calc.Round(pt.X, 2);
                    earray[6] = yy.ToString(); // 座標X

                    double yp = Calc.Round(y, 2);
                    earray[7] = yp.ToString(); // 座標Y

                    uint viewport = exportCurrentViewport.ID;
                    // Slots 8 and 9 hold the point's X and Y position texts, taken from the grid
                    // line list of the export viewport.
                    earray[8] = this.Database.get_ArchiBaseLineList(viewport).GetXPositionText(point, 2);
                    uint id = exportCurrentViewport.ID;
                    earray[9] = this.Database.get_ArchiBaseLineList(id).GetYPositionText(point, 2);

                    GC.KeepAlive(this);
                    return earray;
                }
            }
            return null;
        }
        /// <summary>
        /// 実体の管線の経路を設定する
        /// </summary>
        /// <param name="chainedItems">管線の経路</param>
        public void SetChainedItems(ChainedItems chainedItems)
        {
            // The backup is taken first. The given route is then copied into a new ChainedItems,
            // and the argument object itself is not kept by this entity.
            this.Backup();
            this.items = new ChainedItems();
            this.items.Copy(chainedItems);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// IFC情報を持ち、保護データで、標準以外の配光データを持つ照明部品かを取得
        /// </summary>
        public bool IsLpLuminousIFCParts()
        {
            // All three conditions must hold: IFC information exists, the protect flag is set, and
            // light distribution data exists that is not standard data. Missing distribution data
            // returns false.
            if (this.GetIfcInformation() == null)
            {
                return false;
            }
            if (!this.Lp_ProtectData)
            {
                return false;
            }
            LightDistributionData data = this.GetLightDistributionData();
            if (data != null && !data.StandardData)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region オーバーライド

        /// <summary>
        /// 記号部品アライメント情報(記号表示用)を取得する
        /// </summary>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="dispScale">部品表示縮尺</param>
        /// <returns>パーツアライメント情報</returns>
        public override PartsAlignmentInfo GetSinglePartsAlignmentInfo(IDrawingSurface drawingSurface, double dispScale)
        {
            // The calculation starts from the surface scale. Print and intuitive surfaces replace
            // it with the reciprocal of dispScale, except when dispScale is -1, the value
            // GetPrimitives passes to keep the surface scale. Example: dispScale 50 gives
            // transformScale 0.02.
            double transformScale = drawingSurface.TransformScale;
            if (drawingSurface.Type == DrawingSurfaceType.Print || drawingSurface.Type == DrawingSurfaceType.Intuitive)
            {
                if (dispScale != -1)
                {
                    transformScale = 1 / dispScale;
                }
            }
            // The base size multiplies the per-viewport symbol scale by the entity-wide
            // SingleScale. Example: 2 and 1.5 give 3.
            double baseSize = this.get_SingleScale(drawingSurface.ViewportID) * this.SingleScale;
            PartsAlignmentInfo partsAlignmentInfo = new PartsAlignmentInfo();
            // Plane display takes its alignment from the surface. Otherwise the stored parts
            // alignment is the starting point.
            if (this.SinglePlaneDisp)
            {
                partsAlignmentInfo = this.GetSinglePlaneDispPartsAlignmentInfo(drawingSurface);
            }
            else
            {
                partsAlignmentInfo = this.PartsAlignmentInfo;
            }
            // Design symbols turn their direction vector about the alignment normal by
            // DesignSymbolRotateAngle.
            if (this.IsDesignSymbol())
            {
                Matrix m = Matrix.RotationV(partsAlignmentInfo.Normal, this.DesignSymbolRotateAngle);
                partsAlignmentInfo.Vector *= m;
            }
            // Outside paper mode the stored alignment scale is kept and all three axis ratios stay
            // at 1.
            double value = partsAlignmentInfo.Scale;
            double ratioW = 1;
            double ratioH = 1;
            double ratioD = 1;
            // In paper mode the view scale is the reciprocal of transformScale; for example, 0.01
            // gives 100. With per-axis sizing, the three axis ratios are looked up and the uniform
            // value is reset to 1. Without it, one ratio replaces the stored scale.
            if (this.SinglePaperMode)
            {
                double scale = 1 / transformScale;
                var viewScale = scale;
                // 幅、高さ比率を使用する場合
                if (this.EnablePropertySingleSizeAxis)
                {
                    ratioW = this.GetSymbolRatioByViewScaleX(viewScale);
                    ratioH = this.GetSymbolRatioByViewScaleY(viewScale);
                    ratioD = this.GetSymbolRatioByViewScaleZ(viewScale);
                    value = 1;
                }
                else
                {
                    value = this.GetSymbolRatioByViewScale(scale);
                }
            }
            // Example: a uniform value of 1 and a base size of 3 give Scale 3. Each axis scale is
            // the entity's axis scale times its ratio, for instance 1 × 1.2 = 1.2 on X.
            partsAlignmentInfo.Scale = value * baseSize;
            partsAlignmentInfo.ScaleX = this.SingleScaleX * ratioW;
            partsAlignmentInfo.ScaleY = this.SingleScaleY * ratioH;
            partsAlignmentInfo.ScaleZ = this.SingleScaleZ * ratioD;
            uint viewID = drawingSurface.BaseViewportID;
            // The offset for the surface's base viewport is converted to model units with
            // transformScale and added to the insertion point.
            Point offset = this.GetSingleOffsetToModel(viewID, transformScale);
            partsAlignmentInfo.Point += offset;
            if (this.SinglePaperMode)
            {
                // Paper mode finally multiplies the scale by SingleBaseScale / transformScale.
                // Example: a base scale of 1 with transformScale 0.01 multiplies it by 100.
                double ratio = this.SingleBaseScale / transformScale;
                partsAlignmentInfo.Scale *= ratio;
            }
            return partsAlignmentInfo;
        }

        /// <summary>
        /// 保温プロパティーを使用するか
        /// </summary>
        public override bool EnablePropertyInsulation
        {
            // This entity type reports this property switch as fixed false, as it does for the
            // purpose and subset switches below.
            get { return false; }
        }
        /// <summary>
        /// 用途プロパティーを使用するか
        /// </summary>
        public override bool EnablePropertyPurpose
        {
            get { return false; }
        }
        /// <summary>
        /// 部品仕様のサブセットプロパティーを使用するか
        /// </summary>
        public override bool EnablePropertyPartsSubSet
        {
            get { return false; }
        }
        /// <summary>
        /// 単品にて、管線の始点、終点のマーク点を表示できるようになるかを取得
        /// </summary>
        /// <returns>true の場合は表示可能</returns>
        public override bool CanSingleChainedItemPoint()
        {
            return true;
        }
        /// <summary>
        /// ビューポートの配管経路延長線上の管線の経路項目を作る
        /// </summary>
        /// <param name="point">基準座標</param>
        /// <param name="vector">延長線の方向</param>
        /// <returns>成功時は管線の番号</returns>
        public override short FindAndCreateChainedItem(Point point, Point vector)
        {
            // Delegates to UpdateExtendChainedItem and returns its chain number.
            return this.UpdateExtendChainedItem(point, vector);
        }

        /// <summary>
        /// 配管経路の延長線を作成できるかを取得
        /// </summary>
        public override bool CanExtendChainedItem()
        {
            return true;
        }
        /// <summary>
        /// 表示用座標(描画サーフェース)の配管経路の延長線を作成できるかを取得
        /// </summary>
        /// <param name="drawingSurface">描画サーフェース</param>
        public override bool CanExtendChainedItem(IDrawingSurface drawingSurface)
        {
            // With a surface, extension is allowed only when that viewport shows the part as a
            // symbol. Without a surface it is always allowed.
            if (drawingSurface != null)
            {
                bool single = this.IsSingle(drawingSurface.ViewportID);
                GC.KeepAlive(this);
                return single;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 記号表示を行うかどうか
        /// </summary>
        /// <param name="drawingSurface">描画サーフェース</param>
        public override bool HaveSinglePrimitives(IDrawingSurface drawingSurface)
        {
            // Surfaces that cannot show the symbol return false at once.
            if (!canSingleDepiction(drawingSurface))
            {
                return false;
            }
            PartsItem symbolPartsItem = this.GetSymbolPartsItem();
            if (symbolPartsItem != null)
            {
                PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
                Primitives.Primitives symbolPrimitives = symbolPartsItem.GetPrimitives(partsAlignmentInfo, this.ValueParameter, drawingSurface);
                if (symbolPrimitives != null)
                {
                    // Subscript primitives do not count toward the symbol. Example: 3 primitives
                    // with 3 subscripts leave nothing, so the method returns false; 4 primitives
                    // with 3 subscripts return true.
                    if (symbolPrimitives.Count - this.SymbolSubScriptCount > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            PartsItem partsItem = this.GetPartsItem();
            if (partsItem == null)
            {
                return false;
            }
            // Without a symbol definition, the regular definition must declare that a symbol
            // exists, and a surface must be given.
            if (!partsItem.IsSingleExist)
            {
                return false;
            }
            if (drawingSurface != null)
            {
                Point zVector = Point.ZVector;
                Matrix matrix = drawingSurface.TransformMatrix;
                // The surface qualifies only if the Z axis, transformed by its matrix, is still
                // parallel to Z. Side and oblique views return false.
                Point result = Point.ZVector * matrix;
                // 表示面に垂直方向な場合に true
                if (result.IsParallel(zVector))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 比率計算に使用する記号の基準サイズを取得
        /// </summary>
        public override double GetSymbolBaseSize()
        {
            // The base sizes used for ratio calculation come from the symbol parts definition, one
            // getter per axis.
            return this.GetSymbolSizeBaseBySymbolPartsItem();
        }
        /// <summary>
        /// 比率計算に使用する記号の基準サイズ(X)を取得
        /// </summary>
        public override double GetSymbolBaseSizeX()
        {
            return this.GetSymbolSizeBaseBySymbolPartsItemX();
        }
        /// <summary>
        /// 比率計算に使用する記号の基準サイズ(Y)を取得
        /// </summary>
        public override double GetSymbolBaseSizeY()
        {
            return this.GetSymbolSizeBaseBySymbolPartsItemY();
        }
        /// <summary>
        /// 比率計算に使用する記号の基準サイズ(Z)を取得
        /// </summary>
        public override double GetSymbolBaseSizeZ()
        {
            return this.GetSymbolSizeBaseBySymbolPartsItemZ();
        }
        /// <summary>
        /// 実体の設備記号の比率を、ビュー縮尺から算出する
        /// </summary>
        /// <param name="viewScale">実体に配置しているときのビューポートの縮尺値の値</param>
        /// <returns>ビューポート縮尺比率</returns>
        public override double GetSymbolRatioByViewScale(double viewScale)
        {
            // Delegates to the stored general ratio object for the given view scale. The width
            // variant follows this same path.
            double ret = this.symbolRatioByViewScale.GetSymbolRatio(viewScale);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 実体の設備記号の比率(幅)を、ビュー縮尺から算出する
        /// </summary>
        /// <param name="viewScale">実体に配置しているときのビューポートの縮尺値の値</param>
        /// <returns>ビューポート縮尺比率</returns>
        public override double GetSymbolRatioByViewScaleW(double viewScale)
        {
            return this.GetSymbolRatioByViewScale(viewScale);
        }
        /// <summary>
        /// 実体の設備記号の比率(高さ)を、ビュー縮尺から算出する
        /// </summary>
        /// <param name="viewScale">実体に配置しているときのビューポートの縮尺値の値</param>
        /// <returns>ビューポート縮尺比率</returns>
        public override double GetSymbolRatioByViewScaleH(double viewScale)
        {
            // When no height ratio is stored, the static default ratio is used, so an unset height
            // still yields a value.
            double ret;
            SymbolRatioByViewScale src = this.symbolRatioByViewScaleH;
            if (src != null)
            {
                ret = src.GetSymbolRatio(viewScale);
            }
            else
            {
                ret = SymbolRatioByViewScale.GetDefaultSymbolRatio(viewScale);
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 比率に適用するプロパティーがアプリケーション設定の中の設備記号比例量(“機器”)を使用する場合の分類名
        /// </summary>
        public override string GetSymbolScaleKey()
        {
            // A fixed category key selects which application-wide symbol proportion this part
            // uses.
            return "機器";
        }
        /// <summary>
        /// 記号表示座標値を初期化（元にもどす）
        /// </summary>
        /// <param name="viewID">指定したビューポートのビューポートID</param>
        public override void ResetSingleOffset(uint viewID)
        {
            // An entry is removed only if it exists, so resetting a viewport that has no override
            // records no backup.
            Dictionary<uint, Point> singleOffsets = this.singleOffsets;
            if (singleOffsets != null)
            {
                if (singleOffsets.ContainsKey(viewID))
                {
                    this.Backup();
                    singleOffsets.Remove(viewID);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 既定の記号表示座標値とビューポート別の記号表示座標値をすべて初期化（元にもどす）
        /// </summary>
        public override void ResetSingleOffset()
        {
            // The backup is taken unconditionally. The default then returns to Point.Empty through
            // its setter, which takes another backup only if the value changes. The table is
            // emptied but stays non-null.
            this.Backup();
            this.DefaultSingleOffset = Point.Empty;
            Dictionary<uint, Point> singleOffsets = this.singleOffsets;
            if (singleOffsets != null)
            {
                singleOffsets.Clear();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 記号表示座標値がビューポート別に設定されているかを調べる
        /// </summary>
        /// <param name="viewID">指定したビューポートのビューポートID</param>
        /// <returns>別座標値が設定されていたら true を戻す</returns>
        public override bool IsSingleOffset(uint viewID)
        {
            // True only for an explicit entry. Because set_SingleOffset deletes entries equal to
            // the default, a viewport set back to the default reports false.
            Dictionary<uint, Point> singleOffsets = this.singleOffsets;
            if (singleOffsets != null)
            {
                if (singleOffsets.ContainsKey(viewID))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 記号表示座標値がビューポート別に設定されているかを調べ、1つでも設定されていたら true を戻す
        /// </summary>
        public override bool IsSingleOffsetExistByViewport()
        {
            // True as soon as the table holds at least one entry.
            Dictionary<uint, Point> singleOffsets = this.singleOffsets;
            if (singleOffsets != null)
            {
                if (singleOffsets.Count != 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 設備要素を倍率する場合に記号表示用座標値に倍率を適用したい場合などに使用する
        /// </summary>
        /// <param name="scale">倍率</param>
        public override void ScalingSingleOffset(double scale)
        {
            // A single backup covers the whole operation, after which every override and then the
            // default are multiplied.
            this.Backup();
            {
                Dictionary<uint, Point> singleOffsets = this.singleOffsets;
                if (singleOffsets != null)
                {
                    // The keys are copied into an array first, so values can be reassigned inside
                    // the loop. Example: (10,-4,0) scaled by 0.5 becomes (5,-2,0).
                    var keys = singleOffsets.Keys.ToArray();
                    for (int i = 0; i < keys.Length; ++i)
                    {
                        uint value = keys[i];
                        this.singleOffsets[value] = this.singleOffsets[value] * scale;
                    }
                }
            }
            // The default goes through its setter, which skips a further backup when the product
            // equals the old value, as it does for a scale of 1.
            this.DefaultSingleOffset = this.DefaultSingleOffset * scale;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// IFC部品を識別するＩＤを取得
        /// </summary>
        public override string GetIfcShapeID()
        {
            // The result is an empty string when no parts definition is found.
            string ifcPartsID = "";
            PartsItem partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                // The ID joins the full parts ID, the revision, the mirror flag and the scale with
                // "|", such as "ID|rev|[ReverseX]False|[Scale]1". Parts that match in all four
                // values produce the same ID.
                string divChar = "|";
                ifcPartsID = this.PartsID.FullID + divChar + this.PartsRevisionID;
                PartsAlignmentInfo single = this.PartsAlignmentInfo;
                // ミラー
                ifcPartsID += "|" + "[ReverseX]" + single.ReverseX;
                // 倍率
                single = this.PartsAlignmentInfo;
                ifcPartsID += "|" + "[Scale]" + single.Scale;
            }
            GC.KeepAlive(this);
            return ifcPartsID;
        }
        /// <summary>
        /// 設備記号一覧で使用可能な部品かを取得
        /// </summary>
        /// <returns>使用可能な場合は true</returns>
        public override bool IsAvailableOnDesignSymbolList()
        {
            // The base rule is checked first. Otherwise any electric group key makes the part
            // available.
            if (base.IsAvailableOnDesignSymbolList()) return true;
            bool result = ValleLia.Tools.AggregateInfos.IsElectricGroupKey(this.AggregateGroupKey);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// キー単位の形状を常に塗り潰しで表示するか
        /// </summary>
        /// <param name="key">部品形状定義内の要素の分類</param>
        /// <returns>true の場合塗り潰しで表示</returns>
        public override bool IsAlwaysPaintPrimitiveSolid(string key)
        {
            bool result = true;
            // Emergency lighting area keys match by prefix, so any suffix counts, while the
            // speaker range key must match exactly. Those keys are not forced solid; every other
            // key is.
            if (key.StartsWith("EmergencyLightingEllipseAarea") || key == "SpeakerRangeCircle")
            {
                result = false;
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 部品表（パーツシート）を取得
        /// </summary>
        /// <returns>部品表（パーツシート）</returns>
        public override PartsSheet GetPartsSheet()
        {
            // The sheet is looked up by both sheet ID and revision, so another revision of the
            // same sheet is a different result.
            PartsSheets sheets = this.GetPartsSheets();
            if (sheets == null) return null;
            PartsSheet result = sheets.GetPartsSheet(this.PartsSheetID, this.PartsRevisionID);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 外形アライメント情報を初期化
        /// </summary>
        public override void ClearPartsAlignmentInfo()
        {
            // Only scale and mirror are reset; point, normal and vector stay as they were. The
            // modified info is then assigned back through the property.
            PartsAlignmentInfo dat = this.PartsAlignmentInfo;
            dat.Scale = 1;
            dat.ReverseX = false;
            this.PartsAlignmentInfo = dat;
        }
        /// <summary>
        /// 記号サーチデータを作成する
        /// </summary>
        public override void CreateSearchDatas()
        {
            // Base search data is built first. The symbol search data then comes from the
            // definition with the current value parameters, or becomes null when no definition
            // exists, so data from an earlier definition is not kept.
            base.CreateSearchDatas();
            PartsItem item = this.GetPartsItem();
            if (item != null)
            {
                this.singleSearchDatas = item.GetSingleSearchDatas(this.ValueParameter);
            }
            else
            {
                this.singleSearchDatas = null;
            }
        }
        /// <summary>
        /// 設備要素の構造分類用文字列
        /// <para>通常要素の場合は構造分類と同じものです。設備要素の管理の集計分類等に使用されます。</para>
        /// </summary>
        public override string EntityType
        {
            get
            {
                string entityType = this.AggregateGroupKey;
                // An empty group key is reported as "Etc".
                if (entityType == "")
                {
                    entityType = "Etc";
                }
                // The last valvavan-separated segment of the type name is replaced by the group key.
                // "A.B.UserPart" with the key "Fan" becomes "A.B.Fan". A name without a valvavan is
                // replaced entirely.
                int no = this.EntityTypeName.LastIndexOf('.') + 1;
                var newET = this.EntityTypeName.Substring(0, no) + entityType;
                GC.KeepAlive(this);
                return newET;
            }
        }

        /// <summary>
        /// Libraryフォルダー配下に保存される要素かの判定
        /// </summary>
        public override bool IsLibraryCache
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// ツールチップ表示メッセージ
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                return base.ToolTipMessage;
            }
        }
        /// <summary>
        /// 利用部品集計対象利否
        /// </summary>
        public override bool NonAggregate
        {
            get
            {
                // Once the system property "SetNonAggregate" exists, the base flag is used. Before
                // that, the flag is derived as the inverse of the "IsAggregate" property, so an
                // IsAggregate value that converts to true gives false.
                if (base.ContainsPropertySystem("SetNonAggregate"))
                {
                    return base.NonAggregate;
                }
                bool value = !ValleLia.Math.StringConvert.ToBoolean(this.GetPropertyValue("IsAggregate"));
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The first assignment always writes, even when the value is unchanged, so that
                // the marker gets created. The write stores the base flag, the inverse value in
                // "IsAggregate", and the marker "TRUE".
                if (base.NonAggregate != value || !base.ContainsPropertySystem("SetNonAggregate"))
                {
                    this.Backup();
                    base.NonAggregate = value;
                    this.SetPropertySystemValue("IsAggregate", (!value).ToString());
                    this.SetPropertySystemValue("SetNonAggregate", "TRUE");
                }
            }
        }
        /// <summary>
        /// 【部品の集計】の集計対象プロパティーを使用するか
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                return true; // 利用部品の対象利否が個別に指定できる
            }
        }
        /// <summary>
        /// 3Dのみの部品
        /// </summary>
        public override bool Is3DPartsOnly
        {
            get
            {
                // True only when the whole flag value equals this single constant. Any additional
                // bit makes it false.
                return (int)this.ViewMaskFlag == 0x10000;
            }
        }
        /// <summary>
        /// IFCエンティティ分類情報
        /// </summary>
        /// <param name="representationType">外形表現タイプ (SweptSolid,CSG など)</param>
        /// <param name="schemaVersion">IFCスキーマバージョン</param>
        public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // This overload passes false, which lets a manual IFC setting take precedence.
            return this.GetIfcEntityClass(false, representationType, schemaVersion);
        }
        /// <summary>
        /// IFCエンティティ分類情報
        /// </summary>
        /// <param name="useEntityInfosValue"></param>
        /// <param name="representationType">外形表現タイプ (SweptSolid,CSG など)</param>
        /// <param name="schemaVersion">IFCスキーマバージョン</param>
        public override IfcEntityClass GetIfcEntityClass(bool useEntityInfosValue, string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            IfcInformation iinfo = this.GetIfcInformation();
            // The manual setting applies only when IFC information exists, auto-select is off, and
            // the caller did not request the entity infos values. Otherwise the base class
            // decides.
            if (!useEntityInfosValue && iinfo != null && !iinfo.IsAutoSelect)
            {
                // 手動設定有効時は設定値を優先
                IfcEntityClass src = iinfo.GetIfcEntityClass(schemaVersion);
                if (src != null)
                {
                    string base_key_IfcCovering_CEILING = "IfcCovering.CEILING.";
                    // When the manual entity class ID is exactly the ceiling covering key, the
                    // CEILING predefined type is added. The type class ID is tested separately
                    // against its own key text.
                    if (iinfo.get_EntityClassID(schemaVersion) == base_key_IfcCovering_CEILING)
                    {
                        src.AddEntityClassKey("PredefinedType", "CEILING", true);
                    }
                    string base_key_ifcCoveringType_CEILING = "ifcCoveringType.CEILING.";
                    if (iinfo.get_TypeClassID(schemaVersion) == base_key_ifcCoveringType_CEILING)
                    {
                        src.AddTypeClassKey("PredefinedType", "CEILING", true);
                    }
                    GC.KeepAlive(this);
                    return src;
                }
            }
            // Reached when the manual path does not apply or yields no class.
            return base.GetIfcEntityClass(representationType, schemaVersion);
        }

        /// <summary>
        /// 集計時の集計分類キー
        /// </summary>
        public override string AggregateBunruiKey
        {
            get
            {
                // Both aggregate keys are read straight from property values. EntityType, the
                // exports and aggregation all use them.
                return this.GetPropertyValue("AggregateBunruiKey");
            }
        }
        /// <summary>
        /// 集計時のグループキー
        /// </summary>
        public override string AggregateGroupKey
        {
            get
            {
                return this.GetPropertyValue("AggregateGroupKey");
            }
        }
        /// <summary>
        /// 集計データを取得
        /// </summary>
        /// <param name="arg">集計情報</param>
        /// <param name="aggregateFile">利用部品集計ファイル</param>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // With an aggregate file, only group keys that the file lists are aggregated and any
            // other key returns null. Without a file every part produces a record.
            if (aggregateFile != null)
            {
                if (!aggregateFile.ContainsGroupKey(this.AggregateGroupKey))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            // Each part yields exactly one machine record with a count of 1.
            AggregateData[] datas = new AggregateData[1];
            var data = new AggregateDataMachine();
            datas[0] = data;
            data.GroupKey = this.AggregateGroupKey;
            data.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey, this.AggregateGroupKey);
            // The layer name stays empty when the layer cannot be found.
            var layer = this.FindLayer(this.LayerID);
            var src = "";
            if (layer != null)
            {
                src = layer.Name;
            }
            data.Layer = src;
            data.Floor = this.BaseFloorAggregate;
            data.Group1 = this.AggregateGroup1;
            data.Group2 = this.AggregateGroup2;
            data.Group3 = this.AggregateGroup3;
            data.MachineName = this.AggregateMachineName;
            data.ModelNumber = this.AggregateModelNumber;
            data.PartsCode = this.PartsCode;
            if (aggregateFile != null)
            {
                // The bracketed placeholders for a blank parts code, circuit number or blink
                // partition are used only when aggregating into a file. Without a file, blanks
                // stay as they are and the blink partition is not set.
                if (string.IsNullOrWhiteSpace(this.PartsCode))
                {
                    data.PartsCode = "[機器番号未設定]";
                }
            }
            data.CircuitNumber = this.ElCircuitNumberName;
            if (aggregateFile != null)
            {
                if (string.IsNullOrWhiteSpace(this.ElCircuitNumberName))
                {
                    data.CircuitNumber = "[回路番号未設定]";
                }
            }
            string blinkPartition = "";
            // The blink partition is read only for entities that have one, using an empty default.
            if (this.IsBlinkPartitionEntity())
            {
                blinkPartition = this.GetPropertyValue("ElAppliances.BlinkPartition", "");
            }
            if (aggregateFile != null)
            {
                if (!string.IsNullOrWhiteSpace(blinkPartition))
                {
                    data.BlinkPartition = blinkPartition;
                }
                else
                {
                    data.BlinkPartition = "[点滅区分未設定]";
                }
            }
            this.SetAggregateCustomPropertyZoneData(arg, data);
            // Parts information is added only for machine aggregation.
            if (this.IsMachineAggregate()) base.SetAggregatePartsInformationData(arg, data);
            data.Value = 1;
            this.AddSymbolSubScriptAggregateNotes(datas);

            string type = null;
            // The note is set to the model number parameter only when that parameter exists and
            // the stem code check passes. The check runs only after the parameter is found.
            if (this.GetParameter("型番(DRADAVAN)", ref type) && this.IsDradaVanSplitCotrollerStemCode())
            {
                data.Note = type;
            }

            GC.KeepAlive(this);
            return datas;
        }
        /// <summary>
        /// 複製を作成します
        /// </summary>
        /// <returns>複製されたエンティティー</returns>
        public override DbEntity Clone()
        {
            // Clone is a new instance plus Copy, so Copy is the one place where field duplication
            // happens.
            var result = new UserPart();
            result.Copy(this);
            return result;
        }
        /// <summary>
        /// 複製元から複製先にコピーする
        /// </summary>
        /// <param name="sourceEntity">複製元のエンティティー</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied first. If the source is not a UserPart, only the base state is
            // copied.
            base.Copy(sourceEntity);
            UserPart copy = sourceEntity as UserPart;
            if (copy != null)
            {
                this.singleOffset = copy.singleOffset;

                // コピー
                if (this.singleOffsets == null)
                {
                    // After a copy the table is always non-null. It is cleared and then refilled,
                    // so overrides held before the copy do not survive.
                    this.singleOffsets = new Dictionary<uint, Point> { };
                }
                this.singleOffsets.Clear();
                Dictionary<uint, Point> so = copy.singleOffsets;
                if (so != null)
                {
                    foreach (var key in so.Keys)
                    {
                        this.singleOffsets[key] = copy.singleOffsets[key];
                    }
                }

                this.isDefaultSingleOffsetSimplePaperScale = copy.isDefaultSingleOffsetSimplePaperScale;
                this.partsRevisionID = copy.partsRevisionID;
                this.singlePlaneDisp = copy.singlePlaneDisp;
                // The general ratio is copied into the existing instance. The height ratio is
                // cloned, or set to null, so the two entities never share it.
                this.symbolRatioByViewScale.Copy(copy.symbolRatioByViewScale);

                SymbolRatioByViewScale ssrc = copy.symbolRatioByViewScaleH;
                if (ssrc != null)
                {
                    this.symbolRatioByViewScaleH = ssrc.Clone();
                }
                else
                {
                    this.symbolRatioByViewScaleH = null;
                }

                // The search data is reset and then cloned primitive by primitive, so the copy
                // owns its own list.
                this.singleSearchDatas = null;
                if (copy.singleSearchDatas != null)
                {
                    this.singleSearchDatas = new PrimitiveList();
                    foreach (var prim in copy.singleSearchDatas)
                    {
                        this.singleSearchDatas.Add(prim.Clone());
                    }
                }

                this.designSymbolRotateAngle = copy.designSymbolRotateAngle;
            }
        }
        /// <summary>
        /// バイナリファイルから逆シリアライズする
        /// </summary>
        /// <param name="reader">辞書リーダー</param>
        public override void Read(DictionaryReader reader)
        {
            // Base data is read first, then this class's keys, the same keys that Write produces.
            base.Read(reader);

            reader.ReadPoint("SingleOffset", ref this.singleOffset);
            // A new table is always created, so after a load the table is non-null even when the
            // count is 0.
            this.singleOffsets = new Dictionary<uint, Point> { };
            int singleOffsetsCount = 0;
            reader.ReadInt32("SingleOffsetsCount", ref singleOffsetsCount);
            for (var i = 0; i < singleOffsetsCount; ++i)
            {
                // 読み込み変数初期化
                uint viewportID = 0;
                // Each entry starts from zero values and is read from the keys "SingleOffsetID.i"
                // and "SingleOffset.i". Example: a count of 2 reads the suffixes 0 and 1.
                var singleOffset = new Point(0.0, 0.0, 0.0);
                // 読み込み
                reader.ReadID(string.Concat("SingleOffsetID.", i), ref viewportID);
                reader.ReadPoint(string.Concat("SingleOffset.", i), ref singleOffset);
                // 代入
                this.singleOffsets[viewportID] = singleOffset;
            }
            reader.ReadBoolean("IsDefaultSingleOffsetSimplePaperScale", ref this.isDefaultSingleOffsetSimplePaperScale);
            reader.ReadString("PartsRevisionID", ref this.partsRevisionID);
            reader.ReadBoolean("SinglePlaneDisp", ref this.singlePlaneDisp);
            this.symbolRatioByViewScale.Read(reader, "SymbolRatioByViewScale.");
            var ssrc = new SymbolRatioByViewScale();
            // The height ratio is adopted only when its read reports success. Otherwise the field
            // keeps its current value.
            if (ssrc.Read(reader, "SymbolRatioByViewScaleH."))
            {
                this.symbolRatioByViewScaleH = ssrc;
            }

            reader.ReadDouble("DesignSymbolRotateAngle", ref this.designSymbolRotateAngle);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// バイナリファイルにシリアライズする
        /// </summary>
        /// <param name="writer">辞書ライター</param>
        public override void Write(DictionaryWriter writer)
        {
            // Base data is written first, then this class's keys in the order that Read uses.
            base.Write(writer);

            writer.WritePoint("SingleOffset", this.singleOffset);
            {
                Dictionary<uint, Point> so = this.singleOffsets;
                if (so != null)
                {
                    // i counts the entries actually written, so the stored count always matches
                    // the indexed keys.
                    int i = 0;
                    foreach (var key in so.Keys)
                    {
                        writer.WriteID("SingleOffsetID." + i, key);
                        var value = this.singleOffsets[key];
                        writer.WritePoint("SingleOffset." + i, value);
                        i++;
                    }
                    writer.WriteInt32("SingleOffsetsCount", i);
                }
                else
                {
                    writer.WriteInt32("SingleOffsetsCount", 0);
                }
            }
            writer.WriteBoolean("IsDefaultSingleOffsetSimplePaperScale", this.isDefaultSingleOffsetSimplePaperScale);
            writer.WriteString("PartsRevisionID", this.partsRevisionID);
            writer.WriteBoolean("SinglePlaneDisp", this.singlePlaneDisp);
            this.symbolRatioByViewScale.Write(writer, "SymbolRatioByViewScale.");
            // The height ratio is written only with per-axis sizing enabled and only when it is
            // set. Otherwise Read finds no height keys and leaves the field unchanged.
            if (this.EnablePropertySingleSizeAxis)
            {
                SymbolRatioByViewScale ssrc = this.symbolRatioByViewScaleH;
                if (ssrc != null)
                {
                    ssrc.Write(writer, "SymbolRatioByViewScaleH.");
                }
            }
            writer.WriteDouble("DesignSymbolRotateAngle", this.designSymbolRotateAngle);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列型の属性を取得する
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値</param>
        public override bool GetParameter(string name, ref string value)
        {
            // Base parameters win. This class answers only names that the base does not handle.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            if (name == "Machine") // 名称
            {
                value = this.GetPropertyValue("名称");
            }
            else if (name == "Group1") // 大分類
            {
                value = this.GetPropertyValue("大分類");
            }
            else if (name == "Group2") // 中分類
            {
                value = this.GetPropertyValue("中分類");
            }
            else if (name == "Group3") // 小分類
            {
                value = this.GetPropertyValue("小分類");
            }
            else if (name == "BasePoint")
            {
                Point point = this.BasePoint;
                value = point.ToString();
            }
            else if (name == "FormatedSize") // 整形された寸法
            {
                value = this.Appellation;
            }
            else if (name == "PartsReverse")
            {
                PartsAlignmentInfo single = this.PartsAlignmentInfo;
                bool x = single.ReverseX;
                value = x.ToString();
            }
            else if (name == "PartsScale")
            {
                PartsAlignmentInfo single = this.PartsAlignmentInfo;
                double x = single.Scale;
                value = x.ToString();
            }
            else if (name == "SinglePlaneDisp")
            {
                bool x = this.SinglePlaneDisp;
                value = x.ToString();
            }
            else if (name == "DesignSymbolRotateAngle")
            {
                double x = this.DesignSymbolRotateAngle;
                value = x.ToString();
            }
            else if (name == "PartsRevisionID")
            {
                value = this.PartsRevisionID;
            }
            else
            {
                // For unknown names the value is left untouched and the method returns false.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 値を格納する属性を設定する
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">格納する属性値</param>
        public override bool SetParameter(string name, string value)
        {
            // The base handles the name first. A change to "AggregateGroupKeyName" then supplies
            // "Machine" as the classification key when none is set, refreshes the stem code, and
            // removes the maintenance space linkage.
            if (base.SetParameter(name, value))
            {
                if (name == "AggregateGroupKeyName")
                {
                    string bunruiKey = this.GetPropertyValue("AggregateBunruiKey");
                    if (string.IsNullOrEmpty(bunruiKey))
                    {
                        this.SetPropertyValue("AggregateBunruiKey", "Machine", "", PartsDataTypes.String);
                    }
                    // 部品定義のステムコード更新
                    this.UpdatePartsStemCode();
                    // メンテナンススペースの削除
                    this.DeleteLinkForMaintenanceSpace();
                }
                return true;
            }
            if (name == "PartsReverse")
            {
                PartsAlignmentInfo single = this.PartsAlignmentInfo;
                // The mirror and scale parameters edit a copy of the alignment and assign it back
                // through the property.
                single.ReverseX = Math.StringConvert.ToBoolean(value);
                this.PartsAlignmentInfo = single;
                return true;
            }
            else if (name == "PartsScale")
            {
                PartsAlignmentInfo single = this.PartsAlignmentInfo;
                single.Scale = Math.StringConvert.ToDouble(value);
                this.PartsAlignmentInfo = single;
                return true;
            }
            else if (name == "SinglePlaneDisp")
            {
                // These two parameters go through their property setters, which take a backup only
                // on a real change.
                this.SinglePlaneDisp = Math.StringConvert.ToBoolean(value);
                return true;
            }
            else if (name == "DesignSymbolRotateAngle")
            {
                this.DesignSymbolRotateAngle = Math.StringConvert.ToDouble(value);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// プロパティ ID を取得します
        /// </summary>
        /// <param name="arg">プロパティID取得のオプション情報</param>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The base list is adjusted in place: the purpose mark is removed, and the geometry,
            // size text and plane-display entries are added.
            var result = base.GetPropertyIDs(arg);
            // 用途マークの表示を削除
            result.Remove("Purpose.PurposeMark");
            result.Add("Geometry.PartsReverse");
            result.Add("Geometry.PartsScale");
            result.Add("FormatedString.FormatedSize"); // 寸法表記
            result.Add("SingleMark.SinglePlaneDisp");
            if (this.IsDesignSymbol())
            {
                result.Add("SingleMark.DesignSymbolRotateAngle");
            }
            // The plain symbol scale row is always removed. When symbol scale is enabled, it is
            // replaced by a W/H pair or by a single ratio, depending on per-axis sizing.
            result.Remove("SingleMark.SingleScale");
            if (this.EnablePropertySingleScale)
            {
                if (this.EnablePropertySingleSizeAxis)
                {
                    result.Add("SingleMark.SymbolRatioW");
                    result.Add("SingleMark.SymbolRatioH");
                }
                else
                {
                    result.Add("SingleMark.SymbolRatio");
                }
            }
            // IFCエンティティ分類
            if (this.GetIfcInformation() == null)
            {
                result.Add("IfcInformation.Ifc2x3EntityClassDisp");
                result.Add("IfcInformation.Ifc2x3EntityTypeDisp");
                result.Add("IfcInformation.Ifc2x3EntityClassTypeManual");
                result.Add("IfcInformation.Ifc4.0EntityClassDisp");
                result.Add("IfcInformation.Ifc4.0EntityTypeDisp");
                result.Add("IfcInformation.Ifc4.0EntityClassTypeManual");
            }
            result.Add("IfcInformation.Ifc2x3EntityClassTypeAuto");
            result.Add("IfcInformation.Ifc4.0EntityClassTypeAuto");
            result.Add("Identification.PartsRevisionID");
            GC.KeepAlive(this);
            // The final list is merged with the external parts property IDs.
            return this.UnionExternalPartsPropertyIDs(result);
        }
        /// <summary>
        /// ReplacedEntityIDイベント
        /// </summary>
        /// <param name="info">置き換えられたIDエンティティーの情報</param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);
            // Only entities with at least one override do any work here.
            if (this.singleOffsets != null && this.singleOffsets.Count > 0)
            {
                bool found = false;

                var src = this.singleOffsets;
                // The table is rebuilt. Entries whose viewport ID appears in the mapping are
                // re-keyed to the new ID, and all others are dropped. Example: {5:A, 9:B} with the
                // mapping 5→12 becomes {12:A}.
                this.singleOffsets = new Dictionary<uint, Point> { };
                Point offset = new Point();

                foreach (uint id in src.Keys)
                {
                    // 検索して置き換え
                    if (id == info.CopyViewportID)
                    {
                        offset = src[id];
                        found = true;
                    }
                    if (info.Dictionary.ContainsKey(id))
                    {
                        var point = src[id];
                        this.singleOffsets[info.Dictionary[id]] = point;
                    }
                }
                // When a copy viewport is given and it had an offset, every nonzero same-name
                // viewport receives that offset. If it had none, same-name viewports that had
                // entries in the old table lose them in the new one.
                if (info.CopyViewportID != 0)
                {
                    if (found)
                    {
                        foreach (uint id in info.ViewportSameNameIDs)
                        {
                            if (id != 0)
                            {
                                this.singleOffsets[id] = offset;
                            }
                        }
                    }
                    else
                    {
                        foreach (uint id in info.ViewportSameNameIDs)
                        {
                            if (id != 0)
                            {
                                if (src.ContainsKey(id))
                                {
                                    this.singleOffsets.Remove(id);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューポートの複製時に、ビューポート別の情報を複製先にコピーする
        /// </summary>
        /// <param name="sourceViewportID">複製元ビューポートID</param>
        /// <param name="copyViewportID">複製先のビューポートID</param>
        public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            // After the base copy, a backup is taken in the IfVisible mode.
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            this.Backup(BackupHiddenLinesMode.IfVisible);
            if (this.singleOffsets != null)
            {
                // The target's entry is removed first, so the following Add cannot collide with an
                // existing key. A source without an override leaves the target using the default.
                if (this.singleOffsets.ContainsKey(copyViewportID))
                {
                    this.singleOffsets.Remove(copyViewportID);
                }
                if (this.singleOffsets.ContainsKey(sourceViewportID))
                {
                    Point point = this.singleOffsets[sourceViewportID];
                    // 新しく定義
                    this.singleOffsets.Add(copyViewportID, point);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// リンケージ元が変更されたときに呼び出される処理
        /// </summary>
        /// <param name="linkageName">リンケージ名、リンケージ処理で使用する</param>
        /// <param name="senderEntity">リンケージアイテムを登録した実体要素</param>
        /// <param name="parameter1">リンケージアイテムパラメータ、リンケージ処理で使用する</param>
        /// <param name="parameter2">リンケージアイテムパラメータ、リンケージ処理で使用する</param>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // Only the maintenance space linkage is handled. Any other name returns false.
            if (linkageName == UserPart.MaintenanceSpaceLinkageName)
            {
                Point ploc;
                Point pnorm;
                Point pvect;
                string value = null;
                Point pos;

                // The sender must be an Entity. Otherwise nothing changes and the method returns
                // false.
                Entity machine = senderEntity as Entity;
                if (machine == null)
                {
                    return false;
                }
                this.Backup();
                // parameter1 has the form "position|mirrorDifference", as built by
                // AddLinkForMaintenanceSpace.
                string[] param1div = parameter1.Split('|');
                pos = Point.Parse(param1div[0]);
                value = string.Empty;
                // 機器本体の向きを取得
                if (machine.GetParameter("Vector", ref value))
                {
                    pvect = Point.Parse(value);
                }
                else
                {
                    pvect = Point.XVector;
                }
                // bvect keeps the machine direction before any mirroring. The plane transform
                // below uses it.
                Point bvect = pvect; // 反転前の向き
                value = null;
                if (!machine.GetParameter("PartsReverse", ref value))
                {
                    value = "False";
                }
                bool m1 = Math.StringConvert.ToBoolean(value);
                bool m2 = Math.StringConvert.ToBoolean(param1div[1]);
                // This is an exclusive or. Example: machine mirrored True and a stored difference
                // of True give false; exactly one True flips the X axis.
                bool machineMirror = (m1 && !m2) || (!m1 && m2);
                if (machineMirror)
                {
                    pvect.Reverse();
                }
                value = string.Empty;
                if (machine.GetParameter("YVector", ref value))
                {
                    ploc = Point.Parse(value);
                }
                else
                {
                    ploc = Point.YVector;
                }
                if (machine.GetParameter("Normal", ref value))
                {
                    pnorm = Point.Parse(value);
                }
                else
                {
                    pnorm = Point.ZVector;
                }
                // 機器本体からの相対位置で配置位置を求める
                Point loca = machine.BasePoint + pvect * pos.X;
                loca = loca + ploc * pos.Y;
                loca = loca + pnorm * pos.Z;
                // parameter2 has the form "normal|vector" in machine plane coordinates, as
                // produced by GetLinkageItemParameter2.
                string[] param2div = parameter2.Split('|');
                Point plane3p1;
                Point plane3p2;
                // 平面を設定
                if (param2div != null && param2div[0] != null && param2div[1] != null)
                {
                    plane3p1 = Point.Parse(param2div[0]);
                    plane3p2 = Point.Parse(param2div[1]);
                }
                else
                {
                    plane3p1 = Point.ZVector;
                    plane3p2 = Point.XVector;
                }
                value = string.Empty;
                if (machine.GetParameter("Normal", ref value))
                {
                    pnorm = Point.Parse(value);
                }
                else
                {
                    pnorm = Point.ZVector;
                }
                // The plane vectors are mapped back with FromPlane, built from the machine normal
                // and the unmirrored vector. GetLinkageItemParameter2 encoded them with ToPlane
                // from the same machine's normal and vector.
                Matrix m3 = Matrix.FromPlane(pnorm, bvect); // 機器本体の平面から変換
                plane3p1 = plane3p1 * m3;
                plane3p2 = plane3p2 * m3;
                PartsAlignmentInfo single = this.PartsAlignmentInfo;
                single.Point = loca;
                single.Normal = plane3p1;
                single.Vector = plane3p2;
                // The mirror flag follows the computed exclusive or, and the whole alignment is
                // assigned back in one step.
                single.ReverseX = machineMirror;
                this.PartsAlignmentInfo = single;
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// リンケージが削除されたときに呼び出される処理
        /// </summary>
        /// <param name="linkageName">リンケージ名、リンケージ処理で使用する</param>
        /// <param name="senderEntity">リンケージアイテムを登録した実体要素</param>
        /// <param name="parameter1">リンケージアイテムパラメータ、リンケージ処理で使用する</param>
        /// <param name="parameter2">リンケージアイテムパラメータ、リンケージ処理で使用する</param>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (linkageName == UserPart.MaintenanceSpaceLinkageName)
            {
                // When the linked machine's linkage is deleted, this part takes a backup and
                // deletes itself.
                this.Backup();
                this.Delete();
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// リンク先要素の追加後に呼び出され、メンテナンススペースのリンケージを作成し直す
        /// </summary>
        public override void AfterNotifyLinkedEntity()
        {
            // リンケージ作成
            LinkageItem link = base.GetLinkageItem(UserPart.MaintenanceSpaceLinkageName);
            // If the linkage item exists and its target entity is found, the link is added again,
            // so its parameters reflect the current positions.
            if (link != null)
            {
                var machi = this.FindEntity(link.ID) as Entity;
                if (machi != null)
                {
                    this.AddLinkForMaintenanceSpace(machi);
                }
            }
        }
        /// <summary>
        /// 管線番号表示用の描画エンティティを作成する
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="bitmapScale">ビットマップ調整倍率</param>
        public override DrawEntity CreateChainNoDrawEntity(IDrawingSurface drawingSurface, double bitmapScale)
        {
            // The base draw entity is used, or else a basic one. The method returns null only when
            // neither can be created.
            DrawEntity drawEntity = base.CreateChainNoDrawEntity(drawingSurface, bitmapScale);
            if (drawEntity == null)
            {
                drawEntity = this.CreateBasicDrawEntity(drawingSurface);
                if (drawEntity == null)
                {
                    return null;
                }
            }

            PartsItem item = this.GetPartsItem();
            // Each chain number defined in the parts definition is mapped to its symbol-mode point
            // on this surface.
            Dictionary<short, Point> chains = new Dictionary<short, Point>();
            if (item != null)
            {
                if (item.ChainedItems != null)
                {
                    if (item.ChainedItems.Count > 0)
                    {
                        foreach (PartsChainedItem pitem in item.ChainedItems)
                        {
                            Point spoint = this.GetSingleChainedItemPoint((short)pitem.No, drawingSurface);
                            chains[(short)pitem.No] = spoint;
                        }
                    }
                }
            }
            if (chains.Count > 0)
            {
                foreach (short no in chains.Keys)
                {
                    // Chain numbers below 1 are skipped.
                    if (no < 1)
                        continue;
                    var textData = new ValleLia.Primitives.Text();
                    // The text lies in the screen plane: its normal and direction are the Z and X
                    // axes taken through the reverse transform.
                    Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
                    Point normal = Point.ZVector * reverseMatrix;
                    textData.Normal = normal;
                    Matrix matrix = drawingSurface.TransformReverseMatrix;
                    Point vect = Point.XVector * matrix;
                    textData.Vector = vect;
                    Point lpoint = chains[no];
                    textData.Point = lpoint;
                    textData.TypeOfText = ValleLia.Primitives.Text.DrawingType.Filled;
                    textData.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                    textData.PenColor = 40;
                    var setting = new ValleLia.Drawing.Text.Setting();
                    setting.FamilyName = "ＭＳ ゴシック";
                    setting.Fitting = ValleLia.Drawing.Text.Alignment.Center;
                    setting.Position = ValleLia.Drawing.Text.Alignment.Center;
                    setting.Scaling = false;
                    string itemname = "StaticSettings.Facility.UserPartsChainNoSize";
                    double itemvalue = 20;
                    {
                        // The text size comes from settings, defaulting to 20. It is divided by
                        // the surface scale and then by the bitmap scale when each is positive.
                        // Example: 20 at scale 0.5 gives 40, and a bitmap scale of 2 brings it
                        // back to 20.
                        itemvalue = Application.Settings.GetDouble(itemname, 20);
                        setting.Size = itemvalue;
                        // ビュー倍率が小さくなった場合に文字が小さくならないよう調整
                        if (drawingSurface.TransformScale > 0)
                        {
                            setting.Size = itemvalue / (double)drawingSurface.TransformScale;
                        }
                        if (bitmapScale > 0)
                        {
                            setting.Size = setting.Size / (double)bitmapScale;
                        }
                    }
                    // Numbers 1 to 20 take the single character at index no-1 of ChainNumbers.
                    // Larger numbers are written in parentheses, so 21 becomes "(21)".
                    if (no > 20)
                    {
                        // 20を超えた場合、カッコ入り
                        setting.String = string.Format("({0})", no);
                    }
                    else
                    {
                        // 20までは記号
                        setting.String = ChainNumbers.Substring(no - 1, 1);
                    }
                    setting.Magnification = 1.0;
                    setting.Bold = true;
                    textData.Setting = setting;
                    textData.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    Point point = chains[no];
                    // The star mark's position passes through the surface matrix and is then
                    // multiplied by the surface scale.
                    if (drawingSurface != null)
                    {
                        Matrix m = drawingSurface.TransformMatrix;
                        point *= m;
                        point *= drawingSurface.TransformScale;
                    }
                    GdiPointItem item2 = new GdiPointItem();
                    PointF floatPoint = (PointF)point;
                    item2.Point = floatPoint;
                    item2.Type = PointMark.Type.Star;
                    item2.PenColor = 40;
                    drawEntity.AddGdiItem(item2);
                }
            }

            // アンカー(基準点)のマーク
            GdiPointItem bitem = new GdiPointItem();
            // A center mark at the base point is added last, whether or not any chain numbers were
            // drawn.
            bitem.PenColor = 40;
            PointF cfloatPoint = (PointF)this.BasePoint;
            bitem.Point = cfloatPoint;
            bitem.Type = ValleLia.Drawing.PointMark.Type.Center;
            drawEntity.AddGdiItem(bitem);
            GC.KeepAlive(this);
            return drawEntity;
        }
        /// <summary>
        /// トラッカーを作成する
        /// 記号表示時は記号移動用のトラッカーを先頭に追加する
        /// </summary>
        /// <param name="drawingSurface">取得対象の表示サーフェース</param>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Tracker item;
            // A null result from the base class is passed through unchanged.
            Trackers result = base.CreateTrackers(drawingSurface);
            if (result == null)
            {
                return null;
            }
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                // Viewport bar surfaces get only the base trackers.
                if (viewport.IsViewportBar)
                {
                    return result;
                }
            }
            bool single = this.canSingleDepiction(drawingSurface);
            if (single)
            {
                // 記号の移動設定
                Point offset = this.GetSingleOffsetToModel(drawingSurface);
                string param = $"{drawingSurface.LayoutID}|{drawingSurface.ViewportID}";
                Point point = offset + this.BasePoint;
                item = this.CreateBasicTracker(drawingSurface, point, "Cmd.Facility.SingleOffset", param);
                if (item != null)
                {
                    item.ClientColorNo = SystemColorNo.Tracker;
                    item.Type = TrackerType.Center;
                    item.CursorName = "SingleOffset";
                    item.Mode = TrackerMode.Move;
                }
                // The tracker is inserted at index 0 so it comes before every base tracker.
                result.List.Insert(0, item); // 先頭に挿入
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 要素の情報を文字列として取得する
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The text form is the entity type name.
            return this.EntityTypeName;
        }
        /// <summary>
        /// 実体の縮尺
        /// </summary>
        /// <param name="arg">縮尺操作のオプション情報</param>
        public override void Scale(ScaleArg arg)
        {
            // After the backup and the base scaling, parts scaling multiplies the alignment scale.
            // Example: a factor of 2 on a scale of 1.5 gives 3.
            this.Backup();
            base.Scale(arg);
            if (arg.PartsScale)
            {
                PartsAlignmentInfo single = this.PartsAlignmentInfo;
                single.Scale = arg.Scale * single.Scale;
                this.PartsAlignmentInfo = single;
            }
        }
        /// <summary>
        /// 実体の反転
        /// </summary>
        /// <param name="arg">反転操作のオプション情報</param>
        public override void Reverse(ReverseArg arg)
        {
            this.Backup();
            // The base point is shifted relative to the mirror origin, the alignment point is
            // reversed on the requested axes, and the base point is then shifted back.
            var reverseOffset = this.BasePoint - arg.BasePoint;
            this.BasePoint = reverseOffset;
            PartsAlignmentInfo dat = this.PartsAlignmentInfo;
            dat.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.PartsAlignmentInfo = dat;
            var newBasePoint = this.BasePoint + arg.BasePoint;
            this.BasePoint = newBasePoint;
            // Each requested axis toggles ReverseX, so mirroring in both X and Y toggles it twice
            // and leaves it unchanged. The matrix built for the last requested axis is applied to
            // the vector and the normal.
            if (arg.PartsReverse)
            {
                Matrix matrix = Matrix.Identity;
                dat = this.PartsAlignmentInfo;
                if (arg.ReverseX)
                {
                    dat.ReverseX = !dat.ReverseX;
                    Point normal = dat.YVector;
                    matrix = dat.GetReverseMatrix(normal, dat.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseY)
                {
                    dat.ReverseX = !dat.ReverseX;
                    Point normal = dat.YVector;
                    matrix = dat.GetReverseMatrix(normal, dat.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseZ)
                {
                    dat.ReverseX = !dat.ReverseX;
                    Point normal = dat.YVector;
                    matrix = dat.GetReverseMatrix(normal, dat.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                dat.Vector *= matrix;
                dat.Normal *= matrix;

                this.PartsAlignmentInfo = dat;
            }
        }
        /// <summary>
        /// 寸法線を修正する処理
        /// </summary>
        /// <param name="arg">寸法線変更オプション情報</param>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Delegates to the speaker-specific measure move.
            return this.SpeakerMeasureMove(arg);
        }


        /// <summary>
        /// データベースに要素を登録するときのイベント
        /// </summary>
        /// <param name="arg">データベースイベント引数</param>
        public override void AddToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg)
        {
            base.AddToDatabaseEvent(arg);
        }
        /// <summary>
        /// 使用部品リストを取得します
        /// </summary>
        /// <param name="partsNames">部品名リスト</param>
        public override void UseParts(StringCollection partsNames)
        {
            // The revision is appended to the sheet ID before FullID is taken. Example: sheet "S1"
            // with revision "R2" yields an ID built on "S1R2". Names already in the list are not
            // added again.
            base.UseParts(partsNames);
            var partsID = this.PartsID;
            partsID.SheetID = partsID.SheetID + this.PartsRevisionID; // シートIDに部品リビジョンIDを付加
            if (!partsNames.Contains(partsID.FullID))
            {
                partsNames.Add(partsID.FullID);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 部品定義が取得できない場合にエラーを出力する
        /// </summary>
        public override void CheckParts()
        {
            // A missing definition reports an error that names the machine name and the model
            // number.
            if (this.GetPartsItem() == null)
            {
                Message.Error(this.EntityName + string.Format("（{0}）の情報が正しく取得できません。", this.AggregateMachineName + " " + this.AggregateModelNumber));
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// GUID情報を更新する
        /// </summary>
        /// <param name="parametricTxt"></param>
        public override void ConvertGUID(Dictionary<string, string> parametricTxt)
        {
            base.ConvertGUID(parametricTxt);
        }
        /// <summary>
        /// バウンディングボックスを取得
        /// </summary>
        public override ValleLia.Math.Box GetBoundingBox()
        {
            int i;
            Primitives.Primitives result;
            bool firstPt;
            Point corner;
            Point normal;
            Point vector;
            Point basep;
            // The box starts as a tiny box at the base point with the entity axes, so a part with
            // no primitives still returns a box.
            ValleLia.Math.Box box = new ValleLia.Math.Box();
            firstPt = true;

            vector = this.Vector;
            normal = this.Normal;
            box.Normal = normal;
            box.Vector = vector;
            basep = this.BasePoint;
            box.Center = basep;
            box.Width = 0.001;
            box.Height = 0.001;
            box.Depth = 0;
            // The primitives are taken as for a shading surface.
            result = this.GetPrimitives(new ValleLia.Drawing.ShadingDrawingSurface());
            if (result != null)
            {
                foreach (Primitive item in result.Values)
                {
                    normal = this.Vector;
                    vector = this.Normal;
                    var result1 = item.GetBoundingBox(vector, normal);
                    // The first primitive's box center replaces the starting center. All 8 corners
                    // of every primitive's box then expand the result.
                    if (firstPt)
                    {
                        box.Center = result1.Center;
                        firstPt = false;
                    }
                    for (i = 0; i < 8; i++)
                    {
                        corner = result1.get_Edge(i);
                        box.ExpandArea(corner);
                    }
                }
            }
            GC.KeepAlive(this);
            return box;
        }

        /// <summary>
        /// 要素の表示タイプ（ViewType）で選んだ向きの図形だけを残すかを判定する。
        /// 表示タイプが向きを選んでいない場合、接続口の電線用図形、向きに結び付かない図形は残す。
        /// 記号表示では各向きの記号（Single～）の図形で判定し、
        /// 平面図を他の向きに使う部品では、斜めの向き（Other）を選ぶと平面（上・下）の図形も残す。
        /// </summary>
        /// <param name="part">判定する図形</param>
        /// <param name="viewMask">要素の表示タイプ</param>
        /// <param name="single">記号表示なら true</param>
        /// <param name="isConnectingPortElectricWire">接続口の電線用図形なら true</param>
        /// <param name="planeViewInOther">平面図を他の向きに使う部品なら true</param>
        /// <returns>残すなら true、取り除くなら false</returns>
        private bool SetPrimitiveViewMask(Part part, Part.ViewMaskFlags viewMask, bool single, bool isConnectingPortElectricWire, bool planeViewInOther)
        {
            // A null part is removed.
            if (part == null)
            {
                return false;
            }
            // 上・下・左・右・前・後と斜め（Other）
            const uint views = 0x3Fu | (uint)Part.ViewMaskFlags.Other;
            // A part is kept if the entity selects no direction at all or the part is a
            // connecting-port wire.
            uint entityViews = (uint)viewMask & views;
            if (entityViews == 0 || isConnectingPortElectricWire)
            {
                return true;
            }

            uint partMask = (uint)part.ViewMask;
            uint partViews;
            // Example in symbol mode: a part flagged SingleTop shifted down by 6 gives the Top
            // bit, so an entity showing Top keeps it and one showing only Front removes it.
            if (single)
            {
                // SingleTop～SingleBack は Top～Back の 6 ビット上、SingleOther は Other の 1 ビット上
                partViews = ((partMask >> 6) & 0x3Fu) | (((partMask & (uint)Part.ViewMaskFlags.SingleOther) != 0) ? (uint)Part.ViewMaskFlags.Other : 0u);
            }
            else
            {
                partViews = partMask & views;
            }
            // Parts tied to no direction are kept whatever the entity shows.
            if (partViews == 0)
            {
                return true;
            }
            // For plane-view-in-other parts, an Other selection also admits the Top and Bottom
            // parts.
            if (planeViewInOther && (entityViews & (uint)Part.ViewMaskFlags.Other) != 0)
            {
                entityViews |= (uint)(Part.ViewMaskFlags.Top | Part.ViewMaskFlags.Bottom);
            }
            return (partViews & entityViews) != 0;
        }

        /// <summary>
        /// プリミティブリストを取得。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="reverseShape">true の場合は記号表示と外形表示を反転する</param>
        public ValleLia.Primitives.Primitives GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, bool reverseShape)
        {
            Primitives.Primitives result = null;
            // reverseShape swaps the symbol/shape decision, which is what
            // GetReverseShapePrimitives relies on.
            bool single = this.canSingleDepiction(drawingSurface);
            if (reverseShape)
            {
                single = !single;
            }
            PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
            PartsItem partsItem;
            bool symbolExist = false;
            // Passing -1 keeps the surface scale inside GetSinglePartsAlignmentInfo.
            if (single)
            {
                // 記号
                partsAlignmentInfo = this.GetSinglePartsAlignmentInfo(drawingSurface, -1);
            }
            result = null;
            PartsItem item = this.GetPartsItem();
            partsItem = null;
            Part.ViewMaskFlags viewMask = this.ViewMaskFlag;
            if (single)
            {
                // A symbol definition replaces the regular one. symbolExist then skips the
                // view-mask filtering, so the symbol is used whole.
                PartsItem symbolPartsItem = this.GetSymbolPartsItem();
                if (symbolPartsItem != null)
                {
                    item = symbolPartsItem;
                    symbolExist = true;
                }
            }
            const string connectingPortElectricWireKey = "(ConnectingPortElectricWire)";
            if (item != null)
            {
                // Filtering works on a clone while the loop enumerates the original's keys, so
                // removing entries does not disturb the loop.
                partsItem = item.SimpleClone();
                bool planeViewInOther = item.IsPlaneViewInOther;
                if (!symbolExist)
                {
                    foreach (string key in item.Parts.Keys)
                    {
                        bool isConnectingPortElectricWire = key.EndsWith(connectingPortElectricWireKey);
                        if (!this.SetPrimitiveViewMask(partsItem.Parts[key], viewMask, single, isConnectingPortElectricWire, planeViewInOther))
                        {
                            partsItem.Parts.Remove(key);
                        }
                    }
                }

                if (single)
                {
                    result = partsItem.GetPrimitives(partsAlignmentInfo, (PartsItem.ValueParameter)null, drawingSurface, !symbolExist);
                    // 記号の添字形状を置き換える
                    this.ReplacementSymbolSubScriptPrimitives(partsAlignmentInfo, drawingSurface, result);
                    // If symbol mode yields nothing beyond subscripts, the regular shape is
                    // filtered with the non-symbol masks and drawn in its place.
                    if (result == null || result.Count - this.SymbolSubScriptCount == 0)
                    {
                        // 記号が存在しないなら、外形の展開
                        PartsItem shapePartsItem = item.SimpleClone();
                        foreach (string key in item.Parts.Keys)
                        {
                            bool isConnectingPortElectricWire2 = key.EndsWith(connectingPortElectricWireKey);
                            if (!this.SetPrimitiveViewMask(shapePartsItem.Parts[key], viewMask, false, isConnectingPortElectricWire2, planeViewInOther))
                            {
                                shapePartsItem.Parts.Remove(key);
                            }
                        }
                        var src2 = partsAlignmentInfo;
                        if (this.SinglePaperMode)
                        {
                            // In paper mode this multiplies by transformScale / SingleBaseScale,
                            // which cancels the factor added in GetSinglePartsAlignmentInfo.
                            // Example: 0.01 ÷ 1 × 100 = 1.
                            src2.Scale = drawingSurface.TransformScale / this.SingleBaseScale * src2.Scale;
                        }
                        result = shapePartsItem.GetPrimitives(src2, (PartsItem.ValueParameter)null, drawingSurface, false);
                        if (result != null)
                        {
                            // 表示縮尺が小さい場合が出るので、キューブで囲む
                            result = this.GetCubeCross(result, drawingSurface);
                            this.ReplacementSymbolSubScriptPrimitives(partsAlignmentInfo, drawingSurface, result);
                        }
                    }
                }
                else
                {
                    result = partsItem.GetPrimitives(partsAlignmentInfo, (PartsItem.ValueParameter)null, drawingSurface, false);
                }
            }
            if (result == null)
            {
                result = new Primitives.Primitives();
            }
            // Connecting-port wire primitives do not count as content.
            int cnt = 0;
            // 管線などの項目を除外する
            foreach (var key in result.Keys)
            {
                if (key.EndsWith(connectingPortElectricWireKey))
                {
                    cnt++;
                }
            }
            // When the result is empty, a definition that has parts gets a star point at the base
            // point. Without one, the question-mark part is drawn instead, or an empty collection
            // is returned if that part is missing; both of these paths return early.
            if (result.Count - cnt == 0)
            {
                // 要素がなかったので
                if (item != null && item.Parts.Count != 0)
                {
                    // 基準点に点を表示
                    ValleLia.Primitives.Point sp = new ValleLia.Primitives.Point();
                    Point bp = this.BasePoint;
                    sp.Location = bp;
                    sp.Type = ValleLia.Drawing.PointMark.Type.Star;
                    result.Add("Point", sp);
                }
                else
                {
                    PartsID qpartsID = ValleLia.Tools.PartsID.GetQuestionPartsID(ValleLia.Tools.SpotPartsTreeLanguage.JP);
                    PartsItem question = this.GetPartsItem(qpartsID);
                    if (question == null)
                    {
                        GC.KeepAlive(this);
                        return new Primitives.Primitives();
                    }
                    Primitives.Primitives prim = question.GetPrimitives(partsAlignmentInfo, this.ValueParameter, drawingSurface);
                    GC.KeepAlive(this);
                    return prim;
                }
            }
            // Chain, hide-area, emergency lighting and speaker primitives are added after the
            // content check.
            this.GetPrimitivesChained(drawingSurface, ref result);
            if (this.IsElectricWireHideArea(drawingSurface))
            {
                this.SetHideAreaMode(result);
            }
            this.GetEmergencyLightingEllipsePrimitives(result, drawingSurface);
            if (this.IsSpeaker())
            {
                this.SetSpeakerRangeCirclePrimitives(result, drawingSurface);
            }
            // 矢印のサイズを SingleBaseScale の分補正する
            foreach (Primitive prim in result.Values)
            {
                // Arrow marks are scaled by the surface scale, or by the CG base scale on shading
                // surfaces, divided by the definition's base scale. Example: 0.02 ÷ 2 gives 0.01.
                if (prim.GetType() == typeof(LineArrowed))
                {
                    LineArrowed arrow = prim as LineArrowed;
                    ShadingDrawingSurface shading = drawingSurface as ShadingDrawingSurface;
                    if (shading != null)
                    {
                        double src = 1 / item.SingleBaseScale;
                        arrow.MarkSize.Scale((float)(shading.BaseScaleOfCG * src));
                    }
                    else
                    {
                        double src = 1 / item.SingleBaseScale;
                        arrow.MarkSize.Scale((float)(drawingSurface.TransformScale * src));
                    }
                }
            }
            // Luminaire hatching applies only in symbol mode.
            if (single)
            {
                this.GetLuminaireHatching(result);
            }
            // For hidden-entity surfaces, the filtered clone's primitives that are missing from
            // the result are added as unpainted, hidden-only elements.
            if (drawingSurface.IsCreateHiddenEntity)
            {
                if (partsItem != null)
                {
                    Primitives.Primitives prim = partsItem.GetPrimitives(partsAlignmentInfo, (PartsItem.ValueParameter)null, new ShadingDrawingSurface());
                    foreach (var key in prim.Keys)
                    {
                        if (result.Contains(key) == false)
                        {
                            Primitive element = prim[key];
                            element.Paint = 0;
                            element.NoneShowPart = true;
                            element.NoneHidePart = false;
                            element.HideShowPart = false;
                            // 非表示要素
                            element.HL_NoneHiddenLine = false;
                            element.HL_NoneHideMesh = false;
                            element.HL_NoneGapHideMesh = false;
                            element.HL_NoneCrossLineMesh = false;
                            element.HL_NoneHideMeshInEntity = true;
                            element.HL_NoneCrossLineMeshInEntity = true;
                            element.HL_NotHiddenInEntity = true;
                            result.Add(key, element);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// プリミティブリストを取得
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>プリミティブリスト</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            bool reverseShape = false;
            return this.GetPrimitives(drawingSurface, reverseShape);
        }
        /// <summary>
        /// プリミティブリストを取得。
        /// 形状反転版
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>プリミティブリスト</returns>
        public override ValleLia.Primitives.Primitives GetReverseShapePrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // The reverse-shape variant of GetPrimitives above.
            bool reverseShape = true;
            return this.GetPrimitives(drawingSurface, reverseShape);
        }
        /// <summary>
        /// CEQ出力形式
        /// </summary>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Delegates to the machine CEQ format.
            return this.GetCEQFormatMachine(ceqFile);
        }
        /// <summary>
        /// 同じ形状の要素かを調べる
        /// </summary>
        /// <param name="entity">要素</param>
        public override bool IsNearShape(Entity entity)
        {
            // Entities that are not UserPart never match.
            UserPart user = entity as UserPart;
            if (user != null)
            {
                // 同じ形状かを部品などから判定
                if (base.IsNearShape(entity))
                {
                    // 部品リビジョンIDの比較
                    if (string.IsNullOrEmpty(this.IFCPartsID))
                    {
                        // The revision is compared only when the part has no IFC parts ID.
                        if (this.PartsRevisionID != user.PartsRevisionID)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                // 管部品の判定
                if (this.ChainedItems.Count != user.ChainedItems.Count)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                else
                {
                    // 管部品の判定
                    ChainedItems chain = this.ChainedItems;
                    // External chains are cloned and moved by their external offset, so both sides
                    // are compared in the same space and the originals stay untouched.
                    if (this.IsExternal)
                    {
                        chain = chain.Clone();
                        Point offset = this.ExternalBasePoint;
                        chain.Move(offset);
                    }
                    ChainedItems chain2 = user.ChainedItems;
                    if (user.IsExternal)
                    {
                        chain2 = chain2.Clone();
                        Point offset = user.ExternalBasePoint;
                        chain2.Move(offset);
                    }
                    // Chain slots are indexed from 1. A slot that is empty on one side and filled
                    // on the other fails, and filled slots must be near in point, normal and
                    // vector.
                    for (short k = 1; k <= this.ChainedItems.Count; k++)
                    {
                        var item = chain[k];
                        var item2 = chain2[k];
                        if (item != null)
                        {
                            if (item2 == null)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            else
                            {
                                // 始点と末端
                                if (item.Point.IsNear(item2.Point) == false)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                if (item.Normal.IsNear(item2.Normal) == false)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                if (item.Vector.IsNear(item2.Vector) == false)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                        else if (item2 != null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
                // The entity type must match; it is derived from the group key.
                if (this.EntityType != user.EntityType)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                //
                // 文字列属性比較
                //
                string param = "";
                string str1 = param;
                string str2 = param;

                GetParameter("PartsCode", ref str1);
                user.GetParameter("PartsCode", ref str2);
                // The attributes are compared in the order parts code, sub code, name and model
                // number. Null and empty count as equal, and the first difference reaches the
                // final false.
                if ((string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2)) || str1 == str2)
                {
                    param = "";
                    str1 = param;
                    str2 = param;
                    GetParameter("PartsSubCode", ref str1);
                    user.GetParameter("PartsSubCode", ref str2);
                    if ((string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2)) || str1 == str2)
                    {
                        param = "";
                        str1 = param;
                        str2 = param;
                        GetParameter("名称", ref str1);
                        user.GetParameter("名称", ref str2);
                        if ((string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2)) || str1 == str2)
                        {
                            param = "";
                            str1 = param;
                            str2 = param;
                            GetParameter("型番", ref str1);
                            user.GetParameter("型番", ref str2);
                            if ((string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2)) || str1 == str2)
                            {
                                // The primitive comparison runs only when the debug setting is on.
                                // Otherwise equal attributes return true.
                                if (Application.PartsSearchSettings.DebugCompareForIfcEngine)
                                {
                                    // Primitives are taken for all views and moved by any external
                                    // offset before comparison.
                                    Primitives.Primitives prim10 = this.GetPartsItem().GetPrimitives(Part.ViewMaskFlags.All);
                                    if (this.IsExternal)
                                    {
                                        Point ext = this.ExternalBasePoint;
                                        prim10.Move(ext);
                                    }
                                    PrimitiveList ownList = new PrimitiveList { };
                                    foreach (Primitive prim in prim10.Values)
                                    {
                                        ownList.Add(prim);
                                    }
                                    Primitives.Primitives prim20 = user.GetPartsItem().GetPrimitives(Part.ViewMaskFlags.All);
                                    if (user.IsExternal)
                                    {
                                        Point ext = user.ExternalBasePoint;
                                        prim20.Move(ext);
                                    }
                                    PrimitiveList userList = new PrimitiveList { };
                                    foreach (Primitive prim in prim20.Values)
                                    {
                                        userList.Add(prim);
                                    }
                                    // Primitiveの並びが前後する場合があるので、
                                    // 前後しても判定可能にする
                                    if (ownList.Count != userList.Count)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                    // This is an order-independent match. The first remaining
                                    // primitive of ownList is looked up in userList; on a match both
                                    // are removed and the scan restarts. The loop stops at the
                                    // first primitive without a partner, and then ownList is
                                    // non-empty, so the result is false.
                                    int isContinue = 0;
                                    if (ownList.Count > 0)
                                    {
                                        while (isContinue == 0)
                                        {
                                            for (int i = 0; i < userList.Count; i++)
                                            {
                                                bool near;
                                                PolygonMesh p1 = ownList[0] as PolygonMesh;
                                                PolygonMesh p2 = userList[i] as PolygonMesh;
                                                if (p1 != null && p2 != null)
                                                {
                                                    // Two meshes are compared strictly. Other primitives
                                                    // pass if either of the two IsNear tests succeeds.
                                                    near = p1.IsNearStrict(p2, 2);
                                                }
                                                else
                                                {
                                                    near = ownList[0].IsNear(userList[i], 0.001) || ownList[0].IsNear(userList[i], 2, 1, 2);
                                                }
                                                if (near)
                                                {
                                                    ownList.RemoveAt(0);
                                                    userList.RemoveAt(i);
                                                    isContinue = -1;
                                                    break;
                                                }
                                            }
                                            isContinue++;
                                            if (isContinue >= ownList.Count) break;
                                        }
                                    }
                                    if (ownList.Count != 0)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                                return true;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            return false;
        }
        /// <summary>
        /// 同じ形状の部品であれば、比較対象の部品IDに置き換える
        /// </summary>
        /// <param name="entity">比較対象部品</param>
        public bool ConvertPartsBetweenNearShapes(Entity entity)
        {
            UserPart user = entity as UserPart;
            if (user != null)
            {
                // The chain counts must match first.
                if (this.ChainedItems.Count != user.ChainedItems.Count)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                else
                {
                    // 管部品の判定
                    for (short k = 1; k <= this.ChainedItems.Count; k++)
                    {
                        // Every pass clones both chains again and brings them into local
                        // coordinates, moved by minus the base point and rotated with
                        // ToPlane(Normal, Vector). Parts at different positions or orientations
                        // can therefore match.
                        var chain = this.ChainedItems;
                        if (chain != null)
                        {
                            chain = chain.Clone();
                            Point ori = -this.BasePoint;
                            chain.Move(ori);
                            Matrix mat = Matrix.ToPlane(this.Normal, this.Vector);
                            chain.Rotate(mat);
                        }
                        var chain2 = user.ChainedItems;
                        if (chain2 != null)
                        {
                            chain2 = chain2.Clone();
                            Point ori = -user.BasePoint;
                            chain2.Move(ori);
                            Matrix mat = Matrix.ToPlane(user.Normal, user.Vector);
                            chain2.Rotate(mat);
                        }

                        var item = chain[k];
                        var item2 = chain2[k];
                        if (item != null)
                        {
                            if (item2 == null)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            else
                            {
                                // 始点と末端
                                if (item.Point.IsNear(item2.Point) == false)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                // A parallel normal is required only for rectangular duct and
                                // refrigerant pipe sizes.
                                if (item.Size.Type == ValleLia.Entities.FacilityItems.SizeType.RectDuct ||
                                    item.Size.Type == ValleLia.Entities.FacilityItems.SizeType.RefrigerantPipe ||
                                    item.Size.Type == ValleLia.Entities.FacilityItems.SizeType.RefrigerantPipe3)
                                {
                                    if (item.Normal.IsParallel(item2.Normal) == false)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }

                                if (item.Vector.IsNear(item2.Vector) == false)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                // タイプ
                                if (item.Size.Type != item2.Size.Type)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                        else if (item2 != null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
                if (this.EntityType != user.EntityType)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                //
                // 文字列属性比較
                //
                string param = "";
                string str1 = param;
                string str2 = param;
                // Only the name and the model number are compared here.
                GetParameter("名称", ref str1);
                user.GetParameter("名称", ref str2);
                if ((string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2)) || str1 == str2)
                {
                    param = "";
                    str1 = param;
                    str2 = param;
                    GetParameter("型番", ref str1);
                    user.GetParameter("型番", ref str2);
                    if ((string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2)) || str1 == str2)
                    {
                        // Primitives are compared without any external offsets.
                        Primitives.Primitives prim10 = this.GetPartsItem().GetPrimitives(Part.ViewMaskFlags.All);
                        PrimitiveList ownList = new PrimitiveList { };
                        foreach (Primitive prim in prim10.Values)
                        {
                            ownList.Add(prim);
                        }
                        Primitives.Primitives prim20 = user.GetPartsItem().GetPrimitives(Part.ViewMaskFlags.All);
                        PrimitiveList userList = new PrimitiveList { };
                        foreach (Primitive prim in prim20.Values)
                        {
                            userList.Add(prim);
                        }
                        // Primitiveの並びが前後する場合があるので、
                        // 前後しても判定可能にする
                        if (ownList.Count != userList.Count)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        int isContinue = 0;
                        if (ownList.Count > 0)
                        {
                            while (isContinue == 0)
                            {
                                for (int i = 0; i < userList.Count; i++)
                                {
                                    bool near = false;
                                    // Each pair gets three tests in order: tolerance IsNear, plain
                                    // IsNear, then strict mesh nearness.
                                    if (ownList[0].IsNear(userList[i], 0.001, 1.523086712301197E-06, 0.001))
                                    {
                                        near = true;
                                    }
                                    else if (ownList[0].IsNear(userList[i], 0.001))
                                    {
                                        near = true;
                                    }
                                    else
                                    {
                                        PolygonMesh p1 = ownList[0] as PolygonMesh;
                                        PolygonMesh p2 = userList[i] as PolygonMesh;
                                        if (p1 != null && p2 != null)
                                        {
                                            near = p1.IsNearStrict(p2, 0.01);
                                        }
                                    }
                                    if (near)
                                    {
                                        ownList.RemoveAt(0);
                                        userList.RemoveAt(i);
                                        isContinue = -1;
                                        break;
                                    }
                                }
                                isContinue++;
                                if (isContinue >= ownList.Count) break;
                            }
                        }
                        if (ownList.Count != 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        // On a match, an IFC parts ID that pointed at this part's own definition
                        // is redirected to the other part's definition.
                        if (string.IsNullOrEmpty(this.IFCPartsID) == false && this.IFCPartsID == this.PartsID.FullID)
                        {
                            this.IFCPartsID = user.PartsID.FullID;
                        }
                        // The other part's parts ID is adopted through SetPartsIDNonInitialize,
                        // and the revision field is written directly, without the setter's Backup.
                        this.SetPartsIDNonInitialize(user.PartsID);
                        this.partsRevisionID = user.PartsRevisionID;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 部品のステムコードを更新する
        /// </summary>
        public void UpdatePartsStemCode()
        {
            // The last category name for the stem code is stored as a StemCode property.
            string type = Application.StemTable.GetLastCategoryNameWithCode(this.GetStemCodeNoDivide());
            // 最後のステムコードで保存
            this.SetPropertyValue("PartsStemCode", type, "", PartsDataTypes.StemCode);
        }
        /// <summary>
        /// メンテナンススペースのリンケージを削除
        /// </summary>
        private void DeleteLinkForMaintenanceSpace()
        {
            // This part's linkage item is removed first, then the item of the same name on each
            // linked entity.
            this.DeleteLinkageItem(UserPart.MaintenanceSpaceLinkageName);
            var linkedList = this.GetLinkedList();
            if (linkedList != null)
            {
                Entity lEntity;
                foreach (uint id in linkedList)
                {
                    lEntity = FindEntity(id) as Entity;
                    if (lEntity != null)
                    {
                        lEntity.DeleteLinkageItem(UserPart.MaintenanceSpaceLinkageName);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// リンケージパラメータ１を取得
        /// リンクする要素の座標系での相対位置
        /// </summary>
        /// <param name="machine">リンクする要素</param>
        /// <param name="inversionDifference">反転</param>
        /// <returns>文字列化した情報</returns>
        private string GetLinkageItemParameter1(Entity machine, bool inversionDifference)
        {
            Point retL;
            Point disp;
            Point retY;
            string value = null;
            Point retX;
            // 機器本体の向きを取得
            retX = Point.XVector;
            value = null;
            // The machine's X axis is reversed when its own mirror flag and inversionDifference
            // differ.
            if (machine.GetParameter("Vector", ref value))
            {
                retX = Point.Parse(value);
            }
            else
            {
                retX = Point.XVector;
            }
            value = null;
            if (!machine.GetParameter("PartsReverse", ref value))
            {
                value = "False";
            }
            bool m1 = Math.StringConvert.ToBoolean(value);
            bool machineMirror = ((m1 && !inversionDifference) || (!m1 && inversionDifference));
            if (machineMirror)
            {
                retX.Reverse();
            }
            value = null;
            if (machine.GetParameter("YVector", ref value))
            {
                retY = Point.Parse(value);
            }
            else
            {
                retY = Point.YVector;
            }
            retL = Point.ZVector;
            value = null;
            if (machine.GetParameter("Normal", ref value))
            {
                retL = Point.Parse(value);
            }
            else
            {
                retL = Point.ZVector;
            }
            // The displacement from the machine base to this base point is measured along the
            // machine's X, Y and normal axes with Point.Valvavan. NotifyLinkage reads the
            // resulting string back as its position.
            disp = this.BasePoint - machine.BasePoint;
            double px = Point.Valvavan(disp, retX);
            double py = Point.Valvavan(disp, retY);
            double pz = Point.Valvavan(disp, retL);
            string nloc1 = (new Point(px, py, pz)).ToString();
            GC.KeepAlive(this);
            return nloc1;
        }
        /// <summary>
        /// リンケージパラメータ２を取得
        /// リンクする要素の平面での法線方向、ベクトル方向
        /// </summary>
        /// <param name="machine">リンクする要素</param>
        private string GetLinkageItemParameter2(Entity machine)
        {
            string value = null;
            // 機器本体の平面を取得
            Point planeNormal = Point.ZVector;
            value = string.Empty;
            // Missing normal or vector parameters default to Z and X.
            if (machine.GetParameter("Normal", ref value))
            {
                planeNormal = Point.Parse(value);
            }
            else
            {
                planeNormal = Point.ZVector;
            }
            Point planeVector = Point.XVector;
            value = string.Empty;
            if (machine.GetParameter("Vector", ref value))
            {
                planeVector = Point.Parse(value);
            }
            else
            {
                planeVector = Point.XVector;
            }
            // This part's normal and vector are expressed in the machine plane and joined with "|"
            // in that order.
            Matrix m3 = Matrix.ToPlane(planeNormal, planeVector); // 平面変換
            Point nnor = this.Normal * m3;
            Point nvct = this.Vector * m3;
            var src = "|";
            string nloc2 = nnor.ToString() + src + nvct.ToString();
            GC.KeepAlive(this);
            return nloc2;
        }
        /// <summary>
        /// リンケージパラメータ３を取得
        /// ミラーの差異
        /// </summary>
        /// <param name="machine">リンクする要素</param>
        private string GetLinkageItemParameter3(Entity machine)
        {
            string value = null;
            string machineValue = null;
            // The result is "True" when this part's and the machine's mirror flags differ. A
            // missing flag counts as "False".
            if (!machine.GetParameter("PartsReverse", ref machineValue))
            {
                machineValue = "False";
            }
            value = null;
            if (!this.GetParameter("PartsReverse", ref value))
            {
                value = "False";
            }
            byte reverce = (Math.StringConvert.ToBoolean(value) == Math.StringConvert.ToBoolean(machineValue)) ? (byte)0 : (byte)1;
            string nloc1 = ((reverce != 0) ? "True" : "False");
            GC.KeepAlive(this);
            return nloc1;
        }
        /// <summary>
        /// メンテナンススペースによるリンケージ追加
        /// </summary>
        /// <param name="entity">リンクする要素</param>
        public void AddLinkForMaintenanceSpace(Entity entity)
        {
            var src = "|";
            // Parameter 3 is computed first because parameter 1 needs it. The linkage then stores
            // "position|mirrorDifference" and "normal|vector", which NotifyLinkage splits apart
            // again.
            string parame3 = this.GetLinkageItemParameter3(entity);
            string nloc1 = GetLinkageItemParameter1(entity, Math.StringConvert.ToBoolean(parame3));
            string nloc2 = this.GetLinkageItemParameter2(entity);
            this.AddLinkageItem(UserPart.MaintenanceSpaceLinkageName, entity, nloc1 + src + parame3, nloc2);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
