/*
 * Describes one cell-list column. Title selects an index into four parallel static tables (titles,
 * parameter IDs, default units, default widths), and every derived property reads those tables at
 * that index. Length columns are those whose default unit is non-empty; only they get a selectable
 * unit, a number format, meter mode and read-only status. An unknown title leaves the index at -1,
 * which gives an empty unit and ID and a width of 15.
 */
namespace ValleLia.Commands.Drawing
{
	using System;
	using CellListText = global::ValleLia.LanguageText.Commands.Drawing.CellListCreate;

	/// <summary>
	/// 桝リスト(CellList)の一列の書式設定。
	/// 列の並びは GetTitles の順で固定で、設定キー "CmdPanel.Drawing.CellListCreatePanel2.*.i" の i と対応する
	/// (既定の単位と幅は Command の設定取込み(Command.ConvertCommandSettings07010000.cs)と同じ値)。
	/// </summary>
	public class ColumnFormatSetting
	{
		/// <summary>単位 "mm" (CellList.UnitFormatNameMM)</summary>
		private const string UnitMM = ValleLia.Entities.General.CellList.UnitFormatNameMM;

		// 見出し、図形パラメータ ID、既定の単位、既定の幅。列番号はこの並び。
		private static readonly string[] titles = {
			CellListText.Text05, CellListText.Text06, CellListText.Text07, CellListText.Text08,
			CellListText.Text09, CellListText.Text10, CellListText.Text11, CellListText.Text12,
			CellListText.Text13, CellListText.Text14, CellListText.Text15, CellListText.Text16 };
		/// <summary>
		/// All four tables have 12 entries and must stay aligned by position; for example, column 4
		/// is CellListHeight with unit mm and width 15.
		/// </summary>
		private static readonly string[] parameterIDs = {
			"CellNo", "CellName", "CellKind", "CellSize",
			"CellListHeight", "CellListPipeHeight", "CellListCellDepth", "CellListCellBottomHeight",
			"PipeLength", "CellManholeName", "CellManholeSize", "CellSpec" };
		private static readonly string[] defaultUnits = {
			"", "", "", "",
			UnitMM, UnitMM, UnitMM, UnitMM,
			CellListText.Text17, "", "", "" };
		private static readonly double[] defaultWidths = {
			15.0, 30.0, 30.0, 15.0,
			15.0, 15.0, 15.0, 15.0,
			15.0, 15.0, 15.0, 25.0 };

		/// <summary>
		/// Stays -1 until Title is set to one of the known titles.
		/// </summary>
		private int index = -1;
		private string title = "";
		private bool check = true;
		private string unit = "";
		private double width = 15.0;

		/// <summary>
		/// 列の見出しを並び順に返す。
		/// </summary>
		public static string[] GetTitles()
		{
			// A copy is returned so callers cannot change the static table.
			return (string[])titles.Clone();
		}

		/// <summary>
		/// 見出し。見出しから列番号が決まる。
		/// </summary>
		public string Title
		{
			get { return title; }
			set
			{
				title = value;
				// Array.IndexOf needs an exact match; a title not in the table gives -1.
				index = Array.IndexOf(titles, value);
			}
		}

		/// <summary>表に出す列なら true</summary>
		public bool Checked { get { return check; } set { check = value; } }

		/// <summary>表示単位 (ValueList "CellListUnit" の値)。単位のない列は空</summary>
		public string Unit { get { return unit; } set { unit = value; } }

		/// <summary>列の幅(mm)</summary>
		public double Width { get { return width; } set { width = value; } }

		/// <summary>既定の表示単位</summary>
		public string DefaultUnit { get { return index < 0 ? "" : defaultUnits[index]; } }

		/// <summary>既定の列の幅(mm)</summary>
		public double DefaultWidth { get { return index < 0 ? 15.0 : defaultWidths[index]; } }

		/// <summary>単位を選べる列(長さの列)なら true</summary>
		public bool CanFormatSelect { get { return !string.IsNullOrEmpty(DefaultUnit); } }

		/// <summary>値を取り出す図形パラメータ ID</summary>
		public string ParameterID { get { return index < 0 ? "" : parameterIDs[index]; } }

		/// <summary>メートル表示なら true</summary>
		public bool MeterMode
		{
			get { return CanFormatSelect && (unit == CellListText.Text17 || unit == CellListText.Text18); }
		}

		/// <summary>値の書式 (CellList の UnitFormat*)。単位のない列は空で、値をそのまま表示する</summary>
		public string Format
		{
			get
			{
				if (!CanFormatSelect)
				{
					return "";
				}
				// For example, a length column with unit Text17 uses UnitFormatM_1, while a length
				// column with mm, or any other unit, falls through to UnitFormatMM.
				if (unit == CellListText.Text17)
				{
					return ValleLia.Entities.General.CellList.UnitFormatM_1;
				}
				if (unit == CellListText.Text18)
				{
					return ValleLia.Entities.General.CellList.UnitFormatM_2;
				}
				return ValleLia.Entities.General.CellList.UnitFormatMM;
			}
		}

		/// <summary>計算で求める長さの列は表の上で編集できない</summary>
		public bool ReadOnly { get { return CanFormatSelect; } }

		/// <summary>数値の列なら true (右寄せで表示する)</summary>
		public bool IsNumber()
		{
			string id = ParameterID;
			// True for the five length columns plus CellSize and CellManholeSize.
			return CanFormatSelect || id == "CellSize" || id == "CellManholeSize";
		}

		/// <summary>
		/// Ver.1.00.00.05 より前の設定を変換する: 単位を選べない列の単位を消し、
		/// 単位の一覧にない単位は既定の単位に戻す。
		/// </summary>
		public void ConvertUnit10000005()
		{
			// Example: column 0 with a stored unit of mm gets an empty unit; column 4 with an
			// unlisted unit gets mm back.
			if (!CanFormatSelect)
			{
				unit = "";
			}
			else if (unit != UnitMM && unit != CellListText.Text17 && unit != CellListText.Text18)
			{
				unit = DefaultUnit;
			}
		}
	}
}
