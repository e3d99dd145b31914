/*
 * Collects the settings for adding a layout to a drawing. The layout is either a blank sheet with
 * a paper size and an optional plane viewport, or a copy of a saved template picked from an
 * owner-drawn list with thumbnails. The constructor builds and sizes the controls. The caller must
 * then call Initialize, which picks a free viewport name, loads templates from the local or shared
 * data folder, fills the list and restores last-used values. Results are read through the
 * properties after closing; OnFormClosing validates them on OK and saves them as parameters.
 * Switching between local and shared data swaps the loaded templates with a cached copy of the
 * other source.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using RadioButton = System.Windows.Forms.RadioButton;
using ListBox = System.Windows.Forms.ListBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    /// <summary>
    /// Implementing IMoveFocusByEnterKey lets the custom paper width and height boxes take part in
    /// the dialog's enter-key focus moving.
    /// </summary>
    public class CreateLayoutDialog : Form, IMoveFocusByEnterKey
    {
        private Button cancelButton;
        private Button okButton;
        private ListBox listBox;
        private GroupBox groupBox1;
        private GroupBox groupBox4;
        private System.Windows.Forms.CheckBox checkBoxPlaneViewport;
        private GroupBox groupBoxLoadTemplate;
        private GroupBox groupBoxNewTemplate;
        private RadioButton radioButtonNewTemplate;
        private RadioButton radioButtonLoadTemplate;
        private Button button_Edit;
        private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
        private RadioButton radioButtonDataLocal;
        private ValleLia.Forms.Controls.Label labelSharingPath;
        private System.Windows.Forms.CheckBox checkBoxDependOnLayout;
        private RadioButton radioButtonDataSharing;
        private ValueBox nameTextBox;
        private ValueBox paperComboBox;
        private ValueBox widthTextBox;
        private ValueBox heightTextBox;
        private ValueBox scaleComboBox;
        private ValueBox textBoxPlaneViewportName;
        private ValueBox tabGroupComboBox;
        private ValueBox comboBoxMark;
        private RGBColorComboBox tabColorComboBox;
        private System.Windows.Forms.Label lineLabel;
        private HelpIcon helpIconViewByPrint;
        private ValleLia.Forms.Controls.CheckBox checkBoxViewByPrint;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The drawing's existing layouts, set by Initialize. SetNameTextBox does nothing while
        /// this is null, so no name is suggested before Initialize runs.
        /// </summary>
        private Layouts layouts;
        /// <summary>
        /// The name SetNameTextBox last wrote into the name box. If the box now holds something
        /// else that is not empty, the user typed it, and automatic naming stops overwriting it.
        /// </summary>
        private string lastLayoutName;
        /// <summary>
        /// One list entry: the template's info plus the three entity collections read from its
        /// file, in the order they are stored there.
        /// </summary>
        private class TagLayoutPack
        {
            public LayoutInfo LayoutInfo;
            public DbEntities ViewportEntities;
            public DbEntities LayerEntities;
            public DbEntities Entities;
        }
        /// <summary>
        /// Passed to the edit dialog and used to draw thumbnails. When it is null, LoadFile still
        /// loads templates but leaves them without images.
        /// </summary>
        private Command command;
        /// <summary>
        /// Create items of the data source now shown. The back copy holds those of the other source
        /// once a switch has happened, so switching back can reuse it instead of reading files.
        /// </summary>
        private LayoutCreateItems layoutCreateItems;
        private LayoutCreateItems backLayoutCreateItems;
        /// <summary>
        /// Templates of the data source now shown, in list order. The back list caches the other
        /// source's templates in the same way as the create items.
        /// </summary>
        private List<TagLayoutPack> layoutPacks;
        private List<TagLayoutPack> backLayoutPacks;
        /// <summary>
        /// Selected template name belonging to the source that is not shown. It is restored on the
        /// next switch and saved under that source's parameter key.
        /// </summary>
        private string backSelectedName;
        enum UpdateMode
        {
            None,
            Rename,
            Delete,
        }
        private Dictionary<string, UpdateMode> updateFiles;
        private int dragItemIndex;
        private int dropItemIndex;
        private bool dropToUpper;
        /// <summary>
        /// The source (true for shared) that layoutPacks was actually loaded from. The data radio
        /// handler compares it with the buttons to tell a real switch from the second
        /// CheckedChanged call or a reverted choice.
        /// </summary>
        private bool sharingModeNewDocument;

        public CreateLayoutDialog(Command command)
        {
            // If any setup step throws, the half-built form is disposed before the exception is
            // rethrown.
            try
            {
                InitializeComponent();

                // InitializeComponent leaves the form borderless, so resizing is turned on here,
                // after the designer settings.
                FormBorderStyle = FormBorderStyle.Sizable;
                Application.DpiHelper.SetupDefaultFont(this);
                // LoadFile derives the thumbnail size from this item height, so it has to be
                // scaled before any templates are loaded.
                listBox.ItemHeight = Application.DpiHelper.ToDevice(72);

                // The form narrows by one group box's width. The load-template group is later
                // placed on the new-template group's location, and only one of the two is visible
                // at a time.
                int width = groupBoxLoadTemplate.Width;
                Width = Width - width;

                // Without a selected shared document, the sharing panel is hidden and the form
                // shrinks by its minimum size and the splitter. For example, Height 500,
                // Panel1MinSize 60 and SplitterWidth 4 give 436.
                if (!Application.SharingSettings.SelectedSharingDocument)
                {
                    splitContainerSharing.Panel1Collapsed = true;
                    int h0 = splitContainerSharing.Panel1MinSize;
                    int H = Height - h0;
                    Height = H - splitContainerSharing.SplitterWidth;
                }

                nameTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                labelSharingPath.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                groupBox1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
                groupBox4.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                listBox.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                groupBoxLoadTemplate.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                groupBoxNewTemplate.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;

                checkBoxViewByPrint.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
                helpIconViewByPrint.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;

                // Taken after the width and height adjustments, so the user cannot shrink the form
                // below the compacted layout.
                MinimumSize = Size;

                this.command = command;

                dropItemIndex = -2;
                updateFiles = new Dictionary<string, UpdateMode>();

                groupBoxLoadTemplate.Location = groupBoxNewTemplate.Location;

                // A missing scale list leaves the combo without presets; it is a DropDown, so a
                // denominator can still be typed.
                string name = "ScaleDenominator";
                ValueList valueList = Application.ValueLists[name];
                if (valueList != null) scaleComboBox.Items.AddRange(valueList.GetValueArray());
                
                
                labelSharingPath.PathEllipsis = true;
                labelSharingPath.Text = Application.SharingSettings.PathDocument;
                labelSharingPath.Visible = Application.SharingSettings.SharingModeDocument;

                // These must exist before SharingModeChecked is set, because the data radio
                // handler that the setter triggers may call LoadFile.
                layoutPacks = new List<TagLayoutPack>();
                layoutCreateItems = new LayoutCreateItems();
                bool useDocumentData = Application.SharingSettings.SharingModeDocument;
                // Set before the radio buttons so the handlers they fire find no change and load
                // nothing. The exception is when the shared folder check turns the choice back to
                // local.
                sharingModeNewDocument = useDocumentData;
                SharingModeChecked = useDocumentData;

                // The mark combo is filled here so AcquireParameters can range-check the saved
                // mark index against it.
                InitPaperComboBox();
                InitMarkComboBox();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with resource-driven layout. Both data radio buttons share one
        /// CheckedChanged handler, the template list is drawn by the owner at a fixed item height,
        /// and the form starts borderless.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateLayoutDialog));
            this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
            this.lineLabel = new System.Windows.Forms.Label();
            this.labelSharingPath = new ValleLia.Forms.Controls.Label();
            this.radioButtonDataLocal = new System.Windows.Forms.RadioButton();
            this.radioButtonDataSharing = new System.Windows.Forms.RadioButton();
            this.helpIconViewByPrint = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxViewByPrint = new ValleLia.Forms.Controls.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxMark = new ValleLia.Forms.Controls.ValueBox();
            this.tabGroupComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.tabColorComboBox = new ValleLia.Forms.Controls.RGBColorComboBox();
            this.nameTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBoxLoadTemplate = new System.Windows.Forms.GroupBox();
            this.button_Edit = new System.Windows.Forms.Button();
            this.listBox = new System.Windows.Forms.ListBox();
            this.radioButtonLoadTemplate = new System.Windows.Forms.RadioButton();
            this.radioButtonNewTemplate = new System.Windows.Forms.RadioButton();
            this.groupBoxNewTemplate = new System.Windows.Forms.GroupBox();
            this.heightTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.widthTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.paperComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.textBoxPlaneViewportName = new ValleLia.Forms.Controls.ValueBox();
            this.scaleComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxDependOnLayout = new System.Windows.Forms.CheckBox();
            this.checkBoxPlaneViewport = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).BeginInit();
            this.splitContainerSharing.Panel1.SuspendLayout();
            this.splitContainerSharing.Panel2.SuspendLayout();
            this.splitContainerSharing.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBoxLoadTemplate.SuspendLayout();
            this.groupBoxNewTemplate.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerSharing
            // 
            resources.ApplyResources(this.splitContainerSharing, "splitContainerSharing");
            this.splitContainerSharing.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerSharing.Name = "splitContainerSharing";
            // 
            // splitContainerSharing.Panel1
            // 
            resources.ApplyResources(this.splitContainerSharing.Panel1, "splitContainerSharing.Panel1");
            this.splitContainerSharing.Panel1.Controls.Add(this.lineLabel);
            this.splitContainerSharing.Panel1.Controls.Add(this.labelSharingPath);
            this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataLocal);
            this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataSharing);
            // 
            // splitContainerSharing.Panel2
            // 
            resources.ApplyResources(this.splitContainerSharing.Panel2, "splitContainerSharing.Panel2");
            this.splitContainerSharing.Panel2.Controls.Add(this.helpIconViewByPrint);
            this.splitContainerSharing.Panel2.Controls.Add(this.checkBoxViewByPrint);
            this.splitContainerSharing.Panel2.Controls.Add(this.groupBox1);
            this.splitContainerSharing.Panel2.Controls.Add(this.nameTextBox);
            this.splitContainerSharing.Panel2.Controls.Add(this.groupBoxLoadTemplate);
            this.splitContainerSharing.Panel2.Controls.Add(this.radioButtonLoadTemplate);
            this.splitContainerSharing.Panel2.Controls.Add(this.radioButtonNewTemplate);
            this.splitContainerSharing.Panel2.Controls.Add(this.groupBoxNewTemplate);
            // 
            // lineLabel
            // 
            resources.ApplyResources(this.lineLabel, "lineLabel");
            this.lineLabel.BackColor = System.Drawing.SystemColors.ControlText;
            this.lineLabel.Name = "lineLabel";
            // 
            // labelSharingPath
            // 
            resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
            this.labelSharingPath.Name = "labelSharingPath";
            // 
            // radioButtonDataLocal
            // 
            resources.ApplyResources(this.radioButtonDataLocal, "radioButtonDataLocal");
            this.radioButtonDataLocal.Name = "radioButtonDataLocal";
            this.radioButtonDataLocal.TabStop = true;
            this.radioButtonDataLocal.UseVisualStyleBackColor = true;
            this.radioButtonDataLocal.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataSharing
            // 
            resources.ApplyResources(this.radioButtonDataSharing, "radioButtonDataSharing");
            this.radioButtonDataSharing.Name = "radioButtonDataSharing";
            this.radioButtonDataSharing.TabStop = true;
            this.radioButtonDataSharing.UseVisualStyleBackColor = true;
            this.radioButtonDataSharing.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // helpIconViewByPrint
            // 
            resources.ApplyResources(this.helpIconViewByPrint, "helpIconViewByPrint");
            this.helpIconViewByPrint.Name = "helpIconViewByPrint";
            this.helpIconViewByPrint.PageName = "CreateLayoutDialog_ViewByPrint";
            // 
            // checkBoxViewByPrint
            // 
            resources.ApplyResources(this.checkBoxViewByPrint, "checkBoxViewByPrint");
            this.checkBoxViewByPrint.Name = "checkBoxViewByPrint";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxMark);
            this.groupBox1.Controls.Add(this.tabGroupComboBox);
            this.groupBox1.Controls.Add(this.tabColorComboBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxMark
            // 
            resources.ApplyResources(this.comboBoxMark, "comboBoxMark");
            this.comboBoxMark.Name = "comboBoxMark";
            this.comboBoxMark.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxMark.SelectedIndexChanged += new System.EventHandler(this.PaperComboBox_SelectedIndexChanged);
            // 
            // tabGroupComboBox
            // 
            resources.ApplyResources(this.tabGroupComboBox, "tabGroupComboBox");
            this.tabGroupComboBox.Name = "tabGroupComboBox";
            this.tabGroupComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            // 
            // tabColorComboBox
            // 
            resources.ApplyResources(this.tabColorComboBox, "tabColorComboBox");
            this.tabColorComboBox.BoxOnly = false;
            this.tabColorComboBox.Name = "tabColorComboBox";
            this.tabColorComboBox.RecentKey = "LayoutTab";
            this.tabColorComboBox.SelectedColor = 0u;
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            // 
            // groupBoxLoadTemplate
            // 
            resources.ApplyResources(this.groupBoxLoadTemplate, "groupBoxLoadTemplate");
            this.groupBoxLoadTemplate.Controls.Add(this.button_Edit);
            this.groupBoxLoadTemplate.Controls.Add(this.listBox);
            this.groupBoxLoadTemplate.Name = "groupBoxLoadTemplate";
            this.groupBoxLoadTemplate.TabStop = false;
            // 
            // button_Edit
            // 
            resources.ApplyResources(this.button_Edit, "button_Edit");
            this.button_Edit.Name = "button_Edit";
            this.button_Edit.UseVisualStyleBackColor = true;
            this.button_Edit.Click += new System.EventHandler(this.button_Edit_Click);
            // 
            // listBox
            // 
            resources.ApplyResources(this.listBox, "listBox");
            this.listBox.AllowDrop = true;
            this.listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBox.FormattingEnabled = true;
            this.listBox.Name = "listBox";
            this.listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
            // 
            // radioButtonLoadTemplate
            // 
            resources.ApplyResources(this.radioButtonLoadTemplate, "radioButtonLoadTemplate");
            this.radioButtonLoadTemplate.Checked = true;
            this.radioButtonLoadTemplate.Name = "radioButtonLoadTemplate";
            this.radioButtonLoadTemplate.TabStop = true;
            this.radioButtonLoadTemplate.UseVisualStyleBackColor = true;
            this.radioButtonLoadTemplate.CheckedChanged += new System.EventHandler(this.radioButtonLoadTemplate_CheckedChanged);
            // 
            // radioButtonNewTemplate
            // 
            resources.ApplyResources(this.radioButtonNewTemplate, "radioButtonNewTemplate");
            this.radioButtonNewTemplate.Name = "radioButtonNewTemplate";
            this.radioButtonNewTemplate.UseVisualStyleBackColor = true;
            this.radioButtonNewTemplate.CheckedChanged += new System.EventHandler(this.radioButtonNewTemplate_CheckedChanged);
            // 
            // groupBoxNewTemplate
            // 
            resources.ApplyResources(this.groupBoxNewTemplate, "groupBoxNewTemplate");
            this.groupBoxNewTemplate.Controls.Add(this.heightTextBox);
            this.groupBoxNewTemplate.Controls.Add(this.widthTextBox);
            this.groupBoxNewTemplate.Controls.Add(this.paperComboBox);
            this.groupBoxNewTemplate.Controls.Add(this.groupBox4);
            this.groupBoxNewTemplate.Name = "groupBoxNewTemplate";
            this.groupBoxNewTemplate.TabStop = false;
            // 
            // heightTextBox
            // 
            resources.ApplyResources(this.heightTextBox, "heightTextBox");
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // widthTextBox
            // 
            resources.ApplyResources(this.widthTextBox, "widthTextBox");
            this.widthTextBox.Name = "widthTextBox";
            this.widthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // paperComboBox
            // 
            resources.ApplyResources(this.paperComboBox, "paperComboBox");
            this.paperComboBox.Name = "paperComboBox";
            this.paperComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.paperComboBox.SelectedIndexChanged += new System.EventHandler(this.PaperComboBox_SelectedIndexChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.textBoxPlaneViewportName);
            this.groupBox4.Controls.Add(this.scaleComboBox);
            this.groupBox4.Controls.Add(this.checkBoxDependOnLayout);
            this.groupBox4.Controls.Add(this.checkBoxPlaneViewport);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // textBoxPlaneViewportName
            // 
            resources.ApplyResources(this.textBoxPlaneViewportName, "textBoxPlaneViewportName");
            this.textBoxPlaneViewportName.Name = "textBoxPlaneViewportName";
            // 
            // scaleComboBox
            // 
            resources.ApplyResources(this.scaleComboBox, "scaleComboBox");
            this.scaleComboBox.Name = "scaleComboBox";
            this.scaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.scaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // checkBoxDependOnLayout
            // 
            resources.ApplyResources(this.checkBoxDependOnLayout, "checkBoxDependOnLayout");
            this.checkBoxDependOnLayout.Name = "checkBoxDependOnLayout";
            this.checkBoxDependOnLayout.UseVisualStyleBackColor = true;
            this.checkBoxDependOnLayout.CheckedChanged += new System.EventHandler(this.CheckBoxDependOnLayout_CheckedChanged);
            // 
            // checkBoxPlaneViewport
            // 
            resources.ApplyResources(this.checkBoxPlaneViewport, "checkBoxPlaneViewport");
            this.checkBoxPlaneViewport.Name = "checkBoxPlaneViewport";
            this.checkBoxPlaneViewport.UseVisualStyleBackColor = true;
            this.checkBoxPlaneViewport.CheckedChanged += new System.EventHandler(this.checkBoxPlaneViewport_CheckedChanged);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // CreateLayoutDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.splitContainerSharing);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateLayoutDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.splitContainerSharing.Panel1.ResumeLayout(false);
            this.splitContainerSharing.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).EndInit();
            this.splitContainerSharing.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBoxLoadTemplate.ResumeLayout(false);
            this.groupBoxNewTemplate.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 使用中のデータの共有ファイルにするか
        /// </summary>
        public bool SharingModeChecked
        {
            get { return radioButtonDataSharing.Checked; }
            // Each assignment that changes a button raises CheckedChanged, so setting this can run
            // radioButtonData_CheckedChanged and reload the template files.
            set
            {
                radioButtonDataLocal.Checked = !value;
                radioButtonDataSharing.Checked = value;
            }
        }

        /// <summary>
        /// [レイアウト名]
        /// </summary>
        public string LayoutName
        {
            get { return nameTextBox.Value; }
        }

        /// <summary>
        /// [用紙サイズ]幅mm,高さmm
        /// </summary>
        public SizeF PaperSize
        {
            get
            {
                // In template mode the selected template's stored size is used. On OK,
                // OnFormClosing has already checked that a template is selected.
                if (radioButtonLoadTemplate.Checked)
                    return ((TagLayoutPack)listBox.Items[listBox.SelectedIndex]).LayoutInfo.Size;
                // In blank-layout mode the size comes from the width and height boxes, narrowed
                // from double to float.
                float h = (float)heightTextBox.ValueDouble;
                SizeF sizeF = new SizeF((float)widthTextBox.ValueDouble, h);
                return sizeF;
            }
        }

        /// <summary>
        /// 空のレイアウトを作成するか
        /// ※falseの場合はテンプレートを使用
        /// </summary>
        public bool IsEmptyLayout
        {
            get { return radioButtonNewTemplate.Checked; }
        }

        /// <summary>
        /// テンプレートのみ。保留中の連動ビュー内レイアウトを新規レイアウトの
        /// ビュー「平面」として使用するか
        /// </summary>
        public bool DependOnLayout
        {
            get { return checkBoxDependOnLayout.Checked; }
        }

        /// <summary>
        /// テンプレートファイルのフルパス
        /// ※レイアウト作成の場合は空文字列
        /// </summary>
        public string FileName
        {
            get 
            {
                // Empty in blank-layout mode, so callers can test the path for emptiness instead
                // of checking the mode.
                return radioButtonLoadTemplate.Checked
                ? ((TagLayoutPack)listBox.Items[listBox.SelectedIndex]).LayoutInfo.FileName
                : string.Empty;
            }
        }

        /// <summary>
        /// [印刷表記]
        /// </summary>
        public int PrintMark
        {
            // The index follows the order of the PrintMark value list, because InitMarkComboBox
            // adds its names in that order.
            get { return comboBoxMark.SelectedIndex; }
        }

        /// <summary>
        /// [タブグループ]
        /// </summary>
        public string TabGroup
        {
            get { return tabGroupComboBox.Value; }
            set { tabGroupComboBox.Value = value; }
        }

        /// <summary>
        /// [タブ色]
        /// </summary>
        public uint TabColor
        {
            get { return tabColorComboBox.SelectedColor; }
        }

        /// <summary>
        /// [平面ビュー 名前]
        /// </summary>
        public string PlaneViewportName
        {
            get { return textBoxPlaneViewportName.Value; }
        }

        /// <summary>
        /// [平面ビュー 縮尺]
        /// </summary>
        public double PlaneViewportScale
        {
            get
            {
                // The combo holds a scale denominator, and this returns its reciprocal. For
                // example, 50 gives 0.02, while 0 or a negative value gives 1.0.
                return scaleComboBox.ValueDouble <= 0
                    ? 1.0 : 1.0 / scaleComboBox.ValueDouble;
            }
        }

        /// <summary>
        /// [平面ビューを作成する]
        /// </summary>
        public bool PlaneViewportEnabled
        {
            get { return checkBoxPlaneViewport.Checked; }
        }

        /// <summary>
        /// [印刷時はビューを表示する]
        /// </summary>
        public bool ViewportByPrint
        {
            get { return checkBoxViewByPrint.Checked; }
        }

        public string SelectedLayoutName
        {
            get
            {
                // Null when nothing is selected, for example when no template file could be
                // loaded.
                var tag = listBox.SelectedItem as TagLayoutPack;
                return tag == null
                    ? null
                    : tag.LayoutInfo.Name;
            }
            set
            {
                // Selects the first item whose template name matches. With no match the current
                // selection stays, which AcquireParameters relies on to keep item 0.
                foreach (object item in listBox.Items)
                {
                    if (item is TagLayoutPack)
                    {
                        if (((TagLayoutPack)item).LayoutInfo.Name == value)
                        {
                            listBox.SelectedItem = item;
                            break;
                        }
                    }
                }
            }
        }

        public LayoutInfo LayoutInfo
        {
            // Null in blank-layout mode. The three entity getters below use the same guard and
            // return the collections deserialized from the selected template's file.
            get
            {
                if (radioButtonLoadTemplate.Checked &&
                    listBox.SelectedIndex < listBox.Items.Count)
                {
                    return ((TagLayoutPack)listBox.Items[listBox.SelectedIndex]).LayoutInfo;
                }
                return null;
            }
        }

        public DbEntities LayoutViewportEntities
        {
            get
            {
                if (radioButtonLoadTemplate.Checked &&
                    listBox.SelectedIndex < listBox.Items.Count)
                {
                    return ((TagLayoutPack)listBox.Items[listBox.SelectedIndex]).ViewportEntities;
                }
                return null;
            }
        }

        public DbEntities LayoutLayerEntities
        {
            get
            {
                if (radioButtonLoadTemplate.Checked &&
                    listBox.SelectedIndex < listBox.Items.Count)
                {
                    return ((TagLayoutPack)listBox.Items[listBox.SelectedIndex]).LayerEntities;
                }
                return null;
            }
        }

        public DbEntities LayoutEntities
        {
            get
            {
                if (radioButtonLoadTemplate.Checked &&
                    listBox.SelectedIndex < listBox.Items.Count)
                {
                    return ((TagLayoutPack)listBox.Items[listBox.SelectedIndex]).Entities;
                }
                return null;
            }
        }

        /// <summary>
        /// Must be called once after construction and before showing. It returns false when the
        /// shared document cannot be read, and in that case no templates are listed.
        /// </summary>
        public bool Initialize(Layouts layouts, string[] layoutGroupOrder)
        {
            this.layouts = layouts;

            // The list is still empty here, so in template mode no name is set. The name is set
            // once UpdateList selects the first item and ListBox_SelectedIndexChanged runs.
            SetNameTextBox();

            //--- Make TabGroup Items ---
            if (layoutGroupOrder != null)
            {
                for (int i = 0; i < layoutGroupOrder.Length; i++)
                {
                    string item = layoutGroupOrder[i];
                    tabGroupComboBox.Items.Add(item);
                }
            }
            // Adds the default group once, after the groups in the given order, unless the order
            // already contains it.
            string fileLayoutNone = "未設定";
            if (!tabGroupComboBox.Items.Contains(fileLayoutNone))
            {
                string fileLayoutNone2 = "未設定";
                tabGroupComboBox.Items.Add(fileLayoutNone2);
            }

            // Each pass scans every viewport of every layout. A match bumps the counter and
            // rewrites the name, and a later viewport in the same pass is compared with the new
            // name. Passes repeat until one finds no match. For example, with 平面 and 平面(1)
            // present, the result is 平面(2).
            string viewportName = "平面";
            int planeViewportCount = 0;
            while(true)
            {
                bool find = false;
                foreach (ValleLia.Drawing.Layout layout in layouts.Values)
                {
                    foreach (Viewport item in layout.ViewportList.List)
                    {
                        if (item.Name == viewportName)
                        {
                            planeViewportCount++;
                            viewportName = "平面(" + planeViewportCount + ")";
                            find = true;
                        }
                    }
                }
                if (!find) break;
            }
            textBoxPlaneViewportName.Value = viewportName;

            //--- Layout Files Load ---
            if (!LoadFile()) return false;
            UpdateList();

            AcquireParameters();
            return true;
        }

        /// <summary>
        /// 保存された設定値を取得
        /// </summary>
        public void AcquireParameters()
        {
            checkBoxPlaneViewport.Checked =
                    Application.Parameters.GetBoolean("CmdPanel.CreateLayoutDialog.PlaneViewportEnabled", false);

            // The parameter stores the scale as a reciprocal, and the combo shows the denominator.
            // For example, 0.05 becomes 20. A stored zero is replaced by the default before
            // dividing.
            double scale = Application.Parameters.GetDouble("CmdPanel.CreateLayoutDialog.PlaneViewportScale", 0.05);
            if (scale == 0) scale = 0.05;
            scaleComboBox.ValueDouble = Calc.Round(1.0 / scale);

            checkBoxDependOnLayout.Checked =
                Application.Parameters.GetBoolean("CmdPanel.CreateLayoutDialog.DependOnLayoutEnabled", false);

            int markType = Application.Parameters.GetInt32("CmdPanel.CreateLayoutDialog.PrintMarkType", 0);
            // An out-of-range saved index is ignored, which keeps the index 0 set by
            // InitMarkComboBox.
            if (markType >= 0 && markType < comboBoxMark.Items.Count)
                comboBoxMark.SelectedIndex = markType;

            tabColorComboBox.SelectedColor = Application.Parameters.GetUInt32("CmdPanel.CreateLayoutDialog.TabColor", 0);

            // The first template is selected first, so it stays selected when the saved name is no
            // longer in the list.
            if (listBox.Items.Count >= 1) listBox.SelectedIndex = 0;

            // Each data source has its own saved selection key. The source not shown keeps its
            // name in backSelectedName, so a later switch can restore it.
            if (SharingModeChecked)
            {
                SelectedLayoutName = Application.Parameters.GetString("CmdPanel.CreateLayoutDialog.SelectedLayoutNameSharing", "");
                backSelectedName = Application.Parameters.GetString("CmdPanel.CreateLayoutDialog.SelectedLayoutName", "");
            }
            else
            {
                SelectedLayoutName = Application.Parameters.GetString("CmdPanel.CreateLayoutDialog.SelectedLayoutName", "");
                backSelectedName = Application.Parameters.GetString("CmdPanel.CreateLayoutDialog.SelectedLayoutNameSharing", "");
            }

            // The handlers are called directly because assigning Checked its current value raises
            // no CheckedChanged. Without these calls, visibility and the suggested name would stay
            // as they were set by the constructor.
            radioButtonNewTemplate.Checked = Application.Parameters.GetBoolean("CmdPanel.CreateLayoutDialog.IsNewTemplate", false);
            radioButtonLoadTemplate.Checked = !radioButtonNewTemplate.Checked;
            if (radioButtonLoadTemplate.Checked)
            {
                radioButtonLoadTemplate_CheckedChanged(this, null);
            }
            else
            {
                radioButtonNewTemplate_CheckedChanged(this, null);
            }

            // Enablement must be recomputed here because the two check boxes were set above while
            // their handlers may not have fired.
            checkBoxPlaneViewport_CheckedChanged(this, null);

            // The saved size is turned into the Paper list's value format and looked up. A match
            // selects that preset; otherwise the last, custom entry is selected. This works
            // because combo indices equal list indices.
            float[] size = new float[2];
            size[0] = (float)Application.Parameters.GetDouble("CmdPanel.CreateLayoutDialog.PaperWidth", 841.0);
            size[1] = (float)Application.Parameters.GetDouble("CmdPanel.CreateLayoutDialog.PaperHeight", 594.0);
            string value = StringConvert.ToString(size);
            string valueListName = "Paper";

            ValueList valueList = Application.ValueLists[valueListName];
            if (valueList != null)
            {
                int index = valueList.get_IndexOfValue(value);
                if (index >= 0)
                {
                    paperComboBox.SelectedIndex = index;
                }
                else
                {
                    int paperSelectIndexCustom = paperComboBox.Items.Count - 1;
                    paperComboBox.SelectedIndex = paperSelectIndexCustom;
                }
            }
            else
            {
                int paperSelectIndexCustom = paperComboBox.Items.Count - 1;
                paperComboBox.SelectedIndex = paperSelectIndexCustom;
            }
            // Written after the selection, because picking a preset fills the boxes from the list.
            // This way the saved size is what remains shown.
            widthTextBox.ValueDouble = size[0];
            heightTextBox.ValueDouble = size[1];

            checkBoxViewByPrint.Checked = Application.Parameters.GetBoolean("CmdPanel.CreateLayoutDialog.ViewportByPrint", false);
        }

        /// <summary>
        /// Called from OnFormClosing on OK. It mirrors AcquireParameters, storing the scale as a
        /// reciprocal so the reading code can turn it back into a denominator.
        /// </summary>
        public void UpdateParameters()
        {
            Application.Parameters.set_Boolean("CmdPanel.CreateLayoutDialog.PlaneViewportEnabled", checkBoxPlaneViewport.Checked);
            double scale;
            if (scaleComboBox.ValueDouble <= 0)
                scale = 1.0;
            else
                scale = 1.0 / scaleComboBox.ValueDouble;
            Application.Parameters.set_Double("CmdPanel.CreateLayoutDialog.PlaneViewportScale", scale);
            Application.Parameters.set_Boolean("CmdPanel.CreateLayoutDialog.DependOnLayoutEnabled", checkBoxDependOnLayout.Checked);
            Application.Parameters.set_Double("CmdPanel.CreateLayoutDialog.PaperWidth", widthTextBox.ValueDouble);
            Application.Parameters.set_Double("CmdPanel.CreateLayoutDialog.PaperHeight", heightTextBox.ValueDouble);
            Application.Parameters.set_Int32("CmdPanel.CreateLayoutDialog.PrintMarkType", comboBoxMark.SelectedIndex);
            Application.Parameters.set_UInt32("CmdPanel.CreateLayoutDialog.TabColor", tabColorComboBox.SelectedColor);
            Application.Parameters.set_Boolean("CmdPanel.CreateLayoutDialog.IsNewTemplate", radioButtonNewTemplate.Checked);

            var index = listBox.SelectedIndex;
            // The current selection goes to the key of the shown source, and backSelectedName goes
            // to the other key. In local mode the shared key is written only when backSelectedName
            // is not empty, so an empty value never clears a stored shared selection.
            if (SharingModeChecked)
            {
                if (index >= 0 && index < listBox.Items.Count)
                    Application.Parameters.set_String("CmdPanel.CreateLayoutDialog.SelectedLayoutNameSharing", ((TagLayoutPack)listBox.Items[index]).LayoutInfo.Name);
                else
                    Application.Parameters.set_String("CmdPanel.CreateLayoutDialog.SelectedLayoutNameSharing", "");
                Application.Parameters.set_String("CmdPanel.CreateLayoutDialog.SelectedLayoutName", backSelectedName);
            }
            else
            {
                if (index >= 0 && index < listBox.Items.Count)
                    Application.Parameters.set_String("CmdPanel.CreateLayoutDialog.SelectedLayoutName", ((TagLayoutPack)listBox.Items[index]).LayoutInfo.Name);
                else
                    Application.Parameters.set_String("CmdPanel.CreateLayoutDialog.SelectedLayoutName", "");
                if (!string.IsNullOrEmpty(backSelectedName))
                    Application.Parameters.set_String("CmdPanel.CreateLayoutDialog.SelectedLayoutNameSharing", backSelectedName);
            }

            Application.Parameters.set_Boolean("CmdPanel.CreateLayoutDialog.ViewportByPrint", checkBoxViewByPrint.Checked);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(widthTextBox, 0);
            list.Add(heightTextBox, 0);
        }

        /// <summary>
        /// In shared mode ReadStartDocument must succeed, and it is paired with ReadEndDocument at
        /// the end. On failure the method returns false before touching the current data. The
        /// folder path is joined by plain concatenation, so it must end with a separator.
        /// </summary>
        private bool LoadFile()
        {
            string documentPath;
            if (SharingModeChecked)
            {
                documentPath = Application.SharingSettings.FullPathDocument;
                if (!Application.SharingSettings.ReadStartDocument())
                    return false;
            }
            else
            {
                documentPath = Application.Directories.LocalDataFiles;
            }

            // Templates come from the Layouts subfolder and are ordered by its layoutOrder.xml.
            layoutCreateItems.Load(documentPath + "LayoutCreateInfos.dat");

            //--- Layout Files Load ---
            LayoutInfos layoutInfos = new LayoutInfos();
            string dataPath = documentPath + "Layouts\\";
            layoutInfos.Load(dataPath);


            LayoutOrder layoutOrder = new LayoutOrder();
            string fileLayoutOrder = Path.Combine(documentPath+@"Layouts\", "layoutOrder.xml");
            layoutOrder.Load(fileLayoutOrder);

            layoutInfos.Sort(layoutOrder);

            // Thumbnails fill the row height minus a margin, with width at 1.42 times height. For
            // example, a 72 pixel row with an 8 pixel margin gives 64 by 90.
            Size imageSize = new Size();
            int itemheight = listBox.ItemHeight;
            imageSize.Height = itemheight - Application.DpiHelper.ToDevice(8);
            imageSize.Width = (int)(imageSize.Height * 1.42);

            // The list is cleared in place, which is why the data radio handler copies it into a
            // new list before reloading.
            layoutPacks.Clear();
            foreach (LayoutInfo info in layoutInfos)
            {
                var layoutPack = new TagLayoutPack();
                layoutPack.LayoutInfo = info;

                FileStream stream = null;
                try
                {
                    // Each template file holds four objects in sequence: a LayoutInfo, which is
                    // read only to reach the next objects, then viewport, layer and other
                    // entities. The info from LayoutInfos is kept instead.
                    stream = new FileStream(info.FileName, FileMode.Open, FileAccess.Read);
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new Command.LayoutFileBinder();

                    var infoDummy = (LayoutInfo)formatter.Deserialize(stream);
                    layoutPack.ViewportEntities = (DbEntities)formatter.Deserialize(stream);
                    layoutPack.LayerEntities = (DbEntities)formatter.Deserialize(stream);
                    layoutPack.Entities = (DbEntities)formatter.Deserialize(stream);
                    stream.Close();
                    stream = null;

                    if (command != null && !string.IsNullOrEmpty(info.FileName))
                        info.Image = command.CreateLayoutThumbnail(info, layoutPack.ViewportEntities, layoutPack.LayerEntities, layoutPack.Entities, imageSize);

                    // A template joins the list only after all four objects are read. A file that
                    // fails to open or deserialize is left out without a message.
                    layoutPacks.Add(layoutPack);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (stream != null) stream.Close();
                }
            }

            if (SharingModeChecked)
            {
                Application.SharingSettings.ReadEndDocument();
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the list from layoutPacks. Selecting the first item raises
        /// SelectedIndexChanged, which refreshes the suggested name.
        /// </summary>
        private void UpdateList()
        {
            listBox.Items.Clear();

            List<TagLayoutPack> list = layoutPacks;
            listBox.Items.AddRange(list.ToArray());

            if (listBox.Items.Count >= 1) listBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Presets are added in Paper list order, with the custom entry appended last. Other code
        /// treats the last index as custom and uses combo indices as list indices.
        /// </summary>
        private void InitPaperComboBox()
        {
            string name = "Paper";
            foreach (ValueListItem item in Application.ValueLists[name])
            {
                paperComboBox.Items.Add(item.Name);
            }
            string strCustom = "カスタム";
            paperComboBox.Items.Add(strCustom);
            paperComboBox.SelectedIndex = 1;
        }

        private void InitMarkComboBox()
        {
            string name = "PrintMark";
            foreach (ValueListItem item in Application.ValueLists[name])
            {
                comboBoxMark.Items.Add(item.Name);
            }
            comboBoxMark.SelectedIndex = 0;
        }

        /// <summary>
        /// Suggests a layout name for the current mode unless the user has typed their own. An
        /// empty box, or a box still holding the last suggestion, is overwritten.
        /// </summary>
        private void SetNameTextBox()
        {
            if (layouts == null) return;
            if (!string.IsNullOrEmpty(lastLayoutName) &&
                !string.IsNullOrEmpty(nameTextBox.Value) &&
                lastLayoutName != nameTextBox.Value) return;
            if (radioButtonNewTemplate.Checked)
            {
                int i = 0;
                string name;
                // Tries numbered names from 1 upward. For example, with レイアウト1 and レイアウト2 taken,
                // the result is レイアウト3.
                do
                {
                    i++;
                    name = "レイアウト" + i;
                }
                while (layouts.Contains(name));
                nameTextBox.Value = name;
                lastLayoutName = name;
            }
            else if (radioButtonLoadTemplate.Checked)
            {
                int index = listBox.SelectedIndex;

                if (index >= 0 && index < listBox.Items.Count)
                {
                    LayoutInfo tag = ((TagLayoutPack)listBox.Items[index]).LayoutInfo;
                    string name = tag.Name;
                    int i = 1;

                    // A taken template name gets a suffix that starts at 2. For example, with A
                    // and A(2) taken, the result is A(3).
                    if (layouts.Contains(name))
                    {
                        do
                        {
                            i++;
                            name = tag.Name + "(" + i + ")";
                        }
                        while (layouts.Contains(name));
                    }

                    nameTextBox.Value = name;
                    lastLayoutName = name;
                }
                else
                    return;
            }
        }

        /// <summary>
        /// On OK the checks run in order. Each failure warns, sets Cancel to keep the dialog open
        /// and stops, and parameters are saved only when all checks pass. The base call comes
        /// first, so FormClosing subscribers run before these checks.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (DialogResult == DialogResult.OK)
            {
                var index = listBox.SelectedIndex;
                if (radioButtonLoadTemplate.Checked)
                {
                    if (index < 0 || index >= listBox.Items.Count)
                    {
                        Application.MessageBox.ShowWarning("レイアウトが選択されていません。",
                            Text);
                        e.Cancel = true;
                        return;
                    }
                }

                // The scale and name checks apply only when a blank layout with a plane viewport
                // is requested.
                if (radioButtonNewTemplate.Checked && checkBoxPlaneViewport.Checked)
                {
                    if (scaleComboBox.ValueDouble <= 0)
                    {
                        Application.MessageBox.ShowWarning("縮尺に0以下の数値は指定できません",
                            Text);
                        e.Cancel = true;
                        return;
                    }

                    if (textBoxPlaneViewportName.Value.IndexOf(',') >= 0)
                    {
                        Application.MessageBox.ShowWarning("ビューの名前に','は使用できません",
                            Text);
                        e.Cancel = true;
                        return;
                    }
                }

                if (widthTextBox.Enabled && heightTextBox.Enabled)
                {
                    var size = PaperSize;
                    // Either dimension above 4000 is refused, for example 4200 by 594.
                    if (size.Width > 4000 || size.Height > 4000)
                    {
                        Application.MessageBox.ShowWarning("用紙の幅・高さに4000を超える値を指定できません。",
                            Text);
                        e.Cancel = true;
                        return;
                    }
                }

                // Answering Yes returns to the name box. Answering No accepts the duplicate name
                // and lets the dialog close.
                if (layouts.Contains(nameTextBox.Value))
                {
                    var res = Application.MessageBox.ShowInformationYesNo(
                        string.Format(
                        "‘{0}’は既に使用されています。\n別の名前を入力しますか？",
                        nameTextBox.Value),
                        Text);
                    if (res == DialogResult.Yes)
                    {
                        e.Cancel = true;
                        nameTextBox.Select();
                        return;
                    }
                }
                UpdateParameters();
            }
        }

        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetNameTextBox();
        }

        /// <summary>
        /// Each row shows the thumbnail on the left and up to three text lines: template name, full
        /// paper name and, if any, viewport names. An index outside the items draws an empty row.
        /// </summary>
        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            string text;
            Image image = null;
            if (e.Index >= 0 && e.Index < listBox.Items.Count)
            {
                LayoutInfo tag = ((TagLayoutPack)listBox.Items[e.Index]).LayoutInfo;

                text = tag.Name;
                text += "\n" + Drawing.Layout.SizeToPaperFullName(tag.Size);
                if (!string.IsNullOrEmpty(tag.ViewportNames))
                {
                    text += "\n" + tag.ViewportNames;
                }
                image = tag.Image;
            }
            else
                text = "";

            Rectangle textRect = e.Bounds;
            textRect.X += 2;
            textRect.Width -= 2;

            Color backColor = e.BackColor;
            Color foreColor = e.ForeColor;
            ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, image, null, e.Font, textRect, foreColor, backColor);
            // The text starts 4 pixels past the thumbnail so it does not overlap the image drawn
            // by DrawImageItem.
            if (image != null)
            {
                textRect.X += image.Width + 4;
                textRect.Width -= 4 + image.Width;
            }
            Color color = e.ForeColor;
            TextRenderer.DrawText(e.Graphics, text, e.Font, textRect, color,
                TextFormatFlags.NoPrefix |  //'&'を表示し,Underlineしない
                TextFormatFlags.VerticalCenter |    //縦方向中央
                TextFormatFlags.EndEllipsis | //末尾を '...'で表現
                TextFormatFlags.PreserveGraphicsClipping |
                TextFormatFlags.PreserveGraphicsTranslateTransform);

            e.DrawFocusRectangle();
        }

        private void PaperComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int paperSelectIndex = paperComboBox.SelectedIndex;
            // The last entry is the custom size, so only then can width and height be edited.
            if (paperSelectIndex == paperComboBox.Items.Count - 1)
            {
                widthTextBox.ReadOnly = false;
                heightTextBox.ReadOnly = false;
            }
            else
            {
                widthTextBox.ReadOnly = true;
                heightTextBox.ReadOnly = true;

                string valueListName = "Paper";
                ValueList valueList = Application.ValueLists[valueListName];
                if (paperSelectIndex >= 0 && paperSelectIndex < valueList.Count)
                {
                    // A preset's value string is parsed into floats. If it yields fewer than two
                    // numbers, the boxes keep their previous values.
                    float[] size = StringConvert.ToSingleArray(valueList[paperSelectIndex].Value);
                    if (size.Length >= 2)
                    {
                        widthTextBox.ValueDouble = size[0];
                        heightTextBox.ValueDouble = size[1];
                    }
                }
            }
        }

        /// <summary>
        /// The name box stays disabled while the view depends on the pending layout, because the
        /// name is then not taken from the box.
        /// </summary>
        private void checkBoxPlaneViewport_CheckedChanged(object sender, EventArgs e)
        {
            scaleComboBox.Enabled = checkBoxPlaneViewport.Checked;
            textBoxPlaneViewportName.Enabled = checkBoxPlaneViewport.Checked && !checkBoxDependOnLayout.Checked;
            checkBoxDependOnLayout.Enabled = checkBoxPlaneViewport.Checked;
        }

        /// <summary>
        /// The dependency box is itself disabled while no plane viewport is requested, so this
        /// handler need not check that case.
        /// </summary>
        private void CheckBoxDependOnLayout_CheckedChanged(object sender, EventArgs e)
        {
            textBoxPlaneViewportName.Enabled = !checkBoxDependOnLayout.Checked;
        }

        /// <summary>
        /// Both radio handlers run on a switch, one for the button that unchecks and one for the
        /// button that checks. Each renames only when its own button became checked, so naming runs
        /// once.
        /// </summary>
        private void radioButtonLoadTemplate_CheckedChanged(object sender, EventArgs e)
        {
            groupBoxNewTemplate.Visible = radioButtonNewTemplate.Checked;
            groupBoxLoadTemplate.Visible = radioButtonLoadTemplate.Checked;
            if (radioButtonLoadTemplate.Checked)
                SetNameTextBox();
        }

        private void radioButtonNewTemplate_CheckedChanged(object sender, EventArgs e)
        {
            groupBoxNewTemplate.Visible = radioButtonNewTemplate.Checked;
            groupBoxLoadTemplate.Visible = radioButtonLoadTemplate.Checked;
            if (radioButtonNewTemplate.Checked)
                SetNameTextBox();
        }

        private void button_Edit_Click(object sender, EventArgs e)
        {
            // Editing shared data needs the document lock. If the shared data changed since it was
            // read, it is reloaded and unlocked, and the user must press Edit again. Declining the
            // prompt also releases the lock.
            if (SharingModeChecked)
            {
                string folder = Application.SharingSettings.FullPathDocument;
                var lockInfo = Application.SharingSettings.LockDocument();
                if (lockInfo.Success == false)
                {
                    Application.MessageBox.ShowError(lockInfo.MsgLockInfo, "共有の設定");
                    return;
                }
                if (Application.SharingSettings.IsNeedReadDocument())
                {
                    Application.MessageBox.ShowInformation("共有している設定(図面の初期値)が変更されています。\n最新の設定に更新します。", "共有の設定");
                    LoadFile();
                    UpdateList();
                    Application.SharingSettings.UnlockDocument();
                    return;
                }
                if (Application.MessageBox.ShowInformationYesNo("共有している設定(図面の初期値)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。\nダイアログを閉じると編集は終了します。", "共有の設定") != DialogResult.Yes)
                {
                    Application.SharingSettings.UnlockDocument();
                    return;
                }
            }
            else
            {
                string folderLocal = Application.Directories.LocalDataFiles;
            }

            // The edit dialog gets the infos of the templates that loaded, not every file in the
            // folder.
            LayoutInfos layoutInfos = new LayoutInfos();
            foreach (var item in layoutPacks)
            {
                layoutInfos.Add(item.LayoutInfo);
            }

            EditLayoutsDialog dialog = new EditLayoutsDialog(layoutInfos, layoutCreateItems, command);
            // This passes the source the templates were loaded from, which may differ from the
            // buttons while a switch is still being handled.
            dialog.SharingModeDocument = sharingModeNewDocument;
            var index = listBox.SelectedIndex;
            if (index >= 0 && index < listBox.Items.Count)
            {
                LayoutInfo info = ((TagLayoutPack)listBox.Items[index]).LayoutInfo;
                dialog.SelectedLayoutName = info.Name;
            }
            else
            {
                dialog.UpdateListBoxEditControlEnabled();
            }

            var result = Application.ModalDialog.Show(dialog, this);

            if (result == DialogResult.OK)
            {
                layoutInfos = dialog.LayoutInfos;
                layoutInfos.Sort(dialog.LayoutOrder);
                // On OK the files are read again from disk, and the template the dialog had
                // selected is reselected by name.
                LoadFile();
                UpdateList();

                string name = dialog.SelectedLayoutName;
                for (int i = 0; i < listBox.Items.Count; i++)
                {
                    if (((TagLayoutPack)listBox.Items[i]).LayoutInfo.Name == name)
                    {
                        listBox.SelectedIndex = i;
                        break;
                    }
                }
            }

            // The lock taken above is released whether the edit dialog returned OK or not.
            if (SharingModeChecked)
            {
                Application.SharingSettings.UnlockDocument();
            }
        }

        private void radioButtonData_CheckedChanged(object sender, EventArgs e)
        {
            // A missing shared folder makes the choice fall back to local. The setter re-enters
            // this handler, and that inner call does the switch.
            if (SharingModeChecked)
            {
                if (!Application.SharingSettings.EnabledSharingDocument)
                {
                    Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
                    SharingModeChecked = false;
                }
            }

            // Only a real change of source loads data, so the second CheckedChanged of a switch
            // does nothing.
            if (sharingModeNewDocument != SharingModeChecked)
            {
                var cursor = this.Cursor;
                this.Cursor = Application.Cursors["WaitCursor"];
                // The cached other source is reused when switching to local, or to shared data
                // that has not changed. Otherwise the current data is copied aside and the new
                // source is read from disk.
                if (backLayoutPacks != null && backLayoutCreateItems != null
                    && (SharingModeChecked == false || Application.SharingSettings.IsNeedReadDocument() == false))
                {
                    var tempPacks = backLayoutPacks;
                    var tempCreateItems = backLayoutCreateItems;
                    backLayoutPacks = layoutPacks;
                    backLayoutCreateItems = layoutCreateItems;
                    layoutPacks = tempPacks;
                    layoutCreateItems = tempCreateItems;
                }
                else
                {
                    // A new list is needed because LoadFile clears layoutPacks in place.
                    backLayoutPacks = new List<TagLayoutPack>();
                    backLayoutPacks.AddRange(layoutPacks);
                    backLayoutCreateItems = new LayoutCreateItems();
                    backLayoutCreateItems.Copy(layoutCreateItems);

                    if (!LoadFile())
                    {
                        // Only a shared read can fail, so this returns to local. That matches
                        // sharingModeNewDocument again, so the nested handler call reloads
                        // nothing.
                        SharingModeChecked = !SharingModeChecked;
                        this.Cursor = cursor; 
                        return;
                    }
                }
                // Selected names are swapped between sources. For example, leaving local with A
                // selected and the shared name B saved selects B and keeps A for the return.
                string name = backSelectedName;
                backSelectedName = SelectedLayoutName;
                UpdateList();
                SelectedLayoutName = name;
                labelSharingPath.Visible = SharingModeChecked;
                sharingModeNewDocument = SharingModeChecked;
                this.Cursor = cursor;
            }
        }
    }
}
