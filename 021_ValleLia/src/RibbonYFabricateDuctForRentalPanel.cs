/*
 * Four ribbon panels, each a Windows Forms user control that hosts a fixed set of command buttons:
 * two duct panels (a smaller one, and a larger one that adds four more buttons and a split
 * button), a pipe panel with eight buttons, and a viewer panel with a single measure button. Each
 * constructor calls InitializeComponent, which creates the buttons, binds each to a command
 * identifier string, applies resources and adds them to Controls; it then sets the default font
 * and the caption. UpdateState passes a refresh on to every button's own UpdateState, and OnPaint
 * fills the whole panel with BackColor. Dispose releases the optional component container before
 * the base control.
 */
#region Using Directives (RibbonYFabricateDuctForRentalPanel) 
#pragma warning disable 708, 3016, 0108

using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

using Application=ValleLia.Application;

#endregion


namespace ValleLia
{
  #region Class 'RibbonYFabricateDuctForRentalPanel' 

  /// <summary>
  /// Ribbon panel with six buttons, each bound to a command identifier; the three with LargeImage
  /// and Vertical set (numbering, unit chart, cut length) are large stacked buttons, and
  /// commandButton1 to 3 use the small form.
  /// </summary>
  public class RibbonYFabricateDuctForRentalPanel : System.Windows.Forms.UserControl, ValleLia.Forms.IRibbonItemPanel
  {
    /// <summary>
    /// Each button is created and configured in InitializeComponent and refreshed by UpdateState.
    /// The key string passed to ApplyResources for each button equals its field name and must match
    /// the entries in this class's resource file.
    /// </summary>
    private ValleLia.Forms.Controls.CommandButton commandButtonNumbering;
    private ValleLia.Forms.Controls.CommandButton commandButton1;
    private ValleLia.Forms.Controls.CommandButton commandButton2;
    private ValleLia.Forms.Controls.CommandButton commandButton3;
    private ValleLia.Forms.Controls.CommandButton commandButtonUnitChart;
    private ValleLia.Forms.Controls.CommandButton setLengthButton;
    
