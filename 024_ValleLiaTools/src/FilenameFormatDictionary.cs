/*
 * Builds and persists file-name formats, each an ordered list of components that are either
 * literal text or references to link items. FilenameFormatDictionary loads link items (keyed by
 * ID) and system formats from an XML file. It then derives per-property Normal link items from two
 * prefix-type base items, using the property names it is given. FilenameFormatItem converts its
 * components to and from a single string format through StringConvert. FilenameFormatSetting pairs
 * a dictionary with user-defined formats that are saved through SettingsProvider, and Initialize
 * must run before SystemItems has content. Three DataContract classes describe the asset, scene
 * and node objects of a GLTF JSON file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ValleLia.Math;
using System.Xml.XPath;


namespace ValleLia.Tools
{
    /// <summary>
    /// ファイル名辞書を提供するのに使用されるクラスです。
    /// </summary>
	public class FilenameFormatDictionary
	{
		//--------------------------------------------------------------------------
		// << コンストラクタ >>

		/// <summary>
        /// 既定値でオブジェクトを作成します。
        /// </summary>
		public FilenameFormatDictionary()
        {
			// Both collections start empty. Until Load succeeds, DefaultFormats returns an empty
			// array and both Update methods do nothing, because FindTypeLinkItem finds no base
			// item.
			this.defaultFormats = new List<FilenameFormatItem>();
			this.linkItems = new Dictionary<string, FilenameFormatLinkItem>();
		}

		//--------------------------------------------------------------------------
		// << プロパティ >>

		/// <summary>
        /// システム化されたファイル名書式のリストを取得します。
        /// </summary>
		public FilenameFormatItem[] DefaultFormats
		{
			get
			{
                // ToArray copies the list, so callers cannot add or remove system formats. The
                // array still holds the same FilenameFormatItem instances, so editing an element
                // changes the dictionary's entry.
                FilenameFormatItem[] retValue = this.defaultFormats.ToArray();
				GC.KeepAlive(this);
				return retValue;
			}
		}

		//--------------------------------------------------------------------------
		// << パブリックメソッド >>

		/// <summary>
        /// 図面情報プロパティリンクアイテムを更新します。
        /// </summary>
        /// <param name="names">プロパティ名のリスト</param>
		public void UpdateDocumentInfoLinkItems( IEnumerable<string> names )
		{
			// The base item is the first link item of type DocumentInfoPrefix met while
			// enumerating the dictionary. Its ID is the prefix and its Name is the suffix label
			// for every generated item. Without a base item, the names are ignored entirely.
			FilenameFormatLinkItem baseItem = this.FindTypeLinkItem( FilenameFormatLinkItem.Type.DocumentInfoPrefix );
			if( baseItem != null ) {
				// Drops the Normal items generated by the previous call (their IDs start with the
				// base ID), so property names that have disappeared since then no longer show up.
				// Prefix-type items, including the base itself, survive.
				this.ClearLinkItemsStartsWith( baseItem.ID );

				foreach( string name in names ) {
					FilenameFormatLinkItem item = this.CreateLinkItem( name, baseItem );
					// Indexer assignment instead of Add means a duplicate name in the input
					// overwrites the earlier item rather than throwing. For example, a base ID of
					// "P_" and the name "Title" store the key "P_Title".
					linkItems[item.ID] = item;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
        /// 図面情報プロパティリンクアイテムを更新します。
        /// </summary>
        /// <param name="settings">カスタムプロパティ設定オブジェクト</param>
		public void UpdateDocumentInfoLinkItems( CustomPropertySettings settings )
		{
            List<string> names = new List<string>();
			// Only PropertyName is taken from each setting. The list is then handed to the
			// name-based overload, which does all the work.
			foreach( CustomPropertySetting setting in settings ) {
                names.Add(setting.PropertyName);
			}

            this.UpdateDocumentInfoLinkItems(names);
        }

        /// <summary>
        /// 図面情報プロパティリンクアイテムを更新します。
        /// </summary>
        /// <param name="names">プロパティ名のリスト</param>
		public void UpdateDrawingInfoLinkItems( IEnumerable<string> names )
		{
			// Same flow as the document-info variant, but the base item is the first link item of
			// type DrawingInfoPrefix. The two families are cleared independently because each
			// clear only removes IDs starting with its own base ID.
			FilenameFormatLinkItem baseItem = this.FindTypeLinkItem( FilenameFormatLinkItem.Type.DrawingInfoPrefix );
			if( baseItem != null ) {
				this.ClearLinkItemsStartsWith( baseItem.ID );

				foreach( string name in names ) {
					FilenameFormatLinkItem item = this.CreateLinkItem( name, baseItem );
					linkItems[item.ID] = item;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
        /// 図面情報プロパティリンクアイテムを更新します。
        /// </summary>
        /// <param name="settings">カスタムプロパティ設定オブジェクト</param>
		public void UpdateDrawingInfoLinkItems( CustomPropertySettings settings )
		{
            List<string> names = new List<string>();
			// Only PropertyName of each setting matters. Other setting fields have no effect on
			// the generated link items.
			foreach( CustomPropertySetting setting in settings ) {
                names.Add(setting.PropertyName);
			}
            
            this.UpdateDrawingInfoLinkItems(names);
		}

		/// <summary>
        /// リンクアイテムのリストを取得します。
        /// </summary>
        /// <returns>リンクアイテムのリスト</returns>
		public FilenameFormatLinkItem[] GetLinkItems()
		{
            List<FilenameFormatLinkItem> items = new List<FilenameFormatLinkItem>();			
			foreach( FilenameFormatLinkItem item in this.linkItems.Values ) {
				// Only Normal items are returned. The prefix-type base items stay hidden, while
				// items generated by the Update methods are included. The order follows the
				// dictionary's enumeration order.
				if( item.ItemType == FilenameFormatLinkItem.Type.Normal ) {
					items.Add( item );
				}
			}			
			FilenameFormatLinkItem[] retValue = items.ToArray();
			GC.KeepAlive(this);
			return retValue;
		}

		/// <summary>
        /// リンクアイテムに該当するリンク名を取得します。
        /// </summary>
        /// <param name="id">リンクアイテムのID</param>
        /// <returns>リンク名</returns>
		public string GetLinkItemName( string id )
		{
			// A null or empty id falls through to the final return of "".
			if( string.IsNullOrEmpty(id) == false ) {
				if( this.linkItems.ContainsKey(id) == true ) {
					// For an item generated by CreateLinkItem, the stored Name is already in the
					// "property(baseName)" form.
					string retValue = this.linkItems[id].Name;
					GC.KeepAlive(this);
					return retValue;
				} else {
					// Fallback for an ID that is not in the dictionary but carries one of the two
					// fixed prefixes. The name is then rebuilt the same way CreateLinkItem does
					// it. For example, id "DrawingInfo.DrawingInfoProperty_Scale" with a prefix
					// item named "Drawing" yields "Scale(Drawing)".
					string[] names = {
						"DocumentInfo.DocumentInfoProperty_",
						"DrawingInfo.DrawingInfoProperty_"
					};
					foreach( string name in names ) {
						if( id.StartsWith(name) == true ) {
							if( this.linkItems.ContainsKey(name) == true ) {
								string typeName = this.linkItems[name].Name;
								string retValue = string.Format( "{0}({1})", id.Substring( name.Length ), typeName );
								GC.KeepAlive(this);
								return retValue;
							}
							// The first prefix that matches ends the search. If that prefix key is
							// not in the dictionary, the method returns "" without trying the
							// other prefix.
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return "";
		}

		/// <summary>
		/// ファイルから読み込みます
		/// <param name="filename">読み込むファイルの物理パス。</param>
		/// </summary>
		public void Load(string filename)
		{
			// Any exception, such as a missing file, malformed XML or a failing item Load, is
			// swallowed. The caller cannot tell that the load failed, and the dictionary keeps
			// whatever state it reached.
			try
            {
				// XPathDocument parses the whole file up front. If this throws, both collections
				// keep their previous contents, because nothing has been cleared yet.
				XPathNavigator navi = new XPathDocument( filename ).CreateNavigator();
				navi.MoveToFirstChild();

				// XPath 1.0 only matches namespaced elements through a prefix. The document
				// element's namespace URI is therefore bound to "p", so that "p:LinkItems" matches
				// elements in that default namespace.
				System.Xml.XmlNamespaceManager nsMngr = new System.Xml.XmlNamespaceManager( navi.NameTable );
				string prefix = "p";
				nsMngr.AddNamespace( prefix, navi.NamespaceURI );

				this.linkItems.Clear();
				XPathNavigator itemNavi;
				FilenameFormatLinkItem item;

				// "//" finds LinkItems/Item anywhere in the document. Items whose loaded ID is
				// null or empty are dropped, and a later item with an ID already seen replaces the
				// earlier one.
				foreach( XPathNavigator filenameComponentNavi in navi.Select( "//p:LinkItems/p:Item", nsMngr ) ) {
					itemNavi = filenameComponentNavi;
					item = new FilenameFormatLinkItem();
					item.Load( itemNavi );
					if( !string.IsNullOrEmpty( item.ID ) ) {
						this.linkItems[item.ID] = item;
					}
				}

                // The system formats are rebuilt only after every link item has loaded. An
                // exception among the link items therefore leaves the previous system formats in
                // place.
                this.defaultFormats.Clear();
				foreach( XPathNavigator filenameFormatNavi in navi.Select( "//p:SystemFormat/p:Item", nsMngr ) ) {
					FilenameFormatItem defaltFormat = new FilenameFormatItem();
					defaltFormat.Load( filenameFormatNavi );
					// FilenameFormatItem.Load never touches AsSystem, so it is set here. This flag
					// is what makes these items compare unequal to a user item with the same name
					// and format.
					defaltFormat.AsSystem = true;
					this.defaultFormats.Add( defaltFormat );
				}
			} catch( Exception ) {
            }
			GC.KeepAlive(this);
		}

		/// <summary>
        /// 指定されたオブジェクトの内容をコピーします。
        /// </summary>
        /// <param name="source">コピー元のオブジェクト</param>
		public void Copy(FilenameFormatDictionary source)
		{
			// Deep copy. Each format is cloned and each link item is copied into a new instance
			// under the same key, so later edits on either dictionary do not reach the other.
			this.defaultFormats.Clear();
			foreach( FilenameFormatItem item in source.defaultFormats ) {
				this.defaultFormats.Add( item.Clone() );
			}

			this.linkItems.Clear();
			foreach( string key in source.linkItems.Keys ) {
				FilenameFormatLinkItem newItem;
				FilenameFormatLinkItem item = source.linkItems[key];
				newItem = new FilenameFormatLinkItem();
				newItem.Copy( item );
				this.linkItems[key] = newItem;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
        /// 自組織を同じ値を設定した新しいインスタンスを返します。
        /// </summary>
        /// <returns>新しいオブジェクト</returns>
		public FilenameFormatDictionary Clone()
		{
			FilenameFormatDictionary retValue = new FilenameFormatDictionary();
			retValue.Copy( this );
			return retValue;
		}

		//--------------------------------------------------------------------------
		// << プライベート >>

		private FilenameFormatLinkItem FindTypeLinkItem(FilenameFormatLinkItem.Type type)
		{
			// Returns the first item of the requested type in dictionary enumeration order. If
			// several items share a type, which one wins depends on that order. Returns null when
			// none exists.
			foreach( FilenameFormatLinkItem item in this.linkItems.Values ) {
				if( item.ItemType == type ) {
					GC.KeepAlive(this);
					return item;
				}
			}
			return null;
		}

		private void ClearLinkItemsStartsWith(string prefixID)
		{
            // Builds a new dictionary rather than removing entries while enumerating, because
            // removing during enumeration of a Dictionary throws. Only Normal items whose ID
            // starts with prefixID are left out.
            Dictionary<string, FilenameFormatLinkItem> newItems = new Dictionary<string, FilenameFormatLinkItem>();
			foreach( FilenameFormatLinkItem item in this.linkItems.Values ) {
				if( item.ItemType == FilenameFormatLinkItem.Type.Normal ) {
					if( item.ID.StartsWith( prefixID ) == false ) {
						newItems[item.ID] = item;
					}
				} else {
					newItems[item.ID] = item;
				}
			}
			// The field is replaced, not modified. Any enumeration of the old dictionary still
			// running elsewhere keeps seeing the old contents.
			this.linkItems = newItems;
		}

		private FilenameFormatLinkItem CreateLinkItem(string name, FilenameFormatLinkItem baseItem)
		{
            FilenameFormatLinkItem retValue = new FilenameFormatLinkItem();
			// ID is the base ID with the property name appended. Name is formatted as
			// "property(baseName)", so the name "Title" under a base named "Doc" becomes
			// "Title(Doc)". The Normal type lets GetLinkItems list the item and lets the next
			// update remove it.
			retValue.ID = baseItem.ID + name;
			retValue.Name = string.Format( "{0}({1})", name, baseItem.Name );
			retValue.ItemType = FilenameFormatLinkItem.Type.Normal;
			GC.KeepAlive(this);
			return retValue;
		}

		//--------------------------------------------------------------------------
		// << メンバ >>

        /// <summary>
        /// 既定のファイル名書式
        /// </summary>
		private List<FilenameFormatItem> defaultFormats;

        /// <summary>
        /// リンクアイテム一覧
        /// </summary>
		private Dictionary<string, FilenameFormatLinkItem> linkItems;
	}

    /// <summary>
    /// ファイル名構成要素を提供するクラスです。
    /// </summary>
	public class FilenameFormatComponent : IEquatable<FilenameFormatComponent>
	{
		//--------------------------------------------------------------------------
		// << コンストラクタ >>

		/// <summary>
        /// 既定値でオブジェクトを作成します。
        /// </summary>
		public FilenameFormatComponent()
        {
			// A component is a link when LinkItem is non-null and plain text otherwise. Text
			// starts as "" so text-based code can use it without a null check.
			this.LinkItem = null;
			this.Text = "";
		}

		//--------------------------------------------------------------------------
		// << プロパティ >>

		/// <summary>
        /// リンクアイテムを使用するかどうか
        /// </summary>
		public bool Linked
		{
			get
			{
				// Linked depends only on LinkItem. Any Text stored alongside a link item is
				// ignored here.
				return (LinkItem != null);
			}
		}

		//--------------------------------------------------------------------------
		// << パブリックメソッド >>

        /// <summary>
        /// 2つのオブジェクトが同じであるかを判別します。
        /// </summary>
        /// <param name="componentA">オブジェクト</param>
        /// <param name="componentB">オブジェクト</param>
        /// <returns>true:同じである、false:異なる</returns>
        public static bool Equals(FilenameFormatComponent componentA, FilenameFormatComponent componentB)
        {
			// Two null references count as equal; a null and a non-null reference do not.
			if( componentA == null ) {
				if( componentB == null ) {
					return true;
				} else {
					return false;
				}
			} else if( componentB == null ) {
				return false;
			}

			// Both the link items and the texts must match. A Text value left on a linked
			// component therefore still affects equality, even though GetFormatComponent ignores
			// it.
			if( FilenameFormatLinkItem.Equals( componentA.LinkItem, componentB.LinkItem ) == false ) {
				return false;
			}
			if( StringConvert.IsEqualString( componentA.Text, componentB.Text ) == false ) {
				return false;
			}
			return true;
		}

        /// <summary>
        /// 指定されたオブジェクトが、現在のオブジェクトと同じであるかどうかを判断します。
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>true:同じである、false:異なる</returns>
        public override bool Equals(object obj)
        {
            // The "as" cast yields null for objects of other types, and since "this" is never
            // null, the static Equals then returns false.
            return this.Equals(obj as FilenameFormatComponent);
        }

        /// <summary>
        /// 指定されたオブジェクトが、現在のオブジェクトと同じであるかどうかを判断します。
        /// </summary>
        /// <param name="other">オブジェクト</param>
        /// <returns>true:同じである、false:異なる</returns>
        public virtual bool Equals(FilenameFormatComponent other)
        {
            return FilenameFormatComponent.Equals(this, other);
		}

        /// <summary>
        /// ハッシュ コードを返します。
        /// </summary>
        /// <returns>ハッシュ コード</returns>
        public override int GetHashCode()
        {
            // The hash starts from the link item's hash, or 0 for text components. A non-empty
            // Text is folded in through a tuple hash, so a null Text and "" hash the same.
            int result = 0;
			FilenameFormatLinkItem linkItem = this.LinkItem;
			if( linkItem != null ) {
				result = linkItem.GetHashCode();
			}

			if( !string.IsNullOrEmpty( this.Text ) ) {
				var code = (this.Text, result);
				int retValue = code.GetHashCode();
				GC.KeepAlive(this);
				return retValue;
			} else {
				GC.KeepAlive(this);
				return result;
			}
		}

        /// <summary>
        /// 要素を文字列に変換するための情報を取得します。
        /// </summary>
        /// <returns>要素を文字列に変換するための情報</returns>
        public StringConvert.FormatComponent GetFormatComponent()
        {
			StringConvert.FormatComponent result = new StringConvert.FormatComponent();
            FilenameFormatLinkItem linkItem = this.LinkItem;

            if ( linkItem != null ) {
				// For a linked component, the whole result comes from the link item, and Text is
				// dropped from the string format.
				result = linkItem.GetStringFormat();

			} else {
				// Text components carry only Value, with every link field null. This lets the
				// joined string tell literal text apart from link references.
				result.LinkName = null;
				result.EntityID = null;
				result.PropertyID = null;
				result.ParameterType = null;
				result.Value = this.Text;
			}
			return result;
		}

        /// <summary>
        /// 要素を文字列に変換する情報から、要素を作成します。
        /// </summary>
        /// <param name="value">要素を文字列に変換する情報</param>
        /// <returns>ファイル名構成要素</returns>
        public static FilenameFormatComponent CreateFormatComponent(StringConvert.FormatComponent value)
        {
			FilenameFormatComponent retValue = new FilenameFormatComponent();
            // The link item factory decides whether the value describes a link. When it returns
            // null, the component becomes text, and a null Value is stored as "".
            FilenameFormatLinkItem linkItem = FilenameFormatLinkItem.CreateFormatLinkItem(value);

			if( linkItem != null ) {
				retValue.LinkItem = linkItem;

            } else if ( string.IsNullOrEmpty(value.Value) ) {
				retValue.Text = "";

            } else {
				retValue.Text = value.Value;
			}
			return retValue;
		}

        /// <summary>
        /// 指定されたオブジェクトの内容をコピーします。
        /// </summary>
        /// <param name="source">複製元のオブジェクト</param>
		public void Copy(FilenameFormatComponent source)
		{
            FilenameFormatLinkItem linkItem = source.LinkItem;
			if( linkItem != null ) {
				// The link item is cloned so the copy can be edited independently. Text is a
				// string and is simply shared.
				this.LinkItem = linkItem.Clone();
			} else {
				this.LinkItem = null;
			}
			this.Text = source.Text;
		}

        /// <summary>
        /// 複製されたオブジェクトを返します。
        /// </summary>
        /// <returns>複製されたオブジェクト</returns>
        public FilenameFormatComponent Clone()
        {
			FilenameFormatComponent retValue = new FilenameFormatComponent();
			retValue.Copy( this );
			return retValue;
		}

		//--------------------------------------------------------------------------

		/// <summary>
		/// リンクアイテム
		/// </summary>
		public FilenameFormatLinkItem LinkItem;

		/// <summary>
		/// テキスト
		/// </summary>
		public string Text;
	}	

    /// <summary>
    /// ファイル名構成要素を提供するクラスです。
    /// </summary>
	public class FilenameFormatItem : IEquatable<FilenameFormatItem>
	{
		//--------------------------------------------------------------------------
		// << コンストラクタ >>

		/// <summary>
        /// 既定値でオブジェクトを作成します。
        /// </summary>
		public FilenameFormatItem()
        {
			this.Name = "";
			this.AsSystem = false;
			// An item starts with an empty name, AsSystem false and no components, so IsEmpty is
			// true.
			this.components = new List<FilenameFormatComponent>();
		}

		//--------------------------------------------------------------------------
		// << プロパティ >>

		/// <summary>
        /// 名前が未設定かつ、構成要素が未設定であるかを示します。
        /// </summary>
		public bool IsEmpty
		{
			get
			{
				// Both conditions are required. An item with a name but no components is not
				// empty, and neither is one with components but no name.
				bool retValue = (string.IsNullOrEmpty( this.Name ) && this.IsFormatEmpty );
				GC.KeepAlive(this);
				return retValue;
			}
		}

		/// <summary>
        /// 名前が未設定であるかを示します。
        /// </summary>
		public bool IsNameEmpty
		{
			get
			{
				bool retValue = string.IsNullOrEmpty( this.Name );
				GC.KeepAlive(this);
				return retValue;
			}
		}

		/// <summary>
        /// 構成要素が未設定であるかを示します。
        /// </summary>
		public bool IsFormatEmpty
		{
			get
			{
				bool retValue = (this.components.Count == 0);
				GC.KeepAlive(this);
				return retValue;
			}
		}

		/// <summary>
        /// リンクアイテム要素を含んでいるかを示します。
        /// </summary>
		public bool ExistsLinkItem
		{
			get
			{
				// True as soon as any component has a LinkItem. An item with no components returns
				// false.
				foreach( FilenameFormatComponent component in this.components ) {
					if( component.LinkItem != null ) {
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
        /// 改行文字列を含んでいるかを示します。
        /// </summary>
		public bool ContainsCRLF
		{
			get
			{
                // The plain string includes link item names as well as text. Trailing CR and LF
                // are trimmed first, so "A\r\n" gives false while "A\r\nB" gives true.
                string planeString = this.GetPlaneStringFormat();
				planeString = planeString.TrimEnd( new char[] {'\r','\n'} );
				bool retValue = ( planeString.Contains( "\r" ) || planeString.Contains( "\n" ) );
				GC.KeepAlive(this);
				return retValue;
			}
		}

		/// <summary>
        /// ファイル名書式の構成要素を取得します。
        /// </summary>
		public FilenameFormatComponent[] Components
		{
			get
			{
                // The array is a fresh copy, but its elements are the live component objects.
                FilenameFormatComponent[] retValue = this.components.ToArray();
				GC.KeepAlive(this);
				return retValue;
			}
		}

		//--------------------------------------------------------------------------
		// << パブリックメソッド >>

        /// <summary>
        /// 2つのオブジェクトが同じであるかを判別します。
        /// </summary>
        /// <param name="itemA">オブジェクト</param>
        /// <param name="itemB">オブジェクト</param>
        /// <returns>true:同じである、false:異なる</returns>
        public static bool Equals(FilenameFormatItem itemA, FilenameFormatItem itemB)
        {
			// Items are equal when both are null, or when Name, AsSystem and the components match.
			// The components must match pairwise in the same order, so reordered components make
			// items unequal.
			if( itemA == null ) {
				if( itemB == null ) {
					return true;
				} else {
					return false;
				}
			} else if( itemB == null ) {
				return false;
			}

			if( StringConvert.IsEqualString( itemA.Name, itemB.Name ) == false ) {
				return false;
			}
            if ( itemA.AsSystem != itemB.AsSystem ) {
				return false;
			}
			if( itemA.components.Count != itemB.components.Count ) {
				return false;
			}
			for( int index = 0 ; index < itemA.components.Count ; index++ ) {
				List<FilenameFormatComponent> components = itemB.components;

                if ( FilenameFormatComponent.Equals(itemA.components[index], components[index]) == false ) {
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// 指定されたオブジェクトが、現在のオブジェクトと同じであるかどうかを判断します。
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>true:同じである、false:異なる</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as FilenameFormatItem);
        }

        /// <summary>
        /// 指定されたオブジェクトが、現在のオブジェクトと同じであるかどうかを判断します。
        /// </summary>
        /// <param name="other">オブジェクト</param>
        /// <returns>true:同じである、false:異なる</returns>
        public virtual bool Equals(FilenameFormatItem other)
        {
            return FilenameFormatItem.Equals( this, other );
		}

        /// <summary>
        /// ハッシュ コードを返します。
        /// </summary>
        /// <returns>ハッシュ コード</returns>
        public override int GetHashCode()
        {
			// Hashes the text of Name, AsSystem and the joined string format concatenated
			// together. For example, name "N" with AsSystem false hashes "NFalse" followed by the
			// format string.
			int retValue = (this.Name + this.AsSystem.ToString() + this.GetStringFormat()).GetHashCode();
			GC.KeepAlive(this);
			return retValue;
		}

        /// <summary>
        /// オブジェクトの文字列表現を返します
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
			return this.Name;
		}

		/// <summary>
        /// 指定されたオブジェクトの内容をコピーします。
        /// </summary>
        /// <param name="source">コピー元のオブジェクト</param>
		public void Copy( FilenameFormatItem source )
		{
			// Deep copy of the components, so editing the copy's components leaves the source
			// untouched.
			this.Name = source.Name;
			this.AsSystem = source.AsSystem;
			this.components.Clear();		
			foreach( FilenameFormatComponent component in source.components ) {
				FilenameFormatComponent newComp = new FilenameFormatComponent();
				newComp.Copy( component );
				this.components.Add( newComp );
			}
			GC.KeepAlive(this);
		}

		/// <summary>
        /// 複製されたオブジェクトを返します。
        /// </summary>
        /// <returns>複製されたオブジェクト</returns>
		public FilenameFormatItem Clone()
		{
			FilenameFormatItem retValue = new FilenameFormatItem();
			retValue.Copy( this );
			return retValue;
		}

		/// <summary>
        /// オブジェクトを検索します。
        /// </summary>
        /// <param name="id">オブジェクトのID</param>
        /// <returns>オブジェクト</returns>
		public FilenameFormatComponent FindComponent(string id)
		{
            // A null or empty id returns the first text component. Any other id returns the first
            // component whose link item ID equals it exactly. Returns null when nothing matches or
            // there are no components.
            foreach ( FilenameFormatComponent component in this.components ) {
				if( String.IsNullOrEmpty(id) ) {
					if( component.LinkItem == null ) {
						GC.KeepAlive(this);
						return component;
					}
				} else {
					FilenameFormatLinkItem link = component.LinkItem;
					if( link != null && link.ID == id ) {
						GC.KeepAlive(this);
						return component;
					}
				}
			}
			return null;
		}

		/// <summary>
        /// 文字列表現を取得します。
        /// </summary>
        /// <returns>文字列表現</returns>
		public string GetStringFormat()
		{
			// Each component is converted and StringConvert.JoinStringFormat joins the results.
			// UpdateByStringFormat reverses this with DivStringFormat, and Write and GetHashCode
			// both depend on this string.
			List<StringConvert.FormatComponent> components = new List<StringConvert.FormatComponent>();
			foreach( FilenameFormatComponent component in this.components ) {
				components.Add( component.GetFormatComponent() );
			}
			string retValue = StringConvert.JoinStringFormat( components );
			GC.KeepAlive(this);
			return retValue;
		}

		/// <summary>
        /// 文字列書式から構成要素情報を生成します。
        /// </summary>
        /// <param name="stringFormat">文字列書式</param>
        public void UpdateByStringFormat(string stringFormat)
        {
			// Builds a new list and replaces the field, so the old components are discarded. A
			// null or empty format leaves the item with no components.
			List<FilenameFormatComponent> components = new List<FilenameFormatComponent>();
			if( !string.IsNullOrEmpty( stringFormat ) ) {
				foreach( StringConvert.FormatComponent component in StringConvert.DivStringFormat( stringFormat ) ) {
					FilenameFormatComponent comp = FilenameFormatComponent.CreateFormatComponent( component );
					components.Add( comp );
				}
			}
			this.components = components;
		}

		/// <summary>
        /// 置換オブジェクトを取り除いた文字列を取得します
        /// </summary>
        /// <returns>置換オブジェクトを取り除いた文字列</returns>
		public string GetPlaneStringFormat()
		{
			// Link components contribute their Name and text components their Text. For example,
			// text "A_" followed by a link named "Title(Doc)" gives "A_Title(Doc)".
			string retValue = "";
			foreach( FilenameFormatComponent component in this.components ) {
                FilenameFormatLinkItem linkItem= component.LinkItem;

				if( linkItem != null ) {
					retValue += linkItem.Name;
				} else {
					retValue += component.Text;
				}
			}
			GC.KeepAlive(this);
			return retValue;
		}

		/// <summary>
        /// テキスト要素から改行文字を取り除きます。
        /// </summary>
		public void RemoveCRLF()
		{
            // Link components are kept unchanged. Text components lose every CR and LF, and those
            // left empty are dropped.
            List<FilenameFormatComponent> components = new List<FilenameFormatComponent>();

			foreach( FilenameFormatComponent component in this.components ) {
                FilenameFormatLinkItem linkItem = component.LinkItem;

                if ( linkItem != null ) {
					components.Add( component );
				} else {
					string newString = component.Text.Replace( "\r", "" ).Replace( "\n", "" );
					// The Text is changed in place on the existing component object. Any array
					// obtained earlier from Components therefore sees the stripped text as well.
					component.Text = newString;
					if( string.IsNullOrEmpty(newString) == false ) {
						components.Add( component );
					}
				}
			}
			this.components = components;
		}

        /// <summary>
        /// xml情報より読み込みます
        /// </summary>
        /// <param name="xNavi">XPathNavigatorオブジェクト</param>
        public void Load(XPathNavigator xNavi)
        {
			// Name and components are reset, but AsSystem is left alone. Only the Name and Format
			// attributes are read, in whatever order they appear, and other attributes are
			// ignored.
			this.Name = "";
			this.components.Clear();

			// Works on a clone so the caller's navigator keeps its position while the attributes
			// are walked.
			XPathNavigator navi = xNavi.Clone();
			if( navi.MoveToFirstAttribute() ) {
				do {
					if( navi.Name == "Name" ) {
						this.Name = navi.Value;

					} else if( navi.Name == "Format" ) {
						// ParseFormat appends to the components, which works because the list was
						// cleared at the start of this method.
						ParseFormat( navi.Value );
					}
				} while( navi.MoveToNextAttribute() );
			}
			GC.KeepAlive(this);
		}
		
        /// <summary>
        /// 設定プロバイダから設定情報を読み込みます。
        /// </summary>
        /// <param name="settingsProvider">設定プロバイダ</param>
        /// <param name="key">設定を見つけるキー</param>
        /// <returns>true:成功する、false:失敗する</returns>
        public bool Read(SettingsProvider settingsProvider, string key)
        {
			// Reads key + "Name", e.g. "FilenameFormatSetting.ItemCount0.Name". A null or empty
			// name returns false and leaves the item untouched. Otherwise Format is read from key
			// + "Format", starting from "".
			string value;
			string name = "";
            settingsProvider.GetValue(key + "Name", ref name);
			value = name;

            if ( string.IsNullOrEmpty(value) == false ) {
				this.Name = value;
				string format = "";
                settingsProvider.GetValue(key + "Format", ref format);
				this.UpdateByStringFormat( format );
				return true;
			}
			return false;
		}

        /// <summary>
        /// 設定プロバイダへ設定情報を保存します
        /// </summary>
        /// <param name="settingsProvider">設定プロバイダ</param>
        /// <param name="key">設定を見つけるキー</param>
        public void Write(SettingsProvider settingsProvider, string key)
        {
			// AsSystem is not written, so an item read back through Read always has AsSystem
			// false.
			settingsProvider.SetValue(key + "Name", this.Name);
			string format = this.GetStringFormat();
			settingsProvider.SetValue(key + "Format", format);
			GC.KeepAlive(this);
		}

		//--------------------------------------------------------------------------
		// << プライベート >>

		private void ParseFormat( string value )
		{
			// Appends to the existing components rather than replacing them, unlike
			// UpdateByStringFormat.
			foreach( StringConvert.FormatComponent component in StringConvert.DivStringFormat( value ) ) {
				FilenameFormatComponent comp = FilenameFormatComponent.CreateFormatComponent( component );
				this.components.Add( comp );
			}
			GC.KeepAlive(this);
		}

		private string CreateLink(string value)
		{
			// Wraps the value in opening and closing link markers; for example, "X" becomes
			// "{#link#}X{#/link#}".
			string id = "{#/link#}";
			string retValue = "{#link#}" + value + id;
			GC.KeepAlive(this);
			return retValue;
		}
		
		//--------------------------------------------------------------------------

		/// <summary>
		/// 名前
		/// </summary>
		public string Name;

		/// <summary>
		/// システム化されたフォーマットかどうか
		/// </summary>
		public bool AsSystem;

		/// <summary>
        /// ファイル名書式の構成要素
        /// </summary>
		private List<FilenameFormatComponent> components;
	}

    /// <summary>
    /// ファイル名設定情報を提供するのに使用されるクラスです。
    /// </summary>
	public class FilenameFormatSetting
	{
		//--------------------------------------------------------------------------
		// << コンストラクタ >>

		/// <summary>
        /// 既定値でオブジェクトを作成します。
        /// </summary>
		public FilenameFormatSetting()
        {
			// version starts equal to the Version constant and is replaced by whatever Read finds
			// in the settings.
			this.version = 1f;
			this.dictionary = new FilenameFormatDictionary();
			this.userItems = new List<FilenameFormatItem>();
		}

		//--------------------------------------------------------------------------
		// << プロパティ >>

		/// <summary>
		/// 読み込まれた設定のバージョンを取得します。
		/// </summary>
		public float Ver
		{
			get
			{
				return this.version;
			}
		}

		/// <summary>
		/// システム化された名前定義ファイルの文字列を取得します。
		/// </summary>
		public FilenameFormatItem[] SystemItems
		{
			get
			{
				// Each call returns a new array from the dictionary's system formats; the array is
				// empty until Initialize has loaded them.
				FilenameFormatItem[] retValue = this.dictionary.DefaultFormats;
				GC.KeepAlive(this);
				return retValue;
			}
		}

		/// <summary>
		/// ユーザ定義用のファイル名書式のリストを取得します。
		/// </summary>
		public List<FilenameFormatItem> UserItems
		{
			get
			{
				// Returns the live list, so callers add, remove and edit user formats directly.
				return this.userItems;
			}
		}

		/// <summary>
        /// ファイル名辞書情報を取得します。
        /// </summary>
		public FilenameFormatDictionary Dictionary
		{
			get
			{
				return this.dictionary;
			}
		}

		//--------------------------------------------------------------------------
		// << パブリックメソッド >>

        /// <summary>
        /// 基礎ファイルを指定して、ファイル名書式情報を初期化します。
        /// </summary>
        /// <param name="filename">初期化する文字列定義ファイルの物理パス。</param>
        public void Initialize(string filename)
        {
			// Errors while loading are swallowed by the dictionary, so this call does not report a
			// missing or malformed file.
			this.dictionary.Load( filename );
			GC.KeepAlive(this);
		}

		/// <summary>
        /// ファイル名書式を検索します。
        /// </summary>
        /// <param name="name">名前</param>
        /// <returns>ファイル名書式またはnull</returns>
		public FilenameFormatItem FindFormatItem(string name)
		{
			// System formats are searched first, so a user format with the same name as a system
			// one is never returned. Names are compared with ordinal equality.
			foreach( FilenameFormatItem item in this.SystemItems ) {
				if( item.Name == name ) {
					return item;
				}
			}

			foreach( FilenameFormatItem item in this.userItems ) {
				if( item.Name == name ) {
					GC.KeepAlive(this);
					return item;
				}
			}
			return null;
		}

		/// <summary>
        /// ユーザ定義のファイル名書式オブジェクトをコピーします
        /// </summary>
        /// <param name="source">コピー元オブジェクト</param>
		public void CopyUserItems(FilenameFormatSetting source)
		{
			// Each user item is deep-copied. The source's items and components are never shared
			// with this object.
			this.userItems.Clear();		
			foreach( FilenameFormatItem item in source.userItems ) {
				FilenameFormatItem newItem = new FilenameFormatItem();
				newItem.Copy( item );
				this.userItems.Add( newItem );
			}
			GC.KeepAlive(this);
		}

		/// <summary>
        /// 指定されたオブジェクトから、情報をコピーします
        /// </summary>
        /// <param name="source">コピー元のオブジェクト</param>
		public void Copy(FilenameFormatSetting source)
		{
			// The dictionary field is replaced by a new clone. A reference taken earlier from the
			// Dictionary property keeps pointing at the old object.
			this.dictionary = source.dictionary.Clone();
			this.CopyUserItems( source );
		}

        /// <summary>
        /// 複製されたオブジェクトを返します。
        /// </summary>
        /// <returns>複製されたオブジェクト</returns>
        public FilenameFormatSetting Clone()
        {
			FilenameFormatSetting retValue = new FilenameFormatSetting();
			retValue.Copy( this );
			return retValue;
		}

		/// <summary>
        /// ファイルから情報を読み込ます。
        /// </summary>
        /// <param name="filename">ファイルパス</param>
		public void Load(string filename)
		{
            FileStream stream = null;
			try
            {
				// Any exception, whether opening the file or parsing it, is swallowed, and the
				// finally block still closes the stream. If parsing fails before Read clears the
				// list, the previous user items remain.
				stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
				this.Read( stream );
				
			} catch( Exception ) {
			} finally {
				if( stream != null ) {
					stream.Close();
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// ファイルへ情報を保存します
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        public void Save(string filename)
        {
			FileStream stream = null;
			try {
				// FileMode.Create truncates an existing file before writing; errors while writing
				// are passed on to the caller and can leave the file partial.
				stream = new FileStream( filename, FileMode.Create, FileAccess.Write );
				this.Write( stream );

			} catch( Exception ) {
				// The rethrow keeps the original stack trace, and the finally block still closes
				// the stream before the exception leaves.
				throw;
			} finally {
				if( stream != null ) {
					stream.Close();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
        /// 設定プロバイダから情報を読み込みます。
        /// </summary>
        /// <param name="settingsProvider">設定プロバイダ</param>
        /// <param name="key">設定を見つけるキー</param>
        public void Read(SettingsProvider settingsProvider, string key)
        {
            // The loaded version is stored in version, which the Ver property exposes. Nothing in
            // this class branches on it.
            float ver = 0f;
			settingsProvider.GetValue( key + "Version", ref ver );
			this.version = ver;
			// The list is cleared first, so reading replaces the user formats rather than merging
			// with them.
			this.userItems.Clear();
            HashSet<string> hashSet = new HashSet<string>();
            int count = 0;
			settingsProvider.GetValue( key + "ItemCount", ref count );
			for( int i = 0 ; i < count ; i++ ) {
				FilenameFormatItem item = new FilenameFormatItem();
                // Each item's key is key + "ItemCount" + i + ".". With the stream prefix and i =
                // 2, that gives "FilenameFormatSetting.ItemCount2.". Items with an empty name are
                // skipped, and for duplicate names the first one wins. A count of zero or less
                // reads nothing.
                if ( item.Read(settingsProvider, key + "ItemCount" + i + ".") && !hashSet.Contains(item.Name) ) {
                    hashSet.Add(item.Name);
					this.userItems.Add( item );
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// 指定したストリームから情報を読み込みます
        /// </summary>
        /// <param name="stream">入力ストリーム</param>
        public void Read(Stream stream)
        {
			// The provider reads the whole stream before any values are looked up under the fixed
			// root "FilenameFormatSetting.".
			SettingsProvider provider = new SettingsProvider();
			provider.Read( stream );
			this.Read( provider, "FilenameFormatSetting." );
		}

        /// <summary>
        /// 設定プロバイダへ情報を保存します
        /// </summary>
        /// <param name="settingsProvider">設定プロバイダ</param>
        /// <param name="key">設定を見つけるキー</param>
        public void Write(SettingsProvider settingsProvider, string key)
        {
			// The Version constant is written, not the loaded version field, so saving always
			// stamps 1.
			settingsProvider.SetValue( key + "Version", FilenameFormatSetting.Version );
			int count = this.userItems.Count;
			// Items are written under indexes 0 through count-1, which is exactly the range the
			// Read loop walks. Duplicates skipped on read are renumbered densely by the next
			// write.
			settingsProvider.SetValue( key + "ItemCount", count );
			for( int i = 0 ; i < this.userItems.Count ; i++ ) {
				this.userItems[i].Write( settingsProvider, key + "ItemCount" + i + "." );
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// 指定したストリームへ情報を保存します
        /// </summary>
        /// <param name="stream">出力ストリーム</param>
        public void Write(Stream stream)
        {
			// All values are first collected in the provider and then written to the stream in one
			// step.
			SettingsProvider provider = new SettingsProvider();
			this.Write( provider, "FilenameFormatSetting." );
			provider.Write( stream );
			GC.KeepAlive(this);
		}

		//--------------------------------------------------------------------------
		// << メンバ >>

        /// <summary>
        /// バージョン
        /// </summary>
		public const Single Version = 1f;

        /// <summary>
        /// バージョン
        /// </summary>
		private Single version;

        /// <summary>
        /// 辞書情報
        /// </summary>
		private FilenameFormatDictionary dictionary;

        /// <summary>
        /// ユーザ定義の名前一覧
        /// </summary>
		private List<FilenameFormatItem> userItems;
	}

    /// <summary>
    /// GLTFファイルに記載する asset オブジェクトを表現したジェクトです。
    /// </summary>
	[DataContract]
	public class GLTFAsset
	{
		/// <summary>
		/// Both strings are taken as given, and null is accepted. DataContractSerializer creates
		/// instances without running constructors, so deserialized objects do not pass through
		/// here.
		/// </summary>
		public GLTFAsset(string generator, string version)
		{
			this.generator = generator;
			this.version = version;
			return;
		}

		///<summary>ファイルの作者を表す文字列を取得、設定します。</summary>
		[DataMember(Order = 0, Name = "generator")]
		public string Generator { get { return this.generator; } set { this.generator = value; } }
		private string generator;

		///<summary>GLTF のバージョンを表す文字列を取得、設定します。</summary>
		[DataMember(Order = 1, Name = "version")]
		public string Version { get { return this.version; } set { this.version = value; } }
		private string version;

	}

    /// <summary>
    /// JSON データ内の scenes プロパティを表すオブジェクトです。
    /// </summary>
	[DataContract]
	public class GLTFScene
	{
		public GLTFScene()
		{
			// A new scene starts with an empty nodes list, so it serializes as an empty list. A
			// deserialized scene skips this constructor, so Nodes may be null when the JSON has no
			// "nodes" member.
			this.nodes = new List<int>();
		}

		///<summary>nodes を取得、設定します。</summary>
		[DataMember(Order = 0, Name = "nodes")]
		public List<int> Nodes { get { return this.nodes; } set { this.nodes = value; } }
		private List<int> nodes;
	}

    /// <summary>
    /// 各節点を管理するクラスです。
    /// </summary>
	[DataContract]
	public class GLTFNode
	{
		public GLTFNode() { }

		///<summary>mesh の Node ID を取得、設定します。</summary>
		[DataMember(Order = 0, Name = "mesh")]
		public int Mesh { get { return this.mesh; } set { this.mesh = value; } }
		/// <summary>
		/// An int with default 0. A node whose Mesh was never set still writes "mesh": 0, because
		/// the DataMember does not turn off emitting default values.
		/// </summary>
		private int mesh;

		///<summary>ノードの名称を取得、設定します。</summary>
		[DataMember(Order = 1, Name = "name")]
		public string Name { get { return this.name; } set { this.name = value; } }
		/// <summary>
		/// Name starts as null, and with default emission it is written as a null value rather than
		/// left out.
		/// </summary>
		private string name;
	}
}
