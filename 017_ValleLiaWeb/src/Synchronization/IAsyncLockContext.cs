/*
 * Disposable lock context with synchronous and asynchronous waits. The overloads taking a timeout
 * return bool, and the async ones can also take a cancellation token. The overloads without a
 * timeout return no result. Release is a separate member from Dispose.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace ValleLia.Web.Synchronization
{
    public interface IAsyncLockContext : IDisposable
    {
        void Wait();
        bool Wait(int timeout);
        bool Wait(TimeSpan timeout);
        Task WaitAsync();
        Task WaitAsync(CancellationToken cancellationToken);
        Task<bool> WaitAsync(int timeout);
        Task<bool> WaitAsync(int timeout, CancellationToken cancellationToken);
        Task<bool> WaitAsync(TimeSpan timeout);
        Task<bool> WaitAsync(TimeSpan timeout, CancellationToken cancellationToken);
        void Release();
    }
}
