/*
 * Handles view changes (animated or immediate), the entity-move and entity-selection modes, a
 * progress-time snapshot of the panel, and the dispatch of paint, mouse, wheel and key input for
 * the shading panel. Mouse events first pass a guard (no document or a disabled device) and then
 * go to either the markup handlers or the normal handlers. OnNormalMouseDown stores the hit from
 * shadingDocument.SearchCrossPoint in searchCrossPointInfo, which RotateTargetView and
 * StartMoveEntity later read. Each press then either records a drag start or starts the timer with
 * an ActionType, and OnNormalMouseUp decides whether that action survives the release. Keys reach
 * ProcessKey through ProcessCmdKey and are handled by mode, in the order: markup, entity move,
 * measure, entity select, select.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Shading
{
  /// <summary>
  /// パネルクラス
  /// </summary>
  public partial class ShadingPanel : UserControl, IMouseEnterPanel
  {
    /// <summary>
    /// 視点を設定します。
    /// </summary>
    public void SetView(ShadingView view, bool animation)
    {
      // Any running timer action is stopped first. With animation, the target goes into sweepPoint
      // and the timer replays the action a left double click uses; without it, View is assigned at
      // once.
      TimerStop();
      if (animation)
      {
        sweepPoint = view;
        ActionType = ActionTypes.MouseLDoubleDown;
        TimerStart(ActionType);
        moveSpeed = new Point(1, 1);
      }
      else
      {
        View = view;
      }
    }

    /// <summary>
    /// 対象物を中心に指定方向の視点へ回転します。
    /// </summary>
    public void RotateTargetView(string name, bool isLookUp)
    {
      // Relies on searchCrossPointInfo from an earlier mouse press. The eye-to-center distance
      // measured here is reapplied at the end, so the rotated view sits the same distance from the
      // target.
      float distance = View.Position.Distance(searchCrossPointInfo.CenterPoint);
      ShadingView view = View;
      view.Position = searchCrossPointInfo.CenterPoint;
      // Each "View" list value is parsed as "direction,elevation", and the direction is negated.
      // For example, "90,30" gives Direction -90 and Elevation 30, or 150 when looking up. If no
      // name matches, only the position changes.
      foreach (ValueListItem item in Application.ValueLists["View"])
      {
        if (name == item.Name)
        {
          string[] values = item.Value.Split(',');
          view.Direction = -(float)StringConvert.ToDouble(values[0]);
          float elevation = (float)StringConvert.ToDouble(values[1]);
          view.Elevation = elevation;
          if (isLookUp)
          {
            view.Elevation = 180f - elevation;
          }
          break;
        }
      }
      // Moves the view by the distance measured above, the same Move call the double click uses
      // with SweepDistance.
      view.Move(0f, 0f, -distance);
      sweepPoint = view;
      // The result is not assigned to View. The timer animates from the current view to
      // sweepPoint.
      TimerStart(ActionTypes.RotateTargetView);
      moveSpeed = new Point(1, 1);
    }

    /// <summary>
    /// 対象物移動を開始します。
    /// </summary>
    public bool StartMoveEntity()
    {
      // Starting a move cancels any entity selection in progress, and its callback receives null.
      if (SelectEntityMode)
      {
        EndSelectEntity(true);
      }
      if (searchCrossPointInfo == null)
      {
        return false;
      }
      // The entity is looked up by the ExternalID and EntityID pair of the last hit. A missing hit
      // or entity returns false and leaves any existing manager untouched.
      ShadingEntity entity = shadingDocument.FindShadingEntity(searchCrossPointInfo.ExternalID, searchCrossPointInfo.EntityID);
      if (entity == null)
      {
        return false;
      }
      // Any previous manager is disposed before it is replaced. If Initialize fails, the new
      // manager is disposed and the field nulled, so no half-built move state remains.
      moveEntityManager?.Dispose();
      moveEntityManager = new MoveEntityManager(this, Cursor.Position);
      if (!moveEntityManager.Initialize(entity, searchCrossPointInfo.CrossPoint, searchCrossPointInfo.NearDistance))
      {
        moveEntityManager?.Dispose();
        moveEntityManager = null;
        return false;
      }
      InvalidateAndRedraw();
      return true;
    }

    /// <summary>
    /// 対象物移動を終了します。
    /// </summary>
    public void EndMoveEntity()
    {
      // Acts only while a move is running. It also drops the IDs supplied through
      // SetMoveEntityIDs.
      if (moveEntityManager != null)
      {
        moveEntityManager.Dispose();
        moveEntityManager = null;
        moveEntityIDs = null;
        InvalidateAndRedraw();
      }
    }

    /// <summary>
    /// Confirms the move through the document command, and only while a manager exists.
    /// </summary>
    public void EnterMoveEntityMode()
    {
      if (moveEntityManager != null)
      {
        shadingDocument.Document.OnCommand("Cmd.Operation.Enter");
      }
    }

    public void CancelMoveEntityMode()
    {
      if (moveEntityManager != null)
      {
        // The manager's Cancel runs before the cancel command is sent to the document.
        moveEntityManager.Cancel();
        shadingDocument.Document.OnCommand("Cmd.Operation.Cancel");
      }
    }

    /// <summary>
    /// IDs are ignored when no move is running.
    /// </summary>
    public void SetMoveEntityIDs(UInt32Collection ids)
    {
      if (moveEntityManager != null)
      {
        moveEntityIDs = ids;
        InvalidateAndRedraw();
      }
    }

    /// <summary>
    /// 配置物選択を開始します。
    /// </summary>
    public void StartSelectEntity(EntityKeys selectedEntityKeys, EndSelectEntityEventHandler callback)
    {
      // An earlier selection is ended as cancelled, so its callback receives null before the new
      // callback replaces it.
      if (SelectEntityMode)
      {
        EndSelectEntity(true);
      }
      // The caller's keys are copied into a new collection, so Backspace removals in ProcessKey
      // affect only this copy.
      selectEntityKeys = new EntityKeys();
      if (selectedEntityKeys != null)
      {
        selectEntityKeys.AddRange(selectedEntityKeys);
      }
      endSelectEntityEventHandler = callback;
      TerminateMarkupViewPointChange();
      InvalidateAndRedraw();
      UpdateMouseCursor();
    }

    /// <summary>
    /// 配置物選択を終了します。
    /// </summary>
    public void EndSelectEntity(bool cancel)
    {
      // The callback receives null on cancel and the collected keys otherwise. It runs before the
      // fields are cleared, so it still sees the live collection.
      if (cancel)
      {
        endSelectEntityEventHandler(null);
      }
      else
      {
        endSelectEntityEventHandler(selectEntityKeys);
      }
      selectEntityKeys = null;
      endSelectEntityEventHandler = null;
      InvalidateAndRedraw();
      UpdateMouseCursor();
    }

    public void UpdateState()
    {
    }

    /// <summary>
    /// Captures the current client area as a bitmap. While the progress bar is enabled, OnPaint
    /// draws this bitmap instead of rendering. Any earlier snapshot is disposed first.
    /// </summary>
    public void BackupPaintImageForProgress()
    {
      DeletePaintImageForProgress();
      var rect = ClientRectangle;
      using Graphics graphics = CreateGraphics();
      var image = new Bitmap(rect.Width, rect.Height, graphics);
      DrawToBitmap(image, rect);
      paintImageForProgress = image;
    }

    public void DeletePaintImageForProgress()
    {
      // Reads the field once, then disposes and clears it, so a second call does nothing.
      var image = paintImageForProgress;
      if (image != null)
      {
        image.Dispose();
        paintImageForProgress = null;
      }
    }

    /// <summary>
    /// マウス移動量を取得します。
    /// </summary>
    public float GetMouseMoveLength(int value)
    {
      // Applies a dead zone: |value| ≤ 5 gives 0. Beyond that, the value is shifted by 5, scaled
      // by 0.1 and pushed 1 away from zero. For example, 25 gives 3.0, -25 gives -3.0, and 6 gives
      // 1.1.
      float length = value;
      if (System.Math.Abs(length) <= 5f)
      {
        length = 0f;
      }
      else if (length < 0f)
      {
        length += 5f;
        length = length * 0.1f - 1f;
      }
      else
      {
        length -= 5f;
        length = length * 0.1f + 1f;
      }
      return length;
    }

    public bool IsUseExternalColor()
    {
      // Check mode overrides the UseExternalColor setting.
      if (ShadingDocument.Document.CheckModeSetting.CheckMode)
      {
        return false;
      }
      return ShadingDocument.Settings.UseExternalColor;
    }

    public void UpdateShadingInformationItems(bool force)
    {
      // Information items are refreshed only when both SelectMode and EnableSelectMode are set;
      // otherwise they are cleared. The base line takes the item's height only when
      // MoveArchiBaseLine is set, and UpdateArchiBaseLine runs in every case.
      if (SelectMode && EnableSelectMode)
      {
        shadingDocument.Document.UpdateShadingInfomationItem(force);
        if (shadingDocument.InfomationItem != null && shadingDocument.InfomationItem.MoveArchiBaseLine)
        {
          shadingDocument.SetArchiBaseLineHeight(shadingDocument.InfomationItem.ArchiBaseLineHeight);
        }
        else
        {
          shadingDocument.ResetArchiBaseLineHeight();
        }
      }
      else
      {
        shadingDocument.ClearInfomationItem();
        shadingDocument.ResetArchiBaseLineHeight();
      }
      ShadingDocument.UpdateArchiBaseLine();
    }

    public void UpdateShadingInformationItems()
    {
      UpdateShadingInformationItems(false);
    }

    public void TerminateMarkupViewPointChange()
    {
      // Applies only during markup. It turns off the viewpoint change, clears drawing selections
      // and leaves select mode.
      if (markupMode != MarkupMode.None)
      {
        if (ShadingForm.MarkupPanel.ViewPointChange)
        {
          ShadingForm.MarkupPanel.ViewPointChange = false;
        }
        if (SelectMode)
        {
          ShadingForm.ClearDrawingEntitiesSelection();
          SelectMode = false;
        }
      }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      // Gesture registration follows the handle's lifetime. It is released before the base class
      // destroys the handle.
      Application.TouchWindow.RegisterGestureEvent(this, Application.TouchWindow.GestureType.All);
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      Application.TouchWindow.ReleaseGestureEvent(this);
      base.OnHandleDestroyed(e);
    }

    /// <summary>
    /// Background erasing is suppressed. OnPaint fills the area by drawing a snapshot, presenting,
    /// rendering or clearing.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnResize(EventArgs e)
    {
      // The device size is updated before the redraw. Any exception from base.OnResize, including
      // from Resize handlers it raises, is discarded.
      UpdateDeviceSize();
      InvalidateAndRedraw();
      try
      {
        base.OnResize(e);
      }
      catch (Exception)
      {
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Painting is skipped entirely while rendering or after the form closed. Without a document,
      // the area is cleared to AppWorkspace.
      if (IsRendering || ShadingFormClosed)
      {
        return;
      }
      if (shadingDocument == null || shadingDocument.Document == null)
      {
        e.Graphics.Clear(SystemColors.AppWorkspace);
        return;
      }
      // During progress, the snapshot or the last presented frame is shown, and the control is
      // registered so the progress bar can invalidate it later.
      if (Application.ProgressBar.Enabled)
      {
        if (paintImageForProgress != null)
        {
          e.Graphics.DrawImage(paintImageForProgress, 0, 0);
        }
        else if (!Present())
        {
          e.Graphics.Clear(SystemColors.AppWorkspace);
        }
        Application.ProgressBar.SetInvalidateControl(this);
      }
      else if (Application.FormManager.ShowLayersSettingDialog)
      {
        // While the layer settings dialog is shown, the last frame is presented and the form
        // manager is given the control to invalidate.
        if (!Present())
        {
          e.Graphics.Clear(SystemColors.AppWorkspace);
        }
        Application.FormManager.SetInvalidateControl(this);
      }
      else if (Application.ParallelProcessing.Enabled)
      {
        if (!Present())
        {
          e.Graphics.Clear(SystemColors.AppWorkspace);
        }
        // During parallel processing, Invalidate requests another paint, so the panel keeps
        // re-presenting until processing ends.
        Invalidate();
      }
      else
      {
        // Pending entity updates are applied before drawing, and the full update takes precedence
        // over the by-layer one. The parts outline is refreshed after either.
        if (shadingDocument.UpdateShadingEntity)
        {
          shadingDocument.Document.UpdateShadingEntity();
          ShadingForm.UpdatePartsOutline(false);
        }
        else if (shadingDocument.UpdateShadingEntityByLayer)
        {
          shadingDocument.Document.UpdateShadingEntityByLayer();
          ShadingForm.UpdatePartsOutline(false);
        }
        // Without a usable device the area is cleared. RedrawInPaint forces a full redraw after
        // refreshing the information items; otherwise the existing frame is presented.
        if (!CheckDevice())
        {
          e.Graphics.Clear(SystemColors.AppWorkspace);
        }
        else if (RedrawInPaint)
        {
          UpdateShadingInformationItems();
          Redraw();
        }
        else
        {
          Present();
        }
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (shadingDocument == null || DeviceDisabled)
      {
        return;
      }
      // A second button press while one is held acts as the release of the first press, and the
      // new press is dropped.
      if (mouseDownButton != MouseButtons.None)
      {
        OnMouseUp(e);
        return;
      }
      mouseDownButton = e.Button;
      // Measurement key handling can consume the press before any other handling.
      if (MeasureProcessKeyInMouseDown(e))
      {
        return;
      }
      if (MouseEventToMarkup)
      {
        OnMarkupMouseDown(e);
        // For gesture or legacy touch input, markup gets an up right after the down. OnMouseUp
        // likewise sends a down before the up, so markup always sees paired events.
        if (gestureEvent || Application.TouchWindow.IsLegacyEvent())
        {
          OnMarkupMouseUpAfterMouseDown(e);
        }
      }
      else
      {
        OnNormalMouseDown(e);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (shadingDocument == null || DeviceDisabled)
      {
        return;
      }
      if (MouseEventToMarkup)
      {
        if (gestureEvent || Application.TouchWindow.IsLegacyEvent())
        {
          OnMarkupMouseDownBeforeMouseUp(e);
        }
        OnMarkupMouseUp(e);
      }
      else
      {
        OnNormalMouseUp(e);
      }
      // Cleared after dispatch so the next press is accepted. OnMouseLeave clears it too.
      mouseDownButton = MouseButtons.None;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (shadingDocument == null || DeviceDisabled)
      {
        return;
      }
      // Wheel distance stays enabled only while the pointer stays in the 10×10 box around
      // wheelDistancePoint. For example, (100,100) allows x and y from 95 to 104, since Contains
      // excludes the right and bottom edges.
      if (enableWheelDistance)
      {
        var area = new Rectangle(wheelDistancePoint.X - 5, wheelDistancePoint.Y - 5, 10, 10);
        if (!area.Contains(e.Location))
        {
          enableWheelDistance = false;
        }
      }
      if (MouseEventToMarkup)
      {
        OnMarkupMouseMove(e);
      }
      else
      {
        OnNormalMouseMove(e);
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      // The panel registers as MouseEnterPanel even when the document is missing.
      Application.MainForm.MouseEnterPanel = this;
      base.OnMouseEnter(e);
      if (shadingDocument == null || DeviceDisabled)
      {
        return;
      }
      if (MouseEventToMarkup)
      {
        OnMarkupMouseEnter(e);
      }
      UpdateMouseCursor();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      Application.MainForm.MouseEnterPanel = null;
      base.OnMouseLeave(e);
      if (shadingDocument == null || DeviceDisabled)
      {
        return;
      }
      // Leaving clears any cut plane highlight. It also resets mouseDownButton, so a release
      // outside the panel does not leave a press pending.
      if (selectCutPlaneIndex >= 0)
      {
        selectCutPlaneIndex = -1;
        InvalidateAndRedraw(true);
      }
      if (MouseEventToMarkup)
      {
        OnMarkupMouseLeave(e);
      }
      mouseDownButton = MouseButtons.None;
    }

    public virtual void OnMouseWheel(Point location, int delta)
    {
      // The wheel is ignored in markup modes other than Spuit, Measure and SelectEntities unless
      // viewpoint change is on. It is also ignored while the view is locked by markup or during
      // 360 image change.
      MarkupMode mode = markupMode;
      if (mode != MarkupMode.None && mode != MarkupMode.Spuit && mode != MarkupMode.Measure && mode != MarkupMode.SelectEntities && !ShadingForm.MarkupPanel.ViewPointChange)
      {
        return;
      }
      if (LockedViewByMarkup)
      {
        return;
      }
      if (ShadingForm.MarkupPanel.ViewImage360Change)
      {
        return;
      }
      // Runs the wheel as a one-shot action. moveSpeed.Y carries the delta, MouseMoveEvent applies
      // it against the DragStartView snapshot, and ActionType returns to None.
      TimerStop();
      ActionType = ActionTypes.MouseWheel;
      moveSpeed = new Point(0, delta);
      DragStartView = View;
      MouseMoveEvent(location);
      ActionType = ActionTypes.None;
    }

    public virtual void OnMouseWheel(ref Message m)
    {
      // The wheel delta is the signed high word of WParam. The cast to short keeps the sign, so a
      // high word of 0xFF88 gives -120. The position comes from the current cursor, not from the
      // message.
      int delta = (short)((int)m.WParam.ToInt64() >> 16);
      OnMouseWheel(PointToClient(MousePosition), delta);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      if (shadingDocument != null && !DeviceDisabled)
      {
        OnMouseWheel(e.Location, e.Delta);
      }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Panel key handling runs first. Unhandled keys go to the base class.
      if (ProcessKey(keyData))
      {
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void DestroyHandle()
    {
      // Clears the shared reference only when it still points to this panel.
      if ((object)Application.MainForm.MouseEnterPanel == this)
      {
        Application.MainForm.MouseEnterPanel = null;
      }
      base.DestroyHandle();
    }

    protected bool ProcessKey(Keys keyData)
    {
      if (shadingDocument == null || DeviceDisabled)
      {
        return false;
      }
      // In markup with viewpoint change, select mode may claim the key. Escape always falls
      // through to MarkupProcessKey even after SelectModeProcessKey has acted on it.
      if (markupMode != MarkupMode.None)
      {
        if (ShadingForm.MarkupPanel.ViewPointChange)
        {
          if (EnableSelectMode)
          {
            if (SelectMode && SelectModeProcessKey(keyData) && keyData != Keys.Escape)
            {
              return true;
            }
          }
          else if (MoveEntityMode && MoveEntityModeProcessKey(keyData))
          {
            return true;
          }
        }
        return MarkupProcessKey(keyData);
      }
      // Move mode consumes only Escape, Return and Back; other keys return false.
      if (MoveEntityMode)
      {
        return MoveEntityModeProcessKey(keyData);
      }
      // Escape leaves measure mode, and Back and Space step back and forward. The panel redraws
      // only when the document reports a change, and other keys are not handled.
      if (MeasureMode)
      {
        if (keyData == Keys.Escape)
        {
          MeasureMode = false;
          return true;
        }
        if (keyData == Keys.Back)
        {
          if (shadingDocument.ProcessBackOfMeasure())
          {
            InvalidateAndRedraw(true);
          }
          return true;
        }
        if (keyData == Keys.Space)
        {
          if (shadingDocument.ProcessNextOfMeasure())
          {
            InvalidateAndRedraw(true);
          }
          return true;
        }
        return false;
      }
      // Escape cancels and Return finishes with the collected keys. Back removes the most recently
      // added key, and is still consumed when the list is empty.
      if (SelectEntityMode)
      {
        if (keyData == Keys.Escape)
        {
          EndSelectEntity(true);
          return true;
        }
        if (keyData == Keys.Return)
        {
          EndSelectEntity(false);
          return true;
        }
        if (keyData == Keys.Back)
        {
          if (selectEntityKeys.Count > 0)
          {
            selectEntityKeys.RemoveAt(selectEntityKeys.Count - 1);
            InvalidateAndRedraw();
          }
          return true;
        }
        return false;
      }
      return SelectMode && SelectModeProcessKey(keyData);
    }

    protected bool SelectModeProcessKey(Keys keyData)
    {
      // Escape first clears drawing selections. Select mode ends only when
      // ClearDrawingEntitiesSelection returns false.
      if (keyData == Keys.Escape)
      {
        if (!ShadingForm.ClearDrawingEntitiesSelection())
        {
          SelectMode = false;
        }
        return true;
      }
      if (keyData == Keys.Back)
      {
        Application.MainForm.OnCommand("Cmd.Operation.Back");
        return true;
      }
      return false;
    }

    protected bool MoveEntityModeProcessKey(Keys keyData)
    {
      if (keyData == Keys.Escape)
      {
        CancelMoveEntityMode();
        return true;
      }
      if (keyData == Keys.Return)
      {
        EnterMoveEntityMode();
        return true;
      }
      if (keyData == Keys.Back)
      {
        // Back calls the manager's Cancel only when it is not empty, and is consumed either way.
        if (!moveEntityManager.IsEmpty)
        {
          moveEntityManager.Cancel();
          InvalidateAndRedraw(true);
        }
        return true;
      }
      return false;
    }

    protected void OnNormalMouseDown(MouseEventArgs e)
    {
      mouseDownLocation = e.Location;
      PanelMouseClick?.Invoke(this, null);
      // Captured before the timer stops and the action state changes below.
      bool sweepButtonClicked = IsSweepBtnClick;
      bool noAction = ActionType == ActionTypes.None;
      if (selectInfo != null)
      {
        selectInfo = null;
        InvalidateAndRedraw(true);
      }
      ParentForm.Activate();
      TimerStop();
      // Taken before the new search replaces searchCrossPointInfo. This lets a double click after
      // a move-arrow press be ignored.
      bool wasMoveArrow = searchCrossPointInfo != null && searchCrossPointInfo.IsMoveArrow;
      // Scene comment targets are passed to the search only while the panel renders only those
      // targets.
      SceneCommentTargets targets = isRenderOnlySceneCommentTargets ? sceneCommentTargets : null;
      searchCrossPointInfo = shadingDocument.SearchCrossPoint(e.Location, Position, GetRay(e.Location), moveEntityManager, targets);
      // In move mode, a left press on a move arrow is handed to the manager, and the rest of the
      // handling is skipped.
      if (e.Button == MouseButtons.Left && MoveEntityMode)
      {
        if (searchCrossPointInfo != null && searchCrossPointInfo.IsMoveArrow)
        {
          moveEntityManager.Move(searchCrossPointInfo.EntityID);
          return;
        }
        if (wasMoveArrow && e.Clicks >= 2)
        {
          return;
        }
      }
      bool noMarkupItems = MarkupItems == null;
      // Cut planes are picked only during viewpoint change or when there are no markup items. The
      // plane's point and normal at press time are stored.
      if (ShadingForm.MarkupPanel.ViewPointChange || noMarkupItems)
      {
        selectCutPlaneIndex = FindCutPlane(e.Location, gestureEvent || Application.TouchWindow.IsLegacyEvent());
        if (selectCutPlaneIndex >= 0)
        {
          selectCutPlanePoint = shadingDocument.CutPlanes[selectCutPlaneIndex].Point;
          selectCutPlaneNormal = shadingDocument.CutPlanes[selectCutPlaneIndex].Normal;
          InvalidateAndRedraw(true);
        }
      }
      IsSetRotate = false;
      if (e.Button == MouseButtons.Left)
      {
        // The click timer restarts on each left press. OnNormalMouseUp sets leftButtonClicked only
        // if the release comes while the timer still runs.
        leftButtonClickedTimer.Stop();
        leftButtonClicked = false;
        if (e.Clicks <= 1 && !sweepButtonClicked)
        {
          // Click actions apply only when no action was running and one of the interactive modes
          // is active.
          if (noAction && (MoveEntityMode || MeasureMode || markupMode == MarkupMode.Measure || markupMode == MarkupMode.Spuit || markupMode == MarkupMode.SelectEntities || SelectEntityMode || SelectMode))
          {
            leftButtonClickedTimer.Start();
            leftButtonClicked = false;
            if (searchCrossPointInfo != null && (searchCrossPointInfo.IsEntity || searchCrossPointInfo.IsInfiPoints))
            {
              if (markupMode == MarkupMode.Spuit)
              {
                string text = null;
                // Spuit shows the route information text at the click location, but only when the
                // document returns one.
                if (shadingDocument.Document.GetShadingRouteInfomationText(searchCrossPointInfo.ExternalID, searchCrossPointInfo.EntityID, ref text))
                {
                  selectInfo = searchCrossPointInfo;
                  selectInfoText = text;
                  selectInfoPoint = e.Location;
                  InvalidateAndRedraw(true);
                }
              }
              else if (markupMode == MarkupMode.SelectEntities)
              {
                // Shift removes a target that is present, and a plain click adds one that is
                // absent, so no target is stored twice.
                if (sceneCommentTargets == null)
                {
                  sceneCommentTargets = new SceneCommentTargets();
                }
                highlightSceneCommentTargets = true;
                if (Application.ModifierKeys.Shift)
                {
                  if (sceneCommentTargets.Contains(searchCrossPointInfo.ExternalID, searchCrossPointInfo.EntityID))
                  {
                    sceneCommentTargets.Remove(searchCrossPointInfo.ExternalID, searchCrossPointInfo.EntityID);
                  }
                }
                else if (!sceneCommentTargets.Contains(searchCrossPointInfo.ExternalID, searchCrossPointInfo.EntityID))
                {
                  sceneCommentTargets.Add(new SceneCommentTarget(searchCrossPointInfo.ExternalID, searchCrossPointInfo.EntityID));
                }
                InvalidateAndRedraw(true);
              }
            }
          }
          ActionType = ActionTypes.MouseLDown;
          UpdateMouseCursor();
        }
        else if (!LockedViewByMarkup)
        {
          // A double click or sweep button press sweeps to the hit point. With no hit, it behaves
          // like one forward wheel notch of 120.
          sweepPoint = View;
          if (searchCrossPointInfo == null)
          {
            OnMouseWheel(e.Location, 120);
            return;
          }
          sweepPoint.Position = searchCrossPointInfo.CrossPoint;
          sweepPoint.Distance = searchCrossPointInfo.CrossPoint.Distance(searchCrossPointInfo.CenterPoint);
          // With height lock and no Shift, the action is BtnSweep. Otherwise the target backs off
          // by SweepDistance and the double-click action is used.
          if (IsHeightLock && !Application.ModifierKeys.Shift)
          {
            ActionType = ActionTypes.BtnSweep;
          }
          else
          {
            sweepPoint.Move(0f, 0f, (float)-Application.ShadingSettings.SweepDistance);
            ActionType = ActionTypes.MouseLDoubleDown;
          }
          // Ctrl jumps at once using twice the eye-to-target distance. The final branch below
          // still restarts the timer with the chosen action.
          if (Application.ModifierKeys.Ctrl)
          {
            ShadingView view = View;
            double distance = view.Position.Distance(sweepPoint.Position) * 2d;
            if (ActionType == ActionTypes.BtnSweep)
            {
              view.SweepWalk(sweepPoint, distance);
            }
            else
            {
              view.SweepMove(sweepPoint, distance);
            }
            View = view;
            TimerStop();
          }
        }
      }
      else if (e.Button == MouseButtons.Right)
      {
        // Right presses mirror the left click timer, and a right double click becomes
        // MouseRDoubleDown unless the view is locked.
        rightButtonClickedTimer.Stop();
        rightButtonClicked = false;
        if (ShadingForm.MarkupPanel.ViewImage360Change)
        {
          return;
        }
        if (e.Clicks <= 1)
        {
          rightButtonClickedTimer.Start();
          rightButtonClicked = false;
          ActionType = ActionTypes.MouseRDown;
          UpdateMouseCursor();
        }
        else if (!LockedViewByMarkup)
        {
          ActionType = ActionTypes.MouseRDoubleDown;
        }
      }
      else if (e.Button == MouseButtons.Middle)
      {
        if (ShadingForm.MarkupPanel.ViewImage360Change)
        {
          return;
        }
        ActionType = ActionTypes.MouseMDown;
        UpdateMouseCursor();
      }
      // Single non-sweep presses snapshot the view and location for dragging. Double clicks and
      // sweeps start the timer instead. Early returns above skip both.
      if (e.Clicks <= 1 && ActionType != ActionTypes.BtnSweep && ActionType != ActionTypes.MouseLDoubleDown)
      {
        DragStartView = View;
        DragStartLocation = e.Location;
        DragStartPoint = GetMouseLocation(e.Location);
      }
      else
      {
        TimerStart(ActionType);
        moveSpeed = new Point(1, 1);
      }
    }

    protected void OnNormalMouseUp(MouseEventArgs e)
    {
      if (ActionType == ActionTypes.MouseLDown)
      {
        // Records whether this click came from gesture or legacy input, and marks a click only
        // while the timer is still running.
        leftButtonTimerStartIsLegacyEvent = gestureEvent || Application.TouchWindow.IsLegacyEvent();
        if (leftButtonClickedTimer.Enabled)
        {
          leftButtonClicked = true;
        }
      }
      else if (ActionType == ActionTypes.MouseRDown && rightButtonClickedTimer.Enabled)
      {
        // A right click copies the cut plane selected at press time into editCutPlaneIndex.
        rightButtonClicked = true;
        editCutPlaneIndex = selectCutPlaneIndex;
      }
      // Double-click and sweep actions survive the release so their timer animation continues. All
      // other actions reset to None and stop the timer.
      if (ActionType != ActionTypes.MouseLDoubleDown && ActionType != ActionTypes.MouseRDoubleDown && ActionType != ActionTypes.BtnSweep)
      {
        ActionType = ActionTypes.None;
      }
      if (ActionType == ActionTypes.None)
      {
        TimerStop();
      }
      // Clears the cut plane highlight picked at press time; cutPlaneRotateMode is also reset
      // below.
      if (selectCutPlaneIndex >= 0)
      {
        selectCutPlaneIndex = -1;
        InvalidateAndRedraw(false);
      }
      UpdateMouseCursor();
      cutPlaneRotateMode = 0;
    }
  }
}
