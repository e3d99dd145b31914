namespace ValleLia.Forms
{
  using System;

  using ValleLia.Forms.Controls;

  /// <summary>
  /// A control that allows the user to configure file settings associated with the cloud storage.
  /// </summary>
  public partial class CloudStorageFileSettings
  {
    /// <summary>
    /// Clean up any managed resources being used.
    /// </summary>
    private void DisposeManagedResources()
    {
      // The field starts as null and stays null unless components are created, so it is checked
      // before disposing.
      if (this.components != null)
      {
        this.components.Dispose();
      }

      GC.KeepAlive(this);
    }
  }
}
