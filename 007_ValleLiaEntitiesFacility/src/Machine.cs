/*
 * Machine is a facility entity that keeps per-viewport symbol offsets, symbol size ratios by view
 * scale, a top/bottom plane display flag and a symbol rotation angle. Each setter returns early on
 * an unchanged value, so Backup() runs only before a real change. Many queries check IsEndOfUse()
 * first and IsElectricWireSymbol() second, and hand off to the matching _EndOfUse or
 * _ElectricWireSymbol member; anything else goes to the base class. The aggregate group key comes
 * from the parts item's parent folder name, and GetDordeNoData uses that key to filter and label
 * export rows. GetSinglePartsAlignmentInfo combines alignment, rotation, view-scale ratios and the
 * per-viewport offset into the placement of the symbol drawing.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;
using Point = ValleLia.Math.Point;
using Zone = ValleLia.Drawing.Zone;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 機器クラス
    /// </summary>
    [Serializable()]
    public partial class Machine : FacilityEntity, IModifyOnAxis, IModifyRectangleEdge, IMachineParamChange, IModifyPieceRotate,
        IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustMachine, IDesignSymbolRotateAngle
    {
        #region アクセスドア
        public const string AccessDoorLinkageName = "AccessDoor";
        #endregion

        #region メンバー変数
        /// <summary>
        /// Default symbol offset, returned for every viewport that has no entry in singleOffsets.
        /// </summary>
        private Point singleOffset = default;
        /// <summary>
        /// Per-viewport offset overrides keyed by viewport ID. Stays null until set_SingleOffset
        /// stores a value that differs from the offset the viewport already shows.
        /// </summary>
        private Dictionary<uint, Point> singleOffsets = null;
        private bool isDefaultSingleOffsetSimplePaperScale = false;
        private bool singlePlaneDisp = false;             // 最上段・最下段を表示
        /// <summary>
        /// 図記号図形　高さ比率・図面縮尺値
        /// </summary>
        private SymbolRatioByViewScale symbolRatioByViewScale = null;
        /// <summary>
        /// 図記号図形　Y軸方向高さ比率・図面縮尺値
        /// </summary>
        private SymbolRatioByViewScale symbolRatioByViewScaleH = null;

        /// <summary>
        /// 配線用図記号データ
        /// </summary>
        private ElectricWireSymbolData electricWireSymbolData = null;

        /// <summary>
        /// 図記号回転角度
        /// </summary>
        private double designSymbolRotateAngle = 0f;
        #endregion

        #region コンストラクタ

        public Machine()
            : base()
        {
            // Only the primary ratio object is created here. Its setter copies into this instance
            // instead of replacing it, while symbolRatioByViewScaleH stays null until it is first
            // set.
            this.symbolRatioByViewScale = new SymbolRatioByViewScale();
            this.electricWireSymbolData = null;
        }
        #endregion

        /// <summary>
        /// ボルト穴の表示名を取得する
        /// </summary>
        private string BoltHoleText
        {
            get
            {
                return GetPartsIDLanguageTranslateText("Facility.Machine.BoltHole");
            }
        }

        /// <summary>
        /// 初期符号オフセット量
        /// </summary>
        public override Point DefaultSingleOffset
        {
            get { return singleOffset; }
            set
            {
                // Setting the same offset again returns before Backup(), so it records no change.
                if (this.singleOffset == value)
                {
                    // GC.KeepAlive only keeps this instance reachable up to this call. It does not
                    // affect the value or the control flow.
                    GC.KeepAlive(this);
                    return;
                }
                // Backup() is called before the assignment, so the state it sees still holds the
                // previous offset.
                Backup();
                this.singleOffset = value;
            }
        }

        /// <summary>
        /// ビューポートIDに対する符号オフセット量を取得
        /// </summary>
        /// <param name="viewportID">ビューポートID</param>
        /// <returns>符号オフセット量</returns>
        public override Point get_SingleOffset(uint viewportID)
        {
            // With no map, no override has ever been stored, so every viewport gets the default
            // offset.
            if (this.singleOffsets == null)
            {
                return this.singleOffset;
            }
            if (this.singleOffsets.ContainsKey(viewportID) == false)
            {
                GC.KeepAlive(this);
                return this.singleOffset;
            }
            // For example, if viewport 5 maps to (10,0,0), viewport 5 gets that point and viewport
            // 6, having no key, gets singleOffset.
            Point point = this.singleOffsets[viewportID];
            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// ビューポートIDに対する符号オフセット量をセット
        /// </summary>
        /// <param name="viewportID">ビューポートID</param>
        /// <param name="value">符号オフセット量</param>
        public override void set_SingleOffset(uint viewportID, Point value)
        {
            // The comparison is made against the effective offset (the override, or the default
            // when there is none), so setting a viewport to what it already shows does nothing.
            if (get_SingleOffset(viewportID) == value)
            {
                GC.KeepAlive(this);
                return;
            }
            Backup();
            // The map is created lazily, on the first real change for any viewport.
            if (this.singleOffsets == null)
            {
                this.singleOffsets = new Dictionary<uint, Point>();
            }
            // A value equal to the default is stored by removing the key, so the viewport falls
            // back to singleOffset. For example, with a default of (0,0,0), setting viewport 3 to
            // (5,5,0) adds a key, and setting it back to (0,0,0) removes that key again.
            if (value.IsEqual(this.singleOffset))
            {
                this.singleOffsets.Remove(viewportID);
            }
            else
            {
                this.singleOffsets[viewportID] = value;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューポートIDに対する符号オフセット量が初期設定かを判定
        /// </summary>
        /// <param name="viewportID">ビューポートID</param>
        /// <returns>判定結果　初期設定は True、初期設定以外は False</returns>
        public override bool get_IsDefaultSingleOffset(uint viewportID)
        {
            // Before any override has ever been set every viewport uses the default, so this
            // reports true. After the map exists, a missing key reports true.
            if (this.singleOffsets == null)
            {
                return true;
            }
            // True means no override key exists, so the viewport draws with singleOffset.
            bool result = this.singleOffsets.ContainsKey(viewportID) == false;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 初期符号オフセット量を設定するときの
        ///   簡易図面縮尺モードフラグ
        /// </summary>
        public override bool IsDefaultSingleOffsetSimplePaperScale
        {
            get { return isDefaultSingleOffsetSimplePaperScale; }
            set
            {
                // An unchanged flag returns before Backup(), the same pattern as the other
                // setters.
                if (this.isDefaultSingleOffsetSimplePaperScale == value)
                {
                    return;
                }
                Backup();
                this.isDefaultSingleOffsetSimplePaperScale = value;
            }
        }

        /// <summary>
        /// 最上段・最下段を表示フラグ
        /// </summary>
        public bool SinglePlaneDisp
        {
            get { return this.singlePlaneDisp; }
            set
            {
                if (this.singlePlaneDisp == value)
                {
                    return;
                }
                Backup();
                this.singlePlaneDisp = value;
            }
        }

        /// <summary>
        /// 図記号回転角度
        /// </summary>
        public virtual double DesignSymbolRotateAngle
        {
            get { return this.designSymbolRotateAngle; }
            set
            {
                // The comparison reads the virtual property rather than the field, then stores the
                // value in the field after Backup().
                if (this.DesignSymbolRotateAngle == value)
                {
                    return;
                }
                Backup();
                this.designSymbolRotateAngle = value;
            }
        }

        /// <summary>
        /// 図記号図形　高さ比率・図面縮尺値
        /// </summary>
        public virtual SymbolRatioByViewScale SymbolRatioByViewScale
        {
            get { return this.symbolRatioByViewScale; }
            set
            {
                // The new value is copied into the existing object by Copy, not stored by
                // reference. A caller's later edits to value therefore do not reach this machine,
                // and holders of the old reference see the copied settings.
                if (this.symbolRatioByViewScale.Equals(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.symbolRatioByViewScale.Copy(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 図記号図形　X軸方向高さ・図面縮尺値
        /// </summary>
        public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW
        {
            // W is an alias of the primary ratio object, so reading or setting W is the same as
            // using SymbolRatioByViewScale.
            get { return this.SymbolRatioByViewScale; }
            set { this.SymbolRatioByViewScale = value; }
        }

        /// <summary>
        /// 図記号図形　Y軸方向高さ比率・図面縮尺値
        /// </summary>
        public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH
        {
            get
            {
                // When no Y ratio has been set, a new default instance is returned but not stored.
                // Editing that returned object has no effect on this machine.
                if (this.symbolRatioByViewScaleH != null)
                {
                    return this.symbolRatioByViewScaleH;
                }
                return new SymbolRatioByViewScale();
            }
            set
            {
                // The null check has to come before Equals because the field may still be unset.
                // On the first set, the object is created and then filled by Copy.
                if (this.symbolRatioByViewScaleH != null && this.symbolRatioByViewScaleH.Equals(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                if (this.symbolRatioByViewScaleH == null)
                {
                    this.symbolRatioByViewScaleH = new SymbolRatioByViewScale();
                }
                this.symbolRatioByViewScaleH.Copy(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 両端選択グリップが使用できるかを取得する
        /// </summary>
        public override bool EnablePropertyDoubleSingle
        {
            // The two-end grip is offered only when the machine is neither out of use nor an
            // electric wiring symbol.
            get { return (IsEndOfUse() == false) && (IsElectricWireSymbol() == false); }
        }

        /// <summary>
        /// 符号ID選択グリップを使用できるかを取得する
        /// </summary>
        public override bool EnablePropertySingleID
        {
            get
            {
                if (IsSteel() == true)
                {
                    //鉄骨の場合は「符号ID」を非表示にする
                    return false;
                }
                return base.EnablePropertySingleID;
            }
        }

        /// <summary>
        /// 排煙機器（ファンとして集計）かを取得する
        /// </summary>
        public virtual bool IsSmokeExhaustMachine
        {
            get
            {
                // This depends on the AggregateGroupKey override below, so in the usual case a
                // machine counts as a fan when its parts item's parent folder is named "Fan".
                bool result = (this.AggregateGroupKey == "Fan");
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 室のエンティティキーを取得する
        ///   室を取得できない場合 EntityKey.Empty が返る
        /// </summary>
        public virtual EntityKey BelongRoomEntktyKey
        {
            get
            {
                // Machines that are not fans get EntityKey.Empty without any room lookup.
                if (IsSmokeExhaustMachine == false)
                {
                    return EntityKey.Empty;
                }
                Zone zone = GetBelongRoom(true);
                if (zone == null)
                {
                    return EntityKey.Empty;
                }
                // The room key is built from the zone's ExternalID and ID.
                EntityKey entityKey = new EntityKey(zone.ExternalID, zone.ID);
                GC.KeepAlive(this);
                return entityKey;
            }
        }

        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // Electric wiring symbols are always clipped at floor height, whatever the base
                // class would choose.
                if (IsElectricWireSymbol())
                {
                    return ViewportClip.CutTypes.FloorHeight;
                }
                else
                {
                    return base.ClipCutType;
                }
            }
        }
        #region エンティティコンバート関係
        /// <summary>
        /// リンクアイテムのエンティティ移行時の情報変換を行う
        /// </summary>
        public void EntityConvert()
        {
            // With no chained items there is nothing to convert, and no backup is taken.
            if (this.ChainedItems == null)
            {
                return;
            }
            // Backup() and the conversion run only when IsPurposeTypeConvert reports that a
            // conversion is needed.
            if (this.ChainedItems.IsPurposeTypeConvert() == true)
            {
                Backup();
                this.ChainedItems.PurposeTypeConvert();
            }
            GC.KeepAlive(this);
        }
        #endregion
        /// <summary>
        /// リンクアイテム設定
        /// </summary>
        /// <param name="chainedItems"></param>
        public void SetChainedItems(ChainedItems chainedItems)
        {
            // A new ChainedItems is created and filled by Copy, so the caller's object itself is
            // not kept in items.
            Backup();
            this.items = new ChainedItems();
            this.items.Copy(chainedItems);
            GC.KeepAlive(this);
        }
        #region スパイダー用エクスポト関連
        /// <summary>
        /// スパイダー＋へエクスポートする場合の基準点を取得する
        /// （外部参照の場合は外部参照基準点を加えた位置となる）
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                Point result;
                // For an external reference, the external base point is added to BasePoint. The
                // same sum is repeated inline in each export branch of GetDordeNoData.
                if (this.IsExternal == true)
                {
                    Point externalPoint = this.ExternalBasePoint;
                    result = BasePoint + externalPoint;
                }
                else
                {
                    result = BasePoint;
                }
                return result;
            }
        }


        /// <summary>
        /// スパイダー＋へエクスポートする際のパラメータ情報を取得する
        /// </summary>
        /// <param name="type">エクスポートの種類</param>
        /// <param name="exportCurrentLayout">エクスポート対象のカレントレイアウト</param>
        /// <param name="exportCurrentViewport">エクスポート対象のカレントビューポート</param>
        /// <returns>エクスポートのパラメータ情報</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type,
            Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Each export type builds a fixed-length string array, or returns null when the
            // machine does not qualify. Slots the branch never assigns stay null.
            if (type == IDordeNoExport.DordeNoExportType.SPEXPORT_SMOKE)
            {

                // The smoke export accepts only the group keys AHU, PAC, DiffuserCircle and
                // DiffuserSquare; any other key returns null.
                if ((this.AggregateGroupKey != "AHU") &&
                    (this.AggregateGroupKey != "PAC") &&
                    (this.AggregateGroupKey != "DiffuserCircle") &&
                    (this.AggregateGroupKey != "DiffuserSquare"))
                {
                    return null;
                }

                // Thirteen slots are allocated but only indexes 0 through 10 are filled here, so
                // slots 11 and 12 stay null.
                string[] result = new string[13];
                result[0] = this.GUID;

                result[1] = AggregateMachineName + " " + AggregateModelNumber;
                result[2] = this.PartsCode;
                result[3] = "";
                result[4] = this.BaseFloorName;
                // The room comes from the dependent zone parameter named
                // "DependZoneProperty____ROOM___", returned as a string.
                result[5] = GetParameter("DependZoneProperty____ROOM___");

                // The layout height is needed to re-express Y against the opposite paper edge. It
                // goes through Calc.Round with 2 before use.
                double paperHeight = Calc.Round((double)exportCurrentLayout.Size.Height, 2);
                Point basePoint = this.BasePoint;
                if (this.IsExternal == true)
                {
                    Point externalPoint = this.ExternalBasePoint;
                    basePoint = this.BasePoint + externalPoint;
                }
                // The model base point, including any external base point, is converted to paper
                // coordinates by the target viewport.
                Point paperPoint = exportCurrentViewport.PointToPaper(basePoint);
                double x = Calc.Round(paperPoint.X, 2);
                // Y becomes layout height minus paper Y. For example, a height of 297 and a paper
                // Y of 100 give 197 before Calc.Round.
                double y = paperHeight - paperPoint.Y;
                y = Calc.Round(y, 2);
                // double.ToString() uses the current culture, so the decimal separator in the
                // exported text follows the machine's locale.
                result[6] = x.ToString();
                result[7] = y.ToString();
                result[8] = "";
                result[9] = this.LayerName;
                // Slot 10 holds a category label chosen by group key. Keys that match no branch
                // give an empty string.
                if (this.AggregateGroupKey == "AHU")
                {
                    result[10] = "空調機";
                }
                else if (this.AggregateGroupKey == "FCU")
                {
                    result[10] = "ファンコイルユニット";
                }
                else if (this.AggregateGroupKey == "PAC")
                {
                    result[10] = "パッケージエアコン";
                }
                else if (this.AggregateGroupKey == "Fan")
                {
                    result[10] = "ファン類";
                }
                else if (this.AggregateGroupKey == "DiffuserCircle")
                {
                    result[10] = "制気口(丸)";
                }
                else if (this.AggregateGroupKey == "DiffuserSquare")
                {
                    result[10] = "制気口(角)";
                }
                else
                {
                    result[10] = "";
                }
                GC.KeepAlive(this);

                return result;
            }
            else if (type == IDordeNoExport.DordeNoExportType.SPEXPORT_ELECTRIC_POINT)
            {
                // The electric point export accepts only machines whose group key is "Outlet".
                if (this.AggregateGroupKey != "Outlet")
                {
                    return null;
                }
                string[] result = new string[10];
                result[0] = this.GUID;
                result[1] = ElCircuitNumberName;

                // The parts name and parts item name are joined with no separator between them.
                result[2] = this.PartsName + ((FacilityEntity)this).PartsItemName;
                List<string> symbolSubscriptTexts = GetSymbolSubscriptTexts();
                string symbolSubscriptText = "";
                // Subscript texts are joined with "、" between items but not after the last one.
                // For example, ["A","B","C"] gives "A、B、C", and an empty list gives "".
                for (int i = 0; i < symbolSubscriptTexts.Count; ++i)
                {
                    symbolSubscriptText = symbolSubscriptText + symbolSubscriptTexts[i];
                    if (i != symbolSubscriptTexts.Count - 1)
                    {
                        symbolSubscriptText = symbolSubscriptText + "、";
                    }
                }
                result[3] = symbolSubscriptText;
                string vosStr = "";
                // vosStr starts as an empty string and is passed by ref to receive the ElVoltage
                // parameter value.
                GetParameter("ElVoltage", ref vosStr);
                result[4] = vosStr;
                result[5] = this.BaseFloorName;
                result[6] = GetParameter("DependZoneProperty____ROOM___");

                double paperHeight = Calc.Round((double)exportCurrentLayout.Size.Height, 2);
                Point basePoint = this.BasePoint;
                if (this.IsExternal == true)
                {
                    Point externalPoint = this.ExternalBasePoint;
                    basePoint = this.BasePoint + externalPoint;
                }
                Point paperPoint = exportCurrentViewport.PointToPaper(basePoint);
                double x = Calc.Round(paperPoint.X, 2);
                double y = paperHeight - paperPoint.Y;
                y = Calc.Round(y, 2);
                result[7] = x.ToString();
                result[8] = y.ToString();
                result[9] = this.LayerName;

                return result;
            }
            else if (type == IDordeNoExport.DordeNoExportType.SPEXPORT_MACHINE_WIDE_FRAME)
            {
                // The wide-frame export applies no group key filter. Only indexes 0, 4, 7, 8, 9,
                // 10 and 11 are filled; the rest stay null.
                string[] result = new string[13];
                result[0] = this.GUID;
                result[4] = this.PartsName;

                result[7] = this.BaseFloorName;
                result[8] = GetParameter("DependZoneProperty____ROOM___");

                Point pSqitchA = this.BasePoint;

                if (this.IsExternal == true)
                {
                    Point externalPoint = this.ExternalBasePoint;
                    pSqitchA = this.BasePoint + externalPoint;
                }
                Point paperPoint = exportCurrentViewport.PointToPaper(pSqitchA);
                double paperHeight = Calc.Round((double)exportCurrentLayout.Size.Height, 2);
                // Y is flipped against the layout height the same way as in the smoke and outlet
                // branches.
                double y = paperHeight - paperPoint.Y;
                paperPoint.Y = y;

                double paperCPX = Calc.Round(paperPoint.X, 2);
                result[9] = paperCPX.ToString();
                double paperCPY = Calc.Round(y, 2);
                result[10] = paperCPY.ToString();


                result[11] = this.LayerName;
                return result;
            }
            else if (type == IDordeNoExport.DordeNoExportType.SPEXPORT_NOTICE)
            {
                // The notice export fills only the GUID, the appellation, the purpose name (empty
                // when there is no purpose) and the base floor name.
                string[] result = new string[10];
                result[0] = this.GUID;
                result[1] = ((FacilityEntity)this).Appellation;
                Purpose currentPurpose = this.GetPurpose();
                if (currentPurpose != null)
                {
                    result[3] = currentPurpose.Name;
                }
                else
                {
                    result[3] = "";
                }
                result[4] = this.BaseFloorName;

                return result;
            }
            else if (type == IDordeNoExport.DordeNoExportType.SPEXPORT_ELECTRIG_ILL)
            {
                // Machines without an emergency lighting item list are left out of the lighting
                // export.
                if (this.GetFullEmergencyLightingItemList() == null)
                {
                    return null;
                }

                string[] result = new string[10];
                result[0] = this.GUID;
                result[1] = this.BaseFloorName;
                result[2] = this.GetParameter("DependZoneProperty____ROOM___");
                result[3] = "";
                // The list is fetched again with true, and that result decides the lamp type
                // label.
                EmergencyLightingItemList eliSetting = this.GetFullEmergencyLightingItemList(true);
                if (eliSetting == null)
                {
                    result[4] = "";
                }
                else
                {
                    // An Illuminance of exactly 2.0 selects the fluorescent/LED label. Any other
                    // value selects the incandescent label.
                    if (eliSetting.Illuminance == 2.0f)
                    {
                        result[4] = "蛍光灯/LED";
                    }
                    else
                    {
                        result[4] = "白熱電球";
                    }
                }
                Point pSqitchA = this.BasePoint;

                if (this.IsExternal == true)
                {
                    Point externalPoint = this.ExternalBasePoint;
                    pSqitchA = this.BasePoint + externalPoint;
                }

                // The exported height is the point's Z converted by FloorHeightSetting relative to
                // the base floor, then passed through Calc.Round with 2.
                double baseHeight = FloorHeightSetting.GetReviceHeightFromFloor(pSqitchA.Z, this.BaseFloorName);
                double BH = Calc.Round(baseHeight, 2);
                result[5] = BH.ToString();

                double paperHeight = Calc.Round((double)exportCurrentLayout.Size.Height, 2);
                Point paperPoint = exportCurrentViewport.PointToPaper(pSqitchA);
                double relativeHeight = paperHeight - paperPoint.Y;
                paperPoint.Y = relativeHeight;
                double paperCPX = Calc.Round(paperPoint.X, 2);
                result[6] = paperCPX.ToString();
                double paperCPY = Calc.Round(relativeHeight, 2);
                result[7] = paperCPY.ToString();
                uint viewportID = exportCurrentViewport.ID;
                // Slots 8 and 9 hold the X and Y position text measured against the architectural
                // base line list of the export viewport.
                result[8] = Database.get_ArchiBaseLineList(viewportID).GetXPositionText(pSqitchA, 2);
                uint yViewportID = exportCurrentViewport.ID;
                result[9] = Database.get_ArchiBaseLineList(yViewportID).GetYPositionText(pSqitchA, 2);

                GC.KeepAlive(this);

                return result;
            }
            // Any other export type returns null.
            return null;
        }


        #endregion

        #region 図記号関連
        /// <summary>
        /// 図記号か
        /// </summary>
        /// <returns> 判定結果　図記号は True、図記号以外は False </returns>
        public override bool IsDesignSymbol()
        {
            // End-of-use is checked before the electric wiring symbol, so a machine that is both
            // is judged by the end-of-use rule.
            if (IsEndOfUse() == true)
            {
                //使用休止の場合は、使用休止用の判定で区別をする
                return IsDesignSymbol_EndOfUse();
            }
            if (IsElectricWireSymbol() == true)
            {
                //配線用図記号の場合は、配線用図記号用の判定で区別をする
                return IsDesignSymbol_ElectricWireSymbol();
            }
            return base.IsDesignSymbol();
        }

        /// <summary>
        /// 図記号（電気設備）か
        /// </summary>
        /// <returns>図記号（電気設備）の場合は true</returns>
        public override bool IsElectricDesignSymbol()
        {
            // Same precedence as IsDesignSymbol: the end-of-use rule first, then the wiring symbol
            // rule, then the base class.
            if (IsEndOfUse() == true)
            {
                //使用休止の場合は、使用休止用の判定で区別をする
                return IsElectricDesignSymbol_EndOfUse();
            }
            if (IsElectricWireSymbol() == true)
            {
                //配線用図記号の場合は、配線用図記号用の判定で区別をする
                return IsElectricDesignSymbol_ElectricWireSymbol();
            }
            return base.IsElectricDesignSymbol();
        }

        #endregion

        /// <summary>
        /// 保温情報を利用できるかを取得する
        /// </summary>
        public override bool EnablePropertyInsulation
        {
            // Machines always hide insulation, purpose and parts subset in the property UI; these
            // three getters return false.
            get { return false; }
        }

        /// <summary>
        /// 用途を利用できるかを取得する
        /// </summary>
        public override bool EnablePropertyPurpose
        {
            get { return false; }
        }

        /// <summary>
        /// 部品サブセットを利用できるかを取得する
        /// </summary>
        public override bool EnablePropertyPartsSubSet
        {
            get { return false; }
        }

        /// <summary>
        /// 符号サイズを利用できるかを取得する
        /// </summary>
        public override bool EnablePropertySingleScale
        {
            // Symbol size is editable only when EnablePropertySingleScaleEntity allows it (the
            // machine is not a unit chart) and the machine is not an external reference.
            get { return this.EnablePropertySingleScaleEntity && (this.IsExternal == false); }
        }

        /// <summary>
        /// シャフトで使用できるかを取得する
        /// </summary>
        public override bool EnabledShaft
        {
            get
            {
                //使用休止ではない
                return (IsEndOfUse() == false);
            }
        }

        /// <summary>
        /// 高信頼モードの色を変更できるかを返す
        /// </summary>
        public override bool EnableSetCheckModeColor
        {
            get
            {
                // Electric wiring symbols use their own rule for check mode color. Other machines
                // use the base rule.
                if (IsElectricWireSymbol() == true)
                {
                    return EnableSetCheckModeColor_ElectricWireSymbol;
                }
                return base.EnableSetCheckModeColor;
            }
        }

        /// <summary>
        /// サイズ変更の可否を取得する（継承先で、パーツ図や図記号、ユニチャートの有無で判断が変わる場合のため）
        /// </summary>
        protected override bool EnablePropertySingleScaleEntity
        {
            // Unit chart machines cannot change symbol size. Every other machine can, subject to
            // the external check above.
            get { return IsUnitChart() == false; }
        }

        /// <summary>
        /// 電気設備図記号のプリミティブを取得する
        /// </summary>
        /// <param name="drawingSurface"> 描画面 </param>
        /// <param name="dispScale"> 表示尺度 </param>
        /// <returns> プリミティブ </returns>
        public override ValleLia.Primitives.Primitives GetPrimitivesElectricDesignSymbolOfCG(IDrawingSurface drawingSurface, double dispScale)
        {
            // Only electric wiring symbols get special electric symbol primitives. All other
            // machines draw with the base primitives.
            if (IsElectricWireSymbol() == true)
            {
                return GetPrimitivesElectricDesignSymbolOfCG_ElectricWireSymbol(drawingSurface, dispScale);
            }
            return base.GetPrimitivesElectricDesignSymbolOfCG(drawingSurface, dispScale);
        }

        #region プロパティ
        /// <summary>
        /// 集計部類キー
        /// </summary>
        public override string AggregateBunruiKey
        {
            get
            {
                // The key is chosen in the order end-of-use, then electric wiring symbol, then the
                // fixed "Machine".
                if (IsEndOfUse() == true)
                {
                    return AggregateBunruiKey_EndOfUse;
                }
                if (IsElectricWireSymbol() == true)
                {
                    return AggregateBunruiKey_ElectricWireSymbol;
                }
                return "Machine";
            }
        }

        /// <summary>
        /// 集計項目キー
        /// </summary>
        public override string AggregateGroupKey
        {
            get
            {
                if (IsEndOfUse() == true)
                {
                    return AggregateGroupKey_EndOfUse;
                }
                if (IsElectricWireSymbol() == true)
                {
                    return AggregateGroupKey_ElectricWireSymbol;
                }
                //ダミーの場合
                string DummyEntityTypeName = "Facility.Machine.Dummy";
                // Dummy machines skip the parts folder lookup and use the base key.
                if (EntityTypeName == DummyEntityTypeName)
                {
                    GC.KeepAlive(this);
                    return base.AggregateGroupKey;
                }

                string result = "";
                // The key is the EntityName of the parts item's parent folder. For example, an
                // item in a folder named "AHU" gives "AHU", which IsSmokeExhaustMachine and
                // GetDordeNoData then test. A missing item, a missing folder or an empty name
                // falls back to the base key.
                PartsItem currentPartsItem = GetPartsItem();
                if (currentPartsItem != null)
                {
                    PartsFolder pfd = currentPartsItem.ParentFolder;
                    if (pfd != null)
                    {
                        result = pfd.EntityName;
                    }
                }
                if (String.IsNullOrEmpty(result))
                {
                    result = base.AggregateGroupKey;
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// 符号用マークを表示するのかを取得する
        /// </summary>
        /// <returns> 判定結果　表示する場合は True、表示しない場合は False </returns>
        public override bool IsShowSingleMark()
        {
            return true;
        }

        /// <summary>
        /// コンテナノードのワークフラグを取得する
        /// </summary>
        /// <param name="name"> 名前 </param>
        /// <returns> ワークフラグ </returns>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // The result is the base work flag in both branches.
            ContainerNode.WorkFlag workFlag = base.GetContainerNodeWorkFlag(name);
            if (workFlag == ContainerNode.WorkFlag.RemakeUnconditional)
            {
                return ContainerNode.WorkFlag.RemakeUnconditional;
            }
            else
            {
                return workFlag;
            }
        }
        /// <summary>
        /// パーツデータから図記号へのパスの取得
        /// </summary>
        /// <returns>パーツフォルダパス</returns>
        public override string GetSymbolPartsPath()
        {
            // Design symbols resolve their path through the base class. Other machines look up a
            // symbol ID in the "記号" property.
            if (IsDesignSymbol())
            {
                return base.GetSymbolPartsPath();
            }

            string DesignSymbolID = GetPropertyValue("記号");

            // An empty value or "―" means no symbol, so the path is empty. IsRealSizeSingle then
            // reports real size.
            if (string.IsNullOrEmpty(DesignSymbolID) == true)
            {
                GC.KeepAlive(this);
                return "";
            }
            else if (DesignSymbolID == "―")
            {
                GC.KeepAlive(this);
                return "";
            }
            else
            {
                // The value is tried first as a full parts ID. If that is empty, it is resolved as
                // a symbol ID within this entity type; if that also fails, the path is empty.
                PartsID designSymbolPartsID = new PartsID(DesignSymbolID);
                if (designSymbolPartsID.IsEmpty() == true)
                {
                    designSymbolPartsID = PartsID.GetSymbolPartsID(this.EntityTypeName, DesignSymbolID);
                    if (designSymbolPartsID.IsEmpty() == true)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }
                }
                string result = GetPartsLanguageSymbolPartsPath(designSymbolPartsID.FullID);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 符号は実寸かを取得する
        /// </summary>
        /// <returns>判定結果　実寸の場合は True、尺度の場合は False</returns>
        public override bool IsRealSizeSingle()
        {
            // A machine whose symbol path resolves to an empty string is drawn at real size; a
            // machine with a path is drawn to scale.
            bool result = string.IsNullOrEmpty(GetSymbolPartsPath());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// IFC出力用図記号IDを取得する
        /// </summary>
        /// <returns>図記号ID</returns>
        public override string GetIfcShapeID()
        {
            // Stays empty when there is no parts item. Otherwise the ID is the full parts ID
            // followed by "|name+value" for each parametric value, then the ReverseX flag and the
            // scale. For example, a full ID of "X" with one parametric value W=600 gives
            // "X|W600|[ReverseX]False|[Scale]1".
            string ifcShapeID = "";
            PartsItem partsItem = GetPartsItem();

            if (partsItem != null)
            {
                ifcShapeID = PartsID.FullID;

                if (partsItem.IsParametric == true)
                {
                    foreach (string valueName in partsItem.ParametricValues.Keys)
                    {
                        string value = null;
                        TryGetParametricValue(valueName, ref value);
                        ifcShapeID += "|" + valueName + value;
                    }
                }

                PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
                ifcShapeID += "|" + "[ReverseX]" + partsAlignmentInfo.ReverseX;
                ifcShapeID += "|" + "[Scale]" + partsAlignmentInfo.Scale;
            }
            GC.KeepAlive(this);

            return ifcShapeID;
        }

        /// <summary>
        /// 符号のリンクアイテム点が使用できるかを返す
        /// </summary>
        /// <returns>常に True</returns>
        public override bool CanSingleChainedItemPoint()
        {
            return true;
        }
        /// <summary>
        /// 静圧計算結果を取得する
        /// </summary>
        /// <param name="node"> 着目ノード </param>
        /// <param name="beforeNode"> 着目ノードの上流側ノード </param>
        /// <param name="nextNode"> 着目ノードの下流側ノード </param>
        /// <param name="reverseFlow"> 逆流指定 </param>
        /// <param name="results"> 静圧計算結果 </param>
        /// <returns>判定結果　成功は True、失敗は False </returns>
        public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode,
            ContainerNode nextNode, bool reverseFlow, StaticPressureResults results)
        {
            // The base call fills results but its return value is ignored. The result is then
            // marked as a single object, with both rubber points at the median of its bounding
            // box, and true is always returned.
            base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);
            results.ObjectType = StaticPressureResults.ObjectTypes.Single;
            Box bx = results.BoundingBox;
            Point bMed = bx.Median;

            results.SetRubberPointForNoResult(bMed, bMed);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// リンクアイテムを延長して作成する
        /// </summary>
        /// <param name="point">座標値</param>
        /// <param name="vector">ベクトル値</param>
        /// <returns>生成した値</returns>
        public override short FindAndCreateChainedItem(Point point, Point vector)
        {
            // Extending a chained item is handled entirely by UpdateExtendChainedItem, and its
            // short result is passed through.
            return UpdateExtendChainedItem(point, vector);
        }

        /// <summary>
        /// リンクアイテムを延長にできるかを返す
        /// </summary>
        /// <returns>Trueにて延長にできます、Falseにて延長にはできません</returns>
        public override bool CanExtendChainedItem()
        {
            return true;
        }


        /// <summary>
        /// 描画面で符号表示の場合にリンクアイテムを延長にできるかを返す
        /// </summary>
        /// <returns>Trueにて延長にできます、Falseにて延長にはできません</returns>
        public override bool CanExtendChainedItem(IDrawingSurface drawingSurface)
        {
            // With a drawing surface, extension is allowed only where the machine shows as a
            // symbol in that viewport. With no surface, it is always allowed.
            if (drawingSurface != null)
            {
                bool result = IsSingle(drawingSurface.ViewportID);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// 符号図形があるかを取得する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>判定結果　符号図形がある場合は True、ない場合は False </returns>
        public override bool HaveSinglePrimitives(IDrawingSurface drawingSurface)
        {
            // Surfaces that cannot depict a symbol have no symbol drawing at all.
            if (this.canSingleDepiction(drawingSurface) == false)
            {
                return false;
            }
            PartsItem symbolPartsItem = GetSymbolPartsItem();
            if (symbolPartsItem == null)
            {
                // Without a symbol parts item, a parts item that has a symbol counts only when the
                // surface transform keeps the Z vector parallel to Z. A null surface gives false.
                PartsItem partsItem = GetPartsItem();
                if (partsItem != null && partsItem.IsSingleExist == true)
                {
                    if (drawingSurface != null)
                    {
                        Point v = Point.ZVector;
                        Matrix tF = drawingSurface.TransformMatrix;
                        Point vZ = Point.ZVector * tF;
                        if (vZ.IsParallel(v) == true)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    return false;
                }
                return false;
            }
            PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
            ValleLia.Primitives.Primitives primitives = symbolPartsItem.GetPrimitives(partsAlignmentInfo, ValueParameter,
                drawingSurface, false);
            // Subscript primitives are excluded from the count. For example, 3 primitives of which
            // 3 are subscripts gives false.
            if (primitives != null && (primitives.Count - SymbolSubScriptCount) > 0)
            {
                //添字以外のプリミティブがある
                return true;
            }
            return false;
        }

        #region 符号関係
        /// <summary>
        /// 図記号の基準サイズを取得する（図記号パーツアイテムから算出）
        /// </summary>
        /// <returns> 算出結果　基準サイズ </returns>
        public override double GetSymbolBaseSize()
        {
            // Each base size is calculated from the symbol parts item, on its own axis where one
            // is named.
            return GetSymbolSizeBaseBySymbolPartsItem();
        }

        /// <summary>
        /// 図記号のX軸方向基準サイズを取得する（図記号パーツアイテムから算出）
        /// </summary>
        /// <returns> 算出結果　X軸方向基準サイズ </returns>
        public override double GetSymbolBaseSizeX()
        {
            return GetSymbolSizeBaseBySymbolPartsItemX();
        }

        /// <summary>
        /// 図記号のY軸方向基準サイズを取得する（図記号パーツアイテムから算出）
        /// </summary>
        /// <returns> 算出結果　Y軸方向基準サイズ </returns>
        public override double GetSymbolBaseSizeY()
        {
            return GetSymbolSizeBaseBySymbolPartsItemY();
        }

        /// <summary>
        /// 図記号のZ軸方向基準サイズを取得する（図記号パーツアイテムから算出）
        /// </summary>
        /// <returns> 算出結果　Z軸方向基準サイズ </returns>
        public override double GetSymbolBaseSizeZ()
        {
            return GetSymbolSizeBaseBySymbolPartsItemZ();
        }

        /// <summary>
        /// 図記号図形　高さ比率を取得する
        /// </summary>
        /// <param name="viewScale"> 図面縮尺 </param>
        /// <returns> 算出結果　図記号高さ比率 </returns>
        public override double GetSymbolRatioByViewScale(double viewScale)
        {
            // The ratio for the requested view scale comes from the primary ratio object, which
            // the constructor always creates.
            double result = this.symbolRatioByViewScale.GetSymbolRatio(viewScale);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 図記号図形　X軸方向高さ比率を取得する
        /// </summary>
        /// <param name="viewScale"> 図面縮尺 </param>
        /// <returns> 算出結果　図記号X軸方向高さ比率 </returns>
        public override double GetSymbolRatioByViewScaleW(double viewScale)
        {
            // The W ratio is the same as the primary ratio, matching the SymbolRatioByViewScaleW
            // alias.
            return GetSymbolRatioByViewScale(viewScale);
        }

        /// <summary>
        /// 図記号図形　Y軸方向高さ比率を取得する
        /// </summary>
        /// <param name="viewScale"> 図面縮尺 </param>
        /// <returns> 算出結果　図記号Y軸方向高さ比率 </returns>
        public override double GetSymbolRatioByViewScaleH(double viewScale)
        {
            double result;
            // When no Y ratio object exists, the default ratio for the view scale is used,
            // matching the default instance the SymbolRatioByViewScaleH getter returns.
            if (this.symbolRatioByViewScaleH != null)
            {
                result = this.symbolRatioByViewScaleH.GetSymbolRatio(viewScale);
            }
            else
            {
                result = SymbolRatioByViewScale.GetDefaultSymbolRatio(viewScale);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 符号集約キーを取得する
        /// </summary>
        /// <returns> 符号集約キー </returns>
        public override string GetSymbolScaleKey()
        {
            // Every machine shares the same symbol scale key, so all machines are grouped together
            // for symbol sizing.
            return "機器";
        }
        #endregion

        /// <summary>
        /// 符号図形の配置情報を取得する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="dispScale">表示尺度、-1で未指定</param>
        /// <returns>配置情報</returns>
        public override PartsAlignmentInfo GetSinglePartsAlignmentInfo(IDrawingSurface drawingSurface, double dispScale)
        {
            // The scale starts as the surface's TransformScale. On Paper and ViewFloor surfaces, a
            // dispScale other than -1 replaces it with 1/dispScale; for example, 100 gives 0.01.
            double transformScale = drawingSurface.TransformScale;
            if (drawingSurface.Type == DrawingSurfaceType.Paper ||
                drawingSurface.Type == DrawingSurfaceType.ViewFloor)
            {
                //引数の値を有効にする
                if (dispScale != -1.0f)
                {
                    transformScale = 1.0f / dispScale;
                }
            }
            PartsAlignmentInfo result;
            // The per-viewport symbol scale is multiplied by the entity-wide SingleScale.
            double currentScale = get_SingleScale(drawingSurface.ViewportID) * SingleScale;

            result = new PartsAlignmentInfo();
            // With top/bottom plane display, the alignment comes from
            // GetSinglePlaneDispPartsAlignmentInfo instead of the machine's own
            // PartsAlignmentInfo.
            if (SinglePlaneDisp == true)
            {
                result = GetSinglePlaneDispPartsAlignmentInfo(drawingSurface);
            }
            else
            {
                result = PartsAlignmentInfo;
            }
            // Design symbols have their direction vector rotated about the alignment normal by
            // DesignSymbolRotateAngle.
            if (IsDesignSymbol() == true)
            {
                //図記号回転角度で回転
                Matrix m = Matrix.RotationV(result.Normal, DesignSymbolRotateAngle);
                result.Vector *= m;
            }

            double baseScale = result.Scale;
            double scaleXV = 1;
            double scaleYV = 1;
            double scaleZV = 1;
            // In paper mode, symbolScale is the inverse of transformScale (for example, 0.01 gives
            // 100). With per-axis sizing, the three axis ratios are used and baseScale is reset to
            // 1. Otherwise one uniform ratio becomes baseScale.
            if (SinglePaperMode == true)
            {
                double symbolScale = 1.0f / transformScale;
                if (EnablePropertySingleSizeAxis == true)
                {
                    scaleXV = GetSymbolRatioByViewScaleX(symbolScale);
                    scaleYV = GetSymbolRatioByViewScaleY(symbolScale);
                    scaleZV = GetSymbolRatioByViewScaleZ(symbolScale);
                    baseScale = 1;
                }
                else
                {
                    baseScale = GetSymbolRatioByViewScale(symbolScale);
                }
            }
            // For example, a uniform ratio r, a viewport scale of 2 and a SingleScale of 1 give
            // Scale = 2r here, before the paper-mode factor below.
            result.Scale = baseScale * currentScale;
            result.ScaleX = SingleScaleX * scaleXV;
            result.ScaleY = SingleScaleY * scaleYV;
            result.ScaleZ = SingleScaleZ * scaleZV;

            uint baseViewportID = drawingSurface.BaseViewportID;
            // The offset is looked up for the surface's base viewport and converted to model units
            // with the same transformScale, then added to the placement point.
            Point singleOffset = this.GetSingleOffsetToModel(baseViewportID, transformScale);
            result.Point += singleOffset;

            if (this.SinglePaperMode == true)
            {
                // Paper mode also multiplies Scale by SingleBaseScale / transformScale. With
                // transformScale 0.01, that factor is 100 × SingleBaseScale.
                double symbolBaseScale = this.SingleBaseScale / transformScale;
                result.Scale *= symbolBaseScale;
            }

            return result;
        }

        /// <summary>
        /// 図記号の接続口トラッカーを追加する
        /// </summary>
        /// <param name="trackers">トラッカー</param>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="makePipeDcut">配管用を作成するか</param>
        /// <param name="makeElectric3D">電気3D用を作成するか</param>
        /// <param name="makeElectricWiring">電気配線用を作成するか</param>
        public override void AddDesignSymbolPortTrackers(Trackers trackers, IDrawingSurface drawingSurface,
            bool makePipeDcut, bool makeElectric3D, bool makeElectricWiring)
        {
            // Port trackers follow the same precedence: end-of-use first, then electric wiring
            // symbol, and each case returns without reaching the base class.
            if (IsEndOfUse() == true)
            {
                AddDesignSymbolPortTrackers_EndOfUse(trackers, drawingSurface, makePipeDcut, makeElectric3D, makeElectricWiring);
                return;
            }
            if (IsElectricWireSymbol() == true)
            {
                AddDesignSymbolPortTrackers_ElectricWireSymbol(trackers, drawingSurface, makePipeDcut, makeElectric3D, makeElectricWiring);
                return;
            }
            //それ以外の場合は、基底クラスを呼ぶ
            base.AddDesignSymbolPortTrackers(trackers, drawingSurface, makePipeDcut, makeElectric3D, makeElectricWiring);
        }
    }
}
