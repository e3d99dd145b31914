/*
 * A list of duct size bounds, each mapped to a thickness, where an entry covers sizes up to its
 * DuctSize. SortSize puts the list into ascending, deduplicated, merged form ending at MaxValue,
 * and GetOutSize depends on that order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	[Serializable(), DefaultMember("Item")]
	public class DuctThicknessList : List<DuctThicknessItem>
	{
		/// <summary>最大ダクト寸法
		/// </summary>
		public const double MaxValue = 999999;

		public DuctThicknessList()
		{
		}

		/// <summary>ダクト寸法で並び替え
		/// </summary>
		public void SortSize()
		{
			// Insertion-sorts into a new list by DuctSize, dropping any item whose size is already
			// present, so the first one seen wins. Example:
			// (100,0.5),(300,0.8),(200,0.5),(100,0.6) becomes 100:0.5, 200:0.5, 300:0.8.
			DuctThicknessList list = new DuctThicknessList();

			{
				foreach (DuctThicknessItem item in this)
				{
					bool isInsert = false;
					bool isSame = false;
					int i = 0;
					if (0 < list.Count) {
						do {
							if (list[i].DuctSize == item.DuctSize) {
								isSame = true;
								break;
							}
							if (list[i].DuctSize > item.DuctSize) {
								isInsert = true;
								list.Insert(i, item);
								break;
							}
							i++;
						} while (i < list.Count);
						if (isInsert || isSame)
							continue;
					}
					list.Add(item);
				}
			}

			// The result always ends at MaxValue: an empty list gets thickness 1, otherwise the
			// last thickness is carried over, so the example gains 999999:0.8.
			if (list.Count == 0)
			{
				DuctThicknessItem item = new DuctThicknessItem();
				item.DuctSize = MaxValue;
				item.Thickness = 1;
				list.Add(item);
			}
			else
			{
				if (list[list.Count - 1].DuctSize != MaxValue)
				{
					DuctThicknessItem item = new DuctThicknessItem();
					item.DuctSize = MaxValue;
					item.Thickness = list[list.Count - 1].Thickness;
					list.Add(item);
				}
			}

			{
				// Walking downward, an entry is dropped when the next larger bound has the same
				// thickness; going backward keeps i+1 valid after RemoveAt. The example ends as
				// 200:0.5, 999999:0.8.
				int i = list.Count - 2;
				if (i >= 0)
				{
					do
					{
						DuctThicknessItem item = list[i + 1];
						if (list[i].Thickness == item.Thickness)
						{
							list.RemoveAt(i);
						}
						i--;
					}
					while (i >= 0);
				}
			}

			Clear();
			AddRange(list);
		}

		/// <summary>板厚さの取得
		/// </summary>
		/// <param name="size">ダクト寸法
		/// </param>
		/// <param name="defOutSize">デフォルト板厚
		/// </param>
		public double GetOutSize(double size, double defOutSize)
		{
			// Returns the thickness of the first entry whose DuctSize is at least size; with the
			// list above, 150 gives 0.5. An empty list, or a size above every entry, returns
			// defOutSize.
			int i = 0;
			if (0 < Count) {
				do {
					DuctThicknessItem item = this[i];
					if (item.DuctSize >= size)
						return item.Thickness;
					i++;
				} while (i < Count);
			}
			return defOutSize;
		
		}

		/// <summary>等しい
		/// </summary>
		/// <param name="list">リスト
		/// </param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEquals(DuctThicknessList list)
        {
            if (list == null)
            {
                return false;
            }
            if (Count != list.Count)
            {
                return false;
            }
            int i = 0;
            if (0 < Count)
            {
                do
                {
                    if (!this[i].IsEquals(list[i]))
                        return false;
                    i++;
                }
                while (i < Count);
            }
            return true;
        }

		/// <summary>厚さの取得
		/// </summary>
		/// <returns>厚さの文字列
		/// </returns>
		public string GetThicknesss()
		{
			// Joins thicknesses in list order with commas, each formatted with the current
			// culture.
			string tmp;
			if (Count == 0)
			{
				return "";
			}
			double thickness = this[0].Thickness;
			tmp = thickness.ToString();
			int i = 1;
			if (1 < Count) {
				do {
					double thickness2 = this[i].Thickness;
					tmp = tmp + "," + thickness2.ToString();
					i++;
				} while (i < Count);
			}
			return tmp;
		}

	}
}
