/*
 * Stores a list of strings tagged with a property set name and an item name. The list is saved to
 * and loaded from a flat key/value store through DictionaryWriter and DictionaryReader. Each key
 * ends with an index, so several instances can share one store if each is given a different index.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
namespace ValleLia.Entities;

[Serializable]
public class IfcPropertySetValue : List<string>
{
	private string psetName;

	private string itemName;

	public string PsetName
	{
		get
		{
			return psetName;
		}
		set
		{
			psetName = value;
		}
	}

	public string ItemName
	{
		get
		{
			return itemName;
		}
		set
		{
			itemName = value;
		}
	}

	/// <summary>
	/// A null source leaves this instance unchanged. Otherwise the names are replaced and the list
	/// is emptied and refilled from the source.
	/// </summary>
	public void Copy(IfcPropertySetValue source)
	{
		if (source != null)
		{
			psetName = source.psetName;
			itemName = source.itemName;
			Clear();
			for (int i = 0; i < source.Count; i++)
			{
				Add(source[i]);
			}
		}
	}

	/// <summary>
	/// Reads the key layout that Write produces. For example, with index 3 the name is read from
	/// "IfcPropertySetValue.PsetName.3" and the second value from "IfcPropertySetValue.Value.3.1".
	/// </summary>
	public void Read(DictionaryReader reader, int index)
	{
		string key = "IfcPropertySetValue.PsetName." + index;
		string key2 = "IfcPropertySetValue.ItemName." + index;
		reader.ReadString(key, ref psetName);
		reader.ReadString(key2, ref itemName);
		Clear();
		// The count starts at 0, so no values are added unless the reader supplies a count.
		int value = 0;
		string key3 = "IfcPropertySetValue.Count." + index;
		reader.ReadInt32(key3, ref value);
		for (int i = 0; i < value; i++)
		{
			string value2 = null;
			string key4 = "IfcPropertySetValue.Value." + index + ".";
			reader.ReadString(key4 + i, ref value2);
			Add(value2);
		}
	}

	public void Write(DictionaryWriter writer, int index)
	{
		string value = psetName;
		string key = "IfcPropertySetValue.PsetName." + index;
		writer.WriteString(key, value);
		string value2 = itemName;
		string key2 = "IfcPropertySetValue.ItemName." + index;
		writer.WriteString(key2, value2);
		string key3 = "IfcPropertySetValue.Count." + index;
		// The count is written before the values so that Read knows how many Value keys to fetch.
		writer.WriteInt32(key3, Count);
		for (int i = 0; i < Count; i++)
		{
			string value3 = this[i];
			string key4 = "IfcPropertySetValue.Value." + index + ".";
			writer.WriteString(key4 + i, value3);
		}
	}
}
