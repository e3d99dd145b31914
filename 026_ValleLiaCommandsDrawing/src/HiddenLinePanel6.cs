using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Hidden lines in the order picked: make them (hiding side first, then the hidden side) or
	/// release them. The context form shows a copy that drives the command's panel.
	/// </summary>
	public class HiddenLinePanel6 : UserControl, ICommandChildPanel
	{
		public enum ProcessTypes
		{
			Create,
			Release
		}

		private RadioButton createRadioButton = new RadioButton();
		private RadioButton releaseRadioButton = new RadioButton();
		private HiddenLinePanel6 source;

		public event EventHandler RadioChanged;

		public HiddenLinePanel6()
		{
			Text = "選択順隠線";
			createRadioButton.Text = "隠線を作成";
			createRadioButton.SetBounds(6, 4, 190, 20);
			createRadioButton.Checked = true;
			releaseRadioButton.Text = "隠線を解除";
			releaseRadioButton.SetBounds(6, 26, 190, 20);
			Controls.Add(createRadioButton);
			Controls.Add(releaseRadioButton);
			Size = new Size(210, 50);
			createRadioButton.CheckedChanged += (s, e) => OnRadioChanged(e);
		}

		public ProcessTypes ProcessType
		{
			get { return createRadioButton.Checked ? ProcessTypes.Create : ProcessTypes.Release; }
			set {
				createRadioButton.Checked = value == ProcessTypes.Create;
				releaseRadioButton.Checked = value == ProcessTypes.Release;
			}
		}

		/// <summary>This panel becomes the context form's copy of the command's panel.</summary>
		public void InitContextPanel(HiddenLinePanel6 panel)
		{
			source = panel;
			ProcessType = panel.ProcessType;
		}

		private void OnRadioChanged(EventArgs e)
		{
			if (source != null) {
				source.ProcessType = ProcessType;
				return;
			}
			if (RadioChanged != null) {
				RadioChanged(this, e);
			}
		}

		public virtual void AcquireParameters() { }

		public virtual void UpdateParameters() { }
	}
}
