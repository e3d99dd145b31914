namespace ValleLia {
    using System;
    using System.IO;
    using System.Text;

    public partial class ToMultiExportInfo {
        /// <summary>
        /// Appends a line to the log file named by "-L:" (nothing is written without one); the
        /// first line of a run starts the file anew with the time the run began.
        /// </summary>
        private void WriteLogCore(string message) {
            if (string.IsNullOrEmpty(this.logPath)) {
                return;
            }
            using (StreamWriter writer = new StreamWriter(this.logPath, this.writtenLog, Encoding.UTF8)) {
                if (!this.writtenLog) {
                    writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                }
                writer.WriteLine(message);
            }
            this.writtenLog = true;
        }
    }
}
