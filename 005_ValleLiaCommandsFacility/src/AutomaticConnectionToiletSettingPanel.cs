/*
 * Edits an automatic-connection toilet setting in a two-tab panel whose value boxes, insulation
 * check boxes and insulation buttons are found by name: each use type's enum name with a lowercase
 * first letter, plus a fixed suffix such as BranchHeightValueBox. SetSetting copies a setting into
 * the controls and into a per-use-type dictionary of insulation details. GetSetting builds a new
 * setting back from the same controls and dictionary, and IsValidParameters checks what GetSetting
 * returns. Between those calls, the insulation drop-down edits the dictionary entries. Every value
 * box records each finished edit in a value history, and its drop-down offers that history and
 * writes the chosen text back into the box that asked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// AutomaticConnectionToiletSettingPanel の概要の説明です。
	/// </summary>
	public class AutomaticConnectionToiletSettingPanel : System.Windows.Forms.UserControl, ValleLia.Forms.IMoveFocusByEnterKey, IAutomaticConnectionSettingPanel
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TabControl mainTabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.ValueBox waterSupplyMainPipeSizeValueBox;
		private System.Windows.Forms.Label label3;
		private ValleLia.Forms.Controls.ValueBox waterSupplyBranchHeightValueBox;
		private ValleLia.Forms.Controls.ValueBox ventEquipmentDistanceValueBox;
		private ValleLia.Forms.Controls.ValueBox ventMainPipeSizeValueBox;
		private ValleLia.Forms.Controls.ValueBox ventBranchHeightValueBox;
		private ValleLia.Forms.Controls.ValueBox wasteWaterEquipmentDistanceValueBox;
		private ValleLia.Forms.Controls.ValueBox wasteWaterMainPipeSizeValueBox;
		private ValleLia.Forms.Controls.ValueBox wasteWaterBranchHeightValueBox;
		private ValleLia.Forms.Controls.ValueBox soilWaterEquipmentDistanceValueBox;
		private ValleLia.Forms.Controls.ValueBox soilWaterMainPipeSizeValueBox;
		private ValleLia.Forms.Controls.ValueBox soilWaterBranchHeightValueBox;
		private ValleLia.Forms.Controls.ValueBox hotWaterSupplyEquipmentDistanceValueBox;
		private ValleLia.Forms.Controls.ValueBox hotWaterSupplyMainPipeSizeValueBox;
		private ValleLia.Forms.Controls.ValueBox hotWaterSupplyBranchHeightValueBox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private ValleLia.Forms.Controls.ValueBox waterSupplyEquipmentDistanceValueBox;
		private System.Windows.Forms.CheckBox waterSupplyInsulationCheckBox;
		private ValleLia.Forms.Controls.ValueBox waterSupplyVerticalPipeTakeoutDistanceValueBox;
		private ValleLia.Forms.Controls.ValueBox waterSupplyVerticalPipeTakeoutValveHeightValueBox;
		private ValleLia.Forms.Controls.ValueBox waterSupplyVerticalPipeTakeoutHeightValueBox;
		private System.Windows.Forms.CheckBox waterSupplyValveEachSpaceCheckBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.RadioButton sanitaryTributaryRadioButton;
		private System.Windows.Forms.RadioButton sanitaryConfluenceRadioButton;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private ValleLia.Forms.Controls.ValueBox tolerateEquipmentDistanceValueBox;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private ValleLia.Forms.Controls.ValueBox wasteWaterTakeoutDistanceValueBox;
		private ValleLia.Forms.Controls.ValueBox soilWaterTakeoutDistanceValueBox;
		private ValleLia.Forms.Controls.ValueBox hotWaterSupplyTakeoutDistanceValueBox;
		private System.Windows.Forms.Label label13;
		private ValleLia.Forms.Controls.ValueBox waterSupplyTakeoutDistanceValueBox;
		private ValleLia.Forms.Controls.FlatButton ventInsulationSettingFlatButton;
		private System.Windows.Forms.CheckBox ventInsulationCheckBox;
		private ValleLia.Forms.Controls.FlatButton wasteWaterInsulationSettingFlatButton;
		private System.Windows.Forms.CheckBox wasteWaterInsulationCheckBox;
		private ValleLia.Forms.Controls.FlatButton soilWaterInsulationSettingFlatButton;
		private System.Windows.Forms.CheckBox soilWaterInsulationCheckBox;
		private ValleLia.Forms.Controls.FlatButton hotWaterSupplyInsulationSettingFlatButton;
		private System.Windows.Forms.CheckBox hotWaterSupplyInsulationCheckBox;
		private ValleLia.Forms.Controls.FlatButton waterSupplyInsulationSettingFlatButton;
		private ValleLia.Forms.Controls.HelpIcon helpIcon5;
		private ValleLia.Forms.Controls.HelpIcon helpIcon4;
		private ValleLia.Forms.Controls.ValueBox combineMainLineRangeValueBox;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private ValueBox avoidMainLineOffsetValueBox;
		/// <summary>
		/// Insulation details per use type, which have no control on the panel; SetSetting creates
		/// an entry for each use type that has a routing attribute, the insulation drop-down edits
		/// it, and GetSetting copies it back out.
		/// </summary>
		private Dictionary<AutomaticConnectionToiletSettingUseType, InsulationSetingItem> insulationSetingItems;

		#region InsulationSetingItem
		/// <summary>
		/// Holds the three insulation values that are edited in the drop-down rather than on the
		/// panel itself.
		/// </summary>
		private class InsulationSetingItem
		{
			public bool IsInsulationByPurpose;
			public double InsulationThickness;
			public bool IsInsulationVisible;
		}
		#endregion

		#region Member Fields

		/// <summary>
		/// Name and comment have no control on the panel; they are kept from SetSetting so that
		/// GetSetting can pass them on unchanged.
		/// </summary>
		private string settingName;
		private string settingComment;
		private Form settingDialog;
		/// <summary>
		/// The value box whose history drop-down is open; set by ValueBox_DropDown and cleared by
		/// ValueBox_DropDownHistoryClosed.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox editingValueBox;

		#endregion

		#region Constructors
		public AutomaticConnectionToiletSettingPanel(Form settingDialog)
			: base()
		{
			// この呼び出しはデザイナで必要です。
			this.InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.settingDialog = settingDialog;
			// Starts empty, so until SetSetting runs, GetSetting and the insulation drop-down find
			// no insulation entries.
			this.insulationSetingItems = new Dictionary<AutomaticConnectionToiletSettingUseType, InsulationSetingItem>();
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.AutomaticConnectionToiletSettingPanel));
			this.mainTabControl = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.avoidMainLineOffsetValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.combineMainLineRangeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.helpIcon5 = new ValleLia.Forms.Controls.HelpIcon();
			this.helpIcon4 = new ValleLia.Forms.Controls.HelpIcon();
			this.ventInsulationSettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.ventInsulationCheckBox = new System.Windows.Forms.CheckBox();
			this.wasteWaterInsulationSettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.wasteWaterInsulationCheckBox = new System.Windows.Forms.CheckBox();
			this.soilWaterInsulationSettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.soilWaterInsulationCheckBox = new System.Windows.Forms.CheckBox();
			this.hotWaterSupplyInsulationSettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.hotWaterSupplyInsulationCheckBox = new System.Windows.Forms.CheckBox();
			this.waterSupplyInsulationSettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.wasteWaterTakeoutDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.soilWaterTakeoutDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.hotWaterSupplyTakeoutDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label13 = new System.Windows.Forms.Label();
			this.waterSupplyTakeoutDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.waterSupplyInsulationCheckBox = new System.Windows.Forms.CheckBox();
			this.ventEquipmentDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.ventMainPipeSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.ventBranchHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.wasteWaterEquipmentDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.wasteWaterMainPipeSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.wasteWaterBranchHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.soilWaterEquipmentDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.soilWaterMainPipeSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.soilWaterBranchHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.hotWaterSupplyEquipmentDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.hotWaterSupplyMainPipeSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.hotWaterSupplyBranchHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.waterSupplyEquipmentDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.waterSupplyMainPipeSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label3 = new System.Windows.Forms.Label();
			this.waterSupplyBranchHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tolerateEquipmentDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.sanitaryTributaryRadioButton = new System.Windows.Forms.RadioButton();
			this.sanitaryConfluenceRadioButton = new System.Windows.Forms.RadioButton();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.waterSupplyVerticalPipeTakeoutHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.waterSupplyValveEachSpaceCheckBox = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.mainTabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainTabControl
			// 
			this.mainTabControl.Controls.Add(this.tabPage1);
			this.mainTabControl.Controls.Add(this.tabPage2);
			resources.ApplyResources(this.mainTabControl, "mainTabControl");
			this.mainTabControl.Name = "mainTabControl";
			this.mainTabControl.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.avoidMainLineOffsetValueBox);
			this.tabPage1.Controls.Add(this.combineMainLineRangeValueBox);
			this.tabPage1.Controls.Add(this.label14);
			this.tabPage1.Controls.Add(this.label15);
			this.tabPage1.Controls.Add(this.helpIcon5);
			this.tabPage1.Controls.Add(this.helpIcon4);
			this.tabPage1.Controls.Add(this.ventInsulationSettingFlatButton);
			this.tabPage1.Controls.Add(this.ventInsulationCheckBox);
			this.tabPage1.Controls.Add(this.wasteWaterInsulationSettingFlatButton);
			this.tabPage1.Controls.Add(this.wasteWaterInsulationCheckBox);
			this.tabPage1.Controls.Add(this.soilWaterInsulationSettingFlatButton);
			this.tabPage1.Controls.Add(this.soilWaterInsulationCheckBox);
			this.tabPage1.Controls.Add(this.hotWaterSupplyInsulationSettingFlatButton);
			this.tabPage1.Controls.Add(this.hotWaterSupplyInsulationCheckBox);
			this.tabPage1.Controls.Add(this.waterSupplyInsulationSettingFlatButton);
			this.tabPage1.Controls.Add(this.wasteWaterTakeoutDistanceValueBox);
			this.tabPage1.Controls.Add(this.soilWaterTakeoutDistanceValueBox);
			this.tabPage1.Controls.Add(this.hotWaterSupplyTakeoutDistanceValueBox);
			this.tabPage1.Controls.Add(this.label13);
			this.tabPage1.Controls.Add(this.waterSupplyTakeoutDistanceValueBox);
			this.tabPage1.Controls.Add(this.waterSupplyInsulationCheckBox);
			this.tabPage1.Controls.Add(this.ventEquipmentDistanceValueBox);
			this.tabPage1.Controls.Add(this.ventMainPipeSizeValueBox);
			this.tabPage1.Controls.Add(this.ventBranchHeightValueBox);
			this.tabPage1.Controls.Add(this.wasteWaterEquipmentDistanceValueBox);
			this.tabPage1.Controls.Add(this.wasteWaterMainPipeSizeValueBox);
			this.tabPage1.Controls.Add(this.wasteWaterBranchHeightValueBox);
			this.tabPage1.Controls.Add(this.soilWaterEquipmentDistanceValueBox);
			this.tabPage1.Controls.Add(this.soilWaterMainPipeSizeValueBox);
			this.tabPage1.Controls.Add(this.soilWaterBranchHeightValueBox);
			this.tabPage1.Controls.Add(this.hotWaterSupplyEquipmentDistanceValueBox);
			this.tabPage1.Controls.Add(this.hotWaterSupplyMainPipeSizeValueBox);
			this.tabPage1.Controls.Add(this.hotWaterSupplyBranchHeightValueBox);
			this.tabPage1.Controls.Add(this.label6);
			this.tabPage1.Controls.Add(this.label5);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.waterSupplyEquipmentDistanceValueBox);
			this.tabPage1.Controls.Add(this.waterSupplyMainPipeSizeValueBox);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.waterSupplyBranchHeightValueBox);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.label1);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// avoidMainLineOffsetValueBox
			// 
			resources.ApplyResources(this.avoidMainLineOffsetValueBox, "avoidMainLineOffsetValueBox");
			this.avoidMainLineOffsetValueBox.Name = "avoidMainLineOffsetValueBox";
			this.avoidMainLineOffsetValueBox.OwnerDropDown = true;
			this.avoidMainLineOffsetValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.avoidMainLineOffsetValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.avoidMainLineOffsetValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.avoidMainLineOffsetValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.avoidMainLineOffsetValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// combineMainLineRangeValueBox
			// 
			resources.ApplyResources(this.combineMainLineRangeValueBox, "combineMainLineRangeValueBox");
			this.combineMainLineRangeValueBox.Name = "combineMainLineRangeValueBox";
			this.combineMainLineRangeValueBox.OwnerDropDown = true;
			this.combineMainLineRangeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.combineMainLineRangeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.combineMainLineRangeValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.combineMainLineRangeValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.combineMainLineRangeValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label15.Name = "label15";
			// 
			// helpIcon5
			// 
			resources.ApplyResources(this.helpIcon5, "helpIcon5");
			this.helpIcon5.Name = "helpIcon5";
			this.helpIcon5.PageName = "AutomaticConnectionToiletSettingPanel2";
			// 
			// helpIcon4
			// 
			resources.ApplyResources(this.helpIcon4, "helpIcon4");
			this.helpIcon4.Name = "helpIcon4";
			this.helpIcon4.PageName = "AutomaticConnectionToiletSettingPanel1";
			// 
			// ventInsulationSettingFlatButton
			// 
			resources.ApplyResources(this.ventInsulationSettingFlatButton, "ventInsulationSettingFlatButton");
			this.ventInsulationSettingFlatButton.DropDownButton = true;
			this.ventInsulationSettingFlatButton.FlatStyle = false;
			this.ventInsulationSettingFlatButton.Name = "ventInsulationSettingFlatButton";
			this.ventInsulationSettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.ventInsulationSettingFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.ventInsulationSettingFlatButton.ButtonClick += new System.EventHandler(this.InsulationSettingFlatButton_ButtonClick);
			// 
			// ventInsulationCheckBox
			// 
			resources.ApplyResources(this.ventInsulationCheckBox, "ventInsulationCheckBox");
			this.ventInsulationCheckBox.Name = "ventInsulationCheckBox";
			this.ventInsulationCheckBox.UseVisualStyleBackColor = true;
			this.ventInsulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// wasteWaterInsulationSettingFlatButton
			// 
			resources.ApplyResources(this.wasteWaterInsulationSettingFlatButton, "wasteWaterInsulationSettingFlatButton");
			this.wasteWaterInsulationSettingFlatButton.DropDownButton = true;
			this.wasteWaterInsulationSettingFlatButton.FlatStyle = false;
			this.wasteWaterInsulationSettingFlatButton.Name = "wasteWaterInsulationSettingFlatButton";
			this.wasteWaterInsulationSettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.wasteWaterInsulationSettingFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.wasteWaterInsulationSettingFlatButton.ButtonClick += new System.EventHandler(this.InsulationSettingFlatButton_ButtonClick);
			// 
			// wasteWaterInsulationCheckBox
			// 
			resources.ApplyResources(this.wasteWaterInsulationCheckBox, "wasteWaterInsulationCheckBox");
			this.wasteWaterInsulationCheckBox.Name = "wasteWaterInsulationCheckBox";
			this.wasteWaterInsulationCheckBox.UseVisualStyleBackColor = true;
			this.wasteWaterInsulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// soilWaterInsulationSettingFlatButton
			// 
			resources.ApplyResources(this.soilWaterInsulationSettingFlatButton, "soilWaterInsulationSettingFlatButton");
			this.soilWaterInsulationSettingFlatButton.DropDownButton = true;
			this.soilWaterInsulationSettingFlatButton.FlatStyle = false;
			this.soilWaterInsulationSettingFlatButton.Name = "soilWaterInsulationSettingFlatButton";
			this.soilWaterInsulationSettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.soilWaterInsulationSettingFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.soilWaterInsulationSettingFlatButton.ButtonClick += new System.EventHandler(this.InsulationSettingFlatButton_ButtonClick);
			// 
			// soilWaterInsulationCheckBox
			// 
			resources.ApplyResources(this.soilWaterInsulationCheckBox, "soilWaterInsulationCheckBox");
			this.soilWaterInsulationCheckBox.Name = "soilWaterInsulationCheckBox";
			this.soilWaterInsulationCheckBox.UseVisualStyleBackColor = true;
			this.soilWaterInsulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// hotWaterSupplyInsulationSettingFlatButton
			// 
			resources.ApplyResources(this.hotWaterSupplyInsulationSettingFlatButton, "hotWaterSupplyInsulationSettingFlatButton");
			this.hotWaterSupplyInsulationSettingFlatButton.DropDownButton = true;
			this.hotWaterSupplyInsulationSettingFlatButton.FlatStyle = false;
			this.hotWaterSupplyInsulationSettingFlatButton.Name = "hotWaterSupplyInsulationSettingFlatButton";
			this.hotWaterSupplyInsulationSettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.hotWaterSupplyInsulationSettingFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.hotWaterSupplyInsulationSettingFlatButton.ButtonClick += new System.EventHandler(this.InsulationSettingFlatButton_ButtonClick);
			// 
			// hotWaterSupplyInsulationCheckBox
			// 
			resources.ApplyResources(this.hotWaterSupplyInsulationCheckBox, "hotWaterSupplyInsulationCheckBox");
			this.hotWaterSupplyInsulationCheckBox.Name = "hotWaterSupplyInsulationCheckBox";
			this.hotWaterSupplyInsulationCheckBox.UseVisualStyleBackColor = true;
			this.hotWaterSupplyInsulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// waterSupplyInsulationSettingFlatButton
			// 
			resources.ApplyResources(this.waterSupplyInsulationSettingFlatButton, "waterSupplyInsulationSettingFlatButton");
			this.waterSupplyInsulationSettingFlatButton.DropDownButton = true;
			this.waterSupplyInsulationSettingFlatButton.FlatStyle = false;
			this.waterSupplyInsulationSettingFlatButton.Name = "waterSupplyInsulationSettingFlatButton";
			this.waterSupplyInsulationSettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.waterSupplyInsulationSettingFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.waterSupplyInsulationSettingFlatButton.ButtonClick += new System.EventHandler(this.InsulationSettingFlatButton_ButtonClick);
			// 
			// wasteWaterTakeoutDistanceValueBox
			// 
			resources.ApplyResources(this.wasteWaterTakeoutDistanceValueBox, "wasteWaterTakeoutDistanceValueBox");
			this.wasteWaterTakeoutDistanceValueBox.Name = "wasteWaterTakeoutDistanceValueBox";
			this.wasteWaterTakeoutDistanceValueBox.OwnerDropDown = true;
			this.wasteWaterTakeoutDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.wasteWaterTakeoutDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.wasteWaterTakeoutDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.wasteWaterTakeoutDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.wasteWaterTakeoutDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// soilWaterTakeoutDistanceValueBox
			// 
			resources.ApplyResources(this.soilWaterTakeoutDistanceValueBox, "soilWaterTakeoutDistanceValueBox");
			this.soilWaterTakeoutDistanceValueBox.Name = "soilWaterTakeoutDistanceValueBox";
			this.soilWaterTakeoutDistanceValueBox.OwnerDropDown = true;
			this.soilWaterTakeoutDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.soilWaterTakeoutDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.soilWaterTakeoutDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.soilWaterTakeoutDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.soilWaterTakeoutDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// hotWaterSupplyTakeoutDistanceValueBox
			// 
			resources.ApplyResources(this.hotWaterSupplyTakeoutDistanceValueBox, "hotWaterSupplyTakeoutDistanceValueBox");
			this.hotWaterSupplyTakeoutDistanceValueBox.Name = "hotWaterSupplyTakeoutDistanceValueBox";
			this.hotWaterSupplyTakeoutDistanceValueBox.OwnerDropDown = true;
			this.hotWaterSupplyTakeoutDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.hotWaterSupplyTakeoutDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.hotWaterSupplyTakeoutDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.hotWaterSupplyTakeoutDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.hotWaterSupplyTakeoutDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// waterSupplyTakeoutDistanceValueBox
			// 
			resources.ApplyResources(this.waterSupplyTakeoutDistanceValueBox, "waterSupplyTakeoutDistanceValueBox");
			this.waterSupplyTakeoutDistanceValueBox.Name = "waterSupplyTakeoutDistanceValueBox";
			this.waterSupplyTakeoutDistanceValueBox.OwnerDropDown = true;
			this.waterSupplyTakeoutDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.waterSupplyTakeoutDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.waterSupplyTakeoutDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.waterSupplyTakeoutDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.waterSupplyTakeoutDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// waterSupplyInsulationCheckBox
			// 
			resources.ApplyResources(this.waterSupplyInsulationCheckBox, "waterSupplyInsulationCheckBox");
			this.waterSupplyInsulationCheckBox.Name = "waterSupplyInsulationCheckBox";
			this.waterSupplyInsulationCheckBox.UseVisualStyleBackColor = true;
			this.waterSupplyInsulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// ventEquipmentDistanceValueBox
			// 
			resources.ApplyResources(this.ventEquipmentDistanceValueBox, "ventEquipmentDistanceValueBox");
			this.ventEquipmentDistanceValueBox.Name = "ventEquipmentDistanceValueBox";
			this.ventEquipmentDistanceValueBox.OwnerDropDown = true;
			this.ventEquipmentDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.ventEquipmentDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.ventEquipmentDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.ventEquipmentDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.ventEquipmentDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// ventMainPipeSizeValueBox
			// 
			resources.ApplyResources(this.ventMainPipeSizeValueBox, "ventMainPipeSizeValueBox");
			this.ventMainPipeSizeValueBox.Name = "ventMainPipeSizeValueBox";
			this.ventMainPipeSizeValueBox.OwnerDropDown = true;
			this.ventMainPipeSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.ventMainPipeSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.ventMainPipeSizeValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.ventMainPipeSizeValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.ventMainPipeSizeValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// ventBranchHeightValueBox
			// 
			resources.ApplyResources(this.ventBranchHeightValueBox, "ventBranchHeightValueBox");
			this.ventBranchHeightValueBox.Name = "ventBranchHeightValueBox";
			this.ventBranchHeightValueBox.OwnerDropDown = true;
			this.ventBranchHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.ventBranchHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.ventBranchHeightValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.ventBranchHeightValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.ventBranchHeightValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// wasteWaterEquipmentDistanceValueBox
			// 
			resources.ApplyResources(this.wasteWaterEquipmentDistanceValueBox, "wasteWaterEquipmentDistanceValueBox");
			this.wasteWaterEquipmentDistanceValueBox.Name = "wasteWaterEquipmentDistanceValueBox";
			this.wasteWaterEquipmentDistanceValueBox.OwnerDropDown = true;
			this.wasteWaterEquipmentDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.wasteWaterEquipmentDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.wasteWaterEquipmentDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.wasteWaterEquipmentDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.wasteWaterEquipmentDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// wasteWaterMainPipeSizeValueBox
			// 
			resources.ApplyResources(this.wasteWaterMainPipeSizeValueBox, "wasteWaterMainPipeSizeValueBox");
			this.wasteWaterMainPipeSizeValueBox.Name = "wasteWaterMainPipeSizeValueBox";
			this.wasteWaterMainPipeSizeValueBox.OwnerDropDown = true;
			this.wasteWaterMainPipeSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.wasteWaterMainPipeSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.wasteWaterMainPipeSizeValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.wasteWaterMainPipeSizeValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.wasteWaterMainPipeSizeValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// wasteWaterBranchHeightValueBox
			// 
			resources.ApplyResources(this.wasteWaterBranchHeightValueBox, "wasteWaterBranchHeightValueBox");
			this.wasteWaterBranchHeightValueBox.Name = "wasteWaterBranchHeightValueBox";
			this.wasteWaterBranchHeightValueBox.OwnerDropDown = true;
			this.wasteWaterBranchHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.wasteWaterBranchHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.wasteWaterBranchHeightValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.wasteWaterBranchHeightValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.wasteWaterBranchHeightValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// soilWaterEquipmentDistanceValueBox
			// 
			resources.ApplyResources(this.soilWaterEquipmentDistanceValueBox, "soilWaterEquipmentDistanceValueBox");
			this.soilWaterEquipmentDistanceValueBox.Name = "soilWaterEquipmentDistanceValueBox";
			this.soilWaterEquipmentDistanceValueBox.OwnerDropDown = true;
			this.soilWaterEquipmentDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.soilWaterEquipmentDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.soilWaterEquipmentDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.soilWaterEquipmentDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.soilWaterEquipmentDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// soilWaterMainPipeSizeValueBox
			// 
			resources.ApplyResources(this.soilWaterMainPipeSizeValueBox, "soilWaterMainPipeSizeValueBox");
			this.soilWaterMainPipeSizeValueBox.Name = "soilWaterMainPipeSizeValueBox";
			this.soilWaterMainPipeSizeValueBox.OwnerDropDown = true;
			this.soilWaterMainPipeSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.soilWaterMainPipeSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.soilWaterMainPipeSizeValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.soilWaterMainPipeSizeValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.soilWaterMainPipeSizeValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// soilWaterBranchHeightValueBox
			// 
			resources.ApplyResources(this.soilWaterBranchHeightValueBox, "soilWaterBranchHeightValueBox");
			this.soilWaterBranchHeightValueBox.Name = "soilWaterBranchHeightValueBox";
			this.soilWaterBranchHeightValueBox.OwnerDropDown = true;
			this.soilWaterBranchHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.soilWaterBranchHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.soilWaterBranchHeightValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.soilWaterBranchHeightValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.soilWaterBranchHeightValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// hotWaterSupplyEquipmentDistanceValueBox
			// 
			resources.ApplyResources(this.hotWaterSupplyEquipmentDistanceValueBox, "hotWaterSupplyEquipmentDistanceValueBox");
			this.hotWaterSupplyEquipmentDistanceValueBox.Name = "hotWaterSupplyEquipmentDistanceValueBox";
			this.hotWaterSupplyEquipmentDistanceValueBox.OwnerDropDown = true;
			this.hotWaterSupplyEquipmentDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.hotWaterSupplyEquipmentDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.hotWaterSupplyEquipmentDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.hotWaterSupplyEquipmentDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.hotWaterSupplyEquipmentDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// hotWaterSupplyMainPipeSizeValueBox
			// 
			resources.ApplyResources(this.hotWaterSupplyMainPipeSizeValueBox, "hotWaterSupplyMainPipeSizeValueBox");
			this.hotWaterSupplyMainPipeSizeValueBox.Name = "hotWaterSupplyMainPipeSizeValueBox";
			this.hotWaterSupplyMainPipeSizeValueBox.OwnerDropDown = true;
			this.hotWaterSupplyMainPipeSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.hotWaterSupplyMainPipeSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.hotWaterSupplyMainPipeSizeValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.hotWaterSupplyMainPipeSizeValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.hotWaterSupplyMainPipeSizeValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// hotWaterSupplyBranchHeightValueBox
			// 
			resources.ApplyResources(this.hotWaterSupplyBranchHeightValueBox, "hotWaterSupplyBranchHeightValueBox");
			this.hotWaterSupplyBranchHeightValueBox.Name = "hotWaterSupplyBranchHeightValueBox";
			this.hotWaterSupplyBranchHeightValueBox.OwnerDropDown = true;
			this.hotWaterSupplyBranchHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.hotWaterSupplyBranchHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.hotWaterSupplyBranchHeightValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.hotWaterSupplyBranchHeightValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.hotWaterSupplyBranchHeightValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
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
			// waterSupplyEquipmentDistanceValueBox
			// 
			resources.ApplyResources(this.waterSupplyEquipmentDistanceValueBox, "waterSupplyEquipmentDistanceValueBox");
			this.waterSupplyEquipmentDistanceValueBox.Name = "waterSupplyEquipmentDistanceValueBox";
			this.waterSupplyEquipmentDistanceValueBox.OwnerDropDown = true;
			this.waterSupplyEquipmentDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.waterSupplyEquipmentDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.waterSupplyEquipmentDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.waterSupplyEquipmentDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.waterSupplyEquipmentDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// waterSupplyMainPipeSizeValueBox
			// 
			resources.ApplyResources(this.waterSupplyMainPipeSizeValueBox, "waterSupplyMainPipeSizeValueBox");
			this.waterSupplyMainPipeSizeValueBox.Name = "waterSupplyMainPipeSizeValueBox";
			this.waterSupplyMainPipeSizeValueBox.OwnerDropDown = true;
			this.waterSupplyMainPipeSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.waterSupplyMainPipeSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.waterSupplyMainPipeSizeValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.waterSupplyMainPipeSizeValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.waterSupplyMainPipeSizeValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// waterSupplyBranchHeightValueBox
			// 
			resources.ApplyResources(this.waterSupplyBranchHeightValueBox, "waterSupplyBranchHeightValueBox");
			this.waterSupplyBranchHeightValueBox.Name = "waterSupplyBranchHeightValueBox";
			this.waterSupplyBranchHeightValueBox.OwnerDropDown = true;
			this.waterSupplyBranchHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.waterSupplyBranchHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.waterSupplyBranchHeightValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.waterSupplyBranchHeightValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.waterSupplyBranchHeightValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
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
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.tolerateEquipmentDistanceValueBox);
			this.tabPage2.Controls.Add(this.label11);
			this.tabPage2.Controls.Add(this.label12);
			this.tabPage2.Controls.Add(this.helpIcon1);
			this.tabPage2.Controls.Add(this.sanitaryTributaryRadioButton);
			this.tabPage2.Controls.Add(this.sanitaryConfluenceRadioButton);
			this.tabPage2.Controls.Add(this.label9);
			this.tabPage2.Controls.Add(this.label10);
			this.tabPage2.Controls.Add(this.waterSupplyVerticalPipeTakeoutDistanceValueBox);
			this.tabPage2.Controls.Add(this.waterSupplyVerticalPipeTakeoutValveHeightValueBox);
			this.tabPage2.Controls.Add(this.waterSupplyVerticalPipeTakeoutHeightValueBox);
			this.tabPage2.Controls.Add(this.waterSupplyValveEachSpaceCheckBox);
			this.tabPage2.Controls.Add(this.label7);
			this.tabPage2.Controls.Add(this.label8);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// tolerateEquipmentDistanceValueBox
			// 
			resources.ApplyResources(this.tolerateEquipmentDistanceValueBox, "tolerateEquipmentDistanceValueBox");
			this.tolerateEquipmentDistanceValueBox.Name = "tolerateEquipmentDistanceValueBox";
			this.tolerateEquipmentDistanceValueBox.OwnerDropDown = true;
			this.tolerateEquipmentDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.tolerateEquipmentDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.tolerateEquipmentDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.tolerateEquipmentDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.tolerateEquipmentDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label12.Name = "label12";
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "AutomaticConnectionToiletSettingPanel3";
			// 
			// sanitaryTributaryRadioButton
			// 
			resources.ApplyResources(this.sanitaryTributaryRadioButton, "sanitaryTributaryRadioButton");
			this.sanitaryTributaryRadioButton.Name = "sanitaryTributaryRadioButton";
			this.sanitaryTributaryRadioButton.UseVisualStyleBackColor = true;
			// 
			// sanitaryConfluenceRadioButton
			// 
			resources.ApplyResources(this.sanitaryConfluenceRadioButton, "sanitaryConfluenceRadioButton");
			this.sanitaryConfluenceRadioButton.Name = "sanitaryConfluenceRadioButton";
			this.sanitaryConfluenceRadioButton.UseVisualStyleBackColor = true;
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label10.Name = "label10";
			// 
			// waterSupplyVerticalPipeTakeoutDistanceValueBox
			// 
			resources.ApplyResources(this.waterSupplyVerticalPipeTakeoutDistanceValueBox, "waterSupplyVerticalPipeTakeoutDistanceValueBox");
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox.Name = "waterSupplyVerticalPipeTakeoutDistanceValueBox";
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox.OwnerDropDown = true;
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.waterSupplyVerticalPipeTakeoutDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// waterSupplyVerticalPipeTakeoutValveHeightValueBox
			// 
			resources.ApplyResources(this.waterSupplyVerticalPipeTakeoutValveHeightValueBox, "waterSupplyVerticalPipeTakeoutValveHeightValueBox");
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.Name = "waterSupplyVerticalPipeTakeoutValveHeightValueBox";
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.OwnerDropDown = true;
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// waterSupplyVerticalPipeTakeoutHeightValueBox
			// 
			resources.ApplyResources(this.waterSupplyVerticalPipeTakeoutHeightValueBox, "waterSupplyVerticalPipeTakeoutHeightValueBox");
			this.waterSupplyVerticalPipeTakeoutHeightValueBox.Name = "waterSupplyVerticalPipeTakeoutHeightValueBox";
			this.waterSupplyVerticalPipeTakeoutHeightValueBox.OwnerDropDown = true;
			this.waterSupplyVerticalPipeTakeoutHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.NumberBox;
			this.waterSupplyVerticalPipeTakeoutHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.waterSupplyVerticalPipeTakeoutHeightValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
			this.waterSupplyVerticalPipeTakeoutHeightValueBox.ValueEditEnd += new System.EventHandler(this.ValueBox_ValueEditEnd);
			this.waterSupplyVerticalPipeTakeoutHeightValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// waterSupplyValveEachSpaceCheckBox
			// 
			resources.ApplyResources(this.waterSupplyValveEachSpaceCheckBox, "waterSupplyValveEachSpaceCheckBox");
			this.waterSupplyValveEachSpaceCheckBox.Name = "waterSupplyValveEachSpaceCheckBox";
			this.waterSupplyValveEachSpaceCheckBox.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label8.Name = "label8";
			// 
			// AutomaticConnectionToiletSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.mainTabControl);
			this.Name = "AutomaticConnectionToiletSettingPanel";
			this.mainTabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Dispose method
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The try/finally makes sure base.Dispose still runs even if disposing the
					// designer components throws.
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			// Keeps this panel reachable until the call has finished; the other methods end with
			// the same call.
			GC.KeepAlive(this);
		}
		#endregion

		#region IAutomaticConnectionSettingPanel member
		/// <summary>
		/// Searches every nested control, including those on both tab pages, and returns the first
		/// control with the given name, or null if none has it; the name-built lookups below depend
		/// on this.
		/// </summary>
		Control GetControl(string nameKey)
		{
			Control[] controls = this.Controls.Find(nameKey, true);
			if (0 < controls.Length)
			{
				Control control = controls[0];
				GC.KeepAlive(this);
				return control;
			}
			else
			{
				return null;
			}
		}

		#region SetSetting member
		public virtual void SetSetting(AutomaticConnectionSetting setting)
		{
			this.settingName = setting.SettingName;
			this.settingComment = setting.Comment;
			AutomaticConnectionToiletRoutingAttribute routingAttribute;
			AutomaticConnectionToiletSetting cSetting = (AutomaticConnectionToiletSetting)setting;
			// Only the use types returned here are loaded; a use type whose attribute in the
			// setting is null leaves its controls and its insulation entry untouched.
			AutomaticConnectionToiletSettingUseType[] existUseTypes = AutomaticConnectionToiletSetting.GetExistSettingUseTypes();
			for (int existUseTypes_i = 0; existUseTypes_i < existUseTypes.Length; existUseTypes_i++)
			{
				AutomaticConnectionToiletSettingUseType useType=existUseTypes[existUseTypes_i];
				routingAttribute = cSetting[useType];
				if (routingAttribute != null)
				{
					// Lowercases the first letter of the enum name, so WaterSupply gives
					// waterSupply and the lookup below becomes waterSupplyBranchHeightValueBox.
					string controlBaseName = ((AutomaticConnectionToiletSettingUseType)useType).ToString().Substring(0, 1).ToLower() + ((AutomaticConnectionToiletSettingUseType)useType).ToString().Substring(1);
					ValleLia.Forms.Controls.ValueBox valueBox = GetControl(controlBaseName + "BranchHeightValueBox") as ValleLia.Forms.Controls.ValueBox;
					if (valueBox != null)
					{
						valueBox.ValueDouble = routingAttribute.MainRouteHeight;
					}
					// Every lookup is optional: Vent has no TakeoutDistanceValueBox on this panel,
					// so for Vent that value is simply not shown.
					valueBox = GetControl(controlBaseName + "MainPipeSizeValueBox") as ValleLia.Forms.Controls.ValueBox;
					if (valueBox != null)
					{
						valueBox.ValueDouble = routingAttribute.MainRouteSize;
					}
					valueBox = GetControl(controlBaseName + "EquipmentDistanceValueBox") as ValleLia.Forms.Controls.ValueBox;
					if (valueBox != null)
					{
						valueBox.ValueDouble = routingAttribute.EquipmentDistance;
					}
					valueBox = GetControl(controlBaseName + "TakeoutDistanceValueBox") as ValleLia.Forms.Controls.ValueBox;
					if (valueBox != null)
					{
						valueBox.ValueDouble = routingAttribute.TakeoutDistance;
					}
					CheckBox checkBox = GetControl(controlBaseName + "InsulationCheckBox") as CheckBox;
					if (checkBox != null)
					{
						checkBox.Checked = routingAttribute.IsInsulationEnabled;
						// Setting Checked to the value it already has raises no CheckedChanged, so
						// the handler is called directly to bring the matching insulation button's
						// Enabled state into line.
						this.InsulationCheckBox_CheckedChanged(checkBox, null);
					}
					InsulationSetingItem insulationSetingItem = new InsulationSetingItem();
					insulationSetingItem.IsInsulationByPurpose = routingAttribute.IsInsulationByPurpose;
					insulationSetingItem.InsulationThickness = routingAttribute.InsulationThickness;
					insulationSetingItem.IsInsulationVisible = routingAttribute.IsInsulationVisible;
					// The indexer replaces any entry left from an earlier SetSetting call instead
					// of adding a duplicate.
					this.insulationSetingItems[useType] = insulationSetingItem;

					// Only the water supply attribute carries the vertical-pipe values, which fill
					// the fixed controls on the second tab.
					AutomaticConnectionToiletWaterSupplyRoutingAttribute waterSupplyRoutingAttribute = routingAttribute as AutomaticConnectionToiletWaterSupplyRoutingAttribute;
					if (waterSupplyRoutingAttribute != null)
					{
						this.waterSupplyValveEachSpaceCheckBox.Checked = waterSupplyRoutingAttribute.IsValveEachSpace;
						this.waterSupplyVerticalPipeTakeoutDistanceValueBox.ValueDouble = waterSupplyRoutingAttribute.VerticalPipeTakeoutDistance;
						this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.ValueDouble = waterSupplyRoutingAttribute.VerticalPipeTakeoutValveHeight;
						this.waterSupplyVerticalPipeTakeoutHeightValueBox.ValueDouble = waterSupplyRoutingAttribute.VerticalPipeTakeoutHeight;
					}
				}
			}
			// Both radio buttons are set explicitly; if the method is neither Confluence nor
			// Tributary, both end up unchecked, and GetSetting will then report Tributary.
			if (cSetting.SanitaryRoutingMethod == AutomaticConnectionToiletSettingSanitaryRoutingMethod.Confluence)
			{
				sanitaryConfluenceRadioButton.Checked = true;
			}
			else
			{
				sanitaryConfluenceRadioButton.Checked = false;
			}
			if (cSetting.SanitaryRoutingMethod == AutomaticConnectionToiletSettingSanitaryRoutingMethod.Tributary)
			{
				sanitaryTributaryRadioButton.Checked = true;
			}
			else
			{
				sanitaryTributaryRadioButton.Checked = false;
			}
			this.tolerateEquipmentDistanceValueBox.ValueDouble = cSetting.TolerateEquipmentDistance;
			this.avoidMainLineOffsetValueBox.ValueDouble = cSetting.AvoidMainLineOffset;
			this.combineMainLineRangeValueBox.ValueDouble = cSetting.CombineMainLineRange;

			// Records every loaded value in the value history, as if each box had just been
			// edited; only value boxes placed directly on a tab page are reached, which covers all
			// of them here.
			foreach (TabPage tabPage in this.mainTabControl.TabPages)
			{
				foreach (Control control in tabPage.Controls)
				{
					ValleLia.Forms.Controls.ValueBox valueBox = control as ValleLia.Forms.Controls.ValueBox;
					if (valueBox != null)
					{
						this.ValueBox_ValueEditEnd(valueBox, null);
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region GetSetting member
		public virtual AutomaticConnectionSetting GetSetting()
		{
			// A fresh setting is built on every call, so later edits on the panel never change a
			// setting object that was returned earlier.
			AutomaticConnectionToiletSetting setting = new AutomaticConnectionToiletSetting();
			setting.SettingName = this.settingName;
			setting.Comment = this.settingComment;
			this.settingName = setting.SettingName;
			this.settingComment = setting.Comment;
			AutomaticConnectionToiletRoutingAttribute routingAttribute;
			AutomaticConnectionToiletWaterSupplyRoutingAttribute waterSupplyRoutingAttribute;
			AutomaticConnectionToiletSettingUseType[] existUseTypes = AutomaticConnectionToiletSetting.GetExistSettingUseTypes();
			for (int existUseTypes_i = 0; existUseTypes_i < existUseTypes.Length; existUseTypes_i++)
			{
				AutomaticConnectionToiletSettingUseType useType = existUseTypes[existUseTypes_i];
				// Values that have no control for this use type, such as Vent's takeout distance,
				// keep whatever Create gives them.
				routingAttribute = AutomaticConnectionToiletRoutingAttribute.Create(useType);
				string controlBaseName = ((AutomaticConnectionToiletSettingUseType)useType).ToString().Substring(0, 1).ToLower() + ((AutomaticConnectionToiletSettingUseType)useType).ToString().Substring(1);
				ValleLia.Forms.Controls.ValueBox valueBox = GetControl(controlBaseName + "BranchHeightValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					routingAttribute.MainRouteHeight = valueBox.ValueDouble;
				}
				valueBox = GetControl(controlBaseName + "MainPipeSizeValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					routingAttribute.MainRouteSize = valueBox.ValueDouble;
				}
				valueBox = GetControl(controlBaseName + "EquipmentDistanceValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					routingAttribute.EquipmentDistance = valueBox.ValueDouble;
				}
				valueBox = GetControl(controlBaseName + "TakeoutDistanceValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					routingAttribute.TakeoutDistance = valueBox.ValueDouble;
				}
				CheckBox checkBox = GetControl(controlBaseName + "InsulationCheckBox") as CheckBox;
				if (checkBox != null)
				{
					routingAttribute.IsInsulationEnabled = checkBox.Checked;
				}
				InsulationSetingItem insulationSetingItem = null;
				// With no entry (SetSetting not yet called, or that use type had no attribute),
				// the insulation details stay as Create gives them.
				if (this.insulationSetingItems.TryGetValue(useType, out insulationSetingItem))
				{
					routingAttribute.IsInsulationByPurpose = insulationSetingItem.IsInsulationByPurpose;
					routingAttribute.InsulationThickness = insulationSetingItem.InsulationThickness;
					routingAttribute.IsInsulationVisible = insulationSetingItem.IsInsulationVisible;
				}
				waterSupplyRoutingAttribute = routingAttribute as AutomaticConnectionToiletWaterSupplyRoutingAttribute;
				if (waterSupplyRoutingAttribute != null)
				{
					waterSupplyRoutingAttribute.IsValveEachSpace = this.waterSupplyValveEachSpaceCheckBox.Checked;
					waterSupplyRoutingAttribute.VerticalPipeTakeoutDistance = this.waterSupplyVerticalPipeTakeoutDistanceValueBox.ValueDouble;
					waterSupplyRoutingAttribute.VerticalPipeTakeoutValveHeight = this.waterSupplyVerticalPipeTakeoutValveHeightValueBox.ValueDouble;
					waterSupplyRoutingAttribute.VerticalPipeTakeoutHeight = this.waterSupplyVerticalPipeTakeoutHeightValueBox.ValueDouble;
				}
				setting[useType] = routingAttribute;
			}
			// Anything but a checked Confluence button is saved as Tributary, including the state
			// where neither button is checked.
			if (this.sanitaryConfluenceRadioButton.Checked)
			{
				setting.SanitaryRoutingMethod = AutomaticConnectionToiletSettingSanitaryRoutingMethod.Confluence;
			}
			else
			{
				setting.SanitaryRoutingMethod = AutomaticConnectionToiletSettingSanitaryRoutingMethod.Tributary;
			}
			setting.TolerateEquipmentDistance = this.tolerateEquipmentDistanceValueBox.ValueDouble;
			setting.CombineMainLineRange = this.combineMainLineRangeValueBox.ValueDouble;
			setting.AvoidMainLineOffset = this.avoidMainLineOffsetValueBox.ValueDouble;
			GC.KeepAlive(this);
			return setting;
		}
		#endregion

		#region IsValidParameters member
		public virtual bool IsValidParameters(ref string[] invalidMessages)
		{
			// Validation runs on a setting rebuilt from the controls, so it sees exactly what
			// GetSetting would return.
			AutomaticConnectionToiletSetting setting = (AutomaticConnectionToiletSetting)this.GetSetting();
			bool isInvalid = false;
			List<string> invalidMessageList = new List<string>();
			if ( setting.RoutingAttributeWaterSupply.VerticalPipeTakeoutDistance < 10 )
			{
				isInvalid = true;
				invalidMessageList.Add("[方式]-[給水竪管からの離れ距離]は10mm未満にできません。");
			}
			// Heights must differ by at least 10 in either direction; for example, a takeout
			// height of 2500 against a main pipe height of 2495 gives a difference of 5 and is
			// rejected.
			if ( System.Math.Abs(setting.RoutingAttributeWaterSupply.VerticalPipeTakeoutHeight - setting.RoutingAttributeWaterSupply.MainRouteHeight) < 10 )
			{
				isInvalid = true;
				invalidMessageList.Add("[ルート]-[給水]-[メイン管の高さ]と[方式]-[給水取出し高さ]の差は10mm以上空けてください。");
			}
			if (System.Math.Abs(setting.RoutingAttributeWaterSupply.VerticalPipeTakeoutValveHeight - setting.RoutingAttributeWaterSupply.VerticalPipeTakeoutHeight) < 10)
			{
				isInvalid = true;
				invalidMessageList.Add("[方式]-[給水取出し高さ]と[方式]-[給水弁の高さ]の差は10mm以上空けてください。");
			}
			if (System.Math.Abs(setting.RoutingAttributeWaterSupply.VerticalPipeTakeoutValveHeight - setting.RoutingAttributeWaterSupply.MainRouteHeight) < 10)
			{
				isInvalid = true;
				invalidMessageList.Add("[ルート]-[給水]-[メイン管の高さ]と[方式]-[給水弁の高さ]の差は10mm以上空けてください。");
			}
			AutomaticConnectionToiletSettingUseType[] existUseTypes = AutomaticConnectionToiletSetting.GetExistSettingUseTypes();
			for (int existUseTypes_i = 0; existUseTypes_i < existUseTypes.Length; existUseTypes_i++)
			{
				AutomaticConnectionToiletSettingUseType useType = existUseTypes[existUseTypes_i];
				string routingUseTypeName;
				// Gives the use-type name that appears inside the messages; any other value is
				// shown as 不明.
				switch (useType)
				{
					case AutomaticConnectionToiletSettingUseType.WaterSupply:
						routingUseTypeName = "給水";
						break;
					case AutomaticConnectionToiletSettingUseType.HotWaterSupply:
						routingUseTypeName = "給湯";
						break;
					case AutomaticConnectionToiletSettingUseType.SoilWater:
						routingUseTypeName = "汚水";
						break;
					case AutomaticConnectionToiletSettingUseType.WasteWater:
						routingUseTypeName = "雑排水";
						break;
					case AutomaticConnectionToiletSettingUseType.Vent:
						routingUseTypeName = "通気";
						break;
					default:
						routingUseTypeName = "不明";
						break;
				}
				if (setting[useType].MainRouteSize < 0)
				{
					isInvalid = true;
					invalidMessageList.Add(string.Format("[ルート]-[{0}]-[メイン管サイズ]は0mm未満にできません。",routingUseTypeName));
				}
				// The takeout distance check skips Vent, which has no takeout distance box on this
				// panel.
				if (useType != AutomaticConnectionToiletSettingUseType.Vent && 
					setting[useType].TakeoutDistance < 10)
				{
					isInvalid = true;
					invalidMessageList.Add(string.Format("[ルート]-[{0}]-[器具からの引き出し距離]は10mm未満にできません。",routingUseTypeName));
				}
			}
			// invalidMessages is assigned only on failure; when every check passes, the caller's
			// array is left as it was.
			if (isInvalid)
			{
				invalidMessages=invalidMessageList.ToArray();
			}
			GC.KeepAlive(this);
			return !isInvalid;
		}
		#endregion

		#endregion

		#region IMoveFocusByEnterKey member
		/// <summary>
		/// Adds boxes with a group number: 0 to 3 by field kind across all use types (branch
		/// height, main pipe size, equipment distance, takeout distance), 4 for the two main-line
		/// values, and 5 for the three vertical-pipe values. Boxes that do not exist for a use type
		/// are skipped.
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			ValleLia.Forms.Controls.ValueBox valueBox;
			string controlBaseName;
			AutomaticConnectionToiletSettingUseType[] existUseTypes = AutomaticConnectionToiletSetting.GetExistSettingUseTypes();
			for (int existUseTypes_i = 0; existUseTypes_i < existUseTypes.Length; existUseTypes_i++)
			{
				AutomaticConnectionToiletSettingUseType useType = existUseTypes[existUseTypes_i];
				controlBaseName = ((AutomaticConnectionToiletSettingUseType)useType).ToString().Substring(0, 1).ToLower() + ((AutomaticConnectionToiletSettingUseType)useType).ToString().Substring(1);
				valueBox = GetControl(controlBaseName + "BranchHeightValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					list.Add(valueBox, 0);
				}
				valueBox = GetControl(controlBaseName + "MainPipeSizeValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					list.Add(valueBox, 1);
				}
				valueBox = GetControl(controlBaseName + "EquipmentDistanceValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					list.Add(valueBox, 2);
				}
				valueBox = GetControl(controlBaseName + "TakeoutDistanceValueBox") as ValleLia.Forms.Controls.ValueBox;
				if (valueBox != null)
				{
					list.Add(valueBox, 3);
				}
			}
			list.Add(this.combineMainLineRangeValueBox, 4);
			list.Add(this.avoidMainLineOffsetValueBox, 4);
			list.Add(this.waterSupplyVerticalPipeTakeoutHeightValueBox, 5);
			list.Add(this.waterSupplyVerticalPipeTakeoutValveHeightValueBox, 5);
			list.Add(this.waterSupplyVerticalPipeTakeoutDistanceValueBox, 5);
			GC.KeepAlive(this);
		}
		#endregion

		#region GetValueHistoryKey member
		/// <summary>
		/// Builds the history key from the box's name with the use-type prefix and the ValueBox
		/// suffix removed, so waterSupplyBranchHeightValueBox gives BranchHeight. Boxes of
		/// different use types with the same suffix therefore share one history.
		/// </summary>
		public string GetValueHistoryKey(object sender)
		{
			ValleLia.Forms.Controls.ValueBox valueBox = sender as ValleLia.Forms.Controls.ValueBox;
			if (valueBox == null)
			{
				return "";
			}
			string keyBase = "";
			string controlBaseName = "";
			// Enum values are tested in declaration order and the first prefix match wins; the
			// None value is skipped because it belongs to no control.
			System.Collections.IEnumerator useType = typeof(AutomaticConnectionToiletSettingUseType).GetEnumValues().GetEnumerator();
			while(useType.MoveNext())
			{
				if ((AutomaticConnectionToiletSettingUseType)useType.Current == AutomaticConnectionToiletSettingUseType.None)
				{
					continue;
				}
				string cStr = ((AutomaticConnectionToiletSettingUseType)useType.Current).ToString();
				// waterSupplyVerticalPipeTakeoutDistanceValueBox also starts with waterSupply, so
				// it gives VerticalPipeTakeoutDistance.
				controlBaseName = cStr.ToLower()[0] + cStr.Substring(1);
				if (valueBox.Name.StartsWith(controlBaseName))
				{
					keyBase = valueBox.Name.Substring(controlBaseName.Length);
					int index = keyBase.IndexOf("ValueBox");
					if (index >= 0)
					{
						keyBase = keyBase.Substring(0, index);
					}
					break;
				}
			}
			// Names with no use-type prefix keep the whole name and get an uppercase first letter:
			// tolerateEquipmentDistanceValueBox gives TolerateEquipmentDistance.
			if (string.IsNullOrEmpty(keyBase))
			{
				keyBase = valueBox.Name;
				int index = keyBase.IndexOf("ValueBox");
				if (index >= 0)
				{
					keyBase = keyBase.Substring(0, index);
				}
				keyBase = keyBase.ToUpper()[0] + keyBase.Substring(1);
			}
			GC.KeepAlive(this);
			return keyBase;
		}
		#endregion

		#region Events
		private void InsulationSettingFlatButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.FlatButton flatButton = sender as ValleLia.Forms.Controls.FlatButton;
			if (flatButton != null)
			{
				AutomaticConnectionToiletSettingUseType useType = AutomaticConnectionToiletSettingUseType.None;
				string buttonNameEnd = "InsulationSettingFlatButton";
				int index = flatButton.Name.IndexOf(buttonNameEnd);
				if (index >= 0)
				{
					// Recovers the use type from the button name: for
					// hotWaterSupplyInsulationSettingFlatButton the suffix starts at 14, and "H"
					// plus the 13 characters after the first one gives HotWaterSupply. If the
					// suffix is missing, the use type stays None.
					useType = StringConvert.ToEnum<AutomaticConnectionToiletSettingUseType>(flatButton.Name.Substring(0, 1).ToUpper() + flatButton.Name.Substring(1, index - 1));
				}
				AutomaticConnectionToiletSettingInsulationDropDown insulationDropDown = new AutomaticConnectionToiletSettingInsulationDropDown();
				// The use type travels in Tag, so the close handler knows which dictionary entry
				// to update.
				insulationDropDown.Tag = useType;
				InsulationSetingItem insulationSetingItem = null;
				// Without an entry, the drop-down opens with its own defaults.
				if (this.insulationSetingItems.TryGetValue(useType, out insulationSetingItem))
				{
					insulationDropDown.IsInsulationByPurpose = insulationSetingItem.IsInsulationByPurpose;
					insulationDropDown.InsulationThickness = insulationSetingItem.InsulationThickness;
					insulationDropDown.IsInsulationVisible = insulationSetingItem.IsInsulationVisible;
				}
				insulationDropDown.DropDownClosed += new EventHandler(this.InsulationSetting_DropDownClosed);
				Size formSize = insulationDropDown.Size;
				Rectangle dropDownSourceRect = flatButton.Bounds;
				// The button's Bounds are relative to its parent; every insulation button sits on
				// tabPage1, so that page converts them to screen coordinates for placing the
				// drop-down next to the button.
				Rectangle screenRect = this.tabPage1.RectangleToScreen(dropDownSourceRect);
				Rectangle dropDownRect = ValleLia.Forms.ControlPaint.GetDropDownBounds(screenRect, formSize);
				insulationDropDown.Bounds = dropDownRect;
				insulationDropDown.Show(this);
			}
		}

		/// <summary>
		/// Enables or disables the insulation button that shares the check box's name prefix, e.g.
		/// ventInsulationCheckBox controls ventInsulationSettingFlatButton; e is never read, so
		/// SetSetting can pass null.
		/// </summary>
		private void InsulationCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			if (checkBox != null)
			{
				string buttonNameEnd = "InsulationCheckBox";
				int index = checkBox.Name.IndexOf(buttonNameEnd);
				if (index < 0)
				{
					GC.KeepAlive(this);
					return;
				}
				string controlBaseName = checkBox.Name.Substring(0, index);
				string buttonName = "InsulationSettingFlatButton";
				// Only tabPage1 is searched, which is where all insulation buttons are placed.
				Control[] controls = this.tabPage1.Controls.Find(controlBaseName + buttonName, true);
				for (int i = 0; i < controls.Length; i++)
				{
					FlatButton flatButton = controls[i] as FlatButton;
					if (flatButton != null)
					{
						flatButton.Enabled = checkBox.Checked;
					}
				}
				GC.KeepAlive(this);
			}
		}

		private void InsulationSetting_DropDownClosed(object sender, EventArgs e)
		{
			AutomaticConnectionToiletSettingInsulationDropDown insulationDropDown;
			InsulationSetingItem insulationSetingItem = null;
			insulationDropDown = (AutomaticConnectionToiletSettingInsulationDropDown)sender;
			AutomaticConnectionToiletSettingUseType useType = (AutomaticConnectionToiletSettingUseType)insulationDropDown.Tag;
			insulationSetingItem = null;
			// Only entries already created by SetSetting are updated; when there is no entry, the
			// values chosen in the drop-down are not kept.
			if (this.insulationSetingItems.TryGetValue(useType, out insulationSetingItem))
			{
				insulationSetingItem.IsInsulationByPurpose = insulationDropDown.IsInsulationByPurpose;
				insulationSetingItem.InsulationThickness = insulationDropDown.InsulationThickness;
				insulationSetingItem.IsInsulationVisible = insulationDropDown.IsInsulationVisible;
			}
			GC.KeepAlive(this);
		}

		private void ValueBox_ValueChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// SetSetting also calls this handler with a null e, which is never read.
		/// </summary>
		private void ValueBox_ValueEditEnd(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.ValueBox valueBox = sender as ValleLia.Forms.Controls.ValueBox;
			if (valueBox != null)
			{
				// An empty key means the sender is not a value box, so nothing is recorded.
				string keyBase = this.GetValueHistoryKey(sender);
				if (string.IsNullOrEmpty(keyBase))
				{
					GC.KeepAlive(this);
					return;
				}
				string key = @"Cmd.AutomaticConnectionToiletSetting.ValueHistory." + keyBase;
				double number = valueBox.ValueDouble;
				// The value is stored as text in the current culture's number format, under the
				// same key that ValueBox_DropDown opens.
				DropDownFormPinList.AddParameter(key, number.ToString());
				GC.KeepAlive(this);
			}
		}

		private void ValueBox_DropDown(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.ValueBox valueBox = sender as ValleLia.Forms.Controls.ValueBox;
			if (valueBox != null)
			{
				string keyBase = this.GetValueHistoryKey(sender);
				if (string.IsNullOrEmpty(keyBase))
				{
					GC.KeepAlive(this);
					return;
				}
				// Remembered because the close callback receives only the text and not the box it
				// belongs to.
				this.editingValueBox = valueBox;
				StringCollection strings = new StringCollection();
				Rectangle rect = valueBox.BoxBounds;
				Point offset = new Point(0, 0);
				Point screenPoint = valueBox.PointToScreen(offset);
				// BoxBounds is offset by the box's screen origin, so the history list lines up
				// with the box on screen.
				rect.Offset(screenPoint);

				// Key には基本的に [Cmd] + [コマンド名] + [項目名] をつける
				DropDownFormPinList form = new DropDownFormPinList("Cmd.AutomaticConnectionToiletSetting.ValueHistory." + keyBase, strings);
				form.SetBounds(rect);
				form.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(this.ValueBox_DropDownHistoryClosed);
				form.Show(this);
			}
		}
		/// <summary>
		/// The editing box is cleared first, so a later close cannot write into it again; empty
		/// text leaves the box's value unchanged.
		/// </summary>
		private void ValueBox_DropDownHistoryClosed(string text, List<bool> checkes)
		{
			ValleLia.Forms.Controls.ValueBox valueBox = this.editingValueBox;
			this.editingValueBox = null;
			if (string.IsNullOrEmpty(text))
			{
				GC.KeepAlive(this);
				return;
			}
			valueBox.Value = text;
			GC.KeepAlive(this);
		}
		#endregion


	}
}
