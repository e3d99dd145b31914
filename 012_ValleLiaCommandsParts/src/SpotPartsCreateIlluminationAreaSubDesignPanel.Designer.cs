using Container = System.ComponentModel.Container;
using Label = System.Windows.Forms.Label;
namespace ValleLia.Commands.Parts
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Architecture;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using CheckBox = System.Windows.Forms.CheckBox;
    using Container = System.ComponentModel.Container;
    using Label = System.Windows.Forms.Label;
    using SystemColors = System.Drawing.SystemColors;

    public class SpotPartsCreateIlluminationAreaSubDesignPanel : UserControl, ICommandChildPanel, IDesignDialogSubPanel
    {
        private CheckBox checkBoxIlluminationAreaPaint;
        public Colors PanelColors;
        public Widths PanelWidths;
        private bool isNotIncandescentLampMode;
        private PatternComboBox illuminationAreaPatternDarkestLuxComboBox;
        private PatternComboBox illuminationAreaPatternMiddleLuxComboBox;
        private PatternComboBox illuminationAreaPatternBrightestLuxComboBox;
        private WidthComboBox illuminationAreaWidthComboBox;
        private ColorComboBox illuminationAreaColorComboBox;
        private Label labelIlluminationArea;
        private Label label3;
        private Label label4;
        private Container components;
        private const string prefixParametersKey = "CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel.";

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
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
        }

        public SpotPartsCreateIlluminationAreaSubDesignPanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            Container components = this.components;
            if (components != null)
            {
                ((IDisposable) components).Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpotPartsCreateIlluminationAreaSubDesignPanel));
            this.checkBoxIlluminationAreaPaint = new CheckBox();
            this.labelIlluminationArea = new Label();
            this.illuminationAreaPatternDarkestLuxComboBox = new PatternComboBox();
            this.illuminationAreaPatternMiddleLuxComboBox = new PatternComboBox();
            this.illuminationAreaPatternBrightestLuxComboBox = new PatternComboBox();
            this.illuminationAreaWidthComboBox = new WidthComboBox();
            this.illuminationAreaColorComboBox = new ColorComboBox();
            this.label3 = new Label();
            this.label4 = new Label();
            base.SuspendLayout();
            resources.ApplyResources(this.checkBoxIlluminationAreaPaint, "checkBoxIlluminationAreaPaint");
            this.checkBoxIlluminationAreaPaint.Name = "checkBoxIlluminationAreaPaint";
            this.checkBoxIlluminationAreaPaint.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.labelIlluminationArea, "labelIlluminationArea");
            this.labelIlluminationArea.Name = "labelIlluminationArea";
            resources.ApplyResources(this.illuminationAreaPatternDarkestLuxComboBox, "illuminationAreaPatternDarkestLuxComboBox");
            this.illuminationAreaPatternDarkestLuxComboBox.BoxOnly = false;
            this.illuminationAreaPatternDarkestLuxComboBox.Name = "illuminationAreaPatternDarkestLuxComboBox";
            resources.ApplyResources(this.illuminationAreaPatternMiddleLuxComboBox, "illuminationAreaPatternMiddleLuxComboBox");
            this.illuminationAreaPatternMiddleLuxComboBox.BoxOnly = false;
            this.illuminationAreaPatternMiddleLuxComboBox.Name = "illuminationAreaPatternMiddleLuxComboBox";
            resources.ApplyResources(this.illuminationAreaPatternBrightestLuxComboBox, "illuminationAreaPatternBrightestLuxComboBox");
            this.illuminationAreaPatternBrightestLuxComboBox.BoxOnly = false;
            this.illuminationAreaPatternBrightestLuxComboBox.Name = "illuminationAreaPatternBrightestLuxComboBox";
            resources.ApplyResources(this.illuminationAreaWidthComboBox, "illuminationAreaWidthComboBox");
            this.illuminationAreaWidthComboBox.BoxOnly = false;
            this.illuminationAreaWidthComboBox.Name = "illuminationAreaWidthComboBox";
            resources.ApplyResources(this.illuminationAreaColorComboBox, "illuminationAreaColorComboBox");
            this.illuminationAreaColorComboBox.BoxOnly = false;
            this.illuminationAreaColorComboBox.ByPaper = true;
            this.illuminationAreaColorComboBox.Name = "illuminationAreaColorComboBox";
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = SystemColors.ControlText;
            this.label3.Name = "label3";
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = SystemColors.ControlText;
            this.label4.Name = "label4";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = SystemColors.Control;
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.checkBoxIlluminationAreaPaint);
            base.Controls.Add(this.illuminationAreaPatternDarkestLuxComboBox);
            base.Controls.Add(this.illuminationAreaPatternMiddleLuxComboBox);
            base.Controls.Add(this.illuminationAreaPatternBrightestLuxComboBox);
            base.Controls.Add(this.illuminationAreaWidthComboBox);
            base.Controls.Add(this.illuminationAreaColorComboBox);
            base.Controls.Add(this.labelIlluminationArea);
            base.Name = "SpotPartsCreateIlluminationAreaSubDesignPanel";
            base.ResumeLayout(false);
        }

        public bool IncandescentLampMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return !this.isNotIncandescentLampMode;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (this.isNotIncandescentLampMode != !value)
                {
                    string title = this.illuminationAreaPatternBrightestLuxComboBox.Title;
                    if (value)
                    {
                        this.illuminationAreaPatternBrightestLuxComboBox.Title = title.Replace("2(lx)", "1(lx)");
                        this.illuminationAreaPatternMiddleLuxComboBox.Title = "0.5";
                        this.illuminationAreaPatternDarkestLuxComboBox.Title = "0.25";
                    }
                    else
                    {
                        this.illuminationAreaPatternBrightestLuxComboBox.Title = title.Replace("1(lx)", "2(lx)");
                        this.illuminationAreaPatternMiddleLuxComboBox.Title = "1";
                        this.illuminationAreaPatternDarkestLuxComboBox.Title = "0.5";
                    }
                    this.isNotIncandescentLampMode = !value;
                }
            }
        }

        public Colors AllColors
        {
            set
            {
                this.illuminationAreaColorComboBox.Colors = value;
                GC.KeepAlive(this);
            }
        }

        public Widths AllWidths
        {
            set
            {
                this.illuminationAreaWidthComboBox.Widths = value;
                GC.KeepAlive(this);
            }
        }

        public PatternsEx AllPatterns
        {
            set
            {
                this.illuminationAreaPatternBrightestLuxComboBox.Patterns = value;
                this.illuminationAreaPatternMiddleLuxComboBox.Patterns = value;
                this.illuminationAreaPatternDarkestLuxComboBox.Patterns = value;
                GC.KeepAlive(this);
            }
        }

        public short EntityColorNo
        {
            set
            {
                this.illuminationAreaColorComboBox.LayerColorNo = value;
                GC.KeepAlive(this);
            }
        }

        public short EntityWidthNo
        {
            set
            {
                this.illuminationAreaWidthComboBox.LayerWidthNo = value;
                GC.KeepAlive(this);
            }
        }

        public short EntityPatternNo
        {
            set
            {
                this.illuminationAreaPatternBrightestLuxComboBox.LayerPatternNo = value;
                this.illuminationAreaPatternMiddleLuxComboBox.LayerPatternNo = value;
                this.illuminationAreaPatternDarkestLuxComboBox.LayerPatternNo = value;
                GC.KeepAlive(this);
            }
        }

        public short ColorNo
        {
            get
            {
                short colorNo = this.illuminationAreaColorComboBox.ColorNo;
                GC.KeepAlive(this);
                return colorNo;
            }
            set
            {
                this.illuminationAreaColorComboBox.ColorNo = value;
                GC.KeepAlive(this);
            }
        }

        public short WidthNo
        {
            get
            {
                short widthNo = this.illuminationAreaWidthComboBox.WidthNo;
                GC.KeepAlive(this);
                return widthNo;
            }
            set
            {
                this.illuminationAreaWidthComboBox.WidthNo = value;
                GC.KeepAlive(this);
            }
        }

        public short BrightestLuxPatternNo
        {
            get
            {
                short patternNo = this.illuminationAreaPatternBrightestLuxComboBox.PatternNo;
                GC.KeepAlive(this);
                return patternNo;
            }
            set
            {
                this.illuminationAreaPatternBrightestLuxComboBox.PatternNo = value;
                GC.KeepAlive(this);
            }
        }

        public short MiddleLuxPatternNo
        {
            get
            {
                short patternNo = this.illuminationAreaPatternMiddleLuxComboBox.PatternNo;
                GC.KeepAlive(this);
                return patternNo;
            }
            set
            {
                this.illuminationAreaPatternMiddleLuxComboBox.PatternNo = value;
                GC.KeepAlive(this);
            }
        }

        public short DarkestLuxPatternNo
        {
            get
            {
                short patternNo = this.illuminationAreaPatternDarkestLuxComboBox.PatternNo;
                GC.KeepAlive(this);
                return patternNo;
            }
            set
            {
                this.illuminationAreaPatternDarkestLuxComboBox.PatternNo = value;
                GC.KeepAlive(this);
            }
        }

        public bool Paint
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool check = this.checkBoxIlluminationAreaPaint.Checked;
                GC.KeepAlive(this);
                return check;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.checkBoxIlluminationAreaPaint.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public virtual void AcquireParameters()
        {
            this.illuminationAreaColorComboBox.ColorNo = Parameters.GetInt16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "ColorNo", 0);
            this.illuminationAreaWidthComboBox.WidthNo = Parameters.GetInt16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "WidthNo", 1);
            this.illuminationAreaPatternBrightestLuxComboBox.PatternNo = Parameters.GetInt16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "PatternNo.BrightestLux", 0);
            this.illuminationAreaPatternMiddleLuxComboBox.PatternNo = Parameters.GetInt16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "PatternNo.MiddleLux", 0);
            this.illuminationAreaPatternDarkestLuxComboBox.PatternNo = Parameters.GetInt16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "PatternNo.DarkestLux", 0);
            this.Paint = Parameters.GetBoolean("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "Paint", false);
            GC.KeepAlive(this);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Int16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "ColorNo", this.illuminationAreaColorComboBox.ColorNo);
            Parameters.set_Int16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "WidthNo", this.illuminationAreaWidthComboBox.WidthNo);
            Parameters.set_Int16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "PatternNo.BrightestLux", this.illuminationAreaPatternBrightestLuxComboBox.PatternNo);
            Parameters.set_Int16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "PatternNo.MiddleLux", this.illuminationAreaPatternMiddleLuxComboBox.PatternNo);
            Parameters.set_Int16("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "PatternNo.DarkestLux", this.illuminationAreaPatternDarkestLuxComboBox.PatternNo);
            Parameters.set_Boolean("CmdPanel.Parts.SpotPartsCreateIlluminationAreaSubDesignPanel." + "Paint", this.Paint);
            GC.KeepAlive(this);
        }

        public virtual void DialogLoad(DesignDialog dialog)
        {
            if (dialog.Color == 0)
            {
                this.EntityColorNo = dialog.LayerColor;
            }
            if (dialog.Width == 0)
            {
                this.EntityWidthNo = dialog.LayerWidth;
            }
            if (dialog.Pattern == 0)
            {
                this.EntityPatternNo = dialog.LayerPattern;
            }
            GC.KeepAlive(this);
        }

        public virtual void DialogClosed(DesignDialog dialog)
        {
        }

        public virtual void ColorSelectedChanged(DesignDialog dialog)
        {
            short color = dialog.Color;
            if (color == 0)
            {
                this.EntityColorNo = dialog.LayerColor;
            }
            else
            {
                this.EntityColorNo = color;
            }
        }

        public virtual void WidthSelectedChanged(DesignDialog dialog)
        {
            short width = dialog.Width;
            if (width == 0)
            {
                this.EntityWidthNo = dialog.LayerWidth;
            }
            else
            {
                this.EntityWidthNo = width;
            }
        }

        public virtual void PatternSelectedChanged(DesignDialog dialog)
        {
            short pattern = dialog.Pattern;
            if (pattern == 0)
            {
                this.EntityPatternNo = dialog.LayerPattern;
            }
            else
            {
                this.EntityPatternNo = pattern;
            }
        }

        public virtual void SpuitedEntity(DesignPanel designPanel, DbEntity entity)
        {
            this.ColorNo = 0;
            short colorNo = designPanel.Color;
            if (colorNo == 0)
            {
                colorNo = designPanel.LayerColor;
            }
            this.EntityColorNo = colorNo;
            this.WidthNo = 0;
            short widthNo = designPanel.Width;
            if (widthNo == 0)
            {
                widthNo = designPanel.LayerWidth;
            }
            this.EntityWidthNo = widthNo;
            this.BrightestLuxPatternNo = 0;
            this.MiddleLuxPatternNo = 0;
            this.DarkestLuxPatternNo = 0;
            short patternNo = designPanel.Pattern;
            if (patternNo == 0)
            {
                patternNo = designPanel.LayerPattern;
            }
            this.EntityPatternNo = patternNo;
            FacilityEntity entity2 = entity as FacilityEntity;
            if ((entity2 != null) && entity2.IsEmergencyLighting)
            {
                this.ColorNo = entity2.EmergencyLightingRangeColor;
                if (designPanel.UseDisplayDesign && (this.ColorNo == 0))
                {
                    this.ColorNo = colorNo;
                }
                this.WidthNo = entity2.EmergencyLightingRangeWidth;
                if (designPanel.UseDisplayDesign && (this.WidthNo == 0))
                {
                    this.WidthNo = widthNo;
                }
                this.BrightestLuxPatternNo = entity2.EmergencyLightingBrightestPattern;
                this.MiddleLuxPatternNo = entity2.EmergencyLightingMiddlePattern;
                this.DarkestLuxPatternNo = entity2.EmergencyLightingDarkestPattern;
                if (designPanel.UseDisplayDesign)
                {
                    if (this.BrightestLuxPatternNo == 0)
                    {
                        this.BrightestLuxPatternNo = patternNo;
                    }
                    if (this.MiddleLuxPatternNo == 0)
                    {
                        this.MiddleLuxPatternNo = patternNo;
                    }
                    if (this.DarkestLuxPatternNo == 0)
                    {
                        this.DarkestLuxPatternNo = patternNo;
                    }
                }
                this.Paint = entity2.EmergencyLightingRangePaint != default(PaintFlags);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        public virtual void ResetButtonClicked(DesignDialog dialog)
        {
            this.illuminationAreaColorComboBox.ColorNo = 0;
            this.illuminationAreaWidthComboBox.WidthNo = 1;
            this.illuminationAreaPatternBrightestLuxComboBox.PatternNo = 0;
            this.illuminationAreaPatternMiddleLuxComboBox.PatternNo = 0;
            this.illuminationAreaPatternDarkestLuxComboBox.PatternNo = 0;
            this.Paint = false;
        }
    }
}
