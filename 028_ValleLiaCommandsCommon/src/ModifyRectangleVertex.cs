/*
 * Previews and commits a displacement vector on every selected entity that implements
 * IModifyRectangleVertex. The displacement comes either from a freely picked point or from a drag
 * along a fixed direction. A panel flag, IsOnVector, chooses between the axis selector and the
 * point selector, and a static field carries that flag from one run of the command to the next.
 * Moves replace the preview, leaving a selector drops it, and a selection commits the last preview
 * and ends the command. The context form offers a check box bound to the same flag.
 */
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using System;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Commands.Common
{
    public class ModifyRectangleVertex : Command
    {
        private SelectVectorOnAxis selectVectorOnAxis;
        private SelectPoint selectPoint;

        private SelectEntity selectEntity;

        private DbEntities entities;

        private string name;

        private Point basePoint;
        private Point vector;

        private ModifyRectangleVertexPanel panel;

        private double baseValue;

        public ModifyRectangleVertex()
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
            if (entities.Count <= 0)
            {
                return false;
            }

            // Expected layout: args[1] is the "TrackerInfo" tag, args[2] the name, args[3] the
            // base point, args[4] the direction, and an optional args[5] starting value that
            // defaults to 0.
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
            baseValue = 0.0;
            if (args.Length >= 6)
            {
                baseValue = StringConvert.ToDouble(args[5]);
            }

            this.panel = new ModifyRectangleVertexPanel();
            // The panel starts from the flag saved by the previous run's OnEnd. The field is
            // static, so every instance shares it.
            this.panel.IsOnVector = StaticIsOnVector;
            this.AddPanel(this.panel, 20);

            this.selectVectorOnAxis = new SelectVectorOnAxis();
            this.selectPoint = new SelectPoint();
            // The point selector uses the same basePoint that Modify subtracts from the picked
            // point.
            this.selectPoint.SetBasePoint(basePoint);
            this.panel.OnIsVectorChanged += new EventHandler(OnIsVectorChanged);

            return true;
        }

        #region プリミティブ・ドラッグ操作

        public override void OnStart()
        {
            this.OperationMessage = "変更先の位置を指定します";
            // The axis selector is always configured, so a later switch through OnIsVectorChanged
            // can use it right away.
            selectVectorOnAxis.SetAxis(this.DrawingMode, basePoint, vector);
            if (this.panel.IsOnVector == true)
            {
                this.SelectItem = selectVectorOnAxis;
            }
            else
            {
                this.SelectItem = selectPoint;
            }
        }
        public override void OnEnd()
        {
            // Saves the current mode so the next run of the command starts in it.
            StaticIsOnVector = this.panel.IsOnVector;
        }

        /// <summary>
        /// ENTERが押された
        /// </summary>
        public override void OnEnter()
        {
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter stays disabled; commits come only from a selection.
            status.Enabled = false;
        }

        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel panel = new ContextPanel();

            // The check box starts from the panel flag, and ClickContextMenuItem writes its state
            // back.
            panel.AddCheckBox("縦横比を維持して変形", "ChangeBasePoint", this.panel.IsOnVector, new EventHandler(ClickContextMenuItem));
            contextForm.Panel = panel;
        }

        #endregion

        #region SelectVectorOnAxis移動

        /// <summary>
        ///  移動（移動先の仮表示を行う）
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            CancelUpdateEntities();
            this.Modify(entities, tempItem);
            // SetRedrawRubber follows each preview change so the rubber-band display is redrawn.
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
            this.FlushUpdateEntities();
            this.CommandEnd();
        }
        #endregion

        #region SelectPoint移動

        /// <summary>
        ///  移動（移動先の仮表示を行う）
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            CancelUpdateEntities();
            this.Modify(entities, tempItem);
            SetRedrawRubber();
        }
        /// <summary>
        /// 移動（移動先から外した）
        /// </summary>
        public override void OnLeavePoint()
        {
            CancelUpdateEntities();
            SetRedrawRubber();
        }
        /// <summary>
        /// 決定（ユーザが移動先を選択した）
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            this.FlushUpdateEntities();
            this.CommandEnd();
        }
        #endregion


        /// <summary>
        /// 対象とするエンティティに変更を通知する
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="selectedItem">ユーザーが選択（移動先を決定）した位置情報を含む選択情報</param>
        private void Modify(DbEntities entities, SelectedPoint selectedItem)
        {
            ModifyRectangleVertexArg arg = new ModifyRectangleVertexArg();
            arg.Name = this.name;
            // The displacement runs from basePoint to the picked point. For example, base (10,0,0)
            // and pick (13,4,0) give (3,4,0).
            arg.Vector = selectedItem.Point - this.basePoint;

            foreach (DbEntity entity in entities.Values)
            {
                IModifyRectangleVertex entityWall = entity as IModifyRectangleVertex;
                if (entityWall != null)
                {
                    entityWall.ModifyRectangleVertex(arg);
                }
            }
        }
        private void Modify(DbEntities entities, SelectedVectorOnAxis selectedItem)
        {
            ModifyRectangleVertexArg arg = new ModifyRectangleVertexArg();
            arg.Name = this.name;
            {
                // The axis value is offset by baseValue before it scales the direction. For
                // example, vector (0,1,0), baseValue 2 and Value 5 give (0,7,0).
                Point iPoint = this.vector * (selectedItem.Value + this.baseValue);
                arg.Vector = iPoint;
            }

            foreach (DbEntity entity in entities.Values)
            {
                IModifyRectangleVertex entityWall = entity as IModifyRectangleVertex;
                if (entityWall != null)
                {
                    entityWall.ModifyRectangleVertex(arg);
                }
            }
        }

        private void ClickContextMenuItem(object sender, EventArgs e)
        {
            CheckBox check = sender as CheckBox;
            if (check != null)
            {
                // Senders that are not a CheckBox are ignored.
                this.panel.IsOnVector = check.Checked;
            }
        }

        /// <summary>
        /// パネルのマウス移動で変更されるコントロールが変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIsVectorChanged(object sender, EventArgs e)
        {
            // Makes the active selector match the flag, then calls RepeatTemp.
            if (this.panel.IsOnVector)
            {
                this.SelectItem = selectVectorOnAxis;
            }
            else
            {
                this.SelectItem = selectPoint;
            }
            RepeatTemp();
        }

        /// <summary>
        /// Shared by all instances and kept for the life of the process; it starts as false, so the
        /// point selector is used first.
        /// </summary>
        private static bool StaticIsOnVector=false;

    }
}
