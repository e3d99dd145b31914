/*
 * Merges custom patterns into a CustomPatterns.xml file, kept either in the local data folder or
 * in the shared document folder, depending on which data radio is chosen. The constructor hides
 * the sharing panel when no shared document is selected and sets the initial data choice. Setting
 * SelectedCustomPatternIDs decides whether the one-pattern option is available. On OK, OnClosing
 * validates the request and, in sharing mode, locks the shared document and asks for confirmation.
 * It then uses LoadFile to read the existing file into fileCustomPatterns, merges the patterns by
 * name, saves the file and unlocks. FormClosed stores the mode and calls FinallyDocument.
 */
namespace ValleLia.Commands.Drawing
{
  using ValleLia.Tools;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;

  public class CustomPatternsMasterExportDialog : Form
  {
    private Button cancelButton;
    private Button okButton;
    private RadioButton radioButtonAllCustomPattern;
    private RadioButton radioButtonOneCustomPattern;
    private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
    private PictureBox pictureBox1;
    private RadioButton radioButtonDataLocal;
    private RadioButton radioButtonDataSharing;
    private Label label1;
    private ValleLia.Forms.Controls.Label labelSharingPath;
    private Container components;
    private ValleLia.Tools.CustomPatterns fileCustomPatterns;
    private ValleLia.Tools.CustomPatterns customPatterns;
    private Int16Collection selectedCustomPatternIDs;
    private bool sharingModeNewDocument;

