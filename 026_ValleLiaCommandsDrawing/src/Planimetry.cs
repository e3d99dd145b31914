/*
 * Implements an interactive area measurement command: the user picks polygon vertices, each
 * flagged as a straight or arc segment, and a closed Bézier rubber outline previews the region as
 * the cursor moves. Enter with three or more vertices computes the area, adds it to the result
 * panel and clears the vertices. When the result panel's text option is on, the command then
 * switches to a second selector that places the area as a text entity, using the text format
 * panel's settings. Two SelectPoint objects share the SelectItem slot, and most event handlers
 * branch on which one is active. The selectArcPoint list is kept aligned index-for-index with the
 * picked vertices, and the enableEntryText flag records whether the latest area may still be
 * written as text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

using ValleLia.Databases;
using SG = SpreadsheetGear;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 面積コマンドクラスです
  /// </summary>
  public partial class Planimetry : Command
  {
    /// <summary>
    /// コントロールパネル
    /// </summary>
    private PlanimetryPanel panel = null;

    /// <summary>
    /// 結果コントロールパネル
    /// </summary>
    private PlanimetryResultPanel resultPanel = null;

    /// <summary>
    /// 文字の書式設定パネル
    /// </summary>
    private PlanimetryTextFormatPanel textFormatPanel = null;

    /// <summary>
    /// 選択点ベース
    /// </summary>
    private SelectPoint selectPoint = null;

    /// <summary>
    /// 結果入力位置
    /// </summary>
    private SelectPoint entryTextPoint = null;

    /// <summary>
    /// 結果入力位置の入力が有効かを表す値
    /// </summary>
    private bool enableEntryText = false;

    /// <summary>
    /// 選択円弧点リスト
    /// </summary>
    private List<bool> selectArcPoint = null;

    /// <summary>
    /// 矢印描画アイテム
    /// </summary>
    private RubberOfPrimitive rubberItem = null;

    /// <summary>
    /// ベジエ矢印
    /// </summary>
    private Primitives.Bezier rubberBezier = null;

    /// <summary>
    /// 文字レイヤ名
    /// </summary>
    private const string LayerInitialKey = "図形\\文字\\";

    /// <summary>
    /// コマンドの初期化を行います
    /// </summary>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // 始点の作成
      this.selectPoint = new SelectPoint();
      this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Other;
      this.selectPoint.HideReviseRubber = true;

      // 始点の製図形状設定
      this.selectPoint.Panel.SetParameterKey("Cmd.Drawing.Measure", true, true, 0.1, 1.0, "15.0");

      // 円弧点リスト作成
      this.selectArcPoint = new List<bool>();

      // 文字入力位置
      this.entryTextPoint = new SelectPoint();
      this.entryTextPoint.SelectMode = SelectPoint.SelectModeFlags.Other;

      // 矢印図形作成
      this.rubberItem = new RubberOfPrimitive();

      Color color = ValleLia.Application.SystemColors.Rubber;
      this.rubberItem.SetFixColor(color);

      // A single closed Bézier with painting disabled is created once and held inside the rubber
      // item; SetRubber only replaces its points, so this object is reused for every preview until
      // the command ends.
      this.rubberBezier = new Primitives.Bezier();
      this.rubberBezier.Paint = ValleLia.Drawing.PaintFlags.Disable;
      this.rubberBezier.Closed = true;
      this.rubberBezier.PenColor = 7;
      this.rubberBezier.PenWidth = 1;
      this.rubberBezier.PenPattern = 1;
      this.rubberItem.Add(this.rubberBezier);

      // Registering the rubber item once lets later code just toggle Visible and call
      // SetRedrawRubber instead of re-adding it.
      this.AddRubberItem(this.rubberItem);

      // コントロールパネル作成
      this.panel = new PlanimetryPanel();
      this.resultPanel = new PlanimetryResultPanel();
      // The text format panel is not passed to AddPanel here, but CreateTextEntity reads its
      // format and the dropper handlers write to it.
      this.textFormatPanel = new PlanimetryTextFormatPanel();

      this.AddPanel(this.panel, 20);
      this.AddPanel(this.resultPanel, 20);

      return true;
    }

    /// <summary>
    /// コマンドの開始を行います
    /// </summary>
    public override void OnStart()
    {
      // 選択アイテムの初期化
      this.ResetSelectItem();

      // イベントの取得
      this.panel.SelectModeChanged += new System.EventHandler(this.SelectModeChanged);
      // Subscriptions happen in OnStart after ResetSelectItem, so the vertex selector is active
      // and the operation message is set before any panel event can arrive.
      this.resultPanel.ResetButtonClick += new EventHandler(this.ResetButtonClick);
    }

    /// <summary>
    /// コマンドの終了を行います
    /// </summary>
    public override void OnEnd()
    {
    }

    /// <summary>
    /// モードの変更が終了した直後に呼び出されます
    /// </summary>
    public override void OnModeChanged()
    {
    }

    /// <summary>
    /// コンテキストメニュー表示直前に呼び出されます
    /// </summary>
    /// <param name="contextForm">コンテキストメニュー</param>
    public override void OnShownContextForm(ContextForm contextForm)
    {
      // A new context panel is built each time the menu opens and is seeded from the live panels,
      // so its line/arc buttons reflect the current ArcPoint setting.
      PlanimetryContextPanel panel = new PlanimetryContextPanel();
      panel.SetPanel(this.panel, this.resultPanel);
      contextForm.Panel = panel;

      if (this.SelectItem == this.selectPoint)
      {
        // Passing null redraws the outline from the fixed vertices only, dropping the
        // cursor-following segment while the menu is open.
        this.SetRubberByPoint(null);
      }
    }

    /// <summary>
    /// Enterを押した時に呼び出されます。
    /// </summary>
    public override void OnEnter()
    {
      // Enter behaves as "measure" when vertices exist and as "finish command" when none exist.
      // During text placement it does nothing; OnEnterStatus disables it there.
      if (this.SelectItem == this.selectPoint)
      {
        if (this.selectPoint.Count > 0)
        {
          // Fewer than three vertices cannot enclose an area, so with one or two vertices Enter is
          // ignored, matching the disabled state set in OnEnterStatus.
          if (this.selectPoint.Count >= 3)
          {
            // 選択した点で面積を求めて登録
            bool entryTextMode = this.SetAreaByPoint();

            // リセット
            this.selectPoint.Clear();
            // Both lists are cleared together to keep the per-vertex arc flags aligned with the
            // now-empty vertex list.
            this.selectArcPoint.Clear();

            this.SetRubberByPoint(null);

            // 書式設定モードの場合
            if (entryTextMode && this.resultPanel.EntryText)
            {
              // Text placement starts only if SetAreaByPoint actually added an area (it returns
              // false for a self-crossing boundary) and the result panel's text option is checked.
              this.SelectItem = this.entryTextPoint;
            }

            this.UpdateOperationMessage();
          }
        }
        else
        {
          // コマンド終了
          this.CommandEnd();
        }
      }
      else if (this.SelectItem == this.entryTextPoint)
      {
      }
    }

    /// <summary>
    /// Enterによって遷移する前に呼び出されます
    /// </summary>
    /// <param name="status">コマンドステータス</param>
    public override void OnEnterStatus(CommandStatus status)
    {
      // Mirrors OnEnter: enabled with zero vertices (ends the command) or three or more
      // (measures), disabled with one or two, and always disabled during text placement.
      if (this.SelectItem == this.selectPoint)
      {
        if (this.selectPoint.Count > 0)
        {
          if (this.selectPoint.Count >= 3)
          {
            status.Enabled = true;
          }
          else
          {
            status.Enabled = false;
          }
        }
        else
        {
          status.Enabled = true;
        }
      }
      else if (this.SelectItem == this.entryTextPoint)
      {
        status.Enabled = false;
      }
    }

    /// <summary>
    /// BackSpaceを押した時に呼び出されます
    /// </summary>
    public override void OnBack()
    {
      // With vertices being picked, BackSpace unwinds results in reverse order: first the written
      // text of the last area, then the last area row, then earlier flushed entities, and finally
      // the command itself.
      if (this.SelectItem == this.selectPoint)
      {
        if (this.resultPanel.AreaCount > 0)
        {
          // 結果一覧から削除
          if (this.resultPanel.GetEntryTailArea())
          {
            // The tail area stays in the list, but its written flag is cleared. A second BackSpace
            // then reaches RemoveTailArea and removes the row.
            this.resultPanel.SetEntryTailArea(false);

            // 記入した文字を取り消す
            if (this.FlushCount > 0)
            {
              this.Undo();
            }
          }
          else
          {
            // Removes the last area row when its text was never written, so nothing needs to be
            // undone in the drawing.
            this.resultPanel.RemoveTailArea();
          }
        }
        else
        {
          if (this.FlushCount > 0)
          {
            this.Undo();
          }
          else
          {
            // Nothing is left to undo or remove, so BackSpace ends the command.
            this.CommandEnd();
          }
        }
      }
      else if (this.SelectItem == this.entryTextPoint)
      {
        // Leaving text placement discards the preview text entity. The area stays in the result
        // panel, and vertex selection restarts from empty.
        this.CancelUpdateEntities();

        // リセット
        this.ResetSelectItem();
      }
    }

    /// <summary>
    /// Backによって遷移する前に呼び出されます
    /// </summary>
    /// <param name="status">コマンドステータス</param>
    public override void OnBackStatus(CommandStatus status)
    {
      // BackSpace is allowed in every state because OnBack always has a step to take, ending the
      // command as the last one.
      status.Enabled = true;
    }

    /// <summary>
    /// 要素を選択する確認を行います
    /// </summary>
    /// <param name="entity">要素</param>
    /// <returns>
    /// 処理を成功した場合はtrueを返し、
    /// 失敗した場合はfalseを返します
    /// </returns>
    public override bool OnSelectingEntity(DbEntity entity)
    {
      return true;
    }

    /// <summary>
    /// 選択中の要素が始めて変更された直後に呼び出されます
    /// </summary>
    public override void OnSelectChangedEntity()
    {
      // 確定時にエンティティを登録しない
      this.enableEntryText = false;
    }

    /// <summary>
    /// 座標を移動した時に呼び出されます
    /// </summary>
    /// <param name="tempItem">仮アイテム</param>
    public override void OnMovePoint(SelectedPoint tempItem)
    {
      if (this.SelectItem == this.selectPoint)
      {
        // 矢印の作成
        this.SetRubberByPoint(tempItem);
      }
      else if (this.SelectItem == this.entryTextPoint)
      {
        // Each move first cancels the previous preview text, so only one text entity follows the
        // cursor at a time.
        this.CancelUpdateEntities();

        // 文字入力
        this.CreateTextEntity(tempItem);
      }
    }

    /// <summary>
    /// 角度点で座標を選択する確認を行います
    /// </summary>
    /// <param name="tempItem">仮座標アイテム</param>
    /// <returns>
    /// 処理を成功した場合はtrueを返し、
    /// 失敗した場合はfalseを返します
    /// </returns>
    public override bool OnSelectingPoint(SelectedPoint tempItem)
    {
      // 文字入力
      if (this.SelectItem == this.entryTextPoint)
      {
        // During text placement, a point is rejected when CheckLayerIDAndFloor reports a non-zero
        // result for the text layer key. Vertex picking is not checked.
        if (base.CheckLayerIDAndFloor(LayerInitialKey) != 0)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// 座標から離れた時に呼び出されます
    /// </summary>
    public override void OnLeavePoint()
    {
      if (this.SelectItem == this.selectPoint)
      {
        this.SetRubberByPoint(null);
      }
      else if (this.SelectItem == this.entryTextPoint)
      {
        this.CancelUpdateEntities();
      }
    }

    /// <summary>
    /// 選択中の座標が変更された直後に呼び出されます
    /// </summary>
    public override void OnSelectChangedPoint()
    {
      // After a vertex is fixed, the base point moves to the newest vertex so the next pick is
      // made relative to it. The first pick uses SetBasePoint with no argument.
      if (this.SelectItem == this.selectPoint)
      {
        // 始点か次の点を作成
        if (this.selectPoint.Count == 0)
        {
          // 始点作成
          this.selectPoint.SetBasePoint();
        }
        else
        {
          // 次の点作成
          int lastIndex = this.selectPoint.Count - 1;
          // Taking the last vertex makes relative input chain from the most recent point rather
          // than from the start point.
          Math.Point lastPoint = this.selectPoint[lastIndex].Point;

          this.selectPoint.SetBasePoint(lastPoint);
        }

        // 確定時にエンティティを登録しない
        this.enableEntryText = false;

        // 円弧と直線の指定情報の調整
        if (this.selectArcPoint.Count > this.selectPoint.Count)
        {
          // 始点と次の点の円弧情報だけ保持する
          int index = this.selectArcPoint.Count - this.selectPoint.Count;
          // Trims surplus flags, for example after vertices were removed: with 3 vertices and 5
          // flags, index is 2, and RemoveRange(3, 2) leaves flags 0 to 2.
          this.selectArcPoint.RemoveRange(this.selectPoint.Count, index);
        }
        else if (this.selectArcPoint.Count < this.selectPoint.Count)
        {
          // 前の点の円弧情報を利用する
          do
          {
            // Pads with the panel's current line/arc choice; for example, 3 vertices and 1 flag
            // adds ArcPoint twice so each vertex has a flag.
            this.selectArcPoint.Add(this.panel.ArcPoint);
          }
          while (this.selectArcPoint.Count < this.selectPoint.Count);
        }

        // 矢印の作成
        this.SetRubberByPoint(null);
      }
      else if (this.SelectItem == this.entryTextPoint)
      {
        if (this.entryTextPoint.Count > 0)
        {
          // The preview is cancelled and recreated at the fixed point, then flushed. This makes
          // the text a committed change that counts toward FlushCount, so OnBack can undo it.
          this.CancelUpdateEntities();

          // 文字入力
          this.CreateTextEntity(this.entryTextPoint[0]);

          this.FlushUpdateEntities();

          // 選択点から文字入力モードに変更された場合
          this.resultPanel.SetEntryTailArea(true);

          // 確定時にエンティティを登録しない
          this.enableEntryText = false;

          // リセット
          this.ResetSelectItem();
        }
      }
    }

    /// <summary>
    /// エンティティをスポイトで取り込む確認を行います
    /// </summary>
    /// <param name="key">エンティティを取り込むキー</param>
    /// <param name="entity">エンティティ</param>
    /// <returns>処理を成功した場合はtrueを返します</returns>
    public override bool OnSpuitingEntity(string key, DbEntity entity)
    {
      // 文字属性を含んでいるかどうか
      return (entity is Entities.General.Text || entity as Entities.Facility.RouteInfomationText != null);
    }

    /// <summary>
    /// エンティティをスポイトで取り込んだ直後に呼び出されます
    /// </summary>
    /// <param name="entity">取込みエンティティ</param>
    public override void OnSpuitedEntity(string key, DbEntity entity)
    {
      // Only the "TextSetting" key started by TextSpuitButtonClick is handled; OnSpuitingEntity
      // has already limited picks to the two text entity types.
      if (key == "TextSetting")
      {
        // 文字属性をフォームに反映
        Entities.General.Text text = entity as Entities.General.Text;

        if (text != null)
        {
          // 書式設定を反映する
          TextFormatSetting format = this.textFormatPanel.Format;

          format.FamilyName = text.FontName;
          format.TextSize = text.Size;
          format.Magnification = text.FontRatio;
          format.Bold = text.Bold;
          format.Italic = text.Italic;
          format.Space = text.CharVacancy;
          format.LineSpace = text.LineVacancy;
          format.LeftRightMargin = text.HorizontalMargin;
          format.TopBottomMargin = text.VerticalMargin;
          this.textFormatPanel.Format = format;

          // 縮尺無視
          this.textFormatPanel.Background = text.Background;
          // Billboard is checked when the sampled text is drawn as Paper type; CreateTextEntity
          // maps it back the same way.
          this.textFormatPanel.Billboard = text.TextType == Primitives.Text.DrawingType.Paper;
          this.textFormatPanel.StandardScale = text.StandardScale;

          this.textFormatPanel.BaseAlignment = text.BaseAlignment;
          this.textFormatPanel.Decoration = (ValleLia.Drawing.Text.DecorationType)text.Decoration;
          this.textFormatPanel.DecorationSize = text.DecorationSize;
        }
        else
        {
          // Route information text supplies the same format fields, except that Billboard is left
          // as it was.
          Entities.Facility.RouteInfomationText routeText = entity as Entities.Facility.RouteInfomationText;

          if (routeText != null)
          {
            // 書式設定を反映する
            TextFormatSetting format = this.textFormatPanel.Format;

            format.FamilyName = routeText.FontName;
            format.TextSize = routeText.Size;
            format.Magnification = routeText.FontRatio;
            format.Bold = routeText.Bold;
            format.Italic = routeText.Italic;
            format.Space = routeText.CharVacancy;
            format.LineSpace = routeText.LineVacancy;
            format.LeftRightMargin = routeText.HorizontalMargin;
            format.TopBottomMargin = routeText.VerticalMargin;
            this.textFormatPanel.Format = format;

            // 縮尺無視
            this.textFormatPanel.Background = routeText.Background;
            this.textFormatPanel.StandardScale = routeText.StandardScale;

            this.textFormatPanel.BaseAlignment = routeText.BaseAlignment;
            this.textFormatPanel.Decoration = (ValleLia.Drawing.Text.DecorationType)routeText.Decoration;
            this.textFormatPanel.DecorationSize = routeText.DecorationSize;
          }
        }

        // Clears the dropper toggle once a sample has been taken, whichever text type it came
        // from.
        this.textFormatPanel.TextSpuitChecked = false;
      }
    }

    /// <summary>
    /// スポイトが中止された時に呼び出されます
    /// </summary>
    /// <param name="key">エンティティを取り込むキー</param>
    public override void OnCancelSpuitEntity(string key)
    {
      if (key == "TextSetting")
      {
        this.textFormatPanel.TextSpuitChecked = false;
      }
    }

    /// <summary>
    /// Changing the selection mode on the control panel discards any partly picked vertices and
    /// returns to vertex selection.
    /// </summary>
    public void SelectModeChanged(object sender, EventArgs e)
    {
      this.ResetSelectItem();
    }

    public void ResetButtonClick(object sender, EventArgs e)
    {
      // 確定時にエンティティを登録しない
      this.enableEntryText = false;

      // リセット
      this.ResetSelectItem();
    }

    /// <summary>
    /// Turning the option off during text placement drops the preview text and returns to vertex
    /// picking. Turning it on switches to placement only if an area was just computed
    /// (enableEntryText) and no new vertex has been picked since.
    /// </summary>
    public void EntryTextCheckedChanged(object sender, EventArgs e)
    {
      // 面積文字入力のチェックが外された場合
      if (this.resultPanel.EntryText == false)
      {
        // 書式設定モード時
        if (this.SelectItem == this.entryTextPoint)
        {
          this.CancelUpdateEntities();

          // リセット
          this.ResetSelectItem();
        }
      }
      else
      {
        // 確定時にエンティティを登録する場合
        if (this.enableEntryText)
        {
          // 最初の選択中の場合
          if (this.SelectItem == this.selectPoint && this.selectPoint.Count == 0)
          {
            // Lets the user write the most recent area after the fact, as long as the outline for
            // the next area has not been started.
            this.SelectItem = this.entryTextPoint;
            this.UpdateOperationMessage();
          }
        }
      }
    }

    /// <summary>
    /// 文字属性を見本を指して取り出す時に呼び出されます
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">引数</param>
    public void TextSpuitButtonClick(object sender, EventArgs e)
    {
      // The button toggles: a second click while this same dropper is active cancels it; otherwise
      // it starts the dropper and shows the toggle as pressed.
      string key = "TextSetting";

      if (this.IsSpuiting() && key == this.GetSpuitKey())
      {
        this.CancelSpuit();

        this.textFormatPanel.TextSpuitChecked = false;
      }
      else
      {
        this.StartSpuit(key, "書式を参照する文字を選択します", "Dropper");
        this.textFormatPanel.TextSpuitChecked = true;
      }
    }

    /// <summary>
    /// 選択アイテムを初期化する
    /// </summary>
    private void ResetSelectItem()
    {
      // All three selection lists are emptied together so vertices, arc flags and text position
      // cannot go out of step; the rubber is hidden without a redraw call.
      this.selectPoint.Clear();
      this.entryTextPoint.Clear();
      this.selectArcPoint.Clear();
      this.SelectItem = this.selectPoint;

      // 矢印図形を非表示にする
      this.rubberItem.Visible = false;

      this.UpdateOperationMessage();
    }

    /// <summary>
    /// 座標から面積を求める
    /// </summary>
    /// <returns>座標から面積を求めた場合はtrue</returns>
    private bool SetAreaByPoint()
    {
      // 選択点群を取得
      Math.PointArray points = this.selectPoint.GetPoints();

      // ビューポートで選択した点を座標変換する
      if (this.selectPoint[0].Viewport != null)
      {
        // Vertices picked through a viewport are taken into paper coordinates, so the crossing
        // test runs in the same space used by SetArea for the area.
        Math.Matrix matrix = this.selectPoint[0].Viewport.ToPaperMatrix;
        points.Rotate(matrix);
      }

      // Near-duplicate points are removed before the crossing test. This prevents repeated clicks
      // on one spot from being taken as a crossing boundary.
      points.RemoveNearPointXY(true);

      // A self-crossing boundary shows an error and returns false, so no area row is added and
      // OnEnter will not enter text placement. The vertices are still cleared by the caller.
      if (points.IsCrossAreaXY() == true)
      {
        ValleLia.Application.MessageBox.ShowError("指定された領域の境界線が交差しています。\n境界線が交差している領域の面積を測定することはできません。", this.Name);
        return false;
      }

      // 円弧描画指定点リスト作成
      List<bool> arcPoints = this.selectArcPoint;

      // 面積を記入
      this.SetArea(this.selectPoint[0].Viewport, this.selectPoint.GetPoints(), arcPoints);

      // SetArea receives a fresh GetPoints result and the viewport, and performs its own
      // paper-space transform rather than reusing the array checked above.
      return true;
    }

    /// <summary>
    /// 引数の面積情報を求める
    /// </summary>
    /// <param name="viewport">ビューポート</param>
    /// <param name="points">点群</param>
    /// <param name="arcPoint">円弧描画座標リスト</param>
    private void SetArea(Viewport viewport, Math.PointArray points, List<bool> arcPoint)
    {
      // The rotation is applied to editPoints, the result of Clone, not to the array passed in.
      Math.PointArray editPoints = points.Clone();

      // ビューポートで選択した点を座標変換する
      if (viewport != null)
      {
        Math.Matrix matrix = viewport.ToPaperMatrix;
        editPoints.Rotate(matrix);
      }

      // 異常が発生した場合の面積は0で問題ない。
      double area = editPoints.AreaXY(arcPoint) / 1000000;

      // The area uses the arc flags, so arc segments count too. The raw value is divided by
      // 1,000,000: a 2000 by 3000 rectangle gives 6,000,000 and is listed as 6.
      this.resultPanel.AddArea(area);

      // 確定時にエンティティを登録する
      this.enableEntryText = true;
    }

    /// <summary>
    /// Places the last area's text (as the result panel shows it) at the point, on the text
    /// layer, in the text format panel's format. It stays an update entity until the command
    /// flushes or cancels it.
    /// </summary>
    /// <param name="tempItem">文字の位置</param>
    private void CreateTextEntity(SelectedPoint tempItem)
    {
      // Nothing is created without a position or without text for the tail area, for example when
      // the result list is empty.
      string areaText = this.resultPanel.GetTextTailArea();
      if (tempItem == null || string.IsNullOrEmpty(areaText))
      {
        return;
      }

      // Pen color, width and pattern come from the design panel, while the font and layout
      // settings come from the text format panel.
      Entities.General.Text text = (Entities.General.Text)this.CreateEntity(typeof(Entities.General.Text));
      text.SetCommonMode(tempItem.Layout, tempItem.Viewport, this.DesignPanel.ModelMode, tempItem.BaseFloor);
      text.LayerID = this.GetLayerID();
      text.PenColor = this.DesignPanel.Color;
      text.PenWidth = this.DesignPanel.Width;
      text.PenPattern = this.DesignPanel.Pattern;

      TextFormatSetting format = this.textFormatPanel.Format;
      text.FontName = format.FamilyName;
      text.Size = format.TextSize;
      text.FontRatio = format.Magnification;
      text.Bold = format.Bold;
      text.Italic = format.Italic;
      text.CharVacancy = format.Space;
      text.LineVacancy = format.LineSpace;
      text.HorizontalMargin = format.LeftRightMargin;
      text.VerticalMargin = format.TopBottomMargin;
      text.Background = this.textFormatPanel.Background;
      // The Billboard check box maps to Paper type and its absence to Plane, the reverse of the
      // mapping used when sampling with the dropper.
      text.TextType = this.textFormatPanel.Billboard ? Primitives.Text.DrawingType.Paper : Primitives.Text.DrawingType.Plane;
      text.StandardScale = this.textFormatPanel.StandardScale;
      text.BaseAlignment = this.textFormatPanel.BaseAlignment;
      text.Decoration = (Primitives.Text.DecorationType)this.textFormatPanel.Decoration;
      text.DecorationSize = this.textFormatPanel.DecorationSize;

      text.BasePoint = tempItem.Point;
      // The string is the tail area as formatted by the result panel, so the written text matches
      // the row shown there.
      text.StringFormat = areaText;
    }

    /// <summary>
    /// 選択点から次の矢印を作成する
    /// </summary>
    /// <param name="tempItem">仮アイテム</param>
    private void SetRubberByPoint(SelectedPoint tempItem)
    {
      // 選択中の場合
      if (this.selectPoint.Count == 0)
      {
        // 可視化中の場合
        if (this.rubberItem.Visible)
        {
          // 矢印図形を非表示にする
          this.rubberItem.Visible = false;
          // Redraw is requested only when the outline was visible, so repeated calls with no
          // vertices do not trigger redraws.
          this.SetRedrawRubber();
        }
      }
      else
      {
        // 次の点を作成
        Math.PointArray points = this.selectPoint.GetPoints();

        // 円弧描画指定点リスト作成
        List<bool> arcPoints = new List<bool>();
        // A copy is used so the tentative cursor segment's flag is never stored in selectArcPoint.
        arcPoints.AddRange(this.selectArcPoint);

        if (tempItem != null)
        {
          points.Add(tempItem.Point);
          // The cursor point becomes a temporary last vertex with the panel's current line/arc
          // choice, so the preview closes back to the first vertex through it.
          arcPoints.Add(this.panel.ArcPoint);
        }

        // The first vertex's viewport is used for the whole outline, as SetArea does.
        this.SetRubber(this.selectPoint[0].Viewport, points, arcPoints);
      }
    }

    /// <summary>
    /// 面積情報から矢印を作成する
    /// </summary>
    /// <param name="viewport">ビューポート</param>
    /// <param name="points">点群</param>
    /// <param name="arcPoint">円弧描画座標リスト</param>
    private void SetRubber(Viewport viewport, Math.PointArray points, List<bool> arcPoint)
    {
      Math.PointArray editPoints = points.Clone();

      if (viewport != null)
      {
        Math.Matrix matrix = viewport.ToPaperMatrix;
        editPoints.Rotate(matrix);
      }

      // The outline is built in paper space by AreaXYToBezier from the same flags used for AreaXY,
      // so the preview curve follows the measured boundary.
      Math.PointArray bezierPoints = editPoints.AreaXYToBezier(arcPoint);

      if (viewport != null)
      {
        // The Bézier points are returned to model space, where the rubber item is drawn.
        Math.Matrix matrix = viewport.ToModelMatrix;
        bezierPoints.Rotate(matrix);
      }

      // 点群設定
      this.rubberBezier.Points.Copy(bezierPoints);
      // The outline is shown again here because ResetSelectItem and the zero-vertex branch hide
      // it.
      this.rubberItem.Visible = true;

      this.SetRedrawRubber();
    }

    /// <summary>
    /// オペレーションメッセージを更新する
    /// </summary>
    private void UpdateOperationMessage()
    {
      // The prompt follows the active selector: vertex picking or text placement.
      if (this.SelectItem == this.selectPoint)
      {
        this.OperationMessage = "面積を測定する領域の頂点を指定します。";
      }
      else if (this.SelectItem == this.entryTextPoint)
      {
        this.OperationMessage = "面積を記入する位置を指定します。";
      }
    }
  }
}
