namespace ValleLia.Tools
{
	/// <summary>
	/// 選択したオブジェクトごとに、HTMLヘルプページを選択する機能を提供するためのインターフェイス
	/// </summary>
	public interface IHelpTopic
	{
		/// <summary>選択したオブジェクトに対応するHTMLヘルプページのファイル名を返します。</summary>
		/// <returns>選択したオブジェクトに対応するHTMLヘルプページのファイル名。</returns>
		string GetHelpTopic();
		
	}
}
