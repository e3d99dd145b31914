/*
 * Works out which zones (rooms, board territories or other categories) an entity belongs to, and
 * builds colored line segments that split a line by zone or by floor. Zone membership comes first
 * from a zone property set by hand. Otherwise the entity's check point is tested against the
 * database's zone list, first by each zone's bounding range and then by the zone entity's own
 * inner-point test. Rooms also have a fallback for the space between a room's top and its
 * ceiling-space height. The string and list helpers all lead into GetDependOnZoneList, which uses
 * GetZoneInnerPoint and GetBelongZone, and the point lookups shift points of external entities by
 * ExternalBasePoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities
{
  public abstract partial class Entity : DbEntity
  {
    #region Method
    /// <summary>
    /// Returns the segments from GetZoneInnerLines with every uncovered stretch between startPoint
    /// and endPoint filled by a line in the unset color with SortID -1, so the result runs from
    /// start to end without gaps.
    /// </summary>
    public ZoneLines GetZoneInnerLinesWithOutsideLine(string categoryName, Point startPoint, Point endPoint, bool isContainExternal)
    {
      var outerLines = GetZoneInnerLines(categoryName, startPoint, endPoint, isContainExternal);

      #region 外周の線が見つからなかった場合を考慮し、元の線を外周線とする
      // With no zone segments at all, the whole input line becomes one unset segment.
      if (outerLines.Count == 0)
      {
        var zoneLine = new ZoneLine();
        zoneLine.CategoryName = categoryName;
        zoneLine.Color = Application.SystemColors.CheckModeUnsetEntity;
        var line = new Line(startPoint, endPoint);
        zoneLine.Line = line;
        zoneLine.SetDistance(startPoint);
        zoneLine.SortID = (-1);
        outerLines.Add(zoneLine);
      }
      #endregion

      else
      {
        double distance = 0.0;
        var point = startPoint;
        for (var i = 0; i < outerLines.Count; i++)
        {
          // Gaps of 0.001 or less are treated as rounding and not filled.
          if (distance < outerLines[i].DistanceS - 0.001)
          {
            var addLine = new ZoneLine();
            addLine.CategoryName = categoryName;
            addLine.Color = Application.SystemColors.CheckModeUnsetEntity;
            var line = new Line(point, outerLines[i].Line.S);
            addLine.Line = line;
            addLine.DistanceS = distance;
            addLine.DistanceE = outerLines[i].DistanceS;
            addLine.SortID = (-1);
            outerLines.Insert(i, addLine);
            // Steps past the inserted gap so that i points again at the segment that followed it.
            ++i;
          }
          distance = outerLines[i].DistanceE;
          point = outerLines[i].Line.E;
        }

        // Adds the tail from the last segment end to endPoint; the DistanceS < DistanceE check
        // drops it when SetDistance gives it no forward length.
        if (!point.IsNear(endPoint))
        {
          var zoneLine = new ZoneLine();
          zoneLine.CategoryName = categoryName;
          zoneLine.Color = Application.SystemColors.CheckModeUnsetEntity;
          var line = new Line(point, endPoint);
          zoneLine.Line = line;
          zoneLine.SetDistance(startPoint);
          zoneLine.SortID = (-1);

          if (zoneLine.DistanceS < zoneLine.DistanceE)
          { outerLines.Add(zoneLine); }
        }
      }
      // GC.KeepAlive keeps this entity reachable until this point of the call.
      GC.KeepAlive(this);
      return outerLines;
    }

    /// <summary>
    /// Splits the line between the two points into one segment per floor band it crosses, colored
    /// by that floor's setting. Floors are walked from the top when upperPoint is higher, and from
    /// the bottom otherwise.
    /// </summary>
    public ZoneLines GetFloorInnerLines(Point upperPoint, Point underPoint, bool isContainExternal)
    {
      #region 外部参照の補正
      if (IsExternal)
      {
        upperPoint += ExternalBasePoint;
        underPoint += ExternalBasePoint;
      }
      #endregion

      var outerLines = new ZoneLines();
      var short15Line = new Line(upperPoint, underPoint);
      // Builds a box aligned to the world axes that spans the two points; only its first plane is
      // used, and it is passed to GetFloorLine.
      var box = new Box();
      box.Normal = Point.ZVector;
      box.Vector = Point.XVector;
      box.Width = System.Math.Abs(Point.Valvavan(short15Line.E - short15Line.S, box.Vector));
      var yLength = System.Math.Abs(Point.Valvavan(short15Line.E - short15Line.S, box.YVector));
      box.Height = yLength;
      // When the points share Y, the height falls back to the width so the box is not flat.
      if (Calc.IsNearZero(yLength))
      {
        box.Height = box.Width;
      }
      var distance = System.Math.Abs(Point.Valvavan(short15Line.E - short15Line.S, box.Normal));
      box.Depth = distance;
      // The center is the midpoint moved down by half the Z extent along the normal.
      var modifyArg = box.Normal * distance * 0.5;
      var center = (short15Line.S + short15Line.E) * 0.5 - modifyArg;
      box.Center = center;
      var plane = box.Plane[0];

      if (upperPoint.Z > underPoint.Z)
      {
        var colorCount = 0;
        // Floor i's band runs from its own level up to floor i+1's level; for the top floor the
        // band's top is set just above upperPoint, and at least just above the floor's own level.
        for (int i = Database.FloorHeightSetting.FloorCount - 1; i >= 0; i--)
        {
          double nextFloorLevel = -1;
          double floorLevel = -1;
          Database.FloorHeightSetting.GetFloorLevel(Database.FloorHeightSetting.FloorName[i], ref floorLevel);
          if (i != (Database.FloorHeightSetting.FloorCount - 1))
          {
            Database.FloorHeightSetting.GetFloorLevel(Database.FloorHeightSetting.FloorName[i + 1], ref nextFloorLevel);
          }
          else
          {
            nextFloorLevel = upperPoint.Z + 0.001;
            if (nextFloorLevel < floorLevel)
            { nextFloorLevel = floorLevel + 0.001; }
          }
          #region フロアの高さを少し広げる
          // Example: floor levels 3.0 and 6.0 give a band from 2.999 to 6.001.
          var colorJudgeUnderZ = nextFloorLevel + 0.001;  //階高表でも誤差範囲あり
          var colorJudgeFloorZ = floorLevel - 0.001;  //誤差範囲あり
          #endregion

          #region フロアの境界に重なっているかチェックする
          var checkPointUpperZ = upperPoint.Z;
          var checkPointUnderZ = underPoint.Z;
          // Floors whose band lies wholly above or wholly below both points are skipped.
          if (checkPointUpperZ < colorJudgeFloorZ && checkPointUnderZ < colorJudgeFloorZ) { continue; }
          else if (checkPointUpperZ > colorJudgeUnderZ && checkPointUnderZ > colorJudgeUnderZ) { continue; }
          #endregion

          #region フロアの境界に重なっている直線を作成する
          int lineType; /** 0:線が境界と重なっている、1:対角線が境界と重なっている、2:上下線は交わらない **/
          // Type 3 means the line passes through the whole band; -1 is left only for cases none of
          // the tests catch, and it adds no segment.
          if (checkPointUpperZ >= colorJudgeFloorZ && checkPointUnderZ >= colorJudgeFloorZ && checkPointUpperZ < colorJudgeUnderZ && checkPointUnderZ < colorJudgeUnderZ)
          { lineType = 0; }
          else if (checkPointUpperZ > colorJudgeUnderZ && checkPointUnderZ >= colorJudgeFloorZ)
          { lineType = 1; }
          else if (checkPointUpperZ < colorJudgeUnderZ && checkPointUnderZ <= colorJudgeFloorZ)
          { lineType = 2; }
          else if (checkPointUpperZ > colorJudgeUnderZ && checkPointUnderZ <= colorJudgeFloorZ)
          { lineType = 3; }
          else
          { lineType = -1; }
          #endregion

          if (lineType >= 0)
          {
            int prevIndex;
            // The previous segment is the last floor segment added, or null before the first one.
            if (colorCount > 0)
            { prevIndex = colorCount - 1; }
            else
            { prevIndex = 0; }

            ZoneLine prevZoneLine;
            if (outerLines.Count == 0)
            { prevZoneLine = null; }
            else
            { prevZoneLine = outerLines[prevIndex]; }

            var color = Database.CheckModeSetting.CheckFloorColorSettings.GetColor(Database.FloorHeightSetting.FloorName[i]);
            // The points are passed by ref, so GetFloorLine can move them as segments are cut off;
            // the loop ends once they meet.
            ZoneLine zoneLine = GetFloorLine(lineType, ref upperPoint, ref underPoint, colorJudgeUnderZ, colorJudgeFloorZ, Database.FloorHeightSetting.FloorName[i], color, plane, prevZoneLine, false);
            outerLines.Add(zoneLine);
            ++colorCount;
          }

          #region 一番下の境界線(全フロアの大体一番下を引く)
          // After the lowest floor, any part of the line below all floors gets an unset segment of
          // type 2, with the band collapsed to that floor's lower edge; this does not raise
          // colorCount.
          if (i == 0 && underPoint.Z < colorJudgeFloorZ)
          {
            int prevIndex;
            if (colorCount > 0)
            { prevIndex = colorCount - 1; }
            else
            { prevIndex = 0; }

            ZoneLine prevZoneLine;
            if (outerLines.Count == 0)
            { prevZoneLine = null; }
            else
            { prevZoneLine = outerLines[prevIndex]; }

            var color = Application.SystemColors.CheckModeUnsetEntity;
            var zoneLine = GetFloorLine(2, ref upperPoint, ref underPoint, colorJudgeFloorZ, colorJudgeFloorZ, string.Empty, color, plane, prevZoneLine, false);
            outerLines.Add(zoneLine);
          }
          #endregion

          if (upperPoint.IsNear(underPoint)) { break; }
        }
      }
      else
      {
        // Bottom-up branch, used when the first point is not higher, equal Z included. Floors are
        // walked from index 0 upward, and the two points go to GetFloorLine in swapped order with
        // the last flag true.
        var colorCount = 0;
        for (int i = 0; i < Database.FloorHeightSetting.FloorCount; i++)
        {
          // Here upperFloorLevel is floor i's level, the band bottom, and underFloorLevel is floor
          // i+1's level, the band top.
          double upperFloorLevel = -1;
          double underFloorLevel = -1;
          Database.FloorHeightSetting.GetFloorLevel(Database.FloorHeightSetting.FloorName[i], ref upperFloorLevel);
          if (i != (Database.FloorHeightSetting.FloorCount - 1))
          {
            Database.FloorHeightSetting.GetFloorLevel(Database.FloorHeightSetting.FloorName[i + 1], ref underFloorLevel);
          }
          else
          {
            underFloorLevel = underPoint.Z + 0.001;
            if (underFloorLevel < upperFloorLevel)
            { underFloorLevel = upperFloorLevel + 0.001; }
          }
          #region フロアの高さを少し広げる
          var colorJudgeUnderZ = underFloorLevel + 0.001;  //階高表でも誤差範囲あり
          var colorJudgeFloorZ = upperFloorLevel - 0.001;  //誤差範囲あり
          #endregion

          #region フロアの境界に重なっているかチェックする
          var checkPointUpperZ = upperPoint.Z;
          var checkPointUnderZ = underPoint.Z;
          if (checkPointUpperZ < colorJudgeFloorZ && checkPointUnderZ < colorJudgeFloorZ) { continue; }
          else if (checkPointUpperZ > colorJudgeUnderZ && checkPointUnderZ > colorJudgeUnderZ) { continue; }
          #endregion

          #region フロアの境界に重なっている直線を作成する
          int lineType; /** 0:線が境界と重なっている、1:対角線が境界と重なっている、2:上下線は交わらない **/
          // The tests run in a different order from the top-down branch: type 2 means the line
          // starts at or below the band and ends under its top, and type 1 means it starts at or
          // above the band bottom and ends above it.
          if (checkPointUpperZ >= colorJudgeFloorZ && checkPointUnderZ >= colorJudgeFloorZ && checkPointUpperZ < colorJudgeUnderZ && checkPointUnderZ < colorJudgeUnderZ)
          { lineType = 0; }
          else if (checkPointUpperZ <= colorJudgeFloorZ && checkPointUnderZ < colorJudgeUnderZ)
          { lineType = 2; }
          else if (checkPointUpperZ >= colorJudgeFloorZ && checkPointUnderZ > colorJudgeUnderZ)
          { lineType = 1; }
          else if (checkPointUpperZ <= colorJudgeFloorZ && checkPointUnderZ > colorJudgeUnderZ)
          { lineType = 3; }
          else { lineType = -1; }
          #endregion

          if (lineType >= 0)
          {
            #region 一番上の境界線(全フロアの大体一番上を引く)
            // Only on the first floor, and only when the line starts below it, an unset segment
            // for the part below all floors is added first, with no previous segment.
            if (i == 0 && upperPoint.Z < colorJudgeFloorZ)
            {
              var color = Application.SystemColors.CheckModeUnsetEntity;
              var zoneLine = GetFloorLine(1, ref underPoint, ref upperPoint, colorJudgeFloorZ, colorJudgeFloorZ, string.Empty, color, plane, null, true);
              outerLines.Add(zoneLine);
              ++colorCount;
            }
            #endregion

            int prevIndex;
            if (colorCount > 0)
            { prevIndex = colorCount - 1; }
            else
            { prevIndex = 0; }

            ZoneLine prevZoneLine;
            if (outerLines.Count == 0)
            { prevZoneLine = null; }
            else
            { prevZoneLine = outerLines[prevIndex]; }

            var color2 = Database.CheckModeSetting.CheckFloorColorSettings.GetColor(Database.FloorHeightSetting.FloorName[i]);
            var zoneLine2 = GetFloorLine(lineType, ref underPoint, ref upperPoint, colorJudgeUnderZ, colorJudgeFloorZ, Database.FloorHeightSetting.FloorName[i], color2, plane, prevZoneLine, true);

            outerLines.Add(zoneLine2);

            ++colorCount;
          }

          // Stops once GetFloorLine has moved the two points together.
          if (upperPoint.IsNear(underPoint)) { break; }
        }
      }
      GC.KeepAlive(this);
      return outerLines;
    }

    #region Zone

    /// <summary>
    /// Returns the floor and room name for the entity. A room property set by hand wins and is
    /// paired with the entity's own BaseFloor; otherwise the room found at the check point supplies
    /// its zone entity's BaseFloor. Returns null when zone properties or the base floor are
    /// disabled, and an empty floor with the outside-room name when no room or no zone entity is
    /// found.
    /// </summary>
    public FloorAndRoomKeyPair GetFloorAndRoom(bool addCeilingSpaceToRoomName)
    {
      if (EnableZoneProperty == false || EnabledBaseFloor == false) return null;

      var floorAndRoomKeyPair = new FloorAndRoomKeyPair();
      var zoneProperty = get_ZoneProperty("___ROOM___");
      if (string.IsNullOrEmpty(zoneProperty) == false)
      {
        floorAndRoomKeyPair.Floor = BaseFloor;
        floorAndRoomKeyPair.Room = zoneProperty;
        return floorAndRoomKeyPair;
      }
      var zone = GetBelongRoom(true);
      if (zone == null)
      {
        floorAndRoomKeyPair.Floor = string.Empty;
        floorAndRoomKeyPair.Room = StringConvert.AddOutsideZoneName("部屋", null);
        GC.KeepAlive(this);
        return floorAndRoomKeyPair;
      }

      Entity entity;
      // Zones of an external entity are looked up in the parent database.
      if (IsExternal)
      {
        entity = Database.ParentDatabase.FindEntity(zone.ExternalID, zone.ID) as Entity;
      }
      else
      {
        entity = FindEntity(zone.ExternalID, zone.ID) as Entity;
      }
      if (entity == null)
      {
        floorAndRoomKeyPair.Floor = string.Empty;
        floorAndRoomKeyPair.Room = StringConvert.AddOutsideZoneName("部屋", null);
        GC.KeepAlive(this);
        return floorAndRoomKeyPair;
      }
      floorAndRoomKeyPair.Floor = entity.BaseFloor;

      var zoneName = zone.ZoneName;
      floorAndRoomKeyPair.Room = zoneName;

      //天井裏をつけないなら切る
      if (addCeilingSpaceToRoomName == false && zone.CeilingSpace == true && zoneName.EndsWith("(天井裏)"))
      {
        // Cuts off the ceiling-space suffix, so a room name A(天井裏) becomes A.
        var length = floorAndRoomKeyPair.Room.Length - "(天井裏)".Length;
        floorAndRoomKeyPair.Room = floorAndRoomKeyPair.Room.Remove(length);
      }

      GC.KeepAlive(this);
      return floorAndRoomKeyPair;
    }

    /// <summary>
    /// Room lookup at CheckModePoint using the fixed room category key.
    /// </summary>
    public Zone GetBelongRoom(bool isContainExternal)
    {
      return GetBelongZone("___ROOM___", isContainExternal);
    }

    /// <summary>
    /// Returns the first zone in the category list whose bounding range contains the point and
    /// whose zone entity confirms it, so list order decides between overlapping zones. Failing
    /// that, for room categories it can return the room below the point when the point sits in that
    /// room's ceiling space; otherwise it returns null.
    /// </summary>
    public Zone GetBelongZone(string categoryName, Point point, bool isContainExternal)
    {
      if (IsExternal)
      {
        point += ExternalBasePoint;
      }
      var arg = new ZoneInnerPointArg();
      arg.CategoryName = categoryName;
      arg.Point = point;
      var zones = Database.GetZoneList(categoryName, isContainExternal);
      for (var i = 0; i < zones.Count; i++)
      {
        var zone = zones[i];
        if (zone.SimpleRange.Contains(point))
        {
          // The bounding-range check only filters; GetInnerPoint makes the final decision.
          var checkZone = Database.FindZoneEntity(zone) as IZone;
          if (checkZone != null && checkZone.GetInnerPoint(arg))
          {
            GC.KeepAlive(this);
            return zone;
          }
        }
      }

      #region 天井裏の処理比較に用いるデータを作っておく処理
      // The ceiling-space search runs only for room categories and only when the setting allows
      // it; the setting defaults to true.
      if (ZoneCategory.IsRoomCategoryName(categoryName))
      {
        var settingKey = "RoomSetting.SeachCeilingSpaceOfRoom";
        var isSeachCeilingSpaceOfRoom = Database.Settings.GetBoolean(settingKey, true);
        if (isSeachCeilingSpaceOfRoom == true)
        {
          for (var i = 0; i < zones.Count; i++)
          {
            var zone = zones[i];
            if (zone.SimpleRange.ContainsXY(point))
            {
              #region 高さの上下関係を調査する
              var max = zone.SimpleRange.Max.Z;
              // Requires the point to lie strictly above the room's top Z, beyond the IsNearValue
              // tolerance.
              if (!(point.Z < max) && !Calc.IsNearValue(point.Z, max))
              {
                #region 天井高さを取得する
                // The point must also lie strictly below the ceiling-space height derived from
                // that top; when the two heights coincide there is no ceiling space and the zone
                // is passed over. Example: a room top of 3.0 and a ceiling height of 3.5 accept a
                // point at Z 3.2.
                var ceilingHeight = FloorHeightSetting.GetCeilingSpaceHeight(zone.SimpleRange.Max.Z);
                var ceilingMax = zone.SimpleRange.Max.Z;
                if (!Calc.IsNearValue(ceilingHeight, ceilingMax))
                {
                  if (!(point.Z > ceilingHeight) && !Calc.IsNearValue(point.Z, ceilingHeight))
                  {
                    #region 天井領域か確認
                    var checkzone = Database.FindZoneEntity(zone) as IZone;
                    if (checkzone != null && checkzone.GetInnerPoint(arg))
                    {
                      var ceilingSpaceSetting = "RoomSetting.AddCeilingSpaceToRoomName";
                      // Returns a copy, so the listed zone keeps its name; the copy's CeilingSpace
                      // flag is what later tells callers that the name carries the suffix.
                      if (Database.Settings.GetBoolean(ceilingSpaceSetting, true))
                      {
                        var newzone = new Zone();
                        newzone.Copy(zone);
                        newzone.ZoneName += "(天井裏)";
                        newzone.CeilingSpace = true;
                        GC.KeepAlive(this);
                        return newzone;
                      }
                      else
                      {
                        GC.KeepAlive(this);
                        return zone;
                      }
                    }
                    #endregion
                  }
                }
                #endregion
              }
              #endregion
            }
          }
        }
      }
      #endregion

      return null;
    }

    /// <summary>
    /// Uses the entity's CheckModePoint as the point to test.
    /// </summary>
    public Zone GetBelongZone(string categoryName, bool isContainExternal)
    {
      var point = CheckModePoint;
      return GetBelongZone(categoryName, point, isContainExternal);
    }

    /// <summary>
    /// Looks up the zone's display data (name and color) in the zone settings, including external
    /// ones when asked. Returns null when there is no zone, no zone entity or no settings entry.
    /// </summary>
    public ZoneData GetZoneInnerPoint(string categoryName, Point point, bool isContainExternal)
    {
      var zone = GetBelongZone(categoryName, point, isContainExternal);
      if (zone == null) return null;

      var entity = Database.FindZoneEntity(zone) as IZone;
      if (entity == null)
      {
        GC.KeepAlive(this);
        return null;
      }
      var zoneValues = Database.ZoneSetting;
      if (isContainExternal) zoneValues = Database.ZoneSettingWithExternal;
      var data = zoneValues.GetZoneData(entity.GetZoneCategoryName(), entity.GetZoneName());
      // A ceiling-space copy's settings entry carries the plain name, so a new entry keeps that
      // entry's color and takes the suffixed name.
      if (data != null && zone.CeilingSpace)
      {
        var zoneColor = data.Color;
        data = new ZoneData(zone.ZoneName, zoneColor);
      }
      GC.KeepAlive(this);
      return data;
    }

    /// <summary>
    /// Tests only the given zone entity instead of searching the list; returns false when it is not
    /// an IZone.
    /// </summary>
    public bool IsZoneInnerPoint(string categoryName, Point point, DbEntity checkZone)
    {
      if (IsExternal)
      {
        point += ExternalBasePoint;
      }
      var arg = new ZoneInnerPointArg();
      arg.CategoryName = categoryName;
      arg.Point = point;
      var zone = checkZone as IZone;
      if (zone != null && zone.GetInnerPoint(arg))
      {
        GC.KeepAlive(this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Joins the zone names and, when no zone was found, appends the category's outside-zone label;
    /// room and board-territory categories map to fixed labels.
    /// </summary>
    public string GetDependOnZoneWithOutsideZone(string categoryName, bool isContainExternal, string delimiter)
    {
      var existUnsetZone = false;
      var zonesTxt = GetDependOnZone(categoryName, isContainExternal, delimiter, ref existUnsetZone);

      #region 外周を調査
      if (existUnsetZone)
      {
        if (ZoneCategory.IsRoomCategoryName(categoryName))
        { zonesTxt = StringConvert.AddOutsideZoneName("部屋", zonesTxt, delimiter); }
        else if (ZoneCategory.IsBoardTerritoryCategoryName(categoryName))
        { zonesTxt = StringConvert.AddOutsideZoneName("盤の管理範囲", zonesTxt, delimiter); }
        else
        { zonesTxt = StringConvert.AddOutsideZoneName(categoryName, zonesTxt, delimiter); }
      }
      #endregion

      GC.KeepAlive(this);
      return zonesTxt;
    }

    public string GetDependOnZoneWithOutsideZone(string categoryName, bool isContainExternal)
    {
      return GetDependOnZoneWithOutsideZone(categoryName, isContainExternal, "、");
    }

    /// <summary>
    /// Returns null when GetDependOnZoneList does; otherwise the names joined by delimiter, so A
    /// and B with 、 give A、B, and an empty list gives an empty string.
    /// </summary>
    public string GetDependOnZone(string categoryName, bool isContainExternal, string delimiter, ref bool existUnsetZone)
    {
      var list = GetDependOnZoneList(categoryName, isContainExternal, ref existUnsetZone);
      if (list == null) return null;

      var txt = string.Empty;
      for (var i = 0; i < list.Count; i++)
      {
        if (i != 0)
        {
          txt += delimiter;
        }
        txt += list[i];
      }
      GC.KeepAlive(this);
      return txt;
    }

    public string GetDependOnZone(string categoryName, bool isContainExternal, ref bool existUnsetZone)
    {
      return GetDependOnZone(categoryName, isContainExternal, "、", ref existUnsetZone);
    }

    public string GetDependOnZone(string categoryName, bool isContainExternal, string delimiter)
    {
      var existUnsetZone = false;
      var zonesTxt = GetDependOnZone(categoryName, isContainExternal, delimiter, ref existUnsetZone);
      return zonesTxt;
    }

    public string GetDependOnZone(string categoryName, bool isContainExternal)
    {
      var existUnsetZone = false;
      var zonesTxt = GetDependOnZone(categoryName, isContainExternal, ref existUnsetZone);
      return zonesTxt;
    }

    /// <summary>
    /// Like the string form, but appends a fixed unset label, creating the list first because
    /// GetDependOnZoneList returns null when nothing was found.
    /// </summary>
    public List<string> GetDependOnZoneListWithOutsideZone(string categoryName, bool isContainExternal)
    {
      bool existUnsetZone = false;
      var zoneList = GetDependOnZoneList(categoryName, isContainExternal, ref existUnsetZone);
      #region 外周を調査
      if (existUnsetZone)
      {
        if (zoneList == null)
        { zoneList = new List<string>(); }

        if (ZoneCategory.IsRoomCategoryName(categoryName))
        { zoneList.Add("部屋未設定"); }
        else if (ZoneCategory.IsBoardTerritoryCategoryName(categoryName))
        { zoneList.Add("盤の管理範囲未設定"); }
        else
        { zoneList.Add(categoryName + "未設定"); }
      }
      #endregion

      GC.KeepAlive(this);
      return zoneList;
    }

    /// <summary>
    /// A zone property set by hand for the category wins; otherwise the zone at CheckModePoint is
    /// used. There are two null returns, told apart by existUnsetZone: false when zone properties
    /// are disabled, true when no zone contains the point.
    /// </summary>
    public virtual List<string> GetDependOnZoneList(string categoryName, bool isContainExternal, ref bool existUnsetZone)
    {
      var list = new List<string>();
      existUnsetZone = false;
      if (EnableZoneProperty == false) return null;
      var zoneProperty = get_ZoneProperty(categoryName);
      if (string.IsNullOrEmpty(zoneProperty) == false)
      {
        list.Add(zoneProperty);
        GC.KeepAlive(this);
        return list;
      }
      var point = CheckModePoint;
      var data = GetZoneInnerPoint(categoryName, point, isContainExternal);
      if (data != null)
      {
        list.Add(data.Name);
        GC.KeepAlive(this);
        return list;
      }

      existUnsetZone = true;
      return null;
    }

    /// <summary>
    /// True only if every category in the map matches. With no zone found, the required name must
    /// be empty; with a zone found, two empty names count as a match and otherwise the names must
    /// be exactly equal. An empty map yields true.
    /// </summary>
    public bool IsPointInZone(Dictionary<string, string> categoryZoneNamePairs, Point point, bool isContainExternal)
    {
      foreach (var key in categoryZoneNamePairs.Keys)
      {
        var zoneName = categoryZoneNamePairs[key];
        var data = GetZoneInnerPoint(key, point, isContainExternal);
        if (data == null)
        {
          if (string.IsNullOrEmpty(zoneName) == false)
          {
            GC.KeepAlive(this);
            return false;
          }
        }
        else
        {
          if (string.IsNullOrEmpty(data.Name) && string.IsNullOrEmpty(zoneName))
          {
            continue;
          }
          if (data.Name != zoneName)
          {
            GC.KeepAlive(this);
            return false;
          }
        }
      }
      return true;
    }

    public bool IsPointInZone(AggregateZone zone, Point point, bool isContainExternal)
    {
      var list = IsPointInZone(zone.ZoneValueList, point, isContainExternal);
      GC.KeepAlive(this);
      return list;
    }

    /// <summary>
    /// Builds zone property data from each category's ZoneProperty_ parameter or, when that is
    /// empty, from the zone at BasePoint. The same propertiesOnZone instance is reused for every
    /// category, and zonePropertyData is cleared before each Add, so the result holds that one
    /// instance. The geometry origin is ExternalBasePoint for external entities and the world
    /// origin otherwise.
    /// </summary>
    public virtual PropertiesOnZones GetBelongZonePropertyData(List<string> zoneCategoryNameList, AggregateZones aggregateZones, bool isContainExternal, bool ignoreBendRoute)
    {
      if (EnableZoneProperty == false)
        return null;

      var zonePropertyData = new PropertiesOnZones();
      var propertiesOnZone = new PropertiesOnZone();
      var point = new Point(0, 0, 0);

      if (IsExternal)
      {
        point = ExternalBasePoint;
      }

      foreach (var category in zoneCategoryNameList)
      {
        var zoneInfo = GetParameter("ZoneProperty_" + category);
        if (string.IsNullOrEmpty(zoneInfo))
        {
          var basePoint = this.BasePoint;
          var data = GetZoneInnerPoint(category, basePoint, isContainExternal);
          if (data != null)
          {
            zonePropertyData.Clear();
            propertiesOnZone.AddZoneName(category, data.Name);
            propertiesOnZone.ClearData();
            var propertyData = new PropertyDataOnZone();
            basePoint = this.BasePoint;
            propertyData.InitGeometryInfo(point, basePoint);
            propertiesOnZone.Add(propertyData);
            zonePropertyData.Add(propertiesOnZone);
          }
        }
        else
        {
          zonePropertyData.Clear();
          propertiesOnZone.AddZoneName(category, zoneInfo);
          propertiesOnZone.ClearData();
          var propertyData = new PropertyDataOnZone();
          var basePoint = this.BasePoint;
          propertyData.InitGeometryInfo(point, basePoint);
          propertiesOnZone.Add(propertyData);
          zonePropertyData.Add(propertiesOnZone);
        }
      }

      // When no category resolved, the result is a single entry with an empty category and an
      // empty zone name.
      if (zonePropertyData.Count == 0)
      {
        zonePropertyData = new PropertiesOnZones();
        propertiesOnZone.Clear();
        propertiesOnZone.AddZoneName(string.Empty, string.Empty);
        var propertyData = new PropertyDataOnZone();
        var basePoint = this.BasePoint;
        propertyData.InitGeometryInfo(point, basePoint);
        propertiesOnZone.Add(propertyData);
        zonePropertyData.Add(propertiesOnZone);
      }
      GC.KeepAlive(this);
      return zonePropertyData;
    }

    #endregion
    #endregion
  }
}
