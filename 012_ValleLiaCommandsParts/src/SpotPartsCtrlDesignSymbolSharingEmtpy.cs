/*
 * A Windows Forms user control that shows a panel of four labels on a window-coloured background,
 * together with a tab control. All text, sizes and positions are loaded from the class's resources
 * in InitializeComponent. The Layout handler keeps the panel centred each time the control lays
 * out, and Dispose frees the designer container before the base cleanup.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// SpotPartsCtrlDesignSymbolSharingEmtpy の概要の説明です。
	/// </summary>
	public class SpotPartsCtrlDesignSymbolSharingEmtpy : UserControl
	{
		private Panel msgPanel;
		private Label label1;
		private Label label2;
		private TabControl tabControl1;
		private Label label4;
		private Label label3;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SpotPartsCtrlDesignSymbolSharingEmtpy()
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCtrlDesignSymbolSharingEmtpy));
			this.msgPanel = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.msgPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// msgPanel
			// 
			resources.ApplyResources(this.msgPanel, "msgPanel");
			this.msgPanel.BackColor = System.Drawing.SystemColors.Window;
			this.msgPanel.Controls.Add(this.label4);
			this.msgPanel.Controls.Add(this.label3);
			this.msgPanel.Controls.Add(this.label1);
			this.msgPanel.Controls.Add(this.label2);
			this.msgPanel.Name = "msgPanel";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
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
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// SpotPartsCtrlDesignSymbolSharingEmtpy
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.msgPanel);
			this.Controls.Add(this.tabControl1);
			this.Name = "SpotPartsCtrlDesignSymbolSharingEmtpy";
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.SpotPartsCtrlMakerDownload_Layout);
			this.msgPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Centres msgPanel in both directions with integer division. A 400 by 300 control with a
		/// 200 by 100 panel puts the panel at Left 100, Top 100. A panel larger than the control
		/// gets negative offsets.
		/// </summary>
		private void SpotPartsCtrlMakerDownload_Layout(object sender, LayoutEventArgs e)
		{
			int xPos, yPos, width;
			width = this.msgPanel.Width;
			xPos = (this.Width - width) / 2;
			this.msgPanel.Left = xPos;
			int height = this.msgPanel.Height;
			yPos = (this.Height - height) / 2;
			this.msgPanel.Top = yPos;
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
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
