/*
 * Wraps another request body so that sending it reports progress: the constructor copies the inner
 * headers, and serialization streams the inner content through an HttpProgressStream that reports
 * bytes written.
 */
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
        private readonly HttpContent content;
        private readonly IHttpProgress progress;

        public HttpProgressContent(HttpContent content, IHttpProgress progress)
        {
            this.content = content ?? throw new ArgumentNullException(nameof(content));
            this.progress = progress;
            // Headers are copied once, so later changes to the inner content's headers are not
            // seen.
            foreach (var header in content.Headers)
            {
                Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // Only this first report gives the known length; later reports come from the stream
            // and carry -1 as the maximum.
            progress?.Report(0, content.Headers.ContentLength ?? -1);
            // leaveOpen keeps the stream open because it belongs to the caller of
            // SerializeToStreamAsync.
            using (var progressStream = new HttpProgressStream(stream, null, progress, leaveOpen: true))
            {
                await content.CopyToAsync(progressStream).ConfigureAwait(false);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            var contentLength = content.Headers.ContentLength;
            length = contentLength ?? -1;
            return contentLength.HasValue;
        }

        /// <summary>
        /// This content owns the inner one and disposes it along with itself.
        /// </summary>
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
