/*
 * Keeps a toolbar layout as two flat lists, the main items and the floating items, plus a flag for
 * showing the floating ones, and stores them as keyed values through SettingsProvider. Load and
 * Read fill a provider from a file or stream and pass it to Load(provider, key), which clears both
 * lists and rebuilds them from counted keys; Save and Write go the other way through
 * Save(provider, key). The version read from the settings is kept, so ImportFloatingSetting can
 * take floating items from a newer settings object into one loaded from older settings.
 * Convert2026ToolBarInfo renames two old command IDs in both lists.
 */
namespace ValleLia.Tools
{
	/// <summary>ツールバーの設定情報クラスです。</summary>
	public class ToolBarInfo
	{
		/// <summary>ツールバー情報のバージョンです。</summary>
		public const int Version = 2;

		/// <summary>フロートアイテムの表示／非表示を示す値を取得または設定します。</summary>
		/// <value>フロートアイテムの表示／非表示を示す<see cref="T:System.Boolean"/>値。</value>
		public bool ShowFloating;

		/// <summary>
		/// Version found in the last loaded settings; ImportFloatingSetting compares it, whereas
		/// Save writes the constant.
		/// </summary>
		private int version;
		private System.Collections.Generic.List<ToolBarInfo.Item> list;
		private System.Collections.Generic.List<ToolBarInfo.Item> floatList;

		/// <summary>初期化します。</summary>
		public ToolBarInfo()
		{
			// A new instance counts as current-version, so ImportFloatingSetting does not import
			// into it unless Load has since read an older version.
			version = ToolBarInfo.Version;
			list = new System.Collections.Generic.List<ToolBarInfo.Item>();
			floatList = new System.Collections.Generic.List<ToolBarInfo.Item>();
			// Stays off until Load or ImportFloatingSetting sets it.
			ShowFloating = false;
		}

		/// <summary>設定バージョンを取得します。</summary>
		public int SettingVersion
		{
			get	{ return version; }
		}

		/// <summary>選択項目のリストを取得します。</summary>
		public System.Collections.Generic.List<ToolBarInfo.Item> Items
		{
			// Returns the live list, so edits made through it are what Save writes.
			get { return list; }
		}

		/// <summary>フロートアイテムのリストを取得します。</summary>
		public System.Collections.Generic.List<ToolBarInfo.Item> FloatItems
		{
			get { return floatList; }
		}

		/// <summary>設定ファイルからロードします。</summary>
		/// <param name="filename">ロードする設定の名前。</param>
		public void Load(string filename)
		{
			// The fixed key "ToolBarInfo" prefixes every value, matching Save(filename), so a file
			// written by one is read by the other.
			var settingsProvider = new SettingsProvider();
			settingsProvider.Load(filename);
			Load(settingsProvider, "ToolBarInfo");
		}

