/*
 * Keeps two kinds of per-property memory for a text creation panel: the last confirmed value of
 * each property, and a short history of the values used for it, newest first. Both classes can be
 * saved to and restored from a SettingsProvider as flat string keys built from a caller-given
 * prefix, with a count key, so Write and Read must use the same prefix. In the value store, the
 * "カスタム" category is held directly, while any other category name is first mapped by
 * ExternalProperties.ToCategoryFromShortTitle and held in a nested store under "カスタム". Histories
 * are keyed by category and property joined with a newline. Adding a value that is not yet in an
 * existing history trims that history to ten entries.
 */
namespace ValleLia.Commands.General {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Xml.Serialization;
	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Tools;

	/// <summary>
	/// テキスト作成パネルのプロパティ毎の直前確定値を表現するクラス
	/// </summary>
	class TextCreatePanelPropertyPreviousValues{

		/** プロパティ確定値の集合 */
		private Dictionary<string, string> dict;
		/** プロパティ確定値の集合（接頭語指定あり） */
		private Dictionary<string, TextCreatePanelPropertyPreviousValues> referPropDict;

		// コンストラクタ
		public TextCreatePanelPropertyPreviousValues() {
			// プロパティ確定値の集合を初期化
			this.dict = new Dictionary<string, string>();
			// Nested stores are keyed by the mapped category name; because Set passes "カスタム" to
			// them, values set this way land only in the nested store's dict, though Read can
			// restore deeper levels.
			this.referPropDict = new Dictionary<string, TextCreatePanelPropertyPreviousValues>();
		}

		/// <summary>
		/// 確定値を設定する
		/// </summary>
		/// <param name="categoryName">分類名</param>
		/// <param name="propertyName">プロパティ名</param>
		/// <param name="value">値を表す文字列</param>
		public void Set(string categoryName, string propertyName, string value) {
			// 入力パラメータが未指定の場合は
			if (string.IsNullOrEmpty(categoryName) || string.IsNullOrEmpty(propertyName)) {
				// 何もせずに戻る
				return;
			}

			// カスタムの場合は
			if ("カスタム" == categoryName) {
				// プロパティ確定値の集合を更新
				dict[propertyName] = value;
			} else {
				// 分類名と棟略称から分類名取得
				string fullCategoryName = ExternalProperties.ToCategoryFromShortTitle(categoryName);
				// 接頭語指定プロパティ確定値の集合がない場合は
				if (referPropDict.ContainsKey(fullCategoryName) == false) {
					// プロパティ確定値の集合を追加
					referPropDict[fullCategoryName] = new TextCreatePanelPropertyPreviousValues();
				}
				// 分類名を「カスタム」に差し替え
				categoryName = "カスタム";
				// プロパティ確定値の集合を更新
				referPropDict[fullCategoryName].Set(categoryName, propertyName, value);
			}
		}

		/// <summary>
		/// 確定値を取得する
		/// </summary>
		/// <param name="categoryName">分類名</param>
		/// <param name="propertyName">プロパティ名</param>
		/// <returns>値を表す文字列</returns>
		public string Get(string categoryName, string propertyName) {
			// 入力パラメータが未指定の場合は
			if (string.IsNullOrEmpty(categoryName) || string.IsNullOrEmpty(propertyName)) {
				// 空文字を戻して終了
				return "";
			}

			// カスタムの場合は
			if ("カスタム" == categoryName) {
				// プロパティ確定値の集合にプロパティ名がある場合は
				if (dict.ContainsKey(propertyName)) {
					// 値を戻して終了
					return dict[propertyName];
				}
			} else {
				// 分類名と棟略称から分類名取得
				string fullCategoryName = ExternalProperties.ToCategoryFromShortTitle(categoryName);
				// 接頭語指定プロパティ確定値の集合に分類名がある場合は
				if (referPropDict.ContainsKey(fullCategoryName)) {
					// 分類名を「カスタム」に差し替え
					categoryName = "カスタム";
					// 下位要素から値を戻して終了
					return referPropDict[fullCategoryName].Get(categoryName, propertyName);
				}
			}
			// 空文字を戻して終了
			return "";
		}

