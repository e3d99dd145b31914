/*
 * Wraps Win32 file, directory and path calls so that paths can be handled in extended-length form.
 * Each native call receives a buffer from ToAbsolutePath, and a null buffer is taken as an invalid
 * argument. The buffer is released with delete before the call's result is checked, so it is freed
 * on both success and failure. Path results drop the \\?\ prefix before being returned, and most
 * Win32 failures surface as .NET exceptions that carry no error detail. CreateDirectory and the
 * recursive Directory.Delete are built on Exists, GetFullPath, GetFiles, GetDirectories and the
 * single-item calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public partial class LongPathUtils
    {
        /// <summary>
        /// The Win32 extended-length path prefix. Methods that return paths strip it, so callers
        /// get ordinary paths back.
        /// </summary>
        private const string LONG_PATH_PREFIX = @"\\?\";
        /// <summary>
        /// The leading double backslash of a UNC path; Combine uses it to restore a UNC prefix that
        /// is missing from the joined result.
        /// </summary>
        private const string UNC_PATH_PREFIX = @"\\";
        /// <summary>
        /// The value GetFileAttributesW returns on failure; both Exists methods map it to false.
        /// </summary>
        private const uint INVALID_FILE_ATTRIBUTES = 0xFFFFFFFF;
        /// <summary>
        /// CopyFileExW flag that makes the copy fail when the destination already exists. It is
        /// passed only when overwrite is false.
        /// </summary>
        private const uint COPY_FILE_FAIL_IF_EXISTS = 0x00000001;
        /// <summary>
        /// MoveFileExW flag that allows an existing destination to be replaced. It is passed only
        /// when overwrite is true.
        /// </summary>
        private const uint MOVE_FILE_REPLACE_EXISTING = 0x00000001;

        /// <summary>
        /// CreateFileW creation dispositions. Unknown (0) stays in place when a FileMode has no
        /// mapping in Create.
        /// </summary>
        private static class CreationDisposition
        {
            public const uint Unknown = 0;
            public const uint CREATE_NEW = 1;
            public const uint CREATE_ALWAYS = 2;
            public const uint OPEN_EXISTING = 3;
            public const uint OPEN_ALWAYS = 4;
            public const uint TRUNCATE_EXISTING = 5;
        }

        /// <summary>
        /// The read and write access rights passed to CreateFileW; ReadWrite combines both bits.
        /// </summary>
        private static class DesiredAccess
        {
            public const uint Unknown = 0;
            public const uint Read = 0x80000000;
            public const uint Write = 0x40000000;
        }

        /// <summary>
        /// Win32 attribute bits. SetAttributes translates only ReadOnly and Hidden into these, and
        /// Create always opens with NORMAL.
        /// </summary>
        private static class FileAttribute
        {
            public const uint READONLY = 0x00000001;
            public const uint HIDDEN = 0x00000002;
            public const uint NORMAL = 0x00000080;
        }

        /// <summary>
        /// Overload for callers that need only the buffer; it passes a null file-name ref. The
        /// returned buffer must be released with delete, and a null return means the conversion
        /// failed.
        /// </summary>
        private static unsafe char* ToAbsolutePath(bool isConvertUNC, string path)
        {
            string filename = null;
            return ToAbsolutePath(isConvertUNC, path, ref filename);
        }

        public class Path
        {
            /// <summary>
            /// Converts without UNC conversion, copies the native string into a managed one, frees
            /// the buffer, and then strips a leading \\?\, so \\?\C:\work\a.txt becomes
            /// C:\work\a.txt. A null or empty path throws ArgumentNullException, and a failed
            /// conversion throws ArgumentException.
            /// </summary>
            public static string GetFullPath(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    string filepath;
                    char* absolutePath = ToAbsolutePath(false, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    filepath = new string(absolutePath);
                    delete(absolutePath);
                    if (!string.IsNullOrEmpty(filepath) && filepath.StartsWith(LONG_PATH_PREFIX))
                    {
                        filepath = filepath.Substring(LONG_PATH_PREFIX.Length);
                    }
                    return filepath;
                }
            }

            public static string GetFileName(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentException();
                }
                unsafe
                {
                    // filename starts as "" so that the result is empty rather than null if the
                    // conversion does not set it. The path buffer is only freed here; its contents
                    // are not used.
                    string filename = null;
                    filename = "";
                    char* absolutePath = ToAbsolutePath(false, path, ref filename);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    delete(absolutePath);
                    return filename;
                }
            }

            public static string GetDirectoryName(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentException();
                }
                unsafe
                {
                    string directory;
                    string filename = null;
                    int pos;
                    filename = "";
                    char* absolutePath = ToAbsolutePath(false, path, ref filename);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    directory = new string(absolutePath);
                    delete(absolutePath);
                    if (!string.IsNullOrEmpty(directory) && directory.StartsWith(LONG_PATH_PREFIX))
                    {
                        directory = directory.Substring(LONG_PATH_PREFIX.Length);
                    }
                    // Cuts the absolute path at the last occurrence of the file name and trims
                    // trailing backslashes. For C:\work\a.txt with the name a.txt, pos is 8, which
                    // gives C:\work\ and then C:\work. If the name is not found, the whole
                    // absolute path is returned.
                    pos = directory.LastIndexOf(filename);
                    if (pos >= 0)
                    {
                        directory = directory.Substring(0, pos);
                        directory = directory.TrimEnd('\\');
                    }
                    return directory;
                }
            }

            public static string Combine(string path1, string path2)
            {
                if (String.IsNullOrEmpty(path1))
                {
                    throw new ArgumentNullException();
                }
                if (String.IsNullOrEmpty(path2))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    string joinedPath;
                    // Output buffer for PathCchCombineEx, whose second argument, 32768, is the
                    // buffer's capacity in characters. It is allocated before path1 is converted,
                    // so every exit below releases it.
                    char* joinedPath2 = (char*)allocate(65536);
                    char* absolutePath = ToAbsolutePath(false, path1);
                    if (absolutePath == null)
                    {
                        LongPathUtils.delete(joinedPath2);
                        throw new ArgumentException();
                    }
                    // path2 is marshalled to an unmanaged UTF-16 copy because the API takes a
                    // native pointer. It is freed with FreeHGlobal right after the call, before
                    // the result is checked.
                    IntPtr path2Ptr = Marshal.StringToHGlobalUni(path2);
                    int hResult = PathCchCombineEx(joinedPath2, 32768, absolutePath, (char*)path2Ptr.ToPointer(), 1);
                    LongPathUtils.delete(absolutePath);
                    Marshal.FreeHGlobal(path2Ptr);
                    // PathCchCombineEx returns an HRESULT. Any value other than S_OK (0) frees the
                    // output buffer and throws ArgumentException.
                    if (hResult != 0)
                    {
                        LongPathUtils.delete(joinedPath2);
                        throw new ArgumentException();
                    }
                    joinedPath = new string(joinedPath2);
                    LongPathUtils.delete(joinedPath2);
                    if (!string.IsNullOrEmpty(joinedPath) && joinedPath.StartsWith(LONG_PATH_PREFIX))
                    {
                        joinedPath = joinedPath.Substring(LONG_PATH_PREFIX.Length);
                    }
                    // If path1 began with \\ and the joined result does not, that prefix is put
                    // back; for example, a result of srv\share\f.txt from path1 \\srv\share
                    // becomes \\srv\share\f.txt.
                    if (!string.IsNullOrEmpty(joinedPath) &&
                        path1.StartsWith(UNC_PATH_PREFIX) &&
                        !joinedPath.StartsWith(UNC_PATH_PREFIX))
                    {
                        joinedPath = UNC_PATH_PREFIX + joinedPath;
                    }
                    return joinedPath;
                }
            }
        }

        public partial class File
        {
            private static class ShareMode
            {
                public const uint Unknown = 0;
                public const uint Read = 0x00000001;
                public const uint Write = 0x00000002;
                public const uint Delete = 0x00000004;
            }

            /// <summary>
            /// Uses UNC conversion. Any GetFileAttributesW failure, including access denied, reads
            /// as false. Otherwise bit 4 (0x10), the Win32 directory attribute, must be clear, so a
            /// directory path yields false.
            /// </summary>
            public static bool Exists(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    uint attributes;
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    attributes = GetFileAttributesW(absolutePath);
                    LongPathUtils.delete(absolutePath);
                    if (attributes == INVALID_FILE_ATTRIBUTES)
                    {
                        return false;
                    }
                    return ((attributes >> 4) & 1) == 0;
                }
            }

            public static void Delete(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    int result;
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    // DeleteFileW returns zero on failure, which becomes an IOException carrying
                    // no Win32 error code.
                    result = DeleteFileW(absolutePath);
                    LongPathUtils.delete(absolutePath);
                    if (0 == result)
                    {
                        throw new IOException();
                    }
                }
            }

            public static void Copy(string sourceFileName, string destFileName, bool overwrite)
            {
                if (String.IsNullOrEmpty(sourceFileName))
                {
                    throw new ArgumentNullException();
                }
                if (String.IsNullOrEmpty(destFileName))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    int result;
                    uint copyFlags;
                    char* sourceAbsolutePath = ToAbsolutePath(true, sourceFileName);
                    if (sourceAbsolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    // If the destination fails to convert, the source buffer that was already
                    // converted is freed before the exception is thrown.
                    char* destAbsolutePath = ToAbsolutePath(true, destFileName);
                    if (destAbsolutePath == null)
                    {
                        LongPathUtils.delete(sourceAbsolutePath);
                        throw new ArgumentException();
                    }

                    // With zero flags, CopyFileExW overwrites an existing destination. With no
                    // progress routine, no data and no cancel flag, the call runs to completion.
                    copyFlags = 0;
                    if (!overwrite)
                    {
                        copyFlags = COPY_FILE_FAIL_IF_EXISTS;
                    }

                    result = CopyFileExW(sourceAbsolutePath, destAbsolutePath, 0, 0, 0, copyFlags);

                    LongPathUtils.delete(sourceAbsolutePath);
                    LongPathUtils.delete(destAbsolutePath);
                    if (0 == result)
                    {
                        throw new IOException();
                    }
                }
            }

            public static void Copy(string sourceFileName, string destFileName)
            {
                // The two-argument form always overwrites an existing destination.
                LongPathUtils.File.Copy(sourceFileName, destFileName, true);
            }

            public static void Move(string sourceFileName, string destFileName, bool overwrite)
            {
                if (String.IsNullOrEmpty(sourceFileName))
                {
                    throw new ArgumentNullException();
                }
                if (String.IsNullOrEmpty(destFileName))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    int result;
                    uint moveFlags;
                    char* sourceAbsolutePath = ToAbsolutePath(true, sourceFileName);
                    if (sourceAbsolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    char* destAbsolutePath = ToAbsolutePath(true, destFileName);
                    if (destAbsolutePath == null)
                    {
                        LongPathUtils.delete(sourceAbsolutePath);
                        throw new ArgumentException();
                    }

                    // Unlike Copy, the flag here is set when overwrite is true. Without it,
                    // MoveFileExW fails if the destination already exists.
                    moveFlags = 0;
                    if (overwrite)
                    {
                        moveFlags = MOVE_FILE_REPLACE_EXISTING;
                    }

                    result = MoveFileExW(sourceAbsolutePath, destAbsolutePath, moveFlags);

                    LongPathUtils.delete(sourceAbsolutePath);
                    LongPathUtils.delete(destAbsolutePath);
                    if (0 == result)
                    {
                        throw new IOException();
                    }
                }
            }

            public static void Move(string sourceFileName, string destFileName)
            {
                // The two-argument form replaces an existing destination.
                LongPathUtils.File.Move(sourceFileName, destFileName, true);
            }

            /// <summary>
            /// Maps the .NET enums to CreateFileW values by exact match. Append gets the same
            /// disposition as Open, and no seek to the end is done here. Any FileShare value not
            /// listed, such as None or a combination that includes Delete, leaves share mode 0,
            /// which shares nothing.
            /// </summary>
            public static Microsoft.Win32.SafeHandles.SafeFileHandle Create(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
            {
                uint creationDispotion = CreationDisposition.Unknown;
                switch (fileMode)
                {
                    case FileMode.CreateNew:
                        creationDispotion = CreationDisposition.CREATE_NEW;
                        break;
                    case FileMode.Create:
                        creationDispotion = CreationDisposition.CREATE_ALWAYS;
                        break;
                    case FileMode.Open:
                        creationDispotion = CreationDisposition.OPEN_EXISTING;
                        break;
                    case FileMode.OpenOrCreate:
                        creationDispotion = CreationDisposition.OPEN_ALWAYS;
                        break;
                    case FileMode.Truncate:
                        creationDispotion = CreationDisposition.TRUNCATE_EXISTING;
                        break;
                    case FileMode.Append:
                        creationDispotion = CreationDisposition.OPEN_EXISTING;
                        break;
                }
                uint desiredAccess = DesiredAccess.Unknown;
                switch (fileAccess)
                {
                    case FileAccess.Read:
                        desiredAccess = DesiredAccess.Read;
                        break;
                    case FileAccess.Write:
                        desiredAccess = DesiredAccess.Write;
                        break;
                    case FileAccess.ReadWrite:
                        desiredAccess = DesiredAccess.Read | DesiredAccess.Write;
                        break;
                }
                uint shareMode = File.ShareMode.Unknown;
                switch (fileShare)
                {
                    case FileShare.Read:
                        shareMode = File.ShareMode.Read;
                        break;
                    case FileShare.Write:
                        shareMode = File.ShareMode.Write;
                        break;
                    case FileShare.ReadWrite:
                        shareMode = File.ShareMode.Read | File.ShareMode.Write;
                        break;
                    case FileShare.Delete:
                        shareMode = File.ShareMode.Delete;
                        break;
                }
                unsafe
                {
                    // A failed conversion returns null instead of throwing. The CreateFileW result
                    // is wrapped without a check, so a failed open reaches the caller as a handle
                    // whose IsInvalid is true. The SafeFileHandle owns the handle and closes it
                    // when disposed.
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        return null;
                    }
                    void* handle = CreateFileW(absolutePath, desiredAccess, shareMode, 0, creationDispotion, FileAttribute.NORMAL, 0);
                    LongPathUtils.delete(absolutePath);
                    return new Microsoft.Win32.SafeHandles.SafeFileHandle(new IntPtr(handle), true);
                }
            }

            public static Microsoft.Win32.SafeHandles.SafeFileHandle Create(string path, FileMode fileMode, FileAccess fileAccess)
            {
                // Defaults to sharing for reading only.
                return LongPathUtils.File.Create(path, fileMode, fileAccess, FileShare.Read);
            }

            public static void SetAttributes(string path, FileAttributes fileAttributes)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                uint attribute;
                unsafe
                {
                    int result;
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    // Only ReadOnly and Hidden are carried over; every other FileAttributes flag
                    // is dropped. Because SetFileAttributesW replaces the whole attribute set, the
                    // call can clear bits such as Archive that were set before. Any failure
                    // becomes UnauthorizedAccessException, whatever the cause.
                    attribute = 0;
                    if ((fileAttributes & FileAttributes.ReadOnly) != 0)
                        attribute = FileAttribute.READONLY;
                    if ((fileAttributes & FileAttributes.Hidden) != 0)
                        attribute |= FileAttribute.HIDDEN;
                    result = SetFileAttributesW(absolutePath, attribute);
                    LongPathUtils.delete(absolutePath);
                    if (0 == result)
                    {
                        throw new UnauthorizedAccessException();
                    }
                }
            }

            public static void AddAttributes(string path, FileAttributes fileAttributes)
            {
                // Reads the current attributes, ORs in the new ones and writes the result back.
                // Since SetAttributes keeps only ReadOnly and Hidden, adding any other flag has no
                // effect.
                FileAttributes fa = LongPathUtils.File.GetAttributes(path) | fileAttributes;
                LongPathUtils.File.SetAttributes(path, fa);
            }

            public static void RemoveAttributes(string path, FileAttributes fileAttributes)
            {
                // Clears the given flags from the current set; for example, ReadOnly|Hidden with
                // ReadOnly removed leaves Hidden, which SetAttributes writes alone.
                FileAttributes fa = LongPathUtils.File.GetAttributes(path) & ~fileAttributes;
                LongPathUtils.File.SetAttributes(path, fa);
            }
        }

        public partial class Directory
        {
            public static string[] GetFiles(string path, string searchPattern)
            {
                // A non-recursive listing. The third argument of the shared GetFiles routine
                // selects files (false) or directories (true), as GetDirectories below shows.
                return LongPathUtils.Directory.GetFiles(path, searchPattern, false);
            }

            public static string[] GetFiles(string path)
            {
                return LongPathUtils.Directory.GetFiles(path, "*");
            }

            public static string[] GetDirectories(string path, string searchPattern)
            {
                return LongPathUtils.Directory.GetFiles(path, searchPattern, true);
            }

            public static string[] GetDirectories(string path)
            {
                return LongPathUtils.Directory.GetDirectories(path, "*");
            }

            private static void CreateDirectoryCore(string path)
            {
                unsafe
                {
                    // Creates a single directory level, so the parent must already exist;
                    // CreateDirectory ensures this by creating ancestors first. Any failure is
                    // reported as UnauthorizedAccessException.
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    int result = CreateDirectoryW(absolutePath, 0);
                    LongPathUtils.delete(absolutePath);
                    if (0 == result)
                    {
                        throw new UnauthorizedAccessException();
                    }
                }
            }

            public static void CreateDirectory(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                int pos;
                string parentPath;
                string fullpath = LongPathUtils.Path.GetFullPath(path);
                // Nothing happens if the full path already exists as a directory.
                if (!LongPathUtils.Directory.Exists(fullpath))
                {
                    List<string> stack = new List<string>();
                    if (!string.IsNullOrEmpty(fullpath))
                    {
                        parentPath = fullpath.TrimEnd('\\');
                        if (!string.IsNullOrEmpty(parentPath))
                        {
                            if (!LongPathUtils.Directory.Exists(parentPath))
                            {
                                // Walks upward by cutting off the last backslash segment,
                                // inserting each missing level at the front, until it reaches an
                                // existing ancestor or no backslash is left. For C:\a\b\c where
                                // only C:\a exists, the list becomes C:\a\b, then C:\a\b\c, so
                                // parents are created before their children.
                                do
                                {
                                    stack.Insert(0, parentPath);
                                    pos = parentPath.LastIndexOf('\\');
                                    if (pos < 0)
                                    {
                                        break;
                                    }
                                    parentPath = parentPath.Substring(0, pos);
                                } while (!LongPathUtils.Directory.Exists(parentPath));
                            }
                            foreach (string item in stack)
                            {
                                CreateDirectoryCore(item);
                            }
                        }
                    }
                }
            }

            public static bool Exists(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    uint attributes;
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    attributes = GetFileAttributesW(absolutePath);
                    LongPathUtils.delete(absolutePath);
                    if (attributes == INVALID_FILE_ATTRIBUTES)
                    {
                        return false;
                    }
                    // True only when the directory attribute bit is set, so a file path returns
                    // false; this is the mirror of File.Exists.
                    return ((attributes >> 4) & 1) != 0;
                }
            }

            public static void Delete(string path, bool recursive)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                if (!LongPathUtils.Directory.Exists(path))
                {
                    throw new DirectoryNotFoundException();
                }
                // Works depth-first: subdirectories are emptied and removed through this same
                // method, then files are deleted, so the final non-recursive Delete finds an empty
                // directory. If a failure occurs partway, the items already deleted stay deleted.
                if (recursive)
                {
                    string[] directories = LongPathUtils.Directory.GetDirectories(path);
                    for (int i = 0; i < directories.Length; ++i)
                    {
                        LongPathUtils.Directory.Delete(directories[i], recursive);
                    }
                    string[] files = LongPathUtils.Directory.GetFiles(path);
                    for (int i = 0; i < files.Length; ++i)
                    {
                        LongPathUtils.File.Delete(files[i]);
                    }
                }
                // Without recursive, a non-empty directory makes RemoveDirectoryW fail, which
                // surfaces as UnauthorizedAccessException.
                LongPathUtils.Directory.Delete(path);
            }

            public static void Delete(string path)
            {
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException();
                }
                unsafe
                {
                    int result;
                    char* absolutePath = ToAbsolutePath(true, path);
                    if (absolutePath == null)
                    {
                        throw new ArgumentException();
                    }
                    // RemoveDirectoryW returns zero on failure, and that is reported as
                    // UnauthorizedAccessException whatever the cause.
                    result = RemoveDirectoryW(absolutePath);
                    LongPathUtils.delete(absolutePath);
                    if (0 == result)
                    {
                        throw new UnauthorizedAccessException();
                    }
                }
            }
        }

    }
}
