/*
 * Keeps one named tab's ordered list of marker keys, each a pair of an external ID and an entity
 * ID held as an EntityKey in an EntityKeys collection. Load/Save store it through a
 * SettingsProvider and Read/Write through a DictionaryReader/DictionaryWriter, with the same key
 * layout: the name under key.Name, the count under key.MarkerCount, and the two IDs under
 * key.Marker.i.ExternalID and key.Marker.i.EntityID. The owning classification supplies the key
 * prefix. AddMarker and InsertMarker turn away a pair that is already present. MoveMarker finds a
 * marker through IndexOf, removes it and inserts it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValleLia.Tools
{
	/// <summary>
	/// マーカー管理タブ
	/// </summary>
	public class MarkerManagementTab
	{
		/// <summary>名称</summary>
		private string			name;
		/// <summary>マーカーリスト</summary>
		private EntityKeys		markers;

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MarkerManagementTab()
		{
			// The collection exists from construction on, so Count and the edit methods work on a
			// new tab.
			markers = new EntityKeys();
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
		/// マーカー数
		/// </summary>
		/// <value>マーカー数</value>
		public int Count
		{
			[DebuggerStepThrough]	get { int ret = markers.Count;  GC.KeepAlive(this);  return ret; }
		}

		/// <summary>
		/// index番目のマーカーキー
		/// </summary>
		/// <value>index番目のマーカーキー</value>
		/// <remarks>indexが不正の場合はEntityKey.Emptyを返す</remarks>
		public EntityKey this[int index]
		{
			[DebuggerStepThrough]
			get
			{
				// An out-of-range index returns EntityKey.Empty instead of throwing.
				if (index >= 0  &&  index < markers.Count) {	// indexが有効値の場合
					EntityKey ret = markers[index];
					GC.KeepAlive(this);
					return ret;
				}
				GC.KeepAlive(this);
				return EntityKey.Empty;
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
			// The old markers are cleared so they cannot mix with the loaded ones.
			markers.Clear();

			// 名称
			{
				string tmp = "";	// 作業用
				string key;	// キー
				key = baseKey + ".Name";
				settings.GetValue( key , ref tmp);
				name = tmp;
			}
			// マーカーリスト
			{
				int mCount = 0;	// マーカー数
				string key;	// キー
				key = baseKey + ".MarkerCount";
				settings.GetValue( key , ref mCount);
				// Each marker's two IDs start at 0 before GetValue. Whatever GetValue leaves in
				// them forms the key, and it is added with no duplicate check.
				for (int i = 0; i < mCount; i++) {
					EntityKey mKey;		// マーカーキー
					{
						UInt32 id = 0;			// ID
						UInt32 exId = 0;		// ExternalID
						key = baseKey + ".Marker." + i + ".ExternalID";
						exId = 0;
						settings.GetValue( key , ref exId);
						key = baseKey + ".Marker." + i + ".EntityID";
						id = 0;
						settings.GetValue( key , ref id);
						mKey = new EntityKey(exId, id);
					}
					markers.Add( mKey );
				}
			}

			GC.KeepAlive(this);
			// The result is true whatever the settings held, so the classification's success check
			// always passes for a tab.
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
			// マーカーリスト
			{
				// The count is stored before the markers because Load and Read use it to know how
				// many Marker.i entries to visit. index numbers the markers from 0 in list order.
				int mCount = markers.Count;
				{
					string key;	// キー
					key = baseKey + ".MarkerCount";
					settings.SetValue( key , mCount);
				}
				int index = 0;
				foreach (EntityKey mKey in markers) {
					{
						string key;	// キー
						key = baseKey + ".Marker." + index + ".ExternalID";
						// The IDs go through set_UInt32 rather than SetValue. Load reads them back
						// as UInt32 values.
						settings.set_UInt32( key , mKey.ExternalID);
					}
					{
						string key;	// キー
						key = baseKey + ".Marker." + index + ".EntityID";
						settings.set_UInt32( key , mKey.EntityID);
					}
					index++;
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
			// As in Load, the old markers are cleared, and each pair read is appended with no
			// duplicate check.
			markers.Clear();

			// 名称
			{
				name = "";
				reader.ReadString( key + ".Name" , ref name);
			}
			// マーカーリスト
			{
				int mCount = 0;	// マーカー数
				reader.ReadInt32( key + ".MarkerCount" , ref mCount);
				for (int i = 0; i < mCount; i++) {
					EntityKey mKey;		// マーカーキー
					{
						UInt32 id = 0;			// ID
						UInt32 exId = 0;		// ExternalID
						exId = 0;
						reader.ReadUInt32( key + ".Marker." + i + ".ExternalID" , ref exId);
						id = 0;
						reader.ReadUInt32( key + ".Marker." + i + ".EntityID" , ref id);
						mKey = new EntityKey(exId, id);
					}
					markers.Add( mKey );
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
			// マーカーリスト
			{
				writer.WriteInt32( key + ".MarkerCount" , markers.Count);
				int index = 0;
				foreach (EntityKey mKey in markers) {
					{
						writer.WriteUInt32( key + ".Marker." + index + ".ExternalID" , mKey.ExternalID);
					}
					{
						writer.WriteUInt32( key + ".Marker." + index + ".EntityID" , mKey.EntityID);
					}
					index++;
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
		public void Copy(MarkerManagementTab source)
		{
			name = source.name;
			// A new collection is filled from the source, so adding or removing markers on one tab
			// does not change the other tab's list.
			markers = new EntityKeys();
			markers.AddRange(source.markers);
			GC.KeepAlive(this);
		}
		#endregion // コピー

		#region 比較
		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="source">比較対象</param>
		/// <returns>true:一致, false:不一致</returns>
		public bool Equals(MarkerManagementTab source)
		{
			if (name != source.name) {
				GC.KeepAlive(this);
				return false;
			}
			int sourceMarkerCount = source.markers.Count;
			if (markers.Count != sourceMarkerCount) {
				GC.KeepAlive(this);
				return false;
			}
			// The markers are compared by position, so the same markers in a different order count
			// as unequal.
			for (int i = 0; i < markers.Count; i++) {
				EntityKey entityKey = source.markers[i];
				EntityKey entityKey2 = markers[i];
				if (!entityKey2.Equals(entityKey)) {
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
			IEnumerator ret = markers.GetEnumerator();
			GC.KeepAlive(this);
			return ret;
		}
		#endregion // 列挙子

		#region 編集メソッド
		/// <summary>
		/// マーカーを追加する
		/// </summary>
		/// <param name="marker">マーカー</param>
		/// <returns>挿入位置</returns>
		public int AddMarker(EntityKey marker)
		{
			// A pair that is already present returns -1 and adds nothing. Otherwise the marker is
			// appended, so its index is Count - 1.
			if (markers.Contains( marker.ExternalID , marker.EntityID )) {	// すでに存在する場合
				GC.KeepAlive(this);
				return -1;	// 戻る
			}
			markers.Add( marker.ExternalID , marker.EntityID );
			GC.KeepAlive(this);
			return this.Count - 1;
		}

		/// <summary>
		/// マーカーを挿入する
		/// </summary>
		/// <param name="marker">マーカー</param>
		/// <param name="index">挿入位置</param>
		/// <returns>挿入位置</returns>
		public int InsertMarker(EntityKey marker , int index)
		{
			// The same duplicate check as AddMarker. index is passed straight to the collection,
			// and on success it is returned unchanged.
			if (markers.Contains( marker.ExternalID , marker.EntityID )) {	// すでに存在する場合
				GC.KeepAlive(this);
				return -1;	// 戻る
			}
			markers.Insert( index , marker.ExternalID , marker.EntityID );
			GC.KeepAlive(this);
			return index;
		}

		/// <summary>
		/// マーカーを削除する
		/// </summary>
		/// <param name="marker">マーカー</param>
		/// <returns>true:成功, false:失敗</returns>
		public bool RemoveMarker(EntityKey marker)
		{
			bool ret = markers.Remove( marker.ExternalID , marker.EntityID );
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// すべてのマーカーを削除する
		/// </summary>
		public void RemoveAllMarker()
		{
			markers.Clear();
		}

		/// <summary>
		/// マーカーのindexを返す
		/// </summary>
		/// <param name="marker">マーカー</param>
		/// <returns>index</returns>
		public int IndexOf(EntityKey marker)
		{
			// A result of -1 means the pair is not in the list; MoveMarker relies on that value.
			int ret = markers.IndexOf( marker.ExternalID , marker.EntityID );
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// マーカーを移動する
		/// </summary>
		/// <param name="marker">マーカー</param>
		/// <param name="insertIndex">挿入位置</param>
		/// <returns>true:成功, false:失敗</returns>
		public bool MoveMarker(EntityKey marker, int insertIndex)
		{
			int orgIndex = IndexOf(marker);	// 移動対象のマーカーのindex
			if (orgIndex == -1) {	// 対象のマーカーが無かった場合
				return false;
			}
			// insertIndex is a position in the list after the removal. With A,B,C,D, moving A to 2
			// removes it to get B,C,D, then inserts it at 2 to get B,C,A,D. The marker is inserted
			// again from the IDs passed in.
			markers.RemoveAt(orgIndex);	// もとの位置のマーカーを削除する
			markers.Insert(insertIndex , marker.ExternalID, marker.EntityID);	// マーカーを挿入する
			GC.KeepAlive(this);
			return true;
		}
		#endregion // 編集メソッド
	}
}
