/*
 * A WinForms panel that edits display settings for creating base lines: line, text and balloon
 * colors, widths and patterns, plus two checkboxes for draw-view-only and floating display.
 * ValueType selects which group of stored application parameters the panel loads and saves, and
 * switching it saves the old group before loading the new one. The design button opens a non-modal
 * dialog that gets the panel's values, and its Closed handler copies any edits back. A panel
 * linked through InitContextPanel sends its checkbox changes to the linked panel, while an
 * unlinked panel raises ParamChanged instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
    public class ArchiBaseLineCreateDisplayPanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Drop-down style button whose ButtonClick opens the design dialog through ShowDropDown.
        /// </summary>
        private FlatButton designButton;
        private CheckBox floatingCheckBox;
        private CheckBox onlyDrawViewCheckBox;
        private FlatButton settingButton;

        private Container components = null;

        /// <summary>
        /// Linked panel set by InitContextPanel. When it is not null, checkbox changes and the
        /// IsUserChangedFloating flag go to that panel rather than being handled here.
        /// </summary>
        private ArchiBaseLineCreateDisplayPanel contextRibbon;
        /// <summary>
        /// Selects the "DesignPanel.&lt;type&gt;.*" parameter keys used by AcquireParameters and
        /// UpdateParameters.
        /// </summary>
        private DesignPanelValueType valueType;
        /// <summary>
        /// Choice tables passed to the design dialog as they are. They stay null until a caller
        /// assigns them and are never saved as parameters.
        /// </summary>
        private Tools.Colors panelLineColors = null;
        private Tools.Widths panelLineWidths = null;
        private Tools.PatternsEx panelLinePatterns = null;
        private Tools.Colors panelTextColors = null;
        private Tools.Colors panelBalloonColors = null;
        private Tools.Widths panelBalloonWidths = null;
        private Int16 panelLayerColor = 0;
        private Int16 panelLayerWidth = 0;
        private Int16 panelLayerPattern = 0;
        /// <summary>
        /// Current picks. A LineColor or LineWidth of 0 is treated as by-layer in ShowDropDown, and
        /// 0 is also the default when a parameter is missing.
        /// </summary>
        private Int16 panelLineColor = 0;
        private Int16 panelLineWidth = 0;
        private Int16 panelLinePattern = 0;
        private Int16 panelTextColor = 0;
        private Int16 panelBalloonColor = 0;
        private Int16 panelBalloonWidth = 0;
        /// <summary>
        /// False until ValueType is first set, so the first assignment only records the type
        /// without saving or loading parameters.
        /// </summary>
        private Boolean bTypeInitialized = false;

        private Boolean panelUseDisplayDesign = true;

        /// <summary>
        /// Mirrors the dialog's spuit button state so the next dialog opens in the same state.
        /// </summary>
        private Boolean spuitButtonChecked = false;

        private Boolean skipUserChanged = false;
        /// <summary>
        /// While true, both checkbox handlers return at once, so state copied in InitContextPanel
        /// is neither echoed back nor reported through ParamChanged.
        /// </summary>
        private Boolean skipEvent = false;
        private Boolean isUserChangedFloating = false;

        /// <summary>
        /// Raised with the dialog's spuit button as sender after its checked state is stored in
        /// spuitButtonChecked.
        /// </summary>
        public event EventHandler DesignSpuitClicked;

        /// <summary>
        /// Raised with null EventArgs when a checkbox changes on a panel with no linked context
        /// panel.
        /// </summary>
        public event EventHandler ParamChanged;

        public ArchiBaseLineCreateDisplayPanel()
        {
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // The settings button shows only an image, so the tooltip is its only visible label.
            ValleLia.Application.ToolTip.Set(this.settingButton, "Setting", "Open setting of rubber indication.", 2);

            this.Text = "Indication";
        }

        protected override void Dispose(Boolean disposing)
        {
            // On disposal, the components container is released first, and the finally block still
            // disposes the base control if that throws.
            if (true == disposing)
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
                return;
            }
            base.Dispose(false);
        }

        protected void OnDesignSpuitClicked(object sender, EventArgs e)
        {
            EventHandler handler = this.DesignSpuitClicked;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void OnParamChanged(object sender, EventArgs e)
        {
            EventHandler handler = this.ParamChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ArchiBaseLineCreateDisplayPanel));
            this.designButton = new FlatButton();
            this.floatingCheckBox = new CheckBox();
            this.onlyDrawViewCheckBox = new CheckBox();
            this.settingButton = new FlatButton();
            this.SuspendLayout();
            // 
            // designButton
            // 
            resources.ApplyResources(this.designButton, "designButton");
            this.designButton.DropDownButton = true;
            this.designButton.FlatStyle = false;
            this.designButton.Name = "designButton";
            this.designButton.ButtonClick += new System.EventHandler(this.DesignButton_ButtonClick);
            // 
            // floatingCheckBox
            // 
            resources.ApplyResources(this.floatingCheckBox, "floatingCheckBox");
            this.floatingCheckBox.Name = "floatingCheckBox";
            this.floatingCheckBox.UseVisualStyleBackColor = true;
            this.floatingCheckBox.CheckedChanged += new System.EventHandler(this.FloatingCheckBox_CheckedChanged);
            // 
            // onlyDrawViewCheckBox
            // 
            resources.ApplyResources(this.onlyDrawViewCheckBox, "onlyDrawViewCheckBox");
            this.onlyDrawViewCheckBox.Name = "onlyDrawViewCheckBox";
            this.onlyDrawViewCheckBox.UseVisualStyleBackColor = true;
            this.onlyDrawViewCheckBox.CheckedChanged += new System.EventHandler(this.OnlyDrawViewCheckBox_CheckedChanged);
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.ButtonImageKey = "Main.LocalSettings";
            this.settingButton.FlatStyle = false;
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.ShowText = false;
            this.settingButton.Click += new System.EventHandler(this.SettingButton_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.floatingCheckBox);
            this.Controls.Add(this.onlyDrawViewCheckBox);
            this.Controls.Add(this.designButton);
            this.Name = "ArchiBaseLineCreateDisplayPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public DesignPanelValueType ValueType
        {
            get { return this.valueType; }
            // Switching types saves the current values under the old type's keys and then loads
            // the new type's keys. For example, moving from type A to type B writes
            // DesignPanel.A.LineColor and the other A keys, then reads DesignPanel.B.LineColor and
            // the other B keys. The first assignment skips both steps.
            set
            {
                if (true == this.bTypeInitialized)
                {
                    this.UpdateParameters();
                }

                // This must run between the save and the load so each call builds its keys from
                // the right type.
                this.valueType = value;

                if (true == this.bTypeInitialized)
                {
                    this.AcquireParameters();
                }

                this.bTypeInitialized = true;
            }
        }

        public bool SpuitButtonChecked
        {
            get { return this.spuitButtonChecked; }
            set { this.spuitButtonChecked = value; }
        }

        public bool UseDisplayDesign
        {
            get { return this.panelUseDisplayDesign; }
            set { this.panelUseDisplayDesign = value; }
        }

        public bool IsOnlyDrawView
        {
            get
            {
                return this.onlyDrawViewCheckBox.Checked;
            }
            set
            {
                // Setting Checked raises CheckedChanged only when the value actually changes. That
                // handler then either updates the linked panel or raises ParamChanged.
                this.skipUserChanged = true;
                this.onlyDrawViewCheckBox.Checked = value;
                this.skipUserChanged = false;
            }
        }

        public bool IsShowFloating
        {
            get
            {
                return this.floatingCheckBox.Checked;
            }
            set
            {
				this.skipUserChanged = true;
				this.floatingCheckBox.Checked = value;
                this.skipUserChanged = false;
            }
        }

        public bool IsUserChangedFloating
        {
            get
            {
                // A linked panel shares the owner panel's flag, so both read and write the same
                // value.
                if (this.contextRibbon != null)
                {
                    return this.contextRibbon.isUserChangedFloating;
                }
                return this.isUserChangedFloating;
            }
            set
            {
                if (this.contextRibbon != null)
                {
					this.contextRibbon.isUserChangedFloating = value;
                }
                else
                {
                    this.isUserChangedFloating = value;
                }
            }
        }

        /// <summary>
        /// These accessors only change the fields. Values reach storage only through
        /// UpdateParameters and come back only through AcquireParameters.
        /// </summary>
        public Int16 LineColor
        {
            get { return this.panelLineColor; }
            set { this.panelLineColor = value; }
        }
        public Int16 LineWidth
        {
            get { return this.panelLineWidth; }
            set { this.panelLineWidth = value; }
        }
        public Int16 LinePattern
        {
            get { return this.panelLinePattern; }
            set { this.panelLinePattern = value; }
        }
        public Int16 TextColor
        {
            get { return this.panelTextColor; }
            set { this.panelTextColor = value; }
        }
        public Int16 BalloonColor
        {
            get { return this.panelBalloonColor; }
            set { this.panelBalloonColor = value; }
        }
        public Int16 BalloonWidth
        {
            get { return this.panelBalloonWidth; }
            set { this.panelBalloonWidth = value; }
        }
        public Int16 LayerColor
        {
            get { return this.panelLayerColor; }
            set { this.panelLayerColor = value; }
        }
        public Int16 LayerWidth
        {
            get { return this.panelLayerWidth; }
            set { this.panelLayerWidth = value; }
        }
        public Int16 LayerPattern
        {
            get { return this.panelLayerPattern; }
            set { this.panelLayerPattern = value; }
        }
        /// <summary>
        /// Tables are handed to the dialog by reference in ShowDropDown.
        /// </summary>
        public Tools.Colors LineColors
        {
            get { return this.panelLineColors; }
            set { this.panelLineColors = value; }
        }
        public Tools.Widths LineWidths
        {
            get { return this.panelLineWidths; }
            set { this.panelLineWidths = value; }
        }
        public Tools.PatternsEx LinePatterns
        {
            get { return this.panelLinePatterns; }
            set { this.panelLinePatterns = value; }
        }
        public Tools.Colors TextColors
        {
            get { return this.panelTextColors; }
            set { this.panelTextColors = value; }
        }
        public Tools.Colors BalloonColors
        {
            get { return this.panelBalloonColors; }
            set { this.panelBalloonColors = value; }
        }
        public Tools.Widths BalloonWidths
        {
            get { return this.panelBalloonWidths; }
            set { this.panelBalloonWidths = value; }
        }
        /// <summary>
        /// VisibleOnlyDrawView
        /// </summary>
        public Boolean VisibleOnlyDrawView
        {
            get
            {
                return this.onlyDrawViewCheckBox.Visible;
            }
            set
            {
                this.onlyDrawViewCheckBox.Visible = value;
            }
        }

        /// <summary>
        /// VisibleShowFloating
        /// </summary>
        public Boolean VisibleShowFloating
        {
            get
            {
                return this.floatingCheckBox.Visible;
            }
            set
            {
                this.floatingCheckBox.Visible = value;
            }
        }

        /// <summary>
        /// Loads the six style values for the current ValueType, defaulting each to 0 (by-layer for
        /// color and width). UseDisplayDesign and IsShowFloating use fixed keys shared by every
        /// type.
        /// </summary>
        public virtual void AcquireParameters()
        {
			String parameterName;
            parameterName = "DesignPanel." + this.valueType.ToString() + ".LineColor";
            {
                this.LineColor = ValleLia.Application.Parameters.GetInt16(parameterName, (Int16)0);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".LineWidth";
            {
                this.LineWidth = ValleLia.Application.Parameters.GetInt16(parameterName, (Int16)0);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".LinePattern";
            {
                this.LinePattern = ValleLia.Application.Parameters.GetInt16(parameterName, (Int16)0);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".TextColor";
            {
                this.TextColor = ValleLia.Application.Parameters.GetInt16(parameterName, (Int16)0);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".BalloonColor";
            {
                this.BalloonColor = ValleLia.Application.Parameters.GetInt16(parameterName, (Int16)0);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".BalloonWidth";
            {
                this.BalloonWidth = ValleLia.Application.Parameters.GetInt16(parameterName, (Int16)0);
            }

            parameterName = "CmdPanel.Architecture.ArchiBaseLineCreateDisplayPanel.UseDisplayDesign";
            {
                this.UseDisplayDesign = ValleLia.Application.Parameters.GetBoolean(parameterName, true);
            }
            parameterName = "CmdPanel.Architecture.ArchiBaseLineCreateDisplayPanel.IsShowFloating";
            {
                // This goes through the IsShowFloating setter, so a change in the checkbox state
                // can push the value to a linked panel or raise ParamChanged.
                this.IsShowFloating = ValleLia.Application.Parameters.GetBoolean(parameterName, false);
            }
        }

        /// <summary>
        /// Writes the same keys AcquireParameters reads, using the current ValueType. The ValueType
        /// setter calls it before switching types.
        /// </summary>
        public virtual void UpdateParameters()
        {
			String parameterName;
            parameterName = "DesignPanel." + this.valueType.ToString() + ".LineColor";
            {
                ValleLia.Application.Parameters.set_Int16(parameterName, this.LineColor);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".LineWidth";
            {
                ValleLia.Application.Parameters.set_Int16(parameterName, this.LineWidth);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".LinePattern";
            {
                ValleLia.Application.Parameters.set_Int16(parameterName, this.LinePattern);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".TextColor";
            {
                ValleLia.Application.Parameters.set_Int16(parameterName, this.TextColor);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".BalloonColor";
            {
                ValleLia.Application.Parameters.set_Int16(parameterName, this.BalloonColor);
            }
            parameterName = "DesignPanel." + this.valueType.ToString() + ".BalloonWidth";
            {
                ValleLia.Application.Parameters.set_Int16(parameterName, this.BalloonWidth);
            }

            parameterName = "CmdPanel.Architecture.ArchiBaseLineCreateDisplayPanel.UseDisplayDesign";
            {
                ValleLia.Application.Parameters.set_Boolean(parameterName, this.UseDisplayDesign);
            }
            parameterName = "CmdPanel.Architecture.ArchiBaseLineCreateDisplayPanel.IsShowFloating";
            {
                ValleLia.Application.Parameters.set_Boolean(parameterName, this.IsShowFloating);
            }
        }

        /// <summary>
        /// Creates a new dialog on each call, fills it from the panel and shows it without
        /// blocking. The results come back only through DropDown_Closed on this instance.
        /// </summary>
        public void ShowDropDown()
        {
            ArchiBaseLineDesignDialog conf = new ArchiBaseLineDesignDialog();
            Size tmpSize = conf.Size;
            // Places the dialog next to the design button by turning the button's bounds into
            // screen coordinates first.
            Rectangle tmpRect = ValleLia.Forms.ControlPaint.GetDropDownBounds(
                this.RectangleToScreen(this.designButton.Bounds),
                tmpSize
            );
            conf.Bounds = tmpRect;
            
            conf.LineColors = this.LineColors;
            conf.LineWidths = this.LineWidths;
            conf.LinePatterns = this.LinePatterns;
            conf.TextColors = this.TextColors;
            conf.BalloonColors = this.BalloonColors;
            conf.BalloonWidths = this.BalloonWidths;

            // Layer values are passed so the dialog can show what by-layer picks resolve to. They
            // are not read back on close.
            conf.LayerColor = this.LayerColor;
            conf.LayerWidth = this.LayerWidth;
            conf.LayerPattern = this.LayerPattern;

            // Resolves the shown entity color. For example, LineColor 0 with LayerColor 5 gives
            // EntityColor 5, while LineColor 3 gives 3 whatever the layer says.
            if (this.LineColor == 0)
            { // Bylayer
                conf.EntityColor = this.LayerColor;
            }
            else
            {
                conf.EntityColor = this.LineColor;
            }
            // Width follows the same rule: 0 uses the layer width, and any other value is used
            // directly.
            if (this.LineWidth == 0)
            { // Bylayer
                conf.EntityWidth = this.LayerWidth;
            }
            else
            {
                conf.EntityWidth = this.LineWidth;
            }

            // The raw values, including 0, are passed as well, so the dialog can keep the by-layer
            // setting apart from its resolved value.
            conf.LineColor = this.LineColor;
            conf.LineWidth = this.LineWidth;
            conf.LinePattern = this.LinePattern;
            conf.TextColor = this.TextColor;
            conf.BalloonColor = this.BalloonColor;
            conf.BalloonWidth = this.BalloonWidth;
            conf.UseDisplayDesign = this.UseDisplayDesign;

            conf.EnabledLineColor = true;
            conf.EnabledLineWidth = true;
            conf.EnabledLinePattern = true;
            conf.EnabledTextColor = true;
            conf.EnabledBalloonColor = true;
            conf.EnabledBalloonWidth = true;

            conf.SpuitButtonChecked = this.spuitButtonChecked;

            // Subscribed on each new dialog instance, so every dialog reports back to this panel.
            conf.SpuitButtonClick += new EventHandler(SpuitButton_Click);
            conf.Closed += new EventHandler(DropDown_Closed);
            conf.Show(this);
        }

        /// <summary>
        /// Links this panel to another one and copies that panel's checkbox states. skipEvent stops
        /// the copy from triggering the handlers, which would otherwise write the same values
        /// straight back.
        /// </summary>
        public void InitContextPanel(ArchiBaseLineCreateDisplayPanel control)
        {
            this.contextRibbon = control;
            this.skipEvent = true;
            this.IsOnlyDrawView = control.IsOnlyDrawView;
            this.IsShowFloating = control.IsShowFloating;
            this.skipEvent = false;
        }

        private void SettingButton_Click(object sender, EventArgs e)
        {
            ValleLia.Application.ShowOptionSettingsDialog("Building", "grid line");
        }

        private void DesignButton_ButtonClick(object sender, EventArgs e)
        {
            ShowDropDown();
        }

        private void DropDown_Closed(object sender, System.EventArgs e)
        {
            // Any sender that is not the design dialog is ignored.
            ArchiBaseLineDesignDialog menu = sender as ArchiBaseLineDesignDialog;

            if (menu != null)
            {
                // Fields are copied only when at least one differs, and all seven are then taken
                // together. Layer values and spuit state are left as they are.
                if ((this.panelLineColor != menu.LineColor)
                    || (this.panelLineWidth != menu.LineWidth)
                    || (this.panelLinePattern != menu.LinePattern)
                    || (this.panelTextColor != menu.TextColor)
                    || (this.panelBalloonColor != menu.BalloonColor)
                    || (this.panelBalloonWidth != menu.BalloonWidth)
                    || (this.panelUseDisplayDesign != menu.UseDisplayDesign))
                {
                    this.panelLineColor = menu.LineColor;
                    this.panelLineWidth = menu.LineWidth;
                    this.panelLinePattern = menu.LinePattern;
                    this.panelTextColor = menu.TextColor;
                    this.panelBalloonColor = menu.BalloonColor;
                    this.panelBalloonWidth = menu.BalloonWidth;
                    this.panelUseDisplayDesign = menu.UseDisplayDesign;
                }
            }
        }

        private void SpuitButton_Click(object sender, EventArgs e)
        {
            // The checked state is read from the clicked button itself, and the event is forwarded
            // only when the sender is a FlatButton.
            FlatButton senderButton = sender as FlatButton;

            if (senderButton != null)
            {
                this.spuitButtonChecked = senderButton.Checked;

                this.OnDesignSpuitClicked(sender, e);
            }
        }

        /// <summary>
        /// On a linked panel, the new state goes to the linked panel, whose own handler then raises
        /// its ParamChanged. On an unlinked panel, ParamChanged is raised directly.
        /// </summary>
        private void OnlyDrawViewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.skipEvent)
            {
                return;
            }

            if (this.contextRibbon != null)
            {
                this.contextRibbon.IsOnlyDrawView = this.IsOnlyDrawView;
            }
            else
            {
                this.OnParamChanged(this, null);
            }
        }

        /// <summary>
        /// Same routing as the draw-view checkbox. Because AcquireParameters sets IsShowFloating,
        /// loading parameters can also end up here.
        /// </summary>
        private void FloatingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.skipEvent)
            {
                return;
            }

            if (this.contextRibbon != null)
            {
                this.contextRibbon.IsShowFloating = this.IsShowFloating;
            }
            else
            {
                this.OnParamChanged(this, null);
            }
        }
    }
}
