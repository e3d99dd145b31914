/*
 * Edits how a pipe center line is drawn: pen colour, width and pattern, the S and E protrusion,
 * the S and E pipe size, an insulation pen, and four on/off flags. Import methods load a
 * PipeCenterLine from a settings store and push each property into a control. Export methods build
 * a fresh PipeCenterLine from the controls, compare it with what the store already holds, and save
 * only when something differs, then raise an update flag. Protrusions are shown as percentages and
 * stored as fractions, so the two directions divide and multiply by 100. The control-to-property
 * mapping is written out four times and must stay identical in each.
 */
namespace ValleLia.Entities.Facility
{
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    using CheckBox = System.Windows.Forms.CheckBox;
    using Label = System.Windows.Forms.Label;
    using LocalSettingsData = ValleLia.Application.LocalSettingsData;

    public class OptionCenterLineExpressPanel : UserControl, ILocalSettingsPanel, IDrawingExpressionPanel
    {
        /// <summary>
        /// Main line pen selectors, filled from the application's shared lists in the constructor
        /// and read or set through ColorNo, WidthNo and PatternNo.
        /// </summary>
        private ColorComboBox colorComboBox1;
        private WidthComboBox widthComboBox1;
        private PatternComboBox patternComboBox1;
        private Label label1;
        private Label label2;
        private Label label3;
        private GroupBox groupBox1;
        private CheckBox checkBoxAddCircle;
        private Label label6;
        private Label label5;
        /// <summary>
        /// Protrusion boxes hold a percentage. Export divides it by 100 and Import multiplies the
        /// stored value by 100.
        /// </summary>
        private ComboBoxWithHeadline comboBoxProtrusionE;
        private ComboBoxWithHeadline comboBoxProtrusionS;
        /// <summary>
        /// Pipe size boxes pass their values to and from PipeCenterLine unchanged.
        /// </summary>
        private ComboBoxWithHeadline comboBoxPipeSizeE;
        private ComboBoxWithHeadline comboBoxPipeSizeS;
        private CheckBox checkBoxGrowJointPaint;
        private GroupBox groupBox2;
        /// <summary>
        /// Insulation pen selectors live in groupBox2 and map to InsulationPenWidth and
        /// InsulationPenPattern.
        /// </summary>
        private WidthComboBox insulationWidthComboBox;
        private Label label4;
        private PatternComboBox insulationPatternComboBox;
        private Label label7;
        private CheckBox checkBoxTuscalJointPaint;
        /// <summary>
        /// Starts checked in InitializeComponent, so it shows checked until an Import overwrites it
        /// from the store.
        /// </summary>
        private CheckBox innerInsulationCheckBox;
        /// <summary>
        /// Designer container. Nothing shown assigns it, so Dispose checks it for null before
        /// disposing it.
        /// </summary>
        private IContainer components = null;

