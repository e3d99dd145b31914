/*
 * Computes how long a machine's vertical electric wire runs are and splits each run across levels
 * of nested zones, adding up the length that falls in each zone. It also builds the drag handles
 * for editing the wire symbol and applies the resulting height edits. For the lengths,
 * GetElectricWireLength passes each vertical segment to the collection-level divider. That divider
 * then recurses through one zone's levels, clipping the segment to narrower zones at each step. A
 * cache of zone lines is shared only within one divider call. The height trackers made here carry
 * the names that ModifyOnAxisForElectricWireSymbol matches on.
 */
using System;
using System.Linq;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities;
namespace ValleLia.Entities.Facility
{
  public partial class Machine:
    FacilityEntity,
    IModifyOnAxis,
    IModifyRectangleEdge,
    IMachineParamChange,
    IModifyPieceRotate,
    IMeasure,
    IUseSymbolRatioByViewScale,
    IDordeNoExport,
    ISmokeExhaustMachine,
    IDesignSymbolRotateAngle
  {
    /// <summary>
    /// Returns 0 and records nothing unless isElHeight is true. Otherwise it adds the start and end
    /// vertical line lengths and splits each line over the zones, flagging the first as the start
    /// section and the second as the end section.
    /// </summary>
    private double GetElectricWireLength( AggregateZones zones, bool isElHeight, bool isContainExternal )
    {
      double dLength = 0;
      if (isElHeight) {
        Line line = GetStartVerticalElectricWireLine();
        dLength = line.Length() + 0;
        GetElectricWireDivideData( line.S, line.E, zones, isContainExternal, true );
        line = GetEndVerticalElectricWireLine();
        dLength = line.Length() + dLength;
        GetElectricWireDivideData( line.S, line.E, zones, isContainExternal, false );
      }
      return dLength;
    }
    /// <summary>
    /// Walks one zone's levels, where index picks the level's zone name and the value stored under
    /// that name picks which clipped lines count. Each clipped piece is clipped again at the next
    /// level until the last level is reached.
    /// </summary>
    private void GetElectricWireDivideData( Point ptS, Point ptE, AggregateZone zone, int index, bool isContainExternal, bool isStart, ZoneLinesCache zoneLinesCache )
    {
      Line line;
      ZoneLines zlnLines;
      string zoneName = zone[index];
      double dLength;
      PropertySaveZoneData zoneData;
      ZoneLine zLine;
      PropertySaveZone psz;
      string item = (string)zone[zoneName];
      // Lines are cached by zone name and both endpoints, so repeated clips of the same segment
      // against the same zone reuse one result.
      if (zoneLinesCache != null) {
        zlnLines = zoneLinesCache.Find( zoneName, ptS, ptE );
        if (zlnLines == null) {
          zlnLines = GetZoneInnerLinesWithOutsideLine( zoneName, ptS, ptE, isContainExternal );
          zoneLinesCache.Add( zoneName, ptS, ptE, zlnLines );
        }
      } else {
        zlnLines = GetZoneInnerLinesWithOutsideLine( zoneName, ptS, ptE, isContainExternal );
      }
      foreach (ZoneLine zLine2 in zlnLines) {
        zLine = zLine2;
        // A line matches when its zone name equals the level's value, or when both are null or
        // empty.
        if ((string.IsNullOrEmpty( zLine.ZoneName ) && string.IsNullOrEmpty( item )) || zLine.ZoneName == item) {
          line = (Line)zLine.Line;
          dLength = line.Length();
          // Zero-length pieces are skipped, so touching a zone boundary adds neither a record nor
          // length.
          if (!Calc.IsNearZero( dLength )) {
            // Only the deepest level adds to Sum. For two levels, a 10-long wire that is 6 inside
            // the first zone and 4 of that inside the second adds 4.
            if (index == (zone.Count - 1)) {
              psz = zone as PropertySaveZone;
              if (psz != null) {
                zoneData = new PropertySaveZoneData();
                zoneData.StartPoint = line.S;
                zoneData.EndPoint = line.E;
                // The piece length goes into the start or end section field, depending on which
                // vertical line is being split.
                if (isStart) {
                  zoneData.StartSectionDistanceLength = dLength;
                } else {
                  zoneData.EndSectionDistanceLength = dLength;
                }
                psz.Add( zoneData );
              }
              zone.Sum = zone.Sum + dLength;
            } else {
              GetElectricWireDivideData( line.S, line.E, zone, index + 1, isContainExternal, isStart, zoneLinesCache );
            }
          }
        }
      }
    }
    /// <summary>
    /// Does nothing when zones is null. Otherwise it starts every zone at level 0 with one new
    /// cache.
    /// </summary>
    private void GetElectricWireDivideData( Point upperPoint, Point lowerPoint, AggregateZones zones, bool isContainExternal, bool isStart )
    {
      ZoneLinesCache zoneLinesCache;
      if (zones != null) {
        zoneLinesCache = new ZoneLinesCache();
        foreach (AggregateZone zone in zones) {
          GetElectricWireDivideData( upperPoint, lowerPoint, zone, 0, isContainExternal, isStart, zoneLinesCache );
        }
      }
    }
    private void AddTrackersForElectricWireSymbol( ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Drawing.Trackers trackers )
    {
      Tracker zAxisEditTracker;
      Point point;
      Point point2;
      Point point3;
      Point point4;
      Point point5;
      Point point6;
      Point normal;
      Matrix matrix;
      Line electricWireLine;
      Point basePointOfZAxisEdit;
      Point pointB;
      // Finds the first tracker whose command contains the common rotate command, if there is one.
      Tracker zAxisRotateTracker = (from t in trackers.List
      where t.Command.Contains( "Cmd.Common.Rotate" )
      select t).FirstOrDefault<Tracker>();
      if (IsHeightChangeSymbol()) {
        if (zAxisRotateTracker != null) {
          matrix = drawingSurface.TransformMatrix;
          Point symbolInXYPlainNormal = Point.ZVector * matrix;
          Point gCSZAxisUnitVector = Point.ZVector;
          // For height-change symbols, rotation is kept only while the view's transformed Z axis
          // stays parallel to the global Z axis.
          if (!symbolInXYPlainNormal.IsParallel( gCSZAxisUnitVector )) {
            trackers.Remove( zAxisRotateTracker );
          }
        }
      } else {
        if (zAxisRotateTracker != null) {
          trackers.Remove( zAxisRotateTracker );
        }
        if (IsWireSymbol( drawingSurface )) {
          Point gCSZAxisUnitVector2 = Point.ZVector;
          normal = Normal;
          // The piece-rotate handle is added only when the symbol's normal is parallel to Z. It
          // spans from the per-viewport angle to that angle plus 90 degrees.
          if (normal.IsParallel( gCSZAxisUnitVector2 )) {
            basePointOfZAxisEdit = Point.ZVector;
            pointB = Point.XVector;
            double yAxisRotationAngle = this[drawingSurface.ViewportID];
            point = BasePoint;
            point2 = pointB;
            point3 = basePointOfZAxisEdit;
            point4 = BasePoint;
            zAxisEditTracker = CreateModifyPieceRotateTracker( drawingSurface, "ElectricWireSymbol", point4, point, point3, point2, yAxisRotationAngle, yAxisRotationAngle + 90.0 );
            if (zAxisEditTracker != null) {
              zAxisEditTracker.Mode = TrackerMode.OnlyMouseCompletion;
              trackers.Add( zAxisEditTracker );
            }
          }
        }
      }
      if (IsVerticalWire( drawingSurface )) {
        electricWireLine = GetVerticalElectricWireLine();
        // The top-height handle sits at the line start and pulls along +Z. It is left out for down
        // symbols, just as the bottom handle is left out for up symbols.
        if (!IsElectricWireSymbolDn()) {
          point5 = Point.ZVector;
          Point point7 = electricWireLine.S;
          Point location = electricWireLine.S;
          Tracker item = CreateModifyNoMenuOnAxisTracker( drawingSurface, "TopPointHeight", location, point7, point5 );
          if (item != null) {
            item.ToolTipText = "高さを変更します。";
            item.Type = TrackerType.Indicator;
            trackers.Add( item );
          }
        }
        if (!IsElectricWireSymbolUp()) {
          point6 = -Point.ZVector;
          Point point8 = electricWireLine.E;
          Tracker item2 = CreateModifyNoMenuOnAxisTracker( drawingSurface, "BottomPointHeight", point8, point8, point6 );
          if (item2 != null) {
            item2.ToolTipText = "高さを変更します。";
            item2.Type = TrackerType.Indicator;
            trackers.Add( item2 );
          }
        }
        basePointOfZAxisEdit = Point.ZVector;
        pointB = BasePoint;
        point2 = BasePoint;
        // This popup-only handle moves the whole symbol's base point, which
        // ModifyOnAxisForElectricWireSymbol handles by name.
        Tracker item3 = CreateModifyNoMenuOnAxisTracker( drawingSurface, "SymbolPointHeight", point2, pointB, basePointOfZAxisEdit );
        if (item3 != null) {
          item3.ToolTipText = "高さを変更します。";
          item3.ClientColorNo = SystemColorNo.SYSCLR_TRACKER_0;
          item3.Mode = TrackerMode.OnlyPopupMenu;
          trackers.Add( item3 );
        }
      }
    }
    /// <summary>
    /// Dispatches on the tracker name. The bottom handle's axis points down, so its value is
    /// subtracted from the lower height.
    /// </summary>
    private void ModifyOnAxisForElectricWireSymbol( ModifyOnAxisArg arg )
    {
      double value;
      double upValue;
      double downValue;
      Point point;
      if (arg.Name == "TopPointHeight") {
        double addValue = arg.Value;
        ElectricWireSymbolUpperHeight = ElectricWireSymbolUpperHeight + addValue;
        return;
      } else if (arg.Name == "BottomPointHeight") {
        downValue = arg.Value;
        ElectricWireSymbolLowerHeight = ElectricWireSymbolLowerHeight - downValue;
        return;
      } else if (arg.Name == "SymbolPointHeight") {
        // The edge heights are read before the move and passed back afterwards. The move is
        // applied only when IsElectricWireSymbolErrorBasePoint accepts the new point, and
        // otherwise nothing changes.
        upValue = ElectricWireSymbolUpperHeight;
        downValue = ElectricWireSymbolLowerHeight;
        point = BasePoint;
        // Offsets only Z. For example, base Z 0 with value 50 gives a candidate Z of 50.
        point.Z = arg.Value + point.Z;
        if (!IsElectricWireSymbolErrorBasePoint( upValue, downValue, point )) {
          BasePoint = point;
          SetElectricWireSymbolEdgeHeight( upValue, downValue );
          return;
        }
      }
    }
    public enum SingleEndOfUseTypes
    {
      Rect, Circle,
      None,
      // 使用終了の記号の種類（信号源、接続口１、接続口２）
      SignalSource, ConnectPort1, ConnectPort2
    }
  }
}
