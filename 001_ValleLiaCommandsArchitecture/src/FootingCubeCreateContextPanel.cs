/*
 * A WinForms user control that edits the creation settings of a cube footing, which are held by a
 * FootingCubeCreatePanel. The constructor builds the controls, then InitParam copies the panel's
 * radio type, sizes, interval from top, floor and position into them and sets bStarted. After
 * that, each change handler writes its edited value straight back to the panel, so the panel holds
 * the settings and this control mirrors them. The radio type selection decides whether height,
 * width and the nine-button alignment group can be edited. If construction throws, the control
 * disposes itself before rethrowing.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Implements IMoveFocusByEnterKey through the MoveFocusByEnterKey method below.
	/// </summary>
	public class FootingCubeCreateContextPanel : System.Windows.Forms.UserControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		public FootingCubeCreateContextPanel(FootingCubeCreatePanel panel)
		{
			try
			{
				// InitializeComponent must run first, because InitParam reads and writes the
				// controls it creates.
				this.InitializeComponent();
				global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// Kept false while InitParam loads the controls, so the change events raised by
				// that loading do not write values back into the panel.
				this.bStarted = false;
				this.panel = panel;
				this.InitParam();
			}
			catch
			{
				// Releases whatever controls were created before the failure; the bare throw then
				// rethrows the original exception to the caller.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Holds three image items. Index 0 and 2 disable the height, width and alignment inputs,
		/// and index 1 enables them (see SetControlEnabled).
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;

		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxHeight1;

		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWidth1;

		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxDepth1;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// The nine alignment buttons work as one single-choice group: every click handler unchecks
		/// the other eight and checks its own.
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
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxIntervalFromTop;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
		/// <summary>
		/// Stays null unless something adds components to it, which is why DisposeComponents checks
		/// for null.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Owner and store of the settings. Every handler checks it for null before writing to it.
		/// </summary>
		private ValleLia.Commands.Architecture.FootingCubeCreatePanel panel;

		/// <summary>
		/// Gate that lets the handlers write to the panel only after InitParam has finished.
		/// </summary>
		private bool bStarted;

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// When disposing, the base Dispose runs in a finally block, so the control is still
			// torn down even if disposing the components throws.
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}

		private void DisposeComponents()
		{
			System.ComponentModel.Container obj = this.components;
			if (obj != null)
			{
				((System.IDisposable)obj).Dispose();
			}
			// Keeps this instance reachable until the disposal above has completed.
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Designer-style setup. ApplyResources loads layout and text from the resources, and
		/// layout is suspended until every control is configured. The event handlers wired here
		/// fire when InitParam later sets values, which is the reason for the bStarted gate.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Architecture.FootingCubeCreateContextPanel));
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxHeight1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWidth1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxDepth1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxIntervalFromTop = new ValleLia.Forms.Controls.TextBoxWithHeadline();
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
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ItemsVerticalShow;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] { "RectangleTwoPoints", "CubeCenter", "RectangleFourPoints" };
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			componentResourceManager.ApplyResources(this.textBoxHeight1, "textBoxHeight1");
			this.textBoxHeight1.Name = "textBoxHeight1";
			this.textBoxHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.textBoxHeight1.TextChanged += new System.EventHandler(this.textBoxHeight1_TextChanged);
			componentResourceManager.ApplyResources(this.textBoxWidth1, "textBoxWidth1");
			this.textBoxWidth1.Name = "textBoxWidth1";
			this.textBoxWidth1.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.textBoxWidth1.TextChanged += new System.EventHandler(this.textBoxWidth1_TextChanged);
			componentResourceManager.ApplyResources(this.textBoxDepth1, "textBoxDepth1");
			this.textBoxDepth1.Name = "textBoxDepth1";
			this.textBoxDepth1.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.textBoxDepth1.TextChanged += new System.EventHandler(this.textBoxDepth1_TextChanged);
			componentResourceManager.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
			this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
			this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.textBoxIntervalFromTop.TextChanged += new System.EventHandler(this.textBoxIntervalFromTop_TextChanged);
			componentResourceManager.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.flatComboBoxFL_SelectedChanged);
			componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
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
			componentResourceManager.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
			componentResourceManager.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxIntervalFromTop);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxDepth1);
			this.Controls.Add(this.textBoxWidth1);
			this.Controls.Add(this.textBoxHeight1);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "FootingCubeCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Registers height, width and depth, in that order, all under group 0. The interval box
		/// and both combo boxes are left out.
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxHeight1, 0);
			list.Add(this.textBoxWidth1, 0);
			list.Add(this.textBoxDepth1, 0);
			System.GC.KeepAlive(this);
		}

		
		private void InitParam()
		{
			FootingCubeCreatePanel panel = this.panel;
			// With no panel, the controls keep their designer defaults and only bStarted is set.
			if (panel != null)
			{
				FloorHeightSetting floorHeightSetting = panel.floorHeightSetting;
				// The floor list is filled only when a floor setting exists and has at least one
				// floor.
				if (floorHeightSetting != null && floorHeightSetting.FloorCount > 0)
				{
					FloorHeightSetting setting = this.panel.floorHeightSetting;
					this.flatComboBoxFL.Items.AddRange(setting.GetNamesArray());
					// The start index is FloorCount - 2 - CurrentFloorNo. For example, 5 floors
					// with current floor 1 gives 5 - 2 - 1 = 2, while current floor 4 gives -1,
					// which the branch below clamps to 0.
					int offset = -2 - this.panel.floorHeightSetting.CurrentFloorNo;
					int floorIndex = this.panel.floorHeightSetting.FloorCount + offset;
					int clampedIndex;
					if (floorIndex >= 0)
					{
						clampedIndex = floorIndex;
					}
					else
					{
						clampedIndex = 0;
					}
					floorIndex = clampedIndex;
					this.flatComboBoxFL.Selected = floorIndex;
				}
				this.radioTypeComboBox.Selected = this.panel.RadioType;
				this.textBoxHeight1.ValueDouble = this.panel.Height1;
				this.textBoxWidth1.ValueDouble = this.panel.Width1;
				this.textBoxDepth1.ValueDouble = this.panel.Depth1;
				this.textBoxIntervalFromTop.ValueDouble = this.panel.IntervalFromTop;
				// Sets the selection from the panel's stored floor, replacing the index chosen
				// above.
				this.flatComboBoxFL.Selected = this.panel.SelectedFloor;
				// Clears the whole group first, so that exactly one button ends up checked after
				// the switch.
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
				case ValleLia.Drawing.Text.Alignment.LeftTop:
				// Any Position value not listed below shows LeftTop as checked. The panel's
				// Position itself is left unchanged.
				default:
					this.buttonAlignVLeftTop.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.Top:
					this.buttonAlignVTop.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.RightTop:
					this.buttonAlignVRightTop.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.Left:
					this.buttonAlignVLeft.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.Center:
					this.buttonAlignVCenter.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.Right:
					this.buttonAlignVRight.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.LeftBottom:
					this.buttonAlignVLeftBottom.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.Bottom:
					this.buttonAlignVBottom.Checked = true;
					break;
				case ValleLia.Drawing.Text.Alignment.RightBottom:
					this.buttonAlignVRightBottom.Checked = true;
					break;
				}
				// Runs after radioTypeComboBox has been set, so the enabled state matches the
				// loaded type.
				this.SetControlEnabled();
			}
			// Set even when panel is null. From here on, user edits reach the handlers' panel
			// checks.
			this.bStarted = true;
		}

		/// <summary>
		/// Only selections 0, 1 and 2 change the state; any other value leaves the enabled flags as
		/// they were. The depth and interval boxes and the floor combo are never touched here.
		/// </summary>
		private void SetControlEnabled()
		{
			int selected = this.radioTypeComboBox.Selected;
			if (selected == 0 || selected == 2)
			{
				this.textBoxHeight1.Enabled = false;
				this.textBoxWidth1.Enabled = false;
				this.groupBox1.Enabled = false;
			}
			else if (selected == 1)
			{
				this.textBoxHeight1.Enabled = true;
				this.textBoxWidth1.Enabled = true;
				this.groupBox1.Enabled = true;
			}
			System.GC.KeepAlive(this);
		}

		
		private void radioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			// Writes the new type first and then recomputes which inputs are enabled, so the panel
			// and the UI agree.
			if (this.bStarted && this.panel != null)
			{
				this.panel.RadioType = this.radioTypeComboBox.Selected;
				this.SetControlEnabled();
			}
		}

		/// <summary>
		/// Fires on each text change, so the panel receives the parsed ValueDouble after every
		/// keystroke, not only when editing ends.
		/// </summary>
		private void textBoxHeight1_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					this.panel.Height1 = this.textBoxHeight1.ValueDouble;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same write-through as height, here for the width value.
		/// </summary>
		private void textBoxWidth1_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					this.panel.Width1 = this.textBoxWidth1.ValueDouble;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Depth stays editable for every radio type, so this write-through applies in all modes.
		/// </summary>
		private void textBoxDepth1_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					this.panel.Depth1 = this.textBoxDepth1.ValueDouble;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Writes the interval from top to the panel. This box is not part of the Enter-key focus
		/// order.
		/// </summary>
		private void textBoxIntervalFromTop_TextChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					this.panel.IntervalFromTop = this.textBoxIntervalFromTop.ValueDouble;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Stores the selected floor index in the panel, the same value InitParam reads back from
		/// SelectedFloor.
		/// </summary>
		private void flatComboBoxFL_SelectedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted)
			{
				if (this.panel != null)
				{
					this.panel.SelectedFloor = this.flatComboBoxFL.Selected;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The check marks update even before bStarted is set, but the panel's Position changes
		/// only after it.
		/// </summary>
		private void buttonAlignVLeftTop_Click(object sender, System.EventArgs e)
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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.LeftTop;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same pattern as LeftTop, selecting Top.
		/// </summary>
		private void buttonAlignVTop_Click(object sender, System.EventArgs e)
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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.Top;
				}
				System.GC.KeepAlive(this);
			}
		}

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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.RightTop;
				}
				System.GC.KeepAlive(this);
			}
		}

		private void buttonAlignVLeft_Click(object sender, System.EventArgs e)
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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.Left;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same pattern, selecting Center.
		/// </summary>
		private void buttonAlignVCenter_Click(object sender, System.EventArgs e)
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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.Center;
				}
				System.GC.KeepAlive(this);
			}
		}

		private void buttonAlignVRight_Click(object sender, System.EventArgs e)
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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.Right;
				}
				System.GC.KeepAlive(this);
			}
		}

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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.LeftBottom;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same pattern, selecting Bottom.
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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.Bottom;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same pattern, selecting RightBottom. This is the last of the nine handlers that keep the
		/// group single-choice.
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
				FootingCubeCreatePanel panel = this.panel;
				if (panel != null)
				{
					panel.Position = ValleLia.Drawing.Text.Alignment.RightBottom;
				}
				System.GC.KeepAlive(this);
			}
		}
	}
}
