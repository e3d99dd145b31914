using System;

namespace ValleLia.Web
{
    /// <summary>
    /// Progress that a screen can watch: each report is kept and announced by
    /// <see cref="ProgressChanged"/>.
    /// </summary>
    public class HttpProgressObservable : IHttpProgress
    {
        public long Current { get; private set; }

        public long Max { get; private set; }

        public event EventHandler ProgressChanged;

        public void Report(long current, long max)
        {
            Current = current;
            Max = max;
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
