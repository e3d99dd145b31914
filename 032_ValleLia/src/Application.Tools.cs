/*
 * Gathers the small static helpers the rest of the program calls for screen scaling, keyboard
 * state, native window messages, touch input, working files, file dialogs and copying, the
 * clipboard, cursors and recent-item lists. Most helpers are stateless wrappers, but a few keep
 * process-wide state that their callers must keep balanced: the cached DPI and font, the
 * wait-cursor and parallel-job counters, and the registered gesture controls. Start and End calls,
 * like SuspendDrawing and ResumeDrawing, are meant to come in pairs. Work that needs the main
 * window goes through mainForm and quietly does nothing while it is null.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using WinFormsCursors = System.Windows.Forms.Cursors;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>Sizes are written for 96 dpi and scaled to the screen's dpi.</summary>
        public static class DpiHelper
        {
            /// <summary>
            /// The size every logical value is written for; a device DPI equal to it makes every
            /// conversion an identity.
            /// </summary>
            public const int LogicalDpi = 96;
            /// <summary>
            /// Zero means not yet measured; DeviceDpi fills it on first read and keeps it for the
            /// life of the process.
            /// </summary>
            private static int deviceDpi;
            /// <summary>
            /// Created on first use and then shared by every control SetupDefaultFont touches, so
            /// disposing it would affect all of them.
            /// </summary>
            private static Font defaultFont;

            public static int DeviceDpi
            {
                get
                {
                    // Measured once, so later changes to the screen's DPI while the program runs
                    // are not seen.
                    if (deviceDpi == 0)
                    {
                        try
                        {
                            // A Graphics for a zero window handle reads the screen's own
                            // resolution; rounding turns a value such as 143.99 into 144.
                            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                            {
                                deviceDpi = (int)System.Math.Round(graphics.DpiX);
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure to measure falls back to 96, so sizes are drawn unscaled
                            // instead of the program failing.
                            deviceDpi = LogicalDpi;
                        }
                        // Guards against a zero or negative reading, which would otherwise divide
                        // by zero in ToLogical.
                        if (deviceDpi <= 0)
                        {
                            deviceDpi = LogicalDpi;
                        }
                    }
                    return deviceDpi;
                }
            }

            public static int ToDevice(int logical)
            {
                // Scales, then rounds half to even: at 144 dpi 10 becomes 15; at 120 dpi 10 gives
                // 12.5, which rounds to 12.
                return (int)System.Math.Round(logical * (double)DeviceDpi / LogicalDpi);
            }

            public static double ToDevice(double logical)
            {
                // No rounding here, so fractional results such as 12.5 at 120 dpi are kept.
                return logical * DeviceDpi / LogicalDpi;
            }

            public static float ToDevice(float logical)
            {
                // Computed in double and narrowed to float only at the end.
                return (float)(logical * (double)DeviceDpi / LogicalDpi);
            }

            public static Size ToDevice(Size logical)
            {
                // Each side is rounded on its own, so aspect ratios can drift by a pixel.
                return new Size(ToDevice(logical.Width), ToDevice(logical.Height));
            }

            /// <summary>The image drawn at the device's size (itself when the DPI is the logical one).</summary>
            public static System.Drawing.Image ToDevice(System.Drawing.Image logical)
            {
                // At the logical DPI, or for null, the same object comes back; only in the scaled
                // case is there a new Bitmap for the caller to own.
                if (logical == null || DeviceDpi == LogicalDpi)
                {
                    return logical;
                }
                // Resamples the image into a new bitmap of the scaled size; the input image is
                // left untouched.
                return new System.Drawing.Bitmap(logical, ToDevice(logical.Size));
            }

            public static Padding ToDevice(Padding logical)
            {
                // Each edge is scaled and rounded separately.
                return new Padding(ToDevice(logical.Left), ToDevice(logical.Top), ToDevice(logical.Right), ToDevice(logical.Bottom));
            }

            public static Point ToDevice(Point logical)
            {
                return new Point(ToDevice(logical.X), ToDevice(logical.Y));
            }

            public static Rectangle ToDevice(Rectangle logical)
            {
                // Position and size are scaled independently, so the right edge may differ by a
                // pixel from scaling X + Width.
                return new Rectangle(ToDevice(logical.X), ToDevice(logical.Y), ToDevice(logical.Width), ToDevice(logical.Height));
            }

            public static int ToLogical(int device)
            {
                // The inverse of ToDevice(int): at 144 dpi 15 becomes 10. A round trip can be off
                // by one where rounding lost a fraction.
                return (int)System.Math.Round(device * (double)LogicalDpi / DeviceDpi);
            }

            /// <summary>Gives the control the program's user interface font.</summary>
            public static void SetupDefaultFont(Control control)
            {
                // The font is built once, on the first call, and every later control gets the same
                // instance.
                if (defaultFont == null)
                {
                    defaultFont = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
                }
                control.Font = defaultFont;
            }
        }

        /// <summary>Set while a script runs the commands instead of the user.</summary>
        public static class Script
        {
            /// <summary>
            /// A plain static flag with no locking; whoever sets it must clear it when the script
            /// ends.
            /// </summary>
            public static bool Start { get; set; }
        }

        public static class ModifierKeys
        {
            /// <summary>
            /// Read fresh from Windows Forms on every access, so each property reflects the keys
            /// held at that moment.
            /// </summary>
            private static Keys Keys { get { return Control.ModifierKeys; } }
            /// <summary>
            /// True whenever Ctrl is among the held keys; with Ctrl+Shift, Ctrl is true but
            /// CtrlOnly is false.
            /// </summary>
            public static bool Ctrl { get { return (Keys & Keys.Control) != 0; } }
            public static bool Shift { get { return (Keys & Keys.Shift) != 0; } }
            public static bool Alt { get { return (Keys & Keys.Alt) != 0; } }
            /// <summary>
            /// Needs Control to be the only modifier held.
            /// </summary>
            public static bool CtrlOnly { get { return Keys == Keys.Control; } }
            public static bool ShiftOnly { get { return Keys == Keys.Shift; } }
            /// <summary>
            /// True only when no modifier key is held at all.
            /// </summary>
            public static bool None { get { return Keys == Keys.None; } }
        }

        /// <summary>
        /// Windows message numbers used with SendMessage and for comparing against incoming
        /// messages.
        /// </summary>
        public enum WM
        {
            SETREDRAW = 0x000B,
            SYSCOMMAND = 0x0112,
            RBUTTONUP = 0x0205,
        }

        public static class Windows
        {
            [DllImport("user32.dll")]
            private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
            [DllImport("user32.dll")]
            private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);
            [DllImport("user32.dll")]
            private static extern int TrackPopupMenu(IntPtr menu, int flags, int x, int y, int reserved, IntPtr hWnd, IntPtr rect);

            /// <summary>
            /// Every native call below is skipped unless the platform is Windows NT, so on other
            /// platforms only the managed parts run.
            /// </summary>
            private static bool IsWindows { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

            /// <summary>Stops the control redrawing until ResumeDrawing.</summary>
            public static void SuspendDrawing(Control control)
            {
                // Without a handle there is no window to message yet, so only layout is suspended.
                if (IsWindows && control.IsHandleCreated)
                {
                    // A WM_SETREDRAW with wParam 0 tells the window to stop painting until a later
                    // WM_SETREDRAW with wParam 1.
                    SendMessage(control.Handle, (int)WM.SETREDRAW, IntPtr.Zero, IntPtr.Zero);
                }
                // Layout is suspended as well; ResumeDrawing must be called the same number of
                // times to resume it.
                control.SuspendLayout();
            }

            public static void ResumeDrawing(Control control)
            {
                ResumeDrawing(control, true);
            }

            public static void ResumeDrawing(Control control, bool redraw)
            {
                if (IsWindows && control.IsHandleCreated)
                {
                    // wParam 1 turns painting back on, but Windows does not repaint on its own
                    // what changed while it was off.
                    SendMessage(control.Handle, (int)WM.SETREDRAW, new IntPtr(1), IntPtr.Zero);
                }
                // Applies any layout that was held back while drawing was suspended.
                control.ResumeLayout();
                if (redraw)
                {
                    // Refresh invalidates and repaints at once, so the control shows what changed
                    // while drawing was off; passing false leaves repainting to the caller.
                    control.Refresh();
                }
            }

            /// <summary>Opens the window's system menu at a point on the screen and runs the item chosen.</summary>
            public static void ShowSystemMenu(Control control, Point screenPoint)
            {
                if (!IsWindows)
                {
                    return;
                }
                // false asks for the window's current system menu rather than a reset copy.
                IntPtr menu = GetSystemMenu(control.Handle, false);
                const int TPM_RETURNCMD = 0x0100;
                // With TPM_RETURNCMD the menu returns the chosen command id instead of posting it;
                // 0 means the menu was dismissed without a choice.
                int command = TrackPopupMenu(menu, TPM_RETURNCMD, screenPoint.X, screenPoint.Y, 0, control.Handle, IntPtr.Zero);
                if (command != 0)
                {
                    // Sending the id as WM_SYSCOMMAND makes the window act as if the item had been
                    // picked from its own title-bar menu.
                    SendMessage(control.Handle, (int)WM.SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
                }
            }
        }

        /// <summary>Touch gestures that controls ask for.</summary>
        public static class TouchWindow
        {
            public enum GestureType
            {
                All,
                Pan,
                Analog,
            }

            [DllImport("user32.dll")]
            private static extern IntPtr GetMessageExtraInfo();

            /// <summary>
            /// Holds each control until ReleaseGestureEvent removes it, so the control stays
            /// referenced until then.
            /// </summary>
            private static readonly Dictionary<Control, GestureType> registered = new Dictionary<Control, GestureType>();

            public static void RegisterGestureEvent(Control control, GestureType type)
            {
                // Registering a control again replaces its gesture type instead of adding a second
                // entry.
                registered[control] = type;
            }

            public static void ReleaseGestureEvent(Control control)
            {
                // Releasing a control that was never registered does nothing.
                registered.Remove(control);
            }

            /// <summary>True when the mouse message being handled was made by Windows from a touch or pen.</summary>
            public static bool IsLegacyEvent()
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return false;
                }
                // The named Windows signature for touch and pen input; masking off the low byte
                // keeps only the signature part of the message's extra info.
                const long MI_WP_SIGNATURE = 0xFF515700;
                const long SIGNATURE_MASK = 0xFFFFFF00;
                // GetMessageExtraInfo describes the last message the calling thread retrieved, so
                // this must be called while that mouse message is being handled.
                return (GetMessageExtraInfo().ToInt64() & SIGNATURE_MASK) == MI_WP_SIGNATURE;
            }
        }

        /// <summary>Working files and folders under the temporary folder.</summary>
        public static class Temporary
        {
            /// <summary>Makes a new empty folder and gives its path, without a closing separator.</summary>
            public static string CreateFolder()
            {
                // A GUID in "N" form is 32 hex digits with no hyphens, giving a unique folder name
                // under the temporary folder.
                string path = Path.Combine(Directories.Temporary, Guid.NewGuid().ToString("N"));
                // CreateDirectory also creates the temporary folder itself if it is missing.
                Directory.CreateDirectory(path);
                return path;
            }

            /// <summary>A new file name with the extension (given without its dot) in the temporary folder.</summary>
            public static string CreateFileName(string extension)
            {
                // Only the parent folder is created; the file itself is not, so the caller chooses
                // how to open it.
                Directory.CreateDirectory(Directories.Temporary);
                return Path.Combine(Directories.Temporary, Guid.NewGuid().ToString("N") + "." + extension);
            }

            /// <summary>A new working file open for reading and writing; DeleteStream closes and removes it.</summary>
            public static FileStream CreateStream()
            {
                // CreateNew throws instead of overwriting if a file of that name already exists.
                return new FileStream(CreateFileName("tmp"), FileMode.CreateNew, FileAccess.ReadWrite);
            }

            public static void DeleteStream(FileStream stream)
            {
                // The path is read before Dispose so the file can be deleted once the handle is
                // closed.
                string path = stream.Name;
                stream.Dispose();
                // The result of DeleteFile is ignored, so a file that cannot be deleted is simply
                // left behind.
                DeleteFile(path);
            }

            public static bool DeleteFolder(string path)
            {
                try
                {
                    if (Directory.Exists(path))
                    {
                        // Deletes the folder recursively, with everything in it.
                        Directory.Delete(path, true);
                    }
                    // A folder that does not exist also counts as success.
                    return true;
                }
                catch (Exception)
                {
                    // Any failure, such as a file still open inside, is turned into false instead
                    // of an exception.
                    return false;
                }
            }

            public static bool DeleteFile(string path)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        // An already missing file counts as deleted, giving true.
                        File.Delete(path);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // The academic edition reads and writes its files through a working copy; without its
            // licence the program's own file is used as it is.
            public static string BeginLoadForAcademic(string fileName, string extension)
            {
                return fileName;
            }

            public static void EndLoadForAcademic(string workFileName, string fileName)
            {
            }

            public static string BeginSaveForAcademic(string fileName)
            {
                return fileName;
            }

            public static bool EndSaveForAcademic(string workFileName, string fileName)
            {
                return true;
            }
        }

        public static class Tools
        {
            public static void AddOpenFileProcessByIdle(string fileName)
            {
                // While mainForm is null the request is dropped without notice.
                if (mainForm != null)
                {
                    mainForm.AddOpenFileProcessByIdle(fileName);
                }
            }

            /// <summary>File dialog check: the name must end with an Excel extension.</summary>
            public static void CheckExcelFileName(object sender, CancelEventArgs e)
            {
                // Used as a file dialog's FileOk handler; setting e.Cancel keeps the dialog open
                // so the user can choose again.
                FileDialog dialog = sender as FileDialog;
                if (dialog == null)
                {
                    return;
                }
                // Lowercased first, so ".XLSX" is accepted as well as ".xlsx".
                string extension = Path.GetExtension(dialog.FileName).ToLowerInvariant();
                if (extension != ".xlsx" && extension != ".xls" && extension != ".xlsm")
                {
                    MessageBox.ShowError("Excelファイル（*.xlsx）を指定してください。", dialog.Title);
                    e.Cancel = true;
                }
            }

            /// <summary>File dialog check: the full path must fit in the 259 characters Windows allows.</summary>
            public static void CheckFileNameLength(object sender, CancelEventArgs e)
            {
                FileDialog dialog = sender as FileDialog;
                // A full path longer than 259 characters is refused; exactly 259 is still
                // accepted.
                if (dialog != null && dialog.FileName.Length > 259)
                {
                    MessageBox.ShowError("ファイル名が長すぎます。", dialog.Title);
                    e.Cancel = true;
                }
            }

            /// <summary>File dialog check: the extension must be the dialog's default one.</summary>
            public static void CheckSpecifiedFileExt(object sender, CancelEventArgs e)
            {
                FileDialog dialog = sender as FileDialog;
                // Without a DefaultExt there is nothing to check against, so any name passes.
                if (dialog == null || string.IsNullOrEmpty(dialog.DefaultExt))
                {
                    return;
                }
                // The dot is trimmed from both sides, so DefaultExt works written as "csv" or
                // ".csv"; "a.CSV" passes, while "a.txt" or a name without an extension fails.
                string extension = Path.GetExtension(dialog.FileName).TrimStart('.');
                if (!string.Equals(extension, dialog.DefaultExt.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.ShowError(string.Format("拡張子が「.{0}」のファイルを指定してください。", dialog.DefaultExt.TrimStart('.')), dialog.Title);
                    e.Cancel = true;
                }
            }

            /// <summary>Reads an image into memory, so the file is not kept open.</summary>
            public static Bitmap CreateImage(string fileName)
            {
                try
                {
                    // Image.FromStream needs its stream for as long as the image lives, so the
                    // pixels are copied into a new Bitmap before the stream and image are
                    // disposed.
                    using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(fileName)))
                    using (Image image = Image.FromStream(stream))
                    {
                        return new Bitmap(image);
                    }
                }
                catch (Exception)
                {
                    // A missing, locked or unreadable file gives null instead of an exception.
                    return null;
                }
            }

            /// <summary>Deletes a file that another process may still hold for a moment.</summary>
            public static bool DeleteFileWithRetry(string fileName)
            {
                // Up to 10 attempts with 100 ms between them, so about a second at most before it
                // gives up and returns false.
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        return true;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(100);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Thread.Sleep(100);
                    }
                }
                return false;
            }

            public static bool FileCopy(string source, string destination, string message, bool enableCancel, int startPosition, int endPosition)
            {
                // FileShare.Read lets other readers keep the source open; FileMode.Create
                // truncates any existing destination.
                using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write))
                {
                    return FileCopy(input, output, message, enableCancel, startPosition, endPosition);
                }
            }

            /// <summary>
            /// Copies the stream, moving the progress bar from startPosition to endPosition when a
            /// job's bar is up; false when cancelled.
            /// </summary>
            public static bool FileCopy(Stream source, Stream destination, string message, bool enableCancel, int startPosition, int endPosition)
            {
                // Copies in 1 MiB blocks.
                byte[] buffer = new byte[1 << 20];
                // Only the part still unread is counted; a stream that cannot seek gives 0, and
                // the progress bar is then never moved.
                long length = source.CanSeek ? source.Length - source.Position : 0;
                long done = 0;
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    destination.Write(buffer, 0, read);
                    done += read;
                    if (ProgressBar.Enabled && length > 0)
                    {
                        // The long arithmetic keeps large files from overflowing: from 20 to 80,
                        // with 500 of 1000 bytes done, gives 20 + 60 * 500 / 1000 = 50.
                        int position = startPosition + (int)((endPosition - startPosition) * done / length);
                        if (ProgressBar.Set(position) && enableCancel)
                        {
                            // A cancelled copy returns without flushing and leaves a partial
                            // destination behind.
                            return false;
                        }
                    }
                }
                destination.Flush();
                return true;
            }

            /// <summary>True when the two files hold the same bytes.</summary>
            public static bool FileCopyCheck(string source, string destination)
            {
                FileInfo a = new FileInfo(source);
                FileInfo b = new FileInfo(destination);
                // Files that are missing or of different lengths are reported as different without
                // reading any bytes.
                if (!a.Exists || !b.Exists || a.Length != b.Length)
                {
                    return false;
                }
                using (FileStream sa = a.OpenRead())
                using (FileStream sb = b.OpenRead())
                {
                    byte[] ba = new byte[1 << 16];
                    byte[] bb = new byte[1 << 16];
                    int ra;
                    while ((ra = sa.Read(ba, 0, ba.Length)) > 0)
                    {
                        int rb = 0;
                        // Read may return fewer bytes than asked for, so the second file is read
                        // until it holds as many bytes as the first did.
                        while (rb < ra)
                        {
                            int n = sb.Read(bb, rb, ra - rb);
                            if (n <= 0)
                            {
                                // The second file ended early, so the contents cannot match.
                                return false;
                            }
                            rb += n;
                        }
                        for (int i = 0; i < ra; i++)
                        {
                            if (ba[i] != bb[i])
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }

            /// <summary>Opens the folder that holds the file, with the file selected.</summary>
            public static void OpenExplorer(string fileName)
            {
                try
                {
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        // The path is quoted so names with spaces reach "/select," as a single
                        // argument.
                        Process.Start("explorer.exe", "/select,\"" + fileName + "\"");
                    }
                    else
                    {
                        // Elsewhere only the containing folder is opened, with nothing selected.
                        Process.Start(Path.GetDirectoryName(fileName));
                    }
                }
                catch (Exception ex)
                {
                    // Failures are shown to the user instead of being thrown to the caller.
                    Message.Error(ex.Message);
                }
            }

            /// <summary>Opens the file in the program the system gives for it.</summary>
            public static void OpenFile(string fileName)
            {
                try
                {
                    // Starting a document path lets the system choose the program registered for
                    // its type.
                    Process.Start(fileName);
                }
                catch (Exception ex)
                {
                    Message.Error(ex.Message);
                }
            }
        }

        public static class Clipboard
        {
            public static void SetDataObject(object data)
            {
                // true keeps the data on the clipboard after the program exits.
                System.Windows.Forms.Clipboard.SetDataObject(data, true);
            }

            public static bool IsEnableText()
            {
                return System.Windows.Forms.Clipboard.ContainsText();
            }

            /// <summary>True when the clipboard holds something the paste command takes: text or an image.</summary>
            public static bool IsEnablePasteCommand()
            {
                return System.Windows.Forms.Clipboard.ContainsText() || System.Windows.Forms.Clipboard.ContainsImage();
            }
        }

        /// <summary>The wait cursor, counted so that nested starts end together.</summary>
        public static class WaitCursor
        {
            private static int count;

            public static void Start()
            {
                // Start, Start, End still leaves the wait cursor up; only the second End brings
                // the normal cursor back.
                count++;
                Cursor.Current = WinFormsCursors.WaitCursor;
            }

            public static void End()
            {
                // An End with no matching Start does not push the count below zero.
                if (count > 0)
                {
                    count--;
                }
                if (count == 0)
                {
                    Cursor.Current = WinFormsCursors.Default;
                }
            }
        }

        public static class ContextMenu
        {
            public static void Show(ContextMenuStrip menu, Control control, Point point)
            {
                // The point is relative to the control's client area.
                menu.Show(control, point);
            }

            public static void Show(ContextMenuStrip menu, Control control, int x, int y)
            {
                menu.Show(control, new Point(x, y));
            }

            public static void Show(ContextMenuStrip menu, Control control, Point point, ToolStripDropDownDirection direction)
            {
                menu.Show(control, point, direction);
            }

            /// <summary>Shows the menu at a point on the screen.</summary>
            public static void Show(ContextMenuStrip menu, Point screenPoint, ToolStripDropDownDirection direction)
            {
                menu.Show(screenPoint, direction);
            }
        }

        public static class EasterEggs
        {
            /// <summary>Times the shading movie and the start, for the debug switch of that name.</summary>
            public static bool Benchmark { get { return get_Debug("Benchmark"); } }
            /// <summary>Opens the commands still in beta, for the debug switch of that name.</summary>
            public static bool RebroBetaCmd { get { return get_Debug("RebroBetaCmd"); } }
            /// <summary>
            /// The cloud settings file (user, server and port lines) under the local data folder;
            /// the cloud dialogs read it with RebroCloudInfos.
            /// </summary>
            public static string RebroCloudModeJudgeFile { get { return System.IO.Path.Combine(Directories.LocalData, "RebroCloud.ini"); } }
        }

        /// <summary>Counts the parallel jobs running, so drawing waits until none is.</summary>
        public static class ParallelProcessing
        {
            private static int count;

            /// <summary>
            /// True while at least one job has started and not yet ended.
            /// </summary>
            public static bool Enabled { get { return count > 0; } }

            public static void Start()
            {
                // Interlocked lets jobs on other threads start and end without losing counts.
                Interlocked.Increment(ref count);
            }

            public static void End()
            {
                // An End with no matching Start would go negative; the count is reset to 0
                // instead.
                if (Interlocked.Decrement(ref count) < 0)
                {
                    Interlocked.Exchange(ref count, 0);
                }
            }
        }

        public static class CommandOperation
        {
            /// <summary>Redraws the rubber band of the command running, for a setting that changed it.</summary>
            public static bool RepeatTemp()
            {
                // The return value tells the caller whether a main form was there to redraw.
                if (mainForm != null)
                {
                    mainForm.SetRedrawRubberAllDocument();
                    return true;
                }
                return false;
            }

            /// <summary>Repeats the last mouse move over the drawing, so the command follows a change at once.</summary>
            public static void RepeatMouseMove()
            {
                if (mainForm != null)
                {
                    // Does nothing while mainForm is null.
                    mainForm.RepeatMouseMoveEnterDrawingPanel(false);
                }
            }
        }

        /// <summary>The commands used last, newest first, kept in Parameters.</summary>
        public static class RecentCommands
        {
            private const string Key = "RecentCommands";
            private const int MaxCount = 10;

            public static void Add(string id)
            {
                // Null or empty ids are ignored and the list is left as it was.
                if (string.IsNullOrEmpty(id))
                {
                    return;
                }
                List<string> ids = new List<string>(GetIDs());
                // Moves an existing id to the front instead of duplicating it: adding "B" to [A,
                // B, C] gives [B, A, C]. The match is case-sensitive.
                ids.Remove(id);
                ids.Insert(0, id);
                if (ids.Count > MaxCount)
                {
                    // Trims the list so at most MaxCount ids are kept, dropping the oldest.
                    ids.RemoveRange(MaxCount, ids.Count - MaxCount);
                }
                Parameters.SetList(Key, ids);
            }

            public static string[] GetIDs()
            {
                List<string> ids = Parameters.GetList(Key);
                // A list that was never stored gives an empty array, never null.
                return ids != null ? ids.ToArray() : new string[0];
            }
        }

        /// <summary>The files opened last, newest first, kept in Parameters.</summary>
        public static class RecentFiles
        {
            private const string Key = "RecentFiles";
            private const int MaxCount = 10;

            public static void Add(string fileName)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }
                // A missing list starts out empty.
                List<string> files = Parameters.GetList(Key) ?? new List<string>();
                // Names are matched ignoring case, so "A.txt" replaces "a.txt" and the spelling
                // just given is the one kept.
                files.RemoveAll(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase));
                files.Insert(0, fileName);
                if (files.Count > MaxCount)
                {
                    // Trimmed to MaxCount, so the file used longest ago falls off the end.
                    files.RemoveRange(MaxCount, files.Count - MaxCount);
                }
                Parameters.SetList(Key, files);
            }
        }
    }
}
