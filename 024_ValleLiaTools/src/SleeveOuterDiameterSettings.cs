/*
 * Holds seven tables of sleeve sizes and answers size lookups against them: five cylinder tables
 * searched by nominal diameter and two cube tables searched by long-side length. The AddRange
 * methods sort an incoming list before storing it. The lookups walk a table front to back and stop
 * at the first entry near or above the queried value, so they return the nearest larger entry only
 * when the table is in ascending order. Load and Save pass each table to the settings provider
 * under a fixed key. The Get methods return a new list object rather than the stored field.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
	public class SleeveOuterDiameterSettings
	{
		/// <summary>
		/// The five cylinder tables below, one for each SleeveTypeCylinder case the switches
		/// handle, are searched by nominal diameter and give either a snapped nominal or an outer
		/// diameter.
		/// </summary>
		private SleeveOuterDiameterCylinderSettingList cylinderKamiList;

		private SleeveOuterDiameterCylinderSettingList cylinderZituList;

		private SleeveOuterDiameterCylinderSettingList cylinderZituTubaList;

		private SleeveOuterDiameterCylinderSettingList cylinderTetuList;

		private SleeveOuterDiameterCylinderSettingList cylinderVUList;

		/// <summary>
		/// The two cube tables are searched by long-side length and give a thickness. When the long
		/// side exceeds every entry, the list's UpperSize is returned instead.
		/// </summary>
		private SleeveOuterDiameterCubeSettingList cubeCornerList;

		private SleeveOuterDiameterCubeSettingList cubeCubeZituList;

		/// <summary>
		/// Every table is created here and the fields are never reassigned, so the lookups and Copy
		/// use them without null checks.
		/// </summary>
		public SleeveOuterDiameterSettings()
		{
			cylinderKamiList = new SleeveOuterDiameterCylinderSettingList();
			cylinderZituList = new SleeveOuterDiameterCylinderSettingList();
			cylinderZituTubaList = new SleeveOuterDiameterCylinderSettingList();
			cylinderTetuList = new SleeveOuterDiameterCylinderSettingList();
			cylinderVUList = new SleeveOuterDiameterCylinderSettingList();
			cubeCornerList = new SleeveOuterDiameterCubeSettingList();
			cubeCubeZituList = new SleeveOuterDiameterCubeSettingList();
		}

		private void Load(SettingsProvider settingsProvider, SleeveOuterDiameterCubeSettingList list, string key)
		{
			list.Load(settingsProvider, key);
			GC.KeepAlive(this);
		}

		private void Load(SettingsProvider settingsProvider, SleeveOuterDiameterCylinderSettingList list, string key)
		{
			list.Load(settingsProvider, key);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads all seven tables from the provider, each under its own fixed key. These key
		/// strings must match the ones in Save for a saved table to come back into the same field.
		/// </summary>
		public void Load(SettingsProvider settingsProvider)
		{
			cylinderKamiList.Load(settingsProvider, "Kami");
			GC.KeepAlive(this);
			cylinderZituList.Load(settingsProvider, "Zitu");
			GC.KeepAlive(this);
			cylinderZituTubaList.Load(settingsProvider, "ZituTuba");
			GC.KeepAlive(this);
			cylinderTetuList.Load(settingsProvider, "Tetu");
			GC.KeepAlive(this);
			cylinderVUList.Load(settingsProvider, "VU");
			GC.KeepAlive(this);
			cubeCornerList.Load(settingsProvider, "Corner");
			GC.KeepAlive(this);
			cubeCubeZituList.Load(settingsProvider, "CubeZitu");
			GC.KeepAlive(this);
		}

		private void Save(SettingsProvider settingsProvider, SleeveOuterDiameterCubeSettingList list, string key)
		{
			list.Save(settingsProvider, key);
			GC.KeepAlive(this);
		}

		private void Save(SettingsProvider settingsProvider, SleeveOuterDiameterCylinderSettingList list, string key)
		{
			list.Save(settingsProvider, key);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the seven tables under the same keys that Load reads, in the same order.
		/// </summary>
		public void Save(SettingsProvider settingsProvider)
		{
			cylinderKamiList.Save(settingsProvider, "Kami");
			GC.KeepAlive(this);
			cylinderZituList.Save(settingsProvider, "Zitu");
			GC.KeepAlive(this);
			cylinderZituTubaList.Save(settingsProvider, "ZituTuba");
			GC.KeepAlive(this);
			cylinderTetuList.Save(settingsProvider, "Tetu");
			GC.KeepAlive(this);
			cylinderVUList.Save(settingsProvider, "VU");
			GC.KeepAlive(this);
			cubeCornerList.Save(settingsProvider, "Corner");
			GC.KeepAlive(this);
			cubeCubeZituList.Save(settingsProvider, "CubeZitu");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a new instance and fills it through Copy, so the clone's tables hold their own
		/// entry objects instead of sharing the source's.
		/// </summary>
		public SleeveOuterDiameterSettings Clone()
		{
			SleeveOuterDiameterSettings sleeveOuterDiameterSettings = new SleeveOuterDiameterSettings();
			sleeveOuterDiameterSettings.Copy(this);
			return sleeveOuterDiameterSettings;
		}

		/// <summary>
		/// Empties the target, then adds a new entry object copied from each source entry, so later
		/// edits to one list's entries don't show in the other. UpperSize is carried over too,
		/// because GetOuterThickness falls back to it.
		/// </summary>
		private void Copy(SleeveOuterDiameterCubeSettingList source, SleeveOuterDiameterCubeSettingList list)
		{
			list.Clear();
			foreach (SleeveOuterDiameterCubeSetting item in source.List)
			{
				SleeveOuterDiameterCubeSetting sleeveOuterDiameterCubeSetting = new SleeveOuterDiameterCubeSetting();
				sleeveOuterDiameterCubeSetting.Copy(item);
				list.Add(sleeveOuterDiameterCubeSetting);
			}
			list.UpperSize = source.UpperSize;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same entry-by-entry copy for cylinder tables. No UpperSize is copied here, because the
		/// cylinder lookups fall back to the queried value or the last entry instead.
		/// </summary>
		private void Copy(SleeveOuterDiameterCylinderSettingList source, SleeveOuterDiameterCylinderSettingList list)
		{
			list.Clear();
			foreach (SleeveOuterDiameterCylinderSetting item in source.List)
			{
				SleeveOuterDiameterCylinderSetting sleeveOuterDiameterCylinderSetting = new SleeveOuterDiameterCylinderSetting();
				sleeveOuterDiameterCylinderSetting.Copy(item);
				list.Add(sleeveOuterDiameterCylinderSetting);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Overwrites each of this instance's seven tables from the matching table of source;
		/// source itself is only read.
		/// </summary>
		public void Copy(SleeveOuterDiameterSettings source)
		{
			Copy(source.cylinderKamiList, cylinderKamiList);
			Copy(source.cylinderZituList, cylinderZituList);
			Copy(source.cylinderZituTubaList, cylinderZituTubaList);
			Copy(source.cylinderTetuList, cylinderTetuList);
			Copy(source.cylinderVUList, cylinderVUList);
			Copy(source.cubeCornerList, cubeCornerList);
			Copy(source.cubeCubeZituList, cubeCubeZituList);
		}

		/// <summary>
		/// Empties all seven tables by sending each type value through the per-type Clear
		/// overloads.
		/// </summary>
		public void Clear()
		{
			Clear(SleeveTypeCylinder.SleeveTypesKami);
			Clear(SleeveTypeCylinder.SleeveTypesZitu);
			Clear(SleeveTypeCylinder.SleeveTypesZituTuba);
			Clear(SleeveTypeCylinder.SleeveTypesTetu);
			Clear(SleeveTypeCylinder.SleeveTypesVU);
			Clear(SleeveTypeCube.SleeveTypesCorner);
			Clear(SleeveTypeCube.SleeveTypesCubeZitu);
		}

		/// <summary>
		/// Enum values not named in the switch leave every table unchanged.
		/// </summary>
		public void Clear(SleeveTypeCube sleeveTypeCube)
		{
			switch (sleeveTypeCube)
			{
			case SleeveTypeCube.SleeveTypesCorner:
				cubeCornerList.Clear();
				break;
			case SleeveTypeCube.SleeveTypesCubeZitu:
				cubeCubeZituList.Clear();
				break;
			}
			GC.KeepAlive(this);
		}

		public void Clear(SleeveTypeCylinder sleeveTypeCylinder)
		{
			switch (sleeveTypeCylinder)
			{
			case SleeveTypeCylinder.SleeveTypesKami:
				cylinderKamiList.Clear();
				break;
			case SleeveTypeCylinder.SleeveTypesZitu:
				cylinderZituList.Clear();
				break;
			case SleeveTypeCylinder.SleeveTypesZituTuba:
				cylinderZituTubaList.Clear();
				break;
			case SleeveTypeCylinder.SleeveTypesTetu:
				cylinderTetuList.Clear();
				break;
			case SleeveTypeCylinder.SleeveTypesVU:
				cylinderVUList.Clear();
				break;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the result of the matching getter for the requested cube table. Any other type
		/// yields a new empty list, so callers never receive null.
		/// </summary>
		public SleeveOuterDiameterCubeSettingList GetSleeveOuterDiameterSettingList(SleeveTypeCube type)
		{
			switch (type)
			{
			case SleeveTypeCube.SleeveTypesCorner:
				return GetCubeCornerList();
			case SleeveTypeCube.SleeveTypesCubeZitu:
				return GetCubeCubeZituList();
			default:
				return new SleeveOuterDiameterCubeSettingList();
			}
		}

		/// <summary>
		/// Cylinder counterpart: returns the matching getter's list, or a new empty list for any
		/// other value.
		/// </summary>
		public SleeveOuterDiameterCylinderSettingList GetSleeveOuterDiameterSettingList(SleeveTypeCylinder type)
		{
			switch (type)
			{
			case SleeveTypeCylinder.SleeveTypesKami:
				return GetCylinderKamiList();
			case SleeveTypeCylinder.SleeveTypesZitu:
				return GetCylinderZituList();
			case SleeveTypeCylinder.SleeveTypesZituTuba:
				return GetCylinderZituTubaList();
			case SleeveTypeCylinder.SleeveTypesTetu:
				return GetCylinderTetuList();
			case SleeveTypeCylinder.SleeveTypesVU:
				return GetCylinderVUList();
			default:
				return new SleeveOuterDiameterCylinderSettingList();
			}
		}

		/// <summary>
		/// Each getter builds a new list object and calls Copy on it with the stored table, so the
		/// caller gets a separate list instance rather than the field itself.
		/// </summary>
		public SleeveOuterDiameterCylinderSettingList GetCylinderKamiList()
		{
			SleeveOuterDiameterCylinderSettingList sleeveOuterDiameterCylinderSettingList = new SleeveOuterDiameterCylinderSettingList();
			sleeveOuterDiameterCylinderSettingList.Copy(cylinderKamiList);
			GC.KeepAlive(this);
			return sleeveOuterDiameterCylinderSettingList;
		}

		public SleeveOuterDiameterCylinderSettingList GetCylinderZituList()
		{
			SleeveOuterDiameterCylinderSettingList sleeveOuterDiameterCylinderSettingList = new SleeveOuterDiameterCylinderSettingList();
			sleeveOuterDiameterCylinderSettingList.Copy(cylinderZituList);
			GC.KeepAlive(this);
			return sleeveOuterDiameterCylinderSettingList;
		}

		public SleeveOuterDiameterCylinderSettingList GetCylinderZituTubaList()
		{
			SleeveOuterDiameterCylinderSettingList sleeveOuterDiameterCylinderSettingList = new SleeveOuterDiameterCylinderSettingList();
			sleeveOuterDiameterCylinderSettingList.Copy(cylinderZituTubaList);
			GC.KeepAlive(this);
			return sleeveOuterDiameterCylinderSettingList;
		}

		public SleeveOuterDiameterCylinderSettingList GetCylinderTetuList()
		{
			SleeveOuterDiameterCylinderSettingList sleeveOuterDiameterCylinderSettingList = new SleeveOuterDiameterCylinderSettingList();
			sleeveOuterDiameterCylinderSettingList.Copy(cylinderTetuList);
			GC.KeepAlive(this);
			return sleeveOuterDiameterCylinderSettingList;
		}

		public SleeveOuterDiameterCylinderSettingList GetCylinderVUList()
		{
			SleeveOuterDiameterCylinderSettingList sleeveOuterDiameterCylinderSettingList = new SleeveOuterDiameterCylinderSettingList();
			sleeveOuterDiameterCylinderSettingList.Copy(cylinderVUList);
			GC.KeepAlive(this);
			return sleeveOuterDiameterCylinderSettingList;
		}

		public SleeveOuterDiameterCubeSettingList GetCubeCornerList()
		{
			SleeveOuterDiameterCubeSettingList sleeveOuterDiameterCubeSettingList = new SleeveOuterDiameterCubeSettingList();
			sleeveOuterDiameterCubeSettingList.Copy(cubeCornerList);
			GC.KeepAlive(this);
			return sleeveOuterDiameterCubeSettingList;
		}

		public SleeveOuterDiameterCubeSettingList GetCubeCubeZituList()
		{
			SleeveOuterDiameterCubeSettingList sleeveOuterDiameterCubeSettingList = new SleeveOuterDiameterCubeSettingList();
			sleeveOuterDiameterCubeSettingList.Copy(cubeCubeZituList);
			GC.KeepAlive(this);
			return sleeveOuterDiameterCubeSettingList;
		}

		/// <summary>
		/// Sorts the caller's list in place, then loads it into the matching table through Copy, so
		/// the caller sees its own list reordered afterwards. A null list, or a type outside the
		/// two cases, leaves the tables untouched.
		/// </summary>
		public void AddRangeSleeveOuterDiameterSettings(SleeveTypeCube type, SleeveOuterDiameterCubeSettingList list)
		{
			switch (type)
			{
			case SleeveTypeCube.SleeveTypesCorner:
				if (list != null)
				{
					// The sort gives the stored table the order that GetOuterThickness depends on
					// when it stops at the first entry near or above the long side.
					list.Sort();
					cubeCornerList.Copy(list);
					GC.KeepAlive(this);
				}
				break;
			case SleeveTypeCube.SleeveTypesCubeZitu:
				if (list != null)
				{
					list.Sort();
					cubeCubeZituList.Copy(list);
					GC.KeepAlive(this);
				}
				break;
			}
		}

		/// <summary>
		/// Cylinder counterpart, with the same sort-then-Copy step and the same no-op for a null
		/// list or an unlisted type.
		/// </summary>
		public void AddRangeSleeveOuterDiameterSettings(SleeveTypeCylinder type, SleeveOuterDiameterCylinderSettingList list)
		{
			switch (type)
			{
			case SleeveTypeCylinder.SleeveTypesKami:
				if (list != null)
				{
					list.Sort();
					cylinderKamiList.Copy(list);
					GC.KeepAlive(this);
				}
				break;
			case SleeveTypeCylinder.SleeveTypesZitu:
				if (list != null)
				{
					list.Sort();
					cylinderZituList.Copy(list);
					GC.KeepAlive(this);
				}
				break;
			case SleeveTypeCylinder.SleeveTypesZituTuba:
				if (list != null)
				{
					list.Sort();
					cylinderZituTubaList.Copy(list);
					GC.KeepAlive(this);
				}
				break;
			case SleeveTypeCylinder.SleeveTypesTetu:
				if (list != null)
				{
					list.Sort();
					cylinderTetuList.Copy(list);
					GC.KeepAlive(this);
				}
				break;
			case SleeveTypeCylinder.SleeveTypesVU:
				if (list != null)
				{
					list.Sort();
					cylinderVUList.Copy(list);
					GC.KeepAlive(this);
				}
				break;
			}
		}

		/// <summary>
		/// Per-table shortcuts that match the corresponding AddRangeSleeveOuterDiameterSettings
		/// case, including the in-place sort of the caller's list.
		/// </summary>
		public void AddRangeCylinderKamiList(SleeveOuterDiameterCylinderSettingList list)
		{
			if (list != null)
			{
				list.Sort();
				cylinderKamiList.Copy(list);
				GC.KeepAlive(this);
			}
		}

		public void AddRangeCylinderZituList(SleeveOuterDiameterCylinderSettingList list)
		{
			if (list != null)
			{
				list.Sort();
				cylinderZituList.Copy(list);
				GC.KeepAlive(this);
			}
		}

		public void AddRangeCylinderZituTubaList(SleeveOuterDiameterCylinderSettingList list)
		{
			if (list != null)
			{
				list.Sort();
				cylinderZituTubaList.Copy(list);
				GC.KeepAlive(this);
			}
		}

		public void AddRangeCylinderTetuList(SleeveOuterDiameterCylinderSettingList list)
		{
			if (list != null)
			{
				list.Sort();
				cylinderTetuList.Copy(list);
				GC.KeepAlive(this);
			}
		}

		public void AddRangeCylinderVUList(SleeveOuterDiameterCylinderSettingList list)
		{
			if (list != null)
			{
				list.Sort();
				cylinderVUList.Copy(list);
				GC.KeepAlive(this);
			}
		}

		public void AddRangeCubeCornerList(SleeveOuterDiameterCubeSettingList list)
		{
			if (list != null)
			{
				list.Sort();
				cubeCornerList.Copy(list);
				GC.KeepAlive(this);
			}
		}

		public void AddRangeCubeCubeZituList(SleeveOuterDiameterCubeSettingList list)
		{
			if (list != null)
			{
				list.Sort();
				cubeCubeZituList.Copy(list);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Snaps a value to a nominal size in the table. The first entry in list order wins if
		/// Calc.IsNearValue counts it as equal to value or if it is larger than value. With
		/// nominals 50, 75 and 100: a value of 60 gives 75, a value of 100 gives 100, and a value
		/// of 120 passes every entry and gets the last one, 100.
		/// </summary>
		public double GetNominalDiameter(double value, SleeveOuterDiameterCylinderSettingList list)
		{
			// An empty table has nothing to snap to, so the value is returned unchanged.
			if (list.Count == 0)
			{
				GC.KeepAlive(this);
				return value;
			}
			foreach (SleeveOuterDiameterCylinderSetting item in list.List)
			{
				if (Calc.IsNearValue(value, item.SleeveNominalDiameter))
				{
					double sleeveNominalDiameter = item.SleeveNominalDiameter;
					GC.KeepAlive(this);
					return sleeveNominalDiameter;
				}
				// Reached only when no earlier entry matched, so in ascending order this is the
				// smallest nominal above value.
				if (value < item.SleeveNominalDiameter)
				{
					double sleeveNominalDiameter2 = item.SleeveNominalDiameter;
					GC.KeepAlive(this);
					return sleeveNominalDiameter2;
				}
			}
			// Value lies above every entry, so the last and largest nominal is returned rather
			// than value itself.
			int index = list.Count - 1;
			double sleeveNominalDiameter3 = list.List[index].SleeveNominalDiameter;
			GC.KeepAlive(this);
			return sleeveNominalDiameter3;
		}

		/// <summary>
		/// Picks the cylinder table for type; any other value returns 0.0 without using value.
		/// </summary>
		public double GetNominalDiameter(SleeveTypeCylinder type, double value)
		{
			switch (type)
			{
			case SleeveTypeCylinder.SleeveTypesKami:
				return GetNominalDiameter(value, cylinderKamiList);
			case SleeveTypeCylinder.SleeveTypesZitu:
				return GetNominalDiameter(value, cylinderZituList);
			case SleeveTypeCylinder.SleeveTypesZituTuba:
				return GetNominalDiameter(value, cylinderZituTubaList);
			case SleeveTypeCylinder.SleeveTypesTetu:
				return GetNominalDiameter(value, cylinderTetuList);
			case SleeveTypeCylinder.SleeveTypesVU:
				return GetNominalDiameter(value, cylinderVUList);
			default:
				return 0.0;
			}
		}

		/// <summary>
		/// Maps a nominal diameter to an outer diameter using the same first-near-or-larger walk as
		/// GetNominalDiameter, but returns the entry's SleeveOuterDiameter. With entries 50→60 and
		/// 75→89, a nominal of 60 falls between them and gets 89.
		/// </summary>
		public double GetOuterDiameter(double nominalDiameter, SleeveOuterDiameterCylinderSettingList list)
		{
			foreach (SleeveOuterDiameterCylinderSetting item in list.List)
			{
				if (Calc.IsNearValue(nominalDiameter, item.SleeveNominalDiameter))
				{
					double sleeveOuterDiameter = item.SleeveOuterDiameter;
					GC.KeepAlive(this);
					return sleeveOuterDiameter;
				}
				if (nominalDiameter < item.SleeveNominalDiameter)
				{
					double sleeveOuterDiameter2 = item.SleeveOuterDiameter;
					GC.KeepAlive(this);
					return sleeveOuterDiameter2;
				}
			}
			// Past the last entry, or on an empty table, the nominal diameter itself is returned
			// as the outer diameter. This differs from GetNominalDiameter, which returns the last
			// entry.
			GC.KeepAlive(this);
			return nominalDiameter;
		}

		/// <summary>
		/// Any type outside the five cylinder cases gives 0.0.
		/// </summary>
		public double GetOuterDiameter(SleeveTypeCylinder type, double nominalDiameter)
		{
			switch (type)
			{
			case SleeveTypeCylinder.SleeveTypesKami:
				return GetOuterDiameter(nominalDiameter, cylinderKamiList);
			case SleeveTypeCylinder.SleeveTypesZitu:
				return GetOuterDiameter(nominalDiameter, cylinderZituList);
			case SleeveTypeCylinder.SleeveTypesZituTuba:
				return GetOuterDiameter(nominalDiameter, cylinderZituTubaList);
			case SleeveTypeCylinder.SleeveTypesTetu:
				return GetOuterDiameter(nominalDiameter, cylinderTetuList);
			case SleeveTypeCylinder.SleeveTypesVU:
				return GetOuterDiameter(nominalDiameter, cylinderVUList);
			default:
				return 0.0;
			}
		}

		/// <summary>
		/// Finds the thickness for a long side by taking the first entry whose SleeveLongSideLength
		/// is near or above it. With long sides 200 and 400 and thicknesses 1.0 and 1.6, a long
		/// side of 300 gets 1.6.
		/// </summary>
		public double GetOuterThickness(double longside, SleeveOuterDiameterCubeSettingList list)
		{
			foreach (SleeveOuterDiameterCubeSetting item in list.List)
			{
				if (Calc.IsNearValue(longside, item.SleeveLongSideLength))
				{
					double sleeveThickness = item.SleeveThickness;
					GC.KeepAlive(this);
					return sleeveThickness;
				}
				if (longside < item.SleeveLongSideLength)
				{
					double sleeveThickness2 = item.SleeveThickness;
					GC.KeepAlive(this);
					return sleeveThickness2;
				}
			}
			// When no entry is long enough, or the table is empty, the table's UpperSize is
			// returned.
			GC.KeepAlive(this);
			return list.UpperSize;
		}

		/// <summary>
		/// Any type other than the two cube cases gives 0.0.
		/// </summary>
		public double GetOuterThickness(SleeveTypeCube type, double longside)
		{
			switch (type)
			{
			case SleeveTypeCube.SleeveTypesCorner:
				return GetOuterThickness(longside, cubeCornerList);
			case SleeveTypeCube.SleeveTypesCubeZitu:
				return GetOuterThickness(longside, cubeCubeZituList);
			default:
				return 0.0;
			}
		}
	}
}
