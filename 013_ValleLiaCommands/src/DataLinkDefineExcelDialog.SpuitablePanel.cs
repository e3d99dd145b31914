using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog
    {
        /// <summary>
        /// A panel laid over a control of the dialog (the sheet view) while something is picked
        /// from it: the rest of the dialog is disabled except the controls in UseControls, the
        /// mouse on the control goes to the panel's MouseMove/MouseClick, and the context menu's
        /// Cancel raises MenuCancelClicked and ends the picking. The control's scroll bars (with
        /// UseScrollBar) and its mouse wheel (with UseMouseWheel) stay usable.
        /// </summary>
        public class SpuitablePanel : Panel
        {
            // The panel picking on each dialog, so that a dialog knows it is picking.
            private static readonly Dictionary<Form, SpuitablePanel> attached = new Dictionary<Form, SpuitablePanel>();

            private readonly List<Control> disabled = new List<Control>();
            private Form owner;

            public Control SpuitableControl { get; set; }
            public bool UseScrollBar { get; set; }
            public bool UseMouseWheel { get; set; }
            public List<Control> UseControls { get; private set; }

            public event EventHandler MenuCancelClicked;

            public SpuitablePanel()
            {
                this.UseControls = new List<Control>();
                this.BackColor = Color.Transparent;
                this.Cursor = Cursors.Cross;
                ContextMenuStrip menu = new ContextMenuStrip();
                menu.Items.Add("キャンセル", null, (s, e) =>
                {
                    if (this.MenuCancelClicked != null)
                        this.MenuCancelClicked(this, EventArgs.Empty);
                    Detach();
                });
                this.ContextMenuStrip = menu;
            }

            /// <summary>Whether a panel is picking on the dialog.</summary>
            public static bool IsSpuiting(Form owner)
            {
                return owner != null && attached.ContainsKey(owner);
            }

            /// <summary>Lays the panel over SpuitableControl and disables the rest of the dialog.</summary>
            public void Attach(Form owner)
            {
                Control target = this.SpuitableControl;
                if (owner == null || target == null || target.Parent == null || IsSpuiting(owner))
                    return;
                this.owner = owner;
                foreach (Control control in owner.Controls)
                    Disable(control, target);

                Rectangle bounds = target.Bounds;
                if (this.UseScrollBar)
                {
                    bounds.Width -= SystemInformation.VerticalScrollBarWidth;
                    bounds.Height -= SystemInformation.HorizontalScrollBarHeight;
                }
                this.Bounds = bounds;
                this.Anchor = target.Anchor;
                target.Parent.Controls.Add(this);
                this.BringToFront();
                attached[owner] = this;
                // The wheel goes to the focused control, so the view keeps its scrolling.
                if (this.UseMouseWheel)
                    target.Focus();
            }

            /// <summary>Takes the panel away and enables the dialog again.</summary>
            public void Detach()
            {
                if (this.owner == null)
                    return;
                attached.Remove(this.owner);
                foreach (Control control in this.disabled)
                    control.Enabled = true;
                this.disabled.Clear();
                if (this.Parent != null)
                    this.Parent.Controls.Remove(this);
                this.owner = null;
            }

            // Disables the controls that neither hold nor are the target or a control in use.
            private void Disable(Control control, Control target)
            {
                if (control == target || this.UseControls.Contains(control))
                    return;
                if (control.Contains(target) || ContainsAny(control))
                {
                    foreach (Control child in control.Controls)
                        Disable(child, target);
                    return;
                }
                if (control.Enabled)
                {
                    control.Enabled = false;
                    this.disabled.Add(control);
                }
            }

            private bool ContainsAny(Control control)
            {
                foreach (Control use in this.UseControls)
                {
                    if (control.Contains(use))
                        return true;
                }
                return false;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    Detach();
                base.Dispose(disposing);
            }
        }
    }
}
