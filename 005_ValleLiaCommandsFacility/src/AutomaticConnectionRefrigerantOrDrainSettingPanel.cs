/*
 * A settings panel for automatic pipe connection that edits one
 * AutomaticConnectionRefrigerantOrDrainSetting for either refrigerant or drain piping. The
 * constructor loads layer, purpose and parts subset data files and fills the fixed choice lists.
 * SetSetting copies the setting into the controls: for refrigerant it keeps only the first tab,
 * and otherwise it adds the drain and slope tabs. GetSetting writes the control values back into
 * the same object, so SetSetting must run first. SetEnabled, called from SetSetting and the change
 * handlers, enables dependent controls and pushes the OK-button state to the owning dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Entities.Facility.PartsSubSet;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 自動配管冷媒／ドレン配管設定パネル
	/// </summary>
	public class AutomaticConnectionRefrigerantOrDrainSettingPanel : UserControl, IAutomaticConnectionSettingPanel
	{
		#region メンバー変数定義

		private TabControl		tabControl1;
		private TabPage			tabPage1;
		private Label			label12;
		private Label			label13;
		private CheckBox		roomUnitCheckBox;
		private Panel			panel1;
		private RadioButton		heightRadioButton1;
		private RadioButton		heightRadioButton2;
		private TextBox			partsSubSetRefrigerantPipeTextBox;
		private PictureBox		pictureBox3;
		private PictureBox		pictureBox2;
		private Label label6;
		private Label label5;
		private RadioButton		singleRadioButton;
		private RadioButton		doubleRadioButton;
		private Label			label4;
		private PictureBox		pictureBox1;
		private ValleLia.Forms.Controls.ValueBox	layerComboBoxWithHeadline;
		private Label			labelSubSet;
		private ValleLia.Forms.Controls.ObjectTreeComboBox	partsSubSetComboBoxWithHeadline;

		private TabPage tabPage2;
		private CheckBox useDrainHoseCheckBox;
		private PictureBox drainPictureBox;
		private CheckBox drainCheckBox;
		private TabPage tabPage3;
		private Label label7;
		private RadioButton tiltRadioButton2;
		private RadioButton tiltRadioButton1;
		private CheckBox tiltCheckBox;
		private ValleLia.Forms.Controls.ValueBox drainHeightComboBoxWithHeadline;
		private ValleLia.Forms.Controls.ValueBox drainLengthTextBoxWithHeadline1;
		private ValleLia.Forms.Controls.ValueBox drainLengthTextBoxWithHeadline2;
		private ValleLia.Forms.Controls.ValueBox tiltComboBox;
		private ValleLia.Forms.Controls.ValueBox drainHeightTextBoxWithHeadline;
		private ValleLia.Forms.Controls.ValueBox heightBaseComboBox;
		private ValleLia.Forms.Controls.ValueBox heightTextBoxWithHeadline2;
		private ValleLia.Forms.Controls.ValueBox heightComboBox;

		private System.ComponentModel.Container components = null;


		/// <summary>
		/// Held from SetSetting until GetSetting and changed in place by both; it is null before
		/// SetSetting, and the drain height handler writes to it.
		/// </summary>
		private AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionSetting  = null;
		/// <summary>
		/// SetEnabled(true) casts this to AutomaticConnectionSettingsDialog to switch its OK
		/// button.
		/// </summary>
		private Form settingDialog = null;

		/// <summary>
		/// Layer, purpose and parts subset data are loaded once in the constructor and only read
		/// afterwards.
		/// </summary>
		private LayerCreateItems	layerCreateItems = null;
		private PurposeInfos		purposeInfos	 = null;

		private PartsSubSetInfos	partsSubSetInfos = null;
		private PartsSubSetOrder	partsSubSetOrder = null;
		#endregion

		#region コンストラクション・デストラクション
		/// <summary>
		/// コンストラクター
		/// </summary>
		public AutomaticConnectionRefrigerantOrDrainSettingPanel( Form settingDialog )
		{
			InitializeComponent();
			this.settingDialog = settingDialog;

			//設定作成する配管パーツのロード
			this.layerCreateItems	= new LayerCreateItems();
			// Each data file is read from the LocalDataFiles directory.
			string filename			= "LayerInfos.dat";	//レイヤファイル名
			this.layerCreateItems.Load( ValleLia.Application.Directories.LocalDataFiles + filename );

			//系統、目的のロード
			this.purposeInfos		= new PurposeInfos();
			string purposeFileName	= "PurposeInfos.dat";	//系統、目的ファイル名
			this.purposeInfos.Load( ValleLia.Application.Directories.LocalDataFiles + purposeFileName );

			//継ぎ手、配管のロード
			PartsSubSetCreateItem	createItem = new PartsSubSetCreateItem();

			string partsfilename		= "PartsSubSetInfos.dat";//部材P／F情報ファイル名
			createItem.Load( ValleLia.Application.Directories.LocalDataFiles + partsfilename );
			// These two must be set before SetPartsSubSetComboBox runs further down, because it
			// reads both.
			this.partsSubSetInfos	= createItem.PartsSubSetInfos;
			this.partsSubSetOrder	= createItem.PartsSubSetOrder;

			// The same division text is the filter SetLayerComboBox applies to layers.
			this.label13.Text = "空調－配管";

			//配管高さ基準名称設定
			this.heightBaseComboBox.Items.Add( "天井" );
			// SetSetting and GetSetting map index 0 to HeightBaseTypes.FloorBase and index 1 to
			// CeilingBase, so this item order must stay in step with them.
			this.heightBaseComboBox.Items.Add( "床" );

			//冷媒用継手名称の初期設定
			partsSubSetRefrigerantPipeTextBox.Text = "自動(接続口の材料)";

			//勾配値
			ValueList list = ValleLia.Application.ValueLists["Slope"];
			// Copies the shared "Slope" list but skips entries whose Value is "0" or "1"; only the
			// values reach the combo box.
			ValueList slopeValues = new ValueList();		//勾配値
			foreach( ValueListItem item in list )
			{
				if( item.Value == "0" || item.Value == "1" )
				{
					continue;
				}
				slopeValues.Add( item.Name, item.Value );
			}
			this.tiltComboBox.Items.AddRange( slopeValues.GetValueArray() );	

			//ドレン高さ
			drainHeightComboBoxWithHeadline.Items.Add( "接続口より" );
			// Index 0 means measured from the connection and index 1 from the ceiling; SetSetting,
			// GetSetting, the change handler and SetPictureBoxImage all rely on this order.
			drainHeightComboBoxWithHeadline.Items.Add( "天井面より" );

			// The starting image is the one SetPictureBoxImage picks for hose checked and index 0.
			drainPictureBox.Image = ValleLia.Application.OtherImages.get_LanguageImage( "AutomaticConnectionSetting_DrainUp" );

			//部材継手／配管コンボボックス
			SetPartsSubSetComboBox();

			//天井高
			this.heightComboBox.Items.Clear();
			// Reads keys FloorHeight.0 to FloorHeight.9 and skips missing ones, so the history
			// never holds more than 10 entries, the same cap AddFloorHeightHistory keeps.
			for( int i = 0; i < 10; i++ )
			{
				if( ValleLia.Application.Parameters.ContainsKey( "CmdPanel.Facility.AutomaticConnectionRefrigerantOrDrainSettingPanel.FloorHeight." + i ) )
				{
					this.heightComboBox.Items.Add( ValleLia.Application.Parameters.GetDouble( "CmdPanel.Facility.AutomaticConnectionRefrigerantOrDrainSettingPanel.FloorHeight." + i, 0 ) );
				}
			}
		}

		/// <summary>
		/// 使用中のリソースを解放する
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region コンポーネント デザイナーで生成されたコード
		/// <summary>
		/// デザイナー サポートに必要なメソッド
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( AutomaticConnectionRefrigerantOrDrainSettingPanel ) );
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.roomUnitCheckBox = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.heightBaseComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.heightTextBoxWithHeadline2 = new ValleLia.Forms.Controls.ValueBox();
			this.heightComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.heightRadioButton1 = new System.Windows.Forms.RadioButton();
			this.heightRadioButton2 = new System.Windows.Forms.RadioButton();
			this.partsSubSetRefrigerantPipeTextBox = new System.Windows.Forms.TextBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.singleRadioButton = new System.Windows.Forms.RadioButton();
			this.doubleRadioButton = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.layerComboBoxWithHeadline = new ValleLia.Forms.Controls.ValueBox();
			this.labelSubSet = new System.Windows.Forms.Label();
			this.partsSubSetComboBoxWithHeadline = new ValleLia.Forms.Controls.ObjectTreeComboBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.drainHeightTextBoxWithHeadline = new ValleLia.Forms.Controls.ValueBox();
			this.drainLengthTextBoxWithHeadline2 = new ValleLia.Forms.Controls.ValueBox();
			this.drainLengthTextBoxWithHeadline1 = new ValleLia.Forms.Controls.ValueBox();
			this.drainHeightComboBoxWithHeadline = new ValleLia.Forms.Controls.ValueBox();
			this.useDrainHoseCheckBox = new System.Windows.Forms.CheckBox();
			this.drainPictureBox = new System.Windows.Forms.PictureBox();
			this.drainCheckBox = new System.Windows.Forms.CheckBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.tiltComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.label7 = new System.Windows.Forms.Label();
			this.tiltRadioButton2 = new System.Windows.Forms.RadioButton();
			this.tiltRadioButton1 = new System.Windows.Forms.RadioButton();
			this.tiltCheckBox = new System.Windows.Forms.CheckBox();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)( this.pictureBox3 )).BeginInit();
			((System.ComponentModel.ISupportInitialize)( this.pictureBox2 )).BeginInit();
			((System.ComponentModel.ISupportInitialize)( this.pictureBox1 )).BeginInit();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)( this.drainPictureBox )).BeginInit();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			resources.ApplyResources( this.tabControl1, "tabControl1" );
			this.tabControl1.Controls.Add( this.tabPage1 );
			this.tabControl1.Controls.Add( this.tabPage2 );
			this.tabControl1.Controls.Add( this.tabPage3 );
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources( this.tabPage1, "tabPage1" );
			this.tabPage1.Controls.Add( this.label12 );
			this.tabPage1.Controls.Add( this.label13 );
			this.tabPage1.Controls.Add( this.roomUnitCheckBox );
			this.tabPage1.Controls.Add( this.panel1 );
			this.tabPage1.Controls.Add( this.partsSubSetRefrigerantPipeTextBox );
			this.tabPage1.Controls.Add( this.pictureBox3 );
			this.tabPage1.Controls.Add( this.pictureBox2 );
			this.tabPage1.Controls.Add( this.label6 );
			this.tabPage1.Controls.Add( this.label5 );
			this.tabPage1.Controls.Add( this.singleRadioButton );
			this.tabPage1.Controls.Add( this.doubleRadioButton );
			this.tabPage1.Controls.Add( this.label4 );
			this.tabPage1.Controls.Add( this.pictureBox1 );
			this.tabPage1.Controls.Add( this.layerComboBoxWithHeadline );
			this.tabPage1.Controls.Add( this.labelSubSet );
			this.tabPage1.Controls.Add( this.partsSubSetComboBoxWithHeadline );
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// label12
			// 
			resources.ApplyResources( this.label12, "label12" );
			this.label12.Name = "label12";
			// 
			// label13
			// 
			resources.ApplyResources( this.label13, "label13" );
			this.label13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label13.Name = "label13";
			// 
			// roomUnitCheckBox
			// 
			resources.ApplyResources( this.roomUnitCheckBox, "roomUnitCheckBox" );
			this.roomUnitCheckBox.Name = "roomUnitCheckBox";
			this.roomUnitCheckBox.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources( this.panel1, "panel1" );
			this.panel1.Controls.Add( this.heightBaseComboBox );
			this.panel1.Controls.Add( this.heightTextBoxWithHeadline2 );
			this.panel1.Controls.Add( this.heightComboBox );
			this.panel1.Controls.Add( this.heightRadioButton1 );
			this.panel1.Controls.Add( this.heightRadioButton2 );
			this.panel1.Name = "panel1";
			// 
			// heightBaseComboBox
			// 
			resources.ApplyResources( this.heightBaseComboBox, "heightBaseComboBox" );
			this.heightBaseComboBox.Name = "heightBaseComboBox";
			this.heightBaseComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// heightTextBoxWithHeadline2
			// 
			resources.ApplyResources( this.heightTextBoxWithHeadline2, "heightTextBoxWithHeadline2" );
			this.heightTextBoxWithHeadline2.Name = "heightTextBoxWithHeadline2";
			this.heightTextBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// heightComboBox
			// 
			resources.ApplyResources( this.heightComboBox, "heightComboBox" );
			this.heightComboBox.Name = "heightComboBox";
			this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// heightRadioButton1
			// 
			resources.ApplyResources( this.heightRadioButton1, "heightRadioButton1" );
			this.heightRadioButton1.Name = "heightRadioButton1";
			this.heightRadioButton1.TabStop = true;
			this.heightRadioButton1.UseVisualStyleBackColor = true;
			this.heightRadioButton1.CheckedChanged += new System.EventHandler( this.heightRadioButton1_CheckedChanged );
			// 
			// heightRadioButton2
			// 
			resources.ApplyResources( this.heightRadioButton2, "heightRadioButton2" );
			this.heightRadioButton2.Name = "heightRadioButton2";
			this.heightRadioButton2.TabStop = true;
			this.heightRadioButton2.UseVisualStyleBackColor = true;
			this.heightRadioButton2.CheckedChanged += new System.EventHandler( this.heightRadioButton2_CheckedChanged );
			// 
			// partsSubSetRefrigerantPipeTextBox
			// 
			resources.ApplyResources( this.partsSubSetRefrigerantPipeTextBox, "partsSubSetRefrigerantPipeTextBox" );
			this.partsSubSetRefrigerantPipeTextBox.Name = "partsSubSetRefrigerantPipeTextBox";
			// 
			// pictureBox3
			// 
			resources.ApplyResources( this.pictureBox3, "pictureBox3" );
			this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// pictureBox2
			// 
			resources.ApplyResources( this.pictureBox2, "pictureBox2" );
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// label6
			// 
			resources.ApplyResources( this.label6, "label6" );
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources( this.label5, "label5" );
			this.label5.Name = "label5";
			// 
			// singleRadioButton
			// 
			resources.ApplyResources( this.singleRadioButton, "singleRadioButton" );
			this.singleRadioButton.Name = "singleRadioButton";
			this.singleRadioButton.TabStop = true;
			this.singleRadioButton.UseVisualStyleBackColor = true;
			// 
			// doubleRadioButton
			// 
			resources.ApplyResources( this.doubleRadioButton, "doubleRadioButton" );
			this.doubleRadioButton.Name = "doubleRadioButton";
			this.doubleRadioButton.TabStop = true;
			this.doubleRadioButton.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources( this.label4, "label4" );
			this.label4.Name = "label4";
			// 
			// pictureBox1
			// 
			resources.ApplyResources( this.pictureBox1, "pictureBox1" );
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// layerComboBoxWithHeadline
			// 
			resources.ApplyResources( this.layerComboBoxWithHeadline, "layerComboBoxWithHeadline" );
			this.layerComboBoxWithHeadline.Name = "layerComboBoxWithHeadline";
			this.layerComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// labelSubSet
			// 
			resources.ApplyResources( this.labelSubSet, "labelSubSet" );
			this.labelSubSet.Name = "labelSubSet";
			// 
			// partsSubSetComboBoxWithHeadline
			// 
			resources.ApplyResources( this.partsSubSetComboBoxWithHeadline, "partsSubSetComboBoxWithHeadline" );
			this.partsSubSetComboBoxWithHeadline.BoxOnly = true;
			this.partsSubSetComboBoxWithHeadline.Expand = true;
			this.partsSubSetComboBoxWithHeadline.Name = "partsSubSetComboBoxWithHeadline";
			// 
			// tabPage2
			// 
			resources.ApplyResources( this.tabPage2, "tabPage2" );
			this.tabPage2.Controls.Add( this.drainHeightTextBoxWithHeadline );
			this.tabPage2.Controls.Add( this.drainLengthTextBoxWithHeadline2 );
			this.tabPage2.Controls.Add( this.drainLengthTextBoxWithHeadline1 );
			this.tabPage2.Controls.Add( this.drainHeightComboBoxWithHeadline );
			this.tabPage2.Controls.Add( this.useDrainHoseCheckBox );
			this.tabPage2.Controls.Add( this.drainPictureBox );
			this.tabPage2.Controls.Add( this.drainCheckBox );
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// drainHeightTextBoxWithHeadline
			// 
			resources.ApplyResources( this.drainHeightTextBoxWithHeadline, "drainHeightTextBoxWithHeadline" );
			this.drainHeightTextBoxWithHeadline.Name = "drainHeightTextBoxWithHeadline";
			this.drainHeightTextBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.drainHeightTextBoxWithHeadline.ValueChanged += new System.EventHandler( this.drainHeightTextBoxWithHeadline_ValueChanged );
			// 
			// drainLengthTextBoxWithHeadline2
			// 
			resources.ApplyResources( this.drainLengthTextBoxWithHeadline2, "drainLengthTextBoxWithHeadline2" );
			this.drainLengthTextBoxWithHeadline2.Name = "drainLengthTextBoxWithHeadline2";
			this.drainLengthTextBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.drainLengthTextBoxWithHeadline2.ValueChanged += new System.EventHandler( this.drainLengthTextBoxWithHeadline2_ValueChanged );
			// 
			// drainLengthTextBoxWithHeadline1
			// 
			resources.ApplyResources( this.drainLengthTextBoxWithHeadline1, "drainLengthTextBoxWithHeadline1" );
			this.drainLengthTextBoxWithHeadline1.Name = "drainLengthTextBoxWithHeadline1";
			this.drainLengthTextBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.drainLengthTextBoxWithHeadline1.ValueChanged += new System.EventHandler( this.drainLengthTextBoxWithHeadline1_ValueChanged );
			// 
			// drainHeightComboBoxWithHeadline
			// 
			resources.ApplyResources( this.drainHeightComboBoxWithHeadline, "drainHeightComboBoxWithHeadline" );
			this.drainHeightComboBoxWithHeadline.Name = "drainHeightComboBoxWithHeadline";
			this.drainHeightComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.drainHeightComboBoxWithHeadline.SelectedIndexChanged += new System.EventHandler( this.drainHeightComboBoxWithHeadline_SelectedIndexChanged );
			// 
			// useDrainHoseCheckBox
			// 
			resources.ApplyResources( this.useDrainHoseCheckBox, "useDrainHoseCheckBox" );
			this.useDrainHoseCheckBox.Name = "useDrainHoseCheckBox";
			this.useDrainHoseCheckBox.UseVisualStyleBackColor = true;
			this.useDrainHoseCheckBox.CheckedChanged += new System.EventHandler( this.useDrainHoseCheckBox_CheckedChanged );
			// 
			// drainPictureBox
			// 
			resources.ApplyResources( this.drainPictureBox, "drainPictureBox" );
			this.drainPictureBox.Name = "drainPictureBox";
			this.drainPictureBox.TabStop = false;
			// 
			// drainCheckBox
			// 
			resources.ApplyResources( this.drainCheckBox, "drainCheckBox" );
			this.drainCheckBox.Name = "drainCheckBox";
			this.drainCheckBox.UseVisualStyleBackColor = true;
			this.drainCheckBox.CheckedChanged += new System.EventHandler( this.drainCheckBox_CheckedChanged );
			// 
			// tabPage3
			// 
			resources.ApplyResources( this.tabPage3, "tabPage3" );
			this.tabPage3.Controls.Add( this.tiltComboBox );
			this.tabPage3.Controls.Add( this.label7 );
			this.tabPage3.Controls.Add( this.tiltRadioButton2 );
			this.tabPage3.Controls.Add( this.tiltRadioButton1 );
			this.tabPage3.Controls.Add( this.tiltCheckBox );
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// tiltComboBox
			// 
			resources.ApplyResources( this.tiltComboBox, "tiltComboBox" );
			this.tiltComboBox.Name = "tiltComboBox";
			this.tiltComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			// 
			// label7
			// 
			resources.ApplyResources( this.label7, "label7" );
			this.label7.Name = "label7";
			// 
			// tiltRadioButton2
			// 
			resources.ApplyResources( this.tiltRadioButton2, "tiltRadioButton2" );
			this.tiltRadioButton2.Name = "tiltRadioButton2";
			this.tiltRadioButton2.TabStop = true;
			this.tiltRadioButton2.UseVisualStyleBackColor = true;
			// 
			// tiltRadioButton1
			// 
			resources.ApplyResources( this.tiltRadioButton1, "tiltRadioButton1" );
			this.tiltRadioButton1.Name = "tiltRadioButton1";
			this.tiltRadioButton1.TabStop = true;
			this.tiltRadioButton1.UseVisualStyleBackColor = true;
			// 
			// tiltCheckBox
			// 
			resources.ApplyResources( this.tiltCheckBox, "tiltCheckBox" );
			this.tiltCheckBox.Name = "tiltCheckBox";
			this.tiltCheckBox.UseVisualStyleBackColor = true;
			this.tiltCheckBox.CheckedChanged += new System.EventHandler( this.tiltCheckBox_CheckedChanged );
			// 
			// AutomaticConnectionRefrigerantOrDrainSettingPanel
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add( this.tabControl1 );
			this.Name = "AutomaticConnectionRefrigerantOrDrainSettingPanel";
			this.tabControl1.ResumeLayout( false );
			this.tabPage1.ResumeLayout( false );
			this.tabPage1.PerformLayout();
			this.panel1.ResumeLayout( false );
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)( this.pictureBox3 )).EndInit();
			((System.ComponentModel.ISupportInitialize)( this.pictureBox2 )).EndInit();
			((System.ComponentModel.ISupportInitialize)( this.pictureBox1 )).EndInit();
			this.tabPage2.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)( this.drainPictureBox )).EndInit();
			this.tabPage3.ResumeLayout( false );
			this.tabPage3.PerformLayout();
			this.ResumeLayout( false );
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 部材P／F名
		/// </summary>
		public string SubSetName
		{
			// For refrigerant the visible text box supplies the name. Otherwise the name comes
			// from the selected PartsSubSetInfo, or "" when nothing is selected or the selection
			// is another type.
			get
			{
				//冷媒の際には別名
				if( this.partsSubSetRefrigerantPipeTextBox.Visible )
				{
					return this.partsSubSetRefrigerantPipeTextBox.Text;
				}
				else	
				{
					//部材継手
					PartsSubSetInfo info = partsSubSetComboBoxWithHeadline.SelectedObject as PartsSubSetInfo;
					if( info != null )
					{
						return info.Name;
					}
				}

				return "";
			}
		}
		#endregion
		#region 公開関数

		/// <summary>
		/// 子クラスで各オブジェクトを操作させるためにコントロールを以下の関数で渡す
		/// </summary>
		/// <param name="setting">配管設定情報を呼べた情報</param>
		public virtual void SetSetting( AutomaticConnectionSetting setting )
		{
			// A direct cast, so passing any other setting type throws InvalidCastException.
			AutomaticConnectionRefrigerantOrDrainSetting refrigerant = (AutomaticConnectionRefrigerantOrDrainSetting)setting;

			this.automaticConnectionSetting = refrigerant;

			//配管レイヤ
			SetLayerComboBox( refrigerant );

			//単・並列
			singleRadioButton.Checked	= this.automaticConnectionSetting.IsSingle;
			doubleRadioButton.Checked	= !this.automaticConnectionSetting.IsSingle;

			//配管高さ基準
			this.heightRadioButton1.Checked = this.automaticConnectionSetting.IsFloorHeight;
			this.heightRadioButton2.Checked = !this.automaticConnectionSetting.IsFloorHeight;

			// Any HeightBaseType other than FloorBase selects index 1.
			if( this.automaticConnectionSetting.HeightBaseType == AutomaticConnectionRefrigerantOrDrainSetting.HeightBaseTypes.FloorBase )
			{
				this.heightBaseComboBox.SelectedIndex = 0;
			}
			else
			{
				this.heightBaseComboBox.SelectedIndex = 1;
			}

			//室内機設置
			this.heightComboBox.ValueDouble				= this.automaticConnectionSetting.FloorHeight;
			this.heightTextBoxWithHeadline2.ValueDouble	= this.automaticConnectionSetting.OffSetHeight;

			//室内機設置
			this.roomUnitCheckBox.Checked	= this.automaticConnectionSetting.IsRoomUnit;
	
			//いちオプションごとにパネルのコントロール等の作り変え
			if( this.automaticConnectionSetting.IsRefrigerantPurpose == true )
			{
				//冷媒の場合は最初しかいらない
				if( this.tabControl1.TabCount > 1 )
				{
					// Removes the page at index 1 until only tabPage1 is left. The removed pages
					// stay in their fields, so the drain branch can add them back later.
					do
					{
						this.tabControl1.TabPages.RemoveAt( 1 );
					}
					while( this.tabControl1.TabCount > 1 );
				}

				//部材継手
				this.partsSubSetRefrigerantPipeTextBox.Visible	= true;
				this.partsSubSetComboBoxWithHeadline.Visible	= false;

			}
			else
			{
				//ドレンの場合は二つのページを足す
				if( this.tabControl1.TabCount < 2 )
				{
					// Adds the pages back in tab order, but only when they are missing, so
					// repeated calls never duplicate them.
					TabPage page = this.tabPage2;
					this.tabControl1.TabPages.Add( page );
					TabPage page2 = this.tabPage3;
					this.tabControl1.TabPages.Add( page2 );
				}

				//部材継手
				this.partsSubSetRefrigerantPipeTextBox.Visible	= false;
				this.partsSubSetComboBoxWithHeadline.Visible	= true;

				//部材継手セット
				SetSubsetName( this.automaticConnectionSetting.MaterialName );

				this.drainCheckBox.Checked = this.automaticConnectionSetting.IsDrainUp;
				
				AutomaticConnectionRefrigerantOrDrainSetting drain = this.automaticConnectionSetting;

				// Loads the value for the opposite base on purpose. With IsDrainUpFromCeiling
				// true, FromConnection 100 and FromCeiling 300, the box gets 100. Switching the
				// index to 1 makes the handler store 100 back into FromConnection and show 300.
				if( drain.IsDrainUpFromCeiling == true )
				{
					this.drainHeightTextBoxWithHeadline.ValueDouble	= drain.DrainHeightFromConnection;
				}
				else
				{
					this.drainHeightTextBoxWithHeadline.ValueDouble	= drain.DrainHeightFromCeiling;
				}

				// Resetting to -1 first makes the next assignment a real index change, so the
				// swapping handler runs even if the index was already the target.
				this.drainHeightComboBoxWithHeadline.SelectedIndex = -1;
				int heightType;
				if( this.automaticConnectionSetting.IsDrainUpFromCeiling )
				{
					heightType = 1;
				}
				else
				{
					heightType = 0;
				}
				this.drainHeightComboBoxWithHeadline.SelectedIndex = heightType;
				
				this.drainLengthTextBoxWithHeadline1.ValueDouble = this.automaticConnectionSetting.DrainLength1;
				this.drainLengthTextBoxWithHeadline2.ValueDouble = this.automaticConnectionSetting.DrainLength2;

				this.useDrainHoseCheckBox.Checked = this.automaticConnectionSetting.UseDrainHose;

				this.tiltCheckBox.Checked = this.automaticConnectionSetting.IsTilt;
				// The stored gradient is a fraction shown as "1/N", with N = 1/GradientValue
				// rounded to 4 places; 0.01 shows as "1/100".
				double gradientValue	= Calc.Round( 1 / this.automaticConnectionSetting.GradientValue, 4 );

				string gradientString	= "1/";
				tiltComboBox.Text = gradientString + gradientValue.ToString();

				// The first tilt radio means not shaft-based and the second means shaft-based.
				byte gradientIndex		= ( this.automaticConnectionSetting.IsTiltBaseShaft == false ) ? (byte)1: (byte)0;

				this.tiltRadioButton1.Checked = gradientIndex == 1;
				this.tiltRadioButton2.Checked = this.automaticConnectionSetting.IsTiltBaseShaft;

				//PictureBox等の追加
				SetPictureBoxImage();
			}

			// Runs after every control is filled, so the OK button matches the loaded values.
			SetEnabled( true );
		}
		/// <summary>
		/// 子クラスで各オブジェクトを操作させるためにコントロールを以下の関数で渡す
		/// </summary>
		/// <returns>おブジェクトの配管設定情報を渡す配管設定情報</returns>
		public virtual AutomaticConnectionSetting GetSetting()
		{
			//配管レイヤ名と系・項目
			this.automaticConnectionSetting.LayerName = this.layerComboBoxWithHeadline.Text;

			// For drain the purpose is recomputed from the chosen layer. For refrigerant it keeps
			// what SetLayerComboBox assigned when the stored layer name matched.
			if( this.automaticConnectionSetting.IsRefrigerantPurpose == false )
			{
				LayerInfo setLayer = this.layerComboBoxWithHeadline.SelectedItem as LayerInfo;

				if( setLayer != null )
				{
					this.automaticConnectionSetting.SystemPurpose	= purposeInfos.GetPurposeType( setLayer.PurposeName );
				}
			}

			//単・並列
			this.automaticConnectionSetting.IsSingle	= this.singleRadioButton.Checked;

			//配管高さ基準
			this.automaticConnectionSetting.IsFloorHeight = heightRadioButton1.Checked;

			// Index 0 gives FloorBase; any other index, including -1, gives CeilingBase.
			if( this.heightBaseComboBox.SelectedIndex == 0 )
			{
				this.automaticConnectionSetting.HeightBaseType = AutomaticConnectionRefrigerantOrDrainSetting.HeightBaseTypes.FloorBase;
			}
			else
			{
				this.automaticConnectionSetting.HeightBaseType = AutomaticConnectionRefrigerantOrDrainSetting.HeightBaseTypes.CeilingBase;
			}
			// The floor height is saved even when the offset option is chosen, where its box is
			// disabled.
			this.automaticConnectionSetting.FloorHeight	= this.heightComboBox.ValueDouble;
			this.automaticConnectionSetting.OffSetHeight = this.heightTextBoxWithHeadline2.ValueDouble;

			//室内機設置
			this.automaticConnectionSetting.IsRoomUnit = roomUnitCheckBox.Checked;

			if( this.automaticConnectionSetting.IsRefrigerantPurpose == false )
			{
				//部材継手セット
				this.automaticConnectionSetting.MaterialName = "";

				PartsSubSetInfo info = partsSubSetComboBoxWithHeadline.SelectedObject as PartsSubSetInfo;

				if( info != null )
				{
					this.automaticConnectionSetting.MaterialName	= info.Name;
				}

				// ドレンドレン上げ設定
				this.automaticConnectionSetting.IsDrainUp = drainCheckBox.Checked;

				//
				//ドレンドレン上げ高さ
				//
				// 天井高さからの設定
				//
				if( drainHeightComboBoxWithHeadline.SelectedIndex == 1 )
				{
					this.automaticConnectionSetting.DrainHeightFromCeiling	= drainHeightTextBoxWithHeadline.ValueDouble;
				}
				else
				{
					// 接続口からの設定
					this.automaticConnectionSetting.DrainHeightFromConnection	= drainHeightTextBoxWithHeadline.ValueDouble;
				}
				// ドレン長Ｌ１、長Ｌ２
				this.automaticConnectionSetting.DrainLength1 = drainLengthTextBoxWithHeadline1.ValueDouble;
				this.automaticConnectionSetting.DrainLength2 = drainLengthTextBoxWithHeadline2.ValueDouble;
				// Ｌ２始点(天井または接続口)
				if( drainHeightComboBoxWithHeadline.SelectedIndex == 0 )
				{
					this.automaticConnectionSetting.IsDrainUpFromCeiling = false;
				}
				else
				{
					this.automaticConnectionSetting.IsDrainUpFromCeiling = true;
				}

				// ドレンホース
				this.automaticConnectionSetting.UseDrainHose		 = useDrainHoseCheckBox.Checked;
				// 勾配・・・チェックボックスと値
				this.automaticConnectionSetting.IsTilt				 = tiltCheckBox.Checked;
				// The "1/N" text that SetSetting wrote is passed to StringConvert.Calculate to get
				// the stored gradient.
				this.automaticConnectionSetting.GradientValue		 = StringConvert.Calculate( tiltComboBox.Text );
				this.automaticConnectionSetting.IsTiltBaseShaft		 = tiltRadioButton2.Checked;
			}

			// 天井高さをリストに入れる（重複はしない）　現状のUIのままでは、AutomaticConnectionSetting(DrainType)はパネル作成ごとに切り替わるので履歴は保持できない。
			AddFloorHeightHistory( automaticConnectionSetting.FloorHeight );
			return this.automaticConnectionSetting;
		}
		/// <summary>
		/// 子クラスで配管設定のパラメータチェック
		/// </summary>
		/// <param name="invalidMessages">パラメータエラーのメッセージ用リスト</param>
		/// <returns>エラー反映</returns>
		public virtual bool IsValidParameters( ref string[] invalidMessages )
		{
			// invalidMessages is left unchanged; validity follows the same rule as the OK button.
			return GetOKEnabled();
		}
		#endregion
		#region 内部関数

		/// <summary>
		/// 作成可能レイヤから参照できる天井高さのリストに追加する
		/// 重複したら追加しない
		/// </summary>
		void AddFloorHeightHistory( double height )
		{
			//リストに天井高さの履歴を残す
			if( heightComboBox.Items.Contains( height ) == false )
			{
				// Contains compares the boxed doubles exactly, so only an identical height counts
				// as a duplicate. New heights go to the top.
				heightComboBox.Items.Insert( 0, height );

				//11個になったところで最後の一つを削除
				if( heightComboBox.Items.Count > 10 )
				{
					// With 10 entries, inserting one gives 11, and removing index 10 drops the
					// oldest.
					do
					{
						heightComboBox.Items.RemoveAt( 10 );
					}
					while ( heightComboBox.Items.Count > 10 );
				}
			}
			// Set whether or not the height was new, so the combo shows the saved value.
			heightComboBox.ValueDouble = height;
		}


		/// <summary>
		/// 各ボタン、テキストボックスの表示、非表示を判定する
		/// </summary>
		private void SetEnabled( bool okButton )
		{
			// The first height radio enables the fixed floor height, and the second enables the
			// base and offset pair.
			this.heightComboBox.Enabled			= this.heightRadioButton1.Checked;
			this.heightBaseComboBox.Enabled		= this.heightRadioButton2.Checked;
			this.heightTextBoxWithHeadline2.Enabled = this.heightRadioButton2.Checked;

			// Drain and slope controls are only updated when their tabs are present, which is the
			// drain case.
			if( this.tabControl1.TabCount > 1 )
			{
				this.drainHeightTextBoxWithHeadline.Enabled		= this.drainCheckBox.Checked;
				this.drainLengthTextBoxWithHeadline1.Enabled	= this.drainCheckBox.Checked;
				this.drainLengthTextBoxWithHeadline2.Enabled	= this.drainCheckBox.Checked;
				this.drainHeightComboBoxWithHeadline.Enabled	= this.drainCheckBox.Checked;
				this.useDrainHoseCheckBox.Enabled				= this.drainCheckBox.Checked;
				
				this.tiltComboBox.Enabled						= this.tiltCheckBox.Checked;
				this.label7.Enabled								= this.tiltCheckBox.Checked;
				this.tiltRadioButton1.Enabled					= this.tiltCheckBox.Checked;
				this.tiltRadioButton2.Enabled					= this.tiltCheckBox.Checked;
			}

			// Only changes that can affect validity pass true; the parameterless overload skips
			// the dialog.
			if( okButton == true )
			{
				AutomaticConnectionSettingsDialog dialog = (AutomaticConnectionSettingsDialog)this.settingDialog;
				dialog.SetEnabledOKButton( GetOKEnabled() );
			}
		}

		/// <summary>
		/// OKボタン以外の有効状態を判定する
		/// </summary>
		private void SetEnabled()
		{
			SetEnabled( false );
		}
		/// <summary>
		/// OKボタンが有効かどうかを判定する
		/// </summary>
		bool GetOKEnabled()
		{
			//配管レイヤが未選択の場合はＮＧ
			if( this.layerComboBoxWithHeadline.SelectedIndex < 0 )
			{
				return false;
			}

			//ドレン配管用のパネル
			if( this.tabControl1.TabCount > 1 && drainCheckBox.Checked == true )
			{
				//ドレン高さの確認
				if( drainHeightTextBoxWithHeadline.ValueDouble == 0 )
				{
					return false;
				}

				//ドレン長さ１
				if( drainLengthTextBoxWithHeadline1.ValueDouble <= 0 )
				{
					return false;
				}
				//ドレン長さ２
				if( drainLengthTextBoxWithHeadline2.ValueDouble <= 0 )
				{
					return false;
				}
			}
			
			return true;
		}
		/// <summary>
		/// レイヤコンボボックスの作り替え
		/// </summary>
		void SetLayerComboBox( AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionSetting )
		{
			bool isRefrigerant	= automaticConnectionSetting.IsRefrigerantPurpose;
			string name			= automaticConnectionSetting.LayerName;

			//いったん初期化
			layerComboBoxWithHeadline.Items.Clear();
			layerComboBoxWithHeadline.Colors = null;

			//配管レイヤ名
			LayerCreateItem createItem = this.layerCreateItems.Items[this.layerCreateItems.SelectedIndex];

			if( createItem == null )
			{
				return;
			}

			int setIndex = -1;

			//配管レイヤ名を列挙
			foreach( LayerInfo layerInfo in createItem.LayerInfos.Infos.Values )
			{
				if( layerInfo.Division != "空調－配管" )
				{
					continue;
				}

				//目的名が冷媒同士、冷媒以外同士
				string purposeType	= this.purposeInfos.GetPurposeType( layerInfo.PurposeName );
				// Keeps a layer only when it is refrigerant exactly when the setting is
				// refrigerant.
				if( isRefrigerant != (purposeType == "冷媒") )
				{
					continue;
				}
				
				//目的が一致したものはリストに取り込む
				this.layerComboBoxWithHeadline.Items.Add( layerInfo );

				// A name match also writes the purpose into the setting; if several layers share
				// the name, the last one wins.
				if( layerInfo.Name == name )
				{
					automaticConnectionSetting.SystemPurpose	= purposeType;
					setIndex = this.layerComboBoxWithHeadline.Items.Count - 1;
				}
			}

			// Colors is a parallel array, one pen color for each item in the same order.
			int colorCount	= layerComboBoxWithHeadline.Items.Count;

			if( colorCount == 0 )
			{
				//レイヤがなければもどる
				return;
			}

			//カラーマトリクスの作成
			this.layerComboBoxWithHeadline.Colors = new Color[colorCount];
			for( int i = 0; i < colorCount; i++ )
			{
				layerComboBoxWithHeadline.Colors[i] = ValleLia.Application.Colors[(this.layerComboBoxWithHeadline.Items[i] as LayerInfo).PenColor].Color;
			}

			//選択の値
			int selectIndex;
			// When the stored layer name is not found, the first listed layer is chosen.
			if( setIndex >= 0 )
			{
				selectIndex = setIndex;
			}
			else
			{
				selectIndex = 0;
			}

			layerComboBoxWithHeadline.SelectedIndex = selectIndex;
		}
		/// <summary>
		/// 部材P／F情報のコンボボックスを設定する
		/// </summary>
		void SetPartsSubSetComboBox()
		{
			// The first pass follows partsSubSetOrder and skips keys missing from Infos. The
			// second pass adds any remaining pipe entries. Only pipe entries that are not electric
			// are kept.
			PartsSheets sheetManager = new PartsSheets();

			Dictionary<string,object> items = new Dictionary<string, object>();

			PartsSubSetInfo info;

			for( int i = 0; i < partsSubSetOrder.Count; i++ )
			{
				string key = partsSubSetOrder[i];

				if( partsSubSetInfos.Infos.ContainsKey( key ) == false )
				{
					continue;
				}

				info = partsSubSetInfos.Infos[key];

				// Called before the IsPipe and IsElectric checks, which read the same info and
				// sheet manager.
				PartsSubSetFunctions.SetDefaultFolderAndSizeCategory( info, sheetManager );

				// 種類はパイプ
				if( info != null && items.ContainsKey( key ) == false &&
					PartsSubSetFunctions.IsPipe( info, sheetManager ) == true &&
					PartsSubSetFunctions.IsElectric( info, sheetManager ) == false )
				{
					string subsetKey = PartsSubSetFunctions.GetSubsetKey( info, sheetManager );
					// Entries are keyed by subset key, so an info reached in both passes is stored
					// once.
					items[subsetKey] = info;
				}
			}

			//部材継手P／F情報を、種類で絞りこんで構成しなかった時にコンボボックスに追加する
			foreach( string key in this.partsSubSetInfos.Infos.Keys )
			{
				if( items.ContainsKey( key ) == true )
				{
					continue;
				}

				info = this.partsSubSetInfos.Infos[key];

				PartsSubSetFunctions.SetDefaultFolderAndSizeCategory( info, sheetManager );

				if( info != null &&
					PartsSubSetFunctions.IsPipe( info, sheetManager ) == true &&
					PartsSubSetFunctions.IsElectric( info, sheetManager ) == false )
				{
					string subsetKey = PartsSubSetFunctions.GetSubsetKey( info, sheetManager );
					items[subsetKey] = info;
				}
			}

			// The sorter built from partsSubSetOrder sets the tree's display order.
			partsSubSetComboBoxWithHeadline.TreeViewNodeSorter	= new TreeComboBoxSorter( this.partsSubSetOrder );
			partsSubSetComboBoxWithHeadline.Items	= items;
		}
		/// <summary>
		/// 継手・配管名からコンボボックスの値を決定する。
		/// </summary>
		/// <param name="subsetName">部材継手情報名</param>
		void SetSubsetName( string subsetName )
		{
			if( !string.IsNullOrEmpty( subsetName ) )
			{
				// Matches the name against the last '\\'-separated segment of each key, so key
				// "A\\B\\Pipe" matches "Pipe", and the first match wins.
				foreach( string key in ((Dictionary<string,object>)partsSubSetComboBoxWithHeadline.Items).Keys )
				{
					if( subsetName == key.Split('\\')[key.Split( '\\' ).Length-1] )
					{
						partsSubSetComboBoxWithHeadline.SelectedPath	= key;
						return;
					}
				}
			}

			//部材継手名の情報が無ければ部材継手セットの一番上の選択する
			partsSubSetComboBoxWithHeadline.SelectFirstPath();
		}

		/// <summary>
		/// PictureBoxの画像を必要に応じて変更する
		/// </summary>
		void SetPictureBoxImage()
		{
			// ドレンホース
			if( this.useDrainHoseCheckBox.Checked == true )
			{
				// 接続口から
				if( drainHeightComboBoxWithHeadline.SelectedIndex == 0 )
				{
					// The image follows hose checked or not, paired with the base index. Index 0
					// picks the connection image, and any other index picks the ceiling one.
					this.drainPictureBox.Image = ValleLia.Application.OtherImages.get_LanguageImage( "AutomaticConnectionSetting_DrainUp" );
				}
				// 天井から
				else
				{
					this.drainPictureBox.Image = ValleLia.Application.OtherImages.get_LanguageImage( "AutomaticConnectionSetting_DrainUpCeiling" );
				}
			}
			// ドレンホースじゃない
			else
			{
				// 接続口から
				if( this.drainHeightComboBoxWithHeadline.SelectedIndex == 0 )
				{
					this.drainPictureBox.Image = ValleLia.Application.OtherImages.get_LanguageImage( "AutomaticConnectionSetting_Up" );
				}
				// 天井から
				else
				{
					this.drainPictureBox.Image = ValleLia.Application.OtherImages.get_LanguageImage( "AutomaticConnectionSetting_UpCeiling" );
				}
			}
		}
		#endregion
		#region イベント
		/// <summary>
		/// Height radios and the slope checkbox only change which controls are enabled, so the OK
		/// button is not re-evaluated.
		/// </summary>
		private void heightRadioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			this.SetEnabled();
		}
		private void heightRadioButton2_CheckedChanged(object sender, System.EventArgs e)
		{
			this.SetEnabled();
		}
		/// <summary>
		/// Drain-up turns the drain value checks in GetOKEnabled on or off, so the OK button is
		/// updated.
		/// </summary>
		private void drainCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.SetEnabled( true );
		}
		/// <summary>
		/// Needs SetSetting to have run, since it writes to the stored setting.
		/// </summary>
		private void drainHeightComboBoxWithHeadline_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetPictureBoxImage();

			//高さ基準がかわっているのでテキストボックスの値を取りかえる
			if( drainHeightComboBoxWithHeadline.SelectedIndex == 1 )
			{
				// Switching to ceiling saves the box value as the connection height and then shows
				// the ceiling height. With box 100 and FromCeiling 300, FromConnection becomes 100
				// and the box shows 300.
				this.automaticConnectionSetting.DrainHeightFromConnection	= this.drainHeightTextBoxWithHeadline.ValueDouble;
				this.drainHeightTextBoxWithHeadline.ValueDouble				= this.automaticConnectionSetting.DrainHeightFromCeiling;
			}
			else if( drainHeightComboBoxWithHeadline.SelectedIndex == 0 )
			{
				this.automaticConnectionSetting.DrainHeightFromCeiling		= this.drainHeightTextBoxWithHeadline.ValueDouble;
				this.drainHeightTextBoxWithHeadline.ValueDouble				= this.automaticConnectionSetting.DrainHeightFromConnection;
			}
		}
		/// <summary>
		/// Each drain value change re-checks the non-zero and positive rules behind the OK button.
		/// </summary>
		private void drainHeightTextBoxWithHeadline_ValueChanged(object sender, System.EventArgs e)
		{
			this.SetEnabled( true );
		}
		private void drainLengthTextBoxWithHeadline1_ValueChanged(object sender, System.EventArgs e)
		{
			this.SetEnabled( true );
		}
		private void drainLengthTextBoxWithHeadline2_ValueChanged(object sender, System.EventArgs e)
		{
			this.SetEnabled( true );
		}

		/// <summary>
		/// The hose option only changes the picture.
		/// </summary>
		private void useDrainHoseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetPictureBoxImage();
		}

		private void tiltCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetEnabled();
		}
		#endregion

	}
}
