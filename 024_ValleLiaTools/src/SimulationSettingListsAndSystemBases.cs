/*
 * Keeps named lists of lifting-height and pressure-loss-coefficient settings, where read-only
 * reference entries always sit ahead of user-editable ones, and declares the base classes for
 * simulation systems and their groups. The lists read and write their contents through a
 * SettingsProvider under flat keys made from a list prefix, an index and a dot, and only editable
 * entries are ever written back. When the pressure-loss list is loaded from a file as editable, it
 * compares each table with the read-only reference tables already in the list, repairs tables
 * whose decimal column headers were split in two, and saves the file again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.IO;
using System.Text.RegularExpressions;

namespace ValleLia.Tools
{
    [global::System.Reflection.DefaultMember("Item")]
    public class LiftingHeightSettingList : global::System.Collections.Generic.List<LiftingHeightSetting>
    {
        /// <summary>
        /// Index of the selected entry, or -1 for none; it is never checked against Count when set
        /// or loaded.
        /// </summary>
        private int currentNo;

        public LiftingHeightSettingList() : base()
        {
            currentNo = -1;
        }

        public int CurrentNo
        {
            get
            {
                return currentNo;
            }
            set
            {
                currentNo = value;
            }
        }

        public LiftingHeightSetting CurrentLiftingHeightSetting
        {
            get
            {
                // Out-of-range indexes, negative or at least Count, give null rather than
                // throwing.
                if (currentNo >= 0)
                {
                    int index = currentNo;
                    if (index < Count)
                        return this[index];
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces only the entries whose ReadOnly flag equals isReadOnly, so loading the
        /// reference set keeps the user entries and the reverse. Every loaded entry is stamped with
        /// isReadOnly, whatever the stored data says.
        /// </summary>
        public void Load(SettingsProvider settings, [MarshalAs(UnmanagedType.U1)] bool isReadOnly)
        {
            int index = 0;
            while (index < Count)
            {
                if (this[index].ReadOnly == isReadOnly)
                {
                    RemoveAt(index);
                    // The decrement cancels the increment below, so after RemoveAt the element
                    // that moved into this slot is checked too. With flags [R, R, U] and
                    // isReadOnly true, index 0 is tested three times until only U is left.
                    index -= 1;
                }
                index += 1;
            }

            LiftingHeightSettingList loaded = new LiftingHeightSettingList();
            int count = 0;
            settings.GetValue("LiftingHeightSettingList.Count", ref count);
            int current = -1;
            settings.GetValue("LiftingHeightSettingList.Current", ref current);
            // Overwrites the selection with the stored value even when only one half of the list
            // is reloaded.
            currentNo = current;

            for (int settingIndex = 0; settingIndex < count; settingIndex++)
            {
                LiftingHeightSetting setting = new LiftingHeightSetting();
                setting.Load(settings, "LiftingHeightSettingList." + settingIndex + ".");
                // Read-only comments that start with the older edition label are rewritten to the
                // newer label; editable entries keep their comment text unchanged.
                if (isReadOnly)
                {
                    string oldEdition = "建築設備設計基準 平成27年版";
                    if (setting.Comment.StartsWith(oldEdition))
                    {
                        string newEdition = "建築設備設計基準 平成30年版";
                        setting.Comment = setting.Comment.Replace(oldEdition, newEdition);
                    }
                }
                setting.ReadOnly = isReadOnly;
                loaded.Add(setting);
            }

            // Read-only entries go to the front and editable ones to the end, keeping the
            // reference set ahead of the user set.
            if (isReadOnly)
                InsertRange(0, loaded);
            else
                AddRange(loaded);
        }

        /// <summary>
        /// Returns false on any exception from opening or reading; entries removed before the
        /// failure stay removed. The stream is closed in every case.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string path, [MarshalAs(UnmanagedType.U1)] bool isReadOnly)
        {
            FileStream stream = null;
            bool result = true;
            try
            {
                stream = File.Open(path, FileMode.Open, FileAccess.Read);
                Read(stream, isReadOnly);
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return result;
        }

        /// <summary>
        /// Writes only editable entries and renumbers them from 0 with no gaps. For [R0, R1, U2,
        /// U3], U2 is stored under index 0, U3 under 1 and Count is 2, while the current index is
        /// stored unchanged as an index into the full list.
        /// </summary>
        public void Save(SettingsProvider settings)
        {
            settings.SetValue<int>("LiftingHeightSettingList.Current", currentNo);
            int count = 0;
            foreach (LiftingHeightSetting setting in this)
            {
                if (!setting.ReadOnly)
                {
                    setting.Save(settings, "LiftingHeightSettingList." + count + ".");
                    count += 1;
                }
            }
            settings.SetValue<int>("LiftingHeightSettingList.Count", count);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file before writing, so a failure part-way leaves
        /// a partial file; any exception gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string path)
        {
            FileStream stream = null;
            bool result = true;
            try
            {
                stream = File.Open(path, FileMode.Create, FileAccess.Write);
                Write(stream);
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return result;
        }

        /// <summary>
        /// Parses the whole stream into a fresh provider first and then hands it to Load.
        /// </summary>
        public void Read(Stream stream, [MarshalAs(UnmanagedType.U1)] bool isReadOnly)
        {
            SettingsProvider settings = new SettingsProvider();
            settings.Read(stream);
            Load(settings, isReadOnly);
        }

        public void Write(Stream stream)
        {
            SettingsProvider settings = new SettingsProvider();
            Save(settings);
            settings.Write(stream);
        }

        /// <summary>
        /// Copies the selection and calls Clone on each entry, so changes to the entries of the
        /// copy go through those clones.
        /// </summary>
        public LiftingHeightSettingList Clone()
        {
            LiftingHeightSettingList clone = new LiftingHeightSettingList();
            clone.currentNo = currentNo;
            foreach (LiftingHeightSetting setting in this)
            {
                clone.Add(setting.Clone());
            }
            return clone;
        }

        /// <summary>
        /// Compares names with ==, which is ordinal, and a null name matches an entry whose Name is
        /// null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(string name)
        {
            foreach (LiftingHeightSetting setting in this)
            {
                if (setting.Name == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry with that name; names are not guaranteed unique.
        /// </summary>
        public LiftingHeightSetting Find(string name)
        {
            foreach (LiftingHeightSetting setting in this)
            {
                if (setting.Name == name)
                    return setting;
            }
            return null;
        }

        /// <summary>
        /// Position in the combined list, read-only entries included, or -1 if there is none.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int index = 0; index < Count; index++)
            {
                if (this[index].Name == name)
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// Lists every entry's name in list order, duplicates included.
        /// </summary>
        public StringCollection GetExistNames()
        {
            StringCollection names = new StringCollection();
            foreach (LiftingHeightSetting setting in this)
            {
                names.Add(setting.Name);
            }
            return names;
        }
    }

    /// <summary>
    /// Works like the lifting-height list, but its current index is stored under a "CurrentNo" key
    /// and a file load can also repair tables and save the result.
    /// </summary>
    [global::System.Reflection.DefaultMember("Item")]
    public class PressureLossCoefficientsSettingList : global::System.Collections.Generic.List<PressureLossCoefficientsSetting>
    {
        /// <summary>
        /// Editable settings whose RepairVersion is below this value are checked for split columns
        /// once and then stamped with it.
        /// </summary>
        private const int DecimalColumnRepairVersion = 1;

        private int currentNo;

        public PressureLossCoefficientsSettingList() : base()
        {
            currentNo = -1;
        }

        public int CurrentNo
        {
            get
            {
                return currentNo;
            }
            set
            {
                currentNo = value;
            }
        }

        public PressureLossCoefficientsSetting CurrentPressureLossCoefficientsSetting
        {
            get
            {
                if (currentNo >= 0)
                {
                    int index = currentNo;
                    if (index < Count)
                        return this[index];
                }
                return null;
            }
        }

        /// <summary>
        /// Same merge rules as the lifting-height list: drop entries with the matching ReadOnly
        /// flag, load and stamp new ones, put read-only entries first.
        /// </summary>
        public void Load(SettingsProvider settings, [MarshalAs(UnmanagedType.U1)] bool isReadOnly)
        {
            int index = 0;
            while (index < Count)
            {
                if (this[index].ReadOnly == isReadOnly)
                {
                    RemoveAt(index);
                    index -= 1;
                }
                index += 1;
            }

            PressureLossCoefficientsSettingList loaded = new PressureLossCoefficientsSettingList();
            int count = 0;
            settings.GetValue("PressureLossCoefficientsSettingList.Count", ref count);
            int current = -1;
            settings.GetValue("PressureLossCoefficientsSettingList.CurrentNo", ref current);
            currentNo = current;

            for (int settingIndex = 0; settingIndex < count; settingIndex++)
            {
                PressureLossCoefficientsSetting setting = new PressureLossCoefficientsSetting();
                setting.Load(settings, "PressureLossCoefficientsSettingList." + settingIndex + ".");
                if (isReadOnly)
                {
                    string oldEdition = "建築設備設計基準 平成27年版";
                    if (setting.Comment.StartsWith(oldEdition))
                    {
                        string newEdition = "建築設備設計基準 平成30年版";
                        setting.Comment = setting.Comment.Replace(oldEdition, newEdition);
                    }
                }
                setting.ReadOnly = isReadOnly;
                loaded.Add(setting);
            }

            if (isReadOnly)
                InsertRange(0, loaded);
            else
                AddRange(loaded);
        }

        /// <summary>
        /// Repair needs the read-only reference entries to be in the list already, so the reference
        /// file should be loaded before the user file.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string path, [MarshalAs(UnmanagedType.U1)] bool isReadOnly)
        {
            FileStream stream = null;
            bool result = true;
            try
            {
                stream = File.Open(path, FileMode.Open, FileAccess.Read);
                Read(stream, isReadOnly);
                // The stream is closed here so that File.Copy and Save can open the same path
                // afterwards.
                stream.Close();
                stream = null;
                if (!isReadOnly)
                {
                    //保存ファイルバグ修復
                    bool repairVersionUpdated = false;
                    // Only editable loads are repaired; repairVersionUpdated is set even when no
                    // table changed, so that the new version stamps get saved.
                    int repairCount = RepairCorruptedDecimalColumns(ref repairVersionUpdated);
                    if (repairCount > 0)
                    {
                        try
                        {
                            string backupPath = path + ".bak";
                            // An existing backup is never overwritten, so it keeps the first
                            // pre-repair contents; errors while copying are ignored and do not
                            // stop the save.
                            if (!File.Exists(backupPath))
                            {
                                File.Copy(path, backupPath);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (repairCount > 0 || repairVersionUpdated)
                    {
                        // A failed save turns the result into false, even though the list in
                        // memory is already repaired.
                        result = Save(path) && result;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return result;
        }

        public void Save(SettingsProvider settings)
        {
            settings.SetValue<int>("PressureLossCoefficientsSettingList.CurrentNo", currentNo);
            int count = 0;
            foreach (PressureLossCoefficientsSetting setting in this)
            {
                if (!setting.ReadOnly)
                {
                    setting.Save(settings, "PressureLossCoefficientsSettingList." + count + ".");
                    count += 1;
                }
            }
            settings.SetValue<int>("PressureLossCoefficientsSettingList.Count", count);
        }

        /// <summary>
        /// Writes the whole content to a ".tmp" file next to the target and copies it over the
        /// target only after writing finished, so an exception during writing leaves the existing
        /// file untouched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string path)
        {
            FileStream stream = null;
            string tempPath = path + ".tmp";
            bool result = true;
            try
            {
                stream = File.Open(tempPath, FileMode.Create, FileAccess.Write);
                Write(stream);
                stream.Flush();
                stream.Close();
                stream = null;
                File.Copy(tempPath, path, overwrite: true);
            }
            catch (Exception)
            {
                result = false;//保存に失敗しました。
            }
            finally
            {
                if (stream != null)
                    stream.Close();
                // The temporary file is deleted whether or not the save succeeded; errors while
                // deleting are ignored.
                if (File.Exists(tempPath))
                {
                    try
                    {
                        File.Delete(tempPath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return result;
        }

        public void Read(Stream stream, [MarshalAs(UnmanagedType.U1)] bool isReadOnly)
        {
            SettingsProvider settings = new SettingsProvider();
            settings.Read(stream);
            Load(settings, isReadOnly);
        }

        public void Write(Stream stream)
        {
            SettingsProvider settings = new SettingsProvider();
            Save(settings);
            settings.Write(stream);
        }

        public PressureLossCoefficientsSettingList Clone()
        {
            PressureLossCoefficientsSettingList clone = new PressureLossCoefficientsSettingList();
            clone.currentNo = currentNo;
            foreach (PressureLossCoefficientsSetting setting in this)
            {
                clone.Add(setting.Clone());
            }
            return clone;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(string name)
        {
            foreach (PressureLossCoefficientsSetting setting in this)
            {
                if (setting.Name == name)
                    return true;
            }
            return false;
        }

        public PressureLossCoefficientsSetting Find(string name)
        {
            foreach (PressureLossCoefficientsSetting setting in this)
            {
                if (setting.Name == name)
                    return setting;
            }
            return null;
        }

        public int IndexOf(string name)
        {
            for (int index = 0; index < Count; index++)
            {
                if (this[index].Name == name)
                    return index;
            }
            return -1;
        }

        public StringCollection GetExistNames()
        {
            StringCollection names = new StringCollection();
            foreach (PressureLossCoefficientsSetting setting in this)
            {
                names.Add(setting.Name);
            }
            return names;
        }

        /// <summary>
        /// Renames each editable entry whose name already appears earlier in the list by adding
        /// "(n)", starting at n = 2 and counting up until no earlier entry has the result. For
        /// names A, A, A the second becomes A(2); for the third, A(2) is taken, so it becomes A(3).
        /// </summary>
        public void Convert2025To2026()
        {
            for (int index = 0; index < Count; index++)
            {
                if (this[index].ReadOnly)
                    continue;

                bool duplicated = false;
                for (int other = 0; other < index; other++)
                {
                    if (this[index].Name == this[other].Name)
                    {
                        duplicated = true;
                        break;
                    }
                }
                if (!duplicated)
                    continue;

                // Only earlier entries are checked for clashes, including read-only ones and
                // entries renamed earlier in this pass.
                int suffix = 2;
                string newName;
                while (true)
                {
                    string open = "(";
                    string close = ")";
                    newName = this[index].Name + open + suffix + close;
                    bool used = false;
                    for (int other = 0; other < index; other++)
                    {
                        if (newName == this[other].Name)
                        {
                            used = true;
                            break;
                        }
                    }
                    if (!used)
                        break;
                    suffix += 1;
                }
                this[index].Name = newName;
            }

            // A current index above 2 is moved up by 2 when the result is still inside the list.
            // With Count 10, index 3 becomes 5, while index 8 stays 8 because 10 is not less than
            // Count.
            if (currentNo > 2)
            {
                int newCurrentNo = currentNo + 2;
                if (newCurrentNo < Count)
                    currentNo = newCurrentNo;
            }
        }

        /// <summary>
        /// Returns how many tables were changed. Without any read-only entry there is nothing to
        /// compare with, so it returns 0 and stamps nothing.
        /// </summary>
        private int RepairCorruptedDecimalColumns(ref bool repairVersionUpdated)
        {
            int repairCount = 0;
            repairVersionUpdated = false;
            if (!ContainsReadOnlyReferenceSetting(this))
                return 0;
            foreach (PressureLossCoefficientsSetting setting in this)
            {
                if (setting != null && !setting.ReadOnly && setting.RepairVersion < DecimalColumnRepairVersion)
                {
                    repairCount += RepairCorruptedDecimalColumnsInSetting(this, setting);
                    // The stamp is set even if no table in the setting needed repair, so each
                    // setting is examined only once across loads.
                    setting.RepairVersion = DecimalColumnRepairVersion;
                    repairVersionUpdated = true;
                }
            }
            return repairCount;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private static bool ContainsReadOnlyReferenceSetting(PressureLossCoefficientsSettingList list)
        {
            foreach (PressureLossCoefficientsSetting setting in list)
            {
                if (setting != null && setting.ReadOnly)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A table qualifies only when it has numeric columns, at least two headers, one header
        /// number per header, some rows, and header numbers that do not strictly increase.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool TableIsRepairCandidate(PressureLossCoefficientTable table)
        {
            if (table != null && table.ColumnNumber && table.ColumnHeaders != null && table.ColumnHeaderNumbers != null && table.Values != null)
            {
                int headerCount = table.ColumnHeaders.Count;
                if (headerCount < 2)
                    return false;
                if (table.ColumnHeaderNumbers.Count != headerCount)
                    return false;
                if (NumericHeadersAreStrictlyIncreasing(table.ColumnHeaderNumbers))
                    return false;
                return table.Values.Count != 0;
            }
            return false;
        }

        /// <summary>
        /// Null gives false; a list with zero or one value counts as increasing. Equal neighbours,
        /// as in [1, 1, 5], give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool NumericHeadersAreStrictlyIncreasing(List<double> headers)
        {
            if (headers == null)
                return false;
            for (int index = 1; index < headers.Count; index++)
            {
                if (headers[index - 1] >= headers[index])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Searches the read-only entries for a table under the same key whose headers would turn
        /// into this table's headers after splitting, and whose split columns match their left
        /// neighbour in every row. Returns null unless exactly one distinct reference header set
        /// fits, so a match that fits several header sets is left alone.
        /// </summary>
        private static PressureLossCoefficientTable FindUniqueRepairCandidate(PressureLossCoefficientsSettingList list, string tableKey, PressureLossCoefficientTable table, out List<int> matchedDuplicatedColumns)
        {
            List<PressureLossCoefficientTable> candidates = new List<PressureLossCoefficientTable>();
            List<List<int>> candidateDuplicatedColumns = new List<List<int>>();
            foreach (PressureLossCoefficientsSetting setting in list)
            {
                if (setting == null || !setting.ReadOnly || !setting.ContainsKey(tableKey))
                    continue;

                PressureLossCoefficientTable referenceTable = setting[tableKey];
                // The reference must have numeric headers that strictly increase, which is how an
                // intact table looks.
                if (referenceTable != null && referenceTable.ColumnNumber && referenceTable.ColumnHeaders != null && referenceTable.ColumnHeaderNumbers != null && referenceTable.ColumnHeaders.Count == referenceTable.ColumnHeaderNumbers.Count && NumericHeadersAreStrictlyIncreasing(referenceTable.ColumnHeaderNumbers))
                {
                    List<string> importedHeaders = new List<string>();
                    List<int> duplicatedColumns = new List<int>();
                    BuildBuggyImportedColumnHeaders(referenceTable, importedHeaders, duplicatedColumns);
                    if (duplicatedColumns.Count != 0 && ColumnHeadersAreEqual(importedHeaders, table.ColumnHeaders) && DuplicatedColumnValuesAreEqual(table, duplicatedColumns))
                    {
                        bool alreadyFound = false;
                        foreach (PressureLossCoefficientTable candidate in candidates)
                        {
                            // References with identical headers from several read-only entries
                            // count as one candidate.
                            if (ColumnHeadersAreEqual(candidate.ColumnHeaders, referenceTable.ColumnHeaders))
                            {
                                alreadyFound = true;
                                break;
                            }
                        }
                        if (!alreadyFound)
                        {
                            candidates.Add(referenceTable);
                            candidateDuplicatedColumns.Add(duplicatedColumns);
                        }
                    }
                }
            }
            if (candidates.Count != 1)
            {
                matchedDuplicatedColumns = null;
                return null;
            }
            matchedDuplicatedColumns = candidateDuplicatedColumns[0];
            return candidates[0];
        }

        /// <summary>
        /// Removes the duplicate columns from every row, then copies the reference's column flag,
        /// header texts and header numbers onto the table; row values other than the removed
        /// columns are kept.
        /// </summary>
        private static void ApplyDecimalColumnRepair(PressureLossCoefficientTable table, PressureLossCoefficientTable matchedReferenceTable, List<int> removedColumns)
        {
            // Removes columns from the highest index down so earlier removals do not shift the
            // later ones. For [2, 4], column 4 is removed first, then column 2.
            for (int removedIndex = removedColumns.Count - 1; removedIndex >= 0; removedIndex -= 1)
            {
                int column = removedColumns[removedIndex];
                foreach (List<double> row in table.Values)
                {
                    row.RemoveAt(column);
                }
            }
            table.ColumnNumber = matchedReferenceTable.ColumnNumber;
            table.ColumnHeaders.Clear();
            table.ColumnHeaderNumbers.Clear();
            for (int index = 0; index < matchedReferenceTable.ColumnHeaders.Count; index++)
            {
                table.ColumnHeaders.Add(matchedReferenceTable.ColumnHeaders[index]);
                table.ColumnHeaderNumbers.Add(matchedReferenceTable.ColumnHeaderNumbers[index]);
            }
        }

        /// <summary>
        /// Walks the setting's tables by key and counts those that were repaired; a table with no
        /// unique reference match is left unchanged.
        /// </summary>
        private static int RepairCorruptedDecimalColumnsInSetting(PressureLossCoefficientsSettingList list, PressureLossCoefficientsSetting setting)
        {
            int repairCount = 0;
            foreach (KeyValuePair<string, PressureLossCoefficientTable> item in setting)
            {
                PressureLossCoefficientTable table = item.Value;
                if (TableIsRepairCandidate(table))
                {
                    List<int> duplicatedColumns = null;
                    PressureLossCoefficientTable referenceTable = FindUniqueRepairCandidate(list, item.Key, table, out duplicatedColumns);
                    if (referenceTable != null)
                    {
                        ApplyDecimalColumnRepair(table, referenceTable, duplicatedColumns);
                        repairCount += 1;
                    }
                }
            }
            return repairCount;
        }

        /// <summary>
        /// Rebuilds the headers that the split would produce from the reference headers. A header
        /// made of digits, one non-digit character and digits is split into two headers. For ["1",
        /// "1.5", "2"] the result is ["1", "1", "5", "2"] and index 2 is recorded as a duplicate.
        /// </summary>
        private static void BuildBuggyImportedColumnHeaders(PressureLossCoefficientTable referenceTable, List<string> importedHeaders, List<int> duplicatedSecondColumnIndexes)
        {
            foreach (string header in referenceTable.ColumnHeaders)
            {
                Match match = null;
                // Null headers are carried over as null and never split.
                if (header != null)
                    match = Regex.Match(header, "^(?<first>\\d+)\\D(?<second>\\d+)$");
                if (match != null && match.Success)
                {
                    importedHeaders.Add(match.Groups["first"].Value);
                    importedHeaders.Add(match.Groups["second"].Value);
                    duplicatedSecondColumnIndexes.Add(importedHeaders.Count - 1);
                }
                else
                {
                    importedHeaders.Add(header);
                }
            }
        }

        /// <summary>
        /// False if either list is null or the counts differ; otherwise compares position by
        /// position, ordinally and case-sensitively.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool ColumnHeadersAreEqual(List<string> first, List<string> second)
        {
            if (first != null && second != null && first.Count == second.Count)
            {
                for (int index = 0; index < first.Count; index++)
                {
                    if (!string.Equals(first[index], second[index], StringComparison.Ordinal))
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every row must have exactly one value per header, and each recorded column must lie
        /// inside the row and equal the column to its left exactly. Zero rows or no recorded
        /// columns give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool DuplicatedColumnValuesAreEqual(PressureLossCoefficientTable table, List<int> duplicatedSecondColumnIndexes)
        {
            if (table != null && duplicatedSecondColumnIndexes != null && duplicatedSecondColumnIndexes.Count != 0 && table.Values != null && table.Values.Count != 0)
            {
                int headerCount = table.ColumnHeaders.Count;
                foreach (List<double> row in table.Values)
                {
                    if (row == null || row.Count != headerCount)
                        return false;
                    foreach (int column in duplicatedSecondColumnIndexes)
                    {
                        if (column <= 0 || column >= row.Count || row[column - 1] != row[column])
                            return false;
                    }
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Base for named groups of systems; the ID is fixed at construction or by Load and Copy, and
    /// the name stays null until SetName, Load or Copy sets it.
    /// </summary>
    public abstract class SimulationSystemGroup
    {
        /// <summary>
        /// ID 0 marks the default group; IsDefaultGroup compares against it.
        /// </summary>
        public const uint DefaultGroupID = 0u;
        private uint id;
        private string name;

        public abstract SimulationSystemGroup Clone();

        internal SimulationSystemGroup(uint id)
        {
            this.id = id;
        }

        /// <summary>
        /// Leaves the ID at 0, so the group counts as the default until it is loaded or copied.
        /// </summary>
        internal SimulationSystemGroup()
        {
        }

        public uint ID
        {
            get
            {
                return id;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public bool IsDefaultGroup
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (id == 0);
            }
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Reads the ID and name under baseKey + "ID" and baseKey + "Name"; it always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Load(string baseKey, SettingsProvider setting)
        {
            uint loadedId = 0u;
            setting.GetValue(baseKey + "ID", ref loadedId);
            id = loadedId;
            string loadedName = "";
            setting.GetValue(baseKey + "Name", ref loadedName);
            name = loadedName;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Save(string baseKey, SettingsProvider setting)
        {
            setting.SetValue<uint>(baseKey + "ID", id);
            setting.SetValue(baseKey + "Name", name);
            return true;
        }

        /// <summary>
        /// Copies only the ID and name; fields added by derived classes need their own override.
        /// </summary>
        public virtual void Copy(SimulationSystemGroup sourceSystemGroup)
        {
            id = sourceSystemGroup.id;
            name = sourceSystemGroup.name;
        }

        /// <summary>
        /// May return null when no name has been set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Base for one simulated system; each system has its own ID and the ID of the group it belongs
    /// to.
    /// </summary>
    public abstract class SimulationSystem
    {
        private uint id;
        /// <summary>
        /// Starts at 0, the default group ID, until SetGroupID, Load or Copy changes it.
        /// </summary>
        private uint groupId;

        public abstract SimulationClassification Classification
        {
            get;
        }

        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// The flow volume depends on purposeIsFlowReverse, the flag that also selects the machine
        /// and fixture entity keys.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public abstract double get_FixtureFlowVolume([MarshalAs(UnmanagedType.U1)] bool purposeIsFlowReverse);

        public abstract double TotalLength
        {
            get;
        }

        public abstract double TotalPressure
        {
            get;
        }

        public abstract double MaxFlowSpeed
        {
            get;
        }

        public abstract string MaxFlowSpeedItemName
        {
            get;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public abstract EntityKey get_MachineEntityKey([MarshalAs(UnmanagedType.U1)] bool purposeIsFlowReverse);

        /// <summary>
        /// Indexer named FixtureEntityKey; the bool selects which fixture key is returned.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("FixtureEntityKey")]
        public abstract EntityKey this[[MarshalAs(UnmanagedType.U1)] bool purposeIsFlowReverse]
        {
            get;
        }

        public abstract void SetName(string name);

        public abstract EntityKey GetHeadSideEntityKey();

        public abstract EntityKey GetEndSideEntityKey();

        public abstract SimulationSystem Clone();

        internal SimulationSystem(uint id)
        {
            this.id = id;
            groupId = 0u;
        }

        public uint ID
        {
            get
            {
                return id;
            }
        }

        public uint GroupID
        {
            get
            {
                return groupId;
            }
        }

        public void SetGroupID(uint groupId)
        {
            this.groupId = groupId;
        }

        /// <summary>
        /// Reads the ID and group ID under baseKey + "ID" and baseKey + "GroupID"; it always
        /// returns true, and derived classes add their own keys.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Load(string baseKey, SettingsProvider setting)
        {
            uint loadedId = 0u;
            setting.GetValue(baseKey + "ID", ref loadedId);
            id = loadedId;
            uint loadedGroupId = 0u;
            setting.GetValue(baseKey + "GroupID", ref loadedGroupId);
            groupId = loadedGroupId;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Save(string baseKey, SettingsProvider setting)
        {
            setting.SetValue<uint>(baseKey + "ID", id);
            setting.SetValue<uint>(baseKey + "GroupID", groupId);
            return true;
        }

        /// <summary>
        /// Copies the ID and group ID; derived data must be copied by overrides.
        /// </summary>
        public virtual void Copy(SimulationSystem sourceSystem)
        {
            id = sourceSystem.id;
            groupId = sourceSystem.groupId;
        }

        /// <summary>
        /// Uses the abstract Name, so the text comes from the derived class.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
