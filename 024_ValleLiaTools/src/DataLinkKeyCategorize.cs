/*
 * Groups entity references by key tuples. Each DataLinkKeyCategory holds a list of key strings,
 * per-position flags marking which keys compare as numbers, and the entities filed under that
 * tuple. Add, ContainsEntity, the indexer and Union all find a category through GetIndexByKeyWord,
 * a linear scan that matches exact strings or, at number-flagged positions, numeric parts. A
 * separate dictionary maps cell range indices to category indices; SetCellRangeIndexKeyIndex fills
 * it and RemoveAt trims it. Sort and Union reorder the category list in place.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    [Serializable]
    public partial class DataLinkKeyCategorize
    {
        /// <summary>
        /// The category list in lookup order; indices from GetIndexByKeyWord and GetIndexByID point
        /// into it.
        /// </summary>
        private List<DataLinkKeyCategory> dataLinkKeyWord;
        /// <summary>
        /// Maps a cell range index to a category index; several cell ranges may map to the same
        /// category.
        /// </summary>
        private Dictionary<int, int> indexOffsetDic;

        public DataLinkKeyCategorize()
        {
            this.dataLinkKeyWord = new List<DataLinkKeyCategory>();
            this.indexOffsetDic = new Dictionary<int, int>();
        }

        /// <summary>
        /// Returns the live list, so changes made through it change this collection.
        /// </summary>
        public List<DataLinkKeyCategory> DataLinkKeyWord
        {
            get
            {
                return this.dataLinkKeyWord;
            }
        }

        public int Count
        {
            get
            {
                return this.dataLinkKeyWord.Count;
            }
        }

        /// <summary>
        /// Returns the live entity list of the first matching category, so additions through it
        /// change this collection. An empty key list or no match gives null rather than an empty
        /// list.
        /// </summary>
        public List<DataLinkKeyEntity> this[List<string> keys]
        {
            get
            {
                if (keys.Count == 0)
                    return null;
                int indexByKeyWord = this.GetIndexByKeyWord(keys);
                return indexByKeyWord == -1 ? null : this.dataLinkKeyWord[indexByKeyWord].DataLinkEntities;
            }
        }

        public void Copy(DataLinkKeyCategorize source)
        {
            this.dataLinkKeyWord.Clear();
            foreach (DataLinkKeyCategory wordToCopy in source.dataLinkKeyWord)
            {
                DataLinkKeyCategory dataLinkKeyCategory = new DataLinkKeyCategory();
                dataLinkKeyCategory.Copy(wordToCopy);
                this.dataLinkKeyWord.Add(dataLinkKeyCategory);
            }
            // Categories are deep-copied one by one. The offset map goes into a new dictionary, so
            // later SetCellRangeIndexKeyIndex calls on either object do not affect the other.
            this.indexOffsetDic = new Dictionary<int, int>(source.indexOffsetDic);
        }

        public DataLinkKeyCategorize Clone()
        {
            DataLinkKeyCategorize linkKeyCategorize = new DataLinkKeyCategorize();
            linkKeyCategorize.Copy(this);
            return linkKeyCategorize;
        }

        /// <summary>
        /// Entities are appended without a duplicate check, so call ContainsEntity first to avoid
        /// repeats. When the key tuple already matches a category, that category keeps its own keys
        /// and IsNumber flags, and keyUnitNumber is not used.
        /// </summary>
        public void Add(List<string> keys, uint externID, uint entityID, uint boardID, List<bool> keyUnitNumber)
        {
            if (this.GetIndexByKeyWord(keys) >= 0)
            {
                List<DataLinkKeyEntity> dataLinkKeyEntityList = this.dataLinkKeyWord[this.GetIndexByKeyWord(keys)].DataLinkEntities;
                // A boardID of 0 stores a plain DataLinkKeyEntity. Any other value stores the
                // DataLinkKeyBoapelreBexID subtype carrying the board id, which
                // DataLinkKeyCategoryElSortInfo later reads from the first entity.
                if (boardID == 0U)
                {
                    DataLinkKeyEntity dataLinkKeyEntity = new DataLinkKeyEntity();
                    dataLinkKeyEntity.ExternalID = externID;
                    dataLinkKeyEntity.ID = entityID;
                    dataLinkKeyEntityList.Add(dataLinkKeyEntity);
                }
                else
                {
                    DataLinkKeyBoapelreBexID keyBoapelreBexId = new DataLinkKeyBoapelreBexID();
                    keyBoapelreBexId.ExternalID = externID;
                    keyBoapelreBexId.ID = entityID;
                    keyBoapelreBexId.BoardID = boardID;
                    dataLinkKeyEntityList.Add(keyBoapelreBexId);
                }
            }
            else
            {
                DataLinkKeyCategory dataLinkKeyCategory = new DataLinkKeyCategory();
                // keyUnitNumber fixes which positions of this new tuple compare numerically in all
                // later lookups; if it is shorter than keys, the remaining positions compare as
                // exact strings.
                dataLinkKeyCategory.KeyCategories.AddRange(keys);
                dataLinkKeyCategory.IsNumber.AddRange(keyUnitNumber);
                if (boardID == 0U)
                {
                    DataLinkKeyEntity dataLinkKeyEntity = new DataLinkKeyEntity();
                    dataLinkKeyEntity.ExternalID = externID;
                    dataLinkKeyEntity.ID = entityID;
                    dataLinkKeyCategory.DataLinkEntities.Add(dataLinkKeyEntity);
                }
                else
                {
                    DataLinkKeyBoapelreBexID keyBoapelreBexId = new DataLinkKeyBoapelreBexID();
                    keyBoapelreBexId.ExternalID = externID;
                    keyBoapelreBexId.ID = entityID;
                    keyBoapelreBexId.BoardID = boardID;
                    dataLinkKeyCategory.DataLinkEntities.Add(keyBoapelreBexId);
                }
                this.dataLinkKeyWord.Add(dataLinkKeyCategory);
            }
        }

        /// <summary>
        /// Forwards with boardID 0, so the entity is always stored as a plain DataLinkKeyEntity.
        /// </summary>
        public void Add(List<string> keys, uint externID, uint entityID, List<bool> keyUnitNumber)
        {
            this.Add(keys, externID, entityID, 0U, keyUnitNumber);
        }

        /// <summary>
        /// Matches on both ExternalID and ID; the board id is not considered.
        /// </summary>
        public bool ContainsEntity(List<string> keys, uint externID, uint entityID)
        {
            if (this.GetIndexByKeyWord(keys) < 0)
                return false;
            bool found = false;
            List<DataLinkKeyEntity> dataLinkKeyEntityList = this.dataLinkKeyWord[this.GetIndexByKeyWord(keys)].DataLinkEntities;
            for (int index = 0; index < dataLinkKeyEntityList.Count; ++index)
            {
                if (dataLinkKeyEntityList[index].ExternalID == externID && dataLinkKeyEntityList[index].ID == entityID)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// For a key tuple already present, entities from both sides are regrouped by ExternalID in
        /// ascending order. Within each ExternalID the existing entities stay ahead of the incoming
        /// ones, and duplicates are kept. Example: existing ExternalIDs [5, 2] and incoming [2, 9]
        /// give [2 existing, 2 incoming, 5, 9]. A tuple not present is added as the same category
        /// object, not a copy, so value and this collection then share it.
        /// </summary>
        public void Union(DataLinkKeyCategorize value)
        {
            foreach (DataLinkKeyCategory dataLinkKeyCategory1 in value.dataLinkKeyWord)
            {
                int indexByKeyWord = this.GetIndexByKeyWord(dataLinkKeyCategory1.KeyCategories);
                if (indexByKeyWord >= 0)
                {
                    DataLinkKeyCategory dataLinkKeyCategory2 = this.dataLinkKeyWord[indexByKeyWord];
                    SortedList<uint, List<DataLinkKeyEntity>> sortedList = new SortedList<uint, List<DataLinkKeyEntity>>();
                    foreach (DataLinkKeyEntity dataLinkEntity in dataLinkKeyCategory2.DataLinkEntities)
                    {
                        if (!sortedList.ContainsKey(dataLinkEntity.ExternalID))
                        {
                            uint externalId = dataLinkEntity.ExternalID;
                            sortedList[externalId] = new List<DataLinkKeyEntity>();
                        }
                        sortedList[dataLinkEntity.ExternalID].Add(dataLinkEntity);
                    }
                    foreach (DataLinkKeyEntity current in dataLinkKeyCategory1.DataLinkEntities)
                    {
                        if (!sortedList.ContainsKey(current.ExternalID))
                        {
                            uint externalId = current.ExternalID;
                            sortedList[externalId] = new List<DataLinkKeyEntity>();
                        }
                        sortedList[current.ExternalID].Add(current);
                    }
                    dataLinkKeyCategory2.DataLinkEntities.Clear();
                    foreach (List<DataLinkKeyEntity> dataLinkKeyEntityList in sortedList.Values)
                        dataLinkKeyCategory2.DataLinkEntities.AddRange(dataLinkKeyEntityList);
                }
                else
                    this.dataLinkKeyWord.Add(dataLinkKeyCategory1);
            }
            // The merged list is re-sorted with DataLinkKeyCategory.CompareTo, so category
            // positions, and any indices obtained earlier, can change.
            this.dataLinkKeyWord.Sort();
        }

        /// <summary>
        /// Out-of-range indices are ignored. Cell range mappings to the removed index are gathered
        /// first and removed afterwards, because removing from a dictionary while enumerating its
        /// Keys throws.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= this.dataLinkKeyWord.Count)
                return;
            this.dataLinkKeyWord.RemoveAt(index);
            List<int> intList = new List<int>();
            foreach (int key in this.indexOffsetDic.Keys)
            {
                if (this.indexOffsetDic[key] == index)
                    intList.Add(key);
            }
            foreach (int key in intList)
                this.indexOffsetDic.Remove(key);
        }

        public bool ContainsKeyWord(List<string> keys)
        {
            return this.GetIndexByKeyWord(keys) >= 0;
        }

        /// <summary>
        /// Returns the first category whose tuple has the same length and matches at every
        /// position, or -1. Positions flagged in IsNumber go through IsEqualsNumberKey, and the
        /// rest need exact string equality. If index2 reaches the tuple length after the inner
        /// loop, no position broke out, so the tuple matched.
        /// </summary>
        public int GetIndexByKeyWord(List<string> keys)
        {
            int foundIndex = -1;
            for (int index1 = 0; index1 < this.dataLinkKeyWord.Count; ++index1)
            {
                List<string> keyCategories = this.dataLinkKeyWord[index1].KeyCategories;
                if (keyCategories.Count == keys.Count)
                {
                    int index2;
                    for (index2 = 0; index2 < keyCategories.Count; ++index2)
                    {
                        if (index2 < this.dataLinkKeyWord[index1].IsNumber.Count && this.dataLinkKeyWord[index1].IsNumber[index2])
                        {
                            if (!this.IsEqualsNumberKey(keyCategories[index2], keys[index2]))
                                break;
                        }
                        else if (keyCategories[index2] != keys[index2])
                            break;
                    }
                    if (index2 == keyCategories.Count)
                    {
                        foundIndex = index1;
                        break;
                    }
                }
            }
            return foundIndex;
        }

        /// <summary>
        /// A linear search that returns the first category holding an entity with both ids, or -1;
        /// board ids are ignored.
        /// </summary>
        public int GetIndexByID(uint externID, uint entityID)
        {
            for (int index = 0; index < this.dataLinkKeyWord.Count; ++index)
            {
                if (this.dataLinkKeyWord[index].Contains(externID, entityID))
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// A null sorter leaves the order untouched; after this call DataLinkKeyCategoryElSortInfo
        /// may have set SortFailed.
        /// </summary>
        public void Sort(DataLinkKeyCategoryElSortInfo elSortInfo)
        {
            if (elSortInfo == null)
                return;
            this.dataLinkKeyWord.Sort(elSortInfo);
        }

        public void Sort(DataLinkKeyCategorySortInfo sortInfo)
        {
            if (sortInfo == null)
                return;
            this.dataLinkKeyWord.Sort(sortInfo);
        }

        /// <summary>
        /// Only the first mapping for a cell range is kept, so later calls for the same
        /// cellRangeIndex are ignored; key indices at or past Count are ignored too.
        /// </summary>
        public void SetCellRangeIndexKeyIndex(int cellRangeIndex, int keyIndex)
        {
            if (keyIndex >= this.Count)
                return;
            if (!this.indexOffsetDic.ContainsKey(cellRangeIndex))
                this.indexOffsetDic[cellRangeIndex] = keyIndex;
        }

        /// <summary>
        /// keyIndex is set to -1 before the lookup, so it holds -1 whenever false is returned.
        /// </summary>
        public bool TryGetIndexFromCellRangeIndex(int cellRangeIndex, ref int keyIndex)
        {
            keyIndex = -1;
            if (!this.indexOffsetDic.ContainsKey(cellRangeIndex))
                return false;
            keyIndex = this.indexOffsetDic[cellRangeIndex];
            return true;
        }

        /// <summary>
        /// A reverse lookup over all mappings; the result is sorted ascending and is empty when no
        /// cell range maps to keyIndex.
        /// </summary>
        public List<int> GetCellRangeIndexFromIndex(int keyIndex)
        {
            List<int> intList = new List<int>();
            foreach (int key in this.indexOffsetDic.Keys)
            {
                if (this.indexOffsetDic[key] == keyIndex)
                    intList.Add(key);
            }
            intList.Sort();
            return intList;
        }

        public void SaveKeyWordsToCSV(string dir, string filename)
        {
            string newFileExtName = "csv";
            // The name returned by StringConvert.GetUniqueFileName is joined with "." and the
            // extension, combined with dir, and passed to the overload that takes a full path.
            string fileName = StringConvert.GetUniqueFileName(dir, filename, newFileExtName, true, false);
            this.SaveKeyWordsToCSV(System.IO.Path.Combine(dir, fileName + "." + newFileExtName));
        }

        /// <summary>
        /// Returns false when exactly one key is null or empty. Both keys are split by
        /// StringConvert.DivideStringToDecimal, and only the first min(count) parts are compared,
        /// so parts past the shorter split are ignored. Parts of the same non-string type compare
        /// by Calc.IsNearValue on their double values; any other pair must have identical ToString
        /// text.
        /// </summary>
        private bool IsEqualsNumberKey(string key1, string key2)
        {
            if (string.IsNullOrEmpty(key1) != string.IsNullOrEmpty(key2))
                return false;
            List<object> objectList1 = StringConvert.DivideStringToDecimal(key1);
            List<object> objectList2 = StringConvert.DivideStringToDecimal(key2);
            int partCount = System.Math.Min(objectList1.Count, objectList2.Count);
            for (int index = 0; index < partCount; ++index)
            {
                if (objectList1[index].GetType() == objectList2[index].GetType() && !(objectList1[index] is string))
                {
                    if (!Calc.IsNearValue(StringConvert.ToDouble(objectList1[index].ToString()), StringConvert.ToDouble(objectList2[index].ToString())))
                        return false;
                }
                else if (objectList1[index].ToString() != objectList2[index].ToString())
                    return false;
            }
            return true;
        }
    }
}
