/*
 * Option panel with a manual-length checkbox, a double-valued length box and a link-entity
 * checkbox. The manual flag is kept only in a static field shared by every instance.
 * AcquireParameters and UpdateParameters move the length (default 1000) and the link flag (default
 * true) through Parameters. An instance linked to another panel by InitContextPanel copies that
 * panel's values and mirrors each later edit back into it. An unlinked instance calls
 * CommandOperation.RepeatTemp on each edit instead. The length box is editable only while the
 * checkbox is both checked and enabled.
 */
using System;
using System.Windows.Forms;

using ValleLia.Entities;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
public class MeasureDividePanelLength : UserControl, ICommandChildPanel
{
#region static parameter
	private static bool appStaticParam_Manualed;
#endregion
#region constructor
// ##############################################################################
///<summary>
///コマンド用パネルの初期化
///</summary>
// ##############################################################################
	public MeasureDividePanelLength()
	{
		// If setup throws, the partly built control is disposed before the exception is rethrown.
		try
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "追加";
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureDividePanelLength));
		lengthCheckBox = new CheckBox();
		lengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
		checkBoxLinkEntity = new CheckBox();
		SuspendLayout();
		resources.ApplyResources(lengthCheckBox, "lengthCheckBox");
		lengthCheckBox.Name = "lengthCheckBox";
		lengthCheckBox.UseVisualStyleBackColor = true;
		lengthCheckBox.CheckedChanged += new EventHandler(LengthCheckBox_CheckedChanged);
		resources.ApplyResources(lengthTextBox, "lengthTextBox");
		lengthTextBox.Name = "lengthTextBox";
		lengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
		lengthTextBox.TextChanged += new EventHandler(LengthTextBox_TextChanged);
		resources.ApplyResources(checkBoxLinkEntity, "checkBoxLinkEntity");
		checkBoxLinkEntity.Name = "checkBoxLinkEntity";
		checkBoxLinkEntity.UseVisualStyleBackColor = true;
		checkBoxLinkEntity.CheckedChanged += new EventHandler(CheckBoxLinkEntity_CheckedChanged);
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		Controls.Add(checkBoxLinkEntity);
		Controls.Add(lengthTextBox);
		Controls.Add(lengthCheckBox);
		Name = "MeasureDividePanelLength";
		ResumeLayout(false);
		PerformLayout();
	}
#endregion
#region public interface
// ##############################################################################
///<summary>
///値を手動で編集できるか
///</summary>
// ##############################################################################
	public bool EnabledManual
	{
		set
		{
			// The checkbox must be enabled first, because Manualed reads its Enabled state when
			// deciding whether the text box is editable.
			lengthCheckBox.Enabled = value;
			lengthTextBox.Enabled = Manualed;
		}
		get
		{
			return lengthCheckBox.Enabled;
		}
	}

// ##############################################################################
///<summary>
///値を手動で編集しているか
///</summary>
// ##############################################################################
	public bool Manualed
	{
		set
		{
			lengthCheckBox.Checked = value;
		}
		get
		{
			// A checked but disabled box counts as not manual, so disabling manual editing
			// suppresses the checked state without clearing it.
			return (lengthCheckBox.Checked && lengthCheckBox.Enabled);
		}
	}

// ##############################################################################
///<summary>
///値
///</summary>
// ##############################################################################
	public double Length
	{
		set
		{
			lengthTextBox.ValueDouble = value;
		}
		get
		{
			return lengthTextBox.ValueDouble;
		}
	}

// ##############################################################################
///<summary>
///エンティティをリンクさせるか
///</summary>
// ##############################################################################
	public bool IsLinkEntity
	{
		set
		{
			checkBoxLinkEntity.Checked = value;
		}
		get
		{
			return checkBoxLinkEntity.Checked;
		}
	}

// ##############################################################################
///<summary>
///パラメータの取得
///</summary>
// ##############################################################################
	public virtual void AcquireParameters()
	{
		// The manual flag comes from the static field, so it lasts only while the process runs and
		// is not stored in Parameters.
		lengthCheckBox.Checked = appStaticParam_Manualed;
		lengthTextBox.ValueDouble = Parameters.GetDouble("CmdPanel.Common.MeasureDividePanelLength.Length", 1000d);
		checkBoxLinkEntity.Checked = Parameters.GetBoolean("CmdPanel.Common.MeasureDividePanelLength.IsLinkEntity", true);
	}

// ##############################################################################
///<summary>
///パラメータの更新
///</summary>
// ##############################################################################
	public virtual void UpdateParameters()
	{
		appStaticParam_Manualed = lengthCheckBox.Checked;
		Parameters.set_Double("CmdPanel.Common.MeasureDividePanelLength.Length", lengthTextBox.ValueDouble);
		Parameters.set_Boolean("CmdPanel.Common.MeasureDividePanelLength.IsLinkEntity", checkBoxLinkEntity.Checked);
	}

// ##############################################################################
///<summary>
///親ボタンの初期化(開始時)
///</summary>
// ##############################################################################
	public void InitContextPanel(MeasureDividePanelLength control)
	{
		// contextRibbon is set before the values are copied, so change handlers fired by these
		// copies write to the other panel rather than calling RepeatTemp.
		contextRibbon = control;
		lengthCheckBox.Checked = control.lengthCheckBox.Checked;
		lengthTextBox.ValueDouble = control.lengthTextBox.ValueDouble;
		checkBoxLinkEntity.Checked = control.checkBoxLinkEntity.Checked;
	}
#endregion
#region private event
// ##############################################################################
///<summary>
///長さチェックの確定
///</summary>
// ##############################################################################
	private void LengthCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		// Mirrors the change into the linked panel if there is one, otherwise calls RepeatTemp; in
		// either case the text box's enabled state then follows Manualed.
		if (contextRibbon != null)
		{
			contextRibbon.lengthCheckBox.Checked = lengthCheckBox.Checked;
		}
		else
		{
			CommandOperation.RepeatTemp();
		}
		lengthTextBox.Enabled = Manualed;
	}

// ##############################################################################
///<summary>
///長さの更新
///</summary>
// ##############################################################################
	private void LengthTextBox_TextChanged(object sender, EventArgs e)
	{
		// Same mirroring as the checkbox handler, but with no enabled state to update.
		if (contextRibbon != null)
		{
			contextRibbon.lengthTextBox.ValueDouble = lengthTextBox.ValueDouble;
		}
		else
		{
			CommandOperation.RepeatTemp();
		}
	}

// ##############################################################################
///<summary>
///エンティティリンクの確定
///</summary>
// ##############################################################################
	private void CheckBoxLinkEntity_CheckedChanged(object sender, EventArgs e)
	{
		if (contextRibbon != null)
		{
			contextRibbon.checkBoxLinkEntity.Checked = checkBoxLinkEntity.Checked;
		}
		else
		{
			CommandOperation.RepeatTemp();
		}
	}
#endregion
#region private
// ##############################################################################
///<summary>
///コンテナの再利用をしない際のアンマネージドリソースの解放
///</summary>
// ##############################################################################
	protected override void Dispose(bool disposing)
	{
		// components is disposed only if it was assigned, and base disposal still runs if that
		// throws.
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
#endregion
#region private member variable
	/// <summary>
	/// Panel receiving mirrored edits; null when this instance is not linked.
	/// </summary>
	private MeasureDividePanelLength contextRibbon;//親のリボン
	private CheckBox lengthCheckBox;//長さ手動
	private ValleLia.Forms.Controls.TextBoxWithHeadline lengthTextBox;//長さ
	private System.ComponentModel.Container components;
	private CheckBox checkBoxLinkEntity;
#endregion
}}
