/*
 * Supplies each user-visible string of the Revit file save-management dialog in Japanese, Chinese
 * or English through static read-only properties. Each property switches on the shared
 * CurrentLanguage value at the moment it is read. Callers therefore set CurrentLanguage before
 * building the UI and then read the properties. Text already copied into controls keeps its old
 * language until it is read again. Every property has its own JP and CN case, while EN and any
 * other value fall through to the English default branch.
 */
namespace RebroLinkBimRvTaskMgr
{
    /// <summary>
    /// Holds no instance state; everything is static, so one language setting applies to the whole
    /// process.
    /// </summary>
    class LanguageText
    {
        /// <summary>
        /// Implicit numbering makes these JP=0, CN=1, EN=2. No property has an EN case, so English
        /// text comes only from each default branch, which also catches a value cast from an
        /// out-of-range integer such as 3.
        /// </summary>
        public enum LanguageType
            { JP=0, CN, EN };

        /// <summary>
        /// Nothing in this class assigns it, so until a caller does, it holds
        /// default(LanguageType), which is JP (0), and every property returns Japanese text.
        /// </summary>
        public static LanguageType CurrentLanguage
        { get; set; }

        public static string DialogTitle
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "Revit (rvt) ファイルの保存管理";
                    case LanguageType.CN:
                        return "Revit (rvt) 文件存储管理";

                    default:
                        return "Revit (rvt) file save management";
                }
            }
        }
        public static string MessageInitializing
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "準備中...";
                    case LanguageType.CN:
                        return "在筹备...";

                    default:
                        return  "in preparation...";
                }
            }
        }
        public static string ButtonStart
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "開始";
                    case LanguageType.CN:
                        return "开始";

                    default:
                        return  "Start";
                }
            }
        }
        public static string ButtonResume
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "再開";
                    case LanguageType.CN:
                        return "恢复";

                    default:
                        return  "Resume";
                }
            }
        }
        /// <summary>
        /// The JP and CN branches return identical text here, as they also do in ButtonCancel
        /// below.
        /// </summary>
        public static string ButtonPause
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "停止";
                    case LanguageType.CN:
                        return "停止";

                    default:
                        return  "Pause";
                }
            }
        }
        public static string ButtonCancel
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "取消";
                    case LanguageType.CN:
                        return "取消";

                    default:
                        return  "Cancel";
                }
            }
        }
        public static string ButtonOpenFolder
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "ファイルの場所を開く";
                    case LanguageType.CN:
                        return "打开文件所在位置";

                    default:
                        return  "Open file location";
                }
            }
        }
        /// <summary>
        /// MessageCanceling and MessagePausing describe an operation still under way, while
        /// MessageCanceled further down reports one that has finished.
        /// </summary>
        public static string MessageCanceling
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "出力の取消中です...";
                    case LanguageType.CN:
                        return "取消输出...";

                    default:
                        return  "The export is canceling ...";
                }
            }
        }
        public static string MessagePausing
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return  "出力の停止中です...";
                    case LanguageType.CN:
                        return  "停止输出...";

                    default:
                        return  "The export is pausing ...";
                }
            }
        }
        public static string MessageSavedSuccessfully
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "ファイルは正常に保存されました。";
                    case LanguageType.CN:
                        return "文件已成功保存。";

                    default:
                        return  "The file was saved successfully.";
                }
            }
        }
        /// <summary>
        /// The bracketed word in each language matches that language's ButtonResume text (再開, 恢复,
        /// Resume), so renaming the button means editing this message as well.
        /// </summary>
        public static string MessageResumeOperation
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "[再開]で中断された位置から出力処理を開始します。";
                    case LanguageType.CN:
                        return "输出处理从被 [恢复] 中断的位置开始。";

                    default:
                        return  "Export processing starts from the position where it was interrupted by [Resume].";
                }
            }
        }
        public static string MessageCanceled
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "出力は取消されました。";
                    case LanguageType.CN:
                        return "输出已被取消。";


                    default:
                        return  "The export has been cancelled.";
                }
            }
        }
        public static string MessageSavedErrored
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "出力中にエラーが発生しました。";
                    case LanguageType.CN:
                        return "输出时发生错误。";

                    default:
                        return  "An error occurred during export.";
                }
            }
        }
        public static string BeginReadyMode
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "現在出力中のタスクを終了後、保存を開始します。";
                    case LanguageType.CN:
                        return "完成当前正在输出的任务后，开始保存。";

                    default:
                        return  "After finishing the task currently being output, start saving.";
                }
            }
        }
        public static string MessageBoxInformation01
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "ファイルの出力処理中はダイアログを閉じることはできません。";
                    case LanguageType.CN:
                        return "输出文件时无法关闭对话框。"
;
                    default:
                        return  "The dialog cannot be closed while the file is being output.";
                }
            }
        }
        /// <summary>
        /// Each language joins two sentences with a CRLF so they display on separate lines. The
        /// second sentence refers to a [No] choice, whose label comes from whatever dialog shows
        /// this text, not from this class.
        /// </summary>
        public static string MessageSaveOverwrite
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "ファイルを上書きしますか？" + "\r\n" +
                            "[いいえ]を選択すると、ファイル名に番号を付けて別名で保存します。";
                    case LanguageType.CN:
                        return "覆盖文件？" + "\r\n" +
                            "选择 [否] 为文件名添加一个数字并以不同的名称保存。";

                    default:
                        return  "Overwrite file?" + "\r\n" +
                            "Select [No] to add a number to the file name and save it with a different name.";
                }
            }
        }
        /// <summary>
        /// Unlike the other branches, only the JP text mentions a [Cancel] choice that saves under
        /// a numbered name, and its line break falls before that sentence. The CN and EN branches
        /// end with just the retry question after the break. The EN first part ends in a space so
        /// its two opening sentences stay separated once concatenated.
        /// </summary>
        public static string MessageSaveFailedOverwrite
        {
            get {
                switch (CurrentLanguage) {
                    case LanguageType.JP:
                        return "上書きできませんでした。" +
                            "ファイルが使用中の可能性があります。再試行しますか？" +
                            "\r\n" +
                            "[キャンセル]を選択すると、ファイル名に番号を付けて別名で保存します。";
                    case LanguageType.CN:
                        return	"无法覆盖。" +
                            "文件可能正在使用中。"
                            + "\r\n" +
                            "你想再试一次吗？";

                    default:
                        return  "Could not overwrite. " +
                            "File may be in use." +
                            "\r\n" +
                            "Would you like to try again?";
                }
            }
        }
    }
}
