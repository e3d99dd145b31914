/*
 * Runs the dialogs that edit the entity tree panel's settings. The second argument picks a mode.
 * OnStart clones the document's current settings, so the dialogs work on a copy. Only an OK result
 * assigns the copy back to the panel, saves it and refreshes the panel. An Abort result starts a
 * dropper pick instead of ending. After the pick or its cancellation, the same dialog instance is
 * shown again with its edits kept, until another result ends the command.
 */
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Commands.Drawing;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands.Drawing
{
    public class EntityTreeSetting : Command
    {
        private enum Mode
        {
            Add,
            Edit,
            Copy,
            Delete,
            Order,
            Import,
            Export,
            Property,
        };
        /// <summary>
        /// The field's default is Add, so an unmatched args[1] starts the command in Add mode.
        /// </summary>
        private Mode mode;
        private EntityTreeSettings entityTreeSettings;
        /// <summary>
        /// Kept between dialog rounds so that a dropper pick resumes the same dialog; cleared when
        /// the command ends.
        /// </summary>
        private ValleLia.Drawing.EntityTreeSettingsDialog settingDialog;
        private ValleLia.Drawing.EntityTreeSettingsEditPropertyCategoryDialog propertySettingDialog;


        //--------------------------
        // Command
        //--------------------------
        public EntityTreeSetting() : base()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // args[1] is the mode name; with fewer than two arguments the command does not start.
            if (args.Length < 2)
                return false;

            if (args[1] == "Add")
            {
                this.mode = Mode.Add;
            }
            else if (args[1] == "Edit")
            {
                this.mode = Mode.Edit;
            }
            else if (args[1] == "Copy")
            {
                this.mode = Mode.Copy;
            }
            else if(args[1]=="Property")
            {
                this.mode = Mode.Property;
            }

            // 常に起動
            return true;
        }
        public override void OnStart()
        {
            EntityTreeSettings entityTreeSettings = ((Document)base.Document).EntityTreePanel.Settings.Clone();
            this.entityTreeSettings = entityTreeSettings;
            // External value lists are removed from the working copy before any dialog sees it.
            entityTreeSettings.RemoveExternalSettingValueList();

            switch (this.mode)
            {
                case Mode.Add:
                    this.AddSetting();
                    break;
                case Mode.Edit:
                    this.EditSetting();
                    break;
                case Mode.Copy:
                    this.CopySetting();
                    break;
                case Mode.Property:
                    this.PropertySetting();
                    break;

            }
        }
        public override void OnEnd()
        {
        }
        public override bool OnSpuitingEntity(string key,DbEntity entity)
        {
            return true;
        }
        /// <summary>
        /// After a dropper pick, lists the entity's property IDs with their CSV export texts in a
        /// single-selection dialog. On OK the chosen IDs go to whichever settings dialog exists. In
        /// every case the mode's dialog is then shown again.
        /// </summary>
        public override void OnSpuitedEntity(string key,DbEntity entity)
        {
            ValleLia.Commands.PropertyExportPropertySelectDialog dlg = new ValleLia.Commands.PropertyExportPropertySelectDialog();
            dlg.AddPropertyValueColumn();

            dlg.OneSelectMode = true;
            dlg.DbEntity = entity;
            dlg.PropertyValues = this.GetPropertyValues(entity);

            if (ModalDialog.Show(dlg) == DialogResult.OK)
            {
                if (this.settingDialog != null)
                {
                    this.settingDialog.SpuitedProperty(dlg.GetSelectPropertyIDs());
                }
                if (this.propertySettingDialog != null)
                {
                    this.propertySettingDialog.SpuitedProperty(dlg.GetSelectPropertyIDs());
                }
            }
            this.ShowDialog();
        }
        public override void OnCancelSpuitEntity(string key)
        {
            this.ShowDialog();
        }
        //--------------------------
        // Dialog
        //--------------------------
        private void AddSetting()
        {
            // Add and Copy first prepare a new or copied value list on the working copy; Edit
            // opens the copy unchanged.
            this.entityTreeSettings.NewValueList();
            this.ShowSettingDialog();
        }
        private void EditSetting()
        {
            this.ShowSettingDialog();
        }
        private void CopySetting()
        {
            this.entityTreeSettings.CopyValueList();
            this.ShowSettingDialog();
        }
        private void PropertySetting()
        {
            this.ShowPropertySettingDialog();
        }

        /// <summary>
        /// Reopens the dialog for the mode after a dropper pick; Add, Edit and Copy share the
        /// settings dialog.
        /// </summary>
        private void ShowDialog()
        {
            switch (this.mode)
            {
                case Mode.Add:
                case Mode.Edit:
                case Mode.Copy:
                    this.ShowSettingDialog();
                    break;
                case Mode.Property:
                    this.ShowPropertySettingDialog();
                    break;
            }
        }

        private void ShowSettingDialog()
        {
            if (this.settingDialog == null)
            {
                EntityTreeSettings entityTreeSettings = this.entityTreeSettings;
                EntityTreeSettingsDialog settingDialog = new EntityTreeSettingsDialog((Document)base.Document, entityTreeSettings);
                this.settingDialog = settingDialog;

                // Edit mode is applied only when the dialog is first created, not when it is
                // reopened after a pick.
                if (this.mode == Mode.Edit)
                {
                    settingDialog.SetEditMode();
                }
            }
            DialogResult result = ModalDialog.Show(this.settingDialog, "Cmd.EntityTreePanel.EntityTreeSettingsDialog");
            if (result == DialogResult.OK)
            {
                if (this.mode == Mode.Edit)
                {
                    // The rename must run before the panel's settings are replaced, because the
                    // old kind name is read from the panel's current settings.
                    string srcKindName = ((Document)base.Document).EntityTreePanel.Settings.GetKindName();
                    string newKindName = this.entityTreeSettings.GetKindName();
                    ToRebroToGoInfo.ReplaceSettingName(base.Settings, srcKindName, newKindName);

                }

                EntityTreeSettings entityTreeSettings = this.entityTreeSettings;
                ((Document)base.Document).EntityTreePanel.Settings = entityTreeSettings;

                ((Document)base.Document).EntityTreeSettingsSave();
                ((Document)base.Document).EntityTreePanel.UpdateKindNameControl((string)null);
            }
            else if (result == DialogResult.Abort)
            {
                // Abort means the dialog asked for a dropper pick. The command stays active with
                // the dialog kept, and OnSpuitedEntity or OnCancelSpuitEntity reopens it.
                base.StartSpuit("Property", "追加するプロパティを参照する要素を選択します", "Dropper", true);
                return;
            }
            // Any result other than Abort, including Cancel, discards the dialog and ends the
            // command; without OK the working copy is dropped.
            this.settingDialog = (EntityTreeSettingsDialog)null;
            base.CommandEnd();
        }
        private void ShowPropertySettingDialog()
        {
            if (this.propertySettingDialog == null)
            {
                EntityTreeSettings entityTreeSettings = this.entityTreeSettings;
                // The property dialog also receives the application's property definitions and the
                // document's loaded external custom property names.
                EntityTreeSettingsEditPropertyCategoryDialog dialog = new EntityTreeSettingsEditPropertyCategoryDialog(entityTreeSettings, ValleLia.Application.PropertyInfos, ((Document)base.Document).GetLoadedExternalCustomPropertyNames());
                this.propertySettingDialog = dialog;
                dialog.ZoneCategories = this.GetCategoryNamesWithExternal();
                dialog.CustomPropertySettings = this.CustomPropertySettings;
            }

            DialogResult result = ModalDialog.Show(this.propertySettingDialog, "Cmd.EntityTreePanel.EntityTreeSettingsEditPropertyCategoryDialog");
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                EntityTreeSettings entityTreeSettings = this.entityTreeSettings;
                ((Document)base.Document).EntityTreePanel.Settings = entityTreeSettings;

                ((Document)base.Document).EntityTreeSettingsSave();
                ((Document)base.Document).EntityTreePanel.UpdateEntityList();
            }
            else if(result == DialogResult.Abort)
            {
                this.StartSpuit("Property", "追加するプロパティを参照する要素を選択します", "Dropper", true);
                return;
            }
            this.propertySettingDialog = null;
            base.CommandEnd();
        }

        private Dictionary<string, string> GetPropertyValues(DbEntity entity)
        {
            // Maps each property ID of the entity to its CSV export text; a repeated ID keeps the
            // last text.
            Dictionary<string, string> resultDic = new Dictionary<string, string>();

            foreach (string propertyID in entity.GetPropertyIDs())
            {
                resultDic[propertyID] = entity.GetPropertyTextForCSVExport(propertyID);
            }

            GC.KeepAlive(this);
            return resultDic;
        }

    }
}
