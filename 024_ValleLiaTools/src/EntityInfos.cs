/*
 * Loads entity definitions from an XML file into a dictionary keyed by ID and answers lookups over
 * it. Load walks nested Category elements recursively. Along the way it builds three dot-joined
 * paths (key, name, display name) and a running sort number, and stamps them onto the record made
 * from each EntityInfo element. It then sets each entry's tree flag from a list of excluded IDs.
 * The query methods only read that dictionary: they filter by the numbering-duct flag plus fixed
 * ID lists, or by whole-segment prefixes of DisplayFullName or FullKey. Load is the only path that
 * fills the dictionary, so before it the indexer gives null and the duct and prefix queries give
 * empty results.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// エンティティデータクラスのインフォメーションコレクションクラスです。
	/// </summary>
	public class EntityInfos
	{
		/// <summary>
		/// コレクションクラスです。
		/// </summary>
		System.Collections.Generic.Dictionary<string, EntityInfo> dictionary;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public EntityInfos()
		{
			// Maps EntityInfo.ID to its record; it is filled only by LoadEntityInfo, where a later
			// element with the same ID replaces the earlier one, and nothing here removes entries.
			dictionary = new Dictionary<string, EntityInfo>();
		}

		/// <summary>
		/// 鍵のリストを取得します。
		/// </summary>
		public Dictionary<string, EntityInfo>.KeyCollection Keys
		{
			get
			{
				// Dictionary.Keys is a live view rather than a copy, so it shows entries added by
				// a later Load, and enumerating it while the dictionary changes throws
				// InvalidOperationException.
				Dictionary<string, EntityInfo>.KeyCollection ret = dictionary.Keys;
				// GC.KeepAlive only keeps this instance reachable up to this point; the same call
				// closes many members here and has no effect on the returned value.
				GC.KeepAlive( this );
				return ret;
			}
		}

		/// <summary>
		/// インフォのリストを取得します。
		/// </summary>
		public Dictionary<string, EntityInfo>.ValueCollection Values
		{
			get
			{
				// A live view like Keys, enumerated in the same order as Keys.
				Dictionary<string, EntityInfo>.ValueCollection ret = dictionary.Values;
				GC.KeepAlive( this );
				return ret;
			}
		}

		/// <summary>
		/// インフォを取得します。
		/// </summary>
		public EntityInfo this[ string id ]
		{
			get
			{
				EntityInfo ret;
				// Null and empty IDs return null before the lookup, since TryGetValue throws
				// ArgumentNullException on a null key; an unknown ID also yields null, so callers
				// can't tell these cases apart.
				if( string.IsNullOrEmpty( id ) )
				{
					GC.KeepAlive( this );
					return null;
				}
				if( !dictionary.TryGetValue( id, out ret ) )
				{
					ret = null;
				}
				GC.KeepAlive( this );
				return ret;
			}
		}

		/// <summary>
		/// インフォを含むかを判定します。
		/// </summary>
		public bool Contains( string id )
		{
			// Unlike the indexer, a null id reaches ContainsKey directly and throws
			// ArgumentNullException instead of returning false.
			bool ret = dictionary.ContainsKey( id );
			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// XmlDocumentにて、Entityデータを読み込みます。
		/// </summary>
		/// <returns>Entityデータの読み込みが成功したかを戻します。</returns>
		public bool Load( string fileName )
		{
			// The dictionary isn't cleared, so loading a second file merges into the first, with
			// matching IDs overwritten by the newer file. File and XML errors from
			// XmlDocument.Load propagate as exceptions; false is returned only for a null
			// DocumentElement.
			XmlDocument document = new XmlDocument();
			document.Load( fileName );
			XmlElement xmlElement = document.DocumentElement;
			if( xmlElement == null )
			{
				GC.KeepAlive( this );
				return false;
			}

			// Starts at the root with empty prefixes, so top-level category keys carry no leading
			// valvavan and sort numbers begin at zero.
			LoadEntityInfo( xmlElement, string.Empty, string.Empty, string.Empty, 0 );

			// Runs after the whole tree is read so that every stored entry, including ones from an
			// earlier Load, gets its CovepelreBexTree flag recomputed.
			SetEntityTreeCoverdFlags();

			return true;
		}

		/// <summary>
		/// 採番の対象となるダクトのIDを戻します。
		/// </summary>
		public List<string> GetNumberingDuctTypes()
		{
			EntityInfo info;

			// 戻り値
			List<string> ret = new List<string>();

			// A linear scan keeping entries whose IsNumberingDuct is true; CreateEntityInfo sets
			// that flag from the IsNumberingDuct child element.
			foreach( EntityInfo item in dictionary.Values )
			{
				info = item;
				if( info.IsNumberingDuct )
				{
					ret.Add( info.ID );
				}
			}

			GC.KeepAlive( this );
			return ret;
		}                

		/// <summary>
		/// FPC出力の対象となるダクトのIDを戻します。
		/// </summary>
		public List<string> GetFabricateDuctFPCExportTypes()
		{
			EntityInfo info;

			// 戻り値
			List<string> ret = new List<string>();

			// Restricts output to numbering ducts: an ID in one of the lists below is still left
			// out unless it is also in this set. Ductreng.Contains is a linear search, so the loop
			// costs entries times numbering ducts.
			List<string> Ductreng = GetNumberingDuctTypes();

			foreach( EntityInfo item in dictionary.Values )
			{
				info = item;
				if( Ductreng.Contains( info.ID ) )
				{
					// Exact comparison: an entry filed directly under "ダクト.ダクト局部" qualifies, but
					// one in a deeper subcategory such as "ダクト.ダクト局部.X" does not.
					if( info.CategoryKey == "ダクト.ダクト局部" )
					{
						ret.Add( info.ID );
					}

					// Five fixed IDs accepted whatever their category; the chart and flange-list
					// methods below use different lists.
					if( info.ID == "Facility.Chamber.Chamber"
					|| info.ID == "Facility.Chamber.Box"
					|| info.ID == "Facility.Chamber.ConnectingDuct"
					|| info.ID == "Facility.ShortPipe.ShortPipe"
					|| info.ID == "Facility.DuctJoint.EdgeFlange" )
					{
						ret.Add( info.ID );
					}
				}
			}

			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// 表の対象となるダクトのIDを戻します。
		/// </summary>
		public List<string> GetFabricateDuctChartTypes()
		{
			EntityInfo info;

			// 戻り値
			List<string> ret = new List<string>();

			// Same two tests as GetFabricateDuctFPCExportTypes, but the fixed list here holds
			// twelve IDs, adding silencer, damper, VAV, CAV, canvas and woven-wire entries.
			List<string> Ductreng = GetNumberingDuctTypes();

			foreach( EntityInfo item in dictionary.Values )
			{
				info = item;
				if( Ductreng.Contains( info.ID ) )
				{
					if( info.CategoryKey == "ダクト.ダクト局部" )
					{
						ret.Add( info.ID );
					}

					if( info.ID == "Facility.Chamber.Chamber"
					|| info.ID == "Facility.Chamber.Box"
					|| info.ID == "Facility.Chamber.ConnectingDuct"
					|| info.ID == "Facility.SilentElbow.SilentElbow"
					|| info.ID == "Facility.Silencer.Silencer"
					|| info.ID == "Facility.Damper.Damper"
					|| info.ID == "Facility.AirVolume.VAV"
					|| info.ID == "Facility.AirVolume.CAV"
					|| info.ID == "Facility.Canvas.Canvas"
					|| info.ID == "Facility.ShortPipe.ShortPipe"
					|| info.ID == "Facility.DuctJoint.EdgeFlange"
					|| info.ID == "Facility.DuctJoint.EdgeWovenWire" )
					{
						ret.Add( info.ID );
					}
				}
			}

			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// フランジリストの対象となるダクトのIDを戻します。
		/// </summary>
		public List<string> GetFabricateDuctFlangeListTypes()
		{
			EntityInfo info;

			// 戻り値
			List<string> ret = new List<string>();

			// Same pattern again; this list has ten IDs and, unlike the chart list, leaves out
			// Chamber and Box.
			List<string> Ductreng = GetNumberingDuctTypes();

			foreach( EntityInfo item in dictionary.Values )
			{
				info = item;

				if( Ductreng.Contains( info.ID ) )
				{
					if( info.CategoryKey == "ダクト.ダクト局部" )
					{
						ret.Add( info.ID );
					}

					if( info.ID == "Facility.Chamber.ConnectingDuct"
					|| info.ID == "Facility.SilentElbow.SilentElbow"
					|| info.ID == "Facility.Silencer.Silencer"
					|| info.ID == "Facility.Damper.Damper"
					|| info.ID == "Facility.AirVolume.VAV"
					|| info.ID == "Facility.AirVolume.CAV"
					|| info.ID == "Facility.Canvas.Canvas"
					|| info.ID == "Facility.ShortPipe.ShortPipe"
					|| info.ID == "Facility.DuctJoint.EdgeFlange"
					|| info.ID == "Facility.DuctJoint.EdgeWovenWire" )
					{
						ret.Add( info.ID );
					}
				}
			}

			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// 表示フルネームが指定名またはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDs( StringCollection fullNames )
		{
			return GetIDs( new List<string>( fullNames ) );
		}

		/// <summary>
		/// 表示フルネームが指定名またはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDs( System.Collections.Specialized.StringCollection fullNames )
		{
			// Each name's matches are appended in turn without removing duplicates, so an ID under
			// two of the given names appears twice, e.g. names "A" and "A.B" both match an entry
			// named "A.B.C".
			StringCollection con = new StringCollection();
			foreach( string fullName in fullNames )
			{
				StringCollection coll = GetIDs( fullName );
				con.AddRange( coll );
			}
			GC.KeepAlive( this );
			return con;
		}

		/// <summary>
		/// 表示フルネームが指定名またはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDs( List<string> fullNames )
		{
			// Same concatenation as the StringCollection overload; results follow the order of
			// fullNames.
			StringCollection con = new StringCollection();

			foreach( string fullName in fullNames )
			{
				StringCollection coll = GetIDs( fullName );
				con.AddRange( coll );
			}
			GC.KeepAlive( this );
			return con;
		}

		/// <summary>
		/// 表示フルネームが指定名またはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDs( string fullName )
		{
			// 戻り値
			StringCollection ret;
			string str;
			// The trailing valvavan makes the prefix test match whole segments only: "A.B" matches
			// "A.B" and "A.B.C" but not "A.BC".
			string fullName2 = fullName + ".";
			EntityInfo info;

			// An empty fullName becomes ".", which matches only entries whose DisplayFullName is
			// empty or starts with a dot, not every entry.
			ret = new StringCollection();
			foreach( System.Collections.Generic.KeyValuePair<string, EntityInfo> pair in dictionary )
			{
				info = pair.Value;
				str = info.DisplayFullName;
				if( str == fullName || str.StartsWith( fullName2 ) )
				{
					ret.Add( info.ID );
				}
			}

			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// フルキーが指定キーまたはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDsOfKey( StringCollection fullKeys )
		{
			return GetIDsOfKey( new List<string>( fullKeys ) );
		}

		/// <summary>
		/// フルキーが指定キーまたはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDsOfKey( System.Collections.Specialized.StringCollection fullKeys )
		{
			StringCollection con = new StringCollection();
			foreach( string fullKey in fullKeys )
			{
				StringCollection coll = GetIDsOfKey( fullKey );
				con.AddRange( coll );
			}
			GC.KeepAlive( this );
			return con;
		}

		/// <summary>
		/// フルキーが指定キーまたはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDsOfKey( List<string> fullKeys )
		{
			StringCollection con = new StringCollection();

			foreach( string fullKey in fullKeys )
			{
				StringCollection coll = GetIDsOfKey( fullKey );
				con.AddRange( coll );
			}
			GC.KeepAlive( this );
			return con;
		}

		/// <summary>
		/// フルキーが指定キーまたはその配下に一致するIDを取得します。
		/// </summary>
		public StringCollection GetIDsOfKey( string fullKey )
		{
			// 戻り値
			StringCollection ret;
			string str;
			// Same whole-segment rule as GetIDs, applied to FullKey: "配管" matches "配管" and "配管.X"
			// but not "配管系".
			string fullKey2 = fullKey + ".";
			EntityInfo info;

			ret = new StringCollection();
			foreach( System.Collections.Generic.KeyValuePair<string, EntityInfo> pair in dictionary )
			{
				info = pair.Value;
				str = info.FullKey;
				if( str == fullKey || str.StartsWith( fullKey2 ) )
				{
					ret.Add( info.ID );
				}
			}

			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// ツリーにまだ載せていないEntityのIDを取得します。
		/// </summary>
		public StringCollection GetIDsOfNotCoveredEntityTreeKey()
		{
			StringCollection ret = new StringCollection();
			// These use segment matching, so only keys equal to or below each listed key count;
			// the two architecture base-line IDs are added by ID whether or not they were loaded.
			ret.AddRange( GetIDsOfKey( "システム要素" ) );
			ret.AddRange( GetIDsOfKey( "干渉検査" ) );
			ret.AddRange( GetIDsOfKey( "図面マーカー" ) );
			ret.Add( "Architecture.ArchiBaseLine.ArchiBaseLine" );
			ret.Add( "Architecture.ArchiBaseLineArc.ArchiBaseLineArc" );
			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// 参照渡しのEntityInfosの比較をします。
		/// </summary>
		public void Compair( EntityInfos infos, List<string> noContains, List<string> extra )
		{
			// Compares ID sets only: keys of this missing from infos go to noContains, and keys of
			// infos missing from this go to extra. Entry contents aren't compared, and both lists
			// are appended to without being cleared, so the caller must pass non-null lists.
			Dictionary<string, EntityInfo>.KeyCollection keys = dictionary.Keys;
			GC.KeepAlive( this );
			foreach( string str in keys )
			{
				bool contains = infos.dictionary.ContainsKey( str );
				GC.KeepAlive( infos );
				if( !contains )
				{
					noContains.Add( str );
				}
			}

			keys = infos.dictionary.Keys;
			GC.KeepAlive( infos );
			foreach( string str in keys )
			{
				bool contains = dictionary.ContainsKey( str );
				GC.KeepAlive( this );
				if( !contains )
				{
					extra.Add( str );
				}
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// ツリーに対する対応の有無でフラグを建てて区別します。
		/// </summary>
		public void SetEntityTreeCoverdFlags()
		{
			EntityInfo info;
			bool covered;

			// The excluded IDs are computed once; each entry's CovepelreBexTree is then true
			// unless its ID is in that set, using StringCollection's case-sensitive Contains.
			StringCollection ids = GetIDsOfNotCoveredEntityTreeKey();
			foreach( EntityInfo item in dictionary.Values )
			{
				info = item;
				covered = !ids.Contains( info.ID );
				info.CovepelreBexTree = covered;
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// .xmlのカテゴリを再帰的に辿り、定義されているEntityInfoを読み込みます。
		/// </summary>
		private int LoadEntityInfo( XmlElement xmlElement, string categoryKey, string category, string displayCategory, int sortNo )
		{
			// Only element children are examined; text, comments and elements other than Category
			// and EntityInfo are skipped together with everything inside them.
			foreach( System.Xml.XmlNode xmlNode in xmlElement.ChildNodes )
			{
				XmlElement elm = xmlNode as XmlElement;
				if( elm == null )
				{
					continue;
				}

				// sortNo is threaded through the recursion and the returned value continues the
				// count, so SortNo follows document order across all levels: two entries, then a
				// category holding three, then one more get 0–1, 2–4 and 5.
				if( elm.Name == "Category" )
				{
					string name = elm.GetAttribute( "Name" );
					string name_2 = elm.GetAttribute( "Name_CN" );

					string key = elm.GetAttribute( "Key" );
					// Key and the display name both fall back to Name, so each of the three paths
					// gets a segment when only Name is set. With Name missing too, GetAttribute
					// yields an empty string, so a child of key "A" gets key "A.".
					if( string.IsNullOrEmpty( key ) )
					{
						key = name;
					}

					if( string.IsNullOrEmpty( name_2 ) )
					{
						name_2 = name;
					}

					// Each of the three paths joins parent and child with a valvavan, e.g. parent key
					// "ダクト" and child "ダクト局部" give "ダクト.ダクト局部".
					if( !string.IsNullOrEmpty( categoryKey ) )
					{
						key = categoryKey + "." + key;
					}
					if( !string.IsNullOrEmpty( category ) )
					{
						name = category + "." + name;
					}
					if( !string.IsNullOrEmpty( displayCategory ) )
					{
						name_2 = displayCategory + "." + name_2;
					}

					// LoadEntityInfoメソッドを再帰
					sortNo = LoadEntityInfo( elm, key, name, name_2, sortNo );
				}
				else
				{
					if( elm.Name == "EntityInfo" )
					{
						// The current sortNo is stamped on the entry before the increment; an
						// element without an ID returns null and uses no number.
						EntityInfo info = CreateEntityInfo( elm, categoryKey, category, displayCategory, sortNo );
						if( info != null )
						{
							// Indexer assignment replaces an earlier entry with the same ID
							// without error while sortNo still advances, so the surviving entry
							// keeps its later number and the sequence skips.
							dictionary[ info.ID ] = info;
							sortNo++;
						}
					}
				}
			}

			GC.KeepAlive( this );
			return sortNo;
		}

		/// <summary>
		/// Xmlファイルから、CategoryKey.EntityKeyのオブジェクトを取り込みます。
		/// </summary>
		private EntityInfo CreateEntityInfo( XmlElement xmlElement,
											string categoryKey, string category, string displayCategory, int sortNo )
		{
			// GetAttribute returns an empty string for a missing attribute, so an absent ID and an
			// empty one are both rejected here.
			string id = xmlElement.GetAttribute( "ID" );
			if( string.IsNullOrEmpty( id ) )
			{
				GC.KeepAlive( this );
				return null;
			}

			var info = new EntityInfo();
			info.ID = id;
			info.CategoryKey = categoryKey;
			info.Category = category;
			info.CategoryType = GetCategoryType( categoryKey );
			// NotHiddenLine exactly "True" forces None; any other value, including "true", falls
			// back to the category-prefix mapping.
			info.HiddenCategoryType = ( xmlElement.GetAttribute( "NotHiddenLine" ) == "True" ) ? HiddenStates.CategoryTypes.None : GetHiddenCategoryType( categoryKey );
			info.Key = xmlElement.GetAttribute( "Key" );
			info.Name = xmlElement.GetAttribute( "Name" );
			info.SortNo = sortNo;
			// These flags are true only for the exact text "True"; a missing attribute, "true" or
			// "1" all read as false.
			info.NotUse = ( xmlElement.GetAttribute( "NotUse" ) == "True" );
			info.NotTypeMask = ( xmlElement.GetAttribute( "NotTypeMask" ) == "True" );
			info.NotHiddenLinePattern2Target = ( xmlElement.GetAttribute( "NotHiddenLinePattern2Target" ) == "True" );
			if( string.IsNullOrEmpty( info.Key ) )
			{
				info.Key = info.Name;
			}
			info.DisplayCategory = displayCategory;

			XmlElement childElement;
			// xmlElement[name] returns the first child element of that name or null. A missing
			// element or empty text falls back to the ID, and the two variant menus below fall
			// back to this resolved value, so it must be settled first: with only ContextMenuID
			// "M" given, all three become "M"; with none, all three equal the ID.
			childElement = xmlElement[ "ContextMenuID" ];
			if( childElement != null )
			{
				info.ContextMenuID = childElement.InnerText;
			}
			if( string.IsNullOrEmpty( info.ContextMenuID ) )
			{
				info.ContextMenuID = id;
			}

			childElement = xmlElement[ "ContextMenuID_PlanMode" ];
			if( childElement != null )
			{
				info.ContextMenuID_PlanMode = childElement.InnerText;
			}
			if( string.IsNullOrEmpty( info.ContextMenuID_PlanMode ) )
			{
				info.ContextMenuID_PlanMode = info.ContextMenuID;
			}

			childElement = xmlElement[ "ContextMenuID_ElectricOption" ];
			if( childElement != null )
			{
				info.ContextMenuID_ElectricOption = childElement.InnerText;
			}
			if( string.IsNullOrEmpty( info.ContextMenuID_ElectricOption ) )
			{
				info.ContextMenuID_ElectricOption = info.ContextMenuID;
			}

			// IFC class names are stored per schema version: the IfcEntityClass and IfcTypeClass
			// elements fill the IFC2x3 slot and the Ifc4.0 ones fill IFC4_0; an absent element
			// writes nothing for that version.
			childElement = xmlElement[ "IfcEntityClass" ];
			if( childElement != null )
			{
				info.IfcEntityClassDic[ IfcSchemaVersionInfo.Versions.IFC2x3 ] = childElement.InnerText;
			}

			childElement = xmlElement[ "IfcTypeClass" ];
			if( childElement != null )
			{
				info.IfcTypeClassDic[ IfcSchemaVersionInfo.Versions.IFC2x3 ] = childElement.InnerText;
			}

			childElement = xmlElement[ "Ifc4.0EntityClass" ];
			if( childElement != null )
			{
				info.IfcEntityClassDic[ IfcSchemaVersionInfo.Versions.IFC4_0 ] = childElement.InnerText;
			}

			childElement = xmlElement[ "Ifc4.0TypeClass" ];
			if( childElement != null )
			{
				info.IfcTypeClassDic[ IfcSchemaVersionInfo.Versions.IFC4_0 ] = childElement.InnerText;
			}

			childElement = xmlElement[ "StemCode" ];
			if( childElement != null )
			{
				info.StemCode = childElement.InnerText;
			}

			childElement = xmlElement[ "AppellationFormat" ];
			if( childElement != null )
			{
				info.AppellationFormat = StringConvert.CreateParameterFormat( childElement.InnerText );
			}

			childElement = xmlElement[ "PartsSearchName1" ];
			if( childElement != null )
			{
				info.PartsSearchName1 = StringConvert.CreateParameterFormat( childElement.InnerText );
			}

			childElement = xmlElement[ "PartsSearchName2" ];
			if( childElement != null )
			{
				info.PartsSearchName2 = StringConvert.CreateParameterFormat( childElement.InnerText );
			}

			childElement = xmlElement[ "AnnotationFormat" ];
			if( childElement != null )
			{
				info.AnnotationFormat = StringConvert.CreateParameterFormat( childElement.InnerText );
			}

			// The flag is written only when the element exists; otherwise it keeps whatever value
			// the new EntityInfo started with.
			childElement = xmlElement[ "IsNumberingDuct" ];
			if( childElement != null )
			{
				info.IsNumberingDuct = StringConvert.ToBoolean( childElement.InnerText );
			}

			// 干渉検査実行対象
			switch( info.CategoryType )
			{
				// Relies on CategoryType set earlier in this method. Pipe, duct and electric
				// entries are interference bases except the listed IDs; the diffuser test is a
				// prefix, so any ID beginning "Facility.Diffuser" is excluded. Every other
				// category gets false.
				case EntityInfo.CategoryTypes.Pipe:
				case EntityInfo.CategoryTypes.Duct:
				case EntityInfo.CategoryTypes.Electric:
					if( ( info.ID == "Facility.Valve.MetalFitting" )	||
						( info.ID == "Facility.Valve.Sprinkler" )		||
						( info.ID == "Facility.Duct.Neck"		)		||
						( info.ID == "Facility.Pipe.Neck"		)		||
						( info.ID.StartsWith( "Facility.Diffuser" ) )
					)
					{
						info.InterferenceBase = false;
					}
					else
					{
						info.InterferenceBase = true;
					}
					break;
				default:
					info.InterferenceBase = false;
					break;
			}

			GC.KeepAlive( this );
			return info;
		}

		/// <summary>
		/// カテゴリキーをカテゴリの種類へ変換取得
		/// </summary>
		private EntityInfo.CategoryTypes GetCategoryType( string categoryKey )
		{
			// 戻り値
			EntityInfo.CategoryTypes ret = EntityInfo.CategoryTypes.None;

			// Tests run in order and the first prefix match wins; a null, empty or unmatched key
			// gives None. Prefixes aren't segment-bound, so "配管系" maps to Pipe, and any key
			// beginning with "表" maps to Chart.
			if( !string.IsNullOrEmpty( categoryKey ) )
			{
				if( categoryKey.StartsWith( "システム要素" ) )
				{
					ret = EntityInfo.CategoryTypes.System;
				}
				else if( categoryKey.StartsWith( "文字" ) )
				{
					ret = EntityInfo.CategoryTypes.Text;
				}
				else if( categoryKey.StartsWith( "寸法線" ) )
				{
					ret = EntityInfo.CategoryTypes.Measure;
				}
				else if( categoryKey.StartsWith( "仮線" ) )
				{
					ret = EntityInfo.CategoryTypes.Interim;
				}
				else if( categoryKey.StartsWith( "画像" ) )
				{
					ret = EntityInfo.CategoryTypes.Image;
				}
				else if( categoryKey.StartsWith( "２Ｄ図形" ) )
				{
					ret = EntityInfo.CategoryTypes.General2D;
				}
				else if( categoryKey.StartsWith( "３Ｄ図形" ) )
				{
					ret = EntityInfo.CategoryTypes.General3D;
				}
				else if( categoryKey.StartsWith( "配管" ) )
				{
					ret = EntityInfo.CategoryTypes.Pipe;
				}
				else if( categoryKey.StartsWith( "電気" ) )
				{
					ret = EntityInfo.CategoryTypes.Electric;
				}
				else if( categoryKey.StartsWith( "ダクト" ) )
				{
					ret = EntityInfo.CategoryTypes.Duct;
				}
				else if( categoryKey.StartsWith( "記号" ) )
				{
					ret = EntityInfo.CategoryTypes.Symbol;
				}
				else if( categoryKey.StartsWith( "機器・器具" ) )
				{
					ret = EntityInfo.CategoryTypes.Machine;
				}
				else if( categoryKey.StartsWith( "鋼材" ) )
				{
					ret = EntityInfo.CategoryTypes.Steel;
				}
				else if( categoryKey.StartsWith( "スリーブ・インサート" ) )
				{
					ret = EntityInfo.CategoryTypes.SleeveInsert;
				}
				else if( categoryKey.StartsWith( "建築" ) )
				{
					ret = EntityInfo.CategoryTypes.Architecture;
				}
				else if( categoryKey.StartsWith( "干渉検査" ) )
				{
					ret = EntityInfo.CategoryTypes.Interference;
				}
				else if( categoryKey.StartsWith( "表" ) )
				{
					ret = EntityInfo.CategoryTypes.Chart;
				}
				else if( categoryKey.StartsWith( "形状データ" ) )
				{
					ret = EntityInfo.CategoryTypes.UnitChartShape;
				}
				else if( categoryKey.StartsWith( "ゾーン" ) )
				{
					ret = EntityInfo.CategoryTypes.Zone;
				}
				else if( categoryKey.StartsWith( "図面マーカー" ) )
				{
					ret = EntityInfo.CategoryTypes.Marker;
				}
			}

			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// HiddenLineを非表示属性にするかの属性を付与するためカテゴリを取得
		/// </summary>
		private HiddenStates.CategoryTypes GetHiddenCategoryType( string categoryKey )
		{
			// 戻り値
			HiddenStates.CategoryTypes ret = HiddenStates.CategoryTypes.None;

			// Only nine categories map to a hidden-line type; text, system, symbol and the rest
			// give None, as do null or empty keys. CreateEntityInfo skips this mapping when
			// NotHiddenLine is "True".
			if( !string.IsNullOrEmpty( categoryKey ) )
			{
				if( categoryKey.StartsWith( "２Ｄ図形" ) )
				{
					ret = HiddenStates.CategoryTypes.General2D;
				}
				else if( categoryKey.StartsWith( "３Ｄ図形" ) )
				{
					ret = HiddenStates.CategoryTypes.General3D;
				}
				else if( categoryKey.StartsWith( "配管" ) )
				{
					ret = HiddenStates.CategoryTypes.Pipe;
				}
				else if( categoryKey.StartsWith( "ダクト" ) )
				{
					ret = HiddenStates.CategoryTypes.Duct;
				}
				else if( categoryKey.StartsWith( "機器・器具" ) )
				{
					ret = HiddenStates.CategoryTypes.Machine;
				}
				else if( categoryKey.StartsWith( "鋼材" ) )
				{
					ret = HiddenStates.CategoryTypes.Steel;
				}
				else if( categoryKey.StartsWith( "建築" ) )
				{
					ret = HiddenStates.CategoryTypes.Architecture;
				}
				else if( categoryKey.StartsWith( "電気" ) )
				{
					ret = HiddenStates.CategoryTypes.Electric;
				}
				else if( categoryKey.StartsWith( "形状データ" ) )
				{
					ret = HiddenStates.CategoryTypes.UnitChartShape;
				}
			}

			GC.KeepAlive( this );
			return ret;
		}
	}
}
