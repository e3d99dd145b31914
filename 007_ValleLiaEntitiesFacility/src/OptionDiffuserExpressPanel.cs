/*
 * Builds a settings page for how diffusers and related duct parts are drawn. It covers the center
 * line pen and its protrusion, the hidden line and duct section mark pens, hatch pitch and hatch
 * width for six part kinds, the transverse duct flange height, and two edge flange scale choices.
 * The constructor fills the choice lists from application-wide tables. There are two import/export
 * pairs, one over LocalSettingsData.DatabaseSettings and one over a SettingsProvider. Both pairs
 * use the same keys and defaults, so a change to one pair must be mirrored in the other. Each
 * export first compares stored values with the controls to decide whether drawings need
 * refreshing, then writes every value back. The two scale-type handlers enable the model-scale
 * value boxes, and they run both on user change and after every import.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// 吹出口の図面表現のローカルセッティングページクラスです。
  /// </summary>
  public class OptionDiffuserExpressPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey, IDrawingExpressionPanel
  {
    #region Public Constructors
    /// <summary>
    /// OptionDiffuserExpressPanel クラスの新しいインスタンスを初期化します。
    /// </summary>
    public OptionDiffuserExpressPanel()
    {
      // Default FONT
      InitializeComponent();
      // Called after InitializeComponent, which by this point has created every child control and
      // added it to the page.
      ValleLia.Application.DpiHelper.SetupDefaultFont( this );

      this.Text = "図面表現";

      // The color, width and pattern tables are assigned here in the constructor, so they are in
      // place before any Import method sets ColorNo, WidthNo or PatternNo on these boxes.
      colorComboBox1.Colors = ValleLia.Application.Colors;
      widthComboBox1.Widths = ValleLia.Application.Widths;
      // Each of the three pattern boxes gets its own PatternsEx instance, all built from the same
      // application pattern table, rather than sharing one object.
      patternComboBox1.Patterns = new ValleLia.Tools.PatternsEx( ValleLia.Application.Patterns );
      patternComboBox2.Patterns = new ValleLia.Tools.PatternsEx( ValleLia.Application.Patterns );
      patternComboBox3.Patterns = new ValleLia.Tools.PatternsEx( ValleLia.Application.Patterns );
      widthComboBox2.Widths = ValleLia.Application.Widths;

      ValleLia.Tools.ValueList list;
      // The preset hatch pitch values come from the application's named value lists, looked up by
      // this key.
      string key = "HatchingPitch";
      list = ValleLia.Application.ValueLists[key];
      // When no list exists under the key, the six pitch boxes start without preset entries. The
      // Import methods still set their values through ValueDouble, so the boxes are not left
      // without a value.
      if( list != null )
      {
        // GetValueArray is called once for each of the six boxes rather than once in total.
        boxHatchPitchComboBox.Items.AddRange( list.GetValueArray() );
        connectDuctHatchPitchComboBox.Items.AddRange( list.GetValueArray() );
        chamberHatchPitchComboBox.Items.AddRange( list.GetValueArray() );
        silentElbowHatchPitchComboBox.Items.AddRange( list.GetValueArray() );
        t16HatchPitchComboBox.Items.AddRange( list.GetValueArray() );
        canvasPitchHatchComboBox.Items.AddRange( list.GetValueArray() );
      }

      // The six hatch width boxes use the same width table as the center line and section mark
      // width boxes.
      boxHatchWidthComboBox.Widths = ValleLia.Application.Widths;
      connectDuctHatchWidthComboBox.Widths = ValleLia.Application.Widths;
      chamberHatchWidthComboBox.Widths = ValleLia.Application.Widths;
      silentElbowHatchWidthComboBox.Widths = ValleLia.Application.Widths;
      t16HatchWidthComboBox.Widths = ValleLia.Application.Widths;
      canvasHatchWidthComboBox.Widths = ValleLia.Application.Widths;

      GC.KeepAlive( this );
    }
    #endregion

    #region Destructor
    /// <summary>
    /// Disposes the designer component container if one exists. InitializeComponent never assigns
    /// components, so here it stays null and this step does nothing. The child controls are
    /// disposed by base.Dispose through the Controls collection.
    /// </summary>
    private void DisposeManagedResources()
    {
      System.ComponentModel.IContainer IContainerComponents = components;
      if( IContainerComponents != null )
      {
        IContainerComponents.Dispose();
      }

      GC.KeepAlive( this );
    }

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
    protected override void Dispose(bool disposing)
    {
      // On an explicit Dispose, managed cleanup runs first. The finally block makes sure
      // base.Dispose(true) still runs even if disposing the container throws.
      if( disposing )
      {
        try
        {
          DisposeManagedResources();
        }
        finally
        {
          base.Dispose( true );
        }
      }
      else
      {
        // On the finalizer path only the base class is told to release its resources. The managed
        // container is not touched.
        base.Dispose( false );
      }
    }
    #endregion

    private ValleLia.Forms.Controls.ColorComboBox colorComboBox1;
    private ValleLia.Forms.Controls.WidthComboBox widthComboBox1;
    private ValleLia.Forms.Controls.PatternComboBox patternComboBox2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.GroupBox groupBox1;
    /// <summary>
    /// Holds the center line protrusion as a count of 50-unit steps. The Import methods divide the
    /// stored length by 50, and both exports multiply the step count back by 50.
    /// </summary>
    private System.Windows.Forms.TrackBar trackBar1;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label7;
    private ValleLia.Forms.Controls.PatternComboBox patternComboBox3;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label9;
    private ValleLia.Forms.Controls.PatternComboBox patternComboBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private ValleLia.Forms.Controls.WidthComboBox widthComboBox2;
    private System.Windows.Forms.Label label10;
    /// <summary>
    /// Edits the flange height that is stored as a distance under the transverse formed-flange duct
    /// key, with 35.0 as the default.
    /// </summary>
    private ValleLia.Forms.Controls.ValueBox flangeHeightOfTransverseDuctValueBox;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TabPage tabPage2;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline boxHatchPitchComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline canvasPitchHatchComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline t16HatchPitchComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline silentElbowHatchPitchComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline chamberHatchPitchComboBox;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline connectDuctHatchPitchComboBox;
    private System.Windows.Forms.Label label14;
    private ValleLia.Forms.Controls.WidthComboBox canvasHatchWidthComboBox;
    private System.Windows.Forms.Label label15;
    private ValleLia.Forms.Controls.WidthComboBox t16HatchWidthComboBox;
    private System.Windows.Forms.Label label16;
    private ValleLia.Forms.Controls.WidthComboBox silentElbowHatchWidthComboBox;
    private System.Windows.Forms.Label label13;
    private ValleLia.Forms.Controls.WidthComboBox chamberHatchWidthComboBox;
    private System.Windows.Forms.Label label12;
    private ValleLia.Forms.Controls.WidthComboBox connectDuctHatchWidthComboBox;
    private System.Windows.Forms.Label label11;
    private ValleLia.Forms.Controls.WidthComboBox boxHatchWidthComboBox;
    private System.Windows.Forms.GroupBox groupBox4;
    private ValleLia.Forms.Controls.ValueBox edgeFlangeSingleSizeValueBox;
    private ValleLia.Forms.Controls.ValueBox edgeFlangeSingleDistanceValueBox;
    private System.Windows.Forms.Label label18;
    /// <summary>
    /// Index 0 of this box and of edgeFlangeScaleTypeValueBox means paper scale, and index 1 means
    /// model scale. The Import methods map the stored boolean to these indexes, and the exports map
    /// them back.
    /// </summary>
    private ValleLia.Forms.Controls.ValueBox edgeFlangeSingleScaleTypeValueBox;
    private ValleLia.Forms.Controls.ValueBox edgeFlangeDistanceValueBox;
    private System.Windows.Forms.Label label17;
    private ValleLia.Forms.Controls.ValueBox edgeFlangeScaleTypeValueBox;

    /// <summary>
    /// Stays null because the designer code here never creates it. DisposeManagedResources checks
    /// for null before disposing it.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDiffuserExpressPanel));
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label6 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.trackBar1 = new System.Windows.Forms.TrackBar();
      this.widthComboBox1 = new ValleLia.Forms.Controls.WidthComboBox();
      this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
      this.patternComboBox2 = new ValleLia.Forms.Controls.PatternComboBox();
      this.label7 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.widthComboBox2 = new ValleLia.Forms.Controls.WidthComboBox();
      this.label10 = new System.Windows.Forms.Label();
      this.patternComboBox1 = new ValleLia.Forms.Controls.PatternComboBox();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.canvasPitchHatchComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.t16HatchPitchComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.silentElbowHatchPitchComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.chamberHatchPitchComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.connectDuctHatchPitchComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.boxHatchPitchComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.label14 = new System.Windows.Forms.Label();
      this.canvasHatchWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
      this.label15 = new System.Windows.Forms.Label();
      this.t16HatchWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
      this.label16 = new System.Windows.Forms.Label();
      this.silentElbowHatchWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
      this.label13 = new System.Windows.Forms.Label();
      this.chamberHatchWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
      this.label12 = new System.Windows.Forms.Label();
      this.connectDuctHatchWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
      this.label11 = new System.Windows.Forms.Label();
      this.boxHatchWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
      this.patternComboBox3 = new ValleLia.Forms.Controls.PatternComboBox();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.edgeFlangeSingleSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.edgeFlangeSingleDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.label18 = new System.Windows.Forms.Label();
      this.edgeFlangeSingleScaleTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.edgeFlangeDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.label17 = new System.Windows.Forms.Label();
      this.edgeFlangeScaleTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.flangeHeightOfTransverseDuctValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
      this.groupBox2.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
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
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.label6);
      this.groupBox1.Controls.Add(this.label5);
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Controls.Add(this.trackBar1);
      this.groupBox1.Controls.Add(this.widthComboBox1);
      this.groupBox1.Controls.Add(this.colorComboBox1);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.patternComboBox2);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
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
      // trackBar1
      // 
      resources.ApplyResources(this.trackBar1, "trackBar1");
      this.trackBar1.LargeChange = 1;
      this.trackBar1.Name = "trackBar1";
      // 
      // widthComboBox1
      // 
      resources.ApplyResources(this.widthComboBox1, "widthComboBox1");
      this.widthComboBox1.Name = "widthComboBox1";
      // 
      // colorComboBox1
      // 
      resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
      this.colorComboBox1.Name = "colorComboBox1";
      // 
      // patternComboBox2
      // 
      resources.ApplyResources(this.patternComboBox2, "patternComboBox2");
      this.patternComboBox2.Name = "patternComboBox2";
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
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
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.widthComboBox2);
      this.groupBox2.Controls.Add(this.label8);
      this.groupBox2.Controls.Add(this.label10);
      this.groupBox2.Controls.Add(this.label9);
      this.groupBox2.Controls.Add(this.patternComboBox1);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // widthComboBox2
      // 
      resources.ApplyResources(this.widthComboBox2, "widthComboBox2");
      this.widthComboBox2.Name = "widthComboBox2";
      // 
      // label10
      // 
      resources.ApplyResources(this.label10, "label10");
      this.label10.Name = "label10";
      // 
      // patternComboBox1
      // 
      resources.ApplyResources(this.patternComboBox1, "patternComboBox1");
      this.patternComboBox1.Name = "patternComboBox1";
      // 
      // groupBox3
      // 
      resources.ApplyResources(this.groupBox3, "groupBox3");
      this.groupBox3.Controls.Add(this.tabControl1);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.TabStop = false;
      // 
      // tabControl1
      // 
      resources.ApplyResources(this.tabControl1, "tabControl1");
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      // 
      // tabPage1
      // 
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.tabPage1.Controls.Add(this.canvasPitchHatchComboBox);
      this.tabPage1.Controls.Add(this.t16HatchPitchComboBox);
      this.tabPage1.Controls.Add(this.silentElbowHatchPitchComboBox);
      this.tabPage1.Controls.Add(this.chamberHatchPitchComboBox);
      this.tabPage1.Controls.Add(this.connectDuctHatchPitchComboBox);
      this.tabPage1.Controls.Add(this.boxHatchPitchComboBox);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // canvasPitchHatchComboBox
      // 
      resources.ApplyResources(this.canvasPitchHatchComboBox, "canvasPitchHatchComboBox");
      this.canvasPitchHatchComboBox.MaxLength = 23;
      this.canvasPitchHatchComboBox.Name = "canvasPitchHatchComboBox";
      this.canvasPitchHatchComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.canvasPitchHatchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // t16HatchPitchComboBox
      // 
      resources.ApplyResources(this.t16HatchPitchComboBox, "t16HatchPitchComboBox");
      this.t16HatchPitchComboBox.MaxLength = 23;
      this.t16HatchPitchComboBox.Name = "t16HatchPitchComboBox";
      this.t16HatchPitchComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.t16HatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // silentElbowHatchPitchComboBox
      // 
      resources.ApplyResources(this.silentElbowHatchPitchComboBox, "silentElbowHatchPitchComboBox");
      this.silentElbowHatchPitchComboBox.MaxLength = 23;
      this.silentElbowHatchPitchComboBox.Name = "silentElbowHatchPitchComboBox";
      this.silentElbowHatchPitchComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.silentElbowHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // chamberHatchPitchComboBox
      // 
      resources.ApplyResources(this.chamberHatchPitchComboBox, "chamberHatchPitchComboBox");
      this.chamberHatchPitchComboBox.MaxLength = 23;
      this.chamberHatchPitchComboBox.Name = "chamberHatchPitchComboBox";
      this.chamberHatchPitchComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.chamberHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // connectDuctHatchPitchComboBox
      // 
      resources.ApplyResources(this.connectDuctHatchPitchComboBox, "connectDuctHatchPitchComboBox");
      this.connectDuctHatchPitchComboBox.MaxLength = 23;
      this.connectDuctHatchPitchComboBox.Name = "connectDuctHatchPitchComboBox";
      this.connectDuctHatchPitchComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.connectDuctHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // boxHatchPitchComboBox
      // 
      resources.ApplyResources(this.boxHatchPitchComboBox, "boxHatchPitchComboBox");
      this.boxHatchPitchComboBox.MaxLength = 23;
      this.boxHatchPitchComboBox.Name = "boxHatchPitchComboBox";
      this.boxHatchPitchComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.boxHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // tabPage2
      // 
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.tabPage2.Controls.Add(this.label14);
      this.tabPage2.Controls.Add(this.canvasHatchWidthComboBox);
      this.tabPage2.Controls.Add(this.label15);
      this.tabPage2.Controls.Add(this.t16HatchWidthComboBox);
      this.tabPage2.Controls.Add(this.label16);
      this.tabPage2.Controls.Add(this.silentElbowHatchWidthComboBox);
      this.tabPage2.Controls.Add(this.label13);
      this.tabPage2.Controls.Add(this.chamberHatchWidthComboBox);
      this.tabPage2.Controls.Add(this.label12);
      this.tabPage2.Controls.Add(this.connectDuctHatchWidthComboBox);
      this.tabPage2.Controls.Add(this.label11);
      this.tabPage2.Controls.Add(this.boxHatchWidthComboBox);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // label14
      // 
      resources.ApplyResources(this.label14, "label14");
      this.label14.Name = "label14";
      // 
      // canvasHatchWidthComboBox
      // 
      resources.ApplyResources(this.canvasHatchWidthComboBox, "canvasHatchWidthComboBox");
      this.canvasHatchWidthComboBox.ByLayer = false;
      this.canvasHatchWidthComboBox.Name = "canvasHatchWidthComboBox";
      // 
      // label15
      // 
      resources.ApplyResources(this.label15, "label15");
      this.label15.Name = "label15";
      // 
      // t16HatchWidthComboBox
      // 
      resources.ApplyResources(this.t16HatchWidthComboBox, "t16HatchWidthComboBox");
      this.t16HatchWidthComboBox.ByLayer = false;
      this.t16HatchWidthComboBox.Name = "t16HatchWidthComboBox";
      // 
      // label16
      // 
      resources.ApplyResources(this.label16, "label16");
      this.label16.Name = "label16";
      // 
      // silentElbowHatchWidthComboBox
      // 
      resources.ApplyResources(this.silentElbowHatchWidthComboBox, "silentElbowHatchWidthComboBox");
      this.silentElbowHatchWidthComboBox.ByLayer = false;
      this.silentElbowHatchWidthComboBox.Name = "silentElbowHatchWidthComboBox";
      // 
      // label13
      // 
      resources.ApplyResources(this.label13, "label13");
      this.label13.Name = "label13";
      // 
      // chamberHatchWidthComboBox
      // 
      resources.ApplyResources(this.chamberHatchWidthComboBox, "chamberHatchWidthComboBox");
      this.chamberHatchWidthComboBox.ByLayer = false;
      this.chamberHatchWidthComboBox.Name = "chamberHatchWidthComboBox";
      // 
      // label12
      // 
      resources.ApplyResources(this.label12, "label12");
      this.label12.Name = "label12";
      // 
      // connectDuctHatchWidthComboBox
      // 
      resources.ApplyResources(this.connectDuctHatchWidthComboBox, "connectDuctHatchWidthComboBox");
      this.connectDuctHatchWidthComboBox.ByLayer = false;
      this.connectDuctHatchWidthComboBox.Name = "connectDuctHatchWidthComboBox";
      // 
      // label11
      // 
      resources.ApplyResources(this.label11, "label11");
      this.label11.Name = "label11";
      // 
      // boxHatchWidthComboBox
      // 
      resources.ApplyResources(this.boxHatchWidthComboBox, "boxHatchWidthComboBox");
      this.boxHatchWidthComboBox.ByLayer = false;
      this.boxHatchWidthComboBox.Name = "boxHatchWidthComboBox";
      // 
      // patternComboBox3
      // 
      resources.ApplyResources(this.patternComboBox3, "patternComboBox3");
      this.patternComboBox3.Name = "patternComboBox3";
      // 
      // groupBox4
      // 
      resources.ApplyResources(this.groupBox4, "groupBox4");
      this.groupBox4.Controls.Add(this.edgeFlangeSingleSizeValueBox);
      this.groupBox4.Controls.Add(this.edgeFlangeSingleDistanceValueBox);
      this.groupBox4.Controls.Add(this.label18);
      this.groupBox4.Controls.Add(this.edgeFlangeSingleScaleTypeValueBox);
      this.groupBox4.Controls.Add(this.edgeFlangeDistanceValueBox);
      this.groupBox4.Controls.Add(this.label17);
      this.groupBox4.Controls.Add(this.edgeFlangeScaleTypeValueBox);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.TabStop = false;
      // 
      // edgeFlangeSingleSizeValueBox
      // 
      resources.ApplyResources(this.edgeFlangeSingleSizeValueBox, "edgeFlangeSingleSizeValueBox");
      this.edgeFlangeSingleSizeValueBox.Name = "edgeFlangeSingleSizeValueBox";
      this.edgeFlangeSingleSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // edgeFlangeSingleDistanceValueBox
      // 
      resources.ApplyResources(this.edgeFlangeSingleDistanceValueBox, "edgeFlangeSingleDistanceValueBox");
      this.edgeFlangeSingleDistanceValueBox.Name = "edgeFlangeSingleDistanceValueBox";
      this.edgeFlangeSingleDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // label18
      // 
      resources.ApplyResources(this.label18, "label18");
      this.label18.Name = "label18";
      // 
      // edgeFlangeSingleScaleTypeValueBox
      // 
      resources.ApplyResources(this.edgeFlangeSingleScaleTypeValueBox, "edgeFlangeSingleScaleTypeValueBox");
      this.edgeFlangeSingleScaleTypeValueBox.Items.AddRange(new object[] {
            resources.GetString("edgeFlangeSingleScaleTypeValueBox.Items"),
            resources.GetString("edgeFlangeSingleScaleTypeValueBox.Items1")});
      this.edgeFlangeSingleScaleTypeValueBox.Name = "edgeFlangeSingleScaleTypeValueBox";
      this.edgeFlangeSingleScaleTypeValueBox.SelectedIndex = 0;
      this.edgeFlangeSingleScaleTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.edgeFlangeSingleScaleTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.EdgeFlangeSingleScaleTypeValueBox_SelectedIndexChanged);
      // 
      // edgeFlangeDistanceValueBox
      // 
      resources.ApplyResources(this.edgeFlangeDistanceValueBox, "edgeFlangeDistanceValueBox");
      this.edgeFlangeDistanceValueBox.Name = "edgeFlangeDistanceValueBox";
      this.edgeFlangeDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // label17
      // 
      resources.ApplyResources(this.label17, "label17");
      this.label17.Name = "label17";
      // 
      // edgeFlangeScaleTypeValueBox
      // 
      resources.ApplyResources(this.edgeFlangeScaleTypeValueBox, "edgeFlangeScaleTypeValueBox");
      this.edgeFlangeScaleTypeValueBox.Items.AddRange(new object[] {
            resources.GetString("edgeFlangeScaleTypeValueBox.Items"),
            resources.GetString("edgeFlangeScaleTypeValueBox.Items1")});
      this.edgeFlangeScaleTypeValueBox.Name = "edgeFlangeScaleTypeValueBox";
      this.edgeFlangeScaleTypeValueBox.SelectedIndex = 0;
      this.edgeFlangeScaleTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.edgeFlangeScaleTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.EdgeFlangeScaleTypeValueBox_SelectedIndexChanged);
      // 
      // flangeHeightOfTransverseDuctValueBox
      // 
      resources.ApplyResources(this.flangeHeightOfTransverseDuctValueBox, "flangeHeightOfTransverseDuctValueBox");
      this.flangeHeightOfTransverseDuctValueBox.Name = "flangeHeightOfTransverseDuctValueBox";
      this.flangeHeightOfTransverseDuctValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
      // 
      // OptionDiffuserExpressPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.flangeHeightOfTransverseDuctValueBox);
      this.Controls.Add(this.groupBox4);
      this.Controls.Add(this.groupBox3);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.patternComboBox3);
      this.Controls.Add(this.groupBox1);
      this.Name = "OptionDiffuserExpressPanel";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.groupBox3.ResumeLayout(false);
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.tabPage2.PerformLayout();
      this.groupBox4.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #region ILocalSettingsPanel メンバ

    /// <summary>
    /// インポート
    /// </summary>
    /// <param name="data">設定値</param>
    public virtual void ImportSettings(ValleLia.Application.LocalSettingsData data)
    {
      // Each value is read with a default that is used when the key is missing. The same defaults
      // are repeated in both export comparisons and in ImportDatabaseSettings. If the defaults
      // differ between import and export, an unchanged page would be reported as changed.
      flangeHeightOfTransverseDuctValueBox.ValueDouble = data.DatabaseSettings.GetDouble(
        "StaticSettings.Facility.FlangeHeightOfTransverseFormedFlangeMethodDuct",
        35.0 );
      patternComboBox1.PatternNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenPattern", ( short )2 );
      colorComboBox1.ColorNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenColor", ( short )8 );
      widthComboBox1.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenWidth", ( short )1 );
      patternComboBox2.PatternNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenPattern", ( short )5 );
      // The stored length is divided by 50 and cast to int, which truncates. For example, 150.0
      // gives step 3, and 175.0 gives 3.5, which becomes 3. The result must fall within the track
      // bar's Minimum and Maximum, set from resources, or the TrackBar.Value setter throws.
      trackBar1.Value = ( int )( data.DatabaseSettings.GetDouble( "StaticSettings.Facility.DiffuserCenterLineProtrusion", 150.0 ) / 50 );
      patternComboBox3.PatternNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserHiddenPenPattern", ( short )2 );
      widthComboBox2.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenWidth", ( short )1 );
      // All six hatch pitches default to 1.0. Their boxes take distance values with up to 23
      // characters.
      boxHatchPitchComboBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.BoxHatchPitch", 1.0 );
      connectDuctHatchPitchComboBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.ConnectingDuctHatchPitch", 1.0 );
      chamberHatchPitchComboBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.ChamberHatchPitch", 1.0 );
      silentElbowHatchPitchComboBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.SilentElbowHatchPitch", 1.0 );
      t16HatchPitchComboBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.t16HatchPitch", 1.0 );
      canvasPitchHatchComboBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.CanvasHatchPitch", 1.0 );
      boxHatchWidthComboBox.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.BoxHatchWidth", ( short )1 );
      connectDuctHatchWidthComboBox.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.ConnectingDuctHatchWidth", ( short )1 );
      chamberHatchWidthComboBox.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.ChamberHatchWidth", ( short )1 );
      silentElbowHatchWidthComboBox.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.SilentElbowHatchWidth", ( short )1 );
      // This key is spelled exactly this way in all four import/export methods. Because it names
      // the stored entry, any change must be made in all four places at once.
      t16HatchWidthComboBox.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.t16HatchhWidth", ( short )1 );
      canvasHatchWidthComboBox.WidthNo = data.DatabaseSettings.GetInt16( "StaticSettings.Facility.CanvasHatchWidth", ( short )1 );

      int n;
      // A stored true, or a missing key, selects index 0 (paper scale). A stored false selects
      // index 1 (model scale).
      n = data.DatabaseSettings.GetBoolean( "StaticSettings.Facility.IsEdgeFlangePaperScale", true ) ? 0 : 1;
      edgeFlangeScaleTypeValueBox.SelectedIndex = n;
      edgeFlangeDistanceValueBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.EdgeFlangeDistanceForModelScale", 50.0 );
      // The handler is called directly so the distance box's enabled state matches the loaded
      // index. This does not depend on whether assigning SelectedIndex raised the change event.
      EdgeFlangeScaleTypeValueBox_SelectedIndexChanged( this, null );

      n = data.DatabaseSettings.GetBoolean( "StaticSettings.Facility.IsEdgeFlangeSinglePaperScale", true ) ? 0 : 1;
      edgeFlangeSingleScaleTypeValueBox.SelectedIndex = n;
      edgeFlangeSingleDistanceValueBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleDistanceForModelScale", 50.0 );
      // The single edge flange distance defaults to 50.0 and its size to 500.0. Both take effect
      // only in model scale, where their boxes are enabled.
      edgeFlangeSingleSizeValueBox.ValueDouble = data.DatabaseSettings.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleSizeForModelScale", 500.0 );
      EdgeFlangeSingleScaleTypeValueBox_SelectedIndexChanged( this, null );
    }

    /// <summary>
    /// エクスポート
    /// </summary>
    /// <param name="data">設定値</param>
    /// <param name="status">ステータス</param>
    public virtual void ExportSettings(ValleLia.Application.LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status)
    {
      // Each stored value, read with the same default as import, is compared against its control.
      // Doubles are compared with exact equality. Scale types are compared by mapping both sides
      // to 1 for paper scale and 0 for model scale. This comparison must run before the writes
      // below, because after writing every pair would match. Only a difference sets
      // AllDrawingUpdate. The flag is never reset to false here, so a true set earlier by other
      // code remains.
      if( data.DatabaseSettings.GetDouble( "StaticSettings.Facility.FlangeHeightOfTransverseFormedFlangeMethodDuct", 35.0 ) == flangeHeightOfTransverseDuctValueBox.ValueDouble
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenPattern", ( short )2 ) == patternComboBox1.PatternNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenColor", ( short )8 ) == colorComboBox1.ColorNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenWidth", ( short )1 ) == widthComboBox1.WidthNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenPattern", ( short )5 ) == patternComboBox2.PatternNo
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.DiffuserCenterLineProtrusion", 150.0 ) == trackBar1.Value * 50.0
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DiffuserHiddenPenPattern", ( short )2 ) == patternComboBox3.PatternNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenWidth", ( short )1 ) == widthComboBox2.WidthNo
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.BoxHatchPitch", 1.0 ) == boxHatchPitchComboBox.ValueDouble
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.ConnectingDuctHatchPitch", 1.0 ) == connectDuctHatchPitchComboBox.ValueDouble
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.ChamberHatchPitch", 1.0 ) == chamberHatchPitchComboBox.ValueDouble
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.SilentElbowHatchPitch", 1.0 ) == silentElbowHatchPitchComboBox.ValueDouble
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.t16HatchPitch", 1.0 ) == t16HatchPitchComboBox.ValueDouble
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.CanvasHatchPitch", 1.0 ) == canvasPitchHatchComboBox.ValueDouble
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.BoxHatchWidth", ( short )1 ) == boxHatchWidthComboBox.WidthNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.ConnectingDuctHatchWidth", ( short )1 ) == connectDuctHatchWidthComboBox.WidthNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.ChamberHatchWidth", ( short )1 ) == chamberHatchWidthComboBox.WidthNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.SilentElbowHatchWidth", ( short )1 ) == silentElbowHatchWidthComboBox.WidthNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.t16HatchhWidth", ( short )1 ) == t16HatchWidthComboBox.WidthNo
      && data.DatabaseSettings.GetInt16( "StaticSettings.Facility.CanvasHatchWidth", ( short )1 ) == canvasHatchWidthComboBox.WidthNo
      && ( data.DatabaseSettings.GetBoolean( "StaticSettings.Facility.IsEdgeFlangePaperScale", true ) ? 1 : 0 ) == ( edgeFlangeScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 )
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.EdgeFlangeDistanceForModelScale", 50.0 ) == edgeFlangeDistanceValueBox.ValueDouble
      && ( data.DatabaseSettings.GetBoolean( "StaticSettings.Facility.IsEdgeFlangeSinglePaperScale", true ) ? 1 : 0 ) == ( edgeFlangeSingleScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 )
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleDistanceForModelScale", 50.0 ) == edgeFlangeSingleDistanceValueBox.ValueDouble
      && data.DatabaseSettings.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleSizeForModelScale", 500.0 ) == edgeFlangeSingleSizeValueBox.ValueDouble
      )
      {
        // 図面表現の変更が無いので、図面更新しない
      }
      else
      {
        // 図面表現の変更があるので、図面更新する
        status.AllDrawingUpdate = true;
      }

      // Every value is written back whether or not anything changed. The comparison above only
      // decides the drawing update flag.
      data.DatabaseSettings.set_Double( "StaticSettings.Facility.FlangeHeightOfTransverseFormedFlangeMethodDuct", flangeHeightOfTransverseDuctValueBox.ValueDouble );

      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.DuctSectionMarkPenPattern", patternComboBox1.PatternNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.DiffuserCenterLinePenColor", colorComboBox1.ColorNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.DiffuserCenterLinePenWidth", widthComboBox1.WidthNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.DiffuserCenterLinePenPattern", patternComboBox2.PatternNo );
      // The step count is multiplied as an int and then widened to double. For example, step 3 is
      // stored as 150.0, which matches the form used in the comparison above.
      double length = trackBar1.Value * 50;
      data.DatabaseSettings.set_Double( "StaticSettings.Facility.DiffuserCenterLineProtrusion", length );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.DiffuserHiddenPenPattern", patternComboBox3.PatternNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.DuctSectionMarkPenWidth", widthComboBox2.WidthNo );

      data.DatabaseSettings.set_Double( "StaticSettings.Facility.BoxHatchPitch", boxHatchPitchComboBox.ValueDouble );
      data.DatabaseSettings.set_Double( "StaticSettings.Facility.ConnectingDuctHatchPitch", connectDuctHatchPitchComboBox.ValueDouble );
      data.DatabaseSettings.set_Double( "StaticSettings.Facility.ChamberHatchPitch", chamberHatchPitchComboBox.ValueDouble );
      data.DatabaseSettings.set_Double( "StaticSettings.Facility.SilentElbowHatchPitch", silentElbowHatchPitchComboBox.ValueDouble );
      data.DatabaseSettings.set_Double( "StaticSettings.Facility.t16HatchPitch", t16HatchPitchComboBox.ValueDouble );
      data.DatabaseSettings.set_Double( "StaticSettings.Facility.CanvasHatchPitch", canvasPitchHatchComboBox.ValueDouble );

      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.BoxHatchWidth", boxHatchWidthComboBox.WidthNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.ConnectingDuctHatchWidth", connectDuctHatchWidthComboBox.WidthNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.ChamberHatchWidth", chamberHatchWidthComboBox.WidthNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.SilentElbowHatchWidth", silentElbowHatchWidthComboBox.WidthNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.t16HatchhWidth", t16HatchWidthComboBox.WidthNo );
      data.DatabaseSettings.set_Int16( "StaticSettings.Facility.CanvasHatchWidth", canvasHatchWidthComboBox.WidthNo );

      byte isPaperType;
      // Index 0 becomes 1 and then true, so paper scale is stored as true and model scale as
      // false. This mirrors the mapping in the Import methods.
      isPaperType = ( byte )( edgeFlangeScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 );
      data.DatabaseSettings.set_Boolean( "StaticSettings.Facility.IsEdgeFlangePaperScale", isPaperType != 0 );
      string edgeFlangeDistanceKey = "StaticSettings.Facility.EdgeFlangeDistanceForModelScale";
      // The model-scale distance is saved even when paper scale is selected and its box is
      // disabled, so the value is kept for a later switch back.
      data.DatabaseSettings.set_Double( edgeFlangeDistanceKey, edgeFlangeDistanceValueBox.ValueDouble );

      isPaperType = ( byte )( edgeFlangeSingleScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 );
      // Same mapping as above, applied to the single edge flange scale type.
      data.DatabaseSettings.set_Boolean( "StaticSettings.Facility.IsEdgeFlangeSinglePaperScale", isPaperType != 0 );
      string edgeFlangeSingleDistanceKey = "StaticSettings.Facility.EdgeFlangeSingleDistanceForModelScale";
      data.DatabaseSettings.set_Double( edgeFlangeSingleDistanceKey, edgeFlangeSingleDistanceValueBox.ValueDouble );
      string edgeFlangeSingleSizeKey = "StaticSettings.Facility.EdgeFlangeSingleSizeForModelScale";
      // Like the distance, the size is written regardless of which scale type is selected.
      data.DatabaseSettings.set_Double( edgeFlangeSingleSizeKey, edgeFlangeSingleSizeValueBox.ValueDouble );

      GC.KeepAlive( this );
    }

    /// <summary>
    /// 表示更新
    /// </summary>
    /// <param name="dialog">ローカル設定ダイアログ</param>
    public virtual void UpdatePanel(ILocalSettingsDialog dialog)
    {
    }

    /// <summary>
    /// アクションメッセージ
    /// </summary>
    /// <param name="args"></param>
    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
    }

    #endregion

    #region IMoveFocusByEnterKey メンバ

    /// <summary>
    /// 各Controlの位置と、OkやCancelの位置にしたがって、迷いなくEnter移動リストに追加します。
    /// </summary>
    /// <param name="list">追加先のEnter移動リスト</param>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      // Only the six hatch pitch boxes join the Enter-key focus list. All of them go into group 0,
      // in this order: box, silent elbow, connecting duct, t16, chamber, canvas. This order
      // differs from the order in which the controls were added to their tab page.
      list.Add( boxHatchPitchComboBox, 0 );
      list.Add( silentElbowHatchPitchComboBox, 0 );
      list.Add( connectDuctHatchPitchComboBox, 0 );
      list.Add( t16HatchPitchComboBox, 0 );
      list.Add( chamberHatchPitchComboBox, 0 );
      list.Add( canvasPitchHatchComboBox, 0 );

      GC.KeepAlive( this );
    }

    #endregion

    #region IDataBaseSettings メンバ

    /// <summary>
    /// 設定値のインポートを行います。
    /// </summary>
    /// <param name="data">データアクセスオブジェクト</param>
    public virtual void ImportDatabaseSettings(ValleLia.Tools.SettingsProvider data)
    {
      // Mirrors ImportSettings line for line, but reads straight from a SettingsProvider instead
      // of from LocalSettingsData.DatabaseSettings. Keys and defaults must stay identical between
      // the two methods.
      this.flangeHeightOfTransverseDuctValueBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.FlangeHeightOfTransverseFormedFlangeMethodDuct", 35.0 );
      this.patternComboBox1.PatternNo = data.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenPattern", ( short )2 );
      this.colorComboBox1.ColorNo = data.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenColor", ( short )8 );
      this.widthComboBox1.WidthNo = data.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenWidth", ( short )1 );
      this.patternComboBox2.PatternNo = data.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenPattern", ( short )5 );
      // Same truncating conversion as ImportSettings: the stored length divided by 50 becomes the
      // track bar step, for example 100.0 gives 2.
      this.trackBar1.Value = ( int )( data.GetDouble( "StaticSettings.Facility.DiffuserCenterLineProtrusion", 150.0 ) / 50 );
      this.patternComboBox3.PatternNo = data.GetInt16( "StaticSettings.Facility.DiffuserHiddenPenPattern", ( short )2 );
      this.widthComboBox2.WidthNo = data.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenWidth", ( short )1 );
      boxHatchPitchComboBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.BoxHatchPitch", 1.0 );
      connectDuctHatchPitchComboBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.ConnectingDuctHatchPitch", 1.0 );
      chamberHatchPitchComboBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.ChamberHatchPitch", 1.0 );
      silentElbowHatchPitchComboBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.SilentElbowHatchPitch", 1.0 );
      t16HatchPitchComboBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.t16HatchPitch", 1.0 );
      canvasPitchHatchComboBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.CanvasHatchPitch", 1.0 );
      this.boxHatchWidthComboBox.WidthNo = data.GetInt16( "StaticSettings.Facility.BoxHatchWidth", ( short )1 );
      this.connectDuctHatchWidthComboBox.WidthNo = data.GetInt16( "StaticSettings.Facility.ConnectingDuctHatchWidth", ( short )1 );
      this.chamberHatchWidthComboBox.WidthNo = data.GetInt16( "StaticSettings.Facility.ChamberHatchWidth", ( short )1 );
      this.silentElbowHatchWidthComboBox.WidthNo = data.GetInt16( "StaticSettings.Facility.SilentElbowHatchWidth", ( short )1 );
      this.t16HatchWidthComboBox.WidthNo = data.GetInt16( "StaticSettings.Facility.t16HatchhWidth", ( short )1 );
      this.canvasHatchWidthComboBox.WidthNo = data.GetInt16( "StaticSettings.Facility.CanvasHatchWidth", ( short )1 );

      int n;
      // True, or a missing key, maps to index 0 (paper scale), and false maps to index 1 (model
      // scale).
      n = data.GetBoolean( "StaticSettings.Facility.IsEdgeFlangePaperScale", true ) ? 0 : 1;
      this.edgeFlangeScaleTypeValueBox.SelectedIndex = n;
      this.edgeFlangeDistanceValueBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.EdgeFlangeDistanceForModelScale", 50.0 );
      // Refreshes the enabled state of the model-scale distance box for the loaded index, as
      // ImportSettings does.
      EdgeFlangeScaleTypeValueBox_SelectedIndexChanged( this, null );

      n = data.GetBoolean( "StaticSettings.Facility.IsEdgeFlangeSinglePaperScale", true ) ? 0 : 1;
      this.edgeFlangeSingleScaleTypeValueBox.SelectedIndex = n;
      this.edgeFlangeSingleDistanceValueBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleDistanceForModelScale", 50.0 );
      this.edgeFlangeSingleSizeValueBox.ValueDouble = data.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleSizeForModelScale", 500.0 );
      // Refreshes the enabled state of both single edge flange boxes after their values and scale
      // type are loaded.
      EdgeFlangeSingleScaleTypeValueBox_SelectedIndexChanged( this, null );
    }

    /// <summary>
    /// 設定値のエクスポートを行います。
    /// </summary>
    /// <param name="data">データアクセスオブジェクト</param>
    /// <param name="drawingUpdateFlag">図面記号更新のためのフラグ</param>
    public virtual void ExportDatabaseSettings(ValleLia.Tools.SettingsProvider data, ref bool drawingUpdateFlag)
    {
      // Uses the same comparison as ExportSettings, but reports a change by setting the ref flag
      // instead of a status object. The flag is only ever set to true, so a true passed in by the
      // caller is never cleared.
      if( data.GetDouble( "StaticSettings.Facility.FlangeHeightOfTransverseFormedFlangeMethodDuct", 35.0 ) == this.flangeHeightOfTransverseDuctValueBox.ValueDouble
      && data.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenPattern", ( short )2 ) == this.patternComboBox1.PatternNo
      && data.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenColor", ( short )8 ) == this.colorComboBox1.ColorNo
      && data.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenWidth", ( short )1 ) == this.widthComboBox1.WidthNo
      && data.GetInt16( "StaticSettings.Facility.DiffuserCenterLinePenPattern", ( short )5 ) == this.patternComboBox2.PatternNo
      && data.GetDouble( "StaticSettings.Facility.DiffuserCenterLineProtrusion", 150.0 ) == this.trackBar1.Value * 50.0
      && data.GetInt16( "StaticSettings.Facility.DiffuserHiddenPenPattern", ( short )2 ) == this.patternComboBox3.PatternNo
      && data.GetInt16( "StaticSettings.Facility.DuctSectionMarkPenWidth", ( short )1 ) == this.widthComboBox2.WidthNo
      && data.GetDouble( "StaticSettings.Facility.BoxHatchPitch", 1.0 ) == this.boxHatchPitchComboBox.ValueDouble
      && data.GetDouble( "StaticSettings.Facility.ConnectingDuctHatchPitch", 1.0 ) == this.connectDuctHatchPitchComboBox.ValueDouble
      && data.GetDouble( "StaticSettings.Facility.ChamberHatchPitch", 1.0 ) == this.chamberHatchPitchComboBox.ValueDouble
      && data.GetDouble( "StaticSettings.Facility.SilentElbowHatchPitch", 1.0 ) == this.silentElbowHatchPitchComboBox.ValueDouble
      && data.GetDouble( "StaticSettings.Facility.t16HatchPitch", 1.0 ) == this.t16HatchPitchComboBox.ValueDouble
      && data.GetDouble( "StaticSettings.Facility.CanvasHatchPitch", 1.0 ) == this.canvasPitchHatchComboBox.ValueDouble
      && data.GetInt16( "StaticSettings.Facility.BoxHatchWidth", ( short )1 ) == this.boxHatchWidthComboBox.WidthNo
      && data.GetInt16( "StaticSettings.Facility.ConnectingDuctHatchWidth", ( short )1 ) == this.connectDuctHatchWidthComboBox.WidthNo
      && data.GetInt16( "StaticSettings.Facility.ChamberHatchWidth", ( short )1 ) == this.chamberHatchWidthComboBox.WidthNo
      && data.GetInt16( "StaticSettings.Facility.SilentElbowHatchWidth", ( short )1 ) == this.silentElbowHatchWidthComboBox.WidthNo
      && data.GetInt16( "StaticSettings.Facility.t16HatchhWidth", ( short )1 ) == this.t16HatchWidthComboBox.WidthNo
      && data.GetInt16( "StaticSettings.Facility.CanvasHatchWidth", ( short )1 ) == this.canvasHatchWidthComboBox.WidthNo
      && ( data.GetBoolean( "StaticSettings.Facility.IsEdgeFlangePaperScale", true ) ? 1 : 0 ) == ( edgeFlangeScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 )
      && data.GetDouble( "StaticSettings.Facility.EdgeFlangeDistanceForModelScale", 50.0 ) == edgeFlangeDistanceValueBox.ValueDouble
      && ( data.GetBoolean( "StaticSettings.Facility.IsEdgeFlangeSinglePaperScale", true ) ? 1 : 0 ) == ( edgeFlangeSingleScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 )
      && data.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleDistanceForModelScale", 50.0 ) == edgeFlangeSingleDistanceValueBox.ValueDouble
      && data.GetDouble( "StaticSettings.Facility.EdgeFlangeSingleSizeForModelScale", 500.0 ) == edgeFlangeSingleSizeValueBox.ValueDouble
      )
      {
        // 図面表現の変更が無いので、図面更新しない
      }
      else
      {
        // 図面表現の変更があるので、図面更新する
        drawingUpdateFlag = true;
      }

      // All values are written unconditionally after the change check, in the same order and under
      // the same keys as ExportSettings.
      data.set_Double( "StaticSettings.Facility.FlangeHeightOfTransverseFormedFlangeMethodDuct", this.flangeHeightOfTransverseDuctValueBox.ValueDouble );

      data.set_Int16( "StaticSettings.Facility.DuctSectionMarkPenPattern", this.patternComboBox1.PatternNo );
      data.set_Int16( "StaticSettings.Facility.DiffuserCenterLinePenColor", this.colorComboBox1.ColorNo );
      data.set_Int16( "StaticSettings.Facility.DiffuserCenterLinePenWidth", this.widthComboBox1.WidthNo );
      data.set_Int16( "StaticSettings.Facility.DiffuserCenterLinePenPattern", this.patternComboBox2.PatternNo );
      // Step count times 50. For example, step 4 is saved as 200.0.
      double length = trackBar1.Value * 50;
      data.set_Double( "StaticSettings.Facility.DiffuserCenterLineProtrusion", length );
      data.set_Int16( "StaticSettings.Facility.DiffuserHiddenPenPattern", this.patternComboBox3.PatternNo );
      data.set_Int16( "StaticSettings.Facility.DuctSectionMarkPenWidth", this.widthComboBox2.WidthNo );

      data.set_Double( "StaticSettings.Facility.BoxHatchPitch", boxHatchPitchComboBox.ValueDouble );
      data.set_Double( "StaticSettings.Facility.ConnectingDuctHatchPitch", connectDuctHatchPitchComboBox.ValueDouble );
      data.set_Double( "StaticSettings.Facility.ChamberHatchPitch", chamberHatchPitchComboBox.ValueDouble );
      data.set_Double( "StaticSettings.Facility.SilentElbowHatchPitch", silentElbowHatchPitchComboBox.ValueDouble );
      data.set_Double( "StaticSettings.Facility.t16HatchPitch", t16HatchPitchComboBox.ValueDouble );
      data.set_Double( "StaticSettings.Facility.CanvasHatchPitch", canvasPitchHatchComboBox.ValueDouble );

      data.set_Int16( "StaticSettings.Facility.BoxHatchWidth", boxHatchWidthComboBox.WidthNo );
      data.set_Int16( "StaticSettings.Facility.ConnectingDuctHatchWidth", connectDuctHatchWidthComboBox.WidthNo );
      data.set_Int16( "StaticSettings.Facility.ChamberHatchWidth", chamberHatchWidthComboBox.WidthNo );
      data.set_Int16( "StaticSettings.Facility.SilentElbowHatchWidth", silentElbowHatchWidthComboBox.WidthNo );
      data.set_Int16( "StaticSettings.Facility.t16HatchhWidth", t16HatchWidthComboBox.WidthNo );
      data.set_Int16( "StaticSettings.Facility.CanvasHatchWidth", canvasHatchWidthComboBox.WidthNo );

      byte isPaperType;
      // Index 0 is saved as true (paper scale) and any other index as false.
      isPaperType = ( byte )( edgeFlangeScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 );
      data.set_Boolean( "StaticSettings.Facility.IsEdgeFlangePaperScale", isPaperType != 0 );
      string edgeFlangeDistanceKey = "StaticSettings.Facility.EdgeFlangeDistanceForModelScale";
      data.set_Double( edgeFlangeDistanceKey, edgeFlangeDistanceValueBox.ValueDouble );

      // The same mapping is applied to the single edge flange scale type before its distance and
      // size are written.
      isPaperType = ( byte )( edgeFlangeSingleScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 );
      data.set_Boolean( "StaticSettings.Facility.IsEdgeFlangeSinglePaperScale", isPaperType != 0 );
      string edgeFlangeSingleDistanceKey = "StaticSettings.Facility.EdgeFlangeSingleDistanceForModelScale";
      data.set_Double( edgeFlangeSingleDistanceKey, edgeFlangeSingleDistanceValueBox.ValueDouble );
      string edgeFlangeSingleSizeKey = "StaticSettings.Facility.EdgeFlangeSingleSizeForModelScale";
      data.set_Double( edgeFlangeSingleSizeKey, edgeFlangeSingleSizeValueBox.ValueDouble );

      GC.KeepAlive( this );
    }

    #endregion

    /// <summary>
    /// Runs when the user changes the edge flange scale type, and is also called directly at the
    /// end of both Import methods. It ignores its sender and event arguments, which is why passing
    /// null for them is allowed.
    /// </summary>
    private void EdgeFlangeScaleTypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      byte isPaperSize;
      isPaperSize = ( byte )( edgeFlangeScaleTypeValueBox.SelectedIndex == 0 ? 1 : 0 );

      // The distance box is enabled only when index 1 (model scale) is selected. With paper scale
      // at index 0, the box is disabled but keeps its value.
      edgeFlangeDistanceValueBox.Enabled = isPaperSize == 0;

      GC.KeepAlive( this );
    }

    /// <summary>
    /// Does for the single edge flange what the handler above does for the plain edge flange, but
    /// toggles two boxes instead of one. It also ignores its arguments, so the Import methods call
    /// it with null.
    /// </summary>
    private void EdgeFlangeSingleScaleTypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      bool isPaperSize;
      // Comparing with false leaves the result unchanged, so isPaperSize is simply whether index 0
      // (paper scale) is selected.
      isPaperSize = ( edgeFlangeSingleScaleTypeValueBox.SelectedIndex == 0 ) != false;

      byte value;
      value = ( byte )( isPaperSize != false ? 0 : 1 );
      // The value is 1 only for model scale, so the distance box is enabled only then. For
      // example, index 1 gives isPaperSize false, value 1, and Enabled true.
      edgeFlangeSingleDistanceValueBox.Enabled = value != 0;

      value = ( byte )( isPaperSize != false ? 0 : 1 );
      // The same condition is recomputed for the size box, so both boxes are always enabled or
      // disabled together.
      edgeFlangeSingleSizeValueBox.Enabled = value != 0;

      GC.KeepAlive( this );
    }
  }
}
