/*
 * Lets the user build a text format out of property link tokens in a TextLinkBox and then either
 * return it or store it in Application.RouteInformationSettings under the format type. The
 * constructor fills the property drop-down by format type, shows the two setting buttons only when
 * the mode is None, and loads the starting format into the text box through StringFormat. The Add
 * button inserts new tokens, and clicking an existing link retargets it, with the drop-down's
 * property IDs as the choices. Every close with an OK result passes through OnFormClosing. There
 * the text is checked and, according to modeType, the entry is added, replaced or copied; on any
 * error or declined prompt the close is cancelled and modeType is reset to None.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = ValleLia.Forms.Controls.Label;

namespace ValleLia.Commands
{
    public class RouteInformationFabricateTextDialog : Form
    {
        private TextLinkBox richTextBoxString;
        private FlatButton buttonAdd;
        private Button buttonCancel;
        private Button buttonOK;
        private Button buttonSaveOverlapSetting;
        private Button buttonRegisterSetting;
        private Label label2;
        private ValueBox propertyValueBox;
        private IContainer components;
        /// <summary>
        /// Key that selects the drop-down entries and the settings group where entries are added or
        /// replaced.
        /// </summary>
        private string formatType;
        /// <summary>
        /// The format passed in; OverwriteSetting replaces this exact entry, and it is also the one
        /// duplicate that overwriting allows.
        /// </summary>
        private string originalFormat;
        /// <summary>
        /// Set at construction and changed by the setting buttons; OnFormClosing branches on it and
        /// sets it back to None whenever the close is cancelled.
        /// </summary>
        private ModeType modeType;
        public RouteInformationFabricateTextDialog(string formatType, ModeType modeType, string originalFormat)
        {
            // If any setup step throws, the finally block disposes the half-built form before the
            // exception leaves the constructor; the flag is set only after the last step succeeds.
            bool initialized = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                this.formatType = formatType;
                this.modeType = modeType;
                // The setting buttons are shown only for None (and SettingPattern, which shares
                // its value), so a dialog opened in a saving mode shows just OK and Cancel.
                bool fromCommand = modeType == ModeType.None;
                SetEnabledControl(fromCommand);
                SetComboBox();
                this.originalFormat = originalFormat;
                StringFormat = originalFormat;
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RouteInformationFabricateTextDialog));
            this.richTextBoxString = new TextLinkBox();
            this.buttonAdd = new FlatButton();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.buttonSaveOverlapSetting = new Button();
            this.buttonRegisterSetting = new Button();
            this.label2 = new Label();
            this.propertyValueBox = new ValueBox();
            base.SuspendLayout();
            resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
            this.richTextBoxString.AddBrace = false;
            this.richTextBoxString.DetectUrls = false;
            this.richTextBoxString.Name = "richTextBoxString";
            this.richTextBoxString.NonAltEnter = false;
            this.richTextBoxString.NotLink = false;
            this.richTextBoxString.StringFormat = "";
            this.richTextBoxString.LinkParameterClicked += new EventHandler(this.RichTextBoxString_LinkParameterClicked);
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new EventHandler(this.ButtonAdd_Click);
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.ButtonOK_Click);
            resources.ApplyResources(this.buttonSaveOverlapSetting, "buttonSaveOverlapSetting");
            this.buttonSaveOverlapSetting.Name = "buttonSaveOverlapSetting";
            this.buttonSaveOverlapSetting.UseVisualStyleBackColor = true;
            this.buttonSaveOverlapSetting.Click += new EventHandler(this.ButtonOverlapSetting_Click);
            resources.ApplyResources(this.buttonRegisterSetting, "buttonRegisterSetting");
            this.buttonRegisterSetting.Name = "buttonRegisterSetting";
            this.buttonRegisterSetting.UseVisualStyleBackColor = true;
            this.buttonRegisterSetting.Click += new EventHandler(this.ButtonAddSetting_Click);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.propertyValueBox, "propertyValueBox");
            this.propertyValueBox.Name = "propertyValueBox";
            this.propertyValueBox.Style = ValueBoxStyle.DropDownList;
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            base.Controls.Add(this.propertyValueBox);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.buttonSaveOverlapSetting);
            base.Controls.Add(this.buttonRegisterSetting);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonAdd);
            base.Controls.Add(this.richTextBoxString);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "RouteInformationFabricateTextDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Reads and writes the text box's format directly, so the value checked and saved on close
        /// is whatever the box holds at that moment, tokens included.
        /// </summary>
        public string StringFormat
        {
            get
            {
                return this.richTextBoxString.StringFormat;
            }
            set
            {
                this.richTextBoxString.StringFormat = value;
            }
        }

        private void SetEnabledControl([MarshalAs(UnmanagedType.U1)] bool fromCommand)
        {
            this.buttonRegisterSetting.Visible = fromCommand;
            this.buttonSaveOverlapSetting.Visible = fromCommand;
        }

        private void SetComboBox()
        {
            // Each known format type lists its own property IDs in display order; any other type
            // adds nothing.
            if (this.formatType == "FabricateNumber")
            {
                this.AddComboBox("Fabricate.NumberingIndividualName");
                this.AddComboBox("Fabricate.NumberingIndividualNumber");
                this.AddComboBox("Fabricate.NumberingFabricateName");
                this.AddComboBox("Fabricate.NumberingFabricateNumber");
                this.AddComboBox("Fabricate.NumberingUnitName");
                this.AddComboBox("Fabricate.NumberingUnitNumber");
            }
            else if (this.formatType == "FabricateNumberDuct")
            {
                this.AddComboBox("Fabricate.NumberingFabricateName");
                this.AddComboBox("Fabricate.NumberingFabricateNumber");
            }
            else if (this.formatType == "FabricateNumberSpiralDuct")
            {
                this.AddComboBox("Fabricate.NumberingIndividualName");
                this.AddComboBox("Fabricate.NumberingIndividualNumber");
                this.AddComboBox("Fabricate.NumberingFabricateName");
                this.AddComboBox("Fabricate.NumberingFabricateNumber");
                this.AddComboBox("Fabricate.NumberingPrefabName");
                this.AddComboBox("Fabricate.NumberingPrefabNumber");
            }
            // Starts the drop-down on its first entry so the Add button has a property to read.
            this.propertyValueBox.SelectedIndex = 0;
        }

        private void AddComboBox(string propertyID)
        {
            // The drop-down item keeps both values: its name is the visible text, and its ID is
            // what the Add button and the link dialog later use.
            string name = Application.PropertyInfos[propertyID].Name;
            this.propertyValueBox.Items.Add(new ComboMember(name, propertyID));
        }

        private string GetLinkText(string propertyID, string formatCode)
        {
            PropertyInfo info = Application.PropertyInfos[propertyID];
            return "{#Link#}:{#EntityID/#}:" + propertyID + ":" + formatCode + ":" + info.Name + "{#/Link#}";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsExistFormatInLocalSettings(string formatType, string format)
        {
            // An unregistered format type has no items and so cannot hold a duplicate; checking
            // first also avoids indexing a missing type.
            if (!Application.RouteInformationSettings.Contains(formatType))
            {
                return false;
            }
            return Application.RouteInformationSettings[formatType].Items.Contains(format);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Repaints the text box once the form is on screen, after the format loaded in the
            // constructor.
            this.richTextBoxString.Invalidate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call comes first, so FormClosing handlers run before the checks below and
            // can see an OK close that is cancelled later.
            base.OnFormClosing(e);
            // Cancel and other results skip every check and leave the settings untouched.
            if (base.DialogResult == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(this.StringFormat))
                {
                    Application.MessageBox.ShowError("内容が入力されていません。", base.Text);
                    e.Cancel = true;
                    // With the mode reset to None, a later plain OK closes without saving unless a
                    // setting button is pressed again.
                    this.modeType = ModeType.None;
                }
                else
                {
                    string str;
                    switch (this.modeType)
                    {
                        // None saves nothing; the text is then available only through
                        // StringFormat.
                        case ModeType.None:
                            base.DialogResult = DialogResult.OK;
                            break;

                        case ModeType.AddSetting:
                            if (this.IsExistFormatInLocalSettings(this.formatType, this.StringFormat))
                            {
                                Application.MessageBox.ShowError("既に同じ内容が登録されています。", "設定を追加");
                                e.Cancel = true;
                                this.modeType = ModeType.None;
                            }
                            else
                            {
                                string str2;
                                // The confirmation prompt names the settings group by format type;
                                // any type other than the first two gets the last label.
                                if (this.formatType == "FabricateNumber")
                                {
                                    str = "配管加工";
                                }
                                else if (this.formatType == "FabricateNumberDuct")
                                {
                                    str = "角ダクト加工";
                                }
                                else
                                {
                                    str = "丸ダクト加工";
                                }
                                if (Application.MessageBox.ShowInformationYesNo(string.Format("現在の内容を設定の[サイズ・名称記入]-[記入内容]-[{0}]に追加しますがよろしいですか？", str), "設定を追加") != DialogResult.Yes)
                                {
                                    e.Cancel = true;
                                    this.modeType = ModeType.None;
                                }
                                else
                                {
                                    // The group is created on first use so the indexer below finds
                                    // it.
                                    if (!Application.RouteInformationSettings.Contains(this.formatType))
                                    {
                                        str2 = this.formatType;
                                        Application.RouteInformationSettings.AddType(str2);
                                    }
                                    str2 = this.formatType;
                                    Application.RouteInformationSettings[str2].Items.Add(this.StringFormat);
                                    base.DialogResult = DialogResult.OK;
                                }
                            }
                            break;

                        case ModeType.OverwriteSetting:
                            // A match is an error only when the text was changed. With original
                            // "A" and text "A", the entry exists but equals the original, so the
                            // user reaches the confirm prompt and "A" is replaced by itself.
                            if (this.IsExistFormatInLocalSettings(this.formatType, this.StringFormat) && (this.originalFormat != this.StringFormat))
                            {
                                Application.MessageBox.ShowError("既に同じ内容が登録されています。", "設定を上書き");
                                e.Cancel = true;
                                this.modeType = ModeType.None;
                            }
                            else if (Application.MessageBox.ShowInformationYesNo("現在の内容で設定を上書きしますがよろしいですか？", "設定を上書き") != DialogResult.Yes)
                            {
                                e.Cancel = true;
                                this.modeType = ModeType.None;
                            }
                            else
                            {
                                string str3 = this.originalFormat;
                                string str4 = this.formatType;
                                // Replaces the entry that matches the original format with the
                                // current text.
                                Application.RouteInformationSettings[str4].Items.Replace(str3, this.StringFormat);
                                base.DialogResult = DialogResult.OK;
                            }
                            break;

                        case ModeType.CopySetting:
                            // Unlike overwrite, copying rejects any existing match, including an
                            // unchanged original, so the copy must differ from every stored entry.
                            if (this.IsExistFormatInLocalSettings(this.formatType, this.StringFormat))
                            {
                                Application.MessageBox.ShowError("既に同じ内容が登録されています。", "設定を上書き");
                                e.Cancel = true;
                                this.modeType = ModeType.None;
                            }
                            else
                            {
                                string str5;
                                if (!Application.RouteInformationSettings.Contains(this.formatType))
                                {
                                    str5 = this.formatType;
                                    Application.RouteInformationSettings.AddType(str5);
                                }
                                str5 = this.formatType;
                                Application.RouteInformationSettings[str5].Items.Add(this.StringFormat);
                                base.DialogResult = DialogResult.OK;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Retargets a clicked link: the selection dialog offers only the property IDs already in
        /// the drop-down and starts on the clicked link's property.
        /// </summary>
        private void RichTextBoxString_LinkParameterClicked(object sender, EventArgs e)
        {
            List<string> list = new List<string>();
            foreach (ComboMember member in this.propertyValueBox.Items)
            {
                list.Add(member.PropertyID);
            }
            RouteInformationFabricateSelectLinkDialog dialog = new RouteInformationFabricateSelectLinkDialog(list);
            TextLinkBox box = (TextLinkBox) sender;
            dialog.PropertyID = box.onLinkPropertyID;
            // On OK, the link at the clicked position is rewritten to the chosen property with an
            // empty format and that property's display name; on cancel the text is unchanged.
            if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
            {
                string propertyName = Application.PropertyInfos[dialog.PropertyID].Name;
                char c = 'a';
                string id = "{#EntityID/#}";
                string formatString = "";
                int onLinkIndex = box.onLinkIndex;
                box.SetAtValue(onLinkIndex, formatString, id, dialog.PropertyID, c.ToString(), propertyName);
            }
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // Looks up the property of the selected drop-down entry; the null check skips
            // insertion when no info comes back.
            PropertyInfo info = Application.PropertyInfos[((ComboMember) this.propertyValueBox.Items[this.propertyValueBox.SelectedIndex]).PropertyID];
            if (info != null)
            {
                string name = info.Name;
                string propertyID = info.ID;
                string id = "{#EntityID/#}";
                string formatString = "";
                // Inserts a link token with an empty format and an empty fourth argument, whereas
                // the link-click path passes "a" there.
                this.richTextBoxString.InsertValue(formatString, id, propertyID, string.Empty, name);
            }
        }

        private void ButtonAddSetting_Click(object sender, EventArgs e)
        {
            // The mode is set before closing so OnFormClosing adds the text as a new setting
            // entry.
            this.modeType = ModeType.AddSetting;
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void ButtonOverlapSetting_Click(object sender, EventArgs e)
        {
            // The mode is set before closing so OnFormClosing replaces the original entry with the
            // current text.
            this.modeType = ModeType.OverwriteSetting;
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // buttonOK already carries DialogResult.OK, so closing here routes through
            // OnFormClosing with that result.
            base.Close();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Managed components are released only on explicit disposal; the finally block
            // disposes the base form even if releasing them throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// Selects what OnFormClosing does with the text when the form closes with OK.
        /// </summary>
        public enum ModeType
        {
            None = 0,
            AddSetting = 1,
            OverwriteSetting = 2,
            CopySetting = 3,
            // Opened from a panel's edit-pattern button: the register and overwrite buttons choose.
            SettingPattern = None
        }

        /// <summary>
        /// Drop-down item pairing a display name with a property ID; ToString returns only the
        /// name.
        /// </summary>
        public class ComboMember
        {
            public string PropertyName;
            public string PropertyID;

            public ComboMember(string propertyName, string propertyID)
            {
                this.PropertyName = propertyName;
                this.PropertyID = propertyID;
            }

            public override string ToString()
            {
                return this.PropertyName;
            }
        }
    }
}
