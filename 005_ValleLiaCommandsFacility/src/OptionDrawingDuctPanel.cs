/*
 * Provides an options panel for duct drawing rules. Its controls are loaded from local settings,
 * edited by the user and written back under the same "StaticSettings.Facility" keys.
 * ImportSettings fills the controls and then sets which controls are enabled. The three
 * CheckedChanged handlers apply the same enabling rules as the user clicks, so the two places must
 * stay in step. ExportSettings raises the all-drawing update flag before it overwrites any stored
 * value. The constructor fills the two curvature drop-downs from named value lists. It relies on
 * the settings being imported afterwards to set their current values.
 */
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Entities.General;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// OptionDrawingDuctPanel の概要の説明です。
	/// </summary>
	public class OptionDrawingDuctPanel: UserControl , ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Label label3;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineSize;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineGasket;
		private System.Windows.Forms.CheckBox checkBoxGasket;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineMinIntervalDuct;
		/// <summary>
		/// Governs the flange checkbox, the interval help icon, and (together with
		/// checkBoxEditFlange) the minimum interval box and its label.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxFixedDuct;
		private System.Windows.Forms.Label labelDuct;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineMinLengthDuct;
		private System.Windows.Forms.GroupBox groupBox3;
		/// <summary>
		/// Its items come from the "MaxFlexCurvature" value list, and its value is stored as
		/// FlexRCornerRadius0.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline;
		/// <summary>
		/// Its items come from the "MinFlexCurvature" value list, and its value is stored as
		/// FlexRCornerRadiusMin.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineMin;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxEditFlange;
		private System.Windows.Forms.Label label1;
		private HelpIcon minLengthHelp;
		private System.Windows.Forms.GroupBox groupBox2;
		private HelpIcon minIntervalHelp;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBox4;
		private CheckBox checkBoxCheckPlugCost;
		private Label label8;
		private Label label9;
		/// <summary>
		/// A change to this value, like changes to the duct minimum length and plug cost check,
		/// makes ExportSettings request an update of all drawings.
		/// </summary>
		private ValueBox textBoxWithHeadlineMinLengthSpiralDuct;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 呼び出し側での Enter キー押下のハンドル
		/// </summary>
		private PreviewKeyDownEventHandler previewKeyDownDelegate;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionDrawingDuctPanel()
		{
			// この呼び出しは Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "作图规则";
			// If a named list is absent, its drop-down simply gets no preset entries, and
			// construction still completes.
			ValueList list = ValleLia.Application.ValueLists["MaxFlexCurvature"];
			if (list != null)
			{
				comboBoxWithHeadline.Items.AddRange(list.GetValueArray());
			}
			ValueList list2 = ValleLia.Application.ValueLists["MinFlexCurvature"];
			if (list2 == null)
			{
				// Nothing follows this, so returning early only skips filling the
				// minimum-curvature list.
				return;
			}
			comboBoxWithHeadlineMin.Items.AddRange(list2.GetValueArray());
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer container is disposed only on an explicit Dispose call (disposing
			// true), not from finalization.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタでの変更は行わないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDrawingDuctPanel));
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxWithHeadlineSize = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBoxWithHeadlineGasket = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxGasket = new System.Windows.Forms.CheckBox();
			this.textBoxWithHeadlineMinIntervalDuct = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxFixedDuct = new System.Windows.Forms.CheckBox();
			this.labelDuct = new System.Windows.Forms.Label();
			this.textBoxWithHeadlineMinLengthDuct = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxWithHeadline = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWithHeadlineMin = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxEditFlange = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.minLengthHelp = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.minIntervalHelp = new ValleLia.Forms.Controls.HelpIcon();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.checkBoxCheckPlugCost = new System.Windows.Forms.CheckBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.textBoxWithHeadlineMinLengthSpiralDuct = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textBoxWithHeadlineSize
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSize, "textBoxWithHeadlineSize");
			this.textBoxWithHeadlineSize.Name = "textBoxWithHeadlineSize";
			this.textBoxWithHeadlineSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineGasket);
			this.groupBox1.Controls.Add(this.checkBoxGasket);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// textBoxWithHeadlineGasket
			// 
			resources.ApplyResources(this.textBoxWithHeadlineGasket, "textBoxWithHeadlineGasket");
			this.textBoxWithHeadlineGasket.Name = "textBoxWithHeadlineGasket";
			this.textBoxWithHeadlineGasket.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// checkBoxGasket
			// 
			resources.ApplyResources(this.checkBoxGasket, "checkBoxGasket");
			this.checkBoxGasket.Name = "checkBoxGasket";
			this.checkBoxGasket.UseVisualStyleBackColor = true;
			this.checkBoxGasket.CheckedChanged += new System.EventHandler(this.checkBoxGasket_CheckedChanged);
			// 
			// textBoxWithHeadlineMinIntervalDuct
			// 
			resources.ApplyResources(this.textBoxWithHeadlineMinIntervalDuct, "textBoxWithHeadlineMinIntervalDuct");
			this.textBoxWithHeadlineMinIntervalDuct.Name = "textBoxWithHeadlineMinIntervalDuct";
			this.textBoxWithHeadlineMinIntervalDuct.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// checkBoxFixedDuct
			// 
			resources.ApplyResources(this.checkBoxFixedDuct, "checkBoxFixedDuct");
			this.checkBoxFixedDuct.Name = "checkBoxFixedDuct";
			this.checkBoxFixedDuct.UseVisualStyleBackColor = true;
			this.checkBoxFixedDuct.CheckedChanged += new System.EventHandler(this.checkBoxFixedDuct_CheckedChanged);
			// 
			// labelDuct
			// 
			resources.ApplyResources(this.labelDuct, "labelDuct");
			this.labelDuct.Name = "labelDuct";
			// 
			// textBoxWithHeadlineMinLengthDuct
			// 
			resources.ApplyResources(this.textBoxWithHeadlineMinLengthDuct, "textBoxWithHeadlineMinLengthDuct");
			this.textBoxWithHeadlineMinLengthDuct.Name = "textBoxWithHeadlineMinLengthDuct";
			this.textBoxWithHeadlineMinLengthDuct.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadline);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadlineMin);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboBoxWithHeadline
			// 
			resources.ApplyResources(this.comboBoxWithHeadline, "comboBoxWithHeadline");
			this.comboBoxWithHeadline.Name = "comboBoxWithHeadline";
			this.comboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxWithHeadlineMin
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineMin, "comboBoxWithHeadlineMin");
			this.comboBoxWithHeadlineMin.Name = "comboBoxWithHeadlineMin";
			this.comboBoxWithHeadlineMin.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadlineMin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// checkBoxEditFlange
			// 
			resources.ApplyResources(this.checkBoxEditFlange, "checkBoxEditFlange");
			this.checkBoxEditFlange.Name = "checkBoxEditFlange";
			this.checkBoxEditFlange.UseVisualStyleBackColor = true;
			this.checkBoxEditFlange.CheckedChanged += new System.EventHandler(this.checkBoxEditFlange_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// minLengthHelp
			// 
			resources.ApplyResources(this.minLengthHelp, "minLengthHelp");
			this.minLengthHelp.Name = "minLengthHelp";
			this.minLengthHelp.PageName = "OptionDrawingDuctPanel_1";
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.minIntervalHelp);
			this.groupBox2.Controls.Add(this.checkBoxFixedDuct);
			this.groupBox2.Controls.Add(this.checkBoxEditFlange);
			this.groupBox2.Controls.Add(this.labelDuct);
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineMinIntervalDuct);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// minIntervalHelp
			// 
			resources.ApplyResources(this.minIntervalHelp, "minIntervalHelp");
			this.minIntervalHelp.Name = "minIntervalHelp";
			this.minIntervalHelp.PageName = "OptionDrawingDuctPanel_2";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.checkBoxCheckPlugCost);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// checkBoxCheckPlugCost
			// 
			resources.ApplyResources(this.checkBoxCheckPlugCost, "checkBoxCheckPlugCost");
			this.checkBoxCheckPlugCost.Name = "checkBoxCheckPlugCost";
			this.checkBoxCheckPlugCost.UseVisualStyleBackColor = true;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// textBoxWithHeadlineMinLengthSpiralDuct
			// 
			resources.ApplyResources(this.textBoxWithHeadlineMinLengthSpiralDuct, "textBoxWithHeadlineMinLengthSpiralDuct");
			this.textBoxWithHeadlineMinLengthSpiralDuct.Name = "textBoxWithHeadlineMinLengthSpiralDuct";
			this.textBoxWithHeadlineMinLengthSpiralDuct.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// OptionDrawingDuctPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxWithHeadlineMinLengthSpiralDuct);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.minLengthHelp);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxWithHeadlineMinLengthDuct);
			this.Controls.Add(this.textBoxWithHeadlineSize);
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionDrawingDuctPanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region ILocalSettingsPanel メンバ
		/// <summary>
		/// コンテンツをインポートします
		/// </summary>
		/// <param name="data">インポート元データ</param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The second argument is the value used when the key is missing. For example,
			// automatic duct division defaults to on, gasket length to 5, and both minimum lengths
			// to 200.
			this.checkBoxFixedDuct.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
			this.checkBoxEditFlange.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.AutomaticEditFlange", false);
			this.checkBoxGasket.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.Gasket", false);
			this.textBoxWithHeadlineGasket.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.GasketLength", 5);
			this.textBoxWithHeadlineMinLengthDuct.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200);
			this.textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200);
			this.textBoxWithHeadlineMinIntervalDuct.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.DuctMinimumInterval", 100);
			this.textBoxWithHeadlineSize.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100);
			this.comboBoxWithHeadline.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.FlexRCornerRadius0", 3);
			this.comboBoxWithHeadlineMin.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.FlexRCornerRadiusMin", 1);
			this.checkBoxCheckPlugCost.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.CheckPlugCost", true);

			// Enabled states are set explicitly because CheckedChanged fires only when Checked
			// actually changes. For example, if the gasket box is already unchecked and the stored
			// value is false, no event runs, and the gasket length box would keep its initial
			// enabled state.
			this.textBoxWithHeadlineGasket.Enabled = this.checkBoxGasket.Checked;
			this.checkBoxEditFlange.Enabled = this.checkBoxFixedDuct.Checked;
			this.minIntervalHelp.Enabled = this.checkBoxFixedDuct.Checked;
			// The interval box and its label need both checkboxes on. With fixed duct on and edit
			// flange off, both are disabled.
			this.labelDuct.Enabled = (this.checkBoxEditFlange.Checked && this.checkBoxFixedDuct.Checked);
			this.textBoxWithHeadlineMinIntervalDuct.Enabled = (this.checkBoxEditFlange.Checked && this.checkBoxFixedDuct.Checked);
		}
		/// <summary>
		/// コンテンツをエクスポートします
		/// </summary>
		/// <param name="data">エクスポート先データ</param>
		/// <param name="status">エクスポートステータス</param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// These reads must happen before the set calls below. Otherwise they would compare
			// against the values just written and never detect a change. For example, stored
			// DuctMinimumLength 200 against an entered 300 sets the flag.
			if (
				data.LocalSettings.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200) != this.textBoxWithHeadlineMinLengthDuct.ValueDouble ||
				data.LocalSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200) != this.textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble ||
				data.LocalSettings.GetBoolean("StaticSettings.Facility.CheckPlugCost", true) != this.checkBoxCheckPlugCost.Checked)
			{
				// The flag is only ever set to true here and never cleared. Changes to other
				// settings are saved without requesting an update of all drawings.
				status.AllDrawingUpdate = true;
			}
			data.LocalSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", this.checkBoxFixedDuct.Checked);
			data.LocalSettings.set_Boolean("StaticSettings.Facility.AutomaticEditFlange", this.checkBoxEditFlange.Checked);
			data.LocalSettings.set_Boolean("StaticSettings.Facility.Gasket", this.checkBoxGasket.Checked);
			data.LocalSettings.set_Double("StaticSettings.Facility.GasketLength", this.textBoxWithHeadlineGasket.ValueDouble);
			data.LocalSettings.set_Double("StaticSettings.Facility.DuctMinimumLength", this.textBoxWithHeadlineMinLengthDuct.ValueDouble);
			data.LocalSettings.set_Double("StaticSettings.Facility.SpiralDuctMinimumLength", this.textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble);
			// The interval value is written even when its box is disabled, so an earlier entry is
			// kept rather than cleared.
			data.LocalSettings.set_Double("StaticSettings.Facility.DuctMinimumInterval", this.textBoxWithHeadlineMinIntervalDuct.ValueDouble);
			data.LocalSettings.set_Double("StaticSettings.Facility.DuctPartsTextSize", this.textBoxWithHeadlineSize.ValueDouble);
			// A fixed count of 1 and a size of 10000 are written on every export, whatever the
			// controls show. The single radius entry then takes its value from
			// comboBoxWithHeadline.
			data.LocalSettings.set_Int32("StaticSettings.Facility.FlexRCornerCount", 1);
			data.LocalSettings.set_Double("StaticSettings.Facility.FlexRCornerSize0", 10000);
			data.LocalSettings.set_Double("StaticSettings.Facility.FlexRCornerRadius0", this.comboBoxWithHeadline.ValueDouble);
			data.LocalSettings.set_Double("StaticSettings.Facility.FlexRCornerRadiusMin", this.comboBoxWithHeadlineMin.ValueDouble);
			data.LocalSettings.set_Boolean("StaticSettings.Facility.CheckPlugCost", this.checkBoxCheckPlugCost.Checked);
		}
		/// <summary>
		/// ローカル設定ダイアログを更新します
		/// </summary>
		/// <param name="dialog">ローカル設定ダイアログ</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}
		/// <summary>
		///  Actionメッセージを処理します
		/// </summary>
		/// <param name="args">メッセージパラメータ</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		#endregion
		#region IMoveFocusByEnterKey メンバ
		/// <summary>
		///  フォーカスの順番をリストで登録します
		/// </summary>
		/// <param name="list">フォーカスして良いコントロールを、そのグループ単位で登録</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Only the two curvature boxes take part in Enter-key focus movement, both in group 0.
			// The other inputs are not registered.
			list.Add(this.comboBoxWithHeadline, 0);
			list.Add(this.comboBoxWithHeadlineMin, 0);
		}

		#endregion

		/// <summary>
		/// Repeats the enabling rules from ImportSettings for user clicks. A change here needs the
		/// same change there.
		/// </summary>
		private void checkBoxFixedDuct_CheckedChanged(object sender, System.EventArgs e)
		{
			this.checkBoxEditFlange.Enabled = this.checkBoxFixedDuct.Checked;
			this.minIntervalHelp.Enabled = this.checkBoxFixedDuct.Checked;
			this.labelDuct.Enabled = (this.checkBoxEditFlange.Checked && this.checkBoxFixedDuct.Checked);
			this.textBoxWithHeadlineMinIntervalDuct.Enabled = (this.checkBoxEditFlange.Checked && this.checkBoxFixedDuct.Checked);
		}

		private void checkBoxGasket_CheckedChanged(object sender, System.EventArgs e)
		{
			this.textBoxWithHeadlineGasket.Enabled = this.checkBoxGasket.Checked;
		}

		/// <summary>
		/// Only the two controls that depend on the flange setting are recomputed. The fixed-duct
		/// condition is still checked, so ticking the flange box while fixed duct is off leaves
		/// them disabled.
		/// </summary>
		private void checkBoxEditFlange_CheckedChanged(object sender, EventArgs e)
		{
			this.labelDuct.Enabled = (this.checkBoxEditFlange.Checked && this.checkBoxFixedDuct.Checked);
			this.textBoxWithHeadlineMinIntervalDuct.Enabled = (this.checkBoxEditFlange.Checked && this.checkBoxFixedDuct.Checked);
		}
	}
}
