/*
 * Reads and writes a list of equipment source-data folders as XML, and describes tree items whose
 * ItemType is a set of bit flags stored as XML attributes. SpotPartsItems.Load turns each root
 * child element named "SpotPartsFolder" into a folder, links it back to this collection and passes
 * the element's children to the folder's own Load; Save writes each folder back as the same
 * element. SpotPartsTreeItems gathers tree items from a SpotPartsTree into four dictionaries. It
 * picks the dictionary by the exact name of each top-level node. Its Find methods rebuild the same
 * "FolderFullID" or "FolderFullID||SubKey" key that the gathering step stored under.
 */
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ValleLia.Tools
{
	/// <summary>
	/// 設備機器の元データアイテムのコレクションクラス。
	/// </summary>
	[Serializable]
	public class SpotPartsItems
	{
		/// <summary>
		/// 設備機器の元データフォルダのリストです。
		/// </summary>
		private List<SpotPartsFolder> folders;
		/// <summary>
		/// 設備機器の元データファイルがあるフォルダパスを参照します。
		/// </summary>
		public string AssemblyPath;
		/// <summary>
		/// このコレクションの画像リストを取得します。初期状態では常に null です。
		/// </summary>
		[NonSerialized]
		public Images ListImages;

		/// <summary>
		/// インスタンスを作成します。
		/// </summary>
		public SpotPartsItems()
		{
			// The list is created here, so the indexer, enumeration and AddFolder work at once on
			// an empty collection; ListImages and AssemblyPath stay null until a caller sets them,
			// and ListImages is left out of binary serialization.
			this.folders = new List<SpotPartsFolder>();
		}

		/// <summary>
		/// 指定した位置の設備機器の元データフォルダを取得します。
		/// </summary>
		/// <param name="index">
		/// オブジェクトを取得する位置のインデックス。
		/// </param>
		public SpotPartsFolder this[int index]
		{
			get
			{
				// The index goes straight to List, so an index outside 0..Count-1 throws
				// ArgumentOutOfRangeException; GC.KeepAlive keeps this instance reachable until
				// after the read.
				SpotPartsFolder folder = folders[index];
				GC.KeepAlive(this);
				return folder;
			}
		}

		/// <summary>
		/// 設備機器の元データファイルを読み込みます。
		/// </summary>
		public bool Load(string fileName)
		{
			// A missing file returns false before any parsing. A successful Load appends to the
			// folders already held and does not clear them first, so loading the same file twice
			// gives each folder twice.
			if(File.Exists(fileName)==false )
			{
				GC.KeepAlive(this);
				return false;
			}
			SpotPartsFolder folder;
			XmlDocument doc = new XmlDocument();
			// With no resolver, XmlDocument does not fetch external resources such as a DTD named
			// in the file; malformed XML makes doc.Load throw, and the exception is not caught
			// here.
			doc.XmlResolver = null;
			doc.Load(fileName);
			XmlElement rootElement = doc.DocumentElement;
			if(rootElement==null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// Only element children named exactly "SpotPartsFolder" become folders; text, comments
			// and other elements are skipped, and a missing ID or Name attribute reads as an empty
			// string.
			foreach( XmlNode node in rootElement.ChildNodes )
			{
				XmlElement element = node as XmlElement;
				if(element!=null )
				{
					if(element.Name=="SpotPartsFolder" )
					{
						folder = new SpotPartsFolder();
						// The parent link is set before folder.Load runs, so it is already in
						// place while the folder reads its child nodes; AddFolder sets it again
						// afterwards.
						folder.ParentItems = this;
						folder.FolderID = element.GetAttribute("ID");
						folder.FolderName = element.GetAttribute("Name");
						folder.Load(element.ChildNodes);
						this.AddFolder(folder);
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 設備機器の元データファイルを保存します。
		/// </summary>
		/// <param name="filename">
		/// 保存先ファイル名。
		/// </param>
		public bool Save(string filename)
		{
			// Folders are written in list order, one "SpotPartsFolder" element each; doc.Save
			// replaces any existing file, and I/O errors propagate to the caller.
			XmlDocument doc = Xml.CreateXmlDocument();
			if(doc==null )
			{
				GC.KeepAlive(this);
				return false;
			}
			XmlElement rootElement = doc.DocumentElement;
			if(rootElement==null )
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach(SpotPartsFolder folder in this )
			{
				// Creating the element in the root's namespace stops the DOM from writing xmlns=""
				// on it when the root has a default namespace.
				XmlElement element = doc.CreateElement("SpotPartsFolder",rootElement.NamespaceURI);
				folder.Save(doc,element);
				rootElement.AppendChild(element);
			}
			doc.Save(filename);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// ID から設備機器の元データフォルダを検索します。
		/// </summary>
		/// <param name="id">
		/// 検索する元データフォルダの id。
		/// </param>
		public SpotPartsFolder FindFolder(string id)
		{
			// Each top-level folder's FindFolder is asked in list order and the first non-null
			// answer wins, so with duplicate IDs the earlier folder is returned; an empty
			// collection or no match gives null.
			SpotPartsFolder folder = null;
			foreach(SpotPartsFolder f in this )
			{
				folder = f.FindFolder(id);
				if(folder!=null )
				{
					break;
				}
			}
			GC.KeepAlive(this);
			return folder;
		}

		/// <summary>
		/// ID から設備機器の元データアイテムを検索します。
		/// </summary>
		/// <param name="id">
		/// 検索する元データアイテムの id。
		/// </param>
		public SpotPartsItem FindItem(string id)
		{
			// Same search order as FindFolder: the first top-level folder whose FindItem returns
			// an item decides the result, and null means no folder had the ID.
			SpotPartsItem item = null;
			foreach(SpotPartsFolder f in this )
			{
				item = f.FindItem(id);
				if(item!=null )
				{
					break;
				}
			}
			GC.KeepAlive(this);
			return item;
		}

		/// <summary>
		/// このオブジェクトに設備機器の元データフォルダを追加します。
		/// </summary>
		/// <param name="folder">
		/// このコレクションに追加する元データフォルダ。
		/// </param>
		public void AddFolder(SpotPartsFolder folder)
		{
			// No duplicate check is made, so the same folder or the same FolderID can be added
			// more than once; the parent link is set after the folder joins the list.
			this.folders.Add(folder);
			folder.ParentItems = this;
		}

		/// <summary>
		/// このオブジェクトから設備機器の元データフォルダを削除します。
		/// </summary>
		/// <param name="folder">
		/// このコレクションから削除する元データフォルダ。
		/// </param>
		public void RemoveFolder(SpotPartsFolder folder)
		{
			// Matching is by FolderID, not by reference, and only the first match is removed: with
			// IDs [A, B, A], removing A leaves [B, A]. The Count check keeps the do-while from
			// reading index 0 of an empty list.
			int index = 0;
			if( 0 < folders.Count )
			{
				do
				{
					string id = folder.FolderID;
					if( folders[index].FolderID==id )
					{
						folders.RemoveAt(index);
						break;
					}
					index ++;
				}
				while( index < folders.Count );
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// このコレクションに含まれる設備機器のアイテムID群を取得する。
		/// </summary>
		public StringCollection GetAllItemIDs()
		{
			// Every folder's IDs are appended in folder order; StringCollection.Add does not drop
			// repeats, so an ID held by two folders appears twice.
			StringCollection ic = new StringCollection();
			foreach( SpotPartsFolder folder in this )
			{
				foreach( string id in folder.GetAllItemIDs() )
				{
					ic.Add(id);
				}
			}
			GC.KeepAlive(this);
			return ic;
		}

		/// <summary>
		/// このインスタンスに含まれる要素をforeach文で走査するためのインターフェイスを返します。
		/// </summary>
		/// <returns>
		/// foreach文で走査するためのインターフェイス。
		/// </returns>
		public virtual IEnumerator GetEnumerator()
		{
			// foreach over this class binds to this method and casts each element to
			// SpotPartsFolder; adding or removing folders during such a loop makes the List
			// enumerator throw InvalidOperationException.
			IEnumerator enumerator = this.folders.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		/// <summary>
		/// 新しい設備部材の元データフォルダを作成します。
		/// </summary>
		/// <param name="parentFolder">
		/// 新しいフォルダの親フォルダ。
		/// </param>
		public static SpotPartsFolder CreateFolder(SpotPartsFolder parentFolder)
		{
			// Builds a folder with a new ID and the first unused default name among the parent's
			// subfolders; this method itself adds nothing to the parent's lists.
			SpotPartsFolder folder = new SpotPartsFolder();
			folder.FolderID = GUID.NewID;
			folder.ParentFolder = parentFolder;
			StringCollection names = new StringCollection();
			if( parentFolder!=null )
			{
				foreach( SpotPartsFolder f in parentFolder )
				{
					if( !names.Contains(f.FolderName) )
					{
						names.Add(f.FolderName);
					}
				}
			}
			string name;
			// The loop tries "フォルダ(1)" upward and stops at the first free name: if siblings hold
			// (1) and (2), the result is "フォルダ(3)". A null parent gives "フォルダ(1)", and if 1 to 999
			// are all taken the name stays "フォルダ(999)" even though it is already used.
			for( int count=1; count<1000; count++ )
			{
				name = "フォルダ("+count+")";
				folder.FolderName = name;
				if(!names.Contains(name) )
				{
					break;
				}
			}
			return folder;
		}

		/// <summary>
		/// 新しい設備部材の元データアイテムを作成します。
		/// </summary>
		/// <param name="parentFolder">
		/// 新しいアイテムの親フォルダ。
		/// </param>
		public static SpotPartsItem CreateItem(SpotPartsFolder parentFolder)
		{
			// Same naming rule as CreateFolder, checked against the names in parentFolder.ItemList
			// with the pattern "部材(n)". For example, existing "部材(1)" gives "部材(2)".
			SpotPartsItem item = new SpotPartsItem();
			item.ID = GUID.NewID;
			item.ParentFolder = parentFolder;
			StringCollection names = new StringCollection();
			if( parentFolder!=null )
			{
				foreach( SpotPartsItem f in parentFolder.ItemList )
				{
					if( !names.Contains(f.Name) )
					{
						names.Add(f.Name);
					}
				}
			}
			string name;
			for( int count=1; count<1000; count++ )
			{
				name = "部材"+"("+count+")";
				item.Name = name;
				if(!names.Contains(name) )
				{
					break;
				}
			}
			return item;
		}
	}

	/// <summary>
	/// 設備機器の元データツリーの項目クラス。
	/// </summary>
	public class SpotPartsTreeItem
	{
		/// <summary>
		/// アイテムのタイプ。
		/// </summary>
		public enum ItemTypes
		{
			/// <summary>
			/// 指定なし。
			/// </summary>
			TYPE_NONE = 0x0000,
			/// <summary>
			/// 2D設備機器タイプ。
			/// </summary>
			TYPE_2D = 0x0001,
			/// <summary>
			/// 3D設備機器タイプ。
			/// </summary>
			TYPE_3D = 0x0010,
			/// <summary>
			///   ユーザー編集可のパラメトリックタイプ。
			/// </summary>
			TYPE_PARAMETRIC = 0x0100,
			/// <summary>
			/// 使用中のユーザー定義部品のタイプ。
			/// </summary>
			TYPE_USERPARTS = 0x1000,
			/// <summary>
			/// 2D設備機器タイプかつ3D設備機器タイプの混合。
			/// </summary>
			TYPE_2D_3D = 0x0011,
			/// <summary>
			/// 2D設備機器タイプかつパラメトリックタイプの混合。
			/// </summary>
			TYPE_2D_PARAMETRIC = 0x0101,
			/// <summary>
			/// 2D設備機器タイプかつユーザー定義部品タイプの混合。
			/// </summary>
			TYPE_2D_USERPARTS = 0x1001,
			/// <summary>
			/// 2D設備機器タイプかつパラメトリックタイプかつユーザー定義部品タイプの混合。
			/// </summary>
			TYPE_2D_PARAMETRIC_USERPARTS = 0x1101,
			/// <summary>
			/// 3D設備機器タイプかつパラメトリックタイプの混合。
			/// </summary>
			TYPE_3D_PARAMETRIC = 0x0110,
			/// <summary>
			/// 3D設備機器タイプかつユーザー定義部品タイプの混合。
			/// </summary>
			TYPE_3D_USERPARTS = 0x1010,
			/// <summary>
			/// 3D設備機器タイプ。かつパラメトリックタイプかつユーザー定義部品タイプの混合。
			/// </summary>
			TYPE_3D_PARAMETRIC_USERPARTS = 0x1110,
			/// <summary>
			/// 2D設備機器タイプかつ3D設備機器タイプかつパラメトリックタイプの混合。
			/// </summary>
			TYPE_2D_3D_PARAMETRIC = 0x0111,
			/// <summary>
			/// 2D設備機器タイプかつ3D設備機器タイプかつユーザー定義部品タイプの混合。
			/// </summary>
			TYPE_2D_3D_USERPARTS = 0x1011,
			/// <summary>
			/// 2D設備機器タイプかつ3D設備機器タイプかつパラメトリックタイプかつユーザー定義部品タイプの混合。
			/// </summary>
			TYPE_2D_3D_PARAMETRIC_USERPARTS = 0x1111,
			/// <summary>
			/// パラメトリックタイプかつユーザー定義部品タイプの混合。
			/// </summary>
			TYPE_PARAMETRIC_USERPARTS = 0x1100
			,
			// 呼び出し側が使う項目: flags like the types above (callers test them with &), so the
			// other names of those types take their values and the rest bits the types leave free.
			None = TYPE_NONE,
			/// <summary>
			/// Each composite TYPE_ value is the OR of its parts: TYPE_2D_3D = 0x0001 | 0x0010 =
			/// 0x0011. These four names share values with the type flags.
			/// </summary>
			Type2D = TYPE_2D,
			Type3D = TYPE_3D,
			TypeParametric = TYPE_PARAMETRIC,
			TypeUserParts = TYPE_USERPARTS,
			/// <summary>
			/// These bits (0x0002, 0x0004, 0x0008, 0x0020, 0x0040, 0x0080, 0x0200, 0x0400, 0x0800)
			/// overlap none of the four type bits, so they can be combined with them by OR; nothing
			/// in this file tests them.
			/// </summary>
			User = 0x0002,
			Js = 0x0004,
			DesignSymbol = 0x0008,
			PSNODE = 0x0020,
			登録 = 0x0040,
			コピー = 0x0080,
			Proto_Mask = 0x0200,
			_3DADP_Mask = 0x0400,
			_DCM2D_Mask = 0x0800,
		}

		/// <summary>
		/// アイテムの種類。
		/// </summary>
		public ItemTypes ItemType;
		/// <summary>
		/// 2D图面に配置するときに入力対象となる接続先リスト。
		/// </summary>
		public List<string> InsertTypeNames;
		/// <summary>
		/// このデータを持つ PartsID。
		/// </summary>
		public PartsID PartsID
		{
			// The getter builds a new PartsID on each call with an empty third argument, so
			// changing the returned object does not change this item. The setter copies only the
			// two IDs, and null clears both.
			get
			{
				return new PartsID(SheetID,FolderID,"");
			}
			set
			{
				if( value==null )
				{
					SheetID = null;
					FolderID = null;
				}
				else
				{
					SheetID = value.SheetID;
					FolderID = value.FolderID;
				}
			}
		}
		/// <summary>
		/// 文書 ID。
		/// </summary>
		public string SheetID;
		/// <summary>
		/// フォルダ ID。
		/// </summary>
		public string FolderID;
		/// <summary>
		/// フォルダの文書内フルID。
		/// </summary>
		public string FolderFullID
		{
			get
			{
				// Built as "GUID\" + SheetID + "\" + FolderID: SheetID "S1" and FolderID "F1" give
				// GUID\S1\F1. Null IDs become empty text, giving GUID\\.
				string id = string.Concat(new string[]{ "GUID\\"+this.SheetID,"\\",this.FolderID });
				GC.KeepAlive(this);
				return id;
			}
		}
		/// <summary>
		/// 親データブロック。
		/// </summary>
		public SpotPartsTree Parent;
		/// <summary>
		/// このデータが2D設備機器を含んでいることを示す値を返します。
		/// true だった場合、2D設備機器を含んでいることを表します。
		/// </summary>
		public bool Is2DParts
		{
			get
			{
				// Each Is property masks one bit: for TYPE_2D_PARAMETRIC (0x0101), 0x0101 & 0x0001
				// = 1 so Is2DParts is true, while 0x0101 & 0x1000 = 0 so IsUserParts is false.
				return (int)(ItemType & ItemTypes.TYPE_2D) != 0;
			}
		}
		/// <summary>
		/// このデータが3D設備機器を含んでいることを示す値を返します。
		/// true だった場合、3D設備機器を含んでいることを表します。
		/// </summary>
		public bool Is3DParts
		{
			get
			{
				return (int)(ItemType & ItemTypes.TYPE_3D) != 0;
			}
		}
		/// <summary>
		/// このデータがパラメトリック設備機器を含んでいることを示す値を返します。
		/// true だった場合、パラメトリック設備機器を含んでいることを表します。
		/// </summary>
		public bool IsParametric
		{
			get
			{
				return (int)(ItemType & ItemTypes.TYPE_PARAMETRIC) != 0;
			}
		}
		/// <summary>
		/// このデータがユーザー定義部品を含んでいることを示す値を返します。
		/// true だった場合、ユーザー定義部品を含んでいることを表します。
		/// </summary>
		public bool IsUserParts
		{
			get
			{
				return (int)(ItemType & ItemTypes.TYPE_USERPARTS) != 0;
			}
		}

		/// <summary>
		/// インスタンスを作成します。
		/// </summary>
		public SpotPartsTreeItem()
		{
			// The PartsID setter copies the IDs of a default PartsID into SheetID and FolderID;
			// ItemType starts as 3D only and keeps that value when a loaded element has no
			// ItemType attribute.
			PartsID = new PartsID();
			InsertTypeNames = new List<string>();
			ItemType = ItemTypes.TYPE_3D;
		}

		/// <summary>
		/// XML ノードから読み込みます。
		/// </summary>
		/// <param name="xml">
		/// 読み込み元 XML ノードです。
		/// </param>
		internal bool Load(XmlElement xml)
		{
			if(xml==null )
			{
				return false;
			}
			// GetAttribute returns an empty string for a missing attribute, so after Load these
			// IDs are "" rather than null.
			this.SheetID = xml.GetAttribute("SheetID");
			this.FolderID = xml.GetAttribute("FolderID");
			string itemTypeValue = xml.GetAttribute("ItemType");
			if(!string.IsNullOrEmpty(itemTypeValue) )
			{
				this.ItemType = StringConvert.ToEnum<SpotPartsTreeItem.ItemTypes>(itemTypeValue);
			}
			// Names are appended to InsertTypeNames without clearing it first. Split keeps empty
			// entries: "A,,B" adds A, an empty string and B.
			string separateValue = xml.GetAttribute("InsertTypeNames");
			if(!string.IsNullOrEmpty(separateValue))
			{
				string[] typeNames =separateValue.Split(new char[]{','});
				for( int index=0; index < typeNames.Length; index ++ )
				{
					this.InsertTypeNames.Add(typeNames[index]);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// XML ドキュメントに保存します。
		/// </summary>
		/// <param name="doc">
		/// 出力する XML ドキュメントです。
		/// </param>
		/// <param name="xml">
		/// 出力対象である XML ノードです。
		/// </param>
		internal bool Save(XmlDocument doc,XmlElement xml)
		{
			if(xml==null )
			{
				return false;
			}
			// The IsUserParts attribute is written only when the flag bit is set; Load does not
			// read it, and the flag comes back through the ItemType attribute.
			if( (int)(this.ItemType & ItemTypes.TYPE_USERPARTS) != 0 )
			{
				xml.SetAttribute("IsUserParts","True");
			}
			if(!string.IsNullOrEmpty(this.SheetID) )
			{
				xml.SetAttribute("SheetID",this.SheetID);
			}
			if(!string.IsNullOrEmpty(this.FolderID) )
			{
				xml.SetAttribute("FolderID",this.FolderID);
			}
			// Enum.ToString writes a name. A value with two names, such as 0x0001 (TYPE_2D and
			// Type2D), may be written as either. The enum has no [Flags], so a combination with no
			// name is written as a decimal number.
			xml.SetAttribute("ItemType",this.ItemType.ToString());
			List<string> names = this.InsertTypeNames;
			if( names!=null )
			{
				if( names.Count > 0 )
				{
					// Joined with commas, and a leading comma is added only once the text is
					// non-empty. So ["A", "", "B"] becomes "A,,B", but ["", "B"] becomes "B" and
					// loses its leading empty entry. A name that contains a comma loads back as
					// two names.
					string typeNames = "";
					foreach( string name in InsertTypeNames )
					{
						if( !string.IsNullOrEmpty(typeNames) )
						{
							typeNames = string.Concat(typeNames,",");
						}
						typeNames = string.Concat(typeNames,name);
					}
					xml.SetAttribute("InsertTypeNames",typeNames);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// この設定のクローンを取得します。
		/// </summary>
		public SpotPartsTreeItem Clone()
		{
			// Copy fills the clone's own list, so changes to the clone's InsertTypeNames do not
			// affect this item; Parent is not copied and stays null in the clone.
			SpotPartsTreeItem result = new SpotPartsTreeItem();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// 指定した SpotPartsTreeItem システムの設定を複製します。
		/// </summary>
		/// <param name="base">
		/// 複製元の設備機器の元データツリーアイテムです。
		/// </param>
		public void Copy(SpotPartsTreeItem @base)
		{
			// Only SheetID, FolderID, ItemType and the names are copied; the list is cleared
			// first, so the result holds exactly the source's names in source order.
			this.SheetID = @base.SheetID;
			this.FolderID = @base.FolderID;
			this.ItemType = @base.ItemType;
			this.InsertTypeNames.Clear();
			foreach( string name in @base.InsertTypeNames )
			{
				this.InsertTypeNames.Add(name);
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// 設備機器の元データツリーのコレクションクラス。
	/// </summary>
	public class SpotPartsTreeItems
	{
		/// <summary>
		/// ルート部品
		/// </summary>
		Dictionary<string,SpotPartsTreeItem> itemsRoute;
		/// <summary>
		/// 部材
		/// </summary>
		Dictionary<string,SpotPartsTreeItem> itemsSubset;
		/// <summary>
		/// 設備機器
		/// </summary>
		Dictionary<string,SpotPartsTreeItem> itemsParts;
		/// <summary>
		/// 配線データ
		/// </summary>
		Dictionary<string,SpotPartsTreeItem> itemsDatas;

		/// <summary>
		/// インスタンスを作成します。
		/// </summary>
		public SpotPartsTreeItems()
		{
			// The four tables are keyed by a FolderFullID, or by "FolderFullID||SubKey" for nodes
			// that have a SubKey; SetItems fills them and the Find methods read them.
			itemsRoute = new Dictionary<string,SpotPartsTreeItem>();
			itemsSubset = new Dictionary<string,SpotPartsTreeItem>();
			itemsParts = new Dictionary<string,SpotPartsTreeItem>();
			itemsDatas = new Dictionary<string,SpotPartsTreeItem>();
		}

		/// <summary>
		/// ビルド素材ツリーからアイテムを集めます。
		/// </summary>
		/// <param name="tree">
		/// 使用するビルド素材ツリー。
		/// </param>
		public void SetItems(SpotPartsTree tree)
		{
			// A null tree leaves every table unchanged; otherwise all four are cleared and rebuilt
			// from the direct children of tree only, and tree items held by the root node itself
			// are not gathered.
			if(  tree!=null  )
			{
				itemsRoute.Clear();
				itemsSubset.Clear();
				itemsParts.Clear();
				itemsDatas.Clear();
				string key;
				Dictionary<string,SpotPartsTreeItem> targetItems;
				int depthIndex = 0;
				if( 0 < tree.Count )
				{
					do
					{
						key = tree.get_Item(depthIndex).Name;
						targetItems = null;
						// Names must match exactly, including the half-width "･" in 機器･器具[部材].
						// "材料" goes to the root table, and the three [材料] names go to the subset
						// table. The nine [部材] names and ユーザー部材 go to the parts table, and 配管[データ]
						// goes to the data table. Any other child is skipped.
						if( key=="材料" )
						{
							targetItems = itemsRoute;
						}
						else if( key=="配管[材料]" )
						{
							targetItems = itemsSubset;
						}
						else if( key=="ダクト[材料]" )
						{
							targetItems = itemsSubset;
						}
						else if( key=="電気[材料]" )
						{
							targetItems = itemsSubset;
						}
						else if( key=="配管[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="ダクト[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="機器･器具[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="ユーザー部材" )
						{
							targetItems = itemsParts;
						}
						else if( key=="電気[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="建築[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="汎用記号[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="鋼材[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="単線記号[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="電気単線記号[部材]" )
						{
							targetItems = itemsParts;
						}
						else if( key=="配管[データ]" )
						{
							targetItems = itemsDatas;
						}
						if( targetItems!=null )
						{
							SetItems(tree.get_Item(depthIndex),targetItems);
						}
						depthIndex ++;
					}
					while( depthIndex < tree.Count );
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Depth-first, children before the node's own items. Because an existing key is never
		/// replaced, a descendant's item wins over an ancestor's item with the same key. So does an
		/// earlier sibling over a later one, and an earlier top-level node over a later one sharing
		/// a table.
		/// </summary>
		private void SetItems(SpotPartsTree tree,Dictionary<string,SpotPartsTreeItem> items)
		{
			int depthIndex;
			string key;
			depthIndex = 0;
			if( 0 < tree.Count )
			{
				do
				{
					this.SetItems(tree.get_Item(depthIndex),items);
					depthIndex ++;
				}
				while( depthIndex < tree.Count );
			}
			depthIndex = 0;
			if( 0 < tree.TreeItemCount )
			{
				do
				{
					SpotPartsTreeItem treeItem = tree.get_TreeItem(depthIndex);
					key = treeItem.PartsID.FolderFullID;
					if( !string.IsNullOrEmpty(tree.SubKey) )
					{
						// The suffix is the node's SubKey, not the item's: FolderFullID "GUID\S\F"
						// under SubKey "X" is stored as "GUID\S\F||X".
						key = string.Concat(key,string.Concat("||",tree.SubKey));
					}
					if( !items.ContainsKey(key) )
					{
						items[key] = treeItem;
					}
					depthIndex ++;
				}
				while( depthIndex < tree.TreeItemCount );
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 集めたアイテムをクリアします。
		/// </summary>
		public void Clear()
		{
			itemsRoute.Clear();
			itemsSubset.Clear();
			itemsParts.Clear();
			itemsDatas.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// FolderFullIDをキーとした設備機器の元データツリーアイテムを追加します。
		/// </summary>
		/// <param name="folderFullID">
		/// ツリーアイテムとともに指定するFolderFullID。
		/// </param>
		/// <param name="treeItem">
		/// 追加する設備機器の元データツリーアイテム。
		/// </param>
		public void AddTreeItemParts(string folderFullID,SpotPartsTreeItem treeItem)
		{
			// Unlike SetItems, this overwrites an existing entry; the caller supplies the whole
			// key, including any "||SubKey" suffix.
			itemsParts[folderFullID] = treeItem;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// FolderFullID をキーとして設備機器の元データツリーアイテムを検索します。
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		public SpotPartsTreeItem FindRoute(string folderFullID)
		{
			SpotPartsTreeItem result = null;
			// The key is used as given, so an entry stored with a "||SubKey" suffix is not found
			// by the plain FolderFullID; a null key makes TryGetValue throw ArgumentNullException.
			itemsRoute.TryGetValue(folderFullID,out result);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// FolderFullID をキーとして設備機器の元データツリーアイテムを検索します。
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		public SpotPartsTreeItem FindSubset(string folderFullID)
		{
			SpotPartsTreeItem result = null;
			// Same lookup as FindRoute, against the subset table; a miss leaves result null.
			itemsSubset.TryGetValue(folderFullID,out result);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// FolderFullID と SubKey の連結文字列をキーとして設備機器の元データツリーアイテムを検索します。
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		/// <param name="subKey">
		/// キーとして指定するSubKey。
		/// </param>
		public SpotPartsTreeItem FindParts(string folderFullID,string subKey)
		{
			SpotPartsTreeItem result = null;
			// An empty or null subKey looks up the plain key; otherwise "FolderFullID||subKey" is
			// built to match the key SetItems stored.
			if( string.IsNullOrEmpty(subKey) )
			{
				itemsParts.TryGetValue(folderFullID,out result);
			}
			else
			{
				itemsParts.TryGetValue(string.Concat(folderFullID+"||",subKey),out result);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// FolderFullIDをキーとして設備機器の元データツリーアイテムを検索します。
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		public SpotPartsTreeItem FindParts(string folderFullID)
		{
			// Passing "" selects the plain-key branch, so only entries gathered from nodes without
			// a SubKey match.
			return this.FindParts(folderFullID,"");
		}

		/// <summary>
		/// FolderFullIDとSubKeyの連結文字列をキーとして設備機器の元データツリーアイテムを検索します。
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		/// <param name="subKey">
		/// キーとして指定するSubKey。
		/// </param>
		public SpotPartsTreeItem FindDatas(string folderFullID,string subKey)
		{
			SpotPartsTreeItem result = null;
			// Same key rule as FindParts, against the data table.
			if( string.IsNullOrEmpty(subKey) )
			{
				itemsDatas.TryGetValue(folderFullID,out result);
			}
			else
			{
				itemsDatas.TryGetValue(string.Concat(folderFullID+"||",subKey),out result);
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// FolderFullIDをキーとして設備機器の元データツリーアイテムを検索します。
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		public SpotPartsTreeItem FindDatas(string folderFullID)
		{
			return this.FindDatas(folderFullID,"");
		}

		/// <summary>
		/// FolderFullIDとSubKeyの連結文字列をキーとして設備機器の元データツリーアイテムを検索します。
		/// 設備機器を先に、配線データを後にが検索する
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		/// <param name="subKey">
		/// キーとして指定するSubKey。
		/// </param>
		public SpotPartsTreeItem FindPartsAndDatas(string folderFullID,string subKey)
		{
			SpotPartsTreeItem result = null;
			if(string.IsNullOrEmpty(subKey))
			{
				// The parts table is checked first, so a key present in both tables returns the
				// parts entry; a miss in both leaves result null, because TryGetValue sets it to
				// null on a miss.
				if( !itemsParts.TryGetValue(folderFullID,out result) )
				{
					itemsDatas.TryGetValue(folderFullID,out result);
				}
			}
			else
			{
				if( !itemsParts.TryGetValue(string.Concat(folderFullID+"||",subKey),out result) )
				{
					itemsDatas.TryGetValue(string.Concat(folderFullID+"||",subKey),out result);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// FolderFullIDをキーとして設備機器の元データツリーアイテムを検索します。
		/// </summary>
		/// <param name="folderFullID">
		/// キーとして指定するFolderFullID。
		/// </param>
		public SpotPartsTreeItem FindPartsAndDatas(string folderFullID)
		{
			// Passing "" searches both tables by the plain FolderFullID, parts first.
			return this.FindPartsAndDatas(folderFullID,"");
		}
	}
}
