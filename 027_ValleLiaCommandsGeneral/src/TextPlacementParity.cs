/*
 * Spreads each selected text evenly between two picked points. The command works in two stages,
 * tracked by SelectItem: first the user picks text entities into selectEntity, then Enter switches
 * to selectPoint, where two points define the span. While the second point is being tracked,
 * OnMovePoint discards the previous preview and reruns TextPlacementParityEntities with the
 * cursor. When the second point is fixed, OnSelectChangedPoint applies the layout, flushes the
 * edits and returns to text picking. Back undoes a flushed result, ends the command or drops the
 * picked points, depending on the stage and on whether the command started with a preselection
 * (ObjectStart).
 */
namespace ValleLia.Commands.General;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

public class TextPlacementParity : Command
{
    /// <summary>
    /// Text selection handed in by the caller. It is cleared after each applied layout, and in
    /// OnEnd only when the command did not start with a preselection.
    /// </summary>
    private SelectEntity selectEntity;                      // 選択要素

    private DbEntities entities;                            // 選択文字要素

    /// <summary>
    /// Collects the two span ends: index 0 is the first end and index 1 the second.
    /// TextPlacementParityEntities reads index 0 and OnSelectChangedPoint passes index 1.
    /// </summary>
    private SelectPoint selectPoint;                        // ポイント選択
    private Point selectedp1;                               // 編集中1点目
    private Point selectedp2;                               // 編集中2点目

    /// <summary>
    /// 文字均等割り付け選択時コマンド
    /// </summary>
    /// <param name="selectEntity"></param>
    /// <param name="status"></param>
    public static void OnCommandStatus( SelectEntity selectEntity, CommandStatus status )
    {
        // Enabled when nothing is selected, so texts are picked inside the command, or when at
        // least one selected entity is Text; a selection with no Text disables it.
        status.Enabled = false;
        if ( selectEntity.Count > 0 )
        {
            for ( int i = 0; i < selectEntity.Count; i++ )
            {
                if ( selectEntity[i].Entity is Text )
                {
                    status.Enabled = true;
                    break;
                }
            }
        }
        else
        {
            status.Enabled = true;
        }
    }

