/*
 * Wraps WinForms message boxes and modal dialogs so that the application's main window owns them
 * whenever it is able to. Both nested classes test mainForm the same way: it must exist, have a
 * handle and be visible, otherwise the unowned WinForms overload is used. MessageBox funnels every
 * overload into one of two Show methods and replaces a null or empty caption with
 * Info.ProductName. ModalDialog can restore a form's size or bounds from Parameters under a key
 * before showing it, and it stores them again after the form closes.
 */
using System;
using System.Windows.Forms;
using WinFormsMessageBox = System.Windows.Forms.MessageBox;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// Message boxes over the main window. A caption left out is the product name.
        /// </summary>
        public static class MessageBox
        {
            /// <summary>
            /// Null when the main form is missing, has no handle yet or is hidden. In that case a
            /// box raised during startup, or while the window is hidden, is shown without that
            /// owner.
            /// </summary>
            private static IWin32Window Owner { get { return mainForm != null && mainForm.IsHandleCreated && mainForm.Visible ? mainForm : null; } }

            private static string Caption(string caption)
            {
                // Null and empty both mean "use the product name"; any other text, even
                // whitespace, is kept as given.
                return string.IsNullOrEmpty(caption) ? Info.ProductName : caption;
            }

            public static DialogResult Show(string text)
            {
                // The shorter overloads fill in an OK button, no icon and the first button as
                // default.
                return Show(text, null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }

            public static DialogResult Show(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }

            public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
            {
                return Show(text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }

            public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                return Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
            }

            /// <summary>
            /// Every overload without an owner ends here, and the owner is chosen at the moment of
            /// the call, not when the class loads.
            /// </summary>
            public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
            {
                IWin32Window owner = Owner;
                if (owner != null)
                {
                    return WinFormsMessageBox.Show(owner, text, Caption(caption), buttons, icon, defaultButton);
                }
                return WinFormsMessageBox.Show(text, Caption(caption), buttons, icon, defaultButton);
            }

            /// <summary>
            /// The overloads that take an explicit owner pass it on unchanged, without the
            /// main-form test, and give no default-button argument.
            /// </summary>
            public static DialogResult Show(IWin32Window owner, string text)
            {
                return Show(owner, text, null, MessageBoxButtons.OK, MessageBoxIcon.None);
            }

            public static DialogResult Show(IWin32Window owner, string text, string caption)
            {
                return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
            }

            public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
            {
                return Show(owner, text, caption, buttons, MessageBoxIcon.None);
            }

            public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                return WinFormsMessageBox.Show(owner, text, Caption(caption), buttons, icon);
            }

            /// <summary>
            /// The caption defaults to null, which Caption turns into the product name.
            /// </summary>
            public static DialogResult ShowError(string text, string caption = null)
            {
                return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            public static DialogResult ShowWarning(string text, string caption = null)
            {
                return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            public static DialogResult ShowInformation(string text, string caption = null)
            {
                return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            public static DialogResult ShowInformationYesNo(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            }

            public static DialogResult ShowInformationYesNoCancel(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);
            }

            public static DialogResult ShowQuestionYesNo(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }

            public static DialogResult ShowQuestionYesNoCancel(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            }

            public static DialogResult ShowWarningYesNo(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }

            /// <summary>The default button is No when defaultNo is set.</summary>
            public static DialogResult ShowWarningYesNo(string text, string caption, bool defaultNo)
            {
                // In a YesNo box Button2 is No, so with defaultNo set the Enter key chooses No.
                return Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, defaultNo ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button1);
            }

            public static DialogResult ShowWarningRetryCancel(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Shows dialogs modally over the main window. With a key, the dialog's size (or, with
        /// bounds set, its place and size) is restored from Parameters before it shows and kept
        /// there after it closes.
        /// </summary>
        public static class ModalDialog
        {
            /// <summary>
            /// Uses the same test as MessageBox.Owner, so both classes agree on when the main form
            /// can own a window.
            /// </summary>
            private static IWin32Window DefaultOwner { get { return mainForm != null && mainForm.IsHandleCreated && mainForm.Visible ? mainForm : null; } }

            public static DialogResult Show(CommonDialog dialog)
            {
                return Show(dialog, DefaultOwner);
            }

            public static DialogResult Show(CommonDialog dialog, IWin32Window owner)
            {
                // Common dialogs are only shown; no size or place is restored or stored for them.
                return owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            }

            public static DialogResult Show(Form dialog)
            {
                return Show(dialog, DefaultOwner, null, false);
            }

            public static DialogResult Show(Form dialog, IWin32Window owner)
            {
                return Show(dialog, owner, null, false);
            }

            public static DialogResult Show(Form dialog, string key)
            {
                return Show(dialog, DefaultOwner, key, false);
            }

            public static DialogResult Show(Form dialog, string key, bool bounds)
            {
                return Show(dialog, DefaultOwner, key, bounds);
            }

            public static DialogResult Show(Form dialog, IWin32Window owner, string key)
            {
                return Show(dialog, owner, key, false);
            }

            public static DialogResult Show(Form dialog, IWin32Window owner, string key, bool bounds)
            {
                // A null or empty key skips both restoring and storing. The bounds flag chooses
                // between place-and-size and size only, and the same choice is used after closing,
                // so the read and the write always match.
                if (!string.IsNullOrEmpty(key))
                {
                    if (bounds)
                    {
                        Parameters.GetWindowBounds(key, dialog);
                    }
                    else
                    {
                        Parameters.GetWindowSize(key, dialog);
                    }
                }
                // Blocks until the dialog closes.
                DialogResult result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
                if (!string.IsNullOrEmpty(key))
                {
                    if (bounds)
                    {
                        // Runs whatever the result, so the size or place of a cancelled dialog is
                        // kept as well.
                        Parameters.SetWindowBounds(key, dialog);
                    }
                    else
                    {
                        Parameters.SetWindowSize(key, dialog);
                    }
                }
                return result;
            }
        }
    }
}
