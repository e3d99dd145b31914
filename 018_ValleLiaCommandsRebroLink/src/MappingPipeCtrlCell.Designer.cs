using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.RebroLink
{
	partial class MappingPipeCtrlCell
	{
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ValleLia.Commands.RebroLink.MappingPipeCtrlCell));
            this.comboBox_kind = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_spec = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_mark = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new GroupBox();
            this.cellSizeCheckBox = new CheckBox();
            this.comboBox_depth = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_size = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_sidethick = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_depththick = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_mudheight = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_step = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new GroupBox();
            this.textBox_manholename = new ValleLia.Forms.Controls.ValueBox();
            this.coverLabel = new Label();
            this.comboBox_manholesize = new ValleLia.Forms.Controls.ValueBox();
            this.comboBox_manholename = new ValleLia.Forms.Controls.ValueBox();
            this.textBox_Slop = new ValleLia.Forms.Controls.ValueBox();
            this.textBox_spec = new ValleLia.Forms.Controls.ValueBox();
            this.textBox_name = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();

            componentResourceManager.ApplyResources(this.comboBox_kind, "comboBox_kind");
            this.comboBox_kind.Name = "comboBox_kind";
            this.comboBox_kind.Style = ValueBoxStyle.List;
            this.comboBox_kind.SelectedIndexChanged += new EventHandler(this.comboBox_kind_SelectedIndexChanged);

            componentResourceManager.ApplyResources(this.comboBox_spec, "comboBox_spec");
            this.comboBox_spec.Name = "comboBox_spec";
            this.comboBox_spec.Style = ValueBoxStyle.Edit;
            this.comboBox_spec.SelectedIndexChanged += new EventHandler(this.comboBox_spec_SelectedIndexChanged);
            this.comboBox_spec.ValueChanged += new EventHandler(this.comboBox_spec_TextChanged);

            componentResourceManager.ApplyResources(this.comboBox_mark, "comboBox_mark");
            this.comboBox_mark.Name = "comboBox_mark";
            this.comboBox_mark.Style = ValueBoxStyle.List;
            this.comboBox_mark.SelectedIndexChanged += new EventHandler(this.comboBox_mark_SelectedIndexChanged);

            componentResourceManager.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.cellSizeCheckBox);
            this.groupBox2.Controls.Add(this.comboBox_depth);
            this.groupBox2.Controls.Add(this.comboBox_size);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;

            componentResourceManager.ApplyResources(this.cellSizeCheckBox, "cellSizeCheckBox");
            this.cellSizeCheckBox.Name = "cellSizeCheckBox";
            this.cellSizeCheckBox.UseVisualStyleBackColor = true;
            this.cellSizeCheckBox.CheckedChanged += new EventHandler(this.comboBox_size_CheckedChanged);

            componentResourceManager.ApplyResources(this.comboBox_depth, "comboBox_depth");
            this.comboBox_depth.Name = "comboBox_depth";
            this.comboBox_depth.Style = ValueBoxStyle.Edit;

            componentResourceManager.ApplyResources(this.comboBox_size, "comboBox_size");
            this.comboBox_size.Name = "comboBox_size";
            this.comboBox_size.Style = ValueBoxStyle.Edit;
            this.comboBox_size.ValueChanged += new EventHandler(this.comboBox_size_TextChanged);

            componentResourceManager.ApplyResources(this.comboBox_sidethick, "comboBox_sidethick");
            this.comboBox_sidethick.Name = "comboBox_sidethick";
            this.comboBox_sidethick.Style = ValueBoxStyle.Edit;

            componentResourceManager.ApplyResources(this.comboBox_depththick, "comboBox_depththick");
            this.comboBox_depththick.Name = "comboBox_depththick";
            this.comboBox_depththick.Style = ValueBoxStyle.Edit;

            componentResourceManager.ApplyResources(this.comboBox_mudheight, "comboBox_mudheight");
            this.comboBox_mudheight.Name = "comboBox_mudheight";
            this.comboBox_mudheight.Style = ValueBoxStyle.Edit;

            componentResourceManager.ApplyResources(this.comboBox_step, "comboBox_step");
            this.comboBox_step.Name = "comboBox_step";
            this.comboBox_step.Style = ValueBoxStyle.Edit;

            componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.textBox_manholename);
            this.groupBox1.Controls.Add(this.coverLabel);
            this.groupBox1.Controls.Add(this.comboBox_manholesize);
            this.groupBox1.Controls.Add(this.comboBox_manholename);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            componentResourceManager.ApplyResources(this.textBox_manholename, "textBox_manholename");
            this.textBox_manholename.Name = "textBox_manholename";

            componentResourceManager.ApplyResources(this.coverLabel, "coverLabel");
            this.coverLabel.Name = "coverLabel";

            componentResourceManager.ApplyResources(this.comboBox_manholesize, "comboBox_manholesize");
            this.comboBox_manholesize.Name = "comboBox_manholesize";
            this.comboBox_manholesize.Style = ValueBoxStyle.Edit;

            componentResourceManager.ApplyResources(this.comboBox_manholename, "comboBox_manholename");
            this.comboBox_manholename.Name = "comboBox_manholename";
            this.comboBox_manholename.Style = ValueBoxStyle.Edit;

            componentResourceManager.ApplyResources(this.textBox_Slop, "textBox_Slop");
            this.textBox_Slop.Name = "textBox_Slop";

            componentResourceManager.ApplyResources(this.textBox_spec, "textBox_spec");
            this.textBox_spec.Name = "textBox_spec";
            this.textBox_spec.ValueChanged += new EventHandler(this.textBox_spec_TextChanged);

            componentResourceManager.ApplyResources(this.textBox_name, "textBox_name");
            this.textBox_name.Name = "textBox_name";
            this.textBox_name.ValueChanged += new EventHandler(this.TextBox_name_ValueChanged);

            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;

            this.Controls.Add(this.textBox_name);
            this.Controls.Add(this.textBox_spec);
            this.Controls.Add(this.textBox_Slop);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.comboBox_step);
            this.Controls.Add(this.comboBox_mudheight);
            this.Controls.Add(this.comboBox_depththick);
            this.Controls.Add(this.comboBox_sidethick);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.comboBox_mark);
            this.Controls.Add(this.comboBox_spec);
            this.Controls.Add(this.comboBox_kind);
            this.Name = "MappingPipeCtrlCell";

            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region フィールド
        private Container components;

        private ValueBox comboBox_kind;
        private ValueBox comboBox_spec;
        private ValueBox comboBox_mark;
        private GroupBox groupBox2;
        private ValueBox comboBox_size;
        private ValueBox comboBox_depth;
        private CheckBox cellSizeCheckBox;
        private ValueBox comboBox_sidethick;
        private ValueBox comboBox_depththick;
        private ValueBox comboBox_mudheight;
        private ValueBox comboBox_step;
        private GroupBox groupBox1;
        private Label coverLabel;
        private ValueBox comboBox_manholesize;
        private ValueBox comboBox_manholename;
        private ValueBox textBox_Slop;
        private ValueBox textBox_manholename;
        private ValueBox textBox_spec;
        private ValueBox textBox_name;
        private string comboListName1;
        private string cellType;
        #endregion Fields
    }
}
