/*
 * Small dialog that asks for a PDF's password, showing the system information icon. Password reads
 * and writes the text box directly, so a value set before showing appears pre-filled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// PDFファイルの読み込みパスワードを取得するダイアログ
	/// </summary>
	public partial class ImageCreatePasswordDialog : Form
	{
		public ImageCreatePasswordDialog()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			pictureBox1.Image = SystemIcons.Information.ToBitmap();
			GC.KeepAlive(this);
		}

		// アクセスパスワードを受け取る
		public string Password
		{
			get
			{
				string ret_ = passwordTextBox.Text;
				GC.KeepAlive(this);
				return ret_;
			}
			set
			{
				passwordTextBox.Text = value;
				GC.KeepAlive(this);
			}
		}
	}
}