		/// <summary>
		/// 定義情報を復元する
		/// </summary>
		public void Read(SettingsProvider settings, string key) {
			// プロパティ確定値の集合をクリア
			this.dict.Clear();

			// プロパティ確定値の集合の構成要素数を取得
			int count = settings.GetInt32(string.Format("{0}Count", key), 0);
			// 各要素についてループ
			for (int i = 0; i < count; ++i) {
				// 構成要素キー文字列を生成
				string subkey = string.Format("{0}Item{1}.", key, i);
				// キーを取得
				string itemKey = settings.GetString(string.Format("{0}K", subkey), "");
				// 値を取得
				string itemValue = settings.GetString(string.Format("{0}V", subkey), "");
				// キーが設定されている場合は
				if(string.IsNullOrEmpty(itemKey) ==false){
					// プロパティ確定値の集合に追加
					dict[itemKey] = itemValue;
				}
			}

			// 接頭語指定プロパティ確定値の集合の構成要素数を取得
			referPropDict.Clear();
			// Nested stores use their own sub-prefix, so their keys do not clash with the
			// "{key}Item{i}." keys of the direct values.
			string refPrefix = string.Format("{0}RefItem.", key);
			// With key "P.", this reads "P.RefItem.Count"; a missing count yields 0 and no nested
			// store is restored.
			int refCount = settings.GetInt32(string.Format("{0}Count", refPrefix), 0);
			// 各要素についてループ
			for (int i = 0; i < refCount; ++i) {
				// 構成要素キー文字列を生成
				string subkey = string.Format("{0}{1}.", refPrefix, i);
				// キーを取得
				string itemKey = settings.GetString(string.Format("{0}K", subkey), "");
				// キーが設定されている場合は
				if(string.IsNullOrEmpty(itemKey) ==false){
					// プロパティ確定値の集合を追加
					referPropDict[itemKey] = new TextCreatePanelPropertyPreviousValues();
					// 下位プロパティ確定値の集合を復元
					referPropDict[itemKey].Read(settings, string.Format("{0}V.", subkey));
				}
			}
		}

		/// <summary>
		/// 定義情報を格納する
		/// </summary>
		public void Write(SettingsProvider settings, string key) {
			// プロパティ確定値の集合の構成要素を取得
			int count = 0;
			// Indices follow the dictionary's enumeration order and run from 0 without gaps, which
			// is what lets Read find every item by looping up to the stored count.
			foreach (KeyValuePair<string, string> pair in dict) {
				// 構成要素キー文字列を生成
				string subkey = string.Format("{0}Item{1}.", key, count);
				// キーと値を格納
				settings.SetString(string.Format("{0}K", subkey), pair.Key);
				// With key "P.", the first pair goes to "P.Item0.K" and "P.Item0.V", and the total
				// goes to "P.Count".
				settings.SetString(string.Format("{0}V", subkey), pair.Value);
				// 次の要素へ
				++count;
			}
			// 構成要素数を記録
			settings.SetInt32(string.Format("{0}Count", key), count);

			// 接頭語指定プロパティ確定値の集合の構成要素を取得
			string refPrefix = string.Format("{0}RefItem.", key);
			// The nested count is kept apart from the direct count, so each of the two loops in
			// Read uses its own count key.
			int refCount = 0;
			// Each nested store is written recursively under "{subkey}V.", for example
			// "P.RefItem.0.V.Item0.K" and "P.RefItem.0.V.Count", which matches the prefix Read
			// passes on.
			foreach (KeyValuePair<string, TextCreatePanelPropertyPreviousValues> refPair in referPropDict) {
				// 構成要素キー文字列を生成
				string subkey = string.Format("{0}{1}.", refPrefix, refCount);
				// キーを格納
				settings.SetString(string.Format("{0}K", subkey), refPair.Key);
				// 下位プロパティ確定値の集合を格納
				refPair.Value.Write(settings, string.Format("{0}V.", subkey));
				// 次の要素へ
				++refCount;
			}
			// 構成要素数を記録
			settings.SetInt32(string.Format("{0}Count", refPrefix), refCount);
		}
	}


	/// <summary>
	/// テキスト作成パネルのプロパティ毎の履歴を表現するクラス
	/// </summary>
	class TextCreatePanelPropertyHistories{

