/*
 * Builds the list of name and value pairs that a property combo box offers for a given value-list
 * ID. A long if/else chain matches the ID exactly or by prefix. Entries come from database
 * entities (purposes, parts subsets, floors, zones, custom property settings), from
 * application-wide tables (purpose catalog, steel size tables, named value lists, parameters), and
 * sometimes from the property's current value. Several branches hand off to other CreateValueList_
 * helpers and return their result straight away; the rest assign valueList and reach the single
 * return at the end. Any ID that matches no branch is looked up directly in
 * Application.ValueLists.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Windows.Forms;

#pragma warning restore

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

/* ValleLia PropertyCommand.cs */

namespace ValleLia.Commands
{
    /// <summary>プロパティコマンドの基本コマンド</summary>
	public partial class PropertyCommand : Command, IMainFormSelectBarValueListCreator
	{
        /// <summary>コンボボックスのバリューリストを取得する</summary>
        /// <param name="database">データベース</param>
        /// <param name="valueListID">オプション共有名</param>
        /// <param name="value">プロパティ値</param>
        public static ValueList CreateValueList(Database database, string valueListID, string value)
        {
            // Starts as null, and many branches assign it only when they find source data, so
            // callers can receive null instead of an empty list. For example, the Purpose branch
            // returns null when FindEntities yields null, and a steel-size ID with an unknown
            // suffix also returns null.
            ValueList valueList = null;

            // The plain Purpose ID and its eight filtered variants share one builder. purposeKind
            // picks the filter applied in the switch below.
            if (valueListID == "Command.Facility.Purpose" ||
            valueListID == "Command.Facility.PurposePipe" ||
            valueListID == "Command.Facility.PurposeDuct" ||
                valueListID == "Command.Facility.PurposeElRack" ||
                valueListID == "Command.Facility.PurposeElDuct" ||
                valueListID == "Command.Facility.PurposeElLaceway" ||
                valueListID == "Command.Facility.PurposeElBusduct" ||
                valueListID == "Command.Facility.PurposeElCablePipe" ||
                valueListID == "Command.Facility.PurposeElPipe")
            {
                // 0 stays for "Command.Facility.Purpose". No switch case matches 0, so every
                // Purpose entity passes the filter.
                int purposeKind = 0;

                if (valueListID == "Command.Facility.PurposePipe")
                {
                    purposeKind = 1;
                }
                else if (valueListID == "Command.Facility.PurposeDuct")
                {
                    purposeKind = 2;
                }
                else if (valueListID == "Command.Facility.PurposeElRack")
                {
                    purposeKind = 3;
                }
                else if (valueListID == "Command.Facility.PurposeElDuct")
                {
                    purposeKind = 4;
                }
                else if (valueListID == "Command.Facility.PurposeElLaceway")
                {
                    purposeKind = 5;
                }
                else if (valueListID == "Command.Facility.PurposeElBusduct")
                {
                    purposeKind = 6;
                }
                else if (valueListID == "Command.Facility.PurposeElCablePipe")
                {
                    purposeKind = 7;
                }
                else if (valueListID == "Command.Facility.PurposeElPipe")
                {
                    purposeKind = 8;
                }

                // Collects the catalog item names from Application.PurposeList, one inner list per
                // category, in catalog order. The lists are used only to order the output below;
                // their names never appear in the result.
                List<List<string>> purposes = new List<List<string>>();
                foreach (PurposeCategory category in Application.PurposeList)
                {
                    List<string> purposesTmp = new List<string>();
                    foreach (PurposeItem item in category)
                    {
                        purposesTmp.Add(item.Name);
                    }
                    purposes.Add(purposesTmp);
                }
                // When this returns null, the branch creates no list and the method returns null.
                DbEntities purposeEntities = database.FindEntities(typeof(Purpose));
                if (purposeEntities != null)
                {
                    List<Purpose> tmp = new List<Purpose>();
                    foreach (Purpose purpose in purposeEntities.Values)
                    {
                        // Inside a switch, continue applies to the enclosing foreach, so a purpose
                        // that fails its filter is skipped. break only leaves the switch, which
                        // lets the purpose fall through to tmp.Add.
                        switch (purposeKind)
                        {
                            case 1:
                                if (!purpose.IsPipe())
                                {
                                    continue;
                                }
                                break;
                            case 2:
                                if (!purpose.IsDuct())
                                {
                                    continue;
                                }
                                break;
                            case 3:
                                if (!purpose.IsElRack())
                                {
                                    continue;
                                }
                                break;
                            case 4:
                                if (!purpose.IsElDuct())
                                {
                                    continue;
                                }
                                break;
                            case 5:
                                if (!purpose.IsElLaceway())
                                {
                                    continue;
                                }
                                break;
                            case 6:
                                if (!purpose.IsElBusduct())
                                {
                                    continue;
                                }
                                break;
                            case 7:
                                if (!purpose.IsElCablePipe())
                                {
                                    continue;
                                }
                                break;
                            case 8:
                                if (!purpose.IsElPipe())
                                {
                                    continue;
                                }
                                break;
                        }
                        tmp.Add(purpose);
                    }
                    // Output order follows the catalog: each category in turn, each name within
                    // it, and then every filtered Purpose whose PurposeType equals that name, in
                    // database order. A Purpose whose PurposeType matches no catalog name is never
                    // added. Removing matches from tmp means a Purpose is listed once, even if its
                    // type name appears in several categories.
                    valueList = new ValueList();
                    foreach (List<string> purposeKind_list in purposes)
                    {
                        List<Purpose> purposes2 = new List<Purpose>();
                        foreach (string purpose in purposeKind_list)
                        {
                            for (int i = 0; i < tmp.Count; i++)
                            {
                                if (tmp[i].PurposeType == purpose)
                                {
                                    purposes2.Add(tmp[i]);
                                    // RemoveAt shifts the next element down into index i, and i--
                                    // keeps it from being skipped. Example: with tmp = [A, B] and
                                    // A matching at i = 0, A is removed, B moves to index 0, and i
                                    // goes to -1 and then back to 0.
                                    tmp.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                        if (purposes2.Count > 0)
                        {
                            for (int i = 0; i < purposes2.Count; i++)
                            {
                                // The Purpose name is displayed and its entity ID is stored as a
                                // string.
                                valueList.Add(purposes2[i].Name, purposes2[i].ID.ToString());
                            }
                        }
                    }
                }
            }
            else if (valueListID == "Command.Facility.PartsSubSet" ||
                valueListID == "Command.Facility.PartsSubSetPipe" ||
                valueListID == "Command.Facility.PartsSubSetDuct" ||
                valueListID == "Command.Facility.PartsSubSetElPipe" ||
                valueListID == "Command.Facility.PartsSubSetElBusduct" ||
                valueListID == "Command.Facility.PartsSubSetElRack")
            {
                // All six PartsSubSet IDs produce the same list; the suffix after PartsSubSet does
                // not filter anything here.
                DbEntities subsetEntities = database.FindEntities(typeof(PartsSubSet));

                if (subsetEntities != null)
                {
                    valueList = new ValueList();
                    List<PartsSubSet> subsetList = new List<PartsSubSet>();
                    foreach (PartsSubSet subset in subsetEntities.Values)
                    {
                        // Subsets for which IsEmptyPipeParts is true are left out of the list.
                        if (!subset.IsEmptyPipeParts())
                        {
                            subsetList.Add(subset);
                        }
                    }
                    foreach (PartsSubSet subset in subsetList)
                    {
                        // A repeated short key gets a numeric suffix. The first subset is listed
                        // as K, and later ones as K(1), K(2) and so on, using the lowest free
                        // number. Example: if K and K(1) already exist, j = 1 is taken and j = 2
                        // is free, so the subset is added as K(2). The search stops at j = 100,
                        // and a subset that finds K(1) through K(99) all taken is not listed.
                        string subsetName = subset.GetSubsetShortKey();
                        if (!valueList.ContainsName(subsetName))
                        {
                            valueList.Add(subsetName, subset.ID.ToString());
                        }
                        else
                        {
                            int j = 1;
                            while (true)
                            {
                                if (!valueList.ContainsName(subsetName + "(" + j + ")")) break;
                                j++;
                                if (j >= 100) break;
                            }
                            if (j < 100)
                            {
                                valueList.Add(subsetName + "(" + j + ")", subset.ID.ToString());
                            }
                        }
                    }
                    subsetList.Sort();
                }
            }
            else if (valueListID == "Command.Facility.Destination")
            {
                valueList = new ValueList();
                // Works on a copy of the application's destination settings. Each destination
                // string serves as both display name and value.
                DestinationSettings destinationSettings = new DestinationSettings();
                destinationSettings.Copy(Application.DestinationSettings);
                foreach (string destination in destinationSettings.GetDestinationList())
                {
                    valueList.Add(destination, destination);
                }
            }
            else if (valueListID == "Command.Common.ViewportName")
            {
                // The first entry stores an empty value with a label meaning shared by all views.
                // The second stores the fixed key string shown, with a label meaning shared by
                // plane views. Each name from GetViewportNames(database, false) then follows as
                // its own entry, wrapped in a view-specific label.
                valueList = new ValueList();
                valueList.Add("ビュー共通", "");
                valueList.Add("平面ビュー共通", "#####_CommonTopPlane_$$$$$");
                foreach (string viewportName in GetViewportNames(database, false))
                {
                    valueList.Add("ビュー専用（" + viewportName + "）", viewportName);
                }
            }
            else if (valueListID == "Command.Viewport.Name")
            {
                // The empty value is labelled as "same as the layout name". It is followed by each
                // name from GetViewportNames(database, true), used as both display name and value.
                valueList = new ValueList();
                valueList.Add("(レイアウト名と同じ)", "");
                foreach (string viewportName in GetViewportNames(database, true))
                {
                    valueList.Add(viewportName, viewportName);
                }
            }
            else if (valueListID == "Command.Viewport.ViewName")
            {
                // Copies the application "View" list, using each item's Name as both display name
                // and value, so the stored value becomes the name rather than the item's original
                // value.
                ValueList valueList_tmp = Application.ValueLists["View"];
                valueList = new ValueList();
                foreach (ValueListItem item in valueList_tmp)
                {
                    valueList.Add(item.Name, item.Name);
                }
            }
            else if (valueListID == "Command.Layout.PaperName")
            {
                // Copies the "Paper" list the same way: each item's Name becomes both display name
                // and value.
                ValueList valueList_tmp = Application.ValueLists["Paper"];
                valueList = new ValueList();
                foreach (ValueListItem item in valueList_tmp)
                {
                    valueList.Add(item.Name, item.Name);
                }
            }
            else if (valueListID == "Command.Facility.BaseFloorName" ||
               valueListID == "Command.Architecture.BaseFloorName" ||
               valueListID == "Command.Facility.RouteInfoBaseFloorName" ||
               valueListID == "Command.Architecture.UnderBeamSearchFloorName")
            {
                // If the database has no floor names, the list stays null. Otherwise each floor
                // name is both display name and value.
                string[] floorHeights = database.FloorHeightSetting.GetNamesArray();
                if (floorHeights != null && floorHeights.Length > 0)
                {
                    valueList = new ValueList();
                    // Only the route-info and under-beam variants put an empty-value entry first.
                    // Its label means "the element's base floor" or "the floor directly below",
                    // respectively.
                    if (valueListID == "Command.Facility.RouteInfoBaseFloorName")
                    {
                        valueList.Add("要素の基準フロア", "");
                    }
                    if (valueListID == "Command.Architecture.UnderBeamSearchFloorName")
                    {
                        valueList.Add("直下のフロア", "");
                    }
                    for (int i = 0; i < floorHeights.Length; i++)
                    {
                        valueList.Add(floorHeights[i], floorHeights[i]);
                    }
                }
            }
            else if (valueListID == "Command.BaseFloor")
            {
                // Unlike the branch above, this always returns a list. The empty-value "no floor
                // specified" entry is appended last, so the list has this entry even when there
                // are no floors.
                valueList = new ValueList();
                string[] floorHeights = database.FloorHeightSetting.GetNamesArray();
                if (floorHeights != null)
                {
                    int count = floorHeights.Length;
                    if (count > 0)
                    {
                        for (int i = 0; i < floorHeights.Length; i++)
                        {
                            valueList.Add(floorHeights[i], floorHeights[i]);
                        }
                    }
                }
                valueList.Add("フロア指定なし", "");
            }
            else if (valueListID == "Command.Facility.PartsSubSetJoint")
            {
                // value is read as '|'-separated fields. Field 0 is used as a parts ID and parts
                // folder key, field 1 as a subset entity ID, field 2 as a shape type, and field 3
                // as a second parts folder key. An empty value returns null.
                if (string.IsNullOrEmpty(value)) return null;
                string[] arr = value.Split(new char[] { '|' });
                List<string> changeJoint = new List<string>();
                if (arr != null && arr.Length > 0 && !string.IsNullOrEmpty(arr[0]))
                {
                    // prefix rebuilds the trailing "|field1|field2" text and is appended to each
                    // candidate's value, so a chosen joint keeps the other fields. Example: for
                    // the value "P|12|S", prefix becomes "|12|S".
                    string prefix = null;
                    if (arr.Length > 1 && !string.IsNullOrEmpty(arr[1]))
                    {
                        prefix = "|" + arr[1];
                    }
                    if (arr.Length > 2 && !string.IsNullOrEmpty(arr[2]))
                    {
                        prefix = prefix + "|" + arr[2];
                    }
                    // For a question-folder parts ID, the list has a single entry: an empty
                    // display name that stores the whole current value.
                    if (PartsID.IsQuestionFolderPartsID(new PartsID(arr[0])))
                    {
                        valueList = new ValueList();
                        valueList.Add("", value);
                    }
                    else if (arr.Length > 3 && !string.IsNullOrEmpty(arr[3]))
                    {
                        // When field 3 is set, the list offers just two entries. The field-0
                        // folder's 名称 property maps to the full current value, and the field-3
                        // folder maps to field 3 alone. If the field-0 folder is not found, the
                        // returned list is empty.
                        valueList = new ValueList();
                        PartsFolder pf = database.CachePartsSheets.GetPartsFolder(arr[0]);
                        if (pf != null)
                        {
                            valueList.Add(pf.GetPropertyValue("名称"), value);
                            PartsFolder pf2 = database.CachePartsSheets.GetPartsFolder(arr[3]);
                            if (pf2 != null)
                            {
                                valueList.Add(pf2.GetPropertyValue("名称"), arr[3]);
                            }
                        }
                    }
                    else
                    {
                        PartsFolder pf = database.CachePartsSheets.GetPartsFolder(arr[0]);
                        // The joint group name comes from the parts folder, or falls back to the
                        // raw field 0 when no folder is found.
                        string jointGroupName = arr[0];
                        if (pf != null)
                        {
                            jointGroupName = pf.JointGroupName;
                        }
                        string shapeType;
                        // shapeType is taken from field 2 whenever that field exists, even if it
                        // is empty. Otherwise it is read from the folder's 形状タイプ property, and the
                        // method returns null if the folder is missing.
                        if (arr.Length > 2)
                        {
                            shapeType = arr[2];
                        }
                        else
                        {
                            PartsFolder tpf2 = database.CachePartsSheets.GetPartsFolder(arr[0]);
                            if (tpf2 == null) return null;
                            shapeType = tpf2.GetPropertyValue("形状タイプ");
                        }
                        bool isChangeJoint = false;
                        // Applies only when field 1 names a PartsSubSet entity. isChangeJoint
                        // becomes true if any of the subset's type-change joint paths starts with
                        // the joint group name. Candidates from GetChangeJoints are gathered for
                        // every joint with a non-empty path, using that joint's own language,
                        // whether or not the path matched.
                        if (arr.Length > 1 && !string.IsNullOrEmpty(arr[1]))
                        {
                            UInt32 id = StringConvert.ToUInt32(arr[1]);
                            DbEntity entity = database.FindEntity(id);
                            if (entity is PartsSubSet)
                            {
                                PartsSubSet subset = entity as PartsSubSet;
                                List<PartsSubSetJoint> items = subset.GetTypeChangeJoints();
                                if (items != null && items.Count > 0)
                                {
                                    for (int i = 0; i < items.Count; i++)
                                    {
                                        if (items[i].Path.StartsWith(jointGroupName))
                                        {
                                            isChangeJoint = true;
                                        }
                                    }
                                    for (int i = 0; i < items.Count; i++)
                                    {
                                        string path = items[i].Path;
                                        if (string.IsNullOrEmpty(path)) continue;
                                        List<string> changeJointRecursive
                                            = GetChangeJoints(database.CachePartsSheets, shapeType, path, items[i].Language);
                                        if(changeJointRecursive!=null)
                                        {
                                            changeJoint.AddRange(changeJointRecursive);
                                        }
                                    }
                                }
                            }
                        }
                        if (changeJoint != null)
                        {
                            // If no subset joint matched the group, candidates are looked up from
                            // the group name in the default language. If that lookup returns null,
                            // field 0 itself becomes the candidate.
                            if (!isChangeJoint)
                            {
                                List<string> changeJointRecursive =
                                    GetChangeJoints(database.CachePartsSheets, shapeType, jointGroupName, Application.SpotPartsTreeDefaultLanguage);
                                if (changeJointRecursive != null)
                                {
                                    changeJoint.AddRange(changeJointRecursive);
                                }
                                else
                                {
                                    changeJoint.Add(arr[0]);
                                }
                            }
                            // Makes sure the current part ID is always offered. Only field 0 is
                            // checked for duplicates; other candidates are kept as returned, so
                            // one can repeat if several paths yield it.
                            if(arr.Length>0 && !changeJoint.Contains(arr[0]))
                            {
                                changeJoint.Add(arr[0]);
                            }
                        }
                        valueList = new ValueList();
                        if (changeJoint != null)
                        {
                            for (int i = 0; i < changeJoint.Count; i++)
                            {
                                // Candidates without a joint name from GetJointName are dropped.
                                // Each stored value is the candidate ID followed by prefix; when
                                // prefix is null, the value is just the ID.
                                string jointName = GetJointName(database, changeJoint[i]);
                                if (!string.IsNullOrEmpty(jointName))
                                {
                                    valueList.Add(jointName, changeJoint[i] + prefix);
                                }
                            }
                        }
                    }
                    // This branch returns here. If field 0 is empty, control falls through to the
                    // end of the method with valueList still null.
                    return valueList;
                }
            }
            else if (valueListID.StartsWith("Command.General.SteelSize."))
            {
                List<SteelSizeTable.Item> items = null;
                // The text after the last dot selects the table. Example:
                // "Command.General.SteelSize.Lip" gives "Lip" and uses LipTypeItems. An
                // unrecognised suffix or an empty table leaves the list null.
                string name = valueListID.Substring(valueListID.LastIndexOf('.') + 1);
                if (name == "H")
                {
                    items = Application.SteelSizeTable.HTypeItems;
                }
                else if (name == "L")
                {
                    items = Application.SteelSizeTable.LTypeItems;
                }
                else if (name == "C")
                {
                    items = Application.SteelSizeTable.CTypeItems;
                }
                else if (name == "Lip")
                {
                    items = Application.SteelSizeTable.LipTypeItems;
                }
                else if (name == "T")
                {
                    items = Application.SteelSizeTable.TTypeItems;
                }
                else if (name == "I")
                {
                    items = Application.SteelSizeTable.ITypeItems;
                }
                else if (name == "O")
                {
                    items = Application.SteelSizeTable.OTypeItems;
                }
                else if (name == "Cube")
                {
                    items = Application.SteelSizeTable.CubeTypeItems;
                }
                else if (name == "Cylinder")
                {
                    items = Application.SteelSizeTable.CylinderTypeItems;
                }
                else if (name == "Flat")
                {
                    items = Application.SteelSizeTable.FlatTypeItems;
                }
                else if (name == "Dactor")
                {
                    items = Application.SteelSizeTable.DactorTypeItems;
                }
                if (items != null && items.Count > 0)
                {
                    valueList = new ValueList();
                    foreach (SteelSizeTable.Item item in items)
                    {
                        // The display text keeps any " (JIS)" marker, while the stored value has
                        // it removed. Example: display "X (JIS)" is stored as "X".
                        valueList.Add(item.ToString(), item.ToString().Replace(" (JIS)", ""));
                    }
                }
            }
            else if (valueListID.StartsWith("Command.Architecture.LightGaugeSteelSize."))
            {
                List<LightGaugeSteelSizeTable.Item> items = null;
                // Works the same way as the steel branch above: the suffix picks the table,
                // ToDisplayString supplies the display text and ToString the stored value. An
                // unknown suffix or empty table gives null.
                string name = valueListID.Substring(valueListID.LastIndexOf('.') + 1);
                if (name == "SBar")
                {
                    items = Application.LightGaugeSteelSizeTable.SBarTypeItems;
                }
                else if (name == "WBar")
                {
                    items = Application.LightGaugeSteelSizeTable.WBarTypeItems;
                }
                else if (name == "CChannel")
                {
                    items = Application.LightGaugeSteelSizeTable.CChannelTypeItems;
                }
                else if (name == "Runner")
                {
                    items = Application.LightGaugeSteelSizeTable.RunnerTypeItems;
                }
                else if (name == "Stud")
                {
                    items = Application.LightGaugeSteelSizeTable.StudTypeItems;
                }
                else if (name == "SStud")
                {
                    items = Application.LightGaugeSteelSizeTable.SStudTypeItems;
                }
                else if (name == "AntiVibrarion")
                {
                    items = Application.LightGaugeSteelSizeTable.AntiVibrarionTypeItems;
                }
                if (items != null && items.Count > 0)
                {
                    valueList = new ValueList();
                    foreach (LightGaugeSteelSizeTable.Item item in items)
                    {
                        valueList.Add(item.ToDisplayString(), item.ToString());
                    }
                }
            }
            else if (valueListID == "Command.Architecture.BeamHTypeSize")
            {
                // Always returns a list. It uses the rounded H-type strings from
                // ToRoundString(false) and strips " (JIS)" from the stored value only.
                SteelSizeTable steelSizeTable = Application.SteelSizeTable;
                valueList = new ValueList();
                foreach (SteelSizeTable.Item item in steelSizeTable.HTypeItems)
                {
                    valueList.Add(item.ToRoundString(false), item.ToRoundString(false).Replace(" (JIS)", ""));
                }
            }
            else if (valueListID == "Command.Facility.ChainedPurposePipe")
            {
                // Lists catalog items, not database entities. Only categories whose Kind is "配管"
                // (piping) are included, with DisplayName shown and Name stored.
                valueList = new ValueList();
                foreach (PurposeCategory category in Application.PurposeList)
                {
                    if (category.Kind != "配管") continue;
                    foreach (PurposeItem item in category)
                    {
                        valueList.Add(item.DisplayName, item.Name);
                    }
                }
            }
            else if (valueListID == "Command.Facility.ChainedPurposeDuct")
            {
                // Same as the piping list, but keeps only categories whose Kind is "ダクト" (duct).
                valueList = new ValueList();
                foreach (PurposeCategory category in Application.PurposeList)
                {
                    if (category.Kind != "ダクト") continue;
                    foreach (PurposeItem item in category)
                    {
                        valueList.Add(item.DisplayName, item.Name);
                    }
                }
            }
            else if (valueListID == "Command.Facility.ChainedPurpose")
            {
                // Includes catalog items from every category, with no Kind filter.
                valueList = new ValueList();
                foreach (PurposeCategory category in Application.PurposeList)
                {
                    foreach (PurposeItem item in category)
                    {
                        valueList.Add(item.DisplayName, item.Name);
                    }
                }
            }
            else if (valueListID == "Command.Electric.ArticleMarkGroup")
            {
                // Groups with an empty Order collection are left out. The group ID is stored as a
                // string.
                valueList = new ValueList();
                foreach (ArticleMarkGroup group in database.ArticleMarkSetting.GetGroupList())
                {
                    if (group.Order.Count > 0)
                    {
                        valueList.Add(group.DisplayName, group.ID.ToString());
                    }
                }
            }
            else if (valueListID == "Command.Facility.Pipe_ElFlexible")
            {
                // Only the first selected FacilityEntity that has a parts subset is examined,
                // because of the break below. Its own electric pipe size list is used if it has
                // one. Otherwise, including when no entity qualifies, the application's
                // "Pipe_ElFlexible" list is used. When the selection is null, an empty list is
                // returned.
                DbEntities selectedEntities = database.GetPropertySelectedEntities();
                if (selectedEntities != null)
                {
                    foreach (DbEntity entity in selectedEntities)
                    {
                        FacilityEntity facilityEntity = entity as FacilityEntity;
                        if (facilityEntity == null) continue;
                        PartsSubSet subset = facilityEntity.GetPartsSubSet();
                        if (subset == null) continue;
                        if (subset.HasElPipeSizeList())
                        {
                            valueList = new ValueList();
                            List<string> ratedCurrentList = subset.GetElPipeSizeList();
                            foreach (string ratedCurrent in ratedCurrentList)
                            {
                                valueList.Add(ratedCurrent, ratedCurrent);
                            }
                        }
                        break;
                    }
                    if (valueList == null)
                    {
                        valueList = Application.ValueLists["Pipe_ElFlexible"];
                    }
                }
                else
                {
                    valueList = new ValueList();
                }
            }
            else if (valueListID == "PipeSize" ||
                    valueListID == "Duct_WH" ||
                    Application.SizeTable.ContainsPropertyName(valueListID) ||
                    valueListID == "Pipe_VinylIn")
            {
                // Size IDs are handed to a helper and its result is returned as is. An ID that the
                // size table knows but that an earlier branch already matches is handled by that
                // earlier branch instead.
                return CreateValueList_PipeOrDuctSize(valueListID, database);
            }
            else if (valueListID == "Command.General.ZoneCategory")
            {
                valueList = new ValueList();
                // Lists zone categories, except room categories and board-territory categories.
                foreach (ZoneCategory category in database.ZoneSetting)
                {
                    if (category.IsRoomCategory || category.IsBoardTerritoryCategory)
                        continue;
                    valueList.Add(category.Name, category.Name);
                }
            }
            else if (valueListID == "Command.General.RoomName")
            {
                valueList = new ValueList();
                // Lists room names from the room category. If there is no room category, an empty
                // list is returned.
                ZoneCategory category = database.ZoneSetting.GetRoomCategory();
                if (category == null) return valueList;
                foreach (ZoneData data in category)
                {
                    valueList.Add(data.Name, data.Name);
                }
            }
            else if (valueListID == "Command.General.TargetRooms")
            {
                valueList = new ValueList();
                // Works like the room-name list, but starts with an empty-value entry meaning
                // "depends on the target room". With no room category, that entry is the only one.
                valueList.Add("(対象室に依存)", "");
                ZoneCategory category = database.ZoneSetting.GetRoomCategory();
                if (category == null) return valueList;
                foreach (ZoneData data in category)
                {
                    valueList.Add(data.Name, data.Name);
                }
            }
            else if (valueListID.StartsWith("Zone.ZoneProperty_"))
            {
                // Drops the 18-character "Zone.ZoneProperty_" prefix. Example:
                // "Zone.ZoneProperty_Area" gives "Area". The name is looked up in
                // ZoneSettingWithExternal, and an unknown category returns null.
                string name = valueListID.Substring(18);
                ZoneCategory category = database.ZoneSettingWithExternal[name];
                if (category == null) return null;
                valueList = new ValueList();
                // Room categories get a "depends on room" empty-value entry and ordinary zone
                // categories a "depends on zone" entry. Board-territory categories get no such
                // entry.
                if (category.IsRoomCategory)
                    valueList.Add("(部屋に依存)", "");
                else if (!category.IsBoardTerritoryCategory)
                    valueList.Add("(ゾーンに依存)", "");
                foreach (ZoneData data in category)
                {
                    valueList.Add(data.Name, data.Name);
                }
            }
            else if (valueListID.StartsWith("Custom.CustomProperty_"))
            {
                // Only a text-type custom property setting with a non-empty ValueList produces a
                // list. Any other setting, or none, leaves the result null.
                string category = CustomPropertySetting.ToCategoryName(valueListID);
                string name = CustomPropertySetting.ToPropertyName(valueListID);
                CustomPropertySetting sett = database.CustomPropertySettings.Find(category, name) as CustomPropertySetting;
                if (sett is CustomTextPropertySetting)
                {
                    CustomTextPropertySetting textsett = sett as CustomTextPropertySetting;
                    if (textsett.ValueList.Count > 0)
                    {
                        valueList = new ValueList();
                        for (int i = 0; i < textsett.ValueList.Count; i++)
                        {
                            valueList.Add(textsett.ValueList[i], textsett.ValueList[i]);
                        }
                    }
                }
            }
            else if (valueListID.StartsWith("DocumentInfo.DocumentInfoProperty_"))
            {
                // Drops the 34-character "DocumentInfo.DocumentInfoProperty_" prefix and searches
                // under the fixed category key. As with custom properties, only text settings that
                // have values produce a list.
                string name = valueListID.Substring(34);
                string category = "UnCategorizedKey";
                CustomPropertySetting sett = database.DocumentInfoPropertySettings.Find(category, name) as CustomPropertySetting;
                if (sett is CustomTextPropertySetting)
                {
                    CustomTextPropertySetting textsett = sett as CustomTextPropertySetting;
                    if (textsett.ValueList.Count > 0)
                    {
                        valueList = new ValueList();
                        for (int i = 0; i < textsett.ValueList.Count; i++)
                        {
                            valueList.Add(textsett.ValueList[i], textsett.ValueList[i]);
                        }
                    }
                }
            }
            else if (valueListID.StartsWith("DrawingInfo.DrawingInfoProperty_"))
            {
                // Drops the 32-character "DrawingInfo.DrawingInfoProperty_" prefix. Otherwise this
                // works like the document-info branch.
                string name = valueListID.Substring(32);
                string category = "UnCategorizedKey";
                CustomPropertySetting sett = database.DrawingInfoPropertySettings.Find(category, name) as CustomPropertySetting;
                if (sett is CustomTextPropertySetting)
                {
                    CustomTextPropertySetting textsett = sett as CustomTextPropertySetting;
                    if (textsett.ValueList.Count > 0)
                    {
                        valueList = new ValueList();
                        for (int i = 0; i < textsett.ValueList.Count; i++)
                        {
                            valueList.Add(textsett.ValueList[i], textsett.ValueList[i]);
                        }
                    }
                }
            }
            else if (valueListID.StartsWith("Command.Electric.BoardNames"))
            {
                valueList = new ValueList();
                // Each board name from GetElectricBoardNames is both display name and value.
                foreach (string boardName in GetElectricBoardNames(database))
                {
                    valueList.Add(boardName, boardName);
                }
            }
            else if (valueListID.StartsWith("Command.Electric.EdgeBoardNames"))
            {
                // Starts with two fixed entries: "none" with an empty value, and "auto (same as
                // board name)" with the AutoBoardNameKey value. These are followed by the board
                // names.
                valueList = new ValueList();
                valueList.Add("なし", "");
                valueList.Add("自動(盤名称と同じ)", "AutoBoardNameKey");
                bool found = false;
                List<string> basenamelist = GetElectricBoardNames(database);
                for (int i = 0; i < basenamelist.Count; i++)
                {
                    valueList.Add(basenamelist[i], basenamelist[i]);
                    if (basenamelist[i] == value)
                    {
                        found = true;
                    }
                }
                // If the current value is not among the board names and is neither empty nor the
                // auto key, it is inserted at index 1 so it stays selectable. Example: for the
                // value "B9", the list becomes none, B9, auto, followed by the board names.
                if (!found)
                {
                    if (!string.IsNullOrEmpty(value) && value != "AutoBoardNameKey")
                    {
                        ValueListItem vli = new ValueListItem(value, value);
                        valueList.Insert(1, vli);
                    }
                }
            }
            else if (valueListID.StartsWith("Command.Electric.CircuitType"))
            {
                // Loads circuit-type names from the document settings under the given key prefix.
                // There is one entry per ElectricCircuitType enum value; the loaded name is shown
                // and the enum member name is stored.
                ElectricCircuitTypeSetting ect_sett = new ElectricCircuitTypeSetting(Application.ValueLists["ExtendedDecoration"]);
                ect_sett.Load(database.DocumentSettings, "ElectricCircuitTypeSetting.");
                valueList = new ValueList();
                foreach (ElectricCircuitType type in Enum.GetValues(typeof(ElectricCircuitType)))
                {
                    string name = ect_sett.get_Name(type);
                    valueList.Add(name, type.ToString());
                }
            }
            else if (valueListID == "Command.Architecture.CoverMaterial")
            {
                valueList = new ValueList();
                string BeamHTypeCreatePanel = "CmdPanel.General.BeamHTypeCreatePanel";
                // Reads the parameters MaterialName9 down to MaterialName0 and adds the non-empty
                // ones in that descending order. Duplicate names are not filtered out.
                for (int coverNum = 9; coverNum >= 0; coverNum--)
                {
                    string cover = null;
                    if (Application.Parameters.ContainsKey(BeamHTypeCreatePanel + ".MaterialName" + coverNum))
                    {
                        cover = Application.Parameters.GetString(BeamHTypeCreatePanel + ".MaterialName" + coverNum, "");
                    }
                    if (!string.IsNullOrEmpty(cover))
                    {
                        valueList.Add(cover, cover);
                    }
                }
                // When no cover material parameter is set, the list offers "ロックウール" (rock wool) as
                // its single entry.
                if (valueList.Count == 0)
                {
                    string rockwool = "ロックウール";
                    valueList.Add(rockwool, rockwool);
                }
            }
            else if (valueListID == "CellTypeForProperty")
            {
                // Expects a non-empty value to begin with a two-character SpotPartsTreeLanguage
                // code. The lists for that language are used when available; otherwise the
                // application lists are used.
                if (!string.IsNullOrEmpty(value))
                {
                    ValueLists valueLists =
                        Application.get_ValueLists(
                        StringConvert.ToEnum<SpotPartsTreeLanguage>(value.Substring(0, 2)));
                    if (valueLists != null)
                    {
                        valueList = valueLists[valueListID];
                    }
                    else
                    {
                        valueList = Application.ValueLists[valueListID];
                    }
                }
                else
                {
                    valueList = Application.ValueLists[valueListID];
                }
            }
            else if (valueListID == "Command.Facility.Damper.DamperMarkText")
            {
                return CreateValueList_DamperMarkTexts(database);
            }
            else if (valueListID == "Command.Facility.RefrigerantSize")
            {
                return CreateValueList_RefrigerantSizeSetting(database);
            }
            else if (valueListID == "SupportAntiseismicClass")
            {
                // Starts from every SupportSelectionAntiseismicClass value and keeps only those
                // that every selected Support allows. Selected entities that are not supports are
                // ignored. Example: all = {A, B, C}, the first support allows {A, B} and the
                // second allows {B, C}, which leaves {B}. The loop stops early once nothing
                // remains.
                List<SupportSelectionAntiseismicClass> sasaclassList = new List<SupportSelectionAntiseismicClass>();
                foreach (SupportSelectionAntiseismicClass kind in typeof(SupportSelectionAntiseismicClass).GetEnumValues())
                {
                    sasaclassList.Add(kind);
                }
                DbEntities selectedEntities = database.GetPropertySelectedEntities();
                if (selectedEntities != null)
                {
                    foreach (DbEntity entity in selectedEntities)
                    {
                        Support support = entity as Support;
                        if (support == null) continue;
                        {
                            List<SupportSelectionAntiseismicClass> allowedList = support.GetCompatibleSupportSelectionAntiseismicClasses(true);
                            for (int i = 0; i < sasaclassList.Count; i++)
                            {
                                if (!allowedList.Contains(sasaclassList[i]))
                                {
                                    sasaclassList.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                        if (sasaclassList.Count == 0) break;
                    }

                    // Builds the result from the application's "SupportAntiseismicClass" list,
                    // keeping its order, names and values and dropping the classes removed above.
                    // With a null selection, this branch leaves the result null.
                    valueList = new ValueList();
                    string key = "SupportAntiseismicClass";
                    foreach (ValueListItem kind in Application.ValueLists[key])
                    {
                        if (sasaclassList.Contains(StringConvert.ToEnum<SupportSelectionAntiseismicClass>(kind.Value)))
                        {
                            valueList.Add(kind.Name, kind.Value);
                        }
                    }
                }
            }
            else if (valueListID == "ChainedConnectTypeName.Pipe")
            {
                // The connect type lists come straight from the part attribute judge table.
                valueList = Application.PartAttributeJudgeTable.GetPipeConnectTypeList();
            }
            else if (valueListID == "ChainedConnectTypeName.Duct")
            {
                valueList = Application.PartAttributeJudgeTable.GetDuctConnectTypeList();
            }
            else if (valueListID == "ChainedConnectTypeName.Electric")
            {
                valueList = Application.PartAttributeJudgeTable.GetElPipeConnectTypeList();
            }
            else if (valueListID == "ChainedConnectTypeName.ElRack")
            {
                valueList = Application.PartAttributeJudgeTable.GetElRackConnectTypeList();
            }
            else if (valueListID == "Command.Facility.ElBusductSize")
            {
                return CreateValueList_BusductSize(database);
            }
            else if (valueListID == "Command.Architecture.WallMaterialName")
            {
                // The material, certification number and division type lists come from helpers and
                // are returned through the final return.
                valueList = CreateValueList_WallMaterialName();
            }
            else if (valueListID == "Command.Architecture.FloorMaterialName")
            {
                valueList = CreateValueList_FloorMaterialName();
            }
            else if (valueListID == "FireCompartmentPartsCertificationNumber")
            {
                valueList = CreateValueList_FireCompartmentPartsCertificationNumber();
            }
            else if (valueListID == "Command.Architecture.DivisionTypeValueName")
            {
                valueList = CreateValueList_DivisionTypeValueName();
            }
            else if (valueListID == "Tools.SleeveOuterDiameterSettings.NominalDiameter")
            {
                // Sleeve nominal diameters come from a helper, and its result is returned
                // directly.
                return CreateValueList_SleeveOuterDiameterSettingsNominalDiameter(database);
            }
            else if (valueListID == "CmdPanel.Commands.SleeveNumberPanel.SleeveNumberPrefix" ||
                valueListID == "CmdPanel.Commands.SleeveNumberPanel.SleeveNumberSuffix")
            {
                // The prefix and suffix IDs both go to the same helper, which is given the ID
                // itself.
                valueList = CreateValueList_SleeveNumberPrefixSuffix(valueListID);
            }
            else if (valueListID == "FreePurposeNameProperty")
            {
                return CreateValueList_FreePurposeNameProperty(database, valueListID);
            }
            else if (valueListID.StartsWith("Command.Facility.SmokeExhaustAreasForProperty"))
            {
                // プロパティ専用の排煙区画選択用リストを作成
                valueList = new ValueList();
                // The text before the first '|' in value is the base floor name. Each entry stores
                // "floor|id", and id 0 is the "未設定" (unset) entry placed first. Example: the value
                // "2F|15" gives "2F|0" followed by "2F|<area ID>" for each area on 2F.
                if (!string.IsNullOrEmpty(value) && value.IndexOf('|') >= 0)
                {
                    string baseFloorName = value.Substring(0, value.IndexOf('|'));
                    //IDが0の項目を設定（未設定扱い）
                    UInt32 id = 0;                    
                    valueList.Add("未設定", baseFloorName + "|" + id.ToString());                    
                    // 対象基準フロアの排煙区画を取得して追加
                    foreach (SmokeExhaustArea area in database.SmokeExhaustAreas.GetAreasByBaseFloorName(baseFloorName))
                    {
                        id = area.ID;
                        valueList.Add(area.Name, baseFloorName + "|" + id.ToString());
                    }
                }
                else
                {                    
                    //IDが0の項目を設定（未設定扱い）
                    UInt32 id = 0;                    
                    // Without a '|' in value, the list holds only the unset entry, whose stored
                    // value is "|0".
                    valueList.Add("未設定", "|" + id.ToString());
                }
            }
            else if(valueListID.StartsWith("Command.Facility.SystemPurpose"))
            {
                // System purpose IDs are matched by prefix and handed to a helper along with the
                // full ID.
                return CreateValueList_SystemPurpose(valueListID,database);
            }
            else
            {
                // Any ID not matched above is looked up directly in the application's named value
                // lists.
                valueList = Application.ValueLists[valueListID];
            }
            return valueList;
        }
    }
}
