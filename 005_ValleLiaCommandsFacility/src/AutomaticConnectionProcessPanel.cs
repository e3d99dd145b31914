/*
 * A WinForms user control that lists automatic connection settings in a combo box, filtered by the
 * enabled types, and hosts an options panel for the selected setting. The combo items, their image
 * keys and buttonSettingList are filled together, so a combo index is also an index into
 * buttonSettingList. On a selection change the options panel is reused or replaced by one created
 * by reflection from the setting's class type name, and SettingSelectChanged is raised.
 * AcquireParameters and UpdateParameters read and write the selected index in the document
 * settings. The edit button opens a dialog that can replace and save the settings, then rebuilds
 * the list.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    public class AutomaticConnectionProcessPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        public AutomaticConnectionProcessPanel(SettingsProvider documentParameters, AutomaticConnectionSettings settings, HashSet<AutomaticConnectionSettingType> filterTypes, bool isBetaCmd)
        {
            // If any step fails, the partly built control is disposed before the exception is
            // rethrown.
            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                Text = "設定";

                this.documentParameters = documentParameters;
                automaticConnectionSettings = settings;
                enabledTypes = filterTypes;
                buttonSettingList = new List<AutomaticConnectionSetting>();
                this.isBetaCmd = isBetaCmd;

                // The list is filled before any outside handler can be attached to
                // SettingSelectChanged.
                UpdateSettingsToButton();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        #region UI Member

        /// <summary>
        /// Raised with null event arguments after the options panel has been updated for the new
        /// selection.
        /// </summary>
        public event EventHandler SettingSelectChanged;


        private ValleLia.Forms.Controls.FlatButton editButton;
        private ValleLia.Forms.Controls.FlatComboBox settingsButton;
        private System.Windows.Forms.Panel extensionPanel;
        #endregion

        /// <summary>
        /// Builds the options panel by name: a setting whose SettingClassTypeName is X maps to
        /// ValleLia.Commands.Facility.AutomaticConnectionXProcessPanel in the
        /// ValleLia.Commands.Facility assembly, constructed with this panel as its only argument.
        /// Any failure to load or construct it gives null, so the setting then shows no options
        /// panel.
        /// </summary>
        private System.Windows.Forms.UserControl CreateExtensionPanel(AutomaticConnectionSetting setting)
        {
            // コントロールを作成する
            string className = "AutomaticConnection" + setting.SettingClassTypeName + "ProcessPanel";
            string classFullName = "ValleLia.Commands.Facility." + className;

            System.Windows.Forms.UserControl result = null;

            try
            {
                // The named type is constructed with this panel as its constructor argument. The
                // "as" cast gives null when the created object is not a UserControl.
                result =
                    AppDomain.CurrentDomain.CreateInstanceAndUnwrap(
                            "ValleLia.Commands.Facility",
                            classFullName,
                            false,
                            System.Reflection.BindingFlags.Default,
                            null,
                            new object[] { this },
                            null,
                            null)
                        as System.Windows.Forms.UserControl;
                if (result != null)
                {
                    // The Tag records the class type name, so SetExtensionPanel can tell later
                    // whether the hosted panel fits the next setting.
                    result.Tag = setting.SettingClassTypeName;
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        private void SetExtensionPanel(AutomaticConnectionSetting setting)
        {
            // 入っているのを取得
            System.Windows.Forms.Control currentPanel = null;
            // Only the first hosted control that implements IAutomaticConnectionProcessPanel
            // counts as the current panel.
            foreach (System.Windows.Forms.Control control in this.extensionPanel.Controls)
            {
                if (control is IAutomaticConnectionProcessPanel)
                {
                    currentPanel = control;
                    break;
                }
            }

            // 消す
            bool remove = true;

            // 設定がない場合は削除して終了
            if (setting != null)
            {
                IAutomaticConnectionProcessPanel panelInterface = null;

                // 必要なパネルの種類
                if (currentPanel != null && ((string) currentPanel.Tag) == setting.SettingClassTypeName)
                {
                    // 必要なのが入っている
                    panelInterface = (IAutomaticConnectionProcessPanel)currentPanel;
                    // When the type names match, the existing panel is kept and only receives the
                    // new setting.
                    remove = false;
                }
                else
                {
                    // 入っていなかった場合は、コントロールを作成
                    System.Windows.Forms.Control newPanel = CreateExtensionPanel(setting);
                    // When creation fails, no panel is added, and remove stays true, so the old
                    // panel still goes and the area is left empty.
                    if (newPanel != null)
                    {
                        panelInterface = (IAutomaticConnectionProcessPanel)newPanel;

                        newPanel.Dock = System.Windows.Forms.DockStyle.Fill;
                        extensionPanel.Controls.Add(newPanel);
                    }
                }

                // パネルに設定を与える
                if (panelInterface != null)
                {
                    // Both a reused panel and a newly created one receive the setting through
                    // SetSetting.
                    panelInterface.SetSetting(setting);
                }
            }

            // Removal happens when the setting is null, or when the current panel was missing or
            // of another type.
            if (remove)
            {
                // 消さなければいけないパネル
                extensionPanel.Controls.Remove(currentPanel);
                if (currentPanel != null)
                {
                    // The replaced panel is disposed after it is taken out of the container.
                    currentPanel.Dispose();
                    currentPanel = null;
                }
            }
        }

        #region ボタンの設定

        /// <summary>
        /// 現在選択されている配管クラスタの設定
        /// </summary>
        public AutomaticConnectionSetting SelectedSetting
        {
            get
            {
                AutomaticConnectionSetting result = null;

                // The index is checked against the combo item count. This also bounds
                // buttonSettingList, because both are filled in the same loop.
                if (settingsButton.Selected >= 0 && settingsButton.Selected < settingsButton.Items.Count)
                {
                    result = this.buttonSettingList[settingsButton.Selected];
                }

                return result;
            }
        }

        /// <summary>
        /// ボタンの設定をアイテムから持ってくる
        /// </summary>
        private void UpdateSettingsToButton()
        {
            // All three lists are cleared together so that their indexes stay aligned.
            settingsButton.Items.Clear();
            settingsButton.ItemImageKeys.Clear();
            this.buttonSettingList.Clear();

            foreach (AutomaticConnectionSetting setting in automaticConnectionSettings)
            {
                // A null filter shows every setting. Otherwise settings whose type is not in the
                // set are skipped.
                if (enabledTypes != null && enabledTypes.Contains(setting.SettingType) == false)
                {
                    // 表示しない種類
                    continue;
                }

                // The item text shows the setting name and its comment on two lines.
                settingsButton.Items.Add(setting.SettingName + "\r\n" + setting.Comment);

                // ボタン用の名称は "Cmd.Facility.AutomaticConnection + *** + Create" とする
                string imageKey = "Cmd.Facility.AutomaticConnection" + setting.SettingType.ToString() + "Create";

                // The image key is built from SettingType, while the command ID in
                // AutomaticConnectionCreate uses SettingClassTypeName.
                settingsButton.ItemImageKeys.Add(imageKey);
                this.buttonSettingList.Add(setting);
            }

            // With no settings to show, the combo is disabled.
            settingsButton.Enabled = settingsButton.Items.Count > 0;
        }

        #endregion

        #region IParameterPanel メンバ

        /// <summary>
        /// パラメータを DrawingProperties から取得する
        /// </summary>
        public virtual void AcquireParameters()
        {
            // -1 is returned when no index has been stored yet.
            int selectedIndex = documentParameters.GetInt32("CmdPanel.Facility.AutomaticConnectionProcessPanel.SelectedIndex", -1);

            if (settingsButton.Items.Count > 0)
            {
                // The index is clamped only when there are items. For example, a stored 5 with 3
                // items becomes 0. With no items the value is used as read, for example -1.
                if (selectedIndex < 0 || selectedIndex >= settingsButton.Items.Count)
                {
                    selectedIndex = 0;
                }
            }

            // 選択(設定の置き換わりも)
            settingsButton.Selected = selectedIndex;

            // The options panel is refreshed directly here. This method does not raise
            // SettingSelectChanged itself.
            SetExtensionPanel(this.SelectedSetting);
        }

        /// <summary>
        /// パラメータを DrawingProperties へ格納する
        /// </summary>
        public virtual void UpdateParameters()
        {
            // The current index is stored as it is, including -1 when nothing is selected.
            documentParameters.set_Int32("CmdPanel.Facility.AutomaticConnectionProcessPanel.SelectedIndex", settingsButton.Selected);
        }

        #endregion

        /// <summary>
        /// 選択が変更された
        /// </summary>
        private void SettingsButton_SelectedChanged(object sender, EventArgs e)
        {
            SetExtensionPanel(this.SelectedSetting);

            // 外部に通知
            SettingSelectChanged?.Invoke(this, null);
        }

        /// <summary>
        /// 編集
        /// </summary>
        private void EditButton_ButtonClick(object sender, EventArgs e)
        {
            // The dialog edits the current settings under the same type filter and beta flag,
            // starting from the current selection.
            AutomaticConnectionSettingsDialog dialog = new AutomaticConnectionSettingsDialog(automaticConnectionSettings, enabledTypes, isBetaCmd);
            dialog.SelectedIndex = settingsButton.Selected;

            // The stored window size is applied before the dialog is shown.
            ValleLia.Application.Parameters.GetWindowSize("Cmd.Facility.AutomaticConnectionSettingsDialog.Size", dialog);
            // Only OK replaces the settings. Any other result leaves the list and the selection as
            // they were.
            if (ValleLia.Application.ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                // A fresh collection is filled from the dialog's result and saved to the same file
                // path that AutomaticConnectionCreate loads.
                this.automaticConnectionSettings = new AutomaticConnectionSettings();
                this.automaticConnectionSettings.AddRange(dialog.GetAutomaticConnectionSettings());

                this.automaticConnectionSettings.Save(ValleLia.Application.Directories.LocalDataFiles + "AutomaticConnectionSettings.xml");

                // ボタンに設定を反映
                UpdateSettingsToButton();

                // 必要なら修正する
                if (buttonSettingList.Count <= dialog.SelectedIndex)
                {
                    // Clamps to the last item. For example, index 4 with 3 items becomes 2. If the
                    // list is now empty, the index becomes -1.
                    dialog.SelectedIndex = buttonSettingList.Count - 1;
                }

                // The handler below is called directly, so the options panel and the listening
                // command update even when the index did not change.
                settingsButton.Selected = dialog.SelectedIndex;

                // 選択を更新
                SettingsButton_SelectedChanged(null, null);
            }

            // The window size is saved whether or not the dialog was accepted.
            ValleLia.Application.Parameters.SetWindowSize("Cmd.Facility.AutomaticConnectionSettingsDialog.Size", dialog);
        }


        #region Component Designer generated code
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// 設定項目
        /// </summary>
        private SettingsProvider documentParameters;
        /// <summary>
        /// This collection is replaced with a new one when the edit dialog is accepted.
        /// </summary>
        private AutomaticConnectionSettings automaticConnectionSettings;

        /// <summary>
        /// 表示する種類
        /// </summary>
        private HashSet<AutomaticConnectionSettingType> enabledTypes;

        /// <summary>
        /// ボタンそれぞれに対応するアイコンの名称
        /// </summary>
        private List<AutomaticConnectionSetting> buttonSettingList;

        /// <summary>
        /// Passed on to the settings dialog when it is opened.
        /// </summary>
        private bool isBetaCmd;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                GC.KeepAlive(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// コンポーネント指定箇所に初期値を入れる。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionProcessPanel));
            this.editButton = new ValleLia.Forms.Controls.FlatButton();
            this.settingsButton = new ValleLia.Forms.Controls.FlatComboBox();
            this.extensionPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.FlatStyle = false;
            this.editButton.Name = "editButton";
            this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.editButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
            // 
            // settingsButton
            // 
            resources.ApplyResources(this.settingsButton, "settingsButton");
            this.settingsButton.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.settingsButton.FlatStyle = false;
            this.settingsButton.ItemImageKeyArray = new string[0];
            this.settingsButton.ItemWidth = 320;
            this.settingsButton.LargeImage = true;
            this.settingsButton.Name = "settingsButton";
            this.settingsButton.ShowImage = true;
            this.settingsButton.SelectedChanged += new System.EventHandler(this.SettingsButton_SelectedChanged);
            // 
            // extensionPanel
            // 
            resources.ApplyResources(this.extensionPanel, "extensionPanel");
            this.extensionPanel.Name = "extensionPanel";
            // 
            // AutomaticConnectionProcessPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.extensionPanel);
            this.Controls.Add(this.settingsButton);
            this.Controls.Add(this.editButton);
            this.Name = "AutomaticConnectionProcessPanel";
            this.ResumeLayout(false);

        }

		#endregion
	}
}
