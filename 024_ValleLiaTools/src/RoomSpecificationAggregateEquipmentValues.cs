/*
 * Holds the values of one equipment item as a parts code plus an array of column values, and reads
 * them by column title. A RoomSpecificationAggregateValuesIndexTable, shared with the objects
 * built from it, turns titles into array positions. A position of -1 selects the parts code
 * instead of the array. The values can be copied, cloned, written to and read from a dictionary
 * under a base key, and compared by content.
 */
using System;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    public class RoomSpecificationAggregateEquipmentValues
    {
        /// <summary>
        /// Copy and Clone share this table rather than copying it, and both the lookups and Equals
        /// depend on it.
        /// </summary>
        RoomSpecificationAggregateValuesIndexTable indexTable;
        private string partsCode;
        private string[] values;

        internal RoomSpecificationAggregateEquipmentValues(
            RoomSpecificationAggregateValuesIndexTable indexTable,
            string partsCode, string[] values)
        {
            this.indexTable = indexTable;
            this.partsCode = partsCode;
            // A null array is replaced with an empty one, so later code never has to check values
            // for null.
            this.values = values ?? new string[0];
        }

        internal RoomSpecificationAggregateEquipmentValues(
            RoomSpecificationAggregateValuesIndexTable indexTable)
        {
            this.indexTable = indexTable;
            this.partsCode = string.Empty;
            this.values = new string[0];
        }

        public string PartsCode
        {
            get
            {
                return partsCode;
            }
        }

        /// <summary>
        /// Returns null for a title the index table does not know, or for a title whose position
        /// lies past the end of values.
        /// </summary>
        [IndexerName("Value")]
        public string this[string title]
        {
            get
            {
                int index = 0;
                if (indexTable.TryGetEquipmentValueIndex(title, ref index) == false)
                {
                    return null;
                }

                if (index < 0)
                {
                    return partsCode;
                }

                return (index < values.Length) ? values[index] : null;
            }
        }

        /// <summary>
        /// Unlike the indexer, a known title always succeeds even when its position lies past the
        /// array, in which case value is set to null. Only an unknown title returns false, and it
        /// leaves value unchanged.
        /// </summary>
        public bool TryGetValue(string title, ref string value)
        {
            var index = 0;
            if (indexTable.TryGetEquipmentValueIndex(title, ref index) == false)
            {
                return false;
            }
            if (index < 0)
            {
                value = partsCode;
                return true;
            }
            value = (index < values.Length) ? values[index] : null;
            return true;
        }

        public void SetValues(string[] values)
        {
            this.values = values ?? new string[0];
        }

        /// <summary>
        /// Copies the string array element by element so the two objects do not share it, while the
        /// index table reference is shared.
        /// </summary>
        public void Copy(RoomSpecificationAggregateEquipmentValues source)
        {
            this.indexTable = source.indexTable;
            this.partsCode = source.partsCode;
            this.values = new string[source.values.Length];
            for (int i = 0; i < source.values.Length; i++)
            {
                this.values[i] = source.values[i];
            }
        }

        public RoomSpecificationAggregateEquipmentValues Clone()
        {
            var clone = new RoomSpecificationAggregateEquipmentValues(this.indexTable);
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Reads the keys that Write produces: PartsCode, ValueCount, and Value.0 to Value.(count -
        /// 1), each prefixed with baseKey.
        /// </summary>
        public void Read(DictionaryReader reader, string baseKey)
        {
            reader.ReadString(baseKey + "PartsCode", ref this.partsCode);

            int count = 0;
            reader.ReadInt32(baseKey + "ValueCount", ref count);

            this.values = new string[count];
            for (int i = 0; i < count; i++)
            {
                reader.ReadString(baseKey + "Value." + i, ref this.values[i]);
            }
        }

        /// <summary>
        /// Stores each value under its array position so Read can rebuild the array in the same
        /// order.
        /// </summary>
        public void Write(DictionaryWriter writer, string baseKey)
        {
            var partsCode = this.partsCode;
            writer.WriteString(baseKey + "PartsCode", partsCode);

            int count = this.values.Length;
            writer.WriteInt32(baseKey + "ValueCount", count);

            for (int i = 0; i < this.values.Length; i++)
            {
                string value = this.values[i];
                writer.WriteString(baseKey + "Value." + i, value);
            }
        }

        /// <summary>
        /// Equal when the index tables match by content, the parts codes match, and the arrays
        /// match element by element using string equality.
        /// </summary>
        public override bool Equals(object o)
        {
            var value = o as RoomSpecificationAggregateEquipmentValues;
            if (value == null)
            {
                return false;
            }

            if (this.indexTable.Equals(value.indexTable) == false)
            {
                return false;
            }
            if (this.partsCode != value.partsCode)
            {
                return false;
            }

            var values1 = this.values;
            var values2 = value.values;
            if (values1.Length != values2.Length)
            {
                return false;
            }
            for (int i = 0; i < values1.Length; i++)
            {
                if (values1[i] != values2[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
