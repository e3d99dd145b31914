/*
 * Runs one queued export as a row of a DataGridView. It launches an external exporter with an XML
 * settings file, talks to it line by line over a named pipe, and paints the row's file name,
 * status text, progress bar and buttons. A long-running Task owns the process, the pipe and the
 * copy of the produced temporary .rvt file to the output path, while the UI thread paints and
 * handles the mouse. The two sides share progress state guarded by a lock and seven manual-reset
 * events used as status flags polled with WaitOne(0). Initialize must run before ExportTaskStart,
 * and a finished or failed task starts the next ready row below it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Windows.Forms.VisualStyles;

namespace RebroLinkBimRvTaskMgr
{
    public class RebroLinkBimRvTask
    {
        #region 変数定義
        /// <summary>
        /// Taken from the settings file name without extension in Initialize, e.g. ...\abc.xml
        /// gives abc; it also names the pipe, the temporary .rvt and the marker files handled in
        /// DeleteTask.
        /// </summary>
        public string TaskGuid;
        /// <summary>
        /// Path of the settings file; it is passed to the exporter after -i and is deleted when the
        /// task is removed.
        /// </summary>
        public string XmlFileName;
        public string TargetRevitProduct;
        /// <summary>
        /// Folder searched for the exporter executable in ExportTaskStart(string).
        /// </summary>
        public string RebroLinkRvExePath;
        /// <summary>
        /// When true the produced file replaces an existing output file without asking first; when
        /// false an existing file leads to a Yes/No prompt.
        /// </summary>
        public bool IsSaveFileOverwrite;

        /// <summary>
        /// Null until ExportTaskStart first runs, replaced on every start or resume and not cleared
        /// when it completes, so several status checks treat a completed task like a missing one.
        /// </summary>
        private Task taskMainTask;
        private NamedPipeServerStream pipeServer;
        /// <summary>
        /// All seven events are manual-reset flags read with WaitOne(0) and never waited on. pause
        /// and cancel are requests from the UI that reach the exporter only through the next pipe
        /// reply; paused, canceled, finished and errored record how the run ended; fileCreated
        /// means the output file was written.
        /// </summary>
        private EventWaitHandle pauseEventHandle;
        private EventWaitHandle cancelEventHandle;
        private EventWaitHandle fileCreatedEventHandle;
        private EventWaitHandle finishedEventHandle;
        private EventWaitHandle pausedEventHandle;
        private EventWaitHandle canceledEventHandle;
        private EventWaitHandle erroredEventHandle;

        /// <summary>
        /// Wrap the pipe once a client connects; only the task thread reads and writes through
        /// them.
        /// </summary>
        private StreamReader processReader;
        private StreamWriter processWriter;
        private DataGridView targetDataGridView;
        private DataGridViewCell targetDataGridViewCell;

        /// <summary>
        /// pushButtonType is the button under the pointer at mouse-down, moveButtonType is that
        /// same button while the pointer stays over it (drawn Pressed), and highlightButtonType is
        /// the hovered button while no left button is held (drawn Hot).
        /// </summary>
        private ButtonType pushButtonType;
        private ButtonType moveButtonType;
        private ButtonType highlightButtonType;

        /// <summary>
        /// Lock object for Monitor; it guards SectionInfos and the three section counters between
        /// the task thread, which changes them, and painting on the UI thread.
        /// </summary>
        private object CriticalSection;
        /// <summary>
        /// Destination of the exported file; it changes to a numbered name when the file ends up
        /// saved under another name.
        /// </summary>
        private string OutputFileName;
        /// <summary>
        /// Index into SectionInfos of the current step; SectionMaxValue and SectionCurrentValue are
        /// that step's total and count, and the count restarts at 0 on each section change.
        /// </summary>
        private int CurrentSection;
        private int SectionMaxValue;
        private int SectionCurrentValue;
        #endregion

        #region セクション定義
        /// <summary>
        /// One step of the export as sent by the exporter: the text to show, a format string for
        /// the count with {0} as current and {1} as maximum, the step's share of the 0 to 1000
        /// progress scale, and whether pause and cancel are allowed during it.
        /// </summary>
        private class SectionInfo
        {
            public string Message;
            public string CountText;
            public int Ratio;
            public bool EnabledPause;
            public bool EnabledCancel;

            public SectionInfo(string message, string countText, int ratio, bool enabledPause, bool enabledCancel)
            {
                Message = message;
                CountText = countText;
                Ratio = ratio;
                EnabledPause = enabledPause;
                EnabledCancel = enabledCancel;
            }
        }
        /// <summary>
        /// Used while no section list has arrived; its ratio of 0 makes ProgressValue return -1 so
        /// only the busy animation is drawn, and it keeps pause and cancel disabled.
        /// </summary>
        private SectionInfo DummySectionInfo = new SectionInfo(LanguageText.MessageInitializing, "", 0, false, false);
        private List<SectionInfo> SectionInfos;
        #endregion


        #region 初期化処理
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dataGridView"></param>
        /// <param name="dataGridViewCell"></param>
        public RebroLinkBimRvTask(DataGridView dataGridView, DataGridViewCell dataGridViewCell)
        {
            // The grid is used to marshal redraws and row removal onto its UI thread; the cell is
            // the one invalidated on every change and whose row is removed on cancel.
            targetDataGridView = dataGridView;
            targetDataGridViewCell = dataGridViewCell;

            CriticalSection = new Dummy();

            SectionInfos = new List<SectionInfo>();

            // All flags start non-signaled; InitializeSection resets them again before each start.
            pauseEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            cancelEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            fileCreatedEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            finishedEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            pausedEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            canceledEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            erroredEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        }

        /// <summary>
        /// データグリッドビューへ描画する予約の際の初期化処理
        /// </summary>
        private void InitializeSection()
        {
            // Clearing the list and every flag gives a started or resumed run a fresh state, so
            // the paused or canceled flags of an earlier run do not carry into the new one.
            SectionInfos.Clear();

            pauseEventHandle.Reset();
            cancelEventHandle.Reset();
            fileCreatedEventHandle.Reset();
            finishedEventHandle.Reset();
            pausedEventHandle.Reset();
            canceledEventHandle.Reset();
            erroredEventHandle.Reset();
        }

        /// <summary>
        /// 予約の準備が完了しているかどうか
        /// </summary>
        public bool IsTaskReadyStatus
        {
            get
            {
                // A task that was ever started, or any set flag such as the paused flags
                // Initialize sets for a paused task, means the row is not waiting to start, so
                // FinishOrErrorTaskInvoke skips it.
                if (taskMainTask != null) return false;

                if (pauseEventHandle.WaitOne(0)) return false;
                if (cancelEventHandle.WaitOne(0)) return false;
                if (fileCreatedEventHandle.WaitOne(0)) return false;
                if (finishedEventHandle.WaitOne(0)) return false;
                if (pausedEventHandle.WaitOne(0)) return false;
                if (canceledEventHandle.WaitOne(0)) return false;
                if (erroredEventHandle.WaitOne(0)) return false;

                return true;
            }
        }

        /// <summary>
        /// 予約が休止状態にあるか
        /// </summary>
        public bool IsTaskResting
        {
            get
            {
                // A task that was never started counts as resting.
                if (taskMainTask == null) return true;

                // これらのイベントが発生したら、IsCompletedはtrueとなるため削除処理が始まる
                // その瞬間に休止状態判定もかかるため、ここで休止状態判定に加えておく
                if (finishedEventHandle.WaitOne(0)) return true;
                if (pausedEventHandle.WaitOne(0)) return true;
                if (canceledEventHandle.WaitOne(0)) return true;
                if (erroredEventHandle.WaitOne(0)) return true;

                return false;
            }
        }

        /// <summary>
        /// IsTaskResting == true の場合のみ有効
        /// 
        /// 一時停止
        ///   -> IsTaskPaused = true
        /// 処理終了（終了イベントを発行）
        ///   -> IsTaskPaused = false
        /// 処理中断（中断イベントを発行）
        ///   -> IsTaskPaused = false
        /// システムエラー発生
        ///   -> IsTaskPaused = false
        ///   
        /// 予約が一時停止中かどうか
        /// </summary>
        public bool IsTaskPaused
        {
            get
            {
                // True before the first start and after the run ended for any reason, not only
                // after a pause.
                return (taskMainTask == null || taskMainTask.IsCompleted);
            }
        }


        #endregion


        #region サーバー受信処理
        /// <summary>
        /// サーバー受信処理（メイン）
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private bool ServerMain_SetProgressValue(string[] args)
        {
            // SetProgressValue[3]|<進捗値>
            if (args.Length <= 1) return false;

            // int.Parse throws FormatException on a non-numeric field; ServerMain catches it and
            // the task ends with Error.
            int value = int.Parse(args[1]);

            // データグリッドビューの再描画
            SetProgressValue(value);

            return true;
        }
        /// <summary>
        /// Adds one to the current count instead of sending an absolute value; it always reports
        /// success.
        /// </summary>
        private bool ServerMain_ProgressPerformStep(string[] args)
        {
            // ProgressPerformStep[1]
            ProgressPerformStep();
            return true;
        }
        /// <summary>
        /// Fewer than three fields returns Error; ServerMain still replies, and ExportTaskStart
        /// then leaves its loop because the result is not Default.
        /// </summary>
        private TaskEndResult ServerMain_SetProgressSection(string[] args)
        {
            // SetProgressSection[3]|<進捗処理番号>|<最大値>
            if (args.Length <= 2) return TaskEndResult.Error;

            int section = int.Parse(args[1]);
            int maxValue = int.Parse(args[2]);

            SetProgressSection(section, maxValue);

            if (section == 3)
            {
                // セクションが3へ遷移しているということは、プロジェクトファイルのエクスポートは
                // 完了しているということになるのでイベントハンドルを制御する
                return TaskEndResult.ProjectFileSaved;
            }

            return TaskEndResult.Default;
        }
        /// <summary>
        /// Reads the header's count of further lines straight from the pipe before any reply is
        /// sent, each split on '|' into at least five fields; e.g. Exporting|{0}/{1}|600|True|False
        /// adds a step worth 600 of 1000 with pause allowed. The flags go through bool.Parse. The
        /// lock is held across these reads, so a paint that calls GetStatusValueForPaint waits
        /// until every line has arrived.
        /// </summary>
        private bool ServerMain_RegisterSectionInfos(string[] args)
        {
            // RegisterSectionInfos[?]|<Countr>
            // <Message>|<CountText>|<Ratio>|<EnabledPause[01]>|<EnabledCancel[01]>
            if (args.Length <= 1) return false;
            Monitor.Enter(CriticalSection);
            try
            {
                int count = int.Parse(args[1]);
                for (int i = 0; i < count; i++)
                {
                    string[] parameter = processReader.ReadLine().Split('|');
                    // A short line answers NG; entries added before it stay in the list.
                    if (parameter.Length <= 4)
                    {
                        Monitor.Exit(CriticalSection);
                        return false;
                    }

                    string message = parameter[0];
                    string countText = parameter[1];
                    int ratio = int.Parse(parameter[2]);
                    bool enabledPause = bool.Parse(parameter[3]);
                    bool enabledCancel = bool.Parse(parameter[4]);

                    SectionInfos.Add(new SectionInfo(message, countText, ratio, enabledPause, enabledCancel));
                }
            }
            catch
            {
                // The lock is released before rethrowing so painting is not blocked; ServerMain
                // turns the exception into Error.
                Monitor.Exit(CriticalSection);
                throw;
            }
            Monitor.Exit(CriticalSection);

            return true;
        }
        /// <summary>
        /// Maps the exporter's final word to a result: OK gives Finish, Pause and Cancel give
        /// themselves, anything else or a missing field gives Error.
        /// </summary>
        private TaskEndResult ServerMain_End(string[] args)
        {
            // End[2]|<EndMethod(OK|Cancel|Pause|Cancel)>
            if (args.Length <= 1) return TaskEndResult.Error;

            string endMethod = args[1];
            return (endMethod == "OK") ? TaskEndResult.Finish :
                (endMethod == "Pause") ? TaskEndResult.Pause :
                (endMethod == "Cancel") ? TaskEndResult.Cancel :
                TaskEndResult.Error;
        }

        /// <summary>
        /// Handles exactly one message: reads a line, dispatches on its first '|' field and writes
        /// one reply line. Ordinary progress messages leave the result Default; SetProgressSection
        /// and End set it. Any exception while reading, parsing or replying yields Error and no
        /// reply.
        /// </summary>
        private TaskEndResult ServerMain()
        {
            TaskEndResult taskEndResult = TaskEndResult.Default;
            try
            {
                // ReadLine blocks this task thread until the exporter sends a complete line.
                string[] recvBuffer = processReader.ReadLine().Split('|');
                // Split on a non-null string always yields at least one element, so this test
                // passes for any line read.
                if (recvBuffer.Length >= 1)
                {
                    // 全体的に正常処理なら OK、異常であれば NG を返す
                    bool isResponseOK = false;
                    switch (recvBuffer[0])
                    {
                        // 各種オペレーションを処理ごとにまとめる
                        // [1] 各種進捗に対する設定処理
                        case "RegisterSectionInfos": isResponseOK = ServerMain_RegisterSectionInfos(recvBuffer); break;
                        case "SetProgressValue": isResponseOK = ServerMain_SetProgressValue(recvBuffer); break;
                        case "ProgressPerformStep": isResponseOK = ServerMain_ProgressPerformStep(recvBuffer); break;
                        // Section and End messages are answered even when their handler returned
                        // Error without throwing, so the exporter gets a reply before the loop
                        // stops.
                        case "SetProgressSection": taskEndResult = ServerMain_SetProgressSection(recvBuffer); isResponseOK = true; break;
                        // [2] プロセス終了時の終了結果に対する設定処理
                        case "End": taskEndResult = ServerMain_End(recvBuffer); isResponseOK = true; break;
                        default: break;
                    }

                    if (isResponseOK)
                    {
                        // オペレーションを受け取ったことに対する返信後にキャンセルイベントが発生していたらキャンセルを通知する
                        switch (WaitHandle.WaitAny(new WaitHandle[] { cancelEventHandle, pauseEventHandle }, 0))
                        {
                            // WaitAny with a zero timeout returns the index of the first set
                            // handle in array order, so a pending cancel wins over a pending
                            // pause, and WaitTimeout falls to the OK default.
                            case 0: processWriter.WriteLine("Cancel"); break;
                            case 1: processWriter.WriteLine("Pause"); break; 
                            default: processWriter.WriteLine("OK"); break;
                        }
                    }
                    else
                    {
                        // NG also answers unknown commands, which leave the result Default so the
                        // loop keeps reading.
                        processWriter.WriteLine("NG");
                    }
                    // StreamWriter buffers its output, so the reply only reaches the pipe once it
                    // is flushed.
                    processWriter.Flush();
                }
            }
            catch (Exception)
            {
                taskEndResult = TaskEndResult.Error;
            }
            return taskEndResult;
        }
        #endregion

        #region タスクの開始・終了処理
        /// <summary>
        /// XML設定ファイルの読み込み処理
        /// </summary>
        /// <param name="xmlFileName"></param>
        public void Initialize(string xmlFileName)
        {
            // XML設定ファイルパスで初期化処理
            XmlFileName = xmlFileName;

            // GUIDをそのままタスクIDとして利用する
            TaskGuid = Path.GetFileNameWithoutExtension(xmlFileName);

            // XML設定ファイルを読み込む
            ReadXmlFile(XmlFileName);

            // 一時停止中のタスクが起動した時
            if (File.Exists(Program.XmlBasePath + "\\" + TaskGuid + ".pause"))
            {
                // A .pause marker in Program.XmlBasePath restores the paused state, so the row
                // shows Resume and IsTaskReadyStatus is false, which keeps FinishOrErrorTaskInvoke
                // from starting it on its own.
                pauseEventHandle.Set();
                pausedEventHandle.Set();
            }
        }

        /// <summary>
        /// XML設定ファイルの読み込み処理
        /// </summary>
        /// <param name="xmlFileName"></param>
        /// <returns></returns>
        private bool ReadXmlFile(string xmlFileName)
        {
            // 読み込みを行う
            string outputFileName;
            string targetRevitProduct;
            string rebroLinkRvExePath;
            bool isSaveFileOverwrite = false;
            // Collects the Key attribute and inner text of the root's children into a dictionary,
            // then requires the four keys below. A missing key, a bad file or a non-boolean
            // IsSaveFileOverwrite throws inside the try and returns false; the fields are assigned
            // only after every value parsed, so a failure leaves them as they were.
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                // XML設定ファイルを読み込む
                xmlDocument.Load(xmlFileName);
                XmlElement xmlElement = xmlDocument.DocumentElement;
                if (xmlElement is null) return false;

                // 辞書構造の作成
                Dictionary<string, string> readXmlValue = new Dictionary<string, string>();
                // Only element children named Value with a non-empty Key count; a later duplicate
                // key replaces an earlier one.
                foreach (var xmlNode in xmlElement.ChildNodes)
                {
                    var xmlValueElement = xmlNode as XmlElement;
                    if (xmlValueElement is null) continue;
                    if (xmlValueElement.Name != "Value") continue;

                    string key = xmlValueElement.GetAttribute("Key");
                    if (!string.IsNullOrEmpty(key))
                    {
                        readXmlValue[key] = xmlValueElement.InnerText;
                    }
                }

                // 辞書構造の内容を解析
                outputFileName = readXmlValue["OutputRevitProjectFileName"];
                targetRevitProduct = readXmlValue["TargetRevitProduct"];
                rebroLinkRvExePath = readXmlValue["RebroLinkRvExePath"];
                // bool.Parse accepts True or False in any letter case.
                isSaveFileOverwrite = bool.Parse(readXmlValue["IsSaveFileOverwrite"]);
            }
            catch (Exception)
            {
                return false;
            }

            OutputFileName = outputFileName;
            TargetRevitProduct = targetRevitProduct;
            RebroLinkRvExePath = rebroLinkRvExePath;
            IsSaveFileOverwrite = isSaveFileOverwrite;

            return true;
        }

        /// <summary>
        /// 予約を開始する
        /// </summary>
        public void ExportTaskStart()
        {
            // Resets every flag and the section list first, which is what turns a paused task back
            // into a running one, then runs TaskMainMethod on a new task with the settings path as
            // its state. Within this class it runs on the UI thread, from the Start/Resume button
            // or from FinishOrErrorTaskInvoke.
            InitializeSection();
            Action<object> actionTaskMain = obj =>
            {
                TaskMainMethod(obj);
            };

            // LongRunning because the task blocks on WaitForConnection and pipe reads for the
            // whole export.
            taskMainTask = new Task(actionTaskMain, XmlFileName, CancellationToken.None, TaskCreationOptions.LongRunning);
            taskMainTask.Start();
        }

        /// <summary>
        /// タスクのメインメソッド（非同期処理）
        /// 現在のタスク情報は引数で渡される
        /// </summary>
        /// <param name="param"></param>
        private void TaskMainMethod(object param)
        {
            // False means the exporter or the pipe could not be started; the task is then removed
            // as an error, which also starts the next ready row.
            if (!ExportTaskStart(param as string))
            {
                DeleteTask(TaskEndResult.Error);
            }
        }

        private bool ExportTaskStart(string xmlFileName)
        {
            // RebroLinkBimRvProjectExporter.exe is used when it exists in RebroLinkRvExePath;
            // otherwise RebroLinkBimRv.exe in the same folder.
            string rebroCoreExePath = RebroLinkRvExePath + "\\RebroLinkBimRvProjectExporter.exe";
            if (!File.Exists(rebroCoreExePath))
            {
                rebroCoreExePath = RebroLinkRvExePath + "\\RebroLinkBimRv.exe";
            }
            // e.g. /<language> -i "C:\t\abc.xml", the path quoted so spaces survive.
            string argument = "/" + LanguageText.CurrentLanguage + " -i \"" + xmlFileName + "\"";

            // コマンドライン起動情報を定義
            ProcessStartInfo startInfo = new ProcessStartInfo(rebroCoreExePath, argument);
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;

            // プロセス起動処理
            try
            {
                // The process is launched before the pipe exists; WaitForConnection below then
                // blocks this task thread until a client connects.
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("[Exception] ExportTaskStart-Process.Start\r\n" + e.Message);
                return false;
            }

            // Namedパイププロセスオブジェクト作成
            try
            {
                string pipeName = "RebroLinkBimRvPipe_" + TaskGuid;
                // The name ties the pipe to this task's TaskGuid, and only one server instance of
                // that name is allowed.
                pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1);
                pipeServer.WaitForConnection();
                // Reader and writer share the one duplex pipe stream.
                processReader = new StreamReader(pipeServer);
                processWriter = new StreamWriter(pipeServer);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("[Exception] ExportTaskStart-Pipes.NamedPipeServerStream\r\n" + e.Message);
                return false;
            }

            TaskEndResult taskEndResult = TaskEndResult.Default;
            bool isSaveFailed = false;
            // Each pass handles one message: ProjectFileSaved triggers the copy of the temporary
            // file and keeps looping, any other non-Default result ends the loop, and Default
            // keeps reading.
            while (pipeServer.IsConnected)
            {
                taskEndResult = ServerMain();
                if (taskEndResult == TaskEndResult.ProjectFileSaved)
                {
                    // rvtファイルパス
                    string tempRvtFileName = Path.GetDirectoryName(xmlFileName) + "\\" + TaskGuid + ".rvt";
                    bool isRenameSaveMode = false;
                    bool isSaveFileOK = false;
                    if (IsSaveFileOverwrite)
                    {
                        isSaveFileOK = ExportTaskStart_SaveFileOverwrite(tempRvtFileName, OutputFileName, ref isRenameSaveMode);
                    }
                    else
                    {
                        try
                        {
                            // Copying without overwrite throws IOException when the output exists,
                            // and for other I/O failures; the user then chooses overwrite (Yes) or
                            // saving under a numbered name (No).
                            File.Copy(tempRvtFileName, OutputFileName, false);
                            isSaveFileOK = true;
                        }
                        catch (System.IO.IOException)
                        {
                            DialogResult result = MessageBox.Show(
                                LanguageText.MessageSaveOverwrite + "\r\n\r\n" + OutputFileName,
                                LanguageText.DialogTitle, MessageBoxButtons.YesNo);
                            if (result == DialogResult.Yes)
                            {
                                isSaveFileOK = ExportTaskStart_SaveFileOverwrite(tempRvtFileName, OutputFileName, ref isRenameSaveMode);
                            }
                            else
                            {
                                // No is not a failure: it selects the numbered-name path below.
                                isSaveFileOK = true;
                                isRenameSaveMode = true;
                            }
                        }
                        catch (Exception e)
                        {
                            System.Windows.Forms.MessageBox.Show("[Exception]\r\n" + e.Message);
                            isSaveFileOK = false;
                        }
                    }

                    // 名前を付けて保存モードになった場合は、ファイル名を変えて保存を試みる
                    // 必要な処理ではないため、失敗したとしても無視する
                    if (isSaveFileOK && isRenameSaveMode)
                    {
                        // Tries the original name first, then name(2), name(3) and so on in the
                        // same folder, e.g. C:\out\a.rvt, then C:\out\a(2).rvt, then
                        // C:\out\a(3).rvt, until a copy without overwrite succeeds. The counter
                        // advances after each attempt so each retry takes the next number.
                        string rawSaveFileName = OutputFileName;
                        int addNameNumber = 2;
                        isSaveFileOK = false;
                        while (!isSaveFileOK)
                        {
                            try
                            {
                                File.Copy(tempRvtFileName, rawSaveFileName, false);
                                isSaveFileOK = true;
                            }
                            catch (System.IO.IOException e)
                            {
                                // A failure while the target does not exist is not a name clash,
                                // so renaming would not help and the loop stops with isSaveFileOK
                                // false.
                                if (!File.Exists(rawSaveFileName))
                                {
                                    MessageBox.Show("[Exception]\r\n" + e.Message);
                                    break;
                                }
                                // The candidate is always built from the original output name, so
                                // numbers do not pile up as a(2)(3).
                                rawSaveFileName = Path.GetDirectoryName(OutputFileName) + "\\" +
                                Path.GetFileNameWithoutExtension(OutputFileName) + "(" + addNameNumber + ")" + Path.GetExtension(OutputFileName);
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show("[Exception]\r\n" + e.Message);
                                isSaveFileOK = false;
                                break;
                            }

                            addNameNumber++;
                        }

                        if (isSaveFileOK)
                        {
                            // The numbered name becomes the output, so the file name text and the
                            // open-folder button point at the copy actually written.
                            OutputFileName = rawSaveFileName;
                        }
                    }

                    // 保存できてもできなくても一時ファイルは削除する
                    try
                    {
                        // The temp file is deleted whether or not the copy worked. fileCreated is
                        // set only when the copy worked and that delete succeeds, and it is the
                        // flag that enables the open-folder button.
                        if (!isSaveFileOK) isSaveFailed = true;
                        File.Delete(tempRvtFileName);
                        if (isSaveFileOK) fileCreatedEventHandle.Set();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }
                else
                if (taskEndResult != TaskEndResult.Default)
                {
                    // タスク終了
                    break;
                }
            }
            // The pipe is closed whether the exporter disconnected or a result ended the loop.
            pipeServer.Close();

            // A failed save turns an OK from the exporter into an error, so the row shows the
            // error message and no open-folder button.
            if (isSaveFailed && taskEndResult == TaskEndResult.Finish)
            {
                taskEndResult = TaskEndResult.Error;
            }

            // 一時停止の場合は、タスクを削除せずに一時停止状態にする
            if (taskEndResult == TaskEndResult.Pause)
            {
                // A pause keeps the settings file and markers so ExportTaskStart can relaunch the
                // exporter later with the same settings; these flags make the row show Resume.
                pauseEventHandle.Set();
                pausedEventHandle.Set();
                return true;
            }
            else
            {
                // タスク削除
                DeleteTask(taskEndResult);
                return true;
            }
        }

        /// <summary>
        /// ExportTaskStartの下請け処理（保存ファイル指定時の）
        /// </summary>
        /// <param name="tempRvtFileName"></param>
        /// <param name="outputFileName"></param>
        /// <param name="isRenameSaveMode"></param>
        /// <returns></returns>
        private bool ExportTaskStart_SaveFileOverwrite(string tempRvtFileName, string outputFileName, ref bool isRenameSaveMode)
        {
            // Copies with overwrite, asking Retry or Cancel after each IOException such as a
            // locked file: Retry loops, Cancel switches the caller to saving under a numbered name
            // and returns true so that path runs. Any other exception shows its message and
            // returns false. If isRenameSaveMode is already true on entry nothing is copied and
            // true is returned.
            bool isSaveFileOK = false;
            while (!isRenameSaveMode && !isSaveFileOK)
            {
                try
                {
                    File.Copy(tempRvtFileName, outputFileName, true);
                    isSaveFileOK = true;
                }
                catch (System.IO.IOException)
                {
                    DialogResult result = MessageBox.Show(
                        LanguageText.MessageSaveFailedOverwrite + "\r\n\r\n" + outputFileName,
                        LanguageText.DialogTitle, MessageBoxButtons.RetryCancel);
                    if (result == DialogResult.Cancel)
                    {
                        isRenameSaveMode = true;
                        isSaveFileOK = true;
                        return true;
                    }
                    else
                    {
                        continue;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("[Exception]\r\n" + e.Message);
                    isSaveFileOK = false;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// タスクを削除する処理
        /// </summary>
        /// <param name="taskEndResult"></param>
        private void DeleteTask(TaskEndResult taskEndResult)
        {
            // Xmlファイルの削除
            if (File.Exists(XmlFileName))
            {
                // Removes the task's files: the settings XML, and from Program.XmlBasePath the
                // .RebroLinkToRevit booking file, the .pause marker and the temporary .rvt.
                File.Delete(XmlFileName);
            }

            // 予約情報ファイルの削除
            string rvtaskBookingFileName = Program.XmlBasePath + "\\" + TaskGuid + ".RebroLinkToRevit";
            if (File.Exists(rvtaskBookingFileName))
            {
                File.Delete(rvtaskBookingFileName);
            }

            // 予約情報ファイルの削除
            string pauseFileName = Program.XmlBasePath + "\\" + TaskGuid + ".pause";
            if (File.Exists(pauseFileName))
            {
                File.Delete(pauseFileName);
            }

            // 不要なファイルの削除
            string tempRvtFileName = Program.XmlBasePath + "\\" + TaskGuid + ".rvt";
            if (File.Exists(tempRvtFileName))
            {
                File.Delete(tempRvtFileName);
            }

            // ダッシュボードに通知する
            if (taskEndResult == TaskEndResult.Finish)
            {
                // Finish and Error set their flag and start the next ready row while keeping this
                // row on screen; any other result, Cancel included, sets both cancel flags and
                // removes the row. Invoke runs the handler on the grid's UI thread and blocks the
                // caller until it is done; called on the UI thread itself it runs directly.
                finishedEventHandle.Set();
                targetDataGridView.Invoke(new FinishOrErrorTaskInvokeDelegate(FinishOrErrorTaskInvoke), targetDataGridViewCell);
                return;
            }
            else if (taskEndResult == TaskEndResult.Error)
            {
                erroredEventHandle.Set();
                targetDataGridView.Invoke(new FinishOrErrorTaskInvokeDelegate(FinishOrErrorTaskInvoke), targetDataGridViewCell);
                return;
            }
            else
            {
                cancelEventHandle.Set();
                canceledEventHandle.Set();
                targetDataGridView.Invoke(new DeleteTaskInvokeDelegate(DeleteTaskInvoke), targetDataGridViewCell);
                return;
            }
        }

        /// <summary>
        /// 予約のキャンセルを受け付けた場合のメソッド
        /// </summary>
        /// <param name="targetCell"></param>
        private void DeleteTaskInvoke(DataGridViewCell targetCell)
        {
            // データグリッドビューから削除する
            targetDataGridView.Rows.RemoveAt(targetCell.RowIndex);
        }

        /// <summary>
        /// DeleteTaskInvokeDelegate is also reused for InvalidateInvoke in the progress setters,
        /// since all these handlers take one cell.
        /// </summary>
        private delegate void DeleteTaskInvokeDelegate(DataGridViewCell targetCell);
        private delegate void FinishOrErrorTaskInvokeDelegate(DataGridViewCell targetCell);

        private void InvalidateInvoke(DataGridViewCell targetCell)
        {
            // 描画更新要求
            targetDataGridView.InvalidateCell(targetCell);
        }
        private delegate void InvalidateInvokeDelegate(DataGridViewCell targetCell);
        /// <summary>
        /// 予約の正常終了
        /// </summary>
        /// <param name="targetCell"></param>
        private void FinishOrErrorTaskInvoke(DataGridViewCell targetCell)
        {
            // 行を下へたどって、開始待機状態にあるものを見つける
            for (int row = targetCell.RowIndex + 1; row < targetDataGridView.RowCount; row++)
            {
                // Scans only rows below the ended one and starts the first whose task is ready, so
                // waiting rows run one after another in row order while paused, running and ended
                // rows are skipped. Each row's task object is read from the Value of its first
                // cell.
                var task = targetDataGridView.Rows[row].Cells[0].Value as RebroLinkBimRvTask;
                if (task.IsTaskReadyStatus)
                {
                    task.ExportTaskStart();
                    return;
                }
            }
        }
        #endregion

        #region 描画処理
        /// <summary>
        /// 描画処理
        /// </summary>
        private class StatusValueForPaint
        {
            /// <summary>
            /// Copy of everything painting needs from the section state, taken at one moment so a
            /// paint does not mix values from two steps.
            /// </summary>
            public string OutputFileName;
            public string Message;
            public string ProgressText;
            public int ProgressValue;
            public bool EnabledPause;
            public bool EnabledCancel;

            /// <summary>
            /// Empty when the step's CountText is empty, and then no count is drawn.
            /// </summary>
            public bool IsProgressTextEnabled { get { return !string.IsNullOrEmpty(ProgressText); } }
        }

        /// <summary>
        /// 描画用値取得処理（ロック付き）
        /// </summary>
        /// <returns></returns>
        private StatusValueForPaint GetStatusValueForPaint()
        {
            // The properties read here all derive from CurrentSection, SectionInfos and the
            // counters, which the task thread changes under this same lock.
            Monitor.Enter(CriticalSection);
            StatusValueForPaint statusValueForPaint = new StatusValueForPaint();
            statusValueForPaint.OutputFileName = OutputFileName;
            statusValueForPaint.Message = Message;
            statusValueForPaint.ProgressText = ProgressText;
            statusValueForPaint.ProgressValue = ProgressValue;
            statusValueForPaint.EnabledPause = EnabledPause;
            statusValueForPaint.EnabledCancel = EnabledCancel;
            Monitor.Exit(CriticalSection);
            return statusValueForPaint;
        }

        private bool VisibleStartButton
        {
            get
            {
                // Same test as IsTaskResting: the row shows its idle message when nothing runs or
                // the run has ended.
                return taskMainTask == null ||
                    finishedEventHandle.WaitOne(0) || pausedEventHandle.WaitOne(0) ||
                    canceledEventHandle.WaitOne(0) || erroredEventHandle.WaitOne(0);
            }
        }
        private bool VisiblePauseButton
        {
            get
            {
                // Start and Pause share one spot on the row, so the paint shows one of the two
                // layouts.
                return !VisibleStartButton;
            }
        }

        /// <summary>
        /// ボタンの幅
        /// </summary>
        private static int ButtonWidth
        {
            // The device value is rounded to the nearest integer by adding 0.5 before the int
            // cast, e.g. 105.4 gives 105 and 105.6 gives 106.
            get { return (int)(DpiHelper.ToDevice(70) + 0.5); }
        }

        /// <summary>
        /// ボタンの高さ
        /// </summary>
        private static int ButtonHeight
        {
            // Also the height of each of the three lines of the row and the step between them.
            get { return (int)(DpiHelper.ToDevice(22) + 0.5); }
        }

        /// <summary>
        /// 水平方向の余白サイズ
        /// </summary>
        private static int HorizonMargin
        {
            get { return (int)(DpiHelper.ToDevice(4) + 0.5); }
        }

        private static Rectangle GetProgressBarBounds(Rectangle clientBounds)
        {
            Rectangle progressBarBounds = clientBounds;
            // The bar sits on the third line, one pixel in from its top and bottom, and ends short
            // of the two buttons on the right.
            progressBarBounds.Y = clientBounds.Y + ButtonHeight * 2 + 1;
            progressBarBounds.Height = ButtonHeight - 2;
            progressBarBounds.X += clientBounds.X + HorizonMargin;
            progressBarBounds.Width -= (ButtonWidth * 2 + HorizonMargin * 2);
            return progressBarBounds;
        }
        private static Rectangle GetProgressChunkBounds(Rectangle clientBounds, int progressValue)
        {
            Rectangle progressChunkBounds = GetProgressBarBounds(clientBounds);
            // ProgressValue is on a 0 to 1000 scale, e.g. 400 on a 300-pixel bar gives a 120-pixel
            // chunk.
            progressChunkBounds.Width = (int)(progressChunkBounds.Width * (progressValue / 1000.0));
            return progressChunkBounds;
        }
        private static Rectangle GetFolderOpenButtonBounds(Rectangle clientBounds)
        {
            // Spans the width of both Start/Pause and Cancel on the third line, so it occupies
            // their place; HitTestButtonType checks it first.
            return new Rectangle(
                clientBounds.Right - ButtonWidth * 2,
                clientBounds.Y + ButtonHeight * 2,
                ButtonWidth * 2,
                ButtonHeight
                );
        }

        private static Rectangle GetStartPauseButtonBounds(Rectangle clientBounds)
        {
            return new Rectangle(
                clientBounds.Right - ButtonWidth * 2,
                clientBounds.Y + ButtonHeight * 2,
                ButtonWidth,
                ButtonHeight
                );
        }
        private static Rectangle GetCancelButtonBounds(Rectangle clientBounds)
        {
            Rectangle rectangle = GetStartPauseButtonBounds(clientBounds);
            rectangle.X += ButtonWidth;
            return rectangle;
        }

        /// <summary>
        /// Each Get...ButtonState turns a status into a look: anything not Enabled is drawn
        /// disabled, the pressed button still under the pointer is Pressed, a hovered one is Hot,
        /// and otherwise Normal.
        /// </summary>
        private PushButtonState GetFolderOpenButtonState()
        {
            ButtonStatus buttonStatus = GetFolderOpenButtonStatus();
            if (buttonStatus != ButtonStatus.Enabled)
            {
                return PushButtonState.Disabled;
            }

            PushButtonState buttonState = PushButtonState.Normal;
            if (moveButtonType == ButtonType.FolderOpen)
            {
                buttonState = PushButtonState.Pressed;
            }
            else
            {
                buttonState = (highlightButtonType == ButtonType.FolderOpen) ? PushButtonState.Hot : PushButtonState.Normal;
            }
            return buttonState;
        }

        private PushButtonState GetStartButtonState()
        {
            ButtonStatus buttonStatus = GetStartButtonStatus();
            if (buttonStatus != ButtonStatus.Enabled)
            {
                return PushButtonState.Disabled;
            }

            PushButtonState buttonState = PushButtonState.Normal;
            if (moveButtonType == ButtonType.Start)
            {
                buttonState = PushButtonState.Pressed;
            }
            else
            {
                buttonState = (highlightButtonType == ButtonType.Start) ? PushButtonState.Hot : PushButtonState.Normal;
            }
            return buttonState;
        }

        private PushButtonState GetPauseButtonState()
        {
            ButtonStatus buttonStatus = GetPauseButtonStatus();
            if (buttonStatus != ButtonStatus.Enabled)
            {
                return PushButtonState.Disabled;
            }

            PushButtonState buttonState = PushButtonState.Normal;
            if (pauseEventHandle.WaitOne(0))
            {
                buttonState = PushButtonState.Pressed;
            }
            else if (moveButtonType == ButtonType.Pause)
            {
                buttonState = PushButtonState.Pressed;
            }
            else
            {
                buttonState = (highlightButtonType == ButtonType.Pause) ? PushButtonState.Hot : PushButtonState.Normal;
            }

            return buttonState;
        }

        private PushButtonState GetCancelButtonState()
        {
            ButtonStatus buttonStatus = GetCancelButtonStatus();
            if (buttonStatus != ButtonStatus.Enabled)
            {
                return PushButtonState.Disabled;
            }

            PushButtonState buttonState = PushButtonState.Normal;
            // 現在処理中のものはテキストを止めているため、Pressedを上書きする
            if (cancelEventHandle.WaitOne(0))
            {
                buttonState = PushButtonState.Pressed;
            }
            else if (moveButtonType == ButtonType.Cancel)
            {
                buttonState = PushButtonState.Pressed;
            }
            else
            {
                buttonState = (highlightButtonType == ButtonType.Cancel) ? PushButtonState.Hot : PushButtonState.Normal;
            }

            return buttonState;
        }

        /// <summary>
        /// フォルダを開く動作の現在状態取得処理
        /// </summary>
        /// <returns></returns>
        private ButtonStatus GetFolderOpenButtonStatus()
        {
            if (fileCreatedEventHandle.WaitOne(0))
            {
                // 「ファイル作成済み」だったら正常終了とみなす
                return ButtonStatus.Enabled;
            }
            else
            {
                return ButtonStatus.Hide;
            }
        }

        /// <summary>
        /// 開始処理の現在状態取得処理
        /// </summary>
        /// <returns></returns>
        private ButtonStatus GetStartButtonStatus()
        {
            // Checked in order: never started or paused enables Start/Resume, an unanswered pause
            // request shows it disabled, and any other state, running or ended, hides it so the
            // Pause button takes its place.
            if (taskMainTask == null)
            {
                // 実行前は有効
                return ButtonStatus.Enabled;
            }
            else if (pausedEventHandle.WaitOne(0))
            {
                // 一時停止中も有効
                return ButtonStatus.Enabled;
            }
            else if (pauseEventHandle.WaitOne(0))
            {
                // 一時停止の問い合わせ中はDisable
                return ButtonStatus.Disabled;
            }
            else
            {
                // 開始ボタンが無効
                return ButtonStatus.Hide;
            }
        }

        /// <summary>
        /// 一時停止処理の現在状態の取得
        /// </summary>
        /// <returns></returns>
        private ButtonStatus GetPauseButtonStatus()
        {
            // Hidden once paused or ended, disabled while a pause or cancel request awaits the
            // exporter, and otherwise enabled only when the current step allows pausing, so it
            // stays disabled before the section list arrives.
            if (pausedEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (pauseEventHandle.WaitOne(0))
            {
                // 処理中の Pause / Cancel は Disable で代用する
                return ButtonStatus.Disabled;
            }
            else if (cancelEventHandle.WaitOne(0))
            {
                return ButtonStatus.Disabled;
            }
            else if (canceledEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (fileCreatedEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (finishedEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (erroredEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }

            return GetStatusValueForPaint().EnabledPause ? ButtonStatus.Enabled : ButtonStatus.Disabled;
        }

        private ButtonStatus GetCancelButtonStatus()
        {
            // IsTaskPaused is also true before the first start and after the run ended for any
            // reason, so Cancel is enabled in all those states and its click then removes the row
            // directly through DeleteTask. While running, it is disabled during a pending request
            // and otherwise follows the current step's EnabledCancel.
            if (IsTaskPaused)
            {
                // 一時停止中のキャンセルは可能
                return ButtonStatus.Enabled;
            }
            else if (pauseEventHandle.WaitOne(0))
            {
                // 処理中の Pause / Cancel は Disable で代用する
                return ButtonStatus.Disabled;
            }
            else if (pausedEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (cancelEventHandle.WaitOne(0))
            {
                return ButtonStatus.Disabled;
            }
            else if (canceledEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (fileCreatedEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (finishedEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }
            else if (erroredEventHandle.WaitOne(0))
            {
                return ButtonStatus.Hide;
            }

            return (GetStatusValueForPaint().EnabledCancel || IsTaskPaused) ? ButtonStatus.Enabled : ButtonStatus.Disabled;
        }

        private ButtonType HitTestButtonType(Rectangle clientBounds, Point location)
        {
            // Only enabled buttons are hit, so a click on a disabled or hidden one returns None.
            if (GetFolderOpenButtonBounds(clientBounds).Contains(location) && GetFolderOpenButtonStatus() == ButtonStatus.Enabled)
            {
                return ButtonType.FolderOpen;
            }
            else if (GetStartPauseButtonBounds(clientBounds).Contains(location))
            {
                // The shared spot answers as Start when that is enabled, else as Pause.
                if (GetStartButtonStatus() == ButtonStatus.Enabled)
                {
                    return ButtonType.Start;
                }
                else if (GetPauseButtonStatus() == ButtonStatus.Enabled)
                {
                    return ButtonType.Pause;
                }

                return ButtonType.None;
            }
            else if (GetCancelButtonBounds(clientBounds).Contains(location) && GetCancelButtonStatus() == ButtonStatus.Enabled)
            {
                return ButtonType.Cancel;
            }

            return ButtonType.None;
        }

        /// <summary>
        /// マウスダウンイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        /// <param name="clientBounds"></param>
        public void OnMouseDown(MouseEventArgs e, Rectangle clientBounds)
        {
            // The pressed button is remembered so its action fires only if the release happens
            // over the same button.
            pushButtonType = HitTestButtonType(clientBounds, e.Location);
            moveButtonType = pushButtonType;

            targetDataGridView.InvalidateCell(targetDataGridViewCell);
        }
        /// <summary>
        /// マウスムーブイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        /// <param name="clientBounds"></param>
        public void OnMouseMove(MouseEventArgs e, Rectangle clientBounds)
        {
            // While the left button is held, hover is off and the pressed look follows whether the
            // pointer is back over the pressed button; otherwise the hovered button is
            // highlighted.
            if ((e.Button & MouseButtons.Left) != 0)
            {
                highlightButtonType = ButtonType.None;
                ButtonType intersectType = HitTestButtonType(clientBounds, e.Location);
                if (pushButtonType == intersectType)
                {
                    // フォーカス外から移動してきた場合もPressedとするため、moveButtonTypeを使用する
                    moveButtonType = pushButtonType;
                }
                else
                {
                    moveButtonType = ButtonType.None;
                }
            }
            else
            {
                highlightButtonType = HitTestButtonType(clientBounds, e.Location);
            }

            // 描画更新
            targetDataGridView.InvalidateCell(targetDataGridViewCell);
        }
        /// <summary>
        /// マウスアップイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        /// <param name="clientBounds"></param>
        public void OnMouseUp(MouseEventArgs e, Rectangle clientBounds)
        {
            ButtonType intersectType = HitTestButtonType(clientBounds, e.Location);
            // moveButtonType is None once the pointer left the pressed button, so dragging off a
            // button before release cancels the click.
            if (moveButtonType != ButtonType.None && moveButtonType == intersectType)
            {
                switch (moveButtonType)
                {
                    case ButtonType.Start:
                        // Also used to resume: a paused task is relaunched with the same settings
                        // file.
                        ExportTaskStart();
                        break;

                    case ButtonType.Pause:
                        // Only a request: ServerMain passes it to the exporter in its next reply,
                        // and the paused state is set once the exporter ends with Pause.
                        pauseEventHandle.Set();
                        break;

                    case ButtonType.Cancel:
                        // With no running task there is no exporter to tell, so the task is
                        // removed here on the UI thread.
                        if (IsTaskPaused)
                        {
                            // 一時停止中は、直接キャンセルイベントを発行する
                            DeleteTask(TaskEndResult.Cancel);
                            // タスクを削除しているのでDataGridViewから取り除かれている
                            // ここに制御が戻った後は呼び出し元が対象のCellを描画更新しようとするため
                            // 以降は強制的にスルーさせる
                            return;
                        }
                        else
                        {
                            // The exporter learns of it as the reply to its next message.
                            cancelEventHandle.Set();
                        }
                        break;

                    case ButtonType.FolderOpen:
                        // explorer.exe with /select opens the output's folder with the file
                        // selected.
                        Process.Start("explorer.exe", $@"/select,""{OutputFileName}""");
                        break;

                    default:
                        break;
                }
            }

            // Press state is cleared after every release, and hover moves to the button under the
            // pointer.
            pushButtonType = ButtonType.None;
            moveButtonType = ButtonType.None;
            highlightButtonType = intersectType;

            // 描画更新
            targetDataGridView.InvalidateCell(targetDataGridViewCell);
        }

        /// <summary>
        /// マウスリーブイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        /// <param name="clientBounds"></param>
        public void OnMouseLeave(DataGridViewCellEventArgs e, Rectangle clientBounds)
        {
            // Leaving the cell drops both the pressed and the hover look.
            moveButtonType = ButtonType.None;
            highlightButtonType = ButtonType.None;

            // 描画更新
            targetDataGridView.InvalidateCell(targetDataGridViewCell);
        }

        private static Rectangle GetFileNameTextBounds(Rectangle clientBounds)
        {
            Rectangle fileNameTextBounds = new Rectangle();
            // The first line holds the output file name, from the left margin to 8 units short of
            // the right edge.
            fileNameTextBounds.X = clientBounds.X + HorizonMargin;
            fileNameTextBounds.Y = clientBounds.Y;
            fileNameTextBounds.Width = clientBounds.Width - fileNameTextBounds.X - (int)(DpiHelper.ToDevice(8) + 0.5);
            fileNameTextBounds.Height = ButtonHeight;

            return fileNameTextBounds;
        }
        private static Rectangle GetMessageTextBounds(Rectangle clientBounds)
        {
            Rectangle fileNameTextBounds = new Rectangle();
            fileNameTextBounds.X = clientBounds.X + HorizonMargin;
            // Second line, with the same horizontal extent as the file name.
            fileNameTextBounds.Y = clientBounds.Y + ButtonHeight;
            fileNameTextBounds.Width = clientBounds.Width - fileNameTextBounds.X - (int)(DpiHelper.ToDevice(8) + 0.5);
            fileNameTextBounds.Height = ButtonHeight;

            return fileNameTextBounds;
        }
        private static Rectangle GetProgressTextBounds(Rectangle clientBounds)
        {
            Rectangle progressTextBounds = new Rectangle();
            // Right-aligned count on the second line, above the buttons and as wide as two of
            // them.
            progressTextBounds.X = clientBounds.Right - ButtonWidth * 2;
            progressTextBounds.Y = clientBounds.Y + ButtonHeight;
            progressTextBounds.Width = ButtonWidth * 2;
            progressTextBounds.Height = ButtonHeight;

            return progressTextBounds;
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="e"></param>
        /// <param name="clientBounds"></param>
        /// <param name="foreColor"></param>
        /// <param name="progressAnimatedImage"></param>
        public void DrawTaskRow(DataGridViewCellPaintingEventArgs e, Rectangle clientBounds,
            Color foreColor, Bitmap progressAnimatedImage)
        {
            // Paints three lines: bold output file name, a status message with an optional count
            // on the right, then the progress bar and buttons. The idle branch picks its message
            // by flag in the order finished, paused, canceled, errored, else ready; the running
            // branch draws from a GetStatusValueForPaint snapshot.
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;

            // 出力ファイル名
            using (var txtFont = new Font(e.CellStyle.Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, Path.GetFileName(OutputFileName),
                    txtFont, GetFileNameTextBounds(clientBounds), foreColor, flags | TextFormatFlags.Default);
            }

            if (VisibleStartButton)
            {
                // メッセージの描画
                if (finishedEventHandle.WaitOne(0))
                {
                    TextRenderer.DrawText(e.Graphics, LanguageText.MessageSavedSuccessfully,
                        e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor, flags);
                }
                else if (pausedEventHandle.WaitOne(0))
                {
                    TextRenderer.DrawText(e.Graphics, LanguageText.MessageResumeOperation,
                        e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor, flags);
                }
                else if (canceledEventHandle.WaitOne(0))
                {
                    TextRenderer.DrawText(e.Graphics, LanguageText.MessageCanceled,
                        e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor, flags);
                }
                else if (erroredEventHandle.WaitOne(0))
                {
                    TextRenderer.DrawText(e.Graphics, LanguageText.MessageSavedErrored,
                        e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor, flags);
                }
                else
                {
                    TextRenderer.DrawText(e.Graphics, LanguageText.BeginReadyMode,
                        e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor, flags);
                }
            }
            else
            {
                var statusValueForPaint = GetStatusValueForPaint();

                // A pending cancel or pause hides the step message; the canceling or pausing text
                // replaces it only when a progress value exists, since ProgressValue -1 draws just
                // the busy image.
                var isWaitCancelEvent = cancelEventHandle.WaitOne(0);
                var isWaitPauseEvent = pauseEventHandle.WaitOne(0);

                // 進捗率の数字
                if (statusValueForPaint.IsProgressTextEnabled)
                {
                    TextRenderer.DrawText(e.Graphics, statusValueForPaint.ProgressText,
                        e.CellStyle.Font, GetProgressTextBounds(clientBounds), foreColor,
                        flags | TextFormatFlags.Right);
                }

                // プロセスの説明テキスト
                if (!isWaitCancelEvent && !isWaitPauseEvent)
                {
                    TextRenderer.DrawText(e.Graphics, statusValueForPaint.Message,
                        e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor,
                        flags | TextFormatFlags.Default);
                }

                // プロセスの進捗状況の表示
                if (statusValueForPaint.ProgressValue != -1)
                {
                    // プロセスの進捗率
                    ProgressBarRenderer.DrawHorizontalBar(e.Graphics, GetProgressBarBounds(clientBounds));
                    ProgressBarRenderer.DrawHorizontalChunks(e.Graphics, GetProgressChunkBounds(clientBounds,
                        statusValueForPaint.ProgressValue));

                    if (isWaitCancelEvent)
                    {
                        // キャンセル処理
                        TextRenderer.DrawText(e.Graphics, LanguageText.MessageCanceling,
                            e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor, flags);

                        // The animated image is one button-height square at the top right of the
                        // cell, shown while the request waits for the exporter.
                        e.Graphics.DrawImage(progressAnimatedImage,
                            clientBounds.Right - HorizonMargin - ButtonHeight, clientBounds.Y,
                            ButtonHeight, ButtonHeight);
                    }
                    else if (isWaitPauseEvent)
                    {
                        // 一時停止処理
                        TextRenderer.DrawText(e.Graphics, LanguageText.MessagePausing,
                            e.CellStyle.Font, GetMessageTextBounds(clientBounds), foreColor, flags);

                        e.Graphics.DrawImage(progressAnimatedImage,
                            clientBounds.Right - HorizonMargin - ButtonHeight, clientBounds.Y,
                            ButtonHeight, ButtonHeight);
                    }
                }
                else
                {
                    // 進捗値が無い場合はプログレスバーを描画せず、処理中アニメーションのみ表示する
                    e.Graphics.DrawImage(progressAnimatedImage,
                        clientBounds.Right - HorizonMargin - ButtonHeight, clientBounds.Y + (int)(DpiHelper.ToDevice(2) + 0.5),
                        ButtonHeight, ButtonHeight);
                }
            }

            // ボタン描画
            if (GetStartButtonStatus() != ButtonStatus.Hide)
            {
                // The Start spot reads Resume while a pause is requested or in effect, e.g. after
                // Initialize found a .pause marker.
                if (pauseEventHandle.WaitOne(0) || pausedEventHandle.WaitOne(0))
                {
                    ButtonRenderer.DrawButton(e.Graphics, GetStartPauseButtonBounds(clientBounds),
                        LanguageText.ButtonResume, e.CellStyle.Font, false, GetStartButtonState());
                }
                else
                {
                    ButtonRenderer.DrawButton(e.Graphics, GetStartPauseButtonBounds(clientBounds),
                        LanguageText.ButtonStart, e.CellStyle.Font, false, GetStartButtonState());
                }
            }
            else if(GetPauseButtonStatus() != ButtonStatus.Hide)
            {
                ButtonRenderer.DrawButton(e.Graphics, GetStartPauseButtonBounds(clientBounds),
                    LanguageText.ButtonPause, e.CellStyle.Font, false, GetPauseButtonState());
            }

            if (GetCancelButtonStatus() != ButtonStatus.Hide)
            {
                ButtonRenderer.DrawButton(e.Graphics, GetCancelButtonBounds(clientBounds),
                    LanguageText.ButtonCancel, e.CellStyle.Font, false, GetCancelButtonState());
            }

            // Shown only after the output copy succeeded; painted last, it covers the Start and
            // Cancel spots.
            if (GetFolderOpenButtonStatus() != ButtonStatus.Hide)
            {
                ButtonRenderer.DrawButton(e.Graphics, GetFolderOpenButtonBounds(clientBounds),
                    LanguageText.ButtonOpenFolder, e.CellStyle.Font, false, GetFolderOpenButtonState());
            }
        }
        #endregion


        private SectionInfo CurrentSectionInfo
        {
            get
            {
                // Before RegisterSectionInfos adds entries the placeholder is returned; afterwards
                // CurrentSection indexes the list directly.
                return (SectionInfos.Count == 0) ? DummySectionInfo : SectionInfos[CurrentSection];
            }
        }

        /// <summary>
        /// セクション値加算処理
        /// </summary>
        private int SectionBaseValue
        {
            get
            {
                // Sum of the ratios of the steps before the current one, e.g. ratios 100, 600, 300
                // with CurrentSection 2 give 700.
                int sectionBaseValue = 0;
                for (int i = 0; i < CurrentSection && i < SectionInfos.Count; i++)
                {
                    sectionBaseValue += SectionInfos[i].Ratio;
                }
                return sectionBaseValue;
            }
        }

        /// <summary>
        /// セクション値幅
        /// </summary>
        private int SectionRangeValue
        {
            get
            {
                return CurrentSectionInfo.Ratio;
            }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        private string Message
        {
            get { return CurrentSectionInfo.Message; }
        }

        /// <summary>
        /// カウントテキスト
        /// </summary>
        private string ProgressText
        {
            // e.g. CountText {0}/{1} with count 3 of 10 gives 3/10; an empty CountText gives an
            // empty string.
            get { return string.Format(CurrentSectionInfo.CountText, SectionCurrentValue, SectionMaxValue); }
        }

        /// <summary>
        /// 進捗値
        /// </summary>
        private int ProgressValue
        {
            get
            {
                // Maps the count within the current step onto its share of the 0 to 1000 scale:
                // ratios 100, 600, 300, CurrentSection 1, SectionMaxValue 50 and count 25 give 100
                // + 25 * 600 / 50 = 400, 40 percent of the bar. Integer division truncates; -1
                // means no bar.
                if (SectionMaxValue == 0 || SectionRangeValue == 0) return -1;
                return SectionBaseValue + SectionCurrentValue * SectionRangeValue / SectionMaxValue;
            }
        }

        /// <summary>
        /// 一時停止ボタンを有効化する
        /// </summary>
        private bool EnabledPause
        {
            get
            {
                return CurrentSectionInfo.EnabledPause;
            }
        }

        /// <summary>
        /// キャンセルボタンが有効
        /// </summary>
        private bool EnabledCancel
        {
            get
            {
                return CurrentSectionInfo.EnabledCancel;
            }
        }

        private void SetProgressValue(int value)
        {
            // Runs on the task thread: the value changes under the lock, then Invoke redraws the
            // cell on the UI thread and waits for it.
            Monitor.Enter(CriticalSection);
            SectionCurrentValue = value;
            Monitor.Exit(CriticalSection);
            targetDataGridView.Invoke(new DeleteTaskInvokeDelegate(InvalidateInvoke), targetDataGridViewCell);
        }

        private void ProgressPerformStep()
        {
            Monitor.Enter(CriticalSection);
            // Adds one per ProgressPerformStep message, the relative counterpart of
            // SetProgressValue's absolute count.
            SectionCurrentValue++;
            Monitor.Exit(CriticalSection);
            targetDataGridView.Invoke(new DeleteTaskInvokeDelegate(InvalidateInvoke), targetDataGridViewCell);
        }

        private void SetProgressSection(int section, int maxValue)
        {
            Monitor.Enter(CriticalSection);
            // Section, maximum and count change together under one lock, so a paint never sees the
            // new section with the old count.
            CurrentSection = section;
            SectionMaxValue = maxValue;
            SectionCurrentValue = 0;
            Monitor.Exit(CriticalSection);

            targetDataGridView.Invoke(new DeleteTaskInvokeDelegate(InvalidateInvoke), targetDataGridViewCell);
        }

        #region 列挙型定義（ボタンタイプ、ボタンステータス、タスク終了状態）
        /// <summary>
        /// None means no button was hit or pressed.
        /// </summary>
        private enum ButtonType
        {
            None,
            Start,
            Pause,
            Cancel,
            FolderOpen
        }
        /// <summary>
        /// Hide skips drawing, Disabled draws greyed and ignores clicks, Enabled is clickable.
        /// </summary>
        private enum ButtonStatus
        {
            Hide,
            Disabled,
            Enabled,
        }
        /// <summary>
        /// Default means keep reading messages, ProjectFileSaved means the temporary .rvt is ready
        /// to copy, and the other values end the loop and choose what DeleteTask reports.
        /// </summary>
        private enum TaskEndResult
        {
            Default,
            Error,
            ProjectFileSaved,
            Finish,
            Pause,
            Cancel,
        }
        #endregion

        #region ダミー
        /// <summary>
        /// Its instance serves only as the lock object CriticalSection.
        /// </summary>
        private class Dummy
        {
        }
        #endregion
    }
}
