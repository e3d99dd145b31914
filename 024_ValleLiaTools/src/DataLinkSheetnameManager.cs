/*
 * Produces a worksheet name of the form base(n) that is not in a caller's list of used names and
 * that a SpreadsheetGear workbook accepts as a sheet name. The constructor splits a trailing "(n)"
 * off the starting name to set the base and the first counter. GenerateSheetname then counts up,
 * shortens the base until a private scratch workbook takes the name, and rechecks the list. The
 * counter and any shortened base carry over between calls, so successive calls yield rising
 * numbers.
 */
namespace ValleLia.Tools
{
	using System;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Runtime.ExceptionServices;
	using SpreadsheetGear;

	using ValleLia.Math;

	public class DataLinkSheetnameManager : IDisposable
	{
		private string baseSheetName;
		private int startIndex;
		private IWorkbook workWorkbook;
		private string generatedName;

		public DataLinkSheetnameManager(string baseSheetName)
		{
			// Example: "Data(3)" gives base "Data" and first candidate "Data(4)"; "Data" and
			// "Data(1)" do not split, so counting starts at 2, as in "Data(2)" or "Data(1)(2)".
			Tuple<string, int> baseNameValue = this.SplitParenthesis(baseSheetName);
			if (baseNameValue != null)
			{
				this.baseSheetName = baseNameValue.Item1;
				this.startIndex = baseNameValue.Item2 + 1;
			}
			else
			{
				this.baseSheetName = baseSheetName;
				this.startIndex = 2;
			}
			this.generatedName = "";

			// The workbook serves only as a name check: NormalizeSheetnameLength renames its first
			// sheet, so at least one sheet must exist.
			this.workWorkbook = SpreadsheetGear.Factory.GetWorkbook();
			if (this.workWorkbook.Worksheets.Count == 0)
			{
				this.workWorkbook.Worksheets.Add();
			}
			GC.KeepAlive(this);
		}

		private void Destroy()
		{
			this.InternalDispose();
		}

		private void InternalDispose()
		{
			IWorkbook workWorkbook = this.workWorkbook;
			IDisposable disposable;
			if ( workWorkbook != null )
			{
				disposable = workWorkbook as System.IDisposable;
				if ( disposable != null )
				{
					disposable.Dispose();
				}

				this.workWorkbook = null;
			}
		}

		/// <summary>
		/// Reset to empty at the start of each GenerateSheetname call, so it stays empty if that
		/// call throws.
		/// </summary>
		public string GeneratedSheetName { get { return generatedName; } }

		public string GenerateSheetname(StringCollection usedNameList)
		{
			string sheetName = null;
			generatedName = "";

			do
			{
				sheetName = this.GetCountUpSheetname(usedNameList);

				this.NormalizeSheetnameLength(ref sheetName);

				// 名称の丸カッコを分離して、baseSheetNameを更新
				Tuple<string, int> baseNameValue = this.SplitParenthesis(sheetName);
				// A shortened base is kept, so later candidates, in this loop and in later calls,
				// start from a length the workbook accepted.
				if (baseNameValue != null)
				{
					this.baseSheetName = baseNameValue.Item1;
				}
			} while (usedNameList.Contains( sheetName ));

			generatedName = sheetName;
			return sheetName;
		}
		// 丸カッコ左側と丸カッコ内の数値を分離
		// 例 "Abc(123)"->{"Abc", 123}
		// 分離対象の文字列がなければnull
		private Tuple<string, int> SplitParenthesis(string baseSheetName)
		{
			if (baseSheetName.Contains("(") == true)
			{
				if (baseSheetName.LastIndexOf(")") == baseSheetName.Length - 1)
				{
					// 右カッコが末尾であることを条件とする
					int leftStart = baseSheetName.LastIndexOf("(") + 1;
					// For "Abc(123)", leftStart is 4 and valueLength is 3, which covers just the
					// digits.
					int valueLength = baseSheetName.Length - leftStart - 1;
					if ((leftStart > 0) && (valueLength > 0))
					{
						string strValue = baseSheetName.Substring(leftStart, valueLength);
						int value;
						try
						{
							// Non-numeric text and values of 1 or less fall through to null, so
							// "Abc(x)" and "Abc(1)" stay whole.
							if (int.TryParse(strValue,out value) == true)
							{
								// 正整数の条件追加
								if (value > 1)
								{
									Tuple<string, int> ret = new Tuple<string, int>(baseSheetName.Substring(0, leftStart -1), value);
									GC.KeepAlive(this);
									return ret;
								}
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		private string GetCountUpSheetname(StringCollection usedNameList)
		{
			string sheetName = null;

			// Counting goes on past 999 until a name not in the used list is found, so a base
			// ending in "(999)" or higher still gets a name.
			for (int index = this.startIndex; ; index++)
			{
				sheetName = this.baseSheetName + "(" + index + ")";
				if (!usedNameList.Contains(sheetName))
				{
					// startIndex moves past the returned number, so the next call starts after it
					// even if that name is never used.
					this.startIndex = index + 1;
					return sheetName;
				}
			}
		}
		private void NormalizeSheetnameLength(ref string sheetName)
		{
			// 桁数あふれてしまうメソッドで検出して正常な最大値に置き換え
			// このメソッドが無いと途中exceptionで終了する
			string shortenedBaseName = this.baseSheetName;
			int index;
			// The candidate's own counter is reused, so only the base part shrinks when a name is
			// rejected.
			Tuple<string, int> baseNameValue = this.SplitParenthesis(sheetName);
			if (baseNameValue != null)
			{
				index = baseNameValue.Item2;
			}
			else
			{
				index = 2;
			}

			while (true)
			{
				try
				{
					string newSheetName = sheetName;
					this.workWorkbook.Worksheets[0].Name = newSheetName;		// 桁数あふれexception検知用
					GC.KeepAlive(this);
					break;
				}
				catch (System.Exception)
				{
					// この名前で登録できなかった→短かくして再試行
					if (shortenedBaseName.Length >= 2) {
						// One character is dropped per rejected attempt; once the base is down to
						// one character, the workbook's exception is rethrown to the caller.
						shortenedBaseName = shortenedBaseName.Substring(0, shortenedBaseName.Length -1);
						sheetName = shortenedBaseName + "(" + index + ")";
					}
					else
					{
						throw;
					}
				}
			}
		}

		#region IDisposable メンバ

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose( bool disposing )
		{
			this.InternalDispose();
		}

		/// <summary>
		/// Call this only after the last GenerateSheetname call, because generation needs the
		/// workbook.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize( this );
			GC.KeepAlive( this );
		}


		#endregion
	}
}
