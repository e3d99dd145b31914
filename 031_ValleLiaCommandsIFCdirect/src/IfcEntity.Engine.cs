using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using InstanceRef = IfcEngine.InstanceRef;
using TypedValue = IfcEngine.TypedValue;

namespace ValleLia.Commands.IFCdirect
{
	/// <summary>
	/// The attribute reads and writes of an instance through the IFC engine (Module1).
	/// </summary>
	public partial class IfcEntity
	{
		/// <summary>
		/// Takes the class, the #number (as text, the key of the import's dictionaries) and the
		/// GlobalId of the instance from the engine.
		/// </summary>
		private void InitializeInstance()
		{
			entityClass = global::Module1.GetInstanceClass(hEntity) ?? "";
			long id = global::Module1.GetInstanceP21Id(hEntity);
			p21id = id > 0 ? id.ToString(CultureInfo.InvariantCulture) : "";
			guid = global::Module1.GetAttribute(hEntity, "GlobalId") as string ?? "";
		}

		private IfcEntity Wrap(long handle)
		{
			if (importSettings != null || exportSettings == null)
			{
				return new IfcEntity(hModel, handle, "", importSettings);
			}
			return new IfcEntity(hModel, handle, exportSettings);
		}

		private static string ValueText(object value)
		{
			TypedValue typed = value as TypedValue;
			if (typed != null)
			{
				value = typed.Value;
			}
			if (value == null || value is InstanceRef || value is List<object>)
			{
				return "";
			}
			if (value is double)
			{
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>A string or enumeration (".T.") attribute, with the export's placeholder tokens undone; "" when unset.</summary>
		public string GetString(string key)
		{
			string result = ReplaceString(ValueText(global::Module1.GetAttribute(hEntity, key)));
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The members of a list attribute as text.</summary>
		public string[] GetStrings(string key)
		{
			List<string> result = new List<string>();
			List<object> list = global::Module1.GetAttribute(hEntity, key) as List<object>;
			if (list != null)
			{
				foreach (object value in list)
				{
					result.Add(ReplaceString(ValueText(value)));
				}
			}
			GC.KeepAlive(this);
			return result.ToArray();
		}

		/// <summary>A number attribute; 0 when unset or not a number.</summary>
		public double GetDouble(string key)
		{
			object value = global::Module1.GetAttribute(hEntity, key);
			TypedValue typed = value as TypedValue;
			if (typed != null)
			{
				value = typed.Value;
			}
			double result = 0.0;
			if (value is double)
			{
				result = (double)value;
			}
			else if (value is long)
			{
				result = (long)value;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The instance an attribute refers to; null when it refers to none.</summary>
		public IfcEntity GetEntity(string key)
		{
			object value = global::Module1.GetAttribute(hEntity, key);
			IfcEntity result = value is InstanceRef ? Wrap(((InstanceRef)value).Handle) : null;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The instances a list attribute refers to, in order.</summary>
		public IfcEntities GetEntities(string key)
		{
			IfcEntities result = new IfcEntities();
			List<object> list = global::Module1.GetAttribute(hEntity, key) as List<object>;
			if (list != null)
			{
				foreach (object value in list)
				{
					if (value is InstanceRef)
					{
						result.Add(Wrap(((InstanceRef)value).Handle));
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The point of an IfcCartesianPoint (Coordinates) or IfcDirection (DirectionRatios); a missing Z is 0.</summary>
		private Point GetPoint()
		{
			object value = global::Module1.GetAttribute(hEntity, entityClass == "IfcDirection" ? "DirectionRatios" : "Coordinates");
			Point result = new Point(0, 0, 0);
			List<object> list = value as List<object>;
			if (list != null)
			{
				double[] xyz = new double[3];
				for (int i = 0; i < list.Count && i < 3; i++)
				{
					xyz[i] = list[i] is double ? (double)list[i] : list[i] is long ? (long)list[i] : 0.0;
				}
				result = new Point(xyz[0], xyz[1], xyz[2]);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>An IfcCartesianPoint's point in millimetres.</summary>
		internal Point GetLocationPoint()
		{
			return GetLocation();
		}

		/// <summary>An IfcDirection as a unit vector.</summary>
		internal Point GetDirectionPoint()
		{
			return GetDirection();
		}

		/// <summary>
		/// The points of an IfcIndexedPolyCurve in length units: its point list (CoordList) in the
		/// order of its segments' indices, or in list order when it has no segments.
		/// </summary>
		private PointArray GetIndexedPolyCurvePoints()
		{
			PointArray pointArray = new PointArray();
			IfcEntity points = GetEntity("Points");
			if (points == null)
			{
				return pointArray;
			}
			List<Point> coords = new List<Point>();
			List<object> coordList = global::Module1.GetAttribute(points.hEntity, "CoordList") as List<object>;
			if (coordList != null)
			{
				foreach (object item in coordList)
				{
					List<object> xyz = item as List<object>;
					if (xyz == null)
					{
						continue;
					}
					double[] v = new double[3];
					for (int i = 0; i < xyz.Count && i < 3; i++)
					{
						v[i] = xyz[i] is double ? (double)xyz[i] : xyz[i] is long ? (long)xyz[i] : 0.0;
					}
					coords.Add(new Point(v[0], v[1], v[2]) * importSettings.UnitConvertLength);
				}
			}
			List<object> segments = global::Module1.GetAttribute(hEntity, "Segments") as List<object>;
			if (segments == null || segments.Count == 0)
			{
				foreach (Point point in coords)
				{
					pointArray.Add(point);
				}
				return pointArray;
			}
			foreach (object segment in segments)
			{
				TypedValue typed = segment as TypedValue;
				List<object> indices = (typed != null ? typed.Value : segment) as List<object>;
				if (indices == null)
				{
					continue;
				}
				for (int i = 0; i < indices.Count; i++)
				{
					int index = indices[i] is long ? (int)(long)indices[i] : 0;
					// a segment starts where the one before it ended
					if (index >= 1 && index <= coords.Count && !(i == 0 && pointArray.Count > 0))
					{
						pointArray.Add(coords[index - 1]);
					}
				}
			}
			GC.KeepAlive(this);
			return pointArray;
		}

		public unsafe void AddDouble(string key, double value)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			global::Module1.sdaiPutAttrBN(hEntity, (sbyte*)intPtr.ToPointer(), global::Module1.sdaiREAL, &value);
			Marshal.FreeHGlobal(intPtr);
			GC.KeepAlive(this);
		}

		public unsafe void AddInteger(string key, long value)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			global::Module1.sdaiPutAttrBN(hEntity, (sbyte*)intPtr.ToPointer(), global::Module1.sdaiINTEGER, &value);
			Marshal.FreeHGlobal(intPtr);
			GC.KeepAlive(this);
		}

		/// <summary>Writes a list of numbers, as a point's Coordinates.</summary>
		public unsafe void AddDoubleArr(string key, params double[] values)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			long* ptr = global::Module1.sdaiCreateAggrBN(hEntity, (sbyte*)intPtr.ToPointer());
			Marshal.FreeHGlobal(intPtr);
			for (int i = 0; i < values.Length; i++)
			{
				double value = values[i];
				global::Module1.sdaiAppend(ptr, global::Module1.sdaiREAL, &value);
			}
			GC.KeepAlive(this);
		}

		/// <summary>Writes a value with its IFC type, as a property's NominalValue IFCLABEL('...').</summary>
		public void AddTypedValue(string key, string typeName, object value)
		{
			if (value is string)
			{
				value = StringConvert(exportSettings != null && exportSettings.StringTypeSJis, (string)value);
			}
			global::Module1.PutTypedAttribute(hEntity, key, typeName, value);
			GC.KeepAlive(this);
		}

		/// <summary>Writes a list of typed values, as a property's ListValues.</summary>
		public void AddTypedValues(string key, string typeName, params string[] values)
		{
			List<object> list = new List<object>();
			foreach (string value in values)
			{
				list.Add(StringConvert(exportSettings != null && exportSettings.StringTypeSJis, value));
			}
			global::Module1.PutTypedAttribute(hEntity, key, typeName, list);
			GC.KeepAlive(this);
		}
	}
}
