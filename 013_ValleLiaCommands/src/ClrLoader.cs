namespace ValleLia.Commands
{
	/// <summary>
	/// 領域情報テキスト編集フォームの baseFloorOfCommandChildPanel から呼び出される
	/// メソッドを定義する
	/// </summary>
	public interface IBaseFloorOfCommandChildPanel
	{
		/// <summary>
		/// baseFloor を baseFloorOfCommandChildPanel に取得する
		/// </summary>
		/// <param name="baseFloor">
		/// baseFloorOfCommandChildPanel に渡したい基準階の文字列
		/// </param>
		void AcquireBaseFloor(string baseFloor);

		/// <summary>
		/// baseFloor の値を基準階更新フォームで設定された値に更新する。
		/// </summary>
		/// <param name="baseFloor">id が変更された文字列</param>
		void UpdateBaseFloor(ref string baseFloor);
	}
}
namespace ValleLia.Commands
{
	/// <summary>
	/// 各帳票作成フォームの小パネルから呼び出されるメソッドを定義する。
	/// </summary>
	public interface ICommandChildPanel
	{
		/// <summary>
		/// パラメータを子パネルに取得する。
		/// </summary>
		void AcquireParameters();

		/// <summary>
		/// パラメータを変更する。
		/// </summary>
		void UpdateParameters();
	}
}
