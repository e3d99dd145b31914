using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// Every aggregate reads one column of the rows (through StringArrayElementEnumerable) or a
    /// flat list of strings, and always returns a string. The short overloads do not share one
    /// default for withoutEmpty. EnumerateValue and EnumerateUniqueValue default to true.
    /// FirstValue defaults to false for the column forms and true for the flat forms. LastValue,
    /// Sum, Min, Max, Average and Count default to false. Check the overload before relying on
    /// empty cells being skipped.
    /// </summary>
    public static class StringAggregate
    {
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<IEnumerable<string>> values, int index, string separator, bool withoutEmpty, IComparer<string> comparer)
        {
            return EnumerateValue(new StringArrayElementEnumerable(values, index), separator, withoutEmpty, comparer);
        }
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<IEnumerable<string>> values, int index, string separator, IComparer<string> comparer)
        {
            return EnumerateValue(new StringArrayElementEnumerable(values, index), separator, true, comparer);
        }
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<IEnumerable<string>> values, int index, string separator, bool withoutEmpty)
        {
            return EnumerateValue(new StringArrayElementEnumerable(values, index), separator, withoutEmpty, null);
        }
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<IEnumerable<string>> values, int index, string separator)
        {
            return EnumerateValue(new StringArrayElementEnumerable(values, index), separator, true, null);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<string> values, string separator, bool withoutEmpty, IComparer<string> comparer)
        {
            // The sequence is lazy, so the filter and the sort run only when String.Join
            // enumerates it, and each call enumerates the source exactly once.
            IEnumerable<string> v = values;
            // Filtering comes before sorting, so the comparer never sees null or empty strings
            // when withoutEmpty is true. When it is false, a null entry is joined as an empty
            // piece. For example, "a", null, "b" with "," gives "a,,b".
            if (withoutEmpty)
            {
                v = values.Where(IsNonEmpty);
            }
            if (comparer != null)
            {
                // OrderBy is a stable sort, so values the comparer ranks as equal keep their row
                // order. An empty input, or an input where every value was filtered out, joins to
                // an empty string.
                v = v.OrderBy(Return, comparer);
            }
            return String.Join(separator, v);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<string> values, string separator, IComparer<string> comparer)
        {
            return EnumerateValue(values, separator, true, comparer);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<string> values, string separator, bool withoutEmpty)
        {
            return EnumerateValue(values, separator, withoutEmpty, null);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateValue(IEnumerable<string> values, string separator)
        {
            return EnumerateValue(values, separator, true, null);
        }
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="formatter">書式化メソッド</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<IEnumerable<string>> values, int index, string separator, bool withoutEmpty, Func<string, string> formatter, IComparer<string> comparer)
        {
            return EnumerateUniqueValue(new StringArrayElementEnumerable(values, index), separator, withoutEmpty, formatter, comparer);
        }
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<IEnumerable<string>> values, int index, string separator, IComparer<string> comparer)
        {
            return EnumerateUniqueValue(new StringArrayElementEnumerable(values, index), separator, true, null, comparer);
        }
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<IEnumerable<string>> values, int index, string separator, bool withoutEmpty)
        {
            return EnumerateUniqueValue(new StringArrayElementEnumerable(values, index), separator, withoutEmpty, null, null);
        }
        /// <summary>
        /// 列の値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="separator">区切り文字</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<IEnumerable<string>> values, int index, string separator)
        {
            return EnumerateUniqueValue(new StringArrayElementEnumerable(values, index), separator, true, null, null);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="formatter">書式化メソッド</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<string> values, string separator, bool withoutEmpty, Func<string, string> formatter, IComparer<string> comparer)
        {
            // The order of steps decides the result: drop empties, then format, then de-duplicate,
            // then sort. Reordering them changes which values count as duplicates.
            IEnumerable<string> v = values;
            if (withoutEmpty)
            {
                // Empties are removed before the formatter runs. A formatter that turns a
                // non-empty value into "" therefore leaves that "" in the output.
                v = values.Where(IsNonEmpty);
            }
            if (formatter != null)
            {
                // Because Distinct runs after this step, duplicates are judged on the formatted
                // text. For example, if the formatter trims spaces, " A" and "A " collapse into
                // one "A".
                v = v.Select(formatter);
            }
            // Distinct uses the default ordinal, case-sensitive string equality, not the comparer,
            // so "a" and "A" both survive even if the comparer ranks them as equal. Without a
            // comparer, each value keeps the position where it first appeared.
            v = v.Distinct();
            if (comparer != null)
            {
                // Sorting after Distinct means only the unique values are sorted.
                v = v.OrderBy(Return, comparer);
            }
            return String.Join(separator, v);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<string> values, string separator, IComparer<string> comparer)
        {
            return EnumerateUniqueValue(values, separator, true, null, comparer);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<string> values, string separator, bool withoutEmpty)
        {
            return EnumerateUniqueValue(values, separator, withoutEmpty, null, null);
        }
        /// <summary>
        /// 値を、指定した区切り文字で結合します。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="separator">区切り文字</param>
        /// <returns>結合後の文字列</returns>
        public static string EnumerateUniqueValue(IEnumerable<string> values, string separator)
        {
            return EnumerateUniqueValue(values, separator, true, null, null);
        }
        /// <summary>
        /// 列の値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty, IComparer<string> comparer)
        {
            return FirstValue(new StringArrayElementEnumerable(values, index), withoutEmpty, comparer);
        }
        /// <summary>
        /// 列の値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<IEnumerable<string>> values, int index, IComparer<string> comparer)
        {
            return FirstValue(new StringArrayElementEnumerable(values, index), false, comparer);
        }
        /// <summary>
        /// 列の値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty)
        {
            return FirstValue(new StringArrayElementEnumerable(values, index), withoutEmpty, null);
        }
        /// <summary>
        /// 列の値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="index">列インデックス</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<IEnumerable<string>> values, int index)
        {
            return FirstValue(new StringArrayElementEnumerable(values, index), false, null);
        }
        /// <summary>
        /// 値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<string> values, bool withoutEmpty, IComparer<string> comparer)
        {
            // "First" means the first value in row order, or the smallest by the comparer when one
            // is given.
            IEnumerable<string> v = values;
            if (withoutEmpty)
            {
                v = values.Where(IsNonEmpty);
            }
            if (comparer != null)
            {
                v = v.OrderBy(Return, comparer);
            }
            // The result is null when nothing is left, such as no rows or every value empty with
            // withoutEmpty set. Callers get null here, not "".
            return v.FirstOrDefault();
        }
        /// <summary>
        /// 値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<string> values, IComparer<string> comparer)
        {
            return FirstValue(values, true, comparer);
        }
        /// <summary>
        /// 値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<string> values, bool withoutEmpty)
        {
            return FirstValue(values, withoutEmpty, null);
        }
        /// <summary>
        /// 値から、先頭の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <returns>指定した列のデータ</returns>
        public static string FirstValue(IEnumerable<string> values)
        {
            return FirstValue(values, true, null);
        }
        /// <summary>
        /// 列の値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty, IComparer<string> comparer)
        {
            return LastValue(new StringArrayElementEnumerable(values, index), withoutEmpty, comparer);
        }
        /// <summary>
        /// 列の値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">列データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<IEnumerable<string>> values, int index, IComparer<string> comparer)
        {
            return LastValue(new StringArrayElementEnumerable(values, index), false, comparer);
        }
        /// <summary>
        /// 列の値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">行データ</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty)
        {
            return LastValue(new StringArrayElementEnumerable(values, index), withoutEmpty, null);
        }
        /// <summary>
        /// 列の値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">列データ</param>
        /// <param name="index">列インデックス</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<IEnumerable<string>> values, int index)
        {
            return LastValue(new StringArrayElementEnumerable(values, index), false, null);
        }
        /// <summary>
        /// 値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<string> values, bool withoutEmpty, IComparer<string> comparer)
        {
            // "Last" means the final value in row order, or the largest by the comparer when one
            // is given.
            IEnumerable<string> v = values;
            if (withoutEmpty)
            {
                v = values.Where(IsNonEmpty);
            }
            if (comparer != null)
            {
                // Because OrderBy is stable, values the comparer ranks as equal return the one
                // from the latest row.
                v = v.OrderBy(Return, comparer);
            }
            // The result is null when nothing is left. With withoutEmpty false, a trailing empty
            // cell is returned as "" rather than skipped.
            return v.LastOrDefault();
        }
        /// <summary>
        /// 値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="comparer">比較方法</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<string> values, IComparer<string> comparer)
        {
            return LastValue(values, false, comparer);
        }
        /// <summary>
        /// 値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<string> values, bool withoutEmpty)
        {
            return LastValue(values, withoutEmpty, null);
        }
        /// <summary>
        /// 値から、末尾の値を返します。順不同です。
        /// </summary>
        /// <param name="values">値</param>
        /// <returns>指定した列のデータ</returns>
        public static string LastValue(IEnumerable<string> values)
        {
            return LastValue(values, false, null);
        }
        /// <summary>
        /// 列の値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<IEnumerable<string>> values, int index, string format, bool withoutEmpty)
        {
            // This is the full form. The other column overloads fill in format "0.##" and
            // withoutEmpty false.
            return Sum(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<IEnumerable<string>> values, int index, string format)
        {
            return Sum(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 列の値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty)
        {
            // "0.##" keeps at most two decimals and drops trailing zeros. For example, 3.14159
            // gives "3.14", 2.50 gives "2.5" and 4 gives "4". The decimal mark follows the current
            // culture.
            string format = "0.##";
            return Sum(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<IEnumerable<string>> values, int index)
        {
            string format = "0.##";
            return Sum(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<string> values, string format, bool withoutEmpty)
        {
            IEnumerable<string> v = values;
            if (withoutEmpty)
            {
                v = values.Where(IsNonEmpty);
            }
            // Summing an empty sequence gives 0, so no rows formats as "0" and no exception is
            // thrown.
            return v.Sum(StringConvert.ToDouble).ToString(format);
        }
        /// <summary>
        /// 値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<string> values, string format)
        {
            return Sum(values, format, false);
        }
        /// <summary>
        /// 値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<string> values, bool withoutEmpty)
        {
            return Sum(values, "0.##", withoutEmpty);
        }
        /// <summary>
        /// 値の合計値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <returns>合計値</returns>
        public static string Sum(IEnumerable<string> values)
        {
            return Sum(values, "0.##", false);
        }
        /// <summary>
        /// 列の値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<IEnumerable<string>> values, int index, string format, bool withoutEmpty)
        {
            return Min(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<IEnumerable<string>> values, int index, string format)
        {
            return Min(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 列の値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty)
        {
            string format = "0.##";
            return Min(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<IEnumerable<string>> values, int index)
        {
            string format = "0.##";
            return Min(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<string> values, string format, bool withoutEmpty)
        {
            // Unlike Sum, this throws InvalidOperationException when no values remain, because
            // Enumerable.Min over a non-nullable double has no result for an empty sequence.
            IEnumerable<string> v = values;
            if (withoutEmpty)
            {
                v = values.Where(IsNonEmpty);
            }
            // The minimum is taken on the converted numbers, not on the strings, so "10" beats "9"
            // only numerically. For example, "9" and "10" give "9".
            return v.Min(StringConvert.ToDouble).ToString(format);
        }
        /// <summary>
        /// 値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<string> values, string format)
        {
            return Min(values, format, false);
        }
        /// <summary>
        /// 値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<string> values, bool withoutEmpty)
        {
            return Min(values, "0.##", withoutEmpty);
        }
        /// <summary>
        /// 値の最小値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <returns>最小値</returns>
        public static string Min(IEnumerable<string> values)
        {
            return Min(values, "0.##", false);
        }
        /// <summary>
        /// 列の値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<IEnumerable<string>> values, int index, string format, bool withoutEmpty)
        {
            return Max(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<IEnumerable<string>> values, int index, string format)
        {
            return Max(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 列の値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty)
        {
            string format = "0.##";
            return Max(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<IEnumerable<string>> values, int index)
        {
            string format = "0.##";
            return Max(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<string> values, string format, bool withoutEmpty)
        {
            // This throws InvalidOperationException when no values remain, the same as Min.
            IEnumerable<string> v = values;
            if (withoutEmpty)
            {
                v = values.Where(IsNonEmpty);
            }
            // The comparison is numeric. For example, "9" and "10" give "10", whereas a string
            // comparison would pick "9".
            return v.Max(StringConvert.ToDouble).ToString(format);
        }
        /// <summary>
        /// 値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<string> values, string format)
        {
            return Max(values, format, false);
        }
        /// <summary>
        /// 値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<string> values, bool withoutEmpty)
        {
            return Max(values, "0.##", withoutEmpty);
        }
        /// <summary>
        /// 値の最大値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <returns>最大値</returns>
        public static string Max(IEnumerable<string> values)
        {
            return Max(values, "0.##", false);
        }
        /// <summary>
        /// 列の値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<IEnumerable<string>> values, int index, string format, bool withoutEmpty)
        {
            return Average(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<IEnumerable<string>> values, int index, string format)
        {
            return Average(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 列の値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty)
        {
            string format = "0.##";
            return Average(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<IEnumerable<string>> values, int index)
        {
            string format = "0.##";
            return Average(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<string> values, string format, bool withoutEmpty)
        {
            // This throws InvalidOperationException when no values remain. Setting withoutEmpty
            // can empty the sequence even when there are rows.
            IEnumerable<string> v = values;
            if (withoutEmpty)
            {
                v = values.Where(IsNonEmpty);
            }
            // Cells that are kept but empty still add to the divisor. For example, values 4, 6 and
            // an empty cell average over three entries whenever the empty cell converts to a
            // number.
            return v.Average(StringConvert.ToDouble).ToString(format);
        }
        /// <summary>
        /// 値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<string> values, string format)
        {
            return Average(values, format, false);
        }
        /// <summary>
        /// 値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<string> values, bool withoutEmpty)
        {
            return Average(values, "0.##", withoutEmpty);
        }
        /// <summary>
        /// 値の平均値を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <returns>平均値</returns>
        public static string Average(IEnumerable<string> values)
        {
            return Average(values, "0.##", false);
        }
        /// <summary>
        /// 列の値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<IEnumerable<string>> values, int index, string format, bool withoutEmpty)
        {
            return Count(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<IEnumerable<string>> values, int index, string format)
        {
            return Count(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 列の値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<IEnumerable<string>> values, int index, bool withoutEmpty)
        {
            // The "0" format prints the count as a whole number with no separators. For example,
            // 12 gives "12".
            string format = "0";
            return Count(new StringArrayElementEnumerable(values, index), format, withoutEmpty);
        }
        /// <summary>
        /// 列の値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="index">列インデックス</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<IEnumerable<string>> values, int index)
        {
            string format = "0";
            return Count(new StringArrayElementEnumerable(values, index), format, false);
        }
        /// <summary>
        /// 値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<string> values, string format, bool withoutEmpty)
        {
            // Only null and "" count as empty here. A cell holding spaces is still counted.
            if (withoutEmpty)
            {
                int c = values.Count(IsNonEmpty);
                return c.ToString(format);
            }
            // This counts every row the column yields, empties included. An empty source gives
            // "0".
            int d = values.Count();
            return d.ToString(format);
        }
        /// <summary>
        /// 値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="format">書式化文字列</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<string> values, string format)
        {
            return Count(values, format, false);
        }
        /// <summary>
        /// 値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <param name="withoutEmpty">空文字を削除するか</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<string> values, bool withoutEmpty)
        {
            return Count(values, "0", withoutEmpty);
        }
        /// <summary>
        /// 値の数を求めます。
        /// </summary>
        /// <param name="values">　値</param>
        /// <returns>件数</returns>
        public static string Count(IEnumerable<string> values)
        {
            return Count(values, "0", false);
        }
        /// <summary>
        /// This identity key selector lets OrderBy sort the strings themselves with the supplied
        /// comparer.
        /// </summary>
        private static string Return(string s)
        {
            return s;
        }
        /// <summary>
        /// Null and "" are the only values treated as empty by the withoutEmpty filters.
        /// </summary>
        private static bool IsNonEmpty(string s)
        {
            return !string.IsNullOrEmpty(s);
        }
    }
}
