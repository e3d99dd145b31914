/*
 * Defines the base height panel, which a command hosts without knowing which concrete panel it
 * has. Every virtual member here is a no-op or returns a neutral value (0, 0.0, "", false,
 * Unspecified or null), so a derived panel overrides only what it supports. The protected
 * floorSetting and documentSettings fields are left for derived constructors to fill. Derived
 * panels report edits through raise_PanelChanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	public class SpotPartsHeightControl : UserControl
	{
    /// <summary>
    /// SpotPartsHeightControl1's constructor assigns both of these fields.
    /// </summary>
    protected FloorHeightSetting floorSetting;
    protected SettingsProvider documentSettings;

    /// <summary>
    /// Zero marks the base panel, and SpotPartsHeightControl1 returns 1.
    /// </summary>
    public virtual int PanelType
    {
      get
      {
        return 0;
      }
    }

    public virtual double BaseHeight
    {
      get
      {
        return 0.0;
      }
      // The setter discards the value, so reading it back still gives 0.0. The other no-op setters
      // here behave the same way.
      set
      {
      }
    }

    public virtual double FloorHeight
    {
      get
      {
        return 0.0;
      }
      set
      {
      }
    }

    public virtual bool IsAutoHeight
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
      }
    }

    public virtual string FloorName
    {
      get
      {
        return "";
      }
      set
      {
      }
    }

    public virtual SpotCreateAlignmentHeights AlignmentHeight
    {
      get
      {
        // Unspecified is the neutral alignment, the same value SpotPartsHeightControl1 reports for
        // an unknown combo index.
        return SpotCreateAlignmentHeights.Unspecified;
      }
      set
      {
      }
    }

    public virtual string HeightType
    {
      get
      {
        return "";
      }
      set
      {
      }
    }

    public virtual bool IsRoomHeight
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
      }
    }

    public virtual bool IsCeiling
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
      }
    }

    public virtual double RoomOffsetHeight
    {
      get
      {
        return 0.0;
      }
      set
      {
      }
    }

    public virtual bool RoomHeightVisible
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
      }
    }

    public virtual bool IsUpstreamSide
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
      }
    }

    public event EventHandler PanelChanged;

    protected void raise_PanelChanged(object value0, EventArgs value1)
    {
      // This uses the same copy-then-check pattern as the other panel's event raiser, so a
      // concurrent unsubscribe cannot cause a null call.
      EventHandler eventHandler = this.PanelChanged;
      if (eventHandler == null)
        return;
      eventHandler(value0, value1);
    }

    public virtual void SetFloorHeightSetting()
    {
    }

    /// <summary>
    /// In derived panels, key is the prefix for every parameter name that is read or written.
    /// </summary>
    public virtual void AcquireParameters(string key)
    {
    }

    public virtual void UpdateParameters(string key)
    {
    }

    public virtual void AddHeightHistory(double floorHeight)
    {
    }

    public virtual void AddHeightHistory()
    {
    }

    public virtual double[] GetHeightHistory()
    {
      // The base returns null rather than an empty array.
      return (double[]) null;
    }

    public virtual void SetHeightHistory(double[] heighArr)
    {
    }
  }
}