		/// <summary>指定されたキーを使用して、個々の値を渡し、指定された設定ファイルから項目をロードします。</summary>
		/// <param name="settingsProvider">項目を読み込む設定ファイル。</param>
		/// <param name="key">名前空間を表す文字列で、sectionName と ValueName 値でした。</param>
		public void Load(SettingsProvider settingsProvider, string key)
		{
			ToolBarInfo.Item item, floatItem;
			string floatItemKey, valueKey, text, id;
			string showTextKey, showImageKey, idModKey, textKey, showFloaingKey;
			int i, j, itemCount, floatItemCount;
			bool showText, showImage, showFloating;

			text = null;
			id = null;
			floatItem = null;
			item = null;

			//リストをクリア
			list.Clear();
			// Both lists are emptied first, so a count of 0 leaves them empty instead of keeping
			// old items.
			floatList.Clear();

			//バージョン情報の読込
			int ver = 0;
			string versionKey = key + ".Version";
			// ver starts at 0, so if GetValue leaves it untouched for a missing key, version
			// becomes 0, which ImportFloatingSetting treats as old settings.
			settingsProvider.GetValue(versionKey, ref ver);
			version = ver;

			//メニューアイテム数の読込
			itemCount = 0;
			valueKey = key + ".ItemCount";
			settingsProvider.GetValue(valueKey, ref itemCount);

			//メニューアイテムの読込
			i = 0;
			if (0 < itemCount) {
				do {
					// Keys are key + ".Item" + index + field, e.g. with key "ToolBarInfo" the
					// first item's ID is read from "ToolBarInfo.Item0.ID"; Save uses the same
					// pattern.
					string itemKey = "." + "Item" + i.ToString();

					item = new ToolBarInfo.Item();
					//メニューアイテム

					id = "";
					idModKey = key + itemKey + ".ID";
					settingsProvider.GetValue(idModKey,	ref id);
					item.ID = id;

					showImage = false;
					showImageKey = key + itemKey + ".ShowImage";
					settingsProvider.GetValue(showImageKey,	ref showImage);
					item.ShowImage = showImage;

					showText = false;
					showTextKey = key + itemKey + ".ShowText";
					settingsProvider.GetValue(showTextKey, ref showText);
					item.ShowText = showText;

					text = "";
					textKey = key + itemKey + ".Text";
					settingsProvider.GetValue(textKey, ref text);
					item.Text = text;

					//リストへ追加
					list.Add(item);

					//カウンタをインクリメントして循環を続ける
					i = i + 1;
				} while (i < itemCount);
			}

			//フロートメニューアイテム数の読込
			floatItemCount = 0;
			valueKey = key + ".FloatItemCount";
			settingsProvider.GetValue(valueKey, ref floatItemCount);

			//フロートメニューアイテムの読込
			j = 0;
			if (0 < floatItemCount) {
				do {
					// Floating items use ".FloatItem" + index, e.g. "ToolBarInfo.FloatItem0.Text",
					// so their keys never coincide with the ".Item" keys.
					string floatItemKey2 = $".FloatItem{j}";

					floatItem = new ToolBarInfo.Item();
					//メニューアイテム

					id = "";
					idModKey = key + floatItemKey2 + ".ID";
					settingsProvider.GetValue(idModKey, ref id);
					floatItem.ID = id;

					showImage = false;
					showImageKey = key + floatItemKey2 + ".ShowImage";
					settingsProvider.GetValue(showImageKey, ref showImage);
					floatItem.ShowImage = showImage;

					showText = false;
					showTextKey = key + floatItemKey2 + ".ShowText";
					settingsProvider.GetValue(showTextKey, ref showText);
					floatItem.ShowText = showText;

					text = "";
					textKey = key + floatItemKey2 + ".Text";
					settingsProvider.GetValue(textKey, ref text);
					floatItem.Text = text;

					//リストへ追加
					floatList.Add(floatItem);

					//カウンタをインクリメントして循環を続ける
					j = j + 1;
				} while (j < floatItemCount);
			}

			//フロートメニューの表示／非表示
			showFloating = false;
			showFloaingKey = key + ".ShowFloating";
			settingsProvider.GetValue(showFloaingKey, ref showFloating);
			ShowFloating = showFloating;

			System.GC.KeepAlive(this);
		}

		/// <summary>指定されたファイルに現在の設定プロジェクト プロパティを保存します。</summary>
		/// <param name="filename">ツールバーの状態が保存されるファイル。</param>
		public void Save(string filename)
		{
			// The provider is filled first and saved to the file afterwards, so the file is
			// written only once every value has been set.
			var settingsProvider = new SettingsProvider();
			Save(settingsProvider, "ToolBarInfo");
			settingsProvider.Save(filename);
			System.GC.KeepAlive(this);
		}

