/*
 * Keeps three editable text formats (text, number, measure) and one measure style for the unit
 * chart, moves them between local settings and the panel's controls, and writes them back.
 * ImportSettings fills the working fields, trying several key prefixes in turn, and then calls the
 * ListInit methods, which copy a chosen setting into the fields and push it into the combo boxes.
 * Control change events write edits back into the same fields, marking a setting Custom and
 * clearing its name when a value really changes. Preset menus, style dialogs and ExportSettings
 * all read and write those same fields. The edgeMarkInvalidateMode flag links ImportSettings and
 * ListInitMeasureStyle to the arrow combo's change handler, so that one programmatic arrow change
 * is ignored.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Fabricate {
	/// <summary>
	/// ユニット図のオプション
	/// </summary>
	public class OptionUnitChartPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey {
		/// <summary>スタイル設定ダイアログ</summary>
		private TextMeasureStyleDialog dlgStyle = null;

		/// <summary>文字フォーマット設定</summary>
		private TextFormatSettings textFormatSettings = null;

		/// <summary>寸法スタイル設定</summary>
		private MeasureStyleSettings measureStyleSettings = null;

		/// <summary>
		/// Working text format, edited in place by the first row of controls and handed by
		/// reference to the style dialog. transparenceText is the inverse of the dialog's
		/// Background flag.
		/// </summary>
		private TextFormatSetting formatText = new TextFormatSetting();
		private bool transparenceText = false;
		/// <summary>
		/// Read with a default of -1 when the key is missing. Every size-warning path treats any
		/// value other than 1 as needing the prompt, and only a Yes answer or the style dialog
		/// changes it.
		/// </summary>
		private double standardScaleText = 0;

		/// <summary>
		/// Same trio as the text fields, for the number row, which uses the second set of controls.
		/// </summary>
		private TextFormatSetting formatNumber = new TextFormatSetting();
		private bool transparenceNumber = false;
		private double standardScaleNumber = 0;

		/// <summary>
		/// Measure row: a text format plus a measure style, whose two arrow ends are driven
		/// together by comboBoxEdgeMark. billboardMeasure defaults to true on import.
		/// </summary>
		private TextFormatSetting formatMeasure = new TextFormatSetting();
		private MeasureStyleSetting styleMeasure = new MeasureStyleSetting();
		private bool transparenceMeasure = false;
		private bool billboardMeasure = false;
		private double standardScaleMeasure = 0;

		/// <summary>寸法スタイルの代入中は矢印の選択変更を無視する</summary>
		private bool edgeMarkInvalidateMode = false;

		#region コントロール

		private PictureBox pictureBox3;
		private Label label4;
		private PictureBox pictureBox1;
		private Label label1;
		private PictureBox pictureBox2;
		private Label label5;
		private Label label2;
		private FontComboBox comboBoxFamilyName;
		/// <summary>
		/// Shows the magnification as a percentage; the field stores it as a factor, so 80 on
		/// screen is 0.8 in formatText.Magnification.
		/// </summary>
		private ComboBoxWithHeadline comboBoxRatio;
		private ComboBoxWithHeadline comboBoxTextSize;
		private Label label3;
		private FontComboBox comboBoxFamilyName2;
		private ComboBoxWithHeadline comboBoxRatio2;
		private ComboBoxWithHeadline comboBoxTextSize2;
		private Label label6;
		private FontComboBox comboBoxFamilyName3;
		private ComboBoxWithHeadline comboBoxRatio3;
		private ComboBoxWithHeadline comboBoxTextSize3;
		private EdgeMarkComboBox comboBoxEdgeMark;
		private Label labelSizeName;
		/// <summary>
		/// One context menu serves all four dropdown buttons. It is cleared and refilled each time
		/// one of them opens it, and each item's Tag holds the preset that item applies.
		/// </summary>
		private ContextMenuStrip contextMenuStripSizeSet;
		private CommandSplitButton splitButtonEtc4;
		private FlatButton etcButton;
		private FlatButton dropDownButton;
		private FlatButton etcButton2;
		private FlatButton dropDownButton2;
		private FlatButton etcButton3;
		private FlatButton dropDownButton3;
		private IContainer components;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionUnitChartPanel() {
			// Must run first, because everything below fills or reads the controls it creates.
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			Text = "ユニット図";

			// Replaces the instances made by the field initializers; the constructed panel starts
			// from fresh default settings.
			formatText = new TextFormatSetting();
			formatNumber = new TextFormatSetting();
			formatMeasure = new TextFormatSetting();
			styleMeasure  = new MeasureStyleSetting();

			// The preset collections start empty. ImportSettings loads them, and UpdatePanel
			// overwrites them from the dialog; the dropdown menus list whatever they hold at click
			// time.
			textFormatSettings = new TextFormatSettings();
			measureStyleSettings = new MeasureStyleSettings();

			{
				// 倍率 Percent
				ValueList valueListRatio = Application.ValueLists["Percent"];
				// When a named value list is missing, the combos get no preset entries; the rest
				// of the setup is unaffected.
				if (valueListRatio != null) {
					comboBoxRatio.Items.AddRange(valueListRatio.GetValueArray());
					comboBoxRatio2.Items.AddRange(valueListRatio.GetValueArray());
					comboBoxRatio3.Items.AddRange(valueListRatio.GetValueArray());
				}

				// 文字高さ TextSizePaper
				ValueList valueListTextSizePaper = Application.ValueLists["TextSizePaper"];
				if (valueListTextSizePaper != null) {
					comboBoxTextSize.Items.AddRange(valueListTextSizePaper.GetValueArray());
					comboBoxTextSize2.Items.AddRange(valueListTextSizePaper.GetValueArray());
					comboBoxTextSize3.Items.AddRange(valueListTextSizePaper.GetValueArray());
				}
			}

			// Keeps the instance reachable until this point; the same call closes most methods
			// below.
			GC.KeepAlive(this);
		}
		#endregion

		#region オブジェクトの破棄

		/// <summary>
		/// オブジェクトを破棄する
		/// </summary>
		/// <param name="disposing">マネージオブジェクトの廃棄をするならば true</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			// The finally makes sure base.Dispose runs even if disposing the component container
			// throws.
			if (disposing) {
				try {
					DisposeManagedObjects();
				} finally {
					base.Dispose(true);
				}
			} else {
				// On the finalizer path only the base class is released; managed members are not
				// touched.
				base.Dispose(false);
			}
		}

		/// <summary>
		/// オブジェクトを破棄する
		/// </summary>
		private void DisposeManagedObjects() {
			// Delete object own
			IContainer localObject = this.components;
			if (localObject != null) {
#pragma warning disable CA1806
				// The container owns contextMenuStripSizeSet, which was created with
				// this.components, so the menu is released here.
				localObject.Dispose();
#pragma warning restore CA1806
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region コンポーネントの初期化

		/// <summary>
		/// コントロールを作成して配置する
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionUnitChartPanel));
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName2 = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatio2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName3 = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatio3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxEdgeMark = new ValleLia.Forms.Controls.EdgeMarkComboBox();
			this.labelSizeName = new System.Windows.Forms.Label();
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.splitButtonEtc4 = new ValleLia.Forms.Controls.CommandSplitButton();
			this.etcButton = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton3 = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButton3 = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox3
			// 
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboBoxFamilyName
			// 
			resources.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
			this.comboBoxFamilyName.Name = "comboBoxFamilyName";
			this.comboBoxFamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// comboBoxRatio
			// 
			resources.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
			this.comboBoxRatio.Name = "comboBoxRatio";
			this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio.TextChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
			// 
			// comboBoxTextSize
			// 
			resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
			this.comboBoxTextSize.Name = "comboBoxTextSize";
			this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize.TextChanged += new System.EventHandler(this.comboBoxTextSize_TextChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// comboBoxFamilyName2
			// 
			resources.ApplyResources(this.comboBoxFamilyName2, "comboBoxFamilyName2");
			this.comboBoxFamilyName2.Name = "comboBoxFamilyName2";
			this.comboBoxFamilyName2.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName2_SelectedIndexChanged);
			// 
			// comboBoxRatio2
			// 
			resources.ApplyResources(this.comboBoxRatio2, "comboBoxRatio2");
			this.comboBoxRatio2.Name = "comboBoxRatio2";
			this.comboBoxRatio2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio2.TextChanged += new System.EventHandler(this.comboBoxRatio2_TextChanged);
			// 
			// comboBoxTextSize2
			// 
			resources.ApplyResources(this.comboBoxTextSize2, "comboBoxTextSize2");
			this.comboBoxTextSize2.Name = "comboBoxTextSize2";
			this.comboBoxTextSize2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize2.TextChanged += new System.EventHandler(this.comboBoxTextSize2_TextChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// comboBoxFamilyName3
			// 
			resources.ApplyResources(this.comboBoxFamilyName3, "comboBoxFamilyName3");
			this.comboBoxFamilyName3.Name = "comboBoxFamilyName3";
			this.comboBoxFamilyName3.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName3_SelectedIndexChanged);
			// 
			// comboBoxRatio3
			// 
			resources.ApplyResources(this.comboBoxRatio3, "comboBoxRatio3");
			this.comboBoxRatio3.Name = "comboBoxRatio3";
			this.comboBoxRatio3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio3.TextChanged += new System.EventHandler(this.comboBoxRatio3_TextChanged);
			// 
			// comboBoxTextSize3
			// 
			resources.ApplyResources(this.comboBoxTextSize3, "comboBoxTextSize3");
			this.comboBoxTextSize3.Name = "comboBoxTextSize3";
			this.comboBoxTextSize3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize3.TextChanged += new System.EventHandler(this.comboBoxTextSize3_TextChanged);
			// 
			// comboBoxEdgeMark
			// 
			resources.ApplyResources(this.comboBoxEdgeMark, "comboBoxEdgeMark");
			this.comboBoxEdgeMark.Name = "comboBoxEdgeMark";
			this.comboBoxEdgeMark.Reverse = false;
			this.comboBoxEdgeMark.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdgeMark_SelectedIndexChanged);
			// 
			// labelSizeName
			// 
			resources.ApplyResources(this.labelSizeName, "labelSizeName");
			this.labelSizeName.Name = "labelSizeName";
			// 
			// contextMenuStripSizeSet
			// 
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			// 
			// splitButtonEtc4
			// 
			resources.ApplyResources(this.splitButtonEtc4, "splitButtonEtc4");
			this.splitButtonEtc4.ButtonImageKey = "MeasureStyleDetail";
			this.splitButtonEtc4.DropDownStyle = ValleLia.Forms.Controls.CommandSplitButton.DropDownStyleFlags.DropDownMenu;
			this.splitButtonEtc4.FlatStyle = false;
			this.splitButtonEtc4.HelpTopic = null;
			this.splitButtonEtc4.Name = "splitButtonEtc4";
			this.splitButtonEtc4.ShowImage = true;
			this.splitButtonEtc4.ShowText = false;
			this.splitButtonEtc4.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Right;
			this.splitButtonEtc4.VerticalSplitSize = 22;
			this.splitButtonEtc4.DropDownButtonClick += new System.EventHandler(this.splitButtonEtc4_DropDownButtonClick);
			this.splitButtonEtc4.ButtonClick += new System.EventHandler(this.splitButtonEtc4_ButtonClick);
			// 
			// etcButton
			// 
			resources.ApplyResources(this.etcButton, "etcButton");
			this.etcButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.etcButton.ButtonImageKey = "TextFormatDetail";
			this.etcButton.FlatStyle = false;
			this.etcButton.Name = "etcButton";
			this.etcButton.ShowImage = true;
			this.etcButton.ShowText = false;
			this.etcButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// dropDownButton
			// 
			resources.ApplyResources(this.dropDownButton, "dropDownButton");
			this.dropDownButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// etcButton2
			// 
			resources.ApplyResources(this.etcButton2, "etcButton2");
			this.etcButton2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.etcButton2.ButtonImageKey = "TextFormatDetail";
			this.etcButton2.FlatStyle = false;
			this.etcButton2.Name = "etcButton2";
			this.etcButton2.ShowImage = true;
			this.etcButton2.ShowText = false;
			this.etcButton2.ButtonClick += new System.EventHandler(this.splitButtonEtc2_ButtonClick);
			// 
			// dropDownButton2
			// 
			resources.ApplyResources(this.dropDownButton2, "dropDownButton2");
			this.dropDownButton2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dropDownButton2.DropDownButton = true;
			this.dropDownButton2.FlatStyle = false;
			this.dropDownButton2.Name = "dropDownButton2";
			this.dropDownButton2.ShowText = false;
			this.dropDownButton2.ButtonClick += new System.EventHandler(this.splitButtonEtc2_DropDownButtonClick);
			// 
			// etcButton3
			// 
			resources.ApplyResources(this.etcButton3, "etcButton3");
			this.etcButton3.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.etcButton3.ButtonImageKey = "TextFormatDetail";
			this.etcButton3.FlatStyle = false;
			this.etcButton3.Name = "etcButton3";
			this.etcButton3.ShowImage = true;
			this.etcButton3.ShowText = false;
			this.etcButton3.ButtonClick += new System.EventHandler(this.splitButtonEtc3_ButtonClick);
			// 
			// dropDownButton3
			// 
			resources.ApplyResources(this.dropDownButton3, "dropDownButton3");
			this.dropDownButton3.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dropDownButton3.DropDownButton = true;
			this.dropDownButton3.FlatStyle = false;
			this.dropDownButton3.Name = "dropDownButton3";
			this.dropDownButton3.ShowText = false;
			this.dropDownButton3.ButtonClick += new System.EventHandler(this.splitButtonEtc3_DropDownButtonClick);
			// 
			// OptionUnitChartPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.etcButton3);
			this.Controls.Add(this.dropDownButton3);
			this.Controls.Add(this.etcButton2);
			this.Controls.Add(this.dropDownButton2);
			this.Controls.Add(this.etcButton);
			this.Controls.Add(this.dropDownButton);
			this.Controls.Add(this.splitButtonEtc4);
			this.Controls.Add(this.comboBoxEdgeMark);
			this.Controls.Add(this.labelSizeName);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.comboBoxFamilyName3);
			this.Controls.Add(this.comboBoxRatio3);
			this.Controls.Add(this.comboBoxTextSize3);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBoxFamilyName2);
			this.Controls.Add(this.comboBoxRatio2);
			this.Controls.Add(this.comboBoxTextSize2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboBoxFamilyName);
			this.Controls.Add(this.comboBoxTextSize);
			this.Controls.Add(this.comboBoxRatio);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.label4);
			this.Name = "OptionUnitChartPanel";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region ILocalSettingsPanel メンバ

		/// <summary>
		/// ローカル設定パネル, ILocalSettingsPanel インターフェースのメンバ
		/// 
		/// 設定ファイルから、設定を読み込む。
		/// </summary>
		/// <param name="data">設定データ</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// 環境設定
			textFormatSettings.Load(data.LocalSettings);
			// Presets are loaded first; the legacy measure branch below searches the text format
			// presets by name.
			measureStyleSettings.Load(data.LocalSettings);
			// Global drawing flags are read with fallbacks: transparency off, scales -1, billboard
			// on.
			transparenceText = data.LocalSettings.GetBoolean("StaticSettings.Drawing.TextTransparence", false);
			transparenceNumber = data.LocalSettings.GetBoolean("StaticSettings.Drawing.NumberTransparence", false);
			transparenceMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.MeasureTransparence", false);
			standardScaleText = data.LocalSettings.GetDouble("StaticSettings.Drawing.TextStandardScale", -1);
			standardScaleNumber = data.LocalSettings.GetDouble("StaticSettings.Drawing.NumberStandardScale", -1);
			standardScaleMeasure = data.LocalSettings.GetDouble("StaticSettings.Drawing.MeasureStandardScale", -1);
			billboardMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.MeasureBillboard", true);

			// When no panel-specific text format is stored, the default preset index is read and
			// that numbered entry is loaded; for example, index 2 gives the prefix
			// "Default.TextFormatSettings.2.".
			if (!formatText.Load("Cmd.UnitChart.Text.", data.LocalSettings)) {
				int number = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				formatText.Load("Default.TextFormatSettings." + number + ".", data.LocalSettings);
			}
			// The number format falls back through the same RouteInfomation index as the text
			// format.
			if (!formatNumber.Load("Cmd.UnitChart.Number.", data.LocalSettings)) {
				int number = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				formatNumber.Load("Default.TextFormatSettings." + number + ".", data.LocalSettings);
			}
			// The measure settings are tried in three steps: first the split "Style." and
			// "Format." keys that ExportSettings writes; then the older "Cmd.UnitChart.Measure."
			// prefix, which supplies only a style; then the default indices for both style and
			// format.
			if (!styleMeasure.Load("Cmd.UnitChart.Measure.Style.", data.LocalSettings)) {
				// Neither stored form exists, so style and format both come from their separate
				// default indices.
				if (!styleMeasure.Load("Cmd.UnitChart.Measure.", data.LocalSettings)) {
					int number = data.LocalSettings.GetInt32("Default.MeasureStyleSettings.Index.Measure", 0);
					styleMeasure.Load("Default.MeasureStyleSettings." + number + ".", data.LocalSettings);
					number = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
					formatMeasure.Load("Default.TextFormatSettings." + number + ".", data.LocalSettings);
				} else {
					// The style came from the older prefix, so its format is found by matching
					// FormatName against a freshly loaded copy of the presets. formatMeasure
					// copies from that copy, not from textFormatSettings.
					int textFormatCount = textFormatSettings.Count;
					TextFormatSettings textFormatSettings2 = new TextFormatSettings();
					textFormatSettings2.Load(data.LocalSettings);

					bool found = false;
					for (int i = 0; i < textFormatCount; ++i) {
						TextFormatSetting textFormatSetting = textFormatSettings2[i];
						// The first preset whose name matches wins; later duplicates are ignored.
						if (textFormatSetting.FormatName == styleMeasure.FormatName) {
							formatMeasure.Copy(textFormatSetting);
							found = true;
							break;
						}
					}
					// No preset carries the style's format name, so the default measure format
					// index is used.
					if (!found) {
						int number = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
						formatMeasure.Load("Default.TextFormatSettings." + number + ".", data.LocalSettings);
					}
				}
			} else {
				// The style was found under the new key; the format is read from its own key and
				// falls back to the default measure index.
				if (!formatMeasure.Load("Cmd.UnitChart.Measure.Format.", data.LocalSettings)) {
					int number = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
					formatMeasure.Load("Default.TextFormatSettings." + number + ".", data.LocalSettings);
				}
			}
			// テキストと数値のサイズのドロップダウンメニュー
			edgeMarkInvalidateMode = comboBoxEdgeMark.SelectedEdgeMarkName != styleMeasure.ArrowType1;
			// Arrow-combo change events are suppressed before the combos are refilled, when the
			// shown arrow differs from the loaded one.
			// ListInitMeasureStyle then writes the loaded arrow into comboBoxEdgeMark, and that
			// one change must not mark the loaded style as custom.
			ListInitText(formatText);
			// Each field is passed into its own ListInit method, so the Copy is a no-op and the
			// real work is pushing the values into the controls. The measure style goes last, so
			// its arrow write is the change that the flag set above suppresses.
			ListInitNumber(formatNumber);
			ListInitMeasureFormat(formatMeasure);
			ListInitMeasureStyle(styleMeasure);
		}

		/// <summary>
		/// ローカル設定パネル, ILocalSettingsPanel インターフェースのメンバ
		/// 
		/// 設定ファイルへ、設定を書く。
		/// 作図設定の保存ボタンから呼び出される
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="status">ローカル設定の状態</param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// 環境設定
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.TextTransparence", transparenceText);
			// Writes back the same global keys ImportSettings read, including the -1 scale when
			// nothing changed it.
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.NumberTransparence", transparenceNumber);
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.MeasureTransparence", transparenceMeasure);
			data.LocalSettings.set_Double("StaticSettings.Drawing.TextStandardScale", standardScaleText);
			data.LocalSettings.set_Double("StaticSettings.Drawing.NumberStandardScale", standardScaleNumber);
			data.LocalSettings.set_Double("StaticSettings.Drawing.MeasureStandardScale", standardScaleMeasure);
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.MeasureBillboard", billboardMeasure);

			// Each field is copied to a local and checked for null before saving under its own
			// prefix.
			TextFormatSetting formatText = this.formatText;
			if (formatText != null) {
				formatText.Save("Cmd.UnitChart.Text.", data.LocalSettings);
			}
			TextFormatSetting formatNumber = this.formatNumber;
			if (formatNumber != null) {
				formatNumber.Save("Cmd.UnitChart.Number.", data.LocalSettings);
			}
			TextFormatSetting formatMeasure = this.formatMeasure;
			if (formatMeasure != null) {
				// Format and style go under separate "Format." and "Style." prefixes. On the next
				// import the first attempt succeeds, so the older single-prefix path is reached
				// only for settings this method has not saved.
				formatMeasure.Save("Cmd.UnitChart.Measure.Format.", data.LocalSettings);
			}
			MeasureStyleSetting styleMeasure = this.styleMeasure;
			if (styleMeasure != null) {
				styleMeasure.Save("Cmd.UnitChart.Measure.Style.", data.LocalSettings);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ローカル設定パネル, ILocalSettingsPanel インターフェースのメンバ
		/// 
		/// 設定ダイアログの状態に合わせて、パネルを更新する。
		/// 
		/// </summary>
		/// <param name="dialog">設定ダイアログ</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) {
			// Refreshes the panel's preset lists from the settings dialog. A null from the dialog
			// leaves the previous list in place. The working formats are not changed.
			TextFormatSettings textFormatSettings = dialog.GetTextFormatSettings();
			if (textFormatSettings != null) {
				this.textFormatSettings.Copy(textFormatSettings);
			}
			MeasureStyleSettings measureStyleSettings = dialog.GetMeasureStyleSettings();
			if (measureStyleSettings != null) {
				this.measureStyleSettings.Copy(measureStyleSettings);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ローカル設定パネル, ILocalSettingsPanel インターフェースのメンバ
		/// 
		/// アクションメッセージを受け取ったときに起動する。
		/// </summary>
		/// <param name="args">引数</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {
		}

		/// <summary>
		/// IMoveFocusByEnterKey インターフェースのメンバ
		/// 
		/// Enter を押した時にフォーカスを移動させるコントロールを順番に追加する
		/// </summary>
		/// <param name="list"></param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			// 文字高さ
			list.Add(comboBoxTextSize, 0);
			// Group 0 holds the three size boxes and group 1 the three ratio boxes; within a group
			// the order of adding is the Enter order.
			list.Add(comboBoxTextSize2, 0);
			list.Add(comboBoxTextSize3, 0);

			// 倍率
			list.Add(comboBoxRatio, 1);
			list.Add(comboBoxRatio2, 1);
			list.Add(comboBoxRatio3, 1);
			GC.KeepAlive(this);
		}

		#endregion

		#region メソッド

		/// <summary>
		/// テキストフォーマット
		/// </summary>
		/// <param name="settingSel">選択したフォーマット、null の時は未選択</param>
		protected void ListInitText(TextFormatSetting settingSel) {
			// 選択されていれば選択
			if (settingSel != null) {
				// A null argument (for example, a menu item with no Tag) keeps the current format
				// and only refreshes the controls. Copy fills the existing instance, so the field
				// keeps its identity.
				formatText.Copy(settingSel);
			}

			// サイズと倍率の設定
			comboBoxFamilyName.FamilyName = formatText.FamilyName;
			comboBoxTextSize.ValueDouble = formatText.TextSize;
			// The factor becomes a percentage for display; 1.25 shows as 125. If setting a control
			// raises its change event, the handler finds the field already holding that value.
			comboBoxRatio.ValueDouble = formatText.Magnification * 100.0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// テキストフォーマット
		/// </summary>
		/// <param name="settingSel">選択したフォーマット、null の時は未選択</param>
		protected void ListInitNumber(TextFormatSetting settingSel) {
			// 選択されていれば選択
			if (settingSel != null) {
				formatNumber.Copy(settingSel);
			}

			// サイズと倍率の設定
			comboBoxFamilyName2.FamilyName = formatNumber.FamilyName;
			comboBoxTextSize2.ValueDouble = formatNumber.TextSize;
			comboBoxRatio2.ValueDouble = formatNumber.Magnification * 100.0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 寸法テキストフォーマット
		/// </summary>
		/// <param name="settingSel">選択したフォーマット、null の時は未選択</param>
		protected void ListInitMeasureFormat(TextFormatSetting settingSel) {
			// 選択されていれば選択
			if (settingSel != null) {
				formatMeasure.Copy(settingSel);
			}

			// サイズと倍率の設定
			comboBoxFamilyName3.FamilyName = formatMeasure.FamilyName;
			comboBoxTextSize3.ValueDouble = formatMeasure.TextSize;
			comboBoxRatio3.ValueDouble = formatMeasure.Magnification * 100.0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 寸法スタイル
		/// </summary>
		/// <param name="settingSel">選択したスタイル、null の時は未選択</param>
		protected void ListInitMeasureStyle(MeasureStyleSetting settingSel) {
			// 選択されていれば選択
			if (settingSel != null) {
				// Checked before Copy, because afterwards both arrows would match. An empty combo
				// or a different arrow arms the flag, so the combo change at the end of this
				// method does not mark the style Custom.
				if (string.IsNullOrEmpty(comboBoxEdgeMark.SelectedEdgeMarkName)
					|| settingSel.ArrowType1 != styleMeasure.ArrowType1) {
					edgeMarkInvalidateMode = true;
				}
				styleMeasure.Copy(settingSel);
			}

			// Sets the arrow combo; its change handler then clears edgeMarkInvalidateMode.
			comboBoxEdgeMark.SelectedEdgeMarkName = styleMeasure.ArrowType1;
			GC.KeepAlive(this);
		}

		#endregion

		#region メニューのクリックイベント

		/// <summary>
		///	クリックイベント文字フォーマット
		/// </summary>
		/// <param name="sender">send</param>
		/// <param name="e">e</param>
		private void OnClickMenuStripSizeSetText(Object sender, EventArgs e) {
			// 選択したメニュー項目を取得する
			ToolStripItem toolStripItem = sender as ToolStripItem;
			// The item's Tag is a preset from the shared list. ListInitText copies it into
			// formatText, so later edits do not change the preset itself.
			if (toolStripItem != null) {
				// 選択したスタイルを初期化する
				ListInitText(toolStripItem.Tag as TextFormatSetting);

				// The check runs on the format after the preset is applied. For example, a preset
				// with TextSize 60 while standardScaleText is -1 triggers the prompt, and TextSize
				// 40 does not.
				if (formatText.TextSize >= 50 && standardScaleText != 1) { // 余裕を見て 50 以上のものだけ対処する
					if(!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false)) {
						// 縮尺を無視しますか？一度スタイル引数ダイアログボックスを開いて、状態を正常化してください
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						// Only a Yes answer sets the scale to 1; any other result leaves it
						// unchanged.
						if(Application.ModalDialog.Show(dlg)== DialogResult.Yes) {
							standardScaleText = 1;
						}
						// The parameter is written whatever the answer. It is shared by all six
						// prompt sites, so once it is set, none of them shows the dialog again.
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///	クリックイベント数値フォーマット
		/// </summary>
		/// <param name="sender">send</param>
		/// <param name="e">e</param>
		private void OnClickMenuStripSizeSetNumber(Object sender, EventArgs e) {
			// 選択したメニュー項目を取得する
			ToolStripItem toolStripItem = sender as ToolStripItem;
			if (toolStripItem != null) {
				// 選択したスタイルを初期化する
				ListInitNumber(toolStripItem.Tag as TextFormatSetting);

				// Same size-warning prompt as the text menu, applied to the number format and its
				// scale.
				if (formatNumber.TextSize >= 50 && standardScaleNumber != 1) { // 余裕を見て 50 以上のものだけ対処する
					if(!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false)) {
						// 縮尺を無視しますか？一度スタイル引数ダイアログボックスを開いて、状態を正常化してください
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						if(Application.ModalDialog.Show(dlg)== DialogResult.Yes) {
							standardScaleNumber = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///	クリックイベント寸法フォーマット
		/// </summary>
		/// <param name="sender">send</param>
		/// <param name="e">e</param>
		private void OnClickMenuStripSizeSetMeasure(Object sender, EventArgs e) {
			// 選択したメニュー項目を取得する
			ToolStripItem toolStripItem = sender as ToolStripItem;
			if(toolStripItem != null) {
				// 選択したスタイルを初期化する
				ListInitMeasureFormat(toolStripItem.Tag as TextFormatSetting);

				// Same prompt again, this time for the measure format and standardScaleMeasure.
				if (formatMeasure.TextSize >= 50 && standardScaleMeasure != 1) { // 余裕を見て 50 以上のものだけ対処する
					if(!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false)) {
						// 縮尺を無視しますか？一度スタイル引数ダイアログボックスを開いて、状態を正常化してください
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						if(Application.ModalDialog.Show(dlg)== DialogResult.Yes) {
							standardScaleMeasure = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///	クリックイベント寸法スタイル
		/// </summary>
		/// <param name="sender">send</param>
		/// <param name="e">e</param>
		private void OnClickMenuStripStyleSetMeasure(Object sender, EventArgs e) {
			// 選択したメニュー項目を取得する
			ToolStripItem toolStripItem = sender as ToolStripItem;
			// Applies the chosen style preset. ListInitMeasureStyle arms the arrow flag when the
			// preset's arrow differs from the current one.
			if (toolStripItem != null) {
				// 選択したスタイルを初期化する
				ListInitMeasureStyle(toolStripItem.Tag as MeasureStyleSetting);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region イベント

		/// <summary>
		/// 文字のフォント名選択
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxFamilyName_SelectedIndexChanged(object sender, EventArgs e) {
			// Compared before assigning. A real change detaches the format from its preset by
			// setting Custom and clearing FormatName; reselecting the same font leaves the preset
			// name intact.
			if (formatText.FamilyName != comboBoxFamilyName.FamilyName) {
				formatText.Custom = true;
				formatText.FormatName = "";
			}
			formatText.FamilyName = comboBoxFamilyName.FamilyName;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 文字の高さを入力
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxTextSize_TextChanged(object sender, EventArgs e) {
			// The prompt can appear only when the typed size actually differs from the stored one,
			// so pushing values in through ListInitText never triggers it.
			if (formatText.TextSize != comboBoxTextSize.ValueDouble) {
				formatText.Custom = true;
				formatText.FormatName = "";
				if (comboBoxTextSize.ValueDouble >= 50 && standardScaleText != 1) { // 余裕を見て 50 以上のものだけ対処する
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false)) {
						// 縮尺を無視しますか？一度スタイル引数ダイアログボックスを開いて、状態を正常化してください
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dlg) == DialogResult.Yes) {
							standardScaleText = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
			// Assigned whether or not the prompt was shown or answered.
			formatText.TextSize = comboBoxTextSize.ValueDouble;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 倍率入力
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxRatio_TextChanged(object sender, EventArgs e) {
			// The percentage is converted to a factor before comparing; 120 in the box compares
			// against 1.2.
			if (formatText.Magnification != comboBoxRatio.ValueDouble * 0.01) {
				formatText.Custom = true;
				formatText.FormatName = "";
			}
			formatText.Magnification = comboBoxRatio.ValueDouble * 0.01;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図ボタンのクリックイベント文字
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc_ButtonClick(object sender, EventArgs e) {
			// スタイル設定ダイアログを開く
			TextMeasureStyleDialog dlg = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Text);
			// The dialog's own size and the button's screen rectangle are used to place it as a
			// dropdown under etcButton.
			Size size = dlg.Size;
			Rectangle rect = etcButton. Bounds;
			Rectangle formBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect), size);
			// dlgStyle refers to the dialog only while it is shown and is set back to null after
			// it closes.
			dlgStyle = dlg;
			dlgStyle.Bounds = formBounds;// ここでもサイズを指定した方がもっとよいのだが
			dlgStyle.TabPageIndex = 0;
			// The working format object itself is handed to the dialog. On OK, ListInitText copies
			// the dialog's Format back and refreshes the controls.
			dlgStyle.Format = formatText;
			// Background is the inverse of transparency, both when sent in and when read back.
			dlgStyle.Background = !transparenceText;
			dlgStyle.StandardScale = standardScaleText;

			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK) {
				ListInitText(dlgStyle.Format);
				transparenceText = !dlgStyle.Background;
				standardScaleText = dlgStyle.StandardScale;
			}

			// Cleared after both OK and cancel; on cancel, the transparency and scale fields keep
			// their old values.
			dlgStyle = null;
		}

		/// <summary>
		/// 作図ボタンのドロップダウンが押された処理文字
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc_DropDownButtonClick(object sender, EventArgs e) {
			// 表示しているドロップダウンメニューを削除する
			contextMenuStripSizeSet.Items.Clear();

			// 格納している分ドロップダウンメニューを作成する
			int count = textFormatSettings.Count;
			// The menu is rebuilt from the current text presets. Each new item is the last one in
			// the collection, so Count - 1 finds it and its Tag is set to the preset.
			for (int i = 0; i < count; ++i) {
				TextFormatSetting textFormatSetting = textFormatSettings[i];
				contextMenuStripSizeSet.Items.Add(textFormatSetting.FormatName, null, OnClickMenuStripSizeSetText);
				int number = contextMenuStripSizeSet.Items.Count - 1;
				contextMenuStripSizeSet.Items[number].Tag = textFormatSetting;
			}

			// 表示位置とサイズを変えて開く
			contextMenuStripSizeSet.Show(dropDownButton, 0, this.dropDownButton.Height);
			// The menu opens just below dropDownButton, left-aligned to it.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 数値のフォント名選択
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxFamilyName2_SelectedIndexChanged(object sender, EventArgs e) {
			// Number row counterpart of the text font handler: a real change marks the format
			// Custom and clears its name.
			if (formatNumber.FamilyName != comboBoxFamilyName2.FamilyName) {
				formatNumber.Custom = true;
				formatNumber.FormatName = "";
			}
			formatNumber.FamilyName = comboBoxFamilyName2.FamilyName;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 数値の高さを入力
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxTextSize2_TextChanged(object sender, EventArgs e) {
			// Number height; the warning prompt checks standardScaleNumber and appears only for a
			// real change of 50 or more.
			if (formatNumber.TextSize != comboBoxTextSize2.ValueDouble) {
				formatNumber.Custom = true;
				formatNumber.FormatName = "";
				if (comboBoxTextSize2.ValueDouble >= 50 && standardScaleNumber != 1) { // 余裕を見て 50 以上のものだけ対処する
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false)) {
						// 縮尺を無視しますか？一度スタイル引数ダイアログボックスを開いて、状態を正常化してください
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dlg) == DialogResult.Yes) {
							standardScaleNumber = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
			// Assigned whether or not the prompt was shown or answered.
			formatNumber.TextSize = comboBoxTextSize2.ValueDouble;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 数値の倍率入力
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxRatio2_TextChanged(object sender, EventArgs e) {
			// Number ratio; the percentage becomes a factor, so 75 in the box gives 0.75.
			if (formatNumber.Magnification != comboBoxRatio2.ValueDouble * 0.01) {
				formatNumber.Custom = true;
				formatNumber.FormatName = "";
			}
			formatNumber.Magnification = comboBoxRatio2.ValueDouble * 0.01;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図ボタンのクリックイベント数値
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc2_ButtonClick(object sender, EventArgs e) {
			// スタイル設定ダイアログを開く
			TextMeasureStyleDialog dlg = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Text);
			// Opens the text-type style dialog, anchored under etcButton2, for the number format.
			Size size = dlg.Size;
			Rectangle rect = etcButton2.Bounds;
			Rectangle formBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect), size);
			dlgStyle = dlg;
			dlgStyle.Bounds = formBounds;// ここでもサイズを指定した方がもっとよいのだが
			dlgStyle.TabPageIndex = 0;
			dlgStyle.Format = formatNumber;
			dlgStyle.Background = !transparenceNumber;
			dlgStyle.StandardScale = standardScaleNumber;

			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK) {
				// On OK, the dialog's format, background and scale replace the number row's
				// fields.
				ListInitNumber(dlgStyle.Format);
				transparenceNumber = !dlgStyle.Background;
				standardScaleNumber = dlgStyle.StandardScale;
			}

			// Cleared after both OK and cancel.
			dlgStyle = null;
		}

		/// <summary>
		/// 作図ボタンのドロップダウンが押された処理数値
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc2_DropDownButtonClick(object sender, EventArgs e) {
			// 表示しているドロップダウンメニューを削除する
			contextMenuStripSizeSet.Items.Clear();

			// 格納している分ドロップダウンメニューを作成する
			int count = textFormatSettings.Count;
			// The number menu lists the same text format presets, but its items call the number
			// handler.
			for (int i = 0; i < count; ++i) {
				TextFormatSetting textFormatSetting = textFormatSettings[i];
				contextMenuStripSizeSet.Items.Add(textFormatSetting.FormatName, null, OnClickMenuStripSizeSetNumber);
				int number = contextMenuStripSizeSet.Items.Count - 1;
				contextMenuStripSizeSet.Items[number].Tag = textFormatSetting;
			}

			// 表示位置とサイズを変えて開く
			contextMenuStripSizeSet.Show(dropDownButton2, 0, this.dropDownButton2.Height);
			// The menu opens below dropDownButton2.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 寸法のフォント名選択
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxFamilyName3_SelectedIndexChanged(object sender, EventArgs e) {
			// Measure text font: the same compare, mark Custom and assign steps as the other rows.
			if (formatMeasure.FamilyName != comboBoxFamilyName3.FamilyName) {
				formatMeasure.Custom = true;
				formatMeasure.FormatName = "";
			}
			formatMeasure.FamilyName = comboBoxFamilyName3.FamilyName;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 寸法の高さを入力
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxTextSize3_TextChanged(object sender, EventArgs e) {
			// Measure text height; the prompt checks standardScaleMeasure.
			if (formatMeasure.TextSize != comboBoxTextSize3.ValueDouble) {
				formatMeasure.Custom = true;
				formatMeasure.FormatName = "";
				if (comboBoxTextSize3.ValueDouble >= 50 && standardScaleMeasure != 1) { // 余裕を見て 50 以上のものだけ対処する
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false)) {
						// 縮尺を無視しますか？一度スタイル引数ダイアログボックスを開いて、状態を正常化してください
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dlg) == DialogResult.Yes) {
							standardScaleMeasure = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
			// Assigned whether or not the prompt was shown or answered.
			formatMeasure.TextSize = comboBoxTextSize3.ValueDouble;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 寸法の倍率入力
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxRatio3_TextChanged(object sender, EventArgs e) {
			// Measure ratio; the percentage becomes a factor, so 100 in the box gives 1.0.
			if (formatMeasure.Magnification != comboBoxRatio3.ValueDouble * 0.01) {
				formatMeasure.Custom = true;
				formatMeasure.FormatName = "";
			}
			formatMeasure.Magnification = comboBoxRatio3.ValueDouble * 0.01;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図ボタンのクリックイベント寸法
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc3_ButtonClick(object sender, EventArgs e) {
			// スタイル設定ダイアログを開く
			TextMeasureStyleDialog dlg = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Measure);
			// The measure-type dialog receives both the format and the style, plus the billboard,
			// background and scale values.
			Size size = dlg.Size;
			Rectangle rect = etcButton3.Bounds;
			Rectangle formBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect), size);
			dlgStyle = dlg;
			dlgStyle.Bounds = formBounds;// ここでもサイズを指定した方がもっとよいのだが
			// Tab 0 opens the dialog on its first page; splitButtonEtc4 opens the same dialog type
			// on tab 1.
			dlgStyle.TabPageIndex = 0;
			dlgStyle.Format = formatMeasure;
			dlgStyle.MeasureStyle = styleMeasure;
			dlgStyle.StandardScale = standardScaleMeasure;
			dlgStyle.Billboard = billboardMeasure;
			dlgStyle.Background = !transparenceMeasure;

			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK) {
				// The format is applied before the style, and the style step may arm the arrow
				// flag for the combo change that follows.
				ListInitMeasureFormat(dlgStyle.Format);
				ListInitMeasureStyle(dlgStyle.MeasureStyle);
				billboardMeasure = dlgStyle.Billboard;
				transparenceMeasure = !dlgStyle.Background;
				standardScaleMeasure = dlgStyle.StandardScale;
			}
			// Cleared after both OK and cancel.
			dlgStyle = null;
		}

		/// <summary>
		/// 作図ボタンのドロップダウンが押された処理寸法
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc3_DropDownButtonClick(object sender, EventArgs e) {
			// 表示しているドロップダウンメニューを削除する
			contextMenuStripSizeSet.Items.Clear();

			// 格納している分ドロップダウンメニューを作成する
			int count = textFormatSettings.Count;
			// The measure format menu also lists the text format presets; only the click handler
			// differs.
			for (int i = 0; i < count; ++i) {
				TextFormatSetting textFormatSetting = textFormatSettings[i];
				contextMenuStripSizeSet.Items.Add(textFormatSetting.FormatName, null, OnClickMenuStripSizeSetMeasure);
				int number = contextMenuStripSizeSet.Items.Count - 1;
				contextMenuStripSizeSet.Items[number].Tag = textFormatSetting;
			}

			// 表示位置とサイズを変えて開く
			contextMenuStripSizeSet.Show(dropDownButton3, 0, this.dropDownButton3.Height);
			// The menu opens below dropDownButton3.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図ボタンのクリックイベント寸法スタイル
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc4_ButtonClick(object sender, EventArgs e) {
			// スタイル設定ダイアログを開く
			TextMeasureStyleDialog dlg = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Measure);
			Size size = dlg.Size;
			Rectangle rect = splitButtonEtc4.Bounds;
			Rectangle formBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect), size);
			dlgStyle = dlg;
			dlgStyle.Bounds = formBounds;// ここでもサイズを指定した方がもっとよいのだが
			// Same dialog as the measure format button, opened on its second page and applying the
			// same results on OK.
			dlgStyle.TabPageIndex = 1;
			dlgStyle.Format = formatMeasure;
			dlgStyle.MeasureStyle = styleMeasure;
			dlgStyle.StandardScale = standardScaleMeasure;
			dlgStyle.Billboard = billboardMeasure;
			dlgStyle.Background = !transparenceMeasure;

			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK) {
				ListInitMeasureFormat(dlgStyle.Format);
				ListInitMeasureStyle(dlgStyle.MeasureStyle);
				billboardMeasure = dlgStyle.Billboard;
				transparenceMeasure = !dlgStyle.Background;
				standardScaleMeasure = dlgStyle.StandardScale;
			}
			// Cleared after both OK and cancel.
			dlgStyle = null;
		}

		/// <summary>
		/// 作図ボタンのドロップダウンが押された処理寸法スタイル
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void splitButtonEtc4_DropDownButtonClick(object sender, EventArgs e) {
			// 表示しているドロップダウンメニューを削除する
			contextMenuStripSizeSet.Items.Clear();

			// 格納している分ドロップダウンメニューを作成する
			int count = measureStyleSettings.Count;
			// This menu lists the measure style presets by StyleName instead of the text formats.
			for (int i = 0; i < count; ++i) {
				MeasureStyleSetting measureStyleSetting = measureStyleSettings[i];
				contextMenuStripSizeSet.Items.Add(measureStyleSetting.StyleName, null, OnClickMenuStripStyleSetMeasure);
				int number = contextMenuStripSizeSet.Items.Count - 1;
				contextMenuStripSizeSet.Items[number].Tag = measureStyleSetting;
			}

			// 表示位置とサイズを変えて開く
			contextMenuStripSizeSet.Show(splitButtonEtc4, 0, this.splitButtonEtc4.Height);
			// The menu opens below splitButtonEtc4.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 矢印の記号の選択
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void comboBoxEdgeMark_SelectedIndexChanged(object sender, EventArgs e) {
			// スタイルによる代入中は選択の変更を反映しない
			if(!edgeMarkInvalidateMode) {
				// Either end differing counts as a change. For example, with the first end equal
				// to the selection and the second end different, the style still becomes Custom,
				// and both ends are then set to the selection.
				if(styleMeasure.ArrowType1 != comboBoxEdgeMark.SelectedEdgeMarkName
					|| styleMeasure.ArrowType2 != comboBoxEdgeMark.SelectedEdgeMarkName) {
					
					styleMeasure.Custom = true;
					styleMeasure.StyleName = "";
				}
				styleMeasure.ArrowType1 = comboBoxEdgeMark.SelectedEdgeMarkName;
				styleMeasure.ArrowType2 = comboBoxEdgeMark.SelectedEdgeMarkName;
			}
			// Cleared after every event, so an armed flag suppresses exactly one selection change.
			edgeMarkInvalidateMode = false;
		}
		#endregion
	}
}
