/*
 * A borderless drop-down form for picking color, width and pattern numbers for a line, and color
 * and width numbers for text and a balloon, with each picker a combo box exposed through
 * pass-through properties. The caller fills the candidate lists and layer numbers, shows the form,
 * and reads the chosen numbers back after it closes. Enter or Escape closes it, and so does the
 * dropper button after raising SpuitButtonClick. Changing the line color or width copies the
 * effective value into the text and balloon layer fallbacks. The form registers with FormManager
 * when shown and removes itself when closed.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

#endregion

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// Holds no selection state of its own: every public property reads or writes a child control,
    /// so values are only meaningful while the controls exist, before disposal.
    /// </summary>
    public class ArchiBaseLineDesignDialog : Form
    {
        private Label lineLabel;
        private ColorComboBox lineColorComboBox;
        private WidthComboBox lineWidthComboBox;
        private PatternComboBox linePatternComboBox;
        private Label textLabel;
        private ColorComboBox textColorComboBox;
        private ColorComboBox balloonColorComboBox;
        private WidthComboBox balloonWidthComboBox;
        private FlatButton resetButton;
        private HelpIcon helpIcon1;
        private FlatButton spuitButton;
        private CheckBox useDisplayDesignCheckBox;
        private Label label1;
        private Container components;
        public ArchiBaseLineDesignDialog()
        {
            // Set only after every setup step succeeds. If InitializeComponent or a later call
            // throws, the finally block disposes the half-built form so its created controls are
            // released.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Runs after InitializeComponent, so it overrides the FormBorderStyle.None
                // assigned at the end of that method.
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                DpiHelper.SetupDefaultFont((ContainerControl)this);
                // Attaches the tooltip by resource key to the dropper button; the trailing
                // argument is passed through as given.
                ValleLia.Application.ToolTip.Set((Control)this.spuitButton, "ArchiBaseLineDesignDialog.SpuitButton", 2);
                // Keeps the form reachable until this point. The same call follows the work in
                // each accessor below.
                GC.KeepAlive((object) this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Disposes the designer container if one exists; a null container is skipped without
        /// error.
        /// </summary>
        private void DisposeComponents()
        {
            Container containerLocal = this.components;
            if (containerLocal != null)
                containerLocal.Dispose();
            GC.KeepAlive((object) this);
        }

        /// <summary>
        /// Builds the child controls, then applies localized resources to each before setting
        /// properties. The explicit assignments after each ApplyResources therefore win over
        /// resource values. Layout is suspended for the batch, and ResumeLayout(false) does not
        /// force an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (ArchiBaseLineDesignDialog));
            this.linePatternComboBox = new PatternComboBox();
            this.lineWidthComboBox = new WidthComboBox();
            this.lineColorComboBox = new ColorComboBox();
            this.resetButton = new FlatButton();
            this.helpIcon1 = new HelpIcon();
            this.spuitButton = new FlatButton();
            this.useDisplayDesignCheckBox = new CheckBox();
            this.textLabel = new Label();
            this.textColorComboBox = new ColorComboBox();
            this.balloonColorComboBox = new ColorComboBox();
            this.balloonWidthComboBox = new WidthComboBox();
            this.lineLabel = new Label();
            this.label1 = new Label();
            this.SuspendLayout();
            componentResourceManager.ApplyResources((object) this.linePatternComboBox, "linePatternComboBox");
            this.linePatternComboBox.BoxOnly = false;
            this.linePatternComboBox.Name = "linePatternComboBox";
            componentResourceManager.ApplyResources((object) this.lineWidthComboBox, "lineWidthComboBox");
            this.lineWidthComboBox.BoxOnly = false;
            this.lineWidthComboBox.Name = "lineWidthComboBox";
            this.lineWidthComboBox.SelectedIndexChanged += new EventHandler(this.lineWidthComboBox_SelectedIndexChanged);
            componentResourceManager.ApplyResources((object) this.lineColorComboBox, "lineColorComboBox");
            this.lineColorComboBox.BoxOnly = false;
            this.lineColorComboBox.ByPaper = true;
            this.lineColorComboBox.Name = "lineColorComboBox";
            this.lineColorComboBox.SelectedColorChanged += new EventHandler(this.lineColorComboBox_SelectedColorChanged);
            componentResourceManager.ApplyResources((object) this.resetButton, "resetButton");
            this.resetButton.FlatStyle = false;
            this.resetButton.Name = "resetButton";
            this.resetButton.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
            this.resetButton.ButtonClick += new EventHandler(this.ResetButton_ButtonClick);
            componentResourceManager.ApplyResources((object) this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "ArchiBaseLineDesignPanel";
            componentResourceManager.ApplyResources((object) this.spuitButton, "spuitButton");
            this.spuitButton.ButtonImageKey = "Dropper";
            this.spuitButton.FlatStyle = false;
            this.spuitButton.Name = "spuitButton";
            this.spuitButton.ShowImage = true;
            this.spuitButton.ButtonClick += new EventHandler(this.SpuitButton_ButtonClick);
            componentResourceManager.ApplyResources((object) this.useDisplayDesignCheckBox, "useDisplayDesignCheckBox");
            this.useDisplayDesignCheckBox.Name = "useDisplayDesignCheckBox";
            this.useDisplayDesignCheckBox.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources((object) this.textLabel, "textLabel");
            this.textLabel.Name = "textLabel";
            componentResourceManager.ApplyResources((object) this.textColorComboBox, "textColorComboBox");
            this.textColorComboBox.BoxOnly = false;
            this.textColorComboBox.ByPaper = true;
            this.textColorComboBox.Name = "textColorComboBox";
            componentResourceManager.ApplyResources((object) this.balloonColorComboBox, "balloonColorComboBox");
            this.balloonColorComboBox.BoxOnly = false;
            this.balloonColorComboBox.ByPaper = true;
            this.balloonColorComboBox.Name = "balloonColorComboBox";
            componentResourceManager.ApplyResources((object) this.balloonWidthComboBox, "balloonWidthComboBox");
            this.balloonWidthComboBox.BoxOnly = false;
            this.balloonWidthComboBox.Name = "balloonWidthComboBox";
            componentResourceManager.ApplyResources((object) this.lineLabel, "lineLabel");
            this.lineLabel.Name = "lineLabel";
            componentResourceManager.ApplyResources((object) this.label1, "label1");
            this.label1.BackColor = SystemColors.ControlText;
            this.label1.Name = "label1";
            componentResourceManager.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add((Control) this.label1);
            this.Controls.Add((Control) this.lineLabel);
            this.Controls.Add((Control) this.balloonWidthComboBox);
            this.Controls.Add((Control) this.balloonColorComboBox);
            this.Controls.Add((Control) this.textColorComboBox);
            this.Controls.Add((Control) this.textLabel);
            this.Controls.Add((Control) this.useDisplayDesignCheckBox);
            this.Controls.Add((Control) this.spuitButton);
            this.Controls.Add((Control) this.helpIcon1);
            this.Controls.Add((Control) this.resetButton);
            this.Controls.Add((Control) this.linePatternComboBox);
            this.Controls.Add((Control) this.lineWidthComboBox);
            this.Controls.Add((Control) this.lineColorComboBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof (ArchiBaseLineDesignDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The candidate color list for the line picker, passed straight to the combo box. The
        /// Widths and PatternsEx properties below follow the same pattern for their pickers.
        /// </summary>
        public Colors LineColors
        {
            get
            {
                Colors colors = this.lineColorComboBox.Colors;
                GC.KeepAlive((object) this);
                return colors;
            }
            set
            {
                this.lineColorComboBox.Colors = value;
                GC.KeepAlive((object) this);
            }
        }

        public Widths LineWidths
        {
            get
            {
                Widths widths = this.lineWidthComboBox.Widths;
                GC.KeepAlive((object) this);
                return widths;
            }
            set
            {
                this.lineWidthComboBox.Widths = value;
                GC.KeepAlive((object) this);
            }
        }

        public PatternsEx LinePatterns
        {
            get
            {
                PatternsEx patternsEx = this.linePatternComboBox.Patterns;
                GC.KeepAlive((object) this);
                return patternsEx;
            }
            set
            {
                this.linePatternComboBox.Patterns = value;
                GC.KeepAlive((object) this);
            }
        }

        public Colors TextColors
        {
            get
            {
                Colors colors = this.textColorComboBox.Colors;
                GC.KeepAlive((object) this);
                return colors;
            }
            set
            {
                this.textColorComboBox.Colors = value;
                GC.KeepAlive((object) this);
            }
        }

        public Colors BalloonColors
        {
            get
            {
                Colors colors = this.balloonColorComboBox.Colors;
                GC.KeepAlive((object) this);
                return colors;
            }
            set
            {
                this.balloonColorComboBox.Colors = value;
                GC.KeepAlive((object) this);
            }
        }

        public Widths BalloonWidths
        {
            get
            {
                Widths widths = this.balloonWidthComboBox.Widths;
                GC.KeepAlive((object) this);
                return widths;
            }
            set
            {
                this.balloonWidthComboBox.Widths = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// Layer numbers used when a picker's own number is 0. The line color and width handlers
        /// read these to fill the text and balloon fallbacks.
        /// </summary>
        public short LayerColor
        {
            get
            {
                short layerColorNo = this.lineColorComboBox.LayerColorNo;
                GC.KeepAlive((object) this);
                return layerColorNo;
            }
            set
            {
                this.lineColorComboBox.LayerColorNo = value;
                GC.KeepAlive((object) this);
            }
        }

        public short LayerWidth
        {
            get
            {
                short layerWidthNo = this.lineWidthComboBox.LayerWidthNo;
                GC.KeepAlive((object) this);
                return layerWidthNo;
            }
            set
            {
                this.lineWidthComboBox.LayerWidthNo = value;
                GC.KeepAlive((object) this);
            }
        }

        public short LayerPattern
        {
            get
            {
                short layerPatternNo = this.linePatternComboBox.LayerPatternNo;
                GC.KeepAlive((object) this);
                return layerPatternNo;
            }
            set
            {
                this.linePatternComboBox.LayerPatternNo = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// The getter reads only the text color combo box, but the setter writes the same layer
        /// color number into both the text and balloon pickers.
        /// </summary>
        public short EntityColor
        {
            get
            {
                short layerColorNo = this.textColorComboBox.LayerColorNo;
                GC.KeepAlive((object) this);
                return layerColorNo;
            }
            set
            {
                this.textColorComboBox.LayerColorNo = value;
                this.balloonColorComboBox.LayerColorNo = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// Only the balloon width picker has a layer fallback here; text has no width control.
        /// </summary>
        public short EntityWidth
        {
            get
            {
                short layerWidthNo = this.balloonWidthComboBox.LayerWidthNo;
                GC.KeepAlive((object) this);
                return layerWidthNo;
            }
            set
            {
                this.balloonWidthComboBox.LayerWidthNo = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// The chosen line color number. The change handler treats 0 as "no own color" and falls
        /// back to LayerColor.
        /// </summary>
        public short LineColor
        {
            get
            {
                short colorNo = this.lineColorComboBox.ColorNo;
                GC.KeepAlive((object) this);
                return colorNo;
            }
            set
            {
                this.lineColorComboBox.ColorNo = value;
                GC.KeepAlive((object) this);
            }
        }

        public short LineWidth
        {
            get
            {
                short widthNo = this.lineWidthComboBox.WidthNo;
                GC.KeepAlive((object) this);
                return widthNo;
            }
            set
            {
                this.lineWidthComboBox.WidthNo = value;
                GC.KeepAlive((object) this);
            }
        }

        public short LinePattern
        {
            get
            {
                short patternNo = this.linePatternComboBox.PatternNo;
                GC.KeepAlive((object) this);
                return patternNo;
            }
            set
            {
                this.linePatternComboBox.PatternNo = value;
                GC.KeepAlive((object) this);
            }
        }

        public short TextColor
        {
            get
            {
                short colorNo = this.textColorComboBox.ColorNo;
                GC.KeepAlive((object) this);
                return colorNo;
            }
            set
            {
                this.textColorComboBox.ColorNo = value;
                GC.KeepAlive((object) this);
            }
        }

        public short BalloonColor
        {
            get
            {
                short colorNo = this.balloonColorComboBox.ColorNo;
                GC.KeepAlive((object) this);
                return colorNo;
            }
            set
            {
                this.balloonColorComboBox.ColorNo = value;
                GC.KeepAlive((object) this);
            }
        }

        public short BalloonWidth
        {
            get
            {
                short widthNo = this.balloonWidthComboBox.WidthNo;
                GC.KeepAlive((object) this);
                return widthNo;
            }
            set
            {
                this.balloonWidthComboBox.WidthNo = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// The int and byte round trips reduce to reading and writing Checked directly: true maps
        /// to 1 and to a checked box.
        /// </summary>
        public bool UseDisplayDesign
        {
            get
            {
                int useDesign = this.useDisplayDesignCheckBox.Checked ? 1 : 0;
                GC.KeepAlive((object) this);
                return useDesign != 0;
            }
            set
            {
                byte boxChecked = value ? (byte)1 : (byte)0;
                this.useDisplayDesignCheckBox.Checked = (uint) boxChecked > 0U;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// The Enabled properties grey out one picker each, without hiding it.
        /// </summary>
        public bool EnabledLineColor
        {
            get
            {
                int enabled = this.lineColorComboBox.Enabled ? 1 : 0;
                GC.KeepAlive((object) this);
                return enabled != 0;
            }
            set
            {
                this.lineColorComboBox.Enabled = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool EnabledLineWidth
        {
            get
            {
                int enabled = this.lineWidthComboBox.Enabled ? 1 : 0;
                GC.KeepAlive((object) this);
                return enabled != 0;
            }
            set
            {
                this.lineWidthComboBox.Enabled = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool EnabledLinePattern
        {
            get
            {
                int enabled = this.linePatternComboBox.Enabled ? 1 : 0;
                GC.KeepAlive((object) this);
                return enabled != 0;
            }
            set
            {
                this.linePatternComboBox.Enabled = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool EnabledTextColor
        {
            get
            {
                int enabled = this.textColorComboBox.Enabled ? 1 : 0;
                GC.KeepAlive((object) this);
                return enabled != 0;
            }
            set
            {
                this.textColorComboBox.Enabled = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool EnabledBalloonColor
        {
            get
            {
                int enabled = this.balloonColorComboBox.Enabled ? 1 : 0;
                GC.KeepAlive((object) this);
                return enabled != 0;
            }
            set
            {
                this.balloonColorComboBox.Enabled = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool EnabledBalloonWidth
        {
            get
            {
                int enabled = this.balloonWidthComboBox.Enabled ? 1 : 0;
                GC.KeepAlive((object) this);
                return enabled != 0;
            }
            set
            {
                this.balloonWidthComboBox.Enabled = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// The Visible properties hide or show one picker each; the labels are not affected.
        /// </summary>
        public bool VisibleLineColor
        {
            get
            {
                int visible = this.lineColorComboBox.Visible ? 1 : 0;
                GC.KeepAlive((object) this);
                return visible != 0;
            }
            set
            {
                this.lineColorComboBox.Visible = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool VisibleLineWidth
        {
            get
            {
                int visible = this.lineWidthComboBox.Visible ? 1 : 0;
                GC.KeepAlive((object) this);
                return visible != 0;
            }
            set
            {
                this.lineWidthComboBox.Visible = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool VisibleLinePattern
        {
            get
            {
                int visible = this.linePatternComboBox.Visible ? 1 : 0;
                GC.KeepAlive((object) this);
                return visible != 0;
            }
            set
            {
                this.linePatternComboBox.Visible = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool VisibleTextColor
        {
            get
            {
                int visible = this.textColorComboBox.Visible ? 1 : 0;
                GC.KeepAlive((object) this);
                return visible != 0;
            }
            set
            {
                this.textColorComboBox.Visible = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool VisibleBalloonColor
        {
            get
            {
                int visible = this.balloonColorComboBox.Visible ? 1 : 0;
                GC.KeepAlive((object) this);
                return visible != 0;
            }
            set
            {
                this.balloonColorComboBox.Visible = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool VisibleBalloonWidth
        {
            get
            {
                int visible = this.balloonWidthComboBox.Visible ? 1 : 0;
                GC.KeepAlive((object) this);
                return visible != 0;
            }
            set
            {
                this.balloonWidthComboBox.Visible = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// Checked state of the dropper button, settable by the caller, for example to show that
        /// picking is active.
        /// </summary>
        public bool SpuitButtonChecked
        {
            get
            {
                int pressed = this.spuitButton.Checked ? 1 : 0;
                GC.KeepAlive((object) this);
                return pressed != 0;
            }
            set
            {
                this.spuitButton.Checked = value;
                GC.KeepAlive((object) this);
            }
        }

        /// <summary>
        /// Raised from the dropper button handler before the form closes, with the button as
        /// sender.
        /// </summary>
        public event EventHandler SpuitButtonClick;

        /// <summary>
        /// Enter and Escape both close the form and return true, so the key is not processed
        /// further. No DialogResult is set here, so the caller cannot tell the two keys apart from
        /// the result.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                this.Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Registers the form as a drop-down only after base.OnShown has run, so the form is
        /// already displayed.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FormManager.AddDropDown((Form)this);
        }

        /// <summary>
        /// Unregisters the form after base.OnClosed, pairing with the registration in OnShown.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call cannot cause a null reference. Subscribers run before Close,
        /// while the controls are still live.
        /// </summary>
        private void SpuitButton_ButtonClick(object sender, EventArgs e)
        {
            EventHandler spuitButtonClickEvent = this.SpuitButtonClick;
            if (spuitButtonClickEvent != null)
                spuitButtonClickEvent(sender, e);
            this.Close();
        }

        /// <summary>
        /// Sets every own number back to 0 and checks the display design box. If setting LineColor
        /// or LineWidth raises the change events, the handlers copy layer numbers into the text and
        /// balloon layer fallbacks. The later TextColor, BalloonColor and BalloonWidth assignments
        /// only touch the own numbers, not those fallbacks. LinePattern has no handler.
        /// </summary>
        private void ResetButton_ButtonClick(object sender, EventArgs e)
        {
            this.LineColor = (short) 0;
            this.LinePattern = (short) 0;
            this.LineWidth = (short) 0;
            this.TextColor = (short) 0;
            this.BalloonColor = (short) 0;
            this.BalloonWidth = (short) 0;
            this.UseDisplayDesign = true;
        }

        /// <summary>
        /// Computes the effective line color and stores it as the text and balloon layer color. For
        /// example, LineColor 0 with LayerColor 5 gives EntityColor 5, while LineColor 3 gives
        /// EntityColor 3 whatever the layer is. It writes LayerColorNo, not the text or balloon
        /// ColorNo.
        /// </summary>
        private void lineColorComboBox_SelectedColorChanged(object sender, EventArgs e)
        {
            if (this.LineColor == (short) 0)
                this.EntityColor = this.LayerColor;
            else
                this.EntityColor = this.LineColor;
        }

        /// <summary>
        /// Same rule for width, and only the balloon picker receives it. For example, LineWidth 0
        /// with LayerWidth 2 gives EntityWidth 2, while LineWidth 4 gives 4.
        /// </summary>
        private void lineWidthComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.LineWidth == (short) 0)
                this.EntityWidth = this.LayerWidth;
            else
                this.EntityWidth = this.LineWidth;
        }

        /// <summary>
        /// The attribute lets corrupted-state exceptions reach this method under .NET Framework.
        /// The try/finally ensures base.Dispose(true) runs even if disposing the components throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    // Returning inside try still runs the finally, and it skips the
                    // base.Dispose(false) call meant for the non-disposing path.
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            // Finalizer path: managed components are not touched, and only the base form releases
            // its resources.
            base.Dispose(false);
        }
    }
}
