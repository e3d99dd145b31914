/*
 * Offers a choice between two radio buttons, point and entity, and reports each change through
 * CheckedChanged. IsDividePoint reflects the point button, and the choice is saved to and loaded
 * from one Boolean parameter, with the point button as the default.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// Summary description for DivideOnePointPanel.
	/// </summary>
	public class DivideOnePointPanel : System.Windows.Forms.UserControl, ValleLia.Commands.ICommandChildPanel
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonEntity;
		private System.Windows.Forms.RadioButton radioButtonPoint;
		private System.ComponentModel.Container components = null;

		public DivideOnePointPanel()
		{
			try
			{
				// この呼び出しはデザイナ必須です。
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "基準";
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DivideOnePointPanel));
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioButtonEntity = new System.Windows.Forms.RadioButton();
			this.radioButtonPoint = new System.Windows.Forms.RadioButton();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
            resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.radioButtonEntity);
			this.panel1.Controls.Add(this.radioButtonPoint);
			this.panel1.Name = "panel1";
			// 
			// radioButtonEntity
			// 
            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
			this.radioButtonEntity.Name = "radioButtonEntity";
			this.radioButtonEntity.UseVisualStyleBackColor = true;
			this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.RadioButtonPoint_CheckedChanged);
			// 
			// radioButtonPoint
			// 
            resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked = true;
			this.radioButtonPoint.Name = "radioButtonPoint";
			this.radioButtonPoint.TabStop = true;
			this.radioButtonPoint.UseVisualStyleBackColor = true;
			this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.RadioButtonPoint_CheckedChanged);
			// 
			// DivideOnePointPanel
			// 
            resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel1);
			this.Name = "DivideOnePointPanel";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Raised with this panel as sender and null event arguments; switching the choice fires it
		/// twice, once for the button that clears and once for the button that becomes checked.
		/// </summary>
		public event EventHandler CheckedChanged;

		// 等分割点か
		public bool IsDividePoint
		{
			get
			{
				return this.radioButtonPoint.Checked;
			}
			set
			{
				// Setting false checks the entity button, and because both radio buttons share one
				// container, the point button then clears.
				if (value)
					this.radioButtonPoint.Checked = true;
				else
					this.radioButtonEntity.Checked = true;
			}
		}

		/// <summary>
		/// パラメータをレジストリから読み取る
		/// </summary>
		public virtual void AcquireParameters()
		{
			// The default of true selects the point button when nothing has been stored yet.
			this.IsDividePoint = Parameters.GetBoolean("Cmd.General.DivideOnePointPanel.IsDividePoint", true);
		}
		/// <summary>
		/// パラメータをレジストリに書き込む
		/// </summary>
		public virtual void UpdateParameters()
		{
			Parameters.SetBoolean("Cmd.General.DivideOnePointPanel.IsDividePoint", this.IsDividePoint);
		}

		private void RadioButtonPoint_CheckedChanged(object sender, System.EventArgs e)
		{
			this.CheckedChanged?.Invoke(this, null);
		}
	}
}
