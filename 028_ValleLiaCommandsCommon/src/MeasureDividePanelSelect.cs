/*
 * Option panel whose two radio buttons choose between picking by point and picking by object, with
 * point as the default. The choice is saved in and restored from Parameters under one key, read
 * through SelectPoint. When the choice changes, a length panel attached by SetLengthPanel has its
 * manual option enabled only in point mode. A panel linked through InitContextPanel receives the
 * new value; without a link, SelectModeChanged is raised instead.
 */
using System;
using System.Windows.Forms;

using ValleLia.Entities;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
public class MeasureDividePanelSelect : UserControl, ICommandChildPanel
{
// ##############################################################################
///<summary>
///コマンド用パネルの初期化
///</summary>
// ##############################################################################
	public MeasureDividePanelSelect()
	{
		try
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "指定方法";
		}
		catch
		{
			base.Dispose(true);
			throw;
		}
	}

// ##############################################################################
///<summary>
///コンポーネントの初期化
///</summary>
// ##############################################################################
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureDividePanelSelect));
		pointRadioButton = new RadioButton();
		entityRadioButton = new RadioButton();
		helpIcon = new ValleLia.Forms.Controls.HelpIcon();
		SuspendLayout();
		pointRadioButton.Checked = true;
		resources.ApplyResources(pointRadioButton, "pointRadioButton");
		pointRadioButton.Name = "pointRadioButton";
		pointRadioButton.TabStop = true;
		pointRadioButton.UseVisualStyleBackColor = true;
		pointRadioButton.CheckedChanged += new EventHandler(PointRadioButton_CheckedChanged);
		resources.ApplyResources(entityRadioButton, "entityRadioButton");
		entityRadioButton.Name = "entityRadioButton";
		entityRadioButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(helpIcon, "helpIcon");
		helpIcon.Name = "helpIcon";
		helpIcon.PageName = "MeasureCreatePanelSelect";
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		Controls.Add(helpIcon);
		Controls.Add(pointRadioButton);
		Controls.Add(entityRadioButton);
		Name = "MeasureDividePanelSelect";
		ResumeLayout(false);
	}

// ##############################################################################
///<summary>
///親ボタンの初期化(開始時)
///</summary>
// ##############################################################################
	public void InitContextPanel(MeasureDividePanelSelect control)
	{
		// The height is trimmed to the bottom of the object button, and contextRibbon is set
		// before copying the choice, so the resulting change is mirrored instead of raising
		// SelectModeChanged.
		Height = entityRadioButton.Bottom;
		contextRibbon = control;
		SelectPoint = control.SelectPoint;
	}

// ##############################################################################
///<summary>
///パラメータの取得
///</summary>
// ##############################################################################
	public virtual void AcquireParameters()
	{
		SelectPoint = Parameters.GetBoolean("Cmd.MeasureDividePanelSelect.SelectPoint", true);
	}

// ##############################################################################
///<summary>
///パラメータの更新
///</summary>
// ##############################################################################
	public virtual void UpdateParameters()
	{
		Parameters.set_Boolean("Cmd.MeasureDividePanelSelect.SelectPoint", SelectPoint);
	}

// ##############################################################################
///<summary>
///点から選択？
///</summary>
// ##############################################################################
	public bool SelectPoint
	{
		set
		{
			// Both buttons are set explicitly, so false checks the object button and clears the
			// point button.
			pointRadioButton.Checked = value;
			entityRadioButton.Checked = !value;
		}
		get
		{
			return pointRadioButton.Checked;
		}
	}

// ##############################################################################
///<summary>
///変更された時
///</summary>
// ##############################################################################
	public event EventHandler SelectModeChanged;

// ##############################################################################
///<summary>
///アプリケーションが管理していないリソースの開放
///</summary>
// ##############################################################################
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				if(components != null) components.Dispose();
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

// ##############################################################################
///<summary>
///寸法線の方式
///</summary>
// ##############################################################################
	private void PointRadioButton_CheckedChanged(object sender, EventArgs e)
	{
		// Only the point button has a handler; since its state flips whenever either button is
		// chosen, this runs on every mode switch.
		if(lengthPanel != null) lengthPanel.EnabledManual = SelectPoint;
		if (contextRibbon != null)
		{
			contextRibbon.SelectPoint = SelectPoint;
		}
		else
		{
			if(SelectModeChanged != null) SelectModeChanged(this, e);
		}
	}

// ##############################################################################
///<summary>
///長さ手動選択のリンク
///</summary>
// ##############################################################################
	public void SetLengthPanel(MeasureDividePanelLength panel)
	{
		// Storing the panel and applying the current mode at once keeps a length panel attached
		// after the mode was set consistent with it.
		lengthPanel = panel;
		// This sets EnabledManual, as PointRadioButton_CheckedChanged does.
		lengthPanel.EnabledManual = SelectPoint;
	}
#region private member variable
	/// <summary>
	/// Linked panel that receives mirrored mode changes; null when unlinked.
	/// </summary>
	public MeasureDividePanelSelect contextRibbon;//親のリボン
	public MeasureDividePanelLength lengthPanel;//長さ手動
	private RadioButton pointRadioButton;//点からの
	private RadioButton entityRadioButton;//オブジェクトから
	private ValleLia.Forms.Controls.HelpIcon helpIcon;
	private System.ComponentModel.Container components;
#endregion
}}
