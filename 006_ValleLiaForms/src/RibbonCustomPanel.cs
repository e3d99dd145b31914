/*
 * A ribbon group panel that lays out command buttons and separators from a group description and
 * reports clicks on them through ButtonClick. controlInfoList is the shared state: it pairs each
 * created control with its button description and, for drop-down buttons, with its menu entries.
 * The click handlers search that list to turn a sender and a CommandItem back into the button and
 * menu descriptions. SetButtons disposes the existing children and resets the size to MinimumSize
 * before building the buttons again.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms
{
    public partial class RibbonCustomPanel : UserControl, IRibbonItemPanel
    {
        /// <summary>
        /// Carries the clicked button's description and, for a drop-down choice, the chosen menu
        /// item; Menu is null for a plain button click.
        /// </summary>
        public class ButtonClickEventArgs : EventArgs
        {
            private RibbonInfo.Button button;
            public ButtonClickEventArgs(RibbonInfo.Button button, RibbonInfo.MenuItem menu)
            {
                this.button = button;
                this.menu = menu;
            }
            public RibbonInfo.Button Button
            {
                get { return this.button; }
            }

            private RibbonInfo.MenuItem menu;
            public RibbonInfo.MenuItem Menu
            {
                get { return this.menu; }
            }
        }

        public delegate void ButtonClickEventHandler(
        object sender, ButtonClickEventArgs e);
        public event ButtonClickEventHandler ButtonClick;

        /// <summary>
        /// Pairs a menu description with the CommandItem that the drop-down reports, so e.CmdItem
        /// can be mapped back to its menu item.
        /// </summary>
        private class ControlMenuInfo
        {
            public RibbonInfo.MenuItem MenuItem;
            public CommandItem CommandItem;
        }
        private class ControlInfo
        {
            public Control Control;
            public RibbonInfo.Button ButtonInfo;
            public List<ControlMenuInfo> MenuInfoList;

        }
        /// <summary>
        /// One entry per created control; the click handlers do a linear search here keyed on the
        /// sender control.
        /// </summary>
        private List<ControlInfo> controlInfoList;

        public RibbonCustomPanel()
        {
            // If any step below throws, releasing stays true and the finally block disposes the
            // half-built control before the exception propagates.
            bool releasing = true;
            try
            {
                this.SuspendLayout();
                this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
                this.AutoScaleMode = AutoScaleMode.Dpi;
                this.Size = new Size(60, 66);
                this.ResumeLayout(false);
                this.PerformLayout();
                DpiHelper.SetupDefaultFont(this);

                this.controlInfoList = new List<ControlInfo>();
                Size size = this.Size;
                // The initial 60x66 size becomes the minimum, and SetButtons shrinks the panel
                // back to it before adding buttons.
                this.MinimumSize = size;
                releasing = false;
            }
            finally
            {
                if (releasing) Dispose();
            }
        }
        /// <summary>
        /// フォーム表示時用の
        /// </summary>
        public RibbonCustomPanel(RibbonInfo.Group group)
        {
            bool releasing = true;
            try
            {
                this.SuspendLayout();
                this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
                this.AutoScaleMode = AutoScaleMode.Dpi;
                this.Size = new Size(60, 66);
                this.Text = group.Text;
                // The "Custom." prefix sets these names apart from plain group names; a null group
                // throws here and the finally block disposes the control.
                this.Name = "Custom." + group.Name;
                this.ResumeLayout(false);
                this.PerformLayout();
                DpiHelper.SetupDefaultFont(this);
                
                this.controlInfoList = new List<ControlInfo>();
                this.CreateButtons(preview:false, group.Buttons);

                GC.KeepAlive(this);
                releasing = false;
            }
            finally
            {
                if (releasing) this.Dispose();
            }
        }

        /// <summary>
        /// Disposing a child detaches it from this panel, so the controls are copied into an array
        /// first and the live collection is never enumerated while it changes.
        /// </summary>
        public void SetButtons(bool preview, List<RibbonInfo.Button> buttons)
        {
            // UI
            Control[] controls = new Control[this.Controls.Count];
            this.Controls.CopyTo(controls, 0);
            foreach (Control control in controls)
            {
                using (control)
                {
                }
            }
            this.Controls.Clear();

            Size = this.MinimumSize;
            CreateButtons(preview, buttons);
        }
        public virtual void UpdateState(bool stateChanged)
        {
            // When stateChanged is false, no child is refreshed; when it is true, only the three
            // command button types are refreshed and labels such as separators are skipped.
            if (stateChanged)
            {
                foreach (Control control in this.Controls)
                {
                    if (typeof(CommandButton).IsInstanceOfType(control))
                        ((CommandButton)control).UpdateState();
                    else if (typeof(CommandListButton).IsInstanceOfType(control))
                        ((CommandListButton)control).UpdateState();
                    else if (typeof(CommandSplitButton).IsInstanceOfType(control))
                        ((CommandSplitButton)control).UpdateState();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Left empty so that no separate background erase happens; OnPaint fills the whole client
        /// area with BackColor instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            ControlPaint.FillRectangle(e.Graphics, this.ClientRectangle,
                this.BackColor);
            GC.KeepAlive(this);
        }
        private void PreviewCommandButton_ButtonClick(object sender, EventArgs e)
        {
            Control control = sender as Control;
            // A sender that is not a Control, or a control with no entry, raises nothing;
            // otherwise only the first matching entry raises ButtonClick, with a null menu item.
            if (control != null)
            {
                foreach (ControlInfo controlInfo in this.controlInfoList)
                {
                    if (controlInfo.Control != control) continue;

                    ButtonClickEventArgs args = new ButtonClickEventArgs(
                        controlInfo.ButtonInfo, null);
                    if (this.ButtonClick != null)
                        this.ButtonClick(this, args);
                    break;
                }
            }
            GC.KeepAlive(this);
        }
        private void PreviewCommandButton_DropDownButtonClick(object sender,
            DropDownFormCmdButtonClickEventArgs e)
        {
            Control control = sender as Control;
            if (control != null)
            {
                foreach (ControlInfo controlInfo in this.controlInfoList)
                {
                    // Entries whose control differs or that have no menu list are skipped; if no
                    // menu entry matches e.CmdItem, the search goes on to later entries instead of
                    // stopping.
                    if (controlInfo.Control != control) continue;
                    List<ControlMenuInfo> list = controlInfo.MenuInfoList;
                    if (list == null) continue;

                    ButtonClickEventArgs args = null;
                    foreach (ControlMenuInfo menuInfo in list)
                    {
                        if (menuInfo.CommandItem != e.CmdItem) continue;

                        args = new ButtonClickEventArgs(
                            controlInfo.ButtonInfo, menuInfo.MenuItem);
                        break;
                    }
                    if (args == null) continue;

                    if (this.ButtonClick != null)
                        this.ButtonClick(this, args);
                    break;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Widens every non-null control whose right edge falls short of right so that it ends
        /// exactly there, e.g. Right 40, Width 30, right 56 gives Width 46. Controls already
        /// reaching right are unchanged, and every slot is cleared to null so the array is empty
        /// afterwards.
        /// </summary>
        private void TrimmingButtons(Control[] controls, int right)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                if (controls[i] != null && controls[i].Right < right)
                {
                    int width = controls[i].Width +
                        (right - controls[i].Right);
                    controls[i].Width = width;
                }
                controls[i] = null;
            }
            GC.KeepAlive(this);
        }
        private Control CreateButton(bool preview,
            Point location, RibbonInfo.Button button)
        {
            // A null or empty ID picks the menu button; an ID with at least one menu item picks
            // the split button; any other ID picks the normal button. When ID is set, MenuItems
            // must be non-null.
            if (string.IsNullOrEmpty(button.ID))
            {
                GC.KeepAlive(this);
                return CreateMenuButton(preview, location, button);
            }
            else
            {
                if (button.MenuItems.Count > 0)
                {
                    GC.KeepAlive(this);
                    return CreateSplitButton(preview, location, button);
                }
                else
                {
                    return CreateNormalButton(preview, location, button);
                }
            }
        }
        private Control CreateSeparator(Point location)
        {
            // Point is a value type, so moving it 3 logical pixels down does not change the
            // caller's location.
            location.Y += DpiHelper.ToDevice(3);
            Label label = new Label();
            label.Name = "label";
            label.Location = location;
            // A 1x60 logical-pixel line, scaled for the current DPI, in the system dark control
            // color.
            label.Size = DpiHelper.ToDevice(new Size(1, 60));
            label.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.Add(label);
            GC.KeepAlive(this);

            return label;
        }
    }
}
