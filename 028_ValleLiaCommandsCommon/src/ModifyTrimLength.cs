/*
 * Drives a drag along one axis and passes the axis value to every selected entity that implements
 * IModifyTrimLength. OnInitialize reads the name, base point and direction from the tracker
 * arguments. OnStart binds the axis selector to them. Moves replace the preview, leaving the axis
 * drops it, and a selection commits the last preview and ends the command. Enter does nothing.
 */
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    public class ModifyTrimLength: Command
    {
        private SelectVectorOnAxis selectVectorOnAxis;

        private SelectEntity selectEntity;

        private DbEntities entities;

        private string name;

        private Point basePoint;
        private Point vector;

        public ModifyTrimLength()
            : base()
        {
        }

        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;

            entities = selectEntity.GetEntities();
            // With no selected entities there is nothing to modify, so initialization fails.
            if (entities.Count <= 0)
            {
                return false;
            }

            // Expected layout: args[1] is the "TrackerInfo" tag, args[2] the name, args[3] the
            // base point and args[4] the direction.
            if (args.Length < 5)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                return false;
            }

            this.name = args[2];

            basePoint = Point.Parse(args[3]);
            vector = Point.Parse(args[4]);

            this.selectVectorOnAxis = new SelectVectorOnAxis();

            return true;
        }

        #region プリミティブ・ドラッグ操作

        public override void OnStart()
        {
            this.OperationMessage = "変更先の位置を指定します";
            selectVectorOnAxis.SetAxis(this.DrawingMode, basePoint, vector);
            this.SelectItem = selectVectorOnAxis;
        }
        public override void OnEnd()
        {
        }

        /// <summary>
        /// ENTERが押された
        /// </summary>
        public override void OnEnter()
        {
        }
        public override void OnEnterStatus(CommandStatus status)
        {
        }

        public override void OnBack()
        {
            // Back sets ReSelectOnEnd and ends the command without calling FlushUpdateEntities.
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        #endregion

        #region SelectVectorOnAxis移動
        /// <summary>
        ///  移動（移動先の仮表示を行う）
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // Cancelling before Modify makes each move replace the previous preview instead of
            // adding to it.
            CancelUpdateEntities();
            this.Modify(entities, tempItem);
            SetRedrawRubber();
        }
        /// <summary>
        /// 移動（移動先から外した）
        /// </summary>
        public override void OnLeaveVectorOnAxis()
        {
            CancelUpdateEntities();
            SetRedrawRubber();
        }
        /// <summary>
        /// 決定（ユーザが移動先を選択した）
        /// </summary>
        /// <param name="item"></param>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            // Commits whatever the last move previewed; the selected item is not applied again.
            this.FlushUpdateEntities();
            this.CommandEnd();
        }
        #endregion

        /// <summary>
        /// 対象とするエンティティに変更を通知する
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="selectedItem">ユーザーが選択（移動先を決定）した位置情報を含む選択情報</param>
        private void Modify(DbEntities entities, SelectedVectorOnAxis selectedItem)
        {
            ModifyTrimLengthArg arg = new ModifyTrimLengthArg();
            arg.Name = this.name;
            // The axis value is passed as reported, neither rounded nor made absolute, so its sign
            // reaches the entity.
            arg.Value = selectedItem.Value;

            foreach (DbEntity entity in entities.Values)
            {
                // Entities that do not implement IModifyTrimLength are skipped; each of the others
                // receives the same arg object.
                IModifyTrimLength entityWall = entity as IModifyTrimLength;
                if (entityWall != null)
                {
                    entityWall.ModifyTrimLength(arg);
                }
            }
        }
    }
}
