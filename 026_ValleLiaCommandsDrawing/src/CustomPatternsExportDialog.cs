/*
 * Runs a modal dialog that asks whether to export every custom pattern or only the selected ones,
 * and checks that choice before OK is accepted. The dialog saves nothing itself: the caller
 * supplies the data through CustomPatterns and SelectedCustomPatternIDs before showing it, and
 * reads ExportMode afterwards. Load restores the last mode from the application parameters, and
 * FormClosed stores it again. OnClosing keeps the dialog open when OK would export nothing.
 */
namespace ValleLia.Commands.Drawing
{
  using ValleLia.Tools;
  using System;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;

  public class CustomPatternsExportDialog : Form
  {
    private Button cancelButton;
    private Button okButton;
    private RadioButton radioButtonAllCustomPattern;
    private RadioButton radioButtonOneCustomPattern;
    private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
    private PictureBox pictureBox1;
    private RadioButton radioButtonDataLocal;
    private RadioButton radioButtonDataSharing;
    private GroupBox groupBox1;
    private Container components;
    private ValleLia.Tools.CustomPatterns customPatterns;
    private Int16Collection selectedCustomPatternIDs;

    /// <summary>
    /// If building the controls throws, the partly built form is disposed before the exception is
    /// passed on.
    /// </summary>
    public CustomPatternsExportDialog()
    {
      try
      {
        this.InitializeComponent();
      }
      catch
      {
        base.Dispose(true);
        throw;
      }
    }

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

