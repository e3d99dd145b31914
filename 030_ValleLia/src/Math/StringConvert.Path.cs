/*
 * Path, file-name and identifier helpers built on System.IO, Uri, Windows data protection and byte
 * arithmetic. The path members resolve, relativize and validate paths against the current
 * directory and the file system, the unique-name members probe the disk for a free name, Protect
 * and Unprotect wrap protected bytes in Base64 text, and UuidToGuid and GuidToUuid convert between
 * a System.Guid and its 22-character IFC form. The members share no state.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ValleLia.Math
{
	public static partial class StringConvert
	{
		// Windows のパスの長さの上限 (MAX_PATH から終端の 1 文字を除いた長さ)
		private const int MaxPathLength = 259;

		// ファイルのあるフォルダ (末尾に区切り文字を付ける)。相対パスの基準に使う
		public static string MakeBasePath( string fileName )
		{
			if( string.IsNullOrEmpty( fileName ) ) return string.Empty;
			// GetFullPath resolves a relative name against the current directory, so the result
			// depends on it; the separator is added only if missing.
			string directory = Path.GetDirectoryName( Path.GetFullPath( fileName ) ) ?? string.Empty;
			return directory.EndsWith( Path.DirectorySeparatorChar.ToString() ) ? directory : directory + Path.DirectorySeparatorChar;
		}

		// basePath を基準にした path の絶対パス。path が絶対パスならそのまま
		public static string MakeAbsolutePath( string basePath, string path )
		{
			// Example: base C:\a\b\ with ..\c.txt gives C:\a\c.txt, with the .. segment resolved.
			if( string.IsNullOrEmpty( path ) || Path.IsPathRooted( path ) || string.IsNullOrEmpty( basePath ) ) return path;
			return Path.GetFullPath( Path.Combine( basePath, path ) );
		}

		// basePath (フォルダ) からの path の相対パス。ドライブが違うときや相対にできないときは path のまま
		public static string MakeRelativePath( string basePath, string path )
		{
			if( string.IsNullOrEmpty( basePath ) || string.IsNullOrEmpty( path ) || !Path.IsPathRooted( path ) || !IsSameRoot( basePath, path ) ) return path;
			// Uri treats a base without a trailing separator as a file and relativizes against its
			// parent, so the separator is added first; base C:\a\b with C:\a\c\d.txt gives
			// ..\c\d.txt.
			string folder = basePath.EndsWith( Path.DirectorySeparatorChar.ToString() ) ? basePath : basePath + Path.DirectorySeparatorChar;
			Uri baseUri = new Uri( Path.GetFullPath( folder ) );
			Uri uri = new Uri( Path.GetFullPath( path ) );
			// MakeRelativeUri escapes characters such as spaces and uses '/', so the text is
			// unescaped and the separators converted.
			string relative = Uri.UnescapeDataString( baseUri.MakeRelativeUri( uri ).ToString() );
			return relative.Replace( '/', Path.DirectorySeparatorChar );
		}

		// 2 つのパスのルート (ドライブ) が同じか
		public static bool IsSameRoot( string path1, string path2 )
		{
			if( string.IsNullOrEmpty( path1 ) || string.IsNullOrEmpty( path2 ) ) return false;
			// Roots compare case-insensitively, so c:\x and C:\y match; two relative paths both
			// have an empty root and also match.
			return string.Equals( Path.GetPathRoot( path1 ), Path.GetPathRoot( path2 ), StringComparison.OrdinalIgnoreCase );
		}

		public static bool IsValidPathLength( string path )
		{
			// Null is invalid; the limit counts every character of the path.
			return path != null && path.Length <= MaxPathLength;
		}

		// パスに使えない文字がないか。isFolder が false のときはファイル名の部分も調べる
		public static bool IsValidPathName( string path, bool isFolder )
		{
			// Null, blank or over-long paths and invalid path characters fail before the file name
			// is taken.
			if( string.IsNullOrWhiteSpace( path ) || !IsValidPathLength( path ) || path.IndexOfAny( Path.GetInvalidPathChars() ) >= 0 ) return false;
			string name = Path.GetFileName( path );
			// A file path must end in a non-empty name, so a path ending in a separator fails
			// unless isFolder is set.
			return isFolder || ( name.Length > 0 && name.IndexOfAny( Path.GetInvalidFileNameChars() ) < 0 );
		}

		// 絶対パスか URL として読めるか。isFile はファイルのパスのとき true
		public static bool IsRegularAddress( string address, ref bool isFile )
		{
			Uri uri;
			// The trimmed text must parse as an absolute URI, which a rooted local path does,
			// reporting IsFile; isFile is left untouched on failure.
			if( string.IsNullOrWhiteSpace( address ) || !Uri.TryCreate( address.Trim(), UriKind.Absolute, out uri ) ) return false;
			isFile = uri.IsFile;
			return true;
		}

		public static bool IsRegularAddress( string address )
		{
			bool isFile = false;
			return IsRegularAddress( address, ref isFile );
		}

		// ファイル名に使えない文字を '_' にする
		public static string ConvertFileName( string name )
		{
			if( name == null ) return null;
			// The fixed characters are added to the platform list so they are replaced on every
			// platform; a/b:c becomes a_b_c.
			char[] invalid = Path.GetInvalidFileNameChars().Concat( new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' } ).ToArray();
			return new string( name.Select( c => invalid.Contains( c ) ? '_' : c ).ToArray() );
		}

		// 勾配記号 (◢ ◣) を文字の < > にする
		public static string ConvertSlopeSymbol( string value )
		{
			if( value == null ) return null;
			return value.Replace( "◢", "<" ).Replace( "◣", ">" );
		}

		// 拡張子を .csv にしたファイル名
		public static string GetCSVFilename( string fileName )
		{
			// ChangeExtension replaces or adds: plan.txt and plan both become plan.csv.
			return string.IsNullOrEmpty( fileName ) ? fileName : Path.ChangeExtension( fileName, ".csv" );
		}

		/// <summary>
		/// directory に name + extension のファイルがないファイル名。あれば "name(2)", "name(3)" ... とする。
		/// withExtension が true なら拡張子を付けて、fullPath が true なら directory を付けて返す。
		/// </summary>
		public static string GetUniqueFileName( string directory, string name, string extension, bool withExtension, bool fullPath )
		{
			// Normalizes the extension to start with a dot, so dxf and .dxf behave alike.
			string ext = string.IsNullOrEmpty( extension ) ? string.Empty : ( extension.StartsWith( "." ) ? extension : "." + extension );
			string baseName = ConvertFileName( Path.GetFileName( name ?? string.Empty ) );
			// A name already ending in the extension is trimmed, so plan.dxf with .dxf does not
			// become plan.dxf.dxf.
			if( ext.Length > 0 && baseName.EndsWith( ext, StringComparison.OrdinalIgnoreCase ) ) baseName = baseName.Substring( 0, baseName.Length - ext.Length );
			string dir = directory ?? string.Empty;
			string unique = baseName;
			// Both files and folders block a name; with plan.dxf and plan(2).dxf present the loop
			// stops at plan(3).
			for( int i = 2; File.Exists( Path.Combine( dir, unique + ext ) ) || Directory.Exists( Path.Combine( dir, unique + ext ) ); i++ )
			{
				unique = baseName + "(" + i + ")";
			}
			string result = withExtension ? unique + ext : unique;
			return fullPath ? Path.Combine( dir, result ) : result;
		}

		public static string GetUniqueFileName( string directory, string name, string extension )
		{
			return GetUniqueFileName( directory, name, extension, false, false );
		}

		// path のファイルがすでにあれば、同じフォルダで番号を付けたパスにする
		public static string ReplaceUniqueFileName( string path )
		{
			if( string.IsNullOrEmpty( path ) ) return path;
			// A bare file name gives an empty directory, so the probe runs in the current
			// directory and the result carries no folder.
			return GetUniqueFileName( Path.GetDirectoryName( path ), Path.GetFileNameWithoutExtension( path ), Path.GetExtension( path ), true, true );
		}

		// ファイルが UTF-8 の BOM で始まるか
		public static bool ExistsUTF8ByteOrderMark( string path )
		{
			if( !File.Exists( path ) ) return false;
			byte[] head = new byte[3];
			using( FileStream stream = File.OpenRead( path ) )
			{
				// Read may return fewer bytes, so files shorter than three bytes report no BOM.
				return stream.Read( head, 0, 3 ) == 3 && head[0] == 0xEF && head[1] == 0xBB && head[2] == 0xBF;
			}
		}

		//------------------------------------------------------------------
		// DPAPI で暗号化して Base64 にする
		public static string Protect( string text, byte[] entropy, DataProtectionScope scope )
		{
			if( text == null ) return null;
			// Text is UTF-8 encoded before protection; with CurrentUser scope, as the short
			// overload uses, only the same Windows user can unprotect it.
			return Convert.ToBase64String( ProtectedData.Protect( Encoding.UTF8.GetBytes( text ), entropy, scope ) );
		}

		public static string Protect( string text )
		{
			return Protect( text, null, DataProtectionScope.CurrentUser );
		}

		// Protect の逆。読めなければ空文字列
		public static string Unprotect( string value, byte[] entropy, DataProtectionScope scope )
		{
			// Null and empty map to an empty string, unlike Protect, which returns null for null.
			if( string.IsNullOrEmpty( value ) ) return string.Empty;
			try
			{
				return Encoding.UTF8.GetString( ProtectedData.Unprotect( Convert.FromBase64String( value ), entropy, scope ) );
			}
			catch( FormatException )
			{
			}
			catch( CryptographicException )
			{
			}
			// Bad Base64 and failed unprotection both end here, so callers cannot tell them from
			// empty text.
			return string.Empty;
		}

		public static string Unprotect( string value )
		{
			return Unprotect( value, null, DataProtectionScope.CurrentUser );
		}

		//------------------------------------------------------------------
		// IFC の 22 文字の GUID (64 進) と UUID (System.Guid) の変換
		private const string Base64Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

		/// <summary>
		/// Writes the first byte as 2 digits and the other 15 as five 3-byte groups of 4 digits
		/// each (24 bits = 4 × 6), giving 2 + 20 = 22 characters; it always returns true.
		/// </summary>
		public static bool UuidToGuid( Guid uuid, ref string guid )
		{
			byte[] b = uuid.ToByteArray();
			// System.Guid のバイト順を文字列表記の順 (ビッグエンディアン) に並べ替える
			byte[] n = { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] };
			StringBuilder sb = new StringBuilder( 22 );
			AppendBase64( sb, n[0], 2 );
			for( int i = 1; i < 16; i += 3 )
			{
				AppendBase64( sb, ( (uint)n[i] << 16 ) | ( (uint)n[i + 1] << 8 ) | n[i + 2], 4 );
			}
			guid = sb.ToString();
			return true;
		}

		private static void AppendBase64( StringBuilder sb, uint value, int digits )
		{
			char[] c = new char[digits];
			for( int i = digits - 1; i >= 0; i-- )
			{
				// Fills from the right, so the most significant 6-bit digit comes first; each
				// digit's value is its character's index in Base64Chars.
				c[i] = Base64Chars[(int)( value % 64 )];
				value /= 64;
			}
			sb.Append( c );
		}

		public static bool GuidToUuid( string guid, ref Guid uuid )
		{
			// A wrong length or any character outside Base64Chars returns false and leaves uuid
			// unchanged.
			if( guid == null || guid.Length != 22 ) return false;
			uint[] values = new uint[6];
			int pos = 0;
			for( int i = 0; i < 6; i++ )
			{
				int digits = ( i == 0 ) ? 2 : 4;
				uint value = 0;
				for( int j = 0; j < digits; j++ )
				{
					int d = Base64Chars.IndexOf( guid[pos++] );
					if( d < 0 ) return false;
					value = value * 64 + (uint)d;
				}
				values[i] = value;
			}
			// Two digits can reach 4095, but the first group must fit in one byte.
			if( values[0] > 255 ) return false;
			byte[] n = new byte[16];
			n[0] = (byte)values[0];
			for( int i = 1; i < 6; i++ )
			{
				n[3 * i - 2] = (byte)( values[i] >> 16 );
				n[3 * i - 1] = (byte)( values[i] >> 8 );
				n[3 * i] = (byte)values[i];
			}
			// The same swap as in UuidToGuid; it is its own inverse, so it restores the
			// System.Guid byte order.
			uuid = new Guid( new byte[] { n[3], n[2], n[1], n[0], n[5], n[4], n[7], n[6], n[8], n[9], n[10], n[11], n[12], n[13], n[14], n[15] } );
			return true;
		}
	}
}
