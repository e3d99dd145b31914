/*
 * Provides a four-tab settings panel ("Pipe", "Duct", "Electric", "Architecture") for choosing a
 * route-information text pattern for each route kind and a text format (font family, size,
 * magnification, background, standard scale) for each tab. ImportSettings reads patterns, text
 * formats, transparence, standard scale and view options from LocalSettings into fields and into
 * dictionaries keyed by the tab name. UpdatePanel then takes the selectable pattern lists from the
 * dialog and fills the pattern combo boxes from those fields. Control event handlers write the
 * user's edits back into the same fields and dictionaries, and ExportSettings writes everything
 * back to LocalSettings. Several handlers find their tab by cutting a fixed prefix off the
 * sender's control name, so control names and dictionary keys must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The public virtual methods are the entry points for the hosting settings dialog. The change
	/// handlers index the three dictionaries by tab name, and those dictionaries are only filled in
	/// ImportSettings. If a handler runs before ImportSettings, it fails with KeyNotFoundException.
	/// </summary>
	public class OptionRouteInfomationFormatPanel2 : UserControl, ILocalSettingsPanel
	{
		private FlatComboBox flatComboBoxPatternPipe;
		private PictureBox pictureBox2;
		private Label label3;
		private PictureBox pictureBox3;
		private Label label4;
		private Label label2;
		private FontComboBox comboBoxFamilyNamePipe;
		private ComboBoxWithHeadline comboBoxRatioPipe;
		private ComboBoxWithHeadline comboBoxTextSizePipe;
		private ContextMenuStrip contextMenuStripSizeSet;
		private System.ComponentModel.IContainer components;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private Label label6;
		private FontComboBox comboBoxFamilyNameArchitecture;
		private ComboBoxWithHeadline comboBoxRatioArchitecture;
		private ComboBoxWithHeadline comboBoxTextSizeArchitecture;
		private Label label7;
		private PictureBox pictureBox5;
		private Label label5;
		private FlatComboBox flatComboBoxPatternABeam;
		private PictureBox pictureBox4;
		private TabPage tabPage3;
		private TabPage tabPage4;
		private Label label8;
		private FlatComboBox flatComboBoxPatternSpiral;
		private Label label9;
		private Label label10;
		private FontComboBox comboBoxFamilyNameDuct;
		private PictureBox pictureBox6;
		private ComboBoxWithHeadline comboBoxRatioDuct;
		private FlatComboBox flatComboBoxPatternDuct;
		private PictureBox pictureBox7;
		private ComboBoxWithHeadline comboBoxTextSizeDuct;
		private Label label11;
		private PictureBox pictureBox8;
		private Label label12;
		private FlatComboBox flatComboBoxPatternElPipe;
		private Label label13;
		private Label label14;
		private FontComboBox comboBoxFamilyNameElectric;
		private PictureBox pictureBox9;
		private ComboBoxWithHeadline comboBoxRatioElectric;
		private FlatComboBox flatComboBoxPatternElDuct;
		private PictureBox pictureBox10;
		private ComboBoxWithHeadline comboBoxTextSizeElectric;
		private Label label15;
		private PictureBox pictureBox11;
		private Panel panel1;
		private FlatComboBox flatComboBoxPatternAWall;
		private Label label1;
		private PictureBox pictureBox1;
		private FlatComboBox flatComboBoxPatternAPillar;
		private Label label17;
		private PictureBox pictureBox13;
		private Label label16;
		private PictureBox pictureBox12;
		private FlatComboBox flatComboBoxPatternAFloor;
		private Label label18;
		private PictureBox pictureBox14;
		private FlatComboBox flatComboBoxPatternACeiling;
		private Label label20;
		private PictureBox pictureBox16;
		private FlatComboBox flatComboBoxPatternAFooting;
		private Label label19;
		private PictureBox pictureBox15;
		private FlatComboBox flatComboBoxPatternARoof;
		private FlatButton etcButtonPipe;
		private FlatButton dropDownButtonPipe;
		private FlatButton etcButtonDuct;
		private FlatButton dropDownButtonDuct;
		private FlatButton etcButtonElectric;
		private FlatButton dropDownButtonElectric;
		private FlatButton etcButtonArchitecture;
		private FlatButton dropDownButtonArchitecture;
		private Label label21;
		private FlatComboBox flatComboBoxPatternRound;
		private PictureBox pictureBox17;
		private RadioButton radioButtonPipe2;
		private RadioButton radioButtonPipe1;
		private ComboBoxWithHeadline comboBoxViewTypePipe;
		private RadioButton radioButtonDuct2;
		private RadioButton radioButtonDuct1;
		private ComboBoxWithHeadline comboBoxViewTypeDuct;
		private RadioButton radioButtonElectric2;
		private RadioButton radioButtonElectric1;
		private ComboBoxWithHeadline comboBoxViewTypeElectric;
		private ComboBoxWithHeadline comboBoxViewTypeArchitecture;
		private FlatComboBox flatComboBoxPatternElCablePipe;
		private PictureBox pictureBox18;
		private Label label22;
		
		/// <summary>
		/// Named text formats offered in the drop-down menu next to each tab's details button.
		/// ImportSettings loads them from LocalSettings, and UpdatePanel overwrites them through
		/// Copy when the dialog supplies its own set.
		/// </summary>
		private TextFormatSettings textFormatSettings;
		
		/// <summary>
		/// Raw (not display) pattern strings chosen for each route kind. ImportSettings fills them,
		/// the pattern combo handlers change them, and ExportSettings writes them out.
		/// SetFlatComboBox shows them through GetDisplayFormatString.
		/// </summary>
		private string stringFormatPipe;           
		private string stringFormatSpiral;         
		private string stringFormatDuct;           
		private string stringFormatRoundDuct;      
		private string stringFormatElPipe;         
		private string stringFormatElCablePipe;    
		private string stringFormatElDuct;         
		private string stringFormatABeam;          
		private string stringFormatAPillar;        
		private string stringFormatAWall;          
		private string stringFormatAFloor;         
		private string stringFormatACeiling;      
		private string stringFormatARoof;          
		private string stringFormatAFooting;	   

		/// <summary>
		/// Rebuilt by SetFlatComboBox in the same order as the items added to the pattern combos,
		/// so combo index i maps to the raw pattern dataList[i]. The duct list backs three combos,
		/// the electric list three, and the architecture list seven.
		/// </summary>
		private List<string> dataListPipe;         
		private List<string> dataListDuct;         
		private List<string> dataListElectric;     
		private List<string> dataListArchitecture; 

		/// <summary>
		/// Selectable patterns per tab, taken from the dialog in UpdatePanel; a null or empty
		/// collection leaves that tab's pattern combos with no items.
		/// </summary>
		private StringCollection dataListPipeUser;         
		private StringCollection dataListDuctUser;         
		private StringCollection dataListElectricUser;     
		private StringCollection dataListArchitectureUser; 

		/// <summary>
		/// Current text format per tab, keyed "Pipe", "Duct", "Electric" or "Architecture". It is
		/// filled by SetTextFormat, which stores the result of Clone of the incoming setting, and
		/// the font, size and ratio handlers edit it in place.
		/// </summary>
		private Dictionary<string,TextFormatSetting> textFormatDictionary;
		/// <summary>
		/// True means the text is drawn without a background; the details dialog receives the
		/// inverse as its Background property and the value is inverted again on return.
		/// </summary>
		private Dictionary<string,bool> transparenceDictionary;
		/// <summary>
		/// Standard scale per tab; -1.0 when LocalSettings holds no value, and set to 1.0 when the
		/// user answers Yes to the large-text confirmation dialog.
		/// </summary>
		private Dictionary<string,double> standardScaleDictionary;

		/// <summary>
		/// Fills the ratio, text-size and view-type combos from named application value lists; a
		/// list that is missing leaves those combos empty. The three dictionaries start empty and
		/// are filled by ImportSettings.
		/// </summary>
		public OptionRouteInfomationFormatPanel2()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the default font is applied to controls that
			// already exist.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			this.Text = "ルート作図の仮表示";

			this.textFormatSettings = new TextFormatSettings();

			this.textFormatDictionary = new Dictionary<string,TextFormatSetting>();
			this.transparenceDictionary = new Dictionary<string,bool>();
			this.standardScaleDictionary = new Dictionary<string,double>();

			ValueList list;

			// Each of the four ratio combos gets its own GetValueArray result from the same list,
			// so every tab offers the same choices.
			list = Application.ValueLists["Percent"];
			if (list != null) {
				this.comboBoxRatioPipe.Items.AddRange(list.GetValueArray());
				this.comboBoxRatioDuct.Items.AddRange(list.GetValueArray());
				this.comboBoxRatioElectric.Items.AddRange(list.GetValueArray());
				this.comboBoxRatioArchitecture.Items.AddRange(list.GetValueArray());
			}

			list = Application.ValueLists["TextSizePaper"];
			if (list != null) {
				this.comboBoxTextSizePipe.Items.AddRange(list.GetValueArray());
				this.comboBoxTextSizeDuct.Items.AddRange(list.GetValueArray());
				this.comboBoxTextSizeElectric.Items.AddRange(list.GetValueArray());
				this.comboBoxTextSizeArchitecture.Items.AddRange(list.GetValueArray());
			}

			// The view-type combos receive the list's ToArray result, unlike the ratio and size
			// combos above, which receive GetValueArray.
			list = Application.ValueLists["RouteInfomationTextViewType"];
			if (list != null) {
				this.comboBoxViewTypePipe.Items.AddRange(list.ToArray());
				this.comboBoxViewTypeDuct.Items.AddRange(list.ToArray());
				this.comboBoxViewTypeElectric.Items.AddRange(list.ToArray());
				this.comboBoxViewTypeArchitecture.Items.AddRange(list.ToArray());
			}
		}

		#region CommponentDesigner

		/// <summary>
		/// Disposing the components container also disposes contextMenuStripSizeSet, which was
		/// created with this.components as its container.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout and text come from the resource file. All four etc buttons share
		/// splitButtonEtc_ButtonClick, all four drop-down buttons share
		/// splitButtonEtc_DropDownButtonClick, and all four font combos share
		/// comboBoxFamilyName_SelectedIndexChanged. Those handlers derive the tab key from the
		/// control name, so renaming any of these controls changes the key. The architecture
		/// controls sit in panel1 inside tabPage4 rather than directly on the tab page.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionRouteInfomationFormatPanel2));
			this.flatComboBoxPatternPipe = new ValleLia.Forms.Controls.FlatComboBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxFamilyNamePipe = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatioPipe = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSizePipe = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.radioButtonPipe2 = new System.Windows.Forms.RadioButton();
			this.radioButtonPipe1 = new System.Windows.Forms.RadioButton();
			this.comboBoxViewTypePipe = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.etcButtonPipe = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButtonPipe = new ValleLia.Forms.Controls.FlatButton();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.radioButtonDuct2 = new System.Windows.Forms.RadioButton();
			this.radioButtonDuct1 = new System.Windows.Forms.RadioButton();
			this.comboBoxViewTypeDuct = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label21 = new System.Windows.Forms.Label();
			this.flatComboBoxPatternRound = new ValleLia.Forms.Controls.FlatComboBox();
			this.pictureBox17 = new System.Windows.Forms.PictureBox();
			this.etcButtonDuct = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButtonDuct = new ValleLia.Forms.Controls.FlatButton();
			this.label8 = new System.Windows.Forms.Label();
			this.flatComboBoxPatternSpiral = new ValleLia.Forms.Controls.FlatComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.comboBoxFamilyNameDuct = new ValleLia.Forms.Controls.FontComboBox();
			this.pictureBox6 = new System.Windows.Forms.PictureBox();
			this.comboBoxRatioDuct = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.flatComboBoxPatternDuct = new ValleLia.Forms.Controls.FlatComboBox();
			this.pictureBox7 = new System.Windows.Forms.PictureBox();
			this.comboBoxTextSizeDuct = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label11 = new System.Windows.Forms.Label();
			this.pictureBox8 = new System.Windows.Forms.PictureBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.pictureBox18 = new System.Windows.Forms.PictureBox();
			this.label22 = new System.Windows.Forms.Label();
			this.flatComboBoxPatternElCablePipe = new ValleLia.Forms.Controls.FlatComboBox();
			this.radioButtonElectric2 = new System.Windows.Forms.RadioButton();
			this.radioButtonElectric1 = new System.Windows.Forms.RadioButton();
			this.comboBoxViewTypeElectric = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.etcButtonElectric = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButtonElectric = new ValleLia.Forms.Controls.FlatButton();
			this.label12 = new System.Windows.Forms.Label();
			this.flatComboBoxPatternElPipe = new ValleLia.Forms.Controls.FlatComboBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.comboBoxFamilyNameElectric = new ValleLia.Forms.Controls.FontComboBox();
			this.pictureBox9 = new System.Windows.Forms.PictureBox();
			this.comboBoxRatioElectric = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.flatComboBoxPatternElDuct = new ValleLia.Forms.Controls.FlatComboBox();
			this.pictureBox10 = new System.Windows.Forms.PictureBox();
			this.comboBoxTextSizeElectric = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label15 = new System.Windows.Forms.Label();
			this.pictureBox11 = new System.Windows.Forms.PictureBox();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.comboBoxViewTypeArchitecture = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.etcButtonArchitecture = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButtonArchitecture = new ValleLia.Forms.Controls.FlatButton();
			this.label6 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.pictureBox16 = new System.Windows.Forms.PictureBox();
			this.label7 = new System.Windows.Forms.Label();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.flatComboBoxPatternAFooting = new ValleLia.Forms.Controls.FlatComboBox();
			this.comboBoxFamilyNameArchitecture = new ValleLia.Forms.Controls.FontComboBox();
			this.label19 = new System.Windows.Forms.Label();
			this.comboBoxTextSizeArchitecture = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.pictureBox15 = new System.Windows.Forms.PictureBox();
			this.comboBoxRatioArchitecture = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.flatComboBoxPatternARoof = new ValleLia.Forms.Controls.FlatComboBox();
			this.label18 = new System.Windows.Forms.Label();
			this.pictureBox14 = new System.Windows.Forms.PictureBox();
			this.flatComboBoxPatternACeiling = new ValleLia.Forms.Controls.FlatComboBox();
			this.label17 = new System.Windows.Forms.Label();
			this.pictureBox13 = new System.Windows.Forms.PictureBox();
			this.label16 = new System.Windows.Forms.Label();
			this.pictureBox12 = new System.Windows.Forms.PictureBox();
			this.flatComboBoxPatternAFloor = new ValleLia.Forms.Controls.FlatComboBox();
			this.flatComboBoxPatternAWall = new ValleLia.Forms.Controls.FlatComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.flatComboBoxPatternAPillar = new ValleLia.Forms.Controls.FlatComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.flatComboBoxPatternABeam = new ValleLia.Forms.Controls.FlatComboBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox17)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
			this.tabPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox18)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox11)).BeginInit();
			this.tabPage4.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox15)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox14)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox12)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.SuspendLayout();
			// 
			// flatComboBoxPatternPipe
			// 
			resources.ApplyResources(this.flatComboBoxPatternPipe, "flatComboBoxPatternPipe");
			this.flatComboBoxPatternPipe.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternPipe.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternPipe.FlatStyle = false;
			this.flatComboBoxPatternPipe.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternPipe.ItemWidth = 60;
			this.flatComboBoxPatternPipe.Name = "flatComboBoxPatternPipe";
			this.flatComboBoxPatternPipe.NoSelectedImageKey = null;
			this.flatComboBoxPatternPipe.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternPipe_SelectedChanged);
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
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
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboBoxFamilyNamePipe
			// 
			resources.ApplyResources(this.comboBoxFamilyNamePipe, "comboBoxFamilyNamePipe");
			this.comboBoxFamilyNamePipe.BoxOnly = true;
			this.comboBoxFamilyNamePipe.Name = "comboBoxFamilyNamePipe";
			this.comboBoxFamilyNamePipe.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// comboBoxRatioPipe
			// 
			resources.ApplyResources(this.comboBoxRatioPipe, "comboBoxRatioPipe");
			this.comboBoxRatioPipe.Name = "comboBoxRatioPipe";
			this.comboBoxRatioPipe.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxRatioPipe.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxRatioPipe.TextChanged += new System.EventHandler(this.comboBoxRatioPipe_TextChanged);
			// 
			// comboBoxTextSizePipe
			// 
			resources.ApplyResources(this.comboBoxTextSizePipe, "comboBoxTextSizePipe");
			this.comboBoxTextSizePipe.Name = "comboBoxTextSizePipe";
			this.comboBoxTextSizePipe.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxTextSizePipe.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxTextSizePipe.TextChanged += new System.EventHandler(this.comboBoxTextSizePipe_TextChanged);
			// 
			// contextMenuStripSizeSet
			// 
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.radioButtonPipe2);
			this.tabPage1.Controls.Add(this.radioButtonPipe1);
			this.tabPage1.Controls.Add(this.comboBoxViewTypePipe);
			this.tabPage1.Controls.Add(this.etcButtonPipe);
			this.tabPage1.Controls.Add(this.dropDownButtonPipe);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.flatComboBoxPatternPipe);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.comboBoxFamilyNamePipe);
			this.tabPage1.Controls.Add(this.comboBoxRatioPipe);
			this.tabPage1.Controls.Add(this.pictureBox2);
			this.tabPage1.Controls.Add(this.comboBoxTextSizePipe);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.pictureBox3);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// radioButtonPipe2
			// 
			resources.ApplyResources(this.radioButtonPipe2, "radioButtonPipe2");
			this.radioButtonPipe2.Name = "radioButtonPipe2";
			this.radioButtonPipe2.TabStop = true;
			this.radioButtonPipe2.UseVisualStyleBackColor = true;
			// 
			// radioButtonPipe1
			// 
			resources.ApplyResources(this.radioButtonPipe1, "radioButtonPipe1");
			this.radioButtonPipe1.Name = "radioButtonPipe1";
			this.radioButtonPipe1.TabStop = true;
			this.radioButtonPipe1.UseVisualStyleBackColor = true;
			// 
			// comboBoxViewTypePipe
			// 
			resources.ApplyResources(this.comboBoxViewTypePipe, "comboBoxViewTypePipe");
			this.comboBoxViewTypePipe.Name = "comboBoxViewTypePipe";
			this.comboBoxViewTypePipe.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// etcButtonPipe
			// 
			resources.ApplyResources(this.etcButtonPipe, "etcButtonPipe");
			this.etcButtonPipe.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.etcButtonPipe.ButtonImageKey = "TextFormatDetail";
			this.etcButtonPipe.FlatStyle = false;
			this.etcButtonPipe.Name = "etcButtonPipe";
			this.etcButtonPipe.ShowImage = true;
			this.etcButtonPipe.ShowText = false;
			this.etcButtonPipe.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// dropDownButtonPipe
			// 
			resources.ApplyResources(this.dropDownButtonPipe, "dropDownButtonPipe");
			this.dropDownButtonPipe.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dropDownButtonPipe.DropDownButton = true;
			this.dropDownButtonPipe.FlatStyle = false;
			this.dropDownButtonPipe.Name = "dropDownButtonPipe";
			this.dropDownButtonPipe.ShowText = false;
			this.dropDownButtonPipe.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.radioButtonDuct2);
			this.tabPage2.Controls.Add(this.radioButtonDuct1);
			this.tabPage2.Controls.Add(this.comboBoxViewTypeDuct);
			this.tabPage2.Controls.Add(this.label21);
			this.tabPage2.Controls.Add(this.flatComboBoxPatternRound);
			this.tabPage2.Controls.Add(this.pictureBox17);
			this.tabPage2.Controls.Add(this.etcButtonDuct);
			this.tabPage2.Controls.Add(this.dropDownButtonDuct);
			this.tabPage2.Controls.Add(this.label8);
			this.tabPage2.Controls.Add(this.flatComboBoxPatternSpiral);
			this.tabPage2.Controls.Add(this.label9);
			this.tabPage2.Controls.Add(this.label10);
			this.tabPage2.Controls.Add(this.comboBoxFamilyNameDuct);
			this.tabPage2.Controls.Add(this.pictureBox6);
			this.tabPage2.Controls.Add(this.comboBoxRatioDuct);
			this.tabPage2.Controls.Add(this.flatComboBoxPatternDuct);
			this.tabPage2.Controls.Add(this.pictureBox7);
			this.tabPage2.Controls.Add(this.comboBoxTextSizeDuct);
			this.tabPage2.Controls.Add(this.label11);
			this.tabPage2.Controls.Add(this.pictureBox8);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// radioButtonDuct2
			// 
			resources.ApplyResources(this.radioButtonDuct2, "radioButtonDuct2");
			this.radioButtonDuct2.Name = "radioButtonDuct2";
			this.radioButtonDuct2.TabStop = true;
			this.radioButtonDuct2.UseVisualStyleBackColor = true;
			// 
			// radioButtonDuct1
			// 
			resources.ApplyResources(this.radioButtonDuct1, "radioButtonDuct1");
			this.radioButtonDuct1.Name = "radioButtonDuct1";
			this.radioButtonDuct1.TabStop = true;
			this.radioButtonDuct1.UseVisualStyleBackColor = true;
			// 
			// comboBoxViewTypeDuct
			// 
			resources.ApplyResources(this.comboBoxViewTypeDuct, "comboBoxViewTypeDuct");
			this.comboBoxViewTypeDuct.Name = "comboBoxViewTypeDuct";
			this.comboBoxViewTypeDuct.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// label21
			// 
			resources.ApplyResources(this.label21, "label21");
			this.label21.Name = "label21";
			// 
			// flatComboBoxPatternRound
			// 
			resources.ApplyResources(this.flatComboBoxPatternRound, "flatComboBoxPatternRound");
			this.flatComboBoxPatternRound.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternRound.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternRound.FlatStyle = false;
			this.flatComboBoxPatternRound.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternRound.ItemWidth = 60;
			this.flatComboBoxPatternRound.Name = "flatComboBoxPatternRound";
			this.flatComboBoxPatternRound.NoSelectedImageKey = null;
			this.flatComboBoxPatternRound.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternRound_SelectedChanged);
			// 
			// pictureBox17
			// 
			resources.ApplyResources(this.pictureBox17, "pictureBox17");
			this.pictureBox17.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox17.Name = "pictureBox17";
			this.pictureBox17.TabStop = false;
			// 
			// etcButtonDuct
			// 
			resources.ApplyResources(this.etcButtonDuct, "etcButtonDuct");
			this.etcButtonDuct.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.etcButtonDuct.ButtonImageKey = "TextFormatDetail";
			this.etcButtonDuct.FlatStyle = false;
			this.etcButtonDuct.Name = "etcButtonDuct";
			this.etcButtonDuct.ShowImage = true;
			this.etcButtonDuct.ShowText = false;
			this.etcButtonDuct.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// dropDownButtonDuct
			// 
			resources.ApplyResources(this.dropDownButtonDuct, "dropDownButtonDuct");
			this.dropDownButtonDuct.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dropDownButtonDuct.DropDownButton = true;
			this.dropDownButtonDuct.FlatStyle = false;
			this.dropDownButtonDuct.Name = "dropDownButtonDuct";
			this.dropDownButtonDuct.ShowText = false;
			this.dropDownButtonDuct.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// flatComboBoxPatternSpiral
			// 
			resources.ApplyResources(this.flatComboBoxPatternSpiral, "flatComboBoxPatternSpiral");
			this.flatComboBoxPatternSpiral.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternSpiral.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternSpiral.FlatStyle = false;
			this.flatComboBoxPatternSpiral.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternSpiral.ItemWidth = 60;
			this.flatComboBoxPatternSpiral.Name = "flatComboBoxPatternSpiral";
			this.flatComboBoxPatternSpiral.NoSelectedImageKey = null;
			this.flatComboBoxPatternSpiral.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternSpiral_SelectedChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// comboBoxFamilyNameDuct
			// 
			resources.ApplyResources(this.comboBoxFamilyNameDuct, "comboBoxFamilyNameDuct");
			this.comboBoxFamilyNameDuct.BoxOnly = true;
			this.comboBoxFamilyNameDuct.Name = "comboBoxFamilyNameDuct";
			this.comboBoxFamilyNameDuct.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// pictureBox6
			// 
			resources.ApplyResources(this.pictureBox6, "pictureBox6");
			this.pictureBox6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox6.Name = "pictureBox6";
			this.pictureBox6.TabStop = false;
			// 
			// comboBoxRatioDuct
			// 
			resources.ApplyResources(this.comboBoxRatioDuct, "comboBoxRatioDuct");
			this.comboBoxRatioDuct.Name = "comboBoxRatioDuct";
			this.comboBoxRatioDuct.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxRatioDuct.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxRatioDuct.TextChanged += new System.EventHandler(this.comboBoxRatioDuct_TextChanged);
			// 
			// flatComboBoxPatternDuct
			// 
			resources.ApplyResources(this.flatComboBoxPatternDuct, "flatComboBoxPatternDuct");
			this.flatComboBoxPatternDuct.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternDuct.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternDuct.FlatStyle = false;
			this.flatComboBoxPatternDuct.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternDuct.ItemWidth = 60;
			this.flatComboBoxPatternDuct.Name = "flatComboBoxPatternDuct";
			this.flatComboBoxPatternDuct.NoSelectedImageKey = null;
			this.flatComboBoxPatternDuct.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternDuct_SelectedChanged);
			// 
			// pictureBox7
			// 
			resources.ApplyResources(this.pictureBox7, "pictureBox7");
			this.pictureBox7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox7.Name = "pictureBox7";
			this.pictureBox7.TabStop = false;
			// 
			// comboBoxTextSizeDuct
			// 
			resources.ApplyResources(this.comboBoxTextSizeDuct, "comboBoxTextSizeDuct");
			this.comboBoxTextSizeDuct.Name = "comboBoxTextSizeDuct";
			this.comboBoxTextSizeDuct.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxTextSizeDuct.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxTextSizeDuct.TextChanged += new System.EventHandler(this.comboBoxTextSizeDuct_TextChanged);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// pictureBox8
			// 
			resources.ApplyResources(this.pictureBox8, "pictureBox8");
			this.pictureBox8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox8.Name = "pictureBox8";
			this.pictureBox8.TabStop = false;
			// 
			// tabPage3
			// 
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Controls.Add(this.pictureBox18);
			this.tabPage3.Controls.Add(this.label22);
			this.tabPage3.Controls.Add(this.flatComboBoxPatternElCablePipe);
			this.tabPage3.Controls.Add(this.radioButtonElectric2);
			this.tabPage3.Controls.Add(this.radioButtonElectric1);
			this.tabPage3.Controls.Add(this.comboBoxViewTypeElectric);
			this.tabPage3.Controls.Add(this.etcButtonElectric);
			this.tabPage3.Controls.Add(this.dropDownButtonElectric);
			this.tabPage3.Controls.Add(this.label12);
			this.tabPage3.Controls.Add(this.flatComboBoxPatternElPipe);
			this.tabPage3.Controls.Add(this.label13);
			this.tabPage3.Controls.Add(this.label14);
			this.tabPage3.Controls.Add(this.comboBoxFamilyNameElectric);
			this.tabPage3.Controls.Add(this.pictureBox9);
			this.tabPage3.Controls.Add(this.comboBoxRatioElectric);
			this.tabPage3.Controls.Add(this.flatComboBoxPatternElDuct);
			this.tabPage3.Controls.Add(this.pictureBox10);
			this.tabPage3.Controls.Add(this.comboBoxTextSizeElectric);
			this.tabPage3.Controls.Add(this.label15);
			this.tabPage3.Controls.Add(this.pictureBox11);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// pictureBox18
			// 
			resources.ApplyResources(this.pictureBox18, "pictureBox18");
			this.pictureBox18.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox18.Name = "pictureBox18";
			this.pictureBox18.TabStop = false;
			// 
			// label22
			// 
			resources.ApplyResources(this.label22, "label22");
			this.label22.Name = "label22";
			// 
			// flatComboBoxPatternElCablePipe
			// 
			resources.ApplyResources(this.flatComboBoxPatternElCablePipe, "flatComboBoxPatternElCablePipe");
			this.flatComboBoxPatternElCablePipe.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternElCablePipe.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternElCablePipe.FlatStyle = false;
			this.flatComboBoxPatternElCablePipe.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternElCablePipe.ItemWidth = 60;
			this.flatComboBoxPatternElCablePipe.Name = "flatComboBoxPatternElCablePipe";
			this.flatComboBoxPatternElCablePipe.NoSelectedImageKey = null;
			this.flatComboBoxPatternElCablePipe.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternElCablePipe_SelectedChanged);
			// 
			// radioButtonElectric2
			// 
			resources.ApplyResources(this.radioButtonElectric2, "radioButtonElectric2");
			this.radioButtonElectric2.Name = "radioButtonElectric2";
			this.radioButtonElectric2.TabStop = true;
			this.radioButtonElectric2.UseVisualStyleBackColor = true;
			// 
			// radioButtonElectric1
			// 
			resources.ApplyResources(this.radioButtonElectric1, "radioButtonElectric1");
			this.radioButtonElectric1.Name = "radioButtonElectric1";
			this.radioButtonElectric1.TabStop = true;
			this.radioButtonElectric1.UseVisualStyleBackColor = true;
			// 
			// comboBoxViewTypeElectric
			// 
			resources.ApplyResources(this.comboBoxViewTypeElectric, "comboBoxViewTypeElectric");
			this.comboBoxViewTypeElectric.Name = "comboBoxViewTypeElectric";
			this.comboBoxViewTypeElectric.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// etcButtonElectric
			// 
			resources.ApplyResources(this.etcButtonElectric, "etcButtonElectric");
			this.etcButtonElectric.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.etcButtonElectric.ButtonImageKey = "TextFormatDetail";
			this.etcButtonElectric.FlatStyle = false;
			this.etcButtonElectric.Name = "etcButtonElectric";
			this.etcButtonElectric.ShowImage = true;
			this.etcButtonElectric.ShowText = false;
			this.etcButtonElectric.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// dropDownButtonElectric
			// 
			resources.ApplyResources(this.dropDownButtonElectric, "dropDownButtonElectric");
			this.dropDownButtonElectric.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dropDownButtonElectric.DropDownButton = true;
			this.dropDownButtonElectric.FlatStyle = false;
			this.dropDownButtonElectric.Name = "dropDownButtonElectric";
			this.dropDownButtonElectric.ShowText = false;
			this.dropDownButtonElectric.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// flatComboBoxPatternElPipe
			// 
			resources.ApplyResources(this.flatComboBoxPatternElPipe, "flatComboBoxPatternElPipe");
			this.flatComboBoxPatternElPipe.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternElPipe.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternElPipe.FlatStyle = false;
			this.flatComboBoxPatternElPipe.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternElPipe.ItemWidth = 60;
			this.flatComboBoxPatternElPipe.Name = "flatComboBoxPatternElPipe";
			this.flatComboBoxPatternElPipe.NoSelectedImageKey = null;
			this.flatComboBoxPatternElPipe.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternElPipe_SelectedChanged);
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// comboBoxFamilyNameElectric
			// 
			resources.ApplyResources(this.comboBoxFamilyNameElectric, "comboBoxFamilyNameElectric");
			this.comboBoxFamilyNameElectric.BoxOnly = true;
			this.comboBoxFamilyNameElectric.Name = "comboBoxFamilyNameElectric";
			this.comboBoxFamilyNameElectric.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// pictureBox9
			// 
			resources.ApplyResources(this.pictureBox9, "pictureBox9");
			this.pictureBox9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox9.Name = "pictureBox9";
			this.pictureBox9.TabStop = false;
			// 
			// comboBoxRatioElectric
			// 
			resources.ApplyResources(this.comboBoxRatioElectric, "comboBoxRatioElectric");
			this.comboBoxRatioElectric.Name = "comboBoxRatioElectric";
			this.comboBoxRatioElectric.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxRatioElectric.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxRatioElectric.TextChanged += new System.EventHandler(this.comboBoxRatioElectric_TextChanged);
			// 
			// flatComboBoxPatternElDuct
			// 
			resources.ApplyResources(this.flatComboBoxPatternElDuct, "flatComboBoxPatternElDuct");
			this.flatComboBoxPatternElDuct.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternElDuct.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternElDuct.FlatStyle = false;
			this.flatComboBoxPatternElDuct.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternElDuct.ItemWidth = 60;
			this.flatComboBoxPatternElDuct.Name = "flatComboBoxPatternElDuct";
			this.flatComboBoxPatternElDuct.NoSelectedImageKey = null;
			this.flatComboBoxPatternElDuct.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternElDuct_SelectedChanged);
			// 
			// pictureBox10
			// 
			resources.ApplyResources(this.pictureBox10, "pictureBox10");
			this.pictureBox10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox10.Name = "pictureBox10";
			this.pictureBox10.TabStop = false;
			// 
			// comboBoxTextSizeElectric
			// 
			resources.ApplyResources(this.comboBoxTextSizeElectric, "comboBoxTextSizeElectric");
			this.comboBoxTextSizeElectric.Name = "comboBoxTextSizeElectric";
			this.comboBoxTextSizeElectric.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxTextSizeElectric.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxTextSizeElectric.TextChanged += new System.EventHandler(this.comboBoxTextSizeElectric_TextChanged);
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			// 
			// pictureBox11
			// 
			resources.ApplyResources(this.pictureBox11, "pictureBox11");
			this.pictureBox11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox11.Name = "pictureBox11";
			this.pictureBox11.TabStop = false;
			// 
			// tabPage4
			// 
			resources.ApplyResources(this.tabPage4, "tabPage4");
			this.tabPage4.Controls.Add(this.panel1);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.comboBoxViewTypeArchitecture);
			this.panel1.Controls.Add(this.etcButtonArchitecture);
			this.panel1.Controls.Add(this.dropDownButtonArchitecture);
			this.panel1.Controls.Add(this.label6);
			this.panel1.Controls.Add(this.label20);
			this.panel1.Controls.Add(this.pictureBox16);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Controls.Add(this.pictureBox5);
			this.panel1.Controls.Add(this.flatComboBoxPatternAFooting);
			this.panel1.Controls.Add(this.comboBoxFamilyNameArchitecture);
			this.panel1.Controls.Add(this.label19);
			this.panel1.Controls.Add(this.comboBoxTextSizeArchitecture);
			this.panel1.Controls.Add(this.pictureBox15);
			this.panel1.Controls.Add(this.comboBoxRatioArchitecture);
			this.panel1.Controls.Add(this.flatComboBoxPatternARoof);
			this.panel1.Controls.Add(this.label18);
			this.panel1.Controls.Add(this.pictureBox14);
			this.panel1.Controls.Add(this.flatComboBoxPatternACeiling);
			this.panel1.Controls.Add(this.label17);
			this.panel1.Controls.Add(this.pictureBox13);
			this.panel1.Controls.Add(this.label16);
			this.panel1.Controls.Add(this.pictureBox12);
			this.panel1.Controls.Add(this.flatComboBoxPatternAFloor);
			this.panel1.Controls.Add(this.flatComboBoxPatternAWall);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.flatComboBoxPatternAPillar);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.pictureBox4);
			this.panel1.Controls.Add(this.flatComboBoxPatternABeam);
			this.panel1.Name = "panel1";
			// 
			// comboBoxViewTypeArchitecture
			// 
			resources.ApplyResources(this.comboBoxViewTypeArchitecture, "comboBoxViewTypeArchitecture");
			this.comboBoxViewTypeArchitecture.Name = "comboBoxViewTypeArchitecture";
			this.comboBoxViewTypeArchitecture.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// etcButtonArchitecture
			// 
			resources.ApplyResources(this.etcButtonArchitecture, "etcButtonArchitecture");
			this.etcButtonArchitecture.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.etcButtonArchitecture.ButtonImageKey = "TextFormatDetail";
			this.etcButtonArchitecture.FlatStyle = false;
			this.etcButtonArchitecture.Name = "etcButtonArchitecture";
			this.etcButtonArchitecture.ShowImage = true;
			this.etcButtonArchitecture.ShowText = false;
			this.etcButtonArchitecture.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// dropDownButtonArchitecture
			// 
			resources.ApplyResources(this.dropDownButtonArchitecture, "dropDownButtonArchitecture");
			this.dropDownButtonArchitecture.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dropDownButtonArchitecture.DropDownButton = true;
			this.dropDownButtonArchitecture.FlatStyle = false;
			this.dropDownButtonArchitecture.Name = "dropDownButtonArchitecture";
			this.dropDownButtonArchitecture.ShowText = false;
			this.dropDownButtonArchitecture.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label20
			// 
			resources.ApplyResources(this.label20, "label20");
			this.label20.Name = "label20";
			// 
			// pictureBox16
			// 
			resources.ApplyResources(this.pictureBox16, "pictureBox16");
			this.pictureBox16.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox16.Name = "pictureBox16";
			this.pictureBox16.TabStop = false;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// pictureBox5
			// 
			resources.ApplyResources(this.pictureBox5, "pictureBox5");
			this.pictureBox5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.TabStop = false;
			// 
			// flatComboBoxPatternAFooting
			// 
			resources.ApplyResources(this.flatComboBoxPatternAFooting, "flatComboBoxPatternAFooting");
			this.flatComboBoxPatternAFooting.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternAFooting.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternAFooting.FlatStyle = false;
			this.flatComboBoxPatternAFooting.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternAFooting.ItemWidth = 60;
			this.flatComboBoxPatternAFooting.Name = "flatComboBoxPatternAFooting";
			this.flatComboBoxPatternAFooting.NoSelectedImageKey = null;
			this.flatComboBoxPatternAFooting.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternAFooting_SelectedChanged);
			// 
			// comboBoxFamilyNameArchitecture
			// 
			resources.ApplyResources(this.comboBoxFamilyNameArchitecture, "comboBoxFamilyNameArchitecture");
			this.comboBoxFamilyNameArchitecture.BoxOnly = true;
			this.comboBoxFamilyNameArchitecture.Name = "comboBoxFamilyNameArchitecture";
			this.comboBoxFamilyNameArchitecture.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// label19
			// 
			resources.ApplyResources(this.label19, "label19");
			this.label19.Name = "label19";
			// 
			// comboBoxTextSizeArchitecture
			// 
			resources.ApplyResources(this.comboBoxTextSizeArchitecture, "comboBoxTextSizeArchitecture");
			this.comboBoxTextSizeArchitecture.Name = "comboBoxTextSizeArchitecture";
			this.comboBoxTextSizeArchitecture.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxTextSizeArchitecture.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxTextSizeArchitecture.TextChanged += new System.EventHandler(this.comboBoxTextSizeArchitecture_TextChanged);
			// 
			// pictureBox15
			// 
			resources.ApplyResources(this.pictureBox15, "pictureBox15");
			this.pictureBox15.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox15.Name = "pictureBox15";
			this.pictureBox15.TabStop = false;
			// 
			// comboBoxRatioArchitecture
			// 
			resources.ApplyResources(this.comboBoxRatioArchitecture, "comboBoxRatioArchitecture");
			this.comboBoxRatioArchitecture.Name = "comboBoxRatioArchitecture";
			this.comboBoxRatioArchitecture.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxRatioArchitecture.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.comboBoxRatioArchitecture.TextChanged += new System.EventHandler(this.comboBoxRatioArchitecture_TextChanged);
			// 
			// flatComboBoxPatternARoof
			// 
			resources.ApplyResources(this.flatComboBoxPatternARoof, "flatComboBoxPatternARoof");
			this.flatComboBoxPatternARoof.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternARoof.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternARoof.FlatStyle = false;
			this.flatComboBoxPatternARoof.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternARoof.ItemWidth = 60;
			this.flatComboBoxPatternARoof.Name = "flatComboBoxPatternARoof";
			this.flatComboBoxPatternARoof.NoSelectedImageKey = null;
			this.flatComboBoxPatternARoof.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternARoof_SelectedChanged);
			// 
			// label18
			// 
			resources.ApplyResources(this.label18, "label18");
			this.label18.Name = "label18";
			// 
			// pictureBox14
			// 
			resources.ApplyResources(this.pictureBox14, "pictureBox14");
			this.pictureBox14.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox14.Name = "pictureBox14";
			this.pictureBox14.TabStop = false;
			// 
			// flatComboBoxPatternACeiling
			// 
			resources.ApplyResources(this.flatComboBoxPatternACeiling, "flatComboBoxPatternACeiling");
			this.flatComboBoxPatternACeiling.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternACeiling.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternACeiling.FlatStyle = false;
			this.flatComboBoxPatternACeiling.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternACeiling.ItemWidth = 60;
			this.flatComboBoxPatternACeiling.Name = "flatComboBoxPatternACeiling";
			this.flatComboBoxPatternACeiling.NoSelectedImageKey = null;
			this.flatComboBoxPatternACeiling.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternACeiling_SelectedChanged);
			// 
			// label17
			// 
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
			// 
			// pictureBox13
			// 
			resources.ApplyResources(this.pictureBox13, "pictureBox13");
			this.pictureBox13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox13.Name = "pictureBox13";
			this.pictureBox13.TabStop = false;
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.Name = "label16";
			// 
			// pictureBox12
			// 
			resources.ApplyResources(this.pictureBox12, "pictureBox12");
			this.pictureBox12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox12.Name = "pictureBox12";
			this.pictureBox12.TabStop = false;
			// 
			// flatComboBoxPatternAFloor
			// 
			resources.ApplyResources(this.flatComboBoxPatternAFloor, "flatComboBoxPatternAFloor");
			this.flatComboBoxPatternAFloor.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternAFloor.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternAFloor.FlatStyle = false;
			this.flatComboBoxPatternAFloor.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternAFloor.ItemWidth = 60;
			this.flatComboBoxPatternAFloor.Name = "flatComboBoxPatternAFloor";
			this.flatComboBoxPatternAFloor.NoSelectedImageKey = null;
			this.flatComboBoxPatternAFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternAFloor_SelectedChanged);
			// 
			// flatComboBoxPatternAWall
			// 
			resources.ApplyResources(this.flatComboBoxPatternAWall, "flatComboBoxPatternAWall");
			this.flatComboBoxPatternAWall.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternAWall.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternAWall.FlatStyle = false;
			this.flatComboBoxPatternAWall.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternAWall.ItemWidth = 60;
			this.flatComboBoxPatternAWall.Name = "flatComboBoxPatternAWall";
			this.flatComboBoxPatternAWall.NoSelectedImageKey = null;
			this.flatComboBoxPatternAWall.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternAWall_SelectedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// flatComboBoxPatternAPillar
			// 
			resources.ApplyResources(this.flatComboBoxPatternAPillar, "flatComboBoxPatternAPillar");
			this.flatComboBoxPatternAPillar.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternAPillar.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternAPillar.FlatStyle = false;
			this.flatComboBoxPatternAPillar.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternAPillar.ItemWidth = 60;
			this.flatComboBoxPatternAPillar.Name = "flatComboBoxPatternAPillar";
			this.flatComboBoxPatternAPillar.NoSelectedImageKey = null;
			this.flatComboBoxPatternAPillar.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternAPillar_SelectedChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// pictureBox4
			// 
			resources.ApplyResources(this.pictureBox4, "pictureBox4");
			this.pictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.TabStop = false;
			// 
			// flatComboBoxPatternABeam
			// 
			resources.ApplyResources(this.flatComboBoxPatternABeam, "flatComboBoxPatternABeam");
			this.flatComboBoxPatternABeam.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.flatComboBoxPatternABeam.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPatternABeam.FlatStyle = false;
			this.flatComboBoxPatternABeam.ItemImageKeyArray = new string[0];
			this.flatComboBoxPatternABeam.ItemWidth = 60;
			this.flatComboBoxPatternABeam.Name = "flatComboBoxPatternABeam";
			this.flatComboBoxPatternABeam.NoSelectedImageKey = null;
			this.flatComboBoxPatternABeam.SelectedChanged += new System.EventHandler(this.flatComboBoxPatternABeam_SelectedChanged);
			// 
			// OptionRouteInfomationFormatPanel2
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl1);
			this.Name = "OptionRouteInfomationFormatPanel2";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox17)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox18)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox11)).EndInit();
			this.tabPage4.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox15)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox14)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox12)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion CommponentDesigner

		/// <summary>
		/// Rebuilds every pattern combo from the dialog-supplied lists and selects the entry equal
		/// to the stored pattern. Example: with dataListDuctUser = [A, B] and stringFormatDuct = B,
		/// the duct combo gets display(A) and display(B), and Selected ends at 1. If the stored
		/// pattern is not in the list, Selected stays -1 and NoSelectedText still shows that
		/// pattern's display string, so the current value remains visible.
		/// </summary>
		protected void SetFlatComboBox()
		{
			// Pipe
			String valuePipe = this.stringFormatPipe;

			// A fresh list on each call keeps the index mapping exact when UpdatePanel runs more
			// than once; reusing the old list would append duplicates.
			this.dataListPipe = new List<string>();

			this.flatComboBoxPatternPipe.Items.Clear();
			if (this.dataListPipeUser != null && this.dataListPipeUser.Count > 0) {
				foreach (String sValue in this.dataListPipeUser) {
					this.flatComboBoxPatternPipe.Items.Add(this.GetDisplayFormatString(sValue));
					this.dataListPipe.Add(sValue);
				}
			}

			// Reset before searching, so a pattern that is absent from the new list does not keep
			// an index from the previous list.
			this.flatComboBoxPatternPipe.Selected = -1;
			this.flatComboBoxPatternPipe.NoSelectedText = this.GetDisplayFormatString(valuePipe);

			// The loop has no break, so if the same pattern appears twice the combo ends on the
			// later index.
			for (int i=0;i<this.dataListPipe.Count;i++) {
				if (this.dataListPipe[i] == valuePipe) this.flatComboBoxPatternPipe.Selected = i;
			}

			// Duct
			String valueSpiral = this.stringFormatSpiral;
			String valueDuct = this.stringFormatDuct;
			String valueRound = this.stringFormatRoundDuct;

			// Spiral, duct and round duct combos receive identical items, so one shared list maps
			// all three indexes back to raw patterns.
			this.dataListDuct = new List<string>();

			this.flatComboBoxPatternSpiral.Items.Clear();
			this.flatComboBoxPatternDuct.Items.Clear();
			this.flatComboBoxPatternRound.Items.Clear();
			if (this.dataListDuctUser != null && this.dataListDuctUser.Count > 0) {
				foreach (String sValue in this.dataListDuctUser) {
					this.flatComboBoxPatternSpiral.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternDuct.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternRound.Items.Add(this.GetDisplayFormatString(sValue));
					this.dataListDuct.Add(sValue);
				}
			}

			this.flatComboBoxPatternSpiral.Selected = -1;
			this.flatComboBoxPatternSpiral.NoSelectedText = this.GetDisplayFormatString(valueSpiral);
			this.flatComboBoxPatternDuct.Selected = -1;
			this.flatComboBoxPatternDuct.NoSelectedText = this.GetDisplayFormatString(valueDuct);
			this.flatComboBoxPatternRound.Selected = -1;
			this.flatComboBoxPatternRound.NoSelectedText = this.GetDisplayFormatString(valueRound);

			// Each of the three combos is matched independently against its own stored pattern, so
			// they can select different entries from the same list.
			for (int i=0;i<this.dataListDuct.Count;i++) {
				if (this.dataListDuct[i] == valueSpiral) this.flatComboBoxPatternSpiral.Selected = i;
				if (this.dataListDuct[i] == valueDuct) this.flatComboBoxPatternDuct.Selected = i;
				if (this.dataListDuct[i] == valueRound) this.flatComboBoxPatternRound.Selected = i;
			}

			// Electric
			String valuePipeEl = this.stringFormatElPipe;
			String valuePipeElCable = this.stringFormatElCablePipe;
			String valueDuctEl = this.stringFormatElDuct;

			// Same scheme as the duct group: one list backs the electric pipe, cable pipe and
			// electric duct combos.
			this.dataListElectric = new List<string>();

			this.flatComboBoxPatternElPipe.Items.Clear();
			this.flatComboBoxPatternElCablePipe.Items.Clear();
			this.flatComboBoxPatternElDuct.Items.Clear();
			if (this.dataListElectricUser != null && this.dataListElectricUser.Count > 0) {
				foreach (String sValue in this.dataListElectricUser) {
					this.flatComboBoxPatternElPipe.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternElCablePipe.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternElDuct.Items.Add(this.GetDisplayFormatString(sValue));
					this.dataListElectric.Add(sValue);
				}
			}

			this.flatComboBoxPatternElPipe.Selected = -1;
			this.flatComboBoxPatternElPipe.NoSelectedText = this.GetDisplayFormatString(valuePipeEl);
			this.flatComboBoxPatternElCablePipe.Selected = -1;
			this.flatComboBoxPatternElCablePipe.NoSelectedText = this.GetDisplayFormatString(valuePipeElCable);
			this.flatComboBoxPatternElDuct.Selected = -1;
			this.flatComboBoxPatternElDuct.NoSelectedText = this.GetDisplayFormatString(valueDuctEl);

			// Independent matching per combo, as in the duct group; a value found for one combo
			// does not affect the others.
			for (int i=0;i<this.dataListElectric.Count;i++) {
				if (this.dataListElectric[i] == valuePipeEl) this.flatComboBoxPatternElPipe.Selected = i;
				if (this.dataListElectric[i] == valuePipeElCable) this.flatComboBoxPatternElCablePipe.Selected = i;
				if (this.dataListElectric[i] == valueDuctEl) this.flatComboBoxPatternElDuct.Selected = i;
			}

			// Architecture
			String valueABeam = this.stringFormatABeam;
			String valueAPillar = this.stringFormatAPillar;
			String valueAWall = this.stringFormatAWall;
			String valueAFloor = this.stringFormatAFloor;
			String valueACeiling = this.stringFormatACeiling;
			String valueARoof = this.stringFormatARoof;
			String valueAFooting = this.stringFormatAFooting;

			// One list backs all seven architecture combos (beam, pillar, wall, floor, ceiling,
			// roof, footing).
			this.dataListArchitecture = new List<string>();

			this.flatComboBoxPatternABeam.Items.Clear();
			this.flatComboBoxPatternAPillar.Items.Clear();
			this.flatComboBoxPatternAWall.Items.Clear();
			this.flatComboBoxPatternAFloor.Items.Clear();
			this.flatComboBoxPatternACeiling.Items.Clear();
			this.flatComboBoxPatternARoof.Items.Clear();
			this.flatComboBoxPatternAFooting.Items.Clear();
			if (this.dataListArchitectureUser != null && this.dataListArchitectureUser.Count > 0) {
				foreach (String sValue in this.dataListArchitectureUser) {
					this.flatComboBoxPatternABeam.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternAPillar.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternAWall.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternAFloor.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternACeiling.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternARoof.Items.Add(this.GetDisplayFormatString(sValue));
					this.flatComboBoxPatternAFooting.Items.Add(this.GetDisplayFormatString(sValue));
					this.dataListArchitecture.Add(sValue);
				}
			}

			this.flatComboBoxPatternABeam.Selected = -1;
			this.flatComboBoxPatternABeam.NoSelectedText = this.GetDisplayFormatString(valueABeam);
			this.flatComboBoxPatternAPillar.Selected = -1;
			this.flatComboBoxPatternAPillar.NoSelectedText = this.GetDisplayFormatString(valueAPillar);
			this.flatComboBoxPatternAWall.Selected = -1;
			this.flatComboBoxPatternAWall.NoSelectedText = this.GetDisplayFormatString(valueAWall);
			this.flatComboBoxPatternAFloor.Selected = -1;
			this.flatComboBoxPatternAFloor.NoSelectedText = this.GetDisplayFormatString(valueAFloor);
			this.flatComboBoxPatternACeiling.Selected = -1;
			this.flatComboBoxPatternACeiling.NoSelectedText = this.GetDisplayFormatString(valueACeiling);
			this.flatComboBoxPatternARoof.Selected = -1;
			this.flatComboBoxPatternARoof.NoSelectedText = this.GetDisplayFormatString(valueARoof);
			this.flatComboBoxPatternAFooting.Selected = -1;
			this.flatComboBoxPatternAFooting.NoSelectedText = this.GetDisplayFormatString(valueAFooting);

			// Seven independent comparisons per index; each architecture combo selects the entry
			// equal to its own stored pattern.
			for (int i=0;i<this.dataListArchitecture.Count;i++) {
				if (this.dataListArchitecture[i] == valueABeam) this.flatComboBoxPatternABeam.Selected = i;
				if (this.dataListArchitecture[i] == valueAPillar) this.flatComboBoxPatternAPillar.Selected = i;
				if (this.dataListArchitecture[i] == valueAWall) this.flatComboBoxPatternAWall.Selected = i;
				if (this.dataListArchitecture[i] == valueAFloor) this.flatComboBoxPatternAFloor.Selected = i;
				if (this.dataListArchitecture[i] == valueACeiling) this.flatComboBoxPatternACeiling.Selected = i;
				if (this.dataListArchitecture[i] == valueARoof) this.flatComboBoxPatternARoof.Selected = i;
				if (this.dataListArchitecture[i] == valueAFooting) this.flatComboBoxPatternAFooting.Selected = i;
			}
		}

		/// <summary>
		/// Converts a raw pattern into the text shown in the combo items and in NoSelectedText by
		/// passing it to StringConvert.GetDisplayNameOfStringFormat.
		/// </summary>
		protected string GetDisplayFormatString(string format)
		{
			return StringConvert.GetDisplayNameOfStringFormat(format);
		}

		/// <summary>
		/// Stores a setting for a tab and pushes its family name, size and ratio into that tab's
		/// controls. With a null settingSel the existing entry is only re-displayed, so an entry
		/// must already exist for formatType.
		/// </summary>
		protected void SetTextFormat(string formatType, TextFormatSetting settingSel)
		{
			if (settingSel != null) {
				// The entry is replaced before the controls are set, so any change handler raised
				// by the assignments below compares against the new values.
				this.textFormatDictionary[formatType] = settingSel.Clone();
			}

			string familyName = this.textFormatDictionary[formatType].FamilyName;
			this.GetComboBoxFamilyName(formatType).FamilyName = familyName;

			double size = this.textFormatDictionary[formatType].TextSize;
			this.GetComboBoxTextSize(formatType).ValueDouble = size;

			// Magnification is kept as a factor while the ratio combo shows a percentage. For
			// example, 0.75 is shown as 75. The ratio handlers reverse this with * 0.01.
			double rate = this.textFormatDictionary[formatType].Magnification * 100.0;
			this.GetComboBoxRatio(formatType).ValueDouble = rate;
		}

		/// <summary>
		/// Exact, case-sensitive match on the tab key; any other string, including null, falls
		/// through to the architecture control. GetComboBoxTextSize and GetComboBoxRatio follow the
		/// same rule.
		/// </summary>
		protected FontComboBox GetComboBoxFamilyName(string formatType)
		{
			if (formatType == "Pipe") return this.comboBoxFamilyNamePipe;
			if (formatType == "Duct") return this.comboBoxFamilyNameDuct;
			if (formatType == "Electric") return this.comboBoxFamilyNameElectric;
			return this.comboBoxFamilyNameArchitecture;
		}

		protected ComboBoxWithHeadline GetComboBoxTextSize(string formatType)
		{
			if (formatType == "Pipe") return this.comboBoxTextSizePipe;
			if (formatType == "Duct") return this.comboBoxTextSizeDuct;
			if (formatType == "Electric") return this.comboBoxTextSizeElectric;
			return this.comboBoxTextSizeArchitecture;
		}

		protected ComboBoxWithHeadline GetComboBoxRatio(string formatType)
		{
			if (formatType == "Pipe") return this.comboBoxRatioPipe;
			if (formatType == "Duct") return this.comboBoxRatioDuct;
			if (formatType == "Electric") return this.comboBoxRatioElectric;
			return this.comboBoxRatioArchitecture;
		}

		/// <summary>
		/// Loads everything this panel edits. The pattern fields must be set here before
		/// UpdatePanel calls SetFlatComboBox, and the three dictionaries must be filled here before
		/// any control handler runs.
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			this.textFormatSettings.Load(data.LocalSettings);

			// DATA
			string prefix = "StaticSettings.Facility.CreateRouteInfomation";

			// Shared closing token, reused in defaultFormat and in the architecture defaults
			// below.
			string linkEnd = "{#/Link#}";
			// Fallback pattern for the pipe, spiral, duct, round duct and electric kinds when no
			// per-kind key and no convertible value exists.
			string defaultFormat = "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd;

			string keyPipe = "StaticSettings.Facility.CreatePipeRouteInfomation";
			// Value under a separate pipe key, used only as conversion input when a kind's own key
			// is absent. Pipe, spiral, electric pipe and cable pipe all convert from this value.
			string oldPipeFormat = data.LocalSettings.GetString(keyPipe, "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			string keyDuct = "StaticSettings.Facility.CreatePipeRouteInfomation.Duct";
			// Value under the separate duct key; used as conversion input for the duct and
			// electric duct kinds.
			string oldDuctFormat = data.LocalSettings.GetString(keyDuct, "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			//PIPE
			string typePipe = "Pipe";
			// ContainsKey decides the branch, so a stored value, even an empty one, is kept as it
			// is; conversion happens only when the key is missing.
			if (data.LocalSettings.ContainsKey(prefix + typePipe + "Format")) {
				this.stringFormatPipe = data.LocalSettings.GetString(prefix + typePipe + "Format", defaultFormat);
			} else {
				// ToLegitimateFormat adapts the value to the given kind; a null or empty result
				// falls back to defaultFormat.
				string toPipe = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat("Pipe", oldPipeFormat);

				if (!string.IsNullOrEmpty(toPipe)) {
					this.stringFormatPipe = toPipe;
				} else {
					this.stringFormatPipe = defaultFormat;
				}
			}

			//SPIRAL
			String typeSpiral = "Spiral";
			if (data.LocalSettings.ContainsKey(prefix + typeSpiral + "Format")) {
				this.stringFormatSpiral = data.LocalSettings.GetString(prefix + typeSpiral + "Format", defaultFormat);
			} else {
				// Spiral converts the pipe-key value with kind "Duct", while the duct kind below
				// converts the duct-key value with the same kind.
				string toSpiral = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat("Duct", oldPipeFormat);

				if (!string.IsNullOrEmpty(toSpiral)) {
					this.stringFormatSpiral = toSpiral;
				} else {
					this.stringFormatSpiral = defaultFormat;
				}
			}

			//DUCT
			String typeDuct = "Duct";
			if (data.LocalSettings.ContainsKey(prefix + typeDuct + "Format")) {
				this.stringFormatDuct = data.LocalSettings.GetString(prefix + typeDuct + "Format", defaultFormat);
			} else {
				string toDuct = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat("Duct", oldDuctFormat);

				if (!string.IsNullOrEmpty(toDuct)) {
					this.stringFormatDuct = toDuct;
				} else {
					this.stringFormatDuct = defaultFormat;
				}
			}

			//DUCT(ROUND)
			string typeRound = "RoundDuct";
			// Round duct has no conversion step; a missing key goes straight to defaultFormat.
			if (data.LocalSettings.ContainsKey(prefix + typeRound + "Format")) {
				this.stringFormatRoundDuct = data.LocalSettings.GetString(prefix + typeRound + "Format", defaultFormat);
			} else {
				this.stringFormatRoundDuct = defaultFormat;
			}

			//ELECTRIC(PIPE)
			string typeElPipe = "ElPipe";
			if (data.LocalSettings.ContainsKey(prefix + typeElPipe + "Format")) {
				this.stringFormatElPipe = data.LocalSettings.GetString(prefix + typeElPipe + "Format", defaultFormat);
			} else {
				string toElPipe = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat("Electric", oldPipeFormat);

				if (!string.IsNullOrEmpty(toElPipe)) {
					this.stringFormatElPipe = toElPipe;
				} else {
					this.stringFormatElPipe = defaultFormat;
				}
			}

			//ELECTRIC(CABLEPIPE)
			string typeElCablePipe = "ElCablePipe";
			if (data.LocalSettings.ContainsKey(prefix + typeElCablePipe + "Format")) {
				this.stringFormatElCablePipe = data.LocalSettings.GetString(prefix + typeElCablePipe + "Format", defaultFormat);
			} else {
				// Cable pipe converts the same pipe-key value as electric pipe, so both start
				// equal when neither key is stored.
				string toElCablePipe = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat("Electric", oldPipeFormat);

				if (!string.IsNullOrEmpty(toElCablePipe)) {
					this.stringFormatElCablePipe = toElCablePipe;
				} else {
					this.stringFormatElCablePipe = defaultFormat;
				}
			}

			//ELECTRIC(DUCT)
			string typeElDuct = "ElDuct";
			if (data.LocalSettings.ContainsKey(prefix + typeElDuct + "Format")) {
				this.stringFormatElDuct = data.LocalSettings.GetString(prefix + typeElDuct + "Format", defaultFormat);
			} else {
				string toElDuct = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat("Electric", oldDuctFormat);

				if (!string.IsNullOrEmpty(toElDuct)) {
					this.stringFormatElDuct = toElDuct;
				} else {
					this.stringFormatElDuct = defaultFormat;
				}
			}

			//ABEAM
			string typeABeam = "ABeam";
			// Architecture kinds read their own key with a literal default and never convert. The
			// beam default differs from the others by adding a second linked field in front of the
			// size field.
			this.stringFormatABeam = data.LocalSettings.GetString(prefix + typeABeam + "Format", "FL{#Link#}:{#EntityID/#}:Route.TopHeight:d1:" + "天端高さ" + "{#/Link#} {#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + "{#/Link#}");

			//APILLAR
			string typeAPillar = "APillar";
			this.stringFormatAPillar = data.LocalSettings.GetString(prefix + typeAPillar + "Format", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			//AWALL
			string typeAWall = "AWall";
			this.stringFormatAWall = data.LocalSettings.GetString(prefix + typeAWall + "Format", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			//AFLOOR
			string typeAFloor = "AFloor";
			this.stringFormatAFloor = data.LocalSettings.GetString(prefix + typeAFloor + "Format", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			//ACEILING
			string typeACeiling = "ACeiling";
			this.stringFormatACeiling = data.LocalSettings.GetString(prefix + typeACeiling + "Format", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			//AROOF
			string typeARoof = "ARoof";
			this.stringFormatARoof = data.LocalSettings.GetString(prefix + typeARoof + "Format", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			//AFOOTING
			string typeAFooting = "AFooting";
			this.stringFormatAFooting = data.LocalSettings.GetString(prefix + typeAFooting + "Format", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + linkEnd);

			// TEXTformat
			string[] array = new string[] { "Pipe", "Duct", "Electric", "Architecture" };
			// Text format, transparence and standard scale are handled per tab key rather than per
			// route kind, so the four tabs share these settings across their combos.
			for (int i=0;i<array.Length;i++) {
				string formatType = array[i];

				string section = "Cmd.TextCreatePanelFormat.CreateRouteInfomation" + formatType + ".";
				TextFormatSetting setting = new TextFormatSetting();
				// Fallback chain when the tab's own section does not load. Architecture goes
				// straight to an indexed default section, whose index is read from a dedicated key
				// and defaults to 0. The other three tabs first try the shared RouteInfomation
				// section and then an indexed default section. The result of the last Load is not
				// checked, so whatever it left in setting is used.
				if (!setting.Load(section, data.LocalSettings)) {
					if (formatType == "Architecture") {
						int architectureIndex = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomationArchitecture", 0);
						setting.Load("Default.TextFormatSettings." + architectureIndex + ".", data.LocalSettings);
					} else {
						if (!setting.Load("Cmd.TextCreatePanelFormat.RouteInfomation.", data.LocalSettings)) {
							int index = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
							setting.Load("Default.TextFormatSettings." + index + ".", data.LocalSettings);
						}
					}
				}
				// Also fills the tab's font, size and ratio controls from the loaded setting.
				this.SetTextFormat(formatType, setting);

				string transparence = "Transparence";
				// Without a per-tab value, every tab falls back to one shared transparence key,
				// which itself defaults to false.
				if (data.LocalSettings.ContainsKey(prefix + formatType + transparence)) {
					transparenceDictionary[formatType] = data.LocalSettings.GetBoolean(prefix + formatType + transparence, false);
				} else {
					transparenceDictionary[formatType] = data.LocalSettings.GetBoolean("StaticSettings.Facility.CreatePipeRouteInfomationTransparence", false);
				}

				string standardScale = "StandardScale";
				// -1.0 is the value used when no standard scale is stored.
				this.standardScaleDictionary[formatType] = data.LocalSettings.GetDouble(prefix + formatType + standardScale, -1.0);
			}

			// VIEW
			radioButtonPipe1.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.RouteInfomationDispTypePipe", false);
			radioButtonPipe2.Checked = !radioButtonPipe1.Checked;

			radioButtonDuct1.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.RouteInfomationDispTypeDuct", false);
			radioButtonDuct2.Checked = !radioButtonDuct1.Checked;

			radioButtonElectric1.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.RouteInfomationDispTypeElectric", false);
			radioButtonElectric2.Checked = !radioButtonElectric1.Checked;

			const string VS = "StaticSettings.Facility.RouteInfomationViewType";
			// Every view-type combo defaults to "Private" when its key is absent.
			this.comboBoxViewTypePipe.Value = data.LocalSettings.GetString(VS + "Pipe", "Private");
			this.comboBoxViewTypeDuct.Value = data.LocalSettings.GetString(VS + "Duct", "Private");
			this.comboBoxViewTypeElectric.Value = data.LocalSettings.GetString(VS + "Electric", "Private");
			this.comboBoxViewTypeArchitecture.Value = data.LocalSettings.GetString(VS + "Architecture", "Private");
		}

		/// <summary>
		/// Writes back all fourteen pattern fields, the four tab text formats with their
		/// transparence and standard scale, and the view options. The pattern keys are built from
		/// the same prefix and kind names that ImportSettings reads.
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// DATA
			string prefix = "StaticSettings.Facility.CreateRouteInfomation";
			data.LocalSettings.SetString(prefix + "PipeFormat", this.stringFormatPipe);
			data.LocalSettings.SetString(prefix + "SpiralFormat", this.stringFormatSpiral);
			data.LocalSettings.SetString(prefix + "DuctFormat", this.stringFormatDuct);
			data.LocalSettings.SetString(prefix + "RoundDuctFormat", this.stringFormatRoundDuct);
			data.LocalSettings.SetString(prefix + "ElPipeFormat", this.stringFormatElPipe);
			data.LocalSettings.SetString(prefix + "ElCablePipeFormat", this.stringFormatElCablePipe);
			data.LocalSettings.SetString(prefix + "ElDuctFormat", this.stringFormatElDuct);
			data.LocalSettings.SetString(prefix + "ABeamFormat", this.stringFormatABeam);
			data.LocalSettings.SetString(prefix + "APillarFormat", this.stringFormatAPillar);
			data.LocalSettings.SetString(prefix + "AWallFormat", this.stringFormatAWall);
			data.LocalSettings.SetString(prefix + "AFloorFormat", this.stringFormatAFloor);
			data.LocalSettings.SetString(prefix + "ACeilingFormat", this.stringFormatACeiling);
			data.LocalSettings.SetString(prefix + "ARoofFormat", this.stringFormatARoof);
			data.LocalSettings.SetString(prefix + "AFootingFormat", this.stringFormatAFooting);

			// TEXTformat
			string[] array = new string[] { "Pipe", "Duct", "Electric", "Architecture" };
			for (int i=0;i<array.Length;i++) {
				String formatType = array[i];
				// The tab's text format is saved into the same section ImportSettings tries first,
				// so the fallback chain is skipped on the next import.
				if (this.textFormatDictionary[formatType] != null) {
					string group = "Cmd.TextCreatePanelFormat.CreateRouteInfomation" + formatType + ".";
					this.textFormatDictionary[formatType].Save(group, data.LocalSettings);
				}
				string transparence = "Transparence";
				string str = "StaticSettings.Facility.CreateRouteInfomation";
				// Indexes the dictionaries directly; the entries exist only once ImportSettings
				// has run.
				data.LocalSettings.SetBoolean(str + formatType + transparence, transparenceDictionary[formatType]);
				string standardScale = "StandardScale";
				string str2 = "StaticSettings.Facility.CreateRouteInfomation";
				data.LocalSettings.SetDouble(str2 + formatType + standardScale, standardScaleDictionary[formatType]);
			}

			// VIEW
			const string VS = "StaticSettings.Facility.RouteInfomationViewType";
			// Only the first radio button of each pair is stored; on import the second is derived
			// as its inverse.
			data.LocalSettings.SetBoolean("StaticSettings.Facility.RouteInfomationDispTypePipe", radioButtonPipe1.Checked);
			data.LocalSettings.SetBoolean("StaticSettings.Facility.RouteInfomationDispTypeDuct", radioButtonDuct1.Checked);
			data.LocalSettings.SetBoolean("StaticSettings.Facility.RouteInfomationDispTypeElectric", radioButtonElectric1.Checked);
			data.LocalSettings.SetString(VS + "Pipe", this.comboBoxViewTypePipe.Value);
			data.LocalSettings.SetString(VS + "Duct", this.comboBoxViewTypeDuct.Value);
			data.LocalSettings.SetString(VS + "Electric", this.comboBoxViewTypeElectric.Value);
			data.LocalSettings.SetString(VS + "Architecture", this.comboBoxViewTypeArchitecture.Value);
		}

		/// <summary>
		/// Refreshes what depends on the dialog: named text formats, selectable pattern lists and
		/// combo contents. It also selects a tab if one was requested through the application
		/// parameters.
		/// </summary>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			TextFormatSettings settings = dialog.GetTextFormatSettings();
			// When the dialog returns null, the text formats loaded in ImportSettings stay in
			// place.
			if (settings != null) this.textFormatSettings.Copy(settings);

			this.dataListPipeUser = dialog.GetRouteInfomationFormats("Pipe");
			this.dataListDuctUser = dialog.GetRouteInfomationFormats("Duct");
			this.dataListElectricUser = dialog.GetRouteInfomationFormats("Electric");
			this.dataListArchitectureUser = dialog.GetRouteInfomationFormats("Architecture");

			// Reads the pattern fields set by ImportSettings; if UpdatePanel runs first, those
			// fields are still null.
			this.SetFlatComboBox();

			//FormatTab
			const string TAB = "OptionPanel.OptionRouteInfomationFormatPanel2.TabPage";
			// One-shot tab request: a known tab name selects the matching page, and any other
			// value, including "", leaves the current tab.
			string strtab = ValleLia.Application.Parameters.GetString(TAB, "");
			if (strtab == "Pipe") {
				this.tabControl1.SelectedIndex = 0;
			} else if (strtab == "Duct") {
				this.tabControl1.SelectedIndex = 1;
			} else if (strtab == "Electric") {
				this.tabControl1.SelectedIndex = 2;
			} else if (strtab == "Architecture") {
				this.tabControl1.SelectedIndex = 3;
			}
			// Cleared after use, so the request applies only to this refresh.
			ValleLia.Application.Parameters.SetString(TAB, "");
		}

		/// <summary>
		/// Required by the panel interface; this panel does not react to action messages.
		/// </summary>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		/// <summary>
		/// Opens the text-style dialog for one tab and applies its result only on OK.
		/// </summary>
		private void splitButtonEtc_ButtonClick(object sender, EventArgs e)
		{			
			FlatButton edit = (FlatButton)sender;
			// The tab key is the button name minus its prefix, for example "etcButtonDuct" gives
			// "Duct".
			string formatType = edit.Name.Substring("etcButton".Length);

			TextMeasureStyleDialog dialog = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.SaveAsOrSet);
			Size size = dialog.Size;
			Rectangle rect = edit.Bounds;
			// The dialog is placed like a drop-down, using the button bounds converted to screen
			// coordinates.
			dialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(edit.Parent.RectangleToScreen(rect), size);
			dialog.TabPageIndex = 0;
			dialog.Format = this.textFormatDictionary[formatType];
			dialog.StandardScale = this.standardScaleDictionary[formatType];
			// The dialog works with a background flag while this panel stores transparence, so the
			// value is inverted here and inverted again on return.
			dialog.Background = !this.transparenceDictionary[formatType];
			if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK) {
				// SetTextFormat stores the returned format and also refreshes the tab's font, size
				// and ratio controls.
				this.SetTextFormat(formatType, dialog.Format);
				this.transparenceDictionary[formatType] = !dialog.Background;
				this.standardScaleDictionary[formatType] = dialog.StandardScale;
			}
		}

		/// <summary>
		/// Builds a menu listing every named text format and shows it under the clicked drop-down
		/// button.
		/// </summary>
		private void splitButtonEtc_DropDownButtonClick(object sender, EventArgs e)
		{
			FlatButton edit = (FlatButton)sender;
			// Same naming rule as the etc button: "dropDownButtonPipe" gives "Pipe".
			string formatType = edit.Name.Substring("dropDownButton".Length);
			int l,i;
			string text;

			// Rebuilt on every click, so the menu always reflects the current textFormatSettings,
			// which UpdatePanel may have replaced.
			this.contextMenuStripSizeSet.Items.Clear();

			l = this.textFormatSettings.Count;
			for(i=0;i<l;i++){
				TextFormatSetting setting = this.textFormatSettings[i];
				text = setting.FormatName;
				this.contextMenuStripSizeSet.Items.Add(text,null,new EventHandler(OnClickMenuStripSizeSet));
				// The item just added is the last one, so Count - 1 is its index.
				int index = this.contextMenuStripSizeSet.Items.Count  - 1;
				// The tag carries the tab key and the chosen setting, so one shared click handler
				// can apply it to the right tab.
				this.contextMenuStripSizeSet.Items[index].Tag = new TagTextFormat(formatType,setting);
			}
			// Offset (0, Height) relative to the button places the menu directly below it.
			this.contextMenuStripSizeSet.Show(edit,0,edit.Height);
		}

		/// <summary>
		/// Applies the chosen named format to its tab, then may ask about the standard scale.
		/// </summary>
		private void OnClickMenuStripSizeSet(object sender, EventArgs e)
		{
			ToolStripItem item;
			TagTextFormat tag;
			TextCreatePanelInformationDialog dialog;

			item = sender as ToolStripItem;
			if (item != null) {
				// Tags are only set by splitButtonEtc_DropDownButtonClick, so every item on this
				// menu carries a TagTextFormat.
				tag = (TagTextFormat)item.Tag;
				this.SetTextFormat(tag.formatType,tag.setting);

				double scale = this.textFormatDictionary[tag.formatType].TextSize;

				// Large text with a standard scale other than 1.0 triggers the confirmation. For
				// example, TextSize 60 with scale -1.0 prompts, while TextSize 40, or any size
				// with scale 1.0, does not.
				if (scale >= 50.0 && this.standardScaleDictionary[tag.formatType] != 1.0) {
					const string st = @"CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
					bool ignoreScalingReal = ValleLia.Application.Parameters.GetBoolean(st,false);
					if (!ignoreScalingReal) {
						dialog = new TextCreatePanelInformationDialog();
						// Answering Yes forces this tab's standard scale to 1.0; any other answer
						// keeps it.
						if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.Yes) {
							this.standardScaleDictionary[tag.formatType] = 1.0;
						}
						// The dialog's IsNext result is stored in the shared parameter; once it is
						// true, later checks in this and the size handlers skip the dialog.
						ValleLia.Application.Parameters.SetBoolean(st,dialog.IsNext);
					}
				}
			}
		}

		/// <summary>
		/// The tab key is the combo name minus "comboBoxFamilyName". A real change marks the format
		/// as custom and clears its name, because it no longer matches a named format.
		/// </summary>
		private void comboBoxFamilyName_SelectedIndexChanged(object sender, EventArgs e)
		{
			string formatType = ((FontComboBox)sender).Name.Substring("comboBoxFamilyName".Length);
			if (this.textFormatDictionary[formatType].FamilyName != this.GetComboBoxFamilyName(formatType).FamilyName) {
				this.textFormatDictionary[formatType].Custom = true;
				this.textFormatDictionary[formatType].FormatName = "";
			}
			// Assigned unconditionally; when the names are equal this leaves the value unchanged.
			this.textFormatDictionary[formatType].FamilyName = this.GetComboBoxFamilyName(formatType).FamilyName;
		}

		/// <summary>
		/// Maps the selected index back to a raw pattern through dataListPipe. Selected is -1 when
		/// nothing is chosen, and the upper-bound check keeps the index inside the combo's items,
		/// which SetFlatComboBox builds to the same length as the list.
		/// </summary>
		private void flatComboBoxPatternPipe_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListPipe != null && this.flatComboBoxPatternPipe.Selected >= 0) {
				if (this.flatComboBoxPatternPipe.Selected < this.flatComboBoxPatternPipe.Items.Count) {
					this.stringFormatPipe = (this.dataListPipe[this.flatComboBoxPatternPipe.Selected]);
				}
			}
		}

		/// <summary>
		/// Spiral, duct and round duct all index the shared dataListDuct, since their combos hold
		/// the same items.
		/// </summary>
		private void flatComboBoxPatternSpiral_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListDuct != null && this.flatComboBoxPatternSpiral.Selected >= 0) {
				if (this.flatComboBoxPatternSpiral.Selected < this.flatComboBoxPatternSpiral.Items.Count) {
					this.stringFormatSpiral = (this.dataListDuct[this.flatComboBoxPatternSpiral.Selected]);
				}
			}
		}

		private void flatComboBoxPatternDuct_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListDuct != null && this.flatComboBoxPatternDuct.Selected >= 0) {
				if (this.flatComboBoxPatternDuct.Selected < this.flatComboBoxPatternDuct.Items.Count) {
					this.stringFormatDuct = (this.dataListDuct[this.flatComboBoxPatternDuct.Selected]);
				}
			}
		}

		private void flatComboBoxPatternRound_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListDuct != null && this.flatComboBoxPatternRound.Selected >= 0) {
				if (this.flatComboBoxPatternRound.Selected < this.flatComboBoxPatternRound.Items.Count) {
					this.stringFormatRoundDuct = (this.dataListDuct[this.flatComboBoxPatternRound.Selected]);
				}
			}
		}

		/// <summary>
		/// Electric pipe, cable pipe and electric duct all index the shared dataListElectric.
		/// </summary>
		private void flatComboBoxPatternElPipe_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListElectric != null && this.flatComboBoxPatternElPipe.Selected >= 0) {
				if (this.flatComboBoxPatternElPipe.Selected < this.flatComboBoxPatternElPipe.Items.Count) {
					this.stringFormatElPipe = (this.dataListElectric[this.flatComboBoxPatternElPipe.Selected]);
				}
			}
		}

		private void flatComboBoxPatternElCablePipe_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListElectric != null && this.flatComboBoxPatternElCablePipe.Selected >= 0) {
				if (this.flatComboBoxPatternElCablePipe.Selected < this.flatComboBoxPatternElCablePipe.Items.Count) {
					this.stringFormatElCablePipe = (this.dataListElectric[this.flatComboBoxPatternElCablePipe.Selected]);
				}
			}
		}

		private void flatComboBoxPatternElDuct_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListElectric != null && this.flatComboBoxPatternElDuct.Selected >= 0) {
				if (this.flatComboBoxPatternElDuct.Selected < this.flatComboBoxPatternElDuct.Items.Count) {
					this.stringFormatElDuct = (this.dataListElectric[this.flatComboBoxPatternElDuct.Selected]);
				}
			}
		}

		/// <summary>
		/// All seven architecture handlers index the shared dataListArchitecture with the same
		/// bounds checks.
		/// </summary>
		private void flatComboBoxPatternABeam_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListArchitecture != null && this.flatComboBoxPatternABeam.Selected >= 0) {
				if (this.flatComboBoxPatternABeam.Selected < this.flatComboBoxPatternABeam.Items.Count) {
					this.stringFormatABeam = (this.dataListArchitecture[this.flatComboBoxPatternABeam.Selected]);
				}
			}
		}

		private void flatComboBoxPatternAPillar_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListArchitecture != null && this.flatComboBoxPatternAPillar.Selected >= 0) {
				if (this.flatComboBoxPatternAPillar.Selected < this.flatComboBoxPatternAPillar.Items.Count) {
					this.stringFormatAPillar = (this.dataListArchitecture[this.flatComboBoxPatternAPillar.Selected]);
				}
			}
		}

		private void flatComboBoxPatternAWall_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListArchitecture != null && this.flatComboBoxPatternAWall.Selected >= 0) {
				if (this.flatComboBoxPatternAWall.Selected < this.flatComboBoxPatternAWall.Items.Count) {
					this.stringFormatAWall = (this.dataListArchitecture[this.flatComboBoxPatternAWall.Selected]);
				}
			}
		}

		private void flatComboBoxPatternAFloor_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListArchitecture != null && this.flatComboBoxPatternAFloor.Selected >= 0) {
				if (this.flatComboBoxPatternAFloor.Selected < this.flatComboBoxPatternAFloor.Items.Count) {
					this.stringFormatAFloor = (this.dataListArchitecture[this.flatComboBoxPatternAFloor.Selected]);
				}
			}
		}

		private void flatComboBoxPatternACeiling_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListArchitecture != null && this.flatComboBoxPatternACeiling.Selected >= 0) {
				if (this.flatComboBoxPatternACeiling.Selected < this.flatComboBoxPatternACeiling.Items.Count) {
					this.stringFormatACeiling = (this.dataListArchitecture[this.flatComboBoxPatternACeiling.Selected]);
				}
			}
		}

		private void flatComboBoxPatternARoof_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListArchitecture != null && this.flatComboBoxPatternARoof.Selected >= 0) {
				if (this.flatComboBoxPatternARoof.Selected < this.flatComboBoxPatternARoof.Items.Count) {
					this.stringFormatARoof = (this.dataListArchitecture[this.flatComboBoxPatternARoof.Selected]);
				}
			}
		}

		private void flatComboBoxPatternAFooting_SelectedChanged(object sender, EventArgs e)
		{
			if (this.dataListArchitecture != null && this.flatComboBoxPatternAFooting.Selected >= 0) {
				if (this.flatComboBoxPatternAFooting.Selected < this.flatComboBoxPatternAFooting.Items.Count) {
					this.stringFormatAFooting = (this.dataListArchitecture[this.flatComboBoxPatternAFooting.Selected]);
				}
			}
		}

		/// <summary>
		/// On a real size change, the format is marked custom with its name cleared. If the new
		/// size is 50 or more and the standard scale is not 1.0, the same confirmation as in the
		/// menu handler may run. For example, typing 60 with scale -1.0 prompts unless the
		/// IgnoreScalingReal parameter is set. The duct, electric and architecture size handlers
		/// follow this pattern.
		/// </summary>
		private void comboBoxTextSizePipe_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Pipe"].TextSize != this.comboBoxTextSizePipe.ValueDouble) {
				this.textFormatDictionary["Pipe"].Custom = true;
				this.textFormatDictionary["Pipe"].FormatName = "";

				if (this.comboBoxTextSizePipe.ValueDouble >= 50.0 && this.standardScaleDictionary["Pipe"] != 1.0) {
					const string st = @"CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
					bool ignoreScalingReal = ValleLia.Application.Parameters.GetBoolean(st,false);
					if (!ignoreScalingReal) {
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.Yes) {
							this.standardScaleDictionary["Pipe"] = 1.0;
						}
						ValleLia.Application.Parameters.SetBoolean(st,dialog.IsNext);
					}
				}
			}
			// Stored in any case, so the dictionary always holds the value shown in the combo.
			this.textFormatDictionary["Pipe"].TextSize = this.comboBoxTextSizePipe.ValueDouble;
		}

		/// <summary>
		/// The combo shows a percentage and the format stores a factor: entering 120 stores 1.2 and
		/// marks the format custom if it differed. The other three ratio handlers follow this
		/// pattern.
		/// </summary>
		private void comboBoxRatioPipe_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Pipe"].Magnification != this.comboBoxRatioPipe.ValueDouble * 0.01) {
				this.textFormatDictionary["Pipe"].Custom = true;
				this.textFormatDictionary["Pipe"].FormatName = "";
			}
			this.textFormatDictionary["Pipe"].Magnification = this.comboBoxRatioPipe.ValueDouble * 0.01;
		}

		private void comboBoxTextSizeDuct_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Duct"].TextSize != this.comboBoxTextSizeDuct.ValueDouble) {
				this.textFormatDictionary["Duct"].Custom = true;
				this.textFormatDictionary["Duct"].FormatName = "";

				if (this.comboBoxTextSizeDuct.ValueDouble >= 50.0 && this.standardScaleDictionary["Duct"] != 1.0) {
					const string st = @"CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
					bool ignoreScalingReal = ValleLia.Application.Parameters.GetBoolean(st,false);
					if (!ignoreScalingReal) {
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.Yes) {
							this.standardScaleDictionary["Duct"] = 1.0;
						}
						ValleLia.Application.Parameters.SetBoolean(st,dialog.IsNext);
					}
				}
			}
			this.textFormatDictionary["Duct"].TextSize = this.comboBoxTextSizeDuct.ValueDouble;
		}

		private void comboBoxRatioDuct_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Duct"].Magnification != this.comboBoxRatioDuct.ValueDouble * 0.01) {
				this.textFormatDictionary["Duct"].Custom = true;
				this.textFormatDictionary["Duct"].FormatName = "";
			}
			this.textFormatDictionary["Duct"].Magnification = this.comboBoxRatioDuct.ValueDouble * 0.01;
		}

		private void comboBoxTextSizeElectric_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Electric"].TextSize != this.comboBoxTextSizeElectric.ValueDouble) {
				this.textFormatDictionary["Electric"].Custom = true;
				this.textFormatDictionary["Electric"].FormatName = "";

				if (this.comboBoxTextSizeElectric.ValueDouble >= 50.0 && this.standardScaleDictionary["Electric"] != 1.0) {
					const string st = @"CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
					bool ignoreScalingReal = ValleLia.Application.Parameters.GetBoolean(st,false);
					if (!ignoreScalingReal) {
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.Yes) {
							this.standardScaleDictionary["Electric"] = 1.0;
						}
						ValleLia.Application.Parameters.SetBoolean(st,dialog.IsNext);
					}
				}
			}
			this.textFormatDictionary["Electric"].TextSize = this.comboBoxTextSizeElectric.ValueDouble;
		}

		private void comboBoxRatioElectric_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Electric"].Magnification != this.comboBoxRatioElectric.ValueDouble * 0.01) {
				this.textFormatDictionary["Electric"].Custom = true;
				this.textFormatDictionary["Electric"].FormatName = "";
			}
			this.textFormatDictionary["Electric"].Magnification = this.comboBoxRatioElectric.ValueDouble * 0.01;
		}

		private void comboBoxTextSizeArchitecture_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Architecture"].TextSize != this.comboBoxTextSizeArchitecture.ValueDouble) {
				this.textFormatDictionary["Architecture"].Custom = true;
				this.textFormatDictionary["Architecture"].FormatName = "";

				if (this.comboBoxTextSizeArchitecture.ValueDouble >= 50.0 && this.standardScaleDictionary["Architecture"] != 1.0) {
					const string st = @"CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
					bool ignoreScalingReal = ValleLia.Application.Parameters.GetBoolean(st,false);
					if (!ignoreScalingReal) {
						TextCreatePanelInformationDialog dialog = new TextCreatePanelInformationDialog();
						if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.Yes) {
							this.standardScaleDictionary["Architecture"] = 1.0;
						}
						ValleLia.Application.Parameters.SetBoolean(st,dialog.IsNext);
					}
				}
			}
			this.textFormatDictionary["Architecture"].TextSize = this.comboBoxTextSizeArchitecture.ValueDouble;
		}

		private void comboBoxRatioArchitecture_TextChanged(object sender, System.EventArgs e)
		{
			if (this.textFormatDictionary["Architecture"].Magnification != this.comboBoxRatioArchitecture.ValueDouble * 0.01) {
				this.textFormatDictionary["Architecture"].Custom = true;
				this.textFormatDictionary["Architecture"].FormatName = "";
			}
			this.textFormatDictionary["Architecture"].Magnification = this.comboBoxRatioArchitecture.ValueDouble * 0.01;
		}		

		/// <summary>
		/// Menu-item tag pairing a tab key with the named setting to apply. It holds the reference
		/// from textFormatSettings, and SetTextFormat stores its Clone result.
		/// </summary>
		private class TagTextFormat
		{
			public string formatType;
			public TextFormatSetting setting;
			public TagTextFormat(string formatType, TextFormatSetting setting)
			{
				this.formatType = formatType;
				this.setting = setting;
			}
		}		
	}
}
