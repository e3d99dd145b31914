/*
 * Stores insert lengths for one pipe as tables keyed first by a length-type name and then by size,
 * each size mapping to one insert length. Values come in from XML elements, a binary stream or
 * SetInsertLength. They go out through lookup, XML or binary writing, cloning and change
 * comparison. Sizes are doubles matched exactly as dictionary keys, so a lookup succeeds only with
 * the same value that was stored. The joint-level settings call GetInsertLength and the clear
 * methods on each pipe, and rely on a false result to fall back to their default entry.
 */
namespace ValleLia.Tools {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using ValleLia.Math;
    
    public class PipeInsertLengthPipeSettings {
        
        /// <summary>
        /// Maps a length-type name to a size → insert length table. A type can remain with an empty
        /// table after its sizes are cleared, and it is still counted, compared and saved.
        /// </summary>
        private Dictionary<string, Dictionary<double, double>> lengthTypes;
        
        /// <summary>
        /// Loads LengthType children, each holding Item children whose Size and Length attributes
        /// become one table entry. Other nodes are ignored, and a null element leaves the tables
        /// empty.
        /// </summary>
        public PipeInsertLengthPipeSettings(XmlElement xmlElement) {
            this.lengthTypes = new Dictionary<string, Dictionary<double, double>>();
            if (((xmlElement != null) 
                        && (xmlElement.ChildNodes != null))) {
                foreach (XmlNode xmlNode in xmlElement.ChildNodes) {
                    XmlElement xmlElement1 = (xmlNode as XmlElement);
                    if ((xmlElement1 == null)) {
                        continue;
                    }
                    if ((xmlElement1.Name == "LengthType")) {
                        string attribute = xmlElement1.GetAttribute("Name");
                        Dictionary<double, double> lengths = new Dictionary<double, double>();
                        foreach (XmlNode innerXmlNode in xmlElement1.ChildNodes) {
                            XmlElement innerXmlElement = (innerXmlNode as XmlElement);
                            if ((innerXmlElement == null)) {
                                continue;
                            }
                            if ((innerXmlElement.Name == "Item")) {
                                const string lengthKey = "Length";
                                const string sizeKey = "Size";
                                // A repeated Size overwrites the earlier Length, so the last Item
                                // wins.
                                lengths[StringConvert.ToDouble(innerXmlElement.GetAttribute(sizeKey))] = 
                                        StringConvert.ToDouble(innerXmlElement.GetAttribute(lengthKey));
                            }
                        }
                        // Types whose Name is missing or empty are dropped along with their items.
                        if ((string.IsNullOrEmpty(attribute) == false)) {
                            this.lengthTypes[attribute] = lengths;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else {
                GC.KeepAlive(this);
            }
        }
        
        public PipeInsertLengthPipeSettings() {
            this.lengthTypes = new Dictionary<string, Dictionary<double, double>>();
        }
        
        /// <summary>
        /// IndexerName gives this indexer the member name Lengths in metadata. It returns the live
        /// table, not a copy, so changes made through it alter these settings. An unknown type
        /// gives null, and a null type throws from ContainsKey.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Lengths")]
        public Dictionary<double, double> this[string type] {
            get {
                Dictionary<double, double> result;
                if (this.lengthTypes.ContainsKey(type)) {
                    result = this.lengthTypes[type];
                } else {
                    result = null;
                }
                GC.KeepAlive(this);
                return result;
            }
        }
        
        /// <summary>
        /// Builds a fresh list of the length-type names on each call, so callers can change the
        /// tables while walking it.
        /// </summary>
        public List<string> ConnectNames {
            get {
                List<string> result = new List<string>();
                foreach (string connectName in this.lengthTypes.Keys) {
                    result.Add(connectName);
                }
                GC.KeepAlive(this);
                return result;
            }
        }
        
        /// <summary>
        /// Succeeds only when the type exists and holds exactly this size. Example: if "A" holds 50
        /// → 30, a call for "A" and 50 writes 30 and returns true, while a call for 50.5 returns
        /// false. On false, insertLength is left as the caller passed it.
        /// </summary>
        public bool GetInsertLength(
                    string lengthType, 
                    double size, 
                    ref double insertLength) {
            if ((string.IsNullOrEmpty(lengthType) == false)) {
                if (this.lengthTypes.ContainsKey(lengthType)) {
                    Dictionary<double, double> insertLengths = this.lengthTypes[lengthType];
                    if (insertLengths.ContainsKey(size)) {
                        insertLength = insertLengths[size];
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Adds to the existing table of a named type; otherwise it creates and stores a new table.
        /// An empty name always takes the else branch, so any table already stored under the empty
        /// string is replaced by a fresh one before the value goes in.
        /// </summary>
        public void SetInsertLength(string lengthType, double size, double insertLength) {
            Dictionary<double, double> insertLengths;
            if (((string.IsNullOrEmpty(lengthType) == false) 
                        && this.lengthTypes.ContainsKey(lengthType))) {
                insertLengths = this.lengthTypes[lengthType];
            }
            else {
                insertLengths = new Dictionary<double, double>();
                this.lengthTypes[lengthType] = insertLengths;
            }
            insertLengths[size] = insertLength;
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Removes the size from every length type; the types themselves stay, possibly with empty
        /// tables.
        /// </summary>
        public void ClearInsertLength(double size) {
            // ConnectNames builds a new list on each access, and the names do not change inside
            // the loop, so count and index stay consistent.
            for (int i = 0; (i < this.ConnectNames.Count); i = (i + 1)) {
                Dictionary<double, double> lengths = this[this.ConnectNames[i]];
                if (((lengths != null) 
                            && lengths.ContainsKey(size))) {
                    lengths.Remove(size);
                }
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Unknown types and missing sizes are ignored without error.
        /// </summary>
        public void ClearInsertLength(string lengthType, double size) {
            Dictionary<double, double> insertLengths = this[lengthType];
            if (((insertLengths != null) 
                        && insertLengths.ContainsKey(size))) {
                insertLengths.Remove(size);
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Writes one LengthType element per type, in the parent's namespace and named by its key,
        /// with one Item per size holding Size and Length; this is the shape the XML constructor
        /// reads. Numbers use double.ToString(), which follows the current culture's number format.
        /// The method always returns true.
        /// </summary>
        public bool Save(XmlDocument doc, XmlElement xmlElement) {
            foreach (string type in this.lengthTypes.Keys) {
                const string lengthTypeElementKey = "LengthType";
                XmlElement lengthTypeElement = doc.CreateElement(lengthTypeElementKey, xmlElement.NamespaceURI);
                if ((lengthTypeElement != null)) {
                    xmlElement.AppendChild(lengthTypeElement);
                    const string lengthTypeNameKey = "Name";
                    lengthTypeElement.SetAttribute(lengthTypeNameKey, type);
                }
                Dictionary<double, double> insertLengths = this.lengthTypes[type];
                foreach (double size in insertLengths.Keys) {
                    const string itemKey = "Item";
                    XmlElement itemElement = doc.CreateElement(itemKey, xmlElement.NamespaceURI);
                    if ((itemElement != null)) {
                        lengthTypeElement.AppendChild(itemElement);
                        const string sizeKey = "Size";
                        double key = size;
                        itemElement.SetAttribute(sizeKey, key.ToString());
                        const string lengthKey = "Length";
                        double insertLength = insertLengths[size];
                        itemElement.SetAttribute(lengthKey, insertLength.ToString());
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        
        /// <summary>
        /// Reads the layout Write produces: an Int32 type count, then for each type a
        /// length-prefixed name, an Int32 item count and that many size and length double pairs. A
        /// type read again replaces its earlier table, and counts of zero or less read nothing.
        /// </summary>
        public void Read(System.IO.BinaryReader reader) {
            int typeCount = reader.ReadInt32();
            if ((0 < typeCount)) {
                int i1 = typeCount;
                do {
                    string key = reader.ReadString();
                    Dictionary<double, double> dictionary = new Dictionary<double, double>();
                    // The table is stored before it is filled, so a type with zero items still
                    // appears, with an empty table.
                    this.lengthTypes[key] = dictionary;
                    int itemCount = reader.ReadInt32();
                    if ((0 < itemCount)) {
                        int i2 = itemCount;
                        do {
                            double size = reader.ReadDouble();
                            double length = reader.ReadDouble();
                            dictionary[size] = length;
                            i2 = (i2 - 1);
                        }
                        while ((i2 > 0));
                    }
                    i1 = (i1 - 1);
                }
                while ((i1 > 0));
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Each table's item count is written ahead of its pairs, so Read can tell where one type
        /// ends and the next begins.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer) {
            int count = this.lengthTypes.Count;
            writer.Write(count);
            foreach (string text in this.lengthTypes.Keys) {
                writer.Write(text);
                Dictionary<double, double> dictionary = this.lengthTypes[text];
                int itemCount = dictionary.Count;
                writer.Write(itemCount);
                foreach (double size in dictionary.Keys) {
                    writer.Write(size);
                    writer.Write(dictionary[size]);
                }
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Copies every inner table into a new dictionary, so the clone and this object share no
        /// tables; sizes and lengths are value types and are copied by value.
        /// </summary>
        public PipeInsertLengthPipeSettings Clone() {
            PipeInsertLengthPipeSettings result = new PipeInsertLengthPipeSettings();
            foreach (string text in this.lengthTypes.Keys) {
                Dictionary<double, double> dictionry = new Dictionary<double, double>();
                result.lengthTypes[text] = dictionry;
                Dictionary<double, double> dictionary2 = this.lengthTypes[text];
                foreach (double size in dictionary2.Keys) {
                    dictionry[size] = dictionary2[size];
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        
        /// <summary>
        /// Returns true at the first difference from the other settings: type count, a missing type
        /// name, a table's item count, a missing size or an unequal length. Example: if "A" holds
        /// 50 → 30 here and 50 → 32 there, the result is true, while identical tables give false.
        /// Lengths are compared with exact double equality.
        /// </summary>
        public bool IsAllDrawingUpdate(PipeInsertLengthPipeSettings newPipeInsertLengthPipeSettings) {
            int count = newPipeInsertLengthPipeSettings.lengthTypes.Count;
            if ((this.lengthTypes.Count != count)) {
                GC.KeepAlive(this);
                return true;
            }
            foreach (string typeName in this.lengthTypes.Keys) {
                if ((newPipeInsertLengthPipeSettings.lengthTypes.ContainsKey(typeName) == false)) {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // Counts match and every name here exists there, so both sides hold the same names and
            // the lookups below cannot miss.
            foreach (string typeName in this.lengthTypes.Keys) {
                Dictionary<double, double> dictionary = this.lengthTypes[typeName];
                Dictionary<double, double> dictionary2 = newPipeInsertLengthPipeSettings.lengthTypes[typeName];
                if ((dictionary.Count != dictionary2.Count)) {
                    GC.KeepAlive(this);
                    return true;
                }
                foreach (double size in dictionary.Keys) {
                    if ((newPipeInsertLengthPipeSettings.lengthTypes[typeName].ContainsKey(size) == false)) {
                        GC.KeepAlive(this);
                        return true;
                    }
                    if ((this.lengthTypes[typeName][size] != newPipeInsertLengthPipeSettings.lengthTypes[typeName][size])) {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