    public CustomPatternsMasterExportDialog()
    {
      try
      {
        this.InitializeComponent();
        ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl) this);
        if (!ValleLia.Application.SharingSettings.SelectedSharingDocument)
        {
          this.splitContainerSharing.Panel1Collapsed = true;
          // The form shrinks by the collapsed panel's minimum size plus the splitter width. For
          // example, with a minimum of 60 and a width of 4, the form loses 64 pixels.
          int sharingPanelHeight = this.splitContainerSharing.Panel1MinSize + this.splitContainerSharing.SplitterWidth;
          this.Height -= sharingPanelHeight;
        }
        this.labelSharingPath.PathEllipsis = true;
        this.labelSharingPath.Text = ValleLia.Application.SharingSettings.PathDocument;
        this.labelSharingPath.Visible = ValleLia.Application.SharingSettings.SharingModeDocument;
        this.fileCustomPatterns = new ValleLia.Tools.CustomPatterns();
        // sharingModeNewDocument is given the same value before the radios are set. When the radio
        // change raises CheckedChanged, the handler then sees no change and returns early, because
        // the label was already set above.
        int sharingMode = ValleLia.Application.SharingSettings.SharingModeDocument ? 1 : 0;
        this.sharingModeNewDocument = sharingMode != 0;
        this.SharingModeChecked = sharingMode != 0;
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
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (CustomPatternsMasterExportDialog));
      this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
      this.labelSharingPath = new ValleLia.Forms.Controls.Label();
      this.radioButtonDataLocal = new RadioButton();
      this.radioButtonDataSharing = new RadioButton();
      this.pictureBox1 = new PictureBox();
      this.label1 = new Label();
      this.radioButtonAllCustomPattern = new RadioButton();
      this.radioButtonOneCustomPattern = new RadioButton();
      this.cancelButton = new Button();
      this.okButton = new Button();
      ((ISupportInitialize) this.splitContainerSharing).BeginInit();
      ((SplitContainer) this.splitContainerSharing).Panel1.SuspendLayout();
      ((SplitContainer) this.splitContainerSharing).Panel2.SuspendLayout();
      ((Control) this.splitContainerSharing).SuspendLayout();
      ((ISupportInitialize) this.pictureBox1).BeginInit();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.splitContainerSharing, "splitContainerSharing");
      this.splitContainerSharing.FixedPanel = FixedPanel.Panel1;
      ((Control) this.splitContainerSharing).Name = "splitContainerSharing";
      SplitContainer splitContainer = (SplitContainer) this.splitContainerSharing;
      componentResourceManager.ApplyResources((object) splitContainer.Panel1, "splitContainerSharing.Panel1");
      Control.ControlCollection controls1 = ((Control) splitContainer.Panel1).Controls;
      ValleLia.Forms.Controls.Label controlLabelSharingPath = this.labelSharingPath;
      controls1.Add((Control) controlLabelSharingPath);
      RadioButton controlRadioButtonDataLocal = this.radioButtonDataLocal;
      controls1.Add((Control) controlRadioButtonDataLocal);
      RadioButton controlRadioButtonDataSharing = this.radioButtonDataSharing;
      controls1.Add((Control) controlRadioButtonDataSharing);
      PictureBox controlPictureBox1 = this.pictureBox1;
      controls1.Add((Control) controlPictureBox1);
      componentResourceManager.ApplyResources((object) splitContainer.Panel2, "splitContainerSharing.Panel2");
      Control.ControlCollection controls2 = ((Control) splitContainer.Panel2).Controls;
      Label controlLabel1 = this.label1;
      controls2.Add((Control) controlLabel1);
      RadioButton controlRadioButtonAllCustomPattern = this.radioButtonAllCustomPattern;
      controls2.Add((Control) controlRadioButtonAllCustomPattern);
      RadioButton controlRadioButtonOneCustomPattern = this.radioButtonOneCustomPattern;
      controls2.Add((Control) controlRadioButtonOneCustomPattern);
      componentResourceManager.ApplyResources((object) this.labelSharingPath, "labelSharingPath");
      ((Control) this.labelSharingPath).Name = "labelSharingPath";
      componentResourceManager.ApplyResources((object) this.radioButtonDataLocal, "radioButtonDataLocal");
      this.radioButtonDataLocal.Name = "radioButtonDataLocal";
      this.radioButtonDataLocal.TabStop = true;
      this.radioButtonDataLocal.UseVisualStyleBackColor = true;
      this.radioButtonDataLocal.CheckedChanged += new EventHandler(this.radioButtonData_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.radioButtonDataSharing, "radioButtonDataSharing");
      this.radioButtonDataSharing.Name = "radioButtonDataSharing";
      this.radioButtonDataSharing.TabStop = true;
      this.radioButtonDataSharing.UseVisualStyleBackColor = true;
      this.radioButtonDataSharing.CheckedChanged += new EventHandler(this.radioButtonData_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.pictureBox1, "pictureBox1");
      this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      componentResourceManager.ApplyResources((object) this.label1, "label1");
      this.label1.Name = "label1";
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
      this.Name = nameof (CustomPatternsMasterExportDialog);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosed += new FormClosedEventHandler(this.CustomPatternsMasterExportDialog_FormClosed);
      this.Load += new EventHandler(this.CustomPatternsMasterExportDialog_Load);
      ((SplitContainer) this.splitContainerSharing).Panel1.ResumeLayout(false);
      ((SplitContainer) this.splitContainerSharing).Panel1.PerformLayout();
      ((SplitContainer) this.splitContainerSharing).Panel2.ResumeLayout(false);
      ((SplitContainer) this.splitContainerSharing).Panel2.PerformLayout();
      ((ISupportInitialize) this.splitContainerSharing).EndInit();
      ((Control) this.splitContainerSharing).ResumeLayout(false);
      ((ISupportInitialize) this.pictureBox1).EndInit();
      this.ResumeLayout(false);
    }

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
        // Any value other than 0 or 1 unchecks both radios, and the getter then returns 1.
        this.radioButtonAllCustomPattern.Checked = value == 0;
        this.radioButtonOneCustomPattern.Checked = value == 1;
        GC.KeepAlive((object) this);
      }
    }

    public bool SharingModeChecked
    {
      [return: MarshalAs(UnmanagedType.U1)] get
      {
        bool checked1 = this.radioButtonDataSharing.Checked;
        GC.KeepAlive((object) this);
        return checked1;
      }
      [param: MarshalAs(UnmanagedType.U1)] set
      {
        this.radioButtonDataLocal.Checked = !value;
        this.radioButtonDataSharing.Checked = value;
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

    /// <summary>
    /// The one-pattern radio is enabled only if at least one ID passes IsCustomPattern. If none do
    /// and mode 1 is active, the mode falls back to 0. For example, IDs {5, 9} with no custom
    /// pattern among them disable the radio and switch the mode to 0.
    /// </summary>
    public Int16Collection SelectedCustomPatternIDs
    {
      set
      {
        this.selectedCustomPatternIDs = value;
        this.radioButtonOneCustomPattern.Enabled = false;
        IEnumerator<short> enumerator = this.selectedCustomPatternIDs.GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            short current = enumerator.Current;
            if (ValleLia.Tools.CustomPatterns.IsCustomPattern(current))
            {
              this.radioButtonOneCustomPattern.Enabled = true;
              break;
            }
          }
        }
        finally
        {
          enumerator.Dispose();
        }
        if (this.radioButtonOneCustomPattern.Enabled || this.ExportMode != 1)
          return;
        this.ExportMode = 0;
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      if (this.DialogResult != DialogResult.OK)
        return;
      // The same emptiness check as the simpler export dialog: with no patterns, or mode 1 with no
      // selected IDs, an error is shown and closing is cancelled.
      if (this.customPatterns.Count == 0 || this.ExportMode == 1 && this.selectedCustomPatternIDs.Count == 0)
      {
        ValleLia.Application.MessageBox.ShowError("保存する拡張線種がありません。", this.Text);
        e.Cancel = true;
        GC.KeepAlive((object) this);
        return;
      }
      // The shared document is locked before the user is asked to confirm. Answering anything but
      // Yes releases the lock and keeps the dialog open.
      if (this.SharingModeChecked)
      {
        SharingLockInfo sharingLockInfo = ValleLia.Application.SharingSettings.LockDocument();
        if (!sharingLockInfo.Success)
        {
          ValleLia.Application.MessageBox.ShowError(sharingLockInfo.MsgLockInfo, "共有の設定");
          e.Cancel = true;
          GC.KeepAlive((object) this);
          return;
        }
        if (ValleLia.Application.MessageBox.ShowInformationYesNo("共有している設定(図面の初期値)の編集をします。", "共有の設定") != DialogResult.Yes)
        {
          ValleLia.Application.SharingSettings.UnlockDocument();
          e.Cancel = true;
          GC.KeepAlive((object) this);
          return;
        }
      }
      // When the existing file cannot be read, the lock is released, the dialog switches to local
      // data, and it stays open. UnlockDocument is called here in either data mode.
      if (!this.LoadFile())
      {
        ValleLia.Application.SharingSettings.UnlockDocument();
        this.SharingModeChecked = false;
        e.Cancel = true;
        GC.KeepAlive((object) this);
        return;
      }
      string str;
      if (this.SharingModeChecked)
      {
        str = ValleLia.Application.SharingSettings.FullPathDocument;
        // In sharing mode the write is bracketed by WriteStartDocument and WriteEndDocument. If
        // the bracket cannot start, the lock is released and closing is cancelled.
        if (!ValleLia.Application.SharingSettings.WriteStartDocument())
        {
          ValleLia.Application.SharingSettings.UnlockDocument();
          e.Cancel = true;
          GC.KeepAlive((object) this);
          return;
        }
      }
      else
        str = ValleLia.Application.Directories.LocalDataFiles;
      // Patterns are matched to file entries by name, and Find returning 0 means no match. A match
      // has its pattern replaced; otherwise a new entry is added. File entries not being exported
      // are kept. For example, a file holding A and B, exported with A' and C, ends up with A', B
      // and C.
      if (this.ExportMode == 0)
      {
        foreach (short key in this.customPatterns.Keys)
        {
          string name = this.customPatterns[key].Name;
          short fileIndex = this.fileCustomPatterns.Find(name);
          if (fileIndex != (short) 0)
          {
            this.fileCustomPatterns[fileIndex].Pattern = this.customPatterns[key].Pattern;
          }
          else
          {
            float[] pattern2 = this.customPatterns[key].Pattern;
            string name1 = this.customPatterns[key].Name;
            this.fileCustomPatterns.Add(name1, pattern2);
          }
        }
        this.fileCustomPatterns.Save(str + "CustomPatterns.xml");
      }
      else if (this.ExportMode == 1)
      {
        IEnumerator<short> enumerator = this.selectedCustomPatternIDs.GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            short current = enumerator.Current;
            // Selected IDs that have no pattern in customPatterns are skipped.
            if (this.customPatterns.Contains(current))
            {
              string name = this.customPatterns[current].Name;
              short fileIndex = this.fileCustomPatterns.Find(name);
              if (fileIndex != (short) 0)
              {
                this.fileCustomPatterns[fileIndex].Pattern = this.customPatterns[current].Pattern;
              }
              else
              {
                float[] pattern2 = this.customPatterns[current].Pattern;
                string name1 = this.customPatterns[current].Name;
                this.fileCustomPatterns.Add(name1, pattern2);
              }
            }
          }
        }
        finally
        {
          enumerator.Dispose();
        }
        this.fileCustomPatterns.Save(str + "CustomPatterns.xml");
      }
      // The write bracket and the lock are closed only in sharing mode, after the file has been
      // saved.
      if (this.SharingModeChecked)
      {
        ValleLia.Application.SharingSettings.WriteEndDocument();
        ValleLia.Application.SharingSettings.UnlockDocument();
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// LoadFile returns false if a shared read cannot start or the file fails to load. In sharing
    /// mode, ReadEndDocument is called on both the failed-load path and the success path.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool LoadFile()
    {
      string str;
      if (this.SharingModeChecked)
      {
        str = ValleLia.Application.SharingSettings.FullPathDocument;
        if (!ValleLia.Application.SharingSettings.ReadStartDocument())
        {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      else
        str = ValleLia.Application.Directories.LocalDataFiles;
      // Clearing first means that entries left from an earlier, cancelled OK attempt are not
      // merged in again.
      this.fileCustomPatterns.Clear();
      if (!this.fileCustomPatterns.Load(str + "CustomPatterns.xml"))
      {
        if (this.SharingModeChecked)
          ValleLia.Application.SharingSettings.ReadEndDocument();
        GC.KeepAlive((object) this);
        return false;
      }
      if (this.SharingModeChecked)
        ValleLia.Application.SharingSettings.ReadEndDocument();
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// The saved mode is restored, but it falls back to 0 when the one-pattern radio was disabled
    /// by SelectedCustomPatternIDs.
    /// </summary>
    private void CustomPatternsMasterExportDialog_Load(object sender, EventArgs e)
    {
      this.ExportMode = ValleLia.Application.Parameters.GetInt32("CustomPatternsMasterExportDialog.ExportMode", 0);
      if (this.radioButtonOneCustomPattern.Enabled || this.ExportMode != 1)
        return;
      this.ExportMode = 0;
    }

    private void CustomPatternsMasterExportDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
      // FinallyDocument runs however the dialog closed, after the mode has been stored.
      ValleLia.Application.Parameters.set_Int32("CustomPatternsMasterExportDialog.ExportMode", this.ExportMode);
      ValleLia.Application.SharingSettings.FinallyDocument();
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Both data radios raise this handler when the choice switches. The sharingModeNewDocument
    /// field makes sure the label is updated only when the state actually changes.
    /// </summary>
    private void radioButtonData_CheckedChanged(object sender, EventArgs e)
    {
      // Choosing sharing while the shared folder is unavailable shows an error and reverts to
      // local. Setting SharingModeChecked to false re-enters this handler with sharing unchecked,
      // so the error is not repeated.
      if (this.SharingModeChecked && !ValleLia.Application.SharingSettings.EnabledSharingDocument)
      {
        ValleLia.Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
        this.SharingModeChecked = false;
      }
      if (this.sharingModeNewDocument == this.SharingModeChecked)
        return;
      this.labelSharingPath.Visible = this.SharingModeChecked;
      this.sharingModeNewDocument = this.SharingModeChecked;
    }
  }
}