    /// <summary>
    /// 処理初期化
    /// </summary>
    /// <param name="cmd">reserve</param>
    /// <param name="args">reserve</param>
    /// <param name="selectEntity">選択エンティティ</param>
    public override bool OnInitialize(
        string[] cmd, string[] args,
        SelectEntity selectEntity)
    {
        // 引数で述語開始する
        this.ObjectStart = ( selectEntity.Count > 0 ? true : false );

        // The same instance is compared against SelectItem in OnEnter, OnEnterStatus and OnBack to
        // tell which stage is active.
        this.selectEntity = selectEntity;

        // ポイント選択
        this.selectPoint = new SelectPoint();
        // Plane drawing mode picks points in Offset mode; every other mode picks them in Graphic
        // mode.
        if ( this.DrawingMode == DrawingMode.Plane )
        {
            // 位置指示
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Offset;
        }
        else
        {
            // 位置指示
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Graphic;
        }


        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// 開始処理。
    /// </summary>
    public override void OnStart()
    {
        this.OperationMessage = "均等割り付けする文字を選択します";
        // Pointing SelectItem at the entity selection puts the command in its text-picking stage.
        this.SelectItem = this.selectEntity;
    }

    /// <summary>
    /// コマンド終了処理。
    /// </summary>
    public override void OnEnd()
    {
        // 非述語開始の場合、選択を解除する。
        if ( !this.ObjectStart )
        {
            // A preselection is left as the caller made it; otherwise whatever was picked inside
            // the command is cleared.
            this.selectEntity.Clear();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// コンテキストフォーム表示。
    /// </summary>
    /// <param name="contextForm">コンテキストフォーム</param>
    public override void OnShownContextForm(ContextForm contextForm)
    {
    }

    /// <summary>
    /// エンター処理
    /// </summary>
    public override void OnEnter()
    {
        // Enter only acts in the text stage: with texts selected it advances to point picking, and
        // with nothing selected it ends the command.
        if ( this.SelectItem == this.selectEntity )
        {
            if ( this.selectEntity.Count > 0 )
            {
                this.OperationMessage = "均等割り付けした文字を配置する位置を指定します。";
                this.SelectItem = this.selectPoint;
            }
            else
            {
                // 非述語開始・述語開始いずれの場合も、抜ける
                this.CommandEnd();
            }
        }
    }

    /// <summary>
    /// エンター状態処理
    /// </summary>
    /// <param name="status">ステイタスの情報</param>
    public override void OnEnterStatus(CommandStatus status)
    {
        // Enter is offered only while texts are being picked; during point picking, the picked
        // points drive the command instead.
        if ( this.SelectItem == this.selectEntity )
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
    /// バック処理
    /// </summary>
    public override void OnBack()
    {
        // 状況に応じて、文字の選択、期待座標に戻る
        // 初回（作図なし）は述語開始・非述語開始の場合も抜ける
        if ( this.SelectItem == this.selectEntity )
        {
            // In the text stage, Back undoes a flushed layout when FlushCount is above zero; with
            // nothing flushed it ends the command.
            if ( this.FlushCount > 0 )
            {
                this.Undo();
            }
            else
            {
                CommandEnd();
            }
        }
        else
        {
            // In the point stage, a preselected command ends and sets ReSelectOnEnd instead of
            // returning to text picking.
            if ( this.ObjectStart )
            {
                // 述語開始の場合、抜ける
                this.ReSelectOnEnd = true;
                this.CommandEnd();
                return;
            }

            // 用紙を戻す
            this.CancelUpdateEntities();
            this.selectPoint.Clear();
            // 文字を選択に戻る
            this.OperationMessage = "均等割り付けする文字を選択します";
            this.SelectItem = this.selectEntity;
        }
    }

    /// <summary>
    /// バック状態処理
    /// </summary>
    /// <param name="status">ステイタスの情報</param>
    public override void OnBackStatus(CommandStatus status)
    {
        // Back is always available; OnBack decides whether it undoes, ends or changes stage.
        status.Enabled = true;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// モード変更処理
    /// </summary>
    public override void OnModeChanged()
    {
        // 修正不要
    }

    /// <summary>
    /// Fits every selected Text between the first picked point (selectPoint[0]) and mousePoint.
    /// Both points are projected onto the text's writing line in the plane of mousePoint, and their
    /// distance becomes the target width. The character spacing, or the font ratio when spacing
    /// would go negative, is fitted to that width. The base point then moves to the first end, the
    /// second end or their midpoint, chosen by the text angle, the side on which the second point
    /// lies and the alignment group.
    /// </summary>
    public void TextPlacementParityEntities(DbEntities entities, SelectedPoint mousePoint)
    {
        foreach ( Text entity in this.selectEntity.GetEntities().Values )
        {
            Point p = new Point();
            // p starts as the first picked point in world coordinates and is converted into plane
            // coordinates below.
            p = selectPoint[0].Point;

            // XY平面に展開し ベース点と ベ−ス点からアングル線上をZ移動した点を求める
            Matrix mFromPlane = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            // mFromPlane (built by Matrix.ToPlane) takes world points into the XY coordinates of
            // the picked plane, where ProjectXY works. mToPlane (built by Matrix.FromPlane) takes
            // the results back before they are written to BasePoint.
            Matrix mToPlane = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            IDrawingSurface drawingSurface =  entity.OwnerDrawingSurface;
            Point insOffset = entity.Offset;
            // When AutoResizeOfOffset is set and the text has a drawing surface, the stored offset
            // is divided by TransformScale; e.g. offset (4,0) at scale 2 gives (2,0). The
            // effective anchor is BasePoint plus this offset, and the same offset is subtracted
            // whenever a new BasePoint is written.
            if ( entity.AutoResizeOfOffset && drawingSurface is not null )
            {
                insOffset /= drawingSurface.TransformScale;
            }
            Point basePoint = entity.BasePoint + insOffset;
            Point uVector = entity.Vector;
            // Lateral text uses the negated YVector instead of Vector as its writing direction.
            if ( entity.Lateral )
            {
                uVector = entity.YVector * -1;
            }
            Point basep = basePoint;
            Point bp0 = basePoint + uVector;
            basep *= mFromPlane;
            bp0 *= mFromPlane;
            p *= mFromPlane;
            // Project the first point onto the line through the current anchor along the writing
            // direction, so the span lies on the text's own line.
            p = ValleLia.Math.Line.ProjectXY(basep, bp0, p);

            double angle = entity.Angle;
            // Lateral text has its angle reduced by 90 before normalising, to match the direction
            // chosen above; e.g. a lateral text at 90 is tested as 0.
            if ( entity.Lateral )
            {
                angle -= 90.0;
            }
            angle = Angle.Revise360(angle);

            Point op = p * mToPlane;
            // op is the projected first point after a round trip through world coordinates, and
            // cursor is one writing-direction step beyond it. Together they give the line onto
            // which the second point is projected.
            Point cursor = p * mToPlane + uVector;
            Point selp = mousePoint.Point;
            op *= mFromPlane;
            cursor *= mFromPlane;
            selp *= mFromPlane;
            
            selp = ValleLia.Math.Line.ProjectXY(op, cursor, selp);

            // width is the span length along the writing line; with op at plane (0,0) and the
            // projected second point at (50,0), width is 50.
            double width = selp.Distance(op);
            Drawing.Text.Alignment alignment = entity.BaseAlignment;
            // For lateral text the alignment is remapped before grouping: LeftTop becomes
            // RightTop, Left becomes Top, Right becomes Bottom and Center stays Center. This
            // decides whether the Right, Left or middle rule applies below.
            if ( entity.Lateral )
            {
                switch ( alignment )
                {
                    case Drawing.Text.Alignment.LeftTop:
                        alignment = Drawing.Text.Alignment.RightTop;
                        break;
                    case Drawing.Text.Alignment.Top:
                        alignment = Drawing.Text.Alignment.Right;
                        break;
                    case Drawing.Text.Alignment.RightTop:
                        alignment = Drawing.Text.Alignment.RightBottom;
                        break;
                    case Drawing.Text.Alignment.Left:
                        alignment = Drawing.Text.Alignment.Top;
                        break;
                    case Drawing.Text.Alignment.Center:
                        alignment = Drawing.Text.Alignment.Center;
                        break;
                    case Drawing.Text.Alignment.Right:
                        alignment = Drawing.Text.Alignment.Bottom;
                        break;
                    case Drawing.Text.Alignment.LeftBottom:
                        alignment = Drawing.Text.Alignment.LeftTop;
                        break;
                    case Drawing.Text.Alignment.Bottom:
                        alignment = Drawing.Text.Alignment.Left;
                        break;
                    case Drawing.Text.Alignment.RightBottom:
                        alignment = Drawing.Text.Alignment.LeftBottom;
                        break;
                    default:
                        break;
                }
            }

            // A span of near-zero length leaves this text untouched and moves on to the next one,
            // e.g. while the cursor still sits on the first point.
            if ( Calc.IsNearZero(width) )
            {
                continue;
            }

            // 調整関数追加して調整する
            double scale = 1.0;
            Viewport viewport = mousePoint.Viewport;
            if ( viewport is not null )
            {
                // The viewport's Scale is used when the point carries a viewport; otherwise scale
                // stays 1.
                scale = viewport.Scale;
            }
            // Fit the character spacing to width. A negative result is clamped to 0, and the font
            // ratio is fitted to width instead.
            entity.SetCharVacancy(width, scale);
            if ( entity.CharVacancy < 0.0 )
            {
                entity.CharVacancy = 0.0;
                entity.SetFontRatio(width, scale);
            }

            // The base point becomes p (first end), selp (second end) or their midpoint, all in
            // plane coordinates until converted back. For angles strictly between 90 and 270, with
            // the second point at larger X, the Right group takes p and the Left group takes selp;
            // e.g. angle 180 with the second point to the right sends a Right-aligned text's base
            // point to the first end.
            if ( angle > 90.0 && angle < 270.0 )
            {
                if ( selp.X > op.X )
                {
                    if (
                        alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if (
                        alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        // The Top, Center and Bottom alignments put the base point halfway between
                        // the two ends. The midpoint is taken in plane coordinates and then
                        // converted back.
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }
                }
                else
                {
                    if ( alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if ( alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }
                }
            }
            else if ( angle > 270.0 || angle < 90.0 )
            {
                // Angles below 90 or above 270 reverse the rule above: e.g. at angle 0 with the
                // second point at larger X, the Right group takes selp and the Left group takes p.
                if ( selp.X > op.X )
                {
                    if ( alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }
                }
                else
                {
                    if ( alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }
                }
            }
            else if ( Calc.IsNearValue(angle, 270.0) )
            {
                // Near 270, and near 90 below, the comparison uses Y instead of X. At 270, a
                // second point with larger Y sends the Right group to p and the Left group to
                // selp.
                if ( selp.Y > op.Y )
                {
                    if ( alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }

                }
                else
                {
                    if ( alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if ( alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }

                }

            }
            else if ( Calc.IsNearValue(angle, 90.0) )
            {
                // Near 90 the Y rule is the reverse of 270: larger Y sends the Right group to selp
                // and the Left group to p.
                if ( selp.Y > op.Y )
                {
                    if ( alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if ( alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( 
                        alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }

                }
                else
                {
                    if ( alignment == Drawing.Text.Alignment.RightTop ||
                        alignment == Drawing.Text.Alignment.Right ||
                        alignment == Drawing.Text.Alignment.RightBottom )
                    {
                        p *= mToPlane;
                        entity.BasePoint = p - insOffset;
                    }
                    else if ( alignment == Drawing.Text.Alignment.LeftTop ||
                        alignment == Drawing.Text.Alignment.Left ||
                        alignment == Drawing.Text.Alignment.LeftBottom )
                    {
                        selp *= mToPlane;
                        entity.BasePoint = selp - insOffset;
                    }
                    else if ( alignment == Drawing.Text.Alignment.Top ||
                        alignment == Drawing.Text.Alignment.Center ||
                        alignment == Drawing.Text.Alignment.Bottom )
                    {
                        Point half = (p + selp) * 0.5;
                        half *= mToPlane;
                        entity.BasePoint = half - insOffset;
                    }

                }

            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// ポイント移動状態処理
    /// </summary>
    /// <param name="tempItem">仮のエンティティ</param>
    public override void OnMovePoint(SelectedPoint tempItem)
    {
        // Before the first point exists, only the prompt changes. Once one point is fixed, each
        // cursor move discards the previous preview and recomputes the layout with the cursor as
        // the second end.
        if ( this.selectPoint.Count == 0 )
        {
            this.OperationMessage = "文字を配置する範囲を２点で指定します。１点目は文字の左端にあたる位置を指定します。";
        }
        else if ( this.selectPoint.Count == 1 )
        {
            this.CancelUpdateEntities();
            this.TextPlacementParityEntities(this.entities, tempItem);
            this.OperationMessage = "２点目は文字の右端にあたる位置を指定します。";
        }
        this.Invalidate();
    }

    /// <summary>
    /// ポイント選択解除状態処理
    /// </summary>
    public override void OnLeavePoint()
    {
        // Leaving the point area drops the preview, so the texts are shown unmodified.
        this.CancelUpdateEntities();
        this.Invalidate();
    }

    /// <summary>
    /// ポイント変更状態処理
    /// </summary>
    public override void OnSelectChangedPoint()
    {
        // Removing the cursor preview first means the final layout is computed from the texts'
        // stored state. A first point on its own changes nothing here.
        this.CancelUpdateEntities();
        // Only the second fixed point commits: selectPoint[1] is applied, both selections are
        // cleared, the edits are flushed and the command returns to text picking.
        if ( this.selectPoint.Count == 2 )
        {
            DbEntities entities = this.entities;
            this.TextPlacementParityEntities(entities, this.selectPoint[1]);
            this.selectPoint.Clear();
            this.selectEntity.Clear();
            this.FlushUpdateEntities();

            this.OperationMessage = "均等割り付けする文字を選択します";
            this.SelectItem = this.selectEntity;

            // A preselected command runs once and ends after its first applied layout.
            if ( this.ObjectStart )
            {
                // 述語開始の場合、抜ける
                this.CommandEnd();
            }
        }
        this.Invalidate();
    }

    /// <summary>
    /// エンティティ選択状態処理
    /// </summary>
    /// <param name="entity">エンティティ</param>
    /// <returns>成功の場合は true</returns>
    public override bool OnSelectingEntity(
        DbEntity entity)
    {
        // Only Text entities can be picked.
        return entity as Text is not null;
    }
}
