/*
 * Ribbon panel for the base-point command. Three double-valued text boxes hold the X/Y/Z move
 * vector, a combo box holds the angle, and a toggle button requests rotation by picking. Control
 * changes become four events that the command subscribes to. InputMode records that the user typed
 * into a coordinate box; while it is set, or while any box has focus, the Vector setter ignores
 * writes, so cursor tracking cannot overwrite typed values. In the same way, the Angle setter
 * writes only while the combo box is disabled.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    //	基本点変更用のリボンコントロールクラス
    public class ChangeBasePointPanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private TextBoxWithHeadline zTextBox;
        private TextBoxWithHeadline yTextBox;
        private TextBoxWithHeadline xTextBox;
        private ComboBoxWithHeadline angleComboBox;
        private FlatButton buttonAngle;

        private Container components;
        private bool inputMode;

        public event System.EventHandler InputModeChanged;

        public event System.EventHandler VectorChanged;

        public event System.EventHandler AngleChanged;

        public event System.EventHandler AngleButtonPushed;

        public ChangeBasePointPanel()
        {
            // If construction throws, the finally block disposes the control so a half-built panel
            // is not left alive.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl)this);
                this.Text = "移動量";
                // The angle presets are optional: if the lookup yields null, the combo box starts
                // with no items.
                ValueList valueList = ValleLia.Application.ValueLists["SmallAngle"];
                if (valueList != null)
                {
                    this.angleComboBox.Items.AddRange(valueList.GetValueArray());
                }
                GC.KeepAlive((object)this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Releases designer components if any were created.
        /// </summary>
        private void _IDisposableMethod()
        {
            if (this.components == null)
                return;
            this.components.Dispose();
        }

        /// <summary>
        /// All three coordinate boxes share the Vector_TextChanged handler, so an edit to any one
        /// of them raises a single VectorChanged.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ChangeBasePointPanel));
            this.zTextBox = new TextBoxWithHeadline();
            this.yTextBox = new TextBoxWithHeadline();
            this.xTextBox = new TextBoxWithHeadline();
            this.angleComboBox = new ComboBoxWithHeadline();
            this.buttonAngle = new FlatButton();
            this.SuspendLayout();
            componentResourceManager.ApplyResources((object)this.zTextBox, "zTextBox");
            this.zTextBox.MaxLength = 23;
            this.zTextBox.Name = "zTextBox";
            this.zTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.zTextBox.TextChanged += new EventHandler(this.Vector_TextChanged);
            componentResourceManager.ApplyResources((object)this.yTextBox, "yTextBox");
            this.yTextBox.MaxLength = 23;
            this.yTextBox.Name = "yTextBox";
            this.yTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.yTextBox.TextChanged += new EventHandler(this.Vector_TextChanged);
            componentResourceManager.ApplyResources((object)this.xTextBox, "xTextBox");
            this.xTextBox.MaxLength = 23;
            this.xTextBox.Name = "xTextBox";
            this.xTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.xTextBox.TextChanged += new EventHandler(this.Vector_TextChanged);
            componentResourceManager.ApplyResources((object)this.angleComboBox, "angleComboBox");
            this.angleComboBox.DropDownMaximumHeight = 350;
            this.angleComboBox.MaxLength = 23;
            this.angleComboBox.Name = "angleComboBox";
            this.angleComboBox.Style = ValueBoxStyle.BorderLess;
            this.angleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.angleComboBox.ValueChanged += new EventHandler(this.AngleComboBox_ValueChanged);
            componentResourceManager.ApplyResources((object)this.buttonAngle, "buttonAngle");
            this.buttonAngle.CheckOnClick = true;
            this.buttonAngle.FlatStyle = false;
            this.buttonAngle.Name = "buttonAngle";
            this.buttonAngle.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAngle.CheckedChange += new EventHandler(this.ButtonAngle_CheckedChange);
            componentResourceManager.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add((Control)this.buttonAngle);
            this.Controls.Add((Control)this.angleComboBox);
            this.Controls.Add((Control)this.zTextBox);
            this.Controls.Add((Control)this.yTextBox);
            this.Controls.Add((Control)this.xTextBox);
            this.Name = "ChangeBasePointPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each raise_ helper invokes its event only when it has a subscriber, passing this panel
        /// as sender.
        /// </summary>
        protected void raise_InputModeChanged(object value0, EventArgs value1)
        {
            if (this.InputModeChanged == null)
                return;
            this.InputModeChanged(value0, value1);
        }

        protected void raise_VectorChanged(object value0, EventArgs value1)
        {
            if (this.VectorChanged == null)
                return;
            this.VectorChanged(value0, value1);
        }

        protected void raise_AngleChanged(object value0, EventArgs value1)
        {
            if (this.AngleChanged == null)
                return;
            this.AngleChanged(value0, value1);
        }

        protected void raise_AngleButtonPushed(object value0, EventArgs value1)
        {
            if (this.AngleButtonPushed == null)
                return;
            this.AngleButtonPushed(value0, value1);
        }

        //	入力中
        public bool InputMode
        {
            get
            {
                return this.inputMode;
            }
            set
            {
                // The event fires only on an actual change, so setting the same value twice does
                // not repeat the command's mode switch.
                if (this.inputMode == value)
                    return;
                this.inputMode = value;
                this.raise_InputModeChanged((object)this, EventArgs.Empty);
            }
        }

        //	基準点
        public Point Vector
        {
            get
            {
                Point point = default(Point);
                point.X = this.xTextBox.ValueDouble;
                point.Y = this.yTextBox.ValueDouble;
                point.Z = this.zTextBox.ValueDouble;
                GC.KeepAlive((object)this);
                return point;
            }
            set
            {
                if (this.inputMode || this.xTextBox.ContainsFocus || (this.yTextBox.ContainsFocus || this.zTextBox.ContainsFocus))
                {
                    GC.KeepAlive((object)this);
                }
                else
                {
                    this.xTextBox.ValueDouble = Calc.Round(value.X, 2);
                    this.yTextBox.ValueDouble = Calc.Round(value.Y, 2);
                    this.zTextBox.ValueDouble = Calc.Round(value.Z, 2);
                    // Update repaints the boxes at once, so the values show while the cursor is
                    // still moving.
                    this.xTextBox.Update();
                    this.yTextBox.Update();
                    this.zTextBox.Update();
                    GC.KeepAlive((object)this);
                }
            }
        }

        /// <summary>
        /// Gives raw text access to the box; setting Text goes through Vector_TextChanged like any
        /// other edit.
        /// </summary>
        public string VectorX
        {
            get
            {
                string text = this.xTextBox.Text;
                GC.KeepAlive((object)this);
                return text;
            }
            set
            {
                this.xTextBox.Text = value;
                GC.KeepAlive((object)this);
            }
        }

        public string VectorY
        {
            get
            {
                string text = this.yTextBox.Text;
                GC.KeepAlive((object)this);
                return text;
            }
            set
            {
                this.yTextBox.Text = value;
                GC.KeepAlive((object)this);
            }
        }

        public string VectorZ
        {
            get
            {
                string text = this.zTextBox.Text;
                GC.KeepAlive((object)this);
                return text;
            }
            set
            {
                this.zTextBox.Text = value;
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Reads and writes the angle toggle button's checked state directly.
        /// </summary>
        public bool IsAngleButtonPushed
        {
            get
            {
                bool pushed = this.buttonAngle.Checked;
                GC.KeepAlive((object)this);
                return pushed;
            }
            set
            {
                this.buttonAngle.Checked = value;
                GC.KeepAlive((object)this);
            }
        }

        public bool AngleEnabled
        {
            set
            {
                this.angleComboBox.Enabled = value;
                GC.KeepAlive((object)this);
            }
        }

        public double Angle
        {
            get
            {
                double valueDouble = this.angleComboBox.ValueDouble;
                GC.KeepAlive((object)this);
                return valueDouble;
            }
            set
            {
                // Writes are ignored while the box is enabled, which is when the user may type an
                // angle. During rotation picking the command disables it so that picked angles are
                // stored here.
                if (this.angleComboBox.Enabled)
                {
                    GC.KeepAlive((object)this);
                }
                else
                {
                    this.angleComboBox.ValueDouble = value;
                    this.angleComboBox.Update();
                    GC.KeepAlive((object)this);
                }
            }
        }

        /// <summary>
        /// Required by ICommandChildPanel; this panel has no parameters to load or store.
        /// </summary>
        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        //	リターンキーで移動するフォーカスコントロールのグループを作成
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // The three coordinate boxes are registered in X, Y, Z order in the same group 0.
            list.Add((Control)this.xTextBox, 0);
            list.Add((Control)this.yTextBox, 0);
            list.Add((Control)this.zTextBox, 0);
            GC.KeepAlive((object)this);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Return is caught before the focused box handles it and is sent to the main form as
            // "Cmd.Operation.Enter"; returning true marks the key as handled.
            if (keyData == Keys.Return)
            {
                ValleLia.Application.MainForm.OnCommand("Cmd.Operation.Enter");
                GC.KeepAlive((object)this);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void Vector_TextChanged(object sender, EventArgs e)
        {
            // Only edits made while a box has focus turn InputMode on. The Vector setter writes
            // only when no box has focus and InputMode is false, so its writes raise no
            // VectorChanged. Once InputMode is on, every change raises the event, including
            // VectorX/Y/Z writes.
            if (this.xTextBox.ContainsFocus || this.yTextBox.ContainsFocus || this.zTextBox.ContainsFocus)
                this.InputMode = true;
            if (!this.inputMode)
                return;
            this.raise_VectorChanged((object)this, EventArgs.Empty);
        }

        private void AngleComboBox_ValueChanged(object sender, EventArgs e)
        {
            // Any angle change, typed or written by the command, redraws the rubber through
            // AngleChanged.
            this.raise_AngleChanged((object)this, EventArgs.Empty);
        }

        private void ButtonAngle_CheckedChange(object sender, EventArgs e)
        {
            // Pressing or releasing the toggle is forwarded so the command can switch between
            // centre picking and vector input.
            this.raise_AngleButtonPushed((object)this, EventArgs.Empty);
        }

        /// <summary>
        /// Designer components are released first, and the base Dispose still runs if that step
        /// throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                try
                {
                    this._IDisposableMethod();
                }
                finally
                {
                    base.Dispose(true);
                }
            }

        }
    }
}
