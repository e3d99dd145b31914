using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    partial class SymbolSubScriptAddContextPanel
    {
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBox;
        private global::System.Windows.Forms.CheckBox billboardCheckBox;
        private global::ValleLia.Forms.Controls.TextFormatSettingButton textFormatSettingButton;
        private global::System.Windows.Forms.GroupBox groupBox1;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
        private System.ComponentModel.Container components;
        private global::ValleLia.Forms.Controls.FlatButton subscriptDropButton;
        private System.Windows.Forms.PictureBox pictureBox3;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolSubScriptAddContextPanel));
            this.textBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.billboardCheckBox = new System.Windows.Forms.CheckBox();
            this.textFormatSettingButton = new ValleLia.Forms.Controls.TextFormatSettingButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
            this.subscriptDropButton = new ValleLia.Forms.Controls.FlatButton();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.MaxLength = 32766;
            this.textBox.Name = "textBox";
            this.textBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // billboardCheckBox
            // 
            resources.ApplyResources(this.billboardCheckBox, "billboardCheckBox");
            this.billboardCheckBox.Name = "billboardCheckBox";
            this.billboardCheckBox.UseVisualStyleBackColor = true;
            this.billboardCheckBox.CheckedChanged += new System.EventHandler(this.BillboardCheckBox_CheckedChanged);
            // 
            // textFormatSettingButton
            // 
            resources.ApplyResources(this.textFormatSettingButton, "textFormatSettingButton");
            this.textFormatSettingButton.ArchiBalloonATypeName = null;
            this.textFormatSettingButton.ArchiBalloonTypeName = "Plane";
            this.textFormatSettingButton.ArchiBalloonXTypeName = "Plane";
            this.textFormatSettingButton.ArchiBalloonYTypeName = "Plane";
            this.textFormatSettingButton.EnabledBillboard = true;
            this.textFormatSettingButton.EnabledSpuitButton = true;
            this.textFormatSettingButton.EnabledStandardScale = false;
            this.textFormatSettingButton.Name = "textFormatSettingButton";
            this.textFormatSettingButton.UndecidedStandardScale = false;
            this.textFormatSettingButton.UndecidedTextSize = false;
            this.textFormatSettingButton.TextFormatSpuitButtonClick += new System.EventHandler(this.TextFormatSettingButton_TextFormatSpuitButtonClick);
            this.textFormatSettingButton.TextFormatChanged += new System.EventHandler(this.TextFormatSettingButton_TextFormatChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonAlignVRightBottom
            // 
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVBottom
            // 
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVLeftBottom
            // 
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVRight
            // 
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVCenter
            // 
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVLeft
            // 
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVRightTop
            // 
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVTop
            // 
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVLeftTop
            // 
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // subscriptDropButton
            // 
            resources.ApplyResources(this.subscriptDropButton, "subscriptDropButton");
            this.subscriptDropButton.DropDownButton = true;
            this.subscriptDropButton.FlatStyle = false;
            this.subscriptDropButton.Name = "subscriptDropButton";
            this.subscriptDropButton.Click += new System.EventHandler(this.subscriptDropButton_Click);
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // SymbolSubScriptAddContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.subscriptDropButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.billboardCheckBox);
            this.Controls.Add(this.textFormatSettingButton);
            this.Controls.Add(this.textBox);
            this.Name = "SymbolSubScriptAddContextPanel";
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
