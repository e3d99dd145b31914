/*
 * A WinForms panel for editing a mark's shape and size, its row count and its alignment margin,
 * which it keeps in step with two owning panels. The constructor builds the controls and fills the
 * drop-down lists. InitializePanel then loads values from the create panel and the method panel.
 * After that, the started flag lets the change handlers write shape, size and row edits back to
 * the create panel. Alignment and margin edits go to the method panel without that flag. The row
 * button opens a delimiter dialog below itself, and its changes are forwarded to the create panel.
 */
namespace ValleLia.Commands.Facility
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using ValleLia.Tools;
	using ValleLia.Math;
	using ValleLia.Forms;
	using static ValleLia.Application;
	using Rectangle = System.Drawing.Rectangle;

	public class MachineNumberLinkedCreateContextPanel : UserControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		/// <summary>
		/// The selected index (0 to 4) is mapped to MarkTypes by position in the MarkType getter,
		/// so the image keys set in InitializeComponent must keep the same order.
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox comboBoxMarkType;
		private ValleLia.Forms.Controls.ValueBox comboBoxDiameterCircle;
		private ValleLia.Forms.Controls.ValueBox comboBoxHeightEllipse;
		private ValleLia.Forms.Controls.ValueBox comboBoxWidthEllipse;
		private ValleLia.Forms.Controls.ValueBox comboBoxHeightCapsule;
		private ValleLia.Forms.Controls.ValueBox comboBoxWidthCapsule;
		private ValleLia.Forms.Controls.ValueBox comboBoxWidthCube;
		private ValleLia.Forms.Controls.ValueBox comboBoxHeightCube;
		private ValleLia.Forms.Controls.ValueBox comboBoxDiameterHexagonal;
		private Label labelDiameterHexagonal;
		private Label labelDiameterCircle;
		private ValleLia.Forms.Controls.ValueBox comboBoxRowCount;
		private ValleLia.Forms.Controls.FlatButton flatButtonRowDlg;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxMargin;
		private CheckBox checkBoxAlignment;

		public enum MarkTypes
		{
			Circle,
			Ellipse,
			Capsule,
			Cube,
			Hexagonal
		}

		private System.ComponentModel.Container components = null;
		private MachineNumberLinkedCreatePanel panel;
		private MachineNumberLinkedMethodPanel panelMethod;
		/// <summary>
		/// Stays false until InitializePanel finishes. comboBox_TextChanged writes all eight sizes
		/// at once, so without this gate the first load assignment would push boxes that are not
		/// loaded yet into the panel, overwriting its stored sizes.
		/// </summary>
		private bool started;

		public MachineNumberLinkedCreateContextPanel(MachineNumberLinkedCreatePanel panel, MachineNumberLinkedMethodPanel panelMethod)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "機器番号";

			this.started = false;
			this.panel = panel;
			this.panelMethod = panelMethod;

			// Adds the integers 6 through 30 (25 entries) as presets to each size box; these boxes
			// allow editing, so other values can also be typed.
			for (int i = 6; i <= 30; i++) {
				this.comboBoxDiameterCircle.Items.Add(i);
				this.comboBoxHeightEllipse.Items.Add(i);
				this.comboBoxWidthEllipse.Items.Add(i);
				this.comboBoxHeightCapsule.Items.Add(i);
				this.comboBoxWidthCapsule.Items.Add(i);
				this.comboBoxWidthCube.Items.Add(i);
				this.comboBoxHeightCube.Items.Add(i);
				this.comboBoxDiameterHexagonal.Items.Add(i);
			}
			this.comboBoxRowCount.Items.AddRange(new string[] { "１段", "２段", "３段" });
			// Runs after the items are added, because it sets comboBoxRowCount.SelectedIndex,
			// which needs those three entries.
			this.InitializePanel();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineNumberLinkedCreateContextPanel));
			this.labelDiameterHexagonal = new System.Windows.Forms.Label();
			this.labelDiameterCircle = new System.Windows.Forms.Label();
			this.checkBoxAlignment = new System.Windows.Forms.CheckBox();
			this.textBoxMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatButtonRowDlg = new ValleLia.Forms.Controls.FlatButton();
			this.comboBoxRowCount = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxMarkType = new ValleLia.Forms.Controls.FlatComboBox();
			this.comboBoxHeightCube = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxHeightCapsule = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxHeightEllipse = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWidthCube = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWidthCapsule = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWidthEllipse = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxDiameterHexagonal = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxDiameterCircle = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// labelDiameterHexagonal
			// 
			resources.ApplyResources(this.labelDiameterHexagonal, "labelDiameterHexagonal");
			this.labelDiameterHexagonal.Name = "labelDiameterHexagonal";
			// 
			// labelDiameterCircle
			// 
			resources.ApplyResources(this.labelDiameterCircle, "labelDiameterCircle");
			this.labelDiameterCircle.Name = "labelDiameterCircle";
			// 
			// checkBoxAlignment
			// 
			resources.ApplyResources(this.checkBoxAlignment, "checkBoxAlignment");
			this.checkBoxAlignment.Name = "checkBoxAlignment";
			this.checkBoxAlignment.UseVisualStyleBackColor = true;
			this.checkBoxAlignment.CheckedChanged += new System.EventHandler(this.CheckBoxAlignment_CheckedChanged);
			// 
			// textBoxMargin
			// 
			resources.ApplyResources(this.textBoxMargin, "textBoxMargin");
			this.textBoxMargin.Name = "textBoxMargin";
			this.textBoxMargin.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.textBoxMargin.TextChanged += new System.EventHandler(this.TextBoxMargin_TextChanged);
			// 
			// flatButtonRowDlg
			// 
			resources.ApplyResources(this.flatButtonRowDlg, "flatButtonRowDlg");
			this.flatButtonRowDlg.DropDownButton = true;
			this.flatButtonRowDlg.FlatStyle = false;
			this.flatButtonRowDlg.Name = "flatButtonRowDlg";
			this.flatButtonRowDlg.ButtonClick += new System.EventHandler(this.FlatButtonRowDlg_Click);
			// 
			// comboBoxRowCount
			// 
			resources.ApplyResources(this.comboBoxRowCount, "comboBoxRowCount");
			this.comboBoxRowCount.Name = "comboBoxRowCount";
			this.comboBoxRowCount.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxRowCount.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.comboBoxRowCount.SelectedIndexChanged += new System.EventHandler(this.ComboBoxRowCount_SelectedIndexChanged);
			// 
			// comboBoxMarkType
			// 
			this.comboBoxMarkType.ButtonBreakCount = 5;
			this.comboBoxMarkType.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.FullDropDown;
			this.comboBoxMarkType.FlatStyle = false;
			resources.ApplyResources(this.comboBoxMarkType, "comboBoxMarkType");
			this.comboBoxMarkType.ItemImageKeyArray = new string[] {
        "Cmd.Facility.MachineNumberCreatePanel.Circle",
        "Cmd.Facility.MachineNumberCreatePanel.Ellipse",
        "Cmd.Facility.MachineNumberCreatePanel.Capsule",
        "Cmd.Facility.MachineNumberCreatePanel.Polygon4",
        "Cmd.Facility.MachineNumberCreatePanel.Polygon6"};
			this.comboBoxMarkType.ItemWidth = 70;
			this.comboBoxMarkType.Name = "comboBoxMarkType";
			this.comboBoxMarkType.Selected = 0;
			this.comboBoxMarkType.ShowImage = true;
			this.comboBoxMarkType.SelectedChanged += new System.EventHandler(this.comboBoxMarkType_SelectedChanged);
			// 
			// comboBoxHeightCube
			// 
			resources.ApplyResources(this.comboBoxHeightCube, "comboBoxHeightCube");
			this.comboBoxHeightCube.Name = "comboBoxHeightCube";
			this.comboBoxHeightCube.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxHeightCube.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxHeightCube.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// comboBoxHeightCapsule
			// 
			resources.ApplyResources(this.comboBoxHeightCapsule, "comboBoxHeightCapsule");
			this.comboBoxHeightCapsule.Name = "comboBoxHeightCapsule";
			this.comboBoxHeightCapsule.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxHeightCapsule.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxHeightCapsule.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// comboBoxHeightEllipse
			// 
			resources.ApplyResources(this.comboBoxHeightEllipse, "comboBoxHeightEllipse");
			this.comboBoxHeightEllipse.Name = "comboBoxHeightEllipse";
			this.comboBoxHeightEllipse.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxHeightEllipse.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxHeightEllipse.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// comboBoxWidthCube
			// 
			resources.ApplyResources(this.comboBoxWidthCube, "comboBoxWidthCube");
			this.comboBoxWidthCube.Name = "comboBoxWidthCube";
			this.comboBoxWidthCube.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxWidthCube.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxWidthCube.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// comboBoxWidthCapsule
			// 
			resources.ApplyResources(this.comboBoxWidthCapsule, "comboBoxWidthCapsule");
			this.comboBoxWidthCapsule.Name = "comboBoxWidthCapsule";
			this.comboBoxWidthCapsule.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxWidthCapsule.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxWidthCapsule.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// comboBoxWidthEllipse
			// 
			resources.ApplyResources(this.comboBoxWidthEllipse, "comboBoxWidthEllipse");
			this.comboBoxWidthEllipse.Name = "comboBoxWidthEllipse";
			this.comboBoxWidthEllipse.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxWidthEllipse.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxWidthEllipse.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// comboBoxDiameterHexagonal
			// 
			resources.ApplyResources(this.comboBoxDiameterHexagonal, "comboBoxDiameterHexagonal");
			this.comboBoxDiameterHexagonal.Name = "comboBoxDiameterHexagonal";
			this.comboBoxDiameterHexagonal.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxDiameterHexagonal.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxDiameterHexagonal.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// comboBoxDiameterCircle
			// 
			resources.ApplyResources(this.comboBoxDiameterCircle, "comboBoxDiameterCircle");
			this.comboBoxDiameterCircle.Name = "comboBoxDiameterCircle";
			this.comboBoxDiameterCircle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownListWithEditing;
			this.comboBoxDiameterCircle.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.comboBoxDiameterCircle.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxMargin);
			this.Controls.Add(this.checkBoxAlignment);
			this.Controls.Add(this.flatButtonRowDlg);
			this.Controls.Add(this.comboBoxRowCount);
			this.Controls.Add(this.labelDiameterCircle);
			this.Controls.Add(this.labelDiameterHexagonal);
			this.Controls.Add(this.comboBoxMarkType);
			this.Controls.Add(this.comboBoxHeightCube);
			this.Controls.Add(this.comboBoxHeightCapsule);
			this.Controls.Add(this.comboBoxHeightEllipse);
			this.Controls.Add(this.comboBoxWidthCube);
			this.Controls.Add(this.comboBoxWidthCapsule);
			this.Controls.Add(this.comboBoxWidthEllipse);
			this.Controls.Add(this.comboBoxDiameterHexagonal);
			this.Controls.Add(this.comboBoxDiameterCircle);
			this.Name = "MachineNumberLinkedCreateContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Any index other than 1 to 4, including 0 and out-of-range values, yields Circle.
		/// </summary>
		public MachineNumberLinkedCreateContextPanel.MarkTypes MarkType
		{
			get {
				switch (this.comboBoxMarkType.Selected) {
					case 0:
					default:
						return MachineNumberLinkedCreateContextPanel.MarkTypes.Circle;

					case 1:
						return MachineNumberLinkedCreateContextPanel.MarkTypes.Ellipse;

					case 2:
						return MachineNumberLinkedCreateContextPanel.MarkTypes.Capsule;

					case 3:
						return MachineNumberLinkedCreateContextPanel.MarkTypes.Cube;

					case 4:
						return MachineNumberLinkedCreateContextPanel.MarkTypes.Hexagonal;
				}
			}
		}

		/// <summary>
		/// Only Circle and Hexagonal have a diameter box; any other type takes the default branch
		/// and returns the circle value.
		/// </summary>
		public double MarkDiameter
		{
			get {
				switch (this.MarkType) {
					case MachineNumberLinkedCreateContextPanel.MarkTypes.Circle:
					default:
						return this.comboBoxDiameterCircle.ValueDouble;

					case MachineNumberLinkedCreateContextPanel.MarkTypes.Hexagonal:
						return this.comboBoxDiameterHexagonal.ValueDouble;
				}
			}
		}

		/// <summary>
		/// Circle and Hexagonal fall to the default branch and return the ellipse width; for
		/// example, with Cube selected it returns comboBoxWidthCube.
		/// </summary>
		public double MarkWidth
		{
			get {
				switch (this.MarkType) {
					case MachineNumberLinkedCreateContextPanel.MarkTypes.Ellipse:
					default: {
							return this.comboBoxWidthEllipse.ValueDouble;
						}

					case MachineNumberLinkedCreateContextPanel.MarkTypes.Capsule: {
							return this.comboBoxWidthCapsule.ValueDouble;
						}

					case MachineNumberLinkedCreateContextPanel.MarkTypes.Cube: {
							return this.comboBoxWidthCube.ValueDouble;
						}
				}
			}
		}

		/// <summary>
		/// Chooses the same way as MarkWidth, reading the matching height box instead.
		/// </summary>
		public double MarkHeight
		{
			get {
				switch (this.MarkType) {
					case MachineNumberLinkedCreateContextPanel.MarkTypes.Ellipse:
					default: {
							return this.comboBoxHeightEllipse.ValueDouble;
						}

					case MachineNumberLinkedCreateContextPanel.MarkTypes.Capsule: {
							return this.comboBoxHeightCapsule.ValueDouble;
						}

					case MachineNumberLinkedCreateContextPanel.MarkTypes.Cube: {
							return this.comboBoxHeightCube.ValueDouble;
						}
				}
			}
		}

		public int MarkTypeIndex
		{
			get {
				return this.comboBoxMarkType.Selected;
			}
			set {
				this.comboBoxMarkType.Selected = value;
			}
		}

		public void InitializePanel()
		{
			this.comboBoxMarkType.Selected = this.panel.MarkTypeIndex;
			this.comboBoxDiameterCircle.ValueDouble = this.panel.MarkDiameterCircle;
			this.comboBoxDiameterHexagonal.ValueDouble = this.panel.MarkDiameterHexagonal;
			this.comboBoxWidthEllipse.ValueDouble = this.panel.MarkWidthEllipse;
			this.comboBoxWidthCapsule.ValueDouble = this.panel.MarkWidthCapsule;
			this.comboBoxWidthCube.ValueDouble = this.panel.MarkWidthCube;
			this.comboBoxHeightEllipse.ValueDouble = this.panel.MarkHeightEllipse;
			this.comboBoxHeightCapsule.ValueDouble = this.panel.MarkHeightCapsule;
			this.comboBoxHeightCube.ValueDouble = this.panel.MarkHeightCube;
			this.comboBoxRowCount.SelectedIndex = this.panel.RowCountIndex;

			// Called directly so that control visibility matches the loaded type, whether or not
			// assigning Selected raised SelectedChanged.
			this.comboBoxMarkType_SelectedChanged(this, null);

			// These handlers are not gated by started, so loading these values writes the same
			// values straight back to panelMethod.
			this.checkBoxAlignment.Checked = this.panelMethod.Alignment;
			this.textBoxMargin.Text = this.panelMethod.MarginString;

			this.started = true;
		}

		/// <summary>
		/// Builds a new modeless dialog on each call and places it using the button's screen
		/// rectangle and the dialog's size. It seeds the dialog from the panel indexer slots 0 and
		/// 1, cast to ushort, then subscribes Dialog_Changed so edits are relayed.
		/// </summary>
		public void ShowDropDown()
		{
			MachineNumberLinkedDelimiterDialog dialog = new MachineNumberLinkedDelimiterDialog();
			Size size = dialog.Size;
			Rectangle bounds = this.flatButtonRowDlg.Bounds;
			Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);

			dialog.Bounds = dropDownBounds;

			// The second row is enabled only for three rows: RowCount 2 disables it, and RowCount
			// 3 enables it.
			bool hasSecondRow = (this.panel.RowCount == 3);
			dialog.EnableSecondRow(hasSecondRow);
			dialog.FirstRow = (ushort)this.panel[0];
			dialog.SecondRow = (ushort)this.panel[1];
			dialog.DialogChanged += new EventHandler(this.Dialog_Changed);
			dialog.Show(this);
		}

		/// <summary>
		/// Registers Enter-key focus groups: 0 for cube, 1 for ellipse, 2 for capsule, with width
		/// before height in each group.
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.comboBoxWidthCube, 0);
			list.Add(this.comboBoxHeightCube, 0);
			list.Add(this.comboBoxWidthEllipse, 1);
			list.Add(this.comboBoxHeightEllipse, 1);
			list.Add(this.comboBoxWidthCapsule, 2);
			list.Add(this.comboBoxHeightCapsule, 2);
		}

		/// <summary>
		/// Each size control is visible only when its shape matches MarkType, so exactly one
		/// shape's inputs show at a time. The index is written to the panel only after loading has
		/// finished.
		/// </summary>
		private void comboBoxMarkType_SelectedChanged(Object sender, EventArgs e)
		{
			this.comboBoxDiameterCircle.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Circle);
			this.labelDiameterCircle.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Circle);
			this.comboBoxHeightEllipse.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Ellipse);
			this.comboBoxWidthEllipse.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Ellipse);
			this.comboBoxHeightCapsule.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Capsule);
			this.comboBoxWidthCapsule.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Capsule);
			this.comboBoxWidthCube.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Cube);
			this.comboBoxHeightCube.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Cube);
			this.labelDiameterHexagonal.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Hexagonal);
			this.comboBoxDiameterHexagonal.Visible = (this.MarkType == MachineNumberLinkedCreateContextPanel.MarkTypes.Hexagonal);

			if (this.started) {
				this.panel.MarkTypeIndex = this.comboBoxMarkType.Selected;
			}
		}

		/// <summary>
		/// Any size edit writes all eight values, not only the changed one, so the panel matches
		/// every box.
		/// </summary>
		private void comboBox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.started) {
				this.panel.MarkDiameterCircle = this.comboBoxDiameterCircle.ValueDouble;
				this.panel.MarkDiameterHexagonal = this.comboBoxDiameterHexagonal.ValueDouble;
				this.panel.MarkWidthEllipse = this.comboBoxWidthEllipse.ValueDouble;
				this.panel.MarkWidthCapsule = this.comboBoxWidthCapsule.ValueDouble;
				this.panel.MarkWidthCube = this.comboBoxWidthCube.ValueDouble;
				this.panel.MarkHeightEllipse = this.comboBoxHeightEllipse.ValueDouble;
				this.panel.MarkHeightCapsule = this.comboBoxHeightCapsule.ValueDouble;
				this.panel.MarkHeightCube = this.comboBoxHeightCube.ValueDouble;
			}
		}

		private void ComboBoxRowCount_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Disabled only for index 0. Indices 1 and 2, and also -1 when nothing is selected,
			// leave the button enabled.
			this.flatButtonRowDlg.Enabled = (comboBoxRowCount.SelectedIndex == 0) ? false : true;

			if (this.started) {
				this.panel.RowCountIndex = comboBoxRowCount.SelectedIndex;
			}
		}

		private void FlatButtonRowDlg_Click(object sender, EventArgs e)
		{
			this.ShowDropDown();
		}

		/// <summary>
		/// Relays to the create panel, passing the dialog as sender and null event args.
		/// </summary>
		private void Dialog_Changed(object sender, System.EventArgs e)
		{
			this.panel.Dialog_Changed(sender, null);
		}

		private void CheckBoxAlignment_CheckedChanged(object sender, System.EventArgs e)
		{
			// The margin box is enabled only while alignment is checked.
			bool alignment = checkBoxAlignment.Checked;

			this.panelMethod.Alignment = alignment;
			this.textBoxMargin.Enabled = alignment;
		}

		private void TextBoxMargin_TextChanged(object sender, System.EventArgs e)
		{
			// Writes the raw text on every keystroke, without parsing it and without the started
			// gate.
			this.panelMethod.MarginString = this.textBoxMargin.Text;
		}
	}
}
