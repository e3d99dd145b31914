using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 加工DB（フレア溶接、ミゾ掘り、エクスパンション、クリンチャー、板金）の設定パネルです。
	/// バリ代DBと同じく、配管材料のツリーでチェックした配管のサイズごとに値を FablicateDBSettings に持つので、
	/// OptionBurringDBPanel の画面と処理をそのまま使い、どの加工DBかを DbFlag に持ちます。
	/// </summary>
	public class OptionDBPanel : OptionBurringDBPanel
	{
		/// <summary>
		/// OptionDBPanelオブジェクトを初期化します。
		/// </summary>
		/// <param name="sheets">部材検索DBシート</param>
		/// <param name="dbFlag">このパネルの加工DB</param>
		/// <param name="lan">部材検索の言語</param>
		public OptionDBPanel(PartsSheets sheets, SpotPartsTree.FablicateDbFlags dbFlag, SpotPartsTreeLanguage lan)
			: base(sheets, lan)
		{
			this.DbFlag = dbFlag;
			this.Name = "OptionDBPanel";
		}

		/// <summary>このパネルの加工DB</summary>
		public SpotPartsTree.FablicateDbFlags DbFlag { get; private set; }
	}
}
