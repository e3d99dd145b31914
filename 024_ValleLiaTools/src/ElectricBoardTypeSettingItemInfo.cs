/*
 * Describes one item of a board type setting: a title, a SystemItem kind and a numeric ID. These
 * three values can be persisted in two ways. Load and Save go through a SettingsProvider, and Read
 * and Write go through a dictionary reader and writer. Both ways use the key prefix plus
 * "ItemTitle", "ItemType" and "ItemId". Copy, Clone and Equals treat those three fields as the
 * whole state, and two read-only flags pick out the groups of load capacity kinds.
 */
namespace ValleLia.Tools
{
    using System;

    [Serializable]
    public class ElectricBoardTypeSettingItemInfo
    {
        /// <summary>
        /// Members up to Normal take values by position, from 0 for Free to 23 for Normal, and the
        /// explicit values continue at 24. Adding a member before Normal would give Normal the
        /// value 24, the same as Board.
        /// </summary>
        public enum SystemItem : uint
        {
            /// <summary>
            /// Value 0, so it is the kind of a new instance and the starting value Load and Read
            /// give the kind before fetching it.
            /// </summary>
            Free,
            MainLineNumber,
            CircuitType,
            CircuitNumber,
            CircuitNumberSubscript,
            LoadName,
            Voltage,
            Phase,
            /// <summary>
            /// These four, values 8 to 11, are the only kinds for which LoadCapacityAllSumType is
            /// true.
            /// </summary>
            LoadCapacityAllSum_kVA,
            LoadCapacityAllSum_VA,
            LoadCapacityAllSum_kW,
            LoadCapacityAllSum_W,
            /// <summary>
            /// These four, values 12 to 15, are the only kinds for which LoadCapacityIndividualType
            /// is true.
            /// </summary>
            LoadCapacityIndividual_kVA,
            LoadCapacityIndividual_VA,
            LoadCapacityIndividual_kW,
            LoadCapacityIndividual_W,
            PartCount,
            PartsCode,
            PartsItemName,
            OpeMaxCurrent,
            ConstructionSection,
            StartMethod,
            None,
            Normal
            ,
            // 呼び出し側が使う項目
            Board = 24,
            BOARD_MODEL_TITLE = 25,
            BoardName = 26,
            BreakerFrame = 27,
            CIRCUIT_BREAKER_MODEL_TITLE = 28,
            CircuitConstructionSection = 29,
            CircuitName = 30,
            CircuitNumbera = 31,
            CircuitNumberName = 32,
            CircuitNumberSubScript = 33,
            CircuitOpeMaxCurrent = 34,
            CircuitStartMethod = 35,
            CircuitVoltage = 36,
            ClassificationName = 37,
            ConnectedBoardName = 38,
            ConnectedCircuitName = 39,
            ItemBoardName = 40,
            ItemBoardNo = 41,
            ItemCircuitList = 42,
            ItemCircuitType = 43,
            ItemConstructionSection = 44,
            ItemDistributionBoardName = 45,
            ItemItemName = 46,
            ItemLoadCapacity = 47,
            ItemLoadCapacityIndividual = 48,
            ItemLoadCapacityIndividualKva = 49,
            ItemLoadCapacityIndividualKw = 50,
            ItemLoadCapacityIndividualWa = 51,
            ItemLoadCapacityKva = 52,
            ItemLoadCapacityKw = 53,
            ItemLoadCapacitySumIndividual = 54,
            ItemLoadCapacityWa = 55,
            ItemLoadDemandFactor = 56,
            ItemLoadEquipmentCapacity = 57,
            ItemLoadEquipmentCapacityIndividual = 58,
            ItemLoadName = 59,
            ItemLoadPhase = 60,
            ItemLoadPhases = 61,
            ItemLoadPowerFactor = 62,
            ItemLoadPowerFactorIndividual = 63,
            ItemLoadVoltage = 64,
            ItemMainLineCircuit = 65,
            ItemMainLineCircuit2 = 66,
            ItemMainLineCircuitReal = 67,
            ItemMainLineName = 68,
            ItemNameText = 69,
            ItemOpeMaxCurrent = 70,
            ItemPartsCode = 71,
            ItemPartsCount = 72,
            ItemPartsItemName = 73,
            ItemRemark = 74,
            ItemStartMethod = 75,
            LoadCapacity = 76,
            LoadCapacity1kVA = 77,
            LoadCapacity1kW = 78,
            LoadCapacity2kVA = 79,
            LoadCapacity2kW = 80,
            LoadCapacity50Hz = 81,
            LoadCapacity60Hz = 82,
            LoadCapacityAll = 83,
            LoadCapacityIndividual = 84,
            LoadCapacityIndividual50Hz = 85,
            LoadCapacityIndividual60Hz = 86,
            LoadCapacityIndividualAll = 87,
            LoadCapacitykVA = 88,
            LoadCapacitykVAIndividual = 89,
            LoadCapacitykW = 90,
            LoadCapacitykWIndividual = 91,
            LoadCapacityVA = 92,
            LoadCapacityVAAuto = 93,
            LoadCapacityVAIndividual = 94,
            LoadCapacityVAIndividualAuto = 95,
            LoadCapacityW = 96,
            LoadCapacityWAuto = 97,
            LoadCapacityWIndividual = 98,
            LoadCapacityWIndividualAuto = 99,
            MainLine = 100,
            MainLineName = 101,
            Name = 102,
            Number = 103,
            OpeMaxCurrentsAuto = 104,
            PartsCount = 105,
            PartsItemNameAuto = 106,
            PhaseAuto = 107,
            Place = 108,
            StartMethodAuto = 109,
            SubScript = 110,
            Type = 111,
            VoltageAuto = 112,
        }

