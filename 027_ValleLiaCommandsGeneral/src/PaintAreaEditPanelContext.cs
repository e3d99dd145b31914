/*
 * Presents the paint-area edit modes of a PaintAreaEditPanel as eight toggle buttons plus a pair
 * of radio buttons for the point-add type, and keeps both in step with that panel. Assigning
 * Ribbon copies the panel's current mode, add type and radio enabled state into the controls.
 * After that, each button click or radio change writes the new value back to the panel. The click
 * and radio handlers dereference the stored panel, so Ribbon must be assigned before the user can
 * interact.
 */
using System;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General;

public class PaintAreaEditPanelContext : UserControl
{
	/// <summary>
	/// 必要なデザイナ変数です。
	/// </summary>
	private FlatButton flatButtonMoveLine;

	private FlatButton flatButtonMovePoint;

	private FlatButton flatButtonAddPoint;

	private FlatButton flatButtonChangeLine;

	private FlatButton flatButtonChangeArc;

	private FlatButton flatButtonDeletePoint;

	private FlatButton flatButtonConnect;

	private FlatButton flatButtonDivide;

	private RadioButton radioButtonAddTypePoint;

	private RadioButton radioButtonAddTypeEntity;

	private Panel panelEditType;

	private System.ComponentModel.Container components;

	private PaintAreaEditPanel ribbon;

	/// <summary>
	/// The getter tests the buttons in a fixed order and falls back to Connect when none is
	/// checked, for example right after EditTypeClear. The setter clears all eight first, so
	/// exactly one stays checked, and any value not listed also selects Connect.
	/// </summary>
	public PaintAreaEditPanel.PaintAreaEditType EditType
	{
		get => flatButtonMoveLine.Checked ? PaintAreaEditPanel.PaintAreaEditType.MoveLine : (flatButtonMovePoint.Checked ? PaintAreaEditPanel.PaintAreaEditType.MovePoint : (flatButtonAddPoint.Checked ? PaintAreaEditPanel.PaintAreaEditType.AddPoint : (flatButtonDeletePoint.Checked ? PaintAreaEditPanel.PaintAreaEditType.DeletePoint : (flatButtonChangeArc.Checked ? PaintAreaEditPanel.PaintAreaEditType.ChangeArc : (flatButtonChangeLine.Checked ? PaintAreaEditPanel.PaintAreaEditType.ChangeLine : (flatButtonDivide.Checked ? PaintAreaEditPanel.PaintAreaEditType.Divide : PaintAreaEditPanel.PaintAreaEditType.Connect))))));
		set
		{
			EditTypeClear();
			switch (value)
			{
				case PaintAreaEditPanel.PaintAreaEditType.MoveLine:
					flatButtonMoveLine.Checked = true;
					break;
				case PaintAreaEditPanel.PaintAreaEditType.MovePoint:
					flatButtonMovePoint.Checked = true;
					break;
				case PaintAreaEditPanel.PaintAreaEditType.AddPoint:
					flatButtonAddPoint.Checked = true;
					break;
				case PaintAreaEditPanel.PaintAreaEditType.DeletePoint:
					flatButtonDeletePoint.Checked = true;
					break;
				case PaintAreaEditPanel.PaintAreaEditType.ChangeArc:
					flatButtonChangeArc.Checked = true;
					break;
				case PaintAreaEditPanel.PaintAreaEditType.ChangeLine:
					flatButtonChangeLine.Checked = true;
					break;
				case PaintAreaEditPanel.PaintAreaEditType.Divide:
					flatButtonDivide.Checked = true;
					break;
				default:
					flatButtonConnect.Checked = true;
					break;
			}
		}
	}

	public PaintAreaEditPanel.PaintAreaPointAddType PointAddType
	{
		get => radioButtonAddTypePoint.Checked ? PaintAreaEditPanel.PaintAreaPointAddType.Point : PaintAreaEditPanel.PaintAreaPointAddType.Entity;
		set
		{
			if (value == PaintAreaEditPanel.PaintAreaPointAddType.Point)
			{
				radioButtonAddTypePoint.Checked = true;
			}
			else
			{
				radioButtonAddTypeEntity.Checked = true;
			}
		}
	}

