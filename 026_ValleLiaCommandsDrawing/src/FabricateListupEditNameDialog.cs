/*
 * Asks for a new name, checking it against a list of names already in use. The caller passes those
 * names to the constructor and can preset or read the text through NewName. When OK is pressed, an
 * empty name or one equal to a listed name brings up an error and the dialog stays open; otherwise
 * the OK result closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing {
	/// <summary>
	/// Fabricateリストアップの名称変更ダイアログクラス
	/// </summary>
	public class FabricateListupEditNameDialog : Form {


		/// <summary>
		/// 初期化ダイアログ
		/// </summary>
		/// <param name="ignoreNames">ユーザーリストアップ項目</param>
		public FabricateListupEditNameDialog( List<string> ignoreNames ) {
			InitializeComponent();

			// The designer size becomes the minimum, and the maximum keeps the same height with a
			// width of up to 1280 scaled to device pixels, so the dialog can only be widened.
			this.MinimumSize = this.Size;
			this.MaximumSize = new Size( DpiHelper.ToDevice( 1280 ), this.Height );
			DpiHelper.SetupDefaultFont( this );

			this.ignoreNames = ignoreNames;
		}

		#region Fields

		List<string> ignoreNames;

		Button cancelButton;
		Button okButton;
		ValueBox textBoxWithHeadline1;
		Container components = null;

		#endregion Fields

		/// <summary>
		/// 変更対象とする名称
		/// </summary>
		public string NewName {
			get {
				return this.textBoxWithHeadline1.Text;
			}
			set {
				this.textBoxWithHeadline1.Text = value;
			}
		}

		void okButton_Click( object sender, EventArgs e ) {
			// 新規名が空の場合
			if (string.IsNullOrEmpty( this.textBoxWithHeadline1.Text )) {
				// The OK button's DialogResult has already set the form result to OK by the time
				// Click runs; resetting it to None keeps the dialog from closing.
				this.DialogResult = DialogResult.None;
				MessageBox.ShowError( "请输入模板名。" );
				return;
			}
			// 同名がある場合
			foreach (var eachItem in this.ignoreNames) {
				// The comparison is exact and case-sensitive, so a name that differs only in
				// letter case is accepted.
				if (eachItem == this.textBoxWithHeadline1.Text) {
					this.DialogResult = DialogResult.None;
					MessageBox.ShowError( "该模板名已存在。" );
					break;
				}
			}
		}

		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true</param>
		protected override void Dispose( bool disposing ) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager( typeof( FabricateListupEditNameDialog ) );
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.textBoxWithHeadline1 = new ValueBox();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources( this.okButton, "okButton" );
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler( this.okButton_Click );
			// 
			// textBoxWithHeadline1
			// 
			resources.ApplyResources( this.textBoxWithHeadline1, "textBoxWithHeadline1" );
			this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
			// 
			// FabricateListupEditNameDialog
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add( this.textBoxWithHeadline1 );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.okButton );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FabricateListupEditNameDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout( false );
		}

		#endregion
	}
}
