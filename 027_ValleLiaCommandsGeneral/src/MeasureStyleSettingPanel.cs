/*
 * Lets the user manage an ordered collection of dimension-line styles held in
 * measureStyleSettings, which is loaded from and saved to LocalSettings. Add, Copy and Edit each
 * open a modal dialog that receives both the style collection and the text formats. After OK,
 * ListInit rebuilds the list from the collection and reselects the dialog's setting. The selection
 * handler then refreshes three summary labels, the arrow previews and which buttons are enabled.
 * Drag-and-drop reordering is applied to the collection as a series of single-step moves.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 寸法線のスタイルコントロールクラスです。
    /// </summary>
     public partial class MeasureStyleSettingPanel : UserControl, ILocalSettingsMeasureStylePanel
    {
        /// <summary>
        /// Loaded on import, refreshed from the dialog by UpdatePanel and handed to each style
        /// dialog; ExportSettings never saves it, only measureStyleSettings.
        /// </summary>
        TextFormatSettings textFormatSettings;
        MeasureStyleSettings measureStyleSettings;

        public MeasureStyleSettingPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "寸法線のスタイル";
            textFormatSettings = new TextFormatSettings();
            // Both collections start empty, so the panel is usable before ImportSettings runs.
            measureStyleSettings = new MeasureStyleSettings();
        }

        /// <summary>
        /// 選択中の寸法線スタイルを取得します。
        /// </summary>
        public MeasureStyleSetting SelectSetting
        {
            get
            {
                // Returns null when nothing is selected; the `as` cast also yields null for an
                // item that is not a MeasureStyleSetting.
                if (listBoxSettings.SelectedIndex < 0)
                    return null;
                return listBoxSettings.Items[listBoxSettings.SelectedIndex] as MeasureStyleSetting;
            }
        }

        /// <summary>
        /// 設定を初期化します。
        /// </summary>
        /// <param name="data">設定データです。</param>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            textFormatSettings.Load(data.LocalSettings);
            measureStyleSettings.Load(data.LocalSettings);
            // Passing null selects the first style, if there is one.
            ListInit(null);
        }

        /// <summary>
        /// 設定を保存します。
        /// </summary>
        /// <param name="data">設定データです。</param>
        /// <param name="status">入力完了かキャンセルです。</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            measureStyleSettings.Save(data.LocalSettings);
        }

        /// <summary>
        /// ダイアログとの連携処理
        /// </summary>
        /// <param name="dialog">ダイアログです。</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            // A null result leaves the previously held text formats unchanged.
            var settings = dialog.GetTextFormatSettings();
            if (settings != null)
                textFormatSettings.Copy(settings);
        }

        /// <summary>
        /// メッセージ処理です。
        /// </summary>
        /// <param name="args">引数</param>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// 寸法線スタイルの設定コレクションを取得します。
        /// </summary>
        public virtual MeasureStyleSettings GetMeasureStyleSettings()
        {
            return measureStyleSettings;
        }

        /// <summary>
        /// Refills the list in collection order and selects the item identical to settingSel,
        /// falling back to the first item; then calls the selection handler directly so labels and
        /// buttons always match the rebuilt list, including the empty case.
        /// </summary>
        void ListInit(MeasureStyleSetting settingSel)
        {
            listBoxSettings.Items.Clear();
            for (int i = 0; i < measureStyleSettings.Count; ++i)
            {
                var setting = measureStyleSettings[i];
                listBoxSettings.Items.Add(setting);
                // Reference identity is used, so a copy with equal values is never mistaken for
                // the original.
                if (ReferenceEquals(settingSel, setting))
                    listBoxSettings.SelectedIndex = i;
            }
            if (listBoxSettings.SelectedIndex < 0 && listBoxSettings.Items.Count > 0)
                listBoxSettings.SelectedIndex = 0;
            listBoxSettings_SelectedIndexChanged(null, null);
        }

        //----------------
        // UIイベント
        //----------------
        void buttonAdd_Click(object sender, EventArgs e)
        {
            // The list shows only what is in measureStyleSettings, so a new style appears only if
            // the dialog placed it there.
            var dlg = new MeasureStyleSettingDlg(measureStyleSettings, textFormatSettings);
            if (DialogResult.OK == ModalDialog.Show(dlg, this))
            {
                ListInit(dlg.Setting);
            }
        }

        void buttonCopy_Click(object sender, EventArgs e)
        {
            if (listBoxSettings.SelectedIndex < 0)
                return;
            var dlg = new MeasureStyleSettingDlg(measureStyleSettings, textFormatSettings);
            // CreateSetting builds a new setting from the selected one; that object, not the
            // original, is given to the dialog.
            dlg.Setting = measureStyleSettings.CreateSetting(SelectSetting);
            if (DialogResult.OK == ModalDialog.Show(dlg, this))
            {
                ListInit(dlg.Setting);
            }
        }

        void buttonEdit_Click(object sender, EventArgs e)
        {
            if (listBoxSettings.SelectedIndex < 0)
                return;
            var dlg = new MeasureStyleSettingDlg(measureStyleSettings, textFormatSettings);
            // The selected object itself is passed, so the dialog edits it in place.
            dlg.Setting = SelectSetting;
            if (DialogResult.OK == ModalDialog.Show(dlg, this))
            {
                ListInit(dlg.Setting);
            }
        }

        void buttonDelete_Click(object sender, EventArgs e)
        {
            if (listBoxSettings.SelectedIndex < 0)
                return;
            int selIndex = listBoxSettings.SelectedIndex;
            // Items still holds the old rows here, so the neighbour is chosen from the stale list
            // and ListInit finds it by reference. With 3 rows, deleting 1 selects old row 2 (new
            // index 1); deleting 2 selects row 1. Deleting the only row leaves the removed object
            // selected, so ListInit matches nothing and shows an empty list.
            measureStyleSettings.RemoveAt(selIndex);
            if (selIndex < listBoxSettings.Items.Count -1)
                ++selIndex;
            else if (selIndex > 0)
                --selIndex;
            listBoxSettings.SelectedIndex = selIndex;
            ListInit(SelectSetting);
        }

        void listBoxSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            var setting = SelectSetting;
            if (setting == null)
            {
                labelLine1.Text = "寸法線デザインを追加してください。";
                labelLine2.Text = "";
                labelLine3.Text = "";
            }
            else
            {
                // DigitNumber indexes the "DigitNumber" value list, and that entry's Name is what
                // gets displayed.
                var digits = Application.ValueLists["DigitNumber"];
                labelLine1.Text = string.Format("小数点以下の桁数 = {0}", digits[setting.DigitNumber].Name);
                if (!setting.ShowZero)
                    labelLine1.Text += " , 小数部分が0の場合は表示しない";
                if (setting.ShowComma)
                    labelLine1.Text += " , 桁区切りする";
                labelLine1.Text += ", 基準位置 = ";
                switch (setting.BasePosition)
                {
                    case MeasureStyleSetting.Alignment.Top: labelLine1.Text += "上"; break;
                    case MeasureStyleSetting.Alignment.Center: labelLine1.Text += "中"; break;
                    // Any alignment other than Top or Center is shown as bottom.
                    default: labelLine1.Text += "下"; break;
                }
                labelLine2.Text = string.Format("ギャップ = {0}mm , オフセット = {1}mm", setting.Gap, setting.Offset);
                var arrowType1 = setting.ArrowType1;
                var arrowType2 = setting.ArrowType2;
                labelArrow1.EdgeMarkName = arrowType1;
                labelArrow2.EdgeMarkName = arrowType2;
                bool isArrow = (arrowType1 != "None" && arrowType1 != "Circle" && arrowType1 != "FillCircle")
                            || (arrowType2 != "None" && arrowType2 != "Circle" && arrowType2 != "FillCircle");
                bool isCircle = (arrowType1 == "Circle" || arrowType1 == "FillCircle")
                             || (arrowType2 == "Circle" || arrowType2 == "FillCircle");
                labelLine3.Text = "";
                if (isArrow)
                {
                    labelLine3.Text = string.Format("矢印の幅 = {0}mm", setting.ArrowWidth);
                    labelLine3.Text += string.Format(" , 長さ = {0}mm", setting.ArrowLength);
                }
                if (isCircle)
                {
                    if (labelLine3.Text.Length > 0)
                        labelLine3.Text += " , ";
                    labelLine3.Text += string.Format("丸の直径 = {0}mm", setting.ArrowDiameter);
                }
            }
            // ボタンの状態を更新
            int index = listBoxSettings.SelectedIndex;
            if (index < 0)
            {
                buttonDown.Enabled = buttonUp.Enabled = buttonCopy.Enabled = buttonDelete.Enabled = buttonEdit.Enabled = false;
            }
            else
            {
                buttonCopy.Enabled = buttonDelete.Enabled = buttonEdit.Enabled = true;
                // Down is enabled except on the last row, and Up except on the first.
                buttonDown.Enabled = index + 1 < listBoxSettings.Items.Count;
                buttonUp.Enabled = index > 0;
            }
        }

        /// <summary>
        /// リストボックスの行がダブルクリックされたときに開始します。
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void listBoxSettings_MouseDoubleClick(object sender, EventArgs e)
        {
            // Reuses the Edit handler, including its guard for no selection.
            buttonEdit_Click(sender, e);
        }

        /// <summary>
        /// Only the first dragged row is used. When moving down, TargetRowIndex counts the row
        /// itself, so one is subtracted. From 1 to 4: move = 2, with SetIndexDown(1) then
        /// SetIndexDown(2), and the style ends at 3. From 3 to 1: move = 2, with SetIndexUp(3) then
        /// SetIndexUp(2), since i1 follows the row upward.
        /// </summary>
        void listBoxSettings_RowsMoveInserted(object sender, ValleLia.Forms.Controls.ListBoxRowsMoveInsertEventArgs e)
        {
            // 移動元
            int fromIndex = e.RowIndexes[0];
            // 移動量を求めます。
            int move;
            int to = e.TargetRowIndex;
            bool up = to < fromIndex;
            if (up)
                move = fromIndex - to;
            else
                move = to - fromIndex - 1;
            for (int index = 0, i1 = fromIndex; index < move; ++index, --i1)
            {
                if (up)
                    measureStyleSettings.SetIndexUp(i1);
                else
                    measureStyleSettings.SetIndexDown(index + fromIndex);
            }
        }
    }
}
