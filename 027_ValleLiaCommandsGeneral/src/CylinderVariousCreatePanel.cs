/*
 * Provides the input panel for a cylinder described by an upper and a lower radius, a deflection
 * and a tilt angle, with stored values kept per command id. AcquireParameters loads the stored
 * values into the text boxes, and UpdateParameters writes them back under the same keys, so the
 * two methods must keep matching key names. CheckParameters validates the current box values and
 * collects messages. Leaving any text box raises ParamChanged with that box as sender so the owner
 * can react, and entering a box saves the value it held when focus arrived.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Summary description for CylinderVariousCreatePanel.
    /// </summary>
    [ComVisible(false)]
    public class CylinderVariousCreatePanel : System.Windows.Forms.UserControl,
        ValleLia.Commands.ICommandChildPanel,
        ValleLia.Commands.ICommandFigurePanel,
        ValleLia.Forms.IMoveFocusByEnterKey
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        protected ValleLia.Forms.Controls.TextBoxWithHeadline textBoxTheta;
        protected ValleLia.Forms.Controls.TextBoxWithHeadline textBoxDeflection;
        protected ValleLia.Forms.Controls.RadiusTextBox lowerRadiusTextBox;
        protected ValleLia.Forms.Controls.RadiusTextBox upperRadiusTextBox;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Text held by the theta or deflection box when it last got focus; both boxes write this
        /// one field.
        /// </summary>
        private string textBak;
        /// <summary>
        /// Diameter held by the upper or lower radius box when it last got focus; both boxes write
        /// this one field.
        /// </summary>
        private double diameterBak;
        /// <summary>
        /// Inserted into every parameter key, so each command using this panel keeps its own stored
        /// values.
        /// </summary>
        private string cmdId;
        /// <summary>
        /// Backing store for ArrBasePosition, which AcquireParameters loads with a default of 0.
        /// </summary>
        private int arrBasePosition;
        private int type;
        public CylinderVariousCreatePanel(string cmdId, int type)
        {
            try
            {
                // この呼び出しはデザイナ必須です。
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "作図方法";
                this.cmdId = cmdId;
                this.type = type;
            }
            catch
            {
                // Releases the controls already created when construction fails, then rethrows the
                // original exception unchanged.
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderVariousCreatePanel));
            this.textBoxTheta = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxDeflection = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.lowerRadiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.upperRadiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxTheta
            // 
            resources.ApplyResources(this.textBoxTheta, "textBoxTheta");
            this.textBoxTheta.Name = "textBoxTheta";
            this.textBoxTheta.ValueType = ValleLia.Forms.Controls.ValueType.VALUED;
            this.textBoxTheta.Leave += new System.EventHandler(this.textBoxTheta_Leave);
            this.textBoxTheta.Enter += new System.EventHandler(this.textBoxTheta_Enter);
            // 
            // textBoxDeflection
            // 
            resources.ApplyResources(this.textBoxDeflection, "textBoxDeflection");
            this.textBoxDeflection.Name = "textBoxDeflection";
            this.textBoxDeflection.ValueType = ValleLia.Forms.Controls.ValueType.VALUED;
            this.textBoxDeflection.Leave += new System.EventHandler(this.textBoxDeflection_Leave);
            this.textBoxDeflection.Enter += new System.EventHandler(this.textBoxDeflection_Enter);
            // 
            // lowerRadiusTextBox
            // 
            resources.ApplyResources(this.lowerRadiusTextBox, "lowerRadiusTextBox");
            this.lowerRadiusTextBox.Name = "lowerRadiusTextBox";
            this.lowerRadiusTextBox.Radius = 100D;
            this.lowerRadiusTextBox.Leave += new System.EventHandler(this.lowerRadiusTextBox_Leave);
            this.lowerRadiusTextBox.Enter += new System.EventHandler(this.lowerRadiusTextBox_Enter);
            // 
            // upperRadiusTextBox
            // 
            resources.ApplyResources(this.upperRadiusTextBox, "upperRadiusTextBox");
            this.upperRadiusTextBox.Name = "upperRadiusTextBox";
            this.upperRadiusTextBox.Radius = 100D;
            this.upperRadiusTextBox.Leave += new System.EventHandler(this.upperRadiusTextBox_Leave);
            this.upperRadiusTextBox.Enter += new System.EventHandler(this.upperRadiusTextBox_Enter);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.upperRadiusTextBox);
            this.groupBox1.Controls.Add(this.lowerRadiusTextBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBoxTheta);
            this.groupBox2.Controls.Add(this.textBoxDeflection);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // CylinderVariousCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "CylinderVariousCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        public virtual event EventHandler RadioChanged;
        public virtual event EventHandler ParamChanged;

        /// <summary>
        /// Always reports 0 and ignores any assignment.
        /// </summary>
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
                return arrBasePosition;
            }
            set
            {
                arrBasePosition = value;
            }
        }

        /// <summary>
        /// Reads and writes the radius held by the upper box; that box's IsDiameter flag is stored
        /// separately by the parameter methods.
        /// </summary>
        public double RadiusOfUpper
        {
            get
            {
                return this.upperRadiusTextBox.Radius;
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
                return this.lowerRadiusTextBox.Radius;
            }

            set
            {
                this.lowerRadiusTextBox.Radius = value;
            }
        }

        public double Deflection
        {
            get
            {
                return this.textBoxDeflection.ValueDouble;
            }

            set
            {
                this.textBoxDeflection.ValueDouble = value;
            }
        }

        public double Theta
        {
            get
            {
                return this.textBoxTheta.ValueDouble;
            }

            set
            {
                this.textBoxTheta.ValueDouble = value;
            }
        }
        /// <summary>
        /// Exposes the constructor's type value as Int16; the getter's cast wraps any constructor
        /// value outside the Int16 range.
        /// </summary>
        public Int16 Type
        {
            get
            {
                return (Int16)type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// パラメータをレジストリから読み取る
        /// </summary>
        public virtual void AcquireParameters()
        {
            // Keys have the form CmdPanel.General.Figure3DCreatePanel.<cmdId>.<Name>, and each
            // call's second argument is the default passed to Parameters: upper radius 400, lower
            // radius 1000, deflection 1000, theta 90.
            string section = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
            ArrBasePosition = Parameters.GetInt32(section + "ArrBasePosition", 0); // 配列作図基準位置
            RadiusOfUpper = Parameters.GetDouble(section + "RadiusOfUpper", 400); // 上面の半径
            // The lower radius uses the key EllipseRadiusX, the same key UpdateParameters writes,
            // so renaming only one side would lose the saved value.
            RadiusOfLower = Parameters.GetDouble(section + "EllipseRadiusX", 1000); // 下面の半径
            Deflection = Parameters.GetDouble(section + "Deflection", 1000); // 偏差
            Theta = Parameters.GetDouble(section + "Theta", 90); // 角度
            // The two diameter flags are read without a default argument.
            lowerRadiusTextBox.IsDiameter = Parameters.GetBoolean(section + "IsDiameterOfLower");
            upperRadiusTextBox.IsDiameter = Parameters.GetBoolean(section + "IsDiameterOfUpper");
        }
        /// <summary>
        /// パラメータをレジストリに書き込む
        /// </summary>
        public virtual void UpdateParameters()
        {
            string section = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
            Parameters.SetInt32(section + "ArrBasePosition", ArrBasePosition); // 配列作図基準位置
            Parameters.SetDouble(section + "RadiusOfUpper", RadiusOfUpper); // 上面の半径
            Parameters.SetDouble(section + "EllipseRadiusX", RadiusOfLower); // 下面の半径
            Parameters.SetDouble(section + "Deflection", Deflection); // 偏差
            Parameters.SetDouble(section + "Theta", Theta); // 角度
            Parameters.SetBoolean(section + "IsDiameterOfLower", lowerRadiusTextBox.IsDiameter);
            Parameters.SetBoolean(section + "IsDiameterOfUpper", upperRadiusTextBox.IsDiameter);
        }
        /// <summary>
        /// パラメータをチェック
        /// </summary>
        /// <param name="errs">エラー文字列リスト</param>
        /// <returns>正常ならtrueを返す</returns>
        public virtual bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            // Every rule runs even after a failure, so one call can add several messages; a null
            // errs only suppresses the messages, not the false result.
            bool ret = true;
            // Radii and deflection must be at least 0.01, so 0.005 fails while 0.01 passes.
            if (this.RadiusOfLower < 0.01)
            {
                ret = false;
                if (errs != null)
                    errs.Add("下面の直径、もしくは下面の半径に0以下の数値は指定できません");
            }
            if (this.RadiusOfUpper < 0.01)
            {
                ret = false;
                if (errs != null)
                    errs.Add("上面の直径、もしくは上面の半径に0以下の数値は指定できません");
            }
            if (this.Deflection < 0.01)
            {
                ret = false;
                if (errs != null)
                    errs.Add("上面の偏差と下面の偏差の両方に0以下の数値は指定できません");
            }
            // Deflection must be at least each radius: with the defaults (upper 400, lower 1000,
            // deflection 1000), both checks pass because 1000 ≥ 400 and 1000 ≥ 1000, but a
            // deflection of 900 fails the lower-radius check.
            if (this.Deflection < this.RadiusOfUpper)
            {
                ret = false;
                if (errs != null)
                    errs.Add("上面の半径と下面の偏差の関係は、下面の偏差が上面の半径以上である必要があります");
            }
            if (this.Deflection < this.RadiusOfLower)
            {
                ret = false;
                if (errs != null)
                    errs.Add("下面の半径と上面の偏差の関係は、上面の偏差が下面の半径以上である必要があります");
            }
            // Theta is accepted in the closed range -135 to 135, so both endpoints pass.
            if (this.Theta < -135)
            {
                ret = false;
                if (errs != null)
                    errs.Add("傾き角度に-135未満の数値は指定できません");
            }
            if (this.Theta > 135)
            {
                ret = false;
                if (errs != null)
                    errs.Add("傾き角度に135より大きい数値は指定できません");
            }
            return ret;
        }

        /// <summary>
        /// Enter-key focus moves through the upper radius, the lower radius and then the
        /// deflection, in the order added here.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.upperRadiusTextBox);
            list.Add(this.lowerRadiusTextBox);
            list.Add(this.textBoxDeflection);
        }

        private void upperRadiusTextBox_Enter(object sender, System.EventArgs e)
        {
            // Saves the diameter on entry; the lower box's handler writes the same field.
            diameterBak = this.upperRadiusTextBox.Diameter;
        }

        private void upperRadiusTextBox_Leave(object sender, System.EventArgs e)
        {
            // Raised on every leave, whether or not the value changed; the null-conditional call
            // skips it when nobody has subscribed.
            this.ParamChanged?.Invoke(this.upperRadiusTextBox, e);
        }

        private void lowerRadiusTextBox_Enter(object sender, System.EventArgs e)
        {
            diameterBak = this.lowerRadiusTextBox.Diameter;
        }

        private void lowerRadiusTextBox_Leave(object sender, System.EventArgs e)
        {
            this.ParamChanged?.Invoke(this.lowerRadiusTextBox, e);
        }

        private void textBoxTheta_Enter(object sender, System.EventArgs e)
        {
            // Saves the text on entry; the deflection box's handler writes the same field.
            textBak = this.textBoxTheta.Text;
        }

        private void textBoxTheta_Leave(object sender, System.EventArgs e)
        {
            this.ParamChanged?.Invoke(this.textBoxTheta, e);
        }

        private void textBoxDeflection_Enter(object sender, System.EventArgs e)
        {
            this.textBak = this.textBoxDeflection.Text;
        }

        private void textBoxDeflection_Leave(object sender, System.EventArgs e)
        {
            this.ParamChanged?.Invoke(this.textBoxDeflection, e);
        }
    }
}
