/*
 * Shows a fixed-size license dialog whose OK, cancel, link and label controls take their text and
 * layout from resources, with Cancel mapped to the Escape key. Clicking the link opens the license
 * agreement through Process.Start and then enables OK. If the start throws, an error message
 * titled with the dialog's text is shown and OK keeps its current state.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using static ValleLia.Application;
using System.Runtime.ExceptionServices;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 照度分布計算ライセンスダイアログ
	/// </summary>
	public class IlluminanceDistributionLicenseDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.LinkLabel linkLabelLuminousPlanner;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public IlluminanceDistributionLicenseDialog()
		{
			// Stays false if InitializeComponent or DpiHelper.SetupDefaultFont throws, so the
			// finally block disposes the partly built form before the exception leaves the
			// constructor.
			bool _complete = false;
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				_complete = true;
			}
			finally
			{
				if( !_complete )
					base.Dispose(true);
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try {
					if(components != null)
					{
						components.Dispose();
					}
				}
				finally {
					// Sits in finally so the base form is still disposed even when disposing the
					// components container throws.
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IlluminanceDistributionLicenseDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.linkLabelLuminousPlanner = new System.Windows.Forms.LinkLabel();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// linkLabelLuminousPlanner
			// 
			resources.ApplyResources(this.linkLabelLuminousPlanner, "linkLabelLuminousPlanner");
			this.linkLabelLuminousPlanner.Name = "linkLabelLuminousPlanner";
			this.linkLabelLuminousPlanner.TabStop = true;
			this.linkLabelLuminousPlanner.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLuminousPlanner_LinkClicked);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// IlluminanceDistributionLicenseDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.linkLabelLuminousPlanner);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IlluminanceDistributionLicenseDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void linkLabelLuminousPlanner_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
		{
			try {
				Process.Start( Directories.LuminousPlanner.LPLicenseAgreement );
				// Runs only after Process.Start returns without throwing, so a failed launch never
				// enables OK.
				this.buttonOK.Enabled = true;
			}catch( Exception ex ){
				ValleLia.Application.MessageBox.ShowError( ex.Message, this.Text );
			}}
	}
}
