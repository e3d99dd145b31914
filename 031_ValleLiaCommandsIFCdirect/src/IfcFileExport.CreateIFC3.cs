/*
 * Writes the property sets a user has configured. Each configured item names a target set, an item
 * name and a source property. The value is read by GetRebroPropertyValue, which handles
 * entity-tree, zone and ordinary properties differently. Values are grouped by target set name, so
 * each set is created once per element.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Tools.IFCdirect;
using Application = ValleLia.Application;

namespace ValleLia.Commands.IFCdirect
{
    public partial class IfcFileExport
    {
        /// <summary>
        /// ユーザー設定のプロパティセットを挿入
        /// </summary>
        private void AddPsetUserSetting(Entity entity, IfcEntity ifcEntity, EntityTreeNodes entityTreeNodes)
        {
            if (ExportSettings.PsetSettings.SaveUserPset == false)
            {
                GC.KeepAlive(this);
                return;
            }
            string value = null;
            GetPropertyIDsArg arg = new GetPropertyIDsArg();
            // Asks for property IDs with IgnoreNonAggregate set; ordinary properties are matched
            // against this list.
            arg.IgnoreNonAggregate = true;
            System.Collections.Specialized.StringCollection propertyIDs = entity.GetPropertyIDs(arg);
            Dictionary<string, IfcEntities> ifcHasPropertiesDic = new Dictionary<string, IfcEntities>();

            foreach (UserPsetItem item in ExportSettings.PsetSettings.UserPsetList)
            {
                // Configured sets whose names IsSystemPsetName reserves are skipped, so a user set
                // cannot share a name with a generated one.
                if (IsSystemPsetName(item.PsetName))
                    continue;

                System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(item.CategoryName, item.PropertyName);
                value = "";
                // Items whose value cannot be read are left out, so a set with no readable items
                // is never created.
                if (GetRebroPropertyValue(entity, propertyIDs, ids, entityTreeNodes, ref value))
                {
                    if (ifcHasPropertiesDic.ContainsKey(item.PsetName) == false)
                    {
                        ifcHasPropertiesDic[item.PsetName] = new IfcEntities();
                    }
                    string valueX = value;
                    string descriptionX = "";
                    string nameX = item.ItemName;
                    IfcEntity ifc = CreateIFCPropertySingleValue(nameX, descriptionX, valueX, true);
                    ifcHasPropertiesDic[item.PsetName].Add(ifc);
                }
            }

            // One property set per configured set name, related only to this element.
            foreach (string name in ifcHasPropertiesDic.Keys)
            {
                IfcEntities ifcHasProperties = ifcHasPropertiesDic[name];
                if (ifcHasProperties.Count > 0)
                {
                    IfcEntity ifcPropertySet = CreateIFCPropertySet(name, ifcEntity);
                    ifcPropertySet.AddHasProperties(ifcHasProperties);

                    IfcEntity[] ifcRelated = new IfcEntity[] { ifcEntity };
                    AddRelDefinesByProperties(ifcPropertySet, ifcRelated);
                }
            }
        }

        /// <summary>
        /// モデルの属性「リブロ情報 / ユーザ情報」に任意の属性セットを追加します。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="entityPropertyIDs"></param>
        /// <param name="propertyIds"></param>
        /// <param name="entityTreeNodes"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetRebroPropertyValue(Entity entity, System.Collections.Specialized.StringCollection entityPropertyIDs, System.Collections.Specialized.StringCollection propertyIds, EntityTreeNodes entityTreeNodes, ref string propertyValue)
        {
            // Entity-tree IDs: the tree name is the text after "EntityTree.EntityTreeProperty_",
            // and the value is the first leaf name that holds this entity. A missing tree or no
            // match returns false.
            if (propertyIds.Count > 0 && propertyIds[0].StartsWith("EntityTree."))
            {
                string key = "EntityTree.EntityTreeProperty_";
                string name = propertyIds[0].Substring(key.Length);
                if (entityTreeNodes == null || entityTreeNodes.ContainsKey(name) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                List<string> list = new List<string>();
                GetEntityTreePropertyValue(list, entityTreeNodes[name], entity);
                if (list.Count > 0)
                {
                    propertyValue = list[0];
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }

            // Zone IDs: the category follows the prefix, so "Zone.ZoneProperty_Floor" gives Floor.
            // Outside zones are always included here, and a null or empty result returns false.
            if (propertyIds.Count > 0 && (propertyIds[0].StartsWith("Zone.ZoneProperty_") || propertyIds[0].StartsWith("Zone.DependZoneProperty_")))
            {
                string key = "";
                if (propertyIds[0].StartsWith("Zone.ZoneProperty_"))
                {
                    key = "Zone.ZoneProperty_";
                }
                else if (propertyIds[0].StartsWith("Zone.DependZoneProperty_"))
                {
                    key = "Zone.DependZoneProperty_";
                }
                string category = propertyIds[0].Substring(key.Length);
                string value = entity.GetDependOnZoneWithOutsideZone(category, true);
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }
                propertyValue = value;
                GC.KeepAlive(this);
                return true;
            }

            // Otherwise, the first of the entity's property IDs, in the entity's own order, that
            // also appears in propertyIds supplies its CSV-export text.
            string foundUid = null;
            foreach (string uid in entityPropertyIDs)
            {
                if (propertyIds.Contains(uid))
                {
                    foundUid = uid;
                    break;
                }
            }

            if (foundUid != null)
            {
                propertyValue = entity.GetPropertyTextForCSVExport(foundUid);
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }
    }
}
