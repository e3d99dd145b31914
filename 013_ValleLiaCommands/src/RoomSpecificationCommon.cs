/*
 * Shared helpers for room-specification commands. They collect floor/room pairs from room zones in
 * the drawing and its external references, and build ordered floor and room lists from them. They
 * also rewrite text links whose format components carry a "RoomSpecificationText.Value_" property
 * ID followed by unit-separated fields. When a classification, floor or room is renamed, the
 * update methods change the matching fields, put the new ID back on the component and rejoin the
 * text's format string. The classification rename also moves panel filter settings, grid settings,
 * stored bulk settings and room specification data to the new key.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Zone = ValleLia.Entities.General.Zone;
using CustomPropertySettings = ValleLia.Entities.Drawing.CustomPropertySettings;

namespace ValleLia.Commands
{
    public abstract class RoomSpecificationCommon : Command
    {
        public RoomSpecificationCommon() : base()
        {
        }

        /// <summary>
        /// Starts from the configured floor names reversed, then appends each floor from the pairs
        /// that is not yet listed, so configured floors come first and repeats are dropped.
        /// Example: names [1F, 2F] and pair floors 2F, B1, B1 give [2F, 1F, B1].
        /// </summary>
        protected List<string> CreateFloorList(List<FloorAndRoomKeyPair> keyPairList)
        {
            List<string> list = new List<string>(FloorHeightSetting.GetNamesArray());
            list.Reverse();
            foreach (var keyPair in keyPairList)
            {
                if (list.Contains(keyPair.Floor))
                    continue;
                list.Add(keyPair.Floor);
            }
            return list;
        }

        /// <summary>
        /// Adds distinct pairs from room zones, first from this drawing and then from each external
        /// reference database. Duplicates are detected through FloorAndRoomList.Contains, so the
        /// first occurrence keeps its position.
        /// </summary>
        protected FloorAndRoomList GetFloorAndRoomKeyPairListFromDrawing()
        {
            FloorAndRoomList list = new FloorAndRoomList();
            foreach (Zone zone in this.Entities[typeof(Zone)])
            {
                if (!zone.IsRoom) continue;
                FloorAndRoomKeyPair keyPair = new FloorAndRoomKeyPair(zone.BaseFloorName, zone.ZoneName);
                if (!list.Contains(keyPair)) list.Add(keyPair);
            }
            foreach (ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
            {
                foreach (Zone zone in item.Database.Entities[typeof(Zone)])
                {
                    if (!zone.IsRoom) continue;
                    FloorAndRoomKeyPair keyPair = new FloorAndRoomKeyPair(zone.BaseFloorName, zone.ZoneName);
                    if (!list.Contains(keyPair)) list.Add(keyPair);
                }
            }
            return list;
        }

        /// <summary>
        /// Room names from the drawing and external references come first, in room-category order.
        /// Room names from the caller's pairs that are not yet listed follow them. A room that
        /// appears on several floors is listed once.
        /// </summary>
        protected List<string> CreateRoomListWithExternal(List<FloorAndRoomKeyPair> keyPairList)
        {
            FloorAndRoomList list = this.GetFloorAndRoomKeyPairListFromDrawing();
            // Sorting happens before duplicates are dropped, so each room's place comes from its
            // category position rather than from the order the zones were found.
            list.Sort(new System.Comparison<FloorAndRoomKeyPair>(this.CompareFloorAndRoomKeyPairOnlyRoomCategory));
            List<string> roomList = new List<string>();
            foreach (FloorAndRoomKeyPair keyPair in list)
            {
                if (roomList.Contains(keyPair.Room))
                    continue;
                roomList.Add(keyPair.Room);
            }
            foreach (FloorAndRoomKeyPair keyPair in keyPairList)
            {
                if (roomList.Contains(keyPair.Room))
                    continue;
                roomList.Add(keyPair.Room);
            }
            return roomList;
        }

        /// <summary>
        /// Does nothing when oldClassification is null or empty or replacedTitles is null.
        /// </summary>
        protected void UpdateRoomSpecificationTextLinkClassificationAndTitle(string oldClassification, string newClassification, Dictionary<string, string> replacedTitles)
        {
            if (!string.IsNullOrEmpty(oldClassification) && replacedTitles != null)
            {
                string propertyIDPrefix = "RoomSpecificationText.Value_";
                foreach (Text text in this.Database.Entities[typeof(Text)])
                {
                    if (string.IsNullOrEmpty(text.StringFormat))
                        continue;
                    var formatList = StringConvert.DivStringFormat(text.StringFormat);
                    StringConvert.FormatComponent component = null;
                    // Only the first component whose property ID starts with the prefix is used.
                    // Later matching components in the same text are left unchanged.
                    foreach (StringConvert.FormatComponent comp in formatList)
                    {
                        if (comp.PropertyID == null)
                            continue;
                        if (comp.PropertyID.StartsWith(propertyIDPrefix) == false)
                            continue;
                        component = comp;
                        break;
                    }
                    if (component == null)
                        continue;
                    string suffix = component.PropertyID.Substring(propertyIDPrefix.Length);
                    // The suffix is a unit-separator (U+001F) list; blank fields are kept so the
                    // later positions do not shift. Positions used here: 0
                    // classification, 3 title.
                    string[] items = suffix.Split(new string[] { "\u001F" }, System.StringSplitOptions.None);
                    // An ID with fewer than six fields does not have the expected layout, so the
                    // text is skipped before any field is indexed.
                    if (items.Length < 6)
                        continue;
                    if (items[0] != oldClassification)
                        continue;
                    // With an unchanged classification, a text is rewritten only if its title has
                    // a replacement. Example: old and new are "A", items[3] is "Wall" and
                    // replacedTitles holds only "Floor", so the text is skipped.
                    if (oldClassification == newClassification)
                    {
                        if (replacedTitles.ContainsKey(items[3]) == false)
                            continue;
                    }
                    if (oldClassification != newClassification)
                        items[0] = newClassification;
                    if (replacedTitles.ContainsKey(items[3]))
                        items[3] = replacedTitles[items[3]];
                    // The component object is changed inside formatList, so joining that list
                    // writes the new ID into the text's format string.
                    component.PropertyID = propertyIDPrefix + string.Join("\u001F", items);
                    text.StringFormat = StringConvert.JoinStringFormat(formatList);
                }
            }
        }

        /// <summary>
        /// The two lists are parallel: a link whose floor (field 1) and room (field 2) match an old
        /// pair takes the new pair at the same index. Mismatched counts or a null list mean nothing
        /// is changed. Example: old [(1F, Hall)] and new [(2F, Lobby)] turn fields 1F, Hall into
        /// 2F, Lobby.
        /// </summary>
        protected void UpdateRoomSpecificationTextLinkFloorAndRoom(List<FloorAndRoomKeyPair> oldKeyPairList, List<FloorAndRoomKeyPair> newKeyPairList)
        {
            if (oldKeyPairList != null && newKeyPairList != null && oldKeyPairList.Count == newKeyPairList.Count)
            {
                string propertyIDPrefix = "RoomSpecificationText.Value_";
                foreach (Text text in this.Database.Entities[typeof(Text)])
                {
                    if (string.IsNullOrEmpty(text.StringFormat))
                        continue;
                    var formatList = StringConvert.DivStringFormat(text.StringFormat);
                    StringConvert.FormatComponent component = null;
                    foreach (StringConvert.FormatComponent comp in formatList)
                    {
                        if (comp.PropertyID == null)
                            continue;
                        if (comp.PropertyID.StartsWith(propertyIDPrefix) == false)
                            continue;
                        component = comp;
                        break;
                    }
                    if (component == null)
                        continue;
                    string suffix = component.PropertyID.Substring(propertyIDPrefix.Length);
                    string[] items = suffix.Split(new string[] { "\u001F" }, System.StringSplitOptions.None);
                    if (items.Length < 6)
                        continue;
                    // IndexOf depends on FloorAndRoomKeyPair equality. If the old list holds the
                    // same pair twice, the first index is used.
                    int index = oldKeyPairList.IndexOf(new FloorAndRoomKeyPair(items[1], items[2]));
                    if (index == -1)
                        continue;
                    string newFloor = newKeyPairList[index].Floor;
                    items[1] = newFloor;
                    string newRoom = newKeyPairList[index].Room;
                    items[2] = newRoom;
                    component.PropertyID = propertyIDPrefix + string.Join("\u001F", items);
                    text.StringFormat = StringConvert.JoinStringFormat(formatList);
                }
            }
        }

        protected void UpdateRoomSpecificationSettingClassification(string oldClassification, string newClassification)
        {
            this.Document.RoomSpecificationPanel.ChangeClassificationOfFilterSettings(oldClassification, newClassification);
            if (this.Database.RoomSpecificationDataGridViewSettings.ContainsKey(oldClassification))
            {
                // Existing grid settings under newClassification are overwritten by the old
                // classification's settings.
                this.Database.RoomSpecificationDataGridViewSettings[newClassification] = this.Database.RoomSpecificationDataGridViewSettings[oldClassification];
                this.Database.RoomSpecificationDataGridViewSettings.Remove(oldClassification);
            }
            // Renamed keys are gathered in a separate provider and copied back after the loop, so
            // this.Settings is not modified while its Keys are being enumerated. The old-prefix
            // keys are removed only after that copy.
            SettingsProvider settings = new SettingsProvider();
            string cPrefix = "RoomSpecificationTextCreateContentPanel.Bulk.Settings." + oldClassification + ".";
            string nPrefix = "RoomSpecificationTextCreateContentPanel.Bulk.Settings." + newClassification + ".";
            foreach (string key in this.Settings.Keys)
            {
                if (key.StartsWith(cPrefix) == false)
                    continue;
                // Example: renaming "A" to "B" turns
                // "RoomSpecificationTextCreateContentPanel.Bulk.Settings.A.Width" into
                // "RoomSpecificationTextCreateContentPanel.Bulk.Settings.B.Width".
                string newKey = key.Replace(cPrefix, nPrefix);
                settings[newKey] = this.Settings[key];
            }
            foreach (string key in settings.Keys)
            {
                this.Settings[key] = settings[key];
            }
            this.Settings.RemoveStartsWith(cPrefix);
            RoomSpecification entity = this.GetRoomSpecificationEntity();
            RoomSpecificationData data = entity.GetRoomSpecificationData();
            RoomSpecificationData.RoomSpecificationProperties properties = data[oldClassification];
            // When no properties come back for the old classification, the entity's data is not
            // written back.
            if (properties != null)
            {
                data.Add(newClassification, properties);
                data.Remove(oldClassification);
                // The changed data only reaches the entity through SetRoomSpecificationData.
                entity.SetRoomSpecificationData(data);
            }
        }

        /// <summary>
        /// Sets the value on each room zone in this drawing that matches the pair's floor and room
        /// and whose entity type the setting covers. Zones in external references are not touched.
        /// Returns false when no CustomPropertySettings entity is found or the property is not a
        /// text setting. Otherwise it returns true, even if no zone matched.
        /// </summary>
        protected bool SetRoomSpecificationCustomProperty(FloorAndRoomKeyPair keyPair, string propertyName, string value)
        {
            if (this.FindEntity(typeof(CustomPropertySettings)) as CustomPropertySettings == null)
                return false;
            // The lookup needs propertyName split into a category key and a bare name, but
            // SetParameter below receives the full propertyName.
            string key = CustomPropertySetting.ToCategoryKey(propertyName);
            string name = CustomPropertySetting.ToPropertyName(propertyName);
            CustomTextPropertySetting setting = this.CustomPropertySettings.Find(key, name) as CustomTextPropertySetting;
            if (setting == null)
                return false;
            foreach (Zone zone in this.Database.Entities[typeof(Zone)])
            {
                if (zone.IsRoom == false) continue;
                if (zone.BaseFloorName != keyPair.Floor) continue;
                if (zone.ZoneName != keyPair.Room) continue;
                if (setting.ContainsEntityType(zone.EntityType) == false) continue;
                zone.SetParameter(propertyName, value);
            }
            return true;
        }

        /// <summary>
        /// Sorts rooms by their position in the room category list, and equal room names compare as
        /// 0 straight away. If IndexOf returns -1 for an unlisted room, that room sorts before
        /// every listed one. Rooms with the same index, such as two unlisted ones, fall back to
        /// ordinal-culture string comparison. Example: category [Office, Hall], x Hall (1) and y
        /// Office (0) give 1.
        /// </summary>
        private int CompareFloorAndRoomKeyPairOnlyRoomCategory(FloorAndRoomKeyPair x, FloorAndRoomKeyPair y)
        {
            int index1, index2;
            var category = ZoneSettingWithExternal.GetRoomCategory();
            if (x.Room == y.Room)
                return 0;
            index1 = category.IndexOf(x.Room);
            index2 = category.IndexOf(y.Room);
            if (index1 > index2)
                return 1;
            else if (index1 < index2)
                return -1;
            else
                return x.Room.CompareTo(y.Room);
        }
    }
}
