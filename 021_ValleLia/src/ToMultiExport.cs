/*
 * Reads one or more command-list text files named on the command line, parses each line into a
 * drawing-export command, and groups the valid commands by the drawing file they act on, so a
 * caller can read them through Groups. ParseCommandLine drives the process: a "-L:" argument sets
 * the log path, and every other argument after the first is loaded as a list. Errors and per-line
 * problems are written to the log through WriteLogCore, and MyError also records the exit code
 * that ExitCode reports. The remaining classes are plain argument holders, and their drawing
 * filename serves as the group key.
 */
namespace ValleLia {
    using ValleLia;
    using ValleLia.Commands.Drawing;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using ValleLia.Tools;

    public partial class ToMultiExportInfo {
        /// <summary>
        /// Set only by MyError, so it stays 0 until an error is logged, and each later MyError call
        /// replaces the earlier value.
        /// </summary>
        private int exitCode;
        private string logPath;
        /// <summary>
        /// Path of the command-list file loaded most recently; ProcessBeginToLog and MyError print
        /// it.
        /// </summary>
        private string enumPath;

        /// <summary>
        /// Maps a drawing filename to its commands in file order. It uses the default string
        /// comparer, so keys that differ only in case form separate groups. Loading several lists
        /// adds to the same dictionary.
        /// </summary>
        private Dictionary<string, CmdLnInfos> cmdLnInfoDict;
        private bool writtenLog;
        public ToMultiExportInfo() {
            this.cmdLnInfoDict = new Dictionary<string, CmdLnInfos>();
        }

        public Dictionary<string, CmdLnInfos> Groups {
            get {
                return this.cmdLnInfoDict;
            }
        }

        public int ExitCode {
            get {
                return this.exitCode;
            }
        }

        /// <summary>
        /// Skips args[0] and does nothing with fewer than two arguments. Arguments are handled left
        /// to right, so a "-L:" switch placed after a list path is not yet set while that list
        /// loads. For {"x", "a.txt", "-L:log.txt"}, any MyError from a.txt prints "LogFile:
        /// (none)".
        /// </summary>
        public void ParseCommandLine(string[] args)
        {
            int argIndex;
            if (args.Length >= 2)
            {
                string str = "-L:";
                for (argIndex = 1; argIndex < args.Length; argIndex++)
                {
                    if (args[argIndex].StartsWith(str))
                    {
                        char[] chArray = new char[] { '"' };
                        string str2 = args[argIndex];
                        // Strips the "-L:" prefix and any surrounding double quotes, so
                        // -L:"log.txt" yields log.txt.
                        this.logPath = str2.Substring(str.Length).Trim(chArray);
                    }
                    else
                    {
                        LoadCommandList(args[argIndex]);
                    }
                }
            }
        }

        public void WriteLog(string message) {
            string str = message;
            this.WriteLogCore(str);
        }

        public void WriteLog(CmdLnInfo info, int resultCode) {
            // Right-aligns the result code to four characters and prints a one-based line number.
            // For example, resultCode 3 for "/ToPDF" at LineIndex 4 gives "   3 /ToPDF(5行目)".
            string message = string.Format("{0, 4} {1}({2}行目)", resultCode, info.Args[0], info.LineIndex + 1);
            this.WriteLogCore(message);
        }
        /// <summary>
        /// Logs an exception message against info's command and line, in the same form as the
        /// per-line parse errors.
        /// </summary>
        public void WriteExceptionLog(CmdLnInfo info, string message) {
            string str = string.Format("不明なエラー: {0}", message);
            this.WriteFatalErrorLogCore(info.Args[0], info.LineIndex, str);
        }

        public void ProcessBeginToLog() {
            string str2;
            // A separator of 22 dashes written before the begin marker.
            string message = new string('-', 0x16);
            this.WriteLogCore(message);
            str2 = string.Format("[{0}] Begin", this.enumPath);
            this.WriteLogCore(str2);
        }

        /// <summary>
        /// Prints the current exit code followed by End. The code reflects the last MyError call,
        /// or 0 if there was none.
        /// </summary>
        public void ProcessEndtoLog() {
            string str = string.Format("{0} End", this.exitCode);
            this.WriteLogCore(str);
        }

