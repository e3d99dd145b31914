using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    public class CylinderSwellCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.RadiusTextBox upperRadiusTextBox;
        private ValleLia.Forms.Controls.RadiusTextBox lowerRadiusTextBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxDepth;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.ComponentModel.Container components = null;
        private string textBak;
        private double diameterBak;
        private int arrBasePosition;

        public virtual event EventHandler RadioChanged;
        public virtual event EventHandler ParamChanged;

        public CylinderSwellCreatePanel()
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderSwellCreatePanel));
            this.upperRadiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.lowerRadiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.textBoxDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // upperRadiusTextBox
            // 
            resources.ApplyResources(this.upperRadiusTextBox, "upperRadiusTextBox");
            this.upperRadiusTextBox.Name = "upperRadiusTextBox";
            this.upperRadiusTextBox.Radius = 100;
            this.upperRadiusTextBox.Leave += new System.EventHandler(this.upperRadiusTextBox_Leave);
            this.upperRadiusTextBox.Enter += new System.EventHandler(this.upperRadiusTextBox_Enter);

            // 
            // lowerRadiusTextBox
            // 
            resources.ApplyResources( this.lowerRadiusTextBox, "lowerRadiusTextBox");
            this.lowerRadiusTextBox.Name = "lowerRadiusTextBox";
            this.lowerRadiusTextBox.Radius = 100;
            this.lowerRadiusTextBox.Leave += new System.EventHandler(this.lowerRadiusTextBox_Leave);
            this.lowerRadiusTextBox.Enter += new System.EventHandler(this.lowerRadiusTextBox_Enter);

            // 
            // textBoxDepth
            // 
                        resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
            this.textBoxDepth.Name = "textBoxDepth";
            this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxDepth.Leave += new System.EventHandler(this.textBoxDepth_Leave);
            this.textBoxDepth.Enter += new System.EventHandler(this.textBoxDepth_Enter);

            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.upperRadiusTextBox);
            this.groupBox1.Controls.Add(this.textBoxDepth);
            this.groupBox1.Controls.Add(this.lowerRadiusTextBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "CylinderSwellCreatePanel";
            this.groupBox1.ResumeLayout(false);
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

        public double RadiusOfUpper
        {
            get
            {
                return (this.upperRadiusTextBox.Radius);
            }
            set
            {
                this.upperRadiusTextBox.Radius = value;
            }
        }
        public double RadiusOfLower
        {
            get
            {
                return (this.lowerRadiusTextBox.Radius);
            }
            set
            {
                this.lowerRadiusTextBox.Radius = value;
            }
        }
        public bool IsDiameterOfUpper
        {
            get
            {
                return (this.upperRadiusTextBox.IsDiameter);
            }
            set
            {
                this.upperRadiusTextBox.IsDiameter = value;
            }
        }
        public bool IsDiameterOfLower
        {
            get
            {
                return (this.lowerRadiusTextBox.IsDiameter);
            }
            set
            {
                this.lowerRadiusTextBox.IsDiameter = value;
            }
        }

        public double Depth
        {
            get
            {
                return (this.textBoxDepth.ValueDouble);
            }
            set
            {
                this.textBoxDepth.ValueDouble = value;
            }
        }

 
        public virtual void AcquireParameters()
        {
            string path;
            
            string IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.ArrBasePosition";
            this.ArrBasePosition = Parameters.GetInt32(IntStr, 0);
            
            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.Depth";
            this.Depth = Parameters.GetDouble(IntStr, 1000.0);
            
            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.RadiusOfUpper";
            this.RadiusOfUpper = Parameters.GetDouble(IntStr, 400.0);
            
            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.EllipseRadiusX";
            this.RadiusOfLower = Parameters.GetDouble(IntStr, 1000.0);
            
            path = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.IsDiameterOfLower";
            this.lowerRadiusTextBox.IsDiameter = Parameters.get_Boolean(path);
            path = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.IsDiameterOfUpper";
            this.upperRadiusTextBox.IsDiameter = Parameters.get_Boolean(path);

        }

        public virtual void UpdateParameters()
        {
            string path;
            
            string IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.ArrBasePosition";

            Parameters.set_Int32(IntStr, this.ArrBasePosition);
            
            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.Depth";

            Parameters.set_Double(IntStr, this.Depth);
            
            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.RadiusOfUpper";

            Parameters.set_Double(IntStr, this.RadiusOfUpper);
            
            IntStr = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.EllipseRadiusX";

            Parameters.set_Double(IntStr, this.RadiusOfLower);
            
            path = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.IsDiameterOfLower";
            Parameters.set_Boolean(path, lowerRadiusTextBox.IsDiameter);
            path = "CmdPanel.General.Figure3DCreatePanel.CylinderSwell.IsDiameterOfUpper";
            Parameters.set_Boolean(path, upperRadiusTextBox.IsDiameter);
        }

        public virtual bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            bool result = true;

            //半径
            if (RadiusOfLower < 0.01)
            {
                result = false;
                if (errs != null) errs.Add("下面の直径、もしくは下面の半径に0以下の数値は指定できません");
            }
            if (RadiusOfUpper < 0.01)
            {
                result = false;
                if (errs != null) errs.Add("上面の直径、もしくは上面の半径に0以下の数値は指定できません");
            }

            //高さ
            if (Depth < 0.01)
            {
                result = false;
                if (errs != null) errs.Add("高さに0以下の数値は指定できません");
            }

            return (result);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(upperRadiusTextBox, 0);
            list.Add(lowerRadiusTextBox, 0);
            list.Add(textBoxDepth, 0);
        }

        private void upperRadiusTextBox_Enter(object sender, EventArgs e)
        {
            this.diameterBak = this.upperRadiusTextBox.Diameter;
        }

        private void upperRadiusTextBox_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(this.upperRadiusTextBox, e);
        }
        private void lowerRadiusTextBox_Enter(object sender, EventArgs e)
        {
            this.diameterBak = this.lowerRadiusTextBox.Diameter;
        }

        private void lowerRadiusTextBox_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(this.lowerRadiusTextBox, e);
        }
        private void textBoxDepth_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxDepth.Text;
        }

        private void textBoxDepth_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(this.textBoxDepth, e);
        }
    }
}
