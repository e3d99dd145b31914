/*
 * Runs an interactive drawing command with two modes, chosen in OnInitialize from the fourth
 * command word: Offset draws surface lines traced around selected walls, pillars, beams and
 * floors, and Hatching draws material-symbol strokes inside them. The user picks entities, which
 * OnSelectingEntity filters through IsEnabledSelectingEntity, and then picks a point.
 * OnSelectChangedPoint checks the view with CheckWarningCreateEntity, asks the shared
 * TerritoryCalculator for shapes around that point, converts them back to model space as lines,
 * polylines, arcs or points, and flushes them. Panel events rebuild the preview or re-filter the
 * selection, and they share the calculator's Enabled flags, processType, selectedViewport and the
 * isInit guard. OnInitialize must run first, because it creates the calculator and the panels the
 * other handlers read.
 */
namespace ValleLia.Commands.Architecture;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Viewport = ValleLia.Drawing.Viewport;
using ValueType = System.ValueType;

/// <summary>
/// 分割コマンドのクラスです。
/// </summary>
public partial class TerritoryDivide : Command
{
    #region 定数

    /// <summary>
    /// Tolerance used in three places: a line whose ends are this close in XY is drawn as a point,
    /// a hatching size below it yields no strokes, and a hatching pitch below it produces the pitch
    /// warning.
    /// </summary>
    private const double epsilonDivision = 0.001;
    /// <summary>
    /// Initial layer key for Offset output, passed to both AddLayerPanel in OnInitialize and
    /// SetLayerInitial in OnStart so the two agree.
    /// </summary>
    private const string OffsetLayerInitialKey = "建築\\仕上げ線\\";
    /// <summary>
    /// Initial layer key for Hatching output, used in the same two places as the Offset key.
    /// </summary>
    private const string HatchingLayerInitialKey = "建築\\材質記号\\";

    #endregion

    #region 定義

    /// <summary>
    /// Set once in OnInitialize from cmd[3]; almost every handler branches on it.
    /// </summary>
    private enum ProcessTypeFlags { Offset, Hatching }

    #endregion

    #region メンバ変数

    /// <summary>
    /// Created in OnInitialize. Its Enabled* flags decide which entity kinds take part in the
    /// territory calculation and, for RC hatching, which entities may be selected.
    /// </summary>
    private TerritoryCalculator territoryCalculator;

    /// <summary>
    /// Exists only in Offset mode; its OffsetInterval, scaled by the viewport, sets the distance of
    /// the surface lines.
    /// </summary>
    private TerritoryDivideOffsetPanel panelOffset;
    /// <summary>
    /// Exists only in Hatching mode. Code that reads HatchingType either checks this for null first
    /// or runs only in Hatching mode.
    /// </summary>
    private TerritoryDivideHatchingPanel panelHatching;
    /// <summary>
    /// Present while the hatching type is RC. HatchingTypeChanged creates and disposes it, and
    /// ChangeStartTypeForRC may create it. CheckedEntityChanged and SetOperationMessage dereference
    /// it whenever the type is RC.
    /// </summary>
    private TerritoryDivideHatchingEntityPanel panelHatchingEntity;
    /// <summary>
    /// Created only in Offset mode when Application.DebugFlags is enabled; it adds a second pass
    /// that draws the raw territory outline.
    /// </summary>
    private TerritoryDivideDebugPanel panelDebug;

    /// <summary>
    /// The selection collection handed to OnInitialize. Entities are removed from it when they stop
    /// passing the filter, and it is cleared when the command ends or after a hatching commit.
    /// </summary>
    private SelectEntity selectEntity;
    private SelectPoint selectPoint;
    /// <summary>
    /// When non-null, ParamChanged regenerates the preview from this point. OnLeavePoint, OnBack
    /// and OnSelectChangedPoint reset it to null.
    /// </summary>
    private SelectedPoint selectedPoint;
    /// <summary>
    /// Viewport whose TransformMatrix, TransformScale and reverse matrix convert between model
    /// coordinates and the scaled space the shapes are computed in. OnSelectChangedPoint does
    /// nothing while it is null.
    /// </summary>
    private Viewport selectedViewport;

    private ProcessTypeFlags processType;
    /// <summary>
    /// True only while OnInitialize runs, so that CheckedEntityChanged ignores checkbox and type
    /// changes made during setup, including those made by ChangeStartTypeForRC.
    /// </summary>
    private bool isInit;

    #endregion

    #region コンストラクタ

    /// <summary>
    /// 分割コマンドのクラスの初期化を行います。
    /// </summary>
    public TerritoryDivide()
    {
    }

    #endregion

    #region メソッド、静的メソッド

