/*
 * Wraps an ICloudStorageClient, passing storage operations through to it and adding backslash path
 * lookup built on its listing calls. When the wrapped client reports no path support, each file or
 * directory returned through this wrapper is recorded in case-insensitive path-to-id maps. A path
 * lookup then first fetches the cached id and accepts the result only if it still reports that
 * path. On a cache miss, or when no maps exist, directory paths are resolved by listing
 * subdirectories level by level from the root, and file or entry paths by resolving the parent and
 * listing its contents. Dispose passes through to the wrapped client.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage {
    public sealed class CompatibleCloudStorageClient : ICloudStorageClient, IDisposable {
        public ICloudStorageClient UnderlyingClient { get; }
        /// <summary>
        /// True when the wrapped client lacks path lookup; when false both dictionaries stay null,
        /// so every use of them sits behind a check of this flag.
        /// </summary>
        private bool CompatibleFindPath { get; }
        private ConcurrentDictionary<string, string> DirectoryIdentifiers { get; }
        private ConcurrentDictionary<string, string> FileIdentifiers { get; }

        public string CloudStorageKey {
            get {
                return UnderlyingClient.CloudStorageKey;
            }
        }

        public bool SupportsLock {
            get {
                return UnderlyingClient.SupportsLock;
            }
        }

        /// <summary>
        /// True regardless of the wrapped client because the wrapper resolves paths itself.
        /// </summary>
        public bool SupportsFindPath {
            get {
                return true;
            }
        }

        public bool SupportsFindSharedLink {
            get {
                return UnderlyingClient.SupportsFindSharedLink;
            }
        }

        public CompatibleCloudStorageClient(ICloudStorageClient client) {
            UnderlyingClient = client ?? throw new ArgumentNullException(nameof(client));

            CompatibleFindPath = !client.SupportsFindPath;
            DirectoryIdentifiers = CompatibleFindPath ? new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase) : null;
            FileIdentifiers = CompatibleFindPath ? new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase) : null;
        }

        /// <summary>
        /// Lookup order is cached directory, cached file, then a tree walk. "\A\b.txt" splits at
        /// its last backslash into parent "\A\" and name "b.txt"; "\A\" gives an empty name and
        /// returns the parent directory itself, and "\" returns the root.
        /// </summary>
        public async Task<IEntry> FindEntryAsync(string path, CancellationToken cancellationToken) {
            var dir = await GetDirectoryFromPathAsync(path, cancellationToken).ConfigureAwait(false);
            if (dir != null) {
                return dir;
            }

            var file = await GetFileFromPathAsync(path, cancellationToken).ConfigureAwait(false);
            if (file != null) {
                return file;
            }

            // Unlike FindDirectoryAsync and FindFileAsync, an unrooted path yields null here
            // instead of throwing.
            if (!path.StartsWith("\\")) {
                return null;
            }

            var i = path.LastIndexOf('\\');
            var parentPath = path.Substring(0, i + 1);
            var name = path.Substring(i + 1);

            var parent = await FindDirectoryAsync(parentPath, cancellationToken).ConfigureAwait(false);
            if (parent == null) {
                return null;
            }
            if (string.IsNullOrEmpty(name)) {
                return parent;
            }

            return await FindEntryAsync(name, parent, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists every entry of the parent, which also records all siblings in the caches, and
        /// returns the first case-insensitive name match or null.
        /// </summary>
        public async Task<IEntry> FindEntryAsync(string name, IDirectory parent, CancellationToken cancellationToken) {
            var dirs = await GetEntriesAsync(parent, cancellationToken).ConfigureAwait(false);
            return dirs.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Shared-link lookups forward to the wrapped client and record the result so later path
        /// lookups can hit the cache.
        /// </summary>
        public async Task<IEntry> FindEntryAsync(Uri sharedLink, CancellationToken cancellationToken) {
            var entry = await UnderlyingClient.FindEntryAsync(sharedLink, cancellationToken).ConfigureAwait(false);
            Update(entry);
            return entry;
        }

        public async Task<IEntry> FindEntryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) {
            var entry = await UnderlyingClient.FindEntryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false);
            Update(entry);
            return entry;
        }

        public async Task<IDirectory> GetRootDirectoryAsync(CancellationToken cancellationToken) {
            var root = await UnderlyingClient.GetRootDirectoryAsync(cancellationToken).ConfigureAwait(false);
            Update(root);
            return root;
        }

        public async Task<IDirectory> GetDirectoryAsync(string id, CancellationToken cancellationToken) {
            var dir = await UnderlyingClient.GetDirectoryAsync(id, cancellationToken).ConfigureAwait(false);
            Update(dir);
            return dir;
        }

        public async Task<IDirectory> FindDirectoryAsync(string path, CancellationToken cancellationToken) {
            var dir = await GetDirectoryFromPathAsync(path, cancellationToken).ConfigureAwait(false);
            if (dir != null) {
                return dir;
            }

            // Once the cache has missed, a path must start with a backslash or ArgumentException
            // is thrown.
            if (!path.StartsWith("\\")) {
                throw new ArgumentException(null, nameof(path));
            }

            var currentDir = await GetRootDirectoryAsync(cancellationToken).ConfigureAwait(false);
            if (path == "\\") {
                return currentDir;
            }

            // Strips the leading and any trailing backslash before splitting: "\A\B\" and "\A\B"
            // both become segments "A" and "B".
            var splitted = path.EndsWith("\\") ?
                path.Substring(1, path.Length - 2).Split('\\') :
                path.Substring(1, path.Length - 1).Split('\\');

            // Each level lists subdirectories through GetDirectoriesAsync, so the walk fills the
            // directory cache as it goes; a missing segment sets currentDir to null, which is
            // returned at the next iteration or as the final result.
            foreach (var directoryName in splitted) {
                if (currentDir == null) {
                    return null;
                }

                var children = await GetDirectoriesAsync(currentDir, cancellationToken).ConfigureAwait(false);
                currentDir = children.FirstOrDefault(c => string.Equals(c.Name, directoryName, StringComparison.OrdinalIgnoreCase));
            }

            return currentDir;
        }

        /// <summary>
        /// First case-insensitive match among the parent's subdirectories, or null.
        /// </summary>
        public async Task<IDirectory> FindDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken) {
            var dirs = await GetDirectoriesAsync(parent, cancellationToken).ConfigureAwait(false);
            return dirs.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public async Task<IDirectory> FindDirectoryAsync(Uri sharedLink, CancellationToken cancellationToken) {
            var dir = await UnderlyingClient.FindDirectoryAsync(sharedLink, cancellationToken).ConfigureAwait(false);
            Update(dir);
            return dir;
        }

        public async Task<IDirectory> FindDirectoryAsync(Uri sharedLink, string password, CancellationToken cancellationToken) {
            var dir = await UnderlyingClient.FindDirectoryAsync(sharedLink, password, cancellationToken).ConfigureAwait(false);
            Update(dir);
            return dir;
        }

        public async Task<IDirectory> CreateDirectoryAsync(string name, IDirectory parent, CancellationToken cancellationToken) {
            var dir = await UnderlyingClient.CreateDirectoryAsync(name, parent, cancellationToken).ConfigureAwait(false);
            Update(dir);
            return dir;
        }

        /// <summary>
        /// Deletion forwards without clearing the caches; the old id stays, and the
        /// Get*FromPathAsync helpers ignore it when the refetched entry is null or reports a
        /// different path.
        /// </summary>
        public Task DeleteDirectoryAsync(IDirectory directory, CancellationToken cancellationToken) {
            return UnderlyingClient.DeleteDirectoryAsync(directory, cancellationToken);
        }

        public async Task<IDirectory> GetParentDirectory(IEntry entry, CancellationToken cancellationToken) {
            var dir = await UnderlyingClient.GetParentDirectory(entry, cancellationToken).ConfigureAwait(false);
            Update(dir);
            return dir;
        }

        /// <summary>
        /// Records each returned entry, files and directories in their own maps, and hands the
        /// array back unchanged.
        /// </summary>
        public async Task<IEntry[]> GetEntriesAsync(IDirectory directory, CancellationToken cancellationToken) {
            var entries = await UnderlyingClient.GetEntriesAsync(directory, cancellationToken).ConfigureAwait(false);
            foreach (var entry in entries) {
                Update(entry);
            }
            return entries;
        }

        public async Task<IDirectory[]> GetDirectoriesAsync(IDirectory directory, CancellationToken cancellationToken) {
            var dirs = await UnderlyingClient.GetDirectoriesAsync(directory, cancellationToken).ConfigureAwait(false);
            foreach (var dir in dirs) {
                Update(dir);
            }
            return dirs;
        }

        public async Task<IFile[]> GetFilesAsync(IDirectory directory, CancellationToken cancellationToken) {
            var files = await UnderlyingClient.GetFilesAsync(directory, cancellationToken).ConfigureAwait(false);
            foreach (var file in files) {
                Update(file);
            }
            return files;
        }

        public async Task<IFile> GetFileAsync(string id, CancellationToken cancellationToken) {
            var file = await UnderlyingClient.GetFileAsync(id, cancellationToken).ConfigureAwait(false);
            Update(file);
            return file;
        }

        public async Task<IFile> FindFileAsync(string path, CancellationToken cancellationToken) {
            var file = await GetFileFromPathAsync(path, cancellationToken).ConfigureAwait(false);
            if (file != null) {
                return file;
            }

            // Rejects paths that are unrooted or end in a backslash; "\Docs\a.txt" resolves parent
            // "\Docs\" and then looks for "a.txt" among its files.
            if (!path.StartsWith("\\") || path.EndsWith("\\")) {
                throw new ArgumentException(null, nameof(path));
            }

            var i = path.LastIndexOf('\\');
            var parentPath = path.Substring(0, i + 1);
            var name = path.Substring(i + 1);

            var parent = await FindDirectoryAsync(parentPath, cancellationToken).ConfigureAwait(false);
            if (parent == null) {
                return null;
            }

            return await FindFileAsync(name, parent, cancellationToken).ConfigureAwait(false);
        }

        public async Task<IFile> FindFileAsync(string name, IDirectory parent, CancellationToken cancellationToken) {
            var files = await GetFilesAsync(parent, cancellationToken).ConfigureAwait(false);
            return files.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public async Task<IFile> FindFileAsync(Uri sharedLink, CancellationToken cancellationToken) {
            var file = await UnderlyingClient.FindFileAsync(sharedLink, cancellationToken).ConfigureAwait(false);
            Update(file);
            return file;
        }

        public async Task<IFile> FindFileAsync(Uri sharedLink, string password, CancellationToken cancellationToken) {
            var file = await UnderlyingClient.FindFileAsync(sharedLink, password, cancellationToken).ConfigureAwait(false);
            Update(file);
            return file;
        }

        public Task DeleteFileAsync(IFile file, CancellationToken cancellationToken) {
            return UnderlyingClient.DeleteFileAsync(file, cancellationToken);
        }

        public Task DownloadFileAsync(IFile file, string path, CancellationToken cancellationToken) {
            return UnderlyingClient.DownloadFileAsync(file, path, cancellationToken);
        }

        public Task DownloadFileAsync(IFile file, string path, IHttpProgress progress, CancellationToken cancellationToken) {
            return UnderlyingClient.DownloadFileAsync(file, path, progress, cancellationToken);
        }

        /// <summary>
        /// Uploaded files are recorded so a following FindFileAsync by path can hit the cache
        /// without a walk.
        /// </summary>
        public async Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, CancellationToken cancellationToken) {
            var file = await UnderlyingClient.UploadFileAsync(path, name, parent, cancellationToken).ConfigureAwait(false);
            Update(file);
            return file;
        }

        public async Task<IFile> UploadFileAsync(string path, string name, IDirectory parent, IHttpProgress progress, CancellationToken cancellationToken) {
            var file = await UnderlyingClient.UploadFileAsync(path, name, parent, progress, cancellationToken).ConfigureAwait(false);
            Update(file);
            return file;
        }

        public async Task<IFile> UploadFileAsync(string path, IFile file, CancellationToken cancellationToken) {
            var f = await UnderlyingClient.UploadFileAsync(path, file, cancellationToken).ConfigureAwait(false);
            Update(f);
            return f;
        }

        public async Task<IFile> UploadFileAsync(string path, IFile file, IHttpProgress progress, CancellationToken cancellationToken) {
            var f = await UnderlyingClient.UploadFileAsync(path, file, progress, cancellationToken).ConfigureAwait(false);
            Update(f);
            return f;
        }

        /// <summary>
        /// Lock and unlock forward directly, and SupportsLock reflects the wrapped client.
        /// </summary>
        public Task LockFileAsync(IFile file, CancellationToken cancellationToken) {
            return UnderlyingClient.LockFileAsync(file, cancellationToken);
        }

        public Task UnlockFileAsync(IFile file, CancellationToken cancellationToken) {
            return UnderlyingClient.UnlockFileAsync(file, cancellationToken);
        }

        /// <summary>
        /// A later entry overwrites an earlier one for the same path, compared case-insensitively,
        /// and an entry that is neither IFile nor IDirectory is ignored. Cache hits depend on the
        /// Path reported by the wrapped client matching the backslash form that callers pass in.
        /// </summary>
        private void Update(IEntry entry) {
            if (!CompatibleFindPath) {
                return;
            }

            if (entry == null) {
                return;
            }

            if (entry is IFile file) {
                FileIdentifiers[file.Path] = file.Id;
                return;
            }

            if (entry is IDirectory dir) {
                DirectoryIdentifiers[dir.Path] = dir.Id;
                return;
            }
        }

        /// <summary>
        /// Calls the wrapped client's GetDirectoryAsync directly, not this class's, so the probe
        /// does not rewrite the map it just read; the path comparison rejects an id whose directory
        /// now reports a different path.
        /// </summary>
        private async Task<IDirectory> GetDirectoryFromPathAsync(string path, CancellationToken cancellationToken) {
            if (!CompatibleFindPath) {
                return null;
            }

            if (DirectoryIdentifiers.TryGetValue(path, out var id)) {
                var dir = await UnderlyingClient.GetDirectoryAsync(id, cancellationToken).ConfigureAwait(false);
                if (dir != null && string.Equals(dir.Path, path, StringComparison.OrdinalIgnoreCase)) {
                    return dir;
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors the directory probe, using the file map and GetFileAsync.
        /// </summary>
        private async Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken) {
            if (!CompatibleFindPath) {
                return null;
            }

            if (FileIdentifiers.TryGetValue(path, out var id)) {
                var file = await UnderlyingClient.GetFileAsync(id, cancellationToken).ConfigureAwait(false);
                if (file != null && string.Equals(file.Path, path, StringComparison.OrdinalIgnoreCase)) {
                    return file;
                }
            }

            return null;
        }

        /// <summary>
        /// Disposing the wrapper also disposes the wrapped client when it implements IDisposable,
        /// so that client should not be used afterward.
        /// </summary>
        public void Dispose() {
            (UnderlyingClient as IDisposable)?.Dispose();
        }
    }
}
