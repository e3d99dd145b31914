/*
 * A WinForms panel that lets the user edit seven stored settings, grouped into line settings and
 * arc settings, and keeps them in the application's Parameters store. AcquireParameters reads each
 * stored value through the accessor properties and puts it in its text box. UpdateParameters
 * writes the text box values back under the same keys. The getters and the setters use the same
 * key strings, so a value saved by UpdateParameters is read back by the next AcquireParameters.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Common
{
    public class AdjustConnectQualityPanel : UserControl, ICommandChildPanel
    {
        private Label label1;
        private GroupBox groupBox1;
        private TextBoxWithHeadline textBoxLineLength;
        private TextBoxWithHeadline textBoxArcMaximum;
        private TextBoxWithHeadline textBoxArcMinimum;
        private TextBoxWithHeadline textBoxArcAngle;
        private TextBoxWithHeadline textBoxArcEpsilon;
        private TextBoxWithHeadline textBoxLineAngle;
        private TextBoxWithHeadline textBoxLineEpsilon;
        private GroupBox groupBox2;
        /// <summary>
        /// Nothing in this class assigns this container, so it stays null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region 必要なメソッド

        public AdjustConnectQualityPanel()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the child controls already exist when the font is
            // set up.
            DpiHelper.SetupDefaultFont(this);

            Text = "精度";
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check matters because components is never assigned here; base.Dispose still
            // disposes the child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Captions and positions come from the resource file through ApplyResources. Layout stays
        /// suspended until every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdjustConnectQualityPanel));
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxLineAngle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxLineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxLineEpsilon = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxArcMaximum = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxArcMinimum = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxArcAngle = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxArcEpsilon = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.textBoxLineAngle);
            this.groupBox1.Controls.Add(this.textBoxLineLength);
            this.groupBox1.Controls.Add(this.textBoxLineEpsilon);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxLineAngle
            // 
            resources.ApplyResources(this.textBoxLineAngle, "textBoxLineAngle");
            this.textBoxLineAngle.Name = "textBoxLineAngle";
            this.textBoxLineAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxLineLength
            // 
            resources.ApplyResources(this.textBoxLineLength, "textBoxLineLength");
            this.textBoxLineLength.Name = "textBoxLineLength";
            this.textBoxLineLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxLineEpsilon
            // 
            resources.ApplyResources(this.textBoxLineEpsilon, "textBoxLineEpsilon");
            this.textBoxLineEpsilon.Name = "textBoxLineEpsilon";
            this.textBoxLineEpsilon.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBoxArcMaximum);
            this.groupBox2.Controls.Add(this.textBoxArcMinimum);
            this.groupBox2.Controls.Add(this.textBoxArcAngle);
            this.groupBox2.Controls.Add(this.textBoxArcEpsilon);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // textBoxArcMaximum
            // 
            resources.ApplyResources(this.textBoxArcMaximum, "textBoxArcMaximum");
            this.textBoxArcMaximum.Name = "textBoxArcMaximum";
            this.textBoxArcMaximum.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // textBoxArcMinimum
            // 
            resources.ApplyResources(this.textBoxArcMinimum, "textBoxArcMinimum");
            this.textBoxArcMinimum.Name = "textBoxArcMinimum";
            this.textBoxArcMinimum.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // textBoxArcAngle
            // 
            resources.ApplyResources(this.textBoxArcAngle, "textBoxArcAngle");
            this.textBoxArcAngle.Name = "textBoxArcAngle";
            this.textBoxArcAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxArcEpsilon
            // 
            resources.ApplyResources(this.textBoxArcEpsilon, "textBoxArcEpsilon");
            this.textBoxArcEpsilon.Name = "textBoxArcEpsilon";
            this.textBoxArcEpsilon.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // AdjustConnectQualityPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Name = "AdjustConnectQualityPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Parameters accessors

        /// <summary>
        /// Each accessor reads the key built from the panel name and the text box name. The second
        /// argument is the default passed to the getter, for example 0.1 here.
        /// </summary>
        public double LineLength
        {
            get { return Parameters.GetDouble("CmdPanel.Common.AdjustConnectQualityPanel.textBoxLineLength", 0.1); }
        }

        public double LineAngle
        {
            get { return Parameters.GetDouble("CmdPanel.Common.AdjustConnectQualityPanel.textBoxLineAngle", 5.0); }
        }

        public double LineEpsilon
        {
            get { return Parameters.GetDouble("CmdPanel.Common.AdjustConnectQualityPanel.textBoxLineEpsilon", 0.05); }
        }

        /// <summary>
        /// The two arc count settings are read with GetInt32, which matches the Integer value type
        /// of their boxes. Their defaults are 120 and 3.
        /// </summary>
        public int ArcMaximum
        {
            get { return Parameters.GetInt32("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcMaximum", 120); }
        }

        public int ArcMinimum
        {
            get { return Parameters.GetInt32("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcMinimum", 3); }
        }

        public double ArcAngle
        {
            get { return Parameters.GetDouble("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcAngle", 45.0); }
        }

        public double ArcEpsilon
        {
            get { return Parameters.GetDouble("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcEpsilon", 0.01); }
        }
        #endregion

        #region Extends for Controls
        public event EventHandler AdjustConnectQualityPanel_TrackBarSeidoValueChanged;
        #endregion

        #region ICommandChildPanel
        /// <summary>
        /// If UpdateParameters runs before this, the boxes still hold their designer values, and
        /// those values would overwrite the stored ones.
        /// </summary>
        public virtual void AcquireParameters()
        {
            textBoxLineLength.ValueDouble = LineLength;
            textBoxLineAngle.ValueDouble = LineAngle;
            textBoxLineEpsilon.ValueDouble = LineEpsilon;
            textBoxArcMaximum.ValueInteger = ArcMaximum;
            textBoxArcMinimum.ValueInteger = ArcMinimum;
            textBoxArcAngle.ValueDouble = ArcAngle;
            textBoxArcEpsilon.ValueDouble = ArcEpsilon;
        }

        /// <summary>
        /// Each key must match its getter exactly. If a key differs, the getter would go on
        /// returning its default.
        /// </summary>
        public virtual void UpdateParameters()
        {
            Parameters.set_Double("CmdPanel.Common.AdjustConnectQualityPanel.textBoxLineLength", textBoxLineLength.ValueDouble);
            Parameters.set_Double("CmdPanel.Common.AdjustConnectQualityPanel.textBoxLineAngle", textBoxLineAngle.ValueDouble);
            Parameters.set_Double("CmdPanel.Common.AdjustConnectQualityPanel.textBoxLineEpsilon", textBoxLineEpsilon.ValueDouble);
            Parameters.set_Int32("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcMaximum", textBoxArcMaximum.ValueInteger);
            Parameters.set_Int32("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcMinimum", textBoxArcMinimum.ValueInteger);
            Parameters.set_Double("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcAngle", textBoxArcAngle.ValueDouble);
            Parameters.set_Double("CmdPanel.Common.AdjustConnectQualityPanel.textBoxArcEpsilon", textBoxArcEpsilon.ValueDouble);
        }
        #endregion
    }
}
