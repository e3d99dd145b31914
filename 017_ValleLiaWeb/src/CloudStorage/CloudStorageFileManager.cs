/*
 * Wraps per-service cloud storage clients in blocking download, upload, lock, unlock and metadata
 * calls, and keeps local copies of transferred files under GUID names in a cache directory. Each
 * public call starts its async core as a task and hands it to the subclass hooks, which can cancel
 * it or ask for a retry. The cache index lives in Cache.json. With GlobalCache, other instances
 * share it through a named lock and a version counter in a named memory-mapped file, and they
 * reload it after another instance saves. Remote locks are recorded in a per-instance Lock.json.
 * Metadata is cached only between BeginBatchAccess and EndBatchAccess.
 */
using ValleLia.Math;
using ValleLia.Web.Synchronization;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage;

/// <summary>
/// Subclasses supply a client for each service key and the action hooks. This class supplies the
/// retry loop, the on-disk cache index, the lock records and the path-to-id maps.
/// </summary>
public abstract class CloudStorageFileManager
    : IDisposable
{
    #region Definition

    /// <summary>
    /// Ten seconds, in milliseconds. It bounds the synchronous waits on the cache lock in
    /// GetCacheFile and CollectGarbage; when the wait times out, GetCacheFile returns null.
    /// </summary>
    private const int SyncLockWaitTimeout = 10 * 1000;

    // Shard memory

    private const long ShardMemorySize = 1 * sizeof(long);

    /// <summary>
    /// Byte offset of the cache version counter inside the shared map. It is the only slot, so the
    /// map holds a single long of eight bytes.
    /// </summary>
    private const long FileCachesVersionShardMemoryOffset = 0 * sizeof(long);

    /// <summary>
    /// Opened only with GlobalCache. Managers given the same global name open the same memory.
    /// Without the option it stays null and versions are tracked only in this object.
    /// </summary>
    private readonly MemoryMappedFile shardMemory;

    /// <summary>
    /// Reads and writes the shared version counter; it is null exactly when shardMemory is null.
    /// </summary>
    private readonly MemoryMappedViewAccessor shardMemoryAccessor;

    // File caches

    private readonly IAsyncLockContext fileCachesAsyncLockContext;

    /// <summary>
    /// Cache index of CacheEntry items, searchable by service//id and by service//path. Read and
    /// changed only while fileCachesAsyncLockContext is held.
    /// </summary>
    private readonly FileCaches fileCaches;

    /// <summary>
    /// Version of the index this instance last loaded or saved. It starts at -1 so that the first
    /// LoadFileCachesIfNeeded reads Cache.json, because the counter it compares against is zero or
    /// more.
    /// </summary>
    private long fileCachesVersion;

    // File locks

    private readonly IAsyncLockContext fileLocksAsyncLockContext;

    /// <summary>
    /// Locks this instance has taken, keyed service//id and mirrored in Lock.json. Guarded by
    /// fileLocksAsyncLockContext.
    /// </summary>
    private readonly IDictionary<string, LockEntry> fileLocks;

    /// <summary>
    /// Compared in LoadFileLocksIfNeeded and advanced by SaveFileLocks.
    /// </summary>
    private long fileLocksVersion;

    // Metadata caches

    private readonly IAsyncLockContext metadataAsyncLockContext;

    /// <summary>
    /// Depth of nested BeginBatchAccess calls. The two metadata caches are read and written only
    /// while this depth is one or more.
    /// </summary>
    private int metadataCacheCount;

    /// <summary>
    /// Resolved file metadata keyed service//id. A path that was searched and not found is stored
    /// under service//&lt;?path&gt; with a null value, so a later lookup can return null without a
    /// remote call.
    /// </summary>
    private readonly IDictionary<string, IFile> fileMetadataCaches;

    /// <summary>
    /// Same layout as the file metadata cache, for directories.
    /// </summary>
    private readonly IDictionary<string, IDirectory> directoryMetadataCaches;

    /// <summary>
    /// Maps service//path to a file id for the whole life of the object, not just during batches.
    /// It lets path lookups fetch by id instead of searching.
    /// </summary>
    private readonly IDictionary<string, string> fileIdentifiers;

    /// <summary>
    /// Same mapping as fileIdentifiers, for directory paths.
    /// </summary>
    private readonly IDictionary<string, string> directoryIdentifiers;

    //

    private bool closed;

    #endregion

    #region Property

    public string GlobalName { get; }

    public string LocalName { get; }

    public CloudStorageFileManagerOptions Options { get; }

    protected string GlobalCacheDirectoryPath { get; }

    protected string LocalCacheDirectoryPath { get; }

    protected string CacheDirectoryPath { get; }

    /// <summary>
    /// Cache.json sits in the cache directory, either Global or the local-name folder.
    /// </summary>
    protected string CacheEntriesFilePath { get; }

    /// <summary>
    /// Lock.json sits in the local-name folder in both modes.
    /// </summary>
    protected string LockEntriesFilePath { get; }

    #endregion

    #region Method

    /// <summary>
    /// Builds every lock, map and path but reads no files; Cache.json and Lock.json are read on
    /// first use. For example, a root r with local name A and GlobalCache gives r/Global/Cache.json
    /// for the index and r/A/Lock.json for the locks.
    /// </summary>
    protected CloudStorageFileManager(string path, string globalName, string localName, CloudStorageFileManagerOptions options)
    {
        var globalCache = options.HasFlag(CloudStorageFileManagerOptions.GlobalCache);

        // The map name adds a fixed suffix to the global name, so only managers with equal global
        // names share the counter.
        shardMemory = globalCache ? MemoryMappedFile.CreateOrOpen($"{globalName}/CloudStorageFileManager/ShardMemory", ShardMemorySize, MemoryMappedFileAccess.ReadWrite) : null;
        shardMemoryAccessor = shardMemory?.CreateViewAccessor();

        // With GlobalCache the cache lock is named after the global name, so instances sharing the
        // Global directory exclude each other. Otherwise an in-process lock is used, which matches
        // the per-local-name directory.
        fileCachesAsyncLockContext = globalCache ? new AsyncLockContext($"{globalName}/CloudStorageFileManager/Cache") : new AsyncLockContextSlim();
        fileCaches = new FileCaches();
        fileCachesVersion = -1;

        // Lock records are per instance, so their lock is always in-process.
        fileLocksAsyncLockContext = new AsyncLockContextSlim();
        fileLocks = new Dictionary<string, LockEntry>();
        // Starts at -1 so that the first LoadFileLocksIfNeeded reads Lock.json.
        fileLocksVersion = -1;

        // Identifier maps ignore case when comparing keys. The metadata caches and FileCaches
        // compare keys exactly.
        fileIdentifiers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        directoryIdentifiers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        metadataCacheCount = 0;
        metadataAsyncLockContext = new AsyncLockContextSlim();
        fileMetadataCaches = new Dictionary<string, IFile>();
        directoryMetadataCaches = new Dictionary<string, IDirectory>();

        GlobalName = globalName;
        LocalName = localName;
        Options = options;

        GlobalCacheDirectoryPath = Path.Combine(path, "Global");
        LocalCacheDirectoryPath = Path.Combine(path, localName);
        // The shared Global directory is used only with GlobalCache. Lock.json is built from the
        // local directory in every case, so lock records never mix between local names.
        CacheDirectoryPath = globalCache ? GlobalCacheDirectoryPath : LocalCacheDirectoryPath;
        CacheEntriesFilePath = Path.Combine(CacheDirectoryPath, "Cache.json");
        LockEntriesFilePath = Path.Combine(LocalCacheDirectoryPath, "Lock.json");
    }

    #endregion

    #region Event handler method

    /// <summary>
    /// Returns the client for an entry's service. A null result makes the core methods return null
    /// or do nothing.
    /// </summary>
    protected abstract ICloudStorageClient GetCloudStorageClient(IEntry entry);

    /// <summary>
    /// Same as the entry overload, looked up by key.
    /// </summary>
    protected abstract ICloudStorageClient GetCloudStorageClient(string cloudStorageKey);

    /// <summary>
    /// BeginAction and EndAction bracket each public call once, around all its retries. The target
    /// is the path or id as given, or the directory path combined with the file name.
    /// </summary>
    protected abstract void BeginAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier);

    protected abstract void EndAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier);

    protected abstract void CancelAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier);

    /// <summary>
    /// Setting retry to true makes the caller start a fresh attempt with a new cancellation source.
    /// Setting it to false makes the caller return null or false.
    /// </summary>
    protected abstract void FailedAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier, Exception exception, out bool retry);

    /// <summary>
    /// Called after the core task has started. The caller blocks on the task right after this
    /// returns, so the hook can show progress or cancel through the source. Cancelling leads to
    /// CancelAction and a null or false result.
    /// </summary>
    protected abstract void WaitAction(CloudStorageFileManagerAction action, string cloudStorageKey, string target, bool useIdentifier, Task task, CancellationTokenSource cancellation, HttpProgressObservable progress);

    #endregion

    #region File method

    /// <summary>
    /// Calls the overload below and discards its metadata.
    /// </summary>
    public string DownloadFile(string cloudStorageKey, string file, bool isFileUniqueID)
    {
        return DownloadFile(cloudStorageKey, file, isFileUniqueID, out _);
    }

    /// <summary>
    /// Resolves the file by path or by id and returns the full path of its cached copy. It
    /// downloads only when no cached copy with the same hash exists. It returns null when the
    /// service has no client, the file is not found, the call is cancelled, or it fails without a
    /// retry.
    /// </summary>
    public string DownloadFile(string cloudStorageKey, string file, bool isFileUniqueID, out IFile metadata)
    {
        if (cloudStorageKey is null)
            throw new ArgumentNullException(nameof(cloudStorageKey));
        if (cloudStorageKey.Length == 0)
            throw new ArgumentException(nameof(cloudStorageKey));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        BeginAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file, isFileUniqueID);
        try
        {
            // Each pass creates a new cancellation source and progress object, so a retried
            // attempt does not start out already cancelled.
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();
                    
                    var task = DownloadFileCore(cloudStorageKey, file, isFileUniqueID, cancellation.Token, progress);

                    WaitAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file, isFileUniqueID, task, cancellation, progress);

                    // Blocks until the task ends and rethrows the task's own exception instead of
                    // an AggregateException. That is what lets the catch blocks tell cancellation
                    // apart from other failures.
                    var result = task.WaitAndUnwrapException();
                    {
                        // A null result means the client or the file was not found; both outputs
                        // are then null.
                        metadata = result?.Metadata;

                        return result?.Cache;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is never retried and never passed to FailedAction.
                    CancelAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file, isFileUniqueID);

                    metadata = default;

                    return default;
                }
                catch (Exception exception)
                {
                    // Any other exception, including one thrown by a hook inside the try, reaches
                    // FailedAction, which decides whether to loop.
                    FailedAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file, isFileUniqueID, exception, out var retry);
                    if (retry)
                        continue;

                    metadata = default;

                    return default;
                }
            }
        }
        finally
        {
            // Runs once however many passes were made, and also when an exception escapes the
            // loop.
            EndAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file, isFileUniqueID);
        }
    }

    /// <summary>
    /// Downloads from metadata already in hand, so no lookup takes place. The cache key comes from
    /// the file's service and id.
    /// </summary>
    public string DownloadFile(IFile file)
    {
        if (file is null)
            throw new ArgumentNullException(nameof(file));

        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(file);

        BeginAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file.Path, false);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = DownloadFileCore(file, cancellation.Token, progress);

                    WaitAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file.Path, false, task, cancellation, progress);

                    // A null result here means the file's service has no client.
                    var result = task.WaitAndUnwrapException();
                    {
                        return result?.Cache;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file.Path, false);

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file.Path, false, exception, out var retry);
                    if (retry)
                        continue;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Download, cloudStorageKey, file.Path, false);
        }
    }

    public string DownloadFile(IDirectory directory, string file)
    {
        return DownloadFile(directory, file, out _);
    }

    /// <summary>
    /// Looks the file up by name inside the directory. The hooks see the directory path combined
    /// with the name.
    /// </summary>
    public string DownloadFile(IDirectory directory, string file, out IFile metadata)
    {
        if (directory is null)
            throw new ArgumentNullException(nameof(directory));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(directory);
        // For example, directory path docs and file a.txt give the target docs/a.txt, with the
        // platform separator.
        var target = Path.Combine(directory.Path, file);

        BeginAction(CloudStorageFileManagerAction.Download, cloudStorageKey, target, false);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = DownloadFileCore(directory, file, cancellation.Token, progress);

                    WaitAction(CloudStorageFileManagerAction.Download, cloudStorageKey, target, false, task, cancellation, progress);

                    var result = task.WaitAndUnwrapException();
                    {
                        metadata = result?.Metadata;

                        return result?.Cache;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Download, cloudStorageKey, target, false);

                    metadata = default;

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Download, cloudStorageKey, target, false, exception, out var retry);
                    if (retry)
                        continue;

                    metadata = default;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Download, cloudStorageKey, target, false);
        }
    }

    /// <summary>
    /// Resolves the metadata under the metadata lock, releases it, and only then downloads under
    /// the cache lock, so this path never holds both locks at once.
    /// </summary>
    private async Task<FileResult> DownloadFileCore(string cloudStorageKey, string file, bool useIdentifier, CancellationToken cancellationToken, IHttpProgress progress)
    {
        var metadata = await GetFileMetadataCore(cloudStorageKey, file, useIdentifier, cancellationToken)
            .ConfigureAwait(false);
        if (metadata is null)
            return default;

        return await DownloadFileCore(metadata, cancellationToken, progress).ConfigureAwait(false);
    }

    private async Task<FileResult> DownloadFileCore(IDirectory directory, string file, CancellationToken cancellationToken, IHttpProgress progress)
    {
        var metadata = await GetFileMetadataCore(directory, file, cancellationToken)
            .ConfigureAwait(false);
        if (metadata is null)
            return default;

        return await DownloadFileCore(metadata, cancellationToken, progress).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs under the cache lock. It reloads the index if another instance has saved, and returns
    /// the cached copy if its hash matches. Otherwise it downloads to a fresh GUID-named file,
    /// stamps it with the remote modified time and records it. The finally saves Cache.json on a
    /// hit, a miss and a failure alike; on a hit this stores the new AccessedAt and advances the
    /// shared version.
    /// </summary>
    private async Task<FileResult> DownloadFileCore(IFile file, CancellationToken cancellationToken, IHttpProgress progress)
    {
        var client = GetCloudStorageClient(file);
        if (client is null)
            return default;

        using (await fileCachesAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            // Reloading under the lock lets the lookup see entries that other instances saved
            // since this one last loaded.
            LoadFileCachesIfNeeded();
            try
            {
                // A hit needs an entry for the id, an existing file and an equal hash. An entry
                // whose file has vanished is dropped inside the lookup.
                if (TryGetFileCache(file, out var cache))
                    return new FileResult() { Metadata = file, Cache = cache };

                // When the hash differs, the old copy keeps its file. UpdateFileCache then points
                // the entry at this new path, and CollectGarbage later deletes the old file as
                // unreferenced.
                var cacheFilePath = GetNewCacheFilePath(file.Extension);

                if (!Directory.Exists(CacheDirectoryPath))
                    Directory.CreateDirectory(CacheDirectoryPath);

                // If the download throws, no entry is recorded, but the finally still saves the
                // index.
                await client.DownloadFileAsync(file, cacheFilePath, progress, cancellationToken)
                    .ConfigureAwait(false);
                {
                    // The cache file's write time mirrors the remote modified time, or the current
                    // time when the service gives none.
                    SetLastWriteTime(cacheFilePath, file.ModifiedAt ?? DateTimeOffset.UtcNow);

                    UpdateFileCache(file, cacheFilePath);

                    return new FileResult() { Metadata = file, Cache = cacheFilePath };
                }
            }
            finally
            {
                SaveFileCaches();
            }
        }
    }

    /// <summary>
    /// Calls the overload below and discards the cache path.
    /// </summary>
    public IFile UploadFile(string cloudStorageKey, string file, bool useIdentifier, string local)
    {
        return UploadFile(cloudStorageKey, file, useIdentifier, local, out _);
    }

    /// <summary>
    /// Uploads local to the file at the given path or id, replacing it if it exists. A path that
    /// names no existing file is created in its parent directory. Returns the new metadata, and
    /// through cache the cached copy of the uploaded content.
    /// </summary>
    public IFile UploadFile(string cloudStorageKey, string file, bool useIdentifier, string local, out string cache)
    {
        if (cloudStorageKey is null)
            throw new ArgumentNullException(nameof(cloudStorageKey));
        if (cloudStorageKey.Length == 0)
            throw new ArgumentException(nameof(cloudStorageKey));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        BeginAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file, useIdentifier);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = UploadFileCore(cloudStorageKey, file, useIdentifier, local, cancellation.Token, progress);

                    WaitAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file, useIdentifier, task, cancellation, progress);

                    var result = task.WaitAndUnwrapException();
                    {
                        cache = result?.Cache;

                        return result?.Metadata;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file, useIdentifier);

                    cache = default;

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file, useIdentifier, exception, out var retry);
                    if (retry)
                        continue;

                    cache = default;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file, useIdentifier);
        }
    }

    /// <summary>
    /// Calls the overload below and discards the cache path.
    /// </summary>
    public IFile UploadFile(IFile file, string local)
    {
        return UploadFile(file, local, out _);
    }

    /// <summary>
    /// Overwrites the given remote file, with no lookup, and records the upload in the cache.
    /// </summary>
    public IFile UploadFile(IFile file, string local, out string cache)
    {
        if (file is null)
            throw new ArgumentNullException(nameof(file));

        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(file);

        BeginAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file.Path, false);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = UploadFileCore(file, local, cancellation.Token, progress);

                    WaitAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file.Path, false, task, cancellation, progress);

                    var result = task.WaitAndUnwrapException();
                    {
                        cache = result?.Cache;

                        return result?.Metadata;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file.Path, false);

                    cache = default;

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file.Path, false, exception, out var retry);
                    if (retry)
                        continue;

                    cache = default;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, file.Path, false);
        }
    }

    /// <summary>
    /// Calls the overload below and discards the cache path.
    /// </summary>
    public IFile UploadFile(IDirectory directory, string file, string local)
    {
        return UploadFile(directory, file, local, out _);
    }

    /// <summary>
    /// Creates or replaces the named file inside the directory. The hooks see the combined path.
    /// </summary>
    public IFile UploadFile(IDirectory directory, string file, string local, out string cache)
    {
        if (directory is null)
            throw new ArgumentNullException(nameof(directory));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(directory);
        var target = Path.Combine(directory.Path, file);

        BeginAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, target, false);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = UploadFileCore(directory, cloudStorageKey, file, local, cancellation.Token, progress);

                    WaitAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, target, false, task, cancellation, progress);

                    var result = task.WaitAndUnwrapException();
                    {
                        cache = result?.Cache;

                        return result?.Metadata;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, target, false);

                    cache = default;

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, target, false, exception, out var retry);
                    if (retry)
                        continue;

                    cache = default;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, target, false);
        }
    }

    /// <summary>
    /// A found file is overwritten through its metadata. Otherwise a path request falls back to
    /// creating the file.
    /// </summary>
    private async Task<FileResult> UploadFileCore(string cloudStorageKey, string file, bool useIdentifier, string local, CancellationToken cancellationToken, IHttpProgress progress)
    {
        var metadata = await GetFileMetadataCore(cloudStorageKey, file, useIdentifier, cancellationToken)
            .ConfigureAwait(false);
        if (metadata is not null)
            return await UploadFileCore(metadata, local, cancellationToken, progress).ConfigureAwait(false);

        // Note: When the file does not exist yet, it is uploaded into its parent directory.

        if (!useIdentifier)
        {
            // For example, a/b/c.txt gives the parent a/b, which is looked up by path, and the new
            // file is named c.txt.
            var path = Path.GetDirectoryName(file);

            var directory = await GetDirectoryMetadataCore(cloudStorageKey, path, false, cancellationToken)
                .ConfigureAwait(false);
            if (directory is not null)
                return await UploadFileCore(directory, cloudStorageKey, Path.GetFileName(file), local, cancellationToken, progress).ConfigureAwait(false);
        }

        // An id that resolves to nothing, or a path whose parent cannot be found, yields null, and
        // the public caller returns null.
        return default;
    }

    /// <summary>
    /// Holds the cache lock for the whole upload, so other callers of that lock wait until the
    /// upload is recorded.
    /// </summary>
    private async Task<FileResult> UploadFileCore(IFile file, string local, CancellationToken cancellationToken, IHttpProgress progress)
    {
        var client = GetCloudStorageClient(file);
        if (client is null)
            return default;

        using (await fileCachesAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(file);

            var metadata = await client.UploadFileAsync(local, file, progress, cancellationToken)
                .ConfigureAwait(false);
            {
                // The metadata lock is taken inside the cache lock with no cancellation. Once the
                // upload has succeeded, its path-to-id entry is always recorded. The order here,
                // cache lock then metadata lock, is the only place both are held together.
                using (await metadataAsyncLockContext.LockAsync(CancellationToken.None).ConfigureAwait(false))
                    UpdateFileIdentifier(cloudStorageKey, metadata.Path, metadata.Id);

                var cacheFilePath = GetNewCacheFilePath(metadata.Extension);

                // Copies the local file into the cache, so the cached copy matches what was
                // uploaded without downloading it again.
                CopyFile(local, cacheFilePath);
                {
                    SetLastWriteTime(cacheFilePath, metadata.ModifiedAt ?? DateTimeOffset.UtcNow);

                    // The index is reloaded just before it is changed and saved, so the save keeps
                    // entries that other instances stored since the last load.
                    LoadFileCachesIfNeeded();

                    UpdateFileCache(metadata, cacheFilePath);

                    SaveFileCaches();

                    return new FileResult { Metadata = metadata, Cache = cacheFilePath };
                }
            }
        }
    }

    /// <summary>
    /// The client comes from the key argument, while the identifier map and the cache use the key
    /// derived from the directory.
    /// </summary>
    private async Task<FileResult> UploadFileCore(IDirectory directory, string key, string file, string local, CancellationToken cancellationToken, IHttpProgress progress)
    {
        var client = GetCloudStorageClient(key);
        if (client is null)
            return default;

        using (await fileCachesAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(directory);

            var metadata = await client.UploadFileAsync(local, file, directory, progress, cancellationToken)
                .ConfigureAwait(false);
            {
                using (await metadataAsyncLockContext.LockAsync(CancellationToken.None).ConfigureAwait(false))
                    UpdateFileIdentifier(cloudStorageKey, metadata.Path, metadata.Id);

                var cacheFilePath = GetNewCacheFilePath(metadata.Extension);

                CopyFile(local, cacheFilePath);
                {
                    SetLastWriteTime(cacheFilePath, metadata.ModifiedAt ?? DateTimeOffset.UtcNow);

                    LoadFileCachesIfNeeded();

                    UpdateFileCache(metadata, cacheFilePath);

                    SaveFileCaches();

                    return new FileResult() { Metadata = metadata, Cache = cacheFilePath };
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the core task completes. That includes the cases where the file is not
    /// found, the client is missing, the service does not support locks, or the lock is already
    /// recorded.
    /// </summary>
    public bool LockFile(string cloudStorageKey, string file, bool useIdentifier)
    {
        if (cloudStorageKey is null)
            throw new ArgumentNullException(nameof(cloudStorageKey));
        if (cloudStorageKey.Length == 0)
            throw new ArgumentException(nameof(cloudStorageKey));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        BeginAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file, useIdentifier);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    // The progress object only reaches WaitAction; the lock calls report no
                    // transfer progress.
                    var progress = new HttpProgressObservable();
                    
                    var task = LockFileCore(cloudStorageKey, file, useIdentifier, cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file, useIdentifier, task, cancellation, progress);

                    task.WaitAndUnwrapException();
                    {
                        return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file, useIdentifier);

                    return false;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file, useIdentifier, exception, out var retry);
                    if (retry)
                        continue;

                    return false;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file, useIdentifier);
        }
    }

    /// <summary>
    /// Locks through metadata already in hand; the result is as for the key-and-path overload.
    /// </summary>
    public bool LockFile(IFile file)
    {
        if (file is null)
            throw new ArgumentNullException(nameof(file));

        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(file);

        BeginAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file.Path, false);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = LockFileCore(file, cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file.Path, false, task, cancellation, progress);

                    task.WaitAndUnwrapException();
                    {
                        return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file.Path, false);

                    return false;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file.Path, false, exception, out var retry);
                    if (retry)
                        continue;

                    return false;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Lock, cloudStorageKey, file.Path, false);
        }
    }

    /// <summary>
    /// A file that cannot be resolved returns quietly, and the public caller still reports true.
    /// </summary>
    public async Task LockFileCore(string cloudStorageKey, string file, bool useIdentifier, CancellationToken cancellationToken)
    {
        var metadata = await GetFileMetadataCore(cloudStorageKey, file, useIdentifier, cancellationToken)
            .ConfigureAwait(false);
        if (metadata is null)
            return;

        await LockFileCore(metadata, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Each service//id is locked at most once. A file already recorded is skipped without a remote
    /// call. The record is written only after LockFileAsync succeeds, so a failed remote lock
    /// leaves Lock.json as it was.
    /// </summary>
    public async Task LockFileCore(IFile file, CancellationToken cancellationToken)
    {
        var client = GetCloudStorageClient(file);
        if (client is null)
            return;

        if (!client.SupportsLock)
            return;

        using (await fileLocksAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            LoadFileLocksIfNeeded();

            if (ContainsFileLock(file))
                return;

            await client.LockFileAsync(file, cancellationToken)
                .ConfigureAwait(false);
            {
                UpdateFileLock(file, true);
            }

            SaveFileLocks();
        }
    }

    /// <summary>
    /// Mirrors LockFile; returns true also when nothing needed unlocking.
    /// </summary>
    public bool UnlockFile(string cloudStorageKey, string file, bool useIdentifier)
    {
        if (cloudStorageKey is null)
            throw new ArgumentNullException(nameof(cloudStorageKey));
        if (cloudStorageKey.Length == 0)
            throw new ArgumentException(nameof(cloudStorageKey));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        BeginAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file, useIdentifier);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = UnlockFileCore(cloudStorageKey, file, useIdentifier, cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file, useIdentifier, task, cancellation, progress);

                    task.WaitAndUnwrapException();
                    {
                        return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file, useIdentifier);

                    return false;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file, useIdentifier, exception, out var retry);
                    if (retry)
                        continue;

                    return false;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file, useIdentifier);
        }
    }

    /// <summary>
    /// Unlocks through metadata already in hand; the result is as for the key-and-path overload.
    /// </summary>
    public bool UnlockFile(IFile file)
    {
        if (file is null)
            throw new ArgumentNullException(nameof(file));

        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(file);

        BeginAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file.Path, false);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = UnlockFileCore(file, cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file.Path, false, task, cancellation, progress);

                    task.WaitAndUnwrapException();
                    {
                        return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file.Path, false);

                    return false;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file.Path, false, exception, out var retry);
                    if (retry)
                        continue;

                    return false;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Unlock, cloudStorageKey, file.Path, false);
        }
    }

    /// <summary>
    /// Releases every recorded lock, passing empty key and target to the hooks. Close calls it.
    /// </summary>
    public bool UnlockFileAll()
    {
        BeginAction(CloudStorageFileManagerAction.Unlock, "", "", false);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = UnlockFileAllCore(cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Unlock, "", "", false, task, cancellation, progress);

                    task.WaitAndUnwrapException();
                    {
                        return true;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Unlock, "", "", false);

                    return false;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Unlock, "", "", false, exception, out var retry);
                    if (retry)
                        continue;

                    return false;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Unlock, "", "", false);
        }
    }

    public async Task UnlockFileCore(string cloudStorageKey, string file, bool useIdentifier, CancellationToken cancellationToken)
    {
        var metadata = await GetFileMetadataCore(cloudStorageKey, file, useIdentifier, cancellationToken)
            .ConfigureAwait(false);
        if (metadata is null)
            return;

        await UnlockFileCore(metadata, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Only files recorded in fileLocks are unlocked remotely. Any other file returns without a
    /// call, and Lock.json is not rewritten.
    /// </summary>
    public async Task UnlockFileCore(IFile file, CancellationToken cancellationToken)
    {
        var client = GetCloudStorageClient(file);
        if (client is null)
            return;

        if (!client.SupportsLock)
            return;

        using (await fileLocksAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            LoadFileLocksIfNeeded();

            if (!ContainsFileLock(file))
                return;

            await client.UnlockFileAsync(file, cancellationToken)
                .ConfigureAwait(false);
            {
                UpdateFileLock(file, false);
            }

            SaveFileLocks();
        }
    }

    /// <summary>
    /// Resolves each recorded lock again by id through the metadata path, then unlocks and removes
    /// it. Files no longer found, or whose service lacks a client or lock support, keep their
    /// record. An exception from any call leaves before SaveFileLocks, so Lock.json still lists
    /// every lock, while the records already removed stay removed in memory.
    /// </summary>
    public async Task UnlockFileAllCore(CancellationToken cancellationToken)
    {
        using (await fileLocksAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            LoadFileLocksIfNeeded();

            // Iterates over a snapshot because UpdateFileLock removes items from the dictionary
            // inside the loop.
            foreach (var entry in fileLocks.Values.ToArray())
            {
                // The stored Service serves as the cloud storage key, and the stored id is looked
                // up with useIdentifier set to true.
                var file = await GetFileMetadataCore(entry.Service, entry.Id, true, cancellationToken)
                    .ConfigureAwait(false);

                if (file is not null)
                {
                    var client = GetCloudStorageClient(file);
                    if (client is not null && client.SupportsLock)
                    {
                        await client.UnlockFileAsync(file, cancellationToken)
                            .ConfigureAwait(false);
                        
                        UpdateFileLock(file, false);
                    }
                }
            }

            SaveFileLocks();
        }
    }

    /// <summary>
    /// Returns the resolved metadata, or null when the client is missing, the file is not found, or
    /// the call is cancelled or fails without a retry.
    /// </summary>
    public IFile GetFileMetadata(string cloudStorageKey, string file, bool useIdentifier)
    {
        if (cloudStorageKey is null)
            throw new ArgumentNullException(nameof(cloudStorageKey));
        if (cloudStorageKey.Length == 0)
            throw new ArgumentException(nameof(cloudStorageKey));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        BeginAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, file, useIdentifier);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = GetFileMetadataCore(cloudStorageKey, file, useIdentifier, cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, file, useIdentifier, task, cancellation, progress);

                    var metadata = task.WaitAndUnwrapException();
                    {
                        return metadata;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, file, useIdentifier);

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, file, useIdentifier, exception, out var retry);
                    if (retry)
                        continue;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, file, useIdentifier);
        }
    }

    /// <summary>
    /// With useIdentifier, the file argument is passed on as an id. Otherwise the directory path
    /// and name are combined into a path. The hooks get the combined path in both cases.
    /// </summary>
    public IFile GetFileMetadata(IDirectory directory, string file, bool useIdentifier)
    {
        if (directory is null)
            throw new ArgumentNullException(nameof(directory));
        if (file is null)
            throw new ArgumentNullException(nameof(file));
        if (file.Length == 0)
            throw new ArgumentException(nameof(file));

        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(directory);
        var target = Path.Combine(directory.Path, file);

        BeginAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, target, useIdentifier);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = GetFileMetadataCore(cloudStorageKey, useIdentifier ? file : target, useIdentifier, cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, target, useIdentifier, task, cancellation, progress);

                    var metadata = task.WaitAndUnwrapException();
                    {
                        return metadata;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, target, useIdentifier);

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, target, useIdentifier, exception, out var retry);
                    if (retry)
                        continue;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Metadata, cloudStorageKey, target, useIdentifier);
        }
    }

    /// <summary>
    /// Finds file metadata under the metadata lock. By id, it tries the batch cache and then
    /// GetFileAsync. By path, it uses a known id for the path and accepts the result only if its
    /// path still matches the request, ignoring case; otherwise, or with no known id, FindFileAsync
    /// searches by path. During a batch, a failed path search is cached as null under
    /// &lt;?path&gt;.
    /// </summary>
    private async Task<IFile> GetFileMetadataCore(string cloudStorageKey, string file, bool useIdentifier, CancellationToken cancellationToken)
    {
        var client = GetCloudStorageClient(cloudStorageKey);
        if (client is null)
            return null;

        using (await metadataAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            if (useIdentifier)
            {
                // Inside a batch a cached null counts as a hit too, so an id that was not found is
                // not fetched again until the batch ends.
                if (metadataCacheCount >= 1 && TryGetFileMetadataCache(cloudStorageKey, file, out var id))
                    return id;

                var metadata = await client.GetFileAsync(file, cancellationToken)
                    .ConfigureAwait(false);
                {
                    // Records the returned path against the id, so later lookups by that path can
                    // take the id route.
                    if (metadata is not null)
                        UpdateFileIdentifier(cloudStorageKey, metadata.Path, file);

                    // A null result is cached as well, under the id.
                    if (metadataCacheCount >= 1)
                        UpdateFileMetadataCache(cloudStorageKey, file, metadata);

                    return metadata;
                }
            }
            else
            {
                if (TryGetFileIdentifier(cloudStorageKey, file, out var id))
                {
                    if (metadataCacheCount >= 1 && TryGetFileMetadataCache(cloudStorageKey, id, out var pm))
                        return pm;

                    var metadata = await client.GetFileAsync(id, cancellationToken)
                        .ConfigureAwait(false);
                    if (metadata is not null)
                    {
                        UpdateFileIdentifier(cloudStorageKey, metadata.Path, id);

                        if (metadataCacheCount >= 1)
                            UpdateFileMetadataCache(cloudStorageKey, id, metadata);

                        // For example, the map says docs/a.txt is id X, but GetFileAsync(X)
                        // reports docs/b.txt after a move. The map gains docs/b.txt for X and the
                        // code falls through to search docs/a.txt. A null from GetFileAsync also
                        // falls through to the search.
                        if (string.Equals(metadata.Path, file, StringComparison.OrdinalIgnoreCase))
                            return metadata; // path-to-id cached
                    }
                }
                else
                {
                    // With no known id, a batch can still answer from an earlier failed search for
                    // this path, returning null without a remote call.
                    if (metadataCacheCount >= 1 && TryGetFileMetadataCache(cloudStorageKey, "<?" + file + ">", out var pm))
                        return pm;
                }

                {
                    var metadata = await client.FindFileAsync(file, cancellationToken)
                        .ConfigureAwait(false);
                    {
                        if (metadata is not null)
                        {
                            // Here the map is keyed by the requested path rather than by
                            // metadata.Path.
                            UpdateFileIdentifier(cloudStorageKey, file, metadata.Id);

                            if (metadataCacheCount >= 1)
                                UpdateFileMetadataCache(cloudStorageKey, metadata.Id, metadata);
                        }
                        else
                        {
                            // Records the miss so that later path lookups in the same batch return
                            // null at once.
                            if (metadataCacheCount >= 1)
                                UpdateFileMetadataCache(cloudStorageKey, "<?" + file + ">", null);
                        }

                        return metadata;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same strategy as the key-and-path overload. The directory path combined with the
    /// name serves as the path key, and the search runs by name within the directory.
    /// </summary>
    private async Task<IFile> GetFileMetadataCore(IDirectory directory, string file, CancellationToken cancellationToken)
    {
        var client = GetCloudStorageClient(directory);
        if (client is null)
            return null;

        using (await metadataAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(directory);
            var path = Path.Combine(directory.Path, file);

            if (TryGetFileIdentifier(cloudStorageKey, path, out var id))
            {
                if (metadataCacheCount >= 1 && TryGetFileMetadataCache(cloudStorageKey, id, out var pm))
                    return pm;

                var metadata = await client.GetFileAsync(id, cancellationToken)
                    .ConfigureAwait(false);
                if (metadata is not null)
                {
                    UpdateFileIdentifier(cloudStorageKey, metadata.Path, id);

                    if (metadataCacheCount >= 1)
                        UpdateFileMetadataCache(cloudStorageKey, id, metadata);

                    if (string.Equals(metadata.Path, path, StringComparison.OrdinalIgnoreCase))
                        return metadata; // path-to-id cached
                }
            }
            else
            {
                if (metadataCacheCount >= 1 && TryGetFileMetadataCache(cloudStorageKey, "<?" + path + ">", out var pm))
                    return pm;
            }

            {
                var metadata = await client.FindFileAsync(file, directory, cancellationToken)
                    .ConfigureAwait(false);
                {
                    if (metadata is not null)
                    {
                        // Keyed by the path the service returns, not by the combined path used for
                        // the lookups above.
                        UpdateFileIdentifier(cloudStorageKey, metadata.Path, metadata.Id);

                        if (metadataCacheCount >= 1)
                            UpdateFileMetadataCache(cloudStorageKey, metadata.Id, metadata);
                    }
                    else
                    {
                        if (metadataCacheCount >= 1)
                            UpdateFileMetadataCache(cloudStorageKey, "<?" + path + ">", null);
                    }

                    return metadata;
                }
            }
        }
    }

    #endregion

    #region Directory method

    /// <summary>
    /// Has the same wrapper shape as the file metadata call; the hooks receive the Upload action
    /// for this operation.
    /// </summary>
    public IDirectory GetDirectoryMetadata(string cloudStorageKey, string directory, bool useIdentifier)
    {
        if (cloudStorageKey is null)
            throw new ArgumentNullException(nameof(cloudStorageKey));
        if (cloudStorageKey.Length == 0)
            throw new ArgumentException(nameof(cloudStorageKey));
        if (directory is null)
            throw new ArgumentNullException(nameof(directory));
        if (directory.Length == 0)
            throw new ArgumentException(nameof(directory));

        BeginAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, directory, useIdentifier);
        try
        {
            while (true)
            {
                try
                {
                    var cancellation = new CancellationTokenSource();
                    var progress = new HttpProgressObservable();

                    var task = GetDirectoryMetadataCore(cloudStorageKey, directory, useIdentifier, cancellation.Token);

                    WaitAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, directory, useIdentifier, task, cancellation, progress);

                    var metadata = task.WaitAndUnwrapException();
                    {
                        return metadata;
                    }
                }
                catch (OperationCanceledException)
                {
                    CancelAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, directory, useIdentifier);

                    return default;
                }
                catch (Exception exception)
                {
                    FailedAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, directory, useIdentifier, exception, out var retry);
                    if (retry)
                        continue;

                    return default;
                }
            }
        }
        finally
        {
            EndAction(CloudStorageFileManagerAction.Upload, cloudStorageKey, directory, useIdentifier);
        }
    }

    /// <summary>
    /// Follows the file strategy step for step: by id through the batch cache and
    /// GetDirectoryAsync, by path through a known id with a path check, then FindDirectoryAsync.
    /// Failed path searches are cached as null under &lt;?path&gt; during a batch.
    /// </summary>
    private async Task<IDirectory> GetDirectoryMetadataCore(string cloudStorageKey, string directory, bool useIdentifier, CancellationToken cancellationToken)
    {
        var client = GetCloudStorageClient(cloudStorageKey);
        if (client is null)
            return null;

        using (await metadataAsyncLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            if (useIdentifier)
            {
                if (metadataCacheCount >= 1 && TryGetDirectoryMetadataCache(cloudStorageKey, directory, out var id))
                    return id;

                var metadata = await client.GetDirectoryAsync(directory, cancellationToken)
                    .ConfigureAwait(false);
                {
                    if (metadata is not null)
                        UpdateDirectoryIdentifier(cloudStorageKey, metadata.Path, directory);

                    if (metadataCacheCount >= 1)
                        UpdateDirectoryMetadataCache(cloudStorageKey, directory, metadata);

                    return metadata;
                }
            }
            else
            {
                if (TryGetDirectoryIdentifier(cloudStorageKey, directory, out var id))
                {
                    if (metadataCacheCount >= 1 && TryGetDirectoryMetadataCache(cloudStorageKey, id, out var pm))
                        return pm;

                    var metadata = await client.GetDirectoryAsync(id, cancellationToken)
                        .ConfigureAwait(false);
                    {
                        if (metadata is not null)
                        {
                            UpdateDirectoryIdentifier(cloudStorageKey, metadata.Path, id);

                            if (metadataCacheCount >= 1)
                                UpdateDirectoryMetadataCache(cloudStorageKey, id, metadata);

                            // A moved directory fails this check, so the search below runs for the
                            // requested path.
                            if (string.Equals(metadata.Path, directory, StringComparison.OrdinalIgnoreCase))
                                return metadata; // path-to-id cached
                        }
                    }
                }
                else
                {
                    if (metadataCacheCount >= 1 && TryGetDirectoryMetadataCache(cloudStorageKey, "<?" + directory + ">", out var pm))
                        return pm;
                }

                {
                    var metadata = await client.FindDirectoryAsync(directory, cancellationToken)
                        .ConfigureAwait(false);
                    {
                        if (metadata is not null)
                        {
                            // Keyed by the requested path, so the next lookup of this path takes
                            // the id route.
                            UpdateDirectoryIdentifier(cloudStorageKey, directory, metadata.Id);

                            if (metadataCacheCount >= 1)
                                UpdateDirectoryMetadataCache(cloudStorageKey, metadata.Id, metadata);
                        }
                        else
                        {
                            if (metadataCacheCount >= 1)
                                UpdateDirectoryMetadataCache(cloudStorageKey, "<?" + directory + ">", null);
                        }

                        return metadata;
                    }
                }
            }
        }
    }

    #endregion

    #region Cache

    /// <summary>
    /// Looks up a cached copy synchronously, with no remote call. It returns null on lock timeout,
    /// a missing entry, a missing file or any exception, including a malformed Cache.json. It does
    /// not compare hashes with the service, does not update AccessedAt and does not save.
    /// </summary>
    public string GetCacheFile(string cloudStorageKey, string file, bool isIdentifierUniqueID)
    {
        if (!fileCachesAsyncLockContext.Wait(SyncLockWaitTimeout))
            return default;
        try
        {
            LoadFileCachesIfNeeded();

            var key = GetCombinedKey(cloudStorageKey, file);

            var entry = default(CacheEntry);
            // With isIdentifierUniqueID the key is matched against the id index, and otherwise against
            // the path index. In both cases the key is cloudStorageKey//file.
            if (isIdentifierUniqueID)
            {
                if (!fileCaches.TryGetById(key, out entry))
                    return default;
            }
            else
            {
                if (!fileCaches.TryGetByPath(key, out entry))
                    return default;
            }

            // Entry.Cache is relative to the cache directory, so the full path is rebuilt from the
            // current directory.
            var path = Path.Combine(CacheDirectoryPath, entry.Cache);
            if (File.Exists(path))
                return path;

            return default;
        }
        catch (Exception)
        {
            return default;
        }
        finally
        {
            fileCachesAsyncLockContext.Release();
        }
    }

    #endregion

    #region Batch

    /// <summary>
    /// Pair with EndBatchAccess; calls may nest. While a batch is open, metadata results, including
    /// misses, are reused instead of fetched again.
    /// </summary>
    public void BeginBatchAccess()
    {
        using (metadataAsyncLockContext.Lock())
        {
            metadataCacheCount++;
        }
    }

    /// <summary>
    /// Throws when there is no matching BeginBatchAccess. Closing the last batch clears both
    /// metadata caches, so cached results never outlive the batch; the path-to-id maps are kept.
    /// </summary>
    public void EndBatchAccess()
    {
        using (metadataAsyncLockContext.Lock())
        {
            if (metadataCacheCount <= 0)
                throw new InvalidOperationException();

            metadataCacheCount--;
            if (metadataCacheCount <= 0)
            {
                fileMetadataCaches.Clear();
                directoryMetadataCaches.Clear();
            }
        }
    }

    #endregion

    #region Cache/lock

    /// <summary>
    /// Every index key is built here. For example, (k, a/b.txt) gives k//a/b.txt.
    /// </summary>
    private static string GetCombinedKey(params string[] keys)
    {
        return string.Join("//", keys);
    }

    /// <summary>
    /// Called with the cache lock held and the index already loaded.
    /// </summary>
    private bool TryGetFileCache(IFile file, out string cache)
    {
        var key = GetCombinedKey(CloudStorageManager.GetCloudStorageKey(file), file.Id);

        if (fileCaches.TryGetById(key, out var entry))
        {
            var path = Path.Combine(CacheDirectoryPath, entry.Cache);
            if (File.Exists(path))
            {
                if (string.Equals(entry.Hash, file.Hash, StringComparison.Ordinal))
                {
                    // The new access time stays in memory and reaches Cache.json only when the
                    // caller saves, which DownloadFileCore does in its finally.
                    entry.AccessedAt = DateTimeOffset.UtcNow;

                    cache = path;

                    return true;
                }
            }
            else
                fileCaches.RemoveById(key);
        }

        cache = default;

        return false;
    }

    /// <summary>
    /// Reuses an existing entry for the id and overwrites its fields in place. Only a new entry is
    /// added to both indexes, under the path it has at that moment.
    /// </summary>
    private void UpdateFileCache(IFile file, string cache)
    {
        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(file);
        var key_id = GetCombinedKey(cloudStorageKey, file.Id);
        var key_path = GetCombinedKey(cloudStorageKey, file.Path);

        if (!fileCaches.TryGetById(key_id, out var entry))
        {
            entry = new CacheEntry();
            entry.Service = cloudStorageKey;
            entry.Id = file.Id;

            fileCaches.Add(key_id, key_path, entry);
        }

        entry.Path = file.Path;
        // Stored relative to CacheDirectoryPath, and every reader rebuilds the full path by
        // combining it with that directory.
        entry.Cache = StringConvert.MakeRelativePath(CacheDirectoryPath, cache);
        entry.Hash = file.Hash;
        entry.ModifiedAt = file.ModifiedAt ?? DateTimeOffset.UtcNow;
        entry.AccessedAt = DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// Reloads the index from Cache.json only when the shared counter is ahead of this instance's
    /// version. Without GlobalCache the counter reads 0, so only the first call, from -1, loads.
    /// With it, if this instance is at 3 and another instance's save wrote 4, the next call clears
    /// the index, reloads it and moves to 4.
    /// </summary>
    private void LoadFileCachesIfNeeded()
    {
        var version = shardMemoryAccessor?.ReadInt64(FileCachesVersionShardMemoryOffset) ?? 0;
        if (version <= fileCachesVersion)
            return;

        // The index is cleared before reading, so entries removed by another instance's save
        // disappear here as well. A missing Cache.json leaves the index empty.
        fileCaches.Clear();

        if (File.Exists(CacheEntriesFilePath))
        {
            using var stream = new FileStream(CacheEntriesFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

            // A malformed file throws to the caller; GetCacheFile and CollectGarbage turn that
            // into null and false.
            var items = JsonSerializer.Deserialize<CacheEntry[]>(stream);
            if (items is not null)
            {
                foreach (var item in items)
                {
                    var key_id = GetCombinedKey(item.Service, item.Id);
                    var key_path = GetCombinedKey(item.Service, item.Path);
                    // Entries sharing an id or a path overwrite earlier ones in that index.
                    fileCaches.Add(key_id, key_path, item);
                }
            }
        }

        fileCachesVersion = version;
    }

    /// <summary>
    /// Rewrites all of Cache.json from the id index, creating the directory if needed. It then
    /// advances the version and publishes it so other instances reload.
    /// </summary>
    private void SaveFileCaches()
    {
        if (!Directory.Exists(CacheDirectoryPath))
            Directory.CreateDirectory(CacheDirectoryPath);

        using (var stream = new FileStream(CacheEntriesFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            JsonSerializer.Serialize(stream, fileCaches.Values.ToArray());
        }

        // Publishes this instance's version plus one. The next LoadFileCachesIfNeeded here finds
        // the counter no higher than its own and skips the reload.
        fileCachesVersion += 1;
        shardMemoryAccessor?.Write(FileCachesVersionShardMemoryOffset, fileCachesVersion);
    }

    private bool ContainsFileLock(IFile file)
    {
        var key = GetCombinedKey(CloudStorageManager.GetCloudStorageKey(file), file.Id);

        return fileLocks.ContainsKey(key);
    }

    private bool ContainsFileLock(string cloudStorageKey, string file)
    {
        var key = GetCombinedKey(cloudStorageKey, file);

        return fileLocks.ContainsKey(key);
    }

    /// <summary>
    /// Adding replaces any earlier record for the same id; removing a key that is absent does
    /// nothing.
    /// </summary>
    private void UpdateFileLock(IFile file, bool locked)
    {
        var cloudStorageKey = CloudStorageManager.GetCloudStorageKey(file);
        var key = GetCombinedKey(cloudStorageKey, file.Id);

        if (locked)
        {
            var entry = new LockEntry();
            entry.Service = cloudStorageKey;
            entry.Id = file.Id;
            entry.Path = file.Path;

            fileLocks[key] = entry;
        }
        else
        {
            fileLocks.Remove(key);
        }
    }

    /// <summary>
    /// Compares the constant 0 with the starting value -1, so the first call reads Lock.json. Once
    /// a load or save has set the version to 0 or more, later calls return at once and keep the
    /// records in memory.
    /// </summary>
    private void LoadFileLocksIfNeeded()
    {
        var version = 0L;
        if (version <= fileLocksVersion)
            return;

        fileLocks.Clear();

        if (File.Exists(LockEntriesFilePath))
        {
            using var stream = new FileStream(LockEntriesFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

            var items = JsonSerializer.Deserialize<LockEntry[]>(stream);
            if (items is not null)
            {
                foreach (var item in items)
                {
                    var key_id = GetCombinedKey(item.Service, item.Id);

                    fileLocks[key_id] = item;
                }
            }
        }

        fileLocksVersion = version;
    }

    /// <summary>
    /// Writes Lock.json to the local directory, creating it if needed. The increment keeps later
    /// loads from rereading the file.
    /// </summary>
    private void SaveFileLocks()
    {
        if (!Directory.Exists(LocalCacheDirectoryPath))
            Directory.CreateDirectory(LocalCacheDirectoryPath);

        using (var stream = new FileStream(LockEntriesFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            JsonSerializer.Serialize(stream, fileLocks.Values.ToArray());
        }

        fileLocksVersion += 1;
    }

    #endregion

    #region Metadata

    /// <summary>
    /// During a batch a true result can carry a null value, which records an earlier miss.
    /// </summary>
    private bool TryGetFileMetadataCache(string cloudStorageKey, string file, out IFile metadata)
    {
        var key = GetCombinedKey(cloudStorageKey, file);

        return fileMetadataCaches.TryGetValue(key, out metadata);
    }

    private void UpdateFileMetadataCache(string cloudStorageKey, string file, IFile metadata)
    {
        var key = GetCombinedKey(cloudStorageKey, file);

        fileMetadataCaches[key] = metadata;
    }

    private bool TryGetDirectoryMetadataCache(string cloudStorageKey, string directory, out IDirectory metadata)
    {
        var key = GetCombinedKey(cloudStorageKey, directory);

        return directoryMetadataCaches.TryGetValue(key, out metadata);
    }

    private void UpdateDirectoryMetadataCache(string cloudStorageKey, string directory, IDirectory metadata)
    {
        var key = GetCombinedKey(cloudStorageKey, directory);

        directoryMetadataCaches[key] = metadata;
    }

    private bool TryGetFileIdentifier(string cloudStorageKey, string file, out string identifier)
    {
        var key = GetCombinedKey(cloudStorageKey, file);

        return fileIdentifiers.TryGetValue(key, out identifier);
    }

    private void UpdateFileIdentifier(string cloudStorageKey, string file, string identifier)
    {
        var key = GetCombinedKey(cloudStorageKey, file);

        fileIdentifiers[key] = identifier;
    }

    private bool TryGetDirectoryIdentifier(string cloudStorageKey, string directory, out string identifier)
    {
        var key = GetCombinedKey(cloudStorageKey, directory);

        return directoryIdentifiers.TryGetValue(key, out identifier);
    }

    private void UpdateDirectoryIdentifier(string cloudStorageKey, string directory, string identifier)
    {
        var key = GetCombinedKey(cloudStorageKey, directory);

        directoryIdentifiers[key] = identifier;
    }

    /// <summary>
    /// For example, the extension .pdf gives 32 hex digits plus .pdf in the cache directory. The
    /// loop tries again if that name already exists.
    /// </summary>
    private string GetNewCacheFilePath(string extension)
    {
        while (true)
        {
            var name = Guid.NewGuid().ToString("N");
            // ChangeExtension adds the extension, with or without a leading valvavan. A null extension
            // leaves the name without one.
            var path = Path.Combine(CacheDirectoryPath, Path.ChangeExtension(name, extension));

            if (!File.Exists(path))
                return path;
        }
    }

    /// <summary>
    /// Copies into the cache, overwriting the destination. Sharing and lock violations are retried;
    /// every other failure is rethrown.
    /// </summary>
    private void CopyFile(string source, string destination)
    {
        var retry = 0;
        while (true)
        {
            try
            {
                if (!Directory.Exists(CacheDirectoryPath))
                    Directory.CreateDirectory(CacheDirectoryPath);

                File.Copy(source, destination, true);

                break;
            }
            catch (IOException exception)
            {
                // https://learn.microsoft.com/en-us/windows/win32/debug/system-error-codes--32000-32999-
                const uint FILE_ERROR = 0x80070000;
                const uint ERROR_SHARING_VIOLATION = 0x00000020;
                const uint ERROR_LOCK_VIOLATION = 0x00000021;

                if (retry >= 10)
                    throw;

                // A Win32 error wrapped as an HResult has 0x8007 in its high 16 bits; an
                // IOException from any other source is rethrown.
                if ((uint)exception.HResult >> 16 != FILE_ERROR >> 16)
                    throw;

                // For example, HResult 0x80070020 passes the check above and leaves code 0x20, a
                // sharing violation, so the copy is tried again after 500 ms. At most eleven
                // attempts are made: the eleventh failure finds retry at 10 and rethrows.
                var code = (uint)exception.HResult & 0x0000FFFF;
                if (code != ERROR_SHARING_VIOLATION && code != ERROR_LOCK_VIOLATION)
                    throw;

                retry++;

                Thread.Sleep(500);
            }
        }
    }

    /// <summary>
    /// Uses the same retry rule as CopyFile, but with no pause between attempts.
    /// </summary>
    private void SetLastWriteTime(string path, DateTimeOffset lastWriteTime)
    {
        var retry = 0;
        while (true)
        {
            try
            {
                File.SetLastWriteTimeUtc(path, lastWriteTime.UtcDateTime);

                break;
            }
            catch (IOException exception)
            {
                // https://learn.microsoft.com/en-us/windows/win32/debug/system-error-codes--32000-32999-
                const uint FILE_ERROR = 0x80070000;
                const uint ERROR_SHARING_VIOLATION = 0x00000020;
                const uint ERROR_LOCK_VIOLATION = 0x00000021;

                if (retry >= 10)
                    throw;

                if ((uint)exception.HResult >> 16 != FILE_ERROR >> 16)
                    throw;

                var code = (uint)exception.HResult & 0x0000FFFF;
                if (code != ERROR_SHARING_VIOLATION && code != ERROR_LOCK_VIOLATION)
                    throw;

                retry++;
            }
        }
    }

    #endregion

    #region Garbage collection

    /// <summary>
    /// Later calls return at once because of the closed flag. Close releases remote locks, deletes
    /// the local directory together with Lock.json, then disposes. The Global directory is left in
    /// place.
    /// </summary>
    public void Close()
    {
        if (closed)
            return;

        closed = true;

        // A failed or cancelled unlock returns false, and closing goes on.
        UnlockFileAll();

        // Deleted even if unlocking failed; a failure to delete is ignored.
        DeleteDirectory(LocalCacheDirectoryPath);

        Dispose();
    }

    /// <summary>
    /// Removes cache entries not accessed after until and deletes their files. It then deletes
    /// files in the cache directory that no entry references. Returns true when the directory is
    /// missing or the pass finishes, and false on any exception, including a lock timeout that
    /// throws or a malformed Cache.json.
    /// </summary>
    public bool CollectGarbage(DateTimeOffset until)
    {
        if (!Directory.Exists(CacheDirectoryPath))
            return true;

        var saved = false;
        try
        {
            using (fileCachesAsyncLockContext.Lock(SyncLockWaitTimeout))
            {
                LoadFileCachesIfNeeded();

                foreach (var entry in fileCaches.ToArrayById())
                {
                    // For example, with until at noon, an entry accessed at 12:01 is kept and one
                    // accessed exactly at noon is removed.
                    if (entry.Value.AccessedAt > until)
                        continue;

                    // An entry is dropped only when its file is gone afterwards. A file that stays
                    // locked keeps its entry and is tried again at the next collection.
                    if (DeleteFile(Path.Combine(CacheDirectoryPath, entry.Value.Cache)))
                    {
                        fileCaches.RemoveById(entry.Key);

                        saved = true;
                    }
                }

                if (saved)
                    SaveFileCaches();

                // The set of files to keep holds every referenced cache file plus the two index
                // files, compared ignoring case. Subdirectories are not visited.
                var garbages = fileCaches.Values.Select(entry => Path.Combine(CacheDirectoryPath, entry.Cache)).ToHashSet(StringComparer.OrdinalIgnoreCase);
                garbages.Add(CacheEntriesFilePath);
                garbages.Add(LockEntriesFilePath);

                foreach (var path in Directory.GetFiles(CacheDirectoryPath, "*", SearchOption.TopDirectoryOnly))
                {
                    if (!garbages.Contains(path))
                        DeleteFile(path);
                }

                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Releases the shared map and the locks without unlocking files or deleting anything; Close
    /// does those steps first.
    /// </summary>
    public void Dispose()
    {
        shardMemory?.Dispose();
        shardMemoryAccessor?.Dispose();

        fileCachesAsyncLockContext?.Dispose();
        fileLocksAsyncLockContext?.Dispose();
        metadataAsyncLockContext?.Dispose();
    }

    #endregion

    #region Helper method

    /// <summary>
    /// Returns false instead of throwing. A file that is already gone counts as deleted, because
    /// File.Delete does not fail on a missing file.
    /// </summary>
    private static bool DeleteFile(string path)
    {
        var retry = 0;
        while (true)
        {
            try
            {
                File.Delete(path);

                return true;
            }
            catch (IOException exception)
            {
                // https://learn.microsoft.com/en-us/windows/win32/debug/system-error-codes--32000-32999-
                const uint FILE_ERROR = 0x80070000;
                const uint ERROR_SHARING_VIOLATION = 0x00000020;
                const uint ERROR_LOCK_VIOLATION = 0x00000021;

                if (retry >= 10)
                    return false;

                if ((uint)exception.HResult >> 16 != FILE_ERROR >> 16)
                    return false;

                var code = (uint)exception.HResult & 0x0000FFFF;
                if (code != ERROR_SHARING_VIOLATION && code != ERROR_LOCK_VIOLATION)
                    return false;

                retry++;

                Thread.Sleep(500);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Deletes recursively with the same retry rule. An IOException that is not a sharing or lock
    /// violation, such as a missing directory, returns false.
    /// </summary>
    private static bool DeleteDirectory(string path)
    {
        var retry = 0;
        while (true)
        {
            try
            {
                Directory.Delete(path, true);

                return true;
            }
            catch (IOException exception)
            {
                // https://learn.microsoft.com/en-us/windows/win32/debug/system-error-codes--32000-32999-
                const uint FILE_ERROR = 0x80070000;
                const uint ERROR_SHARING_VIOLATION = 0x00000020;
                const uint ERROR_LOCK_VIOLATION = 0x00000021;

                if (retry >= 10)
                    return false;

                if ((uint)exception.HResult >> 16 != FILE_ERROR >> 16)
                    return false;

                var code = (uint)exception.HResult & 0x0000FFFF;
                if (code != ERROR_SHARING_VIOLATION && code != ERROR_LOCK_VIOLATION)
                    return false;

                retry++;

                Thread.Sleep(500);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    #endregion

    #region CacheEntry class

    /// <summary>
    /// One row of Cache.json, serialized by property name.
    /// </summary>
    private class CacheEntry
    {
        public string Service { get; set; }

        public string Id { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Path of the cache file, relative to CacheDirectoryPath.
        /// </summary>
        public string Cache { get; set; }

        /// <summary>
        /// Compared ordinally with the remote file's hash; any difference forces a new download.
        /// </summary>
        public string Hash { get; set; }

        public DateTimeOffset ModifiedAt { get; set; }

        /// <summary>
        /// Set on each cache hit and update. CollectGarbage removes entries whose value is not
        /// later than its cutoff.
        /// </summary>
        public DateTimeOffset AccessedAt { get; set; }
    }

    #endregion

    #region LockEntry class

    /// <summary>
    /// One row of Lock.json. Service and Id rebuild its key and drive UnlockFileAll.
    /// </summary>
    private class LockEntry
    {
        public string Service { get; set; }

        public string Id { get; set; }

        public string Path { get; set; }
    }

    #endregion

    #region FileResult class

    /// <summary>
    /// Pairs resolved metadata with the full path of its cache file, so the wrappers can return
    /// either.
    /// </summary>
    private class FileResult
    {
        public IFile Metadata { get; set; }

        public string Cache { get; set; }
    }

    #endregion

    #region FileCaches class

    /// <summary>
    /// Two dictionaries over the same CacheEntry objects, one keyed by service//id and one by
    /// service//path. Keys are compared exactly, with case.
    /// </summary>
    private class FileCaches
    {
        private readonly Dictionary<string, CacheEntry> idDic = new Dictionary<string, CacheEntry>();

        private readonly Dictionary<string, CacheEntry> pathDic = new Dictionary<string, CacheEntry>();

        /// <summary>
        /// Enumerates the id index, which is the set that SaveFileCaches writes and CollectGarbage
        /// keeps.
        /// </summary>
        public ICollection<CacheEntry> Values => idDic.Values;

        /// <summary>
        /// Overwrites any earlier entry under either key, without removing that entry's other key.
        /// </summary>
        public void Add(string idKey, string pathKey, CacheEntry entry)
        {
            idDic[idKey] = entry;
            pathDic[pathKey] = entry;
        }

        public bool TryGetById(string idKey, out CacheEntry entry)
        {
            return idDic.TryGetValue(idKey, out entry);
        }

        public bool TryGetByPath(string pathKey, out CacheEntry entry)
        {
            return pathDic.TryGetValue(pathKey, out entry);
        }

        public KeyValuePair<string, CacheEntry>[] ToArrayById()
        {
            return idDic.ToArray();
        }

        public KeyValuePair<string, CacheEntry>[] ToArrayByPath()
        {
            return pathDic.ToArray();
        }

        /// <summary>
        /// Rebuilds the path key from the entry's own Service and Path. The path index item is
        /// removed only if those still match the key the entry was added under.
        /// </summary>
        public void RemoveById(string idKey)
        {
            if (idDic.TryGetValue(idKey, out var entry))
            {
                idDic.Remove(idKey);

                var pathKey = CloudStorageFileManager.GetCombinedKey(entry.Service, entry.Path);
                pathDic.Remove(pathKey);
            }
        }

        /// <summary>
        /// Mirrors RemoveById; the id key comes from the entry's Service and Id.
        /// </summary>
        public void RemoveByPath(string pathKey)
        {
            if (pathDic.TryGetValue(pathKey, out var entry))
            {
                pathDic.Remove(pathKey);

                var idKey = CloudStorageFileManager.GetCombinedKey(entry.Service, entry.Id);
                idDic.Remove(idKey);
            }
        }

        public void Clear()
        {
            idDic.Clear();
            pathDic.Clear();
        }
    }

    #endregion
}
