/*
 * Provides a height panel that combines a floor-height combo box with an optional room-height
 * mode. A radio pair chooses between floor height and room height, a two-item combo box chooses
 * ceiling or the other item, and a numeric text box holds the offset. Height, base height, floor
 * name and history all pass straight through to the floor combo box. SetEnable keeps the two modes
 * exclusive, and every child change is relayed as PanelChanged with this control as sender.
 * AcquireParameters and UpdateParameters save and restore the state in Application.Parameters
 * under keys built from the given prefix.
 */
using System;
using System.Collections;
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
  public class SpotPartsHeightControl2 : SpotPartsHeightControl
  {
    private System.Windows.Forms.Label label1;
    private FloorHeightComboBox comboBoxFloorHeight;
    private TextBoxWithHeadline textBoxWithHeadline;
    /// <summary>
    /// Item order matters: IsCeiling treats index 0 as ceiling and index 1 as the other choice.
    /// </summary>
    private ValleLia.Forms.Controls.ComboBox comboBox;
    /// <summary>
    /// Checked means room-height mode, and radioButton2 is its complement.
    /// </summary>
    private System.Windows.Forms.RadioButton radioButton1;
    private System.Windows.Forms.RadioButton radioButton2;
    private IContainer     components;

    public SpotPartsHeightControl2(FloorHeightSetting floorsetting, SettingsProvider documentsettings)
    {
      // If InitializeComponent or the font setup throws, initialized stays false and the finally
      // block disposes the half-built control before the exception propagates.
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
      // With disposing true the container is released first, and the finally still runs base
      // disposal if that throws; the finalizer path only calls the base.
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
      // GC.KeepAlive keeps this instance reachable up to this point, so it is not finalized while
      // its members are still in use; most members below end with the same call.
      GC.KeepAlive((object)this);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (SpotPartsHeightControl2));
      this.label1 = new System.Windows.Forms.Label();
      this.comboBoxFloorHeight = new FloorHeightComboBox();
      this.textBoxWithHeadline = new TextBoxWithHeadline();
      this.comboBox = new ValleLia.Forms.Controls.ComboBox();
      this.radioButton1 = new System.Windows.Forms.RadioButton();
      this.radioButton2 = new System.Windows.Forms.RadioButton();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.label1, "label1");
      this.label1.Name = "label1";
      componentResourceManager.ApplyResources((object) this.comboBoxFloorHeight, "comboBoxFloorHeight");
      this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
      this.comboBoxFloorHeight.SelectedChanged += new EventHandler(this.comboBoxFloorHeight_SelectedChanged);
      componentResourceManager.ApplyResources((object) this.textBoxWithHeadline, "textBoxWithHeadline");
      this.textBoxWithHeadline.MaxLength = 23;
      this.textBoxWithHeadline.Name = "textBoxWithHeadline";
      this.textBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      this.textBoxWithHeadline.TextChanged += new EventHandler(this.textBoxWithHeadline_TextChanged);
      componentResourceManager.ApplyResources((object) this.comboBox, "comboBox");
      this.comboBox.BoxOnly = true;
      this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      ValleLia.Forms.Controls.ComboBox comboBox1 = this.comboBox;
      string str1 = componentResourceManager.GetString("comboBox.Items");
      ((ArrayList) comboBox1.Items).Add((object) str1);
      ValleLia.Forms.Controls.ComboBox comboBox2 = this.comboBox;
      string str2 = componentResourceManager.GetString("comboBox.Items1");
      ((ArrayList) comboBox2.Items).Add((object) str2);
      this.comboBox.MaxLength = 32766;
      this.comboBox.Name = "comboBox";
      this.comboBox.Style = ValueBoxStyle.Drawing;
      this.comboBox.SelectedIndexChanged += new EventHandler(this.comboBox_SelectedIndexChanged);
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
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((System.Windows.Forms.Control) this.radioButton2);
      this.Controls.Add((System.Windows.Forms.Control) this.radioButton1);
      this.Controls.Add((System.Windows.Forms.Control) this.comboBox);
      this.Controls.Add((System.Windows.Forms.Control) this.textBoxWithHeadline);
      this.Controls.Add((System.Windows.Forms.Control) this.label1);
      this.Controls.Add((System.Windows.Forms.Control) this.comboBoxFloorHeight);
      this.Name = "SpotPartsHeightControl2";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Reports 2, the same panel type value that SpotPartsHeightControl4 returns.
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

    /// <summary>
    /// This panel has no alignment heights: the getter returns the default value and the setter
    /// discards its input.
    /// </summary>
    public override SpotCreateAlignmentHeights AlignmentHeight
    {
      get => default(SpotCreateAlignmentHeights);
      set
      {
      }
    }

    public override bool IsRoomHeight
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        // Hidden radios read as false even if radioButton1 is still checked, so hiding the
        // room-height controls also ends room-height mode for callers.
        bool isRoomHeight = this.radioButton1.Visible && this.radioButton1.Checked;
        GC.KeepAlive((object) this);
        return isRoomHeight;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        // Setting radioButton1 to false does not check its partner by itself, so both are set to
        // keep exactly one checked.
        this.radioButton1.Checked = value;
        this.radioButton2.Checked = !value;
        GC.KeepAlive((object) this);
      }
    }

    public override bool IsCeiling
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        // Any index other than 0 yields false, including 1 and -1 for no selection.
        if (this.comboBox.SelectedIndex == 0)
        {
          GC.KeepAlive((object) this);
          return true;
        }
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        if (value)
          this.comboBox.SelectedIndex = 0;
        else
          this.comboBox.SelectedIndex = 1;
        GC.KeepAlive((object) this);
      }
    }

    public override double RoomOffsetHeight
    {
      get
      {
        double valueDouble = this.textBoxWithHeadline.ValueDouble;
        GC.KeepAlive((object) this);
        return valueDouble;
      }
      set
      {
        this.textBoxWithHeadline.ValueDouble = value;
        GC.KeepAlive((object) this);
      }
    }

    public override bool RoomHeightVisible
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        bool visible = this.radioButton1.Visible;
        GC.KeepAlive((object) this);
        return visible;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        // Clearing room-height mode before hiding leaves radioButton2 checked, so SetEnable below
        // re-enables the floor combo and disables the offset controls. For example, hiding while
        // room mode is on gives IsRoomHeight false and an enabled floor combo.
        if (!value)
          this.IsRoomHeight = false;
        this.SetEnable(this.radioButton1.Checked);
        this.radioButton1.Visible = value;
        this.radioButton2.Visible = value;
        this.comboBox.Visible = value;
        this.textBoxWithHeadline.Visible = value;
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
      // Reads at most ten history entries, Height0 to Height9, and skips missing keys, so the
      // array is compacted. With only Height0 and Height3 stored, SetHeightHistory receives two
      // values in that order.
      for (int index = 0; index < 10; ++index)
      {
        string heightKey = key + ".Height" + index;
        if (Application.Parameters.ContainsKey(heightKey))
          doubleList.Add(Application.Parameters.GetDouble(heightKey, 0.0));
      }
      this.SetHeightHistory(doubleList.ToArray());
      // When keys are absent the defaults are floor height 0, floor mode, ceiling selected and
      // offset 0. Each assignment can raise PanelChanged through the child events.
      this.FloorHeight = Application.Parameters.GetDouble(key + ".FloorHeight", 0.0);
      this.IsRoomHeight = Application.Parameters.GetBoolean(key + ".IsRoomHeight", false);
      this.IsCeiling = Application.Parameters.GetBoolean(key + ".IsCeiling", true);
      this.RoomOffsetHeight = Application.Parameters.GetDouble(key + ".RoomOffsetHeight", 0.0);
      // The enable state is applied directly here because no CheckedChanged fires when
      // IsRoomHeight keeps its value.
      this.SetEnable(this.radioButton1.Checked);
      GC.KeepAlive((object) this);
    }

    public override void UpdateParameters(string key)
    {
      double[] heightHistory = this.comboBoxFloorHeight.GetHeightHistory();
      // Indices start at 0 to match the keys that AcquireParameters reads back, and it looks only
      // at the first ten.
      for (int index = 0; index < heightHistory.Length; ++index)
        Application.Parameters.set_Double(key + ".Height" + index, heightHistory[index]);
      Application.Parameters.set_Double(key + ".FloorHeight", this.FloorHeight);
      Application.Parameters.set_Boolean(key + ".IsRoomHeight", this.IsRoomHeight);
      Application.Parameters.set_Boolean(key + ".IsCeiling", this.IsCeiling);
      Application.Parameters.set_Double(key + ".RoomOffsetHeight", this.RoomOffsetHeight);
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

    /// <summary>
    /// True enables the room-height combo and offset box and disables the floor combo; false does
    /// the reverse, so only one input path is editable.
    /// </summary>
    public void SetEnable([MarshalAs(UnmanagedType.U1)] bool enable)
    {
      this.comboBoxFloorHeight.Enabled = !enable;
      this.comboBox.Enabled = enable;
      this.textBoxWithHeadline.Enabled = enable;
      GC.KeepAlive((object) this);
    }

    private void comboBoxFloorHeight_SelectedChanged(object sender, EventArgs e)
    {
      this.raise_PanelChanged((object) this, e);
    }

    private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.raise_PanelChanged((object) this, e);
    }

    private void textBoxWithHeadline_TextChanged(object sender, EventArgs e)
    {
      this.raise_PanelChanged((object) this, e);
    }

    /// <summary>
    /// Both radio handlers read radioButton1 rather than the sender, so either event leads to the
    /// same state. A switch between the buttons can raise PanelChanged once for each button.
    /// </summary>
    private void radioButton1_CheckedChanged(object sender, EventArgs e)
    {
      this.SetEnable(this.radioButton1.Checked);
      this.raise_PanelChanged((object) this, e);
    }

    private void radioButton2_CheckedChanged(object sender, EventArgs e)
    {
      this.SetEnable(this.radioButton1.Checked);
      this.raise_PanelChanged((object) this, e);
    }
  }
}
