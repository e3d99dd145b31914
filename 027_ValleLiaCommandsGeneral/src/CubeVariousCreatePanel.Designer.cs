using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Text.Json;
using ValleLia.Primitives;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Web;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Windows.Forms;
using ValleLia.Tools;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Windows.Forms.VisualStyles;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingColor = System.Drawing.Color;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    public class CubeVariousCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
    {
        protected TextBoxWithHeadline textBoxDeflection;
        protected TextBoxWithHeadline textBoxWidthOfUpper;
        protected TextBoxWithHeadline textBoxHeightOfUpper;
        protected TextBoxWithHeadline textBoxHeightOfLower;
        protected TextBoxWithHeadline textBoxWidthOfLower;
        protected TextBoxWithHeadline textBoxTheta;
        protected GroupBox groupBox1;
        protected GroupBox groupBox2;

        private string textBak;

        private string cmdId;

        private int arrBasePosition;

        private int type;

        public virtual event EventHandler RadioChanged;

        protected virtual void raise_RadioChanged(object value0, EventArgs value1)
        {
            EventHandler ehandler = RadioChanged;
            if (ehandler != null)
            {
                ehandler(value0, value1);
            }
        }

        public virtual event EventHandler ParamChanged;

        protected virtual void raise_ParamChanged(object value0, EventArgs value1)
        {
            EventHandler ehandler = ParamChanged;
            if (ehandler != null)
            {
                ehandler(value0, value1);
            }
        }

        public CubeVariousCreatePanel(string cmdId, int type)
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "作図方法";
                this.type = type;
                this.cmdId = cmdId;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        private IContainer components;

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CubeVariousCreatePanel));
            this.textBoxDeflection = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWidthOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxHeightOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxHeightOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWidthOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxTheta = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.textBoxDeflection, "textBoxDeflection");
            this.textBoxDeflection.Name = "textBoxDeflection";
            this.textBoxDeflection.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxDeflection.Leave += new System.EventHandler(this.textBoxDeflection_Leave);
            this.textBoxDeflection.Enter += new System.EventHandler(this.textBoxDeflection_Enter);

            resources.ApplyResources(this.textBoxWidthOfUpper, "textBoxWidthOfUpper");
            this.textBoxWidthOfUpper.Name = "textBoxWidthOfUpper";
            this.textBoxWidthOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWidthOfUpper.Leave += new System.EventHandler(this.textBoxWidthOfUpper_Leave);
            this.textBoxWidthOfUpper.Enter += new System.EventHandler(this.textBoxWidthOfUpper_Enter);

            resources.ApplyResources(this.textBoxHeightOfUpper, "textBoxHeightOfUpper");
            this.textBoxHeightOfUpper.Name = "textBoxHeightOfUpper";
            this.textBoxHeightOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxHeightOfUpper.Leave += new System.EventHandler(this.textBoxHeightOfUpper_Leave);
            this.textBoxHeightOfUpper.Enter += new System.EventHandler(this.textBoxHeightOfUpper_Enter);

            resources.ApplyResources(this.textBoxHeightOfLower, "textBoxHeightOfLower");
            this.textBoxHeightOfLower.Name = "textBoxHeightOfLower";
            this.textBoxHeightOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxHeightOfLower.Leave += new System.EventHandler(this.textBoxHeightOfLower_Leave);
            this.textBoxHeightOfLower.Enter += new System.EventHandler(this.textBoxHeightOfLower_Enter);

            resources.ApplyResources(this.textBoxWidthOfLower, "textBoxWidthOfLower");
            this.textBoxWidthOfLower.Name = "textBoxWidthOfLower";
            this.textBoxWidthOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWidthOfLower.Leave += new System.EventHandler(this.textBoxWidthOfLower_Leave);
            this.textBoxWidthOfLower.Enter += new System.EventHandler(this.textBoxWidthOfLower_Enter);

            resources.ApplyResources(this.textBoxTheta, "textBoxTheta");
            this.textBoxTheta.Name = "textBoxTheta";
            this.textBoxTheta.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxTheta.Leave += new System.EventHandler(this.textBoxTheta_Leave);
            this.textBoxTheta.Enter += new System.EventHandler(this.textBoxTheta_Enter);

            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.textBoxHeightOfUpper);
            this.groupBox1.Controls.Add(this.textBoxWidthOfUpper);
            this.groupBox1.Controls.Add(this.textBoxHeightOfLower);
            this.groupBox1.Controls.Add(this.textBoxWidthOfLower);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBoxDeflection);
            this.groupBox2.Controls.Add(this.textBoxTheta);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "CubeVariousCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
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

        public double HeightOfUpper
        {
            get
            {
                return textBoxHeightOfUpper.ValueDouble;
            }
            set
            {
                textBoxHeightOfUpper.ValueDouble = value;
            }
        }

        public double WidthOfUpper
        {
            get
            {
                return textBoxWidthOfUpper.ValueDouble;
            }
            set
            {
                textBoxWidthOfUpper.ValueDouble = value;
            }
        }

        public double HeightOfLower
        {
            get
            {
                return textBoxHeightOfLower.ValueDouble;
            }
            set
            {
                textBoxHeightOfLower.ValueDouble = value;
            }
        }

        public double WidthOfLower
        {
            get
            {
                return textBoxWidthOfLower.ValueDouble;
            }
            set
            {
                textBoxWidthOfLower.ValueDouble = value;
            }
        }

        public double Deflection
        {
            get
            {
                return textBoxDeflection.ValueDouble;
            }
            set
            {
                textBoxDeflection.ValueDouble = value;
            }
        }

        public double Theta
        {
            get
            {
                return textBoxTheta.ValueDouble;
            }
            set
            {
                textBoxTheta.ValueDouble = value;
            }
        }

        public short Type
        {
            get
            {
                return (short)type;
            }
            set
            {
                type = value;
            }
        }

        public virtual void AcquireParameters()
        {
            string baseName = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
            ArrBasePosition = Parameters.GetInt32(baseName + "ArrBasePosition", 0);
            HeightOfUpper = Parameters.GetDouble(baseName + "HeightOfUpper", 800);
            WidthOfUpper = Parameters.GetDouble(baseName + "WidthOfUpper", 800);
            HeightOfLower = Parameters.GetDouble(baseName + "Height", 1000);
            WidthOfLower = Parameters.GetDouble(baseName + "Width", 1000);
            Deflection = Parameters.GetDouble(baseName + "Deflection", 1000);
            Theta = Parameters.GetDouble(baseName + "Theta", 90);
        }

        public virtual void UpdateParameters()
        {
            string baseName = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
            Parameters.set_Int32(baseName + "ArrBasePosition", ArrBasePosition);
            Parameters.set_Double(baseName + "HeightOfUpper", HeightOfUpper);
            Parameters.set_Double(baseName + "WidthOfUpper", WidthOfUpper);
            Parameters.set_Double(baseName + "Height", HeightOfLower);
            Parameters.set_Double(baseName + "Width", WidthOfLower);
            Parameters.set_Double(baseName + "Deflection", Deflection);
            Parameters.set_Double(baseName + "Theta", Theta);
        }

        public virtual bool CheckParameters(StringCollection errs)
        {
            bool result = true;
            if (WidthOfLower < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("下面の横に0以下の数値は指定できません");
                }
            }
            if (WidthOfUpper < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("上面の横に0以下の数値は指定できません");
                }
            }
            if (HeightOfLower < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("下面の縦に0以下の数値は指定できません");
                }
            }
            if (HeightOfUpper < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("上面の縦に0以下の数値は指定できません");
                }
            }
            if (Deflection < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("上面の偏差と下面の偏差の両方に0以下の数値は指定できません");
                }
            }
            var halfWidthOfUpper = WidthOfUpper * 0.5;
            if (Deflection < halfWidthOfUpper)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("上面の横と下面の偏差の関係は、下面の偏差が上面の横の半分以上である必要があります");
                }
            }
            var halfWidthOfLower = WidthOfLower * 0.5;
            if (Deflection < halfWidthOfLower)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("下面の横と上面の偏差の関係は、上面の偏差が下面の横の半分以上である必要があります");
                }
            }
            if (Theta < -135)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に-135未満の数値は指定できません");
                }
            }
            if (Theta > 135)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に135より大きい数値は指定できません");
                }
            }
            return result;
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(textBoxHeightOfUpper, 0);
            list.Add(textBoxWidthOfUpper, 0);
            list.Add(textBoxHeightOfLower, 0);
            list.Add(textBoxWidthOfLower, 0);
            list.Add(textBoxDeflection, 0);
        }

        private void textBoxHeightOfUpper_Enter(object sender, EventArgs e)
        {
            textBak = textBoxHeightOfUpper.Text;
        }

        private void textBoxHeightOfUpper_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxHeightOfUpper, e);
        }

        private void textBoxWidthOfUpper_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWidthOfUpper.Text;
        }

        private void textBoxWidthOfUpper_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWidthOfUpper, e);
        }

        private void textBoxHeightOfLower_Enter(object sender, EventArgs e)
        {
            textBak = textBoxHeightOfLower.Text;
        }

        private void textBoxHeightOfLower_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxHeightOfLower, e);
        }

        private void textBoxWidthOfLower_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWidthOfLower.Text;
        }

        private void textBoxWidthOfLower_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWidthOfLower, e);
        }

        private void textBoxDeflection_Enter(object sender, EventArgs e)
        {
            textBak = textBoxDeflection.Text;
        }

        private void textBoxDeflection_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxDeflection, e);
        }

        private void textBoxTheta_Enter(object sender, EventArgs e)
        {
            textBak = textBoxTheta.Text;
        }

        private void textBoxTheta_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxTheta, e);
        }
    }
}