        /// <summary>
        /// Null on a new instance. Read starts its local from null, while Load starts from an empty
        /// string.
        /// </summary>
        private string itemTitle;

        private SystemItem itemType;

        /// <summary>
        /// Plain number that this class stores and compares without interpreting it; 0 on a new
        /// instance.
        /// </summary>
        private uint itemId;

        public string ItemTitle
        {
            get
            {
                return this.itemTitle;
            }
            set
            {
                this.itemTitle = value;
            }
        }

        public SystemItem ItemType
        {
            get
            {
                return this.itemType;
            }
            set
            {
                this.itemType = value;
            }
        }

        public uint ItemId
        {
            get
            {
                return this.itemId;
            }
            set
            {
                this.itemId = value;
            }
        }

        /// <summary>
        /// True only for the four LoadCapacityAllSum_ unit kinds. For example, LoadCapacityAll (83)
        /// or LoadCapacity (76) gives false.
        /// </summary>
        public bool LoadCapacityAllSumType
        {
            get
            {
                SystemItem systemItem = this.itemType;
                if (systemItem != SystemItem.LoadCapacityAllSum_kVA && systemItem != SystemItem.LoadCapacityAllSum_VA && systemItem != SystemItem.LoadCapacityAllSum_kW && systemItem != SystemItem.LoadCapacityAllSum_W)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True only for the four LoadCapacityIndividual_ unit kinds. LoadCapacityIndividual (84)
        /// and LoadCapacitykVAIndividual (89) give false.
        /// </summary>
        public bool LoadCapacityIndividualType
        {
            get
            {
                SystemItem systemItem = this.itemType;
                if (systemItem != SystemItem.LoadCapacityIndividual_kVA && systemItem != SystemItem.LoadCapacityIndividual_VA && systemItem != SystemItem.LoadCapacityIndividual_kW && systemItem != SystemItem.LoadCapacityIndividual_W)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Copies all three fields. The source must not be null, since its fields are read
        /// directly.
        /// </summary>
        public void Copy(ElectricBoardTypeSettingItemInfo source)
        {
            this.itemTitle = source.itemTitle;
            this.itemType = source.itemType;
            this.itemId = source.itemId;
        }

        /// <summary>
        /// The result is a separate instance. Its fields are a string and two value types, so later
        /// changes to either object do not affect the other.
        /// </summary>
        public ElectricBoardTypeSettingItemInfo Clone()
        {
            ElectricBoardTypeSettingItemInfo boardTypeSettingItemInfo = new ElectricBoardTypeSettingItemInfo();
            boardTypeSettingItemInfo.Copy(this);
            return boardTypeSettingItemInfo;
        }

        /// <summary>
        /// This overload runs only when the argument is statically typed as this class, and calls
        /// through object use the inherited Equals. Titles compare by content, and two null titles
        /// match.
        /// </summary>
        public bool Equals(ElectricBoardTypeSettingItemInfo source)
        {
            if (this.itemTitle != source.itemTitle)
            {
                return false;
            }
            if (this.itemType != source.itemType)
            {
                return false;
            }
            if (this.itemId != source.itemId)
            {
                return false;
            }
            return true;
        }

        public void Load(SettingsProvider settingsProvider, string key)
        {
            // Each local starts at a default and is passed by reference so GetValue can overwrite
            // it. With key "Col2" the keys read are "Col2ItemTitle", "Col2ItemType" and
            // "Col2ItemId".
            string text = string.Empty;
            string titleKey = key + "ItemTitle";
            settingsProvider.GetValue(titleKey, ref text);
            this.itemTitle = text;
            SystemItem systemItem = SystemItem.Free;
            string typeKey = key + "ItemType";
            settingsProvider.GetValue(typeKey, ref systemItem);
            this.itemType = systemItem;
            uint id = 0u;
            string idKey = key + "ItemId";
            settingsProvider.GetValue(idKey, ref id);
            this.itemId = id;
        }

        public void Save(SettingsProvider settingsProvider, string key)
        {
            // Writes the same three suffixed keys that Load reads, so saved values come back only
            // when Load uses the same prefix.
            string text = this.itemTitle;
            string titleKey = key + "ItemTitle";
            settingsProvider.SetValue(titleKey, text);
            SystemItem systemItem = this.itemType;
            string typeKey = key + "ItemType";
            settingsProvider.SetValue(typeKey, systemItem);
            uint id = this.itemId;
            string idKey = key + "ItemId";
            settingsProvider.SetValue(idKey, id);
        }

        public void Read(DictionaryReader reader, string key)
        {
            // The title starts at null here, unlike in Load. The kind starts at Free and the ID at
            // 0 before the reader fills them.
            string value = null;
            string key2 = key + "ItemTitle";
            reader.ReadString(key2, ref value);
            this.itemTitle = value;
            SystemItem value2 = SystemItem.Free;
            string key3 = key + "ItemType";
            reader.ReadEnum(key3, ref value2);
            this.itemType = value2;
            uint value3 = 0u;
            string key4 = key + "ItemId";
            reader.ReadUInt32(key4, ref value3);
            this.itemId = value3;
        }

        public void Write(DictionaryWriter writer, string key)
        {
            // Mirrors Read key by key. Write and Read form the pair for dictionary data, and Save
            // and Load the pair for the settings provider.
            string value = this.itemTitle;
            string key2 = key + "ItemTitle";
            writer.WriteString(key2, value);
            SystemItem value2 = this.itemType;
            string key3 = key + "ItemType";
            writer.WriteEnum(key3, value2);
            uint value3 = this.itemId;
            string key4 = key + "ItemId";
            writer.WriteUInt32(key4, value3);
        }
    }
}
