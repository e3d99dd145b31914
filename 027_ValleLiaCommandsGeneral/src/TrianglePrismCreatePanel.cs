/*
 * A WinForms panel that collects the settings for creating a triangular prism: base length,
 * height, depth and gap in four numeric text boxes, and a two-item image combo box that picks the
 * drawing method. AcquireParameters fills the controls from the shared Parameters store using the
 * "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.*" keys, UpdateParameters writes them back
 * under the same keys, and CheckParameters validates them. Selecting index 1 enables base length,
 * height and gap, while index 0 disables them. Edits are reported through two events: RadioChanged
 * when the combo selection changes, and ParamChanged when a text box loses focus.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General
{
    public class TrianglePrismCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineDepth;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineBaseLength;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHeight;

        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineGap;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Each Enter handler overwrites this with the text of the box gaining focus, so it always
        /// holds the text of the most recently entered box.
        /// </summary>
        private string textBak;
        private double diameterBak = 0;
        /// <summary>
        /// Not bound to any control; it only travels between the Parameters store and the
        /// ArrBasePosition property, with a default of 0.
        /// </summary>
        private int arrBasePosition = 0;

        public TrianglePrismCreatePanel()
        {
            // この呼び出しは、Windows フォーム デザイナで必要です。
            InitializeComponent();

            // Runs after InitializeComponent, so the controls already exist when the default font
            // is applied.
            DpiHelper.SetupDefaultFont(this);

            this.Text = "作図方法";
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        new private void Dispose()
        {
            // This is reached only from Dispose(bool) when disposing is true. The designer
            // container may be null if no components were registered, which is why it is checked
            // first.
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrianglePrismCreatePanel));
            this.textBoxWithHeadlineDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineBaseLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBoxWithHeadlineGap = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.textBoxWithHeadlineDepth, "textBoxWithHeadlineDepth");
            this.textBoxWithHeadlineDepth.Name = "textBoxWithHeadlineDepth";
            this.textBoxWithHeadlineDepth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineDepth.Enter += new System.EventHandler(this.textBoxWithHeadlineDepth_Enter);
            this.textBoxWithHeadlineDepth.Leave += new System.EventHandler(this.textBoxWithHeadlineDepth_Leave);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineBaseLength);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineDepth);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
            this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
            this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
            this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
            resources.ApplyResources(this.textBoxWithHeadlineBaseLength, "textBoxWithHeadlineBaseLength");
            this.textBoxWithHeadlineBaseLength.Name = "textBoxWithHeadlineBaseLength";
            this.textBoxWithHeadlineBaseLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineBaseLength.Enter += new System.EventHandler(this.textBoxWithHeadlineBaseLength_Enter);
            this.textBoxWithHeadlineBaseLength.Leave += new System.EventHandler(this.textBoxWithHeadlineBaseLength_Leave);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioTypeComboBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ReadOnly;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "TriangleThreePoint",
        "TriangleOnePoint"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.textBoxWithHeadlineGap);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            resources.ApplyResources(this.textBoxWithHeadlineGap, "textBoxWithHeadlineGap");
            this.textBoxWithHeadlineGap.Name = "textBoxWithHeadlineGap";
            this.textBoxWithHeadlineGap.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineGap.Enter += new System.EventHandler(this.textBoxWithHeadlineGap_Enter);
            this.textBoxWithHeadlineGap.Leave += new System.EventHandler(this.textBoxWithHeadlineGap_Leave);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "TrianglePrismCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Raised by radioTypeComboBox_SelectedChanged, with this panel as the sender.
        /// </summary>
        public virtual event EventHandler RadioChanged;
        protected virtual void raise_RadioChanged(object sender, EventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler handler = this.RadioChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raised on every Leave of the four text boxes, whether or not the text changed. The text
        /// box itself is the sender, so handlers can tell which value was edited.
        /// </summary>
        public virtual event EventHandler ParamChanged;
        protected virtual void raise_ParamChanged(object sender, EventArgs e)
        {
            EventHandler handler = this.ParamChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 作図方法種別値の取得、設定
        /// </summary>
        public virtual int ProcessType
        {
            get
            {
                // Returns the combo's selected index; with the two designer-defined items this is
                // 0 or 1.
                int retInt = this.radioTypeComboBox.Selected;
                // Keeps the panel reachable until the value has been read. Most members here end
                // with the same call.
                GC.KeepAlive(this);
                return (retInt);
            }
            set
            {
                this.radioTypeComboBox.Selected = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        public virtual int ArrBasePosition
        {
            get
            {
                return (this.arrBasePosition);
            }
            set
            {
                this.arrBasePosition = value;
            }
        }

        public double BaseLength
        {
            get
            {
                double retVal = this.textBoxWithHeadlineBaseLength.ValueDouble;
                GC.KeepAlive(this);
                return (retVal);
            }
            set
            {
                this.textBoxWithHeadlineBaseLength.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Declared without "new", so it hides Control.Height. Code that holds this panel as a
        /// Control or UserControl gets the pixel height, while code that holds it as
        /// TrianglePrismCreatePanel gets the triangle height.
        /// </summary>
        public double Height
        {
            get
            {
                double retVal = this.textBoxWithHeadlineHeight.ValueDouble;
                GC.KeepAlive(this);
                return (retVal);
            }
            set
            {
                this.textBoxWithHeadlineHeight.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double Gap
        {
            get
            {
                double retVal = this.textBoxWithHeadlineGap.ValueDouble;
                GC.KeepAlive(this);
                return (retVal);
            }
            set
            {
                this.textBoxWithHeadlineGap.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double Depth
        {
            get
            {
                double retVal = this.textBoxWithHeadlineDepth.ValueDouble;
                GC.KeepAlive(this);
                return (retVal);
            }
            set
            {
                this.textBoxWithHeadlineDepth.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ｺﾏﾝﾄﾞﾊﾟﾗﾒｰﾀ取得処理(ICommandChildPanel)
        /// </summary>
        public virtual void AcquireParameters()
        {
            string cmdKey;
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.ProcessType";
            // The defaults are type 0, position 0, 1000.0 for base length, height and depth, and
            // 0.0 for gap.
            this.ProcessType = Parameters.GetInt32(cmdKey, 0);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.ArrBasePosition";
            this.ArrBasePosition = Parameters.GetInt32(cmdKey, 0);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.BaseLength";
            this.BaseLength = Parameters.GetDouble(cmdKey, 1000.0);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.Height";
            this.Height = Parameters.GetDouble(cmdKey, 1000.0);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.Depth";
            this.Depth = Parameters.GetDouble(cmdKey, 1000.0);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.Gap";
            this.Gap = Parameters.GetDouble(cmdKey, 0.0);

            // Enables or disables the boxes to match the loaded type. For example, a stored type 0
            // disables base length, height and gap. Unlike radioTypeComboBox_SelectedChanged, this
            // code leaves depth's enabled state untouched.
            bool editable = (this.ProcessType == 1);
            this.textBoxWithHeadlineBaseLength.Enabled = editable;
            this.textBoxWithHeadlineHeight.Enabled = editable;
            this.textBoxWithHeadlineGap.Enabled = editable;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ｺﾏﾝﾄﾞﾊﾟﾗﾒｰﾀ保存処理(ICommandChildPanel)
        /// </summary>
        public virtual void UpdateParameters()
        {
            string cmdKey;
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.ProcessType";
            // These keys must match those in AcquireParameters. The values are written without
            // calling CheckParameters, so any current value is saved as it is.
            Parameters.set_Int32(cmdKey, this.ProcessType);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.ArrBasePosition";
            Parameters.set_Int32(cmdKey, this.ArrBasePosition);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.BaseLength";
            Parameters.set_Double(cmdKey, this.BaseLength);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.Height";
            Parameters.set_Double(cmdKey, this.Height);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.Depth";
            Parameters.set_Double(cmdKey, this.Depth);
            cmdKey = "CmdPanel.General.Figure3DCreatePanel.TrianglePrism.Gap";
            Parameters.set_Double(cmdKey, this.Gap);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ﾊﾟﾗﾒｰﾀ正当性ﾁｪｯｸ処理
        /// </summary>
        ///<returns>正当性ﾁｪｯｸ結果</returns>
        public virtual bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            // Checks every rule instead of stopping at the first failure, so errs collects all
            // messages. A null errs just returns the result.
            bool retVal = true;

            // Base length and height are checked only for type 1, the case in which their boxes
            // are enabled. A value of 0.005 fails the check and 0.01 passes.
            if (this.ProcessType == 1)
            {
                if (this.BaseLength < 0.01)
                {
                    retVal = false;
                    if (errs != null)
                    {
                        errs.Add("横に0以下の数値は指定できません");
                    }
                }
                if (this.Height < 0.01)
                {
                    retVal = false;
                    if (errs != null)
                    {
                        errs.Add("縦に0以下の数値は指定できません");
                    }
                }
            }
            // Depth is checked for both types. Gap is never checked, so any gap value, including a
            // negative one, is accepted.
            if (this.Depth < 0.01)
            {
                retVal = false;
                if (errs != null)
                {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }
            GC.KeepAlive(this);
            return (retVal);
        }

        /// <summary>
        /// Enter押下時のフォーカス移動に参加するコントロールのリストへUserControl 内のコントロールを登録する
        /// </summary>
        /// <param name="list"></param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Registers the four text boxes in the order base length, height, depth, gap, each
            // with the same second argument 0. The combo box is not registered.
            list.Add(this.textBoxWithHeadlineBaseLength, 0);
            list.Add(this.textBoxWithHeadlineHeight, 0);
            list.Add(this.textBoxWithHeadlineDepth, 0);
            list.Add(this.textBoxWithHeadlineGap, 0);
            GC.KeepAlive(this);
        }

        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            bool editable;

            // Index 1 enables the three boxes and index 0 disables them.
            editable = (this.radioTypeComboBox.Selected == 1);
            this.textBoxWithHeadlineBaseLength.Enabled = editable;
            this.textBoxWithHeadlineHeight.Enabled = editable;
            this.textBoxWithHeadlineGap.Enabled = editable;

            // Depth stays enabled for both drawing methods.
            this.textBoxWithHeadlineDepth.Enabled = true;
            // Raised after the enabled states are updated, so handlers see the new state.
            raise_RadioChanged(this, e);
        }

        private void textBoxWithHeadlineBaseLength_Enter(object sender, System.EventArgs e)
        {
            // Records the text on entry; the matching Leave handler does not compare against it.
            this.textBak = this.textBoxWithHeadlineBaseLength.Text;
            GC.KeepAlive(this);
        }

        private void textBoxWithHeadlineBaseLength_Leave(object sender, System.EventArgs e)
        {
            // The text box is passed as the sender instead of the panel, so ParamChanged handlers
            // can identify the field.
            raise_ParamChanged(this.textBoxWithHeadlineBaseLength, e);
        }

        private void textBoxWithHeadlineHeight_Enter(object sender, System.EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineHeight.Text;
            GC.KeepAlive(this);
        }

        private void textBoxWithHeadlineHeight_Leave(object sender, System.EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineHeight, e);
        }

        private void textBoxWithHeadlineDepth_Enter(object sender, System.EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineDepth.Text;
            GC.KeepAlive(this);
        }

        private void textBoxWithHeadlineDepth_Leave(object sender, System.EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineDepth, e);
        }

        private void textBoxWithHeadlineGap_Enter(object sender, System.EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineGap.Text;
            GC.KeepAlive(this);
        }

        private void textBoxWithHeadlineGap_Leave(object sender, System.EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineGap, e);
        }

        /// <summary>
        /// Disposing the designer container happens only when disposing is true; the base cleanup
        /// runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
