/*
 * A Windows Forms user control that shows two labels, a picture and a link label inside a panel,
 * all set up from resources. On each layout the panel is centred across the width and placed a
 * quarter of the way down the spare height. Clicking the link hands the link label's own text to
 * Process.Start, and a failure is shown as an error message instead of being passed on. Dispose
 * frees the designer container before the base cleanup.
 */
using System;
using System.Drawing;
using System.Resources;

using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Commands.Parts;
using ValleLia.Forms.Controls;


namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// SpotPartsCtrlMakerDownload の概要の説明です。
	/// </summary>
	public class SpotPartsCtrlMakerDownload : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel hpLinkLabel;
		private System.Windows.Forms.PictureBox hpLinkImage;
		private System.Windows.Forms.Panel msgPanel;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SpotPartsCtrlMakerDownload()
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void DisposeComponents()
		{
			if( components != null )
				components.Dispose();
			GC.KeepAlive(this);
		}

		#region コンポーネント デザイナ generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCtrlMakerDownload));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.hpLinkLabel = new System.Windows.Forms.LinkLabel();
			this.hpLinkImage = new System.Windows.Forms.PictureBox();
			this.msgPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.hpLinkImage)).BeginInit();
			this.msgPanel.SuspendLayout();
			this.SuspendLayout();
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
			// hpLinkLabel
			// 
			resources.ApplyResources(this.hpLinkLabel, "hpLinkLabel");
			this.hpLinkLabel.Name = "hpLinkLabel";
			this.hpLinkLabel.TabStop = true;
			this.hpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HPLinkLabel_LinkClicked);
			// 
			// hpLinkImage
			// 
			resources.ApplyResources(this.hpLinkImage, "hpLinkImage");
			this.hpLinkImage.Name = "hpLinkImage";
			this.hpLinkImage.TabStop = false;
			// 
			// msgPanel
			// 
			resources.ApplyResources(this.msgPanel, "msgPanel");
			this.msgPanel.Controls.Add(this.label1);
			this.msgPanel.Controls.Add(this.hpLinkImage);
			this.msgPanel.Controls.Add(this.label2);
			this.msgPanel.Controls.Add(this.hpLinkLabel);
			this.msgPanel.Name = "msgPanel";
			// 
			// SpotPartsCtrlMakerDownload
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.msgPanel);
			this.Name = "SpotPartsCtrlMakerDownload";
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.SpotPartsCtrlMakerDownload_Layout);
			((System.ComponentModel.ISupportInitialize)(this.hpLinkImage)).EndInit();
			this.msgPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SpotPartsCtrlMakerDownload_Layout(object sender, LayoutEventArgs e)
		{
			int xPos, yPos, width;
			width = this.msgPanel.Width;
			xPos = (this.Width - width) / 2;
			this.msgPanel.Left = xPos;
			int height = this.msgPanel.Height;
			// Dividing by 4 keeps the panel in the upper part. A 600 high control with a 200 high
			// panel gives Top 100, where centring would give 200.
			yPos = (this.Height - height) / 4;
			this.msgPanel.Top = yPos;
			GC.KeepAlive(this);
		}

		private void HPLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// The visible link text is the target, so changing the label's resource text
				// changes what is started.
				System.Diagnostics.Process.Start(this.hpLinkLabel.Text);
			}
			catch (System.Exception ex)
			{
				// The exception message is shown with this control's Text as the caption, and the
				// handler then returns normally.
				ValleLia.Application.MessageBox.ShowError(ex.Message, this.Text);
			}
			GC.KeepAlive(this);
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