    /// <summary>
    /// Optional container for non-visual components; DisposeComponents disposes it only when it is
    /// non-null.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// The local named disposing records success. It becomes true only after every setup step has
    /// finished. If InitializeComponent, the font setup or the caption assignment throws, the
    /// finally block disposes the half-built control, and the exception still propagates to the
    /// caller.
    /// </summary>
    public RibbonYFabricateDuctForRentalPanel()
    {
      bool disposing = false;
      try
      {
        InitializeComponent();

        // Runs after InitializeComponent has applied the resources, so the font set here is not
        // replaced by ApplyResources.
        Application.DpiHelper.SetupDefaultFont(this);
        // Assigned after ApplyResources on "$this", so this caption replaces any Text value taken
        // from the resources.
        this.Text = "角ダクト加工";
        disposing = true;
      }
      finally
      {
        if (!disposing)
        {
          // Releases the partly constructed control while the exception from the try block
          // continues on to the caller.
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// The attributes keep this a separate call that is neither inlined nor optimized. GC.KeepAlive
    /// keeps the panel reachable until the container has been disposed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining|MethodImplOptions.NoOptimization)] private void DisposeComponents()
    {

      if (components != null)
      {
        components.Dispose();
      }
      GC.KeepAlive(this);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
      // Resources are looked up by this panel's type, so the keys below must exist in the
      // resources that belong to this class.
      System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof (RibbonYFabricateDuctForRentalPanel));
      commandButtonNumbering=new ValleLia.Forms.Controls.CommandButton();
      commandButton1=new ValleLia.Forms.Controls.CommandButton();
      commandButton2=new ValleLia.Forms.Controls.CommandButton();
      commandButton3=new ValleLia.Forms.Controls.CommandButton();
      commandButtonUnitChart=new ValleLia.Forms.Controls.CommandButton();
      setLengthButton=new ValleLia.Forms.Controls.CommandButton();
      // Layout is suspended while all children are configured and added, so property changes do
      // not each trigger a layout pass. ResumeLayout(false) at the end resumes layout without
      // forcing an immediate pass.
      SuspendLayout();
      // 
      // commandButtonNumbering
      // 
      resources.ApplyResources(commandButtonNumbering, "commandButtonNumbering");
      // ApplyResources has already run for this button, so Command, Name and the image flags set
      // here override any resource values for the same properties. The same order holds for every
      // button below.
      commandButtonNumbering.Command="Cmd.Drawing.YFabricateNumberingDuct";
      // LargeImage together with Vertical marks the big stacked buttons. Buttons that leave both
      // unset, such as commandButton1 to 3, use the small layout.
      commandButtonNumbering.LargeImage=true;
      commandButtonNumbering.Name="commandButtonNumbering";
      commandButtonNumbering.ShowImage=true;
      commandButtonNumbering.Vertical=true;
      // 
      // commandButton1
      // 
      resources.ApplyResources(commandButton1, "commandButton1");
      commandButton1.Command="Cmd.Facility.RouteInfomationTextCreate.FabricateNumberDuct";
      commandButton1.Name="commandButton1";
      commandButton1.ShowImage=true;
      // 
      // commandButton2
      // 
      resources.ApplyResources(commandButton2, "commandButton2");
      commandButton2.Command="Cmd.Drawing.YFabricateNumberDuctDelete";
      commandButton2.Name="commandButton2";
      commandButton2.ShowImage=true;
      // 
      // commandButton3
      // 
      resources.ApplyResources(commandButton3, "commandButton3");
      commandButton3.Command="Cmd.Drawing.YFabricateNumberDuctList";
      commandButton3.Name="commandButton3";
      commandButton3.ShowImage=true;
      // 
      // commandButtonUnitChart
      // 
      resources.ApplyResources(commandButtonUnitChart, "commandButtonUnitChart");
      commandButtonUnitChart.Command="Cmd.Drawing.YUnitChartDuctSave";
      commandButtonUnitChart.LargeImage=true;
      commandButtonUnitChart.Name="commandButtonUnitChart";
      commandButtonUnitChart.ShowImage=true;
      commandButtonUnitChart.Vertical=true;
      // 
      // setLengthButton
      // 
      resources.ApplyResources(setLengthButton, "setLengthButton");
      setLengthButton.Command="Cmd.Facility.CutlengthM.Duct";
      // HelpTopic is set to an identifier that differs from the Command string.
      setLengthButton.HelpTopic="Cmd.Facility.RectDuct.CutlengthM";
      setLengthButton.LargeImage=true;
      setLengthButton.Name="setLengthButton";
      setLengthButton.ShowImage=true;
      setLengthButton.Vertical=true;
      // 
      // RibbonFabricateDuctForRentalPanel
      // 
      resources.ApplyResources(this, "$this");
      // Dpi mode scales the panel according to the display resolution.
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      // Controls.Add appends to the collection, and earlier children sit above later ones in
      // z-order. No Location is set in code, so each button's placement comes from ApplyResources
      // or the defaults.
      Controls.Add(setLengthButton);
      Controls.Add(commandButtonUnitChart);
      Controls.Add(commandButton3);
      Controls.Add(commandButton2);
      Controls.Add(commandButton1);
      Controls.Add(commandButtonNumbering);
      // This Name differs from the class name, so any lookup of the panel by Name must use this
      // string.
      Name="RibbonFabricateDuctForRentalPanel";
      ResumeLayout(false);
    }
    /// <summary>
    /// Buttons refresh only when stateChanged is true; a false call does nothing except keep the
    /// panel alive. MarshalAs U1 declares the bool as a one-byte value for interop callers.
    /// </summary>
    public virtual void UpdateState ([MarshalAs(UnmanagedType.U1)] bool stateChanged)
    {
      if (stateChanged)
      {
        // The refresh order here is independent of the order in Controls, because each button
        // updates itself through its own UpdateState.
        setLengthButton.UpdateState();
        commandButtonNumbering.UpdateState();
        commandButton1.UpdateState();
        commandButton2.UpdateState();
        commandButton3.UpdateState();
        commandButtonUnitChart.UpdateState();
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Left empty so the default background erase is skipped. OnPaint fills the whole client area
    /// instead, so the background is not painted twice.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle bounds=ClientRectangle;
      // The fill runs after base.OnPaint has raised the Paint event, so it covers anything that
      // Paint handlers drew on the panel surface itself. Child buttons are separate controls and
      // draw themselves.
      ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, bounds, BackColor);
      GC.KeepAlive(this);
    }

    // Clean up any resources being used.
    [HandleProcessCorruptedStateExceptions] protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // On the dispose path the container is released first, and the finally block makes sure
      // base.Dispose(true) still runs if that throws. On the finalizer path (disposing false) only
      // the base class cleans up, and no other managed objects are touched.
      if (disposing)
      {
        try
        {
          DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }

  #endregion

}

#pragma warning restore 708, 3016, 0108
#region Using Directives (RibbonYFabricateDuctPanel) 
#pragma warning disable 708, 3016, 0108

#endregion


namespace ValleLia
{

  #region Class 'RibbonYFabricateDuctPanel' 

  /// <summary>
  /// Larger duct panel. It has the same numbering, number-text, delete, list and cut-length buttons
  /// as the panel above, plus the small commandButton5 to 8 and a large split button. The unit
  /// chart command that the panel above shows as its own button appears here as a drop-down entry
  /// of the split button.
  /// </summary>
  public class RibbonYFabricateDuctPanel : System.Windows.Forms.UserControl, ValleLia.Forms.IRibbonItemPanel
  {
    private ValleLia.Forms.Controls.CommandButton commandButtonNumbering;
    private ValleLia.Forms.Controls.CommandButton commandButton1;
    private ValleLia.Forms.Controls.CommandButton commandButton2;
    private ValleLia.Forms.Controls.CommandButton commandButton3;
    /// <summary>
    /// Has its own Command and also receives one drop-down entry, which the constructor adds after
    /// InitializeComponent.
    /// </summary>
    private ValleLia.Forms.Controls.CommandSplitButton commandSplitButton1;
    private ValleLia.Forms.Controls.CommandButton commandButton5;
    private ValleLia.Forms.Controls.CommandButton commandButton6;
    private ValleLia.Forms.Controls.CommandButton commandButton7;
    private ValleLia.Forms.Controls.CommandButton commandButton8;
    private ValleLia.Forms.Controls.CommandButton setLengthButton;
    
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Uses the same success-flag pattern as the panel above: any throw before disposing becomes
    /// true disposes the partly built control in the finally block.
    /// </summary>
    public RibbonYFabricateDuctPanel()
    {
      bool disposing = false;
      try
      {
        InitializeComponent();

        Application.DpiHelper.SetupDefaultFont(this);
        this.Text = "角ダクト加工";
        // Must run after InitializeComponent, which creates the split button. The entry is given
        // the unit chart save command, an empty string as its second argument and a display
        // string.
        commandSplitButton1.Add("Cmd.Drawing.YUnitChartDuctSave", "", "ダクト部材図");
        // Keeps the panel reachable until the drop-down entry has been added.
        GC.KeepAlive(this);
        disposing = true;
      }
      finally
      {
        if (!disposing)
        {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Same container release as in the panel above, kept alive until it returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining|MethodImplOptions.NoOptimization)] private void DisposeComponents()
    {

      if (components != null)
      {
        components.Dispose();
      }
      GC.KeepAlive(this);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
      System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof (RibbonYFabricateDuctPanel));
      commandButtonNumbering=new ValleLia.Forms.Controls.CommandButton();
      commandButton1=new ValleLia.Forms.Controls.CommandButton();
      commandButton2=new ValleLia.Forms.Controls.CommandButton();
      commandButton3=new ValleLia.Forms.Controls.CommandButton();
      commandButton5=new ValleLia.Forms.Controls.CommandButton();
      commandButton6=new ValleLia.Forms.Controls.CommandButton();
      commandButton7=new ValleLia.Forms.Controls.CommandButton();
      commandButton8=new ValleLia.Forms.Controls.CommandButton();
      commandSplitButton1=new ValleLia.Forms.Controls.CommandSplitButton();
      setLengthButton=new ValleLia.Forms.Controls.CommandButton();
      SuspendLayout();
      // 
      // commandButtonNumbering
      // 
      resources.ApplyResources(commandButtonNumbering, "commandButtonNumbering");
      // As above, each Command set below overrides any resource value because it follows
      // ApplyResources.
      commandButtonNumbering.Command="Cmd.Drawing.YFabricateNumberingDuct";
      commandButtonNumbering.LargeImage=true;
      commandButtonNumbering.Name="commandButtonNumbering";
      commandButtonNumbering.ShowImage=true;
      commandButtonNumbering.Vertical=true;
      // 
      // commandButton1
      // 
      resources.ApplyResources(commandButton1, "commandButton1");
      commandButton1.Command="Cmd.Facility.RouteInfomationTextCreate.FabricateNumberDuct";
      commandButton1.Name="commandButton1";
      commandButton1.ShowImage=true;
      // 
      // commandButton2
      // 
      resources.ApplyResources(commandButton2, "commandButton2");
      commandButton2.Command="Cmd.Drawing.YFabricateNumberDuctDelete";
      commandButton2.Name="commandButton2";
      commandButton2.ShowImage=true;
      // 
      // commandButton3
      // 
      resources.ApplyResources(commandButton3, "commandButton3");
      commandButton3.Command="Cmd.Drawing.YFabricateNumberDuctList";
      commandButton3.Name="commandButton3";
      commandButton3.ShowImage=true;
      // 
      // commandButton5
      // 
      resources.ApplyResources(commandButton5, "commandButton5");
      // commandButton5 to 8 leave LargeImage and Vertical unset, so they share the small layout
      // with commandButton1 to 3.
      commandButton5.Command="Cmd.Drawing.YFabricateDuctCreateList.StraightList";
      commandButton5.Name="commandButton5";
      commandButton5.ShowImage=true;
      // 
      // commandButton6
      // 
      resources.ApplyResources(commandButton6, "commandButton6");
      commandButton6.Command="Cmd.Drawing.YFabricateDuctCreateList.FlangeList";
      commandButton6.Name="commandButton6";
      commandButton6.ShowImage=true;
      // 
      // commandButton7
      // 
      resources.ApplyResources(commandButton7, "commandButton7");
      commandButton7.Command="Cmd.Drawing.YFabricateDuctFPCExport";
      commandButton7.Name="commandButton7";
      commandButton7.ShowImage=true;
      // 
      // commandButton8
      // 
      resources.ApplyResources(commandButton8, "commandButton8");
      commandButton8.Command="Cmd.Facility.FabricateDuctMethodChange";
      commandButton8.Name="commandButton8";
      commandButton8.ShowImage=true;
      // 
      // commandSplitButton1
      // 
      resources.ApplyResources(commandSplitButton1, "commandSplitButton1");
      commandSplitButton1.Command="Cmd.Drawing.YFabricateDuctChartSave";
      // The drop-down style and an explicitly null HelpTopic are set in code after ApplyResources,
      // so they override any values from the resources.
      commandSplitButton1.DropDownStyle=ValleLia.Forms.Controls.CommandSplitButton.DropDownStyleFlags.Left;
      commandSplitButton1.HelpTopic=null;
      commandSplitButton1.LargeImage=true;
      commandSplitButton1.Name="commandSplitButton1";
      commandSplitButton1.ShowImage=true;
      // 
      // setLengthButton
      // 
      resources.ApplyResources(setLengthButton, "setLengthButton");
      setLengthButton.Command="Cmd.Facility.CutlengthM.Duct";
      setLengthButton.HelpTopic="Cmd.Facility.RectDuct.CutlengthM";
      setLengthButton.LargeImage=true;
      setLengthButton.Name="setLengthButton";
      setLengthButton.ShowImage=true;
      setLengthButton.Vertical=true;
      // 
      // RibbonFabricateDuctPanel
      // 
      resources.ApplyResources(this, "$this");
      // Scales by display resolution like the other panels.
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      Controls.Add(setLengthButton);
      // Children are added in reverse of their creation order. Placement comes from the resources,
      // because no Location is set in code.
      Controls.Add(commandSplitButton1);
      Controls.Add(commandButton8);
      Controls.Add(commandButton7);
      Controls.Add(commandButton6);
      Controls.Add(commandButton5);
      Controls.Add(commandButton3);
      Controls.Add(commandButton2);
      Controls.Add(commandButton1);
      Controls.Add(commandButtonNumbering);
      // This Name also differs from the class name.
      Name="RibbonFabricateDuctPanel";
      ResumeLayout(false);
    }
    /// <summary>
    /// Applies the same stateChanged gate as above, and covers all ten children, including the
    /// split button.
    /// </summary>
    public virtual void UpdateState ([MarshalAs(UnmanagedType.U1)] bool stateChanged)
    {
      if (stateChanged)
      {
        setLengthButton.UpdateState();
        commandButtonNumbering.UpdateState();
        commandButton1.UpdateState();
        commandButton2.UpdateState();
        commandButton3.UpdateState();
        commandSplitButton1.UpdateState();
        commandButton5.UpdateState();
        commandButton6.UpdateState();
        commandButton7.UpdateState();
        commandButton8.UpdateState();
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Skips the default background erase; OnPaint does the full fill.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle bounds=ClientRectangle;
      // Covers whatever Paint handlers drew on the panel surface, as in the first panel.
      ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, bounds, BackColor);
      GC.KeepAlive(this);
    }

    // Clean up any resources being used.
    [HandleProcessCorruptedStateExceptions] protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The finally block makes sure base.Dispose(true) runs even if disposing the container
      // throws; the finalizer path calls only base.Dispose(false).
      if (disposing)
      {
        try
        {
          DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }

  #endregion

}

#pragma warning restore 708, 3016, 0108
#region Using Directives (RibbonYFabricatePipePanel) 
#pragma warning disable 708, 3016, 0108

#endregion


namespace ValleLia
{

  #region Class 'RibbonYFabricatePipePanel' 

  /// <summary>
  /// Pipe panel with eight buttons, five of them large (listup, numbering, cut length, unit chart
  /// and packing). Its commands use the identifiers without the Duct suffix that the duct panels
  /// use, and setLengthButton has no HelpTopic.
  /// </summary>
  public class RibbonYFabricatePipePanel : System.Windows.Forms.UserControl, ValleLia.Forms.IRibbonItemPanel
  {
    private ValleLia.Forms.Controls.CommandButton commandButtonListup;
    private ValleLia.Forms.Controls.CommandButton commandButtonNumbering;
    private ValleLia.Forms.Controls.CommandButton commandButton1;
    private ValleLia.Forms.Controls.CommandButton commandButton2;
    private ValleLia.Forms.Controls.CommandButton commandButton3;
    private ValleLia.Forms.Controls.CommandButton setLengthButton;
    private ValleLia.Forms.Controls.CommandButton commandButtonUnitChart;
    private ValleLia.Forms.Controls.CommandButton commandButtonPacking;
    
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Uses the same constructor pattern: the success flag is set last, and the finally block
    /// disposes the control if any earlier step threw.
    /// </summary>
    public RibbonYFabricatePipePanel()
    {
      bool disposing = false;
      try
      {
        InitializeComponent();

        Application.DpiHelper.SetupDefaultFont(this);
        // Set after ApplyResources, so it replaces any resource caption.
        this.Text = "配管加工";
        disposing = true;
      }
      finally
      {
        if (!disposing)
        {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Disposes the container only when it is non-null and keeps the panel reachable until that
    /// call returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining|MethodImplOptions.NoOptimization)] private void DisposeComponents()
    {

      if (components != null)
      {
        components.Dispose();
      }
      GC.KeepAlive(this);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
      // Resources resolve by this panel's type, so the keys below must exist in its resource file.
      System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof (RibbonYFabricatePipePanel));
      commandButtonListup=new ValleLia.Forms.Controls.CommandButton();
      commandButtonNumbering=new ValleLia.Forms.Controls.CommandButton();
      commandButton1=new ValleLia.Forms.Controls.CommandButton();
      commandButton2=new ValleLia.Forms.Controls.CommandButton();
      commandButton3=new ValleLia.Forms.Controls.CommandButton();
      setLengthButton=new ValleLia.Forms.Controls.CommandButton();
      commandButtonUnitChart=new ValleLia.Forms.Controls.CommandButton();
      commandButtonPacking=new ValleLia.Forms.Controls.CommandButton();
      SuspendLayout();
      // 
      // commandButtonListup
      // 
      resources.ApplyResources(commandButtonListup, "commandButtonListup");
      // The Command is set after ApplyResources, so it overrides any resource value for that
      // property.
      commandButtonListup.Command="Cmd.Drawing.YFabricateListup";
      commandButtonListup.LargeImage=true;
      commandButtonListup.Name="commandButtonListup";
      commandButtonListup.ShowImage=true;
      commandButtonListup.Vertical=true;
      // 
      // commandButtonNumbering
      // 
      resources.ApplyResources(commandButtonNumbering, "commandButtonNumbering");
      commandButtonNumbering.Command="Cmd.Drawing.YFabricateNumbering";
      commandButtonNumbering.LargeImage=true;
      commandButtonNumbering.Name="commandButtonNumbering";
      commandButtonNumbering.ShowImage=true;
      commandButtonNumbering.Vertical=true;
      // 
      // commandButton1
      // 
      resources.ApplyResources(commandButton1, "commandButton1");
      commandButton1.Command="Cmd.Facility.RouteInfomationTextCreate.FabricateNumber";
      commandButton1.Name="commandButton1";
      commandButton1.ShowImage=true;
      // 
      // commandButton2
      // 
      resources.ApplyResources(commandButton2, "commandButton2");
      commandButton2.Command="Cmd.Drawing.YFabricateNumberDelete";
      commandButton2.Name="commandButton2";
      commandButton2.ShowImage=true;
      // 
      // commandButton3
      // 
      resources.ApplyResources(commandButton3, "commandButton3");
      commandButton3.Command="Cmd.Drawing.YFabricateNumberList";
      commandButton3.Name="commandButton3";
      commandButton3.ShowImage=true;
      // 
      // setLengthButton
      // 
      resources.ApplyResources(setLengthButton, "setLengthButton");
      // Unlike the duct panels, this cut-length command carries no suffix and no HelpTopic is set.
      setLengthButton.Command="Cmd.Facility.CutlengthM";
      setLengthButton.LargeImage=true;
      setLengthButton.Name="setLengthButton";
      setLengthButton.ShowImage=true;
      setLengthButton.Vertical=true;
      // 
      // commandButtonUnitChart
      // 
      resources.ApplyResources(commandButtonUnitChart, "commandButtonUnitChart");
      commandButtonUnitChart.Command="Cmd.Drawing.YUnitChartSave";
      commandButtonUnitChart.LargeImage=true;
      commandButtonUnitChart.Name="commandButtonUnitChart";
      commandButtonUnitChart.ShowImage=true;
      commandButtonUnitChart.Vertical=true;
      // 
      // commandButtonPacking
      // 
      resources.ApplyResources(commandButtonPacking, "commandButtonPacking");
      commandButtonPacking.Command="Cmd.Facility.PackingUpdate";
      commandButtonPacking.LargeImage=true;
      commandButtonPacking.Name="commandButtonPacking";
      commandButtonPacking.ShowImage=true;
      commandButtonPacking.Vertical=true;
      // 
      // RibbonFabricatePipePanel
      // 
      resources.ApplyResources(this, "$this");
      // Scales by display resolution, the same as the duct panels.
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      // Controls are added in reverse of their creation order; placement comes from the resources.
      Controls.Add(commandButtonPacking);
      Controls.Add(commandButtonUnitChart);
      Controls.Add(setLengthButton);
      Controls.Add(commandButton3);
      Controls.Add(commandButton2);
      Controls.Add(commandButton1);
      Controls.Add(commandButtonNumbering);
      Controls.Add(commandButtonListup);
      // This Name differs from the class name.
      Name="RibbonFabricatePipePanel";
      ResumeLayout(false);
    }
    /// <summary>
    /// Refreshes all eight buttons only when stateChanged is true; this order follows the field
    /// declarations.
    /// </summary>
    public virtual void UpdateState ([MarshalAs(UnmanagedType.U1)] bool stateChanged)
    {
      if (stateChanged)
      {
        commandButtonListup.UpdateState();
        commandButtonNumbering.UpdateState();
        commandButton1.UpdateState();
        commandButton2.UpdateState();
        commandButton3.UpdateState();
        setLengthButton.UpdateState();
        commandButtonUnitChart.UpdateState();
        commandButtonPacking.UpdateState();
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Empty so that OnPaint alone paints the background.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle bounds=ClientRectangle;
      // Fills the full client area with BackColor after the Paint event has been raised.
      ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, bounds, BackColor);
      GC.KeepAlive(this);
    }

    // Clean up any resources being used.
    [HandleProcessCorruptedStateExceptions] protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Same dispose order as the other panels: the container first, then base.Dispose(true) in
      // the finally block; the finalizer path uses base.Dispose(false) only.
      if (disposing)
      {
        try
        {
          DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }

  #endregion

}

#pragma warning restore 708, 3016, 0108
#region Using Directives (RibbonViewerHomeConfirmationPanel) 
#pragma warning disable 708, 3016, 0108

#endregion


namespace ValleLia
{

  #region Class 'RibbonViewerHomeConfirmationPanel' 

  /// <summary>
  /// Panel with a single small button, with LargeImage and Vertical both left unset, bound to the
  /// measure command.
  /// </summary>
  public class RibbonViewerHomeConfirmationPanel : System.Windows.Forms.UserControl, ValleLia.Forms.IRibbonItemPanel
  {
    private ValleLia.Forms.Controls.CommandButton commandButtonMeasure;
    
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Same success-flag constructor: if setup throws, the finally block disposes the control.
    /// </summary>
    public RibbonViewerHomeConfirmationPanel()
    {
      bool disposing = false;
      try
      {
        InitializeComponent();

        Application.DpiHelper.SetupDefaultFont(this);
        // Set after ApplyResources, so this caption overrides the resource value.
        this.Text = "図面の確認";
        disposing = true;
      }
      finally
      {
        if (!disposing)
        {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Disposes the container only when it is non-null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining|MethodImplOptions.NoOptimization)] private void DisposeComponents()
    {

      if (components != null)
      {
        components.Dispose();
      }
      GC.KeepAlive(this);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
      System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof (RibbonViewerHomeConfirmationPanel));
      commandButtonMeasure=new ValleLia.Forms.Controls.CommandButton();
      SuspendLayout();
      // 
      // commandButtonMeasure
      // 
      resources.ApplyResources(commandButtonMeasure, "commandButtonMeasure");
      // Set after ApplyResources, so the command string overrides any resource value.
      commandButtonMeasure.Command="Cmd.Drawing.Measure";
      commandButtonMeasure.Name="commandButtonMeasure";
      commandButtonMeasure.ShowImage=true;
      // 
      // RibbonViewerHomeConfirmationPanel
      // 
      resources.ApplyResources(this, "$this");
      // Scales by display resolution, the same as the other panels.
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      Controls.Add(commandButtonMeasure);
      Name="RibbonViewerHomeConfirmationPanel";
      ResumeLayout(false);
    }
    /// <summary>
    /// Unlike the other three panels, this ignores stateChanged and refreshes the measure button on
    /// every call, so a false argument still triggers an update.
    /// </summary>
    public virtual void UpdateState ([MarshalAs(UnmanagedType.U1)] bool stateChanged)
    {
      commandButtonMeasure.UpdateState();
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Empty; OnPaint paints the whole background.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Rectangle bounds=ClientRectangle;
      // Fills the client area with BackColor after the Paint event has been raised.
      ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, bounds, BackColor);
      GC.KeepAlive(this);
    }

    // Clean up any resources being used.
    [HandleProcessCorruptedStateExceptions] protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The finally block still runs base.Dispose(true) if DisposeComponents throws; the finalizer
      // path calls only base.Dispose(false).
      if (disposing)
      {
        try
        {
          DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }

  #endregion

}

#pragma warning restore 708, 3016, 0108
