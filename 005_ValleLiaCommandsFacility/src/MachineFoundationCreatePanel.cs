/*
 * A WinForms panel that collects the settings for drawing a machine foundation: a drawing method
 * picked from a four-item image combo box, height, width, thickness, an offset from a floor, a
 * floor picked from a floor list, and an alignment picked through a drop-down. Its typed
 * properties read and write the child value boxes directly, so the panel keeps no copies of the
 * numbers. AcquireParameters fills the floor list and then restores the method and alignment from
 * static fields shared by every instance, and the numbers from Parameters. UpdateParameters writes
 * them back. A method change enables height, width and alignment only for the second item, then
 * raises RadioChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using ValleLia.Drawing.Text;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    public class MachineFoundationCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
    {
        private FlatButton buttonPosition;
        private FlatComboBox radioTypeComboBox;
        private ValueBox textBoxIntervalFromBottom;
        private ValueBox textBoxWidth;
        private ValueBox textBoxThickness;
        private ValueBox textBoxHeight;
        private FlatComboBox flatComboBoxFL;
        private System.ComponentModel.Container components = null;

        public MachineFoundationCreatePanel()
        {
            // The flag turns true only after every setup step has run. If InitializeComponent or
            // the font setup throws, the finally block disposes the half-built control and the
            // exception still propagates.
            bool disposeObject = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "作図方法";
                // InitializeComponent sets Selected to 0 before it subscribes this handler, so the
                // handler is called here to bring the enabled states in line with the first
                // method. Nothing outside holds the panel yet, so RadioChanged has no subscribers
                // at this point.
                this.RadioTypeComboBox_SelectedChanged(null, null);
                disposeObject = true;
            }
            finally
            {
                if (disposeObject == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Static, so the last alignment and method survive between panels for the whole process.
        /// UpdateParameters saves them and AcquireParameters restores them, starting from Center
        /// and the first method.
        /// </summary>
        private static Alignment positionBak = Alignment.Center;
        private static int radioTypeBackup = 0;


        #region Component Designer generated code
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The try/finally lets the base control dispose even if disposing the component container
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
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
        /// Builds the child controls and applies resource-driven layout and text. The method combo
        /// gets four image keys, indexed 0 to 3, which RadioType and the enabling switches use. The
        /// thickness box gets four preset entries, and the floor combo starts empty until
        /// SetFloorComboBox fills it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineFoundationCreatePanel));
            this.buttonPosition = new ValleLia.Forms.Controls.FlatButton();
            this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWidth = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxThickness = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.SuspendLayout();
            // 
            // buttonPosition
            // 
            resources.ApplyResources(this.buttonPosition, "buttonPosition");
            this.buttonPosition.DropDownButton = true;
            this.buttonPosition.FlatStyle = false;
            this.buttonPosition.Name = "buttonPosition";
            this.buttonPosition.ShowImage = true;
            this.buttonPosition.ButtonClick += new System.EventHandler(this.ButtonPosition_Click);
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
            "RectangleTwoPoints",
            "CubeCenter",
            "RectangleFourPoints",
            "PolyfaceFreePoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // textBoxIntervalFromBottom
            // 
            resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
            this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
            this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxWidth
            // 
            resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxThickness
            // 
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.Items.Add(resources.GetString("textBoxThickness.Items"));
            this.textBoxThickness.Items.Add(resources.GetString("textBoxThickness.Items1"));
            this.textBoxThickness.Items.Add(resources.GetString("textBoxThickness.Items2"));
            this.textBoxThickness.Items.Add(resources.GetString("textBoxThickness.Items3"));
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxHeight
            // 
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // flatComboBoxFL
            // 
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonPosition);
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.textBoxIntervalFromBottom);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.textBoxHeight);
            this.Controls.Add(this.flatComboBoxFL);
            this.Name = "MachineFoundationCreatePanel";
            this.ResumeLayout(false);
        }
        #endregion

        private EventHandler radioChangedHandler;

        public event EventHandler RadioChanged
        {
            // Synchronized locks on the instance, so a concurrent add and remove cannot overwrite
            // each other's delegate combination.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.radioChangedHandler = (System.EventHandler)System.Delegate.Combine(this.radioChangedHandler, value); GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.radioChangedHandler = (System.EventHandler)System.Delegate.Remove(this.radioChangedHandler, value); GC.KeepAlive(this);
            }
        }

        protected void raise_RadioChanged(object value0, System.EventArgs value1)
        {
            // Copying to a local means a remove between the null check and the call cannot leave a
            // null delegate to invoke.
            EventHandler handler = this.radioChangedHandler;

            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        /// <summary>
        /// The getter returns the stored value, not one derived from the icon, so values that share
        /// an icon still round-trip unchanged.
        /// </summary>
        public Alignment Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
                switch (value)
                {
                    case Alignment.LeftBottom:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVLeftBottom";
                        break;
                    case Alignment.Bottom:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVBottom";
                        break;
                    case Alignment.RightBottom:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVRightBottom";
                        break;
                    case Alignment.Left:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVLeft";
                        break;
                    case Alignment.Center:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVCenter";
                        break;
                    case Alignment.Right:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVRight";
                        break;
                    // LeftTop shares the default branch, so any Alignment value not listed also
                    // shows the LeftTop icon.
                    case Alignment.LeftTop:
                    default:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVLeftTop";
                        break;
                    case Alignment.Top:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVTop";
                        break;
                    case Alignment.RightTop:
                        this.buttonPosition.ButtonImageKey = "SteelAlignVRightTop";
                        break;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Declared as double with the same name, this hides the inherited pixel Height, and code
        /// holding the panel as a Control still gets the pixel size. The same applies to Width
        /// below.
        /// </summary>
        public double Height
        {
            get
            {
                double rv = this.textBoxHeight.ValueDouble;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                this.textBoxHeight.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double Width
        {
            get
            {
                double rv = this.textBoxWidth.ValueDouble;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                this.textBoxWidth.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The thickness box is a combo-style value box with preset entries, but the value is read
        /// and written as a double.
        /// </summary>
        public double Thickness
        {
            get
            {
                double rv = this.textBoxThickness.ValueDouble;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                this.textBoxThickness.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary> ベースラインの高さ</summary>
        public double IntervalFromBottom
        {
            get
            {
                double rv = this.textBoxIntervalFromBottom.ValueDouble;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                this.textBoxIntervalFromBottom.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// A 0 to 3 index into the method combo. AcquireParameters sets it from the static backup.
        /// </summary>
        public int RadioType
        {
            get
            {
                int rv = this.radioTypeComboBox.Selected;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                this.radioTypeComboBox.Selected = value;
                GC.KeepAlive(this);
            }
        }

        public int SelectedFloor
        {
            get
            {
                int rv = this.flatComboBoxFL.Selected;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                // An index at or past the item count falls back to the first item. For example,
                // with three floors a value of 5 selects 0, and with an empty list any
                // non-negative value also sets 0. Negative values pass through unchanged.
                if (this.flatComboBoxFL.Items.Count <= value)
                {
                    this.flatComboBoxFL.Selected = 0;
                }
                else
                {
                    this.flatComboBoxFL.Selected = value;
                }
                GC.KeepAlive(this);
            }
        }

        public string SelectedFloorName
        {
            get
            {
                // Returns null when nothing valid is selected, which GetFloorHeightText then joins
                // as an empty string.
                if (this.SelectedFloor >= 0 &&
                    this.flatComboBoxFL.Items.Count > this.SelectedFloor)
                {
                    string rv = this.flatComboBoxFL.Items[this.SelectedFloor];
                    GC.KeepAlive(this);
                    return rv;
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                this.flatComboBoxFL.SelectedText = value;

                // A negative selection means the text matched no item. The panel then tries the
                // floor setting's current floor name, or the first item when no setting is
                // attached.
                if (this.flatComboBoxFL.Selected < 0)
                {
                    FloorHeightSetting floorHeightSetting = this.FloorHeightSetting;

                    if (floorHeightSetting != null)
                    {
                        this.flatComboBoxFL.SelectedText = floorHeightSetting.CurrentFloorName;
                    }
                    else
                    {
                        if (this.flatComboBoxFL.Items.Count > 0)
                        {
                            this.flatComboBoxFL.Selected = 0;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copies the alignment chosen in the drop-down back through Position, which also updates
        /// the button icon, then drops the reference so the next click builds a new drop-down.
        /// </summary>
        protected void OnPositionDropDownClosed(object sender, EventArgs e)
        {
            TextCreatePanelAlignmentDropDown dd = this.positionDropDown;

            if (dd != null)
            {
                this.Position = dd.BaseAlignment;
            }
            this.positionDropDown = null;
        }

        Alignment position;
        TextCreatePanelAlignmentDropDown positionDropDown;

        /// <summary>
        /// Set by the owner. FloorHeightSetting must be assigned before SetFloorComboBox or
        /// AcquireParameters runs, or the floor list stays empty.
        /// </summary>
        public FloorHeightSetting FloorHeightSetting;
        public SettingsProvider DocumentSettings;

        public void SetIntervalFromBottom(double intervalFromBottom)
        {
            this.IntervalFromBottom = intervalFromBottom;
        }

        public void SetFloorComboBox()
        {
            // Clearing first keeps repeated calls from duplicating names. The list stays empty
            // when no setting is attached or it has no floors.
            this.flatComboBoxFL.Items.Clear();
            FloorHeightSetting floorHeightSetting = this.FloorHeightSetting;

            if (floorHeightSetting != null)
            {
                if (floorHeightSetting.FloorCount > 0)
                {
                    this.flatComboBoxFL.Items.AddRange(this.FloorHeightSetting.GetNamesArray());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The floor list is filled first so later floor selection has items to match. The numbers
        /// fall back to 600, 1000, 300 and 0 when no stored parameter exists.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.SetFloorComboBox();
            this.Position = positionBak;
            this.RadioType = radioTypeBackup;
            this.Height = Parameters.GetDouble("CmdPanel.General.MachineFoundationCreatePanel.Height", 600.0);
            this.Width = Parameters.GetDouble("CmdPanel.General.MachineFoundationCreatePanel.Width", 1000.0);
            this.Thickness = Parameters.GetDouble("CmdPanel.General.MachineFoundationCreatePanel.Thickness", 300.0);
            this.IntervalFromBottom = Parameters.GetDouble("CmdPanel.General.MachineFoundationCreatePanel.IntervalFromBottom", 0.0);

            // This repeats the handler's enabling logic without raising RadioChanged.
            int radioType = this.radioTypeComboBox.Selected;
            switch (radioType)
            {
                // Only index 1 enables height, width and the alignment button. Indexes 0, 2 and 3
                // disable them, and any other index leaves them unchanged.
                case 0:
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.buttonPosition.Enabled = false;
                    break;
                case 1:
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.buttonPosition.Enabled = true;
                    break;
                case 2:
                case 3:
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.buttonPosition.Enabled = false;
                    break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The floor is not stored here. It travels separately through UpdateBaseFloor.
        /// </summary>
        public virtual void UpdateParameters()
        {
            positionBak = this.Position;
            radioTypeBackup = this.RadioType;
            Parameters.set_Double("CmdPanel.General.MachineFoundationCreatePanel.Height", this.Height);
            Parameters.set_Double("CmdPanel.General.MachineFoundationCreatePanel.Width", this.Width);
            Parameters.set_Double("CmdPanel.General.MachineFoundationCreatePanel.Thickness", this.Thickness);
            Parameters.set_Double("CmdPanel.General.MachineFoundationCreatePanel.IntervalFromBottom", this.IntervalFromBottom);
            GC.KeepAlive(this);
        }

        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // Selects the floor by its item text.
            this.flatComboBoxFL.SelectedItem = baseFloor;
            GC.KeepAlive(this);
        }

        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            // Hands back the selected floor text through the ref argument.
            baseFloor = this.flatComboBoxFL.SelectedItem;
            GC.KeepAlive(this);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Only height, width and thickness join the Enter-key focus chain, in that order. The
            // offset box and the combos are left out.
            list.Add(this.textBoxHeight, 0);
            list.Add(this.textBoxWidth, 0);
            list.Add(this.textBoxThickness, 0);
            GC.KeepAlive(this);
        }

        public string GetFloorHeightText()
        {
            string symbol;

            // Only non-negative offsets get an explicit plus, because a negative double already
            // prints its own minus. For example, floor "2FL" with 150 gives "2FL+150", with -150
            // gives "2FL-150", and with 0 gives "2FL+0".
            if (this.IntervalFromBottom >= 0.0)
            {
                symbol = "+";
            }
            else
            {
                symbol = "";
            }
            string rv = this.SelectedFloorName + symbol + this.IntervalFromBottom;
            GC.KeepAlive(this);
            return rv;
        }

        #region WindowsEventHandler
        private void ButtonPosition_Click(object sender, EventArgs e)
        {
            // A new drop-down is built on every click and seeded with the current Position. Its
            // bounds come from the button's screen rectangle and the drop-down's size, and the
            // result comes back through OnPositionDropDownClosed.
            positionDropDown = new TextCreatePanelAlignmentDropDown(false);
            positionDropDown.DropDownClosed += new EventHandler(OnPositionDropDownClosed);
            Size dropDownSzie = positionDropDown.Size;
            Rectangle buttonBounds = this.buttonPosition.Bounds;
            Rectangle displayBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(buttonBounds), dropDownSzie);
            positionDropDown.Bounds = displayBounds;
            positionDropDown.BaseAlignment = this.Position;
            positionDropDown.Show(this);
        }

        private void RadioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
        {
            int radioType = this.radioTypeComboBox.Selected;
            switch (radioType)
            {
                case 0:
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.buttonPosition.Enabled = false;
                    break;
                case 1:
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.buttonPosition.Enabled = true;
                    break;
                case 2:
                case 3:
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.buttonPosition.Enabled = false;
                    break;
            }
            // Raised on every call, with this panel as sender and the incoming event args, which
            // are null when the constructor makes the call.
            this.raise_RadioChanged(this, e);
        }
        #endregion

    }
}
