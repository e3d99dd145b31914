/*
 * Stores named layer groups and sets of layer-creation items as flat, index-suffixed keys in a
 * SettingsProvider, and merges layer definitions from a reference set into existing sets.
 * LayerGroups is a list of name/visibility pairs that rejects empty, duplicate and reserved names
 * on load and add. LayerCreateItem pairs a display name with a LayerInfos and a LayerGroups, and
 * loads and saves both at the same item index. LayerCreateItems owns the ordered item list and a
 * selected index. It reads either the single-set Version 1 layout or the counted Version 2 layout,
 * and its stream and file methods wrap a fresh SettingsProvider. Its upgrade methods take the
 * first item of a reference set and apply it to every item it holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ValleLia.Tools;

/// <summary>
/// Plain name/visibility pair; the LayerGroups methods look it up by Name.
/// </summary>
public class LayerGroup
{
	public string Name;

	public bool Visible;
}

[DefaultMember("Item")]
public class LayerGroups : List<LayerGroup>
{
	/// <summary>
	/// Loads groups from keys of the form LayerGroupNames.{layerType}.Name{i} and .Visible{i}, for
	/// i below the stored Count. A missing visibility key defaults to true and a missing name to an
	/// empty string. Each entry goes through Add, which drops it, so the result can be shorter than
	/// Count: with Count=3 and names "A", "" and "A", only one group remains. Returns false only
	/// when setting is null, and the list is already cleared by then.
	/// </summary>
	public bool Load(string layerType, SettingsProvider setting)
	{
		string empty = string.Empty;
		base.Clear();
		if (setting == null)
		{
			return false;
		}
		int value = 0;
		setting.GetValue("LayerGroupNames." + layerType + ".Count", ref value);
		int i = 0;
		// A missing or zero Count key skips the loop and leaves the list empty.
		if (i < value)
		{
			do
			{
				bool value2 = true;
				string name = "LayerGroupNames." + layerType + ".Visible" + i;
				setting.GetValue(name, ref value2);
				empty = "";
				string name2 = "LayerGroupNames." + layerType + ".Name" + i;
				setting.GetValue(name2, ref empty);
				Add(empty, value2);
				i++;
			}
			while (i < value);
		}
		return true;
	}

	/// <summary>
	/// Index 0 reads the unprefixed LayerGroupNames.* keys, and any other index reads
	/// Item{index}.LayerGroupNames.*. Item 0 therefore shares its keys with the parameterless
	/// overload and with Load_OldGroups. The default and filtering rules are the same as in the
	/// layerType overload.
	/// </summary>
	public bool Load(SettingsProvider setting, int index)
	{
		string empty = string.Empty;
		string empty2 = string.Empty;
		base.Clear();
		if (setting == null)
		{
			return false;
		}
		int count;
		if (index == 0)
		{
			int value = 0;
			setting.GetValue("LayerGroupNames.Count", ref value);
			count = value;
		}
		else
		{
			int value2 = 0;
			setting.GetValue("Item" + index + ".LayerGroupNames.Count", ref value2);
			count = value2;
		}
		int i = 0;
		if (i < count)
		{
			do
			{
				if (index == 0)
				{
					bool value3 = true;
					string name = "LayerGroupNames.Visible" + i;
					setting.GetValue(name, ref value3);
					empty = "";
					string name2 = "LayerGroupNames.Name" + i;
					setting.GetValue(name2, ref empty);
					Add(empty, value3);
				}
				else
				{
					bool value4 = true;
					string name3 = "Item" + index + ".LayerGroupNames.Visible" + i;
					setting.GetValue(name3, ref value4);
					empty2 = "";
					string name4 = "Item" + index + ".LayerGroupNames.Name" + i;
					setting.GetValue(name4, ref empty2);
					Add(empty2, value4);
				}
				i++;
			}
			while (i < count);
		}
		return true;
	}

	/// <summary>
	/// Reads the unprefixed keys, the same ones item 0 uses.
	/// </summary>
	public bool Load(SettingsProvider setting)
	{
		return Load(setting, 0);
	}

	/// <summary>
	/// Writes Count as the current list size and then Name{i}/Visible{i} under the layerType
	/// prefix, in list order. Load applies the Add filter again, so a list built through Add reads
	/// back unchanged.
	/// </summary>
	public bool Save(string layerType, SettingsProvider setting)
	{
		if (setting == null)
		{
			return false;
		}
		int count = base.Count;
		setting.SetValue("LayerGroupNames." + layerType + ".Count", count);
		int i = 0;
		if (i < base.Count)
		{
			do
			{
				string value = this[i].Name;
				setting.SetValue("LayerGroupNames." + layerType + ".Name" + i, value);
				bool value2 = this[i].Visible;
				string name = "LayerGroupNames." + layerType + ".Visible" + i;
				setting.SetValue(name, value2);
				i++;
			}
			while (i < base.Count);
		}
		return true;
	}

	/// <summary>
	/// Mirrors Load(setting, index): index 0 writes unprefixed keys and other indexes write under
	/// Item{index}.
	/// </summary>
	public bool Save(SettingsProvider setting, int index)
	{
		if (setting == null)
		{
			return false;
		}
		if (index == 0)
		{
			int value = base.Count;
			setting.SetValue("LayerGroupNames.Count", value);
		}
		else
		{
			int value2 = base.Count;
			setting.SetValue("Item" + index + ".LayerGroupNames.Count", value2);
		}
		int i = 0;
		if (i < base.Count)
		{
			do
			{
				if (index == 0)
				{
					string value3 = this[i].Name;
					string name = "LayerGroupNames.Name" + i;
					setting.SetValue(name, value3);
					bool value4 = this[i].Visible;
					string name2 = "LayerGroupNames.Visible" + i;
					setting.SetValue(name2, value4);
				}
				else
				{
					string value5 = this[i].Name;
					string name3 = "Item" + index + ".LayerGroupNames.Name" + i;
					setting.SetValue(name3, value5);
					bool value6 = this[i].Visible;
					string name4 = "Item" + index + ".LayerGroupNames.Visible" + i;
					setting.SetValue(name4, value6);
				}
				i++;
			}
			while (i < base.Count);
		}
		return true;
	}

	public bool Save(SettingsProvider setting)
	{
		return Save(setting, 0);
	}

	/// <summary>
	/// Adds only a non-empty name that is not the reserved literal and not already present.
	/// Contains also reports the reserved literal as present, so the first test is repeated there.
	/// </summary>
	public void Add(string name, bool visible)
	{
		if (!(name == "グループ未設定") && !string.IsNullOrEmpty(name) && !Contains(name))
		{
			LayerGroup layerGroup = new LayerGroup();
			layerGroup.Name = name;
			layerGroup.Visible = visible;
			Add(layerGroup);
		}
	}

	/// <summary>
	/// Exact, case-sensitive comparison against each Name. The reserved literal always counts as
	/// contained, so it can never be added through Add.
	/// </summary>
	public bool Contains(string groupName)
	{
		if (groupName == "グループ未設定")
		{
			return true;
		}
		int i = 0;
		if (i < base.Count)
		{
			do
			{
				if (this[i].Name == groupName)
				{
					return true;
				}
				i++;
			}
			while (i < base.Count);
		}
		return false;
	}

	/// <summary>
	/// Returns the first index whose Name matches, or -1 if none does. The reserved literal returns
	/// 65535 instead of -1, so callers that test for a negative result treat it as already present.
	/// </summary>
	public int IndexOf(string groupName)
	{
		if (groupName == "グループ未設定")
		{
			return 65535;
		}
		int i = 0;
		if (i < base.Count)
		{
			do
			{
				if (this[i].Name == groupName)
				{
					return i;
				}
				i++;
			}
			while (i < base.Count);
		}
		return -1;
	}

	/// <summary>
	/// Unknown names and the reserved literal both read as visible, so a missing group never hides
	/// a layer.
	/// </summary>
	public bool IsVisible(string groupName)
	{
		if (groupName == "グループ未設定")
		{
			return true;
		}
		int index = IndexOf(groupName);
		if (index == -1)
		{
			return true;
		}
		return this[index].Visible;
	}

	/// <summary>
	/// Ignores the reserved literal and unknown names, and changes only the first matching entry.
	/// </summary>
	public void SetVisible(string groupName, bool visible)
	{
		if (!(groupName == "グループ未設定"))
		{
			int index = IndexOf(groupName);
			if (index != -1)
			{
				this[index].Visible = visible;
			}
		}
	}

	/// <summary>
	/// Returns a new list of names in list order; changing that list does not change the groups.
	/// </summary>
	public List<string> GetGroupNameList()
	{
		int i = 0;
		List<string> list = new List<string>();
		if (i < base.Count)
		{
			do
			{
				list.Add(this[i].Name);
				i++;
			}
			while (i < base.Count);
		}
		return list;
	}

	/// <summary>
	/// Removes only the first entry with that name. The reserved literal is never removed, since it
	/// is never stored through Add.
	/// </summary>
	public void Remove(string groupName)
	{
		if (!(groupName == "グループ未設定"))
		{
			int i = 0;
			if (i < base.Count)
			{
				do
				{
					if (this[i].Name == groupName)
					{
						RemoveAt(i);
						break;
					}
					i++;
				}
				while (i < base.Count);
			}
		}
	}

	/// <summary>
	/// Clears the list and appends the source's LayerGroup objects themselves, so both lists share
	/// them and a SetVisible on one shows in the other. AddRange bypasses the Add filter.
	/// </summary>
	public void Copy(LayerGroups source)
	{
		base.Clear();
		AddRange(source);
	}

	/// <summary>
	/// Appends each reference group whose name is not yet present and keeps its visibility.
	/// Existing groups and their visibility are left as they are.
	/// </summary>
	public void Add2015LayerGroups(LayerGroups layerGroups)
	{
		int i = 0;
		if (i < layerGroups.Count)
		{
			do
			{
				if (IndexOf(layerGroups[i].Name) < 0)
				{
					bool visible = layerGroups[i].Visible;
					Add(layerGroups[i].Name, visible);
				}
				i++;
			}
			while (i < layerGroups.Count);
		}
	}

	/// <summary>
	/// Same merge as Add2015LayerGroups: only names not yet present are appended.
	/// </summary>
	public void Add2016LayerGroups(LayerGroups layerGroups)
	{
		int i = 0;
		if (i < layerGroups.Count)
		{
			do
			{
				if (IndexOf(layerGroups[i].Name) < 0)
				{
					bool visible = layerGroups[i].Visible;
					Add(layerGroups[i].Name, visible);
				}
				i++;
			}
			while (i < layerGroups.Count);
		}
	}
}
/// <summary>
/// One named layer set. Its LayerInfos and LayerGroups are read and written at the same item index
/// of the settings.
/// </summary>
public class LayerCreateItem
{
	public string Name;

	public LayerInfos LayerInfos;

	public LayerGroups LayerGroups;

	/// <summary>
	/// Replaces LayerInfos with a new instance before loading, so earlier contents are discarded
	/// even if the load returns false.
	/// </summary>
	public bool InfosLoad(SettingsProvider setting, int index)
	{
		LayerInfos layerInfos = new LayerInfos();
		LayerInfos = layerInfos;
		return layerInfos.Load(setting, index);
	}

	/// <summary>
	/// Needs LayerInfos to be set, either by InfosLoad, Copy or direct assignment.
	/// </summary>
	public bool InfosSave(SettingsProvider setting, int index)
	{
		return LayerInfos.Save(setting, index);
	}

	/// <summary>
	/// Replaces LayerGroups with a new, cleared instance and loads it with the index rules of
	/// LayerGroups.Load.
	/// </summary>
	public bool GroupsLoad(SettingsProvider setting, int index)
	{
		LayerGroups layerGroups = new LayerGroups();
		LayerGroups = layerGroups;
		return layerGroups.Load(setting, index);
	}

	/// <summary>
	/// Needs LayerGroups to be set first.
	/// </summary>
	public bool GroupsSave(SettingsProvider setting, int index)
	{
		return LayerGroups.Save(setting, index);
	}

	/// <summary>
	/// Builds new LayerInfos and LayerGroups containers from the source. A null list in the source
	/// leaves this item's current list in place rather than clearing it. The group entries
	/// themselves are shared with the source, as in LayerGroups.Copy.
	/// </summary>
	public void Copy(LayerCreateItem source)
	{
		Name = source.Name;
		if (source.LayerInfos != null)
		{
			LayerInfos layerInfos = new LayerInfos();
			LayerInfos = layerInfos;
			layerInfos.Copy(source.LayerInfos);
		}
		if (source.LayerGroups != null)
		{
			LayerGroups layerGroups = new LayerGroups();
			LayerGroups = layerGroups;
			layerGroups.Copy(source.LayerGroups);
		}
	}

	public LayerCreateItem Clone()
	{
		LayerCreateItem layerCreateItem = new LayerCreateItem();
		layerCreateItem.Copy(this);
		return layerCreateItem;
	}

	/// <summary>
	/// Returns Name, which can be null or empty for a new or loaded item.
	/// </summary>
	public override string ToString()
	{
		return Name;
	}
}
public class LayerCreateItems
{
	/// <summary>
	/// Written as the Version key by Save. Load treats only 1 as the older format.
	/// </summary>
	public const int Version = 2;

	public List<LayerCreateItem> Items;

	/// <summary>
	/// Saved and loaded as a plain integer, with no check against Items.Count.
	/// </summary>
	public int SelectedIndex;

	public LayerCreateItems()
	{
		Items = new List<LayerCreateItem>();
	}

	/// <summary>
	/// A missing Version key defaults to 1, so settings without one are read as a single set. In
	/// that case LayerInfos loads from unprefixed keys, and the item gets a fixed default name and
	/// no groups; Load_OldGroups can fill those in afterwards. SelectedIndex is not read in that
	/// branch and keeps its previous value. Any other version reads Count items, each with a name
	/// (empty if missing), its infos and its groups at index i, and then reads SelectedIndex.
	/// </summary>
	public bool Load(SettingsProvider setting)
	{
		string empty = string.Empty;
		Items.Clear();
		if (setting == null)
		{
			return false;
		}
		int value = 1;
		setting.GetValue("Version", ref value);
		if (value == 1)
		{
			LayerCreateItem layerCreateItem = new LayerCreateItem();
			if (layerCreateItem.LayerInfos == null)
			{
				layerCreateItem.LayerInfos = new LayerInfos();
			}
			layerCreateItem.LayerInfos.Load(setting);
			layerCreateItem.Name = "レイヤーセット1";
			Items.Add(layerCreateItem);
		}
		else
		{
			int value2 = 0;
			setting.GetValue("Count", ref value2);
			int i = 0;
			if (i < value2)
			{
				do
				{
					LayerCreateItem layerCreateItem2 = new LayerCreateItem();
					empty = "";
					string name = "Item" + i + ".Name";
					setting.GetValue(name, ref empty);
					layerCreateItem2.Name = empty;
					layerCreateItem2.InfosLoad(setting, i);
					layerCreateItem2.GroupsLoad(setting, i);
					Items.Add(layerCreateItem2);
					i++;
				}
				while (i < value2);
			}
			int value3 = 0;
			setting.GetValue("SelectedIndex", ref value3);
			SelectedIndex = value3;
		}
		return true;
	}

	/// <summary>
	/// Any exception from opening or reading the file yields false. The bool from Read is not
	/// checked, so true only means nothing threw.
	/// </summary>
	public bool Load(string filename)
	{
		bool result = false;
		try
		{
			FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			Read(stream);
			stream.Close();
			result = true;
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Writes Version 2, Count, each item's name, infos and groups at its index, and then
	/// SelectedIndex. An empty or null name writes no Name key, so it loads back as an empty
	/// string. Every item needs non-null LayerInfos and LayerGroups.
	/// </summary>
	public bool Save(SettingsProvider setting)
	{
		if (setting == null)
		{
			return false;
		}
		setting.SetValue("Version", 2);
		int count = Items.Count;
		setting.SetValue("Count", count);
		int i = 0;
		if (i < Items.Count)
		{
			do
			{
				if (!string.IsNullOrEmpty(Items[i].Name))
				{
					string value = Items[i].Name;
					string name = "Item" + i + ".Name";
					setting.SetValue(name, value);
				}
				Items[i].InfosSave(setting, i);
				Items[i].GroupsSave(setting, i);
				i++;
			}
			while (i < Items.Count);
		}
		setting.SetValue("SelectedIndex", SelectedIndex);
		return true;
	}

	/// <summary>
	/// FileMode.Create truncates an existing file. Failures are swallowed and reported as false.
	/// </summary>
	public bool Save(string filename)
	{
		bool result = false;
		try
		{
			FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
			Write(stream);
			stream.Close();
			result = true;
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Parses the whole stream into a new provider before Load runs, so Items is cleared only after
	/// reading succeeds.
	/// </summary>
	public bool Read(Stream stream)
	{
		SettingsProvider settingsProvider = new SettingsProvider();
		settingsProvider.Read(stream);
		return Load(settingsProvider);
	}

	/// <summary>
	/// Saves into an empty provider first, so the stream holds only the keys Save writes. Returns
	/// the Save result, not whether the write worked.
	/// </summary>
	public bool Write(Stream stream)
	{
		SettingsProvider settingsProvider = new SettingsProvider();
		bool saved = Save(settingsProvider);
		settingsProvider.Write(stream);
		return saved;
	}

	/// <summary>
	/// Loads groups from the unprefixed keys into the first item, creating that item and its
	/// LayerGroups if needed. It is meant to follow a Version 1 Load, which adds no groups. Other
	/// items are not touched.
	/// </summary>
	public bool Load_OldGroups(SettingsProvider setting)
	{
		LayerCreateItem layerCreateItem;
		if (Items.Count == 0)
		{
			layerCreateItem = new LayerCreateItem();
			Items.Add(layerCreateItem);
		}
		else
		{
			layerCreateItem = Items[0];
		}
		if (layerCreateItem.LayerGroups == null)
		{
			layerCreateItem.LayerGroups = new LayerGroups();
		}
		return layerCreateItem.LayerGroups.Load(setting);
	}

	/// <summary>
	/// Builds a new LayerCreateItem per source item through LayerCreateItem.Copy, so the item
	/// objects are not shared, and copies SelectedIndex.
	/// </summary>
	public void Copy(LayerCreateItems source)
	{
		Items.Clear();
		foreach (LayerCreateItem item in source.Items)
		{
			LayerCreateItem layerCreateItem = new LayerCreateItem();
			layerCreateItem.Copy(item);
			Items.Add(layerCreateItem);
		}
		SelectedIndex = source.SelectedIndex;
	}

	public LayerCreateItems Clone()
	{
		LayerCreateItems layerCreateItems = new LayerCreateItems();
		layerCreateItems.Copy(this);
		return layerCreateItems;
	}

	/// <summary>
	/// Empties Items but leaves SelectedIndex unchanged.
	/// </summary>
	public void Clear()
	{
		Items.Clear();
	}

	/// <summary>
	/// Uses only the first item of layerCreateItems as the reference and merges its layers and
	/// groups into every item of this set. Does nothing if either set is empty. Each target item
	/// needs non-null LayerInfos and LayerGroups.
	/// </summary>
	public void Add2015Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2013, PurposeCreateItem purposeCreateItem2015, PartsSubSetCreateItem partsSubSetCreateItem2013, PartsSubSetCreateItem partsSubSetCreateItem2015)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2015Layers(layerInfos, purposeCreateItem2013, purposeCreateItem2015, partsSubSetCreateItem2013, partsSubSetCreateItem2015);
			LayerGroups layerGroups = layerCreateItems.Items[0].LayerGroups;
			Items[i].LayerGroups.Add2015LayerGroups(layerGroups);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Forwards the two subset names to every item's LayerInfos.
	/// </summary>
	public void Add2015Layers(string subSetName0, string subSetName1)
	{
		int i = 0;
		if (i < Items.Count)
		{
			do
			{
				Items[i].LayerInfos.Add2015Layers(subSetName0, subSetName1);
				i++;
			}
			while (i < Items.Count);
		}
	}

	/// <summary>
	/// Same pattern as the 2015 version: merges the reference's first-item layers and groups into
	/// each item.
	/// </summary>
	public void Add2016Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2015, PurposeCreateItem purposeCreateItem2016, PartsSubSetCreateItem partsSubSetCreateItem2015, PartsSubSetCreateItem partsSubSetCreateItem2016)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2016Layers(layerInfos, purposeCreateItem2015, purposeCreateItem2016, partsSubSetCreateItem2015, partsSubSetCreateItem2016);
			LayerGroups layerGroups = layerCreateItems.Items[0].LayerGroups;
			Items[i].LayerGroups.Add2016LayerGroups(layerGroups);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Unlike the 2015 and 2016 versions, this merges only layer infos; groups are left unchanged.
	/// </summary>
	public void Add2017Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2016, PurposeCreateItem purposeCreateItem2017, PartsSubSetCreateItem partsSubSetCreateItem2016, PartsSubSetCreateItem partsSubSetCreateItem2017)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2017Layers(layerInfos, purposeCreateItem2016, purposeCreateItem2017, partsSubSetCreateItem2016, partsSubSetCreateItem2017);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Merges only layer infos from the reference's first item into every item.
	/// </summary>
	public void Add2018Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2017, PurposeCreateItem purposeCreateItem2018, PartsSubSetCreateItem partsSubSetCreateItem2017, PartsSubSetCreateItem partsSubSetCreateItem2018)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2018Layers(layerInfos, purposeCreateItem2017, purposeCreateItem2018, partsSubSetCreateItem2017, partsSubSetCreateItem2018);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Merges only layer infos from the reference's first item into every item.
	/// </summary>
	public void Add2020Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2018, PurposeCreateItem purposeCreateItem2020, PartsSubSetCreateItem partsSubSetCreateItem2018, PartsSubSetCreateItem partsSubSetCreateItem2020)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2020Layers(layerInfos, purposeCreateItem2018, purposeCreateItem2020, partsSubSetCreateItem2018, partsSubSetCreateItem2020);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Merges only layer infos, passing the four items through in the order given.
	/// </summary>
	public void Add2021Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2018, PurposeCreateItem purposeCreateItem2020, PartsSubSetCreateItem partsSubSetCreateItem2020, PartsSubSetCreateItem partsSubSetCreateItem2021)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2021Layers(layerInfos, purposeCreateItem2018, purposeCreateItem2020, partsSubSetCreateItem2020, partsSubSetCreateItem2021);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Merges only layer infos from the reference's first item into every item.
	/// </summary>
	public void Add2022Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2021, PurposeCreateItem purposeCreateItem2022, PartsSubSetCreateItem partsSubSetCreateItem2021, PartsSubSetCreateItem partsSubSetCreateItem2022)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2022Layers(layerInfos, purposeCreateItem2021, purposeCreateItem2022, partsSubSetCreateItem2021, partsSubSetCreateItem2022);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Merges only layer infos from the reference's first item into every item.
	/// </summary>
	public void Add2020SP1Layers(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItem2020, PurposeCreateItem purposeCreateItem2020SP1, PartsSubSetCreateItem partsSubSetCreateItem2020, PartsSubSetCreateItem partsSubSetCreateItem2020SP1)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.Add2020SP1Layers(layerInfos, purposeCreateItem2020, purposeCreateItem2020SP1, partsSubSetCreateItem2020, partsSubSetCreateItem2020SP1);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Splits the keys of layerDic by convert type and runs up to three passes in a fixed order:
	/// keys marked NotUpdate go to AddLayersConvert, then Rename keys to RenameLayersConvert, then
	/// Update keys to UpdateLayersConvert. A pass with no keys is skipped, and other convert types
	/// are ignored. For {"A": NotUpdate, "B": Rename}, the add pass gets ["A"], the rename pass
	/// gets ["B"], and there is no update pass.
	/// </summary>
	public void LayersConvert(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItemOld, PurposeCreateItem purposeCreateItemNew, PartsSubSetCreateItem partsSubSetCreateItemOld, PartsSubSetCreateItem partsSubSetCreateItemNew, Dictionary<string, PartsSubSetCreateItem.ConvertTypes> layerDic)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		List<string> list = new List<string>();
		List<string> renameNames = new List<string>();
		List<string> updateNames = new List<string>();
		foreach (string key in layerDic.Keys)
		{
			switch (layerDic[key])
			{
			case PartsSubSetCreateItem.ConvertTypes.NotUpdate:
				list.Add(key);
				break;
			case PartsSubSetCreateItem.ConvertTypes.Rename:
				renameNames.Add(key);
				break;
			case PartsSubSetCreateItem.ConvertTypes.Update:
				updateNames.Add(key);
				break;
			}
		}
		if (list.Count > 0)
		{
			AddLayersConvert(layerCreateItems, purposeCreateItemOld, purposeCreateItemNew, partsSubSetCreateItemOld, partsSubSetCreateItemNew, list);
		}
		if (renameNames.Count > 0)
		{
			RenameLayersConvert(layerCreateItems, purposeCreateItemOld, purposeCreateItemNew, partsSubSetCreateItemOld, partsSubSetCreateItemNew, renameNames);
		}
		if (updateNames.Count > 0)
		{
			UpdateLayersConvert(layerCreateItems, purposeCreateItemOld, purposeCreateItemNew, partsSubSetCreateItemOld, partsSubSetCreateItemNew, updateNames);
		}
	}

	/// <summary>
	/// Applies the add conversion for the listed names to each item, using the reference's first
	/// item.
	/// </summary>
	public void AddLayersConvert(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItemOld, PurposeCreateItem purposeCreateItemNew, PartsSubSetCreateItem partsSubSetCreateItemOld, PartsSubSetCreateItem partsSubSetCreateItemNew, List<string> addLayerNames)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.AddLayersConvert(layerInfos, purposeCreateItemOld, purposeCreateItemNew, partsSubSetCreateItemOld, partsSubSetCreateItemNew, addLayerNames);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Applies the rename conversion for the listed names to each item, using the reference's first
	/// item.
	/// </summary>
	public void RenameLayersConvert(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItemOld, PurposeCreateItem purposeCreateItemNew, PartsSubSetCreateItem partsSubSetCreateItemOld, PartsSubSetCreateItem partsSubSetCreateItemNew, List<string> addLayerNames)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.RenameLayersConvert(layerInfos, purposeCreateItemOld, purposeCreateItemNew, partsSubSetCreateItemOld, partsSubSetCreateItemNew, addLayerNames);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Applies the update conversion for the listed names to each item, using the reference's first
	/// item.
	/// </summary>
	public void UpdateLayersConvert(LayerCreateItems layerCreateItems, PurposeCreateItem purposeCreateItemOld, PurposeCreateItem purposeCreateItemNew, PartsSubSetCreateItem partsSubSetCreateItemOld, PartsSubSetCreateItem partsSubSetCreateItemNew, List<string> addLayerNames)
	{
		if (layerCreateItems.Items.Count == 0)
		{
			return;
		}
		int i = 0;
		if (i >= Items.Count)
		{
			return;
		}
		do
		{
			LayerInfos layerInfos = layerCreateItems.Items[0].LayerInfos;
			Items[i].LayerInfos.UpdateLayersConvert(layerInfos, purposeCreateItemOld, purposeCreateItemNew, partsSubSetCreateItemOld, partsSubSetCreateItemNew, addLayerNames);
			i++;
		}
		while (i < Items.Count);
	}

	/// <summary>
	/// Forwards the same flag and color to every item's LayerInfos. Each item needs a non-null
	/// LayerInfos.
	/// </summary>
	public void ConvertNonSearchColor2016(bool isUseNonSearchColor, short nonSearchColor)
	{
		int i = 0;
		if (i < Items.Count)
		{
			do
			{
				Items[i].LayerInfos.ConvertNonSearchColor2016(isUseNonSearchColor, nonSearchColor);
				i++;
			}
			while (i < Items.Count);
		}
	}
}
