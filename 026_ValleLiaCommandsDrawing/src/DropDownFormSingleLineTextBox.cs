using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// A borderless one-line edit box shown at a screen point (the layout tab's rename box). Text
	/// is the edited text. Enter, or leaving the box, ends the edit; Escape ends it with the text
	/// it was given. Either way EditEnd is raised once and the box closes.
	/// </summary>
	public class DropDownFormSingleLineTextBox : Form
	{
		private TextBox textBox;
		private string initialText = "";
		private bool ended;

		/// <summary>Raised once when the edit ends; Text then holds the result.</summary>
		public event EventHandler EditEnd;

		public DropDownFormSingleLineTextBox()
		{
			this.textBox = new TextBox();
			this.textBox.Dock = DockStyle.Fill;
			this.textBox.KeyDown += new KeyEventHandler(this.TextBox_KeyDown);
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Controls.Add(this.textBox);
			this.ClientSize = new Size(160, this.textBox.PreferredHeight);
			this.Deactivate += new EventHandler(this.Form_Deactivate);
		}

		/// <summary>The edited text (not a caption: the box has none).</summary>
		public override string Text
		{
			get { return this.textBox != null ? this.textBox.Text : base.Text; }
			set
			{
				if (this.textBox == null) { base.Text = value; return; }
				this.initialText = value ?? "";
				this.textBox.Text = this.initialText;
				this.textBox.SelectAll();
			}
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter) {
				e.SuppressKeyPress = true;
				this.End();
			} else if (e.KeyCode == Keys.Escape) {
				e.SuppressKeyPress = true;
				this.textBox.Text = this.initialText;
				this.End();
			}
		}

		private void Form_Deactivate(object sender, EventArgs e)
		{
			this.End();
		}

		private void End()
		{
			if (this.ended) return;
			this.ended = true;
			if (this.EditEnd != null) this.EditEnd(this, EventArgs.Empty);
			this.Close();
		}
	}
}
