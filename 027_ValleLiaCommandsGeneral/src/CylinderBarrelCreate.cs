/*
 * Collects and validates the inputs for a cylinder figure described by a radius, a height and a
 * swell value, and starts that figure's command. The panel keeps no geometry of its own: its
 * Radius, IsDiameter, Height and Swell properties read and write the child input boxes directly.
 * AcquireParameters fills those boxes from the shared Parameters store, UpdateParameters writes
 * them back under the same keys, and CheckParameters checks the current entries. Leaving any input
 * box raises ParamChanged. CylinderBarrelCreate does no setup of its own; when started it passes a
 * fixed command string to MainForm.OnCommand.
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
    /// All three input boxes sit inside groupBox1, so focus and layout treat them as one group on
    /// the panel.
    /// </summary>
    public class CylinderBarrelCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel, ValleLia.Forms.IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHeight;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineSwell;
        private ValleLia.Forms.Controls.RadiusTextBox radiusTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private string textBak;
        private double diameterBak;
        /// <summary>
        /// Backing field for ArrBasePosition. It is not tied to any control, so only
        /// AcquireParameters or an outside caller changes it.
        /// </summary>
        private int arrBasePosition;

        public CylinderBarrelCreatePanel()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Runs after InitializeComponent, so every child control already exists and is
            // attached to the panel.
            DpiHelper.SetupDefaultFont(this);
            this.Text = "作図方法";
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The components container is disposed only when disposing is true. base.Dispose then
            // releases the child controls.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderBarrelCreatePanel));
            this.textBoxWithHeadlineSwell = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            // textBoxWithHeadlineSwell
            // 
            resources.ApplyResources(this.textBoxWithHeadlineSwell, "textBoxWithHeadlineSwell");
            this.textBoxWithHeadlineSwell.Name = "textBoxWithHeadlineSwell";
            this.textBoxWithHeadlineSwell.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineSwell.Leave += new System.EventHandler(this.textBoxWithHeadlineSwell_Leave);
            this.textBoxWithHeadlineSwell.Enter += new System.EventHandler(this.textBoxWithHeadlineSwell_Enter);
            // 
            // textBoxWithHeadlineHeight
            // 
            resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
            this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
            this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
            this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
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
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineSwell);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // CylinderBarrelCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "CylinderBarrelCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region ICommandChildPanel メンバ

        /// <summary>
        /// This panel offers a single process type, so the getter is fixed at 0 and the setter
        /// discards the value.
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
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot lead to invoking null.
            EventHandler handler = this.RadioChanged;
            if (handler != null) {
                handler( value0, value1);
            }
        }

        public virtual event EventHandler ParamChanged;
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


        public bool IsDiameter{
            get{
                bool result = radiusTextBox.IsDiameter;
                return result;
            }
            set{
                radiusTextBox.IsDiameter = value;
            }
        }

        /// <summary>
        /// Passes straight through to radiusTextBox.Radius; no radius-to-diameter conversion
        /// happens here.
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

        public double Height{
            get{
                double result = textBoxWithHeadlineHeight.ValueDouble;
                return result;
            }
            set{
                textBoxWithHeadlineHeight.ValueDouble = value;
            }
        }

        public double Swell{
            get{
                double result = textBoxWithHeadlineSwell.ValueDouble;
                return result;
            }
            set{
                textBoxWithHeadlineSwell.ValueDouble = value;
            }
        }


        #region ICommandChildPanel メンバ

        /// <summary>
        /// Each value falls back to its default when the key is absent: position 0, radius 1000,
        /// height 1000, swell 100. The radius is stored under the EllipseRadiusX key and the height
        /// under the Depth key.
        /// </summary>
        public virtual void AcquireParameters(){
            ArrBasePosition = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.ArrBasePosition", 0);
            Radius = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.EllipseRadiusX", 1000);
            Height = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.Depth", 1000);
            Swell = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.Swell", 100);
            // No default is passed here, unlike the numeric reads above.
            radiusTextBox.IsDiameter = Parameters.get_Boolean("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.IsDiameter");
        }

        /// <summary>
        /// Uses exactly the keys AcquireParameters reads, so saved values come back unchanged on
        /// the next load.
        /// </summary>
        public virtual void UpdateParameters(){
            Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.ArrBasePosition", ArrBasePosition);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.EllipseRadiusX", Radius);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.Depth", Height);
            Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.Swell", Swell);
            Parameters.set_Boolean("CmdPanel.General.Figure3DCreatePanel.CylinderBarrel.IsDiameter", radiusTextBox.IsDiameter);
        }

        /// <summary>
        /// Every check runs even after an earlier one fails, so errs collects all problems at once.
        /// errs may be null when only the true or false result is wanted.
        /// </summary>
        public virtual bool CheckParameters(StringCollection errs){
            bool result = true;
            // The limit is 0.01, not 0, so a radius of 0.005 is also rejected even though the
            // message says only 0 or less.
            if(Radius < 0.01){
                result = false;
                if(errs != null){
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }

            if(Height < 0.01){
                result = false;
                if(errs != null){
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }

            // Lets the swell be negative as long as the radius covers it. For example, radius 500
            // with swell -600 gives -100 and fails.
            if(Radius + Swell < 0.01){
                result = false;
                if(errs != null){
                    errs.Add("膨らみと半径の関係は、膨らみ+半径が0以上である必要があります");
                }
            }

            // Abs makes inward and outward swell count the same. With height 1000, |swell| may be
            // at most 500; swell -600 gives chk 1200 > 1000 and fails.
            double chk = System.Math.Abs(Swell * 2);
            if(chk > Height){
                result = false;
                if(errs != null){
                    errs.Add("膨らみと高さの関係は、高さが膨らみの2倍以上である必要があります");
                }
            }

            return result;
        }

        #endregion

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// Enter moves through radius, height and swell in that order, all in group 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list) {
            list.Add(this.radiusTextBox, 0);
            list.Add(this.textBoxWithHeadlineHeight, 0);
            list.Add(this.textBoxWithHeadlineSwell, 0);
        }
        #endregion

        private void radiusTextBox_Enter(object sender, System.EventArgs e)
        {
            diameterBak = radiusTextBox.Diameter;
        }

        private void radiusTextBox_Leave(object sender, System.EventArgs e)
        {
            // Raises ParamChanged with the radius box as sender, not the handler's own sender
            // argument. The height and swell handlers do the same with their boxes.
            raise_ParamChanged(this.radiusTextBox, e);
        }

        private void textBoxWithHeadlineHeight_Enter(object sender, System.EventArgs e)
        {
            textBak = this.textBoxWithHeadlineHeight.Text;
        }

        private void textBoxWithHeadlineHeight_Leave(object sender, System.EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineHeight, e);
        }

        private void textBoxWithHeadlineSwell_Enter(object sender, System.EventArgs e)
        {
            textBak = this.textBoxWithHeadlineSwell.Text;
        }

        private void textBoxWithHeadlineSwell_Leave(object sender, System.EventArgs e)
        {
            raise_ParamChanged(this.textBoxWithHeadlineSwell, e);
        }
    }

    /// <summary>
    /// Runs the figure command from the command framework. It holds no state and performs no
    /// cleanup.
    /// </summary>
    public class CylinderBarrelCreate : Command
    {
        public CylinderBarrelCreate()
        {
        }

        #region Command メンバ

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Ignores its arguments and the selection, and always reports success.
            return true;
        }

        public override void OnStart()
        {
            // The actual work is handed to MainForm under this command string.
            MainForm.OnCommand("Cmd.General.Figure3DCreate.CylinderBarrel");
        }

        public override void OnEnd()
        {
        }
        #endregion
    }
}
