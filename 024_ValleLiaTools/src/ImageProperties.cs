/*
 * ImageProperty records one image reference: a name, a path, an embedded ID, and a preference for
 * storing the path as relative. ImageProperties keeps an ordered list of them. Both types copy and
 * compare field by field, and both save and load through DictionaryReader and DictionaryWriter
 * under string keys built from a caller's prefix. A path is written relative to the writer's
 * BasePath only when RelativePath is set, no cloud storage service is named, and the conversion
 * succeeds. A separate Relative flag records this, and reading turns the path back into an
 * absolute one only when that flag is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/****************************************************************************/
	/*! 画像情報                                                                */
	/****************************************************************************/
	[Serializable]
	public class ImageProperty
	{
		/************************************************************************/
		/*! 名前                                                                */
		/************************************************************************/
		public string	Name;
		/************************************************************************/
		/*! パス                                                                */
		/************************************************************************/
		public string	Path;
		/************************************************************************/
		/*! 相対パスにする                                                      */
		/************************************************************************/
		public bool	RelativePath;
		/************************************************************************/
		/*! パスが埋め込みの場合のＩＤ                                          */
		/************************************************************************/
		public string	EmbeddedID;
		/************************************************************************/
		/*! 埋め込みかどうか取得                                                */
		/************************************************************************/
		public bool Embedded { get { return !String.IsNullOrEmpty( EmbeddedID ); } }
		/************************************************************************/
		/*! クローン作成                                                        */
		/************************************************************************/
		public ImageProperty Clone()
		{
			// Copies all four fields into a new instance. The fields are strings and a bool, so
			// the clone shares nothing that can change.
			var item = new ImageProperty();
			item.Copy( this );
			return item;
		}
		/************************************************************************/
		/*! 画像情報をコピー                                                    */
		/************************************************************************/
		public void Copy( ImageProperty source )
		{
			Name = source.Name;
			Path = source.Path;
			RelativePath = source.RelativePath;
			EmbeddedID = source.EmbeddedID;
		}
		/************************************************************************/
		/*! 等しいかどうかの判別                                                */
		/************************************************************************/
		public bool IsEqual( ImageProperty source )
		{
			// Compares all four fields with ordinal string equality, so the same path written with
			// different case counts as different.
			bool success = ( Name == source.Name && 
							  Path == source.Path && 
							  RelativePath == source.RelativePath && 
							  EmbeddedID == source.EmbeddedID );
			
			GC.KeepAlive((object)this);
			
			return success;
		}
		/************************************************************************/
		/*! 画像情報をファイルから読み込みため                                  */
		/************************************************************************/
		public void Read( DictionaryReader reader, string key )
		{
			// Each field is stored under the prefix plus its name, e.g. prefix "Images0." gives
			// "Images0.Name", "Images0.Path", "Images0.EmbeddedID" and "Images0.RelativePath".
			reader.ReadString( key + "Name", ref Name );
			reader.ReadString( key + "Path", ref Path );
			reader.ReadString( key + "EmbeddedID", ref EmbeddedID );
			reader.ReadBoolean( key + "RelativePath", ref RelativePath );

			// Relative says whether Write actually stored a relative path, which can differ from
			// the RelativePath preference.
			bool relative = false;
			reader.ReadBoolean( key + "Relative", ref relative );
			if ( relative )
			{
				// With a cloud storage service named, the stored path is kept as read. Otherwise
				// it is resolved against the reader's BasePath, and a null result keeps the stored
				// text.
				if ( String.IsNullOrEmpty( reader.CloudStorageService ) )
				{
					var sourcePath = Path;
					var path = ValleLia.Math.StringConvert.MakeAbsolutePath( reader.BasePath, sourcePath );
					if ( path != null )
						Path = path;
				}
			}
		}
		/************************************************************************/
		/*! 画像情報をファイルに書き込むため                                    */
		/************************************************************************/
		public void Write( DictionaryWriter writer, string key )
		{
			// Starts as the in-memory Path and is replaced only when the relative conversion
			// succeeds.
			var path = Path;

			var relative = false;
			if ( RelativePath )
			{
				// Same condition as in Read: a relative path is produced only when no cloud
				// storage service is named.
				if ( String.IsNullOrEmpty( writer.CloudStorageService ) )
				{
					var sourcePath = Path;
					var relativeFilePath = ValleLia.Math.StringConvert.MakeRelativePath( writer.BasePath, sourcePath );
					if ( relativeFilePath != null)
					{
						path = relativeFilePath;
						relative = true;
					}
				}
			}

			var name = Name;
			var embededID = EmbeddedID;
			var relativePath = RelativePath;

			writer.WriteString( key + "Name", name );
			writer.WriteString( key + "Path", path );
			writer.WriteString( key + "EmbeddedID", embededID );
			// This is the preference, not the outcome. A path that could not be made relative is
			// tried again on the next save.
			writer.WriteBoolean( key + "RelativePath", relativePath );

			// Read uses this flag, not RelativePath, to decide whether to resolve the path.
			writer.WriteBoolean( key + "Relative", relative );
			
			GC.KeepAlive((object)this);
		}
	}
	/****************************************************************************/
	/*! 画像情報リスト                                                          */
	/****************************************************************************/
	[Serializable]
	public class ImageProperties : IEnumerable
	{
		/// <summary>
		/// Copy and Clone fill this list with new ImageProperty objects. Add and Insert store the
		/// caller's own object.
		/// </summary>
		private List<ImageProperty>	items;

		public ImageProperties()
		{
			items = new List<ImageProperty>();
		}
		/************************************************************************/
		/*! 画像情報アイテム数                                                  */
		/************************************************************************/
		public int Count { get { int value = items.Count; GC.KeepAlive((object)this); return value; } }
		/************************************************************************/
		/*! 画像情報を取得                                                      */
		/************************************************************************/
		public ImageProperty this[int index]
		{
			// Out-of-range indexes, including negative ones, return null instead of throwing.
			get
			{
				if ( 0 <= index && index < items.Count )
				{
					var value = items[index];
					GC.KeepAlive((object)this);
					return value;
				}

				GC.KeepAlive((object)this);

				return null;
			}
		}
		/************************************************************************/
		/*! クローン作成                                                        */
		/************************************************************************/
		public ImageProperties Clone()
		{
			// Deep copy: each item is copied into a new ImageProperty.
			var item = new ImageProperties();
			item.Copy( this );
			return item;
		}
		/************************************************************************/
		/*! コピーを行う                                                        */
		/************************************************************************/
		public void Copy( ImageProperties source )
		{
			// Cleared first, so the earlier contents are replaced rather than merged.
			items.Clear();
			foreach( var value in source.items )
			{
				var item = new ImageProperty();
				item.Copy( value );
				items.Add( item );
			}

			GC.KeepAlive((object)this);
		}
		/************************************************************************/
		/*! 等しいかどうかの判別                                                */
		/************************************************************************/
		public bool IsEqual( ImageProperties source )
		{
			// Counts are compared first, then the items pair by pair. The check depends on order:
			// the same items in a different order are unequal.
			var sourceCount = source.items.Count;

			if ( items.Count != sourceCount )
			{
				GC.KeepAlive((object)this);
				return false;
			}

			for ( int i = 0; i < items.Count; ++ i )
			{
				var items = source.items;
				if ( !this.items[i].IsEqual( items[i] ) )
					return false;
			}

			GC.KeepAlive((object)this);

			return true;
		}
		/************************************************************************/
		/*! 画像情報ライブラリーに画像情報を追加する                            */
		/************************************************************************/
		public void Add( ImageProperty item )
		{
			items.Add( item );
			GC.KeepAlive((object)this);
		}
		/************************************************************************/
		/*! 画像情報ライブラリーに画像情報を挿入する                            */
		/************************************************************************/
		public void Insert( int index, ImageProperty item )
		{
			// index may run from 0 to Count inclusive; List.Insert throws outside that range.
			items.Insert( index, item );
			GC.KeepAlive((object)this);
		}
		/************************************************************************/
		/*! 画像情報ライブラリーから画像情報を除去する                          */
		/************************************************************************/
		public void Remove( ImageProperty item )
		{
			// Matches by reference, because ImageProperty does not override Equals, so a copy with
			// equal fields is not removed. Only the first occurrence is taken out.
			items.Remove( item );
			GC.KeepAlive((object)this);
		}
		/************************************************************************/
		/*! 画像情報ライブラリーから画像情報を除去する                          */
		/************************************************************************/
		public void Remove( int index )
		{
			// Unlike the indexer, an invalid index throws here.
			items.RemoveAt( index );
			GC.KeepAlive((object)this);
		}
		/************************************************************************/
		/*! 画像情報ライブラリー全体をクリアする                                */
		/************************************************************************/
		public void Clear()
		{
			items.Clear();
			GC.KeepAlive((object)this);
		}
		/************************************************************************/
		/*! 指定の名前の画像情報が存在するかどうかの判定                        */
		/************************************************************************/
		public bool Contains( string name )
		{
			// Exact, case-sensitive match on Name.
			foreach( var item in items )
			{
				if ( item.Name == name )
				{
					GC.KeepAlive((object)this);
					return true;
				}
			}

			return false;
		}
		/************************************************************************/
		/*! 指定の名前の画像情報を探す                                          */
		/************************************************************************/
		public int Find( string name )
		{
			// Returns the index of the first item whose Name matches exactly, or -1 when none
			// does.
			for ( int i = 0; i < items.Count; ++ i )
			{
				if ( items[i].Name == name )
					return i;
			}

			GC.KeepAlive((object)this);

			return -1;
		}
		/************************************************************************/
		/*! 列挙子を取得するため                                                */
		/************************************************************************/
		public virtual IEnumerator GetEnumerator()
		{
			var enumerator = (IEnumerator)items.GetEnumerator();
			GC.KeepAlive((object)this);
			return enumerator;
		}
		/************************************************************************/
		/*! 画像情報をファイルから読み込みため                                  */
		/************************************************************************/
		public void Read( DictionaryReader reader, string key )
		{
			// Replaces the whole list. Item i is read under key + i + ".", so key "Img" with i = 3
			// uses the prefix "Img3.".
			items.Clear();
			int	count = 0;
			reader.ReadInt32( key + "Count", ref count );
			for ( int i = 0; i < count; ++ i )
			{
				string name = key + i + ".";
				var item = new ImageProperty();
				item.Read( reader, name );

				// Items with an empty Path are dropped. The loaded list can therefore be shorter
				// than the stored Count, and later items move down in index.
				if ( !String.IsNullOrEmpty( item.Path ) )
					items.Add( item );
			}

			GC.KeepAlive((object)this);
		}
		/************************************************************************/
		/*! 画像情報をファイルに書き込むため                                    */
		/************************************************************************/
		public void Write( DictionaryWriter writer, string key )
		{
			// Writes every item, including ones with an empty Path, which Read later drops.
			writer.WriteInt32( key + "Count", items.Count );
			for ( int i = 0; i < items.Count; ++ i )
			{
				string name = key + i + ".";
				items[i].Write( writer, name );
			}

			GC.KeepAlive((object)this);
		}
	}
}
