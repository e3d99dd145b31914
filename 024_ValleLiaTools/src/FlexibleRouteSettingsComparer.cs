/*
 * Orders DataGridView rows by the number in their first cell, with the row whose text is "それ以上"
 * placed after every numeric row; as a non-generic IComparer it can be passed to
 * DataGridView.Sort.
 */
namespace ValleLia.Tools {
    using System;
    using System.Collections;
    using System.Windows.Forms;
    

    /// <summary>
    /// データグリッドビューで主管のサイズをサイズに変更されたときのコンパレーター
    /// ソートが必要なので追加
    /// </summary>
    public class FlexibleRouteSettingsComparer:IComparer
    {
        public virtual int Compare(object x, object y)
        {
            DataGridViewRow xrow = (DataGridViewRow)x;
            DataGridViewRow yrow = (DataGridViewRow)y;
            if (xrow != null && yrow != null)
            {
                String strx = xrow.Cells[0].Value.ToString();
                String stry = yrow.Cells[0].Value.ToString();

                if (strx == "それ以上")
                {
                    return 1;
                }
                if (stry == "それ以上")
                {
                    return -1;
                }

                double valuex = ValleLia.Math.StringConvert.ToDouble(strx);
                double valuey = ValleLia.Math.StringConvert.ToDouble(stry);

                if (valuex == valuey)
                {
                    return 0;
                }
                else if (valuex < valuey)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else {
                // A null row compares as equal to any other row.
                return 0;
            }
        }

    }
}
