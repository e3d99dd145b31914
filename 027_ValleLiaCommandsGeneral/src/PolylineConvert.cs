/*
 * Splits selected polylines into separate line segments, or joins selected lines and open
 * polylines whose ends meet into new polylines. OnInitialize reads the action name from cmd[3] and
 * keeps the selection. OnStart hands that selection to the command, and OnEnter fetches its
 * entities, runs the chosen conversion and ends the command. Both conversions create new entities
 * through CreateEntity, delete the originals and flush the updates once at the end.
 * OnCommandStatus disables the join command while fewer than two entities are selected.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using static ValleLia.Application;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General;

public class PolylineConvert : Command
{
  /// <summary>
  /// Stored by OnInitialize and read by OnStart and OnEnter.
  /// </summary>
  private SelectEntity selectEntity;
  /// <summary>
  /// Set from cmd[3] in OnInitialize and used by OnEnter to pick the conversion.
  /// </summary>
  private PolylineConvert.Action action;

  public PolylineConvert()
  {
  }

  /// <summary>
  /// Each polyline gets one Line per pair of consecutive points, plus a closing segment when
  /// Closed; for example, a closed four-point polyline yields three segments plus one closing line.
  /// Other entity types are skipped.
  /// </summary>
  private void DivideToLine(DbEntities entities)
  {
    IEnumerator enumerator = entities.GetEnumerator();
    try
    {
      while (enumerator.MoveNext())
      {
        DbEntity dbEntity = (DbEntity) enumerator.Current;
        if (!(dbEntity is Polyline polyline))
          continue;
        // A group ID of zero is replaced with a new one, so the segments of one polyline share a
        // group.
        uint uint32 = polyline.GroupID;
        if (uint32 == 0U)
          uint32 = GetNewGroupID();
        PointArray points = polyline.Points;
        for (int index = 1; index < points.Count; ++index)
        {
          Line entity = (Line) CreateEntity(typeof (Line));
          entity.CopyCommonMember((CommonEntity) polyline);
          entity.GroupID = uint32;
          entity.StartPoint = points[index - 1];
          entity.EndPoint = points[index];
        }
        if (polyline.Closed)
        {
          Line entity = (Line) CreateEntity(typeof (Line));
          entity.CopyCommonMember((CommonEntity) polyline);
          entity.GroupID = uint32;
          entity.StartPoint = points[points.Count - 1];
          entity.EndPoint = points[0];
        }
        // The polyline is deleted only after all of its replacement lines exist.
        polyline.Delete();
      }
    }
    finally
    {
      (enumerator as IDisposable)?.Dispose();
    }
    FlushUpdateEntities();
  }

  private void JoinToPolyline(DbEntities entities)
  {
    bool anyJoined = false;
    // The list is a working copy, so matched entities can be removed while scanning, and each seed
    // is compared only with entities after it.
    List<CommonEntity> lineEntities = entities.Values.OfType<CommonEntity>().ToList<CommonEntity>();
    for (int index1 = 0; index1 < lineEntities.Count; ++index1)
    {
      CommonEntity commonEntity1 = lineEntities[index1];
      PointArray pointArray = new PointArray();
      bool seedJoined = false;
      if (commonEntity1.GetType() == typeof (Polyline))
      {
        Polyline polyline1 = (Polyline) commonEntity1;
        // Closed polylines cannot be extended, so they are not used as seeds.
        if (polyline1.Closed)
          continue;
        pointArray.Add(polyline1.Points);
      }
      else if (commonEntity1.GetType() == typeof (Line))
      {
        Line line1 = (Line) commonEntity1;
        pointArray.Add(line1.StartPoint);
        pointArray.Add(line1.EndPoint);
      }
      else
        continue;
      bool joined;
      // Repeats until a whole pass attaches nothing; the break after each join restarts the scan
      // because the list has shifted and the chain ends have moved.
      do
      {
        joined = false;
        for (int index2 = index1 + 1; index2 < lineEntities.Count; ++index2)
        {
          CommonEntity lhs = lineEntities[index2];
          // A candidate must share pen, layer and space settings with the seed.
          if (!this.EqualsParameters(lhs, commonEntity1))
            continue;
          if (lhs.GetType() == typeof (Polyline))
          {
            Polyline polyline2 = (Polyline) lhs;
            if (!polyline2.Closed)
            {
              PointArray points1 = polyline2.Points;
              // The point that the candidate shares with the chain is skipped. For example, with
              // chain [A,B] and candidate [B,C,D], the second branch appends C and D to give
              // [A,B,C,D].
              if (points1[0].IsNear(pointArray[0]))
              {
                // Inserting at index 0 one point at a time reverses the order: candidate [A,P,Q]
                // touching the chain start A gives [Q,P,A,...].
                for (int index3 = 1; index3 < points1.Count; ++index3)
                  pointArray.Insert(0, points1[index3]);
                joined = true;
              }
              else if (points1[0].IsNear(pointArray[pointArray.Count - 1]))
              {
                for (int index4 = 1; index4 < points1.Count; ++index4)
                  pointArray.Add(points1[index4]);
                joined = true;
              }
              else if (points1[points1.Count - 1].IsNear(pointArray[0]))
              {
                // The candidate's end touches the chain start, so its points are walked backwards
                // from the second-to-last and each is put in front, which keeps their order.
                for (int index5 = points1.Count - 2; index5 >= 0; --index5)
                  pointArray.Insert(0, points1[index5]);
                joined = true;
              }
              else if (points1[points1.Count - 1].IsNear(pointArray[pointArray.Count - 1]))
              {
                for (int index6 = points1.Count - 2; index6 >= 0; --index6)
                  pointArray.Add(points1[index6]);
                joined = true;
              }
            }
          }
          else if (lhs.GetType() == typeof (Line))
          {
            Line line2 = (Line) lhs;
            // Assumed true and reset below if neither endpoint of the line touches either end of
            // the chain.
            joined = true;
            if (line2.StartPoint.IsNear(pointArray[0]))
              pointArray.Insert(0, line2.EndPoint);
            else if (line2.StartPoint.IsNear(pointArray[pointArray.Count - 1]))
              pointArray.Add(line2.EndPoint);
            else if (line2.EndPoint.IsNear(pointArray[0]))
              pointArray.Insert(0, line2.StartPoint);
            else if (line2.EndPoint.IsNear(pointArray[pointArray.Count - 1]))
              pointArray.Add(line2.StartPoint);
            else
              joined = false;
          }
          if (joined)
          {
            // Removing the candidate from the list keeps later seeds and passes from using it
            // again.
            lhs.Delete();
            lineEntities.RemoveAt(index2);
            seedJoined = true;
            break;
          }
        }
      }
      while (joined);
      // A new polyline is built only when something was attached; a seed with no match is left as
      // it is.
      if (seedJoined)
      {
        Polyline entity = (Polyline) CreateEntity(typeof (Polyline));
        entity.CopyCommonMember(commonEntity1);
        entity.Points.Add(pointArray);
        Point endPoint = entity.EndPoint;
        // When the chain ends where it began, the duplicate last point is dropped and the polyline
        // is marked closed.
        if (entity.StartPoint.IsNear(endPoint))
        {
          entity.RemoveAtPoint(entity.Count - 1);
          entity.Closed = true;
        }
        // The point cleanups run after Closed is set, because the closed state is passed to
        // RemoveOnLinePoint.
        entity.Points.RemoveNearPoint(false);
        entity.Points.RemoveOnLinePoint(entity.Closed);
        commonEntity1.Delete();
        anyJoined = true;
      }
    }
    // A flush happens only if at least one polyline was built; otherwise an information message
    // explains the conditions for joining.
    if (anyJoined)
    {
      FlushUpdateEntities();
      GC.KeepAlive(this);
    }
    else
    {
      Message.Information("\n");
      Message.Information("ポリラインに結合できませんでした");
      Message.Information("結合する線､ポリラインはレイヤー、色､太さ､線種､ペイント､CG色が同じで､");
      Message.Information("始点または終点が繋がっている必要があります。");
      Message.Information("\n");
      GC.KeepAlive(this);
    }
  }

  /// <summary>
  /// Pen color, width and pattern, CG color and layer must all match. Model-space entities must
  /// also share the viewport name, and other entities must share the layout ID.
  /// </summary>
  private bool EqualsParameters(CommonEntity entity1, CommonEntity entity2)
  {
    int penMatches;
    if (entity1.PenColor == entity2.PenColor && entity1.PenWidth == entity2.PenWidth && entity1.PenPattern == entity2.PenPattern && entity1.CGColor == entity2.CGColor)
      penMatches = 1;
    else
      penMatches = 0;
    if (penMatches == 0)
    {
      GC.KeepAlive(this);
      return false;
    }
    if (entity1.LayerID != entity2.LayerID)
    {
      GC.KeepAlive(this);
      return false;
    }
    int sameViewport;
    if (entity1.IsModel)
    {
      if (entity2.IsModel && entity1.ViewportName == entity2.ViewportName)
        sameViewport = 1;
      else
        sameViewport = 0;
      GC.KeepAlive(this);
      return sameViewport != 0;
    }
    int sameLayout;
    if (!entity2.IsModel && entity1.LayoutID == entity2.LayoutID)
      sameLayout = 1;
    else
      sameLayout = 0;
    GC.KeepAlive(this);
    return sameLayout != 0;
  }

  public static void OnCommandStatus(
    string cmd3,
    SelectEntity selectEntity,
    ValleLia.Tools.CommandStatus status)
  {
    status.Enabled = true;
    // Only the join command needs at least two entities.
    if (!(cmd3 == "JoinToPolyline") || selectEntity.Count >= 2)
      return;
    status.Enabled = false;
  }

  /// <summary>
  /// ObjectStart records whether anything is selected. Setup fails unless cmd has at least four
  /// items and cmd[3] names one of the two actions.
  /// </summary>
  public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
  {
    int hasSelection;
    if (selectEntity.Count < 1)
      hasSelection = 0;
    else
      hasSelection = 1;
    bool canStart = hasSelection != 0;
    this.ObjectStart = canStart;
    if (!canStart)
      return false;
    if (cmd.Length <= 3)
      return false;
    if (cmd[3] == "DivideToLine")
    {
      this.action = PolylineConvert.Action.DivideToLine;
    }
    else
    {
      if (!(cmd[3] == "JoinToPolyline"))
        return false;
      this.action = PolylineConvert.Action.JoinToPolyline;
    }
    this.selectEntity = selectEntity;
    return true;
  }

  public override void OnStart() => this.SelectItem = (SelectItem) this.selectEntity;

  public override void OnEnter()
  {
    DbEntities entities = this.selectEntity.GetEntities();
    switch (this.action)
    {
      case PolylineConvert.Action.DivideToLine:
        this.DivideToLine(entities);
        break;
      case PolylineConvert.Action.JoinToPolyline:
        this.JoinToPolyline(entities);
        break;
    }
    // The command ends after one conversion, whether or not anything was joined.
    this.CommandEnd();
  }

  private enum Action
  {
    DivideToLine,
    JoinToPolyline,
  }
}
