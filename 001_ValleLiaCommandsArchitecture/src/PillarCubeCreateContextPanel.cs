/*
 * Edits the settings of the PillarCubeCreatePanel passed to the constructor: a creation-type
 * combo, width, height, depth and interval-from-bottom text boxes, a floor combo, and a group of
 * nine alignment toggle buttons. The constructor builds the controls, then InitParam copies the
 * panel's current values into them and sets bStarted. From then on, each change handler writes its
 * new value straight back to the panel. SetControlEnabled enables width, height and the alignment
 * group only for the CubeCenter type, and is rerun whenever the type changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing.Text;
using ValleLia.Tools;
namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Summary description for PillarCubeCreateContextPanel.
	/// </summary>
	public class PillarCubeCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Its selected index is compared with PillarCubeCreateRadioType values cast to int and is
		/// stored in panel.RadioType, so the order of the image keys given in InitializeComponent
		/// must match that enum.
		/// </summary>
		private FlatComboBox radioTypeComboBox;
		private TextBoxWithHeadline textBoxWidth;
		private TextBoxWithHeadline textBoxHeight;
		private TextBoxWithHeadline textBoxDepth;
		private TextBoxWithHeadline textBoxIntervalFromBottom;
		/// <summary>
		/// Filled with floor names in InitParam; its selected index is stored as
		/// panel.SelectedFloor.
		/// </summary>
		private FlatComboBox flatComboBoxFL;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// The nine alignment buttons act as one radio group: each click handler checks its own
		/// button and unchecks the other eight, and InitParam checks exactly one from
		/// panel.Position.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Settings object read by InitParam and written by every change handler; when it is null
		/// the controls keep their designer defaults and nothing is written back.
		/// </summary>
		private PillarCubeCreatePanel panel;

		/// <summary>
		/// False until InitParam finishes, so change events raised while InitParam fills the
		/// controls are not written back to the panel. Without it, setting the floor combo's index
		/// at the start would overwrite panel.SelectedFloor before InitParam reads it.
		/// </summary>
		bool bStarted;

		public PillarCubeCreateContextPanel(PillarCubeCreatePanel panel)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent, once the child controls exist.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			this.bStarted = false;

			// The panel must be stored before InitParam, which reads every value from it.
			this.panel = panel;
			InitParam();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed disposal releases the designer component container; the base class is
			// disposed in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PillarCubeCreateContextPanel));
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "RectangleFourPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// textBoxWidth
			// 
			resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
			this.textBoxWidth.Name = "textBoxWidth";
			this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedFloat;
			this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
			// 
			// textBoxHeight
			// 
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedFloat;
			this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
			// 
			// textBoxDepth
			// 
			resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedFloat;
			this.textBoxDepth.TextChanged += new System.EventHandler(this.textBoxDepth_TextChanged);
			// 
			// textBoxIntervalFromBottom
			// 
			resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
			this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
			this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedFloat;
			this.textBoxIntervalFromBottom.TextChanged += new System.EventHandler(this.textBoxIntervalFromBottom_TextChanged);
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.flatComboBoxFL_SelectedChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVCenter);
			this.groupBox1.Controls.Add(this.buttonAlignVBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVTop);
			this.groupBox1.Controls.Add(this.buttonAlignVRight);
			this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeft);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignVRightBottom
			// 
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftTop
			// 
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVRight
			// 
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVRightTop
			// 
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVLeft
			// 
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// PillarCubeCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxIntervalFromBottom);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxDepth);
			this.Controls.Add(this.textBoxWidth);
			this.Controls.Add(this.textBoxHeight);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "PillarCubeCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region IMoveFocusByEnterKey メンバ
		/// <summary>
		/// Registers the height, width and depth boxes, in that order, in group 0; the interval box
		/// and both combos are not added.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList	list)
		{
			list.Add(this.textBoxHeight, 0);
			list.Add(this.textBoxWidth, 0);
			list.Add(this.textBoxDepth, 0);
		}
		#endregion

		/// <summary>
		/// Copies the panel's values into the controls and then sets bStarted; the order matters
		/// because each assignment can raise a change event.
		/// </summary>
		private void InitParam()
		{
			if (this.panel != null)
			{
				ValleLia.Tools.FloorHeightSetting	fhs = this.panel.floorHeightSetting;
				// The floor combo is filled only when a floor setting exists with at least one
				// floor; otherwise it stays empty.
				if (fhs != null && fhs.FloorCount > 0)
				{
					ValleLia.Tools.FloorHeightSetting	fhs1 = this.panel.floorHeightSetting;
					this.flatComboBoxFL.Items.AddRange(fhs1.GetNamesArray());

					// Example: FloorCount 5 and CurrentFloorNo 0 give f = -2 and n = 3;
					// CurrentFloorNo 4 gives n = -1, which is clamped to 0.
					int		f = -2 - this.panel.floorHeightSetting.CurrentFloorNo;
					int		n;
					n = this.panel.floorHeightSetting.FloorCount + f;
					if (n < 0)
						n = 0;
					this.flatComboBoxFL.Selected = ((n));

				}

				// Setting Selected here can fire radioTypeComboBox_SelectedChanged, which does
				// nothing yet because bStarted is still false.
				this.radioTypeComboBox.Selected = this.panel.RadioType;
				this.textBoxHeight.ValueDouble = this.panel.Height;
				this.textBoxWidth.ValueDouble = this.panel.Width;
				this.textBoxDepth.ValueDouble = this.panel.Depth;
				this.textBoxIntervalFromBottom.ValueDouble = this.panel.IntervalFromBottom;
				// Replaces the index computed above with the floor stored in the panel.
				this.flatComboBoxFL.Selected = this.panel.SelectedFloor;

				// All nine buttons are cleared first, so exactly one ends up checked after the
				// switch.
				this.buttonAlignVLeftTop.Checked = false;
				this.buttonAlignVTop.Checked = false;
				this.buttonAlignVRightTop.Checked = false;
				this.buttonAlignVLeft.Checked = false;
				this.buttonAlignVCenter.Checked = false;
				this.buttonAlignVRight.Checked = false;
				this.buttonAlignVLeftBottom.Checked = false;
				this.buttonAlignVBottom.Checked = false;
				this.buttonAlignVRightBottom.Checked = false;

				switch (this.panel.Position)
				{
					case Alignment.LeftBottom:
						buttonAlignVLeftBottom.Checked = true;
						break;
					case Alignment.Bottom:
						buttonAlignVBottom.Checked = true;
						break;
					case Alignment.RightBottom:
						buttonAlignVRightBottom.Checked = true;
						break;
					case Alignment.Left:
						buttonAlignVLeft.Checked = true;
						break;
					case Alignment.Center:
						buttonAlignVCenter.Checked = true;
						break;
					case Alignment.Right:
						buttonAlignVRight.Checked = true;
						break;
					case Alignment.Top:
						buttonAlignVTop.Checked = true;
						break;
					case Alignment.RightTop:
						buttonAlignVRightTop.Checked = true;
						break;
					// LeftTop and any Alignment value not listed above both select the left-top
					// button.
					case Alignment.LeftTop:
					default:
						buttonAlignVLeftTop.Checked = true;
						break;
				}

				// Applies the enabled state for the type just loaded, because the guarded change
				// handler did not run during loading.
				this.SetControlEnabled();
			}

			// Set even when panel is null; the handlers still check panel before writing.
			this.bStarted = true;
		}

		/// <summary>
		/// Depth and interval-from-bottom stay enabled in all cases. A selected index matching none
		/// of the cases leaves the current enabled states unchanged.
		/// </summary>
		private void SetControlEnabled()
		{
			switch (this.radioTypeComboBox.Selected)
			{
				case (int)PillarCubeCreate.PillarCubeCreateRadioType.RectangleTwoPoints:
				case (int)PillarCubeCreate.PillarCubeCreateRadioType.RectangleFourPoints:
					this.textBoxHeight.Enabled = false;
					this.textBoxWidth.Enabled = false;
					this.groupBox1.Enabled = false;
					break;
				case (int)PillarCubeCreate.PillarCubeCreateRadioType.CubeCenter:
					this.textBoxHeight.Enabled = true;
					this.textBoxWidth.Enabled = true;
					this.groupBox1.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Stores the new type before recomputing which controls are enabled.
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted && (this.panel != null))
			{
				this.panel.RadioType = this.radioTypeComboBox.Selected;
				this.SetControlEnabled();
			}
		}

		/// <summary>
		/// Writes on every text change, so each keystroke updates panel.Height with the parsed
		/// value.
		/// </summary>
		private void textBoxHeight_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Height = this.textBoxHeight.ValueDouble;
			}
		}

		/// <summary>
		/// Same pattern as the height box, for panel.Width.
		/// </summary>
		private void textBoxWidth_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Width = this.textBoxWidth.ValueDouble;
			}
		}

		/// <summary>
		/// Same pattern for panel.Depth; depth is never disabled, so it applies to every creation
		/// type.
		/// </summary>
		private void textBoxDepth_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Depth = this.textBoxDepth.ValueDouble;
			}
		}

		/// <summary>
		/// Same pattern for panel.IntervalFromBottom, which is loaded in InitParam but not included
		/// in the Enter-key focus list.
		/// </summary>
		private void textBoxIntervalFromBottom_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.IntervalFromBottom = this.textBoxIntervalFromBottom.ValueDouble;
			}
		}

		/// <summary>
		/// Stores the combo index, not the floor name or floor number.
		/// </summary>
		private void flatComboBoxFL_SelectedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.SelectedFloor = this.flatComboBoxFL.Selected;
			}
		}

		/// <summary>
		/// Check states are updated even before bStarted is set; only the write to panel.Position
		/// waits for InitParam to finish.
		/// </summary>
		private void buttonAlignVLeftTop_Click(Object sender, EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = true;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;

			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.LeftTop;
			}
		}

		/// <summary>
		/// Same radio-group update as the left-top handler, selecting Top.
		/// </summary>
		private void buttonAlignVTop_Click(Object sender, EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = true;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;

			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.Top;
			}
		}

		/// <summary>
		/// Selects RightTop and clears the other eight buttons.
		/// </summary>
		private void buttonAlignVRightTop_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = true;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;

			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.RightTop;
			}
		}

		/// <summary>
		/// Selects Left and clears the other eight buttons.
		/// </summary>
		private void buttonAlignVLeft_Click(Object sender, EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = true;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;

			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.Left;
			}
		}

		/// <summary>
		/// Selects Center and clears the other eight buttons.
		/// </summary>
		private void buttonAlignVCenter_Click(Object sender, EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = true;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;

			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.Center;
			}
		}

		/// <summary>
		/// Selects Right and clears the other eight buttons.
		/// </summary>
		private void buttonAlignVRight_Click(Object sender, EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = true;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.Right;
			}
		}

		/// <summary>
		/// Selects LeftBottom and clears the other eight buttons.
		/// </summary>
		private void buttonAlignVLeftBottom_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = true;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = false;
			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.LeftBottom;
			}
		}

		/// <summary>
		/// Selects Bottom and clears the other eight buttons.
		/// </summary>
		private void buttonAlignVBottom_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = true;
			this.buttonAlignVRightBottom.Checked = false;

			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.Bottom;
			}
		}

		/// <summary>
		/// Selects RightBottom and clears the other eight buttons.
		/// </summary>
		private void buttonAlignVRightBottom_Click(object sender, System.EventArgs e)
		{
			this.buttonAlignVLeftTop.Checked = false;
			this.buttonAlignVTop.Checked = false;
			this.buttonAlignVRightTop.Checked = false;
			this.buttonAlignVLeft.Checked = false;
			this.buttonAlignVCenter.Checked = false;
			this.buttonAlignVRight.Checked = false;
			this.buttonAlignVLeftBottom.Checked = false;
			this.buttonAlignVBottom.Checked = false;
			this.buttonAlignVRightBottom.Checked = true;

			if (this.bStarted)
			{
				if (this.panel != null)
					this.panel.Position = Alignment.RightBottom;
			}
		}
	}
}
