using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// The export settings dialog of RevitExport: the target kinds of entity, what part of the
    /// model is written (all, the floors ticked, a viewport or the selection), external references,
    /// CG colours, the divide level and micro faces, with the command's extension panel and, in
    /// debug mode, its debug panel below. GetSettings writes the controls back to the settings.
    /// </summary>
    public class RevitExportSettingsDialog : Form
    {
        private readonly bool debug;
        private Label fileNameLabel;
        private FlowLayoutPanel targetPanel;
        private RadioButton radioModelAll;
        private RadioButton radioFloor;
        private RadioButton radioViewport;
        private RadioButton radioSelectEntity;
        private CheckedListBox floorList;
        private ComboBox viewportComboBox;
        private CheckBox checkExternal;
        private CheckBox checkCGColor;
        private CheckBox checkMicroFace;
        private NumericUpDown divideLevel;
        private FlowLayoutPanel mainPanel;
        private Button okButton;
        private Button cancelButton;
        private IRevitExportSettingsExPanel exPanel;
        private IRevitExportSettingsExDebugPanel exDebugPanel;
        private List<Viewport> viewports = new List<Viewport>();
        private List<Tuple<string, CheckBox>> targetCheckBoxes = new List<Tuple<string, CheckBox>>();

        public RevitExportSettingsDialog(bool debug)
        {
            this.debug = debug;
            this.Text = "Revit専用レブロリンク形式の書き出し";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            this.mainPanel = new FlowLayoutPanel();
            this.mainPanel.FlowDirection = FlowDirection.TopDown;
            this.mainPanel.WrapContents = false;
            this.mainPanel.AutoSize = true;
            this.mainPanel.Padding = new Padding(8);
            this.Controls.Add(this.mainPanel);

            this.fileNameLabel = new Label();
            this.fileNameLabel.AutoSize = true;
            this.mainPanel.Controls.Add(this.fileNameLabel);

            GroupBox targetGroup = NewGroup("対象データ");
            this.targetPanel = new FlowLayoutPanel();
            this.targetPanel.AutoSize = true;
            this.targetPanel.MaximumSize = new Size(420, 0);
            targetGroup.Controls.Add(this.targetPanel);

            GroupBox rangeGroup = NewGroup("書き出し範囲");
            FlowLayoutPanel rangePanel = new FlowLayoutPanel();
            rangePanel.FlowDirection = FlowDirection.TopDown;
            rangePanel.AutoSize = true;
            this.radioModelAll = NewRadio("モデル全体");
            this.radioFloor = NewRadio("しきり");
            this.floorList = new CheckedListBox();
            this.floorList.Size = new Size(380, 80);
            this.floorList.CheckOnClick = true;
            this.radioViewport = NewRadio("ビューポート");
            this.viewportComboBox = new ComboBox();
            this.viewportComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.viewportComboBox.Width = 380;
            this.radioSelectEntity = NewRadio("選択データ");
            rangePanel.Controls.AddRange(new Control[] { this.radioModelAll, this.radioFloor, this.floorList, this.radioViewport, this.viewportComboBox, this.radioSelectEntity });
            rangeGroup.Controls.Add(rangePanel);
            EventHandler rangeChanged = delegate { this.UpdateRangeControls(); };
            this.radioModelAll.CheckedChanged += rangeChanged;
            this.radioFloor.CheckedChanged += rangeChanged;
            this.radioViewport.CheckedChanged += rangeChanged;
            this.radioSelectEntity.CheckedChanged += rangeChanged;

            GroupBox optionGroup = NewGroup("オプション");
            FlowLayoutPanel optionPanel = new FlowLayoutPanel();
            optionPanel.FlowDirection = FlowDirection.TopDown;
            optionPanel.AutoSize = true;
            this.checkExternal = NewCheck("外部参照を含める");
            this.checkCGColor = NewCheck("CGカラーで書き出す");
            this.checkMicroFace = NewCheck("微小面を保存する");
            FlowLayoutPanel dividePanel = new FlowLayoutPanel();
            dividePanel.AutoSize = true;
            Label divideLabel = new Label();
            divideLabel.Text = "分割レベル";
            divideLabel.AutoSize = true;
            divideLabel.Margin = new Padding(3, 6, 3, 3);
            this.divideLevel = new NumericUpDown();
            this.divideLevel.Minimum = 0;
            this.divideLevel.Maximum = 10;
            this.divideLevel.Width = 60;
            dividePanel.Controls.Add(divideLabel);
            dividePanel.Controls.Add(this.divideLevel);
            optionPanel.Controls.AddRange(new Control[] { this.checkExternal, this.checkCGColor, this.checkMicroFace, dividePanel });
            optionGroup.Controls.Add(optionPanel);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Width = 420;
            this.cancelButton = new Button();
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.okButton = new Button();
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.OkButton_Click);
            buttons.Controls.Add(this.cancelButton);
            buttons.Controls.Add(this.okButton);
            this.mainPanel.Controls.Add(buttons);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
        }

        private GroupBox NewGroup(string text)
        {
            GroupBox group = new GroupBox();
            group.Text = text;
            group.AutoSize = true;
            group.MinimumSize = new Size(420, 0);
            this.mainPanel.Controls.Add(group);
            return group;
        }

        private static RadioButton NewRadio(string text)
        {
            RadioButton radio = new RadioButton();
            radio.Text = text;
            radio.AutoSize = true;
            return radio;
        }

        private static CheckBox NewCheck(string text)
        {
            CheckBox check = new CheckBox();
            check.Text = text;
            check.AutoSize = true;
            return check;
        }

        private void UpdateRangeControls()
        {
            this.floorList.Enabled = this.radioFloor.Checked;
            this.viewportComboBox.Enabled = this.radioViewport.Checked;
        }

        /// <summary>Adds the command's own settings panel; it is set up with this dialog.</summary>
        public void AddExSettingPanel(Command ownerCommand, IRevitExportSettingsExPanel panel)
        {
            this.exPanel = panel;
            AddPanelControl(panel as Control);
            panel.InitializeSettingsDialog(ownerCommand, this);
        }

        /// <summary>Adds the command's debug panel; it is shown in debug mode only.</summary>
        public void AddExDebugSettingPanel(IRevitExportSettingsExDebugPanel panel)
        {
            this.exDebugPanel = panel;
            if (this.debug)
            {
                AddPanelControl(panel as Control);
            }
        }

        private void AddPanelControl(Control control)
        {
            if (control == null)
                return;
            // Above the OK/Cancel row, which is the last control.
            this.mainPanel.Controls.Add(control);
            this.mainPanel.Controls.SetChildIndex(control, this.mainPanel.Controls.Count - 2);
        }

        public void SetFileNameLabel(string fileName)
        {
            this.fileNameLabel.Text = fileName;
        }

        public void SetSettings(RevitExportSettings exportSettings)
        {
            if (string.IsNullOrEmpty(this.fileNameLabel.Text) && !string.IsNullOrEmpty(exportSettings.FileName))
            {
                this.fileNameLabel.Text = System.IO.Path.GetFileName(exportSettings.FileName);
            }

            this.targetPanel.Controls.Clear();
            this.targetCheckBoxes.Clear();
            int rowCount = 0;
            Dictionary<string, bool> targetTypes = exportSettings.GetTargetEntityTypes();
            foreach (Tuple<string, string, bool> item in exportSettings.GetTargetEntityCheckBoxies(ref rowCount))
            {
                CheckBox check = NewCheck(item.Item2);
                bool isChecked;
                check.Checked = targetTypes.TryGetValue(item.Item1, out isChecked) ? isChecked : item.Item3;
                this.targetPanel.Controls.Add(check);
                this.targetCheckBoxes.Add(new Tuple<string, CheckBox>(item.Item1, check));
            }

            this.floorList.Items.Clear();
            FloorHeightSetting floorHeightSetting = exportSettings.GetFloorHeightSetting();
            if (floorHeightSetting != null)
            {
                for (int i = 0; i < floorHeightSetting.FloorCount; i++)
                {
                    string floorName = floorHeightSetting.FloorName[i];
                    this.floorList.Items.Add(floorName, exportSettings.SelectFloorNames.Contains(floorName));
                }
            }

            this.viewports = new List<Viewport>(exportSettings.Viewports);
            this.viewportComboBox.Items.Clear();
            foreach (Viewport viewport in this.viewports)
            {
                this.viewportComboBox.Items.Add(viewport.Name ?? "");
            }
            int viewportIndex = this.viewports.IndexOf(exportSettings.SelectViewport);
            if (viewportIndex < 0 && this.viewports.Count != 0)
                viewportIndex = 0;
            this.viewportComboBox.SelectedIndex = viewportIndex;

            this.radioViewport.Enabled = this.viewports.Count != 0;
            this.radioSelectEntity.Enabled = exportSettings.SelectEntity != null;
            switch (exportSettings.SelectType)
            {
                case RevitExportSettings.SelectTypes.Floor:
                    this.radioFloor.Checked = true;
                    break;
                case RevitExportSettings.SelectTypes.Viewport:
                    (this.radioViewport.Enabled ? this.radioViewport : this.radioModelAll).Checked = true;
                    break;
                case RevitExportSettings.SelectTypes.SelectEntity:
                    (this.radioSelectEntity.Enabled ? this.radioSelectEntity : this.radioModelAll).Checked = true;
                    break;
                default:
                    this.radioModelAll.Checked = true;
                    break;
            }
            this.UpdateRangeControls();

            this.checkExternal.Checked = exportSettings.EnableExternal;
            this.checkCGColor.Checked = exportSettings.EnableCGColor;
            this.checkMicroFace.Checked = exportSettings.EnableSaveMicroFace;
            this.divideLevel.Value = System.Math.Max(this.divideLevel.Minimum, System.Math.Min(this.divideLevel.Maximum, exportSettings.DivideLevel));

            if (this.exPanel != null)
                this.exPanel.SetSettings(exportSettings);
            if (this.exDebugPanel != null && this.debug)
                this.exDebugPanel.UpdateParameters("", exportSettings.DebugSettings);
        }

        public void GetSettings(RevitExportSettings exportSettings)
        {
            Dictionary<string, bool> targetTypes = new Dictionary<string, bool>();
            foreach (Tuple<string, CheckBox> item in this.targetCheckBoxes)
            {
                targetTypes[item.Item1] = item.Item2.Checked;
            }
            exportSettings.SetTargetEntityTypes(targetTypes);

            if (this.radioFloor.Checked)
                exportSettings.SelectType = RevitExportSettings.SelectTypes.Floor;
            else if (this.radioViewport.Checked)
                exportSettings.SelectType = RevitExportSettings.SelectTypes.Viewport;
            else if (this.radioSelectEntity.Checked)
                exportSettings.SelectType = RevitExportSettings.SelectTypes.SelectEntity;
            else
                exportSettings.SelectType = RevitExportSettings.SelectTypes.ModelAll;

            exportSettings.SelectFloorNames.Clear();
            foreach (object floorName in this.floorList.CheckedItems)
            {
                exportSettings.SelectFloorNames.Add((string)floorName);
            }
            if (0 <= this.viewportComboBox.SelectedIndex && this.viewportComboBox.SelectedIndex < this.viewports.Count)
            {
                exportSettings.SelectViewport = this.viewports[this.viewportComboBox.SelectedIndex];
            }

            exportSettings.EnableExternal = this.checkExternal.Checked;
            exportSettings.EnableCGColor = this.checkCGColor.Checked;
            exportSettings.EnableSaveMicroFace = this.checkMicroFace.Checked;
            exportSettings.DivideLevel = (int)this.divideLevel.Value;

            if (this.exPanel != null)
                this.exPanel.GetSettings(exportSettings);
            if (this.exDebugPanel != null && this.debug)
                this.exDebugPanel.AcquireParameters("", exportSettings.DebugSettings);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (this.exPanel != null)
            {
                string invalidMessage = "";
                if (!this.exPanel.IsValid(ref invalidMessage))
                {
                    if (!string.IsNullOrEmpty(invalidMessage))
                        MessageBox.Show(this, invalidMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
