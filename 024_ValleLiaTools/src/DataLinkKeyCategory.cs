/*
 * Represents one key tuple with its per-position numeric flags and the entities filed under it. It
 * defines the natural order that List.Sort uses and that DataLinkKeyCategorySortInfo falls back
 * to. Copy deep-copies entities through their virtual Clone, so DataLinkKeyBoapelreBexID entries
 * keep their board ids.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class DataLinkKeyCategory : IComparable<DataLinkKeyCategory>
    {
        private List<string> keyCategories;
        private List<bool> isNumber;
        private List<DataLinkKeyEntity> dataLinkEntities;

        public DataLinkKeyCategory()
        {
            this.keyCategories = new List<string>();
            this.isNumber = new List<bool>();
            this.dataLinkEntities = new List<DataLinkKeyEntity>();
        }

        /// <summary>
        /// KeyCategories, DataLinkEntities and IsNumber return the live lists, which
        /// DataLinkKeyCategorize fills directly.
        /// </summary>
        public List<string> KeyCategories
        {
            get
            {
                return this.keyCategories;
            }
        }

        public List<DataLinkKeyEntity> DataLinkEntities
        {
            get
            {
                return this.dataLinkEntities;
            }
        }

        public List<bool> IsNumber
        {
            get
            {
                return this.isNumber;
            }
        }

        public void Copy(DataLinkKeyCategory source)
        {
            // The key and flag lists are replaced with new list objects, so a reference taken
            // earlier from KeyCategories or IsNumber no longer follows this instance. The entity
            // list object is kept and refilled.
            this.keyCategories = new List<string>(source.keyCategories);
            this.isNumber = new List<bool>(source.isNumber);
            this.dataLinkEntities.Clear();
            foreach (DataLinkKeyEntity dataLinkEntity in source.dataLinkEntities)
                this.dataLinkEntities.Add(dataLinkEntity.Clone());
        }

        public DataLinkKeyCategory Clone()
        {
            DataLinkKeyCategory dataLinkKeyCategory = new DataLinkKeyCategory();
            dataLinkKeyCategory.Copy(this);
            return dataLinkKeyCategory;
        }

        /// <summary>
        /// Shorter tuples sort first. For equal lengths, the first position whose strings differ
        /// decides through StringConvert.CompareDivideNumber, and identical tuples give 0. A null
        /// argument returns -1, which places non-null categories before null ones.
        /// </summary>
        public virtual int CompareTo(DataLinkKeyCategory obj)
        {
            if (obj == null)
                return -1;
            if (this.keyCategories.Count != obj.keyCategories.Count)
                return this.keyCategories.Count.CompareTo(obj.keyCategories.Count);
            int result = 0;
            for (int index = 0; index < this.keyCategories.Count; ++index)
            {
                if (this.keyCategories[index] != obj.keyCategories[index])
                {
                    result = StringConvert.CompareDivideNumber(this.keyCategories[index], obj.keyCategories[index]);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// An argument that is not a DataLinkKeyCategory becomes null through the as cast, so the
        /// result is -1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            return this.CompareTo(obj as DataLinkKeyCategory);
        }

        /// <summary>
        /// Matches on both ids; board ids are ignored.
        /// </summary>
        public bool Contains(uint externID, uint entityID)
        {
            foreach (DataLinkKeyEntity dataLinkEntity in this.dataLinkEntities)
            {
                if (dataLinkEntity.ExternalID == externID && dataLinkEntity.ID == entityID)
                    return true;
            }
            return false;
        }
    }
}
