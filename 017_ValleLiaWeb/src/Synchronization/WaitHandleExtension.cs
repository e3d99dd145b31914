/*
 * Adapts a WaitHandle to a Task<bool> so it can be awaited: true when the handle is signaled,
 * false on timeout, a cancelled task when the token fires. Every overload funnels into the
 * TimeSpan-and-token version, with an infinite timeout where none is given.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.Synchronization
{
    public static class WaitHandleExtension
    {
        public static Task<bool> WaitAsync(this WaitHandle waitHandle)
        {
            return waitHandle.WaitAsync(Timeout.InfiniteTimeSpan, CancellationToken.None);
        }


        public static Task<bool> WaitAsync(this WaitHandle waitHandle, CancellationToken cancellationToken)
        {
            return waitHandle.WaitAsync(Timeout.InfiniteTimeSpan, cancellationToken);
        }


        public static Task<bool> WaitAsync(this WaitHandle waitHandle, int timeout)
        {
            // Milliseconds become a TimeSpan, so -1 gives the same infinite wait as
            // Timeout.InfiniteTimeSpan.
            return waitHandle.WaitAsync(TimeSpan.FromMilliseconds(timeout), CancellationToken.None);
        }


        public static Task<bool> WaitAsync(this WaitHandle waitHandle, int timeout, CancellationToken cancellationToken)
        {
            return waitHandle.WaitAsync(TimeSpan.FromMilliseconds(timeout), cancellationToken);
        }


        public static Task<bool> WaitAsync(this WaitHandle waitHandle, TimeSpan timeout)
        {
            return waitHandle.WaitAsync(timeout, CancellationToken.None);
        }


        public static async Task<bool> WaitAsync(this WaitHandle waitHandle, TimeSpan timeout, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Zero-time probe: an already signaled handle is taken at once without registering a
            // pool wait.
            if (waitHandle.WaitOne(0))
                return true;

            // A zero timeout allows only that probe, so failing it means timeout.
            if (timeout == TimeSpan.Zero)
                return false;

            cancellationToken.ThrowIfCancellationRequested();

            var tcs = new TaskCompletionSource<bool>();

            using (var registration = cancellationToken.Register(state =>
            {
                ((TaskCompletionSource<bool>)state).TrySetCanceled();
            }, tcs))
            {
                // With executeOnlyOnce true the callback fires once, either when the handle is
                // signaled (result true) or when the timeout elapses (timedOut, result false).
                var handle = ThreadPool.RegisterWaitForSingleObject(waitHandle, (state, timedOut) =>
                 {
                     ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut);
                 }, tcs, timeout, true);

                try
                {
                    return await tcs.Task.ConfigureAwait(false);
                }
                finally
                {
                    // Unregistering on every exit frees the pool registration, including when
                    // cancellation ended the task before the handle was signaled.
                    handle.Unregister(null);
                }
            }
        }
    }
}
