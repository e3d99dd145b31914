/*
 * Rotates selected fittings about their own axis while the user drags an angle handle.
 * OnInitialize collects the targets, reads the viewport, axis point and slope angle from the
 * tracker arguments, and sets up the angle picker. On each handle move, OnMoveAngle discards the
 * previous preview and rotates each container's members by the current angle, snapping it for bus
 * ducts and rectangular ducts. OnSelectAngle commits the last preview and ends the command. In
 * "real" mode the dragged angle is turned into an absolute handle angle by GetHandleAngle; when
 * extra arguments are supplied the raw angle is used instead, negated for wedges.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 回転コマンド
    /// </summary>
    public class AxisRotate : Command
    {
        /// <summary>
        /// 回転する局部を選択する
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// 対象となる局部
        /// </summary>
        private DbEntities entities = null;
        /// <summary>
        /// 回転角度を選択する
        /// </summary>
        private SelectAngle selectAngle = null;
        /// <summary>
        /// 角度を選択中の角度
        /// </summary>
        private double angle;
        /// <summary>
        /// 対象となるビューポート
        /// </summary>
        private Viewport viewport = null;
        /// <summary>
        /// ラバーの図形を示すオブジェクト
        /// </summary>
        private RubberOfPrimitive rubberItem;
        /// <summary>
        /// 基準角度
        /// </summary>
        private double baseAngle;
        /// <summary>
        /// 塗り分け鎖番号
        /// </summary>
        private short chainNo;

        /// <summary>
        /// True when only the standard tracker arguments are given; the angle is then snapped and
        /// converted through GetHandleAngle. False when an eighth argument is present, in which
        /// case the raw angle is applied.
        /// </summary>
        private bool real = false;
        /// <summary>
        /// Read from the eighth argument only when real is false; when it is true the raw angle's
        /// sign is flipped before rotating.
        /// </summary>
        private bool wedge = false;

        /// <summary>
        /// 配管回転コマンドを生成します。
        /// </summary>
        public AxisRotate() : base()
        {
        }
        /// <summary>
        /// コマンド開始時の初期化処理を記述する
        /// </summary>
        /// <param name="cmd">コマンド名およびそのオプション</param>
        /// <param name="args">オプション時の引数</param>
        /// <param name="selectEntity">選択された図形</param>
        /// <returns>成功なら true</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            DbEntities entities = this.GetEntities(selectEntity);
            this.entities = entities;
            // The command refuses to start when the selection expands to no entities, for example
            // when it holds only single lines whose IDs cannot be resolved.
            if (entities.Count <= 0)
            {
                return false;
            }
            //引数が角度選択用かを確認する
            if (args[1] != "TrackerInfo")
            {
                return false;
            }

            //角度を選択する機能の追加

            //配管のビューポート
            uint viewportId = StringConvert.ToUInt32(args[3]);
            Point axisPoint = Point.Parse(args[4]);
            double slopeAngle = StringConvert.ToDouble(args[5]);

            this.chainNo = 0;
            this.real = true;
            // More than seven arguments switch the command to raw-angle mode and read the wedge
            // flag from index 7.
            if (args.Length > 7)
            {
                this.real = false;
                this.wedge = StringConvert.ToBoolean(args[7]);
            }

            this.viewport = null;
            // A viewport ID of 0, or one not found in Viewports, leaves viewport null, and the
            // command refuses to start.
            if (viewportId != 0)
            {
                this.viewport = Viewports[viewportId];
            }

            if (this.viewport == null)
            {
                return false;
            }
            //角度選択用の設定
            SelectAngle sa = new SelectAngle();
            this.selectAngle = sa;
            // The angle picker is centred on the axis point and offset by the slope angle, with no
            // range restriction on the angle.
            sa.SetViewportByPaperAngle(this.viewport, axisPoint, slopeAngle, SelectAngle.AngleRangeMode.None);
            this.rubberItem = new RubberOfPrimitive();
            System.Drawing.Color fixedColor;
            fixedColor = Application.SystemColors.Rubber;
            this.rubberItem.SetFixColor(fixedColor);
            return true;
        }
        /// <summary>
        /// コマンド開始時の処理を記述する
        /// </summary>
        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
            {
                this.RubberColorInRubberEntities = true;
            }

            this.OperationMessage = "回転角度を指定します";
            this.SelectItem = this.selectAngle;

            // Only the first FacilityEntity that has a chain-1 item sets the picker's step,
            // because the loop breaks after it; entities without chain 1 are skipped.
            foreach (DbEntity de in this.entities.Values)
            {
                if (de is FacilityEntity fe)
                {
                    if (fe.ChainedItems != null)
                    {
                        if (fe.ChainedItems.ContainsKey(1))
                        {
                            //1鎖のパーツが矩形ダクトの時は移動を90度刻みにする
                            if (fe.ChainedItems[1].Size.IsRectDuctType())
                            {
                                // A bus duct box in a rectangular-duct size steps by 180 degrees,
                                // and other rectangular ducts step by 90.
                                string wk = "Facility.ElRackStraight.BusductBox";
                                if (fe.EntityType == wk)
                                {
                                    this.selectAngle.Panel.AnglePitch = 180;
                                }
                                else
                                {
                                    this.selectAngle.Panel.AnglePitch = 90;
                                }
                            }
                            // An AirVolume also steps by 90, but only when it is the entity
                            // reached with a chain-1 item.
                            if (de is AirVolume airv)
                            {
                                this.selectAngle.Panel.AnglePitch = 90;
                            }
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// コマンド終了時の処理を記述する
        /// </summary>
        public override void OnEnd()
        {
        }
        /// <summary>
        /// Enterキーを押した時の処理を記述する
        /// </summary>
        public override void OnEnter()
        { }
        /// <summary>
        /// コマンド状態を更新する
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter never confirms here; the angle is confirmed only by selecting it with the
            // picker.
            status.Enabled = false;
        }
        /// <summary>
        /// Bakcspaceキーを押した時の処理を記述する
        /// </summary>
        public override void OnBack()
        {
            // Backing out always leaves without committing anything and asks the framework to
            // restore the selection.
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }
        /// <summary>
        /// コマンド状態を更新する
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        /// <summary>
        /// 回転角度が変更された時の処理を記述する
        /// </summary>
        /// <param name="item">選択中の角度</param>
        public override void OnMoveAngle(SelectedAngle item)
        {
            // Discards the preview from the previous move so that each rotation starts from the
            // unrotated entities instead of adding up across moves.
            this.CancelUpdateEntities();
            double rotateAngle = 0;
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.entities as DbEntities);

            //コンテナを回転する
            foreach (uint containerID in containerEntities.Keys)
            {
                if (this.FindEntity(containerID) is Container cont)
                {
                    // chainNo is set to 0 in OnInitialize and is not changed afterwards, so this
                    // branch runs for every container.
                    if (this.chainNo == 0)
                    {
                        if (true == this.real)
                        {
                            //与えられたエンティティに対して回転処理を施す
                            ValleLia.Entities.Facility.FacilityEntity tmpEnt = null;

                            DbEntity wk;
                            // The first FacilityEntity in the container's group decides both the
                            // snapping and the handle frame; a group with none is skipped without
                            // rotating.
                            for (var w = containerEntities[containerID].Values.GetEnumerator(); w.MoveNext();)
                            {
                                wk = w.Current;
                                tmpEnt = wk as FacilityEntity;

                                if (tmpEnt != null)
                                {
                                    break;
                                }
                            }
                            if (tmpEnt == null)
                            {
                                continue;
                            }

                            rotateAngle = item.Angle; // 回転角度
                            double aaa = rotateAngle;
                            if (tmpEnt.ChainedItems != null)
                            {
                                if (tmpEnt.ChainedItems.ContainsKey(1))
                                {
                                    // Bus ducts only flip: after Angle.Revise, a magnitude above
                                    // 90 becomes 180 and anything else becomes 0, so a drag of 120
                                    // rotates by 180 and a drag of 45 leaves the part unchanged.
                                    if (tmpEnt.ChainedItems[1].Size.IsElBusductCategory())
                                    {
                                        aaa = Angle.Revise(aaa);
                                        if ((aaa > 90) || (-aaa > 90))
                                        {
                                            aaa = 180;
                                        }
                                        else
                                        {
                                            aaa = 0;
                                        }
                                    }
                                    else if (tmpEnt.ChainedItems[1].Size.IsRectDuctType())
                                    {
                                        //矩形ダクトは90度単位で回転する
                                        aaa = (int)((Angle.Revise360(aaa) + 45) / 90) * 90;
                                    }
                                }
                            }
                            // Converts the snapped relative angle into the absolute handle angle
                            // that AxisRotationContainer receives for this entity.
                            rotateAngle = this.GetHandleAngle(tmpEnt, aaa);
                        }
                        else
                        {
                            rotateAngle = item.Angle; // 回転角度
                            if (this.wedge == true)
                            {
                                rotateAngle = -rotateAngle;
                            }
                        }
                        //与えられたエンティティに対して回転処理を施す
                        cont.AxisRotationContainer(containerEntities[containerID], rotateAngle);
                    }
                }
            }
            // Redraws so that the uncommitted preview appears during dragging.
            this.Invalidate();
        }
        /// <summary>
        /// 回転操作 が完了した時の処理を記述する
        /// </summary>
        public override void OnLeaveAngle()
        {
            // Leaving the angle picker drops the preview and redraws, so the entities return to
            // their unrotated state.
            this.CancelUpdateEntities();
            this.Invalidate();
        }
        /// <summary>
        /// 回転角度が選択された時の処理を記述する
        /// </summary>
        /// <param name="item">選択中の角度</param>
        public override void OnSelectAngle(SelectedAngle item)
        {
            // Commits the state left by the last OnMoveAngle, which is the rotation previewed for
            // the chosen angle.
            this.FlushUpdateEntities();
            
            //モデルに対して回転を加えました。
            //変数に記憶しておいたビューポートを再描画してください。
            this.Invalidate();
            this.CommandEnd();
        }
        /// <summary>
        /// Expands the selection the same way as the reverse command: exact SingleLine items become
        /// the unique entities their IDs name in that viewport, and other items are added directly.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities = new DbEntities();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> fids = (item.Entity as SingleLine).GetSingleLineIDs(item.Viewport.ID);
                    if (fids != null)
                    {
                        foreach (uint fid in fids)
                        {
                            if (!entities.Contains(fid))
                            {
                                DbEntity ent1 = this.FindEntity(fid);
                                if (ent1 != null)
                                {
                                    entities.Add(ent1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    entities.Add(item.Entity);
                }
            }
            return entities;
        }
        /// <summary>
        /// ハンドル角度を求めます。
        /// </summary>
        /// <param name="fent">回転させる図形</param>
        /// <param name="relativeAngle">回転角度</param>
        /// <returns>回転角度</returns>
        private double GetHandleAngle(FacilityEntity fent, double relativeAngle)
        {
            // Works from the entity's axis vector, flipped when its container node is marked as
            // reversed, so the handle turns about the direction the part actually faces.
            Point pv1 = fent.Vector;
            double angle;
            Point p1, p2;
            Matrix m;
            Point p3, p4;
            double sgn;
            Matrix mr;

            ContainerNode cn;
            cn = fent.GetContainerNode();
            if (cn != null)
            {
                if (cn.Movement.ReverseFlag)
                {
                    pv1 = -fent.Vector;
                }
            }

            Point pu1 = pv1;
            Point pu2 = fent.YVector;

            // Without a current viewport the identity matrices are used, so the calculation runs
            // in model coordinates.
            Matrix tm = Matrix.Identity;
            Matrix tmr = Matrix.Identity;
            if (this.CurrentViewport != null)
            {
                tm = this.CurrentViewport.TransformMatrix;
                tmr = this.CurrentViewport.TransformReverseMatrix;
            }

            // The axis and Y vectors are moved into view coordinates and normalised, so the
            // rotation is measured as seen in the viewport.
            Point pw1 = pu1 * tm;
            pu1 = pw1.UnitVector();

            pw1 = pu2 * tm;
            pu2 = pw1.UnitVector();

            p1 = Point.Zero;
            // When IsNearXY holds for the view-space axis, the rotation is taken about Z;
            // otherwise it is taken about the axis itself, with its sign chosen from how Z relates
            // to it.
            if (pu1.IsNearXY())
            {
                p1 = Point.ZVector;
            }
            else
            {
                // The sign stays -1 when Z is perpendicular to the axis or its component along it
                // is not positive, and becomes +1 only for a positive component, which keeps the
                // drag direction consistent for axes pointing either way.
                sgn = -1d;

                Point p5 = Point.ZVector;
                if (!p5.IsVertical(pu1))
                {
                    Point p6 = Point.ZVector;
                    if (p6.ComponentsOfVector(pu1) > 0)
                    {
                        sgn = 1d;
                    }
                }

                p1 = pu1 * sgn;
            }
            // Turns the entity's Y vector by the relative angle about the chosen axis, then maps
            // it back to model coordinates with the reverse matrix.
            mr = Matrix.RotationV(p1, relativeAngle);
            p2 = pu2 * mr;

            p2 = p2.UnitVector();

            p2 *= tmr;

            // For a model axis where IsNearXY holds, the result is the angle from the X axis, made
            // negative when the turned vector has a negative Y, so it is signed.
            if (pv1.IsNearXY())
            {
                p4 = Point.XVector;
                angle = Point.Angle(p2, p4);
                if (p2.Y < 0)
                {
                    angle = angle * -1;
                }
            }
            else
            {
                // Otherwise a frame is built from the axis: crossing Z with the axis and then the
                // axis with that result gives a unit vector perpendicular to the axis. The turned
                // vector is expressed in the plane defined by the reversed axis and this vector,
                // and its XY angle is returned.
                p4 = Point.Cross(Point.ZVector, pv1);
                p1 = p4.UnitVector();
                p4 = Point.Cross(pv1, p1);
                p1 = p4.UnitVector();
                m = Matrix.ToPlane(-pv1, p1);
                p3 = p2 * m;
                angle = p3.AngleXY();
            }
            return angle;
        }
    }
}