    /// <summary>
    /// エンティティの選択が可能かどうかを取得します。
    /// </summary>
    /// <param name="entity">エンティティを指定します。</param>
    /// <param name="territoryCalculator">TerritoryCalculatorクラスを指定します。</param>
    /// <param name="isHatching">ハッチングならtrueを指定します。</param>
    /// <param name="isRC">RCを指定します。</param>
    /// <returns>選択が可能ならtrueが返ります。</returns>
    private static bool IsEnabledSelectingEntity(DbEntity entity, TerritoryCalculator territoryCalculator, bool isHatching, bool isRC)
    {
        // RC hatching branch. An entity passes only if its exact runtime type is AWall, APillar,
        // ABeam, AFloor or MachineFoundation and the matching calculator flag is on. A null
        // calculator, as OnCommandStatus passes, counts as every flag on. Subclasses fail because
        // GetType is compared for equality.
        if(isHatching && isRC)
        {
            // Read the nested conditional in two stages. If the type-and-flag test fails, the
            // result is false. Otherwise it is false for WallRod or FloorRod pillars and FloorRod
            // beams, and true for everything else. Example: an APillar of type WallRod with
            // EnabledPillar on passes the first stage, then returns false at the second.
            return (entity.GetType() == typeof(AWall) && (territoryCalculator == null || territoryCalculator.EnabledWall)) ||
                (entity.GetType() == typeof(APillar) && (territoryCalculator == null || territoryCalculator.EnabledPillar)) ||
                (entity.GetType() == typeof(ABeam) && (territoryCalculator == null || territoryCalculator.EnabledBeam)) ||
                (entity.GetType() == typeof(AFloor) && (territoryCalculator == null || territoryCalculator.EnabledFloor)) ||
                (entity.GetType() == typeof(MachineFoundation) && (territoryCalculator == null || territoryCalculator.EnabledMachineFoundation)) ?
                ((entity.GetType() == typeof(APillar) && ((APillar)entity).Type == APillar.PillarType.WallRod) ||
                (entity.GetType() == typeof(APillar) && ((APillar)entity).Type == APillar.PillarType.FloorRod) ? false :
                (entity.GetType() == typeof(ABeam) &&
                ((ABeam)entity).Type == ABeam.BeamType.FloorRod ? false : true)) : false;
        }
        else
        {
            // Outside RC hatching, other hatching types accept only walls, and Offset accepts
            // walls, pillars, beams and floors but not machine foundations. The calculator flags
            // are not consulted on this branch; geometric tests follow.
            bool result = isHatching ? (entity.GetType() == typeof(AWall)) : 
                (entity.GetType() == typeof(AWall) || entity.GetType() == typeof(APillar) || entity.GetType() == typeof(ABeam) || entity.GetType() == typeof(AFloor)) ? true : false;

            if(result)
            {
                if(entity.GetType() == typeof(AWall))
                {
                    AWall wall = (AWall)entity;
                    // A wall is rejected when its Normal fails IsNearXY, or when it is a
                    // Normal-type wall with a nonzero thickness offset.
                    if(!wall.Normal.IsNearXY() || (wall.Type == AWall.WallType.Normal && wall.OffsetOfThickness != 0))
                    { result = false; }
                }

                if(entity.GetType() == typeof(APillar))
                {
                    APillar pillar = (APillar)entity;
                    // A pillar is rejected when its Normal fails IsNearXY, when it is a WallRod or
                    // FloorRod, or when it has any width or height offset.
                    if(!pillar.Normal.IsNearXY() || pillar.Type == APillar.PillarType.WallRod || pillar.Type == APillar.PillarType.FloorRod ||
                        pillar.OffsetOfWidth != 0 || pillar.OffsetOfHeight != 0)
                    { result = false; }
                }

                if(entity.GetType() == typeof(ABeam))
                {
                    ABeam beam = (ABeam)entity;
                    // A beam is rejected for a failed Normal test or FloorRod type. A Normal-type
                    // beam is also rejected if either end has a cut angle of 0 without a HideLine
                    // haunch, or if it has a nonzero back offset.
                    if(!beam.Normal.IsNearXY() || beam.Type == ABeam.BeamType.FloorRod ||
                        (beam.Type == ABeam.BeamType.Normal &&
                        ((beam.CutAngle1 == 0 && beam.HaunchStyle1 != ABeam.HaunchStyle.HideLine) ||
                        (beam.CutAngle2 == 0 && beam.HaunchStyle2 != ABeam.HaunchStyle.HideLine) || beam.OffsetOfBack != 0)))
                    { result = false; }
                }

                if(entity.GetType() == typeof(AFloor))
                {
                    AFloor floor = (AFloor)entity;
                    // A floor must pass IsNearXY on both its lower and upper normals.
                    if(!floor.Normal.IsNearXY() || !floor.NormalOfUpper.IsNearXY())
                    { result = false; }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// 現在のハッチングがRCを基準とするかを取得します。
    /// </summary>
    /// <returns>RCを基準とするならtrueが返ります。</returns>
    private bool IsHatchingRC()
    {
        // True only in Hatching mode with the hatching panel present and set to RC; the same test
        // is written inline in CheckedEntityChanged and OnSelectingEntity.
        if(this.processType == ProcessTypeFlags.Hatching && this.panelHatching != null && this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
        {
            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// パラメータが変更された時の処理を行います。
    /// </summary>
    /// <param name="sender">イベントオブジェクトを指定します。</param>
    /// <param name="e">イベント引数を指定します。</param>
    private void ParamChanged(object sender, EventArgs e)
    {
        // Without a pending point there is no preview to rebuild, so a panel change only takes
        // effect on the next pick.
        if(this.selectedPoint != null)
        {
            // The uncommitted entities from the previous preview are discarded first; otherwise
            // each parameter change would add another set.
            this.CancelUpdateEntities();

            switch(this.processType)
            {
                case ProcessTypeFlags.Offset: this.CreateOffsetEntities(this.selectedPoint.Point); break;
                // A preview passes false for overlap removal, while the committing call in
                // OnSelectChangedPoint passes true. The flag only reaches the RC path.
                case ProcessTypeFlags.Hatching: this.CreateHatchingEntities(this.selectedPoint.Point, false); break;
            }
        }
    }

    /// <summary>
    /// ハッチングタイプが変更された時の処理を行います。
    /// </summary>
    /// <param name="sender">イベントオブジェクトを指定します。</param>
    /// <param name="e">イベント引数を指定します。</param>
    private void HatchingTypeChanged(object sender, EventArgs e)
    {
        if(this.panelHatching != null)
        {
            // Switching to RC creates the entity panel once. A later switch away removes and
            // disposes it and nulls the field, keeping the rule that the panel exists exactly
            // while the type is RC.
            if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
            {
                if(this.panelHatchingEntity == null)
                {
                    this.panelHatchingEntity = new TerritoryDivideHatchingEntityPanel();

                    this.AddPanel(this.panelHatchingEntity, 20);
                    this.panelHatchingEntity.CheckedEntityChanged += this.CheckedEntityChanged;
                }
            }
            else
            {
                if(this.panelHatchingEntity != null)
                {
                    this.RemovePanel(this.panelHatchingEntity);
                    this.panelHatchingEntity?.Dispose();
                    this.panelHatchingEntity = null;
                }
            }
        }

        // Runs whatever the new type is, so the calculator flags, the selection filter and the
        // operation message follow the type change.
        this.CheckedEntityChanged(this, null);
    }

    /// <summary>
    /// エンティティのチェックされた状態が変更された時の処理を行います。
    /// </summary>
    /// <param name="sender">イベントオブジェクトを指定します。</param>
    /// <param name="e">イベント引数を指定します。</param>
    private void CheckedEntityChanged(object sender, EventArgs e)
    {
        // Changes made while OnInitialize configures the panels are ignored; OnInitialize sets the
        // flags itself afterwards.
        if(this.isInit)
        { return; }

        if(this.panelHatching != null)
        {
            // RC copies the five checkboxes into the calculator. Other hatching types enable walls
            // only, which matches IsEnabledSelectingEntity's walls-only rule for them.
            if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
            {
                this.territoryCalculator.EnabledWall = this.panelHatchingEntity.CheckedWall;
                this.territoryCalculator.EnabledBeam = this.panelHatchingEntity.CheckedBeam;
                this.territoryCalculator.EnabledPillar = this.panelHatchingEntity.CheckedPillar;
                this.territoryCalculator.EnabledFloor = this.panelHatchingEntity.CheckedFloor;
                this.territoryCalculator.EnabledMachineFoundation = this.panelHatchingEntity.CheckedMachineFoundation;
            }
            else
            {
                this.territoryCalculator.EnabledWall = true;
                this.territoryCalculator.EnabledBeam = false;
                this.territoryCalculator.EnabledPillar = false;
                this.territoryCalculator.EnabledFloor = false;
                this.territoryCalculator.EnabledMachineFoundation = false;
            }

            // IDs are gathered first and removed in one call after the loop, so removing entities
            // does not shift the indices the loop is still walking.
            UInt32Collection removeIDList = new UInt32Collection();

            for(int i = 0; i < this.selectEntity.Count; i++)
            {
                if(!IsEnabledSelectingEntity(this.selectEntity[i].Entity, this.territoryCalculator, this.processType == ProcessTypeFlags.Hatching, (this.panelHatching != null && this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC) ? true : false))
                { removeIDList.Add(this.selectEntity[i].Entity.ID); }
            }

            this.selectEntity.Remove(removeIDList);
        }
        else
        {
            // No hatching panel means Offset mode: walls, beams, pillars and floors take part,
            // machine foundations do not.
            this.territoryCalculator.EnabledWall = true;
            this.territoryCalculator.EnabledBeam = true;
            this.territoryCalculator.EnabledPillar = true;
            this.territoryCalculator.EnabledFloor = true;
            this.territoryCalculator.EnabledMachineFoundation = false;
        }

        // If the user had already moved on to picking a point, the preview is dropped and the
        // command returns to entity selection, since the selection may just have changed.
        if(this.SelectItem == this.selectPoint)
        {
            this.CancelUpdateEntities();
            this.SelectItem = this.selectEntity;
        }

        this.SetOperationMessage();
    }

    /// <summary>
    /// 操作メッセージを設定します。
    /// </summary>
    private void SetOperationMessage()
    {
        // The message depends on both the mode and the current stage, whether selectPoint or
        // selectEntity is the active SelectItem.
        switch(this.processType)
        {
            case ProcessTypeFlags.Offset:
                if(this.SelectItem == selectPoint) { this.OperationMessage = "Specify position to make wall surface line by coordinate.  Wall surface line is made as base of nearest line from position that is specified"; }
                else if(this.SelectItem == this.selectEntity) { this.OperationMessage = "Choose wall, column to make wall surface line.  Can make in section view for beam,  floor"; }
                break;
            case ProcessTypeFlags.Hatching:
                if(this.SelectItem == selectPoint) { this.OperationMessage = "Specify position to become standard of materials symbol by coordinate"; }
                else if(this.SelectItem == this.selectEntity)
                {
                    // Builds the list of checked entity kinds. isFirst records that something has
                    // already been appended, so the ", " separator goes only before later items.
                    // Machine foundation is last and does not need to set it.
                    if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
                    {
                        bool isFirst = false;

                        string text = "Fill in materials symbol";
                        if(this.panelHatchingEntity.CheckedWall) { text += "Wall"; isFirst = true; }
                        if(this.panelHatchingEntity.CheckedPillar) { if(isFirst) { text += ", "; } text += "Column"; isFirst = true; }
                        if(this.panelHatchingEntity.CheckedBeam) { if(isFirst) { text += ", "; } text += "Beam"; isFirst = true; }
                        if(this.panelHatchingEntity.CheckedFloor) { if(isFirst) { text += ", "; } text += "Floor"; isFirst = true; }
                        if(this.panelHatchingEntity.CheckedMachineFoundation) { if(isFirst) { text += ", "; } text += "Machine foundation"; }
                        text += "Choose.";
                        OperationMessage = text;
                    }
                    else { this.OperationMessage = "Choose wall to fill in materials symbol."; }
                }
                break;
        }
    }

    /// <summary>
    /// 面跡線用のエンティティを作成します。
    /// </summary>
    /// <param name="selectPoint">選択されている座標を指定します。</param>
    /// <returns>作成に成功するとtrueが返ります。</returns>
    private bool CreateOffsetEntities(Point selectPoint)
    {
        // Returns false and draws nothing when the calculator finds no territory around the point.
        TerritoryCalculator.TerritoryShapes resultArchiFrameShapes = this.territoryCalculator.GetTerritoryShapes(selectPoint, true);
        if(resultArchiFrameShapes != null)
        {
            // Each shape is rotated by the viewport's transform matrix and scaled by
            // TransformScale. The CreateResult* helpers undo this with division by TransformScale
            // and TransformReverseMatrix, so both directions must use the same viewport.
            foreach(TerritoryCalculator.TerritoryShape shape in resultArchiFrameShapes.ShapeList)
            {
                Matrix transMatrix = this.selectedViewport.TransformMatrix;
                shape.Rotate(transMatrix);
                shape.Scale(this.selectedViewport.TransformScale);
            }

            // One pass draws the offset lines. The debug panel's TerritoryLineCreate adds pass 1,
            // which draws the unmodified territory shapes, and each pass gets its own group ID.
            int lastLoopIndex = 1;
            if(this.panelDebug != null)
            {
                if(this.panelDebug.TerritoryLineCreate)
                { lastLoopIndex = 2; }
            }

            for(int i = 0; i < lastLoopIndex; i++)
            {
                UInt32 groupID = this.GetNewGroupID();

                TerritoryCalculator.TerritoryShapes objectList;
                if(i == 1) { objectList = resultArchiFrameShapes; }
                else { objectList = this.GetOffsetObjectList(resultArchiFrameShapes, this.panelOffset.OffsetInterval * this.selectedViewport.TransformScale, true); }

                foreach(TerritoryCalculator.TerritoryShape shape in objectList.ShapeList)
                {
                    if(shape.IsLine) { this.CreateResultLineEntity((Line)shape.Line, this.selectedViewport, groupID); }
                    else if(shape.IsPoints)
                    {
                        PointArray points = shape.Points;
                        if(points != null)
                        {
                            // A two-point shape is emitted as one Line from points[0] to points[1]
                            // instead of a polyline; longer arrays become open polylines.
                            if(points.Count == 2)
                            {
                                Point p1 = points[1];
                                Point p0 = points[0];
                                Line line = new Line(p0, p1);
                                this.CreateResultLineEntity(line, this.selectedViewport, groupID);
                            }
                            else { this.CreateResultPolylineEntity(points, this.selectedViewport, groupID); }
                        }
                    }
                    else if(shape.IsArc)
                    {
                        // The arc is held as a boxed ValueType, so the null check skips shapes
                        // that report IsArc without carrying an arc value.
                        ValueType arc = shape.Arc;
                        if(arc != null) { this.CreateResultArcEntity(arc, this.selectedViewport, groupID); }
                    }
                }
            }

            // Success means the calculator returned a result, even if no entity was created from
            // it.
            return true;
        }

        return false;
    }

    /// <summary>
    /// ハッチング用のエンティティを作成します。
    /// </summary>
    /// <param name="selectPoint">選択されている座標を指定します。</param>
    /// <param name="removeOverlapLines">重複線を削除する場合は true。</param>
    /// <returns>作成に成功するとtrueが返ります。</returns>
    private bool CreateHatchingEntities(Point selectPoint, bool removeOverlapLines)
    {
        // The first shapes list is drawn with this group; each following list gets a fresh group
        // at the end of the drawing loop, so each wall's strokes form their own group.
        UInt32 groupID = this.GetNewGroupID();

        List<TerritoryCalculator.TerritoryInfo> territoryInfos = this.territoryCalculator.GetTerritoryInfos();
        // No territory information means nothing can be hatched, and the caller gets false.
        if(territoryInfos == null)
        {
            GC.KeepAlive(this);
            return false;
        }

        // The picked point is brought into the space of the territory data by the viewport matrix
        // and then viewport.Scale, so the stroke phase can be aligned to it.
        Matrix transMatrix = this.selectedViewport.TransformMatrix;
        selectPoint *= transMatrix;
        selectPoint *= this.selectedViewport.Scale;

        double scale = this.selectedViewport.TransformScale;

        // Pitch is always scaled by TransformScale. The panel offset is scaled only for
        // LightweightPartition, and the size value is passed unscaled.
        double pitch = this.panelHatching.HatchingPitch * scale;
        double offset = this.panelHatching.HatchingOffset;
        if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.LightweightPartition)
        { offset = this.selectedViewport.TransformScale * offset; }
        double size = this.panelHatching.HatchingSize;

        List<TerritoryCalculator.TerritoryShapes> resultList = null;
        // RC hatching uses the slash routine with the fixed argument 3 and honours
        // removeOverlapLines; every other type uses CreateHatchingVerticalObjectLists, which
        // ignores that flag.
        if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
        {
            resultList = this.CreateHatchingSlashObjectLists(territoryInfos, 3, pitch, offset, this.panelHatching.HatchingAngle, this.panelHatching.HatchingReverse, this.panelHatching.HatchingSingle,
                selectPoint, removeOverlapLines);
        }
        else
        {
            resultList = this.CreateHatchingVerticalObjectLists(territoryInfos, this.panelHatching.HatchingType, pitch, offset, this.panelHatching.HatchingAngle, size, this.panelHatching.HatchingReverse, selectPoint);
        }

        if(resultList != null)
        {
            // Shapes with fixture envelope data are replaced in place by the pieces from
            // DivideByFixture. Example: a shape at index 2 splitting into 3 pieces fills indices 2
            // to 4. Then i += 2 and the loop's i++ resumes at 5. An empty split gives i -= 1, so
            // the element that moved into index i is checked next.
            foreach(TerritoryCalculator.TerritoryShapes resultArchiFrameShapes in resultList)
            {
                for(int i = 0; i < resultArchiFrameShapes.Count; i++)
                {
                    TerritoryCalculator.TerritoryShape shape = resultArchiFrameShapes[i];
                    if(shape.IsHaveEnvelopeDataByFixture)
                    {
                        List<TerritoryCalculator.TerritoryShape> sp = shape.DivideByFixture();
                        resultArchiFrameShapes.ShapeList.RemoveAt(i);
                        resultArchiFrameShapes.ShapeList.InsertRange(i, sp);
                        i += (sp.Count - 1);
                    }
                }
            }

            // Only line shapes are turned into entities here; points and arcs in the hatching
            // results are not drawn.
            foreach(TerritoryCalculator.TerritoryShapes resultArchiFrameShapes in resultList)
            {
                foreach(TerritoryCalculator.TerritoryShape shape in resultArchiFrameShapes.ShapeList)
                {
                    if(shape.IsLine) { this.CreateResultLineEntity((Line)shape.Line, this.selectedViewport, groupID); }
                }

                groupID = this.GetNewGroupID();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 線分を作成します。始点と終点が重なる場合は点を作成します。
    /// </summary>
    /// <param name="line">結果の線分を指定します。</param>
    /// <param name="viewport">現在ビューポートを指定します。</param>
    /// <param name="groupID">グループIDを指定。</param>
    private void CreateResultLineEntity(Line line, Viewport viewport, UInt32 groupID)
    {
        // A line whose ends lie within epsilonDivision in XY is drawn as a point entity at its
        // middle, avoiding a zero-length line.
        if(line.S.IsNearXY(line.E, epsilonDivision))
        {
            // Every result entity takes the current layout, the viewport mode, the layer panel's
            // layer, the given group and the design panel's pen settings.
            ValleLia.Entities.General.Point point = (ValleLia.Entities.General.Point)this.CreateEntity(typeof(ValleLia.Entities.General.Point));
            point.SetCommonMode(this.CurrentLayout, viewport, this.DesignPanel.ModelMode);
            point.LayerID = this.GetLayerID();
            point.GroupID = groupID;
            point.PenColor = this.DesignPanel.Color;
            point.PenWidth = this.DesignPanel.Width;
            point.PenPattern = this.DesignPanel.Pattern;

            // Reverses the forward transform in the opposite order: divide by TransformScale, then
            // apply TransformReverseMatrix. Example: (10, 0) with TransformScale 2 becomes (5, 0)
            // before the reverse matrix is applied.
            Point p = line.Middle / viewport.TransformScale;
            p *= viewport.TransformReverseMatrix;
            point.BasePoint = p;
        }
        else
        {
            ValleLia.Entities.General.Line resultLine = (ValleLia.Entities.General.Line)this.CreateEntity(typeof(ValleLia.Entities.General.Line));
            resultLine.SetCommonMode(this.CurrentLayout, viewport, this.DesignPanel.ModelMode);
            resultLine.LayerID = this.GetLayerID();
            resultLine.GroupID = groupID;
            resultLine.PenColor = this.DesignPanel.Color;
            resultLine.PenWidth = this.DesignPanel.Width;
            resultLine.PenPattern = this.DesignPanel.Pattern;

            // Start and end points are transformed back separately with the same two steps as the
            // point case.
            Point p = line.S / viewport.TransformScale;
            p *= viewport.TransformReverseMatrix;
            resultLine.StartPoint = p;
            p = line.E / viewport.TransformScale;
            p *= viewport.TransformReverseMatrix;
            resultLine.EndPoint = p;
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// ポリラインを作成します。
    /// </summary>
    /// <param name="points">結果の座標の配列を指定します。</param>
    /// <param name="viewport">現在ビューポートを指定します。</param>
    /// <param name="groupID">グループIDを指定。</param>
    private void CreateResultPolylineEntity(PointArray points, Viewport viewport, UInt32 groupID)
    {
        // Unlike lines, polylines also take the design panel's Paint setting and are always
        // created open.
        ValleLia.Entities.General.Polyline resultPolyline = (ValleLia.Entities.General.Polyline)this.CreateEntity(typeof(ValleLia.Entities.General.Polyline));
        resultPolyline.SetCommonMode(this.CurrentLayout, viewport, this.DesignPanel.ModelMode);
        resultPolyline.LayerID = this.GetLayerID();
        resultPolyline.GroupID = groupID;
        resultPolyline.PenColor = this.DesignPanel.Color;
        resultPolyline.PenWidth = this.DesignPanel.Width;
        resultPolyline.PenPattern = this.DesignPanel.Pattern;
        resultPolyline.Paint = this.DesignPanel.Paint;
        resultPolyline.Closed = false;
        // Any default points are cleared first, so the entity ends up holding only the transformed
        // result points, in their original order.
        resultPolyline.ClearPoints();

        foreach(Point item in points)
        {
            // Each vertex goes through the same inverse transform as line endpoints: division by
            // TransformScale, then the reverse matrix.
            Point p = item / viewport.TransformScale;
            p *= viewport.TransformReverseMatrix;
            resultPolyline.Add(p);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// 円弧オブジェクトが線上にあるかを判定します。
    /// </summary>
    /// <param name="arc">円弧を指定します。</param>
    /// <param name="thicknessOfArc">円弧オブジェクトの太さを指定します。</param>
    /// <param name="shape">円弧オブジェクトを指定します。</param>
    /// <param name="indexOfEdgeLine">エッジの線のインデックス値。</param>
    /// <returns>Box範囲内にあるならtrueが返ります。</returns>
    private SpatialResult SpatialXYOfArcs(Arc arc, double thicknessOfArc, Point shape, ref int indexOfEdgeLine)
    {
        // Classifies a point against a band of the given thickness centred on the arc. The band is
        // bounded by an inner and an outer arc at radius ± half the thickness, joined by two end
        // caps.
        SpatialResult result;

        double shapeAngle;

        bool s_e, e_s;

        double dist;

        // Half the thickness on each side. Example: an arc of radius 100 with thickness 20 gives
        // band radii 90 and 110.
        double offset = thicknessOfArc * 0.5;

        Arc smallArc = arc;
        smallArc.Radius -= offset;
        Arc bigArc = arc;
        bigArc.Radius += offset;

        bool s_isOn = smallArc.IsOnLineXY(shape);
        bool b_isOn = bigArc.IsOnLineXY(shape);

        Point b_s = bigArc.S;
        s_e = Line.IsOnLineXY(smallArc.S, b_s, shape);

        Point b_e = bigArc.E;
        e_s = Line.IsOnLineXY(smallArc.E, b_e, shape);

        // The edge index encodes where the point lies. Outer arc: 0 on the start cap, 2 on the end
        // cap, 1 elsewhere. Inner arc: 6 on the start cap, 4 on the end cap, 5 elsewhere. Off both
        // arcs: 7 on the start cap, 3 on the end cap, -1 nowhere.
        indexOfEdgeLine = -1;
        if(b_isOn)
        { // ! 大円弧の上
            if(s_e)
            { indexOfEdgeLine = 0; }
            else
            {
                indexOfEdgeLine = e_s ? 2 : 1;
            }
        }
        else if(s_isOn)
        { // ! 小円弧の上
            if(s_e)
            { indexOfEdgeLine = 6; }
            else
            {
                indexOfEdgeLine = e_s ? 4 : 5;
            }
        }
        else
        {
            if(s_e)
            { indexOfEdgeLine = 7; }
            else if(e_s)
            { indexOfEdgeLine = 3; }
        }

        // Even indices are corners where an arc meets a cap and map to Equal_EndPoint. Odd indices
        // map to Equal_Point, and -1 leaves NoIntersect.
        result = SpatialResult.NoIntersect;
        switch(indexOfEdgeLine)
        {
            case 0:
            case 2:
            case 4:
            case 6: result = SpatialResult.Equal_EndPoint; break;
            case 1:
            case 3:
            case 5:
            case 7: result = SpatialResult.Equal_Point; break;
        }

        dist = arc.Center.DistanceXY(shape);
        shapeAngle = arc.GetAngle(shape);
        double arc_s_a = arc.StartAngle;
        // Adding 360 lets a sweep that crosses 0° be tested. Example: start 350, sweep 30, point
        // at 10° becomes 370, which is inside 350–380.
        if(shapeAngle < arc_s_a) { shapeAngle += (360); }

        // Inside requires the distance from the centre to lie strictly between the inner and outer
        // radii and the angle to be within the sweep; the flag is ORed onto the edge result.
        if(dist > smallArc.Radius && dist < bigArc.Radius && Angle.IsInRange(arc_s_a, arc.SweepAngle, shapeAngle, 0))
        { result |= SpatialResult.Inside; }
        else
        { result |= SpatialResult.Outside; }

        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 垂直方向のハッチングの種類ごとに、オブジェクトのリストを結果リストに追加します。
    /// </summary>
    /// <param name="archiFrameList">建築躯体データのリストを指定します。</param>
    /// <param name="hatchingType">ハッチングタイプを指定します。</param>
    /// <param name="pitch">ピッチを指定します。</param>
    /// <param name="size">大きさを指定します。</param>
    /// <param name="angle">角度を指定します。</param>
    /// <param name="offset">短い線の指定の場合の始点までの距離を指定します。</param>
    /// <param name="reverse">反転なら true。</param>
    /// <param name="selectPoint">選択されている座標を指定します。</param>
    /// <returns>hatching用のオブジェクトリスト。</returns>
    private List<TerritoryCalculator.TerritoryShapes> CreateHatchingVerticalObjectLists(List<TerritoryCalculator.TerritoryInfo> archiFrameList, TerritoryDivideHatchingPanel.HatchingTypeFlags hatchingType, double pitch,
        double size, double angle, double offset, bool reverse, Point selectPoint)
    {
        int fixedArray;
        double offsetOfSelectPoint;
        double dist = 0;

        // The method returns null when the size parameter is below epsilonDivision or the pitch is
        // below 0.1, and the caller then reports failure.
        if(size < epsilonDivision)
        { return null; }

        if(pitch < 0.1)
        { return null; }

        // The stroke angle is clamped to 15–75 degrees. Example: 80 becomes 75, and 5 becomes 15.
        if(angle < 15.0) { angle = 15.0; } else if(angle > 75) { angle = 75.0; }

        List<TerritoryCalculator.TerritoryShapes> resultArchiFrameShapesList = new List<TerritoryCalculator.TerritoryShapes>();

        foreach(TerritoryCalculator.TerritoryInfo archiFrame in archiFrameList)
        {
            // Only territory entries whose entity is an AWall produce strokes; every other entry
            // is skipped entirely.
            AWall wall = this.FindEntity(archiFrame.EntityID) as AWall;
            if(wall != null)
            {
                double scale = this.selectedViewport.TransformScale;
                // Inset applied to both ends of LightweightPartition strokes. Example: a wall
                // thickness of 100 with offset 60 at scale 1 gives (100 − 60) × 0.5 = 20.
                double offsetOfPolyline = (wall.ThicknessOfWall - offset) * 0.5 * scale;

                TerritoryCalculator.TerritoryShapes resultArchiFrameShapes = new TerritoryCalculator.TerritoryShapes();
                // Straight walls are handled here and curved walls in the bend branch below; an
                // entry that is neither adds an empty shapes list.
                TerritoryCalculator.TerritoryInfoPolygon polygon = archiFrame as TerritoryCalculator.TerritoryInfoPolygon;
                if(polygon != null)
                {
                    // dirLine runs along the wall; dirNormalXY is the unit vector across it, taken
                    // from the cross product of the polygon normal with that direction.
                    Point dirLine = polygon.Vector;
                    Point searchDir = polygon.Vector;
                    Point searchNormalXY = Point.Cross(polygon.Normal, searchDir);

                    Point dirNormalXY = searchNormalXY.UnitVectorXY();

                    double minOfLineLeng = 0, maxOfLineLeng = 0, minOfBaseNormal = 0, maxOfBaseNormal = 0;
                    bool next = false;
                    // Every endpoint of LineList1 is measured with Point.Valvavan along and across
                    // the wall to find both extents; next makes the first line seed all four
                    // values.
                    foreach(Line l in archiFrame.LineList1)
                    {
                        double r_s_Leng = Point.Valvavan(l.S, searchDir);
                        double r_e_Leng = Point.Valvavan(l.E, searchDir);

                        double r_s_normalXY = Point.Valvavan(l.S, dirNormalXY);
                        double r_e_normalXY = Point.Valvavan(l.E, dirNormalXY);

                        if(!next || r_s_Leng > maxOfLineLeng) { maxOfLineLeng = r_s_Leng; }
                        if(!next || r_s_Leng < minOfLineLeng) { minOfLineLeng = r_s_Leng; }
                        if(!next || r_s_normalXY > maxOfBaseNormal) { maxOfBaseNormal = r_s_normalXY; }
                        if(!next || r_s_normalXY < minOfBaseNormal) { minOfBaseNormal = r_s_normalXY; }

                        if(r_e_Leng > maxOfLineLeng) { maxOfLineLeng = r_e_Leng; }
                        if(r_e_Leng < minOfLineLeng) { minOfLineLeng = r_e_Leng; }
                        if(r_e_normalXY > maxOfBaseNormal) { maxOfBaseNormal = r_e_normalXY; }
                        if(r_e_normalXY < minOfBaseNormal) { minOfBaseNormal = r_e_normalXY; }

                        next = true;
                    }

                    double pickSearchDirLength = Point.Valvavan(selectPoint, searchDir);

                    // Phase that lines the strokes up with the picked point. Example: a measure of
                    // 23 with pitch 10 gives 2.3 pitches, a fraction of 0.3, and an offset of 10 −
                    // 3 = 7.
                    double addCountSelectPoint = pickSearchDirLength / pitch;
                    offsetOfSelectPoint = pitch - ((addCountSelectPoint - Calc.RoundDown(addCountSelectPoint, 0)) * pitch);

                    Point offset1 = dirNormalXY * ((minOfBaseNormal + maxOfBaseNormal) * 0.5);

                    Point baseVec = dirLine * minOfLineLeng + offset1; // 線の中間から、法線方向に移動。
                    double conv = Point.Valvavan(baseVec, dirLine);
                    double conv2 = Point.Valvavan(baseVec, dirNormalXY);
                    Point offset2 = dirNormalXY * conv2;
                    // The start is snapped down to a whole multiple of the pitch along the wall,
                    // keeping the across-wall component from the centre of the extent, and is then
                    // moved back by the phase.
                    baseVec = dirLine * Calc.RoundDown(conv / pitch, 0) * pitch + offset2;

                    baseVec -= dirLine * offsetOfSelectPoint;

                    // ALC hatching uses fixedArray = 2, which groups strokes in a repeating
                    // pattern; other types step by the plain pitch.
                    fixedArray = 0;
                    if(hatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.ALC) { fixedArray = 2; }

                    double searchLength = maxOfBaseNormal - minOfBaseNormal;

                    // count stays -1 when fixedArray is 0, so every stroke runs straight across
                    // the wall. For ALC it cycles -1, 0, 1, then back to -1: one straight stroke
                    // followed by two angled ones.
                    int count = -1;
                    int type;
                    do
                    {
                        Point reverseDirLine = dirNormalXY;
                        if(count != -1)
                        {
                            // Angled strokes start from the wall direction. It is turned 90° (−90°
                            // when reversed) if it is mostly along Y, then rotated by the clamped
                            // angle about +Z, or about −Z and flipped when reversed.
                            reverseDirLine = dirLine;

                            double yr = System.Math.Abs(reverseDirLine.Y);
                            double xy = System.Math.Abs(reverseDirLine.X);
                            if(yr > xy)
                            {
                                if(reverse)
                                { reverseDirLine.RotateZ(-90); }
                                else { reverseDirLine.RotateZ(90); }
                            }

                            if(reverse)
                            {
                                Point baseD = -Point.ZVector;
                                reverseDirLine.RotateV(baseD, angle);
                                reverseDirLine.Reverse();
                            }
                            else
                            {
                                Point baseD = Point.ZVector;
                                reverseDirLine.RotateV(baseD, angle);
                            }
                        }

                        // ! 長い線側をキリ良くし、短い線側を綺麗につなげる
                        Point dlType = dirLine;
                        // dlType is dlType normalised to point toward +X when the wall is mostly
                        // horizontal, or +Y when mostly vertical. It is flipped again when
                        // reversed and gives the direction of the LightweightPartition end ticks.
                        double dlTypeX = System.Math.Abs(dlType.X);
                        if(dlTypeX > System.Math.Abs(dlType.Y))
                        {
                            if(dlType.X < 0)
                            { dlType.Reverse(); }
                        }
                        else
                        {
                            double dlTypeY = System.Math.Abs(dlType.Y);
                            if(dlTypeY > System.Math.Abs(dlType.X) && dlType.Y < 0)
                            { dlType.Reverse(); }
                        }

                        if(reverse)
                        { dlType.Reverse(); }

                        // The scan vector is scaled so that its across-wall component equals the
                        // wall width. Starting from baseVec minus it puts the first scan point
                        // outside the wall, measured from the wall's centreline.
                        Point scanPoint = reverseDirLine * searchLength / Point.Valvavan(reverseDirLine, dirNormalXY);

                        Point scanPoint1 = baseVec - scanPoint;
                        bool isCounter = false;

                        // The scan marches along the ray to the nearest edge crossing ahead each
                        // time. isCounter alternates entry and exit, so a segment is emitted only
                        // between an entry and the exit after it. The march stops when no crossing
                        // remains.
                        while(true)
                        {
                            Point result = new Point();
                            bool isResult = false;

                            foreach(Line line in archiFrame.LineList1)
                            {
                                Point cross = new Point();

                                Point scanPoint2 = scanPoint1 + reverseDirLine;
                                if(line.GetCrossPointXY(scanPoint1, scanPoint2, ref cross))
                                {
                                    if(line.IsOnLineXY(cross))
                                    {
                                        // Crossings at the current scan point or behind it are
                                        // ignored; without this the march would find the same
                                        // point again and never advance.
                                        if(!cross.IsNearXY(scanPoint1) && Point.Valvavan(cross - scanPoint1, reverseDirLine) > 0)
                                        {
                                            double loop2 = scanPoint1.DistanceXY(cross);
                                            if(!isResult || dist > loop2)
                                            {
                                                isResult = true;
                                                result = cross;
                                                dist = loop2;
                                            }
                                        }
                                    }
                                }
                            }

                            if(!isResult)
                            { break; }

                            if(isCounter)
                            {
                                // LightweightPartition draws an inset stroke plus two ticks of
                                // length size along dlType at its ends, and only while baseVec
                                // moved by one tick still lies within the wall's length extent.
                                if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.LightweightPartition)
                                {
                                    Point divOffset2 = dlType * size;

                                    double distForBaseVec = Point.Valvavan(baseVec + divOffset2, dirLine);
                                    if(distForBaseVec >= minOfLineLeng && distForBaseVec <= maxOfLineLeng)
                                    {
                                        Point newS = scanPoint1 + (dirNormalXY * offsetOfPolyline);
                                        Point newE = result - (dirNormalXY * offsetOfPolyline);
                                        Line l = new Line(newS, newE);
                                        TerritoryCalculator.TerritoryShape s1 = new TerritoryCalculator.TerritoryShape(l, null);
                                        s1.AddBaseArchiFrame(archiFrame);
                                        resultArchiFrameShapes.Add(s1);

                                        Point newS1 = newE + (dlType * size);
                                        l = new Line(newE, newS1);
                                        s1 = new TerritoryCalculator.TerritoryShape(l, null);
                                        s1.AddBaseArchiFrame(archiFrame);
                                        resultArchiFrameShapes.Add(s1);

                                        Point newE1 = newS + (dlType * size);
                                        l = new Line(newS, newE1);
                                        s1 = new TerritoryCalculator.TerritoryShape(l, null);
                                        s1.AddBaseArchiFrame(archiFrame);
                                        resultArchiFrameShapes.Add(s1);
                                    }
                                }
                                else
                                {
                                    // Every other type draws the plain segment between the entry
                                    // and exit points.
                                    Line resultLine = new Line(scanPoint1, result);
                                    TerritoryCalculator.TerritoryShape s = new TerritoryCalculator.TerritoryShape(resultLine, null);
                                    s.AddBaseArchiFrame(archiFrame);
                                    resultArchiFrameShapes.Add(s);

                                }

                                isCounter = false;
                            }
                            else
                            { isCounter = true; }

                            scanPoint1 = result;
                        }

                        // ALC spacing per cycle: (pitch − size)/2, then size, then (pitch −
                        // size)/2, which totals one pitch. Example: pitch 600 and size 100 give
                        // gaps of 250, 100 and 250.
                        if(fixedArray == 0)
                        { baseVec += dirLine * pitch; }
                        else
                        {
                            count++;

                            if(count == fixedArray || count == 0)
                            {
                                baseVec += dirLine * ((pitch - (fixedArray - 1) * size) * 0.5);
                                if(count == fixedArray) { type = -1; }
                                else { type = count; }
                                count = type;
                            }
                            else
                            { baseVec += dirLine * size; }
                        }
                    } while(!(Point.Valvavan(baseVec, dirLine) > maxOfLineLeng));
                }

                TerritoryCalculator.TerritoryInfoBend bend = archiFrame as TerritoryCalculator.TerritoryInfoBend;
                if(bend != null)
                {
                    Arc bendArc = bend.Arc;

                    // Pitch and size are converted to degrees on the bend radius. Example: radius
                    // 1000 and pitch 100 give 100 / 6283.19 × 360 ≈ 5.73°.
                    double anglePerPitch = pitch / (bendArc.Radius * 2 * System.Math.PI) * 360;
                    double anglePerSize = size / (bendArc.Radius * 2 * System.Math.PI) * 360;

                    double angleSelectPoint = Angle.Revise360(bendArc.GetAngle(selectPoint));
                    double addCountSelectPoint = angleSelectPoint / anglePerPitch;
                    // Same phase rule as the straight case but in degrees, using the picked
                    // point's angle normalised to 0–360; the search starts that far before
                    // StartAngle.
                    double ofsetOfSelectPoint = anglePerPitch - ((addCountSelectPoint - Calc.RoundDown(addCountSelectPoint, 0)) * anglePerPitch);

                    double searchAngle = bendArc.StartAngle - ofsetOfSelectPoint;

                    fixedArray = 0;
                    if(hatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.ALC) { fixedArray = 2; }

                    double bendThickness = bend.Thickness;

                    int count = -1;
                    int type;
                    do
                    { // ! 角度が指示の範囲内ならば
                        // baseNX is the radial unit vector at the current angle and baseNXV is
                        // perpendicular to it. Straight strokes run radially, and ALC's angled
                        // strokes start from baseNXV rotated by the clamped angle.
                        Point p = bendArc.GetPointInCircumference(searchAngle);
                        Point dif = p - bendArc.Center;
                        Point baseNX = dif.UnitVectorXY();
                        Point baseNXV = baseNX.Vertical();

                        Point searchVec = baseNX;
                        if(count != -1)
                        {
                            searchVec = baseNXV;
                            if(reverse)
                            {
                                Point baseV = -Point.ZVector;
                                searchVec.RotateV(baseV, angle);
                                searchVec.Reverse();
                            }
                            else
                            {
                                Point baseV = Point.ZVector;
                                searchVec.RotateV(baseV, angle);
                            }
                        }

                        Point cancelDistVec = baseNXV;
                        if(reverse)
                        { cancelDistVec.Reverse(); }

                        // The scan vector is scaled so that its radial component equals the bend
                        // thickness, putting the first scan point outside the curved wall.
                        Point scanPoint = searchVec * bendThickness / Point.Valvavan(searchVec, baseNX);
                        Point scanPoint1 = p - scanPoint;
                        bool isCounter = false;

                        while(true)
                        {  // ! 交点がなくなるまで抽出
                            Point result = new Point();
                            bool isResult = false;

                            // Crossings are searched on every arc in ArcList1, keeping the nearest
                            // one ahead, with the same entry/exit alternation as the straight
                            // case.
                            foreach(Arc arc in archiFrame.ArcList1)
                            {
                                Point scanPoint2 = scanPoint1 + searchVec;

                                foreach(Point cross in arc.GetCrossPointXY(scanPoint1, scanPoint2))
                                {
                                    if(arc.IsOnLineXY(cross))
                                    {
                                        if(!cross.IsNearXY(scanPoint1) && Point.Valvavan(cross - scanPoint1, searchVec) > 0)
                                        {
                                            double loop2 = scanPoint1.DistanceXY(cross);
                                            if(!isResult || dist > loop2)
                                            {
                                                isResult = true;
                                                result = cross;
                                                dist = loop2;
                                            }
                                        }
                                    }
                                }
                            }

                            if(!isResult)
                            { break; }

                            if(isCounter)
                            {
                                if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.LightweightPartition)
                                {
                                    // Ticks run along the tangent, flipped when reversed, and the
                                    // stroke is drawn only if the point moved one tick length
                                    // still falls within the arc's angular range.
                                    Point distCanVec = cancelDistVec * size;
                                    Point vec = p + distCanVec;

                                    double angleP = Angle.Revise360(bendArc.GetAngle(vec));
                                    if(Angle.IsInRange(bendArc.StartAngle, bendArc.SweepAngle, angleP))
                                    {
                                        // The inset for this curved stroke runs along the radial
                                        // direction, using the inset computed from this wall's
                                        // thickness.
                                        Point newVecS = baseNX * offsetOfPolyline;
                                        Point newS = scanPoint1 + newVecS;
                                        Point newVecE = baseNX * offsetOfPolyline;
                                        Point newE = result - newVecE;
                                        Line l = new Line(newS, newE);
                                        TerritoryCalculator.TerritoryShape s1 = new TerritoryCalculator.TerritoryShape(l, null);
                                        s1.AddBaseArchiFrame(archiFrame);
                                        resultArchiFrameShapes.Add(s1);

                                        Point newVec = cancelDistVec * size;
                                        Point newE1 = newE + newVec;
                                        l = new Line(newE, newE1);
                                        s1 = new TerritoryCalculator.TerritoryShape(l, null);
                                        s1.AddBaseArchiFrame(archiFrame);
                                        resultArchiFrameShapes.Add(s1);

                                        Point newVecS1 = cancelDistVec * size;
                                        Point newS1 = newS + newVecS1;
                                        l = new Line(newS, newS1);
                                        s1 = new TerritoryCalculator.TerritoryShape(l, null);
                                        s1.AddBaseArchiFrame(archiFrame);
                                        resultArchiFrameShapes.Add(s1);
                                    }
                                }
                                else
                                {
                                    Line resultLine = new Line(scanPoint1, result);
                                    TerritoryCalculator.TerritoryShape s = new TerritoryCalculator.TerritoryShape(resultLine, null);
                                    s.AddBaseArchiFrame(archiFrame);
                                    resultArchiFrameShapes.Add(s);
                                }

                                isCounter = false;
                            }
                            else { isCounter = true; }

                            scanPoint1 = result;
                        }

                        // The angle advances with the same pattern as the straight case, using the
                        // angular pitch and size.
                        if(fixedArray == 0)
                        { searchAngle += anglePerPitch; }
                        else
                        {
                            count++;

                            if(count == fixedArray || count == 0)
                            {
                                searchAngle += ((anglePerPitch - (fixedArray - 1) * anglePerSize) * 0.5);
                                if(count == fixedArray) { type = -1; }
                                else { type = count; }
                                count = type;
                            }
                            else { searchAngle += anglePerSize; }
                        }
                    } while(!(searchAngle > bendArc.SweepAngle + bendArc.StartAngle));
                }

                // Each wall entry contributes one list, which may be empty. The caller draws each
                // list under its own group.
                resultArchiFrameShapesList.Add(resultArchiFrameShapes);
            }
        }

        GC.KeepAlive(this);
        return resultArchiFrameShapesList;
    }

    /// <summary>
    /// 警告のチェックを行います。
    /// </summary>
    /// <param name="viewport">視界ウィンドウを指定します。</param>
    /// <param name="errorMessage">エラーメッセージを指定します。</param>
    /// <returns>処理できないと0、そのままで処理するなら1、処理できるかどうかチェックが必要なら２が返ります。</returns>
    private int CheckWarningCreateEntity(Viewport viewport, ref string errorMessage)
    {
        // Returns 2 to block creation, which the caller shows in a warning box. It returns 1 to go
        // ahead while reporting errorMessage, and 0 to go ahead silently.
        Point vec = Point.ZVector;
        bool isParReverse = false;
        Point normal = viewport.Normal;
        // isNotPers holds when the viewport normal is parallel to +Z and not reported as reversed;
        // that is the plan-view case.
        bool isPar = normal.IsParallel(vec, ref isParReverse);
        bool isNotPers = isPar && !isParReverse;

        errorMessage = null;
        string command2 = null;
        switch(this.processType)
        {
            case ProcessTypeFlags.Offset:
                command2 = "Wall surface line";
                break;
            case ProcessTypeFlags.Hatching:
                command2 = "Materials symbol";
                break;
        }

        string command = command2;
        // Enabled3DViewport is set only in Hatching mode, where panelHatching exists, so the
        // hatching type name can be read here.
        if(this.territoryCalculator.Enabled3DViewport)
        { command = command + "(" + this.panelHatching.HatchingTypeName + ")"; }

        int result = 0;
        // RC hatching skips the view checks below and reaches only the final pitch check.
        if(this.processType != ProcessTypeFlags.Hatching || this.panelHatching.HatchingType != TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
        {
            if(isNotPers)
            {
                #region 平面図で面跡線を　梁、床が選択された場合のチェック

                // In plan view, any selected beam or floor gives result 1 with a message naming
                // them; creation still proceeds.
                bool beam = false;
                bool slab = false;

                foreach(DbEntity entity in this.selectEntity.GetEntities().Values)
                {
                    ABeam entityBeam = entity as ABeam;
                    if(entityBeam != null) { beam = true; continue; }

                    AFloor entitySlab = entity as AFloor;
                    if(entitySlab != null) { slab = true; continue; }
                }

                if(beam || slab)
                {
                    result = 1;
                    string text = "In plan view,";
                    if(beam) { text += "Beam"; }

                    if(slab)
                    {
                        if(beam) { text += "・"; }

                        text += "Floor";
                    }
                    errorMessage = text + string.Format("Cannot draw {0} in.", command2);
                }
                #endregion
            }
            else
            {
                // Outside plan view, a view whose normal is not perpendicular to Z is blocked with
                // result 2, unless RC hatching is used in a 3D viewport.
                normal = selectedViewport.Normal;
                if(!normal.IsVertical(vec))
                {
                    if(!this.territoryCalculator.Enabled3DViewport || this.panelHatching.HatchingType != TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
                    {
                        result = 2;
                        errorMessage = string.Format("Cannot draw {0} on other than plan view, section view.", command);
                    }
                }

                // Section-view check. A wall or beam is flagged unless it is not a deck wall or
                // floor-slab beam and its Vector is parallel to the viewing normal. A floor is
                // flagged unless it is not a Slope floor and its normal is parallel to the
                // viewport's Y vector.
                if(result != 2)
                {
                    #region 断面図であれば　奥行き方向をのばさない物が選択されていないか

                    bool isSlope = false;
                    bool isWall = false;
                    bool isBeam = false;
                    bool isFloor = false;

                    bool isSkewedPillar = false;

                    DbEntities entities = this.selectEntity.GetEntities();

                    if(!this.territoryCalculator.Enabled3DViewport || this.panelHatching.HatchingType != TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
                    {
                        foreach(DbEntity entity in entities.Values)
                        {
                            if(entity is APillar)
                            {
                                APillar pillar = (APillar)entity;
                                // Only Normal-type pillars are tested; one counts as skewed when
                                // neither its Vector nor its YVector is parallel to the viewing
                                // normal.
                                if(pillar.Type == APillar.PillarType.Normal)
                                {
                                    Point normal2 = this.selectedViewport.Normal;
                                    Point vector = pillar.Vector;
                                    if(!vector.IsParallel(normal2))
                                    {
                                        Point normal1 = this.selectedViewport.Normal;
                                        Point yVector = pillar.YVector;
                                        if(!yVector.IsParallel(normal1))
                                        {
                                            isSkewedPillar = true;
                                        }
                                    }
                                }
                            }
                            else if(entity is AWall)
                            {
                                AWall wall = (AWall)entity;
                                if(wall.Type != AWall.WallType.Deck)
                                {
                                    Point normal2 = this.selectedViewport.Normal;
                                    Point vector = wall.Vector;
                                    if(vector.IsParallel(normal2))
                                    { continue; }
                                }

                                isWall = true;
                            }
                            else if(entity is ABeam)
                            {
                                ABeam beam = (ABeam)entity;
                                if(beam.Type != ABeam.BeamType.FloorSlab)
                                {
                                    Point normal2 = this.selectedViewport.Normal;
                                    Point vector = beam.Vector;
                                    if(vector.IsParallel(normal2))
                                    { continue; }
                                }

                                isBeam = true;
                            }
                            else if(entity is AFloor)
                            {
                                AFloor floor = (AFloor)entity;
                                if(floor.Type != AFloor.FloorType.Slope)
                                {
                                    Point yVector = selectedViewport.YVector;
                                    Point normal1 = floor.Normal;
                                    if(normal1.IsParallel(yVector))
                                    { continue; }
                                }

                                isSlope = true;
                            }
                        }
                    }

                    // The message is built only when a wall, beam or sloped floor was flagged; the
                    // skewed-pillar phrase is appended to that message when it also applies.
                    if(isWall || isBeam || isSlope)
                    {
                        result = 1;
                        string text = "In section view";

                        if(isWall || isBeam || isSlope)
                        {
                            text += "Do not extend to depth direction";

                            if(isWall) { text += "Wall"; }

                            if(isBeam)
                            {
                                if(isWall) { text += "・"; }

                                text += "Beam";
                            }

                            if(isSlope)
                            {
                                if(isWall || isBeam) { text += "・"; }

                                text += "Floor";
                            }
                        }
                        if(isSkewedPillar)
                        {
                            if(isWall || isBeam || isSlope)
                            { text += "and"; }

                            text += "Column which side is not toward to front";
                        }

                        errorMessage = text + string.Format("Cannot draw {0} in.", command);
                    }

                    #endregion
                }
            }
        }

        // The pitch check runs only if no other warning was set. It affects hatching that is not
        // in single mode and has a pitch below epsilonDivision, and gives result 1.
        if(result == 0 && this.panelHatching != null && !this.panelHatching.HatchingSingle &&
            this.processType == ProcessTypeFlags.Hatching && this.panelHatching.HatchingPitch < epsilonDivision)
        {
            result = 1;
            errorMessage = "Drawing is not possible unless [Pitch] is a value greater than 0.";
        }

        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// RCを基準とするように自動ハッチングタイプを変更します。
    /// </summary>
    private void ChangeStartTypeForRC()
    {
        // isFirst means some entity kind has been recorded and the type should change to RC. dic
        // collects the kinds of the preselected entities, with each key set at most once.
        bool isFirst = false;

        Dictionary<string, bool> dic = new Dictionary<string, bool>();

        isFirst = false;
        foreach(DbEntity entity in this.selectEntity.GetEntities())
        {
            // A wall counts only when RC is already active and walls are unchecked. A wall met
            // while the type is not RC stops the scan and clears isFirst, so any such wall,
            // wherever it appears, leaves the type and panels unchanged.
            if(entity is AWall)
            {
                if(this.panelHatchingEntity != null && this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
                {
                    if(!this.panelHatchingEntity.CheckedWall)
                    {
                        dic["AWall"] = true;
                        isFirst = true;
                    }
                }
                else
                {
                    isFirst = false;
                    break;
                }
            }

            if(entity is ABeam)
            {
                dic["ABeam"] = true;
                isFirst = true;
            }

            if(entity is APillar)
            {
                dic["APillar"] = true;
                isFirst = true;
            }

            if(entity is AFloor)
            {
                dic["AFloor"] = true;
                isFirst = true;
            }

            if(entity is MachineFoundation)
            {
                dic["MachineFoundation"] = true;
                isFirst = true;
            }
        }

        // Creates the entity panel if needed, ticks every recorded kind without clearing any other
        // box, then switches the type to RC. Because this runs inside OnInitialize, isInit makes
        // CheckedEntityChanged ignore any events this triggers.
        if(isFirst)
        {
            if(this.panelHatchingEntity == null)
            {
                this.panelHatchingEntity = new TerritoryDivideHatchingEntityPanel();
                this.panelHatchingEntity.CheckedEntityChanged += this.CheckedEntityChanged;

                this.AddPanel(this.panelHatchingEntity, 20);
            }

            foreach(string s in dic.Keys)
            {
                if(s == "AWall")
                { this.panelHatchingEntity.CheckedWall = true; }
                else if(s == "ABeam")
                { this.panelHatchingEntity.CheckedBeam = true; }
                else if(s == "APillar")
                { this.panelHatchingEntity.CheckedPillar = true; }
                else if(s == "AFloor")
                { this.panelHatchingEntity.CheckedFloor = true; }
                else if(s == "MachineFoundation")
                { this.panelHatchingEntity.CheckedMachineFoundation = true; }
            }

            this.panelHatching.HatchingType = TerritoryDivideHatchingPanel.HatchingTypeFlags.RC;
        }

        GC.KeepAlive(this);
    }

    #endregion

    #region Static-Events

    /// <summary>
    /// ステータスを取得します。
    /// </summary>
    /// <param name="cmd3">コマンド文字列を指定します。</param>
    /// <param name="selectEntity">選択されているエンティティを指定します。</param>
    /// <param name="status">コマンドステータスを指定します。</param>
    public static void OnCommandStatus(string cmd3, SelectEntity selectEntity, CommandStatus status)
    {
        // Enabled with an empty selection, or when at least one selected entity passes the filter
        // with no calculator, meaning all kinds enabled. The RC argument is true, so only a
        // "Hatching" cmd3 takes the RC branch.
        status.Enabled = false;

        if(selectEntity.Count == 0)
        { status.Enabled = true; }
        else
        {
            for(int i = 0; i < selectEntity.Count; i++)
            {
                if(IsEnabledSelectingEntity(selectEntity[i].Entity, null, cmd3 == "Hatching", true))
                {
                    status.Enabled = true;
                    break;
                }
            }
        }
    }

    #endregion

    #region Override-Events

    /// <summary>
    /// コマンドの初期化を行います。
    /// </summary>
    /// <param name="cmd">コマンド文字列を指定します。</param>
    /// <param name="args">引数を指定します。</param>
    /// <param name="selectEntity">選択しているエンティティを指定します。</param>
    /// <returns>コマンドの初期化に成功すると true を返します。</returns>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
        // The mode comes from the fourth command word; fewer than four words, or a word other than
        // Offset or Hatching, fails initialisation.
        if(cmd.Length < 4) { return false; }
        switch(cmd[3])
        {
            case "Offset": this.processType = ProcessTypeFlags.Offset; break;
            case "Hatching": this.processType = ProcessTypeFlags.Hatching; break;
            default: return false;
        }

        this.isInit = true;

        this.selectPoint = new SelectPoint();
        // Point picking is told to check layer and base floor. Offset mode also turns off the
        // point panel's Search option.
        selectPoint.CheckLayerAndBaseFloor = true;

        switch(this.processType)
        {
            case ProcessTypeFlags.Offset:
                {
                    this.AddLayerPanel(LayerPanelValueType.BasedOnOwnLayerMenuBarItem, OffsetLayerInitialKey);
                    this.AddDesignPanel(DesignPanelValueType.PatternHide, true, true, true, false, true);

                    this.panelOffset = new TerritoryDivideOffsetPanel();
                    this.AddPanel(this.panelOffset, 20);
                    this.panelOffset.ParamChanged += this.ParamChanged;

                    this.selectPoint.Panel.Search = false;

                    if(Application.DebugFlags.Enabled)
                    {
                        this.panelDebug = new TerritoryDivideDebugPanel();
                        this.AddPanel(this.panelDebug, 20);
                    }
                }
                break;
            case ProcessTypeFlags.Hatching:
                {
                    this.AddLayerPanel(LayerPanelValueType.BasedOnOwnLayerMenuBarItem, HatchingLayerInitialKey);
                    this.AddDesignPanel(DesignPanelValueType.PatternHide | DesignPanelValueType.PaintHide, true, true, true, false, true);

                    // The hatching panel is built from the database settings. If its starting type
                    // is RC, the entity panel is created as well, keeping the
                    // panel-exists-while-RC rule from the start.
                    this.panelHatching = new TerritoryDivideHatchingPanel(this.Database.Settings);
                    this.AddPanel(this.panelHatching, 20);
                    this.panelHatching.ParamChanged += this.ParamChanged;
                    this.panelHatching.HatchingTypeChanged += this.HatchingTypeChanged;

                    if(this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC)
                    {
                        this.panelHatchingEntity = new TerritoryDivideHatchingEntityPanel();
                        this.AddPanel(this.panelHatchingEntity, 20);
                        this.panelHatchingEntity.CheckedEntityChanged += this.CheckedEntityChanged;
                    }
                }

                break;
        }

        // The calculator must exist before ChangeStartTypeForRC and the flag setup below. Only
        // Hatching enables 3D viewport calculation.
        this.territoryCalculator = new TerritoryCalculator(this);
        this.territoryCalculator.IncludeArchitecture = true;
        this.territoryCalculator.Enabled3DViewport = this.processType == ProcessTypeFlags.Hatching ? true : false;

        this.DrawHideItemsInRubber = false;
        // ObjectStart records that entities were preselected. Several later steps end the command
        // instead of going back, based on this flag.
        ObjectStart = selectEntity.Count == 0 ? false : true;

        // Stored before ChangeStartTypeForRC, which reads the preselection from this field.
        this.selectEntity = selectEntity;

        if(this.ObjectStart && this.processType == ProcessTypeFlags.Hatching)
        { this.ChangeStartTypeForRC(); }

        // The calculator flags are synchronised directly here because CheckedEntityChanged is
        // suppressed by isInit. Without an entity panel, walls, beams, pillars and floors are
        // enabled.
        if(this.panelHatchingEntity != null)
        {
            this.territoryCalculator.EnabledWall = this.panelHatchingEntity.CheckedWall;
            this.territoryCalculator.EnabledBeam = this.panelHatchingEntity.CheckedBeam;
            this.territoryCalculator.EnabledPillar = this.panelHatchingEntity.CheckedPillar;
            this.territoryCalculator.EnabledFloor = this.panelHatchingEntity.CheckedFloor;
            this.territoryCalculator.EnabledMachineFoundation = this.panelHatchingEntity.CheckedMachineFoundation;
        }
        else
        {
            this.territoryCalculator.EnabledWall = true;
            this.territoryCalculator.EnabledBeam = true;
            this.territoryCalculator.EnabledPillar = true;
            this.territoryCalculator.EnabledFloor = true;
            this.territoryCalculator.EnabledMachineFoundation = false;
        }

        if(this.ObjectStart) { this.SetRedrawSelect(); }

        this.isInit = false;
        return true;
    }

    /// <summary>
    /// コマンド開始後に行う処理です。
    /// </summary>
    public override void OnStart()
    {
        // The command always opens at entity selection, even with a preselection.
        this.SelectItem = this.selectEntity;
        this.SetOperationMessage();

        switch(this.processType)
        {
            case ProcessTypeFlags.Offset:
                this.SetLayerInitial(OffsetLayerInitialKey);
                break;
            case ProcessTypeFlags.Hatching:
                this.SetLayerInitial(HatchingLayerInitialKey);
                break;
        }
    }

    /// <summary>
    /// コマンドの終了時に行う処理です。
    /// </summary>
    public override void OnEnd()
    {
        // The shared selection is emptied so no entities stay selected after the command.
        this.selectEntity.Clear();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// [Enter] が使用できるかどうかのステータスを取得します。
    /// </summary>
    /// <param name="status">メニュー状態を指定します。</param>
    public override void OnEnterStatus(CommandStatus status)
    {
        // Enter is disabled only while picking the reference point in Hatching mode; at every
        // other stage it is allowed.
        if(this.SelectItem == selectPoint && this.processType == ProcessTypeFlags.Hatching)
        {
            status.Enabled = false;
        }
        else
        {
            status.Enabled = true;
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// コマンドの戻る操作を行います。
    /// </summary>
    public override void OnBack()
    {
        // If entities were flushed during this command, Back undoes them first. Otherwise it steps
        // back one stage.
        if(this.FlushCount != 0) { this.Undo(); }
        else
        {
            if(this.SelectItem == this.selectPoint)
            {
                // With a preselection there is no earlier stage to return to, so Back from point
                // picking ends the command; otherwise it discards the preview and returns to
                // entity selection.
                if(this.ObjectStart)
                {
                    this.selectEntity.Clear();
                    this.CommandEnd();
                }
                else
                {
                    this.selectedPoint = null;
                    this.CancelUpdateEntities();
                    this.SelectItem = this.selectEntity;
                    this.SetOperationMessage();
                }
            }
            else
            {
                this.selectEntity.Clear();
                this.CommandEnd();
            }
        }
    }

    /// <summary>
    /// [Back] が使用できるかどうかのステータスを取得します。
    /// </summary>
    /// <param name="status">メニュー状態を指定します。</param>
    public override void OnBackStatus(CommandStatus status)
    {
        status.Enabled = true;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// エンティティの選択が可能かどうかを返します。
    /// </summary>
    /// <param name="entity">対象のエンティティを指定します。</param>
    /// <returns>選択できるならtrueを返します。</returns>
    public override bool OnSelectingEntity(DbEntity entity)
    {
        // Uses the live calculator flags, unlike OnCommandStatus, so unchecked kinds in RC
        // hatching cannot be picked.
        bool result = TerritoryDivide.IsEnabledSelectingEntity(entity, this.territoryCalculator, this.processType == ProcessTypeFlags.Hatching,
            (this.panelHatching != null && this.panelHatching.HatchingType == TerritoryDivideHatchingPanel.HatchingTypeFlags.RC) ? true : false);

        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// エンティティが選択された時に行う処理です。
    /// </summary>
    public override void OnSelectChangedEntity()
    { }

    /// <summary>
    /// トラッカーのパラメータが変更された時の処理を行います。
    /// </summary>
    public override void OnChangedTrackerParam()
    { }

    /// <summary>
    /// 座標の指定から離れた時に行う処理です。
    /// </summary>
    public override void OnLeavePoint()
    {
        // Leaving point input drops the pending point and the uncommitted preview.
        this.selectedPoint = null;
        this.CancelUpdateEntities();
    }

    /// <summary>
    /// 座標が変更された時に行う処理です。
    /// </summary>
    public override void OnSelectChangedPoint()
    {
        string errorMessage = null;
        if(this.selectPoint.Count != 0)
        {
            Viewport viewport = this.selectedViewport;
            if(viewport != null)
            {
                errorMessage = null;
                // Only result 2 stops creation. Result 1 is reported through Message.Error while
                // the entities are still created.
                int warning = this.CheckWarningCreateEntity(viewport, ref errorMessage);
                if(warning != 0)
                {
                    if(warning == 2)
                    {
                        // The warning box is titled with the command's registered name when one is
                        // found.
                        CommandInfo cmdInfo = Kernel.CommandInfos[this.ID];
                        if(cmdInfo != null) { MessageBox.ShowWarning(errorMessage, cmdInfo.Name); }
                        else { MessageBox.ShowWarning(errorMessage); }
                    }
                    else { Message.Error(errorMessage); }
                }

                if(warning != 2)
                {
                    this.CancelUpdateEntities();
                    switch(this.processType)
                    {
                        case ProcessTypeFlags.Offset:
                            this.CreateOffsetEntities(this.selectPoint[0].Point);
                            break;
                        case ProcessTypeFlags.Hatching:
                            // The committing hatching call asks for overlapping lines to be
                            // removed, unlike the preview from ParamChanged.
                            this.CreateHatchingEntities(this.selectPoint[0].Point, true);
                            break;
                    }

                    // Makes the created entities permanent; OnBack can later undo them through
                    // FlushCount.
                    this.FlushUpdateEntities();

                    // After hatching, the selection is cleared and entity picking starts again, or
                    // the command ends when it began with a preselection. Offset keeps the
                    // selection so more points can be picked.
                    if(this.processType == ProcessTypeFlags.Hatching)
                    {
                        this.selectEntity.Clear();
                        this.SelectItem = this.selectEntity;

                        if(this.ObjectStart) { this.CommandEnd(); }
                    }
                }

                // The point collection is cleared whatever the outcome, so the next pick starts
                // fresh.
                this.selectedPoint = null;
                this.selectPoint.Clear();
                this.SetOperationMessage();
            }
        }
    }

    /// <summary>
    /// コマンドのクイック設定フォームが表s示された時の処理です。
    /// </summary>
    /// <param name="contextForm">コマンドのクイック設定フォームを指定します。</param>
    public override void OnShownContextForm(ContextForm contextForm)
    {
        // The quick-settings form gets a new panel of the current mode, initialised from the live
        // panel through InitContextPanel.
        ContextPanel contextPanel = new ContextPanel();

        switch(this.processType)
        {
            case ProcessTypeFlags.Offset:
                TerritoryDivideOffsetPanel d = new TerritoryDivideOffsetPanel();
                d.InitContextPanel(this.panelOffset);
                contextPanel.AddControl(d);
                break;

            case ProcessTypeFlags.Hatching:
                TerritoryDivideHatchingPanel p1 = new TerritoryDivideHatchingPanel(this.Database.Settings);
                p1.InitContextPanel(this.panelHatching);
                contextPanel.AddControl(p1);
                break;
        }

        contextForm.Panel = contextPanel;
        GC.KeepAlive(this);
    }

    #endregion
}
