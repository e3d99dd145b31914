/*
 * Lets the user pick a point mode or an entity mode, with a checkbox that is usable only in entity
 * mode, and keeps these choices in the shared Parameters store. AcquireParameters loads the two
 * booleans into the controls and UpdateParameters writes them back. Both use keys that may carry a
 * suffix from IsSelectEntityParameterKey. Changing that suffix first saves the current state under
 * the old keys and then loads the state stored under the new ones, so each suffix keeps its own
 * settings. Mode switches are re-raised as RadioChanged with null arguments.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	public class Figure3DCreateModePanel : UserControl, ICommandChildPanel
	{
		RadioButton selectPointRadioButton;
		RadioButton selectEntityRadioButton;
		CheckBox isBezierToArcCheckBox;
		Container components = null;

		/// <summary>
		/// Optional suffix for the parameter keys; when it is null or empty, the plain keys are
		/// used.
		/// </summary>
		string isSelectEntityParameterKey = null;

		public event System.EventHandler RadioChanged;

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// Figure3DCreateModePanel
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public Figure3DCreateModePanel()
		{
			// この呼び出しは、Windows Form デザイナで必要です。
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			this.Text = "作図方法";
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Figure3DCreateModePanel));
			this.selectPointRadioButton = new RadioButton();
			this.selectEntityRadioButton = new RadioButton();
			this.isBezierToArcCheckBox = new CheckBox();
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
			// isBezierToArcCheckBox
			//
			resources.ApplyResources(this.isBezierToArcCheckBox, "isBezierToArcCheckBox");
			this.isBezierToArcCheckBox.Name = "isBezierToArcCheckBox";
			this.isBezierToArcCheckBox.UseVisualStyleBackColor = true;
			//
			// Figure3DCreateModePanel
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.isBezierToArcCheckBox);
			this.Controls.Add(this.selectEntityRadioButton);
			this.Controls.Add(this.selectPointRadioButton);
			this.Name = "Figure3DCreateModePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// IsSelectEntity
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public bool IsSelectEntity {
			get { return this.selectEntityRadioButton.Checked; }
			// Both buttons are set, so false selects point mode rather than leaving neither button
			// checked.
			set { this.selectEntityRadioButton.Checked = value; this.selectPointRadioButton.Checked = !value; }
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// IsSelectEntityParameterKey
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public string IsSelectEntityParameterKey {
			get { return this.isSelectEntityParameterKey; }
			set {
				// An unchanged key returns early, which skips a needless save and reload.
				if (this.isSelectEntityParameterKey == value)
					return;

				// 今のパネルの値をパラメータに保存
				this.UpdateParameters();

				// 値を更新
				this.isSelectEntityParameterKey = value;

				// 保存された値をパネルに読み込み
				this.AcquireParameters();
			}
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// IsBezierToArc
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public bool IsBezierToArc {
			get { return this.isBezierToArcCheckBox.Checked; }
			set { this.isBezierToArcCheckBox.Checked = value; }
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// ICommandChildPanel.AcquireParameters
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public virtual void AcquireParameters()
		{
			string keyIsSelectEntity = "CmdPanel.General.Figure3DCreateModePanel.IsSelectEntity";
			string keyIsBezierToArc = "CmdPanel.General.Figure3DCreateModePanel.IsBezierToArc";
			// With the suffix "A", the key becomes
			// "CmdPanel.General.Figure3DCreateModePanel.IsSelectEntity.A" and the IsBezierToArc
			// key also ends in ".A"; with no suffix, the base keys are used.
			if (!string.IsNullOrEmpty(this.IsSelectEntityParameterKey)) {
				keyIsSelectEntity += "." + this.IsSelectEntityParameterKey;
				keyIsBezierToArc += "." + this.IsSelectEntityParameterKey;
			}
			// A missing key yields false, which means point mode with the checkbox cleared.
			this.IsSelectEntity = Parameters.GetBoolean(keyIsSelectEntity, false);
			this.IsBezierToArc = Parameters.GetBoolean(keyIsBezierToArc, false);
			// The enabled state is set here as well because loading a value equal to the current
			// one raises no CheckedChanged, so the handler would not refresh it.
			this.isBezierToArcCheckBox.Enabled = this.selectEntityRadioButton.Checked;
		}
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// ICommandChildPanel.UpdateParameters
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public virtual void UpdateParameters()
		{
			string keyIsSelectEntity = "CmdPanel.General.Figure3DCreateModePanel.IsSelectEntity";
			string keyIsBezierToArc = "CmdPanel.General.Figure3DCreateModePanel.IsBezierToArc";
			if (!string.IsNullOrEmpty(this.IsSelectEntityParameterKey)) {
				keyIsSelectEntity += "." + this.IsSelectEntityParameterKey;
				keyIsBezierToArc += "." + this.IsSelectEntityParameterKey;
			}
			// These must be the same keys that AcquireParameters builds, so that a save and a
			// later load refer to the same entries.
			Parameters.set_Boolean(keyIsSelectEntity, this.IsSelectEntity);
			Parameters.set_Boolean(keyIsBezierToArc, this.IsBezierToArc);
		}

		/// <summary>
		/// Only the point button is wired, and that is enough: in an exclusive pair, any switch
		/// changes this button's Checked state.
		/// </summary>
		void SelectPointRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.isBezierToArcCheckBox.Enabled = this.selectEntityRadioButton.Checked;

			if (this.RadioChanged != null)
				this.RadioChanged(this, null);
		}
	}
}
