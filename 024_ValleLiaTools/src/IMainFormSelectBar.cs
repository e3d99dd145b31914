namespace ValleLia.Tools
{
	/// <summary>
	/// 選択バーをアプリケーションで制御するためのインターフェイス
	/// </summary>
	public interface IMainFormSelectBar
	{
		/// <summary>選択バーを表示しているかどうか。</summary>
		bool Visible { get; }

		/// <summary>選択バーの表示切り替えを行います</summary>
		/// <param name = "type">表示切り替えをする機能</param>
		void Show(SelectBarType type);

		/// <summary>選択バーの非表示を行います。</summary>
		void Hide();

		/// <summary>選択バーの状態の更新を行います。</summary>
		void UpdateState();

		/// <summary>
		/// 選択バーのプロパティを設定します
		/// </summary>
		/// <param name = "dataList">リスト</param>
		/// <param name = "command">コマンドのタグ</param>
		/// <param name = "valueListCreator">名前から<see cref="ValueList"/>のインスタンスを取得するためのインターフェイス</param>
		void SetProperty(PropertyDataList dataList, string command, IMainFormSelectBarValueListCreator valueListCreator);
	}

	/// <summary>
	/// 選択バーの項目をアプリケーションで制御するためのインターフェイス
	/// </summary>
	public interface IMainFormSelectBarItem
	{
		/// <summary>フォームのインスタンスを取得します</summary>
		System.Windows.Forms.Form Form { get; }

		/// <summary>フォームのコントロールの更新を行います。</summary>
		void UpdateState();

		/// <summary>フォームのプロパティを設定します</summary>
		/// <param name = "dataList">リスト</param>
		/// <param name = "command">コマンドのタグ</param>
		/// <param name = "valueListCreator">名前から<see cref="ValueList"/>のインスタンスを取得するためのインターフェイス</param>
		void SetProperty(PropertyDataList dataList, string command, IMainFormSelectBarValueListCreator valueListCreator);
	}

	/// <summary>
	/// 認識情報から<see cref="ValueList"/>のインスタンスを取得するためのインターフェイス
	/// </summary>
	public interface IMainFormSelectBarValueListCreator
	{
		/// <summary>
		/// 認識情報から<see cref="ValueList"/>のインスタンスを生成します
		/// </summary>
		/// <param name = "valueListID">認識情報</param>
		/// <returns>生成された<see cref="ValueList"/>のインスタンス</returns>
		ValueList CreateValueList(string valueListID);
	}
}
