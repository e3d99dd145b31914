/*
 * Holds simulation systems and system groups keyed by numeric id, each set with its own display
 * order, plus one selected id that can name a system, a group, or 0 for the default group. A
 * system points at its group through GroupID, and 0 stands for the default group that derived
 * classes build through NewDefaultSystemGroup. Adding hands out ids from two counters, and
 * removing keeps the order lists and the selection consistent. Reordering and prev/next navigation
 * work only on the order lists. Load and Save walk those lists, so order survives a round trip
 * through the settings keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    public abstract class SimulationDocument
    {
        #region Contructors

        /// <summary>
        /// A new document is empty with nothing selected; the uint.MaxValue counters mean no id has
        /// been issued yet, so the first Add starts the id range afresh.
        /// </summary>
        public SimulationDocument()
        {
            selectedId = 0;

            systems = new Dictionary<uint, SimulationSystem>();
            systemOrder = new List<uint>();
            lastSystemId = uint.MaxValue;

            systemGroups = new Dictionary<uint, SimulationSystemGroup>();
            systemGroupOrder = new List<uint>();
            lastSystemGroupId = uint.MaxValue;
        }

        #endregion

        #region Operator

        /// <summary>
        /// Returns null for an unknown id, unlike the group indexer, which never returns null.
        /// </summary>
        public SimulationSystem get_SystemItem(uint id)
        {
            SimulationSystem system = null;
            if (systems.TryGetValue(id, out system) == true)
            {
                return system;
            }
            return null;
        }

        public int SystemCount
        {
            get
            {
                int count = systems.Count;
                return count;
            }
        }

        public SimulationSystemGroup get_SystemGroup(uint id) { return this[id]; }

        /// <summary>
        /// An unknown id, including 0, yields the default group because TryGetSystemGroup(uint)
        /// substitutes it.
        /// </summary>
        public SimulationSystemGroup this[uint id]
        {
            get
            {
                SimulationSystemGroup systemGroup = null;
                if (TryGetSystemGroup(id, ref systemGroup) == true)
                {
                    return systemGroup;
                }
                return NewDefaultSystemGroup();
            }
        }

        public int SystemGroupCount
        {
            get
            {
                int count = systemGroups.Count;
                return count;
            }
        }

        /// <summary>
        /// True when the selection is 0 (the default group) or a registered group id; a selected
        /// system id gives false.
        /// </summary>
        public bool IsSelectedSystemGroup
        {
            get
            {
                bool isSelectedSystemGroup = selectedId == 0 || systemGroups.ContainsKey(selectedId) == true;
                return isSelectedSystemGroup;
            }
        }

        #endregion

        #region Property

        public uint SelectedID
        {
            get
            {
                return selectedId;
            }
            set
            {
                selectedId = value;
            }
        }

        /// <summary>
        /// Null when the selected id is not a system, for example when a group or 0 is selected.
        /// </summary>
        public SimulationSystem SelectedSystem
        {
            get
            {
                SimulationSystem system = null;
                if (systems.TryGetValue(selectedId, out system) == true)
                {
                    return system;
                }
                return null;
            }
            set
            {
                // The value must be non-null, since its ID is read directly.
                selectedId = value.ID;
            }
        }

        /// <summary>
        /// When a group or 0 is selected, this resolves that group, and 0 resolves to the default
        /// group. When a system is selected, it returns that system's group, or the default group
        /// if the GroupID is not registered. Any other selected id gives null.
        /// </summary>
        public SimulationSystemGroup SelectedSystemGroup
        {
            get
            {
                SimulationSystemGroup selectedSystemGroup = null;
                if (IsSelectedSystemGroup == true)
                {
                    if (TryGetSystemGroup(selectedId, ref selectedSystemGroup) == true)
                    {
                        return selectedSystemGroup;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (SelectedSystem != null)
                    {
                        uint groupId = SelectedSystem.GroupID;

                        selectedSystemGroup = null;
                        if (TryGetSystemGroup(groupId, ref selectedSystemGroup) == true)
                        {
                            return selectedSystemGroup;
                        }
                        else
                        {
                            return NewDefaultSystemGroup();
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            set
            {
                selectedId = value.ID;
            }
        }

        #endregion

        #region Implementation

        #region Get

        /// <summary>
        /// Builds a new list in display order; every id in systemOrder must also be a key in
        /// systems or the lookup throws.
        /// </summary>
        public List<SimulationSystem> GetSortedSystems()
        {
            List<SimulationSystem> list = new List<SimulationSystem>();
            foreach (uint id in systemOrder)
            {
                list.Add(systems[id]);
            }
            return list;
        }

        public List<SimulationSystemGroup> GetSortedSystemGroups(bool includeDefaultGroup)
        {
            List<SimulationSystemGroup> list = new List<SimulationSystemGroup>();
            foreach (uint id in systemGroupOrder)
            {
                list.Add(systemGroups[id]);
            }

            // The default group is not stored in systemGroups, so it is appended last as a
            // separately obtained object.
            if (includeDefaultGroup == true) list.Add(NewDefaultSystemGroup());

            return list;
        }

        /// <summary>
        /// Proposes the name AddSystem would pick without adding anything. Names only clash within
        /// the same group. If "Supply" is taken, the loop tries "Supply (2)", then "Supply (3)",
        /// and so on until it finds a free name.
        /// </summary>
        public string GetEnabledNewSystemName(string name, uint groupId)
        {
            string enabledName = name;
            SimulationSystem existing = null;
            if (this.TryGetSystem(groupId, name, ref existing) == true)
            {
                int count = 2;
                enabledName = name + " (" + count + ")";
                while (this.TryGetSystem(groupId, enabledName, ref existing) == true)
                {
                    count++;
                    enabledName = name + " (" + count + ")";
                }
            }
            return enabledName;
        }

        /// <summary>
        /// With isAutoReviseName false, a name already used in the group makes this return null
        /// before any id is consumed. Otherwise the name is suffixed as in GetEnabledNewSystemName,
        /// the system is built by the derived factory, and it is appended to the end of the display
        /// order.
        /// </summary>
        public SimulationSystem AddSystem(string name, uint groupId, bool isAutoReviseName)
        {
            string nName = name;
            SimulationSystem existing = null;
            if (this.TryGetSystem(groupId, name, ref existing) == true)
            {
                if (isAutoReviseName == false) return null;

                int count = 2;
                nName = name + " (" + count + ")";
                while (this.TryGetSystem(groupId, nName, ref existing) == true)
                {
                    count++;
                    nName = name + " (" + count + ")";
                }
            }

            // After construction or ClearSystems the counter jumps to 4096, so the first system
            // gets id 4097 and the next 4098. Ids are not reused until the counters are reset.
            if (lastSystemId == uint.MaxValue) lastSystemId = 4096;
            uint newID = lastSystemId + 1;
            lastSystemId = newID;

            SimulationSystem newSystem = NewSystem(newID);
            newSystem.SetGroupID(groupId);
            newSystem.SetName(nName);

            systems[newSystem.ID] = newSystem;
            systemOrder.Add(newSystem.ID);

            return newSystem;
        }

        public SimulationSystem AddSystem(string name, uint groupId)
        {
            SimulationSystem system = AddSystem(name, groupId, true);
            return system;
        }

        /// <summary>
        /// Group id 0 puts the system in the default group.
        /// </summary>
        public SimulationSystem AddSystem(string name)
        {
            SimulationSystem system = AddSystem(name, 0, true);
            return system;
        }

        /// <summary>
        /// Same flow as AddSystem, but group names must be unique across the whole document.
        /// </summary>
        public SimulationSystemGroup AddSystemGroup(string name, bool isAutoReviseName)
        {
            string nName = name;
            SimulationSystemGroup existing = null;
            // TryGetSystemGroup(string) also reports a match for a null or empty name and for the
            // default group's name, so such names always get a " (2)"-style suffix or cause a null
            // return.
            if (this.TryGetSystemGroup(name, ref existing) == true)
            {
                if (isAutoReviseName == false) return null;

                int count = 2;
                nName = name + " (" + count + ")";
                while (this.TryGetSystemGroup(nName, ref existing) == true)
                {
                    count++;
                    nName = name + " (" + count + ")";
                }
            }

            // Group ids start above 0x80000000, so the first group gets 0x80000001. This keeps
            // them apart from system ids, which start at 4097.
            if (lastSystemGroupId == uint.MaxValue) lastSystemGroupId = 0x80000000;
            uint newID = lastSystemGroupId + 1;
            lastSystemGroupId = newID;

            SimulationSystemGroup newSystemGroup = NewSystemGroup(newID);
            newSystemGroup.SetName(nName);

            systemGroups[newSystemGroup.ID] = newSystemGroup;
            systemGroupOrder.Add(newSystemGroup.ID);

            return newSystemGroup;
        }

        public SimulationSystemGroup AddSystemGroup(string name)
        {
            SimulationSystemGroup systemGroup = AddSystemGroup(name, true);
            return systemGroup;
        }

        /// <summary>
        /// Linear scan over all systems; the first one whose GroupID and exact, case-sensitive Name
        /// both match is returned.
        /// </summary>
        public bool TryGetSystem(uint groupId, string name, ref SimulationSystem getSystem)
        {
            foreach (SimulationSystem system in systems.Values)
            {
                if (system.GroupID == groupId && system.Name == name)
                {
                    getSystem = system;
                    return true;
                }
            }
            return false;
        }

        public bool ContainsSystem(uint groupId, string name)
        {
            SimulationSystem system = null;
            return TryGetSystem(groupId, name, ref system);
        }

        public bool ContainsSystem(uint systemId)
        {
            bool isContains = systems.ContainsKey(systemId);
            return isContains;
        }

        public bool TryGetSystemGroup(string groupName, ref SimulationSystemGroup getSystemGroup)
        {
            // A null or empty name, or the default group's name, counts as found and returns the
            // default group rather than scanning.
            if (string.IsNullOrEmpty(groupName) == false && NewDefaultSystemGroup().Name != groupName)
            {
                foreach (SimulationSystemGroup systemGroup in systemGroups.Values)
                {
                    if (systemGroup.Name == groupName)
                    {
                        getSystemGroup = systemGroup;
                        return true;
                    }
                }
                return false;
            }
            else
            {
                getSystemGroup = NewDefaultSystemGroup();
                return true;
            }
        }

        /// <summary>
        /// Always returns true; an unregistered id, including 0, yields the default group. Callers
        /// therefore cannot use the result to test existence, which is what
        /// ContainsSystemGroup(uint) is for.
        /// </summary>
        public bool TryGetSystemGroup(uint groupId, ref SimulationSystemGroup getSystemGroup)
        {
            if (systemGroups.TryGetValue(groupId, out getSystemGroup) == true)
            {
                return true;
            }
            else
            {
                getSystemGroup = NewDefaultSystemGroup();
                return true;
            }
        }

        /// <summary>
        /// Unlike the uint overload, this treats null, empty and the default group's name as
        /// present.
        /// </summary>
        public bool ContainsSystemGroup(string groupName)
        {
            SimulationSystemGroup systemGroup = null;
            return TryGetSystemGroup(groupName, ref systemGroup);
        }

        public bool ContainsSystemGroup(uint groupId)
        {
            bool isContains = systemGroups.ContainsKey(groupId);
            return isContains;
        }

        #endregion

        #region Remove

        /// <summary>
        /// Unknown ids are ignored.
        /// </summary>
        public void RemoveSystem(uint systemId)
        {
            if (systems.ContainsKey(systemId) == false) return;

            systems.Remove(systemId);
            systemOrder.Remove(systemId);

            // Removing the selected system moves the selection to the first system in display
            // order, or to 0 when none remain.
            if (selectedId == systemId)
            {
                if (systemOrder.Count > 0)
                {
                    selectedId = systemOrder[0];
                }
                else
                {
                    selectedId = 0;
                }
            }
        }

        public void RemoveSystems(uint systemGroupId)
        {
            // Ids are collected first because removing from a Dictionary while enumerating its
            // Values throws InvalidOperationException.
            List<uint> removeIds = new List<uint>();
            foreach (SimulationSystem system in systems.Values)
            {
                if (system.GroupID == systemGroupId) removeIds.Add(system.ID);
            }
            foreach (uint removeId in removeIds)
            {
                RemoveSystem(removeId);
            }
        }

        public void RemoveSystemGroup(uint systemGroupId, bool isRemoveSystems)
        {
            if (systemGroups.ContainsKey(systemGroupId) == false) return;

            // GetSystemsInGroup returns a separate list, so removing or regrouping systems inside
            // these loops does not disturb the enumeration.
            if (isRemoveSystems == true)
            {
                foreach (SimulationSystem system in GetSystemsInGroup(systemGroupId))
                {
                    RemoveSystem(system.ID);
                }
            }
            else
            {
                // Keeping the systems moves them into the default group (id 0).
                foreach (SimulationSystem system in GetSystemsInGroup(systemGroupId))
                {
                    system.SetGroupID(0);
                }
            }

            systemGroups.Remove(systemGroupId);
            systemGroupOrder.Remove(systemGroupId);

            // If the removed group was selected, the selection moves to the first remaining group,
            // or to 0 when no groups remain.
            if (selectedId == systemGroupId)
            {
                if (systemGroupOrder.Count > 0)
                {
                    selectedId = systemGroupOrder[0];
                }
                else
                {
                    selectedId = 0;
                }
            }
        }

        public void RemoveSystemGroup(uint systemGroupId)
        {
            RemoveSystemGroup(systemGroupId, false);
        }

        /// <summary>
        /// Resets the id counter but leaves selectedId as it was.
        /// </summary>
        public void ClearSystems()
        {
            systems.Clear();
            systemOrder.Clear();
            lastSystemId = uint.MaxValue;
        }

        public void ClearGroups()
        {
            systemGroups.Clear();
            systemGroupOrder.Clear();
            lastSystemGroupId = uint.MaxValue;
        }

        public void Clear()
        {
            ClearSystems();
            ClearGroups();
        }

        #endregion

        #region Sort

        /// <summary>
        /// Moves the given systems to the front of the display order, in the order given, and
        /// leaves the rest in their relative order. Example: order [A,B,C,D] with sortIds [C,A]
        /// becomes [B,D] after the removal pass and [C,A,B,D] after insertion. Ids not present in
        /// systems are dropped.
        /// </summary>
        public void SetSystemOrder(uint[] sortIds)
        {
            /* --> Delete systemOrder items that exist in sortIds*/
            {
                HashSet<uint> filterOut = new HashSet<uint>();
                foreach (uint id in sortIds)
                {
                    filterOut.Add(id);
                }

                // The index steps back after RemoveAt so the element that shifted into slot i is
                // also checked.
                for (int i = 0; i < systemOrder.Count; i++)
                {
                    if (filterOut.Contains(systemOrder[i]) == false) continue;

                    systemOrder.RemoveAt(i);
                    i--;
                }
            }

            /* --> Insert sortIds into systemOrder */
            {
                // Insertion is at a running index starting at 0, so the given ids keep their
                // relative order at the front.
                int index = 0;
                for (int i = 0; i < sortIds.Length; i++)
                {
                    uint id = sortIds[i];
                    if (systems.ContainsKey(id) == false) continue;

                    systemOrder.Insert(index, id);
                    index++;
                }
            }
        }

        /// <summary>
        /// Same front-reordering as SetSystemOrder, applied to groups.
        /// </summary>
        public void SetSystemGroupOrder(uint[] sortIds)
        {
            /* --> Delete systemGroupOrder items that exist in sortIds*/
            {
                HashSet<uint> filterOut = new HashSet<uint>();
                foreach (uint id in sortIds)
                {
                    filterOut.Add(id);
                }

                for (int i = 0; i < systemGroupOrder.Count; i++)
                {
                    if (filterOut.Contains(systemGroupOrder[i]) == false) continue;

                    systemGroupOrder.RemoveAt(i);
                    i--;
                }
            }

            /* --> Insert sortIds into systemGroupOrder */
            {
                int index = 0;
                for (int i = 0; i < sortIds.Length; i++)
                {
                    uint id = sortIds[i];
                    if (systemGroups.ContainsKey(id) == false) continue;

                    systemGroupOrder.Insert(index, id);
                    index++;
                }
            }
        }

        #endregion

        #region System Group Order

        /// <summary>
        /// Returns the id before the given one in display order, or uint.MaxValue when there is
        /// none. Groups step through group order. Systems step only within their own group. Id 0,
        /// the default group, comes after every registered group.
        /// </summary>
        public uint GetPrevID(uint id)
        {
            if (systemGroups.ContainsKey(id) == true)
            {
                int index = systemGroupOrder.IndexOf(id);
                if (index >= 1)
                {
                    return systemGroupOrder[index - 1];
                }
                else
                {
                    return uint.MaxValue;
                }
            }
            else if (systems.ContainsKey(id) == true)
            {
                int index = systemOrder.IndexOf(id);
                if (index >= 1)
                {
                    uint prevId = systemOrder[index - 1];
                    // A previous system in another group does not count as a neighbour.
                    if (systems[prevId].GroupID == systems[id].GroupID)
                    {
                        return prevId;
                    }
                    else
                    {
                        return uint.MaxValue;
                    }
                }
                else
                {
                    return uint.MaxValue;
                }
            }
            else if (id == 0)
            {
                // The default group sits last, so its predecessor is the last registered group.
                if (systemGroupOrder.Count > 0)
                {
                    return systemGroupOrder[systemGroupOrder.Count - 1];
                }
                else
                {
                    return uint.MaxValue;
                }
            }
            else
            {
                return uint.MaxValue;
            }
        }

        /// <summary>
        /// Mirrors GetPrevID: uint.MaxValue means no next item, and a system's successor must be in
        /// the same group.
        /// </summary>
        public uint GetNextID(uint id)
        {
            if (systemGroups.ContainsKey(id) == true)
            {
                int index = systemGroupOrder.IndexOf(id);
                if (index >= 0 && index < systemGroupOrder.Count - 1)
                {
                    return systemGroupOrder[index + 1];
                }
                else if(index == systemGroupOrder.Count - 1 && GetSystemsInGroup(0).Count > 0)
                {
                    // After the last registered group, the default group counts as next only when
                    // it holds at least one system.
                    return 0;
                }
                else
                {
                    return uint.MaxValue;
                }
            }
            else if (systems.ContainsKey(id) == true)
            {
                // Asking for the next item after the default group itself (id 0) falls through to
                // uint.MaxValue.
                int index = systemOrder.IndexOf(id);
                if (index >= 0 && index < systemOrder.Count - 1)
                {
                    uint nextId = systemOrder[index + 1];
                    if (systems[nextId].GroupID == systems[id].GroupID)
                    {
                        return nextId;
                    }
                    else
                    {
                        return uint.MaxValue;
                    }
                }
                else
                {
                    return uint.MaxValue;
                }
            }

            return uint.MaxValue;
        }

        /// <summary>
        /// Maps each GroupID in use to the names of its systems, in dictionary enumeration order
        /// rather than display order. Groups with no systems get no entry.
        /// </summary>
        public Dictionary<uint, StringCollection> GetUsingNamesEachGroupIDs()
        {
            Dictionary<uint, StringCollection> dictionary = new Dictionary<uint, StringCollection>();
            StringCollection names = new StringCollection();

            // Returns an empty dictionary when there are no systems.
            if (systems.Count == 0) return dictionary;

            foreach (SimulationSystem system in systems.Values)
            {
                names = null;
                if (dictionary.TryGetValue(system.GroupID, out names) == false)
                {
                    names = new StringCollection();
                    dictionary[system.GroupID] = names;
                }
                names.Add(system.Name);
            }
            return dictionary;
        }

        #endregion

        #region Get Value

        /// <summary>
        /// Scans every system and returns a new list, so callers may change the document while
        /// iterating over it.
        /// </summary>
        public List<SimulationSystem> GetSystemsInGroup(uint groupId)
        {
            List<SimulationSystem> list = new List<SimulationSystem>();
            foreach (SimulationSystem system in systems.Values)
            {
                if (system.GroupID == groupId)
                {
                    list.Add(system);
                }
            }
            return list;
        }

        /// <summary>
        /// Any classification not listed maps to an empty image key.
        /// </summary>
        public static string GetSystemGroupImageKey(SimulationClassification classification)
        {
            switch (classification)
            {
                case SimulationClassification.PipeResistance:
                    return "Cmd.Facility.BranchDesignSymbolCreate.Pipe";
                case SimulationClassification.DuctPressureLoss:
                case SimulationClassification.DuctSmokeExhaust:
                    return "Cmd.Facility.BranchDesignSymbolCreate.Duct";
            }
            return "";
        }
        /// <summary>
        /// Same mapping as GetSystemGroupImageKey but with the per-system image keys; unlisted
        /// classifications again give an empty key.
        /// </summary>
        public static string GetSystemImageKey(SimulationClassification classification)
        {
            switch (classification)
            {
                case SimulationClassification.PipeResistance:
                    return "Cmd.Facility.PipingCreate.PlanPipe";
                case SimulationClassification.DuctPressureLoss:
                case SimulationClassification.DuctSmokeExhaust:
                    return "Cmd.Facility.PipingCreate.PlanDuct";
            }
            return "";
        }

        #endregion

        #region load and save

        /// <summary>
        /// The document is cleared first, so a false return (no SelectedID key) leaves it empty.
        /// Items are read from keys such as baseKey + "System.0." in saved order.
        /// </summary>
        public virtual bool Load(string baseKey, SettingsProvider setting)
        {
            this.ClearSystems();
            this.ClearGroups();

            if (setting.ContainsKey(baseKey + "SelectedID") == false) return false;

            uint selectedId = 0;
            setting.GetValue(baseKey + "SelectedID", ref selectedId);
            this.selectedId = selectedId;

            uint maxSystemId = uint.MaxValue;
            int systemCount = 0;
            setting.GetValue(baseKey + "SystemCount", ref systemCount);
            for (int i = 0; i < systemCount; i++)
            {
                string key1 = baseKey + "System." + i + ".";

                // Each system is built with id 0, and its real id comes from its own Load. Entries
                // whose Load fails are skipped.
                SimulationSystem system = NewSystem(0);
                if (system.Load(key1, setting) == true)
                {
                    systems[system.ID] = system;
                    systemOrder.Add(system.ID);
                    if (maxSystemId == uint.MaxValue || maxSystemId < system.ID) maxSystemId = system.ID;
                }
            }
            // The counter becomes the highest loaded id plus one, so the next AddSystem issues
            // max+2. If nothing loaded, the counter stays at uint.MaxValue and AddSystem restarts
            // at 4097.
            if (maxSystemId != uint.MaxValue) lastSystemId = maxSystemId + 1;

            uint maxSystemGroupId = uint.MaxValue;
            int systemGroupCount = 0;
            setting.GetValue(baseKey + "SystemGroupCount", ref systemGroupCount);
            for (int i = 0; i < systemGroupCount; i++)
            {
                string key1 = baseKey + "SystemGroup." + i + ".";

                SimulationSystemGroup systemGroup = NewSystemGroup(0);
                if (systemGroup.Load(key1, setting) == true)
                {
                    systemGroups[systemGroup.ID] = systemGroup;
                    systemGroupOrder.Add(systemGroup.ID);
                    if (maxSystemGroupId == uint.MaxValue || maxSystemGroupId < systemGroup.ID) maxSystemGroupId = systemGroup.ID;
                }
            }
            if (maxSystemGroupId != uint.MaxValue) lastSystemGroupId = maxSystemGroupId + 1;

            return true;
        }

        /// <summary>
        /// Writes the selection, then counts and indexed entries in display order, so Load restores
        /// the same order.
        /// </summary>
        public virtual bool Save(string baseKey, SettingsProvider setting)
        {
            setting.SetValue(baseKey + "SelectedID", selectedId);

            int systemCount = systemOrder.Count;
            setting.SetValue(baseKey + "SystemCount", systemCount);

            // Index i in the key is the position in the display order, not the item id.
            for (int i = 0; i < systemOrder.Count; i++)
            {
                string key1 = baseKey + "System." + i + ".";
                uint id = systemOrder[i];
                systems[id].Save(key1, setting);
            }

            int systemGroupCount = systemGroupOrder.Count;
            setting.SetValue(baseKey + "SystemGroupCount", systemGroupCount);

            for (int i = 0; i < systemGroupOrder.Count; i++)
            {
                string key1 = baseKey + "SystemGroup." + i + ".";
                uint id = systemGroupOrder[i];
                systemGroups[id].Save(key1, setting);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Replaces this document's contents with clones of the source's systems and groups,
        /// keeping their ids, order and selection.
        /// </summary>
        public virtual void Copy(SimulationDocument sourceDocument)
        {
            this.ClearSystems();
            this.ClearGroups();

            this.selectedId = sourceDocument.selectedId;
            foreach (uint id in sourceDocument.systemOrder)
            {
                this.systems[id] = sourceDocument.systems[id].Clone();
                this.systemOrder.Add(id);
            }
            // Counters are copied rather than recomputed, so ids added later continue the source's
            // sequence.
            this.lastSystemId = sourceDocument.lastSystemId;

            foreach (uint id in sourceDocument.systemGroupOrder)
            {
                this.systemGroups[id] = sourceDocument.systemGroups[id].Clone();
                this.systemGroupOrder.Add(id);
            }
            this.lastSystemGroupId = sourceDocument.lastSystemGroupId;
        }

        #endregion

        #region Abstruct Method

        public abstract SimulationClassification Classification { get; }
        /// <summary>
        /// Factory for a system with the given id; Load passes 0 and relies on the system's own
        /// Load to set the id.
        /// </summary>
        internal abstract SimulationSystem NewSystem(uint id);
        internal abstract SimulationSystemGroup NewSystemGroup(uint id);
        /// <summary>
        /// Supplies the group used for id 0 and for the default-name matches in
        /// TryGetSystemGroup(string). It is never stored in systemGroups.
        /// </summary>
        internal abstract SimulationSystemGroup NewDefaultSystemGroup();
        public abstract SimulationDocument Clone();

        #endregion

        #region Field

        /// <summary>
        /// Holds a system id, a group id, or 0 for the default group; properties and removal
        /// methods interpret it by looking it up in the two dictionaries.
        /// </summary>
        protected uint selectedId;

        protected Dictionary<uint, SimulationSystemGroup> systemGroups;
        /// <summary>
        /// Holds exactly the keys of systemGroups, in display order; Add, Remove, Clear, Load and
        /// Copy update both together.
        /// </summary>
        protected List<uint> systemGroupOrder;
        /// <summary>
        /// uint.MaxValue marks that no group id has been issued since construction or clearing.
        /// </summary>
        protected uint lastSystemGroupId;

        protected Dictionary<uint, SimulationSystem> systems;
        /// <summary>
        /// Holds exactly the keys of systems, in display order; GetSortedSystems and Save index
        /// systems with these ids.
        /// </summary>
        protected List<uint> systemOrder;
        /// <summary>
        /// Last issued system id, or uint.MaxValue before any has been issued.
        /// </summary>
        protected uint lastSystemId;

        #endregion
    }
}
