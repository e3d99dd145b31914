/*
 * Builds a side panel of options for creating an opening and keeps an OpeningCreatePanel's
 * RadioType, Width, Height and Position in step with it. The constructor builds the controls.
 * InitParam then copies the OpeningCreatePanel's current values into them and only afterwards sets
 * bStarted, so change events raised while the controls are being filled are not written back.
 * After that, the combo box, the two size boxes and the nine alignment buttons each write their
 * value straight into the OpeningCreatePanel. The combo box choice also decides, through
 * SetControlEnabled, whether the size boxes and the alignment group can be used at all.
 */
namespace ValleLia.Commands.Architecture
{
    using static ValleLia.Application;
    using ValleLia.Drawing.Text;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Implements IMoveFocusByEnterKey so that a host can register the two size boxes for focus
    /// movement with the Enter key.
    /// </summary>
    public class OpeningCreateContextPanel : UserControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Container for the nine alignment buttons. SetControlEnabled enables or disables this box
        /// to switch all nine together, rather than touching each button.
        /// </summary>
        private GroupBox groupBox1;
        /// <summary>
        /// The nine buttons form a three by three grid of anchor positions and act as one radio
        /// group, because each click handler leaves only the clicked button Checked.
        /// </summary>
        private FlatButton buttonAlignVRightBottom;
        private FlatButton buttonAlignVCenter;
        private FlatButton buttonAlignVBottom;
        private FlatButton buttonAlignVLeftTop;
        private FlatButton buttonAlignVLeftBottom;
        private FlatButton buttonAlignVTop;
        private FlatButton buttonAlignVRight;
        private FlatButton buttonAlignVRightTop;
        private FlatButton buttonAlignVLeft;
        /// <summary>
        /// Its two items are shown by the image keys set in InitializeComponent, and the selected
        /// index is stored unchanged in panel.RadioType. Index 0 or 1 also drives
        /// SetControlEnabled.
        /// </summary>
        private FlatComboBox radioTypeComboBox;
        /// <summary>
        /// Parsed as Double; its ValueDouble is written to panel.Width on every text change once
        /// bStarted is true.
        /// </summary>
        private TextBoxWithHeadline textBoxWidth;
        private TextBoxWithHeadline textBoxHeight;
        private Container components;
        /// <summary>
        /// The settings object that is read once at start and written on each later change. It may
        /// be null; the controls still respond then, but nothing is stored.
        /// </summary>
        private OpeningCreatePanel panel;
        /// <summary>
        /// False until InitParam ends. Each handler that writes to panel checks it, so values set
        /// during initialisation are not echoed back into panel.
        /// </summary>
        private bool bStarted;
        /// <summary>
        /// Order matters: the controls must exist before InitParam fills them, and panel must be
        /// assigned before InitParam reads it. If any step throws, the base control is disposed
        /// before the exception leaves the constructor.
        /// </summary>
        public OpeningCreateContextPanel(OpeningCreatePanel panel)
        {
            bool success = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.bStarted = false;
                this.panel = panel;
                this.InitParam();
                success = true;
            }
            finally
            {
                if (! success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// With disposing true, it disposes the components container if there is one and then
        /// disposes the base control, even if the first step throws. With disposing false, it goes
        /// straight to the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Creates the controls, applies their layout and text from this type's resources, and
        /// wires each change or click event to its handler. Layout is suspended throughout, so it
        /// is computed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(OpeningCreateContextPanel));
            this.groupBox1 = new GroupBox();
            this.buttonAlignVRightBottom = new FlatButton();
            this.buttonAlignVCenter = new FlatButton();
            this.buttonAlignVBottom = new FlatButton();
            this.buttonAlignVLeftTop = new FlatButton();
            this.buttonAlignVLeftBottom = new FlatButton();
            this.buttonAlignVTop = new FlatButton();
            this.buttonAlignVRight = new FlatButton();
            this.buttonAlignVRightTop = new FlatButton();
            this.buttonAlignVLeft = new FlatButton();
            this.radioTypeComboBox = new FlatComboBox();
            this.textBoxWidth = new TextBoxWithHeadline();
            this.textBoxHeight = new TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            manager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            manager.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.Click += new EventHandler(this.buttonAlignVRightBottom_Click);
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            manager.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.Click += new EventHandler(this.buttonAlignVCenter_Click);
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            manager.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.Click += new EventHandler(this.buttonAlignVBottom_Click);
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            manager.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.Click += new EventHandler(this.buttonAlignVLeftTop_Click);
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            manager.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.Click += new EventHandler(this.buttonAlignVLeftBottom_Click);
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            manager.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.Click += new EventHandler(this.buttonAlignVTop_Click);
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            manager.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.Click += new EventHandler(this.buttonAlignVRight_Click);
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            manager.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.Click += new EventHandler(this.buttonAlignVRightTop_Click);
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            manager.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.Click += new EventHandler(this.buttonAlignVLeft_Click);
            this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            manager.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            string[] textArray1 = new string[] { "RectangleTwoPoints", "CubeCenter" };
            this.radioTypeComboBox.ItemImageKeyArray = textArray1;
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new EventHandler(this.radioTypeComboBox_SelectedChanged);
            manager.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWidth.TextChanged += new EventHandler(this.textBoxWidth_TextChanged);
            manager.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxHeight.TextChanged += new EventHandler(this.textBoxHeight_TextChanged);
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.radioTypeComboBox);
            base.Controls.Add(this.textBoxWidth);
            base.Controls.Add(this.textBoxHeight);
            base.Controls.Add(this.groupBox1);
            this.Name = "OpeningCreateContextPanel";
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Registers the height box and then the width box, both in group 0, with the host's list
        /// for Enter-key focus movement.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxHeight, 0);
            list.Add(this.textBoxWidth, 0);
        }

