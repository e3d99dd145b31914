/*
 * Drives a drag on a plane and forwards the plane offsets to every selected entity that implements
 * IModifyRectangleEdge. OnInitialize reads the tracker arguments and creates the plane selector.
 * OnStart binds that selector to the plane through basePoint. Each pointer move replaces the
 * preview, and leaving the plane drops it. A selection applies the selected item again, flushes
 * the change and ends the command.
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
    public class ModifyRectangleEdge : Command
    {
        private SelectVectorOnPlane selectVectorOnPlane;

        private SelectEntity selectEntity;

        private DbEntities entities;

        private string name;

        private Point basePoint;
        private Point normal;
        private Point vector;

        public ModifyRectangleEdge()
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
            // With no selected entities there is nothing to modify, so the command refuses to
            // start.
            if (entities.Count <= 0)
            {
                return false;
            }

            // Expected layout: args[1] is the "TrackerInfo" tag, args[2] the name, and args[3] to
            // args[5] the base point, normal and direction.
            if (args.Length < 6)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                return false;
            }

            selectVectorOnPlane = new SelectVectorOnPlane();
            // Gives the selector panel's angle pitch a parameter key specific to this command,
            // with "X,Y" passed as its second argument.
            selectVectorOnPlane.Panel.SetParameterKeyOfAnglePitch("ModifyRectangleEdge.AnglePitch", "X,Y");
 
            this.name = args[2];

            basePoint = Point.Parse(args[3]);
            normal = Point.Parse(args[4]);
            vector = Point.Parse(args[5]);

            return true;
        }

        #region プリミティブ・ドラッグ操作

        public override void OnStart()
        {
            this.OperationMessage = "変更先の位置を指定します。";
            selectVectorOnPlane.SetPlane(this.DrawingMode, basePoint, normal, vector);
            this.SelectItem = selectVectorOnPlane;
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
            // Enter stays disabled; this command commits only through a selection on the plane.
            status.Enabled = false;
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

        #region SelectPoint移動
        /// <summary>
        ///  移動（移動先の仮表示を行う）
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMoveVectorOnPlane(SelectedVectorOnPlane tempItem)
        {
            // Cancelling before Modify keeps successive moves from accumulating on the entities.
            CancelUpdateEntities();
            this.Modify(tempItem);
            Invalidate();
        }
        /// <summary>
        /// 移動（移動先から外した）
        /// </summary>
        public override void OnLeaveVectorOnPlane()
        {
            CancelUpdateEntities();
            Invalidate();
        }
        /// <summary>
        /// 決定（ユーザが移動先を選択した）
        /// </summary>
        /// <param name="item"></param>
        public override void OnSelectVectorOnPlane(SelectedVectorOnPlane item)
        {
            // The final item is applied again before the flush, so the committed change matches
            // the selected position rather than relying on the last move.
            CancelUpdateEntities();
            this.Modify(item);
            FlushUpdateEntities();
            Invalidate();

            this.CommandEnd();
        }


        #endregion
        /// <summary>
        /// 対象とするエンティティに変更を通知する
        /// </summary>
        /// <param name="selectedItem">ユーザーが選択（移動先を決定）した位置情報を含む選択情報</param>
        private void Modify(SelectedVectorOnPlane selectedItem)
        {
            // XValue and YValue are passed as the selector reports them, without rounding. The
            // entity reads them together with Name.
            ModifyRectangleEdgeArg arg = new ModifyRectangleEdgeArg();
            arg.Name = this.name;
            arg.XValue = selectedItem.XValue;
            arg.YValue = selectedItem.YValue;
            foreach (DbEntity entity in this.entities.Values)
            {
                IModifyRectangleEdge entityEdge = entity as IModifyRectangleEdge;
                if (entityEdge != null)
                {
                    entityEdge.ModifyRectangleEdge(arg);
                }
            }
        }
    }
}
