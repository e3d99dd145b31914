using ValleLia.Databases;

namespace ValleLia.Commands {
	/// <summary>
	/// データベースを子パネルに引き渡すインターフェース
	/// </summary>
	public interface ISetDatabase {
		/// <summary>
		/// データベースをセットする。
		/// </summary>
		/// <param name="database">データベース</param>
		void SetDatabase(Database database);
	}
}
