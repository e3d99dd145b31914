/*
 * Carries property search results: candidate property IDs for each category/name pair, plus a
 * collection of entity IDs.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Tools {
	public class PropertySearchData {
		//EntityID ごとに (対象エンティティ&カテゴリ,名前)と(対象エンティティ&検索に使用するプロパティの種別ID)を対応させる辞書
		public Dictionary<CategoryPropertyPair, StringCollection> KeyCandidateIDsDict;
		//EntityID ごとにある対象句式種別IDに対して「空欄」を有効にする必要が収集フェーズであるかを表すbool値
		public StringCollection DisableEntityIDs;
	}
}
