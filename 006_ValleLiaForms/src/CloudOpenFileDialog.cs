using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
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
    private readonly System.Windows.Forms.CheckBox readOnlyCheckBox;

    public CloudOpenFileDialog(ICloudStorageService service)
      : base(service)
    {
      this.filters = new FilterCollection(this);
      // The read-only choice sits at the bottom left, beside the OK and Cancel buttons; it is
      // hidden until ReadOnlyCheckBoxVisible asks for it.
      this.readOnlyCheckBox = new System.Windows.Forms.CheckBox();
      this.readOnlyCheckBox.Text = "読み取り専用で開く";
      this.readOnlyCheckBox.AutoSize = true;
      this.readOnlyCheckBox.Visible = false;
      this.readOnlyCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.readOnlyCheckBox.Location = new Point(DpiHelper.ToDevice(12), this.ClientSize.Height - DpiHelper.ToDevice(32));
      this.Controls.Add(this.readOnlyCheckBox);
    }

    /// <summary>Whether the "open read-only" check box is shown.</summary>
    public bool ReadOnlyCheckBoxVisible
    {
      get { return this.readOnlyCheckBox.Visible; }
      set { this.readOnlyCheckBox.Visible = value; }
    }

    /// <summary>Whether the files are to be opened read-only (the check box's state).</summary>
    public bool ReadOnly
    {
      get { return this.readOnlyCheckBox.Checked; }
    }

    /// <summary>Whether several files of the list can be selected at once.</summary>
    public bool EnableMultiSelect
    {
      get { return this.EntriesDataGridView.MultiSelect; }
      set { this.EntriesDataGridView.MultiSelect = value; }
    }

    /// <summary>
    /// The chosen files: with multiple selection the selected files of the list in list order,
    /// else (or when no listed file is selected) the one SelectedFile names; empty when none.
    /// </summary>
    public IFile[] SelectedFiles
    {
      get
      {
        List<IFile> files = new List<IFile>();
        IEntry[] entries = this.CurrentDirectoryDisplayEntries;
        if (this.EnableMultiSelect && entries != null)
        {
          for (int index = 0; index < this.EntriesDataGridView.RowCount && index < entries.Length; ++index)
          {
            if (this.EntriesDataGridView.Rows.GetRowState(index).HasFlag(DataGridViewElementStates.Selected) && entries[index] is IFile file)
              files.Add(file);
          }
        }
        if (files.Count == 0 && this.SelectedFile != null)
          files.Add(this.SelectedFile);
        return files.ToArray();
      }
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
