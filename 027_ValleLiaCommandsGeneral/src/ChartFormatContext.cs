/*
 * Provides a small popup control with two buttons that mirror and drive a ChartFormatPanel's
 * append mode and ask for a selection clear. InitContextPanel copies the panel's current mode and
 * keeps a reference to the panel. Clicking the append-mode button flips the mode on both controls,
 * raises ButtonAppendModeClick, then closes the hosting form. The clear button only raises
 * ClearSelectionClicked and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General {
	public partial class ChartFormatContext : System.Windows.Forms.UserControl {

		bool appendmode;

		ChartFormatPanel panelChartFormat;

		#region -- Constructors --
		public ChartFormatContext() {

			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Setup method
			string imageKey;
			imageKey = "Cmd.Operation.ChangeAppendMode";
			appendModeButton.Image = ValleLia.Application.SmallImages[imageKey];

			imageKey = "Cmd.Operation.Cancel";
			clearSelectionButton.Image = ValleLia.Application.SmallImages[imageKey];
		}
		#endregion

		#region Events
		public event EventHandler ButtonAppendModeClick;
		public event EventHandler ClearSelectionClicked;
		#endregion

		#region -- Accessors --
		/// <summary>
		/// Setting this updates only this control's button check state and does not reach the
		/// linked panel, so the click handler writes both.
		/// </summary>
		public bool AppendMode {
			get { return appendmode; }
			set {

				appendmode = value;

				if (value == true) {
					this.appendModeButton.Checked = true;
				} else {
					this.appendModeButton.Checked = false;
				}

			}
		}
		#endregion

		#region -- Public Method --
		public virtual void AcquireParameters() {
			
		}

		public virtual void UpdateParameters() {
			
		}
		#endregion

		#region -- Public Method --
		/// <summary>
		/// The append-mode click handler writes to the panel stored here, so this must run before
		/// that button is used.
		/// </summary>
		public void InitContextPanel(ChartFormatPanel panel) {

			//Update the state of both panels when click buttons
			this.panelChartFormat = panel;
			this.AppendMode = panel.AppendMode;
		}
		#endregion

		#region -- Event Handlers --

		private void appendModeButton_Click(object sender, EventArgs e) {
			if (this.AppendMode == true) {
				this.AppendMode = false;
				this.panelChartFormat.AppendMode = false;
			} else {
				this.AppendMode = true;
				this.panelChartFormat.AppendMode = true;
			}
			this.ButtonAppendModeClick?.Invoke(this, null);
			if (this.ParentForm != null) {
				this.ParentForm.Close();
			}
		}

		private void clearSelectionButton_Click(object sender, EventArgs e) {
			this.ClearSelectionClicked?.Invoke(this, null);
			if (this.ParentForm != null) {
				this.ParentForm.Close();
			}
		}
		#endregion
	}
}
