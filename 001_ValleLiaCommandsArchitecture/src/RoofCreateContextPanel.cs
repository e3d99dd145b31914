namespace ValleLia.Commands.Architecture
{
    using System;
    using System.Windows.Forms;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Drawing.Text;
    using static ValleLia.Application;
    using ValleLia.Tools;
    
    
    /// <summary>
    /// <para lang="en">Defines a RoofCreateContextPanel.</para>
    /// <para lang="ja">RoofCreateContextPanelを定義します。</para>
    /// </summary>
    public class RoofCreateContextPanel : UserControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// <para lang="en">A container field for components.</para>
        /// <para lang="ja">コンポーネントを格納するフィールド。</para>
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// <para lang="en">roof type</para>
        /// <para lang="ja">屋根の種類</para>
        /// </summary>
        private FlatComboBox radioTypeComboBox;
        
        /// <summary>
        /// <para lang="en">parameter panel of Roof</para>
        /// <para lang="ja">屋根のパラメータ用パネル</para>
        /// </summary>
        private RoofCreatePanel panel;

        /// <summary>
        /// <para lang="en">text box of width</para>
        /// <para lang="ja">Width 用テキストボックス</para>
        /// </summary>
        private TextBoxWithHeadline textBoxWidth;

        /// <summary>
        /// <para lang="en">text box of height</para>
        /// <para lang="ja">Height 用テキストボックス</para>
        /// </summary>
        private TextBoxWithHeadline textBoxHeight;

        /// <summary>
        /// <para lang="en">text box of thickness</para>
        /// <para lang="ja">Thickness 用テキストボックス</para>
        /// </summary>
        private TextBoxWithHeadline textBoxThickness;

        /// <summary>
        /// <para lang="en">text box of interval form bottom</para>
        /// <para lang="ja">Interval From Bottom 用テキストボックス</para>
        /// </summary>
        private TextBoxWithHeadline textBoxIntervalFromBottom;

        /// <summary>
        /// <para lang="en">flat combo box of floor selecting</para>
        /// <para lang="ja">階選択用フラットコンボボックス</para>
        /// </summary>
        private FlatComboBox flatComboBoxFL;

        /// <summary>
        /// <para lang="en">group box</para>
        /// <para lang="ja">グループボックス名</para>
        /// </summary>
        private GroupBox groupBox1;

        /// <summary>
        /// <para lang="en">vertical alignment rigth bottom button</para>
        /// <para lang="ja">縦の配置の右下ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVRightBottom;

        /// <summary>
        /// <para lang="en">vertical alignment center button</para>
        /// <para lang="ja">縦の配置の中央ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVCenter;

        /// <summary>
        /// <para lang="en">vertical alignment bottom button</para>
        /// <para lang="ja">縦の配置の下ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVBottom;

        /// <summary>
        /// <para lang="en">vertical alignment left top button</para>
        /// <para lang="ja">縦の配置の左上ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVLeftTop;

        /// <summary>
        /// <para lang="en">vertical alignment left bottom button</para>
        /// <para lang="ja">縦の配置の左下ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVLeftBottom;

        /// <summary>
        /// <para lang="en">vertical alignment top button</para>
        /// <para lang="ja">縦の配置の上ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVTop;

        /// <summary>
        /// <para lang="en">vertical alignment right button</para>
        /// <para lang="ja">縦の配置の右ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVRight;

        /// <summary>
        /// <para lang="en">vertical alignment right top button</para>
        /// <para lang="ja">縦の配置の右上ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVRightTop;

        /// <summary>
        /// <para lang="en">vertical alignment left button</para>
        /// <para lang="ja">縦の配置の左ボタン</para>
        /// </summary>
        private FlatButton buttonAlignVLeft;

        /// <summary>
        /// <para lang="en">flag of started</para>
        /// <para lang="ja">開始したフラグ</para>
        /// </summary>
        private bool bStarted;

        /// <summary>
        /// <para lang="en">Initializes a new instance of the RoofCreateContextPanel class</para>
        /// <para lang="ja">RoofCreateContextPanel クラスの新しいインスタンスを初期化します</para>
        /// </summary>
        /// <param name="panel">
        /// <para lang="en">user interface</para>
        /// <para lang="ja">ユーザインタフェース</para>
        /// </param>
        public RoofCreateContextPanel(RoofCreatePanel panel)
        {
            // If any step of construction throws, the half-built control is disposed here and the
            // exception is rethrown. Without this, window handles and child controls made by
            // InitializeComponent would stay alive with no owner to release them.
            try { 
                // Controls must exist before DpiHelper adjusts their font and before InitParam
                // writes values into them, so this call comes first.
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                // initialized
                this.bStarted = false;

                // preset user interface
                this.panel = panel;

                // setting parameter
                this.InitParam();
            } catch {
                // This calls base.Dispose directly rather than the override, so the components
                // container is not disposed on this path.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// <para lang="en">Clean up any resources being used.</para>
        /// <para lang="ja">使用中のリソースをすべてクリーンアップします。</para>
        /// </summary>
        /// <param name="disposing">
        /// <para lang="en">true if managed resources should be disposed; otherwise, false.</para>
        /// <para lang="ja">マネージ リソースを破棄する場合は true。破棄しない場合は false を指定。</para>
        /// </param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure the base control is still disposed when disposing
                // the components container throws.
                try
                {
                    // components stays null unless something assigns it. InitializeComponent never
                    // creates it, so the null check is required.
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // On the finalizer path only the base class is called, because managed child
                // objects may already have been collected.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// <para lang="en">Initializes the controls of this panel.</para>
        /// <para lang="ja">このパネルのコントロールを初期化します。</para>
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoofCreateContextPanel));
            this.radioTypeComboBox = new FlatComboBox();
            this.textBoxWidth = new TextBoxWithHeadline();
            this.textBoxHeight = new TextBoxWithHeadline();
            this.textBoxThickness = new TextBoxWithHeadline();
            this.textBoxIntervalFromBottom = new TextBoxWithHeadline();
            this.flatComboBoxFL = new FlatComboBox();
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
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioTypeComboBox
            // 
            this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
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
            this.radioTypeComboBox.SelectedChanged += new EventHandler(this.radioTypeComboBox_SelectedChanged);
            // 
            // textBoxWidth
            // 
            resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWidth.TextChanged += new EventHandler(this.textBoxWidth_TextChanged);
            // 
            // textBoxHeight
            // 
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxHeight.TextChanged += new EventHandler(this.textBoxHeight_TextChanged);
            // 
            // textBoxThickness
            // 
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxThickness.TextChanged += new EventHandler(this.textBoxThickness_TextChanged);
            // 
            // textBoxIntervalFromBottom
            // 
            resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
            this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
            this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxIntervalFromBottom.TextChanged += new EventHandler(this.textBoxIntervalFromBottom_TextChanged);
            // 
            // flatComboBoxFL
            // 
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            this.flatComboBoxFL.SelectedChanged += new EventHandler(this.flatComboBoxFL_SelectedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonAlignVRightBottom
            // 
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.Click += new EventHandler(this.buttonAlignVRightBottom_Click);
            // 
            // buttonAlignVCenter
            // 
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.Click += new EventHandler(this.buttonAlignVCenter_Click);
            // 
            // buttonAlignVBottom
            // 
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.Click += new EventHandler(this.buttonAlignVBottom_Click);
            // 
            // buttonAlignVLeftTop
            // 
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.Click += new EventHandler(this.buttonAlignVLeftTop_Click);
            // 
            // buttonAlignVLeftBottom
            // 
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.Click += new EventHandler(this.buttonAlignVLeftBottom_Click);
            // 
            // buttonAlignVTop
            // 
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.Click += new EventHandler(this.buttonAlignVTop_Click);
            // 
            // buttonAlignVRight
            // 
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.Click += new EventHandler(this.buttonAlignVRight_Click);
            // 
            // buttonAlignVRightTop
            // 
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.Click += new EventHandler(this.buttonAlignVRightTop_Click);
            // 
            // buttonAlignVLeft
            // 
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.Click += new EventHandler(this.buttonAlignVLeft_Click);
            // 
            // RoofCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxIntervalFromBottom);
            this.Controls.Add(this.flatComboBoxFL);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.textBoxHeight);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "RoofCreateContextPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// <para lang="en">Move focus by enter key.</para>
        /// <para lang="ja">Enterキーを使用してフォーカスを移動します。</para>
        /// </summary>
        /// <param name="list">
        /// <para lang="en">list of control</para>
        /// <para lang="ja">コントロールのリスト</para>
        /// </param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through height, width and thickness in this order, all in group 0.
            // The interval text box and the floor combo box are not part of the Enter key chain.
            list.Add(this.textBoxHeight, 0);
            list.Add(this.textBoxWidth, 0);
            list.Add(this.textBoxThickness, 0);
        }

        /// <summary>
        /// <para lang="en">setting parameter</para>
        /// <para lang="ja">パラメータの設定</para>
        /// </summary>
        private void InitParam()
        {
            int selectFloorCount;

            // With no panel, every control keeps its designer default. bStarted is still set to
            // true below, but each handler checks panel for null before writing, so nothing is
            // passed on.
            if (this.panel != null)
            {
                // The floor list is filled only when a floor setting exists and has at least one
                // floor. Otherwise flatComboBoxFL stays empty.
                if (this.panel.floorHeightSetting != null && this.panel.floorHeightSetting.FloorCount > 0)
                {
                    FloorHeightSetting floorHeightSetting = this.panel.floorHeightSetting;
                    this.flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());

                    // CurrentFloorNo is mapped to a list index by counting from the end of the
                    // names array. For example, with FloorCount 5 and CurrentFloorNo 1, the offset
                    // is -2 - 1 = -3, and the index is 5 + (-3) = 2.
                    int currentFloorNo = -2 - this.panel.floorHeightSetting.CurrentFloorNo;
                    selectFloorCount = this.panel.floorHeightSetting.FloorCount + currentFloorNo;
                    // A negative result is clamped to 0, so the first name is selected when the
                    // computed index falls before the list. For example, with FloorCount 2 and
                    // CurrentFloorNo 3, the result is 2 - 5 = -3, which becomes 0.
                    selectFloorCount = (selectFloorCount >= 0) ? selectFloorCount : 0;
                    this.flatComboBoxFL.Selected = selectFloorCount;
                }
                // RadioType is an index into the four items of radioTypeComboBox in the order
                // given by ItemImageKeyArray. SetControlEnabled relies on that same order.
                this.radioTypeComboBox.Selected = this.panel.RadioType;
                this.textBoxHeight.ValueDouble = this.panel.Height;
                this.textBoxWidth.ValueDouble = this.panel.Width;
                this.textBoxThickness.ValueDouble = this.panel.Thickness;
                this.textBoxIntervalFromBottom.ValueDouble = this.panel.IntervalFromBottom;
                // The panel's SelectedFloor is applied after the computed index, so the panel's
                // value is the one the combo box finally shows.
                this.flatComboBoxFL.Selected = this.panel.SelectedFloor;

                // All nine alignment buttons are cleared first, so exactly one is checked after
                // the switch.
                this.buttonAlignVLeftTop.Checked = false;
                this.buttonAlignVTop.Checked = false;
                this.buttonAlignVRightTop.Checked = false;
                this.buttonAlignVLeft.Checked = false;
                this.buttonAlignVCenter.Checked = false;
                this.buttonAlignVRight.Checked = false;
                this.buttonAlignVLeftBottom.Checked = false;
                this.buttonAlignVBottom.Checked = false;
                this.buttonAlignVRightBottom.Checked = false;
                switch (this.panel.Position)
                {
                    case Alignment.LeftTop:
                    // Any Position value outside the nine listed cases is shown as top left.
                    default:
                        this.buttonAlignVLeftTop.Checked = true;
                        break;
                    case Alignment.Top:
                        this.buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.RightTop:
                        this.buttonAlignVRightTop.Checked = true;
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
                    case Alignment.LeftBottom:
                        this.buttonAlignVLeftBottom.Checked = true;
                        break;
                    case Alignment.Bottom:
                        this.buttonAlignVBottom.Checked = true;
                        break;
                    case Alignment.RightBottom:
                        this.buttonAlignVRightBottom.Checked = true;
                        break;
                }
    
                // Enabling depends on the type selection that was just applied, so this call has
                // to come after RadioType is set.
                this.SetControlEnabled();
            }

            // started
            this.bStarted = true;
        }

        /// <summary>
        /// <para lang="en">set control enabled</para>
        /// <para lang="ja">コントロールの使用許可を設定</para>
        /// </summary>
        private void SetControlEnabled()
        {
            // These case numbers must match the item order in radioTypeComboBox.ItemImageKeyArray.
            // Reordering that array without updating these cases would enable the wrong inputs.
            switch(this.radioTypeComboBox.Selected)
            {
                case 0:		// RectangleTwoPoints
                case 2:		// RectangleFourPoints
                case 3:		// PolyfaceFreePoints
                    // For the point-picked types, height, width and the anchor group are disabled,
                    // because the shape comes from the picked points. Thickness, interval from
                    // bottom and floor stay enabled for every type.
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.groupBox1.Enabled = false;
                    break;

                // Only the center-based type takes a typed height and width and an anchor point.
                case 1:     // CubeCenter
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.groupBox1.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when a radio type is changed.</para>
        /// <para lang="ja">ラジオ対象の種類を変更すると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Events raised while InitParam fills the controls are ignored here, so the panel is
            // not written while it is being read.
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The panel is updated before the controls are enabled or disabled, so both
                    // reflect the same type.
                    this.panel.RadioType = this.radioTypeComboBox.Selected;
                    this.SetControlEnabled();
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when a height of box is changed.</para>
        /// <para lang="ja">Boxの高さを変更すると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void textBoxHeight_TextChanged(object sender, EventArgs e)
        {
            // Each text change is passed on at once, including intermediate values while the user
            // is still typing. The value sent is whatever ValueDouble yields for the current text.
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The height is forwarded even when the text box is disabled for the current
                    // roof type.
                    this.panel.Height = this.textBoxHeight.ValueDouble;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when a width of box is changed.</para>
        /// <para lang="ja">Boxの幅を変更すると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void textBoxWidth_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The width is forwarded even when the text box is disabled for the current
                    // roof type.
                    this.panel.Width = this.textBoxWidth.ValueDouble;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when a thickness of box is changed.</para>
        /// <para lang="ja">Boxの厚さを変更すると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void textBoxThickness_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // Thickness applies to every roof type, so its box is never disabled.
                    this.panel.Thickness = this.textBoxThickness.ValueDouble;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when an interval from bottom is changed.</para>
        /// <para lang="ja">下端からの間隔を変更すると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void textBoxIntervalFromBottom_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The interval from bottom is forwarded on every text change, like the other
                    // dimensions.
                    this.panel.IntervalFromBottom = this.textBoxIntervalFromBottom.ValueDouble;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when a selected floor is changed.</para>
        /// <para lang="ja">選択された階を変更すると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The combo box index is stored as SelectedFloor, which InitParam reads back
                    // as the same index the next time the panel is built.
                    this.panel.SelectedFloor = this.flatComboBoxFL.Selected;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment left top button is clicked.</para>
        /// <para lang="ja">左上ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVLeftTop_Click(object sender, EventArgs e)
        {
            // The nine buttons act as one radio group. Each click handler checks its own button
            // and clears the other eight, so exactly one stays checked.
            this.buttonAlignVLeftTop.Checked = true;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            // The checked state changes even before startup, but the Position is passed to the
            // panel only once bStarted is true.
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.LeftTop;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment top button is clicked.</para>
        /// <para lang="ja">上ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVTop_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule as the top left handler, with the top
            // center button checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Top;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment right top button is clicked.</para>
        /// <para lang="ja">右上ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVRightTop_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule, with the top right button checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.RightTop;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment left button is clicked.</para>
        /// <para lang="ja">左ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVLeft_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule, with the middle left button checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Left;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment center button is clicked.</para>
        /// <para lang="ja">中央ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVCenter_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule, with the center button checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Center;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment right button is clicked.</para>
        /// <para lang="ja">右ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVRight_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule, with the middle right button
            // checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Right;
                }
            }
        }

        
        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment left bottom button is clicked.</para>
        /// <para lang="ja">左下ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule, with the bottom left button checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.LeftBottom;
                }
            }
        }

        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment bottom button is clicked.</para>
        /// <para lang="ja">下ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVBottom_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule, with the bottom center button
            // checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.Bottom;
                }
            }
        }


        /// <summary>
        /// <para lang="en">Occurs when the vertical alignment right bottom button is clicked.</para>
        /// <para lang="ja">右下ボタンをクリックすると発生します。</para>
        /// </summary>
        /// <param name="sender">
        /// <para lang="en">source of the event.</para>
        /// <para lang="ja">イベントのソース。</para>
        /// </param>
        /// <param name="e">
        /// <para lang="en">event data.</para>
        /// <para lang="ja">イベント データ。</para>
        /// </param>
        private void buttonAlignVRightBottom_Click(object sender, EventArgs e)
        {
            // This handler follows the same radio-group rule, with the bottom right button
            // checked.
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
                if (this.panel != null)
                {
                    this.panel.Position = Alignment.RightBottom;
                }
            }
        }
    }
}
