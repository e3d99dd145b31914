/*
 * A WinForms panel holding width and height counts (choices 1 to 10), a point-mode check box, an
 * equalizing check box enabled only in point mode, a button that swaps the two counts, and a
 * narrow-down button. AcquireParameters loads the values from Parameters with defaults 3, 3, false
 * and false. UpdateParameters writes them back under the same keys. A panel can also mirror
 * another: InitContextPanel copies that panel's values and remembers it, and after that each
 * change made here is pushed to it instead of raising ChangePanel or PointModeClick.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using System.ComponentModel;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配置方法のパネル。
    /// またコマンドツールパネルにもなります。
    /// </summary>
    public class RealignmentPartsPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ComboBoxWithHeadline heightComboBoxWithHeadline;
        private ComboBoxWithHeadline widthComboBoxWithHeadline;
        private System.Windows.Forms.CheckBox pointCheckBox;
        private System.Windows.Forms.CheckBox checkBoxEqualizing;
        private FlatButton whChangeButton;
        private CommandButton narrowDownButton;
        private System.ComponentModel.Container components;

        /// <summary>
        /// このコンテキストリボンが現在のアクティブなコントロールだった場合には、
        /// リボンをセットしておいて、プロパティが変更されと変更する。
        /// </summary>
        private RealignmentPartsPanel contextRibbon;

        /// <summary>
        /// 抽象化したRibbonが変更されたら発生する。
        /// </summary>
        public event System.EventHandler ChangePanel;

        /// <summary>
        /// Raised instead of ChangePanel when the point-mode check box changes on a panel that
        /// mirrors no other panel.
        /// </summary>
        public event EventHandler PointModeClick;

        /// <summary>
        /// リボンのボタンがクリックされた場合に呼ばれるイベント。
        /// これはコンテクストリボンになった場合にだけ呼ばれる。
        /// </summary>
        public event System.EventHandler Context_ButtonClick;

        /// <summary>
        /// The constructor.
        /// </summary>
        public RealignmentPartsPanel()
        {
            // If any setup step throws, the finally block disposes the partly built control before
            // the exception propagates.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.contextRibbon = null;

                this.Text = "配置方法";

                // Fills both lists with the choices 1 to 10.
                for (int i = 1; i <= 10; i++)
                {
                    this.heightComboBoxWithHeadline.Items.Add(i);
                    this.widthComboBoxWithHeadline.Items.Add(i);
                }

                ValleLia.Application.ToolTip.Set(this.whChangeButton,
                    "RealignmentParts.WHChange",
                    2);
                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }

        }


        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void Dispose(bool also_managed)
        {
            // base.Dispose(true) runs in the finally block even if disposing the components
            // throws.
            if (also_managed)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            { base.Dispose(false); }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RealignmentPartsPanel));
            this.pointCheckBox = new System.Windows.Forms.CheckBox();
            this.checkBoxEqualizing = new System.Windows.Forms.CheckBox();
            this.whChangeButton = new ValleLia.Forms.Controls.FlatButton();
            this.widthComboBoxWithHeadline = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.heightComboBoxWithHeadline = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.narrowDownButton = new ValleLia.Forms.Controls.CommandButton();
            this.SuspendLayout();
            // 
            // pointCheckBox
            // 
            resources.ApplyResources(this.pointCheckBox, "pointCheckBox");
            this.pointCheckBox.Name = "pointCheckBox";
            this.pointCheckBox.UseVisualStyleBackColor = true;
            this.pointCheckBox.CheckedChanged += new System.EventHandler(this.pointCheckBox_CheckedChanged);
            // 
            // checkBoxEqualizing
            // 
            resources.ApplyResources(this.checkBoxEqualizing, "checkBoxEqualizing");
            this.checkBoxEqualizing.Name = "checkBoxEqualizing";
            this.checkBoxEqualizing.UseVisualStyleBackColor = true;
            this.checkBoxEqualizing.CheckedChanged += new System.EventHandler(this.checkBoxEqualizing_CheckedChanged);
            // 
            // whChangeButton
            // 
            resources.ApplyResources(this.whChangeButton, "whChangeButton");
            this.whChangeButton.ButtonImageKey = "WHChange";
            this.whChangeButton.FlatStyle = false;
            this.whChangeButton.Name = "whChangeButton";
            this.whChangeButton.ShowImage = true;
            this.whChangeButton.ShowText = false;
            this.whChangeButton.ButtonClick += new System.EventHandler(this.whChangeButton_ButtonClick);
            // 
            // widthComboBoxWithHeadline
            // 
            resources.ApplyResources(this.widthComboBoxWithHeadline, "widthComboBoxWithHeadline");
            this.widthComboBoxWithHeadline.Name = "widthComboBoxWithHeadline";
            this.widthComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.widthComboBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.widthComboBoxWithHeadline.TextChanged += new System.EventHandler(this.widthComboBoxWithHeadline_TextChanged);
            this.widthComboBoxWithHeadline.SelectedIndexChanged += new System.EventHandler(this.widthComboBoxWithHeadline_SelectedIndexChanged);
            // 
            // heightComboBoxWithHeadline
            // 
            resources.ApplyResources(this.heightComboBoxWithHeadline, "heightComboBoxWithHeadline");
            this.heightComboBoxWithHeadline.Name = "heightComboBoxWithHeadline";
            this.heightComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.heightComboBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.heightComboBoxWithHeadline.TextChanged += new System.EventHandler(this.heightComboBoxWithHeadline_TextChanged);
            this.heightComboBoxWithHeadline.SelectedIndexChanged += new System.EventHandler(this.heightComboBoxWithHeadline_SelectedIndexChanged);
            // 
            // narrowDownButton
            // 
            resources.ApplyResources(this.narrowDownButton, "narrowDownButton");
            this.narrowDownButton.Command = "Cmd.Operation.NarrowDown";
            this.narrowDownButton.FlatStyle = false;
            this.narrowDownButton.Name = "narrowDownButton";
            this.narrowDownButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.narrowDownButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.narrowDownButton.ButtonClick += new System.EventHandler(this.narrowDownButton_ButtonClick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.narrowDownButton);
            this.Controls.Add(this.whChangeButton);
            this.Controls.Add(this.checkBoxEqualizing);
            this.Controls.Add(this.pointCheckBox);
            this.Controls.Add(this.widthComboBoxWithHeadline);
            this.Controls.Add(this.heightComboBoxWithHeadline);
            this.Name = "RealignmentPartsPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Component Designer generated code

        /// <summary>
        /// Reads and writes the combo box as an integer; setting it may raise the box's change
        /// events and so reach ChangePanel or the mirrored panel.
        /// </summary>
        public int WidthCount
        {
            get { int value = this.widthComboBoxWithHeadline.ValueInteger;
                GC.KeepAlive(this);
                return value; }
            set { this.widthComboBoxWithHeadline.ValueInteger = value;
                GC.KeepAlive(this); }
        }
        public int HeightCount
        {
            get { int value = this.heightComboBoxWithHeadline.ValueInteger;
                GC.KeepAlive(this);
                return value; }
            set { this.heightComboBoxWithHeadline.ValueInteger = value;
                GC.KeepAlive(this); }
        }
        public bool PointMode
        {
            get { bool value = this.pointCheckBox.Checked;
                GC.KeepAlive(this);
                return value; }
            set { this.pointCheckBox.Checked = value;
                GC.KeepAlive(this); }
        }
        /// <summary>
        /// Reads as false whenever PointMode is off, whatever the check box shows; the setter
        /// writes the check box directly, so a tick is kept while point mode is off.
        /// </summary>
        public bool Equalizing
        {
            get
            {
                if (!this.PointMode)
                {
                    return false;
                }
                bool value = this.checkBoxEqualizing.Checked;
                GC.KeepAlive(this);
                return value;
            }
            set { this.checkBoxEqualizing.Checked = value;
                GC.KeepAlive(this); }
        }

        public bool EnabledNarrowDownButton
        {
            get
            {
                bool value = this.narrowDownButton.Enabled;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.narrowDownButton.Enabled = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// パラメータから値を取得する
        /// </summary>
        ///
        public virtual void AcquireParameters()
        {
            string key;

            key = "CmdPanel.Facility.RealignmentPartsPanel.WidthCount";
            this.WidthCount = Parameters.GetInt32(key, 3);

            key = "CmdPanel.Facility.RealignmentPartsPanel.HeightCount";
            this.HeightCount = Parameters.GetInt32(key, 3);

            // PointMode is loaded before Equalizing and the enable state is synced last. Setting a
            // check box raises CheckedChanged when its value changes, so loading can notify the
            // listener or the mirrored panel.
            key = "CmdPanel.Facility.RealignmentPartsPanel.PointMode";
            this.PointMode = Parameters.GetBoolean(key, false);

            key = "CmdPanel.Facility.RealignmentPartsPanel.Equalizing";
            this.Equalizing = Parameters.GetBoolean(key, false);

            this.checkBoxEqualizing.Enabled = this.PointMode;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータへ値を設定する
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key;
            CheckBox checkBox;


            key = "CmdPanel.Facility.RealignmentPartsPanel.WidthCount";
            Parameters.set_Int32(key, this.WidthCount);

            key = "CmdPanel.Facility.RealignmentPartsPanel.HeightCount";
            Parameters.set_Int32(key, this.HeightCount);

            key = "CmdPanel.Facility.RealignmentPartsPanel.PointMode";
            Parameters.set_Boolean(key, this.PointMode);

            // The raw check box state is stored rather than Equalizing, which would save false
            // whenever point mode is off and lose the tick.
            checkBox = this.checkBoxEqualizing;
            key = "CmdPanel.Facility.RealignmentPartsPanel.Equalizing";
            Parameters.set_Boolean(key, checkBox.Checked);
            GC.KeepAlive(this);
        }

        #region ICommandContexRibbon インターフェイス

        /// <summary>
        /// コンテキストリボンの初期化。
        /// control は、このRibbonが現在アクティブなコントロールだった場合にこの
        /// RibbonのインスタンスがControlに渡される。
        /// </summary>
        /// <exclude />
        public void InitContextPanel(RealignmentPartsPanel control)
        {
            // The raw equalizing tick is copied for the same reason as in UpdateParameters.
            // contextRibbon is assigned last, so while it is still null, changes caused by this
            // copying raise this panel's own events instead of being pushed back to control.
            this.WidthCount = control.WidthCount;
            this.HeightCount = control.HeightCount;
            this.PointMode = control.PointMode;
            this.Equalizing = control.checkBoxEqualizing.Checked;
            this.EnabledNarrowDownButton = control.EnabledNarrowDownButton;
            this.checkBoxEqualizing.Enabled = this.PointMode;
            this.contextRibbon = control;
        }

        #endregion ICommandContexRibbon

        /// <summary>
        /// Pushes Equalizing, which is false while point mode is off, to the mirrored panel;
        /// otherwise it notifies through ChangePanel.
        /// </summary>
        private void checkBoxEqualizing_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.Equalizing = this.Equalizing;
            }
            else
            {
                this.ChangePanel?.Invoke(this, null);
            }

        }

        private void pointCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Keeps the equalizing box usable only in point mode, matching the Equalizing getter.
            this.checkBoxEqualizing.Enabled = this.PointMode;
            if (this.contextRibbon != null)
            {
                this.contextRibbon.PointMode = this.PointMode;
            }
            else
            {
                this.PointModeClick?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Both SelectedIndexChanged and TextChanged are handled for each box, so a change that
        /// raises both reaches the listener or the mirrored panel twice.
        /// </summary>
        private void heightComboBoxWithHeadline_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.HeightCount = this.HeightCount;
            }
            else
            {
                this.ChangePanel?.Invoke(this, null);
            }
        }

        private void heightComboBoxWithHeadline_TextChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.HeightCount = this.HeightCount;
            }
            else
            {
                this.ChangePanel?.Invoke(this, null);
            }
        }

        private void widthComboBoxWithHeadline_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.WidthCount = this.WidthCount;
            }
            else
            {
                this.ChangePanel?.Invoke(this, null);
            }
        }

        private void widthComboBoxWithHeadline_TextChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.WidthCount = this.WidthCount;
            }
            else
            {
                this.ChangePanel?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Swaps the texts through a temporary that holds the height text; each assignment that
        /// changes a box's text raises its TextChanged handler, so both counts are propagated.
        /// </summary>
        private void whChangeButton_ButtonClick(object sender, System.EventArgs e)
        {
            string width= this.heightComboBoxWithHeadline.Text;
            this.heightComboBoxWithHeadline.Text = this.widthComboBoxWithHeadline.Text;
            this.widthComboBoxWithHeadline.Text = width;
            GC.KeepAlive(this);
        }
        private void narrowDownButton_ButtonClick(object sender, EventArgs e)
        {
            // Only a panel that mirrors another and sits on a form closes that form; a panel that
            // mirrors no other does nothing here.
            if (this.contextRibbon != null && this.ParentForm != null)
            {
                this.ParentForm.Close();
            }
            GC.KeepAlive(this);
        }
    }
}
