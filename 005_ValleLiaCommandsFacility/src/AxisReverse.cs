/*
 * Reverses selected fittings and parts, or, in cable-rack mode, toggles the girder position of
 * cable-rack parts. The mode is read from the command name in OnInitialize, and OnStart hands the
 * shared selection to the framework for picking. OnSelectingEntity filters each pick, and
 * OnSelectChangedEntity expands the selection, reverses it container by container through
 * ReverserEntity, commits the change and recalculates. When the command starts with a
 * pre-selection it runs one pass and ends; otherwise it keeps accepting picks, and Esc undoes one
 * committed pass at a time.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 反転コマンド
    /// </summary>
    public class AxisReverse : Command
    {
        /// <summary>
        /// コマンドモード
        /// </summary>
        public enum CommandMode
        {
            /// <summary>
            /// 配管
            /// </summary>
            Pipe,
            /// <summary>
            /// ダクト
            /// </summary>
            Duct,
            /// <summary>
            ///	電気
            /// </summary>
            Electric,
            /// <summary>
            ///	ケーブルラックガーダ位置の変更
            /// </summary>
            ElRackBendInvertGirderPosition
        }

        /// <summary>
        /// 反転する局部を選択する
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// 対象となる局部
        /// </summary>
        private DbEntities entities = null;

        /// <summary>
        /// Stays Pipe unless OnInitialize finds a recognised mode token at the end of the command
        /// name; it decides the pick filter, the prompt and the recalculation run after each
        /// reversal.
        /// </summary>
        private CommandMode mode = CommandMode.Pipe;

        /// <summary>
        /// 継手反転用のコマンドを生成します。
        /// </summary>
        public AxisReverse() : base()
        {
        }
        /// <summary>
        /// コマンド状態を更新する
        /// </summary>
        /// <param name="cmd3">コマンド名</param>
        /// <param name="selectEntity">選択された図形</param>
        /// <param name="status">コマンドステータス</param>
        public static void OnCommandStatus(string cmd3, SelectEntity selectEntity, CommandStatus status)
        {
            // Runs before the command is created. With an empty selection the command is enabled
            // so the user can pick interactively; with a selection it is enabled only if at least
            // one selected entity passes the same test OnSelectingEntity applies.
            status.Exists = true;

            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int index = 0; index < selectEntity.Count; index++)
                {
                    // Here the mode comes from the cmd3 string, not from the mode field, because
                    // no instance exists yet.
                    if (cmd3 == "ElRackBendInvertGirderPosition")
                    {
                        ElRackParts erp = selectEntity[index].Entity as ElRackParts;
                        if (erp != null)
                        {
                            if (erp.CanElRackBendInvertGirderPosition)
                            {
                                status.Enabled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A single qualifying entity is enough, so each branch breaks out of the
                        // loop as soon as it enables the command.
                        if (selectEntity[index].Entity is Joint)
                        {
                            status.Enabled = true;
                            break;
                        }
                        else if (selectEntity[index].Entity is Valve)
                        {
                            status.Enabled = true;
                            break;
                        }
                        else if (selectEntity[index].Entity is AirVolume)
                        {
                            status.Enabled = true;
                            break;
                        }
                        else if (selectEntity[index].Entity is Damper)
                        {
                            status.Enabled = true;
                            break;
                        }
                        else if (selectEntity[index].Entity is DodgeBeam)
                        {
                            status.Enabled = true;
                            break;
                        }
                        else if (selectEntity[index].Entity is DuctJoint djt)
                        {
                            // Only these duct joint shapes are reversible; any other DuctJoint
                            // leaves the status disabled for this item.
                            if (djt.IsBranch() || djt.IsBranch2() || djt.IsBranch3() ||
                                djt.IsSeparater2() || djt.IsSplitter() ||
                                djt.IsScurve() || djt.IsScurve2() || djt.IsBumpHopper() ||
                                djt.IsCubeCylinderBumpHopper() || djt.IsHopper())
                            {
                                status.Enabled = true;
                                break;
                            }
                        }
                        else if (selectEntity[index].Entity is Separator sep)
                        {
                            if (sep.IsFlexibleNodeType())
                            {
                                status.Enabled = true;
                                break;
                            }
                        }
                        else if(selectEntity[index].Entity is RectJoint rectj)
                        {
                            // The static IsRectJoint check on the entity type is applied on top of
                            // the RectJoint type test.
                            if (RectJoint.IsRectJoint(selectEntity[index].Entity.EntityType))
                            {
                                status.Enabled = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // An empty selection enables the command so that picking can happen after it
                // starts.
                status.Enabled = true;
            }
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
            // Records whether the command started with a pre-selection; this later decides whether
            // Enter is offered, what Esc does and whether the command ends after one reversal.
            this.ObjectStart = selectEntity.Count > 0;
            int sl = cmd.Length;
            // The mode token is read only when the command name has at least four parts, and only
            // from the last part; a shorter name or an unknown token keeps the default Pipe mode.
            if (sl >= 4)
            {
                if (cmd[sl - 1] == "Pipe")
                {
                    this.mode = CommandMode.Pipe;
                }
                else if (cmd[cmd.Length - 1] == "Duct")
                {
                    this.mode = CommandMode.Duct;
                }
                else if (cmd[cmd.Length - 1] == "Electric")
                {
                    this.mode = CommandMode.Electric;
                }
                else if (cmd[cmd.Length - 1] == "ElRackBendInvertGirderPosition")
                {
                    this.mode = CommandMode.ElRackBendInvertGirderPosition;
                }
            }
            // The framework's selection object is kept and reused both as the pick target in
            // OnStart and as the input to OnSelectChangedEntity.
            this.selectEntity = selectEntity;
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
            switch (this.mode)
            {
                case CommandMode.ElRackBendInvertGirderPosition:
                    // Electric shares the Duct prompt, and Pipe falls through to the default
                    // prompt about joints.
                    this.OperationMessage = "反転するケーブルラック、ベンドラック、自在継ぎ金具を選択します";
                    break;
                case CommandMode.Duct:
                case CommandMode.Electric:
                    this.OperationMessage = "反転する局部を選択します";
                    break;
                default:
                    this.OperationMessage = "反転する継手を選択します";
                    break;
            }
            // Handing the selection object to SelectItem makes the framework fill it as the user
            // picks, which later triggers OnSelectChangedEntity.
            this.SelectItem = this.selectEntity;
        }
        /// <summary>
        /// コマンド終了時の処理を記述する
        /// </summary>
        public override void OnEnd()
        {
            // Clears the shared selection so entities picked during this command are not left
            // selected afterwards.
            this.selectEntity.Clear();
        }
        /// <summary>
        /// Enterキーを押したときの動作を記述する
        /// </summary>
        public override void OnEnter()
        {
            this.CommandEnd();
        }
        /// <summary>
        /// コマンド状態を更新する
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered only in interactive mode; with a pre-selection the command ends by
            // itself after its single pass.
            status.Enabled = !this.ObjectStart;
        }
        /// <summary>
        /// Escキーを押した時の処理を記述する
        /// </summary>
        public override void OnBack()
        {
            // Discards any uncommitted entity updates before deciding whether to leave or undo.
            this.CancelUpdateEntities();
            if (this.ObjectStart)
            {
                // With a pre-selection, Esc leaves the command and asks the framework to restore
                // the selection.
                this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
            else
            {
                //前回が何かをしていたら元に戻す。
                if (this.FlushCount > 0)
                {
                    // In interactive mode each Esc undoes one committed reversal while any remain,
                    // and ends the command only once nothing is left to undo.
                    this.Undo();
                }
                else
                {
                    this.CommandEnd();
                }
            }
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
        /// エンティティが選択された時の処理を記述する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>選択を保持するなら true</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Decides, pick by pick, what may be added to the selection, so ReverserEntity only
            // receives entities of the kinds accepted here; anything else returns false.
            if (this.mode == CommandMode.ElRackBendInvertGirderPosition)
            {
                if (entity is ElRackParts erp)
                {
                    if (erp.CanElRackBendInvertGirderPosition)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (entity is Joint)
                {
                    return true;
                }
                else if (entity is Valve)
                {
                    return true;
                }
                else if (entity is AirVolume)
                {
                    return true;
                }
                else if (entity is Damper)
                {
                    return true;
                }
                else if (entity is DodgeBeam)
                {
                    return true;
                }
                else if (entity is DuctJoint djt)
                {
                    if (djt.IsBranch() || djt.IsBranch2() || djt.IsBranch3() ||
                        djt.IsSeparater2() || djt.IsSplitter() ||
                        djt.IsScurve() || djt.IsScurve2() || djt.IsBumpHopper() ||
                        djt.IsCubeCylinderBumpHopper() || djt.IsHopper())
                    {
                        return true;
                    }
                }
                else if (entity is Separator sep)
                {
                    if (sep.IsFlexibleNodeType())
                    {
                        return true;
                    }
                }
                else if (entity is RectJoint rectj)
                {
                    if (RectJoint.IsRectJoint(entity.EntityType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 対象が選択された後の処理を記述する
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Returns early because clearing the selection at the end of this method can raise the
            // change event again with an empty selection.
            if (this.selectEntity.Count <= 0)
            {
                return;
            }
            switch (this.mode)
            {
                // Pipe reversal commits first and then recalculates lifting heights, so the
                // recalculation sees the reversed geometry.
                case CommandMode.Pipe:
                    this.entities = this.GetEntities(this.selectEntity);
                    this.ReverserEntity();
                    this.FlushUpdateEntities();
                    this.Calc_UpdateLiftingHeight();
                    break;

                case CommandMode.Duct:
                    this.entities = this.GetEntities(this.selectEntity);
                    this.ReverserEntity();
                    this.FlushUpdateEntities();
                    // Duct reversal recalculates static pressure after the commit; Electric and
                    // cable-rack modes only commit.
                    this.Calc_UpdateStaticPressure();
                    break;

                default:
                    this.entities = this.GetEntities(this.selectEntity);
                    this.ReverserEntity();
                    this.FlushUpdateEntities();
                    break;
            }
           
            //再入防止
            this.selectEntity.Clear();

            // With a pre-selection one pass is the whole job; otherwise the command stays active
            // for further picks.
            if (this.ObjectStart)
            {
                this.CommandEnd();
            }
        }
        private void ReverserEntity()
        {
            // Cable-rack mode changes no geometry: each eligible part simply has its
            // girder-position flag inverted, so running it twice restores the original state.
            if (this.mode == CommandMode.ElRackBendInvertGirderPosition)
            {
                //選択中の図形に対して
                foreach (var ent in this.entities)
                {
                    if (ent is ElRackParts erp)
                    {
                        if (erp.CanElRackBendInvertGirderPosition)
                        {
                            bool tmpBool = !erp.ElRackBendInvertGirderPosition;
                            erp.ElRackBendInvertGirderPosition = tmpBool;
                        }
                    }
                }
            }
            else
            {
                //コンテナ集合を求める
                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(this.entities as DbEntities);
                //コンテナを反転する
                foreach (uint containerID in containerEntities.Keys)
                {
                    if (this.FindEntity(containerID) is ValleLia.Entities.Facility.Container cont)
                    {
                        //与えられたエンティティに対して反転処理を施す
                        cont.ReverseContainer(containerEntities[containerID]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the working set from the selection. An item whose exact type is SingleLine is
        /// replaced by the entities its IDs name in that item's viewport; every other item is added
        /// as it is.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities = new DbEntities();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                // The comparison is on the exact runtime type, so subclasses of SingleLine are
                // added directly instead of being expanded.
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> fids = (item.Entity as SingleLine).GetSingleLineIDs(item.Viewport.ID);
                    if (fids != null)
                    {
                        foreach (uint fid in fids)
                        {
                            // Expanded IDs are de-duplicated, and IDs that FindEntity cannot
                            // resolve are dropped; for example, lines naming {5,6} and {6,7} yield
                            // entities 5, 6 and 7 once each.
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
    }
}
