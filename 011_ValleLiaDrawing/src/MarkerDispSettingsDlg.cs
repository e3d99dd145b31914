/*
 * Edits the marker display settings stored in a document's Settings and writes back only the
 * values that changed. The constructor fills the text size drop-down from the "TextSizePaper"
 * value list when that list exists. OnShown registers the dialog with the form manager and loads
 * each control from its settings key. OnClosed unregisters the dialog, saves the changed values,
 * flags the document for redraw or as modified, and raises DialogClosed. Each key and its default
 * appear in both OnShown and OnClosed and must stay identical, or an untouched control would be
 * read as a change.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    /// <summary>
    /// マーカーピン設定のダイアログ
    /// </summary>
    public partial class MarkerDispSettingsDlg : Form
    {
        /// <summary>
        /// ドキュメントのインスタンス
        /// </summary>
        public Document Document;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">ドキュメントのインスタンス</param>
        public MarkerDispSettingsDlg(Document document)
        {
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            this.Document = document;

            // 用紙でのテキストの大きさのリストを追加する
            if (Application.ValueLists["TextSizePaper"] is ValueList valueList)
            {
                // If the value list is missing, the drop-down is left with no items.
                textSizeValueBox.Items.AddRange(valueList.GetValueArray());
            }
        }

        /// <summary>
        /// ダイアログが閉じられたときに発生するイベント
        /// </summary>
        public event EventHandler DialogClosed;

        /// <summary>
        /// 対象のラバーバンド表示チェックボックスがチェックされているかどうか
        /// </summary>
        public bool DispTargetRubberChecked => dispTargetRubberCheckBox.Checked;

        /// <summary>
        /// 表示された時のイベント
        /// </summary>
        /// <param name="e">空のイベント</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // FormManager.Remove in OnClosed undoes this registration.
            Application.FormManager.AddDropDown(this);

            // ドキュメントに保存されている値をダイアログに設定する
            textSizeValueBox.ValueDouble = Document.Settings.GetDouble(@"MarkerPanel.MarkerDispSettingsDlg.TextSizeValueBox.Value", 10d);
            // When a key is absent, the defaults are 10 for text size, 10 for pin width, 25 for
            // pin height, and true for every check box.
            pinWidthValueBox.ValueDouble = Document.Settings.GetDouble(@"MarkerPanel.MarkerDispSettingsDlg.PinWidthValueBox.Value", 10d);
            pinHeightValueBox.ValueDouble = Document.Settings.GetDouble(@"MarkerPanel.MarkerDispSettingsDlg.PinHeightValueBox.Value", 25d);
            dispTargetRubberCheckBox.Checked = Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.DispTargetRubberCheckBox.Checked", true);
            isChangeLayoutCheckBox.Checked = Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.IsChangeLayoutCheckBox.Checked", true);
            isShowCGSceneCheckBox.Checked = Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.IsShowCGSceneCheckBox.Checked", true);
            isShowLayerCheckBox.Checked = Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.IsShowLayerCheckBox.Checked", true);
        }

        /// <summary>
        /// 閉じられた時のイベント
        /// </summary>
        /// <param name="e">空のイベント</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Application.FormManager.Remove(this);

            // isDirty records any saved change. isRedraw is set only by the three size values, so
            // a change to a check box alone requests no redraw.
            bool isDirty = false;
            bool isRedraw = false;

            // ドキュメントにダイアログの値を保存する
            if (Document.Settings.GetDouble(@"MarkerPanel.MarkerDispSettingsDlg.TextSizeValueBox.Value", 10d) != textSizeValueBox.ValueDouble && textSizeValueBox.ValueDouble > 0.01d)
            {
                // A size is saved only when it differs from the stored value and is above 0.01.
                // For example, with 10 stored, entering 12 saves 12 and sets both flags. Entering
                // 0 keeps 10 stored and sets neither flag.
                this.Document.Settings.set_Double(@"MarkerPanel.MarkerDispSettingsDlg.TextSizeValueBox.Value", textSizeValueBox.ValueDouble);
                isDirty = true; // 変更フラグを有効化
                isRedraw = true; // 再描画するフラグを有効化
            }

            if (Document.Settings.GetDouble(@"MarkerPanel.MarkerDispSettingsDlg.PinWidthValueBox.Value", 10d) != pinWidthValueBox.ValueDouble && pinWidthValueBox.ValueDouble > 0.01d)
            {
                Document.Settings.set_Double(@"MarkerPanel.MarkerDispSettingsDlg.PinWidthValueBox.Value", pinWidthValueBox.ValueDouble);
                isDirty = true; // 変更フラグを有効化
                isRedraw = true; // 再描画するフラグを有効化
            }

            // The default here must stay 25 to match OnShown.
            if (Document.Settings.GetDouble(@"MarkerPanel.MarkerDispSettingsDlg.PinHeightValueBox.Value", 25d) != pinHeightValueBox.ValueDouble && pinHeightValueBox.ValueDouble > 0.01d)
            {
                Document.Settings.set_Double(@"MarkerPanel.MarkerDispSettingsDlg.PinHeightValueBox.Value", pinHeightValueBox.ValueDouble);
                isDirty = true; // 変更フラグを有効化
                isRedraw = true; // 再描画するフラグを有効化
            }

            // Check box changes are saved and mark the document as modified, but they do not
            // request a redraw.
            if (Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.DispTargetRubberCheckBox.Checked", true) != dispTargetRubberCheckBox.Checked)
            {
                Document.Settings.set_Boolean(@"MarkerPanel.MarkerDispSettingsDlg.DispTargetRubberCheckBox.Checked", dispTargetRubberCheckBox.Checked);
                isDirty = true; // 変更フラグを有効化
            }

            if (Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.IsChangeLayoutCheckBox.Checked", true) != isChangeLayoutCheckBox.Checked)
            {
                Document.Settings.set_Boolean(@"MarkerPanel.MarkerDispSettingsDlg.IsChangeLayoutCheckBox.Checked", isChangeLayoutCheckBox.Checked);
                isDirty = true; // 変更フラグを有効化
            }

            if (Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.IsShowCGSceneCheckBox.Checked", true) != isShowCGSceneCheckBox.Checked)
            {
                Document.Settings.set_Boolean(@"MarkerPanel.MarkerDispSettingsDlg.IsShowCGSceneCheckBox.Checked", isShowCGSceneCheckBox.Checked);
                isDirty = true; // 変更フラグを有効化
            }

            if (Document.Settings.GetBoolean(@"MarkerPanel.MarkerDispSettingsDlg.IsShowLayerCheckBox.Checked", true) != isShowLayerCheckBox.Checked)
            {
                Document.Settings.set_Boolean(@"MarkerPanel.MarkerDispSettingsDlg.IsShowLayerCheckBox.Checked", isShowLayerCheckBox.Checked);
                isDirty = true; // 変更フラグを有効化
            }

            // Each of these calls is made at most once, however many values changed, and only
            // after all of them are saved.
            if (isRedraw) { Document.SetUpdateDrawEntity(); }

            // DialogClosed is raised after this with null event args, so handlers already see the
            // saved settings.
            if (isDirty) { Document.SetDirty(); }

            // ダイアログが閉じられた時のイベント
            DialogClosed?.Invoke(this, null);
        }

        /// <summary>
        /// Escキーが押下された時のイベントハンドラ
        /// </summary>
        /// <param name="msg">メッセージ ※引数の型にある ref は "参照渡し" の意味</param>
        /// <param name="keyData">キーデータ</param>
        /// <returns>対象キーがダイアログ対象かどうか</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the dialog through OnClosed, so the edited values are saved rather
            // than thrown away. Returning true stops any further handling of the key.
            if (keyData == (Keys.Escape))
            {// Escキーが押下された時
                Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
