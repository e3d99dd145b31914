/*
 * Keeps a list of placement records and loads it from a Shift-JIS CSV file. The private Load reads
 * every line, header included, after checking that each header cell is one of the titles from
 * GetCsvTitles. SetInfos then maps header text to column indexes with GetDictionaryTitles and
 * builds one record per following row through PartsArrangementInfo.SetInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ValleLia.Tools
{
	public class PartsArrangementInfos : System.Collections.IEnumerable
	{
		public PartsArrangementInfos()
		{
			this.infos = new List<PartsArrangementInfo>();
		}

		public Int32 Count { get { return this.infos.Count; } }
		/// <summary>
		/// Returns null instead of throwing when the index is out of range.
		/// </summary>
		public PartsArrangementInfo this[int i]
		{
			get
			{
				if (i < 0 || i >= this.infos.Count)
					return null;
				return this.infos[i];
			}
		}

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return this.infos.GetEnumerator();
		}

		/// <summary>
		/// ngTitle starts true, so a missing file also reports a bad title; it is cleared only once
		/// reading begins. Any exception returns false, leaving whatever lines were already added
		/// in readLineDatas.
		/// </summary>
		private bool Load(string filename, List<string> readLineDatas, ref bool ngTitle)
		{
			ngTitle = true;                                                 // タイトル行が正常か判定
			if (System.IO.File.Exists(filename) == false)
				return false;
			try
			{
				ngTitle = false;
				// Opened with ReadWrite sharing, so a file that another program still has open for
				// writing can be read.
				System.IO.FileStream fstrm = (new System.IO.FileInfo(filename)).Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				System.Text.Encoding ENCODING = System.Text.Encoding.GetEncoding("shift_jis");
				var reader = new System.IO.StreamReader(fstrm, ENCODING);
				var line = reader.ReadLine();                               // 一行目を読み取り
				var titleKeys = GetCsvTitles();                             // タイトル行を取得
				var rows = ValleLia.Math.StringConvert.SplitCsvString(line).ToArray();    // 行を分割し列に分ける
				if (rows != null && rows.Length > 0)
				{
					// A header cell equal to none of the titles sets ngTitle and nulls the line,
					// so no lines are collected and false is returned; the match is exact,
					// including case.
					for (int i = 0; i < rows.Length && !ngTitle; i++)       // １行目は必ずヘッダー　ヘッダー列数含めたループ
					{
						bool isHeader = true;                               // 列がどのタイトルとも一致しなければtrue
						for (int j = 0; j < titleKeys.Length; j++)          // １部材分のヘッダー値
						{                                                   // ヘッダーが一列でもNGならループから抜ける。（NGが続く場合、処理が重くなるので）
							if (isHeader)
								isHeader = titleKeys[j] == rows[i] ? false : isHeader;
						}
						if (isHeader)                                       // 列がどのタイトルとも一致しない場合
						{
							ngTitle = true;                                 // タイトル(ヘッダー)行がNGと判定
							line = null;                                    // 処理中断のためnullにする
						}
					}
				} // if (rows.Length > 0)

				while (line != null)
				{
					// The header line is the first entry added, which SetInfos relies on to build
					// the column map.
					readLineDatas.Add(line);
					line = reader.ReadLine();
				} // while
				reader.Close();

				if (ngTitle)
				{
					return false;
				}
			}
			catch (System.Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// On success the current list is replaced by the file's rows; on failure it is left as it
		/// was.
		/// </summary>
		public bool Load(string filename, ref bool ngTitle)
		{
			var datas = new List<string>();
			if (Load(filename, datas, ref ngTitle))
			{
				SetInfos(datas);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Clears the list first; with no lines nothing is added. Rows that split into no cells are
		/// skipped, so the list can be shorter than the data lines.
		/// </summary>
		public void SetInfos(List<string> readLineDatas)
		{
			this.infos.Clear();

			var titleKeys = GetCsvTitles();                             // タイトル行を取得
			var dicTitles = GetDictionaryTitles(readLineDatas);
			if (dicTitles != null)
			{
				for (int i = 1; i < readLineDatas.Count; i++)          // １行目はヘッダーのため、２行目以降を取得
				{
					var info = new PartsArrangementInfo();
					var rows = ValleLia.Math.StringConvert.SplitCsvString(readLineDatas[i]).ToArray();    // 行を分割し列に分ける
					if (rows != null && rows.Length > 0)
					{
						info.SetInfo(rows, dicTitles, titleKeys);
						this.infos.Add(info);
					}
				}
			}
		}
		public void Add(PartsArrangementInfo info)
		{
			this.infos.Add(info);
		}

		public static string[] GetCsvTitles()
		{
			return new string[]
			{
				"部材",
				"レイヤー",
				"基準フロア",
				"機器番号",
				"名称",
				"型番",
				"部屋名",
				"台数",
				"配置高さ",
				"Point(X)",
				"Point(Y)",
				"Point(Z)",
				"Normal(X)",
				"Normal(Y)",
				"Normal(Z)",
				"Vector(X)",
				"Vector(Y)",
				"Vector(Z)",
				"Size(X)",
				"Size(Y)",
				"Size(Z)",
			};
		}

		/// <summary>
		/// A fixed six-column title in its own order, not built from GetCsvTitles.
		/// </summary>
		public string GetExcelTitle()
		{
			var comma = ",";
			var sTitle = "機器番号";
			var sCount = "台数";
			var sFlr = "基準フロア";
			var sRoom = "部屋名";
			var sParts = "部材";
			var sHeight = "配置高さ";
			return sTitle
				+ comma + sCount
				+ comma + sFlr
				+ comma + sRoom
				+ comma + sParts
				+ comma + sHeight;
		}

		/// <summary>
		/// Maps each header text to its column index, and a repeated title keeps its first column:
		/// A,B,A gives A to 0 and B to 1. Returns null when the split yields no cells.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, int> GetDictionaryTitles(string readLineData)
		{
			var rows = ValleLia.Math.StringConvert.SplitCsvString(readLineData).ToArray();    // 行を分割し列に分ける
			if (rows != null && rows.Length > 0)
			{
				var dic = new System.Collections.Generic.Dictionary<string, int>();
				for (int i = 0; i < rows.Length; i++)		// １行目は必ずヘッダー　ヘッダー列のループ
				{
					if (!dic.ContainsKey(rows[i]))
						dic.Add(rows[i], i);
				} // for
				return dic;
			}
			return null;
		}
		private static System.Collections.Generic.Dictionary<string, int> GetDictionaryTitles(System.Collections.Generic.List<string> readLineDatas)
		{
			if (readLineDatas.Count == 0)
				return null;
			return GetDictionaryTitles(readLineDatas[0]);
		}

		#region field変数

		private List<PartsArrangementInfo> infos;
		#endregion
	}
}
