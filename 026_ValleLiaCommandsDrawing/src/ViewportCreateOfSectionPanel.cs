/*
 * A settings panel for creating a section viewport: it shows a view-name box, a scale combo that
 * holds a scale denominator, four direction radio buttons, and check boxes for mark display and
 * view-angle fitting, and re-raises each control's change as a panel event with itself as sender.
 * Values come from two stores. Scale, direction, mark and fit are kept in Application.Parameters;
 * mark length, arrow size, text options and text format are kept in the SettingsProvider given to
 * the constructor. AcquireParameters loads both stores, UpdateParameters writes them back under
 * the same keys, and ReflectParameters reloads only the provider-side values. Mark geometry and
 * text options live in public fields, edited through a modeless drop-down and copied back when it
 * closes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
    public class ViewportCreateOfSectionPanel : UserControl, ICommandChildPanel, IReflectableChildPanel
    {
        #region コンストラクタ

        /// <summary>
        /// Builds the controls, applies the default font and stores the provider. No saved values
        /// are loaded here, so the controls keep their designer defaults (front direction, empty
        /// scale) until AcquireParameters runs.
        /// </summary>
        public ViewportCreateOfSectionPanel(SettingsProvider settings)
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            this.Text = "設定";
            this.databaseSetting = settings;

            // 縮尺のリストを作成します。
            ValueList valuelist;
            // If the application has no "ScaleDenominator" list, the lookup yields null and the
            // combo gets no preset items. Its entries are denominators, which the Scale property
            // inverts.
            valuelist = ValleLia.Application.ValueLists["ScaleDenominator"];
            if (valuelist != null)
                this.scaleComboBox.Items.AddRange(valuelist.GetValueArray());
        }

        #endregion インスタンスの生成

        #region クラスの消去

        private void DisposeComponents()
        {
            this.components?.Dispose();
        }

        #endregion クラスの消去

        #region コンポーネントの初期化

        /// <summary>
        /// frontRadioButton.Checked is set before its CheckedChanged handler is attached, so
        /// building the panel raises no DirectionChanged. Layout stays suspended until every
        /// control has been added, and the resource manager supplies text and placement.
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Commands.Drawing.ViewportCreateOfSectionPanel));
            this.scaleComboBox = new global::ValleLia.Forms.Controls.ValueBox();
            this.nameTextBox = new global::ValleLia.Forms.Controls.ValueBox();
            this.directionGroupBox = new global::System.Windows.Forms.GroupBox();
            this.backRadioButton = new global::System.Windows.Forms.RadioButton();
            this.leftRadioButton = new global::System.Windows.Forms.RadioButton();
            this.rightRadioButton = new global::System.Windows.Forms.RadioButton();
            this.frontRadioButton = new global::System.Windows.Forms.RadioButton();
            this.helpIcon = new global::ValleLia.Forms.Controls.HelpIcon();
            this.markCheckBox = new global::System.Windows.Forms.CheckBox();
            this.checkBoxFitViewAngle = new global::System.Windows.Forms.CheckBox();
            this.markDetailButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.directionGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // scaleComboBox
            // 
            resources.ApplyResources(this.scaleComboBox, "scaleComboBox");
            this.scaleComboBox.Name = "scaleComboBox";
            this.scaleComboBox.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.scaleComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.scaleComboBox.TextChanged += new EventHandler(this.ScaleComboBox_TextChanged);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.TextChanged += new EventHandler(this.NameTextBox_TextChanged);
            // 
            // directionGroupBox
            // 
            resources.ApplyResources(this.directionGroupBox, "directionGroupBox");
            this.directionGroupBox.Controls.Add(this.backRadioButton);
            this.directionGroupBox.Controls.Add(this.leftRadioButton);
            this.directionGroupBox.Controls.Add(this.rightRadioButton);
            this.directionGroupBox.Controls.Add(this.frontRadioButton);
            this.directionGroupBox.Name = "directionGroupBox";
            this.directionGroupBox.TabStop = false;
            // 
            // backRadioButton
            // 
            resources.ApplyResources(this.backRadioButton, "backRadioButton");
            this.backRadioButton.Name = "backRadioButton";
            this.backRadioButton.UseVisualStyleBackColor = true;
            this.backRadioButton.CheckedChanged += new EventHandler(this.Direction_CheckedChanged);
            // 
            // leftRadioButton
            // 
            resources.ApplyResources(this.leftRadioButton, "leftRadioButton");
            this.leftRadioButton.Name = "leftRadioButton";
            this.leftRadioButton.UseVisualStyleBackColor = true;
            this.leftRadioButton.CheckedChanged += new EventHandler(this.Direction_CheckedChanged);
            // 
            // rightRadioButton
            // 
            resources.ApplyResources(this.rightRadioButton, "rightRadioButton");
            this.rightRadioButton.Name = "rightRadioButton";
            this.rightRadioButton.UseVisualStyleBackColor = true;
            this.rightRadioButton.CheckedChanged += new EventHandler(this.Direction_CheckedChanged);
            // 
            // frontRadioButton
            // 
            resources.ApplyResources(this.frontRadioButton, "frontRadioButton");
            this.frontRadioButton.Checked = true;
            this.frontRadioButton.Name = "frontRadioButton";
            this.frontRadioButton.TabStop = true;
            this.frontRadioButton.UseVisualStyleBackColor = true;
            this.frontRadioButton.CheckedChanged += new EventHandler(this.Direction_CheckedChanged);
            // 
            // helpIcon
            // 
            resources.ApplyResources(this.helpIcon, "helpIcon");
            this.helpIcon.Name = "helpIcon";
            this.helpIcon.PageName = "ViewportCreateOfSectionPanel";
            // 
            // markCheckBox
            // 
            resources.ApplyResources(this.markCheckBox, "markCheckBox");
            this.markCheckBox.Name = "markCheckBox";
            this.markCheckBox.UseVisualStyleBackColor = true;
            this.markCheckBox.CheckedChanged += new global::System.EventHandler(this.MarkCheckBox_CheckedChanged);
            // 
            // checkBoxFitViewAngle
            // 
            resources.ApplyResources(this.checkBoxFitViewAngle, "checkBoxFitViewAngle");
            this.checkBoxFitViewAngle.Name = "checkBoxFitViewAngle";
            this.checkBoxFitViewAngle.UseVisualStyleBackColor = true;
            this.checkBoxFitViewAngle.CheckedChanged += new global::System.EventHandler(this.CheckBoxFitViewAngle_CheckedChanged);
            // 
            // markDetailButton
            // 
            resources.ApplyResources(this.markDetailButton, "markDetailButton");
            this.markDetailButton.DropDownButton = true;
            this.markDetailButton.FlatStyle = false;
            this.markDetailButton.Name = "markDetailButton";
            this.markDetailButton.ButtonClick += new global::System.EventHandler(this.MarkDetailButton_ButtonClick);
            // 
            // ViewportCreateOfSectionPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.markDetailButton);
            this.Controls.Add(this.checkBoxFitViewAngle);
            this.Controls.Add(this.markCheckBox);
            this.Controls.Add(this.helpIcon);
            this.Controls.Add(this.directionGroupBox);
            this.Controls.Add(this.scaleComboBox);
            this.Controls.Add(this.nameTextBox);
            this.Name = "ViewportCreateOfSectionPanel";
            this.directionGroupBox.ResumeLayout(false);
            this.directionGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion コンポーネントの初期化

        #region イベント

        #region 方向変更

        /// <summary>
        /// When the selection moves between radio buttons, WinForms raises CheckedChanged on the
        /// button losing the check and on the one gaining it. One user change therefore reaches
        /// subscribers twice, so handlers should read Direction rather than count calls.
        /// </summary>
        public event EventHandler DirectionChanged
        {
            // Synchronized locks on the panel instance, so concurrent subscribe and unsubscribe
            // calls do not lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)] add { this.directionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { this.directionChanged -= value; }
        }
        private EventHandler directionChanged;
        [SpecialName]
        protected void raise_DirectionChanged(Object value0, EventArgs value1)
        {
            // The delegate is read into a local once, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler einvoke = this.directionChanged;
            einvoke?.Invoke(value0, value1);
        }

        #endregion 方向変更

        #region 縮尺変更

        /// <summary>
        /// Raised from the combo's TextChanged, so typing a value like "100" raises it once per
        /// character, not once per finished value.
        /// </summary>
        public event EventHandler ScaleChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add { this.scaleChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { this.scaleChanged -= value; }
        }
        private EventHandler scaleChanged;
        [SpecialName]
        protected void raise_ScaleChanged(Object value0, EventArgs value1)
        {
            EventHandler einvoke = this.scaleChanged;
            einvoke?.Invoke(value0, value1);
        }

        #endregion 縮尺変更

        #region 名称変更

        /// <summary>
        /// Raised on every text change of the name box.
        /// </summary>
        public event EventHandler NameChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add { this.nameChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { this.nameChanged -= value; }
        }
        private EventHandler nameChanged;
        [SpecialName]
        protected void raise_NameChanged(Object value0, EventArgs value1)
        {
            EventHandler einvoke = this.nameChanged;
            einvoke?.Invoke(value0, value1);
        }

        #endregion 名称変更

        #region マーク変更

        /// <summary>
        /// Only the mark check box raises this. Edits made in the detail drop-down change the
        /// public fields without raising any event.
        /// </summary>
        public event EventHandler MarkChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add { this.markChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { this.markChanged -= value; }
        }
        private EventHandler markChanged;
        [SpecialName]
        protected void raise_MarkChanged(Object value0, EventArgs value1)
        {
            EventHandler einvoke = this.markChanged;
            einvoke?.Invoke(value0, value1);
        }

        #endregion マーク変更

        #region FitViewAngle 変更

        /// <summary>
        /// Setting Checked from code, through the FitViewAngle setter or AcquireParameters, also
        /// raises this whenever the value actually changes.
        /// </summary>
        public event EventHandler FitViewAngleChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add { this.fitViewAngleChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { this.fitViewAngleChanged -= value; }
        }
        private EventHandler fitViewAngleChanged;
        [SpecialName]
        protected void raise_FitViewAngleChanged(Object value0, EventArgs value1)
        {
            EventHandler einvoke = this.fitViewAngleChanged;
            einvoke?.Invoke(value0, value1);
        }

        #endregion FitViewAngle 変更

        #endregion イベント

        #region プロパティ

        /// <summary>
        /// The view name is never read from or written to either settings store, so callers must
        /// set and read it themselves.
        /// </summary>
        public string ViewName
        {
            get
            {
                string r = this.nameTextBox.Text;
                return r;
            }
            set
            {
                this.nameTextBox.Text = value;
            }
        }

        /// <summary>
        /// The combo holds the denominator, and the property exposes its reciprocal. A combo value
        /// of 20 reads as 0.05, and setting 0.05 stores 20. Zero is passed through unchanged in
        /// both directions to avoid dividing by zero.
        /// </summary>
        public double Scale
        {
            get
            {
                double sc = this.scaleComboBox.ValueDouble;
                if (sc == 0.0) return 0.0;
                return 1.0 / sc;
            }
            set
            {
                if (value == 0.0)
                    this.scaleComboBox.ValueDouble = 0.0;
                else
                    this.scaleComboBox.ValueDouble = 1.0 / value;
            }
        }

        /// <summary>
        /// The angle is derived from whichever button is checked: right gives 90, left gives -90,
        /// back gives 180, otherwise 0. The setter compares exactly, so any other angle, for
        /// example 270 or 90.0001, selects front.
        /// </summary>
        public double Direction
        {
            get
            {
                double r = 0;
                if (this.rightRadioButton.Checked) r = 90.0;
                else if (this.leftRadioButton.Checked) r = -90.0;
                else if (this.backRadioButton.Checked) r = 180.0;
                return r;
            }
            set
            {
                if (value == 90.0) this.rightRadioButton.Checked = true;
                else if (value == -90.0) this.leftRadioButton.Checked = true;
                else if (value == 180.0) this.backRadioButton.Checked = true;
                else this.frontRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// Uses the same button mapping as Direction (Right = 90, Left = -90, Back = 180, Front =
        /// 0), so the two properties always agree and either can drive the selection.
        /// </summary>
        public SectionDirectionType SectionDirection
        {
            get
            {
                SectionDirectionType r = SectionDirectionType.Front;
                if (this.rightRadioButton.Checked)
                    r = SectionDirectionType.Right;
                else if (this.leftRadioButton.Checked)
                    r = SectionDirectionType.Left;
                else if (this.backRadioButton.Checked)
                    r = SectionDirectionType.Back;
                return r;
            }
            set
            {
                if (value == SectionDirectionType.Right)
                    this.rightRadioButton.Checked = true;
                else if (value == SectionDirectionType.Left)
                    this.leftRadioButton.Checked = true;
                else if (value == SectionDirectionType.Back)
                    this.backRadioButton.Checked = true;
                else
                    this.frontRadioButton.Checked = true;
            }
        }

        public bool Mark
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool r = this.markCheckBox.Checked;
                return r;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.markCheckBox.Checked = value;
            }
        }

        public bool FitViewAngle
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool r = this.checkBoxFitViewAngle.Checked;
                return r;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.checkBoxFitViewAngle.Checked = value;
            }
        }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// The flag chooses the scope. False reloads everything; true skips the four
        /// Application.Parameters values and reloads only the mark settings held in
        /// databaseSetting, leaving the user's current scale, direction and check boxes untouched.
        /// </summary>
        private void AcquireParameters([MarshalAs(UnmanagedType.U1)] bool reflectDocSetting)
        {
            string commandKeyName = "Cmd.Drawing.ViewportCreateOfSectionPanel.";
            if (!reflectDocSetting){
                // 縮尺
                double scale = ValleLia.Application.Parameters.GetDouble(commandKeyName + "Scale", 20.0);
                // The stored value is the raw denominator, matching what UpdateParameters saves,
                // so it bypasses Scale. The default 20 makes Scale read 0.05.
                this.scaleComboBox.ValueDouble = scale;

                // 方向
                double direction = ValleLia.Application.Parameters.GetDouble(commandKeyName + "Direction", 0.0);
                // Goes through the Direction setter, so an unrecognized stored angle falls back to
                // the front button instead of leaving the previous choice.
                this.Direction = direction;

                // マーク表示
                bool mark = ValleLia.Application.Parameters.GetBoolean(commandKeyName + "Mark", true);
                this.markCheckBox.Checked = mark;

                // FitViewAngle
                bool fitViewAngle = ValleLia.Application.Parameters.GetBoolean(commandKeyName + "FitViewAngle", false);
                this.FitViewAngle = fitViewAngle;
            }

            // マーク長さ
            double markLength = this.databaseSetting.GetDouble(commandKeyName + "MarkLength", 10.0);
            // These assignments only set fields and raise no events, unlike the check-box
            // assignments above.
            this.MarkLength = markLength;

            // 矢印幅
            double markArrowW = this.databaseSetting.GetDouble(commandKeyName + "MarkArrowW", 2.0);
            this.MarkArrowW = markArrowW;

            // 矢印長さ
            double markArrowL = this.databaseSetting.GetDouble(commandKeyName + "MarkArrowL", 4.0);
            this.MarkArrowL = markArrowL;

            // 文字向き
            bool textBillboard = this.databaseSetting.GetBoolean(commandKeyName + "TextBillboard", false);
            this.TextBillboard = textBillboard;

            // 文字背景
            bool textBackground = this.databaseSetting.GetBoolean(commandKeyName + "TextBackground", true);
            this.TextBackground = textBackground;

            // 文字書式
            string defaultKeyName;
            this.TextFormatSetting = new TextFormatSetting();
            // A new TextFormatSetting replaces any previous one. If loading the command's own keys
            // fails, the application-wide section-mark defaults are loaded instead, and the result
            // of that second load is not checked.
            if (!this.TextFormatSetting.Load(commandKeyName + "TextFormat.", this.databaseSetting))
            {
                defaultKeyName = "Default.TextFormatSettings.SectionViewMark.";
                this.TextFormatSetting.Load(defaultKeyName, ValleLia.Application.Settings);
            }
        }

        /// <summary>
        /// The interface entry point always does a full load, including the user parameters.
        /// </summary>
        public virtual void AcquireParameters()
        {
            AcquireParameters(false);
        }

        public virtual void UpdateParameters()
        {
            // The key prefix must match the one in AcquireParameters exactly, or saved values will
            // not be found on the next load. The first block writes to Application.Parameters and
            // the second to databaseSetting. TextFormatSetting must already be assigned (by
            // AcquireParameters or the drop-down) before Save is called on it.
            string commandKeyName = "Cmd.Drawing.ViewportCreateOfSectionPanel.";

            {
                // 縮尺
                ValleLia.Application.Parameters.set_Double(commandKeyName + "Scale", this.scaleComboBox.ValueDouble);

                // 方向
                ValleLia.Application.Parameters.set_Double(commandKeyName + "Direction", this.Direction);

                // マーク表示
                ValleLia.Application.Parameters.set_Boolean(commandKeyName + "Mark", this.markCheckBox.Checked);

                // FitViewAngle
                ValleLia.Application.Parameters.set_Boolean(commandKeyName + "FitViewAngle", this.FitViewAngle);
            }

            {
                // マーク長さ
                this.databaseSetting.set_Double(commandKeyName + "MarkLength", this.MarkLength);

                // 矢印幅
                this.databaseSetting.set_Double(commandKeyName + "MarkArrowW", this.MarkArrowW);

                // 矢印長さ
                this.databaseSetting.set_Double(commandKeyName + "MarkArrowL", this.MarkArrowL);

                // 文字向き
                this.databaseSetting.set_Boolean(commandKeyName + "TextBillboard", this.TextBillboard);

                // 文字背景
                this.databaseSetting.set_Boolean(commandKeyName + "TextBackground", this.TextBackground);

                // 文字書式
                this.TextFormatSetting.Save(commandKeyName + "TextFormat.", this.databaseSetting);
            }
        }

        /// <summary>
        /// Reloads the provider-side mark settings only when the initial drawing panel's ID is
        /// among the checked IDs; otherwise nothing changes.
        /// </summary>
        public virtual void ReflectParameters(StringCollection checkedIDs)
        {
            if(checkedIDs.Contains("Commands.Drawing.ViewportCreateOfDrawingInitialPanel"))
                this.AcquireParameters(true);
        }

        #endregion メソッド

        #region イベントハンドラ

        /// <summary>
        /// Every forwarding handler passes the panel, not the inner control, as sender, so
        /// subscribers cannot tell which radio button fired.
        /// </summary>
        private void Direction_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_DirectionChanged(this, e);
        }

        private void ScaleComboBox_TextChanged(object sender, EventArgs e)
        {
            this.raise_ScaleChanged(this, e);
        }

        private void NameTextBox_TextChanged(object sender, EventArgs e)
        {
            this.raise_NameChanged(this, e);
        }

        private void MarkCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_MarkChanged(this, e);
        }

        private void CheckBoxFitViewAngle_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_FitViewAngleChanged(this, e);
        }

        /// <summary>
        /// A new drop-down is created on each click and seeded from the current fields. Show is
        /// modeless and returns at once, so edited values arrive later, in DropDown_Closed.
        /// </summary>
        private void MarkDetailButton_ButtonClick(object sender, EventArgs e)
        {
            ViewportCreateOfSectionMarkDropDown markDropDown =
                new ViewportCreateOfSectionMarkDropDown();

            // 初期値を指定
            markDropDown.MarkLength = this.MarkLength;
            markDropDown.MarkArrowW = this.MarkArrowW;
            markDropDown.MarkArrowL = this.MarkArrowL;
            markDropDown.TextFormatSetting = this.TextFormatSetting;
            markDropDown.TextBillboard = this.TextBillboard;
            markDropDown.TextBackground = this.TextBackground;
            // ドロップダウンの表示位置を指定
            {
                var ddsize = markDropDown.Size;
                System.Drawing.Rectangle r = this.markDetailButton.Bounds;
                // The button's bounds are relative to this panel, so RectangleToScreen converts
                // them to screen coordinates before the drop-down rectangle is placed against
                // them.
                System.Drawing.Rectangle ddbounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(r), ddsize);
                markDropDown.Bounds = ddbounds;
            }
            // イベントをコネクト
            markDropDown.Closed += new EventHandler(this.DropDown_Closed);
            // モードレス帳表示
            markDropDown.Show(this);
        }

        /// <summary>
        /// Copies all six values back every time the drop-down closes; the shown code has no path
        /// that discards the edits. The type check guards against the handler being attached to
        /// another sender.
        /// </summary>
        private void DropDown_Closed(object sender, EventArgs e)
        {
            if (sender is ViewportCreateOfSectionMarkDropDown markDropDown)
            {
                // プロパティを取り込む
                this.MarkLength = markDropDown.MarkLength;
                this.MarkArrowW = markDropDown.MarkArrowW;
                this.MarkArrowL = markDropDown.MarkArrowL;
                this.TextFormatSetting = markDropDown.TextFormatSetting;
                this.TextBillboard = markDropDown.TextBillboard;
                this.TextBackground = markDropDown.TextBackground;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] System.Boolean disposing)
        {
            // When disposing, the designer container is released first, and base.Dispose runs in
            // finally, so the base control still cleans up even if disposing a component throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #endregion イベントハンドラ

        #region コンポーネント

        #region フィールド

        private ValueBox scaleComboBox;
        private ValueBox nameTextBox;
        private GroupBox directionGroupBox;
        private RadioButton backRadioButton;
        private RadioButton leftRadioButton;
        private RadioButton rightRadioButton;
        private RadioButton frontRadioButton;
        private HelpIcon helpIcon;
        private Container components;

        /// <summary>
        /// The provider passed to the constructor; it is the store for the mark geometry, text
        /// options and text format, separate from Application.Parameters.
        /// </summary>
        private SettingsProvider databaseSetting;
        private CheckBox markCheckBox;
        private CheckBox checkBoxFitViewAngle;
        private FlatButton markDetailButton;

        #endregion フィールド

        #region プロパティ

        #endregion プロパティ

        #region 列挙型

        //! 断面図方向
        public enum SectionDirectionType
        {
            /// <summary>
            /// Front is what SectionDirection reports when no other button is checked, and what its
            /// setter falls back to.
            /// </summary>
            Front,
            Right,
            Left,
            Back
        };

        #endregion 列挙型
        #endregion コンポーネント
        /// <summary>
        /// Mark length, arrow width and length, text format and text options have no control on the
        /// panel. They are filled by AcquireParameters, edited through the drop-down and saved by
        /// UpdateParameters.
        /// </summary>
        public double MarkLength;
        public double MarkArrowW;
        public double MarkArrowL;
        public TextFormatSetting TextFormatSetting;
        public bool TextBillboard;
        public bool TextBackground;
    }
}
