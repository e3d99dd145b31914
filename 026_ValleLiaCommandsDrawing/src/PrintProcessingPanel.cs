using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The print command's side panel: the paper and the scaled print range in mm, with the reset
	/// (whole range again) and OK (open the print dialog) buttons.
	/// </summary>
	public class PrintProcessingPanel : UserControl, ICommandChildPanel
	{
		private Label paperLabel = new Label();
		private Label rangeLabel = new Label();
		private Button resetButton = new Button();
		private Button okButton = new Button();
		private RectangleF paperBounds;
		private RectangleF printSize;

		public event EventHandler ButtonReset;
		public event EventHandler ButtonOK;

		public PrintProcessingPanel()
		{
			Text = "印刷";
			Size = new Size(200, 110);
			paperLabel.SetBounds(6, 6, 188, 20);
			rangeLabel.SetBounds(6, 30, 188, 20);
			resetButton.Text = "リセット";
			resetButton.SetBounds(6, 60, 90, 26);
			okButton.Text = "OK";
			okButton.SetBounds(104, 60, 90, 26);
			resetButton.Click += (s, e) => { if (ButtonReset != null) ButtonReset(this, e); };
			okButton.Click += (s, e) => { if (ButtonOK != null) ButtonOK(this, e); };
			Controls.AddRange(new Control[] { paperLabel, rangeLabel, resetButton, okButton });
		}

		/// <summary>The printable paper (mm).</summary>
		public RectangleF PaperBounds
		{
			get { return paperBounds; }
			set {
				paperBounds = value;
				paperLabel.Text = string.Format("用紙 {0:0.#} × {1:0.#} mm", value.Width, value.Height);
			}
		}

		/// <summary>The print range as printed (mm, scaled).</summary>
		public RectangleF PrintSize
		{
			get { return printSize; }
			set {
				printSize = value;
				rangeLabel.Text = string.Format("印刷範囲 {0:0.#} × {1:0.#} mm", value.Width, value.Height);
			}
		}

		public virtual void AcquireParameters() { }

		public virtual void UpdateParameters() { }
	}
}
