/*
 * Lets the user pick a hatch pattern by index from a combo box filled with the application's hatch
 * style list, and raises PanelChanged whenever the selection changes. The chosen index is loaded
 * from and saved to one fixed application parameter key.
 */
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.General;

public class PaintAreaHatchStylePanel : UserControl, ICommandChildPanel
{
	private Label patternLabel;

	private HatchStyleComboBox hatchStyleComboBox;

	private System.ComponentModel.Container components;

	public event EventHandler PanelChanged;

	public short HatchStyle
	{
		get
		{
			return hatchStyleComboBox.HatchStyleIndex;
		}
		set
		{
			hatchStyleComboBox.HatchStyleIndex = value;
		}
	}

	public PaintAreaHatchStylePanel()
	{
		InitializeComponent();
		ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		Text = "ハッチング";
		// InitializeComponent leaves the list null, so the combo box has no entries until this
		// assignment.
		hatchStyleComboBox.HatchStyles = ValleLia.Application.HatchStyles;
	}

	/// <summary>
	/// 使用されているリソースに後処理を実行します。
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaintAreaHatchStylePanel));
		this.patternLabel = new System.Windows.Forms.Label();
		this.hatchStyleComboBox = new ValleLia.Forms.Controls.HatchStyleComboBox();
		base.SuspendLayout();
		resources.ApplyResources(this.patternLabel, "patternLabel");
		this.patternLabel.Name = "patternLabel";
		this.hatchStyleComboBox.HatchStyles = null;
		resources.ApplyResources(this.hatchStyleComboBox, "hatchStyleComboBox");
		this.hatchStyleComboBox.Name = "hatchStyleComboBox";
		this.hatchStyleComboBox.SelectedIndexChanged += new System.EventHandler(hatchStyleComboBox_SelectedIndexChanged);
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Dpi;
		base.Controls.Add(this.hatchStyleComboBox);
		base.Controls.Add(this.patternLabel);
		base.Name = "PaintAreaHatchStylePanel";
		base.ResumeLayout(false);
	}

	public virtual void AcquireParameters()
	{
		string name = "CmdPanel.General.PaintAreaHatchStylePanel.HatchStyle";
		// Falls back to index 0 when the parameter has not been stored yet.
		HatchStyle = ValleLia.Application.Parameters.GetInt16(name, 0);
	}

	public virtual void UpdateParameters()
	{
		string name = "CmdPanel.General.PaintAreaHatchStylePanel.HatchStyle";
		ValleLia.Application.Parameters.set_Int16(name, HatchStyle);
	}

	private void SetValues(ValleLia.Tools.SettingsProvider settingsProvider)
	{
		// If the key is absent, the current selection is left as it is.
		if (settingsProvider.ContainsKey("HatchStyle"))
		{
			HatchStyle = settingsProvider.get_Int16("HatchStyle");
		}
	}

	private void hatchStyleComboBox_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Forwards the combo box's own EventArgs, and does nothing when no listener is attached.
		this.PanelChanged?.Invoke(this, e);
	}
}
