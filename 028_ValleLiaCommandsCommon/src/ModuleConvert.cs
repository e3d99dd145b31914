/*
 * Turns selected pipe entities into a piping module under one base entity, through a modal
 * settings dialog. OnCommandStatus gates the command. OnEnter then picks the base entity, grows
 * the selection by bend-route groups and calls Convert to show the dialog. Each dialog button
 * starts a pick keyed "Link", "Base", "Add" or "Remove". OnSpuitingEntity filters the candidates
 * and OnSpuitedEntity applies the pick. Both OnSpuitedEntity and OnCancelSpuitEntity call Convert
 * again, so the dialog reopens until it is confirmed or cancelled, with selectEntity, mode, dialog
 * and baseEntity carrying the state between callbacks.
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
    public class ModuleConvert : Command
    {
        private SelectEntity selectEntity;
        /// <summary>
        /// Filter key taken from cmd[3]. CanSelectEntity accepts entities only when it is "Pipe",
        /// so null or any other value lets nothing be selected.
        /// </summary>
        private string mode;
        private ModuleSettingDialog dialog;
        /// <summary>
        /// Entity that receives ConvertModule. OnEnter chooses it and a "Base" pick replaces it;
        /// while it is null, Convert changes nothing in the model.
        /// </summary>
        private Entity baseEntity = null;
        public ModuleConvert()
        {
            this.RubberColorInRubberEntities = true;
            return;
        }
        /// <summary>
        /// Enabled when nothing is selected. With a selection, each entity must pass
        /// CanSelectEntity, and the command is also disabled when the selection holds exactly one
        /// distinct ModuleID that is not 0. For example, IDs {0} or {0, 5} stay enabled, while {5}
        /// is disabled.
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
                UInt32Collection ids = new UInt32Collection();
                foreach (SelectedEntity sel in selectEntity.Items)
                {
                    if (!CanSelectEntity(mode, sel.Entity))
                    {
                        status.Enabled = false;
                        break;
                    }
                    if (ids.Contains(sel.Entity.ModuleID) == false)
                    {
                        ids.Add(sel.Entity.ModuleID);
                    }
                }
                if (ids.Count == 1)
                {
                    if (ids.Contains(0) == false)
                    {
                        status.Enabled = false;
                    }
                }
            }
            return;
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether entities were preselected. It lets OnEnter use the
            // tracked entity as the base, and it makes Convert end the command after a single
            // conversion.
            this.ObjectStart = (selectEntity.Count > 0);
            this.selectEntity = selectEntity;
            this.mode = null;
            if (cmd.Length >= 4)
            {
                this.mode = cmd[3];
            }
            // One dialog instance is reused for every reopen, so links inserted into it stay
            // across picks.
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
        /// <summary>
        /// Chooses the base in falling priority. First the tracked entity if it is a module base
        /// (preselection only), then the first selected module base. Next the tracked entity if it
        /// is not a SingleLine and is either not a FacilityEntity or displays a primitive
        /// (preselection only). Last, the first selected entity passing that same test. With no
        /// selection or no base found, the command ends.
        /// </summary>
        public override void OnEnter()
        {
            if (this.selectEntity.Count > 0)
            {
                this.baseEntity = null;
                if (this.ObjectStart == true)
                {
                    Entity entity = this.selectEntity.TrackerParam.Entity as Entity;
                    if (entity != null && entity.IsModuleBase == true)
                    {
                        this.baseEntity = entity;
                    }
                }

                if (this.baseEntity == null)
                {
                    foreach (SelectedEntity selectedEntity in this.selectEntity.Items)
                    {
                        Entity sel = selectedEntity.Entity as Entity;
                        if (sel != null && sel.IsModuleBase == true)
                        {
                            this.baseEntity = sel;
                            break;
                        }
                    }
                }

                if (this.ObjectStart == true && this.baseEntity == null && this.selectEntity.TrackerParam.Entity != null && this.selectEntity.TrackerParam.Entity.GetType() != typeof(SingleLine))
                {
                    var fentity = this.selectEntity.TrackerParam.Entity as FacilityEntity;
                    if (fentity == null || fentity.IsDisplayPrimitive() == true)
                    {
                        var selectedEntity = this.selectEntity.TrackerParam.Entity;
                        this.baseEntity = selectedEntity as Entity;
                    }
                }
                if (this.baseEntity == null)
                {
                    // A passing entity that is not an Entity resets baseEntity to null and the
                    // loop continues; only a non-null Entity stops it.
                    foreach (SelectedEntity selectedEntity in this.selectEntity.Items)
                    {
                        if (selectedEntity.Entity.GetType() != typeof(SingleLine))
                        {
                            FacilityEntity fentity = selectedEntity.Entity as FacilityEntity;
                            if (fentity == null || fentity.IsDisplayPrimitive() == true)
                            {
                                Entity sel = selectedEntity.Entity as Entity;
                                this.baseEntity = sel;
                                if (sel != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                Entity entity2 = this.baseEntity;
                if (entity2 == null)
                {
                    this.CommandEnd();
                    return;
                }
                // Only an existing module base seeds the dialog with its module data.
                if (entity2.IsModuleBase == true)
                {
                    this.dialog.SetModuleData(this.baseEntity.GetModuleData());
                }
                // Each selected entity pulls in its bend-route group when that group has more than
                // one member, so a route joins the module as a whole.
                foreach (DbEntity entity3 in this.selectEntity.GetEntities())
                {
                    DbEntities entities = Command.GetBendRouteEntities(entity3);
                    if (entities != null && entities.Count > 1)
                    {
                        this.selectEntity.Add(entities);
                    }
                }
                this.baseEntity.Backup();
                this.Convert();
            }
            else
            {
                this.CommandEnd();
            }
            return;
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = (this.SelectItem == this.selectEntity);
            return;
        }
        public override void OnBack()
        {
            // Back undoes flushed work when there is any; otherwise it leaves the command.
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
            return CanSelectEntity(this.mode, entity);
        }
        public override DbEntities OnSelectTogetherEntity(DbEntity entity, bool cancel)
        {
            return Command.GetBendRouteEntities(entity);
        }
        public override void OnSelectChangedEntity()
        {
            return;
        }
        /// <summary>
        /// Decides per pick key whether the entity under the cursor may be picked. "Link" needs a
        /// selected entity. "Base" needs a selected, non-SingleLine entity other than the current
        /// base that is not a FacilityEntity or displays a primitive. "Add" needs an unselected
        /// entity passing CanSelectEntity. Unknown keys return false.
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
                // Example: with the base in a bend-route group of three entities, the other two
                // pass the first test but are refused here because their group contains the base
                // ID.
                canSpuit = (this.selectEntity.ContainsEntity(entity.ID) == true && this.baseEntity.ID != entity.ID);
                if (canSpuit == true)
                {
                    DbEntities bendRouteEntities = Command.GetBendRouteEntities(entity);
                    if (bendRouteEntities != null)
                    {
                        canSpuit = (!bendRouteEntities.Contains(this.baseEntity.ID));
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
                // The link counts as accepted when either the modal result is OK or the form set
                // dialogResultIsOK.
                if (ValleLia.Application.ModalDialog.Show(form) == DialogResult.OK || form.dialogResultIsOK == true)
                {
                    string id = form.selectParameter;
                    PropertyInfo parameter = ValleLia.Application.PropertyInfos[id];
                    // A parameter ID with no PropertyInfo is skipped. Otherwise the row stores the
                    // entity ID, the parameter, its type as name and the entity's current text for
                    // it.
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
                // Pending entity updates are discarded before the base changes, and the new base
                // is backed up just as OnEnter backs up the first one.
                this.CancelUpdateEntities();
                Entity newBaseEntity = (Entity)entity;
                this.baseEntity = newBaseEntity;
                newBaseEntity.Backup();
            }
            else if (key == "Add")
            {
                DbEntities bendRouteEntities = Command.GetBendRouteEntities(entity);
                if (bendRouteEntities != null)
                {
                    this.selectEntity.Add(bendRouteEntities);
                }
                else
                {
                    this.selectEntity.Add(entity);
                }
            }
            else if (key == "Remove")
            {
                DbEntities entities = new DbEntities();
                entities.Add(entity);
                // The picked entity is expanded by IncludeSynonymousEntity with all three flags
                // set, and every resulting ID leaves the selection.
                this.IncludeSynonymousEntity(entities, true, true, true);
                this.selectEntity.Remove(entities.GetIDs());
            }
            this.Convert();
        }
        public override void OnCancelSpuitEntity(string key)
        {
            this.Convert();
        }
        /// <summary>
        /// Shows the dialog and acts on how it closed. Cancel ends the command. A button starts the
        /// matching pick and returns, and the pick callbacks call Convert again. Any other close
        /// converts the selection under baseEntity.
        /// </summary>
        private void Convert()
        {
            // The click flags are cleared before each show so that only a button pressed in this
            // showing counts. If several are set, the first in the order Link, Base, Add, Remove
            // wins.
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
                    // The module data is read from the selection before it is expanded. The same
                    // collection then goes through two ConvertModule passes. The first follows
                    // IncludeSynonymousEntity with the first two flags set. The second follows
                    // SingleLineResettingContainer and the call with only the third flag set. The
                    // flush afterwards is what OnBack's Undo reverts.
                    DbEntities entities = this.selectEntity.GetEntities();
                    PipeModuleData data = dialog.GetPipeModuleData(entities);
                    this.IncludeSynonymousEntity(entities, true, true, false);
                    this.baseEntity.ConvertModule(data, entities);
                    this.SingleLineResettingContainer(entities);
                    this.IncludeSynonymousEntity(entities, false, false, true);
                    this.baseEntity.ConvertModule(data, entities);
                    this.FlushUpdateEntities();
                }
                // The selection is emptied; a preselected start ends the command, otherwise
                // selection resumes for another conversion.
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
                this.OperationMessage = "配管モジュールに変換する要素を選択し、右クリックの｢確定(Enter)｣を選択します";
            }
            return;
        }

        /// <summary>
        /// Only mode "Pipe" admits anything, namely a FacilityEntity that is a pipe and not a
        /// junction; any other mode, including null, rejects every entity.
        /// </summary>
        private static bool CanSelectEntity(string mode, DbEntity entity)
        {
            if (mode == "Pipe")
            {
                FacilityEntity fentity = entity as FacilityEntity;
                return fentity != null && fentity.IsPipe() == true && fentity.IsJunction()==false;
            }

            return false;
        }
    }
}
