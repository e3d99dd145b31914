using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// How hidden parts are drawn: the pen pattern of hidden lines, route centre lines hidden too,
	/// and crossing lines (Application.HiddenLineSettings).
	/// </summary>
	public class HiddenLinePanel3 : UserControl, ICommandChildPanel
	{
		private Label penPatternLabel = new Label();
		private NumericUpDown penPatternUpDown = new NumericUpDown();
		private CheckBox routeCenterLineCheckBox = new CheckBox();
		private CheckBox crossLineCheckBox = new CheckBox();

		public HiddenLinePanel3()
		{
			Text = "隠線の表現";
			penPatternLabel.Text = "隠線の線種";
			penPatternLabel.SetBounds(6, 7, 90, 20);
			penPatternUpDown.SetBounds(100, 4, 96, 22);
			penPatternUpDown.Minimum = 0;
			penPatternUpDown.Maximum = short.MaxValue;
			routeCenterLineCheckBox.Text = "ルート中心線も隠す";
			routeCenterLineCheckBox.SetBounds(6, 30, 190, 20);
			crossLineCheckBox.Text = "交差部の線を処理";
			crossLineCheckBox.SetBounds(6, 52, 190, 20);
			Controls.AddRange(new Control[] { penPatternLabel, penPatternUpDown, routeCenterLineCheckBox, crossLineCheckBox });
			Size = new Size(210, 78);
		}

		/// <summary>Off while hiding goes by purpose.</summary>
		public bool CrossLineEnabled
		{
			get { return crossLineCheckBox.Enabled; }
			set { crossLineCheckBox.Enabled = value; }
		}

		/// <summary>Hiding in the order picked: route centre lines follow their entity, so the choice goes.</summary>
		public void SetManualMode()
		{
			routeCenterLineCheckBox.Visible = false;
			crossLineCheckBox.Top = routeCenterLineCheckBox.Top;
			Height -= 22;
		}

		public virtual void AcquireParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			penPatternUpDown.Value = System.Math.Max(0, (int)settings.HidePenPattern);
			routeCenterLineCheckBox.Checked = settings.CheckRouteCenterLine;
			crossLineCheckBox.Checked = settings.CheckCrossLine;
		}

		public virtual void UpdateParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			settings.HidePenPattern = (short)penPatternUpDown.Value;
			if (routeCenterLineCheckBox.Visible) {
				settings.CheckRouteCenterLine = routeCenterLineCheckBox.Checked;
			}
			settings.CheckCrossLine = crossLineCheckBox.Checked;
		}
	}
}