        /** プロパティの履歴 */
        private Dictionary<string, List<string>> historyDict;

		// コンストラクタ
		public TextCreatePanelPropertyHistories() {
			// Each key is "category\nproperty"; each list holds values newest first.
			this.historyDict = new Dictionary<string, List<string>>();
		}

		/// <summary>
		/// 履歴を取得する
		/// </summary>
		/// <param name="categoryName">分類名</param>
		/// <param name="propertyName">プロパティ名</param>
		/// <returns>値を表す文字列の履歴</returns>
		public List<string> Get(string categoryName, string propertyName) {
			// An existing key returns the stored list itself, so a caller's changes to it change
			// the history; a missing key returns a new empty list that is not stored.
			string key = string.Format("{0}\n{1}", categoryName, propertyName);
			// 指定したキーの履歴がある場合は
			if (historyDict.ContainsKey(key)) {
				// 履歴を戻して終了
				return historyDict[key];
			}
			// 空の履歴を戻して終了
			return new List<string>();
		}

		/// <summary>
		/// 履歴に値を登録する
		/// </summary>
		/// <param name="categoryName">分類名</param>
		/// <param name="propertyName">プロパティ名</param>
		/// <param name="value">値を表す文字列</param>
		public void Set(string categoryName, string propertyName, string value) {
			// 値が未指定の場合は
			if (string.IsNullOrEmpty(value)) {
				// 何もせずに戻る
				return;
			}

			// 履歴を更新する
			string key = string.Format("{0}\n{1}", categoryName, propertyName);
			// 指定したキーの履歴がある場合は
			if (historyDict.ContainsKey(key)) {
				// 値が履歴に存在する場合は
				if(  historyDict[key].Contains(value)){
					// 該当値を先頭に移動
					BringToTop(categoryName, propertyName, value);
				}else{
					// 値を先頭に登録
					historyDict[key].Insert(0, value);
					// 登録数が10を超えた場合は
					if (historyDict[key].Count > 10) {
						// 超過数を算出
						int count = historyDict[key].Count - 10;
						// 超過数を取り除く
						historyDict[key].RemoveRange(10, count);
					}
				}
			} else {
				// 履歴を追加
				historyDict[key] = new List<string>();
				// 値を登録
				historyDict[key].Add(value);
			}
		}

		/// <summary>
		/// 指定値を先頭に移動する
		/// </summary>
		/// <param name="categoryName">分類名</param>
		/// <param name="propertyName">プロパティ名</param>
		/// <param name="value">値を表す文字列</param>
		public void BringToTop(string categoryName, string propertyName, string value){
			// 履歴を更新する
			string key = string.Format("{0}\n{1}", categoryName, propertyName);
			// 指定したキーの履歴がある場合は
			if (historyDict.ContainsKey(key)) {
				// 指定値がリストに存在する場合は
				List<string> list = historyDict[key];
				// IndexOf finds the first equal entry; -1 means the value is absent, and then
				// nothing changes, just as when the key itself is missing.
				int index = list.IndexOf(value);
				// Moving an existing value keeps the count unchanged, so the ten-entry limit needs
				// no check here.
				if(index >=0 ){
					// 先頭に移動
					list.RemoveAt(index);
					// Example: for [a, b, c], moving c gives [c, a, b].
					list.Insert(0, value);
				}
			}
		}

