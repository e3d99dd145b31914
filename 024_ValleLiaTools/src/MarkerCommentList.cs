using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Tools
{
	/// <summary>
	/// 承認記録リスト
	/// </summary>
	[DefaultMemberAttribute("Item")]
	public class MarkerCommentList : List<MarkerComment>
	{
		#region 検索
		/// <summary>
		/// Guidで一致するコメントが存在するか確認する
		/// </summary>
		/// <param name="guid">Guid</param>
		/// <returns>true:存在する, false:存在しない</returns>
		public bool Contains(string guid)
		{
			// Linear scan returning on the first match; an empty or null guid matches comments
			// whose Guid has the same value.
			foreach (MarkerComment comment in this) {
				if (comment.Guid == guid) {
					return true;
				}
			}
			return false;
		}
		#endregion // 検索

		#region コピー
		/// <summary>
		/// クローンを作成する
		/// </summary>
		/// <returns>クローン</returns>
		public MarkerCommentList Clone()
		{
			MarkerCommentList newList = new MarkerCommentList();
			foreach (MarkerComment comment in this) {
				// Each comment is copied, so editing the clone never changes this list's items.
				newList.Add( new MarkerComment(comment) );
			}
			return newList;
		}
		#endregion // コピー

		#region 比較
		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="src">比較対象</param>
		/// <returns>true:一致, false:不一致</returns>
		public bool Equals(MarkerCommentList src)
		{
			// Order matters: the same comments in a different order compare unequal. src must not
			// be null.
			if (Count != src.Count) {
				return false;
			}
			for (int i = 0; i < Count; i++) {
				if (!this[i].Equals( src[i] )) {
					return false;
				}
			}
			return true;
		}
		#endregion // 比較

		#region ソート
		/// <summary>
		/// 日付でソートする
		/// </summary>
		/// <param name="latest">true:新しい順, false:古い順</param>
		public void SortByDate(bool latest)
		{
			SortDateComparer comparer = new SortDateComparer();
			comparer.Latest = latest;
			// List.Sort is not stable, so comments with equal DateTime may end up in any relative
			// order.
			this.Sort(comparer);
		}
		/// <summary>
		/// 日付ソート用のクラス
		/// </summary>
		private class SortDateComparer : IComparer<MarkerComment>
		{
			/// <summary>新しい順</summary>
			public bool Latest;

			/// <summary>
			/// MarkerCommentオブジェクトを比較
			/// </summary>
			/// <param name="x">比較対象のオブジェクト</param>
			/// <param name="y">比較対象のオブジェクト</param>
			/// <returns>同じ順序にあるオブジェクトの場合は0,xがyより前に並ぶ場合は負の値，
			/// xがyより後に並ぶ場合は正の値</returns>
			public int Compare(MarkerComment x, MarkerComment y)
			{
				int	tmp = -1;
				if (!Latest) {
					// 逆転
					tmp = -tmp;
				}
				// Multiplier -1 reverses ascending order, giving newest first when Latest is true;
				// e.g. Compare returning 1 for a later x becomes -1, placing x first.
				return DateTime.Compare(x.DateTime, y.DateTime) * tmp;
			}
		}

		#endregion // ソート
	}
}
