/*
 * Holds one IFC entity class name and type class name for a fixed schema version, plus two string
 * dictionaries of required key/value pairs, one for the entity class and one for the type class.
 * InitIfcEntityInfos rebuilds both dictionaries from the schema's entity info in
 * Application.IfcEntityInfosDic, so EntityClass and TypeClass should be set before calling it.
 * AddEntityClassKey and AddTypeClassKey merge further pairs afterwards. IsOutputPsetCEQ is a
 * three-way switch that can defer to that same entity info. Copy and Clone carry every field,
 * including the switch mode, into another instance.
 */
using System.Collections.Generic;
using ValleLia.Tools;
using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using MarshalAs = System.Runtime.InteropServices.MarshalAsAttribute;

namespace ValleLia.Entities;

public class IfcEntityClass
{
	/// <summary>
	/// Auto defers to the schema's entity info, while On and Off force the answer.
	/// </summary>
	private enum OutputPsetCEQMode
	{
		Auto,
		Off,
		On
	}

	public string EntityClass;

	public string TypeClass;

	private IfcSchemaVersionInfo.Versions ifcSchemaVersion;

	private Dictionary<string, string> dicEntityClassKey;

	private Dictionary<string, string> dicTypeClassKey;

	/// <summary>
	/// A new instance starts in Auto because Auto is the enum's default value.
	/// </summary>
	private OutputPsetCEQMode outputPsetCEQMode;

	public Dictionary<string, string> DicEntityClassKey => dicEntityClassKey;

	public Dictionary<string, string> DicTypeClassKey => dicTypeClassKey;

	public bool IsOutputPsetCEQ
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// In Auto mode, the entity info is looked up by both EntityClass and TypeClass for
			// this schema version, and the property returns false when no info is found. Off
			// reaches the default branch and returns false.
			switch (outputPsetCEQMode)
			{
			case OutputPsetCEQMode.On:
				return true;
			case OutputPsetCEQMode.Auto:
				{
					string typeClass = TypeClass;
					string entityClass = EntityClass;
					IfcSchemaVersionInfo.Versions versions = ifcSchemaVersion;
					IfcEntityInfo ifcEntityInfo = Application.IfcEntityInfosDic[versions].GetIfcEntityInfo(entityClass, typeClass);
					if (ifcEntityInfo != null)
					{
						return ifcEntityInfo.IsOutputPsetCEQ;
					}
					return false;
				}
			default:
				return false;
			}
		}
		// The setter can only choose On or Off, so after any assignment Auto comes back only
		// through Copy from a source still in Auto.
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (value)
			{
				outputPsetCEQMode = OutputPsetCEQMode.On;
			}
			else
			{
				outputPsetCEQMode = OutputPsetCEQMode.Off;
			}
		}
	}

	public IfcSchemaVersionInfo.Versions IfcSchemaVersion => ifcSchemaVersion;

	public IfcEntityClass(IfcSchemaVersionInfo.Versions ifcVersion)
	{
		ifcSchemaVersion = ifcVersion;
		dicEntityClassKey = new Dictionary<string, string>();
		dicTypeClassKey = new Dictionary<string, string>();
	}

	public void InitIfcEntityInfos()
	{
		// Clearing first discards any pairs added earlier through AddEntityClassKey or
		// AddTypeClassKey.
		dicEntityClassKey.Clear();
		dicTypeClassKey.Clear();
		// An empty EntityClass only skips the entity keys. The type lookup below still runs and
		// passes the empty EntityClass along with TypeClass.
		if (!string.IsNullOrEmpty(EntityClass))
		{
			string entityClass = EntityClass;
			IfcSchemaVersionInfo.Versions versions = ifcSchemaVersion;
			IfcEntityInfo ifcEntityInfo = Application.IfcEntityInfosDic[versions].GetIfcEntityInfo(entityClass);
			if (ifcEntityInfo != null)
			{
				foreach (string key in ifcEntityInfo.RequiredValueList.Keys)
				{
					AddEntityClassKey(key, ifcEntityInfo.RequiredValueList[key], isOverride: true);
				}
			}
		}
		if (string.IsNullOrEmpty(TypeClass))
		{
			return;
		}
		string typeClass = TypeClass;
		string entityClass2 = EntityClass;
		IfcSchemaVersionInfo.Versions versions2 = ifcSchemaVersion;
		IfcEntityInfo ifcEntityInfo2 = Application.IfcEntityInfosDic[versions2].GetIfcEntityInfo(entityClass2, typeClass);
		if (ifcEntityInfo2 != null)
		{
			foreach (string key2 in ifcEntityInfo2.RequiredValueList.Keys)
			{
				AddTypeClassKey(key2, ifcEntityInfo2.RequiredValueList[key2], isOverride: true);
			}
		}
	}

	/// <summary>
	/// A null or empty key is ignored. For an existing key, the value is replaced only when
	/// isOverride is true. For example, with "A" mapped to "1", adding ("A", "2", false) keeps "1",
	/// while adding it with true stores "2".
	/// </summary>
	public void AddEntityClassKey(string key, string value, [MarshalAs(UnmanagedType.U1)] bool isOverride)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		if (dicEntityClassKey.ContainsKey(key))
		{
			if (isOverride)
			{
				dicEntityClassKey[key] = value;
			}
		}
		else
		{
			dicEntityClassKey.Add(key, value);
		}
	}

	/// <summary>
	/// Follows the same rules as AddEntityClassKey, but applies them to the type-class dictionary.
	/// </summary>
	public void AddTypeClassKey(string key, string value, [MarshalAs(UnmanagedType.U1)] bool isOverride)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		if (dicTypeClassKey.ContainsKey(key))
		{
			if (isOverride)
			{
				dicTypeClassKey[key] = value;
			}
		}
		else
		{
			dicTypeClassKey.Add(key, value);
		}
	}

	public void Copy(IfcEntityClass source)
	{
		ifcSchemaVersion = source.ifcSchemaVersion;
		EntityClass = source.EntityClass;
		TypeClass = source.TypeClass;
		// The raw mode is copied rather than going through IsOutputPsetCEQ, so a source in Auto
		// stays in Auto here.
		outputPsetCEQMode = source.outputPsetCEQMode;
		// This instance's own dictionaries are refilled instead of taking the source's instances,
		// so later additions to either object do not show up in the other.
		dicEntityClassKey.Clear();
		foreach (string key in source.dicEntityClassKey.Keys)
		{
			string text = key;
			dicEntityClassKey.Add(text, source.dicEntityClassKey[text]);
		}
		dicTypeClassKey.Clear();
		foreach (string key2 in source.dicTypeClassKey.Keys)
		{
			string typeKey = key2;
			dicTypeClassKey.Add(typeKey, source.dicTypeClassKey[typeKey]);
		}
	}

	public IfcEntityClass Clone()
	{
		// The clone is built with the same schema version and then filled through Copy.
		IfcEntityClass ifcEntityClass = new IfcEntityClass(ifcSchemaVersion);
		ifcEntityClass.Copy(this);
		return ifcEntityClass;
	}
}
