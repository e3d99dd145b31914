using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using System.Linq;
using Label = System.Windows.Forms.Label;
using ProgressBar = System.Windows.Forms.ProgressBar;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Drawing
{
	public partial class DataLinkMultipleProcessingDialog : Form
	{
		public event EventHandler RequestLoadExcel;

		public event EventHandler RequestSaveExcel;

		private enum StatusCodes : ushort
		{
			None = 0, Running = 0x4000, EndNormal = 0x4001, EndError = 0x4002,
			NotFound = 0x8000
		}

		private class DisplayItem : System.ComponentModel.INotifyPropertyChanged
		{
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
			private DataLinkBatchItem batchItem;
			private Command command;

			private DataLinkMultipleProcessingDialog.StatusCodes code;
			public DisplayItem(Command command)
			{
				batchItem = new DataLinkBatchItem();
				this.command = command;
			}
			public bool Enable
			{
				get { return batchItem.Enable; }
				set
				{
					DataLinkBatchItem item = batchItem;
					if(item.Enable != value)
					{
						if(!value || (((ushort)code) & 0x8000) == 0)
						{
							item.Enable = value;
							string propertyName = nameof(Enable);
							if(!string.IsNullOrEmpty(propertyName))
								this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
						}
					}
				}
			}
			public string TypeName
			{
				get { return batchItem.TypeName; }
				set
				{
					if(batchItem.TypeName != value)
						batchItem.TypeName = value;
				}
			}

			public string Process
			{
				get
				{
					string label = "";
					if(batchItem.LoadExcel)
						label = "Excelから読み込み";
					else
						label = "Excelに保存";
					return label;
				}
				set
				{
					if(Process != value)
					{
						if(value == "Excelに保存")
							batchItem.LoadExcel = false;
						else
							batchItem.LoadExcel = true;
					}
				}
			}
			public string Path
			{
				get
				{
					string filePath = null;
					DataLinkBatchItem item = batchItem;
					DataLinkBatchFilePath path = item.FilePath;
					if(path != null)
					{
						filePath = path.Path;
						bool relative = item.FilePath.Relative;
						DataLinkSetting.TryChangePath(command.Document, ref filePath, relative);
						GC.KeepAlive(this);
						return filePath;
					}
					else
						return "(保存・読み込みの連続処理)";
				}
				set
				{
					if(Path != value)
					{
						if(value == "(保存・読み込みの連続処理)")
							batchItem.FilePath = null;
						else
						{
							if(batchItem.FilePath == null)
								batchItem.FilePath = new DataLinkBatchFilePath();
							batchItem.FilePath.Path = DataLinkSetting.GetFullPath(command.Document, value);
							if(batchItem.FilePath.Path != value)
								batchItem.FilePath.Relative = true;
						}
					}
				}
			}
			public string PathType
			{
				get
				{
					DataLinkBatchFilePath path = batchItem.FilePath;
					if(path != null)
					{
						string label;
						if(path.Relative) label = "相対"; else label = "絶対";
						return label;
					}
					else
						return "(保存・読み込みの連続処理)";
				}
				set
				{
					if(PathType != value)
					{
						if(value != "(保存・読み込みの連続処理)")
						{
							if(batchItem.FilePath == null)
								batchItem.FilePath = new DataLinkBatchFilePath();

							if(value == "相対")
								batchItem.FilePath.Relative = true;
							else
								batchItem.FilePath.Relative = false;
						}
						else
							batchItem.FilePath = null;
					}
				}
			}
			public string Status
			{
				get { return GetStatusMessage(); }
			}
			public DataLinkBatchItem BatchItem
			{
				get { return batchItem; }
			}
			public bool PathDelegateMode
			{
				get
				{
					return batchItem.FilePath == null;
				}
			}
			public bool LoadExcel
			{
				get
				{
					return batchItem.LoadExcel;
				}
			}
			public string FullPath
			{
				get
				{
					DataLinkBatchFilePath path = batchItem.FilePath;
					if(path != null)
						return path.Path;
					else
						return "";
				}
			}
			public DataLinkMultipleProcessingDialog.StatusCodes StatusCode
			{
				get
				{
					return code;
				}
				set
				{
					if(code != value)
					{
						code = value;
						string propertyName = nameof(Status);
						if(!string.IsNullOrEmpty(propertyName))
							this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
					}
				}
			}
			public bool ErrorTypeStatusCode
			{
				get
				{
					return (((ushort)code) >> 15 & 1) != 0;
				}
			}
			public bool ExecuteTypeStatusCode
			{
				get
				{
					return (((ushort)code) >> 14 & 1) != 0;
				}
			}
			public void Copy(DataLinkMultipleProcessingDialog.DisplayItem source)
			{
				batchItem.Copy(source.batchItem);
				code = source.code;
			}
			public DataLinkMultipleProcessingDialog.DisplayItem Clone()
			{
				DataLinkMultipleProcessingDialog.DisplayItem clone = new DataLinkMultipleProcessingDialog.DisplayItem(command);
				clone.Copy(this);
				return clone;
			}
			private string GetStatusMessage()
			{
				switch(code)
				{
					case StatusCodes.NotFound:
						return "存在しないタイプ名です";
					case StatusCodes.None:
					default:
						return "";
					case StatusCodes.Running:
						return "実行中";
					case StatusCodes.EndNormal:
						return "正常終了";
					case StatusCodes.EndError:
						return "エラー終了";
				}
			}

			private void OnPropertyChanged(string propertyName)
			{
				if(!string.IsNullOrEmpty(propertyName))
					this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		private class DisplayItemList : System.ComponentModel.BindingList<DataLinkMultipleProcessingDialog.DisplayItem>
		{
			public DisplayItemList(DataLinkMultipleProcessingDialog.DisplayItemList itemList) : base(itemList) { }
			public DisplayItemList() { }
			public DataLinkMultipleProcessingDialog.DisplayItemList EnableItems
			{
				get
				{
					DataLinkMultipleProcessingDialog.DisplayItemList items = new DataLinkMultipleProcessingDialog.DisplayItemList();
					foreach(DataLinkMultipleProcessingDialog.DisplayItem item in this)
						if(item.Enable)
						{
							items.Add(item);
						}
					return items;
				}
			}
			public void ClearExecuteStatus()
			{
				foreach(DataLinkMultipleProcessingDialog.DisplayItem item in this)
				{
					if(item.ExecuteTypeStatusCode)
						item.StatusCode = StatusCodes.None;
				}
			}
			public void InsertRange(int index, System.Collections.Generic.IEnumerable<DataLinkMultipleProcessingDialog.DisplayItem> items)
			{
				foreach(DataLinkMultipleProcessingDialog.DisplayItem item in items)
				{
					this.InsertItem(index, item);
					index++;
				}
			}
		}
		private class ProgressManager
		{
			private Panel panel;
			private Label label;
			private ProgressBar progress;
			private int count;
			private int wholeCount;
			private string labelFormat;
			private List<FlatButton> buttons;
			public bool Cancel;

			public ProgressManager(Panel panel, Label label, ProgressBar progressBar)
			{
				this.panel = panel;
				this.label = label;
				this.progress = progressBar;
				this.labelFormat = label.Text;
				progressBar.Minimum = 0;
				progressBar.Maximum = 100;
				progressBar.Value = 0;
				panel.Visible = false;
				buttons = new List<FlatButton>();
			}

			public void Initialize()
			{
				Form form = panel.TopLevelControl as Form;
				if(form != null)
				{
					List<Control> controls = new List<Control>();
					int? top = null;
					int? bottom = null;
					foreach(Control control in form.Controls)
					{
						if(control.Bottom < panel.Top)
						{
							FlatButton flatButton = control as FlatButton;
							if(flatButton != null)
							{
								buttons.Add(flatButton);
								if(top.HasValue)
									top = System.Math.Min(top.Value, control.Top);
								else
									top = control.Top;
								if(bottom.HasValue)
									bottom = System.Math.Max(bottom.Value, control.Bottom);
								else
									bottom = control.Bottom;
							}
						}
						if(control.Top > panel.Bottom)
							controls.Add(control);
					}
					if(top.HasValue)
					{
						form.SuspendLayout();
						panel.Top = top.Value;
						foreach(Control control in controls)
						{
							control.Top -= panel.Height;
						}
						form.Height -= panel.Height;
						form.ResumeLayout(false);
					}
				}
				GC.KeepAlive(this);
			}
			public void Start(int wholeCount)
			{
				AdjustControlWidths(wholeCount);

				this.Cancel = false;
				progress.Value = 0;
				this.count = 0;
				this.wholeCount = wholeCount;
				UpdateLabel();

				foreach(Control control in buttons)
					control.Visible = false;
				panel.Visible = true;
				this.Refresh();
			}
			public void CountUp()
			{
				int count = this.count + 1;
				this.count = count;
				int wholeCount = this.wholeCount;
				if(wholeCount != 0)
				{
					int rate = (int)ValleLia.Math.Calc.Round((count * 100) / wholeCount, 0);
					if(rate < progress.Maximum)
					{
						progress.Value = rate + 1;
						progress.Value = rate;
					}
					else
					{
						int max = ++this.progress.Maximum;
						this.progress.Value = rate + 1;
						this.progress.Value = rate;
						this.progress.Maximum = max - 1;
					}
				}
				UpdateLabel();
				Boolean visible = panel.Visible;
				GC.KeepAlive(this);
				if(visible)
					this.Refresh();
			}

			public void End()
			{
				panel.Visible = false;

				foreach(Control control in buttons)
					control.Visible = true;
				GC.KeepAlive(this);
			}
			public bool InWorking()
			{
				Boolean visible = panel.Visible;
				GC.KeepAlive(this);
				return visible;
			}
			private void AdjustControlWidths(int wholeCount)
			{
				int count = this.count;
				int wholeCount2 = this.wholeCount;
				string labelText = label.Text;
				this.count = wholeCount;
				this.wholeCount = wholeCount;
				this.labelFormat = System.Text.RegularExpressions.Regex.Replace(labelFormat, @"\{(\d+),\d*\}", "{$1}");
				UpdateLabel();
				Size startSize = ValleLia.Forms.ControlPaint.MeasureTextItem(label.Text, label.Font);
				panel.SuspendLayout();
				{
					int width = label.Width;
					int addition = startSize.Width - width;
					label.Width = startSize.Width;
					progress.Width = progress.Width - addition;
					progress.Left = progress.Left + addition;
				}
				panel.ResumeLayout(true);
				{
					int digits = (int)System.Math.Log10(wholeCount) + 1;
					labelFormat = System.Text.RegularExpressions.Regex.Replace(labelFormat, @"\{(\d+)\}", "{$1," + digits + "}");
				}
				this.count = count;
				this.wholeCount = wholeCount2;
				label.Text = labelText;
				GC.KeepAlive(this);
			}
			private void UpdateLabel()
			{
				double rate;
				int wholeCount = this.wholeCount;
				if(wholeCount != 0)
				{
					rate = (double)count / wholeCount;
					rate = ValleLia.Math.Calc.Round(rate, 2);
					label.Text = string.Format(labelFormat, count, this.wholeCount, rate);
				}
				GC.KeepAlive(this);
			}
			private void Refresh()
			{
				label.Refresh();
				progress.Refresh();
				GC.KeepAlive(this);
			}
		}

		private SemiTransparentPanel transparentPanel;
		private Button buttonClose;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private FlatButton flatButtonAllSelect;
		private FlatButton flatButtonAllDeselect;
		private FlatButton flatButtonUp;
		private FlatButton flatButtonDown;
		private FlatButton flatButtonAdd;
		private FlatButton flatButtonEdit;
		private FlatButton flatButtonDelete;
		private FlatButton flatButtonIXport;
		private Label labelProcess;
		private ProgressBar progressBar;
		private Label label1;
		private Panel panelProgress;
		private FlatButton flatButtonRun;
		private BindingSource bindingSource;
		private ValleLia.Forms.Controls.ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem toolStripMenuItemLoad;
		private ToolStripMenuItem toolStripMenuItemSave;
		private System.ComponentModel.IContainer components;
		private DataGridViewCheckBoxColumn ColumnEnabled;
		private DataGridViewTextBoxColumn ColumnType;
		private DataGridViewTextBoxColumn ColumnProcessing;
		private DataGridViewTextBoxColumn ColumnPath;
		private DataGridViewTextBoxColumn ColumnPathType;
		private DataGridViewTextBoxColumn ColumnStatus;

		public Command Command;

		public ValleLia.Tools.DataLinkBatchArgs BatchArgs;

		private ValleLia.Tools.DataLinkSettings dataLinkSettings;

		private DataLinkMultipleProcessingDialog.DisplayItemList displayItems;

		private string[] processingList;

		private string[] pathTypeList;

		private DropDownFormListBox form;

		private DataGridViewCell dropDownCell;

		private DataGridViewCellMouseEventHandler pathEditHander;

		private DataLinkMultipleProcessingDialog.DisplayItem backupEditingDisplayItem;

		private Dictionary<DataGridViewCell, Rectangle> buttonBoundsDict;

		private DataLinkMultipleProcessingDialog.ProgressManager progressMgr;

		public ValleLia.Tools.DataLinkSettings DataLinkSettings
		{
			get { return dataLinkSettings; }
		}

		public DataLinkMultipleProcessingDialog() : base()
		{
			bool succeeded = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				this.FormBorderStyle = FormBorderStyle.Sizable;

				System.Drawing.Size minimumSize = this.Size;
				this.MinimumSize = minimumSize;
				System.Drawing.Size dlgSize = new System.Drawing.Size(DpiHelper.ToDevice(738), DpiHelper.ToDevice(300));
				this.Size = dlgSize;

				dataLinkSettings = new ValleLia.Tools.DataLinkSettings();
				displayItems = new DataLinkMultipleProcessingDialog.DisplayItemList();

				this.dataGridView.AutoGenerateColumns = false;
				bindingSource.DataSource = displayItems;

				processingList = new string[] { "Excelから読み込み", "Excelに保存" };
				pathTypeList = new string[] { "絶対", "相対", "(保存・読み込みの連続処理)" };
				pathEditHander = DataGridView_CellMouseUp_PathEdit;

				ResizeColumnWidth(this.dataGridView.Columns[0]);

				var progressMgr = new DataLinkMultipleProcessingDialog.ProgressManager(panelProgress, labelProcess, progressBar);
				this.progressMgr = progressMgr;
				progressMgr.Initialize();

				buttonBoundsDict = new Dictionary<DataGridViewCell, Rectangle>();

				flatButtonUp.EnabledChanged += FlatButtonUpDown_EnabledChanged;
				flatButtonDown.EnabledChanged += FlatButtonUpDown_EnabledChanged;
				this.dataGridView.Controls.Add(transparentPanel);
				this.dataGridView.Controls.SetChildIndex(transparentPanel, 0);
				transparentPanel.BorderStyle = BorderStyle.None;
				transparentPanel.Dock = DockStyle.Fill;
				GC.KeepAlive(this);
				succeeded = true;
			}
			finally { if(!succeeded) { base.Dispose(true); } }
		}

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern int EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

		private void DtorImpl()
		{
			System.ComponentModel.IContainer components = this.components;
			if(components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkMultipleProcessingDialog));
			buttonClose = new System.Windows.Forms.Button();
			dataGridView = new ValleLia.Forms.Controls.DataGridView();
			ColumnEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			ColumnType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColumnProcessing = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColumnPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColumnPathType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColumnStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			bindingSource = new System.Windows.Forms.BindingSource(this.components);
			flatButtonDown = new ValleLia.Forms.Controls.FlatButton();
			flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
			flatButtonAllSelect = new ValleLia.Forms.Controls.FlatButton();
			flatButtonAllDeselect = new ValleLia.Forms.Controls.FlatButton();
			flatButtonAdd = new ValleLia.Forms.Controls.FlatButton();
			flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
			flatButtonDelete = new ValleLia.Forms.Controls.FlatButton();
			flatButtonIXport = new ValleLia.Forms.Controls.FlatButton();
			labelProcess = new System.Windows.Forms.Label();
			progressBar = new System.Windows.Forms.ProgressBar();
			label1 = new System.Windows.Forms.Label();
			panelProgress = new System.Windows.Forms.Panel();
			flatButtonRun = new ValleLia.Forms.Controls.FlatButton();
			contextMenuStrip = new ValleLia.Forms.Controls.ContextMenuStrip();
			toolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
			transparentPanel = new ValleLia.Forms.Controls.SemiTransparentPanel();
			((System.ComponentModel.ISupportInitialize)(dataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(bindingSource)).BeginInit();
			panelProgress.SuspendLayout();
			contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			resources.ApplyResources(buttonClose, "buttonClose");
			buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonClose.Name = "buttonClose";
			buttonClose.UseVisualStyleBackColor = true;
			buttonClose.EnabledChanged += ButtonClose_EnabledChanged;
			// 
			// dataGridView
			// 
			dataGridView.AllowDrop = true;
			dataGridView.AllowUserToAddRows = false;
			dataGridView.AllowUserToDeleteRows = false;
			dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(dataGridView, "dataGridView");
			dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnEnabled,
            this.ColumnType,
            this.ColumnProcessing,
            this.ColumnPath,
            this.ColumnPathType,
            this.ColumnStatus});
			dataGridView.DataSource = this.bindingSource;
			dataGridView.DisplayDisabled = false;
			dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			dataGridView.Name = "dataGridView";
			dataGridView.NotSelectColumns = new int[] {0};
			dataGridView.RowHeadersVisible = false;
			dataGridView.RowsDownButton = flatButtonDown;
			dataGridView.RowsUpButton = flatButtonUp;
			dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			dataGridView.CellBeforeSelect += DataGridView_CellBeforeSelect;
			dataGridView.RowsMoveInsert += DataGridView_RowsMoveInsert;
			dataGridView.NotSelectColumnCellClick += DataGridView_NotSelectColumnCellClick;
			dataGridView.RowsMove += DataGridView_RowsMove;
			dataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
			dataGridView.CellDoubleClick += DataGridView_CellDoubleClick;
			dataGridView.CellEndEdit += DataGridView_CellEndEdit;
			dataGridView.CellMouseLeave += DataGridView_CellMouseLeave;
			dataGridView.CellMouseMove += DataGridView_CellMouseMove;
			dataGridView.CellMouseUp += DataGridView_CellMouseUp;
			dataGridView.CellPainting += DataGridView_CellPainting;
			dataGridView.CellParsing += DataGridView_CellParsing;
			dataGridView.CellValueChanged += DataGridView_CellValueChanged;
			dataGridView.ColumnDividerDoubleClick += DataGridView_ColumnDividerDoubleClick;
			dataGridView.CurrentCellChanged += DataGridView_CurrentCellChanged;
			dataGridView.EditingControlShowing += DataGridView_EditingControlShowing;
			dataGridView.RowsAdded += DataGridView_RowsAdded;
			dataGridView.RowsRemoved += DataGridView_RowsRemoved;
			dataGridView.SelectionChanged += DataGridView_SelectionChanged;
			dataGridView.Click += DataGridView_Click;
			// 
			// ColumnEnabled
			// 
			this.ColumnEnabled.DataPropertyName = "Enable";
			this.ColumnEnabled.FalseValue = "";
			this.ColumnEnabled.FillWeight = 22F;
			resources.ApplyResources(this.ColumnEnabled, "ColumnEnabled");
			this.ColumnEnabled.Name = "ColumnEnabled";
			this.ColumnEnabled.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColumnEnabled.TrueValue = "";
			// 
			// ColumnType
			// 
			this.ColumnType.DataPropertyName = "TypeName";
			resources.ApplyResources(this.ColumnType, "ColumnType");
			this.ColumnType.Name = "ColumnType";
			this.ColumnType.ReadOnly = true;
			this.ColumnType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.ColumnType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnProcessing
			// 
			this.ColumnProcessing.DataPropertyName = "Process";
			resources.ApplyResources(this.ColumnProcessing, "ColumnProcessing");
			this.ColumnProcessing.Name = "ColumnProcessing";
			this.ColumnProcessing.ReadOnly = true;
			this.ColumnProcessing.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.ColumnProcessing.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnPath
			// 
			this.ColumnPath.DataPropertyName = "Path";
			resources.ApplyResources(this.ColumnPath, "ColumnPath");
			this.ColumnPath.Name = "ColumnPath";
			this.ColumnPath.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnPathType
			// 
			this.ColumnPathType.DataPropertyName = "PathType";
			resources.ApplyResources(this.ColumnPathType, "ColumnPathType");
			this.ColumnPathType.Name = "ColumnPathType";
			this.ColumnPathType.ReadOnly = true;
			this.ColumnPathType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.ColumnPathType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnStatus
			// 
			this.ColumnStatus.DataPropertyName = "Status";
			resources.ApplyResources(this.ColumnStatus, "ColumnStatus");
			this.ColumnStatus.Name = "ColumnStatus";
			this.ColumnStatus.ReadOnly = true;
			this.ColumnStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// flatButtonDown
			// 
			resources.ApplyResources(flatButtonDown, "flatButtonDown");
			flatButtonDown.ButtonImageKey = "ArrowDown";
			flatButtonDown.FlatStyle = false;
			flatButtonDown.Name = "flatButtonDown";
			flatButtonDown.ShowImage = true;
			flatButtonDown.ShowText = false;
			flatButtonDown.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			// 
			// flatButtonUp
			// 
			resources.ApplyResources(flatButtonUp, "flatButtonUp");
			flatButtonUp.ButtonImageKey = "ArrowUp";
			flatButtonUp.FlatStyle = false;
			flatButtonUp.Name = "flatButtonUp";
			flatButtonUp.ShowImage = true;
			flatButtonUp.ShowText = false;
			flatButtonUp.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			// 
			// flatButtonAllSelect
			// 
			resources.ApplyResources(flatButtonAllSelect, "flatButtonAllSelect");
			flatButtonAllSelect.FlatStyle = false;
			flatButtonAllSelect.Name = "flatButtonAllSelect";
			flatButtonAllSelect.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonAllSelect.ButtonClick += FlatButtonAllSelect_ButtonClick;
			// 
			// flatButtonAllDeselect
			// 
			resources.ApplyResources(flatButtonAllDeselect, "flatButtonAllDeselect");
			flatButtonAllDeselect.FlatStyle = false;
			flatButtonAllDeselect.Name = "flatButtonAllDeselect";
			flatButtonAllDeselect.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonAllDeselect.ButtonClick += FlatButtonAllDeselect_ButtonClick;
			// 
			// flatButtonAdd
			// 
			resources.ApplyResources(flatButtonAdd, "flatButtonAdd");
			flatButtonAdd.FlatStyle = false;
			flatButtonAdd.Name = "flatButtonAdd";
			flatButtonAdd.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonAdd.ButtonClick += FlatButtonAdd_ButtonClick;
			// 
			// flatButtonEdit
			// 
			resources.ApplyResources(flatButtonEdit, "flatButtonEdit");
			flatButtonEdit.FlatStyle = false;
			flatButtonEdit.Name = "flatButtonEdit";
			flatButtonEdit.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonEdit.ButtonClick += FlatButtonEdit_ButtonClick;
			// 
			// flatButtonDelete
			// 
			resources.ApplyResources(flatButtonDelete, "flatButtonDelete");
			flatButtonDelete.FlatStyle = false;
			flatButtonDelete.Name = "flatButtonDelete";
			flatButtonDelete.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonDelete.ButtonClick += FlatButtonDelete_ButtonClick;
			// 
			// flatButtonIXport
			// 
			resources.ApplyResources(flatButtonIXport, "flatButtonIXport");
			flatButtonIXport.DropDownButton = true;
			flatButtonIXport.FlatStyle = false;
			flatButtonIXport.Name = "flatButtonIXport";
			flatButtonIXport.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonIXport.ButtonClick += FlatButtonIXport_ButtonClick;
			// 
			// labelProcess
			// 
			resources.ApplyResources(labelProcess, "labelProcess");
			labelProcess.Name = "labelProcess";
			// 
			// progressBar
			// 
			resources.ApplyResources(progressBar, "progressBar");
			progressBar.Name = "progressBar";
			progressBar.Step = 1;
			progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// panelProgress
			// 
			resources.ApplyResources(panelProgress, "panelProgress");
			panelProgress.Controls.Add(labelProcess);
			panelProgress.Controls.Add(label1);
			panelProgress.Controls.Add(progressBar);
			panelProgress.Name = "panelProgress";
			// 
			// flatButtonRun
			// 
			resources.ApplyResources(flatButtonRun, "flatButtonRun");
			flatButtonRun.FlatStyle = false;
			flatButtonRun.Name = "flatButtonRun";
			flatButtonRun.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			flatButtonRun.ButtonClick += FlatButtonRun_ButtonClick;
			// 
			// contextMenuStrip
			// 
			contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripMenuItemLoad,
            toolStripMenuItemSave});
			contextMenuStrip.Name = "contextMenuStrip";
			resources.ApplyResources(contextMenuStrip, "contextMenuStrip");
			contextMenuStrip.Opened += ContextMenuStrip_Opened;
			// 
			// toolStripMenuItemLoad
			// 
			toolStripMenuItemLoad.Name = "toolStripMenuItemLoad";
			resources.ApplyResources(toolStripMenuItemLoad, "toolStripMenuItemLoad");
			toolStripMenuItemLoad.Click += ToolStripMenuItemLoad_Click;
			// 
			// toolStripMenuItemSave
			// 
			toolStripMenuItemSave.Name = "toolStripMenuItemSave";
			resources.ApplyResources(toolStripMenuItemSave, "toolStripMenuItemSave");
			toolStripMenuItemSave.Click += ToolStripMenuItemSave_Click;
			// 
			// transparentPanel
			// 
			transparentPanel.Alpha = 0F;
			transparentPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(transparentPanel, "transparentPanel");
			transparentPanel.Name = "transparentPanel";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = buttonClose;
			this.Controls.Add(transparentPanel);
			this.Controls.Add(flatButtonRun);
			this.Controls.Add(panelProgress);
			this.Controls.Add(flatButtonIXport);
			this.Controls.Add(flatButtonDelete);
			this.Controls.Add(flatButtonEdit);
			this.Controls.Add(flatButtonAdd);
			this.Controls.Add(flatButtonDown);
			this.Controls.Add(flatButtonUp);
			this.Controls.Add(flatButtonAllDeselect);
			this.Controls.Add(flatButtonAllSelect);
			this.Controls.Add(dataGridView);
			this.Controls.Add(buttonClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataLinkMultipleProcessingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			((System.ComponentModel.ISupportInitialize)(dataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(bindingSource)).EndInit();
			panelProgress.ResumeLayout(false);
			contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AcquireParameters();
			LoadFromDatabaseSettings();
			UpdateButtonsEnabled();
		}

		protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if(!buttonClose.Enabled)
			{
				e.Cancel = true;
				GC.KeepAlive(this);
			}
			else
			{
				this.dataGridView.EndEdit();
				GC.KeepAlive(this);
			}
		}

		protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			SaveToDatabaseSettings();
			UpdateParameters();
		}

		protected override bool ProcessKeyPreview(ref System.Windows.Forms.Message m)
		{
			if(m.Msg == 0x0100)	//WM_KEYDOWN
			{
				if(m.WParam.ToInt32() == (int)System.Windows.Forms.Keys.Escape)
				{
					if(progressMgr.InWorking())
						progressMgr.Cancel = true;
				}
			}
			else if(m.Msg == 0x0101)	//WM_KEYUP
			{
				if(m.WParam.ToInt32() == (int)System.Windows.Forms.Keys.Delete)
				{
					System.Windows.Forms.DataGridView dataGridView = this.dataGridView;
					if(!(dataGridView.EditingControl is System.Windows.Forms.DataGridViewTextBoxEditingControl))
					{
						if(this.flatButtonDelete.Enabled)
							FlatButtonDelete_ButtonClick(this, System.EventArgs.Empty);
					}
				}
			}
			return base.ProcessKeyPreview(ref m);
		}

		private void LoadFromDatabaseSettings()
		{
			var loadedSetting = new DataLinkBatchSetting();
			string currentDocumentPath = DataLinkSetting.GetDocumentPath(this.Command.Document);
			string readPrefix = "Cmd.Drawing.DataLink.MultipleProcessing.Setting.";
			loadedSetting.Load(this.Command.Settings, currentDocumentPath, readPrefix);

			RebindSetting(loadedSetting);
		}
		private void SaveToDatabaseSettings()
		{
			var currentSetting = GetBindingSetting();
			string currentDocumentPath = DataLinkSetting.GetDocumentPath(this.Command.Document);

			var loadedSetting = new DataLinkBatchSetting();
			string loadPrefix = "Cmd.Drawing.DataLink.MultipleProcessing.Setting.";
			loadedSetting.Load(this.Command.Settings, currentDocumentPath, loadPrefix);

			if(!loadedSetting.IsEquals(currentSetting))
			{
				string deletePrefix = "Cmd.Drawing.DataLink.MultipleProcessing.Setting.";
				this.Command.Settings.RemoveStartsWith(deletePrefix);

				string savePrefix = "Cmd.Drawing.DataLink.MultipleProcessing.Setting.";
				currentSetting.Save(this.Command.Settings, currentDocumentPath, savePrefix);
				this.Command.Database.SetDirty();
			}
			GC.KeepAlive(this);
		}

		private void RebindSetting(DataLinkBatchSetting setting)
		{
			this.bindingSource.RaiseListChangedEvents = false;
			this.bindingSource.SuspendBinding();

			displayItems.Clear();

			foreach(DataLinkBatchItem item in setting.Items)
			{
				DataLinkMultipleProcessingDialog.DisplayItem displayItem = new DataLinkMultipleProcessingDialog.DisplayItem(this.Command);
				displayItem.BatchItem.Copy(item);

				this.VerifyDisplayItem(displayItem);

				displayItems.Add(displayItem);
			}

			this.bindingSource.RaiseListChangedEvents = true;
			this.bindingSource.ResumeBinding();
			this.bindingSource.ResetBindings(false);
			GC.KeepAlive(this);
		}
		private DataLinkBatchSetting GetBindingSetting()
		{
			DataLinkBatchSetting setting = new DataLinkBatchSetting();
			foreach(DataLinkMultipleProcessingDialog.DisplayItem displayItem in displayItems)
			{
				setting.Items.Add(displayItem.BatchItem);
			}
			GC.KeepAlive(this);
			return setting;
		}

		private void UpdateButtonsEnabled()
		{
			if(this.BatchArgs == null)
			{
				int count = this.dataGridView.SelectedRows.Count;

				flatButtonRun.Enabled = displayItems.EnableItems.Count > 0 ? true : false;
				flatButtonAllSelect.Enabled = displayItems.Count != count ? true : false;
				flatButtonAllDeselect.Enabled = count == 0 ? false : true;
				flatButtonAdd.Enabled = true;
				flatButtonEdit.Enabled = count == 1 ? true : false;
				flatButtonDelete.Enabled = count < 1 ? false : true;
				buttonClose.Enabled = true;
				flatButtonIXport.Enabled = true;
			}
			else
			{
				flatButtonRun.Enabled = false;
				flatButtonAllSelect.Enabled = false;
				flatButtonAllDeselect.Enabled = false;
				flatButtonAdd.Enabled = false;
				flatButtonEdit.Enabled = false;
				flatButtonDelete.Enabled = false;
				buttonClose.Enabled = false;
				flatButtonIXport.Enabled = false;
			}
			GC.KeepAlive(this);
		}
		private List<int> GetSelectedRowIndexList()
		{
			List<int> indexes = new List<int>();
			foreach(DataGridViewRow row in this.dataGridView.SelectedRows)
			{
				indexes.Add(row.Index);
			}
			GC.KeepAlive(this);
			return indexes;
		}
		private void ResizeColumnWidth(DataGridViewColumn column)
		{
			DataGridViewColumnHeaderCell headerCell = column.HeaderCell;

			Rectangle headerMargin = headerCell.ContentBounds;
			var width = headerCell.PreferredSize.Width + headerMargin.Left;

			dataGridView.AutoResizeColumn(column.Index, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);

			if(IsDrawDropDownTypeColumn(column.Index) || IsDrawFileBrowseButtonColumn(column.Index))
			{
				List<int> selected = GetSelectedRowIndexList();
				if(selected.Count > 0)
				{
					Rectangle buttonBounds = GetCellButtonBounds(column.Index, selected[0]);
					column.Width += buttonBounds.Width;
				}
			}
			column.Width = System.Math.Max(column.Width, width);
			GC.KeepAlive(this);
		}
		private bool InColumnRange(int index)
		{
			bool inRange = (index >= 0) && (index < dataGridView.Columns.Count);
			GC.KeepAlive(this);
			return inRange;
		}
		private bool InRowRange(int index)
		{
			bool inRange = (index >= 0) && (index < dataGridView.Rows.Count);
			GC.KeepAlive(this);
			return inRange;
		}
		private bool IsFocusRow(int index)
		{
			if(InRowRange(index))
			{
				if((dataGridView.CurrentCell != null) && (dataGridView.CurrentCell.RowIndex == index))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		private Rectangle GetCellButtonBounds(Rectangle cellBounds)
		{
			Rectangle rect;
			Size size = new Size();
			size.Width = cellBounds.Height;
			size.Height = size.Width;

			Point point = new Point();
			int x = (cellBounds.X - size.Width);
			point.X = cellBounds.Width + x;
			point.Y = cellBounds.Y;

			rect = new Rectangle(point, size);
			GC.KeepAlive(this);
			return rect;
		}
		/// <summary>
		/// The button bounds of a cell, from the cell's displayed rectangle.
		/// </summary>
		private Rectangle GetCellButtonBounds(int columnIndex, int rowIndex)
		{
			Rectangle cellBounds = dataGridView.GetCellDisplayRectangle(columnIndex, rowIndex, false);
			return GetCellButtonBounds(cellBounds);
		}
		/// <summary>
		/// True when the mouse is over the button of a cell that draws one: a drop-down or file
		/// browse cell of the focused row (the cell painting draws buttons only there).
		/// </summary>
		private bool IsMouseOnCellButton(int columnIndex, int rowIndex)
		{
			if(!InColumnRange(columnIndex) || !InRowRange(rowIndex) || !IsFocusRow(rowIndex))
			{
				return false;
			}
			if(!IsDrawDropDownTypeCell(columnIndex, rowIndex) && !IsDrawFileBrowseButtonColumn(columnIndex))
			{
				return false;
			}
			bool on = ContainsMousePosition(GetCellButtonBounds(columnIndex, rowIndex));
			GC.KeepAlive(this);
			return on;
		}
		private ValleLia.Forms.ButtonState GetCellButtonState(Rectangle buttonBounds)
		{
			if(ContainsMousePosition(buttonBounds))
			{
				if(Control.MouseButtons == MouseButtons.Left)
				{
					GC.KeepAlive(this);
					return ValleLia.Forms.ButtonState.Pushed;
				}
				return ValleLia.Forms.ButtonState.Normal;
			}
			return ValleLia.Forms.ButtonState.Flat;
		}
		private bool ContainsMousePosition(Rectangle bounds)
		{
			Point mp = Control.MousePosition;
			Point cp = dataGridView.PointToClient(mp);
			if(bounds.Contains(cp))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		private bool IsMouseOnCellButton()
		{
			Point mp = Control.MousePosition;
			Point cp = dataGridView.PointToClient(mp);
			System.Windows.Forms.DataGridView.HitTestInfo info = dataGridView.HitTest(cp.X, cp.Y);

			if(info.Type == DataGridViewHitTestType.Cell)
			{
				if(IsMouseOnCellButton(info.ColumnIndex, info.RowIndex))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		private bool IsDrawDropDownTypeCell(int columnIndex, int rowIndex)
		{
			switch(columnIndex)
			{
				case 1:
				case 2:
					return true;
				case 4:
					if(!displayItems[rowIndex].PathDelegateMode)
						return true;
					break;
			}
			GC.KeepAlive(this);
			return false;
		}
		private bool IsDrawDropDownTypeColumn(int columnIndex)
		{
			foreach(int rowIndex in this.GetSelectedRowIndexList())
			{
				if(IsDrawDropDownTypeCell(columnIndex, rowIndex))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		private bool IsEnabledColumn(int columnIndex)
		{
			return columnIndex == 0;
		}
		private bool IsDrawFileBrowseButtonColumn(int columnIndex)
		{
			return columnIndex == 3;
		}
		private void EnableSystemCloseMenu(bool enable)
		{
			if(this.IsHandleCreated)
			{
				IntPtr hMenu = GetSystemMenu(this.Handle, false);
				if(enable)
					EnableMenuItem(hMenu, /*SC_CLOSE*/0xF060, 0);
				else
					EnableMenuItem(hMenu, /*SC_CLOSE*/0xF060, /*MF_GRAYED*/1);
			}
			GC.KeepAlive(this);
		}

		private void DrawDropDownTypeCell(DataGridViewCellPaintingEventArgs e)
		{
			var cellBounds = e.CellBounds;
			var cellSelected = e.State.HasFlag(DataGridViewElementStates.Selected);
			e.PaintBackground(cellBounds, cellSelected);
			if(cellSelected && IsFocusRow(e.RowIndex))
			{
				int width = DpiHelper.ToDevice(2);
				Rectangle buttonBounds = GetCellButtonBounds(e.CellBounds);
				buttonBounds.Inflate(-width, -width);
				ValleLia.Forms.ControlPaint.DrawDropDownCellButton(e.Graphics, buttonBounds, GetCellButtonState(buttonBounds));
				this.buttonBoundsDict[this.dataGridView[e.ColumnIndex, e.RowIndex]] = buttonBounds;
				cellBounds.Width -= (width + buttonBounds.Width);
			}
			else
			{
				this.buttonBoundsDict.Remove(this.dataGridView[e.ColumnIndex, e.RowIndex]);
			}

			Color color = new Color();
			if(cellSelected)
				color = e.CellStyle.SelectionForeColor;
			else
				color = e.CellStyle.ForeColor;
			string text;
			if(e.Value != null)
				text = e.Value.ToString();
			else
				text = "";
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellBounds, color);
			GC.KeepAlive(this);
		}
		private void ShowDropDown(DataGridViewCellMouseEventArgs e)
		{
			DropDownFormListBox form = null;

			switch(e.ColumnIndex)
			{
				case 1: form = CreateTypeDropDown(e.RowIndex); break;
				case 2: form = CreateProcessingDropDown(e.RowIndex); break;
				case 4: form = CreatePathTypeDropDown(e.RowIndex); break;
			}
			if(form != null)
			{
				form.FormClosed += DropDownFormListBox_OnFormClosed;

				Rectangle cellBounds = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
				var screenBounds = this.dataGridView.RectangleToScreen(cellBounds);

				form.CalcBounds(screenBounds);
				form.Show(this.dataGridView);

				this.form = form;
				var dataGridView = this.dataGridView;
				this.dropDownCell = dataGridView[e.ColumnIndex, e.RowIndex];

				foreach(DataGridViewRow row in this.dataGridView.SelectedRows)
				{
					this.dataGridView.InvalidateCell(e.ColumnIndex, row.Index);
				}
			}
			GC.KeepAlive(this);
		}
		private DropDownFormListBox CreateTypeDropDown(int rowIndex)
		{
			DropDownFormListBox dropDown = new DropDownFormListBox();
			var items = this.dataLinkSettings.Setting.Keys.ToArray();
			dropDown.SetDropDownItems(items);

			int selectedIndex = Array.IndexOf(items, displayItems[rowIndex].TypeName);
			dropDown.SelectedIndex = System.Math.Max(0, selectedIndex);

			dropDown.Selected += TypeDropDown_Selected;
			GC.KeepAlive(this);
			return dropDown;
		}
		private DropDownFormListBox CreateProcessingDropDown(int rowIndex)
		{
			DropDownFormListBox dropDown = new DropDownFormListBox();
			dropDown.SetDropDownItems(processingList);

			int selectedIndex = Array.IndexOf(processingList, displayItems[rowIndex].Process);
			dropDown.SelectedIndex = System.Math.Max(0, selectedIndex);

			dropDown.Selected += ProcessingDropDown_Selected;
			GC.KeepAlive(this);
			return dropDown;
		}
		private DropDownFormListBox CreatePathTypeDropDown(int rowIndex)
		{
			DropDownFormListBox dropDown = new DropDownFormListBox();
			dropDown.SetDropDownItems(pathTypeList);

			int selectedIndex = Array.IndexOf(pathTypeList, displayItems[rowIndex].PathType);
			dropDown.SelectedIndex = System.Math.Max(0, selectedIndex);

			dropDown.Selected += PathTypeDropDown_Selected;
			GC.KeepAlive(this);
			return dropDown;
		}
		private void DrawPathCell(DataGridViewCellPaintingEventArgs e)
		{
			var cellBounds = e.CellBounds;
			var cellSelected = e.State.HasFlag(DataGridViewElementStates.Selected);
			e.PaintBackground(cellBounds, cellSelected);
			if(cellSelected && IsFocusRow(e.RowIndex))
			{
				int width = DpiHelper.ToDevice(2);
				Rectangle buttonBounds = GetCellButtonBounds(e.CellBounds);
				buttonBounds.Inflate(-width, -width);
				string text = "...";
				ValleLia.Forms.ControlPaint.DrawCellButton(e.Graphics, buttonBounds, text, GetCellButtonState(buttonBounds));
				this.buttonBoundsDict[this.dataGridView[e.ColumnIndex, e.RowIndex]] = buttonBounds;
				cellBounds.Width -= (width + buttonBounds.Width);
			}
			else
			{
				this.buttonBoundsDict.Remove(this.dataGridView[e.ColumnIndex, e.RowIndex]);
			}

			Color color = new Color();
			if(cellSelected)
				color = e.CellStyle.SelectionForeColor;
			else
				color = e.CellStyle.ForeColor;
			string cellText;
			if(e.Value != null)
				cellText = e.Value.ToString();
			else
				cellText = "";
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, cellText, e.CellStyle.Font, cellBounds, color);
			GC.KeepAlive(this);
		}
		private void ShowFileOpenDialog(DataGridViewCellMouseEventArgs e)
		{
			FileDialog initDialog;

			if(displayItems[e.RowIndex].LoadExcel)
				initDialog = DataLinkMultipleProcessingItemDialog.CreateOpenFileDialog(this.displayItems[e.RowIndex].FullPath, "Cmd.Drawing.DataLink.DataLinkMultipleProcessingDialog.");
			else
				initDialog = DataLinkMultipleProcessingItemDialog.CreateSaveFileDialog(this.displayItems[e.RowIndex].FullPath, "Cmd.Drawing.DataLink.DataLinkMultipleProcessingDialog.");

			if(ModalDialog.Show(initDialog, this) == DialogResult.OK)
			{
				Parameters.set_String("Cmd.Drawing.DataLink.DataLinkMultipleProcessingDialog.Folder", System.IO.Path.GetDirectoryName(initDialog.FileName));

				var displayItems = this.displayItems;
				string message = DataLinkMultipleProcessingItemDialog.VerifyFilePath(initDialog.FileName, displayItems[e.RowIndex].LoadExcel);

				if(!string.IsNullOrEmpty(message))
				{
					ValleLia.Application.MessageBox.ShowError(message, this.Text);
					GC.KeepAlive(this);
					return;
				}
				else
				{
					foreach(int rowIndex in this.GetSelectedRowIndexList())
					{
						this.displayItems[rowIndex].Path = initDialog.FileName;
						this.dataGridView.InvalidateRow(rowIndex);
					}
					this.dataGridView.Update();
				}
			}
			GC.KeepAlive(this);
		}
		private string GetDataLinkDataLinkBatchSettingsFilename(bool load)
		{
			FileDialog dialog;
			string previous = ValleLia.Application.Parameters.GetDirectory("DataLinkMultipleProcessingDialog.SaveFolder");
			if(load)
			{
				dialog = new System.Windows.Forms.OpenFileDialog()
				{
					Title = "データリンク一括保存・読み込み設定ファイルの読み込み",
					Multiselect = false,
				};
			}
			else
			{
				var diag = new System.Windows.Forms.SaveFileDialog()
				{
					Title = "データリンク一括保存・読み込み設定ファイルの保存",
					DefaultExt = "SyrarioDataLinkBatchSettings",
				};
				diag.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(previous, "データリンク一括保存・読み込み設定" + System.DateTime.Today.ToString("yyyyMMdd"), diag.DefaultExt);
				dialog = diag;
			}
			dialog.InitialDirectory = previous;
			dialog.Filter = "データリンク一括保存・読み込み設定ファイル" + " (*.SyrarioDataLinkBatchSettings)|*.SyrarioDataLinkBatchSettings";

			dialog.RestoreDirectory = true;
			if(ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
			{
				string folder = System.IO.Path.GetDirectoryName(dialog.FileName);
				Parameters.set_String("DataLinkMultipleProcessingDialog.SaveFolder", folder);
				string fileName = dialog.FileName;
				GC.KeepAlive(this);
				return fileName;
			}
			GC.KeepAlive(this);
			return "";
		}
		private void VerifyDisplayItem(DataLinkMultipleProcessingDialog.DisplayItem displayItem)
		{
			string typeName = displayItem.BatchItem.TypeName;
			if(this.DataLinkSettings.Contains(typeName))
			{
				displayItem.StatusCode = StatusCodes.None;
			}
			else
			{
				displayItem.Enable = false;
				displayItem.StatusCode = StatusCodes.NotFound;
			}
			GC.KeepAlive(this);
		}

		private void AcquireParameters()
		{
			string prefix = "Cmd.Drawing.ExternalPropertyDialog.";
			foreach(DataGridViewColumn column in this.dataGridView.Columns)
			{
				column.Width = Parameters.GetDots(prefix + "ColWidth." + column.Name, column.Width, false);
			}
			GC.KeepAlive(this);
		}
		private void UpdateParameters()
		{
			string prefix = "Cmd.Drawing.ExternalPropertyDialog.";
			foreach(DataGridViewColumn column in this.dataGridView.Columns)
			{
				Parameters.SetDots(prefix + "ColWidth." + column.Name, column.Width);
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_RowsAdded(object sender, System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
		{
			UpdateButtonsEnabled();
		}
		private void DataGridView_RowsRemoved(object sender, System.Windows.Forms.DataGridViewRowsRemovedEventArgs e)
		{
			UpdateButtonsEnabled();
		}
		private void DataGridView_RowsMove(object sender, ValleLia.Forms.Controls.DataGridViewRowsMoveEventArgs e)
		{
			int minIndex = e.RowIndexes.Min();
			int maxIndex = e.RowIndexes.Max();

			if(new HashSet<int>(Enumerable.Range(0, this.displayItems.Count)).SetEquals(e.RowIndexes))
			{
				e.RowsMove = false;
				GC.KeepAlive(this);
				return;
			}
			if(e.TargetRowIndex <= minIndex)
			{
				if(e.TargetPoint == Point.Empty)
				{
					if(minIndex <= 0)
						e.RowsMove = false;
				}
				else if(e.TargetRowIndex < 0)
					e.RowsMove = false;
			}
			else if(e.TargetRowIndex > maxIndex)
			{
				if(e.TargetPoint == Point.Empty)
				{
					if(maxIndex >= this.displayItems.Count - 1)
						e.RowsMove = false;
				}
				else
				{
					int rowsCount = this.displayItems.Count;
					if(e.TargetRowIndex > rowsCount)
						e.RowsMove = false;
				}
			}
			else
			{
				e.RowsMove = false;
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_RowsMoveInsert(object sender, ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventArgs e)
		{
			e.Manually = true;

			List<int> indexes;
			indexes = new List<int>(e.RowIndexes);
			indexes.Sort();

			int currentCell_ColumnIndex = -1;
			int currentCell_RowIndex = -1;
			var dataGridView = this.dataGridView;

			DisplayItemList displayItemList = new DisplayItemList(this.displayItems);
			List<DataLinkMultipleProcessingDialog.DisplayItem> moveItems;
			moveItems = new List<DataLinkMultipleProcessingDialog.DisplayItem>();

			for(int index = 0; index < indexes.Count; index++)
			{
				int rowIndex = indexes[index];
				moveItems.Add(displayItemList[rowIndex]);

				if((dataGridView.CurrentCell != null) && (dataGridView.CurrentCell.RowIndex == rowIndex))
				{
					currentCell_ColumnIndex = dataGridView.CurrentCell.ColumnIndex;
					currentCell_RowIndex = index;
				}
			}

			if(e.TargetRowIndex <= indexes[0])
			{
				for(int index = indexes.Count - 1; index >= 0; index--)
				{
					displayItemList.RemoveAt(indexes[index]);
				}
				displayItemList.InsertRange(e.TargetRowIndex, moveItems);

				if(currentCell_RowIndex >= 0)
					currentCell_RowIndex += e.TargetRowIndex;
			}
			else
			{
				displayItemList.InsertRange(e.TargetRowIndex, moveItems);
				for(int index = indexes.Count - 1; index >= 0; index--)
				{
					displayItemList.RemoveAt(indexes[index]);
				}

				if(currentCell_RowIndex >= 0)
				{
					int diff = currentCell_RowIndex - indexes.Count;
					currentCell_RowIndex = e.TargetRowIndex + diff;
				}
			}

			this.bindingSource.DataSource = null;

			this.displayItems = displayItemList;
			this.bindingSource.DataSource = displayItemList;

			if(currentCell_RowIndex >= 0)
				dataGridView.CurrentCell = dataGridView[currentCell_ColumnIndex, currentCell_RowIndex];
			dataGridView.ClearSelection();
			foreach(DataLinkMultipleProcessingDialog.DisplayItem item in moveItems)
			{
				int rowIndex = bindingSource.IndexOf(item);
				if(rowIndex >= 0)
					dataGridView.Rows[rowIndex].Selected = true;
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_NotSelectColumnCellClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex) && InRowRange(e.RowIndex))
			{
				if(!displayItems[e.RowIndex].ErrorTypeStatusCode)
				{
					bool value = (!displayItems[e.RowIndex].Enable) ? true : false;

					List<int> selected = this.GetSelectedRowIndexList();
					if(selected.Contains(e.RowIndex))
					{
						foreach(int rowIndex in selected)
						{
							displayItems[rowIndex].Enable = value;
							this.dataGridView.InvalidateRow(rowIndex);
						}
					}
					else
					{
						displayItems[e.RowIndex].Enable = value;
						this.dataGridView.InvalidateRow(e.RowIndex);
					}
					this.dataGridView.Update();
					UpdateButtonsEnabled();
				}
			}
		}

		private void DataGridView_CellMouseMove(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex) && InRowRange(e.RowIndex))
			{
				if(IsMouseOnCellButton(e.ColumnIndex, e.RowIndex))
					dataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_CellMouseLeave(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex) && InRowRange(e.RowIndex))
			{
				dataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_CellMouseUp(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left && InRowRange(e.RowIndex))
			{
				if(IsDrawDropDownTypeCell(e.ColumnIndex, e.RowIndex))
				{
					if(this.form != null)
						this.form = null;
					else
					{
						if(IsMouseOnCellButton(e.ColumnIndex, e.RowIndex))
							ShowDropDown(e);
					}
				}
				else if(IsDrawFileBrowseButtonColumn(e.ColumnIndex))
				{
					if(IsMouseOnCellButton(e.ColumnIndex, e.RowIndex))
						ShowFileOpenDialog(e);
				}
			}
		}
		private void DataGridView_CellMouseUp_PathEdit(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left && InRowRange(e.RowIndex) && IsDrawFileBrowseButtonColumn(e.ColumnIndex))
			{
				this.dataGridView.BeginEdit(true);
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_ColumnDividerDoubleClick(object sender, System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex))
			{
				if(e.Button == MouseButtons.Left)
				{
					DataGridViewColumn column = this.dataGridView.Columns[e.ColumnIndex];
					if(column.Resizable != DataGridViewTriState.False)
					{
						ResizeColumnWidth(column);
						e.Handled = true;
					}
				}
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex) && InRowRange(e.RowIndex))
			{
				if(this.dataGridView.Rows[e.RowIndex].Selected)
				{
					if(IsEnabledColumn(e.ColumnIndex))
					{
						GC.KeepAlive(this);
					}
					else if(IsMouseOnCellButton(e.ColumnIndex, e.RowIndex))
					{
						GC.KeepAlive(this);
					}
					else
					{
						if(this.dataGridView.EditingControl != null)
						{
							System.Drawing.Point point = this.dataGridView.CurrentCellAddress;
							if((e.ColumnIndex == point.X) && (e.RowIndex == point.Y))
							{
								GC.KeepAlive(this);
								return;
							}
						}
						if(flatButtonEdit.Enabled)
							FlatButtonEdit_ButtonClick(this, System.EventArgs.Empty);
					}
				}
			}
		}

		private void DataGridView_CellBeginEdit(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex) && InRowRange(e.RowIndex))
			{
				if(IsEnabledColumn(e.ColumnIndex))
				{
					GC.KeepAlive(this);
				}
				else if(IsDrawFileBrowseButtonColumn(e.ColumnIndex) && !IsMouseOnCellButton(e.ColumnIndex, e.RowIndex))
				{
					var displayItems = this.displayItems;
					this.backupEditingDisplayItem = displayItems[e.RowIndex].Clone();
					GC.KeepAlive(this);
				}
				else
				{
					e.Cancel = true;
					GC.KeepAlive(this);
				}
			}
			else
			{
				e.Cancel = true;
				GC.KeepAlive(this);
			}
		}
		private void DataGridView_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			this.dataGridView.CellMouseUp -= this.pathEditHander;
			this.backupEditingDisplayItem = null;
		}

		private void DataGridView_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
		{
			if(e.Control is System.Windows.Forms.DataGridViewTextBoxEditingControl textBoxControl)
			{
				if(InRowRange(textBoxControl.EditingControlRowIndex) && this.displayItems[textBoxControl.EditingControlRowIndex].PathDelegateMode)
				{
					textBoxControl.Text = "";
				}
			}
			GC.KeepAlive(this);
		}
		private void DataGridView_CellParsing(object sender, System.Windows.Forms.DataGridViewCellParsingEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex) && InRowRange(e.RowIndex))
			{
				if(IsDrawFileBrowseButtonColumn(e.ColumnIndex))
				{
					string text = null;
					if(e.Value != null) text = e.Value.ToString().Trim();

					if(string.IsNullOrEmpty(text))
					{
						DataLinkMultipleProcessingDialog.DisplayItem backup = this.backupEditingDisplayItem;
						if(backup != null)
						{
							e.Value = backup.Path;
							e.ParsingApplied = true;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		private void DataGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if(InColumnRange(e.ColumnIndex) && InRowRange(e.RowIndex))
			{
				if(IsDrawFileBrowseButtonColumn(e.ColumnIndex))
				{
					var displayItems = this.displayItems;
					string message = DataLinkMultipleProcessingItemDialog.VerifyFilePath(this.displayItems[e.RowIndex].FullPath, displayItems[e.RowIndex].LoadExcel);
					if(!string.IsNullOrEmpty(message))
					{
						ValleLia.Application.MessageBox.ShowError(message, this.Text);
						DataLinkMultipleProcessingDialog.DisplayItem backup = this.backupEditingDisplayItem;
						if(backup != null)
						{
							displayItems[e.RowIndex].Copy(backup);
						}
						GC.KeepAlive(this);
						return;
					}
					else
					{
						foreach(int rowIndex in this.GetSelectedRowIndexList())
						{
							if(rowIndex != e.RowIndex)
								this.displayItems[rowIndex].Path = displayItems[e.RowIndex].Path;

							this.dataGridView.InvalidateRow(rowIndex);
						}
						this.dataGridView.Update();
					}
				}
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_CurrentCellChanged(object sender, System.EventArgs e)
		{
			if(this.dataGridView.CurrentCell != null)
			{
				System.Drawing.Point point = this.dataGridView.CurrentCellAddress;
				if(IsEnabledColumn(point.X))
				{
					int cellIndex = point.X + 1;
					System.Windows.Forms.DataGridView dataGridView = this.dataGridView;
					this.dataGridView.CurrentCell = dataGridView[cellIndex, point.Y];
				}
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_Click(object sender, System.EventArgs e)
		{
			if(this.dataGridView.EditingControl != null)
			{
				Point mp = Control.MousePosition;
				Point cp = dataGridView.PointToClient(mp);
				System.Windows.Forms.DataGridView.HitTestInfo info = dataGridView.HitTest(cp.X, cp.Y);
				if(info.Type == DataGridViewHitTestType.Cell)
				{
					Point point = this.dataGridView.CurrentCellAddress;
					if((info.ColumnIndex == point.X) && (info.RowIndex == point.Y))
					{
						GC.KeepAlive(this);
						return;
					}
				}
				this.dataGridView.EndEdit();
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			foreach(int rowIndex in this.GetSelectedRowIndexList())
			{
				dataGridView.InvalidateRow(rowIndex);
			}
			UpdateButtonsEnabled();
		}

		private void DataGridView_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			if(InRowRange(e.RowIndex))
			{
				if(IsDrawDropDownTypeCell(e.ColumnIndex, e.RowIndex))
				{
					DrawDropDownTypeCell(e);
					e.Handled = true;
				}
				else if(IsDrawFileBrowseButtonColumn(e.ColumnIndex))
				{
					DrawPathCell(e);
					e.Handled = true;
				}
			}
			GC.KeepAlive(this);
		}

		private void DataGridView_CellBeforeSelect(object sender, DataGridViewBeforeSelectCancelEventArgs e)
		{
			if(InRowRange(e.RowIndex))
			{
				if(IsMouseOnCellButton(e.ColumnIndex, e.RowIndex))
				{
					e.Cancel = true;
				}
				else if(IsDrawFileBrowseButtonColumn(e.ColumnIndex) && this.dataGridView.Rows[e.RowIndex].Selected)
				{
					e.Cancel = true;

					DataGridViewCell cell = dataGridView[e.ColumnIndex, e.RowIndex];
					if(this.dataGridView.CurrentCell != cell)
					{
						var selectedRows = new List<DataGridViewRow>(this.dataGridView.SelectedRows.OfType<DataGridViewRow>());

						this.dataGridView.CurrentCell = cell;
						foreach(DataGridViewRow row in selectedRows)
						{
							row.Selected = true;
						}
					}
					this.dataGridView.CellMouseUp += this.pathEditHander;
				}
			}
			GC.KeepAlive(this);
		}

		private void TypeDropDown_Selected(object sender, ValleLia.Forms.Controls.SelectedIndexEventArgs e)
		{
			if(this.dropDownCell != null)
			{
				DataLinkMultipleProcessingDialog.DisplayItem displayItem;

				var items = this.dataLinkSettings.Setting.Keys.ToArray();
				if((e.Index >= 0) && (e.Index < items.Length))
				{
					foreach(int rowIndex in this.GetSelectedRowIndexList())
					{
						displayItem = displayItems[rowIndex];
						displayItem.TypeName = items[e.Index];
						displayItem.StatusCode = StatusCodes.None;

						this.dataGridView.InvalidateRow(rowIndex);
					}
					this.dataGridView.Update();
				}
			}
			GC.KeepAlive(this);
		}
		private void ProcessingDropDown_Selected(object sender, ValleLia.Forms.Controls.SelectedIndexEventArgs e)
		{
			if(this.dropDownCell != null)
			{
				if((e.Index >= 0) && (e.Index < this.processingList.Length))
				{
					foreach(int rowIndex in this.GetSelectedRowIndexList())
					{
						string process = processingList[e.Index];
						displayItems[rowIndex].Process = process;
						this.dataGridView.InvalidateRow(rowIndex);
					}
					this.dataGridView.Update();
				}
			}
			GC.KeepAlive(this);
		}
		private void PathTypeDropDown_Selected(object sender, ValleLia.Forms.Controls.SelectedIndexEventArgs e)
		{
			if(this.dropDownCell != null)
			{
				if((e.Index >= 0) && (e.Index < this.pathTypeList.Length))
				{
					foreach(int rowIndex in this.GetSelectedRowIndexList())
					{
						if(!displayItems[rowIndex].PathDelegateMode)
						{
							string pathType = pathTypeList[e.Index];
							displayItems[rowIndex].PathType = pathType;
							this.dataGridView.InvalidateRow(rowIndex);
						}
					}
					this.dataGridView.Update();
				}
			}
			GC.KeepAlive(this);
		}
		private void DropDownFormListBox_OnFormClosed(object sender, FormClosedEventArgs e)
		{
			if(Control.MouseButtons != MouseButtons.Left || !this.IsMouseOnCellButton())
			{
				this.form = null;
			}
		}

		private void FlatButtonAdd_ButtonClick(object sender, System.EventArgs e)
		{
			this.dataGridView.EndEdit();

			var dialog = new DataLinkMultipleProcessingItemDialog();
			dialog.Text = flatButtonAdd.ButtonText;
			dialog.Command = this.Command;
			var dataLinkSettings = this.dataLinkSettings;
			dialog.TypeNames.AddRange(dataLinkSettings.Setting.Keys);
			if(dialog.TypeNames.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("追加可能なタイプ名が存在しません。", this.Text);
				GC.KeepAlive(this);
			}
			else
			{
				dialog.TypeSelectChanged += ItemDialog_TypeSelectChanged;
				if(ModalDialog.Show(dialog, "DataLink.DataLinkMultipleProcessing.ItemDialog") == DialogResult.OK)
				{
					var item = new DataLinkMultipleProcessingDialog.DisplayItem(this.Command);
					item.BatchItem.Copy(dialog.BatchItem);

					int rowIndex;
					List<int> selected = GetSelectedRowIndexList();
					selected.Sort();
					if(selected.Count > 0)
					{
						rowIndex = selected[selected.Count - 1] + 1;
						this.bindingSource.Insert(rowIndex, item);
					}
					else
						rowIndex = bindingSource.Add(item);

					dataGridView.CurrentCell = dataGridView[1, rowIndex];
					dataGridView.ClearSelection();
					dataGridView.Rows[rowIndex].Selected = true;
				}
				GC.KeepAlive(this);
			}
		}
		private void FlatButtonEdit_ButtonClick(object sender, System.EventArgs e)
		{
			this.dataGridView.EndEdit();

			List<int> selected = GetSelectedRowIndexList();
			if(selected.Count != 1)
			{
				GC.KeepAlive(this);
			}
			else
			{
				var item = displayItems[selected[0]];
				var dialog = new DataLinkMultipleProcessingItemDialog();
				dialog.Text = flatButtonEdit.ButtonText;
				dialog.Command = this.Command;
				var dataLinkSettings = this.dataLinkSettings;
				dialog.TypeNames.AddRange(dataLinkSettings.Setting.Keys);
				dialog.BatchItem.Copy(item.BatchItem);
				dialog.TypeSelectChanged += ItemDialog_TypeSelectChanged;
				if(ModalDialog.Show(dialog, "DataLink.DataLinkMultipleProcessing.ItemDialog") == DialogResult.OK)
				{
					item.BatchItem.Copy(dialog.BatchItem);
					VerifyDisplayItem(item);

					this.dataGridView.InvalidateRow(selected[0]);
				}
				GC.KeepAlive(this);
			}
		}
		private void FlatButtonDelete_ButtonClick(object sender, System.EventArgs e)
		{
			if(this.dataGridView.EditingControl != null)
			{
				var point = this.dataGridView.CurrentCellAddress;
				if((InRowRange(point.Y)) && (this.dataGridView.Rows[point.Y].Selected))
				{
					this.dataGridView.CancelEdit();
				}
				else
					dataGridView.EndEdit();
			}

			List<int> selected = GetSelectedRowIndexList();
			if(selected.Count == 0)
			{
				GC.KeepAlive(this);
			}
			else
			{
				selected.Sort();
				int currentColumnIndex = -1;
				if(this.dataGridView.CurrentCell != null)
				{
					currentColumnIndex = dataGridView.CurrentCell.ColumnIndex;
				}

				int focusRowIndex = selected.Max();

				this.bindingSource.RaiseListChangedEvents = false;
				this.bindingSource.SuspendBinding();
				{
					int index = selected.Count - 1;
					if(index >= 0)
					{
						focusRowIndex += (-1 - index);
						do
						{
							bindingSource.RemoveAt(selected[index]);
							index--;
						}
						while(index >= 0);
					}
				}
				this.bindingSource.RaiseListChangedEvents = true;
				this.bindingSource.ResumeBinding();
				this.bindingSource.ResetBindings(false);

				dataGridView.ClearSelection();

				int rowIndex = focusRowIndex + 1;
				if(!InRowRange(rowIndex))
				{
					rowIndex = dataGridView.Rows.Count - 1;
				}
				if(rowIndex >= 0)
				{
					dataGridView.Rows[rowIndex].Selected = true;
					if(currentColumnIndex >= 0)
						dataGridView.CurrentCell = dataGridView[currentColumnIndex, rowIndex];
				}
				GC.KeepAlive(this);
			}
		}

		private void FlatButtonAllSelect_ButtonClick(object sender, System.EventArgs e)
		{
			dataGridView.EndEdit();

			dataGridView.SelectAll();

			UpdateButtonsEnabled();
		}
		private void FlatButtonAllDeselect_ButtonClick(object sender, System.EventArgs e)
		{
			dataGridView.EndEdit();

			dataGridView.ClearSelection();

			UpdateButtonsEnabled();
		}

		private void FlatButtonRun_ButtonClick(object sender, System.EventArgs e)
		{
			dataGridView.EndEdit();

			displayItems.ClearExecuteStatus();
			transparentPanel.Visible = true;

			var items = displayItems.EnableItems;
			progressMgr.Start(items.Count);

			string TempFilename = ValleLia.Application.Temporary.CreateFileName("xlsx");

			this.BatchArgs = new DataLinkBatchArgs(TempFilename);

			var tempFilenames = new HashSet<string>();
			tempFilenames.Add(TempFilename);

			List<int> selectedIndexes = GetSelectedRowIndexList();

			this.CancelButton = null;
			dataGridView.ClearSelection();
			System.Windows.Forms.Application.DoEvents();

			int displayIndex = -1;

			for(int itemIndex = 0; itemIndex < items.Count; itemIndex++)
			{
				if(progressMgr.Cancel)
					break;

				if(displayIndex >= 0)
					dataGridView.Rows[displayIndex].Selected = false;

				int rowIndex = bindingSource.IndexOf(items[itemIndex]);
				if(rowIndex >= 0)
				{
					dataGridView.Rows[rowIndex].Selected = true;
					this.dataGridView.SetDisplayedScrollingRowIndex(rowIndex);
					displayIndex = rowIndex;
				}

				DataLinkMultipleProcessingDialog.DisplayItem displayItem = items[itemIndex];

				BatchArgs.BatchItem.Copy(displayItem.BatchItem);
				BatchArgs.Result = true;
				BatchArgs.SaveInfoDict.Clear();
				displayItem.StatusCode = StatusCodes.Running;

				this.dataGridView.Refresh();
				if(displayItem.LoadExcel)
					this.RequestLoadExcel?.Invoke(this, System.EventArgs.Empty);
				else
				{
					this.RequestSaveExcel?.Invoke(this, System.EventArgs.Empty);
					if(displayItem.BatchItem.FilePath == null)
						tempFilenames.UnionWith(BatchArgs.SaveInfoDict.GetFilenameList());
				}
				if(BatchArgs.Result)
					displayItem.StatusCode = StatusCodes.EndNormal;
				else
					displayItem.StatusCode = StatusCodes.EndError;

				progressMgr.CountUp();
				System.Windows.Forms.Application.DoEvents();
			}
			if(displayIndex >= 0)
				dataGridView.Rows[displayIndex].Selected = false;

			foreach(var tempFilename in tempFilenames)
			{
				ValleLia.Application.Temporary.DeleteFile(tempFilename);
			}
			this.BatchArgs = null;
			System.Threading.Thread.Sleep(100);

			progressMgr.End();

			if(selectedIndexes.Count > 0)
			{
				foreach(int rowIndex in selectedIndexes)
				{
					dataGridView.Rows[rowIndex].Selected = true;
				}
			}
			else
				UpdateButtonsEnabled();

			this.CancelButton = this.buttonClose;
			transparentPanel.Visible = false;
			GC.KeepAlive(this);
		}

		private void ButtonClose_EnabledChanged(object sender, System.EventArgs e)
		{
			EnableSystemCloseMenu(buttonClose.Enabled);
			GC.KeepAlive(this);
		}

		private void FlatButtonUpDown_EnabledChanged(object sender, System.EventArgs e)
		{
			if(sender is Control control)
			{
				if(this.BatchArgs != null)
				{
					control.Enabled = false;
				}
			}
			GC.KeepAlive(this);
		}

		private void FlatButtonIXport_ButtonClick(object sender, System.EventArgs e)
		{
			this.dataGridView.EndEdit();

			FlatButton button = this.flatButtonIXport;
			this.contextMenuStrip.Show(button, 0, this.flatButtonIXport.Height);
			GC.KeepAlive(this);
		}
		private void ContextMenuStrip_Opened(object sender, System.EventArgs e)
		{
			toolStripMenuItemSave.Enabled = displayItems.Count > 0;
			GC.KeepAlive(this);
		}
		private void ToolStripMenuItemLoad_Click(object sender, System.EventArgs e)
		{
			string filename = GetDataLinkDataLinkBatchSettingsFilename(true);
			if(!string.IsNullOrEmpty(filename))
			{
				string currentDocumentPath = DataLinkSetting.GetDocumentPath(this.Command.Document);
				var setting = new DataLinkBatchSetting();
				if(setting.Load(filename, currentDocumentPath))
				{
					this.RebindSetting(setting);
				}
			}
		}
		private void ToolStripMenuItemSave_Click(object sender, System.EventArgs e)
		{
			string filename = GetDataLinkDataLinkBatchSettingsFilename(false);
			if(!string.IsNullOrEmpty(filename))
			{
				string currentDocumentPath = DataLinkSetting.GetDocumentPath(this.Command.Document);
				DataLinkBatchSetting setting = GetBindingSetting();
				setting.Save(filename, currentDocumentPath);
			}
			GC.KeepAlive(this);
		}

		private void ItemDialog_TypeSelectChanged(object sender, System.EventArgs e)
		{
			if(sender is DataLinkMultipleProcessingItemDialog dialog)
			{
				bool elBoardOnly = false;
				string currentTypeName = dialog.CurrentTypeName;
				if(!string.IsNullOrEmpty(currentTypeName))
				{
					var setting = this.dataLinkSettings[currentTypeName];
					if((setting != null) && (setting.ExcelSetting.ElBoardLink != null))
					{
						string boardTypeName = setting.ExcelSetting.ElBoardLink.BoardType;
						ElectricBoardTypeSettingTypeInfo typeInfo = null;
						if(this.Command.ElectricBoardTypeSetting.TryGetTypeInfo(boardTypeName, ref typeInfo))
						{
							elBoardOnly = elBoardOnly || typeInfo.IsDistributionBoardType;
						}
					}
				}
				dialog.ShowBoardManagementGroup(elBoardOnly);
			}
			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				try { DtorImpl(); } finally { base.Dispose(true); }
			}
			else
				base.Dispose(false);
		}
	}
}
