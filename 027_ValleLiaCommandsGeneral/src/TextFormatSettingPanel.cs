/*
 * Shows a list of text format settings, loads them from local settings data and saves them back,
 * and lets the user add, copy, edit, delete and reorder them. ImportSettings fills the list from a
 * newly loaded TextFormatSettings. ExportSettings and GetTextFormatSettings build a new collection
 * from the list in its current order. Add, copy and edit pass a collection built from the list to
 * TextFormatSettingDlg by ref, and on OK refill the list from that collection. Each refill ends in
 * the selection handler, which rewrites the three summary labels and sets which buttons are
 * enabled.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.General
{
    public class TextFormatSettingPanel : UserControl, ILocalSettingsTextFormatPanel
    {
        private Label label1;
        private FlatButton buttonEdit;
        private FlatButton buttonDelete;
        private Label labelLine1;
        private Label labelLine2;
        private Label labelLine3;
        private FlatButton buttonCopy;
        private FlatButton buttonAdd;
        /// <summary>
        /// Holds TextFormatSetting objects, and their order here is the order that gets exported.
        /// Reordering by drag and drop is switched on in InitializeComponent.
        /// </summary>
        private ValleLia.Forms.Controls.ListBox listBoxSettings;
        private System.ComponentModel.IContainer components = null;

        private FlatButton buttonDown;
        private FlatButton buttonUp;

        public TextFormatSettingPanel()
        {
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);

            Text = "文字のサイズ";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// buttonUp and buttonDown get no click handler here. They are assigned to the list box as
        /// its RowsUpButton and RowsDownButton.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextFormatSettingPanel));
            this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDelete = new ValleLia.Forms.Controls.FlatButton();
            this.labelLine1 = new System.Windows.Forms.Label();
            this.labelLine2 = new System.Windows.Forms.Label();
            this.labelLine3 = new System.Windows.Forms.Label();
            this.buttonCopy = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.listBoxSettings = new ValleLia.Forms.Controls.ListBox();
            this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.ButtonClick += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.FlatStyle = false;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonDelete.ButtonClick += new System.EventHandler(this.buttonDelete_Click);
            // 
            // labelLine1
            // 
            resources.ApplyResources(this.labelLine1, "labelLine1");
            this.labelLine1.AutoEllipsis = true;
            this.labelLine1.Name = "labelLine1";
            // 
            // labelLine2
            // 
            resources.ApplyResources(this.labelLine2, "labelLine2");
            this.labelLine2.AutoEllipsis = true;
            this.labelLine2.Name = "labelLine2";
            // 
            // labelLine3
            // 
            resources.ApplyResources(this.labelLine3, "labelLine3");
            this.labelLine3.AutoEllipsis = true;
            this.labelLine3.Name = "labelLine3";
            // 
            // buttonCopy
            // 
            resources.ApplyResources(this.buttonCopy, "buttonCopy");
            this.buttonCopy.FlatStyle = false;
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonCopy.ButtonClick += new System.EventHandler(this.buttonCopy_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
            // 
            // listBoxSettings
            // 
            resources.ApplyResources(this.listBoxSettings, "listBoxSettings");
            this.listBoxSettings.EnabledRowsMoveInsertByDragDrop = true;
            this.listBoxSettings.Name = "listBoxSettings";
            this.listBoxSettings.RowsDownButton = this.buttonDown;
            this.listBoxSettings.RowsUpButton = this.buttonUp;
            this.listBoxSettings.SelectedIndexChanged += new System.EventHandler(this.listBoxSettings_SelectedIndexChanged);
            this.listBoxSettings.ItemDoubleClick += new System.EventHandler(this.listBoxSettings_MouseDoubleClick);
            // 
            // buttonDown
            // 
            resources.ApplyResources(this.buttonDown, "buttonDown");
            this.buttonDown.ButtonImageKey = "ArrowDown";
            this.buttonDown.FlatStyle = false;
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.ShowImage = true;
            this.buttonDown.ShowText = false;
            // 
            // buttonUp
            // 
            resources.ApplyResources(this.buttonUp, "buttonUp");
            this.buttonUp.ButtonImageKey = "ArrowUp";
            this.buttonUp.FlatStyle = false;
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.ShowImage = true;
            this.buttonUp.ShowText = false;
            // 
            // TextFormatSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.listBoxSettings);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.labelLine3);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.labelLine1);
            this.Controls.Add(this.labelLine2);
            this.Name = "TextFormatSettingPanel";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Returns null when no row is selected, and also when the selected item is not a
        /// TextFormatSetting, because of the as cast.
        /// </summary>
        public TextFormatSetting SelectSetting
        {
            get {
                if (listBoxSettings.SelectedIndex < 0) return null;

                return (listBoxSettings.Items[listBoxSettings.SelectedIndex] as TextFormatSetting);
            }
        }

        #region ILocalSettingsPanel メンバ

        /// <summary>
        /// Loads into a fresh collection and then refills the list, which selects the first row if
        /// any rows exist.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            TextFormatSettings textFormatSettings = new TextFormatSettings();

            textFormatSettings.Load(data.LocalSettings);

            SetListBoxSettings(textFormatSettings);
        }

        /// <summary>
        /// Writes the list's current contents to data.LocalSettings in display order. Deletions and
        /// moves made in the panel reach the settings data only through this call.
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            TextFormatSettings textFormatSettings = null;

            textFormatSettings = GetListBoxSettings();

            textFormatSettings.Save(data.LocalSettings);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
            
        }

        #endregion

        #region ILocalSettingsTextFormatPanel メンバ

        /// <summary>
        /// Each call returns a new collection built from the list, so moves and deletions made so
        /// far are included.
        /// </summary>
        public virtual TextFormatSettings GetTextFormatSettings()
        {
            TextFormatSettings textStyleSettings = null;

            textStyleSettings = new TextFormatSettings();
            textStyleSettings = GetListBoxSettings();

            return textStyleSettings;
        }
        #endregion

        /// <summary>
        /// The direct handler call at the end covers an empty result. In that case SelectedIndex is
        /// never set, and the labels and buttons would otherwise keep their old state.
        /// </summary>
        private void SetListBoxSettings(TextFormatSettings textFormatSettings)
        {
            TextFormatSetting textFormatSetting = null;

            listBoxSettings.Items.Clear();
            for (int index = 0; index < textFormatSettings.Count;index++)
            {
                textFormatSetting = textFormatSettings[index];
                listBoxSettings.Items.Add(textFormatSetting);
            }
            if (listBoxSettings.Items.Count > 0)
            {
                listBoxSettings.SelectedIndex = 0;
            }
            // ボタンの状態を確実に更新する
            listBoxSettings_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Passes each list item to SetSetting in display order, so the collection's order follows
        /// the list.
        /// </summary>
        private TextFormatSettings GetListBoxSettings()
        {
            TextFormatSettings textFormatSettings = null;

            textFormatSettings = new TextFormatSettings();
            for (int index = 0; index < listBoxSettings.Items.Count; index++)
            {
                textFormatSettings.SetSetting(listBoxSettings.Items[index] as TextFormatSetting);
            }

            return textFormatSettings;
        }

        #region イベント
        #region listBoxStyles (buttonAdd_Click,buttonCopy_Click, buttonEdit_Click, buttonDelete_Click)

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            TextFormatSettings textFormatSettings = null;

            textFormatSettings = new TextFormatSettings();
            textFormatSettings = this.GetListBoxSettings();

            // The collection is passed by ref, so the refill after OK uses whatever the dialog
            // leaves in the variable, even if it replaces the instance.
            TextFormatSettingDlg dlg = new TextFormatSettingDlg(ref textFormatSettings);

            // ダイアログを開く
            if (DialogResult.OK == ModalDialog.Show(dlg, this))
            {               
                // After the refill the first row is selected. The lines below then move the
                // selection to the last row.
                SetListBoxSettings(textFormatSettings);

                // 追加した行を選択状態とする
                if (listBoxSettings.Items.Count > 0)
                {
                    int listIndex = listBoxSettings.Items.Count - 1;
                    listBoxSettings.SelectedIndex = listIndex;
                }
            }
        }

        /// <summary>
        /// Does nothing without a selection. The dialog starts from a new setting that
        /// CreateSetting makes from the selected one, so the original row is not the edit target.
        /// </summary>
        private void buttonCopy_Click(object sender, EventArgs e)
        {
            TextFormatSettings textFormatSettings = null;

            if (listBoxSettings.SelectedIndex < 0) return;

            textFormatSettings = new TextFormatSettings();
            textFormatSettings = this.GetListBoxSettings();

            TextFormatSettingDlg dlg = new TextFormatSettingDlg(ref textFormatSettings);

            // 選択行のスタイルをコピーし編集の初期値とする
            dlg.Setting = textFormatSettings.CreateSetting(this.SelectSetting);

            // ダイアログを開く
            if (DialogResult.OK == ModalDialog.Show(dlg, this))
            {
                SetListBoxSettings(textFormatSettings);

                // 追加した行を選択状態とする
                if (listBoxSettings.Items.Count > 0)
                {
                    int listIndex = listBoxSettings.Items.Count - 1;
                    // Selects the last row, the same as Add. For example, with 4 rows after the
                    // refill, index 3 is selected.
                    listBoxSettings.SelectedIndex = listIndex;
                }
            }
           
        }

        /// <summary>
        /// Unlike Copy, dlg.Setting is the selected object itself. The row index is saved first
        /// because SetListBoxSettings resets the selection to row 0.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            TextFormatSettings textFormatSettings = null;
            int orgIndex = 0;

            if (listBoxSettings.SelectedIndex < 0) return;

            orgIndex = this.listBoxSettings.SelectedIndex;

            textFormatSettings = new TextFormatSettings();
            textFormatSettings = this.GetListBoxSettings();

            TextFormatSettingDlg dlg = new TextFormatSettingDlg(ref textFormatSettings);

            // 選択行のスタイルを編集の初期値とする
            dlg.Setting = this.SelectSetting;

            //　ダイアログを開く
            if (DialogResult.OK == ModalDialog.Show(dlg, this))
            {
                // 選択行の設定を適用する
                SetListBoxSettings(textFormatSettings);

                // 選択状態を復帰する
                if (listBoxSettings.Items.Count > orgIndex)
                {
                    // If the list shrank below the saved index, the selection stays on row 0 from
                    // the refill.
                    listBoxSettings.SelectedIndex = orgIndex;
                }
            }
        }

        /// <summary>
        /// Removes the row directly, with no dialog. Example: with 3 rows and index 2 selected, 2
        /// rows remain, 2 &lt;= 2 holds, and index 1 is selected. Deleting the only row gives Count
        /// - 1 = -1, which clears the selection.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            int orgIndex = 0;

            if (listBoxSettings.SelectedIndex < 0) return;

            orgIndex = listBoxSettings.SelectedIndex;

            // Itemを削除する
            listBoxSettings.Items.RemoveAt(listBoxSettings.SelectedIndex);

            // 選択状態にする
            if (listBoxSettings.Items.Count <= orgIndex)
            {
                // 削除後の件数に対して行数が超えていたら
                // 最終行を選択状態にする
                int listIndex = listBoxSettings.Items.Count - 1;
                listBoxSettings.SelectedIndex = listIndex;
            }
            else
            {
                // 削除前の行を選択状態にする
                listBoxSettings.SelectedIndex = orgIndex;
            }
        }
        #endregion
        
        #region listBoxSettings_SelectedIndexChanged , listBoxSettings_MouseDoubleClick
        /// <summary>
        /// Also called directly with null arguments from SetListBoxSettings, so it must not use
        /// sender or e.
        /// </summary>
        private void listBoxSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            TextFormatSetting textFormatSetting = SelectSetting;
            int listIndex = 0;

            if (textFormatSetting == null)
            {
                labelLine1.Text = "文字スタイルを追加してください。";
                labelLine2.Text = "";
                labelLine3.Text = "";
            }
            else
            {
                labelLine1.Text = textFormatSetting.FamilyName;
                labelLine1.Text += (textFormatSetting.Bold) ? " , 太字" : "";
                labelLine1.Text += (textFormatSetting.Italic) ? " , 斜体" : "";
                labelLine2.Text = "サイズ";
                labelLine2.Text += " " + textFormatSetting.TextSize + "mm";
                // Magnification is shown as a percentage. For example, 0.8 is displayed as 80%.
                labelLine2.Text += String.Format(" , 縦横比 {0}%", textFormatSetting.Magnification * 100 );
                labelLine3.Text = String.Format("行間 {0}mm", textFormatSetting.LineSpace);
                labelLine3.Text += String.Format(" , 文字間 {0}mm", textFormatSetting.Space);
                labelLine3.Text += String.Format(" , 上下 {0}mm", textFormatSetting.TopBottomMargin);
                labelLine3.Text += String.Format(" , 左右 {0}mm", textFormatSetting.LeftRightMargin);
            }

            // Move buttons follow the position in the list. With 4 rows and index 3 selected, Down
            // is off because 3 + 1 < 4 is false, and Up is on because 3 > 0.
            listIndex = listBoxSettings.SelectedIndex;
            if (listIndex < 0)
            {
                buttonDown.Enabled = false;
                buttonUp.Enabled = false;
                buttonCopy.Enabled = false;
                buttonDelete.Enabled = false;
                buttonEdit.Enabled = false;
            }
            else
            {
                buttonCopy.Enabled = true;
                buttonDelete.Enabled = true;
                buttonEdit.Enabled = true;

                buttonDown.Enabled = (listIndex + 1 < listBoxSettings.Items.Count);
                buttonUp.Enabled = (listIndex > 0);
            }
        }
        
        /// <summary>
        /// Double-clicking reuses the Edit path, including its guard for when no row is selected.
        /// </summary>
        private void listBoxSettings_MouseDoubleClick(object sender, EventArgs e)
        {
            buttonEdit_Click(sender,e);
        }
        #endregion
        #endregion
    }
}
