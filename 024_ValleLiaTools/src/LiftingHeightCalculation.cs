/*
 * Keeps an ordered list of named lifting-height sets and a selected index, and merges the sets'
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
	public class LiftingHeightCalculation
	{
		public int CurrentIndex
		{
			// On read, a stored index at or past the end is rewritten to 0, or to -1 when the list
			// is empty, and the new value is stored. Other negative values pass through unchanged
			// and make CurrentSet null.
			get
			{
				if (currentIndex >= liftingHeightSets.Count)
				{
					if (liftingHeightSets.Count == 0)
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
				if (value >= liftingHeightSets.Count)
				{
					// ~(-1) is 0, so with 3 sets, assigning 5 stores 0; with no sets, any value
					// from 0 upward stores -1.
					value = (liftingHeightSets.Count != 0) ? ~(-1) : (-1);
				}
				currentIndex = value;
			}
		}
		public LiftingHeightSet CurrentSet => this[CurrentIndex];
		public LiftingHeightSet get_Set(int index) { return this[index]; }

		public LiftingHeightSet this[int index]
		{
			get
			{
				if ((index >= 0) && (index < liftingHeightSets.Count))
				{
					return liftingHeightSets[index];
				}
				return null;
			}
			// This setter has no range check, unlike the getter, so List throws
			// ArgumentOutOfRangeException for a bad index; the new set's name is not checked
			// against the other sets.
			set { liftingHeightSets[index] = value; }
		}
		public int SetCount => liftingHeightSets.Count;
		public void Clear()
		{
			currentIndex = -1;
			liftingHeightSets.Clear();
		}
		/// <summary>
		/// Returns the new index, or -1 for a null set or a name already present.
		/// </summary>
		public int Add(LiftingHeightSet set)
		{
			if (set == null)
			{
				return -1;
			}
			if (ContainsName(set.Name))
			{
				return -1;
			}
			liftingHeightSets.Add(set);
			return (liftingHeightSets.Count - 1);
		}
		public int Add(string name)
		{
			if (ContainsName(name))
			{
				return -1;
			}
			var lh = new LiftingHeightSet();
			lh.Name = name;
			liftingHeightSets.Add(lh);
			return (liftingHeightSets.Count - 1);
		}
		public bool ContainsName(string name)
		{
			if (liftingHeightSets.Count == 0)
			{
				return false;
			}
			foreach (LiftingHeightSet lh in liftingHeightSets)
			{
				if (lh.Name == name)
				{
					return true;
				}
			}
			return false;
		}
		public StringCollection GetUsingNames()
		{
			var result = new StringCollection();
			if (liftingHeightSets.Count == 0)
			{
				return result;
			}
			foreach (LiftingHeightSet lh in liftingHeightSets)
			{
				result.Add(lh.Name);
			}
			return result;
		}
		/// <summary>
		/// The result maps ExternalID to ID to show-rubber, and IDs whose result IsMachine are
		/// skipped. Only the current set writes DisplayRubber; other sets just add false for IDs
		/// not yet present, so they never override a value.
		/// </summary>
		public Dictionary<uint, Dictionary<uint, bool>> GetRubberDisp()
		{
			var result = new Dictionary<uint, Dictionary<uint, bool>>();
			for (int setIndex = 0; (setIndex < liftingHeightSets.Count); ++setIndex)
			{
				if (setIndex == CurrentIndex)
				{

					for (int intervalIndex = 0; (intervalIndex < liftingHeightSets[setIndex].IntervalCount); intervalIndex++)
					{
						var interval = liftingHeightSets[setIndex].get_Interval(intervalIndex);
						if (!result.ContainsKey(interval.ExternalID))
						{
							result[interval.ExternalID] = new Dictionary<uint, bool>();
						}
						var rbs = result[interval.ExternalID];
						foreach (uint id in interval.IDs)
						{
							if (interval.Results.ContainsKey(id) && interval.Results[id].IsMachine())
							{
								continue;
							}
							// A stored true is kept. For example, an ID in two current intervals
							// with the same ExternalID, with DisplayRubber true and then false,
							// stays true, while a false left by an earlier non-current set is
							// overwritten.
							if (!rbs.ContainsKey(id) || !rbs[id])
							{
								rbs[id] = interval.DisplayRubber;
							}
						}
						// SingleIDs bypass both the machine check and the keep-true rule, so the
						// last interval that lists the ID wins.
						foreach (uint id in interval.SingleIDs)
						{
							rbs[id] = interval.DisplayRubber;
						}
					}
				}
				else
				{
					for (int intervalIndex = 0; (intervalIndex < liftingHeightSets[setIndex].IntervalCount); intervalIndex++)
					{
						var interval = liftingHeightSets[setIndex].get_Interval(intervalIndex);
						if (!result.ContainsKey(interval.ExternalID))
						{
							result[interval.ExternalID] = new Dictionary<uint, bool>();
						}
						var rbs = result[interval.ExternalID];
						foreach (uint id in interval.IDs)
						{
							if (interval.Results.ContainsKey(id) && interval.Results[id].IsMachine())
							{
								continue;
							}
							if (!rbs.ContainsKey(id))
							{
								rbs[id] = false;
							}
						}
						foreach (uint id in interval.SingleIDs)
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
		public LiftingHeightCalculation Clone()
		{
			var clone = new LiftingHeightCalculation();
			clone.Copy(this);
			return clone;
		}
		public void Copy(LiftingHeightCalculation source)
		{
			currentIndex = source.currentIndex;
			liftingHeightSets.Clear();
			for (int i = 0; (i < source.liftingHeightSets.Count); i++)
			{
				LiftingHeightSet src = source.liftingHeightSets[i];
				var set = new LiftingHeightSet();
				set.Copy(src);
				liftingHeightSets.Add(set);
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
				// Stored unchecked; a value past the loaded sets is corrected only when
				// CurrentIndex is read.
				currentIndex = cur;
			}
			liftingHeightSets.Clear();
			{
				int cnt = 0;
				string key = baseKey + "SetCount";
				setting.GetValue(key, ref cnt);
				for (int i = 0; (i < cnt); i++)
				{
					var set = new LiftingHeightSet();
					string setKey = string.Format(baseKey + "Set.{0}.", i);
					// Sets whose Load returns false are dropped, so later sets shift down and the
					// saved Current may then select a different set.
					if (set.Load(setKey, setting, version))
					{
						liftingHeightSets.Add(set);
					}
				}
			}
			return true;
		}
		public bool Save(string baseKey, SettingsProvider setting)
		{
			{
				string key = baseKey + "Version";
				// Version is always written as 2, whatever version was loaded.
				setting.SetValue(key, 2);
			}
			{
				int cur = currentIndex;
				string key = baseKey + "Current";
				setting.SetValue(key, cur);
			}
			{
				int cnt = liftingHeightSets.Count;
				string key = baseKey + "SetCount";
				setting.SetValue(key, cnt);
				for (int i = 0; (i < liftingHeightSets.Count); i++)
				{
					string setKey = baseKey + "Set.{0}.";
					liftingHeightSets[i].Save(string.Format(setKey, i), setting);
				}
			}
			return true;
		}
		public LiftingHeightCalculation()
		{
			currentIndex = -1;
			liftingHeightSets = new List<LiftingHeightSet>();
		}
		
		private int currentIndex;
		
		private List<LiftingHeightSet> liftingHeightSets;
	}
}
