/*
 * Keeps a two-column chart entity that lists a set of diffuser entities by ID, merging equal ones
 * into one row group with a count and writing their room names into the header cell. AddDiffuser,
 * RemoveDiffuser and the linkage notifications change the stored ID lists and then call
 * UpdateText. UpdateText sorts the diffusers with CompareList, groups them with IsSameData and
 * rebuilds every row below the header. GetChartRowIDsList repeats the same sort and grouping, so
 * GetDiffuserIDs can map an air volume cell back to the IDs in that group. The noBox flag decides
 * whether box, chamber and insulation data are read and where the air volume cell sits;
 * autoInputOfRoomName decides whether room links are kept and the header is filled automatically.
 * Read, Write, Copy and ReplacedEntityID keep the two ID lists in step with storage and with ID
 * remapping.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// DiffuserList2オブジェクトクラス
    /// </summary>
    [Serializable]
    public class DiffuserList2 : Chart, ILinkExternalEntity
    {
        // ##########################################################################################
        #region DiffuserList2の実装

        public const string LinkageName = "DiffuserList2Link";
        /// <summary>
        /// Both prefixes are followed by "(" and an entity ID to name each linkage item, as in
        /// "DiffuserList2Link(42)". Chamber links reuse the diffuser prefix, so NotifyLinkage and
        /// NotifyDeletedLinkage handle them in the same branch. The room prefix does not start with
        /// the diffuser prefix ("R" against "L" after "DiffuserList2"), so a StartsWith test never
        /// confuses the two kinds.
        /// </summary>
        public const string LinkageRoomName = "DiffuserList2RoomLink";

        /// <summary>
        /// 吹出口ID配列
        /// </summary>
        private System.Collections.Generic.List<uint> diffuserIDs;

        /// <summary>
        /// チャンバーID配列
        /// </summary>
        private System.Collections.Generic.List<uint> chamberIDs;

        /// <summary>
        /// チャートの少なくとも縦サイズ
        /// </summary>
        private double chartHeight;

        /// <summary>
        /// チャートの少なくとも列1の横利サイズ
        /// </summary>
        private double chartCol1Width;

        /// <summary>
        /// チャートの少なくとも列2の横利サイズ
        /// </summary>
        private double chartCol2Width;

        /// <summary>
        /// ボックスは含まない
        /// </summary>
        private bool noBox;

        /// <summary>
        /// 部屋名を自動入力する
        /// </summary>
        private bool autoInputOfRoomName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DiffuserList2()
        {
            // diffuserIDs keeps insertion order. Sorting happens only on copies built during
            // display, so the stored order never changes. Nothing stops the same ID from being
            // added twice, and ReplacedEntityID can turn entries into 0.
            this.diffuserIDs = new System.Collections.Generic.List<uint>();
            // chamberIDs gets an entry only for a diffuser that had a box name and a ChamberID
            // that parsed as uint when it was added. Its length and order therefore need not match
            // diffuserIDs.
            this.chamberIDs = new System.Collections.Generic.List<uint>();
            // These three sizes are set only here and are applied by CreateChart. Copy and Read
            // leave them alone, so every instance carries these defaults, which
            // IsNearShapeForOverlapEntity still compares.
            this.chartHeight = 5.0;
            this.chartCol1Width = 55.0;
            this.chartCol2Width = 5.0;
        }

        /// <summary>
        /// 部屋名をプロパティ設定
        /// </summary>
        public virtual string RoomName
        {
            get
            {
                // The room name is simply the text of cell (0,0). UpdateText overwrites that cell
                // whenever autoInputOfRoomName is true.
                return this.get_Text(0, 0);
            }
            set
            {
                // An unchanged value returns before set_Text, so assigning the same name does not
                // rewrite the cell.
                if (this.get_Text(0, 0) == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.set_Text(0, 0, value);
            }
        }

        /// <summary>
        /// ボックスは含まないプロパティ設定
        /// </summary>
        public bool NoBox
        {
            get
            {
                return this.noBox;
            }
            set
            {
                if (this.noBox == value)
                    return;

                // Backup is taken before the field changes, so the old value is what gets
                // recorded. The setter does not rebuild the rows; the new layout and the moved air
                // volume cell appear only after the next UpdateText.
                this.Backup();
                this.noBox = value;
            }
        }

        /// <summary>
        /// チャート用テキスト変換可能フラグ
        /// </summary>
        public override bool CanToChart
        {
            get
            {
                // Always true, so this entity always reports that it can be turned into chart
                // text.
                return true;
            }
        }

        /// <summary>
        /// 部屋名を自動入力するプロパティ設定
        /// </summary>
        public bool AutoInputOfRoomName
        {
            get
            {
                return this.autoInputOfRoomName;
            }
            set
            {
                // The comparison goes through the property getter, which returns the same field,
                // so setting the current value does nothing at all, not even Backup.
                if (this.AutoInputOfRoomName == value)
                    return;

                this.Backup();
                this.autoInputOfRoomName = value;
                // Links are refreshed before the text because UpdateLinkToRooms both removes all
                // room links when the flag turns off and adds them when it turns on. Only the on
                // case rewrites the header, so turning the flag off leaves the last automatic room
                // text in place.
                this.UpdateLinkToRooms();
                if (this.AutoInputOfRoomName == true)
                {
                    this.UpdateText();
                }
            }
        }

        /// <summary>
        /// 部屋名でチャートを作成
        /// </summary>
        /// <param name="RoomName"></param>
        public void CreateChart(string RoomName)
        {
            // Builds a one-row, two-column chart sized from the constructor defaults. The room
            // name goes into cell (0,0), which UpdateText later keeps as the header while it
            // regenerates every other row.
            this.chartForm.CreateChart(1, 2);
            double height = this.chartHeight;
            this.chartForm.Rows.set_Height(0, height);
            double width1 = this.chartCol1Width;
            this.chartForm.Columns.set_Width(0, width1);
            double width2 = this.chartCol2Width;
            this.chartForm.Columns.set_Width(1, width2);
            this.set_Text(0, 0, RoomName);
            // The room name cell is merged across both columns so the header spans the full width
            // of the chart.
            this.chartForm.JointCells(0, 0, 1, 2);
            ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
            this.chartForm[0, 0].CreateStyle();
            setting = this.chartForm[0, 0].Style.TextSetting;
            setting.Position = ValleLia.Drawing.Text.Alignment.Center;
            this.chartForm[0, 0].Style.TextSetting = setting;
            // Recalculates row heights once the text, merge and centered alignment are in place,
            // so the header height fits the text.
            this.chartForm.UpdateRowsHeight(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 吹出口リストをクリア
        /// </summary>
        public void ClearDiffuserList()
        {
            // Empties both ID lists after a Backup. The linkage items added by AddDiffuser are not
            // removed, the rows are not redrawn and the chart is not deleted, even though the list
            // is now empty.
            this.Backup();
            this.diffuserIDs.Clear();
            this.chamberIDs.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 吹出口の登録
        /// </summary>
        /// <param name="entity"></param>
        public void AddDiffuser(ValleLia.Databases.DbEntity entity)
        {
            this.Backup();
            // Registers a linkage named after the diffuser ID, for example
            // "DiffuserList2Link(42)", before storing the ID. Nothing checks whether the ID is
            // already present, so adding the same entity twice stores it twice.
            this.AddLinkageItem("DiffuserList2Link" + "(" + entity.ID + ")", entity, null, null);
            this.diffuserIDs.Add(entity.ID);

            //ボックスを含む場合、チャンバーの場合
            uint chamberID;
            // A chamber is linked only when boxes are shown, the diffuser has its own box name and
            // ChamberID parses as uint. If parsing fails, chamberID is unused and nothing is added
            // for the chamber.
            if (this.noBox == false && !string.IsNullOrEmpty(this.GetBoxName(entity, false)) && uint.TryParse(this.GetBoxID(entity), out chamberID))
            {
                this.AddLinkageItem("DiffuserList2Link" + "(" + chamberID + ")", this.FindEntity(chamberID), null, null);
                this.chamberIDs.Add(chamberID);
            }

            //部屋は自動入力の場合
            if (this.AutoInputOfRoomName == true)
            {
                // Room links are refreshed before the text so the new diffuser's room is linked by
                // the time UpdateText writes the header.
                this.UpdateLinkToRooms();
            }
            this.UpdateText();
        }

        /// <summary>
        /// 吹出口の登録の解除
        /// </summary>
        /// <param name="entity"></param>
        public void RemoveDiffuser(ValleLia.Databases.DbEntity entity)
        {
            // An entity whose ID is not listed is ignored, with no Backup and no redraw.
            if (this.diffuserIDs.Contains(entity.ID))
            {
                this.Backup();
                this.DeleteLinkageItem("DiffuserList2Link" + "(" + entity.ID + ")");
                // List.Remove drops only the first matching entry, so an ID added twice stays
                // listed once after one removal.
                this.diffuserIDs.Remove(entity.ID);

                //ボックスを含む場合、チャンバーの場合
                uint chamberID;
                // The chamber ID is read again from the entity's current parameters rather than
                // taken from chamberIDs. The removed chamber is therefore whichever one the
                // diffuser names now.
                if (this.noBox == false && !string.IsNullOrEmpty(this.GetBoxName(entity, false)) && uint.TryParse(this.GetBoxID(entity), out chamberID))
                {
                    this.DeleteLinkageItem("DiffuserList2Link" + "(" + chamberID + ")");
                    this.chamberIDs.Remove(chamberID);
                }

                //最後の一個になったらやめる
                if (this.diffuserIDs.Count > 0)
                {
                    //部屋は自動入力の場合
                    if (this.AutoInputOfRoomName == true)
                    {
                        this.UpdateLinkToRooms();
                    }
                    this.UpdateText();
                    // The return skips the Delete below. A list that has just lost its last
                    // diffuser falls through and deletes this chart entity.
                    return;
                }
                //DiffuserListが消えた
                this.Delete();
            }
        }

        /// <summary>
        /// 同じ吹出口リストが含まれているか確認
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="roomCheck"></param>
        /// <returns></returns>
        public bool ContainsSameDiffuser(ValleLia.Databases.DbEntity entity, bool roomCheck)
        {
            // Only the first stored diffuser is compared, with the caller's roomCheck passed
            // through. This is enough when every stored diffuser is alike; an empty list counts as
            // a match for any entity.
            bool flg = false;
            if(this.diffuserIDs.Count > 0)
            {
                //物体は同じか確認
                if(this.IsSameData(entity, this.FindEntity(this.diffuserIDs[0]), roomCheck))
                {
                    flg = true;
                }
            }
            else
            {
                //何もないものは同じ
                flg = true;
            }
            GC.KeepAlive(this);
            return flg;
        }

        /// <summary>
        /// 吹出口の風量欄が設置されている行に対する、吹出口のIDを取得
        /// </summary>
        /// <param name="address"></param>
        public override uint[] GetDiffuserIDs(ChartCellAddress address)
        {
            // The air volume cells are rebuilt on every loop pass, both for the bound and for the
            // comparison. A match maps the cell back to its row group by position.
            for (int i = 0; i < this.GetDiffuserAirVolumeCells().Length; i++ )
            { 
                if (ChartCellAddress.Equals(this.GetDiffuserAirVolumeCells()[i], address))
                {
                    System.Collections.Generic.List<ValleLia.Tools.UInt32Collection> chartRowIDsArray = this.GetChartRowIDsList();
                    // Each group uses two rows after header row 0, so integer division maps both
                    // layouts to the same group. With boxes, rows 1 and 3 give 0 and 1; with
                    // noBox, rows 2 and 4 give (2-1)/2 = 0 and (4-1)/2 = 1.
                    int index = (address.RowIndex - 1) / 2;
                    if(index < chartRowIDsArray.Count)
                    { 
                        uint[] result = chartRowIDsArray[index].ToArray();
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }
            GC.KeepAlive(this);
            // An address that is not an air volume cell, or a group index beyond the computed
            // groups, yields an empty array rather than null.
            return new uint[0];
        }

        /// <summary>
        /// 全吹出口のIDを取得
        /// </summary>
        public ValleLia.Tools.UInt32Collection GetDiffuserIDs()
        {
            // Returns a new collection filled from the list, so callers cannot change diffuserIDs
            // through the result. Duplicate and zero IDs are included as stored.
            ValleLia.Tools.UInt32Collection result = new ValleLia.Tools.UInt32Collection();
            result.AddRange(this.diffuserIDs);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 吹出口リストの再計算
        /// </summary>
        public void UpdateText()
        {
            // With no diffusers the existing rows are left untouched and no Backup is taken.
            if(this.diffuserIDs.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            this.Backup();

            //最終行を削除
            while(this.RowCount > 1)
            {
                // Rows are removed from the end until only the header row 0 remains, so every
                // later row index is rebuilt from scratch.
                this.chartForm.RemoveRow(this.RowCount - 1);
            }

            //並び替えた吹出口リスト
            System.Collections.Generic.List<ValleLia.Databases.DbEntity> sortDiffuserList = new System.Collections.Generic.List<ValleLia.Databases.DbEntity>();
            // IDs that FindEntity cannot resolve, such as the 0 left by ReplacedEntityID, are
            // dropped here and never shown.
            for (int i = 0; i < this.diffuserIDs.Count; i++)
            {
                System.Collections.Generic.List<uint> diffuserIDs = this.diffuserIDs;
                ValleLia.Databases.DbEntity tmp = this.FindEntity(diffuserIDs[i]);
                if (tmp != null)
                {
                    sortDiffuserList.Add(tmp);
                }
            }
            // Sorting uses the same CompareList as GetChartRowIDsList. The two must produce the
            // same order for GetDiffuserIDs to map rows to IDs correctly.
            sortDiffuserList.Sort(new System.Comparison<ValleLia.Databases.DbEntity>(DiffuserList2.CompareList));
            System.Collections.Generic.List<uint> diffuserIDsTemp = new System.Collections.Generic.List<uint>();
            for (int i = 0; i < sortDiffuserList.Count; i++)
            {
                diffuserIDsTemp.Add(sortDiffuserList[i].ID);
            }

            //グループごとの行番号
            System.Collections.Generic.List<int> groupIndexs = new System.Collections.Generic.List<int>();
            // Room names are collected from every diffuser, including those later merged into an
            // existing group. Duplicates are skipped by the Contains check.
            System.Collections.Generic.List<string> roomNames = new System.Collections.Generic.List<string>();
            for (int i = 0; i < diffuserIDsTemp.Count; i++)
            {
                int index;
                string text, countText;
                string subText = "";
                bool hasBoxName = false;

                ValleLia.Databases.DbEntity entity = this.FindEntity(diffuserIDsTemp[i]);
                if (entity != null)
                {
                    //IDで自動に並ぶ吹出口リストは、型種・区分・風量が同じ物体が連番で隣にある
                    //IDで吹出口リストが並んでいるので、前回との比較は、前回と同じ物体か、それともと違う物体かの可能性のみでいけます
                    int sameIndex = -1;

                    string roomName = this.GetRoomName(entity);
                    if (!roomNames.Contains(roomName))
                    {
                        roomNames.Add(roomName);
                    }

                    // Every earlier diffuser is compared, and the last one found equal wins,
                    // because sameIndex is overwritten on each match.
                    if (i > 0)
                    {
                        //前回の物体と違いないか
                        for (int j = 0; j < i; j++)
                        {
                            if (this.IsSameData(this.FindEntity(diffuserIDsTemp[j]), entity, false))
                            {
                                sameIndex = j;
                            }
                        }

                        //連番の場合
                        if (sameIndex != -1)
                        {
                            //行結合していないから、組の数はそのまま＆行番号もそのままは記録
                            groupIndexs.Add(groupIndexs[sameIndex]);

                            // jk is the first row of the matched group, and its column-1 cell
                            // holds the count as text. Three equal diffusers make it read 1, then
                            // 2, then 3. If the text does not parse as an int, the count is left
                            // unchanged.
                            int jk = groupIndexs[sameIndex];
                            if (int.TryParse(this.chartForm[jk, 1].Text, out index))
                            {
                                index++;
                                this.chartForm[jk, 1].Text = index.ToString();
                            }

                            //次の物体に移る
                            continue;
                        }
                    }

                    // A new group always takes two rows: dataIndex for the type text and
                    // dataIndex+1 for the box or air volume text. Groups A with two diffusers and
                    // B with one use rows 1–2 and 3–4, giving RowCount 5, which is the layout
                    // GetDiffuserAirVolumeCells walks.
                    int dataIndex = this.chartForm.AddRow();

                    //この吹出口グループの行番号を記録
                    groupIndexs.Add(dataIndex);

                    //データ欄
                    ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
                    this.chartForm[dataIndex, 0].CreateStyle();
                    setting = this.chartForm[dataIndex, 0].Style.TextSetting;
                    setting.Position = ValleLia.Drawing.Text.Alignment.Left;
                    this.chartForm[dataIndex, 0].Style.TextSetting = setting;

                    //次行追加、結合、セルスタイルは吹出口型種の右
                    this.chartForm.AddRow();
                    // Column 1 of the two rows is merged so one centered cell shows the group's
                    // count.
                    this.chartForm.JointCells(dataIndex, 1, 2, 1);
                    this.chartForm[dataIndex, 1].CreateStyle();
                    ValleLia.Drawing.Text.Setting setting2 = this.chartForm[dataIndex, 1].Style.TextSetting;
                    setting2.Position = ValleLia.Drawing.Text.Alignment.Center;
                    this.chartForm[dataIndex, 1].Style.TextSetting = setting2;

                    //フォマットされた寸法
                    string typeText = this.GetTypeName(entity);

                    //区分テキスト
                    string purposeName = this.GetPurpose(entity);
                    // "?" is treated the same as a missing purpose and falls back to the box
                    // purpose. GetBoxPurpose returns "" when noBox is true.
                    if(string.IsNullOrEmpty(purposeName) || purposeName == "?")
                    {
                        //ボックス区分を取得
                        purposeName = this.GetBoxPurpose(entity);
                    }

                    // 型種テキスト
                    if (!string.IsNullOrEmpty(purposeName) && purposeName != "?")
                    {
                        // For example, type "T", purpose "P" and AirVolume "1250.4" give text "T"
                        // and subText "P 1,250 m³/h" with noBox, or "T [P 1,250 m³/h]" otherwise.
                        // An empty or "0" air volume leaves the volume out.
                        string airVolumeName = this.GetAirVolume(entity);
                        if (!string.IsNullOrEmpty(airVolumeName) && airVolumeName != "0")
                        {
                            // The "#,##0" format adds group separators and drops the decimals by
                            // rounding, so 1250.4 prints as 1,250.
                            double airVolumeValue = ValleLia.Math.StringConvert.ToDouble(airVolumeName);
                            if (this.noBox == true)
                            {
                                text = typeText;
                                subText = string.Format("{0} {1:#,##0} m³/h", purposeName, airVolumeValue);
                            }
                            else
                            {
                                text = string.Format("{0} [{1} {2:#,##0} m³/h]", typeText, purposeName, airVolumeValue);
                            }
                        }
                        else
                        {
                            if (this.noBox == true)
                            {
                                text = typeText;
                                subText = string.Format("{0}", purposeName);
                            }
                            else
                            {
                                text = string.Format("{0} [{1}]", typeText, purposeName);
                            }
                        }
                    }
                    else
                    {
                        string airVolumeName = this.GetAirVolume(entity);
                        if (!string.IsNullOrEmpty(airVolumeName) && airVolumeName != "0")
                        {
                            double airVolumeValue = ValleLia.Math.StringConvert.ToDouble(airVolumeName);
                            if (this.noBox == true)
                            {
                                text = typeText;
                                subText = string.Format("{0:#,##0} m³/h", airVolumeValue);
                            }
                            else
                            {
                                text = string.Format("{0} [{1:#,##0} m³/h]", typeText, airVolumeValue);
                            }
                        }
                        else
                        {
                            // With neither purpose nor air volume only the type text is shown, and
                            // subText keeps its initial "".
                            text = string.Format("{0}", typeText);
                        }
                    }
                    // When noBox is false, subText is still empty at this point; the box section
                    // below decides what the second row shows.
                    this.chartForm[dataIndex, 0].Text = text;

                    // ボックスデータ
                    if(this.noBox == false)
                    {
                        //ビルトインのボックスなのかを判定
                        bool isBuiltInBox = ValleLia.Math.StringConvert.ToBoolean(entity.GetParameter("IsManualDiffuserWithBox"));

                        // ボックス名を取得ための基本判定
                        // 物体自体にボックスがある場合
                        string boxName = this.GetBoxName(entity, false);
                        // hasBoxName is set only when the diffuser has its own box size parameter.
                        // A built-in box is looked up only when that parameter is empty and
                        // IsManualDiffuserWithBox converts to true.
                        if (!string.IsNullOrEmpty(boxName))
                        {
                            hasBoxName = true;
                            // The name is trimmed only when "ボックス" appears after the first
                            // character, so "AAボックスX" becomes "ボックスX". A name that starts with it,
                            // or does not contain it, stays whole.
                            int boxIndex = boxName.IndexOf("ボックス");
                            if (boxIndex > 0)
                            {
                                boxName = boxName.Substring(boxIndex);
                            }
                        }
                        // ビルトインボックスの場合
                        else if (isBuiltInBox == true)
                        {
                            // ビルトインボックスの検索
                            boxName = this.GetBoxName(entity, isBuiltInBox);
                        }

                        // With no box, a diffuser other than the first whose second row already
                        // has text skips the rest of the setup, leaving that row and the count
                        // cell as they are. Otherwise the second row is written empty.
                        if(string.IsNullOrEmpty(boxName))
                        {
                            //ボックスが無い場合
                            if (i != 0 &&
                                !string.IsNullOrEmpty(this.chartForm[dataIndex + 1, 0].Text))
                            {
                                //次の物体に移る
                                continue;
                            }
                            //記入不要
                            subText = "";
                        }
                        else
                        {
                            //有ボックスな場合のテキストを書く
                            string insulationText = this.GetInsulation(entity, isBuiltInBox);
                            // Any thickness other than empty or "0" is shown with a lining label:
                            // an insulation type of exactly "False" gives 内貼り and any other value
                            // gives 外貼り. No thickness gives "(保温なし)" after the box name.
                            if (!string.IsNullOrEmpty(insulationText) && insulationText != "0")
                            {
                                if (this.GetInsulationType(entity, isBuiltInBox) == "False")
                                {
                                    subText = string.Format("{0} (内貼り {1}mm)", boxName, insulationText);
                                }
                                else
                                {
                                    subText = string.Format("{0} (外貼り {1}mm)", boxName, insulationText);
                                }
                            }
                            else
                            {
                                //ビルトインボックスの場合、保温厚さ無しにした場合の対応
                                if(hasBoxName == false &&
                                   isBuiltInBox == false)
                                {
                                    subText = "";
                                }
                                else
                                {
                                    subText = string.Format("{0} (保温なし)", boxName);
                                }
                            }
                        }
                    }
                    this.chartForm[dataIndex + 1, 0].Text = subText;

                    //台数
                    countText = "1";
                    // A new group starts at "1"; later equal diffusers raise it through the
                    // sameIndex branch above.
                    this.chartForm[dataIndex, 1].Text = countText;
                }
            }

            //部屋は自動入力の場合
            if (this.AutoInputOfRoomName == true)
            {
                //部屋名を記入
                bool hasUnsetRoom = false;
                // The sorted names are joined with commas, with "部屋未設定" moved to the end. For
                // example, B, 部屋未設定 and A become "A,B,部屋未設定".
                roomNames.Sort();
                string roomName = "";
                foreach(string value in roomNames)
                {
                    if(value == "部屋未設定")
                    {
                        hasUnsetRoom = true;
                        continue;
                    }
                    if (!string.IsNullOrEmpty(roomName))
                    {
                        roomName = roomName + ",";
                    }
                    roomName = roomName + value;
                }
                if(hasUnsetRoom)
                {
                    if (!string.IsNullOrEmpty(roomName))
                    {
                        roomName = roomName + ",";
                    }
                    roomName = roomName + "部屋未設定";
                }
                // The header is replaced on every rebuild while the flag is on. CanEdit keeps the
                // cell read-only in that state, so no typed name is lost here.
                this.chartForm[0, 0].Text = roomName;
            }

            //全データ欄が見えるまで行結合チェック＆セル最小高さ更新
            this.chartForm.UpdateDisplayText();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// リンクされている部屋のチェック消し
        /// </summary>
        public void UpdateLinkToRooms()
        {
            //リンクされた部屋リンクを削除
            foreach (ValleLia.Databases.LinkageItem item in this.GetLinkageItems())
            {
                //部屋リンクを削除する
                if (item.Name.StartsWith(LinkageRoomName))
                {
                    // Every existing room link is removed first, each after its own Backup. This
                    // removes stale links for rooms whose diffusers have moved or been removed,
                    // and clears all room links when the flag is off.
                    this.Backup();
                    this.DeleteLinkageItem(item.Name);
                }
            }

            //部屋（外部含む）のリンクを入れる
            if (this.AutoInputOfRoomName == true)
            {
                // Room links are added per diffuser, so one room serving several diffusers is
                // visited once for each of them.
                foreach(uint id in this.diffuserIDs)
                {
                    ValleLia.Databases.DbEntity ent = this.FindEntity(id);
                    if(ent != null)
                    {
                        ValleLia.Databases.DbEntity roomEntity = this.GetRoomEntity(ent, false);
                        if(roomEntity != null)
                        {
                            System.Collections.Generic.List<uint> linkIDs = roomEntity.GetLinkedList();
                            // The link is skipped when the room's own linked list already contains
                            // this chart's ID. A null list is treated as not linked.
                            if(linkIDs == null ||
                               linkIDs.Contains(this.ID) == false)
                            {
                                this.Backup();
                                // The room link is named with the room's ID, for example
                                // "DiffuserList2RoomLink(7)", so NotifyLinkage can tell it from
                                // diffuser links by prefix.
                                this.AddLinkageItem("DiffuserList2RoomLink" + "(" + roomEntity.ID + ")", roomEntity, null, null);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 吹出口の風量欄が設置されている行を取得
        /// </summary>
        public override ChartCellAddress[] GetDiffuserAirVolumeCells()
        {
            //ボックスを含む場合、0行は部屋名のため、1行から
            System.Collections.Generic.List<ChartCellAddress> result = new System.Collections.Generic.List<ChartCellAddress>();
            // Steps over the two-row groups starting after the header. For RowCount 5, i takes 1
            // and 3, and with noBox the cells used are rows 2 and 4 instead. The second row is
            // chosen in that case because UpdateText puts the air volume into subText when noBox
            // is true.
            for (int i = 1; i < this.RowCount; i += 2)
            {
                ChartCell chartCell;
                if (this.noBox == true)
                {
                    chartCell = this.chartForm[i + 1, 0];
                }
                else
                {
                    chartCell = this.chartForm[i, 0];
                }
                ChartCellAddress address = chartCell.Address;
                result.Add(address);
            }
            ChartCellAddress[] array = result.ToArray();
            GC.KeepAlive(this);
            return array;
        }

        /// <summary>
        /// 物体は同じか判定
        /// </summary>
        /// <param name="entity1"></param>
        /// <param name="entity2"></param>
        /// <param name="roomCheck"></param>
        /// <returns></returns>
        private bool IsSameData(ValleLia.Databases.DbEntity entity1, ValleLia.Databases.DbEntity entity2, bool roomCheck)
        {
            // Two diffusers match only when every check passes in order: the optional room, the
            // type text, the purpose, the air volume and, when boxes are shown, the box name and
            // insulation. All values are compared as raw strings, so "25" and "25.0" differ.
            bool result = false;

            //部屋名チェックあり
            if (roomCheck == true &&
                this.GetRoomName(entity1) != this.GetRoomName(entity2))
            {
                GC.KeepAlive(this);
                return false;
            }

            //型種チェック
            if (this.GetTypeName(entity1) == this.GetTypeName(entity2))
            {
                //区分の確認
                string purpose2;
                // The purpose falls back to the box purpose exactly as UpdateText and CompareList
                // do, so grouping, display and sorting agree on which purpose a diffuser has.
                string purpose1 = this.GetPurpose(entity1);
                if (string.IsNullOrEmpty(purpose1) || purpose1 == "?")
                {
                    //ボックス区分を取得
                    purpose1 = this.GetBoxPurpose(entity1);
                }

                purpose2 = this.GetPurpose(entity2);
                if (string.IsNullOrEmpty(purpose2) || purpose2 == "?")
                {
                    //ボックス区分を取得
                    purpose2 = this.GetBoxPurpose(entity2);
                }

                // After the fallback a remaining "?" is cleared, so "?" and an empty purpose
                // compare as equal.
                if (purpose1 == "?")
                {
                    purpose1 = "";
                }

                if (purpose2 == "?")
                {
                    purpose2 = "";
                }

                //ビルトインボックスなのかの確認
                bool isBuiltInBox_1 = ValleLia.Math.StringConvert.ToBoolean(entity1.GetParameter("IsManualDiffuserWithBox"));
                // The built-in flag chooses which parameters GetBoxName and GetInsulation fall
                // back to, so each entity is read with its own flag.
                bool isBuiltInBox_2 = ValleLia.Math.StringConvert.ToBoolean(entity2.GetParameter("IsManualDiffuserWithBox"));

                string boxName_1 = this.GetBoxName(entity1, isBuiltInBox_1);
                string boxName_2 = this.GetBoxName(entity2, isBuiltInBox_2);

                //区分チェックあり
                if (purpose1 == purpose2 ||
                    (isBuiltInBox_1 != isBuiltInBox_2 && string.IsNullOrEmpty(purpose1) && string.IsNullOrEmpty(purpose2)))
                {
                    //風量の確認
                    if (this.GetAirVolume(entity1) == this.GetAirVolume(entity2))
                    {
                        //ボックス有りか
                        if (this.noBox == true)
                        {
                            // With noBox the box and insulation checks are skipped, so diffusers
                            // that differ only in their boxes share one group.
                            result = true;
                        }
                        else
                        {
                            //ボックス名の確認
                            if (boxName_1 == boxName_2)
                            {
                                string insulationName;
                                string insulationName2;
                                bool hasInsulation1;
                                bool hasInsulation2;
                                //保温厚さの確認
                                insulationName = this.GetInsulation(entity1, isBuiltInBox_1);
                                insulationName2 = this.GetInsulation(entity2, isBuiltInBox_2);
                                // Empty and "0" both count as no insulation, so a diffuser with
                                // "0" matches one with no thickness value at all.
                                hasInsulation1 = (!string.IsNullOrEmpty(insulationName) && insulationName != "0");
                                hasInsulation2 = (!string.IsNullOrEmpty(insulationName2) && insulationName2 != "0");
                                // When both have insulation, the thickness text and the insulation
                                // type must both be equal; when neither has any, the match
                                // succeeds on box name alone.
                                if (hasInsulation1 == hasInsulation2)
                                {
                                    //保温厚さ有りの場合のみ
                                    if (hasInsulation1 == true)
                                    {
                                        //保温厚さの設置方法の確認
                                        if (insulationName == insulationName2 && this.GetInsulationType(entity1, isBuiltInBox_1) == this.GetInsulationType(entity2, isBuiltInBox_2))
                                        {
                                            result = true;
                                        }
                                    }
                                    else
                                    {
                                        //保温厚さ無しの場合
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 吹出口のフォマットされた寸法取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetTypeName(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            // value starts as null and is returned as GetParameter leaves it. The type text and
            // the other getters below pass through whatever string the entity supplies, including
            // null.
            entity.GetParameter("FormatedSize", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 吹出口の風量取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetAirVolume(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            entity.GetParameter("AirVolume", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// ボックスのIDを取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetBoxID(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            entity.GetParameter("ChamberID", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 区分名を取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetPurpose(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            entity.GetParameter("PurposeCode", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// ボックス区分を取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetBoxPurpose(ValleLia.Databases.DbEntity entity)
        {
            // With noBox there is no box purpose to fall back to, so an empty string is returned
            // before any parameter is read.
            if(this.noBox == true)
            {
                return "";
            }

            string value = null;
            entity.GetParameter("ChamberPurposeCodeForDiffuserList", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 吹出口から区分のチャート用特性取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetPurposeType(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            // Used only by CompareList to order diffusers that both have a purpose.
            entity.GetParameter("DiffuserPurposeTypeForDiffuserList", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// オブジェクトタイプ名取得
        /// </summary>
        private string GetEntityTypeName(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            // Feeds every Is* helper and the first equality check in CompareSub.
            entity.GetParameter("EntityTypeName", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 部品フォルダID取得
        /// </summary>
        private string GetPartsFolderID(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            entity.GetParameter("PartsFolderID", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// ボックス名を取得
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isWithBox"></param>
        /// <returns></returns>
        private string GetBoxName(ValleLia.Databases.DbEntity entity, bool isWithBox)
        {
            string value = null;
            // The entity's own box size is tried first. Only when it is empty and the caller says
            // the diffuser has a built-in box is WithBoxChamberSize read instead.
            entity.GetParameter("ChamberAggregateSizeForDiffuserList", ref value);
            if (string.IsNullOrEmpty(value) && isWithBox == true)
            {
                //ダクトビルトインボックスは別に取る
                entity.GetParameter("WithBoxChamberSize", ref value);
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 吹出口の保温厚さを取得
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isWithBox"></param>
        /// <returns></returns>
        private string GetInsulation(ValleLia.Databases.DbEntity entity, bool isWithBox)
        {
            string value = null;

            //保温区分が空文字、の場合は保温厚さなしとして判断する
            string boxInsulationTypeForDiffuserList = null;
            // A thickness is read only when the box insulation type is set; otherwise it is forced
            // to empty and treated as no insulation. For a built-in box an empty result then falls
            // back to WithBoxInsulationThickness.
            entity.GetParameter("BoxInsulationTypeForDiffuserList", ref boxInsulationTypeForDiffuserList);
            if (!string.IsNullOrEmpty(boxInsulationTypeForDiffuserList))
            {
                entity.GetParameter("InsulationThickness", ref value);
            }
            else
            {
                value = string.Empty;
            }

            if (string.IsNullOrEmpty(value) && isWithBox == true)
            {
                //ダクトビルトインボックスは別に取る
                entity.GetParameter("WithBoxInsulationThickness", ref value);
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 吹出口の保温厚さの設置方法を取得
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isWithBox"></param>
        /// <returns></returns>
        private string GetInsulationType(ValleLia.Databases.DbEntity entity, bool isWithBox)
        {
            string value = null;
            // The result is compared against "False" in UpdateText and compared between two
            // diffusers in IsSameData. A built-in box falls back to WithBoxInsulationType when the
            // box value is empty.
            entity.GetParameter("BoxInsulationTypeForDiffuserList", ref value);
            if (string.IsNullOrEmpty(value) && isWithBox == true)
            {
                //ダクトビルトインボックスは別に取る
                entity.GetParameter("WithBoxInsulationType", ref value);
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 物体の部屋名を取得
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetRoomName(ValleLia.Databases.DbEntity entity)
        {
            string value = null;
            // The room name comes from a zone property parameter. Its string is used for grouping
            // with roomCheck, for the header text and for CompareList-independent room collection
            // in UpdateText.
            entity.GetParameter("DependZoneProperty____ROOM___", ref value);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 吹出口の風量欄が設置されている行に対する、チャートの行IDを取得
        /// </summary>
        private System.Collections.Generic.List<ValleLia.Tools.UInt32Collection> GetChartRowIDsList()
        {
            //吹出口リスト
            ValleLia.Databases.DbEntityList entityList = new ValleLia.Databases.DbEntityList();
            // Builds the same filtered and sorted list as UpdateText, so that the group at
            // position k here is the group drawn at rows 2k+1 and 2k+2.
            foreach (uint id in this.diffuserIDs)
            {
                ValleLia.Databases.DbEntity tmp = this.FindEntity(id);
                if (tmp != null)
                {
                    entityList.Add(tmp);
                }
            }
            entityList.Sort(new System.Comparison<ValleLia.Databases.DbEntity>(DiffuserList2.CompareList));

            //結果はチャートの行IDリスト
            System.Collections.Generic.List<ValleLia.Tools.UInt32Collection> result = new System.Collections.Generic.List<ValleLia.Tools.UInt32Collection>();

            //吹出口リストのキャッシュ
            int[] chartIndexs = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(-1, entityList.Count));
            // chartIndexs maps each sorted position to its group in result. Sorted [A1, B1, A2]
            // with A1 equal to A2 gives groups [[A1, A2], [B1]] and chartIndexs [0, 1, 0].
            for (int i = 0; i < entityList.Count; i++)
            {
                ValleLia.Databases.DbEntity entity = entityList[i];
                int sameIndex = -1;

                //IDで自動に並ぶ吹出口リストは、型種・区分・風量が同じ物体が連番で隣にある
                //IDで吹出口リストが並んでいるので、前回との比較は、前回と同じ物体か、それともと違う物体かの可能性のみでいけます
                if (i > 0)
                {
                    //前回の物体と違いないか
                    for (int j = 0; j < i; j++)
                    {
                        ValleLia.Databases.DbEntity entity2 = entityList[j];
                        if (this.IsSameData(entity2, entity, false))
                        {
                            sameIndex = j;
                        }
                    }

                    //連番の場合
                    if (sameIndex != -1)
                    {
                        // An equal diffuser joins the group of the last earlier match, the same
                        // rule UpdateText uses to choose the row whose count it raises.
                        int chartIndex = chartIndexs[sameIndex];
                        chartIndexs[i] = chartIndex;
                        result[chartIndex].Add(entity.ID);
                        //次の物体に移る
                        continue;
                    }
                }

                //型種・区分・風量が同じ物体が見つからない場合、新たな行を作る
                ValleLia.Tools.UInt32Collection tmpIDArray = new ValleLia.Tools.UInt32Collection();
                // No earlier match found, so a new group is opened; its index is result.Count - 1
                // before the next pass.
                tmpIDArray.Add(entity.ID);
                result.Add(tmpIDArray);
                int index = result.Count - 1;
                chartIndexs[i] = index;
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はキューブか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsCube(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Cube";
            // Each Is* helper compares the EntityTypeName parameter with one fixed type string; a
            // null or missing name matches none of them.
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はスリムか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsSlender(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Slender";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はアネモか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsAnemo(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Anemo";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はバイパス吹出口か判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsPan(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Pan";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はレジスターか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsRegister(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Register";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はリニア吹出口か判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsLinear(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Linear";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はノズルか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsNozzle(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Nozzle";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はパンカか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsPanker(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Panker";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はベンドキャップか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsBendcap(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Bendcap";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はギャラリーか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsGallery(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Gallery";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はスモークダンパか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsSmoke(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Smoke";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はフードか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsHood(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Hood";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はウェザカバーか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsWeatherCover(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.WeatherCover";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はアネモ方式のアネモか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsAnemo2(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Anemo2";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はアネモ方式のバイパス吹出口か判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsPan2(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Pan2";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はアネモ方式のレジスターか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsRegister2(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Register2";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はアネモ方式のリニア吹出口か判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsLinear2(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Linear2";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はアネモ方式のギャラリーか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsGallery2(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Gallery2";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 物体はアネモ方式のスモークダンパか判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private bool IsSmoke2(ValleLia.Databases.DbEntity ent)
        {
            bool result = false;
            string typeName = "Facility.Diffuser.Smoke2";
            result = (this.GetEntityTypeName(ent) == typeName);
            GC.KeepAlive(this);
            return result;
        }

        public override string EntityType
        {
            get
            {
                // Fixed type key for this entity class.
                return "General.DiffuserList2.DiffuserList2";
            }
        }

        public override ValleLia.Databases.DbEntity Clone()
        {
            // A fresh instance is filled through Copy, so Clone and Copy stay consistent.
            DiffuserList2 list = new DiffuserList2();
            list.Copy(this);
            return list;
        }

        public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
        {
            // The base data is copied first. The ID lists are then refilled element by element, so
            // the copy owns separate lists and later changes to one do not affect the other.
            base.Copy(sourceEntity);
            DiffuserList2 list = sourceEntity as DiffuserList2;
            if (list != null)
            {
                this.diffuserIDs.Clear();
                for (int i = 0; i < list.diffuserIDs.Count; i++)
                {
                    this.diffuserIDs.Add(list.diffuserIDs[i]);
                }
                this.chamberIDs.Clear();
                for (int j = 0; j < list.chamberIDs.Count; j++)
                {
                    this.chamberIDs.Add(list.chamberIDs[j]);
                }
                this.noBox = list.noBox;
                this.autoInputOfRoomName = list.autoInputOfRoomName;
            }
        }

        public override void Read(ValleLia.Tools.DictionaryReader reader)
        {
            // The lists are appended to, not cleared, so reading into a new instance yields
            // exactly the stored IDs. Keys are indexed, as in "DiffuserID.0" and "DiffuserID.1"
            // for a count of 2.
            base.Read(reader);
            int idCount = 0;
            reader.ReadInt32("DiffuserCount", ref idCount);
            uint item = 0u;
            for (int i = 0; i < idCount; i++)
            {
                reader.ReadID("DiffuserID." + i, ref item);
                this.diffuserIDs.Add(item);
            }
            // idCount is reused. If "ChamberCount" is missing, the diffuser count is kept and used for
            // the chamber loop.
            reader.ReadInt32("ChamberCount", ref idCount);
            for (int j = 0; j < idCount; j++)
            {
                reader.ReadID("ChamberID." + j, ref item);
                this.chamberIDs.Add(item);
            }
            // Missing flags leave the current field values, which are false for a new instance.
            reader.ReadBoolean("NoBox", ref this.noBox);
            reader.ReadBoolean("AutoInputOfRoomName", ref this.autoInputOfRoomName);
            GC.KeepAlive(this);
        }

        public override void Write(ValleLia.Tools.DictionaryWriter writer)
        {
            base.Write(writer);
            // Writes the counts before the indexed IDs in the same key pattern that Read expects,
            // so a written list reads back in the same order, duplicates and zeros included.
            writer.WriteInt32("DiffuserCount", this.diffuserIDs.Count);
            for (int i = 0; i < this.diffuserIDs.Count; i++)
            {
                System.Collections.Generic.List<uint> diffuserIDs;
                diffuserIDs = this.diffuserIDs;
                writer.WriteID("DiffuserID." + i, diffuserIDs[i]);
            }
            writer.WriteInt32("ChamberCount", this.chamberIDs.Count);
            for (int j = 0; j < this.chamberIDs.Count; j++)
            {
                System.Collections.Generic.List<uint> chamberIDs;
                chamberIDs = this.chamberIDs;
                writer.WriteID("ChamberID." + j, chamberIDs[j]);
            }
            writer.WriteBoolean("NoBox", this.noBox);
            writer.WriteBoolean("AutoInputOfRoomName", this.autoInputOfRoomName);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName, ValleLia.Databases.DbEntity senderEntity, string parameter1, string parameter2)
        {
            //どっちも無関係なら帰る
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                // When the base class handles the notification, this class does nothing more.
                return true;
            }

            //自分専用
            if (linkageName.StartsWith(LinkageName))
            {
                // Zero entries are skipped so IDs cleared by ReplacedEntityID never match. One
                // redraw is enough even when the sender appears more than once.
                bool updated = false;
                for (int i = 0; i < this.diffuserIDs.Count; i++)
                {
                    if (this.diffuserIDs[i] != 0u && this.diffuserIDs[i] == senderEntity.ID)
                    {
                        this.UpdateText();
                        updated = true;
                        break;
                    }
                }
                // Chamber changes trigger a redraw only when boxes are shown and no diffuser match
                // has already redrawn.
                if (this.noBox == false && updated == false)
                {
                    for (int j = 0; j < this.chamberIDs.Count; j++)
                    {
                        if (this.chamberIDs[j] != 0u && this.chamberIDs[j] == senderEntity.ID)
                        {
                            this.UpdateText();
                            break;
                        }
                    }
                }
                // Any linkage with this class's prefix is reported as handled, even when the
                // sender matched no stored ID.
                return true;
            }

            //部屋
            if (linkageName.StartsWith(LinkageRoomName) && this.AutoInputOfRoomName == true)
            {
                // A room change redraws only while automatic room names are on, since only then
                // does the header depend on rooms.
                this.UpdateText();
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyDeletedLinkage(string linkageName, ValleLia.Databases.DbEntity senderEntity, string parameter1, string parameter2)
        {
            //どっちも無関係なら帰る
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                // When the base class handles the deletion, this class does nothing more.
                return true;
            }

            //自分専用
            if (linkageName.StartsWith(LinkageName))
            {
                // Every entry equal to the deleted sender is removed; i-- re-examines the index
                // after RemoveAt, so two copies of the same ID are both removed. Each removal
                // takes its own Backup.
                bool removed = false;
                for (int i = 0; i < this.diffuserIDs.Count; i++)
                {
                    if (this.diffuserIDs[i] != 0u && 
                        this.diffuserIDs[i] == senderEntity.ID)
                    {
                        //1個消しても大丈夫
                        removed = true;
                        this.Backup();
                        this.diffuserIDs.RemoveAt(i);
                        i--;
                    }
                }
                // Chambers are pruned only when boxes are shown. A deleted chamber alone sets no
                // flag, so it causes no redraw.
                if (this.noBox == false)
                {
                    for (int j = 0; j < this.chamberIDs.Count; j++)
                    {
                        if (this.chamberIDs[j] != 0u && 
                            this.chamberIDs[j] == senderEntity.ID)
                        {
                            //1個消しても大丈夫
                            this.Backup();
                            this.chamberIDs.RemoveAt(j);
                            j--;
                        }
                    }
                }
                
                // When the last diffuser is gone the chart deletes itself; otherwise the rows are
                // rebuilt without the removed entries.
                if(removed == true)
                {
                    //最後の一個になったらやめる
                    if (this.diffuserIDs.Count == 0)
                    {
                        this.Delete();
                    }
                    else
                    {
                        this.UpdateText();
                    }
                }
                return true;
            }

            //部屋
            if (linkageName.StartsWith(LinkageRoomName) && this.AutoInputOfRoomName == true)
            {
                // Deleting a linked room redraws the header while automatic room names are on.
                this.UpdateText();
                return true;
            }

            return false;
        }

        public override void AfterNotifyLinkedEntity()
        {
            //部屋
            if (this.AutoInputOfRoomName == true)
            {
                // Room links are rebuilt after linked entities have been notified, so they follow
                // diffusers that changed rooms.
                this.UpdateLinkToRooms();
            }
        }

        public override void ReplacedEntityID(ValleLia.Databases.ReplacedInformation info)
        {
            // IDs are mapped through the replacement dictionary after the base class updates its
            // own data. The chamber list is remapped only inside the non-empty diffuser check, so
            // with no diffusers it is left unchanged.
            base.ReplacedEntityID(info);
            if ((this.diffuserIDs != null && this.diffuserIDs.Count > 0))
            {
                this.Backup();
                for (int i = 0; i < this.diffuserIDs.Count; i++)
                {
                    uint oldID = this.diffuserIDs[i];
                    if (info.Dictionary.ContainsKey(oldID) == true)
                    {
                        this.diffuserIDs[i] = info.Dictionary[oldID];
                    }
                    else
                    {
                        // IDs with no replacement become 0, which FindEntity lookups skip in
                        // UpdateText and which the notification handlers ignore.
                        this.diffuserIDs[i] = 0;
                    }
                }

                for (int i = 0; i < this.chamberIDs.Count; i++)
                {
                    uint oldID = this.chamberIDs[i];
                    if (info.Dictionary.ContainsKey(oldID) == true)
                    {
                        this.chamberIDs[i] = info.Dictionary[oldID];
                    }
                    else
                    {
                        this.chamberIDs[i] = 0;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanEdit(ChartCellAddress address)
        {
            // Only the header cell can be edited, and only while the room name is typed by hand;
            // every other cell is generated by UpdateText.
            return address.RowIndex == 0 && address.ColumnIndex == 0 && !this.AutoInputOfRoomName;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanDeleteRow(int rowIndex)
        {
            // Rows cannot be deleted one by one, and DeleteRow and DeleteColumn below do nothing,
            // so the layout comes only from UpdateText.
            return false;
        }

        public override void DeleteRow(int rowIndex)
        {
        }

        public override void DeleteColumn(int columnIndex)
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            // Base parameters take precedence; this class adds only AutoInputOfRoomName.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            if (!(name == "AutoInputOfRoomName"))
            {
                return false;
            }
            bool autoInput = this.AutoInputOfRoomName;
            // The flag is returned through bool.ToString, giving "True" or "False".
            value = autoInput.ToString();
            GC.KeepAlive(this);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name != "AutoInputOfRoomName")
            {
                return false;
            }
            // Goes through the property setter, so room links and the header update exactly as
            // when the flag is set in code.
            this.AutoInputOfRoomName = ValleLia.Math.StringConvert.ToBoolean(value);
            GC.KeepAlive(this);
            return true;
        }

        public override System.Collections.Specialized.StringCollection GetPropertyIDs(ValleLia.Databases.GetPropertyIDsArg arg)
        {
            System.Collections.Specialized.StringCollection result = base.GetPropertyIDs(arg);
            // Adds the automatic room name flag to the base property list under the ID checked by
            // GetPropertyState.
            result.Add("Chart.AutoInputOfRoomName");
            GC.KeepAlive(this);
            return result;
        }

        public override ValleLia.Databases.DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            //基本は無条件で設定可に
            ValleLia.Databases.DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);

            //詳細判定は今のままにやっていい
            if(propertyState == ValleLia.Databases.DbEntity.PropertyState.Normal)
            {
                // The flag is reported as ReadOnly only when the base state is Normal; any other
                // base state is kept as it is.
                propertyState = ((!(propertyID == "Chart.AutoInputOfRoomName")) ? propertyState : ValleLia.Databases.DbEntity.PropertyState.ReadOnly);
            }

            GC.KeepAlive(this);
            return propertyState;
        }

        /// <summary>
        /// 物体リストSortで使われる比較メソッド
        /// </summary>
        /// <param name="output1"></param>
        /// <param name="output2"></param>
        /// <returns></returns>
        public static int CompareList(ValleLia.Databases.DbEntity output1, ValleLia.Databases.DbEntity output2)
        {
            // Nulls sort first. Two nulls give 0, and a null first with a non-null second gives
            // ~0, which is -1.
            bool firstNull = output1 == null;
            bool secondNull = output2 == null;
            if (firstNull)
            {
                int result = 0;
                if (!secondNull)
                {
                    result = ~result;
                }
                return result;
            }
            if (secondNull)
            {
                return 1;
            }
            // A new instance is created only to call the instance helpers. Its noBox is false, so
            // the box purpose fallback is always read no matter how the list being sorted is set.
            DiffuserList2 list = new DiffuserList2();
            string purpose = list.GetPurpose(output1);
            string purpose2 = list.GetPurpose(output2);
            //ボックス区分を取得
            if (string.IsNullOrEmpty(purpose) || purpose == "?")
            {
                purpose = list.GetBoxPurpose(output1);
            }
            if (string.IsNullOrEmpty(purpose2) || purpose2 == "?")
            {
                purpose2 = list.GetBoxPurpose(output2);
            }

            //区分の比較
            bool hasPurpose1 = !string.IsNullOrEmpty(purpose) && purpose != "?";
            bool hasPurpose2 = !string.IsNullOrEmpty(purpose2) && purpose2 != "?";
            // Diffusers that have a purpose come before those without one; "?" again counts as
            // none.
            if (hasPurpose1 != hasPurpose2)
            {
                if (hasPurpose1 == true)
                {
                    //output1を前に
                    return -1;
                }
                else
                {
                    //output2を前に
                    return 1;
                }
            }
            else
            {
                if (hasPurpose1 == true)
                {
                    string purposeType = list.GetPurposeType(output1);
                    string purposeType2 = list.GetPurposeType(output2);

                    // Different purpose types rank 給気, then 外気, 還気, 排気, 排煙, then any other value.
                    // For example, 還気 against 外気 returns 1, putting output2 first.
                    if (purposeType != purposeType2)
                    {
                        if(purposeType == "給気")
                        {
                            return -1;
                        }
                        else if(purposeType == "外気")
                        {
                            if(purposeType2 == "給気")
                            {
                                return 1;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                        else if(purposeType == "還気")
                        {
                            if(purposeType2 == "給気" || purposeType2 == "外気")
                            {
                                return 1;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                        else if(purposeType == "排気")
                        {
                            if(purposeType2 == "給気" || purposeType2 == "外気" || purposeType2 == "還気")
                            {
                                return 1;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                        else if(purposeType == "排煙")
                        {
                            if(purposeType2 == "給気" || purposeType2 == "外気" || purposeType2 == "還気" || purposeType2 == "排気")
                            {
                                return 1;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                        else
                        {
                            if(purposeType2 == "給気" || purposeType2 == "外気" || purposeType2 == "還気" || purposeType2 == "排気" || purposeType2 == "排煙")
                            {
                                return 1;
                            }
                            else
                            {
                                return -1;
                            }
                        }
                    }
                    else
                    {
                        // Equal purpose types, or no purpose on either side, fall through to the
                        // type ordering in CompareSub.
                        return CompareSub(output1, output2);
                    }
                }
                else
                {
                    return CompareSub(output1, output2);
                }
            }
        }

        public static int CompareSub(ValleLia.Databases.DbEntity entity1, ValleLia.Databases.DbEntity entity2)
        {
            DiffuserList2 list = new DiffuserList2();
            // The same entity type in the same parts folder counts as equal, so such diffusers
            // keep no particular order relative to each other.
            if(list.GetEntityTypeName(entity1) == list.GetEntityTypeName(entity2) &&
               list.GetPartsFolderID(entity1)  == list.GetPartsFolderID(entity2))
            {
                return 0;
            }

            //アネモ
            if(list.IsAnemo(entity1) == true ||
               list.IsAnemo2(entity1) == true)
            {
                // The type ranking runs anemo, pan, linear in a BL folder, linear in a CL folder,
                // register, nozzle, panker, bend cap, weather cover, gallery, smoke, hood, then
                // everything else. Each branch returns 1 only when entity2 is in an earlier rank.
                return -1;
            }
            //パン
            else if(list.IsPan(entity1) == true ||
                    list.IsPan2(entity1) == true)
            {
                if(list.IsAnemo(entity2)   == true ||
                   list.IsAnemo2(entity2)  == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //BLパターン
            else if((list.IsLinear(entity1)  == true ||
                     list.IsLinear2(entity1) == true) && 
                     ValleLia.Tools.PartsID.IsDiffuserBLFolderID(list.GetPartsFolderID(entity1)))
            {
                // A BL linear goes after anemo and pan types and before everything else, including
                // CL linears.
                if(list.IsAnemo(entity2)   == true ||
                   list.IsAnemo2(entity2)  == true ||
                   list.IsPan(entity2)     == true ||
                   list.IsPan2(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    //packageのBLパターン 
                    return -1;
                }
            }
            //CLパターン
            else if((list.IsLinear(entity1)  == true ||
                     list.IsLinear2(entity1) == true) && 
                     ValleLia.Tools.PartsID.IsDiffuserCLFolderID(list.GetPartsFolderID(entity1)))
            {
                // A CL linear additionally yields to BL linears, checked through the folder ID of
                // entity2.
                if(list.IsAnemo(entity2)   == true ||
                   list.IsAnemo2(entity2)  == true ||
                   list.IsPan(entity2)     == true ||
                   list.IsPan2(entity2)    == true || 
                   ((list.IsLinear(entity2)  == true || list.IsLinear2(entity2)  == true) && ValleLia.Tools.PartsID.IsDiffuserBLFolderID(list.GetPartsFolderID(entity2))))
                {
                    return 1;
                }
                else
                {
                    //packageのCLパターン 
                    return -1;
                }
            }
            //レジスター
            else if(list.IsRegister(entity1)  == true ||
                    list.IsRegister2(entity1) == true)
            {
                // A register yields to linears of any folder, since this branch does not check
                // entity2's parts folder.
                if(list.IsAnemo(entity2)   == true ||
                   list.IsAnemo2(entity2)  == true ||
                   list.IsPan(entity2)     == true ||
                   list.IsPan2(entity2)    == true || 
                   list.IsLinear(entity2)  == true ||
                   list.IsLinear2(entity2) == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //ノズル
            else if(list.IsNozzle(entity1)  == true)
            {
                if(list.IsAnemo(entity2)    == true ||
                   list.IsAnemo2(entity2)   == true ||
                   list.IsPan(entity2)      == true ||
                   list.IsPan2(entity2)     == true || 
                   list.IsLinear(entity2)   == true ||
                   list.IsLinear2(entity2)  == true ||
                   list.IsRegister(entity2) == true ||
                   list.IsRegister2(entity2) == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //パンカ
            else if(list.IsPanker(entity1)  == true)
            {
                if(list.IsAnemo(entity2)    == true ||
                   list.IsAnemo2(entity2)   == true ||
                   list.IsPan(entity2)      == true ||
                   list.IsPan2(entity2)     == true || 
                   list.IsLinear(entity2)   == true ||
                   list.IsLinear2(entity2)  == true ||
                   list.IsRegister(entity2) == true ||
                   list.IsRegister2(entity2) == true ||
                   list.IsNozzle(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //ベンドキャップ
            else if(list.IsBendcap(entity1)  == true)
            {
                if(list.IsAnemo(entity2)    == true ||
                   list.IsAnemo2(entity2)   == true ||
                   list.IsPan(entity2)      == true ||
                   list.IsPan2(entity2)     == true || 
                   list.IsLinear(entity2)   == true ||
                   list.IsLinear2(entity2)  == true ||
                   list.IsRegister(entity2) == true ||
                   list.IsRegister2(entity2) == true ||
                   list.IsNozzle(entity2)    == true ||
                   list.IsPanker(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            // ウエザーカバー
            else if(list.IsWeatherCover(entity1)  == true)
            {
                if(list.IsAnemo(entity2)    == true ||
                   list.IsAnemo2(entity2)   == true ||
                   list.IsPan(entity2)      == true ||
                   list.IsPan2(entity2)     == true || 
                   list.IsLinear(entity2)   == true ||
                   list.IsLinear2(entity2)  == true ||
                   list.IsRegister(entity2) == true ||
                   list.IsRegister2(entity2) == true ||
                   list.IsNozzle(entity2)    == true ||
                   list.IsPanker(entity2)    == true ||
                   list.IsBendcap(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //ギャラリー
            else if(list.IsGallery(entity1)  == true ||
                    list.IsGallery2(entity1) == true)
            {
                if(list.IsAnemo(entity2)    == true ||
                    list.IsAnemo2(entity2)   == true ||
                    list.IsPan(entity2)      == true ||
                    list.IsPan2(entity2)     == true || 
                    list.IsLinear(entity2)   == true ||
                    list.IsLinear2(entity2)  == true ||
                    list.IsRegister(entity2) == true ||
                    list.IsRegister2(entity2) == true ||
                    list.IsNozzle(entity2)    == true ||
                    list.IsPanker(entity2)    == true ||
                    list.IsBendcap(entity2)    == true ||
                    list.IsWeatherCover(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //スモーク
            else if(list.IsSmoke(entity1)  == true ||
                    list.IsSmoke2(entity1) == true)
            {
                if(list.IsAnemo(entity2)    == true ||
                    list.IsAnemo2(entity2)   == true ||
                    list.IsPan(entity2)      == true ||
                    list.IsPan2(entity2)     == true || 
                    list.IsLinear(entity2)   == true ||
                    list.IsLinear2(entity2)  == true ||
                    list.IsRegister(entity2) == true ||
                    list.IsRegister2(entity2) == true ||
                    list.IsNozzle(entity2)    == true ||
                    list.IsPanker(entity2)    == true ||
                    list.IsBendcap(entity2)    == true ||
                    list.IsWeatherCover(entity2)    == true ||
                    list.IsGallery(entity2)    == true ||
                    list.IsGallery2(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //フード
            else if(list.IsHood(entity1)  == true)
            {
                if(list.IsAnemo(entity2)    == true ||
                   list.IsAnemo2(entity2)   == true ||
                   list.IsPan(entity2)      == true ||
                   list.IsPan2(entity2)     == true || 
                   list.IsLinear(entity2)   == true ||
                   list.IsLinear2(entity2)  == true ||
                   list.IsRegister(entity2) == true ||
                   list.IsRegister2(entity2) == true ||
                   list.IsNozzle(entity2)    == true ||
                   list.IsPanker(entity2)    == true ||
                   list.IsBendcap(entity2)    == true ||
                   list.IsWeatherCover(entity2)    == true ||
                   list.IsGallery(entity2)    == true ||
                   list.IsGallery2(entity2)    == true ||
                   list.IsSmoke(entity2)    == true ||
                   list.IsSmoke2(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            //それ以外
            else
            {
                // Types outside the named ranks, including linears in neither folder, go after
                // every named type.
                if(list.IsAnemo(entity2)    == true ||
                   list.IsAnemo2(entity2)   == true ||
                   list.IsPan(entity2)      == true ||
                   list.IsPan2(entity2)     == true || 
                   list.IsLinear(entity2)   == true ||
                   list.IsLinear2(entity2)  == true ||
                   list.IsRegister(entity2) == true ||
                   list.IsRegister2(entity2) == true ||
                   list.IsNozzle(entity2)    == true ||
                   list.IsPanker(entity2)    == true ||
                   list.IsBendcap(entity2)    == true ||
                   list.IsWeatherCover(entity2)    == true ||
                   list.IsGallery(entity2)    == true ||
                   list.IsGallery2(entity2)    == true ||
                   list.IsSmoke(entity2)    == true ||
                   list.IsSmoke2(entity2)    == true ||
                   list.IsHood(entity2)    == true)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(ValleLia.Databases.DbEntity dbEntity)
        {
            // Any entity that is not a DiffuserList2 is never treated as near.
            DiffuserList2 list = dbEntity as DiffuserList2;
            if (list == null)
            {
                return false;
            }
            int count = list.diffuserIDs.Count;
            if (this.diffuserIDs.Count != count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // The ID lists must match element by element in the same order; the same IDs in
            // another order do not count as near.
            for (int i = 0; i < this.diffuserIDs.Count; i++)
            {
                uint otherId = list.diffuserIDs[i];
                if (this.diffuserIDs[i] != otherId)
                {
                    return false;
                }
            }
            int count2 = list.chamberIDs.Count;
            if (this.chamberIDs.Count != count2)
            {
                GC.KeepAlive(this);
                return false;
            }
            for (int j = 0; j < this.chamberIDs.Count; j++)
            {
                uint otherChamberId = list.chamberIDs[j];
                if (this.chamberIDs[j] != otherChamberId)
                {
                    return false;
                }
            }
            // Sizes are compared with IsNearValue rather than exact equality.
            if (!ValleLia.Math.Calc.IsNearValue(this.chartHeight, list.chartHeight))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!ValleLia.Math.Calc.IsNearValue(this.chartCol1Width, list.chartCol1Width))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!ValleLia.Math.Calc.IsNearValue(this.chartCol2Width, list.chartCol2Width))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.noBox != list.noBox)
            {
                return false;
            }
            // All class-specific data match, so the decision passes to the base comparison.
            return base.IsNearShapeForOverlapEntity(list);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsLinkingExternalEntity(uint externalID)
        {
            // Returns true as soon as any diffuser's room is an external entity with the given
            // external ID. This lookup passes true to GetRoomEntity where UpdateLinkToRooms passes
            // false.
            foreach (uint diffuserID in this.diffuserIDs)
            {
                ValleLia.Databases.DbEntity entity = this.FindEntity(diffuserID);
                if (entity != null)
                {
                    ValleLia.Databases.DbEntity roomEntity = this.GetRoomEntity(entity, true);
                    if (roomEntity != null && roomEntity.IsExternal && roomEntity.ExternalID == externalID)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsLinkingExternalEntity()
        {
            // Same search as the overload above, but any external room counts.
            foreach (uint diffuserID in this.diffuserIDs)
            {
                ValleLia.Databases.DbEntity entity = this.FindEntity(diffuserID);
                if (entity != null)
                {
                    ValleLia.Databases.DbEntity roomEntity = this.GetRoomEntity(entity, true);
                    if (roomEntity != null && roomEntity.IsExternal)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool UpdateMeInLinkExternal()
        {
            // An external chart reports no update; otherwise the text is rebuilt only when room
            // names are automatic, and the return value tells whether that happened.
            if (this.IsExternal == true)
            {
                return false;
            }
            if (this.AutoInputOfRoomName == true)
            {
                this.UpdateText();
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ReplaceExternalEntityIDs(uint externalID, ValleLia.Tools.UInt32Dictionary replaceIDs)
        {
            // Always reports that no external IDs were replaced and changes nothing.
            return false;
        }
        #endregion
    }
}
