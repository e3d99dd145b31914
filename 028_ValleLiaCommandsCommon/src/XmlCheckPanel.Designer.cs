#nullable disable
namespace ValleLia.Commands.Common;

partial class XmlCheckPanel
{
	private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlinePath;
	private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineXPath;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Button buttonExec;
	private System.ComponentModel.Container components = null;

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlCheckPanel));
		this.textBoxWithHeadlinePath = new ValleLia.Forms.Controls.TextBoxWithHeadline();
		this.textBoxWithHeadlineXPath = new ValleLia.Forms.Controls.TextBoxWithHeadline();
		this.label1 = new System.Windows.Forms.Label();
		this.buttonExec = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// textBoxWithHeadlinePath
		// 
		resources.ApplyResources(this.textBoxWithHeadlinePath, "textBoxWithHeadlinePath");
		this.textBoxWithHeadlinePath.Name = "textBoxWithHeadlinePath";
		// 
		// textBoxWithHeadlineXPath
		// 
		resources.ApplyResources(this.textBoxWithHeadlineXPath, "textBoxWithHeadlineXPath");
		this.textBoxWithHeadlineXPath.Name = "textBoxWithHeadlineXPath";
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// buttonExec
		// 
		resources.ApplyResources(this.buttonExec, "buttonExec");
		this.buttonExec.Name = "buttonExec";
		this.buttonExec.UseVisualStyleBackColor = true;
		this.buttonExec.Click += new System.EventHandler(this.buttonExec_Click);
		// 
		// XmlCheckPanel
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.buttonExec);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.textBoxWithHeadlineXPath);
		this.Controls.Add(this.textBoxWithHeadlinePath);
		this.Name = "XmlCheckPanel";
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
