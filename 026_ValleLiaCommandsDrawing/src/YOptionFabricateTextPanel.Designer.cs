using System;

namespace ValleLia.Commands.Drawing
{
	public partial class YOptionFabricateTextPanel : System.Windows.Forms.UserControl, ValleLia.Forms.ILocalSettingsPanel
	{
		private System.ComponentModel.IContainer components;

		public YOptionFabricateTextPanel()
		{
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.Text = "加工番号";
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Drawing.YOptionFabricateTextPanel));
			this.label1 = new System.Windows.Forms.Label();
			this.textLinkBox1 = new ValleLia.Forms.Controls.TextLinkBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.textLinkBox1, "textLinkBox1");
			this.textLinkBox1.AddBrace = false;
			this.textLinkBox1.DetectUrls = false;
			this.textLinkBox1.Name = "textLinkBox1";
			this.textLinkBox1.NonAltEnter = false;
			this.textLinkBox1.NotLink = false;
			this.textLinkBox1.ReadOnly = true;
			this.textLinkBox1.StringFormat = "";
			componentResourceManager.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.textLinkBox1);
			this.Controls.Add(this.label1);
			this.Name = "YOptionFabricateTextPanel";
			this.ResumeLayout(false);
		}

		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private System.Windows.Forms.Label label1;

		private ValleLia.Forms.Controls.TextLinkBox textLinkBox1;

		private System.Windows.Forms.Button button1;
	}
}
