/*
 * Edits a symbol's width and height for twelve view-scale bands (10, 20, 30, 50, 60, 100, 200,
 * 300, 400, 500, 600 and a catch-all 601), each as an absolute size and as a percentage of a base
 * width or height passed to the constructor. Every band has four ValueBox controls whose Name
 * strings encode kind and band, such as sizeW50ValueBox or ratioH600ValueBox. GetControlScaleNum,
 * SetFocusControlSize, the constructor and the Enter-key ordering all find controls by building or
 * parsing those strings. Editing a size box recomputes the band's ratio and records the size as
 * manual; editing a ratio box recomputes the size and clears the manual record. The shared
 * skipEvent flag silences the ValueChanged handlers while code writes boxes, so one edit never
 * cascades back. Throughout, -1 stands for an empty box, and a negative base size empties the
 * derived box instead of computing a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValueType = ValleLia.Forms.Controls.ValueType;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// Width-and-height variant of the ratio panel. Ratios go in and out as SymbolRatioByViewScale
  /// objects through SymbolRatioByViewScaleW and SymbolRatioByViewScaleH. Sizes are only derived
  /// from those ratios or typed by the user, apart from SetCoincidenceSizesW and
  /// SetCoincidenceSizesH. The private switch accessors turn a band number into the matching box
  /// property, so the handlers can work on any band with one piece of code.
  /// </summary>
  public class SymbolRatioByViewScaleWHPanel : UserControl, IMoveFocusByEnterKey, ISymbolRatioByViewScalePanel
  {
    /// <summary>
    /// Per-band widths last typed into a size box or applied through SetCoincidenceSizesW. A value
    /// of -1 means none; the constructor starts every band at -1 and each ratio edit for a band
    /// puts it back to -1. The band 601 field also receives any scale number that matches no other
    /// band, because the setters route unmatched numbers through their default case.
    /// </summary>
    public double ManualSizeW10;
    public double ManualSizeW20;
    public double ManualSizeW30;
    public double ManualSizeW50;
    public double ManualSizeW60;
    public double ManualSizeW100;
    public double ManualSizeW200;
    public double ManualSizeW300;
    public double ManualSizeW400;
    public double ManualSizeW500;
    public double ManualSizeW600;
    public double ManualSizeW601;
    /// <summary>
    /// Height counterparts of the manual width fields, written by the height size handler, by
    /// SetCoincidenceSizesH and by the height ratio handler (which resets them to -1).
    /// </summary>
    public double ManualSizeH10;
    public double ManualSizeH20;
    public double ManualSizeH30;
    public double ManualSizeH50;
    public double ManualSizeH60;
    public double ManualSizeH100;
    public double ManualSizeH200;
    public double ManualSizeH300;
    public double ManualSizeH400;
    public double ManualSizeH500;
    public double ManualSizeH600;
    public double ManualSizeH601;
    /// <summary>
    /// Band lookup reads the Name strings assigned in InitializeComponent, not these field names,
    /// so the Name text and its size/ratio, W/H and number parts must stay in that exact pattern.
    /// </summary>
    private ValueBox sizeW10ValueBox;
    private ValueBox ratioW10ValueBox;
    private ValueBox ratioW20ValueBox;
    private ValueBox sizeW20ValueBox;
    private ValueBox ratioW30ValueBox;
    private ValueBox sizeW30ValueBox;
    private ValueBox ratioW50ValueBox;
    private ValueBox sizeW50ValueBox;
    private ValueBox ratioW100ValueBox;
    private ValueBox sizeW100ValueBox;
    private ValueBox ratioW200ValueBox;
    private ValueBox sizeW200ValueBox;
    private ValueBox ratioW300ValueBox;
    private ValueBox sizeW300ValueBox;
    private ValueBox ratioW400ValueBox;
    private ValueBox sizeW400ValueBox;
    private ValueBox ratioW500ValueBox;
    private ValueBox sizeW500ValueBox;
    private ValueBox ratioW600ValueBox;
    private ValueBox sizeW600ValueBox;
    private ValueBox ratioW601ValueBox;
    private ValueBox sizeW601ValueBox;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private Label label5;
    private Label label6;
    private Label label7;
    private Label label8;
    private Label label9;
    private Label label10;
    private Label label11;
    private Label label12;
    private Label label13;
    private ValueBox sizeH10ValueBox;
    private ValueBox sizeH20ValueBox;
    private ValueBox sizeH30ValueBox;
    private ValueBox sizeH50ValueBox;
    private ValueBox sizeH300ValueBox;
    private ValueBox sizeH200ValueBox;
    private ValueBox sizeH100ValueBox;
    private ValueBox sizeH600ValueBox;
    private ValueBox sizeH500ValueBox;
    private ValueBox sizeH400ValueBox;
    private ValueBox sizeH601ValueBox;
    private ValueBox ratioH10ValueBox;
    private ValueBox ratioH601ValueBox;
    private ValueBox ratioH600ValueBox;
    private ValueBox ratioH500ValueBox;
    private ValueBox ratioH400ValueBox;
    private ValueBox ratioH300ValueBox;
    private ValueBox ratioH200ValueBox;
    private ValueBox ratioH100ValueBox;
    private ValueBox ratioH50ValueBox;
    private ValueBox ratioH30ValueBox;
    private ValueBox ratioH20ValueBox;
    private ValueBox ratioH60ValueBox;
    private ValueBox sizeH60ValueBox;
    private Label label14;
    private ValueBox ratioW60ValueBox;
    private ValueBox sizeW60ValueBox;
    /// <summary>
    /// Designer component container, released by DisposeComponents when it is non-null.
    /// </summary>
    private Container components;
    /// <summary>
    /// True while code rather than the user is writing boxes. Each ValueChanged handler returns at
    /// once while it is set. Each handler also sets it before writing the counterpart box, so that
    /// the write cannot start the opposite handler and bounce back.
    /// </summary>
    private bool skipEvent;
    /// <summary>
    /// Base width that width ratios multiply. A negative value marks mixed sizes: IsMixedSizeW then
    /// reports 1.0, and derived width boxes are left empty.
    /// </summary>
    private double symbolSizeW;
    private double symbolSizeH;
    /// <summary>
    /// Chooses the Enter-key order in MoveFocusByEnterKey. True walks across one band's four boxes
    /// before moving to the next band. False walks down one kind of box through all bands.
    /// </summary>
    private bool isEnterFocusRight;

    /// <summary>
    /// Builds the controls, resets every manual size to -1, gives each ratio box the application's
    /// Percent entries and stores the base sizes and focus mode. Only after this can the
    /// ratio-to-size conversions give real values.
    /// </summary>
    public SymbolRatioByViewScaleWHPanel([MarshalAs(UnmanagedType.U1)] bool isEnterFocusRight,
                                         double symbolSizeW,
                                         double symbolSizeH)
    {
      // Stays false until every step has succeeded, so the finally block can tell a construction
      // that threw.
      bool constructed = false;
      try
      {
        // Must run first, because it creates the boxes that the loop below scans by Name and the
        // font setup then applies to.
        this.InitializeComponent();
        DpiHelper.SetupDefaultFont((ContainerControl) this);
        // Marks every band, in both directions, as having no manual size.
        this.ManualSizeW10 = -1.0;
        this.ManualSizeW20 = -1.0;
        this.ManualSizeW30 = -1.0;
        this.ManualSizeW50 = -1.0;
        this.ManualSizeW60 = -1.0;
        this.ManualSizeW100 = -1.0;
        this.ManualSizeW200 = -1.0;
        this.ManualSizeW300 = -1.0;
        this.ManualSizeW400 = -1.0;
        this.ManualSizeW500 = -1.0;
        this.ManualSizeW600 = -1.0;
        this.ManualSizeW601 = -1.0;
        this.ManualSizeH10 = -1.0;
        this.ManualSizeH20 = -1.0;
        this.ManualSizeH30 = -1.0;
        this.ManualSizeH50 = -1.0;
        this.ManualSizeH60 = -1.0;
        this.ManualSizeH100 = -1.0;
        this.ManualSizeH200 = -1.0;
        this.ManualSizeH300 = -1.0;
        this.ManualSizeH400 = -1.0;
        this.ManualSizeH500 = -1.0;
        this.ManualSizeH600 = -1.0;
        this.ManualSizeH601 = -1.0;
        // If the lookup yields null, the percentage boxes are left with no entries and
        // construction continues.
        ValueList valueList = ValleLia.Application.ValueLists["Percent"];
        if (valueList != null)
        {
          // The same array is appended to every ratio box, so all 24 of them offer identical
          // entries.
          string[] valueArray = valueList.GetValueArray();
          foreach (Control control in this.Controls)
          {
            // Only direct children whose Name starts with "ratio" receive entries; the size boxes
            // get none.
            if (control is ValueBox valueBox && valueBox.Name.StartsWith("ratio"))
              ((ArrayList) valueBox.Items).AddRange(valueArray);
          }
        }
        // The base sizes are stored only after the controls exist. Until this point a conversion
        // would use the default 0.0 base.
        this.symbolSizeW = symbolSizeW;
        this.symbolSizeH = symbolSizeH;
        this.isEnterFocusRight = isEnterFocusRight;
        constructed = true;
      }
      finally
      {
        // Only an exception leaves constructed false. The partly built control is then disposed
        // before the exception leaves the constructor.
        if (!constructed)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// Releases the designer container if one exists. Dispose(true) calls this before the base
    /// class disposes the panel itself.
    /// </summary>
    private void DisposeComponents()
    {
      Container components = this.components;
      if (components != null)
        components.Dispose();
      // Keeps the panel reachable until the container disposal above has finished.
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Creates the 48 value boxes (size and ratio, width and height, for 12 bands) and 14 labels,
    /// and applies their layout and text from the class resources. It gives each box a Name such as
    /// sizeW10ValueBox, which later lookups parse. Every box is set to BoundedDouble, and ratio
    /// boxes also get the Percent style. Each box is then wired to the handler for its kind, and
    /// all controls are added to the panel inside SuspendLayout and ResumeLayout(false).
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof (SymbolRatioByViewScaleWHPanel));
      this.sizeW10ValueBox = new ValueBox();
      this.ratioW10ValueBox = new ValueBox();
      this.ratioW20ValueBox = new ValueBox();
      this.sizeW20ValueBox = new ValueBox();
      this.ratioW30ValueBox = new ValueBox();
      this.sizeW30ValueBox = new ValueBox();
      this.ratioW50ValueBox = new ValueBox();
      this.sizeW50ValueBox = new ValueBox();
      this.ratioW100ValueBox = new ValueBox();
      this.sizeW100ValueBox = new ValueBox();
      this.ratioW200ValueBox = new ValueBox();
      this.sizeW200ValueBox = new ValueBox();
      this.ratioW300ValueBox = new ValueBox();
      this.sizeW300ValueBox = new ValueBox();
      this.ratioW400ValueBox = new ValueBox();
      this.sizeW400ValueBox = new ValueBox();
      this.ratioW500ValueBox = new ValueBox();
      this.sizeW500ValueBox = new ValueBox();
      this.ratioW600ValueBox = new ValueBox();
      this.sizeW600ValueBox = new ValueBox();
      this.ratioW601ValueBox = new ValueBox();
      this.sizeW601ValueBox = new ValueBox();
      this.label1 = new Label();
      this.label2 = new Label();
      this.label3 = new Label();
      this.label4 = new Label();
      this.label5 = new Label();
      this.label6 = new Label();
      this.label7 = new Label();
      this.label8 = new Label();
      this.label9 = new Label();
      this.label10 = new Label();
      this.label11 = new Label();
      this.label12 = new Label();
      this.label13 = new Label();
      this.sizeH10ValueBox = new ValueBox();
      this.sizeH20ValueBox = new ValueBox();
      this.sizeH30ValueBox = new ValueBox();
      this.sizeH50ValueBox = new ValueBox();
      this.sizeH300ValueBox = new ValueBox();
      this.sizeH200ValueBox = new ValueBox();
      this.sizeH100ValueBox = new ValueBox();
      this.sizeH600ValueBox = new ValueBox();
      this.sizeH500ValueBox = new ValueBox();
      this.sizeH400ValueBox = new ValueBox();
      this.sizeH601ValueBox = new ValueBox();
      this.ratioH10ValueBox = new ValueBox();
      this.ratioH601ValueBox = new ValueBox();
      this.ratioH600ValueBox = new ValueBox();
      this.ratioH500ValueBox = new ValueBox();
      this.ratioH400ValueBox = new ValueBox();
      this.ratioH300ValueBox = new ValueBox();
      this.ratioH200ValueBox = new ValueBox();
      this.ratioH100ValueBox = new ValueBox();
      this.ratioH50ValueBox = new ValueBox();
      this.ratioH30ValueBox = new ValueBox();
      this.ratioH20ValueBox = new ValueBox();
      this.ratioH60ValueBox = new ValueBox();
      this.sizeH60ValueBox = new ValueBox();
      this.label14 = new Label();
      this.ratioW60ValueBox = new ValueBox();
      this.sizeW60ValueBox = new ValueBox();
      this.SuspendLayout();
      resources.ApplyResources((object) this.sizeW10ValueBox, "sizeW10ValueBox");
      this.sizeW10ValueBox.Name = "sizeW10ValueBox";
      this.sizeW10ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW10ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW10ValueBox, "ratioW10ValueBox");
      this.ratioW10ValueBox.Name = "ratioW10ValueBox";
      this.ratioW10ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW10ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW10ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW20ValueBox, "ratioW20ValueBox");
      this.ratioW20ValueBox.Name = "ratioW20ValueBox";
      this.ratioW20ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW20ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW20ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW20ValueBox, "sizeW20ValueBox");
      this.sizeW20ValueBox.Name = "sizeW20ValueBox";
      this.sizeW20ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW20ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW30ValueBox, "ratioW30ValueBox");
      this.ratioW30ValueBox.Name = "ratioW30ValueBox";
      this.ratioW30ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW30ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW30ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW30ValueBox, "sizeW30ValueBox");
      this.sizeW30ValueBox.Name = "sizeW30ValueBox";
      this.sizeW30ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW30ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW50ValueBox, "ratioW50ValueBox");
      this.ratioW50ValueBox.Name = "ratioW50ValueBox";
      this.ratioW50ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW50ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW50ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW50ValueBox, "sizeW50ValueBox");
      this.sizeW50ValueBox.Name = "sizeW50ValueBox";
      this.sizeW50ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW50ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW100ValueBox, "ratioW100ValueBox");
      this.ratioW100ValueBox.Name = "ratioW100ValueBox";
      this.ratioW100ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW100ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW100ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW100ValueBox, "sizeW100ValueBox");
      this.sizeW100ValueBox.Name = "sizeW100ValueBox";
      this.sizeW100ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW100ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW200ValueBox, "ratioW200ValueBox");
      this.ratioW200ValueBox.Name = "ratioW200ValueBox";
      this.ratioW200ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW200ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW200ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW200ValueBox, "sizeW200ValueBox");
      this.sizeW200ValueBox.Name = "sizeW200ValueBox";
      this.sizeW200ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW200ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW300ValueBox, "ratioW300ValueBox");
      this.ratioW300ValueBox.Name = "ratioW300ValueBox";
      this.ratioW300ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW300ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW300ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW300ValueBox, "sizeW300ValueBox");
      this.sizeW300ValueBox.Name = "sizeW300ValueBox";
      this.sizeW300ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW300ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW400ValueBox, "ratioW400ValueBox");
      this.ratioW400ValueBox.Name = "ratioW400ValueBox";
      this.ratioW400ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW400ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW400ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW400ValueBox, "sizeW400ValueBox");
      this.sizeW400ValueBox.Name = "sizeW400ValueBox";
      this.sizeW400ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW400ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW500ValueBox, "ratioW500ValueBox");
      this.ratioW500ValueBox.Name = "ratioW500ValueBox";
      this.ratioW500ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW500ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW500ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW500ValueBox, "sizeW500ValueBox");
      this.sizeW500ValueBox.Name = "sizeW500ValueBox";
      this.sizeW500ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW500ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW600ValueBox, "ratioW600ValueBox");
      this.ratioW600ValueBox.Name = "ratioW600ValueBox";
      this.ratioW600ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW600ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW600ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW600ValueBox, "sizeW600ValueBox");
      this.sizeW600ValueBox.Name = "sizeW600ValueBox";
      this.sizeW600ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW600ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioW601ValueBox, "ratioW601ValueBox");
      this.ratioW601ValueBox.Name = "ratioW601ValueBox";
      this.ratioW601ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW601ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW601ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW601ValueBox, "sizeW601ValueBox");
      this.sizeW601ValueBox.Name = "sizeW601ValueBox";
      this.sizeW601ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW601ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
      resources.ApplyResources((object) this.label1, "label1");
      this.label1.Name = "label1";
      resources.ApplyResources((object) this.label2, "label2");
      this.label2.Name = "label2";
      resources.ApplyResources((object) this.label3, "label3");
      this.label3.Name = "label3";
      resources.ApplyResources((object) this.label4, "label4");
      this.label4.Name = "label4";
      resources.ApplyResources((object) this.label5, "label5");
      this.label5.Name = "label5";
      resources.ApplyResources((object) this.label6, "label6");
      this.label6.Name = "label6";
      resources.ApplyResources((object) this.label7, "label7");
      this.label7.Name = "label7";
      resources.ApplyResources((object) this.label8, "label8");
      this.label8.Name = "label8";
      resources.ApplyResources((object) this.label9, "label9");
      this.label9.Name = "label9";
      resources.ApplyResources((object) this.label10, "label10");
      this.label10.Name = "label10";
      resources.ApplyResources((object) this.label11, "label11");
      this.label11.Name = "label11";
      resources.ApplyResources((object) this.label12, "label12");
      this.label12.Name = "label12";
      resources.ApplyResources((object) this.label13, "label13");
      this.label13.Name = "label13";
      resources.ApplyResources((object) this.sizeH10ValueBox, "sizeH10ValueBox");
      this.sizeH10ValueBox.Name = "sizeH10ValueBox";
      this.sizeH10ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH10ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH20ValueBox, "sizeH20ValueBox");
      this.sizeH20ValueBox.Name = "sizeH20ValueBox";
      this.sizeH20ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH20ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH30ValueBox, "sizeH30ValueBox");
      this.sizeH30ValueBox.Name = "sizeH30ValueBox";
      this.sizeH30ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH30ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH50ValueBox, "sizeH50ValueBox");
      this.sizeH50ValueBox.Name = "sizeH50ValueBox";
      this.sizeH50ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH50ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH300ValueBox, "sizeH300ValueBox");
      this.sizeH300ValueBox.Name = "sizeH300ValueBox";
      this.sizeH300ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH300ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH200ValueBox, "sizeH200ValueBox");
      this.sizeH200ValueBox.Name = "sizeH200ValueBox";
      this.sizeH200ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH200ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH100ValueBox, "sizeH100ValueBox");
      this.sizeH100ValueBox.Name = "sizeH100ValueBox";
      this.sizeH100ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH100ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH600ValueBox, "sizeH600ValueBox");
      this.sizeH600ValueBox.Name = "sizeH600ValueBox";
      this.sizeH600ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH600ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH500ValueBox, "sizeH500ValueBox");
      this.sizeH500ValueBox.Name = "sizeH500ValueBox";
      this.sizeH500ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH500ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH400ValueBox, "sizeH400ValueBox");
      this.sizeH400ValueBox.Name = "sizeH400ValueBox";
      this.sizeH400ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH400ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH601ValueBox, "sizeH601ValueBox");
      this.sizeH601ValueBox.Name = "sizeH601ValueBox";
      this.sizeH601ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH601ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH10ValueBox, "ratioH10ValueBox");
      this.ratioH10ValueBox.Name = "ratioH10ValueBox";
      this.ratioH10ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH10ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH10ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH601ValueBox, "ratioH601ValueBox");
      this.ratioH601ValueBox.Name = "ratioH601ValueBox";
      this.ratioH601ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH601ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH601ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH600ValueBox, "ratioH600ValueBox");
      this.ratioH600ValueBox.Name = "ratioH600ValueBox";
      this.ratioH600ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH600ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH600ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH500ValueBox, "ratioH500ValueBox");
      this.ratioH500ValueBox.Name = "ratioH500ValueBox";
      this.ratioH500ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH500ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH500ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH400ValueBox, "ratioH400ValueBox");
      this.ratioH400ValueBox.Name = "ratioH400ValueBox";
      this.ratioH400ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH400ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH400ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH300ValueBox, "ratioH300ValueBox");
      this.ratioH300ValueBox.Name = "ratioH300ValueBox";
      this.ratioH300ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH300ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH300ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH200ValueBox, "ratioH200ValueBox");
      this.ratioH200ValueBox.Name = "ratioH200ValueBox";
      this.ratioH200ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH200ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH200ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH100ValueBox, "ratioH100ValueBox");
      this.ratioH100ValueBox.Name = "ratioH100ValueBox";
      this.ratioH100ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH100ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH100ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH50ValueBox, "ratioH50ValueBox");
      this.ratioH50ValueBox.Name = "ratioH50ValueBox";
      this.ratioH50ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH50ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH50ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH30ValueBox, "ratioH30ValueBox");
      this.ratioH30ValueBox.Name = "ratioH30ValueBox";
      this.ratioH30ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH30ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH30ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH20ValueBox, "ratioH20ValueBox");
      this.ratioH20ValueBox.Name = "ratioH20ValueBox";
      this.ratioH20ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH20ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH20ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.ratioH60ValueBox, "ratioH60ValueBox");
      this.ratioH60ValueBox.Name = "ratioH60ValueBox";
      this.ratioH60ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioH60ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioH60ValueBox.ValueChanged += new EventHandler(this.RatioHValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeH60ValueBox, "sizeH60ValueBox");
      this.sizeH60ValueBox.Name = "sizeH60ValueBox";
      this.sizeH60ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeH60ValueBox.ValueChanged += new EventHandler(this.SizeHValueBox_ValueChanged);
      resources.ApplyResources((object) this.label14, "label14");
      this.label14.Name = "label14";
      resources.ApplyResources((object) this.ratioW60ValueBox, "ratioW60ValueBox");
      this.ratioW60ValueBox.Name = "ratioW60ValueBox";
      this.ratioW60ValueBox.Style = ValueBoxStyle.Percent;
      this.ratioW60ValueBox.ValueType = ValueType.BoundedDouble;
      this.ratioW60ValueBox.ValueChanged += new EventHandler(this.RatioWValueBox_ValueChanged);
      resources.ApplyResources((object) this.sizeW60ValueBox, "sizeW60ValueBox");
      this.sizeW60ValueBox.Name = "sizeW60ValueBox";
      this.sizeW60ValueBox.ValueType = ValueType.BoundedDouble;
      this.sizeW60ValueBox.ValueChanged += new EventHandler(this.SizeWValueBox_ValueChanged);
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add((Control)this.ratioH60ValueBox);
            this.Controls.Add((Control)this.sizeH60ValueBox);
            this.Controls.Add((Control)this.label14);
            this.Controls.Add((Control)this.ratioW60ValueBox);
            this.Controls.Add((Control)this.sizeW60ValueBox);
            this.Controls.Add((Control)this.ratioH601ValueBox);
            this.Controls.Add((Control)this.ratioH600ValueBox);
            this.Controls.Add((Control)this.ratioH500ValueBox);
            this.Controls.Add((Control)this.ratioH400ValueBox);
            this.Controls.Add((Control)this.ratioH300ValueBox);
            this.Controls.Add((Control)this.ratioH200ValueBox);
            this.Controls.Add((Control)this.ratioH100ValueBox);
            this.Controls.Add((Control)this.ratioH50ValueBox);
            this.Controls.Add((Control)this.ratioH30ValueBox);
            this.Controls.Add((Control)this.ratioH20ValueBox);
            this.Controls.Add((Control)this.ratioH10ValueBox);
            this.Controls.Add((Control)this.sizeH601ValueBox);
            this.Controls.Add((Control)this.sizeH600ValueBox);
            this.Controls.Add((Control)this.sizeH500ValueBox);
            this.Controls.Add((Control)this.sizeH400ValueBox);
            this.Controls.Add((Control)this.sizeH300ValueBox);
            this.Controls.Add((Control)this.sizeH200ValueBox);
            this.Controls.Add((Control)this.sizeH100ValueBox);
            this.Controls.Add((Control)this.sizeH50ValueBox);
            this.Controls.Add((Control)this.sizeH30ValueBox);
            this.Controls.Add((Control)this.sizeH20ValueBox);
            this.Controls.Add((Control)this.sizeH10ValueBox);
            this.Controls.Add((Control)this.label13);
            this.Controls.Add((Control)this.label12);
            this.Controls.Add((Control)this.label11);
            this.Controls.Add((Control)this.label10);
            this.Controls.Add((Control)this.label9);
            this.Controls.Add((Control)this.label8);
            this.Controls.Add((Control)this.label7);
            this.Controls.Add((Control)this.label6);
            this.Controls.Add((Control)this.label5);
            this.Controls.Add((Control)this.label4);
            this.Controls.Add((Control)this.label3);
            this.Controls.Add((Control)this.label2);
            this.Controls.Add((Control)this.label1);
            this.Controls.Add((Control)this.ratioW601ValueBox);
            this.Controls.Add((Control)this.sizeW601ValueBox);
            this.Controls.Add((Control)this.ratioW600ValueBox);
            this.Controls.Add((Control)this.sizeW600ValueBox);
            this.Controls.Add((Control)this.ratioW500ValueBox);
            this.Controls.Add((Control)this.sizeW500ValueBox);
            this.Controls.Add((Control)this.ratioW400ValueBox);
            this.Controls.Add((Control)this.sizeW400ValueBox);
            this.Controls.Add((Control)this.ratioW300ValueBox);
            this.Controls.Add((Control)this.sizeW300ValueBox);
            this.Controls.Add((Control)this.ratioW200ValueBox);
            this.Controls.Add((Control)this.sizeW200ValueBox);
            this.Controls.Add((Control)this.ratioW100ValueBox);
            this.Controls.Add((Control)this.sizeW100ValueBox);
            this.Controls.Add((Control)this.ratioW50ValueBox);
            this.Controls.Add((Control)this.sizeW50ValueBox);
            this.Controls.Add((Control)this.ratioW30ValueBox);
            this.Controls.Add((Control)this.sizeW30ValueBox);
            this.Controls.Add((Control)this.ratioW20ValueBox);
            this.Controls.Add((Control)this.sizeW20ValueBox);
            this.Controls.Add((Control)this.ratioW10ValueBox);
            this.Controls.Add((Control)this.sizeW10ValueBox);
            this.Name = "SymbolRatioByViewScaleWHPanel";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Single-ratio view required by the interface. It reads and writes exactly the width set
    /// through SymbolRatioByViewScaleW, and the height ratios are never touched through it.
    /// </summary>
    public virtual SymbolRatioByViewScale SymbolRatioByViewScale
    {
      get => this.SymbolRatioByViewScaleW;
      set => this.SymbolRatioByViewScaleW = value;
    }

    public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW
    {
      get
      {
        // Packs the twelve width ratios in band order 10 to 600 and then 601, taking each straight
        // from its box. An empty box contributes -1, so a caller sees -1 for every unset band.
        return new SymbolRatioByViewScale(this.RatioW10, this.RatioW20, this.RatioW30, this.RatioW50, this.RatioW60, this.RatioW100, this.RatioW200, this.RatioW300, this.RatioW400, this.RatioW500, this.RatioW600, this.RatioW601);
      }
      set
      {
        // With skipEvent set, none of the writes below trigger recomputation, so the ManualSizeW
        // fields keep whatever values they held.
        this.skipEvent = true;
        this.RatioW10 = value.Ratio10;
        this.RatioW20 = value.Ratio20;
        this.RatioW30 = value.Ratio30;
        this.RatioW50 = value.Ratio50;
        this.RatioW60 = value.Ratio60;
        this.RatioW100 = value.Ratio100;
        this.RatioW200 = value.Ratio200;
        this.RatioW300 = value.Ratio300;
        this.RatioW400 = value.Ratio400;
        this.RatioW500 = value.Ratio500;
        this.RatioW600 = value.Ratio600;
        // RatioOther fills band 601, the catch-all band above 600.
        this.RatioW601 = value.RatioOther;
        // Sizes are derived from the incoming ratios rather than reread from the boxes. A base
        // width of 2.0 and Ratio10 of 0.5 show 50 in ratioW10 and 1 in sizeW10. A negative ratio
        // or a negative base width empties the size box.
        this.SizeW10 = this.GetSymbolSizeWByRatio(value.Ratio10);
        this.SizeW20 = this.GetSymbolSizeWByRatio(value.Ratio20);
        this.SizeW30 = this.GetSymbolSizeWByRatio(value.Ratio30);
        this.SizeW50 = this.GetSymbolSizeWByRatio(value.Ratio50);
        this.SizeW60 = this.GetSymbolSizeWByRatio(value.Ratio60);
        this.SizeW100 = this.GetSymbolSizeWByRatio(value.Ratio100);
        this.SizeW200 = this.GetSymbolSizeWByRatio(value.Ratio200);
        this.SizeW300 = this.GetSymbolSizeWByRatio(value.Ratio300);
        this.SizeW400 = this.GetSymbolSizeWByRatio(value.Ratio400);
        this.SizeW500 = this.GetSymbolSizeWByRatio(value.Ratio500);
        this.SizeW600 = this.GetSymbolSizeWByRatio(value.Ratio600);
        this.SizeW601 = this.GetSymbolSizeWByRatio(value.RatioOther);
        // Cleared only after all 24 width boxes are written; user edits are handled again from
        // here on.
        this.skipEvent = false;
      }
    }

    public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH
    {
      get
      {
        // Height counterpart of the width getter; band 601 comes from ratioH601ValueBox and -1
        // stands for an empty box.
        return new SymbolRatioByViewScale(this.RatioH10, this.RatioH20, this.RatioH30, this.RatioH50, this.RatioH60, this.RatioH100, this.RatioH200, this.RatioH300, this.RatioH400, this.RatioH500, this.RatioH600, this.RatioH601);
      }
      set
      {
        // Same order as the width setter: ratios first, then sizes derived from the same incoming
        // values with the base height, all with the handlers silenced.
        this.skipEvent = true;
        this.RatioH10 = value.Ratio10;
        this.RatioH20 = value.Ratio20;
        this.RatioH30 = value.Ratio30;
        this.RatioH50 = value.Ratio50;
        this.RatioH60 = value.Ratio60;
        this.RatioH100 = value.Ratio100;
        this.RatioH200 = value.Ratio200;
        this.RatioH300 = value.Ratio300;
        this.RatioH400 = value.Ratio400;
        this.RatioH500 = value.Ratio500;
        this.RatioH600 = value.Ratio600;
        // RatioOther again maps to band 601.
        this.RatioH601 = value.RatioOther;
        // A base height of 3.0 and Ratio10 of 0.2 put 20 in ratioH10 and 0.6 in sizeH10.
        this.SizeH10 = this.GetSymbolSizeHByRatio(value.Ratio10);
        this.SizeH20 = this.GetSymbolSizeHByRatio(value.Ratio20);
        this.SizeH30 = this.GetSymbolSizeHByRatio(value.Ratio30);
        this.SizeH50 = this.GetSymbolSizeHByRatio(value.Ratio50);
        this.SizeH60 = this.GetSymbolSizeHByRatio(value.Ratio60);
        this.SizeH100 = this.GetSymbolSizeHByRatio(value.Ratio100);
        this.SizeH200 = this.GetSymbolSizeHByRatio(value.Ratio200);
        this.SizeH300 = this.GetSymbolSizeHByRatio(value.Ratio300);
        this.SizeH400 = this.GetSymbolSizeHByRatio(value.Ratio400);
        this.SizeH500 = this.GetSymbolSizeHByRatio(value.Ratio500);
        this.SizeH600 = this.GetSymbolSizeHByRatio(value.Ratio600);
        this.SizeH601 = this.GetSymbolSizeHByRatio(value.RatioOther);
        // Height edits by the user are handled again from here on.
        this.skipEvent = false;
      }
    }

    /// <summary>
    /// Always reports true, telling callers that this panel keeps width and height apart.
    /// </summary>
    public virtual bool IsWHMode
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get => true;
    }

    /// <summary>
    /// Fixed at 1.0; the real base sizes are exposed per direction by SymbolSizeW and SymbolSizeH.
    /// </summary>
    public virtual double SymbolSize => 1.0;

    /// <summary>
    /// Returns the constructor's base width unchanged, including a negative value meaning mixed.
    /// </summary>
    public virtual double SymbolSizeW => this.symbolSizeW;

    public virtual double SymbolSizeH => this.symbolSizeH;

    /// <summary>
    /// Focuses the width size box of the band containing viewScale and returns whether a box with
    /// that name was found.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetFocusControlSize(double viewScale)
    {
      string str;
      // Picks the smallest band that viewScale does not exceed, allowing 0.001 of tolerance. So 55
      // picks 60, 100.0005 still picks 100, and zero or negative scales pick 10. Anything above
      // 600.001, for example 700, picks the catch-all 601.
      if (viewScale <= 10.001)
        str = "10";
      else if (viewScale <= 20.001)
        str = "20";
      else if (viewScale <= 30.001)
        str = "30";
      else if (viewScale <= 50.001)
        str = "50";
      else if (viewScale <= 60.001)
        str = "60";
      else if (viewScale <= 100.001)
        str = "100";
      else if (viewScale <= 200.001)
        str = "200";
      else if (viewScale <= 300.001)
        str = "300";
      else if (viewScale <= 400.001)
        str = "400";
      else if (viewScale <= 500.001)
        str = "500";
      else if (viewScale <= 600.001)
        str = "600";
      else
        str = "601";
      // Compares only the direct children's names, and only the sizeW box of the band can be
      // chosen; height and ratio boxes are never focused here.
      foreach (Control control in this.Controls)
      {
        if (control.Name == "sizeW" + str + "ValueBox")
        {
          control.Select();
          GC.KeepAlive((object) this);
          // Stops at the first match, so a later child with the same name would never be reached.
          return true;
        }
      }
      GC.KeepAlive((object) this);
      // Reached only when no child carries the built name.
      return false;
    }

    /// <summary>
    /// Adds all 48 boxes to the caller's list in one of two orders, each box tagged with a group
    /// index.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      // Band numbers in walking order. They must match the number part of the box names, or the
      // lookup in MoveFocusByEnterKey_AddList silently skips the box.
      int[] numArray = new int[12]
      {
        10,
        20,
        30,
        50,
        60,
        100,
        200,
        300,
        400,
        500,
        600,
        601
      };
      // Name prefixes of the four box kinds, also in walking order.
      string[] strArray = new string[4]
      {
        "sizeW",
        "sizeH",
        "ratioW",
        "ratioH"
      };
      // Across order: the group index is the band's position. sizeW10, sizeH10, ratioW10 and
      // ratioH10 all go into group 0, then the four band 20 boxes go into group 1, and so on up to
      // group 11.
      if (this.isEnterFocusRight)
      {
        for (int index1 = 0; index1 < numArray.Length; ++index1)
        {
          int scaleNum = numArray[index1];
          for (int index2 = 0; index2 < strArray.Length; ++index2)
            this.MoveFocusByEnterKey_AddList(list, index1, strArray[index2], scaleNum);
        }
      }
      else
      {
        // Down order: the group index is the kind's position. sizeW10 through sizeW601 form group
        // 0 before the sizeH boxes start group 1, so there are four groups of twelve.
        for (int index3 = 0; index3 < strArray.Length; ++index3)
        {
          string nameBase = strArray[index3];
          for (int index4 = 0; index4 < numArray.Length; ++index4)
            this.MoveFocusByEnterKey_AddList(list, index3, nameBase, numArray[index4]);
        }
      }
    }

    /// <summary>
    /// Does nothing. This panel takes coincidence sizes only per direction, through
    /// SetCoincidenceSizesW and SetCoincidenceSizesH.
    /// </summary>
    public virtual void SetCoincidenceSizes(Dictionary<int, double> dictionary)
    {
    }

    /// <summary>
    /// Writes each non-negative size into its band's width box and records it as that band's manual
    /// width. Negative entries are skipped, leaving both the box and the manual size as they were.
    /// </summary>
    public virtual void SetCoincidenceSizesW(Dictionary<int, double> dictionary)
    {
      // While skipEvent is set, SizeWValueBox_ValueChanged does not run, so the matching ratio box
      // keeps its old text after these writes.
      this.skipEvent = true;
      // Keys are band numbers. A key matching no band, for example 0 or 1000, lands in band 601
      // through the setters' default case, so two unmatched keys overwrite each other.
      foreach (int key in dictionary.Keys)
      {
        double size = dictionary[key];
        if (size >= 0.0)
        {
          this.set_SizeW(key, size);
          this.set_ManualSizeW(key, size);
        }
      }
      this.skipEvent = false;
    }

    /// <summary>
    /// Height counterpart: non-negative entries go into the height boxes and manual heights, and
    /// the height ratio boxes are left unchanged.
    /// </summary>
    public virtual void SetCoincidenceSizesH(Dictionary<int, double> dictionary)
    {
      // Silences SizeHValueBox_ValueChanged for the duration of the loop.
      this.skipEvent = true;
      foreach (int key in dictionary.Keys)
      {
        double size = dictionary[key];
        if (size >= 0.0)
        {
          this.set_SizeH(key, size);
          this.set_ManualSizeH(key, size);
        }
      }
      this.skipEvent = false;
    }

    /// <summary>
    /// Looks up one box by its built name and adds it to the list under the given group.
    /// </summary>
    private void MoveFocusByEnterKey_AddList(
      MoveFocusByEnterKeyGroupList list,
      int groupIndex,
      string nameBase,
      int scaleNum)
    {
      // For example, nameBase "ratioH" and scaleNum 600 give "ratioH600ValueBox".
      string name = nameBase + scaleNum.ToString() + "ValueBox";
      // Searches direct children only. A name with no matching control adds nothing, and only the
      // first match is used.
      Control[] controlArray = this.Controls.Find(name, false);
      if (controlArray.Length != 0)
        list.Add(controlArray[0], groupIndex);
      // Keeps the panel reachable until the list has taken the control.
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Numeric flag: 1.0 when the base width is negative (mixed) and 0.0 otherwise. The handlers
    /// test it with != 0.0 to decide whether to empty the counterpart box.
    /// </summary>
    private double IsMixedSizeW => this.symbolSizeW < 0.0 ? 1.0 : 0.0;

    /// <summary>
    /// Same flag for the base height.
    /// </summary>
    private double IsMixedSizeH => this.symbolSizeH < 0.0 ? 1.0 : 0.0;

    /// <summary>
    /// Maps a band number to its public manual width field. Any number other than the eleven listed
    /// bands falls through to band 601.
    /// </summary>
    [SpecialName]
    private double get_ManualSizeW(int scaleNum)
    {
      switch (scaleNum)
      {
        case 10:
          return this.ManualSizeW10;
        case 20:
          return this.ManualSizeW20;
        case 30:
          return this.ManualSizeW30;
        case 50:
          return this.ManualSizeW50;
        case 60:
          return this.ManualSizeW60;
        case 100:
          return this.ManualSizeW100;
        case 200:
          return this.ManualSizeW200;
        case 300:
          return this.ManualSizeW300;
        case 400:
          return this.ManualSizeW400;
        case 500:
          return this.ManualSizeW500;
        case 600:
          return this.ManualSizeW600;
        default:
          return this.ManualSizeW601;
      }
    }

    /// <summary>
    /// Writes a manual width by band number. The handlers and SetCoincidenceSizesW use it with
    /// numbers parsed from box names or taken from dictionary keys.
    /// </summary>
    [SpecialName]
    private void set_ManualSizeW(int scaleNum, double value)
    {
      switch (scaleNum)
      {
        case 10:
          this.ManualSizeW10 = value;
          break;
        case 20:
          this.ManualSizeW20 = value;
          break;
        case 30:
          this.ManualSizeW30 = value;
          break;
        case 50:
          this.ManualSizeW50 = value;
          break;
        case 60:
          this.ManualSizeW60 = value;
          break;
        case 100:
          this.ManualSizeW100 = value;
          break;
        case 200:
          this.ManualSizeW200 = value;
          break;
        case 300:
          this.ManualSizeW300 = value;
          break;
        case 400:
          this.ManualSizeW400 = value;
          break;
        case 500:
          this.ManualSizeW500 = value;
          break;
        case 600:
          this.ManualSizeW600 = value;
          break;
        default:
          this.ManualSizeW601 = value;
          break;
      }
    }

    /// <summary>
    /// Reads a manual height by band number, with the same fallthrough to band 601.
    /// </summary>
    [SpecialName]
    private double get_ManualSizeH(int scaleNum)
    {
      switch (scaleNum)
      {
        case 10:
          return this.ManualSizeH10;
        case 20:
          return this.ManualSizeH20;
        case 30:
          return this.ManualSizeH30;
        case 50:
          return this.ManualSizeH50;
        case 60:
          return this.ManualSizeH60;
        case 100:
          return this.ManualSizeH100;
        case 200:
          return this.ManualSizeH200;
        case 300:
          return this.ManualSizeH300;
        case 400:
          return this.ManualSizeH400;
        case 500:
          return this.ManualSizeH500;
        case 600:
          return this.ManualSizeH600;
        default:
          return this.ManualSizeH601;
      }
    }

    /// <summary>
    /// Writes a manual height by band number. The height size handler stores typed heights here,
    /// and the height ratio handler stores -1.
    /// </summary>
    [SpecialName]
    private void set_ManualSizeH(int scaleNum, double value)
    {
      switch (scaleNum)
      {
        case 10:
          this.ManualSizeH10 = value;
          break;
        case 20:
          this.ManualSizeH20 = value;
          break;
        case 30:
          this.ManualSizeH30 = value;
          break;
        case 50:
          this.ManualSizeH50 = value;
          break;
        case 60:
          this.ManualSizeH60 = value;
          break;
        case 100:
          this.ManualSizeH100 = value;
          break;
        case 200:
          this.ManualSizeH200 = value;
          break;
        case 300:
          this.ManualSizeH300 = value;
          break;
        case 400:
          this.ManualSizeH400 = value;
          break;
        case 500:
          this.ManualSizeH500 = value;
          break;
        case 600:
          this.ManualSizeH600 = value;
          break;
        default:
          this.ManualSizeH601 = value;
          break;
      }
    }

    /// <summary>
    /// Reads a width size box by band number, giving -1 for an empty box.
    /// </summary>
    [SpecialName]
    private double get_SizeW(int scaleNum)
    {
      switch (scaleNum)
      {
        case 10:
          return this.SizeW10;
        case 20:
          return this.SizeW20;
        case 30:
          return this.SizeW30;
        case 50:
          return this.SizeW50;
        case 60:
          return this.SizeW60;
        case 100:
          return this.SizeW100;
        case 200:
          return this.SizeW200;
        case 300:
          return this.SizeW300;
        case 400:
          return this.SizeW400;
        case 500:
          return this.SizeW500;
        case 600:
          return this.SizeW600;
        // The default case catches 601 and every unmatched number, including the 0 that
        // GetControlScaleNum returns for a sender that is not a Control.
        default:
          return this.SizeW601;
      }
    }

    /// <summary>
    /// Writes a width size box by band number. A negative value empties the box, so -1 from a ratio
    /// conversion clears it.
    /// </summary>
    [SpecialName]
    private void set_SizeW(int scaleNum, double value)
    {
      switch (scaleNum)
      {
        case 10:
          this.SizeW10 = value;
          break;
        case 20:
          this.SizeW20 = value;
          break;
        case 30:
          this.SizeW30 = value;
          break;
        case 50:
          this.SizeW50 = value;
          break;
        case 60:
          this.SizeW60 = value;
          break;
        case 100:
          this.SizeW100 = value;
          break;
        case 200:
          this.SizeW200 = value;
          break;
        case 300:
          this.SizeW300 = value;
          break;
        case 400:
          this.SizeW400 = value;
          break;
        case 500:
          this.SizeW500 = value;
          break;
        case 600:
          this.SizeW600 = value;
          break;
        default:
          this.SizeW601 = value;
          break;
      }
    }

    /// <summary>
    /// Reads a height size box by band number, with the same -1 and band 601 rules as the width
    /// version.
    /// </summary>
    [SpecialName]
    private double get_SizeH(int scaleNum)
    {
      switch (scaleNum)
      {
        case 10:
          return this.SizeH10;
        case 20:
          return this.SizeH20;
        case 30:
          return this.SizeH30;
        case 50:
          return this.SizeH50;
        case 60:
          return this.SizeH60;
        case 100:
          return this.SizeH100;
        case 200:
          return this.SizeH200;
        case 300:
          return this.SizeH300;
        case 400:
          return this.SizeH400;
        case 500:
          return this.SizeH500;
        case 600:
          return this.SizeH600;
        default:
          return this.SizeH601;
      }
    }

    /// <summary>
    /// Writes a height size box by band number. SetCoincidenceSizesH and the height ratio handler
    /// both reach the boxes through here.
    /// </summary>
    [SpecialName]
    private void set_SizeH(int scaleNum, double value)
    {
      switch (scaleNum)
      {
        case 10:
          this.SizeH10 = value;
          break;
        case 20:
          this.SizeH20 = value;
          break;
        case 30:
          this.SizeH30 = value;
          break;
        case 50:
          this.SizeH50 = value;
          break;
        case 60:
          this.SizeH60 = value;
          break;
        case 100:
          this.SizeH100 = value;
          break;
        case 200:
          this.SizeH200 = value;
          break;
        case 300:
          this.SizeH300 = value;
          break;
        case 400:
          this.SizeH400 = value;
          break;
        case 500:
          this.SizeH500 = value;
          break;
        case 600:
          this.SizeH600 = value;
          break;
        default:
          this.SizeH601 = value;
          break;
      }
    }

    /// <summary>
    /// Reads a width ratio as a fraction by band number. The width size handler does not use it;
    /// only the width ratio handler reads through it.
    /// </summary>
    [SpecialName]
    private double get_RatioW(int scaleNum)
    {
      switch (scaleNum)
      {
        case 10:
          return this.RatioW10;
        case 20:
          return this.RatioW20;
        case 30:
          return this.RatioW30;
        case 50:
          return this.RatioW50;
        case 60:
          return this.RatioW60;
        case 100:
          return this.RatioW100;
        case 200:
          return this.RatioW200;
        case 300:
          return this.RatioW300;
        case 400:
          return this.RatioW400;
        case 500:
          return this.RatioW500;
        case 600:
          return this.RatioW600;
        default:
          return this.RatioW601;
      }
    }

    /// <summary>
    /// Writes a width ratio by band number. The width size handler sends -1 here to empty the box
    /// when base widths are mixed.
    /// </summary>
    [SpecialName]
    private void set_RatioW(int scaleNum, double value)
    {
      switch (scaleNum)
      {
        case 10:
          this.RatioW10 = value;
          break;
        case 20:
          this.RatioW20 = value;
          break;
        case 30:
          this.RatioW30 = value;
          break;
        case 50:
          this.RatioW50 = value;
          break;
        case 60:
          this.RatioW60 = value;
          break;
        case 100:
          this.RatioW100 = value;
          break;
        case 200:
          this.RatioW200 = value;
          break;
        case 300:
          this.RatioW300 = value;
          break;
        case 400:
          this.RatioW400 = value;
          break;
        case 500:
          this.RatioW500 = value;
          break;
        case 600:
          this.RatioW600 = value;
          break;
        default:
          this.RatioW601 = value;
          break;
      }
    }

    /// <summary>
    /// Band-number access to the height ratios. It is exposed under the indexer name RatioH and
    /// used as this[scaleNum] by both height handlers. The mapping is the same switch as the other
    /// accessors, ending in band 601.
    /// </summary>
    [IndexerName("RatioH")]
    private double this[int scaleNum]
    {
      get
      {
        switch (scaleNum)
        {
          case 10:
            return this.RatioH10;
          case 20:
            return this.RatioH20;
          case 30:
            return this.RatioH30;
          case 50:
            return this.RatioH50;
          case 60:
            return this.RatioH60;
          case 100:
            return this.RatioH100;
          case 200:
            return this.RatioH200;
          case 300:
            return this.RatioH300;
          case 400:
            return this.RatioH400;
          case 500:
            return this.RatioH500;
          case 600:
            return this.RatioH600;
          default:
            return this.RatioH601;
        }
      }
      // Writing -1 through this indexer empties the band's height ratio box.
      set
      {
        switch (scaleNum)
        {
          case 10:
            this.RatioH10 = value;
            break;
          case 20:
            this.RatioH20 = value;
            break;
          case 30:
            this.RatioH30 = value;
            break;
          case 50:
            this.RatioH50 = value;
            break;
          case 60:
            this.RatioH60 = value;
            break;
          case 100:
            this.RatioH100 = value;
            break;
          case 200:
            this.RatioH200 = value;
            break;
          case 300:
            this.RatioH300 = value;
            break;
          case 400:
            this.RatioH400 = value;
            break;
          case 500:
            this.RatioH500 = value;
            break;
          case 600:
            this.RatioH600 = value;
            break;
          default:
            this.RatioH601 = value;
            break;
        }
      }
    }

    /// <summary>
    /// Reads the box as a size, giving -1 when its text is null or empty. Writing a negative value
    /// empties the box; any other value is written with double.ToString in the current culture.
    /// </summary>
    private double SizeW10
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW10ValueBox.Value) ? -1.0 : this.sizeW10ValueBox.ValueDouble;
        // Keeps the panel reachable until the box has been read; every size and ratio accessor
        // below follows the same pattern.
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW10ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW20
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW20ValueBox.Value) ? -1.0 : this.sizeW20ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW20ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW30
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW30ValueBox.Value) ? -1.0 : this.sizeW30ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW30ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW50
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW50ValueBox.Value) ? -1.0 : this.sizeW50ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW50ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW60
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW60ValueBox.Value) ? -1.0 : this.sizeW60ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW60ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW100
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW100ValueBox.Value) ? -1.0 : this.sizeW100ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW100ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW200
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW200ValueBox.Value) ? -1.0 : this.sizeW200ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW200ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW300
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW300ValueBox.Value) ? -1.0 : this.sizeW300ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW300ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW400
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW400ValueBox.Value) ? -1.0 : this.sizeW400ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW400ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW500
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW500ValueBox.Value) ? -1.0 : this.sizeW500ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW500ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeW600
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW600ValueBox.Value) ? -1.0 : this.sizeW600ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW600ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Size box of the catch-all band. Every unmatched band number reaches it through the accessor
    /// switches.
    /// </summary>
    private double SizeW601
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeW601ValueBox.Value) ? -1.0 : this.sizeW601ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeW601ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Height counterpart of SizeW10, with the same mapping between -1 and empty text.
    /// </summary>
    private double SizeH10
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH10ValueBox.Value) ? -1.0 : this.sizeH10ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH10ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH20
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH20ValueBox.Value) ? -1.0 : this.sizeH20ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH20ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH30
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH30ValueBox.Value) ? -1.0 : this.sizeH30ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH30ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH50
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH50ValueBox.Value) ? -1.0 : this.sizeH50ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH50ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH60
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH60ValueBox.Value) ? -1.0 : this.sizeH60ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH60ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH100
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH100ValueBox.Value) ? -1.0 : this.sizeH100ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH100ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH200
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH200ValueBox.Value) ? -1.0 : this.sizeH200ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH200ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH300
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH300ValueBox.Value) ? -1.0 : this.sizeH300ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH300ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH400
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH400ValueBox.Value) ? -1.0 : this.sizeH400ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH400ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH500
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH500ValueBox.Value) ? -1.0 : this.sizeH500ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH500ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double SizeH600
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH600ValueBox.Value) ? -1.0 : this.sizeH600ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH600ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Height size box of the catch-all band, shared by all unmatched band numbers.
    /// </summary>
    private double SizeH601
    {
      get
      {
        double size = string.IsNullOrEmpty(this.sizeH601ValueBox.Value) ? -1.0 : this.sizeH601ValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.sizeH601ValueBox.Value = value < 0.0 ? "" : value.ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Converts between the percent text in the box and a fraction. Text 25 reads as 0.25, and
    /// writing 1.5 shows 150. Empty text reads as -1 and any negative value empties the box, so -1
    /// survives a round trip unchanged.
    /// </summary>
    private double RatioW10
    {
      get
      {
        // The 0.01 factor is what lets callers and GetSymbolSizeWByRatio treat ratios as plain
        // multipliers.
        double size = string.IsNullOrEmpty(this.ratioW10ValueBox.Value) ? -1.0 : this.ratioW10ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        // The 100.0 factor restores the percent text that ValueBoxStyle.Percent boxes display.
        this.ratioW10ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW20
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW20ValueBox.Value) ? -1.0 : this.ratioW20ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW20ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW30
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW30ValueBox.Value) ? -1.0 : this.ratioW30ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW30ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW50
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW50ValueBox.Value) ? -1.0 : this.ratioW50ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW50ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW60
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW60ValueBox.Value) ? -1.0 : this.ratioW60ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW60ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW100
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW100ValueBox.Value) ? -1.0 : this.ratioW100ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW100ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW200
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW200ValueBox.Value) ? -1.0 : this.ratioW200ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW200ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW300
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW300ValueBox.Value) ? -1.0 : this.ratioW300ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW300ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW400
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW400ValueBox.Value) ? -1.0 : this.ratioW400ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW400ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW500
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW500ValueBox.Value) ? -1.0 : this.ratioW500ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW500ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioW600
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW600ValueBox.Value) ? -1.0 : this.ratioW600ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW600ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Ratio box of the catch-all band. It is also filled from RatioOther when a
    /// SymbolRatioByViewScale is applied.
    /// </summary>
    private double RatioW601
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioW601ValueBox.Value) ? -1.0 : this.ratioW601ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioW601ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Height counterpart of RatioW10: percent text in the box, a fraction in code, -1 for empty.
    /// </summary>
    private double RatioH10
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH10ValueBox.Value) ? -1.0 : this.ratioH10ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH10ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH20
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH20ValueBox.Value) ? -1.0 : this.ratioH20ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH20ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH30
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH30ValueBox.Value) ? -1.0 : this.ratioH30ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH30ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH50
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH50ValueBox.Value) ? -1.0 : this.ratioH50ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH50ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH60
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH60ValueBox.Value) ? -1.0 : this.ratioH60ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH60ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH100
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH100ValueBox.Value) ? -1.0 : this.ratioH100ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH100ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH200
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH200ValueBox.Value) ? -1.0 : this.ratioH200ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH200ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH300
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH300ValueBox.Value) ? -1.0 : this.ratioH300ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH300ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH400
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH400ValueBox.Value) ? -1.0 : this.ratioH400ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH400ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH500
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH500ValueBox.Value) ? -1.0 : this.ratioH500ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH500ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    private double RatioH600
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH600ValueBox.Value) ? -1.0 : this.ratioH600ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH600ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Catch-all height ratio, filled from RatioOther and reported as the last value of
    /// SymbolRatioByViewScaleH.
    /// </summary>
    private double RatioH601
    {
      get
      {
        double size = string.IsNullOrEmpty(this.ratioH601ValueBox.Value) ? -1.0 : this.ratioH601ValueBox.ValueDouble * 0.01;
        GC.KeepAlive((object) this);
        return size;
      }
      set
      {
        this.ratioH601ValueBox.Value = value < 0.0 ? "" : (value * 100.0).ToString();
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Converts a fraction to a width with the base width. A base of 4.0 and a ratio of 0.25 give
    /// 1.0. The result is -1 when either input is negative, so an empty ratio box or a mixed base
    /// empties the size box.
    /// </summary>
    private double GetSymbolSizeWByRatio(double ratio)
    {
      double symbolSizeW = this.symbolSizeW;
      return symbolSizeW < 0.0 || ratio < 0.0 ? -1.0 : symbolSizeW * ratio;
    }

    /// <summary>
    /// Height version: a base of 3.0 and a ratio of 0.5 give 1.5, and a negative input gives -1.
    /// </summary>
    private double GetSymbolSizeHByRatio(double ratio)
    {
      double symbolSizeH = this.symbolSizeH;
      return symbolSizeH < 0.0 || ratio < 0.0 ? -1.0 : symbolSizeH * ratio;
    }

    /// <summary>
    /// Converts a width back to a fraction. A size of 3 over a base of 2 gives 1.5, shown as 150 in
    /// the ratio box. The result is -1 when either value is negative. A base of exactly 0 is not
    /// negative, so the division yields infinity, or NaN for a size of 0.
    /// </summary>
    private double GetSymbolRatioBySizeW(double symbolSizeW)
    {
      double symbolSizeW1 = this.symbolSizeW;
      return symbolSizeW1 < 0.0 || symbolSizeW < 0.0 ? -1.0 : symbolSizeW / symbolSizeW1;
    }

    /// <summary>
    /// Height version of the same division, with the same -1 and zero-base behaviour.
    /// </summary>
    private double GetSymbolRatioBySizeH(double symbolSizeH)
    {
      double symbolSizeH1 = this.symbolSizeH;
      return symbolSizeH1 < 0.0 || symbolSizeH < 0.0 ? -1.0 : symbolSizeH / symbolSizeH1;
    }

    /// <summary>
    /// Recovers the band number from the sender's Name, so one handler can serve all twelve boxes
    /// of a kind.
    /// </summary>
    private int GetControlScaleNum(object sender)
    {
      // A sender that is not a Control yields 0, which the accessors route to band 601.
      if (!(sender is Control control))
        return 0;
      string str = control.Name;
      // Names starting with "size" drop five characters (sizeW or sizeH) and all others drop six
      // (ratioW or ratioH). So sizeW10ValueBox becomes 10ValueBox and ratioH601ValueBox becomes
      // 601ValueBox.
      string s = str.StartsWith("size") ? str.Substring(5) : str.Substring(6);
      // Cutting at "ValueBox" leaves 10 or 601. Without that suffix, the whole remainder is passed
      // on.
      int length = s.IndexOf("ValueBox");
      if (length >= 0)
        s = s.Substring(0, length);
      // The number text is converted by StringConvert.ToInt32 and returned as the band.
      int int32 = StringConvert.ToInt32(s);
      GC.KeepAlive((object) this);
      return int32;
    }

    /// <summary>
    /// Handles a user edit in a width size box: it records the edit as the manual width and
    /// recomputes the band's width ratio from it.
    /// </summary>
    private void SizeWValueBox_ValueChanged(object sender, EventArgs e)
    {
      // Returns when code is writing boxes, which includes this handler's own write to the ratio
      // box below.
      if (this.skipEvent)
        return;
      this.skipEvent = true;
      int controlScaleNum = this.GetControlScaleNum(sender);
      double sizeW = this.get_SizeW(controlScaleNum);
      // The typed width is recorded as manual even when the box was cleared, in which case -1 is
      // stored.
      this.set_ManualSizeW(controlScaleNum, sizeW);
      // With mixed base widths the ratio box is emptied. Otherwise it shows size over base: typing
      // 3 with a base of 2 shows 150.
      if (this.IsMixedSizeW != 0.0)
        this.set_RatioW(controlScaleNum, -1.0);
      else
        this.set_RatioW(controlScaleNum, this.GetSymbolRatioBySizeW(sizeW));
      // Handling resumes only after the ratio box has been written.
      this.skipEvent = false;
    }

    /// <summary>
    /// Height version of the size handler, writing the band's height ratio through the RatioH
    /// indexer.
    /// </summary>
    private void SizeHValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (this.skipEvent)
        return;
      this.skipEvent = true;
      int controlScaleNum = this.GetControlScaleNum(sender);
      double sizeH = this.get_SizeH(controlScaleNum);
      // Stores the typed height, or -1 for a cleared box, as the band's manual height.
      this.set_ManualSizeH(controlScaleNum, sizeH);
      // this[...] is the RatioH indexer. A mixed base height empties the ratio; otherwise size 1.5
      // over base 3 shows 50.
      if (this.IsMixedSizeH != 0.0)
        this[controlScaleNum] = -1.0;
      else
        this[controlScaleNum] = this.GetSymbolRatioBySizeH(sizeH);
      this.skipEvent = false;
    }

    /// <summary>
    /// Handles a user edit in a width ratio box by discarding the band's manual width and deriving
    /// the size from the ratio.
    /// </summary>
    private void RatioWValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (this.skipEvent)
        return;
      this.skipEvent = true;
      int controlScaleNum = this.GetControlScaleNum(sender);
      // Resetting to -1 means a ratio edit always overrides any width the user typed earlier for
      // this band.
      this.set_ManualSizeW(controlScaleNum, -1.0);
      // With mixed base widths the size box is emptied. Otherwise ratio box text 50 and a base of
      // 4 give a size of 2, and an emptied ratio box empties the size too.
      if (this.IsMixedSizeW != 0.0)
        this.set_SizeW(controlScaleNum, -1.0);
      else
        this.set_SizeW(controlScaleNum, this.GetSymbolSizeWByRatio(this.get_RatioW(controlScaleNum)));
      this.skipEvent = false;
    }

    /// <summary>
    /// Height version of the ratio handler: it clears the manual height and derives the size from
    /// the RatioH indexer.
    /// </summary>
    private void RatioHValueBox_ValueChanged(object sender, EventArgs e)
    {
      if (this.skipEvent)
        return;
      this.skipEvent = true;
      int controlScaleNum = this.GetControlScaleNum(sender);
      this.set_ManualSizeH(controlScaleNum, -1.0);
      // Ratio text 20 with a base height of 3 gives 0.6; a mixed base height empties the size box.
      if (this.IsMixedSizeH != 0.0)
        this.set_SizeH(controlScaleNum, -1.0);
      else
        this.set_SizeH(controlScaleNum, this.GetSymbolSizeHByRatio(this[controlScaleNum]));
      this.skipEvent = false;
    }

    /// <summary>
    /// With disposing true, the component container is released first and base.Dispose(true) runs
    /// in the finally block, so the base class still disposes even if the container throws. When
    /// disposing is false, the call goes straight to base.Dispose(false).
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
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
      }
      else
        base.Dispose(false);
    }
  }
}
