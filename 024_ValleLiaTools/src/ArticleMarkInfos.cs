/*
 * Keeps article mark records keyed by their id, hands out new ids, and saves and restores the
 * whole set. Records live in a dictionary, so each id maps to at most one record and a second
 * record with the same id replaces the first. Load and Save use a SettingsProvider with keys under
 * key+"Info"+index+".", while Read and Write use DictionaryReader/DictionaryWriter with keys under
 * key+index+"." and no "Info". The stream and file methods wrap the SettingsProvider pair and turn
 * any exception into a false result. The newID counter is stored with the data and copied with it,
 * so ids stay unique after a reload or a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public class ArticleMarkInfos
    {
        /// <summary>
        /// Next id to try in Add. It is not advanced after an add, so the following Add finds it
        /// taken and probes past it. It is stored and restored under "NewID".
        /// </summary>
        private UInt32 newID;
        private Dictionary<UInt32, ArticleMarkInfo> dictionary;

        public ArticleMarkInfos()
        {
            this.dictionary = new Dictionary<UInt32, ArticleMarkInfo>();
        }

        public Dictionary<UInt32, ArticleMarkInfo>.KeyCollection Keys => this.dictionary.Keys;

        public Dictionary<UInt32, ArticleMarkInfo>.ValueCollection Values => this.dictionary.Values;

        /// <summary>
        /// Exposes the live dictionary, so callers can change records without going through Add or
        /// Remove.
        /// </summary>
        public Dictionary<UInt32, ArticleMarkInfo> Dictionary => this.dictionary;

        public Int32 Count => this.dictionary.Count;

        /// <summary>
        /// Scans every record and returns those matching both group id and name. The result is a
        /// new list in dictionary enumeration order, and it is empty when nothing matches.
        /// </summary>
        public List<ArticleMarkInfo> this[UInt32 groupID, String name]
        {
            get
            {
                ArticleMarkInfo articleMarkInfo;
                List<ArticleMarkInfo> list = new List<ArticleMarkInfo>();
                for (Dictionary<UInt32, ArticleMarkInfo>.ValueCollection.Enumerator enumerator = this.dictionary.Values.GetEnumerator(); enumerator.MoveNext();)
                {
                    articleMarkInfo = enumerator.Current;
                    if ((articleMarkInfo.GroupID == groupID) && (articleMarkInfo.Name == name))
                    {
                        list.Add(articleMarkInfo);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing, as the dictionary's own indexer
        /// would.
        /// </summary>
        public ArticleMarkInfo this[UInt32 id]
        {
            get
            {
                ArticleMarkInfo info = null;
                if (this.dictionary.TryGetValue(id, out info))
                {
                    return info;
                }
                return null;
            }
        }

        internal UInt32 Add(String name, Int16[] powerLines, Int16[] earthLines, Boolean emptyflag, String subscript
            , UInt32 constructID, List<UInt32> materialIDs
            )
        {
            // Ids start at 1, so 0 is never handed out here, and the loop skips every id already
            // in use. Example: records 1 and 2 exist and newID is 1. The loop climbs to 3, the
            // record is stored under 3 and 3 is returned. The next call starts at 3, finds it
            // taken and moves to 4.
            if (this.newID < 1)
            {
                this.newID = 1;
            }
            while (this.dictionary.ContainsKey(this.newID))
            {
                this.newID++;
            }
            ArticleMarkInfo info = new ArticleMarkInfo(this.newID);
            info.Name = name;
            info.PowerLines = powerLines;
            info.EarthLines = earthLines;
            info.EmptyPlumbing = emptyflag;
            info.Subscript = subscript;
            info.ConstructionID = constructID;
            info.AddMaterialIDs(materialIDs);
            this.Add(info);
            // The returned value equals info.ID, because newID is not changed after the record is
            // built.
            return this.newID;
        }

        internal void Add(ArticleMarkInfo info)
        {
            // Overwrites any record with the same id instead of throwing, and leaves newID alone.
            // A record stored here with an id at or above newID is simply skipped later by the
            // probe loop in the other Add.
            this.dictionary[info.ID] = info;
        }

        internal void Remove(UInt32 id)
        {
            this.dictionary.Remove(id);
        }

        internal void Clear()
        {
            this.dictionary.Clear();
        }

        public Boolean Contains(UInt32 id)
        {
            return this.dictionary.ContainsKey(id);
        }

        /// <summary>
        /// Collects the id of every record whose Name equals name by ordinal string equality. The
        /// Contains check keeps each id in the list at most once.
        /// </summary>
        public List<UInt32> Find(String name)
        {
            ArticleMarkInfo articleMarkInfo;
            List<UInt32> list = new List<UInt32>();
            for (Dictionary<UInt32, ArticleMarkInfo>.ValueCollection.Enumerator enumerator = this.dictionary.Values.GetEnumerator(); enumerator.MoveNext();)
            {
                articleMarkInfo = enumerator.Current;
                if ((articleMarkInfo.Name == name) && !list.Contains(articleMarkInfo.ID))
                {
                    list.Add(articleMarkInfo.ID);
                }
            }
            return list;
        }

        public Boolean Load(SettingsProvider setting, String key)
        {
            String name1;
            String name;
            ArticleMarkInfo info;
            Int32 index3;
            Int32 index2;
            Int16[] numArray2;
            Int16[] numArray;
            UInt32 id;
            Int32 index;
            String name8;
            String name7;
            String name6;
            String name5;
            String name4;
            name8 = name7 = name6 = name5 = (name4 = (String)null);
            // Clearing happens before the null check, so a null provider leaves the collection
            // empty and returns false.
            this.dictionary.Clear();
            if (setting == null)
            {
                return false;
            }
            // Each local is primed before its GetValue call, NewID with 1 and Count with 0, and
            // whatever GetValue leaves in it becomes the stored value.
            UInt32 value = 1;
            setting.GetValue(key + "NewID", ref value);
            this.newID = value;
            Int32 count = 0;
            setting.GetValue(key + "Count", ref count);
            index = 0;
            // A Count of zero or less reads no records, because the do-while is entered only for a
            // positive count.
            if (0 < count)
            {
                do
                {
                    name1 = ".";
                    // Example: with key "Marks" and index 0 the prefix is "MarksInfo0.", giving
                    // keys such as "MarksInfo0.ID", "MarksInfo0.Name" and
                    // "MarksInfo0.MaterialID0".
                    name = key + "Info" + index + name1;
                    id = 0;
                    String name3 = name + "ID";
                    setting.GetValue(name3, ref id);
                    // The record is built with the stored ID, and the dictionary key below is that
                    // ID too, not the loop index.
                    info = new ArticleMarkInfo(id);
                    UInt32 groupID = 0;
                    String name2 = name + "GroupID";
                    setting.GetValue(name2, ref groupID);
                    info.SetGroupID(groupID);
                    name4 = "";
                    String name12 = name + "Name";
                    setting.GetValue(name12, ref name4);
                    info.Name = name4;
                    name8 = "";
                    String name13 = name + "Subscript";
                    setting.GetValue(name13, ref name8);
                    info.Subscript = name8;
                    // PowerLines and EarthLines are stored as comma-separated text, primed with
                    // "2" and "0". When SplitToInt16 returns null, the record keeps the arrays its
                    // constructor set.
                    name6 = "2";
                    String name11 = name + "PowerLines";
                    setting.GetValue(name11, ref name6);
                    numArray = ValleLia.Math.StringConvert.SplitToInt16(name6, ',');
                    if (numArray != null)
                    {
                        info.PowerLines = numArray;
                    }
                    name7 = "0";
                    String name10 = name + "EarthLines";
                    setting.GetValue(name10, ref name7);
                    numArray2 = ValleLia.Math.StringConvert.SplitToInt16(name7, ',');
                    if (numArray2 != null)
                    {
                        info.EarthLines = numArray2;
                    }
                    Boolean value2 = false;
                    String name9 = name + "EmptyPlumbing";
                    setting.GetValue(name9, ref value2);
                    info.EmptyPlumbing = value2;
                    UInt32 construciontID = 0;
                    String name15 = name + "ConstructionID";
                    setting.GetValue(name15, ref construciontID);
                    info.ConstructionID = construciontID;
                    index3 = 0;
                    String name16 = name + "MaterialCount";
                    setting.GetValue(name16, ref index3);
                    index2 = 0;
                    // Material ids are appended in stored order, from MaterialID0 up to
                    // MaterialCount-1. A count of zero or less adds none.
                    if (0 < index3)
                    {
                        do
                        {
                            UInt32 value3 = 0;
                            String name17 = (name + "MaterialID") + index2;
                            setting.GetValue(name17, ref value3);
                            info.AddMaterialID(value3);
                            index2++;
                        } while (index2 < index3);
                    }
                    name5 = "";
                    String name14 = name + "ConstructionName";
                    setting.GetValue(name14, ref name5);
                    info.ConstructionName = name5;
                    // A later entry with the same stored ID replaces an earlier one, so the
                    // dictionary can end up with fewer records than Count.
                    this.dictionary[id] = info;
                    index++;
                } while (index < count);
            }
            return true;
        }

        /// <summary>
        /// Reads the file with an empty key prefix through Read(Stream). A missing file or any
        /// other exception is caught and yields false.
        /// </summary>
        public Boolean Load(String filename)
        {
            Boolean loaded;
            System.IO.FileStream fileStream;
            loaded = false;
            try
            {
                using (fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    loaded = this.Read(fileStream, "");
                    fileStream.Close();
                }
            }
            catch (Exception)
            {
            }
            return loaded;
        }

        public Boolean Save(SettingsProvider setting, String key)
        {
            String name;
            ArticleMarkInfo info;
            Int32 index;
            Int32 index2;
            String name2;
            String name3;
            Int32 count;
            String name4;
            UInt32 constructionID;
            String name5;
            Boolean isEmptyPlumbing;
            String name6;
            String name7;
            String name8;
            String name9;
            String name10;
            String name11;
            String name12;
            UInt32 groupID;
            String name13;
            UInt32 id2;
            String name14;
            Int32 count2;
            String name15;
            String name16;
            UInt32 key2;
            String name17;
            // Writes NewID and Count first, then one block per record, numbered by enumeration
            // order rather than by id. Indices therefore run densely from 0 to Count-1, which is
            // the range Load walks back over.
            setting.SetValue<UInt32>((key + "NewID"), this.newID);
            count = this.Count;
            setting.SetValue<Int32>((key + "Count"), count);
            index = 0;
            using (Dictionary<UInt32, ArticleMarkInfo>.ValueCollection.Enumerator enumerator = this.dictionary.Values.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        info = enumerator.Current;
                        name13 = ".";
                        name = key + "Info" + index + name13;
                        id2 = info.ID;
                        name14 = name + "ID";
                        setting.SetValue<UInt32>(name14, id2);
                        groupID = info.GroupID;
                        name15 = name + "GroupID";
                        setting.SetValue<UInt32>(name15, groupID);
                        name10 = info.Name;
                        name16 = name + "Name";
                        setting.SetValue(name16, name10);
                        name8 = info.Subscript;
                        name9 = name + "Subscript";
                        setting.SetValue(name9, name8);
                        // Arrays are joined with ',' so that SplitToInt16 in Load splits them back
                        // into the same values.
                        name7 = ValleLia.Math.StringConvert.Join<Int16>(info.PowerLines, ',');
                        name6 = name + "PowerLines";
                        setting.SetValue(name6, name7);
                        name5 = ValleLia.Math.StringConvert.Join<Int16>(info.EarthLines, ',');
                        name4 = name + "EarthLines";
                        setting.SetValue(name4, name5);
                        isEmptyPlumbing = info.EmptyPlumbing;
                        name3 = name + "EmptyPlumbing";
                        setting.SetValue<Boolean>(name3, isEmptyPlumbing);
                        constructionID = info.ConstructionID;
                        name2 = name + "ConstructionID";
                        setting.SetValue<UInt32>(name2, constructionID);
                        count2 = info.MaterialIDs.Count;
                        name12 = name + "MaterialCount";
                        setting.SetValue<Int32>(name12, count2);
                        index2 = 0;
                        // Each material id is written under MaterialID plus its position in the
                        // list, matching the loop in Load.
                        using (List<UInt32>.Enumerator enumerator2 = info.MaterialIDs.GetEnumerator())
                        {
                            if (enumerator2.MoveNext())
                            {
                                do
                                {
                                    key2 = enumerator2.Current;
                                    name11 = (name + "MaterialID") + index2;
                                    setting.SetValue<UInt32>(name11, key2);
                                    index2++;
                                } while (enumerator2.MoveNext());
                            }
                        }
                        index++;
                        name17 = info.ConstructionName;
                        name10 = name + "ConstructionName";
                        setting.SetValue(name10, name17);
                    } while (enumerator.MoveNext());
                }
            }
            return true;
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one before Write runs. Any
        /// exception is caught and yields false.
        /// </summary>
        public Boolean Save(String filename)
        {
            Boolean saved;
            System.IO.FileStream fileStream;
            saved = false;
            try
            {
                using (fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    saved = this.Write(fileStream, "");
                    fileStream.Close();
                }
            }
            catch (Exception)
            {
            }
            return saved;
        }

        /// <summary>
        /// Reads the layout Write produces, with each record under key+index+".". Example: key "M"
        /// and index 2 give "M2.ID" and "M2.MaterialID0". ConstructionName is not part of this
        /// layout.
        /// </summary>
        public void Read(DictionaryReader reader, String key)
        {
            String name;
            ArticleMarkInfo info;
            Int32 index3;
            Int32 index2;
            Int16[] numArray2;
            Int16[] numArray;
            UInt32 id = 0;
            Int32 index;
            String name8;
            String name7;
            String name6;
            String name5;
            String name4;
            name8 = name7 = name6 = name5 = (name4 = (String)null);
            this.dictionary.Clear();
            // newID is read straight into the field by reference, with no local default.
            reader.ReadUInt32(key + "NewID", ref this.newID);
            Int32 count = 0;
            reader.ReadInt32(key + "Count", ref count);
            index = 0;
            UInt32 groupID = 0;
            if (0 < count)
            {
                do
                {
                    String name1 = ".";
                    name = key + index + name1;
                    reader.ReadUInt32(name + "ID", ref id);
                    info = new ArticleMarkInfo(id);
                    reader.ReadUInt32(name + "GroupID", ref groupID);
                    info.SetGroupID(groupID);
                    name4 = null;
                    reader.ReadString(name + "Name", ref name4);
                    info.Name = name4;
                    name8 = null;
                    reader.ReadString(name + "Subscript", ref name8);
                    info.Subscript = name8;
                    name6 = null;
                    reader.ReadString(name + "PowerLines", ref name6);
                    numArray = ValleLia.Math.StringConvert.SplitToInt16(name6, ',');
                    if (numArray != null)
                    {
                        info.PowerLines = numArray;
                    }
                    name7 = null;
                    reader.ReadString(name + "EarthLines", ref name7);
                    numArray2 = ValleLia.Math.StringConvert.SplitToInt16(name7, ',');
                    if (numArray2 != null)
                    {
                        info.EarthLines = numArray2;
                    }
                    Boolean value = false;
                    reader.ReadBoolean(name + "EmptyPlumbing", ref value);
                    info.EmptyPlumbing = value;
                    // ConstructionID is primed with 1 here, whereas Load primes it with 0.
                    UInt32 constructionID = 1;
                    reader.ReadUInt32(name + "ConstructionID", ref constructionID);
                    info.ConstructionID = constructionID;
                    index3 = 0;
                    reader.ReadInt32(name + "MaterialCount", ref index3);
                    index2 = 0;
                    if (0 < index3)
                    {
                        do
                        {
                            UInt32 materialID = 0;
                            reader.ReadUInt32((name + "MaterialID") + index2, ref materialID);
                            info.AddMaterialID(materialID);
                            index2++;
                        } while (index2 < index3);
                    }
                    // As in Load, records are keyed by their stored ID, so duplicate IDs collapse
                    // into one entry.
                    this.dictionary[id] = info;
                    index++;
                } while (index < count);
            }
        }

        /// <summary>
        /// Clears before parsing, so a failed read leaves an empty collection. The result is true
        /// once the provider parses and Load runs without throwing; Load's own return value is not
        /// used.
        /// </summary>
        public Boolean Read(System.IO.Stream stream, String key)
        {
            SettingsProvider provider;
            Boolean loaded;
            this.dictionary.Clear();
            loaded = false;
            provider = new SettingsProvider();
            try
            {
                provider.Read(stream);
                this.Load(provider, key);
                loaded = true;
            }
            catch (Exception)
            {
            }
            return loaded;
        }

        /// <summary>
        /// Writes NewID and Count, then each record's fields in dictionary enumeration order under
        /// key+index+".", with materials as MaterialID0 and upward. Read restores records by stored
        /// ID, so the index is only a slot number and the record order is not kept.
        /// </summary>
        public void Write(DictionaryWriter writer, String key)
        {
            String name;
            ArticleMarkInfo info;
            Int32 index;
            Int32 index2;
            String name2;
            String name3;
            String name4;
            UInt32 key2;
            String name5;
            String name6;
            String name7;
            String name8;
            String name9;
            String name10;
            String name11;
            String name12;
            UInt32 newIDValue = this.newID;
            writer.WriteUInt32(key + "NewID", newIDValue);
            name11 = "Count";
            writer.WriteInt32(key + name11, this.Count);
            index = 0;
            using (Dictionary<UInt32, ArticleMarkInfo>.ValueCollection.Enumerator enumerator = this.dictionary.Values.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        info = enumerator.Current;
                        name10 = ".";
                        name = key + index + name10;
                        name8 = "ID";
                        writer.WriteUInt32(name + name8, info.ID);
                        name7 = "GroupID";
                        writer.WriteUInt32(name + name7, info.GroupID);
                        name4 = "Name";
                        writer.WriteString(name + name4, info.Name);
                        name3 = "Subscript";
                        writer.WriteString(name + name3, info.Subscript);
                        name2 = "PowerLines";
                        writer.WriteString(name + name2, ValleLia.Math.StringConvert.Join<Int16>(info.PowerLines, ','));
                        name12 = "EarthLines";
                        writer.WriteString(name + name12, ValleLia.Math.StringConvert.Join<Int16>(info.EarthLines, ','));
                        name9 = "EmptyPlumbing";
                        writer.WriteBoolean(name + name9, info.EmptyPlumbing);
                        name6 = "ConstructionID";
                        writer.WriteUInt32(name + name6, info.ConstructionID);
                        name5 = "MaterialCount";
                        writer.WriteInt32(name + name5, info.MaterialIDs.Count);
                        index2 = 0;
                        using (List<UInt32>.Enumerator enumerator2 = info.MaterialIDs.GetEnumerator())
                        {
                            if (enumerator2.MoveNext())
                            {
                                do
                                {
                                    key2 = enumerator2.Current;
                                    writer.WriteUInt32((name + "MaterialID") + index2, key2);
                                    index2++;
                                } while (enumerator2.MoveNext());
                            }
                        }
                        index++;
                    } while (enumerator.MoveNext());
                }
            }
        }

        /// <summary>
        /// Builds the whole set in a fresh provider through Save, then serializes it to the stream.
        /// Any exception is caught and yields false.
        /// </summary>
        public Boolean Write(System.IO.Stream stream, String key)
        {
            SettingsProvider provider;
            Boolean written;
            provider = null;
            written = false;
            try
            {
                provider = new SettingsProvider();
                this.Save(provider, key);
                provider.Write(stream);
                written = true;
            }
            catch (Exception)
            {
            }
            return written;
        }

        public void Copy(ArticleMarkInfos source)
        {
            ArticleMarkInfo markInfo;
            this.dictionary.Clear();
            using (Dictionary<UInt32, ArticleMarkInfo>.ValueCollection.Enumerator enumerator = source.dictionary.Values.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    do
                    {
                        markInfo = enumerator.Current;
                        // Each record is cloned, so editing a record in one collection does not
                        // change the other collection.
                        this.dictionary[markInfo.ID] = markInfo.Clone();
                    } while (enumerator.MoveNext());
                }
            }
            // newID is copied as well, so later Add calls on both collections probe from the same
            // starting point.
            this.newID = source.newID;
        }

        public ArticleMarkInfos Clone()
        {
            ArticleMarkInfos info = new ArticleMarkInfos();
            info.Copy(this);
            return info;
        }

        /// <summary>
        /// The comparison ignores order: the counts must match, then every id here must exist in
        /// the other set with a record that ArticleMarkInfo.Equals accepts. newID is not compared.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            ArticleMarkInfos infos;
            Int32 count;
            ArticleMarkInfo articleMarkInfo2 = null;
            infos = obj as ArticleMarkInfos;
            if (infos == null)
            {
                return false;
            }
            count = infos.dictionary.Count;
            if (this.dictionary.Count != count)
            {
                return false;
            }
            foreach (UInt32 key in this.dictionary.Keys)
            {
                ArticleMarkInfo articleMarkInfo = this.dictionary[key];
                articleMarkInfo2 = null;
                if (!infos.dictionary.TryGetValue(key, out articleMarkInfo2))
                {
                    return false;
                }
                if (!articleMarkInfo.Equals(articleMarkInfo2))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
