/*
 * Holds the settings for creating a tank bottom figure: a groove-type dropdown, a pair of shape
 * radio buttons, and a group of millimetre value boxes with a pair of radio buttons that chooses
 * between height and radius. The typed properties read and write those controls directly, so the
 * controls are the only store for every value except ArrBasePosition. AcquireParameters fills the
 * controls from the shared Parameters store, and UpdateParameters writes them back under the same
 * keys, with CheckParameters validating the values. Focus leaving a value box raises ParamChanged
 * with that box as sender, and changing the groove type raises RadioChanged with the panel as
 * sender.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General
{
    public class TankBottomCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
    {
        private ValueBox grooveTypeValueBox;
        private GroupBox groupBox1;
        private ValueBox textBoxWithHeadlineWidth;
        private ValueBox textBoxWithHeadlineRightWidth;
        private ValueBox textBoxWithHeadlineLeftWidth;
        private ValueBox textBoxWithHeadlineSkirtHeight;
        private ValueBox textBoxWithHeadlineOffset2;
        private ValueBox textBoxWithHeadlineOffset1;
        private RadioButton RBottomRadioButton;
        private RadioButton PlaneBottomRadioButton;
        private ValleLia.Forms.Controls.Label label1;
        private RadioButton RadiusRadioButton;
        private RadioButton HeightRadioButton;
        private ValueBox textBoxWithHeadlineRadius;
        private ValueBox textBoxWithHeadlineHeight;
        private Container components;

        /// <summary>
        /// Backing delegates for the two custom events; the add and remove accessors combine
        /// handlers into them, and the raise methods invoke them.
        /// </summary>
        private EventHandler radioChanged;
        private EventHandler paramChanged;

        public virtual event EventHandler RadioChanged 
        { 
            add { radioChanged += value; }
            remove { radioChanged -= value; }
        }
        protected virtual void raise_RadioChanged(object value0, EventArgs value1)
        { 
            // Copying to a local first means a handler removed between the null check and the call
            // cannot cause a null invocation.
            var h = radioChanged;
            if (h != null)
                h(value0, value1);
        }

        public virtual event EventHandler ParamChanged 
        { 
            add { paramChanged += value; }
            remove { paramChanged -= value; }
        }
        protected virtual void raise_ParamChanged(object value0, EventArgs value1)
        { 
            var h = paramChanged;
            if (h != null)
                h(value0, value1);
        }

        /// <summary>
        /// Text of whichever value box last gained focus; each Enter handler overwrites it, so it
        /// reflects only the most recent box.
        /// </summary>
        private string textBak;
        /// <summary>
        /// Backing value for ArrBasePosition; no control shows it, so it changes only through the
        /// property, such as from AcquireParameters.
        /// </summary>
        private int arrBasePosition;

        public TankBottomCreatePanel()
        {
            // If InitializeComponent throws, the flag stays false and the finally block disposes
            // the partly built control before the exception continues to the caller.
            bool initialized = false;
            try
            {
                InitializeComponent();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// On an explicit dispose, the container is released first, and the base dispose runs even
        /// if that throws; on finalization only the base dispose runs, since managed children must
        /// not be touched then.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
        
        /// <summary>
        /// Builds and places all child controls. The two shape radio buttons sit directly on the
        /// panel and the height and radius radio buttons sit inside groupBox1, so WinForms makes
        /// each pair mutually exclusive by container. Only HeightRadioButton gets a CheckedChanged
        /// handler, which also runs when RadiusRadioButton is checked because that unchecks
        /// HeightRadioButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.grooveTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxWithHeadlineRadius = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.ValueBox();
            this.RadiusRadioButton = new System.Windows.Forms.RadioButton();
            this.HeightRadioButton = new System.Windows.Forms.RadioButton();
            this.textBoxWithHeadlineOffset2 = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithHeadlineOffset1 = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithHeadlineWidth = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithHeadlineRightWidth = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithHeadlineLeftWidth = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithHeadlineSkirtHeight = new ValleLia.Forms.Controls.ValueBox();
            this.RBottomRadioButton = new System.Windows.Forms.RadioButton();
            this.PlaneBottomRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new ValleLia.Forms.Controls.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grooveTypeValueBox
            // 
            this.grooveTypeValueBox.DropDownMaximumHeight = 450;
            this.grooveTypeValueBox.ItemHeight = 24;
            this.grooveTypeValueBox.Items.AddRange(new object[] {
            "なし",
            "あり(V3)",
            "あり(W1)"});
            this.grooveTypeValueBox.Location = new System.Drawing.Point(3, 3);
            this.grooveTypeValueBox.Name = "grooveTypeValueBox";
            this.grooveTypeValueBox.Size = new System.Drawing.Size(222, 22);
            this.grooveTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.grooveTypeValueBox.TabIndex = 6;
            this.grooveTypeValueBox.Title = "溝の形状";
            this.grooveTypeValueBox.TitleWidth = 80;
            this.grooveTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.grooveTypeValueBox_SelectedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineRadius);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight);
            this.groupBox1.Controls.Add(this.RadiusRadioButton);
            this.groupBox1.Controls.Add(this.HeightRadioButton);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineOffset2);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineOffset1);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineWidth);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineRightWidth);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineLeftWidth);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineSkirtHeight);
            this.groupBox1.Location = new System.Drawing.Point(3, 51);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(231, 196);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "サイズ";
            // 
            // textBoxWithHeadlineRadius
            // 
            this.textBoxWithHeadlineRadius.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineRadius.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineRadius.FormatString = "{0} mm";
            this.textBoxWithHeadlineRadius.ItemHeight = 24;
            this.textBoxWithHeadlineRadius.Location = new System.Drawing.Point(121, 125);
            this.textBoxWithHeadlineRadius.Name = "textBoxWithHeadlineRadius";
            this.textBoxWithHeadlineRadius.Size = new System.Drawing.Size(100, 22);
            this.textBoxWithHeadlineRadius.TabIndex = 15;
            this.textBoxWithHeadlineRadius.TitleWidth = 0;
            this.textBoxWithHeadlineRadius.Value = "100";
            this.textBoxWithHeadlineRadius.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineRadius.Leave += new System.EventHandler(this.textBoxWithHeadlineRadius_Leave);
            this.textBoxWithHeadlineRadius.Enter += new System.EventHandler(this.textBoxWithHeadlineRadius_Enter);
            // 
            // textBoxWithHeadlineHeight
            // 
            this.textBoxWithHeadlineHeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineHeight.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineHeight.FormatString = "{0} mm";
            this.textBoxWithHeadlineHeight.ItemHeight = 24;
            this.textBoxWithHeadlineHeight.Location = new System.Drawing.Point(121, 103);
            this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
            this.textBoxWithHeadlineHeight.Size = new System.Drawing.Size(100, 22);
            this.textBoxWithHeadlineHeight.TabIndex = 14;
            this.textBoxWithHeadlineHeight.TitleWidth = 0;
            this.textBoxWithHeadlineHeight.Value = "100";
            this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
            this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
            // 
            // RadiusRadioButton
            // 
            this.RadiusRadioButton.AutoSize = true;
            this.RadiusRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.RadiusRadioButton.Location = new System.Drawing.Point(7, 128);
            this.RadiusRadioButton.Margin = new System.Windows.Forms.Padding(4);
            this.RadiusRadioButton.Name = "RadiusRadioButton";
            this.RadiusRadioButton.Size = new System.Drawing.Size(57, 16);
            this.RadiusRadioButton.TabIndex = 13;
            this.RadiusRadioButton.TabStop = true;
            this.RadiusRadioButton.Text = "R:半径";
            this.RadiusRadioButton.UseVisualStyleBackColor = true;
            // 
            // HeightRadioButton
            // 
            this.HeightRadioButton.AutoSize = true;
            this.HeightRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.HeightRadioButton.Location = new System.Drawing.Point(7, 106);
            this.HeightRadioButton.Margin = new System.Windows.Forms.Padding(4);
            this.HeightRadioButton.Name = "HeightRadioButton";
            this.HeightRadioButton.Size = new System.Drawing.Size(52, 16);
            this.HeightRadioButton.TabIndex = 12;
            this.HeightRadioButton.TabStop = true;
            this.HeightRadioButton.Text = "E:高さ";
            this.HeightRadioButton.UseVisualStyleBackColor = true;
            this.HeightRadioButton.CheckedChanged += new System.EventHandler(this.HeightRadioButton_CheckedChanged);
            // 
            // textBoxWithHeadlineOffset2
            // 
            this.textBoxWithHeadlineOffset2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineOffset2.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineOffset2.FormatString = "{0} mm";
            this.textBoxWithHeadlineOffset2.ItemHeight = 24;
            this.textBoxWithHeadlineOffset2.Location = new System.Drawing.Point(3, 170);
            this.textBoxWithHeadlineOffset2.Name = "textBoxWithHeadlineOffset2";
            this.textBoxWithHeadlineOffset2.Size = new System.Drawing.Size(219, 22);
            this.textBoxWithHeadlineOffset2.TabIndex = 5;
            this.textBoxWithHeadlineOffset2.Title = "G:オフセット2";
            this.textBoxWithHeadlineOffset2.TitleWidth = 120;
            this.textBoxWithHeadlineOffset2.Value = "100";
            this.textBoxWithHeadlineOffset2.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineOffset2.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset2_Leave);
            this.textBoxWithHeadlineOffset2.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset2_Enter);
            // 
            // textBoxWithHeadlineOffset1
            // 
            this.textBoxWithHeadlineOffset1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineOffset1.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineOffset1.FormatString = "{0} mm";
            this.textBoxWithHeadlineOffset1.ItemHeight = 24;
            this.textBoxWithHeadlineOffset1.Location = new System.Drawing.Point(3, 148);
            this.textBoxWithHeadlineOffset1.Name = "textBoxWithHeadlineOffset1";
            this.textBoxWithHeadlineOffset1.Size = new System.Drawing.Size(219, 22);
            this.textBoxWithHeadlineOffset1.TabIndex = 4;
            this.textBoxWithHeadlineOffset1.Title = "F:オフセット1";
            this.textBoxWithHeadlineOffset1.TitleWidth = 120;
            this.textBoxWithHeadlineOffset1.Value = "100";
            this.textBoxWithHeadlineOffset1.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineOffset1.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset1_Leave);
            this.textBoxWithHeadlineOffset1.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset1_Enter);
            // 
            // textBoxWithHeadlineWidth
            // 
            this.textBoxWithHeadlineWidth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineWidth.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineWidth.FormatString = "{0} mm";
            this.textBoxWithHeadlineWidth.ItemHeight = 24;
            this.textBoxWithHeadlineWidth.Location = new System.Drawing.Point(3, 81);
            this.textBoxWithHeadlineWidth.Name = "textBoxWithHeadlineWidth";
            this.textBoxWithHeadlineWidth.Size = new System.Drawing.Size(219, 22);
            this.textBoxWithHeadlineWidth.TabIndex = 3;
            this.textBoxWithHeadlineWidth.Title = "D:底板描画幅";
            this.textBoxWithHeadlineWidth.TitleWidth = 120;
            this.textBoxWithHeadlineWidth.Value = "100";
            this.textBoxWithHeadlineWidth.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineWidth_Leave);
            this.textBoxWithHeadlineWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineWidth_Enter);
            // 
            // textBoxWithHeadlineRightWidth
            // 
            this.textBoxWithHeadlineRightWidth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineRightWidth.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineRightWidth.FormatString = "{0} mm";
            this.textBoxWithHeadlineRightWidth.ItemHeight = 24;
            this.textBoxWithHeadlineRightWidth.Location = new System.Drawing.Point(3, 59);
            this.textBoxWithHeadlineRightWidth.Name = "textBoxWithHeadlineRightWidth";
            this.textBoxWithHeadlineRightWidth.Size = new System.Drawing.Size(219, 22);
            this.textBoxWithHeadlineRightWidth.TabIndex = 2;
            this.textBoxWithHeadlineRightWidth.Title = "C:底面幅(右)";
            this.textBoxWithHeadlineRightWidth.TitleWidth = 120;
            this.textBoxWithHeadlineRightWidth.Value = "100";
            this.textBoxWithHeadlineRightWidth.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineRightWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineRightWidth_Leave);
            this.textBoxWithHeadlineRightWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineRightWidth_Enter);
            // 
            // textBoxWithHeadlineLeftWidth
            // 
            this.textBoxWithHeadlineLeftWidth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineLeftWidth.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineLeftWidth.FormatString = "{0} mm";
            this.textBoxWithHeadlineLeftWidth.ItemHeight = 24;
            this.textBoxWithHeadlineLeftWidth.Location = new System.Drawing.Point(3, 37);
            this.textBoxWithHeadlineLeftWidth.Name = "textBoxWithHeadlineLeftWidth";
            this.textBoxWithHeadlineLeftWidth.Size = new System.Drawing.Size(219, 22);
            this.textBoxWithHeadlineLeftWidth.TabIndex = 1;
            this.textBoxWithHeadlineLeftWidth.Title = "B:底面幅(左)";
            this.textBoxWithHeadlineLeftWidth.TitleWidth = 120;
            this.textBoxWithHeadlineLeftWidth.Value = "100";
            this.textBoxWithHeadlineLeftWidth.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineLeftWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineLeftWidth_Leave);
            this.textBoxWithHeadlineLeftWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineLeftWidth_Enter);
            // 
            // textBoxWithHeadlineSkirtHeight
            // 
            this.textBoxWithHeadlineSkirtHeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineSkirtHeight.DropDownMaximumHeight = 450;
            this.textBoxWithHeadlineSkirtHeight.FormatString = "{0} mm";
            this.textBoxWithHeadlineSkirtHeight.ItemHeight = 24;
            this.textBoxWithHeadlineSkirtHeight.Location = new System.Drawing.Point(3, 15);
            this.textBoxWithHeadlineSkirtHeight.Name = "textBoxWithHeadlineSkirtHeight";
            this.textBoxWithHeadlineSkirtHeight.Size = new System.Drawing.Size(219, 22);
            this.textBoxWithHeadlineSkirtHeight.TabIndex = 0;
            this.textBoxWithHeadlineSkirtHeight.Title = "A:スカートの高さ(最小)";
            this.textBoxWithHeadlineSkirtHeight.TitleWidth = 120;
            this.textBoxWithHeadlineSkirtHeight.Value = "100";
            this.textBoxWithHeadlineSkirtHeight.ValueType = ValleLia.Forms.Controls.ValueType.FormatString;
            this.textBoxWithHeadlineSkirtHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineSkirtHeight_Leave);
            this.textBoxWithHeadlineSkirtHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineSkirtHeight_Enter);
            // 
            // RBottomRadioButton
            // 
            this.RBottomRadioButton.AutoSize = true;
            this.RBottomRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.RBottomRadioButton.Location = new System.Drawing.Point(82, 30);
            this.RBottomRadioButton.Margin = new System.Windows.Forms.Padding(4);
            this.RBottomRadioButton.Name = "RBottomRadioButton";
            this.RBottomRadioButton.Size = new System.Drawing.Size(43, 16);
            this.RBottomRadioButton.TabIndex = 8;
            this.RBottomRadioButton.TabStop = true;
            this.RBottomRadioButton.Text = "R底";
            this.RBottomRadioButton.UseVisualStyleBackColor = true;
            // 
            // PlaneBottomRadioButton
            // 
            this.PlaneBottomRadioButton.AutoSize = true;
            this.PlaneBottomRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.PlaneBottomRadioButton.Location = new System.Drawing.Point(159, 30);
            this.PlaneBottomRadioButton.Margin = new System.Windows.Forms.Padding(4);
            this.PlaneBottomRadioButton.Name = "PlaneBottomRadioButton";
            this.PlaneBottomRadioButton.Size = new System.Drawing.Size(47, 16);
            this.PlaneBottomRadioButton.TabIndex = 9;
            this.PlaneBottomRadioButton.TabStop = true;
            this.PlaneBottomRadioButton.Text = "平底";
            this.PlaneBottomRadioButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 30);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 12);
            this.label1.TabIndex = 10;
            this.label1.Text = "形状";
            // 
            // TankBottomCreatePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.PlaneBottomRadioButton);
            this.Controls.Add(this.RBottomRadioButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.grooveTypeValueBox);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(240, 0);
            this.Name = "TankBottomCreatePanel";
            this.Size = new System.Drawing.Size(240, 256);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public virtual int ProcessType
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public virtual int ArrBasePosition
        {
            get
            {
                return this.arrBasePosition;
            }
            set
            {
                this.arrBasePosition = value;
            }
        }

        /// <summary>
        /// Index into the three dropdown items, so the meaningful values are 0 to 2; the default of
        /// 2 in AcquireParameters selects the last item.
        /// </summary>
        public int GrooveType
        {
            get
            {
                return this.grooveTypeValueBox.SelectedIndex;
            }
            set
            {
                this.grooveTypeValueBox.SelectedIndex = value;
            }
        }

        /// <summary>
        /// The getter reads only RBottomRadioButton; the setter writes both buttons so exactly one
        /// stays checked, with false meaning the plane bottom.
        /// </summary>
        public bool IsSelectShape
        {
            get
            {
                return this.RBottomRadioButton.Checked;
            }
            set
            {
                this.RBottomRadioButton.Checked = value;
                this.PlaneBottomRadioButton.Checked = !value;
            }
        }

        /// <summary>
        /// Each double property from here on reads and writes its value box's ValueDouble, so there
        /// is no separate field and the box holds the only copy of the value.
        /// </summary>
        public double SkirtHeight
        {
            get
            {
                return this.textBoxWithHeadlineSkirtHeight.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineSkirtHeight.ValueDouble = value;
            }
        }

        public double RightWidth
        {
            get
            {
                return this.textBoxWithHeadlineRightWidth.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineRightWidth.ValueDouble = value;
            }
        }

        public double LeftWidth
        {
            get
            {
                return this.textBoxWithHeadlineLeftWidth.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineLeftWidth.ValueDouble = value;
            }
        }

        public double Width
        {
            get
            {
                return this.textBoxWithHeadlineWidth.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineWidth.ValueDouble = value;
            }
        }

        /// <summary>
        /// True selects height mode. The setter also enables the height box and disables the radius
        /// box, or the reverse, matching what HeightRadioButton_CheckedChanged does when the user
        /// clicks.
        /// </summary>
        public bool IsSelectSlope
        {
            get
            {
                return this.HeightRadioButton.Checked;
            }
            set
            {
                this.HeightRadioButton.Checked = value;
                this.RadiusRadioButton.Checked = !value;
                this.textBoxWithHeadlineHeight.Enabled = value;
                this.textBoxWithHeadlineRadius.Enabled = !value;
            }
        }

        public double Height
        {
            get
            {
                return this.textBoxWithHeadlineHeight.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineHeight.ValueDouble = value;
            }
        }

        public double Radius
        {
            get
            {
                return this.textBoxWithHeadlineRadius.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineRadius.ValueDouble = value;
            }
        }

        public double Offset1
        {
            get
            {
                return this.textBoxWithHeadlineOffset1.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineOffset1.ValueDouble = value;
            }
        }

        public double Offset2
        {
            get
            {
                return this.textBoxWithHeadlineOffset2.ValueDouble;
            }
            set
            {
                this.textBoxWithHeadlineOffset2.ValueDouble = value;
            }
        }
        
        /// <summary>
        /// Loads each value from Parameters, passing a fallback as the second argument. The
        /// SkirtHeight, Height and Radius keys use the Tank segment rather than TankBottom, and the
        /// two mode flags use Figure3DCreateModePanel, so these keys are shared with any code
        /// reading the same names. The defaults pass CheckParameters: even in radius mode, Radius
        /// 2526 is not below Width 800.
        /// </summary>
        public virtual void AcquireParameters()
        {
            ArrBasePosition = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankBottom.ArrBasePosition", 0);

            GrooveType = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankBottom.GrooveType", 2);
            IsSelectShape = Parameters.GetBoolean("CmdPanel.General.Figure3DCreateModePanel.TankBottom.IsSelectShape", true);
            SkirtHeight = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Tank.SkirtHeight", 150);
            RightWidth = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottom.RightWidth", 150);
            LeftWidth = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottom.LeftWidth", 150);
            Width = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottom.Width", 800);
            // Setting IsSelectSlope here also decides which of the height and radius boxes is
            // enabled.
            IsSelectSlope = Parameters.GetBoolean("CmdPanel.General.Figure3DCreateModePanel.TankBottom.IsSelectSlope", true);
            Height = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Tank.Height", 130);
            Radius = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Tank.Radius", 2526);
            Offset1 = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottom.Offset1", 0);
            Offset2 = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottom.Offset2", 0);
        }

        /// <summary>
        /// Writes every value back under exactly the keys AcquireParameters reads, so a round trip
        /// restores the same panel state; a key changed in one method must be changed in the other.
        /// </summary>
        public virtual void UpdateParameters()
        {
            Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankBottom.ArrBasePosition", ArrBasePosition);

            Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankBottom.GrooveType", GrooveType);
            Parameters.set_Boolean("CmdPanel.General.Figure3DCreateModePanel.TankBottom.IsSelectShape", IsSelectShape);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.Tank.SkirtHeight", SkirtHeight);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankBottom.RightWidth", RightWidth);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankBottom.LeftWidth", LeftWidth);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankBottom.Width", Width);
            Parameters.set_Boolean("CmdPanel.General.Figure3DCreateModePanel.TankBottom.IsSelectSlope", IsSelectSlope);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.Tank.Height", Height);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.Tank.Radius", Radius);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankBottom.Offset1", Offset1);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankBottom.Offset2", Offset2);
        }

        /// <summary>
        /// Runs every check rather than stopping at the first failure, so errs collects one message
        /// per failed rule; errs may be null when only the result is wanted.
        /// </summary>
        public virtual bool CheckParameters(StringCollection errs)
        {
            bool result = true;

            // Width must be at least 0.01, so zero fails here, while the other sizes below fail
            // only when negative and accept zero.
            if (Width < 0.01)
            {
                result = false;
                if (errs != null)
                    errs.Add("縦に0以下の数値は指定できません");
            }
            if (RightWidth < 0)
            {
                result = false;
                if (errs != null)
                    errs.Add("横に0以下の数値は指定できません");
            }
            if (LeftWidth < 0)
            {
                result = false;
                if (errs != null)
                    errs.Add("横に0以下の数値は指定できません");
            }
            if (Height < 0)
            {
                result = false;
                if (errs != null)
                    errs.Add("高さに0以下の数値は指定できません");
            }
            if (Radius < 0)
            {
                result = false;
                if (errs != null)
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
            }
            if (SkirtHeight < 0)
            {
                result = false;
                if (errs != null)
                    errs.Add("スカートの高さに０以下の数値は指定できません");
            }
            if (Offset1 < 0)
            {
                result = false;
                if (errs != null)
                    errs.Add("オフセット1に０以下の数値は指定できません");
            }
            if (Offset2 < 0)
            {
                result = false;
                if (errs != null)
                    errs.Add("オフセット2に０以下の数値は指定できません");
            }
            // Applies only in radius mode and only to a positive radius. For example, Width 800
            // with Radius 500 fails, Radius 800 passes, and Radius 0 skips this rule. It reads
            // RadiusRadioButton directly, which is the inverse of IsSelectSlope.
            if (RadiusRadioButton.Checked && Radius > 0 && Radius < Width)
            {
                result = false;
                if (errs != null)
                    errs.Add("半径と底面描画幅の関係は、半径が底面描画幅以上である必要があります");
            }
            return result;
        }

        /// <summary>
        /// Registers only the two bottom-width boxes and the two offset boxes, all in group 0; the
        /// skirt height, drawing width, height and radius boxes are left out of this list.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(textBoxWithHeadlineRightWidth, 0);
            list.Add(textBoxWithHeadlineLeftWidth, 0);
            
            list.Add(textBoxWithHeadlineOffset1, 0);            
            list.Add(textBoxWithHeadlineOffset2, 0);
        }

        /// <summary>
        /// The groove dropdown raises RadioChanged, not ParamChanged, with the panel as sender; in
        /// this class it is the only source of that event.
        /// </summary>
        private void grooveTypeValueBox_SelectedChanged(object sender, EventArgs e)
        {
            raise_RadioChanged(this, e);
        }

        /// <summary>
        /// Each Enter handler from here on saves its box's text into textBak when focus arrives.
        /// </summary>
        private void textBoxWithHeadlineSkirtHeight_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineSkirtHeight.Text;
        }

        /// <summary>
        /// Each Leave handler from here on raises ParamChanged with its own box as sender on every
        /// focus loss, whether or not the text changed, so listeners can tell which value to
        /// reread.
        /// </summary>
        private void textBoxWithHeadlineSkirtHeight_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineSkirtHeight, e);
        }

        private void textBoxWithHeadlineLeftWidth_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineLeftWidth.Text;
        }

        private void textBoxWithHeadlineLeftWidth_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineLeftWidth, e);
        }

        private void textBoxWithHeadlineRightWidth_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineRightWidth.Text;
        }

        private void textBoxWithHeadlineRightWidth_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineRightWidth, e);
        }

        private void textBoxWithHeadlineWidth_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineWidth.Text;
        }

        private void textBoxWithHeadlineWidth_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineWidth, e);
        }

        private void textBoxWithHeadlineHeight_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineHeight.Text;
        }

        private void textBoxWithHeadlineHeight_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineHeight, e);
        }

        private void textBoxWithHeadlineRadius_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineRadius.Text;
        }

        private void textBoxWithHeadlineRadius_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineRadius, e);
        }

        private void textBoxWithHeadlineOffset1_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineOffset1.Text;
        }

        private void textBoxWithHeadlineOffset1_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineOffset1, e);
        }

        private void textBoxWithHeadlineOffset2_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineOffset2.Text;
        }

        private void textBoxWithHeadlineOffset2_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineOffset2, e);
        }

        /// <summary>
        /// Keeps exactly one of the height and radius boxes enabled. Because both radio buttons
        /// share groupBox1, checking RadiusRadioButton unchecks this one and this handler runs, so
        /// no separate radius handler is needed.
        /// </summary>
        private void HeightRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            textBoxWithHeadlineHeight.Enabled = HeightRadioButton.Checked;
            textBoxWithHeadlineRadius.Enabled = !HeightRadioButton.Checked;
        }
    }
}
