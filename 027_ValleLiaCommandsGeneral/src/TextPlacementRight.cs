/*
 * Right-aligns the selected texts at one picked point, which, after projection onto each text's
 * line, becomes the text's right end. Texts are picked first, then Enter switches to a single
 * point pick. Each cursor move cancels and reruns TextPlacementRightEntities as a preview until
 * the point is fixed; OnSelectChangedPoint then applies and flushes it. A TextPlacementPanel, held
 * in panel and copied into the context form, can rewrite each text's Placement. Both panels share
 * handlers that copy their state into panel, the one read when placing.
 */
namespace ValleLia.Commands.General;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Windows.Forms;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

public class TextPlacementRight : Command
{
    /// <summary>
    /// Texts picked by the user; cleared after each applied placement.
    /// </summary>
    private SelectEntity selectEntity;                      // 選択要素

    private DbEntities entities;                            // 編集中要素

    /// <summary>
    /// Holds the single placement point; only index 0 is read.
    /// </summary>
    private SelectPoint selectPoint;                        // ポイント選択
    private Point selectedp1;                               // 編集中1点目
    private Point selectedp2;                               // 編集中2点目

    /// <summary>
    /// Master panel. Both handlers copy the sending panel's Type and IsPlacementChange into it, and
    /// TextPlacementRightEntities reads its flags.
    /// </summary>
    private TextPlacementPanel panel;
    /// <summary>
    /// True when SetEnablePanelPlacementType finds a selected Text without HaveLine; applied to
    /// both panels.
    /// </summary>
    private bool enablePanel;

