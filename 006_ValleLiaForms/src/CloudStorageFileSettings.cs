namespace ValleLia.Forms
{
  using System;
  using System.Runtime.ExceptionServices;
  using System.Windows.Forms;

  using static ValleLia.Application;
  using ValleLia.Forms.Controls;
  using ValleLia.Tools;

  /// <summary>
  /// A control that allows the user to configure file settings associated with the cloud storage.
  /// </summary>
  public partial class CloudStorageFileSettings : UserControl, ILocalSettingsPanel
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CloudStorageFileSettings"/> class.
    /// </summary>
    public CloudStorageFileSettings()
    {
      // If initialization or font setup throws, the partly built control is disposed before the
      // exception propagates, so no window handles or components are left behind.
      try
      {
        this.InitializeComponent();

        DpiHelper.SetupDefaultFont(this);
      }
      catch
      {
        // Ensure that we release any unmanaged resources, then rethrow the exception
        base.Dispose(true);

        throw;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the external references are to be stored locally, or globally.
    /// </summary>
    public bool UseGlobalCache
    {
      get
      {
        // The local cache is the only other choice in this group, so an unchecked global button
        // means the local cache is in use.
        bool globalCache = this.useGlobalCacheRadioButton.Checked;
        GC.KeepAlive(this);
        return globalCache;
      }

      set
      {
        // Only one button is ever set to true; the radio group unchecks its partner, so the two
        // buttons never both read as checked.
        if (value)
        {
          this.useGlobalCacheRadioButton.Checked = true;
        }
        else
        {
          this.useLocalCacheRadioButton.Checked = true;
        }

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the external references are to be forced to be loaded
    /// from the external reference cache instead of going to the parts library. Only effective if UseGlobalCache is also specified.
    /// </summary>
    public bool ForceLoadFromExternalReferenceCache
    {
      get
      {
        bool forceLoad = this.forceLoadRadioButton.Checked;
        GC.KeepAlive(this);
        return forceLoad;
      }

      set
      {
        if (value)
        {
          this.forceLoadRadioButton.Checked = true;
        }
        else
        {
          this.dontForceLoadRadioButton.Checked = true;
        }

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Import the current settings into this panel.
    /// </summary>
    /// <param name="data">The global settings data.</param>
    public virtual void ImportSettings(LocalSettingsData data)
    {
      // Both settings default to false when missing, so a fresh profile starts with the local
      // cache and no forced loading.
      this.UseGlobalCache = data.LocalSettings.GetBoolean("CloudStorage.UseGlobalCache", false);
      this.ForceLoadFromExternalReferenceCache = data.LocalSettings.GetBoolean("CloudStorage.ForceLoadFromExternalReferenceCache", false);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Export the settings of the panel into the global settings data.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="status">A status value.</param>
    public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
    {
      string typeName;
      string settingName;
      // The stored values are read before they are overwritten, because the restart check below
      // compares the old cache mode with the new one.
      bool originalUseGlobalCache = data.LocalSettings.GetBoolean("CloudStorage.UseGlobalCache", false);
      bool originalForceLoadFromExternalReferenceCache = data.LocalSettings.GetBoolean("CloudStorage.ForceLoadFromExternalReferenceCache", false);

      settingName = "CloudStorage.UseGlobalCache";
      data.LocalSettings.set_Boolean(settingName, this.UseGlobalCache);

      settingName = "CloudStorage.ForceLoadFromExternalReferenceCache";
      data.LocalSettings.set_Boolean(settingName, this.ForceLoadFromExternalReferenceCache);

      // Only a change of cache location requires a restart; changing the forced loading takes no
      // restart.
      if (originalUseGlobalCache != this.UseGlobalCache)
      {
        typeName = "Forms.CloudStorageFileSettings";
        data.RestartCondition.AddRestartRequiredClass(typeName);
        status.RequiredRestart = true;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Update the panel when a setting has changed.
    /// </summary>
    /// <param name="dialog">The dialog where this panel is hosted.</param>
    public virtual void UpdatePanel(ILocalSettingsDialog dialog)
    {
    }

    /// <summary>
    /// Respond on a message send to update this panel.
    /// </summary>
    /// <param name="args">The arguments.</param>
    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
    }

    // Click on the clear cache button.
    private void ClearCacheButton_ButtonClick(object sender, EventArgs e)
    {
      string commandName = "Main.ClearCloudStorageCache";

      ValleLia.Application.MainForm.OnCommand(commandName);
      GC.KeepAlive(this);
    }

    // Change the usage of the global or local cache.
    private void UseLocalCacheRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      // The forced loading group is enabled only while the global cache is chosen, matching the
      // rule that forcing works only with the global cache. One handler covers both buttons, since
      // checking either one changes the local button.
      if (this.useGlobalCacheRadioButton.Checked)
      {
        this.groupBox2.Enabled = true;
      }
      else
      {
        this.groupBox2.Enabled = false;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"><see langword="true" /> if managed resources should be disposed; otherwise, <see langword="false" />.</param>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          // The finally block ensures the base control is still disposed if disposing the
          // components throws.
          this.DisposeManagedResources();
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
}
