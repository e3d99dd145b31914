/*
 * A WinForms panel that edits the sleeve center-line drawing settings (on/off, length, pen color,
 * width and pattern) and two output-point choices, stored through SleeveCenterLineSettings. It has
 * two parallel load/save pairs: ImportSettings/ExportSettings work on
 * LocalSettingsData.DatabaseSettings and report changes through LocalSettingsStatus, while
 * ImportDatabaseSettings/ExportDatabaseSettings take a SettingsProvider and report through a ref
 * flag. Each import loads a fresh settings object, copies its values into the controls, then runs
 * the check-box handler so the enabled state matches. Each export reloads the stored values,
 * compares the center-line ones with the controls, writes the control values back and saves.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Entities.Architecture
{
    public class SleeveSettingPanelExpress : System.Windows.Forms.UserControl, ValleLia.Forms.ILocalSettingsPanel , ValleLia.Forms.IDrawingExpressionPanel
    {
        #region Windows フォーム デザイナ

        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxCenterLine;
        private WidthComboBox widthComboBox1;
        private ColorComboBox colorComboBox1;
        private System.Windows.Forms.Label label3;
        private PatternComboBox patternComboBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private ValueBox valueBoxLength;
        private GroupBox outputPointGroupBox;
        /// <summary>
        /// These two drop-downs share one item list; their SelectedIndex is cast to and from
        /// SleeveCenterLineSettings.OutputType, so the order of the items decides which enum value
        /// each entry stands for.
        /// </summary>
        private ValueBox floorBoxingValueBox;
        private ValueBox boxingValueBox;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        public SleeveSettingPanelExpress()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            // Runs after InitializeComponent, so the controls built there already exist when the
            // font is set up.
            Application.DpiHelper.SetupDefaultFont(this);

            this.Text = "図面表現";
            // The three pen pickers list the application-wide colors, widths and patterns, and are
            // read and written by number (ColorNo, WidthNo, PatternNo).
            colorComboBox1.Colors = Application.Colors;
            widthComboBox1.Widths = Application.Widths;
            patternComboBox1.Patterns = new PatternsEx(Application.Patterns);

            // The import methods select by position in these items, so both lists are filled here,
            // in the constructor, before any import runs.
            boxingValueBox.Items.AddRange( Application.ValueLists["SleeveSettingPanelExpress.OutputPointType"].ToArray() );
            floorBoxingValueBox.Items.AddRange( Application.ValueLists["SleeveSettingPanelExpress.OutputPointType"].ToArray() );
        
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// デザイナサポートに必要なメソッドです。このメソッドの内容を
        /// コードエディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SleeveSettingPanelExpress));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.valueBoxLength = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxCenterLine = new System.Windows.Forms.CheckBox();
            this.widthComboBox1 = new ValleLia.Forms.Controls.WidthComboBox();
            this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.patternComboBox1 = new ValleLia.Forms.Controls.PatternComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.outputPointGroupBox = new System.Windows.Forms.GroupBox();
            this.floorBoxingValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.boxingValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox3.SuspendLayout();
            this.outputPointGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.valueBoxLength);
            this.groupBox3.Controls.Add(this.checkBoxCenterLine);
            this.groupBox3.Controls.Add(this.widthComboBox1);
            this.groupBox3.Controls.Add(this.colorComboBox1);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.patternComboBox1);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // valueBoxLength
            // 
            resources.ApplyResources(this.valueBoxLength, "valueBoxLength");
            this.valueBoxLength.Name = "valueBoxLength";
            this.valueBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // checkBoxCenterLine
            // 
            resources.ApplyResources(this.checkBoxCenterLine, "checkBoxCenterLine");
            this.checkBoxCenterLine.Name = "checkBoxCenterLine";
            this.checkBoxCenterLine.UseVisualStyleBackColor = true;
            this.checkBoxCenterLine.CheckedChanged += new System.EventHandler(this.checkBoxCenterLine_CheckedChanged);
            // 
            // widthComboBox1
            // 
            resources.ApplyResources(this.widthComboBox1, "widthComboBox1");
            this.widthComboBox1.Name = "widthComboBox1";
            // 
            // colorComboBox1
            // 
            resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
            this.colorComboBox1.Name = "colorComboBox1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // patternComboBox1
            // 
            resources.ApplyResources(this.patternComboBox1, "patternComboBox1");
            this.patternComboBox1.Name = "patternComboBox1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // outputPointGroupBox
            // 
            resources.ApplyResources(this.outputPointGroupBox, "outputPointGroupBox");
            this.outputPointGroupBox.Controls.Add(this.floorBoxingValueBox);
            this.outputPointGroupBox.Controls.Add(this.boxingValueBox);
            this.outputPointGroupBox.Name = "outputPointGroupBox";
            this.outputPointGroupBox.TabStop = false;
            // 
            // floorBoxingValueBox
            // 
            resources.ApplyResources(this.floorBoxingValueBox, "floorBoxingValueBox");
            this.floorBoxingValueBox.Name = "floorBoxingValueBox";
            this.floorBoxingValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // boxingValueBox
            // 
            resources.ApplyResources(this.boxingValueBox, "boxingValueBox");
            this.boxingValueBox.Name = "boxingValueBox";
            this.boxingValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // SleeveSettingPanelExpress
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.outputPointGroupBox);
            this.Controls.Add(this.groupBox3);
            this.Name = "SleeveSettingPanelExpress";
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.outputPointGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // A new settings object is built on each call; apart from its controls, the panel
            // keeps no copy of the settings between import and export.
            var settings = new SleeveCenterLineSettings();
            settings.Load(data.DatabaseSettings);

            this.checkBoxCenterLine.Checked = settings.CenterLineEnabled;
            this.valueBoxLength.ValueDouble = settings.CenterLineLength;
            this.colorComboBox1.ColorNo = settings.CenterLinePenColor;
            this.widthComboBox1.WidthNo = settings.CenterLinePenWidth;
            this.patternComboBox1.PatternNo = settings.CenterLinePenPattern;
            // The enum value becomes the list position, e.g. an OutputType whose value is 1
            // selects the second item.
            this.boxingValueBox.SelectedIndex = ( int )settings.BoxingOutputType;
            this.floorBoxingValueBox.SelectedIndex = ( int )settings.FloorBoxingOutputType;

            // Setting Checked raises no CheckedChanged when the value is unchanged, so the handler
            // is called directly to bring the four center-line controls into line with the loaded
            // flag.
            checkBoxCenterLine_CheckedChanged( null , null );
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            var settings = new SleeveCenterLineSettings();
            // Loading the stored values first lets each field below be compared with what is saved
            // now before it is overwritten.
            settings.Load( data.DatabaseSettings );

            // Each of the five center-line fields follows the same pattern: a difference sets
            // AllDrawingUpdate to true, e.g. a stored length of 100 against 150 in the box. The
            // flag is never set back to false here, so a true set elsewhere is kept.
            var oldCenterLineEnabled = settings.CenterLineEnabled;
            if( oldCenterLineEnabled != this.checkBoxCenterLine.Checked )
            {
                status.AllDrawingUpdate = true;
            }
            settings.CenterLineEnabled = this.checkBoxCenterLine.Checked;

            var oldCenterLineLength = settings.CenterLineLength;
            if( oldCenterLineLength != this.valueBoxLength.ValueDouble )
            {
                status.AllDrawingUpdate = true;
            }
            settings.CenterLineLength = this.valueBoxLength.ValueDouble;

            var oldCenterLinePenColor = settings.CenterLinePenColor;
            if( oldCenterLinePenColor != this.colorComboBox1.ColorNo )
            {
                status.AllDrawingUpdate = true;
            }
            settings.CenterLinePenColor = this.colorComboBox1.ColorNo;

            var oldCenterLinePenWidth = settings.CenterLinePenWidth;
            if( oldCenterLinePenWidth != this.widthComboBox1.WidthNo )
            {
                status.AllDrawingUpdate = true;
            }
            settings.CenterLinePenWidth = this.widthComboBox1.WidthNo;

            var oldCenterLinePenPattern = settings.CenterLinePenPattern;
            if( oldCenterLinePenPattern != this.patternComboBox1.PatternNo )
            {
                status.AllDrawingUpdate = true;
            }
            settings.CenterLinePenPattern = this.patternComboBox1.PatternNo;

            // The output types are written without a comparison, so changing only these does not
            // set AllDrawingUpdate.
            settings.BoxingOutputType = (SleeveCenterLineSettings.OutputType)boxingValueBox.SelectedIndex;
            settings.FloorBoxingOutputType = (SleeveCenterLineSettings.OutputType)floorBoxingValueBox.SelectedIndex;

            settings.Save(data.DatabaseSettings);
        }

        public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
        {
        }

        /// <summary>
        /// Public because the import methods also call it directly with null arguments. It enables
        /// the length box and the three pen pickers only while the box is checked; the output-point
        /// drop-downs stay enabled either way.
        /// </summary>
        public void checkBoxCenterLine_CheckedChanged(object sender, EventArgs e)
        {
            var enabled = this.checkBoxCenterLine.Checked;

            this.valueBoxLength.Enabled = enabled;
            this.colorComboBox1.Enabled = enabled;
            this.widthComboBox1.Enabled = enabled;
            this.patternComboBox1.Enabled = enabled;
        }

        public virtual void OnActionMessage(ValleLia.Forms.LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Same steps as ImportSettings, but reads from the given provider directly instead of from
        /// LocalSettingsData.DatabaseSettings.
        /// </summary>
        public virtual void ImportDatabaseSettings(ValleLia.Tools.SettingsProvider data)
        {
            var settings = new SleeveCenterLineSettings();
            settings.Load(data);

            this.checkBoxCenterLine.Checked = settings.CenterLineEnabled;
            this.valueBoxLength.ValueDouble = settings.CenterLineLength;
            this.colorComboBox1.ColorNo = settings.CenterLinePenColor;
            this.widthComboBox1.WidthNo = settings.CenterLinePenWidth;
            this.patternComboBox1.PatternNo = settings.CenterLinePenPattern;
            this.boxingValueBox.SelectedIndex = (int)settings.BoxingOutputType;
            this.floorBoxingValueBox.SelectedIndex = (int)settings.FloorBoxingOutputType;

            checkBoxCenterLine_CheckedChanged(null, null);
        }

        /// <summary>
        /// Same comparisons as ExportSettings, but a change is reported by setting
        /// drawingUpdateFlag to true. The flag is never set to false here, so it only reports a
        /// change if the caller starts it at false.
        /// </summary>
        public virtual void ExportDatabaseSettings(ValleLia.Tools.SettingsProvider data,ref bool drawingUpdateFlag)
        {
            var settings = new SleeveCenterLineSettings();
            settings.Load(data);

            var oldCenterLineEnabled = settings.CenterLineEnabled;
            if (oldCenterLineEnabled != this.checkBoxCenterLine.Checked)
            {
                drawingUpdateFlag = true;
            }
            settings.CenterLineEnabled = this.checkBoxCenterLine.Checked;

            var oldCenterLineLength = settings.CenterLineLength;
            if (oldCenterLineLength != this.valueBoxLength.ValueDouble)
            {
                drawingUpdateFlag = true;
            }
            settings.CenterLineLength = this.valueBoxLength.ValueDouble;

            var oldCenterLinePenColor = settings.CenterLinePenColor;
            if (oldCenterLinePenColor != this.colorComboBox1.ColorNo)
            {
                drawingUpdateFlag = true;
            }
            settings.CenterLinePenColor = this.colorComboBox1.ColorNo;

            var oldCenterLinePenWidth = settings.CenterLinePenWidth;
            if (oldCenterLinePenWidth != this.widthComboBox1.WidthNo)
            {
                drawingUpdateFlag = true;
            }
            settings.CenterLinePenWidth = this.widthComboBox1.WidthNo;

            var oldCenterLinePenPattern = settings.CenterLinePenPattern;
            if (oldCenterLinePenPattern != this.patternComboBox1.PatternNo)
            {
                drawingUpdateFlag = true;
            }
            settings.CenterLinePenPattern = this.patternComboBox1.PatternNo;

            // As in ExportSettings, the output types are written without being compared, so they
            // never set drawingUpdateFlag.
            settings.BoxingOutputType = (SleeveCenterLineSettings.OutputType)boxingValueBox.SelectedIndex;
            settings.FloorBoxingOutputType = (SleeveCenterLineSettings.OutputType)floorBoxingValueBox.SelectedIndex;

            settings.Save(data);
        }
    }
}
