/*
 * Runs a drawing command that either adds one custom property setting or edits the whole custom
 * property settings list through a modal dialog. OnInitialize picks the mode from the last command
 * token and, for Add, gathers the entity names to pre-check; OnStart then calls
 * CreateCustomPropertySetting, which shows the dialog. When the dialog returns Abort, the dialog
 * instance is kept in abortForm and a dropper (spuit) pick starts; OnSpuitedEntity or
 * OnCancelSpuitEntity re-enters CreateCustomPropertySetting, which reuses the kept dialog instead
 * of building a new one. In Edit mode, EditCustomPropertySettings compares the before and after
 * settings to rename, remove or trim custom property values on entities, re-notify linked entities
 * and rewrite the check-mode color settings.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using ValleLia.Primitives;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;
using CustomPropertySettingsEntity = ValleLia.Entities.Drawing.CustomPropertySettings;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Command whose fields persist across the dialog, spuit, dialog round trip, so they are set
    /// once in OnInitialize and never reset when CreateCustomPropertySetting is re-entered.
    /// </summary>
    public class CustomPropertyCreate : Command
    {
        /// <summary>
        /// Edit is the default set in OnInitialize; Add is chosen only when the last command token
        /// is exactly "Add".
        /// </summary>
        private enum Mode
        {
            Add,
            Edit
        }
        private Mode mode;

        /// <summary>
        /// Comma-separated entity names passed to the create dialog to pre-check its entries; an
        /// empty string means nothing is pre-checked.
        /// </summary>
        private string selectEntityName;
        /// <summary>
        /// True when the third argument equals the category literal tested in OnInitialize; the new
        /// setting then goes to the top of the list instead of after a selected item.
        /// </summary>
        private bool selectedCategory;
        /// <summary>
        /// Item id from the third argument, null when fewer than three arguments were given; when
        /// it begins with the custom property prefix, it decides where the new setting is inserted.
        /// </summary>
        private string selectedItemID;

        /// <summary>
        /// Dialog kept after an Abort result so a spuit result can be fed into it and the same
        /// dialog reshown with its edits intact; its runtime type tells the spuit handlers which
        /// dialog kind to update.
        /// </summary>
        private Form abortForm;

        public CustomPropertyCreate()
        {
            selectEntityName = string.Empty;
            selectedCategory = false;
        }

        /// <summary>
        /// Shows the add or edit dialog and applies its result; it is called again after each spuit
        /// pick or cancel, so every path either ends the command or starts another spuit.
        /// </summary>
        private void CreateCustomPropertySetting()
        {
            if (mode == Mode.Add)
            {
                // A dialog left from an earlier Abort is reused as it is, skipping the set-up
                // below so the user's input survives the spuit round trip.
                CustomPropertyCreateDialog dialog = abortForm as CustomPropertyCreateDialog;
                if (dialog == null)
                {
                    dialog = new CustomPropertyCreateDialog();
                    dialog.LoadedExternalPropertyNames = ((ValleLia.Drawing.Document)Document).GetLoadedExternalCustomPropertyNames();
                    dialog.CustomPropertySettings = CustomPropertySettings;
                    dialog.ZoneCategories = Database.GetCategoryNamesWithExternal();
                    dialog.SpuitEnable = true;
                    dialog.UsedNameDic = CustomPropertySettings.GetUsedPropertyNames();
                    dialog.InitCategoryList();

                    string defaultCategoryName = "未設定";
                    string key = "CustomPropertyCreateDialog.SelectedCategoryName";
                    // The last chosen category is restored from the settings store under this key,
                    // falling back to the default name when nothing is stored; it is written back
                    // under the same key after OK.
                    dialog.SelectedCategoryName = Settings.GetString(key, defaultCategoryName);

                    if (!string.IsNullOrEmpty(selectEntityName))
                    {
                        // Splits the list built in OnInitialize or taken from the second argument;
                        // for example "Wall,Door" checks two entries.
                        string[] entityNames = selectEntityName.Split(new[] { ',' });
                        dialog.SetCheckedByEntityName(entityNames);
                    }
                }

                // OK adds the setting, Abort starts a dropper pick, and any other result ends the
                // command.
                var result = ValleLia.Application.ModalDialog.Show(dialog, "CustomPropertyCreateDialog.DialogSize");
                if (result == DialogResult.OK)
                {
                    var key2 = "CustomPropertyCreateDialog.SelectedCategoryName";
                    Settings.set_String(key2, dialog.SelectedCategoryName);
                    SetDirty(true, false);

                    CustomPropertySetting setting = dialog.GetSetting();
                    CustomPropertySettings settings = null;

                    // The settings are read from the drawing's settings entity, changed, and
                    // written back with SetCustomPropertySettings; a null result ends the command
                    // without adding anything.
                    CustomPropertySettingsEntity entity = GetCustomPropertySettingsEntity();
                    settings = entity.GetCustomPropertySettings();
                    if (settings == null)
                    {
                        CommandEnd();
                        return;
                    }

                    // Insertion position: with the category node selected the setting goes first;
                    // with a property selected in the same category it goes right after that
                    // property; otherwise it is appended. For example, a selected property in
                    // category A and a new setting in A inserts after it, while a new setting in B
                    // is appended.
                    if (selectedCategory)
                    {
                        settings.InsertTop(setting);
                    }
                    else if (!string.IsNullOrEmpty(selectedItemID) && selectedItemID.StartsWith("Custom.CustomProperty_"))
                    {
                        string categoryName = CustomPropertySetting.ToCategoryName(selectedItemID);
                        if (categoryName == setting.CategoryName)
                        {
                            string propertyName = CustomPropertySetting.ToPropertyName(selectedItemID);
                            settings.InsertAfter(categoryName, propertyName, setting);
                        }
                        else
                        {
                            settings.Add(setting);
                        }
                    }
                    else
                    {
                        settings.Add(setting);
                    }
                    entity.SetCustomPropertySettings(settings);

                    // SelectPropertyID together with ReSelectOnEnd asks for the new property to be
                    // selected when the command ends; FlushUpdateEntities runs before CommandEnd.
                    SelectPropertyID = setting.PropertyID;
                    ReSelectOnEnd = true;
                    FlushUpdateEntities();
                    CommandEnd();
                }
                else if (result == DialogResult.Abort)
                {
                    // Keeps the dialog for reuse; the key passed to StartSpuit comes back in
                    // OnSpuitedEntity, where "Property" switches the picker to single selection.
                    abortForm = dialog;
                    if (dialog.SpuitMultiple)
                    {
                        StartSpuit("Properties", "追加するプロパティを参照する要素を選択します", "Dropper", true);
                    }
                    else
                    {
                        StartSpuit("Property", "追加するプロパティを参照する要素を選択します", "Dropper", true);
                    }
                }
                else
                {
                    CommandEnd();
                }
            }
            else
            {
                // Edit mode works on the whole list, cast the same way so a dialog kept from an
                // Abort is reused.
                CustomPropertyDialog dialog = abortForm as CustomPropertyDialog;
                // settings のクローンを変数で持つ
                CustomPropertySettings settingsBefore = CustomPropertySettings.Clone();
                // settingsBefore is cloned on every entry, re-entries after a spuit included, and
                // is the baseline that EditCustomPropertySettings diffs against.
                if (dialog == null)
                {
                    dialog = new CustomPropertyDialog(((ValleLia.Drawing.Document)Document).GetLoadedExternalCustomPropertyNames()
                        , Database.GetCategoryNamesWithExternal());
                    dialog.LoadSettings(settingsBefore);
                    string defaultCategoryName = "未設定";
                    string key = "CustomPropertyDialog.SelectedCategoryName";
                    dialog.SelectedCategoryName = Settings.GetString(key, defaultCategoryName);
                }

                var result = ValleLia.Application.ModalDialog.Show(dialog, "CustomPropertyDialog.DialogSize");

                // Unlike Add mode, the selected category is saved and the document marked dirty
                // for every result, Cancel and Abort included.
                var key2 = "CustomPropertyDialog.SelectedCategoryName";
                Settings.set_String(key2, dialog.SelectedCategoryName);

                SetDirty(true, false);
                if (result == DialogResult.OK)
                {
                    // 値の更新があったときのみ更新
                    if (dialog.IsChangeValue)
                    {
                        CustomPropertySettingsEntity entity = GetCustomPropertySettingsEntity();

                        // 更新
                        CustomPropertySettings settings = entity.GetCustomPropertySettings();
                        // A missing settings object is replaced by an empty one here, whereas Add
                        // mode ends the command in that case.
                        if (settings == null)
                        {
                            settings = new CustomPropertySettings();
                        }
                        // SaveSettings writes the dialog rows into settings; GetOldNameList then
                        // gives, per row, the category and property names the row had before
                        // editing, which EditCustomPropertySettings pairs with settings by
                        // position.
                        dialog.SaveSettings(settings);

                        // ダイアログのリスト更新前の名前を取得
                        var oldNameList = dialog.GetOldNameList();

                        // Runs before the diff, so the target path comparisons below see the
                        // refreshed paths.
                        settings.UpdateTargetPath(ValleLia.Application.EntityInfos);

                        EditCustomPropertySettings(settings, settingsBefore, oldNameList);

                        entity.SetCustomPropertySettings(settings);

                        // Edit mode sets no SelectPropertyID, so only a reselect of the current
                        // selection is requested.
                        ReSelectOnEnd = true;

                        FlushUpdateEntities();
                    }
                    CommandEnd();
                }
                else if (result == DialogResult.Abort)
                {
                    abortForm = dialog;
                    if (dialog.SpuitMultiple)
                    {
                        StartSpuit("Properties", "追加するプロパティを参照する要素を選択します", "Dropper", true);
                    }
                    else
                    {
                        StartSpuit("Property", "追加するプロパティを参照する要素を選択します", "Dropper", true);
                    }
                }
                else
                {
                    CommandEnd();
                }
            }
        }

        /// <summary>
        /// Applies the dialog edits to entities in passes: renames, deletions, target path
        /// trimming, re-notification, then check-mode settings. propertyMappingKey2Name maps an old
        /// unique key to the new category and property pair and drives the later passes;
        /// useEntityTypes collects the target entity types of expression properties whose entities
        /// must be re-notified.
        /// </summary>
        private void EditCustomPropertySettings(CustomPropertySettings settings
            , CustomPropertySettings settingsBefore
            , List<Tuple<string, string>> oldNameList)
        {
            // 名前が変わっている場合
            Tuple<string, string> check_custom_property = null;
            Tuple<string, string> check_custom_property_name = null;

            Dictionary<string, Tuple<string, string>> propertyMappingKey2Name = new Dictionary<string, Tuple<string, string>>();
            HashSet<string> useEntityTypes = new HashSet<string>();

            // インポート
            if (settings.Count == oldNameList.Count)
            {
                int count = 0;
                foreach (CustomPropertySetting setting in settings)
                {
                    // ダイアログの行番号に対応する旧カテゴリー名、旧プロパティー名を取得
                    string oldCategoryName = oldNameList[count].Item1;
                    string oldPropName = oldNameList[count].Item2;
                    count++;

                    // Rows with an empty old category or property name are skipped, so they never
                    // enter the rename map.
                    if (!string.IsNullOrEmpty(oldCategoryName) && !string.IsNullOrEmpty(oldPropName))
                    {
                        // カテゴリー名とプロパティ名を更新していない場合
                        if (setting.CategoryName == oldCategoryName && setting.PropertyName == oldPropName)
                        {
                            continue;
                        }
                        // カテゴリー名またはプロパティ名を更新している
                        var key = CustomPropertySetting.ToUniqueKey(oldCategoryName, oldPropName);
                        propertyMappingKey2Name[key] = new Tuple<string, string>(setting.CategoryName, setting.PropertyName);

                        // 計算式プロパティはTargetDwgPathも更新
                        if (setting is CustomExpressionsPropertySetting)
                        {
                            foreach (var path in setting.TargetPathList)
                            {
                                useEntityTypes.Add(path);
                            }
                        }
                    }
                }
            }

            // インポートで変更した名前の更新
            if (propertyMappingKey2Name.Count >= 1)
            {
                // Entities are rewritten only when they hold at least one property under an old
                // key; all other entities keep their properties untouched.
                foreach (var entity in FindEntities())
                {
                    var drawedEntity = entity as ValleLia.Entities.Entity;
                    if (drawedEntity == null)
                    {
                        continue;
                    }

                    // 過去のプロパティ名にマッチする図面要素を更新
                    bool hasTargetProperty = false;
                    var properties = drawedEntity.GetCustomProperties();
                    if (properties != null)
                    {
                        foreach (var oldKey in propertyMappingKey2Name.Keys)
                        {
                            var oldCategoryKey = CustomPropertySetting.ToCategoryKey(oldKey);
                            var oldPropertyName = CustomPropertySetting.ToPropertyName(oldKey);
                            if (properties.Contains(oldCategoryKey, oldPropertyName))
                            {
                                hasTargetProperty = true;
                                break;
                            }
                        }
                        if (!hasTargetProperty)
                        {
                            continue;
                        }

                        // A fresh collection is built: renamed entries move to their new name,
                        // entries whose name is still in settings are copied, and any other entry
                        // is dropped. Remove before Add lets the renamed value win over an entry
                        // copied under the same name, whichever comes first.
                        CustomProperties newProperties = new CustomProperties();
                        foreach (var propertiesKey in properties.Keys)
                        {
                            Tuple<string, string> name = null;
                            // 過去カテゴリ名と同一の場合，変更された名前に変更
                            if (propertyMappingKey2Name.TryGetValue(CustomPropertySetting.ToUniqueKey(propertiesKey.CategoryName, propertiesKey.PropertyName), out name))
                            {
                                newProperties.Remove(name.Item1, name.Item2);
                                newProperties.Add(name.Item1, name.Item2, properties[propertiesKey]);
                            }
                            // propertiesで追加されたカスタムプロパティを適用
                            else if (settings.Contains(propertiesKey.CategoryName, propertiesKey.PropertyName)
                                && !newProperties.Contains(propertiesKey.CategoryName, propertiesKey.PropertyName))
                            {
                                string propertyName = propertiesKey.PropertyName;
                                string categoryName = propertiesKey.CategoryName;

                                newProperties.Add(categoryName, propertyName, properties[propertiesKey]);
                            }
                        }
                        drawedEntity.SetCustomProperties(newProperties);
                    }
                }
            }

            // 変更前にあって、変更後に無い場合はカスタムプロパティ削除
            foreach (CustomPropertySetting setting in settingsBefore)
            {
                if (settings.Contains(setting.CategoryName, setting.PropertyName))
                {
                    continue;
                }
                // インポートで変更した場合はここに含まれない
                if (propertyMappingKey2Name.ContainsKey(CustomPropertySetting.ToUniqueKey(setting.CategoryName, setting.PropertyName)))
                {
                    continue;
                }

                // With no path list, the property is removed from every entity FindEntities
                // returns, whatever its type.
                DeleteEntityCustomProperty(setting);

                // 計算式プロパティはTargetDwgPathも更新
                if (setting is CustomExpressionsPropertySetting)
                {
                    foreach (var path in setting.TargetPathList)
                    {
                        useEntityTypes.Add(path);
                    }
                }
            }

            // 新旧で存在する場合は値を編集
            foreach (CustomPropertySetting setting in settings)
            {
                // ダイアログ上で入力された値を取得
                Tuple<string, string> cmpName = null;
                // For a renamed setting this recovers the old category and property pair so its
                // earlier version can be found; otherwise the current names are used.
                foreach (var pair in propertyMappingKey2Name)
                {
                    if (pair.Value.Item1 == setting.CategoryName && pair.Value.Item2 == setting.PropertyName)
                    {
                        cmpName = new Tuple<string, string>(CustomPropertySetting.ToCategoryName(pair.Key), CustomPropertySetting.ToPropertyName(pair.Key));
                        break;
                    }
                }
                if (cmpName == null)
                {
                    cmpName = new Tuple<string, string>(setting.CategoryName, setting.PropertyName);
                }

                // 旧のsettings
                var settingBefore = settingsBefore.Find(cmpName.Item1,cmpName.Item2);

                // 新規にカスタムプロパティ作成
                if (settingBefore == null)
                {
                    // No earlier version means the property is new, so there is nothing on
                    // entities to trim.
                    continue;
                }


                // 値の編集がある場合
                // 図面要素にすでにある値は編集されていないかもしれないが、
                // 運悪く判定できない
                EditEntityCustomProperty(setting, settingBefore);

                // 計算式プロパティはTargetDwgPathも更新
                if (setting is CustomExpressionsPropertySetting)
                {
                    // Types from both the new and the old target paths are collected, so entities
                    // of a dropped type are re-notified too.
                    foreach (var path in setting.TargetPathList)
                    {
                        useEntityTypes.Add(path);
                    }
                }

                // 編集後に保持するカテゴリ、プロパティの考慮
                // new -> beforeが削除されるパスの元なので含むように
                if (settingBefore is CustomExpressionsPropertySetting)
                {
                    foreach (var path in settingBefore.TargetPathList)
                    {
                        useEntityTypes.Add(path);
                    }
                }
            }

            // 更新する図面要素取得
            UInt32Collection updateEntityIDs = new UInt32Collection();
            // Each entity of a collected type is gathered once, the Contains check keeping IDs
            // unique, then all are re-notified in one call.
            foreach (var entity in Database.Entities)
            {
                if (useEntityTypes.Contains(entity.EntityType) && !updateEntityIDs.Contains(entity.ID))
                {
                    updateEntityIDs.Add(entity.ID);
                }
            }
            Database.ForceNotifyLinkedEntity(updateEntityIDs);
            

            // Set when either the color settings or the checked property key changed, so the
            // check-mode settings are saved and the document marked dirty once at most.
            bool hasColorSetDataConvert = false;
            CheckCustomPropertyColorSettings srcColors = Database.CheckModeSettingOrg.CheckCustomPropertyColorSettings;
            if (srcColors != null)
            {
                bool isChanged = false;
                CheckCustomPropertyColorSettings tgtColors = new CheckCustomPropertyColorSettings();

                // Rebuilds the color list: renamed keys get the new key, still-existing ones are
                // cloned unchanged, deleted ones are left out; the stored list is replaced only
                // when a rename or deletion occurred.
                foreach (CheckCustomPropertyColorSetting srcColor in srcColors)
                {
                    string categoryName = CustomPropertySetting.ToCategoryName(srcColor.PropertyID);
                    string propertyName = CustomPropertySetting.ToPropertyName(srcColor.PropertyID);
                    check_custom_property_name = null;
                    // カスタムプロパティ更新
                    if (propertyMappingKey2Name.TryGetValue(srcColor.PropertyID, out check_custom_property_name))
                    {
                        var tgtColor = srcColor.Clone();
                        tgtColor.PropertyID = CustomPropertySetting.ToUniqueKey(check_custom_property_name.Item1, check_custom_property_name.Item2);
                        tgtColors.Add(tgtColor);
                        isChanged = true;
                    }
                    // 元からあるカスタムプロパティなのでそのまま
                    else if (settings.Contains(categoryName, propertyName))
                    {
                        CheckCustomPropertyColorSetting tgtColor = srcColor.Clone();
                        tgtColors.Add(tgtColor);
                    }
                    // 削除されたカスタムプロパティなので除外
                    else
                    {
                        isChanged = true;
                    }
                }
                if (isChanged)
                {
                    Database.CheckModeSettingOrg.CheckCustomPropertyColorSettings.Copy(tgtColors);
                    hasColorSetDataConvert = true;
                }
            }

            // カスタムプロパティ更新
            var prop = Database.CheckModeSettingOrg.CheckCustomProperty;
            // The checked property key is rewritten only when it matches a renamed old key.
            if (!string.IsNullOrEmpty(prop))
            {
                check_custom_property = null;
                if (propertyMappingKey2Name.TryGetValue(prop, out check_custom_property))
                {
                    Database.CheckModeSettingOrg.CheckCustomProperty = CustomPropertySetting.ToUniqueKey(check_custom_property.Item1, check_custom_property.Item2);
                    hasColorSetDataConvert = true;
                }
            }
            if (hasColorSetDataConvert)
            {
                Database.CheckModeSettingOrg.Save(Settings);
                SetDirty(true, false);
            }

            // プロパティ名を更新
            ResetProperty = true;
        }

        /// <summary>
        /// Removes the property only from entities whose type was in the old target paths but not
        /// in the new ones; for example, old paths Wall and Door with new path Wall remove it from
        /// Door entities only. Nothing happens when no path was dropped.
        /// </summary>
        private void EditEntityCustomProperty(CustomPropertySetting setting, CustomPropertySetting settingBefore)
        {
            // NOTE: 旧プロパティのパスを図面要素から削除
            StringCollection deleteTargetPathList = new StringCollection();
            foreach (var path in settingBefore.TargetPathList)
            {
                if (!setting.TargetPathList.Contains(path))
                {
                    deleteTargetPathList.Add(path);
                }
            }

            if (deleteTargetPathList.Count > 0)
            {
                DeleteEntityCustomProperty(setting, deleteTargetPathList);
            }
        }

        /// <summary>
        /// A null path list means no type filter, so every entity FindEntities returns is touched;
        /// otherwise only entities whose EntityType is in the list are.
        /// </summary>
        private void DeleteEntityCustomProperty(CustomPropertySetting setting, StringCollection deletePathList)
        {
            foreach (DbEntity entity in FindEntities())
            {
                if (deletePathList != null && !deletePathList.Contains(entity.EntityType))
                {
                    continue;
                }
                entity.RemoveCustomProperties(setting.CategoryKey, setting.PropertyName);
            }
        }

        private void DeleteEntityCustomProperty(CustomPropertySetting setting)
        {
            DeleteEntityCustomProperty(setting, null);
        }

        /// <summary>
        /// Maps each property ID of the entity to its CSV export text, for showing values in the
        /// picker dialog; a repeated ID keeps the last text.
        /// </summary>
        private Dictionary<string, string> GetPropertyValues(DbEntity entity)
        {
            var value = new Dictionary<string, string>();
            foreach (string p in entity.GetPropertyIDs())
            {
                value[p] = entity.GetPropertyTextForCSVExport(p);
            }
            return value;
        }


        /// <summary>
        /// Reads the mode from the last command token; Add takes the entity names and selected item
        /// from args when at least three are given, args[0] being unused here, and otherwise builds
        /// the names from the current selection. Returns true in every case.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            mode = Mode.Edit;
            int argCnt = cmd.Length;
            if (argCnt > 0)
            {
                if (cmd[argCnt-1] == "Add")
                {
                    mode = Mode.Add;

                    if (args.Length >= 3)
                    {
                        selectEntityName = args[1];
                        string itemID = args[2];
                        selectedItemID = itemID;
                        if (itemID == "カスタム")
                        {
                            selectedCategory = true;
                        }
                    }
                    else
                    {
                        // Contains is a substring test on the joined list, so a name that is part
                        // of one already present is not added again, for example "Wal" after
                        // "Wall".
                        foreach (var item in selectEntity.Items)
                        {
                            // Only the part before the first valvavan is kept. For example,
                            // "Wall.Outer" becomes "Wall".
                            var entityName = item.Entity.EntityCategory;
                            var index = entityName.IndexOf(".");
                            if (index >= 0)
                            {
                                entityName = entityName.Remove(index);
                            }
                            if (!selectEntityName.Contains(entityName))
                            {
                                if (!string.IsNullOrEmpty(selectEntityName))
                                {
                                    selectEntityName += ",";
                                }
                                selectEntityName += entityName;
                            }
                        }
                    }
                }
            }
            return true;
        }

        public override void OnStart()
        {
            // Starting the command shows the dialog right away; later re-entries come from the
            // spuit handlers.
            CreateCustomPropertySetting();
        }

        public override void OnEnd()
        {
        }

        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// Every picked entity is accepted.
        /// </summary>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            return true;
        }

        /// <summary>
        /// Opens a property picker for the picked entity, single-select when the spuit key was
        /// "Property", and feeds the chosen property IDs into whichever kept dialog abortForm
        /// holds; the main dialog is reshown whether or not the picker returned OK.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            ValleLia.Commands.PropertyExportPropertySelectDialog dialog = new ValleLia.Commands.PropertyExportPropertySelectDialog();

            dialog.AddPropertyValueColumn();
            dialog.HideAggregate = true;
            dialog.OneSelectMode = (key == "Property");
            dialog.DbEntity = entity;
            dialog.PropertyValues = GetPropertyValues(entity);

            if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                CustomPropertyCreateDialog dlgEx = abortForm as CustomPropertyCreateDialog;
                if (dlgEx != null)
                {
                    dlgEx.SpuitedProperty(dialog.GetSelectPropertyIDs());
                }

                CustomPropertyDialog dlg = abortForm as CustomPropertyDialog;
                if (dlg != null)
                {
                    dlg.SpuitedProperty(dialog.GetSelectPropertyIDs());
                }
            }
            CreateCustomPropertySetting();
        }

        /// <summary>
        /// Cancelling the pick reshows the kept dialog with its contents unchanged.
        /// </summary>
        public override void OnCancelSpuitEntity(string key)
        {
            CreateCustomPropertySetting();
        }
    }
}
