/*
 * Collects and validates the inputs for a cylinder figure given by a radius, a deflection and an
 * angle theta, and starts that figure's command. The panel keeps no values of its own: Radius,
 * Deflection and Theta read and write the input boxes directly. AcquireParameters fills the boxes
 * from the shared Parameters store, UpdateParameters writes them back under the same keys, and
 * CheckParameters enforces the ranges and the relation between radius and deflection. Leaving any
 * box raises ParamChanged. CylinderBendCreate passes a fixed command string to MainForm.OnCommand
 * when started.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// The radius box sits alone in groupBox1. Deflection and theta share groupBox2.
    /// </summary>
    public class CylinderBendCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel, ValleLia.Forms.IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineDeflection;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineTheta;
        private ValleLia.Forms.Controls.RadiusTextBox radiusTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private string textBak;
        private double diameterBak;
        /// <summary>
        /// Backing field for ArrBasePosition. It is changed only by AcquireParameters or a caller,
        /// never by a control.
        /// </summary>
        private int arrBasePosition;

        public CylinderBendCreatePanel()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Runs once InitializeComponent has created and added both group boxes and their
            // inputs.
            DpiHelper.SetupDefaultFont(this);
            this.Text = "作図方法";
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The components container is disposed only on an explicit dispose. base.Dispose still
            // runs in both cases and releases the child controls.
            if( disposing )
            {
                if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderBendCreatePanel));
            this.textBoxWithHeadlineDeflection = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineTheta = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxWithHeadlineDeflection
            // 
            resources.ApplyResources(this.textBoxWithHeadlineDeflection, "textBoxWithHeadlineDeflection");
            this.textBoxWithHeadlineDeflection.Name = "textBoxWithHeadlineDeflection";
            this.textBoxWithHeadlineDeflection.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineDeflection.Leave += new System.EventHandler(this.textBoxWithHeadlineDeflection_Leave);
            this.textBoxWithHeadlineDeflection.Enter += new System.EventHandler(this.textBoxWithHeadlineDeflection_Enter);
            // 
            // textBoxWithHeadlineTheta
            // 
            resources.ApplyResources(this.textBoxWithHeadlineTheta, "textBoxWithHeadlineTheta");
            this.textBoxWithHeadlineTheta.Name = "textBoxWithHeadlineTheta";
            this.textBoxWithHeadlineTheta.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineTheta.Leave += new System.EventHandler(this.textBoxWithHeadlineTheta_Leave);
            this.textBoxWithHeadlineTheta.Enter += new System.EventHandler(this.textBoxWithHeadlineTheta_Enter);
            // 
            // radiusTextBox
            // 
            resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 100;
            this.radiusTextBox.Leave += new System.EventHandler(this.radiusTextBox_Leave);
            this.radiusTextBox.Enter += new System.EventHandler(this.radiusTextBox_Enter);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radiusTextBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineDeflection);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineTheta);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // CylinderBendCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "CylinderBendCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region ICommandChildPanel メンバ

        /// <summary>
        /// There is only one process type here: the getter is fixed at 0 and assigned values are
        /// dropped.
        /// </summary>
        public virtual int ProcessType{
            get{
                return 0;
            }
            set{
            }
        }

        public virtual event EventHandler RadioChanged;
        protected virtual void raise_RadioChanged(object value0, EventArgs value1) {
            EventHandler handler = this.RadioChanged;
            if (handler != null) {
                handler( value0, value1);
            }
        }

        public virtual event EventHandler ParamChanged;
        /// <summary>
        /// Reads the event into a local so the null check and the call see the same delegate.
        /// </summary>
        protected virtual void raise_ParamChanged(object value0, EventArgs value1) {
            EventHandler handler = this.ParamChanged;
            if (handler != null) {
                handler( value0, value1);
            }
        }
        #endregion

        #region ICommandFigurePanel メンバ

        public virtual int ArrBasePosition{
            get{
                return arrBasePosition;
            }
            set{
                arrBasePosition = value;
            }
        }

        #endregion

        /// <summary>
        /// Forwards to radiusTextBox.Radius without any conversion. IsDiameter is restored in
        /// AcquireParameters, not through this property.
        /// </summary>
        public double Radius{
            get{
                double result = radiusTextBox.Radius;
                return result;
            }
            set{
                radiusTextBox.Radius = value;
            }
        }

        public double Deflection{
            get{
                double result = textBoxWithHeadlineDeflection.ValueDouble;
                return result;
            }
            set{
                textBoxWithHeadlineDeflection.ValueDouble = value;
            }
        }

        public double Theta{
            get{
                double result = textBoxWithHeadlineTheta.ValueDouble;
                return result;
            }
            set{
                textBoxWithHeadlineTheta.ValueDouble = value;
            }
        }


        #region ICommandChildPanel メンバ

        /// <summary>
        /// Defaults when a key is missing: position 0, radius 1000, deflection 1000, theta 90. The
        /// radius is kept under the EllipseRadiusX key.
        /// </summary>
        public virtual void AcquireParameters(){
            ArrBasePosition = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.CylinderBend.ArrBasePosition", 0);
            Radius = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.CylinderBend.EllipseRadiusX", 1000);
            Deflection = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.CylinderBend.Deflection", 1000);
            Theta = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.CylinderBend.Theta", 90);
            radiusTextBox.IsDiameter = Parameters.get_Boolean("CmdPanel.General.Figure3DCreatePanel.CylinderBend.IsDiameter");
        }

        /// <summary>
        /// Mirrors AcquireParameters key for key, so values survive a save and load unchanged.
        /// </summary>
        public virtual void UpdateParameters(){
            Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.CylinderBend.ArrBasePosition", ArrBasePosition);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.CylinderBend.EllipseRadiusX", Radius);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.CylinderBend.Deflection", Deflection);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.CylinderBend.Theta", Theta);
            Parameters.set_Boolean("CmdPanel.General.Figure3DCreatePanel.CylinderBend.IsDiameter", radiusTextBox.IsDiameter);
        }

        /// <summary>
        /// All five checks are evaluated, each adding its own message when errs is non-null. The
        /// result is false if any of them fails.
        /// </summary>
        public virtual bool CheckParameters(StringCollection errs){
            bool result = true;
            // Uses 0.01, not 0, as the lower bound, so 0.005 is rejected despite the message
            // wording.
            if(Radius < 0.01){
                result = false;
                if(errs != null){
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }

            if(Deflection < 0.01){
                result = false;
                if(errs != null){
                    errs.Add("偏差に0以下の数値は指定できません");
                }
            }

            // The comparison is strict, so equal values pass. The defaults, radius 1000 and
            // deflection 1000, are accepted, while radius 1000 with deflection 999 fails.
            if(Deflection < Radius){
                result = false;
                if(errs != null){
                    errs.Add("半径と偏差の関係は、偏差が半径以上である必要があります");
                }
            }

            // Theta is accepted only from 0 through 360 inclusive. 360 and 0 pass; 360.5 and -1
            // fail.
            if(Theta > 360){
                result = false;
                if(errs != null){
                    errs.Add("傾き角度に360より大きい数値は指定できません");
                }
            }
            if(Theta < 0){
                result = false;
                if(errs != null){
                    errs.Add("傾き角度に0未満の数値は指定できません");
                }
            }
            return result;
        }

        #endregion

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// Only the radius box and the deflection box are registered, in that order, both in group
        /// 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list) {
            list.Add(this.radiusTextBox, 0);
            list.Add(this.textBoxWithHeadlineDeflection, 0);
        }
        #endregion

        private void radiusTextBox_Enter(object sender, System.EventArgs e)
        {
            diameterBak = radiusTextBox.Diameter;
        }

        private void radiusTextBox_Leave(object sender, System.EventArgs e)
        {
            // The radius box is passed as sender. The deflection and theta handlers likewise pass
            // their own boxes.
            raise_ParamChanged(this.radiusTextBox, e);
        }

        private void textBoxWithHeadlineDeflection_Enter(object sender, System.EventArgs e)
        {
            textBak = this.textBoxWithHeadlineDeflection.Text;
        }

        private void textBoxWithHeadlineDeflection_Leave(object sender, System.EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineDeflection, e);
        }

        private void textBoxWithHeadlineTheta_Enter(object sender, System.EventArgs e)
        {
            textBak = this.textBoxWithHeadlineTheta.Text;
        }

        private void textBoxWithHeadlineTheta_Leave(object sender, System.EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineTheta, e);
        }
    }

    /// <summary>
    /// Command entry for this figure. It keeps no state between its hooks.
    /// </summary>
    public class CylinderBendCreate : Command
    {
        public CylinderBendCreate()
        {
        }

        #region Command メンバ

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Always succeeds; the arguments and the selection are not examined.
            return true;
        }

        public override void OnStart()
        {
            // Hands the work to MainForm under this command string.
            MainForm.OnCommand("Cmd.General.Figure3DCreate.CylinderBend");
        }

        public override void OnEnd()
        {
        }
        #endregion
    }
}
