/*
 * A WinForms user control that edits the settings for a machine number mark: the shape, its size
 * values for each shape, up to three lines of text, and an attach value shown either as typed or
 * with a "×" prefix. The constructor fills the size boxes and the attach box with choices, then
 * InitializePanel copies every value from the owning MachineNumberCreatePanel into the controls.
 * Once the started flag is set, the change handlers write edits back to that panel, so the panel
 * both seeds and receives the control's state. The public read-only properties return the size box
 * that matches the current shape.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands.DWGdirect;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;


namespace ValleLia.Commands.Facility
{
	public class MachineNumberCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		public enum MarkTypes { Circle, Ellipse, Capsule, Cube, Hexagonal }
		/// <summary>
		/// Owning panel, used as the source of initial values and the target of every edit.
		/// </summary>
		MachineNumberCreatePanel panel;
		/// <summary>
		/// Stays false until InitializePanel finishes its first run, so the change events raised
		/// while the controls are being filled don't write partly loaded values back to the panel.
		/// </summary>
		bool started;

		public MachineNumberCreateContextPanel(MachineNumberCreatePanel panel)
		{
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			Text = ("機器番号");

			started = false;
			this.panel = panel;
			// Each size box offers the whole numbers 6 through 30 inclusive, which is 25 entries.
			for (int i = 6; 30 >= i; i += 1) {
				comboBoxDiameterCircle.Items.Add(i);
				comboBoxHeightEllipse.Items.Add(i);
				comboBoxWidthEllipse.Items.Add(i);
				comboBoxHeightCapsule.Items.Add(i);
				comboBoxWidthCapsule.Items.Add(i);
				comboBoxWidthCube.Items.Add(i);
				comboBoxHeightCube.Items.Add(i);
				comboBoxDiameterHexagonal.Items.Add(i);
			}
			// The attach box offers 1 through 10.
			for (int i = 1; 10 >= i; i += 1) {
				comboBoxAttach.Items.Add(i);
			}

			// Runs last, after the item lists exist, and sets started to true.
			InitializePanel();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		[System.Diagnostics.DebuggerStepThrough()]

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineNumberCreateContextPanel));
			this.comboBoxAttach = new ComboBoxWithHeadline();
			this.comboBoxText2 = new TextBoxWithHeadline();
			this.comboBoxText3 = new TextBoxWithHeadline();
			this.comboBoxText1 = new TextBoxWithHeadline();
			this.comboBoxMarkType = new FlatComboBox();
			this.comboBoxDiameterCircle = new ComboBoxWithHeadline();
			this.comboBoxWidthEllipse = new ComboBoxWithHeadline();
			this.comboBoxHeightEllipse = new ComboBoxWithHeadline();
			this.radioButtonAttachNum = new RadioButton();
			this.radioButtonAttachText = new RadioButton();
			this.comboBoxWidthCapsule = new ComboBoxWithHeadline();
			this.comboBoxHeightCapsule = new ComboBoxWithHeadline();
			this.comboBoxWidthCube = new ComboBoxWithHeadline();
			this.comboBoxHeightCube = new ComboBoxWithHeadline();
			this.comboBoxDiameterHexagonal = new ComboBoxWithHeadline();
			this.labelDiameterHexagonal = new Label();
			this.labelDiameterCircle = new Label();
			this.SuspendLayout();
			//
			//comboBoxAttach
			//
			resources.ApplyResources(this.comboBoxAttach, "comboBoxAttach");
			this.comboBoxAttach.Name = "comboBoxAttach";
			this.comboBoxAttach.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxText2
			//
			resources.ApplyResources(this.comboBoxText2, "comboBoxText2");
			this.comboBoxText2.Name = "comboBoxText2";
			this.comboBoxText2.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxText3
			//
			resources.ApplyResources(this.comboBoxText3, "comboBoxText3");
			this.comboBoxText3.Name = "comboBoxText3";
			this.comboBoxText3.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxText1
			//
			resources.ApplyResources(this.comboBoxText1, "comboBoxText1");
			this.comboBoxText1.Name = "comboBoxText1";
			this.comboBoxText1.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxMarkType
			//
			resources.ApplyResources(this.comboBoxMarkType, "comboBoxMarkType");
			this.comboBoxMarkType.ButtonBreakCount = 5;
			this.comboBoxMarkType.DropDownStyle = FlatComboBox.DropDownStyleFlags.ItemImage;
			this.comboBoxMarkType.FlatStyle = false;
			this.comboBoxMarkType.ItemImageKeyArray = new string[] {
				"Cmd.Facility.MachineNumberCreatePanel.Circle",
				"Cmd.Facility.MachineNumberCreatePanel.Ellipse",
				"Cmd.Facility.MachineNumberCreatePanel.Capsule",
				"Cmd.Facility.MachineNumberCreatePanel.Polygon4",
				"Cmd.Facility.MachineNumberCreatePanel.Polygon6"
			};
			this.comboBoxMarkType.ItemWidth = 70;
			this.comboBoxMarkType.Name = "comboBoxMarkType";
			this.comboBoxMarkType.Selected = 0;
			this.comboBoxMarkType.ShowImage = true;
			this.comboBoxMarkType.SelectedChanged += new System.EventHandler(this.comboBoxMarkType_SelectedChanged);
			//
			//comboBoxDiameterCircle
			//
			resources.ApplyResources(this.comboBoxDiameterCircle, "comboBoxDiameterCircle");
			this.comboBoxDiameterCircle.Name = "comboBoxDiameterCircle";
			this.comboBoxDiameterCircle.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxDiameterCircle.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxWidthEllipse
			//
			resources.ApplyResources(this.comboBoxWidthEllipse, "comboBoxWidthEllipse");
			this.comboBoxWidthEllipse.Name = "comboBoxWidthEllipse";
			this.comboBoxWidthEllipse.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxWidthEllipse.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxHeightEllipse
			//
			resources.ApplyResources(this.comboBoxHeightEllipse, "comboBoxHeightEllipse");
			this.comboBoxHeightEllipse.Name = "comboBoxHeightEllipse";
			this.comboBoxHeightEllipse.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxHeightEllipse.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//radioButtonAttachNum
			//
			resources.ApplyResources(this.radioButtonAttachNum, "radioButtonAttachNum");
			this.radioButtonAttachNum.Name = "radioButtonAttachNum";
			this.radioButtonAttachNum.TabStop = true;
			this.radioButtonAttachNum.UseVisualStyleBackColor = true;
			this.radioButtonAttachNum.CheckedChanged += new System.EventHandler(this.radioButtonAttach_CheckedChanged);
			//
			//radioButtonAttachText
			//
			resources.ApplyResources(this.radioButtonAttachText, "radioButtonAttachText");
			this.radioButtonAttachText.Name = "radioButtonAttachText";
			this.radioButtonAttachText.TabStop = true;
			this.radioButtonAttachText.UseVisualStyleBackColor = true;
			this.radioButtonAttachText.CheckedChanged += new System.EventHandler(this.radioButtonAttach_CheckedChanged);
			//
			//comboBoxWidthCapsule
			//
			resources.ApplyResources(this.comboBoxWidthCapsule, "comboBoxWidthCapsule");
			this.comboBoxWidthCapsule.Name = "comboBoxWidthCapsule";
			this.comboBoxWidthCapsule.ValueType =  ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxWidthCapsule.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxHeightCapsule
			//
			resources.ApplyResources(this.comboBoxHeightCapsule, "comboBoxHeightCapsule");
			this.comboBoxHeightCapsule.Name = "comboBoxHeightCapsule";
			this.comboBoxHeightCapsule.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxHeightCapsule.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxWidthCube
			//
			resources.ApplyResources(this.comboBoxWidthCube, "comboBoxWidthCube");
			this.comboBoxWidthCube.Name = "comboBoxWidthCube";
			this.comboBoxWidthCube.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxWidthCube.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxHeightCube
			//
			resources.ApplyResources(this.comboBoxHeightCube, "comboBoxHeightCube");
			this.comboBoxHeightCube.Name = "comboBoxHeightCube";
			this.comboBoxHeightCube.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxHeightCube.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//comboBoxDiameterHexagonal
			//
			resources.ApplyResources(this.comboBoxDiameterHexagonal, "comboBoxDiameterHexagonal");
			this.comboBoxDiameterHexagonal.Name = "comboBoxDiameterHexagonal";
			this.comboBoxDiameterHexagonal.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.comboBoxDiameterHexagonal.TextChanged += new System.EventHandler(this.comboBox_TextChanged);
			//
			//labelDiameterHexagonal
			//
			resources.ApplyResources(this.labelDiameterHexagonal, "labelDiameterHexagonal");
			this.labelDiameterHexagonal.Name = "labelDiameterHexagonal";
			//
			//labelDiameterCircle
			//
			resources.ApplyResources(this.labelDiameterCircle, "labelDiameterCircle");
			this.labelDiameterCircle.Name = "labelDiameterCircle";
			//
			//$this
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.labelDiameterCircle);
			this.Controls.Add(this.labelDiameterHexagonal);
			this.Controls.Add(this.radioButtonAttachText);
			this.Controls.Add(this.radioButtonAttachNum);
			this.Controls.Add(this.comboBoxText3);
			this.Controls.Add(this.comboBoxText1);
			this.Controls.Add(this.comboBoxText2);
			this.Controls.Add(this.comboBoxAttach);
			this.Controls.Add(this.comboBoxMarkType);
			this.Controls.Add(this.comboBoxHeightCube);
			this.Controls.Add(this.comboBoxHeightCapsule);
			this.Controls.Add(this.comboBoxHeightEllipse);
			this.Controls.Add(this.comboBoxWidthCube);
			this.Controls.Add(this.comboBoxWidthCapsule);
			this.Controls.Add(this.comboBoxWidthEllipse);
			this.Controls.Add(this.comboBoxDiameterHexagonal);
			this.Controls.Add(this.comboBoxDiameterCircle);
			this.Name = "MachineNumberCreateContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private FlatComboBox comboBoxMarkType;
		private ComboBoxWithHeadline comboBoxAttach;
		private TextBoxWithHeadline comboBoxText2;
		private TextBoxWithHeadline comboBoxText3;
		private TextBoxWithHeadline comboBoxText1;
		private System.Windows.Forms.RadioButton radioButtonAttachNum;
		private System.Windows.Forms.RadioButton radioButtonAttachText;
		private ComboBoxWithHeadline comboBoxDiameterCircle;
		private ComboBoxWithHeadline comboBoxHeightEllipse;
		private ComboBoxWithHeadline comboBoxWidthEllipse;
		private ComboBoxWithHeadline comboBoxHeightCapsule;
		private ComboBoxWithHeadline comboBoxWidthCapsule;
		private ComboBoxWithHeadline comboBoxWidthCube;
		private ComboBoxWithHeadline comboBoxHeightCube;
		private ComboBoxWithHeadline comboBoxDiameterHexagonal;
		private Label labelDiameterHexagonal;
		private Label labelDiameterCircle;
		private System.ComponentModel.Container components =  null;

		public MarkTypes MarkType
		{
			get
			{
				// The index follows the order of ItemImageKeyArray, and any index outside 0–4
				// falls back to Circle.
				switch (comboBoxMarkType.Selected) {
					case 0:
						return MarkTypes.Circle;
					case 1:
						return MarkTypes.Ellipse;
					case 2:
						return MarkTypes.Capsule;
					case 3:
						return MarkTypes.Cube;
					case 4:
						return MarkTypes.Hexagonal;
				}
				return MarkTypes.Circle;
			}
		}

		public int LineCount
		{
			get {
				int lines = 1;
				if (!String.IsNullOrEmpty(LineText3)) {
					lines = 3;
				} else if (!String.IsNullOrEmpty(LineText2)) {
					lines = 2;
				} else if (!String.IsNullOrEmpty(LineText1)) {
					lines = 1;
				}
				return lines;
			}
		}
#region Text
		public string LineText1
		{
			get { return comboBoxText1.Text; }
		}

		public string LineText2
		{
			get { return comboBoxText2.Text; }
		}

		public string LineText3
		{
			get { return comboBoxText3.Text; }
		}

		/// <summary>
		/// Returns an empty string when the box is empty. In number mode an entry of "3" becomes
		/// "×3", and in text mode the entry is returned as typed.
		/// </summary>
		public string AttachText {
			get {
				if (String.IsNullOrEmpty(comboBoxAttach.Text)) {
					return "";
				} else {
					if (IsAttachText) {
						return comboBoxAttach.Text;
					} else {
						return "×" + comboBoxAttach.Text;
					}
				}
			}
		}

		/// <summary>
		/// Only circle and hexagon have a diameter, so every other shape returns the circle box's
		/// value.
		/// </summary>
		public double MarkDiameter
		{
			get
			{
				switch (MarkType) {
					case MarkTypes.Circle:
						return comboBoxDiameterCircle.ValueDouble;
					case MarkTypes.Hexagonal:
						return comboBoxDiameterHexagonal.ValueDouble;
				}
				return comboBoxDiameterCircle.ValueDouble;
			}
		}

		/// <summary>
		/// Circle and hexagon have no width, so they fall back to the ellipse width box.
		/// </summary>
		public double MarkWidth
		{
			get
			{
				switch (MarkType) {
					case MarkTypes.Ellipse:
						return comboBoxWidthEllipse.ValueDouble;
					case MarkTypes.Capsule:
						return comboBoxWidthCapsule.ValueDouble;
					case MarkTypes.Cube:
						return comboBoxWidthCube.ValueDouble;
				}
				return comboBoxWidthEllipse.ValueDouble;
			}
		}

		/// <summary>
		/// As with width, circle and hexagon fall back to the ellipse height box.
		/// </summary>
		public double MarkHeight
		{
			get
			{
				switch (MarkType) {
					case MarkTypes.Ellipse:
						return comboBoxHeightEllipse.ValueDouble;
					case MarkTypes.Capsule:
						return comboBoxHeightCapsule.ValueDouble;
					case MarkTypes.Cube:
						return comboBoxHeightCube.ValueDouble;
				}
				return comboBoxHeightEllipse.ValueDouble;
			}
		}

		public bool IsAttachText {
			get { return radioButtonAttachText.Checked; }
		}

		public int MarkTypeIndex
		{
			get { return comboBoxMarkType.Selected; }
			set { comboBoxMarkType.Selected = value; }
		}
#endregion

		public void InitializePanel()
		{
			// On the first call started is still false, so the change events raised by these
			// assignments don't write anything back.
			comboBoxMarkType.Selected = panel.MarkTypeIndex;
			comboBoxText1.Text = panel.LineText1;
			comboBoxText2.Text = panel.LineText2;
			comboBoxText3.Text = panel.LineText3;
			comboBoxAttach.Text = panel.AttachTextOrigin;
			comboBoxDiameterCircle.ValueDouble = panel.MarkDiameterCircle;
			comboBoxDiameterHexagonal.ValueDouble = panel.MarkDiameterHexagonal;
			comboBoxWidthEllipse.ValueDouble = panel.MarkWidthEllipse;
			comboBoxWidthCapsule.ValueDouble = panel.MarkWidthCapsule;
			comboBoxWidthCube.ValueDouble = panel.MarkWidthCube;
			comboBoxHeightEllipse.ValueDouble = panel.MarkHeightEllipse;
			comboBoxHeightCapsule.ValueDouble = panel.MarkHeightCapsule;
			comboBoxHeightCube.ValueDouble = panel.MarkHeightCube;
			// Both radio buttons are set explicitly, so exactly one of them ends up checked.
			radioButtonAttachText.Checked = panel.IsAttachText;
			radioButtonAttachNum.Checked = !panel.IsAttachText;

			// Calling the handler directly sets visibility for the loaded shape. Because it runs
			// before started is set on the first call, it only changes visibility.
			comboBoxMarkType_SelectedChanged(this, null);
			started = true;
		}

		/// <summary>
		/// Registers groups for Enter-key focus movement: cube sizes in group 0, ellipse in group
		/// 1, capsule in group 2 and the three text boxes in group 3. The circle and hexagon
		/// diameters and the attach box are not added.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(comboBoxWidthCube, 0);
			list.Add(comboBoxHeightCube, 0);
			list.Add(comboBoxWidthEllipse, 1);
			list.Add(comboBoxHeightEllipse, 1);
			list.Add(comboBoxWidthCapsule, 2);
			list.Add(comboBoxHeightCapsule, 2);
			list.Add(comboBoxText1, 3);
			list.Add(comboBoxText2, 3);
			list.Add(comboBoxText3, 3);
		}

		/// <summary>
		/// Shows only the controls for the selected shape, using the same index-to-shape mapping as
		/// MarkType.
		/// </summary>
		private void comboBoxMarkType_SelectedChanged(object sender, EventArgs e)
		{
			comboBoxDiameterCircle.Visible = MarkType == MarkTypes.Circle;
			labelDiameterCircle.Visible = MarkType == MarkTypes.Circle;
			comboBoxHeightEllipse.Visible = MarkType == MarkTypes.Ellipse;
			comboBoxWidthEllipse.Visible = MarkType == MarkTypes.Ellipse;
			comboBoxHeightCapsule.Visible = MarkType == MarkTypes.Capsule;
			comboBoxWidthCapsule.Visible = MarkType == MarkTypes.Capsule;
			comboBoxWidthCube.Visible = MarkType == MarkTypes.Cube;
			comboBoxHeightCube.Visible = MarkType == MarkTypes.Cube;
			labelDiameterHexagonal.Visible = MarkType == MarkTypes.Hexagonal;
			comboBoxDiameterHexagonal.Visible = MarkType == MarkTypes.Hexagonal;

			if (started) {
				panel.MarkTypeIndex = comboBoxMarkType.Selected;
			}
		}

		/// <summary>
		/// Shared by every text and size box. Any change copies all current values to the panel,
		/// not just the sender's value. The attach value is stored as raw text without the "×"
		/// prefix.
		/// </summary>
		private void comboBox_TextChanged(object sender, EventArgs e)
		{
			if (started) {
				panel.LineText1 = LineText1;
				panel.LineText2 = LineText2;
				panel.LineText3 = LineText3;
				panel.AttachTextOrigin = comboBoxAttach.Text;
				panel.MarkDiameterCircle = comboBoxDiameterCircle.ValueDouble;
				panel.MarkDiameterHexagonal = comboBoxDiameterHexagonal.ValueDouble;
				panel.MarkWidthEllipse = comboBoxWidthEllipse.ValueDouble;
				panel.MarkWidthCapsule = comboBoxWidthCapsule.ValueDouble;
				panel.MarkWidthCube = comboBoxWidthCube.ValueDouble;
				panel.MarkHeightEllipse = comboBoxHeightEllipse.ValueDouble;
				panel.MarkHeightCapsule = comboBoxHeightCapsule.ValueDouble;
				panel.MarkHeightCube = comboBoxHeightCube.ValueDouble;
			}
		}

		/// <summary>
		/// Both radio buttons share this handler, so a switch raises it for the button being
		/// unchecked and for the one being checked. Each call writes the same current IsAttachText
		/// value.
		/// </summary>
		private void radioButtonAttach_CheckedChanged(object sender, EventArgs e)
		{
			if (started) {
				panel.IsAttachText = IsAttachText;
			}
		}
	}
}
