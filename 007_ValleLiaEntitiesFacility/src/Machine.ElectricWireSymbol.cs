/*
 * Gives the Machine entity its electric-wire-symbol behavior: properties that read and edit the
 * symbol's data, a routine that fits a height-change symbol to the wires linked to it, relinking
 * of wire ends, trackers for starting wiring, and aggregation rows. Every getter reads through
 * GetElectricWireSymbolData, which returns a copy or a fresh default. Every setter compares with
 * the current value and calls Backup only when the value differs. It then creates the
 * electricWireSymbolData field on first write and changes that field in place. Heights are stored
 * as lengths relative to BasePoint.Z, so moving the base point shifts the reported upper and lower
 * heights unless they are set again afterward. The aggregation method builds one common row and
 * then fans it out by zone and by wiring material.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PrimitivePoint = ValleLia.Primitives.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 器具クラス
    /// </summary>
    public partial class Machine : FacilityEntity, IModifyOnAxis, IModifyRectangleEdge, IMachineParamChange, IModifyPieceRotate, IMeasure,
                                   IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustMachine, IDesignSymbolRotateAngle
    {
        #region 電線関連プロパティ

        /// <summary>
        /// 電線図記号の矢印方向を取得／設定する。
        /// </summary>
        public ElectricWireSymbolData.ArrowDirectionType ElectricWireSymbolArrowDirType
        {
            // The getter works on a copy from GetElectricWireSymbolData, so a machine without
            // stored data reports the direction of a new default ElectricWireSymbolData.
            get
            {
                ElectricWireSymbolData.ArrowDirectionType value = this.GetElectricWireSymbolData().ArrowDirType;
                GC.KeepAlive(this);
                return value;
            }
            // Assigning the current direction does nothing and calls no Backup; the data object is
            // created lazily on the first real change and edited in place from then on.
            set
            {
                if(this.ElectricWireSymbolArrowDirType != value)
                {
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ArrowDirType = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 電線図記号の上側長さを取得／設定する。
        /// </summary>
        public double ElectricWireSymbolUpperHeight
        {
            // The upper height is absolute: the stored UpperLength plus BasePoint.Z. For example,
            // Z 1000 with UpperLength 500 reads as 1500.
            get
            {
                ElectricWireSymbolData data = GetElectricWireSymbolData();

                return data.UpperLength + this.BasePoint.Z;
            }
            set
            {
                // The change test is tolerance-based through Calc.IsNearZero, so a value within
                // that tolerance of the current height is ignored.
                if(Calc.IsNearZero(this.ElectricWireSymbolUpperHeight - value) == false)
                {
                    // 下端長さが上端長さを超えていたら設定不可
                    Point bp = this.BasePoint;
                    // A target below the base point would need a negative UpperLength, so it is
                    // dropped without Backup. With Z 1000, setting 900 does nothing, while setting
                    // 1500 stores UpperLength 500.
                    if(bp.Z > value)
                    {
                        return;
                    }
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    bp = this.BasePoint;
                    // Only the offset from the base point is stored, so a later BasePoint move
                    // carries the upper end with it.
                    this.electricWireSymbolData.UpperLength = value - bp.Z;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 電線図記号の下側長さを取得／設定する。
        /// </summary>
        public double ElectricWireSymbolLowerHeight
        {
            get
            {
                ElectricWireSymbolData data = GetElectricWireSymbolData();

                // The lower height is absolute: BasePoint.Z minus the stored LowerLength. For
                // example, Z 1000 with LowerLength 800 reads as 200.
                double value = this.BasePoint.Z - data.LowerLength;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                if(Calc.IsNearZero(this.ElectricWireSymbolLowerHeight - value) == false)
                {
                    // 上端長さよりも下がったら設定不可
                    Point bp = this.BasePoint;
                    // A target above the base point would need a negative LowerLength, so it is
                    // ignored without Backup. With Z 1000, setting 1200 does nothing, while
                    // setting 200 stores LowerLength 800.
                    if(bp.Z < value)
                    {
                        return;
                    }
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    bp = this.BasePoint;
                    // As with the upper end, only the distance below the base point is kept, so
                    // moving BasePoint moves the lower end too.
                    this.electricWireSymbolData.LowerLength = bp.Z - value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 電線図記号の矢印角度を取得／設定する。
        /// ※ID:0 = 上端の矢印角度、1 = 下端の矢印角度
        /// </summary>
        /// <param name="id">ArrowAngles配列のインデックス</param>
        /// <returns>角度</returns>
        [System.Runtime.CompilerServices.IndexerName("ElectricWireSymbolArrowAngle")]
        public double this[uint id]
        {
            // Reads from a copy, so a machine without data gets the angle of a default
            // ElectricWireSymbolData for that id.
            get
            {
                double value = GetElectricWireSymbolData()[id];
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The id is passed straight to the data's own indexer, which decides what an id
                // other than 0 or 1 does; equality is tolerance-based through Calc.IsNearZero.
                if(Calc.IsNearZero(this[id] - value) == false)
                {
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData[id] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記：配管・配線ID
        /// </summary>
        public uint ElectricWireSymbolArticleMarkInfoID
        {
            get
            {
                // A machine that is not an electric wire symbol reports 0 regardless of any stored
                // data, which also makes the setter treat 0 as no change for it.
                if(IsElectricWireSymbol() == false)
                {
                    return 0;
                }
                uint id = GetElectricWireSymbolData().ArticleMarkInfoID;
                GC.KeepAlive(this);
                return id;
            }
            set
            {
                // The comparison goes through the getter. On a machine that is not an electric
                // wire symbol, any nonzero value therefore counts as a change and is stored, even
                // though the getter keeps reporting 0.
                if(value != this.ElectricWireSymbolArticleMarkInfoID)
                {
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ArticleMarkInfoID = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記：配管・配線ID（プロパティ用）
        /// </summary>
        public uint ElectricWireSymbolArticleMarkInfoIDByProperty
        {
            set
            {
                // Setter used for property editing: besides the ID it copies the construction
                // division and a detail from the matching ArticleMarkSetting entry.
                if(value != this.ElectricWireSymbolArticleMarkInfoID)
                {
                    Backup();

                    // The ID is re-read through the getter after assignment, so on a machine that
                    // is not an electric wire symbol it reads 0 and the copy below is skipped.
                    this.ElectricWireSymbolArticleMarkInfoID = value;
                    // The copy happens only for a nonzero ID whose entry exists in
                    // ArticleMarkSetting.Infos; otherwise the previous construction division and
                    // detail stay as they were.
                    if(this.ElectricWireSymbolArticleMarkInfoID != 0 && ReferenceEquals(this.ArticleMarkSetting.Infos[this.ElectricWireSymbolArticleMarkInfoID], null) == false)
                    {
                        if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                        {
                            this.electricWireSymbolData = new ElectricWireSymbolData();
                        }

                        this.electricWireSymbolData.ConstructDivisionID = this.ArticleMarkSetting.Infos[this.ElectricWireSymbolArticleMarkInfoID].ConstructionID;
                        // The detail is stored as a Clone rather than as the setting entry's own
                        // instance.
                        this.electricWireSymbolData.ArticleMarkDetail = this.ArticleMarkSetting.Infos[this.ElectricWireSymbolArticleMarkInfoID].Detail.Clone();
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記：配線から空配管への変更
        /// </summary>
        public bool ElectricWireSymbolArticleMarkEmptyPlumbing
        {
            get
            {
                // Like the other article-mark getters, a machine that is not an electric wire
                // symbol gets a neutral value, false here, instead of the stored one.
                if(IsElectricWireSymbol() == false)
                {
                    return false;
                }
                bool value = GetElectricWireSymbolData().ArticleMarkEmptyPlumbing;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                if(value != this.ElectricWireSymbolArticleMarkEmptyPlumbing)
                {
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ArticleMarkEmptyPlumbing = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記：配線数
        /// </summary>
        public short[] ElectricWireSymbolArticleMarkPowerLines
        {
            get
            {
                // Returns null for a machine that is not an electric wire symbol, so callers must
                // handle a null array.
                if(IsElectricWireSymbol() == false)
                {
                    return null;
                }
                short[] lines = GetElectricWireSymbolData().ArticleMarkPowerLines;
                GC.KeepAlive(this);
                return lines;
            }
            set
            {
                // とりあえず都度変更OFFにする(数値の違い診るのが重い)
                if(this.ElectricWireSymbolArticleMarkPowerLines != value)
                {
                    // The test above compares array references, not contents. Assigning a new
                    // array with the same numbers still calls Backup and replaces the stored
                    // array.
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ArticleMarkPowerLines = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記：接地線数
        /// </summary>
        public short[] ElectricWireSymbolArticleMarkEarthLines
        {
            get
            {
                if(IsElectricWireSymbol() == false)
                {
                    return null;
                }
                short[] lines = GetElectricWireSymbolData().ArticleMarkEarthLines;
                GC.KeepAlive(this);
                return lines;
            }
            set
            {
                // とりあえず都度変更OFFにする(数値の違い診るのが重い)
                if(this.ElectricWireSymbolArticleMarkEarthLines != value)
                {
                    // Same reference-based change test as the power lines: any different array
                    // instance is treated as a change.
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ArticleMarkEarthLines = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記：付記
        /// </summary>
        public string ElectricWireSymbolArticleMarkSubScript
        {
            get
            {
                if(IsElectricWireSymbol() == false)
                {
                    // Returns an empty string rather than null for a machine that is not an
                    // electric wire symbol.
                    return string.Empty;
                }
                string sub = GetElectricWireSymbolData().ArticleMarkSubScript;
                GC.KeepAlive(this);
                return sub;
            }
            set
            {
                // Strings compare by value, so assigning identical text causes no Backup.
                if(this.ElectricWireSymbolArticleMarkSubScript != value)
                {
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ArticleMarkSubScript = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記の配管・配線情報をディープコピーした結果を返します。
        /// </summary>
        public ArticleMarkDetail ElectricWireSymbolArticleMarkDetail
        {
            get
            {
                // Returns null for a machine that is not an electric wire symbol; otherwise the
                // detail comes from the copy made by GetElectricWireSymbolData.
                if(IsElectricWireSymbol() == false)
                {
                    return null;
                }
                ArticleMarkDetail composition = GetElectricWireSymbolData().ArticleMarkDetail;
                GC.KeepAlive(this);
                return composition;
            }
            set
            {
                // A non-symbol returns null here, so this comparison must accept null on either
                // side.
                if(object.Equals(this.ElectricWireSymbolArticleMarkDetail, value) == false)
                {
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ArticleMarkDetail = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 物記：工事区分IDを取得／設定する。
        /// </summary>
        public uint ElectricWireSymbolConstructDivisionID
        {
            get
            {
                if(IsElectricWireSymbol() == false)
                {
                    // Reports 0 for a machine that is not an electric wire symbol, which
                    // GetAggregateData then resolves to the unset division name.
                    return 0;
                }
                uint value = GetElectricWireSymbolData().ConstructDivisionID;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // For a machine that is not an electric wire symbol the getter reads 0, so setting
                // 0 there does nothing, while any other value is written to the data.
                if(this.ElectricWireSymbolConstructDivisionID != value)
                {
                    Backup();

                    if(ReferenceEquals(this.electricWireSymbolData, null) == true)
                    {
                        this.electricWireSymbolData = new ElectricWireSymbolData();
                    }

                    this.electricWireSymbolData.ConstructDivisionID = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 集計用の分類キーを取得する。
        /// </summary>
        /// <remarks>
        /// このプロパティをオーバーライドすると、集計機能を拡張できる。
        /// </remarks>
        public string AggregateBunruiKey_ElectricWireSymbol
        {
            get
            {
                // Fixed key; GetAggregateData combines it with the group key below to build the
                // AssortGroup name.
                return "Electric";
            }
        }

        /// <summary>
        /// 集計用の集計キーを取得する。
        /// </summary>
        /// <remarks>
        /// このプロパティをオーバーライドすると、集計機能を拡張できる。
        /// </remarks>
        public string AggregateGroupKey_ElectricWireSymbol
        {
            get
            {
                // Fixed key copied into every aggregation row's GroupKey. The early filter in
                // GetAggregateData checks AggregateGroupKey rather than this value.
                return "ElWire";
            }
        }

        /// <summary>
        /// ツールチップ表示メッセージを取得する。
        /// </summary>
        /// <remarks>
        /// ツールチップビューの表示項目に追加する形で呼ばれる。
        /// </remarks>
        public string ToolTipMessage_ElectricWireSymbol
        {
            get
            {
                // Builds an optional name line followed by a floor-relative range. With info name
                // "X", floor "1FL", lower text "-300mm" and upper text "1200mm" the result is
                // "X\n1FL-300～1FL+1200".
                string message = "";

                uint articleMarkInfoID = this.ElectricWireSymbolArticleMarkInfoID;
                // The name line is added only when the symbol has a nonzero article mark ID with
                // an existing setting entry.
                if(articleMarkInfoID != 0 && ReferenceEquals(this.ArticleMarkSetting.Infos[articleMarkInfoID], null) == false)
                {
                    message = this.ArticleMarkSetting.Infos[articleMarkInfoID].Name + "\n"; // 文字列内であれば改行（\r\nも可）
                }

                PropertyInfo baseFloorNamePropertyInfo = Application.PropertyInfos["Route.BaseFloorName"];
                string baseFloorName = this.GetPropertyText(baseFloorNamePropertyInfo);
                PropertyInfo lowerHeightPropertyInfo = Application.PropertyInfos["Route.ElectricWireSymbolLowerHeight"];
                // Heights come from the formatted property text with "mm" removed, so they carry
                // whatever formatting GetPropertyText applies rather than the raw doubles.
                string lowerHeight = this.GetPropertyText(lowerHeightPropertyInfo).Replace("mm", "");

                // Negative text already starts with a minus sign, so a plus is added only for zero
                // or positive values: "-300" gives "1FL-300" and "1200" gives "1FL+1200".
                if(StringConvert.ToDouble(lowerHeight) >= 0)
                {
                    message += baseFloorName + "+" + lowerHeight;
                }
                else
                {
                    message += baseFloorName + lowerHeight;
                }

                message += "～";

                PropertyInfo upperHeightPropertyInfo = Application.PropertyInfos["Route.ElectricWireSymbolUpperHeight"];
                string upperHeight = this.GetPropertyText(upperHeightPropertyInfo).Replace("mm", "");
                // The upper end follows the same sign rule as the lower end; the two are joined by
                // the "～" added just above.
                if(StringConvert.ToDouble(upperHeight) >= 0)
                {
                    message += baseFloorName + "+" + upperHeight;
                }
                else
                {
                    message += baseFloorName + upperHeight;
                }

                return message;
            }
        }

        #endregion

        #region 全エンティティ共通メソッド - 属性値

        /// <summary>
        /// 編集中の電線図記号情報で編集できる情報を返します。
        /// </summary>
        private ElectricWireSymbolData GetElectricWireSymbolData()
        {
            // 選択中で編集できる情報を確保しておく
            ElectricWireSymbolData data = this.electricWireSymbolData;
            // With no stored data a fresh default is returned, so getters never see null. It is
            // not stored, so reads never create the field.
            if(ReferenceEquals(data, null) == true)
            {
                return new ElectricWireSymbolData();
            }
            // A clone is returned, so changing the result never changes the machine. Setters must
            // write to electricWireSymbolData directly, as every setter in this class does.
            ElectricWireSymbolData ret = data.Clone();
            GC.KeepAlive(this);
            return ret;
        }

        #endregion

        #region 電線関連メソッド

        /// <summary>
        /// 電線図記号を初期化する。
        /// </summary>
        /// <param name="symbolType">電線図記号の種別</param>
        /// <param name="baseType">基部形状</param>
        /// <param name="arrowDirType">矢印方向</param>
        public void InitElectricWireSymbol(ElectricWireSymbolData.SymbolShapeType symbolType, ElectricWireSymbolData.BaseShapeType baseType, ElectricWireSymbolData.ArrowDirectionType arrowDirType)
        {
            // The arrow direction goes through its property setter, so it is only written, with a
            // Backup, when it differs from the current value.
            this.ElectricWireSymbolType = symbolType;
            this.ElectricWireSymbolBaseType = baseType;
            this.ElectricWireSymbolArrowDirType = arrowDirType;
            // 名称の設定
            string machineName;
            // The name is chosen from the symbolType argument. Up, down and up-down each have a
            // translation key, and every other type falls back to the height-change name.
            if(IsElectricWireSymbolUp(symbolType) == true)
            {
                machineName = GetPartsIDLanguageTranslateText("Facility.Machine.ElectricWireSymbolUp");
            }
            else if(IsElectricWireSymbolDn(symbolType) == true)
            {
                machineName = GetPartsIDLanguageTranslateText("Facility.Machine.ElectricWireSymbolDn");
            }
            else if(IsElectricWireSymbolUpDn(symbolType) == true)
            {
                machineName = GetPartsIDLanguageTranslateText("Facility.Machine.ElectricWireSymbolUpDn");
            }
            else
            {
                machineName = GetPartsIDLanguageTranslateText("Facility.Machine.ElectricWireSymbolHeightChange");
            }

            // 名称 gets the plain name, while the same text, extended for double-circle bases,
            // becomes 型番.
            this.SetPropertyValue("名称", machineName);

            // 型番の設定
            if(baseType == ElectricWireSymbolData.BaseShapeType.DoubleCircle
               || baseType == ElectricWireSymbolData.BaseShapeType.TwoDoubleCircle)
            {
                // Only DoubleCircle and TwoDoubleCircle bases append the double-circle suffix;
                // with other bases the model number equals the name.
                machineName += GetPartsIDLanguageTranslateText("Facility.Machine.ElectricWireSymbolDoubleCircle");

            }

            this.SetPropertyValue("型番", machineName);

        }
        
        /// <summary>
        /// 高さ変更記号の上下を更新する。
        /// </summary>
        public void UpdateHeightChangeSymbol()
        {
            // ハートチェンジ記号以外は対象外
            if(IsHeightChangeSymbol() == false)
            {
                return;
            }
            // 図記号リンクリストの全ての図記号に繋がっている電線が対象
            List<ElectricWire> wires = new List<ElectricWire>();
            // Every linked entity id is looked up; ids with no entity and entities that are not
            // ElectricWire are skipped.
            List<uint> links = this.GetLinkedList();
            foreach(uint id in links)
            {
                DbEntity entity = this.FindEntity(id);
                if(ReferenceEquals(entity, null) == false)
                {
                    // 電線であれば
                    if(entity is ElectricWire wire)
                    {
                        // 高さ昇順で挿入する
                        double height = wire.BasePoint.Z;
                        // Insertion sort on BasePoint.Z. The scan stops at the first wire strictly
                        // higher, so wires at equal height keep their link order; heights 300,
                        // 2700, 300 end as 300, 300, 2700.
                        int index = 0;
                        for(;index < wires.Count;index++)
                        {
                            if(wires[index].BasePoint.Z > height)
                            {
                                break; // ここに挿入したい
                            }
                        }
                        wires.Insert(index, wire);
                    }
                }
            }
            // With two or more wires, the lowest and highest define the span and any wires in
            // between are ignored.
            if(wires.Count >= 2)
            {
                // 上側はリストの最後にある電線
                ElectricWire upWire = wires[wires.Count - 1];
                // 下側はリストの先頭にある電線
                ElectricWire dnWire = wires[0];
                // 床は上側の電線に合わせる
                this.BaseFloorName = upWire.BaseFloorName;
                // 高さは上側の電線に合わせる
                this.BasePoint = new Point(this.BasePoint.X, this.BasePoint.Y, upWire.BasePoint.Z);
                // 上下の高さ設定
                this.ElectricWireSymbolUpperHeight = upWire.BasePoint.Z;
                // The base point is moved before the heights are set. Both heights are stored
                // relative to BasePoint.Z, and the setters reject an upper end below it or a lower
                // end above it. With wires at 300 and 2700, the base goes to 2700, UpperLength
                // becomes 0 and LowerLength 2400.
                this.ElectricWireSymbolLowerHeight = dnWire.BasePoint.Z;
            }
            else if(wires.Count >= 1)
            {
                // With a single wire, the end it is nearer to follows it; equal distances pick the
                // upper end.
                ElectricWire wire = wires[0];
                double upDistance = System.Math.Abs(wire.BasePoint.Z - this.ElectricWireSymbolUpperHeight);
                double dnDistance = System.Math.Abs(wire.BasePoint.Z - this.ElectricWireSymbolLowerHeight);
                if(upDistance <= dnDistance)
                {
                    // 電線の高さに器具図記号を移動させ、上端を電線に合わせる
                    double height = this.ElectricWireSymbolLowerHeight;
                    // The old lower height is captured before the base moves, because it reads
                    // relative to BasePoint.Z and would otherwise shift. Example: base 1000, lower
                    // 0, wire at 1500. The base moves to 1500, the upper height becomes 1500, and
                    // the lower height is set back to 0, giving LowerLength 1500.
                    this.BaseFloorName = wire.BaseFloorName;
                    this.BasePoint = new Point(this.BasePoint.X, this.BasePoint.Y, wire.BasePoint.Z);
                    this.ElectricWireSymbolUpperHeight = wire.BasePoint.Z;
                    // 上だけ移動させているため、下側はもとの高さに調整しておく
                    this.ElectricWireSymbolLowerHeight = height;
                }
                else
                {
                    // 器具図記号は移動せず、下端のみ電線に合わせる
                    this.BaseFloorName = wire.BaseFloorName;
                    // Only the lower end follows the wire here, and the base point stays put. The
                    // lower setter ignores a wire height above the current BasePoint.Z.
                    this.ElectricWireSymbolLowerHeight = wire.BasePoint.Z;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電線図記号の２重丸タイプの種別に応じて、配線している電線と繋がる結合点情報を入れ替える。
        /// </summary>
        /// <param name="wire">電線図記号非接続側の電線</param>
        public void UpdateLinkageItemsByElectricWireSymbolBaseType(ElectricWire wire)
        {
            // 電線図記号の　かつ　データがある器具図記号の場合のみ
            if(IsElectricWireSymbol() == false || ReferenceEquals(this.ElectricWireSymbolData, null) == true)
            {
                // Exits unless this machine is an electric wire symbol with data. Only
                // LowerToUpper symbols whose base is not a two-circle shape get past the checks
                // below.
                return;
            }
            // 下から上への記号のみ対象
            if(this.ElectricWireSymbolData.SymbolType != ElectricWireSymbolData.SymbolShapeType.LowerToUpper)
            {
                return;
            }
            // 基部形状が２重丸の場合は対象外
            if(this.ElectricWireSymbolData.IsTwoCircles() == false)
            {
                // Each linkage item of the wire that points at this machine through a port other
                // than the base-point port is redirected to the base-point port.
                foreach(LinkageItem item in ((DbEntity)wire).GetLinkageItems())
                {
                    // この器具への参照で、基準点以外の結合点の情報
                    if(item.ID == this.ID && item.Parameter1 != "BasePoint(DesignSymbolConnectingPortElectric)")
                    {
                        // The item name decides which end is relinked: "WireStartPoint" relinks
                        // Points[0], and any other name relinks the last point.
                        if(item.Name == "WireStartPoint")
                        {
                            // 電線始点の参照情報であれば基準点の情報へ切替
                            wire.AddSymbolLinkageItemNoRevision(true, this, "BasePoint(DesignSymbolConnectingPortElectric)");
                            Point prim = wire.Points[0];
                            // After relinking, that same end point is passed to
                            // AdjustPointBySymbolReplaced with the matching start/end flag.
                            wire.AdjustPointBySymbolReplaced(true, prim);
                        }
                        else
                        {
                            // 電線終点であれば基準点の情報へ切替
                            wire.AddSymbolLinkageItemNoRevision(false, this, "BasePoint(DesignSymbolConnectingPortElectric)");
                            int index = wire.Points.Count - 1;
                            Point prim = wire.Points[index];
                            wire.AdjustPointBySymbolReplaced(false, prim);
                        }
                    }
                }
            }
        }

        #endregion

        #region 住設器具表示メソッド

        /// <summary>
        /// 作画シンボル図形を取得する。
        /// </summary>
        /// <param name="drawingSurface">IDrawingSurface</param>
        /// <param name="dispScale">表示倍率</param>
        /// <returns>Primitivesオブジェクトを返します。</returns>
        public ValleLia.Primitives.Primitives GetPrimitivesElectricDesignSymbolOfCG_ElectricWireSymbol(IDrawingSurface drawingSurface, double dispScale)
        {
            // Drawing delegates straight to GetPrimitives with the same arguments.
            return this.GetPrimitives(drawingSurface, dispScale);
        }

        /// <summary>
        /// 作画シンボルであるかどうか。
        /// </summary>        
        /// <returns>
        /// true = 作画シンボルである
        /// </returns>
        public bool IsDesignSymbol_ElectricWireSymbol()
        {
            // Reports false for the general design-symbol test, while the electric design-symbol
            // test below reports true.
            return false;
        }

        /// <summary>
        /// 電気作画シンボルであるかどうか
        /// </summary>
        /// <returns>
        /// true = 電気作画シンボルである
        /// </returns>
        public bool IsElectricDesignSymbol_ElectricWireSymbol()
        {
            return true;
        }

        #endregion

        #region チェックモードプロパティ

        /// <summary>
        /// チェックモードの色設定を行うかどうかを取得する。
        /// </summary>
        /// <remarks>
        /// ゾーンチェック時、シャフトでは色設定を行い、器具デフォルト層では色設定を行わない。
        /// </remarks>
        public bool EnableSetCheckModeColor_ElectricWireSymbol
        {
            get
            {
                // Shaft symbols drop check-mode coloring only in floor check mode, and other
                // machines only in zone check mode; every other case returns true.
                if(this.IsShaft == true)
                {
                    if(this.CheckModeSetting.IsFloorCheckMode() == true)
                    {
                        return false;
                    }
                }
                else
                {
                    if(this.CheckModeSetting.IsZoneCheckMode() == true)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #endregion

        #region 住設器具トラッカ設定メソッド

        /// <summary>
        /// 配線開始用トラッカを追加する。
        /// </summary>
        /// <param name="trackers">Trackersオブジェクト</param>
        /// <param name="drawingSurface">IDrawingSurface</param>
        /// <param name="makePipeDcut">配管デーカット済みかどうか</param>
        /// <param name="makeElectric3D">電気の場合の3D図面作成の有無</param>
        /// <param name="makeElectricWiring">器具図記号以外の配線済み図記号があるかどうか</param>
        public void AddDesignSymbolPortTrackers_ElectricWireSymbol(Trackers trackers, IDrawingSurface drawingSurface,
                                                                   bool makePipeDcut, bool makeElectric3D, bool makeElectricWiring)
        {
            // ２重丸時のみのIN/OUT
            if(this.ElectricWireSymbolData != null
               && this.ElectricWireSymbolData.IsTwoCircles() == true)
            {
                // パーツIDから座標と識別テキストの抜き出し
                ValleLia.Primitives.Primitives prims = this.GetElectricWireSymbolPrimitives(drawingSurface, -1);
                // Only for two-circle bases. Each primitive key that contains
                // DesignSymbolConnectingPortElectric and holds a point becomes an extra wiring
                // tracker. That tracker sits at BasePoint plus the point's location and is keyed
                // by the same text.
                foreach(string info in prims.Keys)
                {
                    if(info.IndexOf("DesignSymbolConnectingPortElectric") != -1)
                    {
                        if(prims[info] is PrimitivePoint pt)
                        {
                            Point portPoint = this.BasePoint + pt.Location;
                            Tracker tracker = this.CreateElectricWiringCreateTracker(drawingSurface, portPoint, info);
                            // A null tracker from the factory is skipped rather than added.
                            if(tracker != null)
                            {
                                trackers.Add(tracker);
                            }
                        }
                    }
                }
            }
            // 基準点に配線開始用トラッカを追加する。

            Point basePoint = this.BasePoint;
            string parameter = "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))";
            // The base tracker is requested for every symbol. Its info string joins the fixed
            // prefix, this machine's ID, the port parameter and the base point with '|'.
            string direction = $"TrackerInfo|{this.ID}|{parameter}|{basePoint}";
            
            Tracker basicTracker = this.CreateBasicTracker(drawingSurface, basePoint, "Cmd.Electric.WiringCreate", direction);
            if(basicTracker != null)
            {
                basicTracker.ClientColorNo = SystemColorNo.LightCyan;
                basicTracker.Type = TrackerType.Item;
                basicTracker.CursorName = "Move";
                basicTracker.Mode = TrackerMode.Two;

                trackers.Add(basicTracker);

                // シンボル方向に対しての現在の向きを決めておく
                // 回転後の座標に、矢印トラッカを配置することで、シンボル回転に対応できる
                Double rad = this[drawingSurface.ViewportID] - 90;
                Point dir = new Point(24, 0.0, 0.0);
                dir.RotateZ(rad);
                dir.Round(0);
                basicTracker.Offset.Width = (int)dir.X;
                // The vector is rounded before the int casts, and its Y is stored negated as the
                // height offset.
                basicTracker.Offset.Height = -(int)dir.Y;
            }
        }

        #endregion

        #region 集計メソッド

        /// <summary>
        /// 集計用のキーを取得する。
        /// </summary>
        /// <remarks>
        /// このプロパティをオーバーライドすると、集計機能を拡張できる。
        /// </remarks>
        public StringCollection GetAggregateKeys_ElectricWireSymbol()
        {
            // Returns a new collection with the same five keys in this order on every call.
            StringCollection collection = new StringCollection();
            collection.Add("Group1");
            collection.Add("Group2");
            collection.Add("Group3");
            collection.Add("MachineName");
            collection.Add("ModelNumber");
            return collection;
        }

        /// <summary>
        /// 集計用の集計情報を取得する。
        /// </summary>
        /// <remarks>
        /// このプロパティをオーバーライドすると、集計機能を拡張できる。
        /// </remarks>
        public AggregateData[] GetAggregateData_ElectricWireSymbol(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
        {
            // A null aggregateFile disables this filter. Otherwise a file that lacks this group
            // key excludes the machine by returning null.
            string groupKey = this.AggregateGroupKey;

            // 指定区分集計ファイルにグループキー情報がなければ、集計対象外としてnullを返す
            if(ReferenceEquals(aggregateFile, null) == false && aggregateFile.ContainsGroupKey(groupKey) == false)
            {
                return null;
            }

            #region 共通データ

            AggregateDataElectric common = new AggregateDataElectric();

            common.GroupKey = this.AggregateGroupKey_ElectricWireSymbol;
            common.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey_ElectricWireSymbol, this.AggregateGroupKey_ElectricWireSymbol);
            Layer layer = this.FindLayer(this.LayerID);
            // The layer name is empty when the layer id is not found.
            common.Layer = (ReferenceEquals(layer, null) == false) ? layer.Name : "";
            common.ItemCategory = null;
            char[] delimitor = new char[1];
            delimitor[0] = '.';
            EntityInfo info = Application.EntityInfos[this.EntityType];
            // The entity category is split on '.', and its second segment is treated as the kind.
            // Category therefore needs at least two segments, or indexing category[1] throws.
            string[] category = info.Category.Split(delimitor);
            string materialKey = "AggregateMaterial";
            ValueList list = Application.ValueLists[materialKey];

            // 材質を分割設定
            string entityListKind = list.get_NameOfValue(category[1]);
            string entityList = list.get_NameOfValue(info.Name);

            if(string.IsNullOrEmpty(entityListKind) == true)
            {
                entityListKind = category[1];
            }

            if(string.IsNullOrEmpty(entityList) == true)
            {
                entityList = info.Name;
            }

            common.ElectricMaterial = entityListKind + "/" + entityList;

            common.SizeElectric = null;
            common.BoardName = this.ElParentBoardName;
            // The placeholders for a missing board name or circuit number are used only when a
            // group file is given; fixed-length aggregation keeps the raw value.
            if(ReferenceEquals(aggregateFile, null) == false && string.IsNullOrWhiteSpace(this.ElParentBoardName) == true)
            {
                common.BoardName = "[盤名称未設定]";
            }

            common.CircuitNumber = this.ElCircuitNumberName;
            if(ReferenceEquals(aggregateFile, null) == false && string.IsNullOrWhiteSpace(this.ElCircuitNumberName) == true)
            {
                common.CircuitNumber = "[回路番号未設定]";
            }

            // The division name comes from the symbol's construction division ID. Any ID not in
            // the setting, including the 0 a machine that is not an electric wire symbol reports,
            // gives 未設定.
            if(this.ConstructDivisionSetting.Infos.Contains(this.ElectricWireSymbolConstructDivisionID))
            {
                common.ConstructDivision = this.ConstructDivisionSetting.Infos[this.ElectricWireSymbolConstructDivisionID].Name;
            }
            else
            {
                common.ConstructDivision = "未設定";
            }            
            
            common.Floor = this.BaseFloorName;

            #endregion

            #region 可変長集計

            List<AggregateDataElectric> baseRows = new List<AggregateDataElectric>();

            // 指定区分集計を使わなかった場合(固定長集計)
            if(ReferenceEquals(aggregateFile, null) == true)
            {
                // Fixed-length mode produces exactly one row, with Value 0 and the zone
                // custom-property data attached.
                common.Value = 0;
                this.SetAggregateCustomPropertyZoneData(arg, common);
                baseRows.Add(common);
            }
            else
            {
                // 指定区分集計を使った場合(可変長集計)
                // カスタムプロパティの取り込み
                foreach(CustomPropertySetting setting in this.CustomPropertySettings)
                {
                    // Only custom property settings that include this entity type are copied into
                    // the common row.
                    if(setting.ContainsEntityType(this.EntityType) == false)
                    {
                        continue;
                    }
                    common.set_CustomProperty(setting.UniqueKey, this.get_CustomProperty(setting.CategoryKey, setting.PropertyName));
                }
                // 高さ変更 = 上げ下げフラグあり = 縦配線ならば集計テーブル分け行う。
                if(aggregateFile != null &&
                   aggregateFile.IsElHeight == true)
                {
                    // Rows are produced only when the file requests height aggregation. With a
                    // file but IsElHeight false, baseRows stays empty and the method returns an
                    // empty array.
                    bool isMikiriKey = aggregateFile.ContainsItemKey("LengthCategorize");

                    // The total wire length is used only in the branch without zones; with zones,
                    // each row takes its zone's Sum instead.
                    double wiresLength = GetElectricWireLength(zones, true, arg.IsContainExternal);
                    if(ReferenceEquals(zones, null) == false && zones.Count > 0)
                    {
                        // ゾーンごとに集計データを分ける
                        foreach(AggregateZone zone in zones)
                        {
                            // 合計がゼロのゾーンは対象外
                            if(Calc.IsNearZero(zone.Sum) == true)
                            {
                                // Zones whose sum is near zero produce no row.
                                continue;
                            }
                            AggregateDataElectric data = new AggregateDataElectric();
                            // Each zone row starts as a copy of the common row, then takes every
                            // key and value of that zone.
                            data.Copy(common);
                            for(int i = 0;i < zone.Count;i++)
                            {
                                string key = zone[i];
                                data.set_ZoneProperty(key, zone[key]);
                            }
                            if(isMikiriKey == true)
                            {
                                // LengthCategorize is set to 断面 only when the file has that item
                                // key; the no-zone branch applies the same rule to the common row.
                                data.LengthCategorize = "断面";
                            }

                            data.Value = zone.Sum;
                            baseRows.Add(data);
                        }
                    }
                    else
                    {
                        // ゾーンなければ集計テーブル分けなし
                        if(isMikiriKey == true)
                        {
                            common.LengthCategorize = "断面";
                        }

                        common.Value = wiresLength;
                        baseRows.Add(common);
                    }
                }
            }
            
            #endregion

            #region 配線資材集計

            // Materials are looked up by the article mark ID, which is 0 on a machine that is not
            // an electric wire symbol.
            string[] materials = this.GetWiringMaterials(this.ElectricWireSymbolArticleMarkInfoID);
            List<AggregateData> materialRows = new List<AggregateData>();

            // 固定長集計
            if(ReferenceEquals(aggregateFile, null) == true)
            {
                foreach(AggregateDataElectric data in baseRows)
                {
                    // In fixed-length mode rows are not multiplied; all materials are joined into
                    // one WiringMaterial text.
                    data.WiringMaterial = String.Join("､ ", materials);
                    materialRows.Add(data);
                }
            }
            else
            // 可変長集計
            {
                // In variable-length mode every base row is copied once per material, with the
                // material loop outermost. Two materials over three zone rows give six rows, and
                // an empty material list gives an empty result.
                for(int i = 0;i < materials.Length;i++)
                {
                    string material = materials[i];
                    foreach(AggregateDataElectric data in baseRows)
                    {
                        AggregateDataElectric range = new AggregateDataElectric();
                        range.Copy(data);
                        range.WiringMaterial = material;
                        materialRows.Add(range);
                    }
                }
            }

            #endregion

            return materialRows.ToArray();
        }

        #endregion
    }
}
