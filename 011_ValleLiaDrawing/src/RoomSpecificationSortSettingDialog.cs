/*
 * Lets the user pick up to five sort keys, each with its own sort order, and writes the choices
 * back into the shared dataGridViewSetting. When the dialog is shown, it fills the key boxes from
 * the titles in setting.RoomItemList and the order boxes from the "SortOrder" value list. It then
 * loads the current keys and orders from dataGridViewSetting. While the user edits, OK stays
 * enabled only while at least one key is not "なし". On closing with OK, the chosen keys are packed
 * into the leading slots without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 室使用一覧並び替えの設定ダイアログです。
    /// </summary>
    public partial class RoomSpecificationSortSettingDialog : System.Windows.Forms.Form, IHelpTopic
    {
        RoomSpecificationSetting setting;
        RoomSpecificationDataGridViewSetting dataGridViewSetting;

        /// <summary>
        /// 室使用一覧並び替えの設定ダイアログのインスタンスを初期化します。
        /// </summary>
        /// <param name="setting">室使用一覧の設定情報</param>
        /// <param name="dataGridViewSetting">並び替え設定情報</param>
        public RoomSpecificationSortSettingDialog(RoomSpecificationSetting setting, RoomSpecificationDataGridViewSetting dataGridViewSetting)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable; // テーマ対応
            // Width can grow from the designed width up to twice that width, while height stays at
            // the designed value because both limits share it.
            this.MaximumSize = new System.Drawing.Size(this.Size.Width * 2, this.Size.Height); // 水平方向固定
            this.MinimumSize = this.Size; // 最小サイズ
            this.setting = setting;
            this.dataGridViewSetting = dataGridViewSetting;
        }


        /// <summary>
        /// ヘルプトピックを取得します。
        /// </summary>
        public virtual string GetHelpTopic()
        {
            return "Main.RoomSpecificationBar";
        }

        /// <summary>
        /// 値チェックボックスの初期化を行います。
        /// </summary>
        private void InitializeValueBox()
        {
            List<string> items = new List<string>();
            items.Add("なし");
            // Starts at 1, so RoomItemList[0] gets no entry. This keeps box index j lined up with
            // RoomItemList[j], since index 0 holds "なし". For example, four list entries give "なし"
            // plus three titles.
            for (int j = 1; j<setting.RoomItemList.Count; j++)
            {
                items.Add(((RoomSpecificationItem)setting.RoomItemList[j]).Title);
            }

            foreach (ValueBox box in GetAllKeyValueBox())
            {
                box.Items.AddRange(items);
            }

            // The defaults preselect the first two titles, so RoomItemList needs at least three
            // entries. Index 0 ("なし") marks an unused key.
            key1ValueBox.SelectedIndex = 1;
            key2ValueBox.SelectedIndex = 2;
            key3ValueBox.SelectedIndex = 0;
            key4ValueBox.SelectedIndex = 0;
            key5ValueBox.SelectedIndex = 0;

            ValueList datalist = Application.ValueLists["SortOrder"];
            for (int i=0; i<GetAllOrderByValueBox().Length; i++)
            {
                ValueBox box = GetAllOrderByValueBox()[i];
                box.Items.AddRange(datalist);
                box.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// 値チェックボックスにデータを設定します。
        /// </summary>
        private void SetValueBox()
        {
            ValueBox[] boxes = GetAllKeyValueBox();
            for (int i=0; i<boxes.Length; i++)
            {
                // An empty stored key leaves the default selection from InitializeValueBox in
                // place.
                if (!String.IsNullOrEmpty(dataGridViewSetting.get_Key(i)))
                {
                    boxes[i].Value = dataGridViewSetting.get_Key(i);
                }
            }

            ValueBox[] orderBoxes = GetAllOrderByValueBox();
            for (int i = 0; i < orderBoxes.Length; i++)
            {
                // The stored boolean is matched as text, through ToString, against the SortOrder
                // entries.
                orderBoxes[i].Value = dataGridViewSetting.get_AscOrder(i).ToString();
            }
        }

        /// <summary>
        /// キー設定を行うvalueBoxを取得します。
        /// </summary>
        private ValueBox[] GetAllKeyValueBox()
        {
            List<ValueBox> boxes = new List<ValueBox>();
            boxes.Add(key1ValueBox);
            boxes.Add(key2ValueBox);
            boxes.Add(key3ValueBox);
            boxes.Add(key4ValueBox);
            boxes.Add(key5ValueBox);

            return boxes.ToArray();
        }
        /// <summary>
        /// Returns the order boxes in the same sequence as GetAllKeyValueBox, so index i pairs each
        /// key with its own order.
        /// </summary>
        private ValueBox[] GetAllOrderByValueBox()
        {
            List<ValueBox> boxes = new List<ValueBox>();
            boxes.Add(key1OrderByValueBox);
            boxes.Add(key2OrderByValueBox);
            boxes.Add(key3OrderByValueBox);
            boxes.Add(key4OrderByValueBox);
            boxes.Add(key5OrderByValueBox);

            return boxes.ToArray();
        }

        /// <summary>
        /// このダイアログボックスが表示された時の処理です。
        /// </summary>
        private void RoomSpecificationSortSettingDialog_Shown(object sender, EventArgs e)
        {
            // Runs before the null check below, so setting must already be non-null when the
            // dialog is shown.
            InitializeValueBox();
            if (setting != null)
            {
                SetValueBox();
            }
        }
        /// <summary>
        /// キーの選択時の処理です。
        /// </summary>
        private void KeyValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (ValueBox box in GetAllKeyValueBox())
            {
                // One box away from "なし" is enough to allow OK. If every box is at index 0, the
                // loop finishes and OK is disabled.
                if (box.SelectedIndex != 0)
                {
                    this.buttonOK.Enabled = true;
                    return;
                }
            }
            this.buttonOK.Enabled = false;
        }
        /// <summary>
        /// ダイアログが閉じられる時の処理です。
        /// </summary>
        private void RoomSpecificationSortSettingDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                ValueBox[] keyValueBox = GetAllKeyValueBox();
                ValueBox[] orderValueBox = GetAllOrderByValueBox();
                List<string> keyList = new List<string>();
                int slot = 0;
                // Keys are packed into the leading slots, and each kept key takes the order from
                // its own row. For example, [A, なし, A, B, なし] writes A to slot 0 and B to slot 1,
                // because the second A is skipped as a duplicate.
                for (int i=0; i<keyValueBox.Length; i++)
                {
                    if(keyValueBox[i].SelectedIndex != 0 && !keyList.Contains(keyValueBox[i].Value))
                    {
                        dataGridViewSetting.set_Key(slot, keyValueBox[i].Value);
                        dataGridViewSetting.set_AscOrder(slot, ValleLia.Math.StringConvert.ToBoolean(orderValueBox[i].Value));
                        slot++;
                        keyList.Add(keyValueBox[i].Value);
                    }
                }
                if(slot < keyValueBox.Length)
                {
                    // Slots left over after packing are reset to "なし" with ascending order, so
                    // stale keys from an earlier setting do not remain.
                    for (int i=slot; i<keyValueBox.Length; i++)
                    {
                        dataGridViewSetting.set_Key(i, "なし");
                        dataGridViewSetting.set_AscOrder(i, true);
                    }
                }
            }
        }
    }
}
