/*
 * A pass-through stream: every call goes to the inner stream, and reads and writes also add to
 * running totals that are reported after each operation. Read totals are reported with the inner
 * length as the maximum when the inner stream can seek, else -1. Write totals are always reported
 * with -1. Disposal closes the inner stream unless leaveOpen was set.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web
{
    /// <summary>
    /// A stream over another that reports the bytes read through it to one progress and the bytes
    /// written through it to another. Either may be null. The maximum reported is the inner
    /// stream's length when it can tell, else -1.
    /// </summary>
    public class HttpProgressStream : Stream
    {
        private readonly Stream inner;
        private readonly IHttpProgress readProgress;
        private readonly IHttpProgress writeProgress;
        private readonly bool leaveOpen;
        private long read;
        private long written;

        public HttpProgressStream(Stream inner, IHttpProgress readProgress, IHttpProgress writeProgress, bool leaveOpen = false)
        {
            this.inner = inner ?? throw new ArgumentNullException(nameof(inner));
            this.readProgress = readProgress;
            this.writeProgress = writeProgress;
            this.leaveOpen = leaveOpen;
        }

        /// <summary>
        /// Evaluated at every report, so a non-seekable inner stream such as a network stream gives
        /// -1 each time.
        /// </summary>
        private long Max => inner.CanSeek ? inner.Length : -1;

        public override bool CanRead => inner.CanRead;
        public override bool CanSeek => inner.CanSeek;
        public override bool CanWrite => inner.CanWrite;
        public override long Length => inner.Length;

        /// <summary>
        /// Setting the position or seeking changes neither total; the totals count bytes moved, not
        /// offsets.
        /// </summary>
        public override long Position
        {
            get => inner.Position;
            set => inner.Position = value;
        }

        public override void Flush() => inner.Flush();

        public override Task FlushAsync(CancellationToken cancellationToken) => inner.FlushAsync(cancellationToken);

        public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);

        public override void SetLength(long value) => inner.SetLength(value);

        public override int Read(byte[] buffer, int offset, int count)
        {
            var n = inner.Read(buffer, offset, count);
            // A read of 0 bytes at the end of the stream still reports, repeating the last total.
            OnRead(n);
            return n;
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            var n = await inner.ReadAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
            OnRead(n);
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            inner.Write(buffer, offset, count);
            // The full count is added, since a completed Write has written all of it: writes of
            // 4096 and then 100 bytes report 4096 and then 4196.
            OnWritten(count);
        }

        public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            await inner.WriteAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
            OnWritten(count);
        }

        private void OnRead(int n)
        {
            read += n;
            readProgress?.Report(read, Max);
        }

        private void OnWritten(int n)
        {
            written += n;
            writeProgress?.Report(written, -1);
        }

        protected override void Dispose(bool disposing)
        {
            // With leaveOpen the inner stream stays open for its owner, and only this wrapper is
            // released.
            if (disposing && !leaveOpen)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
