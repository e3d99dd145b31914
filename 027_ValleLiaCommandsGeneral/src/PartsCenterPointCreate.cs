/*
 * Places parts centre point entities one at a time. A single pending entity, held in the entity
 * field, follows the cursor through OnMovePoint, and a click commits it in OnSelectChangedPoint.
 * After each commit the field and the point selection are cleared, so the next move creates a
 * fresh entity and points can be placed repeatedly until Enter or Back ends the command. Leaving
 * the view or changing mode cancels the pending entity.
 */
using System;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.General {
    /// <summary>
    /// パーツ中心点作図コマンド
    /// </summary>
    public class PartsCenterPointCreate : Command {
        /// <summary>
        /// 点選択
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 中心点
        /// </summary>
        private PartsCenterPoint entity;

        /// <summary>
        /// 中心点作図コマンド
        /// </summary>
        public PartsCenterPointCreate() {
        }

        /// <summary>
        /// 初期化
        /// 作図開始時、パネルを設定する
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <returns>初期化できた場合はtrue、其れ以外はfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            selectEntity.Clear();
            this.AddLayerPanel(LayerPanelValueType.StructureCreate, "図形");
            this.AddDesignPanel(DesignPanelValueType.BasicCreate, true, true, true, false, true);
            // The design panel starts from these fixed pen values, and CreatePoint copies them
            // onto every entity.
            this.DesignPanel.Color = 240;
            this.DesignPanel.Width = 7;
            this.DesignPanel.Pattern = 0;
            this.selectPoint = new SelectPoint() { SelectMode = SelectPoint.SelectModeFlags.TempPoint };
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 開始した時の挙動
        /// </summary>
        public override void OnStart() {
            this.OperationMessage = "パーツの基準点となる位置を指定します";
            this.SelectItem = this.selectPoint;
        }

        /// <summary>
        /// 終了時の挙動
        /// </summary>
        public override void OnEnd() {
            // Clears any point still selected when the command ends.
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モード変更時の挙動
        /// </summary>
        public override void OnModeChanged() {
            this.selectPoint.Clear();
            if (this.entity != null) {
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 確定時の挙動
        /// </summary>
        public override void OnEnter() {
            this.CommandEnd();
        }

        /// <summary>
        /// 確定ステータス
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnEnterStatus(CommandStatus status) {
            // Enter is available only while no point is pending in the selection; each commit
            // clears the selection, so it is normally enabled.
            status.Enabled = this.selectPoint.Count == 0;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一回戻る処理
        /// </summary>
        public override void OnBack() {
            // Back first drops the reference to any pending entity. It then undoes the last
            // committed point if one exists (FlushCount above zero), or otherwise ends the
            // command.
            this.entity = null;
            if (this.FlushCount > 0) {
                this.Undo();
                this.entity = null;
            } else {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// 一回戻るステータス
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnBackStatus(CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ポイント表示時
        /// </summary>
        /// <param name="tempItem">テンポラリポイント</param>
        public override void OnMovePoint(SelectedPoint tempItem) {
            // Each move updates the same pending entity instead of creating a new one, then
            // redraws.
            this.CreatePoint(tempItem);
            this.Invalidate();
        }

        /// <summary>
        /// 表示を抜けた時
        /// </summary>
        public override void OnLeavePoint() {
            // Cancels only when a preview exists, so leaving with nothing pending does nothing.
            if (this.entity != null) {
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 点が選択変更された時
        /// </summary>
        public override void OnSelectChangedPoint() {
            // The picked point updates the pending entity, which is committed if present and
            // cancelled otherwise. Clearing the entity and the selection afterwards starts the
            // next placement from scratch.
            if (this.selectPoint.Count >= 1) {
                this.CreatePoint(this.selectPoint[0]);
                if (this.CheckEntity()) {
                    this.FlushUpdateEntities();
                } else {
                    this.CancelUpdateEntities();
                }
                this.Invalidate();
                this.entity = null;
                this.selectPoint.Clear();
            } else {
                // A selection that has become empty discards any pending preview.
                if (this.entity != null) {
                    this.CancelUpdateEntities();
                    this.entity = null;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// ポイントの作成
        /// </summary>
        /// <param name="p1">点</param>
        private void CreatePoint(SelectedPoint p1) {
            // The entity is created on first use and reused afterwards. Each call reapplies
            // layout, viewport, layer and pen settings from the panels, so a panel change shows on
            // the next move.
            if (this.entity == null) {
                this.entity = (PartsCenterPoint)this.CreateEntity(typeof(PartsCenterPoint));
            }
            var viewport = p1.Viewport;
            var layout = p1.Layout;
            this.entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
            this.entity.LayerID = this.GetLayerID();
            this.entity.PenColor = this.DesignPanel.Color;
            this.entity.PenWidth = this.DesignPanel.Width;
            this.entity.PenPattern = this.DesignPanel.Pattern;
            // The location is set last, from the point passed in by the caller.
            this.entity.Location = p1.Point;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティが作成されているかチェック
        /// </summary>
        /// <returns>作成されていればtrue、他はfalse</returns>
        private bool CheckEntity() {
            return this.entity != null;
        }
    }
}
