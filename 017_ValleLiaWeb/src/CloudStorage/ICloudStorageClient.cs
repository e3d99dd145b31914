/*
 * Common contract for one storage backend. Entries, directories and files can each be looked up by
 * path, by name under a parent directory, or by shared link with an optional password. Listing,
 * creating, deleting, downloading, uploading and locking all work on the IEntry, IDirectory and
 * IFile objects these lookups return. The three Supports flags are named for the path, shared-link
 * and lock members, so a caller can check them before using those members.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage
{
    public interface ICloudStorageClient
    {
        /// <summary>
        /// Key that identifies which storage this client talks to.
        /// </summary>
        string CloudStorageKey { get; }
        bool SupportsLock { get; }
        bool SupportsFindPath { get; }
        bool SupportsFindSharedLink { get; }

        /// <summary>
        /// The four overloads share one result type and differ only in how the entry is located.
        /// </summary>
        Task<IEntry> FindEntryAsync(string path, CancellationToken cancellationToken);
        Task<IEntry> FindEntryAsync(string name, IDirectory parent, CancellationToken cancellationToken);
        Task<IEntry> FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken);
        Task<IEntry> FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken);

        Task<IDirectory> GetRootDirectoryAsync(CancellationToken cancellationToken);
        Task<IDirectory> GetDirectoryAsync(string id, CancellationToken cancellationToken);
        Task<IDirectory> FindDirectoryAsync(string path, CancellationToken cancellationToken);
        Task<IDirectory> FindDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken);
        Task<IDirectory> FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken);
        Task<IDirectory> FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken);
        Task<IDirectory> CreateDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken);
        Task DeleteDirectoryAsync(IDirectory directory, CancellationToken cancellationToken);
        /// <summary>
        /// Returns a Task despite lacking the Async suffix, so it must be awaited like the rest.
        /// </summary>
        Task<IDirectory> GetParentDirectory(IEntry entry, CancellationToken cancellationToken);

        /// <summary>
        /// GetEntriesAsync returns a directory's mixed contents. GetDirectoriesAsync and
        /// GetFilesAsync return the same listing narrowed to one kind.
        /// </summary>
        Task<IEntry[]> GetEntriesAsync(IDirectory directory, CancellationToken cancellationToken);
        Task<IDirectory[]> GetDirectoriesAsync(IDirectory directory, CancellationToken cancellationToken);

        Task<IFile[]> GetFilesAsync(IDirectory directory, CancellationToken cancellationToken);
        Task<IFile> GetFileAsync(string id, CancellationToken cancellationToken);
        Task<IFile> FindFileAsync(string path, CancellationToken cancellationToken);
        Task<IFile> FindFileAsync(string name, IDirectory parent, CancellationToken cancellationToken);
        Task<IFile> FindFileAsync(Uri sharedLink, CancellationToken cancellationToken);
        Task<IFile> FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken);
        Task DeleteFileAsync(IFile file, CancellationToken cancellationToken);
        /// <summary>
        /// Writes the remote file to a local path. The overload taking IHttpProgress reports
        /// through Report(current, max).
        /// </summary>
        Task DownloadFileAsync(IFile file, string path, CancellationToken cancellationToken);
        Task DownloadFileAsync(IFile file, string path, IHttpProgress progress, CancellationToken cancellationToken);
        /// <summary>
        /// Creates a file named name under parent from the local file at path, and returns the
        /// resulting IFile.
        /// </summary>
        Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, CancellationToken cancellationToken);
        Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, IHttpProgress progress, CancellationToken cancellationToken);
        /// <summary>
        /// Uploads the local file at path against an existing IFile instead of a name and parent.
        /// </summary>
        Task<IFile> UploadFileAsync(string path, IFile file, CancellationToken cancellationToken);
        Task<IFile> UploadFileAsync(string path, IFile file, IHttpProgress progress, CancellationToken cancellationToken);
        /// <summary>
        /// Lock and unlock take the same IFile that lookups return.
        /// </summary>
        Task LockFileAsync(IFile file, CancellationToken cancellationToken);
        Task UnlockFileAsync(IFile file, CancellationToken cancellationToken);
    }
}
