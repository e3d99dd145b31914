/*
 * A Windows Forms panel for choosing one of four arc drawing modes along with a radius (or
 * diameter) and start and end angles. AcquireParameters loads the values from the application's
 * parameter store, and UpdateParameters writes them back. The selected mode is kept only in a
 * static field that all instances share. Once InitContextPanel links this panel to another panel,
 * each edit is copied to that panel. Until then, edits raise RadioChanged or call
 * CommandOperation.RepeatTemp.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.General
{
	public class ArcCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		private ValueBox fromAngleValueBox;

		private ValueBox toAngleValueBox;

		private FlatComboBox radioTypeComboBox;

		private RadiusTextBox radiusTextBox;

		private IContainer components;

		/// <summary>
		/// Shared by every instance and never persisted to Parameters, so the chosen mode lasts
		/// only for the process lifetime. UpdateParameters writes it and AcquireParameters reads
		/// it. It starts at 0.
		/// </summary>
		private static int radioTypeBackup;

		/// <summary>
		/// Null until InitContextPanel runs. While set, the change handlers copy the edited value
		/// into this panel instead of notifying the command.
		/// </summary>
		private ArcCreatePanel contextRibbon;

		public int RadioType
		{
			get { return radioTypeComboBox.Selected; }
			set { radioTypeComboBox.Selected = value; }
		}

		public double Radius
		{
			get { return radiusTextBox.Radius; }
			set { radiusTextBox.Radius = value; }
		}

		public double StartAngle
		{
			get { return fromAngleValueBox.ValueDouble; }
			set { fromAngleValueBox.ValueDouble = value; }
		}

		public double EndAngle
		{
			get { return toAngleValueBox.ValueDouble; }
			set { toAngleValueBox.ValueDouble = value; }
		}

		public bool IsDiameter
		{
			get { return radiusTextBox.IsDiameter; }
			set { radiusTextBox.IsDiameter = value; }
		}

		public event EventHandler RadioChanged;

		public ArcCreatePanel()
		{
			// If any setup step throws, the flag stays false and the finally block disposes the
			// partly built control. The exception still propagates.
			bool initialized = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				((Control)this).Text = "作図方法";
				// The angle preset list is optional. When it is absent, both angle boxes simply
				// have no preset items.
				ValueList valueList = ValleLia.Application.ValueLists["Angle"];
				if (valueList != null)
				{
					fromAngleValueBox.Items.AddRange(valueList.GetValueArray());
					toAngleValueBox.Items.AddRange(valueList.GetValueArray());
				}
				// The key order matches ItemImageKeyArray, so mode index n shows the nth image.
				string[] imageKeys = new string[4] { "ArcCenterAndPoints", "ArcPoints", "ArcCenter", "ArcOuterPoint" };
				((Label)radioTypeComboBox).ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, imageKeys);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.General.ArcCreatePanel));
			this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
			this.toAngleValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.fromAngleValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.SuspendLayout();
			// 
			// radiusTextBox
			// 
			resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
			this.radiusTextBox.Name = "radiusTextBox";
			this.radiusTextBox.SelectedChanged += new System.EventHandler(this.radiusTextBox_SelectedChanged);
			this.radiusTextBox.TextChanged += new System.EventHandler(this.radiusTextBox_TextChanged);
			// 
			// toAngleValueBox
			// 
			resources.ApplyResources(this.toAngleValueBox, "toAngleValueBox");
			this.toAngleValueBox.Name = "toAngleValueBox";
			this.toAngleValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Angle;
			this.toAngleValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
			this.toAngleValueBox.ValueChanged += new System.EventHandler(this.ToAngleValueBox_ValueChanged);
			// 
			// fromAngleValueBox
			// 
			resources.ApplyResources(this.fromAngleValueBox, "fromAngleValueBox");
			this.fromAngleValueBox.Name = "fromAngleValueBox";
			this.fromAngleValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Angle;
			this.fromAngleValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
			this.fromAngleValueBox.ValueChanged += new System.EventHandler(this.FromAngleValueBox_ValueChanged);
			// 
			// radioTypeComboBox
			// 
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ReadOnly;
			this.radioTypeComboBox.FlatStyle = false;
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "ArcCenterAndPoints",
        "ArcPoints",
        "ArcCenter",
        "ArcOuterPoint"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 2;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
			// 
			// ArcCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radiusTextBox);
			this.Controls.Add(this.toAngleValueBox);
			this.Controls.Add(this.fromAngleValueBox);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "ArcCreatePanel";
			this.ResumeLayout(false);

		}

		protected virtual void OnRadioChanged(EventArgs e)
		{
			EventHandler radioChanged = this.RadioChanged;
			if (radioChanged != null)
			{
				radioChanged(this, e);
			}
		}

		/// <summary>
		/// Defaults apply when a key is missing: a radius of 1000, a start angle of 0 and an end
		/// angle of 90. The enable rule is applied here as well so the inputs match the restored
		/// mode; for example, mode 0 or 1 greys out the radius and both angles.
		/// </summary>
		public virtual void AcquireParameters()
		{
			RadioType = radioTypeBackup;
			Radius = ValleLia.Application.Parameters.GetDouble("CmdPanel.General.CreatePanel.EllipseRadiusX", 1000.0);
			radiusTextBox.IsDiameter = ValleLia.Application.Parameters.get_Boolean("CmdPanel.General.CreatePanel.IsDiameter");
			fromAngleValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.General.CreatePanel.StartAngle", 0.0);
			toAngleValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble("CmdPanel.General.CreatePanel.EndAngle", 90.0);
			((Control)radiusTextBox).Enabled = radioTypeComboBox.Selected == 2 || radioTypeComboBox.Selected == 3;
			fromAngleValueBox.Enabled = radioTypeComboBox.Selected == 2 || radioTypeComboBox.Selected == 3;
			toAngleValueBox.Enabled = radioTypeComboBox.Selected == 2 || radioTypeComboBox.Selected == 3;
		}

		public virtual void UpdateParameters()
		{
			// The mode goes only to the static field, while the other four values go to the
			// parameter store.
			radioTypeBackup = RadioType;
			ValleLia.Application.Parameters.set_Double("CmdPanel.General.CreatePanel.EllipseRadiusX", Radius);
			ValleLia.Application.Parameters.set_Boolean("CmdPanel.General.CreatePanel.IsDiameter", radiusTextBox.IsDiameter);
			ValleLia.Application.Parameters.set_Double("CmdPanel.General.CreatePanel.StartAngle", fromAngleValueBox.ValueDouble);
			ValleLia.Application.Parameters.set_Double("CmdPanel.General.CreatePanel.EndAngle", toAngleValueBox.ValueDouble);
		}

		/// <summary>
		/// Only the two angle boxes join Enter-key group 0. The radius box and the mode combo are
		/// skipped.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(fromAngleValueBox, 0);
			list.Add(toAngleValueBox, 0);
		}

		/// <summary>
		/// On a first call, the values are copied before contextRibbon is set. Any change events
		/// raised by these assignments therefore take the unlinked path.
		/// </summary>
		public void InitContextPanel(ArcCreatePanel control)
		{
			RadioType = control.RadioType;
			IsDiameter = control.IsDiameter;
			Radius = control.Radius;
			StartAngle = control.StartAngle;
			EndAngle = control.EndAngle;
			contextRibbon = control;
			// This is called directly with null arguments to refresh the enabled state. Because
			// the panel is now linked, it also writes RadioType back to control.
			RadioTypeComboBox_SelectedChanged(this, null);
		}

		/// <summary>
		/// Modes 2 and 3 enable the radius and angle inputs, and other modes disable them.
		/// </summary>
		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			((Control)radiusTextBox).Enabled = radioTypeComboBox.Selected == 2 || radioTypeComboBox.Selected == 3;
			fromAngleValueBox.Enabled = radioTypeComboBox.Selected == 2 || radioTypeComboBox.Selected == 3;
			toAngleValueBox.Enabled = radioTypeComboBox.Selected == 2 || radioTypeComboBox.Selected == 3;
			if (contextRibbon != null)
			{
				contextRibbon.RadioType = RadioType;
			}
			else
			{
				OnRadioChanged(e);
			}
		}

		/// <summary>
		/// The handlers below share one pattern: when linked, they copy the single changed value to
		/// the linked panel; otherwise they leave the reaction to CommandOperation.RepeatTemp.
		/// </summary>
		private void radiusTextBox_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.Radius = Radius;
			}
			else
			{
				CommandOperation.RepeatTemp();
			}
		}

		private void radiusTextBox_SelectedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.IsDiameter = IsDiameter;
			}
			else
			{
				CommandOperation.RepeatTemp();
			}
		}

		private void FromAngleValueBox_ValueChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.StartAngle = StartAngle;
			}
			else
			{
				CommandOperation.RepeatTemp();
			}
		}

		private void ToAngleValueBox_ValueChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.EndAngle = EndAngle;
			}
			else
			{
				CommandOperation.RepeatTemp();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure the base class releases its resources even if disposing
			// the component container throws.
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
