/*
 * Lets the user drag the selected entities to a position on a plane, previewing the change on each
 * pointer move and committing it when the position is picked. OnInitialize reads the parameter
 * name, base point, plane normal, in-plane vector and an optional flag from the tracker arguments.
 * OnStart then sets up the plane selector, with extra snapping settings when the parameter name is
 * "MeasureTextPoint". Each move cancels the previous preview and passes the raw X and Y values to
 * every IModifyOnPlane entity; selecting a position flushes the result and ends the command.
 */
using System;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// ModifyOnPlane command class.
    /// </summary>
    public class ModifyOnPlane : Command
    {
        /// <summary>
        /// モデル要素選択部クラス
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// 作業中の図形達
        /// </summary>
        private DbEntities entities;
        /// <summary>
        /// 平面選択の位置方向を編集する部分クラス
        /// </summary>
        private SelectVectorOnPlane selectVectorOnPlane;
        /// <summary>
        /// 変形時に使うパラメータ名
        /// </summary>
        private string name;
        /// <summary>
        /// 変形処理の元となる基準点
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// 変形処理を行う平面の法線
        /// </summary>
        private Point normal;
        /// <summary>
        /// 変形処理を行う平面上の方向ベクトル
        /// </summary>
        private Point vector;
        /// <summary>
        /// 文字を移動するだけの場合はtrue 座標補正を確認
        /// </summary>
        private bool measureTextPointMode;
        /// <summary>
        /// Read from args[6]; when true, OnStart registers the base point as an additional point on
        /// the plane selector.
        /// </summary>
        private bool isAdditionalPointToBasePoint;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ModifyOnPlane()
        {
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoEnvelopeInEdit = true;
        }

        /// <summary>
        /// コマンドを開始します。
        /// </summary>
        /// <param name="selectEntity">選択したモデル図形</param>
        /// <param name="args">整数型で的でコマンドを開始した図形要素からパラメータを渡された引数</param>
        /// <returns>パラメータが不正でコマンドが開始できないときはfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Unlike the axis command, the selection is used as it stands, with no marker-shape
            // filtering.
            this.selectEntity = selectEntity;

            DbEntities entities = selectEntity.GetEntities();
            this.entities = entities;
            if (entities.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // At least six arguments are required: args[1] must be "TrackerInfo", args[2] is the
            // parameter name, and args[3] to args[5] are the base point, normal and vector.
            if (args.Length < 6)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                GC.KeepAlive(this);
                return false;
            }

            this.measureTextPointMode = false;
            this.name = args[2];
            Point basePoint = Point.Parse(args[3]);
            this.basePoint = basePoint;
            Point normal = Point.Parse(args[4]);
            this.normal = normal;
            Point vector = Point.Parse(args[5]);
            this.vector = vector;

            if (args.Length >= 7)
            {
                this.isAdditionalPointToBasePoint = StringConvert.ToBoolean(args[6]);
            }

            this.selectVectorOnPlane = new SelectVectorOnPlane();

            // Only the exact name "MeasureTextPoint" turns on text mode, which changes the message
            // and the selector settings in OnStart.
            if (this.name == "MeasureTextPoint")
            {
                this.measureTextPointMode = true;
            }

            return true;
        }

        public override void OnStart()
        {
            if (this.measureTextPointMode)
            {
                this.OperationMessage = "変更先の位置を指定します。任意の位置に文字を移動する" +
                    "には、座標補正をオフにするかCtrlキーを押しながら移動します";
            }
            else
            {
                this.OperationMessage = "変更先の位置を指定します";
            }

            // The plane is set before the panel is configured; the length pitch is set only after
            // the selector becomes active.
            this.selectVectorOnPlane.SetPlane(this.DrawingMode, this.basePoint, this.normal, this.vector);
            if (this.measureTextPointMode)
            {
                // Text mode gives the selector panel its own revise and angle-pitch keys, with
                // defaults true and "90".
                this.selectVectorOnPlane.Panel.SetParameterKeyOfRevise("ModifyOnPlane.Revise", true);
                this.selectVectorOnPlane.Panel.SetParameterKeyOfAnglePitch("ModifyOnPlane.AnglePitch", "90");
            }
            this.SelectItem = this.selectVectorOnPlane;

            if (this.measureTextPointMode)
            {
                this.selectVectorOnPlane.Panel.LengthPitchModel = 0;
            }

            if (this.isAdditionalPointToBasePoint)
            {
                this.selectVectorOnPlane.AddAdditionalPoint(this.basePoint);
            }
            GC.KeepAlive(this);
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
            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnMoveVectorOnPlane(SelectedVectorOnPlane tempItem)
        {
            // The previous preview is cancelled before the new one is applied, the same step
            // OnLeaveVectorOnPlane takes.
            this.CancelUpdateEntities();

            this.Modify(this.entities, tempItem);

            this.SetRedrawRubber();

        }

        /// <summary>
        /// 補助線を消すメッセージ
        /// </summary>
        public override void OnLeaveVectorOnPlane()
        {
            this.CancelUpdateEntities();

            this.SetRedrawRubber();
        }

        public override void OnSelectVectorOnPlane(SelectedVectorOnPlane item)
        {
            // Commits the last previewed modification, then ends.
            this.FlushUpdateEntities();	// 確定したので図形を更新する

            this.CommandEnd();
        }

        /// <summary>
        /// モデルをマウスに追随して変形をプレビューする。
        /// </summary>
        /// <param name="item"></param>
        private void Modify(DbEntities entities, SelectedVectorOnPlane selectedItem)
        {
            ModifyOnPlaneArg e = new ModifyOnPlaneArg();
            e.Name = this.name;
            // The selector's X and Y values are passed unchanged, with no base offset or
            // projection.
            e.XValue = selectedItem.XValue;
            e.YValue = selectedItem.YValue;

            foreach (DbEntity entity in entities.Values)
            {
                IModifyOnPlane modify = entity as IModifyOnPlane;
                if (modify != null)
                {
                    modify.ModifyOnPlane(e);
                }
            }
            // Runs after every entity has been modified, so the wires refresh their hidden-line
            // marks against the modified set.
            foreach (DbEntity entity in entities.Values)
            {
                Entities.Facility.ElWire elWire = entity as Entities.Facility.ElWire;
                if (elWire != null)
                {
                    elWire.UpdateHiddenLineMarks();
                }

                Entities.Facility.ElectricWire electricWire = entity as Entities.Facility.ElectricWire;
                if (electricWire != null)
                {
                    electricWire.UpdateHiddenLineMarks();
                }
            }
            GC.KeepAlive(this);
        }

    }
}
