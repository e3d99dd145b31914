/*
 * Edits the insulation part of a smoke exhaust connection setting through three controls: a check
 * box that turns insulation on, a type drop-down filled from the "AutoInsulation" value list, and
 * a thickness length box. SetSetting loads an existing setting into the controls and keeps its
 * name and comment. GetSetting builds a new setting from the controls and carries that name and
 * comment over. The two change handlers enable the type box and the thickness box only when they
 * apply. IsValidParameters accepts every input.
 */
using System;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// AutomaticConnectionSmokeExhaustSettingPanel の概要の説明です。
	/// </summary>
	public class AutomaticConnectionSmokeExhaustSettingPanel : UserControl, IAutomaticConnectionSettingPanel
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ValueBox insulationThicknessValueBox;
		private ValleLia.Forms.Controls.ValueBox insulationTypeValueBox;
		private System.Windows.Forms.CheckBox insulationCheckBox;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The panel does not display the name and comment; they are stored by SetSetting so that
		/// GetSetting can copy them into the new setting, and they stay null until then.
		/// </summary>
		private string settingName;
		private string settingComment;

		public AutomaticConnectionSmokeExhaustSettingPanel(Form settingDialog)
		{
			InitializeComponent();

			//Dpi設定
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// SetSetting and GetSetting treat index 0 as Inner and index 1 as Outer, so the order
			// of the list items matters.
			foreach (ValueListItem i in ValleLia.Application.ValueLists["AutoInsulation"])
			{
				this.insulationTypeValueBox.Items.Add(i);
			}
		}

		#region IAutomaticConnectionSettingPanel メンバ

		/// <summary>
		/// Shows a smoke exhaust setting (the reverse of GetSetting): insulation on unless its mode
		/// is None, Inner as index 0 and Outer as index 1, and the thickness.
		/// </summary>
		public virtual void SetSetting(ValleLia.Tools.AutomaticConnectionSetting setting)
		{
			ValleLia.Tools.AutomaticConnectionSmokeExhaustSetting exhaustSetting = setting as ValleLia.Tools.AutomaticConnectionSmokeExhaustSetting;
			// Any setting of another type leaves the panel as it was.
			if (exhaustSetting == null)
			{
				return;
			}

			this.settingName    = exhaustSetting.SettingName;
			this.settingComment = exhaustSetting.Comment;

			this.insulationCheckBox.Checked = exhaustSetting.InsulationMode != AutomaticConnectionSmokeExhaustSetting.InsulationModes.None;
			this.insulationTypeValueBox.SelectedIndex = (exhaustSetting.InsulationMode == AutomaticConnectionSmokeExhaustSetting.InsulationModes.Outer) ? 1 : 0;
			this.insulationThicknessValueBox.ValueDouble = exhaustSetting.InsulationThicknessForManual;
			// Called directly because assigning Checked or SelectedIndex to the value it already
			// has raises no change event, and the enabled states must still be refreshed.
			InsulationCheckBox_CheckedChanged(this, null);
		}

		public virtual ValleLia.Tools.AutomaticConnectionSetting GetSetting()
		{
			ValleLia.Tools.AutomaticConnectionSmokeExhaustSetting exhaustSetting = new ValleLia.Tools.AutomaticConnectionSmokeExhaustSetting();

			exhaustSetting.SettingName = this.settingName;
			exhaustSetting.Comment     = this.settingComment;

			//材料
			if (this.insulationCheckBox.Checked && (this.insulationTypeValueBox.SelectedIndex == 0 || this.insulationThicknessValueBox.ValueDouble != 0))
			{
				// Reached only when insulation is checked and either index 0 is chosen or the
				// thickness is non-zero; for example, checked with index 1 and thickness 0 takes
				// the else branch and saves None. An index other than 0 or 1 leaves the mode as
				// the new setting's constructor set it.
				switch (this.insulationTypeValueBox.SelectedIndex)
				{
					case 0:
						exhaustSetting.InsulationMode = AutomaticConnectionSmokeExhaustSetting.InsulationModes.Inner;
						break;
					case 1:
						exhaustSetting.InsulationMode = AutomaticConnectionSmokeExhaustSetting.InsulationModes.Outer;
						break;
				}
			}
			else
			{
				exhaustSetting.InsulationMode = AutomaticConnectionSmokeExhaustSetting.InsulationModes.None;
			}
			// The thickness is saved even when the mode is None, so a later SetSetting shows it
			// again.
			exhaustSetting.InsulationThicknessForManual  = this.insulationThicknessValueBox.ValueDouble;


			return exhaustSetting;
		}

		public virtual bool IsValidParameters(ref string[] invalidMessages)
		{
			// Always valid; invalidMessages is left as passed in.
			return true;
		}

		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
		}
		#endregion

		#region コントロールイベントハンドラ
		private void InsulationCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The thickness box depends on both the check box and the type, so the type handler
			// runs here too.
			this.insulationTypeValueBox.Enabled = this.insulationCheckBox.Checked;
			InsulationTypeValueBox_SelectedIndexChanged(this, null);
		}

		private void InsulationTypeValueBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Thickness is editable only for index 1 (Outer). With index 0 the box is disabled,
			// and GetSetting picks Inner without needing a value in it.
			this.insulationThicknessValueBox.Enabled = this.insulationCheckBox.Checked && this.insulationTypeValueBox.SelectedIndex == 1;
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// The thickness box takes a length value, and the type box is a drop-down list; both
		/// change handlers are attached here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSmokeExhaustSettingPanel));
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.insulationThicknessValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.insulationTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.insulationCheckBox = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
			// 
			// insulationThicknessValueBox
			// 
			resources.ApplyResources(this.insulationThicknessValueBox, "insulationThicknessValueBox");
			this.insulationThicknessValueBox.Name = "insulationThicknessValueBox";
			this.insulationThicknessValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.insulationThicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// insulationTypeValueBox
			// 
			resources.ApplyResources(this.insulationTypeValueBox, "insulationTypeValueBox");
			this.insulationTypeValueBox.Name = "insulationTypeValueBox";
			this.insulationTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.insulationTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.InsulationTypeValueBox_SelectedIndexChanged);
			// 
			// insulationCheckBox
			// 
			resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
			this.insulationCheckBox.Name = "insulationCheckBox";
			this.insulationCheckBox.UseVisualStyleBackColor = true;
			this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.insulationTypeValueBox);
			this.tabPage1.Controls.Add(this.insulationThicknessValueBox);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.insulationCheckBox);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// AutomaticConnectionSmokeExhaustSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl1);
			this.Name = "AutomaticConnectionSmokeExhaustSettingPanel";
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Same order as the other panels: the container first, then base.Dispose in a finally
			// block.
			if (disposing) {
				try {
				if( components != null )
					components.Dispose();
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose(disposing);
			}
		}
	}
}
