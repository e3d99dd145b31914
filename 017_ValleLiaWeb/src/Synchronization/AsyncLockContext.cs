/*
 * Implements the lock context on a semaphore with one slot, named when a name is given so every
 * process opening that name shares the same lock. Waits map onto the semaphore, the asynchronous
 * ones through the WaitHandle extensions, and a release without a matching wait surfaces as
 * InvalidOperationException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.Synchronization
{
    public sealed class AsyncLockContext : IAsyncLockContext
    {
        private readonly Semaphore semaphore;


        public AsyncLockContext()
        {
            // A count of 1 with maximum 1 makes it a mutual-exclusion lock; unlike a mutex, a
            // semaphore has no owning thread, so it can be released on another thread after an
            // await.
            this.semaphore = new Semaphore(1, 1);
        }


        public AsyncLockContext(string name)
        {
            this.semaphore = new Semaphore(1, 1, name);
        }


        public void Wait()
        {
            this.semaphore.WaitOne();
        }


        public bool Wait(int timeout)
        {
            return this.semaphore.WaitOne(timeout);
        }


        public bool Wait(TimeSpan timeout)
        {
            return this.semaphore.WaitOne(timeout);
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
                // Releasing past the maximum of one means there was no matching wait; the error is
                // rethrown as InvalidOperationException with the original inside.
                throw new InvalidOperationException(message: null, ex);
            }
        }

        public void Dispose()
        {
            this.semaphore?.Dispose();
        }
    }
}
