/*
 * Moves a named point of the selected route information texts by the offset between the picked
 * point and the drag start, with a panel checkbox that controls the text frame (HaveLine).
 * OnInitialize needs at least seven arguments: args[1] must be "TrackerInfo", args[4] is the name,
 * args[5] is the base point and args[6] is the drag point. It builds the point selector and panel
 * and sets the checkbox from the texts' HaveLine states, using Indeterminate when they differ. It
 * also disables or removes the panel for some kinds of text. Every pointer move cancels pending
 * changes, reapplies Modify and keeps a copy of the last point so a checkbox change can replay the
 * preview; confirming flushes and ends.
 */
namespace ValleLia.Commands.Facility
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// [コマンドパネル]RouteInfomationModifyPoint: ルート情報の文字高さの記入の基点移動
    /// </summary>
    public class RouteInfomationModifyPoint : Command
    {
        /// <summary>
        /// 修正文字列
        /// </summary>
        private string name;

        /// <summary>
        /// 基点
        /// </summary>
        private Point basePoint;

        /// <summary>
        /// ドラッグ位置
        /// </summary>
        private Point trackerPoint;

        /// <summary>
        /// 選択点
        /// </summary>
        private SelectEntity selectEntity;

        private DbEntities entities;
        private SelectPoint selectPoint;
        /// <summary>
        /// Copy of the latest hover point, or null after the pointer leaves; CheckedChanged replays
        /// the preview from it.
        /// </summary>
        private SelectedPoint tempSelectedPoint;
        /// <summary>
        /// Its Enabled flag decides whether OnShownContextForm offers a copy of this panel.
        /// </summary>
        private RouteInfomationModifyPointPanel panel;
        private ContextPanel contectPanel;

        /// <summary>
        /// データを初期化します
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択要素</param>
        /// <returns>初期化成功ならtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            this.entities = selectEntity.GetEntities();

            if (this.entities.Count <= 0)
            {
                global::System.GC.KeepAlive(this);
                return false;
            }

            // The count is checked before args[1] is read, so short argument lists fail without an
            // index error.
            if (args.Length < 7)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                global::System.GC.KeepAlive(this);
                return false;
            }

            this.name = args[4];

            // 基点
            this.basePoint = ValleLia.Math.Point.Parse(args[5]);

            // ドラッグ点
            this.trackerPoint = ValleLia.Math.Point.Parse(args[6]);

            this.selectPoint = new SelectPoint();

            // 点指示にボタンを表示する。
            var parameterKey = "Cmd.Facility.RouteInfomationModifyPoint";
            var key = "15";
            this.selectPoint.Panel.SetParameterKey(parameterKey, false, true, 10, 10, key);

            // 戻る、決定
            this.panel = new RouteInfomationModifyPointPanel();
            // The panel is added before the loop below, which may disable or remove it again.
            this.AddPanel(this.panel, 10);

            this.panel.CheckBoxChanged += this.CheckedChanged;
            var first = true;
            foreach (var entity in this.entities.Values)
            {
                var routeText = entity as RouteInfomationText;

                if (routeText != null)
                {
                    // Blink partition and circuit number texts disable the panel and remove it
                    // from the command.
                    if (routeText.IsBlinkPartitionText() || routeText.IsCircuitNumberText())
                    {
                        this.panel.Enabled = false;
                        this.RemovePanel(this.panel);
                    }

                    // The first text sets the checkbox, and any later text with a different state
                    // turns it Indeterminate. For example, Checked followed by Unchecked gives
                    // Indeterminate, which then stays Indeterminate.
                    CheckState state = routeText.HaveLine ? CheckState.Checked : CheckState.Unchecked;
                    if (first)
                    {
                        this.panel.CreateLine = state;
                        first = false;
                    }
                    else
                    {
                        // 対象が複数の場合、枠線の有無が異なるか
                        if (this.panel.CreateLine != state)
                        {
                            // チェックの状態を中間にする。
                            this.panel.CreateLine = CheckState.Indeterminate;
                        }
                    }

                    // 配管ルート情報記入処理の引き出し線オフセット変更の対象にする。
                    if (routeText.HaveLine && routeText.LeadLineEntIDs != null)
                    {
                        // A framed text with more than one lead line whose first lead can be
                        // route-linked disables the panel, but the panel is not removed.
                        if ((routeText.LeadLineEntIDs.Count > 1) && routeText.ExternalLeadLineEntIDs != null && routeText.ExternalLeadLineEntIDs.Count > 0 && routeText.CanRouteLink(routeText.ExternalLeadLineEntIDs[0], routeText.LeadLineEntIDs[0]))
                        {
                            this.panel.Enabled = false;
                        }
                    }
                }

                // A BlinkPartitionText removes the panel and forces the checkbox to Unchecked.
                if (entity is BlinkPartitionText)
                {
                    this.panel.Enabled = false;
                    this.RemovePanel(this.panel);
                    this.panel.CreateLine = CheckState.Unchecked;
                }
            }

            global::System.GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            this.OperationMessage = "変更先の位置を指定します";
            // Checked anchors the rubber band at the base point; Unchecked and Indeterminate
            // anchor it at the drag point.
            if (this.panel.CreateLine == CheckState.Checked)
            {
                this.selectPoint.SetBasePoint(this.basePoint);
            }
            else
            {
                this.selectPoint.SetBasePoint(this.trackerPoint);
            }

            this.SelectItem = this.selectPoint;
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
            global::System.GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            global::System.GC.KeepAlive(this);
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            this.CancelUpdateEntities();
            this.Modify(this.entities, tempItem);

            if (this.tempSelectedPoint == null)
            {
                this.tempSelectedPoint = new SelectedPoint();
            }

            // The copy lets CheckedChanged rebuild the preview after the pointer has stopped
            // moving.
            this.tempSelectedPoint.Copy(tempItem);
            this.SetRedrawRubber();
        }

        public override void OnLeavePoint()
        {
            this.CancelUpdateEntities();
            this.tempSelectedPoint = null;
            this.SetRedrawRubber();
        }

        public override void OnSelectChangedPoint()
        {
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets a fresh panel initialized from this one, but only while this
            // panel is enabled.
            if (this.panel.Enabled)
            {
                var contextPanel = new RouteInfomationModifyPointPanel();
                contextPanel.InitContextPanel(this.panel);
                contextForm.Panel = contextPanel;
            }

            global::System.GC.KeepAlive(this);
        }

        private void Modify(DbEntities entities, SelectedPoint selectedItem)
        {
            ModifyPointArg args = new ModifyPointArg();
            args.Name = this.name;
            foreach (var entity in entities.Values)
            {
                // The move vector is the pick minus the drag start; for example, (30,12,0) minus
                // (20,10,0) gives (10,2,0).
                args.Vector = selectedItem.Point - this.trackerPoint;

                // 引き出し線の境界を作成しない場合、変更によって基点位置と選択状態が変わるため、基点移動を水平に制約する。
                if (this.panel.CreateLine == CheckState.Unchecked)
                {
                    // With Unchecked, the vector is transformed into view space, its Z is zeroed
                    // and it is transformed back. Without a viewport, the vector is left
                    // unconstrained.
                    Viewport vpt = selectedItem.Viewport;
                    if (vpt != null)
                    {
                        var mt = vpt.TransformMatrix;
                        args.Vector *= mt;
                        args.Vector.Z = 0;

                        var imt = selectedItem.Viewport.TransformReverseMatrix;
                        args.Vector *= imt;
                    }
                }

                var routeText = entity as RouteInfomationText;
                if (routeText != null)
                {
                    // Unchecked removes the frame before the move and Checked adds it after;
                    // Indeterminate leaves HaveLine as it is.
                    if (routeText.HaveLine && this.panel.CreateLine == CheckState.Unchecked)
                    {
                        // 一度枠線をなしにする。
                        routeText.SetHaveLine(false, false);
                    }

                    // 移動
                    routeText.ModifyPoint(args);

                    if (!routeText.HaveLine && this.panel.CreateLine == CheckState.Checked)
                    {
                        // 元々枠線がなかったが、引き出し線を生成なので、もう一度あります。
                        routeText.SetHaveLine(true, false);
                    }

                    // Runs for each text after the move and any frame change.
                    routeText.AfterModifyPoint();
                }
            }

            global::System.GC.KeepAlive(this);
        }

        private void CheckedChanged(object obj, EventArgs e)
        {
            // The anchor follows the checkbox exactly as it does in OnStart.
            if (this.panel.CreateLine == CheckState.Checked)
            {
                this.selectPoint.SetBasePoint(this.basePoint);
            }
            else
            {
                this.selectPoint.SetBasePoint(this.trackerPoint);
            }

            // 3状態を入れたので2状態に戻す。
            if (this.SelectItem != null)
            {
                this.panel.DisableThreeStateCheck();
            }

            // If the pointer is still over the view, the preview is rebuilt with the new checkbox
            // state and the view is redrawn.
            if (this.tempSelectedPoint != null)
            {
                this.CancelUpdateEntities();
                this.Modify(this.entities, this.tempSelectedPoint);
                this.Invalidate();
            }
        }
    }
}
