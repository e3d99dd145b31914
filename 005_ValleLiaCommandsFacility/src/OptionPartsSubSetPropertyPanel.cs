/*
 * Edits per-folder property overrides for pipe, duct and joint parts, each on its own tab with a
 * parts tree and a set of text boxes. Trees are built from the parts tree of the current language,
 * and folder nodes are filled only when they are expanded. Selecting a leaf loads its folder's
 * properties, preferring stored "SubSetSettings.<id>.<property>" overrides over the folder's own
 * values. Each text box change goes back through SetValue, which keeps only values that differ
 * from the folder's own. ImportSettings and ExportSettings move these overrides between the
 * panel's SettingsProvider and the dialog data, merging them per language through CopySettings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Data;

using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;

using SG = SpreadsheetGear;
using TreeView = System.Windows.Forms.TreeView;

namespace ValleLia.Commands.Facility
{
  /// <summary>
  /// Implements the settings-panel calls (ImportSettings, ExportSettings, UpdatePanel,
  /// OnActionMessage) and supplies its text boxes as three Enter-key focus groups, one per tab.
  /// </summary>
  public class OptionPartsSubSetPropertyPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
  {
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TreeView treeViewPipe;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.TreeView treeViewJoint;
    private System.Windows.Forms.TabPage tabPage3;
    private System.Windows.Forms.TreeView treeViewDuct;
    private System.Windows.Forms.Label label1;
    private ValleLia.Forms.Controls.SplitContainer splitContainer1;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitPipeName;
    private System.Windows.Forms.Label label5;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitPipeRoughness;
    private System.Windows.Forms.Label label4;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitPipeCode;
    private System.Windows.Forms.Label label3;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitPipeGauge;
    private System.Windows.Forms.Label label2;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitPipeMaker;
    private ValleLia.Forms.Controls.SplitContainer splitContainer2;
    private System.Windows.Forms.Label label6;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitDuctRoughness;
    private System.Windows.Forms.Label label7;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitDuctCode;
    private System.Windows.Forms.Label label10;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitDuctName;
    private ValleLia.Forms.Controls.SplitContainer splitContainer3;
    private System.Windows.Forms.Label label8;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitJointGauge;
    private System.Windows.Forms.Label label9;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitJointMaker;
    private System.Windows.Forms.Label label11;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitJointName;
    private System.Windows.Forms.Label label12;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitJointCode;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel panel3;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
    private System.Windows.Forms.GroupBox groupBoxAggregate;
    private TextBoxWithHeadline textBoxAggregateNumber2;
    private TextBoxWithHeadline textBoxAggregateMaterial2;
    private TextBoxWithHeadline textBoxAggregateNumber1;
    private TextBoxWithHeadline textBoxAggregateMaterial1;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.Label label16;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.Label label13;
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Looks up PartsFolder records by folder ID; a folder's own property values are the defaults
    /// that overrides are compared against.
    /// </summary>
    private PartsSheets sheets;
    /// <summary>
    /// Holds only the overrides that differ from folder values, keyed "SubSetSettings.&lt;folder
    /// ID&gt;.&lt;property&gt;", plus the Contains flags that ExportSettings writes.
    /// </summary>
    private SettingsProvider settings;

    /// <summary>
    /// A levels array holding only this value turns off level filtering in SetTreeNodes, and an
    /// entry equal to it ends the running sum there.
    /// </summary>
    private static readonly int TreeDisableCheckLevel = 0;

    /// <summary>
    /// True while the language box is shown and the tab control has been moved down by its height;
    /// DisplayLanguageComboBox reads it so that the shift is applied or undone only once.
    /// </summary>
    private bool isVisibleLanguage;

    public OptionPartsSubSetPropertyPanel()
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();
      ValleLia.Application.DpiHelper.SetupDefaultFont(this);
      base.Text = "材料のプロパティ";

      // Created fresh for each panel, so no overrides exist until ImportSettings copies them in.
      this.sheets = new PartsSheets();
      this.settings = new ValleLia.Tools.SettingsProvider();

      // Without the shared image set the trees get no ImageList, and the Folder and File image
      // keys set in SetTreeNodes have nothing to resolve to.
      if (ValleLia.Application.SmallImages != null)
      {
        this.treeViewPipe.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder", "File" });
        this.treeViewJoint.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder", "File" });
        this.treeViewDuct.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder", "File" });
      }
      
      // Starts false because the tab control is still at its designer position;
      // DisplayLanguageComboBox then moves it only if it shows the box.
      this.isVisibleLanguage = false;
      this.DisplayLanguageComboBox();

      // Must come after DisplayLanguageComboBox, since the trees are built in the language that
      // LanguageType reads from the box.
      this.SetPartsTree();
    }

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPartsSubSetPropertyPanel));
      this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
      this.treeViewPipe = new System.Windows.Forms.TreeView();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label5 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.textBoxWithUnitPipeRoughness = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.textBoxWithUnitPipeName = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.label4 = new System.Windows.Forms.Label();
      this.textBoxWithUnitPipeMaker = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.textBoxWithUnitPipeCode = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.textBoxWithUnitPipeGauge = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.splitContainer2 = new ValleLia.Forms.Controls.SplitContainer();
      this.treeViewDuct = new System.Windows.Forms.TreeView();
      this.panel2 = new System.Windows.Forms.Panel();
      this.label6 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.textBoxWithUnitDuctRoughness = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.textBoxWithUnitDuctName = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.label7 = new System.Windows.Forms.Label();
      this.textBoxWithUnitDuctCode = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.splitContainer3 = new ValleLia.Forms.Controls.SplitContainer();
      this.treeViewJoint = new System.Windows.Forms.TreeView();
      this.panel3 = new System.Windows.Forms.Panel();
      this.groupBoxAggregate = new System.Windows.Forms.GroupBox();
      this.label15 = new System.Windows.Forms.Label();
      this.textBoxAggregateNumber2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.label16 = new System.Windows.Forms.Label();
      this.textBoxAggregateMaterial2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.label14 = new System.Windows.Forms.Label();
      this.textBoxAggregateNumber1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.label13 = new System.Windows.Forms.Label();
      this.textBoxAggregateMaterial1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.label12 = new System.Windows.Forms.Label();
      this.textBoxWithUnitJointCode = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.textBoxWithUnitJointName = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.label8 = new System.Windows.Forms.Label();
      this.textBoxWithUnitJointMaker = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.textBoxWithUnitJointGauge = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.label9 = new System.Windows.Forms.Label();
      this.label11 = new System.Windows.Forms.Label();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.tabPage3 = new System.Windows.Forms.TabPage();
      this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
      this.splitContainer3.Panel1.SuspendLayout();
      this.splitContainer3.Panel2.SuspendLayout();
      this.splitContainer3.SuspendLayout();
      this.panel3.SuspendLayout();
      this.groupBoxAggregate.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.tabPage3.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
      this.splitContainer1.Panel1.Controls.Add(this.treeViewPipe);
      // 
      // splitContainer1.Panel2
      // 
      resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
      this.splitContainer1.Panel2.Controls.Add(this.panel1);
      // 
      // treeViewPipe
      // 
      resources.ApplyResources(this.treeViewPipe, "treeViewPipe");
      this.treeViewPipe.HideSelection = false;
      this.treeViewPipe.Name = "treeViewPipe";
      this.treeViewPipe.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
      this.treeViewPipe.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewPipe_AfterSelect);
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.label5);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.textBoxWithUnitPipeRoughness);
      this.panel1.Controls.Add(this.textBoxWithUnitPipeName);
      this.panel1.Controls.Add(this.label4);
      this.panel1.Controls.Add(this.textBoxWithUnitPipeMaker);
      this.panel1.Controls.Add(this.textBoxWithUnitPipeCode);
      this.panel1.Controls.Add(this.label2);
      this.panel1.Controls.Add(this.label3);
      this.panel1.Controls.Add(this.textBoxWithUnitPipeGauge);
      this.panel1.Name = "panel1";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // textBoxWithUnitPipeRoughness
      // 
      resources.ApplyResources(this.textBoxWithUnitPipeRoughness, "textBoxWithUnitPipeRoughness");
      this.textBoxWithUnitPipeRoughness.BoxOnly = true;
      this.textBoxWithUnitPipeRoughness.Name = "textBoxWithUnitPipeRoughness";
      this.textBoxWithUnitPipeRoughness.ValueType = ValleLia.Forms.Controls.ValueType.Length;
      this.textBoxWithUnitPipeRoughness.TextChanged += new System.EventHandler(this.textBoxWithUnitPipeRoughness_TextChanged);
      // 
      // textBoxWithUnitPipeName
      // 
      resources.ApplyResources(this.textBoxWithUnitPipeName, "textBoxWithUnitPipeName");
      this.textBoxWithUnitPipeName.BoxOnly = true;
      this.textBoxWithUnitPipeName.Name = "textBoxWithUnitPipeName";
      this.textBoxWithUnitPipeName.TextChanged += new System.EventHandler(this.textBoxWithUnitPipeName_TextChanged);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // textBoxWithUnitPipeMaker
      // 
      resources.ApplyResources(this.textBoxWithUnitPipeMaker, "textBoxWithUnitPipeMaker");
      this.textBoxWithUnitPipeMaker.BoxOnly = true;
      this.textBoxWithUnitPipeMaker.Name = "textBoxWithUnitPipeMaker";
      this.textBoxWithUnitPipeMaker.TextChanged += new System.EventHandler(this.textBoxWithUnitPipeMaker_TextChanged);
      // 
      // textBoxWithUnitPipeCode
      // 
      resources.ApplyResources(this.textBoxWithUnitPipeCode, "textBoxWithUnitPipeCode");
      this.textBoxWithUnitPipeCode.BoxOnly = true;
      this.textBoxWithUnitPipeCode.Name = "textBoxWithUnitPipeCode";
      this.textBoxWithUnitPipeCode.TextChanged += new System.EventHandler(this.textBoxWithUnitPipeCode_TextChanged);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // textBoxWithUnitPipeGauge
      // 
      resources.ApplyResources(this.textBoxWithUnitPipeGauge, "textBoxWithUnitPipeGauge");
      this.textBoxWithUnitPipeGauge.BoxOnly = true;
      this.textBoxWithUnitPipeGauge.Name = "textBoxWithUnitPipeGauge";
      this.textBoxWithUnitPipeGauge.TextChanged += new System.EventHandler(this.textBoxWithUnitPipeGauge_TextChanged);
      // 
      // splitContainer2
      // 
      resources.ApplyResources(this.splitContainer2, "splitContainer2");
      this.splitContainer2.Name = "splitContainer2";
      // 
      // splitContainer2.Panel1
      // 
      resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
      this.splitContainer2.Panel1.Controls.Add(this.treeViewDuct);
      // 
      // splitContainer2.Panel2
      // 
      resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
      this.splitContainer2.Panel2.Controls.Add(this.panel2);
      // 
      // treeViewDuct
      // 
      resources.ApplyResources(this.treeViewDuct, "treeViewDuct");
      this.treeViewDuct.HideSelection = false;
      this.treeViewDuct.Name = "treeViewDuct";
      this.treeViewDuct.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
      this.treeViewDuct.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDuct_AfterSelect);
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Controls.Add(this.label6);
      this.panel2.Controls.Add(this.label10);
      this.panel2.Controls.Add(this.textBoxWithUnitDuctRoughness);
      this.panel2.Controls.Add(this.textBoxWithUnitDuctName);
      this.panel2.Controls.Add(this.label7);
      this.panel2.Controls.Add(this.textBoxWithUnitDuctCode);
      this.panel2.Name = "panel2";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // label10
      // 
      resources.ApplyResources(this.label10, "label10");
      this.label10.Name = "label10";
      // 
      // textBoxWithUnitDuctRoughness
      // 
      resources.ApplyResources(this.textBoxWithUnitDuctRoughness, "textBoxWithUnitDuctRoughness");
      this.textBoxWithUnitDuctRoughness.BoxOnly = true;
      this.textBoxWithUnitDuctRoughness.Name = "textBoxWithUnitDuctRoughness";
      this.textBoxWithUnitDuctRoughness.ValueType = ValleLia.Forms.Controls.ValueType.Length;
      this.textBoxWithUnitDuctRoughness.TextChanged += new System.EventHandler(this.textBoxWithUnitDuctRoughness_TextChanged);
      // 
      // textBoxWithUnitDuctName
      // 
      resources.ApplyResources(this.textBoxWithUnitDuctName, "textBoxWithUnitDuctName");
      this.textBoxWithUnitDuctName.BoxOnly = true;
      this.textBoxWithUnitDuctName.Name = "textBoxWithUnitDuctName";
      this.textBoxWithUnitDuctName.TextChanged += new System.EventHandler(this.textBoxWithUnitDuctName_TextChanged);
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // textBoxWithUnitDuctCode
      // 
      resources.ApplyResources(this.textBoxWithUnitDuctCode, "textBoxWithUnitDuctCode");
      this.textBoxWithUnitDuctCode.BoxOnly = true;
      this.textBoxWithUnitDuctCode.Name = "textBoxWithUnitDuctCode";
      this.textBoxWithUnitDuctCode.TextChanged += new System.EventHandler(this.textBoxWithUnitDuctCode_TextChanged);
      // 
      // splitContainer3
      // 
      resources.ApplyResources(this.splitContainer3, "splitContainer3");
      this.splitContainer3.Name = "splitContainer3";
      // 
      // splitContainer3.Panel1
      // 
      resources.ApplyResources(this.splitContainer3.Panel1, "splitContainer3.Panel1");
      this.splitContainer3.Panel1.Controls.Add(this.treeViewJoint);
      // 
      // splitContainer3.Panel2
      // 
      resources.ApplyResources(this.splitContainer3.Panel2, "splitContainer3.Panel2");
      this.splitContainer3.Panel2.Controls.Add(this.panel3);
      // 
      // treeViewJoint
      // 
      resources.ApplyResources(this.treeViewJoint, "treeViewJoint");
      this.treeViewJoint.HideSelection = false;
      this.treeViewJoint.Name = "treeViewJoint";
      this.treeViewJoint.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
      this.treeViewJoint.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewJoint_AfterSelect);
      // 
      // panel3
      // 
      resources.ApplyResources(this.panel3, "panel3");
      this.panel3.Controls.Add(this.groupBoxAggregate);
      this.panel3.Controls.Add(this.label12);
      this.panel3.Controls.Add(this.textBoxWithUnitJointCode);
      this.panel3.Controls.Add(this.textBoxWithUnitJointName);
      this.panel3.Controls.Add(this.label8);
      this.panel3.Controls.Add(this.textBoxWithUnitJointMaker);
      this.panel3.Controls.Add(this.textBoxWithUnitJointGauge);
      this.panel3.Controls.Add(this.label9);
      this.panel3.Controls.Add(this.label11);
      this.panel3.Name = "panel3";
      // 
      // groupBoxAggregate
      // 
      resources.ApplyResources(this.groupBoxAggregate, "groupBoxAggregate");
      this.groupBoxAggregate.Controls.Add(this.label15);
      this.groupBoxAggregate.Controls.Add(this.textBoxAggregateNumber2);
      this.groupBoxAggregate.Controls.Add(this.label16);
      this.groupBoxAggregate.Controls.Add(this.textBoxAggregateMaterial2);
      this.groupBoxAggregate.Controls.Add(this.label14);
      this.groupBoxAggregate.Controls.Add(this.textBoxAggregateNumber1);
      this.groupBoxAggregate.Controls.Add(this.label13);
      this.groupBoxAggregate.Controls.Add(this.textBoxAggregateMaterial1);
      this.groupBoxAggregate.Name = "groupBoxAggregate";
      this.groupBoxAggregate.TabStop = false;
      // 
      // label15
      // 
      resources.ApplyResources(this.label15, "label15");
      this.label15.Name = "label15";
      // 
      // textBoxAggregateNumber2
      // 
      resources.ApplyResources(this.textBoxAggregateNumber2, "textBoxAggregateNumber2");
      this.textBoxAggregateNumber2.Name = "textBoxAggregateNumber2";
      this.textBoxAggregateNumber2.TextChanged += new System.EventHandler(this.TextBoxAggregateNumber2_TextChanged);
      // 
      // label16
      // 
      resources.ApplyResources(this.label16, "label16");
      this.label16.Name = "label16";
      // 
      // textBoxAggregateMaterial2
      // 
      resources.ApplyResources(this.textBoxAggregateMaterial2, "textBoxAggregateMaterial2");
      this.textBoxAggregateMaterial2.Name = "textBoxAggregateMaterial2";
      this.textBoxAggregateMaterial2.TextChanged += new System.EventHandler(this.TextBoxAggregateMaterial2_TextChanged);
      // 
      // label14
      // 
      resources.ApplyResources(this.label14, "label14");
      this.label14.Name = "label14";
      // 
      // textBoxAggregateNumber1
      // 
      resources.ApplyResources(this.textBoxAggregateNumber1, "textBoxAggregateNumber1");
      this.textBoxAggregateNumber1.Name = "textBoxAggregateNumber1";
      this.textBoxAggregateNumber1.TextChanged += new System.EventHandler(this.TextBoxAggregateNumber1_TextChanged);
      // 
      // label13
      // 
      resources.ApplyResources(this.label13, "label13");
      this.label13.Name = "label13";
      // 
      // textBoxAggregateMaterial1
      // 
      resources.ApplyResources(this.textBoxAggregateMaterial1, "textBoxAggregateMaterial1");
      this.textBoxAggregateMaterial1.Name = "textBoxAggregateMaterial1";
      this.textBoxAggregateMaterial1.TextChanged += new System.EventHandler(this.TextBoxAggregateMaterial1_TextChanged);
      // 
      // label12
      // 
      resources.ApplyResources(this.label12, "label12");
      this.label12.Name = "label12";
      // 
      // textBoxWithUnitJointCode
      // 
      resources.ApplyResources(this.textBoxWithUnitJointCode, "textBoxWithUnitJointCode");
      this.textBoxWithUnitJointCode.BoxOnly = true;
      this.textBoxWithUnitJointCode.Name = "textBoxWithUnitJointCode";
      this.textBoxWithUnitJointCode.TextChanged += new System.EventHandler(this.textBoxWithUnitJointCode_TextChanged);
      // 
      // textBoxWithUnitJointName
      // 
      resources.ApplyResources(this.textBoxWithUnitJointName, "textBoxWithUnitJointName");
      this.textBoxWithUnitJointName.BoxOnly = true;
      this.textBoxWithUnitJointName.Name = "textBoxWithUnitJointName";
      this.textBoxWithUnitJointName.TextChanged += new System.EventHandler(this.textBoxWithUnitJointName_TextChanged);
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // textBoxWithUnitJointMaker
      // 
      resources.ApplyResources(this.textBoxWithUnitJointMaker, "textBoxWithUnitJointMaker");
      this.textBoxWithUnitJointMaker.BoxOnly = true;
      this.textBoxWithUnitJointMaker.Name = "textBoxWithUnitJointMaker";
      this.textBoxWithUnitJointMaker.TextChanged += new System.EventHandler(this.textBoxWithUnitJointMaker_TextChanged);
      // 
      // textBoxWithUnitJointGauge
      // 
      resources.ApplyResources(this.textBoxWithUnitJointGauge, "textBoxWithUnitJointGauge");
      this.textBoxWithUnitJointGauge.BoxOnly = true;
      this.textBoxWithUnitJointGauge.Name = "textBoxWithUnitJointGauge";
      this.textBoxWithUnitJointGauge.TextChanged += new System.EventHandler(this.textBoxWithUnitJointGauge_TextChanged);
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      // 
      // label11
      // 
      resources.ApplyResources(this.label11, "label11");
      this.label11.Name = "label11";
      // 
      // tabControl
      // 
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Controls.Add(this.tabPage1);
      this.tabControl.Controls.Add(this.tabPage2);
      this.tabControl.Controls.Add(this.tabPage3);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
      // 
      // tabPage1
      // 
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.tabPage1.Controls.Add(this.splitContainer1);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // tabPage2
      // 
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.tabPage2.Controls.Add(this.splitContainer2);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // tabPage3
      // 
      resources.ApplyResources(this.tabPage3, "tabPage3");
      this.tabPage3.Controls.Add(this.splitContainer3);
      this.tabPage3.Name = "tabPage3";
      this.tabPage3.UseVisualStyleBackColor = true;
      // 
      // languageComboBox
      // 
      resources.ApplyResources(this.languageComboBox, "languageComboBox");
      this.languageComboBox.Name = "languageComboBox";
      this.languageComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
      // 
      // OptionPartsSubSetPropertyPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.languageComboBox);
      this.Controls.Add(this.tabControl);
      this.Name = "OptionPartsSubSetPropertyPanel";
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
      this.splitContainer2.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.splitContainer3.Panel1.ResumeLayout(false);
      this.splitContainer3.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
      this.splitContainer3.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      this.groupBoxAggregate.ResumeLayout(false);
      this.groupBoxAggregate.PerformLayout();
      this.tabControl.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.tabPage3.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The getter maps the box value to a language only while the box is shown and has a selection.
    /// Any value other than "CN" or "EN" gives JP, and a hidden box gives the application default.
    /// The setter selects the matching item and makes that language the application language. When
    /// no item matches, it falls back to index 0 and the default language.
    /// </summary>
    public ValleLia.Tools.SpotPartsTreeLanguage LanguageType
    {
      get
      {
        {
          if (this.isVisibleLanguage && this.languageComboBox.SelectedIndex >= 0)
          {
            if (this.languageComboBox.Value == "CN")
            {
              return ValleLia.Tools.SpotPartsTreeLanguage.CN;
            }
            else if (this.languageComboBox.Value == "EN")
            {
              return ValleLia.Tools.SpotPartsTreeLanguage.EN;
            }

            return ValleLia.Tools.SpotPartsTreeLanguage.JP;
          }

          return ValleLia.Application.SpotPartsTreeDefaultLanguage;
        }
      }
      set
      {
        if (this.languageComboBox.Value != value.ToString())
        {
          int i = 0;
          // The do-while runs only on a non-empty list; on a match it stops with i at the matching
          // item, otherwise i ends equal to the count.
          if (i < this.languageComboBox.Items.Count)
          {
            do
            {
              ValleLia.Tools.ValueListItem listItem = this.languageComboBox.Items[i] as ValleLia.Tools.ValueListItem;
              if (listItem != null && listItem.Value == value.ToString())
              {
                break;
              }

              i++;
            }
            while (i < this.languageComboBox.Items.Count);
            if (i < this.languageComboBox.Items.Count)
            {
              // Assigning SelectedIndex fires LanguageComboBox_SelectedIndexChanged, which
              // rebuilds only when the box's language differs from the application language.
              this.languageComboBox.SelectedIndex = i;
              ValleLia.Application.SpotPartsTreeLanguage = value;
              return;
            }
          }

          // Reached when no item carries this language, or when the list is empty.
          this.languageComboBox.SelectedIndex = 0;
          ValleLia.Application.SpotPartsTreeLanguage = ValleLia.Application.SpotPartsTreeDefaultLanguage;
        }
      }
    }

    /// <summary>
    /// Rebuilds all three trees from their top paths; each path is a fixed root joined with the
    /// category name from "PartsSubSetTreeCategory" in the current language. Levels {0} shows every
    /// node. Because the selection path is empty, no node is found, so each SelectedNode ends null
    /// and each folder gets a dummy child that is replaced on expand.
    /// </summary>
    protected void SetPartsTree()
    {
      ValleLia.Tools.ValueList valueList = ValleLia.Application.get_ValueLists(this.LanguageType)["PartsSubSetTreeCategory"];

      string PipeMaterial = valueList.get_NameOfValue("PipeMaterial");
      string JointParts = valueList.get_NameOfValue("JointParts");
      string DuctMaterial = valueList.get_NameOfValue("DuctMaterial");

      int[] levels = new int[] { 0 };

      this.treeViewPipe.Nodes.Clear();
      this.treeViewPipe.SelectedNode = this.SetTreeNodes(
        "材料" + "\\" + PipeMaterial, "",
        1, levels, "", this.treeViewPipe.Nodes, false);

      this.treeViewJoint.Nodes.Clear();
      this.treeViewJoint.SelectedNode = this.SetTreeNodes(
        "配管[部材]" + "\\" + JointParts, "",
        1, levels, "", this.treeViewJoint.Nodes, false);

      this.treeViewDuct.Nodes.Clear();
      this.treeViewDuct.SelectedNode = this.SetTreeNodes(
        "材料" + "\\" + DuctMaterial, "",
        1, levels, "", this.treeViewDuct.Nodes, false);
    }

    /// <summary>
    /// Shows the pipe properties of the first visible folder behind the selected node, each from
    /// its override when one is stored and otherwise from the folder itself. With no selection, no
    /// visible folder or no folder record, all boxes are emptied. Assigning Text fires the
    /// TextChanged handlers, which pass each shown value through SetValue for every visible folder
    /// of the node.
    /// </summary>
    protected void SetListPipe()
    {
      string id = this.GetFolderFullID(this.treeViewPipe);

      if (!string.IsNullOrEmpty(id))
      {
        ValleLia.Databases.PartsFolder folder = this.sheets.GetPartsFolder(id);

        if (folder != null)
        {
          this.textBoxWithUnitPipeName.Text = this.settings.GetString("SubSetSettings." + id + ".名称", folder.GetPropertyValue("名称", ""));
          this.textBoxWithUnitPipeMaker.Text = this.settings.GetString("SubSetSettings." + id + ".メーカー名", folder.GetPropertyValue("メーカー名", ""));
          this.textBoxWithUnitPipeGauge.Text = this.settings.GetString("SubSetSettings." + id + ".規格", folder.GetPropertyValue("規格", ""));
          this.textBoxWithUnitPipeCode.Text = this.settings.GetString("SubSetSettings." + id + ".略号", folder.GetPropertyValue("略号", ""));
          this.textBoxWithUnitPipeRoughness.Text = this.settings.GetString("SubSetSettings." + id + ".絶対粗度", folder.GetPropertyValue("絶対粗度", ""));
          return;
        }
      }

      this.textBoxWithUnitPipeName.Text = "";
      this.textBoxWithUnitPipeMaker.Text = "";
      this.textBoxWithUnitPipeGauge.Text = "";
      this.textBoxWithUnitPipeCode.Text = "";
      this.textBoxWithUnitPipeRoughness.Text = "";
    }

    /// <summary>
    /// Works like SetListPipe for joint parts, using 通称 for the name. The aggregate group is hidden
    /// first. It is shown, with its two material and number pairs loaded, only when 拾い集計の点数
    /// converts to an integer above 1; for example, "2" shows it and "1" keeps it hidden.
    /// </summary>
    protected void SetListJoint()
    {
      ValleLia.Databases.PartsFolder folder;
      string id = this.GetFolderFullID(this.treeViewJoint);

      if (!string.IsNullOrEmpty(id))
      {
        folder = this.sheets.GetPartsFolder(id);
        if (folder != null)
        {
          this.textBoxWithUnitJointName.Text = this.settings.GetString("SubSetSettings." + id + ".通称", folder.GetPropertyValue("通称", ""));
          this.textBoxWithUnitJointMaker.Text = this.settings.GetString("SubSetSettings." + id + ".メーカー名", folder.GetPropertyValue("メーカー名", ""));
          this.textBoxWithUnitJointGauge.Text = this.settings.GetString("SubSetSettings." + id + ".規格", folder.GetPropertyValue("規格", ""));
          this.textBoxWithUnitJointCode.Text = this.settings.GetString("SubSetSettings." + id + ".略号", folder.GetPropertyValue("略号", ""));

          groupBoxAggregate.Visible = false;
          string text = folder.GetPropertyValue("拾い集計の点数");
          if(!string.IsNullOrEmpty(text) && ValleLia.Math.StringConvert.ToInt32(text) > 1)
          {
            this.textBoxAggregateMaterial1.Text = this.settings.GetString("SubSetSettings." + id + ".拾い集計_品目・材料_0", folder.GetPropertyValue("拾い集計_品目・材料_0", ""));
            this.textBoxAggregateNumber1.Text = this.settings.GetString("SubSetSettings." + id + ".拾い集計_型番_0", folder.GetPropertyValue("拾い集計_型番_0", ""));
            this.textBoxAggregateMaterial2.Text = this.settings.GetString("SubSetSettings." + id + ".拾い集計_品目・材料_1", folder.GetPropertyValue("拾い集計_品目・材料_1", ""));
            this.textBoxAggregateNumber2.Text = this.settings.GetString("SubSetSettings." + id + ".拾い集計_型番_1", folder.GetPropertyValue("拾い集計_型番_1", ""));
            groupBoxAggregate.Visible = true;
          }

          return;
        }
      }

      this.textBoxWithUnitJointName.Text = "";
      this.textBoxWithUnitJointMaker.Text = "";
      this.textBoxWithUnitJointGauge.Text = "";
      this.textBoxWithUnitJointCode.Text = "";
      this.textBoxAggregateMaterial1.Text = "";
      this.textBoxAggregateNumber1.Text = "";
      this.textBoxAggregateMaterial2.Text = "";
      this.textBoxAggregateNumber2.Text = "";
    }

    /// <summary>
    /// Works like SetListPipe with only the name, code and roughness, since the duct tab has no
    /// maker or standard boxes.
    /// </summary>
    protected void SetListDuct()
    {
      string id = this.GetFolderFullID(this.treeViewDuct);

      if (!string.IsNullOrEmpty(id))
      {
        ValleLia.Databases.PartsFolder folder = this.sheets.GetPartsFolder(id);

        if (folder != null)
        {
          this.textBoxWithUnitDuctName.Text = this.settings.GetString("SubSetSettings." + id + ".名称", folder.GetPropertyValue("名称", ""));
          this.textBoxWithUnitDuctCode.Text = this.settings.GetString("SubSetSettings." + id + ".略号", folder.GetPropertyValue("略号", ""));
          this.textBoxWithUnitDuctRoughness.Text = this.settings.GetString("SubSetSettings." + id + ".絶対粗度", folder.GetPropertyValue("絶対粗度", ""));
          return;
        }
      }

      this.textBoxWithUnitDuctName.Text = "";
      this.textBoxWithUnitDuctCode.Text = "";
      this.textBoxWithUnitDuctRoughness.Text = "";
    }

    /// <summary>
    /// Adds the children of the tree found at path to nodes and returns the deepest added node
    /// whose path starts pathSel, or null. A folder child named as the "Neck" value is skipped. A
    /// child is shown when it is a leaf, when levels is {0}, or when a running sum of levels
    /// reaches level. A hidden folder adds no node of its own: its children go into the same
    /// collection with its name as a prefix, so a hidden "A" over a shown "B" reads "A B".
    /// </summary>
    protected TreeNode SetTreeNodes(string path, string pathSel, int level, int[] levels, string topname, TreeNodeCollection nodes, bool @checked)
    {
      TreeNode found = null;
      ValleLia.Tools.SpotPartsTree tree = ValleLia.Application.get_SpotPartsTreeSystem(this.LanguageType).FindTreeByFullName(path);
      if (tree == null)
      {
        return null;
      }

      string Neck = ValleLia.Application.get_ValueLists(this.LanguageType)["LinguisticAnotherPart"].get_NameOfValue("Neck");
      foreach(ValleLia.Tools.SpotPartsTree child in tree)
      {
        if(child.Count != 0 && child.Name == Neck)
        {
          continue;
        }

        bool isView = false;

        if(child.Count == 0 || (levels.Length == 1 && levels[0] == TreeDisableCheckLevel))
        {
          isView = true;
        }
        else
        {
          int count = 0;
          // The sum stops at the first 0 entry. With levels {2,1} the sums are 2 and then 3, so
          // folders are shown only at levels 2 and 3.
          for (int j = 0; j < levels.Length; j++)
          {
            int depth = levels[j];
            if(depth == TreeDisableCheckLevel)
            {
              break;
            }

            count += depth;
            if(count == level)
            {
              isView = true;
              break;
            }
          }
        }

        TreeNodeCollection currentNodes = nodes;
        string currentTopName = child.Name;
        if(!string.IsNullOrEmpty(topname))
        {
          currentTopName = topname + " " + currentTopName;
        }

        TreeNode target = null;
        if (isView)
        {
          target = new TreeNode();
          // Name holds the full tree path, which SetChildNodesPipe later passes back as the path
          // to fill.
          target.Name = path + @"\" + child.Name;
          target.Text = currentTopName;
          target.Checked = @checked;
          if(child.Count != 0)
          {
            target.ImageKey = "Folder";
            target.SelectedImageKey = "Folder";
          }
          else
          {
            target.ImageKey = "File";
            target.SelectedImageKey = "File";
            // Leaves carry their tree items in Tag, and GetSelectedFolderFullIDs reads the folder
            // IDs from this list.
            List<ValleLia.Tools.SpotPartsTreeItem> list = new List<ValleLia.Tools.SpotPartsTreeItem>();
            for (int j = 0; j < child.TreeItemCount; j++)
            {
              list.Add(child.get_TreeItem(j));
            }
            target.Tag = list;
          }
          nodes.Add(target);

          // Children of a shown node go beneath it and start with no name prefix.
          currentNodes = target.Nodes;
          currentTopName = "";

          if (pathSel.StartsWith(path + @"\" + child.Name))
          {
            found = target;
          }
        }

        if (child.Count != 0)
        {
          // A shown folder off the selection path gets one dummy child, so it can be expanded and
          // filled on demand. Folders on the path, and hidden folders whose children must be
          // lifted into the parent, are built now.
          if (isView && !pathSel.StartsWith(path + @"\" + child.Name))
          {
            TreeNode tn = new TreeNode();
            tn.Name = "dummy_node";
            currentNodes.Add(tn);
          }
          else
          {
            TreeNode tn = this.SetTreeNodes(path + @"\" + child.Name, pathSel, level + 1, levels, currentTopName, currentNodes, @checked);
            if (tn != null)
            {
              // A deeper match replaces this level's match, so the innermost node on the selection
              // path is returned.
              found = tn;
            }

            if (isView)
            {
              // This folder's children are already real, so the BeforeExpand handler fired by
              // Expand leaves them as they are.
              target.Expand();
            }
          }
        }
      }

      return found;
    }

    /// <summary>
    /// Replaces a node's lone dummy child with its real children on first expansion and leaves
    /// already-filled nodes alone. It serves all three trees through the shared BeforeExpand
    /// handler. With levels {0} the filter block is skipped and the child depth is node.Level + 2;
    /// with other levels the depth becomes the sum of the first node.Level + 1 entries, plus one.
    /// The children inherit the node's Checked state.
    /// </summary>
    protected void SetChildNodesPipe(TreeNode node)
    {
      if (node.Nodes.Count == 1 && node.Nodes[0].Name == "dummy_node")
      {
        int[] levels = new int[] { 0 };
        int level = node.Level + 1;

        if (levels.Length != 1 || levels[0] != TreeDisableCheckLevel)
        {
          int count = 0;
          for (int i = 0; i < levels.Length && i < level; i++)
          {
            count += levels[i];
          }

          level = count;
        }

        node.Nodes.Clear();
        if(!string.IsNullOrEmpty(node.Name))
        {
          this.SetTreeNodes(node.Name, "", level + 1, levels, "", node.Nodes, node.Checked);
        }
      }
    }

    /// <summary>
    /// Returns "" when no node is selected or the node has no folder IDs, as with folder nodes.
    /// Otherwise it returns the first ID whose folder reads "FALSE" for 部材配置の非表示 ("FALSE" is also
    /// the fallback passed in), or null when no ID qualifies. Callers treat "" and null alike
    /// through IsNullOrEmpty.
    /// </summary>
    protected string GetFolderFullID(TreeView tree)
    {
      string id = "";

      if (tree.SelectedNode == null)
      {
        return id;
      }

      List<string> ids = this.GetSelectedFolderFullIDs(tree.SelectedNode.Tag);
      if (ids != null && ids.Count > 0)
      {
        id = null;
        for (int i = 0; i < ids.Count; i++)
        {
          ValleLia.Databases.PartsFolder part = this.sheets.GetPartsFolder(ids[i]);
          string text = "FALSE";
          if (part != null && part.GetPropertyValue("部材配置の非表示", text) == text)
          {
            id = ids[i];
            break;
          }
        }
      }

      return id;
    }

    /// <summary>
    /// Returns the selected node's folder IDs minus those whose folder has 部材配置の非表示 not equal to
    /// "FALSE"; IDs with no folder record are kept. Null means no selection or no IDs, while an
    /// empty list means every ID was removed.
    /// </summary>
    protected List<string> GetFolderFullIDs(TreeView tree)
    {
      if (tree.SelectedNode == null)
      {
        return null;
      }

      List<string> ids = this.GetSelectedFolderFullIDs(tree.SelectedNode.Tag);
      if (ids != null && ids.Count > 0)
      {
        for (int i = 0; i < ids.Count; i++)
        {
          ValleLia.Databases.PartsFolder part = this.sheets.GetPartsFolder(ids[i]);
          if (part != null)
          {
            string text = "FALSE";
            if (part.GetPropertyValue("部材配置の非表示", text) != text)
            {
              ids.RemoveAt(i);
              // Steps back so that the element shifted into position i is still checked.
              i--;
            }
          }
        }

        return ids;
      }

      return null;
    }

    /// <summary>
    /// Writes one property for every visible folder of the selected node. It stores the value only
    /// where it differs from the folder's own and removes the override otherwise, so the settings
    /// keep only real deviations. For example, if a folder's 名称 is "X", typing "X" removes
    /// "SubSetSettings.&lt;id&gt;.名称" and typing "Y" stores "Y". IDs with no folder record are
    /// skipped.
    /// </summary>
    protected void SetValue(TreeView tree, string key, string value)
    {
      List<string> ids = GetFolderFullIDs(tree);
      if (ids != null && ids.Count > 0)
      {
        foreach (string fullName in ids)
        {
          ValleLia.Databases.PartsFolder folder = this.sheets.GetPartsFolder(fullName);

          if (folder != null)
          {
            string text = folder.GetPropertyValue(key, "");

            if (value == text)
            {
              this.settings.Remove("SubSetSettings." + fullName + "." + key);
            }
            else
            {
              this.settings["SubSetSettings." + fullName + "." + key] = value;
            }
          }
        }
      }
    }

    /// <summary>
    /// Shows the language box only when the language pack is enabled, the "LaunguageType" list
    /// exists and more than one language is enabled; otherwise the box is hidden. Showing the box
    /// moves the tab control down and shrinks it by the box height, and hiding undoes that.
    /// isVisibleLanguage keeps either shift from being applied twice.
    /// </summary>
    public void DisplayLanguageComboBox()
    {
      ValleLia.Tools.ValueList listBoxItems = ValleLia.Application.ValueLists["LaunguageType"];

      if (ValleLia.Application.SpotPartsTreeLanguagePack.Enabled && listBoxItems != null)
      {
        List<string> enables = new List<string>();

        foreach(var language in ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
        {
          enables.Add(language.ToString());
        }

        if (enables.Count == 1)
        {
          if (isVisibleLanguage)
          {
            tabControl.Location = new System.Drawing.Point(tabControl.Location.X, tabControl.Location.Y - languageComboBox.Height);
            tabControl.Size = new System.Drawing.Size(tabControl.Size.Width, tabControl.Size.Height + languageComboBox.Height);
          }
          languageComboBox.Visible = false;
          this.isVisibleLanguage = false;
        }
        else
        {
          if (!isVisibleLanguage)
          {
            languageComboBox.Visible = true;
            this.isVisibleLanguage = true;
            tabControl.Location = new System.Drawing.Point(tabControl.Location.X, tabControl.Location.Y + languageComboBox.Height);
            tabControl.Size = new System.Drawing.Size(tabControl.Size.Width, tabControl.Size.Height - languageComboBox.Height);
          }

          int index = -1;
          int count = 0;
          this.languageComboBox.Items.Clear();
          // Items keep the list order but include only enabled languages. For example, enabled JP
          // and EN from a list of JP, CN, EN give JP at 0 and EN at 1, and an application language
          // of EN selects 1.
          for (int i = 0; i < listBoxItems.Count; i++)
          {
            if (enables.Contains(listBoxItems[i].Value))
            {
              this.languageComboBox.Items.Add(listBoxItems[i]);
              if (listBoxItems[i].Value == ValleLia.Application.SpotPartsTreeLanguage.ToString())
              {
                index = count;
              }
              count++;
            }
          }

          // When the application language is not among the items, the first item is selected.
          if(index == -1)
          {
            index = 0;
          }

          this.languageComboBox.SelectedIndex = index;
        }
      }
      else
      {
        if (isVisibleLanguage)
        {
          tabControl.Location = new System.Drawing.Point(tabControl.Location.X, tabControl.Location.Y - languageComboBox.Height);
          tabControl.Size = new System.Drawing.Size(tabControl.Size.Width, tabControl.Size.Height + languageComboBox.Height);
        }
        languageComboBox.Visible = false;
        this.isVisibleLanguage = false;
      }
    }

    /// <summary>
    /// Empties every box on all three tabs. Callers run it after SetPartsTree, when no tree has a
    /// selection, so the TextChanged handlers find no folder IDs and write no settings.
    /// </summary>
    public void ClearTextBoxAll()
    {
      this.textBoxWithUnitPipeName.Text = "";
      this.textBoxWithUnitPipeMaker.Text = "";
      this.textBoxWithUnitPipeGauge.Text = "";
      this.textBoxWithUnitPipeCode.Text = "";
      this.textBoxWithUnitPipeRoughness.Text = "";
      this.textBoxWithUnitDuctName.Text = "";
      this.textBoxWithUnitDuctCode.Text = "";
      this.textBoxWithUnitDuctRoughness.Text = "";
      this.textBoxWithUnitJointName.Text = "";
      this.textBoxWithUnitJointMaker.Text = "";
      this.textBoxWithUnitJointGauge.Text = "";
      this.textBoxWithUnitJointCode.Text = "";

      this.textBoxAggregateMaterial1.Text = "";
      this.textBoxAggregateNumber1.Text = "";
      this.textBoxAggregateMaterial2.Text = "";
      this.textBoxAggregateNumber2.Text = "";
    }

    /// <summary>
    /// Merges the dialog's overrides into this panel's settings and then refreshes all three tabs
    /// from them. When the data has no ContainsVersion, or it is 0, the loose flange keys are also
    /// converted, so overrides saved under old part IDs are added under the new ones.
    /// </summary>
    public virtual void ImportSettings(LocalSettingsData data)
    {
      this.CopySettings(this.settings, data.LocalSettings);

      if (data.LocalSettings.GetInt32("SubSetSettings.ContainsVersion", 0) == 0)
      {
        this.ConvertSettingsLooseFlange(this.settings, false);
      }

      this.SetListPipe();
      this.SetListDuct();
      this.SetListJoint();
    }

    /// <summary>
    /// Setting all three Contains flags on the panel's own settings makes CopySettings clear the
    /// destination's SubSetSettings keys and copy everything across. Afterwards, the destination's
    /// Contains flags are narrowed to the enabled languages. ContainsVersion 1 marks the data so
    /// that a later import skips loose flange conversion.
    /// </summary>
    public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
    {
      List<ValleLia.Tools.SpotPartsTreeLanguage> enables = ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();

      this.settings.set_Boolean("SubSetSettings.ContainsJP", true);
      this.settings.set_Boolean("SubSetSettings.ContainsCN", true);
      this.settings.set_Boolean("SubSetSettings.ContainsEN", true);

      // Runs in the save direction before copying, so the converted keys are exported as well.
      this.ConvertSettingsLooseFlange(this.settings, true);

      this.CopySettings(data.LocalSettings, this.settings);

      data.LocalSettings.set_Boolean("SubSetSettings.Remove", true);

      if (enables.Contains(ValleLia.Tools.SpotPartsTreeLanguage.JP))
      {
        data.LocalSettings.set_Boolean("SubSetSettings.ContainsJP", true);
      }
      else
      {
        data.LocalSettings.Remove("SubSetSettings.ContainsJP");
      }

      if (enables.Contains(ValleLia.Tools.SpotPartsTreeLanguage.CN))
      {
        data.LocalSettings.set_Boolean("SubSetSettings.ContainsCN", true);
      }
      else
      {
        data.LocalSettings.Remove("SubSetSettings.ContainsCN");
      }

      if (enables.Contains(ValleLia.Tools.SpotPartsTreeLanguage.EN))
      {
        data.LocalSettings.set_Boolean("SubSetSettings.ContainsEN", true);
      }
      else
      {
        data.LocalSettings.Remove("SubSetSettings.ContainsEN");
      }

      data.LocalSettings.set_Int32("SubSetSettings.ContainsVersion", 1);
    }

    /// <summary>
    /// The language difference is taken before DisplayLanguageComboBox, which reselects the box to
    /// the application language and would hide the change. On a change, the trees are rebuilt in
    /// the new language and all boxes are emptied.
    /// </summary>
    public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
    {
      bool update = false;

      var value = ValleLia.Application.SpotPartsTreeLanguage;

      update = this.LanguageType != value ? true : false;

      this.DisplayLanguageComboBox();

      if (update)
      {
        this.LanguageType = value;
        this.SetPartsTree();
        this.ClearTextBoxAll();
      }
    }

    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
    }

    /// <summary>
    /// Group numbers match the tab indexes: 0 is pipe, 1 is duct and 2 is joint. The aggregate
    /// boxes are not in any group.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      list.Add(this.textBoxWithUnitPipeName, 0);
      list.Add(this.textBoxWithUnitPipeMaker, 0);
      list.Add(this.textBoxWithUnitPipeGauge, 0);
      list.Add(this.textBoxWithUnitPipeCode, 0);
      list.Add(this.textBoxWithUnitPipeRoughness, 0);
      list.Add(this.textBoxWithUnitDuctName, 1);
      list.Add(this.textBoxWithUnitDuctCode, 1);
      list.Add(this.textBoxWithUnitDuctRoughness, 1);
      list.Add(this.textBoxWithUnitJointName, 2);
      list.Add(this.textBoxWithUnitJointMaker, 2);
      list.Add(this.textBoxWithUnitJointGauge, 2);
      list.Add(this.textBoxWithUnitJointCode, 2);
    }

    /// <summary>
    /// Copies SubSetSettings keys from source to destination per language. If source flags all of
    /// JP, CN and EN, every destination SubSetSettings key is removed first. Otherwise only the
    /// flagged languages are replaced; when source has no flags, the languages are inferred from
    /// the part IDs in its keys. Keys of languages that are not covered stay in destination, and
    /// Contains keys are always copied. For example, a source flagged only JP replaces the
    /// destination's JP overrides and keeps its CN ones.
    /// </summary>
    private void CopySettings(ValleLia.Tools.SettingsProvider destination, ValleLia.Tools.SettingsProvider source)
    {
      bool containsJP = source.ContainsKey("SubSetSettings.ContainsJP");
      bool containsCN = source.ContainsKey("SubSetSettings.ContainsCN");
      bool containsEN = source.ContainsKey("SubSetSettings.ContainsEN");

      if (containsJP && containsCN && containsEN)
      {
        destination.RemoveStartsWith("SubSetSettings.");
      }
      else
      {
        if (!containsJP && !containsCN && !containsEN)
        {
          foreach (string key in source.Keys) 
          {
            if (key.StartsWith("SubSetSettings."))
            {
              // The ID is everything after the first dot; for example, "SubSetSettings.<part
              // id>.名称" gives "<part id>.名称", from which PartsID reads the language.
              string id = key.Substring(key.IndexOf('.') + 1);
              if (!id.StartsWith("Contains"))
              {
                var language = new ValleLia.Tools.PartsID(id).GetPartsLanguage();
                switch (language)
                {
                  case ValleLia.Tools.SpotPartsTreeLanguage.JP:
                    {
                      containsJP = true;
                      break;
                    }
                  case ValleLia.Tools.SpotPartsTreeLanguage.CN:
                    {
                      containsCN = true;
                      break;
                    }
                  case ValleLia.Tools.SpotPartsTreeLanguage.EN:
                    {
                      containsEN = true;
                      break;
                    }
                }
              }
            }
          }

          // A source with no language-tagged keys is treated as JP.
          if (!containsJP && !containsCN && !containsEN)
          {
            containsJP = true;
          }
        }

        // Keys are gathered first and removed afterwards, so destination is not changed while its
        // Keys are being enumerated.
        List<string> removes = new List<string>();
        foreach (string key in destination.Keys)
        {
          if (key.StartsWith("SubSetSettings."))
          {
            string id = key.Substring(key.IndexOf('.') + 1);
            if (!id.StartsWith("Contains"))
            {
              var language = new ValleLia.Tools.PartsID(id).GetPartsLanguage();
              switch (language)
              {
                case ValleLia.Tools.SpotPartsTreeLanguage.JP:
                  {
                    if (containsJP)
                    {
                      removes.Add(key);
                    }
                    break;
                  }
                case ValleLia.Tools.SpotPartsTreeLanguage.CN:
                  {
                    if (containsCN)
                    {
                      removes.Add(key);
                    }
                    break;
                  }
                case ValleLia.Tools.SpotPartsTreeLanguage.EN:
                  {
                    if (containsEN)
                    {
                      removes.Add(key);
                    }
                    break;
                  }
              }
            }
          }
        }
        foreach(var key in removes)
        {
          destination.Remove(key);
        }
      }

      // IDs whose language matches none of the three cases leave exec false and are not copied.
      foreach (string key in source.Keys)
      {
        if (key.StartsWith("SubSetSettings."))
        {
          string id = key.Substring(key.IndexOf('.') + 1);
          if (id.StartsWith("Contains"))
          {
            destination[key] = source[key];
          }
          else
          {
            bool exec = false;
            var language = new ValleLia.Tools.PartsID(id).GetPartsLanguage();
            switch (language)
            {
              case ValleLia.Tools.SpotPartsTreeLanguage.JP:
                {
                  exec = containsJP;
                  break;
                }
              case ValleLia.Tools.SpotPartsTreeLanguage.CN:
                {
                  exec = containsCN;
                  break;
                }
              case ValleLia.Tools.SpotPartsTreeLanguage.EN:
                {
                  exec = containsEN;
                  break;
                }
            }

            if (exec)
            {
              destination[key] = source[key];
            }
          }
        }
      }
    }

    /// <summary>
    /// For each "SubSetSettings.GUID..." key, takes the first segment after the prefix and looks it
    /// up in the loose flange ID map for the given direction. When the map gives a non-empty
    /// replacement, a copy of the key with that segment replaced is added. The copies are gathered
    /// in a temporary provider and then written to this panel's settings rather than to source, and
    /// the original keys stay.
    /// </summary>
    private void ConvertSettingsLooseFlange(ValleLia.Tools.SettingsProvider source, bool isSave)
    {
      var tmp = new SettingsProvider();

      var PathConvertInfos = PartsSubSetCreateItem.GetLooseFlangePartsID2020SP1(isSave);

      foreach (string key in source.Keys)
      {
        if (key.StartsWith("SubSetSettings."))
        {
          var subkey = key.Substring(key.IndexOf('.') + 1);
          if (subkey.StartsWith("GUID"))
          {
            // For example, "SubSetSettings.GUIDa.略号" gives the subkey "GUIDa", and a map entry
            // from GUIDa to GUIDb yields "SubSetSettings.GUIDb.略号"; Replace changes every
            // occurrence of the segment in the key.
            subkey = subkey.Substring(0, subkey.IndexOf('.'));
            var gen = PathConvertInfos[subkey];
            if (!string.IsNullOrEmpty(gen))
            {
              var tmpKey = key.Replace(subkey, gen);
              tmp.set_String(tmpKey, source.get_String(key));
            }
          }
        }
      }

      foreach (string key in tmp.Keys)
      {
        this.settings.set_String(key, tmp.get_String(key));
      }
    }

    /// <summary>
    /// Collects basePath plus FullPath for every checked node at any depth, with each parent listed
    /// before its descendants.
    /// </summary>
    private void GetTreeNodes(string basePath, TreeNodeCollection nodes, List<string> list)
    {
      foreach (TreeNode node in nodes)
      {
        if (node.Checked)
        {
          list.Add(basePath + node.FullPath);
        }

        if (node.Nodes != null && node.Nodes.Count > 0)
        {
          GetTreeNodes(basePath, node.Nodes, list);
        }
      }
    }

    /// <summary>
    /// Returns the distinct FolderFullID values of a leaf's tree items in first-seen order. A Tag
    /// that is not such a list, as on folder nodes, gives an empty list.
    /// </summary>
    private List<string> GetSelectedFolderFullIDs(object @object)
    {
      List<string> list = new List<string>();

      var treeItems = @object as List<ValleLia.Tools.SpotPartsTreeItem>;
      if (treeItems != null && treeItems.Count > 0)
      {
        for (int i = 0; i < treeItems.Count; i++)
        {
          if(!list.Contains(treeItems[i].FolderFullID))
          {
            list.Add(treeItems[i].FolderFullID);
          }
        }
      }

      return list;
    }

    /// <summary>
    /// Shared by all three trees, so the pipe-named helper fills duct and joint nodes as well.
    /// </summary>
    private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      this.SetChildNodesPipe(e.Node);
    }

    private void treeViewPipe_AfterSelect(object sender, TreeViewEventArgs e)
    {
      this.SetListPipe();
    }

    private void treeViewJoint_AfterSelect(object sender, TreeViewEventArgs e)
    {
      this.SetListJoint();
    }

    private void treeViewDuct_AfterSelect(object sender, TreeViewEventArgs e)
    {
      this.SetListDuct();
    }

    /// <summary>
    /// Reloads the newly shown tab's boxes from its tree selection. Indexes follow the designer
    /// order: 0 is pipe, 1 is duct and 2 is joint.
    /// </summary>
    private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      switch (this.tabControl.SelectedIndex)
      {
        case 0:
          this.SetListPipe();
          break;
        case 1:
          this.SetListDuct();
          break;
        case 2:
          this.SetListJoint();
          break;
      }
    }

    /// <summary>
    /// Each TextChanged handler passes its box to SetValue with the same property key that the
    /// matching SetList method reads, so loading and saving use the same keys.
    /// </summary>
    private void textBoxWithUnitPipeName_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewPipe, "名称", this.textBoxWithUnitPipeName.Text);
    }

    private void textBoxWithUnitPipeMaker_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewPipe, "メーカー名", this.textBoxWithUnitPipeMaker.Text);
    }

    private void textBoxWithUnitPipeGauge_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewPipe, "規格", this.textBoxWithUnitPipeGauge.Text);
    }

    private void textBoxWithUnitPipeCode_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewPipe, "略号", this.textBoxWithUnitPipeCode.Text);
    }

    private void textBoxWithUnitPipeRoughness_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewPipe, "絶対粗度", this.textBoxWithUnitPipeRoughness.Text);
    }

    private void textBoxWithUnitDuctName_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewDuct, "名称", this.textBoxWithUnitDuctName.Text);
    }

    private void textBoxWithUnitDuctCode_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewDuct, "略号", this.textBoxWithUnitDuctCode.Text);
    }

    private void textBoxWithUnitDuctRoughness_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewDuct, "絶対粗度", this.textBoxWithUnitDuctRoughness.Text);
    }

    private void textBoxWithUnitJointName_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "通称", this.textBoxWithUnitJointName.Text);
    }

    private void textBoxWithUnitJointMaker_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "メーカー名", this.textBoxWithUnitJointMaker.Text);
    }

    private void textBoxWithUnitJointGauge_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "規格", this.textBoxWithUnitJointGauge.Text);
    }

    private void textBoxWithUnitJointCode_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "略号", this.textBoxWithUnitJointCode.Text);
    }

    /// <summary>
    /// The _0 and _1 suffixes pair with the first and second aggregate rows that SetListJoint
    /// loads.
    /// </summary>
    private void TextBoxAggregateMaterial1_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "拾い集計_品目・材料_0", this.textBoxAggregateMaterial1.Text);
    }

    private void TextBoxAggregateNumber1_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "拾い集計_型番_0", this.textBoxAggregateNumber1.Text);
    }

    private void TextBoxAggregateMaterial2_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "拾い集計_品目・材料_1", this.textBoxAggregateMaterial2.Text);
    }

    private void TextBoxAggregateNumber2_TextChanged(object sender, EventArgs e)
    {
      this.SetValue(this.treeViewJoint, "拾い集計_型番_1", this.textBoxAggregateNumber2.Text);
    }

    /// <summary>
    /// Acts only when the box's language differs from the application language, so it does nothing
    /// when the setter or DisplayLanguageComboBox selects the language already in use. After the
    /// rebuild no node is selected, so reloading the current tab empties its boxes.
    /// </summary>
    private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if(this.LanguageType != ValleLia.Application.SpotPartsTreeLanguage)
      {
        ValleLia.Application.SpotPartsTreeLanguage = this.LanguageType;
        this.SetPartsTree();
        this.ClearTextBoxAll();
        switch (this.tabControl.SelectedIndex)
        {
          case 0:
            this.SetListPipe();
            break;
          case 1:
            this.SetListDuct();
            break;
          case 2:
            this.SetListJoint();
            break;
        }
      }
    }
  }
}
