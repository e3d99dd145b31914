/*
 * Builds the per-room values of a room specification: for each floor and room key, it reads zones
 * and equipment from the Document's caches, turns their parameters into string arrays, and stores
 * them in a RoomSpecificationAggregateValues. There are two entry points. One takes the parts
 * codes for each room from a supplied lookup; the other groups the room's own equipment by a key
 * computed here and sorts the keys numerically. Room columns are filled in two passes: plain
 * property items first, then formula and conditional items, which can read the first pass's
 * results. Further helpers map entities to room keys, filter equipment by type and by the
 * setting's disable lists, order purpose names, and check command IDs.
 */
using ValleLia.Entities.Architecture;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using StringCollection = ValleLia.Tools.StringCollection;
using NumericalExpressions = ValleLia.Tools.NumericalExpressions;

namespace ValleLia
{
    ///=========================================================
    ///ドキュメント

    public partial class Document : ValleLia.Databases.Document
    {
        /// <summary>
        /// Room values come from the zones cached under the room key, and rooms missing from that
        /// cache get no room values. When equipment is enabled, each parts code the lookup lists
        /// for the room selects the equipment group cached under that code alone. The room does not
        /// filter that group; only the external, type and disable-list checks do.
        /// </summary>
        private RoomSpecificationAggregateValues CreateRoomSpecificationAggregateValues(RoomSpecificationSetting setting, IEnumerable<FloorAndRoomKeyPair> rooms, Tools.Lookup<FloorAndRoomKeyPair, string> partsCodeLookup)
        {
            LookupGroup<FloorAndRoomKeyPair, EntityKey> lgrp = null;
            LookupGroup<string, EntityKey> sgrp = null;
            RoomSpecificationAggregateValues aggregate;

            aggregate = new RoomSpecificationAggregateValues(setting);

            foreach (FloorAndRoomKeyPair room in rooms)
            {
                lgrp = null;
                if (this.roomSpecificationRoomsCache.TryGetValues(room, out lgrp))
                {
                    // FindEntity results that are null or not a Zone are dropped by OfType, so the
                    // room aggregate may cover fewer zones than the cache holds.
                    string[] values = this.GetRoomSpecificationAggregateRoomValues(setting, room, lgrp.Select(this.Database.FindEntity).OfType<Zone>());
                    aggregate.SetRoomValues(room.Floor, room.Room, values);
                }

                if (setting.EnableEquipment && partsCodeLookup.TryGetValues(room, out LookupGroup<FloorAndRoomKeyPair, string> partsCodeGroup))
                {
                    foreach (string key in partsCodeGroup)
                    {
                        if (this.roomSpecificationKeyedEquipmentsCache.TryGetValues(key, out sgrp))
                        {
                            List<Entity> equipments = new List<Entity>(sgrp.Count);
                            foreach (EntityKey equipmentKey in sgrp)
                            {
                                // External equipment is skipped unless the setting's equipment
                                // target includes external data.
                                if (!setting.EquipmentTarget.IsExternal && equipmentKey.IsExternal)
                                {
                                    continue;
                                }

                                Entity equipment = this.Database.FindEntity(equipmentKey) as Entity;
                                if (equipment == null)
                                {
                                    continue;
                                }

                                if (IsRoomSpecificationEquipment(setting, equipment))
                                {
                                    equipments.Add(equipment);
                                }
                            }

                            // This returns null when no equipment passed the filters, and the null
                            // is stored for the code just like real values.
                            string[] values = this.GetRoomSpecificationAggregateEquipmentValues(setting, equipments);
                            aggregate.SetEquipmentValues(room.Floor, room.Room, key, values);
                        }
                        else
                        {
                            // A code listed for the room but absent from the keyed cache is still
                            // recorded with null values, so it keeps its place in the aggregate.
                            aggregate.SetEquipmentValues(room.Floor, room.Room, key, null);
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);

            return aggregate;
        }

        /// <summary>
        /// Unlike the overload above, equipment comes from the per-room cache and is grouped by
        /// GetRoomSpecificationEquipmentKey with partsCodeOnly false. Facility entities without a
        /// parts code can therefore still group by their formatted size. Entities whose key is null
        /// or empty are dropped, and no null entries are written for missing codes.
        /// </summary>
        private RoomSpecificationAggregateValues CreateRoomSpecificationAggregateValues(RoomSpecificationSetting setting, IEnumerable<FloorAndRoomKeyPair> rooms)
        {
            LookupGroup<FloorAndRoomKeyPair, EntityKey> lgrp = null;
            LookupGroup<FloorAndRoomKeyPair, EntityKey> egrp = null;
            RoomSpecificationAggregateValues aggregate;

            aggregate = new RoomSpecificationAggregateValues(setting);

            foreach (FloorAndRoomKeyPair room in rooms)
            {
                lgrp = null;
                if (this.roomSpecificationRoomsCache.TryGetValues(room, out lgrp))
                {
                    string[] values = this.GetRoomSpecificationAggregateRoomValues(setting, room, lgrp.Select(this.Database.FindEntity).OfType<Zone>());
                    aggregate.SetRoomValues(room.Floor, room.Room, values);
                }

                if (setting.EnableEquipment && this.roomSpecificationRoomEquipmentsCache.TryGetValues(room, out egrp))
                {
                    Tools.Lookup<string, Entity> lu = new Tools.Lookup<string, Entity>();
                    foreach (EntityKey equipmentKey in egrp)
                    {
                        if (!setting.EquipmentTarget.IsExternal && equipmentKey.IsExternal)
                        {
                            continue;
                        }

                        Entity equipment = this.Database.FindEntity(equipmentKey) as Entity;
                        if (equipment == null)
                        {
                            continue;
                        }

                        if (!IsRoomSpecificationEquipment(setting, equipment))
                        {
                            continue;
                        }

                        // A machine-type entity passes IsRoomSpecificationEquipment but gets a
                        // null key here unless it is a PartsEntity with a parts code, so it is
                        // left out of this aggregate.
                        string partsCode = GetRoomSpecificationEquipmentKey(equipment, false);
                        if (!string.IsNullOrEmpty(partsCode))
                        {
                            lu.Add(partsCode, equipment);
                        }
                    }

                    // The keys are sorted with NumericalSortComparer, so the equipment entries are
                    // added to the aggregate in that order rather than in the order the entities
                    // were found.
                    string[] keys = lu.GetSortedKeys(NumericalSortComparer.Default);
                    for (int i = 0; i < keys.Length; i++)
                    {
                        string key = keys[i];
                        string[] values = this.GetRoomSpecificationAggregateEquipmentValues(setting, lu[key]);
                        aggregate.SetEquipmentValues(room.Floor, room.Room, key, values);
                    }
                }
            }

            System.GC.KeepAlive(this);

            return aggregate;
        }

        /// <summary>
        /// The first three RoomItemList entries get no column: item i lands in values[i - 3], so 8
        /// items give 5 values and item 3 lands at index 0. The list needs at least three items, or
        /// the array size is negative and construction throws. Items with an empty Value, formula
        /// items and conditional items stay null here.
        /// </summary>
        private string[] GetRoomSpecificationAggregateRoomValues(RoomSpecificationSetting setting, FloorAndRoomKeyPair room, IEnumerable<Zone> rooms)
        {
            string[] values = new string[setting.RoomItemList.Count - 3];

            for (int i = 3; i < setting.RoomItemList.Count; i++)
            {
                // Only plain items with a property name are aggregated in this pass. Formula and
                // conditional items are left for the second pass at the end of this method.
                if (!string.IsNullOrEmpty(((RoomSpecificationItem)setting.RoomItemList[i]).Value) && !typeof(RoomSpecificationFormulaItem).IsInstanceOfType(setting.RoomItemList[i]) && !typeof(RoomSpecificationConditionalExpressionItem).IsInstanceOfType(setting.RoomItemList[i]))
                {
                    List<string> aggregateValues = new List<string>();

                    foreach (Zone r in rooms)
                    {
                        // Several zones can share one floor and room key, so there is one
                        // parameter value per zone, and these are combined below.
                        aggregateValues.Add(r.GetParameter(((RoomSpecificationItem)setting.RoomItemList[i]).Value));
                    }

                    RoomSpecificationRoomPropertyItem pi = setting.RoomItemList[i] as RoomSpecificationRoomPropertyItem;

                    if (pi == null)
                    {
                        // Items that are not room property items list their distinct values,
                        // joined by ", " and ordered numerically.
                        string value = StringAggregate.EnumerateUniqueValue(aggregateValues, ", ", NumericalSortComparer.Default);

                        values[i - 3] = value;
                    }
                    else
                    {
                        switch (pi.PropertyType)
                        {
                            case RoomSpecificationRoomPropertyType.Max:
                            {
                                string value = StringAggregate.Max(aggregateValues);
                                values[i - 3] = value;
                                break;
                            }

                            case RoomSpecificationRoomPropertyType.Sum:
                            // Both sum kinds are handled the same way here, by StringAggregate.Sum
                            // over all the zone values.
                            case RoomSpecificationRoomPropertyType.SumWith二捨三入:
                            {
                                string value = StringAggregate.Sum(aggregateValues);
                                values[i - 3] = value;
                                break;
                            }

                            default:
                            {
                                string value = StringAggregate.EnumerateUniqueValue(aggregateValues, ", ", NumericalSortComparer.Default);
                                values[i - 3] = value;
                                break;
                            }
                        }
                    }
                }
            }

            // This must run after the loop above, because formulas and conditions fall back on the
            // plain values already stored in the array.
            GetRoomSpecificationAggregateRoomFomulaAndConditionalValues(setting, room, values);

            return values;
        }

        /// <summary>
        /// Fills formula and conditional slots in place. It returns without changes if the array
        /// length does not match, if there is no RoomSpecification entity or data, or if there is
        /// no property data for this classification, floor and room. In those cases the slots stay
        /// null.
        /// </summary>
        private void GetRoomSpecificationAggregateRoomFomulaAndConditionalValues(RoomSpecificationSetting setting, FloorAndRoomKeyPair room, string[] values)
        {
            if (values.Length != setting.RoomItemList.Count - 3)
            {
                System.GC.KeepAlive(this);
                return;
            }

            RoomSpecification rs = database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
            if (rs == null)
            {
                System.GC.KeepAlive(this);
                return;
            }

            RoomSpecificationData rsdata = rs.GetRoomSpecificationData();
            if (rsdata == null)
            {
                System.GC.KeepAlive(this);
                return;
            }

            RoomSpecificationData.PropertyData pdata = null;
            if (!rsdata.TryGetPropertyData(setting.Classification, room.Floor, room.Room, out pdata))
            {
                System.GC.KeepAlive(this);
                return;
            }

            // The titles are indexed like RoomItemList, so a title found at index j maps to
            // values[j - 3]. Titles of the first three items have no value slot and are never used
            // as fallbacks.
            string[] titles = setting.GetRoomItemTitles();

            for (int i = 3; i < setting.RoomItemList.Count; i++)
            {
                if (typeof(RoomSpecificationFormulaItem).IsInstanceOfType(setting.RoomItemList[i]))
                {
                    if (string.IsNullOrEmpty(((RoomSpecificationItem)setting.RoomItemList[i]).Value))
                    {
                        continue;
                    }

                    string formulaExpression = "";
                    // Literal components are copied as they are, and linked components are
                    // replaced by a property value. For example, the literal "2*" followed by a
                    // link whose value is "1.5" becomes "2*(1.5)".
                    foreach (StringConvert.FormatComponent fc in StringConvert.DivStringFormat(((RoomSpecificationItem)setting.RoomItemList[i]).Value))
                    {
                        if (fc.LinkName == null)
                        {
                            formulaExpression += fc.Value;
                        }
                        else
                        {
                            string value = "";
                            if (pdata.ContainsKey(fc.PropertyID))
                            {
                                value = pdata[fc.PropertyID];
                            }
                            // A value is taken first from the stored property data. If that is
                            // empty, it comes from the aggregated column with the same title, and
                            // otherwise it is "0", so an unknown reference counts as zero instead
                            // of breaking the expression.
                            if (string.IsNullOrEmpty(value))
                            {
                                int j = Array.IndexOf<string>(titles, fc.PropertyID);
                                // Items are filled in list order, so a formula that refers to a
                                // later formula or conditional item sees null there and falls back
                                // to "0".
                                if (j >= 3 && !(string.IsNullOrEmpty(values[j - 3])))
                                {
                                    value = values[j - 3];
                                }
                                else
                                {
                                    value = "0";
                                }
                            }
                            // The parentheses keep a substituted value such as "-1" or "1+2" as a
                            // single operand within the surrounding expression.
                            formulaExpression += "(" + value + ")";
                        }
                    }

                    try
                    {
                        NumericalExpressions.ExpressionNode exp = new NumericalExpressions.ExpressionNode(formulaExpression);

                        exp.ParseExpression();

                        double result = 0;
                        // If evaluation returns false, the slot keeps its earlier value, which is
                        // null for formula items. A parse or evaluation exception writes "0"
                        // instead. The result is formatted with the current culture.
                        if (exp.CalculateExpressionTree(ref result))
                        {
                            values[i - 3] = ((double)result).ToString();
                        }
                    }
                    catch (NumericalExpressions.NumericalExpressionException)
                    {
                        values[i - 3] = "0";
                    }
                    continue;
                }

                // The conditional expressions are tried in order, and the first whose conditions
                // all match writes its Value. If none matches, the slot stays null.
                if (typeof(RoomSpecificationConditionalExpressionItem).IsInstanceOfType(setting.RoomItemList[i]))
                {
                    RoomSpecificationConditionalExpressionItem ci = (RoomSpecificationConditionalExpressionItem)setting.RoomItemList[i];
                    for (int j = 0; j < ci.Expressions.Count; j++)
                    {
                        int k = 0;
                        for (; k < ci.Expressions[j].Count; k++)
                        {
                            string value = "";
                            if (pdata.ContainsKey(ci.Expressions[j].get_MatchingProperty(k)))
                            {
                                value = pdata[ci.Expressions[j].get_MatchingProperty(k)];
                            }
                            // The fallback to another column reads values as filled so far, so a
                            // condition can only see formula or conditional results from items
                            // earlier in the list.
                            if (string.IsNullOrEmpty(value))
                            {
                                int l = Array.IndexOf<string>(titles, ci.Expressions[j].get_MatchingProperty(k));
                                if (l >= 3)
                                {
                                    value = values[l - 3];
                                }
                            }
                            // An empty value fails the condition outright, without reaching the
                            // regular expression match.
                            if (string.IsNullOrEmpty(value) || !ci.Expressions[j].get_MatchingExpression(k).IsMatch(value))
                            {
                                break;
                            }
                        }
                        // k reaches Count only when no condition broke the loop, so an expression
                        // with zero conditions matches unconditionally.
                        if (k >= ci.Expressions[j].Count)
                        {
                            values[i - 3] = ci.Expressions[j].Value;
                            break;
                        }
                    }
                    continue;
                }
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds one row of parameter strings per equipment entity, then combines each column
        /// across the rows. It returns null when there are no rows, which callers store as the
        /// entry's values. Column i corresponds to EquipmentItemList item i + 1, because item 0 has
        /// no column.
        /// </summary>
        private string[] GetRoomSpecificationAggregateEquipmentValues(RoomSpecificationSetting setting, IEnumerable<Entity> equipments)
        {
            List<string[]> items = new List<string[]>();

            foreach (Entity e in equipments)
            {
                string[] item = GetRoomSpecificationEquipmentValues(setting, e);

                if (item != null)
                {
                    items.Add(item);
                }
            }

            if (items.Count == 0)
            {
                System.GC.KeepAlive(this);
                return null;
            }

            StringAggregateFormatter formatter = new StringAggregateFormatter("0.##");

            // EquipmentItemList needs at least one item, or the array size is negative.
            string[] values = new string[setting.EquipmentItemList.Count - 1];
            for (int i = 0; i + 1 < setting.EquipmentItemList.Count; i++)
            {
                // Count items count across the rows in column i; every other item lists the
                // column's distinct values, formatted with the "0.##" formatter and joined by ",
                // ".
                if (setting.EquipmentItemList[i + 1] is RoomSpecificationEquipmentPropertyItem pi
                    && pi.PropertyType == RoomSpecificationEquipmentPropertyType.Count)
                {
                    string value = StringAggregate.Count(items, i);
                    values[i] = value;
                }
                else
                {
                    string value = StringAggregate.EnumerateUniqueValue(items, i, ", ", true, formatter.Format, NumericalSortComparer.Default);
                    values[i] = value;
                }
            }

            System.GC.KeepAlive(this);
            return values;
        }

        /// <summary>
        /// Each equipment item after the first names a property. If any of the entity's property
        /// IDs is registered under the "部材情報" category for that name, the parameter name becomes
        /// that ID without its first six characters, so the ID "xxxxxxSize" reads the parameter
        /// "Size". Otherwise the item's own name is read. The first matching ID, in the entity's
        /// order, wins.
        /// </summary>
        private string[] GetRoomSpecificationEquipmentValues(RoomSpecificationSetting setting, Entity equipment)
        {
            string[] values = new string[setting.EquipmentItemList.Count - 1];

            for (int i = 1; i < setting.EquipmentItemList.Count; i++)
            {
                string propertyName = ((RoomSpecificationItem)setting.EquipmentItemList[i]).Value;

                StringCollection ids = Application.PropertyInfos.GetIDs("部材情報", propertyName);

                GetPropertyIDsArg arg = new GetPropertyIDsArg();
                arg.IgnoreNonAggregate = true;

                foreach (string id in equipment.GetPropertyIDs(arg))
                {
                    if (ids.Contains(id))
                    {
                        // Substring(6) throws for an ID shorter than six characters, so matching
                        // IDs are expected to have at least that length.
                        propertyName = id.Substring(6);
                        break;
                    }
                }

                values[i - 1] = equipment.GetParameter(propertyName);
            }

            System.GC.KeepAlive(this);

            return values;
        }

        /// <summary>
        /// Resolves the floor and room key that an entity belongs to. A room zone uses its own base
        /// floor and name, and a zone that is not a room gives null. Another Entity first tries its
        /// stored room name, then its room in the drawing, mapped back to a database Zone. Entities
        /// of any other type give null.
        /// </summary>
        private FloorAndRoomKeyPair GetRoomSpecificationRoomKey(DbEntity entity)
        {
            if (entity is Zone zone)
            {
                if (!zone.IsRoom)
                {
                    System.GC.KeepAlive(this);
                    return null;
                }

                FloorAndRoomKeyPair key = new FloorAndRoomKeyPair(zone.BaseFloor, zone.ZoneName);
                System.GC.KeepAlive(this);
                return key;
            }

            if (entity is Entity e)
            {
                if (!e.EnableZoneProperty)
                {
                    System.GC.KeepAlive(this);
                    return null;
                }

                // The stored room name is used only when the entity has a base floor, because the
                // key needs both the floor and the name.
                if (e.EnabledBaseFloor)
                {
                    string roomName = e.get_ZoneProperty("___ROOM___");
                    if (!string.IsNullOrEmpty(roomName))
                    {
                        FloorAndRoomKeyPair key = new FloorAndRoomKeyPair(e.BaseFloor, roomName);
                        System.GC.KeepAlive(this);
                        return key;
                    }
                }

                ValleLia.Drawing.Zone duZone = e.GetBelongRoom(true);

                if (duZone == null)
                {
                    System.GC.KeepAlive(this);
                    return null;
                }

                uint zoneID = duZone.ID;
                uint zoneExtID = duZone.ExternalID;

                // The drawing zone is matched to the database entity by external ID and ID. The
                // Zone found there supplies the key, and its IsRoom flag is not checked.
                Zone roomZone = this.Database.FindEntity(zoneExtID, zoneID) as Zone;

                if (roomZone == null)
                {
                    System.GC.KeepAlive(this);
                    return null;
                }

                FloorAndRoomKeyPair key1 = new FloorAndRoomKeyPair(roomZone.BaseFloor, roomZone.ZoneName);
                System.GC.KeepAlive(this);
                return key1;
            }

            System.GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// A PartsEntity with its parts code enabled is keyed by that code, which can still be
        /// empty; the caller drops empty keys. With partsCodeOnly set, nothing else is tried.
        /// Otherwise, sprinkler pipes, diffusers and edge woven wire are keyed by their
        /// FormatedSize parameter, and everything else gives null.
        /// </summary>
        private string GetRoomSpecificationEquipmentKey(Entity entity, bool partsCodeOnly)
        {
            if (entity is PartsEntity pe && pe.EnablePartsCode)
            {
                string key = pe.PartsCode;
                System.GC.KeepAlive(this);
                return key;
            }

            if (partsCodeOnly)
            {
                System.GC.KeepAlive(this);
                return null;
            }

            if (!(entity is FacilityEntity fe))
                return null;

            if (fe.IsPipe_Sprinkler())
            {
                string key = fe.GetParameter("FormatedSize");
                System.GC.KeepAlive(this);
                return key;
            }

            if (fe.IsDiffuser())
            {
                string key = fe.GetParameter("FormatedSize");
                System.GC.KeepAlive(this);
                return key;
            }

            if (fe.IsEdgeWovenWire())
            {
                string key = fe.GetParameter("FormatedSize");
                System.GC.KeepAlive(this);
                return key;
            }

            System.GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Applies the setting's disable lists on top of the type check: entity type key, layer,
        /// then base floor. Any match rejects the entity.
        /// </summary>
        private bool IsRoomSpecificationEquipment(RoomSpecificationSetting setting, Entity entity)
        {
            if (!IsRoomSpecificationEquipment(entity))
            {
                return false;
            }

            EntityInfo info = Application.EntityInfos[entity.EntityType];
            if (info == null)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // FullKey is cut to its first two valvavan-separated segments unless the category is
            // MachineFacility. For example "A.B.C" is checked against the disabled list as "A.B",
            // while a machine facility key keeps all of "A.B.C".
            string key = info.FullKey;
            string[] s = info.FullKey.Split('.');
            if (s.Length > 2 && info.CategoryType != EntityInfo.CategoryTypes.MachineFacility)
            {
                string key2 = s[1];
                key = s[0] + "." + key2;
            }

            if (setting.EquipmentTarget.DisableEntity.Contains(key))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // Layer entries are matched as the external ID, a dot, and the layer ID, so external
            // ID 2 with layer 5 is looked up as "2.5".
            if (setting.EquipmentTarget.DisableLayer.Contains(entity.ExternalID + "." + entity.LayerID))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // The floor list is consulted only for entities with a base floor, so entities without
            // one cannot be excluded by floor.
            if (entity.EnabledBaseFloor && setting.EquipmentTarget.DisableFloor.Contains(entity.BaseFloor))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Entity types flagged as machines are accepted. Facility entities are accepted only as
        /// sprinkler pipes, diffusers or edge woven wire, and a type without EntityInfo is
        /// rejected.
        /// </summary>
        private bool IsRoomSpecificationEquipment(Entity entity)
        {
            EntityInfo info = Application.EntityInfos[entity.EntityType];
            if (info == null)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            if (info.IsMachine)
            {
                System.GC.KeepAlive(this);
                return true;
            }

            if (!(entity is FacilityEntity fe))
            {
                return false;
            }

            if (fe.IsPipe_Sprinkler())
            {
                System.GC.KeepAlive(this);
                return true;
            }

            if (fe.IsDiffuser())
            {
                System.GC.KeepAlive(this);
                return true;
            }
            if (fe.IsEdgeWovenWire())
            {
                System.GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends purpose names in two passes and removes each matched purpose from the caller's
        /// list. First come names that appear in purposeOrder, in that order. Then the remaining
        /// purposes follow in purposeList order, matched by PurposeType but added by Name. For
        /// example, order ["B","A"] with purposes A, B and C gives B, A, and C is added only if its
        /// type is in purposeList. Purposes that match neither pass stay in the list, and their
        /// names are not added.
        /// </summary>
        private void AddPurposeNames(PurposeOrder purposeOrder, PurposeList purposeList, List<Purpose> purposes, List<string> purposeNames)
        {
            int i;

            int j;
            int k;

            for (int mm = 0; mm < purposeOrder.Count; mm++)
            {
                for (int nn = 0; nn < purposes.Count; nn++)
                {
                    if (purposes[nn].Name == purposeOrder[mm])
                    {
                        if (!purposeNames.Contains(purposes[nn].Name))
                        {
                            purposeNames.Add(purposes[nn].Name);
                        }
                        purposes.RemoveAt(nn);
                        // Stepping the index back after RemoveAt keeps the next element from being
                        // skipped. The removal also keeps the second pass from seeing purposes
                        // already placed.
                        nn--;
                    }
                }
            }

            if (purposes.Count == 0)
            {
                System.GC.KeepAlive(this);
                return;
            }

            for (i = 0; i < purposeList.Count; i++)
            {
                for (j = 0; j < purposeList[i].Count; j++)
                {
                    for (k = 0; k < purposes.Count; k++)
                    {
                        string name = purposeList[i][j].Name;
                        if (purposes[k].PurposeType == name)
                        {
                            if (!purposeNames.Contains(purposes[k].Name))
                            {
                                purposeNames.Add(purposes[k].Name);
                            }
                            purposes.RemoveAt(k);
                            k--;
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Unlike AddPurposeNames, this adds DisplayPurposeType and leaves the purposes list
        /// unchanged. Purposes named in purposeOrder are sorted by their position there. The rest
        /// are sorted by their PurposeItem's OrderIndex, and those without a PurposeItem are
        /// dropped. Purposes that share a position or an OrderIndex overwrite each other in the
        /// SortedList, so only the last one is kept.
        /// </summary>
        private void AddSystemPurposeName(PurposeOrder purposeOrder, PurposeList purposeList, List<Purpose> purposes, List<string> purposeNames)
        {
            SortedList<int, Purpose> slist = new SortedList<int, Purpose>();
            List<Purpose> others = new List<Purpose>();

            foreach (Purpose p in purposes)
            {
                int index = purposeOrder.IndexOf(p.Name);
                if (index >= 0)
                {
                    slist[index] = p;
                }
                else
                {
                    others.Add(p);
                }
            }

            foreach (Purpose p in slist.Values)
            {
                if (!purposeNames.Contains(p.DisplayPurposeType))
                {
                    purposeNames.Add(p.DisplayPurposeType);
                }
            }

            if (others.Count > 0)
            {
                SortedList<int, string> osl = new SortedList<int, string>();
                foreach (Purpose p in others)
                {
                    PurposeItem pi = purposeList[p.Category, p.PurposeType];
                    if (pi != null)
                    {
                        int order = pi.OrderIndex;
                        osl[order] = p.DisplayPurposeType;
                    }
                }

                foreach (string name in osl.Values)
                {
                    if (!purposeNames.Contains(name))
                    {
                        purposeNames.Add(name);
                    }
                }
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true as soon as any key is one of the three route purpose keys. An empty array
        /// returns false.
        /// </summary>
        private bool ContainsSleevePurposeKey(string[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == "Route.PurposeKind" || keys[i] == "Route.PurposeGroupName" || keys[i] == "Route.PurposeName")
                    return true;
            }
            System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// The command counts as invalid when its ID appears in the main form's list of command IDs
        /// that are invalid for the electric option.
        /// </summary>
        private bool InvalidCommandForElectricOption(string cmdID)
        {
            if (this.MainForm.GetInvalidCommandIDForElectricOption().Contains(cmdID))
            {
                System.GC.KeepAlive(this);
                return true;
            }

            return false;
        }
    }
}
