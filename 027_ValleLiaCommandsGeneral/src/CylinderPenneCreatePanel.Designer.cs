using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    public class CylinderPenneCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHeight;
        private ValleLia.Forms.Controls.RadiusTextBox radiusTextBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineAngleOfLower;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineAngleOfUpper;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.ComponentModel.Container components = null;
        private string textBak;
        private double diameterBak;
        private int arrBasePosition;

        public virtual event EventHandler RadioChanged;
        public virtual event EventHandler ParamChanged;

        public CylinderPenneCreatePanel()
        {
            // この呼び出しはデザイナで必要です。
            InitializeComponent();

            //コントロールで使用するフォントを通常サイズにする
            DpiHelper.SetupDefaultFont(this);

            Text = "作図方法";
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderPenneCreatePanel));
            this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.textBoxWithHeadlineAngleOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineAngleOfUpper = new TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxWithHeadlineHeight
            // 
            resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
            this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
            this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
            this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
            // 
            // radiusTextBox
            // 
            resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.IsDiameter = true;
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 100D;
            this.radiusTextBox.Leave += new System.EventHandler(this.radiusTextBox_Leave);
            this.radiusTextBox.Enter += new System.EventHandler(this.radiusTextBox_Enter);
            //
            //textBoxWithHeadlineAngleOfLower
            //
            resources.ApplyResources(this.textBoxWithHeadlineAngleOfLower, "textBoxWithHeadlineAngleOfLower");
            this.textBoxWithHeadlineAngleOfLower.Name = "textBoxWithHeadlineAngleOfLower";
            this.textBoxWithHeadlineAngleOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxWithHeadlineAngleOfLower.Leave += new System.EventHandler(this.textBoxWithHeadlineAngleOfLower_Leave);
            this.textBoxWithHeadlineAngleOfLower.Enter += new System.EventHandler(this.textBoxWithHeadlineAngleOfLower_Enter);
            //
            //textBoxWithHeadlineAngleOfUpper
            //
            resources.ApplyResources(this.textBoxWithHeadlineAngleOfUpper, "textBoxWithHeadlineAngleOfUpper");
            this.textBoxWithHeadlineAngleOfUpper.Name = "textBoxWithHeadlineAngleOfUpper";
            this.textBoxWithHeadlineAngleOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxWithHeadlineAngleOfUpper.Leave += new System.EventHandler(this.textBoxWithHeadlineAngleOfUpper_Leave);
            this.textBoxWithHeadlineAngleOfUpper.Enter += new System.EventHandler(this.textBoxWithHeadlineAngleOfUpper_Enter);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radiusTextBox);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            //
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineAngleOfUpper);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineAngleOfLower);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "CylinderPenneCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        protected virtual void raise_RadioChanged(object value0, EventArgs value1)
        {
            var handler = RadioChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected virtual void raise_ParamChanged(object value0, EventArgs value1)
        {
            var handler = ParamChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public virtual int ProcessType
        {
            get
            {
                return (0);
            }
            set
            {
            }
        }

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

        public double Radius
        {
            get
            {
                return (this.radiusTextBox.Radius);
            }
            set
            {
                this.radiusTextBox.Radius = value;
            }
        }

        public double Height
        {
            get
            {
                return (this.textBoxWithHeadlineHeight.ValueDouble);
            }
            set
            {
                this.textBoxWithHeadlineHeight.ValueDouble = value;
            }
        }

        public double AngleOfUpper
        {
            get
            {
                return (this.textBoxWithHeadlineAngleOfUpper.ValueDouble);
            }
            set
            {
                this.textBoxWithHeadlineAngleOfUpper.ValueDouble = value;
            }
        }

        public double AngleOfLower
        {
            get
            {
                return (this.textBoxWithHeadlineAngleOfLower.ValueDouble);
            }
            set
            {
                this.textBoxWithHeadlineAngleOfLower.ValueDouble = value;
            }
        }

        public virtual void AcquireParameters()
        {
            string path;

            string IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.ArrBasePosition";
            this.ArrBasePosition = Parameters.GetInt32(IntStr, 0);
 
            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.EllipseRadiusX";
            this.Radius = Parameters.GetDouble(IntStr, 1000.0);

            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.Depth";
            this.Height = Parameters.GetDouble(IntStr, 1000.0);

            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.AngleOfUpper";
            this.AngleOfUpper = Parameters.GetDouble(IntStr, 30.0);

            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.AngleOfLower";
            this.AngleOfLower = Parameters.GetDouble(IntStr, 0.0);
 
            path = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.IsDiameter";
            this.radiusTextBox.IsDiameter = Parameters.get_Boolean(path);

        }

        public virtual void UpdateParameters()
        {
            string path;

            string IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.ArrBasePosition";
            Parameters.set_Int32(IntStr, this.ArrBasePosition);

            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.EllipseRadiusX";
            Parameters.set_Double(IntStr, this.Radius);

            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.Depth";
            Parameters.set_Double(IntStr, this.Height);

            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.AngleOfUpper";
            Parameters.set_Double(IntStr, this.AngleOfUpper);

            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.AngleOfLower";
            Parameters.set_Double(IntStr, this.AngleOfLower);
 
            path = "CmdPanel.General.Figure3DCreatePanel.CylinderPenne.IsDiameter";
            Parameters.set_Boolean(path, radiusTextBox.IsDiameter);
        }

        public virtual bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            bool result = true;

            //半径
            if (Radius < 0.01)
            {
                result = false;
                if (errs != null) errs.Add("直径、もしくは半径に0以下の数値は指定できません");
            }
            //高さ
            if (Height < 0.01)
            {
                result = false;
                if (errs != null) errs.Add("高さに0以下の数値は指定できません");
            }

            //傾斜角度がは60°以下であること
            if (System.Math.Abs(AngleOfLower) > 60.0)
            {
                result = false;
                if (errs != null) errs.Add("傾き角度に60より大きい数値は指定できません");
            }
            if (System.Math.Abs(AngleOfUpper) > 60.0)
            {
                result = false;
                if (errs != null) errs.Add("傾き角度に60より大きい数値は指定できません");
            }

            //傾斜角度の大きさより高さが大きいこと
            double a = ValleLia.Math.Angle.ToRadian(System.Math.Abs(AngleOfLower));
            double b = ValleLia.Math.Angle.ToRadian(System.Math.Abs(AngleOfUpper));
            double angOffset = System.Math.Tan(b) * Radius; //上面の高さの中心からのオフセット
            double diff = System.Math.Tan(a) * Radius + angOffset;
            if ((System.Math.Abs(AngleOfLower) != AngleOfLower && System.Math.Abs(AngleOfUpper) != AngleOfUpper) ||
                (System.Math.Abs(AngleOfLower) == AngleOfLower && System.Math.Abs(AngleOfUpper) == AngleOfUpper))
            {
                double angOffsetLow = System.Math.Tan(a) * Radius;
                diff = angOffsetLow - System.Math.Tan(b) * Radius;
            }
            diff = System.Math.Abs(diff);
            if (diff > Height)
            {
                if (ValleLia.Math.Calc.IsNearValue(diff, Height) == false)
                {
                    result = false;
                    if (errs != null) errs.Add("傾斜角度に比べて、高さの値が小さすぎます");
                }
            }

            return (result);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(radiusTextBox, 0);
            list.Add(textBoxWithHeadlineHeight, 0);
        }

        private void radiusTextBox_Enter(object sender, EventArgs e)
        {
            this.diameterBak = this.radiusTextBox.Diameter;
        }

        private void radiusTextBox_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(this.radiusTextBox, e);
        }

        private void textBoxWithHeadlineHeight_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineHeight.Text;
        }

        private void textBoxWithHeadlineHeight_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineHeight, e);
        }
        private void textBoxWithHeadlineAngleOfUpper_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineAngleOfUpper.Text;
        }

        private void textBoxWithHeadlineAngleOfUpper_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineAngleOfUpper, e);
        }
        private void textBoxWithHeadlineAngleOfLower_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineAngleOfLower.Text;
        }

        private void textBoxWithHeadlineAngleOfLower_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineAngleOfLower, e);
        }
    }
}
