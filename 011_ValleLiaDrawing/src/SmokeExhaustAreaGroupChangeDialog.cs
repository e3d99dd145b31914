/*
 * Lets the user pick a smoke exhaust area group from a drop-down list and reports whether the
 * choice was left automatic. isAutoValue starts true and is reset to true when the form loads. It
 * turns false only on a selection change. IsAutoValue therefore tells the caller whether the
 * selection changed after the dialog appeared.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 防排煙自動区画作成の対象となる排煙区画であるかどうかを変更するダイアログ。
    /// </summary>
    public partial class SmokeExhaustAreaGroupChangeDialog : Form
    {
        private bool isAutoValue;

        /// <summary>
        /// 防排煙自動区画作成の対象となる排煙区画であるかどうかを選択するダイアログのインスタンスを初期化する。
        /// </summary>
        /// <param name="document">カレントドキュメント</param>
        public SmokeExhaustAreaGroupChangeDialog(Document document)
        {
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            this.FormBorderStyle = FormBorderStyle.Sizable;
            foreach (SmokeExhaustAreaGroup areaGroup in document.SmokeExhaustAreaSetting.GetSortedAreaGroups(true))
            {
                this.areaGroupValueBox.Items.Add(areaGroup);
            }

            // isAutoValue is set after this line so that any change event raised by this
            // assignment cannot leave it false.
            this.areaGroupValueBox.SelectedIndex = -1;
            this.isAutoValue = true;
        }

        // プロパティ
        public bool IsAutoValue
        {
            get
            {
                return this.isAutoValue;
            }
        }

        public uint SmokeExhaustAreaGroupID
        {
            get
            {
                // Returns 0 when nothing is selected or the selected item is not an area group.
                SmokeExhaustAreaGroup areaGroup = this.areaGroupValueBox.SelectedItem as SmokeExhaustAreaGroup;
                if (areaGroup == null)
                {
                    return 0;
                }
                else
                {
                    return areaGroup.ID;
                }
            }
            set
            {
                // Stays -1 when no item has the given ID, which clears the selection.
                int index = -1;
                for (int i = 0; i < this.areaGroupValueBox.Items.Count; i++)
                {
                    SmokeExhaustAreaGroup areaGroup = this.areaGroupValueBox.Items[i] as SmokeExhaustAreaGroup;
                    if (areaGroup != null)
                    {
                        if (areaGroup.ID == value)
                        {
                            index = i;
                            break;
                        }
                    }
                }
                this.areaGroupValueBox.SelectedIndex = index;
            }
        }

        private void AreaGroupValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.isAutoValue = false;
        }

        private void SmokeExhaustAreaGroupChangeDialog_Load(object sender, EventArgs e)
        {
            // Selections made before the dialog is shown, such as through the
            // SmokeExhaustAreaGroupID setter, are not counted as user choices.
            this.isAutoValue = true;
        }
    }
}
