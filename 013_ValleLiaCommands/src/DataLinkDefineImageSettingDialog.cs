/*
 * Dialog for editing data link image settings: a sizing mode (fixed width, fixed height or fixed
 * ratio) with its value, a resolution in dpi and a color. The constructor builds the controls and
 * fills the ratio presets. Unless the dialog is in raster mode, it also loads the saved resolution
 * and color from application parameters, and closing the form writes them back. Each radio button
 * enables only its own value box, and the Validating handlers replace values that are too small.
 * In raster mode, everything except the size group and the OK/Cancel buttons is hidden, and the
 * form is shortened.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Label = ValleLia.Forms.Controls.Label;
using RadioButton = ValleLia.Forms.Controls.RadioButton;

namespace ValleLia.Commands;

public partial class DataLinkDefineImageSettingDialog : Form
{
    private Button buttonOK;
    private Button buttonCancel;
    private GroupBox groupBoxImageSize;
    private ValueBox valueBoxWidth;
    private ValueBox valueBoxHeight;
    private ValueBox valueBoxRatio;
    private RadioButton radioButtonWidth;
    private RadioButton radioButtonHeight;
    private RadioButton radioButtonRatio;
    private Label labelResolution;
    private Label labelColor;
    private TrackBar trackBarResolution;
    private Label labelLow;
    private Label labelHigh;
    private Label labelDpi;
    private RGBColorButton rgbColorButton;
    private System.ComponentModel.Container components;
    private bool rasterMode;
    private double initImageWidth;
    private double initImageHeight;
    public DataLinkDefineImageSettingDialog(bool rasterMode)
    {
        try
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont((ContainerControl)this);
            // Replaces the None border style that InitializeComponent sets.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // These are the preset percentages offered in the ratio combo box. Index 0 selects 33,
            // which CellRatio reads as 0.33.
            int[] array = new int[6]
            {
                33,
                50,
                66,
                80,
                90,
                100
            };
            for (int i = 0; i < array.Length; i++)
            {
                int ratio = array[i];
                ((ArrayList)valueBoxRatio.Items).Add((object)ratio);
            }
            valueBoxRatio.SelectedIndex = 0;
            // These are floor values for the width and height fallbacks. OnShown raises them to
            // the sizes present when the dialog appears.
            initImageWidth = 0.001;
            initImageHeight = 0.001;
            SetParameter(new DataLinkImageSetting());
            // rasterMode must be stored before AcquireParameters runs, because that method skips
            // loading the saved resolution and color when it is true.
            this.rasterMode = rasterMode;
            AcquireParameters();
        }
        catch
        {
            // Disposes the half-built form before rethrowing, so its controls don't outlive a
            // failed construction.
            base.Dispose(true);
            throw;
        }
    }

    /// <summary>
    /// Disposes the designer component container if one exists. Dispose(true) calls this.
    /// </summary>
    private void ReleaseComponents()
    {
        System.ComponentModel.Container obj = components;
        if (obj != null)
        {
            ((IDisposable)obj).Dispose();
        }
        GC.KeepAlive((object)this);
    }

    /// <summary>
    /// Builds and lays out the controls from resources. radioButtonRatio starts checked. The track
    /// bar ranges from 1 to 20, which Dpi maps to 50 through 1000 dpi.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DataLinkDefineImageSettingDialog));
        buttonOK = new Button();
        buttonCancel = new Button();
        groupBoxImageSize = new GroupBox();
        valueBoxWidth = new ValueBox();
        valueBoxHeight = new ValueBox();
        valueBoxRatio = new ValueBox();
        radioButtonWidth = new RadioButton();
        radioButtonHeight = new RadioButton();
        radioButtonRatio = new RadioButton();
        labelResolution = new Label();
        labelColor = new Label();
        trackBarResolution = new TrackBar();
        labelLow = new Label();
        labelHigh = new Label();
        labelDpi = new Label();
        rgbColorButton = new RGBColorButton();
        groupBoxImageSize.SuspendLayout();
        ((ISupportInitialize)trackBarResolution).BeginInit();
        ((Control)this).SuspendLayout();
        componentResourceManager.ApplyResources((object)buttonOK, "buttonOK");
        ((Button)buttonOK).DialogResult = DialogResult.OK;
        ((Control)buttonOK).Name = "buttonOK";
        ((ButtonBase)buttonOK).UseVisualStyleBackColor = true;
        componentResourceManager.ApplyResources((object)buttonCancel, "buttonCancel");
        ((Button)buttonCancel).DialogResult = DialogResult.Cancel;
        ((Control)buttonCancel).Name = "buttonCancel";
        ((ButtonBase)buttonCancel).UseVisualStyleBackColor = true;
        componentResourceManager.ApplyResources((object)groupBoxImageSize, "groupBoxImageSize");
        ((Control)groupBoxImageSize).Controls.Add((Control)valueBoxWidth);
        ((Control)groupBoxImageSize).Controls.Add((Control)valueBoxHeight);
        ((Control)groupBoxImageSize).Controls.Add((Control)valueBoxRatio);
        ((Control)groupBoxImageSize).Controls.Add((Control)radioButtonWidth);
        ((Control)groupBoxImageSize).Controls.Add((Control)radioButtonHeight);
        ((Control)groupBoxImageSize).Controls.Add((Control)radioButtonRatio);
        ((Control)groupBoxImageSize).Name = "groupBoxImageSize";
        groupBoxImageSize.TabStop = false;
        componentResourceManager.ApplyResources((object)valueBoxWidth, "valueBoxWidth");
        valueBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
        ((Control)valueBoxWidth).Name = "valueBoxWidth";
        ((Control)valueBoxWidth).Validating += new CancelEventHandler(ValueBoxWidth_Validating);
        componentResourceManager.ApplyResources((object)valueBoxHeight, "valueBoxHeight");
        valueBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
        ((Control)valueBoxHeight).Name = "valueBoxHeight";
        ((Control)valueBoxHeight).Validating += new CancelEventHandler(ValueBoxHeight_Validating);
        componentResourceManager.ApplyResources((object)valueBoxRatio, "valueBoxRatio");
        valueBoxRatio.Style = ValueBoxStyle.ComboBox;
        valueBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
        ((Control)valueBoxRatio).Name = "valueBoxRatio";
        ((Control)valueBoxRatio).Validating += new CancelEventHandler(ValueBoxRatio_Validating);
        componentResourceManager.ApplyResources((object)radioButtonWidth, "radioButtonWidth");
        ((Control)radioButtonWidth).Name = "radioButtonWidth";
        ((ButtonBase)radioButtonWidth).UseVisualStyleBackColor = true;
        radioButtonWidth.CheckedChanged += new EventHandler(RadioButtonWidth_CheckedChanged);
        componentResourceManager.ApplyResources((object)radioButtonHeight, "radioButtonHeight");
        ((Control)radioButtonHeight).Name = "radioButtonHeight";
        ((ButtonBase)radioButtonHeight).UseVisualStyleBackColor = true;
        radioButtonHeight.CheckedChanged += new EventHandler(RadioButtonHeight_CheckedChanged);
        componentResourceManager.ApplyResources((object)radioButtonRatio, "radioButtonRatio");
        radioButtonRatio.Checked = true;
        ((Control)radioButtonRatio).Name = "radioButtonRatio";
        radioButtonRatio.TabStop = true;
        ((ButtonBase)radioButtonRatio).UseVisualStyleBackColor = true;
        radioButtonRatio.CheckedChanged += new EventHandler(RadioButtonRatio_CheckedChanged);
        componentResourceManager.ApplyResources((object)labelResolution, "labelResolution");
        ((Control)labelResolution).Name = "labelResolution";
        componentResourceManager.ApplyResources((object)labelColor, "labelColor");
        ((Control)labelColor).Name = "labelColor";
        componentResourceManager.ApplyResources((object)trackBarResolution, "trackBarResolution");
        trackBarResolution.Maximum = 20;
        trackBarResolution.Minimum = 1;
        ((Control)trackBarResolution).Name = "trackBarResolution";
        trackBarResolution.Value = 1;
        trackBarResolution.ValueChanged += new EventHandler(TrackBarResolution_ValueChanged);
        componentResourceManager.ApplyResources((object)labelLow, "labelLow");
        ((Control)labelLow).Name = "labelLow";
        componentResourceManager.ApplyResources((object)labelHigh, "labelHigh");
        ((Control)labelHigh).Name = "labelHigh";
        componentResourceManager.ApplyResources((object)labelDpi, "labelDpi");
        ((Control)labelDpi).Name = "labelDpi";
        componentResourceManager.ApplyResources((object)rgbColorButton, "rgbColorButton");
        ((RGBColorButton)rgbColorButton).EnabledZeroColor = false;
        ((Control)rgbColorButton).Name = "rgbColorButton";
        rgbColorButton.RecentKey = "DataLink.ColorSetting.RecentColor";
        rgbColorButton.SelectedColor = 0u;
        componentResourceManager.ApplyResources((object)this, "$this");
        ((ContainerControl)this).AutoScaleMode = AutoScaleMode.Dpi;
        ((Form)this).CancelButton = (IButtonControl)(object)buttonCancel;
        ((Control)this).Controls.Add((Control)(object)rgbColorButton);
        ((Control)this).Controls.Add((Control)labelDpi);
        ((Control)this).Controls.Add((Control)labelHigh);
        ((Control)this).Controls.Add((Control)labelLow);
        ((Control)this).Controls.Add((Control)trackBarResolution);
        ((Control)this).Controls.Add((Control)labelColor);
        ((Control)this).Controls.Add((Control)labelResolution);
        ((Control)this).Controls.Add((Control)groupBoxImageSize);
        ((Control)this).Controls.Add((Control)buttonCancel);
        ((Control)this).Controls.Add((Control)buttonOK);
        ((Form)this).FormBorderStyle = FormBorderStyle.None;
        ((Form)this).MaximizeBox = false;
        ((Form)this).MinimizeBox = false;
        ((Control)this).Name = "DataLinkDefineImageSettingDialog";
        ((Form)this).ShowIcon = false;
        ((Form)this).ShowInTaskbar = false;
        groupBoxImageSize.ResumeLayout(false);
        groupBoxImageSize.PerformLayout();
        ((ISupportInitialize)trackBarResolution).EndInit();
        ((Control)this).ResumeLayout(false);
        ((Control)this).PerformLayout();
    }

    /// <summary>
    /// Checks height first, then width, and falls back to FixedRatio when neither is checked.
    /// </summary>
    public DataLinkImageSetting.SizeType ImageSizeType
    {
        get
        {
            if (radioButtonHeight.Checked)
            {
                GC.KeepAlive((object)this);
                return DataLinkImageSetting.SizeType.FixedHeight;
            }
            if (radioButtonWidth.Checked)
            {
                GC.KeepAlive((object)this);
                return DataLinkImageSetting.SizeType.FixedWidth;
            }
            return DataLinkImageSetting.SizeType.FixedRatio;
        }
        set
        {
            // Assigning all three buttons leaves the matching one checked and clears the others.
            // Each CheckedChanged handler then enables or disables its own value box.
            int ratioChecked = ((value == DataLinkImageSetting.SizeType.FixedRatio) ? 1 : 0);
            radioButtonRatio.Checked = ratioChecked != 0;
            int heightChecked = ((value == DataLinkImageSetting.SizeType.FixedHeight) ? 1 : 0);
            radioButtonHeight.Checked = heightChecked != 0;
            int widthChecked = ((value == DataLinkImageSetting.SizeType.FixedWidth) ? 1 : 0);
            radioButtonWidth.Checked = widthChecked != 0;
            GC.KeepAlive((object)this);
        }
    }

    /// <summary>
    /// The ratio is shown as a percentage and exposed as a fraction. For example, 66 in the box
    /// reads as 0.66, and setting 0.5 shows 50.
    /// </summary>
    public float CellRatio
    {
        get
        {
            float result = valueBoxRatio.ValueSingle / 100f;
            GC.KeepAlive((object)this);
            return result;
        }
        set
        {
            valueBoxRatio.ValueSingle = value * 100f;
            GC.KeepAlive((object)this);
        }
    }

    public double ImageHeight
    {
        get
        {
            double valueDouble = valueBoxHeight.ValueDouble;
            GC.KeepAlive((object)this);
            return valueDouble;
        }
        set
        {
            valueBoxHeight.ValueDouble = value;
            GC.KeepAlive((object)this);
        }
    }

    public double ImageWidth
    {
        get
        {
            double valueDouble = valueBoxWidth.ValueDouble;
            GC.KeepAlive((object)this);
            return valueDouble;
        }
        set
        {
            valueBoxWidth.ValueDouble = value;
            GC.KeepAlive((object)this);
        }
    }

    /// <summary>
    /// Each track bar step is 50 dpi, so position 6 gives 300 dpi. The setter truncates, so 320
    /// also becomes position 6. The value must divide into the track bar's 1..20 range, which means
    /// 50 to 1049.
    /// </summary>
    public int Dpi
    {
        get
        {
            int result = trackBarResolution.Value * 50;
            GC.KeepAlive((object)this);
            return result;
        }
        set
        {
            trackBarResolution.Value = value / 50;
            GC.KeepAlive((object)this);
        }
    }

    public uint Color
    {
        get
        {
            uint selectedColor = rgbColorButton.SelectedColor;
            GC.KeepAlive((object)this);
            return selectedColor;
        }
        set
        {
            rgbColorButton.SelectedColor = value;
            GC.KeepAlive((object)this);
        }
    }

    /// <summary>
    /// Outside raster mode, this loads the resolution and color saved under the dialog's parameter
    /// keys. A fresh DataLinkImageSetting supplies the defaults.
    /// </summary>
    public void AcquireParameters()
    {
        if (!rasterMode)
        {
            DataLinkImageSetting dataLinkImageSetting = new DataLinkImageSetting();
            string str = "CmdPanel.DataLinkDefineImageSettingDialog.";
            Dpi = Application.Parameters.GetInt32(str + "Resolution", dataLinkImageSetting.Dpi);
            uint color = dataLinkImageSetting.Color;
            // The color is stored as a signed int, and the casts carry all 32 bits both ways.
            Color = (uint)Application.Parameters.GetInt32(str + "Color", (int)color);
        }
        GC.KeepAlive((object)this);
    }

    /// <summary>
    /// This mirrors AcquireParameters. OnFormClosed calls it without checking DialogResult, so
    /// closing with Cancel also saves the resolution and color.
    /// </summary>
    public void UpdateParameters()
    {
        if (!rasterMode)
        {
            string str = "CmdPanel.DataLinkDefineImageSettingDialog.";
            Application.Parameters.set_Int32(str + "Resolution", Dpi);
            Application.Parameters.set_Int32(str + "Color", (int)Color);
        }
        GC.KeepAlive((object)this);
    }

    /// <summary>
    /// Runs from the track bar's ValueChanged event, so the label refreshes only when the position
    /// changes.
    /// </summary>
    private void DrawDpiValueText()
    {
        labelDpi.Text = string.Format("{0} dpi", (object)Dpi);
        GC.KeepAlive((object)this);
    }

    /// <summary>
    /// Hides every top-level control except the size group and the two buttons. It then shrinks the
    /// form to close the gap between the group and the buttons, leaving one font height of spacing.
    /// </summary>
    private void FigureRasterMode()
    {
        foreach (Control control in ((Control)this).Controls)
        {
            if (control != groupBoxImageSize && control != buttonOK && control != buttonCancel)
            {
                control.Visible = false;
            }
        }
        // For example, with the buttons at top 200, the group bottom at 120 and a 15-pixel font,
        // the form loses 65 pixels.
        int shrinkHeight = ((Control)buttonOK).Top - ((Control)groupBoxImageSize).Bottom - ((Control)this).Font.Height;
        ((Form)this).Height = ((Form)this).Height - shrinkHeight;
    }

    /// <summary>
    /// Captures the width and height present when the dialog appears. Sizes set after construction
    /// therefore become the fallback for invalid entries, unless they are below 0.001.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        double num = initImageWidth;
        if (num < ImageWidth)
        {
            initImageWidth = ImageWidth;
        }
        num = initImageHeight;
        if (num < ImageHeight)
        {
            initImageHeight = ImageHeight;
        }
        if (rasterMode)
        {
            FigureRasterMode();
        }
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        UpdateParameters();
    }

    private void TrackBarResolution_ValueChanged(object sender, EventArgs e)
    {
        DrawDpiValueText();
    }

    private void ValueBoxRatio_Validating(object sender, CancelEventArgs e)
    {
        // A ratio at or near zero resets to 1, which displays as 100.
        if (CellRatio <= 1.0000001E-05f)
        {
            CellRatio = 1f;
        }
    }

    private void ValueBoxWidth_Validating(object sender, CancelEventArgs e)
    {
        // A width of 0.001 or less reverts to the width captured in OnShown.
        if (ImageWidth <= 0.001)
        {
            ImageWidth = initImageWidth;
        }
    }

    private void ValueBoxHeight_Validating(object sender, CancelEventArgs e)
    {
        // A height of 0.001 or less reverts to the height captured in OnShown.
        if (ImageHeight <= 0.001)
        {
            ImageHeight = initImageHeight;
        }
    }

    /// <summary>
    /// Only the value box for the selected sizing mode stays editable.
    /// </summary>
    private void RadioButtonRatio_CheckedChanged(object sender, EventArgs e)
    {
        valueBoxRatio.Enabled = radioButtonRatio.Checked;
        GC.KeepAlive((object)this);
    }

    private void RadioButtonHeight_CheckedChanged(object sender, EventArgs e)
    {
        valueBoxHeight.Enabled = radioButtonHeight.Checked;
        GC.KeepAlive((object)this);
    }

    private void RadioButtonWidth_CheckedChanged(object sender, EventArgs e)
    {
        valueBoxWidth.Enabled = radioButtonWidth.Checked;
        GC.KeepAlive((object)this);
    }
    /// <summary>
    /// With disposing true, this releases the container, and the finally block ensures the base
    /// disposal still runs if that throws. The other path only calls the base.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                ReleaseComponents();
            }
            finally
            {
                base.Dispose(true);
            }
            return;
        }
        base.Dispose(false);
    }
}
