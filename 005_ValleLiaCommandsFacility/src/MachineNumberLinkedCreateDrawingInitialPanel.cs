/*
 * Provides a settings panel where the user picks a mark shape, its size values, a row count and
 * two row-delimiter values, and moves them in and out of local settings data. The constructor
 * fills the size drop-downs and the two lists. It stacks the size boxes so that all shapes share
 * two screen positions, then shrinks the group box. Choosing a mark type shows only that shape's
 * boxes. A row count above one enables a button that opens a drop-down delimiter dialog, and that
 * dialog's changes are written back into the shared rowDelimiter array. ImportSettings and
 * ExportSettings use the same settings keys, and ImportSettings re-runs the visibility update
 * after loading.
 */
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ControlPaint = ValleLia.Forms.ControlPaint;
using ValueType = ValleLia.Forms.Controls.ValueType;
using Container = System.ComponentModel.Container;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Implements ILocalSettingsPanel, so a local settings dialog drives it through ImportSettings,
    /// ExportSettings, UpdatePanel and OnActionMessage.
    /// </summary>
    public class MachineNumberLinkedCreateDrawingInitialPanel : UserControl, ILocalSettingsPanel
    {
        private FlatButton flatButtonRowDlg;

        private ValueBox comboBoxRowCount;

        private FlatComboBox comboBoxMarkType;

        private ValueBox valueBoxDiameterCircle;

        private ValueBox valueBoxWidthEllipse;

        private ValueBox valueBoxHeightEllipse;

        private ValueBox valueBoxWidthCapsule;

        private ValueBox valueBoxHeightCapsule;

        private ValueBox valueBoxHeightCube;

        private ValueBox valueBoxWidthCube;

        private ValueBox valueBoxDiameterHexagonal;

        private GroupBox groupBox1;

        private Container components;

        /// <summary>
        /// Holds two delimiter values: index 0 for the first row, index 1 for the second. It is
        /// filled by ImportSettings, the indexer setter or the delimiter dialog.
        /// </summary>
        private int[] rowDelimiter;

        /// <summary>
        /// Set only by UpdatePanel.
        /// </summary>
        private ILocalSettingsDialog parentDialog;

        public MachineNumberLinkedCreateDrawingInitialPanel()
        {
            // This flag becomes true only after every setup step finishes; if any step throws, the
            // finally block disposes the base control before the exception leaves the constructor.
            bool weh = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "機器番号";
                // The do-while runs for 6 through 30 inclusive, so every size box gets the same 25
                // preset entries.
                int index = 6;
                do
                {
                    valueBoxDiameterCircle.Items.Add(index);
                    valueBoxHeightEllipse.Items.Add(index);
                    valueBoxWidthEllipse.Items.Add(index);
                    valueBoxHeightCapsule.Items.Add(index);
                    valueBoxWidthCapsule.Items.Add(index);
                    valueBoxWidthCube.Items.Add(index);
                    valueBoxHeightCube.Items.Add(index);
                    valueBoxDiameterHexagonal.Items.Add(index);
                    index++;
                }
                while (index <= 30);
                // Selected index 0, 1 or 2 stands for one, two or three rows; RowCount adds one to
                // the index.
                comboBoxRowCount.Items.AddRange(new string[] { "１段", "２段", "３段" });
                string valueListName = "MachineNumberLinkedMarkType";
                // Mark type names come from the value list in its order, and the selected position
                // is what MarkType passes to GetMarkType.
                foreach (ValueListItem item in ValleLia.Application.ValueLists[valueListName])
                {
                    comboBoxMarkType.Items.Add(item.Name);
                }
                rowDelimiter = new int[2];
                // Height boxes copy the ellipse-width box's position before that box itself moves
                // at the last assignment. Reordering the lines would put the height boxes on the
                // circle position too. After this block, every width or diameter box sits on the
                // circle box's spot and every height box sits on the old ellipse-width spot.
                valueBoxHeightEllipse.Location = valueBoxWidthEllipse.Location;
                valueBoxWidthCapsule.Location = valueBoxDiameterCircle.Location;
                valueBoxHeightCapsule.Location = valueBoxWidthEllipse.Location;
                valueBoxWidthCube.Location = valueBoxDiameterCircle.Location;
                valueBoxHeightCube.Location = valueBoxWidthEllipse.Location;
                valueBoxDiameterHexagonal.Location = valueBoxDiameterCircle.Location;
                valueBoxWidthEllipse.Location = valueBoxDiameterCircle.Location;
                // Because six of the boxes now overlap others, their heights are removed from the
                // group box. For example, a 200-high group box with six 22-high boxes becomes 200
                // - 132 = 68.
                int height = ((groupBox1.Height - valueBoxHeightEllipse.Height) - valueBoxWidthCapsule.Height) - valueBoxHeightCapsule.Height - valueBoxWidthCube.Height - valueBoxHeightCube.Height - valueBoxDiameterHexagonal.Height;
                groupBox1.Height = height;
                // Keeps this instance reachable until setup has completed.
                GC.KeepAlive(this);
                weh = true;
            }
            finally
            {
                if (!weh)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The null check skips disposal when no component container was created.
        /// </summary>
        private void DisposeComponents()
        {
            Container container = components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When disposing, the base control is still disposed in the finally block even if
        /// disposing the container throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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

        /// <summary>
        /// Creates every child control and applies sizes and positions from the resource manager.
        /// It wires the button click, row-count change and mark-type change handlers, and suspends
        /// layout so that all additions are laid out once.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MachineNumberLinkedCreateDrawingInitialPanel));
            flatButtonRowDlg = new FlatButton();
            comboBoxRowCount = new ValueBox();
            comboBoxMarkType = new FlatComboBox();
            valueBoxDiameterCircle = new ValueBox();
            valueBoxWidthEllipse = new ValueBox();
            valueBoxHeightEllipse = new ValueBox();
            valueBoxWidthCapsule = new ValueBox();
            valueBoxHeightCapsule = new ValueBox();
            valueBoxHeightCube = new ValueBox();
            valueBoxWidthCube = new ValueBox();
            valueBoxDiameterHexagonal = new ValueBox();
            groupBox1 = new GroupBox();
            groupBox1.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(flatButtonRowDlg, "flatButtonRowDlg");
            flatButtonRowDlg.DropDownButton = true;
            flatButtonRowDlg.FlatStyle = false;
            flatButtonRowDlg.Name = "flatButtonRowDlg";
            flatButtonRowDlg.ButtonClick += new EventHandler(FlatButtonRowDlg_Click);
            resources.ApplyResources(comboBoxRowCount, "comboBoxRowCount");
            comboBoxRowCount.DropDownMaximumHeight = 200;
            comboBoxRowCount.ItemHeight = 11;
            comboBoxRowCount.Name = "comboBoxRowCount";
            comboBoxRowCount.Style = ValueBoxStyle.DropDownList;
            comboBoxRowCount.ValueType = ValueType.Int;
            comboBoxRowCount.SelectedIndexChanged += new EventHandler(ComboBoxRowCount_SelectedIndexChanged);
            resources.ApplyResources(comboBoxMarkType, "comboBoxMarkType");
            comboBoxMarkType.ButtonBreakCount = 5;
            comboBoxMarkType.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList | FlatComboBox.DropDownStyleFlags.ItemImage;
            comboBoxMarkType.FlatStyle = false;
            comboBoxMarkType.ItemImageKeyArray = new string[] { "Cmd.Facility.MachineNumberCreatePanel.Circle", "Cmd.Facility.MachineNumberCreatePanel.Ellipse", "Cmd.Facility.MachineNumberCreatePanel.Capsule", "Cmd.Facility.MachineNumberCreatePanel.Polygon4", "Cmd.Facility.MachineNumberCreatePanel.Polygon6" };
            comboBoxMarkType.ItemWidth = 70;
            comboBoxMarkType.Name = "comboBoxMarkType";
            comboBoxMarkType.Selected = 0;
            comboBoxMarkType.ShowImage = true;
            comboBoxMarkType.SelectedChanged += new EventHandler(ComboBoxMarkType_SelectedChanged);
            resources.ApplyResources(valueBoxDiameterCircle, "valueBoxDiameterCircle");
            valueBoxDiameterCircle.Name = "valueBoxDiameterCircle";
            valueBoxDiameterCircle.Style = ValueBoxStyle.DropDown;
            valueBoxDiameterCircle.ValueType = ValueType.Double;
            resources.ApplyResources(valueBoxWidthEllipse, "valueBoxWidthEllipse");
            valueBoxWidthEllipse.Name = "valueBoxWidthEllipse";
            valueBoxWidthEllipse.Style = ValueBoxStyle.DropDown;
            valueBoxWidthEllipse.ValueType = ValueType.Double;
            resources.ApplyResources(valueBoxHeightEllipse, "valueBoxHeightEllipse");
            valueBoxHeightEllipse.Name = "valueBoxHeightEllipse";
            valueBoxHeightEllipse.Style = ValueBoxStyle.DropDown;
            valueBoxHeightEllipse.ValueType = ValueType.Double;
            resources.ApplyResources(valueBoxWidthCapsule, "valueBoxWidthCapsule");
            valueBoxWidthCapsule.Name = "valueBoxWidthCapsule";
            valueBoxWidthCapsule.Style = ValueBoxStyle.DropDown;
            valueBoxWidthCapsule.ValueType = ValueType.Double;
            resources.ApplyResources(valueBoxHeightCapsule, "valueBoxHeightCapsule");
            valueBoxHeightCapsule.Name = "valueBoxHeightCapsule";
            valueBoxHeightCapsule.Style = ValueBoxStyle.DropDown;
            valueBoxHeightCapsule.ValueType = ValueType.Double;
            resources.ApplyResources(valueBoxHeightCube, "valueBoxHeightCube");
            valueBoxHeightCube.Name = "valueBoxHeightCube";
            valueBoxHeightCube.Style = ValueBoxStyle.DropDown;
            valueBoxHeightCube.ValueType = ValueType.Double;
            resources.ApplyResources(valueBoxWidthCube, "valueBoxWidthCube");
            valueBoxWidthCube.Name = "valueBoxWidthCube";
            valueBoxWidthCube.Style = ValueBoxStyle.DropDown;
            valueBoxWidthCube.ValueType = ValueType.Double;
            resources.ApplyResources(valueBoxDiameterHexagonal, "valueBoxDiameterHexagonal");
            valueBoxDiameterHexagonal.Name = "valueBoxDiameterHexagonal";
            valueBoxDiameterHexagonal.Style = ValueBoxStyle.DropDown;
            valueBoxDiameterHexagonal.ValueType = ValueType.Double;
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(comboBoxMarkType);
            groupBox1.Controls.Add(valueBoxDiameterHexagonal);
            groupBox1.Controls.Add(comboBoxRowCount);
            groupBox1.Controls.Add(valueBoxHeightCube);
            groupBox1.Controls.Add(flatButtonRowDlg);
            groupBox1.Controls.Add(valueBoxWidthCube);
            groupBox1.Controls.Add(valueBoxDiameterCircle);
            groupBox1.Controls.Add(valueBoxHeightCapsule);
            groupBox1.Controls.Add(valueBoxWidthEllipse);
            groupBox1.Controls.Add(valueBoxWidthCapsule);
            groupBox1.Controls.Add(valueBoxHeightEllipse);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(groupBox1);
            Name = "MachineNumberLinkedCreateDrawingInitialPanel";
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Maps the selected list position to a mark type through GetMarkType; the visibility
        /// handler compares against this value.
        /// </summary>
        public MachineNumberLinked.MarkTypes MarkType
        {
            get
            {
                MachineNumberLinked.MarkTypes markType = MachineNumberLinked.GetMarkType(comboBoxMarkType.Selected);
                GC.KeepAlive(this);
                return markType;
            }
        }

        /// <summary>
        /// The raw selected position in the mark type list, which ImportSettings and ExportSettings
        /// also use.
        /// </summary>
        public int MarkTypeIndex
        {
            get
            {
                int selected = comboBoxMarkType.Selected;
                GC.KeepAlive(this);
                return selected;
            }
            set
            {
                comboBoxMarkType.Selected = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Each size property passes straight through to its box. Hidden boxes keep their values,
        /// so the sizes of every shape survive a change of mark type and are all exported.
        /// </summary>
        public double MarkDiameterCircle
        {
            get
            {
                double valueDouble = valueBoxDiameterCircle.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxDiameterCircle.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarkDiameterHexagonal
        {
            get
            {
                double valueDouble = valueBoxDiameterHexagonal.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxDiameterHexagonal.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarkWidthEllipse
        {
            get
            {
                double valueDouble = valueBoxWidthEllipse.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxWidthEllipse.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarkWidthCapsule
        {
            get
            {
                double valueDouble = valueBoxWidthCapsule.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxWidthCapsule.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarkWidthCube
        {
            get
            {
                double valueDouble = valueBoxWidthCube.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxWidthCube.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarkHeightEllipse
        {
            get
            {
                double valueDouble = valueBoxHeightEllipse.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxHeightEllipse.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarkHeightCapsule
        {
            get
            {
                double valueDouble = valueBoxHeightCapsule.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxHeightCapsule.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarkHeightCube
        {
            get
            {
                double valueDouble = valueBoxHeightCube.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                valueBoxHeightCube.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The zero-based selection in the row-count list, the same value ExportSettings stores.
        /// </summary>
        public int RowCountIndex
        {
            get
            {
                int selectedIndex = comboBoxRowCount.SelectedIndex;
                GC.KeepAlive(this);
                return selectedIndex;
            }
            set
            {
                comboBoxRowCount.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Converts the selection to a count: index 2 gives 3 rows, and a negative index (no
        /// selection) falls back to 1.
        /// </summary>
        public int RowCount
        {
            get
            {
                int i = !(comboBoxRowCount.SelectedIndex < 0) ? comboBoxRowCount.SelectedIndex + 1 : 1;
                GC.KeepAlive(this);
                return i;
            }
        }

        /// <summary>
        /// Exposes rowDelimiter by position. The getter returns 1 for any index outside 0 or 1.
        /// </summary>
        [IndexerName("RowDelimiter")]
        public int this[int index]
        {
            get
            {
                if (index >= 0)
                {
                    int[] ints = rowDelimiter;
                    if (index < ints.Length)
                    {
                        return ints[index];
                    }
                }
                return 1;
            }
            set
            {
                // The setter accepts a value only when the matching value list exists and contains
                // the value's text. For example, this[0] = 3 is stored only if "3" is in the
                // first-row list; otherwise the call does nothing.
                if (index >= 0 && index < rowDelimiter.Length)
                {
                    string str;
                    ValueLists valueList = ValleLia.Application.ValueLists;
                    if (index != 0)
                    {
                        if (index != 1)
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                        else
                        {
                            str = "MachineNumberSecondRow";
                        }
                    }
                    else
                    {
                        str = "MachineNumberFirstRow";
                    }
                    if (valueList.Contains(str) && valueList[str].ContainsValue(value.ToString()))
                    {
                        rowDelimiter[index] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Missing keys fall back to these defaults: mark type 0, diameters and heights 10, widths
        /// 20, row-count index 1 (two rows) and both delimiters 1. The delimiters go straight into
        /// the array without the indexer's value-list check.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            comboBoxMarkType.Selected = data.DatabaseSettings.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.MarkType", 0);
            valueBoxDiameterCircle.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CircleDiameter", 10);
            valueBoxDiameterHexagonal.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.HexagonalDiameter", 10);
            valueBoxHeightEllipse.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.EllipseHeight", 10);
            valueBoxHeightCapsule.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleHeight", 10);
            valueBoxHeightCube.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CubeHeight", 10);
            valueBoxWidthEllipse.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.EllipseWidth", 20);
            valueBoxWidthCapsule.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleWidth", 20);
            valueBoxWidthCube.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CubeWidth", 20);
            comboBoxRowCount.SelectedIndex = data.DatabaseSettings.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.RowCount", 1);
            rowDelimiter[0] = data.DatabaseSettings.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter1st", 1);
            rowDelimiter[1] = data.DatabaseSettings.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter2nd", 1);
            // Runs the visibility handler directly so that the shown size boxes match the loaded
            // mark type.
            ComboBoxMarkType_SelectedChanged(null, null);
        }

        /// <summary>
        /// Writes the same keys that ImportSettings reads, storing the row count as its list index
        /// so that a later import restores the same selection.
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            data.DatabaseSettings.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.MarkType", comboBoxMarkType.Selected);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CircleDiameter", valueBoxDiameterCircle.ValueDouble);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.EllipseHeight", valueBoxHeightEllipse.ValueDouble);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.EllipseWidth", valueBoxWidthEllipse.ValueDouble);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleHeight", valueBoxHeightCapsule.ValueDouble);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleWidth", valueBoxWidthCapsule.ValueDouble);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CubeWidth", valueBoxWidthCube.ValueDouble);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CubeHeight", valueBoxHeightCube.ValueDouble);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.HexagonalDiameter", valueBoxDiameterHexagonal.ValueDouble);
            data.DatabaseSettings.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.RowCount", comboBoxRowCount.SelectedIndex);
            data.DatabaseSettings.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter1st", rowDelimiter[0]);
            data.DatabaseSettings.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter2nd", rowDelimiter[1]);
            GC.KeepAlive(this);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            parentDialog = dialog;
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Each box is visible only when MarkType equals its shape. Circle and hexagonal show one
        /// diameter box, while ellipse, capsule and cube show a width and a height box. Because the
        /// boxes share positions, hiding the rest leaves one box per position on screen.
        /// </summary>
        private void ComboBoxMarkType_SelectedChanged(object sender, EventArgs e)
        {
            ValueBox valueBox = valueBoxDiameterCircle;
            byte isCircle = (MarkType == MachineNumberLinked.MarkTypes.Circle ? (byte)1 : (byte)0);
            valueBox.Visible = isCircle != 0;
            ValueBox valueBox1 = valueBoxHeightEllipse;
            byte isEllipse = (MarkType == MachineNumberLinked.MarkTypes.Ellipse ? (byte)1 : (byte)0);
            valueBox1.Visible = isEllipse != 0;
            ValueBox valueBox2 = valueBoxWidthEllipse;
            byte showEllipseWidth = (MarkType == MachineNumberLinked.MarkTypes.Ellipse ? (byte)1 : (byte)0);
            valueBox2.Visible = showEllipseWidth != 0;
            ValueBox valueBox3 = valueBoxHeightCapsule;
            byte isCapsule = (MarkType == MachineNumberLinked.MarkTypes.Capsule ? (byte)1 : (byte)0);
            valueBox3.Visible = isCapsule != 0;
            ValueBox valueBox4 = valueBoxWidthCapsule;
            byte showCapsuleWidth = (MarkType == MachineNumberLinked.MarkTypes.Capsule ? (byte)1 : (byte)0);
            valueBox4.Visible = showCapsuleWidth != 0;
            ValueBox valueBox5 = valueBoxWidthCube;
            byte isCube = (MarkType == MachineNumberLinked.MarkTypes.Cube ? (byte)1 : (byte)0);
            valueBox5.Visible = isCube != 0;
            ValueBox valueBox6 = valueBoxHeightCube;
            byte showCubeHeight = (MarkType == MachineNumberLinked.MarkTypes.Cube ? (byte)1 : (byte)0);
            valueBox6.Visible = showCubeHeight != 0;
            ValueBox valueBox7 = valueBoxDiameterHexagonal;
            byte isHexagonal = (MarkType == MachineNumberLinked.MarkTypes.Hexagonal ? (byte)1 : (byte)0);
            valueBox7.Visible = isHexagonal != 0;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A new dialog is built on every click. The button's bounds are relative to groupBox1, its
        /// parent, so they are converted to screen coordinates through groupBox1 before being used
        /// to place the dialog as a drop-down.
        /// </summary>
        private void FlatButtonRowDlg_Click(object sender, EventArgs e)
        {
            MachineNumberLinkedDelimiterDialog delimiterDialog = new MachineNumberLinkedDelimiterDialog();
            Size sz = delimiterDialog.Size;
            Rectangle bx = groupBox1.RectangleToScreen(flatButtonRowDlg.Bounds);
            delimiterDialog.Bounds = ControlPaint.GetDropDownBounds(bx, sz);
            // The second delimiter can be edited only when three rows are selected.
            bool bSecondRow = RowCount == 3;
            delimiterDialog.EnableSecondRow(bSecondRow);
            // The stored delimiters are narrowed to ushort for the dialog.
            delimiterDialog.FirstRow = (ushort)rowDelimiter[0];
            delimiterDialog.SecondRow = (ushort)rowDelimiter[1];
            delimiterDialog.DialogChanged += new EventHandler(Dialog_Changed);
            delimiterDialog.Show(this);
        }

        /// <summary>
        /// The delimiter button is enabled only for two or three rows, since one row has no
        /// delimiter.
        /// </summary>
        private void ComboBoxRowCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte hasRows = (RowCount > 1 ? (byte)1 : (byte)0);
            flatButtonRowDlg.Enabled = hasRows != 0;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies both dialog values into rowDelimiter directly, without the indexer's value-list
        /// check, and ignores any sender that is not the delimiter dialog.
        /// </summary>
        public void Dialog_Changed(object sender, EventArgs e)
        {
            MachineNumberLinkedDelimiterDialog machineNumberLinkedDelimiterDialog = sender as MachineNumberLinkedDelimiterDialog;
            if (machineNumberLinkedDelimiterDialog != null)
            {
                int item = machineNumberLinkedDelimiterDialog.FirstRow;
                rowDelimiter[0] = item;
                item = machineNumberLinkedDelimiterDialog.SecondRow;
                rowDelimiter[1] = item;
                GC.KeepAlive(this);
            }
        }
    }
}
