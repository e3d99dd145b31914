using System.Collections.Generic;
using ValleLia.Web;
using ValleLia.Web.CloudStorage;

namespace ValleLia.Forms
{
  /// <summary>
  /// クラウドからファイルを開くダイアログ: the cloud file browser of the save dialog, choosing an
  /// existing file (SelectedFile) among those of the filters' kinds.
  /// </summary>
  public class CloudOpenFileDialog : CloudSaveFileDialog
  {
    private readonly FilterCollection filters;

    public CloudOpenFileDialog(ICloudStorageService service)
      : base(service)
    {
      this.filters = new FilterCollection(this);
    }

    /// <summary>The kinds of file offered: a name and the extensions it covers.</summary>
    public FilterCollection Filters
    {
      get { return this.filters; }
    }

    public int FilterIndex
    {
      get { return this.FileTypeIndex; }
      set { this.FileTypeIndex = value; }
    }

    public class FilterCollection
    {
      private readonly CloudOpenFileDialog owner;

      internal FilterCollection(CloudOpenFileDialog owner)
      {
        this.owner = owner;
      }

      /// <summary>Adds a kind of file, listed under its name with each of its extensions.</summary>
      public void Add(string name, IEnumerable<string> extensions)
      {
        foreach (string extension in extensions)
          this.owner.FileTypes.Add(name, extension);
      }
    }
  }
}
