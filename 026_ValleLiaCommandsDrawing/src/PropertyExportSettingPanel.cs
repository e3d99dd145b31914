/*
 * Lets the user pick one of the saved property export settings, plus a text encoding and a field
 * divider, and edit the settings in a parameter dialog. Settings load from the local data folder,
 * falling back to the default folder. They are listed in flatComboBoxSetting with a separator item
 * between entries, so SelectIndex converts between setting and combo indexes. Editing works on a
 * clone that is adopted only on OK. Closing the dialog with its spuit button stores its state, so
 * ShowParameterDialog can later reopen it with SpuitPropertyInfos added.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using System.Collections.Generic;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// PropertyExportSettingPanel クラスです。
    /// </summary>
    public partial class PropertyExportSettingPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        #region 保育器設定用
        /// <summary>
        /// 図面情報
        /// </summary>
        public ValleLia.Entities.Drawing.DocumentSettings DocumentSettings;
        #endregion

        #region Protected Fields

        /// <summary>
        /// プロパティ情報を設定するクラスです。
        /// </summary>
        protected PropertyExportSettings propertySettings;

        /// <summary>
        /// スポイトボタンがクリックされたときのパラメータ情報
        /// </summary>
        protected int selectIndexForDialog;

        /// <summary>
        /// スポイトボタンがクリックされたときのパラメータ情報
        /// </summary>
        protected PropertyExportSettings propertySettingsForDialog;

        /// <summary>
        /// スポイトボタンがクリックされたときのパラメータ情報
        /// </summary>
        protected System.Collections.Specialized.StringCollection expandForDialog;

        /// <summary>
        /// スポイトボタンがクリックされたときのパラメータ情報
        /// </summary>
        protected bool zoneSplitCheckedForDialog;

        /// <summary>
        /// スポイトボタンがクリックされたときのパラメータ情報
        /// </summary>
        protected bool bendSplitCheckedForDialog;

        #endregion Protected Fields
        
        /// <summary>
        /// パラメーターダイアログ表示元コマンド
        /// </summary>
        public Command Command;


        /// <summary>
        /// スポイトが取得したプロパティ情報を設定する (IN)
        /// </summary>
        public PropertyExportPropertyInfos SpuitPropertyInfos;

        /// <summary>
        /// カスタムプロパティ設定
        /// </summary>
        public CustomPropertySettings CustomPropertySettings;
        /// <summary>
        /// #17803
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        //ADD #18602
        /// <summary>
        /// 本文で使用しているカテゴリー
        /// </summary>
        public System.Collections.Specialized.StringCollection ZoneCategories;

        /// <summary>
        /// 「エンティティ情報のツリー表示」機能での利用状態
        /// </summary>
        public List<string> EntityTreeSettingNames;

        /// <summary> 親盤情報(2次側)トップテーブルの項目名称 </summary>
        public List<string> ElParentBoardManagementSecondaryTableItemTitles;

        /// <summary> 盤情報(1次側)トップテーブルの項目名称 </summary>
        public List<string> ElBoardManagementPrimaryTableItemTitles;

        /// <summary>
        /// 外部プロパティを含めるかどうか
        /// </summary>
        public bool WithExternal;

        /// <summary>
        /// 設定の選択が変更されたときに発生します。
        /// </summary>
        public event EventHandler List_IndexChanged;

        /// <summary>
        /// 設定ファイル名を返します。
        /// </summary>
        /// <returns></returns>
        protected virtual string GetFileName()
        {
            // Derived panels override this to use another settings file; it is appended to both
            // the local and the default data folder.
            return "PropertyExport.dat";
        }
        
        /// <summary>
        /// ウィンドウサイズキーを返します。
        /// </summary>
        /// <returns></returns>
        protected virtual string GetWindowSizeKey()
        {
            // Parameter key under which the dialog's window size is restored before showing and
            // saved after closing.
            return "Cmd.Drawing.PropertyExportSettingPanel.Size";
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public PropertyExportSettingPanel()
        {
            // If any step below throws, the finally block disposes the control before the
            // exception propagates.
            bool initialized = false;
            try
            {
                InitializeComponent();
                
                DpiHelper.SetupDefaultFont(this);

                this.Text = "保存方法";
                this.propertySettings = new PropertyExportSettings();
                var fileName = this.GetFileName();
                // The user's local copy is tried first; only when it fails to load is the default
                // copy read.
                if (propertySettings.Load(Application.Directories.LocalDataFiles + fileName, Application.EntityInfos) == false)
                {
                    propertySettings.Load(Application.Directories.DefaultLocalDataFiles + fileName, Application.EntityInfos);
                }
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// デザインレイアウトを初期化をします。
        /// </summary>
        protected void InitializeDesign()
        {
            // Hides the encoding and divider controls and narrows the panel so it ends at
            // buttonEdit's right edge. It then resets both combo boxes, so IsTab and IsSJis read
            // false.
            this.pictureBox1.Visible = false;
            this.label1.Visible = false;
            this.label2.Visible = false;
            this.comboBoxText.Visible = false;
            this.comboBoxDivideChar.Visible = false;
            var size = new Size(this.buttonEdit.Size.Width + this.buttonEdit.Location.X, this.Size.Height);
            this.Size = size;
            IsTab = false;
            IsSJis = false;
        }

        /// <summary>
        /// パラメータ情報を取得します。
        /// </summary>
        public virtual void AcquireParameters()
        {
            // ListInit must fill the combo box first, because the SelectIndex setter clamps
            // against its item count.
            ListInit();
            var prefix = "CmdPanel.Drawing.PropertyExportSettingPanel";
            var selectIndex = Application.Parameters.GetInt32(prefix + ".SelectIndex", 0);
            // && binds tighter than ||: a stored -1 is reset only when settings exist, and any
            // index past the end is reset. For example, a stored 5 with 3 settings becomes 0.
            if (selectIndex == -1 && this.propertySettings.Count > 0 || selectIndex >= this.propertySettings.Count)
            {
                selectIndex = 0;
            }
            this.SelectIndex = selectIndex;
            this.IsSJis = Application.Parameters.GetBoolean(prefix + ".IsSJis", false);
            this.IsTab = Application.Parameters.GetBoolean(prefix + ".IsTab", false);
        }

        /// <summary>
        /// パラメータ情報を更新します。
        /// </summary>
        public virtual void UpdateParameters()
        {
            var prefix = "CmdPanel.Drawing.PropertyExportSettingPanel";
            // Stored in setting units, not combo-box units, so the value matches what
            // AcquireParameters passes back to SelectIndex.
            Application.Parameters.set_Int32(prefix + ".SelectIndex", SelectIndex);
            Application.Parameters.set_Boolean(prefix + ".IsSJis", IsSJis);
            Application.Parameters.set_Boolean(prefix + ".IsTab", IsTab);
        }

        /// <summary>
        /// 選択している設定のインデックスを設定する / 取得する (IN/OUT)
        /// </summary>
        public int SelectIndex
        {
            set
            {
                // Setting i sits at combo index 2i because separators fill the odd slots. For
                // example, with 3 settings the items are S0, sep, S1, sep, S2; setting 2 maps to
                // index 4. Any negative value maps to -1.
                value = value < 0 ? -1 : value * 2;
                if (value >= this.flatComboBoxSetting.Items.Count)
                {
                    // An index past the end selects the last item; with an empty combo box this is
                    // -1.
                    var defaultIndex = this.flatComboBoxSetting.Items.Count - 1;
                    this.flatComboBoxSetting.Selected = defaultIndex;
                }
                else
                {
                    this.flatComboBoxSetting.Selected = value;
                }
                this.flatComboBoxSetting.Invalidate();
            }
            get
            {
                // Integer division truncates toward zero, so a combo selection of 4 gives 2, and
                // -1 (nothing selected) gives 0.
                var selectIndex = this.flatComboBoxSetting.Selected / 2;
                return selectIndex;
            }
        }

        /// <summary>
        /// プロパティ出力設定数 (IN)
        /// </summary>
        public int SettingCount { get { return this.propertySettings.Count; } }

        /// <summary>
        /// タブ区切りをセットする / 取得する (IN/OUT)
        /// </summary>
        public bool IsTab
        {
            get
            {
                // Item 1 of the divider combo box stands for tab, and item 0 for the other
                // divider.
                return (this.comboBoxDivideChar.SelectedIndex == 1);
            }
            set
            {
                if (value)
                {
                    this.comboBoxDivideChar.SelectedIndex = 1;
                }
                else
                {
                    this.comboBoxDivideChar.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Shift-Jisは設定する / 取得する (IN/OUT)
        /// </summary>
        public bool IsSJis
        {
            get
            {
                // Item 0 of the text combo box stands for Shift-JIS, and item 1 for the other
                // encoding.
                return (this.comboBoxText.SelectedIndex == 0);
            }
            set
            {
                if (value)
                {
                    this.comboBoxText.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxText.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// 選択しているプロパティ出力設定を取得する (OUT)
        /// </summary>
        public PropertyExportSetting SelectSetting
        {
            get
            {
                var settingCount = this.propertySettings.Count;
                // With no settings loaded, SelectIndex is 0 and Count is 0, so null is returned
                // here.
                if (this.SelectIndex >= settingCount)
                {
                    return null;
                }
                return this.propertySettings[this.SelectIndex];
            }
        }

        /// <summary>
        /// 選択している設定のゾーン分割を取得する (OUT)
        /// </summary>
        public bool SelectIsZoneSplit
        {
            get
            {
                var setting = this.SelectSetting;
                if (setting != null)
                {
                    return setting.IsZoneSplit;
                }
                return false;
            }
        }

        /// <summary>
        /// 選択している設定の曲がり分割を取得する (OUT)
        /// </summary>
        public bool SelectIsBendSplit
        {
            get
            {
                var setting = this.SelectSetting;
                if (setting != null)
                {
                    return setting.IsBendSplit;
                }
                return false;
            }
        }

        /// <summary>
        /// 選択している設定の空値出力を取得する (OUT)
        /// </summary>
        public bool SelectIsOutputNull
        {
            get
            {
                var setting = this.SelectSetting;
                if (setting != null)
                {
                    return setting.IsOutputNull;
                }
                // Unlike the split flags, which default to false, output of empty values defaults
                // to true when nothing is selected.
                return true;
            }
        }

        /// <summary>
        /// Reloads the settings file and keeps the current selection by matching its setting name
        /// in the reloaded list.
        /// </summary>
        public void UpdatePropertySettings()
        {
            var buffer = new PropertyExportSettings();
            var filename = this.GetFileName();
            if (buffer.Load(Application.Directories.LocalDataFiles + filename, Application.EntityInfos) == false)
            {
                buffer.Load(Application.Directories.DefaultLocalDataFiles + filename, Application.EntityInfos);
            }

            // Stays empty when nothing valid is selected, so the loop below finds no match unless
            // a setting has an empty name.
            string beforeName = "";
            var count = this.propertySettings.Count;
            if (this.SelectIndex < count)
            {
                beforeName = this.propertySettings[this.SelectIndex].SettingName;
            }

            int newSelectIndex = 0;
            // When several settings share the name, the last one wins; with no match, the first
            // setting is selected.
            for (int i = 0; i < buffer.Count; ++i)
            {
                if (buffer[i].SettingName == beforeName)
                {
                    newSelectIndex = i;
                }
            }

            // The list must be rebuilt before SelectIndex is assigned so the setter clamps against
            // the new item count.
            this.propertySettings = buffer;
            this.ListInit();
            this.SelectIndex = newSelectIndex;
        }
        
        /// <summary>
        /// Overrides may return a derived dialog, but the result is cast to
        /// PropertyExportSettingParameterDialog, so it must be that type or derive from it.
        /// </summary>
        protected virtual object GcnewDialog()
        {
            return new PropertyExportSettingParameterDialog();
        }

        private PropertyExportSettingParameterDialog CreateParameterDialogBase()
        {
            PropertyExportSettingParameterDialog dialog = (PropertyExportSettingParameterDialog)GcnewDialog();
            // Spuit clicks in the dialog are forwarded through PropertySpuitClicked, and closing
            // the dialog records its state for ShowParameterDialog.
            dialog.SpuitButtonClick += PropertySpuitButton_Click;
            dialog.Closed += ParameterDialog_Closed;  // ADD #18602
            dialog.Command = this.Command;

            // The dialog edits a Clone() result, so the panel's own list is replaced only when the
            // dialog returns OK.
            dialog.PropertySettings = this.propertySettings.Clone();
            dialog.SelectIndex = this.SelectIndex;
            dialog.CustomPropertySettings = this.CustomPropertySettings;
            dialog.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;  // #17803
            dialog.ZoneCategories = this.ZoneCategories;  // ADD #18602
            dialog.EntityTreeSettingNames = this.EntityTreeSettingNames;

            dialog.ElBoardManagementPrimaryTableItemTitles = this.ElBoardManagementPrimaryTableItemTitles;
            dialog.ElParentBoardManagementSecondaryTableItemTitles = this.ElParentBoardManagementSecondaryTableItemTitles;
            dialog.DocumentSettings = this.DocumentSettings;  // 保育器設定用
            dialog.WithExternal = this.WithExternal;
            return dialog;
        }

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            var dialog = CreateParameterDialogBase();

            var key = this.GetWindowSizeKey();
            // The window size is restored before showing, and saved afterwards whatever the
            // result.
            Parameters.GetWindowSize(key, dialog);

            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                this.propertySettings = dialog.PropertySettings;
                this.ListInit();
                var settingCount = this.propertySettings.Count;
                // Clamps when settings were deleted. For example, with 2 settings left and index 4
                // the selection becomes 1; with none left it becomes -1, which the setter turns
                // into no selection.
                if (settingCount <= dialog.SelectIndex)
                {
                    dialog.SelectIndex = settingCount - 1;
                }
                this.SelectIndex = dialog.SelectIndex;
            }
            Parameters.SetWindowSize(key, dialog);
        }

        protected void ListInit()
        {
            // Items are rebuilt from scratch, with "<Separator>" before every setting except the
            // first. Each setting's text is its name and comment joined by CRLF.
            this.flatComboBoxSetting.Items.Clear();
            for (int i = 0; i < this.propertySettings.Count; i++)
            {
                if (i > 0)
                {
                    var separator = "<Separator>";
                    this.flatComboBoxSetting.Items.Add(separator);
                }
                var item = this.propertySettings[i];
                var s = item.SettingName + "\r\n" + item.Comment;
                this.flatComboBoxSetting.Items.Add(s);
            }
            // With no settings, the combo box is disabled and labelMsg is shown instead.
            if (this.flatComboBoxSetting.Items.Count == 0)
            {
                this.flatComboBoxSetting.Enabled = false;
                this.labelMsg.Visible = true;
            }
            else
            {
                this.flatComboBoxSetting.Enabled = true;
                this.labelMsg.Visible = false;
            }
        }

        private void FlatComboBoxSetting_SelectedChanged(object sender, EventArgs e)
        {
            // Raised with null sender and arguments, so handlers cannot rely on either.
            List_IndexChanged?.Invoke(null, null);
        }

        /// <summary>
        /// スポイトボタンがクリックされたときに発生します。
        /// </summary>
        public event EventHandler PropertySpuitClicked;

        private void PropertySpuitButton_Click(object sender, EventArgs e)
        {
            // Forwarded only when the click comes from a FlatButton; other senders are ignored.
            if (sender is FlatButton)
            {
                PropertySpuitClicked?.Invoke(sender, e);
            }
        }
        
        /// <summary>
        /// 複合プロパティ出力パラメータ選択ダイアログが閉じられたときに発生します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベントパラメータ</param>
        private void ParameterDialog_Closed(object sender, EventArgs e)
        {
            // スポイトボタンで画面を閉じたかを確認する
            PropertyExportSettingParameterDialog dialog = sender as PropertyExportSettingParameterDialog;
            // State is captured only when the dialog closed through its spuit button;
            // ShowParameterDialog reads these fields when it reopens the dialog.
            if (dialog != null && dialog.SpuitButtonChecked)
            {
                // スポイトボタンで画面が閉じていたら、パラメータを取得する
                this.propertySettingsForDialog = dialog.PropertySettings;
                this.selectIndexForDialog = dialog.SelectIndex;
                this.expandForDialog = dialog.Expand;
                this.zoneSplitCheckedForDialog = dialog.ZoneSplitChecked;
                this.bendSplitCheckedForDialog = dialog.BendSplitChecked;
            }
        }
        // 保育器設定用
        public event EventHandler ParameterDialogOKClicked;

        // 保育器設定用
        private void ParameterDialog_OKClicked(object sender, EventArgs e)
        {
            // Passes the dialog's sender and arguments through unchanged.
            ParameterDialogOKClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// ダイアログを表示します。
        /// </summary>
        public void ShowParameterDialog()
        {
            // スポイトボタンで取得した情報を選択インデックスのプロパティ情報設定に付加する
            if (this.SpuitPropertyInfos != null)
            {
                // ShowParameterDialog expects ParameterDialog_Closed to have filled
                // propertySettingsForDialog and selectIndexForDialog. The user is asked only at
                // the first duplicate. Yes breaks out and keeps all infos; otherwise each
                // duplicate is removed, and i1-- revisits the shifted slot. For example, with
                // [A,B,C] where A and C already exist, answering No leaves [B].
                bool showDialog1 = true;
                for (int i1 = 0; i1 < this.SpuitPropertyInfos.Count; i1++)
                {
                    if (this.propertySettingsForDialog[this.selectIndexForDialog].ContainsInfo(this.SpuitPropertyInfos[i1]))
                    {
                        if (showDialog1)
                        {
                            showDialog1 = false;
                            var result = ValleLia.Application.MessageBox.ShowInformationYesNo("同じ名称のプロパティがすでに存在します。追加しますか？", this.Text);
                            if (result == System.Windows.Forms.DialogResult.Yes)
                            {
                                // 追加可能
                                break;
                            }
                        }
                        // 追加不可能なので取り除く
                        this.SpuitPropertyInfos.RemoveAt(i1); i1--;
                    }
                }

                // The surviving infos are appended to the captured copy of the selected setting,
                // not to the panel's own list.
                for (int i = 0; i < this.SpuitPropertyInfos.Count; i++)
                {
                    this.propertySettingsForDialog[this.selectIndexForDialog].AddPropertyInfo(this.SpuitPropertyInfos[i]);
                }
            }

            // The base dialog receives a fresh clone and the current index; both are then replaced
            // by the captured state so the dialog reopens where the user left it.
            var dialog = this.CreateParameterDialogBase();
            dialog.SelectIndex = this.selectIndexForDialog;
            dialog.PropertySettings = this.propertySettingsForDialog;
            dialog.Expand = this.expandForDialog;
            dialog.LastPropertySelect = true;  // スポイト情報追加分がわかるように、該当設定更新フラグをON
            dialog.ZoneSplitChecked = this.zoneSplitCheckedForDialog;
            dialog.BendSplitChecked = this.bendSplitCheckedForDialog;
            var key = this.GetWindowSizeKey();
            Parameters.GetWindowSize(key, dialog);

            // 「登録」ボタンで処理
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                this.propertySettings = dialog.PropertySettings;
                this.ListInit();
                var settingCount = this.propertySettings.Count;
                if (settingCount <= dialog.SelectIndex)
                {
                    dialog.SelectIndex = settingCount - 1;
                }
                this.SelectIndex = dialog.SelectIndex;
            }
            Parameters.SetWindowSize(key, dialog);
        }

        /// <summary>
        /// すべてのコントロールの有効状態を設定します。
        /// </summary>
        /// <param name="enable">true = 有効,false = 無効</param>
        public void SetAllControlsEnable(bool enable)
        {
            // Each control is assigned only when its state differs, which avoids redundant Enabled
            // changes.
            if (this.buttonEdit.Enabled != enable)
            {
                this.buttonEdit.Enabled = enable;
            }
            if (this.flatComboBoxSetting.Enabled != enable)
            {
                this.flatComboBoxSetting.Enabled = enable;
            }
            if (this.labelMsg.Enabled != enable)
            {
                this.labelMsg.Enabled = enable;
            }
            if (this.comboBoxText.Enabled != enable)
            {
                this.comboBoxText.Enabled = enable;
            }
            if (this.comboBoxDivideChar.Enabled != enable)
            {
                this.comboBoxDivideChar.Enabled = enable;
            }
        }
        
        /// <summary>
        /// 設定ファイルを読み込み、設定リストが作成できれば、読み込んだ設定リストで更新する。
        /// 設定リストが作成できない場合は、初期設定を行わない。
        /// </summary>
        public bool LoadSetting(string filename)
        {
            var buffer = new PropertyExportSettings();
            // The panel is replaced only by a non-empty list that loaded; otherwise it stays
            // unchanged and false is returned.
            if (buffer.Load(filename, Application.EntityInfos) && buffer.Count > 0)
            {
                this.propertySettings = buffer;
                this.ListInit();
                // After a successful load the first setting is always selected.
                this.SelectIndex = 0;
                return true;
            }
            return false;
        }
    }
}
