/*
 * Changes where the lead line attaches to the selected route information texts by letting the user
 * pick a new point. OnInitialize needs a non-empty selection and tracker arguments: args[1] must
 * be "TrackerInfo", there must be at least six entries, args[4] is the drag point and args[5] is
 * the base point. OnStart anchors the point selector on that base point. Every pointer move
 * cancels pending changes and recomputes each text's LeadLineOffset through Modify. Leaving the
 * view discards the preview, and a confirmed point flushes the changes and ends the command.
 */
namespace ValleLia.Commands.Facility
{
    using System.Runtime.InteropServices;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// [コマンドパネル]配線ルート情報記入の指示線接続位置変更
    /// </summary>
    public class RouteInfomationLeadLineOffsetMove : Command
    {
        private SelectEntity selectEntity;
        private DbEntities entities;
        private SelectPoint selectPoint;
        /// <summary>
        /// Parsed from args[5] and used as the rubber-band anchor in OnStart.
        /// </summary>
        private Point basePoint;
        private Point trackerPoint;
        private bool baseAngleMode;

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

            // The argument count is checked before args[1] is read, so short argument lists fail
            // without an index error.
            if (args.Length < 6)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                global::System.GC.KeepAlive(this);
                return false;
            }

            this.baseAngleMode = false;

            // ドラッグ点
            this.trackerPoint = ValleLia.Math.Point.Parse(args[4]);

            // 基点
            this.basePoint = ValleLia.Math.Point.Parse(args[5]);

            this.selectPoint = new SelectPoint();

            // 点指示にボタンを表示する。
            var parameterKey = "Cmd.Facility.RouteInfomationModifyPoint";
            var key = "15";
            // Uses the same parameter key and key value as RouteInfomationModifyPoint, so the
            // point panel shows the same button set.
            this.selectPoint.Panel.SetParameterKey(parameterKey, false, true, 10, 10, key);
            global::System.GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            this.OperationMessage = "変更先の位置を指定します";
            this.selectPoint.SetBasePoint(this.basePoint);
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
            // Cancelling first means each preview starts from the stored texts rather than from
            // the previous move's result.
            this.CancelUpdateEntities();
            this.Modify(this.entities, tempItem);
            this.SetRedrawRubber();
        }

        public override void OnLeavePoint()
        {
            // When the pointer leaves, the preview is dropped but the command stays active.
            this.CancelUpdateEntities();
            this.SetRedrawRubber();
        }

        public override void OnSelectChangedPoint()
        {
            // A confirmed point commits the last preview built by OnMovePoint and ends the
            // command.
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        private void Modify(DbEntities entities, SelectedPoint selectedItem)
        {
            foreach (DbEntity entity in entities.Values)
            {
                RouteInfomationText routeText = entity as RouteInfomationText;

                if (routeText != null)
                {
                    // Texts without lead lines are skipped. Only the first lead line is used, read
                    // at index 0 of both LeadLineEntIDs and ExternalLeadLineEntIDs.
                    if ((routeText.LeadLineEntIDs != null) && (routeText.LeadLineEntIDs.Count >= 1))
                    {
                        {
                            // 基点(リンク要素の表示時における基点位置)
                            Viewport vpt = selectedItem.Viewport;
                            // The base point is computed in the viewport of the pick, so the
                            // offset below is measured from where the linked element is shown.
                            Point basePoint = routeText.GetLinkedBasePoint(vpt, routeText.ExternalLeadLineEntIDs[0], routeText.LeadLineEntIDs[0]);

                            // 指示線が電線の場合
                            ElectricWire wire = null;
                            DbEntity leadLine = this.FindEntity(routeText.ExternalLeadLineEntIDs[0], routeText.LeadLineEntIDs[0]);
                            // Only a non-external lead line whose type is exactly ElectricWire is
                            // relinked after the offset changes.
                            if (leadLine != null && !leadLine.IsExternal && leadLine.GetType() == typeof(ElectricWire))
                            {
                                wire = (ElectricWire)leadLine;
                            }

                            // 指示線の接続位置オフセット
                            routeText.LeadLineOffset = selectedItem.Point - basePoint;
                            // The offset is the pick minus the base; for example, a pick at
                            // (105,20,0) and a base at (100,20,0) give (5,0,0). A zero result is
                            // replaced so the offset is never empty.
                            if (routeText.LeadLineOffset.IsEmpty())
                            {
                                //誤差が大きいので0.01に変更
                                routeText.LeadLineOffset = new Point(0, 0, 0.01);
                            }

                            if (wire != null)
                            {
                                // The wire link is refreshed after the offset is set, so it uses
                                // the new attachment position.
                                routeText.UpdateLink(wire);
                            }

                            // メモリを配置する。
                            routeText.UpdateAlignment();

                            // After alignment, the text is marked for automatic adjustment and its
                            // lead line entities are re-sorted.
                            routeText.AutoAdjustment = true;
                            routeText.SortLeadLineEntity();
                        }
                    }
                }
            }

            global::System.GC.KeepAlive(this);
        }
    }
}
