/*
 * Shows a small right-click panel with two radio groups: the measuring target (two points, two
 * faces or two lines) and the 2D/3D mode. A choice is written at once to the measure panel's
 * RadioNo or the result panel's Is2DMode. The constructor sets the buttons before it stores the
 * panels, so the change handlers return early during setup. Putting the mode pair inside its own
 * Panel keeps the two groups from unchecking each other.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 計測コマンドの右クリックパネル: the target of the command panel (two points, two faces,
	/// two lines) and the result panel's 2D/3D mode, each written straight back to its panel.
	/// </summary>
	public class MeasureContextPanel : UserControl
	{
		private RadioButton radioButtonTwoPoint;
		private RadioButton radioButtonTwoFace;
		private RadioButton radioButtonTwoLine;
		private Label separator;
		private RadioButton radioButton2D;
		private RadioButton radioButton3D;
		private MeasurePanel panel;
		private MeasureResultPanel resultPanel;

		public MeasureContextPanel(MeasurePanel panel, MeasureResultPanel resultPanel)
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// The state is shown before the panels are kept, so setting it writes nothing back.
			int radioNo = panel.RadioNo;
			this.radioButtonTwoPoint.Checked = radioNo == 0;
			this.radioButtonTwoFace.Checked = radioNo == 1;
			this.radioButtonTwoLine.Checked = radioNo == 2;
			this.radioButton2D.Checked = resultPanel.Is2DMode;
			this.radioButton3D.Checked = !resultPanel.Is2DMode;
			this.panel = panel;
			this.resultPanel = resultPanel;
		}

		private void Target_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton button = (RadioButton)sender;
			// Handling only the newly checked button stops the unchecked partner from writing a
			// value as well.
			if (this.panel == null || !button.Checked)
			{
				return;
			}
			// RadioNo 0 is two points, 1 is two faces, and any other button gives 2 for two lines.
			this.panel.RadioNo = button == this.radioButtonTwoPoint ? 0 : button == this.radioButtonTwoFace ? 1 : 2;
		}

		private void Mode_CheckedChanged(object sender, EventArgs e)
		{
			if (this.resultPanel == null || !((RadioButton)sender).Checked)
			{
				return;
			}
			// The value comes from the 2D button, so the same result follows whichever button
			// raised the event.
			this.resultPanel.Is2DMode = this.radioButton2D.Checked;
		}

		private RadioButton AddRadio(string text, int top, EventHandler handler)
		{
			RadioButton button = new RadioButton();
			button.Location = new System.Drawing.Point(4, top);
			button.Size = new System.Drawing.Size(120, 20);
			button.Text = text;
			button.CheckedChanged += handler;
			return button;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.radioButtonTwoPoint = this.AddRadio("2点間", 2, this.Target_CheckedChanged);
			this.radioButtonTwoFace = this.AddRadio("2面間", 22, this.Target_CheckedChanged);
			this.radioButtonTwoLine = this.AddRadio("2線間", 42, this.Target_CheckedChanged);
			this.separator = new Label();
			this.separator.BackColor = System.Drawing.SystemColors.ControlText;
			this.separator.Location = new System.Drawing.Point(2, 65);
			this.separator.Size = new System.Drawing.Size(122, 1);
			// The 2D/3D pair is a group of its own, apart from the target buttons.
			Panel modeGroup = new Panel();
			modeGroup.Location = new System.Drawing.Point(0, 68);
			modeGroup.Size = new System.Drawing.Size(126, 44);
			this.radioButton2D = this.AddRadio("2D", 2, this.Mode_CheckedChanged);
			this.radioButton3D = this.AddRadio("3D", 22, this.Mode_CheckedChanged);
			modeGroup.Controls.Add(this.radioButton2D);
			modeGroup.Controls.Add(this.radioButton3D);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonTwoPoint);
			this.Controls.Add(this.radioButtonTwoFace);
			this.Controls.Add(this.radioButtonTwoLine);
			this.Controls.Add(this.separator);
			this.Controls.Add(modeGroup);
			this.Name = "MeasureContextPanel";
			this.Size = new System.Drawing.Size(126, 114);
			this.ResumeLayout(false);
		}
	}
}
