/*
 * Encodes and decodes strings that mix plain text with links to entity properties, each link
 * wrapped in LinkStart and LinkEnd with five fields split by FieldSeparator. DivStringFormat
 * parses a string into FormatComponent items, the JoinStringFormat overloads write items back, and
 * the replace and remove helpers parse, edit the items and rejoin, so a change to the encoding
 * must keep both directions in step. A link's display text is its Value, which
 * GetDisplayNameOfStringFormat strings together with the plain parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValleLia.Math
{
	public static partial class StringConvert
	{
		/// <summary>
		/// 書式付き文字列の 1 区切り。LinkName が null なら Value はただの文字列、
		/// そうでなければ要素のプロパティへのリンクで、Value はその表示値。
		/// </summary>
		public class FormatComponent
		{
			public string LinkName;
			public string EntityID;
			public string PropertyID;
			public string ParameterType;
			public string Value;
		}

		// 書式付き文字列の中でリンクは LinkStart + 5 つの値 (FieldSeparator 区切り) + LinkEnd
		private const char LinkStart = '\u0002';
		private const char LinkEnd = '\u0003';
		private const char FieldSeparator = '\u001D';

		// リンクの ParameterType は "種類" か "種類" + ParameterTypeSeparator + "追加の種類"
		private const char ParameterTypeSeparator = '\u001F';

		public static string JoinParameterType( string parameterType, string extendsParameterType )
		{
			// An empty or null extension returns parameterType unchanged, so no trailing separator
			// is written.
			return string.IsNullOrEmpty( extendsParameterType ) ? parameterType : parameterType + ParameterTypeSeparator + extendsParameterType;
		}

		// { 種類, 追加の種類 (なければ空文字列) }
		public static string[] SplitParameterType( string parameterType )
		{
			// Splits at most once, so further separators stay in the second part; null input gives
			// two empty strings.
			string[] parts = ( parameterType ?? string.Empty ).Split( new char[] { ParameterTypeSeparator }, 2 );
			return new string[] { parts[0], ( parts.Length > 1 ) ? parts[1] : string.Empty };
		}

		public static string GetParameterType( string parameterType )
		{
			return SplitParameterType( parameterType )[0];
		}

		// 書式付き文字列を区切りに分ける
		public static List<FormatComponent> DivStringFormat( string format )
		{
			List<FormatComponent> components = new List<FormatComponent>();
			string s = format ?? string.Empty;
			int pos = 0;
			// Each pass emits any text before the next link and then the link itself; empty input
			// gives an empty list.
			while( pos < s.Length )
			{
				int start = s.IndexOf( LinkStart, pos );
				int end = ( start < 0 ) ? -1 : s.IndexOf( LinkEnd, start + 1 );
				// A LinkStart with no later LinkEnd is not a link: the rest, markers included,
				// becomes one plain component.
				if( start < 0 || end < 0 )
				{
					components.Add( new FormatComponent { Value = s.Substring( pos ) } );
					break;
				}
				if( start > pos )
				{
					components.Add( new FormatComponent { Value = s.Substring( pos, start - pos ) } );
				}
				string[] fields = s.Substring( start + 1, end - start - 1 ).Split( FieldSeparator );
				FormatComponent link = new FormatComponent();
				link.LinkName = fields[0];
				// Empty ID and type fields become null, matching JoinStringFormat, which writes
				// null as empty, so a parse-join round trip keeps them; fields past the fifth are
				// ignored.
				link.EntityID = ( fields.Length > 1 && fields[1].Length > 0 ) ? fields[1] : null;
				link.PropertyID = ( fields.Length > 2 && fields[2].Length > 0 ) ? fields[2] : null;
				link.ParameterType = ( fields.Length > 3 && fields[3].Length > 0 ) ? fields[3] : null;
				link.Value = ( fields.Length > 4 ) ? fields[4] : string.Empty;
				components.Add( link );
				pos = end + 1;
			}
			return components;
		}

		// 区切りごとの値を 5 つの一覧に分けて入れる (リンクでない区切りは LinkName などが null)
		public static void DivStringFormat( string format, IList linkNames, IList entityIDs, IList propertyIDs, IList parameterTypes, IList values )
		{
			foreach( FormatComponent component in DivStringFormat( format ) )
			{
				// Every list gets one entry per component, so equal indexes describe the same
				// component.
				linkNames.Add( component.LinkName );
				entityIDs.Add( component.EntityID );
				propertyIDs.Add( component.PropertyID );
				parameterTypes.Add( component.ParameterType );
				values.Add( component.Value );
			}
		}

		// 区切りから書式付き文字列を作る
		public static string JoinStringFormat( List<FormatComponent> components )
		{
			StringBuilder sb = new StringBuilder();
			foreach( FormatComponent c in components )
			{
				// Plain components write only Value, so any IDs set on them are dropped.
				if( c.LinkName == null )
				{
					sb.Append( c.Value );
				}
				else
				{
					sb.Append( LinkStart ).Append( c.LinkName ).Append( FieldSeparator ).Append( c.EntityID ).Append( FieldSeparator )
						.Append( c.PropertyID ).Append( FieldSeparator ).Append( c.ParameterType ).Append( FieldSeparator ).Append( c.Value ).Append( LinkEnd );
				}
			}
			return sb.ToString();
		}

		public static string JoinStringFormat( IList linkNames, IList entityIDs, IList propertyIDs, IList parameterTypes, IList values )
		{
			List<FormatComponent> components = new List<FormatComponent>();
			// The count comes from values; the other lists must be at least as long and hold
			// strings or null.
			for( int i = 0; i < values.Count; i++ )
			{
				components.Add( new FormatComponent { LinkName = (string)linkNames[i], EntityID = (string)entityIDs[i], PropertyID = (string)propertyIDs[i], ParameterType = (string)parameterTypes[i], Value = (string)values[i] } );
			}
			return JoinStringFormat( components );
		}

		// リンク 1 つだけの書式付き文字列
		public static string JoinStringFormat( string linkName, string entityID, string propertyID, string parameterType, string value )
		{
			return JoinStringFormat( new List<FormatComponent> { new FormatComponent { LinkName = linkName, EntityID = entityID, PropertyID = propertyID, ParameterType = parameterType, Value = value } } );
		}

		// 表示する文字列 (値をつなげたもの)
		public static string JoinStringFormat( IList values )
		{
			StringBuilder sb = new StringBuilder();
			foreach( object value in values )
			{
				// Append adds nothing for null values.
				sb.Append( value );
			}
			return sb.ToString();
		}

		public static string GetDisplayNameOfStringFormat( string format )
		{
			return string.Concat( DivStringFormat( format ).Select( c => c.Value ) );
		}

		// リンク先の要素 ID ("ID" か "外部ID-ID" の ID) を dictionary で置き換える
		public static string ReplaceLinksFromStringFormat( string format, IDictionary<uint, uint> dictionary )
		{
			List<FormatComponent> components = DivStringFormat( format );
			foreach( FormatComponent c in components )
			{
				// Reset per link so the ref value reflects only this link's ID.
				uint externalID = 0, newID;
				if( c.LinkName != null && c.EntityID != null && dictionary.TryGetValue( GetEntityIDAndExternalID( c.EntityID, ref externalID ), out newID ) )
				{
					// The external part is written back only when the helper reported a nonzero
					// one; links whose ID is missing from the dictionary stay unchanged.
					c.EntityID = ( externalID != 0 ) ? externalID + "-" + newID : newID.ToString();
				}
			}
			return JoinStringFormat( components );
		}

		// リンク先の要素が ids にないリンクをただの文字列 (表示値) にする
		public static string RemoveInvalidLinksFromStringFormat( string format, IEnumerable<uint> ids )
		{
			HashSet<uint> valid = new HashSet<uint>( ids );
			List<FormatComponent> components = DivStringFormat( format );
			foreach( FormatComponent c in components )
			{
				uint externalID = 0;
				if( c.LinkName != null && c.EntityID != null && !valid.Contains( GetEntityIDAndExternalID( c.EntityID, ref externalID ) ) )
				{
					// Clearing the link fields but keeping Value turns the link into plain text
					// that displays the same.
					c.LinkName = c.EntityID = c.PropertyID = c.ParameterType = null;
				}
			}
			return JoinStringFormat( components );
		}
	}
}