		/// <summary>指定したキーを使用して、個々の値を渡し、現在のフロート メニュー項目を指定された設定ファイルに保存します。</summary>
		/// <param name="settingsProvider">フロート メニュー項目が保存される設定ファイル。</param>
		/// <param name="key">名前空間を表す文字列で、sectionName と ValueName 値でした。</param>
		public void Save(SettingsProvider settingsProvider, string key)
		{
			int i, j;
			string floatItemKey, valueKey, text, id;
			string showTextKey, showImageKey, idModKey, textKey, showFloatingKey;
			ToolBarInfo.Item item, floatItem;
			string versionKey;
			int itemCount, floatItemCount;
			bool showText, showImage, showFloating;

			//バージョン情報
			versionKey = key + ".Version";
			// The constant Version, 2, is written rather than the loaded version, so settings
			// loaded as version 1 are stored as version 2 on the next save.
			settingsProvider.SetValue(versionKey, Version);

			//メニューアイテム数の保存
			itemCount = list.Count;
			// Load reads this count to know how many Item keys to fetch, so it must match the
			// indices written below.
			valueKey = key + ".ItemCount";
			settingsProvider.SetValue(valueKey, itemCount);

			//メニューアイテムの保存
			i = 0;
			// The loop runs only for a non-empty list, because the do-while body would otherwise
			// read list[0].
			if (0 < list.Count) {
				do {
					item = list[i];
					string itemKey = "." + "Item" + i.ToString();
					//メニューアイテム

					id = item.ID;
					idModKey = key + itemKey + ".ID";
					settingsProvider.SetValue(idModKey, id);

					showImage = item.ShowImage;
					showImageKey = key + itemKey + ".ShowImage";
					settingsProvider.SetValue(showImageKey, showImage);

					showText = item.ShowText;
					showTextKey = key + itemKey + ".ShowText";
					settingsProvider.SetValue(showTextKey, showText);

					text = item.Text;
					textKey = key + itemKey + ".Text";
					settingsProvider.SetValue(textKey, text);

					//カウンタをインクリメントして循環を続ける
					i = i + 1;
				} while (i < list.Count);
			}

			//フロートメニューアイテム数の保存
			floatItemCount = floatList.Count;
			valueKey = key + ".FloatItemCount";
			settingsProvider.SetValue(valueKey, floatItemCount);

			//フロートメニューアイテムの保存
			j = 0;
			if (0 < floatList.Count) {
				do {
					floatItem = floatList[j];
					// Same key pattern as Load, e.g. the second floating item's flag goes to key +
					// ".FloatItem1.ShowImage".
					string floatItemKey2 = $".FloatItem{j}";
					//メニューアイテム

					id = floatItem.ID;
					idModKey = key + floatItemKey2 + ".ID";
					settingsProvider.SetValue(idModKey,	id);

					showImage = floatItem.ShowImage;
					showImageKey = key + floatItemKey2 + ".ShowImage";
					settingsProvider.SetValue(showImageKey,	showImage);

					showText = floatItem.ShowText;
					showTextKey = key + floatItemKey2 + ".ShowText";
					settingsProvider.SetValue(showTextKey, showText);

					text = floatItem.Text;
					textKey = key + floatItemKey2 + ".Text";
					settingsProvider.SetValue(textKey, text);

					//カウンタをインクリメントして循環を続ける
					j = j + 1;
				} while (j < floatList.Count);
			}

			//フロートメニューの表示／非表示
			showFloating = ShowFloating;
			showFloatingKey = key + ".ShowFloating";
			settingsProvider.SetValue(showFloatingKey, showFloating);

			System.GC.KeepAlive(this);
		}

		/// <summary>指定されたストリームから設定を読み込みます。</summary>
		/// <param name="stream">ロードする項目を含んでいるストリーム。</param>
		public void Read(System.IO.Stream stream)
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			// Mirrors Load(filename) with a stream source and the same "ToolBarInfo" key.
			settingsProvider.Read(stream);
			Load(settingsProvider, "ToolBarInfo");
		}
		
