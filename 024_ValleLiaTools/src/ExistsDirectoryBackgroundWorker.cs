/*
 * Checks on a worker thread whether the directory at Path exists, leaving the answer in Result and
 * then setting Completed for pollers.
 */
using System.ComponentModel;
using System.IO;
namespace ValleLia.Tools
{
    public class ExistsDirectoryBackgroundWorker : BackgroundWorker
    {
        public string Path;
        public bool Result;
        public bool Completed;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);
            this.Result = System.IO.Directory.Exists(this.Path);
            this.Completed = true;
        }
    }
}