	/// <summary>
	/// The panel is stored before either radio button is touched, because checking a radio raises
	/// CheckedChanged, which writes PointAddType back to the stored panel.
	/// </summary>
	public PaintAreaEditPanel Ribbon
	{
		set
		{
			ribbon = value;
			if (value.PointAddType == PaintAreaEditPanel.PaintAreaPointAddType.Point)
			{
				radioButtonAddTypePoint.Checked = true;
			}
			else
			{
				radioButtonAddTypeEntity.Checked = true;
			}
			// Both radios share the panel's single enabled flag, so they are enabled or disabled
			// together.
			radioButtonAddTypeEntity.Enabled = ribbon.PointAddTypeEnabled;
			radioButtonAddTypePoint.Enabled = ribbon.PointAddTypeEnabled;
			EditType = ribbon.EditType;
		}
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

	public PaintAreaEditPanelContext()
	{
		// The controls must exist before the default font is applied to them.
		InitializeComponent();
		ValleLia.Application.DpiHelper.SetupDefaultFont(this);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaintAreaEditPanelContext));
		this.flatButtonMoveLine = new ValleLia.Forms.Controls.FlatButton();
		this.flatButtonMovePoint = new ValleLia.Forms.Controls.FlatButton();
		this.flatButtonAddPoint = new ValleLia.Forms.Controls.FlatButton();
		this.flatButtonChangeLine = new ValleLia.Forms.Controls.FlatButton();
		this.flatButtonChangeArc = new ValleLia.Forms.Controls.FlatButton();
		this.flatButtonDeletePoint = new ValleLia.Forms.Controls.FlatButton();
		this.flatButtonConnect = new ValleLia.Forms.Controls.FlatButton();
		this.flatButtonDivide = new ValleLia.Forms.Controls.FlatButton();
		this.radioButtonAddTypePoint = new System.Windows.Forms.RadioButton();
		this.radioButtonAddTypeEntity = new System.Windows.Forms.RadioButton();
		this.panelEditType = new System.Windows.Forms.Panel();
		this.panelEditType.SuspendLayout();
		base.SuspendLayout();
		resources.ApplyResources(flatButtonMoveLine, "flatButtonMoveLine");
		this.flatButtonMoveLine.Name = "flatButtonMoveLine";
		this.flatButtonMoveLine.Click += new System.EventHandler(flatButtonMoveLine_Click);
		resources.ApplyResources(flatButtonMovePoint, "flatButtonMovePoint");
		this.flatButtonMovePoint.Name = "flatButtonMovePoint";
		this.flatButtonMovePoint.Click += new System.EventHandler(flatButtonMovePoint_Click);
		resources.ApplyResources(flatButtonAddPoint, "flatButtonAddPoint");
		this.flatButtonAddPoint.Name = "flatButtonAddPoint";
		this.flatButtonAddPoint.Click += new System.EventHandler(flatButtonAddPoint_Click);
		resources.ApplyResources(flatButtonChangeLine, "flatButtonChangeLine");
		this.flatButtonChangeLine.Name = "flatButtonChangeLine";
		this.flatButtonChangeLine.Click += new System.EventHandler(flatButtonChangeLine_Click);
		resources.ApplyResources(flatButtonChangeArc, "flatButtonChangeArc");
		this.flatButtonChangeArc.Name = "flatButtonChangeArc";
		this.flatButtonChangeArc.Click += new System.EventHandler(flatButtonChangeArc_Click);
		resources.ApplyResources(flatButtonDeletePoint, "flatButtonDeletePoint");
		this.flatButtonDeletePoint.Name = "flatButtonDeletePoint";
		this.flatButtonDeletePoint.Click += new System.EventHandler(flatButtonDeletePoint_Click);
		resources.ApplyResources(flatButtonConnect, "flatButtonConnect");
		this.flatButtonConnect.Name = "flatButtonConnect";
		this.flatButtonConnect.Click += new System.EventHandler(flatButtonConnect_Click);
		resources.ApplyResources(flatButtonDivide, "flatButtonDivide");
		this.flatButtonDivide.Name = "flatButtonDivide";
		this.flatButtonDivide.Click += new System.EventHandler(flatButtonDivide_Click);
		resources.ApplyResources(radioButtonAddTypePoint, "radioButtonAddTypePoint");
		this.radioButtonAddTypePoint.Checked = true;
		this.radioButtonAddTypePoint.Name = "radioButtonAddTypePoint";
		this.radioButtonAddTypePoint.TabStop = true;
		this.radioButtonAddTypePoint.UseVisualStyleBackColor = true;
		this.radioButtonAddTypePoint.CheckedChanged += new System.EventHandler(radioButtonPointAddType_CheckedChanged);
		resources.ApplyResources(radioButtonAddTypeEntity, "radioButtonAddTypeEntity");
		this.radioButtonAddTypeEntity.Name = "radioButtonAddTypeEntity";
		this.radioButtonAddTypeEntity.UseVisualStyleBackColor = true;
		resources.ApplyResources(this.panelEditType, "panelEditType");
		this.panelEditType.Controls.Add(this.flatButtonConnect);
		this.panelEditType.Controls.Add(this.flatButtonDivide);
		this.panelEditType.Controls.Add(this.flatButtonChangeLine);
		this.panelEditType.Controls.Add(this.flatButtonChangeArc);
		this.panelEditType.Controls.Add(this.flatButtonDeletePoint);
		this.panelEditType.Controls.Add(this.flatButtonMovePoint);
		this.panelEditType.Controls.Add(this.flatButtonAddPoint);
		this.panelEditType.Controls.Add(this.flatButtonMoveLine);
		this.panelEditType.Name = "panelEditType";
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		base.Controls.Add(this.radioButtonAddTypePoint);
		base.Controls.Add(this.radioButtonAddTypeEntity);
		base.Controls.Add(this.panelEditType);
		base.Name = "PaintAreaEditPanelContext";
		this.panelEditType.ResumeLayout(false);
		base.ResumeLayout(false);
		base.PerformLayout();
	}

	/// <summary>
	/// Every click handler follows the same order: show the mode locally, push it to the panel,
	/// then re-read the panel's enabled flag. The flag is read after the mode is set so the radios
	/// follow whatever the panel reports for the new mode.
	/// </summary>
	private void flatButtonMoveLine_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.MoveLine;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	private void flatButtonMovePoint_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.MovePoint;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	private void flatButtonAddPoint_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.AddPoint;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	private void flatButtonDeletePoint_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.DeletePoint;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	private void flatButtonChangeArc_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.ChangeArc;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	private void flatButtonChangeLine_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.ChangeLine;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	private void flatButtonDivide_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.Divide;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	private void flatButtonConnect_Click(object sender, EventArgs e)
	{
		EditType = PaintAreaEditPanel.PaintAreaEditType.Connect;
		ribbon.EditType = EditType;
		SetPointAddTypeEnabled();
	}

	/// <summary>
	/// Only radioButtonAddTypePoint is wired to this handler. The two radios share a container, so
	/// checking either one changes the Point radio's state, and the handler runs for both choices.
	/// It is attached after the default Checked = true in InitializeComponent, so it does not run
	/// before a panel is assigned.
	/// </summary>
	private void radioButtonPointAddType_CheckedChanged(object sender, EventArgs e)
	{
		ribbon.PointAddType = PointAddType;
	}

	/// <summary>
	/// Used only by the EditType setter, which leaves exactly one button checked afterwards.
	/// </summary>
	private void EditTypeClear()
	{
		flatButtonMoveLine.Checked = false;
		flatButtonMovePoint.Checked = false;
		flatButtonAddPoint.Checked = false;
		flatButtonDeletePoint.Checked = false;
		flatButtonChangeArc.Checked = false;
		flatButtonChangeLine.Checked = false;
		flatButtonDivide.Checked = false;
		flatButtonConnect.Checked = false;
	}

	private void SetPointAddTypeEnabled()
	{
		radioButtonAddTypeEntity.Enabled = ribbon.PointAddTypeEnabled;
		radioButtonAddTypePoint.Enabled = ribbon.PointAddTypeEnabled;
	}
}
