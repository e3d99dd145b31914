using System;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands
{
	/// <summary>
	/// Asked when a large text size is set while the standard scale is not 1: Yes sets the scale to
	/// 1 (the text at its real size), No keeps it. IsNext is the "do not ask again" box, which the
	/// callers save so that the question is not asked again.
	/// </summary>
	public class TextCreatePanelInformationDialog : Form
	{
		private readonly CheckBox checkBoxNext = new CheckBox();

		public TextCreatePanelInformationDialog()
		{
			this.Text = "確認";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

			Label message = new Label();
			message.AutoSize = true;
			message.Text = "文字の大きさが大きいため、実寸で作成します。\n基準縮尺を 1 にしますか？";
			this.checkBoxNext.AutoSize = true;
			this.checkBoxNext.Text = "次回からこのメッセージを表示しない";

			Button yes = new Button();
			yes.Text = "はい";
			yes.DialogResult = DialogResult.Yes;
			Button no = new Button();
			no.Text = "いいえ";
			no.DialogResult = DialogResult.No;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.Controls.AddRange(new Control[] { yes, no });

			FlowLayoutPanel all = new FlowLayoutPanel();
			all.AutoSize = true;
			all.FlowDirection = FlowDirection.TopDown;
			all.WrapContents = false;
			all.Padding = new Padding(8);
			all.Controls.AddRange(new Control[] { message, this.checkBoxNext, buttons });
			this.Controls.Add(all);
			this.AcceptButton = yes;
			this.CancelButton = no;
		}

		/// <summary>Whether the question is not to be asked again.</summary>
		public bool IsNext { get { return this.checkBoxNext.Checked; } }
	}
}
