/*
 * Holds a named, ordered list of marker management tabs and the ways to edit, copy, compare and
 * store that list. Two storage routes, Load/Save through a SettingsProvider and Read/Write through
 * a DictionaryReader/DictionaryWriter, use the same key layout: the name under baseKey.Name, the
 * tab count under baseKey.TabCount, and each tab under baseKey.Tab.i, with i running from 0. Each
 * tab writes its own sub-keys below that prefix. The edit methods check an index before using it
 * and do nothing when it is out of range, so bad input never throws from here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValleLia.Tools
{
	/// <summary>
	/// マーカー管理区分
	/// </summary>
	public class MarkerManagementClassification
	{
		/// <summary>名称</summary>
		private string					name;
		/// <summary>マーカー管理タブリスト</summary>
		private List<MarkerManagementTab> tabs;

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MarkerManagementClassification()
		{
			// The list exists from construction on, so Count, the indexers and the edit methods
			// can run before anything is loaded.
			tabs = new List<MarkerManagementTab>();
		}
		#endregion // コンストラクタ

		#region プロパティ
		/// <summary>
		/// 名称
		/// </summary>
		/// <value>名称</value>
		public string Name
		{
			[DebuggerStepThrough]	get { return name; }
			[DebuggerStepThrough]	set { name = value; }
		}

		/// <summary>
		/// マーカー管理タブ数
		/// </summary>
		/// <value>マーカー管理タブ数</value>
		public int Count
		{
			[DebuggerStepThrough]	get { int ret = tabs.Count;  GC.KeepAlive(this);  return ret; }
		}

		/// <summary>
		/// 指定した名称のマーカー管理タブ
		/// </summary>
		/// <param name="tabName">タブ名</param>
		/// <value>マーカー管理タブ</value>
		/// <remarks>該当するタブが無い場合はnullを返す</remarks>
		public MarkerManagementTab this[string tabName]
		{
			get
			{
				// A null or empty name never matches, even when a tab itself has an empty name.
				if (string.IsNullOrEmpty(tabName)) {
					GC.KeepAlive(this);
					return null;
				}
				// foreach over this goes through GetEnumerator on the inner list and casts each
				// item to MarkerManagementTab. Only the first tab with the name is returned; Load,
				// Read and RenameTab do not keep names unique.
				foreach(MarkerManagementTab tab in this) {
					if (tab.Name == tabName) {
						return tab;
					}
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// index番目のマーカー管理タブ
		/// </summary>
		/// <param name="index">index</param>
		/// <value>マーカー管理タブ</value>
		/// <remarks>indexが不正の場合はnullを返す</remarks>
		public MarkerManagementTab this[int index]
		{
			[DebuggerStepThrough]
			get
			{
				// An out-of-range index returns null rather than throwing, so callers must check
				// for null.
				if (index >= 0  &&  index < tabs.Count) {	// indexが有効値の場合
					MarkerManagementTab ret = tabs[index];
					GC.KeepAlive(this);
					return ret;
				}
				GC.KeepAlive(this);
				return null;
			}
		}
		#endregion // プロパティ

		#region 入出力
		/// <summary>
		/// 設定の読み込み
		/// </summary>
		/// <param name="baseKey">基底のキー</param>
		/// <param name="settings">設定ファイル情報</param>
		/// <returns>true:成功, false:失敗</returns>
		public bool Load(string baseKey , SettingsProvider settings)
		{
			// The old tabs are cleared first so they cannot mix with the loaded ones. The name is
			// whatever GetValue leaves in tmp, which starts as an empty string.
			tabs.Clear();

			// 名称
			{
				string tmp = "";	// 作業用
				string key;	// キー
				key = baseKey + ".Name";
				settings.GetValue( key , ref tmp);
				name = tmp;
			}
			// マーカー管理タブリスト
			{
				int count = 0;	// マーカー管理タブ数
				string key;	// キー
				key = baseKey + ".TabCount";
				settings.GetValue( key , ref count);
				// A tab whose Load returns false is skipped, so the list is packed. For example,
				// with a TabCount of 3 and Tab.1 failing, Tab.0 and Tab.2 end up at positions 0
				// and 1.
				for (int i = 0; i < count; i++) {
					// マーカー管理タブ
					{
						MarkerManagementTab tab = new MarkerManagementTab();	// マーカー管理タブ
						if (tab.Load( baseKey + ".Tab." + i , settings )) {
							tabs.Add( tab );
						}
					}
				}
			}
			GC.KeepAlive(this);
			// The result is true whatever the settings held.
			return true;
		}

		/// <summary>
		/// 設定の保存
		/// </summary>
		/// <param name="baseKey">基底のキー</param>
		/// <param name="settings">設定ファイル情報</param>
		public void Save(string baseKey , SettingsProvider settings)
		{
			// 名称
			{
				string tmp = name;
				string key;	// キー
				key = baseKey + ".Name";
				settings.SetValue( key , tmp);
			}
			// マーカー管理タブリスト
			{
				int count = 0;	// マーカー管理タブ数
				{
					// The count is written before the tabs because Load reads it first to know how
					// many Tab.i prefixes to visit. tabIndex numbers the tabs from 0 in list
					// order.
					count = tabs.Count;
					string key;	// キー
					key = baseKey + ".TabCount";
					settings.SetValue( key , count);
				}
				int tabIndex = 0;
				foreach (MarkerManagementTab tab in this) {
					// マーカー管理タブ
					{
						tab.Save( baseKey + ".Tab." + tabIndex , settings );
					}
					tabIndex++;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 読込
		/// </summary>
		/// <param name="reader">辞書リーダー</param>
		/// <param name="key">親のキー</param>
		public void Read(DictionaryReader reader , string key)
		{
			tabs.Clear();

			// 名称
			{
				name = "";
				reader.ReadString( key + ".Name" , ref name);
			}
			// マーカー管理タブリスト
			{
				int count = 0;	// マーカー管理タブ数
				reader.ReadInt32( key + ".TabCount" , ref count);
				// Unlike Load, every tab is added here, with no success check.
				for (int i = 0; i < count; i++) {
					// マーカー管理タブ
					{
						MarkerManagementTab tab = new MarkerManagementTab();	// マーカー管理タブ
						tab.Read( reader, key + ".Tab." + i );
						tabs.Add( tab );
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 書込
		/// </summary>
		/// <param name="writer">辞書ライター</param>
		/// <param name="key">親のキー</param>
		public void Write(DictionaryWriter writer , string key)
		{
			// 名称
			{
				string tmp = name;
				writer.WriteString( key + ".Name" , tmp);
			}
			// マーカー管理タブリスト
			{
				writer.WriteInt32( key + ".TabCount" , tabs.Count);
				int tabIndex = 0;
				foreach (MarkerManagementTab tab in this) {
					// マーカー管理タブ
					{
						tab.Write( writer , key + ".Tab." + tabIndex);
					}
					tabIndex++;
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // 入出力

		#region コピー
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="source">コピー元</param>
		public void Copy(MarkerManagementClassification source)
		{
			name = source.name;
			// A new list is built and each tab is copied with its own Copy, so a later edit to a
			// tab on either side does not show up on the other.
			tabs = new List<MarkerManagementTab>();
			foreach (MarkerManagementTab sourceTab in source.tabs) {
				MarkerManagementTab tab = new MarkerManagementTab();
				tab.Copy(sourceTab);
				tabs.Add(tab);
			}
			GC.KeepAlive(this);
		}
		#endregion // コピー

		#region 比較
		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="source">比較対象</param>
		/// <returns>true:一致, false:不一致</returns>
		public bool Equals(MarkerManagementClassification source)
		{
			// The names are compared by value, then the counts, then each tab in order, so the
			// same tabs in a different order count as unequal.
			if (name != source.name) {
				GC.KeepAlive(this);
				return false;
			}
			int sourceTabCount = source.tabs.Count;
			if (tabs.Count != sourceTabCount) {
				GC.KeepAlive(this);
				return false;
			}
			for (int i = 0; i < tabs.Count; i++) {
				List<MarkerManagementTab> list = source.tabs;
				if (!tabs[i].Equals(list[i])) {
					GC.KeepAlive(this);
					return false;
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		#endregion // 比較

		#region 列挙子
		/// <summary>
		/// 列挙子を取得する
		/// </summary>
		/// <returns>列挙子</returns>
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator ret = tabs.GetEnumerator();
			GC.KeepAlive(this);
			return ret;
		}
		#endregion // 列挙子

		#region 編集メソッド
		/// <summary>
		/// タブ名リストを取得する
		/// </summary>
		/// <returns>タブ名リスト</returns>
		public List<string> GetTabList()
		{
			List<string> list = new List<string>();
			foreach(MarkerManagementTab tab in this) {
				list.Add(tab.Name);
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// タブを追加する
		/// </summary>
		/// <param name="newName">新しいタブの名称</param>
		/// <returns>挿入位置</returns>
		public int AddTab(string newName)
		{
			// A name that is already in use returns -1 and adds nothing. A null or empty name
			// never matches in the indexer, so such names can be added more than once.
			if (this[newName] != null) {	// すでに存在する場合
				return -1;	// 戻る
			}
			MarkerManagementTab tab = new MarkerManagementTab();	// マーカー管理タブ
			tab.Name = newName;
			tabs.Add( tab );
			GC.KeepAlive(this);
			// The new tab is appended, so its index is Count - 1.
			return this.Count - 1;
		}

		/// <summary>
		/// 指定のインデックスのタブ名を変更する
		/// </summary>
		/// <param name="index">タブのインデックス</param>
		/// <param name="newName">新しいタブの名称</param>
		public void RenameTab(int index, string newName)
		{
			if (index >= 0  &&  index < tabs.Count) {	// 指定のインデックスが存在する場合
				// The new name is not checked against the other tabs.
				this[index].Name = newName;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定のインデックスのタブを削除する
		/// </summary>
		/// <param name="index">タブのインデックス</param>
		public void RemoveTab(int index)
		{
			if (index >= 0  &&  index < tabs.Count) {	// 指定のインデックスが存在する場合
				tabs.RemoveAt(index);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// タブを移動する
		/// </summary>
		/// <param name="beforeIndex">移動前のインデックス</param>
		/// <param name="afterIndex">移動後のインデックス</param>
		public void MoveTab(int beforeIndex, int afterIndex)
		{
			// Both indices must be valid positions now, and afterIndex is a position in the list
			// after the removal. With tabs A,B,C,D, MoveTab(0,2) removes A to get B,C,D, then
			// inserts it at 2 to get B,C,A,D.
			if (beforeIndex >= 0  &&  beforeIndex < tabs.Count  &&   afterIndex >= 0  &&  afterIndex < tabs.Count) {	// 指定のインデックスが存在する場合
				MarkerManagementTab tab = this[beforeIndex];
				tabs.RemoveAt(beforeIndex);
				tabs.Insert(afterIndex, tab);
			}
			GC.KeepAlive(this);
		}
		#endregion // 編集メソッド
	}
}
