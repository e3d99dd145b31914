/*
 * Offers a choice between point and entity that is kept under one fixed Parameters key and can be
 * linked to another instance of the same panel. After InitContextPanel links it, a change in this
 * panel is written to the linked panel, whose own handler then raises its IsSelectEntityChanged. A
 * panel with no link raises its own event instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	public class HatchAddPointPanel : UserControl, ICommandChildPanel
	{
		RadioButton selectPointRadioButton;
		RadioButton selectEntityRadioButton;
		Container components = null;

		/// <summary>
		/// Linked panel whose selection follows this one; it stays null until InitContextPanel
		/// runs.
		/// </summary>
		HatchAddPointPanel panel;

		public event EventHandler<EventArgs> IsSelectEntityChanged;
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// HatchAddPointPanel
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public HatchAddPointPanel()
		{
			// この呼び出しは、Windows Form デザイナで必要です。
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			this.Text = "指定方法";
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// Dispose
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (this.components != null)
					this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// InitializeComponent
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HatchAddPointPanel));
			this.selectPointRadioButton = new RadioButton();
			this.selectEntityRadioButton = new RadioButton();
			this.SuspendLayout();
			//
			// selectPointRadioButton
			//
			resources.ApplyResources(this.selectPointRadioButton, "selectPointRadioButton");
			this.selectPointRadioButton.Name = "selectPointRadioButton";
			this.selectPointRadioButton.TabStop = true;
			this.selectPointRadioButton.UseVisualStyleBackColor = true;
			this.selectPointRadioButton.CheckedChanged += new System.EventHandler(this.SelectPointRadioButton_CheckedChanged);
			//
			// selectEntityRadioButton
			//
			resources.ApplyResources(this.selectEntityRadioButton, "selectEntityRadioButton");
			this.selectEntityRadioButton.Name = "selectEntityRadioButton";
			this.selectEntityRadioButton.TabStop = true;
			this.selectEntityRadioButton.UseVisualStyleBackColor = true;
			//
			// HatchAddPointPanel
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.selectEntityRadioButton);
			this.Controls.Add(this.selectPointRadioButton);
			this.Name = "HatchAddPointPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// IsSelectEntity
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public bool IsSelectEntity {
			get { return this.selectEntityRadioButton.Checked; }
			// Setting both buttons keeps them opposite, so false selects point mode.
			set { this.selectEntityRadioButton.Checked = value; this.selectPointRadioButton.Checked = !value; }
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// ICommandChildPanel.AcquireParameters
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public virtual void AcquireParameters()
		{
			string keyIsSelectEntity = "CmdPanel.General.HatchAddPointPanel.IsSelectEntity";
			// Defaults to false, which means point mode, when nothing is stored.
			this.IsSelectEntity = Parameters.GetBoolean(keyIsSelectEntity, false);
		}
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// ICommandChildPanel.UpdateParameters
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public virtual void UpdateParameters()
		{
			string keyIsSelectEntity = "CmdPanel.General.HatchAddPointPanel.IsSelectEntity";
			Parameters.set_Boolean(keyIsSelectEntity, this.IsSelectEntity);
		}
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// InitContextPanel
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public void InitContextPanel(HatchAddPointPanel control)
		{
			// The selection is copied before the link is stored, so the change event this causes
			// does not write back into control; if no link was set before, the event raises
			// IsSelectEntityChanged instead.
			this.IsSelectEntity = control.IsSelectEntity;
			this.panel = control;
		}

		/// <summary>
		/// Only the point button is wired, but because the pair is exclusive, every switch passes
		/// through here. A linked panel takes priority over the event, so subscribers to this panel
		/// are no longer notified once it is linked.
		/// </summary>
		void SelectPointRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (this.panel != null)
				this.panel.IsSelectEntity = this.IsSelectEntity;
			else if (this.IsSelectEntityChanged != null)
				this.IsSelectEntityChanged(this, EventArgs.Empty);
		}
	}
}