        /// <summary>
        /// Copies the panel's settings into the controls. It clears all nine alignment buttons
        /// before checking the one that matches panel.Position, so exactly one ends up checked.
        /// With a null panel the controls keep their designer defaults, and none of the alignment
        /// buttons is checked.
        /// </summary>
        private void InitParam()
        {
            OpeningCreatePanel panel = this.panel;
            if (panel != null)
            {
                this.radioTypeComboBox.Selected = panel.RadioType;
                this.textBoxHeight.ValueDouble = panel.Height;
                this.textBoxWidth.ValueDouble = panel.Width;
                this.buttonAlignVLeftTop.Checked = false;
                this.buttonAlignVTop.Checked = false;
                this.buttonAlignVRightTop.Checked = false;
                this.buttonAlignVLeft.Checked = false;
                this.buttonAlignVCenter.Checked = false;
                this.buttonAlignVRight.Checked = false;
                this.buttonAlignVLeftBottom.Checked = false;
                this.buttonAlignVBottom.Checked = false;
                this.buttonAlignVRightBottom.Checked = false;
                // A Position value that no case lists falls to default, which checks the left-top
                // button just as LeftTop does. panel.Position itself is not changed here.
                switch (panel.Position)
                {
                    case Alignment.LeftBottom:
                        this.buttonAlignVLeftBottom.Checked = true;
                        break;

                    case Alignment.Bottom:
                        this.buttonAlignVBottom.Checked = true;
                        break;

                    case Alignment.RightBottom:
                        this.buttonAlignVRightBottom.Checked = true;
                        break;

                    case Alignment.Left:
                        this.buttonAlignVLeft.Checked = true;
                        break;

                    case Alignment.Center:
                        this.buttonAlignVCenter.Checked = true;
                        break;

                    case Alignment.Right:
                        this.buttonAlignVRight.Checked = true;
                        break;

                    case Alignment.LeftTop:
                    default:
                        this.buttonAlignVLeftTop.Checked = true;
                        break;

                    case Alignment.Top:
                        this.buttonAlignVTop.Checked = true;
                        break;

                    case Alignment.RightTop:
                        this.buttonAlignVRightTop.Checked = true;
                        break;
                }
                // Runs after RadioType has been copied, so the enabled states match the loaded
                // choice rather than the designer default of index 0.
                this.SetControlEnabled();
            }
            // Set even when panel is null, so the handlers still check panel separately before
            // writing.
            this.bStarted = true;
        }

        /// <summary>
        /// Index 0 disables both size boxes and the whole alignment group, and index 1 enables
        /// them. Any other index leaves the current enabled states as they are.
        /// </summary>
        private void SetControlEnabled()
        {
            int selected = this.radioTypeComboBox.Selected;
            switch (selected)
            {
                case 0:
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.groupBox1.Enabled = false;
                    break;

                case 1:
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.groupBox1.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Stores the new index and refreshes the enabled states. Before start or without a panel
        /// it does nothing, so the enabled states are not updated in that case either.
        /// </summary>
        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted && (this.panel != null))
            {
                this.panel.RadioType = this.radioTypeComboBox.Selected;
                this.SetControlEnabled();
            }
        }

        /// <summary>
        /// TextChanged fires on every edit, not only when focus leaves the box, so panel.Height is
        /// rewritten after each change to the text.
        /// </summary>
        private void textBoxHeight_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted && (this.panel != null))
            {
                this.panel.Height = this.textBoxHeight.ValueDouble;
            }
        }

        /// <summary>
        /// Same pattern as the height handler, writing to panel.Width.
        /// </summary>
        private void textBoxWidth_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted && (this.panel != null))
            {
                this.panel.Width = this.textBoxWidth.ValueDouble;
            }
        }

        /// <summary>
        /// The checked states change at once, even before start or with a null panel. Only the
        /// write to panel.Position is guarded. The other eight handlers repeat this pattern with
        /// their own Alignment value.
        /// </summary>
        private void buttonAlignVLeftTop_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = true;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.LeftTop;
                }
            }
        }

        /// <summary>
        /// Top-middle anchor: clears the other eight buttons and stores Alignment.Top once started.
        /// </summary>
        private void buttonAlignVTop_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = true;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.Top;
                }
            }
        }

        private void buttonAlignVRightTop_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = true;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.RightTop;
                }
            }
        }

        private void buttonAlignVLeft_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = true;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.Left;
                }
            }
        }

        /// <summary>
        /// Middle anchor of the grid. Like the others, it rewrites all nine Checked flags, so the
        /// group stays consistent whichever button was checked before.
        /// </summary>
        private void buttonAlignVCenter_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = true;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.Center;
                }
            }
        }

        private void buttonAlignVRight_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = true;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.Right;
                }
            }
        }

        private void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = true;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.LeftBottom;
                }
            }
        }

        private void buttonAlignVBottom_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = true;
            this.buttonAlignVRightBottom.Checked = false;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.Bottom;
                }
            }
        }

        /// <summary>
        /// Bottom-right anchor, the last of the nine. Any new alignment button would need its own
        /// line in this handler and in every other handler to keep the group exclusive.
        /// </summary>
        private void buttonAlignVRightBottom_Click(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = true;
            if (this.bStarted)
            {
                OpeningCreatePanel panel = this.panel;
                if (panel != null)
                {
                    panel.Position = Alignment.RightBottom;
                }
            }
        }
    }
}
