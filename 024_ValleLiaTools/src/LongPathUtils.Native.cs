/*
 * Supplies the native layer beneath LongPathUtils. It converts a path into an absolute, optionally
 * long-path-prefixed, null-terminated UTF-16 buffer in unmanaged memory, frees such buffers, and
 * declares the kernel32 wide-character file functions that take them. A caller gets a buffer from
 * ToAbsolutePath, passes it to a native call, then releases it once with delete, as GetAttributes
 * does. On platforms other than Win32NT, GetFileAttributesW turns the buffer back into a string
 * and answers through System.IO.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// LongPathUtils の下回り：ネイティブバッファの確保・解放、絶対パスへの変換、
    /// 検索、Win32 のワイド文字版ファイル関数の宣言。
    /// </summary>
    public partial class LongPathUtils
    {
        /// <summary>
        /// Length limit in characters, prefix included. A converted path must be shorter than this
        /// so that the terminator also fits.
        /// </summary>
        private const int MAX_LONG_PATH = 32768;

        /// <summary>ネイティブバッファを確保する（delete で解放する）</summary>
        private static unsafe void* allocate(int size)
        {
            // AllocHGlobal throws OutOfMemoryException instead of returning null.
            return Marshal.AllocHGlobal(size).ToPointer();
        }

        /// <summary>allocate / ToAbsolutePath で得たバッファを解放する</summary>
        private static unsafe void delete(void* buffer)
        {
            if (buffer != null)
            {
                Marshal.FreeHGlobal(new IntPtr(buffer));
            }
        }

        /// <summary>
        /// 絶対パスに変換した文字列をネイティブバッファで返す（変換できなければ null）。
        /// isConvertUNC が true のときは Win32 関数に渡すため長いパスの接頭辞を付ける。
        /// filename にはファイル名部分が入る。
        /// </summary>
        private static unsafe char* ToAbsolutePath(bool isConvertUNC, string path, ref string filename)
        {
            string absolutePath;
            try
            {
                // A path that already carries LONG_PATH_PREFIX is taken as absolute. Any other
                // path goes through GetFullPath, and the exceptions it throws for malformed paths
                // become a null result.
                absolutePath = path.StartsWith(LONG_PATH_PREFIX) ? path : System.IO.Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return null;
            }
            // filename is taken from the converted path before any prefix is added.
            filename = System.IO.Path.GetFileName(absolutePath);
            // Prefixing happens only where the directory separator is a backslash. A path starting
            // with UNC_PATH_PREFIX has that prefix replaced by LONG_PATH_PREFIX plus "UNC\"; any
            // other path gets LONG_PATH_PREFIX in front.
            if (isConvertUNC && !absolutePath.StartsWith(LONG_PATH_PREFIX) && System.IO.Path.DirectorySeparatorChar == '\\')
            {
                absolutePath = absolutePath.StartsWith(UNC_PATH_PREFIX)
                    ? LONG_PATH_PREFIX + "UNC\\" + absolutePath.Substring(UNC_PATH_PREFIX.Length)
                    : LONG_PATH_PREFIX + absolutePath;
            }
            if (MAX_LONG_PATH <= absolutePath.Length)
            {
                return null;
            }
            // The buffer holds length + 1 two-byte characters, for example 12 bytes for a
            // five-character path. The last character is the terminating zero that the
            // wide-character functions expect.
            char* buffer = (char*)allocate((absolutePath.Length + 1) * sizeof(char));
            for (int i = 0; i < absolutePath.Length; i++)
            {
                buffer[i] = absolutePath[i];
            }
            buffer[absolutePath.Length] = '\0';
            return buffer;
        }

        public partial class File
        {
            /// <summary>ファイルの属性（読み取り専用・隠し・フォルダなど）を返す</summary>
            public static FileAttributes GetAttributes(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    uint attributes = GetFileAttributesW(absolutePath);
                    // The buffer is freed before the result is checked, so it is released on the
                    // exception path as well.
                    LongPathUtils.delete(absolutePath);
                    // Any failure reported by the native call surfaces as FileNotFoundException.
                    if (attributes == INVALID_FILE_ATTRIBUTES)
                    {
                        throw new FileNotFoundException();
                    }
                    // The Win32 attribute bits share their values with FileAttributes, so a direct
                    // cast is enough.
                    return (FileAttributes)attributes;
                }
            }
        }

        public partial class Directory
        {
            /// <summary>フォルダ内のファイル（isDirectory が true ならフォルダ）をフルパスで返す</summary>
            private static string[] GetFiles(string path, string searchPattern, bool isDirectory)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                // Unlike the attribute query, this goes straight to System.IO with no long-path
                // conversion.
                return isDirectory
                    ? System.IO.Directory.GetDirectories(path, searchPattern)
                    : System.IO.Directory.GetFiles(path, searchPattern);
            }
        }

        /// <summary>
        /// GetFileAttributesW；Windows 以外（Mono）には kernel32 が無いので、同じ値を System.IO から返す
        /// （無ければ INVALID_FILE_ATTRIBUTES）。
        /// </summary>
        private static unsafe uint GetFileAttributesW(char* fileName)
        {
            // Only Win32NT calls kernel32. Elsewhere the buffer is copied back into a string and
            // checked with File.Exists or Directory.Exists before File.GetAttributes is called.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return Win32GetFileAttributesW(fileName);
            }
            string path = new string(fileName);
            return System.IO.File.Exists(path) || System.IO.Directory.Exists(path) ? (uint)System.IO.File.GetAttributes(path) : INVALID_FILE_ATTRIBUTES;
        }

        /// <summary>
        /// EntryPoint lets the managed name differ from GetFileAttributesW, a name already taken by
        /// the platform-switching wrapper above.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetFileAttributesW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe uint Win32GetFileAttributesW(char* fileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe int SetFileAttributesW(char* fileName, uint fileAttributes);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe int DeleteFileW(char* fileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe int CopyFileExW(char* existingFileName, char* newFileName, nint progressRoutine, nint data, nint cancel, uint copyFlags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe int MoveFileExW(char* existingFileName, char* newFileName, uint flags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe void* CreateFileW(char* fileName, uint desiredAccess, uint shareMode, nint securityAttributes, uint creationDisposition, uint flagsAndAttributes, nint templateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe int CreateDirectoryW(char* pathName, nint securityAttributes);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern unsafe int RemoveDirectoryW(char* pathName);

        /// <summary>
        /// Unlike the kernel32 declarations, this one does not set SetLastError, so
        /// Marshal.GetLastWin32Error tells nothing about its failures.
        /// </summary>
        [DllImport("api-ms-win-core-path-l1-1-0.dll", CharSet = CharSet.Unicode)]
        private static extern unsafe int PathCchCombineEx(char* pathOut, int pathOutLength, char* pathIn, char* more, uint flags);
    }
}
