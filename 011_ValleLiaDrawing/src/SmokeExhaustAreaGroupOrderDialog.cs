/*
 * Lists area groups in a grid so the user can reorder them and edit their names and fan codes,
 * then reports the result. The constructor adds one row per group, in the order
 * GetSortedAreaGroups(false) returns, and stores the group in the row's Tag. Rows can be moved by
 * drag and drop or by the up and down buttons. AreaGroupOrder and ChangeAreaGroupNames both read
 * the rows back and cast every Tag to a group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 排煙対象区画グループの並び変えを行うダイアログ。
    /// </summary>
    public partial class SmokeExhaustAreaGroupOrderDialog : Form
    {
        /// <summary>
        /// 排煙対象区画グループの並び変えを行うダイアログのインスタンスを初期化する。
        /// </summary>
        /// <param name="document">カレントドキュメント</param>
        public SmokeExhaustAreaGroupOrderDialog(Document document)
        {
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            this.FormBorderStyle = FormBorderStyle.Sizable;

            foreach (SmokeExhaustAreaGroup groupItem in document.SmokeExhaustAreaSetting.GetSortedAreaGroups(false))
            {
                int rowIndex = this.groupDataGridView.Rows.Add();
                DataGridViewRow row = this.groupDataGridView.Rows[rowIndex];
                row.Cells[0].Value = groupItem.Name;
                row.Cells[1].Value = groupItem.FanCode;
                // The Tag keeps the original group, so later reads can compare edits with it and
                // find its ID after rows move.
                row.Tag = groupItem;
            }
        }

        // プロパティ
        public List<uint> AreaGroupOrder
        {
            get
            {
                // IDs in the grid's current row order.
                List<uint> uintList = new List<uint>();
                foreach (DataGridViewRow row in this.groupDataGridView.Rows)
                {
                    uintList.Add(((SmokeExhaustAreaGroup)row.Tag).ID);
                }

                return uintList;
            }
        }

        public Dictionary<uint, Tuple<string, string>> ChangeAreaGroupNames
        {
            get
            {
                Dictionary<uint, Tuple<string, string>> dictionary = new Dictionary<uint, Tuple<string, string>>();
                foreach (DataGridViewRow row in this.groupDataGridView.Rows)
                {
                    SmokeExhaustAreaGroup areaGroup = (SmokeExhaustAreaGroup)row.Tag;

                    // Empty cells are read as empty strings.
                    string valName;
                    if (row.Cells[0].Value != null)
                    {
                        valName = row.Cells[0].Value.ToString();
                    }
                    else
                    {
                        valName = "";
                    }
                    string valFanCode;
                    if (row.Cells[1].Value != null)
                    {
                        valFanCode = row.Cells[1].Value.ToString();
                    }
                    else
                    {
                        valFanCode = "";
                    }
                    // Rows with an empty name are skipped even if their fan code changed. Other
                    // rows are added, keyed by ID, only when the name or fan code differs from the
                    // group's.
                    if (!String.IsNullOrEmpty(valName))
                    {
                        if (areaGroup.Name != valName || areaGroup.FanCode != valFanCode)
                        {
                            dictionary[areaGroup.ID] = new Tuple<string, string>(valName, valFanCode);
                        }
                    }
                }
                return dictionary;
            }
        }
    }
}
