using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 承認記録
	/// </summary>
	public class MarkerComment
	{
		/// <summary>
		/// マーカーコメント状態定数
		/// </summary>
		public enum ConditionTypes {
			/// <summary>なし</summary>
			None		= 0,
			/// <summary>○</summary>
			OK			= 1,
			/// <summary>×</summary>
			NG			= 2,
			/// <summary>！</summary>
			Confirmed	= 3,
			// 呼び出し側が使う項目
			Fail = 5,
			Success = 7,
			Warning = 8,
		}

		/// <summary>Guid文字列</summary>
		public string		Guid;
		/// <summary>日時</summary>
		public DateTime		DateTime;
		/// <summary>作成者</summary>
		public string		Author;
		/// <summary>状態</summary>
		public ConditionTypes Condition;
		/// <summary>コメント内容</summary>
		public string		CommentText;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="src">コピー元</param>
		public MarkerComment(MarkerComment src)
		{
			// The copy takes every field from src, so src must not be null; there is no separate
			// default initialisation here.
			Copy(src);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="guid">Guid文字列</param>
		/// <param name="dateTime">日時</param>
		/// <param name="author">作成者</param>
		/// <param name="condition">状態</param>
		/// <param name="commentText">コメント内容</param>
		public MarkerComment(string guid , DateTime dateTime , string author , ConditionTypes condition , string commentText)
		{
			Guid = guid;
			// DateTime.MinValue is the "unset" marker: callers passing it get the current local
			// time, including sub-second ticks, unlike the author-only constructor.
			if (dateTime == DateTime.MinValue) {
				dateTime = DateTime.Now;
			}
			DateTime = dateTime;
			Author = author;
			Condition = condition;
			CommentText = commentText;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="author">作成者</param>
		public MarkerComment(string author)
		{
			{
				string ret = null;	// 戻り値
				ret = null;
				// The Guid string is only set from UuidToGuid when it reports success; on failure
				// an empty string is stored, so Guid may be "" and several comments can then share
				// it.
				if (StringConvert.UuidToGuid( System.Guid.NewGuid() ,  ref ret)) {
					Guid = ret;
				}
				else {
					Guid = "";
				}
			}
			DateTime now = DateTime.Now;
			// Milliseconds and ticks are dropped so the stored time round-trips through
			// second-precision text and still compares equal in Equals.
			DateTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
			Author = author;
			Condition = ConditionTypes.None;
			CommentText = "";
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public MarkerComment()
		{
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		public void Copy(MarkerComment src)
		{
			Guid = src.Guid;
			DateTime = src.DateTime;
			Author = src.Author;
			Condition = src.Condition;
			CommentText = src.CommentText;
		}

		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="src">比較対象</param>
		/// <returns>true:一致, false:不一致</returns>
		public bool Equals(MarkerComment src)
		{
			// Every field is compared exactly, including DateTime to the tick; src must not be
			// null.
			if (Guid != src.Guid) {
				GC.KeepAlive(this);
				return false;
			}
			if (DateTime != src.DateTime) {
				GC.KeepAlive(this);
				return false;
			}
			if (Author != src.Author) {
				GC.KeepAlive(this);
				return false;
			}
			if (Condition != src.Condition) {
				return false;
			}
			if (CommentText != src.CommentText) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// 状態を示す文字に列挙子を変換する
		/// </summary>
		/// <param name="condition">状態</param>
		/// <returns>状態を示す文字</returns>
		public static string EnumToDisplayText(ConditionTypes condition)
		{
			if (condition == ConditionTypes.OK) {	// OK
				return "○";
			}
			else if (condition == ConditionTypes.NG) {	// NG
				return "×";
			}
			else if (condition == ConditionTypes.Confirmed) {	// 確認済
				return "！";
			}
			// None and any undefined enum value both map to the empty string, so DisplayTextToEnum
			// turns them back into None.
			return "";
		}

		/// <summary>
		/// 状態を示す文字に列挙子を変換する
		/// </summary>
		/// <returns>状態を示す文字</returns>
		public string EnumToDisplayText()
		{
			string ret;	// 戻り値
			ret = EnumToDisplayText(Condition);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 状態を示す文字から列挙子に変換する
		/// </summary>
		/// <param name="displayText">状態を示す文字</param>
		/// <returns>状態</returns>
		public static ConditionTypes DisplayTextToEnum(string displayText)
		{
			if (displayText == "○") {	// OK
				return ConditionTypes.OK;
			}
			else if (displayText == "×") {	// NG
				return ConditionTypes.NG;
			}
			else if (displayText == "！") {	// 確認済
				return ConditionTypes.Confirmed;
			}
			// Any other text, including null and "", yields None.
			return ConditionTypes.None;
		}
	}
}
