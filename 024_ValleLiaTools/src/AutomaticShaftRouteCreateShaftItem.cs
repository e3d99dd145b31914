/*
 * Represents one shaft by name and a map from base floor name to the room entity key on that
 * floor. Rooms are set, looked up and removed by floor name, and OptimizeRooms drops floors that
 * the given floor height setting no longer contains. Read and Write store the name, a floor count
 * and each floor under an indexed sub-prefix. Equals compares the name and every floor entry, and
 * Copy replaces the name and entries while keeping this item's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    public class AutomaticShaftRouteCreateShaftItem
    {
        private AutomaticShaftRouteCreateSetting parentSetting;
        private string name;
        private Dictionary<string, EntityKey> roomOfFloorNames;
        internal AutomaticShaftRouteCreateShaftItem(AutomaticShaftRouteCreateSetting parentSetting)
        {
            this.parentSetting = parentSetting;
            this.name = "";
            // Starts with an empty name and no rooms, so Write on a fresh item stores "" and a
            // floor count of zero.
            this.roomOfFloorNames = new Dictionary<string, EntityKey>();
        }

        public string Name
        {
            get { return this.name; }
        }
        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The ref argument is passed on as TryGetValue's out argument, so on a miss it is set to
        /// EntityKey's default.
        /// </summary>
        public bool TryGetRoom(string baseFloorName, ref EntityKey roomEntityKey)
        {
            bool has = this.roomOfFloorNames.TryGetValue(baseFloorName, out roomEntityKey);
            GC.KeepAlive(this);
            return has;
        }
        public void SetRoom(string baseFloorName, EntityKey roomEntityKey)
        {
            this.roomOfFloorNames[baseFloorName] = roomEntityKey;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Removes by floor name alone; the roomEntityKey argument plays no part.
        /// </summary>
        public void RemoveRoom(string baseFloorName, EntityKey roomEntityKey)
        {
            this.roomOfFloorNames.Remove(baseFloorName);
            GC.KeepAlive(this);
        }

        public void OptimizeRooms(FloorHeightSetting floorHeightSetting)
        {
            // Names are gathered first and removed afterwards because a Dictionary cannot be
            // changed while its keys are being enumerated; the list is created only if something
            // needs removing.
            List<string> removeFloorNames = null;
            foreach (string floorName in this.roomOfFloorNames.Keys)
            {
                if (!floorHeightSetting.Contains(floorName))
                {
                    if (removeFloorNames == null)
                    {
                        removeFloorNames = new List<string>();
                    }
                    removeFloorNames.Add(floorName);
                }
            }

            if (removeFloorNames != null)
            {
                foreach (string floorName in removeFloorNames)
                {
                    this.roomOfFloorNames.Remove(floorName);
                }
            }

            GC.KeepAlive(this);
        }

        internal void Read(DictionaryReader reader, string key)
        {
            // Rooms read here are added to any already held, and a repeated floor name keeps the
            // entry read last.
            string floorNameKey = null;

            reader.ReadString(key + "Name", ref this.name);
            int floorCount = 0;
            reader.ReadInt32(key + "FloorCount", ref floorCount);
            for (int index = 0; index < floorCount; index++)
            {
                // With key "Shaft.0." and index 1 the floor prefix is "Shaft.0.Floor.1.", under
                // which "FloorNameKey" and "RoomEntityKey" are read.
                string itemKey = key + "Floor." + index + ".";
                // Reset on each pass so a missing name entry is not mistaken for the previous
                // floor's name.
                floorNameKey = null;
                reader.ReadString(itemKey + "FloorNameKey", ref floorNameKey);
                EntityKey roomEntityKey = new EntityKey();
                reader.ReadEntityKey(itemKey + "RoomEntityKey", ref roomEntityKey);

                // Entries with a null or empty floor name are skipped, so fewer rooms than the
                // stored count may be loaded.
                if (!string.IsNullOrEmpty(floorNameKey))
                {
                    this.roomOfFloorNames[floorNameKey] = roomEntityKey;
                }
            }
            GC.KeepAlive(this);
        }
        internal void Write(DictionaryWriter writer, string key)
        {
            writer.WriteString(key + "Name", this.name);
            writer.WriteInt32(key + "FloorCount", this.roomOfFloorNames.Count);
            int floorIndex = 0;
            // Floors are numbered in dictionary enumeration order from zero, matching the indexed
            // prefixes Read expects.
            foreach (string floorNameKey in this.roomOfFloorNames.Keys)
            {
                string itemKey = key + "Floor." + floorIndex + ".";
                writer.WriteString(itemKey + "FloorNameKey", floorNameKey);
                EntityKey roomEntityKey = this.roomOfFloorNames[floorNameKey];
                writer.WriteEntityKey(itemKey + "RoomEntityKey", roomEntityKey);
                floorIndex++;
            }
            GC.KeepAlive(this);
        }

        public override bool Equals(object obj)
        {
            AutomaticShaftRouteCreateShaftItem shaftItem = obj as AutomaticShaftRouteCreateShaftItem;
            if (shaftItem == null)
            {
                return false;
            }

            if (this.name != shaftItem.name)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Equal counts plus every local floor being found with an equal room key means both
            // maps hold the same floors.
            int roomCount = shaftItem.roomOfFloorNames.Count;
            if (this.roomOfFloorNames.Count != roomCount)
            {
                GC.KeepAlive(this);
                return false;
            }
            foreach (string floorName in this.roomOfFloorNames.Keys)
            {
                if (!shaftItem.roomOfFloorNames.ContainsKey(floorName))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                EntityKey roomEntityKey = shaftItem.roomOfFloorNames[floorName];
                if (this.roomOfFloorNames[floorName] != roomEntityKey)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The map is cleared and refilled rather than replaced, so this item keeps its own
        /// dictionary object.
        /// </summary>
        public void Copy(AutomaticShaftRouteCreateShaftItem shaftItem)
        {
            this.name = shaftItem.name;
            this.roomOfFloorNames.Clear();
            foreach (string floorName in shaftItem.roomOfFloorNames.Keys)
            {
                EntityKey roomEntityKey = shaftItem.roomOfFloorNames[floorName];
                this.roomOfFloorNames[floorName] = roomEntityKey;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets the owning setting attach the copy to a different parent, whereas the public Clone
        /// keeps this item's parent.
        /// </summary>
        internal AutomaticShaftRouteCreateShaftItem Clone(AutomaticShaftRouteCreateSetting parentSetting)
        {
            AutomaticShaftRouteCreateShaftItem clone = new AutomaticShaftRouteCreateShaftItem(parentSetting);
            clone.Copy(this);
            return clone;
        }
        public AutomaticShaftRouteCreateShaftItem Clone()
        {
            AutomaticShaftRouteCreateShaftItem clone = new AutomaticShaftRouteCreateShaftItem(this.parentSetting);
            clone.Copy(this);
            return clone;
        }
    }
}
