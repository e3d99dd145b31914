/*
 * Aligns the link points of the selected route information texts to one picked position.
 * OnInitialize fails on an empty selection and stores in ObjectStart whether entities were
 * selected. OnStart offers entity selection. OnEnter gathers the texts and switches to a vector
 * selector anchored on the first text's points. OnMoveVector previews by cancelling pending
 * updates and calling UpdateLinkPoint on each text. OnSelectVector does the same, flushes the
 * result and returns to entity selection, ending the command only when ObjectStart is set. Both
 * OnSelectingEntity and OnCommandStatus accept only texts for which IsLinkedRoute returns true.
 */
namespace ValleLia.Commands.Facility
{
    using System.Runtime.InteropServices;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// [コマンドパネル]ルート情報の文字高さの記入の位置を揃える
    /// </summary>
    public class RouteInfomationJustify : Command
    {
        /// <summary>
        /// 選択アイテム
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// Filled by GetEntities in OnEnter and iterated by OnMoveVector and OnSelectVector, so
        /// those two rely on OnEnter having run first.
        /// </summary>
        private DbEntities entities;
        /// <summary>
        /// Created in OnInitialize; OnEnter gives it its base point and makes it the current
        /// selector.
        /// </summary>
        private SelectVector selectVector;

        /// <summary>
        /// データを初期化します(引数あり)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択要素</param>
        /// <returns>初期化成功ならtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // An empty selection fails initialization, so the command never starts without
            // something selected.
            bool next = selectEntity.Count > 0;
            this.ObjectStart = next;
            if (!next)
            {
                return false;
            }

            this.selectEntity = selectEntity;
            this.selectVector = new SelectVector();
            return true;
        }

        public override void OnStart()
        {
            this.OperationMessage = "位置を揃えるサイズ記入文字を指定します";
            // The first step offers the held selection for picking the texts to align.
            this.SelectItem = this.selectEntity;
        }

        public override void OnEnd()
        {
            // Discards any preview left by OnMoveVector so an aborted command changes nothing.
            this.CancelUpdateEntities();

            // When ObjectStart is false, the held selection is cleared on exit.
            if (!this.ObjectStart)
            {
                this.selectEntity.Clear();
            }

            global::System.GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        public override void OnEnter()
        {
            // With nothing selected, Enter leaves the current selector unchanged.
            if (this.selectEntity.Count > 0)
            {
                this.entities = this.GetEntities(this.selectEntity);

                // 最初に見つかった配線ルート情報の記入の基点と方向を基準とする。
                foreach (DbEntity entity in this.entities.Values)
                {
                    RouteInfomationText routeText = entity as RouteInfomationText;
                    if (routeText != null)
                    {
                        // Only the first RouteInfomationText found sets the anchor. Its BasePoint
                        // is passed as the tracker point and its Vector as the base point.
                        Point basePoint = routeText.Vector;
                        Point trackerPoint = routeText.BasePoint;
                        this.selectVector.SetBasePoint(DrawingMode.Paper, trackerPoint, basePoint);
                        break;
                    }
                }

                this.OperationMessage = "揃える位置を指定します。移動量を数値で指定する場合はリボンの[移動量Ｘ､Ｙ､Ｚ]を入力します";
                this.SelectItem = this.selectVector;
                this.selectVector.Panel.AnglePitch = "180";
                this.selectVector.Panel.LengthPitchModel = 0;
            }

            global::System.GC.KeepAlive(this);
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always disabled because progress comes only from selection events.
            status.Enabled = false;
            global::System.GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // If any change has been flushed, Back undoes it; with nothing flushed, Back ends the
            // command and asks for reselection.
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            // [戻る]ボタンは常に有効
            status.Enabled = true;
            global::System.GC.KeepAlive(this);
        }

        public override void OnMoveVector(SelectedVector tempItem)
        {
            // Each move first drops the previous preview, so UpdateLinkPoint is applied to the
            // original texts rather than stacked on earlier moves.
            this.CancelUpdateEntities();

            foreach (DbEntity entity in this.entities.Values)
            {
                RouteInfomationText routeText = entity as RouteInfomationText;

                if (routeText != null)
                {
                    routeText.UpdateLinkPoint(tempItem.Point);
                }
            }

            global::System.GC.KeepAlive(this);
        }

        public override void OnLeaveVector()
        {
        }

        public override void OnSelectVector(SelectedVector item)
        {
            this.CancelUpdateEntities();

            foreach (DbEntity entity in this.entities.Values)
            {
                RouteInfomationText routeText = entity as RouteInfomationText;

                if (routeText != null)
                {
                    routeText.UpdateLinkPoint(item.Point);
                }
            }

            // Commits the alignment, then clears the selection and returns to entity picking so
            // another group can be aligned.
            this.FlushUpdateEntities();
            this.selectEntity.Clear();
            this.OperationMessage = "位置を揃えるサイズ記入文字を指定します";
            this.SelectItem = this.selectEntity;

            // Only when ObjectStart is set does a committed alignment also end the command.
            if (this.ObjectStart)
            {
                this.CommandEnd();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity entity)
        {
            RouteInfomationText routeText = entity as RouteInfomationText;

            // Only texts that pass IsLinkedRoute can be picked; all other entities are rejected.
            if (routeText != null && routeText.IsLinkedRoute())
            {
                return true;
            }

            global::System.GC.KeepAlive(this);
            return false;
        }

        public override void OnSelectChangedEntity()
        {
        }

        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command is always listed but stays disabled unless at least one selected item is
            // a linked route text. An empty selection therefore leaves it disabled.
            status.Exists = true;
            status.Enabled = false;

            for (int i = 0; i < selectEntity.Count; i++)
            {
                RouteInfomationText routeText = selectEntity[i].Entity as RouteInfomationText;

                if (routeText != null && routeText.IsLinkedRoute())
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 対象となる配線ルートのDbEntitiesを取得する。
        /// </summary>
        /// <param name="selectEntity">選択要素</param>
        /// <returns>配線ルート情報の記入</returns>
        public DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities = new DbEntities();

            // 配線ルート情報の記入
            foreach (var item in selectEntity.Items)
            {
                // Exact type comparison excludes subclasses of RouteInfomationText, unlike the
                // as-casts used elsewhere in this class.
                if (item.Entity.GetType() == typeof(RouteInfomationText))
                {
                    entities.Add(item.Entity);
                }
            }
            global::System.GC.KeepAlive(this);
            return entities;
        }
    }
}
