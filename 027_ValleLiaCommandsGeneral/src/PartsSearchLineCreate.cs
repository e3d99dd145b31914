/*
 * Draws line segments from picked points. The first pick stores a start point in basePoint, mouse
 * moves preview a line from it through SetEntity, and the next pick validates and flushes that
 * line. In continuous mode each end point becomes the next start point, and previous start points
 * are pushed onto onBackArgList, so Back can undo segments one at a time and return to the earlier
 * start. The flags setBasePoint and setTwoPoint record whether a start point is held and whether
 * the last pick committed a segment; OnEnter, OnBack and their status methods read them to choose
 * between ending a chain, undoing and ending the command. The point selector is cleared after
 * every pick, so the drawing state lives in these fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.General;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace  ValleLia.Commands.General
{
    /// <summary>
    /// 線作成
    /// </summary>	
    public class PartsSearchLineCreate : Command
    {
        /// <summary>
        /// 線エンティティ
        /// </summary>
        private PartsSearchLine entity = null;
        /// <summary>
        /// 選択ポイント
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// コマンドコントロールパネル
        /// </summary>
        private LineCreatePanel panel;

        /// <summary>
        /// 基準点保存用
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// 基準点有効判定用
        /// </summary>
        private bool setBasePoint;
        /// <summary>
        /// 連続コマンド入力用
        /// </summary>
        private bool setTwoPoint;
        /// <summary>
        /// Back処理結果保存用リスト
        /// </summary>
        private List<OnBackArg> onBackArgList;


        /// <summary>
        /// 線エンティティを作成する
        /// </summary>
        /// <param name="point">オペレーションポイント</param>
        private void SetEntity(SelectedPoint point)
        {
            // A null point leaves the preview untouched; otherwise the line runs from the stored
            // basePoint to the given point, reusing the entity created on the first call.
            if (point != null)
            {
                if (this.entity == null)
                {
                    this.entity = base.CreateEntity(typeof(PartsSearchLine)) as PartsSearchLine;
                }
                Viewport viewport = point.Viewport;
                Layout layout = point.Layout;
                this.entity.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode);
                this.entity.StartPoint = this.basePoint;
                this.entity.EndPoint = point.Point;
                this.entity.LayerID = base.GetLayerID();
                this.entity.PenColor = base.DesignPanel.Color;
                this.entity.PenWidth = base.DesignPanel.Width;
                this.entity.PenPattern = base.DesignPanel.Pattern;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 操作メッセージをコマンドに応じて設定する
        /// </summary>
        private void SetOperationMessage()
        {
            if (this.setBasePoint)
            {
                base.OperationMessage = "線の終点を指定します";
            }
            else
            {
                base.OperationMessage = "線の始点を指定します";
            }
        }
        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="cmd">コマンド文字列配列</param>
        /// <param name="args">引数文字列配列</param>
        /// <param name="selectEntity">選択エンティティクラス</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 選択素材保持クラスの初期化。線作成ではエンティティを使用しないが、選択済みエンティティが存在する場合の誤動作を防ぐために初期化を行う。
            selectEntity.Clear();
            // レイヤパネル追加
            this.AddLayerPanel(LayerPanelValueType.Active, "図形");
            // 設計パネル追加
            this.AddDesignPanel(DesignPanelValueType.Active, true, true, true, false, true);
            // 作成コントロールパネルを追加
            this.panel = new LineCreatePanel();
            this.AddPanel(this.panel, 20);

            this.selectPoint = new SelectPoint();
            this.onBackArgList = new List<OnBackArg>();
            return true;
        }
        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        public override void OnStart()
        {
            // Point picking is active from the start, and the prompt asks for the start point
            // because setBasePoint is still false.
            base.SelectItem = this.selectPoint;
            this.SetOperationMessage();
        }
        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }


        /// <summary>
        /// マウスが描画モードを切替えた際の処理
        /// </summary>
        public override void OnModeChanged()
        {
            // A mode change drops the held start point and any preview, so the next click starts a
            // new line.
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.setBasePoint = false;
            if (this.entity != null)
            {
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }
        /// <summary>
        /// エンターキーが入力された際の処理
        /// </summary>
        public override void OnEnter()
        {
            // In continuous mode with a start point held, Enter ends the current chain: the
            // preview is cancelled and picking starts over while the command stays active; with no
            // start point held, Enter ends the command.
            if (this.panel.Continuous)
            {
                if (this.setBasePoint == true)
                {
                    base.CancelUpdateEntities();
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.entity = null;
                    this.SetOperationMessage();
                }
                else
                {
                    base.CommandEnd();
                }
            }
            else
            {
                // In single mode Enter ends the command only when no start point is held; in the
                // middle of a line it only resets the flags below.
                if (this.setBasePoint == false)
                {
                    base.CommandEnd();
                }
            }
            // After any Enter, the Back history and both flags are reset, so Back can no longer
            // step into the finished chain.
            this.onBackArgList.Clear();
            this.setTwoPoint = false;
            this.setBasePoint = false;
        }
        /// <summary>
        /// エンターキーが入力された際の処理
        /// </summary>
        /// <param name="status">コマンド状態クラス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // In continuous mode Enter is disabled while a start point is held and no segment has
            // been committed yet; in single mode it is disabled whenever a start point is held.
            if (this.panel.Continuous)
            {
                if (this.setBasePoint == true && this.onBackArgList.Count < 1)
                {
                    status.Enabled = false;
                }
                else
                {
                    status.Enabled = true;
                }
            }
            else
            {
                if (this.setBasePoint == true)
                {
                    status.Enabled = false;
                }
                else
                {
                    status.Enabled = true;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// バック操作時の処理
        /// </summary>
        public override void OnBack()
        {
            // When a start point is held, Back first cancels the preview and clears the selector's
            // base point.
            if (this.setBasePoint)
            {
                base.CancelUpdateEntities();
                this.selectPoint.Clear();
                this.selectPoint.SetBasePoint();
                this.entity = null;
                this.SetOperationMessage();
            }
            // With history present, Back pops the last start point, undoes the segment it began
            // and makes that point the start again. Example: picks A then B commit A–B and push A;
            // Back cancels the preview from B, undoes A–B and restores A, and the now empty
            // history clears setTwoPoint.
            if (this.onBackArgList.Count > 0)
            {
                int count = this.onBackArgList.Count - 1;
                OnBackArg arg = this.onBackArgList[count];
                int index = this.onBackArgList.Count - 1;
                this.onBackArgList.RemoveAt(index);
                if (base.FlushCount > 0)
                {
                    base.Undo();
                }

                this.basePoint = arg.point;
                this.selectPoint.SetBasePoint(this.basePoint);
                this.SetOperationMessage();

                if (this.onBackArgList.Count == 0)
                {
                    this.setTwoPoint = false;
                }
            }
            else
            {
                // Without history, Back undoes a flushed line, or ends the command when nothing is
                // flushed, if no start point was held or a continuous segment was just committed;
                // otherwise it only discards the start point.
                if ((this.setBasePoint == false) || (this.panel.Continuous == true && this.setTwoPoint == true))
                {
                    if (base.FlushCount > 0)
                    {
                        base.Undo();
                        this.entity = null;
                    }
                    else
                    {
                        base.CommandEnd();
                    }
                }
                this.setBasePoint = false;
                this.setTwoPoint = false;
            }
        }
        /// <summary>
        /// バック操作時の処理
        /// </summary>
        /// <param name="status">コマンド状態クラス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 右クリックメニューを作成する際の処理
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // コントロールパネルを作成
            LineCreatePanel panel = new LineCreatePanel();
            // 現在のコントロールパネルから状態を初期化
            panel.InitContextPanel(this.panel);
            // フォームにパネルを追加
            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets a context menu item act like the Enter key.
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        /// <summary>
        /// 仮の位置が移動した際の処理
        /// </summary>
        /// <param name="tempItem">仮選択ポイント</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The preview starts only once a start point is held; the view is redrawn on every
            // move.
            if (this.setBasePoint)
            {
                this.SetEntity(tempItem);
            }
            base.Invalidate();
        }
        /// <summary>
        /// 仮の位置が移動停止時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
            if (entity != null)
            {
                base.CancelUpdateEntities();
                entity = null;
                base.Invalidate();
            }
        }
        /// <summary>
        /// 選択位置に変更があった際の処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // setTwoPoint is cleared first and is set again only when this pick commits a
            // continuous segment.
            this.setTwoPoint = false;
            if (this.setBasePoint)
            {
                // The newest point closes the line from basePoint; the line is flushed if
                // CheckParameters passes, otherwise its errors are shown and it is cancelled.
                if (this.selectPoint.Count > 0)
                {
                    int index = this.selectPoint.Count - 1;
                    this.SetEntity(this.selectPoint[index]);
                    StringCollection err = new StringCollection();
                    if (this.entity.CheckParameters(err))
                    {
                        base.FlushUpdateEntities();
                        if (this.panel.Continuous)
                        {
                            // The segment's start point is saved so that Back can return to it.
                            this.onBackArgList.Add(new OnBackArg(this.basePoint));
                            this.setTwoPoint = true;
                        }
                    }
                    else
                    {
                        Message.Error(err);
                        base.CancelUpdateEntities();
                    }

                }
                else
                {
                    // With no points held, any preview is discarded.
                    if (this.entity != null)
                    {
                        base.CancelUpdateEntities();
                    }
                }
            }
            // The field is cleared in every case, so the next move creates a new preview.
            entity = null;
            if (this.panel.Continuous)
            {
                if (this.selectPoint.Count > 0)
                {
                    // In continuous mode the last pick becomes the new start; setTwoPoint survives
                    // only if a start was already held, so the first click of a chain never counts
                    // as a committed segment.
                    this.setTwoPoint = this.setBasePoint && this.setTwoPoint;
                    this.setBasePoint = true;
                    int index = this.selectPoint.Count - 1;
                    this.basePoint = this.selectPoint[index].Point;
                    this.selectPoint.SetBasePoint(this.basePoint);
                }
                else if (this.selectPoint.Count == 0)
                {
                    // An empty selection ends the chain, and the next click is treated as a first
                    // start point.
                    this.setTwoPoint = false;
                    this.setBasePoint = false;
                    this.selectPoint.SetBasePoint();
                }
                if (this.selectPoint.Count > 1)
                {
                    int index = this.selectPoint.Count - 2;
                    this.selectPoint.Items.RemoveAt(index);
                }
            }
            else if (this.selectPoint.Count == 1 && this.setBasePoint == false)
            {
                // In single mode the first pick becomes the start point.
                this.setBasePoint = true;
                this.basePoint = this.selectPoint[0].Point;
                this.selectPoint.SetBasePoint(this.basePoint);
            }
            else
            {
                // The second pick finished the line, so the start point is dropped and the next
                // click begins a new line.
                setBasePoint = false;
                this.selectPoint.SetBasePoint();
                this.selectPoint.Clear();
            }
            // Points are not accumulated here; the start point is kept in basePoint and in the
            // selector's base point.
            this.selectPoint.Clear();
            base.Invalidate();
            this.SetOperationMessage();
        }
    }
}
