/*
 * Edits an existing piping module through the settings dialog and rebuilds the module when the
 * dialog is confirmed. Selection is single. OnSelectChangedEntity finds the picked entity's module
 * base, replaces the selection with all module members plus the base, and opens the dialog through
 * Setting. Dialog buttons start "Link", "Base", "Add" or "Remove" picks whose callbacks reopen the
 * dialog. A base change is held in newBaseEntity and applied only when Setting rebuilds the
 * module, after the old base has called ReleaseModule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;

namespace ValleLia.Commands.Common
{
    public class ModuleSetting : Command
    {
        private SelectEntity selectEntity;
        private string mode;
        private ModuleSettingDialog dialog;
        private Entity baseEntity = null;
        /// <summary>
        /// Pending base from a "Base" pick; null keeps baseEntity. Setting moves it into baseEntity
        /// and clears it.
        /// </summary>
        private Entity newBaseEntity = null;
        public ModuleSetting()
        {
            this.EnterByObjectStart = false;
            this.RubberColorInRubberEntities = true;
            return;
        }
        /// <summary>
        /// Enabled when nothing is selected. Otherwise every selected entity must be a module
        /// member passing CanSelectEntity, and all must carry the ModuleID of the module base found
        /// for the first one. For example, IDs 7, 7 with a base ModuleID of 7 stay enabled, while
        /// 7, 9 disable the command.
        /// </summary>
        public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = true;
            if (selectEntity.Count > 0)
            {
                string mode = null;
                if (cmd.Length >= 4)
                {
                    mode = cmd[3];
                }
                DbEntity block = null;
                foreach (SelectedEntity selectedEntity in selectEntity.Items)
                {
                    if (selectedEntity.Entity.IsModule == false || !CanSelectEntity(mode, selectedEntity.Entity))
                    {
                        status.Enabled = false;
                        break;
                    }
                    // Once a base has been found, later entities are only compared against it. If
                    // the first entity yields no base, the next one is tried as the reference.
                    if (block != null)
                    {
                        uint moduleID = selectedEntity.Entity.ModuleID;
                        if (block.ModuleID != moduleID)
                        {
                            status.Enabled = false;
                            break;
                        }
                        continue;
                    }
                    block = selectedEntity.Entity.GetModuleBaseEntity();
                }
            }
            return;
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.ObjectStart = (selectEntity.Count > 0);
            this.selectEntity = selectEntity;
            // One click identifies one module; OnSelectChangedEntity then widens the selection to
            // the whole module.
            selectEntity.SetSingleSelect();
            this.mode = null;
            if (cmd.Length >= 4)
            {
                this.mode = cmd[3];
            }
            this.dialog = new ModuleSettingDialog(this.Database);
            this.dialog.Text = this.Name;
            return true;
        }
        public override void OnStart()
        {
            this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.SELECT;
            this.SelectItem = this.selectEntity;
            this.SetOperationMessage();
            return;
        }
        public override void OnEnd()
        {
            return;
        }
        public override void OnEnter()
        {
            // Enter only ends the command; the editing itself starts from OnSelectChangedEntity.
            this.CommandEnd();
            return;
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            return;
        }
        public override void OnBack()
        {
            if (this.FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
            return;
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            return;
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            return;
        }
        public override bool OnSelectingEntity(DbEntity entity)
        {
            return (entity.IsModule && CanSelectEntity(this.mode, entity));
        }
        /// <summary>
        /// Takes the first selected entity with a non-null module base and makes that base the
        /// baseEntity. It swaps the selection for all module entities plus the base, loads the
        /// dialog with the module data, backs up the base and opens the dialog. If no entity yields
        /// a base, nothing happens.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (this.selectEntity.Count > 0)
            {
                this.baseEntity = null;
                foreach (SelectedEntity selectedEntity in this.selectEntity.Items)
                {
                    Entity sel = selectedEntity.Entity.GetModuleBaseEntity() as Entity;
                    this.baseEntity = sel;
                    if (sel != null)
                    {
                        break;
                    }
                }

                if (this.baseEntity != null)
                {
                    this.selectEntity.Clear();
                    DbEntities entities = this.baseEntity.GetModuleEntities();
                    entities.Add(this.baseEntity);
                    this.selectEntity.Add(entities);
                    dialog.SetModuleData(this.baseEntity.GetModuleData());
                    this.baseEntity.Backup();
                    this.Setting();
                }
            }
        }
        /// <summary>
        /// Uses the same pick rules as in module conversion, except that "Base" and "Remove"
        /// compare against the pending newBaseEntity when one exists. For "Base", this keeps the
        /// original baseEntity pickable while a new base is pending, so the user can switch back.
        /// </summary>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            bool canSpuit = false;
            if (key == "Link")
            {// リンク
                canSpuit = this.selectEntity.ContainsEntity(entity.ID);
            }
            else if (key == "Base")
            {
                FacilityEntity fentity = entity as FacilityEntity;
                if (fentity == null || fentity.IsDisplayPrimitive() == true)
                {
                    if (this.newBaseEntity != null)
                        canSpuit = (this.selectEntity.ContainsEntity(entity.ID) && this.newBaseEntity.ID != entity.ID && entity.GetType() != typeof(SingleLine));
                    else
                        canSpuit = (this.selectEntity.ContainsEntity(entity.ID) && this.baseEntity.ID != entity.ID && entity.GetType() != typeof(SingleLine));
                }
            }
            else if (key == "Add")
            {
                if (this.selectEntity.ContainsEntity(entity.ID) == false)
                {
                    canSpuit = CanSelectEntity(this.mode, entity);
                }
            }
            else if (key == "Remove")
            {
                Entity baseEntity = this.newBaseEntity != null ? this.newBaseEntity : this.baseEntity;
                canSpuit = (this.selectEntity.ContainsEntity(entity.ID) == true && baseEntity.ID != entity.ID);
                if (canSpuit == true)
                {
                    DbEntities bendRouteEntities = Command.GetBendRouteEntities(entity);
                    if (bendRouteEntities != null)
                    {
                        canSpuit = (!bendRouteEntities.Contains(baseEntity.ID));
                    }
                }
            }

            return canSpuit;
        }
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (key == "Link")
            {// リンク
                var form = new TextLinkDialog();
                form.dbEntity = entity;
                form.IsModule = true;
                if (ValleLia.Application.ModalDialog.Show(form) == DialogResult.OK || form.dialogResultIsOK == true)
                {
                    string id = form.selectParameter;
                    PropertyInfo parameter = ValleLia.Application.PropertyInfos[id];
                    if (parameter != null)
                    {
                        string name = form.selectParameterType;
                        string value = entity.GetPropertyText(parameter, form.selectParameterType);
                        this.dialog.InsertLink("", entity.ID, form.selectParameter, name, value);
                    }
                }
            }
            else if (key == "Base")
            {
                this.CancelUpdateEntities();

                // Picking the original base cancels the pending change, and any other entity
                // becomes the pending base. Either way the chosen entity is backed up after
                // pending updates are discarded.
                uint id = this.baseEntity.ID;
                if (entity.ID == id)
                {
                    this.newBaseEntity = null;
                    this.baseEntity.Backup();
                }
                else
                {
                    Entity newBaseEntity = (Entity)entity;
                    this.newBaseEntity = newBaseEntity;
                    newBaseEntity.Backup();
                }

            }
            else if (key == "Add")
            {
                DbEntities entities = new DbEntities();
                entities.Add(entity);
                // The picked entity is expanded by IncludeSynonymousEntity with only the second
                // flag set. A SingleLine is additionally passed to Add on its own.
                this.IncludeSynonymousEntity(entities, false, true, false);
                this.selectEntity.Add(entities);
                if (entity.GetType() == typeof(SingleLine))
                    this.selectEntity.Add(entity);
            }
            else if (key == "Remove")
            {
                DbEntities entities = new DbEntities();
                entities.Add(entity);
                // All three flags widen the removal so that related entities leave the selection
                // with the picked one.
                this.IncludeSynonymousEntity(entities, true, true, true);
                this.selectEntity.Remove(entities.GetIDs());
            }
            this.Setting();
        }
        public override void OnCancelSpuitEntity(string key)
        {
            this.Setting();
        }
        /// <summary>
        /// Runs the same dialog loop as ModuleConvert.Convert, but on confirmation it rebuilds the
        /// existing module instead of creating one.
        /// </summary>
        private void Setting()
        {
            this.dialog.LinkButtonClicked = false;
            this.dialog.ChangeBaseClicked = false;
            this.dialog.AddClicked = false;
            this.dialog.RemoveClicked = false;
            if (ValleLia.Application.ModalDialog.Show(this.dialog) == DialogResult.Cancel)
            {
                this.CommandEnd();
                return;
            }

            ModuleSettingDialog dialog = this.dialog;
            if (dialog.LinkButtonClicked == true)
            {// リンク
                this.StartSpuit("Link", "リンクする要素を選択します", "SelectEntityLink", true);
                return;
            }
            else if (dialog.ChangeBaseClicked == true)
            {// 基準要素
                this.StartSpuit("Base", "基準要素を選択します", "SelectEntity", true);
                return;
            }
            else if (dialog.AddClicked == true)
            {// 追加
                this.StartSpuit("Add", "モジュールに追加する要素を選択します", "SelectEntityAdd", true);
                return;
            }
            else if (dialog.RemoveClicked == true)
            {// 解除
                this.StartSpuit("Remove", "モジュールから解除する要素を選択します", "SelectEntitySub", true);
                return;
            }
            else
            {
                if (this.baseEntity != null)
                {
                    // The module data comes from the full selection, SingleLines included, before
                    // the old base calls ReleaseModule. Only then is a pending base swapped in, so
                    // the rebuild below runs on the new base.
                    DbEntities entities0 = this.selectEntity.GetEntities();
                    PipeModuleData data = dialog.GetPipeModuleData(entities0);

                    this.baseEntity.ReleaseModule();

                    if (this.newBaseEntity != null)
                        this.baseEntity = this.newBaseEntity;
                    this.newBaseEntity = null;

                    // SingleLine entities are left out of the list for the two ConvertModule
                    // passes. The passes match ModuleConvert: expand with the first two flags,
                    // convert, reset single-line containers, expand with the third flag, convert
                    // again, then flush.
                    var entities = new DbEntities();
                    foreach (DbEntity entity in entities0)
                    {
                        if (entity.GetType() != typeof(SingleLine))
                            entities.Add(entity);
                    }
                    this.IncludeSynonymousEntity(entities, true, true, false);
                    this.baseEntity.ConvertModule(data, entities);
                    this.SingleLineResettingContainer(entities);
                    this.IncludeSynonymousEntity(entities, false, false, true);
                    this.baseEntity.ConvertModule(data, entities);
                    this.FlushUpdateEntities();
                }
                // The selection is emptied; a preselected start ends the command, otherwise
                // selection resumes for the next module.
                this.selectEntity.Clear();
                if (this.ObjectStart == true)
                {
                    this.CommandEnd();
                }
                else
                {
                    this.SelectItem = this.selectEntity;
                }
            }
            return;
        }
        private void SetOperationMessage()
        {
            if (this.SelectItem == this.selectEntity)
            {
                this.OperationMessage = "設定する配管モジュールを選択します";
            }
            return;
        }

        /// <summary>
        /// Only "Pipe" mode accepts anything, namely a pipe FacilityEntity that is not a junction;
        /// any other mode rejects every entity.
        /// </summary>
        private static bool CanSelectEntity(string mode, DbEntity entity)
        {
            if (mode == "Pipe")
            {
                FacilityEntity fentity = entity as FacilityEntity;
                return fentity != null && fentity.IsPipe() == true && fentity.IsJunction() == false;
            }

            return false;
        }
    }
}
