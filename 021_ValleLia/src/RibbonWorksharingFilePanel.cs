/*
 * A ribbon panel with two large vertical command buttons, save and load, each bound to a command
 * string. The constructor builds the layout, sets the font and caption, and disposes the panel if
 * any step throws. UpdateState refreshes both buttons on every call, whatever stateChanged is, and
 * painting fills the client area with BackColor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

using Application = ValleLia.Application;

namespace ValleLia
{
	/// <summary>
	/// RibbonWorksharingFilePanel の概要の説明です。
	/// </summary>
	public class RibbonWorksharingFilePanel : System.Windows.Forms.UserControl, ValleLia.Forms.IRibbonItemPanel
	{
		/// <summary>
		/// デザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ValleLia.Forms.Controls.CommandButton saveButton;
		private ValleLia.Forms.Controls.CommandButton loadButton;

		public RibbonWorksharingFilePanel()
		{
			// ok turns true only after every setup step succeeds, so the finally block disposes a
			// partly built panel while letting the exception propagate.
			bool ok = false;

			try
			{
				//
				// InitializeComponent 呼び出しを要求します。
				//
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// Default caption
				// (表示文字を設定します。)
				Text = "図面";

				ok = true;
			}
			finally
			{
				if ( !ok )
					Dispose( true );
			}
		}

		/// <summary>
		/// 使用されているすべてのリソースを解放します。
		/// </summary>
		private void DisposeComponents() {
			if( components != null )
				components.Dispose();
			// Keeps the panel reachable until this point, so it cannot be finalized while the
			// method is still running.
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナ生成コード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.saveButton = new ValleLia.Forms.Controls.CommandButton();
			this.loadButton = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// saveButton
			// 
			this.saveButton.ButtonImageKey = "Doc.SaveDocument";
			this.saveButton.ButtonText = "保存";
			this.saveButton.Command = "Doc.Worksharing.Save";
			this.saveButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.saveButton.LargeImage = true;
			this.saveButton.Location = new System.Drawing.Point(0, 0);
			this.saveButton.Name = "saveButton";
			this.saveButton.ShowImage = true;
			this.saveButton.Size = new System.Drawing.Size(60, 66);
			this.saveButton.Vertical = true;
			// 
			// loadButton
			// 
			this.loadButton.ButtonImageKey = "Main.OpenDocument";
			this.loadButton.ButtonText = "読み込み";
			this.loadButton.Command = "Doc.Worksharing.Load";
			this.loadButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.loadButton.LargeImage = true;
			this.loadButton.Location = new System.Drawing.Point(60, 0);
			this.loadButton.Name = "loadButton";
			this.loadButton.ShowImage = true;
			this.loadButton.Size = new System.Drawing.Size(60, 66);
			this.loadButton.Vertical = true;
			// 
			// RibbonWorksharingFilePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.loadButton);
			this.Controls.Add(this.saveButton);
			this.Name = "RibbonWorksharingFilePanel";
			this.Size = new System.Drawing.Size(120, 66);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// ボタンの型を更新します。
		/// </summary>
		public virtual void UpdateState(bool stateChanged) {
			saveButton.UpdateState();
			loadButton.UpdateState();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Background erasing is left empty because OnPaint fills the whole client rectangle
		/// itself.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint (e); 
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, ClientRectangle, BackColor);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing) {
			// On explicit disposal the designer components are released first, and the base
			// disposal still runs in finally if that throws.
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
