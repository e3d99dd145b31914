/*
 * Implements the same lock context on an in-process SemaphoreSlim with one slot, so it guards only
 * threads of this process. Every wait maps straight onto the SemaphoreSlim, and a release that
 * would exceed one slot is reported as InvalidOperationException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.Synchronization
{
    public sealed class AsyncLockContextSlim : IAsyncLockContext
    {
        private readonly SemaphoreSlim semaphore;


        public AsyncLockContextSlim()
        {
            // Initial and maximum count 1: one holder at a time, and a second Release without a
            // wait overflows.
            this.semaphore = new SemaphoreSlim(1, 1);
        }


        public void Wait()
        {
            this.semaphore.Wait();
        }


        /// <summary>
        /// Returns false when the timeout passes without the slot, leaving the lock untouched.
        /// </summary>
        public bool Wait(int timeout)
        {
            return this.semaphore.Wait(timeout);
        }


        public bool Wait(TimeSpan timeout)
        {
            return this.semaphore.Wait(timeout);
        }


        public Task WaitAsync()
        {
            return this.semaphore.WaitAsync();
        }


        public Task WaitAsync(CancellationToken cancellationToken)
        {
            return this.semaphore.WaitAsync(cancellationToken);
        }


        public Task<bool> WaitAsync(int timeout)
        {
            return this.semaphore.WaitAsync(timeout);
        }


        public Task<bool> WaitAsync(int timeout, CancellationToken cancellationToken)
        {
            return this.semaphore.WaitAsync(timeout, cancellationToken);
        }


        public Task<bool> WaitAsync(TimeSpan timeout)
        {
            return this.semaphore.WaitAsync(timeout);
        }


        public Task<bool> WaitAsync(TimeSpan timeout, CancellationToken cancellationToken)
        {
            return this.semaphore.WaitAsync(timeout, cancellationToken);
        }


        public void Release()
        {
            try
            {
                this.semaphore.Release();
            }
            catch (SemaphoreFullException ex)
            {
                // Matches AsyncLockContext, so callers see the same exception type whichever
                // implementation backs the interface.
                throw new InvalidOperationException(message: null, ex);
            }
        }

        public void Dispose()
        {
            this.semaphore?.Dispose();
        }
    }
}
