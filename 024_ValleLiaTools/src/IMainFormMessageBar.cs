namespace ValleLia.Tools
{
	/// <summary>
	/// アプリケーションからメッセージを表示するためのインターフェイス
	/// </summary>
	public interface IMainFormMessageBar
	{
		/// <summary>エラーメッセージを表示します</summary>
		/// <param name = "message">表示するエラーメッセージ</param>
		void Error(string message);

		/// <summary>警告メッセージを表示します</summary>
		/// <param name = "message">表示する警告メッセージ</param>
		void Warning(string message);

		/// <summary>インフォメーションメッセージを表示します</summary>
		/// <param name = "message">表示するインフォメーションメッセージ</param>
		/// <param name = "showBar">メッセージバーを表示するかどうか(true は表示する、false は表示しない)</param>
		void Information(string message, bool showBar);

		/// <summary>通常のメッセージを表示します</summary>
		/// <param name = "message">表示するメッセージ</param>
		void Normal(string message);

		/// <summary>デバッグメッセージを表示します</summary>
		/// <param name = "message">表示するデバッグメッセージ</param>
		void Debug(string message);
	}
}
