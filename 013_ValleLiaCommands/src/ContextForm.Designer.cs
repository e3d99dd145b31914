namespace ValleLia.Commands
{
	partial class ContextForm
	{
		private ValleLia.Forms.Controls.MiniTitle miniTitle;
		private ValleLia.Forms.Controls.CommandButton endButton;
		private ValleLia.Forms.Controls.CommandButton enterButton;
		private System.Windows.Forms.Label lineLabel;
		private ValleLia.Forms.Controls.CloseButton closeButton;
		private System.Windows.Forms.ContextMenuStrip closeContextMenuStrip;
		private System.Windows.Forms.ToolTip toolTip;
		private ValleLia.Forms.Controls.CommandButton backButton;
		private System.Windows.Forms.Label lineLabel2;
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContextForm));
			this.enterButton = new ValleLia.Forms.Controls.CommandButton();
			this.endButton = new ValleLia.Forms.Controls.CommandButton();
			this.miniTitle = new ValleLia.Forms.Controls.MiniTitle();
			this.lineLabel = new System.Windows.Forms.Label();
			this.closeButton = new ValleLia.Forms.Controls.CloseButton();
			this.closeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.backButton = new ValleLia.Forms.Controls.CommandButton();
			this.lineLabel2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// enterButton
			// 
			resources.ApplyResources(this.enterButton, "enterButton");
			this.enterButton.Command = "Cmd.Operation.Enter";
			this.enterButton.Name = "enterButton";
			this.enterButton.ShowImage = true;
			this.toolTip.SetToolTip(this.enterButton, resources.GetString("enterButton.ToolTip"));
			// 
			// endButton
			// 
			resources.ApplyResources(this.endButton, "endButton");
			this.endButton.Command = "Cmd.Operation.Cancel";
			this.endButton.Name = "endButton";
			this.endButton.ShowImage = true;
			this.toolTip.SetToolTip(this.endButton, resources.GetString("endButton.ToolTip"));
			// 
			// miniTitle
			// 
			resources.ApplyResources(this.miniTitle, "miniTitle");
			this.miniTitle.Name = "miniTitle";
			this.miniTitle.ShowCloseButton = false;
			this.toolTip.SetToolTip(this.miniTitle, resources.GetString("miniTitle.ToolTip"));
			// 
			// lineLabel
			// 
			resources.ApplyResources(this.lineLabel, "lineLabel");
			this.lineLabel.BackColor = System.Drawing.SystemColors.WindowText;
			this.lineLabel.Name = "lineLabel";
			this.toolTip.SetToolTip(this.lineLabel, resources.GetString("lineLabel.ToolTip"));
			// 
			// closeButton
			// 
			resources.ApplyResources(this.closeButton, "closeButton");
			this.closeButton.Name = "closeButton";
			this.toolTip.SetToolTip(this.closeButton, resources.GetString("closeButton.ToolTip"));
			// 
			// closeContextMenuStrip
			// 
			resources.ApplyResources(this.closeContextMenuStrip, "closeContextMenuStrip");
			this.closeContextMenuStrip.Name = "closeContextMenuStrip";
			this.toolTip.SetToolTip(this.closeContextMenuStrip, resources.GetString("closeContextMenuStrip.ToolTip"));
			this.closeContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.CloseContextMenuStrip_Opening);
			// 
			// backButton
			// 
			resources.ApplyResources(this.backButton, "backButton");
			this.backButton.Command = "Cmd.Operation.Back";
			this.backButton.Name = "backButton";
			this.backButton.ShowImage = true;
			this.toolTip.SetToolTip(this.backButton, resources.GetString("backButton.ToolTip"));
			// 
			// lineLabel2
			// 
			resources.ApplyResources(this.lineLabel2, "lineLabel2");
			this.lineLabel2.BackColor = System.Drawing.SystemColors.WindowText;
			this.lineLabel2.Name = "lineLabel2";
			this.toolTip.SetToolTip(this.lineLabel2, resources.GetString("lineLabel2.ToolTip"));
			// 
			// ContextForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ContextMenuStrip = this.closeContextMenuStrip;
			this.ControlBox = false;
			this.Controls.Add(this.lineLabel2);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.lineLabel);
			this.Controls.Add(this.miniTitle);
			this.Controls.Add(this.endButton);
			this.Controls.Add(this.enterButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ContextForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.ResumeLayout(false);
		}
	}
}
