namespace ValleLia.Web
{
    /// <summary>
    /// Turns the byte counts of one part of a transfer into counts of the whole: the part starts at
    /// an offset, and the whole has a known length (when it is not known, the part's own maximum
    /// is passed on, or -1).
    /// </summary>
    public class HttpProgressWrapper : IHttpProgress
    {
        private readonly IHttpProgress progress;
        private readonly long offset;
        private readonly long? total;

        public HttpProgressWrapper(IHttpProgress progress, long? total)
            : this(progress, 0, total)
        {
        }

        public HttpProgressWrapper(IHttpProgress progress, long offset, long? total)
        {
            this.progress = progress;
            this.offset = offset;
            this.total = total;
        }

        public void Report(long current, long max)
        {
            progress?.Report(offset + current, total ?? (max >= 0 ? offset + max : -1));
        }
    }
}