        private void LoadCommandList(string path)
        {
            // Set before the existence check so the error lines below name the file even when it
            // is missing.
            this.enumPath = path;
            if (!System.IO.File.Exists(path))
            {
                this.MyError(-1, "図面出力コマンドラインが存在しません。");
                return;
            }
            string[] strArray = null;
            try
            {
                // The BOM check sits inside the try, so an exception from it is reported with exit
                // code -2, like a read failure.
                if (!StringConvert.ExistsUTF8ByteOrderMark(this.enumPath))
                {
                    this.MyError(-3, "テキストファイルがユニコード(UTF-8 BOM付)ではありません。");
                    return;
                }
                // The decoder is built to throw on invalid bytes. A file with a BOM but broken
                // UTF-8 content therefore lands in the catch with exit code -2.
                strArray = System.IO.File.ReadAllLines(this.enumPath, new System.Text.UTF8Encoding(false, true));
            }
            catch (System.Exception ex)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("図面出力コマンドラインの読み込みに失敗しました。");
                builder.Append("(");
                builder.Append(ex.Message);
                builder.Append(")");
                this.MyError(-2, builder.ToString());
                return;
            }
            // anyResult means "some line produced a result". It is set for valid lines and for
            // malformed ones, but not for unsupported ones. So a file holding only blank,
            // non-target or unsupported lines still ends with the "no executable commands" error.
            bool anyResult = false;
            // An empty file skips the loop and falls through to the no-executable-commands error.
            if (strArray.Length > 0)
            {
                // Collects the one-based numbers of lines whose first token is not an accepted
                // export switch.
                Int32Collection col = new Int32Collection();
                for (int lineIndex = 0; lineIndex < strArray.Length; lineIndex++)
                {
                    string[] strArray3 = StringConvert.ParseRawCommandLine(strArray[lineIndex]);
                    // Blank or unparsable lines yield no tokens and are skipped without any log
                    // entry.
                    if ((strArray3 == null) || (strArray3.Length <= 0))
                    {
                        continue;
                    }
                    if (!this.IsAvailableCommandList(strArray3[0]))
                    {
                        col.Add(lineIndex + 1);
                        continue;
                    }
                    object argInfo = null;
                    // Function18 reports True with argInfo filled, False for a malformed line, or
                    // NotSupport; each case is logged or queued below.
                    switch (Functions.Function18(strArray3, out argInfo))
                    {
                        case Functions.Result18.True:
                            {
                                string rebroDrawingFilename = this.GetRebroDrawingFilename(argInfo);
                                // A valid command with no drawing name, such as one whose argInfo
                                // type GetRebroDrawingFilename does not recognise, is not queued.
                                // It still sets anyResult.
                                if (!string.IsNullOrEmpty(rebroDrawingFilename))
                                {
                                    if (!this.cmdLnInfoDict.ContainsKey(rebroDrawingFilename))
                                    {
                                        this.cmdLnInfoDict[rebroDrawingFilename] = new CmdLnInfos();
                                    }
                                    this.cmdLnInfoDict[rebroDrawingFilename].Add(lineIndex, strArray3, argInfo);
                                }
                                anyResult = true;
                                break;
                            }
                        case Functions.Result18.False:
                            {
                                // lineIndex is zero-based here; WriteFatalErrorLogCore adds 1 when it
                                // prints the line.
                                this.WriteFatalErrorLogCore(strArray3[0], lineIndex, "コマンドラインが不正です。");
                                anyResult = true;
                                break;
                            }
                        case Functions.Result18.NotSupport:
                            {
                                // Logs the line but leaves anyResult unchanged.
                                this.NotSupportCommandLine(lineIndex, strArray3);
                                break;
                            }
                    }
                }
                if (col.Count > 0)
                {
                    this.MyError(0, string.Format("対象外のコマンドです。（{0}行目）", string.Join<int>(", ", col)));
                }
                if (anyResult)
                {
                    return;
                }
            }
            // Reached for an empty file, or when no line produced a result. The exit code becomes
            // 0.
            this.MyError(0, "実行可能なコマンドはありません。");
        }

