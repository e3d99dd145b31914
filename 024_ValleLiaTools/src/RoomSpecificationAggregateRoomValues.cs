/*
 * Holds one room's row of string values and its list of equipment entries. A title is read through
 * an index table shared with the parent values object, which maps the title to a position in the
 * row. Equipment is found either by list position or by the first entry whose PartsCode matches.
 * SetEquipmentValues updates that entry or appends a new one. Copy and Clone give a new value
 * array and cloned equipment but keep the same index table, and Read and Write store the room
 * under prefixed keys.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace ValleLia.Tools
{
	public class RoomSpecificationAggregateRoomValues
	{
		private RoomSpecificationAggregateValuesIndexTable indexTable;
		private FloorAndRoomKeyPair roomKey;
		/// <summary>
		/// Positions in this array are the ones the index table returns for a title; the array may
		/// be shorter than the table.
		/// </summary>
		private string[] values;
		private List<RoomSpecificationAggregateEquipmentValues> equipments;

		internal RoomSpecificationAggregateRoomValues(RoomSpecificationAggregateValuesIndexTable indexTable, FloorAndRoomKeyPair roomKey, string[] values)
		{
			this.indexTable = indexTable;
			this.roomKey = roomKey;
			// A null array becomes empty, so the later Length checks never meet null.
			this.values = values ?? Array.Empty<string>();
			this.equipments = new List<RoomSpecificationAggregateEquipmentValues>();
		}

		/// <summary>
		/// Leaves the key, row and equipment empty for a following Read or Copy to fill.
		/// </summary>
		internal RoomSpecificationAggregateRoomValues(RoomSpecificationAggregateValuesIndexTable indexTable)
		{
			this.indexTable = indexTable;
			this.roomKey = new FloorAndRoomKeyPair();
			this.values = Array.Empty<string>();
			this.equipments = new List<RoomSpecificationAggregateEquipmentValues>();
		}

		public string Floor => this.roomKey.Floor;
		public string Room => this.roomKey.Room;
		/// <summary>
		/// If the table maps "Area" to 2 and values holds 2 items, the result is null, the same as
		/// for an unknown title, so null alone cannot tell the two cases apart.
		/// </summary>
		public string? get_Value(string title)
		{
			var index = 0;
			if (!this.indexTable.TryGetRoomValueIndex(title, ref index) || (index < 0)) return null;

			var array = this.values;
			return (index < array.Length) ? array[index] : null;
		}
		[System.Runtime.CompilerServices.IndexerName("EquipmentValues")]
		public RoomSpecificationAggregateEquipmentValues? this[int index]
		{
			// No range check here: an index outside 0 to EquipmentCount-1 throws from List, unlike
			// TryGetEquipmentValues(int).
			get => equipments[index];
		}

		[System.Runtime.CompilerServices.IndexerName("EquipmentValues")]
		public RoomSpecificationAggregateEquipmentValues? this[string partsCode]
		{
			get
			{
				// Linear search; when several entries share a parts code, the first one wins.
				for (int i = 0; i < this.equipments.Count; i++)
				{
					if (this.equipments[i].PartsCode == partsCode)
						return this.equipments[i];
				}
				return null;
			}
		}
		public int EquipmentCount => this.equipments.Count;
		/// <summary>
		/// Returns true with value null when the title is known but the row is too short. It
		/// returns false only when the title is unknown or maps to a negative index.
		/// </summary>
		public bool TryGetValue(string title, ref string? value)
		{
			var index = 0;
			if (!this.indexTable.TryGetRoomValueIndex(title, ref index) || (index < 0))
			{
				return false;
			}

			var array = this.values;
			value = (index < array.Length) ? array[index] : null;
			return true;
		}
		public bool TryGetEquipmentValues(int index, ref RoomSpecificationAggregateEquipmentValues? values)
		{
			if ((index >= 0) && (index < this.equipments.Count))
			{
				values = this.equipments[index];
				return true;
			}
			return false;
		}
		public bool TryGetEquipmentValues(string partsCode, ref RoomSpecificationAggregateEquipmentValues? values)
		{
			for (int i = 0; i < this.equipments.Count; i++)
			{
				if (this.equipments[i].PartsCode == partsCode)
				{
					values = this.equipments[i];
					return true;
				}
			}
			return false;
		}
		public bool TryGetEquipmentValue(string title, int index, ref string? value)
		{
			if ((index >= 0) && (index < this.equipments.Count))
			{
				return this.equipments[index].TryGetValue(title, ref value);
			}
			return false;
		}
		public bool TryGetEquipmentValue(string title, string partsCode, ref string? value)
		{
			for (int i = 0; i < this.equipments.Count; i++)
			{
				if (this.equipments[i].PartsCode == partsCode)
				{
					return this.equipments[i].TryGetValue(title, ref value);
				}
			}
			return false;
		}
		public void SetValues(string[] values)
		{
			this.values = values ?? Array.Empty<string>();
		}
		/// <summary>
		/// Adding through this method keeps parts codes unique in the room. A new entry shares this
		/// room's index table and is appended at the end, so its index equals the previous
		/// EquipmentCount.
		/// </summary>
		public void SetEquipmentValues(string partsCode, string[] values)
		{
			for (int i = 0; i < this.equipments.Count; i++)
			{
				if (this.equipments[i].PartsCode == partsCode)
				{
					this.equipments[i].SetValues(values);
					return;
				}
			}
			this.equipments.Add(new RoomSpecificationAggregateEquipmentValues(this.indexTable, partsCode, values));
		}
		public void Copy(RoomSpecificationAggregateRoomValues source)
		{
			this.indexTable = source.indexTable;
			// roomKey is updated in place through its own Copy rather than reassigned.
			this.roomKey.Copy(source.roomKey);
			this.values = new string[source.values.Length];
			for (int i = 0; i < source.values.Length; i++)
			{
				this.values[i] = source.values[i];
			}
			this.equipments.Clear();
			for (int i = 0; i < source.equipments.Count; i++)
			{
				this.equipments.Add(source.equipments[i].Clone());
			}
		}
		public RoomSpecificationAggregateRoomValues Clone()
		{
			var instance = new RoomSpecificationAggregateRoomValues(this.indexTable);
			instance.Copy(this);
			return instance;
		}
		public void Read(DictionaryReader reader, string baseKey)
		{
			this.roomKey.Read(reader, baseKey + "RoomKey.");
			var count = 0;
			reader.ReadInt32(baseKey + "ValueCount", ref count);
			// The array is sized from ValueCount, so with baseKey "R." a count of 3 reads
			// "R.Value.0" to "R.Value.2" directly into the slots.
			this.values = new string[count];
			for (int i = 0; i < count; i++)
			{
				reader.ReadString(baseKey + "Value." + i, ref this.values[i]);
			}
			count = 0;
			reader.ReadInt32(baseKey + "EquipmentCount", ref count);
			this.equipments.Clear();
			for (int i = 0; i < count; i++)
			{
				// Each new equipment entry gets this room's index table, so its titles resolve the
				// same way as before writing.
				var equipment = new RoomSpecificationAggregateEquipmentValues(this.indexTable);
				equipment.Read(reader, baseKey + "Equipment." + i + ".");
				this.equipments.Add(equipment);
			}
		}
		public void Write(DictionaryWriter writer, string baseKey)
		{
			this.roomKey.Write(writer, baseKey + "RoomKey.");
			var count = this.values.Length;
			writer.WriteInt32(baseKey + "ValueCount", count);
			for (int i = 0; i < this.values.Length; i++)
			{
				var value = this.values[i];
				writer.WriteString(baseKey + "Value." + i, value);
			}
			writer.WriteInt32(baseKey + "EquipmentCount", this.equipments.Count);
			for (int i = 0; i < this.equipments.Count; i++)
			{
				this.equipments[i].Write(writer, baseKey + "Equipment." + i  + ".");
			}
		}
		/// <summary>
		/// Index tables are compared with their Equals and values element by element with string
		/// ==. Equipment is compared in list order, so the same entries in a different order make
		/// two rooms unequal.
		/// </summary>
		public override bool Equals(object o)
		{
			var other = o as RoomSpecificationAggregateRoomValues;
			if (other == null) return false;

			if (!this.indexTable.Equals(other.indexTable)) return false;
			if (!this.roomKey.Equals(other.roomKey)) return false;

			var count = this.values.Length;
			if (count != other.values.Length)  return false;
			
			for (int i = 0; i < count; i++)
			{
				if (this.values[i] != other.values[i]) return false;
			}

			count = other.equipments.Count;
			if (this.equipments.Count != count) return false;
			for (int i = 0; i < this.equipments.Count; i++)
			{
				if (!this.equipments[i].Equals(other.equipments[i])) return false;
			}
			return true;
		}
	}
}
