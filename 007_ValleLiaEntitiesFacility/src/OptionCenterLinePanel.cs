/*
 * A Windows Forms options panel that edits the drawing settings of a PipeCenterLine: pen color,
 * width and pattern, start and end protrusion and pipe size, insulation pen width and pattern, and
 * three flags. The constructor fills each combo box's choice list from the application's color,
 * width and pattern tables. ImportSettings loads a PipeCenterLine from the local settings into the
 * controls. ExportSettings rebuilds one from the controls and writes it back only when it differs
 * from what is stored.
 */
namespace ValleLia.Entities.Facility
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using ValleLia.Drawing;
    using ValleLia.Databases;
    using ValleLia.Primitives;
    using ValleLia.Math;
    using Label = System.Windows.Forms.Label;
    using LocalSettingsData = ValleLia.Application.LocalSettingsData;

    public class OptionCenterLinePanel :
        UserControl,
        ILocalSettingsPanel
    {
        private ColorComboBox colorComboBox1;
        private WidthComboBox widthComboBox1;
        private PatternComboBox patternComboBox1;
        private Label label1;
        private Label label2;
        private Label label3;
        private GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxAddCircle;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// The S and E pairs hold start and end values; protrusions are shown scaled by 100 and
        /// pipe sizes unscaled.
        /// </summary>
        private ComboBoxWithHeadline comboBoxProtrusionE;
        private ComboBoxWithHeadline comboBoxProtrusionS;
        private ComboBoxWithHeadline comboBoxPipeSizeE;
        private ComboBoxWithHeadline comboBoxPipeSizeS;
        private System.Windows.Forms.CheckBox checkBoxGrowJointPaint;
        private System.Windows.Forms.GroupBox groupBox2;
        private WidthComboBox insulationWidthComboBox;
        private System.Windows.Forms.Label label4;
        private PatternComboBox insulationPatternComboBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBoxTuscalJointPaint;
        private IContainer components;

        public OptionCenterLinePanel()
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "双线显示";

            this.colorComboBox1.Colors = ValleLia.Application.Colors;
            this.widthComboBox1.Widths = ValleLia.Application.Widths;
            // Each pattern combo gets its own PatternsEx built over the same application pattern
            // table.
            this.patternComboBox1.Patterns = new PatternsEx(ValleLia.Application.Patterns);

            // Sixteen entries, 50 to 200 in steps of 10, shared by start and end; 150 on screen
            // stands for a stored protrusion of 1.5.
            for (int i = 50; i <= 200; i += 10)
            {
                this.comboBoxProtrusionE.Items.Add(i);
                this.comboBoxProtrusionS.Items.Add(i);
            }

            // Ten entries, 100 to 1000, stored as shown without scaling.
            for (int i = 100; i <= 1000; i += 100)
            {
                this.comboBoxPipeSizeE.Items.Add(i);
                this.comboBoxPipeSizeS.Items.Add(i);
            }

            this.insulationWidthComboBox.Widths = ValleLia.Application.Widths;
            this.insulationPatternComboBox.Patterns = new PatternsEx(ValleLia.Application.Patterns);
        }

        /// <summary>
        /// The designer's components container is released only on an explicit Dispose; the base
        /// call disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while each control gets its resources and parent, then resumed once
        /// so that all of them are placed in a single pass.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionCenterLinePanel));
            this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
            this.widthComboBox1 = new ValleLia.Forms.Controls.WidthComboBox();
            this.patternComboBox1 = new ValleLia.Forms.Controls.PatternComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxProtrusionE = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxProtrusionS = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxPipeSizeE = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxPipeSizeS = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxAddCircle = new System.Windows.Forms.CheckBox();
            this.checkBoxGrowJointPaint = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.insulationWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.insulationPatternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBoxTuscalJointPaint = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // colorComboBox1
            // 
            resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
            this.colorComboBox1.Name = "colorComboBox1";
            // 
            // widthComboBox1
            // 
            resources.ApplyResources(this.widthComboBox1, "widthComboBox1");
            this.widthComboBox1.Name = "widthComboBox1";
            // 
            // patternComboBox1
            // 
            resources.ApplyResources(this.patternComboBox1, "patternComboBox1");
            this.patternComboBox1.Name = "patternComboBox1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.widthComboBox1);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.colorComboBox1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.patternComboBox1);
            this.groupBox1.Controls.Add(this.comboBoxProtrusionE);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.comboBoxProtrusionS);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxPipeSizeE);
            this.groupBox1.Controls.Add(this.comboBoxPipeSizeS);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxProtrusionE
            // 
            resources.ApplyResources(this.comboBoxProtrusionE, "comboBoxProtrusionE");
            this.comboBoxProtrusionE.Name = "comboBoxProtrusionE";
            this.comboBoxProtrusionE.Style = ValleLia.Forms.Controls.ValueBoxStyle.FitOneChar;
            // 
            // comboBoxProtrusionS
            // 
            resources.ApplyResources(this.comboBoxProtrusionS, "comboBoxProtrusionS");
            this.comboBoxProtrusionS.Name = "comboBoxProtrusionS";
            this.comboBoxProtrusionS.Style = ValleLia.Forms.Controls.ValueBoxStyle.FitOneChar;
            // 
            // comboBoxPipeSizeE
            // 
            resources.ApplyResources(this.comboBoxPipeSizeE, "comboBoxPipeSizeE");
            this.comboBoxPipeSizeE.Name = "comboBoxPipeSizeE";
            this.comboBoxPipeSizeE.Style = ValleLia.Forms.Controls.ValueBoxStyle.FitOneChar;
            // 
            // comboBoxPipeSizeS
            // 
            resources.ApplyResources(this.comboBoxPipeSizeS, "comboBoxPipeSizeS");
            this.comboBoxPipeSizeS.Name = "comboBoxPipeSizeS";
            this.comboBoxPipeSizeS.Style = ValleLia.Forms.Controls.ValueBoxStyle.FitOneChar;
            // 
            // checkBoxAddCircle
            // 
            resources.ApplyResources(this.checkBoxAddCircle, "checkBoxAddCircle");
            this.checkBoxAddCircle.Name = "checkBoxAddCircle";
            this.checkBoxAddCircle.UseVisualStyleBackColor = true;
            // 
            // checkBoxGrowJointPaint
            // 
            resources.ApplyResources(this.checkBoxGrowJointPaint, "checkBoxGrowJointPaint");
            this.checkBoxGrowJointPaint.Name = "checkBoxGrowJointPaint";
            this.checkBoxGrowJointPaint.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.insulationWidthComboBox);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.insulationPatternComboBox);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // insulationWidthComboBox
            // 
            resources.ApplyResources(this.insulationWidthComboBox, "insulationWidthComboBox");
            this.insulationWidthComboBox.Name = "insulationWidthComboBox";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // insulationPatternComboBox
            // 
            resources.ApplyResources(this.insulationPatternComboBox, "insulationPatternComboBox");
            this.insulationPatternComboBox.Name = "insulationPatternComboBox";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // checkBoxTuscalJointPaint
            // 
            resources.ApplyResources(this.checkBoxTuscalJointPaint, "checkBoxTuscalJointPaint");
            this.checkBoxTuscalJointPaint.Name = "checkBoxTuscalJointPaint";
            this.checkBoxTuscalJointPaint.UseVisualStyleBackColor = true;
            // 
            // OptionCenterLinePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxTuscalJointPaint);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.checkBoxGrowJointPaint);
            this.Controls.Add(this.checkBoxAddCircle);
            this.Controls.Add(this.groupBox1);
            this.Name = "OptionCenterLinePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Reads the stored line and copies every setting into its control, the inverse of
        /// ExportSettings.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            PipeCenterLine line = new PipeCenterLine();
            line.Load(data.LocalSettings);

            this.colorComboBox1.ColorNo = line.PenColor;
            this.widthComboBox1.WidthNo = line.PenWidth;
            this.patternComboBox1.PatternNo = line.PenPattern;

            // Stored ratios are multiplied by 100 for display, so 0.8 appears as 80.
            this.comboBoxProtrusionS.ValueDouble = line.ProtrusionS * 100;
            this.comboBoxProtrusionE.ValueDouble = line.ProtrusionE * 100;
            this.comboBoxPipeSizeS.ValueDouble = line.PipeSizeS;
            this.comboBoxPipeSizeE.ValueDouble = line.PipeSizeE;

            this.insulationWidthComboBox.WidthNo = line.InsulationPenWidth;
            this.insulationPatternComboBox.PatternNo = line.InsulationPenPattern;

            this.checkBoxAddCircle.Checked = line.AddVertical;
            this.checkBoxGrowJointPaint.Checked = line.GrowJointPaint;
            this.checkBoxTuscalJointPaint.Checked = line.TuscalJointPaint;
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            PipeCenterLine nowLine = new PipeCenterLine();
            nowLine.PenColor = this.colorComboBox1.ColorNo;
            nowLine.PenWidth = this.widthComboBox1.WidthNo;
            nowLine.PenPattern = this.patternComboBox1.PatternNo;
            // Divides by 100 to undo the import scaling, so a shown 120 becomes a stored 1.2.
            nowLine.ProtrusionS = this.comboBoxProtrusionS.ValueDouble / 100;
            nowLine.ProtrusionE = this.comboBoxProtrusionE.ValueDouble / 100;
            nowLine.PipeSizeS = this.comboBoxPipeSizeS.ValueDouble;
            nowLine.PipeSizeE = this.comboBoxPipeSizeE.ValueDouble;
            nowLine.InsulationPenWidth = this.insulationWidthComboBox.WidthNo;
            nowLine.InsulationPenPattern = this.insulationPatternComboBox.PatternNo;
            nowLine.AddVertical = this.checkBoxAddCircle.Checked;
            nowLine.GrowJointPaint = this.checkBoxGrowJointPaint.Checked;
            nowLine.TuscalJointPaint = this.checkBoxTuscalJointPaint.Checked;

            // A second instance is loaded fresh from the same settings so the edited values can be
            // compared against what is stored.
            PipeCenterLine strored = new PipeCenterLine();
            strored.Load(data.LocalSettings);

            // When PipeCenterLine.Equals reports no change, nothing is saved and status is left as
            // it was, so no full redraw is requested.
            if (!strored.Equals(nowLine))
            {
                nowLine.Save(data.LocalSettings);
                status.AllDrawingUpdate = true;
            }
        }

        /// <summary>
        /// Empty here; virtual so a derived panel can react to the dialog.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }
    }
}
