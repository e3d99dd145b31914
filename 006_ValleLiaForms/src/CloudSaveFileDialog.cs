/*
 * Runs a modal save dialog in which the user picks a folder and a file name inside a cloud storage
 * service, and it remembers that choice for later. When the form is shown, it fills the optional
 * container drop-downs and builds a storage client from the chosen containers. It then goes to the
 * initial folder or the root. Each remote step is a Start method that launches a task, paired with
 * an End method that runs on the UI thread, updates shared state and either starts the next step
 * or offers a retry. The current folder's entries are filtered by file type and sorted by the
 * active column header into one display array, and the virtual grid reads that array row by row.
 * Closing with OK checks the name and write rights, then saves the folder, a recent-files list and
 * the container choices under keys built from the parameter prefix and the service key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Web;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.OAuth;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Nullable = System.Nullable;
using StringCollection = System.Collections.Specialized.StringCollection;
using SystemColors = System.Drawing.SystemColors;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Forms
{
  /// <summary>
  /// Public settings such as FileTypes, FileName and InitialDirectory shape the dialog when set
  /// before it loads. SelectedPath, FileName and SelectedFile report the result after it closes
  /// with OK.
  /// </summary>
  public class CloudSaveFileDialog : Form
  {
    private ValleLia.Forms.Controls.DataGridView entriesDataGridView;
    private FlatButton parentButton;
    private ValueBox fileTypeValueBox;
    private Button cancelButton;
    private Button okButton;
    private ValueBox fileNameValueBox;
    private ValueBox folderValueBox;
    private ValueBox secondLevelContainerValueBox;
    private ValueBox firstLevelContainerValueBox;
    private FlatButton optionButton;
    private DataGridViewTextBoxColumn fileNameColumn;
    private DataGridViewTextBoxColumn modifiedAtColumn;
    private DataGridViewTextBoxColumn sizeColumn;
    private DataGridViewTextBoxColumn identifierColumn;
    private DataGridViewTextBoxColumn spaceColumn;
    /// <summary>
    /// Designer component container; ReleaseResources disposes it when the form is disposed.
    /// </summary>
    private System.ComponentModel.Container components;
    /// <summary>
    /// Column positions cached once in the constructor so event handlers can compare them with the
    /// ColumnIndex of grid events.
    /// </summary>
    private int fileNameColumnIndex;
    private int modifiedAtColumnIndex;
    private int sizeColumnIndex;
    private int identifierColumnIndex;
    /// <summary>
    /// Set while the code itself changes drop-downs or grid rows, so the SelectedIndexChanged,
    /// SelectionChanged, double-click and key handlers ignore the events those changes raise.
    /// </summary>
    private bool suppressEvent;
    /// <summary>
    /// Prefix of every settings key the dialog reads or writes, followed by the service key and a
    /// suffix such as ".Directory" or ".RecentCount".
    /// </summary>
    private string parameterKeyPrefix;
    private string initialDirectory;
    /// <summary>
    /// Icon created in OnLoad from a bitmap handle; the form owns it and ReleaseResources disposes
    /// it.
    /// </summary>
    private System.Drawing.Icon icon;
    /// <summary>
    /// Every remote call and continuation receives this token, so cancelling it on dispose stops
    /// pending continuations from touching the form.
    /// </summary>
    private CancellationTokenSource lifetimeCancelTokenSource;
    private ICloudStorageService cloudStorageService;
    /// <summary>
    /// Null until UpdateClient builds a client for the chosen containers; the navigation methods
    /// call through it without a null check, so they run only after UpdateClient has returned true.
    /// </summary>
    private ICloudStorageClient cloudStorageClient;
    /// <summary>
    /// Folder whose listing is shown; it is assigned when a listing starts, before its entries
    /// arrive.
    /// </summary>
    private IDirectory currentDirectory;
    /// <summary>
    /// Unfiltered entries from the last listing. GetCurrentDirectoryFiles reads them, and
    /// UpdateDisplayEntries derives the visible rows from them.
    /// </summary>
    private IEntry[] currentDirectoryEntries;
    /// <summary>
    /// Filtered and sorted entries; grid row N shows element N, so every handler indexes this array
    /// with the row index.
    /// </summary>
    private IEntry[] currentDirectoryDisplayEntries;
    private CloudSaveFileDialog.FileTypeCollection fileTypes;
    /// <summary>
    /// Characters the local file system rejects in file names; entries whose names contain any of
    /// them are hidden from the list.
    /// </summary>
    private static char[] InvalidNameChars = System.IO.Path.GetInvalidFileNameChars();


    public CloudSaveFileDialog(ICloudStorageService service)
    {
      // Stays false if any setup step throws, so the finally block can dispose the partly built
      // form before the exception leaves the constructor.
      bool constructed = false;
      try
      {
        this.InitializeComponent();
        DpiHelper.SetupDefaultFont((ContainerControl) this);
        // The designer leaves the form borderless; here it becomes resizable, and its designed
        // size becomes the smallest size allowed.
        this.FormBorderStyle = FormBorderStyle.Sizable;
        Size size = this.Size;
        this.MinimumSize = size;
        this.ParameterKeyPrefix = "CloudSaveFileDialog.";
        // The identifier column stays hidden unless the application's debug switch for this
        // category is on.
        if (Application.get_Debug("クラウドストレージ"))
          this.identifierColumn.Visible = true;
        this.fileNameColumnIndex = this.fileNameColumn.Index;
        this.modifiedAtColumnIndex = this.modifiedAtColumn.Index;
        this.sizeColumnIndex = this.sizeColumn.Index;
        this.identifierColumnIndex = this.identifierColumn.Index;
        this.suppressEvent = false;
        // A fresh token source for this form's lifetime; ReleaseResources cancels it.
        this.lifetimeCancelTokenSource = new CancellationTokenSource();
        this.cloudStorageService = service;
        this.cloudStorageClient = (ICloudStorageClient) null;
        this.currentDirectory = (IDirectory) null;
        // Empty arrays rather than null, so the grid handlers and FindFile can loop before the
        // first listing arrives.
        this.currentDirectoryEntries = new IEntry[0];
        this.currentDirectoryDisplayEntries = new IEntry[0];
        // The collection keeps a reference to this form so every change to it refreshes the
        // file-type drop-down.
        this.fileTypes = new CloudSaveFileDialog.FileTypeCollection(this);
        constructed = true;
      }
      finally
      {
        // Only on a failed construction; a successful one is disposed later through Dispose.
        if (!constructed)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// Cancels the lifetime token first, so continuations that have not started yet are cancelled
    /// and never run against disposed controls. It then disposes the designer components and the
    /// icon created in OnLoad.
    /// </summary>
    private void ReleaseResources()
    {
      CancellationTokenSource tokenSource = this.lifetimeCancelTokenSource;
      if (tokenSource != null)
        tokenSource.Cancel();
      IContainer components = this.components;
      if (components != null)
        components.Dispose();
      System.Drawing.Icon icon = this.icon;
      if (icon != null)
        icon.Dispose();
      // Keeps the form reachable until this point; the same call appears after many member
      // accesses throughout the class.
      GC.KeepAlive((object)this);
    }

    /// <summary>
    /// Designer-style layout. The grid runs in virtual mode, so it gets its values from
    /// CellValueNeeded. Its sortable columns use programmatic sorting, and the click handler sets
    /// their sort glyphs. The last column fills the remaining width.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof (CloudSaveFileDialog));
      DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
      this.entriesDataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.parentButton = new FlatButton();
      this.fileTypeValueBox = new ValueBox();
      this.cancelButton = new Button();
      this.okButton = new Button();
      this.fileNameValueBox = new ValueBox();
      this.folderValueBox = new ValueBox();
      this.secondLevelContainerValueBox = new ValueBox();
      this.firstLevelContainerValueBox = new ValueBox();
      this.optionButton = new FlatButton();
      this.fileNameColumn = new DataGridViewTextBoxColumn();
      this.modifiedAtColumn = new DataGridViewTextBoxColumn();
      this.sizeColumn = new DataGridViewTextBoxColumn();
      this.identifierColumn = new DataGridViewTextBoxColumn();
      this.spaceColumn = new DataGridViewTextBoxColumn();
      ((ISupportInitialize) this.entriesDataGridView).BeginInit();
      this.SuspendLayout();
      this.entriesDataGridView.AllowUserToAddRows = false;
      this.entriesDataGridView.AllowUserToDeleteRows = false;
      this.entriesDataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources((object) this.entriesDataGridView, "entriesDataGridView");
      this.entriesDataGridView.BackgroundColor = SystemColors.Window;
      this.entriesDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
      this.entriesDataGridView.Columns.AddRange((DataGridViewColumn[]) new DataGridViewColumn[5]
      {
        (DataGridViewColumn) this.fileNameColumn,
        (DataGridViewColumn) this.modifiedAtColumn,
        (DataGridViewColumn) this.sizeColumn,
        (DataGridViewColumn) this.identifierColumn,
        (DataGridViewColumn) this.spaceColumn
      });
      this.entriesDataGridView.DisplayDisabled = false;
      this.entriesDataGridView.MultiSelect = false;
      this.entriesDataGridView.Name = "entriesDataGridView";
      this.entriesDataGridView.ReadOnly = true;
      this.entriesDataGridView.RowHeadersVisible = false;
      this.entriesDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.entriesDataGridView.VirtualMode = true;
      this.entriesDataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.EntriesDataGridView_CellDoubleClick);
      this.entriesDataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(this.EntriesDataGridView_CellPainting);
      this.entriesDataGridView.CellValueNeeded += new DataGridViewCellValueEventHandler(this.EntriesDataGridView_CellValueNeeded);
      this.entriesDataGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.EntriesDataGridView_ColumnHeaderMouseClick);
      this.entriesDataGridView.SelectionChanged += new EventHandler(this.EntriesDataGridView_SelectionChanged);
      this.entriesDataGridView.KeyDown += new KeyEventHandler(this.EntriesDataGridView_KeyDown);
      resources.ApplyResources((object) this.parentButton, "parentButton");
      this.parentButton.FlatStyle = false;
      this.parentButton.Name = "parentButton";
      this.parentButton.TextHorizontalAlignment = FlatButton.TextAlignment.BottomRight;
      this.parentButton.ButtonClick += new EventHandler(this.ParentButton_ButtonClick);
      resources.ApplyResources((object) this.fileTypeValueBox, "fileTypeValueBox");
      this.fileTypeValueBox.Name = "fileTypeValueBox";
      this.fileTypeValueBox.Style = ValueBoxStyle.DropDownList;
      this.fileTypeValueBox.SelectedIndexChanged += new EventHandler(this.FileTypeValueBox_SelectedIndexChanged);
      resources.ApplyResources((object) this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this.okButton, "okButton");
      this.okButton.DialogResult = DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this.fileNameValueBox, "fileNameValueBox");
      this.fileNameValueBox.Name = "fileNameValueBox";
      resources.ApplyResources((object) this.folderValueBox, "folderValueBox");
      this.folderValueBox.Name = "folderValueBox";
      this.folderValueBox.ReadOnly = true;
      resources.ApplyResources((object) this.secondLevelContainerValueBox, "secondLevelContainerValueBox");
      this.secondLevelContainerValueBox.Name = "secondLevelContainerValueBox";
      this.secondLevelContainerValueBox.Style = ValueBoxStyle.DropDownList;
      this.secondLevelContainerValueBox.SelectedIndexChanged += new EventHandler(this.SecondLevelContainerValueBox_SelectedIndexChanged);
      resources.ApplyResources((object) this.firstLevelContainerValueBox, "firstLevelContainerValueBox");
      this.firstLevelContainerValueBox.Name = "firstLevelContainerValueBox";
      this.firstLevelContainerValueBox.Style = ValueBoxStyle.DropDownList;
      this.firstLevelContainerValueBox.SelectedIndexChanged += new EventHandler(this.FirstLevelContainerValueBox_SelectedIndexChanged);
      resources.ApplyResources((object) this.optionButton, "optionButton");
      this.optionButton.DropDownButton = true;
      this.optionButton.FlatStyle = false;
      this.optionButton.Name = "optionButton";
      this.optionButton.ShowText = false;
      this.optionButton.ButtonClick += new EventHandler(this.OptionButton_ButtonClick);
      resources.ApplyResources((object) this.fileNameColumn, "fileNameColumn");
      this.fileNameColumn.Name = "fileNameColumn";
      this.fileNameColumn.ReadOnly = true;
      this.fileNameColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
      resources.ApplyResources((object) this.modifiedAtColumn, "modifiedAtColumn");
      this.modifiedAtColumn.Name = "modifiedAtColumn";
      this.modifiedAtColumn.ReadOnly = true;
      this.modifiedAtColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
      dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleRight;
      this.sizeColumn.DefaultCellStyle = dataGridViewCellStyle1;
      resources.ApplyResources((object) this.sizeColumn, "sizeColumn");
      this.sizeColumn.Name = "sizeColumn";
      this.sizeColumn.ReadOnly = true;
      this.sizeColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
      resources.ApplyResources((object) this.identifierColumn, "identifierColumn");
      this.identifierColumn.Name = "identifierColumn";
      this.identifierColumn.ReadOnly = true;
      this.identifierColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      this.spaceColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources((object) this.spaceColumn, "spaceColumn");
      this.spaceColumn.Name = "spaceColumn";
      this.spaceColumn.ReadOnly = true;
      this.spaceColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((Control) this.optionButton);
      this.Controls.Add((Control) this.firstLevelContainerValueBox);
      this.Controls.Add((Control) this.secondLevelContainerValueBox);
      this.Controls.Add((Control) this.entriesDataGridView);
      this.Controls.Add((Control) this.parentButton);
      this.Controls.Add((Control) this.fileTypeValueBox);
      this.Controls.Add((Control) this.cancelButton);
      this.Controls.Add((Control) this.okButton);
      this.Controls.Add((Control) this.fileNameValueBox);
      this.Controls.Add((Control) this.folderValueBox);
      this.FormBorderStyle = FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = nameof (CloudSaveFileDialog);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((ISupportInitialize) this.entriesDataGridView).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Set to "CloudSaveFileDialog." by the constructor; change it before loading to keep a
    /// separate set of stored folders, recent files and containers.
    /// </summary>
    public string ParameterKeyPrefix
    {
      get
      {
        return this.parameterKeyPrefix;
      }
      set
      {
        this.parameterKeyPrefix = value;
      }
    }

    /// <summary>
    /// Read by OnLoad and StartNavigateInitialDirectory. When empty at load time, it takes the
    /// folder stored for the service; when still empty, navigation starts at the root.
    /// </summary>
    public string InitialDirectory
    {
      get
      {
        return this.initialDirectory;
      }
      set
      {
        this.initialDirectory = value;
      }
    }

    public ICloudStorageService CloudStorageService
    {
      get
      {
        return this.cloudStorageService;
      }
    }

    public ICloudStorageClient CloudStorageClient
    {
      get
      {
        return this.cloudStorageClient;
      }
    }

    /// <summary>
    /// Null while no client exists, for example after UpdateClient has failed.
    /// </summary>
    public string CloudStorageKey
    {
      get
      {
        ICloudStorageClient cloudStorageClient = this.cloudStorageClient;
        if (cloudStorageClient == null)
          return (string) null;
        string cloudStorageKey = cloudStorageClient.CloudStorageKey;
        GC.KeepAlive((object) this);
        return cloudStorageKey;
      }
    }

    /// <summary>The list of the current folder's entries, one row an entry of CurrentDirectoryDisplayEntries.</summary>
    protected ValleLia.Forms.Controls.DataGridView EntriesDataGridView
    {
      get { return this.entriesDataGridView; }
    }

    /// <summary>
    /// The same array the grid rows index into, exposed for derived classes.
    /// </summary>
    protected IEntry[] CurrentDirectoryDisplayEntries
    {
      get { return this.currentDirectoryDisplayEntries; }
    }

    public IDirectory CurrentDirectory
    {
      get
      {
        return this.currentDirectory;
      }
    }

    /// <summary>
    /// The existing file in the visible list that matches the typed name, trying it with the
    /// selected extension as well; null when no visible file matches.
    /// </summary>
    public IFile SelectedFile
    {
      get
      {
        IFile file = this.FindFile(this.fileNameValueBox.Value);
        GC.KeepAlive((object) this);
        return file;
      }
    }

    /// <summary>
    /// Returns the path of an existing matching file. Otherwise it adds the selected type's
    /// extension when missing and joins the name with the current folder. For example, "report"
    /// with extension ".txt" in folder "\Docs" gives "\Docs\report.txt"; with no current folder it
    /// returns just the name.
    /// </summary>
    public string SelectedPath
    {
      get
      {
        string path = this.fileNameValueBox.Value;
        IFile file = this.FindFile(path);
        if (file != null)
        {
          string path1 = file.Path;
          GC.KeepAlive((object) this);
          return path1;
        }
        if (this.FileTypeIndex >= 0)
        {
          CloudSaveFileDialog.FileType fileType = this.fileTypes[this.FileTypeIndex];
          // The check ignores case, so "REPORT.TXT" keeps its own extension and is not given a
          // second ".txt".
          if (!path.EndsWith(fileType.Extension, StringComparison.OrdinalIgnoreCase))
            path += fileType.Extension;
        }
        IDirectory currentDirectory = this.currentDirectory;
        if (currentDirectory != null)
        {
          string str = System.IO.Path.Combine(currentDirectory.Path, path);
          GC.KeepAlive((object) this);
          return str;
        }
        GC.KeepAlive((object) this);
        return path;
      }
    }

    /// <summary>
    /// Like SelectedPath but without the folder. An existing file's stored name wins over the typed
    /// spelling, and a typed name gets the selected extension added when it lacks it.
    /// </summary>
    public string FileName
    {
      get
      {
        string fileName = this.fileNameValueBox.Value;
        IFile file = this.FindFile(fileName);
        if (file != null)
        {
          string name = file.Name;
          GC.KeepAlive((object) this);
          return name;
        }
        if (this.FileTypeIndex >= 0)
        {
          CloudSaveFileDialog.FileType fileType = this.fileTypes[this.FileTypeIndex];
          if (fileName.EndsWith(fileType.Extension, StringComparison.OrdinalIgnoreCase))
          {
            GC.KeepAlive((object) this);
            return fileName;
          }
          string str = fileName + fileType.Extension;
          GC.KeepAlive((object) this);
          return str;
        }
        GC.KeepAlive((object) this);
        return fileName;
      }
      set
      {
        this.fileNameValueBox.Value = value;
        GC.KeepAlive((object) this);
      }
    }

    public CloudSaveFileDialog.FileTypeCollection FileTypes
    {
      get
      {
        return this.fileTypes;
      }
    }

    /// <summary>
    /// Index of the selected file type, or -1 when none is selected, for example when FileTypes is
    /// empty.
    /// </summary>
    public int FileTypeIndex
    {
      get
      {
        int selectedIndex = this.fileTypeValueBox.SelectedIndex;
        GC.KeepAlive((object) this);
        return selectedIndex;
      }
      set
      {
        // Accepts -1 through Count - 1 and rejects anything else; -1 clears the selection.
        if (value < -1)
          throw new ArgumentOutOfRangeException();
        if (value >= this.fileTypes.Count)
          throw new ArgumentOutOfRangeException();
        // Unless suppressEvent is set, this raises SelectedIndexChanged, which changes the typed
        // name's extension and refilters the grid.
        this.fileTypeValueBox.SelectedIndex = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Returns the files of the last listing before the file-type and invalid-name filters,
    /// skipping folders.
    /// </summary>
    public IFile[] GetCurrentDirectoryFiles()
    {
      IEntry[] directoryEntries = this.currentDirectoryEntries;
      if (directoryEntries == null)
      {
        IFile[] objArray = new IFile[0];
        GC.KeepAlive((object) this);
        return objArray;
      }
      IFile[] array = ((IEnumerable<IEntry>) directoryEntries).OfType<IFile>().ToArray<IFile>();
      GC.KeepAlive((object) this);
      return array;
    }

    /// <summary>
    /// Builds the client from the service key plus one container value for layered services, or
    /// plus two for double-layered services. If a needed container value is empty, it warns that
    /// none is available, clears the client and returns false. Otherwise it returns whether
    /// CloudStorageManager produced a client.
    /// </summary>
    private bool UpdateClient()
    {
      if (this.CloudStorageService is ICloudStorageLayeredService)
      {
        // A double-layered service also passes this check, so the first-level value is always
        // validated before the second.
        string serviceKey1 = this.firstLevelContainerValueBox.Value;
        if (string.IsNullOrEmpty(serviceKey1))
        {
          Application.MessageBox.ShowWarning(string.Format("利用可能な{0}が存在しません。", (object) this.firstLevelContainerValueBox.Title));
          this.cloudStorageClient = (ICloudStorageClient) null;
          return false;
        }
        if (this.CloudStorageService is ICloudStorageDoubleLayeredService)
        {
          string serviceKey2 = this.secondLevelContainerValueBox.Value;
          if (string.IsNullOrEmpty(serviceKey2))
          {
            Application.MessageBox.ShowWarning(string.Format("利用可能な{0}が存在しません。", (object) this.secondLevelContainerValueBox.Title));
            this.cloudStorageClient = (ICloudStorageClient) null;
            return false;
          }
          this.cloudStorageClient = CloudStorageManager.GetClient(CloudStorageManager.GetCloudStorageKey(this.CloudStorageService.ServiceKey, serviceKey1, serviceKey2), Application.Parameters);
        }
        else
          this.cloudStorageClient = CloudStorageManager.GetClient(CloudStorageManager.GetCloudStorageKey(this.CloudStorageService.ServiceKey, serviceKey1), Application.Parameters);
      }
      else
        this.cloudStorageClient = CloudStorageManager.GetClient(CloudStorageManager.GetCloudStorageKey(this.CloudStorageService.ServiceKey), Application.Parameters);
      GC.KeepAlive((object) this);
      return this.cloudStorageClient != null;
    }

    /// <summary>
    /// Does nothing for services without containers. Otherwise it disables the controls and asks
    /// for the first-level containers. EndGetFirstLevelContainers runs on the UI thread through the
    /// scheduler captured here, which is why this must be called on the UI thread.
    /// </summary>
    private void StartGetFirstLevelContainers()
    {
      if (!(this.CloudStorageService is ICloudStorageLayeredService storageLayeredService))
        return;
      this.UpdateControlsEnabled(false);
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<ICloudStorageContainer[]> containersAsync = storageLayeredService.GetContainersAsync(this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      // NotOnCanceled skips the continuation when the fetch was cancelled. Passing the lifetime
      // token also skips it once the form has been disposed. A faulted fetch still runs the
      // continuation, where task.Result throws.
      Task task = containersAsync.ContinueWith(new Action<Task<ICloudStorageContainer[]>>(this.EndGetFirstLevelContainers), cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Fills the first drop-down, then either fetches the second level or builds the client and
    /// navigates. On failure the user chooses to retry the fetch or close the dialog with Abort.
    /// </summary>
    private void EndGetFirstLevelContainers(Task<ICloudStorageContainer[]> task)
    {
      try
      {
        // Result rethrows a fault from the fetch, wrapped in an AggregateException, which the
        // catch below handles.
        this.UpdateFirstLevelContainerValueBox(task.Result);
        if (this.CloudStorageService is ICloudStorageDoubleLayeredService)
          this.StartGetSecondLevelContainers();
        else if (this.UpdateClient())
          this.StartNavigateInitialDirectory();
        else
          this.ClearContents();
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartGetFirstLevelContainers();
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Needs a first-level value. When there is none, UpdateClient shows its warning and the list
    /// is emptied instead of starting a fetch.
    /// </summary>
    private void StartGetSecondLevelContainers()
    {
      if (!(this.CloudStorageService is ICloudStorageDoubleLayeredService storageDoubleLayeredService))
        return;
      string serviceKey = this.firstLevelContainerValueBox.Value;
      if (string.IsNullOrEmpty(serviceKey))
      {
        this.UpdateClient();
        this.ClearContents();
      }
      else
      {
        this.UpdateControlsEnabled(false);
        TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
        Task<ICloudStorageContainer[]> containers = storageDoubleLayeredService.GetContainersAsync(serviceKey, this.lifetimeCancelTokenSource.Token);
        CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
        Task task = containers.ContinueWith(new Action<Task<ICloudStorageContainer[]>>(this.EndGetSecondLevelContainers), cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Fills the second drop-down from the fetched containers, then builds the client and
    /// navigates, or empties the list if no client could be built.
    /// </summary>
    private void EndGetSecondLevelContainers(Task<ICloudStorageContainer[]> task)
    {
      try
      {
        this.UpdateSecondLevelContainerValueBox(task.Result);
        if (this.UpdateClient())
          this.StartNavigateInitialDirectory();
        else
          this.ClearContents();
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartGetSecondLevelContainers();
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// With an empty InitialDirectory this goes straight to the root. Otherwise it looks up the
    /// folder; EndNavigateInitialDirectory falls back to the root when the lookup returns null.
    /// </summary>
    private void StartNavigateInitialDirectory()
    {
      if (string.IsNullOrEmpty(this.InitialDirectory))
      {
        this.StartNavigateRoot();
      }
      else
      {
        this.UpdateControlsEnabled(false);
        TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
        Task<IDirectory> directoryAsync = this.CloudStorageClient.FindDirectoryAsync(this.InitialDirectory, this.lifetimeCancelTokenSource.Token);
        CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
        Task task = directoryAsync.ContinueWith(new Action<Task<IDirectory>>(this.EndNavigateInitialDirectory), cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// A null result means the stored or given folder no longer exists, so the root is shown
    /// instead of an error.
    /// </summary>
    private void EndNavigateInitialDirectory(Task<IDirectory> task)
    {
      try
      {
        if (task.Result != null)
          this.StartNavigateContents(task.Result);
        else
          this.StartNavigateRoot();
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigateInitialDirectory();
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Lists the root folder; the retry in EndNavigateRoot repeats the whole lookup.
    /// </summary>
    private void StartNavigateRoot()
    {
      this.UpdateControlsEnabled(false);
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<IDirectory> rootDirectoryAsync = this.CloudStorageClient.GetRootDirectoryAsync(this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      Task task = rootDirectoryAsync.ContinueWith(new Action<Task<IDirectory>>(this.EndNavigateRoot), cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    private void EndNavigateRoot(Task<IDirectory> task)
    {
      try
      {
        this.StartNavigateContents(task.Result);
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigateRoot();
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Asks the client for the parent of the current folder; the entry argument is only passed on
    /// as state to EndNavigateParent.
    /// </summary>
    private void StartNavigateParent(IEntry entry)
    {
      this.UpdateControlsEnabled(false);
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<IDirectory> parentDirectory = this.CloudStorageClient.GetParentDirectory((IEntry) this.currentDirectory, this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      Task task = parentDirectory.ContinueWith(new Action<Task<IDirectory>, object>(this.EndNavigateParent), (object) entry, cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    private void EndNavigateParent(Task<IDirectory> task, object args)
    {
      try
      {
        this.StartNavigateContents(task.Result);
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigateParent((IDirectory) args);
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Looks up a folder by path, for the breadcrumb menu items. The path travels as continuation
    /// state so a retry can repeat the same lookup.
    /// </summary>
    private void StartNavigateDirectory(string path)
    {
      this.UpdateControlsEnabled(false);
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<IDirectory> directoryAsync = this.CloudStorageClient.FindDirectoryAsync(path, this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      Task task = directoryAsync.ContinueWith(new Action<Task<IDirectory>, object>(this.EndNavigateDirectory), (object) path, cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    private void EndNavigateDirectory(Task<IDirectory> task, object args)
    {
      try
      {
        if (task.Result != null)
        {
          this.StartNavigateContents(task.Result);
        }
        else
        {
          // A missing folder only warns and re-enables the controls, leaving the previous listing
          // in place.
          Application.MessageBox.ShowWarning("フォルダが見つかりませんでした。", this.Text);
          this.UpdateControlsEnabled(true);
        }
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigateDirectory((string) args);
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Looks up the folder part of a file path, for example "\Docs" from "\Docs\plan.txt". The full
    /// path is kept as state so EndNavigateFile can take the name part "plan.txt".
    /// </summary>
    private void StartNavigateFile(string path)
    {
      this.UpdateControlsEnabled(false);
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<IDirectory> directoryAsync = this.CloudStorageClient.FindDirectoryAsync(System.IO.Path.GetDirectoryName(path), this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      Task task = directoryAsync.ContinueWith(new Action<Task<IDirectory>, object>(this.EndNavigateFile), (object) path, cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    private void EndNavigateFile(Task<IDirectory> task, object args)
    {
      try
      {
        if (task.Result != null)
        {
          // The file-name overload of StartNavigateContents puts the name into the name box and
          // closes the dialog once the listing arrives.
          this.StartNavigateContents(task.Result, System.IO.Path.GetFileName((string) args));
        }
        else
        {
          Application.MessageBox.ShowWarning("フォルダが見つかりませんでした。", this.Text);
          this.UpdateControlsEnabled(true);
        }
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigateFile((string) args);
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Looks up any entry by a typed path. EndNavigatePath then branches on whether it is a file, a
    /// folder or another kind of entry.
    /// </summary>
    private void StartNavigatePath(string path)
    {
      this.UpdateControlsEnabled(false);
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<IEntry> entryAsync = this.CloudStorageClient.FindEntryAsync(path, this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      Task task = entryAsync.ContinueWith(new Action<Task<IEntry>, object>(this.EndNavigatePath), (object) path, cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    private void EndNavigatePath(Task<IEntry> task, object args)
    {
      try
      {
        if (task.Result != null)
        {
          // A file is located again by its path so its folder gets listed and its name is offered
          // for saving; a folder is listed directly; any other entry leads to its parent.
          if (task.Result is IFile)
            this.StartNavigateFile(task.Result.Path);
          else if (task.Result is IDirectory)
            this.StartNavigateContents((IDirectory) task.Result);
          else
            this.StartNavigateParent(task.Result);
        }
        else
        {
          Application.MessageBox.ShowWarning("パスが見つかりませんでした。", "クラウドから開く");
          this.UpdateControlsEnabled(true);
        }
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigatePath((string) args);
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Sets currentDirectory before the listing arrives, so a retry in EndNavigateContents relists
    /// the same folder. The file name travels as continuation state.
    /// </summary>
    private void StartNavigateContents(IDirectory directory, string fileName)
    {
      this.UpdateControlsEnabled(false);
      this.currentDirectory = directory;
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<IEntry[]> entriesAsync = this.CloudStorageClient.GetEntriesAsync(directory, this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      Task task = entriesAsync.ContinueWith(new Action<Task<IEntry[]>, object>(this.EndNavigateContents), (object) fileName, cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    private void StartNavigateContents(IDirectory directory)
    {
      this.UpdateControlsEnabled(false);
      this.currentDirectory = directory;
      TaskScheduler synchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
      Task<IEntry[]> entriesAsync = this.CloudStorageClient.GetEntriesAsync(directory, this.lifetimeCancelTokenSource.Token);
      CancellationToken cancellationToken = this.lifetimeCancelTokenSource.Token;
      Task task = entriesAsync.ContinueWith(new Action<Task<IEntry[]>>(this.EndNavigateContents), cancellationToken, TaskContinuationOptions.NotOnCanceled, synchronizationContext);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Stores the listing, puts the given name in the name box and refreshes the view. It then
    /// closes with OK, so OnFormClosing checks that name at once; if a check cancels the close, the
    /// dialog stays open on this folder.
    /// </summary>
    private void EndNavigateContents(Task<IEntry[]> task, object args)
    {
      try
      {
        this.currentDirectoryEntries = task.Result;
        this.fileNameValueBox.Value = (string) args;
        this.UpdatePath();
        this.UpdateDataGridView();
        this.UpdateControlsEnabled(true);
        this.Close(DialogResult.OK);
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigateContents(this.currentDirectory, (string) args);
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Stores the listing, shows the folder path, rebuilds the grid and re-enables the controls. On
    /// failure the user may relist currentDirectory or abort.
    /// </summary>
    private void EndNavigateContents(Task<IEntry[]> task)
    {
      try
      {
        this.currentDirectoryEntries = task.Result;
        this.UpdatePath();
        this.UpdateDataGridView();
        this.UpdateControlsEnabled(true);
      }
      catch (Exception ex)
      {
        if (this.ShowRetryDialog(ex))
          this.StartNavigateContents(this.currentDirectory);
        else
          this.Close(DialogResult.Abort);
      }
    }

    /// <summary>
    /// Shows an empty list without contacting the service, used when no client could be built; the
    /// controls are left disabled.
    /// </summary>
    private void ClearContents()
    {
      this.UpdateControlsEnabled(false);
      this.currentDirectoryEntries = new IEntry[0];
      this.UpdatePath();
      this.UpdateDataGridView();
    }

    private void SetContainerControls()
    {
      // The old visibility is captured first so the height adjustment below only reacts to boxes
      // whose visibility actually changed.
      bool visible1 = this.firstLevelContainerValueBox.Visible;
      bool visible2 = this.secondLevelContainerValueBox.Visible;
      // Double-layered services pass the layered check as well, so they show both boxes; layered
      // services show only the first; others show none.
      this.firstLevelContainerValueBox.Visible = this.CloudStorageService is ICloudStorageLayeredService;
      this.secondLevelContainerValueBox.Visible = this.CloudStorageService is ICloudStorageDoubleLayeredService;
      if (this.CloudStorageService is ICloudStorageLayeredService storageLayeredService)
        this.firstLevelContainerValueBox.Title = storageLayeredService.CloudStoragePrimaryContainerName;
      if (this.CloudStorageService is ICloudStorageDoubleLayeredService storageDoubleLayeredService)
        this.secondLevelContainerValueBox.Title = storageDoubleLayeredService.CloudStorageSecondaryContainerName;
      // freedHeight is the net height freed by hiding container boxes; it is negative when boxes appear.
      // For example, hiding one 24-pixel box that was shown gives freedHeight = 24. The form then shrinks
      // by 24, and the folder row, buttons and grid move up by 24. The grid grows by 24 to keep
      // its bottom edge in place.
      int freedHeight = 0;
      if (!this.firstLevelContainerValueBox.Visible && visible1)
        freedHeight = this.firstLevelContainerValueBox.Height;
      else if (this.firstLevelContainerValueBox.Visible && !visible1)
        freedHeight = -this.firstLevelContainerValueBox.Height;
      if (!this.secondLevelContainerValueBox.Visible && visible2)
        freedHeight += this.secondLevelContainerValueBox.Height;
      else if (this.secondLevelContainerValueBox.Visible && !visible2)
        freedHeight -= this.secondLevelContainerValueBox.Height;
      if (freedHeight != 0)
      {
        this.Size = new System.Drawing.Size(this.Size.Width, this.Size.Height - freedHeight);
        this.folderValueBox.Location = new System.Drawing.Point(this.folderValueBox.Location.X, this.folderValueBox.Location.Y - freedHeight);
        this.parentButton.Location = new System.Drawing.Point(this.parentButton.Location.X, this.parentButton.Location.Y - freedHeight);
        this.optionButton.Location = new System.Drawing.Point(this.optionButton.Location.X, this.optionButton.Location.Y - freedHeight);
        this.entriesDataGridView.Location = new System.Drawing.Point(this.entriesDataGridView.Location.X, this.entriesDataGridView.Location.Y - freedHeight);
        this.entriesDataGridView.Size = new System.Drawing.Size(this.entriesDataGridView.Size.Width, this.entriesDataGridView.Size.Height + freedHeight);
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Fills the first drop-down with container ids and shows their names as display texts. It then
    /// selects the container stored for this service, or the first one when none matches. For
    /// example, with stored id "b" and ids ["a","b"] it selects index 1; with no match it selects
    /// 0; with no containers, -1.
    /// </summary>
    private void UpdateFirstLevelContainerValueBox(ICloudStorageContainer[] containers)
    {
      // Suppresses the SelectedIndexChanged handler, which would otherwise start a second fetch or
      // navigation while the list is being rebuilt.
      this.suppressEvent = true;
      string str = Application.Parameters.GetString(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".Container1", "");
      int count = containers.Length;
      int selectedIndex = count < 1 ? -1 : 0;
      string[] ids = new string[count];
      string[] names = new string[count];
      for (int index = 0; index < containers.Length; ++index)
      {
        // No break here, so if two containers share the stored id, the later one is selected.
        if (containers[index].Id == str)
          selectedIndex = index;
        ids[index] = containers[index].Id;
        names[index] = containers[index].Name;
      }
      this.firstLevelContainerValueBox.Items.Clear();
      this.firstLevelContainerValueBox.Items.AddRange((ICollection) ids);
      this.firstLevelContainerValueBox.DispleyTexts = names;
      this.firstLevelContainerValueBox.SelectedIndex = selectedIndex;
      this.suppressEvent = false;
    }

    /// <summary>
    /// Same as UpdateFirstLevelContainerValueBox, but for the second level, restoring the id stored
    /// under ".Container2".
    /// </summary>
    private void UpdateSecondLevelContainerValueBox(ICloudStorageContainer[] containers)
    {
      this.suppressEvent = true;
      string str = Application.Parameters.GetString(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".Container2", "");
      int count = containers.Length;
      int selectedIndex = count < 1 ? -1 : 0;
      string[] ids = new string[count];
      string[] names = new string[count];
      for (int index = 0; index < containers.Length; ++index)
      {
        if (containers[index].Id == str)
          selectedIndex = index;
        ids[index] = containers[index].Id;
        names[index] = containers[index].Name;
      }
      this.secondLevelContainerValueBox.Items.Clear();
      this.secondLevelContainerValueBox.Items.AddRange((ICollection) ids);
      this.secondLevelContainerValueBox.DispleyTexts = names;
      this.secondLevelContainerValueBox.SelectedIndex = selectedIndex;
      this.suppressEvent = false;
    }

    /// <summary>
    /// Shows the current folder's path, or an empty string before any folder is known.
    /// </summary>
    private void UpdatePath()
    {
      this.folderValueBox.Value = this.currentDirectory != null ? this.currentDirectory.Path : "";
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Swaps the extension of the typed name for the selected type's extension. For example,
    /// "plan.txt" becomes "plan.csv" and "plan" also becomes "plan.csv". It does nothing when no
    /// type is selected or the name is empty.
    /// </summary>
    private void UpdateFileName()
    {
      if (this.FileTypeIndex < 0)
        return;
      string str = this.fileNameValueBox.Value;
      if (string.IsNullOrEmpty(str))
      {
        GC.KeepAlive((object) this);
      }
      else
      {
        this.fileNameValueBox.Value = System.IO.Path.ChangeExtension(str, this.fileTypes[this.FileTypeIndex].Extension);
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// In virtual mode the row count is all the grid stores. Setting it, then clearing the
    /// selection and invalidating, makes the grid fetch fresh values from the display array through
    /// CellValueNeeded.
    /// </summary>
    private void UpdateDataGridView()
    {
      this.UpdateDisplayEntries();
      // Changing RowCount and clearing the selection raise SelectionChanged, which would otherwise
      // overwrite the typed file name.
      this.suppressEvent = true;
      this.entriesDataGridView.RowCount = this.currentDirectoryDisplayEntries.Length;
      this.entriesDataGridView.ClearSelection();
      this.entriesDataGridView.Invalidate();
      this.suppressEvent = false;
    }

    /// <summary>
    /// Rebuilt after every change to FileTypes. It always selects the first type when any exist,
    /// dropping an earlier choice, and then refilters the grid for that type.
    /// </summary>
    private void UpdateFileTypeComboBox()
    {
      this.suppressEvent = true;
      this.fileTypeValueBox.Items.Clear();
      foreach (CloudSaveFileDialog.FileType fileType in this.fileTypes)
        this.fileTypeValueBox.Items.Add((object) fileType.Name);
      if (this.fileTypeValueBox.Items.Count >= 1)
        this.fileTypeValueBox.SelectedIndex = 0;
      this.suppressEvent = false;
      this.UpdateDataGridView();
    }

    /// <summary>
    /// Called with false before every remote call and with true when one finishes, so the user
    /// cannot start a second operation meanwhile. The cancel button is never disabled.
    /// </summary>
    private void UpdateControlsEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
    {
      this.firstLevelContainerValueBox.Enabled = enabled;
      this.secondLevelContainerValueBox.Enabled = enabled;
      // The parent button also needs a current folder that reports a parent, so it stays disabled
      // at the root.
      this.parentButton.Enabled = enabled && this.currentDirectory != null && this.currentDirectory.HasParent;
      this.entriesDataGridView.Enabled = enabled;
      this.fileNameValueBox.Enabled = enabled;
      this.fileTypeValueBox.Enabled = enabled;
      this.okButton.Enabled = enabled;
      this.folderValueBox.Enabled = enabled;
      this.optionButton.Enabled = enabled;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Rebuilds the display array from the raw listing. It drops entries with empty or invalid
    /// names and files that do not match the selected type, then sorts by the active column.
    /// </summary>
    private void UpdateDisplayEntries()
    {
      if (this.currentDirectoryEntries != null)
      {
        List<IEntry> entryList = new List<IEntry>(this.currentDirectoryEntries.Length);
        // A null type, when nothing is selected, lets every file through in IsDisplay.
        CloudSaveFileDialog.FileType fileType = this.FileTypeIndex < 0 ? (CloudSaveFileDialog.FileType) null : this.fileTypes[this.FileTypeIndex];
        for (int index = 0; index < this.currentDirectoryEntries.Length; ++index)
        {
          if (!CloudSaveFileDialog.IsInvalidNameEntry(this.currentDirectoryEntries[index]) && CloudSaveFileDialog.IsDisplay(this.currentDirectoryEntries[index], fileType))
            entryList.Add(this.currentDirectoryEntries[index]);
        }
        entryList.Sort((Comparer<IEntry>) this.GetEntryComparer());
        this.currentDirectoryDisplayEntries = entryList.ToArray();
      }
      else
        this.currentDirectoryDisplayEntries = new IEntry[0];
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// First looks for a visible file with exactly this name, ignoring case. If none is found, it
    /// adds the selected extension and looks again, unless the name already ends with that
    /// extension. For example, with ".txt", "plan" finds "Plan.txt", while "plan.txt" without a
    /// match returns null at once.
    /// </summary>
    private IFile FindFile(string filename)
    {
      foreach (IEntry currentDirectoryDisplayEntry in this.currentDirectoryDisplayEntries)
      {
        if (currentDirectoryDisplayEntry is IFile file && string.Equals(file.Name, filename, StringComparison.OrdinalIgnoreCase))
          return file;
      }
      if (this.FileTypeIndex >= 0)
      {
        CloudSaveFileDialog.FileType fileType = this.fileTypes[this.FileTypeIndex];
        if (filename.EndsWith(fileType.Extension, StringComparison.OrdinalIgnoreCase))
        {
          GC.KeepAlive((object) this);
          return (IFile) null;
        }
        string str = filename + fileType.Extension;
        foreach (IEntry currentDirectoryDisplayEntry in this.currentDirectoryDisplayEntries)
        {
          if (currentDirectoryDisplayEntry is IFile file && string.Equals(file.Name, str, StringComparison.OrdinalIgnoreCase))
          {
            GC.KeepAlive((object) this);
            return file;
          }
        }
      }
      return (IFile) null;
    }

    /// <summary>
    /// True only when the user picks Retry in the warning that shows the exception's display
    /// message.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ShowRetryDialog(Exception e)
    {
      int retry = Application.MessageBox.ShowWarningRetryCancel(e.ToDisplayMessage(), this.Text) == DialogResult.Retry ? 1 : 0;
      GC.KeepAlive((object) this);
      return retry != 0;
    }

    /// <summary>
    /// Sets the result before closing so OnFormClosing and OnFormClosed can tell an OK close from
    /// an Abort or Cancel.
    /// </summary>
    private void Close(DialogResult dialogResult)
    {
      this.DialogResult = dialogResult;
      this.Close();
    }

    /// <summary>
    /// Folders are always shown so the user can keep browsing. Files are shown when there is no
    /// type filter, the filter has an empty extension, or the file's extension equals the filter's,
    /// ignoring case.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsDisplay(IEntry entry, CloudSaveFileDialog.FileType fileType)
    {
      if (entry is IDirectory)
        return true;
      if (entry is IFile file && (fileType == null || string.IsNullOrEmpty(fileType.Extension) || string.Equals(file.Extension, fileType.Extension, StringComparison.OrdinalIgnoreCase)))
        return true;
      return false;
    }

    /// <summary>
    /// Empty names and names containing characters invalid for local files are hidden, since such a
    /// name could not be shown or saved sensibly.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsInvalidNameEntry(IEntry entry)
    {
      return string.IsNullOrEmpty(entry.Name) || entry.Name.IndexOfAny(CloudSaveFileDialog.InvalidNameChars) >= 0;
    }

    /// <summary>
    /// Chooses the comparer from whichever header shows a sort glyph, checking name, then modified
    /// time, then size. With no glyph set, as at first, it sorts by name ascending.
    /// </summary>
    private Comparer<IEntry> GetEntryComparer()
    {
      if (this.fileNameColumn.HeaderCell.SortGlyphDirection == SortOrder.Ascending)
      {
        Comparer<IEntry> entryComparer = Comparer<IEntry>.Create(new Comparison<IEntry>(CloudSaveFileDialog.CompareNameAscending));
        GC.KeepAlive((object) this);
        return entryComparer;
      }
      if (this.fileNameColumn.HeaderCell.SortGlyphDirection == SortOrder.Descending)
      {
        Comparer<IEntry> entryComparer = Comparer<IEntry>.Create(new Comparison<IEntry>(CloudSaveFileDialog.CompareNameDescending));
        GC.KeepAlive((object) this);
        return entryComparer;
      }
      if (this.modifiedAtColumn.HeaderCell.SortGlyphDirection == SortOrder.Ascending)
      {
        Comparer<IEntry> entryComparer = Comparer<IEntry>.Create(new Comparison<IEntry>(CloudSaveFileDialog.CompareDateAscending));
        GC.KeepAlive((object) this);
        return entryComparer;
      }
      if (this.modifiedAtColumn.HeaderCell.SortGlyphDirection == SortOrder.Descending)
      {
        Comparer<IEntry> entryComparer = Comparer<IEntry>.Create(new Comparison<IEntry>(CloudSaveFileDialog.CompareDateDescending));
        GC.KeepAlive((object) this);
        return entryComparer;
      }
      if (this.sizeColumn.HeaderCell.SortGlyphDirection == SortOrder.Ascending)
      {
        Comparer<IEntry> entryComparer = Comparer<IEntry>.Create(new Comparison<IEntry>(CloudSaveFileDialog.CompareSizeAscending));
        GC.KeepAlive((object) this);
        return entryComparer;
      }
      if (this.sizeColumn.HeaderCell.SortGlyphDirection == SortOrder.Descending)
      {
        Comparer<IEntry> entryComparer = Comparer<IEntry>.Create(new Comparison<IEntry>(CloudSaveFileDialog.CompareSizeDescending));
        GC.KeepAlive((object) this);
        return entryComparer;
      }
      Comparer<IEntry> entryComparer1 = Comparer<IEntry>.Create(new Comparison<IEntry>(CloudSaveFileDialog.CompareNameAscending));
      GC.KeepAlive((object) this);
      return entryComparer1;
    }

    /// <summary>
    /// Puts folders before files; within each group, names are ordered by
    /// NumericalSortComparer.Default.
    /// </summary>
    private static int CompareNameAscending(IEntry x, IEntry y)
    {
      if (x is IFile && !(y is IFile))
        return 1;
      if (!(x is IFile) && y is IFile)
        return -1;
      return NumericalSortComparer.Default.Compare(x.Name, y.Name);
    }

    /// <summary>
    /// The exact reverse of the ascending order: files come before folders, and names run
    /// backwards.
    /// </summary>
    private static int CompareNameDescending(IEntry x, IEntry y)
    {
      if (x is IFile && !(y is IFile))
        return -1;
      if (!(x is IFile) && y is IFile)
        return 1;
      return NumericalSortComparer.Default.Compare(y.Name, x.Name);
    }

    /// <summary>
    /// Folders first, compared only by name. Files are ordered by modified time; Nullable.Compare
    /// puts a missing time before any time. Ties fall back to the culture-sensitive string.Compare
    /// on names.
    /// </summary>
    private static int CompareDateAscending(IEntry x, IEntry y)
    {
      if (x is IFile && !(y is IFile))
        return 1;
      if (!(x is IFile) && y is IFile)
        return -1;
      if (x is IFile)
      {
        int comparison = Nullable.Compare(((IFile) x).ModifiedAt, ((IFile) y).ModifiedAt);
        if (comparison != 0)
          return comparison;
      }
      return string.Compare(x.Name, y.Name);
    }

    /// <summary>
    /// Reverse of CompareDateAscending: files first, newest first, with files lacking a time placed
    /// last and name ties in reverse order.
    /// </summary>
    private static int CompareDateDescending(IEntry x, IEntry y)
    {
      if (x is IFile && !(y is IFile))
        return -1;
      if (!(x is IFile) && y is IFile)
        return 1;
      if (x is IFile)
      {
        int comparison = Nullable.Compare(((IFile) y).ModifiedAt, ((IFile) x).ModifiedAt);
        if (comparison != 0)
          return comparison;
      }
      return string.Compare(y.Name, x.Name);
    }

    /// <summary>
    /// Folders first by name; files by byte size, with an unknown size first and ties broken by
    /// name.
    /// </summary>
    private static int CompareSizeAscending(IEntry x, IEntry y)
    {
      if (x is IFile && !(y is IFile))
        return 1;
      if (!(x is IFile) && y is IFile)
        return -1;
      if (x is IFile)
      {
        int comparison = Nullable.Compare(((IFile) x).Size, ((IFile) y).Size);
        if (comparison != 0)
          return comparison;
      }
      return string.Compare(x.Name, y.Name);
    }

    /// <summary>
    /// Reverse of CompareSizeAscending: files first, largest first, with name ties in reverse
    /// order.
    /// </summary>
    private static int CompareSizeDescending(IEntry x, IEntry y)
    {
      if (x is IFile && !(y is IFile))
        return -1;
      if (!(x is IFile) && y is IFile)
        return 1;
      if (x is IFile)
      {
        int comparison = Nullable.Compare(((IFile) y).Size, ((IFile) x).Size);
        if (comparison != 0)
          return comparison;
      }
      return string.Compare(y.Name, x.Name);
    }

    /// <summary>
    /// Uses the service's small image as the window icon when one exists under the service key. It
    /// then fills an empty InitialDirectory from the folder stored for the service.
    /// MenuItemSelectCloud_Click calls this again after switching services.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      if (Application.SmallImages[this.CloudStorageService.ServiceKey] is Bitmap bitmap)
      {
        // The handle-based icon is kept in the icon field so ReleaseResources can dispose it.
        this.Icon = this.icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
        this.ShowIcon = true;
      }
      if (string.IsNullOrEmpty(this.InitialDirectory))
        this.InitialDirectory = Application.Parameters.GetString(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".Directory", "");
      base.OnLoad(e);
    }

    /// <summary>
    /// Lays out the container boxes, shows an empty list with the controls enabled, then starts the
    /// chain: container fetches for layered services, otherwise client creation and navigation.
    /// Also called again after a service switch.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      this.SetContainerControls();
      this.UpdatePath();
      this.UpdateDataGridView();
      this.UpdateControlsEnabled(true);
      if (this.CloudStorageService is ICloudStorageLayeredService)
        this.StartGetFirstLevelContainers();
      else if (this.UpdateClient())
        this.StartNavigateInitialDirectory();
      else
        this.ClearContents();
      base.OnShown(e);
    }

    /// <summary>
    /// Checks run only for an OK close; Cancel and Abort close without them. With OK, the close is
    /// cancelled when there is no folder yet, the name is empty or contains invalid characters, the
    /// existing file is read-only, the user declines to overwrite, or the folder cannot be written.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      if (this.DialogResult == DialogResult.OK)
      {
        // No folder has been listed yet, so the close is refused without a message.
        if (this.currentDirectory == null)
        {
          e.Cancel = true;
          GC.KeepAlive((object) this);
        }
        else
        {
          string path = this.fileNameValueBox.Value;
          if (string.IsNullOrEmpty(path))
          {
            e.Cancel = true;
            GC.KeepAlive((object) this);
          }
          else if (path.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
          {
            // The same invalid-character set used to hide entries also rejects the typed name.
            e.Cancel = true;
            Application.MessageBox.ShowWarning("ファイル名に使用できない文字が含まれています。", this.Text);
            GC.KeepAlive((object) this);
          }
          else
          {
            // The match uses FindFile, so "plan" also finds an existing "plan.txt" for the
            // selected type and asks before overwriting it.
            IFile file = this.FindFile(path);
            if (file != null)
            {
              if (!file.CanWrite)
              {
                Application.MessageBox.ShowWarning("ファイルの書き込み権限がありません。", this.Text);
                e.Cancel = true;
                GC.KeepAlive((object) this);
              }
              else if (Application.MessageBox.ShowWarningYesNo(string.Format("ファイル {0} は既に存在します。\n上書きしますか？", (object) file.Name), this.Text) != DialogResult.Yes)
              {
                // Any answer other than Yes keeps the dialog open.
                e.Cancel = true;
                GC.KeepAlive((object) this);
              }
            }
            else if (!this.currentDirectory.CanWrite)
            {
              // A new file needs write permission on the folder itself.
              Application.MessageBox.ShowWarning("ファイルの書き込み権限がありません。", this.Text);
              e.Cancel = true;
              GC.KeepAlive((object) this);
            }
          }
        }
      }
    }

    /// <summary>
    /// After an OK close, saves the current folder, moves SelectedPath to the front of the recent
    /// list and saves the chosen containers. OnFormClosing has already ensured currentDirectory is
    /// not null in that case.
    /// </summary>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      if (this.DialogResult == DialogResult.OK)
      {
        Application.Parameters.set_String(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".Directory", this.currentDirectory.Path);
        List<string> stringList = new List<string>();
        // Reads the stored list as RecentFile.0 through RecentFile.{count-1}.
        int int32_1 = Application.Parameters.GetInt32(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".RecentCount", 0);
        for (int index = 0; index < int32_1; ++index)
          stringList.Add(Application.Parameters.GetString(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".RecentFile." + index.ToString(), ""));
        string selectedPath = this.SelectedPath;
        // Removing before inserting keeps each path at most once. For example, saving "\B" onto
        // ["\A","\B"] gives ["\B","\A"], and an eleventh distinct path pushes out the oldest.
        stringList.Remove(selectedPath);
        stringList.Insert(0, selectedPath);
        if (stringList.Count > 10)
        {
          do
          {
            stringList.RemoveAt(stringList.Count - 1);
          }
          while (stringList.Count > 10);
        }
        for (int index = 0; index < stringList.Count; ++index)
          Application.Parameters.set_String(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".RecentFile." + index.ToString(), stringList[index]);
        // The count is written last; entries past it from an earlier, longer list are never read
        // again.
        Application.Parameters.set_Int32(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".RecentCount", stringList.Count);
        if (this.CloudStorageService is ICloudStorageLayeredService)
          Application.Parameters.set_String(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".Container1", this.firstLevelContainerValueBox.Value);
        if (this.CloudStorageService is ICloudStorageDoubleLayeredService)
          Application.Parameters.set_String(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".Container2", this.secondLevelContainerValueBox.Value);
        GC.KeepAlive((object) this);
      }
      base.OnFormClosed(e);
    }

    /// <summary>
    /// A user change of the first container either fetches the second level or rebuilds the client
    /// and navigates to InitialDirectory. Changes made by the code itself are ignored through
    /// suppressEvent.
    /// </summary>
    private void FirstLevelContainerValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.suppressEvent)
        return;
      if (this.CloudStorageService is ICloudStorageDoubleLayeredService)
        this.StartGetSecondLevelContainers();
      else if (this.UpdateClient())
        this.StartNavigateInitialDirectory();
      else
        this.ClearContents();
    }

    /// <summary>
    /// A user change of the second container rebuilds the client and navigates again.
    /// </summary>
    private void SecondLevelContainerValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.suppressEvent)
        return;
      if (this.UpdateClient())
        this.StartNavigateInitialDirectory();
      else
        this.ClearContents();
    }

    /// <summary>
    /// Clicking a sortable header makes it the only column with a glyph and re-sorts. Name starts
    /// ascending; modified time and size start descending. A repeated click flips the direction.
    /// Other columns are ignored.
    /// </summary>
    private void EntriesDataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
      if (e.ColumnIndex == this.fileNameColumnIndex)
      {
        // Any state other than Ascending, including None, becomes Ascending, and Ascending becomes
        // Descending.
        this.fileNameColumn.HeaderCell.SortGlyphDirection = this.fileNameColumn.HeaderCell.SortGlyphDirection != SortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
        this.modifiedAtColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
        this.sizeColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
        this.UpdateDataGridView();
      }
      else if (e.ColumnIndex == this.modifiedAtColumnIndex)
      {
        this.fileNameColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
        this.modifiedAtColumn.HeaderCell.SortGlyphDirection = this.modifiedAtColumn.HeaderCell.SortGlyphDirection != SortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
        this.sizeColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
        this.UpdateDataGridView();
      }
      else
      {
        if (e.ColumnIndex != this.sizeColumnIndex)
          return;
        this.fileNameColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
        this.modifiedAtColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
        this.sizeColumn.HeaderCell.SortGlyphDirection = this.sizeColumn.HeaderCell.SortGlyphDirection != SortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
        this.UpdateDataGridView();
      }
    }

    /// <summary>
    /// Supplies each virtual cell from the display array. It fills the name and id directly, the
    /// modified time in local time as "yyyy/MM/dd HH:mm", and the size in KB. Folders and files
    /// without a time or size leave those cells empty.
    /// </summary>
    private void EntriesDataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
    {
      if (e.RowIndex < 0)
      {
        GC.KeepAlive((object) this);
      }
      else
      {
        if (e.RowIndex >= this.currentDirectoryDisplayEntries.Length)
          return;
        if (e.ColumnIndex == this.fileNameColumnIndex)
        {
          e.Value = (object) this.currentDirectoryDisplayEntries[e.RowIndex].Name;
        }
        else
        {
          if (e.ColumnIndex == this.modifiedAtColumnIndex)
          {
            if (this.currentDirectoryDisplayEntries[e.RowIndex] is IFile file1 && file1.ModifiedAt.HasValue)
              e.Value = (object) file1.ModifiedAt.Value.ToLocalTime().ToString("yyyy/MM/dd HH:mm");
          }
          else if (e.ColumnIndex == this.sizeColumnIndex)
          {
            if (this.currentDirectoryDisplayEntries[e.RowIndex] is IFile file2 && file2.Size.HasValue)
            {
              // A size that is not a whole number of KB is rounded up. For example, 1500 bytes
              // gives 1 + 1 = 2 KB, 2048 bytes gives exactly 2 KB, and 0 bytes gives 0 KB.
              if ((file2.Size.Value & 1023UL) != 0UL)
              {
                ulong sizeKB = (file2.Size.Value >> 10) + 1UL;
                e.Value = (object) string.Format("{0:N0} KB", (object) sizeKB);
              }
              else
              {
                ulong sizeKB = file2.Size.Value >> 10;
                e.Value = (object) string.Format("{0:N0} KB", (object) sizeKB);
              }
            }
          }
          else if (e.ColumnIndex == this.identifierColumnIndex)
            e.Value = (object) this.currentDirectoryDisplayEntries[e.RowIndex].Id;
          GC.KeepAlive((object) this);
        }
      }
    }

    /// <summary>
    /// Paints only the name cells: a folder image for folders, a file image for writable files, and
    /// a lock image for anything else, in the selected or normal colours.
    /// </summary>
    private void EntriesDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      if (e.RowIndex < 0)
      {
        GC.KeepAlive((object) this);
      }
      else
      {
        if (e.RowIndex >= this.currentDirectoryDisplayEntries.Length)
          return;
        if (e.ColumnIndex == this.fileNameColumnIndex)
        {
          if (this.currentDirectoryDisplayEntries[e.RowIndex] is IDirectory)
          {
            if (e.State.HasFlag((Enum) DataGridViewElementStates.Selected))
              ControlPaint.DrawImageItem(e.Graphics, "Folder", (string) e.Value, e.CellStyle.Font, e.CellBounds, e.CellStyle.SelectionForeColor, e.CellStyle.SelectionBackColor);
            else
              ControlPaint.DrawImageItem(e.Graphics, "Folder", (string) e.Value, e.CellStyle.Font, e.CellBounds, e.CellStyle.ForeColor, e.CellStyle.BackColor);
          }
          else if (this.currentDirectoryDisplayEntries[e.RowIndex] is IFile file && file.CanWrite)
          {
            if (e.State.HasFlag((Enum) DataGridViewElementStates.Selected))
              ControlPaint.DrawImageItem(e.Graphics, "File", (string) e.Value, e.CellStyle.Font, e.CellBounds, e.CellStyle.SelectionForeColor, e.CellStyle.SelectionBackColor);
            else
              ControlPaint.DrawImageItem(e.Graphics, "File", (string) e.Value, e.CellStyle.Font, e.CellBounds, e.CellStyle.ForeColor, e.CellStyle.BackColor);
          }
          else if (e.State.HasFlag((Enum) DataGridViewElementStates.Selected))
            ControlPaint.DrawImageItem(e.Graphics, "FileLock", (string) e.Value, e.CellStyle.Font, e.CellBounds, e.CellStyle.SelectionForeColor, e.CellStyle.SelectionBackColor);
          else
            ControlPaint.DrawImageItem(e.Graphics, "FileLock", (string) e.Value, e.CellStyle.Font, e.CellBounds, e.CellStyle.ForeColor, e.CellStyle.BackColor);
          // Marks the cell as painted here so the grid does not draw its default text over the
          // image.
          e.Handled = true;
        }
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Double-clicking a folder opens it. Double-clicking a file puts its name in the name box and
    /// closes with OK, which runs the OnFormClosing checks.
    /// </summary>
    private void EntriesDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      if (this.suppressEvent)
        return;
      if (e.RowIndex < 0)
      {
        GC.KeepAlive((object) this);
      }
      else
      {
        if (e.RowIndex >= this.currentDirectoryDisplayEntries.Length)
          return;
        if (this.currentDirectoryDisplayEntries[e.RowIndex] is IDirectory)
          this.StartNavigateContents((IDirectory) this.currentDirectoryDisplayEntries[e.RowIndex]);
        if (!(this.currentDirectoryDisplayEntries[e.RowIndex] is IFile))
          return;
        this.fileNameValueBox.Value = this.currentDirectoryDisplayEntries[e.RowIndex].Name;
        this.Close(DialogResult.OK);
      }
    }

    /// <summary>
    /// Copies the name of the first selected row into the name box when that row is a file;
    /// selecting a folder leaves the typed name alone.
    /// </summary>
    private void EntriesDataGridView_SelectionChanged(object sender, EventArgs e)
    {
      if (this.suppressEvent)
        return;
      for (int index = 0; index < this.entriesDataGridView.RowCount; ++index)
      {
        if (this.entriesDataGridView.Rows.GetRowState(index).HasFlag((Enum) DataGridViewElementStates.Selected))
        {
          if (this.currentDirectoryDisplayEntries[index] is IFile)
          {
            this.fileNameValueBox.Value = ((IFile) this.currentDirectoryDisplayEntries[index]).Name;
            break;
          }
          break;
        }
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Enter on the selected row acts like a double-click. Handled keeps the grid from also moving
    /// to the next row.
    /// </summary>
    private void EntriesDataGridView_KeyDown(object sender, KeyEventArgs e)
    {
      if (this.suppressEvent || e.KeyCode != Keys.Return)
        return;
      for (int index = 0; index < this.entriesDataGridView.RowCount; ++index)
      {
        if (this.entriesDataGridView.Rows.GetRowState(index).HasFlag((Enum) DataGridViewElementStates.Selected))
        {
          if (this.currentDirectoryDisplayEntries[index] is IDirectory)
            this.StartNavigateContents((IDirectory) this.currentDirectoryDisplayEntries[index]);
          if (this.currentDirectoryDisplayEntries[index] is IFile)
          {
            this.fileNameValueBox.Value = ((IFile) this.currentDirectoryDisplayEntries[index]).Name;
            this.Close(DialogResult.OK);
          }
          e.Handled = true;
          break;
        }
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// A user change of type swaps the typed name's extension and refilters the list to that type.
    /// </summary>
    private void FileTypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.suppressEvent)
        return;
      this.UpdateFileName();
      this.UpdateDataGridView();
    }

    /// <summary>
    /// Goes up from the current folder; the button is enabled only when that folder has a parent.
    /// </summary>
    private void ParentButton_ButtonClick(object sender, EventArgs e)
    {
      this.StartNavigateParent((IEntry) this.currentDirectory);
    }

    /// <summary>
    /// Builds a new menu on each click with these items: refresh, a folder picker holding the root
    /// and each ancestor of the current path, recent files, a typed path and a cloud switch. It is
    /// shown just below the button.
    /// </summary>
    private void OptionButton_ButtonClick(object sender, EventArgs e)
    {
      ContextMenuStrip dropDown = new ContextMenuStrip();
      ToolStripMenuItem toolStripMenuItem1 = new ToolStripMenuItem();
      toolStripMenuItem1.Text = "フォルダを更新する";
      toolStripMenuItem1.Enabled = true;
      toolStripMenuItem1.Click += new EventHandler(this.MenuItemUpdateFolder_Click);
      ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem();
      toolStripMenuItem2.Text = "フォルダを選択する";
      toolStripMenuItem2.Enabled = true;
      ToolStripMenuItem toolStripMenuItem3 = new ToolStripMenuItem();
      toolStripMenuItem3.Name = "root";
      toolStripMenuItem3.Text = "ルート";
      toolStripMenuItem3.Click += new EventHandler(this.MenuItemRootFolder_Click);
      toolStripMenuItem2.DropDownItems.Add((ToolStripItem) toolStripMenuItem3);
      IDirectory currentDirectory = this.currentDirectory;
      if (currentDirectory != null)
      {
        string path = currentDirectory.Path;
        // Splits the path on backslashes from index 1. For example, "\A\B\C" yields "A" (tag "\A")
        // and "B" (tag "\A\B"). The last part "C", the current folder, gets no item because no
        // separator follows it.
        int segmentStart = 1;
        for (int separatorIndex = path.IndexOf('\\', 1); separatorIndex >= 0; separatorIndex = path.IndexOf('\\', segmentStart))
        {
          ToolStripMenuItem toolStripMenuItem4 = new ToolStripMenuItem();
          toolStripMenuItem4.Text = path.Substring(segmentStart, separatorIndex - segmentStart);
          toolStripMenuItem4.Tag = (object) path.Substring(0, separatorIndex);
          toolStripMenuItem4.Click += new EventHandler(this.MenuItemSelectFolder_Click);
          toolStripMenuItem2.DropDownItems.Add((ToolStripItem) toolStripMenuItem4);
          segmentStart = separatorIndex + 1;
        }
      }
      ToolStripMenuItem toolStripMenuItem5 = new ToolStripMenuItem();
      toolStripMenuItem5.Text = "最近使った図面";
      // The recent-files item stays disabled unless at least one stored path is added below it.
      toolStripMenuItem5.Enabled = false;
      int int32 = Application.Parameters.GetInt32(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".RecentCount", 0);
      for (int index = 0; index < int32; ++index)
      {
        string str = Application.Parameters.GetString(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".RecentFile." + index.ToString(), "");
        ToolStripMenuItem toolStripMenuItem4 = new ToolStripMenuItem();
        toolStripMenuItem4.Text = str;
        toolStripMenuItem4.Tag = (object) str;
        toolStripMenuItem4.Click += new EventHandler(this.MenuItemRecentDocument_Click);
        toolStripMenuItem5.DropDownItems.Add((ToolStripItem) toolStripMenuItem4);
        toolStripMenuItem5.Enabled = true;
      }
      ToolStripMenuItem toolStripMenuItem6 = new ToolStripMenuItem();
      toolStripMenuItem6.Text = "パスを入力する";
      toolStripMenuItem6.Enabled = true;
      toolStripMenuItem6.Click += new EventHandler(this.MenuItemInputPath_Click);
      ToolStripMenuItem toolStripMenuItem7 = new ToolStripMenuItem();
      toolStripMenuItem7.Text = "クラウドの選択";
      toolStripMenuItem7.Enabled = true;
      toolStripMenuItem7.Click += new EventHandler(this.MenuItemSelectCloud_Click);
      dropDown.Items.Add((ToolStripItem) toolStripMenuItem1);
      dropDown.Items.Add((ToolStripItem) toolStripMenuItem2);
      dropDown.Items.Add((ToolStripItem) toolStripMenuItem5);
      dropDown.Items.Add((ToolStripItem) toolStripMenuItem6);
      dropDown.Items.Add((ToolStripItem) toolStripMenuItem7);
      Application.ContextMenu.Show(dropDown, (Control) this.optionButton, 0, this.optionButton.Height);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Relists the current folder to pick up changes made elsewhere.
    /// </summary>
    private void MenuItemUpdateFolder_Click(object sender, EventArgs e)
    {
      this.StartNavigateContents(this.currentDirectory);
    }

    private void MenuItemRootFolder_Click(object sender, EventArgs e)
    {
      this.StartNavigateRoot();
    }

    /// <summary>
    /// The menu item's tag holds the ancestor path built in OptionButton_ButtonClick.
    /// </summary>
    private void MenuItemSelectFolder_Click(object sender, EventArgs e)
    {
      if (!(sender is ToolStripMenuItem toolStripMenuItem))
        return;
      this.StartNavigateDirectory((string) toolStripMenuItem.Tag);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// The item text is the stored recent path. Opening it lists that file's folder and closes with
    /// its name, subject to the closing checks.
    /// </summary>
    private void MenuItemRecentDocument_Click(object sender, EventArgs e)
    {
      if (!(sender is ToolStripMenuItem toolStripMenuItem))
        return;
      this.StartNavigateFile(toolStripMenuItem.Text);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Asks for a path and opens it; cancelling the input leaves everything unchanged.
    /// </summary>
    private void MenuItemInputPath_Click(object sender, EventArgs e)
    {
      StringCollection values = new StringCollection();
      string value = (string) null;
      if (NameInputDialog.Show("クラウドに保存", "パス", "", values, ref value) != DialogResult.OK)
      {
        GC.KeepAlive((object) this);
      }
      else
      {
        this.StartNavigatePath(value);
      }
    }

    /// <summary>
    /// Hides the dialog while another service is chosen and, if needed, logged into through OAuth2.
    /// Cancelling either step shows the dialog again unchanged. On success it swaps the service,
    /// updates the title, loads the new service's stored folder, then runs the load and show steps
    /// again to rebuild containers and navigate.
    /// </summary>
    private void MenuItemSelectCloud_Click(object sender, EventArgs e)
    {
      this.Hide();
      string serviceName = this.CloudStorageService.ServiceName;
      ICloudStorageService service = CloudStorageManager.GetService(CloudStorageSelectDialog.ShowDialog("クラウドに保存", true), Application.Parameters);
      if (service == null)
      {
        this.Show();
      }
      else
      {
        if (service is IOAuth2Client oauthClient && OAuth2Dialog.ShowDialogIfNeedLogin(oauthClient, false, true) != DialogResult.OK)
        {
          this.Show();
        }
        else
        {
          this.cloudStorageService = service;
          // Replaces the old service name in the window title with the new one.
          this.Text = this.Text.Replace(serviceName, this.CloudStorageService.ServiceName);
          // Set before OnLoad runs so the stored folder for the new service is used, not the
          // folder of the service just left.
          this.InitialDirectory = Application.Parameters.GetString(this.ParameterKeyPrefix + this.CloudStorageService.ServiceKey + ".Directory", "");
          this.OnLoad((EventArgs) null);
          this.Show();
          this.OnShown((EventArgs) null);
        }
      }
    }

    /// <summary>
    /// Disposing cancels pending tasks and frees owned resources before the base form is disposed.
    /// The finally block makes sure the base dispose runs even if that release throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.ReleaseResources();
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

    /// <summary>
    /// A display name for the type drop-down paired with the extension used for filtering and for
    /// completing typed names.
    /// </summary>
    public class FileType
    {
      private string name;
      private string extension;

      public FileType(string name, string extension)
      {
        this.name = name;
        this.extension = extension;
      }

      public string Name
      {
        get
        {
          return this.name;
        }
      }

      public string Extension
      {
        get
        {
          return this.extension;
        }
      }
    }

    /// <summary>
    /// Any change to this collection, whether set, insert, remove or clear, rebuilds the parent's
    /// type drop-down. That rebuild selects the first type again and refilters the list.
    /// </summary>
    public class FileTypeCollection : Collection<CloudSaveFileDialog.FileType>
    {
      private CloudSaveFileDialog parent;

      internal FileTypeCollection(CloudSaveFileDialog parent)
      {
        this.parent = parent;
      }

      /// <summary>
      /// Convenience for adding a name and extension pair; it goes through InsertItem, so the
      /// drop-down is refreshed too.
      /// </summary>
      public void Add(string name, string extension)
      {
        this.Add(new CloudSaveFileDialog.FileType(name, extension));
      }

      protected override void SetItem(int index, CloudSaveFileDialog.FileType item)
      {
        base.SetItem(index, item);
        // Runs after the base change so the drop-down is rebuilt from the updated contents.
        this.parent.UpdateFileTypeComboBox();
        GC.KeepAlive((object) this);
      }

      protected override void InsertItem(int index, CloudSaveFileDialog.FileType item)
      {
        base.InsertItem(index, item);
        this.parent.UpdateFileTypeComboBox();
        GC.KeepAlive((object) this);
      }

      protected override void RemoveItem(int index)
      {
        base.RemoveItem(index);
        this.parent.UpdateFileTypeComboBox();
        GC.KeepAlive((object) this);
      }

      protected override void ClearItems()
      {
        base.ClearItems();
        this.parent.UpdateFileTypeComboBox();
        GC.KeepAlive((object) this);
      }
    }
  }
}
