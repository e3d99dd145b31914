/*
 * Groups the rooms of one classification under a single index table, keyed by a floor and room
 * pair. Every room created here receives that same table, so titles resolve the same way in all
 * rooms. Lookups build a FloorAndRoomKeyPair from the floor and room strings and delegate to the
 * room's methods, returning false when the pair is absent. The Set methods create a room on first
 * use. Read and Write store the table first and then the rooms, all under one key prefix.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace ValleLia.Tools
{
	public class RoomSpecificationAggregateValues
	{
		private RoomSpecificationAggregateValuesIndexTable indexTable;
		/// <summary>
		/// A fresh key is built for every call, so lookups depend on FloorAndRoomKeyPair's equality
		/// and hash code rather than on reference identity.
		/// </summary>
		private Dictionary<FloorAndRoomKeyPair, RoomSpecificationAggregateRoomValues> rooms;

		/// <summary>
		/// Builds the index table from the setting; the parameterless constructor leaves an empty
		/// table for Read or Copy to fill.
		/// </summary>
		public RoomSpecificationAggregateValues(RoomSpecificationSetting setting)
		{
			this.indexTable = new RoomSpecificationAggregateValuesIndexTable(setting);
			this.rooms = new Dictionary<FloorAndRoomKeyPair, RoomSpecificationAggregateRoomValues>();
		}

		public RoomSpecificationAggregateValues()
		{
			this.indexTable = new RoomSpecificationAggregateValuesIndexTable();
			this.rooms = new Dictionary<FloorAndRoomKeyPair, RoomSpecificationAggregateRoomValues>();
		}
		[System.Runtime.CompilerServices.IndexerName("RoomValues")]
		public RoomSpecificationAggregateRoomValues? this[string floor, string room]
		{
			get
			{
				var key = new FloorAndRoomKeyPair(floor, room);
				RoomSpecificationAggregateRoomValues? values = null;
				if (this.rooms.TryGetValue(key, out values)) return values;
				return null;
			}
		}
		public int RoomCount => this.rooms.Count;
		public bool TryGetRoomValues(string floor, string room, out RoomSpecificationAggregateRoomValues? values)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			return this.rooms.TryGetValue(key, out values);
		}
		public bool TryGetRoomValue(string floor, string room, string title, ref string? value)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? values = null;
			// values is touched only after the dictionary lookup succeeds, because && stops when
			// the room is missing.
			return (this.rooms.TryGetValue(key, out values) && values.TryGetValue(title, ref value));
		}
		public bool TryGetEquipmentValues(string floor, string room, int index, ref RoomSpecificationAggregateEquipmentValues? values)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? roomValues = null;
			return (this.rooms.TryGetValue(key, out roomValues) && roomValues.TryGetEquipmentValues(index, ref values));
		}
		public bool TryGetEquipmentValues(string floor, string room, string partsCode, ref RoomSpecificationAggregateEquipmentValues? values)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? roomValues = null;
			return (this.rooms.TryGetValue(key, out roomValues) && roomValues.TryGetEquipmentValues(partsCode, ref values));
		}
		public bool TryGetEquipmentValue(string floor, string room, string title, int index, ref string? value)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? roomValues = null;
			return (this.rooms.TryGetValue(key, out roomValues) && roomValues.TryGetEquipmentValue(title, index, ref value));
		}
		public bool TryGetEquipmentValue(string floor, string room, string title, string partsCode, ref string? value)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? roomValues = null;
			return (this.rooms.TryGetValue(key, out roomValues) && roomValues.TryGetEquipmentValue(title, partsCode, ref value));
		}
		/// <summary>
		/// When the room is missing, count is left as the caller passed it.
		/// </summary>
		public bool TryGetEquipmentCount(string floor, string room, ref int count)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? roomValues = null;
			if (this.rooms.TryGetValue(key, out roomValues))
			{
				count = roomValues.EquipmentCount;
				return true;
			}
			return false;
		}
		/// <summary>
		/// For an existing room only the value row is replaced and its equipment is kept. A new
		/// room stores the same key object as its roomKey.
		/// </summary>
		public void SetRoomValues(string floor, string room, string[] values)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? roomValues = null;
			if (this.rooms.TryGetValue(key, out roomValues))
			{
				roomValues.SetValues(values);
			}
			else
			{
				this.rooms.Add(key, new RoomSpecificationAggregateRoomValues(this.indexTable, key, values));
			}
		}
		public void SetEquipmentValues(string floor, string room, string partsCode, string[] values)
		{
			var key = new FloorAndRoomKeyPair(floor, room);
			RoomSpecificationAggregateRoomValues? roomValues = null;
			if (!this.rooms.TryGetValue(key, out roomValues))
			{
				// Equipment can be set before any room values; the room starts with an empty row,
				// so its titles read as null until SetRoomValues fills it.
				roomValues = new RoomSpecificationAggregateRoomValues(this.indexTable, key, Array.Empty<string>());
				this.rooms.Add(key, roomValues);
			}
			roomValues.SetEquipmentValues(partsCode, values);
		}
		public void Copy(RoomSpecificationAggregateValues source)
		{
			// The index table is shared with the source, while each room object is cloned, so
			// editing a room through a clone leaves the source unchanged.
			this.indexTable = source.indexTable;
			this.rooms.Clear();
			foreach (var key in source.rooms.Keys)
			{
				this.rooms[key] = source.rooms[key].Clone();
			}
		}
		public RoomSpecificationAggregateValues Clone()
		{
			var instance = new RoomSpecificationAggregateValues();
			instance.Copy(this);
			return instance;
		}
		public void Read(DictionaryReader reader, string key)
		{
			// The table is read first so that every room constructed below shares the loaded
			// table.
			this.indexTable.Read(reader, key);
			this.rooms.Clear();
			var count = 0;
			reader.ReadInt32(key + "KeyCount", ref count);
			for (int i = 0; i < count; i++)
			{
				var pair = new FloorAndRoomKeyPair();
				// With key "V.", entry 0 reads its pair under "V.KeyPair.0." and its room under
				// "V.RoomValues.0.". The room reads its own copy of the key under
				// "V.RoomValues.0.RoomKey.", but the dictionary key is the separately read pair.
				pair.Read(reader, key + "KeyPair." + i + ".");
				var values = new RoomSpecificationAggregateRoomValues(this.indexTable);
				values.Read(reader, key + "RoomValues." + i + ".");
				// Indexer assignment means a repeated pair overwrites the earlier room instead of
				// throwing.
				this.rooms[pair] = values;
			}
		}
		public void Write(DictionaryWriter writer, string key)
		{
			this.indexTable.Write(writer, key);
			writer.WriteInt32(key + "KeyCount", this.rooms.Count);
			// count ties each KeyPair.i to its RoomValues.i in dictionary enumeration order.
			int count = 0;
			foreach (var pair in this.rooms.Keys)
			{
				pair.Write(writer, key + "KeyPair." + count + ".");
				var values = this.rooms[pair];
				values.Write(writer, key + "RoomValues." + count + ".");
				count++;
			}
		}
		/// <summary>
		/// The index tables must be equal. Each room key must then exist in both objects with rooms
		/// equal by their own Equals, and room order is ignored.
		/// </summary>
		public override bool Equals(object o)
		{
			var other = o as RoomSpecificationAggregateValues;
			if (other == null) return false;
			if (!this.indexTable.Equals(other.indexTable)) return false;
			var count = other.rooms.Count;

			if (this.rooms.Count != count) return false;

			foreach (var key in this.rooms.Keys)
			{
				if (!other.rooms.ContainsKey(key)) 
					 return false;
				if (!this.rooms[key].Equals(other.rooms[key])) return false;
			}
			return true;
		}
	}
}
