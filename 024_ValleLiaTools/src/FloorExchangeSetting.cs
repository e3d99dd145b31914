/*
 * Maps floor names of one floor-height setup to floor names of another, and falls back to the name
 * itself when no mapping exists. Initialize builds the whole table from two floor settings and
 * their base floors. It first pairs floors that have the same name, then shifts those pairs when
 * the base floor changes, and finally fills every unpaired floor by comparing levels. The table
 * can also be edited entry by entry, copied and compared. It can be persisted as a binary stream
 * or through a SettingsProvider under string keys, with BaseFloor stored alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Tools
{
	public class FloorExchangeSetting : IEquatable<FloorExchangeSetting>
	{
		/// <summary>
		/// Keys are floor names of the original setup and values are the names they map to. Keys
		/// are unique, so Add and Initialize throw on a repeated original name, while the indexer
		/// setter overwrites.
		/// </summary>
		Dictionary<string, string> exchangeTable;

		string baseFloor;

		public FloorExchangeSetting()
		{
			exchangeTable = new Dictionary<string, string>();
		}

		public string this[string floor]
		{
			// Reading an unmapped floor returns the name itself through Exchange; writing adds a
			// new entry or overwrites an existing one.
			get { return Exchange(floor);  }
			set { exchangeTable[floor] = value; System.GC.KeepAlive(this); }
		}

		public string BaseFloor
		{
			get { return baseFloor; }
			set { baseFloor = value; }
		}

		public void Initialize(FloorHeightSetting originalFloorHeightSetting, string originalBaseFloorName, FloorHeightSetting changedFloorHeightSetting, string changedBaseFloorName)
		{
			double baseLevelOriginal = 0.0, baseLevelChnaged = 0.0;

			exchangeTable.Clear();
            System.GC.KeepAlive(this);
            // There is one slot per original floor, in original order; a null slot means that
            // floor is not yet mapped.
            string[] exchangedFloors = new string[originalFloorHeightSetting.FloorCount];

			//同一名称の階
			int directIndex = 0;
			// The first pass pairs floors by name, but only when the match in the changed setup
			// lies at or after the previous match, which keeps the pairs in order. Example:
			// original A,B,C against changed C,A,B pairs A at 1 and B at 2; C is found at 0, which
			// is below 2, so it stays null.
			for (int i = 0; i < exchangedFloors.Length; i++)
			{
				string floor = originalFloorHeightSetting.get_FloorName(i);
				int index = changedFloorHeightSetting.Find(floor);
				if (index >= 0 && index >= directIndex)
				{
					exchangedFloors[i] = floor;
					directIndex = index;
				}
			}

			if (originalBaseFloorName != changedBaseFloorName)
			{
				// 基準階が異なれば移動量だけ移行する
				List<string> changedConcurrentFloors = new List<string>();
				// Lists the paired floors in the changed setup's order, so positions in this list
				// count only floors that appear on both sides.
				for (int i = 0; i < changedFloorHeightSetting.FloorCount; i++)
				{
					string floor1 = changedFloorHeightSetting.get_FloorName(i);
					if (Array.IndexOf(exchangedFloors, floor1) >= 0)
						changedConcurrentFloors.Add(floor1);
				}

				int originalBaseIndex = originalFloorHeightSetting.GetOrderIndex(originalBaseFloorName);
				bool shifted = false;
				// The shift needs the original base floor to have been paired, and both its
				// partner and the new base must be in the list. Example: with list 1F,2F,3F,
				// original base 1F paired at 0 and new base 2F at 1, diff is 1. 1F then maps to 2F
				// and 2F to 3F, while 3F runs past the end and becomes null.
				if (originalBaseIndex >= 0 && exchangedFloors[originalBaseIndex] != null)
				{
					int changedOriginalIndex = changedConcurrentFloors.IndexOf(exchangedFloors[originalBaseIndex]);
					int changedBaseIndex = changedConcurrentFloors.IndexOf(changedBaseFloorName);
					if (changedOriginalIndex >= 0 && changedBaseIndex >= 0)
					{
						int diff = changedBaseIndex - changedOriginalIndex;
						for (int i = 0; i < exchangedFloors.Length; i++)
						{
							if (exchangedFloors[i] != null)
							{
								changedOriginalIndex = changedConcurrentFloors.IndexOf(exchangedFloors[i]);
								if (changedOriginalIndex >= 0)
								{
									changedOriginalIndex = changedOriginalIndex + diff;
									if (changedOriginalIndex >= 0 && changedOriginalIndex < changedConcurrentFloors.Count)
										exchangedFloors[i] = changedConcurrentFloors[changedOriginalIndex];
									else
										exchangedFloors[i] = null;
								}
								else
									exchangedFloors[i] = null;
							}
						}
						shifted = true;
					}
				}

				// When no shift was possible, all name pairs are dropped and only the original
				// base floor is pinned to the new base floor; every other floor is then placed by
				// level below.
				if (!shifted)
				{
					//原点がnullの階

					for (int i = 0; i < exchangedFloors.Length; i++)
						exchangedFloors[i] = null;

					if (originalBaseIndex >= 0)
						exchangedFloors[originalBaseIndex] = changedBaseFloorName;
				}
			}

			// A negative return is taken to mean the base floor was not found, and its level then
			// falls back to 0.0.
			if (originalFloorHeightSetting.GetFloorLevel(originalBaseFloorName, ref baseLevelOriginal) < 0)
				baseLevelOriginal = 0.0;

			if (changedFloorHeightSetting.GetFloorLevel(changedBaseFloorName, ref baseLevelChnaged) < 0)
				baseLevelChnaged = 0.0;

			// This difference is added to each original level, so a floor keeps its height above
			// its base when it moves to the new base. Example: an original base at 0.0 and a new
			// base at 3.5 give 3.5.
			double baseLevelDiff = baseLevelChnaged - baseLevelOriginal;

			for (int i = 0; i < exchangedFloors.Length; i++)
			{
				// Slots are filled in ascending order, so the previous slot is already filled and
				// gives the lower bound. The next filled slot gives the upper bound, or the top
				// floor of the changed setup when no filled slot follows.
				if (exchangedFloors[i] == null)
				{
					// null の階

					// 前方向に交換済みの階を見つける
					int lastIndex = 0;
					if (i != 0)
						lastIndex = changedFloorHeightSetting.GetOrderIndex(exchangedFloors[i - 1]);

					// 後方向に交換済みの階を見つける
					int nextIndex = changedFloorHeightSetting.FloorCount - 1;
					for (int j = i + 1; j < exchangedFloors.Length; j++)
					{
						if (exchangedFloors[j] != null)
						{
							nextIndex = changedFloorHeightSetting.GetOrderIndex(exchangedFloors[j]);
							break;
						}
					}

					// The shifted level is clamped to the two bounds. Otherwise the search goes
					// down from the upper bound to the first floor whose level is at or below it.
					// Example: level 7.0 between bounds at 3.5 and 10.5, with a floor at 7.2
					// between them, picks the floor at 3.5, since 10.5 and 7.2 both lie above 7.0.
					double levelSource = originalFloorHeightSetting[i] + baseLevelDiff;
					if (levelSource <= changedFloorHeightSetting[lastIndex])
						exchangedFloors[i] = changedFloorHeightSetting.get_FloorName(lastIndex);
					else if (levelSource >= changedFloorHeightSetting[nextIndex])
						exchangedFloors[i] = changedFloorHeightSetting.get_FloorName(nextIndex);
					else
					{
						int j = nextIndex;
						for (; j >= lastIndex; j--)
						{
							if (levelSource >= changedFloorHeightSetting[j])
							{
								exchangedFloors[i] = changedFloorHeightSetting.get_FloorName(j);
								break;
							}
						}

						// Reached only if no floor in the range matched, in which case the lower
						// bound is used.
						if (exchangedFloors[i] == null)
							exchangedFloors[i] = changedFloorHeightSetting.get_FloorName(lastIndex);
					}
				}
			}

			for (int i = 0; i < exchangedFloors.Length; i++)
			{
				string originalFloorName = originalFloorHeightSetting.get_FloorName(i);
				exchangeTable.Add(originalFloorName, exchangedFloors[i]);
                System.GC.KeepAlive(this);
            }
			// BaseFloor is set only after the table has been rebuilt, and it always takes the
			// original base name.
			baseFloor = originalBaseFloorName;
		}

		public void Add(string floor, string exchangeFloor)
		{
			exchangeTable.Add(floor, exchangeFloor);
            System.GC.KeepAlive(this);
        }

		public void Remove(string floor)
		{
			exchangeTable.Remove(floor);
            System.GC.KeepAlive(this);
        }

		public void Clear()
		{
			exchangeTable.Clear();
            System.GC.KeepAlive(this);
        }

		public bool Contains(string floor)
		{
			bool result = exchangeTable.ContainsKey(floor);
            System.GC.KeepAlive(this);
            return result;
		}

		public bool IsEmpty()
		{
			bool result = exchangeTable.Count == 0;
            System.GC.KeepAlive(this);
            return result;
		}

		public Dictionary<string, string> ToDictionary()
		{
			// Returns a copy, so changes made to the returned dictionary do not affect this
			// setting.
			return new Dictionary<string, string>(exchangeTable as IDictionary<string, string>);
		}

		public string Exchange(string floor)
		{
			string result = null;
			// An unmapped floor comes back unchanged. A null floor makes TryGetValue throw
			// ArgumentNullException.
			if (exchangeTable.TryGetValue(floor, out result))
            {
                System.GC.KeepAlive(this);
                return result;
			}

			return floor;
		}

		public FloorExchangeSetting Clone()
		{
			FloorExchangeSetting result = new FloorExchangeSetting();
			result.Copy(this);
			return result;
		}

		public void Copy(FloorExchangeSetting source)
		{
			// A new dictionary is built, so later edits to either object do not reach the other.
			exchangeTable = new Dictionary<string, string>(source.exchangeTable as IDictionary<string, string>);
			baseFloor = source.baseFloor;
		}

		public void Read(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);

			// Expects the layout Write produces: an Int32 count, then that many from/to string
			// pairs, then the base floor. Entries are added to the existing table without clearing
			// it first.
			int count = reader.ReadInt32();
			for (int i = count; i > 0; i--)
			{
				string fromName = reader.ReadString();
				string toName = reader.ReadString();
				exchangeTable.Add(fromName, toName);
			}
			baseFloor = reader.ReadString();
            System.GC.KeepAlive(this);
        }

		public void Write(Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(exchangeTable.Count);
			foreach (KeyValuePair<string, string> pair in this.exchangeTable)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}

			// A null base floor is written as an empty string, so it reads back as empty, not
			// null.
			writer.Write(baseFloor != null ? baseFloor : "");
            System.GC.KeepAlive(this);
        }

		public void Load(SettingsProvider setting, string key)
		{
			string fromKey = null, toKey = null;
			string fromName = null, toName = null;
			string baseName = null;

			exchangeTable.Clear();

			int count = 0;
			string keyString = key + "Count";
			setting.GetValue(keyString, ref count);

			for (int i = 0; i < count; i++)
			{
                // The value is reset before each lookup so one from the previous iteration is
                // never reused. Entries whose from or to name is empty are skipped.
                fromName = "";
				fromKey = key + "From" + i;
				setting.GetValue(fromKey, ref fromName);

				string fromEntity = fromName;

				if (!string.IsNullOrEmpty(fromEntity))
				{
                    toName = "";
					toKey = key + "To" + i;
					setting.GetValue(toKey, ref toName);

					string toEntity = toName;
					if (!string.IsNullOrEmpty(toEntity))
					{
						exchangeTable.Add(fromEntity, toEntity);
					}
				}
			}
            baseName = "";
			string baseKey = key + "Base";
			setting.GetValue(baseKey, ref baseName);
			baseFloor = baseName;
            System.GC.KeepAlive(this);
        }

		public void Load(SettingsProvider setting)
		{
			Load(setting, "FloorExchangeSetting.");
		}

		public void Save(SettingsProvider setting, string key)
		{
            // Indices follow the dictionary's enumeration order and start at 0. The count is
            // written after the loop, so Load reads back exactly these keys under the same
            // "From"/"To"/"Count"/"Base" suffixes.
            int index = 0;
            foreach (KeyValuePair<string, string> pair in exchangeTable)
            {
                string fromName = pair.Key;
                string fromKey = key + "From" + index;
                setting.SetValue(fromKey, fromName);

                string toName = pair.Value;
                string toKey = key + "To" + index;
                setting.SetValue(toKey, toName);
                
                index++;
            }

			string countKey = key + "Count";
			setting.SetValue(countKey, index);

			string baseName = baseFloor;
			string baseKey = key + "Base";
			setting.SetValue(baseKey, baseName);
            System.GC.KeepAlive(this);
        }

		public void Save(SettingsProvider setting)
		{
			Save(setting, "FloorExchangeSetting.");
		}

		public virtual bool Equals(FloorExchangeSetting other)
		{
			if (other == null)
				return false;
			// Equal counts, plus every key of other being present in this with the same value,
			// mean both tables hold the same entries. Values are compared with ordinal string
			// equality.
			if (!StringConvert.IsEqualString(other.baseFloor, this.baseFloor))
            {
                System.GC.KeepAlive(this);
                return false;
			}
			if (other.exchangeTable.Count != this.exchangeTable.Count)
            {
                System.GC.KeepAlive(this);
                return false;
			}

			string value;
			foreach (KeyValuePair<string, string> pair in other.exchangeTable)
			{
				value = null;
				if (!this.exchangeTable.TryGetValue(pair.Key, out value))
                {
                    System.GC.KeepAlive(this);
                    return false;
				}
				if (pair.Value != value)
                {
                    System.GC.KeepAlive(this);
                    return false;
				}
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as FloorExchangeSetting);
		}

		public override string ToString()
		{
			if (string.IsNullOrEmpty(this.baseFloor))
            {
                System.GC.KeepAlive(this);
                return string.Empty;
			}

			if(this.exchangeTable.Count == 0)
			{
                System.GC.KeepAlive(this);
                return string.Empty;
			}

            // Shows the base floor and the floor it maps to, for example "2F → 3F"; an unmapped
            // base shows itself on both sides.
            string result = this.baseFloor + " → " + this.Exchange(this.baseFloor);
            System.GC.KeepAlive(this);
            return result;
		}
	}
}
