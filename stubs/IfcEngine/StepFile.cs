// Part of the stand-in IFC engine (see Module1.cs): a model written as and read from the text of
// an ISO 10303-21 file (HEADER and DATA sections, one "#id=CLASS(attributes);" a line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IfcEngine
{
	/// <summary>A value written with its type, as IFCLABEL('A') or IFCREAL(1.5).</summary>
	public sealed class TypedValue
	{
		public string TypeName;
		public object Value;

		public override string ToString()
		{
			return Value == null ? "" : Convert.ToString(Value, CultureInfo.InvariantCulture);
		}
	}

	internal static class StepFile
	{
		public static string Write(Model model, string fileName)
		{
			StringBuilder text = new StringBuilder();
			text.Append("ISO-10303-21;\nHEADER;\n");
			text.Append("FILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');\n");
			text.Append("FILE_NAME('").Append(Encode(fileName)).Append("','")
				.Append(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)).Append("',(''),(''),'','','');\n");
			text.Append("FILE_SCHEMA(('").Append(model.Schema).Append("'));\nENDSEC;\nDATA;\n");
			foreach (Instance instance in model.Items)
			{
				text.Append('#').Append(instance.Id).Append('=').Append(instance.ClassName.ToUpperInvariant()).Append('(');
				List<object> values = instance.Unnamed;
				if (values == null)
				{
					values = new List<object>();
					foreach (string name in SchemaTable.Attributes(instance.ClassName, model.Schema))
					{
						object value;
						instance.Attributes.TryGetValue(name, out value);
						values.Add(value);
					}
				}
				for (int i = 0; i < values.Count; i++)
				{
					if (i > 0)
					{
						text.Append(',');
					}
					WriteValue(text, values[i]);
				}
				text.Append(");\n");
			}
			text.Append("ENDSEC;\nEND-ISO-10303-21;\n");
			return text.ToString();
		}

		private static void WriteValue(StringBuilder text, object value)
		{
			if (value == null)
			{
				text.Append('$');
			}
			else if (value is Instance instance)
			{
				if (instance.Deleted)
				{
					text.Append('$');
				}
				else
				{
					text.Append('#').Append(instance.Id);
				}
			}
			else if (value is string s)
			{
				// the callers hand strings in already as STEP string bodies (quotes doubled,
				// other characters escaped), so they are written as they are
				text.Append('\'').Append(s).Append('\'');
			}
			else if (value is EnumValue e)
			{
				text.Append('.').Append(e.Text.Trim('.')).Append('.');
			}
			else if (value is double d)
			{
				string r = d.ToString("R", CultureInfo.InvariantCulture);
				if (r.IndexOf('.') < 0 && r.IndexOf('E') < 0)
				{
					r += ".";
				}
				text.Append(r);
			}
			else if (value is long l)
			{
				text.Append(l.ToString(CultureInfo.InvariantCulture));
			}
			else if (value is TypedValue t)
			{
				text.Append(t.TypeName.ToUpperInvariant()).Append('(');
				WriteValue(text, t.Value);
				text.Append(')');
			}
			else if (value is List<object> list)
			{
				text.Append('(');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
					{
						text.Append(',');
					}
					WriteValue(text, list[i]);
				}
				text.Append(')');
			}
			else
			{
				text.Append('$');
			}
		}

		/// <summary>Doubles apostrophes and writes characters beyond ASCII as \X2\hhhh\X0\.</summary>
		private static string Encode(string s)
		{
			StringBuilder text = new StringBuilder();
			int i = 0;
			while (i < s.Length)
			{
				if (s[i] > 126)
				{
					text.Append("\\X2\\");
					while (i < s.Length && s[i] > 126)
					{
						text.Append(((int)s[i]).ToString("X4"));
						i++;
					}
					text.Append("\\X0\\");
					continue;
				}
				text.Append(s[i] == '\'' ? "''" : s[i].ToString());
				i++;
			}
			return text.ToString();
		}

		private static string Decode(string s)
		{
			StringBuilder text = new StringBuilder();
			int i = 0;
			while (i < s.Length)
			{
				if (string.CompareOrdinal(s, i, "\\X2\\", 0, 4) == 0)
				{
					int end = s.IndexOf("\\X0\\", i + 4, StringComparison.Ordinal);
					if (end > 0)
					{
						for (int j = i + 4; j + 4 <= end; j += 4)
						{
							text.Append((char)int.Parse(s.Substring(j, 4), NumberStyles.HexNumber));
						}
						i = end + 4;
						continue;
					}
				}
				text.Append(s[i]);
				i++;
			}
			return text.ToString();
		}

		/// <summary>Reads the DATA section's instances into model, keeping their #numbers.</summary>
		public static void Read(Model model, string text)
		{
			int data = text.IndexOf("DATA;", StringComparison.Ordinal);
			int pos = data < 0 ? 0 : data + 5;
			Dictionary<long, Instance> byId = new Dictionary<long, Instance>();
			List<KeyValuePair<Instance, List<object>>> read = new List<KeyValuePair<Instance, List<object>>>();
			while (true)
			{
				int hash = text.IndexOf('#', pos);
				int endsec = text.IndexOf("ENDSEC;", pos, StringComparison.Ordinal);
				if (hash < 0 || (endsec >= 0 && endsec < hash))
				{
					break;
				}
				int eq = text.IndexOf('=', hash);
				int open = text.IndexOf('(', eq);
				long id = long.Parse(text.Substring(hash + 1, eq - hash - 1).Trim(), CultureInfo.InvariantCulture);
				string className = text.Substring(eq + 1, open - eq - 1).Trim();
				pos = open;
				List<object> values = (List<object>)ReadValue(text, ref pos);
				int semicolon = text.IndexOf(';', pos);
				pos = semicolon < 0 ? text.Length : semicolon + 1;
				Instance instance = model.Create(SchemaTable.Spelling(className), id);
				byId[id] = instance;
				read.Add(new KeyValuePair<Instance, List<object>>(instance, values));
			}
			foreach (KeyValuePair<Instance, List<object>> pair in read)
			{
				Instance instance = pair.Key;
				List<object> values = (List<object>)Resolve(pair.Value, byId);
				string[] names = SchemaTable.Attributes(instance.ClassName, model.Schema);
				for (int i = 0; i < values.Count && i < names.Length; i++)
				{
					instance.Attributes[names[i]] = values[i];
				}
				if (values.Count > names.Length)
				{
					instance.Unnamed = values;
				}
			}
		}

		private sealed class Reference
		{
			public long Id;
		}

		private static object Resolve(object value, Dictionary<long, Instance> byId)
		{
			if (value is Reference r)
			{
				Instance instance;
				byId.TryGetValue(r.Id, out instance);
				return instance;
			}
			if (value is List<object> list)
			{
				for (int i = 0; i < list.Count; i++)
				{
					list[i] = Resolve(list[i], byId);
				}
			}
			else if (value is TypedValue t)
			{
				t.Value = Resolve(t.Value, byId);
			}
			return value;
		}

		private static object ReadValue(string text, ref int pos)
		{
			while (char.IsWhiteSpace(text[pos]))
			{
				pos++;
			}
			char c = text[pos];
			if (c == '(')
			{
				List<object> list = new List<object>();
				pos++;
				while (true)
				{
					while (char.IsWhiteSpace(text[pos]))
					{
						pos++;
					}
					if (text[pos] == ')')
					{
						pos++;
						return list;
					}
					list.Add(ReadValue(text, ref pos));
					while (char.IsWhiteSpace(text[pos]))
					{
						pos++;
					}
					if (text[pos] == ',')
					{
						pos++;
					}
				}
			}
			if (c == '\'')
			{
				StringBuilder s = new StringBuilder();
				pos++;
				while (true)
				{
					if (text[pos] == '\'')
					{
						if (pos + 1 < text.Length && text[pos + 1] == '\'')
						{
							s.Append('\'');
							pos += 2;
							continue;
						}
						pos++;
						return Decode(s.ToString());
					}
					s.Append(text[pos]);
					pos++;
				}
			}
			if (c == '$' || c == '*')
			{
				pos++;
				return null;
			}
			if (c == '.')
			{
				int end = text.IndexOf('.', pos + 1);
				string word = text.Substring(pos + 1, end - pos - 1);
				pos = end + 1;
				return new EnumValue(word);
			}
			if (c == '#')
			{
				int start = ++pos;
				while (char.IsDigit(text[pos]))
				{
					pos++;
				}
				return new Reference { Id = long.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture) };
			}
			if (char.IsLetter(c))
			{
				int start = pos;
				while (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')
				{
					pos++;
				}
				string typeName = text.Substring(start, pos - start);
				List<object> inner = (List<object>)ReadValue(text, ref pos);
				return new TypedValue { TypeName = SchemaTable.Spelling(typeName), Value = inner.Count > 0 ? inner[0] : null };
			}
			int numberStart = pos;
			while (pos < text.Length && "+-0123456789.Ee".IndexOf(text[pos]) >= 0)
			{
				pos++;
			}
			string number = text.Substring(numberStart, pos - numberStart);
			if (number.IndexOf('.') >= 0 || number.IndexOfAny(new[] { 'E', 'e' }) >= 0)
			{
				return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return long.Parse(number, CultureInfo.InvariantCulture);
		}
	}
}
