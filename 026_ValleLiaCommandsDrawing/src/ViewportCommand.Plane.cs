/*
 * Runs an interactive command that creates a new plan viewport on a layout from a region picked in
 * an existing plan view. The user first clicks two diagonal corners through selectRangePoint, and
 * a corner is kept only when it lies in a viewport that is not a bar and whose view elevation is
 * 0. The corners drive a rubber rectangle, and its size times the panel scale becomes
 * viewportSize. The command then switches SelectItem to selectPoint and shows a second rubber of
 * that size following the cursor on a layout. The placement click builds the viewport in
 * CreateView, inheriting settings from the source viewport when it is found, and then clears both
 * selectors so another region can be picked; Escape steps back through these stages.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO.Compression;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Linq;

using static ValleLia.Application;
using ValleLia.Commands.DWGdirect;
using ValleLia.Commands.IFCdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// ビューポートの作成(平面)
  /// </summary>
  public class ViewportCreateOfPlane : Command
  {
    /// <summary>
    /// Panel holding the view name, new/existing mode and scale; its ScaleChanged event is wired to
    /// Panel_ScaleChanged during initialization.
    /// </summary>
    ViewportCreateOfPlanePanel panel;
    ViewportPrintPanel panelPrint;
    /// <summary>
    /// Holds the two diagonal corners of the region; index 0 also supplies the source viewport and
    /// layout used by CreateView and SetSelectViewInfo.
    /// </summary>
    SelectPoint selectRangePoint;  //範囲指定
    /// <summary>
    /// Holds the single placement click on a layout; index 0 becomes the top-left corner of the new
    /// viewport.
    /// </summary>
    SelectPoint selectPoint;  //位置指定
    RubberOfPrimitive rubberItem;  //範囲指定
    /// <summary>
    /// Range rectangle in model coordinates; SetViewportSize and CreateView read its Width, Height,
    /// Center and Vector after the second corner is accepted.
    /// </summary>
    Primitives.Rectangle rubberRectangle; //ラバーは矩形
    RubberOfPrimitive rubberItem2;  //位置指定
    Primitives.Rectangle rubberRectangle2; //ラバーは矩形
    Size rangeSize;  //範囲指定
    /// <summary>
    /// Filled by SetViewportSize and used both for the placement rubber and as the size of the
    /// created viewport's Range.
    /// </summary>
    SizeF viewportSize;  //指定した範囲にもっとも近い比率にした用紙サイズ(ミリ)
    SettingsProvider databaseSetting;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ViewportCreateOfPlane()
    {
      EnabledCreateLayout = true;
      NonNotifyLink = true;
    }

    /// <summary>
    /// 実行の初期化
    /// </summary>
    /// <returns>true:成功 false:失敗</returns>
    public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
    {
      selectEntity.Clear();

      ///パネル

      {
        var viewNames = GetViewportNames( Database, true );
        ViewportCreateOfPlanePanel p = new ViewportCreateOfPlanePanel( viewNames );
        panel = p;
        AddPanel( p, 20 );
      }

      databaseSetting = Database.Settings;

      {
        ViewportPrintPanel p =
          new ViewportPrintPanel( this, ViewportPrintPanel.CallerType.ViewportCreateOfPlane );
        panelPrint = p;
        AddPanel( p );
      }

      // Links the print panel to the main panel; CreateView later reads panelPrint.NewPrintSetting
      // for the new viewport.
      panel.PanelPrint = panelPrint;

      panel.ScaleChanged += Panel_ScaleChanged;

      ///オブジェクト(範囲指定の始点/終点)をクリックしていく

      {
        SelectPoint p = new SelectPoint();

        selectRangePoint = p;

        p.SelectMode = SelectPoint.SelectModeFlags.Point;
      }

      ///オブジェクト(始点＝位置指定)をクリックする

      {
        SelectPoint p = new SelectPoint();

        selectPoint = p;

        p.SelectMode = SelectPoint.SelectModeFlags.Normal;
      }

      ///範囲指定時のラバーを作成する

      rubberItem = new RubberOfPrimitive();

      {
        Color color = ValleLia.Application.SystemColors.Rubber;
        rubberItem.SetFixColor( color );
        // The range rubber keeps LayoutID 0, while the placement rubber's layout is replaced on
        // each cursor move in SetRubberRectangle2.
        rubberItem.LayoutID = 0;
      }

      {
        Primitives.Rectangle p = new Primitives.Rectangle();
        rubberRectangle = p;
        p.PenColor = 7;
        p.PenWidth = 1;
        p.PenPattern = 1;
        rubberItem.Add( p );
      }

      AddRubberItem( rubberItem );

      ///位置指定時のラバーを作成する

      rubberItem2 = new RubberOfPrimitive();

      {
        Color color = ValleLia.Application.SystemColors.Rubber;
        rubberItem2.SetFixColor( color );
        rubberItem2.LayoutID = 0;
      }

      {
        Primitives.Rectangle p = new Primitives.Rectangle();
        rubberRectangle2 = p;
        p.PenColor = 7;
        p.PenWidth = 1;
        p.PenPattern = 1;
        // The placement rubber is fixed to the Z normal and X vector and never reoriented, so it
        // is drawn axis-aligned, unlike the range rubber, which takes the orientation of the
        // second corner.
        p.Shape.Normal = ValleLia.Math.Point.ZVector;
        p.Shape.Vector = ValleLia.Math.Point.XVector;
        rubberItem2.Add( p );
      }

      AddRubberItem( rubberItem2 );

      return true;
    }


    /// <summary>
    /// 開始
    /// </summary>
    public override void OnStart()
    {
      // Every run starts in range mode, and SetNewViewName proposes the first free name in the
      // 平面(n) series.
      SelectItem = selectRangePoint;

      SetOperationMessage();

      SetNewViewName();
    }

    /// <summary>
    /// Enterキー
    /// </summary>
    public override void OnEnter()
    {
      // Enter ends the command only before any corner is picked; in every other state it does
      // nothing.
      if ( SelectItem == selectRangePoint && selectRangePoint.Count == 0 )
      {
        CommandEnd();
        return;
      }
    }

    public override void OnEnterStatus( CommandStatus status )
    {
      // Enter is enabled exactly in the state where OnEnter ends the command.
      status.Enabled = SelectItem == selectRangePoint && selectRangePoint.Count == 0;
      GC.KeepAlive( this );
    }

    /// <summary>
    /// Escapeキー時
    /// </summary>
    public override void OnBack()
    {
      rubberItem.Visible = false;
      rubberItem2.Visible = false;

      // During placement, Escape returns to range mode and drops only the second corner, so the
      // first corner stays and the next click re-picks the diagonal.
      if ( SelectItem == selectPoint )
      {
        SelectItem = selectRangePoint;

        if ( selectRangePoint.Count == 2 )
          selectRangePoint.Items.RemoveAt( selectRangePoint.Count - 1 );
      }
      else
      {
        // Outside placement, a positive FlushCount makes Escape call Undo; only when it is 0 and
        // range mode is active does Escape end the command.
        if ( FlushCount > 0 )
        {
          Undo();
        }
        else
        {
          if ( SelectItem == selectRangePoint )
            CommandEnd();
        }
      }
    }

    public override void OnBackStatus( CommandStatus status )
    {
      // Escape is always enabled; OnBack decides what it does in each state.
      status.Enabled = true;
      GC.KeepAlive( this );
    }

    /// <summary>
    /// 位置指定するレイアウトが変化した
    /// </summary>
    public override void OnCurrentLayoutChanged()
    {
      // Switching layouts during placement re-registers the additional points for the new layout,
      // the same call made when placement begins.
      if ( SelectItem == selectPoint )
      {
        ViewportCommand.AddAdditionalPointOfViewOnLayout( ref selectPoint, CurrentLayout );
      }
      GC.KeepAlive( this );
    }

    /// <summary>
    /// 選択オブジェクト(仮)が作成、変更されたときに共通して行う
    /// </summary>
    /// <param name="tempItem">仮に選択されたオブジェクト</param>
    public override void OnMovePoint( SelectedPoint tempItem )
    {
      ///ビューポートは範囲指定中

      if ( SelectItem == selectRangePoint )
      {
        // With one corner fixed, the rubber stretches from that corner to the cursor, and
        // CancelUpdateEntities follows each rubber update.
        if ( selectRangePoint.Count >= 1 )
        {
          SetRubberRectangle( selectRangePoint[ 0 ], tempItem );
          CancelUpdateEntities();
        }
      }

      ///ビューポートの位置指定中

      else if ( selectPoint.Count == 0 )
      {
        // Until the placement click, the placement rubber follows the cursor.
        SetRubberRectangle2( tempItem );
      }
    }

    /// <summary>
    /// 選択オブジェクト(仮)が変更されたときに共通して行う
    /// </summary>
    public override void OnLeavePoint()
    {
      if ( SelectItem == selectRangePoint )
      {
        SetRubberRectangle( null, null );
        CancelUpdateEntities();
      }
      else
      {
        SetRubberRectangle2( null );
      }
    }

    /// <summary>
    /// 選択済みオブジェクトに変更があったときに共通して行う
    /// </summary>
    public override void OnSelectChangedPoint()
    {
      ///ビューポート範囲指定中

      if ( SelectItem == selectRangePoint )
      {
        if ( selectRangePoint.Count > 0 )
        {
          int lastIndex = selectRangePoint.Count - 1;
          SelectedPoint p = selectRangePoint[ lastIndex ];
          ValleLia.Drawing.Viewport viewport = p.Viewport;

          // Each new corner is checked here and removed with Back() plus an error when it lies
          // outside a viewport, in an around-view bar, or in a view whose elevation is not 0, so
          // only plan points remain.
          if ( viewport == null )
          {
            selectRangePoint.Back();
            ValleLia.Application.Message.Error( "範囲の指定は平面で行ってください。" );
          }
          else
          {
            if ( viewport.IsViewportBar )
            {
              selectRangePoint.Back();
              ValleLia.Application.Message.Error( "アラウンドビューで範囲の指定はできません。" );
            }
            else
            {
              ValleLia.Math.View view = p.Viewport.View;

              if ( view.Elevation != 0.0 )
              {
                selectRangePoint.Back();

                ValleLia.Application.Message.Error( "範囲の指定は平面で行ってください。" );
              }
            }
          }
        }

        if ( selectRangePoint.Count >= 2 )
        {
          SelectedPoint p2 = selectRangePoint[ 1 ];
          SelectedPoint p1 = selectRangePoint[ 0 ];
          // SetRubberRectangle must run before SetViewportSize, which reads the rubber's Width and
          // Height to derive the paper size.
          SetRubberRectangle( p1, p2 );

          SetViewportSize();

          ///選択領域の矩形サイズを得る

          SetSelectViewInfo();

          ///位置指定

          SelectItem = selectPoint;
          ViewportCommand.AddAdditionalPointOfViewOnLayout( ref selectPoint, CurrentLayout );
        }

        ///選択された始点をなしにされた

        else if ( selectRangePoint.Count == 0 )
        {
          SetRubberRectangle( null, null );
        }

        SetOperationMessage();
      }

      ///ビューの位置選択

      else if ( selectPoint.Count >= 1 )
      {
        ///既存のビューと同名のときはエラーを表示する

        if ( panel.NewMode )
        {
          // A duplicate name only raises an error message; creation still goes ahead below.
          String name = panel.ViewName;
          ValleLia.Drawing.Viewport viewport = this.Viewports.Find( name );

          if ( viewport != null )
            ValleLia.Application.Message.Error( "既存のビューと同名のビューが作成されました。" );
        }

        ///ビューを作成する

        if ( CreateView() )
        {
          // A successful CreateView commits the new entity; a failed parameter check makes this
          // branch call CancelUpdateEntities instead.
          FlushUpdateEntities();
        }
        else
        {
          CancelUpdateEntities();
        }

        // Both selectors are cleared and the mode returns to range picking, so several viewports
        // can be made in one command; the proposed name then advances past the one just used.
        selectRangePoint.Clear();
        selectPoint.Clear();

        ///範囲指定にもどる

        SelectItem = selectRangePoint;

        ///ラバーを消す

        SetRubberRectangle( null, null );
        SetRubberRectangle2( null );

        SetOperationMessage();

        SetNewViewName();
      }
    }

    /// <summary>
    /// コメントウインドウを更新する
    /// </summary>
    void SetOperationMessage()
    {
      if ( SelectItem == selectRangePoint )
      {
        if ( selectRangePoint.Count == 0 )
        {
          OperationMessage = "範囲の頂点を平面で指定します";
        }
        else
        {
          OperationMessage = "対角にあたる､もう一方の頂点を平面で指定します";
        }
      }
      else
      {
        OperationMessage = "ビューを作成する位置を指定します";
      }
    }

    /// <summary>
    /// Shows the range rubber only when both points lie in views with elevation 0 and hides it
    /// otherwise, including for null points. Width and height come from the points mapped into the
    /// plane of p2's Normal and Vector; with the Z normal and X vector, corners (0,0) and
    /// (5000,3000) give a 5000 by 3000 rubber centred at (2500,1500,0).
    /// </summary>
    void SetRubberRectangle( SelectedPoint p1, SelectedPoint p2 )
    {
      if ( p1 != null && p2 != null )
      {
        ValleLia.Drawing.Viewport viewport1 = p1.Viewport;

        if ( viewport1 != null && p2.Viewport != null )
        {
          ValleLia.Math.View view1 = viewport1.View;

          if ( view1.Elevation == 0.0 && p2.Viewport.View.Elevation == 0.0 )
          {
            rubberItem.Visible = true;
            rubberRectangle.Shape.Normal = p2.Normal;
            rubberRectangle.Shape.Vector = p2.Vector;

            Primitives.Rectangle rect = rubberRectangle;
            Matrix m = Matrix.ToPlane( rect.Shape.Normal, rect.Shape.Vector );

            ValleLia.Math.Point pt1 = p1.Point * m;
            ValleLia.Math.Point pt2 = p2.Point * m;

            ValleLia.Math.Point pt = p2.Point * m;
            pt1.Z = pt.Z;

            pt = p2.Point * m;
            pt2.Z = pt.Z;

            ValleLia.Math.Point np = ( p1.Point + p2.Point ) * 0.5;

            // The centre is the midpoint of the two model points, flattened to Z 0.
            rubberRectangle.Shape.Center = np;
            rubberRectangle.Shape.Center.Z = 0;

            rubberRectangle.Shape.Width = System.Math.Abs( pt1.X - pt2.X );
            rubberRectangle.Shape.Height = System.Math.Abs( pt1.Y - pt2.Y );
          }
          else
            rubberItem.Visible = false;
        }
        else
          rubberItem.Visible = false;
      }
      else
        rubberItem.Visible = false;

      SetRedrawRubber();
    }

    /// <summary>
    /// ビューを配置するラバー
    /// </summary>
    void SetRubberRectangle2( SelectedPoint p1 )
    {
      // The rubber is hidden when there is no cursor point or the point has no layout, because the
      // new viewport is placed on a layout.
      if ( p1 == null )
      {
        rubberItem2.Visible = false;
      }
      else if ( p1.Layout == null )
      {
        rubberItem2.Visible = false;
      }
      else
      {
        rubberItem2.Visible = true;
        rubberItem2.LayoutID = p1.Layout.ID;

        // The picked point is the top-left corner: point (100,200) with size 50 by 30 gives centre
        // (125,185), spanning x 100..150 and y 170..200, the same area CreateView uses for Range.
        ValleLia.Math.Point np = p1.Point + new ValleLia.Math.Point( viewportSize.Width * 0.5, -viewportSize.Height * 0.5, 0 );
        rubberRectangle2.Shape.Center = np;

        rubberRectangle2.Shape.Width = viewportSize.Width;
        rubberRectangle2.Shape.Height = viewportSize.Height;
      }

      SetRedrawRubber();
    }

    /// <summary>
    /// 指定した範囲にもっとも近い比率にした用紙サイズを求める
    /// </summary>
    void SetViewportSize()
    {
      // Paper size is the model rectangle times panel.Scale: a 5000 by 3000 range at scale 0.01
      // gives 50 by 30.
      double scale = panel.Scale;
      viewportSize.Width = (float)( rubberRectangle.Shape.Width * scale ); //mm
      viewportSize.Height = (float)( rubberRectangle.Shape.Height * scale ); //mm
      GC.KeepAlive( this );
    }

    /// <summary>
    /// ビューポートに表示するエンティティ群を得る(複製作成用)
    /// </summary>
    /// <returns>エンティティ群</returns>
    DbEntities GetViewportShowEntities()
    {
      ///ビューポートの設定

      SelectedPoint p = selectRangePoint[ 0 ];
      ValleLia.Entities.Drawing.Viewport viewport =
        FindEntity( p.Viewport.ID ) as ValleLia.Entities.Drawing.Viewport;

      ///表示エリアを求める
      ///・ペーパー座標で表示角度(右斜め上)

      ValleLia.Math.Point tp2 = p.Viewport.VectorToPaper( rubberRectangle.Shape.Vector );
      double ang2 = tp2.AngleXY();
      ang2 = Calc.Round( ang2 );

      ///・表示範囲の頂点１～２(原点からの座標)

      ValleLia.Math.Point tp = rubberRectangle.Shape.get_Edge( 0 );
      ValleLia.Math.Point sPt = p.Viewport.VectorToPaper( tp );
      tp = rubberRectangle.Shape.get_Edge( 2 );
      ValleLia.Math.Point ePt = p.Viewport.VectorToPaper( tp );

      ///・回転

      Double ang = -ang2;
      sPt.RotateZ( ang );
      ePt.RotateZ( ang );

      ///・倍率補正

      sPt *= viewport.Scale;
      ePt *= viewport.Scale;

      ///・領域を求める

      RectangleF range = new RectangleF();
      range.X = (float)System.Math.Min( sPt.X, ePt.X );
      range.Y = (float)System.Math.Min( sPt.Y, ePt.Y );
      range.Width = (float)System.Math.Abs( sPt.X - ePt.X );
      range.Height = (float)System.Math.Abs( sPt.Y - ePt.Y );

      ///表示エリア(ペーパー座標系の回転角度と領域)に一部でも吸収するエンティティを得る
      ///フリーズレイヤは取得できない

      UInt32Collection ids = viewport.GetDrawEntityIDs( ang, range );

      ///複製するエンティティ群を得る

      DbEntities entities = new DbEntities();

      foreach ( UInt32 r in ids )
      {
        DbEntity entity = FindEntity( r );

        if ( entity != null )
        {
          entities.Add( entity );
        }
      }

      ///同音異義のエンティティも含める

      IncludeSynonymousEntity( entities );

      return entities;
    }

    /// <summary>
    /// ビューポート作成
    /// </summary>
    /// <returns>true:作成 false:未作成</returns>
    bool CreateView()
    {
      ///ビューポートの設定

      SelectedPoint p1 = selectRangePoint[ 0 ];

      // The source viewport entity may not be found; the inheritance step below then falls back to
      // defaults.
      ValleLia.Entities.Drawing.Viewport useViewport = this.FindEntity( p1.Viewport.ID ) as ValleLia.Entities.Drawing.Viewport;

      ///レイアウト

      UInt32 layoutID = p1.Layout.ID;

      ///座標位置

      SelectedPoint p2 = selectPoint[ 0 ];

      ///表示方向(上方向の角度)/原点(左下)

      ValleLia.Math.View view = new ValleLia.Math.View();
      // The view rotation is the negated, rounded XY angle of the range rubber's Vector.
      view.Rotate = -Calc.Round( rubberRectangle.Shape.Vector.AngleXY() );
      System.Drawing.RectangleF range = new RectangleF();
      range.Size = viewportSize;

      System.Drawing.PointF pt = p2.Point;
      range.Location = pt;
      // Range starts at the clicked point and Y is lowered by the height, so the click is the
      // top-left: (100,200) with height 30 gives Y 170.
      double d1 = range.Y;
      range.Y = ( float )( d1 - range.Height );

      ///図形を作成します

      ValleLia.Entities.Drawing.Viewport viewport =
        (ValleLia.Entities.Drawing.Viewport)CreateEntity( typeof( ValleLia.Entities.Drawing.Viewport ) );

      viewport.LayoutID = p2.Layout.ID;//該当レイアウトにビューポートを作成する

      String defaultName = "(レイアウト名と同じ)";

      ///パネルタイトル指定

      if ( panel.ViewName == defaultName )
      {
        viewport.Name = "";
      }
      else
      {
        viewport.Name = panel.ViewName;
      }

      viewport.Scale = panel.Scale;
      viewport.View = view;
      viewport.Range = range;
      viewport.Center = rubberRectangle.Shape.Center;
      viewport.SortNo = p2.Layout.ViewportList.GetMaximumSortNo() + 1; //レイアウト上で最大 + 1

      ///ビューポート間で継承すべき設定

      if ( useViewport != null )
      {
        viewport.BaseAlignment = useViewport.BaseAlignment;
        viewport.EnabledGrid = useViewport.EnabledGrid;
        viewport.GridPitchPaperMode = useViewport.GridPitchPaperMode;
        viewport.GridPitch = useViewport.GridPitch;
        ValleLia.Math.Point tempPt = useViewport.GridOrigin;
        viewport.GridOrigin = tempPt;
        viewport.EnabledPlanBasePoint = useViewport.EnabledPlanBasePoint;
        viewport.EnabledFloorHeightLine = useViewport.EnabledFloorHeightLine;
        viewport.ReferenceViewportNames = useViewport.ReferenceViewportNames;
        viewport.LayerMask = useViewport.LayerMask;
        viewport.ExternalLayerMask = useViewport.ExternalLayerMask;
        viewport.Clip = useViewport.Clip;
        viewport.HideEntityIDs = useViewport.HideEntityIDs;
        viewport.ShowEntityIDs = useViewport.ShowEntityIDs;
        viewport.HideExternalEntityIDs = useViewport.HideExternalEntityIDs;
        viewport.ShowExternalEntityIDs = useViewport.ShowExternalEntityIDs;
        viewport.LayerPrintDesigns = useViewport.LayerPrintDesigns;
        viewport.ExternalLayerPrintDesigns = useViewport.ExternalLayerPrintDesigns;
        viewport.FloorMask = useViewport.FloorMask;
        viewport.ExternalFloorMask = useViewport.ExternalFloorMask;
        viewport.AutoHiddenLine = useViewport.AutoHiddenLine;
        viewport.AutoHiddenLineSettings = useViewport.AutoHiddenLineSettings;
        viewport.PolygonClip = useViewport.PolygonClip;  //通常のクリップビューに合わせておく
      }
      else
      {
        viewport.GridPitch = 1000;// default
        viewport.SetAutoHiddenLineFromSettings();
      }

      viewport.ImportPrintSetting( panelPrint.NewPrintSetting );
      // Clears the existing-view flag that SetSelectViewInfo set for this pick.
      panel.IsSelectView = false;
      CombineLayoutLayerMasks( layoutID, viewport );
      UpdateRelationalLayerMaskForCloneViewport( viewport.ID ); //リレーショナル設定の反映
      UpdateRelationalExternalLayerMaskForCloneViewport( viewport.ID );

      viewport.SaveOffsetByCurrentScrollPosition();

      StringCollection err = new StringCollection();
      // When CheckParameters reports problems, the errors are shown and false is returned, so the
      // caller runs CancelUpdateEntities instead of FlushUpdateEntities.
      if ( viewport.CheckParameters( err ) == false )
      {
        ValleLia.Application.Message.Error( err );
        GC.KeepAlive( this );
        return false;
      }

      // Per-entity viewport information is copied only after the check passes and only when a
      // source viewport exists.
      if ( useViewport != null )
        CopyViewportInfoOfEntity( useViewport.ID, viewport.ID );

      CopyViewportChangeSingleDoubleEntity( viewport );

      return true;
    }

    /// <summary>
    /// 選択領域の矩形サイズ、表示方向、表示倍率、表示位置を得る
    /// 対象＝範囲指定内のビューポート最前面のビューポート
    /// </summary>
    void SetSelectViewInfo()
    {
      ///表示条件を得る

      SelectedPoint p1 = selectRangePoint[ 0 ];

      // Exits without touching the panel when no first corner is available.
      if ( p1 == null )
      {
        GC.KeepAlive( this );
        return;
      }

      ValleLia.Drawing.Viewport viewport = p1.Viewport; //最前面の" 変更後" ビューポート

      if ( viewport != null )
      {
        ValleLia.Entities.Drawing.Viewport useViewport =
          FindEntity( viewport.ID ) as ValleLia.Entities.Drawing.Viewport;

        if ( useViewport != null )
        {
          ///ビューがレイアウトに従うときはデフォルト表示を行う

          if ( useViewport.DependOnLayout )
          {
            // A source view that depends on its layout is shown with the default label, which
            // CreateView turns back into an empty name.
            panel.SelectViewName = "(レイアウト名と同じ)";
          }
          else
          {
            panel.SelectViewName = p1.Viewport.Name;
          }

          panel.IsSelectView = true; //既存のビューを表示する

          ///表示範囲の印刷条件を読み込む

          panel.ImportPrintSetting( useViewport.ExportPrintSetting() );

          GC.KeepAlive( this );
        }
      }
    }

    /// <summary>
    /// 新しいビュー名称が選択されたときのチェック
    /// </summary>
    void SetNewViewName()
    {
      // Tries 平面(1), 平面(2) and so on, and stops at the first name no viewport in Viewports uses;
      // with 平面(1) and 平面(2) taken, the proposal is 平面(3).
      int i = 0;
      String name;
      bool exists;

      do
      {
        i = i + 1;
        name = String.Format( "{0}({1})", "平面", ( object )i );

        exists = false;
        foreach ( ValleLia.Drawing.Viewport v in Viewports.Values )
        {
          if ( v.Name == name )
          {
            exists = true;
            break;
          }
        }
      }
      while ( exists );

      panel.NewViewName = name;
      GC.KeepAlive( this );
    }

    /// <summary>
    /// ビューの倍率変更時に共通する処理
    /// </summary>
    void Panel_ScaleChanged( object sender, EventArgs e )
    {
      // A scale change recomputes viewportSize only during placement; during range picking the
      // size is computed when the second corner is accepted.
      if ( SelectItem == selectPoint )
      {
        SetViewportSize();
      }
    }
  }
}
