using System.Collections.Specialized;
using ValleLia.Forms;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// 一行の文字列を入力してもらうボックス（空欄も可）
	/// </summary>
	public static class InputBox
	{
		/// <summary>
		/// 入力された文字列を返します。キャンセルされたときは空文字列を返します。
		/// </summary>
		/// <param name="prompt">入力欄の見出し</param>
		/// <param name="title">ダイアログのタイトル</param>
		/// <param name="defaultResponse">入力欄の初期値</param>
		public static string Show(string prompt, string title, string defaultResponse)
		{
			string value = string.Empty;
			NameInputDialog.Show(title, prompt, defaultResponse, new StringCollection(), ref value, true, true);
			return value;
		}
	}
}
