/*
 * Holds emergency-lighting items, each with a clause type, mounting height, distance and
 * Disable/Unset flags, and answers distance lookups for a given height. Optimized is meant to run
 * before those lookups. It fills Unset items from other heights of the same type, records in
 * riskyHeights the heights that borrowed from above, and drops Disable items. Every public Get*
 * method and IsUseRiskyData goes through the private GetDistances, which picks one height band and
 * filters it with a type-check delegate. Copy and Clone make deep copies, and the Read/Write pairs
 * store items under indexed keys built from a caller prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>避難用照明アイテムリストクラスです。</summary>
	public class EmergencyLightingItemList
	{
		/// <summary>照度基準算定リストを取得・設定。</summary>
		private List<EmergencyLightingItem> list;

		/// <summary>照度基準が低い（危険な）場所になる高さのハッシュセット。</summary>
		private HashSet<float> riskyHeights;

		/// <summary>照度基準が全て存在しているのかどうか。</summary>
		private bool standardData;

		/// <summary>１条項についてのデータが存在しているのかどうか。</summary>
		private bool existsSingleData;

		/// <summary>照度。</summary>
		private float illuminance;

		#region メソッド

		// パブリック

		/// <summary>避難用照明アイテムリストクラスです。</summary>
		public EmergencyLightingItemList()
		{
			this.list = new List<EmergencyLightingItem>();
		}

		/// <summary>照度基準が全て存在しているのかどうか。</summary>
		public Boolean StandardData
		{
			get { return this.standardData; }
			set { this.standardData = value; }
		}
		/// <summary>１条項についてのデータが存在しているのかどうか。</summary>
		public Boolean ExistsSingleData
		{
			get { return this.existsSingleData; }
			set { this.existsSingleData = value; }
		}
		/// <summary>照度。</summary>
		public float Illuminance
		{
			get { return this.illuminance; }
			set { this.illuminance = value; }
		}

		/// <summary>避難用照明アイテムリストの項目数を取得。</summary>
		public int Count
		{
			get {
				int count = this.list.Count;
				// GC.KeepAlive only keeps this instance reachable up to this point. It has no
				// effect on the returned value, here or in the other members that call it.
				GC.KeepAlive(this);
				return count;
			}
		}
		/// <summary>系列index番目の避難用照明アイテムオブジェクトを取得。</summary>
		public EmergencyLightingItem this[int index]
		{
			get {
				// An index outside 0..Count-1 throws from the underlying List.
				EmergencyLightingItem item = this.list[index];
				GC.KeepAlive(this);
				return item;
			}
		}

		/// <summary>項目を追加。</summary>
		public void Add( EmergencyLightingItem item )
		{
			this.list.Add( item );
			GC.KeepAlive(this);
		}
		/// <summary>項目を一括追加。</summary>
		public void AddRange( EmergencyLightingItemList itemList )
		{
			// Only item references are appended, so both lists then share the same item objects;
			// Copy gives independent items instead. A null itemList throws when its list is read.
			this.list.AddRange( itemList.list );
			GC.KeepAlive(this);
		}
		/// <summary>タイプと高さの同じデータを上書きして追加。</summary>
		public void Overwrite( EmergencyLightingItem item )
		{
			// A null item is ignored.
			if( item == null ) return;

			foreach( EmergencyLightingItem item2 in this.list ){
				// A match needs the same Type and exactly equal float Height. The first match
				// takes Distance, Disable and Unset from the passed item, and the passed instance
				// itself is not stored.
				if( item2.Type == item.Type && item2.Height == item.Height ){
					item2.Distance = item.Distance;
					item2.Disable = item.Disable;
					item2.Unset = item.Unset;
					GC.KeepAlive(this);
					return;
				}
			}
			this.list.Add( item );
			GC.KeepAlive(this);
		}
		/// <summary>項目を削除。</summary>
		public void Remove( EmergencyLightingItem item )
		{
			this.list.Remove( item );
			GC.KeepAlive(this);
		}
		/// <summary>項目の並び替え。</summary>
		public void Sort()
		{
			// The order comes from the items' own comparison, and Optimized, IsEqual and
			// GetDistances all walk the list in this order.
			this.list.Sort();
			GC.KeepAlive(this);
		}

		/// <summary>２つのリストが等しいかどうかを判定。</summary>
		public static Boolean IsEqual( EmergencyLightingItemList itemList1, EmergencyLightingItemList itemList2 )
		{
			// Two nulls count as equal; a single null is unequal.
			if( itemList1 == null )return( (itemList2 == null) );
			if( itemList2 == null )return( false );
			return( itemList1.IsEqual( itemList2 ) );
		}
		/// <summary>指定のリストが等しいかどうかを判定。</summary>
		public Boolean IsEqual( EmergencyLightingItemList itemList )
		{
			if( itemList == null )return( false );
			// Only illuminance and the items are compared, with exact float equality. StandardData
			// and ExistsSingleData play no part.
			if( this.illuminance != itemList.illuminance ) return( false );

			Int32 count = itemList.list.Count;
			if( this.list.Count != count ){
				GC.KeepAlive(this);
				return( false );
			}

			// Both lists are sorted in place so that items line up pairwise, which also reorders
			// the argument's list.
			this.list.Sort();
			GC.KeepAlive( this );
			itemList.list.Sort();
			GC.KeepAlive( itemList );

			Int32 itemCount = this.Count;
			for( Int32 i = 0; i < itemCount; i++ ){
				if( !this.list[i].IsEqual( itemList.list[i] ) )
					return( false );
			}
			GC.KeepAlive( this );
			return( true );
		}
		/// <summary>照度基準の低い高さは、そのタイプはダミーにする処理を追加。</summary>
		public void Optimized()
		{
			// 使用してはいけない高さリストを初期化。
			if( this.riskyHeights == null ) this.riskyHeights = new HashSet<float>();
			else this.riskyHeights.Clear();

			this.list.Sort();
			GC.KeepAlive( this );

			// 並び変えられたリストを展開。
			List<EmergencyLightingItem> disables = new List<EmergencyLightingItem>();
			// heights collects each distinct height once, in sorted-list order. Unset items are
			// grouped by height and keyed by type, so two Unset items of the same type at one
			// height make Dictionary.Add throw.
			List<float> heights = new List<float>();
			Dictionary<float, Dictionary<String, EmergencyLightingItem>> unsetsOnHeight = new Dictionary<float, Dictionary<String, EmergencyLightingItem>>();
			foreach( EmergencyLightingItem item in this.list ){
				String type = item.Type;
				float height = item.Height;
				if( !heights.Contains( height ) ) heights.Add( height );
				if( item.Disable ){
					disables.Add( item );
				}else if( item.Unset ){
					if( !unsetsOnHeight.ContainsKey( height ) )
						unsetsOnHeight.Add( height, new Dictionary<String, EmergencyLightingItem>() );
					unsetsOnHeight[height].Add( type, item );
				}
			}

			if( unsetsOnHeight.Count > 0 ){
				// The reversed copies let the upward pass visit heights and items from the far end
				// of the sorted order.
				List<float> revHeights = new List<float>( heights );
				revHeights.Reverse();
				List<EmergencyLightingItem> revList = new List<EmergencyLightingItem>( this.list );
				revList.Reverse();
				Boolean isFailed = false;
				foreach( float height in unsetsOnHeight.Keys ){
					Dictionary<String, EmergencyLightingItem> unsets = unsetsOnHeight[height];

					// 条件を満たす低いデータの距離を、未設定データに下から順番に代入。
					foreach( float compHeight in heights ){
						// Only heights below the unset item's height are tried here. For example,
						// with an unset item at 3.0 and heights 2.0, 2.5 and 3.0, it tries 2.0,
						// then 2.5, and stops as soon as every type is filled.
						if( compHeight >= height ) continue;
						// The helper copies Distance from a usable same-type item and removes each
						// filled type from unsets, so unsets.Count shrinks as types are resolved.
						this.Optimized_SetDistanceToUnsetItem( this.list, compHeight, false, unsets );
						if( unsets.Count == 0 ) break;
					}
					// 代入されなかった項目を、条件を満たす高いデータから順番に代入。
					if( unsets.Count > 0 ){
						foreach( float compHeight in revHeights ){
							if( compHeight <= height ) continue;
							// For values borrowed from higher heights, the heights of the items
							// they filled are added to riskyHeights. GetDistances later flags
							// results at those heights as risky.
							HashSet<float> riskyHeights = this.Optimized_SetDistanceToUnsetItem( revList, compHeight, true, unsets );
							this.riskyHeights.UnionWith( riskyHeights );
							if( unsets.Count == 0 ) break;
						}
						// If a type has no usable item either below or above, the whole run is
						// marked failed and the remaining heights are not processed.
						if( unsets.Count > 0 ){
							isFailed = true;
							break;
						}
					}
				}
				// 割り当てられない未設定データが残ったら、全てクリアして終了。
				if( isFailed ){
					// On failure, all items, both flags and illuminance are cleared, and
					// riskyHeights becomes null, so GetDistances then sees no risky heights.
					this.Clear();
					this.riskyHeights = null;
					GC.KeepAlive( this );
					return;
				}
			}
			// ダミーを削除。
			foreach( EmergencyLightingItem dummy in disables ){
				// Disabled items are removed only after filling, so they are still in the list
				// during the unset search. A failed run returns before reaching this point.
				this.list.Remove( dummy );
				GC.KeepAlive( this );
			}
		}
		/// <summary>指定のXまでの照度基準を取得。（片側避難通路を想定）</summary>
		public Dictionary<String, Double> GetDistancesOnLine( Double height )
		{
			// Besides the brightest single clauses, lines also accept A2 and B2.
			CheckTypeCallback callback = new CheckTypeCallback( IsBrightestSingleAndLineType );
			Single usedHeight = 0;
			Boolean isRiskyData = false;
			// Only the distances are returned; the risk flag and the chosen height are discarded.
			Dictionary<String, Double> result = this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( result );
		}
		/// <summary>指定のXまでの照度基準を取得。（広場を想定）</summary>
		public Dictionary<String, Double> GetDistancesOnSquare( Double height )
		{
			CheckTypeCallback callback = new CheckTypeCallback( IsSquareType );
			Single usedHeight = 0;
			Boolean isRiskyData = false;
			Dictionary<String, Double> result = this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( result );
		}
		/// <summary>電源別となる条項のシンボルタイプを取得。</summary>
		public List<String> GetElectricLightShapeTypes()
		{
			// A1は最初から追加し、それ以外の条項が見つかったら追加。
			List<String> types = new List<String>();
			types.Add( "A1" );
			foreach( EmergencyLightingItem item in this.list ){
				if( item.Disable )continue;
				// StartsWith matches a prefix, so "B'12" or "B'14" also adds "B'1", and "B12" adds
				// "B1".
				if( item.Type.StartsWith( "B'1" ) && !types.Contains( "B'1" ) )
					types.Add( "B'1" );
				if( item.Type.StartsWith( "A'1" ) && !types.Contains( "A'1" ) )
					types.Add( "A'1" );
				if( item.Type.StartsWith( "B1" ) && !types.Contains( "B1" ) )
					types.Add( "B1" );
				// A1 is always present. The scan stops once all three other clauses have been
				// added, because there are only three candidates.
				if( types.Count > 3 ) break;
			}
			GC.KeepAlive( this );
			return( types );
		}
		/// <summary>指定のXまでの照度基準収録高さを取得。</summary>
		public Single GetRecruitmentHeight( Double height )
		{
			// Only usedHeight is returned: the height of the band GetDistances chose, or 0 when
			// the list has no usable brightest-clause item.
			CheckTypeCallback callback = new CheckTypeCallback( IsBrightestSingleType );
			Single usedHeight = 0;
			Boolean isRiskyData = false;
			Dictionary<String, Double> result = this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( usedHeight );
		}
		/// <summary>指定のXまで最も明るい条項（A1、B1）の照度基準データを取得。</summary>
		public Dictionary<String, Double> GetBrightestSingleRangeData( Double height )
		{
			CheckTypeCallback callback = new CheckTypeCallback( IsBrightestSingleType );
			Single usedHeight = 0;
			Boolean isRiskyData = false;
			Dictionary<String, Double> result = this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( result );
		}
		/// <summary>指定のXまで中間の条項（A'12.5、B'12.5）の照度基準データを取得。</summary>
		public Dictionary<String, Double> GetMiddleSingleRangeData( Double height )
		{
			CheckTypeCallback callback = new CheckTypeCallback( IsMiddleSingleType );
			Single usedHeight = 0;
			Boolean isRiskyData = false;
			Dictionary<String, Double> result = this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( result );
		}
		/// <summary>指定のXまで最も暗い条項（A'14、B'14）の照度基準データを取得。</summary>
		public Dictionary<String, Double> GetDarkestSingleRangeData( Double height )
		{
			CheckTypeCallback callback = new CheckTypeCallback( IsDarkestSingleType );
			Single usedHeight = 0;
			Boolean isRiskyData = false;
			Dictionary<String, Double> result = this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( result );
		}
		/// <summary>項目をクリア。</summary>
		public void Clear()
		{
			// riskyHeights is not touched here.
			this.list.Clear();
			this.standardData = false;
			this.existsSingleData = false;
			this.illuminance = 0;
		}
		/// <summary>リスキーなデータを使用しているのかどうかを取得。（設置高さの不整合・低照度となる箇所に使用）</summary>
		public bool IsUseRiskyData( Double height )
		{
			// Returns true when a selected item's height is in riskyHeights, or when every usable
			// item lay above the query and the fallback band was used.
			CheckTypeCallback callback = new CheckTypeCallback( IsBrightestSingleType );
			Single usedHeight = 0;
			bool isRiskyData = false;
			this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( isRiskyData );
		}
		/// <summary>列挙子を取得。</summary>
		public List<EmergencyLightingItem>.Enumerator GetEnumerator()
		{
			List<EmergencyLightingItem>.Enumerator enumerator = this.list.GetEnumerator();
			GC.KeepAlive( this );
			return( enumerator );
		}
		/// <summary>指定のリストの内容をコピー。</summary>
		public void Copy( EmergencyLightingItemList source )
		{
			// Clear runs first, so a null source leaves this list empty with its flags reset.
			// riskyHeights is not copied.
			this.Clear();
			if( source == null ) return;

			this.standardData = source.standardData;
			this.existsSingleData = source.existsSingleData;
			this.illuminance = source.illuminance;
			foreach( EmergencyLightingItem item in source.list ){
				// Each item is cloned, so later edits to the source do not reach this list.
				this.list.Add( item.Clone() );
			}
			GC.KeepAlive( this );
		}
		/// <summary>複製を作成。</summary>
		public EmergencyLightingItemList Clone()
		{
			EmergencyLightingItemList clone = new EmergencyLightingItemList();
			clone.Copy( this );
			return( clone );
		}
		/// <summary>変換用に書き込み。</summary>
		public void WriteForConvert( DictionaryWriter writer, String key )
		{
			// With key "X", the count goes under "XEmergencyLighting.Count" and item 0 under the
			// prefix "XEmergencyLighting0". ReadForConvert must be given the same prefix. The two
			// flags are not written.
			writer.WriteInt32( key + "EmergencyLighting.Count", this.Count );
			Int32 index = 0;
			foreach( EmergencyLightingItem item in this.list ){
				item.WriteForConvert( writer, key + "EmergencyLighting" + index.ToString() );
				index++;
			}
			writer.WriteSingle( key + "EmergencyLighting.Illuminance", this.illuminance );
			GC.KeepAlive( this );
		}
		/// <summary>変換用に読み込み。</summary>
		public void ReadForConvert( DictionaryReader reader, String key )
		{
			Int32 count = 0;
			reader.ReadInt32( key + "EmergencyLighting.Count", ref count );
			this.list.Clear();
			for( Int32 i = 0; i < count; i++ ){
				EmergencyLightingItem item = new EmergencyLightingItem();
				item.ReadForConvert( reader, key + "EmergencyLighting" + i.ToString() );
				this.list.Add( item );
			}
			// The start value 1 stays as illuminance if the reader leaves the ref argument
			// unchanged. ReadForDesignSymbol starts from 0 instead.
			Single value = 1;
			reader.ReadSingle( key + "EmergencyLighting.Illuminance", ref value );
			this.illuminance = value;
		}
		/// <summary>設計シンボル用に書き込み。</summary>
		public void WriteForDesignSymbol( SettingsProvider settings, String key )
		{
			settings.SetValue<Int32>( key + "EmergencyLighting.Count", this.Count );
			Int32 index = 0;
			foreach( EmergencyLightingItem item in this.list ){
				item.WriteForDesignSymbol( settings, key + "EmergencyLighting" + index.ToString() );
				index++;
			}
			settings.SetValue<Single>( key + "EmergencyLighting.Illuminance", this.illuminance );
			GC.KeepAlive( this );
		}
		/// <summary>設計シンボル用に読み込み。</summary>
		public void ReadForDesignSymbol( SettingsProvider settings, String key )
		{
			Int32 count = 0;
			settings.GetValue( key + "EmergencyLighting.Count", ref count );
			// Existing items are replaced, and StandardData and ExistsSingleData keep their
			// current values.
			this.list.Clear();
			for( Int32 i = 0; i < count; i++ ){
				EmergencyLightingItem item = new EmergencyLightingItem();
				item.ReadForDesignSymbol( settings, key + "EmergencyLighting" + i.ToString() );
				this.list.Add( item );
			}
			Single value = 0;
			settings.GetValue( key + "EmergencyLighting.Illuminance", ref value );
			this.illuminance = value;
		}

		/// <summary>避難用照明アイテムリストのタイプと距離の一時ディクショナリを取得。</summary>
		private Dictionary<String, Double> GetDistances( Double height, ref Boolean isRiskyData, ref Single usedHeight, CheckTypeCallback callback )
		{
			// Item heights are multiplied by 1000 before being compared to the query, with a
			// tolerance of 0.001. An item with Height 2.5 gives 2500, so a query of 2500 or 3000
			// accepts it and a query of 2499 skips it.
			usedHeight = 0;
			Double usedDistance = 0;
			Dictionary<String, Double> distances = new Dictionary<String, Double>();
			String lx = null;
			StringCollection types = new StringCollection();

			// 延長有効高さに達している最も低い高さの距離データを取得。
			Boolean isDecide = false;
			foreach( EmergencyLightingItem item in this.list ){
				if( item.Disable || item.Unset )continue;
				lx = "";
				// Until a band is fixed, only A1, A'1, B1 and B'1 items can fix it. After that,
				// items of any type pass this check.
				if( !isDecide && !this.IsBrightestSingleType( item.Type, ref lx ) )continue;

				Single workHeight = item.Height;
				Double n11 = workHeight * 1000.0;
				if( n11 > height + 0.001 ) continue;

				// 低い高さから順に有効となる高さを求める。
				if( !isDecide ){
					isDecide = true;
					usedDistance = n11;
					usedHeight = workHeight;
				}else{
					// After the first hit, each later qualifying item must be near usedDistance by
					// Calc.IsNearValue. The first one that is not ends the scan, so only one band
					// is returned.
					if( !Calc.IsNearValue( usedDistance, n11 ) ) break;
				}

				// 条項重複データを排除。
				lx = "";
				// The callback decides which clause types enter the result. A second item of the
				// same type in the band makes Dictionary.Add throw.
				if( !callback( item.Type, ref lx ) ) continue;

				// 照度基準が低い場合は使用不可能フラグを立てる。
				if( this.riskyHeights?.Contains( item.Height ) == true ) isRiskyData = true;
				distances.Add( item.Type, item.Distance );
			}

			// 条件を満たすデータが見つからない、かつ、
			// 未設定(ダミー)なデータが最高高さ以下にある場合、
			// ダミーから最も近い高さのデータを使用する。
			Int32 count = this.Count;
			// If no item lies at or below the query, the last usable brightest-clause item in the
			// list is used instead. The call recurses with that item's height and marks the result risky.
			if( !isDecide && count > 0){
				EmergencyLightingItem last = null;
				for( Int32 i = count - 1; i >= 0; i-- ){
					EmergencyLightingItem workItem = this.list[i];
					if( workItem.Disable || workItem.Unset || !this.IsBrightestSingleType( workItem.Type, ref lx ) )continue;
					last = workItem;
					break;
				}
				if( last != null ){
					isRiskyData = true;
					// The nested call passes the found item's own scaled height, so at least that
					// item qualifies. The call therefore fixes a band and does not recurse again,
					// and isRiskyData stays true.
					distances = this.GetDistances( last.Height * 1000.0, ref isRiskyData, ref usedHeight, callback );
				}
			}
			return( distances );
		}
		/// <summary>指定のXまでの照度基準を取得。</summary>
		private Dictionary<String, Double> GetDistances( Double height, CheckTypeCallback callback )
		{
			// Convenience overload that discards the risk flag and the chosen height.
			Single usedHeight = 0;
			Boolean isRiskyData = false;
			Dictionary<String, Double> result = this.GetDistances( height, ref isRiskyData, ref usedHeight, callback );
			return( result );
		}

		/// <summary>指定の照度基準データが最も明るい条項に該当するかどうかを判定。（A1、B1）</summary>
		private Boolean IsBrightestSingleType( String type, ref String lx )
		{
			// lx is set to "" here, to "2" for middle clauses and to "4" for darkest clauses. The
			// callers in this class use only the returned bool.
			if( type != "A1" && type != "A'1" && type != "B1" && type != "B'1"  ) return( false );
			lx = "";
			GC.KeepAlive( this );
			return( true );
		}
		/// <summary>指定の照度基準データが中間の条項に該当するかどうかを判定。（A'12.5、B'12.5）</summary>
		private Boolean IsMiddleSingleType( String type, ref String lx )
		{
			if( type != "A12" && type != "A'12" && type != "B12" && type != "B'12" ) return( false );
			lx = "2";
			GC.KeepAlive( this );
			return( true );
		}
		/// <summary>指定の照度基準データが最も暗い条項に該当するかどうかを判定。（A'14、B'14）</summary>
		private Boolean IsDarkestSingleType( String type, ref String lx )
		{
			if( type != "A14" && type != "A'14" && type != "B14" && type != "B'14"  ) return( false );
			lx = "4";
			GC.KeepAlive( this );
			return( true );
		}
		/// <summary>指定の照度基準データが線を対象に該当するかどうかを判定。（A2、B2）</summary>
		private Boolean IsLineType( String type, ref String lx )
		{
			if( type != "A2" && type != "B2" ) return( false );
			lx = "";
			GC.KeepAlive( this );
			return( true );
		}
		/// <summary>指定の照度基準データが最も明るい単独及び、線を対象とする条項に該当するかどうかを判定。</summary>
		private Boolean IsBrightestSingleAndLineType( String type, ref String lx )
		{
			// The || short-circuits, so IsLineType is not called when the brightest check already
			// matches.
			Boolean ret = this.IsBrightestSingleType( type, ref lx ) || this.IsLineType( type, ref lx );
			return( ret );
		}
		/// <summary>指定の照度基準データが面を対象とする条項に該当するかどうかを判定。（A4、B4、A0、B0）</summary>
		private Boolean IsSquareType( String type, ref String lx )
		{
			if( type != "A4" && type != "B4" && type != "A0" && type != "B0"  ) return( false );
			lx = "";
			GC.KeepAlive( this );
			return( true );
		}
		/// <summary>指定の高さデータの距離データを未設定データに割り当て。（漏れ防止処理）</summary>
		private HashSet<float> Optimized_SetDistanceToUnsetItem( List<EmergencyLightingItem> list, float height, Boolean isGetHigher, Dictionary<String, EmergencyLightingItem> unsetsOnHeight )
		{
			// For each unset type, takes the first item in list order that has the same type, is
			// not Unset, and lies at or below height (isGetHigher false) or at or above it (true).
			// It copies that item's Distance into the unset item, clears Unset, and records the
			// unset item's height.
			HashSet<float> riskyHeights = new HashSet<float>();
			StringCollection complete = new StringCollection();
			foreach( String type in unsetsOnHeight.Keys ){
				foreach( EmergencyLightingItem comparison in list ){
					if( isGetHigher ? comparison.Height < height : comparison.Height > height ) continue;
					if( comparison.Type != type || comparison.Unset ) continue;
					unsetsOnHeight[type].Unset = false;
					unsetsOnHeight[type].Distance = comparison.Distance;
					complete.Add( type );
					float workHeight = unsetsOnHeight[type].Height;
					if( !riskyHeights.Contains( workHeight ) )
						riskyHeights.Add( workHeight );
					break;
				}
			}
			// 照度を求めたデータは未設定リストから外す。
			String[] removes = complete.ToArray();
			for( Int32 i = 0; i < removes.Length; i++ ){
				unsetsOnHeight.Remove( removes[i] );
			}
			GC.KeepAlive( this );
			return( riskyHeights );
		}

		/// <summary>照度基準の種類を確認するコールバック メソッドのデリゲート。</summary>
		private delegate Boolean CheckTypeCallback( string type, ref string lx );

		#endregion
	}
}
