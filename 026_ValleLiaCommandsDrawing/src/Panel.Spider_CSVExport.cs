/*
 * Defines a floor selection dialog with check-all and clear-all buttons, a file type panel whose
 * combo box index sets a target button's enabled state, export start and setting panels that reuse
 * the property export base panels but keep their own parameter keys, file name and settings
 * dialog, an access code dialog that refuses OK on a duplicate name or code, and a script command
 * that opens the shading form. Each persisting panel works in pairs: AcquireParameters loads saved
 * values into its controls, and UpdateParameters writes the current ones back under the same key.
 * Dialog results live only in their controls and are read back through properties or
 * GetCheckState.
 */
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// SPIDER変換用フロア選択ダイアログ
    /// </summary>
    public class DordeNoExportSelectFloorDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds one row per floor name, in the order AddFloor was called; the private indexer and
        /// GetCheckState address rows by their position in this list.
        /// </summary>
        private ValleLia.Forms.Controls.CheckedListBox checkedListBox;
        private System.Windows.Forms.Button buttonCheck;
        private System.Windows.Forms.Button buttonUncheck;

        //========================================
        // copy.
        //========================================
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public DordeNoExportSelectFloorDialog()
        {
            // If InitializeComponent or the font setup throws, the half-built form is disposed
            // before the exception is rethrown, so the caller never receives a form with missing
            // controls.
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        #region UProd変換生成器によるコード

        //========================================
        // trans.end.
        //========================================
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even if disposing the component container
            // throws.
            try
            {
                if(disposing)
                {
                    this.components?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Layout, captions and sizes come from the resource file under the names given to
        /// ApplyResources here; the two buttons are wired to the handlers that set every row to one
        /// state.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DordeNoExportSelectFloorDialog));
            this.buttonCheck = new System.Windows.Forms.Button();
            this.buttonUncheck = new System.Windows.Forms.Button();
            this.checkedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.SuspendLayout();
            ////buttonCheck
            resources.ApplyResources(this.buttonCheck, "buttonCheck");
            this.buttonCheck.Name = "buttonCheck";
            this.buttonCheck.UseVisualStyleBackColor = true;
            this.buttonCheck.Click += new System.EventHandler(this.buttonCheck_Click);
            ////buttonUncheck
            resources.ApplyResources(this.buttonUncheck, "buttonUncheck");
            this.buttonUncheck.Name = "buttonUncheck";
            this.buttonUncheck.UseVisualStyleBackColor = true;
            this.buttonUncheck.Click += new System.EventHandler(this.buttonUncheck_Click);
            ////checkedListBox
            resources.ApplyResources(this.checkedListBox, "checkedListBox");
            this.checkedListBox.MultiSelectMode = false;
            this.checkedListBox.Name = "checkedListBox";
            //////DordeNoExportSelectFloorDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.buttonUncheck);
            this.Controls.Add(this.buttonCheck);
            this.  Controls.Add(this.checkedListBox);
            this.  FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.  Name = "DordeNoExportSelectFloorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion
        //========================================
        // copy.end.
        //========================================

        public event System.EventHandler EventClose;

        //========================================
        // copy.
        //========================================
        #region LogicalGroupProperty_Protected
        //----------------------------------------
        // Function         :OnShown
        // Description      :画面表示時
        // Parameter        :
        //      [in]  e     :イベント引数
        // Return           :
        //----------------------------------------
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // Registration happens only after base.OnShown, once the form is on screen; OnClosed
            // undoes it with FormManager.Remove.
            ValleLia.Application.FormManager.AddDropDown(this);
        }

        //----------------------------------------
        // Function         :OnClosed
        // Description      :画面終了時
        // Parameter        :
        //      [in]  e     :イベント引数
        // Return           :
        //----------------------------------------
        protected override void OnClosed(System.EventArgs e)
        {
            // Order on close is base handling, then removal from FormManager, then EventClose with
            // null event args, so listeners run after the form has left the manager's list.
            base.OnClosed(e);

            // 開いているウィンドウリストから自らを取り除く
            ValleLia.Application.FormManager.Remove(this);

            // イベント呼び出し
            this.EventClose?.Invoke(this, null);
        }
        #endregion
        //========================================
        // copy.end.
        //========================================

        [System.Runtime.CompilerServices.IndexerName("CheckState")]
        private System.Windows.Forms.CheckState this[int rowIndex]
        {
            get
            {
                // Reads by row position with no range check here, so the caller must pass an index
                // below Items.Count, as the loops below do.
                return this.checkedListBox.get_ItemCheckState(rowIndex);
            }
            set
            {
                this.checkedListBox.set_ItemCheckState(rowIndex, value);
            }
        }

        //========================================
        // copy.
        //========================================
        #region LogicalGroupPrivateOrPublic_Private
        //----------------------------------------
        // Function         :AddFloor
        // Description      :フロア名追加
        // Parameter        :
        //      [in]  floorName :フロア名
        //      [in]  state     :初期選択状態
        // Return           :
        //----------------------------------------
        public void AddFloor(string floorName, System.Windows.Forms.CheckState state)
        {
            // Names are appended without a duplicate check; if a name is added twice,
            // GetCheckState only ever finds the first row.
            this.checkedListBox.Add(floorName, state);
        }

        //----------------------------------------
        // Function         :GetCheckState
        // Description      :チェック情報を返す
        // Parameter        :
        //      [in]  floorName :フロア名
        // Return           :フロアのチェック情報
        //----------------------------------------
        public System.Windows.Forms.CheckState GetCheckState(string floorName)
        {
            // Linear search comparing each item's value as a string against floorName; the first
            // match returns its row's state.
            for(int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                if(this.checkedListBox.get_ItemValue(i).ToString() == floorName)
                {
                    return this[i];
                }
            }
            // Indeterminate doubles as "not found": after AddFloor("1F", Checked),
            // GetCheckState("2F") returns Indeterminate, so callers can't tell a missing floor
            // from a row that really is indeterminate.
            return System.Windows.Forms.CheckState.Indeterminate;
        }

        //----------------------------------------
        // Function         :SetCheckAll
        // Description      :チェックの全選択解除
        // Parameter        :
        //      [in]  state :チェック状態
        // Return           :
        //----------------------------------------
        private void SetCheckAll(System.Windows.Forms.CheckState state)
        {
            // Walks every row through the indexer; on an empty list nothing happens.
            for(int i = 0; i < this.checkedListBox.Items.Count; i++)
            {
                this[i] = state;
            }
        }

        //----------------------------------------
        // Function         :buttonCheck_Click
        // Description      :全選択
        // Parameter        :
        //      [in]  sender:ボタン
        //      [in]  e     :イベント引数
        // Return           :
        //----------------------------------------
        private void buttonCheck_Click(object sender, System.EventArgs e)
        {
            // Check-all button: every floor row becomes Checked.
            this.SetCheckAll(System.Windows.Forms.CheckState.Checked);
        }

        //----------------------------------------
        // Function         :buttonUncheck_Click
        // Description      :全選択解除
        // Parameter        :
        //      [in]  sender:ボタン
        //      [in]  e     :イベント引数
        // Return           :
        //----------------------------------------
        private void buttonUncheck_Click(object sender, System.EventArgs e)
        {
            // Clear-all button: every floor row becomes Unchecked.
            this.SetCheckAll(System.Windows.Forms.CheckState.Unchecked);
        }

        #endregion
        //========================================
        // copy.end.
        //========================================
    }
}
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// SPIDER連携データの変換方法選択ユーザーコントロール
    /// </summary>
    public class DordeNoExportTypePanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Its Selected index is the export type: it is what FileTypeIndex returns, what the
        /// parameters store, and what decides whether targetButton is enabled.
        /// </summary>
        private ValleLia.Forms.Controls.FlatComboBox fileTypeComboBox;
        private ValleLia.Forms.Controls.FlatButton targetButton;

        //========================================
        // copy.
        //========================================
        #region LogicalGroupConstructor

        //----------------------------------------
        // Function         :DordeNoExportTypePanel
        // Description      :コンストラクタ
        // Parameter        :
        // Return           :
        //----------------------------------------
        public DordeNoExportTypePanel()
        {
            // Same construct-or-dispose pattern as the floor dialog; Text is set after
            // InitializeComponent so it replaces any resource value.
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "連携ファイル";
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }
        #endregion
        //========================================
        // copy.end.
        //========================================

        #region UProd変換生成器によるコード

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if(disposing)
                {
                    this.components?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The combo starts at index 0 and reports changes through SelectedChanged, which updates
        /// the button state and forwards FileTypeChanged.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DordeNoExportTypePanel));
            this.targetButton = new ValleLia.Forms.Controls.FlatButton();
            this.fileTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.SuspendLayout();
            ////targetButton
            resources.ApplyResources(this.targetButton, "targetButton");
            this.targetButton.FlatStyle = false;
            this.targetButton.Name = "targetButton";
            this.targetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.targetButton.ButtonClick += new System.EventHandler(this.TargetButton_ButtonClick);
            //// fileTypeComboBox
            resources.ApplyResources(this.fileTypeComboBox, "fileTypeComboBox");
            this.fileTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Stable;
            this.fileTypeComboBox.FlatStyle = false;
            this.fileTypeComboBox.ItemImageKeyArray = new string[0];
            this.fileTypeComboBox.ItemWidth = 60;
            this.fileTypeComboBox.Name = "fileTypeComboBox";
            this.fileTypeComboBox.Selected = 0;
            this.fileTypeComboBox.SelectedChanged += new System.EventHandler(this.FileTypeComboBox_SelectedChanged);
            //////DordeNoExportTypePanel
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.fileTypeComboBox);
            this.Controls.Add(this.targetButton);
            this.Name = "DordeNoExportTypePanel";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Both events pass on the inner control's sender and args, so subscribers see the button
        /// or combo box as sender, not this panel.
        /// </summary>
        public event System.EventHandler TargetButtonClick;
        public event System.EventHandler FileTypeChanged;

        //========================================
        // copy.
        //========================================
        public int FileTypeIndex
        {
            get
            {
                // Read-only for callers; the index can only change through the combo box or
                // AcquireParameters.
                return this.fileTypeComboBox.Selected;
            }
        }
        //========================================
        // copy.end.
        //========================================

        //========================================
        // copy.
        //========================================
        #region LogicalGroupControl_Private

        //----------------------------------------
        // Function         :ChangeStatusSettingButton
        // Description      :設定ボタンの有効化状態の変更
        // Parameter        :
        // Return           :
        //----------------------------------------
        private void ChangeStatusSettingButton()
        {
            // Indices 0, 1, 2 and 5 enable targetButton and 3, 4 and 6 disable it; for example,
            // selecting 4 greys the button out. Any other index leaves Enabled as it was.
            switch(this.fileTypeComboBox.Selected)
            {
                // 選択肢
                case 0:
                case 1:
                case 2:
                case 5:
                    this.targetButton.Enabled = true;
                    break;
                case 3:
                case 4:
                case 6:
                    this.targetButton.Enabled = false;
                    break;
            }
        }
        #endregion
        //========================================
        // copy.end.
        //========================================

        //========================================
        // copy.
        //========================================
        #region LogicalGroupControl_ICommandParameterPanel
        //----------------------------------------
        // Function         :AcquireParameters
        // Description      :パラメータの取得
        //                  :
        // Parameter        :
        // Return           :
        //----------------------------------------
        public virtual void AcquireParameters()
        {
            string key;

            key = "DordeNoExportTypePanel.ExportType";
            // The saved index is restored with 0 as the fallback; the handler is then called
            // directly so the button state and FileTypeChanged listeners follow the restored
            // index.
            this.fileTypeComboBox.Selected = ValleLia.Application.Parameters.GetInt32(key, 0);

            // 設定ボタンの状態更新.
            this.FileTypeComboBox_SelectedChanged(this, null);
        }

        //----------------------------------------
        // Function         :UpdateParameters
        // Description      :パラメータの更新
        //                  :
        // Parameter        :
        // Return           :
        //----------------------------------------
        public virtual void UpdateParameters()
        {
            string key;

            key = "DordeNoExportTypePanel.ExportType";
            // Stores under the same key AcquireParameters reads, so the next session reopens with
            // this index.
            ValleLia.Application.Parameters.set_Int32(key, this.fileTypeComboBox.Selected);
        }
        #endregion
        //========================================
        // copy.end.
        //========================================

        private void FileTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
        {
            this.ChangeStatusSettingButton();
            // FileTypeChanged is raised after the button state is updated, so subscribers see the
            // new enabled state; from AcquireParameters it arrives with this panel as sender and
            // null args.
            this.FileTypeChanged?.Invoke(sender, e);
        }

        private void TargetButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Only relays the click; what the button does is left to TargetButtonClick
            // subscribers.
            this.TargetButtonClick?.Invoke(sender, e);
        }
    }
}
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// プロパティ出力開始パネル
    /// (S+BIM 向けに AggregateType / WithExternal を独自の Parameters キー
    ///  "CmdPanel.Drawing.DordeNoCSVExportStartPanel." で履歴保存する)
    /// </summary>
    public class DordeNoCSVExportStartPanel : PropertyExportStartPanel
    {
        public override void AcquireParameters()
        {
            // Keys are kept separate from the base panel's, so this panel's aggregate type and
            // external flag are remembered apart from the plain property export.
            string AggregateTypeName = "CmdPanel.Drawing.DordeNoCSVExportStartPanel.AggregateType";
            // With no saved value the aggregate type starts as All and the external checkbox as
            // false.
            this.AggregateType = ValleLia.Application.Parameters.GetEnum(AggregateTypeName, PropertyExportStartPanel.AggregateTypes.All);
            string CheckBoxExternalName = "CmdPanel.Drawing.DordeNoCSVExportStartPanel.WithExternal";
            this.WithExternal = ValleLia.Application.Parameters.GetBoolean(CheckBoxExternalName, false);
        }

        public override void UpdateParameters()
        {
            string AggregateTypeName = "CmdPanel.Drawing.DordeNoCSVExportStartPanel.AggregateType";
            // Writes to the same two keys AcquireParameters reads, keeping the pair symmetric.
            ValleLia.Application.Parameters.SetValue(AggregateTypeName, this.AggregateType);
            bool CheckBoxExternalValue = this.WithExternal;
            string CheckBoxExternalName = "CmdPanel.Drawing.DordeNoCSVExportStartPanel.WithExternal";
            ValleLia.Application.Parameters.set_Boolean(CheckBoxExternalName, CheckBoxExternalValue);
        }
    }

    /// <summary>
    /// プロパティ出力設定情報の選択パネル
    /// (S+BIM 向けに WindowSizeKey / ファイル名 / パラメータキー / ダイアログを差し替え)
    /// </summary>
    public class DordeNoCSVExportSettingPanel : PropertyExportSettingPanel
    {
        /// <summary>
        /// プロパティ出力条件を格納するファイル名
        /// </summary>
        protected override string GetFileName()
        {
            // The base panel uses this name for the file that holds this panel's saved export
            // conditions, so they do not mix with the base panel's own list.
            return "DordeNoCSVExport.dat";
        }
        /// <summary>
        /// ウィンドウサイズを格納する「Parameters」クラスの「キー名」
        /// </summary>
        protected override string GetWindowSizeKey()
        {
            // Key under which the base panel keeps this panel's window size.
            return "Cmd.Drawing.DordeNoCSVExportSettingPanel.Size";
        }
        /// <summary>
        /// 出力条件設定対話オブジェクト生成
        /// </summary>
        protected override object GcnewDialog()
        {
            // The base class creates its settings dialog through this, so this panel opens
            // DordeNoCSVExportSettingParameterDialog.
            return new DordeNoCSVExportSettingParameterDialog();
        }

        public DordeNoCSVExportSettingPanel()
        {
            try
            {
                // InitializeDesign is called here on top of the base construction; on failure the
                // panel disposes itself and rethrows.
                this.InitializeDesign();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public override void AcquireParameters()
        {
            // コンボボックスの中身を変え直す
            ListInit();

            // 選択中のアイテムの番号を以前のデータから復元する
            string key = "CmdPanel.Drawing.DordeNoCSVExportSettingPanel.SelectIndex";
            // The list is rebuilt first so the saved index is checked against the current setting
            // count. Example: with 3 settings, a saved 5 becomes 0, a saved 2 stays 2, and a saved
            // -1 becomes 0; with no settings, a saved 0 is still out of range and stays 0, while
            // -1 is kept.
            int n = ValleLia.Application.Parameters.GetInt32(key, 0);
            // データなしの -1 や、項目数に対しての範囲外は新規扱いで先頭にする
            if ((n == -1 && propertySettings.Count > 0) || (n >= propertySettings.Count))
            {
                n = 0;
            }
            // Assigned only after clamping, so SelectIndex never receives an index at or above the
            // setting count.
            this.SelectIndex = n;
        }

        public override void UpdateParameters()
        {
            string key = "CmdPanel.Drawing.DordeNoCSVExportSettingPanel.SelectIndex";
            // Saves the current selection under the key AcquireParameters reads, to be clamped
            // again on the next load.
            ValleLia.Application.Parameters.set_Int32(key, this.SelectIndex);
        }
    }
}
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// S+BIM色塗り情報参照用のアクセスコード設定ダイアログ
    /// </summary>
    public class CaltaNoBimAccesscodeSettingDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// The two text boxes are the dialog's only data; NameValue and Accesscode read and write
        /// them directly.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox nameValueBox;
        private ValleLia.Forms.Controls.ValueBox accesscodeValueBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        //========================================
        // copy.
        //========================================
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CaltaNoBimAccesscodeSettingDialog(System.Collections.Generic.List<string> usedNameValueList, System.Collections.Generic.List<string> usedAccesscodeList)
        {
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                System.Drawing.Size initialSize = this.Size;
                this.MinimumSize = initialSize;
                // The lists are stored by reference, so the Remove calls in OnShown change the
                // caller's own lists.
                this.usedNameValueList = usedNameValueList;
                this.usedAccesscodeList = usedAccesscodeList;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        #region UProd変換生成器によるコード

        //========================================
        // trans.end.
        //========================================
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if(disposing)
                {
                    this.components?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaltaNoBimAccesscodeSettingDialog));
            this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.accesscodeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            ////nameValueBox
            resources.ApplyResources(this.nameValueBox, "nameValueBox");
            this.nameValueBox.Name = "nameValueBox";
            //////cancelButton
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            //////okButton
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            //////accesscodeValueBox
            resources.ApplyResources(this.accesscodeValueBox, "accesscodeValueBox");
            this.accesscodeValueBox.Name = "accesscodeValueBox";
            //////CaltaNoBimAccesscodeSettingDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.accesscodeValueBox);
            this.  Controls.Add(this.cancelButton);
            this.  Controls.Add(this.okButton);
            this.  Controls.Add(this.nameValueBox);
            this.  FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.  Name = "CaltaNoBimAccesscodeSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion
        //========================================
        // copy.end.
        //========================================

        #region LogicalGroupPrivateOrPublic_Private
        //----------------------------------------
        // Function         :OnShown
        // Description      :画面表示時
        // Parameter        :
        //      [in]  e     :
        // Return           :
        //----------------------------------------
        protected override void OnShown(System.EventArgs e)
        {
            //修正ダイアログボックスの場合
            if(this.Text == "編集")
            {
                // 一旦使用している名前ややアクセスコードを除外する
                this.usedNameValueList.Remove(this.NameValue);
                // In edit mode, detected by Text being the edit caption, the entry's own name and
                // code are removed first so re-saving it unchanged is not reported as a duplicate;
                // Remove drops only the first match.
                this.usedAccesscodeList.Remove(this.Accesscode);
            }
        }
        #endregion

        #region LogicalGroupProperty_Protected

        /// <summary>
        /// ダイアログを閉じる前の重複チェック
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            // The duplicate check runs only when DialogResult is OK, which the OK button sets;
            // Cancel closes with no check.
            base.OnFormClosing(e);

            //実行
            if(this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // 使用中の条件名や、アクセスコードと重複する場合はダイアログを閉じさせない
                if(this.usedNameValueList.Contains(this.NameValue))
                {
                    // The name is tested first, so when both name and code clash only the name
                    // error is shown.
                    ValleLia.Application.MessageBox.ShowError("名前が重複しています。",
                                                            "S+BIMから色塗り情報の参照");
                    // Setting Cancel keeps the dialog open with the values entered, so the user
                    // can correct them and press OK again.
                    e.Cancel = true;
                }
                else if(this.usedAccesscodeList.Contains(this.Accesscode))
                {
                    ValleLia.Application.MessageBox.ShowError("アクセスコードが重複しています。",
                                                      "S+BIMから色塗り情報の参照");
                    // Reached only when the name is unique; the access code clash also keeps the
                    // dialog open.
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 名前
        /// </summary>
        public string NameValue
        {
            get
            {
                // Returns the box text as typed; no trimming happens before the duplicate check
                // compares it.
                return this.nameValueBox.Text;
            }
            set
            {
                this.nameValueBox.Text = value;
            }
        }

        /// <summary>
        /// アクセスコード
        /// </summary>
        public string Accesscode
        {
            get
            {
                // The code is compared as an exact string, so differing case or spaces count as
                // different codes.
                return this.accesscodeValueBox.Text;
            }
            set
            {
                this.accesscodeValueBox.Text = value;
            }
        }
        #endregion

        /// <summary>
        /// Supplied by the constructor and used by OnShown and OnFormClosing; both must be non-null
        /// before the dialog is shown.
        /// </summary>
        private System.Collections.Generic.List<string> usedNameValueList;
        private System.Collections.Generic.List<string> usedAccesscodeList;
    }
}
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// (スクリプト用)陰影表示画面の表示
    /// </summary>
    public class ScriptShowShadingForm : Command
    {
        private SelectEntity selectEntity;

        /// <summary>
        /// 初期化
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection passed in is kept on this command; the rest of the command does not
            // read it again.
            this.selectEntity = selectEntity;

            // 選択集合は無処理で終了すると再選択する.
            this.ReSelectOnEnd = true;

            // Returning true lets the command go on to OnStart.
            return true;
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        public override void OnStart()
        {
            // パーツ一括検索パネル
            this.PartsSearchPanel.SetCheckedAll(true);

            // The shading form is opened through the main form's menu command path, the same route
            // a menu item would take.
            string menuCommand = "Main.ShadingForm";
            ValleLia.Application.MainForm.OnCommand(menuCommand);

            // The command ends as soon as the form has been requested, so it has no interactive
            // phase and OnEnd has nothing to clean up.
            this.CommandEnd();
        }

        /// <summary>
        /// 終了処理時に呼び出される
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// パラメータ設定時に呼び出される
        /// </summary>
        public override void OnSetParameter(string paramID, string value)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ScriptShowShadingForm()
        {
            // Set at construction so external entities are selectable while this command is
            // active.
            this.EnabledSelectExternal = true;
        }
    }
}
