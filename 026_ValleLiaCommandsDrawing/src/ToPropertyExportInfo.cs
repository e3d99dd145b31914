/*
 * Holds the settings for a property export run that is started from a command line. CreateInstance
 * reads one of two argument layouts; GetCommandLineW writes the second layout back. Validate
 * checks the three paths and logs the first problem it finds. WriteToLog writes only when
 * CheckEnableLog has accepted the log path.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    public class ToPropertyExportInfo
    {
        public string[] Options;
        public string RebroFileName;
        public string SettingFileName;
        public string DestinationFileName;
        public string LogFileName;
        /// <summary>
        /// Set only by CheckEnableLog and read only by WriteToLog.
        /// </summary>
        private bool enableLog = false;

        public static ToPropertyExportInfo CreateInstance(string[] args)
        {
            // Public form: the flag, any dash options, then the drawing, settings and output
            // paths.
            if (args[ 0 ]=="/ToPropertyExport")
            {
                if (args.Length < 4)
                    return null;

                var result = new ToPropertyExportInfo();
                // Options can use up the positions the paths need. Then args[i] throws and the
                // catch returns null. For example, "/ToPropertyExport", "-E", "a", "b" leaves
                // index 4 unfilled.
                try
                {
                    var i = result.SetOptions(args);

                    result.RebroFileName = args[i];
                    ++i;
                    result.SettingFileName = args[i];
                    ++i;
                    result.DestinationFileName = args[i];

                    result.CheckEnableLog();

                    return result;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            // Internal form, in the order GetCommandLineW writes: index 1 is a tag, indexes 2 to 5
            // are the four paths, and any later entries are options.
            if (args[ 0 ]=="Cmd.Drawing.PropertyExport")
            {
                if (args.Length < 6)
                    return null;

                var result = new ToPropertyExportInfo();
                result.RebroFileName = args[2];
                result.SettingFileName = args[3];
                result.DestinationFileName = args[4];
                result.LogFileName = args[5];

                // With eight entries, count is 2 and args[6] and args[7] become the options.
                if (args.Length >= 7)
                {
                    int count = args.Length - 6;
                    var array = new string[count];
                    result.Options = array;
                    Array.Copy(args, 6, array, 0, count);
                }
                else
                {
                    result.Options = Array.Empty< string >();
                }

                // Neither form checks the paths here; callers run Validate for that.
                result.CheckEnableLog();

                return result;
            }

            return null;
        }


        public void WriteToLog(string message, params object[] args)
        {
            // Logging failures are swallowed, so logging never stops the export. The message is a
            // format string; paths are passed as arguments, so braces in them are safe.
            if (enableLog)
            {
                try
                {
                    DateTime now = DateTime.Now;
                    string timeString = now.ToString("yyyyMMdd HH:mm:ss");
                    string messageString = string.Format("[{0}] {1}\n", timeString, string.Format(message, args));
                    File.AppendAllText(LogFileName, messageString, new UTF8Encoding(true));
                }
                catch (Exception)
                {
                }
            }
        }

        public void WriteFailOpenDocumentToLog()
        {
            this.WriteToLog("レブロ図面が読み込めませんでした。" + "({0})", this.RebroFileName);
        }

        public bool WithExternal
        {
            // Options are matched whole. "-E" gives "E", but "-Ex" does not count.
            get { return Options.Contains("E"); }
        }

        public bool IsShiftJIS
        {
            get { return Options.Contains("S"); }
        }

        public bool IsTab
        {
            get { return Options.Contains("T"); }
        }


        /// <summary>
        /// Checks run in the order drawing, settings, output. Only the first failure is logged.
        /// </summary>
        public bool Validate()
        {
            if (!ValidateRebroFile())
                return false;

            if (!ValidateSettingFile())
                return false;

            if (!ValidateDestinationFile())
                return false;

            return true;
        }


        public string GetCommandLineW()
        {
            // Options are joined with the same '|' separator as the other fields, so splitting the
            // result on '|' puts them at index 6 onward. A null log name becomes an empty field.
            string[] strings = new string[7];
            strings[0] = "Cmd.Drawing.PropertyExport";
            strings[1] = "ToPropertyExportInfo";
            strings[2] = RebroFileName;
            strings[3] = SettingFileName;
            strings[4] = DestinationFileName;
            strings[5] = LogFileName;
            strings[6] = string.Join("|", Options);
            // The joined string is returned as is, so braces in the paths are kept.
            return string.Join("|", strings);
        }

        /// <summary>
        /// Reads dash-prefixed entries from index 1 and strips the dash. "-L:path" sets the log
        /// file, other "-L" entries are dropped, and the rest are kept. The method returns the
        /// index of the first non-option. For example, "-L:x.log", "-S", "a" gives options ["S"]
        /// and returns 3.
        /// </summary>
        private int SetOptions(string[] args)
        {
            int i = 1;
            var options = new List<string>();
            if (1 < args.Length)
            {
                while (args[i].StartsWith("-"))
                {
                    var op = args[i].Substring(1);
                    if (op.StartsWith("L"))
                    {
                        if (op.StartsWith("L:"))
                        {
                            LogFileName = op.Substring(2);
                        }
                    }
                    else
                    {
                        options.Add(op);
                    }

                    ++i;
                    // When options fill the rest of the array, the returned i equals args.Length.
                    if (i >= args.Length)
                        break;
                }
            }

            Options = options.ToArray();
            return i;
        }


        /// <summary>
        /// Logging is enabled only when the path is absolute, holds valid characters, is not an
        /// existing folder and its parent folder exists.
        /// </summary>
        private void CheckEnableLog()
        {
            this.enableLog = false;

            if (string.IsNullOrEmpty(this.LogFileName))
                return;

            if (this.IsAbsolutePath(this.LogFileName) == false)
                return;

            if (StringConvert.IsValidPathName(this.LogFileName, false) == false)
                return;

            if (Directory.Exists(this.LogFileName))
                return;

            if (Directory.Exists(Path.GetDirectoryName(this.LogFileName)) == false)
                return;

            this.enableLog = true;
        }


        private bool ValidateRebroFile()
        {
            if (!IsAbsolutePath(this.RebroFileName))
            {
                WriteToLog("レブロ図面は絶対パスで指定してください。" + "({0})", this.RebroFileName);
                return false;
            }

            if (!System.IO.File.Exists(this.RebroFileName))
            {
                WriteToLog("レブロ図面が存在していません。" + "({0})", this.RebroFileName);
                return false;
            }

            if (!StringConvert.IsValidPathLength(this.RebroFileName))
            {
                WriteToLog("指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。" + "({0})", this.RebroFileName);
                return false;
            }

            return true;
        }


        private bool ValidateSettingFile()
        {
            if (!IsAbsolutePath(this.SettingFileName))
            {
                WriteToLog("プロパティの保存の設定ファイルは絶対パスで指定してください。" + "({0})", this.SettingFileName);
                return false;
            }

            if (!System.IO.File.Exists(this.SettingFileName))
            {
                WriteToLog("プロパティの保存の設定ファイルが存在していません。" + "({0})", this.SettingFileName);
                return false;
            }

            return true;
        }


        private bool ValidateDestinationFile()
        {
            if (!IsAbsolutePath(this.DestinationFileName))
            {
                WriteToLog("出力ファイル名は絶対パスで指定してください。" + "({0})", this.DestinationFileName);
                return false;
            }

            if (!StringConvert.IsValidPathName(this.DestinationFileName, false))
            {
                WriteToLog("出力ファイル名に使用できない文字が含まれています。" + "({0})", this.DestinationFileName);
                return false;
            }

            if (Directory.Exists(this.DestinationFileName))
            {
                WriteToLog("出力ファイル名を指定してください。" + "({0})", this.DestinationFileName);
                return false;
            }

            // An existing output file is accepted at once; its folder must already exist.
            if (File.Exists(this.DestinationFileName))
                return true;

            if (Directory.Exists(Path.GetDirectoryName(this.DestinationFileName)) == false)
            {
                WriteToLog("出力先のフォルダが見つかりません。" + "({0})", this.DestinationFileName);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Accepts only strings that parse as absolute file URIs. "C:\a\b.reb" passes; "b.reb" and
        /// web addresses fail.
        /// </summary>
        private bool IsAbsolutePath(string path)
        {
            Uri pathUri = null;

            if (String.IsNullOrEmpty(path))
                return false;

            pathUri = null;
            if (Uri.TryCreate(path, UriKind.Absolute, out pathUri) == false)
                return false;

            if (!pathUri.IsFile)
                return false;

            return true;
        }
    }
}
