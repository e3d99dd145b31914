/*
 * Lets the user tilt the selected entities by dragging along an axis, and previews the result as
 * they drag. OnInitialize keeps the selection and reads the tilt name, base point and direction
 * from the arguments. OnStart sets up the axis pick. Each move cancels the pending update, applies
 * the new value to every entity that implements IModifyTilt, and redraws the rubber band. Picking
 * a point commits the pending update and ends the command.
 */
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 傾きを修正するコマンド
    /// </summary>
    public class ModifyTilt : Command
    {
        SelectVectorOnAxis selectVectorOnAxis = null;
        SelectEntity selectEntity = null;
        DbEntities entities = null;

        string name = null;
        Point basePoint = default;
        Point vector = default;
        double baseValue = 0.0;
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ModifyTilt()
            : base()
        {
        }

        /// <summary>
        /// Commandの前に呼ばれ、選択された状態を取得する 
        /// </summary>
        /// <param name="selectEntity">選択されたエンティティ</param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The entity collection is taken once here and reused by every preview and by the
            // final commit. An empty selection makes initialization fail before any argument is
            // read.
            this.selectEntity = selectEntity;
            entities = selectEntity.GetEntities();
            if(entities.Count <= 0)
                return false;

            // The arguments need at least five entries, and index 1 must be "TrackerInfo". Index 2
            // is the tilt name that goes into every ModifyTiltArg. Indexes 3 and 4 are parsed as
            // the axis base point and its direction.
            if (args.Length < 5)
                return false;
            if (args[1] != "TrackerInfo")
                return false;
            name = args[2];
            this.basePoint = ValleLia.Math.Point.Parse(args[3]);
            this.vector = ValleLia.Math.Point.Parse(args[4]);
            baseValue = 0;

            selectVectorOnAxis = new SelectVectorOnAxis();
            return true;
        }

        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            OperationMessage = "Specify position of movement of ruled line";
            // The pick is limited to the axis through the parsed base point along the parsed
            // vector.
            selectVectorOnAxis.SetAxis(DrawingMode, basePoint, vector);
            SelectItem = selectVectorOnAxis;
        }

        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {

        }

        /// <summary>
        /// コンテキストメニューがエンターを実行された
        /// </summary>
        public override void OnEnter()
        {
        }

        /// <summary>
        /// エンターを実行できるか
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter stays disabled, so the command ends only by picking on the axis or by going
            // back.
            status.Enabled = false;
        }

        /// <summary>
        /// 前のコマンドに戻る
        /// </summary>
        public override void OnBack()
        {
            // The flag is set before CommandEnd so that ending the command restores the selection.
            ReSelectOnEnd = true;
            CommandEnd();

        }

        /// <summary>
        /// 前のコマンドに戻る可能性があるか
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// 方向軸上のベクトルを移動する
        /// </summary>
        /// <param name="tempItem">一時選択された状態</param>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // The pending update from the last move is cancelled before the new value is applied.
            CancelUpdateEntities();
            Modify(entities, tempItem);
            SetRedrawRubber();
        }

        /// <summary>
        /// 方向軸上のベクトルを離れる
        /// </summary>
        public override void OnLeaveVectorOnAxis()
        {
            // Leaving the axis cancels the pending preview, so nothing changed stays on screen.
            CancelUpdateEntities();
            SetRedrawRubber();
        }

        /// <summary>
        /// 方向軸上のベクトルを選択する
        /// </summary>
        /// <param name="item">選択されたアイテム</param>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            // The update from the last move is committed before the command ends.
            FlushUpdateEntities();
            CommandEnd();
        }

        /// <summary>
        /// 指定されたエンティティの傾きを修正する
        /// </summary>
        /// <param name="entities">修正対象エンティティ</param>
        /// <param name="distance">修正量</param>
        private void Modify(DbEntities entities, double distance)
        {
            var arg = new ModifyTiltArg();
            arg.Name = name;
            arg.Value = distance;

            foreach (var entity in entities.Values)
            {
                if (entity is IModifyTilt target)
                {
                    target.ModifyTilt(arg);
                }
            }
        }


        private void Modify( DbEntities entities, SelectedVectorOnAxis selectedItem) 
        {
            var arg = new ModifyTiltArg();
            arg.Name = name;
            // baseValue is set to 0 in OnInitialize, so a picked value of 2.5 gives arg.Value 2.5.
            arg.Value = selectedItem.Value + baseValue;

            foreach (var entity in entities.Values)
            {
                // Entities that do not implement IModifyTilt are skipped without any error.
                if (entity is IModifyTilt target)
                {
                    target.ModifyTilt(arg);
                }
            }
        }
    }
}
