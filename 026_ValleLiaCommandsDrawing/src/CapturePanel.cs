/*
 * Provides a command panel for choosing where a capture goes: a file, the clipboard or mail. The
 * choice is kept in three radio buttons. CaptureType turns them into a CaptureTypes value and
 * back. AcquireParameters loads the choice and the mail PDF flag from Parameters, and
 * UpdateParameters writes them back. A radio change also copies the choice to the panel held in
 * Panel, and the mail settings button is enabled only while mail is selected.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// キャプチャーパネルです
	/// </summary>
	public class CapturePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		/// <summary>
		/// キャプチャータイプ
		/// </summary>
		public enum CaptureTypes
		{
			/// <summary>
			/// ファイルに出力
			/// </summary>
			File = 0,
			/// <summary>
			/// クリップボードに出力
			/// </summary>
			Clipboard = 1,
			/// <summary>
			/// メールに添付
			/// </summary>
			Mail = 2,
			/// <summary>
			/// Catenda Hub に添付
			/// </summary>
			CatendaHub = 3,
			/// <summary>
			/// ファイルに出力 (File の別名。文書のキャプチャ コマンドが使う)
			/// </summary>
			SaveFile = File
		}
		private System.Windows.Forms.RadioButton fileRadioButton;
		private System.Windows.Forms.RadioButton clipboardRadioButton;
		private System.Windows.Forms.RadioButton mailRadioButton;
		private ValleLia.Forms.Controls.FlatButton mailSettingButton;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The PDF choice from the mail settings dialog is kept here and saved only when
		/// UpdateParameters runs.
		/// </summary>
		private bool isMailPdfFormat = false;

		/// <summary>
		/// When set, every radio change is copied to this other panel's CaptureType.
		/// </summary>
		public CapturePanel Panel;

		public CapturePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont( this );

			this.Text = "保存方法";
		}
		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CapturePanel));
			this.fileRadioButton = new System.Windows.Forms.RadioButton();
			this.clipboardRadioButton = new System.Windows.Forms.RadioButton();
			this.mailRadioButton = new System.Windows.Forms.RadioButton();
			this.mailSettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// fileRadioButton
			// 
			resources.ApplyResources(this.fileRadioButton, "fileRadioButton");
			this.fileRadioButton.Name = "fileRadioButton";
			this.fileRadioButton.TabStop = true;
			this.fileRadioButton.UseVisualStyleBackColor = true;
			this.fileRadioButton.CheckedChanged += new System.EventHandler(this.FileRadioButton_CheckedChanged);
			// 
			// clipboardRadioButton
			// 
			resources.ApplyResources(this.clipboardRadioButton, "clipboardRadioButton");
			this.clipboardRadioButton.Name = "clipboardRadioButton";
			this.clipboardRadioButton.TabStop = true;
			this.clipboardRadioButton.UseVisualStyleBackColor = true;
			this.clipboardRadioButton.CheckedChanged += new System.EventHandler(this.FileRadioButton_CheckedChanged);
			// 
			// mailRadioButton
			// 
			resources.ApplyResources(this.mailRadioButton, "mailRadioButton");
			this.mailRadioButton.Name = "mailRadioButton";
			this.mailRadioButton.TabStop = true;
			this.mailRadioButton.UseVisualStyleBackColor = true;
			this.mailRadioButton.CheckedChanged += new System.EventHandler(this.FileRadioButton_CheckedChanged);
			// 
			// mailSettingButton
			// 
			resources.ApplyResources(this.mailSettingButton, "mailSettingButton");
			this.mailSettingButton.ButtonImageKey = "TextFormatDetail";
			this.mailSettingButton.FlatStyle = false;
			this.mailSettingButton.Name = "mailSettingButton";
			this.mailSettingButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.mailSettingButton.ButtonClick += new System.EventHandler(this.MailSettingButton_ButtonClick);
			// 
			// CapturePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.mailSettingButton);
			this.Controls.Add(this.mailRadioButton);
			this.Controls.Add(this.clipboardRadioButton);
			this.Controls.Add(this.fileRadioButton);
			this.Name = "CapturePanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region キャプチャー形式

		/// <summary>
		/// キャプチャータイプ
		/// </summary>
		public CaptureTypes CaptureType
		{
			get
			{
				// If no radio button is checked, this returns Mail. CatendaHub is never returned.
				if( fileRadioButton.Checked )
					return CaptureTypes.File;
				else if( clipboardRadioButton.Checked )
					return CaptureTypes.Clipboard;
				else
					return CaptureTypes.Mail;
			}
			set
			{
				// Any value other than File or Clipboard, CatendaHub included, selects the mail
				// button.
				if( value == CaptureTypes.File )
				{
					fileRadioButton.Checked = true;
					clipboardRadioButton.Checked = false;
					mailRadioButton.Checked = false;
				}
				else if( value == CaptureTypes.Clipboard )
				{
					fileRadioButton.Checked = false;
					clipboardRadioButton.Checked = true;
					mailRadioButton.Checked = false;
				}
				else
				{
					fileRadioButton.Checked = false;
					clipboardRadioButton.Checked = false;
					mailRadioButton.Checked = true;
				}
			}
		}

		/// <summary>
		/// メール送信時形式が PDF か
		/// </summary>
		public bool IsMailPdfFormat
		{
			// Always false when the academic option is on, whatever was stored.
			get { return this.isMailPdfFormat && ! Info.AcademicOption; }
		}

		/// <summary>
		/// コマンド情報からパラメータを取得してパネルに設定します
		/// そのコマンドで使用しないパネルはこのメソッドをオーバーライドしません
		/// </summary>
		public virtual void AcquireParameters()
		{
			CaptureTypes captureType = CaptureTypes.File;
			// If the CaptureType key is missing, this falls back to the boolean ToFile key. With
			// neither key present, the result is Clipboard, not the File default above.
			if( ! Parameters.GetValue<CaptureTypes>( "CmdPanel.General.CapturePanel.CaptureType", ref captureType ) )
				captureType = ( Parameters.GetBoolean( "CmdPanel.General.CapturePanel.ToFile", false ) ? CaptureTypes.File : CaptureTypes.Clipboard );

			this.CaptureType = captureType;

			this.isMailPdfFormat = Parameters.GetBoolean( "CmdPanel.General.CapturePanel.IsPdfFormat", false );

			// Set here as well as in the event handler, because assigning CaptureType may not
			// change any button and then no CheckedChanged fires.
			this.mailSettingButton.Enabled = mailRadioButton.Checked;
		}

		/// <summary>
		/// コマンド情報にパラメータを設定します
		/// そのコマンドで使用しないパネルはこのメソッドをオーバーライドしません
		/// </summary>
		public virtual void UpdateParameters()
		{
			Parameters.SetValue<CaptureTypes>( "CmdPanel.General.CapturePanel.CaptureType", CaptureType );
			Parameters.set_Boolean("CmdPanel.General.CapturePanel.IsPdfFormat", this.isMailPdfFormat );
		}

		#endregion

		#region イベント

		/// <summary>
		/// ラジオボタンのチェックが変わった場合の処理を行います
		/// </summary>
		private void FileRadioButton_CheckedChanged( object sender, System.EventArgs e )
		{
			// All three radio buttons share this handler.
			if( Panel != null )
				Panel.CaptureType = CaptureType;
			this.mailSettingButton.Enabled = mailRadioButton.Checked;
		}

		private void MailSettingButton_ButtonClick( object sender, System.EventArgs e )
		{
			MailSenderSetting setting = new MailSenderSetting();
			// Mail settings are read and written under the "CaptureImage." prefix, separately from
			// the panel's own keys.
			setting.Load( Parameters, "CaptureImage." );
			var isCatendaWorkGroup = ! Info.AcademicOption;
			var captureMailSettingDialog = new CaptureMailSettingDialog( isCatendaWorkGroup )
			{
				Setting = setting,
				IsPdfFormat = this.isMailPdfFormat
			};
			// On cancel, neither the mail settings nor the PDF flag change. On OK, the settings
			// are saved straight away, but the PDF flag waits until UpdateParameters.
			if( Application.ModalDialog.Show( captureMailSettingDialog, @"CapturePanel.CaptureMailSettingDialog.FormSize") == DialogResult.OK )
			{
				setting = captureMailSettingDialog.Setting;
				this.isMailPdfFormat = captureMailSettingDialog.IsPdfFormat;
				setting.Save( Parameters, "CaptureImage." );
			}
		}

		#endregion
	}
}
