/*
 * Provides a Windows Forms options panel for duct drawing rules: automatic duct division, flange
 * editing, gaskets, minimum lengths and intervals, part text size and colour, flex curvature
 * radii, a plug cost check and aperture cross-mark extra lengths. Settings enter through
 * ImportSettings or ImportDatabaseSettings, which fill the controls from a key/value store and
 * then recompute which controls are enabled. They leave through ExportSettings or
 * ExportDatabaseSettings, which first compare some stored values with the controls to raise a
 * redraw flag, then write every value back. Checkbox handlers keep the dependent controls enabled
 * in step while the user edits. The constructor fills the two curvature list boxes from named
 * value lists and picks the colour palette.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Settings panel that reads and writes the same set of StaticSettings.Facility keys through
	/// two store types: LocalSettingsData and SettingsProvider.
	/// </summary>
	public class OptionDrawingDuctExpressPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey , IDrawingExpressionPanel
	{
		private System.Windows.Forms.Label label3;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineSize;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineGasket;
		private System.Windows.Forms.CheckBox checkBoxGasket;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineMinIntervalDuct;
		/// <summary>
		/// Bound to AutomaticDivisionDuct. While unchecked, the flange checkbox, the interval help
		/// icon, the interval label and the interval box are all disabled.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxFixedDuct;
		/// <summary>
		/// Enabled only when both checkBoxEditFlange and checkBoxFixedDuct are checked.
		/// </summary>
		private System.Windows.Forms.Label labelDuct;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineMinLengthDuct;
		private System.Windows.Forms.GroupBox groupBox3;
		/// <summary>
		/// List-style numeric box filled from the MaxFlexCurvature value list and stored under
		/// FlexRCornerRadius0.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadline;
		/// <summary>
		/// List-style numeric box filled from the MinFlexCurvature value list and stored under
		/// FlexRCornerRadiusMin.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineMin;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Bound to AutomaticEditFlange. Together with checkBoxFixedDuct, it gates labelDuct and
		/// the minimum interval box.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxEditFlange;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.HelpIcon minLengthHelp;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.HelpIcon minIntervalHelp;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox checkBoxCheckPlugCost;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineMinLengthSpiralDuct;
		private System.Windows.Forms.GroupBox groupBox5;
		private ValleLia.Forms.Controls.ValueBox valueBoxApertureExtraLengthOfCircle;
		/// <summary>
		/// Extra length stored under CheckApertureExtraLengthOfSuare. On export a negative entry is
		/// reset to 0, both in the box and in the store.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox valueBoxApertureExtraLengthOfSuare;
		/// <summary>
		/// Its handler is attached to Click rather than CheckedChanged. Setting Checked in code
		/// therefore does not update label10 and the two extra-length boxes, and the import methods
		/// set their enabled state themselves.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxApertureDisplayOfCrossMark;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.GroupBox groupBox6;
		/// <summary>
		/// Its palette is chosen in the constructor. The selected ColorNo is stored as an Int16
		/// under DuctPartsTextColor.
		/// </summary>
		private ValleLia.Forms.Controls.ColorComboBox colorComboBox1;
		private System.Windows.Forms.Label label11;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls, applies the default font and the title, loads the list items and
		/// selects the colour palette.
		/// </summary>
		public OptionDrawingDuctExpressPanel()
		{
			// Must run first, because every later line here uses controls that it creates.
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			Text = "作図規則";
			ValleLia.Tools.ValueList list;
			ValleLia.Tools.ValueList vList;
			// Each list is looked up by name. When a list is not found, its box is left with no
			// items, and the user can only see the value set by import.
			string aWorkSec = "MaxFlexCurvature";
			vList = ValleLia.Application.ValueLists[aWorkSec];
			if(vList != null)
			{
				// Add the items to the combo box.
				comboBoxWithHeadline.Items.AddRange(vList.GetValueArray());
			}
			aWorkSec = "MinFlexCurvature";
			list = ValleLia.Application.ValueLists[aWorkSec];
			if(list != null)
			{
				// Add the items to the combo box.
				comboBoxWithHeadlineMin.Items.AddRange(list.GetValueArray());
			}

			// Starts with the normal palette and replaces it with the black-background palette
			// when the colour settings say the background is black.
			colorComboBox1.Colors = Application.Colors;
			if(Application.ColorSettings.BlackBack)
			{
				colorComboBox1.Colors = Application.BlackBackColors;
			}
			// GC.KeepAlive keeps this instance reachable up to this point in the method and
			// changes no state. The same call closes the other methods.
			GC.KeepAlive(this);
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{if(disposing)
		{
			// components is still null when the designer added no components that need disposing.
			if (components != null)
			{
				components.Dispose();
			}
		}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Creates the controls and suspends layout while it applies resource-based text and
		/// placement, nests controls into their group boxes and wires the checkbox events. It then
		/// resumes layout for each group box and for the panel.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDrawingDuctExpressPanel));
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
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.label10 = new System.Windows.Forms.Label();
			this.valueBoxApertureExtraLengthOfCircle = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxApertureExtraLengthOfSuare = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxApertureDisplayOfCrossMark = new System.Windows.Forms.CheckBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.label11 = new System.Windows.Forms.Label();
			this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox6.SuspendLayout();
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
			this.textBoxWithHeadlineSize.ValueType = ValleLia.Forms.Controls.ValueType.Number;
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
			this.textBoxWithHeadlineGasket.ValueType = ValleLia.Forms.Controls.ValueType.Number;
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
			this.textBoxWithHeadlineMinIntervalDuct.ValueType = ValleLia.Forms.Controls.ValueType.Number;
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
			this.textBoxWithHeadlineMinLengthDuct.ValueType = ValleLia.Forms.Controls.ValueType.Number;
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
			this.comboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.comboBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// comboBoxWithHeadlineMin
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineMin, "comboBoxWithHeadlineMin");
			this.comboBoxWithHeadlineMin.Name = "comboBoxWithHeadlineMin";
			this.comboBoxWithHeadlineMin.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.comboBoxWithHeadlineMin.ValueType = ValleLia.Forms.Controls.ValueType.Number;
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
			this.textBoxWithHeadlineMinLengthSpiralDuct.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.label10);
			this.groupBox5.Controls.Add(this.valueBoxApertureExtraLengthOfCircle);
			this.groupBox5.Controls.Add(this.valueBoxApertureExtraLengthOfSuare);
			this.groupBox5.Controls.Add(this.checkBoxApertureDisplayOfCrossMark);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// valueBoxApertureExtraLengthOfCircle
			// 
			resources.ApplyResources(this.valueBoxApertureExtraLengthOfCircle, "valueBoxApertureExtraLengthOfCircle");
			this.valueBoxApertureExtraLengthOfCircle.Name = "valueBoxApertureExtraLengthOfCircle";
			this.valueBoxApertureExtraLengthOfCircle.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// valueBoxApertureExtraLengthOfSuare
			// 
			resources.ApplyResources(this.valueBoxApertureExtraLengthOfSuare, "valueBoxApertureExtraLengthOfSuare");
			this.valueBoxApertureExtraLengthOfSuare.Name = "valueBoxApertureExtraLengthOfSuare";
			this.valueBoxApertureExtraLengthOfSuare.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// checkBoxApertureDisplayOfCrossMark
			// 
			resources.ApplyResources(this.checkBoxApertureDisplayOfCrossMark, "checkBoxApertureDisplayOfCrossMark");
			this.checkBoxApertureDisplayOfCrossMark.AccessibleRole = System.Windows.Forms.AccessibleRole.Caret;
			this.checkBoxApertureDisplayOfCrossMark.Name = "checkBoxApertureDisplayOfCrossMark";
			this.checkBoxApertureDisplayOfCrossMark.UseVisualStyleBackColor = true;
			this.checkBoxApertureDisplayOfCrossMark.Click += new System.EventHandler(this.checkBoxApertureDisplayOfCrossMark_Click);
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.label11);
			this.groupBox6.Controls.Add(this.colorComboBox1);
			this.groupBox6.Controls.Add(this.textBoxWithHeadlineSize);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// colorComboBox1
			// 
			resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
			this.colorComboBox1.ByPaper = true;
			this.colorComboBox1.Name = "colorComboBox1";
			// 
			// OptionDrawingDuctExpressPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox5);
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
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionDrawingDuctExpressPanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox6.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#region 設定ファイルインターフェイスメソッド
		/// <summary>
		/// Copies each setting from data.DatabaseSettings into its control. A missing key uses the
		/// given default. For example, an absent GasketLength shows 5, and an absent
		/// FlexRCornerRadiusMin shows 1.
		/// </summary>
		public virtual void ImportSettings(ValleLia.Application.LocalSettingsData data)
		{
			// The assignments below fire CheckedChanged only when a value actually changes, and
			// the handlers run while the other checkboxes still hold their old states. That is why
			// enabled states are recomputed after all values are loaded.
			this.checkBoxFixedDuct.Checked = data.DatabaseSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
			checkBoxEditFlange.Checked = data.DatabaseSettings.GetBoolean("StaticSettings.Facility.AutomaticEditFlange", false);
			checkBoxGasket.Checked = data.DatabaseSettings.GetBoolean("StaticSettings.Facility.Gasket", false);
			textBoxWithHeadlineGasket.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.GasketLength", 5);
			textBoxWithHeadlineMinLengthDuct.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200);
			textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200);
			textBoxWithHeadlineMinIntervalDuct.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.DuctMinimumInterval", 100);
			textBoxWithHeadlineSize.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100);
			colorComboBox1.ColorNo = data.DatabaseSettings.GetInt16("StaticSettings.Facility.DuctPartsTextColor", 0);
			comboBoxWithHeadline.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.FlexRCornerRadius0", 3);
			comboBoxWithHeadlineMin.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.FlexRCornerRadiusMin", 1);
			checkBoxCheckPlugCost.Checked = data.DatabaseSettings.GetBoolean("StaticSettings.Facility.CheckPlugCost", true);
			checkBoxApertureDisplayOfCrossMark.Checked = data.DatabaseSettings.GetBoolean("StaticSettings.Facility.CheckApertureDisplayOfCrossMark", true);
			valueBoxApertureExtraLengthOfSuare.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfSuare", 30.0);
			valueBoxApertureExtraLengthOfCircle.ValueDouble = data.DatabaseSettings.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfCircle", 30.0);

			// Computes the final enabled states from the loaded values. For example, with fixed
			// duct checked and edit flange unchecked, the flange checkbox is enabled but labelDuct
			// and the interval box are disabled.
			textBoxWithHeadlineGasket.Enabled = checkBoxGasket.Checked;
			checkBoxEditFlange.Enabled = checkBoxFixedDuct.Checked;
			minIntervalHelp.Enabled = checkBoxFixedDuct.Checked;
			labelDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;
			textBoxWithHeadlineMinIntervalDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;

			// Needed because the cross-mark checkbox reacts only to Click, which setting Checked
			// in code does not raise.
			label10.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			valueBoxApertureExtraLengthOfSuare.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			valueBoxApertureExtraLengthOfCircle.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes every control value to data.DatabaseSettings. Before writing, it sets
		/// status.AllDrawingUpdate when any of six settings differs from what is stored. Those six
		/// are the two minimum lengths, the plug cost check, both aperture extra lengths and the
		/// cross-mark flag.
		/// </summary>
		public virtual void ExportSettings(ValleLia.Application.LocalSettingsData data , ValleLia.Forms.LocalSettingsStatus status)
		{
			// The comparison must come before the writes below; afterwards, stored and shown
			// values would always match. Stored values are read with the same defaults as import.
			// For example, if DuctMinimumLength is absent and the box shows 200, there is no
			// difference. The comparison uses the unclamped extra lengths, so -5 against a stored
			// 30 still counts as a change.
			if(data.DatabaseSettings.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200) != textBoxWithHeadlineMinLengthDuct.ValueDouble||
				data.DatabaseSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200) != textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble||
				data.DatabaseSettings.GetBoolean("StaticSettings.Facility.CheckPlugCost", true) != checkBoxCheckPlugCost.Checked||
				data.DatabaseSettings.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfSuare", 30.0) != valueBoxApertureExtraLengthOfSuare.ValueDouble||
				data.DatabaseSettings.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfCircle", 30.0) != valueBoxApertureExtraLengthOfCircle.ValueDouble||
				data.DatabaseSettings.GetBoolean("StaticSettings.Facility.CheckApertureDisplayOfCrossMark", true) != checkBoxApertureDisplayOfCrossMark.Checked)
			{
				// Only ever set to true here, so a true already in status survives this call.
				// Changes to gasket, interval, text or curvature settings do not set it.
				status.AllDrawingUpdate = true;}
			data.DatabaseSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct",  checkBoxFixedDuct.Checked);
			data.DatabaseSettings.set_Boolean("StaticSettings.Facility.AutomaticEditFlange", checkBoxEditFlange.Checked);
			data.DatabaseSettings.set_Boolean("StaticSettings.Facility.Gasket", checkBoxGasket.Checked);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.GasketLength", textBoxWithHeadlineGasket.ValueDouble);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.DuctMinimumLength", textBoxWithHeadlineMinLengthDuct.ValueDouble);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.SpiralDuctMinimumLength", textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.DuctMinimumInterval", textBoxWithHeadlineMinIntervalDuct.ValueDouble);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.DuctPartsTextSize", textBoxWithHeadlineSize.ValueDouble);
			data.DatabaseSettings.set_Int16("StaticSettings.Facility.DuctPartsTextColor", colorComboBox1.ColorNo);
			// These two keys always receive the fixed values 1 and 10000, whatever the controls
			// show.
			data.DatabaseSettings.set_Int32("StaticSettings.Facility.FlexRCornerCount", 1);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.FlexRCornerSize0", 10000);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.FlexRCornerRadius0", comboBoxWithHeadline.ValueDouble);
			data.DatabaseSettings.set_Double("StaticSettings.Facility.FlexRCornerRadiusMin", comboBoxWithHeadlineMin.ValueDouble);
			data.DatabaseSettings.set_Boolean("StaticSettings.Facility.CheckPlugCost", checkBoxCheckPlugCost.Checked);
			data.DatabaseSettings.set_Boolean("StaticSettings.Facility.CheckApertureDisplayOfCrossMark", checkBoxApertureDisplayOfCrossMark.Checked);
			// Clamps a negative extra length to 0 in the box itself, so the panel and the store
			// show the same value. For example, -5 becomes 0.
			if(valueBoxApertureExtraLengthOfSuare.ValueDouble < 0)
			{
				valueBoxApertureExtraLengthOfSuare.ValueDouble = 0;
			}
			data.DatabaseSettings.set_Double("StaticSettings.Facility.CheckApertureExtraLengthOfSuare", valueBoxApertureExtraLengthOfSuare.ValueDouble);
			if(valueBoxApertureExtraLengthOfCircle.ValueDouble < 0)
			{
				valueBoxApertureExtraLengthOfCircle.ValueDouble = 0;
			}
			data.DatabaseSettings.set_Double("StaticSettings.Facility.CheckApertureExtraLengthOfCircle", valueBoxApertureExtraLengthOfCircle.ValueDouble);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Empty: calls through this interface member have no effect on this panel.
		/// </summary>
		public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// Empty: action messages are ignored by this panel.
		/// </summary>
		public virtual void OnActionMessage(ValleLia.Forms.LocalSettingsPanelActionMessageArgs args)
		{
		}
		#endregion

		#region キーフォーカスメソッド
		/// <summary>
		/// Adds the two curvature list boxes to Enter-key focus group 0, in this order.
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.comboBoxWithHeadline, 0);
			list.Add(this.comboBoxWithHeadlineMin, 0);
			GC.KeepAlive(this);
		}
		#endregion
		#region IDrawingExpressionPanel メンバ

		/// <summary>
		/// Same loading and enabled-state logic as ImportSettings, but read directly from a
		/// SettingsProvider. Keys and defaults must stay identical in both methods so the two paths
		/// show the same values.
		/// </summary>
		public virtual void ImportDatabaseSettings(ValleLia.Tools.SettingsProvider data)
		{
			this.checkBoxFixedDuct.Checked = data.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
			checkBoxEditFlange.Checked = data.GetBoolean("StaticSettings.Facility.AutomaticEditFlange", false);
			checkBoxGasket.Checked = data.GetBoolean("StaticSettings.Facility.Gasket", false);
			textBoxWithHeadlineGasket.ValueDouble = data.GetDouble("StaticSettings.Facility.GasketLength", 5);
			textBoxWithHeadlineMinLengthDuct.ValueDouble = data.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200);
			textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble = data.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200);
			textBoxWithHeadlineMinIntervalDuct.ValueDouble = data.GetDouble("StaticSettings.Facility.DuctMinimumInterval", 100);
			textBoxWithHeadlineSize.ValueDouble = data.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100);
			colorComboBox1.ColorNo = data.GetInt16("StaticSettings.Facility.DuctPartsTextColor", 0);
			comboBoxWithHeadline.ValueDouble = data.GetDouble("StaticSettings.Facility.FlexRCornerRadius0", 3);
			comboBoxWithHeadlineMin.ValueDouble = data.GetDouble("StaticSettings.Facility.FlexRCornerRadiusMin", 1);
			checkBoxCheckPlugCost.Checked = data.GetBoolean("StaticSettings.Facility.CheckPlugCost", true);
			checkBoxApertureDisplayOfCrossMark.Checked = data.GetBoolean("StaticSettings.Facility.CheckApertureDisplayOfCrossMark", true);
			valueBoxApertureExtraLengthOfSuare.ValueDouble = data.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfSuare", 30.0);
			valueBoxApertureExtraLengthOfCircle.ValueDouble = data.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfCircle", 30.0);
			// Recomputes enabled states after loading, for the same reasons as in ImportSettings,
			// including the Click-only cross-mark checkbox.
			textBoxWithHeadlineGasket.Enabled = checkBoxGasket.Checked;
			checkBoxEditFlange.Enabled = checkBoxFixedDuct.Checked;
			minIntervalHelp.Enabled = checkBoxFixedDuct.Checked;
			labelDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;
			textBoxWithHeadlineMinIntervalDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;

			label10.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			valueBoxApertureExtraLengthOfSuare.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			valueBoxApertureExtraLengthOfCircle.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Mirrors ExportSettings against a SettingsProvider. The redraw signal is returned through
		/// drawingUpdateFlag, which is only ever set to true, so a true passed in stays true.
		/// </summary>
		public virtual void ExportDatabaseSettings(ValleLia.Tools.SettingsProvider data , ref bool drawingUpdateFlag)
		{
			// Compared before writing, because the writes below would make the stored values equal
			// to the controls.
			if(data.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200) != textBoxWithHeadlineMinLengthDuct.ValueDouble||
				data.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200) != textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble||
				data.GetBoolean("StaticSettings.Facility.CheckPlugCost", true) != checkBoxCheckPlugCost.Checked||
				data.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfSuare", 30.0) != valueBoxApertureExtraLengthOfSuare.ValueDouble||
				data.GetDouble("StaticSettings.Facility.CheckApertureExtraLengthOfCircle", 30.0) != valueBoxApertureExtraLengthOfCircle.ValueDouble||
				data.GetBoolean("StaticSettings.Facility.CheckApertureDisplayOfCrossMark", true) != checkBoxApertureDisplayOfCrossMark.Checked)
			{
				drawingUpdateFlag = true;
			}
			data.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct",  checkBoxFixedDuct.Checked);
			data.set_Boolean("StaticSettings.Facility.AutomaticEditFlange", checkBoxEditFlange.Checked);
			data.set_Boolean("StaticSettings.Facility.Gasket", checkBoxGasket.Checked);
			data.set_Double("StaticSettings.Facility.GasketLength", textBoxWithHeadlineGasket.ValueDouble);
			data.set_Double("StaticSettings.Facility.DuctMinimumLength", textBoxWithHeadlineMinLengthDuct.ValueDouble);
			data.set_Double("StaticSettings.Facility.SpiralDuctMinimumLength", textBoxWithHeadlineMinLengthSpiralDuct.ValueDouble);
			data.set_Double("StaticSettings.Facility.DuctMinimumInterval", textBoxWithHeadlineMinIntervalDuct.ValueDouble);
			data.set_Double("StaticSettings.Facility.DuctPartsTextSize", textBoxWithHeadlineSize.ValueDouble);
			data.set_Int16("StaticSettings.Facility.DuctPartsTextColor", colorComboBox1.ColorNo);
			// Fixed values written on every export, independent of any control.
			data.set_Int32("StaticSettings.Facility.FlexRCornerCount", 1);
			data.set_Double("StaticSettings.Facility.FlexRCornerSize0", 10000);
			data.set_Double("StaticSettings.Facility.FlexRCornerRadius0", comboBoxWithHeadline.ValueDouble);
			data.set_Double("StaticSettings.Facility.FlexRCornerRadiusMin", comboBoxWithHeadlineMin.ValueDouble);
			data.set_Boolean("StaticSettings.Facility.CheckPlugCost", checkBoxCheckPlugCost.Checked);
			data.set_Boolean("StaticSettings.Facility.CheckApertureDisplayOfCrossMark", checkBoxApertureDisplayOfCrossMark.Checked);
			// Negative extra lengths are clamped to 0 in the box before they are stored.
			if(valueBoxApertureExtraLengthOfSuare.ValueDouble < 0)
			{
				valueBoxApertureExtraLengthOfSuare.ValueDouble = 0;
			}
			data.set_Double("StaticSettings.Facility.CheckApertureExtraLengthOfSuare", valueBoxApertureExtraLengthOfSuare.ValueDouble);
			if(valueBoxApertureExtraLengthOfCircle.ValueDouble < 0)
			{
				valueBoxApertureExtraLengthOfCircle.ValueDouble = 0;
			}
			data.set_Double("StaticSettings.Facility.CheckApertureExtraLengthOfCircle", valueBoxApertureExtraLengthOfCircle.ValueDouble);

			GC.KeepAlive(this);
		}

		#endregion

		#region イベントメソッド
		/// <summary>
		/// Recomputes everything that depends on automatic division. Unchecking it disables the
		/// flange checkbox, the help icon, labelDuct and the interval box, even if edit flange
		/// stays checked.
		/// </summary>
		private void checkBoxFixedDuct_CheckedChanged(object sender, System.EventArgs e)
		{
			checkBoxEditFlange.Enabled = checkBoxFixedDuct.Checked;
			minIntervalHelp.Enabled = checkBoxFixedDuct.Checked;
			labelDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;
			textBoxWithHeadlineMinIntervalDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The gasket length box is editable only while the gasket checkbox is checked.
		/// </summary>
		private void checkBoxGasket_CheckedChanged(object sender, System.EventArgs e)
		{
			textBoxWithHeadlineGasket.Enabled = checkBoxGasket.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The interval label and box need both checkboxes checked. For example, checking edit
		/// flange while fixed duct is unchecked leaves both disabled.
		/// </summary>
		private void checkBoxEditFlange_CheckedChanged(object sender, System.EventArgs e)
		{
			labelDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;
			textBoxWithHeadlineMinIntervalDuct.Enabled = checkBoxEditFlange.Checked && checkBoxFixedDuct.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs only on user clicks. Because it reads Checked, the enabled states follow the state
		/// after the click.
		/// </summary>
		private void checkBoxApertureDisplayOfCrossMark_Click(object sender, System.EventArgs e)
		{
			label10.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			valueBoxApertureExtraLengthOfSuare.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			valueBoxApertureExtraLengthOfCircle.Enabled = checkBoxApertureDisplayOfCrossMark.Checked;
			GC.KeepAlive(this);
		}
		#endregion
	}
}
