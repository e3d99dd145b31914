/*
 * Supplies a machine's end-of-use (terminal) symbol behaviour: export of pipe and valve-box data,
 * AccessDoor link following, data conversions, macro parameter access, property lists and states,
 * and drawing primitives. Shape, near-shape comparison, macro access and property state all read
 * the terminal shape from the machine's symbol parts path, and the setter writes it to the "記号"
 * property. Drawing takes BasePoint and PartsAlignmentInfo and shifts the mark's two sides by
 * offsets measured from the linked electric wires. Most mutators call Backup before changing state
 * so the edit can be undone. Three accessors create the electricWireSymbolData field on first use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Box = ValleLia.Math.Box;
using Line = ValleLia.Primitives.Line;
using Arc = ValleLia.Primitives.Arc;
using Polyline = ValleLia.Primitives.Polyline;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 機器図形クラス
    /// </summary>
    public partial class Machine : FacilityEntity ,
             IModifyOnAxis, IModifyRectangleEdge, IMachineParamChange,
             IModifyPieceRotate, IMeasure, IUseSymbolRatioByViewScale,
             IDordeNoExport, ISmokeExhaustMachine, IDesignSymbolRotateAngle
    {
        // PC道入力設備　配管・弁ボックスデータ出力
        private string GetCEQPipeValveBoxBasePoint(CEQExportFile ceqFile)
        {
            // 戻り値
            string result = "";

            // 配管弁ボックス基点を取得
            Box basebox = this.GetBoundingBox();

            // CEQ作図座標に変換
            result = GetCEQPoint(ceqFile, basebox.Center);
            // The result is the centre of the bounding box, converted by GetCEQPoint into the
            // export file's drawing coordinates; the initial empty string is replaced on every
            // path.
            return result;
        }

        // PC道入力設備　配管・弁ボックスデータ出力
        /// <summary>
        /// 配管接続線情報作成
        /// </summary>
        /// <param name="ceqFile">PC道出力ファイル</param>
        /// <param name="format">バッファ</param>
        private void SetCEQPipeConnectInfo(CEQExportFile ceqFile, string[] format)
        {
            // index counts pipe chains written so far; it selects both the format slot (28 +
            // index) and the buffer slot, so slots 28–31 and the four entries of slot 32 stay
            // aligned. For example, two pipe chains A and B give format[28] and format[29] from A
            // and B, "0" in 28+2 and 28+3, and slot 32 "A.Construction,B.Construction,-1,-1".
            // format must have at least 33 entries.
            int index = 0;
            // Each construction slot starts as "-1", so unused positions in the joined list read
            // "-1" rather than empty.
            string[] buffer = new string[4];
            buffer[0] = "-1"; buffer[1] = "-1"; buffer[2] = "-1"; buffer[3] = "-1";
            foreach (CEQExportChain chain in this.GetCEQExportMachineChains(ceqFile))
            {
                // Null chains, chains without an Item, and non-pipe chains are skipped without
                // using a slot.
                if (chain == null)
                    continue;

                // 配管のみ
                if (chain.Item == null)
                    continue;
                if (chain.Item.Size.IsPipeCategory() == false)
                    continue;

                // 配管接続線群形式			
                format[index + 28] = GetCEQFormatChains(ceqFile, chain);
                buffer[index] = chain.Construction;
                index++;
                // At most four pipe chains are written; any further chains are ignored.
                if (index == 4)
                    break;
            }
            // Pads the chain-format slots that were not filled with "0".
            while (index < 4)
            {
                format[index + 28] = "0";
                index++;
            }

            // 配管種別
            string str = String.Join(",", buffer);
            // Slot 32 receives the comma-joined construction values in the same order as slots
            // 28–31.
            format[32] = str;

            GC.KeepAlive(this);
        }


        // 複数選択した建築平面図でのリンク一括処理
        /// <overloads>AccessDoor連動処理を行う</overloads>
        /// <summary>
        /// AccessDoor連動処理を行う:連動通知先建築器具が移動した場合に建築器具を移動する
        /// </summary>
        /// <returns>True=リンクを含んでいた, False=リンクされていない</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool NotifyLinkage_AccessDoor(string linkageName, DbEntity senderEntity,
                        string parameter1, string parameter2)
        {
            // 図形種別サブタイプチェック
            if (!this.IsArchitecture())
                return false;

            // リンク名チェック
            if (linkageName != AccessDoorLinkageName)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A sender that is not a FacilityEntity returns false, and no backup is taken.
            FacilityEntity senderItem = senderEntity as FacilityEntity;
            if (senderItem == null)
                return false;

            // UNDO情報作成
            this.Backup();

            // parameter1 is parsed as an offset from the sender's base point, and this machine is
            // placed at the sender's current base point plus that offset.
            // AfterNotifyLinkedEntity_AccessDoor supplies that offset string when it re-registers
            // the link. For example, a sender now at (100,0,0) with offset (10,5,0) moves this
            // machine to (110,5,0). parameter2 is not read.
            Point workpoint;
            Point moveVector = Point.Parse(parameter1);
            workpoint = senderItem.BasePoint + moveVector;
            BasePoint = workpoint;
            GC.KeepAlive(this);
            return true;
        }

        // 複数選択した建築平面図でのリンク一括処理
        /// <overloads>AccessDoor削除処理を行う</overloads>
        /// <summary>
        /// AccessDoor削除処理を行う:連動通知先建築器具が削除された場合に建築器具を削除する
        /// </summary>
        /// <returns>True=リンクを含んでいた, False=リンクされていない</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool NotifyDeletedLinkage_AccessDoor(string linkageName, DbEntity senderEntity,
                                                    string parameter1, string parameter2)
        {
            // 図形種別サブタイプチェック
            if (!this.IsArchitecture())
                return false;

            // リンク名チェック
            if (linkageName != AccessDoorLinkageName)
            {
                // A different link name means the deletion concerns another linkage, so this
                // machine is neither backed up nor deleted.
                GC.KeepAlive(this);
                return false;
            }

            // UNDO情報作成
            this.Backup();

            // 図形削除
            this.Delete();

            // Reaching here means the Architecture check and the link-name check both passed. The
            // machine was backed up for undo before Delete, and true reports that the link was
            // handled.
            return true;
        }

        // 複数選択した建築平面図でのリンク一括処理
        /// <summary>
        /// AccessDoor連動処理を行う:
        /// AccessDoorLinkageNameのリンク先との相対位置でリンクを再設定する
        /// </summary>
        private void AfterNotifyLinkedEntity_AccessDoor()
        {
            // Only Architecture machines that have an AccessDoor link whose target still resolves
            // to a FacilityEntity are re-linked; otherwise nothing changes.
            if (this.IsArchitecture())
            {
                LinkageItem link = this.GetLinkageItem(AccessDoorLinkageName);
                if (link != null)
                {
                    FacilityEntity senderEntity = this.FindEntity(link.ID) as FacilityEntity;
                    if (senderEntity != null)
                    {
                        Point pos = senderEntity.BasePoint;
                        // The stored offset is this machine's base point minus the sender's base
                        // point. For example, this machine at (110,5,0) and a sender at (100,0,0)
                        // give (10,5,0), which NotifyLinkage_AccessDoor adds back after the sender
                        // moves.
                        Point move = this.BasePoint - pos;

                        string param2 = link.Parameter2;
                        string name = link.Name;

                        // Re-adds the link under its existing name with the fresh offset string
                        // and the unchanged Parameter2.
                        this.AddLinkageItem(name, senderEntity, move.ToString(), param2);
                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// 冷媒配管サイズの変換が必要な場合に変換する
        /// </summary>
        /// <returns>変換した=True, しない=False</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool EntityConvert2()
        {
            // With no chained items there is nothing to convert, so the method returns false.
            if (this.ChainedItems == null)
            {
                return false;
            }

            // 配管システム指定不備であったか
            if (this.ChainedItems.IsRefrigerantPipeSizeConvert())
            {
                // Backup runs only when a conversion is needed, so an unchanged machine leaves no
                // undo step.
                this.Backup();
                this.ChainedItems.RefrigerantPipeSizeConvert();
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 位置表現の種別に応じて矢印方向を設定する
        /// </summary>
        public void ElectricWireSymbolConvert06010000()
        {
            // Without symbol data the method does nothing.
            if (this.electricWireSymbolData != null)
            {
                // HeightChange symbols get no arrow; every other symbol type gets FromCircleArrow.
                if (this.electricWireSymbolData.SymbolType
                    == ElectricWireSymbolData.SymbolShapeType.HeightChange)
                {
                    this.electricWireSymbolData.ArrowDirType
                        = ElectricWireSymbolData.ArrowDirectionType.None;
                }
                else
                {
                    this.electricWireSymbolData.ArrowDirType
                        = ElectricWireSymbolData.ArrowDirectionType.FromCircleArrow;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// SingleEndOfUseType
        /// </summary>
        public SingleEndOfUseTypes SingleEndOfUseType
        {
            get
            {
                // PartsIDを確認してサイズの始末記号を決定する
                PartsID id = new PartsID(this.GetSymbolPartsPath());
                if (id == null)
                {
                    GC.KeepAlive(this);
                    return SingleEndOfUseTypes.Rect;
                }
                // Circle is tested before None. A parts ID matching neither test falls through to
                // Rect.
                if (id.IsEndOfUseSymbolCircle())
                {
                    GC.KeepAlive(this);
                    return SingleEndOfUseTypes.Circle;
                }
                else if (id.IsEndOfUseSymbolNone())
                {
                    GC.KeepAlive(this);
                    return SingleEndOfUseTypes.None;
                }
                return SingleEndOfUseTypes.Rect; // デフォルトは四角
            }
            set
            {
                // The property is written when "記号" is absent, even if value equals the Rect
                // default the getter returns, so setting Rect still creates the property. When the
                // property exists and the value is unchanged, nothing is written and no undo step
                // is added.
                if (!this.ContainsProperty("記号") || this.SingleEndOfUseType != value)
                {
                    this.Backup();

                    // 正方形、円形、なしのパーツを取得してIDを決定する
                    PartsID partsID;
                    // Any value other than Circle or None, Rect included, selects the rectangular
                    // terminal part.
                    if (value == SingleEndOfUseTypes.Circle)
                    {
                        // 円形
                        partsID = PartsID.GetEndOfUseSymbolCirclePartsID();
                    }
                    else if (value == SingleEndOfUseTypes.None)
                    {
                        // なし
                        partsID = PartsID.GetEndOfUseSymbolNonePartsID();
                    }
                    else
                    {
                        // 四角
                        partsID = PartsID.GetEndOfUseSymbolRectPartsID();
                    }
                    // Stores the chosen part's FullID under "記号" as Symbol-type parts data.
                    this.SetPropertyValue("記号"
                                        , partsID.FullID
                                        , ""
                                        , PartsDataTypes.Symbol);

                    GC.KeepAlive(this);
                }
            }
        }

        private string EndOfUseText
        {
            get
            {
                // Text comes from the language translation lookup for the
                // "Facility.Machine.EndOfUse" key.
                return GetPartsIDLanguageTranslateText("Facility.Machine.EndOfUse");
            }
        }
        /// <summary>
        /// 設計記号集計に「使用端末類」として加算するかどうかを返す		
        /// </summary>
        /// <returns>集計に加算する=True, しない=False</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDesignSymbol_EndOfUse()
        {
            // Returns a fixed false, so this machine is not tallied under end-of-use terminals.
            // The electrical-equipment check below returns true instead.
            return false;
        }

        /// <summary>
        /// 設計記号集計に「電設機器」として加算するかどうかを返す
        /// </summary>
        /// <returns>集計に加算する=True, しない=False</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsElectricDesignSymbol_EndOfUse()
        {
            // Returns a fixed true, so this machine is tallied as electrical equipment.
            return true;
        }

        /// <summary>
        /// 集計下段見出し/分類キー(Group2)参照プロパティID
        /// </summary>
        public string AggregateBunruiKey_EndOfUse
        {
            get
            {
                // Fixed group-2 key shared by every machine in this mode.
                return "Machine";
            }
        }

        /// <summary>
        ///  集計上段見出し/系統名キー(Group1)参照プロパティID
        /// </summary>
        public string AggregateGroupKey_EndOfUse
        {
            get
            {
                // Fixed group-1 key that places these machines under electrical appliances.
                return "ElectricalAppliances";
            }
        }

        /// <summary>
        /// 設計記号配線用のトラッカ追加
        /// </summary>
        /// <param name="trackers">トラッカリスト</param>
        /// <param name="drawingSurface">描画先</param>
        /// <param name="makePipeDcut">配管設計者で起動されたか</param>
        /// <param name="makeElectric3D">電気設計者で起動されたか</param>
        /// <param name="makeElectricWiring">設計記号で起動されたか</param>
        public void AddDesignSymbolPortTrackers_EndOfUse(Trackers trackers,
                    IDrawingSurface drawingSurface,
                    [MarshalAs(UnmanagedType.U1)] bool makePipeDcut,
                    [MarshalAs(UnmanagedType.U1)] bool makeElectric3D,
                    [MarshalAs(UnmanagedType.U1)] bool makeElectricWiring)
        {
            Point p = this.BasePoint;
            // Names the electric design-symbol connection port at the base point; the wiring
            // command receives it through the tracker info string.
            string portName = "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))";

            // The tracker info takes the form "TrackerInfo|<ID>|<port name>|<point>", with the
            // point in its ToString form.
            string trackerInfo = "TrackerInfo|" + this.ID + "|" + portName + "|" + p;
            // The tracker sits at the base point and starts the wiring-create command.
            // makePipeDcut, makeElectric3D and makeElectricWiring do not affect the result.
            Tracker commonTracker = this.CreateBasicTracker(drawingSurface
                , p
                , "Cmd.Electric.WiringCreate"
                , trackerInfo);
            // If no tracker is created, nothing is added to the list.
            if (commonTracker != null)
            {
                commonTracker.ClientColorNo = SystemColorNo.Yellow;
                commonTracker.Type = TrackerType.Object;
                commonTracker.CursorName = "Move";
                commonTracker.Mode = TrackerMode.Enable;
                trackers.Add(commonTracker);

                // 04-03-00-02 オフセットを角度に応じて移動
                Point normal = this.Normal;     // 回転前
                Point vector = -this.Vector;    // 回転前
                // The rotation angle is derived from the machine's normal and its negated vector,
                // both taken before rotation.
                double angle = base.GetRotateTrackerAngle(normal, vector, null);
                // A fixed 24-unit X offset is rotated by that angle and rounded to whole numbers.
                // At angle 0 it stays (24,0), giving Width 24 and Height 0; a rotation that yields
                // Y = 24 gives Height −24, because Height takes the negated Y.
                Point offset = new Point((double)24, 0, 0); // オフセット位置X
                offset.RotateZ(angle);
                offset.Round(0);    // 整数に丸める
                commonTracker.Offset.Width = (int)offset.X;
                commonTracker.Offset.Height = (int)(-offset.Y);  // Y座標の正負を逆転させる
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 集計キー名の配列を返す
        /// </summary>
        /// <remarks>
        /// 「機器種別」「サイズ」を削除し、「配線材料」を追加する
        /// </remarks>
        public StringCollection GetAggregateKeys_EndOfUse()
        {
            // Starts from the base aggregate keys, drops the item-category and electric-size keys,
            // and appends the wiring-material key.
            StringCollection aggregateKeys = base.GetAggregateKeys();
            aggregateKeys.Remove("ItemCategory");
            aggregateKeys.Remove("SizeElectric");
            aggregateKeys.Add("WiringMaterial");
            GC.KeepAlive(this);
            return aggregateKeys;
        }

        /// <summary>
        /// マクロから受け取ったパラメータ名に対応する値を取得する
        /// </summary>
        /// <returns>取得できた=True, できない=False</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetParameter_EndOfUse(string name, ref string value)
        {
            // bufferstr ends up empty when the symbol parts path is empty.
            string bufferstr = "";

            // マクロ用の属性値であるか
            string buffername = StringConvert.GetParameterName(name);
            // PurposeType is answered with an empty string before the base lookup runs, so any
            // base value for it is hidden.
            if (buffername == "PurposeType")		// 用途分類
            {
                value = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (buffername == "DesignSymbolIDWithoutGUID")
            {
                // The symbol path is reduced to its FullIDWithoutGUID form; an empty path is
                // returned as an empty string.
                bufferstr = this.GetSymbolPartsPath();

                if (!string.IsNullOrEmpty(bufferstr))
                {
                    PartsID id = new PartsID(bufferstr);
                    if (id != null)
                    {
                        bufferstr = id.FullIDWithoutGUID;
                    }
                }

                value = bufferstr;
                GC.KeepAlive(this);
                return true;
            }
            // The base lookup runs before the end-of-use names below, so any of those names the
            // base already answers returns the base's value.
            if (this.GetParameter(name, ref value))
            {
                return true;
            }

            var result = false;
            // Machine returns the parts system "名称" value.
            if (buffername == "Machine")      // 名称
            {

                value = this.get_PartsSystemData("名称");
                result = true;

            }
            else if (name == "Group1")  // 大分類
            {

                // For Group1–Group3, a missing parts item leaves value unchanged but still returns
                // true.
                ValleLia.Databases.PartsItem item = this.GetPartsItem();
                if (item != null)
                {
                    value = item.GetPropertyValue("大分類");
                }

                result = true;
            }
            else if (name == "Group2")  // 中分類
            {

                ValleLia.Databases.PartsItem item = this.GetPartsItem();
                if (item != null)
                {
                    value = item.GetPropertyValue("中分類");
                }

                result = true;

            }
            else if (name == "Group3")  // 小分類
            {

                ValleLia.Databases.PartsItem item = this.GetPartsItem();
                if (item != null)
                {
                    value = item.GetPropertyValue("小分類");
                }

                result = true;
            }
            else if (name == "BasePoint")
            {

                Point p = this.BasePoint;
                value = p.ToString();
                result = true;

            }
            else if (name == "FormatedSize")
            {

                value = this.Appellation;
                result = true;

            }
            else if (name == "PartsReverse")
            {

                // Returns ReverseX as the bool text form "True" or "False".
                PartsAlignmentInfo align = this.PartsAlignmentInfo;
                bool reverse = align.ReverseX;
                value = reverse.ToString();
                result = true;

            }
            else if (name == "SingleEndOfUseType")
            {

                // Returns the enum member name, for example "Circle".
                int singleEndOfUseTypeAsInt = ((int)this.SingleEndOfUseType);
                value = ((SingleEndOfUseTypes)singleEndOfUseTypeAsInt).ToString();
                result = true;

            }
            else if (name == "EndOfUseText")
            {

                value = this.EndOfUseText;
                result = true;

            }

            // Returns false when no branch matched; value then holds whatever the base lookup left
            // in it.
            if (result) return true;

            return false;
        }


        /// <summary>
        /// マクロから受け取ったパラメータを設定する
        /// </summary>
        /// <returns>設定した=True, しない=False</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetParameter_EndOfUse(string name, string value)
        {
            // PenWidth and PenPattern are applied here and then still passed to the base setter.
            // The result comes from that call or, failing it, from the final else branch, which
            // reports false.
            if (name == "PenWidth")
            {
                this.SinglePenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.SinglePenPattern = StringConvert.ToInt16(value);
            }

            // The base setter gets first chance; the names below are handled only if it declines.
            if (this.SetParameter(name, value))
            {
                return true;
            }

            bool result = true;
            // BasePoint is parsed from its string form and assigned directly.
            if (name == "BasePoint")
            {
                Point point = Point.Parse(value);
                this.BasePoint = point;
            }
            else if (name == "PartsReverse")
            {
                // The alignment info is read, its ReverseX changed, and the result assigned back
                // through the PartsAlignmentInfo setter.
                PartsAlignmentInfo align = this.PartsAlignmentInfo;
                align.ReverseX = StringConvert.ToBoolean(value);
                this.PartsAlignmentInfo = align;
            }
            else if (name == "SingleEndOfUseType")
            {
                result = true;
                // The string is converted to the enum, and the property setter then handles the
                // backup and the parts write.
                this.SingleEndOfUseType = StringConvert.ToEnum<SingleEndOfUseTypes>(value);
            }
            else
            {
                // Unrecognised names report false.
                result = false;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// このインスタンスのプロパティIDリスト
        /// </summary>
        public System.Collections.Specialized.StringCollection GetPropertyIDs_EndOfUse(GetPropertyIDsArg arg)
        {
            // Starts from the base list. System.Collections.Specialized.StringCollection.Remove
            // leaves the list unchanged when an ID is not present.
            System.Collections.Specialized.StringCollection collection = this.GetPropertyIDs(arg);
            // プロパティ削除
            collection.Remove("Purpose.PurposeMark");   // 用途　分類

            // プロパティ追加
            collection.Add("Geometry.PartsReverse");

            collection.Add("FormatedString.FormatedSize"); // 加工表記サイズ
            collection.Add("SingleMark.SingleEndOfUseType");        // 末端記号の形状選択
            collection.Add("SingleMark.SingleScale");   // 記号倍率


            // 非表示
            collection.Remove("Design.HatchStyleType");     //  ハッチパターン
            // Removes the hatch, paint and CG colour IDs so these properties are not listed for
            // this machine.
            collection.Remove("Design.HatchPitch");     //  ハッチスケール
            collection.Remove("Design.HatchWidth");     //  ハッチ線幅
            collection.Remove("Design.Paint");     //  無塗り潰し設定
            collection.Remove("Design.CGColor");     //  3D表示設定


            GC.KeepAlive(this);
            // The edited list is merged with the external parts property IDs before being
            // returned.
            return base.UnionExternalPartsPropertyIDs(collection);
        }

        /// <summary>
        /// このインスタンスの指定したプロパティIDの属性状態を返す
        /// </summary>
        public DbEntity.PropertyState
                    GetPropertyState_EndOfUse(string propertyID)
        {
            // システムプロパティ
            if (propertyID == "Parts.AggregateGroup1" ||
                propertyID == "Parts.AggregateGroup2" ||
                propertyID == "Parts.AggregateGroup3")
            {
                // The three aggregate group properties report state None, ahead of any base state.
                GC.KeepAlive(this);
                return DbEntity.PropertyState.None;
            }
            else if (propertyID == "Geometry.BasePoint")
            {
                // Geometry.BasePoint is always reported ReadOnly.
                GC.KeepAlive(this);
                return DbEntity.PropertyState.ReadOnly;
            }
            else
            {
                // PartsReverse and FormatedSize become ReadOnly only when the base reports None
                // for them; any other base state is kept.
                DbEntity.PropertyState pstate = base.GetPropertyState(propertyID);
                if (pstate == DbEntity.PropertyState.None)
                {
                    if (propertyID == "Geometry.PartsReverse")
                    {
                        pstate = DbEntity.PropertyState.ReadOnly;
                    }
                    else if (propertyID == "FormatedString.FormatedSize")
                    {
                        pstate = DbEntity.PropertyState.ReadOnly;
                    }
                }

                // Insulation properties are forced to None and the end-mark shape and scale to
                // ReadOnly, whatever the base reported.
                if (propertyID == "Insulation.AutoInsulation")    // 自動付加
                {
                    pstate = DbEntity.PropertyState.None;
                }
                else if (propertyID == "Insulation.Insulation")   // 付加
                {
                    pstate = DbEntity.PropertyState.None;
                }
                else if (propertyID == "Insulation.InsulationThickness")  // 厚さ項目
                {
                    pstate = DbEntity.PropertyState.None;
                }
                else if (propertyID == "Insulation.InsulationDisp")    // 表示
                {
                    pstate = DbEntity.PropertyState.None;
                }
                else if (propertyID == "SingleMark.SingleEndOfUseType")  // 末端記号
                {
                    pstate = DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "SingleMark.SingleScale")  // 記号
                {
                    pstate = DbEntity.PropertyState.ReadOnly;
                    
                }
                else if (pstate == DbEntity.PropertyState.ReadOnly)
                {
                    // Other Parts.* properties the base marks ReadOnly are passed to the
                    // external-parts lookup, which may return a different state.
                    if (propertyID.StartsWith("Parts."))
                    {
                        pstate = this.GetExternalPartsPropertyState(
                                                    propertyID, DbEntity.PropertyState.ReadOnly);

                    }
                }


                GC.KeepAlive(this);
                return pstate;
            }
        }

        /// <summary>
        /// プリミティブ配列を取得する
        /// </summary>
        public Primitives.Primitives GetPrimitives_EndOfUse(IDrawingSurface drawingSurface)
        {
            // A null surface yields an empty primitive set rather than a symbol.
            if (drawingSurface == null)
            {
                // 表示記号は作成しない
                return new Primitives.Primitives();
            }

            // 設計記号描画有効ビューポートの対応
            Viewport viewport = drawingSurface as Viewport;
            // Only Viewport surfaces are checked against the view direction; other surfaces always
            // proceed to drawing.
            if (viewport != null)
            {
                Point vpNormal = viewport.Vector; // ビュー方向ベクトル
                // A normal parallel to the view direction or to the view's Y vector yields an
                // empty set.
                if (this.Normal.IsParallel(vpNormal)
                    || this.Normal.IsParallel(viewport.YVector))
                {
                    // 機器図形の法線がビュー方向ベクトル
                    // 又はビューのY方向に平行な場合は表示しない
                    GC.KeepAlive(this);
                    return new Primitives.Primitives();
                }
            }

            Primitives.Primitives primitives
                = this.GetEndOfUseSymbolPrimitives(drawingSurface);

            // On surfaces that are electric-wire hide areas, the built primitives are switched to
            // hide-area mode before being returned.
            if (this.IsElectricWireHideArea(drawingSurface))
            {
                // 012-02-02-08 「設備配線」位置表現レイヤの対応
                this.SetHideAreaMode(primitives);
            }

            return primitives;
        }

        /// <summary>
        /// 同じに見えるかどうか比較する 挿入エンティティがキー
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNearShape_EndOfUse(Entity entity)
        {
            // Only another Machine can match; anything else returns false.
            Machine machine = entity as Machine;
            if (machine == null)
            {
                return false;
            }
            // 基本比較を行う
            if (!base.IsNearShape(entity))
            {
                return false;
            }

            // 追加比較を行う
            if (this.SingleEndOfUseType != machine.SingleEndOfUseType)
            {
                // The base comparison passed, but a different terminal shape still means the
                // machines do not look the same.
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 比較テーブルを参照しながら同じに見えるかどうか比較する
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNearShapeForOverlapEntity_EndOfUse(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            // Mirrors IsNearShape_EndOfUse, with the base overlap-table comparison in place of the
            // basic one.
            Machine dbEntity2 = dbEntity as Machine;
            if (dbEntity2 == null)
            {
                return false;
            }
            if (!base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface))
            {
                return false;
            }

            // 始末記号の比較
            if (this.SingleEndOfUseType != dbEntity2.SingleEndOfUseType)
            {
                // Differing terminal shapes mean the entities do not match, even when the base
                // comparison passed.
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>	
        /// 機器(終端記号)の表示用プリミティブ配列を返す。	
        /// </summary>
        private Primitives.Primitives GetEndOfUseSymbolPrimitives(IDrawingSurface drawingSurface)
        {
            Primitives.Primitives primitives = new Primitives.Primitives();

            // Chooses the drawing scale. The surface transform scale is the default, shading
            // surfaces use their CG base scale, and a 3D export surface with a base viewport uses
            // that viewport's scale, which takes precedence over both.
            double scale = drawingSurface.TransformScale;

            if (drawingSurface is ShadingDrawingSurface)
            {
                scale = ((ShadingDrawingSurface)drawingSurface).BaseScaleOfCG;
            }

            //　3Dスポットは倍率が完全スケールに対応できないため、viewportから倍率を取得する
            Export3DDrawingSurface export3DDrawingSurface = drawingSurface as Export3DDrawingSurface;
            if (export3DDrawingSurface != null) {
                if (export3DDrawingSurface.BaseViewport != null)
                {
                    scale = export3DDrawingSurface.BaseViewport.Scale;
                }
            }

            // The scale is inverted for mark sizing; 0.5 becomes 2, and a zero scale becomes 1 so
            // that no division by zero occurs.
            if (scale != 0)
                scale = 1 / scale;
            else
                scale = 1;

            // When ReverseX is set, the Vector of this local alignment copy is negated, so the
            // terminal mark extends the other way.
            PartsAlignmentInfo info = this.PartsAlignmentInfo;
            bool flip = info.ReverseX;
            if (flip)
            {
                Point reversed = -info.Vector;
                info.Vector = reversed;
            }

            Point maxLine, minLine;
            maxLine = Point.Empty;
            minLine = Point.Empty;
            // maxLine and minLine start as Point.Empty and receive the offsets along the alignment
            // Y axis that the linked wires reach on the plus and minus sides.
            GetConnectedWiresInterval_EndOfUse(drawingSurface, ref maxLine, ref minLine);

            if (this.SingleEndOfUseType == SingleEndOfUseTypes.Rect)
            {
                //「用途区分/記号:端末○」、「用途区分/記号:斜線」の場合に表示するプリミティブ

                string SymbolName = "EndThlowMark";

                // Mark length and width are looked up for the inverse scale and then multiplied by
                // the viewport's SingleScale times that same inverse scale. For example, inverse
                // scale 2 and SingleScale 1.5 multiply both by 3.
                double fMarkLength = base.WiringMarkSetting.GetMarkLength(SymbolName, scale);
                double fMarkWidth = base.WiringMarkSetting.GetMarkWidth(SymbolName, scale);

                //ちびの編集属性の対応を機器側で行う
                scale = this.get_SingleScale(drawingSurface.ViewportID) * scale;
                fMarkLength *= scale;
                fMarkWidth *= scale;

                // Builds a four-point bracket. With base at the origin, Vector (1,0), YVector
                // (0,1), width 10, length 20 and no wires, the points are (−20,5), (0,5), (0,−5),
                // (−20,−5).
                Polyline pl = new Polyline();
                for (uint i = 0; i < 4; ++i)
                {
                    pl.Points.Add(this.BasePoint);
                }

                // 右側２点
                Point leftright = info.YVector * (fMarkWidth / 2.0);
                // In the flipped case the side offset is negated along with the vector.
                if (flip)
                {
                    leftright *= -1;
                }
                pl.Points[0] = pl.Points[0] + leftright + maxLine;
                pl.Points[1] = pl.Points[1] + leftright + maxLine;

                // 左側２点
                pl.Points[2] = pl.Points[2] - leftright + minLine;
                pl.Points[3] = pl.Points[3] - leftright + minLine;

                // 端末側に延長
                Point extLength = -info.Vector * fMarkLength;
                pl.Points[0] += extLength;
                pl.Points[3] += extLength;

                primitives.Add("Polyline", pl);
            }
            else if (this.SingleEndOfUseType == SingleEndOfUseTypes.Circle)
            {
                //「用途区分/記号:円形○」の場合に表示するプリミティブ

                string SymbolName = "EndThlowMarkCircle";

                // ベース点を中心に延伸部分を繋ぐ
                double fMarkLength = base.WiringMarkSetting.GetMarkLength(SymbolName, scale);
                double fMarkWidth = base.WiringMarkSetting.GetMarkWidth(SymbolName, scale);

                //ちびの編集属性の対応を機器側で行う
                scale = this.get_SingleScale(drawingSurface.ViewportID) * scale;
                fMarkLength *= scale;
                fMarkWidth *= scale;

                // The arcs use half the mark width as their radius unless the mark length is
                // shorter than that.
                double radius = fMarkWidth / 2.0;
                double length = radius;
                Point leftright = Point.Empty;

                // 要素線が半径より短い場合は要素線の長さで表示する
                if (fMarkLength < length)
                {
                    // When the length is shorter than the radius, no straight lines are drawn. The
                    // arcs take the length as their radius and are pushed apart by width/2 −
                    // length, so their outer edges still reach the full width. For example, width
                    // 10 and length 3 give radius 3 and a side shift of 2.
                    length = fMarkLength;
                    leftright = info.YVector
                                    * ( (fMarkWidth / 2.0) - fMarkLength);
                }
                else
                {
                    // Two straight lines run from −Vector × markLength to −Vector × radius, one on
                    // each side; the plus side is shifted by maxLine and the minus side by
                    // minLine.
                    Point lineOffset = info.YVector * length;
                    if (flip)
                    {
                        lineOffset *= -1;
                    }
                    Line l = new Line();
                    Point v = info.Vector * (fMarkLength);
                    l.Shape.S = this.BasePoint + -v + lineOffset + maxLine;

                    v = info.Vector * (length);
                    l.Shape.E = this.BasePoint + -v + lineOffset + maxLine;
                    primitives.Add("Line1", l);

                    l = new Line();
                    v = info.Vector * (fMarkLength);
                    l.Shape.S = this.BasePoint + -v + -lineOffset + minLine;
                    v = info.Vector * (length);
                    l.Shape.E = this.BasePoint + -v + -lineOffset + minLine;
                    primitives.Add("Line2", l);
                }

                // Arc0 spans 270°–360° and Arc1 spans 0°–90°, both of the same radius, so together
                // they form a half circle when their centres coincide.
                Arc arc;
                arc = new Arc();
                arc.Shape.Normal = info.Normal;
                arc.Shape.Vector = info.Vector;
                arc.Shape.StartAngle = 270;
                arc.Shape.SweepAngle = 90;

                // Flipping swaps which side offset and wire correction each arc centre uses,
                // matching the negated side offset of the flipped case.
                if (flip)
                {
                    arc.Shape.Center = this.BasePoint + -info.Vector * (length) + leftright + maxLine;
                }
                else
                {
                    arc.Shape.Center = this.BasePoint + -info.Vector * (length) + -leftright + minLine;
                }
                arc.Shape.Radius = length;
                primitives.Add("Arc0", arc);

                Arc arc2;
                arc2 = new Arc();
                arc2.Shape.Normal = info.Normal;
                arc2.Shape.Vector = info.Vector;
                arc2.Shape.StartAngle = 0;
                arc2.Shape.SweepAngle = 90;

                if (flip)
                {
                    arc2.Shape.Center = this.BasePoint + -info.Vector * (length) + -leftright + minLine;
                }
                else
                {
                    arc2.Shape.Center = this.BasePoint + -info.Vector * (length) + leftright + maxLine;
                }
                arc2.Shape.Radius = length;
                primitives.Add("Arc1", arc2);

                // Line0 bridges the gap when Arc0's end and Arc1's start do not meet. This happens
                // when the centres differ through the side shift or through unequal maxLine and
                // minLine.
                Point arcCenter = arc2.Shape.S;
                if (!arc.Shape.E.IsNear(arcCenter))
                {
                    Line line = new Line();
                    line.Shape.S = arc.Shape.E;
                    line.Shape.E = arc2.Shape.S;
                    primitives.Add("Line0", line);
                }
            }
            else
            {
                //「用途区分/記号:なし」の場合は点を表示
                System.Drawing.Color c = System.Drawing.Color.Empty;
                // A check-mode colour is fetched only when check mode is on, the viewport ID
                // differs from the listed constant, and EnableSetCheckModeColor is false.
                if (this.CheckMode && drawingSurface.ViewportID != 2147483651u && !this.EnableSetCheckModeColor)
                {
                    // チェックモードの場合は表示色を取得
                    Point point = this.CheckModePoint;
                    c = this.GetDisplayCheckColor(point);
                }

                // The None shape draws a block point plus a cross point flagged HideShowPart, both
                // at the base point.
                ValleLia.Primitives.Point ep = new ValleLia.Primitives.Point();
                ep.Location = this.BasePoint;
                ep.Type = PointMark.Type.Block;
                // An empty colour keeps the default pen; only a fetched check colour overrides it.
                if (!c.IsEmpty)
                {
                    // チェックモードの上書色
                    ep.SetPenColor(c);
                }

                primitives.Add("Point0", ep);

                ValleLia.Primitives.Point dp = new ValleLia.Primitives.Point();
                dp.Location = this.BasePoint;
                dp.Type = PointMark.Type.Cross;
                dp.HideShowPart = true;

                if (!c.IsEmpty)
                {
                    // チェックモードの上書色
                    dp.SetPenColor(c);
                }

                primitives.Add("Point1", dp);
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// 機器につながる電線図形群の形状から
        /// 位置揃え座標系での交点補正値を更新する
        /// </summary>
        /// <param name="drawingSurface">描画基点</param>
        /// <param name="v_max">引出線なし配線のプラス側の最大値</param>
        /// <param name="v_min">引出線なし配線のマイナス側の最小値</param>
        private void GetConnectedWiresInterval_EndOfUse(IDrawingSurface drawingSurface
            , ref Point v_max, ref Point v_min)
        {
            // With no linked list, the ref points keep the values the caller passed in.
            List<uint> linkedList = this.GetLinkedList();
            if (linkedList == null)
                return;

            // max and min start at 0, so the plus correction is never negative and the minus
            // correction never positive.
            double max = 0;
            double min = 0;

            foreach (uint linkedID in linkedList)
            {
                // Linked entities that are not electric wires are ignored.
                ElectricWire line = this.FindEntity(linkedID) as ElectricWire;
                if (line == null)
                    continue;

                LinkageItem itemStart = line.GetLinkageItem("WireStartPoint");
                LinkageItem itemEnd = line.GetLinkageItem("WireEndPoint");

                // 機器側から見た順に表示点を取得する
                PointArray pta;
                // The points are ordered starting from this machine's end. Wires whose start or
                // end link does not name this machine are skipped.
                if (itemStart != null && itemStart.ID == this.ID)
                {
                    pta = line.GetDisplayPoints(drawingSurface);
                }
                else if (itemEnd != null && itemEnd.ID == this.ID)
                {
                    pta = line.GetDisplayPoints(drawingSurface);
                    pta.Reverse();
                }
                else
                {
                    continue;
                }

                double length;
                int count = 0;
                double line_length;

                // count becomes the index of the first display point whose direction from the base
                // point is XY-parallel to the alignment Y axis.
                for (int i = 0; i < pta.Count; ++i)
                {
                    // 位置揃えのY方向と平行になる点を探す
                    if ((pta[i] - this.BasePoint).IsParallelXY(this.PartsAlignmentInfo.YVector))
                        break;
                    ++count;
                }
                // A wire with no such point contributes nothing.
                if (pta.Count <= count)
                    continue;

                // Y方向の成分を求める
                length = (pta[count] - this.BasePoint)
                        .ComponentsOfVector(this.PartsAlignmentInfo.YVector);

                // A double line contributes both of its edges, each half its distance (divided by
                // TransformScale) away from the centre value. For example, a component of 3,
                // DoubleLineDistance 4 and TransformScale 1 give 1 and 5, so max becomes at least
                // 5.
                if (line.IsDoubleLine)
                {
                    line_length = (line.DoubleLineDistance * 0.5) / drawingSurface.TransformScale;
                    double plus1 = length - line_length;
                    if (plus1 > max)
                        max = plus1;
                    if (plus1 < min)
                        min = plus1;

                    double plus2 = line_length + length;
                    if (plus2 > max)
                        max = plus2;
                    if (plus2 < min)
                        min = plus2;
                }
                else
                {
                    // A single line contributes its Y component directly; for example, −2 lowers
                    // min to −2.
                    if (length > max)
                        max = length;
                    if (length < min)
                        min = length;
                }
            }
            // プラス側への交点補正値
            var v_maxCorr = this.PartsAlignmentInfo.YVector * max;
            v_max = v_maxCorr;

            // マイナス側への交点補正値
            Point v_minCorr = this.PartsAlignmentInfo.YVector * min;
            v_min = v_minCorr;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 制御リモコンの位置表現情報を取得する
        /// </summary>
        public ElectricWireSymbolData ElectricWireSymbolData
        {
            get
            {
                ElectricWireSymbolData data = this.electricWireSymbolData;
                // Without stored symbol data the property returns null rather than an empty
                // object.
                if (data == null)
                    return null;

                // 安全のため複製を返す
                ElectricWireSymbolData copy = data.Clone();
                GC.KeepAlive(this);
                return copy;
            }
        }

        /// <summary>
        /// 制御リモコンの位置表現種別を取得 設定する
        /// </summary>
        public ElectricWireSymbolData.SymbolShapeType ElectricWireSymbolType
        {
            get
            {
                // Reads the shape type through GetElectricWireSymbolData rather than from the
                // field directly.
                ElectricWireSymbolData.SymbolShapeType type
                    = this.GetElectricWireSymbolData().SymbolType;
                GC.KeepAlive(this);
                return type;
            }
            set
            {
                // A value equal to the current one leaves the data and the undo history untouched.
                // Otherwise the field is backed up, created if missing, and updated.
                if (this.ElectricWireSymbolType != value)
                {
                    this.Backup();

                    if (electricWireSymbolData == null)
                    {
                        electricWireSymbolData = new ElectricWireSymbolData();
                    }
                    this.electricWireSymbolData.SymbolType = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 制御リモコンの位置表現矢印との交点情報を取得 設定する
        /// </summary>
        public ElectricWireSymbolData.ArrowShapeType ElectricWireSymbolArrowType
        {
            get
            {
                ElectricWireSymbolData.ArrowShapeType type
                    = this.GetElectricWireSymbolData().ArrowType;
                GC.KeepAlive(this);
                return type;
            }
            set
            {
                // Same pattern as the shape type: compare, back up, create the data if missing,
                // then store the arrow type.
                if (this.ElectricWireSymbolArrowType != value)
                {
                    this.Backup();

                    if (electricWireSymbolData == null)
                    {
                        electricWireSymbolData = new ElectricWireSymbolData();
                    }
                    this.electricWireSymbolData.ArrowType = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 制御リモコンの位置表現外周枠の処理条件を取得 設定する
        /// </summary>
        public ElectricWireSymbolData.BaseShapeType ElectricWireSymbolBaseType
        {
            get
            {
                ElectricWireSymbolData.BaseShapeType type
                    = this.GetElectricWireSymbolData().BaseType;
                GC.KeepAlive(this);
                return type;
            }
            set
            {
                // Same pattern again, storing the outer-frame base type.
                if (this.ElectricWireSymbolBaseType != value)
                {
                    this.Backup();

                    if (electricWireSymbolData == null)
                    {
                        electricWireSymbolData = new ElectricWireSymbolData();
                    }
                    this.electricWireSymbolData.BaseType = value;
                    GC.KeepAlive(this);
                }
            }
        }
    }
}
