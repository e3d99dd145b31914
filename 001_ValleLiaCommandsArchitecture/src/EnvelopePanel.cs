/*
 * Picks the envelope target and starts the run. The radio buttons choose between all entities and
 * the picked ones, IsAll reads and sets that choice, and a Start click is passed on as
 * StartButtonClick.
 */
using System;
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 包絡コマンドのパネルです: the target (all beams, pillars and walls of the drawing, or the
	/// picked ones) and the start button. RadioChanged follows the target choice,
	/// StartButtonClick the button; Envelope enables the button through SetButtonEnable.
	/// </summary>
	public class EnvelopePanel : UserControl
	{
		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.RadioButton radioButtonSelect;
		private FlatButton buttonStart;

		public event EventHandler RadioChanged;
		public event EventHandler StartButtonClick;

		/// <param name="selected">true when entities were picked before the command started: the picked ones are the target</param>
		public EnvelopePanel(bool selected)
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			Text = "Target";
			if (selected)
				this.radioButtonSelect.Checked = true;
			else
				this.radioButtonAll.Checked = true;
			// The handler is attached after the first check, so building the panel raises no
			// RadioChanged. One handler is enough, because choosing Selected unchecks All and
			// fires its CheckedChanged as well.
			this.radioButtonAll.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
		}

		/// <summary>図面内のすべてを対象にするか</summary>
		public bool IsAll
		{
			get { return this.radioButtonAll.Checked; }
			set
			{
				// Checking the other button unchecks this one, so setting false never leaves both
				// buttons unchecked.
				if (value)
					this.radioButtonAll.Checked = true;
				else
					this.radioButtonSelect.Checked = true;
			}
		}

		public void SetButtonEnable(bool enable)
		{
			this.buttonStart.Enabled = enable;
		}

		private void InitializeComponent()
		{
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.radioButtonSelect = new System.Windows.Forms.RadioButton();
			this.buttonStart = new FlatButton();
			this.SuspendLayout();
			this.radioButtonAll.AutoSize = true;
			this.radioButtonAll.Location = new System.Drawing.Point(3, 5);
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.Text = "All";
			this.radioButtonSelect.AutoSize = true;
			this.radioButtonSelect.Location = new System.Drawing.Point(60, 5);
			this.radioButtonSelect.Name = "radioButtonSelect";
			this.radioButtonSelect.Text = "Selected";
			this.buttonStart.Location = new System.Drawing.Point(140, 3);
			this.buttonStart.Size = new System.Drawing.Size(60, 22);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += new EventHandler(this.ButtonStart_Click);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonAll);
			this.Controls.Add(this.radioButtonSelect);
			this.Controls.Add(this.buttonStart);
			this.Name = "EnvelopePanel";
			this.Size = new System.Drawing.Size(203, 28);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (RadioChanged != null)
				RadioChanged(this, e);
		}

		private void ButtonStart_Click(object sender, EventArgs e)
		{
			if (StartButtonClick != null)
				StartButtonClick(this, e);
		}
	}
}
