/*
 * Builds tank-bottom, tank-bottom-edge and tank-bottom-rib special shapes from the design panel's
 * pen settings, the active creation panel and a picked point. For each shape kind, the start
 * handler sets the prompt and world-point picking, and the mouse-move handler rebuilds the shape
 * in the shared entity field and repaints as a preview. The selection-change handler rebuilds from
 * the first picked point, validates, then flushes or cancels the pending update and resets state.
 * The Create methods call CreateEntity only when entity does not already hold a SpecialShape, so
 * successive moves keep updating the same shape.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using System.Collections.Specialized;
using ValleLia.Entities.General;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Databases;
using static ValleLia.Entities.General.SpecialShape;

namespace ValleLia.Commands.General
{
  public partial class Figure3DCreate : MultiPointsCommand
  {
    #region デリゲート

    /// <summary>
    /// Callback shapes for the panel-mode, start, point-move and line/point selection-change steps;
    /// the OnStart, OnMovePoint and OnSelectChangedPoint methods below match these signatures.
    /// </summary>
    public delegate void delegateModePanelChanged();
    public delegate void delegateOnStart();
    public delegate void delegateOnMovePoint(SelectedPoint tempItem);
    public delegate void delegateOnSelectChangedLine();
    public delegate void delegateOnSelectChangedPoint();

    #endregion デリゲート


    #region コマンドメソッド

    /// <summary>
    /// タンク底面を作成します。
    /// </summary>
    public void CreateTankBottom(SelectedPoint p1)
    {
      // A fresh primitive is built on every call, so no panel value from an earlier move carries
      // over.
      var prim = new ValleLia.Primitives.TankBottom();
      prim.PenColor = DesignPanel.Color;
      prim.PenWidth = DesignPanel.Width;
      prim.PenPattern = DesignPanel.Pattern;
      prim.Paint = DesignPanel.Paint;
      // Null when entity is empty or holds another type, which leads to a new SpecialShape further
      // down.
      SpecialShape specialShape = entity as SpecialShape;

      // Requires the active panel to be a TankBottomCreatePanel; otherwise panel is null and the
      // first property read below throws.
      var panel = this.panel as TankBottomCreatePanel;

      // The picked point's normal and direction vector orient the primitive.
      prim.Normal = p1.Normal;
      prim.Vector = p1.Vector;

      // The panel's R-bottom choice is the primitive's shape flag as it is.
      prim.ShapeType = panel.IsSelectShape;
      prim.SkirtHeight = panel.SkirtHeight;
      prim.LeftWidth = panel.LeftWidth;
      prim.RightWidth = panel.RightWidth;
      prim.Width = panel.Width;
      prim.Offset1 = panel.Offset1;
      prim.Offset2 = panel.Offset2;
      // Slope mode sets Height and circular mode sets Radius; whichever is not set keeps the
      // primitive's own default.
      if (panel.IsSelectSlope)
      {
        prim.Height = panel.Height;
      }
      else
      {
        prim.Radius = panel.Radius;
      }

      // Panel index 0, 1 or 2 picks the groove flag; any other index leaves GrooveType at its
      // default.
      switch (panel.GrooveType)
      {
        case 0:
          prim.GrooveType = TankBottom.GrooveTypeFlag.None;
          break;
        case 1:
          prim.GrooveType = TankBottom.GrooveTypeFlag.InsideFill;
          break;
        case 2:
          prim.GrooveType = TankBottom.GrooveTypeFlag.OutsideFill;
          break;
      }

      // Shifts the base by the vector from the chosen reference point to the pick, which puts that
      // reference on the pick when it moves with the base. Example: pick (10,0,0) with TopPoint
      // (10,5,0) gives base (10,-5,0). The size fields must already be set, because the reference
      // points are read here. Index 0 anchors the base itself; an unknown index leaves BasePoint
      // unset.
      switch (panel.ArrBasePosition)
      {
        case 0:
          prim.BasePoint = p1.Point;
          break;
        case 1:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.TopPoint);
          break;
        case 2:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.BottomPoint);
          break;
        case 3:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftBottomPoint);
          break;
        case 4:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftTopPoint);
          break;
        case 5:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightBottomPoint);
          break;
        case 6:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightTopPoint);
          break;
      }

      // Reuse keeps a single shape across mouse moves instead of creating one per move.
      if (specialShape == null)
      {
        specialShape = (SpecialShape)CreateEntity(typeof(SpecialShape));
      }
      string floor = p1.BaseFloor;
      Viewport viewport = p1.Viewport;
      Layout layout = p1.Layout;
      // Mode, layout, viewport and floor are set before the primitive is attached and the shape is
      // rotated.
      specialShape.SetCommonMode(layout, viewport, DesignPanel.ModelMode, floor);
      specialShape.SetPrimitive(prim);
      // argRotate and dialog are shared fields. Rotating about the pick keeps the picked point
      // fixed, so the anchoring above survives the dialog's rotation.
      argRotate.BasePoint = p1.Point;
      Matrix matrix = dialog.RotateMatrix;
      argRotate.RotateMatrix = matrix;
      specialShape.Rotate(argRotate);
      // Reads BaseFloor only after SetCommonMode has been given the pick's floor.
      specialShape.LayerID = GetLayerIDAndFloorCheck(specialShape.BaseFloor);
      if (viewport != null)
      {
        // The pick's Z becomes the height from zero only when the viewport enables height revision
        // and the pick has a non-empty floor.
        if (viewport.EnabledPointReviseHeight && string.IsNullOrEmpty(p1.BaseFloor) == false) specialShape.HeightFromZero = p1.Point.Z;
      }

      // Storing the shape lets the next move reuse it and lets the selection handler validate and
      // commit it.
      entity = specialShape;
    }

    /// <summary>
    /// タンク底面(端部)[開始]イベント。
    /// </summary>
    public void OnStartTankBottomEdge()
    {
      OperationMessage = "タンク底面(端部)を配置する位置を指定します";
      // Points are picked in world coordinates rather than on a work plane.
      selectPoint.PointOnWorldMode = true;
    }

    /// <summary>
    /// タンク底面(端部)[MouseMove]イベント。
    /// </summary>
    public void OnMovePointTankBottomEdge(SelectedPoint tempItem)
    {
      // Rebuilds the preview at the cursor on every move; the entity is committed only on
      // selection change.
      CreateTankBottomEdge(tempItem);
      Invalidate();
    }

    /// <summary>
    /// タンク底面(端部)[選択変更イベント]
    /// </summary>
    public void OnSelectChangedPointTankBottomEdge()
    {
      // Commits from the first picked point. Extra points are ignored and cleared along with it.
      if (selectPoint.Count >= 1)
      {
        CreateTankBottomEdge(selectPoint[0]);
        var sc = new StringCollection();
        // CheckParameters collects messages in sc. On failure they are shown and the pending
        // update is discarded instead of flushed.
        if (entity.CheckParameters(sc))
        {
          FlushUpdateEntities();
        }
        else
        {
          Message.Error(sc);
          CancelUpdateEntities();
        }
        Invalidate();
        // Clearing entity and the picks makes the next move start a new shape.
        entity = null;
        selectPoint.Clear();
      }
      else if (entity != null)
      {
        CancelUpdateEntities();
        entity = null;
        Invalidate();
      }
    }

    /// <summary>
    /// タンク底面(端部)を作成します。
    /// </summary>
    public void CreateTankBottomEdge(SelectedPoint p1)
    {
      var prim = new ValleLia.Primitives.TankBottomEdge();
      prim.PenColor = DesignPanel.Color;
      prim.PenWidth = DesignPanel.Width;
      prim.PenPattern = DesignPanel.Pattern;
      prim.Paint = DesignPanel.Paint;
      SpecialShape specialShape = entity as SpecialShape;

      // Needs a TankBottomEdgeCreatePanel to be active, or the reads below throw.
      var panel = this.panel as TankBottomEdgeCreatePanel;

      prim.Normal = p1.Normal;
      prim.Vector = p1.Vector;

      prim.ShapeType = panel.IsSelectShape;

      prim.EdgeRadius = panel.EdgeRadius;
      prim.SkirtHeight = panel.SkirtHeight;
      prim.Width = panel.Width;
      prim.Offset1 = panel.Offset1;
      prim.Offset2 = panel.Offset2;
      // Notch is copied as is; NotchType below sets how it is filled.
      prim.Notch = panel.Notch;

      if (panel.IsSelectSlope)
      {
        prim.Height = panel.Height;
      }
      else
      {
        prim.Radius = panel.Radius;
      }

      // Indices 0 to 2 pick the bottom-edge flag; any other index keeps the default.
      switch (panel.BottomEdgeType)
      {
        case 0:
          prim.BottomEdgeType = TankBottomEdge.BottomEdgeTypeFlag.None;
          break;
        case 1:
          prim.BottomEdgeType = TankBottomEdge.BottomEdgeTypeFlag.Bottom;
          break;
        case 2:
          prim.BottomEdgeType = TankBottomEdge.BottomEdgeTypeFlag.Outside;
          break;
      }

      switch (panel.GrooveType)
      {
        case 0:
          prim.GrooveType = TankBottomEdge.GrooveTypeFlag.None;
          break;
        case 1:
          prim.GrooveType = TankBottomEdge.GrooveTypeFlag.InsideFill;
          break;
        case 2:
          prim.GrooveType = TankBottomEdge.GrooveTypeFlag.OutsideFill;
          break;
      }

      // NotchType reuses GrooveTypeFlag values, with the same 0 to 2 mapping as the groove.
      switch (panel.NotchType)
      {
        case 0:
          prim.NotchType = TankBottomEdge.GrooveTypeFlag.None;
          break;
        case 1:
          prim.NotchType = TankBottomEdge.GrooveTypeFlag.InsideFill;
          break;
        case 2:
          prim.NotchType = TankBottomEdge.GrooveTypeFlag.OutsideFill;
          break;
      }

      // Indices 0 to 3 map to none, hidden, bold line and visible line; other indices keep the
      // default.
      switch (panel.EdgeType)
      {
        case 0:
          prim.EdgeType = TankBottomEdge.EdgeTypeFlag.None;
          break;
        case 1:
          prim.EdgeType = TankBottomEdge.EdgeTypeFlag.VisibleNone;
          break;
        case 2:
          prim.EdgeType = TankBottomEdge.EdgeTypeFlag.BoldLine;
          break;
        case 3:
          prim.EdgeType = TankBottomEdge.EdgeTypeFlag.VisibleLine;
          break;
      }

      // Same anchoring as the tank bottom, with six reference positions including LeftCenterPoint.
      switch (panel.ArrBasePosition)
      {
        case 0:
          prim.BasePoint = p1.Point;
          break;
        case 1:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftBottomPoint);
          break;
        case 2:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftTopPoint);
          break;
        case 3:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightBottomPoint);
          break;
        case 4:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightTopPoint);
          break;
        case 5:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftCenterPoint);
          break;
      }

      if (specialShape == null)
      {
        specialShape = (SpecialShape)CreateEntity(typeof(SpecialShape));
      }
      string floor = p1.BaseFloor;
      Viewport viewport = p1.Viewport;
      Layout layout = p1.Layout;
      specialShape.SetCommonMode(layout, viewport, DesignPanel.ModelMode, floor);
      specialShape.SetPrimitive(prim);
      argRotate.BasePoint = p1.Point;
      Matrix matrix = dialog.RotateMatrix;
      argRotate.RotateMatrix = matrix;
      specialShape.Rotate(argRotate);
      specialShape.LayerID = GetLayerIDAndFloorCheck(specialShape.BaseFloor);
      if (viewport != null)
      {
        if (viewport.EnabledPointReviseHeight && string.IsNullOrEmpty(p1.BaseFloor) == false) specialShape.HeightFromZero = p1.Point.Z;
      }

      entity = specialShape;
    }

    /// <summary>
    /// タンク底リブ[開始]イベント。
    /// </summary>
    public void OnStartTankBottomRib()
    {
      // Prompt shown while the rib's position is picked.
      OperationMessage = "タンク底リブを配置する位置を指定します";
      selectPoint.PointOnWorldMode = true;
    }

    /// <summary>
    /// タンク底リブ[MouseMove]イベント。
    /// </summary>
    public void OnMovePointTankBottomRib(SelectedPoint tempItem)
    {
      // Live preview, as for the other shapes.
      CreateTankBottomRib(tempItem);
      Invalidate();
    }

    /// <summary>
    /// タンク底リブ[SelectedChange]
    /// </summary>
    public void OnSelectChangedPointTankBottomRib()
    {
      // Same commit-or-cancel flow as the edge: validate, flush or cancel, then reset.
      if (selectPoint.Count >= 1)
      {
        CreateTankBottomRib(selectPoint[0]);
        var sc = new StringCollection();
        if (entity.CheckParameters(sc))
        {
          FlushUpdateEntities();
        }
        else
        {
          Message.Error(sc);
          CancelUpdateEntities();
        }
        Invalidate();
        entity = null;
        selectPoint.Clear();
      }
      else if (entity != null)
      {
        CancelUpdateEntities();
        entity = null;
        Invalidate();
      }
    }

    /// <summary>
    /// タンク底リブを作成します。
    /// </summary>
    public void CreateTankBottomRib(SelectedPoint p1)
    {
      var prim = new ValleLia.Primitives.TankBottomRib();
      prim.PenColor = DesignPanel.Color;
      prim.PenWidth = DesignPanel.Width;
      prim.PenPattern = DesignPanel.Pattern;
      prim.Paint = DesignPanel.Paint;
      SpecialShape specialShape = entity as SpecialShape;

      // Needs a TankBottomRibCreatePanel to be active, or the reads below throw.
      var panel = this.panel as TankBottomRibCreatePanel;

      prim.Normal = p1.Normal;
      prim.Vector = p1.Vector;
      prim.Width = panel.Width;
      prim.Thickness = panel.Thickness;
      // Slope mode sets Height1 and circular mode sets Radius; Height2 is set in both modes.
      if (panel.IsSelectSlope)
      {
        prim.Height1 = panel.Height1;
      }
      else
      {
        prim.Radius = panel.Radius;
      }
      prim.Height2 = panel.Height2;
      prim.Offset1 = panel.Offset1;
      prim.Offset2 = panel.Offset2;

      // Nine anchors: index 0 is the base, and 1 to 8 are the corners of the upper and lower
      // parts, each shifted onto the pick as above.
      switch (panel.ArrBasePosition)
      {
        case 0:
          prim.BasePoint = p1.Point;
          break;
        case 1:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightTopPointOfUpper);
          break;
        case 2:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightTopPointOfLower);
          break;
        case 3:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftTopPointOfUpper);
          break;
        case 4:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftTopPointOfLower);
          break;
        case 5:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightBottomPointOfUpper);
          break;
        case 6:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.RightBottomPointOfLower);
          break;
        case 7:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftBottomPointOfUpper);
          break;
        case 8:
          prim.BasePoint = p1.Point;
          prim.BasePoint += (prim.BasePoint - prim.LeftBottomPointOfLower);
          break;
      }

      if (specialShape == null)
      {
        specialShape = (SpecialShape)CreateEntity(typeof(SpecialShape));
      }
      string floor = p1.BaseFloor;
      Viewport viewport = p1.Viewport;
      Layout layout = p1.Layout;
      specialShape.SetCommonMode(layout, viewport, DesignPanel.ModelMode, floor);
      specialShape.SetPrimitive(prim);
      argRotate.BasePoint = p1.Point;
      Matrix matrix = dialog.RotateMatrix;
      argRotate.RotateMatrix = matrix;
      // Rotation, layer and height handling match the other two shapes.
      specialShape.Rotate(argRotate);
      specialShape.LayerID = GetLayerIDAndFloorCheck(specialShape.BaseFloor);
      if (viewport != null)
      {
        if (viewport.EnabledPointReviseHeight && string.IsNullOrEmpty(p1.BaseFloor) == false) specialShape.HeightFromZero = p1.Point.Z;
      }

      entity = specialShape;
    }

    #endregion コマンドメソッド
  }
}
