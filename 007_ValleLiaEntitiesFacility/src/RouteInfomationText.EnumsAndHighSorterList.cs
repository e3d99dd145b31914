using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 経路情報文字
	/// </summary>
	public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
	{

		#region メンバー定義
		/// <summary>
		/// 配列操作クラス
		/// </summary>
		public partial class HighSorterList : List<HighSorter>
		{

			#region メソッド定義

			/// <summary>
			/// Each rectangle joins the first group, in list order, whose XY extent it overlaps;
			/// one that overlaps no group starts a new group. A rectangle that bridges two existing
			/// groups still joins only the first, and the groups are never merged.
			/// </summary>
			public void Add(Rectangle rect, int index)
			{
				var firstItem = default(HighSorter);
				foreach (var item in this)
				{
					if (!item.IntersectsWithXY(rect))
					{
						continue;
					}
					firstItem = item;
					break;
				}

				// 最初にNothingの場合新しいのを追加
				if (firstItem == null)
				{
					// The new group is built from zVector, so all groups sort along the same
					// height direction.
					firstItem = new HighSorter(zVector);
					firstItem.Add(rect, index);
					Add(firstItem);
					return;
				}

				firstItem.Add(rect, index);
			}

			/// <summary>
			/// Indexes come out group by group in insertion order, each group already sorted by its
			/// own height; there is no ordering across groups. An empty list gives an empty array.
			/// </summary>
			public int[] GetSortedIndexes()
			{
				var list = new List<int>();
				foreach (var highSorter in this)
				{
					list.AddRange(highSorter.GetSortedIndexes());
				}
				var array = list.ToArray();
				// Keeps this list reachable until the array is complete.
				GC.KeepAlive(this);
				return array;
			}

			#endregion メソッド定義

		}

		/// <summary>
		/// 折れ線の接続方向手動設定方法
		/// </summary>
		public enum BaseAngleModeType
		{
			/// <summary>平行</summary>
			Parallel = 0,
			/// <summary>水平</summary>
			Horizon = 1,
			/// <summary>垂直</summary>
			Vertical = 2,
			/// <summary>手動（利用者が回した角度）</summary>
			Manual = 3,
			/// <summary>経路の向き（流れ・上下文字）</summary>
			Vector = 4,
			/// <summary>基準の向き</summary>
			Base = 5,
			/// <summary>システム（Vector か Base、配線長の画面に出す名前）</summary>
			System = 6,
			/// <summary>自動</summary>
			Auto = 7,
			/// <summary>指定の方向</summary>
			Direction = 8,
		}

		/// <summary>
		/// ダクト文字引出線の位置種別
		/// </summary>
		public enum DuctLeadType
		{
			/// <summary>両端</summary>
			Both = 0,
			/// <summary>片側</summary>
			Side = 1,
			/// <summary>中央</summary>
			Center = 2,
			/// <summary>線頭記号 VL（中小配管の既定）</summary>
			VL = 3,
			/// <summary>線頭記号 CL（大小ダクトの既定）</summary>
			CL = 4,
		}

		/// <summary>
		/// 拡張装飾の種類
		/// </summary>
		public enum ExtendedDecorationType
		{
			/// <summary>拡張装飾無し</summary>
			None = 0,
			/// <summary>円１</summary>
			Circle1 = 1,
			/// <summary>円２</summary>
			Circle2 = 2,
			/// <summary>円３</summary>
			Circle3 = 3,
			/// <summary>円４</summary>
			Circle4 = 4,
			/// <summary>円５</summary>
			Circle5 = 5,
			/// <summary>楕円１</summary>
			Ellipse1 = 6,
			/// <summary>楕円２</summary>
			Ellipse2 = 7,
			/// <summary>矩形１</summary>
			Rectangle1 = 8,
			/// <summary>矩形２</summary>
			Rectangle2 = 9,
			/// <summary>ひし形１</summary>
			Diamond1 = 10,
			/// <summary>ひし形２</summary>
			Diamond2 = 11,
			/// <summary>三角１</summary>
			Triangle1 = 12,
			/// <summary>三角２</summary>
			Triangle2 = 13,
			/// <summary>小円</summary>
			SmallCircle = 14,
			/// <summary>正方形</summary>
			Square = 15,
			/// <summary>立方体</summary>
			Dice = 16,
			/// <summary>円内の三角</summary>
			NoneType = 17,
			/// <summary>標準（装飾の大きさを比べる対象外）</summary>
			Normal = 18,
			/// <summary>大円</summary>
			BigCircle = 19,
			/// <summary>大円_2（内側にもう一つ）</summary>
			BigCircleInArea = 20,
			/// <summary>四角</summary>
			Rectangle = 21,
			/// <summary>二重四角</summary>
			RectangleInArea = 22,
			/// <summary>ひし形</summary>
			Rhombus = 23,
			/// <summary>二重ひし形</summary>
			RhombusInArea = 24,
			/// <summary>逆正三角形</summary>
			Triangle = 25,
			/// <summary>二重逆正三角形</summary>
			TriangleInArea = 26,
		}

		/// <summary>
		/// 拡張装飾の種類（台閃区画文字用）
		/// </summary>
		public enum ExtendedDecorationTypeForBlinkPartition
		{
			/// <summary>拡張装飾無し</summary>
			None = 0,
			/// <summary>円１</summary>
			Circle1 = 1,
			/// <summary>円２</summary>
			Circle2 = 2,
			/// <summary>カッコ１</summary>
			Parenthesis1 = 3,
			/// <summary>カッコ２</summary>
			Parenthesis2 = 4,
			/// <summary>カッコ３</summary>
			Parenthesis3 = 5,
			/// <summary>カッコ４</summary>
			Parenthesis4 = 6,
			/// <summary>カッコ５</summary>
			Parenthesis5 = 7,
			/// <summary>カッコ６</summary>
			Parenthesis6 = 8,
			/// <summary>[ ]</summary>
			SquareBrackets = 9,
			/// <summary>「 」</summary>
			CornerBrackets = 10,
			/// <summary>【 】</summary>
			LenticularBrackets = 11,
			/// <summary>（ ）</summary>
			Parentheses = 12,
			/// <summary>〈 〉</summary>
			AngleBrackets = 13,
			/// <summary>≪ ≫</summary>
			DoubleAngleBrackets = 14,
			/// <summary>円</summary>
			Circle = 15,
			/// <summary>四角</summary>
			Square = 16,
			/// <summary>三角</summary>
			Triangle = 17,
			/// <summary>ひし形</summary>
			Diamond = 18,
			/// <summary>六角形</summary>
			Hexagon = 19,
			/// <summary>二重円</summary>
			DoubleCircle = 20,
			/// <summary>二重四角</summary>
			DoubleSquare = 21,
			/// <summary>星</summary>
			Star = 22,
		}


		#endregion メンバー定義

	}
}
