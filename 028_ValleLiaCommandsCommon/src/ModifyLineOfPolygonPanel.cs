/*
 * A Windows Forms child panel with two check boxes that choose whether the angle and the bend
 * radius stay fixed when a polygon line is modified. AcquireParameters loads both values from
 * Parameters under fixed keys and UpdateParameters writes them back. The visibility setters hide
 * boxes and move the bend-radius box up to fill the gap.
 */
namespace ValleLia.Commands.Common
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;

	using static ValleLia.Application;
	using ValleLia.Entities;
	using ValleLia.Entities.Facility;
	using ValleLia.Math;
	using ValleLia.Tools;

	public class ModifyLineOfPolygonPanel : UserControl, ICommandChildPanel
	{
		private System.ComponentModel.Container components;

		private CheckBox angleFixedCheckBox;
		private CheckBox bendRadiusFixedCheckBox;

		public ModifyLineOfPolygonPanel()
		{
			// If building the controls or setting up the font throws, the partly built control is
			// disposed before the exception is rethrown.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyLineOfPolygonPanel));
			this.angleFixedCheckBox = new System.Windows.Forms.CheckBox();
			this.bendRadiusFixedCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// angleFixedCheckBox
			// 
			resources.ApplyResources(this.angleFixedCheckBox, "angleFixedCheckBox");
			this.angleFixedCheckBox.Name = "angleFixedCheckBox";
			this.angleFixedCheckBox.UseVisualStyleBackColor = true;
			// 
			// bendRadiusFixedCheckBox
			// 
			resources.ApplyResources(this.bendRadiusFixedCheckBox, "bendRadiusFixedCheckBox");
			this.bendRadiusFixedCheckBox.Name = "bendRadiusFixedCheckBox";
			this.bendRadiusFixedCheckBox.UseVisualStyleBackColor = true;
			// 
			// ModifyLineOfPolygonPanel
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.bendRadiusFixedCheckBox);
			this.Controls.Add(this.angleFixedCheckBox);
			this.Name = "ModifyLineOfPolygonPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public bool AngleFixed
		{
			get 
			{
				bool bValue = angleFixedCheckBox.Checked;
				GC.KeepAlive(this);
				return bValue;
			}
			set 
			{
				angleFixedCheckBox.Checked = value; 
				GC.KeepAlive(this);
			}
		}

		public bool BendRadiusFixed
		{
			get 
			{
				bool bValue = bendRadiusFixedCheckBox.Checked;
				GC.KeepAlive(this);
				return bValue;
			}
			set 
			{
				bendRadiusFixedCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Hiding the angle box moves the bend-radius box up into its slot, and showing it puts
		/// that box back at a top of 44. If the bend-radius box is hidden at the time, its position
		/// is left as it was.
		/// </summary>
		public void SetVisibleAngleFixed(bool value)
		{
			angleFixedCheckBox.Visible = value;
			if (bendRadiusFixedCheckBox.Visible) {
				if (!value) {
					bendRadiusFixedCheckBox.Top = angleFixedCheckBox.Top;
				} else {
					bendRadiusFixedCheckBox.Top = 44;
				}
			}
			GC.KeepAlive(this);
		}

		public void SetVisibleBendRadiusFixed(bool value)
		{
			bendRadiusFixedCheckBox.Visible = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both values fall back to false when no stored value is found.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string registryName;

			registryName = "CmdPanel.Common.ModifyLineOfPolygonPanel.AngleFixed";
			this.AngleFixed = Parameters.GetBoolean(registryName, false);
			registryName = "CmdPanel.Common.ModifyLineOfPolygonPanel.BendRadiusFixed";
			this.BendRadiusFixed = Parameters.GetBoolean(registryName, false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes under the same keys that AcquireParameters reads, so the next panel starts with
		/// these choices.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string registryName;

			registryName = "CmdPanel.Common.ModifyLineOfPolygonPanel.AngleFixed";
			Parameters.set_Boolean(registryName, this.AngleFixed);
			registryName = "CmdPanel.Common.ModifyLineOfPolygonPanel.BendRadiusFixed";
			Parameters.set_Boolean(registryName, this.BendRadiusFixed);
			GC.KeepAlive(this);
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The finally block makes the base disposal run even if disposing the components
			// throws.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
