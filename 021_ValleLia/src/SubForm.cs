/*
 * Hosts MDI child forms under a main form and keeps a status panel in sync with the active child's
 * document. The static constructor binds open delegates to Form's protected closing methods, and
 * OnFormClosing and OnFormClosed use them to pass an owner-driven close on to each child. OnShown
 * records the window state, and OnResize compares against it so WindowStateChanged fires only when
 * that state actually changes. UpdateStatusBar reads the active child through CurrentChildForm and
 * CurrentDocument and pushes its values to the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using DWINT = System.Int32;
using HWND = System.IntPtr;

namespace ValleLia
{
    public partial class SubForm
        : Form
        , IChildFormContainer
        , IOverridableQuickAccessFloatingBar
    {
        /// <summary>
        /// Open instance delegates: the first argument is the Form the protected method runs on, so
        /// they can be called on child forms from outside.
        /// </summary>
        private static Action<Form, CancelEventArgs> onClosing;
        private static Action<Form, FormClosingEventArgs> onFormClosing;
        private static Action<Form, FormClosedEventArgs> onFormClosed;

        static SubForm()
        {
            // If an exception is thrown, the catch swallows it, so any delegate not yet assigned
            // stays null and the closing overrides skip it.
            try
            {
                Type formType = typeof(Form);

                MethodInfo methodClosing = formType.GetMethod("OnClosing", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo methodFormClosing = formType.GetMethod("OnFormClosing", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo methodFormClosed = formType.GetMethod("OnFormClosed", BindingFlags.NonPublic | BindingFlags.Instance);

                onClosing = (Action<Form, CancelEventArgs>)Delegate.CreateDelegate(typeof(Action<Form, CancelEventArgs>), methodClosing);
                onFormClosing = (Action<Form, FormClosingEventArgs>)Delegate.CreateDelegate(typeof(Action<Form, FormClosingEventArgs>), methodFormClosing);
                onFormClosed = (Action<Form, FormClosedEventArgs>)Delegate.CreateDelegate(typeof(Action<Form, FormClosedEventArgs>), methodFormClosed);
            }
            catch (Exception)
            {
            }
        }

        private int SYSTEM_MENU_FLOATING = 100;
        private unsafe HMENU__* hSystemMenu;

        public event EventHandler WindowStateChanged;

        private MainForm mainForm;
        private Forms.StatusPanel statusBar;
        private FormWindowState prevWindowState;

        /// <summary>
        /// The invoked flag is set only after every step succeeds, so if any step throws, the
        /// finally block disposes the half-built form before the exception propagates.
        /// </summary>
        public SubForm(MainForm mainForm)
        {
            bool invoked = false;
            try
            {
                this.SuspendLayout();

                this.Name = "SubForm";
                this.Icon = Application.Icon.App;
                Text = Application.Info.Description;
                this.AutoScaleDimensions = new SizeF(96.0f, 96.0f);
                this.AutoScaleMode = AutoScaleMode.Dpi;
                this.ResizeRedraw = true;
                this.AllowDrop = true;
                this.IsMdiContainer = true;
                this.StartPosition = FormStartPosition.Manual;

                // A hidden strip with zero height gives the MDI container a MainMenuStrip without
                // showing a menu bar.
                this.MainMenuStrip = new MenuStrip();
                MainMenuStrip.Visible = false;
                MainMenuStrip.Height = 0;

                this.ResumeLayout(false);

                this.SuspendLayout();

                this.mainForm = mainForm;

                var statusBar = new Forms.StatusPanel();
                this.statusBar = statusBar;
                statusBar.Parent = this;

                this.ResumeLayout(false);

                Application.DpiHelper.SetupDefaultFont(this);

                invoked = true;
            }
            finally
            {
                if (!invoked)
                {
                    base.Dispose(true);
                }
            }
        }

        public MainForm MainForm
        {
            get
            {
                return this.mainForm;
            }
        }

        public Tools.IStatusBar StatusBar
        {
            get
            {
                return this.statusBar;
            }
        }

        /// <summary>
        /// Returns null when no child is active or the active child is not a ChildForm; otherwise
        /// it returns that child's Document.
        /// </summary>
        public virtual Document CurrentDocument
        {
            get
            {
                var current = this.CurrentChildForm;
                if (current == null)
                {
                    return null;
                }

                var result = current.Document;

                // Keeps this form reachable until the child's document has been read.
                GC.KeepAlive(this);

                return result;
            }
        }

        public virtual ChildForm CurrentChildForm
        {
            get
            {
                return this.ActiveMdiChild as ChildForm;
            }
        }

        /// <summary>
        /// Copying the event to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void raise_WindowStateChanged(object value0, EventArgs value1)
        {
            var evt = this.WindowStateChanged;
            evt?.Invoke(value0, value1);
        }

        /// <summary>
        /// With an active document and form, the panel shows live values; for example, in input
        /// drawing mode SetMode receives (EnableDrawingModeChange, false, true). With no active
        /// document, every part is cleared or disabled before UpdateState applies the changes.
        /// </summary>
        public void UpdateStatusBar()
        {
            var doc = CurrentDocument;
            var form = CurrentChildForm;

            if (doc != null && form != null)
            {
                var isInput = doc.SelectDrawingMode == DrawingMode.Input;
                statusBar.SetMessage(doc.CommandOperationMessage);
                statusBar.SetMode(doc.EnableDrawingModeChange, !isInput, isInput);
                var ratio = form.DrawingPanel.Ratio;
                statusBar.SetZoom(true, ratio);
                statusBar.SetCheckModeSetting(doc.Database.CheckModeSetting);
            }
            else
            {
                statusBar.SetMessage(string.Empty);
                statusBar.SetMode(false, false, false);
                statusBar.SetZoom(false, 0);
                statusBar.SetCheckModeSetting(null);
            }

            statusBar.UpdateState();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes a system command message straight to this form's own WndProc, so it is handled
        /// synchronously rather than queued. The value in restore is the wParam, and the zero value
        /// is the lParam.
        /// </summary>
        public void RestoreWindow()
        {
            var restore = new IntPtr(0xF120);
            var wParam = new IntPtr(0);
            var m = Message.Create(this.Handle, WindowMessages.SYSCOMMAND, restore, wParam);
            this.WndProc(ref m);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool NeedRestoreWindow()
        {
            return this.WindowState == FormWindowState.Minimized;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOverridable()
        {
            return true;
        }

        #region override event methods

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            InitializeCustomSystemMenu();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Sets the baseline that OnResize compares against. Before this runs, prevWindowState
            // holds its default, Normal.
            this.prevWindowState = this.WindowState;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            var prev = this.prevWindowState;
            var state = this.WindowState;
            // Ordinary size changes leave the state unchanged, so the event fires only on
            // transitions such as Normal to Minimized.
            if (state == this.prevWindowState)
                return;

            this.raise_WindowStateChanged(this, EventArgs.Empty);

            this.prevWindowState = this.WindowState;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            // Only a close triggered by the owner is passed on to the children. Children without a
            // handle are skipped.
            if (e.CloseReason == CloseReason.FormOwnerClosing)
            {
                var forms = this.MdiChildren;
                for (int i = 0; i < forms.Length; i++)
                {
                    var form = forms[i];
                    if (!form.IsHandleCreated)
                        continue;

                    if (onClosing != null)
                    {
                        // Each child receives the same args object, so a child that sets Cancel
                        // also sets it on this form's args.
                        onClosing(form, e);
                    }

                    if (onFormClosing != null)
                    {
                        onFormClosing(form, e);
                    }

                    // Stops at the first child that cancels, so the children after it are not
                    // asked.
                    if (e.Cancel)
                    {
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // Mirrors OnFormClosing. No cancellation is possible at this stage, so every child
            // with a handle gets the notification.
            if (e.CloseReason == CloseReason.FormOwnerClosing)
            {
                var forms = this.MdiChildren;
                for (int i = 0; i < forms.Length; i++)
                {
                    var form = forms[i];
                    if (!form.IsHandleCreated)
                        continue;

                    if (onFormClosed != null)
                    {
                        onFormClosed(form, e);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        #endregion
    }
}