		/// <summary>項目を指定したストリームに保存します。</summary>
		/// <param name="stream">現在の設定項目が書込む出力ストリーム。</param>
		public void Write(System.IO.Stream stream)
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			Save(settingsProvider, "ToolBarInfo");
			settingsProvider.Write(stream);
			System.GC.KeepAlive(this);
		}

		/// <summary>フロートアイテムの設定を外部から取り込みます。</summary>
		/// <param name="newInfo">新しいツールバー項目。</param>
		public void ImportFloatingSetting(ToolBarInfo newInfo)
		{        
			// The flag and floating items are taken only when newInfo came from version 2 or later
			// settings and this instance from version 1 or earlier, e.g. this.version 1 and
			// newInfo.version 2; otherwise nothing changes. Items and this.version are left
			// untouched either way.
			if ((newInfo.version >= 2) &&
				(version <= 1)) {
				ShowFloating = newInfo.ShowFloating;

				floatList.Clear();
				System.Collections.Generic.List<ToolBarInfo.Item>.Enumerator enumerator = newInfo.floatList.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						ToolBarInfo.Item item = enumerator.Current;
						// Items are cloned so later edits to newInfo do not reach this toolbar.
						floatList.Add(item.Clone());
					} while (enumerator.MoveNext());
				}
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>ツールバーアイテムに反映されている旧コマンドからを置き換えます。</summary>
		public void Convert2026ToolBarInfo()
		{
			ToolBarInfo.Item item, floatItem;

			// Applies the same two renames as Convert2026RibbonInfo to the main list and then the
			// floating list; e.g. an item with ID "Cmd.Drawing.PropertyImport.DordeNo" becomes
			// "Cmd.Drawing.DordeNoImport", and other IDs stay as they are.
			System.Collections.Generic.List<ToolBarInfo.Item>.Enumerator enumerator1 = list.GetEnumerator();
			if (enumerator1.MoveNext())
			{
				do
				{
					floatItem = enumerator1.Current;
					if (floatItem.ID == "Cmd.Drawing.PropertyImport.DordeNo")
					{
						floatItem.ID = "Cmd.Drawing.DordeNoImport";
					}

					if (floatItem.ID == "Cmd.Drawing.PropertyImport.CheX")
					{
						floatItem.ID = "Cmd.Drawing.CheXImport";
					}
				} while (enumerator1.MoveNext());
			}
			System.Collections.Generic.List<ToolBarInfo.Item>.Enumerator enumerator2 = floatList.GetEnumerator();
			if (enumerator2.MoveNext())
			{
				do
				{
					item = enumerator2.Current;
					if (item.ID == "Cmd.Drawing.PropertyImport.DordeNo")
					{
						item.ID = "Cmd.Drawing.DordeNoImport";
					}

					if (item.ID == "Cmd.Drawing.PropertyImport.CheX")
					{
						item.ID = "Cmd.Drawing.CheXImport";
					}
				} while (enumerator2.MoveNext());
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>ツールバーのメニューアイテムクラスです。</summary>
		public class Item
		{
			/// <summary>ツールバーアイテムの名前空間を示す文字列を取得または設定します。</summary>
			/// <value>ツールバーアイテムの名前空間を示す<see cref="T:System.String"/>値。</value>
			public string ID;

			/// <summary>ツールバーアイテムに表示される画像を取得または設定します。</summary>
			/// <value>表示される画像を示す<see cref="T:System.Boolean"/>値。</value>
			public bool ShowImage;

			/// <summary>ツールバーアイテムに表示される文字を取得または設定します。</summary>
			/// <value>表示される文字を示す<see cref="T:System.Boolean"/>値。</value>
			public bool ShowText;

			/// <summary>ツールバーアイテムに表示される文字列を取得または設定します。</summary>
			/// <value>表示される文字列を示す<see cref="T:System.String"/>値。</value>
			public string Text;

			/// <summary>現在の<see cref="Item"/>インスタンスの複製を作成します。</summary>
			/// <returns><see cref="Item"/>に設定する複製インスタンス</returns>
			public ToolBarInfo.Item Clone()
			{
				// Copies the four fields into a new Item; strings are immutable, so the copy can
				// be edited independently.
				ToolBarInfo.Item item = new ToolBarInfo.Item();
				item.ID = ID;
				item.ShowImage = ShowImage;
				item.ShowText = ShowText;
				item.Text = Text;
				return item;
			}
		}
	}
}
