/*
 * A dialog that shows a help HTML page in a WebBrowser. OnLoad points the browser at the file, and
 * when the document finishes loading, the page body is zoomed by the ratio of device DPI to
 * logical DPI. The constructor disposes the form if setup throws.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

using Application = ValleLia.Application;
using DirectoryInfo = System.IO.DirectoryInfo;

namespace ValleLia 
{
	/// <summary>
	/// RightsNoticesDialog の概要の説明です。
	/// </summary>
	public class RightsNoticesDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private WebBrowser webBrowser;

		public RightsNoticesDialog()
		{
			bool ok = false;

			try
			{
				//
				// InitializeComponent 呼び出しを要求します。
				//
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// InitializeComponent sets the border to None, so this line must run after it to
				// give the dialog a fixed border.
				FormBorderStyle = FormBorderStyle.FixedDialog;

				ok = true;
			}
			finally
			{
				if ( !ok )
					Dispose( true );
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void DisposeComponents() {
			if( components != null )
				components.Dispose();
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RightsNoticesDialog));
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			resources.ApplyResources(this.webBrowser, "webBrowser");
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.DocumentCompleted);
			// 
			// RightsNoticesDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.webBrowser);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RightsNoticesDialog";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnLoad( EventArgs e )
		{
			const string htmlExpressionTextFile = "RightExpression.html";

			// The path is joined by plain concatenation, so Directories.Helps must already end
			// with a separator.
			webBrowser.Url = new Uri(Application.Directories.Helps + htmlExpressionTextFile);

			base.OnLoad( e );

			GC.KeepAlive(this);
		}

		private void DocumentCompleted( object sender, WebBrowserDocumentCompletedEventArgs e )
		{
			const string zoom = "zoom:{0}%";

			// Multiplication happens before the division, so a device DPI of 144 with a logical
			// DPI of 96 gives 14400 / 96 = 150, producing "zoom:150%".
			uint percent = (uint)(Application.DpiHelper.DeviceDpi * 100 / Application.DpiHelper.LogicalDpi);
			// Assigns the body's whole inline style, replacing any style the page already had.
			webBrowser.Document.Body.Style = string.Format(zoom, percent);

			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing) {
			// Explicit disposal releases the components, then always calls the base disposal.
			if(disposing) {
				try {
					DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
