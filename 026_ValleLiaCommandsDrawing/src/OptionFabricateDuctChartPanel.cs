/*
 * Backs an options panel for duct fabrication charts that edits three text formats (plain text,
 * numbers, measures), a measure style, and the digits and rounding choices for lengths.
 * ImportSettings fills the private format fields from LocalSettings, falling back to default
 * library entries, and then pushes them into the combo boxes through the ListInit methods.
 * ExportSettings first flushes values typed into the size and ratio boxes into the formats, then
 * writes every field back under fixed keys. In between, the combo box handlers, the detail dialogs
 * and the drop-down menus all edit those same fields, marking a format Custom and clearing its
 * name whenever a value really differs.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Commands.Drawing;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ダクト加工図のオプション設定パネルです。
	/// </summary>
	public class OptionFabricateDuctChartPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
	{
		private FlatButton etcButton3;
		private FlatButton dropDownButton3;
		private FlatButton etcButton2;
		private FlatButton dropDownButton2;
		private FlatButton etcButton;
		private FlatButton dropDownButton;
		private CommandSplitButton splitButtonEtc4;
		private EdgeMarkComboBox comboBoxEdgeMark;
		private FontComboBox comboBoxFamilyName3;
		private ComboBoxWithHeadline comboBoxTextSize3;
		private System.Windows.Forms.Label label3;
		private FontComboBox comboBoxFamilyName2;
		private ComboBoxWithHeadline comboBoxRatio2;
		/// <summary>
		/// Shared by all four drop-down buttons; each drop-down handler clears and refills it
		/// before showing it, so its items and click handlers always belong to the button pressed
		/// last.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip contextMenuStripSizeSet;
		private System.Windows.Forms.Label labelSizeName;
		private System.Windows.Forms.Label label6;
		private ComboBoxWithHeadline comboBoxRatio3;
		private ComboBoxWithHeadline comboBoxTextSize2;
		private System.Windows.Forms.Label label2;
		private FontComboBox comboBoxFamilyName;
		private ComboBoxWithHeadline comboBoxTextSize;
		private ComboBoxWithHeadline comboBoxRatio;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label label4;
		private ComboBoxWithHeadline comboBoxWithHeadlineDigits;
		private ComboBoxWithHeadline comboBoxWithHeadlineRoundType;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;


		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Holds the detail dialog only while one of the ButtonClick handlers has it open; each
		/// handler sets it back to null afterwards.
		/// </summary>
		private TextMeasureStyleDialog dlgStyle;

		/// <summary>
		/// Libraries of named text formats and measure styles, loaded by ImportSettings and
		/// refreshed by UpdatePanel; the drop-down menus list their entries and hand the chosen one
		/// to a ListInit method, which copies it into the matching working field.
		/// </summary>
		private TextFormatSettings textFormatSettings;
		private MeasureStyleSettings measureStyleSettings;

		/// <summary>
		/// Working format for plain text; the ListInit methods copy into it instead of replacing
		/// it, so the object created in the constructor is the one the handlers and ExportSettings
		/// use throughout.
		/// </summary>
		private ValleLia.Tools.TextFormatSetting formatText;
		/// <summary>
		/// The transparence flags are the inverse of the dialog's Background property: a dialog
		/// Background of true is stored here as false.
		/// </summary>
		private bool transparenceText = false;
		/// <summary>
		/// ImportSettings defaults the standard scales to -1 when no key is stored; the size checks
		/// treat any value other than 1, with a size of 50 or more, as a reason to show the
		/// information dialog.
		/// </summary>
		private double standardScaleText;

		private ValleLia.Tools.TextFormatSetting formatNumber;
		private bool transparenceNumber = false;
		private double standardScaleNumber;

		private ValleLia.Tools.TextFormatSetting formatMeasure;
		private ValleLia.Tools.MeasureStyleSetting styleMeasure;
		private bool transparenceMeasure = false;
		/// <summary>
		/// Defaults to true on import, unlike the transparence flags, and is edited only through
		/// the two measure detail dialogs.
		/// </summary>
		private bool billboardMeasure=false;
		private double standardScaleMeasure;
		/// <summary>
		/// When true, the next SelectedIndexChanged of comboBoxEdgeMark is taken as a programmatic
		/// load and does not edit styleMeasure; that handler clears it again.
		/// </summary>
		private bool edgeMarkInvalidateMode = false;

		/// <summary>
		/// OptionFabricateDuctChartPanel の新しいインスタンスを初期化します。
		/// </summary>
		public OptionFabricateDuctChartPanel()
		{
			// Stays false if any step below throws, so the finally block disposes the partly built
			// control before the exception leaves the constructor.
			bool succeeded = false;
			try
			{

				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				Text = "加工图";

				// The working formats and libraries are created before any import, because the
				// handlers and ListInit methods dereference them without null checks.
				formatText = new ValleLia.Tools.TextFormatSetting();
				formatNumber = new ValleLia.Tools.TextFormatSetting();
				formatMeasure = new ValleLia.Tools.TextFormatSetting();
				styleMeasure = new ValleLia.Tools.MeasureStyleSetting();

				textFormatSettings = new TextFormatSettings();
				measureStyleSettings = new MeasureStyleSettings();

				// 倍率リスト
				ValleLia.Tools.ValueList list = Application.ValueLists["Percent"];
				// A missing value list leaves all three ratio boxes with empty drop-downs; one
				// list feeds all three, so they offer the same choices.
				if (list != null)
				{
					comboBoxRatio.Items.AddRange(list.GetValueArray());
					comboBoxRatio2.Items.AddRange(list.GetValueArray());
					comboBoxRatio3.Items.AddRange(list.GetValueArray());
				}

				// 標準の文字サイズリスト
				ValleLia.Tools.ValueList tlist = Application.ValueLists["TextSizePaper"];
				// The paper text size list is handled the same way for the three size boxes.
				if (tlist != null)
				{
					comboBoxTextSize.Items.AddRange(tlist.GetValueArray());
					comboBoxTextSize2.Items.AddRange(tlist.GetValueArray());
					comboBoxTextSize3.Items.AddRange(tlist.GetValueArray());
				}
				// The item order defines the stored values: Digits and RoundType save the selected
				// index, so digits are 0 or 1 and rounding is 0, 1 or 2; reordering these Adds
				// changes the meaning of settings already saved.
				comboBoxWithHeadlineDigits.Items.Add("整数");
				comboBoxWithHeadlineDigits.Items.Add("小数点一位");
				comboBoxWithHeadlineRoundType.Items.Add("四舍五入");
				comboBoxWithHeadlineRoundType.Items.Add("进位");
				comboBoxWithHeadlineRoundType.Items.Add("舍弃");

				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}

		}

		#region Windows フォーム デザイナで生成されたコード 

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void DisposeComponents()
		{
			// The designer container owns the context menu, which InitializeComponent created with
			// this.components; disposing the container disposes the menu with it.
			if (components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateDuctChartPanel));
			this.etcButton3 = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButton3 = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.splitButtonEtc4 = new ValleLia.Forms.Controls.CommandSplitButton();
			this.comboBoxEdgeMark = new ValleLia.Forms.Controls.EdgeMarkComboBox();
			this.comboBoxFamilyName3 = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxTextSize3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName2 = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatio2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.labelSizeName = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBoxRatio3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxTextSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.comboBoxWithHeadlineDigits = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineRoundType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label7 = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// etcButton3
			// 
			resources.ApplyResources(this.etcButton3, "etcButton3");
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
			this.dropDownButton3.DropDownButton = true;
			this.dropDownButton3.FlatStyle = false;
			this.dropDownButton3.Name = "dropDownButton3";
			this.dropDownButton3.ShowText = false;
			this.dropDownButton3.ButtonClick += new System.EventHandler(this.splitButtonEtc3_DropDownButtonClick);
			// 
			// etcButton2
			// 
			resources.ApplyResources(this.etcButton2, "etcButton2");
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
			this.dropDownButton2.DropDownButton = true;
			this.dropDownButton2.FlatStyle = false;
			this.dropDownButton2.Name = "dropDownButton2";
			this.dropDownButton2.ShowText = false;
			this.dropDownButton2.ButtonClick += new System.EventHandler(this.splitButtonEtc2_DropDownButtonClick);
			// 
			// etcButton
			// 
			resources.ApplyResources(this.etcButton, "etcButton");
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
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// splitButtonEtc4
			// 
			resources.ApplyResources(this.splitButtonEtc4, "splitButtonEtc4");
			this.splitButtonEtc4.ButtonImageKey = "MeasureStyleDetail";
			this.splitButtonEtc4.DropDownStyle = ValleLia.Forms.Controls.CommandSplitButton.DropDownStyleFlags.SplitDropDownButtonOnly;
			this.splitButtonEtc4.FlatStyle = false;
			this.splitButtonEtc4.HelpTopic = null;
			this.splitButtonEtc4.Name = "splitButtonEtc4";
			this.splitButtonEtc4.ShowImage = true;
			this.splitButtonEtc4.ShowText = false;
			this.splitButtonEtc4.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.splitButtonEtc4.VerticalSplitSize = 22;
			this.splitButtonEtc4.DropDownButtonClick += new System.EventHandler(this.splitButtonEtc4_DropDownButtonClick);
			this.splitButtonEtc4.ButtonClick += new System.EventHandler(this.splitButtonEtc4_ButtonClick);
			// 
			// comboBoxEdgeMark
			// 
			resources.ApplyResources(this.comboBoxEdgeMark, "comboBoxEdgeMark");
			this.comboBoxEdgeMark.BoxOnly = true;
			this.comboBoxEdgeMark.Name = "comboBoxEdgeMark";
			this.comboBoxEdgeMark.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdgeMark_SelectedIndexChanged);
			// 
			// comboBoxFamilyName3
			// 
			resources.ApplyResources(this.comboBoxFamilyName3, "comboBoxFamilyName3");
			this.comboBoxFamilyName3.BoxOnly = true;
			this.comboBoxFamilyName3.Name = "comboBoxFamilyName3";
			this.comboBoxFamilyName3.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName3_SelectedIndexChanged);
			// 
			// comboBoxTextSize3
			// 
			resources.ApplyResources(this.comboBoxTextSize3, "comboBoxTextSize3");
			this.comboBoxTextSize3.Name = "comboBoxTextSize3";
			this.comboBoxTextSize3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxTextSize3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize3.SelectedIndexChanged += new System.EventHandler(this.comboBoxTextSize3_TextChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// comboBoxFamilyName2
			// 
			resources.ApplyResources(this.comboBoxFamilyName2, "comboBoxFamilyName2");
			this.comboBoxFamilyName2.BoxOnly = true;
			this.comboBoxFamilyName2.Name = "comboBoxFamilyName2";
			this.comboBoxFamilyName2.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName2_SelectedIndexChanged);
			// 
			// comboBoxRatio2
			// 
			resources.ApplyResources(this.comboBoxRatio2, "comboBoxRatio2");
			this.comboBoxRatio2.Name = "comboBoxRatio2";
			this.comboBoxRatio2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxRatio2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio2.SelectedIndexChanged += new System.EventHandler(this.comboBoxRatio2_TextChanged);
			// 
			// contextMenuStripSizeSet
			// 
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			// 
			// labelSizeName
			// 
			resources.ApplyResources(this.labelSizeName, "labelSizeName");
			this.labelSizeName.Name = "labelSizeName";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// comboBoxRatio3
			// 
			resources.ApplyResources(this.comboBoxRatio3, "comboBoxRatio3");
			this.comboBoxRatio3.Name = "comboBoxRatio3";
			this.comboBoxRatio3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxRatio3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio3.SelectedIndexChanged += new System.EventHandler(this.comboBoxRatio3_TextChanged);
			// 
			// comboBoxTextSize2
			// 
			resources.ApplyResources(this.comboBoxTextSize2, "comboBoxTextSize2");
			this.comboBoxTextSize2.Name = "comboBoxTextSize2";
			this.comboBoxTextSize2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxTextSize2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize2.SelectedIndexChanged += new System.EventHandler(this.comboBoxTextSize2_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboBoxFamilyName
			// 
			resources.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
			this.comboBoxFamilyName.BoxOnly = true;
			this.comboBoxFamilyName.Name = "comboBoxFamilyName";
			this.comboBoxFamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// comboBoxTextSize
			// 
			resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
			this.comboBoxTextSize.Name = "comboBoxTextSize";
			this.comboBoxTextSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxTextSize_TextChanged);
			// 
			// comboBoxRatio
			// 
			resources.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
			this.comboBoxRatio.Name = "comboBoxRatio";
			this.comboBoxRatio.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio.SelectedIndexChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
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
			// comboBoxWithHeadlineDigits
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineDigits, "comboBoxWithHeadlineDigits");
			this.comboBoxWithHeadlineDigits.Name = "comboBoxWithHeadlineDigits";
			this.comboBoxWithHeadlineDigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// comboBoxWithHeadlineRoundType
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineRoundType, "comboBoxWithHeadlineRoundType");
			this.comboBoxWithHeadlineRoundType.DropDownHeight = 310;
			this.comboBoxWithHeadlineRoundType.Name = "comboBoxWithHeadlineRoundType";
			this.comboBoxWithHeadlineRoundType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// pictureBox4
			// 
			resources.ApplyResources(this.pictureBox4, "pictureBox4");
			this.pictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.splitButtonEtc4);
			this.groupBox1.Controls.Add(this.comboBoxRatio3);
			this.groupBox1.Controls.Add(this.comboBoxRatio2);
			this.groupBox1.Controls.Add(this.comboBoxEdgeMark);
			this.groupBox1.Controls.Add(this.comboBoxTextSize2);
			this.groupBox1.Controls.Add(this.comboBoxFamilyName2);
			this.groupBox1.Controls.Add(this.labelSizeName);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.etcButton3);
			this.groupBox1.Controls.Add(this.comboBoxFamilyName);
			this.groupBox1.Controls.Add(this.pictureBox3);
			this.groupBox1.Controls.Add(this.comboBoxTextSize3);
			this.groupBox1.Controls.Add(this.dropDownButton3);
			this.groupBox1.Controls.Add(this.comboBoxTextSize);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.comboBoxFamilyName3);
			this.groupBox1.Controls.Add(this.etcButton2);
			this.groupBox1.Controls.Add(this.comboBoxRatio);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.dropDownButton);
			this.groupBox1.Controls.Add(this.dropDownButton2);
			this.groupBox1.Controls.Add(this.pictureBox2);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.etcButton);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.pictureBox4);
			this.groupBox2.Controls.Add(this.comboBoxWithHeadlineRoundType);
			this.groupBox2.Controls.Add(this.comboBoxWithHeadlineDigits);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionFabricateDuctChartPanel";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Selected index of the digits box, saved as an integer setting. The setter turns any
		/// index outside the list into 0: for example, a stored 3 with the two items added by the
		/// constructor selects item 0.
		/// </summary>
		public int Digits
		{
			get
			{
				return this.comboBoxWithHeadlineDigits.SelectedIndex;
			}
			set
			{
				if (value >= 0 && value < this.comboBoxWithHeadlineDigits.Items.Count)
				{
					this.comboBoxWithHeadlineDigits.SelectedIndex = value;
				}
				else
				{
					this.comboBoxWithHeadlineDigits.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Same clamping as Digits over the three rounding items: a stored 7 or -1 selects item 0.
		/// </summary>
		public int RoundType
		{
			get
			{
				return this.comboBoxWithHeadlineRoundType.SelectedIndex;
			}
			set
			{
				if (value >= 0 && value < this.comboBoxWithHeadlineRoundType.Items.Count)
				{
					this.comboBoxWithHeadlineRoundType.SelectedIndex = value;
				}
				else
				{
					this.comboBoxWithHeadlineRoundType.SelectedIndex = 0;
				}
			}
		}

		#region ILocalSettingsPanel メンバ

		/// <summary>
		/// 設定の読み込み
		/// </summary>
		/// <param name="data">コンテナ</param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The libraries are loaded first so the drop-down menus list current entries and the
			// measure fallback below can take its loop count from textFormatSettings. Absent keys
			// below yield defaults: transparence false, standard scales -1, billboard true, digits
			// and rounding 0.
			textFormatSettings.Load(data.LocalSettings);
			measureStyleSettings.Load(data.LocalSettings);

			// 文字 
			transparenceText = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.TextTransparence", false);
			// 数値
			transparenceNumber = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.NumberTransparence", false);
			// 寸法
			transparenceMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.MeasureTransparence", false);
			// 文字 
			standardScaleText = data.LocalSettings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.TextStandardScale", -1);
			// 数値
			standardScaleNumber = data.LocalSettings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale", -1);
			// 寸法
			standardScaleMeasure = data.LocalSettings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale", -1);
			// 標準位置に戻る
			billboardMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.MeasureBillboard", true);

			// 桁数
			Digits = data.LocalSettings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);
			// 丸め方
			RoundType = data.LocalSettings.GetInt32("Fabricate.SpiralDuct.Length.RoundType", 0);

			#region 文字

			// Text and number formats share one fallback: when nothing loads under their own
			// prefix, the default library entry indexed by the RouteInfomation key is loaded
			// instead.
			string prefix = "Cmd.FabricateDuctChart.Text.";
			if (formatText.Load(prefix, data.LocalSettings) == false) // ▽:書式が無かったら標準から読み込む
			{
				// Example: if the index key holds 2, the fallback prefix becomes
				// "Default.TextFormatSettings.2."; a missing index key gives entry 0.
				int index = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				formatText.Load("Default.TextFormatSettings." + index + ".", data.LocalSettings);
			}
			#endregion
			#region 数値
			prefix = "Cmd.FabricateDuctChart.Number.";
			if (formatNumber.Load(prefix, data.LocalSettings) == false) // ▽:書式が無かったら標準から読み込む
			{
				int index = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				formatNumber.Load("Default.TextFormatSettings." + index + ".", data.LocalSettings);
			}
			#endregion
			#region 寸法
			ValleLia.Tools.TextFormatSetting textFormatSetting;
			// The measure format and style are resolved through three layouts, tried in order. The
			// current layout keeps style and format under separate Style. and Format. prefixes; an
			// older layout kept only the style under Measure., and its format is then looked up by
			// name; if neither loads, both come from default entries.
			string stylePrefix = "Cmd.FabricateDuctChart.Measure.Style.";
			if (styleMeasure.Load(stylePrefix, data.LocalSettings) == false) // ▽:書式が無かったら旧設定から読み込む
			{
				string prefixMeasure = "Cmd.FabricateDuctChart.Measure.";
				if (styleMeasure.Load(prefixMeasure, data.LocalSettings) == false) // ▽:書式が無かったら標準から読み込む
				{
					// Style and format defaults use separate index keys, so the default measure
					// style and the default measure text format are chosen independently of each
					// other.
					int index = data.LocalSettings.GetInt32("Default.MeasureStyleSettings.Index.Measure", 0);
					styleMeasure.Load("Default.MeasureStyleSettings." + index + ".", data.LocalSettings);
					int indextext = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
					formatMeasure.Load("Default.TextFormatSettings." + indextext + ".", data.LocalSettings);
				}
				else // ▽:書式の名称から書式を探す
				{
					// The format is looked up by name in a freshly loaded copy of the library, and
					// the first entry whose FormatName equals the style's FormatName is copied
					// into formatMeasure.
					int count = this.textFormatSettings.Count;
					TextFormatSettings formats = new TextFormatSettings();
					formats.Load(data.LocalSettings);
					bool found = false;
					for (int i = 0; i < count; i++)
					{
						textFormatSetting = formats[i];
						if (textFormatSetting.FormatName == styleMeasure.FormatName)
						{
							formatMeasure.Copy(textFormatSetting);
							found = true;
							break;
						}
					}

					// When no name matches, formatMeasure falls back to the default measure text
					// format, while styleMeasure keeps what the older layout held.
					if (!found)
					{
						int indextext = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
						formatMeasure.Load("Default.TextFormatSettings." + indextext + ".", data.LocalSettings);
					}
				}
			}
			else // ▽:書式がそこにあると仮定して読み込む
			{
				// Reached only when the style loaded from the current layout; its format is read
				// from the Format. prefix that ExportSettings writes.
				string prefixMeasure = "Cmd.FabricateDuctChart.Measure.Format."; ;
				if (formatMeasure.Load(prefixMeasure, data.LocalSettings) == false) // ▽:書式が無かったら標準から読み込む
				{
					int indextext = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
					formatMeasure.Load("Default.TextFormatSettings." + indextext + ".", data.LocalSettings);
				}
			}
			#endregion

			// 寸法矢印グループをダーティにしない
			edgeMarkInvalidateMode = this.comboBoxEdgeMark.SelectedEdgeMarkName != styleMeasure.ArrowType1;

			// リストの更新
			ListInitText(formatText);
			// Each ListInit call here receives the field itself, so its Copy is a self-copy and
			// only the boxes are refreshed; setting the box values may raise the change handlers,
			// which then compare the box against the field it was just filled from.
			ListInitNumber(formatNumber);
			ListInitMeasureFormat(formatMeasure);
			// Runs last and sets the edge mark box, whose change event consumes the flag set
			// above; on a first import the box has no selection, so ListInitMeasureStyle raises
			// the flag in any case.
			ListInitMeasureStyle(styleMeasure);
		}

		/// <summary>
		/// 設定の保存
		/// </summary>
		/// <param name="data">コンテナ</param>
		/// <param name="status"></param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// The size and ratio boxes are wired to SelectedIndexChanged only, so a value typed without
			// choosing a list item reaches the formats here. This comes before the standard scales are
			// saved, because a size handler may reset one; it opens its dialog only for a changed size.
			// A ratio box is compared by the expression that filled it, so an untouched box leaves a
			// named format as it is.
			comboBoxTextSize_TextChanged(comboBoxTextSize, EventArgs.Empty);
			comboBoxTextSize2_TextChanged(comboBoxTextSize2, EventArgs.Empty);
			comboBoxTextSize3_TextChanged(comboBoxTextSize3, EventArgs.Empty);
			// Example: a box showing 80 after a format with Magnification 0.8 was loaded is
			// compared with 0.8 * 100, the same expression ListInitText used to fill it, so the
			// handler is skipped and the format keeps its name.
			if (comboBoxRatio.ValueDouble != formatText.Magnification * 100)
			{
				comboBoxRatio_TextChanged(comboBoxRatio, EventArgs.Empty);
			}
			if (comboBoxRatio2.ValueDouble != formatNumber.Magnification * 100)
			{
				comboBoxRatio2_TextChanged(comboBoxRatio2, EventArgs.Empty);
			}
			if (comboBoxRatio3.ValueDouble != formatMeasure.Magnification * 100)
			{
				comboBoxRatio3_TextChanged(comboBoxRatio3, EventArgs.Empty);
			}
			// 文字 
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.TextTransparence", transparenceText);
			// 数値
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.NumberTransparence", transparenceNumber);
			// 寸法
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.MeasureTransparence", transparenceMeasure);
			// 文字 
			data.LocalSettings.set_Double("StaticSettings.Drawing.FabricateDuctChart.TextStandardScale", standardScaleText);
			// 数値
			data.LocalSettings.set_Double("StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale", standardScaleNumber);
			// 寸法
			data.LocalSettings.set_Double("StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale", standardScaleMeasure);
			// 標準位置に戻る
			data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.MeasureBillboard", billboardMeasure);

			// 桁数
			data.LocalSettings.set_Int32("Fabricate.SpiralDuct.Length.Digits", Digits);
			// 丸め方
			data.LocalSettings.set_Int32("Fabricate.SpiralDuct.Length.RoundType", RoundType);

			// 文字
			formatText?.Save("Cmd.FabricateDuctChart.Text.", data.LocalSettings);
			// 数値
			formatNumber?.Save("Cmd.FabricateDuctChart.Number.", data.LocalSettings);
			// 寸法 書式
			formatMeasure?.Save("Cmd.FabricateDuctChart.Measure.Format.", data.LocalSettings);
			// 寸法 スタイル
			styleMeasure?.Save("Cmd.FabricateDuctChart.Measure.Style.", data.LocalSettings);
		}

		/// <summary>
		/// 書式を書き換える
		/// </summary>
		/// <param name="dialog"></param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			// Copies into the existing libraries instead of replacing them, and a null from the
			// dialog keeps the current entries. The working formats and the boxes are not touched
			// here; only what the drop-down menus offer next changes.
			TextFormatSettings formats = dialog.GetTextFormatSettings();
			if (formats != null)
			{
				textFormatSettings.Copy(formats);
			}
			MeasureStyleSettings styles = dialog.GetMeasureStyleSettings();
			if (styles != null)
			{
				measureStyleSettings.Copy(styles);
			}
		}


		/// <summary>
		/// メッセージの受取り
		/// </summary>
		/// <param name="args"></param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}




		#endregion

		#region コントロール状態処理
		/// <summary>
		/// リストの初期化（文字）
		/// </summary>
		/// <param name="settingSel">文字書式に割り当てるテキスト書式設定へのポインタ</param>
		protected void ListInitText(ValleLia.Tools.TextFormatSetting settingSel)
		{
			// A null settingSel, as from a menu item whose Tag is not a TextFormatSetting, skips
			// the copy and only refreshes the three boxes from formatText.
			if (settingSel != null)
			{
				formatText.Copy(settingSel);
			}
			this.comboBoxFamilyName.FamilyName = formatText.FamilyName;
			this.comboBoxTextSize.ValueDouble = formatText.TextSize;
			// The ratio box shows percent: a Magnification of 0.75 is shown as 75, and
			// comboBoxRatio_TextChanged turns it back by multiplying by 0.01.
			this.comboBoxRatio.ValueDouble = formatText.Magnification * 100;
		}

		/// <summary>
		/// リストの初期化（数値）
		/// </summary>
		/// <param name="settingSel">文字書式に割り当てるテキスト書式設定へのポインタ</param>
		protected void ListInitNumber(ValleLia.Tools.TextFormatSetting settingSel)
		{
			// Same steps as ListInitText, applied to the number format and its three boxes.
			if (settingSel != null)
			{
				formatNumber.Copy(settingSel);
			}
			this.comboBoxFamilyName2.FamilyName = formatNumber.FamilyName;
			this.comboBoxTextSize2.ValueDouble = formatNumber.TextSize;
			this.comboBoxRatio2.ValueDouble = formatNumber.Magnification * 100;
		}
		/// <summary>
		/// リストの初期化（寸法書式）
		/// </summary>
		/// <param name="settingSel">文字書式に割り当てるテキスト書式設定へのポインタ</param>
		protected void ListInitMeasureFormat(ValleLia.Tools.TextFormatSetting settingSel)
		{
			// Same steps again for the measure text format and its three boxes.
			if (settingSel != null)
			{
				formatMeasure.Copy(settingSel);
			}
			this.comboBoxFamilyName3.FamilyName = formatMeasure.FamilyName;
			this.comboBoxTextSize3.ValueDouble = formatMeasure.TextSize;
			this.comboBoxRatio3.ValueDouble = formatMeasure.Magnification * 100;
		}

		/// <summary>
		/// リストの初期化（寸法スタイル）
		/// </summary>
		/// <param name="settingSel">寸法スタイルに割り当てる寸法スタイル設定へのポインタ</param>
		protected void ListInitMeasureStyle(ValleLia.Tools.MeasureStyleSetting settingSel)
		{
			if (settingSel != null)
			{
				// The flag is raised before the copy, while styleMeasure still holds the old
				// arrow, so the box assignment below, which changes the selection, is not taken as
				// a user edit; an empty box selection raises it too.
				if (string.IsNullOrEmpty(this.comboBoxEdgeMark.SelectedEdgeMarkName) || settingSel.ArrowType1 != styleMeasure.ArrowType1)
				{
					edgeMarkInvalidateMode = true;
				}
				styleMeasure.Copy(settingSel);
			}
			// The box shows only ArrowType1; one selection stands for both ends of the measure.
			this.comboBoxEdgeMark.SelectedEdgeMarkName = styleMeasure.ArrowType1;
		}


		/// <summary>
		/// 文字サイズの設定リスト
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClickMenuStripSizeSetText(object sender, System.EventArgs e)
		{
			// The item's Tag carries the library format that splitButtonEtc_DropDownButtonClick
			// attached to it.
			System.Windows.Forms.ToolStripItem senderItem = sender as System.Windows.Forms.ToolStripItem;
			if (senderItem != null)
			{
				ListInitText(senderItem.Tag as ValleLia.Tools.TextFormatSetting);

				// Copying the whole library entry keeps its FormatName, so the format is not
				// marked Custom. This check does not require the size to have changed: any chosen
				// entry of size 50 or more, with a standard scale other than 1, shows the dialog,
				// and answering Yes sets the scale to 1.
				if (formatText.TextSize >= 50 && standardScaleText != 1)
				{
					if (Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false) == false)
					{
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dialog) == DialogResult.Yes)
						{
							standardScaleText = 1;
						}
						// The parameter takes the dialog's IsNext on every showing, whatever the
						// answer, and is read by every size check in this panel.
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dialog.IsNext);
					}
				}
			}
		}
		/// <summary>
		/// 文字サイズの設定リスト
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClickMenuStripSizeSetNumber(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripItem senderItem = sender as System.Windows.Forms.ToolStripItem;
			if (senderItem != null)
			{
				// Same flow as OnClickMenuStripSizeSetText, for the number format and its standard
				// scale.
				ListInitNumber(senderItem.Tag as ValleLia.Tools.TextFormatSetting);

				if (formatNumber.TextSize >= 50 && standardScaleNumber != 1)
				{
					if (Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false) == false)
					{
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dialog) == DialogResult.Yes)
						{
							standardScaleNumber = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dialog.IsNext);
					}
				}

			}
		}
		/// <summary>
		/// 文字サイズの設定リスト
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClickMenuStripSizeSetMeasure(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripItem senderItem = sender as System.Windows.Forms.ToolStripItem;
			if (senderItem != null)
			{
				// Same flow again, for the measure text format and standardScaleMeasure.
				ListInitMeasureFormat(senderItem.Tag as ValleLia.Tools.TextFormatSetting);

				if (formatMeasure.TextSize >= 50 && standardScaleMeasure != 1)
				{
					if (Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false) == false)
					{
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dialog) == DialogResult.Yes)
						{
							standardScaleMeasure = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dialog.IsNext);
					}
				}

			}
		}

		/// <summary>
		/// スタイルの設定リスト
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClickMenuStripStyleSetMeasure(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripItem senderItem = sender as System.Windows.Forms.ToolStripItem;
			if (senderItem != null)
			{
				// The Tag holds a MeasureStyleSetting from splitButtonEtc4_DropDownButtonClick;
				// passing it through ListInitMeasureStyle also raises the edge mark flag when the
				// arrow changes.
				ListInitMeasureStyle(senderItem.Tag as ValleLia.Tools.MeasureStyleSetting);
			}
		}

		#endregion コントロール状態処理

		#region 文字
		/// <summary>
		/// TextFormat のフォント名が変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxFamilyName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A real change marks the format Custom and clears its name, so the saved format no
			// longer carries the library name; the family name is stored either way.
			if (formatText.FamilyName != comboBoxFamilyName.FamilyName)
			{
				formatText.Custom = true;
				formatText.FormatName = "";
			}
			formatText.FamilyName = comboBoxFamilyName.FamilyName;
		}

		/// <summary>
		/// TextFormat の文字サイズが変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxTextSize_TextChanged(object sender, System.EventArgs e)
		{
			// Comparing before assigning means only a real change marks the format and may prompt;
			// ExportSettings relies on this to call the handler on every save without reopening
			// the dialog for an unchanged size.
			if (formatText.TextSize != comboBoxTextSize.ValueDouble)
			{
				formatText.Custom = true;
				formatText.FormatName = "";

				// Example: with standardScaleText at its import default of -1, entering 60 shows
				// the information dialog, while entering 40, or any size once the scale is 1, does
				// not.
				if (comboBoxTextSize.ValueDouble >= 50 && standardScaleText != 1)
				{
					if (Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false) == false)
					{
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dialog) == DialogResult.Yes)
						{
							standardScaleText = 1;
						}
						// Written after every showing, whatever the answer, so this one
						// application-wide parameter controls the prompt for all three size boxes
						// and the menu handlers.
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dialog.IsNext);
					}
				}
			}
			formatText.TextSize = comboBoxTextSize.ValueDouble;
		}

		/// <summary>
		/// Ratio が変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxRatio_TextChanged(object sender, EventArgs e)
		{
			// The box percent becomes a factor, 120 becoming 1.2, and the comparison uses the
			// converted value, so a box refilled from the same format counts as unchanged only if
			// the round trip yields the same double.
			if (formatText.Magnification != comboBoxRatio.ValueDouble * 0.01)
			{
				formatText.Custom = true;
				formatText.FormatName = "";
			}
			formatText.Magnification = comboBoxRatio.ValueDouble * 0.01;
		}


		/// <summary>
		/// 「その他」ボタンがクリックされた
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc_ButtonClick(object sender, System.EventArgs e)
		{
			// A new dialog is built on every click and placed like a drop-down under etcButton,
			// using the button bounds converted to screen coordinates.
			dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Text);

			Size sz = dlgStyle.Size;
			Rectangle bounds = etcButton.Bounds;
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), sz);
			dlgStyle.Bounds = rect;

			dlgStyle.TabPageIndex = 0;
			dlgStyle.Format = formatText;
			// The dialog works with a background flag, so the transparence field is passed and
			// read back inverted.
			dlgStyle.Background = !transparenceText;
			dlgStyle.StandardScale = standardScaleText;

			// Only OK applies results: the returned format is copied into formatText through
			// ListInitText, which also refreshes the three boxes.
			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK)
			{
				ListInitText(dlgStyle.Format);
				transparenceText = !dlgStyle.Background;
				standardScaleText = dlgStyle.StandardScale;
			}

			// Clearing the field ends this dialog's use; the next click builds a fresh one.
			dlgStyle = null;
		}

		/// <summary>
		/// コントロールのドロップボタンが押されたときのコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc_DropDownButtonClick(object sender, System.EventArgs e)
		{
			// Emptied first, so items added by another drop-down button, with their different
			// click handlers, do not remain in the shared menu.
			this.contextMenuStripSizeSet.Items.Clear();
			//設定値を追加
			int count = this.textFormatSettings.Count;
			for (int i = 0; i < count; i++)
			{
				ValleLia.Tools.TextFormatSetting formatSCP = textFormatSettings[i];
				// Items are labelled by FormatName; the setting itself goes into the Tag of the
				// item just added, which is the last in the collection.
				this.contextMenuStripSizeSet.Items.Add(formatSCP.FormatName, null, new System.EventHandler(this.OnClickMenuStripSizeSetText));

				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = formatSCP;
			}

			// Shown just below the drop-down button: x of 0 and y of its height, relative to that
			// button.
			this.contextMenuStripSizeSet.Show(this.dropDownButton, 0, this.dropDownButton.Height);
		}
		#endregion

		#region 数値
		/// <summary>
		/// TextFormat のフォント名が変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxFamilyName2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Same rule as comboBoxFamilyName_SelectedIndexChanged, for the number format.
			if (formatNumber.FamilyName != comboBoxFamilyName2.FamilyName)
			{
				formatNumber.Custom = true;
				formatNumber.FormatName = "";
			}
			formatNumber.FamilyName = comboBoxFamilyName2.FamilyName;
		}

		/// <summary>
		/// TextFormat の文字サイズが変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxTextSize2_TextChanged(object sender, System.EventArgs e)
		{
			// Same change check and prompt as comboBoxTextSize_TextChanged, using
			// standardScaleNumber.
			if (formatNumber.TextSize != comboBoxTextSize2.ValueDouble)
			{
				formatNumber.Custom = true;
				formatNumber.FormatName = "";

				if (comboBoxTextSize2.ValueDouble >= 50 && standardScaleNumber != 1)
				{
					if (Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false) == false)
					{
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dialog) == DialogResult.Yes)
						{
							standardScaleNumber = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dialog.IsNext);
					}
				}
			}
			formatNumber.TextSize = comboBoxTextSize2.ValueDouble;
		}

		/// <summary>
		/// Ratio が変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxRatio2_TextChanged(object sender, EventArgs e)
		{
			// Same percent conversion as comboBoxRatio_TextChanged: a box value of 90 is stored as
			// 0.9.
			if (formatNumber.Magnification != comboBoxRatio2.ValueDouble * 0.01)
			{
				formatNumber.Custom = true;
				formatNumber.FormatName = "";
			}
			formatNumber.Magnification = comboBoxRatio2.ValueDouble * 0.01;
		}


		/// <summary>
		/// 「その他」ボタンがクリックされた
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc2_ButtonClick(object sender, System.EventArgs e)
		{
			// Same flow as splitButtonEtc_ButtonClick, for the number format with its own
			// transparence and standard scale fields.
			dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Text);

			Size sz = dlgStyle.Size;
			Rectangle bounds = etcButton2.Bounds;
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), sz);
			dlgStyle.Bounds = rect;

			dlgStyle.TabPageIndex = 0;
			dlgStyle.Format = formatNumber;
			dlgStyle.Background = !transparenceNumber;
			dlgStyle.StandardScale = standardScaleNumber;

			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK)
			{
				ListInitNumber(dlgStyle.Format);
				transparenceNumber = !dlgStyle.Background;
				standardScaleNumber = dlgStyle.StandardScale;
			}

			dlgStyle = null;
		}

		/// <summary>
		/// コントロールのドロップボタンが押されたときのコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc2_DropDownButtonClick(object sender, System.EventArgs e)
		{
			this.contextMenuStripSizeSet.Items.Clear();
			//設定値を追加
			int count = this.textFormatSettings.Count;
			for (int i = 0; i < count; i++)
			{
				ValleLia.Tools.TextFormatSetting formatSCP = textFormatSettings[i];
				// The number menu lists the same text format library, but its items route to
				// OnClickMenuStripSizeSetNumber.
				this.contextMenuStripSizeSet.Items.Add(formatSCP.FormatName, null, new System.EventHandler(this.OnClickMenuStripSizeSetNumber));

				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = formatSCP;
			}

			this.contextMenuStripSizeSet.Show(this.dropDownButton2, 0, this.dropDownButton2.Height);
		}
		#endregion

		#region 寸法
		/// <summary>
		/// TextFormat のフォント名が変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxFamilyName3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Same rule for the measure text format.
			if (formatMeasure.FamilyName != comboBoxFamilyName3.FamilyName)
			{
				formatMeasure.Custom = true;
				formatMeasure.FormatName = "";
			}
			formatMeasure.FamilyName = comboBoxFamilyName3.FamilyName;
		}

		/// <summary>
		/// TextFormat の文字サイズが変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxTextSize3_TextChanged(object sender, System.EventArgs e)
		{
			// Same change check and prompt, using standardScaleMeasure.
			if (formatMeasure.TextSize != comboBoxTextSize3.ValueDouble)
			{
				formatMeasure.Custom = true;
				formatMeasure.FormatName = "";

				if (comboBoxTextSize3.ValueDouble >= 50 && standardScaleMeasure != 1)
				{
					if (Application.Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false) == false)
					{
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dialog) == DialogResult.Yes)
						{
							standardScaleMeasure = 1;
						}
						Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", dialog.IsNext);
					}
				}
			}
			formatMeasure.TextSize = comboBoxTextSize3.ValueDouble;
		}

		/// <summary>
		/// Ratio が変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxRatio3_TextChanged(object sender, EventArgs e)
		{
			// Same percent conversion for the measure text format.
			if (formatMeasure.Magnification != comboBoxRatio3.ValueDouble * 0.01)
			{
				formatMeasure.Custom = true;
				formatMeasure.FormatName = "";
			}
			formatMeasure.Magnification = comboBoxRatio3.ValueDouble * 0.01;
		}


		/// <summary>
		/// 「その他」ボタンがクリックされた
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc3_ButtonClick(object sender, System.EventArgs e)
		{
			// The measure dialog also receives styleMeasure and billboardMeasure, and on OK hands
			// the format and the style back through their own ListInit methods.
			dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.MeasureFormat);

			Size sz = dlgStyle.Size;
			Rectangle bounds = etcButton3.Bounds;
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), sz);
			dlgStyle.Bounds = rect;

			dlgStyle.TabPageIndex = 0;
			dlgStyle.Format = formatMeasure;
			dlgStyle.MeasureStyle = styleMeasure;

			dlgStyle.StandardScale = standardScaleMeasure;
			dlgStyle.Billboard = billboardMeasure;
			dlgStyle.Background = !transparenceMeasure;

			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK)
			{
				ListInitMeasureFormat(dlgStyle.Format);
				// Passing the style through ListInitMeasureStyle raises the edge mark flag when
				// its arrow changes, so refreshing the box does not mark the dialog's style Custom
				// again.
				ListInitMeasureStyle(dlgStyle.MeasureStyle);
				billboardMeasure = dlgStyle.Billboard;
				transparenceMeasure = !dlgStyle.Background;
				standardScaleMeasure = dlgStyle.StandardScale;
			}

			dlgStyle = null;
		}

		/// <summary>
		/// コントロールのドロップボタンが押されたときのコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc3_DropDownButtonClick(object sender, System.EventArgs e)
		{
			this.contextMenuStripSizeSet.Items.Clear();
			//設定値を追加
			int count = this.textFormatSettings.Count;
			for (int i = 0; i < count; i++)
			{
				ValleLia.Tools.TextFormatSetting formatSCP = textFormatSettings[i];
				// The measure format menu also lists text formats, routing the choice to
				// OnClickMenuStripSizeSetMeasure.
				this.contextMenuStripSizeSet.Items.Add(formatSCP.FormatName, null, new System.EventHandler(this.OnClickMenuStripSizeSetMeasure));

				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = formatSCP;
			}

			this.contextMenuStripSizeSet.Show(this.dropDownButton3, 0, this.dropDownButton3.Height);
		}

		/// <summary>
		/// 「その他」ボタンがクリックされた
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc4_ButtonClick(object sender, System.EventArgs e)
		{
			dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.MeasureFormat);

			Size sz = dlgStyle.Size;
			Rectangle bounds = splitButtonEtc4.Bounds;
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), sz);
			dlgStyle.Bounds = rect;

			// Tab 1 opens the measure style page of the same dialog type that
			// splitButtonEtc3_ButtonClick opens on tab 0; everything else matches that handler.
			dlgStyle.TabPageIndex = 1;
			dlgStyle.Format = formatMeasure;
			dlgStyle.MeasureStyle = styleMeasure;

			dlgStyle.StandardScale = standardScaleMeasure;
			dlgStyle.Billboard = billboardMeasure;
			dlgStyle.Background = !transparenceMeasure;

			if (Application.ModalDialog.Show(dlgStyle) == DialogResult.OK)
			{
				ListInitMeasureFormat(dlgStyle.Format);
				ListInitMeasureStyle(dlgStyle.MeasureStyle);
				billboardMeasure = dlgStyle.Billboard;
				transparenceMeasure = !dlgStyle.Background;
				standardScaleMeasure = dlgStyle.StandardScale;
			}

			dlgStyle = null;
		}

		/// <summary>
		/// コントロールのドロップボタンが押されたときのコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void splitButtonEtc4_DropDownButtonClick(object sender, System.EventArgs e)
		{
			this.contextMenuStripSizeSet.Items.Clear();
			//設定値を追加
			int count = this.measureStyleSettings.Count;
			for (int i = 0; i < count; i++)
			{
				ValleLia.Tools.MeasureStyleSetting measureStyleSetting = measureStyleSettings[i];
				this.contextMenuStripSizeSet.Items.Add(measureStyleSetting.StyleName, null, new System.EventHandler(this.OnClickMenuStripStyleSetMeasure));

				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = measureStyleSetting;
			}

			this.contextMenuStripSizeSet.Show(this.splitButtonEtc4, 0, this.splitButtonEtc4.Height);
		}

		/// <summary>
		/// Edgemark が変更された
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxEdgeMark_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// While edgeMarkInvalidateMode is set, a selection change counts as loading, not a
			// user edit. The style is left untouched and the flag is cleared, so only the first
			// change event after loading is skipped. Loading raises the flag only when it changes
			// the selection, so the user's next real edit is not swallowed.
			if (edgeMarkInvalidateMode == false)
			{
				//読み込み中以外はここで設定
				if (styleMeasure.ArrowType1 != comboBoxEdgeMark.SelectedEdgeMarkName || styleMeasure.ArrowType2 != comboBoxEdgeMark.SelectedEdgeMarkName)
				{
					// Both ends are set from the one box, so a style whose two arrow types differ
					// is marked Custom and loses its name on the first edit outside loading, even
					// if the box still shows ArrowType1.
					styleMeasure.Custom = true;
					styleMeasure.StyleName = "";
				}
				styleMeasure.ArrowType1 = comboBoxEdgeMark.SelectedEdgeMarkName;
				styleMeasure.ArrowType2 = comboBoxEdgeMark.SelectedEdgeMarkName;
			}
			edgeMarkInvalidateMode = false;
		}
		#endregion
		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// エンターキーの同時フォーカス処理コントロールを登録する
		/// </summary>
		/// <param name="list"></param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// 文字サイズ
			list.Add(this.comboBoxTextSize, 0);
			// Group 0 gathers the three size boxes and group 1 the three ratio boxes; within each
			// group the order follows these calls.
			list.Add(this.comboBoxTextSize2, 0);
			list.Add(this.comboBoxTextSize3, 0);
			// 倍率
			list.Add(this.comboBoxRatio, 1);
			list.Add(this.comboBoxRatio2, 1);
			list.Add(this.comboBoxRatio3, 1);
		}

		#endregion

		/// <summary>
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			// With disposing true, the finally block makes base.Dispose(true) run even if
			// DisposeComponents throws, and the return skips the call below; a call with disposing
			// false goes straight to base.Dispose(false).
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);

				}
				return;
			}
			base.Dispose(disposing);
		}
	}
}
