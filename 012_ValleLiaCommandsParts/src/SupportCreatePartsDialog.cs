/*
 * Edits a shared SupportCommandArg for creating support parts: one tab is built per value-list
 * entry, and a single select panel moves into whichever tab is selected. The constructor snapshots
 * arg into argClone, and OnShown restores the checkboxes, the tab and the panel state from
 * application parameters. On close, an OK result saves that state back; any other result copies
 * the snapshot into arg, undoing edits made directly on arg by the insert and U-bolt sub-dialogs.
 * The insert summary label and symbol image are rebuilt from arg whenever the insert selection
 * dialog returns OK.
 */
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
    public partial class SupportCreatePartsDialog : Form
    {
        /// <summary>
        /// Live argument object, mutated in place by this dialog, its select panel and the
        /// sub-dialogs it opens.
        /// </summary>
        private SupportCommandArg arg;

        private SettingsProvider parameterSetting;

        /// <summary>
        /// Copy of arg taken in the constructor; copied back into arg when the dialog closes with
        /// any result other than OK.
        /// </summary>
        private SupportCommandArg argClone;

        public bool InsertButtonChecked
        {
            get
            {
                return this.checkBoxCreateInsert.Checked;
            }
            set
            {
                this.checkBoxCreateInsert.Checked = value;
            }
        }

        public bool UBoltButtonChecked
        {
            get
            {
                return this.checkBoxCreateUBolt.Checked;
            }
            set
            {
                this.checkBoxCreateUBolt.Checked = value;
            }
        }

        public bool UseInsulationThicknessChecked
        {
            get
            {
                return this.useInsulationThicknessCheckBox.Checked;
            }
            set
            {
                this.useInsulationThicknessCheckBox.Checked = value;
            }
        }

        public SupportCreatePartsDialog(SupportCommandArg arg, SettingsProvider settings)
        {
            InitializeComponent();
            // The designer's borderless style is replaced with Sizable, and the designed size
            // becomes the minimum, so the form can only grow.
            base.FormBorderStyle = FormBorderStyle.Sizable;
            base.MinimumSize = base.Size;
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.arg = arg;
            string key = "SupportCreatePartsDialogTab";
            // TabPages.Add(key, text) makes item.Value the page Name and item.Name its caption;
            // the Name is later passed to the panel as the parts group.
            foreach (ValueListItem item in Application.ValueLists[key])
            {
                tabControlMain.TabPages.Add(item.Value, item.Name);
            }
            foreach (TabPage tabPage in tabControlMain.TabPages)
            {
                tabPage.Padding = Application.DpiHelper.ToDevice(new Padding(1, 3, 1, 2));
                tabPage.BackColor = SystemColors.Window;
            }
            // A single panel is shared by all tabs; it is placed into a page only when
            // TabControlMain_SelectedIndexChanged runs.
            supportCreatePartsSelectPanel = new SupportCreatePartsSelectPanel(this.arg);
            this.supportCreatePartsSelectPanel.SupportCreatePartsSelectPanelDoubleClick += this.SupportCreatePartsSelectPanelDoubleClick;
            supportCreatePartsSelectPanel.Dock = DockStyle.Fill;
            SetInsertSettingLabel();
            // The snapshot is taken after SetInsertSettingLabel, which only reads arg, so it
            // matches arg as it was passed in.
            SupportCommandArg supportCommandArg = new SupportCommandArg();
            supportCommandArg.Copy(this.arg);
            argClone = supportCommandArg;
            parameterSetting = settings;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            AcquireParameters();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // OK persists the checkbox and panel state; Cancel or any other close restores arg
            // from argClone.
            if (DialogResult == DialogResult.OK)
            {
                UpdateParameters();
            }
            else
            {
                arg.Copy(argClone);
            }
        }

        public void AcquireParameters()
        {
            // SupportTab is used directly as a tab index. Assigning SelectedIndex its current
            // value raises no SelectedIndexChanged, so the handler is called by hand; for example,
            // SupportTab 0 with the designer's initial index 0 takes this branch.
            int insertButton = (int)arg.SupportTab;
            if (tabControlMain.SelectedIndex == insertButton)
            {
                TabControlMain_SelectedIndexChanged(null, null);
            }
            else
            {
                tabControlMain.SelectedIndex = insertButton;
            }
            // Each flag defaults to false when no value has been stored.
            this.InsertButtonChecked = Application.Parameters.GetBoolean("Cmd.Parts.SupportCreatePartsPanel.InsertButtonChecked", false);
            this.UBoltButtonChecked = Application.Parameters.GetBoolean("Cmd.Parts.SupportCreatePartsPanel.UBoltButtonChecked", false);
            this.UseInsulationThicknessChecked = Application.Parameters.GetBoolean("Cmd.Parts.SupportCreatePartsPanel.UseInsulationThicknessChecked", false);
            supportCreatePartsSelectPanel.AcquireParameters();
            useInsulationThicknessCheckBox.Enabled = ((!this.UBoltButtonChecked) ? true : false);
            // 300 is used when no splitter distance has been stored.
            supportCreatePartsSelectPanel.PartsSplitContainerSplitterDistance = Application.Parameters.GetInt32("Cmd.Parts.SupportCreatePartsPanel.PartsSplitContainerSplitterDistance", 300);
        }

        public void UpdateParameters()
        {
            // Uses the same keys as AcquireParameters, so the values round-trip between sessions.
            Application.Parameters.set_Boolean("Cmd.Parts.SupportCreatePartsPanel.InsertButtonChecked", this.InsertButtonChecked);
            Application.Parameters.set_Boolean("Cmd.Parts.SupportCreatePartsPanel.UBoltButtonChecked", this.UBoltButtonChecked);
            Application.Parameters.set_Boolean("Cmd.Parts.SupportCreatePartsPanel.UseInsulationThicknessChecked", this.UseInsulationThicknessChecked);
            supportCreatePartsSelectPanel.UpdateParameters();
            Application.Parameters.set_Int32("Cmd.Parts.SupportCreatePartsPanel.PartsSplitContainerSplitterDistance", supportCreatePartsSelectPanel.PartsSplitContainerSplitterDistance);
        }

        private void SetInsertSettingLabel()
        {
            // In auto mode, a fixed text is shown, the symbol image and its name are hidden, and
            // the method returns before building the summary.
            if (arg.IsInsertAutoMode)
            {
                insertSettingLabel.Text = "自動";
                SymbolImage.Visible = false;
                SymbolImageNameLabel.Visible = false;
                return;
            }
            // The summary is built as a prefix, then the type name and the size name (each
            // preceded by a space, and only if its value list exists), then "×" and the count; a
            // count of 4 ends the text with "×4".
            string text = "";
            if (arg.IsAnchorBolt)
            {
                text += "アンカーボルト";
                ValueList valueList = Application.ValueLists["AnchorBoltType"];
                if (valueList != null)
                {
                    text = text + " " + valueList.get_NameOfValue(arg.AnchorBoltType.ToString());
                }
                ValueList valueList2 = Application.ValueLists["InsertSize"];
                if (valueList2 != null)
                {
                    text = text + " " + valueList2.get_NameOfValue(arg.InsertSize.ToString());
                }
                text = text + "×" + arg.InsertCount;
            }
            else
            {
                text += "インサート";
                ValueList valueList3 = Application.ValueLists["InsertType"];
                if (valueList3 != null)
                {
                    text = text + " " + valueList3.get_NameOfValue(arg.InsertType.ToString());
                }
                ValueList valueList4 = Application.ValueLists["InsertSize"];
                if (valueList4 != null)
                {
                    text = text + " " + valueList4.get_NameOfValue(arg.InsertSize.ToString());
                }
                text = text + "×" + arg.InsertCount;
            }
            insertSettingLabel.Text = text;
            SymbolImage.Visible = true;
            // Places the image just to the right of the label's right edge, with a gap of 2 passed
            // through DpiHelper.ToLogical.
            SymbolImage.Location = new Point(insertSettingLabel.Location.X + insertSettingLabel.Width + Application.DpiHelper.ToLogical(2), SymbolImage.Location.Y);
            SupportCommandArg supportCommandArg = arg;
            // The symbol name is derived from the anchor-bolt flag, both type values and the size;
            // it picks the "Shape.InsertSymbol." image and the display name.
            string name = Insert.AcquireSymbolParameter("CmdPanel.Architecture.InsertCreatePanel.Symbol", supportCommandArg.IsAnchorBolt, supportCommandArg.InsertType, supportCommandArg.AnchorBoltType, supportCommandArg.InsertSize);
            Image image = Application.Images.GetOthers(new string[] { "Shape.InsertSymbol." + name }).FirstOrDefault();
            if (image != null)
            {
                // If no image is found, the previously assigned image stays in place.
                SymbolImage.Image = new Bitmap(image);
            }
            string nameOfValue = Application.ValueLists["InsertSymbol"].get_NameOfValue(name);
            // The name label follows the image's right edge; it is hidden with empty text when the
            // value list has no name for the symbol.
            SymbolImageNameLabel.Location = new Point(SymbolImage.Location.X + SymbolImage.Width, SymbolImageNameLabel.Location.Y);
            if (nameOfValue != null)
            {
                SymbolImageNameLabel.Text = nameOfValue;
                SymbolImageNameLabel.Visible = true;
            }
            else
            {
                SymbolImageNameLabel.Text = "";
                SymbolImageNameLabel.Visible = false;
            }
        }

        private void TabControlMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            SupportCreatePartsSelectPanel supportCreatePartsSelectPanel = this.supportCreatePartsSelectPanel;
            TabControl tabControl = tabControlMain;
            // Adding the panel to the new page's Controls moves it out of the page that held it
            // before.
            tabControl.TabPages[tabControl.SelectedIndex].Controls.Add(supportCreatePartsSelectPanel);
            // Records the tab index back into arg, which is the reverse of the cast in
            // AcquireParameters.
            arg.SupportTab = (SupportCommandArg.SupportTabGroup)tabControlMain.SelectedIndex;
            TabControl tabControl2 = tabControlMain;
            TabControl tabControl3 = tabControlMain;
            // The panel receives the page Name, i.e. the value-list Value assigned in the
            // constructor. Sender and e are unused, so the null call from AcquireParameters works.
            supportCreatePartsSelectPanel.SetSupportPartsGroup(tabControl3.TabPages[tabControl2.SelectedIndex].Name);
        }

        private void InsertSelectButton_ButtonClick(object sender, EventArgs e)
        {
            // The sub-dialog edits arg directly; the summary label is refreshed only when it
            // returns OK.
            if (Application.ModalDialog.Show(new SupportCreatePartsInsertSelectDialog(arg, parameterSetting), this) == DialogResult.OK)
            {
                SetInsertSettingLabel();
            }
        }

        private void UBoltSettingButton_ButtonClick(object sender, EventArgs e)
        {
            SupportCreateUBoltDialog supportCreateUBoltDialog = new SupportCreateUBoltDialog(arg);
            // Positions the U-bolt dialog as a drop-down relative to the button's screen
            // rectangle; its result is ignored and no label is refreshed.
            supportCreateUBoltDialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(RectangleToScreen(uBoltSettingButton.Bounds), supportCreateUBoltDialog.Size);
            Application.ModalDialog.Show(supportCreateUBoltDialog, this);
        }

        private void SettingButton_ButtonClick(object sender, EventArgs e)
        {
            Application.ShowOptionSettingsDialog("標準支持・耐震支持", "支持間隔");
            // Keeps this form referenced until the options dialog call has returned.
            GC.KeepAlive(this);
        }

        private void SupportCreatePartsSelectPanelDoubleClick(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so a double-click runs the same OK
            // path in OnFormClosing as the OK button.
            base.DialogResult = DialogResult.OK;
        }

        private void UBoltButton_CheckedChange(object sender, EventArgs e)
        {
            // Same enable rule as in AcquireParameters: insulation thickness is available only
            // while U-bolt creation is unchecked.
            useInsulationThicknessCheckBox.Enabled = ((!this.UBoltButtonChecked) ? true : false);
        }
    }
}
