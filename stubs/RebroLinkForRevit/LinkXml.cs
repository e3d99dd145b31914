// Stand-in for the CAD host's link library: the link file format. A RevitFile is written as plain XML,
// one element per public field, and read back into the same objects. Objects whose class differs from
// the field's declared type carry a "type" attribute; math shapes (points, point arrays, polyfaces) are
// written by their coordinates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using ValleLia.Math;
using RebroLinkForRevit.Documents;

namespace RebroLinkForRevit
{
	internal static class LinkXml
	{
		private const string RootName = "RebroLinkForRevit";

		public static void Save(string fileName, RevitFile file)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(fileName, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement(RootName);
				WriteMembers(writer, file);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		public static RevitFile Load(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			XmlElement root = document.DocumentElement;
			if (root == null || root.Name != RootName)
				return null;
			RevitFile file = new RevitFile();
			ReadMembers(root, file);
			return file;
		}

		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			return type.GetFields(BindingFlags.Public | BindingFlags.Instance);
		}

		private static void WriteMembers(XmlWriter writer, object value)
		{
			foreach (FieldInfo field in Fields(value.GetType()))
			{
				WriteValue(writer, field.Name, field.GetValue(value), field.FieldType);
			}
		}

		private static void WriteValue(XmlWriter writer, string name, object value, Type declared)
		{
			writer.WriteStartElement(name);
			if (value == null)
			{
				writer.WriteAttributeString("null", "1");
				writer.WriteEndElement();
				return;
			}
			Type type = value.GetType();
			if (type != declared && !declared.IsValueType)
				writer.WriteAttributeString("type", type.FullName + ", " + type.Assembly.GetName().Name);

			if (IsScalar(type))
			{
				writer.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (type == typeof(Point))
			{
				WritePoint(writer, (Point)value);
			}
			else if (type == typeof(PointArray))
			{
				foreach (Point point in (PointArray)value)
				{
					writer.WriteStartElement("P");
					WritePoint(writer, point);
					writer.WriteEndElement();
				}
			}
			else if (type == typeof(Polyface))
			{
				Polyface polyface = (Polyface)value;
				WriteValue(writer, "Point", polyface.Point, typeof(Point));
				WriteValue(writer, "Normal", polyface.Normal, typeof(Point));
				WriteValue(writer, "Vector", polyface.Vector, typeof(Point));
				foreach (Point2D point in polyface.Vertexs)
				{
					writer.WriteStartElement("V");
					writer.WriteAttributeString("X", point.X.ToString("R", CultureInfo.InvariantCulture));
					writer.WriteAttributeString("Y", point.Y.ToString("R", CultureInfo.InvariantCulture));
					writer.WriteEndElement();
				}
			}
			else if (value is IDictionary)
			{
				Type[] arguments = DictionaryTypes(type);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WriteStartElement("Item");
					WriteValue(writer, "Key", entry.Key, arguments[0]);
					WriteValue(writer, "Value", entry.Value, arguments[1]);
					writer.WriteEndElement();
				}
			}
			else if (value is IList)
			{
				Type itemType = ListItemType(type);
				foreach (object item in (IList)value)
				{
					WriteValue(writer, "Item", item, itemType);
				}
			}
			else
			{
				WriteMembers(writer, value);
			}
			writer.WriteEndElement();
		}

