/*
 * Adds a box to a viewport's clip from two points picked on a face. Points go into selectPoint;
 * while only the first exists, OnMovePoint and HeightPanelChanged redraw a rubber preview through
 * SetClipRangeRubber. The second point triggers OnSelectChangedPoint, which rejects a zero width
 * or height, then either applies the box to the viewport given at start or switches to picking a
 * viewport in OnSelectViewport. SetClipRange builds the box from the two points and the height,
 * target and display panels, stores it and updates section view marks. Each applied box is
 * flushed, and the command returns to point picking.
 */
using System;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using Viewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 鳶瞰図の表示範囲を設定するコマンドです。
  /// </summary>
  public class ViewportClipSet : Command
  {
    /// <summary>
    /// Supplies floor names and heights for the box depth; the same instance is handed to the
    /// context panel.
    /// </summary>
    private ViewportClipSetHeightPanel heightPanel;
    /// <summary>
    /// Viewport entity named by args[1]; when null, the target viewport is chosen after the second
    /// point.
    /// </summary>
    private Viewport viewport;
    private SelectViewport selectViewport;
    private SelectPoint selectPoint;
    /// <summary>
    /// Copy of the latest moving point, kept so that a height change can redraw the preview without
    /// a mouse move.
    /// </summary>
    private SelectedPoint tempSelectedPoint;
    private RubberOfClipBox rubber;
    private ViewportClipCommandPanel commandPanel;
    private ViewportClipSetDispPanel dispPanel;
    private ViewportClipSetTargetPanel targetPanel;


    /// <summary>
    /// ViewportClipSetクラスのインスタンスを初期化します。
    /// </summary>
    public ViewportClipSet()
    {
    }


    /// <summary>
    /// コマンドの初期化処理を行います。
    /// </summary>
    /// <param name="cmd">コマンドパスの配列</param>
    /// <param name="args">コマンド引数</param>
    /// <param name="selectEntity">図形の選択を表すオブジェクト</param>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      selectEntity.Clear();

      // An ID argument must be nonzero and name a Viewport entity, otherwise the command does not
      // start.
      if (args.Length >= 2)
      {
        uint viewportID = StringConvert.ToUInt32(args[1]);
        if (viewportID == 0)
        {
          GC.KeepAlive(this);
          return false;
        }

        Viewport viewport = FindEntity(viewportID) as Viewport;
        this.viewport = viewport;
        if (viewport == null)
        {
          return false;
        }
      }

      selectViewport = new SelectViewport();

      var selectPoint = new SelectPoint();
      this.selectPoint = selectPoint;
      // Points are picked in Face mode; the second picked point's Normal and Vector later orient
      // the box.
      selectPoint.SelectMode = SelectPoint.SelectModeFlags.Face;
      var rubber = new RubberOfClipBox();
      this.rubber = rubber;
      AddRubberItem(rubber);

      // cmd must have at least three parts, since cmd[2] is read unconditionally.
      commandPanel = new ViewportClipCommandPanel(cmd[2]);
      commandPanel.ViewportClipEditButtonClick += ViewportClipEditButton_ButtonClick;
      commandPanel.ViewportClipDivideButtonClick += ViewportClipDivideButton_ButtonClick;
      commandPanel.ViewportClipResetButtonClick += ViewportClipResetButton_ButtonClick;
      AddPanel(commandPanel, 20);  // パネル位置：右側上段

      var heightPanel = new ViewportClipSetHeightPanel(false);
      this.heightPanel = heightPanel;
      heightPanel.ParamChanged += HeightPanelChanged;
      heightPanel.ParamTextChanged += HeightPanelChanged;
      heightPanel.ViewportBarButtonClick += ShowViewportBar;
      heightPanel.Initialize(FloorHeightSetting, Settings);
      AddPanel(heightPanel, 20);  // パネル位置：右側上段

      var targetPanel = new ViewportClipSetTargetPanel();
      this.targetPanel = targetPanel;
      AddPanel(targetPanel, 20);  // パネル位置：右側上段

      var dispPanel = new ViewportClipSetDispPanel();
      this.dispPanel = dispPanel;
      AddPanel(dispPanel, 20);  // パネル位置：右側上段

      return true;
    }


    /// <summary>
    /// 鳶瞰図の表示範囲を設定するコマンドを開始します。
    /// </summary>
    public override void OnStart()
    {
      SelectItem = selectPoint;
      OperationMessage = "クリップ範囲を指定してください";
    }


    /// <summary>
    /// 鳶瞰図の表示範囲を設定するコマンドを終了または中止します。
    /// </summary>
    public override void OnEnd()
    {
    }


    /// <summary>
    /// 決定ボタンがクリックされたときに呼び出されます。
    /// </summary>
    public override void OnEnter()
    {
      CommandEnd();
    }


    /// <summary>
    /// コマンド実行ステータスを更新します。
    /// </summary>
    /// <param name="status">コマンドの実行ステータスを表すコマンドステータスオブジェクト</param>
    public override void OnEnterStatus(CommandStatus status)
    {
      // Enter, which ends the command, is offered only while points are being picked and none is
      // pending, so it is disabled while one corner is fixed.
      if (SelectItem == selectPoint && selectPoint.Count == 0)
      {
        status.Enabled = true;
      }
      else
      {
        status.Enabled = false;
      }

      GC.KeepAlive(this);
    }


    /// <summary>
    /// 戻りボタンがクリックされたときに呼び出されます。
    /// </summary>
    public override void OnBack()
    {
      // From viewport picking, Back returns to point picking and removes the second point (index
      // 1), keeping the first corner. Otherwise it undoes the last flush if there is one, or ends
      // the command.
      if (SelectItem == selectViewport)
      {
        SelectItem = selectPoint;
        selectPoint.Items.RemoveAt(1);
      }
      else
      {
        if (FlushCount > 0)
        {
          Undo();
        }
        else
        {
          CommandEnd();
        }
      }
    }


    /// <summary>
    /// 戻りボタンの状態を設定します。
    /// </summary>
    /// <param name="status">コマンドの実行ステータスを表すコマンドステータスオブジェクト</param>
    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;

      GC.KeepAlive(this);
    }


    /// <summary>
    /// 図形要素の動点が移動したときに呼び出されます。
    /// </summary>
    /// <param name="tempItem">動点図形の存在位置と方向を表す図形オブジェクト</param>
    public override void OnMovePoint(SelectedPoint tempItem)
    {
      // Acts only while exactly one corner is fixed; the moving point is copied into a new
      // tempSelectedPoint on every move, and the preview spans from the first corner to it.
      if (selectPoint.Count == 1)
      {
        var tempSelectedPoint = new SelectedPoint();
        this.tempSelectedPoint = tempSelectedPoint;
        tempSelectedPoint.Copy(tempItem);

        SetClipRangeRubber(selectPoint[0], tempItem);

        Invalidate();
      }
    }


    /// <summary>
    /// 図形の要素を離れたときに呼び出されます。
    /// </summary>
    public override void OnLeavePoint()
    {
      // Leaving the face hides the preview but keeps the first corner.
      if (selectPoint.Count == 1)
      {
        rubber.Visible = false;
        Invalidate();
      }
    }


    /// <summary>
    /// 選択図形の集合が変化したときに呼び出されます。
    /// </summary>
    public override void OnSelectChangedPoint()
    {
      // クリップ範囲が確定できるか
      if (selectPoint.Count == 2)
      {
        // クリップ範囲が確定した
        ValleLia.Math.Box rubberBox = rubber.GetBox();
        // Width and height come from the box the rubber last showed and are not recomputed from
        // the two points here. If either is zero at two decimals, both points are cleared, pending
        // updates are cancelled and an error is shown.
        if (Calc.IsNearZero(rubberBox.Width, 2) == false)
        {
          ValleLia.Math.Box box = rubber.GetBox();
          if (Calc.IsNearZero(box.Height, 2) == false)
          {
            // クリップビューを選択するか
            if (viewport != null)
            {
              // With a fixed target viewport the box is applied and flushed at once, and point
              // picking starts again for another box.
              SelectPoint selectPoint = this.selectPoint;
              SelectPoint selectPoint2 = this.selectPoint;
              Viewport viewport = this.viewport;
              SetClipRange(viewport, selectPoint2[0], selectPoint[1]);
              FlushUpdateEntities();
              this.selectPoint.Clear();
            }
            else
            {
              // Without a fixed viewport both points are kept and the user picks the viewport
              // next; OnSelectViewport then applies them.
              SelectItem = selectViewport;
              OperationMessage = "クリップするビューを選択します";
            }
          }
          else
          {
            rubber.Visible = false;
            CancelUpdateEntities();
            selectPoint.Clear();
            Invalidate();
            ValleLia.Application.MessageBox.ShowError("クリップの縦・横を0にすることはできません。");
          }
        }
        else
        {
          rubber.Visible = false;
          CancelUpdateEntities();
          selectPoint.Clear();
          Invalidate();
          ValleLia.Application.MessageBox.ShowError("クリップの縦・横を0にすることはできません。");
        }
      }
      else
      {
        // プレビュー表示
        if (selectPoint.Count == 1)
        {
          // クリップボックスのプレビュー
          this.tempSelectedPoint = new SelectedPoint();
          // Right after the first click the preview runs from the first point to itself, a
          // zero-size box; this copy also serves HeightPanelChanged until the mouse moves.
          this.tempSelectedPoint.Copy(selectPoint[0]);
          SelectedPoint tempSelectedPoint = this.tempSelectedPoint;
          SetClipRangeRubber(selectPoint[0], tempSelectedPoint);
          Invalidate();
        }
        else if (selectPoint.Count == 0)
        {
          // With no points left the preview is hidden.
          rubber.Visible = false;
          Invalidate();
        }
      }
    }


    /// <summary>
    /// 鳶瞰図が選択されたときに呼び出されます。
    /// </summary>
    /// <param name="item">選択図形</param>
    public override void OnSelectViewport(SelectedViewport item)
    {
      SelectPoint selectPoint = this.selectPoint;
      SelectPoint selectPoint2 = this.selectPoint;
      Viewport entity = item.Entity;
      // The chosen viewport gets the box from points 0 and 1; afterwards the preview is hidden,
      // the points are cleared and picking restarts, so each viewport pick adds one box.
      SetClipRange(entity, selectPoint2[0], selectPoint[1]);

      FlushUpdateEntities();

      rubber.Visible = false;
      Invalidate();

      selectPoint.Clear();
      SelectItem = selectPoint;
      OperationMessage = "クリップ範囲を指定してください";
    }


    public override void OnShownContextForm(ContextForm contextForm)
    {
      // The context panel reuses the same panel instances, so values set there are the ones
      // SetClipRange reads.
      contextForm.Panel = new ViewportClipSetContextPanel(heightPanel, targetPanel, dispPanel,
                                                         false, true, true, true);

      GC.KeepAlive(this);
    }


    /// <summary>
    /// 高さ設定コントロールが変化したリとに発生するイベントハンドラです。
    /// </summary>
    void HeightPanelChanged(object sender, EventArgs e)
    {
      // Height edits redraw the preview only while one corner is fixed and a moving point has been
      // recorded.
      if (selectPoint.Count == 1)
      {
        var tempSelectedPoint = this.tempSelectedPoint;
        if (tempSelectedPoint != null)
        {
          SetClipRangeRubber(selectPoint[0], tempSelectedPoint);
          Invalidate();
        }
      }
    }


    /// <summary>
    /// A viewport without a clip gets a new ViewportClip whose first box item is filled in place,
    /// so that list must hold at least one item; an existing clip gets a new BoxItem appended.
    /// Target and display options from the panels are written to the clip on every call, also for
    /// an existing clip. Nothing is stored when width or height round to zero at two decimals.
    /// </summary>
    void SetClipRange(Viewport viewport, SelectedPoint p1, SelectedPoint p2)
    {
      ViewportClip.BoxItem boxItem;
      // クリップ属性
      bool clipIsNew = false;
      var clip = viewport.Clip;

      if (clip == null)
      {
        clip = new ViewportClip();
        clipIsNew = true;
      }

      clip.TargetAll = this.targetPanel.TargetAll;
      clip.TargetExternal = this.targetPanel.TargetExternal;
      clip.ShowHideAreaMark = this.dispPanel.ShowHideAreaMark;
      clip.RouteCut = targetPanel.RouteCut;
      clip.SteelCut = targetPanel.SteelCut;
      clip.FrameCut = targetPanel.FrameCut;
      // ExcludeTop and ExcludeBottom take the negation of the display panel's values of the same
      // names.
      clip.ExcludeTop = !this.dispPanel.ExcludeTop;
      clip.ExcludeBottom = !this.dispPanel.ExcludeBottom;
      var boxItems = clip.GetBoxItems();

      if (clipIsNew)
      {
        boxItem = boxItems[0];
      }
      else
      {
        boxItem = new ViewportClip.BoxItem();
      }
      // Center is the midpoint rounded to two decimals, e.g. p1 (0,0,0) and p2 (1000,500,0) give
      // (500,250,0). Orientation comes from the second point's Normal and Vector. Width and height
      // are the absolute Valvavan values of p2-p1 against Vector and YVector, rounded to two
      // decimals.
      Point center = (p2.Point + p1.Point) * 0.5;
      boxItem.Box.Center = center;
      boxItem.Box.Center.Round(2);
      boxItem.Box.Normal = p2.Normal;
      boxItem.Box.Vector = p2.Vector;
      // ベクトルの幅
      Point vec_w = p2.Point - p1.Point;
      double width = System.Math.Abs(Point.Valvavan(boxItem.Box.Vector, vec_w));
      boxItem.Box.Width = Calc.Round(width, 2);
      // ベクトルの高さ
      Point vec_h = p2.Point - p1.Point;
      double height = System.Math.Abs(Point.Valvavan(boxItem.Box.YVector, vec_h));
      boxItem.Box.Height = Calc.Round(height, 2);
      boxItem.Box.Depth = 0.0;
      if (Calc.IsNearZero(boxItem.Box.Width, 2) == false && Calc.IsNearZero(boxItem.Box.Height, 2) == false)
      {
        // For a box whose normal is near Z, the depth spans the two floor heights from the height
        // panel, ordered so that height1 is the lower. For example, 3000 and 0 are swapped, giving
        // center Z 0 and depth 3000, and the floor names swap too so BaseFloorName stays with the
        // lower height. Other orientations keep depth 0.
        if (boxItem.Box.Normal.IsNear(Point.ZVector))
        {
          ValleLia.Tools.FloorHeightSetting settings = FloorHeightSetting;
          var floorName1 = heightPanel.FloorName1;
          var floorName2 = heightPanel.FloorName2;
          var height1 = settings.GetHeight(floorName1, heightPanel.Height1);
          var height2 = settings.GetHeight(floorName2, heightPanel.Height2);
          if (height1 > height2)
          {
            double h = height1;
            height1 = height2;
            height2 = h;
            var text = floorName1;
            floorName1 = floorName2;
            floorName2 = text;
          }
          boxItem.Box.Center.Z = Calc.Round(height1, 2);
          boxItem.Box.Depth = Calc.Round(height2 - height1, 2);
          boxItem.BaseFloorName = floorName1;
          boxItem.BaseFloorName2 = floorName2;
        }
        else
        {
          boxItem.Box.Depth = 0.0;
        }
        if (!clipIsNew)
        {
          boxItems.Add(boxItem);
        }

        clip.SetBoxItems(boxItems);
        viewport.Clip = clip;

        // 鳶瞰図の範囲が変更になった場合、かつその鳶瞰図内にあるクリップされていない矩計図のクリップ範囲を更新し、更にその矩計図をFlushする
        DbEntities delEntities = new DbEntities();

        // Section view marks in this viewport are updated for the new clip; those whose
        // UpdateForViewportClip returns false are deleted in one batch.
        foreach (uint sectionViewMarkID in viewport.SectionViewMarkIDs)
        {
          SectionViewMark newSvMark = FindEntity(sectionViewMarkID) as SectionViewMark;
          if (newSvMark != null && newSvMark.UpdateForViewportClip() == false)
          {
            delEntities.Add(newSvMark);
          }
        }
        if (delEntities.Count > 0)
        {
          DeleteEntities(delEntities);
        }
        // 新規クリップビューだった場合
        if (clipIsNew)
        {
          // A viewport that just received its first clip starts with all four show/hide lists
          // cleared.
          viewport.HideEntityIDs = null;
          viewport.ShowEntityIDs = null;
          viewport.HideExternalEntityIDs = null;
          viewport.ShowExternalEntityIDs = null;
        }
        rubber.Visible = false;
      }
      else
      {
        rubber.Visible = false;
      }
    }


    /// <summary>
    /// Uses the same box geometry and floor-height ordering as SetClipRange, but only for the
    /// rubber preview. It sets no floor names, does no zero-size check and writes nothing to the
    /// viewport, and it always makes the rubber visible.
    /// </summary>
    void SetClipRangeRubber(SelectedPoint p1, SelectedPoint p2)
    {
      ValleLia.Math.Box rubberBox = default(ValleLia.Math.Box);
      Point center = (p2.Point + p1.Point) * 0.5;
      rubberBox.Center = center;
      rubberBox.Center.Round(2);
      rubberBox.Normal = p2.Normal;
      rubberBox.Vector = p2.Vector;

      // ベクトルの幅
      Point vector1 = p2.Point - p1.Point;
      double width = System.Math.Abs(Point.Valvavan(rubberBox.Vector, vector1));
      rubberBox.Width = Calc.Round(width, 2);

      // ベクトルの高さ
      Point vector2 = p2.Point - p1.Point;
      double height = System.Math.Abs(Point.Valvavan(rubberBox.YVector, vector2));
      rubberBox.Height = Calc.Round(height, 2);

      Point n = Point.ZVector;
      if (rubberBox.Normal.IsNear(n))
      {
        ValleLia.Tools.FloorHeightSetting settings = FloorHeightSetting;
        
        var floorName2 = heightPanel.FloorName2;
        var floorName1 = heightPanel.FloorName1;
        double height1 = settings.GetHeight(floorName1, heightPanel.Height1);
        double height2 = settings.GetHeight(floorName2, heightPanel.Height2);

        if (height1 > height2)
        {
          var num = height1;
          height1 = height2;
          height2 = num;
        }

        rubberBox.Center.Z = Calc.Round(height1, 2);
        rubberBox.Depth = Calc.Round(height2 - height1, 2);
      }
      else
      {
        rubberBox.Depth = 0.0;
      }

      rubber.SetBox(rubberBox);
      rubber.Visible = true;
    }


    private void ShowViewportBar(object sender, EventArgs e)
    {
      uint? viewportID = null;
      // The bar uses the command's target viewport when one is set, else the current viewport;
      // with neither, nothing is shown.
      ValleLia.Drawing.Viewport viewport = CurrentViewport;
      if (this.viewport != null)
      {
        viewportID = this.viewport.ID;
      }

      if (viewportID != null)
      {
        viewport = Viewports[(uint)viewportID];
      }

      if (viewport == null)
      {
        GC.KeepAlive(this);
        return;
      }

      var viewportBarNo = CurrentViewportBarNo;

      var view = new View(0.0, 0.0, 0.0);
      // If the viewport's View equals a View built from three zeros, the view passed to the bar
      // gets an elevation of 90 instead.
      if (viewport.View == view)
      {
        view.Elevation = 90.0;
      }

      UInt32Collection entityIDs = new UInt32Collection();
      UInt32CollectionDictionary externalRefEntityIDs = new UInt32CollectionDictionary();
      // Entity IDs are gathered without regard to the clip, so the bar shows the viewport's full
      // contents, including external reference entities.
      Database.GetDrawEntityIDsWithoutClip(viewport, entityIDs, externalRefEntityIDs);

      PointArray points = new PointArray();
      Point basePoint = Point.Empty;
      ShowViewportBar(viewportBarNo, entityIDs, externalRefEntityIDs, viewport,
        view, basePoint, 0.02, points, false);

      GC.KeepAlive(this);
    }


    void ViewportClipEditButton_ButtonClick(object sender, EventArgs e)
    {
      // Launches the edit command, adding ViewMenu and the ID of the target viewport when the
      // command has one.
      string cmd = "Cmd.Drawing.ViewportClipEdit";
      uint? viewportID = null;
      if (viewport != null)
      {
        viewportID = viewport.ID;
      }
      if (viewportID != null)
      {
        cmd += $".ViewMenu|{viewportID}";
      }

      Application.MainForm.OnCommand(cmd);

      GC.KeepAlive(this);
    }

    void ViewportClipDivideButton_ButtonClick(object sender, EventArgs e)
    {
      // Same pattern, for the divide command.
      string cmd = "Cmd.Drawing.ViewportClipDivide";
      uint? viewportID = null;
      if (viewport != null)
      {
        viewportID = viewport.ID;
      }

      if (viewportID != null)
      {
        cmd += $".ViewMenu|{viewportID}";
      }

      Application.MainForm.OnCommand(cmd);

      GC.KeepAlive(this);
    }

    
    /// <summary>
    /// クリップ設置中の鳶瞰図の表示範囲を解除するボタンの処理
    /// </summary>
    void ViewportClipResetButton_ButtonClick(object sender, EventArgs e)
    {
      // The reset path carries an extra RibbonMenu segment. ViewportClipReset treats a path of
      // five or more parts as launched this way, and then asks the user which box to remove
      // instead of removing a single box at once.
      string cmd = "Cmd.Drawing.ViewportClipReset";
      uint? viewportID = null;
      if (viewport != null)
      {
        viewportID = viewport.ID;
      }

      if (viewportID != null)
      {
        cmd += $".ViewMenu.RibbonMenu|{viewportID}";
      }

      Application.MainForm.OnCommand(cmd);

      GC.KeepAlive(this);
    }
  }
}
