using System;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia
{
	/// <summary>
	/// The user's information (Main.UserInfo): the display name the drawing markers and their comments
	/// carry, which is required, and the name, company, office, department, telephone and mail.
	/// </summary>
	public class UserInfoDialog : Form
	{
		private readonly TextBox commandDispName = new TextBox { Width = 260 };
		private readonly TextBox name = new TextBox { Width = 260 };
		private readonly TextBox company = new TextBox { Width = 260 };
		private readonly TextBox point = new TextBox { Width = 260 };
		private readonly TextBox dep = new TextBox { Width = 260 };
		private readonly TextBox tel = new TextBox { Width = 260 };
		private readonly TextBox mail = new TextBox { Width = 260 };
		private readonly Button ok = new Button { Text = "OK" };

		public UserInfoDialog(UserInfo info)
		{
			Text = "ユーザー情報";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Application.DpiHelper.SetupDefaultFont(this);

			TableLayoutPanel layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
			AddRow(layout, "表示名（必須）", commandDispName, info.CommandDispName);
			AddRow(layout, "氏名", name, info.Name);
			AddRow(layout, "会社名", company, info.Company);
			AddRow(layout, "事業所", point, info.Point);
			AddRow(layout, "部署", dep, info.Dep);
			AddRow(layout, "電話番号", tel, info.Tel);
			AddRow(layout, "メールアドレス", mail, info.Mail);
			Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			row.Controls.Add(cancel);
			row.Controls.Add(ok);
			layout.Controls.Add(row, 0, layout.RowCount);
			layout.SetColumnSpan(row, 2);
			Controls.Add(layout);
			ok.Click += OnOkClick;
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private static void AddRow(TableLayoutPanel layout, string label, TextBox box, string value)
		{
			layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, layout.RowCount);
			layout.Controls.Add(box, 1, layout.RowCount);
			layout.RowCount++;
			box.Text = value;
		}

		/// <summary>OK with a required item left empty says so and keeps the dialog open.</summary>
		private void OnOkClick(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(commandDispName.Text))
			{
				Application.MessageBox.ShowError(LanguageText2.UserInfoDialog.Error01);
				commandDispName.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>Puts the entered items into the user information, with this computer and its user as the registering ones.</summary>
		public void GetData(UserInfo info)
		{
			info.RegistPCName = Environment.MachineName;
			info.RegistUserName = Environment.UserName;
			info.CommandDispName = commandDispName.Text;
			info.Name = name.Text;
			info.Company = company.Text;
			info.Point = point.Text;
			info.Dep = dep.Text;
			info.Tel = tel.Text;
			info.Mail = mail.Text;
		}
	}
}
