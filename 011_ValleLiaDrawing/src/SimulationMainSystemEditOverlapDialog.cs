using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Asks what to do with the systems whose names the target group already holds: overwrite
	/// them (Abort), move all of them under new names (Retry), move only the others (Ignore), or
	/// move nothing (Cancel).
	/// </summary>
	public class SimulationMainSystemEditOverlapDialog : Form
	{
		public SimulationMainSystemEditOverlapDialog(string groupName, List<SimulationSystem> systems)
		{
			Text = LanguageText.SimulationMainSystemNameDialog.Text02;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(8);
			var message = new Label { Text = string.Format(LanguageText.SimulationMainSystemEditOverlapDialog.MessageOverlapName, groupName), AutoSize = true, Dock = DockStyle.Top };
			var list = new ListBox { Dock = DockStyle.Top, Height = 100 };
			foreach (SimulationSystem system in systems)
			{
				list.Items.Add(system.Name);
			}
			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom };
			buttons.Controls.Add(new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, AutoSize = true });
			buttons.Controls.Add(new Button { Text = "重複しない系統のみ移動", DialogResult = DialogResult.Ignore, AutoSize = true });
			buttons.Controls.Add(new Button { Text = "名前を変えて移動", DialogResult = DialogResult.Retry, AutoSize = true });
			buttons.Controls.Add(new Button { Text = "上書き", DialogResult = DialogResult.Abort, AutoSize = true });
			Controls.Add(list);
			Controls.Add(message);
			Controls.Add(buttons);
			Application.DpiHelper.SetupDefaultFont(this);
		}
	}
}
