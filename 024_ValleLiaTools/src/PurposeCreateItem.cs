/*
 * Groups a set of purpose definitions, their display order, parts subsets and custom patterns, and
 * reads or writes them as one SettingsProvider document. Load picks the version-1 layout or the
 * indexed layout by the stored "Version" value. Save picks by whether PurposeOrder is present and
 * writes Version 6 only in the indexed layout. The file and stream overloads wrap these: Read
 * fills a provider from a stream and calls Load, and Write calls Save and then writes the provider
 * out. The remaining public methods update loaded data by copying purposes and subsets from
 * reference items, placing each new name after a given predecessor in the order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Tools;

public class PurposeCreateItem
{
	/// <summary>
	/// Format number Save writes when PurposeOrder is set.
	/// </summary>
	public const int Version = 6;

	/// <summary>
	/// Version found in the last loaded settings; 6 until a Load reads another value.
	/// </summary>
	private int loadVersion;

	public PurposeInfos PurposeInfos;

	public PurposeOrder PurposeOrder;

	public PartsSubSetInfos PartsSubSetInfos;

	public CustomPatterns CustomPatterns;

	public int LoadVersion
	{
		get
		{
			return loadVersion;
		}
	}

	/// <summary>
	/// Starts an item with an order built from the given list, so Save will use the indexed layout.
	/// </summary>
	public PurposeCreateItem(PurposeList purposeList)
	{
		PurposeInfos = new PurposeInfos();
		PurposeOrder = new PurposeOrder(purposeList);
		PartsSubSetInfos = new PartsSubSetInfos();
		loadVersion = 6;
	}

	/// <summary>
	/// Leaves PurposeOrder null; Save then uses the version-1 layout unless Load or Load_OldOrder
	/// creates an order.
	/// </summary>
	public PurposeCreateItem()
	{
		PurposeInfos = new PurposeInfos();
		PurposeOrder = null;
		PartsSubSetInfos = new PartsSubSetInfos();
		loadVersion = 6;
	}

	/// <summary>
	/// Returns false only for a null provider; otherwise true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool Load(SettingsProvider setting, [MarshalAs(UnmanagedType.U1)] bool loadDefaultOrder)
	{
		if (setting == null)
		{
			return false;
		}
		// A missing "Version" key leaves 1, which selects the version-1 layout; Save writes no
		// Version key itself in that layout, so such data loads back as version 1.
		int value = 1;
		setting.GetValue("Version", ref value);
		loadVersion = value;
		if (value == 1)
		{
			PurposeInfos.Load(setting, PartsSubSetInfos);
		}
		else
		{
			// Indexed layout: a new PurposeOrder and a new CustomPatterns replace the current
			// ones, and data stored with a version below 3 is also passed through ConvertVersion3
			// after loading.
			PurposeInfos.Load(setting, 0, PartsSubSetInfos);
			PurposeOrder purposeOrder = (PurposeOrder = new PurposeOrder(null));
			purposeOrder.Load(setting, 0, loadDefaultOrder);
			CustomPatterns customPatterns = (CustomPatterns = new CustomPatterns());
			customPatterns.Load(setting, "CustomPattern");
			if (loadVersion < 3)
			{
				PurposeInfos.ConvertVersion3();
			}
		}
		GC.KeepAlive(this);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Load(SettingsProvider setting)
	{
		return Load(setting, loadDefaultOrder: true);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Load(string filename, [MarshalAs(UnmanagedType.U1)] bool loadDefaultOrder)
	{
		bool result = false;
		try
		{
			// Any exception while opening or reading makes the result false; the bool from Read is
			// not checked, so true means only that no exception occurred.
			FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			Read(fileStream, loadDefaultOrder);
			fileStream.Close();
			result = true;
		}
		catch (Exception)
		{
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Load(string filename)
	{
		return Load(filename, loadDefaultOrder: true);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Save(SettingsProvider setting)
	{
		if (setting == null)
		{
			return false;
		}
		// The layout follows PurposeOrder, not loadVersion: with an order, Version 6, the indexed
		// purposes, the order and any custom patterns are written; without one, only the purposes
		// in the version-1 form.
		if (PurposeOrder != null)
		{
			setting.SetValue("Version", 6);
			PurposeInfos.Save(setting, 0, PartsSubSetInfos);
			PurposeOrder.Save(setting, 0);
			CustomPatterns customPatterns = CustomPatterns;
			if (customPatterns != null)
			{
				customPatterns.Save(setting, "CustomPattern");
			}
		}
		else
		{
			PurposeInfos.Save(setting, PartsSubSetInfos);
		}
		GC.KeepAlive(this);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Save(string filename)
	{
		bool result = false;
		try
		{
			// FileMode.Create replaces an existing file; an exception leaves the result false.
			FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
			Write(fileStream);
			fileStream.Close();
			result = true;
		}
		catch (Exception)
		{
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Read(Stream stream, [MarshalAs(UnmanagedType.U1)] bool loadDefaultOrder)
	{
		SettingsProvider settingsProvider = new SettingsProvider();
		settingsProvider.Read(stream);
		return Load(settingsProvider, loadDefaultOrder);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Read(Stream stream)
	{
		SettingsProvider settingsProvider = new SettingsProvider();
		settingsProvider.Read(stream);
		return Load(settingsProvider);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Write(Stream stream)
	{
		// The provider is written to the stream before the Save result is returned, whatever that
		// result is.
		SettingsProvider settingsProvider = new SettingsProvider();
		bool saved = Save(settingsProvider);
		settingsProvider.Write(stream);
		GC.KeepAlive(this);
		return saved;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Load_OldOrder(SettingsProvider setting, PurposeList purposeList)
	{
		// Builds the order from the list only when none exists, then loads it through the
		// two-argument PurposeOrder.Load overload.
		if (PurposeOrder == null)
		{
			PurposeOrder = new PurposeOrder(purposeList);
		}
		bool result = PurposeOrder.Load(setting, 0);
		GC.KeepAlive(this);
		return result;
	}

	public void Copy(PurposeCreateItem source)
	{
		// Copies the purposes and clones the order; a null source order makes this order null too.
		PurposeInfos.Copy(source.PurposeInfos);
		PurposeOrder purposeOrder = source.PurposeOrder;
		if (purposeOrder != null)
		{
			PurposeOrder = purposeOrder.Clone();
		}
		else
		{
			PurposeOrder = null;
		}
	}

	public PurposeCreateItem Clone()
	{
		PurposeCreateItem purposeCreateItem = new PurposeCreateItem();
		purposeCreateItem.Copy(this);
		return purposeCreateItem;
	}

	/// <summary>
	/// Handles each electric purpose that names a subset not yet in this item's PartsSubSetInfos.
	/// It looks up the subset with that Name among the default item's subsets and puts a clone into
	/// both this item and loadPartsSubSet. The name goes into loadPartsSubSet's order at its index
	/// in the default order when that index is not past the end (default index 3 with 5 entries
	/// inserts at 3); otherwise it is appended.
	/// </summary>
	public void CreateElectricPurpose(PurposeCreateItem defaultPurpose, PartsSubSetCreateItem loadPartsSubSet, PartsSubSetCreateItem defaultPartsSubSet)
	{
		PurposeInfos purposeInfos = PurposeInfos;
		PartsSubSetInfos partsSubSetInfos = PartsSubSetInfos;
		foreach (string key2 in purposeInfos.Infos.Keys)
		{
			PurposeInfo purposeInfo = purposeInfos.Infos[key2];
			if (string.IsNullOrEmpty(purposeInfo.SubSetName) || !purposeInfo.IsElectric())
			{
				continue;
			}
			// Presence is tested by dictionary key, while the default lookup below matches on each
			// subset's Name.
			bool exists = false;
			foreach (string key3 in partsSubSetInfos.Infos.Keys)
			{
				if (purposeInfo.SubSetName == key3)
				{
					exists = true;
					break;
				}
			}
			if (exists)
			{
				continue;
			}
			PartsSubSetInfos partsSubSetInfos2 = defaultPartsSubSet.PartsSubSetInfos;
			foreach (string key in partsSubSetInfos2.Infos.Keys)
			{
				PartsSubSetInfo partsSubSetInfo = partsSubSetInfos2.Infos[key];
				if (purposeInfo.SubSetName == partsSubSetInfo.Name)
				{
					string subSetName = purposeInfo.SubSetName;
					partsSubSetInfos.Infos[subSetName] = partsSubSetInfo.Clone();
					string subSetName2 = purposeInfo.SubSetName;
					loadPartsSubSet.PartsSubSetInfos.Infos[subSetName2] = partsSubSetInfo.Clone();
					int defaultIndex = defaultPartsSubSet.PartsSubSetOrder.IndexOf(purposeInfo.SubSetName);
					if (defaultIndex != -1 && loadPartsSubSet.PartsSubSetOrder.Count >= defaultIndex)
					{
						loadPartsSubSet.PartsSubSetOrder.Insert(defaultIndex, purposeInfo.SubSetName);
					}
					else
					{
						loadPartsSubSet.PartsSubSetOrder.Add(purposeInfo.SubSetName);
					}
					break;
				}
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Only the purpose keyed "ドレン(消火)" is affected, and only when its joint mark subset is "一般";
	/// any other value is kept.
	/// </summary>
	public void ConvertJointMarkSubSet2016()
	{
		if (PurposeInfos.Infos.ContainsKey("ドレン(消火)"))
		{
			PurposeInfo purposeInfo = PurposeInfos.Infos["ドレン(消火)"];
			if (purposeInfo.JointMarkSubSet == "一般")
			{
				purposeInfo.JointMarkSubSet = "排水";
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Takes insulation settings from the given item for each non-electric purpose that also exists
	/// here; a null item, purpose set or entry is skipped.
	/// </summary>
	public void ConvertPurposeInsulation2020SP1(PurposeCreateItem purposeCreateItem)
	{
		if (purposeCreateItem == null)
		{
			return;
		}
		PurposeInfos purposeInfos = purposeCreateItem.PurposeInfos;
		if (purposeInfos == null)
		{
			return;
		}
		Dictionary<string, PurposeInfo> infos = purposeInfos.Infos;
		if (infos == null)
		{
			return;
		}
		foreach (string key in infos.Keys)
		{
			if (purposeCreateItem.PurposeInfos.Infos[key] == null || purposeCreateItem.PurposeInfos.Infos[key].IsElectric() || !PurposeInfos.Infos.ContainsKey(key))
			{
				continue;
			}
			PurposeInfos.Infos[key].IsAddThermalInsulationThickness = purposeCreateItem.PurposeInfos.Infos[key].IsAddThermalInsulationThickness;
			// New dictionaries hold copied thickness pairs, so later edits to either item's table
			// do not show in the other.
			Dictionary<double, double> dictionary = new Dictionary<double, double>();
			foreach (double key2 in purposeCreateItem.PurposeInfos.Infos[key].PipeThermalInsulationThicknessDic.Keys)
			{
				dictionary[key2] = purposeCreateItem.PurposeInfos.Infos[key].PipeThermalInsulationThicknessDic[key2];
			}
			PurposeInfos.Infos[key].PipeThermalInsulationThicknessDic = new Dictionary<double, double>();
			PurposeInfos.Infos[key].PipeThermalInsulationThicknessDic = dictionary;
			PurposeInfos.Infos[key].OverSizePipeThermalInsulationThickness = purposeCreateItem.PurposeInfos.Infos[key].OverSizePipeThermalInsulationThickness;
			// The duct table and the oversize duct value are copied only for purposes the given
			// item marks as ducts.
			if (purposeCreateItem.PurposeInfos.Infos[key].IsDuct())
			{
				Dictionary<double, double> dictionary2 = new Dictionary<double, double>();
				foreach (double key3 in purposeCreateItem.PurposeInfos.Infos[key].DuctThermalInsulationThicknessDic.Keys)
				{
					dictionary2[key3] = purposeCreateItem.PurposeInfos.Infos[key].DuctThermalInsulationThicknessDic[key3];
				}
				PurposeInfos.Infos[key].DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
				PurposeInfos.Infos[key].DuctThermalInsulationThicknessDic = dictionary2;
				PurposeInfos.Infos[key].OverSizeDuctThermalInsulationThickness = purposeCreateItem.PurposeInfos.Infos[key].OverSizeDuctThermalInsulationThickness;
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Turns UsePacking off for every duct or electric purpose and leaves all others as they are.
	/// </summary>
	public void ConvertUsePacking2022REV9()
	{
		foreach (string key in PurposeInfos.Infos.Keys)
		{
			PurposeInfo purposeInfo = PurposeInfos.Infos[key];
			if (purposeInfo.IsDuct() || purposeInfo.IsElectric())
			{
				PurposeInfos.Infos[key].UsePacking = false;
			}
		}
		GC.KeepAlive(this);
	}

	public void ConvertPurposeCodeSetup2025()
	{
		PurposeInfos.ConvertPurposeCodeSetup();
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Adds the purpose and its subset from the reference items, each placed after the named
	/// predecessor.
	/// </summary>
	public void Add2017Purpose(PurposeCreateItem source, PartsSubSetCreateItem partsSubSetCreateItem2016, PartsSubSetCreateItem partsSubSetCreateItem2017)
	{
		AddPurpose(source, "電気可とう管", "厚鋼電線管");
		AddSubset(partsSubSetCreateItem2016, partsSubSetCreateItem2017, "電気可とう管", "厚鋼電線管");
	}

	public void Add2018Purpose(PurposeCreateItem source, PartsSubSetCreateItem partsSubSetCreateItem2017, PartsSubSetCreateItem partsSubSetCreateItem2018)
	{
		// Later calls use names added by earlier ones as predecessors, so the new purposes form a
		// chain: "CD管" after "厚鋼電線管", then "PF管" after "CD管".
		AddPurpose(source, "CD管", "厚鋼電線管");
		AddPurpose(source, "PF管", "CD管");
		AddPurpose(source, "バイパス", "換気(還)");
		AddSubset(partsSubSetCreateItem2017, partsSubSetCreateItem2018, "CD管", "厚鋼電線管");
		AddSubset(partsSubSetCreateItem2017, partsSubSetCreateItem2018, "PF管", "CD管");
	}

	public void Add2021Purpose(PurposeCreateItem source)
	{
		// Each bus duct purpose is placed after the one added just before it, keeping the three in
		// this order after "バスダクト".
		AddPurpose(source, "バスダクト(三相・３線式)", "バスダクト");
		AddPurpose(source, "バスダクト(単相・３線式)", "バスダクト(三相・３線式)");
		AddPurpose(source, "バスダクト(三相・４線式)", "バスダクト(単相・３線式)");
	}

	/// <summary>
	/// For each key, the predecessor is the name before it in the source order, or empty when the
	/// key is first or absent there (IndexOf -1 gives -2). NotUpdate adds only missing purposes,
	/// Rename adds a copy under a numbered name if the key is taken, and Update replaces or adds;
	/// any other type does nothing.
	/// </summary>
	public void PurposeConvert(PurposeCreateItem source, Dictionary<string, PartsSubSetCreateItem.ConvertTypes> purposeDic)
	{
		foreach (string key in purposeDic.Keys)
		{
			string text = "";
			int beforeIndex = source.PurposeOrder.IndexOf(key) - 1;
			if (beforeIndex >= 0)
			{
				text = source.PurposeOrder[beforeIndex];
			}
			if (purposeDic[key] == PartsSubSetCreateItem.ConvertTypes.NotUpdate)
			{
				AddPurposeNotSame(source, key, text);
			}
			else if (purposeDic[key] == PartsSubSetCreateItem.ConvertTypes.Rename)
			{
				AddPurpose(source, key, text);
			}
			else if (purposeDic[key] == PartsSubSetCreateItem.ConvertTypes.Update)
			{
				UpdatePurpose(source, key, text);
			}
		}
	}

	/// <summary>
	/// When strKey is taken, tries strKey(2) up to strKey(9) and uses the first free one: with
	/// "CD管" and "CD管(2)" present, the clone is named "CD管(3)". If all eight are taken, or the
	/// source lacks strKey, nothing is added.
	/// </summary>
	private void AddPurpose(PurposeCreateItem source, string strKey, string beforeKey)
	{
		string text = strKey;
		int sourceIndex = source.PurposeOrder.IndexOf(strKey);
		int suffix = 1;
		if (PurposeInfos.Infos.ContainsKey(strKey))
		{
			do
			{
				suffix++;
				if (suffix <= 9)
				{
					string value = ")";
					text = strKey + "(" + suffix + value;
					continue;
				}
				GC.KeepAlive(this);
				return;
			}
			while (PurposeInfos.Infos.ContainsKey(text));
		}
		PurposeInfo value3 = null;
		if (source.PurposeInfos.Infos.TryGetValue(strKey, out value3))
		{
			PurposeInfo value2 = value3.Clone();
			value2.Name = text;
			PurposeInfos.Infos.Add(text, value2);
			// Placement rule shared by the add methods: right after beforeKey if this order has
			// it, else at the key's index in the source order if that index lies inside this
			// order, else at the end.
			int beforeIndex = PurposeOrder.IndexOf(beforeKey);
			if (beforeIndex >= 0)
			{
				PurposeOrder.Insert(beforeIndex + 1, text);
			}
			else if (sourceIndex >= 0 && sourceIndex < PurposeOrder.Count)
			{
				PurposeOrder.Insert(sourceIndex, text);
			}
			else
			{
				PurposeOrder.Add(text);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Replaces an existing purpose with a source clone without moving it in the order; a new one
	/// is added and placed as in AddPurpose. Does nothing when the source lacks the key.
	/// </summary>
	private void UpdatePurpose(PurposeCreateItem source, string strKey, string beforeKey)
	{
		int sourceIndex = source.PurposeOrder.IndexOf(strKey);
		PurposeInfo value = null;
		if (!source.PurposeInfos.Infos.TryGetValue(strKey, out value))
		{
			return;
		}
		PurposeInfo value2 = value.Clone();
		if (PurposeInfos.Infos.ContainsKey(strKey))
		{
			PurposeInfos.Infos[strKey] = value2;
		}
		else
		{
			PurposeInfos.Infos.Add(strKey, value2);
			int beforeIndex = PurposeOrder.IndexOf(beforeKey);
			if (beforeIndex >= 0)
			{
				PurposeOrder.Insert(beforeIndex + 1, strKey);
			}
			else if (sourceIndex >= 0 && sourceIndex < PurposeOrder.Count)
			{
				PurposeOrder.Insert(sourceIndex, strKey);
			}
			else
			{
				PurposeOrder.Add(strKey);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Leaves an existing purpose untouched; otherwise adds a clone under the same key and places
	/// it as in AddPurpose.
	/// </summary>
	private void AddPurposeNotSame(PurposeCreateItem source, string strKey, string beforeKey)
	{
		if (PurposeInfos.Infos.ContainsKey(strKey))
		{
			GC.KeepAlive(this);
			return;
		}
		int sourceIndex = source.PurposeOrder.IndexOf(strKey);
		PurposeInfo value = null;
		if (source.PurposeInfos.Infos.TryGetValue(strKey, out value))
		{
			PurposeInfo value2 = value.Clone();
			PurposeInfos.Infos.Add(strKey, value2);
			int beforeIndex = PurposeOrder.IndexOf(beforeKey);
			if (beforeIndex >= 0)
			{
				PurposeOrder.Insert(beforeIndex + 1, strKey);
			}
			else if (sourceIndex >= 0 && sourceIndex < PurposeOrder.Count)
			{
				PurposeOrder.Insert(sourceIndex, strKey);
			}
			else
			{
				PurposeOrder.Add(strKey);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Adds the subset from sourceSubset only when currentSubSet lacks the key and the source has
	/// it, placing it after beforeKey or else at the end, with no source-index fallback.
	/// </summary>
	private void AddSubset(PartsSubSetCreateItem currentSubSet, PartsSubSetCreateItem sourceSubset, string strKey, string beforeKey)
	{
		if (!currentSubSet.PartsSubSetInfos.Infos.ContainsKey(strKey))
		{
			PartsSubSetInfo value = null;
			if (sourceSubset.PartsSubSetInfos.Infos.TryGetValue(strKey, out value))
			{
				currentSubSet.PartsSubSetInfos.Infos.Add(strKey, value);
				int beforeIndex = currentSubSet.PartsSubSetOrder.IndexOf(beforeKey);
				if (beforeIndex >= 0)
				{
					currentSubSet.PartsSubSetOrder.Insert(beforeIndex + 1, strKey);
				}
				else
				{
					currentSubSet.PartsSubSetOrder.Add(strKey);
				}
			}
		}
		GC.KeepAlive(this);
	}
}
