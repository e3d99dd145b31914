/*
 * Context panel with two radio buttons that show and edit the move panel's IsCommonView flag: the
 * all-views button stands for true and the current-view button for false. The constructor builds
 * the controls, sets the buttons from the flag and applies the default font. If any of these steps
 * throws, it disposes itself and rethrows. Every CheckedChanged event on either button writes the
 * all-views button's state back to the flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
	using static ValleLia.Application;

	// マーカーの移動の移動方法コンテキストパネル
	public class ModifyMoveWithAuxiliaryPointContextPanel : UserControl
	{
		private System.Windows.Forms.RadioButton radioButtonCurrentViewOnly;
		private System.Windows.Forms.RadioButton radioButtonAllViews;
		private System.ComponentModel.Container components = null;

		private ModifyMoveWithAuxiliaryPointPanel panel;

		public ModifyMoveWithAuxiliaryPointContextPanel(ModifyMoveWithAuxiliaryPointPanel panel)
		{
			try {
				this.InitializeComponent();

				this.panel = panel;

				// This must run after panel is stored. When panel is null, both buttons keep their
				// default state.
				this.InitParam();

				DpiHelper.SetupDefaultFont(this);
			} catch
			{
				this.Dispose();
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyMoveWithAuxiliaryPointContextPanel));
            this.radioButtonCurrentViewOnly = new System.Windows.Forms.RadioButton();
            this.radioButtonAllViews = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonCurrentViewOnly
            // 
            resources.ApplyResources(this.radioButtonCurrentViewOnly, "radioButtonCurrentViewOnly");
            this.radioButtonCurrentViewOnly.Name = "radioButtonCurrentViewOnly";
            this.radioButtonCurrentViewOnly.TabStop = true;
            this.radioButtonCurrentViewOnly.UseVisualStyleBackColor = true;
            this.radioButtonCurrentViewOnly.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonAllViews
            // 
            resources.ApplyResources(this.radioButtonAllViews, "radioButtonAllViews");
            this.radioButtonAllViews.Name = "radioButtonAllViews";
            this.radioButtonAllViews.TabStop = true;
            this.radioButtonAllViews.UseVisualStyleBackColor = true;
            this.radioButtonAllViews.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // ModifyMoveWithAuxiliaryPointContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonCurrentViewOnly);
            this.Controls.Add(this.radioButtonAllViews);
            this.Name = "ModifyMoveWithAuxiliaryPointContextPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private void InitParam()
		{
			if (this.panel != null) {
				if (this.panel.IsCommonView)
				{
					this.radioButtonAllViews.Checked = true;
					this.radioButtonCurrentViewOnly.Checked = false;
				}
				else
				{
					this.radioButtonAllViews.Checked = false;
					this.radioButtonCurrentViewOnly.Checked = true;
				}
			}
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Switching buttons fires this on both of them; both calls write the same final value.
			this.panel.IsCommonView = this.radioButtonAllViews.Checked;
		}

	}

}
