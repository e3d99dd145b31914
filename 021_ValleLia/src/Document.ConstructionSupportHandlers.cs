/*
 * Command handlers for a Document, each On method paired with a Status method that fills a
 * CommandStatus for the same command. The parts outline handlers rebuild a three-level grouping of
 * outline items from aggregate data, and merge the 部材情報 properties of the selected entities into
 * one property set for the outline property panel. The check mode handlers switch check mode,
 * apply and save an edited copy of the database's CheckModeSetting, then redraw;
 * OnCheckModeSetting opens a settings drop-down on a prepared copy of that setting. The remaining
 * handlers toggle shading walk mode, the marker dialog, progress management (by issuing the
 * CheckModeType commands) and two boolean display flags kept in the database settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Commands.Fabricate;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Docking;
using ValleLia.Commands;
using ValleLia.Math;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
    {
        #region 共通のコマンド
        /// <summary>
        /// Builds one property set shared by all selected outline entities. args holds pairs
        /// starting at index 1, each a database number followed by a list of entity ids, and
        /// args[0] is not read; with fewer than three arguments no pair exists and nothing is sent.
        /// </summary>
        public void OnShadingPartsOutlineSelectChanged(string[] cmd, string[] args)
        {
            if (args.Length >= 3)
            {
                {
                    //選択したアイテムから、DbEntityのリストを作り、そこから共通のプロパティを出力し、部材アウトラインのプロパティパネルに渡す
                    Dictionary<uint, DbEntities> entitiesTable = new Dictionary<uint, DbEntities>();
                    bool isSingle = true;
                    // The bound i < args.Length - 1 keeps args[i + 1] in range, so a trailing
                    // unpaired element is ignored. Example: with five args the pairs read are
                    // (1,2) and (3,4).
                    for (int i = 1; i < args.Length - 1; i += 2)
                    {
                        uint number = StringConvert.ToUInt32(args[i]);
                        uint[] ids = StringConvert.ToUInt32Array(args[i + 1]);

                        // The entry is created before the database is resolved, so an unknown
                        // number still leaves an empty list, and a number repeated later replaces
                        // the earlier pair's entities instead of adding to them.
                        entitiesTable[number] = new DbEntities();
                        Database database;
                        // Number 0 is this document's own database; any other number must be a
                        // loaded external reference, otherwise the pair is skipped.
                        if (number == 0)
                        {
                            database = this.database;
                        }
                        else if (this.database.ExternalReferenceDatabases.Contains(number))
                        {
                            database = this.database.ExternalReferenceDatabases.Find(number).Database;
                        }
                        else
                        {
                            continue;
                        }

                        for (int j = 0; j < ids.Length; j++)
                        {
                            uint id = ids[j];
                            // Ids that are not found or are not FacilityEntity give null here and
                            // are dropped without notice.
                            FacilityEntity entity = database.FindEntity(id) as FacilityEntity;
                            if (entity != null)
                            {
                                entitiesTable[number].Add(entity);
                            }
                        }

                        // isSingle turns false once the own database yields at least one entity,
                        // and stays false; entities from external references alone leave it true.
                        if (number == 0)
                        {
                            if (entitiesTable[0].Count > 0)
                            {
                                isSingle = false;
                            }
                        }
                    }

                    var props = new Shading.PartsProperties(isSingle);
                    // isFirst is false only while the first entity is processed; that entity seeds
                    // the property list, and every later entity can only blank or remove entries.
                    bool isFirst = false;

                    {
                        int index = 0;
                        foreach (uint number in entitiesTable.Keys)
                        {
                            foreach (var dbEntity in entitiesTable[number].Values)
                            {
                                StringCollection propList = new StringCollection();

                                var entity = (FacilityEntity)dbEntity;
                                StringCollection propIds = entity.GetPropertyIDs();
                                var infos = Application.PropertyInfos.GetInfos(propIds, false);
                                for (int i = 0; i < infos.Length; i++)
                                {
                                    var info = infos[i];
                                    if (info == null)
                                        continue;
                                    // Only properties in the 部材情報 category are merged, and
                                    // Parts.PartsStemCode is excluded.
                                    if (info.Category != "部材情報")
                                        continue;
                                    if (info.ID == "Parts.PartsStemCode")
                                        continue;

                                    string propertyName = info.Name;
                                    {
                                        // When the entity reports a unit for the parameter, the
                                        // shown name becomes ParameterName[unit], e.g. parameter W
                                        // with unit mm shows as W[mm]; the Key stays info.Name, so
                                        // entities are still matched by name.
                                        string unit = entity.GetParameterUnit(info.ParameterName);
                                        if (!string.IsNullOrEmpty(unit))
                                        {
                                            propertyName = info.ParameterName + "[" + unit + "]";
                                        }
                                    }
                                    string value = entity.GetPropertyText(info);
                                    // A null text is treated as empty so it compares equal to
                                    // other empty values.
                                    if (value == null)
                                        value = "";
                                    if (isFirst == false)
                                    {
                                        var prop = new Shading.PartsProperty();
                                        prop.Key = info.Name;
                                        prop.Name = propertyName;
                                        prop.Value = value;
                                        prop.ParameterName = info.ParameterName;
                                        props.Properties.Add(prop);
                                    }
                                    else
                                    {
                                        // For later entities a property whose value differs from
                                        // the stored one is blanked, and each name still present
                                        // is recorded in propList.
                                        if (props.ContainsKey(info.Name))
                                        {
                                            if (props.get_Value(info.Name) != value)
                                            {
                                                props.set_Value(info.Name, "");
                                            }
                                            propList.Add(info.Name);
                                        }
                                    }
                                }
                                // Names the current entity lacks are removed, so the result is the
                                // intersection of all entities' properties. Example: first
                                // A=10,B=20; second A=10,B=30 gives A=10,B=""; a third entity
                                // without A leaves only B="".
                                if (isFirst && propList.Count < props.Count)
                                {
                                    StringCollection removeList = new StringCollection();
                                    foreach (var prop in props.Properties)
                                    {
                                        if (!propList.Contains(prop.Key))
                                        {
                                            removeList.Add(prop.Key);
                                        }
                                    }
                                    foreach (var propertyKey in removeList)
                                    {
                                        props.Remove(propertyKey);
                                    }
                                }
                                isFirst = true;
                                index++;
                            }
                        }
                    }

                    // Here database is the document's field, not the loop's local, so the merged
                    // set goes to the own database even when every entity came from an external
                    // reference; an empty selection sends an empty set.
                    database.ShadingPartsOutlinePropertiesUpdate(props);
                }
                // Keeps this Document reachable until the handler has finished.
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 部材アウトラインの選択変更の状態変更用コマンドメソッドです
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="status"></param>
        public void OnShadingPartsOutlineSelectChangedStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Rebuilds Database.PartsOutlines from scratch: each item is filed under GroupKey plus
        /// Group1, then Group2, then the entity's PartsCode, and the tree is sorted and marked
        /// initialized before ShadingPartsOutlineUpdate is called.
        /// </summary>
        public void OnShadingPartsOutlineUpdate(string[] cmd, string[] args)
        {
            {
                var items = GetPartsOutlineItems();
                // Clearing first means no group from a previous run survives; an item whose entity
                // yields no aggregate data is left out of the rebuilt tree.
                Database.PartsOutlines.Clear();
                foreach (var item in items)
                {
                    FacilityEntity entity;
                    // ExternalID 0 means the entity lives in this document; otherwise it is looked
                    // up in the external reference database with that number.
                    if (item.ExternalID == 0)
                    {
                        uint id = item.EntityID;
                        entity = (FacilityEntity)Database.FindEntity(id);
                    }
                    else
                    {
                        uint externalID = item.ExternalID;
                        uint id = item.EntityID;
                        entity = (FacilityEntity)Database.ExternalReferenceDatabases.Find(externalID).Database.FindEntity(id);
                    }
                    // Only the first aggregate record is used; external data and properties are
                    // included, while custom properties, zone data and parts information are
                    // skipped.
                    AggregateArg arg = new AggregateArg();
                    arg.IsContainExternal = true;
                    arg.IsProperty = true;
                    arg.SkipCustomProperty = true;
                    arg.SkipZoneData = true;
                    arg.SkipPartsInformation = true;
                    var datas = entity.GetAggregateData(arg);
                    if (datas != null && datas.Length > 0)
                    {
                        var data = datas[0];
                        // GroupKey is used as it comes, while empty Group1, Group2 and parts codes
                        // are turned into empty strings so null and empty share one node.
                        string group1Key = data.GetData("GroupKey");
                        string group2Value = data.GetData("Group1");
                        if (string.IsNullOrEmpty(group2Value))
                        {
                            group2Value = "";
                        }
                        Shading.PartsOutlineGroup1 group1;
                        // Each level is looked up before it is added, so items with equal keys
                        // share a node. Example: two items with GroupKey K, Group1 A, Group2 B and
                        // parts code P1 end up in the same PartsOutlineCode node.
                        if (Database.PartsOutlines.Contains(group1Key, group2Value))
                        {
                            group1 = Database.PartsOutlines.get_PartsOutlineGroup1(group1Key, group2Value);
                        }
                        else
                        {
                            group1 = Database.PartsOutlines.Add(group1Key, group2Value);
                        }
                        string group2Key = data.GetData("Group2");
                        if (string.IsNullOrEmpty(group2Key))
                        {
                            group2Key = "";
                        }
                        Shading.PartsOutlineGroup2 group2;
                        if (group1.Contains(group2Key))
                        {
                            group2 = group1.get_PartsOutlineGroup2(group2Key);
                        }
                        else
                        {
                            group2 = group1.Add(group2Key);
                        }
                        string partsCode = entity.PartsCode;
                        if (string.IsNullOrEmpty(partsCode))
                        {
                            partsCode = "";
                        }
                        Shading.PartsOutlineCode partsCodeGroup;
                        if (group2.Contains(partsCode))
                        {
                            partsCodeGroup = group2.get_PartsOutlineCode(partsCode);
                        }
                        else
                        {
                            partsCodeGroup = group2.Add(partsCode);
                        }
                        partsCodeGroup.Add(item);
                    }
                }
                // Sorting and setting IsInitialized come first, so the update call below sees a
                // complete, sorted tree.
                Database.PartsOutlines.Sort();
                Database.PartsOutlines.IsInitialized = true;
                Database.ShadingPartsOutlineUpdate();
            }
            GC.KeepAlive(this);
        }
        public void OnShadingPartsOutlineUpdateStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 再作図通知処理
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        public void OnUpdateDrawEntity(string[] cmd, string[] args)
        {
            SetUpdateDrawEntity();
        }
        /// <summary>
        /// 再作図通知処理状態変更
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="status"></param>
        public void OnUpdateDrawEntityStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Check mode can be switched only in plan drawing mode.
        /// </summary>
        public void OnCheckModeStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = drawingMode == DrawingMode.Plan;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Switches check mode according to cmd[2], which is either CheckModeOff or a
        /// CheckModeTypes name; with fewer than three cmd parts nothing changes, not even the
        /// redraw.
        /// </summary>
        public void OnCheckModeType(string[] cmd, string[] args)
        {
            CheckModeSetting checkModeSetting = null;

            if (cmd.Length >= 3)
            {
                // Turning off clears only Database.CheckMode and the progress management main
                // check; the stored CheckModeSetting is not edited or saved here.
                if (cmd[2] == "CheckModeOff")
                {
                    Database.CheckMode = false;
                    progressManagementPanel.SetMainCheck(false);
                }
                else
                {
                    Database.CheckMode = true;
                    var checkModeType = StringConvert.ToEnum<CheckModeSetting.CheckModeTypes>(cmd[2]);

                    // All edits are made on a clone; the database's CheckModeSetting changes only
                    // through SetCheckModeSetting below, after which it is saved to the database
                    // settings.
                    checkModeSetting = database.CheckModeSetting.Clone();
                    checkModeSetting.CheckModeType = checkModeType;

                    if (checkModeSetting.IsFloorCheckMode())
                    {
                        // Floor-based modes refresh their floor data through the ref argument
                        // before the setting is applied.
                        ReloadCheckModeFloorSetting(ref checkModeSetting);
                    }
                    // For most typed modes args[1] names the item to check: a tree folder, custom
                    // property, external property, zone category or CaltaNoBIM property. Only the
                    // entity tree mode falls back to an empty folder name when args[1] is missing;
                    // the others keep the value from the clone.
                    if (checkModeSetting.IsEntityTreeCheckMode())
                    {
                        mainForm.EntityTreeBar.IsShowSelected = true;
                        if (args.Length >= 2)
                        {
                            string folderName = args[1];
                            EntityTreePanel.CheckModeToSelectedIndexChanged(folderName);
                        }
                        else
                        {
                            string folderName = "";
                            EntityTreePanel.CheckModeToSelectedIndexChanged(folderName);
                        }
                    }
                    if (checkModeSetting.IsCustomPropertyCheckMode())
                    {
                        if (args.Length >= 2)
                        {
                            checkModeSetting.CheckCustomProperty = args[1];
                        }
                    }
                    if (checkModeSetting.IsExternalPropertyCheckMode())
                    {
                        if (args.Length >= 2)
                        {
                            checkModeSetting.SetCheckExternalProperty(args[1]);
                        }
                    }
                    if (checkModeSetting.IsZoneCheckMode() || checkModeSetting.IsBoardTerritoryCheckMode())
                    {
                        if (args.Length >= 2)
                        {
                            checkModeSetting.CheckZoneCategory = args[1];
                        }
                    }
                    // Progress management also opens its panel in addition to setting the mode.
                    if (checkModeSetting.IsProgressManagementCheckMode())
                    {
                        this.mainForm.ProgressManagementBar.IsShowSelected = true;
                    }
                    if (checkModeSetting.IsCaltaNoBIMCheckMode())
                    {
                        if (args.Length >= 2)
                        {
                            checkModeSetting.CheckCaltaNoBIMProperty = args[1];
                        }
                    }

                    var checkModeDocument = this.database;
                    this.database.CheckModeSetting.SetCheckModeSetting(checkModeSetting);
                    this.database.CheckModeSetting.Save(checkModeDocument.Settings);

                    // Marks the database dirty so the mode change counts as a modification, then
                    // refreshes the status bar.
                    this.database.SetDirty(true, false);
                    this.mainForm.UpdateStatusBar();

                    // The progress panel's main check is on only for ProgressManagement and off
                    // for every other type.
                    bool isMainCheck = checkModeType == CheckModeSetting.CheckModeTypes.ProgressManagement;
                    progressManagementPanel.SetMainCheck(isMainCheck);
                }
                // Both branches end by requesting an entity redraw, refreshing shading entities
                // and redrawing shading, in that order.
                SetUpdateDrawEntity();
                UpdateShadingEntity();
                RedrawShading();
            }
        }

        /// <summary>
        /// Enabled follows plan mode, and with fewer than three cmd parts Checked is left as the
        /// caller set it.
        /// </summary>
        public void OnCheckModeTypeStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = drawingMode == DrawingMode.Plan;

            if (cmd.Length < 3)
            {
                GC.KeepAlive(this);
                return;
            }
            if (cmd[2] == "CheckModeOff")
            {
                // The off entry is checked whenever check mode is not active.
                status.Checked = !database.CheckModeSetting.CheckMode;
            }
            else
            {
                var checkModeType = StringConvert.ToEnum<CheckModeSetting.CheckModeTypes>(cmd[2]);
                // Without args the entry is checked only when its type is the active type and
                // check mode is on.
                if (args.Length < 2)
                {
                    status.Checked = database.CheckModeSetting.CheckModeType == checkModeType && database.CheckModeSetting.CheckMode ? true : false;
                }
                else
                {
                    // With args the entry is checked when args[1] matches the stored item for its
                    // type, whether or not check mode is on; types with no case below stay
                    // unchecked. Example: CustomPropertyWithWarning with args[1] X is checked when
                    // CheckCustomProperty is X.
                    status.Checked = false;
                    if (checkModeType == CheckModeSetting.CheckModeTypes.CustomPropertyWithWarning)
                    {
                        var fieldName = args[1];
                        if (database.CheckModeSetting.CheckCustomProperty == fieldName)
                        {
                            status.Checked = true;
                        }
                    }
                    else if (checkModeType == CheckModeSetting.CheckModeTypes.ZoneWithWarning)
                    {
                        var categoryName = args[1];
                        if (database.CheckModeSetting.CheckZoneCategory == categoryName)
                        {
                            status.Checked = true;
                        }
                    }
                    else if (checkModeType == CheckModeSetting.CheckModeTypes.EntityTree)
                    {
                        var folderName = args[1];
                        // Entity tree entries compare against the folder currently selected in the
                        // tree panel, not against the stored setting.
                        if (EntityTreePanel.GetSelectKindName() == folderName)
                        {
                            status.Checked = true;
                        }
                    }
                    else if (checkModeType == CheckModeSetting.CheckModeTypes.ExternalPropertyWithWarning)
                    {
                        // An extra cmd part turns the external property entry into a type-level
                        // entry, checked like the argument-less case.
                        if (cmd.Length > 3)
                        {
                            status.Checked = database.CheckModeSetting.CheckModeType == CheckModeSetting.CheckModeTypes.ExternalPropertyWithWarning && database.CheckModeSetting.CheckMode ? true : false;
                        }
                        else
                        {
                            var fieldName = args[1];
                            if (database.CheckModeSetting.CheckExternalProperty == fieldName)
                            {
                                status.Checked = true;
                            }
                        }
                    }
                    else if (checkModeType == CheckModeSetting.CheckModeTypes.CaltaNoBIMWithWarning)
                    {
                        var propertyName = args[1];
                        if (database.CheckModeSetting.CheckCaltaNoBIMProperty == propertyName)
                        {
                            status.Checked = true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the check mode settings drop-down; args[1] and args[2] size and place it and
        /// optional args[3] is a window handle for its owner.
        /// </summary>
        public void OnCheckModeSetting(string[] cmd, string[] args)
        {
            // In progress management mode no dialog is shown; the progress management panel is
            // opened instead.
            if (database.CheckModeSetting.CheckModeType == CheckModeSetting.CheckModeTypes.ProgressManagement)
            {
                mainForm.ProgressManagementBar.IsShowSelected = true;
                GC.KeepAlive(this);
                return;
            }

            if (args.Length < 3)
            {
                GC.KeepAlive(this);
                return;
            }

            // Cancels any running operation before the dialog opens.
            OnCommand("Cmd.Operation.Cancel");

            Form parentForm = null;
            if (args.Length >= 4)
            {
                // The handle arrives as an Int32 string; if it does not resolve to a Form, the
                // main form becomes the owner.
                IntPtr formHandle = new IntPtr(StringConvert.ToInt32(args[3]));
                parentForm = Control.FromHandle(formHandle) as Form;
            }
            if (parentForm == null)
            {
                parentForm = this.MainForm;
            }
            var dialog = new DropDownCheckModeDialog();
            dialog.SetDialogSizePosition(args[1], args[2]);

            // The dialog works on a clone: custom property colors for parameters no longer in use
            // are dropped, then colors from the document's custom property settings and from
            // external references are merged in.
            var checkModeSetting = database.CheckModeSetting.Clone();
            checkModeSetting.CheckCustomPropertyColorSettings.RemoveUnusedProperty(GetCustomPropertyUsedParameterList());
            var extCheckCustomPropertyColorSetting = database.GetExternalReferenceCustomPropertyColorSetting();
            checkModeSetting.CheckCustomPropertyColorSettings.Marge(database.CustomPropertySettings);
            checkModeSetting.CheckCustomPropertyColorSettings.Marge(extCheckCustomPropertyColorSetting, false);

            dialog.LoadedExternalPropertyNames = GetLoadedExternalCustomPropertyNames();

            // A missing external property color list is replaced with an empty one before the
            // setting reaches the dialog.
            if (checkModeSetting.CheckExternalPropertyColorSettings == null)
            {
                checkModeSetting.CheckExternalPropertyColorSettings = new CheckCustomPropertyColorSettings();
            }
            // The clone's floor data is refreshed first, and the value ReloadCheckModeFloorSetting
            // returns becomes the dialog's initial IsDirty.
            dialog.IsDirty = ReloadCheckModeFloorSetting(ref checkModeSetting);
            dialog.SetCheckModeSetting(checkModeSetting);

            var zoneSetting = this.Database.ZoneSettingWithExternal;
            dialog.SetZoneSetting(zoneSetting);
            dialog.SetEntityTreeColorDatas(this.EntityTreePanel.GetFolderColors());
            // The dialog reports back through these four events; nothing is read from it after
            // Show.
            dialog.Closed += DropDownCheckModeDialog_OnClosed;
            dialog.ButtomClicked += DropDownCheckModeDialog_ButtomClicked;
            dialog.ZoneSettingUpdated += DropDownCheckModeDialog_ZoneSettingUpdated;
            dialog.LegendButtonClicked += DropDownCheckModeDialog_LegendButtonClicked;
            dialog.Show(parentForm);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The settings drop-down is available only while check mode is on and the mode is not the
        /// entity tree mode.
        /// </summary>
        public void OnCheckModeSettingStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = !database.CheckModeSetting.IsEntityTreeCheckMode() && database.CheckModeSetting.CheckMode;
            GC.KeepAlive(this);
        }
        #endregion
        #region 施工支援用のメソッド
        /// <summary>
        /// Toggles walk mode. Turning it on also turns on the shading position display if it was
        /// off and redraws every document, because the status entry shows checked only when both
        /// are on; turning it off leaves the position display on.
        /// </summary>
        public void OnShadingWalkMode(string[] cmd, string[] args)
        {
            if (!ShadingWalkMode && !Application.StaticSettings.ShowShadingPosition)
            {
                Application.StaticSettings.ShowShadingPosition = true;
                this.MainForm.SetRedrawWindowAllDocument();
            }

            ShadingWalkMode = !ShadingWalkMode;
            SetRedrawWindow();
        }

        public void OnShadingWalkModeStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            status.Checked = Application.StaticSettings.ShowShadingPosition && ShadingWalkMode;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adding a marker needs a user display name, so without one the user gets an error and the
        /// user info command instead of the dialog.
        /// </summary>
        public void OnMarkerAddDlgShow(string[] cmd, string[] args)
        {
            if (string.IsNullOrEmpty(Application.GetUserInfo().CommandDispName))
            {
                Application.MessageBox.ShowError("ユーザー情報を入力してください。", "図面マーカー");
                OnCommand("Main.UserInfo");
            }
            else
            {
                MarkerAddDlg dlg = this.MarkerPanel.MarkerAddDlg;
                // A null dialog from the marker panel is skipped; otherwise it is shown modally.
                if (dlg != null)
                {
                    Application.ModalDialog.Show(dlg, "Cmd.Drawing.MarkerAddDlg.DialogSize");
                }
                GC.KeepAlive(this);
            }
        }

        public void OnMarkerAddDlgShowStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Toggles progress management through the CheckModeType commands rather than by editing
        /// the setting: off when progress management is the active check mode, otherwise progress
        /// management.
        /// </summary>
        public void OnProgressManagement(string[] cmd, string[] args)
        {
            if (database.CheckMode && database.CheckModeSetting.CheckModeType == CheckModeSetting.CheckModeTypes.ProgressManagement)
            {
                OnCommand("Doc.CheckModeType.CheckModeOff");
            }
            else
            {
                OnCommand("Doc.CheckModeType.ProgressManagement");
            }
        }

        public void OnProgressManagementStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            status.Checked = database.CheckMode && database.CheckModeSetting.CheckModeType == CheckModeSetting.CheckModeTypes.ProgressManagement;
            GC.KeepAlive(this);
        }


        #endregion

        #region 答え合わせ
        /// <summary>
        /// Flips the question display flag in the database settings. The flag reads as true when
        /// absent, so the first toggle stores false; the change marks the database dirty and
        /// requests an entity redraw.
        /// </summary>
        public void OnQuestionDisplay(string[] cmd, string[] args)
        {
            string questionDisplay = "StaticSettings.Facility.QuestionDisplay";
            database.Settings.set_Boolean(questionDisplay, !database.Settings.GetBoolean(questionDisplay, true));
            database.SetDirty(true, false);

            SetUpdateDrawEntity();
        }

        /// <summary>
        /// Checked reads the same key with the same default of true, so a document without the key
        /// shows the entry checked.
        /// </summary>
        public void OnQuestionDisplayStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            string questionDisplay = "StaticSettings.Facility.QuestionDisplay";
            status.Checked = database.Settings.GetBoolean(questionDisplay, true);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same toggle as OnQuestionDisplay for the cross mark flag, which also reads as true when
        /// absent.
        /// </summary>
        public void OnCrossMarkDisplay(string[] cmd, string[] args)
        {
            string crossMarkDisplay = "StaticSettings.Facility.CrossMarkDisplay";
            database.Settings.set_Boolean(crossMarkDisplay, !database.Settings.GetBoolean(crossMarkDisplay, true));
            database.SetDirty(true, false);

            SetUpdateDrawEntity();
        }

        public void OnCrossMarkDisplayStatus(string[] cmd, string[] args, CommandStatus status)
        {
            status.Enabled = true;
            string crossMarkDisplay = "StaticSettings.Facility.CrossMarkDisplay";
            status.Checked = database.Settings.GetBoolean(crossMarkDisplay, true);
            GC.KeepAlive(this);
        }
        #endregion

    }
}