        public OptionCenterLineExpressPanel ()
        {
            // Set true only as the last step of the try. If any earlier step throws, the finally
            // block sees false and disposes the base control before the exception reaches the
            // caller.
            bool succeeded = false;
            try
            {
                // Must run first because it creates every control; each field used below is null
                // until it returns.
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl) this);
                // Sets the panel's Text caption.
                base.Text = "複線の表現";
                // Each pattern combo gets its own PatternsEx built over Application.Patterns,
                // while colours and widths are assigned straight from the application lists.
                this.colorComboBox1.Colors = ValleLia.Application.Colors;
                this.widthComboBox1.Widths = ValleLia.Application.Widths;
                this.patternComboBox1.Patterns = new PatternsEx(ValleLia.Application.Patterns);
                // Preset protrusion percentages 50, 60, …, 200 (sixteen entries) are added to both
                // protrusion boxes in the same order.
                for (int percent = 50; percent <= 200; percent = percent + 10)
                {
                    this.comboBoxProtrusionE.Items.Add(percent);
                    this.comboBoxProtrusionS.Items.Add(percent);
                }
                // Preset pipe sizes 100 through 1000 in steps of 100 (ten entries); 0x3e8 is 1000.
                for (int pipeSize = 100; pipeSize <= 0x3e8; pipeSize = pipeSize + 100)
                {
                    this.comboBoxPipeSizeE.Items.Add(pipeSize);
                    this.comboBoxPipeSizeS.Items.Add(pipeSize);
                }
                this.insulationWidthComboBox.Widths = ValleLia.Application.Widths;
                this.insulationPatternComboBox.Patterns = new PatternsEx(ValleLia.Application.Patterns);
                // Keeps the instance reachable up to this point; the same call ends each non-empty
                // public method here.
                GC.KeepAlive(this);
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    // Calls the base Dispose directly, so this class's override does not run on
                    // this path.
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose (bool disposing)
        {
            // With disposing true, the components container is released and then the base. With
            // false, the call only passes through to the base.
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    // In finally so the base control is released even if disposing the container
                    // throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Builds a PipeCenterLine from the controls and writes it to the given provider. For
        /// example, a protrusion box showing 150 becomes 1.5, and a pipe size of 300 stays 300.
        /// </summary>
        public virtual void ExportDatabaseSettings (SettingsProvider data, ref bool drawingUpdateFlag)
        {
            PipeCenterLine line = new PipeCenterLine {
                PenColor = this.colorComboBox1.ColorNo,
                PenWidth = this.widthComboBox1.WidthNo,
                PenPattern = this.patternComboBox1.PatternNo,
                ProtrusionS = this.comboBoxProtrusionS.ValueDouble / 100.0,
                ProtrusionE = this.comboBoxProtrusionE.ValueDouble / 100.0,
                PipeSizeS = this.comboBoxPipeSizeS.ValueDouble,
                PipeSizeE = this.comboBoxPipeSizeE.ValueDouble,
                InsulationPenWidth = this.insulationWidthComboBox.WidthNo,
                InsulationPenPattern = this.insulationPatternComboBox.PatternNo,
                IsShowInnerInsulation = this.innerInsulationCheckBox.Checked,
                AddVertical = this.checkBoxAddCircle.Checked,
                GrowJointPaint = this.checkBoxGrowJointPaint.Checked,
                TuscalJointPaint = this.checkBoxTuscalJointPaint.Checked
            };
            // line2 is what the store holds now. Only when Equals reports a difference is the
            // edited line saved and drawingUpdateFlag set. The flag is never cleared here, so a
            // caller can pass one flag through several panels and learn whether any of them
            // changed.
            PipeCenterLine line2 = new PipeCenterLine();
            line2.Load(data);
            if (!line2.Equals(line))
            {
                line.Save(data);
                drawingUpdateFlag = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same mapping and compare-then-save rule as ExportDatabaseSettings. The target store is
        /// data.DatabaseSettings, and a change is reported through status.AllDrawingUpdate instead
        /// of a ref flag.
        /// </summary>
        public virtual void ExportSettings (LocalSettingsData data, LocalSettingsStatus status)
        {
            PipeCenterLine line = new PipeCenterLine {
                PenColor = this.colorComboBox1.ColorNo,
                PenWidth = this.widthComboBox1.WidthNo,
                PenPattern = this.patternComboBox1.PatternNo,
                ProtrusionS = this.comboBoxProtrusionS.ValueDouble / 100.0,
                ProtrusionE = this.comboBoxProtrusionE.ValueDouble / 100.0,
                PipeSizeS = this.comboBoxPipeSizeS.ValueDouble,
                PipeSizeE = this.comboBoxPipeSizeE.ValueDouble,
                InsulationPenWidth = this.insulationWidthComboBox.WidthNo,
                InsulationPenPattern = this.insulationPatternComboBox.PatternNo,
                IsShowInnerInsulation = this.innerInsulationCheckBox.Checked,
                AddVertical = this.checkBoxAddCircle.Checked,
                GrowJointPaint = this.checkBoxGrowJointPaint.Checked,
                TuscalJointPaint = this.checkBoxTuscalJointPaint.Checked
            };
            PipeCenterLine line2 = new PipeCenterLine();
            line2.Load(data.DatabaseSettings);
            // AllDrawingUpdate is only ever set true here, never reset, so an earlier panel's
            // request for a redraw survives.
            if (!line2.Equals(line))
            {
                line.Save(data.DatabaseSettings);
                status.AllDrawingUpdate = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates every control, suspends layout on both group boxes and the panel, applies
        /// per-name resources, and then resumes layout. ApplyResources looks properties up by the
        /// string key, so renaming a control needs its resource keys renamed to match.
        /// </summary>
        private void InitializeComponent ()
        {
            ComponentResourceManager manager = new ComponentResourceManager (typeof (OptionCenterLineExpressPanel));
            this.colorComboBox1 = new ColorComboBox();
            this.widthComboBox1 = new WidthComboBox();
            this.patternComboBox1 = new PatternComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.groupBox1 = new GroupBox();
            this.label6 = new Label();
            this.label5 = new Label();
            this.comboBoxProtrusionE = new ComboBoxWithHeadline();
            this.comboBoxProtrusionS = new ComboBoxWithHeadline();
            this.comboBoxPipeSizeE = new ComboBoxWithHeadline();
            this.comboBoxPipeSizeS = new ComboBoxWithHeadline();
            this.checkBoxAddCircle = new CheckBox();
            this.checkBoxGrowJointPaint = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.innerInsulationCheckBox = new CheckBox();
            this.insulationWidthComboBox = new WidthComboBox();
            this.label4 = new Label();
            this.insulationPatternComboBox = new PatternComboBox();
            this.label7 = new Label();
            this.checkBoxTuscalJointPaint = new CheckBox();
            // Layout is suspended so the many property changes below do not each trigger a layout
            // pass. The matching ResumeLayout and PerformLayout calls come at the end.
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            base.SuspendLayout();
            manager.ApplyResources(this.colorComboBox1, "colorComboBox1");
            this.colorComboBox1.Name = "colorComboBox1";
            manager.ApplyResources(this.widthComboBox1, "widthComboBox1");
            this.widthComboBox1.Name = "widthComboBox1";
            manager.ApplyResources(this.patternComboBox1, "patternComboBox1");
            this.patternComboBox1.Name = "patternComboBox1";
            manager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            manager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            manager.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            manager.ApplyResources(this.groupBox1, "groupBox1");
            // groupBox1 holds the main pen selectors, the protrusion boxes and the pipe size
            // boxes, together with their labels.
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
            manager.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            manager.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            manager.ApplyResources(this.comboBoxProtrusionE, "comboBoxProtrusionE");
            // All four value boxes get the same MaxLength and ValueBoxStyle.Number; keep them
            // alike when adding another.
            this.comboBoxProtrusionE.MaxLength = 0x7ffe;
            this.comboBoxProtrusionE.Name = "comboBoxProtrusionE";
            this.comboBoxProtrusionE.Style = ValueBoxStyle.Number;
            manager.ApplyResources(this.comboBoxProtrusionS, "comboBoxProtrusionS");
            this.comboBoxProtrusionS.MaxLength = 0x7ffe;
            this.comboBoxProtrusionS.Name = "comboBoxProtrusionS";
            this.comboBoxProtrusionS.Style = ValueBoxStyle.Number;
            manager.ApplyResources(this.comboBoxPipeSizeE, "comboBoxPipeSizeE");
            this.comboBoxPipeSizeE.MaxLength = 0x7ffe;
            this.comboBoxPipeSizeE.Name = "comboBoxPipeSizeE";
            this.comboBoxPipeSizeE.Style = ValueBoxStyle.Number;
            manager.ApplyResources(this.comboBoxPipeSizeS, "comboBoxPipeSizeS");
            this.comboBoxPipeSizeS.MaxLength = 0x7ffe;
            this.comboBoxPipeSizeS.Name = "comboBoxPipeSizeS";
            this.comboBoxPipeSizeS.Style = ValueBoxStyle.Number;
            manager.ApplyResources(this.checkBoxAddCircle, "checkBoxAddCircle");
            this.checkBoxAddCircle.Name = "checkBoxAddCircle";
            this.checkBoxAddCircle.UseVisualStyleBackColor = true;
            manager.ApplyResources(this.checkBoxGrowJointPaint, "checkBoxGrowJointPaint");
            this.checkBoxGrowJointPaint.Name = "checkBoxGrowJointPaint";
            this.checkBoxGrowJointPaint.UseVisualStyleBackColor = true;
            manager.ApplyResources(this.groupBox2, "groupBox2");
            // groupBox2 holds the inner-insulation checkbox and the insulation width and pattern
            // selectors with their labels.
            this.groupBox2.Controls.Add(this.innerInsulationCheckBox);
            this.groupBox2.Controls.Add(this.insulationWidthComboBox);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.insulationPatternComboBox);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            manager.ApplyResources(this.innerInsulationCheckBox, "innerInsulationCheckBox");
            this.innerInsulationCheckBox.Checked = true;
            this.innerInsulationCheckBox.CheckState = CheckState.Checked;
            this.innerInsulationCheckBox.Name = "innerInsulationCheckBox";
            this.innerInsulationCheckBox.UseVisualStyleBackColor = true;
            manager.ApplyResources(this.insulationWidthComboBox, "insulationWidthComboBox");
            this.insulationWidthComboBox.Name = "insulationWidthComboBox";
            manager.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            manager.ApplyResources(this.insulationPatternComboBox, "insulationPatternComboBox");
            this.insulationPatternComboBox.Name = "insulationPatternComboBox";
            manager.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            manager.ApplyResources(this.checkBoxTuscalJointPaint, "checkBoxTuscalJointPaint");
            this.checkBoxTuscalJointPaint.Name = "checkBoxTuscalJointPaint";
            this.checkBoxTuscalJointPaint.UseVisualStyleBackColor = true;
            // "$this" is the resource key for the panel itself. AutoScaleMode is then set to Dpi
            // so the panel scales with screen DPI.
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            // The order of Controls.Add sets the children's z-order within the panel.
            base.Controls.Add(this.checkBoxTuscalJointPaint);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.checkBoxGrowJointPaint);
            base.Controls.Add(this.checkBoxAddCircle);
            base.Controls.Add(this.groupBox1);
            base.Name = "OptionCenterLineExpressPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Loads a PipeCenterLine from the provider and sets every control from it. A stored
        /// protrusion of 0.8 shows as 80, while pipe sizes and the other properties are copied as
        /// they are.
        /// </summary>
        public virtual void ImportDatabaseSettings (SettingsProvider data)
        {
            PipeCenterLine line = new PipeCenterLine();
            line.Load(data);
            this.colorComboBox1.ColorNo = line.PenColor;
            this.widthComboBox1.WidthNo = line.PenWidth;
            this.patternComboBox1.PatternNo = line.PenPattern;
            this.comboBoxProtrusionS.ValueDouble = line.ProtrusionS * 100.0;
            this.comboBoxProtrusionE.ValueDouble = line.ProtrusionE * 100.0;
            this.comboBoxPipeSizeS.ValueDouble = line.PipeSizeS;
            this.comboBoxPipeSizeE.ValueDouble = line.PipeSizeE;
            this.insulationWidthComboBox.WidthNo = line.InsulationPenWidth;
            this.insulationPatternComboBox.PatternNo = line.InsulationPenPattern;
            this.innerInsulationCheckBox.Checked = line.IsShowInnerInsulation;
            this.checkBoxAddCircle.Checked = line.AddVertical;
            this.checkBoxGrowJointPaint.Checked = line.GrowJointPaint;
            this.checkBoxTuscalJointPaint.Checked = line.TuscalJointPaint;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same as ImportDatabaseSettings but reads data.DatabaseSettings, the same store that
        /// ExportSettings compares against and writes.
        /// </summary>
        public virtual void ImportSettings (LocalSettingsData data)
        {
            PipeCenterLine line = new PipeCenterLine();
            line.Load(data.DatabaseSettings);
            this.colorComboBox1.ColorNo = line.PenColor;
            this.widthComboBox1.WidthNo = line.PenWidth;
            this.patternComboBox1.PatternNo = line.PenPattern;
            this.comboBoxProtrusionS.ValueDouble = line.ProtrusionS * 100.0;
            this.comboBoxProtrusionE.ValueDouble = line.ProtrusionE * 100.0;
            this.comboBoxPipeSizeS.ValueDouble = line.PipeSizeS;
            this.comboBoxPipeSizeE.ValueDouble = line.PipeSizeE;
            this.insulationWidthComboBox.WidthNo = line.InsulationPenWidth;
            this.insulationPatternComboBox.PatternNo = line.InsulationPenPattern;
            this.innerInsulationCheckBox.Checked = line.IsShowInnerInsulation;
            this.checkBoxAddCircle.Checked = line.AddVertical;
            this.checkBoxGrowJointPaint.Checked = line.GrowJointPaint;
            this.checkBoxTuscalJointPaint.Checked = line.TuscalJointPaint;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Takes no action for this panel; virtual so a subclass can react to dialog action
        /// messages.
        /// </summary>
        public virtual void OnActionMessage (LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Nothing here depends on the dialog's state, so there is nothing to refresh; a subclass
        /// may override.
        /// </summary>
        public virtual void UpdatePanel (ILocalSettingsDialog dialog)
        {
        }
    }
}
