/*
 * Places end-cover symbols on electric wires, as a preview while the pointer moves and for real
 * when a point is confirmed. OnInitialize builds the selectors and option panels, and OnStart
 * picks the first step: choosing wires in multiple-wire mode, otherwise choosing a point. Every
 * hover or pick first cancels the previous uncommitted update and then calls CreateEndOfUse again.
 * That method either updates an end cover already under the pointer or creates one, turns it to
 * the wire, centres it across the wires, freezes their gaps and links or splits them.
 * OnSelectChangedPoint commits the result with FlushUpdateEntities. rotateMatrix, skipEvent and
 * the inherited ObjectStart flag are shared across these handlers.
 */
namespace ValleLia.Commands.Electric
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using ValleLia.Databases;
  using ValleLia.Drawing;
  using ValleLia.Drawing.Text;
  using ValleLia.Entities;
  using ValleLia.Entities.Facility;
  using ValleLia.Forms;
  using ValleLia.Math;
  using ValleLia.Tools;

  /// <summary>
  /// Lifecycle and input callbacks come from ElectricCommand. The private helpers below are reached
  /// only through CreateEndOfUse or the panel event handlers.
  /// </summary>
  public class EndOfUseCreate : ElectricCommand
  {
    /// <summary>
    /// Raised only while OnStart switches IsMultipleWireMode on in code. It makes
    /// MultipleWireModeChanged return at once, so that switch does not clear the preselected wires
    /// or reset ObjectStart.
    /// </summary>
    private bool skipEvent;

    /// <summary>
    /// Wire selection handed in by the caller. OnSelectChangedEntity drops every non-wire from it,
    /// and in multiple-wire mode it limits which wires the symbol may be linked to.
    /// </summary>
    private SelectEntity selectEntity;

    /// <summary>
    /// Point picker for the placement position. Once it holds a point, CreateEndOfUse uses
    /// selectPoint[0] in place of the hovered point.
    /// </summary>
    private SelectPoint selectPoint;

    /// <summary>
    /// Holds the symbol type, the reverse flag and the forward and reverse article mark and
    /// construct division IDs read by the helpers.
    /// </summary>
    private EndOfUseCreatePanel panel;

    /// <summary>
    /// Holds the multiple-wire mode, ChangeHeight and AddArticleMark options.
    /// </summary>
    private EndOfUseCreateCommonModePanel panelCommonMode;

    /// <summary>
    /// Created anew each time the context form is shown. Until then it is null, and
    /// ContextRotateClick and OnSpuitedLine read their matrix from it.
    /// </summary>
    private SpotPartsRotateControlPlane contextControlRotate;

    /// <summary>
    /// User rotation applied to every new or updated symbol in RotateEndOfUseByPanel. It is reset
    /// to Identity on each OnInitialize.
    /// </summary>
    private Matrix rotateMatrix;

    public EndOfUseCreate()
    {
      EnabledUpdateAutoWiringHiddenLine = true;
      EnabledUpdateAutoWiringHiddenLineInEdit = true;
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      this.selectEntity = selectEntity;
      // Zone mode is set on both selectors so wires and points can be picked by area.
      selectEntity.SelectMode = SelectEntity.SelectModeFlags.Zone;

      selectPoint = new SelectPoint();
      selectPoint.SelectMode = SelectPoint.SelectModeFlags.Zone;

      AddFacilityLayerPanel(20, "");
      AddDesignPanel(DesignPanelValueType.PenColor | DesignPanelValueType.PenWidth | DesignPanelValueType.PenPattern, true, true, true, false, false);

      panel = new EndOfUseCreatePanel(this);
      AddPanel(panel, 20);
      // Every option change calls RepeatTemp, which rebuilds the preview with the new values.
      panel.ChangePanel += new EventHandler(OnChangePanel);
      panel.ConfigureWiringMarkClick += new EventHandler(OnConfigureWiringMarkClicked);

      panelCommonMode = new EndOfUseCreateCommonModePanel();
      AddPanel(panelCommonMode, 20);
      panelCommonMode.ParamChanged += new EventHandler(OnChangePanel);
      // A mode switch gets its own handler, because it must throw away the current selections
      // rather than just refresh the preview.
      panelCommonMode.MultipleWireModeChanged += new EventHandler(MultipleWireModeChanged);

      rotateMatrix = Matrix.Identity;
      // A preselection puts the command in start mode, but only if some wires are left after
      // filtering. For example, two wires and one text item leave two wires, so ObjectStart is
      // true. Two text items leave none, so ObjectStart is false.
      if (this.selectEntity.Count > 0)
      {
        OnSelectChangedEntity();
        var startFlag = this.selectEntity.Count > 0 ? 1 : 0;
        ObjectStart = startFlag != 0;
      }

      GC.KeepAlive(this);
      return true;
    }

    public override void OnStart()
    {
      if (ObjectStart)
      {
        // Start mode needs multiple-wire mode. skipEvent keeps the change handler from clearing
        // the preselected wires it depends on.
        skipEvent = true;
        panelCommonMode.IsMultipleWireMode = true;
        skipEvent = false;
        // The wires are already chosen, so start mode goes straight to the point step.
        SelectItem = selectPoint;
      }
      else
      {
        // Outside start mode, multiple-wire mode asks for the wires first and single mode asks
        // only for a point.
        if (panelCommonMode.IsMultipleWireMode)
        {
          SelectItem = selectEntity;
        }
        else
        {
          SelectItem = selectPoint;
        }
      }

      SetOperationMessage();
    }

    public override void OnEnd()
    {
      // In start mode the wire selection came from the caller and is left as it is. Otherwise it
      // is cleared.
      if (!ObjectStart)
      {
        selectEntity.Clear();
      }

      selectPoint.Clear();
      
      GC.KeepAlive(this);
    }

    public override void OnBack()
    {
      // Any uncommitted preview is dropped before going back.
      CancelUpdateEntities();

      if (ObjectStart)
      {
        ReSelectOnEnd = true;		// 始動モードで戻りの場合は、エンドオブユースの引き直しを行う
        CommandEnd();
      }
      else
      {
        // With no placement flushed yet (FlushCount 0), Back ends the command. Otherwise it calls
        // Undo and the command stays active.
        selectPoint.SelectByEnter = false;
        if (FlushCount == 0)
        {
          CommandEnd();
        }
        else
        {
          Undo();
        }
      }
    }

    public override void OnBackStatus(CommandStatus status)
    {
      // Back is always offered, because every branch of OnBack has an action.
      status.Enabled = true;
      GC.KeepAlive(this);
    }

    public override void OnEnterStatus(CommandStatus status)
    {
    }

    public override void OnEnter()
    {
      SelectEntity selectEntity = this.selectEntity;
      // In the wire step, Enter confirms the wires and moves on to the point step. With nothing
      // selected it ends the command instead.
      if (this.SelectItem == selectEntity)
      {
        if (selectEntity.Count > 0)
        {
          SelectItem = selectPoint;
          SetOperationMessage();
        }
        else
        {
          CommandEnd();
        }
      }
      else
      {
        // In the point step, Enter throws away the preview and ends without placing anything.
        CancelUpdateEntities();
        selectPoint.SelectByEnter = false;
        CommandEnd();
      }
    }

    public override void OnMovePoint(SelectedPoint tempItem)
    {
      // Each move cancels the previous preview before building a new one, so at most one
      // uncommitted symbol exists at a time.
      CancelUpdateEntities();
      selectPoint.SelectByEnter = false;

      CreateEndOfUse(tempItem);
    }

    public override bool OnSelectingPoint(SelectedPoint tempItem)
    {
      CancelUpdateEntities();
      selectPoint.SelectByEnter = false;

			// The pick is refused (false) when CheckLayerIDAndFloor returns nonzero for the built
			// symbol's layer and floor. When no symbol was built, the pick is accepted.
			FacilityEntity endOfUseEntity = CreateEndOfUse(tempItem);

			if (endOfUseEntity != null && CheckLayerIDAndFloor(endOfUseEntity.LayerID, endOfUseEntity.BaseFloorName) != 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
    }

    public override void OnLeavePoint()
    {
      // The preview is removed when the pointer leaves.
      CancelUpdateEntities();
      selectPoint.SelectByEnter = false;
    }

    public override void OnSelectChangedPoint()
    {
      // Order matters here. The preview is cancelled, then rebuilt from the confirmed point (the
      // null argument makes CreateEndOfUse use selectPoint[0]), and only then flushed as a
      // committed change.
      CancelUpdateEntities();
      CreateEndOfUse(null);
      FlushUpdateEntities();

      panel.UpdateParameterOfArticleMarks();
      selectPoint.SelectByEnter = false;
      // Both selections are cleared so the next placement starts empty.
      selectPoint.Clear();
      selectEntity.Clear();

      // Start mode places one symbol and ends. Otherwise OnStart begins the next placement from
      // the first step.
      if (ObjectStart)
      {
        CommandEnd();
      }
      else
      {
        OnStart();
      }
    }

    public override void OnSelectChangedEntity()
    {
      var i = 0;
      if (0 < selectEntity.Count)
      {
        // i only advances past a wire that is kept, because Remove shifts the next item into index
        // i. For example, [wire, text, wire] keeps index 0, removes the text at index 1, then
        // keeps the wire that moved into index 1, and stops at i = 2.
        do
        {
          if (selectEntity[i].Entity is ElectricWire)
          {
            ++i;
          }
          else
          {
            DbEntity entity = selectEntity[i].Entity;
            selectEntity.Remove(entity.ID);
          }
        }
        while (i < selectEntity.Count);
      }

      GC.KeepAlive(this);
    }

    public override void OnShownContextForm(ContextForm contextForm)
    {
      ContextPanel contextPanel = new ContextPanel();

      // The context form shows fresh panels filled from the live ones through InitContextPanel, so
      // both sets show the same values.
      EndOfUseCreatePanel endOfUseCreatePanel = new EndOfUseCreatePanel(this);
      endOfUseCreatePanel.InitContextPanel(panel);
      contextPanel.AddControl(endOfUseCreatePanel);

			var contextPanelCommonMode = new EndOfUseCreateCommonModePanel();
			contextPanelCommonMode.InitContextPanel(panelCommonMode);
			contextPanel.AddControl(contextPanelCommonMode);
			
			// The control is kept in a field so its plane matrix can be read back later. It starts
			// from the current rotateMatrix, so the form shows the rotation in use.
			contextControlRotate = new SpotPartsRotateControlPlane();
      contextControlRotate.ButtonClickEvent += new EventHandler(ContextRotateClick);
      contextControlRotate.ButtonRotateByLineClickEvent += new EventHandler(ContextRotateByLineClick);
			contextControlRotate.ParameterSubKey = "AngleEndOfUse";
      contextControlRotate.SetMatrix(Point.XVector, Point.ZVector, rotateMatrix);
      contextPanel.AddControl(contextControlRotate);

      contextForm.Panel = contextPanel;

			GC.KeepAlive(this);
    }

    public override void OnSpuitedLine(string key, SelectedLine item)
    {
      var normal = item.Viewport.BasePlaneNormal;
      // The correction below is a rotation about Z only. It is applied only when the viewport
      // normal passes IsNearXY.
      if (!normal.IsNearXY())
      {
				GC.KeepAlive(this);
				return;
      }

      // The default X and Z axes are turned by rotateMatrix first, so the angle is measured from
      // the symbol's current orientation.
      var xVector = Point.XVector;
      var zVector = Point.ZVector;
      xVector.op_MultiplicationAssignment(rotateMatrix);
      zVector.op_MultiplicationAssignment(rotateMatrix);

      var line = item.Line;

      var angle = GetRotateAngleWithVectorToLine(xVector, zVector, line, item.Viewport);

      // An angle of 0 means the symbol already follows the picked line, and nothing changes.
      if (angle == 0)
      {
				GC.KeepAlive(this);
				return;
      }

      var matrix = Matrix.RotationZ(angle);
      // The turn is combined into the control's matrix. ContextRotateClick then copies that matrix
      // into rotateMatrix and rebuilds the preview, so the control and the field stay equal.
      contextControlRotate.MultipleMatrix(matrix);
      ContextRotateClick(this, null);
		}

    public override void OnCancelSpuitLine(string key)
    {
    }

    private void SetOperationMessage()
    {
      SelectEntity selectEntity = this.selectEntity;
      // The prompt follows the step: wire selection or point selection.
      if (this.SelectItem == selectEntity)
      {
        OperationMessage = "Specify wire to locate end cover.";
      }
      else
      {
        OperationMessage = "Specify position to locate end cover.";
      }
    }

    /// <summary>
    /// Returns the symbol that was built or updated, or null when there is no point or creation
    /// fails. The symbol is returned unlinked when no wire is found or the multiple-wire checks
    /// fail.
    /// </summary>
    private FacilityEntity CreateEndOfUse(SelectedPoint p)
    {
      double t = default;
      int s = default;

      // A confirmed point takes priority over the hovered one, which lets OnSelectChangedPoint
      // pass null.
      if (selectPoint.Count > 0)
      {
        p = selectPoint[0];
      }

      if (p == null)
      {
	      GC.KeepAlive(this);
	      return null;
      }

      // If the point lands on an existing end cover, that symbol is updated in place and nothing
      // new is created.
      var endOfUseEntity = this.ReplaceEndOfUse(p);
      if (endOfUseEntity != null)
      {
	      return endOfUseEntity;
      }

      // エンドオブユース部品の生成
      endOfUseEntity = this.CreateEndOfUseEntity();
      if (endOfUseEntity == null)
      {
	      return endOfUseEntity;
      }

      // Attributes go first because they set the base point, and the panel rotation turns the
      // symbol about that point.
      this.SetEndOfUseAttribute(endOfUseEntity, p.Point);
      this.RotateEndOfUseByPanel(endOfUseEntity);

      var electricWire = p.SearchEntity as ElectricWire;
      // With no wire under the point or found near it, the symbol is placed on its own.
      if (electricWire == null)
      {
        electricWire = this.FindElectricWireEntity(p);
        if (electricWire == null)
        {
	        return endOfUseEntity;
        }
      }

      // In multiple-wire mode the wire under the point must be one of the selected wires.
      // Otherwise the symbol stays unlinked.
      if (this.panelCommonMode.IsMultipleWireMode && !this.selectEntity.ContainsEntity(electricWire.ID))
      {
			  GC.KeepAlive(this);
			  return endOfUseEntity;
      }

      // エンドオブユースマーク回転
      if (electricWire.GetPointsProjectInterpolater(p.Viewport, p.Point, true, ref t, false, false))
      {
        Point pointCenter;
        pointCenter = default(Point);
        electricWire.PointsLerp(p.Viewport, t, true, ref pointCenter, ref s);
        this.RotateEndOfUseByElectricWire(endOfUseEntity, pointCenter);
      }

      // ワイヤ(複数を含む)取得
      var electricWires = new DbEntities();
      // An empty result means the selected wires did not all pass the checks, so nothing is
      // linked.
      if (this.panelCommonMode.IsMultipleWireMode)
      {
        electricWires = this.GetInsertMultipleWires(p, endOfUseEntity);
        if (electricWires.Count < 1)
        {
	        GC.KeepAlive(this);
	        return endOfUseEntity;
        }
      }
      else
      {
        electricWires.Add(electricWire);
      }

      // エンドオブユースのベースポイント補正（複数ワイヤからエンドオブユースがはみ出している時に補正）
      this.SetBasePointOfEndOfUse(p, endOfUseEntity, electricWires);

      // ワイヤ接続部・自動⇒手動ギャップ変更
      this.ReplaceAutoToManualGapOfWires(p, electricWires);

      // エンドオブユース部品とワイヤ接続部の関連性を追加
      this.AddLinkEndOfUseToWires(p, endOfUseEntity, electricWires);

      // 同じルートワイヤとの関連付け
      foreach (ElectricWire item in electricWires)
      {
        // false is passed to SetSameCircuitNumberToLinkedEntity for each target wire after
        // linking.
        item.SetSameCircuitNumberToLinkedEntity(false);
      }

      GC.KeepAlive(this);
      return endOfUseEntity;
    }

    /// <summary>
    /// Returns the end cover under the point after refreshing its settings and the IDs of its
    /// linked wires. Returns null when the point is not on an end cover.
    /// </summary>
    private Machine ReplaceEndOfUse(SelectedPoint p)
    {
      DbEntity searchEntity = p.SearchEntity;
      if (searchEntity == null)
      {
        return null;
      }

      var endOfUseEntity = searchEntity as Machine;
      if (endOfUseEntity != null && endOfUseEntity.IsEndOfUse())
      {
        ElectricWire electricWire2;

        // Vector is saved before SetEndOfUseAttribute resets the alignment to the X axis. Without
        // it the old direction would be lost.
        Point vector = endOfUseEntity.Vector;
        Point basePoint = endOfUseEntity.BasePoint;
        SetEndOfUseAttribute(endOfUseEntity, basePoint);
        RotateEndOfUseByPanel(endOfUseEntity);
        // The symbol is turned back to follow its saved direction. RotateEndOfUseByElectricWire
        // only makes the two parallel, so after a panel flip the symbol can face the opposite way.
        RotateEndOfUseByElectricWire(endOfUseEntity, vector);

        var linkedList = endOfUseEntity.GetLinkedList();
        if (linkedList == null)
        {
	        GC.KeepAlive(this);
	        return endOfUseEntity;
        }

        List<ElectricWire> electricWires2;
        List<ElectricWire> electricWires1;
        electricWires2 = new List<ElectricWire>();
        electricWires1 = new List<ElectricWire>();

        foreach (var item in linkedList)
        {
          electricWire2 = FindEntity(item) as ElectricWire;
          if (electricWire2 != null)
          {
            var point = default(Point);
            // Wires whose link side cannot be resolved are left out of both groups.
            if (electricWire2.GetLinkSide(endOfUseEntity, ref point))
            {
              Point vector2 = endOfUseEntity.Vector;
	            // pointsBackward is true when the wire leaves against the symbol's vector; it is combined
	            // with the old direction so grouping holds even after RotateEndOfUseByPanel
	            // flipped the symbol.
	            var pointsBackward = (byte)((point.ComponentsOfVector(vector2) < 0.0) ? 1 : 0) != 0;

              Point vector3 = endOfUseEntity.Vector;
              // Sorting rule: when the new Vector still agrees with the old one (positive
              // component), backward wires go to electricWires2 and forward wires to
              // electricWires1. When the symbol was flipped the groups swap, so each wire stays
              // with its physical side.
              if (vector.ComponentsOfVector(vector3) > 0.0)
              {
                if (pointsBackward)
                {
                  electricWires2.Add(electricWire2);
                }
                else
                {
                  electricWires1.Add(electricWire2);
                }
              }
              else if (pointsBackward)
              {
                electricWires1.Add(electricWire2);
              }
              else
              {
                electricWires2.Add(electricWire2);
              }
            }
          }
        }

        foreach (var electricWire1X in electricWires2)
        {
          AddArticleMarkToWireWithoutMark(electricWire1X, null);

          Point vector2 = endOfUseEntity.Vector;
          // For electricWires2 the rev flag is true when the old and new directions agree. With
          // rev true and no second wire, electricWire1X gets the forward IDs. With rev false it
          // gets the reverse IDs.
          var markReversed = (byte)((vector.ComponentsOfVector(vector2) > 0.0) ? 1 : 0);
          SetArticleMarkID(electricWire1X, null, markReversed != 0);

          Point vector3 = endOfUseEntity.Vector;
          var divisionReversed = (byte)((vector.ComponentsOfVector(vector3) > 0.0) ? 1 : 0);
          SetConstructDivisionID(electricWire1X, null, divisionReversed != 0, endOfUseEntity);
        }

        foreach (var electricWire2X in electricWires1)
        {
          AddArticleMarkToWireWithoutMark(electricWire2X, null);

          Point vector2 = endOfUseEntity.Vector;
          // The component is negated for the other group, so it always gets the opposite choice of
          // forward or reverse IDs.
          var markReversed = (byte)((-vector.ComponentsOfVector(vector2) > 0.0) ? 1 : 0);
          SetArticleMarkID(electricWire2X, null, markReversed != 0);

          Point vector3 = endOfUseEntity.Vector;
          var divisionReversed = (byte)((-vector.ComponentsOfVector(vector3) > 0.0) ? 1 : 0);
          SetConstructDivisionID(electricWire2X, null, divisionReversed != 0, endOfUseEntity);
        }

        // Every move, leave and pick handler sets this flag back to false before rebuilding.
        selectPoint.SelectByEnter = true;

        return endOfUseEntity;
      }

      GC.KeepAlive(this);
      return null;
    }

    /// <summary>
    /// A single selected wire is returned without any geometric checks. With several wires the
    /// result is all or nothing: for example, if two of three pass, the result is empty and the
    /// caller leaves the symbol unlinked.
    /// </summary>
    private DbEntities GetInsertMultipleWires(SelectedPoint p, Machine endOfUseEntity)
    {
      int segmentIndex = default;
      double parameter = default;

      var selectionCount = selectEntity.GetEntities().Count;
      var result = new DbEntities();
      if (selectionCount == 1)
      {
        foreach (DbEntity entity in selectEntity.GetEntities())
        {
          var electricWire = entity as ElectricWire;
          if (electricWire == null)
	          continue;

          result.Add(electricWire);
        }
      }
      else
      {
        foreach (DbEntity entity in selectEntity.GetEntities())
        {
          var electricWire = entity as ElectricWire;
          if (electricWire == null)
	          continue;

          // Wires the point does not project onto are skipped, so they end up missing from the
          // result.
          if (!electricWire.GetPointsProjectInterpolater(p.Viewport, p.Point, true, ref parameter, false, false))
	          continue;

          Point point1;
          point1 = default(Point);
          electricWire.PointsLerp(p.Viewport, parameter, true, ref point1, ref segmentIndex);
          Point vector = endOfUseEntity.Vector;
          // The wire's direction at the projection must be parallel in XY to the symbol's Vector.
          // The symbol was already turned to the wire under the point, so every wire must run the
          // same way.
          if (!point1.IsParallelXY(vector))
	          continue;

          // On straight wires the projection must fall strictly inside the segment (0 < t < 1), so
          // points at a segment end fail. Curved wires skip this test.
          if (!electricWire.IsCurve)
          {
            var line = electricWire.GetLine(segmentIndex);
            double lineParameter = line.GetProjectInterpolater(p.Point);
            if (lineParameter <= 0.0 || lineParameter >= 1.0)
              continue;
          }

          result.Add(electricWire);
        }

        if (result.Count != selectionCount)
        {
          result.Clear();
          GC.KeepAlive(this);
          return result;
        }
      }

			GC.KeepAlive(this);
			return result;
    }

    /// <summary>
    /// Moves the base point along the symbol's Y axis to the middle of the outermost wires. The
    /// point on each wire is found by projecting the picked point onto it.
    /// </summary>
    private void SetBasePointOfEndOfUse(SelectedPoint p, Machine endOfUseEntity, DbEntities entities)
    {
      double parameter = default;
      int segmentIndex = default;

      // エンドオフユースが複数ワイヤからはみ出す場合の補正

      var pointArray = new PointArray();
      foreach (var entity in entities)
      {
        var electricWire = entity as ElectricWire;
        if (electricWire == null)
        {
	        continue;
        }

        if (electricWire.GetPointsProjectInterpolater(p.Viewport, p.Point, true, ref parameter, false, false))
        {
          var intPoint = default(Point);
          var point = electricWire.PointsLerp(p.Viewport, parameter, true, ref intPoint, ref segmentIndex);
          pointArray.Add(point);
        }
      }

      // maxOffset tracks the largest offset and minOffset the smallest; both stay 0 when no wire projects,
      // so the base point then stays at the picked point.
      double maxOffset = 0.0;
      double minOffset = 0.0;

      var vector = endOfUseEntity.YVector;
      Point point1 = vector.UnitVectorXY();

      var index = 0;
      if (0 < pointArray.Count)
      {
        do
        {
          Point point2 = pointArray[index];
          var p2 = p.Point - point2;

          // offset is the distance from a wire's point to the picked point, measured along the
          // unit Y vector.
          var offset = p2.ComponentsOfVector(point1);
          if (index == 0)
          {
            maxOffset = offset;
            minOffset = offset;
          }
          else
          {
            if (offset < minOffset)
            {
              minOffset = offset;
            }

            if (offset > maxOffset)
            {
              maxOffset = offset;
            }
          }
          ++index;
        }
        while (index < pointArray.Count);
      }

      // For example, offsets 3 and -1 give min -1 and max 3. The base point moves to p - Y*1,
      // which is midway between the wires at p - 3Y and p + Y.
      var vector2 = point1 * (minOffset + maxOffset) * 0.5;
      var intPoint2 = p.Point - vector2;
      endOfUseEntity.BasePoint = intPoint2;

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Switches every wire that shares a link point with the target wires from automatic offset to
    /// a fixed manual gap, keeping the gap it has now. This stops later geometry edits from moving
    /// those wires.
    /// </summary>
    private void ReplaceAutoToManualGapOfWires(SelectedPoint p, DbEntities entities)
    {
      ElectricWire electricWire1, electricWire2;
      Dictionary<ElectricWire, double> dictionaryS;
      Dictionary<ElectricWire, double> dictionaryE;

      List<ElectricWire> electricWireS = null;
      List<ElectricWire> electricWireE = null;
      dictionaryS = new Dictionary<ElectricWire, double>();
      dictionaryE = new Dictionary<ElectricWire, double>();

      foreach (var entity in entities)
      {
        var electricWire = entity as ElectricWire;
        if (electricWire == null)
        {
	        continue;
        }

        // The lists are renewed for each wire. The true and false calls both add into the same
        // pair of lists.
        electricWireS = new List<ElectricWire>();
        electricWireE = new List<ElectricWire>();
        electricWire.GetWiresOfSameLinkPoint(true, ref electricWireS, ref electricWireE, false);
        electricWire.GetWiresOfSameLinkPoint(false, ref electricWireS, ref electricWireE, false);

        // Only wires still on automatic offset are recorded. The dictionary keys remove wires
        // reached through more than one target wire.
        foreach (var item in electricWireS)
        {
          if (!item.DisableAutoOffsetS)
          {
            dictionaryS[item] = item.CalcManualGapS(p.Viewport);
          }
        }

        foreach (var item2 in electricWireE)
        {
          if (!item2.DisableAutoOffsetE)
          {
            dictionaryE[item2] = item2.CalcManualGapE(p.Viewport);
          }
        }
      }

      // All gaps were computed in the loop above before any wire is changed, so each value comes
      // from the original state.
      foreach (var key in dictionaryS.Keys)
      {
        electricWire1 = key;
        electricWire1.DisableAutoOffsetS = true;
        electricWire1.SetStartGap(0U, dictionaryS[electricWire1]);
        // A one-segment wire gets the same gap at both ends. If it is in both dictionaries, the
        // end pass runs later and its value wins.
        if (electricWire1.GetLineCount() == 1)
        {
          electricWire1.DisableAutoOffsetE = true;
          electricWire1.SetEndGap(0U, dictionaryS[electricWire1]);
        }
      }

      foreach (var key2 in dictionaryE.Keys)
      {
        electricWire2 = key2;
        electricWire2.DisableAutoOffsetE = true;
        electricWire2.SetEndGap(0U, dictionaryE[electricWire2]);
        if (electricWire2.GetLineCount() == 1)
        {
          electricWire2.DisableAutoOffsetS = true;
          electricWire2.SetStartGap(0U, dictionaryE[electricWire2]);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Links the symbol to each wire according to where the point projects: at or before the start
    /// (t &lt;= 0), at or after the end (t &gt;= 1), or inside the wire, which splits it in two.
    /// </summary>
    private void AddLinkEndOfUseToWires(SelectedPoint p, Machine endOfUseEntity, DbEntities electricWires)
    {
      int segmentIndex = default;
      double parameter = default;

      foreach (var entity in electricWires)
      {
        ElectricWire electricWire2;
        var electricWire1 = entity as ElectricWire;
        if (electricWire1 == null)
        {
          continue;
        }

        if (!electricWire1.GetPointsProjectInterpolater(p.Viewport, p.Point, true, ref parameter, false, false))
        {
          continue;
        }

        var pointCenter = default(Point);
        var pointOnWire = electricWire1.PointsLerp(p.Viewport, parameter, true, ref pointCenter, ref segmentIndex);

        if (parameter <= 0.0)
        {
          // A start that is already linked to a symbol is left alone.
          if (electricWire1.IsLinkedSymbolS)
          {
            continue;
          }

          AddArticleMarkToWireWithoutMark(electricWire1, null);
          var vector2 = endOfUseEntity.Vector;
          // At the start the wire leads away from the symbol, so the direction component is
          // negated, the reverse of the end case.
          var isReversed = (byte)((-pointCenter.ComponentsOfVector(vector2) > 0.0) ? 1 : 0);
          SetArticleMarkID(electricWire1, null, isReversed != 0);
          var vector3 = endOfUseEntity.Vector;
          isReversed = (byte)((-pointCenter.ComponentsOfVector(vector3) > 0.0) ? 1 : 0);
          SetConstructDivisionID(electricWire1, null, isReversed != 0, endOfUseEntity);
          electricWire1.AddSymbolLinkageItem(true, endOfUseEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
          // With a viewport, start gaps are cleared so the wire meets the symbol's connecting
          // port.
          if (p.Viewport != null)
          {
            electricWire1.StartGaps = null;
          }
        }
        else if (parameter >= 1.0)
        {
          if (electricWire1.IsLinkedSymbolE)
          {
            continue;
          }

          AddArticleMarkToWireWithoutMark(electricWire1, null);
          var vector2 = endOfUseEntity.Vector;
          var isReversed = (byte)((pointCenter.ComponentsOfVector(vector2) > 0.0) ? 1 : 0);
          SetArticleMarkID(electricWire1, null, isReversed != 0);
          var vector3 = endOfUseEntity.Vector;
          isReversed = (byte)((pointCenter.ComponentsOfVector(vector3) > 0.0) ? 1 : 0);
          SetConstructDivisionID(electricWire1, null, isReversed != 0, endOfUseEntity);
          electricWire1.AddSymbolLinkageItem(false, endOfUseEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
          if (p.Viewport != null)
          {
            electricWire1.EndGaps = null;
          }
        }
        else
        {
          // Divide splits the wire at t and returns the second part. When it returns null the wire
          // is skipped, and SelectByEnter is not set for it.
          var divideFailed = (electricWire2 = electricWire1.Divide(parameter, true)) is null;
          if (divideFailed)
          {
            continue;
          }

          // The symbol is turned again to the direction at the split point.
          RotateEndOfUseByElectricWire(endOfUseEntity, pointCenter);
          AddArticleMarkToWireWithoutMark(electricWire1, electricWire2);

          var vector2 = endOfUseEntity.Vector;
          var isReversed = (byte)((pointCenter.ComponentsOfVector(vector2) > 0.0) ? 1 : 0);
          SetArticleMarkID(electricWire1, electricWire2, isReversed != 0);

          var vector3 = endOfUseEntity.Vector;
          isReversed = (byte)((pointCenter.ComponentsOfVector(vector3) > 0.0) ? 1 : 0);
          SetConstructDivisionID(electricWire1, electricWire2, isReversed != 0, endOfUseEntity);
          // Both halves are snapped to the split point. The first half's end and the second half's
          // start are then linked to the symbol's connecting port.
          var planePoint1 = electricWire1.GetPlanePoint(pointOnWire);
          electricWire1.EndPoint = planePoint1;
          electricWire1.AddSymbolLinkageItem(false, endOfUseEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
          var planePoint2 = electricWire2.GetPlanePoint(pointOnWire);
          electricWire2.StartPoint = planePoint2;
          electricWire2.AddSymbolLinkageItem(true, endOfUseEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);

          if (p.Viewport != null)
          {
            // Auto offset is switched off at the joint, so the gaps written by SetManualGapToWires
            // stay as set.
            electricWire1.EndGaps = null;
            electricWire2.StartGaps = null;
            electricWire1.DisableAutoOffsetE = true;
            electricWire2.DisableAutoOffsetS = true;

            // Article mark positions are saved before the points are edited and restored after all
            // edits.
            var articleMarkPoints = electricWire1.BackupArticleMarkPoints();
            var articleMarkPoints2 = electricWire2.BackupArticleMarkPoints();

            // A two-point first half with a free start is moved sideways so that its start lines
            // up with the split point along the wire direction. The half then runs parallel to the
            // direction at the cut.
            if (electricWire1.Points.Count == 2 && !electricWire1.IsLinkedSymbolS)
            {
              var startPoint5 = electricWire1.StartPoint;
              var p5 = pointOnWire - startPoint5;
              var vector5 = pointCenter.Vertical();
              var vector7 = vector5.UnitVectorXY();
              var componentsOfVector = p5.ComponentsOfVector(vector7);
              var vector9 = pointCenter.Vertical();
              var vector10 = vector9.UnitVectorXY() * componentsOfVector;
              var p7 = electricWire1.StartPoint + vector10;
              var planePoint5 = electricWire1.GetPlanePoint(p7);
              electricWire1.StartPoint = planePoint5;
            }

            electricWire1.AdjustmentPointByLinkedEntity(false);
            electricWire1.ArrangePoints();

            electricWire2.AdjustmentPointByLinkedEntity(false);
            electricWire2.ArrangePoints();

            // Gaps are set before the parallel bend points are added, because
            // AddPointWiresForParallel overwrites some of them.
            SetManualGapToWires(p, endOfUseEntity, electricWire1, electricWire2, pointOnWire, pointCenter);
            AddPointWiresForParallel(p, endOfUseEntity, electricWire1, electricWire2, pointOnWire);

            electricWire1.ReNewArticleMarkPoints(articleMarkPoints);
            electricWire2.ReNewArticleMarkPoints(articleMarkPoints2);

            var viewport = p.Viewport;
            ElectricWire.AssignRouteInfomationTexts(Database, viewport, electricWire1, electricWire2);
          }
        }
        selectPoint.SelectByEnter = true;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Gaps are the offset between the split point (basePoint) and the symbol's base point,
    /// measured against a perpendicular of lineVector or the symbol Y axis and multiplied by
    /// TransformScale. For example, an offset of 2 with scale 10 gives 20.
    /// </summary>
    private void SetManualGapToWires(SelectedPoint p, Machine endOfUseEntity, ElectricWire electricWire1, ElectricWire electricWire2, Point basePoint, Point lineVector)
    {
      double wire2StartGap, wire1EndGap, wire2Gap, wire1Gap;
      Point vector7;
      Point vector8;
      Point intPoint;

      // A two-point first half whose start is linked stays straight, so it gets the same gap at
      // both ends. The sign is flipped when Y lies parallel to the negated perpendicular and the
      // ref flag comes back false.
      if (electricWire1.IsLinkedSymbolS && electricWire1.Points.Count == 2)
      {
        var startPoint = electricWire1.StartPoint;
        var offset = basePoint - startPoint;
        var vector2 = endOfUseEntity.YVector;
        var transformScale = p.Viewport.TransformScale;
        wire1Gap = offset.ComponentsOfVector(vector2) * transformScale;
        var isOpposite = false;
        var vector3 = lineVector.Vertical();
        var vector4 = -vector3.UnitVectorXY();
        var vector5 = endOfUseEntity.YVector;
        if (vector5.IsParallelXY(vector4, ref isOpposite) && !isOpposite)
        {
          wire1Gap *= -1.0;
        }

        electricWire1.SetStartGap(0U, wire1Gap);
        electricWire1.SetEndGap(0U, wire1Gap);
      }
      else
      {
        var basePoint2 = endOfUseEntity.BasePoint;
        var offset = basePoint - basePoint2;
        var vector2 = lineVector.Vertical();
        var vector3 = -vector2.UnitVectorXY();
        var transformScale = p.Viewport.TransformScale;
        wire1EndGap = offset.ComponentsOfVector(vector3) * transformScale;
        // On a multi-segment first half, the sign follows the turn of the second-to-last segment:
        // it is flipped when that segment lies to the right of the reversed line.
        var flag = electricWire1.Points.Count > 2;
        if (flag)
        {
          var line = electricWire1.GetLine(electricWire1.GetLineCount() - 2);
          vector7 = line.Vector;
          var reversedLine = -lineVector;
          if (reversedLine.IsRightVectorXY(vector7))
          {
            wire1EndGap *= -1.0;
          }
        }

        electricWire1.SetEndGap(0U, wire1EndGap);
        // A two-point half has only one segment, so its start gets the same gap.
        flag = electricWire1.Points.Count == 2;
        if (flag)
        {
          electricWire1.SetStartGap(0U, wire1EndGap);
        }
      }

      // Mirror of the first half using its linked end. Here the sign is flipped only when the ref
      // flag from IsParallelXY comes back true.
      if (electricWire2.IsLinkedSymbolE && electricWire2.Points.Count == 2)
      {
        vector7 = electricWire2.EndPoint;
        var offset = basePoint - vector7;
        var vector2 = endOfUseEntity.YVector;
        var transformScale = p.Viewport.TransformScale;
        wire2Gap = offset.ComponentsOfVector(vector2) * transformScale;
        var isParallelXY = false;
        var vector3 = lineVector.Vertical();
        var vector4 = vector3.UnitVectorXY();
        var vector5 = endOfUseEntity.YVector;
        if (vector5.IsParallelXY(vector4, ref isParallelXY) && isParallelXY)
        {
          wire2Gap *= -1.0;
        }

        electricWire2.SetStartGap(0U, wire2Gap);
        electricWire2.SetEndGap(0U, wire2Gap);
      }
      else
      {
        var basePoint2 = endOfUseEntity.BasePoint;
        var offset = basePoint - basePoint2;
        // The second half measures along the positive perpendicular, where the first half used the
        // negative one.
        var vector2 = lineVector.Vertical();
        intPoint = vector2.UnitVectorXY();
        var transformScale = p.Viewport.TransformScale;
        wire2StartGap = offset.ComponentsOfVector(intPoint) * transformScale;

        var flag = electricWire2.Points.Count > 2;
        if (flag)
        {
          // For the second half the turn is taken from segment 1, and the sign flips when it lies
          // to the left of lineVector.
          var line = electricWire2.GetLine(1);
          vector8 = line.Vector;
          if (lineVector.IsLeftVectorXY(vector8))
          {
            wire2StartGap *= -1.0;
          }
        }
        electricWire2.SetStartGap(0U, wire2StartGap);

        flag = electricWire2.Points.Count == 2;
        if (flag)
        {
          electricWire2.SetEndGap(0U, wire2StartGap);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// For a two-point half whose far end is linked to an entity or a height symbol and does not
    /// line up with the symbol's Vector, inserts a corner point so the wire leaves the symbol
    /// straight and then turns.
    /// </summary>
    private void AddPointWiresForParallel(SelectedPoint p, Machine endOfUseEntity, ElectricWire electricWire1, ElectricWire electricWire2, Point basePoint)
    {
      if (electricWire1.Points.Count == 2)
      {
        var linkageEntity = electricWire1.GetLinkageEntity(true);
        var linkageElectricWireHeightSymbol = electricWire1.GetLinkageElectricWireHeightSymbol(true);
        if (linkageEntity != null || linkageElectricWireHeightSymbol != null)
        {
          var basePoint4 = endOfUseEntity.BasePoint;
          var startPoint = electricWire1.StartPoint;
          var p4 = startPoint - basePoint4;
          var vector6 = endOfUseEntity.Vector;
          if (!p4.IsParallelXY(vector6))
          {
            var vector10 = endOfUseEntity.YVector;
            // The corner is the far end with its Y offset from the base point removed. That puts
            // it on the line through the base point along Vector.
            var sideOffset = p4.ComponentsOfVector(vector10);
            var vector11 = endOfUseEntity.YVector;
            var vector12 = vector11 * sideOffset;
            var p9 = electricWire1.StartPoint - vector12;
            var planePoint8 = electricWire1.GetPlanePoint(p9);
            electricWire1.Points.Insert(1, planePoint8);
            electricWire1.ArrangePoints();
            // ArrangePoints can change the count, so the corner setup runs only when exactly three
            // points remain.
            if (electricWire1.Points.Count == 3)
            {
              // The corner is sharp (radius 0) and the linked far end has no gap. The symbol end
              // takes the scaled Y offset, negated when the far end lies to the left of Vector.
              electricWire1.BendRadius = 0.0;
              electricWire1.SetStartGap(0U, 0.0);

              var p10 = basePoint;
              var basePoint7 = endOfUseEntity.BasePoint;
              var p11 = p10 - basePoint7;
              var vector13 = endOfUseEntity.YVector;
              var scale5 = p.Viewport.TransformScale;
              var gap = p11.ComponentsOfVector(vector13) * scale5;
              var vector14 = endOfUseEntity.Vector;
              var vector15 = p4.UnitVectorXY();
              if (vector15.IsLeftVectorXY(vector14))
              {
                gap *= -1d;
              }
              electricWire1.SetEndGap(0U, gap);
            }
          }
        }
      }

      if (electricWire2.Points.Count == 2)
      {
        var linkageEntity = electricWire2.GetLinkageEntity(false);
        var linkageElectricWireHeightSymbol = electricWire2.GetLinkageElectricWireHeightSymbol(false);
        if (linkageEntity != null || linkageElectricWireHeightSymbol != null)
        {
          var basePoint4 = endOfUseEntity.BasePoint;
          var endPoint = electricWire2.EndPoint;
          var p5 = endPoint - basePoint4;
          var vector7 = endOfUseEntity.Vector;
          if (!p5.IsParallelXY(vector7))
          {
            var vector10 = endOfUseEntity.YVector;
            var sideOffset = p5.ComponentsOfVector(vector10);
            var vector11 = endOfUseEntity.YVector;
            var vector12 = vector11 * sideOffset;
            var p8 = electricWire2.EndPoint - vector12;
            var planePoint7 = electricWire2.GetPlanePoint(p8);
            // The corner is inserted at index 1 here too, next to the wire's start at the symbol.
            electricWire2.Points.Insert(1, planePoint7);
            electricWire2.ArrangePoints();
            if (electricWire2.Points.Count == 3)
            {
              electricWire2.BendRadius = 0.0;
              electricWire2.SetEndGap(0U, 0.0);


              var basePoint6 = endOfUseEntity.BasePoint;
              var p9 = basePoint - basePoint6;
              var vector13 = endOfUseEntity.YVector;
              var scale5 = p.Viewport.TransformScale;
              var gap = p9.ComponentsOfVector(vector13) * scale5;
              var vector14 = endOfUseEntity.Vector;
              var vector15 = p5.UnitVectorXY();
              if (vector15.IsLeftVectorXY(vector14))
              {
                gap *= -1d;
              }
              electricWire2.SetStartGap(0U, gap);
            }
          }
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Resets the symbol to the panel's settings. Alignment is rebuilt at basePoint with X and Z
    /// axes and scale 1, which clears any earlier rotation. Pen values are copied only when a
    /// design panel exists.
    /// </summary>
    private void SetEndOfUseAttribute(Machine endOfUseEntity, Point basePoint)
    {
      string systemLayoutName = null;
      endOfUseEntity.LayerID = GetLayerID();
      endOfUseEntity.SingleEndOfUseType = panel.SingleEndOfUseType;
      if (DesignPanel != null)
      {
        endOfUseEntity.PenColor = DesignPanel.Color;
        endOfUseEntity.PenWidth = DesignPanel.Width;
        endOfUseEntity.PenPattern = DesignPanel.Pattern;
        endOfUseEntity.SinglePenWidth = DesignPanel.Width;
        endOfUseEntity.SinglePenPattern = DesignPanel.Pattern;
      }

      var alignmentInfo1 = default(PartsAlignmentInfo);
      alignmentInfo1.Point = basePoint;
      alignmentInfo1.Scale = 1.0;
      var xVector = Point.XVector;
      alignmentInfo1.Vector = xVector;
      var zVector = Point.ZVector;
      alignmentInfo1.Normal = zVector;
      var alignmentInfo2 = alignmentInfo1;
      endOfUseEntity.PartsAlignmentInfo = alignmentInfo2;

      systemLayoutName = null;
      double height = default;
      // Only the layout name returned for height 0 is used, and the height output is ignored.
      FloorHeightSetting.GetReviceHeight(0.0, ref systemLayoutName, ref height);
      endOfUseEntity.BaseFloorName = systemLayoutName;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// With rev true, electricWire1 gets the forward ID and electricWire2 the reverse ID. With rev
    /// false they swap. ChangeHeight chooses the ByProperty setters.
    /// </summary>
    private void SetConstructDivisionID(ElectricWire electricWire1, ElectricWire electricWire2, bool rev, Machine endOfUseEntity)
    {
      if (rev)
      {
        if (panelCommonMode.ChangeHeight)
        {
          electricWire1.ConstructDivisionIDByProperty = panel.ConstructDivisionID;
          if (electricWire2 != null)
          {
            electricWire2.ConstructDivisionIDByProperty = panel.RevConstructDivisionID;
          }
        }
        else
        {
          electricWire1.ConstructDivisionID = panel.ConstructDivisionID;
          if (electricWire2 != null)
          {
            electricWire2.ConstructDivisionID = panel.RevConstructDivisionID;
          }
        }
      }
      else if (panelCommonMode.ChangeHeight)
      {
        if (electricWire2 != null)
        {
          electricWire2.ConstructDivisionIDByProperty = panel.ConstructDivisionID;
        }
        electricWire1.ConstructDivisionIDByProperty = panel.RevConstructDivisionID;
      }
      else
      {
        if (electricWire2 != null)
        {
          electricWire2.ConstructDivisionID = panel.ConstructDivisionID;
        }
        electricWire1.ConstructDivisionID = panel.RevConstructDivisionID;
      }

      // MoveVector starts empty and only Z is set, so the symbol moves only vertically, to wire1's
      // start height. For example, start Z 2800 and base Z 0 give a move of 2800.
      var moveArg = new MoveArg();
      moveArg.Entities = null;
      var intPoint = Point.Empty;
      moveArg.MoveVector = intPoint;

      var startPoint = electricWire1.StartPoint;
      var basePoint = endOfUseEntity.BasePoint;
      moveArg.MoveVector.Z = startPoint.Z - basePoint.Z;

      endOfUseEntity.Move(moveArg);
      // The symbol then takes wire1's floor and layer, replacing the values from
      // SetEndOfUseAttribute.
      endOfUseEntity.BaseFloorName = electricWire1.BaseFloorName;
      endOfUseEntity.LayerID = electricWire1.LayerID;

      GC.KeepAlive(this);
    }

    private void SetArticleMarkID(ElectricWire electricWire1, ElectricWire electricWire2, bool rev)
    {
      // Only runs when the panel's SetArticleMark is on.
      if (!panel.SetArticleMark)
      {
	      GC.KeepAlive(this);
      }
      else
      {
	      // Same forward and reverse swap as SetConstructDivisionID. Each detail is taken through
	      // Clone from the ArticleMarkSetting.Infos entry for the same ID.
	      if (rev)
	      {
		      electricWire1.ArticleMarkInfoID = panel.ArticleMarkID;
		      electricWire1.ArticleMarkDetail = ArticleMarkSetting.Infos[panel.ArticleMarkID].Detail.Clone();
		      if (electricWire2 != null)
		      {
			      electricWire2.ArticleMarkInfoID = panel.RevArticleMarkID;
			      electricWire2.ArticleMarkDetail = ArticleMarkSetting.Infos[panel.RevArticleMarkID].Detail.Clone();
		      }
	      }
	      else
	      {
		      if (electricWire2 != null)
		      {
			      electricWire2.ArticleMarkInfoID = panel.ArticleMarkID;
			      electricWire2.ArticleMarkDetail = ArticleMarkSetting.Infos[panel.ArticleMarkID].Detail.Clone();
		      }
		      electricWire1.ArticleMarkInfoID = panel.RevArticleMarkID;
		      electricWire1.ArticleMarkDetail = ArticleMarkSetting.Infos[panel.RevArticleMarkID].Detail.Clone();
	      }

	      GC.KeepAlive(this);
      }
    }

    private void AddArticleMarkToWireWithoutMark(ElectricWire electricWire1, ElectricWire electricWire2)
    {
      // Only runs when the AddArticleMark option is on. Null wires and wires that already have a
      // mark are left unchanged.
      if (!panelCommonMode.AddArticleMark)
      {
	      GC.KeepAlive(this);
      }
      else
      {
	      if (electricWire1 != null && electricWire1.GetArticleMarkCount() == 0)
	      {
		      var index = electricWire1.AddArticleMark();
		      // The new mark's subscript is left-aligned, using the index returned by
		      // AddArticleMark.
		      electricWire1.set_ArticleMarkSubscriptAlignment(index, Alignment.Left);
	      }

	      if (electricWire2 != null && electricWire2.GetArticleMarkCount() == 0)
	      {
		      var index = electricWire2.AddArticleMark();
		      electricWire2.set_ArticleMarkSubscriptAlignment(index, Alignment.Left);
	      }

	      GC.KeepAlive(this);
      }
    }

    private void RotateEndOfUseByPanel(Machine endOfUseEntity)
    {
      var rotateArg = new RotateArg();
      rotateArg.RotateMatrix = rotateMatrix;
      // A reversed symbol gets an extra 180° turn about Z on top of the user rotation.
      if (panel.IsSymbolReverse)
      {
        var matrix = Matrix.RotationZ(180.0);
        rotateArg.RotateMatrix.op_MultiplicationAssignment(matrix);
      }
      var basePoint = endOfUseEntity.BasePoint;
      rotateArg.BasePoint = basePoint;
      // The rotation is about the symbol's own base point, so its position does not change.
      endOfUseEntity.Rotate(rotateArg);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Makes the symbol's Vector parallel to lineVector, allowing either direction. Nothing happens
    /// when they are already parallel.
    /// </summary>
    private void RotateEndOfUseByElectricWire(Machine endOfUseEntity, Point lineVector)
    {
      var vector = endOfUseEntity.Vector;
      if (!lineVector.IsParallel(vector))
      {
        var rotateArg = new RotateArg();
        var vector2 = endOfUseEntity.Vector;
        // A perpendicular pair is turned by 90° directly.
        if (lineVector.IsVertical(vector2))
        {
          var matrix3 = Matrix.RotationZ(90.0);
          rotateArg.RotateMatrix = matrix3;
        }
        else
        {
          var vector3 = endOfUseEntity.Vector;
          var angle = lineVector.Angle(vector3);
          // Only the acute angle is used. For example, 150° becomes 30°.
          if (angle > 90.0)
          {
            angle = 180.0 - angle;
          }

          var matrix2 = Matrix.RotationZ(angle);
          rotateArg.RotateMatrix = matrix2;

          // +angle is tried first. If the turned vector is still not parallel, the turn is in the
          // other direction, so -angle is used.
          var p = endOfUseEntity.Vector * rotateArg.RotateMatrix;
          if (!lineVector.IsParallel(p))
          {
            var matrix = Matrix.RotationZ(-angle);
            rotateArg.RotateMatrix = matrix;
          }
        }

        var basePoint = endOfUseEntity.BasePoint;
        rotateArg.BasePoint = basePoint;
        endOfUseEntity.Rotate(rotateArg);
      }

			GC.KeepAlive(this);
    }

    private void ContextRotateClick(object sender, EventArgs e)
    {
      var planeMatrix = contextControlRotate.PlaneMatrix;
      // The control's matrix becomes the user rotation, and the preview is rebuilt with it.
      rotateMatrix = planeMatrix;
      RepeatTemp();
    }

    private void ContextRotateByLineClick(object sender, EventArgs e)
    {
      // Starts picking a line. The picked line is handled in OnSpuitedLine.
      StartSpuitLine("Command.EndOfUseCreate.SpuitLine");
    }

    private void OnConfigureWiringMarkClicked(object sender, EventArgs e)
    {
      // The preview is dropped before the settings dialog opens and rebuilt afterwards with the
      // new settings.
      CancelUpdateEntities();
      WiringMarkSettingConfigure(ValleLia.Application.MainForm, 3);
      RepeatTemp();
    }

    private void OnChangePanel(object sender, EventArgs e)
    {
      RepeatTemp();
    }

    private void MultipleWireModeChanged(object sender, EventArgs e)
    {
      // Returns at once when OnStart switched the mode in code.
      if (skipEvent) return;

      // A user mode switch resets everything: preview, rubber band, both selections and start
      // mode. Selection then restarts from the step that matches the new mode.
      CancelUpdateEntities();
      ClearRubberItem();
      selectEntity.Clear();
      selectPoint.Clear();
      ObjectStart = false;
      OnStart();
    }
  }
}
