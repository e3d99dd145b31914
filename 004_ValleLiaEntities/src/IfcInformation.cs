/*
 * Holds the IFC export classification of one element: per-schema-version entity class and type
 * class strings, name fields, an auto-select flag and a property set. Entity classes sit in one
 * dictionary keyed by schema version, mostly as Name(ID) text built from lookups, and type classes
 * sit in another as bare IDs; getters parse IDs out of them and return "" for missing entries.
 * Setting classes for IFC2X3_TC1 or IFC4 also fills the other version, first through lookups in
 * Application.IfcEntityInfosDic, then through small rename tables, and finally by copying the
 * given strings. Read and Write move the whole state through keyed reader and writer calls, and
 * keep legacy single-key entries for data saved without per-version counts. The Is* tests classify
 * the element by substring matches on the IFC4 entity class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools;

namespace ValleLia.Entities
{
    /// <summary>
    /// Stores the information required to export to IFC file.
    /// </summary>
    [Serializable]
    public class IfcInformation
    {
        /// <summary>
        /// Defaults to true in the constructor and whenever Read finds no stored value; it is
        /// copied, saved and compared in Equals, but nothing in this class branches on it.
        /// </summary>
        private bool isAutoSelect;
        /// <summary>
        /// Entity class text per schema version. Entries built by the lookup paths take the form
        /// Name + "(" + ID + ")", which get_EntityClassID parses back;
        /// SetIfcEntityClassAndTypeClass and Read store whatever text they are given.
        /// </summary>
        private Dictionary<IfcSchemaVersionInfo.Versions, string> entityClassDic;
        /// <summary>
        /// Type class ID per schema version, stored without a name wrapper; a missing key and a
        /// null value both read back as "" through the indexer.
        /// </summary>
        private Dictionary<IfcSchemaVersionInfo.Versions, string> typeClassDic;
        /// <summary>
        /// The six name fields stay null until set or read; their getters map null to "", while
        /// Write passes the raw field to the writer.
        /// </summary>
        private string name = null;
        private string longName = null;
        private string profileName = null;
        private string revitFamilyName = null;
        private string revitTypeName = null;
        private string revitUniqueID = null;
        /// <summary>
        /// Used directly by the debug properties, Read and Write, so it is expected to be non-null;
        /// the constructor creates it and only the PropertySet setter can replace it.
        /// </summary>
        private IfcPropertySetList propertySet = null;

        /// <summary>
        /// Creates a new IfcInformation object.
        /// </summary>
        public IfcInformation()
            :base()
        {
            propertySet = new IfcPropertySetList();
            isAutoSelect = true;
            // Both dictionaries start empty, so every class getter returns "" until a setter or
            // Read fills a version.
            entityClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();
            typeClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();
        }

        /// <summary>
        /// ID value debug
        /// </summary>
        public string DebugP21ID
        {
            // Debug values live as ordinary entries in a "Debug" group of the property set, so
            // Write and Read save and load them together with it, and Equals ignores them.
            // GC.KeepAlive(this) keeps this instance reachable up to that call; the same call
            // recurs after most reads and writes below.
            get
            {
                string debugP21ID = propertySet.GetValue("Debug", "P21ID", 0);
                GC.KeepAlive(this);
                return debugP21ID;
            }
            set
            {
                // Add is called on every set, so how a repeated value for the same group and key
                // is handled is decided by IfcPropertySetList.
                propertySet.Add("Debug", "P21ID", value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// GUID value debug
        /// </summary>
        public string DebugGUID
        {
            get
            {
                string debugGUID = propertySet.GetValue("Debug", "GUID", 0);
                GC.KeepAlive(this);
                return debugGUID;
            }
            set
            {
                propertySet.Add("Debug", "GUID", value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Object name debug
        /// </summary>
        public string DebugObjectName
        {
            get
            {
                string debugObjectName = propertySet.GetValue("Debug", "ObjectName", 0);
                GC.KeepAlive(this);
                return debugObjectName;
            }
            set
            {
                propertySet.Add("Debug", "ObjectName", value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ShapeClass value debug
        /// </summary>
        public string DebugShapeClass
        {
            get
            {
                string debugShapeClass = propertySet.GetValue("Debug", "ShapeClass", 0);
                GC.KeepAlive(this);
                return debugShapeClass;
            }
            set
            {
                propertySet.Add("Debug", "ShapeClass", value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// SweptClass value debug
        /// </summary>
        public string DebugSweptClass
        {
            get
            {
                string debugSweptClass = propertySet.GetValue("Debug", "SweptClass", 0);
                GC.KeepAlive(this);
                return debugSweptClass;
            }
            set
            {
                propertySet.Add("Debug", "SweptClass", value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets the IfcEntityClass using the specified IFC schema version.
        /// </summary>
        /// <param name="version">The IFC schema version.</param>
        /// <returns>The IfcEntityClass.</returns>
        public string get_EntityClassID(IfcSchemaVersionInfo.Versions version)
        {
            // Parses the ID out of the stored Name(ID) text: split at '(', drop every ')', then
            // keep the text before the first '.'. For example "Ceiling(IfcCovering.CEILING.)"
            // gives "IfcCovering.CEILING." after the first two steps and "IfcCovering" at the end.
            // A missing, null or empty entry, or one without '(', yields "".
            string entityClassID = "";
            if (entityClassDic.ContainsKey(version) == true &&
                string.IsNullOrEmpty(entityClassDic[version]) == false)
            {
                string[] strArray;
                string[] entityClassDicSplit = entityClassDic[version].Split(new char[] { '(' });
                if (entityClassDicSplit.Length >= 2)
                {
                    strArray = entityClassDicSplit[1].Replace(")", "").Split(new char[] { '.' });
                    if (strArray.Length >= 0)
                    {
                        entityClassID = strArray[0];
                    }
                }

                GC.KeepAlive(this);
                return entityClassID;
            }

            GC.KeepAlive(this);
            return entityClassID;
        }

        /// <summary>
        /// Gets the IfcTypeClass using the specified IFC schema version.
        /// </summary>
        /// <param name="version">The IFC schema version.</param>
        /// <returns>The IfcTypeClass.</returns>
        public string get_TypeClassID(IfcSchemaVersionInfo.Versions version)
        {
            // A missing, null or empty entry returns "" without any splitting.
            string typeClassID = "";
            if (typeClassDic.ContainsKey(version) == true &&
                string.IsNullOrEmpty(typeClassDic[version]) == false)
            {
                // Type values are stored as the bare ID, possibly with a valvavan suffix, so only the
                // text before the first '.' is returned. For example, "IfcBeamType.X" gives
                // "IfcBeamType".
                string[] strArray = typeClassDic[version].Split(new char[] { '.' });
                if (strArray.Length > 0)
                {
                    typeClassID = strArray[0];
                }
            }

            GC.KeepAlive(this);
            return typeClassID;
        }

        /// <summary>
        /// Gets the IfcEntityClass of the latest IFC schema version.
        /// </summary>
        public string EntityClassIDOfLatestVersion
        {
            get
            {
                // IFC4 is the version treated as latest here; the result is "" when no IFC4 entity
                // class has been set.
                return get_EntityClassID(IfcSchemaVersionInfo.Versions.IFC4);
            }
        }

        /// <summary>
        /// Gets the IfcTypeClass of the latest IFC schema version.
        /// </summary>
        public string TypeClassIDOfLatestVersion
        {
            get
            {
                return get_TypeClassID(IfcSchemaVersionInfo.Versions.IFC4);
            }
        }

        /// <summary>
        /// Gets the isAutoSelect flag value.
        /// </summary>
        public bool IsAutoSelect
        {
            get
            {
                return isAutoSelect;
            }
            set
            {
                isAutoSelect = value;
            }
        }

        /// <summary>
        /// Gets the IfcEntityClass using the specified IFC schema version.
        /// </summary>
        /// <param name="version">The IFC schema version.</param>
        /// <returns>The IfcEntityClass.</returns>
        public string get_EntityClass(IfcSchemaVersionInfo.Versions version)
        {
            // Unlike get_EntityClassID, this returns the stored text whole, name and parentheses
            // included; a stored "" comes back as "", and a missing key or null value also gives
            // "".
            if (entityClassDic.ContainsKey(version) == true &&
                entityClassDic[version] != null)
            {
                string entityClass = entityClassDic[version];
                GC.KeepAlive(this);
                return entityClass;
            }

            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// Gets the IfcTypeClass using the specified IFC schema version.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("TypeClass")]
        public string this[IfcSchemaVersionInfo.Versions version]
        {
            // The IndexerName attribute makes other .NET languages see this indexer as TypeClass
            // rather than Item; like get_EntityClass, it returns the stored text whole and turns a
            // missing key or null into "".
            get
            {
                if (typeClassDic.ContainsKey(version) == true &&
                    typeClassDic[version] != null)
                {
                    string typeClass = typeClassDic[version];
                    GC.KeepAlive(this);
                    return typeClass;
                }

                GC.KeepAlive(this);
                return "";
            }
        }

        /// <summary>
        /// Gets the IfcEntityClass of the latest IFC schema version.
        /// </summary>
        public string EntityClassOfLatestVersion
        {
            get
            {
                return get_EntityClass(IfcSchemaVersionInfo.Versions.IFC4);
            }
        }

        /// <summary>
        /// Gets the IfcTypeClass of the latest IFC schema version.
        /// </summary>
        public string TypeClassOfLatestVersion
        {
            get
            {
                return this[IfcSchemaVersionInfo.Versions.IFC4];
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                // A null field reads back as "", so callers of these getters never see null; the
                // five name getters below keep the same rule.
                if (name == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Gets the long name.
        /// </summary>
        public string LongName
        {
            get
            {
                if (longName == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return longName;
            }
            set
            {
                longName = value;
            }
        }

        /// <summary>
        /// Gets the profile name.
        /// </summary>
        public string ProfileName
        {
            get
            {
                if (profileName == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return profileName;
            }
            set
            {
                profileName = value;
            }
        }

        /// <summary>
        /// Gets the Revit family name.
        /// </summary>
        public string RevitFamilyName
        {
            get
            {
                if (revitFamilyName == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return revitFamilyName;
            }
            set
            {
                revitFamilyName = value;
            }
        }

        /// <summary>
        /// Gets the Revit type name.
        /// </summary>
        public string RevitTypeName
        {
            get
            {
                if (revitTypeName == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return revitTypeName;
            }
            set
            {
                revitTypeName = value;
            }
        }

        /// <summary>
        /// Gets the Revit unique ID.
        /// </summary>
        public string RevitUniqueID
        {
            get
            {
                if (revitUniqueID == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return revitUniqueID;
            }
            set
            {
                revitUniqueID = value;
            }
        }

        /// <summary>
        /// Gets the property set list.
        /// </summary>
        public IfcPropertySetList PropertySet
        {
            get
            {
                // A null field yields a fresh empty list that is not stored, so changes made to
                // that returned list are not kept; assign a list through the setter to keep it.
                IfcPropertySetList returnPropertySet = propertySet;
                if (returnPropertySet == null)
                {
                    return new IfcPropertySetList();
                }

                return returnPropertySet;
            }
            set
            {
                propertySet = value;
            }
        }

        /// <summary>
        /// Copies the data from another IfcInformation object.
        /// </summary>
        /// <param name="source">The IfcInformation object.</param>
        public void Copy(IfcInformation source)
        {
            // A null source leaves this object unchanged.
            if (source != null)
            {
                // New dictionaries are built rather than taking the source's, so later changes to
                // either object's class maps do not reach the other; the strings themselves are
                // immutable.
                entityClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();
                foreach (IfcSchemaVersionInfo.Versions version in source.entityClassDic.Keys)
                {
                    entityClassDic[version] = source.entityClassDic[version];
                }

                typeClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();
                foreach (IfcSchemaVersionInfo.Versions version in source.typeClassDic.Keys)
                {
                    typeClassDic[version] = source.typeClassDic[version];
                }

                this.name = source.name;
                this.longName = source.longName;
                this.profileName = source.profileName;
                this.revitFamilyName = source.revitFamilyName;
                this.revitTypeName = source.revitTypeName;
                this.revitUniqueID = source.revitUniqueID;
                // Rather than taking the source's reference, IfcPropertySetList.Copy is called on
                // this object's own list.
                this.propertySet.Copy(source.propertySet);
                this.isAutoSelect = source.isAutoSelect;
            }
        }

        /// <summary>
        /// Reads the using the specified reader.
        /// </summary>
        /// <param name="reader">The IfcInformation object.</param>
        public void Read(DictionaryReader reader)
        {
            // Rebuilds both class dictionaries from indexed keys such as
            // "IfcInformation.EntityClass0.Version" and "IfcInformation.EntityClass0.Value" for
            // indices 0 to count minus one, so any earlier entries are dropped.
            int entityClassCount = 0;
            // A false result means the key was absent, and the flag then falls back to true.
            if (reader.ReadBoolean("IfcInformation.IsAutoSelect", ref isAutoSelect) == false)
            {
                isAutoSelect = true;
            }

            // If the count key is absent, the count stays 0 and the loop adds nothing; the
            // returned flag also decides below whether legacy keys are read.
            bool hasEntityClassCount = reader.ReadInt32("IfcInformation.EntityClassCount", ref entityClassCount);
            entityClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();
            for (int i = 0; i < entityClassCount; i++)
            {
                // These defaults apply when an entry's keys are absent: version IFC2X3_TC1 and
                // value "". Two entries with the same version overwrite each other, and the higher
                // index wins.
                IfcSchemaVersionInfo.Versions version = IfcSchemaVersionInfo.Versions.IFC2X3_TC1;
                string entityClass = "";
                reader.ReadEnum<IfcSchemaVersionInfo.Versions>("IfcInformation.EntityClass" + i + ".Version", ref version);
                reader.ReadString("IfcInformation.EntityClass" + i + ".Value", ref entityClass);
                entityClassDic[version] = entityClass;
            }

            int typeClassCount = 0;
            bool hasTypeClassCount = reader.ReadInt32("IfcInformation.TypeClassCount", ref typeClassCount);
            typeClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();
            for (int i = 0; i < typeClassCount; i++)
            {
                IfcSchemaVersionInfo.Versions version = IfcSchemaVersionInfo.Versions.IFC2X3_TC1;
                string typeClass = "";
                reader.ReadEnum<IfcSchemaVersionInfo.Versions>("IfcInformation.TypeClass" + i + ".Version", ref version);
                reader.ReadString("IfcInformation.TypeClass" + i + ".Value", ref typeClass);
                typeClassDic[version] = typeClass;
            }

            // Neither count key was present, so the data uses the older single-key layout. Its two
            // strings are taken as IFC2X3_TC1 values and passed through
            // SetIfcEntityClassAndTypeClass, which also derives IFC4 from
            // Application.IfcEntityInfosDic. If just one count key exists, the legacy keys are
            // ignored.
            if (hasEntityClassCount == false && hasTypeClassCount == false)
            {
                string entityClass = "";
                reader.ReadString("IfcInformation.EntityClass", ref entityClass);
                string typeClass = "";
                reader.ReadString("IfcInformation.TypeClass", ref typeClass);
                SetIfcEntityClassAndTypeClass(entityClass, typeClass, IfcSchemaVersionInfo.Versions.IFC2X3_TC1);
            }

            // These fields are read straight in by ref; what a missing key leaves in each field is
            // up to DictionaryReader.
            reader.ReadString("IfcInformation.Name", ref name);
            reader.ReadString("IfcInformation.LongName", ref longName);
            reader.ReadString("IfcInformation.ProfileName", ref profileName);
            reader.ReadString("IfcInformation.RevitFamilyName", ref revitFamilyName);
            reader.ReadString("IfcInformation.RevitTypeName", ref revitTypeName);
            reader.ReadString("IfcInformation.RevitUniqueID", ref revitUniqueID);
            // The list is read into in place, so propertySet must be non-null at this point.
            propertySet.Read(reader);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the using the specified writer.
        /// </summary>
        /// <param name="writer">The IfcInformation object.</param>
        public void Write(DictionaryWriter writer)
        {
            // Writes the key names that Read expects. Entries are numbered from 0 in the
            // dictionary's enumeration order, so an index is not tied to a particular version.
            writer.WriteBoolean("IfcInformation.IsAutoSelect", isAutoSelect);

            int itemCount = 0;
            foreach (IfcSchemaVersionInfo.Versions version in entityClassDic.Keys)
            {
                writer.WriteEnum<IfcSchemaVersionInfo.Versions>("IfcInformation.EntityClass" + itemCount + ".Version", version);
                writer.WriteString("IfcInformation.EntityClass" + itemCount + ".Value", entityClassDic[version]);
                itemCount++;
            }
            // The count is written after its entries and equals the number of keys in the
            // dictionary.
            writer.WriteInt32("IfcInformation.EntityClassCount", itemCount);

            itemCount = 0;
            foreach (IfcSchemaVersionInfo.Versions version in typeClassDic.Keys)
            {
                writer.WriteEnum<IfcSchemaVersionInfo.Versions>("IfcInformation.TypeClass" + itemCount + ".Version", version);
                writer.WriteString("IfcInformation.TypeClass" + itemCount + ".Value", typeClassDic[version]);
                itemCount++;
            }
            // These single-key entries match what Read falls back to when neither count key
            // exists. A missing or null IFC2X3_TC1 entry in either dictionary is written as "".
            writer.WriteString("IfcInformation.EntityClass", get_EntityClass(IfcSchemaVersionInfo.Versions.IFC2X3_TC1));
            writer.WriteString("IfcInformation.TypeClass", this[IfcSchemaVersionInfo.Versions.IFC2X3_TC1]);
            // TypeClassCount is written after the legacy keys, using the itemCount left by the
            // type loop.
            writer.WriteInt32("IfcInformation.TypeClassCount", itemCount);

            // Names go out from the raw fields, not the getters, so a null field reaches the
            // writer as null.
            writer.WriteString("IfcInformation.Name", name);
            writer.WriteString("IfcInformation.LongName", longName);
            writer.WriteString("IfcInformation.ProfileName", profileName);
            writer.WriteString("IfcInformation.RevitFamilyName", revitFamilyName);
            writer.WriteString("IfcInformation.RevitTypeName", revitTypeName);
            writer.WriteString("IfcInformation.RevitUniqueID", revitUniqueID);
            propertySet.Write(writer);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Equalses the using the specified source.
        /// </summary>
        /// <param name="source">The IfcInformation object.</param>
        /// <returns>true if equal.</returns>
        public bool Equals(IfcInformation source)
        {
            // Only the auto-select flag and the per-version class strings are compared; names,
            // Revit fields and the property set, debug values included, do not affect the result.
            if (source == null)
            {
                return false;
            }

            if (this.isAutoSelect != source.isAutoSelect)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Every value of the version enum is checked through the getters, so a missing key, a
            // null value and "" all compare as equal. For example, an object with no IFC4 entries
            // equals one whose IFC4 entity class is "", as long as everything else matches.
            foreach (IfcSchemaVersionInfo.Versions version in Enum.GetValues(typeof(IfcSchemaVersionInfo.Versions)))
            {
                if (this.get_EntityClass(version) != source.get_EntityClass(version))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (this[version] != source[version])
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Gets the IfcEntityClass object using the specified IFC schema version.
        /// </summary>
        /// <param name="version">The IFC schema version.</param>
        /// <returns>The IfcEntityClass object.</returns>
        public IfcEntityClass GetIfcEntityClass(IfcSchemaVersionInfo.Versions version)
        {
            // Builds a fresh IfcEntityClass for the version from the parsed IDs, not from the
            // stored Name(ID) text. EntityClass and TypeClass are assigned before
            // InitIfcEntityInfos runs, and then assigned again with the text before the first '.'
            // of each ID.
            IfcEntityClass ifcEntityClass = new IfcEntityClass(version);

            ifcEntityClass.EntityClass = get_EntityClassID(version);
            ifcEntityClass.TypeClass = get_TypeClassID(version);
            ifcEntityClass.InitIfcEntityInfos();

            string[] elements;
            if (!string.IsNullOrEmpty(get_EntityClassID(version)))
            {
                var entityClassIDs = get_EntityClassID(version).Split('.');
                if (entityClassIDs.Length > 0)
                {
                    ifcEntityClass.EntityClass = entityClassIDs[0];
                }
            }

            if (!string.IsNullOrEmpty(get_TypeClassID(version)))
            {
                elements = get_TypeClassID(version).Split(new char[] { '.' });
                if (elements.Length > 0)
                {
                    ifcEntityClass.TypeClass = elements[0];
                }
            }

            GC.KeepAlive(this);
            return ifcEntityClass;
        }

        /// <summary>
        /// Sets the IfcEntityClassID and IfcTypeClassID.
        /// </summary>
        /// <param name="entityClassID">The IfcEntityClassID.</param>
        /// <param name="typeClassID">The IfcTypeClassID.</param>
        /// <param name="version">The IFC schema version.</param>
        public void SetIfcEntityClassIDAndTypeClassID(string entityClassID, string typeClassID, IfcSchemaVersionInfo.Versions version)
        {
            // The ID is wrapped as Name(ID) only if Application.IfcEntityInfosDic knows it for
            // this version; an empty or unknown ID leaves any earlier entity class for the version
            // in place, while the type ID is stored as given.
            SetIfcEntityClassID(entityClassID, version);
            typeClassDic[version] = typeClassID;
            GC.KeepAlive(this);

            // Only IFC2X3_TC1 and IFC4 are paired: IFC2X3_TC1 maps to IFC4, and any other version
            // maps to IFC2X3_TC1.
            IfcSchemaVersionInfo.Versions otherVersion = version == IfcSchemaVersionInfo.Versions.IFC2X3_TC1 ?
                IfcSchemaVersionInfo.Versions.IFC4 : IfcSchemaVersionInfo.Versions.IFC2X3_TC1;

            // The match is exact, trailing '.' included. The other version then gets the same IDs,
            // and the entity ID again passes the lookup in SetIfcEntityClassID.
            if (entityClassID == "IfcCovering.CEILING.")
            {
                // IfcCovering.CEILING.は、型（IfcType）の情報が無いのでそのまま設定
                SetIfcEntityClassID(entityClassID, otherVersion);
                typeClassDic[otherVersion] = typeClassID;
                GC.KeepAlive(this);
            }
            else
            {
                // 他方のIFCスキーマバージョンのEntityClassIDとTypeClassIDが取得できなかったので、
                // SetIfcEntityClassAndTypeClassForOtherVersionメソッドで取得
                SetIfcEntityClassAndTypeClassForOtherVersion(entityClassID, typeClassID, otherVersion);
            }
        }

        /// <summary>
        /// Sets the IfcEntityClass and IfcTypeClass.
        /// </summary>
        /// <param name="entityClass">The IfcEntityClass.</param>
        /// <param name="typeClass">The IfcTypeClass.</param>
        /// <param name="version">The IFC  schema version.</param>
        public void SetIfcEntityClassAndTypeClass(string entityClass, string typeClass, IfcSchemaVersionInfo.Versions version)
        {
            // The given strings are stored for this version exactly as passed, with no lookup;
            // this is also the path Read takes for legacy data.
            entityClassDic[version] = entityClass;
            GC.KeepAlive(this);
            typeClassDic[version] = typeClass;
            GC.KeepAlive(this);

            string entityClassID = "";
            // An empty or null entity class stops here, so the other version keeps whatever it
            // held before.
            if (string.IsNullOrEmpty(entityClass) == true)
            {
                GC.KeepAlive(this);
                return;
            }

            // Same parse as get_EntityClassID: "Slab(IfcSlab)" yields "IfcSlab". Text without '('
            // leaves the ID as "", and the derivation below then runs with that empty ID.
            string[] strArray1 = entityClass.Split(new char[] { '(' });
            if (strArray1.Length >= 2)
            {
                string[] strArray2 = strArray1[1].Replace(")", "").Split(new char[] { '.' });
                if (strArray2.Length >= 0)
                {
                    entityClassID = strArray2[0];
                }
            }

            IfcSchemaVersionInfo.Versions otherVersion = version == IfcSchemaVersionInfo.Versions.IFC2X3_TC1 ?
                IfcSchemaVersionInfo.Versions.IFC4 : IfcSchemaVersionInfo.Versions.IFC2X3_TC1;

            // Unlike SetIfcEntityClassIDAndTypeClassID, this is a substring test on the full text,
            // so "Ceiling(IfcCovering.CEILING.)" matches and is copied verbatim to the other
            // version.
            if (entityClass.Contains("IfcCovering.CEILING."))
            {
                // IfcCovering.CEILING.は、型（IfcType）の情報が無いのでそのまま設定
                entityClassDic[otherVersion] = entityClass;
                GC.KeepAlive(this);
                typeClassDic[otherVersion] = typeClass;
                GC.KeepAlive(this);
            }
            else
            {
                // 他方のIFCスキーマバージョンのEntityClassとTypeClassが取得できなかったので、
                // SetIfcEntityClassAndTypeClassForOtherVersionメソッドで取得
                SetIfcEntityClassAndTypeClassForOtherVersion(entityClassID, typeClass, otherVersion);
            }
        }

        /// <summary>
        /// Converts the IFC entity class ID and IFC type class ID for IFC2X3.
        /// </summary>
        /// <param name="entityClassID">The reference to IFC entity class ID.</param>
        /// <param name="typeClassID">The reference to IFC type class ID.</param>
        /// <returns>true if conversion is possible.</returns>
        private bool ConvertEntityClassIDAndTypeClassIDForIfc2x3(ref string entityClassID, ref string typeClassID)
        {
            // 不透過性のIFCエンティティクラスの場合はIFC2X3_TC1では、IfcBuildingElementProxyに変換
            if (entityClassID == "IfcChimney" || entityClassID == "IfcShadingDevice")
            {
                // Renames IDs onto a broader IFC2X3_TC1 entity; for example "IfcChimney" becomes
                // "IfcBuildingElementProxy" and "IfcCableFitting" becomes "IfcFlowFitting". Every
                // match also clears the type ID and returns true.
                entityClassID = "IfcBuildingElementProxy";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (entityClassID == "IfcCableFitting")
            {
                entityClassID = "IfcFlowFitting";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (entityClassID == "IfcProtectiveDeviceTrippingUnit" || entityClassID == "IfcUnitaryControlElement")
            {
                entityClassID = "IfcDistributionControlElement";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (entityClassID == "IfcBurner" || entityClassID == "IfcEngine" || entityClassID == "IfcSolarDevice")
            {
                entityClassID = "IfcEnergyConversionDevice";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (entityClassID == "IfcElectricDistributionBoard")
            {
                entityClassID = "IfcElectricDistributionPoint";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (entityClassID == "IfcAudioVisualAppliance" || entityClassID == "IfcCommunicationsAppliance" || entityClassID == "IfcMedicalDevice")
            {
                entityClassID = "IfcFlowTerminal";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }

            // No mapping applies: both refs are left unchanged and false is returned.
            return false;
        }

        /// <summary>
        /// Converts the IFC entity class ID and IFC type class ID for IFC4.
        /// </summary>
        /// <param name="entityClassID">The reference to IFC entity class ID.</param>
        /// <param name="typeClassID">The reference to IFC type class ID.</param>
        /// <returns>true if conversion is possible.</returns>
        private bool ConvertEntityClassIDAndTypeClassIDForIfc4_0(ref string entityClassID, ref string typeClassID)
        {
            // The IFC4 direction renames three IDs, for example "IfcEquipmentElement" to
            // "IfcDistributionElement". Each match clears the type ID and returns true.
            // "IfcElectricDistributionPoint" and "IfcElectricDistributionBoard" map to each other
            // across the two tables.
            if (entityClassID == "IfcElectricDistributionPoint")
            {
                entityClassID = "IfcElectricDistributionBoard";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (entityClassID == "IfcEquipmentElement")
            {
                entityClassID = "IfcDistributionElement";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }
            else if (entityClassID == "IfcBuildingElementComponent")
            {
                entityClassID = "IfcBuildingElementPart";
                typeClassID = "";
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the IfcClassEntity and IfcTypeClass for other version.
        /// </summary>
        /// <param name="entityClassID">The IfcEntityClassID.</param>
        /// <param name="typeClassID">The IfcTypeClassID.</param>
        /// <param name="otherVersion">The other IFC schema version.</param>
        private void SetIfcEntityClassAndTypeClassForOtherVersion(string entityClassID, string typeClassID, IfcSchemaVersionInfo.Versions otherVersion)
        {
            // version is the schema the IDs came from, the opposite of otherVersion; it is used
            // for the child-class search and for the final verbatim copy. Each successful step
            // below writes both dictionaries for otherVersion and returns, so the first match
            // wins.
            IfcSchemaVersionInfo.Versions version = otherVersion == IfcSchemaVersionInfo.Versions.IFC2X3_TC1 ?
                IfcSchemaVersionInfo.Versions.IFC4 : IfcSchemaVersionInfo.Versions.IFC2X3_TC1;
            IfcEntityInfo ifcEntityInfo;

            // With a type ID, the steps try in order the exact entity and type pair, then the
            // parent entity of the type, then the entity alone with the type dropped. The last two
            // accept only a non-abstract entry of kind eEntity.
            if (string.IsNullOrEmpty(typeClassID) == false)
            {
                // TypeClassIDが取得できたとき
                // オリジナルデータで、EntityClassIDとTypeClassIDの情報を軸にして、それがそのまま使えるか判定
                ifcEntityInfo = Application.IfcEntityInfosDic[otherVersion].GetIfcEntityInfo(entityClassID, typeClassID);
                if (ifcEntityInfo != null)
                {
                    // The name comes from the other version's table, while the ID in parentheses
                    // is the one passed in.
                    entityClassDic[otherVersion] = ifcEntityInfo.Name + "(" + entityClassID + ")";
                    typeClassDic[otherVersion] = typeClassID;
                    GC.KeepAlive(this);
                    return;
                }

                // オリジナルデータで、TypeClassIDのIFCエンティティクラス（型）が、派生しないものであればOK
                ifcEntityInfo =
                    Application.IfcEntityInfosDic[otherVersion].GetParentIfcEntityInfo(typeClassID);
                if (ifcEntityInfo != null &&
                    ifcEntityInfo.EntityType == IfcEntityInfo.EntityTypes.eEntity && ifcEntityInfo.IsAbstract == false)
                {
                    // Here the parentheses hold the parent's Id, so the stored entity can differ
                    // from the one passed in, while the type ID is kept.
                    entityClassDic[otherVersion] = ifcEntityInfo.Name + "(" + ifcEntityInfo.Id + ")";
                    typeClassDic[otherVersion] = typeClassID;
                    GC.KeepAlive(this);
                    return;
                }

                // オリジナルデータで、EntityClassIDのIFCエンティティクラス（大分類要素）が、派生しないものであればOK、型は使用しない
                ifcEntityInfo =
                    Application.IfcEntityInfosDic[otherVersion].GetIfcEntityInfo(entityClassID);
                if (ifcEntityInfo != null && ifcEntityInfo.EntityType == IfcEntityInfo.EntityTypes.eEntity &&
                    ifcEntityInfo.IsAbstract == false)
                {
                    entityClassDic[otherVersion] = ifcEntityInfo.Name + "(" + entityClassID + ")";
                    // The entity alone fits the other version, so the type is stored as "".
                    typeClassDic[otherVersion] = "";
                    GC.KeepAlive(this);
                    return;
                }
            }
            else
            {
                // TypeClassIDが取得できなかったとき
                // オリジナルデータで、EntityClassIDのIFCエンティティクラス（大分類要素）が、派生しないものであればOK
                ifcEntityInfo =
                    Application.IfcEntityInfosDic[otherVersion].GetIfcEntityInfo(entityClassID);
                // Without a type ID, the entity alone is tried first, and the type stays "".
                if (ifcEntityInfo != null && ifcEntityInfo.EntityType == IfcEntityInfo.EntityTypes.eEntity &&
                    ifcEntityInfo.IsAbstract == false)
                {
                    entityClassDic[otherVersion] = ifcEntityInfo.Name + "(" + entityClassID + ")";
                    typeClassDic[otherVersion] = "";
                    GC.KeepAlive(this);
                    return;
                }

                // オリジナルデータで、EntityClassIDをもとに、親子関係から取得
                // 昔のIfcElementと使用場面が同じであるような例を探す
                string findEntityClassID = "";
                // Next the source version's table is searched. If the entity has exactly one child
                // class, the Id of a child of kind ePredefinedType is taken, and that Id's parent
                // in the other version's table is used when the parent is a concrete entity.
                ifcEntityInfo =
                    Application.IfcEntityInfosDic[version].GetIfcEntityInfo(entityClassID);
                if (ifcEntityInfo != null && ifcEntityInfo.ChildClassCount == 1)
                {
                    foreach (IfcEntityInfo childIfcEntityInfo in ifcEntityInfo.ChildClassList.Values)
                    {
                        if (childIfcEntityInfo.EntityType == IfcEntityInfo.EntityTypes.ePredefinedType)
                        {
                            findEntityClassID = childIfcEntityInfo.Id;
                        }
                    }
                }

                if (string.IsNullOrEmpty(findEntityClassID) == false)
                {
                    ifcEntityInfo = Application.IfcEntityInfosDic[otherVersion].GetParentIfcEntityInfo(findEntityClassID);
                    if (ifcEntityInfo != null && ifcEntityInfo.EntityType == IfcEntityInfo.EntityTypes.eEntity && ifcEntityInfo.IsAbstract == false)
                    {
                        entityClassDic[otherVersion] = ifcEntityInfo.Name + "(" + ifcEntityInfo.Id + ")";
                        typeClassDic[otherVersion] = "";
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }

            // ここまで来ると、検出不能。

            // EntityClass IDが見つからなかったのでバージョンに合わせて入れ替えを探す
            if (otherVersion == IfcSchemaVersionInfo.Versions.IFC2X3_TC1)
            {
                // Nothing matched, so the ID goes through the rename table for the target version.
                // The bool result is not used, and an ID with no mapping goes on unchanged to the
                // lookup below.
                ConvertEntityClassIDAndTypeClassIDForIfc2x3(ref entityClassID, ref typeClassID);
            }
            else
            {
                ConvertEntityClassIDAndTypeClassIDForIfc4_0(ref entityClassID, ref typeClassID);
            }

            // For an unchanged ID this repeats the pair lookup tried first; after a rename, the
            // type ID is "", so the renamed entity is tested with an empty type.
            ifcEntityInfo =
                Application.IfcEntityInfosDic[otherVersion].GetIfcEntityInfo(entityClassID, typeClassID);
            if (ifcEntityInfo != null)
            {
                entityClassDic[otherVersion] = ifcEntityInfo.Name + "(" + entityClassID + ")";
                typeClassDic[otherVersion] = typeClassID;
                GC.KeepAlive(this); // Don't aggressive optimization.
            }
            else
            {
                // 検出できないときはコピーして終了
                entityClassDic[otherVersion] = get_EntityClass(version);
                // Together with the entity copy just before it, the source version's stored texts
                // are copied unchanged, and a missing source entry becomes "".
                typeClassDic[otherVersion] = this[version];
                GC.KeepAlive(this); // Don't aggressive optimization.
            }
        }

        /// <summary>
        /// Sets the IfcEntityClassID.
        /// </summary>
        /// <param name="entityClassID">The IfcEntityClassID.</param>
        /// <param name="version">The IFC schema version.</param>
        private void SetIfcEntityClassID(string entityClassID, IfcSchemaVersionInfo.Versions version)
        {
            // An empty or null ID returns without touching the dictionary, so an earlier entry for
            // the version survives.
            if (string.IsNullOrEmpty(entityClassID) == true)
            {
                GC.KeepAlive(this);
                return;
            }

            IfcEntityInfo ifcEntityInfo =
                Application.IfcEntityInfosDic[version].GetIfcEntityInfo(entityClassID);
            // An ID unknown for this version in Application.IfcEntityInfosDic is also ignored
            // rather than stored bare.
            if (ifcEntityInfo != null)
            {
                entityClassDic[version] = ifcEntityInfo.Name + "(" + entityClassID + ")";
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the IfcTypeClassID.
        /// </summary>
        /// <param name="typeClassID">The IfcTypeClassID.</param>
        /// <param name="version">The IFC schema version.</param>
        private void SetIfcTypeClassID(string typeClassID, IfcSchemaVersionInfo.Versions version)
        {
            // Stores the ID as given, with no lookup and no change to the other version.
            typeClassDic[version] = typeClassID;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the IfcEntityClass.
        /// </summary>
        /// <param name="entityClass">The IfcEntityClass.</param>
        /// <param name="version">The IFC schema version.</param>
        private void SetIfcEntityClass(string entityClass, IfcSchemaVersionInfo.Versions version)
        {
            // Stores the text as given, with no Name(ID) wrapping and no derivation for the other
            // version.
            entityClassDic[version] = entityClass;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the IfcTypeClass.
        /// </summary>
        /// <param name="typeClass">The IfcTypeClass.</param>
        /// <param name="version">The IFC schema version.</param>
        private void SetIfcTypeClass(string typeClass, IfcSchemaVersionInfo.Versions version)
        {
            typeClassDic[version] = typeClass;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Determines if this object is IfcBeam.
        /// </summary>
        /// <returns>true if it is an IfcBeam.</returns>
        public bool IsIfcBeam()
        {
            // The test is a substring match on the whole IFC4 text, name and parentheses included,
            // so any text containing "IfcBeam", such as one with ID "IfcBeamStandardCase", counts.
            // With no IFC4 entry the getter gives "", and the result is false.
            if (EntityClassOfLatestVersion != null &&
                (EntityClassOfLatestVersion.Contains("IfcBeam") == true ||
                EntityClassOfLatestVersion.Contains("IfcBeamStandardCase") == true))
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Determines if this object is IfcColumn.
        /// </summary>
        /// <returns>true if it is an IfcColumn.</returns>
        public bool IsIfcColumn()
        {
            // Same substring rule as IsIfcBeam, here on "IfcColumn".
            if (EntityClassOfLatestVersion != null &&
                (EntityClassOfLatestVersion.Contains("IfcColumn") == true ||
                EntityClassOfLatestVersion.Contains("IfcColumnStandardCase") == true))
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Determines if this object is IfcWall.
        /// </summary>
        /// <returns>true if it is an IfcWall.</returns>
        public bool IsIfcWall()
        {
            // Any IFC4 text containing "IfcWall" matches, for example one whose ID is
            // "IfcWallStandardCase".
            if (EntityClassOfLatestVersion != null &&
                EntityClassOfLatestVersion.Contains("IfcWall") == true)
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Determines if this object is IfcSlab.
        /// </summary>
        /// <returns>true if it is an IfcSlab.</returns>
        public bool IsIfcSlab()
        {
            // Only the IFC4 entry is consulted, so an element classified just for IFC2X3_TC1
            // returns false.
            if (EntityClassOfLatestVersion != null &&
                EntityClassOfLatestVersion.Contains("IfcSlab") == true)
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Determines if this object is IfcCovering.Ceiling.
        /// </summary>
        /// <returns>true if it is an IfcCovering.Ceiling.</returns>
        public bool IsIfcCoveringCeiling()
        {
            // The pattern has no trailing '.', unlike the checks in the class setters, so text
            // holding "IfcCovering.CEILING" anywhere matches.
            if (EntityClassOfLatestVersion != null &&
                EntityClassOfLatestVersion.Contains("IfcCovering.CEILING") == true)
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Determines if this object is a IfcFooting.
        /// </summary>
        /// <returns>true if it is an IfcFooting.</returns>
        public bool IsIfcFooting()
        {
            // Substring match on the IFC4 text, as in the checks above.
            if (EntityClassOfLatestVersion != null &&
                EntityClassOfLatestVersion.Contains("IfcFooting") == true)
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Determines if it is a IfcRoof.
        /// </summary>
        /// <returns>true if it is an IfcRoof.</returns>
        public bool IsIfcRoof()
        {
            // As with the other checks, a match in the name part of the Name(ID) text counts as
            // much as a match in the ID.
            if (EntityClassOfLatestVersion != null &&
                EntityClassOfLatestVersion.Contains("IfcRoof") == true)
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }
    }
}
