using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    partial class CalcCableRackWidthDialog
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Disposes the non-visual components used by the form.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalcCableRackWidthDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonPower = new System.Windows.Forms.RadioButton();
            this.radioButtonCommunication = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.valueBoxA = new ValleLia.Forms.Controls.ValueBox();
            this.label3 = new System.Windows.Forms.Label();
            this.valueBoxB = new ValleLia.Forms.Controls.ValueBox();
            this.label4 = new System.Windows.Forms.Label();
            this.valueBoxC = new ValleLia.Forms.Controls.ValueBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelAns = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.labelRackWidth = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.valueBoxSpareWidth = new ValleLia.Forms.Controls.ValueBox();
            this.label10 = new System.Windows.Forms.Label();
            this.labelAns2 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.valueBoxPitch = new ValleLia.Forms.Controls.ValueBox();
            this.label12 = new System.Windows.Forms.Label();
            this.flatButtonList = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioButtonPower
            // 
            resources.ApplyResources(this.radioButtonPower, "radioButtonPower");
            this.radioButtonPower.Name = "radioButtonPower";
            this.radioButtonPower.TabStop = true;
            this.radioButtonPower.UseVisualStyleBackColor = true;
            // 
            // radioButtonCommunication
            // 
            resources.ApplyResources(this.radioButtonCommunication, "radioButtonCommunication");
            this.radioButtonCommunication.Name = "radioButtonCommunication";
            this.radioButtonCommunication.TabStop = true;
            this.radioButtonCommunication.UseVisualStyleBackColor = true;
            this.radioButtonCommunication.CheckedChanged += new System.EventHandler(this.radioButtonCommunication_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // valueBoxA
            // 
            resources.ApplyResources(this.valueBoxA, "valueBoxA");
            this.valueBoxA.Items.AddRange(new object[] {
            resources.GetString("valueBoxA.Items"),
            resources.GetString("valueBoxA.Items1")});
            this.valueBoxA.Name = "valueBoxA";
            this.valueBoxA.SelectedIndex = 1;
            this.valueBoxA.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxA.ValueChanged += new System.EventHandler(this.valueBoxA_ValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // valueBoxB
            // 
            resources.ApplyResources(this.valueBoxB, "valueBoxB");
            this.valueBoxB.Items.AddRange(new object[] {
            resources.GetString("valueBoxB.Items")});
            this.valueBoxB.Name = "valueBoxB";
            this.valueBoxB.SelectedIndex = 0;
            this.valueBoxB.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxB.ValueChanged += new System.EventHandler(this.valueBoxB_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // valueBoxC
            // 
            resources.ApplyResources(this.valueBoxC, "valueBoxC");
            this.valueBoxC.Items.AddRange(new object[] {
            resources.GetString("valueBoxC.Items"),
            resources.GetString("valueBoxC.Items1")});
            this.valueBoxC.Name = "valueBoxC";
            this.valueBoxC.SelectedIndex = 0;
            this.valueBoxC.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxC.ValueChanged += new System.EventHandler(this.valueBoxC_ValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // labelAns
            // 
            resources.ApplyResources(this.labelAns, "labelAns");
            this.labelAns.Name = "labelAns";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // labelRackWidth
            // 
            resources.ApplyResources(this.labelRackWidth, "labelRackWidth");
            this.labelRackWidth.Name = "labelRackWidth";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // valueBoxSpareWidth
            // 
            resources.ApplyResources(this.valueBoxSpareWidth, "valueBoxSpareWidth");
            this.valueBoxSpareWidth.Items.AddRange(new object[] {
            resources.GetString("valueBoxSpareWidth.Items"),
            resources.GetString("valueBoxSpareWidth.Items1"),
            resources.GetString("valueBoxSpareWidth.Items2"),
            resources.GetString("valueBoxSpareWidth.Items3"),
            resources.GetString("valueBoxSpareWidth.Items4")});
            this.valueBoxSpareWidth.Name = "valueBoxSpareWidth";
            this.valueBoxSpareWidth.SelectedIndex = 0;
            this.valueBoxSpareWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxSpareWidth.ValueChanged += new System.EventHandler(this.valueBoxSpareWidth_ValueChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // labelAns2
            // 
            resources.ApplyResources(this.labelAns2, "labelAns2");
            this.labelAns2.Name = "labelAns2";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // valueBoxPitch
            // 
            resources.ApplyResources(this.valueBoxPitch, "valueBoxPitch");
            this.valueBoxPitch.Items.AddRange(new object[] {
            resources.GetString("valueBoxPitch.Items"),
            resources.GetString("valueBoxPitch.Items1")});
            this.valueBoxPitch.Name = "valueBoxPitch";
            this.valueBoxPitch.SelectedIndex = 1;
            this.valueBoxPitch.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxPitch.ValueChanged += new System.EventHandler(this.valueBoxPitch_ValueChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // flatButtonList
            // 
            resources.ApplyResources(this.flatButtonList, "flatButtonList");
            this.flatButtonList.FlatStyle = false;
            this.flatButtonList.Name = "flatButtonList";
            this.flatButtonList.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonList.ButtonClick += new System.EventHandler(this.flatButtonList_ButtonClick);
            // 
            // CalcCableRackWidthDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.flatButtonList);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.valueBoxPitch);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.labelAns2);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.valueBoxSpareWidth);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.labelRackWidth);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.labelAns);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.valueBoxC);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.valueBoxB);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.valueBoxA);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.radioButtonCommunication);
            this.Controls.Add(this.radioButtonPower);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalcCableRackWidthDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonPower;
        private System.Windows.Forms.RadioButton radioButtonCommunication;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.ValueBox valueBoxA;
        private System.Windows.Forms.Label label3;
        private ValleLia.Forms.Controls.ValueBox valueBoxB;
        private System.Windows.Forms.Label label4;
        private ValleLia.Forms.Controls.ValueBox valueBoxC;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelAns;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label labelRackWidth;
        private System.Windows.Forms.Label label9;
        private ValleLia.Forms.Controls.ValueBox valueBoxSpareWidth;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label labelAns2;
        private System.Windows.Forms.Label label11;
        private ValleLia.Forms.Controls.ValueBox valueBoxPitch;
        private System.Windows.Forms.Label label12;
        private ValleLia.Forms.Controls.FlatButton flatButtonList;

        public bool CommunicationMode
        {
            get
            {
                var ret = this.radioButtonCommunication.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                this.radioButtonCommunication.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public double ValueA
        {
            get
            {
                var ret = this.valueBoxA.ValueDouble;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                this.valueBoxA.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double ValueB
        {
            get
            {
                var ret = this.valueBoxB.ValueDouble;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                this.valueBoxB.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double ValueC
        {
            get
            {
                var ret = this.valueBoxC.ValueDouble;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                this.valueBoxC.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double SpareWidth
        {
            get
            {
                var ret = this.valueBoxSpareWidth.ValueDouble;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                this.valueBoxSpareWidth.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double Pitch
        {
            get
            {
                var ret = this.valueBoxPitch.ValueDouble;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                this.valueBoxPitch.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
    }
}
