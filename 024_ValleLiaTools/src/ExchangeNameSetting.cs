/*
 * Holds one naming record (name, popular name, parts name and a list of options) and moves it
 * between key/value settings, XML attributes, a binary stream and CSV rows. The type field decides
 * which extra data each form carries: Pipe and Joint also carry a drawing note, and only Joint
 * carries option names. The loaders and the CSV setters read type but never assign it, so it must
 * be set before Load, Read or SetCSV is called. For the binary form, the reader's type must also
 * match the writer's type. Options and option names are stored as comma-joined text and split back
 * with StringConvert.SplitCsvString.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	public class ExchangeNameSetting
	{
		public const string NullString = "[NullString]";
		private SettingType type;
		private string name;
		private string popularName;
		private string partsName;
		/// <summary>
		/// Option values in column order. Several readers guard against null here because the
		/// Options setter accepts null.
		/// </summary>
		private List<string> options;
		private string drawingNote;
		/// <summary>
		/// Used only for Joint. It stays null until the getter, Copy, a Joint load or SetJointCSV
		/// creates it.
		/// </summary>
		private List<string> namesOfOption;

		public ExchangeNameSetting()
		{
			// Only options is created here. The type None makes every loader read just the name,
			// popular name, parts name and options.
			this.options = new List<string>();
			this.type = SettingType.None;
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string PopularName
		{
			get
			{
				return this.popularName;
			}
			set
			{
				this.popularName = value;
			}
		}

		public string PartsName
		{
			get
			{
				return this.partsName;
			}
			set
			{
				this.partsName = value;
			}
		}

		public List<string> Options
		{
			get
			{
				// Created on demand so callers can add items without a null check.
				if (this.options == null)
				{
					this.options = new List<string>();
				}
				return this.options;
			}
			set
			{
				this.options = value;
			}
		}

		public string OptionsString
		{
			get
			{
				// Joins the options with bare commas and no quoting, so {"a","b"} gives "a,b" and
				// an empty or null list gives "".
				if ((this.options == null) || (this.options.Count <= 0))
				{
					return "";
				}
				string data = "";
				for (int index = 0; index < this.options.Count; index++)
				{
					if (index != 0)
					{
						data = data + ",";
					}
					data = data + this.options[index];
				}
				GC.KeepAlive(this);
				return data;
			}
			set
			{
				// A non-empty value replaces the list with a new one. An empty or null value
				// clears the existing list in place, so a list obtained earlier from Options is
				// emptied as well.
				if (!string.IsNullOrEmpty(value))
				{
					this.options = StringConvert.SplitCsvString(value);
				}
				else
				{
					if (this.options == null)
					{
						this.options = new List<string>();
					}
					this.options.Clear();
				}
				GC.KeepAlive(this);
			}
		}

		public SettingType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		public string DrawingNote
		{
			get
			{
				return this.drawingNote;
			}
			set
			{
				this.drawingNote = value;
			}
		}

		public List<string> NamesOfOption
		{
			get
			{
				if (this.namesOfOption == null)
				{
					this.namesOfOption = new List<string>();
				}
				return this.namesOfOption;
			}
			set
			{
				this.namesOfOption = value;
			}
		}

		public string NamesStringOfOption
		{
			get
			{
				// Returns "" both when the field is null and when the list is empty, since joining
				// zero items gives "".
				List<string> list = this.namesOfOption;
				if (list == null)
				{
					return "";
				}
				string names = string.Join(",", list.ToArray());
				GC.KeepAlive(this);
				return names;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.namesOfOption = StringConvert.SplitCsvString(value);
				}
				else
				{
					if (this.namesOfOption == null)
					{
						this.namesOfOption = new List<string>();
					}
					this.namesOfOption.Clear();
				}
				GC.KeepAlive(this);
			}
		}

		public ExchangeNameSetting Clone()
		{
			// Copies through Copy, so the clone gets its own option lists rather than sharing the
			// source's.
			ExchangeNameSetting settings = new ExchangeNameSetting();
			settings.Copy(this);
			return settings;
		}

		public void Copy(ExchangeNameSetting source)
		{
			this.name = source.name;
			this.popularName = source.popularName;
			this.partsName = source.partsName;
			// Type is copied first, so the checks below test the source's type.
			this.type = source.type;
			// Fresh lists keep later edits of either object from affecting the other.
			this.options = new List<string>();
			if ((source.options != null) && (source.options.Count > 0))
			{
				foreach (string str in source.options)
				{
					this.options.Add(str);
				}
			}
			SettingType type = this.type;
			// The drawing note is copied only for Pipe and Joint, and option names only for Joint.
			// For other types the target keeps whatever it held before in those fields.
			if ((type == SettingType.Pipe) || (type == SettingType.Joint))
			{
				this.drawingNote = source.drawingNote;
			}
			if (type == SettingType.Joint)
			{
				this.namesOfOption = new List<string>();
				List<string> namesOfOption = source.namesOfOption;
				if ((namesOfOption != null) && (namesOfOption.Count > 0))
				{
					foreach (string str2 in source.namesOfOption)
					{
						this.namesOfOption.Add(str2);
					}
				}
			}
			GC.KeepAlive(this);
		}

		public void Load(string @base, SettingsProvider settings)
		{
			string defaultValue = null;
			string str2 = null;
			string str3 = null;
			string str4 = null;
			string str5 = null;
			// Each key is the base plus a suffix; for example, base "Ex.Pipe" reads
			// "Ex.Pipe.Name". Save writes the same keys.
			string str9 = @base + ".Name";
			string name = "";
			settings.GetValue(str9, ref name);
			this.name = name;
			string str10 = @base + ".PopularName";
			defaultValue = "";
			settings.GetValue(str10, ref defaultValue);
			this.popularName = defaultValue;
			string str11 = @base + ".PartsName";
			str2 = "";
			settings.GetValue(str11, ref str2);
			this.partsName = str2;
			string str12 = @base + ".Options";
			str3 = "";
			settings.GetValue(str12, ref str3);
			string optionsString = str3;
			// An empty stored value leaves the current options unchanged. The XML and binary
			// loaders reset the list first instead.
			if (!string.IsNullOrEmpty(optionsString))
			{
				this.options = StringConvert.SplitCsvString(optionsString);
			}
			SettingType type = this.type;
			if ((type == SettingType.Pipe) || (type == SettingType.Joint))
			{
				string str13 = @base + ".DrawingNote";
				str4 = "";
				settings.GetValue(str13, ref str4);
				this.drawingNote = str4;
			}
			if (this.type == SettingType.Joint)
			{
				string str14 = @base + ".NamesOfOption";
				str5 = "";
				settings.GetValue(str14, ref str5);
				// Goes through the property setter, so an empty value clears the option names
				// instead of leaving them null.
				this.NamesStringOfOption = str5;
			}
			GC.KeepAlive(this);
		}

		public void Load(XmlElement xmlElement)
		{
			// XmlElement.GetAttribute returns "" for a missing attribute, so absent fields become
			// empty strings.
			this.name = xmlElement.GetAttribute("Name");
			this.popularName = xmlElement.GetAttribute("PopularName");
			this.partsName = xmlElement.GetAttribute("PartsName");
			this.options = new List<string>();
			string attribute = xmlElement.GetAttribute("Options");
			if (!string.IsNullOrEmpty(attribute))
			{
				this.options = StringConvert.SplitCsvString(attribute);
			}
			SettingType type = this.type;
			if ((type == SettingType.Pipe) || (type == SettingType.Joint))
			{
				this.drawingNote = xmlElement.GetAttribute("DrawingNote");
			}
			if (this.type == SettingType.Joint)
			{
				this.NamesStringOfOption = xmlElement.GetAttribute("NamesOfOption");
			}
			GC.KeepAlive(this);
		}

		public void Save(string @base, SettingsProvider settings)
		{
			string name = this.name;
			string str2 = @base + ".Name";
			settings.SetValue(str2, name);
			string popularName = this.popularName;
			string str4 = @base + ".PopularName";
			settings.SetValue(str4, popularName);
			string partsName = this.partsName;
			string str6 = @base + ".PartsName";
			settings.SetValue(str6, partsName);
			string data = "";
			if ((this.options != null) && (this.options.Count > 0))
			{
				for (int i = 0; i < this.options.Count; i++)
				{
					if (i != 0)
					{
						data = data + ",";
					}
					data = data + this.options[i];
				}
			}
			string str8 = @base + ".Options";
			// The Options key is written even when empty, which lets a later Load see "" for it.
			settings.SetValue(str8, data);
			SettingType type = this.type;
			if ((type == SettingType.Pipe) || (type == SettingType.Joint))
			{
				string drawingNote = this.drawingNote;
				string str10 = @base + ".DrawingNote";
				settings.SetValue(str10, drawingNote);
			}
			if (this.type == SettingType.Joint)
			{
				string namesOfOption = this.NamesStringOfOption;
				string str12 = @base + ".NamesOfOption";
				settings.SetValue(str12, namesOfOption);
			}
			GC.KeepAlive(this);
		}

		public void Save(XmlElement xmlElement)
		{
			xmlElement.SetAttribute("Name", this.name);
			xmlElement.SetAttribute("PopularName", this.popularName);
			xmlElement.SetAttribute("PartsName", this.partsName);
			// The Options attribute is left out when there are no options; Load then produces an
			// empty list.
			if ((this.options != null) && (this.options.Count > 0))
			{
				string data = "";
				for (int i = 0; i < this.options.Count; i++)
				{
					if (i != 0)
					{
						data = data + ",";
					}
					data = data + this.options[i];
				}
				xmlElement.SetAttribute("Options", data);
			}
			SettingType type = this.type;
			if ((type == SettingType.Pipe) || (type == SettingType.Joint))
			{
				xmlElement.SetAttribute("DrawingNote", this.drawingNote);
			}
			// The NamesOfOption attribute is written only when non-empty; a missing attribute
			// reads back as "" and clears the names.
			if ((this.type == SettingType.Joint) && !string.IsNullOrEmpty(this.NamesStringOfOption))
			{
				string name = "NamesOfOption";
				xmlElement.SetAttribute(name, this.NamesStringOfOption);
			}
			GC.KeepAlive(this);
		}

		public void Read(BinaryReader reader)
		{
			// Fields are read in the same order Write emits them: three names, options text, then
			// the drawing note for Pipe or Joint, then option names for Joint.
			this.name = reader.ReadString();
			this.popularName = reader.ReadString();
			this.partsName = reader.ReadString();
			this.options = new List<string>();
			string optionsString = reader.ReadString();
			if (!string.IsNullOrEmpty(optionsString))
			{
				this.options = StringConvert.SplitCsvString(optionsString);
			}
			SettingType type = this.type;
			if ((type == SettingType.Pipe) || (type == SettingType.Joint))
			{
				this.drawingNote = reader.ReadString();
			}
			if (this.type == SettingType.Joint)
			{
				this.NamesStringOfOption = reader.ReadString();
			}
			GC.KeepAlive(this);
		}

		public void Write(BinaryWriter writer)
		{
			// BinaryWriter.Write(string) throws on null, so the name, popular name, parts name
			// and, where written, the drawing note must be non-null.
			writer.Write(this.name);
			writer.Write(this.popularName);
			writer.Write(this.partsName);
			string data = "";
			if ((this.options != null) && (this.options.Count > 0))
			{
				for (int i = 0; i < this.options.Count; i++)
				{
					if (i != 0)
					{
						data = data + ",";
					}
					data = data + this.options[i];
				}
			}
			writer.Write(data);
			SettingType type = this.type;
			if ((type == SettingType.Pipe) || (type == SettingType.Joint))
			{
				writer.Write(this.drawingNote);
			}
			if (this.type == SettingType.Joint)
			{
				writer.Write(this.NamesStringOfOption);
			}
			GC.KeepAlive(this);
		}

		public string GetCSV(Dictionary<string, int> optCount)
		{
			string data;
			string drawingNote;
			SettingType type = this.type;
			// Column order depends on type. Pipe, SayaKan and Fireproof write name then parts.
			// Valve writes name, popular name, parts. Every other type writes popular name, name,
			// parts.
			if (((type == SettingType.Pipe) || (type == SettingType.SayaKan)) || (type == SettingType.Fireproof))
			{
				data = this.name + "," + this.partsName;
			}
			else if (type == SettingType.Valve)
			{
				data = this.name + "," + this.popularName + "," + this.partsName;
			}
			else
			{
				data = this.popularName + "," + this.name + "," + this.partsName;
			}
			if (this.type == SettingType.Joint)
			{
				// This getter call also guarantees the namesOfOption field is non-null before the
				// padding loop reads it directly.
				if (this.NamesOfOption.Count > 0)
				{
					data = data + "," + this.NamesStringOfOption;
				}
				if (this.options.Count > 0)
				{
					// Pads option names with empty cells up to optCount["namesOfOptions"] so every
					// Joint row's options start in the same column. The padding is added only when
					// options exist, and a missing key throws KeyNotFoundException.
					for (int count = this.namesOfOption.Count; count < optCount["namesOfOptions"]; count++)
					{
						data = data + ",";
					}
				}
			}
			foreach (string str3 in this.options)
			{
				data = data + "," + str3;
			}
			SettingType type2 = this.type;
			if ((type2 == SettingType.Pipe) || (type2 == SettingType.Joint))
			{
				// Example, Joint with popular P, name N, parts R, names {"x"}, options {"p"}, note
				// D, namesOfOptions 3 and optionCount 2: the row builds to "P,N,R,x,,,p,,D", with
				// the note always in the last cell.
				for (int count = this.options.Count; count < optCount["optionCount"]; count++)
				{
					data = data + ",";
				}
				drawingNote = this.drawingNote;
				data = data + "," + drawingNote;
			}
			GC.KeepAlive(this);
			return data;
		}

		/// <summary>
		/// The columns depend on type. Cells 0 and 1 are never read. Name and part columns start at
		/// index 2, and options follow from optionStart.
		/// </summary>
		public void SetCSV(string[] arr, bool isDrawingNote)
		{
			if (arr != null)
			{
				int optionStart;
				SettingType type = this.type;
				if (type == SettingType.Pipe)
				{
					if (arr.Length > 2)
					{
						this.name = TrimCSV(arr[2]);
					}
					if (arr.Length > 3)
					{
						this.partsName = TrimCSV(arr[3]);
					}
					if (isDrawingNote)
					{
						int length = arr.Length;
						// The last cell counts as a drawing note when the row has more than four
						// cells, matching the option loop below, which skips that cell whenever
						// isDrawingNote is set.
						if (length > 4)
						{
							this.drawingNote = TrimCSV(arr[length - 1]);
						}
					}
					optionStart = 4;
				}
				else if (type == SettingType.Valve)
				{
					if (arr.Length > 2)
					{
						this.name = TrimCSV(arr[2]);
					}
					if (arr.Length > 3)
					{
						this.popularName = TrimCSV(arr[3]);
					}
					if (arr.Length > 4)
					{
						this.partsName = TrimCSV(arr[4]);
					}
					optionStart = 5;
				}
				else if ((type == SettingType.SayaKan) || (type == SettingType.Fireproof))
				{
					if (arr.Length > 2)
					{
						this.name = TrimCSV(arr[2]);
					}
					if (arr.Length > 3)
					{
						this.partsName = TrimCSV(arr[3]);
					}
					optionStart = 4;
				}
				else
				{
					if (arr.Length > 2)
					{
						this.popularName = TrimCSV(arr[2]);
					}
					if (arr.Length > 3)
					{
						this.name = TrimCSV(arr[3]);
					}
					if (arr.Length > 4)
					{
						this.partsName = TrimCSV(arr[4]);
					}
					optionStart = 5;
				}
				// The options list is rebuilt on every call. Empty cells are skipped, so the
				// padding cells that GetCSV writes do not become options.
				if (this.options == null)
				{
					this.options = new List<string>();
				}
				this.options.Clear();
				for (int index = optionStart; index < arr.Length; index++)
				{
					string str = TrimCSV(arr[index]);
					if (!string.IsNullOrEmpty(str))
					{
						if (isDrawingNote)
						{
							SettingType type2 = this.type;
							// With isDrawingNote set, the final cell is kept out of options for
							// Pipe and Joint. Example, Pipe with {"a","b","N","R","o1","","D"}:
							// name N, parts R, note D, options {"o1"}.
							if (((type2 == SettingType.Pipe) || (type2 == SettingType.Joint)) && (index == (arr.Length - 1)))
							{
								continue;
							}
						}
						this.options.Add(str);
					}
				}
				GC.KeepAlive(this);
			}
		}

		public void SetCSV(string[] arr)
		{
			this.SetCSV(arr, false);
		}

		/// <summary>
		/// Each entry in nameOfOptionList and partsNameOfOptionList is a 1-based slot number. Cells
		/// from index 5 fill the name slots in list order first, then the parts slots; extra cells
		/// are ignored. A slot number above its maximum makes the list indexer throw.
		/// </summary>
		public void SetJointCSV(int maxNameOfOption, List<int> nameOfOptionList, int maxPartsNameOfOption, List<int> partsNameOfOptionList, string[] arr)
		{
			int cell;
			if (this.type != SettingType.Joint)
			{
				this.SetCSV(arr, false);
			}
			else
			{
				if (this.namesOfOption == null)
				{
					this.namesOfOption = new List<string>();
				}
				if (this.options == null)
				{
					this.options = new List<string>();
				}
				// With no slot lists, the row is read as a plain Joint row, and the option names
				// are left as they were.
				if ((nameOfOptionList.Count == 0) && (partsNameOfOptionList.Count == 0))
				{
					this.SetCSV(arr, false);
				}
				else
				{
					if (arr.Length > 2)
					{
						this.popularName = TrimCSV(arr[2]);
					}
					if (arr.Length > 3)
					{
						this.name = TrimCSV(arr[3]);
					}
					if (arr.Length > 4)
					{
						this.partsName = TrimCSV(arr[4]);
					}
					this.namesOfOption.Clear();
					// Pre-fills every slot with "" so the indexed assignments below have a target
					// and unfilled slots stay empty.
					if (0 < maxNameOfOption)
					{
						int remaining = maxNameOfOption;
						do
						{
							this.namesOfOption.Add("");
							remaining--;
						}
						while (remaining > 0);
					}
					this.options.Clear();
					if (0 < maxPartsNameOfOption)
					{
						int remaining = maxPartsNameOfOption;
						do
						{
							this.options.Add("");
							remaining--;
						}
						while (remaining > 0);
					}
					int nameSlotsLeft = nameOfOptionList.Count;
					int partsSlotsLeft = partsNameOfOptionList.Count;
					int index = 0;
					int partsIndex = 0;
					cell = 5;
					// Example, maxName 3 with nameList {1,3}, maxParts 2 with partsList {2}, and
					// cells "x","y","p": names become {"x","","y"} and options {"","p"}.
					if (cell < arr.Length)
					{
						do
						{
							string data = TrimCSV(arr[cell]);
							if (nameSlotsLeft > 0)
							{
								int slot = nameOfOptionList[index] - 1;
								this.namesOfOption[slot] = data;
								index++;
								nameSlotsLeft--;
							}
							else if (partsSlotsLeft > 0)
							{
								int slot = partsNameOfOptionList[partsIndex] - 1;
								this.options[slot] = data;
								partsIndex++;
								partsSlotsLeft--;
							}
							cell++;
						}
						while (cell < arr.Length);
					}
					// Walks back from the last slot to the last non-empty one. Example: max 4 with
					// slots {"a","","b",""} leaves lastName at 2, and one entry is removed.
					int lastName = maxNameOfOption - 1;
					if (lastName >= 0)
					{
						while (string.IsNullOrEmpty(this.namesOfOption[lastName]))
						{
							if (--lastName < 0)
							{
								break;
							}
						}
					}
					// If every slot is empty, lastName ends at -1 and all maxNameOfOption entries
					// are removed.
					int count = maxNameOfOption - lastName - 1;
					if (count > 0)
					{
						this.namesOfOption.RemoveRange(lastName + 1, count);
					}
					// Uses the same trailing-empty trim as the names, applied to the parts slots.
					int lastPartsName = maxPartsNameOfOption - 1;
					if (lastPartsName >= 0)
					{
						while (string.IsNullOrEmpty(this.options[lastPartsName]))
						{
							if (--lastPartsName < 0)
							{
								break;
							}
						}
					}
					int partsRemoveCount = maxPartsNameOfOption - lastPartsName - 1;
					if (partsRemoveCount > 0)
					{
						this.options.RemoveRange(lastPartsName + 1, partsRemoveCount);
					}
					GC.KeepAlive(this);
				}
			}
		}

		public static string TrimCSV(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return "";
			}
			// Trims whitespace first and then double quotes from both ends. For example, ` "abc" `
			// becomes `abc`, but `" a "` becomes ` a ` because the spaces inside the quotes
			// remain.
			return data.Trim().Trim(new char[] { '"' });
		}

		/// <summary>
		/// Only Pipe and Joint carry a drawing note, and only Joint carries option names. None,
		/// CeilingCap and UBpenet use the popular-name-first CSV layout.
		/// </summary>
		public enum SettingType
		{
			None,
			Pipe,
			Joint,
			Valve,
			SayaKan,
			CeilingCap,
			Fireproof,
			UBpenet
		}
	}
}
