/*
 * Offers a two-item choice of drawing method, spline at index 0 or straight line at index 1,
 * through an image combo box. The choice survives between panel instances through one static
 * field. A panel can be linked to another through InitContextPanel, after which its changes are
 * pushed to that panel instead of restarting the current command.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.General;

public class PaintAreaSelectEntityCreatePanel : UserControl, ICommandChildPanel
{
	private Label label1;

	private FlatComboBox comboBoxType;

	private System.ComponentModel.Container components;

	/// <summary>
	/// Static, so it is shared by every instance and keeps the last saved choice for the rest of
	/// the process.
	/// </summary>
	private static bool isSplineBackup;

	private PaintAreaSelectEntityCreatePanel contextRibbon;

	public bool IsSpline
	{
		get
		{
			// Any index other than 0 counts as line, so only the first item means spline.
			return comboBoxType.Selected == 0;
		}
		set
		{
			int selected = (value ? 0 : 1);
			comboBoxType.Selected = selected;
		}
	}

	public PaintAreaSelectEntityCreatePanel()
	{
		InitializeComponent();
		ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		Text = "作図方法";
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaintAreaSelectEntityCreatePanel));
		this.label1 = new System.Windows.Forms.Label();
		this.comboBoxType = new ValleLia.Forms.Controls.FlatComboBox();
		base.SuspendLayout();
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		this.comboBoxType.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
		this.comboBoxType.FlatStyle = false;
		resources.ApplyResources(this.comboBoxType, "comboBoxType");
		this.comboBoxType.ItemImageKeyArray = new string[2] { "PaintAreaSpline", "PaintAreaLine" };
		this.comboBoxType.ItemWidth = 60;
		this.comboBoxType.Name = "comboBoxType";
		this.comboBoxType.Selected = 0;
		this.comboBoxType.ShowImage = true;
		this.comboBoxType.SelectedChanged += new System.EventHandler(comboBoxType_SelectedChanged);
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Dpi;
		base.Controls.Add(this.comboBoxType);
		base.Controls.Add(this.label1);
		base.Name = "PaintAreaSelectEntityCreatePanel";
		base.ResumeLayout(false);
		base.PerformLayout();
	}

	public virtual void AcquireParameters()
	{
		IsSpline = isSplineBackup;
	}

	public virtual void UpdateParameters()
	{
		isSplineBackup = IsSpline;
	}

	/// <summary>
	/// Copies the other panel's choice before linking to it, so the copy does not push back through
	/// comboBoxType_SelectedChanged. The height of 44 is given in device-independent units and
	/// converted to device pixels for the current DPI.
	/// </summary>
	public void InitContextPanel(PaintAreaSelectEntityCreatePanel control)
	{
		IsSpline = control.IsSpline;
		base.SuspendLayout();
		base.Height = ValleLia.Application.DpiHelper.ToDevice(44);
		base.ResumeLayout(false);
		contextRibbon = control;
	}

	private void comboBoxType_SelectedChanged(object sender, EventArgs e)
	{
		if (contextRibbon != null)
		{
			contextRibbon.IsSpline = IsSpline;
		}
		else
		{
			ValleLia.Application.CommandOperation.RepeatTemp();
		}
	}
}