    /// <summary>
    /// 文字右揃え選択時コマンド
    /// </summary>
    /// <param name="selectEntity"></param>
    /// <param name="status"></param>
    public static void OnCommandStatus( SelectEntity selectEntity, CommandStatus status )
    {
        // Enabled with no selection, or when at least one selected entity is Text.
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

        this.selectEntity = selectEntity;

        // The panel starts as Left; SetEnablePanelPlacementType then overwrites its type and
        // enabled state from the preselection.
        this.panel = new TextPlacementPanel(TextPlacementPanel.PlacementType.Left);
        this.panel.PlacementChanged += new EventHandler(OnPlacementChanged);
        this.panel.CheckBoxPlacementChanged += new EventHandler(OnCheckBoxPlacementChanged);
        this.AddPanel(this.panel, 10);

        this.SetEnablePanelPlacementType();

        // ポイント選択
        this.selectPoint = new SelectPoint();
        // Plane drawing mode picks the point in Offset mode; any other mode uses Graphic.
        if ( this.DrawingMode == DrawingMode.Plane )
        {
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Offset;
        }
        else
        {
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
        this.OperationMessage = "右揃えする文字を選択します";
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
            this.selectEntity.Clear();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// モード変更処理
    /// </summary>
    public override void OnModeChanged()
    {
    }

    /// <summary>
    /// コンテキストフォーム表示。<br />
    /// </summary>
    /// <param name="contextForm">コンテキストフォーム</param>
    public override void OnShownContextForm(ContextForm contextForm)
    {
        ContextPanel contextPanel = new ContextPanel();

        // The context form gets a new panel seeded with the master's type, enabled state and
        // checkbox. Its events flow back into the master through the shared handlers.
        TextPlacementPanel panel = new TextPlacementPanel(this.panel.Type);
        panel.EnablePanel(this.enablePanel);
        panel.IsPlacementChange = this.panel.IsPlacementChange;
        panel.PlacementChanged += new EventHandler(OnPlacementChanged);
        panel.CheckBoxPlacementChanged += new EventHandler(OnCheckBoxPlacementChanged);
        contextPanel.AddControl(panel);

        contextForm.Panel = contextPanel;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// エンター処理
    /// </summary>
    public override void OnEnter()
    {
        if ( this.SelectItem == this.selectEntity )
        {
            if ( this.selectEntity.Count > 0 )
            {
                this.OperationMessage = "右揃えした文字を配置する位置を指定します。";
                this.SelectItem = this.selectPoint;
            }
            else
            {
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
            if ( this.FlushCount > 0 )
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }
        else
        {
            // In the point stage, a preselected command ends and sets ReSelectOnEnd. Otherwise the
            // preview is discarded and text picking resumes.
            if ( this.ObjectStart )
            {
                // 述語開始の場合、抜ける
                this.ReSelectOnEnd = true;
                this.CommandEnd();
                return;
            }

            // 用紙を戻す
            this.CancelUpdateEntities();
            // 文字を選択に戻る
            this.OperationMessage = "右揃えする文字を選択します";
            this.SelectItem = this.selectEntity;
        }
    }

    /// <summary>
    /// バック状態処理
    /// </summary>
    /// <param name="status">ステイタスの情報</param>
    public override void OnBackStatus(CommandStatus status)
    {
        status.Enabled = true;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Moves every selected Text so that mousePoint, projected onto its writing line, becomes its
    /// right end. When the panel's checkbox is on, texts without HaveLine first get Placement
    /// LeftBottom, Center or RightTop, according to the panel's choice.
    /// </summary>
    public void TextPlacementRightEntities(DbEntities entities, SelectedPoint mousePoint)
    {
        foreach ( Text entity in this.selectEntity.GetEntities().Values )
        {
            if ( this.panel.IsPlacementChange && !entity.HaveLine )
            {
                if ( this.panel.IsLeftPlacement )
                {
                    entity.Placement = Drawing.Text.Alignment.LeftBottom;
                }
                else if ( this.panel.IsCenterPlacement )
                {
                    entity.Placement = Drawing.Text.Alignment.Center;
                }
                else
                {
                    entity.Placement = Drawing.Text.Alignment.RightTop;
                }
            }

            // XY平面に展開し ベース点と ベ−ス点からアングル線上をZ移動した点を求める
            var mFromPlane = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            var mToPlane = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);

            IDrawingSurface drawingSurface =  entity.OwnerDrawingSurface;
            Point insOffset = entity.Offset;
            // As with the anchor elsewhere, the offset is divided by TransformScale when
            // AutoResizeOfOffset applies and a surface exists. It is added here to form the anchor
            // and subtracted again before BasePoint is written.
            if ( entity.AutoResizeOfOffset && drawingSurface is not null )
            {
                insOffset /= drawingSurface.TransformScale;
            }
            var basePoint = entity.BasePoint + insOffset;
            var basep = basePoint;
            var uVector = entity.Vector;
            var bp0 = basePoint + uVector;

            Point p = mousePoint.Point;

            // len is the text width in drawing units. With StandardScale 0 it is divided by the
            // viewport scale when a viewport exists (e.g. width 20 at scale 0.5 gives 40);
            // otherwise it is multiplied by StandardScale.
            double len = entity.GetTextWidth();
            if ( entity.StandardScale == 0.0 )
            {
                Viewport viewport = mousePoint.Viewport;
                if ( viewport is not null )
                {
                    // 尺が通っているときだけ
                    len /= viewport.Scale;
                }
            }
            else
            {
                len *= entity.StandardScale;
            }

            basep *= mFromPlane;
            bp0 *= mFromPlane;
            p *= mFromPlane;

            // Project the picked point onto the line through the anchor along Vector, so the text
            // only slides along its own line.
            p = Line.ProjectXY(basep, bp0, p);

            // UVECTORの長さ*DISTANCE - UVECTOR/2の長さで調整体を求める
            if ( entity.BaseAlignment is Drawing.Text.Alignment.Center or Drawing.Text.Alignment.Top or Drawing.Text.Alignment.Bottom )
            {
                // From the right end, the anchor is found by stepping back along Vector: half of
                // len for middle alignments, all of len for left alignments, and nothing for right
                // alignments. E.g. with len 40, a Left alignment and the projected point at 100
                // along a unit direction, the anchor lands at 60.
                p -= entity.Vector * mFromPlane * (len * 0.5);
            }
            else if ( entity.BaseAlignment is Drawing.Text.Alignment.Left or Drawing.Text.Alignment.LeftTop or Drawing.Text.Alignment.LeftBottom )
            {
                p -= entity.Vector * mFromPlane * len;
            }

            p *= mToPlane;
            // The offset is subtracted because the computed anchor includes it.
            Point basePointNew = p - insOffset;
            entity.BasePoint = basePointNew;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// ポイント移動状態処理
    /// </summary>
    /// <param name="tempItem">仮のエンティティ</param>
    public override void OnMovePoint(SelectedPoint tempItem)
    {
        // Each cursor move first discards the previous preview. The preview only runs before the
        // point is fixed.
        this.CancelUpdateEntities();

        if ( this.selectPoint.Count == 0 )
        {
            this.TextPlacementRightEntities(this.entities, tempItem);
            this.OperationMessage = "右揃えした文字を配置する位置を指定します。";
        }
        this.Invalidate();
    }

    /// <summary>
    /// ポイント選択解除状態処理
    /// </summary>
    public override void OnLeavePoint()
    {
        this.CancelUpdateEntities();
        this.Invalidate();
    }

    /// <summary>
    /// ポイント変更状態処理
    /// </summary>
    public override void OnSelectChangedPoint()
    {
        // With one point fixed it is applied. The selections are then cleared, edits flushed and
        // text picking resumed, and a preselected command ends.
        if ( this.selectPoint.Count == 1 )
        {
            DbEntities entities = this.entities;
            this.TextPlacementRightEntities(entities, this.selectPoint[0]);
        }
        this.selectPoint.Clear();
        this.selectEntity.Clear();
        this.FlushUpdateEntities();
        this.Invalidate();

        this.OperationMessage = "右揃えする文字を選択します";
        this.SelectItem = this.selectEntity;

        if ( this.ObjectStart )
        {
            this.CommandEnd();
        }
    }

    /// <summary>
    /// エンティティ選択状態処理
    /// </summary>
    /// <param name="entity">エンティティ</param>
    /// <returns>成功の場合は true</returns>
    public override bool OnSelectingEntity(
        DbEntity entity)
    {
        return entity as Text is not null;
    }

    /// <summary>
    /// Refresh the panel's type and enabled state whenever the text selection changes.
    /// </summary>
    public override void OnSelectChangedEntity()
    {
        this.SetEnablePanelPlacementType();
    }

    private void OnPlacementChanged(object sender, EventArgs e)
    {
        // The sender may be the master panel or the context-form copy; its value is copied into
        // the master.
        TextPlacementPanel panel = sender as TextPlacementPanel;
        if ( panel is not null )
        {
            this.panel.Type = panel.Type;
        }
        GC.KeepAlive(this);
    }

    private void OnCheckBoxPlacementChanged(object sender, EventArgs e)
    {
        TextPlacementPanel panel = sender as TextPlacementPanel;
        if ( panel is not null )
        {
            this.panel.IsPlacementChange = panel.IsPlacementChange;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// 配置種別の設定
    /// </summary>
    private void SetEnablePanelPlacementType()
    {
        // 選択された最初の
        TextPlacementPanel.PlacementType type = TextPlacementPanel.PlacementType.Left;
        // The first selected Text without HaveLine enables the panel and sets its type from its
        // Placement: LeftBottom gives Left, Center gives Center, anything else gives Right. With
        // no such text, the panel is disabled and set to Left.
        this.enablePanel = false;

        foreach ( DbEntity dbEntity in this.selectEntity.GetEntities().Values )
        {
            Text entity = dbEntity as Text;
            if ( entity is not null )
            {
                if ( entity.HaveLine is false )
                {
                    this.enablePanel = true;
                    if ( entity.Placement == Drawing.Text.Alignment.LeftBottom )
                    {
                        type = TextPlacementPanel.PlacementType.Left;
                    }
                    else if ( entity.Placement == Drawing.Text.Alignment.Center )
                    {
                        type = TextPlacementPanel.PlacementType.Center;
                    }
                    else
                    {
                        type = TextPlacementPanel.PlacementType.Right;
                    }
                    break;
                }
            }
        }

        this.panel.EnablePanel(this.enablePanel);
        this.panel.Type = type;
        GC.KeepAlive(this);
    }
}
