/*
 * Shows a fixed-size dialog whose trackbar picks an integer ratio; the ratio times the screen's
 * horizontal DPI is the resolution, shown live in a label. The constructor builds the controls,
 * reads the DPI once and restores the last ratio from application parameters. The ratio is saved
 * back only when the dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ValleLia.Drawing;

/// <summary>
///  Dialog to set up a resolution of the viewport bar.
/// </summary>
public class ViewportBarResolutionDialog : Form
{
    private Label label4;
    private Label resolutionLabel;
    private Label label3;
    private Label label2;
    private Label label1;
    private TrackBar ratioTrackBar;
    private Button cancelButton;
    private Button okButton;

    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private Container components;

    /// <summary>
    /// Horizontal DPI, read once in InitDialog; GetResolution returns zero-scaled results until it
    /// is set.
    /// </summary>
    private float dpi;

    /// <summary>
    ///  Construct the instance of the class.
    /// </summary>
    public ViewportBarResolutionDialog()
    {
        bool initialized = false;

        try
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            InitDialog();
            initialized = true;
        }
        finally
        {
            // If any setup step throws, the partly built form is disposed before the exception
            // propagates.
            if (!initialized)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ViewportBarResolutionDialog));
        label4 = new Label();
        resolutionLabel = new Label();
        label3 = new Label();
        label2 = new Label();
        label1 = new Label();
        ratioTrackBar = new TrackBar();
        cancelButton = new Button();
        okButton = new Button();
        ((ISupportInitialize)ratioTrackBar).BeginInit();
        SuspendLayout();
        // 
        // label4
        // 
        resources.ApplyResources(label4, "label4");
        label4.Name = "label4";
        // 
        // resolutionLabel
        // 
        resources.ApplyResources(resolutionLabel, "resolutionLabel");
        resolutionLabel.Name = "resolutionLabel";
        // 
        // label3
        // 
        resources.ApplyResources(label3, "label3");
        label3.Name = "label3";
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // ratioTrackBar
        // 
        resources.ApplyResources(ratioTrackBar, "ratioTrackBar");
        ratioTrackBar.Minimum = 1;
        ratioTrackBar.Name = "ratioTrackBar";
        ratioTrackBar.Value = 1;
        ratioTrackBar.ValueChanged += RatioTrackBar_ValueChanged;
        // 
        // cancelButton
        // 
        resources.ApplyResources(cancelButton, "cancelButton");
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = "cancelButton";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        resources.ApplyResources(okButton, "okButton");
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = "okButton";
        okButton.UseVisualStyleBackColor = true;
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        CancelButton = cancelButton;
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(label4);
        Controls.Add(resolutionLabel);
        Controls.Add(label3);
        Controls.Add(label2);
        Controls.Add(label1);
        Controls.Add(ratioTrackBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ViewportBarResolutionDialog";
        ShowIcon = false;
        ShowInTaskbar = false;
        ((ISupportInitialize)ratioTrackBar).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    private void InitDialog()
    {
        Graphics g = CreateGraphics();
        this.dpi = g.DpiX;
        g.Dispose();

        // The fallback of 1 equals the trackbar minimum, so a first run starts at the screen's own
        // DPI.
        this.ratioTrackBar.Value = Application.Parameters.GetInt32("Drawing.ViewportBarResolutionDialog.Ratio", 1);
        this.resolutionLabel.Text = GetResolution().ToString();
    }

    /// <summary>
    ///  Get the resolution.
    /// </summary>
    /// <returns>Resolution.</returns>
    public float GetResolution()
    {
        // For example, 96 DPI with ratio 3 gives 288.
        var result = (float)(this.dpi * this.ratioTrackBar.Value);
        return result;
    }

    /// <inheritdoc />
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);

        // Cancel or any other close leaves the stored ratio unchanged.
        if (this.DialogResult == DialogResult.OK)
        {
            Application.Parameters.set_Int32("Drawing.ViewportBarResolutionDialog.Ratio",
                this.ratioTrackBar.Value);
        }
    }

    private void RatioTrackBar_ValueChanged(object sender, EventArgs e)
    {
        this.resolutionLabel.Text = GetResolution().ToString();
    }

    /// <inheritdoc />
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                components?.Dispose();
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
}
