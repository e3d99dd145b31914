namespace ValleLia.Drawing
{
	using System.Collections.Generic;

	using ValleLia.Tools;

	/// <summary>
	/// 排煙口リスト用比較クラスです。
	/// </summary>
	public class SmokeExhaustAreaDiffuserSortCompare
		: IComparer<EntityKey>
	{
		private Dictionary<EntityKey, int> indexOfEntityKeys;

		/// <summary>
		/// <see cref="SmokeExhaustAreaDiffuserSortCompare"/>クラスの
		/// インスタンスを初期化します。
		/// </summary>
		/// <param name="indexOfEntityKeys">ソート基準の別リスト</param>
		public SmokeExhaustAreaDiffuserSortCompare( Dictionary<EntityKey, int> indexOfEntityKeys )
		{
			this.indexOfEntityKeys = indexOfEntityKeys;
		}

		#region IComparer<EntityKey> メンバ

		/// <summary>
		///  2 つのオブジェクトを比較し、互いに等しいかどうか、
		///  また等しくない場合はいずれが大きいかを示す値を返します。
		/// </summary>
		/// <param name="x">比較する最初のオブジェクト。</param>
		/// <param name="y">比較する 2 番目のオブジェクト。</param>
		/// <returns>
		///  比較するオブジェクトの相対値を示す、符号付き整数。戻り値の意味は次のとおりです。
		///  値
		///  意味
		///  0より小さい値
		///  x は y より小さい。
		///  0
		///  x は y と等しい。
		///  0より大きい値
		///  x は y より大きい。
		/// </returns>
		public virtual int Compare(
			EntityKey x,
			EntityKey y)
		{
			bool xExists = false;
			int xOrderOfDisplayed = 0;
			xExists = this.indexOfEntityKeys.TryGetValue( x, out xOrderOfDisplayed );

			bool yExists = false;
			int yOrderOfDisplayed = 0;
			yExists = this.indexOfEntityKeys.TryGetValue( y, out yOrderOfDisplayed );
			
			// Keys found in the map sort by display order. Keys not in the map go after every
			// found key and compare equal to each other.
			if  ( xExists )
			{
				if ( yExists )
				{
					// A positive result places y first. For example, x at order 3 and y at order 5
					// give -2, so x sorts first.
					return  xOrderOfDisplayed - yOrderOfDisplayed;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				return ( ( yExists ) ? 1 : 0 );
			}
		}

		#endregion
	}
}
