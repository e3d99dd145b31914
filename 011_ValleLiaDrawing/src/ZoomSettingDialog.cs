/*
 * Modal dialog that collects a zoom percentage. The spin box limits input to 1–10000 and starts at
 * 100, ZoomRatio truncates its value to an int, and OK or Cancel sets the DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing;

/// <summary>
///  Dialog to enter the zoom ratio of the drawing panel, in percent.
/// </summary>
public class ZoomSettingDialog : Form
{
    private Label ratioLabel;
    private NumericUpDown ratioUpDown;
    private Button okButton;
    private Button cancelButton;

    public ZoomSettingDialog()
    {
        InitializeComponent();
        Application.DpiHelper.SetupDefaultFont(this);
    }

    /// <summary>
    ///  The zoom ratio in percent (100 is full size).
    /// </summary>
    public int ZoomRatio => (int)ratioUpDown.Value;

    private void InitializeComponent()
    {
        ratioLabel = new Label();
        ratioUpDown = new NumericUpDown();
        okButton = new Button();
        cancelButton = new Button();
        ((System.ComponentModel.ISupportInitialize)ratioUpDown).BeginInit();
        SuspendLayout();
        ratioLabel.AutoSize = true;
        ratioLabel.Location = new Point(12, 15);
        ratioLabel.Text = "%";
        ratioUpDown.Location = new Point(40, 12);
        ratioUpDown.Size = new Size(90, 20);
        ratioUpDown.Minimum = 1;
        ratioUpDown.Maximum = 10000;
        ratioUpDown.Value = 100;
        ratioUpDown.TextAlign = HorizontalAlignment.Right;
        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new Point(12, 44);
        okButton.Size = new Size(75, 23);
        okButton.Text = "OK";
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(93, 44);
        cancelButton.Size = new Size(75, 23);
        cancelButton.Text = "Cancel";
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(180, 79);
        Controls.Add(ratioLabel);
        Controls.Add(ratioUpDown);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ((System.ComponentModel.ISupportInitialize)ratioUpDown).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
