// Part of the stand-in IFC engine (see Module1.cs): models, instances and attribute values.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IfcEngine
{
	/// <summary>A reference to an instance, as GetAttribute hands it out.</summary>
	public struct InstanceRef
	{
		public long Handle;

		public InstanceRef(long handle)
		{
			Handle = handle;
		}
	}

	/// <summary>An enumeration value as written in a file, without its dots.</summary>
	internal sealed class EnumValue
	{
		public readonly string Text;

		public EnumValue(string text)
		{
			Text = text;
		}
	}

	internal sealed class Instance
	{
		public Model Model;
		public long Handle;
		public long Id;
		public string ClassName;
		/// <summary>Attribute values by name; a value is string, EnumValue, double, long, Instance, List&lt;object&gt; or null.</summary>
		public readonly Dictionary<string, object> Attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Attributes read from a file under a class the schema table does not know, by position.</summary>
		public List<object> Unnamed;
		public bool Deleted;
	}

	internal sealed class Model : IDisposable
	{
		private static readonly Dictionary<long, Model> models = new Dictionary<long, Model>();
		private static readonly Dictionary<long, Instance> instances = new Dictionary<long, Instance>();
		private static long nextModel = 1;
		private static long nextInstance = 1;

		public readonly string Schema;
		public long Format;
		public readonly List<Instance> Items = new List<Instance>();
		private readonly List<IntPtr> cells = new List<IntPtr>();
		private readonly Dictionary<long, List<object>> aggregates = new Dictionary<long, List<object>>();
		private long nextId = 1;
		private long handle;

		public Model(string schema)
		{
			Schema = schema;
		}

		public static string SchemaOf(string schemaFile)
		{
			// The schema file is never read. Only whether its name contains "2X3" picks IFC2X3,
			// and anything else, null included, gives IFC4. The IFC engine instead loads the
			// EXPRESS schema from the file it is given.
			return schemaFile != null && schemaFile.ToUpperInvariant().Contains("2X3") ? "IFC2X3" : "IFC4";
		}

		public static long Add(Model model)
		{
			lock (models)
			{
				model.handle = nextModel++;
				models[model.handle] = model;
				return model.handle;
			}
		}

		public static Model Get(long handle)
		{
			lock (models)
			{
				Model model;
				models.TryGetValue(handle, out model);
				return model;
			}
		}

		public static void Remove(long handle)
		{
			Model model = Get(handle);
			if (model != null)
			{
				lock (models)
				{
					models.Remove(handle);
					foreach (Instance i in model.Items)
					{
						instances.Remove(i.Handle);
					}
				}
				model.Dispose();
			}
		}

		public static Instance FindInstance(long handle)
		{
			lock (models)
			{
				Instance i;
				instances.TryGetValue(handle, out i);
				return i != null && !i.Deleted ? i : null;
			}
		}

		public static unsafe List<object> FindAggregate(long* cell)
		{
			if (cell == null)
			{
				return null;
			}
			lock (models)
			{
				foreach (Model model in models.Values)
				{
					List<object> list;
					if (model.aggregates.TryGetValue(*cell, out list))
					{
						return list;
					}
				}
			}
			return null;
		}

		public Instance Create(string className)
		{
			return Create(className, nextId);
		}

		public Instance Create(string className, long id)
		{
			Instance i = new Instance { Model = this, Id = id, ClassName = SchemaTable.Spelling(className) };
			nextId = System.Math.Max(nextId, id + 1);
			lock (models)
			{
				i.Handle = nextInstance++;
				instances[i.Handle] = i;
			}
			Items.Add(i);
			return i;
		}

		public void Delete(Instance instance)
		{
			instance.Deleted = true;
			Items.Remove(instance);
			foreach (Instance i in Items)
			{
				foreach (string key in new List<string>(i.Attributes.Keys))
				{
					object value = i.Attributes[key];
					if (value == instance)
					{
						i.Attributes[key] = null;
					}
					else if (value is List<object> list)
					{
						list.RemoveAll(v => v == instance);
					}
				}
			}
		}

		public long[] Extent(string className)
		{
			List<long> result = new List<long>();
			foreach (Instance i in Items)
			{
				if (className == null || SchemaTable.IsKindOf(i.ClassName, className))
				{
					if (className != null)
					{
						SchemaTable.Learn(i, className);
					}
					result.Add(i.Handle);
				}
			}
			return result.ToArray();
		}

		public unsafe long* AggregateCell(List<object> list)
		{
			long key = aggregates.Count + 1;
			aggregates[key] = list;
			IntPtr cell = Marshal.AllocHGlobal(sizeof(long));
			*(long*)cell.ToPointer() = key;
			cells.Add(cell);
			return (long*)cell.ToPointer();
		}

		public void Dispose()
		{
			foreach (IntPtr cell in cells)
			{
				Marshal.FreeHGlobal(cell);
			}
			cells.Clear();
			aggregates.Clear();
		}
	}

	internal static class Value
	{
		public static unsafe object From(long valueType, void* value)
		{
			switch (valueType)
			{
				case Module1.sdaiSTRING:
					return Module1.Ansi((sbyte*)value) ?? "";
				case Module1.sdaiENUM:
					return new EnumValue(Module1.Ansi((sbyte*)value) ?? "");
				case Module1.sdaiREAL:
					return *(double*)value;
				case Module1.sdaiINTEGER:
					return *(long*)value;
				default:
					return FromLong(valueType, (long)value);
			}
		}

		public static object FromLong(long valueType, long value)
		{
			if (valueType == Module1.sdaiINSTANCE)
			{
				return Model.FindInstance(value);
			}
			return value;
		}

		public static object Out(Model model, object value)
		{
			if (value is EnumValue e)
			{
				return "." + e.Text + ".";
			}
			if (value is Instance i)
			{
				return i.Deleted ? null : (object)new InstanceRef(i.Handle);
			}
			if (value is List<object> list)
			{
				List<object> result = new List<object>();
				foreach (object item in list)
				{
					result.Add(Out(model, item));
				}
				return result;
			}
			return value;
		}
	}
}
