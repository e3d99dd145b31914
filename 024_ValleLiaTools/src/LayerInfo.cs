/*
 * Holds the drawing settings of one layer and moves them to and from a SettingsProvider. The
 * settings cover pen color, width and pattern, a color value, purpose and subset names, category,
 * group names, source file and search flags. Each key is the caller's base key plus a dot and the
 * field name. Load and Save use the same key set, so a layer saved under one base key reads back
 * from that key. Copy and Clone give a duplicate whose group dictionary is not shared with the
 * original.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Tools;

public class LayerInfo
{
	/// <summary>
	/// Category of a layer as read by GetEnum and written by SetValue; General is the value Load
	/// uses when the key gives nothing else.
	/// </summary>
	public enum LayerCategory
	{
		General,
		Architecture,
		Facility
		,
		// 呼び出し側が使う項目
		ArchitecturalOutline = 3,
		Building = 4,
		Facilities = 5,
		FacilityEquipment = 6,
		FacilitySet = 7,
		Layer = 8,
		Logical = 9,
		None = 10,
		PartsLayer = 11,
		Structure = 12,
		Undefined = 13,
	}

	public string Name;

	public short PenColor;

	public short PenWidth;

	public short PenPattern;

	public uint CgColor;

	public string PurposeName;

	public string PartsSubSetName;

	public short SinglePenWidth;

	public short SinglePenPattern;

	public LayerCategory Category;

	/// <summary>
	/// Maps a group kind to a group name; the entry under "グループ" backs GroupName. Load drops
	/// entries whose value is an unset-group placeholder, and Save writes that placeholder as an
	/// empty string.
	/// </summary>
	public Dictionary<string, string> GroupNames;

	public string Filename;

	public string Division;

	public bool SearchPoint;

	public bool HideOfCreateLayout;

	public bool UseNotSearchColor;

	public short NotSearchColor;

	/// <summary>
	/// Reads as the placeholder "グループ未設定" both when the "グループ" entry is missing and when it is null
	/// or empty, so callers always get a printable name; the setter stores the given value as is,
	/// placeholder included.
	/// </summary>
	public string GroupName
	{
		get
		{
			if (!GroupNames.ContainsKey("グループ"))
			{
				GC.KeepAlive(this);
				return "グループ未設定";
			}
			if (string.IsNullOrEmpty(GroupNames["グループ"]))
			{
				GC.KeepAlive(this);
				return "グループ未設定";
			}
			string result = GroupNames["グループ"];
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			GroupNames["グループ"] = value;
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Joins Filename and Name with a backslash even when Filename is empty: Filename "A" and Name
	/// "Wall" give "A\Wall", and an empty Filename gives "\Wall".
	/// </summary>
	public string KeyName
	{
		get
		{
			string text = Name;
			string result = Filename + "\\" + text;
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Unlike KeyName, falls back to Name alone when Filename is null or empty; otherwise Filename
	/// "A" and Name "Wall" give "A-Wall".
	/// </summary>
	public string DisplayName
	{
		get
		{
			if (string.IsNullOrEmpty(Filename))
			{
				GC.KeepAlive(this);
				return Name;
			}
			string result = $"{Filename}-{Name}";
			GC.KeepAlive(this);
			return result;
		}
	}

	public LayerInfo()
	{
		// Gives a new layer an empty dictionary so GroupName can be read and set before any Load.
		GroupNames = new Dictionary<string, string>();
	}

	/// <summary>
	/// The result is marshaled as a one-byte bool for native callers; Load always reports true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool Load(string baseKey, SettingsProvider settings)
	{
		// Each local is preset to the value the field keeps if GetValue leaves it unchanged: pen
		// color 7, pen widths and patterns 1, strings empty, UseNotSearchColor true.
		string value = "";
		string key = baseKey + ".Name";
		settings.GetValue(key, ref value);
		Name = value;
		short value2 = 7;
		string key2 = baseKey + ".PenColor";
		settings.GetValue(key2, ref value2);
		PenColor = value2;
		short value3 = 1;
		string key3 = baseKey + ".PenWidth";
		settings.GetValue(key3, ref value3);
		PenWidth = value3;
		short value4 = 1;
		string key4 = baseKey + ".PenPattern";
		settings.GetValue(key4, ref value4);
		PenPattern = value4;
		uint value5 = 0u;
		string key5 = baseKey + ".CgColor";
		settings.GetValue(key5, ref value5);
		CgColor = value5;
		string value6 = "";
		string key6 = baseKey + ".PurposeName";
		settings.GetValue(key6, ref value6);
		PurposeName = value6;
		string value7 = "";
		string key7 = baseKey + ".PartsSubSetName";
		settings.GetValue(key7, ref value7);
		PartsSubSetName = value7;
		short value8 = 1;
		string key8 = baseKey + ".SinglePenWidth";
		settings.GetValue(key8, ref value8);
		SinglePenWidth = value8;
		short value9 = 1;
		string key9 = baseKey + ".SinglePenPattern";
		settings.GetValue(key9, ref value9);
		SinglePenPattern = value9;
		Category = settings.GetEnum(baseKey + ".Category", LayerCategory.General);
		// Group entries are stored as a count plus pairs ".GroupNameKey.i" and ".GroupNameValue.i"
		// for i from 0 to count-1; a count of zero or less leaves the dictionary empty.
		int value10 = 0;
		string key10 = baseKey + ".GroupNameCount";
		settings.GetValue(key10, ref value10);
		// Replacing the dictionary discards any entries set before Load instead of merging with
		// them.
		GroupNames = new Dictionary<string, string>();
		int index = 0;
		if (0 < value10)
		{
			do
			{
				string value11 = "";
				string key11 = baseKey + ".GroupNameKey." + index;
				settings.GetValue(key11, ref value11);
				string text = value11;
				string value12 = "";
				string key12 = baseKey + ".GroupNameValue." + index;
				settings.GetValue(key12, ref value12);
				string groupName = value12;
				// Values equal to any of the three unset-group placeholders are skipped, so
				// GroupName later reports the placeholder for the missing entry; a key repeated at
				// two indexes keeps the later value.
				if (groupName != "グループ未設定" && groupName != "组群未设置" && groupName != "A group is unestablished")
				{
					GroupNames[text] = groupName;
				}
				index++;
			}
			while (index < value10);
		}
		string value13 = "";
		string key13 = baseKey + ".Filename";
		settings.GetValue(key13, ref value13);
		Filename = value13;
		string value14 = "";
		string key14 = baseKey + ".Division";
		settings.GetValue(key14, ref value14);
		Division = value14;
		bool value15 = false;
		string key15 = baseKey + ".SearchPoint";
		settings.GetValue(key15, ref value15);
		SearchPoint = value15;
		bool value16 = false;
		string key16 = baseKey + ".HideOfCreateLayout";
		settings.GetValue(key16, ref value16);
		HideOfCreateLayout = value16;
		bool value17 = true;
		string key17 = baseKey + ".UseNotSearchColor";
		settings.GetValue(key17, ref value17);
		UseNotSearchColor = value17;
		short value18 = 0;
		string key18 = baseKey + ".NotSearchColor";
		settings.GetValue(key18, ref value18);
		NotSearchColor = value18;
		GC.KeepAlive(this);
		return true;
	}

	public void Save(string baseKey, SettingsProvider settings)
	{
		string name = Name;
		string key = baseKey + ".Name";
		settings.SetValue(key, name);
		short penColor = PenColor;
		string key2 = baseKey + ".PenColor";
		settings.SetValue(key2, penColor);
		short penWidth = PenWidth;
		string key3 = baseKey + ".PenWidth";
		settings.SetValue(key3, penWidth);
		short penPattern = PenPattern;
		string key4 = baseKey + ".PenPattern";
		settings.SetValue(key4, penPattern);
		uint cgColor = CgColor;
		string key5 = baseKey + ".CgColor";
		settings.SetValue(key5, cgColor);
		string purposeName = PurposeName;
		string key6 = baseKey + ".PurposeName";
		settings.SetValue(key6, purposeName);
		string partsSubSetName = PartsSubSetName;
		string key7 = baseKey + ".PartsSubSetName";
		settings.SetValue(key7, partsSubSetName);
		short singlePenWidth = SinglePenWidth;
		string key8 = baseKey + ".SinglePenWidth";
		settings.SetValue(key8, singlePenWidth);
		short singlePenPattern = SinglePenPattern;
		string key9 = baseKey + ".SinglePenPattern";
		settings.SetValue(key9, singlePenPattern);
		LayerCategory category = Category;
		settings.SetValue(baseKey + ".Category", category);
		// Writes GroupNameCount as the dictionary size and numbers the pairs in enumeration order,
		// the same layout Load reads; a null or empty dictionary writes count 0 and no pairs.
		Dictionary<string, string> groupNames = GroupNames;
		if (groupNames != null && groupNames.Count > 0)
		{
			int count = GroupNames.Count;
			string key10 = baseKey + ".GroupNameCount";
			settings.SetValue(key10, count);
			int index = 0;
			foreach (string groupKey in GroupNames.Keys)
			{
				string key11 = baseKey + ".GroupNameKey." + index;
				settings.SetValue(key11, groupKey);
				// The placeholder is saved as an empty string; Load keeps that empty value and
				// GroupName turns it back into the placeholder.
				string a = "グループ未設定";
				if (GroupNames[groupKey] == a)
				{
					string value = "";
					string key12 = baseKey + ".GroupNameValue." + index;
					settings.SetValue(key12, value);
				}
				else
				{
					string value2 = GroupNames[groupKey];
					string key13 = baseKey + ".GroupNameValue." + index;
					settings.SetValue(key13, value2);
				}
				index++;
			}
		}
		else
		{
			string key14 = baseKey + ".GroupNameCount";
			settings.SetValue(key14, 0);
		}
		string filename = Filename;
		string key15 = baseKey + ".Filename";
		settings.SetValue(key15, filename);
		string division = Division;
		string key16 = baseKey + ".Division";
		settings.SetValue(key16, division);
		bool searchPoint = SearchPoint;
		string key17 = baseKey + ".SearchPoint";
		settings.SetValue(key17, searchPoint);
		bool hideOfCreateLayout = HideOfCreateLayout;
		string key18 = baseKey + ".HideOfCreateLayout";
		settings.SetValue(key18, hideOfCreateLayout);
		bool useNotSearchColor = UseNotSearchColor;
		string key19 = baseKey + ".UseNotSearchColor";
		settings.SetValue(key19, useNotSearchColor);
		// Written as an int here, while Load reads the key back into a short.
		int notSearchColor = NotSearchColor;
		string key20 = baseKey + ".NotSearchColor";
		settings.SetValue(key20, notSearchColor);
		GC.KeepAlive(this);
	}

	public void Copy(LayerInfo source)
	{
		Name = source.Name;
		PenColor = source.PenColor;
		PenWidth = source.PenWidth;
		PenPattern = source.PenPattern;
		CgColor = source.CgColor;
		PurposeName = source.PurposeName;
		PartsSubSetName = source.PartsSubSetName;
		SinglePenWidth = source.SinglePenWidth;
		SinglePenPattern = source.SinglePenPattern;
		Category = source.Category;
		// A new dictionary with copied entries stops the two objects from sharing one group map; a
		// null or empty source map leaves this one empty.
		GroupNames = new Dictionary<string, string>();
		Dictionary<string, string> groupNames = source.GroupNames;
		if (groupNames != null && groupNames.Count > 0)
		{
			foreach (string key in source.GroupNames.Keys)
			{
				GroupNames[key] = source.GroupNames[key];
			}
		}
		Filename = source.Filename;
		Division = source.Division;
		SearchPoint = source.SearchPoint;
		HideOfCreateLayout = source.HideOfCreateLayout;
		UseNotSearchColor = source.UseNotSearchColor;
		NotSearchColor = source.NotSearchColor;
	}

	public LayerInfo Clone()
	{
		LayerInfo layerInfo = new LayerInfo();
		layerInfo.Copy(this);
		return layerInfo;
	}

	public override string ToString()
	{
		return Name;
	}
}
