using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The "範囲" child panel of SingleChange: in which views the routes are made single or
	/// double lined (all views, plan views only, the current view only). SingleChangeContextPanel
	/// mirrors its three buttons.
	/// </summary>
	public class SingleChangeModePanel : UserControl, ICommandChildPanel
	{
		public enum ChangeMode
		{
			All,
			Flat,
			Only,
		}

		private const string ParameterKey = "CmdPanel.Facility.SingleChangeModePanel.Mode";

		private RadioButton radioButtonAll;

		private RadioButton radioButtonFlatOnly;

		private RadioButton radioButtonOnly;

		private Container components = null;

		public SingleChangeModePanel()
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "範囲";
				TextChange(true);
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

		/// <summary>Any state other than Flat or Only reads as All.</summary>
		public ChangeMode SingleChangeMode
		{
			get
			{
				ChangeMode result = ChangeMode.All;
				if (radioButtonFlatOnly.Checked)
				{
					result = ChangeMode.Flat;
				}
				else if (radioButtonOnly.Checked)
				{
					result = ChangeMode.Only;
				}
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				radioButtonAll.Checked = (value == ChangeMode.All);
				radioButtonFlatOnly.Checked = (value == ChangeMode.Flat);
				radioButtonOnly.Checked = (value == ChangeMode.Only);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Relabels the buttons for making routes single (true) or double (false) lined, with the
		/// captions SingleChangeContextPanel uses.
		/// </summary>
		public void TextChange(bool single)
		{
			if (single)
			{
				radioButtonAll.Text = "すべてのビューで単線にする";
				radioButtonFlatOnly.Text = "平面ビューで単線にする";
				radioButtonOnly.Text = "現在のビューだけで単線にする";
			}
			else
			{
				radioButtonAll.Text = "すべてのビューで複線にする";
				radioButtonFlatOnly.Text = "平面ビューで複線にする";
				radioButtonOnly.Text = "現在のビューだけで複線にする";
			}
			GC.KeepAlive(this);
		}

		public virtual void AcquireParameters()
		{
			SingleChangeMode = (ChangeMode)Parameters.GetInt32(ParameterKey, (int)ChangeMode.All);
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			Parameters.set_Int32(ParameterKey, (int)SingleChangeMode);
			GC.KeepAlive(this);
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
			radioButtonAll = new System.Windows.Forms.RadioButton();
			radioButtonFlatOnly = new System.Windows.Forms.RadioButton();
			radioButtonOnly = new System.Windows.Forms.RadioButton();
			SuspendLayout();
			radioButtonAll.AutoSize = true;
			radioButtonAll.Checked = true;
			radioButtonAll.Location = new System.Drawing.Point(6, 4);
			radioButtonAll.Name = "radioButtonAll";
			radioButtonAll.TabStop = true;
			radioButtonAll.UseVisualStyleBackColor = true;
			radioButtonFlatOnly.AutoSize = true;
			radioButtonFlatOnly.Location = new System.Drawing.Point(6, 26);
			radioButtonFlatOnly.Name = "radioButtonFlatOnly";
			radioButtonFlatOnly.UseVisualStyleBackColor = true;
			radioButtonOnly.AutoSize = true;
			radioButtonOnly.Location = new System.Drawing.Point(6, 48);
			radioButtonOnly.Name = "radioButtonOnly";
			radioButtonOnly.UseVisualStyleBackColor = true;
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(radioButtonOnly);
			base.Controls.Add(radioButtonFlatOnly);
			base.Controls.Add(radioButtonAll);
			base.Name = "SingleChangeModePanel";
			base.Size = new System.Drawing.Size(220, 72);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
