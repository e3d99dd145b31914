/*
 * Keeps one file's value in step across processes: a named semaphore derived from the path
 * serializes access between processes, a SemaphoreSlim serializes calls on this instance, and an
 * 8-byte shared-memory counter records a version. Writes replace the file through WriteAsyncCore
 * and bump the counter; reads return the cached value while the counter still matches and
 * otherwise reload through ReadAsyncCore. EnterLock and ExitLock let a caller hold the
 * cross-process lock across several reads and writes, which then skip taking it themselves.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
 
namespace ValleLia.Web.Synchronization
{
    public abstract class SharedFile<T> : IDisposable
    {
        /// <summary>
        /// The shared memory holds just the version counter, one 64-bit value at offset 0.
        /// </summary>
        private const long ShardMemorySize = 8;     // 8 bytes
        private const long ShardMemoryVersionOffset = 0;    // version 0 (8 bytes)
        private readonly IAsyncLockContext globalLockContext;
        private readonly IAsyncLockContext localLockContext;
        /// <summary>
        /// True while this instance holds the global lock, whether through EnterLock or inside a
        /// read or write; it is only changed under the local lock.
        /// </summary>
        private bool locked;
        private readonly MemoryMappedFile sharedMemory;
        private readonly MemoryMappedViewAccessor sharedMemoryAccessor;
        /// <summary>
        /// Version the cached value belongs to; -1 means nothing has been loaded yet.
        /// </summary>
        private long cachedVersion;
        private T cachedValue;


        public string Path { get; }


        protected SharedFile(string path)
        {
            this.Path = path ?? throw new ArgumentNullException(nameof(path));

            // Every instance built for the same path, in any process, derives the same key and so
            // opens the same semaphore and shared memory.
            var uniqueKey = GetUniqueKey(path);

            this.globalLockContext = new AsyncLockContext($"Rebro/SharedFile/{uniqueKey}/Lock");
            this.localLockContext = new AsyncLockContextSlim();
            this.locked = false;
            this.sharedMemory = MemoryMappedFile.CreateOrOpen($"Rebro/SharedFile/{uniqueKey}/Version", ShardMemorySize);
            this.sharedMemoryAccessor = sharedMemory.CreateViewAccessor(ShardMemoryVersionOffset, ShardMemorySize);
            this.cachedVersion = -1;
            this.cachedValue = default;
        }


        protected abstract Task<T> ReadAsyncCore(Stream stream, CancellationToken cancellationToken);
        protected abstract Task WriteAsyncCore(Stream stream, T value, CancellationToken cancellationToken);


        public T Read()
        {
            return ReadAsync().WaitAndUnwrapException();
        }


        public Task<T> ReadAsync()
        {
            return ReadAsync(CancellationToken.None);
        }


        public async Task<T> ReadAsync(CancellationToken cancellationToken)
        {
            using (await this.localLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                // Fast path: if no write has bumped the shared counter since this value was
                // cached, return it without touching the file or the global lock.
                if (this.sharedMemoryAccessor.ReadInt64(ShardMemoryVersionOffset + 0) == this.cachedVersion)
                    return this.cachedValue;

                // Returns false when EnterLock already holds the global lock for this instance;
                // then the finally block must not release it.
                var locking = await this.EnterLockAsyncCore(cancellationToken).ConfigureAwait(false);

                try
                {
                    using (var stream = new FileStream(this.Path, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                    {
                        // Read under the global lock and before the content, so no writer can bump
                        // the counter in between and the cached version matches the content read.
                        var version = this.sharedMemoryAccessor.ReadInt64(ShardMemoryVersionOffset + 0);
                        var value = await this.ReadAsyncCore(stream, cancellationToken).ConfigureAwait(false);
                        this.cachedValue = value;
                        this.cachedVersion = version;
                        return value;
                    }
                }
                finally
                {
                    if (locking)
                    {
                        this.ExitLockCore();
                    }
                }
            }
        }


        public void Write(T value)
        {
            this.WriteAsync(value).WaitAndUnwrapException();
        }


        public Task WriteAsync(T value)
        {
            return this.WriteAsync(value, CancellationToken.None);
        }


        public async Task WriteAsync(T value, CancellationToken cancellationToken)
        {
            using (await this.localLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                var locking = await this.EnterLockAsyncCore(cancellationToken).ConfigureAwait(false);

                try
                {
                    // FileMode.Create truncates the old content, and FileShare.None keeps other
                    // openers out until the new value is written.
                    using (var stream = new FileStream(this.Path, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await this.WriteAsyncCore(stream, value, cancellationToken).ConfigureAwait(false);
                        // Add returns the incremented counter, e.g. 4 becomes 5; other instances
                        // see 5 differ from their cached 4 and reload on their next read, while
                        // this instance keeps 5 with the written value.
                        this.cachedVersion = sharedMemoryAccessor.Add(ShardMemoryVersionOffset + 0, 1);
                        this.cachedValue = value;
                    }
                }
                finally
                {
                    if (locking)
                    {
                        this.ExitLockCore();
                    }
                }
            }
        }


        public void EnterLock()
        {
            this.EnterLockAsync().WaitAndUnwrapException();
        }


        public Task EnterLockAsync()
        {
            return this.EnterLockAsync(CancellationToken.None);
        }


        public async Task EnterLockAsync(CancellationToken cancellationToken)
        {
            using (await this.localLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                if (await this.EnterLockAsyncCore(cancellationToken).ConfigureAwait(false))
                    return;
            }

            // Reached only when this instance already held the global lock, so nested EnterLock
            // calls are rejected rather than counted.
            throw new InvalidOperationException();
        }


        private async Task<bool> EnterLockAsyncCore(CancellationToken cancellationToken)
        {
            if (this.locked)
                return false;

            // The flag is set only after the wait succeeds; a cancelled wait throws and leaves it
            // false.
            await this.globalLockContext.WaitAsync(cancellationToken).ConfigureAwait(false);

            this.locked = true;
            return true;
        }


        public void ExitLock()
        {
            this.ExitLockAsync().WaitAndUnwrapException();
        }


        public Task ExitLockAsync()
        {
            return this.ExitLockAsync(CancellationToken.None);
        }


        public async Task ExitLockAsync(CancellationToken cancellationToken)
        {
            using (await this.localLockContext.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                if (this.ExitLockCore())
                    return;
            }

            // Reached when ExitLock is called without a held lock.
            throw new InvalidOperationException();
        }


        private bool ExitLockCore()
        {
            if (!this.locked)
                return false;

            this.globalLockContext.Release();

            this.locked = false;
            return true;
        }


        public void Dispose()
        {
            this.globalLockContext?.Dispose();
            this.localLockContext?.Dispose();
            this.sharedMemory?.Dispose();
            this.sharedMemoryAccessor?.Dispose();
        }


        private static string GetUniqueKey(string path)
        {
            char ToHexChar(int value)
            {
                if (value <= 9)
                    return (char)('0' + value);
                else
                    return (char)('A' + value - 10);
            }

            // The key is the SHA-256 of the lowercased UTF-8 path in uppercase hex, 64 characters
            // long, so paths differing only in letter case share one key.
            using (var algorithm = System.Security.Cryptography.SHA256.Create())
            {
                var bytes = Encoding.UTF8.GetBytes(path.ToLowerInvariant());
                var hashcode = algorithm.ComputeHash(bytes);

                char[] result = new char[hashcode.Length * 2];

                for (int i = 0; i < hashcode.Length; ++i)
                {
                    // Each byte yields two digits, high nibble first: 171 gives 171 / 16 = 10 ->
                    // 'A' and 171 % 16 = 11 -> 'B', so "AB".
                    result[(i * 2) + 0] = ToHexChar(hashcode[i] / 16);
                    result[(i * 2) + 1] = ToHexChar(hashcode[i] % 16);
                }

                return new string(result);
            }
        }
    }
}
