/*
 * Provides a height panel with a floor-height combo and an alignment combo. Height values, floor
 * name and height history pass straight through to the FloorHeightComboBox. Alignment maps combo
 * indices 0, 1 and 2 to Bottom, Center and Floor. Parameters are saved and restored under a
 * caller-supplied key prefix, and a selection change in either combo raises PanelChanged. The
 * floor setting given to the constructor reaches the combo only when SetFloorHeightSetting is
 * called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
  public class SpotPartsHeightControl1 : SpotPartsHeightControl
  {
    private FloorHeightComboBox comboBoxFloorHeight;
    private FlatComboBox comboBoxAlignment;
    private Container components = null;

    public SpotPartsHeightControl1(FloorHeightSetting floorsetting, SettingsProvider documentsettings)
    {
      bool initialized = false;
      try
      {
        // These are stored before InitializeComponent so the fields are set even though the combo
        // receives floorSetting only later.
        this.floorSetting = floorsetting;
        this.documentSettings = documentsettings;
        this.InitializeComponent();
        Application.DpiHelper.SetupDefaultFont(this);
        initialized = true;
      }
      finally
      {
        // The half-built control is disposed if the base setup or InitializeComponent throws.
        if (!initialized)
          base.Dispose(true);
      }
    }

    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof (SpotPartsHeightControl1));
      this.comboBoxFloorHeight = new global::ValleLia.Forms.Controls.FloorHeightComboBox();
      this.comboBoxAlignment = new global::ValleLia.Forms.Controls.FlatComboBox();
      this.SuspendLayout();
      //
      // comboBoxFloorHeight
      //
      resources.ApplyResources((object) this.comboBoxFloorHeight, "comboBoxFloorHeight");
      this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
      this.comboBoxFloorHeight.SelectedChanged += new global::System.EventHandler(this.comboBoxFloorHeight_SelectedChanged);
      //
      // comboBoxAlignment
      //
      resources.ApplyResources((object) this.comboBoxAlignment, "comboBoxAlignment");
      this.comboBoxAlignment.ItemImageKeyArray = new string[] {};
      this.comboBoxAlignment.ItemWidth = 70;
      this.comboBoxAlignment.Name = "comboBoxAlignment";
      this.comboBoxAlignment.Selected = 2;
      this.comboBoxAlignment.SelectedChanged += new global::System.EventHandler(this.comboBoxAlignment_SelectedChanged);
      //
      // SpotPartsHeightControl1
      //
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.comboBoxFloorHeight);
      this.Controls.Add(this.comboBoxAlignment);
      this.Name = "SpotPartsHeightControl1";
      this.ResumeLayout(false);
    }

    public override int PanelType
    {
      get
      {
        // One identifies this panel type, while the base returns zero.
        return 1;
      }
    }

    public override double BaseHeight
    {
      get
      {
        return this.comboBoxFloorHeight.BaseHeight;
      }
      set
      {
        this.comboBoxFloorHeight.BaseHeight = value;
      }
    }

    public override double FloorHeight
    {
      get
      {
        return this.comboBoxFloorHeight.FloorHeight;
      }
      set
      {
        this.comboBoxFloorHeight.FloorHeight = value;
      }
    }

    public override string FloorName
    {
      get
      {
        return this.comboBoxFloorHeight.FloorName;
      }
      set
      {
        this.comboBoxFloorHeight.FloorName = value;
      }
    }

    public override SpotCreateAlignmentHeights AlignmentHeight
    {
      get
      {
        SpotCreateAlignmentHeights createAlignmentHeights = SpotCreateAlignmentHeights.Unspecified;
        // Any index outside 0 to 2, such as -1 when nothing is selected, yields Unspecified.
        switch (this.comboBoxAlignment.Selected)
        {
          case 0:
            return SpotCreateAlignmentHeights.Bottom;
          case 1:
            return SpotCreateAlignmentHeights.Center;
          case 2:
            return SpotCreateAlignmentHeights.Floor;
          default:
            return createAlignmentHeights;
        }
      }
      set
      {
        // Unspecified or any unlisted value leaves the current selection unchanged.
        switch (value)
        {
          case SpotCreateAlignmentHeights.Bottom:
            this.comboBoxAlignment.Selected = 0;
            break;
          case SpotCreateAlignmentHeights.Floor:
            this.comboBoxAlignment.Selected = 2;
            break;
          case SpotCreateAlignmentHeights.Center:
            this.comboBoxAlignment.Selected = 1;
            break;
        }
      }
    }

    public override void SetFloorHeightSetting()
    {
      this.comboBoxFloorHeight.SetFloorHeightSetting(this.floorSetting);
    }

    public override void AcquireParameters(string key)
    {
      System.Collections.Generic.List<double> list = new System.Collections.Generic.List<double>();
      // Up to ten entries are read, key.Height0 through key.Height9. Missing indexes are skipped,
      // so the list closes up: if only Height0 and Height3 exist, the history becomes a
      // two-element array.
      for (int index = 0; index < 10; ++index)
      {
        if (Application.Parameters.ContainsKey(key + ".Height" + (object) index))
          list.Add(Application.Parameters.GetDouble(key + ".Height" + (object) index, 0.0));
      }
      this.SetHeightHistory(list.ToArray());
      // Floor height defaults to 0.0. Alignment defaults to index 2, which is Floor and matches
      // the designer's initial selection.
      this.FloorHeight = Application.Parameters.GetDouble(key + ".FloorHeight", 0.0);
      // The stored integer is applied without a range check, and an out-of-range index later reads
      // back as Unspecified.
      this.comboBoxAlignment.Selected = Application.Parameters.GetInt32(key + ".Alignment", 2);
    }

    public override void UpdateParameters(string key)
    {
      double[] heightHistory = this.comboBoxFloorHeight.GetHeightHistory();
      // One entry is written per history item, and stored indexes at or beyond the current length
      // are left as they were. Only the first ten are read back by AcquireParameters.
      if (0 < heightHistory.Length)
      {
        int index = 0;
        do
        {
          double height = heightHistory[index];
          Application.Parameters.set_Double(key + ".Height" + index, height);
          ++index;
        }
        while (index < heightHistory.Length);
      }
      Application.Parameters.set_Double(key + ".FloorHeight", this.FloorHeight);
      Application.Parameters.set_Int32(key + ".Alignment", this.comboBoxAlignment.Selected);
    }

    public override void AddHeightHistory(double floorHeight)
    {
      this.comboBoxFloorHeight.AddHeightHistory(floorHeight);
    }

    public override void AddHeightHistory()
    {
      // Records the floor height currently shown in the combo.
      this.comboBoxFloorHeight.AddHeightHistory(this.comboBoxFloorHeight.FloorHeight);
    }

    public override double[] GetHeightHistory()
    {
      return this.comboBoxFloorHeight.GetHeightHistory();
    }

    public override void SetHeightHistory(double[] heighArr)
    {
      this.comboBoxFloorHeight.SetHeightHistory(heighArr);
    }

    private void comboBoxFloorHeight_SelectedChanged(object sender, EventArgs e)
    {
      // Both combo handlers forward with the panel as sender and pass on the original event
      // arguments.
      this.raise_PanelChanged((object) this, e);
    }

    private void comboBoxAlignment_SelectedChanged(object sender, EventArgs e)
    {
      this.raise_PanelChanged((object) this, e);
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Managed components are disposed only when disposing is true. The finally block makes the
      // base cleanup run either way.
      if (!disposing)
      {
        base.Dispose(false);
      }
      else
      {
        try
        {
          if (this.components != null)
            this.components.Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      }
    }
  }
}
