/*
 * Shows one checkbox, whose checked state is kept as a named boolean application parameter, and a
 * help icon. AcquireParameters loads the stored value into the checkbox, and UpdateParameters
 * saves the checkbox state back under the same key.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.Common
{
    public class PasteLayerPanel : UserControl, ICommandChildPanel
    {
	private CheckBox keepLayerFilenameCheckBox;
	private ValleLia.Forms.Controls.HelpIcon helpIcon;
	private System.ComponentModel.IContainer components;
	public PasteLayerPanel() : base()
	{
		InitializeComponent();

		// Force default font
		Application.DpiHelper.SetupDefaultFont(this);

		// Reset the title.
		this.Text = "貼り付け方法";
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasteLayerPanel));
		this.keepLayerFilenameCheckBox = new System.Windows.Forms.CheckBox();
		this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
		this.SuspendLayout();
		// 
		// keepLayerFilenameCheckBox
		// 
		resources.ApplyResources(this.keepLayerFilenameCheckBox, "keepLayerFilenameCheckBox");
		this.keepLayerFilenameCheckBox.Name = "keepLayerFilenameCheckBox";
		this.keepLayerFilenameCheckBox.UseVisualStyleBackColor = true;
		// 
		// helpIcon
		// 
		resources.ApplyResources(this.helpIcon, "helpIcon");
		this.helpIcon.Name = "helpIcon";
		this.helpIcon.PageName = "PasteLayerPanel";
		// 
		// PasteLayerPanel
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.helpIcon);
		this.Controls.Add(this.keepLayerFilenameCheckBox);
		this.Name = "PasteLayerPanel";
		this.ResumeLayout(false);
	}


	public bool KeepLayerFilename
	{
		// The checkbox itself holds the value; there is no separate backing field.
		get {return keepLayerFilenameCheckBox.Checked;}
		set {keepLayerFilenameCheckBox.Checked = value;}
	}


	public bool KeepLayerFilenameEnabled
	{
		get {return keepLayerFilenameCheckBox.Enabled;}
		set {keepLayerFilenameCheckBox.Enabled = value;}
	}


	public virtual void AcquireParameters()
	{
		string name = "CmdPanel.Common.PasteLayerPanel.KeepLayerFilename";
		// When no value is stored, the box starts checked.
		KeepLayerFilename = Parameters.GetBoolean(name, true);
	}


	public virtual void UpdateParameters()
	{
		// This key must match the one in AcquireParameters, or a saved value is never read back.
		string name = "CmdPanel.Common.PasteLayerPanel.KeepLayerFilename";
		Parameters.set_Boolean(name, KeepLayerFilename);
	}


	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// InitializeComponent never assigns components, so it may still be null here.
			if (components != null)
			{
				components.Dispose();
			}
		}

		base.Dispose(disposing);
	}
    }
}
