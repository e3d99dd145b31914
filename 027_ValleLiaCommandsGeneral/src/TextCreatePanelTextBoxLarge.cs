/*
 * Provides a resizable tool-window dialog for editing a string in a TextLinkBox, with an OK button
 * and a word-wrap checkbox. StringFormat and ImeMode pass straight through to the box. The
 * word-wrap choice is loaded from Settings when the form loads and saved when it closes, both
 * under the same key.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 単行入力欄
	/// </summary>
	public class TextCreatePanelTextBoxLarge : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.TextLinkBox richTextBoxString;
		private System.Windows.Forms.CheckBox checkBoxWordWrap;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TextCreatePanelTextBoxLarge()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			this.InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			// These run after InitializeComponent, so they override its NotLink = false and
			// replace the font with a 14-point font of the same family.
			this.richTextBoxString.NotLink = true;
			this.richTextBoxString.Font = new Font(this.richTextBoxString.Font.FontFamily, 14);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextCreatePanelTextBoxLarge));
			this.buttonOK = new System.Windows.Forms.Button();
			this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
			this.checkBoxWordWrap = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// richTextBoxString
			// 
			resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
			this.richTextBoxString.AddBrace = false;
			this.richTextBoxString.DetectUrls = false;
			this.richTextBoxString.Name = "richTextBoxString";
			this.richTextBoxString.NotLink = false;
			this.richTextBoxString.StringFormat = "";
			// 
			// checkBoxWordWrap
			// 
			resources.ApplyResources(this.checkBoxWordWrap, "checkBoxWordWrap");
			this.checkBoxWordWrap.Name = "checkBoxWordWrap";
			this.checkBoxWordWrap.UseVisualStyleBackColor = true;
			this.checkBoxWordWrap.CheckedChanged += new System.EventHandler(this.checkBoxWordWrap_CheckedChanged);
			// 
			// TextCreatePanelTextBoxLarge
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonOK;
			this.ControlBox = false;
			this.Controls.Add(this.checkBoxWordWrap);
			this.Controls.Add(this.richTextBoxString);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextCreatePanelTextBoxLarge";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextCreatePanelTextBoxLarge_FormClosing);
			this.Load += new System.EventHandler(this.TextCreatePanelTextBoxLarge_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// TextLinkBoxの編集用文字列
		/// </summary>
		public string StringFormat
		{
			// Reads the box's edit string directly; the form stores no copy of it.
			get
			{
				string result = this.richTextBoxString.StringFormat;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.richTextBoxString.StringFormat = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 変更前のIME
		/// </summary>
		public System.Windows.Forms.ImeMode ImeMode
		{
			// This hides Form.ImeMode, so the setting goes to the text box instead of the form.
			get
			{
				System.Windows.Forms.ImeMode result = this.richTextBoxString.ImeMode;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.richTextBoxString.ImeMode = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// チェックボックスチェック切り替え時
		/// </summary>
		private void checkBoxWordWrap_CheckedChanged(object sender, System.EventArgs e)
		{
			// The box wraps words only while the checkbox is checked.
			this.richTextBoxString.WordWrap = this.checkBoxWordWrap.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ロード時
		/// </summary>
		private void TextCreatePanelTextBoxLarge_Load(object sender, System.EventArgs e)
		{
			string key = "Cmd.General.TextCreatePanelTextBoxLarge.WordWrap";
			// Defaults to no wrapping when the key has not been stored yet.
			this.checkBoxWordWrap.Checked = Settings.GetBoolean(key, false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// フィールドを閉じる時
		/// </summary>
		private void TextCreatePanelTextBoxLarge_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			string key;
			key = "Cmd.General.TextCreatePanelTextBoxLarge.WordWrap";
			// Saved on every close, whichever button or key closed the form.
			Settings.set_Boolean(key, this.checkBoxWordWrap.Checked);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// OKボタンクリック時
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Clicking OK sets OK as the result and closes the form.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}
	}
}
