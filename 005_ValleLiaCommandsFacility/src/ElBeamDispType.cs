/*
 * Changes how cable-rack beams are drawn on selected facility entities, using a panel that
 * supplies the display level and whether it applies to the current view only. Entities can be
 * selected before the command starts or picked during it. OnSelectingEntity and IsSelectableEntity
 * limit picks to entities whose EnablePropertyElBeamType is set. OnEnter applies the panel's level
 * to the picked entities and flushes, then either ends or waits for the next pick. OnBack undoes
 * while flushes exist.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Resources;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Commands;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ケーブルラック桁表現変更
    /// </summary>
    public class ElBeamDispType : Command
    {
        /// <summary>
        /// Shared selection: filled before start or by picking, read by OnEnter, and cleared after
        /// each apply and at the end.
        /// </summary>
        private SelectEntity cmdSelectEntity;
        /// <summary>
        /// Created in OnInitialize; OnEnter reads its settings, and each context panel is given it.
        /// </summary>
        private ElBeamDispTypePanel panel;
        public ElBeamDispType()
        {
        }

        /// <summary>
        /// メニュー選択チェック
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="status"></param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            int i;

            status.Exists = true;
            // With nothing selected, the command stays enabled so entities can be picked after
            // start. With a selection, it is enabled only if at least one item is selectable.
            status.Enabled = true;
            if (selectEntity.Count > 0)
            {
                status.Enabled = false;
                for (i = 0; i < selectEntity.Count; ++i)
                {
                    if (IsSelectableEntity(selectEntity[i].Entity))
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            ElBeamDispTypePanel dispTypePanel;

            // Records whether entities were already selected; OnEnter uses this to end after one
            // apply instead of waiting for more picks.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            cmdSelectEntity = selectEntity;
            dispTypePanel = new ElBeamDispTypePanel();
            panel = dispTypePanel;
            AddPanel(panel, 10);
            return true;
       }

        public override void OnStart()
        {
            OperationMessage = "ケーブルラックの桁表現を変更する要素を選択します";
            // Points the command's selection at cmdSelectEntity, the same collection OnEnter
            // reads.
            SelectItem = cmdSelectEntity;
            return;
        }

        public override void OnEnd()
        {
            cmdSelectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            // Pending, unflushed updates are dropped before the new level is applied.
            CancelUpdateEntities();
            if (cmdSelectEntity.Count == 0)
            {
                // Pressing Enter with no selection ends the command.
                CommandEnd();
            }
            else
            {
                FacilityEntity entity;
                var entities = GetEntities(cmdSelectEntity);
                if (entities != null && entities.Count != 0)
                {
                    ElBeamDispTypePanel dispTypePanel;
                    var isViewOnly = panel.IsViewOnly;
                    foreach (var dbEntity in entities.Values)
                    {
                        entity = dbEntity as FacilityEntity;
                        if (entity != null)
                        {
                            // View-only sets the level for the current viewport alone; otherwise
                            // viewport ID 0 is used, matching the panel's all-views option.
                            if (isViewOnly)
                            {
                                dispTypePanel = panel;
                                entity.set_DisplayLevel(CurrentViewportID, dispTypePanel.DisplayLevel);
                            }
                            else
                            {
                                entity.set_DisplayLevel(0, panel.DisplayLevel);
                            }
                        }
                    }
                    // A single flush commits the whole batch after the loop.
                    FlushUpdateEntities();

                    cmdSelectEntity.Clear();

                    // Preselected entities get one apply and then the command ends; otherwise it
                    // stays open for the next pick.
                    if (ObjectStart)
                    {
                        CommandEnd();
                    }
                }
                else
                {
                    // Ends when nothing in the selection is selectable.
                    CommandEnd();
                }
            }
            return;
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

       /// <summary>
        /// 戻る
        /// </summary>
        public override void OnBack()
        {
            // Back undoes while any flush has been made; once none remain, it ends the command.
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// 戻る
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストメニュー
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ElBeamDispTypeContextPanel panel;

            panel = new ElBeamDispTypeContextPanel();
            // A new context panel is built each time the form is shown, and it is given the main
            // panel.
            panel.InitContextPanel(this.panel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストメニュークリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            // A context menu click applies the settings the same way as Enter.
            OnEnter();
        }

        /// <summary>
        /// 要素選択
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            var result = IsSelectableEntity(entity);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 要素リスト取得
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities entities;

            entities = new DbEntities();
            // Copies only the selectable items into a new collection; the selection itself is not
            // changed.
            foreach (var item in selectEntity.Items)
            {
                if (IsSelectableEntity(item.Entity))
                {
                    entities.Add(item.Entity);
                }
            }
            GC.KeepAlive(this);

            return entities;
        }

        /// <summary>
        /// 選択可能要素判定
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static bool IsSelectableEntity(DbEntity ent)
        {
            var fe = ent as FacilityEntity;
            if (fe != null)
            {
                // Only facility entities with EnablePropertyElBeamType set can be picked; anything
                // else, including null, is rejected.
                return fe.EnablePropertyElBeamType;
            }
            return false;
        }

    } // ElBeamDispType

}
