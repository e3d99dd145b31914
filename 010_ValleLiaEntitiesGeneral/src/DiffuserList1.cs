/*
 * A chart entity that lists a group of diffusers: one row each for room name, fixture name and air
 * volume, plus box and insulation rows unless NoBox is set. A row count "×N" sits in the third
 * column. It keeps the IDs of its diffusers and of their chamber boxes, and registers a linkage
 * item for each one so that changes and deletions come back through NotifyLinkage and
 * NotifyDeletedLinkage. CreateChart lays out the grid first. AddDiffuser, RemoveDiffuser and the
 * callbacks then change the ID lists and call UpdateText, which rebuilds every value cell from the
 * entities' parameters. Copy, Read and Write carry the ID lists and flags; each state change is
 * preceded by Backup.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Holds diffuser and chamber IDs as its data and keeps the chart cells in sync with the
    /// parameters of those entities.
    /// </summary>
    [Serializable]
    public class DiffuserList1 : Chart, ILinkExternalEntity
    {
        /// <summary>
        /// Prefix for diffuser and box linkage names, built as prefix plus "(id)". For example,
        /// entity 42 gives "DiffuserList1Link(42)". NotifyLinkage tells the two kinds of link apart
        /// with StartsWith, and the room prefix below does not begin with this one.
        /// </summary>
        public const string LinkageName = "DiffuserList1Link";
        /// <summary>
        /// Prefix for room linkage items; UpdateLinkToRooms deletes and re-adds all of them.
        /// </summary>
        public const string LinkageRoomName = "DiffuserList1RoomLink";
        /// <summary>
        /// Diffuser IDs in the order they were added. The entry at index 0 is the reference for
        /// ContainsSameDiffuser. Entries set to 0 by ReplacedEntityID are skipped by the callbacks.
        /// </summary>
        private List<uint> diffuserIDs;
        /// <summary>
        /// Box IDs taken from the diffusers' ChamberID parameter; UpdateText replaces the whole
        /// list on every pass.
        /// </summary>
        private List<uint> chamberIDs;
        /// <summary>
        /// Row height and the three column widths applied by CreateChart. Copy, Read and Write here
        /// do not include them, so they keep the constructor values.
        /// </summary>
        private double chartHeight;
        private double chartCol1Width;
        private double chartCol2Width;
        private double chartCol3Width;
        /// <summary>
        /// When true the chart has only three rows, and all box and chamber handling is skipped.
        /// </summary>
        private bool noBox;
        /// <summary>
        /// Set by UpdateText when a diffuser without a chamber name falls back to its manual
        /// with-box size. On a later pass it is compared with the first diffuser's flag to decide
        /// whether rows 3 and 4 are cleared.
        /// </summary>
        private bool isWithBox;
        /// <summary>
        /// When true, cell (0,1) is filled from the diffusers' rooms and links to those rooms are
        /// kept; when false the cell is editable.
        /// </summary>
        private bool autoInputOfRoomName;

        /// <summary>
        /// Defaults: rows 5.0 high; columns 15, 35 and 7 wide. The lists start empty, so UpdateText
        /// does nothing until a diffuser is added.
        /// </summary>
        public DiffuserList1()
        {
            diffuserIDs = new List<uint>();
            chamberIDs = new List<uint>();
            chartHeight = 5.0;
            chartCol1Width = 15;
            chartCol2Width = 35;
            chartCol3Width = 7;
        }

        #region プロパティ

        /// <summary>
        /// Reads and writes cell (0,1); the setter skips the write when the text is unchanged.
        /// </summary>
        public virtual string RoomName
        {
            get
            {
                return base.get_Text(0, 1);
            }
            set
            {
                if (get_Text(0, 1) != value)
                {
                    set_Text(0, 1, value);
                }
            }
        }
        /// <summary>
        /// Only records a change of the flag. The row count is fixed when CreateChart runs, so the
        /// flag should be set before that call.
        /// </summary>
        public bool NoBox
        {
            get
            {
                return noBox;
            }
            set
            {
                if (noBox != value)
                {
                    Backup();
                    noBox = value;
                }
            }
        }

        public override bool CanToChart => true;

        /// <summary>
        /// Turning the flag on or off always rebuilds the room links, because UpdateLinkToRooms
        /// removes them first. Only turning it on refills the room cell; turning it off leaves the
        /// last generated text in place for the user to edit.
        /// </summary>
        public bool AutoInputOfRoomName
        {
            get
            {
                return autoInputOfRoomName;
            }
            set
            {
                if (AutoInputOfRoomName != value)
                {
                    Backup();
                    autoInputOfRoomName = value;
                    UpdateLinkToRooms();
                    if (AutoInputOfRoomName)
                    {
                        UpdateText();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// リストを作成
        /// </summary>
        public void CreateChart(string RoomName)
        {
            // Builds a grid of 3 rows when NoBox is set and 5 rows otherwise, always with 3
            // columns. Row indexes 3 and 4, which UpdateText writes to when NoBox is false, exist
            // only if NoBox had the same value when this ran.
            int rowMax;

            if (noBox)
            {
                rowMax = 3;
            }
            else
            {
                rowMax = 5;
            }

            chartForm.CreateChart(rowMax, 3);

            Setting setting = new Setting();
            for (int i = 0; i < rowMax; i++)
            {
                // Each cell needs CreateStyle before its style can be read. The text setting is
                // fetched, changed and assigned back so that the new alignment is stored: column 0
                // is centred, columns 1 and 2 are left aligned.
                chartForm[i, 0].CreateStyle();
                setting = chartForm[i, 0].Style.TextSetting;
                setting.Position = Alignment.Center;
                chartForm[i, 0].Style.TextSetting = setting;
                chartForm[i, 1].CreateStyle();
                setting = chartForm[i, 1].Style.TextSetting;
                setting.Position = Alignment.Left;
                chartForm[i, 1].Style.TextSetting = setting;
                chartForm[i, 2].CreateStyle();
                setting = chartForm[i, 2].Style.TextSetting;
                setting.Position = Alignment.Left;
                chartForm[i, 2].Style.TextSetting = setting;
                // Column 2 loses its top, right and bottom borders so that the count cell reads as
                // a tag beside the value column.
                chartForm[i, 2].SetBorder(ChartBorderType.Top, null);
                chartForm[i, 2].SetBorder(ChartBorderType.Right, null);
                chartForm[i, 2].SetBorder(ChartBorderType.Bottom, null);
                double chartheight = chartHeight;
                chartForm.Rows.set_Height(i, chartheight);
            }
            // Widths go to columns 0, 1 and 2 in that order. With the defaults they are 15, 35 and
            // 7.
            double col3 = chartCol1Width;
            chartForm.Columns.set_Width(0, col3);
            double col2 = chartCol2Width;
            chartForm.Columns.set_Width(1, col2);
            double col1 = chartCol3Width;
            chartForm.Columns.set_Width(2, col1);
            // The room name is written after layout. Display text and row heights are refreshed
            // last so that they measure the final content.
            this.set_Text(0, 1, RoomName);
            this.chartForm.UpdateDisplayText();
            this.chartForm.UpdateRowsHeight(false);
        }

        /// <summary>
        /// ↑のリスト内容をクリア
        /// </summary>
        public void ClearDiffuserList()
        {
            // Empties both ID lists only. Linkage items and cell text stay as they are until
            // UpdateText or another change runs.
            Backup();
            diffuserIDs.Clear();
            chamberIDs.Clear();
        }

        /// <summary>
        /// リストに項目を追加
        /// </summary>
        public void AddDiffuser(DbEntity entity)
        {
            // Registers the diffuser, then its box if one exists, under the same name prefix, so
            // changes to either come through the diffuser branch of NotifyLinkage. Adding an
            // entity twice appends its ID twice, and the "×N" count rises by two.
            Backup();
            base.AddLinkageItem(LinkageName + "(" + entity.ID + ")", entity, null, null);
            diffuserIDs.Add(entity.ID);
            if (noBox == false)
            {
                // Only a chamber-derived box name counts here, because false is passed. The box ID
                // comes from the ChamberID parameter, and if it does not parse as an unsigned
                // integer no box link is made.
                if (string.IsNullOrEmpty(this.GetBoxName(entity, false)) == false)
                {
                    uint checkCboxID;
                    if (uint.TryParse(this.GetBoxID(entity), out checkCboxID)) // 新方式で、boxの名前パラメータが保存されているなら
                    {
                        var cbox = FindEntity(checkCboxID);
                        base.AddLinkageItem(LinkageName + "(" + checkCboxID + ")", cbox, null, null);
                        this.chamberIDs.Add(checkCboxID);

                    }
                }
            }
            // Room links are refreshed before the text, so that the new diffuser's room is linked
            // when auto input is on.
            if (AutoInputOfRoomName)
            {
                UpdateLinkToRooms();
            }
            UpdateText();
        }

        /// <summary>
        /// リストから削除
        /// </summary>
        public void RemoveDiffuser(DbEntity entity)
        {
            // An ID that is not in the list does nothing, not even Backup. The box to unlink is
            // found again from the entity's current parameters, in the same way as in AddDiffuser.
            if (diffuserIDs.Contains(entity.ID))
            {
                Backup();
                base.DeleteLinkageItem(LinkageName + "(" + entity.ID + ")");
                diffuserIDs.Remove(entity.ID);

                if (noBox == false)
                {
                    if (string.IsNullOrEmpty(this.GetBoxName(entity, false)) == false)
                    {
                        uint checkCboxID;
                        if (uint.TryParse(this.GetBoxID(entity), out checkCboxID))
                        {
                            base.DeleteLinkageItem(LinkageName + "(" + checkCboxID + ")");
                            this.chamberIDs.Remove(checkCboxID);
                        }
                    }
                }
                // Removing the last diffuser deletes the whole chart entity instead of leaving an
                // empty table.
                if (diffuserIDs.Count > 0)
                {
                    if (AutoInputOfRoomName)
                    {
                        UpdateLinkToRooms();
                    }
                    UpdateText();
                }
                else
                {
                    Delete();
                }
            }
        }

        /// <summary>
        /// 中身が同じ吹出口を引数のエンティティが含まれているか？
        /// </summary>
        public bool ContainsSameDiffuser(DbEntity entity, bool roomCheck)
        {
            // An empty list accepts any diffuser. Otherwise only the first diffuser is compared,
            // on the assumption that every entry already matches it. If that first diffuser can no
            // longer be found, the answer is false.
            bool result = false;
            if (diffuserIDs.Count > 0)
            {
                DbEntity firstDiffuser = FindEntity(diffuserIDs[0]);
                if (firstDiffuser != null && IsSameData(entity, firstDiffuser, roomCheck))
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only the air-volume cell (2,1) maps to diffusers. Any address in it returns all IDs;
        /// every other address returns an empty array.
        /// </summary>
        public override uint[] GetDiffuserIDs(ChartCellAddress address)
        {
            ChartCellAddress[] diffuserAirVolumeCells = this.GetDiffuserAirVolumeCells();
            for (int index = 0; index < diffuserAirVolumeCells.Length; ++index)
            {
                if (ChartCellAddress.Equals(diffuserAirVolumeCells[index], address))
                    return diffuserIDs.ToArray();
            }
            return new uint[0];
        }

        /// <summary>
        /// Returns a new collection, so changes to it do not reach the internal list.
        /// </summary>
        public UInt32Collection GetDiffuserIDs()
        {
            UInt32Collection result = new UInt32Collection();
            result.AddRange(this.diffuserIDs);
            return result;
        }

        #region ボックスを含んでいるかどうか
        /// <summary>
        /// ボックスを含んでいるか？
        /// </summary>
        public bool ContainsBox()
        {
            // Returns true at the first found diffuser that has a chamber box name or, with its
            // manual with-box flag set, a WithBoxChamberSize. It always returns false when NoBox
            // is set.
            if (noBox == false)
            {
                for (int i = 0; i < diffuserIDs.Count; i++)
                {
                    DbEntity diffuser = FindEntity(diffuserIDs[i]);
                    if (diffuser != null)
                    {
                        bool isDiffuserWithBox = StringConvert.ToBoolean(diffuser.GetParameter("IsManualDiffuserWithBox"));
                        if (string.IsNullOrEmpty(GetBoxName(diffuser, isDiffuserWithBox)) == false)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region 文章の更新
        /// <summary>
        /// 文章を更新
        /// </summary>
        public void UpdateText()
        {
            // Rebuilds every value cell from the current diffusers. Each row collects its distinct
            // values in first-seen order and joins them with ", ". Diffusers that cannot be found
            // are skipped but still counted in "×N".
            if (diffuserIDs.Count == 0)
            {
                return;
            }

            string purpose;
            DbEntity entity;

            // These lists remember the values already written, so each distinct value appears once
            // per row.
            List<string> sameTypeName = new List<string>();
            List<string> sameAirVolume = new List<string>();
            List<string> sameTypeOfFrame = new List<string>();
            List<string> sameInsulation = new List<string>();
            List<uint> NewChamberIDs = new List<uint>();

            // The first two flags record that "なし" is already in row 3 or row 4. The two "New"
            // flags record that the first diffuser had no box, so the first box value found later
            // is written with "なし, " in front of it.
            bool blncheckTypeOfFrame = false;
            bool blncheckInsulation = false;
            bool blncheckNewTypeOfFrame = false;
            bool blncheckNewInsulation = false;
            // Computed once from all diffusers before the loop, because the clearing and "なし"
            // rules below depend on the whole list.
            bool blnContainsBox = ContainsBox();

            bool blnIsChamber;
            string strTypeOfFrame;
            Backup();

            // Labels for rows 0 to 3 in column 0. The box label is written only when the box rows
            // exist.
            string strRoomName = "室　名";
            chartForm[0, 0].Text = strRoomName;

            string strTypeName = "器具名";
            chartForm[1, 0].Text = strTypeName;

            string strAirVolume = "風　量";
            chartForm[2, 0].Text = strAirVolume;

            if (noBox == false)
            {
                strTypeOfFrame = "ボックス";
                chartForm[3, 0].Text = strTypeOfFrame;
            }

            List<string> sameRoomName = new List<string>();

            for (int i = 0; i < diffuserIDs.Count; i++)
            {
                entity = FindEntity(diffuserIDs[i]);
                if (entity != null)
                {
                    // 室名
                    string roomName = this.GetRoomName(entity);
                    // Room names are only collected here; they are sorted and written after the
                    // loop.
                    if (sameRoomName.Contains(roomName) == false)
                    {
                        sameRoomName.Add(roomName);
                    }

                    // 器具名
                    string typeName = this.GetTypeName(entity);
                    // The first distinct name replaces the cell text, and later ones are appended.
                    // For types A, B, A the cell reads "A, B".
                    if (sameTypeName.Contains(typeName) == false)
                    {
                        if (sameTypeName.Count == 0)
                        {
                            chartForm[1, 1].Text = typeName;
                        }
                        else
                        {
                            chartForm[1, 1].Text += ", " + typeName;
                        }
                        sameTypeName.Add(typeName);
                    }

                    // 風量
                    purpose = this.GetPurpose(entity);
                    if (string.IsNullOrEmpty(purpose) || purpose == "?")
                    {
                        purpose = this.GetBoxPurpose(entity);
                    }
                    // With purpose "S" and volume "1200" the value is "S 1,200 m³/h". With no
                    // volume, or "0", it is just "S". The format rounds to a whole number, so
                    // 1234.6 shows as 1,235.
                    if (string.IsNullOrEmpty(purpose) == false && purpose != "?")
                    {
                        string strVoleme = this.GetAirVolume(entity);
                        if (string.IsNullOrEmpty(strVoleme) == false && strVoleme != "0")
                        {
                            double value = StringConvert.ToDouble(strVoleme);
                            purpose = string.Format("{0} {1:#,##0} m³/h", purpose, value);
                        }
                        else
                        {
                            purpose = string.Format("{0}", purpose);
                        }
                    }
                    else
                    {
                        // With no usable purpose, only the volume is shown, as in "1,200 m³/h".
                        // With no volume as well, the value is empty.
                        string strVoleme = this.GetAirVolume(entity);
                        if (string.IsNullOrEmpty(strVoleme) == false && strVoleme != "0")
                        {
                            double value = StringConvert.ToDouble(strVoleme);
                            purpose = string.Format("{0:#,##0} m³/h", value);
                        }
                        else
                        {
                            purpose = "";
                        }
                    }
                    // An empty value is never stored in the list. If the first diffuser yields "",
                    // the cell becomes empty, and the next non-empty value still takes the
                    // first-value branch and replaces it instead of appending.
                    if (sameAirVolume.Contains(purpose) == false)
                    {
                        if (sameAirVolume.Count == 0)
                        {
                            chartForm[2, 1].Text = purpose;
                        }
                        else if (string.IsNullOrEmpty(purpose) == false)
                        {
                            chartForm[2, 1].Text += ", " + purpose;
                        }
                        if (string.IsNullOrEmpty(purpose) == false)
                        {
                            sameAirVolume.Add(purpose);
                        }
                    }

                    if (noBox == false)
                    {
                        // When any diffuser has a box, rows 3 and 4 are cleared on every iteration
                        // until the first box name or insulation is collected. Otherwise the
                        // editable rows keep their hand-typed text.
                        if (sameTypeOfFrame.Count == 0 && blnContainsBox)
                        {
                            chartForm[3, 1].Text = "";
                        }
                        if (sameInsulation.Count == 0 && blnContainsBox)
                        {
                            chartForm[4, 1].Text = ""; ;
                        }
                        // ボックス
                        blnIsChamber = false;
                        bool isDiffuserWithBox = StringConvert.ToBoolean(entity.GetParameter("IsManualDiffuserWithBox"));
                        string typeOfFrame = this.GetBoxName(entity, false); // ボックスを含まないかどうかの確認を行うため、falseで指定
                        if (string.IsNullOrEmpty(typeOfFrame) == false)
                        {
                            blnIsChamber = true;
                            uint checkCboxID = StringConvert.ToUInt32(this.GetBoxID(entity));
                            if (checkCboxID > 0)
                            {
                                NewChamberIDs.Add(checkCboxID);
                            }
                        }
                        else
                        {
                            // Without a chamber name, a diffuser flagged as manual with-box falls
                            // back to its own box size. This also sets isWithBox, which keeps its
                            // value across later calls.
                            if (isDiffuserWithBox)
                            {
                                typeOfFrame = this.GetBoxName(entity, isDiffuserWithBox);
                                isWithBox = true;
                            }
                        }


                        // Only the entry at index 0 takes this branch, and only if it is found. A
                        // change in with-box state since the last pass clears both box rows, and
                        // the "New" flags make the next box value carry a leading "なし".
                        if (string.IsNullOrEmpty(typeOfFrame))
                        {
                            if (i == 0)
                            {
                                if (isWithBox != isDiffuserWithBox)
                                {
                                    chartForm[3, 1].Text = "";
                                    chartForm[4, 1].Text = "";
                                    isWithBox = false;
                                }
                                blncheckNewTypeOfFrame = true;
                                blncheckNewInsulation = true;
                            }
                            else if (blnContainsBox)
                            {
                                // When another diffuser has a box, a later one without appends "なし"
                                // once per row, only if the row already has text; hand-typed text is
                                // left alone.
                                if (blncheckTypeOfFrame == false)
                                {
                                    strTypeOfFrame = chartForm[3, 1].Text;
                                    if (string.IsNullOrEmpty(strTypeOfFrame) == false)
                                    {
                                        chartForm[3, 1].Text += ", " + "なし";
                                        blncheckTypeOfFrame = true;
                                    }
                                }
                                if (blncheckInsulation == false)
                                {
                                    strTypeOfFrame = chartForm[4, 1].Text;
                                    if (string.IsNullOrEmpty(strTypeOfFrame) == false)
                                    {
                                        chartForm[4, 1].Text += ", " + "なし";
                                        blncheckInsulation = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 型枠
                            if (sameTypeOfFrame.Contains(typeOfFrame) == false)
                            {
                                if (sameTypeOfFrame.Count == 0)
                                {
                                    if (blncheckNewTypeOfFrame)
                                    {
                                        chartForm[3, 1].Text = "なし" + ", " + typeOfFrame;
                                        blncheckNewTypeOfFrame = false;
                                        blncheckTypeOfFrame = true;
                                    }
                                    else
                                    {
                                        chartForm[3, 1].Text = typeOfFrame;
                                    }
                                }
                                else
                                {
                                    chartForm[3, 1].Text += ", " + typeOfFrame;
                                }
                                sameTypeOfFrame.Add(typeOfFrame);
                            }

                            // 保温
                            string insulation = this.GetInsulation(entity, isDiffuserWithBox);
                            // Example: thickness "25" with type "False" gives "(内貼り 25mm)"; any
                            // other type gives "(外貼り 25mm)". A missing or "0" thickness gives
                            // "(保温なし)" for a chamber or manual with-box diffuser.
                            if (string.IsNullOrEmpty(insulation) == false && insulation != "0")
                            {
                                if (this.GetInsulationType(entity, isDiffuserWithBox) == "False")
                                {
                                    insulation = string.Format("(内貼り {0}mm)", insulation);
                                }
                                else
                                {
                                    insulation = string.Format("(外貼り {0}mm)", insulation);
                                }
                            }
                            else
                            {
                                if (blnIsChamber == false && isDiffuserWithBox == false)
                                {
                                    insulation = "";
                                }
                                else
                                {
                                    insulation = "(保温なし)";
                                }
                            }

                            if (string.IsNullOrEmpty(insulation))
                            {
                                if (i == 0)
                                {
                                    chartForm[4, 1].Text = "";
                                }
                            }
                            else
                            {
                                // The same first-value and "なし, " prefix rules as row 3 apply
                                // here, so row 4's values stay in line with the box names.
                                if (sameInsulation.Contains(insulation) == false)
                                {
                                    if (sameInsulation.Count == 0)
                                    {
                                        if (blncheckNewInsulation)
                                        {
                                            chartForm[4, 1].Text = "なし" + ", " + insulation;
                                            blncheckNewInsulation = false;
                                            blncheckInsulation = true;
                                        }
                                        else
                                        {
                                            chartForm[4, 1].Text = insulation;
                                        }
                                    }
                                    else
                                    {
                                        chartForm[4, 1].Text += ", " + insulation;
                                    }
                                    sameInsulation.Add(insulation);
                                }
                            }
                        }
                    }
                }
            }

            // Distinct room names are sorted and joined with "," without a space. The unassigned
            // placeholder "部屋未設定" is moved to the end: names B, 部屋未設定, A give "A,B,部屋未設定".
            if (AutoInputOfRoomName)
            {
                bool blnNoSetRoom = false;
                sameRoomName.Sort();
                string text = "";
                foreach (var roomName in sameRoomName)
                {
                    if (roomName == "部屋未設定")
                    {
                        blnNoSetRoom = true;
                    }
                    else
                    {
                        if ((string.IsNullOrEmpty(text) == false))
                        {
                            text += ",";
                        }
                        text += roomName;
                    }
                }
                if (blnNoSetRoom)
                {
                    if ((string.IsNullOrEmpty(text) == false))
                    {
                        text += ",";
                    }
                    text += "部屋未設定";
                }
                chartForm[0, 1].Text = text;
            }

            // The count goes beside the last row, (4,2) with box rows and (2,2) without. Three IDs
            // give "×3", found or not.
            if (noBox == false)
            {
                chartForm[4, 2].Text = "×" + diffuserIDs.Count.ToString();
            }
            else
            {
                chartForm[2, 2].Text = "×" + diffuserIDs.Count.ToString();
            }

            chartForm.UpdateDisplayText();

            // Replacing the list leaves chamberIDs holding exactly the box IDs of the diffusers
            // found in this pass. Linkage items are not changed here.
            this.chamberIDs = NewChamberIDs;
        }
        /// <summary>
        /// 表にリンクされている室を更新
        /// </summary>
        public void UpdateLinkToRooms()
        {
            // Every room link is removed first, then one is added for the room of each found
            // diffuser when auto input is on. A room is skipped if its linked list already holds
            // this entity's ID.
            DbEntity room;
            List<uint> linkages;
            DbEntity entity;

            foreach (var linkage in this.GetLinkageItems())
            {
                if (linkage.Name.StartsWith(LinkageRoomName))
                {
                    Backup();
                    DeleteLinkageItem(linkage.Name);
                }
            }
            if (AutoInputOfRoomName)
            {
                foreach (uint id in diffuserIDs)
                {
                    entity = FindEntity(id);
                    if (entity != null)
                    {
                        room = GetRoomEntity(entity, false);
                        if (room != null)
                        {
                            linkages = room.GetLinkedList();
                            if (linkages == null || linkages.Contains(this.ID) == false)
                            {
                                Backup();
                                AddLinkageItem(LinkageRoomName + "(" + room.ID + ")", room, null, null);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Row 2, column 1 is the air-volume row in both layouts; GetDiffuserIDs uses this method
        /// to map that cell to the diffusers.
        /// </summary>
        public override ChartCellAddress[] GetDiffuserAirVolumeCells()
        {
            ChartCellAddress[] address = new ChartCellAddress[1];
            ChartCellAddress tempAdress = new ChartCellAddress(2, 1);
            address[0] = tempAdress;
            return address;
        }

        #region プライベート関数
        #region 同じ器具かどうか
        /// <summary>
        /// entity1とentity2が同じ器具かどうか
        /// </summary>
        private bool IsSameData(DbEntity entity1, DbEntity entity2, bool roomCheck)
        {
            // Two diffusers count as the same only when every check passes in order. The order is:
            // room names (if roomCheck is set), fixture name, purpose with box fallback and "?"
            // read as empty, exact air-volume string, then, unless NoBox is set, box name and
            // insulation.
            bool result = false;

            if (roomCheck && this.GetRoomName(entity1) != this.GetRoomName(entity2))
            {
                return false;
            }

            if (this.GetTypeName(entity1) == this.GetTypeName(entity2))
            {
                string purpose1 = this.GetPurpose(entity1);
                string purpose2 = this.GetPurpose(entity2);
                if (string.IsNullOrEmpty(purpose1) || purpose1 == "?")
                {
                    purpose1 = this.GetBoxPurpose(entity1);
                }
                if (string.IsNullOrEmpty(purpose2) || purpose2 == "?")
                {
                    purpose2 = this.GetBoxPurpose(entity2);
                }

                bool isDiffuserWithBox1 = StringConvert.ToBoolean(entity1.GetParameter("IsManualDiffuserWithBox"));
                bool isDiffuserWithBox2 = StringConvert.ToBoolean(entity2.GetParameter("IsManualDiffuserWithBox"));
                string typeOfFrame1 = this.GetBoxName(entity1, isDiffuserWithBox1);
                string typeOfFrame2 = this.GetBoxName(entity2, isDiffuserWithBox2);
                if (purpose1 == "?")
                {
                    purpose1 = "";
                }
                if (purpose2 == "?")
                {
                    purpose2 = "";
                }
                // Purposes must be equal. The only exception is when both are null or empty and
                // the manual with-box flags differ, so that a null and an empty purpose still
                // match.
                if (purpose1 == purpose2 || (isDiffuserWithBox1 != isDiffuserWithBox2 && string.IsNullOrEmpty(purpose1) && string.IsNullOrEmpty(purpose2)))
                {
                    // Volumes are compared as raw strings, so "1200" and "1200.0" differ.
                    if (GetAirVolume(entity1) == GetAirVolume(entity2))
                    {
                        if (this.noBox)
                        {
                            result = true;
                        }
                        else
                        {
                            if (GetBoxName(entity1, isDiffuserWithBox1) == GetBoxName(entity2, isDiffuserWithBox2))
                            {
                                bool blnChek1;
                                bool blnChek2;
                                string insulation1 = this.GetInsulation(entity1, isDiffuserWithBox1);
                                string insulation2 = this.GetInsulation(entity2, isDiffuserWithBox2);
                                if (string.IsNullOrEmpty(insulation1) == false && insulation1 != "0")
                                {
                                    blnChek1 = true;
                                }
                                else
                                {
                                    blnChek1 = false;
                                }
                                if (string.IsNullOrEmpty(insulation2) == false && insulation2 != "0")
                                {
                                    blnChek2 = true;
                                }
                                else
                                {
                                    blnChek2 = false;
                                }
                                // Insulation counts as present when it is non-empty and not "0".
                                // Both diffusers must agree on that; when present, thickness and
                                // type must also match. For example, "25" inner and "25" outer are
                                // not the same.
                                if (blnChek1 == blnChek2)
                                {
                                    if (blnChek1)
                                    {
                                        if (insulation1 == insulation2 && GetInsulationType(entity1, isDiffuserWithBox1) == GetInsulationType(entity2, isDiffuserWithBox2))
                                        {
                                            result = true;
                                        }
                                    }
                                    else
                                    {
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region 器具名を取得
        /// <summary>
        /// Reads the fixture name from the FormatedSize parameter. Like the other getters, it
        /// starts from null, and GetParameter fills the value by reference.
        /// </summary>
        private string GetTypeName(DbEntity entity)
        {
            string result = null;

            entity.GetParameter("FormatedSize", ref result);
            return result;
        }
        #endregion

        #region 風量を取得
        private string GetAirVolume(DbEntity entity)
        {
            string result = null;

            entity.GetParameter("AirVolume", ref result);
            return result;
        }
        #endregion

        #region Box名を取得
        private string GetBoxID(DbEntity entity)
        {
            string result = null;

            entity.GetParameter("ChamberID", ref result);
            return result;
        }
        #endregion

        #region 設置位置コードを取得
        private string GetPurpose(DbEntity entity)
        {
            string result = null;

            entity.GetParameter("PurposeCode", ref result);
            return result;
        }
        #endregion

        #region Box設置位置コードを取得
        /// <summary>
        /// Returns "" under NoBox so that no box-derived purpose reaches the air-volume row.
        /// </summary>
        private string GetBoxPurpose(DbEntity entity)
        {
            if (noBox)
            {
                return "";
            }
            string result = null;

            entity.GetParameter("ChamberPurposeCodeForDiffuserList", ref result);
            return result;
        }
        #endregion

        #region Box名を取得
        /// <summary>
        /// The chamber-aggregate size comes first. WithBoxChamberSize is consulted only when the
        /// caller passes true, so passing false tests for a real chamber box alone.
        /// </summary>
        private string GetBoxName(DbEntity entity, bool isDiffuserWithBox)
        {
            string result = null;

            entity.GetParameter("ChamberAggregateSizeForDiffuserList", ref result);
            if (string.IsNullOrEmpty(result) && isDiffuserWithBox)
            {
                entity.GetParameter("WithBoxChamberSize", ref result);
            }
            return result;
        }
        #endregion

        #region 保温厚さ
        /// <summary>
        /// Thickness is read only when an insulation type is set; otherwise it starts as "". For
        /// manual with-box diffusers, an empty result then falls back to
        /// WithBoxInsulationThickness.
        /// </summary>
        private string GetInsulation(DbEntity entity, bool isDiffuserWithBox)
        {
            string result = null;
            string typeOfInsulation = null;
            bool blnCheck = entity.GetParameter("BoxInsulationTypeForDiffuserList", ref typeOfInsulation);
            if (string.IsNullOrEmpty(typeOfInsulation) == false)
            {
                entity.GetParameter("InsulationThickness", ref result);
            }
            else
            {
                result = "";
            }
            if (string.IsNullOrEmpty(result) && isDiffuserWithBox)
            {
                entity.GetParameter("WithBoxInsulationThickness", ref result);
            }
            return result;
        }
        #endregion

        #region 保温種類
        /// <summary>
        /// The type is compared with "False" by callers to choose inner or outer lining. The
        /// with-box fallback applies only when the main value is empty.
        /// </summary>
        private string GetInsulationType(DbEntity entity, bool isDiffuserWithBox)
        {
            string result = null;
            entity.GetParameter("BoxInsulationTypeForDiffuserList", ref result);
            if (string.IsNullOrEmpty(result) && isDiffuserWithBox)
            {
                entity.GetParameter("WithBoxInsulationType", ref result);
            }
            return result;
        }
        #endregion

        #region 部屋名を返す
        /// <summary>
        /// 部屋名を返す
        /// </summary>
        private string GetRoomName(DbEntity entity)
        {
            // The room name comes from the diffuser's dependent-zone room parameter. UpdateText
            // and IsSameData compare these strings as they are.
            string result = null;
            entity.GetParameter("DependZoneProperty____ROOM___", ref result);
            return result;
        }
        #endregion
        #endregion

        #region オーバーライドされたメソッド

        /// <summary>
        /// エンティティ名を返す
        /// </summary>
        public override string EntityType
        {
            // Fixed type identifier string for this entity class.
            get
            {
                return "General.DiffuserList1.DiffuserList1";
            }
        }

        /// <summary>
        /// クローンを作成する
        /// </summary>
        /// <returns>生成したクローン</returns>
        public override DbEntity Clone()
        {
            // A new instance takes its state through Copy, so any field that Copy skips keeps the
            // constructor value.
            DiffuserList1 entity = new DiffuserList1();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// エンティティの値を渡されたレコードにコピーする
        /// </summary>
        /// <param name="sourceEntity">コピー元のエンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base state is copied first. The ID lists are cleared and refilled element by
            // element, so this entity never shares a list with the source. A source of another
            // type copies only the base state.
            base.Copy(sourceEntity);

            DiffuserList1 source = sourceEntity as DiffuserList1;
            if (source != null)
            {
                diffuserIDs.Clear();
                for (int i = 0; i < source.diffuserIDs.Count; i++)
                {
                    diffuserIDs.Add(source.diffuserIDs[i]);
                }
                chamberIDs.Clear();
                for (int i = 0; i < source.chamberIDs.Count; i++)
                {
                    chamberIDs.Add(source.chamberIDs[i]);
                }
                this.noBox = source.noBox;
                this.isWithBox = source.isWithBox;
                this.autoInputOfRoomName = source.autoInputOfRoomName;
            }
        }

        /// <summary>
        /// エンティティに辞書からデータを読み込む
        /// </summary>
        /// <param name="reader">エンティティのデータ</param>
        public override void Read(DictionaryReader reader)
        {
            // Keys must match Write: a count, then "DiffuserID.0", "DiffuserID.1" and so on, and
            // likewise for chambers. IDs are appended to the lists as they stand, so reading into
            // an entity that already has IDs keeps the old ones.
            base.Read(reader);

            int size = 0;
            uint id = 0;
            reader.ReadInt32("DiffuserCount", ref size);
            for (int i = 0; i < size; i++)
            {
                reader.ReadID("DiffuserID." + i, ref id);
                diffuserIDs.Add(id);
            }
            reader.ReadInt32("ChamberCount", ref size);
            for (int i = 0; i < size; i++)
            {
                reader.ReadID("ChamberID." + i, ref id);
                chamberIDs.Add(id);
            }
            reader.ReadBoolean("NoBox", ref noBox);
            reader.ReadBoolean("IsWithBox", ref isWithBox);
            reader.ReadBoolean("AutoInputOfRoomName", ref autoInputOfRoomName);
        }

        /// <summary>
        /// エンティティの値を渡された辞書に書き込む
        /// </summary>
        /// <param name="writer">書き込み先</param>
        public override void Write(DictionaryWriter writer)
        {
            // Writes both lists as a count plus indexed keys, followed by the three flags, which
            // is the layout Read expects.
            base.Write(writer);

            writer.WriteInt32("DiffuserCount", diffuserIDs.Count);
            for (int i = 0; i < diffuserIDs.Count; i++)
            {
                writer.WriteID("DiffuserID." + i, diffuserIDs[i]);
            }
            writer.WriteInt32("ChamberCount", chamberIDs.Count);
            for (int i = 0; i < chamberIDs.Count; i++)
            {
                writer.WriteID("ChamberID." + i, chamberIDs[i]);
            }
            writer.WriteBoolean("NoBox", noBox);
            writer.WriteBoolean("IsWithBox", isWithBox);
            writer.WriteBoolean("AutoInputOfRoomName", autoInputOfRoomName);
        }

        #region 連携機能
        /// <summary>
        /// 連携しているエンティティの変更時に呼び出されるコールバック
        /// </summary>
        /// <param name="linkageName">連携エンティティに登録した名前</param>
        /// <param name="senderEntity">変更されたエンティティ</param>
        /// <param name="parameter1">リンクパラメータ１</param>
        /// <param name="parameter2">リンクパラメータ２</param>
        /// <returns>処理したかどうか</returns>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // The base class gets the first chance to handle the notification; only links it does
            // not handle reach the checks below.
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return true;
            }

            // Any diffuser or box link is reported as handled, even when no text changes. If boxes
            // were tracked but no diffuser has a box any more, the chamber list and both box rows
            // are reset first.
            if (linkageName.StartsWith(LinkageName))
            {
                if (noBox == false && chamberIDs.Count > 0)
                {
                    if (ContainsBox() == false)
                    {
                        Backup();
                        this.chamberIDs.Clear();
                        chartForm[3, 1].Text = "";
                        chartForm[4, 1].Text = "";
                    }
                }
                // The text is rebuilt only when the sender is one of the diffusers or, failing
                // that, one of the boxes. IDs of 0 left by ReplacedEntityID never match.
                bool blnFind = false;
                for (int i = 0; i < this.diffuserIDs.Count; i++)
                {
                    if (diffuserIDs[i] != 0 && diffuserIDs[i] == senderEntity.ID)
                    {
                        UpdateText();
                        blnFind = true;
                        break;
                    }
                }
                if (this.noBox == false)
                {
                    if (blnFind == false)
                    {
                        for (int i = 0; i < this.chamberIDs.Count; i++)
                        {
                            if (chamberIDs[i] != 0 && chamberIDs[i] == senderEntity.ID)
                            {
                                UpdateText();
                                break;
                            }
                        }
                    }
                }
                return true;
            }

            // Room changes matter only while the room cell is generated; otherwise the method
            // returns false as not handled.
            if (linkageName.StartsWith(LinkageRoomName) && AutoInputOfRoomName)
            {
                UpdateText();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 連携しているエンティティが消去された時に呼び出されるコールバック
        /// </summary>
        /// <param name="linkageName">連携エンティティの連携エンティティマップにパラメータに登録した名前</param>
        /// <param name="senderEntity">消去されたエンティティ</param>
        /// <param name="parameter1">リンクパラメータ１</param>
        /// <param name="parameter2">リンクパラメータ２</param>
        /// <returns>処理したかどうか</returns>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // The base class is asked first; its true result ends the method.
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return true;
            }

            // Every occurrence of the deleted ID is removed from both lists; the index steps back
            // after each RemoveAt so that the shifted entry is checked. Removing a box also clears
            // rows 3 and 4. If no diffuser is left, the chart deletes itself.
            if (linkageName.StartsWith(LinkageName))
            {
                bool blnUpdate = false;

                for (int i = 0; i < this.diffuserIDs.Count; i++)
                {
                    if (diffuserIDs[i] != 0 && diffuserIDs[i] == senderEntity.ID)
                    {
                        blnUpdate = true;
                        Backup();
                        this.diffuserIDs.RemoveAt(i);
                        i += -1;
                    }
                }
                if (noBox == false)
                {
                    for (int i = 0; i < this.chamberIDs.Count; i++)
                    {
                        if (chamberIDs[i] != 0 && chamberIDs[i] == senderEntity.ID)
                        {
                            Backup();
                            this.chamberIDs.RemoveAt(i);
                            i += -1;
                            blnUpdate = true;
                            chartForm[3, 1].Text = "";
                            chartForm[4, 1].Text = "";
                        }
                    }
                }
                if (blnUpdate)
                {
                    if (diffuserIDs.Count == 0)
                    {
                        Delete();
                    }
                    else
                    {
                        UpdateText();
                    }
                }
                return true;
            }

            if (linkageName.StartsWith(LinkageRoomName) && AutoInputOfRoomName)
            {
                UpdateText();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Room links are rebuilt after linked entities have been notified, so rooms that changed
        /// are linked again.
        /// </summary>
        public override void AfterNotifyLinkedEntity()
        {
            if (AutoInputOfRoomName)
            {
                UpdateLinkToRooms();
            }
        }

        /// <summary>
        /// 指定されたIDの置き換えます
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            // IDs are mapped through info.Dictionary, and any ID without an entry becomes 0. The
            // map {5→12} turns [5,7] into [12,0]. Both lists are processed only when diffuserIDs
            // has entries.
            base.ReplacedEntityID(info);

            if (diffuserIDs != null && diffuserIDs.Count > 0)
            {
                Backup();
                for (int i = 0; i < diffuserIDs.Count; i++)
                {
                    uint id = diffuserIDs[i];
                    if (info.Dictionary.ContainsKey(id))
                    {
                        diffuserIDs[i] = info.Dictionary[id];
                    }
                    else
                    {
                        diffuserIDs[i] = 0;
                    }
                }
                for (int i = 0; i < chamberIDs.Count; i++)
                {
                    uint id = chamberIDs[i];
                    if (info.Dictionary.ContainsKey(id))
                    {
                        chamberIDs[i] = info.Dictionary[id];
                    }
                    else
                    {
                        chamberIDs[i] = 0;
                    }
                }
            }
        }
        #endregion

        #region 表の編集関数
        #region セル編集可能かどうか
        /// <summary>
        /// セル編集可能かどうかを取得する
        /// </summary>
        /// <param name="address">編集するセルのアドレス</param>
        /// <returns>表の編集可能かどうか</returns>
        public override bool CanEdit(ChartCellAddress address)
        {
            // The room cell is editable only while auto input is off. Box rows 3 and 4 in column 1
            // are editable only when they exist and no diffuser has a box, which is when
            // UpdateText does not overwrite them.
            if (address.RowIndex == 0 && address.ColumnIndex == 1)
            {
                return AutoInputOfRoomName == false;
            }
            if (noBox == false && address.ColumnIndex == 1)
            {
                if (address.RowIndex == 3 || address.RowIndex == 4)
                {
                    if (ContainsBox() == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region 行削除可能かどうか
        /// <summary>
        /// 行の削除が可能かどうかを取得する
        /// </summary>
        /// <param name="rowIndex">削除する行番号</param>
        /// <returns>削除が可能かどうか</returns>
        public override bool CanDeleteRow(int rowIndex)
        {
            // Rows are fixed by CreateChart, so no row can be deleted.
            return false;
        }
        #endregion

        #region 行削除
        /// <summary>
        /// 行を削除する
        /// </summary>
        /// <param name="rowIndex">削除する行番号</param>
        public override void DeleteRow(int rowIndex)
        {
        }
        #endregion

        #region 列削除
        /// <summary>
        /// 列を削除する
        /// </summary>
        /// <param name="columnIndex">削除する列番号</param>
        public override void DeleteColumn(int columnIndex)
        {
        }
        #endregion
        #endregion

        /// <summary>
        /// パラメータの値を取得する
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first; only an unknown name falls through to
            // "AutoInputOfRoomName", which is returned as the bool's string form, "True" or
            // "False".
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            if (name == "AutoInputOfRoomName")
            {
                value = AutoInputOfRoomName.ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// パラメータの値を設定する
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            // Sets the flag through the property, so Backup, the room-link rebuild and, when
            // turned on, UpdateText all run.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "AutoInputOfRoomName")
            {
                AutoInputOfRoomName = StringConvert.ToBoolean(value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the auto room-name flag to the property IDs reported by the base class.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection result = base.GetPropertyIDs(arg);
            result.Add("Chart.AutoInputOfRoomName");
            return result;
        }
        /// <summary>
        /// The flag is reported as read-only, but only when the base class has no state of its own
        /// for that ID.
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            var ret = base.GetPropertyState(propertyID);
            if (ret == PropertyState.None)
            {
                ret = (propertyID == "Chart.AutoInputOfRoomName") ? PropertyState.ReadOnly : ret;
            }
            return ret;
        }

        /// <summary>
        /// 引き継ぎのための既存エンティティのオーバーラップチェック
        /// </summary>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {

            // Two lists overlap only when both ID lists match in count, order and values. Row
            // height and the first two column widths must be within Calc.IsNearValue, and both
            // flags must match. The base check decides last.
            DiffuserList1 diffuserList1 = dbEntity as DiffuserList1;
            if (diffuserList1 == null)
            {
                return false;
            }

            // 内部IDの数が違う場合
            int diffCount = diffuserList1.diffuserIDs.Count;
            if (this.diffuserIDs.Count != diffCount)
            {
                return false;
            }
            // 内部IDの値
            for (int i = 0; i < this.diffuserIDs.Count; i++)
            {
                uint diffId = diffuserList1.diffuserIDs[i];
                if (this.diffuserIDs[i] != diffId)
                {
                    return false;
                }
            }

            // 内部IDの数が違う場合
            int cboxCount = diffuserList1.chamberIDs.Count;
            if (this.chamberIDs.Count != cboxCount)
            {
                return false;
            }
            // 内部IDの値
            for (int i = 0; i < this.chamberIDs.Count; i++)
            {
                uint cboxId = diffuserList1.chamberIDs[i];
                if (this.chamberIDs[i] != cboxId)
                {
                    return false;
                }
            }

            if (!Calc.IsNearValue(this.chartHeight, diffuserList1.chartHeight))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.chartCol1Width, diffuserList1.chartCol1Width))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.chartCol2Width, diffuserList1.chartCol2Width))
            {
                return false;
            }
            if (this.noBox != diffuserList1.noBox)
            {
                return false;
            }
            if (this.isWithBox != diffuserList1.isWithBox)
            {
                return false;
            }
            return base.IsNearShapeForOverlapEntity(diffuserList1) ? true : false;
        }


        /// <summary>
        /// 外部リンク用 - 指定した外部IDにリンクしているか
        /// </summary>
        public virtual bool IsLinkingExternalEntity(uint externalID)
        {
            // True when any found diffuser's room is an external entity whose ExternalID equals
            // the given one.
            DbEntity room;
            DbEntity entity;
            foreach (var diffuserId in diffuserIDs)
            {
                entity = FindEntity(diffuserId);
                if (entity != null)
                {
                    room = GetRoomEntity(entity, true) as DbEntity;
                    if (room != null && room.IsExternal)
                    {
                        if (room.ExternalID == externalID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 外部リンク吹出口一覧用 - リンクしているか
        /// </summary>
        public virtual bool IsLinkingExternalEntity()
        {
            // True as soon as any found diffuser's room is an external entity.
            DbEntity room;
            DbEntity entity;
            foreach (var diffuserId in diffuserIDs)
            {
                entity = FindEntity(diffuserId);
                if (entity != null)
                {
                    room = GetRoomEntity(entity, true) as DbEntity;
                    if (room != null && room.IsExternal)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 外部リンク吹出口一覧用 - 外部リンクエンティティの更新通知を受けて画面表示を更新する
        /// </summary>
        public virtual bool UpdateMeInLinkExternal()
        {
            // An external chart is not refreshed. Otherwise the text is rebuilt only in auto
            // room-name mode, since only the room cell depends on external rooms.
            if (this.IsExternal)
            {
                return false;
            }
            if (AutoInputOfRoomName)
            {
                UpdateText();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 外部リンク吹出口一覧用 - 参照されている外部リンクエンティティのIDを置き換える
        /// </summary>
        public virtual bool ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
        {
            // Always returns false and changes no IDs.
            return false;
        }
        #endregion
    }
}
