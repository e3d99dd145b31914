/*
 * Handles the main window's own events, opens, restores and cleans up documents, and tracks which
 * sub-form is active. Window events run a custom move and resize through Win32 calls, keep a
 * maximized child's drawing still on screen across relayouts, accept file drops only when nothing
 * is busy, and save window bounds and toolbar state on close. The open methods share the
 * firstNewDocument field: when another document is opened, a new document that is unmodified and
 * has one window is closed first. Maintenance methods delete old backup, temporary and cache
 * files, run automatic backups and force a restart after a long wait. The subForms list keeps
 * activation order, with the most recently activated sub-form last.
 */
using ValleLia;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ValleLia
{
    public partial class MainForm : ValleLia.Tools.MainForm, IChildFormContainer
    {
        /// <summary>
        /// Win32 entry points used for the custom move and resize (capture handling and posting a
        /// system command) and for reading the window style bits.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            internal static extern IntPtr SetCapture(IntPtr hWnd);

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool ReleaseCapture();

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool PostMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

            /// <summary>
            /// Reads one window long value. GetWindowStyle calls it with -16 and has a fallback for
            /// when user32 cannot be loaded.
            /// </summary>
            [DllImport("user32.dll")]
            internal static extern int GetWindowLongW(IntPtr hWnd, int index);
        }

        /// <summary>
        /// Keeps a maximized active child's drawing fixed on screen while the main form lays itself
        /// out. It records the screen position of the child's client origin before the base layout
        /// and compares it with the position afterwards.
        /// </summary>
        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
        {
            ChildForm activeChildForm = ActiveChildForm;
            Point p = new Point();
            // The position is captured only for a maximized child. Otherwise p stays at (0,0) and
            // the second check below skips the scroll.
            if (activeChildForm != null && activeChildForm.WindowState == FormWindowState.Maximized)
            {
                Point location = new Point(0, 0);
                p = activeChildForm.PointToScreen(location);
            }
            base.OnLayout(e);
            // The comparison also requires that the same child is still active after layout,
            // because base.OnLayout can change which child is active. Comparing against a
            // different child would scroll the wrong panel.
            if (activeChildForm != null && activeChildForm.WindowState == FormWindowState.Maximized && (object)activeChildForm == (object)ActiveChildForm)
            {
                Point location = new Point(0, 0);
                Point point = activeChildForm.PointToScreen(location);
                if (p != point)
                {
                    // The panel is scrolled by the old position minus the new one. For example, if
                    // the origin moves from (100,200) to (100,230), Scroll receives (0,-30).
                    Point point3 = new Point(p.X - point.X, p.Y - point.Y);
                    activeChildForm.DrawingPanel.Scroll(point3);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each resize closes every form held by Application.FormManager and then updates the quick
        /// access toolbar bounds.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Application.FormManager.CloseAll();
            IsMinimized();
            UpdateQuickAccessToolBarBounds();
        }

        /// <summary>
        /// Losing the mouse capture for any reason ends move mode and size mode, so a later mouse
        /// move does not start another drag.
        /// </summary>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            if (moveMode || sizeMode)
            {
                moveMode = false;
                sizeMode = false;
            }
        }

        /// <summary>
        /// Carries out the custom window move and resize. In move mode it shows the SizeAll cursor,
        /// and a left-button drag inside the title bar hands the move to Windows. In size mode it
        /// picks a resize cursor from the edge under the pointer and hands the resize to Windows.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (moveMode)
            {
                if (Cursor != Application.Cursors["SizeAll"])
                    Cursor = Application.Cursors["SizeAll"];
                if (e.Button == MouseButtons.Left)
                {
                    Point location = e.Location;
                    if (((Control)titleBar).Bounds.Contains(location))
                    {
                        // The SetCapture and ReleaseCapture pair gives up the mouse capture before
                        // the command is posted, so the window's own handling of the posted
                        // message can take over the drag.
                        NativeMethods.SetCapture(Handle);
                        NativeMethods.ReleaseCapture();
                        NativeMethods.PostMessageW(Handle, 274U, new IntPtr(61458L), new IntPtr());
                    }
                }
            }
            else
            {
                if (!sizeMode)
                    return;
                // The width of the edge band in which a resize is detected. The pointer is
                // converted to screen coordinates because the form's Left, Top, Right and Bottom
                // are screen values.
                int device = Application.DpiHelper.ToDevice(8);
                Point location1 = e.Location;
                Point pt = ((Control)this).PointToScreen(location1);
                // edgeCode sums a horizontal part and a vertical part. Left edge is 1 and right
                // edge is 2. Top edge adds 3 and bottom edge adds 6. So the top-left corner gives
                // 4, top-right gives 5, bottom-left gives 7 and bottom-right gives 8. Zero means
                // the pointer is not in any band.
                int edgeCode = 0;
                // The left band is tested first, so on a form narrower than two bands the left
                // edge wins over the right. The same applies to top over bottom.
                if (new Rectangle(((Control)this).Left, ((Control)this).Top, device, ((Control)this).Height).Contains(pt))
                    edgeCode = 1;
                else if (new Rectangle(((Control)this).Right - device, ((Control)this).Top, device, ((Control)this).Height).Contains(pt))
                    edgeCode = 2;
                if (new Rectangle(((Control)this).Left, ((Control)this).Top, ((Control)this).Width, device).Contains(pt))
                    edgeCode += 3;
                else if (new Rectangle(((Control)this).Left, ((Control)this).Bottom - device, ((Control)this).Width, device).Contains(pt))
                    edgeCode += 6;
                // SizeAll stays as the cursor when edgeCode is 0. The corner codes map to the
                // diagonal cursors: 4 and 8 give NWSE, and 5 and 7 give NESW.
                string name = "SizeAll";
                switch (edgeCode)
                {
                    case 1:
                    case 2:
                        name = "SizeWE";
                        break;
                    case 3:
                    case 6:
                        name = "SizeNS";
                        break;
                    case 4:
                        name = "SizeNWSE";
                        break;
                    case 5:
                    case 7:
                        name = "SizeNESW";
                        break;
                    default:
                        if (edgeCode == 8)
                        {
                            name = "SizeNWSE";
                            break;
                        }
                        break;
                }
                if (Cursor != Application.Cursors[name])
                    Cursor = Application.Cursors[name];
                // The cursor is updated on every move, but a resize starts only on a left-button
                // drag inside a band.
                if (e.Button != MouseButtons.Left || edgeCode == 0)
                    return;
                NativeMethods.SetCapture(Handle);
                NativeMethods.ReleaseCapture();
                // The posted command is a base value plus edgeCode, so each edge or corner sends
                // its own value. For example, the top-left corner sends 61440 + 4 = 61444.
                NativeMethods.PostMessageW(Handle, 274U, new IntPtr(edgeCode + 61440L), new IntPtr());
            }
        }

        /// <summary>
        /// Shows the copy effect only when every dropped path has the .REB extension, compared
        /// case-insensitively. The list must also be non-empty, and neither the progress bar nor a
        /// modal form may be active. Any other extension in the list rejects the whole drop.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            bool accept = false;
            if (e.Data.GetData(DataFormats.FileDrop) is string[] data && !Application.ProgressBar.Enabled && !Application.FormManager.ContainsModal() && 0 < data.Length)
            {
                accept = true;
                foreach (string fileName in data)
                {
                    if (Path.GetExtension(fileName).ToUpperInvariant() != ".REB")
                    {
                        accept = false;
                        break;
                    }
                }
            }
            e.Effect = accept ? DragDropEffects.Copy : DragDropEffects.None;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Repeats the busy checks from OnDragEnter and activates the window. Each dropped path is
        /// added to idleOpenDocumentInfos instead of being opened inside the drop handler.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (!Application.ProgressBar.Enabled && !Application.FormManager.ContainsModal())
            {
                Activate();
                if (e.Data.GetData(DataFormats.FileDrop) is string[] data)
                {
                    int index = 0;
                    if (0 < data.Length)
                    {
                        do
                        {
                            string fileName = data[index];
                            idleOpenDocumentInfos.Add(new OpenDocumentInfo(fileName, true, (string)null, false, false));
                            ++index;
                        }
                        while (index < data.Length);
                    }
                }
                GC.KeepAlive(this);
            }
            else
                GC.KeepAlive(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                GC.KeepAlive(this);
        }

        /// <summary>
        /// Always kills a running help process and stops and disposes the one-minute timer.
        /// Everything else is skipped when the application is exiting through Application.Exit.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (helpProcess != null && !helpProcess.HasExited)
                helpProcess.Kill();
            if (oneMinuteTimer != null)
            {
                oneMinuteTimer.Stop();
                if (oneMinuteTimer != null)
                    oneMinuteTimer.Dispose();
                oneMinuteTimer = (System.Windows.Forms.Timer)null;
            }
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                GC.KeepAlive(this);
            }
            else
            {
                // When the setting is on, every viewport bar is hidden before the state is saved.
                if (Application.Settings.get_Boolean("DockingPanel.CloseViewportBar"))
                {
                    int index = 0;
                    if (0 < viewportBars.Length)
                    {
                        do
                        {
                            ((ValleLia.Forms.Docking.DockingControl)viewportBars[index]).HidePanel();
                            ++index;
                        }
                        while (index < viewportBars.Length);
                    }
                }
                if (shadingForm != null)
                    ((Form)shadingForm).Close();
                if (catendaHubForm != null)
                    ((Form)catendaHubForm).Close();
                // Window and toolbar state is saved only in the normal run mode.
                if (Application.Info.RunModeIsNormal)
                {
                    bool showScrollBar = visibleScrollBar;
                    Application.Parameters.set_Boolean("MainForm.ScrollBar", showScrollBar);
                    // The saved bounds are the form's current bounds only in the Normal state.
                    // When maximized or minimized, RestoreBounds is saved, so the next start gets
                    // a usable non-maximized size. In those states the maximized flag is saved as
                    // true.
                    if (((Form)this).WindowState == FormWindowState.Normal)
                    {
                        Application.Parameters.set_Boolean("MainForm.Maximized", false);
                        Rectangle bounds = ((Form)this).Bounds;
                        Application.Parameters.SetDots("MainForm.Bounds.X", bounds.X);
                        bounds = ((Form)this).Bounds;
                        Application.Parameters.SetDots("MainForm.Bounds.Y", bounds.Y);
                        bounds = ((Form)this).Bounds;
                        Application.Parameters.SetDots("MainForm.Bounds.Width", bounds.Width);
                        bounds = ((Form)this).Bounds;
                        Application.Parameters.SetDots("MainForm.Bounds.Height", bounds.Height);
                    }
                    else
                    {
                        Application.Parameters.set_Boolean("MainForm.Maximized", true);
                        Rectangle restoreBounds = ((Form)this).RestoreBounds;
                        Application.Parameters.SetDots("MainForm.Bounds.X", restoreBounds.X);
                        restoreBounds = ((Form)this).RestoreBounds;
                        Application.Parameters.SetDots("MainForm.Bounds.Y", restoreBounds.Y);
                        restoreBounds = ((Form)this).RestoreBounds;
                        Application.Parameters.SetDots("MainForm.Bounds.Width", restoreBounds.Width);
                        restoreBounds = ((Form)this).RestoreBounds;
                        Application.Parameters.SetDots("MainForm.Bounds.Height", restoreBounds.Height);
                    }
                    ribbon.Save();
                    quickAccessToolBar.Save();
                    if (dockingManager != null)
                        dockingManager.Save();
                }
                if (temporaryManager != null)
                    temporaryManager.End();
                GC.Collect();
                // Marks the form as fully closed. This flag is set only on the non-exit path.
                closed = true;
            }
        }

        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs e)
        {
            this.ShowHelp();
            e.Handled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates an empty document through NewOpen. When a layout item name is given, a previous
        /// untouched first new document (not dirty, with one child form) is closed first.
        /// firstNewDocument is cleared in all cases. Returns null if NewOpen fails.
        /// </summary>
        protected Document NewDocument(string layoutCreateItemName)
        {
            if (firstNewDocument != null && !string.IsNullOrEmpty(layoutCreateItemName) && (!firstNewDocument.Database.Dirty && firstNewDocument.ChildFormCount == 1))
                firstNewDocument.ActiveChildForm.Close();
            firstNewDocument = (Document)null;
            Document document = new Document(ValleLia.Databases.BatchOpenType.None);
            // Painting of the drawing panel is held off while the document opens and is turned
            // back on only on success.
            document.NoPaintDrawingPanel = true;
            if (document.NewOpen((IChildFormContainer)this, layoutCreateItemName))
            {
                document.NoPaintDrawingPanel = false;
                GC.KeepAlive(this);
                return document;
            }
            return (Document)null;
        }

        /// <summary>
        /// Opens a file-based document or activates it if it is already open. Returns false for a
        /// null info or empty file name, for a path that is too long, or when opening fails.
        /// Whether a command in info runs now or is queued as an idle command is decided by
        /// info.IdleCommand.
        /// </summary>
        protected bool OpenDocument(OpenDocumentInfo info)
        {
            if (info != null && !string.IsNullOrEmpty(info.FileName))
            {
                // A path over the allowed length is rejected with an error message before any
                // document is touched.
                if (!ValleLia.Math.StringConvert.IsValidPathLength(info.FileName))
                {
                    Application.MessageBox.ShowError("指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。", "開く");
                    GC.KeepAlive(this);
                    return false;
                }
                Document document = this.firstNewDocument;
                if (document != null)
                {
                    // Unlike NewDocument, an untouched first new document is closed here without
                    // any condition on a layout name.
                    if (!document.Database.Dirty && this.firstNewDocument.ChildFormCount == 1)
                        this.firstNewDocument.ActiveChildForm.Close();
                    this.firstNewDocument = (Document)null;
                }
                // The path is made absolute before the lookup, so relative and absolute forms of
                // the same file find the same open document.
                string fullPath = Path.GetFullPath(info.FileName);
                Document openedDocument = this.FindDocument(fullPath);
                Document worksharingDocument = (Document)null;
                // An already open worksharing document for which CheckSavedWorksharing returns
                // true is not just activated. A new document is opened with WorksharingDocument
                // set to it.
                if (openedDocument != null && openedDocument.IsWorksharing && openedDocument.CheckSavedWorksharing())
                {
                    worksharingDocument = openedDocument;
                    openedDocument = (Document)null;
                }
                if (openedDocument != null)
                {
                    this.SetActiveDocument(openedDocument);
                }
                else
                {
                    // The benchmark start time is recorded only once, on the first document opened
                    // while the benchmark option is on.
                    if (Application.EasterEggs.Benchmark && !this.benchmark)
                    {
                        this.benchmark = true;
                        this.benchmarkStartTime = DateTime.Now;
                    }
                    openedDocument = new Document(ValleLia.Databases.BatchOpenType.None);
                    openedDocument.NoPaintDrawingPanel = true;
                    openedDocument.WorksharingDocument = worksharingDocument;
                    if (!openedDocument.Open((IChildFormContainer)this, fullPath, info.IsUnitTemplate))
                        return false;
                }
                // The file is added to the recent list only after it is found or opened, so failed
                // opens are not recorded.
                if (info.AddRecent)
                    Application.RecentFiles.Add(fullPath);
                openedDocument.NoPaintDrawingPanel = false;
                if (!string.IsNullOrEmpty(info.Command))
                {
                    if (info.IdleCommand)
                        openedDocument.AddIdleCommand(info.Command);
                    else
                        this.OnCommand(info.Command);
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Same flow as OpenDocument for a cloud storage file. The existing document is looked up
        /// by the storage key together with the entry path. A failed open closes the document's
        /// CloudStorageFileManager before returning false. Any idle command is always queued and
        /// never run immediately.
        /// </summary>
        protected bool OpenCloudDocument(
          ValleLia.Web.CloudStorage.IFile file,
          bool readOnly,
          string idleCommand)
        {
            if (file == null)
                return false;
            Document document = this.firstNewDocument;
            if (document != null)
            {
                if (!document.Database.Dirty && this.firstNewDocument.ChildFormCount == 1)
                    this.firstNewDocument.ActiveChildForm.Close();
                this.firstNewDocument = (Document)null;
            }
            Document cloudDocument = this.FindDocument(ValleLia.Web.CloudStorage.CloudStorageManager.GetCloudStorageKey((ValleLia.Web.CloudStorage.IEntry)file), ((ValleLia.Web.CloudStorage.IEntry)file).Path);
            if (cloudDocument != null)
            {
                this.SetActiveDocument(cloudDocument);
            }
            else
            {
                if (Application.EasterEggs.Benchmark && !this.benchmark)
                {
                    this.benchmark = true;
                    this.benchmarkStartTime = DateTime.Now;
                }
                cloudDocument = new Document(ValleLia.Databases.BatchOpenType.None);
                cloudDocument.NoPaintDrawingPanel = true;
                cloudDocument.WorksharingDocument = (Document)null;
                if (!cloudDocument.OpenFromCloud((IChildFormContainer)this, file, readOnly))
                {
                    cloudDocument.CloudStorageFileManager.Close();
                    GC.KeepAlive(this);
                    return false;
                }
            }
            cloudDocument.NoPaintDrawingPanel = false;
            if (!string.IsNullOrEmpty(idleCommand))
                cloudDocument.AddIdleCommand(idleCommand);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Opens a document from saved DocumentInfo through RestoreOpen. It returns true only on
        /// success and does not touch firstNewDocument.
        /// </summary>
        protected bool RestoreDocument(DocumentInfo info)
        {
            Document document = new Document(ValleLia.Databases.BatchOpenType.None);
            document.NoPaintDrawingPanel = true;
            if (document.RestoreOpen((IChildFormContainer)this, info))
            {
                document.NoPaintDrawingPanel = false;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When enabled, deletes backup files in the auto-backup folder whose names start with ~ or
        /// $ and end in .reb or .areb. A failure while listing the folder aborts the cleanup. A
        /// failure on a single file skips only that file.
        /// </summary>
        protected void DeleteBackupDocument()
        {
            if (!Application.StaticSettings.EnabledDeleteBackup)
                return;
            List<string> fileNames = new List<string>();
            try
            {
                fileNames.AddRange((IEnumerable<string>)System.IO.Directory.GetFiles(Application.Directories.AutoBackup, "~*.reb"));
                fileNames.AddRange((IEnumerable<string>)System.IO.Directory.GetFiles(Application.Directories.AutoBackup, "$*.reb"));
                fileNames.AddRange((IEnumerable<string>)System.IO.Directory.GetFiles(Application.Directories.AutoBackup, "~*.areb"));
                fileNames.AddRange((IEnumerable<string>)System.IO.Directory.GetFiles(Application.Directories.AutoBackup, "$*.areb"));
            }
            catch (Exception)
            {
                return;
            }
            DateTime date = DateTime.Now.Date;
            // The cutoff counts from today's midnight, not from now. For example, with a span of
            // 7, a file last written before midnight seven days ago is deleted, whatever the
            // current time of day.
            DateTime limitDate = date.AddDays((double)-Application.StaticSettings.DeleteBackupSpan);
            foreach (string path in fileNames)
            {
                try
                {
                    DateTime lastWriteTime = System.IO.File.GetLastWriteTime(path);
                    if (lastWriteTime < limitDate)
                        System.IO.File.Delete(path);
                }
                catch (Exception)
                {
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Saves an automatic backup of each open document unless backups are disabled, a modal
        /// form is open, the progress bar is active or the shading form is working. In debug mode
        /// each skip is logged with its reason.
        /// </summary>
        protected void AutoBackup()
        {
            if (!Application.StaticSettings.EnabledAutoBackup)
            {
                if (Application.Debug)
                    Application.Message.Debug("自動バックアップログ", DateTime.Now.ToString("[HH:mm:ss]") + "自動バックアップ保存をキャンセル (EnabledAutoBackup)");
                GC.KeepAlive(this);
            }
            else if (Application.FormManager.ContainsModal())
            {
                if (Application.Debug)
                    Application.Message.Debug("自動バックアップログ", DateTime.Now.ToString("[HH:mm:ss]") + "自動バックアップ保存をキャンセル (ContainsModal)");
                GC.KeepAlive(this);
            }
            else if (Application.ProgressBar.Enabled)
            {
                if (Application.Debug)
                    Application.Message.Debug("自動バックアップログ", DateTime.Now.ToString("[HH:mm:ss]") + "自動バックアップ保存をキャンセル (ProgressBar)");
                GC.KeepAlive(this);
            }
            else
            {
                if (this.shadingForm != null && this.shadingForm.WorkingAction)
                {
                    if (Application.Debug)
                        Application.Message.Debug("自動バックアップログ", DateTime.Now.ToString("[HH:mm:ss]") + "自動バックアップ保存をキャンセル (WorkingAction)");
                    GC.KeepAlive(this);
                }
                else
                {
                    foreach (Document document in this.documents)
                    {
                        // A document is logged only when its own AutoBackup returns true.
                        if (document.AutoBackup() && Application.Debug)
                            Application.Message.Debug("自動バックアップログ", DateTime.Now.ToString("[HH:mm:ss]") + "自動バックアップ保存をしました。");
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Cleans the temporary folder. If the folder is missing, it is created and nothing is
        /// deleted.
        /// </summary>
        protected void DeleteTempFile()
        {
            if (!System.IO.Directory.Exists(Application.Directories.Temporary))
            {
                System.IO.Directory.CreateDirectory(Application.Directories.Temporary);
                GC.KeepAlive(this);
            }
            else
            {
                string temporary = Application.Directories.Temporary;
                try
                {
                    // Cleanup is skipped entirely while any *.tmpmg file is present in the folder,
                    // or when the folder cannot be listed.
                    if (System.IO.Directory.GetFiles(temporary, "*.tmpmg").Length != 0)
                        return;
                }
                catch (Exception)
                {
                    return;
                }
                ValleLia.Tools.StringCollection fileCollection = new ValleLia.Tools.StringCollection();
                ValleLia.Tools.StringCollection dirCollection = new ValleLia.Tools.StringCollection();
                try
                {
                    fileCollection.AddRange(System.IO.Directory.GetFiles(Application.Directories.Temporary, "*.rebtmp"));
                    fileCollection.AddRange(System.IO.Directory.GetFiles(Application.Directories.Temporary, "TemporaryFile*"));
                    dirCollection.AddRange(System.IO.Directory.GetDirectories(Application.Directories.Temporary, "TemporaryFolder*"));
                    dirCollection.AddRange(System.IO.Directory.GetDirectories(Application.Directories.Temporary, "Embed_*"));
                    dirCollection.AddRange(System.IO.Directory.GetDirectories(Application.Directories.Temporary, "Pdf_*"));
                    dirCollection.AddRange(System.IO.Directory.GetDirectories(Application.Directories.Temporary, "Image_*"));
                }
                catch (Exception)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Files and folders created more than one day before now are deleted, and folders
                // are deleted with their contents. Each delete is attempted on its own, so one
                // locked item does not stop the rest.
                DateTime dateTime = DateTime.Now.AddDays((double)-1);
                foreach (string path in fileCollection)
                {
                    try
                    {
                        DateTime creationTime = System.IO.File.GetCreationTime(path);
                        if (creationTime < dateTime)
                            System.IO.File.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                }
                foreach (string path in dirCollection)
                {
                    try
                    {
                        DateTime creationTime = System.IO.Directory.GetCreationTime(path);
                        if (creationTime < dateTime)
                            System.IO.Directory.Delete(path, true);
                    }
                    catch (Exception)
                    {
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Deletes XRefC_* files in the temporary folder that were last written more than 30 days
        /// ago. Unlike DeleteTempFile, it does not create the folder when it is missing.
        /// </summary>
        protected void DeleteCacheFile()
        {
            if (!System.IO.Directory.Exists(Application.Directories.Temporary))
            {
                GC.KeepAlive(this);
            }
            else
            {
                ValleLia.Tools.StringCollection fileCollection = new ValleLia.Tools.StringCollection();
                try
                {
                    fileCollection.AddRange(System.IO.Directory.GetFiles(Application.Directories.Temporary, "XRefC_*"));
                }
                catch (Exception)
                {
                    return;
                }
                DateTime dateTime = DateTime.Now.AddDays((double)-30);
                foreach (string path in fileCollection)
                {
                    try
                    {
                        DateTime lastWriteTime = System.IO.File.GetLastWriteTime(path);
                        if (lastWriteTime < dateTime)
                            System.IO.File.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Forces a restart after a long wait when the exit-timer option is on.
        /// ExitWaitingStartTime holds the UTC start time as a ToBinary value, and 0 means the timer
        /// is not running. While the progress bar is active, the timer is reset to 0. The first
        /// later call starts the timer, and later calls compare the elapsed time with the limit.
        /// </summary>
        protected bool ExitTimer()
        {
            if (!Application.Info.ExitTimerOption)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (Application.ProgressBar.Enabled)
            {
                this.ExitWaitingStartTime = 0L;
                this.ExitWaitingStartTimeClearMsg = 0;
                return false;
            }
            long exitWaitingStartTime = this.ExitWaitingStartTime;
            if (exitWaitingStartTime == 0L)
            {
                this.ExitWaitingStartTime = DateTime.UtcNow.ToBinary();
                if (Application.Debug)
                    Application.Message.Debug("ExitTimer", string.Format("{0}強制終了タイマー開始  前回メッセージ＝{1}", (object)DateTime.Now.ToString("[HH:mm:ss]"), (object)this.ExitWaitingStartTimeClearMsg.ToString()));
            }
            else
            {
                TimeSpan timeSpan = DateTime.UtcNow.Subtract(DateTime.FromBinary(exitWaitingStartTime));
                if (Application.Debug)
                    Application.Message.Debug("ExitTimer", string.Format("{0}分経過", (object)((int)timeSpan.TotalMinutes).ToString()));
                // Elapsed time is truncated to whole minutes and must exceed the limit. For
                // example, with a limit of 10, a call at 10.9 minutes gives 10 and does nothing,
                // while a call at 11 minutes starts the launcher with /Restart and ends the
                // process.
                if ((int)timeSpan.TotalMinutes > Application.Info.ExitWaitingTime)
                {
                    System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath + "\\RebroLauncher.exe", "/Restart");
                    Environment.Exit(0);
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes a sub-form active, or clears the active sub-form when given null. Nothing happens
        /// if the form is already active, or if a non-null form is not in subForms.
        /// </summary>
        protected void SetActiveSubForm(SubForm subForm)
        {
            if ((object)subForm == (object)this.activeSubForm)
                return;
            if (subForm != null && !this.subForms.Contains(subForm))
            {
                GC.KeepAlive(this);
            }
            else
            {
                this.activeSubForm = subForm;
                ChildForm activeChildForm = this.ActiveChildForm;
                // When the active child form has an open document, that document refreshes the
                // panels through Activated. Otherwise every docking bar is emptied and
                // document-specific UI is torn down.
                if (activeChildForm != null && activeChildForm.Document != null && !activeChildForm.Document.IsClosed)
                {
                    activeChildForm.Document.Activated(activeChildForm);
                }
                else
                {
                    this.propertyBar.SetChildControl((Control)null);
                    this.layerBar.SetChildControl((Control)null);
                    foreach (ValleLia.Forms.DockingBar.DockingBarViewport viewportBar in this.viewportBars)
                        viewportBar.SetChildControl((Control)null);
                    this.interferenceBar.SetChildControl((Control)null);
                    this.partsSearchBar.SetChildControl((Control)null);
                    this.zoomBar.SetChildControl((Control)null);
                    this.entityTreeBar.SetChildControl((Control)null);
                    this.markerBar.SetChildControl((Control)null);
                    if (this.shadingForm != null)
                    {
                        // While the shading form is closing, the other owned form is re-attached
                        // to this form and moved to the front of it. The order is to set Owner to
                        // null and then back to this form.
                        if (this.catendaHubForm != null)
                        {
                            ((Form)this.catendaHubForm).Owner = (Form)null;
                            ((Form)this.catendaHubForm).Owner = (Form)this;
                            this.UpdateZOrderToFrontOf(this.catendaHubForm, this);
                        }
                        // The shading document is detached before Close, and each database's
                        // shading document is removed afterwards, so no document keeps a reference
                        // to the closed form.
                        this.shadingForm.ShadingDocument = (ValleLia.Shading.ShadingDocument)null;
                        ((Form)this.shadingForm).Close();
                        this.shadingForm = (ValleLia.Shading.ShadingForm)null;
                        foreach (Document document in this.documents)
                            document.Database.RemoveShadingDocument();
                    }
                    string name = "Command";
                    this.Ribbon.Remove(name);
                    // Removes the ribbon item named Command and sets stateChanged after the panels
                    // are cleared.
                    this.stateChanged = true;
                }
            }
        }

        /// <summary>
        /// The window's style (GWL_STYLE); where user32 is missing (Mono), the minimize and maximize
        /// bits are taken from the window state.
        /// </summary>
        private int GetWindowStyle()
        {
            try
            {
                return NativeMethods.GetWindowLongW(Handle, -16);
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // The fallback sets only the bits that IsMinimized and IsMaximized test: bit 29
                // for minimized and bit 24 for maximized.
                if (WindowState == FormWindowState.Minimized)
                    return 1 << 29;
                return WindowState == FormWindowState.Maximized ? 1 << 24 : 0;
            }
        }

        protected bool IsMinimized()
        {
            int windowLongW = GetWindowStyle();
            GC.KeepAlive(this);
            // Tests bit 29 of the style. For example, the fallback value 1 << 29 shifted right by
            // 29 leaves 1, so the method returns true.
            return (byte)((uint)(windowLongW >> 29) & 1U) != (byte)0;
        }

        protected bool IsMaximized()
        {
            int windowLongW = GetWindowStyle();
            GC.KeepAlive(this);
            // Tests bit 24 of the style in the same way as IsMinimized.
            return (byte)((uint)(windowLongW >> 24) & 1U) != (byte)0;
        }

        /// <summary>
        /// Moves an activated sub-form to the end of subForms, so the list stays ordered from least
        /// to most recently activated, and then makes it active. Forms not in the list are ignored.
        /// </summary>
        private void OnSubFormActivated(object sender, EventArgs e)
        {
            if (!(sender is SubForm subForm))
                return;
            if (!subForms.Contains(subForm))
            {
                GC.KeepAlive(this);
            }
            else
            {
                subForms.Remove(subForm);
                subForms.Add(subForm);
                SetActiveSubForm(subForm);
            }
        }

        private void OnSubFormWindowStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Updates the z-order of forms owned by the sub-form only when no earlier handler has
        /// cancelled the close.
        /// </summary>
        private void OnSubFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!(sender is SubForm subForm) || e.Cancel)
                return;
            UpdateSubFormOwnedFormsZOrder(subForm);
        }

        /// <summary>
        /// Removes the closed sub-form from subForms and from the status bar proxy. If it was the
        /// active one, the active sub-form is cleared with null, which SetActiveSubForm accepts
        /// without the list check.
        /// </summary>
        private void OnSubFormClosed(object sender, FormClosedEventArgs e)
        {
            if (!(sender is SubForm subForm))
                return;
            subForms.Remove(subForm);
            statusBarProxy.RemoveSubForm(subForm);
            if ((object)subForm != (object)activeSubForm)
                return;
            SetActiveSubForm((SubForm)null);
        }
    }
}
