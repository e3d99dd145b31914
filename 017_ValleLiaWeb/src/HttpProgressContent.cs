using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValleLia.Web
{
    /// <summary>
    /// A request body that sends another one and reports the bytes sent. It takes the inner
    /// content's headers; headers added to it afterwards go with the request.
    /// </summary>
    public class HttpProgressContent : HttpContent
    {
        private const int BufferSize = 81920;
        private readonly HttpContent content;
        private readonly IHttpProgress progress;

        public HttpProgressContent(HttpContent content, IHttpProgress progress)
        {
            this.content = content ?? throw new ArgumentNullException(nameof(content));
            this.progress = progress;
            foreach (var header in content.Headers)
            {
                Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var length = content.Headers.ContentLength ?? -1;
            using (var source = await content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                var buffer = new byte[BufferSize];
                long sent = 0;
                progress?.Report(0, length);
                int n;
                while ((n = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, n).ConfigureAwait(false);
                    sent += n;
                    progress?.Report(sent, length);
                }
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            var contentLength = content.Headers.ContentLength;
            length = contentLength ?? -1;
            return contentLength.HasValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