    private void DisposeComponents()
    {
      Container components = this.components;
      if (components != null)
        components.Dispose();
      GC.KeepAlive((object) this);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (CustomPatternsExportDialog));
      this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
      this.radioButtonDataLocal = new RadioButton();
      this.radioButtonDataSharing = new RadioButton();
      this.pictureBox1 = new PictureBox();
      this.groupBox1 = new GroupBox();
      this.radioButtonAllCustomPattern = new RadioButton();
      this.radioButtonOneCustomPattern = new RadioButton();
      this.cancelButton = new Button();
      this.okButton = new Button();
      ((ISupportInitialize) this.splitContainerSharing).BeginInit();
      ((SplitContainer) this.splitContainerSharing).Panel1.SuspendLayout();
      ((SplitContainer) this.splitContainerSharing).Panel2.SuspendLayout();
      ((Control) this.splitContainerSharing).SuspendLayout();
      ((ISupportInitialize) this.pictureBox1).BeginInit();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.splitContainerSharing, "splitContainerSharing");
      ((Control) this.splitContainerSharing).Name = "splitContainerSharing";
      SplitContainer splitContainer = (SplitContainer) this.splitContainerSharing;
      componentResourceManager.ApplyResources((object) splitContainer.Panel1, "splitContainerSharing.Panel1");
      Control.ControlCollection controls1 = ((Control) splitContainer.Panel1).Controls;
      RadioButton controlRadioButtonDataLocal = this.radioButtonDataLocal;
      controls1.Add((Control) controlRadioButtonDataLocal);
      RadioButton controlRadioButtonDataSharing = this.radioButtonDataSharing;
      controls1.Add((Control) controlRadioButtonDataSharing);
      PictureBox controlPictureBox1 = this.pictureBox1;
      controls1.Add((Control) controlPictureBox1);
      componentResourceManager.ApplyResources((object) splitContainer.Panel2, "splitContainerSharing.Panel2");
      GroupBox controlGroupBox1 = this.groupBox1;
      ((Control) splitContainer.Panel2).Controls.Add((Control) controlGroupBox1);
      componentResourceManager.ApplyResources((object) this.radioButtonDataLocal, "radioButtonDataLocal");
      this.radioButtonDataLocal.Name = "radioButtonDataLocal";
      this.radioButtonDataLocal.TabStop = true;
      this.radioButtonDataLocal.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.radioButtonDataSharing, "radioButtonDataSharing");
      this.radioButtonDataSharing.Name = "radioButtonDataSharing";
      this.radioButtonDataSharing.TabStop = true;
      this.radioButtonDataSharing.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.pictureBox1, "pictureBox1");
      this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      componentResourceManager.ApplyResources((object) this.groupBox1, "groupBox1");
      Control.ControlCollection controls2 = this.groupBox1.Controls;
      RadioButton controlRadioButtonAllCustomPattern = this.radioButtonAllCustomPattern;
      controls2.Add((Control) controlRadioButtonAllCustomPattern);
      RadioButton controlRadioButtonOneCustomPattern = this.radioButtonOneCustomPattern;
      controls2.Add((Control) controlRadioButtonOneCustomPattern);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      componentResourceManager.ApplyResources((object) this.radioButtonAllCustomPattern, "radioButtonAllCustomPattern");
      this.radioButtonAllCustomPattern.Name = "radioButtonAllCustomPattern";
      this.radioButtonAllCustomPattern.TabStop = true;
      this.radioButtonAllCustomPattern.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.radioButtonOneCustomPattern, "radioButtonOneCustomPattern");
      this.radioButtonOneCustomPattern.Name = "radioButtonOneCustomPattern";
      this.radioButtonOneCustomPattern.TabStop = true;
      this.radioButtonOneCustomPattern.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.okButton, "okButton");
      this.okButton.DialogResult = DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = (IButtonControl) this.cancelButton;
      Control.ControlCollection controls3 = this.Controls;
      ValleLia.Forms.Controls.SplitContainer controlSplitContainerSharing = this.splitContainerSharing;
      controls3.Add((Control) controlSplitContainerSharing);
      Control.ControlCollection controls4 = this.Controls;
      Button controlCancelButton = this.cancelButton;
      controls4.Add((Control) controlCancelButton);
      Control.ControlCollection controls5 = this.Controls;
      Button controlOkButton = this.okButton;
      controls5.Add((Control) controlOkButton);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = nameof (CustomPatternsExportDialog);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosed += new FormClosedEventHandler(this.PurposeExportDialog_FormClosed);
      this.Load += new EventHandler(this.PurposeExportDialog_Load);
      ((SplitContainer) this.splitContainerSharing).Panel1.ResumeLayout(false);
      ((SplitContainer) this.splitContainerSharing).Panel1.PerformLayout();
      ((SplitContainer) this.splitContainerSharing).Panel2.ResumeLayout(false);
      ((ISupportInitialize) this.splitContainerSharing).EndInit();
      ((Control) this.splitContainerSharing).ResumeLayout(false);
      ((ISupportInitialize) this.pictureBox1).EndInit();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// ExportMode is 0 for all patterns and 1 for the selected ones. The getter returns 1 whenever
    /// the all-patterns radio is unchecked, including when neither radio is checked.
    /// </summary>
    public int ExportMode
    {
      get
      {
        if (this.radioButtonAllCustomPattern.Checked)
        {
          GC.KeepAlive((object) this);
          return 0;
        }
        return 1;
      }
      set
      {
        // While the one-pattern radio is disabled, any value is forced to 0. When it is enabled, a
        // value other than 0 or 1 unchecks both radios, so the getter then reports 1.
        if (!this.OneRadioEnabled)
        {
          this.radioButtonAllCustomPattern.Checked = true;
          this.radioButtonOneCustomPattern.Checked = false;
        }
        else
        {
          this.radioButtonAllCustomPattern.Checked = value == 0;
          this.radioButtonOneCustomPattern.Checked = value == 1;
        }
        GC.KeepAlive((object) this);
      }
    }

    public bool OneRadioEnabled
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        bool enabled = this.radioButtonOneCustomPattern.Enabled;
        GC.KeepAlive((object) this);
        return enabled;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        this.radioButtonOneCustomPattern.Enabled = value;
        GC.KeepAlive((object) this);
      }
    }

    public ValleLia.Tools.CustomPatterns CustomPatterns
    {
      set
      {
        this.customPatterns = value;
      }
    }

    public Int16Collection SelectedCustomPatternIDs
    {
      set
      {
        this.selectedCustomPatternIDs = value;
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      // OK is rejected when there are no patterns, or when mode 1 has no selected IDs. For
      // example, with Count 3, mode 1 and 0 selected IDs, the error is shown and the dialog stays
      // open. This check reads customPatterns, and in mode 1 also selectedCustomPatternIDs, so
      // both must have been set before OK is pressed.
      if (this.DialogResult != DialogResult.OK || this.customPatterns.Count != 0 && (this.ExportMode != 1 || this.selectedCustomPatternIDs.Count != 0))
        return;
      ValleLia.Application.MessageBox.ShowError("保存する拡張線種がありません。", this.Text);
      e.Cancel = true;
      GC.KeepAlive((object) this);
    }

    private void PurposeExportDialog_Load(object sender, EventArgs e)
    {
      // Because the setter checks OneRadioEnabled, a saved value of 1 only takes effect if
      // OneRadioEnabled was set to true before the dialog loads.
      this.ExportMode = ValleLia.Application.Parameters.GetInt32("CustomPatternsExportDialog.ExportMode", 0);
      GC.KeepAlive((object) this);
    }

    private void PurposeExportDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
      // The mode is stored whether the dialog closed with OK or with Cancel.
      ValleLia.Application.Parameters.set_Int32("CustomPatternsExportDialog.ExportMode", this.ExportMode);
      GC.KeepAlive((object) this);
    }
  }
}
