using System;
using System.ComponentModel;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing;

public partial class PrintSettingPanel
{
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                DisposeComponents();
            }
            finally
            {
                base.Dispose(disposing: true);
            }
        }
        else
        {
            base.Dispose(disposing: false);
        }
    }

    private void DisposeComponents()
    {
        Container container = components;
        if (container != null)
        {
            ((IDisposable)container).Dispose();
        }
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PrintSettingPanel));
        label1 = new System.Windows.Forms.Label();
        alphaMonoComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        alphaColorComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        SuspendLayout();
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        resources.ApplyResources(alphaMonoComboBox, "alphaMonoComboBox");
        ((ValleLia.Forms.Controls.ValueBox)alphaMonoComboBox).Name = "alphaMonoComboBox";
        resources.ApplyResources(alphaColorComboBox, "alphaColorComboBox");
        ((ValleLia.Forms.Controls.ValueBox)alphaColorComboBox).Name = "alphaColorComboBox";
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        Controls.Add(alphaColorComboBox);
        Controls.Add(alphaMonoComboBox);
        Controls.Add(label1);
        Name = "PrintSettingPanel";
        ResumeLayout(false);
    }
}