		/// <summary>
		/// 定義情報を復元する
		/// </summary>
		public void Read(SettingsProvider settings, string key) {
			// プロパティの履歴をクリア
			this.historyDict.Clear();

			// プロパティの履歴の構成要素数を取得
			int count = settings.GetInt32(string.Format("{0}Count", key), 0);
			// 各要素についてループ
			for (int i = 0; i < count; ++i) {
				// 構成要素キー文字列を生成
				string subkey = string.Format("{0}{1}.", key, i);
				// 分類名キーを取得
				string categoryName = settings.GetString(string.Format("{0}C", subkey), "");
				// プロパティ名キーを取得
				string propertyName = settings.GetString(string.Format("{0}P", subkey), "");
				// キーが設定されている場合は
				if (string.IsNullOrEmpty(categoryName) == false && string.IsNullOrEmpty(propertyName) == false ) {
					// プロパティの履歴の構成要素数を取得
					int cnt = settings.GetInt32(string.Format("{0}Count", subkey), 0);
					// 各要素についてループ
					for (int j = 0; j < cnt; ++j) {
						// 構成要素値を取得
						string itemValue = settings.GetString(string.Format("{0}{1}", subkey, j), "");
						// 値が設定されている場合は
						if (string.IsNullOrEmpty(itemValue) == false) {
							// The key is rebuilt in the same "category\nproperty" form that Get
							// and Set use, so restored histories are found under it.
							string itemKey = string.Format("{0}\n{1}", categoryName, propertyName);
							// プロパティの履歴がない場合は
							if (historyDict.ContainsKey(itemKey) == false) {
								// A list is created only once a non-empty value is found, so a
								// stored entry with no values adds no empty history.
								historyDict[itemKey] = new List<string>();
							}
							// 値を登録
							historyDict[itemKey].Add(itemValue);
						}
					}
				}
			}
		}

		/// <summary>
		/// 定義情報を格納する
		/// </summary>
		public void Write(SettingsProvider settings, string key) {
			// プロパティの履歴の構成要素を取得
			string categoryName = null, propertyName = null;
			// The count advances only for entries that are actually written, so indices stay
			// gapless even when keys are skipped.
			int count = 0;
			// With key "H.", an entry writes "H.0.C", "H.0.P", its values as "H.0.0", "H.0.1" and
			// so on, "H.0.Count", and the total goes to "H.Count".
			foreach (KeyValuePair<string, List<string>> pair in historyDict) {
				// キー文字列からプロパティ名を取得する
				categoryName = null;
				// Resetting before each parse keeps no name from an earlier entry.
				propertyName = null;
				// A key without a newline cannot be split into a category and a property, so it is
				// left out of the saved data.
				if (ParseKey(pair.Key, out categoryName, out propertyName) == false) {
					continue;
				}

				// 構成要素キー文字列を生成
				string subkey = string.Format("{0}{1}.", key, count);
				// 分類名キーを登録
				settings.SetString(string.Format("{0}C", subkey), categoryName);
				// プロパティ名キーを登録
				settings.SetString(string.Format("{0}P", subkey), propertyName);
				// Values are written in list order, newest first, and Read appends them in that
				// order, so the order survives a round trip.
				int strCount = 0;
				// The item count is written after the values under the same subkey, so that Read
				// knows how many indices to fetch.
				foreach (string value in pair.Value) {
					// 値を格納
					settings.SetString(string.Format("{0}{1}", subkey, strCount), value);
					// 次の要素へ
					++strCount;
				}
				// 構成要素数を記録
				settings.SetInt32(string.Format("{0}Count", subkey), strCount);

				// 次の要素へ
				++count;
			}
			// 構成要素数を記録
			settings.SetInt32(string.Format("{0}Count", key), count);
		}

		/// <summary>
		/// キーを取得する
		/// </summary>
		private string CreateKey(string categoryName, string propertyName) {
			// Builds the same "category\nproperty" form that the other methods build inline.
			return string.Format("{0}\n{1}", categoryName, propertyName);
		}

		/// <summary>
		/// キー文字列から内容情報を取得する
		/// </summary>
		/// <param name="key">キー文字列</param>
		/// <param name="categoryName">分類名</param>
		/// <param name="propertyName">プロパティ名</param>
		private bool ParseKey(string key, out string categoryName, out string propertyName) {
			// Example: "Text\nFont" splits into "Text" and "Font"; with more than one newline,
			// only the first two parts are used.
			string[] splitStr = key.Split(new char[]{'\n'});
			// 要素が2個以上の場合は
			if (splitStr.Length >= 2) {
				// 分類名取得
				categoryName = splitStr[0];
				// プロパティ名取得
				propertyName = splitStr[1];
				// 成功を戻す
				return true;
			}
			// 元のキー文字列を分類名として取得
			categoryName = key;
			// 空のプロパティ名を取得
			propertyName = "";
			// 失敗を戻す
			return false;
		}

	}
}
