/*
 * Checks on a worker thread whether the file at Path exists, leaving the answer in Result and then
 * setting Completed for pollers.
 */
using System.ComponentModel;
using System.IO;

namespace ValleLia.Tools
{
    public class ExistsFileBackgroundWorker : BackgroundWorker
    {
        public string Path;
        public bool Result;
        public bool Completed;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);
            this.Result = System.IO.File.Exists(this.Path);
            this.Completed = true;
        }
    }
}
