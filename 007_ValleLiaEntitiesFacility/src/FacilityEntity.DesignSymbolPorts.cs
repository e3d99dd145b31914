/*
 * Works out where a facility entity's connection points sit when it is drawn as a simplified
 * "single" symbol on a drawing surface. It also collects named port points, such as pipe, duct and
 * electric design-symbol ports and electric-wire ports, from the entity's generated primitives.
 * Most lookups prefer the symbol parts item and fall back to the plain parts item, returning an
 * empty result when neither exists. Chained-item results are built on copies, so the entity's
 * stored items are not moved, except by UpdateChainedItem_SingleLength, which writes new single
 * lengths after calling Backup. GetExpandRouteChainedItems and GetSingleChainedItem rely on
 * GetSingleLength, GetSingleChainedItemOffsetVector and the entity's scale getters to place each
 * item.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
  {
    /// <summary>
    /// Returns a fresh collection in every case. It is empty when the entity has no chained items,
    /// and it is an unchanged clone when the surface is null or cannot show the single depiction.
    /// Otherwise each item is rebuilt at its single-symbol position. GC.KeepAlive keeps this
    /// instance reachable until the result is ready.
    /// </summary>
    public ChainedItems GetExpandRouteChainedItems(IDrawingSurface drawingSurface)
    {
      if (this.ChainedItems == null || this.ChainedItems.Count == 0)
      {
        GC.KeepAlive(this);
        return new ChainedItems();
      }
      if (drawingSurface != null && this.canSingleDepiction(drawingSurface))
      {
        ChainedItems chainedItems = new ChainedItems();
        // Taken unless one of two properties marks the entity as a junction, the first by the
        // value "J" and the second by "Junction". Every item is then laid out radially from the
        // symbol's mark point.
        if (!(this.GetPropertyValue("形状タイプ") == "J") && !(this.GetPropertyValue("動作タイプ") == "Junction"))
        {
          Container container = null;
          ContainerNode owner = null;
          bool isDynamic = false;
          Point markPoint = this.GetMarkPoint(drawingSurface, ref container, ref owner, ref isDynamic);
          // d scales every item's distance from the mark. Dynamic marks keep 1.0 and skip the
          // notch and vertical adjustments.
          double d = 1.0;
          bool hasVerticalOffset = false;
          if (!isDynamic)
          {
            d = this.GetMarkInterpolater(drawingSurface, ref container, ref owner);
            // When the mark is hidden at this scale and is interpolated automatically, d becomes
            // 0, so every item collapses onto the mark point.
            if (this.IsHideMarkScale(drawingSurface, d) && this.IsAutoInterpolateMark())
              d = 0.0;
            markPoint = this.GetNochMarkPoint(drawingSurface, container, owner, markPoint, d);
            Point designSymbolOffsetVector = this.GetVerticalSymbolOffsetVector(drawingSurface, container, owner, d);
            // The vertical offset is added to the mark, and hasVerticalOffset tells
            // GetSingleLength that the mark has been shifted.
            if (!designSymbolOffsetVector.IsEmpty())
            {
              hasVerticalOffset = true;
              markPoint += designSymbolOffsetVector;
            }
          }
          foreach (ChainedItem chainedItem in this.ChainedItems.Values)
          {
            ChainedItem chainedItem2 = new ChainedItem();
            chainedItem2.Copy(chainedItem);
            short no = chainedItem.No;
            double exchangeBarb = this.GetRemoveAreaByExchangeBarb(chainedItem.No, drawingSurface);
            double singleLength = this.GetSingleLength(no, drawingSurface, hasVerticalOffset) + exchangeBarb;
            // Example: mark (10,0,0), vector (1,0,0), single length 5 plus barb area 1, and d 0.5
            // give (10 + 1·6·0.5, 0, 0) = (13,0,0).
            Point point = markPoint + chainedItem.Vector * singleLength * d;
            chainedItem2.Point = point;
            chainedItems.Add(chainedItem2);
          }
        }
        else if (this.CanSingleChainedItemPoint())
        {
          // Junction branch: items with ConnectEnd set are left out. Each remaining item takes its
          // single position, or a plain copy when GetSingleChainedItem finds no item with that
          // number.
          foreach (ChainedItem chainedItem1 in this.ChainedItems.Values)
          {
            if (!chainedItem1.ConnectEnd)
            {
              ChainedItem singleChainedItem = this.GetSingleChainedItem(chainedItem1.No, drawingSurface);
              if (singleChainedItem != null)
              {
                chainedItems.Add(singleChainedItem);
              }
              else
              {
                ChainedItem chainedItem2 = new ChainedItem();
                chainedItem2.Copy(chainedItem1);
                chainedItems.Add(chainedItem2);
              }
            }
          }
        }
        else
        {
          // When the single mark is not shown, a full clone is returned, and unlike the other
          // paths it keeps the ConnectEnd items.
          if (!this.IsShowSingleMark(drawingSurface.ViewportID))
          {
            ChainedItems chainedItems2 = this.ChainedItems.Clone();
            GC.KeepAlive(this);
            return chainedItems2;
          }
          Point markPoint = this.GetMarkPoint(drawingSurface);
          foreach (ChainedItem chainedItem1 in this.ChainedItems.Values)
          {
            if (!chainedItem1.ConnectEnd)
            {
              ChainedItem chainedItem2 = new ChainedItem();
              chainedItem2.Copy(chainedItem1);
              Point offset = chainedItem1.Vector * this.GetSingleLength(chainedItem1.No, drawingSurface, false);
              Point point = markPoint + offset;
              // The point, pushed out from the mark by the single length, is projected onto the
              // item's own line, so the item stays on its original axis.
              Point projected = chainedItem1.Project(point);
              chainedItem2.Point = projected;
              chainedItems.Add(chainedItem2);
            }
          }
        }
        GC.KeepAlive(this);
        return chainedItems;
      }
      ChainedItems chainedItems1 = this.ChainedItems.Clone();
      GC.KeepAlive(this);
      return chainedItems1;
    }

    /// <summary>
    /// Returns the displacement along item.Vector that carries the item from its current point to
    /// its scaled single-symbol point. The result is Point.Empty when there is no parts item or the
    /// final scaled length is zero.
    /// </summary>
    public Point GetSingleChainedItemOffsetVector(IDrawingSurface drawingSurface, ChainedItem item)
    {
      PartsItem partsItem = this.GetPartsItem();
      if (partsItem == null)
      {
        Point empty = Point.Empty;
        GC.KeepAlive(this);
        return empty;
      }
      // distance is the signed distance of the item from the base point, measured along its vector.
      double distance = Point.Valvavan(item.Point - this.BasePoint, item.Vector);
      bool singlePaperMode = this.SinglePaperMode;
      double paperScale = 1.0;
      // In single paper mode, lengths are handled in paper units: the distance is multiplied by
      // the surface's transform scale and divided by the symbol ratio along the item's vector.
      if (singlePaperMode && drawingSurface != null)
      {
        paperScale = drawingSurface.TransformScale;
        paperScale /= this.GetSymbolRatioByViewScaleV(drawingSurface, item.Vector);
      }
      double itemLength = paperScale * distance;
      short no = item.No;
      // Extended and negative item numbers use the item's own stored SingleLength. A stored 0
      // keeps the measured, scaled distance.
      if (this.IsExtendChainedItemNo(no) || no < 0)
      {
        double singleLength = item.SingleLength;
        if (singleLength != 0.0)
          itemLength = singleLength;
      }
      else if (no > 0)
      {
        PartsItem symbolPartsItem = this.GetSymbolPartsItem();
        // Only numbers 1 to 20 map to ChainNumbers[no - 1]. If the symbol parts item has the
        // matching single-length property, that value wins, and higher numbers skip straight to
        // the parts item.
        if (symbolPartsItem != null && no <= 20 && symbolPartsItem.ContainsProperty(SingleLength + ChainNumbers[no - 1]))
        {
          itemLength = StringConvert.ToDouble(symbolPartsItem.GetPropertyValue(SingleLength + ChainNumbers[no - 1]));
        }
        else if (partsItem.ChainedItems != null)
        {
          if (partsItem.IsUserParts())
          {
            PartsChainedItem partsChainedItem = partsItem[no];
            if (partsChainedItem != null)
            {
              // User parts without a stored single length, outside paper mode, use geometry
              // instead. The part's port point is mirrored by the alignment reverse flags,
              // rotated, and measured along the item's vector, and paperScale is 1.0 here.
              if (!this.SinglePaperMode && partsChainedItem.SingleLength == 0.0)
              {
                PartsAlignmentInfo alignmentInfo = this.PartsAlignmentInfo;
                Point point1 = partsChainedItem.Point;
                point1.Reverse(alignmentInfo.ReverseX, alignmentInfo.ReverseY, alignmentInfo.ReverseZ);
                Matrix matrix = alignmentInfo.RotateMatrix;
                point1 *= matrix;
                itemLength = point1.ComponentsOfVector(item.Vector) * paperScale;
              }
              else
              {
                itemLength = partsChainedItem.SingleLength;
              }
            }
          }
          else
          {
            Point point1 = new Point();
            Point point2 = new Point();
            Point point3 = new Point();
            // Looks up the port point with the flag true first, then false; itemLength keeps the
            // measured distance when both lookups fail.
            if (partsItem.GetChainedItemPoint(no, true, this.ValueParameter, ref point1, ref point2, ref point3) || partsItem.GetChainedItemPoint(no, false, this.ValueParameter, ref point1, ref point2, ref point3))
            {
              PartsAlignmentInfo alignmentInfo = this.PartsAlignmentInfo;
              point1.Reverse(alignmentInfo.ReverseX, alignmentInfo.ReverseY, alignmentInfo.ReverseZ);
              Matrix matrix = alignmentInfo.RotateMatrix;
              point1 *= matrix;
              itemLength = point1.ComponentsOfVector(item.Vector) * paperScale;
            }
          }
        }
      }
      // The raw length is multiplied by the scale along the vector, the entity's single scale and,
      // when a surface is given, the viewport's single scale.
      double scaledLength = this.get_SingleScaleV(item.Vector) * this.SingleScale * itemLength;
      if (drawingSurface != null)
        scaledLength = this.get_SingleScale(drawingSurface.ViewportID) * scaledLength;
      Point point4 = Point.Empty;
      // Subtracting distance turns an absolute length into an offset from the current point, and
      // paper mode first converts back by dividing by paperScale. Example: distance 4 and scaled
      // length 6 outside paper mode give vector·2.
      if (scaledLength != 0.0)
        point4 = item.Vector * ((singlePaperMode ? scaledLength / paperScale : scaledLength) - distance);
      GC.KeepAlive(this);
      return point4;
    }

    /// <summary>
    /// Returns null only when the entity has no item with this number. Otherwise it returns a copy,
    /// which is moved only for ONEWAY-scoped items on a surface that can show the single depiction.
    /// </summary>
    public ChainedItem GetSingleChainedItem(short no, IDrawingSurface drawingSurface)
    {
      ChainedItem chainedItem1 = this.get_ChainedItem(no);
      if (chainedItem1 == null)
        return null;
      ChainedItem chainedItem2 = new ChainedItem();
      chainedItem2.Copy(chainedItem1);
      if (drawingSurface != null && this.canSingleDepiction(drawingSurface))
      {
        if (chainedItem2.Scope != ChainedItem.ConnectScope.ONEWAY)
          return chainedItem2;
        // With single primitives, the offset vector places the item. Without them, the item is
        // clipped to the bounding box and then scaled toward the base point.
        if (this.HaveSinglePrimitives(drawingSurface))
        {
          Point singleChainedItemOffsetVector = this.GetSingleChainedItemOffsetVector(drawingSurface, chainedItem2);
          chainedItem2.Point += singleChainedItemOffsetVector;
        }
        else
        {
          Box boundingBox = this.GetBoundingBox(drawingSurface);
          PointArray crossPoints = boundingBox.GetCrossPoints(chainedItem2.Point, chainedItem2.Vector);
          if (crossPoints != null && crossPoints.Count > 0)
          {
            // Takes the first crossing that lies at or ahead of the point along the vector. If
            // there is none, the point is left where it is.
            for (int index = 0; index < crossPoints.Count; ++index)
            {
              if ((crossPoints[index] - chainedItem2.Point).ComponentsOfVector(chainedItem2.Vector) >= 0.0)
              {
                Point point = crossPoints[index];
                chainedItem2.Point = point;
                break;
              }
            }
          }
          Point basePoint = this.BasePoint;
          // Example: a distance of 10 from the base point with a combined scale of 0.5 gives
          // viewportDistance 5, so the point moves back by vector·5 and ends 5 units from the base
          // point along the vector.
          double distance = (chainedItem2.Point - basePoint).ComponentsOfVector(chainedItem2.Vector);
          double scaledDistance = this.get_SingleScaleV(chainedItem2.Vector) * this.SingleScale * distance;
          double viewportDistance = this.get_SingleScale(drawingSurface.ViewportID) * scaledDistance;
          Point switchYaxisIfNecessary = chainedItem2.Vector * (distance - viewportDistance);
          Point point1 = chainedItem2.Point - switchYaxisIfNecessary;
          chainedItem2.Point = point1;
        }
      }
      GC.KeepAlive(this);
      return chainedItem2;
    }

    /// <summary>
    /// Falls back to the entity's base point when no item has this number.
    /// </summary>
    public Point GetSingleChainedItemPoint(short no, IDrawingSurface drawingSurface)
    {
      ChainedItem singleChainedItem = this.GetSingleChainedItem(no, drawingSurface);
      if (singleChainedItem == null)
      {
        Point basePoint = this.BasePoint;
        GC.KeepAlive(this);
        return basePoint;
      }
      Point point = singleChainedItem.Point;
      GC.KeepAlive(this);
      return point;
    }

    /// <summary>
    /// Each search primitive is cloned before the alignment moves it, so the parts item's data
    /// stays untouched. Only primitives whose exact type is the primitive Point class are kept, so
    /// subclasses are dropped.
    /// </summary>
    public PointArray GetSingleSearchPoints(IDrawingSurface drawingSurface)
    {
      PointArray pointArray = new PointArray();
      PartsItem partsItem = this.GetSymbolPartsItem();
      if (partsItem == null)
      {
        partsItem = this.GetPartsItem();
        if (partsItem == null)
        {
          GC.KeepAlive(this);
          return pointArray;
        }
      }
      PrimitiveList singleSearchDatas = partsItem.GetSingleSearchDatas(this.ValueParameter);
      if (singleSearchDatas != null && singleSearchDatas.Count > 0)
      {
        PartsAlignmentInfo singlePartsAlignmentInfo = this.GetSinglePartsAlignmentInfo(drawingSurface, -1.0);
        if (singleSearchDatas.Count > 0)
        {
          foreach (Primitive primitive1 in singleSearchDatas)
          {
            Primitive primitive2 = primitive1.Clone();
            singlePartsAlignmentInfo.MovePrimitive(primitive2);
            if (primitive2.GetType() == typeof (ValleLia.Primitives.Point))
            {
              Point location = ((ValleLia.Primitives.Point) primitive2).Location;
              pointArray.Add(location);
            }
          }
        }
      }
      GC.KeepAlive(this);
      return pointArray;
    }

    /// <summary>
    /// True whenever a symbol parts item exists. Otherwise it depends on the parts item's
    /// IsSingleExist flag, and it is false with no parts item.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool HaveSinglePrimitives(IDrawingSurface drawingSurface)
    {
      if (this.GetSymbolPartsItem() != null)
      {
        GC.KeepAlive(this);
        return true;
      }
      PartsItem partsItem = this.GetPartsItem();
      if (partsItem != null)
      {
        bool isSingleExist = partsItem.IsSingleExist;
        GC.KeepAlive(this);
        return isSingleExist;
      }
      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// Collects point primitives whose key contains the electric-wire port tag, from either the
    /// normal or the reverse shape. Primitives of other types are ignored, and the result is empty
    /// when there is no parts item or no primitives.
    /// </summary>
    public Dictionary<string, Point> GetConnectingPortElectricWire(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool isReverseShape)
    {
      Dictionary<string, Point> dictionary = new Dictionary<string, Point>();
      if (this.GetPartsItem() == null)
        return dictionary;
      ValleLia.Primitives.Primitives primitives;
      if (!isReverseShape)
        primitives = this.GetPrimitives(drawingSurface);
      else
        primitives = this.GetReverseShapePrimitives(drawingSurface);
      if (primitives == null)
        return dictionary;
      foreach (string key in primitives.Keys)
      {
        if (key.IndexOf("ConnectingPortElectricWire") >= 0 && !dictionary.ContainsKey(key))
        {
          ValleLia.Primitives.Point point = primitives[key] as ValleLia.Primitives.Point;
          if (point != null)
            dictionary.Add(key, point.Location);
        }
      }
      GC.KeepAlive(this);
      return dictionary;
    }

    public PointArray GetDesignSymbolPortPoints(FacilityEntity.EntityTypeFlag type, IDrawingSurface drawingSurface)
    {
      PointArray pointArray = new PointArray();
      // Only the points are kept, without their keys, in the dictionary's enumeration order.
      foreach (Point point in this.GetDesignSymbolPort(type, drawingSurface).Values)
        pointArray.Add(point);
      GC.KeepAlive(this);
      return pointArray;
    }

    /// <summary>
    /// True selects pipe ports and false selects duct ports.
    /// </summary>
    public PointArray GetDesignSymbolPortPoints([MarshalAs(UnmanagedType.U1)] bool pipeType, IDrawingSurface drawingSurface)
    {
      FacilityEntity.EntityTypeFlag type = pipeType ? FacilityEntity.EntityTypeFlag.Pipe : FacilityEntity.EntityTypeFlag.Duct;
      return this.GetDesignSymbolPortPoints(type, drawingSurface);
    }

    public PointArray GetDesignSymbolPortPoints(FacilityEntity routeEnt, IDrawingSurface drawingSurface)
    {
      // A null or non-route entity yields an empty array. A route that is neither pipe nor duct is
      // treated as 3D electric.
      if (routeEnt != null && routeEnt.IsRoute())
      {
        if (routeEnt.IsPipe())
        {
          GC.KeepAlive(this);
          return this.GetDesignSymbolPortPoints(FacilityEntity.EntityTypeFlag.Pipe, drawingSurface);
        }
        if (routeEnt.IsDuct())
        {
          GC.KeepAlive(this);
          return this.GetDesignSymbolPortPoints(FacilityEntity.EntityTypeFlag.Duct, drawingSurface);
        }
        return this.GetDesignSymbolPortPoints(FacilityEntity.EntityTypeFlag.Electric3D, drawingSurface);
      }
      GC.KeepAlive(this);
      return new PointArray();
    }

    /// <summary>
    /// Keys are matched by substring, first against the general design-symbol port tag and then
    /// against the tag for the requested type. The result is empty when no parts item exists or the
    /// type is not one of the four handled.
    /// </summary>
    public Dictionary<string, Point> GetDesignSymbolPort(FacilityEntity.EntityTypeFlag type, IDrawingSurface drawingSurface)
    {
      Dictionary<string, Point> dictionary = new Dictionary<string, Point>();
      bool isSymbolPart = true;
      PartsItem partsItem = this.GetSymbolPartsItem();
      if (partsItem == null)
      {
        isSymbolPart = false;
        partsItem = this.GetPartsItem();
        if (partsItem == null)
        {
          GC.KeepAlive(this);
          return dictionary;
        }
      }
      PartsAlignmentInfo singlePartsAlignmentInfo = this.GetSinglePartsAlignmentInfo(drawingSurface, -1.0);
      // The last argument is true only when falling back to the plain parts item.
      ValleLia.Primitives.Primitives primitives = partsItem.GetPrimitives(singlePartsAlignmentInfo, this.ValueParameter, drawingSurface, !isSymbolPart);
      foreach (string key1 in primitives.Keys)
      {
        if (key1.IndexOf("DesignSymbolConnectingPort") >= 0)
        {
          string key2;
          if (type == FacilityEntity.EntityTypeFlag.Pipe)
            key2 = "DesignSymbolConnectingPortPipe";
          else if (type == FacilityEntity.EntityTypeFlag.Duct)
            key2 = "DesignSymbolConnectingPortDuct";
          else if (type == FacilityEntity.EntityTypeFlag.Electric3D)
            key2 = "DesignSymbolConnectingPort3DElectric";
          else if (type == FacilityEntity.EntityTypeFlag.ElectricWire)
          {
            key2 = "DesignSymbolConnectingPortElectric";
          }
          else
          {
            // Reached on the first port key for an unhandled type, while the dictionary is still
            // empty.
            GC.KeepAlive(this);
            return dictionary;
          }
          if (key1.IndexOf(key2) != -1)
          {
            ValleLia.Primitives.Point point1 = primitives[key1] as ValleLia.Primitives.Point;
            if (point1 != null)
            {
              string key = key1;
              // Electric ports lying on the base point all share one fixed key, so only the first
              // of them is kept and later ones are skipped.
              if (key1.IndexOf("DesignSymbolConnectingPortElectric") >= 0 && point1.Location.IsNear(this.BasePoint))
              {
                key = "BasePoint(DesignSymbolConnectingPortElectric)";
                if (dictionary.ContainsKey(key))
                  continue;
              }
              dictionary.Add(key, point1.Location);
            }
          }
        }
      }
      GC.KeepAlive(this);
      return dictionary;
    }

    /// <summary>
    /// Builds the electric-wire ports in one of three ways, and in each merge the entries added
    /// earlier win on key clashes. An extendable design symbol returns its design-symbol ports
    /// only. A single depiction adds shape wire ports for non-design symbols. Any other entity goes
    /// through the connect-port display rules below.
    /// </summary>
    public virtual Dictionary<string, Point> GetElectricWirePort(IDrawingSurface drawingSurface)
    {
      Dictionary<string, Point> connectingPortElectricWire = new Dictionary<string, Point>();
      if (this.CanExtendChainedItem(drawingSurface) && this.IsDesignSymbol())
        return this.GetDesignSymbolPort(FacilityEntity.EntityTypeFlag.ElectricWire, drawingSurface);
      if (this.canSingleDepiction(drawingSurface))
      {
        connectingPortElectricWire = this.GetDesignSymbolPort(FacilityEntity.EntityTypeFlag.ElectricWire, drawingSurface);
        if (!this.IsDesignSymbol())
        {
          Dictionary<string, Point> dictionary = this.GetConnectingPortElectricWire(drawingSurface, false);
          foreach (string key in dictionary.Keys)
          {
            if (!connectingPortElectricWire.ContainsKey(key))
            {
              Point point = dictionary[key];
              connectingPortElectricWire.Add(key, point);
            }
          }
        }
      }
      else
      {
        // Design-symbol ports are merged here with wire ports from the reverse shape. They are
        // used only when the entity shows single connect ports.
        if (this.IsShowSingleConnectPort())
        {
          Dictionary<string, Point> designSymbolPort = this.GetDesignSymbolPort(FacilityEntity.EntityTypeFlag.ElectricWire, drawingSurface);
          if (!this.IsDesignSymbol())
          {
            Dictionary<string, Point> dictionary = this.GetConnectingPortElectricWire(drawingSurface, true);
            foreach (string key in dictionary.Keys)
            {
              if (!designSymbolPort.ContainsKey(key))
              {
                Point point = dictionary[key];
                designSymbolPort.Add(key, point);
              }
            }
          }
          if (designSymbolPort.Count > 0)
          {
            if (this.IsShowSingleConnectPortOfBasePointOnly())
            {
              Point basePoint = this.BasePoint;
              // The dictionary is still empty here, so Add cannot clash. Only the base point
              // stands in for all the collected ports.
              connectingPortElectricWire.Add("BasePoint(DesignSymbolConnectingPortElectric)", basePoint);
            }
            else
            {
              foreach (string key in designSymbolPort.Keys)
              {
                if (!connectingPortElectricWire.ContainsKey(key))
                {
                  Point point = designSymbolPort[key];
                  connectingPortElectricWire.Add(key, point);
                }
              }
            }
          }
        }
        // Wire ports from the normal shape are added on every call through this branch, after any
        // design-symbol ports.
        Dictionary<string, Point> dictionary1 = this.GetConnectingPortElectricWire(drawingSurface, false);
        foreach (string key in dictionary1.Keys)
        {
          if (!connectingPortElectricWire.ContainsKey(key))
          {
            Point point = dictionary1[key];
            connectingPortElectricWire.Add(key, point);
          }
        }
        // In electric option or mode, an entity that should show a port but found none is given
        // its base point as the only port.
        if ((ValleLia.Application.Info.ElectricOption || ValleLia.Application.ElectricMode) && (this.IsShowSingleConnectPortForElectricMode() && connectingPortElectricWire.Count == 0))
        {
          Point basePoint = this.BasePoint;
          connectingPortElectricWire["BasePoint(DesignSymbolConnectingPortElectric)"] = basePoint;
        }
      }
      GC.KeepAlive(this);
      return connectingPortElectricWire;
    }

    /// <summary>
    /// Nothing happens for a null symbol item or when there are no chained items. Backup runs
    /// before the first change. Only numbers 1 to 20 are updated, and an empty property value
    /// leaves the old length in place.
    /// </summary>
    public void UpdateChainedItem_SingleLength(PartsItem partsSymbol)
    {
      if (partsSymbol == null)
        return;
      if (this.items == null || this.items.Count == 0)
      {
        GC.KeepAlive(this);
      }
      else
      {
        this.Backup();
        foreach (ChainedItem chainedItem in this.items.Values)
        {
          short no = chainedItem.No;
          if (0 < no && no <= 20)
          {
            string propertyValue = partsSymbol.GetPropertyValue(SingleLength + ChainNumbers[no - 1]);
            if (!string.IsNullOrEmpty(propertyValue))
              chainedItem.SingleLength = StringConvert.ToDouble(propertyValue);
          }
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Uses the entity's current symbol parts item, so a missing symbol item makes this a no-op.
    /// </summary>
    public void UpdateChainedItem_SingleLength()
    {
      this.UpdateChainedItem_SingleLength(this.GetSymbolPartsItem());
    }

    /// <summary>
    /// The purpose's reversal and the display flag act as an exclusive or. For example, a reversed
    /// purpose with the display flag set gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsReverseFlowDirection()
    {
      bool isReverse = false;
      Purpose purpose = this.FindEntity(this.PurposeID) as Purpose;
      if (purpose != null)
        isReverse = purpose.IsFlowReverse() ? true : isReverse;
      if (this.ReverseFlowDirectionDisplay)
        isReverse = !isReverse;
      return isReverse;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsReverseFlowDirectionPurpose()
    {
      bool isReverse = false;
      Purpose purpose = this.FindEntity(this.PurposeID) as Purpose;
      if (purpose != null)
        isReverse = purpose.IsFlowReverse() ? true : isReverse;
      GC.KeepAlive(this);
      return isReverse;
    }

    /// <summary>
    /// A rectangular joint busduct box always counts as normally reversed. Other entities follow
    /// their PartsID.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsValveNormalReverseParts()
    {
      if (this.IsRectJointBusductBox())
        return true;
      bool isNormalReverse = this.PartsID.IsNormalReverse();
      GC.KeepAlive(this);
      return isNormalReverse;
    }

    /// <summary>
    /// The shared base-point key always matches. Any other key is compared with the keys of the
    /// electric design-symbol primitives built with scaling off.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsElectricDesignSymbolLinkageKey(IDrawingSurface drawingSurface, string parameterKey)
    {
      if (parameterKey == "BasePoint(DesignSymbolConnectingPortElectric)")
      {
        GC.KeepAlive(this);
        return true;
      }
      ValleLia.Primitives.Primitives primitivesElectricDesignSymbol = this.GetPrimitivesElectricDesignSymbol(drawingSurface, true);
      if (primitivesElectricDesignSymbol != null)
      {
        foreach (string key in primitivesElectricDesignSymbol.Keys)
        {
          if (key == parameterKey)
          {
            GC.KeepAlive(this);
            return true;
          }
        }
      }
      return false;
    }

    public ValleLia.Primitives.Primitives GetPrimitivesElectricDesignSymbol(IDrawingSurface drawingSurface)
    {
      return this.GetPrimitivesElectricDesignSymbol(drawingSurface, false, -1.0);
    }

    /// <summary>
    /// Scaling off resets every scale to 1 and anchors the alignment at the base point. Floor and
    /// rack preview surfaces use the CG primitive variant. drawingSurface is dereferenced here, so
    /// it must not be null. Subscript primitives are replaced in the returned set.
    /// </summary>
    public ValleLia.Primitives.Primitives GetPrimitivesElectricDesignSymbol(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool scaleOff, double dispScale)
    {
      bool isSymbolPart = true;
      PartsItem partsItem = this.GetSymbolPartsItem();
      if (partsItem == null)
      {
        isSymbolPart = false;
        partsItem = this.GetPartsItem();
        if (partsItem == null)
          return null;
      }
      PartsAlignmentInfo singlePartsAlignmentInfo = this.GetSinglePartsAlignmentInfo(drawingSurface, dispScale);
      if (scaleOff)
      {
        singlePartsAlignmentInfo.Scale = 1.0;
        singlePartsAlignmentInfo.ScaleX = 1.0;
        singlePartsAlignmentInfo.ScaleY = 1.0;
        singlePartsAlignmentInfo.ScaleZ = 1.0;
        Point basePoint = this.BasePoint;
        singlePartsAlignmentInfo.Point = basePoint;
      }
      ValleLia.Primitives.Primitives primitives;
      if (drawingSurface.Type != DrawingSurfaceType.FloorPreview && drawingSurface.Type != DrawingSurfaceType.RackPreview)
      {
        primitives = partsItem.GetPrimitives(singlePartsAlignmentInfo, this.ValueParameter, drawingSurface, !isSymbolPart);
      }
      else
      {
        primitives = partsItem.GetPrimitivesElectricSymbolOfCG(singlePartsAlignmentInfo, this.ValueParameter, drawingSurface, !isSymbolPart);
      }
      if (primitives == null)
      {
        GC.KeepAlive(this);
        return null;
      }
      this.ReplacementSymbolSubScriptPrimitives(singlePartsAlignmentInfo, drawingSurface, primitives);
      return primitives;
    }

    public ValleLia.Primitives.Primitives GetPrimitivesElectricDesignSymbol(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool scaleOff)
    {
      return this.GetPrimitivesElectricDesignSymbol(drawingSurface, scaleOff, -1.0);
    }

    /// <summary>
    /// A null surface gives a zero vector. Otherwise the result comes from the overload that takes
    /// the viewport ID and transform scale.
    /// </summary>
    public Point GetSingleOffsetToModel(IDrawingSurface drawingSurface)
    {
      Point point = new Point(0.0, 0.0, 0.0);
      if (drawingSurface != null)
      {
        Point singleOffsetToModel = this.GetSingleOffsetToModel(drawingSurface.ViewportID, drawingSurface.TransformScale);
        GC.KeepAlive(this);
        return singleOffsetToModel;
      }
      GC.KeepAlive(this);
      return point;
    }
  }
}
