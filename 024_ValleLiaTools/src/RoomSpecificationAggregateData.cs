/*
 * Keeps one RoomSpecificationAggregateValues per classification string and forwards room and
 * equipment lookups to it, so a caller reaches a room or an equipment entry in one call by
 * classification, floor and room, then index, parts code or title. Each lookup returns false as
 * soon as the classification is missing. In that case the ref or out argument keeps whatever the
 * caller passed in. Read and Write store the whole map as flat keys under a base key. Equals
 * compares two maps classification by classification.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace ValleLia.Tools
{
	public class RoomSpecificationAggregateData
	{
		/// <summary>
		/// Keyed by classification; each value object carries its own index table and rooms.
		/// </summary>
		private Dictionary<string, RoomSpecificationAggregateValues> valuesByClassification;

		public RoomSpecificationAggregateData()
		{
			this.valuesByClassification = new Dictionary<string, RoomSpecificationAggregateValues>();
		}
		public bool TryGetValues(string classification, out RoomSpecificationAggregateValues? values)
		{
			return this.valuesByClassification.TryGetValue(classification, out values);
		}
		/// <summary>
		/// values is ref but is passed on as out, so the inner lookup overwrites it (with null on a
		/// miss) whenever the classification exists, even if the room is not found.
		/// </summary>
		public bool TryGetRoomValues(string classification, string floor, string room, ref RoomSpecificationAggregateRoomValues? values)
		{
			RoomSpecificationAggregateValues? aggregateValues = null;
			return (this.valuesByClassification.TryGetValue(classification, out aggregateValues) &&
						aggregateValues.TryGetRoomValues(floor, room, out values));
		}
		public bool TryGetRoomValue(string classification, string floor, string roomName, string title, ref string? value)
		{
			RoomSpecificationAggregateValues? aggregateValues = null;
			return (this.valuesByClassification.TryGetValue(classification, out aggregateValues) &&
						aggregateValues.TryGetRoomValue(floor, roomName, title, ref value));
		}
		public bool TryGetEquipmentValues(string classification, string floor, string room, int index, ref RoomSpecificationAggregateEquipmentValues? values)
		{
			RoomSpecificationAggregateValues? aggregateValues = null;
			return (this.valuesByClassification.TryGetValue(classification, out aggregateValues) &&
						aggregateValues.TryGetEquipmentValues(floor, room, index, ref values));
		}
		public bool TryGetEquipmentValues(string classification, string floor, string room, string partsCode, ref RoomSpecificationAggregateEquipmentValues? values)
		{
			RoomSpecificationAggregateValues? aggregateValues = null;
			return (this.valuesByClassification.TryGetValue(classification, out aggregateValues) &&
						aggregateValues.TryGetEquipmentValues(floor, room, partsCode, ref values));
		}
		public bool TryGetEquipmentValue(string classification, string floor, string roomName, string title, int index, ref string? value)
		{
			RoomSpecificationAggregateValues? aggregateValues = null;
			return (this.valuesByClassification.TryGetValue(classification, out aggregateValues) &&
						aggregateValues.TryGetEquipmentValue(floor, roomName, title, index, ref value));
		}
		public bool TryGetEquipmentValue(string classification, string floor, string roomName, string title, string partsCode, ref string? value)
		{
			RoomSpecificationAggregateValues? aggregateValues = null;
			return (this.valuesByClassification.TryGetValue(classification, out aggregateValues) &&
						aggregateValues.TryGetEquipmentValue(floor, roomName, title, partsCode, ref value));
		}
		public bool TryGetEquipmentCount(string classification, string floor, string roomName, out int count)
		{
			// count must be assigned because it is an out parameter; it stays 0 when the
			// classification or the room is missing.
			count = 0;
			RoomSpecificationAggregateValues? aggregateValues = null;
			return (this.valuesByClassification.TryGetValue(classification, out aggregateValues) &&
						aggregateValues.TryGetEquipmentCount(floor, roomName, ref count));
		}
		public void Add(string classification, RoomSpecificationAggregateValues values)
		{
			// Dictionary.Add throws when the classification is already present, so call Remove
			// first to replace an entry.
			this.valuesByClassification.Add(classification, values);
		}
		public bool Remove(string classification)
		{
			return this.valuesByClassification.Remove(classification);
		}
		/// <summary>
		/// Replaces this map's entries with the source's, but each RoomSpecificationAggregateValues
		/// object is shared with the source rather than cloned. A room changed through one map is
		/// therefore seen through the other, and Clone inherits this.
		/// </summary>
		public void Copy(RoomSpecificationAggregateData source)
		{
			this.valuesByClassification.Clear();
			foreach (var classification in source.valuesByClassification.Keys)
			{
				this.valuesByClassification[classification] = source.valuesByClassification[classification];
			}
		}
		public RoomSpecificationAggregateData Clone()
		{
			var instance = new RoomSpecificationAggregateData();
			instance.Copy(this);
			return instance;
		}
		/// <summary>
		/// Expects the layout Write produces. With baseKey "D." it reads "D.Count", then for i = 0
		/// it reads "D.Classification.0" and the values under "D.Values.0.". A repeated
		/// classification overwrites the earlier entry.
		/// </summary>
		public void Read(DictionaryReader reader, string baseKey)
		{
			this.valuesByClassification.Clear();
			int count = 0;
			string? classification = null;
			reader.ReadInt32(baseKey + "Count", ref count);
			for (int i = 0; i < count; i++) {
				// Reset on each pass so that a classification from the previous entry cannot be
				// reused if the read leaves the ref argument unchanged.
				classification = null;
				reader.ReadString(baseKey + "Classification."+i, ref classification);
				var values = new RoomSpecificationAggregateValues();
				values.Read(reader, baseKey + "Values." + i + ".");
				this.valuesByClassification[classification] = values;
			}
		}
		public void Write(DictionaryWriter writer, string baseKey)
		{
			writer.WriteInt32(baseKey + "Count", this.valuesByClassification.Count);
			// count numbers entries in dictionary enumeration order, not sorted order, so that
			// Classification.i and Values.i always describe the same entry.
			int count = 0;
			foreach (var classification in this.valuesByClassification.Keys)
			{
				writer.WriteString(baseKey + "Classification." + count, classification);
				var values = this.valuesByClassification[classification];
				values.Write(writer, baseKey + "Values." + count + ".");
				count++;
			}
		}
		/// <summary>
		/// Equal when both maps hold the same classifications and each pair of value objects is
		/// equal by its own Equals; key order does not matter.
		/// </summary>
		public override bool Equals(object o)
		{
			var other = o as RoomSpecificationAggregateData;
			if (other == null) return false;
			var count = other.valuesByClassification.Count;

			if (this.valuesByClassification.Count != count) return false;

			foreach (var classification in this.valuesByClassification.Keys)
			{
				if (!other.valuesByClassification.ContainsKey(classification))
				   return false;
				if (!this.valuesByClassification[classification].Equals(other.valuesByClassification[classification])) return false;
			}
			return true;
		}
	}
}
