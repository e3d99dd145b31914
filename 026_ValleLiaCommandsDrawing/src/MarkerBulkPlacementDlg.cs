/*
 * Shows a small form with one checkbox that mirrors a stored boolean setting. The checkbox is
 * loaded from the setting when the form is shown and written back when the form closes.
 * External_CheckedChanged is raised only if closing changed the stored value, so listeners get no
 * event while the user is still toggling the box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public class MarkerBulkPlacementDlg : Form
	{
		private System.Windows.Forms.CheckBox checkBoxExternal;

		private Container components = null;

		/// <summary>
		/// When disposing, the finally block makes the base Form disposal run even if disposing the
		/// component container throws.
		/// </summary>
		[ HandleProcessCorruptedStateExceptions ]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if( components != null )
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );                
			}
		}

		/// <summary>
		/// Designer support
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerBulkPlacementDlg));
			this.checkBoxExternal = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxExternal
			// 
			resources.ApplyResources(this.checkBoxExternal, "checkBoxExternal");
			this.checkBoxExternal.Name = "checkBoxExternal";
			this.checkBoxExternal.UseVisualStyleBackColor = true;
			// 
			// MarkerBulkPlacementDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.checkBoxExternal);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarkerBulkPlacementDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		#region EventHandler

		public event EventHandler External_CheckedChanged;

		protected void raise_External_CheckedChanged( Object value0, EventArgs value1 )
		{
			if( External_CheckedChanged != null )
				External_CheckedChanged( value0, value1 );
		}

		#endregion EventHandler

		#region Public Static

		/// <summary>
		/// 外部出力記録するか
		/// </summary>
		public bool CheckExternal
		{
			get
			{
				// Reads and writes the shared parameter directly, not the checkbox, so the two can
				// differ between OnShown and OnClosed.
				return Parameters.GetBoolean( "CmdPanel.MarkerBulkPlacementDlg.CheckExternal", true );
			}
			set
			{
				Parameters.set_Boolean( "CmdPanel.MarkerBulkPlacementDlg.CheckExternal", value );
			}
		}

		#endregion

		#region Protected

		protected override void OnShown( EventArgs e )
		{
			base.OnShown( e );

			FormManager.AddDropDown( this );

			this.checkBoxExternal.Checked = this.CheckExternal;
		}

		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed( e );

			FormManager.Remove( this );

			// Captures the stored value before overwriting it, so turning the box on and off again
			// before closing raises no event.
			bool oldExternal = this.CheckExternal;
			this.CheckExternal = this.checkBoxExternal.Checked;
			if( this.CheckExternal != oldExternal )
				this.raise_External_CheckedChanged( this, EventArgs.Empty );
		}
		#endregion

		#region Constructor

		public MarkerBulkPlacementDlg()
		{
			try
			{
				// このコードの呼び出しが、Windows フォーム デザイナに必要です。
				InitializeComponent();
				DpiHelper.SetupDefaultFont( this );

				// Overrides the None border style that InitializeComponent sets.
				this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		#endregion Constructor
	}
}
