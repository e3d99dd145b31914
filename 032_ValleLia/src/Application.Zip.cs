/*
 * Packs a whole folder into a zip file with DotNetZip and unpacks one back, with an optional
 * password, while moving the shared ProgressBar once per entry. It also turns a file into base64
 * text of its zlib-compressed bytes and writes that text back out as the file. The shorter
 * Compress and Decompress overloads use the full 0 to 100 range and neither start nor end a bar,
 * so they only move a bar the caller already has up. Report changes nothing while
 * ProgressBar.Enabled is false. Zip failures are shown through Message.Error and return false,
 * while the zlib pair returns false without a message.
 */
using System;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// Zip archives of whole folders, with a password when one is given, and zlib data held as
        /// text. While a job's progress bar is up, the work moves it from startPosition to
        /// endPosition.
        /// </summary>
        public static class Zip
        {
            public static bool Compress(string folder, string zipFileName, string password, string message)
            {
                return Compress(folder, zipFileName, password, message, 0, 100, false, false);
            }

            public static bool Compress(string folder, string zipFileName, string password, string message, int startPosition, int endPosition)
            {
                return Compress(folder, zipFileName, password, message, startPosition, endPosition, false, false);
            }

            /// <summary>With progress set the job's bar is started here, and with endProgress set it is ended here.</summary>
            public static bool Compress(string folder, string zipFileName, string password, string message, int startPosition, int endPosition, bool progress, bool endProgress)
            {
                if (progress)
                {
                    ProgressBar.Start(false, message, 0, 100, 1, 1);
                }
                try
                {
                    // Entry names are encoded as UTF-8, so names outside ASCII keep their
                    // characters in the archive.
                    using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8))
                    {
                        if (!string.IsNullOrEmpty(password))
                        {
                            // This is set before AddDirectory, so every entry added afterwards
                            // takes the password. A null or empty password leaves the archive
                            // unencrypted.
                            zip.Password = password;
                        }
                        // An empty path in the archive puts the folder's contents at the archive
                        // root instead of under a folder named after it.
                        zip.AddDirectory(folder, string.Empty);
                        zip.SaveProgress += (sender, e) =>
                        {
                            // This fires only after each entry is written and only when the total
                            // is known. Example: start 20, end 60, with 3 of 4 entries saved,
                            // gives 20 + 40 * 3 / 4 = 50.
                            if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry && e.EntriesTotal > 0)
                            {
                                Report(startPosition, endPosition, e.EntriesSaved, e.EntriesTotal);
                            }
                        };
                        zip.Save(zipFileName);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Message.Error(ex.Message);
                    return false;
                }
                finally
                {
                    // The bar is closed only when this call opened it and was also asked to end
                    // it. With progress set and endProgress clear, the bar stays up so a following
                    // step can continue from endPosition.
                    if (progress && endProgress)
                    {
                        ProgressBar.End();
                    }
                }
            }

            public static bool Decompress(string zipFileName, string folder, string password, string message)
            {
                return Decompress(zipFileName, folder, password, message, 0, 100);
            }

            public static bool Decompress(string zipFileName, string folder, string password, string message, int startPosition, int endPosition)
            {
                try
                {
                    // This method never starts or ends a bar and only moves one the caller has up.
                    using (ZipFile zip = ZipFile.Read(zipFileName))
                    {
                        if (!string.IsNullOrEmpty(password))
                        {
                            zip.Password = password;
                        }
                        int done = 0;
                        int total = zip.Count;
                        // Every entry's resolved target path is checked against this full path as
                        // a prefix, compared without regard to case.
                        string root = Path.GetFullPath(folder);
                        foreach (ZipEntry entry in zip)
                        {
                            // An entry whose name climbs out of the folder is not written.
                            string target = Path.GetFullPath(Path.Combine(root, entry.FileName));
                            if (target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                            {
                                // The entry is written under root at its own stored path, and a
                                // file already there is replaced without asking.
                                entry.Extract(root, ExtractExistingFileAction.OverwriteSilently);
                            }
                            // Skipped entries are counted too, so the last call has done == total
                            // and sets the bar to exactly endPosition.
                            Report(startPosition, endPosition, ++done, total);
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Message.Error(ex.Message);
                    return false;
                }
            }

            /// <summary>The file's bytes, zlib compressed and written as base64 text.</summary>
            public static bool CompressZlib(string fileName, ref string data)
            {
                try
                {
                    // The whole file is read into memory. data is assigned only after reading,
                    // compressing and encoding all succeed, so on any failure it keeps its old
                    // value.
                    data = Convert.ToBase64String(ZlibStream.CompressBuffer(File.ReadAllBytes(fileName)));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>Writes the file that CompressZlib made the text from.</summary>
            public static bool DecompressZlib(string data, string fileName)
            {
                try
                {
                    // Bad base64 or a corrupt zlib stream throws before WriteAllBytes runs, so no
                    // file is created in that case.
                    File.WriteAllBytes(fileName, ZlibStream.UncompressBuffer(Convert.FromBase64String(data)));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            private static void Report(int startPosition, int endPosition, int done, int total)
            {
                if (ProgressBar.Enabled && total > 0)
                {
                    // The multiplication comes before the integer division, so precision is kept.
                    // Example: start 0, end 100, 1 of 3 gives 100 * 1 / 3 = 33.
                    ProgressBar.Set(startPosition + (endPosition - startPosition) * done / total);
                }
            }
        }
    }
}
