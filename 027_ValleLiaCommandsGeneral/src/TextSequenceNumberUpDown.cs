/*
 * Increments or decrements the trailing number or letter sequence on the first line of each
 * selected text's format string. OnCommandStatus enables the command only when a selected Text has
 * a format not ending in "}". OnInitialize requires a preselection and reads the direction from
 * cmd[3]. When the selection changes, every selected Text is rewritten through UpdateText, its
 * link text is refreshed, the changes are flushed and the command ends. UpdateText passes digit
 * runs to StringConvert, while letter runs are turned into an integer, shifted by one and turned
 * back.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// テキストを数字カウントアップ／ダウンするコマンドクラス
	/// </summary>
	public class TextSequenceNumberUpDown : Command
	{
		private SelectEntity selectEntity;

		private bool isCountUp;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public TextSequenceNumberUpDown()
		{
		}

		/// <summary>
		/// 所定のタイミングで、コマンド候補の実行状態を作成します。
		/// </summary>
		/// <param name="cmd">起動コマンドの配列</param>
		/// <param name="args">引数</param>
		/// <param name="database">対象のデータベース。事前選択参照時はnull.</param>
		/// <param name="selectEntity">事前選択のオブジェクトのデータ</param>
		/// <param name="status">実行可能状態を設定するクラス。</param>
		public new static void OnCommandStatus(string[] cmd,
                                            string[] args,
                                             Database database,
                                             SelectEntity selectEntity,
                                             CommandStatus status)
		{
			// Exists is always true, but Enabled becomes true only when at least one selected Text
			// has a format that does not end with "}".
			status.Exists = true;
			
			status.Enabled = false;

			for(int i = 0 ; i < selectEntity.Count ;i++)
			{
                if (selectEntity[i].Entity is Text text)
                {
					string format = text.StringFormat;

					if (!format.EndsWith("}"))
					{
						status.Enabled = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// コマンドの初期化を行います。
		/// </summary>
		/// <param name="cmd">起動コマンドの配列</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">事前選択のオブジェクトのデータ</param>
		/// <returns>起動条件を満足し初期化が成功して起動可能な場合にはtrue、起動できない性質の起動条件の場合にはfalseを返します。</returns>
		public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity)
		{
              // With no preselection, initialization fails and ObjectStart stays false.
              byte isExecutable = (byte)((selectEntity.Count > 0)? 1 : 0);

			ObjectStart = isExecutable != 0;

			if (isExecutable == 0)
			{
				return false;
			}
			
			this.selectEntity = selectEntity;

			isCountUp = true;

			// Counts down only when a fourth command token equals "Down"; a missing token or any
			// other value counts up.
			if (cmd.Length > 3)
			{
                if (cmd[3] == "Down")
                {
					isCountUp = false;
				}
			}	

			return true;
		}

        /// <summary>
        /// コマンドの初期状態の操作メッセージを作成します。
        /// </summary>
        public override void OnStart()
		{
			SelectItem = selectEntity;
		}

		/// <summary>
		/// コマンドが終了した時の処理を定義します。
		/// </summary>
		public override void OnEnd()
		{
			selectEntity.Clear();
		}

		/// <summary>
		/// 候補選択対象オブジェクトかのを判断します。
		/// </summary>
		/// <param name="entity">判断するオブジェクト。</param>
		/// <returns>候補選択対象オブジェクトの場合はtrueを、そうでない場合はfalseを返します。</returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Uses as, so subclasses of Text are also selectable.
			return ((entity as Text) != null);
		}

		/// <summary>
		/// 選択されたオブジェクトが変更された時に呼ばれます。
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			if (selectEntity.Count > 0)
			{
				// Entities that are not Text are skipped; each Text gets its format updated and
				// its link text refreshed.
				for(int i = 0 ; i < selectEntity.Count ;i++)
				{
                    if (selectEntity[i].Entity is Text text)
                    {
						bool countUp = isCountUp;

						text.StringFormat = UpdateText(text.StringFormat,countUp);
						text.UpdateLinkText();
					}	

				}
				// The command is one-shot: after a single pass it redraws, flushes and ends.
				Invalidate();

				FlushUpdateEntities();
				CommandEnd();

			}
		}

		/// <summary>
		/// データの順序数をカウントアップ／カウントダウンして、設定値を更新を行います。
		/// </summary>
		/// <param name="baseStringFormat">更新する書式文字列</param>
		/// <param name="isCountUp">カウントアップする場合はtrue、カウントダウンする場合はfalse</param>
		/// <returns>更新した書式文字列を返します。</returns>
		public static string UpdateText(string baseStringFormat,bool isCountUp)
		{

			// Null or empty input is returned as it is.
			if(string.IsNullOrEmpty(baseStringFormat))
			{
				return baseStringFormat;
			}
			
			// Only the first line is searched. Because it is a prefix of the whole format, an
			// index computed on it is also valid in the full string.
			string firstLine = GetFirstLine(baseStringFormat);

			// Matches the run of a single character class at the end of the line: half-width or
			// full-width digits, or half-width or full-width lower- or upper-case letters. For
			// "A12", only "12" matches.
			Regex regex = new Regex(@"([0-9]+|[０-９]+|[a-z]+|[A-Z]+|[ａ-ｚ]+|[Ａ-Ｚ]+)$");

			Match match = regex.Match(firstLine);

			if (!match.Success)
			{
				return baseStringFormat;
			}

			string baseText = match.Value;

			if (!isCountUp)
			{ 
				// Counting down from exactly "1" or "１" leaves the text unchanged; other spellings
				// are passed to the conversion.
				if(baseText == "1" || baseText == "１")
				{
					return baseStringFormat;
				}
			}

			StringConvert.NumberType type = StringConvert.GetStringNumberType(baseText);

			// Text that StringConvert does not recognise as a number type is left unchanged.
			if (type == StringConvert.NumberType.InvalidType)
			{ 
				return baseStringFormat; 
			}

			string newText =  string.Empty;

			switch (type)
			{

			    // Digit runs are stepped by StringConvert; the default branch handles the letter
			    // types.
			    case StringConvert.NumberType.NumberHalf:
			    case StringConvert.NumberType.NumberFull:
                        if (isCountUp)
                        {
						newText =  StringConvert.GetCountupText(baseText);
					}
				else
				{
						newText = StringConvert.GetCountDownText(baseText);
					}
					break;

				default:
                        if (isCountUp)
                        {
						newText = CountUpSequenceNumber(baseText,type);
					}
				else
				{
						newText = CountDownSequenceNumber(baseText,type);
					}
					break;
				}

			// Example: first line "Room12" with match "12" gives 6 - 2 = 4, so the two characters
			// starting at index 4 are replaced by the new text.
			int stringIndex = firstLine.Length - baseText.Length;

			return baseStringFormat.Remove(stringIndex,baseText.Length).Insert(stringIndex,newText);
		}

		private static string GetFirstLine(string baseText)
		{
			char[] endCode = new char[] { '\r','\n' };

			// The line ends at the first CR or LF; with neither, the whole string is one line.
			int p = baseText.IndexOfAny(endCode);

            if (p != -1)
            {
                return baseText.Substring(0, p);
            }

            return baseText;
        }

		/// <summary>
		/// 文字列を数値に変換して返します。変換できない場合には -1 を返します。
		/// </summary>
		/// <param name="text">変換する文字列</param>
		/// <param name="type">列挙の種類</param>
		/// <returns>変換した整数値を返します。</returns>
		private static int GetTypeIntByString(string text, StringConvert.NumberType type)
		{
			// Digit types are not handled here and return -1.
			switch (type)
			{
				case StringConvert.NumberType.EnglishSmallHalf:
					return StringConvert.GetHalfAlphaSToInt(text);
				
				case StringConvert.NumberType.EnglishLargeHalf:
					return StringConvert.GetHalfAlphaLToInt(text);

				case StringConvert.NumberType.EnglishSmallFull:
					return StringConvert.GetFullAlphaSToInt(text);
				
				case StringConvert.NumberType.EnglishLargeFull:
					return StringConvert.GetFullAlphaLToInt(text);

				default:
					return -1;
			}

		}

		/// <summary>
		/// 所定の数を指定された種類の文字列に変換して返します。
		/// </summary>
		/// <param name="num">整数値</param>
		/// <param name="type">列挙の種類</param>
		/// <returns>変換した文字列を返します。</returns>
		private static string GetTypeStringByInt(int num, StringConvert.NumberType type)
		{
			switch (type)
			{
				case StringConvert.NumberType.EnglishSmallHalf:
					return StringConvert.GetHalfAlphaSToString(num);
			
				case StringConvert.NumberType.EnglishLargeHalf:
					return StringConvert.GetHalfAlphaLToString(num);
				
				case StringConvert.NumberType.EnglishSmallFull:
					return StringConvert.GetFullAlphaSToString(num);

				case StringConvert.NumberType.EnglishLargeFull:
					return StringConvert.GetFullAlphaLToString(num);

				default:
					return string.Empty;
			}

		}

		private static string CountUpSequenceNumber(string targetText, StringConvert.NumberType type)
		{
			int baseNum = GetTypeIntByString(targetText, type);

			// A negative value means the text could not be converted, so it is returned unchanged.
			if (baseNum < 0) 
			{
				return targetText;
			}

			// Converting back with the same type keeps letter case and width, for example
			// upper-case half-width stays upper-case half-width.
			return GetTypeStringByInt(baseNum + 1, type);
		}

		private static string CountDownSequenceNumber(string targetText, StringConvert.NumberType type)
		{
			int baseNum = GetTypeIntByString(targetText, type);

			// Values of 1 or less, including failed conversions (-1), are not decremented, so a
			// letter sequence never goes below value 1.
			if (baseNum <= 1) 
			{
				return targetText;
			}

			return GetTypeStringByInt(baseNum - 1,type);
		}
	}
}
