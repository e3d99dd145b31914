/*
 * Shows the drawing markers of the document's selected classification and tab in a grid, and sends
 * every change back to the document as pipe-separated command strings through document.OnCommand.
 * The classification box drives the tab strip, whose last page is always an add-tab page;
 * switching tabs clears the grid's DataTable and sends CreateList and Update. The public AddList,
 * InsertList, RemoveList and UpdateList methods keep that table in step, while a BindingSource
 * sorts it by marker number and applies the filter dialog's text. Grid selection drives button
 * states, the comment viewer, pin ordering and entity highlight colors. The shared init flag is
 * raised around programmatic tab and selection changes so the handlers skip their document work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Keeps two views of marker data: dataTable, bound to the grid through bindingSource for the
	/// current tab, and ItemCollection, a detached table built on demand that spans classifications
	/// and tabs.
	/// </summary>
	public class MarkerPanel : UserControl
	{
		/// <summary>
		/// Holds the add/edit dialog built most recently by CreateAddDialog or the add button; each
		/// of those builds a new one, and the MarkerAddDlg property hands this instance to callers.
		/// </summary>
		private MarkerAddDlg markerAddDlg = null;
		/// <summary>
		/// Created in the constructor and replaced each time the target-rubber button opens a new
		/// one; UpdateEntityFixColor reads its DispTargetRubberChecked option.
		/// </summary>
		private MarkerDispSettingsDlg dispSettingsDlg = null;
		/// <summary>
		/// Set only when the filter button is pressed; FilterSettingsDlg_DialogClosed reads its
		/// filter text, so that handler depends on this field having been set first.
		/// </summary>
		private MarkerFilterSettingsDlg filterSettingsDlg = null;
		/// <summary>
		/// False until Initialize finishes. While false, tab and classification indexes are not
		/// written to the document settings, the splitter distance is restored rather than saved,
		/// and EntityToFrontPinsAndBackUp only empties its ID set.
		/// </summary>
		private bool markerDataLoaded;
		/// <summary>
		/// Zero-based index of the comment shown in the viewer; it becomes -1 when the selected
		/// marker has no comments.
		/// </summary>
		private int dispCommentIndex;
		/// <summary>
		/// Raised around programmatic changes to tabs, rows and selection. While true, SetList does
		/// nothing, the tab Selecting and Deselecting handlers return early, SelectionChanged sends
		/// no document commands, and cells paint without the selection highlight.
		/// </summary>
		private bool init;
		/// <summary>
		/// True only while SelectList runs, so SelectionChanged can tell a selection made from the
		/// drawing and send its extra Cmd.Operation.Last command.
		/// </summary>
		private bool selectMarkerOnDrawing;

		/// <summary>
		/// Sits between dataTable and the grid and carries the No ASC sort and the filter
		/// expression; setting its Filter to null shows every row again.
		/// </summary>
		private BindingSource bindingSource;
		/// <summary>
		/// Rows are read by column index throughout: 0 Check, 1 Item, 2 Condition, 3 ShapeType, 4
		/// No, 5 Type, 6 Title, 7 ContentText, then the three _Filter copies at 8, 9 and 10.
		/// Changing the column order breaks every indexed read.
		/// </summary>
		private DataTable dataTable;
		/// <summary>
		/// IDs of markers already counted as selected; EntityToFrontPinsAndBackUp calls
		/// EntityToFrontForPins only for selected IDs missing from this set, then makes the set
		/// match the grid selection.
		/// </summary>
		private UInt32Collection bakSelMarkerIDs;
		private Document document;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Plain data for one marker row. The pair ExternalID and ID is what RemoveList and
		/// UpdateList match on, while ID alone keys marker numbers and command parameters.
		/// </summary>
		public class MarkerItem
		{
			//図面要素
			public uint ExternalID;
			public uint ID;
			public string GUID;
			public string ShapeType;

			//種別(--)--、○−−、×−−、◎−−
			public string Type;
			public string Title;
			public string ContentText;
			public MarkerComment.ConditionTypes Condition;
			public MarkerCommentList Comments;

			public UInt32 LayoutID;

			/// <summary>
			/// The scene GUID and tab name are passed together to SelectCGSceneListComboBox when
			/// the marker is edited.
			/// </summary>
			public string CGSceneGUID;
			public string CGSceneTabName;

			/// <summary>
			/// Comments starts as an empty list, so UpdateComment and CreateAddDialog can read
			/// Count and iterate without null checks.
			/// </summary>
			public MarkerItem()
			{
				Comments = new MarkerCommentList();
			}
		}

		/// <summary>
		/// Detached table of markers that may cover several classifications and tabs, filled
		/// through AddFullList while GetFullItemCollection runs; it is not bound to any control.
		/// </summary>
		public class ItemCollection
		{
			/// <summary>
			/// Columns by index: 0 Item, 1 Classification, 2 Tab, 3 Condition_Filter, 4
			/// ShapeType_Filter, 5 No, 6 Type_Filter, 7 Title, 8 ContentText.
			/// </summary>
			DataTable table;

			/// <summary>
			/// Must be assigned before GetClassTabTree runs, because FindClassNameNode reads the
			/// classification order from it.
			/// </summary>
			public MarkerManagementInfos ManagementInfos;

			public ItemCollection()
			{
				table = new DataTable();

				table.Columns.Add(new DataColumn("Item", typeof(MarkerItem)));
				table.Columns.Add(new DataColumn("Classification"));
				table.Columns.Add(new DataColumn("Tab"));

				table.Columns.Add(new DataColumn("Condition_Filter"));
				table.Columns.Add(new DataColumn("ShapeType_Filter"));
				table.Columns.Add(new DataColumn("No", typeof(int)));
				table.Columns.Add(new DataColumn("Type_Filter"));

				table.Columns.Add(new DataColumn("Title"));
				table.Columns.Add(new DataColumn("ContentText"));

				// GC.KeepAlive(this), used throughout the file, only keeps the object reachable up
				// to that point and changes no data.
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Values go in by position, so the nine-slot array must follow the column order set in
			/// the constructor; No is stored exactly as given.
			/// </summary>
			public void Add(MarkerItem addItem, string className, string tabName, int no)
			{
				var value = new object[9];
				value[0] = addItem;
				value[1] = className;
				value[2] = tabName;

				value[3] = addItem.Condition;
				value[4] = addItem.ShapeType;
				value[5] = no;
				value[6] = addItem.Type;

				value[7] = addItem.Title;
				value[8] = addItem.ContentText;

				table.Rows.Add(value);
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Collects distinct Type values in first-seen order; rows whose type is null are
			/// skipped, so an empty table gives an empty list.
			/// </summary>
			public List<string> GetTypeList()
			{
				string type;
				var resultList = new List<string>();

				foreach (DataRow row in table.Rows)
				{
					if (row == null)
					{
						continue;
					}
					type = row["Type_Filter"] as string;
					if (type == null)
					{
						continue;
					}
					if (!resultList.Contains(type))
					{
						resultList.Add(type);
					}
				}

				GC.KeepAlive(this);
				return resultList;
			}

			/// <summary>
			/// Builds a classification, tab, title tree. Rows with no classification are skipped,
			/// and a row with a classification but no tab still creates its class node. Example:
			/// rows (C1, T1, a), (C1, T1, b), (C1, T2, c) give one C1 node holding T1 with leaves a
			/// and b, then T2 with leaf c.
			/// </summary>
			public TreeNode[] GetClassTabTree()
			{
				DataRow row;
				string tabName;
				string className;
				string title;
				TreeNode classNode;
				var resultList = new List<TreeNode>();

				foreach (DataRow item in table.Rows)
				{
					row = item;
					if (row == null)
					{
						continue;
					}
					className = row["Classification"] as string;
					if (string.IsNullOrEmpty(className))
					{
						continue;
					}
					// Reuses the class node or inserts a new one in the order of the management
					// info's classification list.
					classNode = FindClassNameNode(resultList, className);
					tabName = row["Tab"] as string;
					if (string.IsNullOrEmpty(tabName))
					{
						continue;
					}
					// From here classNode refers to the tab node, which receives the title leaf.
					classNode = FindTabNameNode(classNode.Nodes, tabName);
					title = row["Title"] as string;
					if (title != null)
					{
						classNode.Nodes.Add(title);
					}
				}

				var treeNodeList = resultList.ToArray();
				GC.KeepAlive(this);
				return treeNodeList;
			}

			/// <summary>
			/// Applies each filter expression to the rows the previous one kept, so the filters
			/// narrow step by step. Example: filter A keeps r1 and r3 of r1..r4, filter B applied
			/// to those keeps r3, so only r3's key is returned. A filter that matches nothing stops
			/// the loop with an empty array, and an empty filter sequence leaves the array empty,
			/// so both return an empty set.
			/// </summary>
			public EntityKeySet GetEntityIDs(IEnumerable<string> filters)
			{
				// Filtering works on a copy so the collection's own table is never changed.
				DataTable filteringTable = table.Copy();
				DataRow[] filteredRows = new DataRow[0];

				foreach (var filter in filters)
				{
					filteredRows = filteringTable.Select(filter);

					if (filteredRows.Length <= 0)
					{
						break;
					}

					// Clone gives an empty table with the same columns, refilled with only the
					// rows that passed this filter.
					filteringTable = table.Clone();
					foreach (DataRow row in filteredRows)
					{
						filteringTable.Rows.Add(row.ItemArray);
					}
				}

				EntityKeySet resultSet = new EntityKeySet();

				MarkerItem item;
				// Rows added through Add always carry a MarkerItem in the Item column.
				for (int i = 0; i < filteredRows.Length; ++i)
				{
					item = filteredRows[i]["Item"] as MarkerItem;
					resultSet.Add(item.ExternalID, item.ID);
				}

				GC.KeepAlive(this);
				return resultSet;
			}

			/// <summary>
			/// Returns the existing top-level node with this name, or inserts a new one before the
			/// first node whose classification comes later in GetClassificationList. Example: list
			/// [A, B, C], nodes [A, C], adding B: B sits at 1 and C at 2, which is greater, so B
			/// goes in at position 1, giving [A, B, C]. A name absent from the list, or with no
			/// later node, is appended.
			/// </summary>
			TreeNode FindClassNameNode(List<TreeNode> nodes, string className)
			{
				int index;

				// Names of the nodes passed before a match; when nothing matches it holds every
				// existing node name in order.
				List<string> exceptClassNames = new List<string>();

				foreach (var item in nodes)
				{
					exceptClassNames.Add(item.Text);
					if (item.Text == className)
					{
						GC.KeepAlive(this);
						return item;
					}
				}

				var allClassNames = ManagementInfos.GetClassificationList();

				int insertIndex = -1;
				int thisClassIndex;
				int compareClassIndex;

				thisClassIndex = allClassNames.IndexOf(className);
				if (thisClassIndex >= 0)
				{
					for (index = 0; index < exceptClassNames.Count; ++index)
					{
						compareClassIndex = allClassNames.IndexOf(exceptClassNames[index]);
						if (compareClassIndex >= 0 && compareClassIndex > thisClassIndex)
						{
							insertIndex = index;
							break;
						}
					}
				}

				TreeNode node = new TreeNode(className);

				if (insertIndex >= 0)
				{
					nodes.Insert(insertIndex, node);
				}
				else
				{
					nodes.Add(node);
				}

				GC.KeepAlive(this);
				return node;
			}

			/// <summary>
			/// Finds a tab child by text or appends a new one, so tabs keep the order in which rows
			/// first name them.
			/// </summary>
			TreeNode FindTabNameNode(TreeNodeCollection nodes, string tabName)
			{
				foreach (TreeNode item in nodes)
				{
					if (item.Text == tabName)
					{
						GC.KeepAlive(this);
						return item;
					}
				}

				var newNode = nodes.Add(tabName);
				GC.KeepAlive(this);
				return newNode;
			}
		}

		/// <summary>
		/// Keys into Application.OtherImages for the condition buttons that are both drawn and
		/// hit-tested in the grid.
		/// </summary>
		public const string ButtonImageOK_ON = "MarkerButtonImageOK_ON";
		public const string ButtonImageOK_OFF = "MarkerButtonImageOK_OFF";
		public const string ButtonImageNG_ON = "MarkerButtonImageNG_ON";
		public const string ButtonImageNG_OFF = "MarkerButtonImageNG_OFF";
		public const string ButtonImageConfirmed_ON = "MarkerButtonImageConfirmed_ON";
		public const string ButtonImageConfirmed_OFF = "MarkerButtonImageConfirmed_OFF";
		/// <summary>
		/// Stands in for '|' inside scene camera text so that text cannot split the pipe-separated
		/// command parameters.
		/// </summary>
		public const string ReplaceTextForVerticalBar = "#####_MarkerMarkerMarker_$$$$$";

		/// <summary>
		/// Created on first need and then shared by every panel, because the field is static.
		/// </summary>
		static System.Drawing.Image blankConditionImage;

		/// <summary>A condition button's image; one the program lacks is a blank of the buttons' 20 px.</summary>
		static System.Drawing.Image ConditionImage(string key)
		{
			// A missing key falls back to the shared blank image, so callers can read Width and
			// Height without null checks.
			return Application.OtherImages[key] ?? (blankConditionImage = blankConditionImage ?? new System.Drawing.Bitmap(Application.DpiHelper.ToDevice(20), Application.DpiHelper.ToDevice(20)));
		}

		/// <summary>
		/// Application-wide switch for the ID/GUID column, false by default;
		/// SetVisibleColumnsOfDataGridViewMarkers applies it to the grid.
		/// </summary>
		public static bool ColVisibleEntityID
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				string category = "Drawing.MarkerPanel.ColVisibleEntityID";

				return Application.Parameters.GetBoolean(category, false);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				string category = "Drawing.MarkerPanel.ColVisibleEntityID";

				Application.Parameters.set_Boolean(category, value);
			}
		}

		/// <summary>
		/// Builds the designer controls, the tab menu icons and the bound DataTable, then refreshes
		/// the counters and the comment area. thisHandleCreated is set only as the last step, so if
		/// any earlier step throws, the finally block disposes the half-built control.
		/// </summary>
		public MarkerPanel(Document document)
		{
			bool thisHandleCreated = false;
			try
			{
				init = false;
				markerDataLoaded = false;

				this.document = document;
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// A settings dialog exists from the start so UpdateEntityFixColor can read its
				// options before the user ever opens one.
				dispSettingsDlg = new MarkerDispSettingsDlg(this.document);
				ImageList imageList = Application.Images.CreateSmallIconList();

				imageList.Images.Add("AddTab", Application.Images.GetSmallIcon("Shading.Scene.AddTab"));
				imageList.Images.Add("MoveBefore", Application.Images.GetSmallIcon("ArrowLeft"));
				imageList.Images.Add("MoveAfter", Application.Images.GetSmallIcon("ArrowRight"));

				tabContextMenuStrip.ImageList = imageList;

				addTabToolStripMenuItem.ImageKey = "AddTab";
				moveTabPrevToolStripMenuItem.ImageKey = "MoveBefore";
				moveTabNextToolStripMenuItem.ImageKey = "MoveAfter";

				dataTable = new DataTable();

				// Check is declared, but column 0 is painted from row selection, not from this
				// value.
				dataTable.Columns.Add(new DataColumn("Check", typeof(Boolean)));
				dataTable.Columns.Add(new DataColumn("Item", typeof(MarkerItem)));

				dataTable.Columns.Add(new DataColumn("Condition"));
				dataTable.Columns.Add(new DataColumn("ShapeType"));
				dataTable.Columns.Add(new DataColumn("No", typeof(int)));
				dataTable.Columns.Add(new DataColumn("Type"));

				dataTable.Columns.Add(new DataColumn("Title"));
				dataTable.Columns.Add(new DataColumn("ContentText"));

				dataTable.Columns.Add(new DataColumn("Condition_Filter"));
				dataTable.Columns.Add(new DataColumn("ShapeType_Filter"));
				dataTable.Columns.Add(new DataColumn("Type_Filter"));

				// With AutoGenerateColumns off, only the four designer columns appear, each fed
				// through the DataPropertyName set below.
				bindingSource = new BindingSource();
				bindingSource.DataSource = dataTable;
				dataGridViewMarkers.AutoGenerateColumns = false;
				dataGridViewMarkers.DataSource = bindingSource;

				// Columns 1 to 3 all bind the whole MarkerItem, so CellPainting can draw several
				// fields of the item in one cell.
				dataGridViewMarkers.Columns[0].DataPropertyName = "Check";      //チェック
				dataGridViewMarkers.Columns[1].DataPropertyName = "Item";       //ラベル＆コメント
				dataGridViewMarkers.Columns[2].DataPropertyName = "Item";       //判定状態
				dataGridViewMarkers.Columns[3].DataPropertyName = "Item";       //図面ID

				// These run on the empty table, leaving a count of 0, a cleared comment area, a
				// disabled select-all box and the saved ID-column visibility.
				this.SetMarkerCount();
				this.ClearComment();
				this.SetSelectAllRowsCheckBox();
				this.SetVisibleColumnsOfDataGridViewMarkers();
				dispCommentIndex = 0;

				bakSelMarkerIDs = new UInt32Collection();
				thisHandleCreated = true;
			}
			finally
			{
				if (!thisHandleCreated)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// With disposing true, Dispose_body releases the component container, and the finally
		/// block still disposes the base control if that throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					Dispose_body();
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

		#region 初期化

		void Dispose_body()
		{
			IContainer obj = components;
			if (obj != null)
				obj.Dispose();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Designer layout and event wiring. The select-all box has AutoCheck off and three states,
		/// so SelectAllRowsCheckBox_Click sets its state itself. The grid treats column 0 as a
		/// not-select column, routing its clicks to DataGridViewMarkers_NotSelectColumnCellClick,
		/// and downButton and upButton are given to the grid as its row-move buttons.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Drawing.MarkerPanel));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.selectAllRowsCheckBox = new System.Windows.Forms.CheckBox();
			this.dataGridViewMarkers = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.panel3 = new System.Windows.Forms.Panel();
			this.markerAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.markerMenuButton = new ValleLia.Forms.Controls.FlatButton();
			this.markerNumberLabel = new System.Windows.Forms.Label();
			this.markerEditButton = new ValleLia.Forms.Controls.FlatButton();
			this.markerDeleteButton = new ValleLia.Forms.Controls.FlatButton();
			this.panel5 = new System.Windows.Forms.Panel();
			this.panel6 = new System.Windows.Forms.Panel();
			this.commentTextBox = new System.Windows.Forms.RichTextBox();
			this.panel8 = new System.Windows.Forms.Panel();
			this.authorLabel = new System.Windows.Forms.Label();
			this.panel7 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.nextButton = new ValleLia.Forms.Controls.FlatButton();
			this.commentEditButton = new ValleLia.Forms.Controls.FlatButton();
			this.prevButton = new ValleLia.Forms.Controls.FlatButton();
			this.commentNumLabel = new System.Windows.Forms.Label();
			this.commentAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.settingButton = new ValleLia.Forms.Controls.FlatButton();
			this.targetRubberButton = new ValleLia.Forms.Controls.FlatButton();
			this.classificationValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.classificationMenuButton = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonAdd = new ValleLia.Forms.Controls.FlatButton();
			this.dispMarkerCheckBox = new System.Windows.Forms.CheckBox();
			this.filterButton = new ValleLia.Forms.Controls.FlatButton();
			this.tabContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.renameTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moveTabPrevToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moveTabNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.listContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moveTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectTargetEntityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel4 = new System.Windows.Forms.Panel();
			this.classificationMessageLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMarkers)).BeginInit();
			this.panel3.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel6.SuspendLayout();
			this.panel8.SuspendLayout();
			this.panel7.SuspendLayout();
			this.tabContextMenuStrip.SuspendLayout();
			this.listContextMenuStrip.SuspendLayout();
			this.panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.tabControl1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.panel5);
			this.splitContainer1.Panel2.SizeChanged += new System.EventHandler(this.SplitContainer1_Panel2_SizeChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.TabControl1_SelectedIndexChanged);
			this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.TabControl1_Selecting);
			this.tabControl1.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.TabControl1_Deselecting);
			this.tabControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TabControl1_MouseDown);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.panel2);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Controls.Add(this.panel3);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.selectAllRowsCheckBox);
			this.panel1.Controls.Add(this.dataGridViewMarkers);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// selectAllRowsCheckBox
			// 
			this.selectAllRowsCheckBox.AutoCheck = false;
			resources.ApplyResources(this.selectAllRowsCheckBox, "selectAllRowsCheckBox");
			this.selectAllRowsCheckBox.Checked = true;
			this.selectAllRowsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.selectAllRowsCheckBox.Name = "selectAllRowsCheckBox";
			this.selectAllRowsCheckBox.ThreeState = true;
			this.selectAllRowsCheckBox.UseVisualStyleBackColor = false;
			this.selectAllRowsCheckBox.Click += new System.EventHandler(this.SelectAllRowsCheckBox_Click);
			// 
			// dataGridViewMarkers
			// 
			this.dataGridViewMarkers.AllowDrop = true;
			this.dataGridViewMarkers.AllowUserToAddRows = false;
			this.dataGridViewMarkers.AllowUserToDeleteRows = false;
			this.dataGridViewMarkers.AllowUserToResizeRows = false;
			this.dataGridViewMarkers.BackgroundColor = global::System.Drawing.Color.White;
			this.dataGridViewMarkers.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dataGridViewMarkers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewMarkers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
			this.dataGridViewMarkers.DisplayDisabled = false;
			resources.ApplyResources(this.dataGridViewMarkers, "dataGridViewMarkers");
			this.dataGridViewMarkers.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridViewMarkers.Name = "dataGridViewMarkers";
			this.dataGridViewMarkers.NotSelectColumns = new int[] {
        0};
			this.dataGridViewMarkers.RowHeadersVisible = false;
			this.dataGridViewMarkers.RowHeightTemplate = 53;
			this.dataGridViewMarkers.RowsDownButton = this.downButton;
			this.dataGridViewMarkers.RowsUpButton = this.upButton;
			this.dataGridViewMarkers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewMarkers.ShowCellToolTips = false;
			this.dataGridViewMarkers.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewMarkers_RowsMoveInserted);
			this.dataGridViewMarkers.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewMarkers_RowsMoveInsert);
			this.dataGridViewMarkers.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewMarkers_NotSelectColumnCellClick);
			this.dataGridViewMarkers.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridViewMarkers_RowsMove);
			this.dataGridViewMarkers.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewMarkers_CellDoubleClick);
			this.dataGridViewMarkers.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridViewMarkers_CellPainting);
			this.dataGridViewMarkers.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridViewMarkers_ColumnDividerDoubleClick);
			this.dataGridViewMarkers.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewMarkers_ColumnHeaderMouseClick);
			this.dataGridViewMarkers.SelectionChanged += new System.EventHandler(this.DataGridViewMarkers_SelectionChanged);
			this.dataGridViewMarkers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridViewMarkers_KeyDown);
			this.dataGridViewMarkers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DataGridViewMarkers_KeyUp);
			this.dataGridViewMarkers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DataGridViewMarkers_MouseDown);
			this.dataGridViewMarkers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DataGridViewMarkers_MouseUp);
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// downButton
			// 
			this.downButton.ButtonImageKey = "ArrowDown";
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			// 
			// upButton
			// 
			this.upButton.ButtonImageKey = "ArrowUp";
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.downButton);
			this.panel3.Controls.Add(this.upButton);
			this.panel3.Controls.Add(this.markerAddButton);
			this.panel3.Controls.Add(this.markerMenuButton);
			this.panel3.Controls.Add(this.markerNumberLabel);
			this.panel3.Controls.Add(this.markerEditButton);
			this.panel3.Controls.Add(this.markerDeleteButton);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// markerAddButton
			// 
			this.markerAddButton.ButtonImageKey = "Cmd.Marker.AddMarker";
			resources.ApplyResources(this.markerAddButton, "markerAddButton");
			this.markerAddButton.FlatStyle = false;
			this.markerAddButton.Name = "markerAddButton";
			this.markerAddButton.ShowImage = true;
			this.markerAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.markerAddButton.ButtonClick += new System.EventHandler(this.MarkerAddButton_ButtonClick);
			// 
			// markerMenuButton
			// 
			this.markerMenuButton.DropDownButton = true;
			this.markerMenuButton.FlatStyle = false;
			resources.ApplyResources(this.markerMenuButton, "markerMenuButton");
			this.markerMenuButton.Name = "markerMenuButton";
			this.markerMenuButton.ShowText = false;
			this.markerMenuButton.ButtonClick += new System.EventHandler(this.MarkerMenuButton_ButtonClick);
			// 
			// markerNumberLabel
			// 
			resources.ApplyResources(this.markerNumberLabel, "markerNumberLabel");
			this.markerNumberLabel.Name = "markerNumberLabel";
			// 
			// markerEditButton
			// 
			resources.ApplyResources(this.markerEditButton, "markerEditButton");
			this.markerEditButton.FlatStyle = false;
			this.markerEditButton.Name = "markerEditButton";
			this.markerEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.markerEditButton.ButtonClick += new System.EventHandler(this.MarkerEditButton_ButtonClick);
			// 
			// markerDeleteButton
			// 
			resources.ApplyResources(this.markerDeleteButton, "markerDeleteButton");
			this.markerDeleteButton.FlatStyle = false;
			this.markerDeleteButton.Name = "markerDeleteButton";
			this.markerDeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.markerDeleteButton.ButtonClick += new System.EventHandler(this.MarkerDeleteButton_ButtonClick);
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.panel6);
			this.panel5.Controls.Add(this.panel8);
			this.panel5.Controls.Add(this.panel7);
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Name = "panel5";
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.commentTextBox);
			resources.ApplyResources(this.panel6, "panel6");
			this.panel6.Name = "panel6";
			// 
			// commentTextBox
			// 
			resources.ApplyResources(this.commentTextBox, "commentTextBox");
			this.commentTextBox.BackColor = global::System.Drawing.SystemColors.Control;
			this.commentTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.commentTextBox.DetectUrls = false;
			this.commentTextBox.Name = "commentTextBox";
			this.commentTextBox.ReadOnly = true;
			// 
			// panel8
			// 
			this.panel8.Controls.Add(this.authorLabel);
			resources.ApplyResources(this.panel8, "panel8");
			this.panel8.Name = "panel8";
			// 
			// authorLabel
			// 
			resources.ApplyResources(this.authorLabel, "authorLabel");
			this.authorLabel.Name = "authorLabel";
			// 
			// panel7
			// 
			this.panel7.Controls.Add(this.label2);
			this.panel7.Controls.Add(this.nextButton);
			this.panel7.Controls.Add(this.commentEditButton);
			this.panel7.Controls.Add(this.prevButton);
			this.panel7.Controls.Add(this.commentNumLabel);
			this.panel7.Controls.Add(this.commentAddButton);
			resources.ApplyResources(this.panel7, "panel7");
			this.panel7.Name = "panel7";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// nextButton
			// 
			this.nextButton.ButtonImageKey = "Cmd.Drawing.MarkerPanel.CommentNext";
			resources.ApplyResources(this.nextButton, "nextButton");
			this.nextButton.FlatStyle = false;
			this.nextButton.Name = "nextButton";
			this.nextButton.ShowImage = true;
			this.nextButton.ShowText = false;
			this.nextButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.nextButton.ButtonClick += new System.EventHandler(this.NextButton_ButtonClick);
			// 
			// commentEditButton
			// 
			resources.ApplyResources(this.commentEditButton, "commentEditButton");
			this.commentEditButton.FlatStyle = false;
			this.commentEditButton.Name = "commentEditButton";
			this.commentEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.commentEditButton.ButtonClick += new System.EventHandler(this.CommentEditButton_ButtonClick);
			// 
			// prevButton
			// 
			this.prevButton.ButtonImageKey = "Cmd.Drawing.MarkerPanel.CommentPrev";
			resources.ApplyResources(this.prevButton, "prevButton");
			this.prevButton.FlatStyle = false;
			this.prevButton.Name = "prevButton";
			this.prevButton.ShowImage = true;
			this.prevButton.ShowText = false;
			this.prevButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.prevButton.ButtonClick += new System.EventHandler(this.PrevButton_ButtonClick);
			// 
			// commentNumLabel
			// 
			resources.ApplyResources(this.commentNumLabel, "commentNumLabel");
			this.commentNumLabel.Name = "commentNumLabel";
			// 
			// commentAddButton
			// 
			resources.ApplyResources(this.commentAddButton, "commentAddButton");
			this.commentAddButton.FlatStyle = false;
			this.commentAddButton.Name = "commentAddButton";
			this.commentAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.commentAddButton.ButtonClick += new System.EventHandler(this.CommentAddButton_ButtonClick);
			// 
			// settingButton
			// 
			this.settingButton.DropDownButton = true;
			this.settingButton.FlatStyle = false;
			resources.ApplyResources(this.settingButton, "settingButton");
			this.settingButton.Name = "settingButton";
			this.settingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.settingButton.ButtonClick += new System.EventHandler(this.SettingButton_ButtonClick);
			// 
			// targetRubberButton
			// 
			this.targetRubberButton.DropDownButton = true;
			resources.ApplyResources(this.targetRubberButton, "targetRubberButton");
			this.targetRubberButton.Name = "targetRubberButton";
			this.targetRubberButton.ShowText = false;
			this.targetRubberButton.ButtonClick += new System.EventHandler(this.TargetRubberButton_ButtonClick);
			// 
			// classificationValueBox
			// 
			resources.ApplyResources(this.classificationValueBox, "classificationValueBox");
			this.classificationValueBox.Name = "classificationValueBox";
			this.classificationValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.classificationValueBox.SelectedIndexChanged += new System.EventHandler(this.ClassificationValueBox_SelectedIndexChanged);
			// 
			// classificationMenuButton
			// 
			this.classificationMenuButton.DropDownButton = true;
			this.classificationMenuButton.FlatStyle = false;
			resources.ApplyResources(this.classificationMenuButton, "classificationMenuButton");
			this.classificationMenuButton.Name = "classificationMenuButton";
			this.classificationMenuButton.ShowText = false;
			this.classificationMenuButton.ButtonClick += new System.EventHandler(this.ClassificationMenuButton_ButtonClick);
			// 
			// flatButtonAdd
			// 
			resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
			this.flatButtonAdd.FlatStyle = false;
			this.flatButtonAdd.Name = "flatButtonAdd";
			this.flatButtonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.flatButtonAdd.ButtonClick += new System.EventHandler(this.ClassificationAddButton_ButtonClick);
			// 
			// dispMarkerCheckBox
			// 
			this.dispMarkerCheckBox.Checked = true;
			this.dispMarkerCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.dispMarkerCheckBox, "dispMarkerCheckBox");
			this.dispMarkerCheckBox.Name = "dispMarkerCheckBox";
			this.dispMarkerCheckBox.UseVisualStyleBackColor = true;
			this.dispMarkerCheckBox.CheckedChanged += new System.EventHandler(this.DispMarkerCheckBox_CheckedChanged);
			// 
			// filterButton
			// 
			this.filterButton.ButtonImageKey = "InterferenceFilterExec";
			resources.ApplyResources(this.filterButton, "filterButton");
			this.filterButton.FlatStyle = false;
			this.filterButton.Name = "filterButton";
			this.filterButton.ShowImage = true;
			this.filterButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
			this.filterButton.ButtonClick += new System.EventHandler(this.FilterButton_ButtonClick);
			// 
			// tabContextMenuStrip
			// 
			this.tabContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addTabToolStripMenuItem,
            this.renameTabToolStripMenuItem,
            this.deleteTabToolStripMenuItem,
            this.moveTabPrevToolStripMenuItem,
            this.moveTabNextToolStripMenuItem});
			this.tabContextMenuStrip.Name = "tabContextMenuStrip";
			resources.ApplyResources(this.tabContextMenuStrip, "tabContextMenuStrip");
			// 
			// addTabToolStripMenuItem
			// 
			this.addTabToolStripMenuItem.Name = "addTabToolStripMenuItem";
			resources.ApplyResources(this.addTabToolStripMenuItem, "addTabToolStripMenuItem");
			this.addTabToolStripMenuItem.Click += new System.EventHandler(this.AddTabToolStripMenuItem_Click);
			// 
			// renameTabToolStripMenuItem
			// 
			this.renameTabToolStripMenuItem.Name = "renameTabToolStripMenuItem";
			resources.ApplyResources(this.renameTabToolStripMenuItem, "renameTabToolStripMenuItem");
			this.renameTabToolStripMenuItem.Click += new System.EventHandler(this.RenameTabToolStripMenuItem_Click);
			// 
			// deleteTabToolStripMenuItem
			// 
			this.deleteTabToolStripMenuItem.Name = "deleteTabToolStripMenuItem";
			resources.ApplyResources(this.deleteTabToolStripMenuItem, "deleteTabToolStripMenuItem");
			this.deleteTabToolStripMenuItem.Click += new System.EventHandler(this.DeleteTabToolStripMenuItem_Click);
			// 
			// moveTabPrevToolStripMenuItem
			// 
			this.moveTabPrevToolStripMenuItem.Name = "moveTabPrevToolStripMenuItem";
			resources.ApplyResources(this.moveTabPrevToolStripMenuItem, "moveTabPrevToolStripMenuItem");
			this.moveTabPrevToolStripMenuItem.Click += new System.EventHandler(this.MoveTabPrevToolStripMenuItem_Click);
			// 
			// moveTabNextToolStripMenuItem
			// 
			this.moveTabNextToolStripMenuItem.Name = "moveTabNextToolStripMenuItem";
			resources.ApplyResources(this.moveTabNextToolStripMenuItem, "moveTabNextToolStripMenuItem");
			this.moveTabNextToolStripMenuItem.Click += new System.EventHandler(this.MoveTabNextToolStripMenuItem_Click);
			// 
			// listContextMenuStrip
			// 
			this.listContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.moveTabToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.selectTargetEntityToolStripMenuItem});
			this.listContextMenuStrip.Name = "listContextMenuStrip";
			resources.ApplyResources(this.listContextMenuStrip, "listContextMenuStrip");
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
			this.editToolStripMenuItem.Click += new System.EventHandler(this.EditToolStripMenuItem_Click);
			// 
			// moveTabToolStripMenuItem
			// 
			this.moveTabToolStripMenuItem.Name = "moveTabToolStripMenuItem";
			resources.ApplyResources(this.moveTabToolStripMenuItem, "moveTabToolStripMenuItem");
			this.moveTabToolStripMenuItem.Click += new System.EventHandler(this.MoveTabToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
			// 
			// selectTargetEntityToolStripMenuItem
			// 
			this.selectTargetEntityToolStripMenuItem.Name = "selectTargetEntityToolStripMenuItem";
			resources.ApplyResources(this.selectTargetEntityToolStripMenuItem, "selectTargetEntityToolStripMenuItem");
			this.selectTargetEntityToolStripMenuItem.Click += new System.EventHandler(this.SelectTargetEntityToolStripMenuItem_Click);
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.classificationValueBox);
			this.panel4.Controls.Add(this.targetRubberButton);
			this.panel4.Controls.Add(this.settingButton);
			this.panel4.Controls.Add(this.filterButton);
			this.panel4.Controls.Add(this.flatButtonAdd);
			this.panel4.Controls.Add(this.classificationMenuButton);
			this.panel4.Controls.Add(this.dispMarkerCheckBox);
			this.panel4.Controls.Add(this.classificationMessageLabel);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Name = "panel4";
			// 
			// classificationMessageLabel
			// 
			resources.ApplyResources(this.classificationMessageLabel, "classificationMessageLabel");
			this.classificationMessageLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.classificationMessageLabel.Name = "classificationMessageLabel";
			// 
			// MarkerPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.panel4);
			this.Name = "MarkerPanel";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewMarkers)).EndInit();
			this.panel3.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel8.ResumeLayout(false);
			this.panel7.ResumeLayout(false);
			this.tabContextMenuStrip.ResumeLayout(false);
			this.listContextMenuStrip.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private ValueBox classificationValueBox;
		private FlatButton targetRubberButton;
		private FlatButton settingButton;
		private FlatButton classificationMenuButton;
		private FlatButton flatButtonAdd;
		private CheckBox dispMarkerCheckBox;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private Panel panel2;
		/// <summary>
		/// Bound to bindingSource, so its row order and visible rows follow the sort and filter
		/// rather than dataTable order.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridViewMarkers;
		private FlatButton markerDeleteButton;
		private FlatButton markerEditButton;
		private FlatButton markerMenuButton;
		private FlatButton markerAddButton;
		private FlatButton commentAddButton;
		private FlatButton commentEditButton;
		private Label label2;
		private Label commentNumLabel;
		private Label authorLabel;
		private FlatButton prevButton;
		private FlatButton nextButton;
		private System.Windows.Forms.ContextMenuStrip tabContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem addTabToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem renameTabToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteTabToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem moveTabPrevToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem moveTabNextToolStripMenuItem;
		private FlatButton filterButton;
		private Panel panel1;
		private System.Windows.Forms.ContextMenuStrip listContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private Panel panel3;
		private System.Windows.Forms.Label markerNumberLabel;
		private Panel panel4;
		private Panel panel5;
		private RichTextBox commentTextBox;
		private System.Windows.Forms.ToolStripMenuItem moveTabToolStripMenuItem;
		private FlatButton downButton;
		private FlatButton upButton;
		private Label classificationMessageLabel;
		private CheckBox selectAllRowsCheckBox;
		private DataGridViewCheckBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private Panel panel6;
		private Panel panel8;
		private Panel panel7;
		private System.Windows.Forms.ToolStripMenuItem selectTargetEntityToolStripMenuItem;

		#endregion

		#region 公開プロパティ

		/// <summary>
		/// Read from the document on each access, so it always reflects the management info the
		/// document currently holds.
		/// </summary>
		public MarkerManagementInfos MarkerManagementInfos
		{
			get
			{
				var infos = document.MarkerManagementInfos;
				GC.KeepAlive(this);
				return infos;
			}
		}

		/// <summary>
		/// Refills the classification box. With no classifications the box is hidden, the message
		/// label shown, and the tabs rebuilt at index 0, which leaves only the add-tab page.
		/// </summary>
		public List<string> Classifications
		{
			set
			{
				this.classificationValueBox.Items.Clear();
				this.classificationValueBox.Items.AddRange(value);

				if (value.Count >= 1)
				{
					classificationValueBox.Visible = true;
					classificationMessageLabel.Visible = false;
				}
				else
				{
					classificationValueBox.Visible = false;
					classificationMessageLabel.Visible = true;

					this.SetTabPage(0);
				}
			}
		}

		/// <summary>
		/// Text of the selected classification; the MarkerManagementInfos indexers and every
		/// classification command use it as the key.
		/// </summary>
		public string Classification
		{
			get
			{
				string classification = classificationValueBox.Value;
				GC.KeepAlive(this);
				return classification;
			}
		}

		public int ClassificationSelectedIndex
		{
			get
			{
				int index = classificationValueBox.SelectedIndex;
				GC.KeepAlive(this);
				return index;
			}
			set
			{
				classificationValueBox.SelectedIndex = value;
				GC.KeepAlive(this);
			}
		}

		public bool DispMarkerCheckBoxChecked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool check = dispMarkerCheckBox.Checked;
				GC.KeepAlive(this);
				return check;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				dispMarkerCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns the page Name, which CreateTabPage and the rename handler keep equal to the
		/// visible text; with no selected page it returns an empty string.
		/// </summary>
		public string TabName
		{
			get
			{
				string tabName;
				if (tabControl1.SelectedTab != null)
				{
					tabName = tabControl1.SelectedTab.Name;
				}
				else
				{
					tabName = "";
				}
				GC.KeepAlive(this);
				return tabName;
			}
		}

		public int TabSelectedIndex
		{
			get
			{
				int index = tabControl1.SelectedIndex;
				GC.KeepAlive(this);
				return index;
			}
			set
			{
				tabControl1.SelectedIndex = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Counts grid rows, which leaves out filtered rows, whereas SetMarkerCount shows
		/// dataTable's full count.
		/// </summary>
		public int MarkerCount
		{
			get
			{
				int count = dataGridViewMarkers.Rows.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// Stays null until a marker is added or edited.
		/// </summary>
		public MarkerAddDlg MarkerAddDlg
		{
			get
			{
				return markerAddDlg;
			}
		}

		public MarkerDispSettingsDlg MarkerDispSettingsDlg
		{
			get
			{
				return dispSettingsDlg;
			}
		}

		#endregion

		#region タブ

		/// <summary>
		/// The tool tip repeats the text so long names can still be read; the padding is scaled for
		/// the current DPI.
		/// </summary>
		TabPage CreateTabPage(string tabName, string tabText)
		{
			var tabPage = new TabPage();
			tabPage.Name = tabName;
			tabPage.Text = tabText;
			tabPage.ToolTipText = tabPage.Text;
			tabPage.Padding = Application.DpiHelper.ToDevice(new Padding(1, 3, 3, 2));
			tabPage.BackColor = System.Drawing.SystemColors.Window;

			GC.KeepAlive(this);
			return tabPage;
		}

		/// <summary>
		/// Rebuilds every page: one per tab of the current classification, then the add-tab page.
		/// init stays true during the rebuild so the add-tab dialog is not triggered and the
		/// handlers skip their document work; SelectedIndexChanged is then called directly so the
		/// list for tabIndex loads once with init cleared. tabIndex must lie within the rebuilt
		/// pages; 0 is always valid because the add page exists.
		/// </summary>
		void SetTabPage(int tabIndex)
		{
			this.init = true;

			this.tabControl1.TabPages.Clear();

			MarkerManagementClassification classification = MarkerManagementInfos[this.Classification];
			if (classification != null)
			{
				for (int i = 0; i < classification.Count; ++i)
				{
					TabPage tabPage = this.CreateTabPage(classification[i].Name, classification[i].Name);
					this.tabControl1.TabPages.Add(tabPage);
				}
			}

			// This name is how every handler tells the add page from real tabs.
			TabPage tabPage1 = this.CreateTabPage("TabPagesAdd", "");
			tabPage1.ImageIndex = 0;
			this.tabControl1.TabPages.Add(tabPage1);

			SetTabImage();

			this.tabControl1.SelectedIndex = tabIndex;
			this.init = false;

			TabControl1_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Index 0 of this list is the add-tab icon that the add page refers to through ImageIndex
		/// 0.
		/// </summary>
		void SetTabImage()
		{
			var imageList = Application.Images.CreateSmallIconList();
			System.Drawing.Image image = Application.Images.GetSmallIcon("Cmd.Parts.SpotPartsCreateDialog.AddTab");
			imageList.Images.Add(image);
			tabControl1.ImageList = imageList;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Asks for a new tab name and returns true only when a page was added; it returns false
		/// when there is no current classification or the dialog is cancelled. Existing tab names
		/// and '|' are passed to the dialog as disallowed, since '|' would break the pipe-separated
		/// command.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool AddTab()
		{
			String newName = null;

			MarkerManagementClassification classification = MarkerManagementInfos[this.Classification];
			if (classification == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			List<string> nameList = classification.GetTabList();

			newName = null;
			char[] invalidCharacters = new char[] { '|' };
			if (NameInputDialog.Show("タブの追加", "タブ名", "", nameList.ToArray(), ref newName, invalidCharacters) == DialogResult.OK)
			{
				// TabCount - 1 is the add page's index, so the new page goes just before it.
				// Example: pages [A, B, +] give 2, yielding [A, B, New, +] with New selected.
				int tabCount = this.tabControl1.TabCount - 1;
				TabPage tabPage = CreateTabPage(newName, newName);
				this.tabControl1.TabPages.Insert(tabCount, tabPage);
				this.tabControl1.SelectedIndex = tabCount;

				document.OnCommand("Cmd.Drawing.Marker.AddTab|" + Classification + "|" + newName);

				GC.KeepAlive(this);
				return true;
			}
			else
			{
				return false;
			}
		}

		#endregion

		#region リスト

		/// <summary>
		/// Does nothing under init. Otherwise the table is emptied before the CreateList and Update
		/// commands, so rows from a previous tab do not remain.
		/// </summary>
		void SetList()
		{
			if (!init)
			{
				this.dataTable.Rows.Clear();
				document.OnCommand("Cmd.Drawing.Marker.CreateList");
				document.OnCommand("Cmd.Drawing.Marker.Update");
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Joins the IDs of the selected visible rows with '|', for example "12|15"; with nothing
		/// selected it returns "-1".
		/// </summary>
		String GetSelectedIDsForCommandParam()
		{
			uint ID;
			String ids = "";

			var items = this.GetSelectedItems();
			foreach (var item in items)
			{
				if (!string.IsNullOrEmpty(ids))
				{
					ids += "|";
				}
				ID = item.ID;
				ids += ID.ToString();
			}

			if (string.IsNullOrEmpty(ids))
			{
				ids = "-1";
			}

			GC.KeepAlive(this);
			return ids;
		}

		/// <summary>
		/// Builds the add dialog in edit mode for the single selected marker and fills in its
		/// number, fields, scene, pins, targets and comments. With zero or several selected rows it
		/// returns without touching markerAddDlg, so callers then see whichever dialog was built
		/// before.
		/// </summary>
		void CreateAddDialog()
		{
			if (dataGridViewMarkers.SelectedRows.Count != 1)
			{
				GC.KeepAlive(this);
				return;
			}

			var row = dataGridViewMarkers.SelectedRows[0];

			if (row == null)
			{
				GC.KeepAlive(this);
				return;
			}

			var item = row.Cells[1].Value as MarkerItem;
			if (item == null)
			{
				GC.KeepAlive(this);
				return;
			}

			this.markerAddDlg = new MarkerAddDlg(document);

			EntityKey key = new EntityKey(item.ID);
			// The number comes from the management info for the current classification and tab,
			// not from the row's No cell.
			markerAddDlg.MarkerNo = this.MarkerManagementInfos.GetMarkerNo(Classification, TabName, key);
			markerAddDlg.MarkerID = item.ID;
			markerAddDlg.MarkerGUID = item.GUID;

			markerAddDlg.IsEditMode = true;

			markerAddDlg.Type = item.Type;
			markerAddDlg.Title = item.Title;
			markerAddDlg.ContentText = item.ContentText;
			markerAddDlg.LayoutID = item.LayoutID;

			markerAddDlg.SelectCGSceneListComboBox(item.CGSceneTabName, item.CGSceneGUID);
			markerAddDlg.UpdatePinPositionListBox();
			markerAddDlg.UpdateTargetEntityListBox();
			foreach (var comment in item.Comments)
			{
				markerAddDlg.AddList(comment);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// parameter is one of the condition names chosen in DataGridViewMarkers_MouseDown.
		/// </summary>
		void CommandMarkerCondition(uint markerID, string parameter)
		{
			document.OnCommand("Cmd.Drawing.Marker.ChangeCondition|" + markerID.ToString() + "|" + parameter);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Selects rows from start to end inclusive, in either order. Without Ctrl, rows selected
		/// earlier but outside the range are deselected; with Ctrl they stay. Example: rows 1 and 6
		/// selected, range 2..4 without Ctrl leaves 2, 3 and 4; with Ctrl it leaves 1, 2, 3, 4 and
		/// 6.
		/// </summary>
		void SelectItemsWithShiftKey(int startRowIndex, int endRowIndex, [MarshalAs(UnmanagedType.U1)] bool withCtrlKey)
		{
			if (endRowIndex < startRowIndex)
			{
				Calc.Swap(ref startRowIndex, ref endRowIndex);
			}

			var selectedRowList = new List<DataGridViewRow>();
			foreach (DataGridViewRow selectedRow in dataGridViewMarkers.SelectedRows)
			{
				selectedRowList.Add(selectedRow);
			}

			DataGridViewRow row;

			// init stops each Selected change from running SelectionChanged's document work; that
			// handler is called once at the end instead.
			this.init = true;

			for (int i = startRowIndex; i <= endRowIndex; ++i)
			{
				row = dataGridViewMarkers.Rows[i];
				selectedRowList.Remove(row);
				row.Selected = true;
			}

			if (!withCtrlKey)
			{
				foreach (var postSelectRow in selectedRowList)
				{
					postSelectRow.Selected = false;
				}
			}

			this.init = false;
			DataGridViewMarkers_SelectionChanged(this, null);
		}

		/// <summary>
		/// Toggles one row while keeping the rest of the selection. The other selected rows are
		/// saved and selected again after CurrentCell moves to the clicked row, and their IDs, plus
		/// the toggled row's, are put in bakSelMarkerIDs so EntityToFrontPinsAndBackUp treats them
		/// as already selected.
		/// </summary>
		void SelectItemsWithCtrlKey(int rowIndex)
		{
			MarkerItem markerItem, workMarkerItem;
			DataGridViewRow workGridViewRow;

			List<DataGridViewRow> selectedRowList = new List<DataGridViewRow>();
			DataGridViewRow selectedRow;

			bool thisCellSelected;

			thisCellSelected = !dataGridViewMarkers.Rows[rowIndex].Selected;
			dataGridViewMarkers.Rows[rowIndex].Selected = thisCellSelected;

			thisCellSelected = dataGridViewMarkers.Rows[rowIndex].Selected;

			init = true;

			foreach (DataGridViewRow selectedRowListItem in dataGridViewMarkers.SelectedRows)
			{
				selectedRow = selectedRowListItem;
				selectedRowList.Add(selectedRow);
			}

			if (!thisCellSelected)
			{
				markerItem = dataGridViewMarkers.Rows[rowIndex].Cells[1].Value as MarkerItem;

				if (markerItem != null)
				{
					if (!bakSelMarkerIDs.Contains(markerItem.ID))
					{
						bakSelMarkerIDs.Add(markerItem.ID);
					}
				}
			}

			// The saved rows are reselected after this so the selection survives the CurrentCell
			// move.
			dataGridViewMarkers.CurrentCell = dataGridViewMarkers.Rows[rowIndex].Cells[0];

			foreach (DataGridViewRow postSelectRow in selectedRowList)
			{
				workGridViewRow = postSelectRow;
				if (workGridViewRow.Index != rowIndex)
				{
					workMarkerItem = workGridViewRow.Cells[1].Value as MarkerItem;
					if (workMarkerItem != null)
					{
						if (!bakSelMarkerIDs.Contains(workMarkerItem.ID))
						{
							bakSelMarkerIDs.Add(workMarkerItem.ID);
						}
					}
					workGridViewRow.Selected = true;
				}
			}

			if (thisCellSelected)
			{
				markerItem = dataGridViewMarkers.Rows[rowIndex].Cells[1].Value as MarkerItem;
				if (markerItem != null)
				{
					if (!bakSelMarkerIDs.Contains(markerItem.ID))
					{
						bakSelMarkerIDs.Add(markerItem.ID);
					}
				}
			}

			// Applied last so the clicked row ends in its toggled state whatever the reselection
			// loop did.
			dataGridViewMarkers.Rows[rowIndex].Selected = thisCellSelected;

			this.init = false;
		}

		/// <summary>
		/// Tri-state mirror of the selection: all rows selected gives Checked, none gives
		/// Unchecked, anything between gives Indeterminate. Example: 4 rows with 2 selected shows
		/// Indeterminate; an empty grid is disabled and Unchecked.
		/// </summary>
		void SetSelectAllRowsCheckBox()
		{
			selectAllRowsCheckBox.Enabled = dataGridViewMarkers.Rows.Count > 0;

			bool allRowsSelected = dataGridViewMarkers.Rows.Count > 0 && dataGridViewMarkers.Rows.Count == dataGridViewMarkers.SelectedRows.Count;
			bool noRowSelected = dataGridViewMarkers.SelectedRows.Count == 0;

			if (allRowsSelected)
			{
				selectAllRowsCheckBox.CheckState = CheckState.Checked;
			}
			else if (noRowSelected)
			{
				selectAllRowsCheckBox.CheckState = CheckState.Unchecked;
			}
			else
			{
				selectAllRowsCheckBox.CheckState = CheckState.Indeterminate;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Column 3 is the ID/GUID column; its Visible flag is written only when it differs.
		/// </summary>
		void SetVisibleColumnsOfDataGridViewMarkers()
		{
			bool markerIDIsVisible = ColVisibleEntityID;
			if (dataGridViewMarkers.Columns[3].Visible != markerIDIsVisible)
			{
				dataGridViewMarkers.Columns[3].Visible = markerIDIsVisible;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Brings the pins of newly selected markers to the front, then makes bakSelMarkerIDs equal
		/// the selected IDs. Example: set {5}, rows 5 and 7 now selected: only 7 goes to
		/// EntityToFrontForPins and the set becomes {5, 7}; deselecting 5 later drops it. Before
		/// Initialize completes, it only empties the set.
		/// </summary>
		void EntityToFrontPinsAndBackUp()
		{
			if (!markerDataLoaded)
			{
				bakSelMarkerIDs.Clear();
				GC.KeepAlive(this);
				return;
			}

			MarkerItem item;

			if (dataGridViewMarkers.SelectedRows.Count > 0)
			{
				foreach (DataGridViewRow row in dataGridViewMarkers.SelectedRows)
				{
					item = row.Cells[1].Value as MarkerItem;
					if (item == null)
					{
						continue;
					}
					if (!bakSelMarkerIDs.Contains(item.ID))
					{
						document.EntityToFrontForPins(item.ID);
					}
				}
			}

			foreach (DataGridViewRow row in dataGridViewMarkers.Rows)
			{
				item = row.Cells[1].Value as MarkerItem;
				if (item == null)
				{
					continue;
				}
				if (row.Selected == false)
				{
					bakSelMarkerIDs.Remove(item.ID);
				}
				if (row.Selected == true && !bakSelMarkerIDs.Contains(item.ID))
				{
					bakSelMarkerIDs.Add(item.ID);
				}
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region 公開メソッド

		/// <summary>
		/// Fills the classification box and restores the saved classification and tab indexes,
		/// falling back to 0 when a saved index is out of range. When setting the classification
		/// index raises SelectedIndexChanged, that handler rebuilds the tabs, so the tab check sees
		/// that classification's pages. markerDataLoaded is set last, so the restoring itself is
		/// not written back to settings.
		/// </summary>
		public void Initialize()
		{
			List<string> classList = MarkerManagementInfos.GetClassificationList();
			this.Classifications = classList;

			int classIndex = document.Settings.GetInt32("MarkerPanelSettings.ClassificationSelectedIndex", 0);
			// The tab index is later checked against TabPages.Count - 1, which leaves out the add
			// page, so a saved index can only select a real tab.
			int tabIndex = document.Settings.GetInt32("MarkerPanelSettings.TabSelectedIndex", 0);

			//分類Index
			if (classIndex >= 0 && classIndex < classList.Count)
			{
				this.ClassificationSelectedIndex = classIndex;
			}
			else
			{
				this.ClassificationSelectedIndex = 0;
			}

			//タブIndex
			if ((tabIndex >= 0) && (tabIndex < (tabControl1.TabPages.Count - 1)))
			{
				this.TabSelectedIndex = tabIndex;
			}
			else
			{
				this.TabSelectedIndex = 0;
			}
			// DispMarkerCheckBox_CheckedChanged compares against this same setting, so restoring
			// it does not mark the document dirty.
			dispMarkerCheckBox.Checked = document.Settings.GetBoolean("MarkerPanel.DispMarkerCheckBox.Checked", true);

			this.markerDataLoaded = true;
		}

		/// <summary>
		/// An index of -1 means the last grid row is selected when select is true.
		/// </summary>
		public void AddList(MarkerItem addItem, int no, [MarshalAs(UnmanagedType.U1)] bool select)
		{
			this.InsertList(addItem, no, select, -1);
		}

		/// <summary>
		/// Adds one row, re-sorts by No, clears the selection and renumbers every row through
		/// UpdateList; when select is true it then selects row index, or the last row for -1, and
		/// scrolls to it. init is raised around each part so the intermediate selection changes
		/// send no document commands.
		/// </summary>
		public void InsertList(MarkerItem addItem, int no, [MarshalAs(UnmanagedType.U1)] bool select, int index)
		{
			init = true;
			dataGridViewMarkers.SuspendLayout();

			// A row added for selection gets blank filter columns; FilterSettingsDlg_DialogClosed
			// copies the display values into them before any filter is applied.
			if (select)
			{
				object[] value = { false, addItem, addItem.Condition.ToString(), addItem.ShapeType, no, addItem.Type, addItem.Title, addItem.ContentText,
					"", "", null };
				dataTable.Rows.Add(value);
			}
			else
			{
				object[] value = { false, addItem, addItem.Condition.ToString(), addItem.ShapeType, no, addItem.Type, addItem.Title, addItem.ContentText,
					addItem.Condition.ToString(), addItem.ShapeType, addItem.Type };
				dataTable.Rows.Add(value);
			}

			bindingSource.Sort = "No ASC";

			// rowCount already includes the new row: with 3 rows before the call it is 4, so index
			// -1 becomes 3.
			int rowCount = dataGridViewMarkers.Rows.Count;
			for (int i = 0; i < rowCount; ++i)
			{
				dataGridViewMarkers.Rows[i].Selected = false;
			}

			dataGridViewMarkers.ResumeLayout();
			init = false;

			UpdateList();

			{
				init = true;

				if (select && rowCount > 0)
				{
					if (index == -1)
					{
						index = rowCount - 1;
					}

					// index counts grid rows, which follow the No sort and the filter, not
					// dataTable order.
					dataGridViewMarkers.Rows[index].Selected = true;
					dataGridViewMarkers.CurrentCell = dataGridViewMarkers.Rows[index].Cells[0];
					dataGridViewMarkers.SetFirstDisplayedScrollingRowIndex(index);
				}

				init = false;
			}

			SetMarkerCount();
		}

		/// <summary>
		/// Removes the first row whose item has the same ExternalID and ID, then renumbers the rest
		/// and updates the count label; with no match only the renumbering and count refresh
		/// happen.
		/// </summary>
		public void RemoveList(MarkerItem removeItem)
		{
			init = true;
			dataGridViewMarkers.SuspendLayout();

			for (int i = 0; i < dataTable.Rows.Count; ++i)
			{
				var row = dataTable.Rows[i];
				if (row != null)
				{
					var item = row[1] as MarkerItem;
					if (item != null)
					{
						if (item.ExternalID == removeItem.ExternalID)
						{
							if (item.ID == removeItem.ID)
							{
								dataTable.Rows.Remove(row);
								break;
							}
						}
					}
				}
			}

			dataGridViewMarkers.ResumeLayout();
			init = false;

			UpdateList();

			SetMarkerCount();
		}

		/// <summary>
		/// Writes each row's No from the management info's marker number for the current
		/// classification and tab; the string is converted by the int column, and the No ASC sort
		/// reorders the grid to match.
		/// </summary>
		public void UpdateList()
		{
			init = true;
			dataGridViewMarkers.SuspendLayout();

			for (int i = 0; i < dataTable.Rows.Count; ++i)
			{
				var row = dataTable.Rows[i];
				if (row != null)
				{
					MarkerItem item = row[1] as MarkerItem;
					if (item != null)
					{
						EntityKey key = new EntityKey(item.ID);

						int no = this.MarkerManagementInfos.GetMarkerNo(Classification, TabName, key);
						row[4] = no.ToString();
					}
				}
			}

			dataGridViewMarkers.ResumeLayout();
			init = false;
		}

		/// <summary>
		/// Replaces the stored item and its display columns in the row matching ExternalID and ID;
		/// No and the filter copies are left as they were.
		/// </summary>
		public void UpdateList(MarkerItem updateItem)
		{
			init = true;
			dataGridViewMarkers.SuspendLayout();

			for (int i = 0; i < dataTable.Rows.Count; ++i)
			{
				var row = dataTable.Rows[i];
				if (row != null)
				{
					MarkerItem item = row[1] as MarkerItem;
					if (item != null)
					{
						if (item.ExternalID == updateItem.ExternalID)
						{
							if (item.ID == updateItem.ID)
							{
								row[1] = updateItem;
								row[2] = updateItem.Condition.ToString();
								row[3] = updateItem.ShapeType;
								row[5] = updateItem.Type;
								row[6] = updateItem.Title;
								row[7] = updateItem.ContentText;
								break;
							}
						}
					}
				}
			}
			dataGridViewMarkers.ResumeLayout();
			init = false;
		}

		/// <summary>
		/// Resets the viewer to "( 0 / 0 )", empty text and no author, with both arrows disabled.
		/// </summary>
		public void ClearComment()
		{
			string zero = "0";
			commentNumLabel.Text = string.Format("( {0} / {1} )", zero, zero);
			commentTextBox.Text = "";
			authorLabel.Text = string.Format("作成者 {0}", "");

			prevButton.Enabled = false;
			nextButton.Enabled = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows one comment of the single selected marker; index -1 means the last in the list.
		/// Example: 3 comments and index -1 give dispCommentIndex 2, the label "( 3 / 3 )", Prev
		/// enabled and Next disabled. A marker with no comments ends at index -1, so the cleared
		/// viewer stays as it is.
		/// </summary>
		public void UpdateComment(int index)
		{
			this.ClearComment();

			if (dataGridViewMarkers.SelectedRows == null || dataGridViewMarkers.SelectedRows.Count != 1)
			{
				GC.KeepAlive(this);
				return;
			}

			var row = dataGridViewMarkers.SelectedRows[0];

			if (row == null)
			{
				GC.KeepAlive(this);
				return;
			}

			var item = row.Cells[1].Value as MarkerItem;
			if (item == null)
			{
				GC.KeepAlive(this);
				return;
			}

			if (index == -1)
			{
				this.dispCommentIndex = item.Comments.Count - 1;
			}
			else
			{
				this.dispCommentIndex = index;
			}

			// Each arrow needs at least two comments and a neighbor on its side, which keeps Prev
			// and Next from stepping out of range.
			prevButton.Enabled = item.Comments.Count >= 2 && this.dispCommentIndex > 0;
			nextButton.Enabled = item.Comments.Count >= 2 && this.dispCommentIndex < (item.Comments.Count - 1);

			if ((this.dispCommentIndex != -1) && (this.dispCommentIndex < item.Comments.Count))
			{
				int comNo = dispCommentIndex + 1;
				commentNumLabel.Text = string.Format("( {0} / {1} )", comNo, item.Comments.Count);
				string commentText = item.Comments[this.dispCommentIndex].CommentText;
				commentTextBox.Text = commentText;
				string author = item.Comments[this.dispCommentIndex].Author;
				authorLabel.Text = string.Format("作成者 {0}", author);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The classification is set under init so its handler does not rebuild the tabs at 0;
		/// SetTabPage then builds them for tabIndex.
		/// </summary>
		public void SelectClassificationAndTab(int classificationIndex, int tabIndex)
		{
			this.init = true;
			this.ClassificationSelectedIndex = classificationIndex;
			this.init = false;

			SetTabPage(tabIndex);

			UpdateRubber();
		}

		/// <summary>
		/// Selects exactly the rows whose ID is in ids and deselects the rest; the current cell
		/// moves only when a single ID is given. selectMarkerOnDrawing is raised for the whole run
		/// so SelectionChanged adds its extra command.
		/// </summary>
		public void SelectList(List<uint> ids)
		{
			this.selectMarkerOnDrawing = true;

			this.dataGridViewMarkers.SuspendLayout();

			foreach (DataGridViewRow row in this.dataGridViewMarkers.Rows)
			{
				MarkerItem item = row.Cells[1].Value as MarkerItem;
				if (item == null)
				{
					continue;
				}
				row.Selected = ids.Contains(item.ID);
				if (row.Selected && ids.Count == 1)
				{
					this.dataGridViewMarkers.CurrentCell = row.Cells[0];
				}
			}

			this.dataGridViewMarkers.ResumeLayout();
			this.selectMarkerOnDrawing = false;
		}

		/// <summary>
		/// Does nothing when the current classification has no current tab. Otherwise it resets
		/// highlight colors, colors every entity linked to a selected marker except pin entities,
		/// redraws the rubber with the same pin set, and repaints.
		/// </summary>
		public void UpdateEntityFixColor()
		{
			if (this.MarkerManagementInfos[Classification, TabName] == null)
			{
				GC.KeepAlive(this);
				return;
			}
			MarkerPinItems pinItems = document.GetMarkerPinItems();
			document.ReSetEntityFixColor();
			foreach (var item in GetSelectedItems())
			{
				uint ID = item.ID;
				// The third argument includes rubber targets only when the display settings dialog
				// has that option checked.
				var allList = document.GetMarkerLinkedEntities(ID, true, this.MarkerDispSettingsDlg.DispTargetRubberChecked);
				foreach (var key in allList)
				{
					if (!pinItems.Contains(key))
						document.SetEntityFixColor(key.ExternalID, key.EntityID, 1003, false, true, true);
				}
			}
			UpdateRubber(pinItems);
			document.SetRedrawLayout();
			document.RedrawShading();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Takes the measure text format from the document settings; if that load fails, the
		/// application's default format at the stored index is used. Only its font family reaches
		/// the rubber.
		/// </summary>
		void UpdateRubber(MarkerPinItems pinItems)
		{
			TextFormatSetting setting = new TextFormatSetting();

			if (!setting.Load("Cmd.TextCreatePanelFormat.Measure.", document.Settings))
			{
				int number = Application.Settings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
				setting.Load("Default.TextFormatSettings." + number + ".", Application.Settings);
			}

			document.SetMarkerRubberItem(new RubberOfMarker(pinItems, setting.FamilyName));
			GC.KeepAlive(this);
		}

		public void UpdateRubber()
		{
			UpdateRubber(document.GetMarkerPinItems());
			GC.KeepAlive(this);
		}

		public void HideRubber()
		{
			document.HideRubberOfMarker(true);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Walks grid rows in display order, so the result follows the sort and leaves out filtered
		/// rows.
		/// </summary>
		public List<MarkerItem> GetSelectedItems()
		{
			MarkerItem item;
			List<MarkerItem> items = new List<MarkerItem>();

			for (int i = 0; i < this.dataGridViewMarkers.Rows.Count; ++i)
			{
				var row = this.dataGridViewMarkers.Rows[i];
				if (!row.Selected)
				{
					continue;
				}
				item = row.Cells[1].Value as MarkerItem;
				if (item == null)
				{
					continue;
				}
				items.Add(item);
			}

			GC.KeepAlive(this);
			return items;
		}

		/// <summary>
		/// offFilter true reads dataTable, every row of the tab; false reads the grid, only the
		/// rows passing the filter.
		/// </summary>
		public List<MarkerItem> GetMarkerItems([MarshalAs(UnmanagedType.U1)] bool offFilter)
		{
			List<MarkerItem> items = new List<MarkerItem>();

			if (offFilter)
			{
				MarkerItem item;
				if (dataTable != null)
				{
					for (var i = 0; i < dataTable.Rows.Count; ++i)
					{
						var row = dataTable.Rows[i];
						if (row != null)
						{
							item = row[1] as MarkerItem;
							if (item != null)
							{
								items.Add(item);
							}
						}
					}
				}
			}
			else
			{
				MarkerItem item;
				for (int i = 0; i < this.dataGridViewMarkers.Rows.Count; ++i)
				{
					item = this.dataGridViewMarkers.Rows[i].Cells[1].Value as MarkerItem;
					if (item != null)
					{
						items.Add(item);
					}
				}
			}

			GC.KeepAlive(this);
			return items;
		}

		public List<MarkerItem> GetMarkerItems()
		{
			return this.GetMarkerItems(false);
		}

		/// <summary>
		/// Returns the rows the filter hides: items present in dataTable but not in the grid.
		/// MarkerItem does not override Equals, so Contains compares references, which matches
		/// because both lists hold the same stored objects.
		/// </summary>
		public List<MarkerItem> GetFilteringItems()
		{
			List<MarkerItem> items = new List<MarkerItem>();

			var originalItems = this.GetMarkerItems(false);
			var markerItems = this.GetMarkerItems(true);
			foreach (var mi in markerItems)
			{
				if (!originalItems.Contains(mi))
				{
					items.Add(mi);
				}
			}

			GC.KeepAlive(this);
			return items;
		}

		/// <summary>
		/// Needs exactly one selected row; the dialog opens on the comment currently shown in the
		/// viewer.
		/// </summary>
		public void MarkerEdit()
		{
			if (dataGridViewMarkers.SelectedRows.Count != 1)
			{
				GC.KeepAlive(this);
				return;
			}

			this.CreateAddDialog();

			if (this.markerAddDlg != null)
			{
				this.markerAddDlg.SelectedIndex = this.dispCommentIndex;
				document.OnCommand("Doc.MarkerAddDlgShow");
				Application.MainForm.FocusToActiveDrawingPanel(false);
				GC.KeepAlive(this);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool MarkerSave()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("MarkerPanel.SaveRebroMarkerFolder");
			saveFileDialog.DefaultExt = "RebroMarker";
			saveFileDialog.FileName = StringConvert.GetUniqueFileName(
				saveFileDialog.InitialDirectory, "図面マーカー", saveFileDialog.DefaultExt, true, false);
			saveFileDialog.Filter = "図面マーカーファイル" + string.Format(" (*.{0})|*.{0}", saveFileDialog.DefaultExt);
			saveFileDialog.RestoreDirectory = true;
			if (Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}
			Application.Parameters.set_String("MarkerPanel.SaveRebroMarkerFolder",
					Path.GetDirectoryName(saveFileDialog.FileName));

			var markerSelectDialog = new MarkerSelectDialog(MarkerManagementInfos, MarkerSelectDialog.OperationType.SaveRebroMarker);

			markerSelectDialog.SetTabChecked(Classification, TabName);

			if (Application.ModalDialog.Show(markerSelectDialog, "MarkerSelectDialog.Size") != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}

			var paramString = "";

			uint entityID;
			foreach (var entityKey in markerSelectDialog.GetOutputMarkers())
			{
				entityID = entityKey.EntityID;
				paramString += "|" + entityID.ToString();
			}

			document.OnCommand("Cmd.Drawing.Marker.Save|" + saveFileDialog.FileName + paramString);
			Application.Tools.OpenExplorer(saveFileDialog.FileName);

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Non-null only while GetFullItemCollection runs; AddFullList ignores calls made at any
		/// other time.
		/// </summary>
		ItemCollection workCollection;

		/// <summary>
		/// Creates a fresh collection, runs CollectMarkerInfo while workCollection points at it so
		/// AddFullList calls can fill it, then clears the field and returns the collection.
		/// </summary>
		public ItemCollection GetFullItemCollection()
		{
			workCollection = new ItemCollection();
			workCollection.ManagementInfos = this.MarkerManagementInfos;

			document.CollectMarkerInfo();
			ItemCollection resultCollection = workCollection;

			workCollection = null;
			return resultCollection;
		}

		public void AddFullList(string classification, string tab, MarkerItem addItem, int no)
		{
			if (workCollection != null)
			{
				workCollection.Add(addItem, classification, tab, no);
			}

			GC.KeepAlive(this);
		}

		#endregion

		#region 非公開メソッド

		/// <summary>
		/// Shows dataTable's row count, which includes rows hidden by the filter.
		/// </summary>
		void SetMarkerCount()
		{
			int count = this.dataTable.Rows.Count;
			markerNumberLabel.Text = string.Format("{0} 件", count.ToString());
			GC.KeepAlive(this);
		}

		#endregion

		#region イベント ハンドラ

		/// <summary>
		/// Changing classification drops the filter and its dialog state, saves the index once
		/// loading is done, and rebuilds the tabs at 0 unless init is set.
		/// </summary>
		void ClassificationValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			tabControl1.Enabled = classificationValueBox.Items.Count > 0;

			MarkerFilterSettingsDlg.Clear();
			this.bindingSource.Filter = null;

			if (markerDataLoaded)
			{
				document.Settings.set_Int32("MarkerPanelSettings.ClassificationSelectedIndex", this.ClassificationSelectedIndex);
				document.SetDirty();
			}

			if (!init)
			{
				SetTabPage(0);
			}
		}

		void ClassificationAddButton_ButtonClick(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.Marker.AddClassification");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a fresh menu on each click: copy, rename and delete need at least one
		/// classification, sort needs two. The menu is shown at the button's bottom-left corner and
		/// then moved to drop-down bounds computed from its measured size.
		/// </summary>
		void ClassificationMenuButton_ButtonClick(object sender, EventArgs e)
		{
			int classCount = MarkerManagementInfos.GetClassificationList().Count;

			ValleLia.Forms.Controls.ContextMenuStrip menu = new ValleLia.Forms.Controls.ContextMenuStrip();
			menu.SuspendLayout();

			ValleLia.Forms.Controls.ToolStripMenuItem copyMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			copyMenuItem.Name = "分類の複写";
			copyMenuItem.Text = "分類の複写";
			copyMenuItem.Enabled = classCount > 0;
			copyMenuItem.Click += CopyClassificationToolStripMenuItem_Click;
			menu.Items.Add(copyMenuItem);

			ValleLia.Forms.Controls.ToolStripMenuItem renameMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			renameMenuItem.Name = "分類名の変更";
			renameMenuItem.Text = "分類名の変更";
			renameMenuItem.Enabled = classCount > 0;
			renameMenuItem.Click += RenameClassificationToolStripMenuItem_Click;
			menu.Items.Add(renameMenuItem);

			ValleLia.Forms.Controls.ToolStripMenuItem sortMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			sortMenuItem.Name = "分類の並び替え";
			sortMenuItem.Text = "分類の並び替え";
			sortMenuItem.Enabled = classCount > 1;
			sortMenuItem.Click += SortClassificationsToolStripMenuItem_Click;
			menu.Items.Add(sortMenuItem);

			ValleLia.Forms.Controls.ToolStripMenuItem deleteMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			deleteMenuItem.Name = "分類の削除";
			deleteMenuItem.Text = "分類の削除";
			deleteMenuItem.Enabled = classCount > 0;
			deleteMenuItem.Click += DeleteClassificationToolStripMenuItem_Click;
			menu.Items.Add(deleteMenuItem);

			menu.ResumeLayout(false);

			var cr = this.classificationMenuButton.ClientRectangle;
			System.Drawing.Rectangle rb = classificationMenuButton.RectangleToScreen(cr);
			cr = this.RectangleToClient(rb);
			var containsPoint = new System.Drawing.Point(cr.Left, cr.Bottom);
			Application.ContextMenu.Show(menu, this, containsPoint);

			var size = menu.Size;
			var rect1 = classificationMenuButton.Bounds;
			var rect2 = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect1), size);
			menu.Bounds = rect2;

			GC.KeepAlive(this);
			return;
		}

		void CopyClassificationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.Marker.CopyClassification");
			GC.KeepAlive(this);
		}

		void RenameClassificationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.Marker.RenameClassification");
			GC.KeepAlive(this);
		}

		void SortClassificationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.Marker.SortClassifications");
			GC.KeepAlive(this);
		}

		void DeleteClassificationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.Marker.DeleteClassification");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the setting and dirties the document only on a real change, so restoring the
		/// saved value causes nothing but the Update command.
		/// </summary>
		void DispMarkerCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (document.Settings.GetBoolean("MarkerPanel.DispMarkerCheckBox.Checked", true) != this.dispMarkerCheckBox.Checked)
			{
				document.Settings.set_Boolean("MarkerPanel.DispMarkerCheckBox.Checked", dispMarkerCheckBox.Checked);
				document.SetDirty();
			}
			document.OnCommand("Cmd.Drawing.Marker.Update");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A new settings dialog replaces the stored one each time and is placed in drop-down
		/// bounds under the button; when it closes, marker layers and highlight colors are
		/// refreshed.
		/// </summary>
		void TargetRubberButton_ButtonClick(object sender, EventArgs e)
		{
			this.dispSettingsDlg = new MarkerDispSettingsDlg(document);
			this.dispSettingsDlg.DialogClosed += DispSettingsDlg_DialogClosed;

			var size = this.dispSettingsDlg.Size;
			var rect1 = targetRubberButton.Bounds;
			var rect2 = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect1), size);
			dispSettingsDlg.Bounds = rect2;
			dispSettingsDlg.Show(this);	//DialogBaseとして表示したいため、ShowDialogでも表示したように見せる
		}

		void DispSettingsDlg_DialogClosed(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.Marker.DisplayMarkerLayers");
			UpdateEntityFixColor();
		}

		/// <summary>
		/// Reapplies the filter while keeping the selection of markers that stay visible; rows
		/// selected before but now hidden lose their selection, and bakSelMarkerIDs is emptied
		/// first so pin ordering starts over.
		/// </summary>
		void FilterSettingsDlg_DialogClosed(object sender, EventArgs e)
		{
			bakSelMarkerIDs.Clear();
			//フィルタ前に選択されていた行のEntityKey格納用List
			List<EntityKey> beforeFilter = new List<EntityKey>();
			//取得したアイテムがnullの時の対策
			MarkerItem item;

			foreach (DataGridViewRow row in dataGridViewMarkers.SelectedRows)
			{
				item = row.Cells[1].Value as MarkerItem;
				if (item == null)
				{
					continue;
				}
				if (row.Selected)
				{
					//フィルタ前に選択されていた行を格納しておく
					EntityKey key = new EntityKey(item.ID);
					beforeFilter.Add(key);
				}
			}

			// The display columns are copied into the filter columns before the filter is applied,
			// so the filter sees the markers' current values, including edits and new markers.
			int count = dataTable.Rows.Count;
			for (int i = 0; i < count; ++i)
			{
				var row = dataTable.Rows[i];
				if (row != null)
				{
					row[8] = row[2];
					row[9] = row[3];
					row[10] = row[5];
				}
			}

			// The filter text is used as the BindingSource row filter, evaluated over the columns
			// of dataTable.
			string filterText = filterSettingsDlg.GetFilterText();
			this.bindingSource.Filter = filterText;

			foreach (DataGridViewRow row in this.dataGridViewMarkers.Rows)
			{
				item = row.Cells[1].Value as MarkerItem;
				if (item == null)
				{
					continue;
				}
				//フィルタ後に現在行に設定されているIDから作成するEntityKey
				EntityKey nowAfterFilter = new EntityKey(item.ID);
				if (beforeFilter.Contains(nowAfterFilter))
				{
					//現在行のIDが選択行であったIDとして格納されているなら、選択に設定しなおす
					row.Selected = true;
				}
				else
				{
					//無かったら解除
					row.Selected = false;
				}
			}

			document.OnCommand("Cmd.Drawing.Marker.Update");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Collects distinct Type values from every row, including rows the current filter hides,
		/// as the choices for the filter dialog.
		/// </summary>
		void FilterButton_ButtonClick(object sender, EventArgs e)
		{
			MarkerItem item;
			List<string> types = new List<string>();

			int count = dataTable.Rows.Count;
			for (int i = 0; i < count; ++i)
			{
				var row = dataTable.Rows[i];
				if (row != null)
				{
					item = row[1] as MarkerItem;
					if (item != null)
					{
						if (types.Contains(item.Type) == false)
						{
							types.Add(item.Type);
						}
					}
				}
			}

			this.filterSettingsDlg = new MarkerFilterSettingsDlg(types);
			this.filterSettingsDlg.DialogClosed += FilterSettingsDlg_DialogClosed;

			var size = this.filterSettingsDlg.Size;
			var rect1 = filterButton.Bounds;
			var rect2 = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect1), size);
			filterSettingsDlg.Bounds = rect2;
			filterSettingsDlg.Show(this);	//DialogBaseとして表示したいため、ShowDialogでも表示したように見せる
		}

		/// <summary>
		/// Saving and spreadsheet export are enabled only when the tab has rows; both load entries
		/// are always enabled.
		/// </summary>
		void SettingButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.ContextMenuStrip menu = new ValleLia.Forms.Controls.ContextMenuStrip();
			menu.SuspendLayout();

			ValleLia.Forms.Controls.ToolStripMenuItem markerSaveMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			markerSaveMenuItem.Name = "マーカーの保存";
			markerSaveMenuItem.Text = "マーカーの保存";
			markerSaveMenuItem.Enabled = dataTable.Rows.Count > 0;
			markerSaveMenuItem.Click += MarkerSaveButton_ButtonClick;
			menu.Items.Add(markerSaveMenuItem);

			ValleLia.Forms.Controls.ToolStripMenuItem markerLoadMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			markerLoadMenuItem.Name = "マーカーの読み込み";
			markerLoadMenuItem.Text = "マーカーの読み込み";
			markerLoadMenuItem.Enabled = true;
			markerLoadMenuItem.Click += MarkerLoadButton_ButtonClick;
			menu.Items.Add(markerLoadMenuItem);

			ValleLia.Forms.Controls.ToolStripMenuItem markerSaveToExcelMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			markerSaveToExcelMenuItem.Name = "Excelファイルに保存";
			markerSaveToExcelMenuItem.Text = "Excelファイルに保存";
			markerSaveToExcelMenuItem.Enabled = dataTable.Rows.Count > 0;
			markerSaveToExcelMenuItem.Click += MarkerSaveToExcelButton_ButtonClick;
			menu.Items.Add(markerSaveToExcelMenuItem);

			ValleLia.Forms.Controls.ToolStripMenuItem markerLoadFromExcelMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			markerLoadFromExcelMenuItem.Name = "Excelファイルから読み込み";
			markerLoadFromExcelMenuItem.Text = "Excelファイルから読み込み";
			markerLoadFromExcelMenuItem.Enabled = true;
			markerLoadFromExcelMenuItem.Click += MarkerLoadFromExcelButton_ButtonClick;
			menu.Items.Add(markerLoadFromExcelMenuItem);

			menu.ResumeLayout(false);

			// ToolStripDropDownを表示するクライアント領域の相対座標(コントロールの左下)を計算
			var cr = this.settingButton.ClientRectangle;
			var rb = settingButton.RectangleToScreen(cr);
			cr = this.RectangleToClient(rb);
			var containsPoint = new System.Drawing.Point(cr.Left, cr.Bottom);

			Application.ContextMenu.Show(menu, this, containsPoint);

			var size = menu.Size;
			var rect1 = settingButton.Bounds;
			var rect2 = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect1), size);
			menu.Bounds = rect2;

			GC.KeepAlive(this);
		}

		void MarkerSaveButton_ButtonClick(object sender, EventArgs e)
		{
			this.MarkerSave();
		}

		/// <summary>
		/// After loading, the table is cleared and rebuilt with CreateList and Update, as in
		/// SetList but without its init check.
		/// </summary>
		void MarkerLoadButton_ButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = Application.Parameters.GetDirectory("MarkerPanel.SaveRebroMarkerFolder");
			openFileDialog.DefaultExt = "RebroMarker";
			openFileDialog.Filter = "図面マーカーファイル" + string.Format(" (*.{0})|*.{0}", openFileDialog.DefaultExt);
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Multiselect = false;
			openFileDialog.Title = "図面マーカーの読み込み";
			if (Application.ModalDialog.Show(openFileDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			Application.Parameters.set_String("MarkerPanel.SaveRebroMarkerFolder",
					Path.GetDirectoryName(openFileDialog.FileName));

			document.OnCommand("Cmd.Drawing.Marker.Load|" + openFileDialog.FileName);
			dataTable.Rows.Clear();
			document.OnCommand("Cmd.Drawing.Marker.CreateList");
			document.OnCommand("Cmd.Drawing.Marker.Update");

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same flow as the marker file save, with a .xlsx default and its own remembered folder;
		/// CheckExcelFileName runs when the user confirms a file name.
		/// </summary>
		void MarkerSaveToExcelButton_ButtonClick(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("MarkerPanel.SaveExcelFolder");
			saveFileDialog.DefaultExt = "xlsx";
			saveFileDialog.FileName = StringConvert.GetUniqueFileName(
				saveFileDialog.InitialDirectory, "図面マーカー", saveFileDialog.DefaultExt, true, true);
			saveFileDialog.Filter = "Microsoft Office Excel ブック" + string.Format(" (*.{0})|*.{0}", saveFileDialog.DefaultExt);
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckExcelFileName);

			if (Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}
			Application.Parameters.set_String("MarkerPanel.SaveExcelFolder",
					Path.GetDirectoryName(saveFileDialog.FileName));

			document.OnCommand("Cmd.Drawing.Marker.SaveToExcel|" + saveFileDialog.FileName);
			Application.Tools.OpenExplorer(saveFileDialog.FileName);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Loads a .xlsx file into the current tab or a new one. Existing tab names and the current
		/// tab's position go to MarkerLoadDialog. When a new tab is requested, a page is added
		/// before the add page and selected, or, with no classification at all, a classification is
		/// created under that name; the load command then uses the current Classification and
		/// TabName.
		/// </summary>
		void MarkerLoadFromExcelButton_ButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = Application.Parameters.GetDirectory("MarkerPanel.SaveExcelFolder");
			openFileDialog.DefaultExt = "xlsx";
			openFileDialog.Filter = "Microsoft Office Excel ブック" + string.Format(" (*.{0})|*.{0}", openFileDialog.DefaultExt);
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Multiselect = false;
			if (Application.ModalDialog.Show(openFileDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			List<string> excludeNameList = new List<string>();
			int count;
			string[] excludeNames = new string[0];
			int tabIndex = 0;
			int classCount = MarkerManagementInfos.GetClassificationList().Count;

			if (classCount > 0)
			{
				excludeNameList = MarkerManagementInfos[Classification].GetTabList();
				excludeNames = excludeNameList.ToArray();
				// IndexOf gives -1 when the selected page is not among the classification's tabs.
				tabIndex = excludeNameList.IndexOf(this.TabName);
			}

			MarkerLoadDialog dialog = new MarkerLoadDialog(excludeNames, tabIndex, "");

			if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			Application.Parameters.set_String("MarkerPanel.SaveExcelFolder",
					Path.GetDirectoryName(openFileDialog.FileName));

			if (dialog.IsNewTab)
			{
				if (classCount > 0)
				{
					count = tabControl1.TabCount - 1;
					TabPage tabPage = CreateTabPage(dialog.TabName, dialog.TabName);
					tabControl1.TabPages.Insert(count, tabPage);
					tabControl1.SelectedIndex = count;
					document.OnCommand("Cmd.Drawing.Marker.AddTab|" + Classification + "|" + dialog.TabName);
				}
				else
				{
					document.OnCommand("Cmd.Drawing.Marker.AddClassification|" + dialog.TabName);
				}
			}

			document.OnCommand("Cmd.Drawing.Marker.LoadFromExcel|" + openFileDialog.FileName + "|" + Classification + "|" + TabName);
			dataTable.Rows.Clear();
			document.OnCommand("Cmd.Drawing.Marker.CreateList");
			document.OnCommand("Cmd.Drawing.Marker.Update");

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The grid lives on panel2, which is moved into a newly selected page the first time that
		/// page has no controls, clearing the rows shown for the old tab. With a real tab selected
		/// (TabCount above 1) the filter is dropped and the list reloaded; with only the add page
		/// the list is disabled, Update is sent unless init is set, and the rubber redrawn.
		/// </summary>
		void TabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tabControl1.SelectedTab != null)
			{
				if (tabControl1.SelectedTab.Controls.Count == 0)
				{
					Panel panel = this.panel2;
					tabControl1.SelectedTab.Controls.Add(panel);
					dataTable.Rows.Clear();
				}
			}

			if ((tabControl1.TabCount > 1) && (tabControl1.SelectedIndex >= 0))
			{
				panel2.Enabled = true;
				filterButton.Enabled = true;

				MarkerFilterSettingsDlg.Clear();
				this.bindingSource.Filter = null;

				SetList();
			}
			else
			{
				panel2.Enabled = false;
				filterButton.Enabled = false;

				if (!init)
				{
					document.OnCommand("Cmd.Drawing.Marker.Update");
				}
				this.UpdateRubber();
			}

			this.SetMarkerCount();

			if (markerDataLoaded)
			{
				document.Settings.set_Int32("MarkerPanelSettings.TabSelectedIndex", this.TabSelectedIndex);
				document.SetDirty();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Selecting the last page, the add page, runs AddTab and cancels the switch when no tab
		/// was added. The grid hidden by Deselecting is then shown again and the selection state
		/// refreshed.
		/// </summary>
		void TabControl1_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (!init)
			{
				if (this.tabControl1.TabCount > 0 && this.tabControl1.TabCount - 1 == e.TabPageIndex)
				{
					e.Cancel = !AddTab();
				}

				dataGridViewMarkers.Visible = true;
				selectAllRowsCheckBox.Visible = true;
				dataGridViewMarkers.Update();
				dataGridViewMarkers.Invalidate();
				SetMarkerCount();
				this.DataGridViewMarkers_SelectionChanged(this, null);
			}
		}

		/// <summary>
		/// Hides the grid and disables the row and comment controls while pages switch, so nothing
		/// acts on the old tab's rows.
		/// </summary>
		void TabControl1_Deselecting(object sender, TabControlCancelEventArgs e)
		{
			if (!init)
			{
				this.dataGridViewMarkers.Visible = false;
				this.markerNumberLabel.Text = string.Format("{0} 件", "0");
				markerEditButton.Enabled = false;
				markerDeleteButton.Enabled = false;

				selectAllRowsCheckBox.Visible = false;
				commentAddButton.Enabled = false;
				commentEditButton.Enabled = false;
				upButton.Enabled = false;
				downButton.Enabled = false;
				selectAllRowsCheckBox.Enabled = false;
				selectAllRowsCheckBox.CheckState = CheckState.Unchecked;
				this.ClearComment();
			}
		}

		/// <summary>
		/// A right click finds the real tab under the pointer; the add page is passed over, so
		/// pointing at it runs the loop to TabCount and shows no menu. Prev is disabled on the
		/// first tab and Next on the last real tab, TabCount - 2, and the index rides in the menu's
		/// Tag. A left click on the add page when it is the only page calls AddTab directly, since
		/// an already selected page raises no Selecting.
		/// </summary>
		void TabControl1_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				var p = e.Location;
				int clickedTabIndex = 0;
				for (; clickedTabIndex < this.tabControl1.TabCount; ++clickedTabIndex)
				{
					System.Drawing.Rectangle r = tabControl1.GetTabRect(clickedTabIndex);
					if (r.Contains(p))
					{
						if (tabControl1.TabPages[clickedTabIndex].Name != "TabPagesAdd")
						{
							break;
						}

					}
				}

				if (clickedTabIndex < this.tabControl1.TabCount)
				{
					moveTabPrevToolStripMenuItem.Enabled = clickedTabIndex != 0;
					moveTabNextToolStripMenuItem.Enabled = clickedTabIndex != tabControl1.TabCount - 2;
					tabContextMenuStrip.Tag = clickedTabIndex;
					tabContextMenuStrip.Show(tabControl1, p);
				}
			}
			else
			{
				if (tabControl1.TabPages.Count == 1)
				{
					if (tabControl1.TabPages[0].Name == "TabPagesAdd")
					{
						var p = e.Location;
						System.Drawing.Rectangle r = tabControl1.GetTabRect(0);
						if (r.Contains(p))
						{
							this.AddTab();
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		void AddTabToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.AddTab();
		}

		/// <summary>
		/// Renames the tab stored in Tag; the old name is removed from the taken names so it may be
		/// kept. Text and Name change together, which keeps TabName equal to the visible text, and
		/// the command identifies the tab by position, not by its old name.
		/// </summary>
		void RenameTabToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int tabIndex;

			if (tabContextMenuStrip.Tag.GetType() != typeof(int))
			{
				GC.KeepAlive(this);
				return;
			}
			tabIndex = (int)tabContextMenuStrip.Tag;

			if (tabIndex >= 0 && tabIndex < tabControl1.TabCount - 1)
			{
				String newName = null;
				String oldName = tabControl1.TabPages[tabIndex].Text;

				List<string> nameList = MarkerManagementInfos[Classification].GetTabList();
				nameList.Remove(oldName);

				newName = null;
				char[] invalidCharacters = new char[] { '|' };
				if (NameInputDialog.Show("タブ名の変更", "タブ名", oldName, nameList.ToArray(), ref newName, invalidCharacters) == DialogResult.OK)
				{
					tabControl1.TabPages[tabIndex].Text = newName;
					tabControl1.TabPages[tabIndex].Name = newName;

					document.OnCommand("Cmd.Drawing.Marker.RenameTab|" + Classification + "|" + tabIndex.ToString() + "|" + newName);
				}

				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Asks for confirmation, then selects a neighbor before removing the page: the next tab
		/// when the first is deleted, otherwise the one before, or index 0 when only one real tab
		/// exists. Example: with [A, B, C, +], deleting B selects A; deleting A selects B, which
		/// becomes index 0 after removal. The removal runs under init.
		/// </summary>
		void DeleteTabToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int tabIndex;

			if (tabControl1.TabCount <= 1)
			{
				GC.KeepAlive(this);
				return;
			}

			if (tabContextMenuStrip.Tag.GetType() != typeof(int))
			{
				GC.KeepAlive(this);
				return;
			}
			tabIndex = (int)tabContextMenuStrip.Tag;

			if (tabIndex >= 0 && tabIndex < tabControl1.TabCount - 1)
			{
				DialogResult result = Application.MessageBox.Show("タブを削除しますか？\n削除するとタブに登録されている図面マーカーも削除されます。", "タブの削除", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
				if (result == DialogResult.No)
				{
					GC.KeepAlive(this);
					return;
				}

				if (tabControl1.TabCount >= 3)
				{
					int newIndex;
					if (tabIndex == 0)
					{
						newIndex = 1;
					}
					else
					{
						newIndex = tabIndex - 1;
					}

					tabControl1.SelectedIndex = newIndex;
				}
				else
				{
					tabControl1.SelectedIndex = 0;
				}

				this.init = true;
				tabControl1.TabPages.RemoveAt(tabIndex);
				this.init = false;

				document.OnCommand("Cmd.Drawing.Marker.RemoveTab|" + Classification + "|" + tabIndex.ToString());

				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Moves the tab one place left by removing and reinserting it under init, then selects it
		/// and sends the old and new index, so tab 2 gives "...MoveTab|&lt;class&gt;|2|1". The
		/// range check refuses the first tab and the add page.
		/// </summary>
		void MoveTabPrevToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (tabContextMenuStrip.Tag.GetType() != typeof(int))
			{
				GC.KeepAlive(this);
			}
			else
			{
				int tabIndex = (int)tabContextMenuStrip.Tag;

				if (tabIndex > 0 && tabIndex < tabControl1.TabCount - 1)
				{
					int count;
					TabPage tabPage = tabControl1.TabPages[tabIndex];
					this.init = true;
					tabControl1.TabPages.RemoveAt(tabIndex);
					count = tabIndex - 1;
					tabControl1.TabPages.Insert(count, tabPage);
					this.init = false;

					tabControl1.SelectedIndex = count;
					document.OnCommand("Cmd.Drawing.Marker.MoveTab|" + Classification + "|" + tabIndex.ToString() + "|" + count.ToString());

					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Mirror of the move-left handler; the upper bound TabCount - 2 keeps the last real tab
		/// from passing the add page.
		/// </summary>
		void MoveTabNextToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (tabContextMenuStrip.Tag.GetType() != typeof(int))
			{
				GC.KeepAlive(this);
			}
			else
			{
				int tabIndex = (int)tabContextMenuStrip.Tag;

				if (tabIndex >= 0 && tabIndex < tabControl1.TabCount - 2)
				{
					int count;
					TabPage tabPage = tabControl1.TabPages[tabIndex];
					this.init = true;
					tabControl1.TabPages.RemoveAt(tabIndex);
					count = tabIndex + 1;
					tabControl1.TabPages.Insert(count, tabPage);
					this.init = false;

					tabControl1.SelectedIndex = count;
					document.OnCommand("Cmd.Drawing.Marker.MoveTab|" + Classification + "|" + tabIndex.ToString() + "|" + count.ToString());

					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Opens a new add dialog in non-edit mode and runs AddMarker; if MarkerID is still 0
		/// afterwards the flow stops there. With one row selected, that row's marker number is
		/// given to the dialog before it is shown.
		/// </summary>
		void MarkerAddButton_ButtonClick(object sender, EventArgs e)
		{
			MarkerItem item;

			this.markerAddDlg = new MarkerAddDlg(document);
			markerAddDlg.IsEditMode = false;
			document.OnCommand("Cmd.Drawing.Marker.AddMarker");

			if (markerAddDlg.MarkerID == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			if (dataGridViewMarkers.SelectedRows.Count == 1)
			{
				var selectRow = dataGridViewMarkers.SelectedRows[0];
				if (selectRow != null)
				{
					item = selectRow.Cells[1].Value as MarkerItem;
					if (item != null)
					{
						EntityKey key = new EntityKey(item.ID);
						markerAddDlg.MarkerNo = this.MarkerManagementInfos.GetMarkerNo(Classification, TabName, key);
					}
				}
			}

			this.UpdateRubber();
			document.OnCommand("Doc.MarkerAddDlgShow");
			Application.MainForm.FocusToActiveDrawingPanel(false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copy needs a selection and adding from scenes needs at least one scene from the
		/// document; bulk placement is always enabled.
		/// </summary>
		void MarkerMenuButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.ContextMenuStrip menu = new ValleLia.Forms.Controls.ContextMenuStrip();
			menu.SuspendLayout();

			ValleLia.Forms.Controls.ToolStripMenuItem markerCopyMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			markerCopyMenuItem.Name = "複写";
			markerCopyMenuItem.Text = "複写";
			markerCopyMenuItem.Enabled = dataGridViewMarkers.SelectedRows != null && dataGridViewMarkers.SelectedRows.Count > 0;
			markerCopyMenuItem.Click += MarkerCopyButton_ButtonClick;
			menu.Items.Add(markerCopyMenuItem);

			bool hasScenes = document.GetCGScenesForMarker().Count > 0;
			ValleLia.Forms.Controls.ToolStripMenuItem markerAddFromSceneMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			markerAddFromSceneMenuItem.Name = "シーンから追加";
			markerAddFromSceneMenuItem.Text = "CGシーンから追加";
			markerAddFromSceneMenuItem.Click += MarkerAddFromSceneButton_ButtonClick;
			markerAddFromSceneMenuItem.Enabled = hasScenes;
			menu.Items.Add(markerAddFromSceneMenuItem);

			ValleLia.Forms.Controls.ToolStripMenuItem markerBulkPlacementMenuItem = new ValleLia.Forms.Controls.ToolStripMenuItem();
			markerBulkPlacementMenuItem.Name = "マーカーの一括追加";
			markerBulkPlacementMenuItem.Text = "マーカーの一括追加";
			markerBulkPlacementMenuItem.Click += MarkerBulkPlacementButton_ButtonClick;
			menu.Items.Add(markerBulkPlacementMenuItem);

			menu.ResumeLayout(false);

			// ToolStripDropDownを表示するクライアント領域の相対座標(コントロールの左下)を計算
			var cr = this.markerMenuButton.ClientRectangle;
			var rb = markerMenuButton.RectangleToScreen(cr);
			cr = this.RectangleToClient(rb);
			var containsPoint = new System.Drawing.Point(cr.Left, cr.Bottom);

			Application.ContextMenu.Show(menu, this, containsPoint);
		}

		/// <summary>
		/// The number sent before the IDs is the current row's position plus one, or the row count
		/// when there is no current cell; current row 2 gives "CopyMarker|3|&lt;ids&gt;".
		/// </summary>
		void MarkerCopyButton_ButtonClick(object sender, EventArgs e)
		{
			int count;

			if (this.dataGridViewMarkers.CurrentCell != null)
			{
				count = this.dataGridViewMarkers.CurrentCell.RowIndex + 1;
			}
			else
			{
				count = dataTable.Rows.Count;
			}

			document.OnCommand("Cmd.Drawing.Marker.CopyMarker|" + count.ToString() +
				"|" + this.GetSelectedIDsForCommandParam());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds scene and camera pairs for the checked scenes, all joined by '|', so two scenes
		/// give "s1|c1|s2|c2". Any '|' inside the camera text is replaced first so the pairs stay
		/// aligned.
		/// </summary>
		void MarkerAddFromSceneButton_ButtonClick(object sender, EventArgs e)
		{
			String paramString;
			MarkerAddFromSceneDlg dialog = new MarkerAddFromSceneDlg(document.GetCGScenesForMarker());

			if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			if (dialog.GetCheckedScenes().Count < 1)
			{
				GC.KeepAlive(this);
				return;
			}

			paramString = "";

			foreach (var sceneInfo in dialog.GetCheckedScenes())
			{
				if (!string.IsNullOrEmpty(paramString))
				{
					paramString += "|";
				}
				paramString += sceneInfo.Item1 + "|";
				var cameraInfo = sceneInfo.Item3.Replace("|", ReplaceTextForVerticalBar);
				paramString += cameraInfo;
			}

			document.OnCommand("Cmd.Drawing.Marker.AddMarkerFromCGScene|" + paramString);
			this.UpdateRubber();
		}

		void MarkerBulkPlacementButton_ButtonClick(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.MarkerBulkPlacement");
			GC.KeepAlive(this);
		}

		void MarkerEditButton_ButtonClick(object sender, EventArgs e)
		{
			this.MarkerEdit();
		}

		/// <summary>
		/// Sends every selected ID in one DeleteMarker command; no rows are removed here.
		/// </summary>
		void MarkerDeleteButton_ButtonClick(object sender, EventArgs e)
		{
			if (dataGridViewMarkers.SelectedRows.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			document.OnCommand("Cmd.Drawing.Marker.DeleteMarker|" + this.GetSelectedIDsForCommandParam());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// AutoCheck is off, so the state is flipped here: Checked becomes Unchecked, while
		/// Unchecked and Indeterminate become Checked. Rows are then all selected or all cleared
		/// under init, followed by one SelectionChanged call.
		/// </summary>
		void SelectAllRowsCheckBox_Click(object sender, EventArgs e)
		{
			if (selectAllRowsCheckBox.CheckState == CheckState.Checked)
			{
				selectAllRowsCheckBox.CheckState = CheckState.Unchecked;
			}
			else
			{
				selectAllRowsCheckBox.CheckState = CheckState.Checked;
			}

			bool select = selectAllRowsCheckBox.CheckState == CheckState.Checked ? true : false;

			init = true;
			foreach (DataGridViewRow row in dataGridViewMarkers.Rows)
			{
				if (row.Selected == select)
				{
					continue;
				}
				row.Selected = select;
			}
			init = false;
			DataGridViewMarkers_SelectionChanged(this, null);
		}

		/// <summary>
		/// Left clicks hit-test the three condition buttons of visible rows with the same geometry
		/// as CellPainting. Example with 20-pixel images and cell right edge R: OK spans R-65 to
		/// R-45, NG R-45 to R-25, Confirmed R-25 to R-5, all starting 10 pixels below the cell top.
		/// Clicking the active condition does nothing; another button sends ChangeCondition. Any
		/// other mouse button shows the list menu unless the pointer is on a column header.
		/// </summary>
		void DataGridViewMarkers_MouseDown(object sender, MouseEventArgs e)
		{
			if (dataGridViewMarkers.Rows.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			if (e.Button == MouseButtons.Left)
			{
				System.Drawing.Image okImage = ConditionImage(ButtonImageOK_ON);
				System.Drawing.Image ngImage = ConditionImage(ButtonImageNG_ON);
				System.Drawing.Image confirmedImage = ConditionImage(ButtonImageConfirmed_ON);

				// Starts at the first visible row, since rows scrolled above cannot be under the
				// pointer.
				int rowIndex = dataGridViewMarkers.FirstDisplayedScrollingRowIndex;
				for (; rowIndex < dataGridViewMarkers.Rows.Count; ++rowIndex)
				{
					MarkerItem item = dataGridViewMarkers.Rows[rowIndex].Cells[1].Value as MarkerItem;
					if (item != null)
					{
						var rect = dataGridViewMarkers.GetCellDisplayRectangle(2, rowIndex, false);
						int vertical = rect.Top + 10;
						int rightmostMargin = -5 - okImage.Width - ngImage.Width - confirmedImage.Width;
						int horizontal = rect.Right + rightmostMargin;
						System.Drawing.Rectangle okRect = new System.Drawing.Rectangle(horizontal, vertical, okImage.Width, okImage.Height);

						vertical = rect.Top + 10;
						rightmostMargin = -5 - ngImage.Width - confirmedImage.Width;
						horizontal = rect.Right + rightmostMargin;
						System.Drawing.Rectangle ngRect = new System.Drawing.Rectangle(horizontal, vertical, ngImage.Width, ngImage.Height);

						vertical = rect.Top + 10;
						rightmostMargin = -5 - confirmedImage.Width;
						horizontal = rect.Right + rightmostMargin;
						System.Drawing.Rectangle confirmedRect = new System.Drawing.Rectangle(horizontal, vertical, confirmedImage.Width, confirmedImage.Height);

						string condition = null;

						if (okRect.Contains(e.Location))
						{
							condition = "OK";
						}
						else if (ngRect.Contains(e.Location))
						{
							condition = "NG";
						}
						else if (confirmedRect.Contains(e.Location))
						{
							condition = "Confirmed";
						}

						if (!string.IsNullOrEmpty(condition))
						{
							if (condition == item.Condition.ToString())
							{
								GC.KeepAlive(this);
								return;
							}

							this.CommandMarkerCondition(item.ID, condition);
							GC.KeepAlive(this);
							return;
						}
					}
				}
			}
			else
			{
				var p = e.Location;
				foreach (DataGridViewColumn column in dataGridViewMarkers.Columns)
				{
					DataGridViewHeaderCell headerCell = column.HeaderCell;
					if (headerCell != null)
					{
						var rect = dataGridViewMarkers.GetCellDisplayRectangle(headerCell.ColumnIndex, headerCell.RowIndex, false);
						if (rect.Contains(p))
						{
							GC.KeepAlive(this);
							return;
						}
					}
				}

				bool selectedOnlyOne = dataGridViewMarkers.SelectedRows.Count == 1;
				bool isSelected = dataGridViewMarkers.SelectedRows.Count > 0;

				this.editToolStripMenuItem.Enabled = selectedOnlyOne;

				// A TabCount of 3 or more means at least two real tabs plus the add page, so there
				// is another tab to move markers to.
				if (isSelected && tabControl1.TabCount >= 3)
				{
					moveTabToolStripMenuItem.Enabled = true;
				}
				else
				{
					moveTabToolStripMenuItem.Enabled = false;
				}
				this.deleteToolStripMenuItem.Enabled = isSelected;
				this.selectTargetEntityToolStripMenuItem.Enabled = isSelected;

				listContextMenuStrip.Show(dataGridViewMarkers, p);
			}

			GC.KeepAlive(this);
		}

		void DataGridViewMarkers_MouseUp(object sender, MouseEventArgs e)
		{
			dataGridViewMarkers.Update();
			dataGridViewMarkers.Invalidate();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Paints every body cell itself and marks it handled. The highlight and the column 0 check
		/// both follow row selection, but while init is set every cell paints as unselected.
		/// </summary>
		void DataGridViewMarkers_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
			{
				MarkerItem item;
				System.Drawing.Font font;
				int margin;	// 罫線の幅を考慮した描画開始位置のコントロールの端からのマージン

				System.Drawing.Color backColor;
				var selected = false;
				if (!init)
				{
					selected = (e.State & DataGridViewElementStates.Selected) != 0;
					if (selected)
					{
						backColor = System.Drawing.Color.FromArgb(210, 255, 255);
					}
					else
					{
						backColor = dataGridViewMarkers.BackColor;
					}
				}
				else
				{
					backColor = dataGridViewMarkers.BackColor;
				}

				//SolidBrush選択していない行の背景色
				using (var unSelectedBackColor = new System.Drawing.SolidBrush(backColor))
				{
					var r = e.CellBounds;
					e.Graphics.FillRectangle(unSelectedBackColor, r);
				}

				margin = Application.DpiHelper.ToDevice(2);
				font = dataGridViewMarkers.Font;
				item = e.Value as MarkerItem;

				if (e.ColumnIndex == 0)//チェック
				{
					System.Drawing.Rectangle r = e.CellBounds;
					r.Y += margin;
					r.Height = Application.DpiHelper.ToDevice(17);
					CheckState check = selected ? CheckState.Checked : CheckState.Unchecked;
					ValleLia.Forms.ControlPaint.DrawCheckBox(e.Graphics, r, check, ValleLia.Forms.ButtonState.Normal);
				}
				else if (e.ColumnIndex == 1)//ラベル＆タイトル＆コメント
				{
					if (item != null)
					{
						System.Drawing.Rectangle r = e.CellBounds;
						r.X += margin;
						r.Y += margin;
						r.Width -= margin;
						r.Height = Application.DpiHelper.ToDevice(17);

						//ラベル
						System.Drawing.FontStyle fontStyle = font.Style | System.Drawing.FontStyle.Bold;
						System.Drawing.Font labelFont = new System.Drawing.Font(font.FontFamily, font.Size, fontStyle);
						EntityKey key = new EntityKey(item.ID);
						int no = this.MarkerManagementInfos.GetMarkerNo(Classification, TabName, key);

						string typeString = item.Type;
						// Label line: the number padded to 3 characters, an ideographic space,
						// then the type, so number 7 with type "A" gives "7  " + U+3000 + "A".
						string txt = string.Concat(no.ToString().PadRight(3), "\u3000", typeString);
						System.Drawing.Color foreColor = System.Drawing.Color.Blue;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, txt, labelFont, r, foreColor, backColor);
						r.Y += r.Height;
						labelFont.Dispose();

						//タイトル
						fontStyle = font.Style | System.Drawing.FontStyle.Bold;
						// The title is drawn bold and one point larger than the grid font.
						float titleSize = font.Size + 1.0f;
						System.Drawing.Font titleFont = new System.Drawing.Font(font.FontFamily, titleSize, fontStyle);
						foreColor = System.Drawing.Color.Black;
						string title = item.Title;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, title, titleFont, r, foreColor, backColor);
						r.Y += r.Height;
						titleFont.Dispose();

						//テキスト
						r.Height = Application.DpiHelper.ToDevice(15);
						foreColor = System.Drawing.Color.Black;
						string contentText = item.ContentText;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, contentText, font, r, foreColor, backColor);
						r.Y += r.Height;
					}
				}
				else if (e.ColumnIndex == 2) //判定
				{
					if (item != null)
					{
						System.Drawing.Image okImage;
						System.Drawing.Image ngImage;
						System.Drawing.Image confirmedImage;

						// Only the button for the item's current condition uses its ON image.
						if (item.Condition == MarkerComment.ConditionTypes.OK)
						{
							okImage = ConditionImage(ButtonImageOK_ON);
						}
						else
						{
							okImage = ConditionImage(ButtonImageOK_OFF);
						}

						if (item.Condition == MarkerComment.ConditionTypes.NG)
						{
							ngImage = ConditionImage(ButtonImageNG_ON);
						}
						else
						{
							ngImage = ConditionImage(ButtonImageNG_OFF);
						}

						if (item.Condition == MarkerComment.ConditionTypes.Confirmed)
						{
							confirmedImage = ConditionImage(ButtonImageConfirmed_ON);
						}
						else
						{
							confirmedImage = ConditionImage(ButtonImageConfirmed_OFF);
						}

						System.Drawing.Rectangle okRect = new System.Drawing.Rectangle();
						System.Drawing.Rectangle ngRect = new System.Drawing.Rectangle();
						System.Drawing.Rectangle confirmedRect = new System.Drawing.Rectangle();
						System.Drawing.Rectangle rect = e.CellBounds;
						var cb = e.CellBounds;
						int vertical = rect.Top + 10;
						// The buttons sit right-aligned with a 5-pixel right margin;
						// DataGridViewMarkers_MouseDown repeats these sums, so both must change
						// together.
						int rightmostMargin = -5 - okImage.Width - ngImage.Width - confirmedImage.Width;
						int horizontal = cb.Right + rightmostMargin;
						okRect = new System.Drawing.Rectangle(horizontal, vertical, okImage.Width, okImage.Height);
						e.Graphics.DrawImage(okImage, okRect);

						rect = e.CellBounds;
						cb = e.CellBounds;
						vertical = rect.Top + 10;
						rightmostMargin = -5 - ngImage.Width - confirmedImage.Width;
						horizontal = cb.Right + rightmostMargin;
						ngRect = new System.Drawing.Rectangle(horizontal, vertical, ngImage.Width, ngImage.Height);
						e.Graphics.DrawImage(ngImage, ngRect);

						rect = e.CellBounds;
						cb = e.CellBounds;
						vertical = rect.Top + 10;
						rightmostMargin = -5 - confirmedImage.Width;
						horizontal = cb.Right + rightmostMargin;
						confirmedRect = new System.Drawing.Rectangle(horizontal, vertical, confirmedImage.Width, confirmedImage.Height);
						e.Graphics.DrawImage(confirmedImage, confirmedRect);
					}
				}
				else if (e.ColumnIndex == 3)//図面ID
				{
					if (item != null)
					{
						// ID and GUID are drawn on two lines of 15 device pixels each.
						System.Drawing.Rectangle r = e.CellBounds;
						r.X += margin;
						r.Y += margin;
						r.Width -= margin;
						r.Height = Application.DpiHelper.ToDevice(15);

						System.Drawing.Color foreColor = System.Drawing.Color.Black;
						uint id = item.ID;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, id.ToString(), font, r, foreColor, backColor);
						r.Y += r.Height;

						foreColor = System.Drawing.Color.Black;
						string guid = item.GUID;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, guid, font, r, foreColor, backColor);
						r.Y += r.Height;
					}
				}

				e.Handled = true;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Runs on every selection change, including the direct calls made after batch changes.
		/// Edit and the comment buttons need exactly one row, delete needs any; Up needs a single
		/// selection below row 0, Down one above the last row. Document commands are sent only when
		/// init is clear.
		/// </summary>
		void DataGridViewMarkers_SelectionChanged(object sender, EventArgs e)
		{
			this.EntityToFrontPinsAndBackUp();

			bool selectedOnlyOne = dataGridViewMarkers.SelectedRows.Count == 1;
			bool isSelected = dataGridViewMarkers.SelectedRows.Count > 0;

			markerEditButton.Enabled = selectedOnlyOne;
			markerDeleteButton.Enabled = isSelected;

			commentAddButton.Enabled = selectedOnlyOne;
			commentEditButton.Enabled = selectedOnlyOne;

			if (selectedOnlyOne && (dataGridViewMarkers.Rows.Count >= 2) && (dataGridViewMarkers.SelectedRows[0].Index > 0))
			{
				upButton.Enabled = true;
			}
			else
			{
				upButton.Enabled = false;
			}

			if (selectedOnlyOne && (dataGridViewMarkers.Rows.Count >= 2))
			{
				int count = dataGridViewMarkers.Rows.Count - 1;
				if (dataGridViewMarkers.SelectedRows[0].Index < count)
				{
					downButton.Enabled = true;
				}
				else
				{
					downButton.Enabled = false;
				}
			}
			else
			{
				downButton.Enabled = false;
			}

			SetSelectAllRowsCheckBox();

			UpdateComment(-1);

			if (!init)
			{
				if (dispMarkerCheckBox.Checked == false)
				{
					document.OnCommand("Cmd.Drawing.Marker.Update");
				}
				document.OnCommand("Cmd.Drawing.Marker.DisplayMarkerLayers");
				UpdateEntityFixColor();
				if (selectMarkerOnDrawing)
				{
					if (dataGridViewMarkers.SelectedRows.Count > 0)
					{
						document.OnCommand("Cmd.Operation.Last");
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Column 0 clicks bypass normal grid selection: Shift selects from the current row, or row
		/// 0, to the clicked row, with Ctrl also held keeping other rows; a plain click toggles
		/// only that row.
		/// </summary>
		void DataGridViewMarkers_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			//マーカー一覧でのチェック選択
			if (e.RowIndex >= 0)
			{
				if (e.RowIndex < dataGridViewMarkers.Rows.Count && e.Button == MouseButtons.Left)
				{
					if (e.ColumnIndex == 0)
					{
						if (Control.ModifierKeys.HasFlag(Keys.Shift))
						{
							int startRowIndex;
							if (dataGridViewMarkers.CurrentCell != null)
							{
								startRowIndex = dataGridViewMarkers.CurrentCell.RowIndex;
							}
							else
							{
								startRowIndex = 0;
							}

							SelectItemsWithShiftKey(startRowIndex, e.RowIndex, Control.ModifierKeys.HasFlag(Keys.Control));
						}
						else
						{
							SelectItemsWithCtrlKey(e.RowIndex);
						}
					}
					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Sends the marker's Action command, then calls HideRubberOfMarker with false, the
		/// opposite argument to HideRubber.
		/// </summary>
		void DataGridViewMarkers_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			MarkerItem item = dataGridViewMarkers.Rows[e.RowIndex].Cells[1].Value as MarkerItem;
			if (item == null)
			{
				GC.KeepAlive(this);
				return;
			}

			uint ID = item.ID;
			document.OnCommand("Cmd.Drawing.Marker.Action|" + ID.ToString());
			document.HideRubberOfMarker(false);
			GC.KeepAlive(this);
		}

		void EditToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MarkerEdit();
		}

		/// <summary>
		/// Moves the selected markers to a tab picked from the real page names, then switches to
		/// that tab and selects the same IDs there. Cancelling or picking the current tab does
		/// nothing.
		/// </summary>
		void MoveTabToolStripMenuItem_Click(object sender, EventArgs e)
		{
			List<uint> ids = new List<uint>();

			foreach (var item in this.GetSelectedItems())
			{
				ids.Add(item.ID);
			}

			StringCollection tabList = new StringCollection();

			for (int i = 0; i < tabControl1.TabPages.Count; ++i)
			{
				var tabPage = tabControl1.TabPages[i];
				if (tabPage.Name != "TabPagesAdd")
				{
					tabList.Add(tabPage.Name);
				}
			}

			MarkerItemMoveTabDialog dialog = new MarkerItemMoveTabDialog(tabList, tabControl1.SelectedTab.Name);

			if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			if (dialog.TabName == tabControl1.SelectedTab.Name)
			{
				GC.KeepAlive(this);
				return;
			}

			document.OnCommand("Cmd.Drawing.Marker.MoveTabMarker|" + tabControl1.SelectedTab.Name +
				"|" + dialog.TabName);

			// IndexOfKey looks the page up by Name; when it is not found the view stays on the old
			// tab.
			int newIndex = tabControl1.TabPages.IndexOfKey(dialog.TabName);
			if (newIndex >= 0)
			{
				tabControl1.SelectedIndex = newIndex;
				SelectList(ids);
			}
		}

		void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (dataGridViewMarkers.SelectedRows.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			document.OnCommand("Cmd.Drawing.Marker.DeleteMarker|" + this.GetSelectedIDsForCommandParam());
			GC.KeepAlive(this);
		}

		void SelectTargetEntityToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (dataGridViewMarkers.SelectedRows.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			document.OnCommand("Cmd.Drawing.Marker.SelectTargetEntity|" + this.GetSelectedIDsForCommandParam());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// e.Manually stops the grid from moving rows itself; the document reorders through
		/// InsertMarker and RowsMoveInserted refreshes afterwards. Only the first dragged row is
		/// used. Moving down lowers the target by one because the source row leaves the list: from
		/// 1 to target 4 sends 3, while from 3 to target 1 sends 1.
		/// </summary>
		void DataGridViewMarkers_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			e.Manually = true;
			bakSelMarkerIDs.Clear();

			int moveTo;
			int moveFrom = e.RowIndexes[0];
			moveTo = e.TargetRowIndex;
			if (moveFrom < moveTo)
			{
				moveTo += -1;
			}

			if (moveFrom == moveTo)
			{
				GC.KeepAlive(this);
				return;
			}

			MarkerItem item = dataGridViewMarkers.Rows[moveFrom].Cells[1].Value as MarkerItem;
			if (item == null)
			{
				GC.KeepAlive(this);
				return;
			}

			document.OnCommand("Cmd.Drawing.Marker.InsertMarker|" + item.ID + "|" + moveTo);
			GC.KeepAlive(this);
		}

		void DataGridViewMarkers_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			UpdateList();
			document.OnCommand("Cmd.Drawing.Marker.Update");

			UpdateRubber();
		}

		/// <summary>
		/// Row moves, by drag or by the arrow buttons, are allowed only with exactly one row
		/// selected.
		/// </summary>
		void DataGridViewMarkers_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
		{
			if (dataGridViewMarkers.SelectedRows.Count != 1)
			{
				e.RowsMove = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// クリックされたDataGridViewの列の幅を変更する
		/// </summary>
		void DataGridViewMarkers_ColumnDividerDoubleClick(object sender,
			DataGridViewColumnDividerDoubleClickEventArgs e)
		{
			// Auto-fits a column to its widest text plus a 2-device-pixel margin, starting from
			// the header width. Column 2 keeps its width because it holds images, and column 0
			// takes just the header width. Column 1 measures the label with the bold,
			// one-point-larger font and title and text with the grid font; column 3 measures ID
			// and GUID. Only rows passing the filter are measured.
			if (e.ColumnIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			if (e.ColumnIndex == 2)
			{
				GC.KeepAlive(this);
				return;
			}

			System.Drawing.Font font;
			int margin = Application.DpiHelper.ToDevice(2);  // 描画開始位置のコントロールの端からのマージン

			font = dataGridViewMarkers.Font;

			// 列見出しの幅を計算する
			var maxSize = ValleLia.Forms.ControlPaint.MeasureTextItem(this.dataGridViewMarkers.Columns[e.ColumnIndex].HeaderText, font);
			System.Drawing.Size size;

			// ラベル＆タイトル＆コメント
			if (e.ColumnIndex == 1)
			{
				MarkerItem item;
				System.Drawing.FontStyle fontStyle;
				System.Drawing.Font titleFont;

				//ラベル用
				fontStyle = font.Style | System.Drawing.FontStyle.Bold;
				float titleSize = font.Size + 1.0f;
				titleFont = new System.Drawing.Font(font.FontFamily, titleSize, fontStyle);

				foreach (var markerItem in this.GetMarkerItems())
				{
					item = markerItem;

					EntityKey key = new EntityKey(item.ID);
					int no = this.MarkerManagementInfos.GetMarkerNo(Classification, TabName, key);

					string type = item.Type;
					string txt = string.Concat(no.ToString().PadRight(3), "\u3000", type);
					size = ValleLia.Forms.ControlPaint.MeasureTextItem(txt, titleFont);
					size.Width = size.Width + margin;
					if (size.Width > maxSize.Width)
					{
						maxSize.Width = size.Width;
					}

					// タイトルの幅と比較して、大きいほうを採用
					size = ValleLia.Forms.ControlPaint.MeasureTextItem(item.Title, font);
					size.Width = size.Width + margin;
					if (size.Width > maxSize.Width)
					{
						maxSize.Width = size.Width;
					}

					// テキストの幅と比較して、大きいほうを採用
					size = ValleLia.Forms.ControlPaint.MeasureTextItem(item.ContentText, font);
					size.Width = size.Width + margin;
					if (size.Width > maxSize.Width)
					{
						maxSize.Width = size.Width;
					}
				}
				titleFont.Dispose();
			}
			else if (e.ColumnIndex == 3)
			{
				MarkerItem item;

				foreach (var markerItem in this.GetMarkerItems())
				{
					item = markerItem;

					uint id = item.ID;
					size = ValleLia.Forms.ControlPaint.MeasureTextItem(id.ToString(), font);
					size.Width = size.Width + margin;
					if (size.Width > maxSize.Width)
					{
						maxSize.Width = size.Width;
					}

					size = ValleLia.Forms.ControlPaint.MeasureTextItem(item.GUID, font);
					size.Width = size.Width + margin;
					if (size.Width > maxSize.Width)
					{
						maxSize.Width = size.Width;
					}
				}
			}
			this.dataGridViewMarkers.Columns[e.ColumnIndex].Width = maxSize.Width;
			e.Handled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// A single right click on a header opens the column-visibility popup at the cursor; when
		/// its check changes, column visibility is read again from ColVisibleEntityID.
		/// </summary>
		void DataGridViewMarkers_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && e.Clicks == 1)
			{
				System.Drawing.Rectangle r = new System.Drawing.Rectangle();
				var p = System.Windows.Forms.Cursor.Position;
				r.X = p.X;
				p = System.Windows.Forms.Cursor.Position;
				r.Y = p.Y;
				r.Width = 1;
				r.Height = 1;
				var context = new MarkerPanelDataGridContext();
				var size = context.Size;
				var rect2 = ValleLia.Forms.ControlPaint.GetDropDownBounds(r, size);
				context.Bounds = rect2;
				context.CheckChanged += OnContextCheckChanged;
				context.Show(this);
			}
		}

		void OnContextCheckChanged(object sender, EventArgs e)
		{
			this.SetVisibleColumnsOfDataGridViewMarkers();
		}

		/// <summary>
		/// Marks Ctrl+C handled so the grid's own copy does not run; KeyUp puts the marker text on
		/// the clipboard instead.
		/// </summary>
		void DataGridViewMarkers_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control == true && e.KeyCode == Keys.C)
			{
				e.Handled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies one line per selected marker, ID then a tab then GUID, joined by CRLF, so two
		/// markers give "12\t&lt;guid&gt;\r\n15\t&lt;guid&gt;". A failed clipboard write shows an
		/// error message instead of throwing.
		/// </summary>
		void DataGridViewMarkers_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Control == true && e.KeyCode == Keys.C)
			{
				string text = "";

				UInt32 id;
				string guid;
				foreach (var markerItem in this.GetSelectedItems())
				{
					if (!string.IsNullOrEmpty(text))
					{
						text += "\r\n";
					}

					id = markerItem.ID;
					guid = markerItem.GUID;
					text += id.ToString() + "\t" + guid;
				}

				try
				{
					var data = new DataObject();
					data.SetText(text);
					Clipboard.SetDataObject(data, true);
				}
				catch (Exception)
				{
					Application.Message.Error("クリップボードへの保存に失敗しました");
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The button is enabled only with one selected row, which CreateAddDialog needs to build
		/// the dialog. The new comment's Guid is stored under a numbered temporary key and the
		/// counter raised: with count 2 it goes to "CommentGuid.2" and the count becomes 3.
		/// </summary>
		void CommentAddButton_ButtonClick(object sender, EventArgs e)
		{
			this.CreateAddDialog();

			MarkerComment newComment = new MarkerComment(Application.GetUserInfo().CommandDispName);

			int index = markerAddDlg.AddList(newComment);
			markerAddDlg.SelectedIndex = index;

			//「決定」してもらうまでコメントのGuid入力できるようにしておく
			int count = Application.TemporaryParameters.GetInt32("Cmd.Drawing.Marker.CommentGuidCount", 0);
			Application.TemporaryParameters.set_String("Cmd.Drawing.Marker.CommentGuid." + count.ToString(), newComment.Guid);
			Application.TemporaryParameters.set_Int32("Cmd.Drawing.Marker.CommentGuidCount", count + 1);

			document.OnCommand("Doc.MarkerAddDlgShow");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens the edit dialog on the comment currently shown in the viewer.
		/// </summary>
		void CommentEditButton_ButtonClick(object sender, EventArgs e)
		{
			this.CreateAddDialog();
			markerAddDlg.SelectedIndex = this.dispCommentIndex;
			document.OnCommand("Doc.MarkerAddDlgShow");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Prev is enabled only when a lower index exists, so the step stays in range;
		/// UpdateComment then redraws the viewer and resets both arrows.
		/// </summary>
		void PrevButton_ButtonClick(object sender, EventArgs e)
		{
			int comIndex = this.dispCommentIndex - 1;
			this.dispCommentIndex = comIndex;
			this.UpdateComment(comIndex);
		}

		void NextButton_ButtonClick(object sender, EventArgs e)
		{
			int comIndex = this.dispCommentIndex + 1;
			this.dispCommentIndex = comIndex;
			this.UpdateComment(comIndex);
		}

		/// <summary>
		/// Once loading is done, each resize of the lower pane saves the splitter distance; before
		/// that, the saved distance is restored when it exceeds either pane's minimum size.
		/// </summary>
		void SplitContainer1_Panel2_SizeChanged(object sender, EventArgs e)
		{
			int value;
			if (markerDataLoaded)
			{
				Application.Parameters.SetDots("MarkerPanel.SplitContainer1.SplitterDistance", splitContainer1.SplitterDistance);
			}
			else
			{
				value = Application.Parameters.GetDots("MarkerPanel.SplitContainer1.SplitterDistance", splitContainer1.SplitterDistance, false);
				if (splitContainer1.Panel1MinSize < value || splitContainer1.Panel2MinSize < value)
				{
					splitContainer1.SplitterDistance = value;
				}
			}

			GC.KeepAlive(this);
		}
		#endregion
	}
}