        private bool IsAvailableCommandList(string arg)
        {
            // Uses exact, case-sensitive matching, so "/topdf" is rejected.
            if (!(arg == "/ToPDF") && !(arg == "/ToIFC") && !(arg == "/ToDWG") && !(arg == "/ToDXF") && !(arg == "/ToPropertyExport"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the drawing filename from whichever of four argument types argInfo is, checked
        /// in order; ToPropertyExportInfo names the field RebroFileName. Any other type, or null,
        /// returns null, which keeps the command out of the groups.
        /// </summary>
        private string GetRebroDrawingFilename(object argInfo)
        {
            string rebFileName;
            ToPdfInfo info = argInfo as ToPdfInfo;
            if (info != null)
            {
                return info.RebFileName;
            }
            ToIfcInfo info2 = argInfo as ToIfcInfo;
            if (info2 != null)
            {
                return info2.RebFileName;
            }
            ToDwgInfo info3 = argInfo as ToDwgInfo;
            if (info3 != null)
            {
                return info3.RebFileName;
            }
            ToPropertyExportInfo info4 = argInfo as ToPropertyExportInfo;
            if (info4 != null)
            {
                rebFileName = info4.RebroFileName;
            }
            else
            {
                rebFileName = null;
            }
            return rebFileName;
        }

        private void MyError(int exitCode, string msg) {
            string str2;
            this.exitCode = exitCode;
            // Pads the code to width two, so 0 prints as " 0" and -1 as "-1". The two lines after
            // it are indented by five spaces.
            string message = string.Format("{0, 2} {1}", exitCode, msg);
            this.WriteLogCore(message);
            if (!string.IsNullOrEmpty(this.logPath)) {
                str2 = string.Format("LogFile: \"{0}\"", this.logPath);
            }
            else {
                str2 = "LogFile: (none)";
            }
            this.WriteLogCore(str2.PadLeft(str2.Length + 5));
            string str3 = !string.IsNullOrEmpty(this.enumPath) ? string.Format("CmdLineFile: \"{0}\"", this.enumPath) : "CmdLineFile: (missing)";
            this.WriteLogCore(str3.PadLeft(str3.Length + 5));
        }

        /// <summary>
        /// Logs the command as unavailable, with a fixed product label before the message.
        /// productName is a constant, so the check always passes.
        /// </summary>
        private void NotSupportCommandLine(int lineIndex, string[] args)
        {
            string productName = "レブロビューア";
            if (!string.IsNullOrEmpty(productName))
            {
                string argName = args[0];
                this.WriteFatalErrorLogCore(argName, lineIndex, productName + " : この機能はご利用になれません。");
            }
        }

        private void WriteFatalErrorLogCore(string arg, int lineIndex, string message)
        {
            // Adds 1 so the zero-based lineIndex appears as a one-based line number; lineIndex 0
            // for "/ToPDF" gives "/ToPDF(1行目) ".
            string str = string.Format("{0}({1}行目) ", arg, lineIndex + 1);
            str = str + message;
            this.WriteLogCore(str);
        }


        /// <summary>
        /// One parsed line: LineIndex is zero-based, Args holds all tokens with the command switch
        /// first, and ArgInfo is the object Function18 produced.
        /// </summary>
        public class CmdLnInfo {
            public int LineIndex;
            public string[] Args;
            public object ArgInfo;
            public CmdLnInfo(int lineIndex, string[] args, object argInfo) {
                this.LineIndex = lineIndex;
                this.Args = args;
                this.ArgInfo = argInfo;
            }
        }

        /// <summary>
        /// The commands for one drawing, in the order they were added; the extra Add wraps the
        /// three values into a CmdLnInfo.
        /// </summary>
        [DefaultMember("Item")]
        public class CmdLnInfos : List<CmdLnInfo> {
            // Methods
            public void Add(int lineIndex, string[] args, object argInfo) {
                Add(new CmdLnInfo(lineIndex, args, argInfo));
            }
        }
    }

    /// <summary>
    /// Plain argument holders filled by parsing; RebFileName is the key LoadCommandList groups by.
    /// GetRebroDrawingFilename does not recognise ToGltfInfo.
    /// </summary>
    public class ToPdfInfo {
        public string RebFileName;
        public string PdfFileName;
        public string Option;
    }
    public class ToIfcInfo {
        public string RebFileName;
        public string IfcFileName;
        public string IfcSettingFileName;
        public string LogFileName;
        public string Option;
    }
    public class ToDwgInfo {
        public bool DXF;
        public string RebFileName;
        public string OutputFolderName;
        public string LogFileName;
        public string Option;
        public bool Paper;
        public double Scale;
        public string Layout;
        public bool Measure;
    }
    public class ToGltfInfo {
        public string RebFileName;
        public string GltfFileName;
        public string Option;
    }


    public class OpenDocumentInfo {
        public string FileName;
        public bool AddRecent;
        public string Command;
        public bool IdleCommand;
        public bool IsUnitTemplate;

        /// <summary>
        /// Copies each argument into the matching field unchanged.
        /// </summary>
        public OpenDocumentInfo(string filename, bool addRecent, string command, bool idleCommand, bool isUnitTemplate) {
            this.FileName = filename;
            this.AddRecent = addRecent;
            this.Command = command;
            this.IdleCommand = idleCommand;
            this.IsUnitTemplate = isUnitTemplate;
        }
    }
}
