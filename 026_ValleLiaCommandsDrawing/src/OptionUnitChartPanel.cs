/*
 * Keeps the unit chart command's text, number and measure text formats, plus one measure style, in
 * private fields, and lets the user edit them through combo boxes, detail dialogs and preset
 * menus. ImportSettings reads the fields from LocalSettings, falling back to default presets when
 * nothing is saved, then pushes them into the controls through the ListInit methods. Control
 * events write each edit back into the matching field and mark it custom, and ExportSettings
 * writes the fields back under "Cmd.UnitChart." keys. UpdatePanel refreshes the preset lists that
 * fill the drop-down menus. edgeMarkInvalidateMode lets one edge mark selection event pass without
 * changing styleMeasure after a programmatic update.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// OptionUnitChartPanel の概要の説明です。
	/// </summary>
	public class OptionUnitChartPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private Label label5;
		private Label label2;
		private FontComboBox comboBoxFamilyName;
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
		private ContextMenuStrip contextMenuStripSizeSet;
		private CommandSplitButton splitButtonEtc4;
		private FlatButton etcButton;
		private FlatButton dropDownButton;
		private FlatButton etcButton2;
		private FlatButton dropDownButton2;
		private FlatButton etcButton3;
		private FlatButton dropDownButton3;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the detail dialog only while a button handler is showing it; every handler sets it
		/// back to null afterwards.
		/// </summary>
		private TextMeasureStyleDialog dlgStyle;
		/// <summary>
		/// Named text format presets, loaded in ImportSettings and replaced by UpdatePanel; the
		/// three text drop-down menus are built from this list each time they open.
		/// </summary>
		private TextFormatSettings textFormatSettings;
        /// <summary>
        /// Named measure style presets, filled the same way; only splitButtonEtc4's drop-down menu
        /// lists them.
        /// </summary>
        private MeasureStyleSettings measureStyleSettings;

        /// <summary>
        /// Working copy of the text format: the first combo row edits it, and it is saved under
        /// "Cmd.UnitChart.Text.".
        /// </summary>
        private TextFormatSetting formatText = new TextFormatSetting();
		/// <summary>
		/// Stored as the inverse of the detail dialog's Background flag: true here means Background
		/// is false.
		/// </summary>
		private bool transparenceText;
		/// <summary>
		/// Read with a default of -1 when missing; any value other than 1 lets a text size of 50 or
		/// more trigger the scaling prompt.
		/// </summary>
		private double standardScaleText;

		/// <summary>
		/// Number group; it mirrors the text group field for field and is edited by the second
		/// combo row.
		/// </summary>
		private TextFormatSetting formatNumber = new TextFormatSetting();
		private bool transparenceNumber;
		private double standardScaleNumber;

		/// <summary>
		/// Measure group; the format and the style are saved under separate prefixes, and
		/// billboardMeasure defaults to true on import.
		/// </summary>
		private TextFormatSetting formatMeasure = new TextFormatSetting();
		private MeasureStyleSetting styleMeasure = new MeasureStyleSetting();
		private bool transparenceMeasure;
		private bool billboardMeasure;
		private double standardScaleMeasure;

		/// <summary>
		/// While true, the next comboBoxEdgeMark_SelectedIndexChanged leaves styleMeasure
		/// untouched, and that handler then resets the flag to false, so each raise covers exactly
		/// one event.
		/// </summary>
		private bool edgeMarkInvalidateMode;

		public OptionUnitChartPanel()
		{
			// この呼び出しは Windows フォーム デザイナで必要です。
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			Text="单元图";
			// Replaces the instances created by the field initializers, so each panel starts from
			// fresh default settings objects.
			this.formatText = new TextFormatSetting();
			this.formatNumber = new TextFormatSetting();
			this.formatMeasure = new TextFormatSetting();
			this.styleMeasure = new MeasureStyleSetting();
			this.textFormatSettings = new TextFormatSettings();
			this.measureStyleSettings = new MeasureStyleSettings();

			// 割合
			ValueList list = Application.ValueLists["Percent"];
			// If the "Percent" list is missing, the three ratio combos get no items but still
			// accept typed values.
			if( list != null ){
				this.comboBoxRatio.Items.AddRange( list.GetValueArray() );
				this.comboBoxRatio2.Items.AddRange( list.GetValueArray() );
				this.comboBoxRatio3.Items.AddRange( list.GetValueArray() );
			}
			// サイズ
			ValueList listSize = Application.ValueLists["TextSizePaper"];
			// The early return only skips filling the size combos, because nothing else follows in
			// the constructor.
			if( listSize == null )
			{
				return;
			}
			this.comboBoxTextSize.Items.AddRange( listSize.GetValueArray() );
			this.comboBoxTextSize2.Items.AddRange( listSize.GetValueArray() );
			this.comboBoxTextSize3.Items.AddRange( listSize.GetValueArray() );
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The components container also owns contextMenuStripSizeSet, which is created
				// with it in InitializeComponent, so disposing it releases the menu too.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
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
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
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
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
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
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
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
            this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Ratio;
            this.comboBoxRatio.TextChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
            // 
            // comboBoxTextSize
            // 
            resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
            this.comboBoxTextSize.Name = "comboBoxTextSize";
            this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Ratio;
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
            this.comboBoxRatio2.ValueType = ValleLia.Forms.Controls.ValueType.Ratio;
            this.comboBoxRatio2.TextChanged += new System.EventHandler(this.comboBoxRatio2_TextChanged);
            // 
            // comboBoxTextSize2
            // 
            resources.ApplyResources(this.comboBoxTextSize2, "comboBoxTextSize2");
            this.comboBoxTextSize2.Name = "comboBoxTextSize2";
            this.comboBoxTextSize2.ValueType = ValleLia.Forms.Controls.ValueType.Ratio;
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
            this.comboBoxRatio3.ValueType = ValleLia.Forms.Controls.ValueType.Ratio;
            this.comboBoxRatio3.TextChanged += new System.EventHandler(this.comboBoxRatio3_TextChanged);
            // 
            // comboBoxTextSize3
            // 
            resources.ApplyResources(this.comboBoxTextSize3, "comboBoxTextSize3");
            this.comboBoxTextSize3.Name = "comboBoxTextSize3";
            this.comboBoxTextSize3.ValueType = ValleLia.Forms.Controls.ValueType.Ratio;
            this.comboBoxTextSize3.TextChanged += new System.EventHandler(this.comboBoxTextSize3_TextChanged);
            // 
            // comboBoxEdgeMark
            // 
            resources.ApplyResources(this.comboBoxEdgeMark, "comboBoxEdgeMark");
            this.comboBoxEdgeMark.Name = "comboBoxEdgeMark";
            this.comboBoxEdgeMark.Reverse = false;
            this.comboBoxEdgeMark.SelectedEdgeMarkName = "";
            this.comboBoxEdgeMark.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdgeMark_SelectedIndexChanged);
            // 
            // labelSizeName
            // 
            resources.ApplyResources(this.labelSizeName, "labelSizeName");
            this.labelSizeName.Name = "labelSizeName";
            // 
            // contextMenuStripSizeSet
            // 
            this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
            resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
            // 
            // splitButtonEtc4
            // 
            this.splitButtonEtc4.ButtonImageKey = "MeasureStyleDetail";
            this.splitButtonEtc4.DropDownStyle = ValleLia.Forms.Controls.CommandSplitButton.DropDownStyleFlags.AllButton;
            this.splitButtonEtc4.FlatStyle = false;
            this.splitButtonEtc4.HelpTopic = null;
            resources.ApplyResources(this.splitButtonEtc4, "splitButtonEtc4");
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
            this.etcButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.etcButton.ButtonImageKey = "TextFormatDetail";
            this.etcButton.FlatStyle = false;
            resources.ApplyResources(this.etcButton, "etcButton");
            this.etcButton.Name = "etcButton";
            this.etcButton.ShowImage = true;
            this.etcButton.ShowText = false;
            this.etcButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
            // 
            // dropDownButton
            // 
            this.dropDownButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dropDownButton.DropDownButton = true;
            this.dropDownButton.FlatStyle = false;
            resources.ApplyResources(this.dropDownButton, "dropDownButton");
            this.dropDownButton.Name = "dropDownButton";
            this.dropDownButton.ShowText = false;
            this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
            // 
            // etcButton2
            // 
            this.etcButton2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.etcButton2.ButtonImageKey = "TextFormatDetail";
            this.etcButton2.FlatStyle = false;
            resources.ApplyResources(this.etcButton2, "etcButton2");
            this.etcButton2.Name = "etcButton2";
            this.etcButton2.ShowImage = true;
            this.etcButton2.ShowText = false;
            this.etcButton2.ButtonClick += new System.EventHandler(this.splitButtonEtc2_ButtonClick);
            // 
            // dropDownButton2
            // 
            this.dropDownButton2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dropDownButton2.DropDownButton = true;
            this.dropDownButton2.FlatStyle = false;
            resources.ApplyResources(this.dropDownButton2, "dropDownButton2");
            this.dropDownButton2.Name = "dropDownButton2";
            this.dropDownButton2.ShowText = false;
            this.dropDownButton2.ButtonClick += new System.EventHandler(this.splitButtonEtc2_DropDownButtonClick);
            // 
            // etcButton3
            // 
            this.etcButton3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.etcButton3.ButtonImageKey = "TextFormatDetail";
            this.etcButton3.FlatStyle = false;
            resources.ApplyResources(this.etcButton3, "etcButton3");
            this.etcButton3.Name = "etcButton3";
            this.etcButton3.ShowImage = true;
            this.etcButton3.ShowText = false;
            this.etcButton3.ButtonClick += new System.EventHandler(this.splitButtonEtc3_ButtonClick);
            // 
            // dropDownButton3
            // 
            this.dropDownButton3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dropDownButton3.DropDownButton = true;
            this.dropDownButton3.FlatStyle = false;
            resources.ApplyResources(this.dropDownButton3, "dropDownButton3");
            this.dropDownButton3.Name = "dropDownButton3";
            this.dropDownButton3.ShowText = false;
            this.dropDownButton3.Click += new System.EventHandler(this.splitButtonEtc3_DropDownButtonClick);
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

		//--------------------------------------------
		#region ILocalSettingsPanel メンバ

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Both preset lists are loaded first, because the legacy measure branch below uses
			// textFormatSettings.Count as its loop bound.
			this.textFormatSettings.Load(data.LocalSettings);
			this.measureStyleSettings.Load(data.LocalSettings);

			// Missing keys give transparence false, standard scale -1 and billboard true.
			this.transparenceText = data.LocalSettings.GetBoolean("StaticSettings.Drawing.TextTransparence", false);
			this.transparenceNumber = data.LocalSettings.GetBoolean("StaticSettings.Drawing.NumberTransparence", false);
			this.transparenceMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.MeasureTransparence", false);

			this.standardScaleText = data.LocalSettings.GetDouble("StaticSettings.Drawing.TextStandardScale", -1);
			this.standardScaleNumber = data.LocalSettings.GetDouble("StaticSettings.Drawing.NumberStandardScale", -1);
			this.standardScaleMeasure = data.LocalSettings.GetDouble("StaticSettings.Drawing.MeasureStandardScale", -1);
			this.billboardMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.MeasureBillboard", true);

			//文字スタイル
			string reg = "Cmd.UnitChart.Text.";
			// Load returns false when nothing is saved under the prefix; the fallback builds the
			// preset prefix from a stored index, e.g. index 2 gives
			// "Default.TextFormatSettings.2.".
			if (!this.formatText.Load(reg, data.LocalSettings))
			{
				int settingIndex = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				this.formatText.Load("Default.TextFormatSettings." + settingIndex + ".", data.LocalSettings);
			}

			reg = "Cmd.UnitChart.Number.";
			if (!this.formatNumber.Load(reg, data.LocalSettings))
			{
				// Numbers fall back to the same RouteInfomation preset index as text, not to an
				// index of their own.
				int settingIndex = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				this.formatNumber.Load("Default.TextFormatSettings." + settingIndex + ".", data.LocalSettings);
			}

			//注記スタイル
			reg = "Cmd.UnitChart.Measure.Style.";
			// First tier: the style and the format are saved under their own "Style." and
			// "Format." prefixes, the layout that ExportSettings writes. A missing format falls
			// back to the measure preset index.
			if (this.styleMeasure.Load(reg, data.LocalSettings))
			{
				reg = "Cmd.UnitChart.Measure.Format.";
				if (!this.formatMeasure.Load(reg, data.LocalSettings))
				{
					int settingIndex = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
					this.formatMeasure.Load("Default.TextFormatSettings." + settingIndex + ".", data.LocalSettings);
				}
			}
			else
			{
				// Second tier: a style saved directly under "Cmd.UnitChart.Measure." with no
				// separate format; the format is then found by matching the style's FormatName
				// against the preset list.
				reg = "Cmd.UnitChart.Measure.";
				if (this.styleMeasure.Load(reg, data.LocalSettings))
				{
					int formatMeasureCount = this.textFormatSettings.Count;
					// A separately loaded list is searched so that Copy fills formatMeasure from
					// an object the panel's own preset list does not share.
					TextFormatSettings tmp = new TextFormatSettings();
					tmp.Load(data.LocalSettings);
					bool found = false;
					for (int i = 0; i < formatMeasureCount; i++)
					{
						TextFormatSetting t = tmp[i];
						// The first preset whose name matches wins, because the loop breaks on it;
						// formatMeasure gets a copy and keeps its own instance.
						if (t.FormatName == this.styleMeasure.FormatName)
						{
							this.formatMeasure.Copy(t);
							found = true;
							break;
						}
					}

					//シリーズがなかったらデフォルトをセットする
					if (!found)
					{
						int settingMeasureIndex = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
						this.formatMeasure.Load("Default.TextFormatSettings." + settingMeasureIndex + ".", data.LocalSettings);
					}
				}
				else
				{
					//保存がなければデフォルトをセットする
					int styleIndex = data.LocalSettings.GetInt32("Default.MeasureStyleSettings.Index.Measure", 0);
					this.styleMeasure.Load("Default.MeasureStyleSettings." + styleIndex + ".", data.LocalSettings);
					int settingIndex = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
					this.formatMeasure.Load("Default.TextFormatSettings." + settingIndex + ".", data.LocalSettings);
				}
			}

			// Combobox リストの初期化
			this.edgeMarkInvalidateMode = true;
			// Each field is passed to its own ListInit method, so the Copy step has nothing new to
			// add and the call mainly pushes the field values into the combos.
			this.ListInitText(this.formatText);
			this.ListInitNumber(this.formatNumber);
			this.ListInitMeasureFormat(this.formatMeasure);
			this.ListInitMeasureStyle(this.styleMeasure);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// 共通規定を書出し
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.TextTransparence", this.transparenceText);
			// All seven static drawing values are written back even if the user never changed
			// them.
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.NumberTransparence", this.transparenceNumber);
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.MeasureTransparence", this.transparenceMeasure);

			data.LocalSettings.set_Double("StaticSettings.Drawing.TextStandardScale", this.standardScaleText);
			data.LocalSettings.set_Double("StaticSettings.Drawing.NumberStandardScale", this.standardScaleNumber);
			data.LocalSettings.set_Double("StaticSettings.Drawing.MeasureStandardScale", this.standardScaleMeasure);
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.MeasureBillboard", this.billboardMeasure);

			//文字スタイル
			formatText?.Save("Cmd.UnitChart.Text.", data.LocalSettings);
			formatNumber?.Save("Cmd.UnitChart.Number.", data.LocalSettings);

			//注記スタイル
			formatMeasure?.Save("Cmd.UnitChart.Measure.Format.", data.LocalSettings);
			styleMeasure?.Save("Cmd.UnitChart.Measure.Style.", data.LocalSettings);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			// Either list is copied into the panel's own collection only when the dialog returns
			// one; a null keeps the previous presets.
			TextFormatSettings format = dialog.GetTextFormatSettings();
			if (format != null)
			{
				this.textFormatSettings.Copy(format);
			}

			MeasureStyleSettings style = dialog.GetMeasureStyleSettings();
			if (style != null)
			{
				this.measureStyleSettings.Copy(style);
			}
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion

		//--------------------------------------------
		#region IMoveFocusByEnterKey メンバ
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// The size combos go into group 0 and the ratio combos into group 1, each group in
			// text, number, measure order.
			list.Add(this.comboBoxTextSize, 0);
			list.Add(this.comboBoxTextSize2, 0);
			list.Add(this.comboBoxTextSize3, 0);
			list.Add(this.comboBoxRatio, 1);
			list.Add(this.comboBoxRatio2, 1);
			list.Add(this.comboBoxRatio3, 1);
		}
		#endregion

		//--------------------------------------------
		#region 独自メソッド

		protected void ListInitText(TextFormatSetting settingSel)
		{

			// Copying into the field before setting the controls means that any change handler the
			// assignments raise finds equal values, so Custom stays unchanged. A null argument
			// just refreshes the controls from the current field.
			if (settingSel != null)
			{
				this.formatText.Copy(settingSel);
			}

			this.comboBoxFamilyName.FamilyName = this.formatText.FamilyName;
			this.comboBoxTextSize.ValueDouble = this.formatText.TextSize;
			// The field stores a factor and the combo shows a percent: 1.25 is shown as 125.
			this.comboBoxRatio.ValueDouble = this.formatText.Magnification * 100;
		}

		protected void ListInitNumber(TextFormatSetting settingSel)
		{
			if (settingSel != null)
			{
				this.formatNumber.Copy(settingSel);
			}

			this.comboBoxFamilyName2.FamilyName = this.formatNumber.FamilyName;
			this.comboBoxTextSize2.ValueDouble = this.formatNumber.TextSize;
			this.comboBoxRatio2.ValueDouble = this.formatNumber.Magnification * 100;
		}

		protected void ListInitMeasureFormat(TextFormatSetting settingSel)
		{
			if (settingSel != null)
			{
				this.formatMeasure.Copy(settingSel);
			}

			this.comboBoxFamilyName3.FamilyName = this.formatMeasure.FamilyName;
			this.comboBoxTextSize3.ValueDouble = this.formatMeasure.TextSize;
			this.comboBoxRatio3.ValueDouble = this.formatMeasure.Magnification * 100;
		}

		protected void ListInitMeasureStyle(MeasureStyleSetting settingSel)
		{
			if (settingSel != null)
			{
				//未定義だったらプロパティトリガ作動させる
				if (string.IsNullOrEmpty(this.comboBoxEdgeMark.SelectedEdgeMarkName) || settingSel.ArrowType1 != this.styleMeasure.ArrowType1)
				{
					this.edgeMarkInvalidateMode = true;
				}

				this.styleMeasure.Copy(settingSel);
			}

			// Only ArrowType1 is shown; the combo has a single selection for both ends.
			this.comboBoxEdgeMark.SelectedEdgeMarkName = this.styleMeasure.ArrowType1;
		}

		#endregion

		//--------------------------------------------
		#region コンボボックスクリックイベント
		private void OnClickMenuStripSizeSetText(object sender, EventArgs e)
		{
			TextCreatePanelInformationDialog dlg;

			// Tag holds the preset attached by splitButtonEtc_DropDownButtonClick; if it isn't a
			// TextFormatSetting, setting is null and only the controls are refreshed.
			if (sender is ToolStripItem)
			{
				ToolStripItem m = (ToolStripItem)sender;
				TextFormatSetting setting = m.Tag as TextFormatSetting;
				this.ListInitText(setting);

				//注記の話拡大率がついていて注記文字の諸元が50mm以上ならメッセージを扱う
				if (formatText.TextSize >= 50 && this.standardScaleText != 1)
				{
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false))
					{
						dlg = new TextCreatePanelInformationDialog();
						DialogResult result = Application.ModalDialog.Show(dlg);
						if (result == DialogResult.Yes)
							this.standardScaleText = 1;
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
		}

		private void OnClickMenuStripSizeSetNumber(object sender, EventArgs e)
		{
			TextCreatePanelInformationDialog dlg;

			if (sender is ToolStripItem)
			{
				ToolStripItem m = (ToolStripItem)sender;
				TextFormatSetting setting = m.Tag as TextFormatSetting;
				// Same flow as the text menu handler, applied to the number format and its own
				// scale.
				this.ListInitNumber(setting);

				//注記の話拡大率がついていて注記文字の諸元が50mm以上ならメッセージを扱う
				if (formatNumber.TextSize >= 50 && this.standardScaleNumber != 1)
				{
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false))
					{
						dlg = new TextCreatePanelInformationDialog();
						DialogResult result = Application.ModalDialog.Show(dlg);
						if (result == DialogResult.Yes)
							this.standardScaleNumber = 1;
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
		}

		private void OnClickMenuStripSizeSetMeasure(object sender, EventArgs e)
		{
			TextCreatePanelInformationDialog dlg;

			if (sender is ToolStripItem)
			{
				ToolStripItem m = (ToolStripItem)sender;
				TextFormatSetting setting = m.Tag as TextFormatSetting;
				// Same flow again, for the measure format and standardScaleMeasure.
				this.ListInitMeasureFormat(setting);

				//注記の話拡大率がついていて注記文字の諸元が50mm以上ならメッセージを扱う
				if (formatMeasure.TextSize >= 50 && this.standardScaleMeasure != 1)
				{
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false))
					{
						dlg = new TextCreatePanelInformationDialog();
						DialogResult result = Application.ModalDialog.Show(dlg);
						if (result == DialogResult.Yes)
							this.standardScaleMeasure = 1;
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}
			}
		}

		private void OnClickMenuStripStyleSetMeasure(object sender, EventArgs e)
		{
			if (sender is ToolStripItem)
			{
				ToolStripItem m = (ToolStripItem)sender;
				MeasureStyleSetting setting = m.Tag as MeasureStyleSetting;
				// A preset picked from splitButtonEtc4's menu replaces the whole style;
				// ListInitMeasureStyle decides whether the edge mark event that follows is
				// ignored.
				this.ListInitMeasureStyle(setting);
			}
		}
		#endregion

		//--------------------------------------------
		#region 文字のイベント

		private void comboBoxFamilyName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatText.FamilyName != this.comboBoxFamilyName.FamilyName)
			{
				this.formatText.Custom = true;
				this.formatText.FormatName = "";
			}

			this.formatText.FamilyName = this.comboBoxFamilyName.FamilyName;
		}

		private void comboBoxTextSize_TextChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatText.TextSize != this.comboBoxTextSize.ValueDouble)
			{
				this.formatText.Custom = true;
				this.formatText.FormatName = "";
				//注記しているかつ拡大率がついていて注記文字の諸元が50mm以上ならメッセージを扱う
				if (this.comboBoxTextSize.ValueDouble >= 50 && this.standardScaleText != 1)
				{
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false))
					{
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						DialogResult result = Application.ModalDialog.Show(dlg);
						if (result == DialogResult.Yes)
							this.standardScaleText = 1;
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}

			}

			this.formatText.TextSize = this.comboBoxTextSize.ValueDouble;
		}

		private void comboBoxRatio_TextChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatText.Magnification != this.comboBoxRatio.ValueDouble * 0.01)
			{
				this.formatText.Custom = true;
				this.formatText.FormatName = "";
			}

			this.formatText.Magnification = this.comboBoxRatio.ValueDouble * 0.01;
		}

		private void splitButtonEtc_ButtonClick(object sender, EventArgs e)
		{
			// A new dialog is built on every click and placed as a drop-down under etcButton's
			// screen bounds.
			this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.TextFormat);
			this.dlgStyle.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.etcButton.Bounds), this.dlgStyle.Size);
			this.dlgStyle.TabPageIndex = 0;//最初の一枚を強制的に表示
			this.dlgStyle.Format = this.formatText;
			// Converts the stored transparence to the dialog's opposite Background flag; the OK
			// branch converts it back.
			this.dlgStyle.Background = this.transparenceText ? false : true;
			this.dlgStyle.StandardScale = this.standardScaleText;
			DialogResult DR = Application.ModalDialog.Show(this.dlgStyle);
			// Cancel leaves every field as it was; OK copies the dialog's format back and
			// refreshes the controls through ListInitText.
			if (DR == DialogResult.OK)
			{
				this.ListInitText(this.dlgStyle.Format);
				this.transparenceText = this.dlgStyle.Background ? false : true;
				this.standardScaleText = dlgStyle.StandardScale;
			}
			this.dlgStyle = null;
		}

		private void splitButtonEtc_DropDownButtonClick(object sender, EventArgs e)
		{
			// One context menu serves all four drop-down buttons, so it is cleared and rebuilt
			// with this button's click handler each time.
			this.contextMenuStripSizeSet.Items.Clear();
			for (int i = 0; i < this.textFormatSettings.Count; i++)
			{
				TextFormatSetting setting = (TextFormatSetting)this.textFormatSettings[i];
				this.contextMenuStripSizeSet.Items.Add(setting.FormatName, null, new EventHandler(this.OnClickMenuStripSizeSetText));
				// The preset object goes into the Tag of the item just added, which the click
				// handler reads back.
				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = setting;
			}
			// Opens the menu just below the drop-down button's bottom edge.
			this.contextMenuStripSizeSet.Show(dropDownButton, 0, dropDownButton.Height);
		}
		#endregion

		//--------------------------------------------
		#region 数値のイベント

		private void comboBoxFamilyName2_SelectedIndexChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatNumber.FamilyName != this.comboBoxFamilyName2.FamilyName)
			{
				this.formatNumber.Custom = true;
				this.formatNumber.FormatName = "";
			}

			this.formatNumber.FamilyName = this.comboBoxFamilyName2.FamilyName;
		}

		private void comboBoxTextSize2_TextChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatNumber.TextSize != this.comboBoxTextSize2.ValueDouble)
			{
				this.formatNumber.Custom = true;
				this.formatNumber.FormatName = "";
				//注記しているかつ拡大率がついていて注記文字の諸元が50mm以上ならメッセージを扱う
				if (this.comboBoxTextSize2.ValueDouble >= 50 && this.standardScaleNumber != 1)
				{
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false))
					{
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						DialogResult result = Application.ModalDialog.Show(dlg);
						if (result == DialogResult.Yes)
							this.standardScaleNumber = 1;
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}

			}

			this.formatNumber.TextSize = this.comboBoxTextSize2.ValueDouble;
		}

		private void comboBoxRatio2_TextChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatNumber.Magnification != this.comboBoxRatio2.ValueDouble * 0.01)
			{
				this.formatNumber.Custom = true;
				this.formatNumber.FormatName = "";
			}

			this.formatNumber.Magnification = this.comboBoxRatio2.ValueDouble * 0.01;
		}

		private void splitButtonEtc2_ButtonClick(object sender, EventArgs e)
		{
			// Opens the same text format dialog as the text button, filled from the number fields
			// instead.
			this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.TextFormat);
			this.dlgStyle.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.etcButton2.Bounds), this.dlgStyle.Size);
			this.dlgStyle.TabPageIndex = 0;//最初の一枚を強制的に表示
			this.dlgStyle.Format = this.formatNumber;
			this.dlgStyle.Background = this.transparenceNumber ? false : true;
			this.dlgStyle.StandardScale = this.standardScaleNumber;
			DialogResult DR = Application.ModalDialog.Show(this.dlgStyle);
			if (DR == DialogResult.OK)
			{
				this.ListInitNumber(this.dlgStyle.Format);
				this.transparenceNumber = this.dlgStyle.Background ? false : true;
				this.standardScaleNumber = dlgStyle.StandardScale;
			}
			this.dlgStyle = null;
		}

		private void splitButtonEtc2_DropDownButtonClick(object sender, EventArgs e)
		{
			// Rebuilds the shared menu from the same text presets, but items route to
			// OnClickMenuStripSizeSetNumber.
			this.contextMenuStripSizeSet.Items.Clear();
			for (int i = 0; i < this.textFormatSettings.Count; i++)
			{
				TextFormatSetting setting = (TextFormatSetting)this.textFormatSettings[i];
				this.contextMenuStripSizeSet.Items.Add(setting.FormatName, null, new EventHandler(this.OnClickMenuStripSizeSetNumber));
				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = setting;
			}
			this.contextMenuStripSizeSet.Show(dropDownButton2, 0, dropDownButton2.Height);
		}
		#endregion

		//--------------------------------------------
		#region 注記文字のイベント

		private void comboBoxFamilyName3_SelectedIndexChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatMeasure.FamilyName != this.comboBoxFamilyName3.FamilyName)
			{
				this.formatMeasure.Custom = true;
				this.formatMeasure.FormatName = "";
			}

			this.formatMeasure.FamilyName = this.comboBoxFamilyName3.FamilyName;
		}

		private void comboBoxTextSize3_TextChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatMeasure.TextSize != this.comboBoxTextSize3.ValueDouble)
			{
				this.formatMeasure.Custom = true;
				this.formatMeasure.FormatName = "";
				//注記しているかつ拡大率がついていて注記文字の諸元が50mm以上ならメッセージを扱う
				if(this.comboBoxTextSize3.ValueDouble >= 50 && this.standardScaleMeasure != 1)
				{
					if (!Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false))
					{
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						DialogResult result = Application.ModalDialog.Show(dlg);
						if (result == DialogResult.Yes)
							this.standardScaleMeasure = 1;
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dlg.IsNext);
					}
				}

			}

			this.formatMeasure.TextSize = this.comboBoxTextSize3.ValueDouble;
		}

		private void comboBoxRatio3_TextChanged(object sender, EventArgs e)
		{
			// カスタムかどうか?
			if (this.formatMeasure.Magnification != this.comboBoxRatio3.ValueDouble * 0.01)
			{
				this.formatMeasure.Custom = true;
				this.formatMeasure.FormatName = "";
			}

			this.formatMeasure.Magnification = this.comboBoxRatio3.ValueDouble * 0.01;
		}

		private void splitButtonEtc3_ButtonClick(object sender, EventArgs e)
		{
			// The MeasureText dialog type also takes the measure style and the billboard flag, and
			// shows its first tab.
			this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.MeasureText);
			this.dlgStyle.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.etcButton3.Bounds), this.dlgStyle.Size);
			this.dlgStyle.TabPageIndex = 0;//最初の一枚を強制的に表示
			this.dlgStyle.Format = this.formatMeasure;
			this.dlgStyle.MeasureStyle = this.styleMeasure;
			this.dlgStyle.StandardScale = this.standardScaleMeasure;
			this.dlgStyle.Billboard = this.billboardMeasure;
			this.dlgStyle.Background = this.transparenceMeasure ? false : true;
			DialogResult DR = Application.ModalDialog.Show(this.dlgStyle);
			if (DR == DialogResult.OK)
			{
				// The format is refreshed before the style; ListInitMeasureStyle may raise
				// edgeMarkInvalidateMode so the resulting edge mark event is ignored.
				this.ListInitMeasureFormat(this.dlgStyle.Format);
				this.ListInitMeasureStyle(this.dlgStyle.MeasureStyle);
				this.billboardMeasure = this.dlgStyle.Billboard;
				this.transparenceMeasure = this.dlgStyle.Background ? false : true;
				this.standardScaleMeasure = dlgStyle.StandardScale;
			}
			this.dlgStyle = null;
		}

		private void splitButtonEtc3_DropDownButtonClick(object sender, EventArgs e)
		{
			// The measure text menu lists the text format presets, the same list as the other two
			// text buttons.
			this.contextMenuStripSizeSet.Items.Clear();
			for (int i = 0; i < this.textFormatSettings.Count; i++)
			{
				TextFormatSetting setting = (TextFormatSetting)this.textFormatSettings[i];
				this.contextMenuStripSizeSet.Items.Add(setting.FormatName, null, new EventHandler(this.OnClickMenuStripSizeSetMeasure));
				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = setting;
			}
			this.contextMenuStripSizeSet.Show(dropDownButton3, 0, dropDownButton3.Height);
		}

		private void splitButtonEtc4_ButtonClick(object sender, EventArgs e)
		{
			this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.MeasureText);
			this.dlgStyle.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.splitButtonEtc4.Bounds), this.dlgStyle.Size);
			// Opens the same dialog as etcButton3 on its second tab; the rest of the flow matches
			// splitButtonEtc3_ButtonClick.
			this.dlgStyle.TabPageIndex = 1;//２枚目を強制的に表示
			this.dlgStyle.Format = this.formatMeasure;
			this.dlgStyle.MeasureStyle = this.styleMeasure;
			this.dlgStyle.StandardScale = this.standardScaleMeasure;
			this.dlgStyle.Billboard = this.billboardMeasure;
			this.dlgStyle.Background = this.transparenceMeasure ? false : true;
			DialogResult DR = Application.ModalDialog.Show(this.dlgStyle);
			if (DR == DialogResult.OK)
			{
				this.ListInitMeasureFormat(this.dlgStyle.Format);
				this.ListInitMeasureStyle(this.dlgStyle.MeasureStyle);
				this.billboardMeasure = this.dlgStyle.Billboard;
				this.transparenceMeasure = this.dlgStyle.Background ? false : true;
				this.standardScaleMeasure = dlgStyle.StandardScale;
			}
			this.dlgStyle = null;
		}


		private void splitButtonEtc4_DropDownButtonClick(object sender, EventArgs e)
		{
			this.contextMenuStripSizeSet.Items.Clear();
			// Unlike the other three menus, this one lists measure style presets by StyleName, and
			// each Tag holds a MeasureStyleSetting.
			for (int i = 0; i < this.measureStyleSettings.Count; i++)
			{
				MeasureStyleSetting setting = (MeasureStyleSetting)this.measureStyleSettings[i];
				this.contextMenuStripSizeSet.Items.Add(setting.StyleName, null, new EventHandler(this.OnClickMenuStripStyleSetMeasure));
				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = setting;
			}
			this.contextMenuStripSizeSet.Show(splitButtonEtc4, 0, splitButtonEtc4.Height);
		}


		#endregion
		//--------------------------------------------
		#region 寸法線のイベント
		private void comboBoxEdgeMark_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only a user-driven selection reaches this block: both arrow ends take the selected
			// name, and the style is marked custom when either end differed.
			if (!this.edgeMarkInvalidateMode)
			{
				if (this.styleMeasure.ArrowType1 != this.comboBoxEdgeMark.SelectedEdgeMarkName || this.styleMeasure.ArrowType2 != this.comboBoxEdgeMark.SelectedEdgeMarkName)
				{
					this.styleMeasure.Custom = true;
					this.styleMeasure.StyleName = "";
				}
				this.styleMeasure.ArrowType1 = this.comboBoxEdgeMark.SelectedEdgeMarkName;
				this.styleMeasure.ArrowType2 = this.comboBoxEdgeMark.SelectedEdgeMarkName;
			}
			this.edgeMarkInvalidateMode = false;	//処理抜けないと危険なのでループに陥る可能性がある順序に変えるときは中身に例外処理をいれておく。
		}
		#endregion
	}
}
