/*
 * Runs a command that changes how ducts draw their flanges on the chosen facility entities. It can
 * apply to the current view or to all views. OnCommandStatus decides whether the command is
 * offered, and OnInitialize stores the starting selection and adds the options panel. OnEnter
 * expands that selection with GetEntities, reads the flange type and scope from the panel, applies
 * them, flushes the update and clears the selection. OnBack undoes flushed changes one step at a
 * time, or ends the command when there is nothing left to undo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility
{
    public class FlangeDispType : Command
    {
        private SelectEntity cmdSelectEntity;
        private FlangeDispTypePanel panel;

        #region コンストラクタ

        public FlangeDispType()
        {
        }

        /// <summary>
        /// With nothing selected the command is always enabled; with a selection it is enabled only
        /// if at least one item passes IsSelectableEntity. For example, if a plain entity and a
        /// flange-capable facility entity are selected, the second one enables it.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = true;
            if (selectEntity.Count > 0)
            {
                status.Enabled = false;
                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    if (!IsSelectableEntity(selectEntity[i].Entity)) continue;
                    status.Enabled = true;
                    break;
                }
            }
        }

        #endregion

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether the command began with items already selected. In that
            // case OnEnter ends the command after one apply, and OnBack asks for the selection to
            // be restored when the command ends.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            cmdSelectEntity = selectEntity;
            panel = new FlangeDispTypePanel();
            AddPanel(panel, 10);
            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "ダクトのフランジ表現を変更する要素を選択します";
            // The same selection object is read back in OnEnter, so whatever it holds at that
            // point is what gets changed.
            SelectItem = cmdSelectEntity;
        }

        /// <summary>コマンド終了時の処理</summary>
        public override void OnEnd()
        {
            cmdSelectEntity.Clear();
        }

        public override void OnEnter()
        {
            CancelUpdateEntities();
            // An empty selection, or one that yields no selectable entity after expansion, ends
            // the command without changing anything.
            if (cmdSelectEntity.Count == 0) { CommandEnd(); return; }
            DbEntities entities = GetEntities(cmdSelectEntity);
            if (entities == null || entities.Count == 0) { CommandEnd(); return; }
            FacilityEntity facilityEntity;

            // The panel is read once before the loop, so every entity receives the same flange
            // type and scope.
            bool isViewOnly = panel.IsViewOnly;
            FacilityEntity.FlangeTypeFlag flangeType = panel.FlangeType;
            foreach (DbEntity e in entities.Values)
            {
                facilityEntity = e as FacilityEntity;
                if (facilityEntity != null)
                {
                    // View-only passes CurrentViewportID; the all-views choice passes 0 instead.
                    if (isViewOnly)
                    {
                        FlangeDispTypePanel p = panel;
                        facilityEntity.set_FlangeType(CurrentViewportID, p.FlangeType);
                    }
                    else facilityEntity.set_FlangeType(0, panel.FlangeType);
                }
            }

            // The flush records these edits; OnBack checks FlushCount to decide between Undo and
            // ending the command.
            FlushUpdateEntities();
            // The selection is cleared so the next Enter starts from a new pick; a command started
            // from a preselection finishes after this single apply.
            cmdSelectEntity.Clear();
            if (ObjectStart) CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// While flushed edits exist, Back refreshes the selection state and undoes the last apply;
        /// once none remain, it ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (FlushCount > 0)
            {
                OnSelectChangedEntity();
                Undo();
            }
            else
            {
                if (ObjectStart) ReSelectOnEnd = true;
                CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            FlangeDispTypeContextPanel p = new FlangeDispTypeContextPanel();
            p.InitContextPanel(panel);
            contextForm.Panel = p;
        }

        /// <summary>
        /// Choosing the context menu item applies the panel settings exactly as Enter does.
        /// </summary>
        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            OnEnter();
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            return IsSelectableEntity(entity);
        }

        /// <summary>
        /// A SingleLine item is replaced by the entities whose IDs GetSingleLineIDs returns for
        /// that item's viewport. IDs already collected, not found, or not selectable are skipped,
        /// so IDs {5, 7} where 7 cannot be found add only entity 5. Every other item is added only
        /// if it is selectable. The exact type comparison sends subclasses of SingleLine to the
        /// else branch.
        /// </summary>
        public DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities newEntity = new DbEntities();
            DbEntity de;
            SelectedEntity e;
            uint id;
            for (int i = 0; i < selectEntity.Items.Count; ++i)
            {
                e = selectEntity.Items[i];
                if (e.Entity.GetType() == typeof(SingleLine)) //SingleLine上のフィティングは変えられないのでOK
                {
                    List<uint> sl = ((SingleLine)e.Entity).GetSingleLineIDs(e.Viewport.ID);
                    if (sl != null)
                    {
                        foreach (uint i1 in sl)
                        {
                            id = i1;
                            if (!newEntity.Contains(id))
                            {
                                de = FindEntity(id);
                                if (de != null && IsSelectableEntity(de)) newEntity.Add(de);
                            }
                        }
                    }
                }
                else
                {
                    if (IsSelectableEntity(e.Entity)) newEntity.Add(e.Entity);
                }
            }
            return newEntity;
        }

        public void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        //選択可能な要素はFacilityEntityであること
        protected static bool IsSelectableEntity(DbEntity ent)
        {
            // Besides being a FacilityEntity, the entity must report EnablePropertyFlangeType as
            // true; anything else is rejected.
            FacilityEntity f = ent as FacilityEntity;
            if (f != null) return f.EnablePropertyFlangeType;
            return false;
        }
    }
}
