/*
 * A settings panel for grid line marks (balloons). It shows controls for balloon diameter, offset,
 * text format, balloon type names, which sides or ends carry balloons and whether the base point
 * is the line endpoint or the symbol centre, and exposes each of these as a property. The
 * constructor fixes the mode from its key. AcquireParameters then fills the controls from the
 * supplied SettingsProvider and the application-wide Settings and Parameters stores, and
 * UpdateParameters writes the same values back under matching keys. SetEnableControl or
 * SetEnableControlPrintArea choose which of the two stacked balloon buttons is visible and which
 * type names can be edited. Every user edit in a child control is funnelled into ParamChanged, and
 * the dropper click is forwarded as TextFormatSpuitButtonClick.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using GlobalApplication = ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
    // Command hands the checked option IDs on in ValleLia.Tools.StringCollection; the part-wide alias names System's.
    using StringCollection = ValleLia.Tools.StringCollection;

    /// <summary>
    /// FileName: ArchiBaseLineCreateShapePanel.cs
    /// </summary>
    public class ArchiBaseLineCreateShapePanel : UserControl, ICommandChildPanel, IReflectableChildPanel
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ArchiBaseLineCreateShapePanel(string modeKey, SettingsProvider databaseSettings)
        {
            // Builds the child controls and wires their events first, so every later line in the
            // constructor can assume the controls exist.
            InitializeComponent();
            GlobalApplication.DpiHelper.SetupDefaultFont(this);
            this.Text = "A grid line mark";
            this.databaseSettings = databaseSettings;
            // Stacks the four-side button exactly over the two-end button. Only one of them is
            // ever made visible by the SetEnableControl methods, so they share a single slot in
            // the layout.
            archiBaseLineBalloonButton4.Location = archiBaseLineBalloonButton2.Location;
            // Preset diameters offered in the drop-down. Because the box is set to
            // ValueType.ValueString, the value is read back through ValueDouble.
            balloonDiameterComboBox.Items.Add("8");
            balloonDiameterComboBox.Items.Add("10");
            balloonDiameterComboBox.Items.Add("12");
            // Preset offsets from 0 to 20 in steps of 5.
            balloonOffsetComboBox.Items.Add("0");
            balloonOffsetComboBox.Items.Add("5");
            balloonOffsetComboBox.Items.Add("10");
            balloonOffsetComboBox.Items.Add("15");
            balloonOffsetComboBox.Items.Add("20");

            // Any key other than "Entity" or "PrintArea" leaves both mode flags false. That is the
            // third mode, and AcquireParameters and UpdateParameters branch on it.
            if (modeKey == "Entity")
            {
                this.isEntityMode = true;
            }
            else if (modeKey == "PrintArea")
            {
                this.isPrintAreaMode = true;
            }

            {
                // Each tooltip sits in its own block, so the local names toolTipTitle and
                // toolTipBody can be reused without clashing.
                string toolTipBody = "Acquire format, diameter, distance from other elements.";
                string toolTipTitle = "Dropper";
                GlobalApplication.ToolTip.Set(balloonTextFormatSettingButton.FontSpuitButton, toolTipTitle, toolTipBody);
            }

            {
                string toolTipTitle = "Base position";
                string toolTipBody = "choose a base position at whether the endpoint of the line or the center of the symbol.";
                GlobalApplication.ToolTip.Set(this.basePointComboBox, toolTipTitle, toolTipBody);
            }

            {
                string toolTipBody = "Set text interval and direction of symbol";
                string toolTipTitle = "Detailed setting";
                GlobalApplication.ToolTip.Set(balloonTextFormatSettingButton.FontDetailButton, toolTipTitle, toolTipBody);

                // This overload takes a message key instead of a literal title and body, so the
                // drop-down tooltip text comes from the tooltip service's own lookup.
                string messageKey = "TextCreatePanelFormat.dropDownButton";
                GlobalApplication.ToolTip.Set(balloonTextFormatSettingButton.FontDropDownButton, messageKey);
            }

            // GC.KeepAlive keeps this instance reachable until this point. The same call closes
            // most members of the class.
            GC.KeepAlive(this);
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // On the disposing path, the owned components container is released before the base
            // control. The finally block makes sure base.Dispose(true) still runs if that release
            // throws.
            if (disposing)
            {
                try
                {
                    Finalizer();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        private void Finalizer()
        {
            // components stays null unless something assigns a container, so the check avoids
            // disposing a missing container.
            if (components != null)
                components.Dispose();
            GC.KeepAlive(this);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// initializes components.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiBaseLineCreateShapePanel));
            this.balloonTextFormatSettingButton = new ValleLia.Forms.Controls.TextFormatSettingButton();
            this.balloonDiameterComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.balloonOffsetComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.archiBaseLineBalloonButton2 = new ValleLia.Forms.Controls.ArchiBaseLineBalloonButton();
            this.basePointComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.archiBaseLineBalloonButton4 = new ValleLia.Forms.Controls.ArchiBaseLineBalloonButton();
            this.SuspendLayout();
            // 
            // balloonTextFormatSettingButton
            // 
            resources.ApplyResources(this.balloonTextFormatSettingButton, "balloonTextFormatSettingButton");
            this.balloonTextFormatSettingButton.ArchiBalloonATypeName = null;
            this.balloonTextFormatSettingButton.ArchiBalloonTypeName = "Plane";
            this.balloonTextFormatSettingButton.ArchiBalloonXTypeName = "Plane";
            this.balloonTextFormatSettingButton.ArchiBalloonYTypeName = "Plane";
            this.balloonTextFormatSettingButton.EnabledArchiType = true;
            this.balloonTextFormatSettingButton.EnabledArchiXType = true;
            this.balloonTextFormatSettingButton.EnabledArchiYType = true;
            this.balloonTextFormatSettingButton.EnabledBackground = false;
            this.balloonTextFormatSettingButton.EnabledSpuitButton = true;
            this.balloonTextFormatSettingButton.EnabledStandardScale = false;
            this.balloonTextFormatSettingButton.Name = "balloonTextFormatSettingButton";
            this.balloonTextFormatSettingButton.TextFormatSpuitButtonClick += new System.EventHandler(this.BalloonTextFormatSettingButton_TextFormatSpuitButtonClick);
            this.balloonTextFormatSettingButton.TextFormatChanged += new System.EventHandler(this.BalloonTextFormatSettingButton_TextFormatChanged);
            // 
            // balloonDiameterComboBox
            // 
            resources.ApplyResources(this.balloonDiameterComboBox, "balloonDiameterComboBox");
            this.balloonDiameterComboBox.Name = "balloonDiameterComboBox";
            this.balloonDiameterComboBox.ValueType = ValleLia.Forms.Controls.ValueType.ValueString;
            this.balloonDiameterComboBox.TextChanged += new System.EventHandler(this.BalloonDiameterComboBox_TextChanged);
            // 
            // balloonOffsetComboBox
            // 
            resources.ApplyResources(this.balloonOffsetComboBox, "balloonOffsetComboBox");
            this.balloonOffsetComboBox.Name = "balloonOffsetComboBox";
            this.balloonOffsetComboBox.ValueType = ValleLia.Forms.Controls.ValueType.ValueString;
            this.balloonOffsetComboBox.TextChanged += new System.EventHandler(this.BalloonOffsetComboBox_TextChanged);
            // 
            // archiBaseLineBalloonButton2
            // 
            resources.ApplyResources(this.archiBaseLineBalloonButton2, "archiBaseLineBalloonButton2");
            this.archiBaseLineBalloonButton2.Name = "archiBaseLineBalloonButton2";
            this.archiBaseLineBalloonButton2.TwoBalloonMode = true;
            this.archiBaseLineBalloonButton2.CheckedChanged += new System.EventHandler(this.ArchiBaseLineBalloonButton_CheckedChanged);
            // 
            // basePointComboBox
            // 
            resources.ApplyResources(this.basePointComboBox, "basePointComboBox");
            this.basePointComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ReadOnly | ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ImageCombo;
            this.basePointComboBox.FlatStyle = false;
            this.basePointComboBox.HideSelectedText = true;
            this.basePointComboBox.ItemImageKeyArray = new string[] {
        "ArchiBalloonSelectLine",
        "ArchiBalloonSelectCenter"};
            this.basePointComboBox.ItemWidth = 75;
            this.basePointComboBox.LargeImage = true;
            this.basePointComboBox.Name = "basePointComboBox";
            this.basePointComboBox.Selected = 0;
            this.basePointComboBox.ShowImage = true;
            this.basePointComboBox.SelectedChanged += new System.EventHandler(this.BasePointComboBox_SelectedChanged);
            // 
            // archiBaseLineBalloonButton4
            // 
            resources.ApplyResources(this.archiBaseLineBalloonButton4, "archiBaseLineBalloonButton4");
            this.archiBaseLineBalloonButton4.LeftChecked = true;
            this.archiBaseLineBalloonButton4.Name = "archiBaseLineBalloonButton4";
            this.archiBaseLineBalloonButton4.TopChecked = true;
            this.archiBaseLineBalloonButton4.CheckedChanged += new System.EventHandler(this.ArchiBaseLineBalloonButton_CheckedChanged);
            // 
            // ArchiBaseLineCreateShapePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.basePointComboBox);
            this.Controls.Add(this.archiBaseLineBalloonButton2);
            this.Controls.Add(this.balloonOffsetComboBox);
            this.Controls.Add(this.balloonDiameterComboBox);
            this.Controls.Add(this.balloonTextFormatSettingButton);
            this.Controls.Add(this.archiBaseLineBalloonButton4);
            this.Name = "ArchiBaseLineCreateShapePanel";
            this.ResumeLayout(false);

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the balloon TextFormat.
        /// </summary>
        public TextFormatSetting BalloonTextFormat
        {
            get
            {
                // The format object comes straight from the format button. Whether it is a copy or
                // a shared instance depends on that control.
                TextFormatSetting result = this.balloonTextFormatSettingButton.TextFormat;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.TextFormat = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets the diameter of balloons.
        /// </summary>
        public double BalloonDiameter
        {
            get
            {
                // Reads the diameter box's numeric value. BalloonDiameterComboBox_TextChanged
                // keeps this value from going below zero.
                double result = this.balloonDiameterComboBox.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonDiameterComboBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets the offset of balloons.
        /// </summary>
        public double BalloonOffset
        {
            get
            {
                // The combined offset reports only the start point offset, even though setting it
                // writes both ends.
                return this.BalloonOffset1;
            }
            set
            {
                // Writing both ends keeps balloonOffset2 equal to the box value. The progChanged
                // guard in BalloonOffset1 stops the text-changed handler from doing the same copy
                // a second time.
                this.BalloonOffset1 = value;
                this.BalloonOffset2 = value;
            }
        }
        /// <summary>
        /// Gets/Sets the start point offset of balloons.
        /// </summary>
        public double BalloonOffset1
        {
            get
            {
                double result = this.balloonOffsetComboBox.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Raising progChanged around the write marks it as a program change.
                // BalloonOffsetComboBox_TextChanged then skips copying into BalloonOffset2, so a
                // caller can give the two ends different offsets by setting BalloonOffset1 and
                // then BalloonOffset2.
                this.progChanged = true;
                this.balloonOffsetComboBox.ValueDouble = value;
                this.progChanged = false;
            }
        }
        /// <summary>
        /// Gets/Sets the end point offset of balloons.
        /// </summary>
        public double BalloonOffset2
        {
            get
            {
                // The end offset lives only in a field and has no control of its own. It follows
                // the box whenever the user edits it.
                return this.balloonOffset2;
            }
            set
            {
                this.balloonOffset2 = value;
            }
        }

        /// <summary>
        /// Gets/Sets the abbreviated typeName of the X-direction balloon.
        /// </summary>
        public string BalloonXTypeName
        {
            get
            {
                string result = this.balloonTextFormatSettingButton.ArchiBalloonXTypeName;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.ArchiBalloonXTypeName = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets the abbreviated typeName of the Y-direction balloon.
        /// </summary>
        public string BalloonYTypeName
        {
            get
            {
                string result = this.balloonTextFormatSettingButton.ArchiBalloonYTypeName;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.ArchiBalloonYTypeName = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets the abbreviated typeName of the A-direction balloon.
        /// </summary>
        public string BalloonATypeName
        {
            get
            {
                string result = this.balloonTextFormatSettingButton.ArchiBalloonATypeName;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.ArchiBalloonATypeName = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets/Sets the abbreviated typeName of the balloon.
        /// </summary>
        public string BalloonTypeName
        {
            get
            {
                string result = this.balloonTextFormatSettingButton.ArchiBalloonTypeName;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.ArchiBalloonTypeName = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets/Sets whether generate the balloon on the top.
        /// </summary>
        public bool ShowTopBalloon
        {
            get
            {
                // The four side flags (top, bottom, left, right) map one to one onto the checks of
                // the four-side button.
                bool result = this.archiBaseLineBalloonButton4.TopChecked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.archiBaseLineBalloonButton4.TopChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets whether generate the balloon on the bottom.
        /// </summary>
        public bool ShowBottomBalloon
        {
            get
            {
                bool result = this.archiBaseLineBalloonButton4.BottomChecked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.archiBaseLineBalloonButton4.BottomChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets whether generate the balloon on the left.
        /// </summary>
        public bool ShowLeftBalloon
        {
            get
            {
                bool result = this.archiBaseLineBalloonButton4.LeftChecked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.archiBaseLineBalloonButton4.LeftChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets whether generate the balloon on the right.
        /// </summary>
        public bool ShowRightBalloon
        {
            get
            {
                bool result = this.archiBaseLineBalloonButton4.RightChecked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.archiBaseLineBalloonButton4.RightChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets/Sets whether generate the balloon on the start point.
        /// </summary>
        public bool ShowStartBalloon
        {
            get
            {
                // The start and end flags map onto the left and right checks of the two-balloon
                // button.
                bool result = this.archiBaseLineBalloonButton2.LeftChecked;
                GC.KeepAlive(this);
                return result;

            }
            set
            {
                this.archiBaseLineBalloonButton2.LeftChecked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets/Sets whether generate the balloon on the end point.
        /// </summary>
        public bool ShowEndBalloon
        {
            get
            {
                bool result = this.archiBaseLineBalloonButton2.RightChecked;
                GC.KeepAlive(this);
                return result;

            }
            set
            {
                this.archiBaseLineBalloonButton2.RightChecked = value;
                GC.KeepAlive(this);
            }
        }



        /// <summary>
        /// Gets/Sets whether generate the balloon on the center of the base line.
        /// </summary>
        public bool IsBaseBalloonCenter
        {
            get
            {
                // Index 1 of the base point box is the "ArchiBalloonSelectCenter" image item and
                // index 0 is "ArchiBalloonSelectLine". Any index other than 1 therefore reads as
                // false.
                bool result = this.basePointComboBox.Selected == 1;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (value)
                {
                    // true selects the centre item (index 1), and false selects the line endpoint
                    // item (index 0).
                    this.basePointComboBox.Selected = 1;
                }
                else
                {
                    this.basePointComboBox.Selected = 0;
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets/Sets the state of spuit button.
        /// </summary>
        public bool TextFormatSpuitButtonChecked
        {
            get
            {
                bool result = this.balloonTextFormatSettingButton.TextFormatSpuitButtonChecked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.TextFormatSpuitButtonChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Occurs when the spuit button is clicked.
        /// </summary>
        public event EventHandler TextFormatSpuitButtonClick;

        /// <summary>
        /// Raises the TextFormatSpuitButtonClick event.
        /// </summary>
        protected void raise_TextFormatSpuitButtonClick(object value0, EventArgs value1)
        {
            // The delegate is copied into a local before the null check, so a handler removed
            // between the check and the call does not cause a null invocation.
            EventHandler handler = this.TextFormatSpuitButtonClick;
            if (handler != null)
                handler(value0, value1);
        }

        /// <summary>
        /// Occurs on user modification.
        /// </summary>
        public event EventHandler ParamChanged;

        /// <summary>
        /// Raises the Param changed event .
        /// </summary>
        protected void raise_ParamChanged(object value0, EventArgs value1)
        {
            // The same copy-then-invoke pattern is used here. Every internal handler calls this
            // with the panel as sender and null as the event arguments.
            EventHandler handler = this.ParamChanged;
            if (handler != null)
                handler(value0, value1);
        }

        #endregion

        #region ICommandChildPanel Members

        /// <summary>
        /// Acquires parameters.
        /// </summary>
        private void AcquireParameters(bool reflectDocSetting)
        {
            // Acquires balloonParam settings.
            {

                // Diameter and offset use the ArchiBaseLineCreate prefix. The type names and side
                // flags use the panel's own prefix in paramKey.
                const string paramKeyguidelineParam = "CmdPanel.Architecture.ArchiBaseLineCreate.";
                const string paramKey = "CmdPanel.Architecture.ArchiBaseLineCreateShapePanel.";
                // A value stored in the supplied settings always wins. The application settings
                // are consulted only on a normal acquire, so a reflect call (reflectDocSetting
                // true) leaves the control unchanged when the key is absent.
                if (this.databaseSettings.ContainsKey(paramKeyguidelineParam + "BalloonDiameter"))
                {
                    this.BalloonDiameter = (this.databaseSettings.GetDouble(paramKeyguidelineParam + "BalloonDiameter", 10));
                }

                else if (!reflectDocSetting)
                {
                    string settingsKey = "BalloonDiameter";
                    // 10 is the fallback diameter when the application settings have no
                    // "CmdPanel.Architecture.ArchiBaseLineCreate.BalloonDiameter".
                    this.BalloonDiameter = (GlobalApplication.Settings.GetDouble(paramKeyguidelineParam + settingsKey, 10));
                }
                if (this.databaseSettings.ContainsKey(paramKeyguidelineParam + "BalloonOffset"))
                {
                    // Going through BalloonOffset sets both the start and end offsets to the
                    // stored value, because only one offset is saved.
                    this.BalloonOffset = (this.databaseSettings.GetDouble(paramKeyguidelineParam + "BalloonOffset", 0));
                }

                else if (!reflectDocSetting)
                {
                    string settingsKey = "BalloonOffset";
                    this.BalloonOffset = (GlobalApplication.Settings.GetDouble(paramKeyguidelineParam + settingsKey, 0));
                }
                
                {
                    // The text format is loaded on reflect calls as well as normal ones, because
                    // it is outside the reflectDocSetting check.
                    string settingsKey = "ArchiBaseLineBalloon";
                    var format = new TextFormatSetting();
                    // Load returning false means the supplied settings hold no saved format. The
                    // code then falls back to a named default set in the application settings.
                    if (!format.Load("Cmd.TextCreatePanelFormat." + settingsKey + ".", this.databaseSettings))
                    {
                        string defaultKeyStringKey = "Default.TextFormatSettings.StringKey." + settingsKey;
                        // The string key picks which default format set to use. With the fallback
                        // "0", the prefix becomes "Default.TextFormatSettings.0.".
                        string keyString = GlobalApplication.Settings
                            .GetString(defaultKeyStringKey, "0");

                        // The result of this second Load is not checked. If it finds nothing, the
                        // format keeps whatever a fresh TextFormatSetting holds.
                        format.Load("Default.TextFormatSettings." + keyString + ".", GlobalApplication.Settings);
                    }
                    // The assignment goes through the format button's setter, which may raise its
                    // TextFormatChanged handler and thus ParamChanged.
                    this.BalloonTextFormat = format;
                }



                // Type names, side flags and base point come from the application-wide Parameters
                // store. ReflectParameters (reflectDocSetting true) never refreshes them.
                if (!reflectDocSetting)
                {
                    // These keys have a valvavan after paramKey, which already ends in a valvavan, so they
                    // contain "..". The side flags below do not. UpdateParameters writes the same
                    // spellings, so both must be changed together.
                    this.BalloonXTypeName =
                        GlobalApplication.Parameters.GetString(paramKey + ".ArchiBalloonXTypeName", "Plane");
                    this.BalloonYTypeName =
                        GlobalApplication.Parameters.GetString(paramKey + ".ArchiBalloonYTypeName", "Plane");
                    this.BalloonATypeName =
                        GlobalApplication.Parameters.GetString(paramKey + ".ArchiBalloonATypeName", "Plane");
                    this.BalloonTypeName =
                        GlobalApplication.Parameters.GetString(paramKey + ".ArchiBalloonTypeName", "Plane");
                    // When this is the physical mode, acquires showing state of balloons on four sides.
                    if (this.isEntityMode || this.isPrintAreaMode)
                    {
                        // For keys the text is joined directly, for example
                        // "CmdPanel.Architecture.ArchiBaseLineCreateShapePanel.ShowTopBalloon".
                        // The defaults are top and left on, bottom and right off.
                        this.ShowTopBalloon = GlobalApplication.Parameters.GetBoolean(paramKey + "ShowTopBalloon", true);
                        this.ShowBottomBalloon = GlobalApplication.Parameters.GetBoolean(paramKey + "ShowBottomBalloon", false);
                        this.ShowLeftBalloon = GlobalApplication.Parameters.GetBoolean(paramKey + "ShowLeftBalloon", true);
                        this.ShowRightBalloon = GlobalApplication.Parameters.GetBoolean(paramKey + "ShowRightBalloon", false);
                    }
                    else
                    {
                        // Outside entity and print-area mode, the four-side flags are not read
                        // from storage. They are reset to the same top-and-left defaults every
                        // time.
                        this.ShowTopBalloon = true;
                        this.ShowBottomBalloon = false;
                        this.ShowLeftBalloon = true;
                        this.ShowRightBalloon = false;
                    }
                    // When this is the virtual mode, acquires showing state of balloons on the start point and the end point.
                    if (!this.isEntityMode || this.isPrintAreaMode)
                    {
                        // By default only the start point gets a balloon.
                        this.ShowStartBalloon = GlobalApplication.Parameters.GetBoolean(paramKey + "ShowStartBalloon", true);
                        this.ShowEndBalloon = GlobalApplication.Parameters.GetBoolean(paramKey + "ShowEndBalloon", false);

                        // By default the base point is the line endpoint (index 0).
                        this.IsBaseBalloonCenter = GlobalApplication.Parameters.GetBoolean(paramKey + "IsBaseBalloonCenter", false);
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Acquires parameters.
        /// </summary>
        public virtual void AcquireParameters()
        {
            // A normal acquire takes every value, using the application settings as the fallback
            // for diameter and offset.
            this.AcquireParameters(false);
        }

        /// <summary>
        /// Updates parameters.
        /// </summary>
        public virtual void UpdateParameters()
        {
            const string paramKeyguidelineParam = "CmdPanel.Architecture.ArchiBaseLineCreate.";
            // These prefixes must match the ones in AcquireParameters character for character, or
            // saved values will not be found on the next acquire.
            const string paramKey = "CmdPanel.Architecture.ArchiBaseLineCreateShapePanel.";
            // Updates balloonsParam settings.

            this.databaseSettings.set_Double(paramKeyguidelineParam + "BalloonDiameter", this.BalloonDiameter);
            // Only BalloonOffset (the start offset) is stored. On the next acquire, both ends are
            // set back to this one value.
            this.databaseSettings.set_Double(paramKeyguidelineParam + "BalloonOffset", this.BalloonOffset);
            {
                string settingsKey = "ArchiBaseLineBalloon";
                // The format is always saved to the supplied settings under the same prefix that
                // AcquireParameters loads first, so after a save the default-set fallback is no
                // longer used.
                this.BalloonTextFormat.Save("Cmd.TextCreatePanelFormat." + settingsKey + ".", this.databaseSettings);
            }

            // All four type names are written whatever the mode, even those the SetEnableControl
            // methods have disabled.
            GlobalApplication.Parameters.set_String(paramKey + ".ArchiBalloonXTypeName", this.BalloonXTypeName);
            GlobalApplication.Parameters.set_String(paramKey + ".ArchiBalloonYTypeName", this.BalloonYTypeName);
            GlobalApplication.Parameters.set_String(paramKey + ".ArchiBalloonATypeName", this.BalloonATypeName);
            GlobalApplication.Parameters.set_String(paramKey + ".ArchiBalloonTypeName", this.BalloonTypeName);

            // The mode checks here are the same as in AcquireParameters, so each flag is written
            // only in a mode where it is also read back.
            if (this.isEntityMode || this.isPrintAreaMode)
            {
                GlobalApplication.Parameters.set_Boolean(paramKey + "ShowTopBalloon", this.ShowTopBalloon);
                GlobalApplication.Parameters.set_Boolean(paramKey + "ShowBottomBalloon", this.ShowBottomBalloon);
                GlobalApplication.Parameters.set_Boolean(paramKey + "ShowLeftBalloon", this.ShowLeftBalloon);
                GlobalApplication.Parameters.set_Boolean(paramKey + "ShowRightBalloon", this.ShowRightBalloon);
            }
            // Print-area mode passes both checks and so stores both the four-side and the two-end
            // flags.
            if (!this.isEntityMode || this.isPrintAreaMode)
            {
                GlobalApplication.Parameters.set_Boolean(paramKey + "ShowStartBalloon", this.ShowStartBalloon);
                GlobalApplication.Parameters.set_Boolean(paramKey + "ShowEndBalloon", this.ShowEndBalloon);

                GlobalApplication.Parameters.set_Boolean(paramKey + "IsBaseBalloonCenter", this.IsBaseBalloonCenter);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reflects parameters.
        /// </summary>
        public virtual void ReflectParameters(StringCollection checkedIDs)
        {
            // The panel refreshes only when this option ID is among the checked ones. Any other
            // set of IDs leaves it untouched.
            if (checkedIDs.Contains("Commands.General.OptionDefaultTextSizePanel"))
            {
                // The reflect variant refreshes the diameter and offset only if the supplied
                // settings hold them. It always reloads the text format.
                this.AcquireParameters(true);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set control enable.
        /// </summary>
        public void SetEnableControl(bool isAddition, bool isArcType)
        {
            // Entity mode, or the addition case, shows the four-side button. Otherwise the two-end
            // button and the base point box are shown. The constructor placed both buttons at the
            // same location.
            if (this.isEntityMode || isAddition)
            {
                this.archiBaseLineBalloonButton4.Visible = true;
                this.archiBaseLineBalloonButton2.Visible = false;
                this.basePointComboBox.Visible = false;
            }
            else
            {
                this.archiBaseLineBalloonButton2.Visible = true;
                this.archiBaseLineBalloonButton4.Visible = false;
                this.basePointComboBox.Visible = true;
            }

            // The cases are checked in order. isAddition wins over isArcType, so isAddition with
            // isArcType enables only the general type name. Exactly one kind of type name ends up
            // enabled: general, A, or X and Y together.
            if (isAddition)
            {
                this.balloonTextFormatSettingButton.EnabledArchiType = true;
                this.balloonTextFormatSettingButton.EnabledArchiXType = false;
                this.balloonTextFormatSettingButton.EnabledArchiYType = false;
                this.balloonTextFormatSettingButton.EnabledArchiAType = false;
            }
            else if (isArcType)
            {
                this.balloonTextFormatSettingButton.EnabledArchiAType = true;
                this.balloonTextFormatSettingButton.EnabledArchiXType = false;
                this.balloonTextFormatSettingButton.EnabledArchiYType = false;
                this.balloonTextFormatSettingButton.EnabledArchiType = false;
            }
            else
            {
                this.balloonTextFormatSettingButton.EnabledArchiXType = true;
                this.balloonTextFormatSettingButton.EnabledArchiYType = true;
                this.balloonTextFormatSettingButton.EnabledArchiAType = false;
                this.balloonTextFormatSettingButton.EnabledArchiType = false;

            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Set control enable.
        /// </summary>
        public void SetEnableControlPrintArea(bool isFourSide, bool isExternal)
        {
            // The four-side layout enables the X, Y and A type names together. The two-end layout
            // enables only the general type name.
            if (isFourSide)
            {
                this.archiBaseLineBalloonButton4.Visible = true;
                this.archiBaseLineBalloonButton2.Visible = false;
                this.basePointComboBox.Visible = false;

                this.balloonTextFormatSettingButton.EnabledArchiXType = true;
                this.balloonTextFormatSettingButton.EnabledArchiYType = true;
                this.balloonTextFormatSettingButton.EnabledArchiAType = true;
                this.balloonTextFormatSettingButton.EnabledArchiType = false;
            }
            else
            {
                this.archiBaseLineBalloonButton2.Visible = true;
                this.archiBaseLineBalloonButton4.Visible = false;
                this.basePointComboBox.Visible = true;

                this.balloonTextFormatSettingButton.EnabledArchiType = true;
                this.balloonTextFormatSettingButton.EnabledArchiXType = false;
                this.balloonTextFormatSettingButton.EnabledArchiYType = false;
                this.balloonTextFormatSettingButton.EnabledArchiAType = false;
            }
            // External mode locks the diameter, offset and format controls but leaves the balloon
            // buttons and base point box usable.
            this.balloonDiameterComboBox.Enabled = !isExternal;
            this.balloonOffsetComboBox.Enabled = !isExternal;
            this.balloonTextFormatSettingButton.Enabled = !isExternal;
            GC.KeepAlive(this);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Processes to be done when the TextFormatSpuitButton is clicked.
        /// </summary>
        private void BalloonTextFormatSettingButton_TextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            // The event is re-raised with the panel as sender, so subscribers see this panel and
            // not the inner format button.
            this.raise_TextFormatSpuitButtonClick(this, null);
        }


        /// <summary>
        /// Processes to be done when the BasePointComboBox selected value changes.
        /// </summary>
        private void BasePointComboBox_SelectedChanged(object sender, EventArgs e)
        {
            this.raise_ParamChanged(this, null);
        }


        /// <summary>
        /// Processes to be done when the BalloonTextFormat value changes.
        /// </summary>
        private void BalloonTextFormatSettingButton_TextFormatChanged(object sender, EventArgs e)
        {
            this.raise_ParamChanged(this, null);
        }

        /// <summary>
        /// Processes to be done when the BalloonDiameter value changes.
        /// </summary>
        private void BalloonDiameterComboBox_TextChanged(object sender, EventArgs e)
        {
            // A negative diameter is clamped to 0. If writing the value changes the box text, this
            // handler runs again with 0, so ParamChanged may fire twice for one edit.
            if (this.BalloonDiameter < 0) this.BalloonDiameter = 0;
            this.raise_ParamChanged(this, null);
        }

        /// <summary>
        /// Processes to be done when the BalloonOffset value changes.
        /// </summary>
        private void BalloonOffsetComboBox_TextChanged(object sender, EventArgs e)
        {
            // A negative offset is set back to 0 through BalloonOffset1. That setter raises
            // progChanged, so any nested run of this handler skips the copy below.
            if (this.BalloonOffset1 < 0) this.BalloonOffset1 = 0;
            // Only a user edit copies the start offset into the end offset. For example, typing 10
            // sets both ends to 10, while BalloonOffset1 = 10 from code leaves BalloonOffset2 as
            // it was.
            if (!this.progChanged)
            {
                this.BalloonOffset2 = this.BalloonOffset1;
            }
            this.raise_ParamChanged(this, null);
        }


        /// <summary>
        /// Processes to be done when the Balloon checked value changes.
        /// </summary>
        private void ArchiBaseLineBalloonButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both balloon buttons share this handler, so a check change on either raises
            // ParamChanged.
            this.raise_ParamChanged(this, null);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// The format button holds the text format and all four balloon type names. It also owns
        /// the dropper, detail and drop-down buttons used for the tooltips.
        /// </summary>
        private ValleLia.Forms.Controls.TextFormatSettingButton balloonTextFormatSettingButton;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline balloonDiameterComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline balloonOffsetComboBox;
        /// <summary>
        /// The two-balloon button holds the start and end flags. The "4" button holds the four side
        /// flags. Only one of them is visible at a time.
        /// </summary>
        private ValleLia.Forms.Controls.ArchiBaseLineBalloonButton archiBaseLineBalloonButton2;
        private ValleLia.Forms.Controls.FlatComboBox basePointComboBox;
        private ValleLia.Forms.Controls.ArchiBaseLineBalloonButton archiBaseLineBalloonButton4;

        /// <summary>
        /// Stays null unless something assigns a container. Finalizer disposes it only when it is
        /// non-null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Per-instance store passed in by the constructor. It holds the diameter, offset and text
        /// format, while type names and side flags go to the application-wide Parameters.
        /// </summary>
        private ValleLia.Tools.SettingsProvider databaseSettings;

        /// <summary>
        /// End point offset with no control of its own. It is never saved, so after an acquire it
        /// always equals the start offset.
        /// </summary>
        private Double balloonOffset2;
        /// <summary>
        /// Both mode flags are set only in the constructor. They are both true in no mode and both
        /// false in the third mode.
        /// </summary>
        private bool isEntityMode;
        private bool isPrintAreaMode;
        /// <summary>
        /// True only while BalloonOffset1 writes the offset box. It tells the text-changed handler
        /// that the change came from code.
        /// </summary>
        private bool progChanged;

        #endregion
    }
}
