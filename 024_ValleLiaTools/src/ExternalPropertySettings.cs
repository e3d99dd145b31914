/*
 * Keeps an ordered list of external property link settings, a shared list of property names to
 * hide, and a format version. The data is persisted either through
 * DictionaryReader/DictionaryWriter, which also carry the hidden names, or through
 * SettingsProvider files, which carry only the version and the settings. Both read paths refill
 * the list and then call Convert to upgrade by the stored version. The name, count and lookup
 * methods all go through GetSettings. A document that disables the external property command
 * therefore hides settings that are Loaded and NotOutput from all of them.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>外部プロパティ結合の設定クラス。</summary>
	/// <remarks>保存・読み込みはこのクラスで行う。</remarks>
	[Serializable]
	public class ExternalPropertySettings
	{
		/// <summary>データ格納用のMapオブジェクトのバージョン。</summary>
		private const int LatestVersion = 5;

		/// <summary>バージョンナンバー。</summary>
		private int version;

		/// <summary>共通指定 : 非表示にするプロパティ名。</summary>
		private StringCollection commonDisableEntities;

		/// <summary>外部プロパティ結合の設定リスト。</summary>
		private List<ExternalPropertySetting> settingList;

		/// <summary>コンストラクタ。</summary>
		public ExternalPropertySettings()
		{
			// New objects start at LatestVersion. Read and Load overwrite it with the stored
			// number so Convert can pick the upgrades that apply.
			this.version = LatestVersion;
			this.commonDisableEntities = new StringCollection();
			this.settingList = new List<ExternalPropertySetting>();
		}

		#region プロパティ
		/// <summary>バージョンナンバー。</summary>
		public int Version
		{
			get { return this.version; }
		}

		public StringCollection CommonDisableEntities
		{
			// Returns a new empty collection if the field is null, which Copy leaves when the
			// source has none.
			get
			{
				if( this.commonDisableEntities == null ) {
					this.commonDisableEntities = new StringCollection();
				}
				return this.commonDisableEntities;
			}
		}
		#endregion

		#region メソッド
		/// <summary>設定リストを戻す。</summary>
		/// <remarks>外部プロパティ結合が行えない場合は、未結合の設定結果を返す。</remarks>
		/// <param name="doc">カレントドキュメント。</param>
		public ExternalPropertySetting[] GetSettings( Document doc )
		{
			// With no document, or one where external property commands are allowed, every setting
			// is returned. Otherwise settings that are Loaded and marked NotOutput are left out.
			// Each call returns a new array, but its elements are the stored objects.
			if( doc != null ) {
				if( doc.IsDisableExternalPropertyCommand() ) {
					List<ExternalPropertySetting> list = new List<ExternalPropertySetting>();
					foreach( ExternalPropertySetting elm in this.settingList ) {
						if( elm.Status != ExternalPropertySetting.ReferenceStatus.Loaded || !( elm.NotOutput ) ) {
							list.Add( elm );
						}
					}
					var result = list.ToArray();
					GC.KeepAlive( this );
					return result;
				}

				{
					var result = this.settingList.ToArray();
					GC.KeepAlive( this );
					return result;
				}
			}
			{
				var result = this.settingList.ToArray();
				GC.KeepAlive( this );
				return result;
			}
		}

		/// <summary>リストの数を戻す。</summary>
		/// <param name="doc">カレントドキュメント。</param>
		public int GetCount( Document doc )
		{
			// Counts after the same document filter, so the result can be smaller than the stored
			// list.
			return this.GetSettings( doc ).Length;
		}

		/// <summary>設定リストをクリアする。</summary>
		public void Clear()
		{
			this.settingList.Clear();
			GC.KeepAlive( this );
		}

		/// <summary>設定リストに追加する。</summary>
		/// <param name="setting">外部プロパティの設定。</param>
		public void Add( ExternalPropertySetting setting )
		{
			this.settingList.Add( setting );
			GC.KeepAlive( this );
		}

		/// <summary>設定リストの名前リストを戻す。</summary>
		/// <param name="doc">カレントドキュメント。</param>
		public string[] GetNames( Document doc )
		{
			ExternalPropertySetting[] list = this.GetSettings( doc );
			string[] result = new string[list.Length];
			for( int i = 0; i < list.Length; i++ ) {
				result[i] = list[i].Name;
			}
			return result;
		}

		/// <summary>設定リストの名前リストを戻す。</summary>
		/// <param name="doc">カレントドキュメント。</param>
		/// <returns>設定リストの数分のリスト。</returns>
		public string[] GetEnabledNames( Document doc )
		{
			ExternalPropertySetting[] list = this.GetSettings( doc );
			ExternalPropertySetting setting;
			var result = new List<string>();
			for( int i = 0; i < list.Length; i++ ) {
				setting = list[i];
				// Only None (not referenced) and Loaded count as enabled; any other status, such as Disabled, is
				// left out.
				switch( setting.Status ) {
					case ExternalPropertySetting.ReferenceStatus.None: // 非参照
					case ExternalPropertySetting.ReferenceStatus.Loaded: // 参照
						result.Add( setting.Name );
						break;
				}
			}
			var res = result.ToArray();
			GC.KeepAlive( this );
			return res;
		}

		/// <summary>設定リストから、指定した名前の設定を戻す。</summary>
		/// <param name="doc">カレントドキュメント。</param>
		public ExternalPropertySetting GetSetting( Document doc, string name )
		{
			ExternalPropertySetting[] list = this.GetSettings( doc );
			for( int i = 0; i < list.Length; i++ ) {
				ExternalPropertySetting setting = list[i];
				// Returns the first setting whose Name matches exactly (ordinal, case-sensitive).
				// Returns null when none matches or when GetSettings filters the match out.
				if( setting.Name == name ) {
					return setting;
				}
			}
			GC.KeepAlive( this );
			return null;
		}

		/// <summary>プロパティ名辞書を得る。</summary>
		public void GetLoadedPropatyName( Document doc, ExternalPropertyCategoryType type, LoadedExternalPropertyNames namesDictionary )
		{
			ExternalPropertySetting setting;
			ExternalPropertyItem item;
			ExternalPropertySetting[] list = this.GetSettings( doc );
			for( int i = 0; i < list.Length; i++ ) {
				setting = list[i];
				// Only Loaded settings of the requested category contribute. Names of enabled,
				// loaded items are merged into the entry for the setting's Name without
				// duplicates, and entries already in the dictionary are extended, not replaced.
				if( setting.Status == ExternalPropertySetting.ReferenceStatus.Loaded && setting.CategoryType == type ) {
					// 結合済み辞書にカテゴリを登録
					if( !namesDictionary.ContainsKey( setting.Name ) ) {
						namesDictionary[setting.Name] = new StringCollection();
					}
					var names = namesDictionary[setting.Name];
					foreach( var itemElm in setting.Items ) {
						item = itemElm;
						if( item.Enabled && item.Loaded && !names.Contains( item.Name ) ) {
							names.Add( item.Name );
						}
					}
				}
			}
			GC.KeepAlive( this );
		}

		/// <summary>クローンを作る。</summary>
		public ExternalPropertySettings Clone()
		{
			ExternalPropertySettings dest = new ExternalPropertySettings();
			dest.Copy( this );
			return dest;
		}

		/// <summary>インスタンスをコピーする。</summary>
		public void Copy( ExternalPropertySettings source )
		{
			this.version = source.version;

			var disableEntities = source.commonDisableEntities;
			if( disableEntities != null ) {
				// Hidden names are taken through Clone, and each setting through a new
				// ExternalPropertySetting filled by its Copy. The list is cleared first, so
				// copying never appends to existing entries.
				this.commonDisableEntities = disableEntities.Clone();
			}
			else {
				this.commonDisableEntities = null;
			}

			//setting
			this.settingList.Clear();
			for( int i = 0; i < source.settingList.Count; i++ ) {
				ExternalPropertySetting setting = source.settingList[i];
				var dest = new ExternalPropertySetting();
				dest.Copy( setting );
				this.settingList.Add( dest );

			}
			GC.KeepAlive( this );
		}

		/// <summary>インスタンスの内容が等しいかを判断する。</summary>
		public bool IsEqual( ExternalPropertySettings source )
		{
			if( source == null ) {
				// A null source counts as equal only to an empty settings list, whatever the
				// version and hidden names.
				bool result = this.settingList.Count == 0;
				GC.KeepAlive( this );
				return result;
			}

			// settings
			var count = source.settingList.Count;
			if( this.settingList.Count != count ) {
				GC.KeepAlive( this );
				return false;
			}
			// Settings are compared pairwise in order, so the same settings in a different order
			// are not equal. Version and hidden names are checked only after them.
			for( int i = 0; i < this.settingList.Count; i++ ) {
				var setting = this.settingList[i];
				var tag = source.settingList[i];
				if( !setting.IsEqual( tag ) ) {
					return false;
				}
			}

			if( this.version != source.version ) {
				return false;
			}

			if( !( StringCollection.IsEqual( this.commonDisableEntities, source.commonDisableEntities ) ) ) {
				GC.KeepAlive( this );
				return false;
			}

			return true;
		}

		/// <summary>MAPから設定を読み込む。</summary>
		public void Read( DictionaryReader reader, string key )
		{
			this.settingList.Clear();
			GC.KeepAlive( this );
			// Version starts at 1 before reading, so Convert treats the data as the oldest format
			// unless the reader supplies a value.
			this.version = 1;
			reader.ReadInt32( key + "Version", ref this.version );

			if( this.commonDisableEntities == null ) {
				this.commonDisableEntities = new StringCollection();
			}
			var commonDisableEntitiesCount = 0;
			reader.ReadInt32( key + "DisableEntitiesCount", ref commonDisableEntitiesCount );
			string entities;
			for( int i = 0; i < commonDisableEntitiesCount; i++ ) {
				entities = "";
				reader.ReadString( key + "DisableEntities" + i, ref entities );
				// Empty and repeated names are skipped. Names already in the collection stay,
				// because it is not cleared on this path.
				if( !string.IsNullOrEmpty( entities ) && !( this.commonDisableEntities.Contains( entities ) ) ) {
					this.commonDisableEntities.Add( entities );
				}
			}

			var count = 0;
			reader.ReadInt32( key + "Count", ref count );
			ExternalPropertySetting setting;
			String suffix;
			for( int i = 0; i < count; i++ ) {
				setting = new ExternalPropertySetting();
				suffix = ".";
				// Each setting reads its own keys under the key, the index and a dot; for example,
				// key "EP" gives "EP0.", "EP1." and so on.
				setting.Read( reader, key + i + suffix );
				this.settingList.Add( setting );
				GC.KeepAlive( this );
			}

			// Runs after all settings are read, because each upgrade acts on every setting
			// according to the stored version.
			this.Convert();
		}

		/// <summary>MAPに設定を書き込む。</summary>
		public void Write( DictionaryWriter writer, string key )
		{
			// LatestVersion is written rather than this.version, so data read back skips every
			// Convert step.
			writer.WriteInt32( key + "Version", LatestVersion );

			var commonDisableEntities = this.commonDisableEntities;
			if( commonDisableEntities != null ) {
				var i = 0;
				foreach( string entity in commonDisableEntities ) {
					writer.WriteString( key + "DisableEntities" + i, entity );
					i++;
				}
				// The count is written after the names, so it equals the number actually written.
				// A null list writes 0.
				writer.WriteInt32( key + "DisableEntitiesCount", i );
			}
			else {
				writer.WriteInt32( key + "DisableEntitiesCount", 0 );
			}

			writer.WriteInt32( key + "Count", this.settingList.Count );
			string suffix;
			for( int i = 0; i < this.settingList.Count; i++ ) {
				suffix = ".";
				this.settingList[i].Write( writer, key + i + suffix );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Reads a settings file into a new SettingsProvider. If that fails, returns false and
		/// leaves this object unchanged; otherwise loads from the empty key prefix.
		/// </summary>
		public bool Load( string filename, string basePath, string service )
		{
			var setting = new SettingsProvider();
			if( !setting.Load( filename ) ) {
				GC.KeepAlive( this );
				return false;
			}
			this.Load( "", setting, basePath, service );
			return true;
		}

		/// <summary>ファイルから設定を読み込む。</summary>
		public void Load( string key, SettingsProvider settings, string basePath, string service )
		{
			this.settingList.Clear();
			GC.KeepAlive( this );
			int version = 1;
			settings.GetValue( key + "Version", ref version );
			this.version = version;
			string suffix;

			if( this.commonDisableEntities == null ) {
				this.commonDisableEntities = new StringCollection();
			}
			// Save(key, ...) writes no hidden names, so this path empties the shared list instead
			// of reading it.
			this.commonDisableEntities.Clear();
			var count = 0;
			settings.GetValue( key + "Count", ref count );
			ExternalPropertySetting setting;
			for( int i = 0; i < count; i++ ) {
				setting = new ExternalPropertySetting();
				suffix = ".";
				setting.Load( key + i + suffix, settings, basePath, service );
				this.settingList.Add( setting );
				GC.KeepAlive( this );
			}

			this.Convert();
		}

		/// <summary>
		/// Fills a new SettingsProvider under the empty key prefix and returns whatever its Save
		/// reports.
		/// </summary>
		public bool Save( string filename, string basePath, string service )
		{
			var setting = new SettingsProvider();
			this.Save( "", setting, basePath, service );
			var result = setting.Save( filename );
			GC.KeepAlive( this );
			return result;
		}

		/// <summary>ファイルに設定を書き込む。</summary>
		public void Save( string key, SettingsProvider settings, string basePath, string service )
		{
			// Like Write, stores LatestVersion and per-setting keys of the form key + index + ".",
			// but writes no hidden names.
			settings.SetValue( key + "Version", LatestVersion );

			settings.SetValue( key + "Count", this.settingList.Count );
			string suffix;
			for( int i = 0; i < this.settingList.Count; i++ ) {
				suffix = ".";
				this.settingList[i].Save( key + i + suffix, settings, basePath, service );
			}
			GC.KeepAlive( this );
		}

		/// <summary>バージョン1.1のキーが設定されていなかった時対応。</summary>
		public void Convert_AddNameGUIDasInitialKey()
		{
			ExternalPropertySetting setting;
			foreach( ExternalPropertySetting item in this.settingList ) {
				setting = item;
				// Applied in place to every setting; what gets added is decided by
				// Items.AddGuidItemIfNothing and Keys.AddGuidIfKeyNothing.
				setting.Items.AddGuidItemIfNothing();
				setting.Keys.AddGuidIfKeyNothing();
			}
			GC.KeepAlive( this );
		}

		/// <summary>外部プロパティ自作プログラムの下位互換対応。</summary>
		/// <remarks>参照部品情報が有効になっているとエラーになるので、参照部品情報プロパティを無効にする。</remarks>
		public void DownConvert_UnReferencePartsInfoSetting()
		{
			ExternalPropertySetting setting;
			foreach( ExternalPropertySetting item in this.settingList ) {
				setting = item;
				// Parts settings become Disabled. That drops them from GetEnabledNames, which
				// takes only None or Loaded, and from GetLoadedPropatyName, which takes only
				// Loaded.
				if( setting.CategoryType == ExternalPropertyCategoryType.Parts ) {
					setting.Status = ExternalPropertySetting.ReferenceStatus.Disabled;
				}
			}
			GC.KeepAlive( this );
		}

		/// <summary>Dropbox に対応する前の下位互換対応。</summary>
		public void DownConvert_DeleteDropboxFiles()
		{
			var list = new ExternalPropertySettings();
			ExternalPropertySetting setting;
			foreach( ExternalPropertySetting item in this.settingList ) {
				setting = item;
				if( !( setting.IsDropboxFile ) ) {
					// Kept settings go into a temporary object, and Copy then replaces this list
					// with copies of them. Copy also takes the temporary object's version
					// (LatestVersion) and its empty hidden-name list, so this call resets both.
					list.settingList.Add( setting );
					GC.KeepAlive( list );
				}
			}
			this.settingList.Clear();
			GC.KeepAlive( this );
			this.Copy( list );
		}

		/// <summary>
		/// Runs each setting's own custom property ID conversion, in list order.
		/// </summary>
		public void DownConvert_ConvertCustomProperty()
		{
			foreach( ExternalPropertySetting item in this.settingList ) {
				item.DownConvert_ConvertCustomPropertyID();
			}
			GC.KeepAlive( this );
		}

		#region private メソッド

		/// <summary>バージョナンバーでオブジェクト毎の互換性変換を行う。</summary>
		private void Convert()
		{
			// Upgrades are cumulative and run in order: version 1 or 2 gets ConvertToVer03 then
			// ConvertToVer05, version 3 or 4 gets only ConvertToVer05, and version 5 or later gets
			// none. The version field is not raised afterwards.
			if( this.version < 3 ) {
				foreach( var item in this.settingList ) {
					item.Keys.ConvertToVer03();
				}
			}
			if( this.version < 5 ) {
				foreach( var item in this.settingList ) {
					item.Keys.ConvertToVer05();
				}
			}
			GC.KeepAlive( this );
		}
		#endregion
		#endregion
	}
}
