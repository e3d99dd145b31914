using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The index file (.idx) of a STEM equipment library folder: a comma separated text whose first
	/// line holds the titles (STEM item IDs) and each further line one part (see StemParts).
	/// </summary>
	public class StemIndex
	{
		private List<List<string>> rows = new List<List<string>>();

		/// <summary>The index file.</summary>
		public string Path { get; private set; }

		public List<string> Titles { get; private set; } = new List<string>();

		/// <summary>The number of parts.</summary>
		public int DataCount
		{
			get { return rows.Count; }
		}

		/// <summary>The values of the part's row.</summary>
		public List<string> this[int index]
		{
			get { return rows[index]; }
		}

		/// <summary>Reads the index file; false when it can't be read or holds no title line.</summary>
		public bool Load(string fileName)
		{
			Path = fileName;
			Titles = new List<string>();
			rows = new List<List<string>>();
			string[] lines;
			try
			{
				lines = File.ReadAllLines(fileName, GetEncoding());
			}
			catch (Exception)
			{
				return false;
			}
			if (lines.Length == 0)
			{
				return false;
			}
			Titles = new List<string>(lines[0].Split(','));
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Length > 0)
				{
					rows.Add(new List<string>(lines[i].Split(',')));
				}
			}
			return true;
		}

		/// <summary>Reads the first index file (*.idx) of the folder.</summary>
		public bool LoadFromFolder(string folder)
		{
			if (!Directory.Exists(folder))
			{
				return false;
			}
			string[] files = Directory.GetFiles(folder, "*.idx");
			return files.Length > 0 && Load(files[0]);
		}

		/// <summary>The index files are Japanese text (Shift_JIS) where the runtime has that code page.</summary>
		private static Encoding GetEncoding()
		{
			try
			{
				return Encoding.GetEncoding(932);
			}
			catch (Exception)
			{
				return Encoding.Default;
			}
		}

		/// <summary>The part of the row, or null past the last row.</summary>
		public StemParts GetStemParts(int index)
		{
			if (index < 0 || index >= rows.Count)
			{
				return null;
			}
			return new StemParts(Path, index, Titles, rows[index]);
		}

		/// <summary>The category codes of the parts, each once, in order.</summary>
		public bool GetCgryList(ref List<string> list)
		{
			list = new List<string>();
			for (int i = 0; i < rows.Count; i++)
			{
				string code = GetStemParts(i).CgryCode;
				if (!string.IsNullOrEmpty(code) && !list.Contains(code))
				{
					list.Add(code);
				}
			}
			return list.Count > 0;
		}

		/// <summary>The two names and the row numbers of the parts of the category; false when it has none.</summary>
		public bool GetPartsNameList(string cgryCode, ref List<string> names1, ref List<string> names2, ref List<int> indexNos)
		{
			names1 = new List<string>();
			names2 = new List<string>();
			indexNos = new List<int>();
			for (int i = 0; i < rows.Count; i++)
			{
				StemParts parts = GetStemParts(i);
				if (parts.CgryCode == cgryCode)
				{
					names1.Add(parts.Name1);
					names2.Add(parts.Name2);
					indexNos.Add(i);
				}
			}
			return indexNos.Count > 0;
		}

		/// <summary>A copy holding only the given rows (in their order), with the same file and titles.</summary>
		public StemIndex CloneforIndexs(List<int> indexes)
		{
			StemIndex index = new StemIndex();
			index.Path = Path;
			index.Titles = new List<string>(Titles);
			foreach (int i in indexes)
			{
				if (0 <= i && i < rows.Count)
				{
					index.rows.Add(new List<string>(rows[i]));
				}
			}
			return index;
		}
	}
}
