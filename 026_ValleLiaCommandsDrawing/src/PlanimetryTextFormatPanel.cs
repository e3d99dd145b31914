/*
 * A Windows Forms panel for editing a text format: font family, size, magnification percent,
 * decoration and decoration size, and base alignment, plus background, billboard and
 * standard-scale values that live only in fields. The constructor fills the combo boxes from named
 * application value lists. AcquireParameters loads stored values and pushes them through the
 * properties into the controls, and UpdateParameters reads them back through the same properties
 * and saves them under the same keys. The format field is the shared working copy: the Format
 * getter writes the control values into it and returns a clone. Buttons open an alignment
 * drop-down, a detail dialog or a preset menu, or raise SpuitButtonClick for the host.
 */
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Primitives.Text;
using DecorationType = ValleLia.Drawing.Text.DecorationType;
using Alignment = ValleLia.Drawing.Text.Alignment;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing {
    public class PlanimetryTextFormatPanel : UserControl, ICommandChildPanel {
        public PlanimetryTextFormatPanel() {
            // InitializeComponent must run first, because the lines below fill combo boxes that it
            // creates.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            Text = "文字の書式";
            // This is created here so that the Format getter and setter never meet a null field.
            format = new TextFormatSetting();
            // 比率
            ValueList valueList;
            // The ratio list holds percent values, and the Format getter divides the selection by
            // 100. If a named list is missing, its combo box stays empty.
            string valueListName = "Percent";
            valueList = Application.ValueLists[valueListName];
            if (valueList != null) {
                this.ratioComboBox.Items.AddRange(valueList.GetValueArray());
            }
            // サイズ
            valueListName = "TextSizePaper";
            valueList = Application.ValueLists[valueListName];
            if (valueList != null) {
                this.sizeComboBox.Items.AddRange(valueList.GetValueArray());
            }
            // スタイル管理ボタンTipText
            Application.ToolTip.Set(etcButton, "TextCreatePanelFormat.etcButton");
            Application.ToolTip.Set(dropDownButton, "TextCreatePanelFormat.dropDownButton");
            Application.ToolTip.Set(spuitButton, "スポイト", "スポイト(書式､装飾)");
            // 装飾
            valueListName = "TextDecoration";
            valueList = Application.ValueLists[valueListName];
            if (valueList != null) {
                // Names are added rather than values, so a combo index only maps back to a
                // decoration value through this same list, as the Decoration property does.
                this.decorationComboBox.Items.AddRange(valueList.GetNameArray());
            }
        }

        public TextFormatSetting Format {
            get {
                // Control values are copied into the shared field before cloning, so the caller
                // gets a separate copy. For example, a ratio of 150 gives a Magnification of 1.5.
                this.format.FamilyName = this.fontComboBox.FamilyName;
                this.format.TextSize = sizeComboBox.ValueDouble;
                double scale = this.ratioComboBox.ValueDouble / 100.0;
                this.format.Magnification = scale;
                return this.format.Clone();
            }
            set {
                // When value is null, the copy is skipped and the controls are simply refreshed
                // from the existing field.
                if(value!=null)
                    this.format.Copy(value);
                this.fontComboBox.FamilyName = this.format.FamilyName;
                this.sizeComboBox.ValueDouble = this.format.TextSize;
                // A Magnification of 0.75 is shown as 75.
                this.ratioComboBox.ValueDouble = this.format.Magnification * 100;
            }
        }

        /// <summary>
        /// Stores the value and picks the button image; any value outside the nine listed cases
        /// gets the same image as RightBottom.
        /// </summary>
        public Alignment BaseAlignment {
            get => baseAlignment;
            set {
                this.baseAlignment = value;
                switch (value) {
                    case Alignment.LeftBottom:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVLeftBottom";
                        break;
                    case Alignment.Bottom:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVBottom";
                        break;
                    case Alignment.RightBottom:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVRightBottom";
                        break;
                    case Alignment.Left:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVLeft";
                        break;
                    case Alignment.Center:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVCenter";
                        break;
                    case Alignment.Right:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVRight";
                        break;
                    case Alignment.LeftTop:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVLeftTop";
                        break;
                    case Alignment.Top:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVTop";
                        break;
                    case Alignment.RightTop:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVRightTop";
                        break;
                    default:
                        this.alignmentButton.ButtonImageKey = "SteelAlignVRightBottom";
                        break;
                }
            }
        }

        /// <summary>
        /// Background, Billboard and StandardScale have no control on this panel; they are changed
        /// only through the detail dialog and the stored parameters.
        /// </summary>
        public bool Background {
            get => this.background;
            set => this.background = value;
        }

        public bool Billboard {
            get => this.billboard;
            set => this.billboard = value;
        }

        public double StandardScale {
            get => this.standardScale;
            set => this.standardScale = value;
        }

        public DecorationType Decoration {
            // The list is looked up on every read, and the selected index is mapped to its value
            // string and then parsed into the enum. The getter returns None when the list is
            // missing.
            get {
                ValueList valueList;
                string valueListName = "TextDecoration";
                valueList = Application.ValueLists[valueListName];
                if (valueList != null) {
                    return StringConvert.ToEnum<DecorationType>(valueList.get_ValueOfIndex(this.decorationComboBox.SelectedIndex));
                }
                return DecorationType.None;
            }
            set {
                // This finds the index of the enum's string form in the list; if the list is
                // missing, the selection is left as it is.
                ValueList valueList;
                string valueListName = "TextDecoration";
                valueList = Application.ValueLists[valueListName];
                if (valueList != null) {
                    this.decorationComboBox.SelectedIndex = valueList.get_IndexOfValue(value.ToString());
                }
            }
        }

        public double DecorationSize {
            // The text box is configured for Int values.
            get => this.decorationSizeTextBox.ValueDouble;
            set => this.decorationSizeTextBox.ValueDouble = value;
        }

        public bool TextSpuitChecked { get => this.spuitButton.Checked; set => this.spuitButton.Checked = value; }

        public event EventHandler SpuitButtonClick;

        /// <summary>
        /// The handler is copied to a local before the null check, so it is invoked only if it was
        /// non-null at that check.
        /// </summary>
        protected void OnSpuitButtonClick(object sender, EventArgs e) {
            EventHandler handler = this.SpuitButtonClick;
            if (handler != null) {
                handler(sender, e);
            }
        }

        // このプロシージャは ICommandChildPanel インターフェイスの実装によって呼ばれます。
        public virtual void AcquireParameters() {
            // Loading first tries the panel's own parameter prefix. If that returns false, it
            // falls back to the numbered default entry in Settings, whose own result is not
            // checked.
            TextFormatSetting format = new TextFormatSetting();
            string parameterName = "Cmd.PlanimetryTextFormatPanel.";
            if (!format.Load(parameterName, Application.Parameters)) {
                string settingName = "Default.TextFormatSettings.11.";
                format.Load(settingName, Application.Settings);
            }
            // This goes through the Format setter so the controls show the loaded values.
            this.Format = format;
            parameterName = "Cmd.PlanimetryTextFormatPanel.Billboard";
            this.Billboard = Application.Parameters.GetBoolean(parameterName, false);
            parameterName = "Cmd.PlanimetryTextFormatPanel.Background";
            this.Background = Application.Parameters.GetBoolean(parameterName, false);
            parameterName = "Cmd.PlanimetryTextFormatPanel.StandardScale";
            // A default of -1 is used when no standard scale was stored.
            this.StandardScale = Application.Parameters.GetDouble(parameterName, -1);
            parameterName = "Cmd.PlanimetryTextFormatPanel.BaseAlignment";
            this.BaseAlignment = Application.Parameters.GetEnum(parameterName, Alignment.Bottom);
            parameterName = "Cmd.PlanimetryTextFormatPanel.Decoration";
            // Setting Decoration changes the combo selection, which fires SelectedIndexChanged and
            // so also sets whether the size box is enabled.
            this.Decoration = Application.Parameters.GetEnum(parameterName, DecorationType.Underline);
            parameterName = "Cmd.PlanimetryTextFormatPanel.DecorationSize";
            this.DecorationSize = Application.Parameters.GetDouble(parameterName, 10);
        }

        // このプロシージャは ICommandChildPanel インターフェイスの実装によって呼ばれます。
        public virtual void UpdateParameters() {
            string parameterName = "Cmd.PlanimetryTextFormatPanel.";
            // The getter returns a fresh clone built from the current controls, saved under the
            // prefix AcquireParameters tries first, so the next load finds it.
            this.Format.Save(parameterName, Application.Parameters);
            parameterName = "Cmd.PlanimetryTextFormatPanel.Billboard";
            Application.Parameters.set_Boolean(parameterName, this.Billboard);
            parameterName = "Cmd.PlanimetryTextFormatPanel.Background";
            Application.Parameters.set_Boolean(parameterName, this.Background);
            parameterName = "Cmd.PlanimetryTextFormatPanel.StandardScale";
            Application.Parameters.set_Double(parameterName, this.StandardScale);
            parameterName = "Cmd.PlanimetryTextFormatPanel.BaseAlignment";
            Application.Parameters.SetValue(parameterName, this.BaseAlignment);
            parameterName = "Cmd.PlanimetryTextFormatPanel.Decoration";
            Application.Parameters.SetValue(parameterName, this.Decoration);
            parameterName = "Cmd.PlanimetryTextFormatPanel.DecorationSize";
            Application.Parameters.set_Double(parameterName, this.DecorationSize);
        }

        // *****************************
        //    内部処理
        // *****************************

        // 装飾 幅か大きさか
        private void DecorationComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // The size box is enabled only for the Background decoration.
            this.decorationSizeTextBox.Enabled = this.Decoration == DecorationType.Background ? true : false;
        }

        // 文字位置
        private void AlignmentButton_ButtonClick(object sender, EventArgs e) {
            // A new drop-down is created on each click, placed just below the button's screen
            // rectangle, and reports its choice through the closed handler.
            TextCreatePanelAlignmentDropDown dropDown = new TextCreatePanelAlignmentDropDown(false);
            dropDown.BaseAlignment = this.BaseAlignment;
            dropDown.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(alignmentButton.Bounds), dropDown.Size);
            dropDown.DropDownClosed += AlignmentDropDownClosed;
            dropDown.Show(this);
        }

        // 文字位置の基点ドロップダウンで基点が選択された
        private void AlignmentDropDownClosed(object sender, EventArgs e) {
            // If the sender is not this drop-down type, the alignment stays unchanged.
            TextCreatePanelAlignmentDropDown dropDown = sender as TextCreatePanelAlignmentDropDown;
            if (dropDown != null) {
                this.BaseAlignment = dropDown.BaseAlignment;
            }
        }

        // 書式詳細
        private void EtcButton_ButtonClick(object sender, EventArgs e) {
            // The dialog gets a copy of the format and the flags. The panel is updated only when
            // the result is OK, so cancelling leaves it unchanged.
            TextMeasureStyleDialog form = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Paper);
            form.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(etcButton.Bounds), form.Size);
            form.TabPageIndex = 0;
            form.Format = this.Format;
            form.Billboard = this.Billboard;
            form.Background = this.Background;
            form.DrawingMode = DrawingMode.Paper;
            form.StandardScale = this.StandardScale;
            if (Application.ModalDialog.Show(form) == DialogResult.OK) {
                this.Format = form.Format;
                this.Billboard = form.Billboard;
                this.Background = form.Background;
                this.StandardScale = form.StandardScale;
                this.Billboard = form.Billboard;
            }
        }

        private void DropDownButton_ButtonClick(object sender, EventArgs e) {
            // The menu is rebuilt on every click so it lists the current application format
            // settings; each item's Tag carries its setting.
            this.sizeSetContextMenu.Items.Clear();
            int count = Application.TextFormatSettings.Count;
            for (int i = 0; i < count; i++) {
                TextFormatSetting item = Application.TextFormatSettings[i];
                this.sizeSetContextMenu.Items.Add(item.FormatName, null, this.SizeSetContextMenu_ItemClick);
                // This is the index of the item just added, used to attach its Tag.
                int index = this.sizeSetContextMenu.Items.Count - 1;
                this.sizeSetContextMenu.Items[index].Tag = item;
            }
            this.sizeSetContextMenu.Show(dropDownButton, 0, dropDownButton.Height);
        }

        private void SizeSetContextMenu_ItemClick(object sender, EventArgs e) {
            ToolStripItem item = sender as ToolStripItem;
            if (item != null) {
                // If the Tag is not a TextFormatSetting, format is null and the Format setter only
                // re-syncs the controls from the existing field.
                TextFormatSetting format = item.Tag as TextFormatSetting;
                this.Format = format;
            }
        }
        private void SpuitButton_ButtonClick(object sender, EventArgs e) {
            // The panel, not the button, becomes the event's sender.
            this.OnSpuitButtonClick(this, e);
        }

        protected override void Dispose(bool disposing) {
            try {
                // Only on explicit disposal are the designer components disposed; base disposal
                // runs in every case.
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                    }
                }
            } finally {
                base.Dispose(disposing);
            }
        }

        private Label fontLabel;
        private FontComboBox fontComboBox;
        private ComboBoxWithHeadline ratioComboBox;
        private ComboBoxWithHeadline sizeComboBox;
        private ContextMenuStrip sizeSetContextMenu;
        private FlatButton dropDownButton;
        private FlatButton etcButton;
        private FlatButton spuitButton;
        private ComboBoxWithHeadline decorationComboBox;
        private TextBoxWithHeadline decorationSizeTextBox;
        private FlatButton alignmentButton;
        /// <summary>
        /// This container owns the context menu created in InitializeComponent, so disposing it
        /// also disposes the menu.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// This is the working copy that the Format property reads from and writes into; it is
        /// never handed out directly.
        /// </summary>
        private TextFormatSetting format;
        private Alignment baseAlignment;
        private bool background;
        private bool billboard;
        private double standardScale;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanimetryTextFormatPanel));
            this.fontLabel = new System.Windows.Forms.Label();
            this.fontComboBox = new ValleLia.Forms.Controls.FontComboBox();
            this.ratioComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.sizeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.sizeSetContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.etcButton = new ValleLia.Forms.Controls.FlatButton();
            this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
            this.decorationComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.decorationSizeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.alignmentButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // fontLabel
            // 
            resources.ApplyResources(this.fontLabel, "fontLabel");
            this.fontLabel.Name = "fontLabel";
            // 
            // fontComboBox
            // 
            resources.ApplyResources(this.fontComboBox, "fontComboBox");
            this.fontComboBox.Name = "fontComboBox";
            // 
            // ratioComboBox
            // 
            resources.ApplyResources(this.ratioComboBox, "ratioComboBox");
            this.ratioComboBox.Name = "ratioComboBox";
            this.ratioComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // sizeComboBox
            // 
            resources.ApplyResources(this.sizeComboBox, "sizeComboBox");
            this.sizeComboBox.Name = "sizeComboBox";
            this.sizeComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // sizeSetContextMenu
            // 
            resources.ApplyResources(this.sizeSetContextMenu, "sizeSetContextMenu");
            this.sizeSetContextMenu.Name = "contextMenuStripSizeSet";
            // 
            // dropDownButton
            // 
            resources.ApplyResources(this.dropDownButton, "dropDownButton");
            this.dropDownButton.DropDownButton = true;
            this.dropDownButton.FlatStyle = false;
            this.dropDownButton.Name = "dropDownButton";
            this.dropDownButton.ShowText = false;
            this.dropDownButton.ButtonClick += new System.EventHandler(this.DropDownButton_ButtonClick);
            // 
            // etcButton
            // 
            resources.ApplyResources(this.etcButton, "etcButton");
            this.etcButton.ButtonImageKey = "TextFormatDetail";
            this.etcButton.FlatStyle = false;
            this.etcButton.Name = "etcButton";
            this.etcButton.ShowImage = true;
            this.etcButton.ShowText = false;
            this.etcButton.ButtonClick += new System.EventHandler(this.EtcButton_ButtonClick);
            // 
            // spuitButton
            // 
            resources.ApplyResources(this.spuitButton, "spuitButton");
            this.spuitButton.ButtonImageKey = "Dropper";
            this.spuitButton.FlatStyle = false;
            this.spuitButton.Name = "spuitButton";
            this.spuitButton.ShowImage = true;
            this.spuitButton.ShowText = false;
            this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
            // 
            // decorationComboBox
            // 
            resources.ApplyResources(this.decorationComboBox, "decorationComboBox");
            this.decorationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.decorationComboBox.Name = "decorationComboBox";
            this.decorationComboBox.SelectedIndexChanged += new System.EventHandler(this.DecorationComboBox_SelectedIndexChanged);
            // 
            // decorationSizeTextBox
            // 
            resources.ApplyResources(this.decorationSizeTextBox, "decorationSizeTextBox");
            this.decorationSizeTextBox.Name = "decorationSizeTextBox";
            this.decorationSizeTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // alignmentButton
            // 
            resources.ApplyResources(this.alignmentButton, "alignmentButton");
            this.alignmentButton.DropDownButton = true;
            this.alignmentButton.Name = "alignmentButton";
            this.alignmentButton.ShowImage = true;
            this.alignmentButton.ButtonClick += new System.EventHandler(this.AlignmentButton_ButtonClick);
            // 
            // PlanimetryTextFormatPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.alignmentButton);
            this.Controls.Add(this.decorationSizeTextBox);
            this.Controls.Add(this.decorationComboBox);
            this.Controls.Add(this.spuitButton);
            this.Controls.Add(this.dropDownButton);
            this.Controls.Add(this.fontLabel);
            this.Controls.Add(this.etcButton);
            this.Controls.Add(this.fontComboBox);
            this.Controls.Add(this.sizeComboBox);
            this.Controls.Add(this.ratioComboBox);
            this.Name = "PlanimetryTextFormatPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