		private static void WritePoint(XmlWriter writer, Point point)
		{
			writer.WriteAttributeString("X", point.X.ToString("R", CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Y", point.Y.ToString("R", CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Z", point.Z.ToString("R", CultureInfo.InvariantCulture));
		}

		private static Point ReadPoint(XmlElement element)
		{
			Point point = new Point();
			point.X = double.Parse(element.GetAttribute("X"), CultureInfo.InvariantCulture);
			point.Y = double.Parse(element.GetAttribute("Y"), CultureInfo.InvariantCulture);
			point.Z = double.Parse(element.GetAttribute("Z"), CultureInfo.InvariantCulture);
			return point;
		}

		private static void ReadMembers(XmlElement element, object target)
		{
			Type type = target.GetType();
			foreach (XmlNode node in element.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
					continue;
				FieldInfo field = type.GetField(child.Name, BindingFlags.Public | BindingFlags.Instance);
				if (field == null)
					continue;
				field.SetValue(target, ReadValue(child, field.FieldType));
			}
		}

		private static object ReadValue(XmlElement element, Type declared)
		{
			if (element.GetAttribute("null") == "1")
				return null;
			Type type = declared;
			string typeName = element.GetAttribute("type");
			if (!string.IsNullOrEmpty(typeName))
			{
				// Only the link library's own classes stand in a link file.
				type = Type.GetType(typeName, true);
				if (type.Assembly != typeof(LinkXml).Assembly || !declared.IsAssignableFrom(type))
					throw new FormatException("Not a link file type: " + typeName);
			}

			if (type.IsEnum)
				return Enum.Parse(type, element.InnerText);
			if (IsScalar(type))
				return Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);
			if (type == typeof(Point))
				return ReadPoint(element);
			if (type == typeof(PointArray))
			{
				PointArray points = new PointArray();
				foreach (XmlNode node in element.ChildNodes)
				{
					if (node is XmlElement)
						points.Add(ReadPoint((XmlElement)node));
				}
				return points;
			}
			if (type == typeof(Polyface))
			{
				Polyface polyface = new Polyface();
				foreach (XmlNode node in element.ChildNodes)
				{
					XmlElement child = node as XmlElement;
					if (child == null)
						continue;
					if (child.Name == "Point")
						polyface.Point = ReadPoint(child);
					else if (child.Name == "Normal")
						polyface.Normal = ReadPoint(child);
					else if (child.Name == "Vector")
						polyface.Vector = ReadPoint(child);
					else if (child.Name == "V")
					{
						Point2D point = new Point2D();
						point.X = double.Parse(child.GetAttribute("X"), CultureInfo.InvariantCulture);
						point.Y = double.Parse(child.GetAttribute("Y"), CultureInfo.InvariantCulture);
						polyface.Vertexs.Add(point);
					}
				}
				return polyface;
			}

			object value = type.IsValueType ? Activator.CreateInstance(type)
				: Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[0], null);
			if (value is IDictionary)
			{
				IDictionary dictionary = (IDictionary)value;
				Type[] arguments = DictionaryTypes(type);
				foreach (XmlNode node in element.ChildNodes)
				{
					XmlElement item = node as XmlElement;
					if (item == null)
						continue;
					object key = ReadValue((XmlElement)item.SelectSingleNode("Key"), arguments[0]);
					object itemValue = ReadValue((XmlElement)item.SelectSingleNode("Value"), arguments[1]);
					dictionary[key] = itemValue;
				}
				return dictionary;
			}
			if (value is IList)
			{
				IList list = (IList)value;
				Type itemType = ListItemType(type);
				foreach (XmlNode node in element.ChildNodes)
				{
					if (node is XmlElement)
						list.Add(ReadValue((XmlElement)node, itemType));
				}
				return list;
			}
			ReadMembers(element, value);
			return value;
		}

		private static bool IsScalar(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
		}

		private static Type[] DictionaryTypes(Type type)
		{
			for (Type each = type; each != null; each = each.BaseType)
			{
				if (each.IsGenericType && each.GetGenericArguments().Length == 2)
					return each.GetGenericArguments();
			}
			return new Type[] { typeof(object), typeof(object) };
		}

		private static Type ListItemType(Type type)
		{
			for (Type each = type; each != null; each = each.BaseType)
			{
				if (each.IsGenericType && each.GetGenericArguments().Length == 1)
					return each.GetGenericArguments()[0];
			}
			return typeof(object);
		}
	}
}
