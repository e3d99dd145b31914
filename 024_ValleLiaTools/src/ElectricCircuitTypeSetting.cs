/*
 * Maps each ElectricCircuitType value to a display name. The names dictionary holds per-type
 * overrides, and defaultNames (a ValueList) supplies fallback value-to-name and name-to-value
 * lookups keyed by the enum's name. Load and Save persist only the overrides through a
 * SettingsProvider under key plus type name plus ".Name". Copy and Clone duplicate the overrides
 * into a fresh dictionary.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;


namespace ValleLia.Tools
{
	[Serializable]
	public class ElectricCircuitTypeSetting
	{
		/// <summary>
		/// Holds overrides only; a type with no entry falls back to defaultNames.
		/// </summary>
		private Dictionary<ElectricCircuitType, string> names;
		private ValueList defaultNames;




		public ElectricCircuitTypeSetting(ValueList valueList)
		{
			names = new Dictionary<ElectricCircuitType, string>();
			defaultNames = valueList;
		}
		public ElectricCircuitTypeSetting()
		{
			names = new Dictionary<ElectricCircuitType, string>();
			defaultNames = new ValueList();
		}




		/// <summary>
		/// Looks up the override first, then the default name for the enum's name. Empty gets a
		/// single space when neither yields text. An override set to an empty string is returned as
		/// is.
		/// </summary>
		public string get_Name(ElectricCircuitType name)
		{
			string text = null;
			if (!names.TryGetValue(name, out text))
			{
				text = defaultNames.get_NameOfValue(name.ToString());
				if (string.IsNullOrEmpty(text) && name == ElectricCircuitType.Empty)
				{
					text = " ";
				}
			}

			GC.KeepAlive(this);
			return text;
		}
		public void set_Name(ElectricCircuitType type, string value)
		{
			names[type] = value;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Reverse lookup. It returns the first override key whose name equals the given name.
		/// Otherwise it parses defaultNames' value for that name into the enum, and it gives Empty
		/// when nothing matches.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CircuitType")]
		public ElectricCircuitType this[string name]
		{
			get
			{
				if (names.ContainsValue(name))
				{
					foreach (ElectricCircuitType key in names.Keys)
					{
						if (!(names[key] == name))
						{
							continue;
						}
						GC.KeepAlive(this);
						return key;
					}
				}

				string text = defaultNames.get_ValueOfName(name);
				if (!string.IsNullOrEmpty(text))
				{
					ElectricCircuitType electricCircuitType = StringConvert.ToEnum<ElectricCircuitType>(text);
					GC.KeepAlive(this);
					return electricCircuitType;
				}

				GC.KeepAlive(this);
				return ElectricCircuitType.Empty;
			}
		}




		/// <summary>
		/// Clears the overrides first, so only types whose key exists in the settings are restored.
		/// With key "X" and type Empty, the setting read is "XEmpty.Name".
		/// </summary>
		public void Load(SettingsProvider settingsProvider, string key)
		{
			names.Clear();
			foreach (ElectricCircuitType item in Enum.GetValues(typeof(ElectricCircuitType)))
			{
				string text = key + item.ToString();
				if (settingsProvider.ContainsKey(text + ".Name"))
				{
					string defaultValue = "";
					names[item] = settingsProvider.GetString(text + ".Name", defaultValue);
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Writes only types that have an override. Settings for types without one are left
		/// untouched.
		/// </summary>
		public void Save(SettingsProvider settingsProvider, string key)
		{
			foreach (ElectricCircuitType key2 in names.Keys)
			{
				string text = key + key2.ToString();
				string value = names[key2];
				string key3 = text + ".Name";
				settingsProvider.SetValue(key3, value);
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// A null argument is ignored. The overrides are rebuilt into a new dictionary, so a later
		/// set_Name on either object does not affect the other.
		/// </summary>
		public void Copy(ElectricCircuitTypeSetting circuitTypeSetting)
		{
			if (circuitTypeSetting != null)
			{
				defaultNames = circuitTypeSetting.defaultNames;
				names = new Dictionary<ElectricCircuitType, string>();
				foreach (ElectricCircuitType key in circuitTypeSetting.names.Keys)
				{
					names[key] = circuitTypeSetting.names[key];
				}

				GC.KeepAlive(this);
			}
		}
		public ElectricCircuitTypeSetting Clone()
		{
			ElectricCircuitTypeSetting electricCircuitTypeSetting = new ElectricCircuitTypeSetting();
			electricCircuitTypeSetting.Copy(this);
			return electricCircuitTypeSetting;
		}
		/// <summary>
		/// Returns one name per enum value in Enum.GetValues order. When no override or default
		/// exists, it falls back to the enum's own name, or a space for Empty.
		/// </summary>
		public List<string> GetElectricCircuitTypeNames()
		{
			List<string> list = new List<string>();
			foreach (ElectricCircuitType item in Enum.GetValues(typeof(ElectricCircuitType)))
			{
				string text = get_Name(item);
				if (string.IsNullOrEmpty(text))
				{
					if (item == ElectricCircuitType.Empty)
					{
						text = " ";
					}
					else
					{
						text = defaultNames.get_NameOfValue(item.ToString());
					}
				}
				if (string.IsNullOrEmpty(text))
				{
					text = item.ToString();
				}
				list.Add(text);
			}

			GC.KeepAlive(this);
			return list;
		}
	}
}
