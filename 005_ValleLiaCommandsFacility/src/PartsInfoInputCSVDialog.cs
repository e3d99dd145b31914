/*
 * Two dialogs for importing parts information from CSV. The first gathers four on/off options in
 * check boxes that the caller sets and reads through bool properties around showing it. The second
 * shows a result summary that SetMsg builds into a read-only multiline text box. Both are laid out
 * in code with layout suspended while controls are added and the default font applied last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 部材情報CSV読み込みの読み込み方法のダイアログです（名称、型番も読み込むか、ハイパーリンクを置き換えるか、既にある項目を上書きするか）。
	/// </summary>
	public class PartsInfoInputCSVDialog : Form
	{
		private readonly CheckBox partsNameCheckBox;
		private readonly CheckBox partsNoCheckBox;
		private readonly CheckBox clearCheckBox;
		private readonly CheckBox updateCheckBox;

		public PartsInfoInputCSVDialog()
		{
			// Layout is suspended while controls are added and resumed with false, so no layout
			// pass is forced at that point.
			SuspendLayout();
			Text = "部材情報の読み込み";
			AutoScaleMode = AutoScaleMode.Dpi;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// The check boxes sit 26 pixels apart from top 12 (12, 38, 64, 90), and the buttons at
			// 130 fit inside this 170-high client area.
			ClientSize = new Size(300, 170);

			partsNameCheckBox = AddCheckBox("名称も読み込む", 12);
			partsNoCheckBox = AddCheckBox("型番も読み込む", 38);
			clearCheckBox = AddCheckBox("ハイパーリンクを読み込んだものに置き換える", 64);
			updateCheckBox = AddCheckBox("既にある項目も上書きする", 90);

			// Each button's DialogResult closes a modal dialog with that result when clicked.
			var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 130), Size = new Size(75, 25), UseVisualStyleBackColor = true };
			var cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(213, 130), Size = new Size(75, 25), UseVisualStyleBackColor = true };
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			// Enter presses OK and Esc presses Cancel.
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ResumeLayout(false);
			DpiHelper.SetupDefaultFont(this);
		}

		public bool IsPartsName
		{
			get { return partsNameCheckBox.Checked; }
			set { partsNameCheckBox.Checked = value; }
		}

		public bool IsPartsNo
		{
			get { return partsNoCheckBox.Checked; }
			set { partsNoCheckBox.Checked = value; }
		}

		public bool IsClear
		{
			get { return clearCheckBox.Checked; }
			set { clearCheckBox.Checked = value; }
		}

		public bool IsUpdate
		{
			get { return updateCheckBox.Checked; }
			set { updateCheckBox.Checked = value; }
		}

		private CheckBox AddCheckBox(string text, int top)
		{
			// Every check box sits at x 12 and sizes itself to its text, so only the vertical
			// position varies.
			var checkBox = new CheckBox { Text = text, AutoSize = true, Location = new Point(12, top), UseVisualStyleBackColor = true };
			Controls.Add(checkBox);
			return checkBox;
		}
	}

	/// <summary>
	/// 部材情報CSV読み込みの結果のダイアログです（読み込んだ件数、機器番号が一致しなかったもの、ファイルに重複していたもの）。
	/// </summary>
	public class PartsInfoInputCSVDialog2 : Form
	{
		private readonly TextBox messageTextBox;

		public PartsInfoInputCSVDialog2()
		{
			SuspendLayout();
			Text = "部材情報の読み込み";
			AutoScaleMode = AutoScaleMode.Dpi;
			// The dialog can be resized; the anchored text box grows with it and the OK button
			// stays at the bottom right.
			FormBorderStyle = FormBorderStyle.Sizable;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 260);

			messageTextBox = new TextBox
			{
				Multiline = true,
				ReadOnly = true,
				ScrollBars = ScrollBars.Vertical,
				Location = new Point(12, 12),
				Size = new Size(336, 200),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
			};
			var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(273, 223), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, UseVisualStyleBackColor = true };
			Controls.Add(messageTextBox);
			Controls.Add(okButton);
			AcceptButton = okButton;
			// OK also serves as the cancel button, so Esc closes the dialog through it.
			CancelButton = okButton;
			ResumeLayout(false);
			DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 結果の文を作ります。notFoundPartsNo は「機器番号\t枝番号」の行です。
		/// </summary>
		/// <param name="maxCount">ファイルの機器番号の件数</param>
		/// <param name="fixCount">部材情報を書き込んだ要素の数</param>
		public void SetMsg(int maxCount, int fixCount, List<string> notFoundPartsNo, PartsInfoInputCSV.OverlapItems overlapItems)
		{
			var message = new StringBuilder();
			message.AppendFormat("{0}件中\u3000{1}件の部材情報を読み込みました。", maxCount, fixCount);
			// Lines end with CRLF because that is what starts a new line in a multiline TextBox.
			message.Append("\r\n");
			// A section is added only when its list is non-null and non-empty, so a clean import
			// shows just the count line.
			if (notFoundPartsNo != null && notFoundPartsNo.Count > 0)
			{
				message.Append("\r\n");
				message.Append("機器番号が一致する部材情報が存在しませんでした。");
				message.Append("\r\n");
				message.Append("機器番号\t枝番号\r\n");
				foreach (string line in notFoundPartsNo)
				{
					message.Append(line).Append("\r\n");
				}
			}
			if (overlapItems != null && overlapItems.Count > 0)
			{
				message.Append("\r\n");
				message.Append("ファイルに重複している部材情報は、最初のものを読み込みました。");
				message.Append("\r\n");
				message.Append("機器番号\t枝番号\r\n");
				foreach (PartsInfoInputCSV.OverlapItem item in overlapItems)
				{
					// A null SubCode is written as empty, so each row still has the code followed
					// by a tab.
					message.Append(item.Code).Append('\t').Append(item.SubCode ?? "").Append("\r\n");
				}
			}
			messageTextBox.Text = message.ToString();
		}
	}
}
