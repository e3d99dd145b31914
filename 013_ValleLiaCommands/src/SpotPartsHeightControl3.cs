/*
 * Provides a height panel where a check box switches between automatic height and a manual floor
 * height picked in a floor-height combo box. A checked box means manual height, and
 * checkBoxHeight_CheckedChanged enables the combo only in that state while relaying PanelChanged.
 * Height values, floor name and history pass straight through to the combo box. AcquireParameters
 * and UpdateParameters save and restore the history, floor height and auto flag under keys built
 * from the given prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
  public class SpotPartsHeightControl3 : SpotPartsHeightControl
  {
    /// <summary>
    /// Checked means a manual height; IsAutoHeight is its inverse.
    /// </summary>
    private System.Windows.Forms.CheckBox checkBoxHeight;
    private FloorHeightComboBox comboBoxFloorHeight;
    private System.ComponentModel.Container components;

    public SpotPartsHeightControl3(FloorHeightSetting floorsetting, SettingsProvider documentsettings)
    {
      // A throw during setup leaves initialized false, so the partly built control is disposed
      // before the exception escapes.
      bool initialized = false;
      try
      {
        this.floorSetting     = floorsetting;
        this.documentSettings = documentsettings;
        this.InitializeComponent();
        Application.DpiHelper.SetupDefaultFont((System.Windows.Forms.ContainerControl)this);
        initialized = true;
      }
      finally
      {
        if (!initialized)
          base.Dispose(true);
      }
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The finally block still disposes the base if container disposal throws.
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

    private void DisposeComponents()
    {
      System.ComponentModel.Container container1 = this.components;
      if (container1 != null)
        container1.Dispose();
      GC.KeepAlive((object) this);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (SpotPartsHeightControl3));
      this.checkBoxHeight = new System.Windows.Forms.CheckBox();
      this.comboBoxFloorHeight = new FloorHeightComboBox();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.checkBoxHeight, "checkBoxHeight");
      this.checkBoxHeight.Name = "checkBoxHeight";
      this.checkBoxHeight.UseVisualStyleBackColor = true;
      this.checkBoxHeight.CheckedChanged += new System.EventHandler(this.checkBoxHeight_CheckedChanged);
      this.comboBoxFloorHeight.BaseHeight = 0.0;
      this.comboBoxFloorHeight.FloorHeight = 0.0;
      this.comboBoxFloorHeight.FloorName = "";
      componentResourceManager.ApplyResources((object) this.comboBoxFloorHeight, "comboBoxFloorHeight");
      this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
      this.comboBoxFloorHeight.SelectedChanged += new System.EventHandler(this.comboBoxFloorHeight_SelectedChanged);
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((System.Windows.Forms.Control) this.checkBoxHeight);
      this.Controls.Add((System.Windows.Forms.Control) this.comboBoxFloorHeight);
      this.Name = "SpotPartsHeightControl3";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Reports 3, a value no other panel here uses.
    /// </summary>
    public override int PanelType => 3;

    public override bool IsAutoHeight
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        // Auto height is the unchecked state. For example, a cleared box gives true and leaves the
        // floor combo disabled.
        bool isAutoHeight = !this.checkBoxHeight.Checked;
        GC.KeepAlive((object) this);
        return isAutoHeight;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        this.checkBoxHeight.Checked = !value;
        // The handler is called directly so the combo's enabled state and PanelChanged follow even
        // when Checked did not change and no event fired. When Checked does change, the event also
        // runs the handler, so PanelChanged can be raised twice.
        this.checkBoxHeight_CheckedChanged((object) this, (EventArgs) null);
      }
    }

    public override double BaseHeight
    {
      get
      {
        double baseHeight = this.comboBoxFloorHeight.BaseHeight;
        GC.KeepAlive((object) this);
        return baseHeight;
      }
      set
      {
        this.comboBoxFloorHeight.BaseHeight = value;
        GC.KeepAlive((object) this);
      }
    }

    public override double FloorHeight
    {
      get
      {
        double floorHeight = this.comboBoxFloorHeight.FloorHeight;
        GC.KeepAlive((object) this);
        return floorHeight;
      }
      set
      {
        this.comboBoxFloorHeight.FloorHeight = value;
        GC.KeepAlive((object) this);
      }
    }

    public override string FloorName
    {
      get
      {
        string floorName = this.comboBoxFloorHeight.FloorName;
        GC.KeepAlive((object) this);
        return floorName;
      }
      set
      {
        this.comboBoxFloorHeight.FloorName = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Alignment heights are ignored here: reads give the default value and writes are dropped.
    /// </summary>
    public override SpotCreateAlignmentHeights AlignmentHeight
    {
      get => default(SpotCreateAlignmentHeights);
      set
      {
      }
    }

    public override void SetFloorHeightSetting()
    {
      this.comboBoxFloorHeight.SetFloorHeightSetting(this.floorSetting);
      GC.KeepAlive((object) this);
    }

    public override void AcquireParameters(string key)
    {
      List<double> doubleList = new List<double>();
      // Gathers up to ten stored history values, Height0 through Height9. Missing keys are skipped
      // rather than filled, so the list holds only the values that exist.
      for (int index = 0; index < 10; ++index)
      {
        string heightKey = key + ".Height" + index;
        if (Application.Parameters.ContainsKey(heightKey))
          doubleList.Add(Application.Parameters.GetDouble(heightKey, 0.0));
      }
      this.SetHeightHistory(doubleList.ToArray());
      this.FloorHeight = Application.Parameters.GetDouble(key + ".FloorHeight", 0.0);
      // Auto height is the default when no value is stored. The handler call after it repeats the
      // sync that the IsAutoHeight setter already performs.
      this.IsAutoHeight = Application.Parameters.GetBoolean(key + ".IsAutoHeight", true);
      this.checkBoxHeight_CheckedChanged((object) this, (EventArgs) null);
    }

    public override void UpdateParameters(string key)
    {
      double[] heightHistory = this.comboBoxFloorHeight.GetHeightHistory();
      for (int index = 0; index < heightHistory.Length; ++index)
        Application.Parameters.set_Double(key + ".Height" + index, heightHistory[index]);
      Application.Parameters.set_Double(key + ".FloorHeight", this.FloorHeight);
      Application.Parameters.set_Boolean(key + ".IsAutoHeight", this.IsAutoHeight);
      GC.KeepAlive((object) this);
    }

    public override void AddHeightHistory(double floorHeight)
    {
      this.comboBoxFloorHeight.AddHeightHistory(floorHeight);
      GC.KeepAlive((object) this);
    }

    public override void AddHeightHistory()
    {
      // Only a manual height is recorded, so auto mode never adds the combo's current value to the
      // history.
      if (!this.IsAutoHeight)
        this.comboBoxFloorHeight.AddHeightHistory(this.comboBoxFloorHeight.FloorHeight);
      GC.KeepAlive((object) this);
    }

    public override double[] GetHeightHistory()
    {
      double[] heightHistory = this.comboBoxFloorHeight.GetHeightHistory();
      GC.KeepAlive((object) this);
      return heightHistory;
    }

    public override void SetHeightHistory(double[] heighArr)
    {
      this.comboBoxFloorHeight.SetHeightHistory(heighArr);
      GC.KeepAlive((object) this);
    }

    private void comboBoxFloorHeight_SelectedChanged(object sender, EventArgs e)
    {
      this.raise_PanelChanged((object) this, e);
    }

    private void checkBoxHeight_CheckedChanged(object sender, EventArgs e)
    {
      // The combo is editable only while the box is checked, which is manual height.
      this.comboBoxFloorHeight.Enabled = this.checkBoxHeight.Checked;
      this.raise_PanelChanged((object) this, e);
    }
  }
}
