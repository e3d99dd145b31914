/*
 * A WinForms panel where a command picks whether space-attribute text is created, which format
 * string it uses, and how that text is formatted and decorated. The combo box shows display names,
 * while dataList holds the raw format strings at the same indexes. A format that matches no list
 * entry is kept as customStringFormat and shown as the combo's no-selection text.
 * AcquireParameters loads the state from Application.Parameters and the command's settings, and
 * UpdateParameters writes it back under the same keys. After InitContextPanel links this panel to
 * another, user changes are pushed into that panel instead of raising this panel's PanelChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Math;
using CheckBox = System.Windows.Forms.CheckBox;
using Container = System.ComponentModel.Container;

namespace ValleLia.Commands.General
{
    public partial class SpaceAttributeCreatePanel : UserControl, ICommandChildPanel
    {
        FlatButton buttonEditPattern;
        FlatComboBox flatComboBoxPattern;
        FlatButton buttonTextFormat;
        CheckBox checkBoxSpaceAttribute;
        FlatButton buttonOptionSetting;

        Container components;
        /// <summary>
        /// Linked panel set by InitContextPanel. While it is null, changes raise this panel's
        /// PanelChanged; otherwise they are written into this panel instead.
        /// </summary>
        SpaceAttributeCreatePanel ribbonControl;
        TextFormatSettingDetailDialog detailDialog;
        SettingsProvider databaseSettings;
        string stringFormat;
        /// <summary>
        /// Raw format strings in the same order as the combo items, so a combo index maps straight
        /// to its format. It is rebuilt by SetflatComboBoxPattern.
        /// </summary>
        List<string> dataList;
        /// <summary>
        /// Last format passed to StringFormat that matched no dataList entry.
        /// FlatComboBoxPattern_SelectedChanged uses it whenever the selection is outside the list,
        /// such as -1.
        /// </summary>
        string customStringFormat;
        TextFormatSettings textFormatSettings;
        TextFormatSetting textFormatSetting;
        TextDecorationSetting textDecorationSetting;
        double standardScale;
        bool isClearBackGround;
        /// <summary>
        /// While true, UpdateParameters writes nothing.
        /// </summary>
        bool NoUpdateParameters;
        ValleLia.Tools.Colors colors;
        short layerColor;
        Widths widths;
        short layerWidth;
        PatternsEx patterns;
        short layerPattern;
        Dictionary<string, List<string>> customPropertyNames;

        public event EventHandler PanelChanged;
        public event EventHandler ButtonTextFormat_Clicked;

        public SpaceAttributeCreatePanel(Command command, Dictionary<string, List<string>> customPropertyNames)
        {
            bool initialized = false;
            try
            {
                // The combo must exist before SetflatComboBoxPattern fills it. At that point
                // stringFormat is still null, so reassigning it there matches nothing and raises
                // no event.
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "属性記入";
                this.NoUpdateParameters = false;
                this.SetflatComboBoxPattern();
                this.textFormatSetting = new TextFormatSetting();
                this.textFormatSettings = new TextFormatSettings();
                this.textDecorationSetting = new TextDecorationSetting();
                this.customPropertyNames = new Dictionary<string, List<string>>();
                // Each key gets its own new list, so later edits to the caller's lists don't reach
                // this panel. A null dictionary throws here, and the finally block then disposes
                // the control.
                foreach (var key in customPropertyNames.Keys)
                {
                    this.customPropertyNames[key] = new List<string>();
                    this.customPropertyNames[key].AddRange(customPropertyNames[key]);
                }
                if (Application.TextFormatSettings != null)
                {
                    this.textFormatSettings.Copy(Application.TextFormatSettings);
                }
                if (command != null)
                {
                    this.databaseSettings = command.Settings;
                }
                initialized = true;
            }
            finally
            {
                // Reached with initialized still false only when a step above threw: the control
                // is released before the exception propagates.
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is disposed inside try so base.Dispose still runs if that throws.
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #region コンポーネント デザイナで生成されたコード
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpaceAttributeCreatePanel));
            this.buttonEditPattern = new ValleLia.Forms.Controls.FlatButton();
            this.flatComboBoxPattern = new ValleLia.Forms.Controls.FlatComboBox();
            this.buttonTextFormat = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxSpaceAttribute = new System.Windows.Forms.CheckBox();
            this.buttonOptionSetting = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // buttonEditPattern
            // 
            resources.ApplyResources(this.buttonEditPattern, "buttonEditPattern");
            this.buttonEditPattern.FlatStyle = false;
            this.buttonEditPattern.Name = "buttonEditPattern";
            this.buttonEditPattern.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEditPattern.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEditPattern.ButtonClick += new System.EventHandler(this.ButtonEditPattern_Click);
            // 
            // flatComboBoxPattern
            // 
            resources.ApplyResources(this.flatComboBoxPattern, "flatComboBoxPattern");
            this.flatComboBoxPattern.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBoxPattern.FlatStyle = false;
            this.flatComboBoxPattern.ItemImageKeyArray = new string[0];
            this.flatComboBoxPattern.ItemWidth = 60;
            this.flatComboBoxPattern.Name = "flatComboBoxPattern";
            this.flatComboBoxPattern.NoSelectedImageKey = null;
            this.flatComboBoxPattern.SelectedChanged += new System.EventHandler(this.FlatComboBoxPattern_SelectedChanged);
            // 
            // buttonTextFormat
            // 
            resources.ApplyResources(this.buttonTextFormat, "buttonTextFormat");
            this.buttonTextFormat.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonTextFormat.ButtonImageKey = "TextFormatDetail";
            this.buttonTextFormat.FlatStyle = false;
            this.buttonTextFormat.Name = "buttonTextFormat";
            this.buttonTextFormat.ShowImage = true;
            this.buttonTextFormat.ShowText = false;
            this.buttonTextFormat.ButtonClick += new System.EventHandler(this.ButtonTextFormat_ButtonClick);
            // 
            // checkBoxSpaceAttribute
            // 
            resources.ApplyResources(this.checkBoxSpaceAttribute, "checkBoxSpaceAttribute");
            this.checkBoxSpaceAttribute.Name = "checkBoxSpaceAttribute";
            this.checkBoxSpaceAttribute.UseVisualStyleBackColor = true;
            this.checkBoxSpaceAttribute.CheckedChanged += new System.EventHandler(this.CheckBoxSpaceAttribute_CheckedChanged);
            // 
            // buttonOptionSetting
            // 
            resources.ApplyResources(this.buttonOptionSetting, "buttonOptionSetting");
            this.buttonOptionSetting.ButtonImageKey = "Main.LocalSettings";
            this.buttonOptionSetting.FlatStyle = false;
            this.buttonOptionSetting.Name = "buttonOptionSetting";
            this.buttonOptionSetting.ShowImage = true;
            this.buttonOptionSetting.ButtonClick += new System.EventHandler(this.ButtonOptionSetting_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonOptionSetting);
            this.Controls.Add(this.checkBoxSpaceAttribute);
            this.Controls.Add(this.buttonTextFormat);
            this.Controls.Add(this.buttonEditPattern);
            this.Controls.Add(this.flatComboBoxPattern);
            this.Name = "SpaceAttributeCreatePanel";
            this.ResumeLayout(false);
        }
        #endregion 

        /// <summary>
        /// 記入生成するかどうかを取得/設定します。
        /// </summary>
        public bool IsCreateSpaceAttribute
        {
            get
            {
                return this.checkBoxSpaceAttribute.Checked;
            }
            set
            {
                this.checkBoxSpaceAttribute.Checked = value;
            }
        }

        /// <summary>
        /// SpaceAttribute形式の属性記入形式文字列を設定取得します。
        /// </summary>
        public string StringFormat
        {
            get
            {
                return this.stringFormat;
            }
            set
            {
                // The index before any change is kept for the check at the bottom of the setter.
                int selected = this.flatComboBoxPattern.Selected;
                // A null or empty value skips the lookup and leaves the combo alone.
                if (this.dataList != null && !String.IsNullOrEmpty(value))
                {
                    bool found = false;
                    for (int i = 0; i < this.dataList.Count; i++)
                    {
                        if (this.dataList[i] == value)
                        {
                            this.flatComboBoxPattern.Selected = i;
                            found = true;
                            break;
                        }
                    }
                    // With no match, the value becomes the custom format, its display name becomes
                    // the combo's no-selection text, and the selection is cleared to -1.
                    if (!found)
                    {
                        this.customStringFormat = value;
                        this.flatComboBoxPattern.NoSelectedText = this.GetDisplayFormatString(value);
                        this.flatComboBoxPattern.Selected = -1;
                    }
                }
                // This runs only when the value differs and the selection index did not move. A
                // moved index is left to FlatComboBoxPattern_SelectedChanged, which maps it to
                // dataList or the custom format. Example: with dataList ["A","B"] and index 0,
                // setting "B" moves the index to 1, so this block is skipped. Setting an unlisted
                // "C" while already at -1 leaves the index alone, so "C" is stored and announced
                // here.
                if (this.StringFormat != value && selected == this.flatComboBoxPattern.Selected)
                {
                    this.stringFormat = value;
                    if (this.ribbonControl == null)
                    {
                        this.OnPanelChanged(EventArgs.Empty);
                    }
                    else
                    {
                        // Going through the linked panel's setter makes it update its own combo
                        // and then raise its own change.
                        this.ribbonControl.StringFormat = value;
                    }
                }
            }
        }

        /// <summary>
        /// 文字列の書式設定を取得します。
        /// プロパティの変更は行われません。必要に応じて、設定取得にて Copy メソッドをご利用ください。
        /// </summary>
        public TextFormatSetting TextFormatSetting
        {
            get
            {
                return this.textFormatSetting;
            }
        }

        /// <summary>
        /// 文字列の書式文字を取得します。
        /// プロパティの変更は行われません。必要に応じて、設定取得にて Copy メソッドをご利用ください。
        /// </summary>
        public TextDecorationSetting TextDecorationSetting
        {
            get
            {
                return this.textDecorationSetting;
            }
        }

        /// <summary>
        /// 標準スケールを取得します。
        /// </summary>
        public double StandardScale
        {
            get
            {
                return this.standardScale;
            }
        }

        /// <summary>
        /// 記入形式の背景をデフォルト文字列属性で設定されている背景色でクリアするかどうかを取得します。
        /// </summary>
        public bool IsClearBackGround
        {
            get
            {
                return this.isClearBackGround;
            }
        }

        /// <summary>
        /// 属性記入形式のインデックスを取得/設定します。
        /// 未設定の場合は -1 を返却します。
        /// </summary>
        public int FormatNo
        {
            get
            {
                // -1 means the current format is the custom one, or that none is set.
                return this.flatComboBoxPattern.Selected;
            }
            set
            {
                this.flatComboBoxPattern.Selected = value;
            }
        }

        /// <summary>
        /// 属性記入形式のFlatComboBoxが表示されているかどうかを判定します。
        /// </summary>
        public bool FlatComboBoxPatternVisible
        {
            get
            {
                return this.flatComboBoxPattern.Visible;
            }
        }

        /// <summary>
        /// コマンドのパネルが表示された場合に、パラメータをコマンドから受け取ります。
        /// </summary>
        public virtual void AcquireParameters()
        {
            // 記入書式
            string defaultFormat = this.dataList[ 0 ];
            // Key prefix shared with UpdateParameters; both must build identical keys for values
            // to round-trip.
            string format = "CmdPanel.Facility.RouteInfomationTextCreatePanel.SpaceAttribute.";
            string parametersCreateFormat = format + "IsCreate";
            this.checkBoxSpaceAttribute.Checked = Application.Parameters.GetBoolean(parametersCreateFormat, false);
            string parametersStringFormat = format + "StringFormat";
            // Falls back to the first listed format when nothing is saved. An empty format list
            // has already thrown on dataList[0] above.
            this.StringFormat = Application.Parameters.GetString( parametersStringFormat, defaultFormat );
            if (this.databaseSettings != null)
            {
                // 記入文字列
                string settingPanelFormat = "RouteInfomationSpaceAttribute";
                string databaseFormat = "Cmd.TextCreatePanelFormat." + settingPanelFormat + ".";
                // When nothing is stored under the command's key, the application default set is
                // used. Its number comes from a per-panel string key and defaults to "0".
                if (!this.textFormatSetting.Load(databaseFormat, this.databaseSettings))
                {
                    string settingStringKey = Application.Settings.GetString("Default.TextFormatSettings.StringKey." + settingPanelFormat, "0");
                    this.textFormatSetting.Load("Default.TextFormatSettings." + settingStringKey + ".", Application.Settings);
                }
                // Both values default to 0 and false when absent from the command's settings.
                this.standardScale = this.databaseSettings.GetDouble(databaseFormat + "StandardScale", 0d);
                this.isClearBackGround = this.databaseSettings.GetBoolean(databaseFormat + "Background", false);
            }
            // 修飾
            string parametersFormatWithoutDesign = format ;
            string parametersFormatDesign = "DesignPanel.RouteInfomationSpaceAttribute.";
            this.textDecorationSetting.LoadWithoutDesign(parametersFormatWithoutDesign, Application.Parameters);
            this.textDecorationSetting.LoadDesign(parametersFormatDesign, Application.Parameters);
            // 位置修飾の表示
            string parametersFixPos = format + "FixPos";
            // Checked after the decoration loads: with no saved FixPos key, position fixing is
            // turned on.
            if (!Application.Parameters.ContainsKey(parametersFixPos))
            {
                this.textDecorationSetting.IsFixPos = true;
            }
            // Setting Checked above raises CheckedChanged only when the value changes, so the
            // enabled state is refreshed here explicitly.
            this.SetEnabledIsCreateSpaceAttribute();
        }

        /// <summary>
        /// コマンドのパネルが表示された場合に、パネルが保管するパラメータをコマンドへ供給します。
        /// </summary>
        public virtual void UpdateParameters()
        {
            if (!this.NoUpdateParameters)
            {
                // 記入書式
                string format = "CmdPanel.Facility.RouteInfomationTextCreatePanel.SpaceAttribute.";
                string parametersCreateFormat = format + "IsCreate";
                // Same keys as AcquireParameters, so a later AcquireParameters reads these values
                // back.
                Application.Parameters.set_Boolean(parametersCreateFormat, this.checkBoxSpaceAttribute.Checked);
                string parametersStringFormat = format + "StringFormat";
                Application.Parameters.set_String( parametersStringFormat, this.StringFormat );
                // 記入文字列
                SettingsProvider settings = this.databaseSettings;
                if (settings != null)
                {
                    string settingPanelFormat = "RouteInfomationSpaceAttribute";
                    string databaseFormat = "Cmd.TextCreatePanelFormat." + settingPanelFormat + ".";
                    // Saved to the command's settings only, never to the application defaults that
                    // AcquireParameters may fall back to.
                    this.textFormatSetting.Save(databaseFormat, settings);
                    double standardScale = this.standardScale;
                    this.databaseSettings.set_Double(databaseFormat + "StandardScale", standardScale);
                    bool isClearBackGround = this.isClearBackGround;
                    this.databaseSettings.set_Boolean(databaseFormat + "Background", isClearBackGround);
                }
                // 修飾
                string parametersFormatWithoutDesign = format ;
                string parametersFormatDesign = "DesignPanel.RouteInfomationSpaceAttribute.";
                this.textDecorationSetting.SaveWithoutDesign(parametersFormatWithoutDesign, Application.Parameters);
                this.textDecorationSetting.SaveDesign(parametersFormatDesign, Application.Parameters);
            }
        }

        /// <summary>
        /// 図面設計情報を設定します。
        /// </summary>
        public void SetDesigns(ValleLia.Tools.Colors colors, ValleLia.Tools.Widths widths, ValleLia.Tools.PatternsEx patterns)
        {
            // Kept for the decoration tab of the text format dialog; null until this is called.
            this.colors = colors;
            this.widths = widths;
            this.patterns = patterns;
        }

        /// <summary>
        /// 図面設計情報を設定します。
        /// </summary>
        public void SetLayerDesign(short color, short width, short pattern)
        {
            // Layer values passed to the decoration tab with the design lists; 0 until set.
            this.layerColor = color;
            this.layerWidth = width;
            this.layerPattern = pattern;
        }

        /// <summary>
        /// 指定したパネルから設定を引き継ぎ、以後の変更をそのパネルへ反映します。
        /// </summary>
        public void InitContextPanel(SpaceAttributeCreatePanel control)
        {
            // These run before ribbonControl is assigned, so the setters and CheckedChanged raise
            // this panel's PanelChanged instead of writing back into the source panel.
            this.IsCreateSpaceAttribute = control.IsCreateSpaceAttribute;
            this.StringFormat = control.StringFormat;
            // Copied into this panel's own objects so the two panels don't share setting
            // instances.
            this.textFormatSetting.Copy(control.textFormatSetting);
            this.textDecorationSetting.Copy(control.textDecorationSetting);
            this.standardScale = control.standardScale;
            this.isClearBackGround = control.isClearBackGround;

            // From here on, user changes on this panel are pushed into control.
            this.ribbonControl = control;
            this.SetEnabledIsCreateSpaceAttribute();
        }

        /// <summary>
        /// オプション設定が変更された場合に、記入形式の一覧を更新します。
        /// </summary>
        public void OnOptionSettingsChanged()
        {
            this.SetflatComboBoxPattern();
        }

        /// <summary>
        /// 属性記入の記入形式情報を設定します。
        /// </summary>
        void SetflatComboBoxPattern()
        {
            // Items and dataList are filled in the same loop, which keeps their indexes aligned.
            this.dataList = new List<string>();
            // The current format is saved and reassigned after the rebuild, so it is matched to
            // its new index or kept as the custom format.
            string value = this.StringFormat;
            this.flatComboBoxPattern.Items.Clear();
            string settnigs = "SpaceAttribute";
            foreach (string format in Application.RouteInformationSettings.GetFormatList(settnigs))
            {
                this.flatComboBoxPattern.Items.Add(this.GetDisplayFormatString(format));
                this.dataList.Add(format);
            }
            this.StringFormat = value;
        }

        /// <summary>
        /// 属性記入生成有無に応じて表示内容を設定します。
        /// </summary>
        void SetEnabledIsCreateSpaceAttribute()
        {
            // The checkbox itself and the option button stay enabled; the format-related controls
            // follow the checkbox.
            bool isCreate = this.checkBoxSpaceAttribute.Checked;
            this.buttonTextFormat.Enabled = isCreate;
            this.flatComboBoxPattern.Enabled = isCreate;
            this.buttonEditPattern.Enabled = isCreate;
        }

        string GetDisplayFormatString( string format )
        {
            // Converts a raw format string to the name shown in the combo and in the no-selection
            // text.
            return StringConvert.GetDisplayNameOfStringFormat( format );
        }

        void OnPanelChanged(EventArgs e)
        {
            // Raises nothing when no handler is subscribed.
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }
        }

        void CheckBoxSpaceAttribute_CheckedChanged(object sender, EventArgs e)
        {
            this.SetEnabledIsCreateSpaceAttribute();

            // Unlinked panels announce the change; a linked panel's own CheckedChanged announces
            // it once its checkbox is set.
            if (this.ribbonControl == null)
            {
                OnPanelChanged(EventArgs.Empty);
            }
            else
            {
                this.ribbonControl.IsCreateSpaceAttribute = this.IsCreateSpaceAttribute;
            }
        }

        void FlatComboBoxPattern_SelectedChanged(object sender, EventArgs e)
        {
            string oldStringFormat = this.StringFormat;
            // Only an index within [0, Count) maps to dataList; -1 or any other index falls back
            // to the custom format.
            if ((this.dataList != null) && (this.dataList.Count > this.flatComboBoxPattern.Selected) && (this.flatComboBoxPattern.Selected >= 0))
            {
                this.stringFormat = this.dataList[this.flatComboBoxPattern.Selected];
            }
            else
            {
                this.stringFormat = this.customStringFormat;
            }
            // Comparing with the format before the change suppresses events when reselecting
            // leaves the string the same.
            if (oldStringFormat != this.StringFormat )
            {
                if (this.ribbonControl == null)
                {
                    OnPanelChanged(EventArgs.Empty);
                }
                else
                {
                    this.ribbonControl.StringFormat = this.StringFormat;
                }
            }
        }

        void ButtonEditPattern_Click(object sender, EventArgs e)
        {
            // "SpaceAttribute" picks the format category; customPropertyNames is this panel's own
            // copy.
            RouteInfomationFormatEditDialog dialog = new RouteInfomationFormatEditDialog("SpaceAttribute", true, this.customPropertyNames);
            dialog.Format = this.StringFormat;
            dialog.ForStandPipe = false;
            if (Application.ModalDialog.Show(dialog, this, "Cmd.Facility.RouteInfomationFormatEditDialog.Size") == DialogResult.OK )
            {
                // The list is reloaded before the format is applied, so a format registered in the
                // dialog matches its new combo entry instead of becoming the custom format.
                if(dialog.SettingRegistered == true)
                {
                    this.SetflatComboBoxPattern();
                }
                this.StringFormat = dialog.Format;
            }
        }

        /// <summary>
        /// Opens the text format dialog below the button: the command is told first (it hands the
        /// layer's design over for the decoration tab); on OK the format, decoration, standard
        /// scale and background are kept, in the linked panel too.
        /// </summary>
        void ButtonTextFormat_ButtonClick(object sender, EventArgs e)
        {
            // Raised before the dialog is built so handlers can supply the designs used just
            // below.
            this.ButtonTextFormat_Clicked?.Invoke(this, e);
            TextFormatSettingDetailDialog.TabPageType[] tabPages =
            {
                TextFormatSettingDetailDialog.TabPageType.Size,
                TextFormatSettingDetailDialog.TabPageType.Decoration,
                TextFormatSettingDetailDialog.TabPageType.Etc,
            };
            this.detailDialog = new TextFormatSettingDetailDialog(tabPages);
            this.detailDialog.InitilizeTabPageText(false, true, true, false);
            // Uses whatever SetDesigns and SetLayerDesign last stored.
            this.detailDialog.InitilizeTabPageDecoration(this.colors, this.layerColor, this.widths, this.layerWidth, this.patterns, this.layerPattern);
            this.detailDialog.InitilizeTabPageEtc(true, false, true);
            this.detailDialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.buttonTextFormat.Bounds), this.detailDialog.Size);
            // The dialog gets a fresh copy of the format list, so its edits never reach this
            // panel's list.
            this.detailDialog.TextFormats = new TextFormatSettings();
            this.detailDialog.TextFormats.Copy(this.textFormatSettings);
            // The panel's own setting objects are handed over; after OK their values are copied
            // back from the dialog's properties.
            this.detailDialog.TextFormat = this.textFormatSetting;
            this.detailDialog.TextDecoration = this.textDecorationSetting;
            this.detailDialog.StandardScale = this.standardScale;
            this.detailDialog.Background = this.isClearBackGround;
            // Owned by the main form, not by this panel.
            if (Application.ModalDialog.Show(this.detailDialog, Application.MainForm) == DialogResult.OK)
            {
                this.textFormatSetting.Copy(this.detailDialog.TextFormat);
                this.textDecorationSetting.Copy(this.detailDialog.TextDecoration);
                this.standardScale = this.detailDialog.StandardScale;
                this.isClearBackGround = this.detailDialog.Background;
                if (this.ribbonControl == null)
                {
                    OnPanelChanged(EventArgs.Empty);
                }
                else
                {
                    // The linked panel's fields are written directly because these values have no
                    // setters, and its PanelChanged is then raised explicitly. This panel raises
                    // nothing in this case.
                    this.ribbonControl.textFormatSetting.Copy(this.textFormatSetting);
                    this.ribbonControl.textDecorationSetting.Copy(this.textDecorationSetting);
                    this.ribbonControl.standardScale = this.standardScale;
                    this.ribbonControl.isClearBackGround = this.isClearBackGround;
                    this.ribbonControl.OnPanelChanged(EventArgs.Empty);
                }
            }
        }

        void ButtonOptionSetting_Click(object sender, EventArgs e)
        {
            string settings = "SpaceAttribute";
            // Stores "SpaceAttribute" under the option panel's TabPage key before the options
            // dialog opens.
            Application.Parameters.set_String("OptionPanel.OptionRouteInfomationFormatPanel.TabPage", settings);
            Application.ShowOptionSettingsDialog( "サイズ・名称記入", "記入内容" );
            // Only a linked panel rebuilds its list here; an unlinked panel is rebuilt when
            // OnOptionSettingsChanged is called.
            if (this.ribbonControl != null)
            {
                this.SetflatComboBoxPattern();
            }
        }
    }
}
