/*
 * Keeps an ordered list of named static-pressure sets and a selected index, and merges their
 * intervals into a map of which IDs display rubber. Add refuses repeated names. CurrentIndex
 * corrects itself when it points past the end, and GetRubberDisp reads it to decide whose
 * DisplayRubber flags count. Load and Save share a prefix + "Set.{n}." key layout, and Copy and
 * Clone duplicate every set through its own Copy.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
	public class StaticPressureCalculation
	{
		public int CurrentIndex
		{
			// On read, an index at or past the end is rewritten to 0, or to -1 for an empty list,
			// and stored. Other negative values stay as they are and make CurrentSet null.
			get
			{
				if (currentIndex >= staticPressureSets.Count)
				{
					if (staticPressureSets.Count == 0)
					{
						currentIndex = -1;
					}
					else
					{
						currentIndex = 0;
					}
				}
				return currentIndex;
			}
			set
			{
				if (value >= staticPressureSets.Count)
				{
					// ~(-1) equals 0, so with 2 sets, assigning 4 selects the first set; with
					// none, -1 means no selection.
					value = (staticPressureSets.Count != 0) ? ~(-1) : (-1);
				}
				currentIndex = value;
			}
		}
		public StaticPressureSet CurrentSet => this[CurrentIndex];
		public StaticPressureSet get_Set(int index) { return this[index]; }

		public StaticPressureSet this[int index]
		{
			get
			{
				if ((index >= 0) && (index < staticPressureSets.Count))
				{
					return staticPressureSets[index];
				}
				return null;
			}
			// Out-of-range writes are ignored without any error, and the incoming set's name is
			// not checked for duplicates.
			set
			{
				if ((index >= 0) && (index < staticPressureSets.Count))
				{
					staticPressureSets[index] = value;
				}
			}
		}
		public int SetCount => staticPressureSets.Count;
		public void Clear()
		{
			currentIndex = -1;
			staticPressureSets.Clear();
		}
		/// <summary>
		/// Returns the index of the appended set, or -1 when the set is null or its name is taken;
		/// ContainsName uses ordinal, case-sensitive string equality.
		/// </summary>
		public int Add(StaticPressureSet set)
		{
			if (set == null)
			{
				return -1;
			}
			if (ContainsName(set.Name))
			{
				return -1;
			}
			staticPressureSets.Add(set);
			return (staticPressureSets.Count - 1);
		}
		public int Add(string name)
		{
			if (ContainsName(name))
			{
				return -1;
			}
			var sp = new StaticPressureSet();
			sp.Name = name;
			staticPressureSets.Add(sp);
			return (staticPressureSets.Count - 1);
		}
		public bool ContainsName(string name)
		{
			if (staticPressureSets.Count == 0)
			{
				return false;
			}
			foreach (StaticPressureSet sp in staticPressureSets)
			{
				if (sp.Name == name)
				{
					return true;
				}
			}
			return false;
		}
		public StringCollection GetUsingNames()
		{
			var result = new StringCollection();
			if (staticPressureSets.Count == 0)
			{
				return result;
			}
			foreach (StaticPressureSet sp in staticPressureSets)
			{
				result.Add(sp.Name);
			}
			return result;
		}
		/// <summary>
		/// The result maps ExternalID to ID to show-rubber. Sets are visited in index order, and
		/// IDs whose result IsMachine are skipped. The current set writes its DisplayRubber; other
		/// sets only add false for IDs not yet present.
		/// </summary>
		public Dictionary<uint, Dictionary<uint, bool>> GetRubberDisp()
		{
			var result = new Dictionary<uint, Dictionary<uint, bool>>();
			for (int setIndex = 0; (setIndex < staticPressureSets.Count); ++setIndex)
			{
				if (setIndex == CurrentIndex)
				{
					for (int intervalIndex = 0; (intervalIndex < staticPressureSets[setIndex].IntervalCount); intervalIndex++)
					{
						var interval = staticPressureSets[setIndex].get_Interval(intervalIndex);
						if (!result.ContainsKey(interval.ExternalID))
						{
							result[interval.ExternalID] = new Dictionary<uint, bool>();
						}
						var rbs = result[interval.ExternalID];
						foreach (uint id in interval.IDs)
						{
							if (!interval.Results.ContainsKey(id) || !(interval.Results[id].IsMachine()))
							{
								// This is a plain overwrite, so when several current intervals
								// share an ExternalID and ID, the last interval's flag wins; for
								// example, true then false gives false.
								rbs[id] = interval.DisplayRubber;
							}
						}
						// These IDs are written without the machine check.
						foreach (uint id in interval.StaticPressureIntervalSingleIDs)
						{
							rbs[id] = interval.DisplayRubber;
						}
					}
				}
				else
				{
					for (int intervalIndex = 0; (intervalIndex < staticPressureSets[setIndex].IntervalCount); intervalIndex++)
					{
						var interval = staticPressureSets[setIndex].get_Interval(intervalIndex);
						if (!result.ContainsKey(interval.ExternalID))
						{
							result[interval.ExternalID] = new Dictionary<uint, bool>();
						}
						var rbs = result[interval.ExternalID];
						foreach (uint id in interval.IDs)
						{
							if (!interval.Results.ContainsKey(id) || !(interval.Results[id].IsMachine()))
							{
								if (!rbs.ContainsKey(id))
								{
									rbs[id] = false;
								}
							}
						}
						foreach (uint id in interval.StaticPressureIntervalSingleIDs)
						{
							if (!rbs.ContainsKey(id))
							{
								rbs[id] = false;
							}
						}
					}
				}
			}
			return result;
		}
		public StaticPressureCalculation Clone()
		{
			var clone = new StaticPressureCalculation();
			clone.Copy(this);
			return clone;
		}
		public void Copy(StaticPressureCalculation source)
		{
			// Copied as stored, without the getter's clamping.
			currentIndex = source.currentIndex;
			staticPressureSets.Clear();
			for (int i = 0; (i < source.staticPressureSets.Count); i++)
			{
				StaticPressureSet src = source.staticPressureSets[i];
				var set = new StaticPressureSet();
				set.Copy(src);
				staticPressureSets.Add(set);
			}
		}
		public bool Load(string baseKey, SettingsProvider setting)
		{
			int version = 1;
			{
				string key = baseKey + "Version";
				setting.GetValue(key, ref version);
			}
			{
				int cur = 0;
				string key = baseKey + "Current";
				setting.GetValue(key, ref cur);
				currentIndex = cur;
			}
			staticPressureSets.Clear();
			{
				int cnt = 0;
				string key = baseKey + "SetCount";
				setting.GetValue(key, ref cnt);
				for (int i = 0; (i < cnt); i++)
				{
					var set = new StaticPressureSet();
					string setKey = string.Format(baseKey + "Set.{0}.", i);
					// Version starts at 1 before reading. Sets whose Load returns false are
					// skipped, so later sets shift down and the saved Current may then select
					// another set.
					if (set.Load(setKey, setting, version))
					{
						staticPressureSets.Add(set);
					}
				}
			}
			return true;
		}
		public bool Save(string baseKey, SettingsProvider setting)
		{
			{
				string key = baseKey + "Version";
				// Always written as 2, so after a Save, Load passes 2 to every set.
				setting.SetValue(key, 2);
			}
			{
				int cur = currentIndex;
				string key = baseKey + "Current";
				setting.SetValue(key, cur);
			}
			{
				int cnt = staticPressureSets.Count;
				string key = baseKey + "SetCount";
				setting.SetValue(key, cnt);
				for (int i = 0; (i < staticPressureSets.Count); i++)
				{
					string setKey = baseKey + "Set.{0}.";
					staticPressureSets[i].Save(string.Format(setKey, i), setting);
				}
			}
			return true;
		}
		public StaticPressureCalculation()
		{
			currentIndex = -1;
			staticPressureSets = new List<StaticPressureSet>();
		}
		
		private int currentIndex;
		
		private List<StaticPressureSet> staticPressureSets;
	}
}
