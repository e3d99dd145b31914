/*
 * Shows a borderless drop-down form of check boxes and radio buttons for choosing what a viewport
 * shows. The owner reads or sets each control through the Checked properties and listens to the
 * public events, which relay each control's CheckedChanged. The owner places the form under an
 * anchor control with SetBounds. Showing the form registers it with Application.FormManager as a
 * drop-down, and closing it removes it again. Return or Escape closes the form, and each of the
 * two setting buttons closes it and then sends a named command to the main form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public class ViewportPanelShowEntitiesDropDown : Form
	{
		/// <summary>
		/// Check-box events are raised with this form as sender and null EventArgs each time the
		/// box changes, so handlers must not dereference e.
		/// </summary>
		public event EventHandler CheckBoxPrivate_CheckChanged;

		public event EventHandler CheckBoxCommonTopPlane_CheckChanged;

		public event EventHandler CheckBoxGrid_CheckChanged;

		public event EventHandler CheckBoxArch_CheckChanged;

		public event EventHandler CheckBoxFloor_CheckChanged;

		public event EventHandler CheckBoxPlaneBasePoint_CheckChanged;

		/// <summary>
		/// Radio-button events are raised only for the button that became checked, not for the one
		/// that was cleared.
		/// </summary>
		public event EventHandler RadioButtonDouble_CheckChanged;

		public event EventHandler RadioButtonSingle_CheckChanged;

		public event EventHandler RadioButtonBase_CheckChanged;

		private GroupBox groupBoxShow;

		private CheckBox checkBoxCommonTopPlane;

		private CheckBox checkBoxPrivate;

		private ValleLia.Forms.Controls.FlatButton entityTypeOpacitySettingButton;

		private CheckBox checkBoxGrid;

		private GroupBox groupBoxLine;

		private CheckBox checkBoxFloor;

		private CheckBox checkBoxArch;

		private ValleLia.Forms.Controls.FlatButton gridSettingButton;

		private GroupBox groupBoxDoubleSingle;

		private RadioButton radioButtonDouble;

		private RadioButton radioButtonBase;

		private RadioButton radioButtonSingle;

		private CheckBox checkBoxPlaneBasePoint;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Assigning a new value here changes the box, so the matching CheckBoxPrivate_CheckChanged
		/// event fires as well; the same holds for every Checked property below.
		/// </summary>
		public bool CheckedPrivate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = checkBoxPrivate.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxPrivate.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool CheckedCommonTopPlane
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = checkBoxCommonTopPlane.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxCommonTopPlane.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool CheckedGrid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = checkBoxGrid.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxGrid.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool CheckedArch
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = checkBoxArch.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxArch.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool CheckedFloor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = checkBoxFloor.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxFloor.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool CheckedPlaneBasePoint
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = checkBoxPlaneBasePoint.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxPlaneBasePoint.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Setting true checks this button and clears the other buttons in groupBoxDoubleSingle,
		/// which raises only RadioButtonDouble_CheckChanged.
		/// </summary>
		public bool CheckedRadioButtonDouble
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = radioButtonDouble.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				radioButtonDouble.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool CheckedRadioButtonSingle
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = radioButtonSingle.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				radioButtonSingle.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool CheckedRadioButtonBase
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = radioButtonBase.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				radioButtonBase.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The fixed single border set here replaces the None border set in InitializeComponent. If
		/// initialization throws, the partly built form is disposed before the exception
		/// propagates.
		/// </summary>
		public ViewportPanelShowEntitiesDropDown()
		{
			bool succeeded = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				FormBorderStyle = FormBorderStyle.FixedSingle;
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Disposes the component container when one exists. Dispose calls this before the base
		/// Form dispose.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds three group boxes and the opacity button. radioButtonDouble is checked before its
		/// handler is attached, so this default selection raises no event.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ViewportPanelShowEntitiesDropDown));
			groupBoxShow = new GroupBox();
			checkBoxCommonTopPlane = new CheckBox();
			checkBoxPrivate = new CheckBox();
			entityTypeOpacitySettingButton = new ValleLia.Forms.Controls.FlatButton();
			checkBoxGrid = new CheckBox();
			groupBoxLine = new GroupBox();
			checkBoxPlaneBasePoint = new CheckBox();
			gridSettingButton = new ValleLia.Forms.Controls.FlatButton();
			checkBoxFloor = new CheckBox();
			checkBoxArch = new CheckBox();
			groupBoxDoubleSingle = new GroupBox();
			radioButtonSingle = new RadioButton();
			radioButtonDouble = new RadioButton();
			radioButtonBase = new RadioButton();
			groupBoxShow.SuspendLayout();
			groupBoxLine.SuspendLayout();
			groupBoxDoubleSingle.SuspendLayout();
			SuspendLayout();
			componentResourceManager.ApplyResources(groupBoxShow, "groupBoxShow");
			groupBoxShow.BackColor = SystemColors.Control;
			groupBoxShow.Controls.Add(checkBoxCommonTopPlane);
			groupBoxShow.Controls.Add(checkBoxPrivate);
			groupBoxShow.ForeColor = SystemColors.ControlText;
			groupBoxShow.Name = "groupBoxShow";
			groupBoxShow.TabStop = false;
			componentResourceManager.ApplyResources(checkBoxCommonTopPlane, "checkBoxCommonTopPlane");
			checkBoxCommonTopPlane.Name = "checkBoxCommonTopPlane";
			checkBoxCommonTopPlane.UseVisualStyleBackColor = true;
			checkBoxCommonTopPlane.CheckedChanged += CheckBoxCommonTopPlane_CheckedChanged;
			componentResourceManager.ApplyResources(checkBoxPrivate, "checkBoxPrivate");
			checkBoxPrivate.Name = "checkBoxPrivate";
			checkBoxPrivate.UseVisualStyleBackColor = true;
			checkBoxPrivate.CheckedChanged += CheckBoxPrivate_CheckedChanged;
			componentResourceManager.ApplyResources(entityTypeOpacitySettingButton, "entityTypeOpacitySettingButton");
			entityTypeOpacitySettingButton.ButtonImageKey = "Doc.ViewportBar.ShowEntities";
			entityTypeOpacitySettingButton.FlatStyle = false;
			entityTypeOpacitySettingButton.Name = "entityTypeOpacitySettingButton";
			entityTypeOpacitySettingButton.ShowImage = true;
			entityTypeOpacitySettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			entityTypeOpacitySettingButton.ButtonClick += EntityTypeOpacitySettingButton_ButtonClick;
			componentResourceManager.ApplyResources(checkBoxGrid, "checkBoxGrid");
			checkBoxGrid.Name = "checkBoxGrid";
			checkBoxGrid.UseVisualStyleBackColor = true;
			checkBoxGrid.CheckedChanged += CheckBoxGrid_CheckedChanged;
			componentResourceManager.ApplyResources(groupBoxLine, "groupBoxLine");
			groupBoxLine.BackColor = SystemColors.Control;
			groupBoxLine.Controls.Add(checkBoxPlaneBasePoint);
			groupBoxLine.Controls.Add(gridSettingButton);
			groupBoxLine.Controls.Add(checkBoxFloor);
			groupBoxLine.Controls.Add(checkBoxArch);
			groupBoxLine.Controls.Add(checkBoxGrid);
			groupBoxLine.ForeColor = SystemColors.ControlText;
			groupBoxLine.Name = "groupBoxLine";
			groupBoxLine.TabStop = false;
			componentResourceManager.ApplyResources(checkBoxPlaneBasePoint, "checkBoxPlaneBasePoint");
			checkBoxPlaneBasePoint.Name = "checkBoxPlaneBasePoint";
			checkBoxPlaneBasePoint.UseVisualStyleBackColor = true;
			checkBoxPlaneBasePoint.CheckedChanged += CheckBoxPlaneBasePoint_CheckedChanged;
			componentResourceManager.ApplyResources(gridSettingButton, "gridSettingButton");
			gridSettingButton.FlatStyle = false;
			gridSettingButton.Name = "gridSettingButton";
			gridSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			gridSettingButton.ButtonClick += GridSettingButton_ButtonClick;
			componentResourceManager.ApplyResources(checkBoxFloor, "checkBoxFloor");
			checkBoxFloor.Name = "checkBoxFloor";
			checkBoxFloor.UseVisualStyleBackColor = true;
			checkBoxFloor.CheckedChanged += CheckBoxFloor_CheckedChanged;
			componentResourceManager.ApplyResources(checkBoxArch, "checkBoxArch");
			checkBoxArch.Name = "checkBoxArch";
			checkBoxArch.UseVisualStyleBackColor = true;
			checkBoxArch.CheckedChanged += CheckBoxArch_CheckedChanged;
			componentResourceManager.ApplyResources(groupBoxDoubleSingle, "groupBoxDoubleSingle");
			groupBoxDoubleSingle.Controls.Add(radioButtonSingle);
			groupBoxDoubleSingle.Controls.Add(radioButtonDouble);
			groupBoxDoubleSingle.Controls.Add(radioButtonBase);
			groupBoxDoubleSingle.Name = "groupBoxDoubleSingle";
			groupBoxDoubleSingle.TabStop = false;
			componentResourceManager.ApplyResources(radioButtonSingle, "radioButtonSingle");
			radioButtonSingle.Name = "radioButtonSingle";
			radioButtonSingle.UseVisualStyleBackColor = true;
			radioButtonSingle.CheckedChanged += RadioButtonSingle_CheckedChanged;
			componentResourceManager.ApplyResources(radioButtonDouble, "radioButtonDouble");
			radioButtonDouble.Checked = true;
			radioButtonDouble.Name = "radioButtonDouble";
			radioButtonDouble.TabStop = true;
			radioButtonDouble.UseVisualStyleBackColor = true;
			radioButtonDouble.CheckedChanged += RadioButtonDouble_CheckedChanged;
			componentResourceManager.ApplyResources(radioButtonBase, "radioButtonBase");
			radioButtonBase.Name = "radioButtonBase";
			radioButtonBase.UseVisualStyleBackColor = true;
			radioButtonBase.CheckedChanged += RadioButtonBase_CheckedChanged;
			componentResourceManager.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			ControlBox = false;
			Controls.Add(groupBoxDoubleSingle);
			Controls.Add(groupBoxLine);
			Controls.Add(entityTypeOpacitySettingButton);
			Controls.Add(groupBoxShow);
			FormBorderStyle = FormBorderStyle.None;
			Name = "ViewportPanelShowEntitiesDropDown";
			ShowInTaskbar = false;
			groupBoxShow.ResumeLayout(false);
			groupBoxShow.PerformLayout();
			groupBoxLine.ResumeLayout(false);
			groupBoxDoubleSingle.ResumeLayout(false);
			groupBoxDoubleSingle.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Return and Escape both close the form and return true, so the key is consumed. Every
		/// other key goes to the base handling.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				Close();
				return true;
			}
			if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			Application.FormManager.Remove(this);
		}

		/// <summary>
		/// Converts the anchor's client rectangle to screen coordinates and passes it with the
		/// form's current size to GetDropDownBounds, which supplies the new bounds. A null anchor
		/// leaves the bounds unchanged.
		/// </summary>
		public void SetBounds(Control dropedControl)
		{
			if (dropedControl != null)
			{
				Rectangle rectangle = dropedControl.ClientRectangle;
				rectangle = dropedControl.RectangleToScreen(rectangle);
				Size size = Size;
				Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(rectangle, size);
				base.Bounds = dropDownBounds;
				GC.KeepAlive(this);
			}
		}

		private void CheckBoxPrivate_CheckedChanged(object sender, EventArgs e)
		{
			CheckBoxPrivate_CheckChanged?.Invoke(this, null);
		}

		private void CheckBoxCommonTopPlane_CheckedChanged(object sender, EventArgs e)
		{
			CheckBoxCommonTopPlane_CheckChanged?.Invoke(this, null);
		}

		private void CheckBoxGrid_CheckedChanged(object sender, EventArgs e)
		{
			CheckBoxGrid_CheckChanged?.Invoke(this, null);
		}

		private void CheckBoxArch_CheckedChanged(object sender, EventArgs e)
		{
			CheckBoxArch_CheckChanged?.Invoke(this, null);
		}

		private void CheckBoxFloor_CheckedChanged(object sender, EventArgs e)
		{
			CheckBoxFloor_CheckChanged?.Invoke(this, null);
		}

		private void CheckBoxPlaneBasePoint_CheckedChanged(object sender, EventArgs e)
		{
			CheckBoxPlaneBasePoint_CheckChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Switching from Double to Single raises CheckedChanged on both buttons. Only Single's
		/// handler finds its button checked, so one event reaches subscribers.
		/// </summary>
		private void RadioButtonDouble_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonDouble.Checked)
			{
				RadioButtonDouble_CheckChanged?.Invoke(this, null);
			}
		}

		private void RadioButtonSingle_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonSingle.Checked)
			{
				RadioButtonSingle_CheckChanged?.Invoke(this, null);
			}
		}

		private void RadioButtonBase_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonBase.Checked)
			{
				RadioButtonBase_CheckChanged?.Invoke(this, null);
			}
		}

		/// <summary>
		/// The form closes before the command is dispatched. GridSettingButton_ButtonClick follows
		/// the same order with the grid pitch command.
		/// </summary>
		private void EntityTypeOpacitySettingButton_ButtonClick(object sender, EventArgs e)
		{
			Close();
			string command = "Main.ViewportBarSettings.EntityTypeOpacitySetting";
			Application.MainForm.OnCommand(command);
			GC.KeepAlive(this);
		}

		private void GridSettingButton_ButtonClick(object sender, EventArgs e)
		{
			Close();
			string command = "Main.ViewportBarSettings.GridPitch";
			Application.MainForm.OnCommand(command);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The finally block runs the base dispose even if disposing the components throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
	}
}
