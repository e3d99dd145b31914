/*
 * Lets the user choose whether the selected routes become single or double lined, and whether
 * referenced entities can be picked. The two settings come from a pair of radio buttons and a
 * check box, and each reports a change through its own event. Only IncludeExternal is loaded from
 * and saved to Parameters, so the panel always opens on single.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The main child panel of SingleChange: whether the chosen routes are made single or double
	/// lined, and whether referenced (external) entities can be picked.
	/// </summary>
	public class SingleChangePanel : UserControl, ICommandChildPanel
	{
		private const string ParameterKey = "CmdPanel.Facility.SingleChangePanel.";

		private RadioButton radioButtonSingle;

		private RadioButton radioButtonDouble;

		private CheckBox includeExternalCheckBox;

		private Container components = null;

		/// <summary>When false, the choices stay on screen but are not written back.</summary>
		public bool SaveParameters = true;

		public event EventHandler DoubleSingleChanged;

		public event EventHandler IncludeExternalChanged;

		public SingleChangePanel()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the
			// half-built control before the exception leaves the constructor.
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "単線・複線";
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

		/// <summary>True makes the routes single lined, false double lined.</summary>
		public bool Single
		{
			get
			{
				bool result = radioButtonSingle.Checked;
				// GC.KeepAlive keeps the panel reachable until the child control has been read.
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				radioButtonSingle.Checked = value;
				// Both buttons are set directly, so the pair stays opposite even when this panel
				// is not the container that groups the radio buttons.
				radioButtonDouble.Checked = !value;
				GC.KeepAlive(this);
			}
		}

		public bool IncludeExternal
		{
			get
			{
				bool result = includeExternalCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				includeExternalCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public virtual void AcquireParameters()
		{
			// Single is not restored here. It starts at the value set in InitializeComponent.
			IncludeExternal = Parameters.GetBoolean(ParameterKey + "IncludeExternal", false);
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			if (SaveParameters)
			{
				Parameters.set_Boolean(ParameterKey + "IncludeExternal", IncludeExternal);
			}
			GC.KeepAlive(this);
		}

		private void RadioButtonSingle_CheckedChanged(object sender, EventArgs e)
		{
			// Both buttons change together; only the single button reports, once per change.
			DoubleSingleChanged?.Invoke(this, EventArgs.Empty);
		}

		private void IncludeExternalCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			IncludeExternalChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						((IDisposable)components).Dispose();
					}
				}
				finally
				{
					// The base disposal runs in finally, so it still happens when disposing
					// components throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// No resource file goes with this panel: the controls are placed here, one row each.
		/// </summary>
		private void InitializeComponent()
		{
			radioButtonSingle = new System.Windows.Forms.RadioButton();
			radioButtonDouble = new System.Windows.Forms.RadioButton();
			includeExternalCheckBox = new System.Windows.Forms.CheckBox();
			SuspendLayout();
			radioButtonSingle.AutoSize = true;
			radioButtonSingle.Checked = true;
			radioButtonSingle.Location = new System.Drawing.Point(6, 4);
			radioButtonSingle.Name = "radioButtonSingle";
			radioButtonSingle.TabStop = true;
			radioButtonSingle.Text = "単線";
			radioButtonSingle.UseVisualStyleBackColor = true;
			radioButtonSingle.CheckedChanged += new System.EventHandler(RadioButtonSingle_CheckedChanged);
			radioButtonDouble.AutoSize = true;
			radioButtonDouble.Location = new System.Drawing.Point(80, 4);
			radioButtonDouble.Name = "radioButtonDouble";
			radioButtonDouble.Text = "複線";
			radioButtonDouble.UseVisualStyleBackColor = true;
			includeExternalCheckBox.AutoSize = true;
			includeExternalCheckBox.Location = new System.Drawing.Point(6, 28);
			includeExternalCheckBox.Name = "includeExternalCheckBox";
			includeExternalCheckBox.Text = "参照を含む";
			includeExternalCheckBox.UseVisualStyleBackColor = true;
			includeExternalCheckBox.CheckedChanged += new System.EventHandler(IncludeExternalCheckBox_CheckedChanged);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(includeExternalCheckBox);
			base.Controls.Add(radioButtonDouble);
			base.Controls.Add(radioButtonSingle);
			base.Name = "SingleChangePanel";
			base.Size = new System.Drawing.Size(180, 52);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
