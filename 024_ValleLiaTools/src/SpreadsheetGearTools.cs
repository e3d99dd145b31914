/*
 * Helpers for comparing SpreadsheetGear ranges geometrically. A range is turned into a Rectangle
 * whose x and y are the starting column and row and whose width and height are the column and row
 * counts. Containment is then tested on those rectangles, after checking that both ranges are on a
 * worksheet with the same name.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    public struct SpreadsheetGearTools
    {
        /// <summary>
        /// Maps columns to x and rows to y. For example, a range starting at column 1, row 1,
        /// spanning 3 columns and 4 rows becomes Rectangle(1, 1, 3, 4).
        /// </summary>
        public static Rectangle ToRectangle(IRange range)
        {
            var rectangle = new Rectangle(range.Column, range.Row, range.ColumnCount, range.RowCount);
            return rectangle;
        }

        /// <summary>
        /// Tests whether rangeA fully encloses rangeB. For example, A = (1,1,3,4) and B = (2,2,1,2)
        /// gives true because B's right edge 3 and bottom edge 4 stay within A's 4 and 5. If
        /// exactly one range is null, the result is false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Contains(IRange rangeA, IRange rangeB)
        {
            //範囲に指定する2種類の領域が空のときはtrue
            if (rangeA == null && rangeB == null)
            {
                return true;
            }
            //異なるワークシートの領域はfalse
            if ((rangeA != null && rangeB != null) == false || rangeA.Worksheet.Name != rangeB.Worksheet.Name)
            {
                return false;
            }

            var first = ToRectangle(rangeB);
            var second = ToRectangle(rangeA);
            if (second.Contains(first))
                return true;
            return false;
        }
    }
}
