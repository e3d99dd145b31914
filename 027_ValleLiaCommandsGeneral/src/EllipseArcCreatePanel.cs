/*
 * Holds the inputs for creating an elliptical arc: a construction mode plus two radii, a start and
 * end angle and a slope. AcquireParameters fills the controls from Application.Parameters with
 * fallback defaults, and UpdateParameters writes them back under the same keys. The mode is kept
 * only in a static field shared by every instance, not in the parameter store. A panel linked to
 * another through InitContextPanel forwards each edit to that panel. Otherwise, value edits call
 * CommandOperation.RepeatTemp and mode changes raise RadioChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.General;

namespace ValleLia.Commands.General
{
	public class EllipseArcCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxRadiusY;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxRadiusX;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAngleFrom;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAngleTo;
		private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSlope;
		private System.ComponentModel.Container components = null;

		public EllipseArcCreatePanel()
		{
			this.InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "作図方法";

			ValueList  valueList;
			// One "Angle" list supplies the preset items for the start, end and slope boxes; if no
			// list is registered, all three start with no items.
			valueList = (ValueList)Application.ValueLists["Angle"];
			if(valueList != null) 
			{
				this.comboBoxAngleFrom.Items.AddRange(valueList.GetValueArray());
				this.comboBoxAngleTo.Items.AddRange(valueList.GetValueArray());
				this.comboBoxSlope.Items.AddRange(valueList.GetValueArray());
			}

			this.radioTypeComboBox.ImageList = Application.SmallImages.CreateImageList(16,16,new string[] {"EllipseArcCenter","EllipseArcPoints"});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EllipseArcCreatePanel));
			this.textBoxRadiusX = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxRadiusY = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.comboBoxAngleFrom = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxAngleTo = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.comboBoxSlope = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();

			resources.ApplyResources(this.textBoxRadiusX, "textBoxRadiusX");
			this.textBoxRadiusX.Name = "textBoxRadiusX";
			this.textBoxRadiusX.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxRadiusX.TextChanged += new System.EventHandler(this.textBoxRadiusX_TextChanged);

			resources.ApplyResources(this.textBoxRadiusY, "textBoxRadiusY");
			this.textBoxRadiusY.Name = "textBoxRadiusY";
			this.textBoxRadiusY.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxRadiusY.TextChanged += new System.EventHandler(this.textBoxRadiusY_TextChanged);

			resources.ApplyResources(this.comboBoxAngleFrom, "comboBoxAngleFrom");
			this.comboBoxAngleFrom.Name = "comboBoxAngleFrom";
			this.comboBoxAngleFrom.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxAngleFrom.TextChanged += new System.EventHandler(this.comboBoxAngleFrom_TextChanged);

			resources.ApplyResources(this.comboBoxAngleTo, "comboBoxAngleTo");
			this.comboBoxAngleTo.Name = "comboBoxAngleTo";
			this.comboBoxAngleTo.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxAngleTo.TextChanged += new System.EventHandler(this.comboBoxAngleTo_TextChanged);

			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {"EllipseArcPoints","EllipseArcCenter"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 1;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);

			resources.ApplyResources(this.comboBoxSlope, "comboBoxSlope");
			this.comboBoxSlope.Name = "comboBoxSlope";
			this.comboBoxSlope.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxSlope.TextChanged += new System.EventHandler(this.comboBoxSlope_TextChanged);

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxSlope);
			this.Controls.Add(this.comboBoxAngleTo);
			this.Controls.Add(this.comboBoxAngleFrom);
			this.Controls.Add(this.textBoxRadiusY);
			this.Controls.Add(this.textBoxRadiusX);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "EllipseArcCreatePanel";
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Raised only by a panel with no linked panel, after the mode changes and the field
		/// enabling has been updated.
		/// </summary>
		public event System.EventHandler  RadioChanged;

		/// <summary>
		/// Mode 1 is the only value that enables the radius, angle and slope inputs (see
		/// RadioTypeComboBox_SelectedChanged).
		/// </summary>
		public int RadioType
		{
			get {return radioTypeComboBox.Selected;}
			set {radioTypeComboBox.Selected = value;}
		}
		public double RadiusX
		{
			get {return textBoxRadiusX.ValueDouble;}
			set {textBoxRadiusX.ValueDouble = value;}
		}

		public double RadiusY
		{
			get {return textBoxRadiusY.ValueDouble;}
			set {textBoxRadiusY.ValueDouble = value;}
		}

		public double StartAngle
		{
			get {return comboBoxAngleFrom.ValueDouble; }
			set {comboBoxAngleFrom.ValueDouble = value;}
		}

		public double EndAngle
		{
			get {return comboBoxAngleTo.ValueDouble; }
			set {comboBoxAngleTo.ValueDouble = value;}
		}

		public double Slope
		{
			get {return comboBoxSlope.ValueDouble;}
			set {comboBoxSlope.ValueDouble = value;}
		}

		/// <summary>
		/// Static, so the last mode saved by any instance is what the next AcquireParameters
		/// restores; it starts at 0 and is never written to Application.Parameters.
		/// </summary>
		private static int radioTypeBackup;

		/// <summary>
		/// Defaults apply when a key is absent: radius X 1000, radius Y 800, start angle 0, end
		/// angle 90, slope 0.
		/// </summary>
		public virtual void AcquireParameters()
		{
			this.RadioType = radioTypeBackup;
			this.textBoxRadiusX.ValueDouble     = Application.Parameters.GetDouble(  "CmdPanel.General.CreatePanel.EllipseRadiusX", 1000.0);
			this.textBoxRadiusY.ValueDouble     = Application.Parameters.GetDouble(  "CmdPanel.General.CreatePanel.EllipseRadiusY", 800.0);
			this.comboBoxAngleFrom.ValueDouble  = Application.Parameters.GetDouble(  "CmdPanel.General.CreatePanel.EllipseStartAngle", 0.0);
			this.comboBoxAngleTo.ValueDouble    = Application.Parameters.GetDouble(  "CmdPanel.General.CreatePanel.EllipseEndAngle", 90.0);
			this.comboBoxSlope.ValueDouble 		= Application.Parameters.GetDouble(  "CmdPanel.General.CreatePanel.EllipseSlope", 0.0);
		}

		/// <summary>
		/// Uses the same keys as AcquireParameters, so a later AcquireParameters on any instance
		/// reads back these values.
		/// </summary>
		public virtual void UpdateParameters()
		{
			radioTypeBackup = this.RadioType;

			Application.Parameters.set_Double(  "CmdPanel.General.CreatePanel.EllipseRadiusX",       this.textBoxRadiusX.ValueDouble);
			Application.Parameters.set_Double(  "CmdPanel.General.CreatePanel.EllipseRadiusY",       this.textBoxRadiusY.ValueDouble);
			Application.Parameters.set_Double(  "CmdPanel.General.CreatePanel.EllipseStartAngle",    this.comboBoxAngleFrom.ValueDouble);
			Application.Parameters.set_Double(  "CmdPanel.General.CreatePanel.EllipseEndAngle", 		this.comboBoxAngleTo.ValueDouble);
			Application.Parameters.set_Double(  "CmdPanel.General.CreatePanel.EllipseSlope", 		this.comboBoxSlope.ValueDouble);
		}

		/// <summary>
		/// The radii form group 0 and the two angles group 1; the slope box and the mode selector
		/// are not added.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(textBoxRadiusX,0);
			list.Add(textBoxRadiusY,0);
			list.Add(comboBoxAngleFrom,1);
			list.Add(comboBoxAngleTo,1);
		}

		/// <summary>
		/// When set, this panel mirrors the referenced panel: edits here are copied there instead
		/// of refreshing the preview.
		/// </summary>
		private EllipseArcCreatePanel contextRibbon;
		/// <summary>
		/// All six values are copied before the link is stored. The final call then sets field
		/// enabling for the copied mode and, with the link now set, writes that mode back to the
		/// source panel instead of raising RadioChanged.
		/// </summary>
		public void InitContextPanel(EllipseArcCreatePanel control)
		{
			this.RadioType = control.RadioType;
			this.RadiusX   = control.RadiusX;
			this.RadiusY   = control.RadiusY;
			this.StartAngle= control.StartAngle;
			this.EndAngle  = control.EndAngle;
			this.Slope     = control.Slope;
			this.contextRibbon = control;
			this.RadioTypeComboBox_SelectedChanged(null,null);
		}

		/// <summary>
		/// For example, Selected 0 disables all five value inputs, and Selected 1 enables them.
		/// </summary>
		private void RadioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			this.textBoxRadiusX.Enabled     = this.radioTypeComboBox.Selected == 1;
			this.textBoxRadiusY.Enabled     = this.radioTypeComboBox.Selected == 1;
			this.comboBoxAngleFrom.Enabled  = this.radioTypeComboBox.Selected == 1;
			this.comboBoxAngleTo.Enabled    = this.radioTypeComboBox.Selected == 1;
			this.comboBoxSlope.Enabled      = this.radioTypeComboBox.Selected == 1;
			if (this.contextRibbon != null)
			{
				this.contextRibbon.RadioType = this.RadioType;
			}
			else
			{
				// Not reached from InitContextPanel, because the link is already set there, so
				// null event args are never passed on here.
				RadioChanged?.Invoke(this,e);
			}
		}

		/// <summary>
		/// Every value handler in this panel follows the same pattern: copy the one changed value
		/// to the linked panel, or, with no link, call RepeatTemp.
		/// </summary>
		private void textBoxRadiusX_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.RadiusX = this.RadiusX;
			}
			else
			{
				Application.CommandOperation.RepeatTemp();
			}
		}

		/// <summary>
		/// Copies only the start angle to the linked panel.
		/// </summary>
		private void comboBoxAngleFrom_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.StartAngle = this.StartAngle;
			}
			else
			{
				Application.CommandOperation.RepeatTemp();
			}
		}

		/// <summary>
		/// Copies only the end angle to the linked panel.
		/// </summary>
		private void comboBoxAngleTo_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.EndAngle = this.EndAngle;
			}
			else
			{
				Application.CommandOperation.RepeatTemp();
			}
		}
		
		/// <summary>
		/// Copies only radius Y to the linked panel.
		/// </summary>
		private void textBoxRadiusY_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.RadiusY = this.RadiusY;
			}
			else
			{
				Application.CommandOperation.RepeatTemp();
			}
		}

		/// <summary>
		/// Copies only the slope to the linked panel, even though the slope box is absent from the
		/// Enter-key focus groups.
		/// </summary>
		private void comboBoxSlope_TextChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.Slope = this.Slope;
			}
			else
			{
				Application.CommandOperation.RepeatTemp();
			}
		}
	}
}
