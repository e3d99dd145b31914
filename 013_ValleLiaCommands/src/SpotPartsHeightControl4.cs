/*
 * Provides a height panel with a floor-height combo box and a radio pair that chooses the upstream
 * side or the other side. Heights, floor name and history pass through to the combo box, and every
 * change is relayed as PanelChanged with this control as sender. History and floor height are
 * stored under the caller's key prefix. The side choice uses one fixed parameter key:
 * AcquireParameters reads it, and UpdateParameters and each radio change write it.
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
  public class SpotPartsHeightControl4 : SpotPartsHeightControl
  {
    private System.Windows.Forms.Label label1;
    private FloorHeightComboBox comboBoxFloorHeight;
    /// <summary>
    /// Checked means the upstream side, and radioButton2 is the opposite choice.
    /// </summary>
    private System.Windows.Forms.RadioButton radioButton1;
    private System.Windows.Forms.RadioButton radioButton2;
    private System.Windows.Forms.Label label2;
    private IContainer     components;

    public SpotPartsHeightControl4(FloorHeightSetting floorsetting, SettingsProvider documentsettings)
    {
      // A throw during setup leaves initialized false, so the finally disposes the partly built
      // control before the exception escapes.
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
      // Container disposal comes first, and the finally still runs base disposal if that throws.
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
      IContainer container1 = this.components;
      if (container1 != null)
        container1.Dispose();
      GC.KeepAlive((object) this);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (SpotPartsHeightControl4));
      this.label1 = new System.Windows.Forms.Label();
      this.comboBoxFloorHeight = new FloorHeightComboBox();
      this.radioButton1 = new System.Windows.Forms.RadioButton();
      this.radioButton2 = new System.Windows.Forms.RadioButton();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.label1, "label1");
      this.label1.Name = "label1";
      componentResourceManager.ApplyResources((object) this.comboBoxFloorHeight, "comboBoxFloorHeight");
      this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
      this.comboBoxFloorHeight.SelectedChanged += new EventHandler(this.comboBoxFloorHeight_SelectedChanged);
      componentResourceManager.ApplyResources((object) this.radioButton1, "radioButton1");
      this.radioButton1.Name = "radioButton1";
      this.radioButton1.TabStop = true;
      this.radioButton1.UseVisualStyleBackColor = true;
      this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.radioButton2, "radioButton2");
      this.radioButton2.Name = "radioButton2";
      this.radioButton2.TabStop = true;
      this.radioButton2.UseVisualStyleBackColor = true;
      this.radioButton2.CheckedChanged += new EventHandler(this.radioButton2_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.label2, "label2");
      this.label2.Name = "label2";
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((System.Windows.Forms.Control) this.label2);
      this.Controls.Add((System.Windows.Forms.Control) this.radioButton2);
      this.Controls.Add((System.Windows.Forms.Control) this.radioButton1);
      this.Controls.Add((System.Windows.Forms.Control) this.label1);
      this.Controls.Add((System.Windows.Forms.Control) this.comboBoxFloorHeight);
      this.Name = "SpotPartsHeightControl4";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Reports 2, the same panel type value as SpotPartsHeightControl2.
    /// </summary>
    public override int PanelType => 2;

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

    public override SpotCreateAlignmentHeights AlignmentHeight
    {
      get => default(SpotCreateAlignmentHeights);
      set
      {
      }
    }

    public override bool IsUpstreamSide
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        // Unlike room height in SpotPartsHeightControl2, this state is read without a visibility
        // check.
        bool isUpstreamSide = this.radioButton1.Checked;
        GC.KeepAlive((object) this);
        return isUpstreamSide;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        // Setting both buttons keeps exactly one checked. Each change fires the radio handlers,
        // which write the value to Application.Parameters at once.
        this.radioButton1.Checked = value;
        this.radioButton2.Checked = !value;
        GC.KeepAlive((object) this);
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
      // Collects up to ten history entries, Height0 to Height9, under the given prefix and skips
      // missing ones. For example, with only Height1 and Height2 present the history becomes two
      // values.
      for (int index = 0; index < 10; ++index)
      {
        string heightKey = key + ".Height" + index;
        if (Application.Parameters.ContainsKey(heightKey))
          doubleList.Add(Application.Parameters.GetDouble(heightKey, 0.0));
      }
      this.SetHeightHistory(doubleList.ToArray());
      this.FloorHeight = Application.Parameters.GetDouble(key + ".FloorHeight", 0.0);
      // The side is read from a fixed key, not from key, so every instance shares it, and it
      // defaults to false when absent. If the value changes, the radio handlers write it back.
      this.IsUpstreamSide = Application.Parameters.GetBoolean("SpotPartsHeightPanel.PartsCellBase.IsUpstreamSide", false);
      GC.KeepAlive((object) this);
    }

    public override void UpdateParameters(string key)
    {
      double[] heightHistory = this.comboBoxFloorHeight.GetHeightHistory();
      for (int index = 0; index < heightHistory.Length; ++index)
        Application.Parameters.set_Double(key + ".Height" + index, heightHistory[index]);
      Application.Parameters.set_Double(key + ".FloorHeight", this.FloorHeight);
      // Writes to the same fixed key that AcquireParameters reads, whatever key is.
      Application.Parameters.set_Boolean("SpotPartsHeightPanel.PartsCellBase.IsUpstreamSide", this.IsUpstreamSide);
      GC.KeepAlive((object) this);
    }

    public override void AddHeightHistory(double floorHeight)
    {
      this.comboBoxFloorHeight.AddHeightHistory(floorHeight);
      GC.KeepAlive((object) this);
    }

    public override void AddHeightHistory()
    {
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

    private void radioButton1_CheckedChanged(object sender, EventArgs e)
    {
      // The choice is saved immediately, so it is stored even if UpdateParameters is never called.
      // A switch can run this for both buttons, raising PanelChanged and writing twice.
      this.raise_PanelChanged((object) this, e);
      Application.Parameters.set_Boolean("SpotPartsHeightPanel.PartsCellBase.IsUpstreamSide", this.IsUpstreamSide);
      GC.KeepAlive((object) this);
    }

    private void radioButton2_CheckedChanged(object sender, EventArgs e)
    {
      this.raise_PanelChanged((object) this, e);
      Application.Parameters.set_Boolean("SpotPartsHeightPanel.PartsCellBase.IsUpstreamSide", this.IsUpstreamSide);
      GC.KeepAlive((object) this);
    }
  }
}
