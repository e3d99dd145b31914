// Stand-in for the native IFC engine that part 031 (ValleLia.Commands.IFCdirect) calls through
// Module1 (no registry serves it). It is a small model of instances and attributes kept in memory,
// written as and read from IFC text files (ISO 10303-21, the STEP physical file), with only the
// functions 031 calls and only the schema names 031 uses (SchemaTable.cs); it checks no rules of
// the schema and makes no geometry. Handles are numbers: a model, an instance (its #number in the
// file, made unique across models) and an aggregate (a pointer to a cell holding its number).
// Value types, as the callers pass them: 5 an enumeration (text), 6 an instance handle, 12 a
// string (already a STEP string body: the callers double quotes and escape other characters);
// this stand-in adds 2 an integer, 4 a real (doubles by pointer), 1 an aggregate, and values
// written with their type (PutTypedAttribute).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using IfcEngine;

public static unsafe class Module1
{
	public const long sdaiAGGR = 1;
	public const long sdaiINTEGER = 2;
	public const long sdaiREAL = 4;
	public const long sdaiENUM = 5;
	public const long sdaiINSTANCE = 6;
	public const long sdaiSTRING = 12;

	/// <summary>Creates an empty model for the schema file named (IFC4 unless the name says 2X3).</summary>
	public static long sdaiCreateModelBN(long repository, long fileName, sbyte* schemaName)
	{
		return Model.Add(new Model(Model.SchemaOf(Ansi(schemaName))));
	}

	/// <summary>Reads an IFC text file into a new model; 0 when the file cannot be read.</summary>
	public static long sdaiOpenModelBN(long repository, sbyte* fileName, sbyte* schemaName)
	{
		string path = Ansi(fileName);
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			return 0;
		}
		Model model = new Model(Model.SchemaOf(Ansi(schemaName)));
		StepFile.Read(model, File.ReadAllText(path));
		return Model.Add(model);
	}

	public static void sdaiSaveModelBNUnicode(long model, char* fileName)
	{
		Model m = Model.Get(model);
		if (m != null)
		{
			string path = new string(fileName);
			File.WriteAllText(path, StepFile.Write(m, Path.GetFileName(path)));
		}
	}

	public static void sdaiCloseModel(long model)
	{
		Model.Remove(model);
	}

	/// <summary>Keeps the format flags (the bits of setting under mask) on the model.</summary>
	public static void setFormat(long model, long setting, long mask)
	{
		Model m = Model.Get(model);
		if (m != null)
		{
			m.Format = (m.Format & ~mask) | (setting & mask);
		}
	}

	public static long sdaiCreateInstanceBN(long model, sbyte* entityName)
	{
		Model m = Model.Get(model);
		return m == null ? 0 : m.Create(Ansi(entityName)).Handle;
	}

	/// <summary>Deletes an instance; the attributes that referred to it then hold no value.</summary>
	public static void sdaiDeleteInstance(long instance)
	{
		Instance i = Model.FindInstance(instance);
		if (i != null)
		{
			i.Model.Delete(i);
		}
	}

	public static void sdaiPutAttrBN(long instance, sbyte* attributeName, long valueType, void* value)
	{
		Instance i = Model.FindInstance(instance);
		if (i != null)
		{
			i.Attributes[Ansi(attributeName)] = Value.From(valueType, value);
		}
	}

	public static void sdaiPutAttrBN(long instance, sbyte* attributeName, long valueType, long value)
	{
		Instance i = Model.FindInstance(instance);
		if (i != null)
		{
			i.Attributes[Ansi(attributeName)] = Value.FromLong(valueType, value);
		}
	}

	/// <summary>Puts an empty list under the attribute and returns it for sdaiAppend.</summary>
	public static long* sdaiCreateAggrBN(long instance, sbyte* attributeName)
	{
		Instance i = Model.FindInstance(instance);
		if (i == null)
		{
			return null;
		}
		List<object> list = new List<object>();
		i.Attributes[Ansi(attributeName)] = list;
		return i.Model.AggregateCell(list);
	}

	public static void sdaiAppend(long* aggregate, long valueType, void* value)
	{
		List<object> list = Model.FindAggregate(aggregate);
		if (list != null)
		{
			list.Add(Value.From(valueType, value));
		}
	}

	public static void sdaiAppend(long* aggregate, long valueType, long value)
	{
		List<object> list = Model.FindAggregate(aggregate);
		if (list != null)
		{
			list.Add(Value.FromLong(valueType, value));
		}
	}

	/// <summary>
	/// Puts a value with its IFC type (IFCLABEL('A')) under the attribute; a list puts a list of
	/// values of that type (a property's ListValues). Strings, doubles and longs are taken.
	/// </summary>
	public static void PutTypedAttribute(long instance, string attributeName, string typeName, object value)
	{
		Instance i = Model.FindInstance(instance);
		if (i == null)
		{
			return;
		}
		List<object> list = value as List<object>;
		if (list != null)
		{
			List<object> typed = new List<object>();
			foreach (object item in list)
			{
				typed.Add(new TypedValue { TypeName = typeName, Value = item });
			}
			i.Attributes[attributeName] = typed;
		}
		else
		{
			i.Attributes[attributeName] = new TypedValue { TypeName = typeName, Value = value };
		}
	}

	// Reading, for the import side of 031 (IfcEntity.GetString, GetDouble, GetEntity, GetEntities).

	/// <summary>The model's instances of a class and its subclasses in the file order.</summary>
	public static long[] GetEntityExtent(long model, string entityName)
	{
		Model m = Model.Get(model);
		return m == null ? new long[0] : m.Extent(entityName);
	}

	/// <summary>
	/// Gives the model the callers' spelling of class names ("IfcPipeSegment") for the instances a
	/// file wrote in capitals, in one pass.
	/// </summary>
	public static void SetClassNames(long model, IEnumerable<string> classNames)
	{
		Model m = Model.Get(model);
		if (m == null)
		{
			return;
		}
		Dictionary<string, string> spelling = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		foreach (string name in classNames)
		{
			spelling[name] = name;
		}
		foreach (Instance i in m.Items)
		{
			string name;
			if (spelling.TryGetValue(i.ClassName, out name))
			{
				i.ClassName = name;
			}
		}
	}

	/// <summary>Every instance of the model in the file order.</summary>
	public static long[] GetInstances(long model)
	{
		Model m = Model.Get(model);
		return m == null ? new long[0] : m.Extent(null);
	}

	/// <summary>The class name of an instance as the schema spells it ("IfcWall"); null when there is none.</summary>
	public static string GetInstanceClass(long instance)
	{
		Instance i = Model.FindInstance(instance);
		return i?.ClassName;
	}

	/// <summary>The #number of an instance in its file.</summary>
	public static long GetInstanceP21Id(long instance)
	{
		Instance i = Model.FindInstance(instance);
		return i == null ? 0 : i.Id;
	}

	/// <summary>
	/// An attribute's value: string (a string; an enumeration as ".T." with its dots), double,
	/// long (an integer), a handle as Instance reference (InstanceRef), a list of these, or null.
	/// </summary>
	public static object GetAttribute(long instance, string attributeName)
	{
		Instance i = Model.FindInstance(instance);
		if (i == null)
		{
			return null;
		}
		object value;
		i.Attributes.TryGetValue(attributeName, out value);
		return Value.Out(i.Model, value);
	}

	internal static string Ansi(sbyte* text)
	{
		return text == null ? null : Marshal.PtrToStringAnsi((IntPtr)text);
	}
}
