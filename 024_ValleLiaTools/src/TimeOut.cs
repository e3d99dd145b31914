/*
 * Checks whether a directory or file exists without waiting longer than a given number of seconds.
 * Each call starts a worker that runs the check and polls its Completed flag every 100 ms. It
 * gives up and returns false once the time is passed, so a timeout reads the same as a path that
 * does not exist.
 */
using System;
using System.IO;
using System.Threading;

namespace ValleLia.Tools
{
    public class TimeOut
    {
        public static bool ExistsDirectory(string path, double secondsTimeout)
        {
            // The clock starts before the worker is launched, so startup time counts against the
            // limit. With secondsTimeout 2, the loop sleeps about 20 times before giving up.
            DateTime now = DateTime.Now;

            ExistsDirectoryBackgroundWorker existsDirectoryBackgroundWorker = new ExistsDirectoryBackgroundWorker();
            existsDirectoryBackgroundWorker.Path = path;
            existsDirectoryBackgroundWorker.RunWorkerAsync();

            // A worker that has already finished skips the sleep and returns at once.
            if (existsDirectoryBackgroundWorker.Completed == false)
            {
                do
                {
                    if ((DateTime.Now - now).TotalSeconds > secondsTimeout)
                        return false;

                    Thread.Sleep(100);
                }
                while (existsDirectoryBackgroundWorker.Completed == false);
            }

            return existsDirectoryBackgroundWorker.Result;
        }

        public static bool ExistsFile(string path, double secondsTimeout)
        {
            DateTime now = DateTime.Now;

            ExistsFileBackgroundWorker existsFileBackgroundWorker = new ExistsFileBackgroundWorker();
            existsFileBackgroundWorker.Path = path;
            existsFileBackgroundWorker.RunWorkerAsync();

            // Same flow as ExistsDirectory, with a file check.
            if (existsFileBackgroundWorker.Completed == false)
            {
                do
                {
                    if ((DateTime.Now - now).TotalSeconds > secondsTimeout)
                        return false;

                    Thread.Sleep(100);
                }
                while (existsFileBackgroundWorker.Completed == false);
            }

            return existsFileBackgroundWorker.Result;
        }
    }
}
