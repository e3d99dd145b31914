/*
 * A small tool-window drop-down edits five numeric haunch dimensions and hands three of them back
 * when it closes. Callers set and read values through the double properties, and SetEnabled
 * chooses which boxes are editable. Enter closes and commits, while Escape closes without
 * committing. On close the form leaves FormManager, sends breadth, back and length as one
 * comma-joined string to the stored handler if all five boxes hold text, then raises
 * DropDownClosed.
 */
namespace ValleLia.Commands.Architecture
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using static ValleLia.Entities.Architecture.ABeam;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using HaunchStyle = ValleLia.Entities.Architecture.ABeam.HaunchStyle;

    public class DropDownHtypeHaunchSize : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Receives the committed text on close; when null, nothing is committed.
        /// </summary>
        private ValueChangedEventHandler eventHandler;
        /// <summary>
        /// Ensures the commit in OnClosed runs at most once, even if OnClosed is called again.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Set only by the Escape key, so that OnClosed skips the commit.
        /// </summary>
        private bool escape;
        private TextBoxWithHeadline textBoxLength;
        private TextBoxWithHeadline textBoxStraightLength;
        private TextBoxWithHeadline textBoxBreadth;
        private TextBoxWithHeadline textBoxLevelLength;
        private TextBoxWithHeadline textBoxBack;
        private Container components = null;

        public DropDownHtypeHaunchSize()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DropDownHtypeHaunchSize));
            this.textBoxLength = new TextBoxWithHeadline();
            this.textBoxStraightLength = new TextBoxWithHeadline();
            this.textBoxBreadth = new TextBoxWithHeadline();
            this.textBoxLevelLength = new TextBoxWithHeadline();
            this.textBoxBack = new TextBoxWithHeadline();
            this.SuspendLayout();
            // 
            // textBoxLength
            // 
            resources.ApplyResources(this.textBoxLength, "textBoxLength");
            this.textBoxLength.MaxLength = 23;
            this.textBoxLength.Name = "textBoxLength";
            this.textBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxStraightLength
            // 
            resources.ApplyResources(this.textBoxStraightLength, "textBoxStraightLength");
            this.textBoxStraightLength.MaxLength = 23;
            this.textBoxStraightLength.Name = "textBoxStraightLength";
            this.textBoxStraightLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxBreadth
            // 
            resources.ApplyResources(this.textBoxBreadth, "textBoxBreadth");
            this.textBoxBreadth.MaxLength = 23;
            this.textBoxBreadth.Name = "textBoxBreadth";
            this.textBoxBreadth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxLevelLength
            // 
            resources.ApplyResources(this.textBoxLevelLength, "textBoxLevelLength");
            this.textBoxLevelLength.MaxLength = 23;
            this.textBoxLevelLength.Name = "textBoxLevelLength";
            this.textBoxLevelLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxBack
            // 
            resources.ApplyResources(this.textBoxBack, "textBoxBack");
            this.textBoxBack.MaxLength = 23;
            this.textBoxBack.Name = "textBoxBack";
            this.textBoxBack.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // DropDownHtypeHaunchSize
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.textBoxBack);
            this.Controls.Add(this.textBoxLevelLength);
            this.Controls.Add(this.textBoxBreadth);
            this.Controls.Add(this.textBoxStraightLength);
            this.Controls.Add(this.textBoxLength);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "DropDownHtypeHaunchSize";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public double Length
        {
            get { return (double)this.textBoxLength.ValueDouble; }
            set { this.textBoxLength.ValueDouble = value; }
        }

        public double StraightLength
        {
            get { return (double)this.textBoxStraightLength.ValueDouble; }
            set { this.textBoxStraightLength.ValueDouble = value; }
        }

        public double Breadth
        {
            get { return (double)this.textBoxBreadth.ValueDouble; }
            set { this.textBoxBreadth.ValueDouble = value; }
        }

        public double LevelLength
        {
            get { return (double)this.textBoxLevelLength.ValueDouble; }
            set { this.textBoxLevelLength.ValueDouble = value; }
        }

        public double Back
        {
            get { return (double)this.textBoxBack.ValueDouble; }
            set { this.textBoxBack.ValueDouble = value; }
        }

        public void SetEnabled(bool mode, HaunchStyle haunchStyle)
        {
            // Back and Length are always enabled, and StraightLength is left as it was. With mode
            // true and RateOfSlope, Breadth and LevelLength are enabled. With mode false and
            // RateOfSlope, only Breadth is disabled. With any other style, both are disabled
            // whatever the mode.
            this.textBoxBack.Enabled = true;
            this.textBoxLength.Enabled = true;
            this.textBoxLevelLength.Enabled = true;
            if (mode && haunchStyle == HaunchStyle.RateOfSlope)
            {
                this.textBoxBreadth.Enabled = true;
            }
            else
            {
                this.textBoxBreadth.Enabled = false;
                if (haunchStyle != HaunchStyle.RateOfSlope)
                {
                    this.textBoxLevelLength.Enabled = false;
                }
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter leaves escape false, so the close below commits the values; returning true
            // stops further key handling.
            if (keyData == Keys.Return)
            {
                this.Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                this.escape = true;
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Paired with FormManager.Remove in OnClosed, so the drop-down stays registered only
            // while shown.
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
            if (!this.closed)
            {
                this.closed = true;
                // All five boxes must be non-empty, even though StraightLength and LevelLength are
                // not sent. For example, breadth 300, back 50 and length 1200 produce
                // "300,50,1200".
                if (!this.escape && this.eventHandler != null && !string.IsNullOrEmpty(this.textBoxLength.Text) && !string.IsNullOrEmpty(this.textBoxStraightLength.Text) && !string.IsNullOrEmpty(this.textBoxBreadth.Text) && !string.IsNullOrEmpty(this.textBoxLevelLength.Text) && !string.IsNullOrEmpty(this.textBoxBack.Text))
                {
                    this.eventHandler(this.textBoxBreadth.Text + "," + this.textBoxBack.Text + "," + this.textBoxLength.Text);
                }
            }
            // Raised on every close with a null sender and null args, including Escape and skipped
            // commits.
            DropDownClosed?.Invoke(null, null);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Adds the boxes to group 0 in the order Length, StraightLength, Breadth, LevelLength,
            // Back.
            list.Add(this.textBoxLength, 0);
            list.Add(this.textBoxStraightLength, 0);
            list.Add(this.textBoxBreadth, 0);
            list.Add(this.textBoxLevelLength, 0);
            list.Add(this.textBoxBack, 0);
        }

        public event EventHandler DropDownClosed;
    }
}
