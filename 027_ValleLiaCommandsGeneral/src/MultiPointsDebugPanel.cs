/*
 * Edits two options, a divide count and an extension length, on a panel whose track bar and value
 * box both show the divide count and are kept in step. AcquireParameters loads both values from
 * the application Parameters store, and UpdateParameters writes them back. Any edit raises
 * ParamChanged.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.General {
	public partial class MultiPointsDebugPanel : UserControl, ICommandChildPanel {

		/// <summary>
		/// Set while one divide control copies its value into the other, so the other control's
		/// change handler returns at once instead of copying back and raising ParamChanged twice.
		/// </summary>
		private bool skipEvent;

		public MultiPointsDebugPanel() {
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);
			Text = "部材作成オプション";

		}

		public event EventHandler ParamChanged;

		public int DivideCount {
			get {
				return divideNumericUpDown.ValueInteger;
			}
			// Clamps to the value box's limits (2 to 8 in the designer); for example, 10 becomes 8
			// and 0 becomes 2.
			set {
				if (value > divideNumericUpDown.UpDownMaximum) {
					divideNumericUpDown.ValueInteger = divideNumericUpDown.UpDownMaximum;
				} else if (value < divideNumericUpDown.UpDownMinimum) {
					divideNumericUpDown.ValueInteger = divideNumericUpDown.UpDownMinimum;
				} else {
					divideNumericUpDown.ValueInteger = value;
				}
			}
		}

		public double ExtensionLength {
			get {
				return extensionLengthTextBox.ValueDouble;
			}
			set {
				extensionLengthTextBox.ValueDouble = value;
			}
		}



		public virtual void AcquireParameters() {
            string name;
			name = "Cmd.General.MultiPointsDebug.DivideCount";
            // The fallback value 5 also passes through the DivideCount clamp.
            this.DivideCount = Parameters.GetInt32(name, 5);
			name = "Cmd.General.MultiPointsDebug.ExtensionLength";
            this.ExtensionLength=Parameters.GetDouble(name, 1.0);
		}

		public virtual void UpdateParameters() {
			string name;
			name = "Cmd.General.MultiPointsDebug.DivideCount";
			Parameters.set_Int32(name, this.DivideCount);
			name = "Cmd.General.MultiPointsDebug.ExtensionLength";
			Parameters.set_Double(name, this.ExtensionLength);
		}

		private void DivideTrackBar_ValueChanged(object sender, EventArgs e) {
			if (!skipEvent) {
				skipEvent = true;
				divideNumericUpDown.ValueInteger = divideTrackBar.Value;
				skipEvent = false;

				ParamChanged?.Invoke(this, null);
			}
		}

		private void DivideNumericUpDown_ValueChanged(object sender, EventArgs e) {
			if (!skipEvent) {
				skipEvent = true;
				int value = divideNumericUpDown.ValueInteger;
				// Clamps first because TrackBar.Value throws when it is set outside
				// Minimum..Maximum; for example, 9 gives 8.
				if (divideTrackBar.Maximum < value) {
					divideTrackBar.Value = divideTrackBar.Maximum;
				} else if (divideTrackBar.Minimum > value ){
					divideTrackBar.Value = divideTrackBar.Minimum;
				} else {
					divideTrackBar.Value = value;
				}
				skipEvent = false;

				ParamChanged?.Invoke(this, null);
			}

		}

		private void ExtensionLengthTextBox_TextChanged(object sender, EventArgs e) {
			ParamChanged?.Invoke(this, null);
		}
	}
}
