/*
 * Collection of smoke exhaust areas keyed by their uint ID, with lookup, filtering by group and
 * base floor, and a pass that makes display names unique. Add stores each area under area.ID, so a
 * second area with the same ID replaces the first. Find and the indexer return null for an unknown
 * ID. Enumeration runs over a copied list of the values, and the three Get methods build their
 * results through that enumeration. UpdateSpaceNamesForUnique reads each area's base floor, name
 * and auto-name flag, then writes the chosen name back through SetCacheSpaceNameAssignmentIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 排煙区画を扱うクラスです。
	/// </summary>
	public class SmokeExhaustAreas
		:	IEnumerable
	{
		/// <summary>
		/// Maps area ID to area; each ID holds at most one area.
		/// </summary>
		private Dictionary<uint,SmokeExhaustArea> dictionary;

		/// <summary>
		/// <see cref="SmokeExhaustAreas" /> クラスの新しいインスタンスを生成します。
		/// </summary>
		public SmokeExhaustAreas()
		{
			dictionary = new Dictionary<uint, SmokeExhaustArea>();
		}

		#region foreach

		/// <summary>
		/// このオブジェクトを反復子と見なし、foreach文で順次取得する機能を許可します。
		/// </summary>
		/// <returns>この参照番号のオブジェクトに対応する参照</returns>
		public virtual IEnumerator GetEnumerator()
		{
			// Copies the values into a new list, so the returned enumerator does not walk the
			// dictionary itself and Add or Remove during a foreach does not invalidate it.
			List<SmokeExhaustArea> areas = new List<SmokeExhaustArea>();
			foreach ( SmokeExhaustArea area in dictionary.Values )
			{
				areas.Add( area );
			}
			return areas.GetEnumerator() ;
		}

		#endregion

		/// <summary>
		/// このクラスは、インデックサが定義されたことを示しています。
		/// </summary>
		/// <param name="id">空間ID</param>
		/// <returns>一致した空間情報。一致なしの場合はnull。</returns>
		public SmokeExhaustArea this[ uint id ]
		{
			get
			{
				return	Find( id ) ;
			}
		}

		#region プロパティ

		/// <summary>
		/// 排煙区画数を取得します。
		/// </summary>
		public int Count
		{
			get
			{
				return dictionary.Count;
			}
		}

		#endregion

		/// <summary>
		/// 空間情報をリストに追加します。
		/// </summary>
		/// <param name="area">空間情報</param>
		public void Add( SmokeExhaustArea area )
		{
			// Uses indexer assignment rather than Add, so an existing ID is overwritten instead of
			// throwing.
			dictionary[ area.ID ] = area;
		}

		/// <summary>
		/// 空間情報をリストから削除します。
		/// </summary>
		/// <param name="id">空間情報の空間ID</param>
		public void Remove( uint id )
		{
			dictionary.Remove( id );
		}
		/// <summary>
		/// 指定した空間情報がリストに含まれているか判定します。
		/// </summary>
		/// <param name="id">空間情報の空間ID</param>
		/// <returns>含まれている場合はtrue</returns>
		public bool Contains( uint id )
		{
			return dictionary.ContainsKey( id );
		}
		
		/// <summary>
		/// 指定した空間情報を取得します。含まれていない場合は、<see langword="null"/>を返します。
		/// </summary>
		/// <param name="id">空間情報の空間ID</param>
		/// <returns>空間情報</returns>
		public SmokeExhaustArea Find( uint id )
		{
			SmokeExhaustArea area = null;
			if ( dictionary.TryGetValue( id, out area ) )
			{
				return area;
			}
			return null;
		}

		/// <summary>
		/// リストをクリアします。
		/// </summary>
		public void Clear()
		{
			dictionary.Clear();
		}
		/// <summary>
		/// 排煙区画名が一意であるように名前を調整します。
		/// </summary>
		public void UpdateSpaceNamesForUnique()
		{
			// Holds the (base floor name, assigned name) pairs already taken; names only have to
			// differ within the same base floor.
			HashSet<Tuple<string,string>> currentNames
				=	new HashSet<Tuple<string,string>>();
			List<SmokeExhaustArea> fixedNames
				=	new List<SmokeExhaustArea>();
			List<SmokeExhaustArea> autoNames
				=	new List<SmokeExhaustArea>();
			foreach ( SmokeExhaustArea smokeExhaustArea in this.dictionary.Values )
			{
				// 自動番号付けの対象か
				if ( smokeExhaustArea.IsAutoName )
				{
					autoNames.Add( smokeExhaustArea );
				}
				else
				{
					fixedNames.Add( smokeExhaustArea );
				}
			}
			// 固定名先行、自動名後方のリストにする
			List<SmokeExhaustArea> orderedList
				=	 new List<SmokeExhaustArea>();
			// Fixed names come first, so they claim their names before any automatic name is
			// adjusted.
			orderedList.AddRange( fixedNames );
			orderedList.AddRange( autoNames );

			foreach ( SmokeExhaustArea  smokeExhaustArea in orderedList )
			{
				Tuple<string,string> baseNmTupleNm
					=	new Tuple<string, string>( smokeExhaustArea.BaseFloorName, smokeExhaustArea.NameWithoutIndex );

				// Suffixes start at 2, so the first holder of a name keeps it unmodified.
				int preferIndex = 2;
				// 既存のものと同名の場合は連番を付けて比較しなおし。
				if ( currentNames.Contains( baseNmTupleNm ) )
				{
					// Example: three areas on floor "1F" named "A" become "A", "A (2)" and "A
					// (3)". If an earlier area already took "A (2)" on that floor, the loop moves
					// on to the next free number.
					do 
					{
						baseNmTupleNm = new Tuple<string,string>( smokeExhaustArea.BaseFloorName, smokeExhaustArea.NameWithoutIndex + " (" + preferIndex + ")" );
						++ preferIndex ;
					}
					while ( currentNames.Contains( baseNmTupleNm ) );
				}
				currentNames.Add( baseNmTupleNm );
				// Writes the unique name back to the area. An area without a clash receives its
				// NameWithoutIndex unchanged.
				smokeExhaustArea.SetCacheSpaceNameAssignmentIndex( baseNmTupleNm.Item2 );
			}
		}

		/// <summary>
		/// 指定したグループに属する排煙区画のリストを取得します。
		/// </summary>
		/// <param name="groupId">指定するグループID</param>
		/// <returns>排煙区画リスト</returns>
		public List<SmokeExhaustArea> GetAreasInGroup( uint groupId )
		{
			List<SmokeExhaustArea> areasInGroup = new List<SmokeExhaustArea>();
			// Iterates this collection, so it walks the copied list. The result is a new list that
			// the caller may change.
			foreach ( SmokeExhaustArea area in this )
			{
				if ( area.GroupID == groupId )
				{
					areasInGroup.Add( area );
				}
			}
			return areasInGroup;
		}
		/// <summary>
		/// 指定した基準階名に属する排煙区画のリストを取得します。
		/// </summary>
		/// <param name="groupId">指定するグループID</param>
		/// <param name="baseFloorName">指定する基準階名</param>
		/// <returns>排煙区画リスト</returns>
		public List<SmokeExhaustArea> GetAreasInGroupByBaseFloorName( uint groupId, string baseFloorName )
		{
			List<SmokeExhaustArea> areasInGroup = new List<SmokeExhaustArea>();
			foreach ( SmokeExhaustArea area in this )
			{
				// Both conditions must match, and the floor names are compared with exact,
				// case-sensitive string equality.
				if ( area.GroupID == groupId && area.BaseFloorName == baseFloorName )
				{
					areasInGroup.Add( area );
				}
			}
			return areasInGroup;
		}
		/// <summary>
		/// 指定した基準階名に属する排煙区画のリストを取得します。
		/// </summary>
		/// <param name="baseFloorName">指定する基準階名</param>
		/// <returns>排煙区画リスト</returns>
		public List<SmokeExhaustArea> GetAreasByBaseFloorName( string baseFloorName )
		{
			List<SmokeExhaustArea> areasInGroup = new List<SmokeExhaustArea>();
			foreach ( SmokeExhaustArea area in this )
			{
				if ( area.BaseFloorName == baseFloorName )
				{
					areasInGroup.Add( area );
				}
			}
			return areasInGroup;
		}
	}
}
