using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringConvert = ValleLia.Math.StringConvert;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// One part of a STEM equipment library: one data row of the library's index file (.idx), with
	/// the index's title row. A title is a STEM item ID ("info&amp;ext&amp;ext@unit", see
	/// StemTable.DivideInfo); the fixed columns are CGRYCODE, MAKERCODE, NAME1, NAME2 and the
	/// Rebro_ columns. The drawings of the part are the DXF files named in its row, beside the index.
	/// </summary>
	public class StemParts
	{
		private readonly List<string> titles;

		private readonly List<string> values;

		public StemParts(string path, int indexNo, List<string> titles, List<string> values)
		{
			Path = path;
			IndexNo = indexNo;
			this.titles = titles ?? new List<string>();
			this.values = values ?? new List<string>();
		}

		/// <summary>The index file the part was read from.</summary>
		public string Path { get; private set; }

		/// <summary>The part's row number in the index file.</summary>
		public int IndexNo { get; private set; }

		/// <summary>The folder of the index file, ending with a separator: the DXF names are relative to it.</summary>
		public string BasePath
		{
			get { return System.IO.Path.GetDirectoryName(Path) + "\\"; }
		}

		public int Count
		{
			get { return titles.Count; }
		}

		/// <summary>The value of the i-th column ("" where the row is short).</summary>
		public string this[int index]
		{
			get { return index < values.Count ? values[index] : ""; }
		}

		/// <summary>The title (item ID) of the i-th column.</summary>
		public string get_Title(int index)
		{
			return titles[index];
		}

		/// <summary>The value of the column with the title, or "".</summary>
		public string GetValue(string title)
		{
			int index = titles.IndexOf(title);
			return index < 0 ? "" : this[index];
		}

		public string TitleCSV
		{
			get { return string.Join(",", titles); }
		}

		public string DataCSV
		{
			get { return string.Join(",", values); }
		}

		/// <summary>The row has another number of values than the index has titles.</summary>
		public bool IsIncorrectDataCount()
		{
			return titles.Count != values.Count;
		}

		public string CgryCode { get { return GetValue("CGRYCODE"); } }

		public string MakerCode { get { return GetValue("MAKERCODE"); } }

		public string Name1 { get { return GetValue("NAME1"); } }

		public string Name2 { get { return GetValue("NAME2"); } }

		/// <summary>The name the part is registered under: its two names.</summary>
		public string PartsName
		{
			get { return string.IsNullOrEmpty(Name2) ? Name1 : Name1 + " " + Name2; }
		}

		public string Rebro_AggregateGroupKey { get { return GetValue("Rebro_AggregateGroupKey"); } }

		public string Rebro_AggregateGroup1 { get { return GetValue("Rebro_AggregateGroup1"); } }

		public string Rebro_AggregateGroup2 { get { return GetValue("Rebro_AggregateGroup2"); } }

		public string Rebro_AggregateGroup3 { get { return GetValue("Rebro_AggregateGroup3"); } }

		public string Rebro_TreeFolderName { get { return GetValue("Rebro_TreeFolderName"); } }

		public string Rebro_TreePath { get { return GetValue("Rebro_TreePath"); } }

		/// <summary>The STEM items holding the drawing files, in the order of the views: top, front, back, left, right, bottom, 3D.</summary>
		private static readonly string[] DrawingItemNames =
		{
			"上面図データ", "正面図データ", "背面図データ", "左側面図データ", "右側面図データ", "下面図データ", "3Dデータ",
		};

		/// <summary>
		/// The drawing files of the part by view (top, front, back, left, right, bottom, 3D; null
		/// where the part has none), relative to BasePath. A column is known as a view's drawing
		/// by its item's name in the STEM table.
		/// </summary>
		public string[] GetDxfFiles()
		{
			string[] files = new string[DrawingItemNames.Length];
			StemTable table = ValleLia.Application.StemTable;
			for (int i = 0; i < Count; i++)
			{
				if (string.IsNullOrEmpty(this[i]) || table == null)
				{
					continue;
				}
				string info = null;
				string unit = null;
				string[] exts = null;
				StemTable.DivideInfo(titles[i], ref info, ref unit, ref exts);
				StemInfoData data;
				try
				{
					data = table.GetInfo(info);
				}
				catch (NullReferenceException)
				{
					// The table's masters are not loaded: no column is known as a drawing.
					return files;
				}
				int view = data == null ? -1 : Array.IndexOf(DrawingItemNames, data.Name);
				if (view >= 0)
				{
					files[view] = this[i];
				}
			}
			return files;
		}

		/// <summary>The electric values (power consumption, phase, voltage, ...) by their item IDs.</summary>
		public Dictionary<string, string> GetElectricAttributes()
		{
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			for (int i = 0; i < Count; i++)
			{
				if (!string.IsNullOrEmpty(this[i]) && StemLinkProperties.Parse(titles[i]) != StemLinkProperties.PropertyLinkStemCode.None)
				{
					attributes[titles[i]] = this[i];
				}
			}
			return attributes;
		}

		/// <summary>
		/// The ports of the part, from the columns the table knows as port items. The port's item
		/// is the info part of the title; its extensions give the field (X, Y, Z for the location,
		/// VX, VY, VZ for the direction, W, H, P for the size), IN or OUT for the flow, S or R for
		/// supply or return, and a number for the sequence.
		/// </summary>
		public StemConnects GetStemConnects(StemTable table)
		{
			StemConnects connects = new StemConnects();
			for (int i = 0; i < Count; i++)
			{
				if (string.IsNullOrEmpty(this[i]) || table == null || !table.IsConnectInfo(titles[i]))
				{
					continue;
				}
				string info = null;
				string unit = null;
				string[] exts = null;
				StemTable.DivideInfo(titles[i], ref info, ref unit, ref exts);
				string field = "";
				PartsChainedItem.FlowDirections flow = PartsChainedItem.FlowDirections.None;
				StemConnectPurpose.PurposeFlowDirection purposeFlow = StemConnectPurpose.PurposeFlowDirection.None;
				uint sequence = 0;
				foreach (string ext in exts ?? new string[0])
				{
					uint number;
					if (ext == "IN")
					{
						flow = PartsChainedItem.FlowDirections.In;
					}
					else if (ext == "OUT")
					{
						flow = PartsChainedItem.FlowDirections.Out;
					}
					else if (ext == "S" || ext == "R")
					{
						purposeFlow = ext == "S" ? StemConnectPurpose.PurposeFlowDirection.S : StemConnectPurpose.PurposeFlowDirection.R;
					}
					else if (uint.TryParse(ext, out number))
					{
						sequence = number;
					}
					else
					{
						field = ext;
					}
				}
				StemConnect connect = connects.GetOrAdd(info, flow, sequence);
				connect.PurposeFlow = purposeFlow;
				double value = StringConvert.ToDouble(this[i]);
				Point loc = connect.Loc;
				Point vector = connect.Vector;
				switch (field)
				{
				case "X": loc.X = value; connect.LocSet = true; break;
				case "Y": loc.Y = value; connect.LocSet = true; break;
				case "Z": loc.Z = value; connect.LocSet = true; break;
				case "VX": vector.X = value; break;
				case "VY": vector.Y = value; break;
				case "VZ": vector.Z = value; break;
				case "W": connect.Size_W = value; break;
				case "H": connect.Size_H = value; break;
				case "P": connect.Size_P = value; break;
				}
				connect.Loc = loc;
				connect.Vector = vector;
			}
			return connects;
		}
	}
}
