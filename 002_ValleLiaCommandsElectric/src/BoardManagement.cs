/*
 * Lets the user edit the drawing's board types, board management info and main line info in a
 * modal dialog, and on OK writes the edits back into drawing entities. Before the dialog is built,
 * and again after writing, UpdateDefaultNameForBackup records each circuit's name, parent board
 * name, circuit type and subscript in four dictionaries keyed by circuit ID. These can be read
 * through the TryGetDefault methods and overwritten through RegistDefaultNameForBackup.
 * FlushUpdateBoardManagement reads its edits from the dialog field set in OnStart, so it needs
 * OnStart to have built that dialog. It only writes to entities whose key has ExternalID 0.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ElectricMainLineManagementInfo = ValleLia.Tools.ElectricMainLineManagementInfo;

namespace ValleLia.Commands.Electric
{
    public class BoardManagement : ElectricCommand
    {
        SelectEntity cmdSelectEntity = null;

        BoardManagementDialog dialog;
        /// <summary>
        /// Circuit name per circuit ID. UpdateDefaultNameForBackup rebuilds it, and
        /// RegistDefaultNameForBackup can replace single entries. The four dictionaries are null
        /// until OnStart first fills them, so the TryGetDefault methods must not be called before
        /// then.
        /// </summary>
        Dictionary<uint, string> defaultCircuitNames;
        Dictionary<uint, string> defaultParentBoardNames;
        Dictionary<uint, ElectricCircuitType> defaultCircuitTypes;
        Dictionary<uint, string> defaultCircuitSubscripts;

        /// <summary>
        /// The ref argument is passed on as the out argument of TryGetValue. On an unknown ID the
        /// method returns false and value is overwritten with null, so a caller's preset fallback
        /// is not kept.
        /// </summary>
        public bool TryGetDefaultCircuitName(uint id, ref string value)
        {
            return this.defaultCircuitNames.TryGetValue(id,out value);
        }
        public bool TryGetDefaultParentBoardName(uint id, ref string value)
        {
            return this.defaultParentBoardNames.TryGetValue(id, out value);
        }
        /// <summary>
        /// On an unknown ID this returns false and sets value to default(ElectricCircuitType). The
        /// caller's previous value is not kept.
        /// </summary>
        public bool TryGetDefaultCircuitType(uint id, ref ElectricCircuitType value)
        {
            return this.defaultCircuitTypes.TryGetValue(id, out value);
        }
        public bool TryGetDefaultCircuitSubscript(uint id, ref string value)
        {
            return this.defaultCircuitSubscripts.TryGetValue(id, out value);
        }

        /// <summary>
        /// Only keeps the selection and always reports success. All the work happens in OnStart.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            cmdSelectEntity = selectEntity;
            return true;
        }

        /// <summary>
        /// Shows the board management dialog on the drawing's board type setting and board management
        /// info; OK writes them to the drawing (FlushUpdateBoardManagement) and drops the stored table
        /// settings of board classifications that no longer exist.
        /// </summary>
        public override void OnStart()
        {
            // Circuit type options come from the "ExtendedDecoration" value list. Saved choices
            // are then loaded from the document settings under the "ElectricCircuitTypeSetting."
            // key prefix.
            ElectricCircuitTypeSetting circuitTypeSetting = new ElectricCircuitTypeSetting(Application.ValueLists["ExtendedDecoration"]);
            circuitTypeSetting.Load(this.DocumentSettings, "ElectricCircuitTypeSetting.");
            // Fills the default dictionaries before the dialog is created, because the dialog
            // receives this command and could ask for defaults at any point.
            this.UpdateDefaultNameForBackup();
            dialog = new BoardManagementDialog(this, false, circuitTypeSetting);
            dialog.BoardTypeSetting = this.ElectricBoardTypeSetting;
            dialog.BoardManagementInfo = this.ElectricBoardManagementInfo;
            dialog.AcquireParameters();
            if (Application.ModalDialog.Show(dialog, Application.MainForm) == System.Windows.Forms.DialogResult.OK)
            {
                this.FlushUpdateBoardManagement();
                // Runs after FlushUpdateBoardManagement, so the classification IDs it keeps are
                // read once the edited info has been written.
                this.RemoveGarbageSettings(this.Settings);
            }
            // Runs whether the dialog ended with OK or not. The command then ends inside OnStart,
            // which leaves OnEnd with nothing to do.
            dialog.UpdateParameters();
            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }


        /// <summary>
        /// Returns the circuit item's own machine list. For an unknown circuit ID it returns a new
        /// empty list, so the update loops simply write nothing for that ID.
        /// </summary>
        List<EntityKey> GetMachineEntityListByCircuit(ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo, uint circuitID)
        {
            var circuitItem = boardManagementInfo.get_CircuitItem(circuitID);
            if (circuitItem == null)
            {
                return new List<EntityKey>();
            }
            return circuitItem.MachineEntityList;
        }

        /// <summary>
        /// Deletes stored settings under the command prefix that belong to no current board
        /// classification. For example, with classification IDs 5 and 8, a key
        /// "Cmd.Electric.BoardManagement.5.Width" is kept because it starts with
        /// "Cmd.Electric.BoardManagement.5". A key "Cmd.Electric.BoardManagement.7.Width" is
        /// removed. Keys outside the prefix are never touched.
        /// </summary>
        void RemoveGarbageSettings(SettingsProvider settingsProvider)
        {
                const string prefix = "Cmd.Electric.BoardManagement.";
                StringCollection keepStringKeys = new StringCollection();
                foreach (var id in this.ElectricBoardManagementInfo.BoardClassificationIDs)
                {
                    keepStringKeys.Add( prefix + id );
                }
                StringCollection removeStartsWith = new StringCollection();
                // Doomed keys are collected first and removed after the scan, so the Keys
                // collection is not changed while it is being enumerated.
                foreach ( var key in settingsProvider.Keys)
                {
                    if ( key.StartsWith(prefix))
                    {
                        bool remove = true;
                        foreach ( var st in keepStringKeys)
                        {
                            if ( key.StartsWith(st) )
                            {
                                remove = false;
                                break;
                            }
                        }
                        if ( remove )
                        {
                            removeStartsWith.Add(key);
                        }
                    }
                }
                foreach (var st in removeStartsWith)
                {
                    // The whole key is used as a prefix, so RemoveStartsWith also removes any
                    // longer keys that begin with it.
                    settingsProvider.RemoveStartsWith(st);
                }
        }

        #region update board management methods

        /// <summary>
        /// Writes the dialog's edits in a fixed order. First board names, then per-circuit
        /// parameters, then circuit identity fields, then the board type setting, board management
        /// and main line entities. After that, every board entity is backed up, entity changes are
        /// flushed, and the defaults are taken again.
        /// </summary>
        public void FlushUpdateBoardManagement()
        {
            ValleLia.Tools.ElectricBoardTypeSetting boardTypeSetting = dialog.BoardTypeSetting;
            ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo = dialog.BoardManagementInfo;
            ElectricMainLineManagementInfo mainLineManagementInfo = dialog.MainLineManagementInfo;
            
            // update external entity name
            foreach (var boardItem in boardManagementInfo.BoardItems)
            {
                // Only linked board items whose entity lives in this drawing (ExternalID 0) get
                // their name copied. Missing or non-facility entities are skipped silently.
                if (boardItem.IsLinkEntity() && boardItem.EntityKey.ExternalID == 0)
                {
                    var dbEntity = (FindEntity(boardItem.EntityKey.EntityID) as FacilityEntity);
                    if (dbEntity == null)
                    {
                        continue;
                    }
                    dbEntity.ElBoardName = boardItem.Name;
                }
            }

            // update entity parameters.
            foreach (var circuitID in dialog.LoadCapacitiesForUpdateVA.Keys)
            {
                var value = dialog.LoadCapacitiesForUpdateVA[circuitID];
                // The dialog keeps one circuit-ID map per parameter. Each value is written to
                // every machine entity of that circuit stored in this drawing. Concatenation with
                // an empty string turns the value into text, so a value of 1500 is stored as
                // "1500".
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElLoadCapacityVA", "" + value);
                    }
                }
            }

            foreach (var circuitID in dialog.LoadCapacitiesForUpdateW.Keys)
            {
                var value = dialog.LoadCapacitiesForUpdateW[circuitID];
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElLoadCapacityW", "" + value);
                    }
                }
            }

            foreach (var circuitID in dialog.PhasesForUpdate.Keys)
            {
                var value = dialog.PhasesForUpdate[circuitID];
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElPhase", value);
                    }
                }
            }

            foreach (var circuitID in dialog.VoltagesForUpdate.Keys)
            {
                var value = dialog.VoltagesForUpdate[circuitID];
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElVoltage", "" + value);
                    }
                }
            }

            foreach (var circuitID in dialog.OpeRatedCurrentsForUpdate.Keys)
            {
                var value = dialog.OpeRatedCurrentsForUpdate[circuitID];
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElOpeRatedCurrent", "" + value);
                    }
                }
            }

            foreach (var circuitID in dialog.OpeMaxCurrentsForUpdate.Keys)
            {
                var value = dialog.OpeMaxCurrentsForUpdate[circuitID];
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElOpeMaxCurrent", "" + value);
                    }
                }
            }

            foreach (var circuitID in dialog.ConstructionSectionsForUpdate.Keys)
            {
                var value = dialog.ConstructionSectionsForUpdate[circuitID];
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElConstructionSection", value);
                    }
                }
            }

            foreach (var circuitID in dialog.StartMethodsForUpdate.Keys)
            {
                var value = dialog.StartMethodsForUpdate[circuitID];
                foreach (var item in GetMachineEntityListByCircuit(boardManagementInfo, circuitID))
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID) as FacilityEntity;
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        dbEntity.SetParameter("ElStartMethod", value);
                    }
                }
            }

            foreach (var circuitItem in boardManagementInfo.CircuitItems)
            {
                // A circuit is rewritten only when at least one marker is set: a non-empty
                // BackupParentBoardName or BackupName, or a true IsBackupCircuitType or
                // IsBackupCircuitSubscript. Each marker controls only its own field.
                if (string.IsNullOrEmpty(circuitItem.BackupParentBoardName)
                    && string.IsNullOrEmpty(circuitItem.BackupName)
                    && !circuitItem.IsBackupCircuitType
                    && !circuitItem.IsBackupCircuitSubscript)
                {
                    continue;
                }
                foreach (var item in circuitItem.MachineEntityList)
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID);
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        if (!(dbEntity is FacilityEntity))
                        {
                            continue;
                        }
                        var facilityEntity = dbEntity as FacilityEntity;

                        if (!string.IsNullOrEmpty(circuitItem.BackupParentBoardName))
                        {
                            // The backup name only acts as a flag; the value written is the
                            // current parent board's name. For example, with backup "P-1" and
                            // current parent "P-2", the entity receives "P-2". ParentBoardItem
                            // must not be null here.
                            facilityEntity.ElParentBoardName = circuitItem.ParentBoardItem.Name;
                        }
                        if (!string.IsNullOrEmpty(circuitItem.BackupName))
                        {
                            facilityEntity.ElCircuitNumberName = circuitItem.Name;
                        }
                        if (circuitItem.IsBackupCircuitType)
                        {
                            facilityEntity.ElCircuitType = circuitItem.CircuitType;
                        }
                        if (circuitItem.IsBackupCircuitSubscript)
                        {
                            facilityEntity.ElCircuitNumberSubScript = circuitItem.CircuitSubscript;
                        }
                    }
                }
                // Wire and fixture entries are checked in this order: wire, wire height symbol,
                // then any other facility entity. Entities of none of these types are left
                // unchanged.
                foreach (var item in circuitItem.WireAndFixtureEntityList)
                {
                    if (item.ExternalID == 0)
                    {
                        var dbEntity = FindEntity(item.EntityID);
                        if (dbEntity == null)
                        {
                            continue;
                        }
                        if (dbEntity is ElectricWire)
                        {
                            var electricWire = dbEntity as ElectricWire;

                            if (!string.IsNullOrEmpty(circuitItem.BackupParentBoardName))
                            {
                                electricWire.BoardName = circuitItem.ParentBoardItem.Name;
                            }
                            if (!string.IsNullOrEmpty(circuitItem.BackupName))
                            {
                                electricWire.CircuitNumberName = circuitItem.Name;
                            }
                            if (circuitItem.IsBackupCircuitType)
                            {
                                electricWire.CircuitType = circuitItem.CircuitType;
                            }
                            if (circuitItem.IsBackupCircuitSubscript)
                            {
                                electricWire.CircuitNumberSubScript = circuitItem.CircuitSubscript;
                            }
                        }
                        else if (dbEntity is ElectricWireHeightSymbol)
                        {
                            var wireHeight = dbEntity as ElectricWireHeightSymbol;

                            if (!string.IsNullOrEmpty(circuitItem.BackupParentBoardName))
                            {
                                wireHeight.BoardName = circuitItem.ParentBoardItem.Name;
                            }
                            if (!string.IsNullOrEmpty(circuitItem.BackupName))
                            {
                                wireHeight.CircuitNumberName = circuitItem.Name;
                            }
                            if (circuitItem.IsBackupCircuitType)
                            {
                                wireHeight.CircuitType = circuitItem.CircuitType;
                            }
                            if (circuitItem.IsBackupCircuitSubscript)
                            {
                                wireHeight.CircuitNumberSubScript = circuitItem.CircuitSubscript;
                            }
                        }
                        else if (dbEntity is FacilityEntity)
                        {
                            var facilityEntity = dbEntity as FacilityEntity;

                            // Facility entities on the wire and fixture list take the parent board
                            // name in ElBoardName. Machine entities above take it in
                            // ElParentBoardName instead.
                            if (!string.IsNullOrEmpty(circuitItem.BackupParentBoardName))
                            {
                                facilityEntity.ElBoardName = circuitItem.ParentBoardItem.Name;
                            }
                            if (!string.IsNullOrEmpty(circuitItem.BackupName))
                            {
                                facilityEntity.ElCircuitNumberName = circuitItem.Name;
                            }
                            if (circuitItem.IsBackupCircuitType)
                            {
                                facilityEntity.ElCircuitType = circuitItem.CircuitType;
                            }
                            if (circuitItem.IsBackupCircuitSubscript)
                            {
                                facilityEntity.ElCircuitNumberSubScript = circuitItem.CircuitSubscript;
                            }
                        }
                    }
                }
            }

            // update BoardTypeSetting
            var boardTypeSettingEntity = (ValleLia.Entities.Facility.ElectricBoardTypeSetting)FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting));
            // The board type setting is kept in one entity. It is looked up by type and created
            // only when the drawing has none yet, then overwritten as a whole by Set.
            if (boardTypeSettingEntity == null)
            {
                boardTypeSettingEntity = (ValleLia.Entities.Facility.ElectricBoardTypeSetting)CreateEntity(typeof(ValleLia.Entities.Facility.ElectricBoardTypeSetting));
            }
            boardTypeSettingEntity.Set(boardTypeSetting);

            var boardManagementEntity = (ValleLia.Entities.Facility.ElectricBoardManagementInfo)FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo));
            if (boardManagementEntity == null)
            {
                boardManagementEntity = (ValleLia.Entities.Facility.ElectricBoardManagementInfo)CreateEntity(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo));
            }
            boardManagementEntity.SetElectricBoardManagementInfo(boardManagementInfo);

            // Unlike the two entities above, this one is used straight from the getter, with no
            // create-if-missing step here.
            GetElectricMainLineManagementInfoEntity().SetElectricMainLineManagementInfo(mainLineManagementInfo);

            // Runs after the info entities are written, so every board facility entity in the
            // drawing is backed up after the edits.
            foreach (var entity in FindEntities())
            {
                if (!(entity is FacilityEntity))
                {
                    continue;
                }
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (!facilityEntity.IsElBoard())
                {
                    continue;
                }
                facilityEntity.Backup();
            }

            // Commits the entity changes made above in one step.
            FlushUpdateEntities();
            
            // Takes the defaults again from the info just written. This replaces any entries
            // registered while the dialog was open.
            this.UpdateDefaultNameForBackup();
        }

        #endregion update board management methods

        /// <summary>
        /// Splits the key into its external and entity IDs for the two-argument lookup.
        /// </summary>
        public DbEntity FindEntity(EntityKey entityKey)
        {
            return FindEntity(entityKey.ExternalID, entityKey.EntityID);
        }

        /// <summary>
        /// Puts four new dictionaries in place of the old ones, so earlier
        /// RegistDefaultNameForBackup entries are dropped. Assignment by indexer means a repeated
        /// circuit ID keeps its last item's values. Every circuit item needs a non-null
        /// ParentBoardItem.
        /// </summary>
        void UpdateDefaultNameForBackup()
        {
            this.defaultCircuitNames = new Dictionary<uint, string>();
            this.defaultParentBoardNames = new Dictionary<uint, string>();
            this.defaultCircuitTypes = new Dictionary<uint, ElectricCircuitType>();
            this.defaultCircuitSubscripts = new Dictionary<uint, string>();

            var info = this.ElectricBoardManagementInfo;
            foreach (var item in info.CircuitItems)
            {
                this.defaultCircuitNames[item.ID] = item.Name;
            }
            foreach (var item in info.CircuitItems)
            {
                string boardName = item.ParentBoardItem.Name;
                this.defaultParentBoardNames[item.ID] = boardName;
            }
            foreach (var item in info.CircuitItems)
            {
                var circuitID = item.ID;
                this.defaultCircuitTypes[circuitID] = item.CircuitType;
            }
            foreach (var item in info.CircuitItems)
            {
                var circuitID = item.ID;
                this.defaultCircuitSubscripts[circuitID] = item.CircuitSubscript;
            }
        }

        /// <summary>
        /// Adds or replaces all four defaults for one circuit. They last until the next
        /// UpdateDefaultNameForBackup.
        /// </summary>
        public void RegistDefaultNameForBackup(uint circuitID, string circuitName, string parentBoardName, ElectricCircuitType circuitType, string circuitSubscript)
        {
            this.defaultCircuitNames[circuitID] = circuitName;
            this.defaultParentBoardNames[circuitID] = parentBoardName;
            this.defaultCircuitTypes[circuitID] = circuitType;
            this.defaultCircuitSubscripts[circuitID] = circuitSubscript;
        }
    }
}
