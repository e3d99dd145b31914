/*
 * Provides the modal form for editing the text settings of measures: font, size, ratio, bold,
 * italic, spacing, margin, decimal digits, zero display, digit grouping, scale mode and billboard.
 * The caller builds it with a DrawingMode, may set AngleMeasureMode, fills the public properties,
 * shows it, then reads them back. The Is...Enable methods tell which fields hold a value. Combo
 * items come from Application.ValueLists in the constructor, and most boolean properties map to
 * fixed item indexes of those lists. The size-set menu copies a stored TextFormatSetting into the
 * font fields, and the dropper button closes the form with OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Forms;
using ValleLia.Tools;
using SizeF = System.Drawing.SizeF;
using ValleLia.Drawing;
using ValleLia.Entities;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 寸法のサイズ変更ダイアログ
	/// </summary>
	public class MeasureResizeDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineDigitNumber;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineTextCommaOff;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label5;
		private ValleLia.Forms.Controls.FontComboBox comboBoxFont;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineSize;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineRatio;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineItalic;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBold;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineCharVacancy;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineVerticalMargin;
		private System.Windows.Forms.GroupBox groupBox3;
		private ValleLia.Forms.Controls.FlatButton buttonSizeSet;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripSizeSet;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineTextShowZero;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Label labelPaperScale;
		private System.Windows.Forms.Label label6;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxStandardScale;
		private System.Windows.Forms.Label labelManualScale;
		/// <summary>
		/// The checked state of these two radio buttons, not the combo alone, encodes the
		/// StandardScale property.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButtonManualScale;
		private System.Windows.Forms.RadioButton radioButtonPaperScale;
		private ValleLia.Forms.Controls.FlatButton spuitButton;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBillboard;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// 角度寸法
		/// </summary>
		public bool AngleMeasureMode = false;
		private bool init;
	
		/// <summary>
		/// 寸法のサイズ変更ダイアログ
		/// </summary>
		public MeasureResizeDialog( DrawingMode drawingMode )
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			//倍率
			ValueList valueList;
			// A key with no list leaves its combo without items. The Ratio and StandardScale
			// combos are numeric and read through ValueDouble, so they take the value array. The
			// index-based combos take the name array.
			valueList = Application.ValueLists[ "Percent" ];
			if( valueList != null )
				this.comboBoxWithHeadlineRatio.Items.AddRange( valueList.GetValueArray() );
			//太字なし,	太字あり
			valueList = Application.ValueLists[ "BooleanDoCancel" ];
			if( valueList != null )
				this.comboBoxWithHeadlineBold.Items.AddRange( valueList.GetNameArray() );
			//斜体なし,	斜体あり
			valueList = Application.ValueLists[ "BooleanDoCancel" ];
			if( valueList != null )
				this.comboBoxWithHeadlineItalic.Items.AddRange( valueList.GetNameArray() );
			//小数点以下
			valueList = Application.ValueLists[ "DigitNumber" ];
			if( valueList != null )
				this.comboBoxWithHeadlineDigitNumber.Items.AddRange( valueList.GetNameArray() );
			//ゼロ非表示,	ゼロ表示
			valueList = Application.ValueLists[ "TextShowZero" ];
			if( valueList != null )
				this.comboBoxWithHeadlineTextShowZero.Items.AddRange( valueList.GetNameArray() );
			//三桁列区切り,	三桁区切り
			valueList = Application.ValueLists[ "Display" ];
			if( valueList != null )
				this.comboBoxWithHeadlineTextCommaOff.Items.AddRange( valueList.GetNameArray() );
			//文字サイズ
			valueList = Application.ValueLists[ "TextSizePaper" ];
			if( valueList != null )
				this.comboBoxWithHeadlineSize.Items.AddRange( valueList.GetNameArray() );
			//標準縮尺
			valueList = Application.ValueLists[ "ScaleDenominator" ];
			if( valueList != null )
				this.comboBoxStandardScale.Items.AddRange( valueList.GetValueArray() );
			//ビルボード
			valueList = Application.ValueLists[ "MeasureBillboard" ];
			if( valueList != null )
				this.comboBoxWithHeadlineBillboard.Items.AddRange( valueList.GetNameArray() );

			Application.ToolTip.Set( this.spuitButton, "MeasureResizeDialog.spuitButton", 2 );
			// The scale group stays disabled for any other drawing mode, though StandardScale can
			// still be read and set in code.
			bool isMeasureEntity = drawingMode == DrawingMode.MeasureEntity;
			groupBox6.Enabled = isMeasureEntity;

		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ep()
		{
			// Disposes the designer container, which owns contextMenuStripSizeSet because that
			// menu was created with it.
			if( components != null )
			{
					components.Dispose();
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureResizeDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineDigitNumber = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineTextCommaOff = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxWithHeadlineBillboard = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label5 = new System.Windows.Forms.Label();
			this.comboBoxFont = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxWithHeadlineSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineItalic = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineBold = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxWithHeadlineCharVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineVerticalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.comboBoxWithHeadlineTextShowZero = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.buttonSizeSet = new ValleLia.Forms.Controls.FlatButton();
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.labelPaperScale = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBoxStandardScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.labelManualScale = new System.Windows.Forms.Label();
			this.radioButtonManualScale = new System.Windows.Forms.RadioButton();
			this.radioButtonPaperScale = new System.Windows.Forms.RadioButton();
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// comboBoxWithHeadlineDigitNumber
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineDigitNumber, "comboBoxWithHeadlineDigitNumber");
			this.comboBoxWithHeadlineDigitNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineDigitNumber.Name = "comboBoxWithHeadlineDigitNumber";
			// 
			// comboBoxWithHeadlineTextCommaOff
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineTextCommaOff, "comboBoxWithHeadlineTextCommaOff");
			this.comboBoxWithHeadlineTextCommaOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineTextCommaOff.Name = "comboBoxWithHeadlineTextCommaOff";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxWithHeadlineBillboard);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.comboBoxFont);
			this.groupBox1.Controls.Add(this.comboBoxWithHeadlineSize);
			this.groupBox1.Controls.Add(this.comboBoxWithHeadlineRatio);
			this.groupBox1.Controls.Add(this.comboBoxWithHeadlineItalic);
			this.groupBox1.Controls.Add(this.comboBoxWithHeadlineBold);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxWithHeadlineBillboard
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineBillboard, "comboBoxWithHeadlineBillboard");
			this.comboBoxWithHeadlineBillboard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineBillboard.Name = "comboBoxWithHeadlineBillboard";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// comboBoxFont
			// 
			resources.ApplyResources(this.comboBoxFont, "comboBoxFont");
			this.comboBoxFont.Name = "comboBoxFont";
			this.comboBoxFont.SelectedIndexChanged += new System.EventHandler(this.formatChanged);
			// 
			// comboBoxWithHeadlineSize
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineSize, "comboBoxWithHeadlineSize");
			this.comboBoxWithHeadlineSize.Name = "comboBoxWithHeadlineSize";
			this.comboBoxWithHeadlineSize.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineSize_TextChanged);
			// 
			// comboBoxWithHeadlineRatio
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineRatio, "comboBoxWithHeadlineRatio");
			this.comboBoxWithHeadlineRatio.Name = "comboBoxWithHeadlineRatio";
			this.comboBoxWithHeadlineRatio.ValueType = ValleLia.Forms.Controls.ValueType.Percent;
			this.comboBoxWithHeadlineRatio.SelectedIndexChanged += new System.EventHandler(this.formatChanged);
			// 
			// comboBoxWithHeadlineItalic
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineItalic, "comboBoxWithHeadlineItalic");
			this.comboBoxWithHeadlineItalic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineItalic.Name = "comboBoxWithHeadlineItalic";
			this.comboBoxWithHeadlineItalic.SelectedIndexChanged += new System.EventHandler(this.formatChanged);
			// 
			// comboBoxWithHeadlineBold
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineBold, "comboBoxWithHeadlineBold");
			this.comboBoxWithHeadlineBold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineBold.Name = "comboBoxWithHeadlineBold";
			this.comboBoxWithHeadlineBold.SelectedIndexChanged += new System.EventHandler(this.formatChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineCharVacancy);
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineVerticalMargin);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxWithHeadlineCharVacancy
			// 
			resources.ApplyResources(this.textBoxWithHeadlineCharVacancy, "textBoxWithHeadlineCharVacancy");
			this.textBoxWithHeadlineCharVacancy.Name = "textBoxWithHeadlineCharVacancy";
			this.textBoxWithHeadlineCharVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Percent;
			this.textBoxWithHeadlineCharVacancy.TextChanged += new System.EventHandler(this.formatChanged);
			// 
			// textBoxWithHeadlineVerticalMargin
			// 
			resources.ApplyResources(this.textBoxWithHeadlineVerticalMargin, "textBoxWithHeadlineVerticalMargin");
			this.textBoxWithHeadlineVerticalMargin.Name = "textBoxWithHeadlineVerticalMargin";
			this.textBoxWithHeadlineVerticalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Percent;
			this.textBoxWithHeadlineVerticalMargin.TextChanged += new System.EventHandler(this.formatChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.comboBoxWithHeadlineTextShowZero);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadlineDigitNumber);
			this.groupBox3.Controls.Add(this.comboBoxWithHeadlineTextCommaOff);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// comboBoxWithHeadlineTextShowZero
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineTextShowZero, "comboBoxWithHeadlineTextShowZero");
			this.comboBoxWithHeadlineTextShowZero.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineTextShowZero.Name = "comboBoxWithHeadlineTextShowZero";
			// 
			// buttonSizeSet
			// 
			resources.ApplyResources(this.buttonSizeSet, "buttonSizeSet");
			this.buttonSizeSet.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.buttonSizeSet.DropDownButton = true;
			this.buttonSizeSet.FlatStyle = false;
			this.buttonSizeSet.Name = "buttonSizeSet";
			this.buttonSizeSet.ButtonClick += new System.EventHandler(this.buttonSizeSet_ButtonClick);
			// 
			// contextMenuStripSizeSet
			// 
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.labelPaperScale);
			this.groupBox6.Controls.Add(this.label6);
			this.groupBox6.Controls.Add(this.comboBoxStandardScale);
			this.groupBox6.Controls.Add(this.labelManualScale);
			this.groupBox6.Controls.Add(this.radioButtonManualScale);
			this.groupBox6.Controls.Add(this.radioButtonPaperScale);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// labelPaperScale
			// 
			resources.ApplyResources(this.labelPaperScale, "labelPaperScale");
			this.labelPaperScale.Name = "labelPaperScale";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// comboBoxStandardScale
			// 
			resources.ApplyResources(this.comboBoxStandardScale, "comboBoxStandardScale");
			this.comboBoxStandardScale.Name = "comboBoxStandardScale";
			this.comboBoxStandardScale.ValueType = ValleLia.Forms.Controls.ValueType.Percent;
			this.comboBoxStandardScale.Leave += new System.EventHandler(this.comboBoxStandardScale_Leave);
			// 
			// labelManualScale
			// 
			resources.ApplyResources(this.labelManualScale, "labelManualScale");
			this.labelManualScale.Name = "labelManualScale";
			// 
			// radioButtonManualScale
			// 
			resources.ApplyResources(this.radioButtonManualScale, "radioButtonManualScale");
			this.radioButtonManualScale.Name = "radioButtonManualScale";
			this.radioButtonManualScale.TabStop = true;
			this.radioButtonManualScale.UseVisualStyleBackColor = true;
			this.radioButtonManualScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
			// 
			// radioButtonPaperScale
			// 
			resources.ApplyResources(this.radioButtonPaperScale, "radioButtonPaperScale");
			this.radioButtonPaperScale.Name = "radioButtonPaperScale";
			this.radioButtonPaperScale.TabStop = true;
			this.radioButtonPaperScale.UseVisualStyleBackColor = true;
			this.radioButtonPaperScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.CheckOnClick = true;
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ShowText = false;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
			// 
			// MeasureResizeDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.buttonSizeSet);
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MeasureResizeDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.MeasureResizeDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// フォント名
		/// </summary>
		public string FontName
		{
			//文字
			get{ return this.comboBoxFont.FamilyName; }
			set{ this.comboBoxFont.FamilyName = value; }
		}
		/// <summary>
		/// 文字サイズ　※接線の長さ
		/// </summary>
		public double TextSize
		{
			// Value is in the same unit the labels show as mm. The setter refreshes both scale
			// labels right away, so they match before any TextChanged handling.
			get{ return this.comboBoxWithHeadlineSize.ValueDouble; }
			set
			{
				this.comboBoxWithHeadlineSize.ValueDouble = value;
				labelPaperScale.Text = string.Format( "( どの縮尺でも{0}mmの大きさで表示 )", this.TextSize );
				labelManualScale.Text = string.Format( "で{0}mmの大きさで表示 )", this.TextSize );
			}
		}
		/// <summary>
		/// 倍率
		/// </summary>
		public double Ratio
		{
			// The combo holds a percent and the property a fraction, so a shown 150 reads back as
			// 1.5, and setting 0.8 shows 80.
			get{ return this.comboBoxWithHeadlineRatio.ValueDouble * 0.01; }
			set{ this.comboBoxWithHeadlineRatio.ValueDouble = value * 100.0; }
		}
		/// <summary>
		/// 太字 ※非円弧
		/// </summary>
		public bool Bold
		{
			// Index 0 is the "on" entry of the BooleanDoCancel list. An empty selection (-1) reads
			// as false, so call IsBoldEnable to tell "off" from "no value".
			get{ return this.comboBoxWithHeadlineBold.SelectedIndex == 0; }
			set
			{
				if( value )
					this.comboBoxWithHeadlineBold.SelectedIndex = 0;
				else
					this.comboBoxWithHeadlineBold.SelectedIndex = 1;
			}
		}
		/// <summary>
		/// 斜体　※非円弧
		/// </summary>
		public bool Italic
		{
			// Uses the same index convention as Bold: 0 means on and 1 means off.
			get{ return this.comboBoxWithHeadlineItalic.SelectedIndex == 0; }
			set
			{
				if( value )
					this.comboBoxWithHeadlineItalic.SelectedIndex = 0;
				else
					this.comboBoxWithHeadlineItalic.SelectedIndex = 1;
			}
		}
		/// <summary>
		/// 字隙 ※非円弧
		/// </summary>
		public double CharVacancy
		{
			// Passed through as the percent-typed text box value, with no scaling, unlike Ratio.
			get{ return this.textBoxWithHeadlineCharVacancy.ValueDouble; }
			set{ this.textBoxWithHeadlineCharVacancy.ValueDouble = value; }
		}
		/// <summary>
		/// 上下余白
		/// </summary>
		public double VerticalMargin
		{
			get{ return this.textBoxWithHeadlineVerticalMargin.ValueDouble; }
			set{ this.textBoxWithHeadlineVerticalMargin.ValueDouble = value; }
		}
		/// <summary>
		/// 小数点以下 ※面積寸法
		/// </summary>
		public int DigitNumber
		{
			// The selected index itself is the digit count, which relies on the DigitNumber list
			// being ordered 0, 1, 2 and so on. No selection gives -1.
			get{ return this.comboBoxWithHeadlineDigitNumber.SelectedIndex; }
			set{ this.comboBoxWithHeadlineDigitNumber.SelectedIndex = value; }
		}
		/// <summary>
		/// ゼロ表示
		/// </summary>
		public bool TextShowZero
		{
			// Reversed from Bold: here index 1 means true, following the order of the TextShowZero
			// list.
			get{ return this.comboBoxWithHeadlineTextShowZero.SelectedIndex == 1; }
			set
			{
				if( value )
					this.comboBoxWithHeadlineTextShowZero.SelectedIndex = 1;
				else
					this.comboBoxWithHeadlineTextShowZero.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// 三桁区切り
		/// </summary>
		public bool TextCommaOff
		{
			// Index 1 of the Display list maps to true, and index 0 to false.
			get{ return this.comboBoxWithHeadlineTextCommaOff.SelectedIndex == 1; }
			set
			{
				if( value )
					this.comboBoxWithHeadlineTextCommaOff.SelectedIndex = 1;
				else
					this.comboBoxWithHeadlineTextCommaOff.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// 標準縮尺
		/// </summary>
		public double StandardScale
		{
			// Returns 0 for paper-based sizing and the denominator for a manual scale. A manual
			// scale whose value is 0 or less reads as 0, and -1 means neither radio is checked.
			get
			{
				if( this.radioButtonPaperScale.Checked )
					return 0;
				else if( this.radioButtonManualScale.Checked )
				{
					if( this.comboBoxStandardScale.ValueDouble <= 0.0 )
						return 0.0;
					else
						return this.comboBoxStandardScale.ValueDouble;
				}
				else
					return -1;
			}
			// Mirrors the getter: 0 checks the paper radio, a positive value checks manual and
			// stores it, and any negative value clears both radios so IsStandardScaleEnable turns
			// false.
			set
			{
				if( value == 0.0 )
				{
					this.radioButtonPaperScale.Checked = true;
					this.radioButtonManualScale.Checked = false;
				}
				else if( value > 0.0 )
				{
					this.radioButtonPaperScale.Checked = false;
					this.radioButtonManualScale.Checked = true;
					this.comboBoxStandardScale.ValueDouble = value;
				}
				else
				{
					this.radioButtonPaperScale.Checked = false;
					this.radioButtonManualScale.Checked = false;
				}
			}
		}
		/// <summary>
		/// スポイトボタン押下
		/// </summary>
		public bool SpuitChecked
		{
			// With CheckOnClick set, this reflects whether the dropper was toggled on, which lets
			// the caller tell a dropper close from a plain OK.
			get{ return this.spuitButton.Checked; }
			set{ this.spuitButton.Checked = value; }
		}
		/// <summary>
		/// 寸法のビルボード - true:true / false:false
		/// </summary>
		public bool Billboard
		{
			// Index 0 means true and index 1 means false. The setter maps the value to the index
			// the same way.
			get{ return this.comboBoxWithHeadlineBillboard.SelectedIndex == 0; }
			set
			{
				int index = ( !value ) ? 1 : 0;
				this.comboBoxWithHeadlineBillboard.SelectedIndex = index;
			}
		}

		/// <summary>
		/// 太字を変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsBoldEnable()
		{
			// An empty Text means no item is selected, so the caller should treat the field as
			// holding no value.
			return !string.IsNullOrEmpty( this.comboBoxWithHeadlineBold.Text );
		}

		/// <summary>
		/// 斜体を変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsItalicEnable()
		{
			return !string.IsNullOrEmpty( this.comboBoxWithHeadlineItalic.Text );
		}

		/// <summary>
		/// 字隙を変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsCharVacancyEnable()
		{
			return !string.IsNullOrEmpty( this.textBoxWithHeadlineCharVacancy.Text );
		}
		/// <summary>
		/// 上下余白を変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsVerticalMarginEnable()
		{
			return !string.IsNullOrEmpty( this.textBoxWithHeadlineVerticalMargin.Text );
		}

		/// <summary>
		/// 小数点以下の値を変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsDigitNumberEnable()
		{
			return !string.IsNullOrEmpty( this.comboBoxWithHeadlineDigitNumber.Text );
		}

		/// <summary>
		/// ゼロ表示を変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsTextShowZeroEnable()
		{
			return !string.IsNullOrEmpty( this.comboBoxWithHeadlineTextShowZero.Text );
		}

		/// <summary>
		/// 三桁区切りを変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsTextCommaOffEnable()
		{
			return !string.IsNullOrEmpty( this.comboBoxWithHeadlineTextCommaOff.Text );
		}

		/// <summary>
		/// 標準縮尺を変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsStandardScaleEnable()
		{
			// False only when StandardScale was set to a negative value and the user has not
			// picked a mode since.
			return ( radioButtonPaperScale.Checked || radioButtonManualScale.Checked );
		}
		/// <summary>
		/// 寸法のビルボードを変更できるか
		/// </summary>
		/// <returns>true なら変更可能</returns>
		public bool IsBillboardEnable()
		{
			return !string.IsNullOrEmpty( this.comboBoxWithHeadlineBillboard.Text );
		}

		/// <summary>
		/// リターンキーでフォーカス移動するコントロールを登録する
		/// </summary>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			// Both boxes share group 0, so Enter moves from the char spacing box to the vertical
			// margin box.
			list.Add( this.textBoxWithHeadlineCharVacancy, 0);
			list.Add( this.textBoxWithHeadlineVerticalMargin, 0);
		}

		/// <summary>
		/// 角度寸法で使用しないコントロールを隠す
		/// </summary>
		void HideNotusedControlsForAngleMeasure()
		{
			// Only top-level controls of the form are moved below. Controls inside groupBox3 keep
			// their places, and the group is shortened instead.
			this.comboBoxWithHeadlineTextShowZero.Visible = false;
			this.comboBoxWithHeadlineTextCommaOff.Visible = false;

			//移動
			Point commaOffLocation = this.comboBoxWithHeadlineTextCommaOff.Location;
			Point textShowZeroLocation = this.comboBoxWithHeadlineTextShowZero.Location;
			// This is the span from the top of TextShowZero to the bottom of TextCommaOff. For
			// example, with TextShowZero at Y 20, TextCommaOff at Y 50 and height 20, moveSize =
			// 50 + (20 - 20) = 50.
			int moveSize = commaOffLocation.Y + ( this.comboBoxWithHeadlineTextCommaOff.Height - textShowZeroLocation.Y );
			
			//隠したコントロールの分だけグループボックスを縮める
			int newGroupBox3Height = groupBox3.Height - moveSize;
			groupBox3.Height = newGroupBox3Height;
 			Point groupBox3Location = groupBox3.Location;
			int groupBox3LocationY = groupBox3Location.Y;
			foreach( Control control in this.Controls )
			{
				// Controls anchored to the bottom are skipped, because shrinking the form height
				// carries them up by themselves.
				if( ( control.Anchor & AnchorStyles.Bottom ) != AnchorStyles.Bottom )
				{
					Point controlLocation = control.Location;
					// A strict comparison, so groupBox3 itself and anything level with its top are
					// not moved.
					if( controlLocation.Y > groupBox3LocationY )
					{
						Point newLocation = control.Location;
						newLocation.Y -= moveSize;
						control.Location = newLocation;
					}
				}
			}
			this.Height -= moveSize;
		}

		private void formatChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// ロード時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MeasureResizeDialog_Load(object sender, System.EventArgs e)
		{
			if(this.AngleMeasureMode)
			{
				this.HideNotusedControlsForAngleMeasure();
			}
		}
		/// <summary>
		/// 文字サイズ設定ボタン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonSizeSet_ButtonClick(object sender, System.EventArgs e)
		{
			// The menu is rebuilt on every click, so it always lists the current
			// Application.TextFormatSettings in their stored order.
			this.contextMenuStripSizeSet.Items.Clear();
			int count = Application.TextFormatSettings.Count;
			for( int i = 0; i < count; i++ )
			{
				TextFormatSetting textFormatSetting = Application.TextFormatSettings[ i ];
				string caption = textFormatSetting.FormatName;
				this.contextMenuStripSizeSet.Items.Add( caption, null, new System.EventHandler( this.OnClickMenuStripSizeSet ) );
				int index = this.contextMenuStripSizeSet.Items.Count - 1;
				// The setting object rides on the item's Tag so the click handler can recover it
				// without an index lookup.
				this.contextMenuStripSizeSet.Items[ index ].Tag = textFormatSetting;
			}
			ValleLia.Forms.Controls.FlatButton button = this.buttonSizeSet;
			// Opens the menu just below the button's lower edge.
			this.contextMenuStripSizeSet.Show( button, 0,this.buttonSizeSet.Height );
		}
		/// <summary>
		/// 文字サイズ設定メニュー選択
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClickMenuStripSizeSet(object sender, System.EventArgs e)
		{
			ToolStripItem toolStripItem = sender as ToolStripItem;
			if( toolStripItem != null )
			{
				// Copies only the font-related fields. Scale, digits, zero display, grouping and
				// billboard keep their values. Setting TextSize here also refreshes the scale
				// labels.
				TextFormatSetting textFormatSetting = toolStripItem.Tag as TextFormatSetting;
				FontName = textFormatSetting.FamilyName;
				TextSize = textFormatSetting.TextSize;
				Ratio = textFormatSetting.Magnification;
				Bold = textFormatSetting.Bold;
				Italic = textFormatSetting.Italic;
				CharVacancy = textFormatSetting.Space;
				VerticalMargin = textFormatSetting.TopBottomMargin;
			}
		}
		/// <summary>
		/// 標準縮尺のフォーカス喪失
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxStandardScale_Leave(object sender, System.EventArgs e)
		{
			//０以下なら既定の縮尺に戻し、用紙基準にする
			if( this.comboBoxStandardScale.ValueDouble <= 0.0 )
			{
				// Resets the combo to 50 and then switches to paper scale. Checking the paper
				// radio raises CheckedChanged, which disables the combo.
				this.comboBoxStandardScale.ValueDouble = 50.0;
				this.StandardScale = 0.0;
			}
		}
		/// <summary>
		/// 標準尺度の選択イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButtonScale_CheckedChanged(object sender, System.EventArgs e)
		{
			// The combo is editable only in manual mode. This runs for both radios, so it covers
			// either one turning on or off.
			this.comboBoxStandardScale.Enabled = this.radioButtonManualScale.Checked;
		}

		/// <summary>
		/// 文字サイズ変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxWithHeadlineSize_TextChanged(object sender, System.EventArgs e)
		{
			// Keeps both hint labels in step while the user types a size, using the parsed
			// TextSize value rather than the raw text.
			labelPaperScale.Text = string.Format( "( どの縮尺でも{0}mmの大きさで表示 )", this.TextSize );
			labelManualScale.Text = string.Format( "で{0}mmの大きさで表示 )", this.TextSize );
		}

		/// <summary>
		/// スポイトボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SpuitButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it, and the caller then checks
			// SpuitChecked to see that the dropper caused the close.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// When finalizing, only the base class is called, and the designer components are left
			// alone.
			if (!disposing)
			{
				base.Dispose(false);
			}
			else
			{
				try
				{
					// The finally block ensures base.Dispose(true) still runs if disposing the
					// components throws.
					this.ep();
				}
				finally
				{
					base.Dispose(true);
				}
			}
		}
	}
}
