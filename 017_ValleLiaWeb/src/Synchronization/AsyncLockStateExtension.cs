/*
 * Turns a lock context into a scope: each Lock or LockAsync waits on the context and returns an
 * AsyncLockState whose Dispose releases it, so a using block releases the lock when it ends. The
 * timeout overloads throw TimeoutException instead of returning false, so a state object exists
 * only when the lock was taken.
 */
using System;
using System.Threading.Tasks;

namespace ValleLia.Web.Synchronization
{
    /// <summary>
    /// Each Dispose call releases the context once, so a state should be disposed exactly once.
    /// </summary>
    public sealed class AsyncLockState : IDisposable
    {
        public IAsyncLockContext Context { get; }


        internal AsyncLockState(IAsyncLockContext context)
        {
            this.Context = context;
        }


        public void Dispose()
        {
            this.Context?.Release();
        }
    }


    public static class AsyncLockContextExtension
    {
        public static AsyncLockState Lock(this IAsyncLockContext context)
        {
            context.Wait();
            return new AsyncLockState(context);
        }


        public static AsyncLockState Lock(this IAsyncLockContext context, int timeout)
        {
            if (context.Wait(timeout))
                return new AsyncLockState(context);

            // Reaching here means the wait timed out and nothing was acquired, so there is nothing
            // to release.
            throw new TimeoutException();
        }


        public static AsyncLockState Lock(this IAsyncLockContext context, TimeSpan timeout)
        {
            if (context.Wait(timeout))
                return new AsyncLockState(context);

            throw new TimeoutException();
        }


        public static async Task<AsyncLockState> LockAsync(this IAsyncLockContext context)
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context.
            await context.WaitAsync().ConfigureAwait(false);
            return new AsyncLockState(context);
        }


        public static async Task<AsyncLockState> LockAsync(
            this IAsyncLockContext context, System.Threading.CancellationToken cancellationToken)
        {
            // If the token is cancelled during the wait, the exception from WaitAsync propagates
            // and no state is returned.
            await context.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new AsyncLockState(context);
        }


        public static async Task<AsyncLockState> LockAsync(this IAsyncLockContext context, int timeout)
        {
            if (await context.WaitAsync(timeout).ConfigureAwait(false))
                return new AsyncLockState(context);

            throw new TimeoutException();
        }


        public static async Task<AsyncLockState> LockAsync(
            this IAsyncLockContext context, int timeout, System.Threading.CancellationToken cancellationToken)
        {
            // Cancellation throws from the wait, while an elapsed timeout returns false and turns
            // into TimeoutException below.
            if (await context.WaitAsync(timeout, cancellationToken).ConfigureAwait(false))
                return new AsyncLockState(context);

            throw new TimeoutException();
        }


        public static async Task<AsyncLockState> LockAsync(this IAsyncLockContext context, TimeSpan timeout)
        {
            if (await context.WaitAsync(timeout).ConfigureAwait(false))
                return new AsyncLockState(context);

            throw new TimeoutException();
        }


        public static async Task<AsyncLockState> LockAsync(
            this IAsyncLockContext context, TimeSpan timeout,
            System.Threading.CancellationToken cancellationToken)
        {
            if (await context.WaitAsync(timeout, cancellationToken).ConfigureAwait(false))
                return new AsyncLockState(context);

            throw new TimeoutException();
        }
    }
}
