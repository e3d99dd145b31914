/*
 * Holds a chamber-type duct part's sizes, insulation, connection count, notch and display flags in
 * numbered slots of the inherited Data list, and builds text and export data from them. Every
 * setter returns early when the value is unchanged, and otherwise calls Backup before it writes.
 * The width, height and depth setters first check the new size against the connectable box unless
 * the part is a design symbol. For metal duct boxes and metal chambers they then clamp the two
 * notch sizes, S1Size and S2Size, to the new limits. The static CEQ helpers map exported shape
 * data onto duct parameters, and MeasureMove turns a measured change back into a size.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  [Serializable]
  public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, ValleLia.Entities.IModifyOnAxis
  {
    public const double BoxMinimumSize = 1d;

    /// <summary>
    /// Display flag kept in a field rather than in a Data slot; only SinglePlaneDisp reads or
    /// writes it.
    /// </summary>
    private bool singlePlaneDisp;
    /// <summary>
    /// Created in the constructor so the SymbolRatioByViewScale setter can call Equals and Copy on
    /// it without a null check.
    /// </summary>
    private SymbolRatioByViewScale symbolRatioByViewScale;
    /// <summary>
    /// Stays null until the H setter first runs; the getter hands out a fresh default instance
    /// while it is null and does not store it.
    /// </summary>
    private SymbolRatioByViewScale symbolRatioByViewScaleH;

    /// <summary>
    /// Writes slot 0 directly, without the connectable-box check or the notch re-clamping that
    /// WidthSize does.
    /// </summary>
    public double NoCheckWidthSize
    {
      set
      {
        if (this.WidthSize != value)
        {
          this.Backup();
          this.set_Data(0, (object) value);
        }
      }
    }

    /// <summary>
    /// Writes slot 1 directly, without the connectable-box check or the notch re-clamping that
    /// HeightSize does.
    /// </summary>
    public double NoCheckHeightSize
    {
      set
      {
        if (this.HeightSize != value)
        {
          this.Backup();
          this.set_Data(1, (object) value);
        }
      }
    }

    /// <summary>
    /// Writes slot 2 directly, without the connectable-box check or the S2 re-clamping that
    /// DepthSize does.
    /// </summary>
    public double NoCheckDepthSize
    {
      set
      {
        if (this.DepthSize != value)
        {
          this.Backup();
          this.set_Data(2, (object) value);
        }
      }
    }

    public bool SinglePlaneDisp
    {
      get
      {
        return this.singlePlaneDisp;
      }
      set
      {
        if (this.singlePlaneDisp != value)
        {
          this.Backup();
          this.singlePlaneDisp = value;
        }
      }
    }

    /// <summary>
    /// The setter copies the given values into the existing instance rather than replacing the
    /// reference, so callers holding the getter's result see later changes.
    /// </summary>
    public virtual SymbolRatioByViewScale SymbolRatioByViewScale
    {
      get
      {
        return this.symbolRatioByViewScale;
      }
      set
      {
        // GC.KeepAlive only keeps this object reachable up to this point and does not affect the
        // result.
        if (this.symbolRatioByViewScale.Equals((object) value))
        {
          GC.KeepAlive((object) this);
        }
        else
        {
          this.Backup();
          this.symbolRatioByViewScale.Copy(value);
          GC.KeepAlive((object) this);
        }
      }
    }

    /// <summary>
    /// Alias of SymbolRatioByViewScale, so the width ratio and the general ratio are the same
    /// object.
    /// </summary>
    public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW
    {
      get
      {
        return this.SymbolRatioByViewScale;
      }
      set
      {
        this.SymbolRatioByViewScale = value;
      }
    }

    public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH
    {
      get
      {
        if (this.symbolRatioByViewScaleH != null)
          return this.symbolRatioByViewScaleH;
        return new SymbolRatioByViewScale();
      }
      set
      {
        if (this.symbolRatioByViewScaleH != null && this.symbolRatioByViewScaleH.Equals((object) value))
        {
          GC.KeepAlive((object) this);
        }
        else
        {
          this.Backup();
          // Created here on the first differing assignment, then filled by Copy like the general
          // ratio.
          if (this.symbolRatioByViewScaleH == null)
            this.symbolRatioByViewScaleH = new SymbolRatioByViewScale();
          this.symbolRatioByViewScaleH.Copy(value);
          GC.KeepAlive((object) this);
        }
      }
    }

    public double WidthSize
    {
      get
      {
        return (double) this.get_Data(0);
      }
      set
      {
        if (this.WidthSize != value)
        {
          // Design symbols skip the box check and take the value as given.
          if (!this.IsDesignSymbol())
          {
            ValleLia.Math.Box connectableBox = this.GetConnectableBox();
            connectableBox.Width = value;
            ValleLia.Math.Point xvector = base.Vector;
            // When CanBoxParameterChange rejects the change and has adjusted the box width away
            // from the request, the adjusted width is stored instead. For example, a request of
            // 800 adjusted to 750 stores 750.
            if (!this.CanBoxParameterChange(true, xvector, ref connectableBox) && !ValleLia.Math.Calc.IsNearValue(connectableBox.Width, value))
              value = connectableBox.Width;
          }
          this.Backup();
          this.set_Data(0, (object) value);
          // A width change moves both notch limits, so S1 (slot 14) and S2 (slot 15) are lowered
          // to their limit minus 1 and are never raised. With a limit of 200, an S1 of 250 becomes
          // 199.
          if (this.IsMetalDuctBox() || this.IsMetalChamber())
          {
            double s1Limit = this.GetMaxNotchSize_BoxChamberWithNotch(true) - 1.0;
            this.set_Data(14, (object) System.Math.Min(this.S1Size, s1Limit));
            double maxNotchSizeBoxChamberWithNotch = this.GetMaxNotchSize_BoxChamberWithNotch(false);
            double val2 = maxNotchSizeBoxChamberWithNotch - 1.0;
            this.set_Data(15, (object) System.Math.Min(this.S2Size, val2));
          }
          GC.KeepAlive((object) this);
        }
      }
    }

    public double HeightSize
    {
      get
      {
        return (double) this.get_Data(1);
      }
      set
      {
        if (this.HeightSize != value)
        {
          if (!this.IsDesignSymbol())
          {
            ValleLia.Math.Box connectableBox = this.GetConnectableBox();
            connectableBox.Height = value;
            ValleLia.Math.Point yvector = base.YVector;
            // Same check as the width, run along YVector against the box height.
            if (!this.CanBoxParameterChange(true, yvector, ref connectableBox) && !ValleLia.Math.Calc.IsNearValue(connectableBox.Height, value))
              value = connectableBox.Height;
          }
          this.Backup();
          this.set_Data(1, (object) value);
          if (this.IsMetalDuctBox() || this.IsMetalChamber())
          {
            double s1Limit = this.GetMaxNotchSize_BoxChamberWithNotch(true) - 1.0;
            this.set_Data(14, (object) System.Math.Min(this.S1Size, s1Limit));
            double maxNotchSizeBoxChamberWithNotch = this.GetMaxNotchSize_BoxChamberWithNotch(false);
            double val2 = maxNotchSizeBoxChamberWithNotch - 1.0;
            this.set_Data(15, (object) System.Math.Min(this.S2Size, val2));
          }
          GC.KeepAlive((object) this);
        }
      }
    }

    public double DepthSize
    {
      get
      {
        return (double) this.get_Data(2);
      }
      set
      {
        if (this.DepthSize != value)
        {
          if (!this.IsDesignSymbol())
          {
            ValleLia.Math.Box connectableBox = this.GetConnectableBox();
            connectableBox.Depth = value;
            ValleLia.Math.Point normal = base.Normal;
            // The depth check passes false as the first argument, where width and height pass
            // true, and runs along the normal.
            if (!this.CanBoxParameterChange(false, normal, ref connectableBox) && !ValleLia.Math.Calc.IsNearValue(connectableBox.Depth, value))
              value = connectableBox.Depth;
          }
          this.Backup();
          this.set_Data(2, (object) value);
          // Only S2 is re-clamped here, since the depth setter recomputes only the S2 limit.
          if (this.IsMetalDuctBox() || this.IsMetalChamber())
          {
            double maxNotchSizeBoxChamberWithNotch = this.GetMaxNotchSize_BoxChamberWithNotch(false);
            double val2 = maxNotchSizeBoxChamberWithNotch - 1.0;
            this.set_Data(15, (object) System.Math.Min(this.S2Size, val2));
          }
          GC.KeepAlive((object) this);
        }
      }
    }

    public bool InsulationType
    {
      get
      {
        // Newer data stores an InsulationTypes enum in slot 9, where Outside reads as true. Older
        // data stores a bool in slot 4, and data too short for either reads as false (inside).
        if (this.Data != null && !this.IsOldInsulationType())
          return (Chamber.InsulationTypes) this.get_Data(9) == Chamber.InsulationTypes.Outside;
        if (this.Data != null && this.Data.Count > 4)
        {
          GC.KeepAlive((object) this);
          return (bool) this.get_Data(4);
        }
        return false;
      }
      set
      {
        if (this.InsulationType != value)
        {
          this.Backup();
          // Old-format data may stop before slot 9, so it is padded with the initialize-data
          // defaults from its current length up to the full default length before slot 9 is
          // written.
          if (this.IsOldInsulationType())
          {
            List<object> initializeData = this.GetInitializeData();
            int count = this.Data.Count;
            if (count < initializeData.Count)
            {
              do
              {
                this.Data.Add(initializeData[count]);
                ++count;
              }
              while (count < initializeData.Count);
            }
          }
          // true maps to Outside and false to Inside, matching the getter.
          Chamber.InsulationTypes insulationTypes = !value ? Chamber.InsulationTypes.Inside : Chamber.InsulationTypes.Outside;
          this.set_Data(9, (object) insulationTypes);
        }
      }
    }

    public int ConnectCount
    {
      get
      {
        int count = 1;
        // A missing slot 6 reads as 1. A stored value is clamped to 1..100, so 0 reads as 1 and
        // 150 reads as 100.
        if (this.Data != null && this.Data.Count > 6)
        {
          count = (int) this.get_Data(6);
          if (count < 1)
            count = 1;
          else
            count = count <= 100 ? count : 100;
        }
        return count;
      }
      set
      {
        // Only refrigerant headers keep the given value as is, split controllers also keep it, and
        // every other kind is forced to 1.
        if (!this.IsRefrigerantHeader())
          value = !this.IsSplitController() ? 1 : value;
        if (this.ConnectCount != value)
        {
          // The clamp runs after the equality test, so the stored value is always within 1..100.
          if (value < 1)
            value = 1;
          else
            value = value <= 100 ? value : 100;
          this.Backup();
          this.set_Data(6, (object) value);
        }
      }
    }

    public bool IsNotch
    {
      get
      {
        // A notch counts only on metal duct boxes and metal chambers, and only when the notch type
        // is not 0.
        return (this.IsMetalDuctBox() || this.IsMetalChamber()) && this.NotchType != 0;
      }
    }

    public int NotchType
    {
      get
      {
        int notchType;
        // Data too short to hold slot 12 reads as notch type 0, meaning no notch.
        if (this.data.Count > 12)
          notchType = (int) this.get_Data(12);
        else
          notchType = 0;
        return notchType;
      }
      set
      {
        if (this.NotchType != value)
        {
          this.Backup();
          this.set_Data(12, (object) value);
          // The notch limits depend on the notch type, so S1 and S2 are lowered to their new
          // limits minus 1 right after the type is stored.
          double s1Limit = this.GetMaxNotchSize_BoxChamberWithNotch(true) - 1.0;
          this.set_Data(14, (object) System.Math.Min(this.S1Size, s1Limit));
          double maxNotchSizeBoxChamberWithNotch = this.GetMaxNotchSize_BoxChamberWithNotch(false);
          double s2Limit = maxNotchSizeBoxChamberWithNotch - 1.0;
          this.set_Data(15, (object) System.Math.Min(this.S2Size, s2Limit));
          GC.KeepAlive((object) this);
        }
      }
    }

    public int NotchDirection
    {
      get
      {
        int notchDirection;
        if (this.data.Count > 13)
          notchDirection = (int) this.get_Data(13);
        else
          notchDirection = 0;
        return notchDirection;
      }
      set
      {
        if (this.NotchDirection != value)
        {
          this.Backup();
          this.set_Data(13, (object) value);
        }
      }
    }

    public double S1Size
    {
      get
      {
        double s1Size;
        // Missing slot 14 reads as 0.
        if (this.data.Count > 14)
          s1Size = (double) this.get_Data(14);
        else
          s1Size = 0.0;
        return s1Size;
      }
      set
      {
        if (this.S1Size != value)
        {
          double maxNotchSizeBoxChamberWithNotch = this.GetMaxNotchSize_BoxChamberWithNotch(true);
          double s1Limit = maxNotchSizeBoxChamberWithNotch - 1.0;
          // Clamped to between 0.1 and the limit minus 1. With a limit of 300, 500 becomes 299 and
          // 0 becomes 0.1. If the limit minus 1 is below 0.1, 0.1 wins.
          value = System.Math.Max(0.1, System.Math.Min(value, s1Limit));
          this.Backup();
          this.set_Data(14, (object) value);
        }
      }
    }

    public double S2Size
    {
      get
      {
        double s2Size;
        if (this.data.Count > 15)
          s2Size = (double) this.get_Data(15);
        else
          s2Size = 0.0;
        return s2Size;
      }
      set
      {
        if (this.S2Size != value)
        {
          double maxNotchSizeBoxChamberWithNotch = this.GetMaxNotchSize_BoxChamberWithNotch(false);
          double s2Limit = maxNotchSizeBoxChamberWithNotch - 1.0;
          // Same clamp as S1Size, using the limit for the second notch size.
          value = System.Math.Max(0.1, System.Math.Min(value, s2Limit));
          this.Backup();
          this.set_Data(15, (object) value);
        }
      }
    }

    public string OldFormatedSize
    {
      get
      {
        // Design symbols show their symbol name instead of a size.
        if (this.IsDesignSymbol())
          return this.DesignSymbolName;
        string formatedSize = "";
        // The purpose code prefix is not used for refrigerant headers, BS units or split
        // controllers.
        if (!this.IsRefrigerantHeader() && !this.IsBsUnit() && !this.IsSplitController())
        {
          Purpose purpose = this.GetPurpose();
          if (purpose != null)
            formatedSize = purpose.GetNoteTextCode();
        }
        // This older text puts height before width. Duct boxes drop the purpose prefix, and any
        // other kind falls back to FormatedSize.
        if (this.IsDuctBox())
          formatedSize = this.PartsItemName + " " + this.HeightSize + "×" + this.WidthSize + "×" + this.DepthSize + "H";
        else if (this.IsConnectingDuct() || this.IsChamber())
          formatedSize = formatedSize + this.PartsItemName + " " + this.HeightSize + "×" + this.WidthSize + "×" + this.DepthSize + "H";
        else
          formatedSize = this.FormatedSize;
        return formatedSize;
      }
    }

    public string FormatedSize
    {
      get
      {
        if (this.IsDesignSymbol())
          return this.DesignSymbolName;
        string str;
        // Duct boxes, connecting ducts and chambers print width × height × depth, while other
        // kinds print height × width. The depth is always last with an H suffix.
        if (this.IsDuctBox())
          str = this.PartsItemName + " " + this.WidthSize + "×" + this.HeightSize + "×" + this.DepthSize + "H";
        else if (this.IsElBox())
        {
          string empty = string.Empty;
          PartsItem partsItem = this.GetPartsItem();
          // The name comes from the parts item's property data under that key, or stays empty when
          // there is no parts item.
          if (partsItem != null)
            empty = partsItem.PropertyDatasReferrer.GetValue("名称", empty);
          str = empty + " " + this.HeightSize + "×" + this.WidthSize + "×" + this.DepthSize + "H";
        }
        else if (!this.IsBsUnit() && !this.IsSplitController())
        {
          // Refrigerant headers print the connection count followed by its translated unit text,
          // not dimensions.
          if (this.IsRefrigerantHeader())
            str = this.PartsItemName + " " + this.ConnectCount.ToString() + this.ConnectCountUnit;
          else
          {
            string purposeText = "";
            Purpose purpose = this.GetPurpose();
            if (purpose != null)
              purposeText = purpose.GetNoteTextCode();
            if (this.IsConnectingDuct() || this.IsChamber())
              str = purposeText + this.PartsItemName + " " + this.WidthSize + "×" + this.HeightSize + "×" + this.DepthSize + "H";
            else
              str = purposeText + this.PartsItemName + " " + this.HeightSize + "×" + this.WidthSize + "×" + this.DepthSize + "H";
          }
        }
        else
          str = this.UnitName;
        GC.KeepAlive((object) this);
        return str;
      }
    }

    public string UnitName
    {
      get
      {
        string str = (string) null;
        // An absent or empty slot 7 falls back to PartsItemName, so the getter returns null or
        // empty only if PartsItemName does.
        if (this.Data != null && this.Data.Count > 7)
          str = (string) this.get_Data(7);
        if (string.IsNullOrEmpty(str))
          str = this.PartsItemName;
        return str;
      }
      set
      {
        if (this.UnitName == value)
        {
          GC.KeepAlive((object) this);
        }
        else
        {
          this.Backup();
          this.set_Data(7, (object) value);
        }
      }
    }

    public double WidthSize2
    {
      get
      {
        return (double) this.get_Data(10);
      }
      set
      {
        if (this.WidthSize2 != value)
        {
          this.Backup();
          this.set_Data(10, (object) value);
        }
      }
    }

    public string PartsSubSetCode
    {
      get
      {
        // Duct boxes and electric boxes share the code "BOX"; BS units and split controllers use
        // their unit name.
        if (this.IsDuctBox() || this.IsElBox())
          return "BOX";
        return this.IsBsUnit() || this.IsSplitController() ? this.UnitName : this.PartsItemName;
      }
    }

    public override Point CenterLinePoint
    {
      get
      {
        return this.GetCenterPoint();
      }
    }

    public bool HidePlaneSingle
    {
      get
      {
        // A missing or null slot 8 reads as false.
        if (this.Data != null && this.Data.Count > 8 && this.get_Data(8) != null)
          return (bool) this.get_Data(8);
        return false;
      }
      set
      {
        if (this.HidePlaneSingle != value)
        {
          this.Backup();
          List<object> initializeData = this.GetInitializeData();
          // Pads the list with defaults up to slot 8 and then writes the list entry directly
          // rather than through set_Data.
          while (this.data.Count <= 8)
            this.data.Add(initializeData[this.data.Count]);
          this.data[8] = (object) value;
          GC.KeepAlive((object) this);
        }
      }
    }

    public bool DivideSimulation
    {
      get
      {
        if (this.data.Count > 11)
        {
          GC.KeepAlive((object) this);
          return (bool) this.get_Data(11);
        }
        return false;
      }
      set
      {
        if (this.DivideSimulation != value)
        {
          this.Backup();
          // Written through set_DataOnly, unlike the other slots, which use set_Data.
          this.set_DataOnly(11, (object) value);
        }
      }
    }

    public string ConnectCountUnit
    {
      get
      {
        return this.GetPartsIDLanguageTranslateText("Facility.Chamber.RefrigerantHeader.ConnectCountUnit");
      }
    }

    private string GetStaticPressureShapeKey()
    {
      // Kinds other than duct box, chamber and connecting duct get an empty key.
      if (!this.IsDuctBox() && !this.IsChamber() && !this.IsConnectingDuct())
        return "";
      string EntityTypes;
      if (this.IsChamber())
        EntityTypes = "Chamber";
      else if (this.IsConnectingDuct())
        EntityTypes = "ConnectingDuct";
      else
        EntityTypes = "Box";
      // Adds the inside-insulation suffix only when insulation is on, the thickness is above 0 and
      // the type is inside. For example, an insulated chamber lined inside gives
      // "Chamber_Insulation_Inside".
      if (0.0 < this.InsulationThickness && this.IsInsulation && !this.InsulationType)
        EntityTypes += "_Insulation_Inside";
      GC.KeepAlive((object) this);
      return EntityTypes;
    }

    public bool IsStaticPressureSilentBoxNoSudden()
    {
      double coefficient = 0.0;
      // Looks up the pressure-loss table for the shape key; the coefficient it returns by ref is
      // not used here.
      PressureLossCoefficientTable tableByShapeKey = ValleLia.Application.CalculationTables.PressureLossCoefficients.GetTableByShapeKey(this.GetStaticPressureShapeKey(), ref coefficient);
      // True only when a table is found and its name is exactly "SilentBoxNoSudden".
      int isNoSudden = tableByShapeKey == null ? 0 : (((XmlTable) tableByShapeKey).Name == "SilentBoxNoSudden" ? 1 : 0);
      GC.KeepAlive((object) this);
      return isNoSudden != 0;
    }

    public override bool IsAutoInsulation
    {
      get
      {
        return false;
      }
    }

    public override bool IsInsulation
    {
      get
      {
        return base.IsInsulation;
      }
      set
      {
        if (this.IsInsulation != value)
        {
          this.Backup();
          base.IsInsulation = value;
          // Slot 3 mirrors the base flag so that the stored data agrees with the base state.
          this.set_Data(3, (object) value);
        }
      }
    }

    public override double InsulationThickness
    {
      get
      {
        return base.InsulationThickness;
      }
      set
      {
        if (this.InsulationThickness != value)
        {
          this.Backup();
          base.InsulationThickness = value;
          // Slot 3 is derived from the thickness, so setting the thickness to 0 also clears the
          // stored insulation flag, and any non-zero thickness sets it.
          this.set_Data(3, (object) (value != 0.0));
          this.set_Data(5, (object) value);
        }
      }
    }

    public override uint ContainerID
    {
      set
      {
        if ((int) this.ContainerID != (int) value)
        {
          this.Backup();
          // Detaching from a container (ID 0) drops every chained item except the one returned by
          // get_ChainedItem(1), which is added back through UpdateChainedItem.
          if (value == 0U && this.ChainedItems != null && this.ChainedItems.Count > 0)
          {
            ChainedItem chainedItem = this.get_ChainedItem(1);
            this.ChainedItems.Clear();
            if (chainedItem != null)
              this.UpdateChainedItem(chainedItem);
          }
          base.ContainerID = value;
        }
      }
    }

    public override bool EnablePropertyInsulation
    {
      get
      {
        // The insulation property is offered only for metal duct boxes, metal chambers and
        // connecting ducts.
        return this.IsMetalDuctBox() || this.IsMetalChamber() || this.IsConnectingDuct();
      }
    }

    public override bool EnablePropertyAutoInsulation
    {
      get
      {
        return false;
      }
    }

    public override bool EnablePropertyPurpose
    {
      get
      {
        return true;
      }
    }

    public override bool EnablePropertyPartsSubSet
    {
      get
      {
        return !this.IsElectric();
      }
    }

    public override bool EnablePropertyDoubleSingle
    {
      get
      {
        return true;
      }
    }

    public override bool EnablePropertySingleID
    {
      get
      {
        return true;
      }
    }

    public override bool EnablePropertyFlowDisp
    {
      get
      {
        return !this.IsElectric();
      }
    }

    protected override bool EnablePropertySingleScaleEntity
    {
      get
      {
        // A design-symbol electric box always uses the single scale, and other cases follow
        // SinglePaperMode.
        if (this.IsElBox() && this.IsDesignSymbol())
          return true;
        return this.SinglePaperMode;
      }
    }

    public override string FabricateDuctUnitSizeText
    {
      get
      {
        string parameterValueW = null;
        string parameterValueH = null;
        string parameterValueD = null;
        if (this.IsDuctBox() || this.IsChamber())
        {
          // Needs all three size parameters, and returns an empty string if any is missing.
          if (this.GetParameter("WidthSize", ref parameterValueW) && this.GetParameter("HeightSize", ref parameterValueH) && this.GetParameter("DepthSize", ref parameterValueD))
            return parameterValueW + "×" + parameterValueH + "×" + parameterValueD + "H";
        }
        else if (this.IsConnectingDuct())
        {
          string ductValueW = null;
          string ductValueH = null;
          // Connecting ducts also need the duct width and height and append them after the box
          // size.
          if (this.GetParameter("WidthSize", ref parameterValueW) && this.GetParameter("HeightSize", ref parameterValueH) && this.GetParameter("DepthSize", ref parameterValueD) && this.GetParameter("Duct_W", ref ductValueW) && this.GetParameter("Duct_H", ref ductValueH))
            return parameterValueW + "×" + parameterValueH + "×" + parameterValueD + "H " + ductValueW + "W×" + ductValueH + "H ";
        }
        GC.KeepAlive((object) this);
        return "";
      }
    }

    public override bool IsFreeChainedItemParts()
    {
      return true;
    }

    public static bool CEQDuct_SetParameter(CEQItem item)
    {
      bool handled = false;
      // Code 0701 maps shape data onto the duct's parameters. WidthSize is LB plus NA, HeightSize
      // is WB, DepthSize is HB and WidthSize2 is LB. With LB 300 and NA 200, WidthSize is 500 and
      // WidthSize2 is 300.
      if (item.BECode == "0701")
      {
        handled = true;
        CEQDuctItem duct = item.Duct;
        CEQFacilityItem facility = item.Facility;
        double ductWidthx = duct.ShapeDatas.get_Double("WB");
        double ductHeighty = duct.ShapeDatas.get_Double("HB");
        double ductOppositeHeighty = duct.ShapeDatas.get_Double("NA");
        double ductDepthz = duct.ShapeDatas.get_Double("LB");
        item.Duct.Parameters.set_Double("WidthSize", ductDepthz + ductOppositeHeighty);
        item.Duct.Parameters.set_Double("HeightSize", ductWidthx);
        item.Duct.Parameters.set_Double("DepthSize", ductHeighty);
        item.Duct.Parameters.set_Double("WidthSize2", ductDepthz);
        item.Duct.Parameters.set_Double("Duct_W", duct.ShapeDatas.get_Double("WA"));
        item.Duct.Parameters.set_Double("Duct_H", duct.ShapeDatas.get_Double("HA"));
        item.Duct.Parameters["AddSpot_BoxVector"] = item.Facility.MajorVector.ToString();
        item.Duct.Parameters["AddSpot_BoxNormal"] = (-item.Facility.NormalVector).ToString();
        // OffsetY is the distance from connect point 0 to the projection of connect point 1 onto
        // the line through point 0 along the minor vector. It is negative when that projection
        // lies on the minor vector's positive side.
        Point point1 = facility.ConnectItems[0].Point + item.Facility.MinorVector;
        Point projected1 = Line.Project(facility.ConnectItems[0].Point, point1, facility.ConnectItems[1].Point);
        double offsetY = projected1.Distance(facility.ConnectItems[0].Point);
        if ((projected1 - facility.ConnectItems[0].Point).ComponentsOfVector(item.Facility.MinorVector) > 0.0)
          offsetY = -offsetY;
        item.Duct.Parameters["OffsetY"] = offsetY.ToString();
        // OffsetZ projects connect point 1, raised by half of HB along the normal, onto the line
        // through point 0 along the normal. It is negative when the projection lies along the
        // reversed normal.
        Point point2 = facility.ConnectItems[1].Point + item.Facility.NormalVector * ductHeighty / 2.0;
        Point point3 = facility.ConnectItems[0].Point + item.Facility.NormalVector;
        Point projected2 = Line.Project(facility.ConnectItems[0].Point, point3, point2);
        double offsetZ = projected2.Distance(facility.ConnectItems[0].Point);
        if ((projected2 - facility.ConnectItems[0].Point).ComponentsOfVector(-item.Facility.NormalVector) > 0.0)
          offsetZ = -offsetZ;
        item.Duct.Parameters["OffsetZ"] = offsetZ.ToString();
        // The first connection is set to face against the major vector.
        item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1.0;
        Point halfMinorOffset = item.Facility.MinorVector * duct.ShapeDatas.get_Double("HB") / 2.0;
        double boxDepth = duct.ShapeDatas.get_Double("LB");
        double boxLength = duct.ShapeDatas.get_Double("NA") + boxDepth;
        Point point4 = item.Facility.MajorVector * boxLength / 2.0;
        // The node base point is connect point 0 moved half of (NA + LB) along the major vector
        // and back half of HB along the minor vector. With NA 200, LB 300 and HB 400, that is 250
        // along major and −200 along minor.
        Point nodeBasePoint = facility.ConnectItems[0].Point + point4 - halfMinorOffset;
        item.Facility.NodeBasePoint = nodeBasePoint;
        // Exported boxes are set to inside insulation with a thickness of 25.
        item.Duct.Parameters.set_Boolean("InsulationType", false);
        item.Duct.Parameters.set_Double("InsulationThickness", 25.0);
        double thickness2 = item.Duct.Thickness2;
        // T16 is set only when Thickness2 is at least 1.5 (allowing near values) and below 5.
        if (thickness2 > 1.5 || Calc.IsNearValue(thickness2, 1.5))
        {
          CEQDuctItem mainDuctItem = item.Duct;
          if (mainDuctItem.Thickness2 < 5.0)
            mainDuctItem.Parameters["T16"] = "true";
        }
      }
      else if (item.BECode == "0702" || item.BECode == "0703")
      {
        handled = true;
      }
      return handled;
    }

    public static bool CEQElectric_SetParameter(CEQItem item)
    {
      // Only these five electric codes are reported as handled, and the item is not changed.
      if (item.BECode == "B0214" || item.BECode == "B0215" || (item.BECode == "B0216" || item.BECode == "B0217") || item.BECode == "B0218")
        return true;
      return false;
    }

    public override string[] GetCEQFormat(CEQExportFile ceqFile)
    {
      string[] ceqFormatBase = this.GetCEQFormatBase(ceqFile);
      // Returns null when there is no base format. Otherwise it dispatches to the pipe, duct or
      // electric-box format, in that order, and returns null for any other kind.
      if (ceqFormatBase == null)
        return (string[]) null;
      return this.IsPipe() ? this.GetCEQFormatPipe(ceqFormatBase, ceqFile) : (this.IsDuct() ? this.GetCEQFormatDuct(ceqFormatBase, ceqFile) : (this.IsElBox() ? this.GetCEQFormatElBox(ceqFormatBase, ceqFile) : (string[]) null));
    }

    public Chamber()
    {
      this.symbolRatioByViewScale = new SymbolRatioByViewScale();
    }
    /// <summary>
    /// A measure between two named points of the chamber changes the size it runs along by
    /// the change of the measured distance: along the chamber's vector the width, across it the
    /// height, along its normal the depth. Other directions, or the same point twice, change
    /// nothing.
    /// </summary>
    public virtual bool MeasureMove(MeasureArg arg)
    {
      if (arg.BasePointName == arg.MovePointName)
      {
        return false;
      }

      // Both point names must resolve to stored parameters, which are parsed as points; a missing
      // one makes the measure a no-op.
      string value = null;
      if (!this.GetParameter(arg.BasePointName, ref value))
      {
        return false;
      }

      ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(value);
      if (!this.GetParameter(arg.MovePointName, ref value))
      {
        return false;
      }

      ValleLia.Math.Point movePoint = ValleLia.Math.Point.Parse(value);
      // Only the absolute component of the point difference along the measure direction counts, so
      // the order of the two points does not matter.
      double distance = System.Math.Abs((movePoint - basePoint).ComponentsOfVector(arg.Vector));
      // The change is the distance times the rate, minus the distance. A distance of 400 with an
      // AfterRate of 1.5 gives +200, and a rate of 1 gives 0, which returns false.
      double change = distance * arg.AfterRate - distance;
      if (Calc.IsNearZero(change))
      {
        return false;
      }

      // The axis is resolved against this part's normal and vector. The size setters then apply
      // their usual box check and notch clamping, so the stored size can differ from the old size
      // plus the change.
      switch (arg.GetAxisType(this.Normal, this.Vector))
      {
        case MeasureArg.AxisTypes.AXIS_X:
          this.WidthSize += change;
          break;
        case MeasureArg.AxisTypes.AXIS_Y:
          this.HeightSize += change;
          break;
        case MeasureArg.AxisTypes.AXIS_Z:
          this.DepthSize += change;
          break;
        default:
          return false;
      }

      GC.KeepAlive(this);
      return true;
    }
  }
}
