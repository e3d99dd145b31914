/*
 * Builds and parses room-specification parameter strings made of prefix plus category, a
 * separator, a name and an optional 1-based index, and also makes display titles for categories.
 * ToPropertyID produces the strings. ToCategory, ToName, ToIndexedName and ToIndex take them apart
 * by scanning for separators after the prefix, and return null or -1 when the prefix or a needed
 * separator is missing. ToCategoryShortTitle and ToCategoryFromShortTitle convert between a
 * category and its parenthesised title.
 */
using System;
using ValleLia.Math;
using System.Text.RegularExpressions;
using SpreadsheetGear;

namespace ValleLia.Tools
{
	public class RoomSpecificationProperties
	{
		public const string CategoryPrefix = "RoomSpecification_";
		public const string Prefix = CategoryPrefix;
		public const string Separator = ".";

		public const string IndexedNameFormat = "{0}_{1}";

		private static string ToParameter(string category, string name)
		{
			return $"{RoomSpecificationProperties.Prefix + category}{Separator}{name}";
		}

		private static string ToShortTitleFromCategory(string category)
		{
			if(category == null) return "部屋諸元";

			return $"部屋諸元({category})";
		}

		/// <summary>
		/// The stored index is one higher than the argument, so index 0 ends in ".1"; ToIndex
		/// subtracts the 1 again.
		/// </summary>
		public static string ToPropertyID(string category, string name, int index)
		{
			return $"{ToPropertyID(category, name)}{Separator}{index + 1}";
		}

		public static string ToPropertyID(string category, string name)
		{
			// The prefix and category appear twice. Example: "A","N" gives
			// "RoomSpecification_A.RoomSpecification_A.N". Callers cut the first segment and pass
			// the rest, "RoomSpecification_A.N", to the parsers below.
			return $"{RoomSpecificationProperties.Prefix + category}{Separator}{ToParameter(category, name)}";
		}

		/// <summary>
		/// For "RoomSpecification_A.N.2" this returns "A". With no separator, everything after the
		/// prefix is the category. A null parameter throws at StartsWith.
		/// </summary>
		public static string ToCategory(string parameter)
		{
			if(!parameter.StartsWith(RoomSpecificationProperties.Prefix)) return null;

			var separatorIndex = parameter.IndexOf(RoomSpecificationProperties.Separator, RoomSpecificationProperties.Prefix.Length);
			if(separatorIndex < 0) return parameter.Substring(RoomSpecificationProperties.Prefix.Length);

			var categoryLength = separatorIndex - RoomSpecificationProperties.Prefix.Length;
			return parameter.Substring(RoomSpecificationProperties.Prefix.Length, categoryLength);
		}

		/// <summary>
		/// Both "RoomSpecification_A.N.2" and "RoomSpecification_A.N" give "N".
		/// </summary>
		public static string ToName(string parameter)
		{
			if(!parameter.StartsWith(RoomSpecificationProperties.Prefix)) return null;

			// 仕様値の検索
			var index = parameter.IndexOf(RoomSpecificationProperties.Separator, RoomSpecificationProperties.Prefix.Length);
			if(index < 0) return null;
			index++;

			// 仕様名の検索
			var nextIndex = parameter.IndexOf(RoomSpecificationProperties.Separator, index);
			if(nextIndex < 0)
			{
				return parameter.Substring(index);
			}
			else
			{
				return parameter.Substring(index, nextIndex - index);
			}
		}

		/// <summary>
		/// Turns the index segment into a suffix: "RoomSpecification_A.N.2" gives "N_2", while
		/// "RoomSpecification_A.N" gives plain "N".
		/// </summary>
		public static string ToIndexedName(string parameter)
		{
			if(!parameter.StartsWith(Prefix)) return null;

			// 仕様値の検索
			var secondSepalatorIndex = parameter.IndexOf(Separator, Prefix.Length);
			if(secondSepalatorIndex < 0) return null;

			var firstSeparatorIndex = secondSepalatorIndex + Separator.Length;

			// 仕様名の検索
			var lastSeparatorIndex = parameter.IndexOf(Separator, firstSeparatorIndex);
			if(lastSeparatorIndex < 0)
			{
				return parameter.Substring(firstSeparatorIndex);
			}

			var name = parameter.Substring(firstSeparatorIndex, lastSeparatorIndex - secondSepalatorIndex - 1);
			var indexIDNumber = StringConvert.ToInt32(parameter.Substring(lastSeparatorIndex + 1));

			return string.Format(IndexedNameFormat, name, indexIDNumber);
		}
		/// <summary>
		/// Returns the 0-based index, so "RoomSpecification_A.N.2" gives 1. Without an index
		/// segment the result is -1.
		/// </summary>
		public static int ToIndex(string parameter)
		{
			if(!parameter.StartsWith(Prefix)) return -1;

			// 仕様名の検索
			var firstSepalatorIndex = parameter.IndexOf(Separator, Prefix.Length);
			if(firstSepalatorIndex < 0) return -1;

			// 仕様名の検索
			var lastSeparatorIndex = parameter.IndexOf(Separator, firstSepalatorIndex + 1);
			if(lastSeparatorIndex < 0) return -1;

			var result = StringConvert.ToInt32(parameter.Substring(lastSeparatorIndex + 1));

			return result - 1;
		}

		/// <summary>
		/// "名前_数字"形式の文字列を .数字 形式に変換する。
		/// </summary>
		public static string ToIndexIDFromIndexedName(string indexedName)
		{
			// The pattern is anchored only at the end. "N_2" becomes "N.2", and text without an
			// underscore followed by trailing digits is returned as is.
			Regex re = new Regex(@"([^_]*)_([0-9]+)$");
			Match ma = re.Match(indexedName);

			if(ma.Success && ma.Groups.Count == 3)
			{
				return $"{ma.Groups[1].Value}{Separator}{ma.Groups[2].Value}";
			}

			return indexedName;
		}

		/// <summary>
		/// A parameter without the prefix makes ToCategory return null, which gives the plain title
		/// without parentheses.
		/// </summary>
		public static string ToCategoryShortTitle(string parameter)
		{
			if(parameter == null)
				return ToShortTitleFromCategory(null);

			return ToShortTitleFromCategory(ToCategory(parameter));
		}

		/// <summary>
		/// Takes the text between the first "(" and the last ")", so "部屋諸元(A)" gives "A". Without
		/// both brackets, or with nothing between them, the input is returned unchanged.
		/// </summary>
		public static string ToCategoryFromShortTitle(string categoryShortTitle)
		{
			int start = categoryShortTitle.IndexOf("(") + 1;
			int end = categoryShortTitle.LastIndexOf(")");
			if(start > 0 && end > start)
			{
				return categoryShortTitle.Substring(start, end - start);
			}

			return categoryShortTitle;
		}
	}
}
