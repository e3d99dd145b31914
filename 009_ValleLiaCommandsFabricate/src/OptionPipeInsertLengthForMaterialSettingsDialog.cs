/*
 * Runs a dialog where the user ticks pipe materials in a tree and views or edits insert lengths
 * per connection type and size for a set of already chosen joints. The constructor loads the spec
 * list, value lists and the tree. OnShown re-ticks the leaves whose pipes are in checkedPipes,
 * reopens saved expanded nodes and calls SetList to build the grid. SetList merges default lengths
 * from the parts sheets with joint and pipe overrides from the settings object into
 * InsertLengthItems, then lays them out as one row per size and one column per connection. Grid
 * edits and resets write straight into the settings object for every checked joint and pipe pair.
 * The caller's checkedPipes list and expanded-path dictionary are changed in place, and the
 * noCheckEvent and multiSel flags keep tree event handlers from re-entering while the code changes
 * check states itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;
using TreeView = System.Windows.Forms.TreeView;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// Settings dialog whose lists and settings object are shared with the caller, so ticks,
	/// expansions and edits stay visible after it closes, whatever the dialog result.
	/// </summary>
	public class OptionPipeInsertLengthForMaterialSettingsDialog : Form
	{
		private CheckBox checkBoxMul;

		private ThreeStateCheckTreeView treeViewPipe;

		private ValueBox languageComboBox;

		private PictureBox pictureBox1;

		private ValleLia.Forms.Controls.DataGridView dataGridView1;

		private Button cancelButton;

		private Button okButton;

		private FlatButton checkallButton;

		private FlatButton uncheckallButton;

		private FlatButton flatButtonReset;

		private ValleLia.Forms.Controls.SplitContainer splitContainer1;

		private ValleLia.Forms.Controls.SplitContainer splitContainer2;

		private FlatButton minusButton;

		private FlatButton plusButton;

		private DataGridViewTextBoxColumn Column1;

		private IContainer components = null;

		private const int TreeDisableCheckLevel = 1;

		private const int PipeTreeDisableCheckLevel = 0;

		/// <summary>
		/// Same instance the caller passed in; grid edits and resets mutate it directly.
		/// </summary>
		private PipeInsertLengthSettings settings = null;

		private Databases.PartsSheets partsSheets = null;

		/// <summary>
		/// Merged insert lengths behind the grid, rebuilt by every SetList call and updated by cell
		/// edits.
		/// </summary>
		private InsertLengthItems items = null;

		/// <summary>
		/// FolderFullID values of the pipe items on checked leaf nodes; the caller's list, edited
		/// in place and emptied whenever single-select mode clears the tree.
		/// </summary>
		private List<string> checkedPipes = null;

		/// <summary>
		/// Joint folder paths from the caller; read here but never changed.
		/// </summary>
		private List<string> checkedJoints = null;

		/// <summary>
		/// Connect names from the spec list for the current insert type, used as a set by
		/// IsShowConnect to decide which grid columns appear.
		/// </summary>
		private Dictionary<string, string> insertTypeNames = null;

		private TreeNode ignoreNode = null;

		/// <summary>
		/// Scratch list reused inside SetList for whichever settings or items are being walked.
		/// </summary>
		private List<string> connectNames = null;

		private List<int> editRows = null;

		/// <summary>
		/// Snapshot of the selected non-size cells taken when an edit starts, so the typed value
		/// can be copied to all of them when the edit ends.
		/// </summary>
		private List<CellData> editCells = null;

		/// <summary>
		/// True while a folder check or the check-all button cascades over many nodes; the per-node
		/// handler then only records pipes and skips the grid rebuild and the single-select clear.
		/// </summary>
		private bool multiSel = false;

		/// <summary>
		/// Set while code changes check states itself, so AfterCheck and CheckBoxClick do not run
		/// ChangeCheckBoxState again.
		/// </summary>
		private bool noCheckEvent = false;

		/// <summary>
		/// True between BeforeCollapse and AfterCollapse, so a selection raised by collapsing does
		/// not toggle a check.
		/// </summary>
		private bool collapsed = false;

		/// <summary>
		/// Cached so the exact same delegate instance can be removed before it is added to a reused
		/// editing control.
		/// </summary>
		private PreviewKeyDownEventHandler previewKeyDownDelegate = null;

		/// <summary>
		/// Insert type key; it filters the spec list and, for one literal value, switches SetList
		/// to the alternate settings getters.
		/// </summary>
		private string insertTypeName = null;

		private ValueList connectTypeNameValueList = null;

		private ValueList connectInsertTypeValueList = null;

		/// <summary>
		/// Caller-owned map keyed by TreeNode.FullPath; read in OnShown to re-expand nodes and
		/// rewritten in OnClosed.
		/// </summary>
		private Dictionary<string, bool> expandNodePathList = null;

		/// <summary>
		/// Top visible node path passed in by the caller and used in OnShown, then emptied and
		/// refilled in OnClosed for GetTopNode.
		/// </summary>
		private string treeViewPipeTopNodePath = null;

		/// <summary>
		/// Orders grid rows by the numeric value of the size column rather than its text, so "8"
		/// comes before "10".
		/// </summary>
		private class Sorter : IComparer
		{
			public int Compare(object x, object y)
			{
				// Column 0 holds the size that SetList wrote as text.
				double doubleConverter = StringConvert.ToDouble(((DataGridViewRow)x).Cells[0].Value.ToString());

				double v = doubleConverter;
				double v2 = StringConvert.ToDouble(((DataGridViewRow)y).Cells[0].Value.ToString());
				return v.CompareTo(v2);
			}
		}

		/// <summary>
		/// One size of one connection: the length from the parts data, an optional override, and a
		/// flag set when merged sources disagree.
		/// </summary>
		private class InsertLengthItem : IComparable
		{
			public double Size;

			public double DefaultLength;

			public double CustomLength;

			public bool Customized;

			public bool Difference;

			/// <summary>
			/// Effective length; for example DefaultLength 20 with CustomLength 25 gives 25 only
			/// while Customized is true.
			/// </summary>
			public double Length
			{
				get
				{
					return Customized ? CustomLength : DefaultLength;
				}
			}

			/// <summary>
			/// Used by List.Sort in GetOutputList so rows come out in size order; a null argument
			/// throws from GetType and any other type throws ArgumentException.
			/// </summary>
			public int CompareTo(object obj)
			{
				if (obj.GetType() != typeof(InsertLengthItem))
				{
					throw new ArgumentException("object is not a InsertLengthItem");
				}
				InsertLengthItem insertLengthItem = obj as InsertLengthItem;
				return (Size).CompareTo(insertLengthItem.Size);
			}

			/// <summary>
			/// Field-by-field copy, so one pipe's overrides can be applied without touching the
			/// items another pipe starts from.
			/// </summary>
			public InsertLengthItem Clone()
			{
				InsertLengthItem insertLengthItem = new InsertLengthItem();
				insertLengthItem.Size = Size;
				insertLengthItem.DefaultLength = DefaultLength;
				insertLengthItem.CustomLength = CustomLength;
				insertLengthItem.Customized = Customized;
				insertLengthItem.Difference = Difference;
				return insertLengthItem;
			}
		}

		/// <summary>
		/// Two-level map from connect key to size to item, built from parts data and then overlaid
		/// with overrides.
		/// </summary>
		private class InsertLengthItems
		{
			private Dictionary<string, Dictionary<double, InsertLengthItem>> connects = null;

			private Databases.PartsSheets partsSheets = null;

			/// <summary>
			/// Returns null instead of throwing when either the connect key or the size is missing.
			/// </summary>
			public InsertLengthItem this[string connect, double size]
			{
				get
				{
					if (connects.ContainsKey(connect) && connects[connect].ContainsKey(size))
					{
						return connects[connect][size];
					}
					return null;
				}
			}

			/// <summary>
			/// Fresh copy of the keys in dictionary order; SetList uses this order for columns.
			/// </summary>
			public List<string> ConnectNames
			{
				get
				{
					List<string> list = new List<string>();
					foreach (string key in connects.Keys)
					{
						list.Add(key);
					}
					return list;
				}
			}

			public InsertLengthItems(Databases.PartsSheets partsSheets)
			{
				this.partsSheets = partsSheets;
				connects = new Dictionary<string, Dictionary<double, InsertLengthItem>>();
			}

			/// <summary>
			/// Reads the chained items of one parts item, skipping those with no connect type and
			/// those whose connect type contains the literal below.
			/// </summary>
			public void Add(string jointName)
			{
				if (!string.IsNullOrEmpty(jointName))
				{
					InsertLengthItem insertLengthItem;
					Databases.PartsItem partsItem = partsSheets.GetPartsItem(jointName);
					if (partsItem != null)
					{
						foreach (Databases.PartsChainedItem chainedItem in partsItem.ChainedItems)
						{
							if (string.IsNullOrEmpty(chainedItem.ConnectTypeName) || chainedItem.ConnectTypeName.Contains("フランジ"))
							{
								continue;
							}
							// Key is connect type plus insert type in parentheses, so an empty
							// insert type gives a key ending in "()".
							string key = chainedItem.ConnectTypeName + "(" + chainedItem.InsertTypeName + ")";
							Dictionary<double, InsertLengthItem> value;
							if (!connects.ContainsKey(key))
							{
								value = new Dictionary<double, InsertLengthItem>();
								connects[key] = value;
							}
							else
							{
								value = connects[key];
							}
							insertLengthItem = new InsertLengthItem();
							List<double> sizeList = chainedItem.SizeList;
							// Only the first size in SizeList is used; with no sizes the item
							// stays at size 0.
							if (sizeList != null && sizeList.Count > 0)
							{
								insertLengthItem.Size = ((List<double>)chainedItem.SizeList)[0];
							}
							insertLengthItem.DefaultLength = chainedItem.InsertLength;
							// The first entry for a size is kept; a later entry with another
							// length only sets Difference. For example lengths 20 then 22 at size
							// 15 leave 20 with Difference true.
							if (!value.ContainsKey(insertLengthItem.Size))
							{
								value[insertLengthItem.Size] = insertLengthItem;
							}
							else if ((value[insertLengthItem.Size]).Length != insertLengthItem.Length)
							{
								(value[insertLengthItem.Size]).Difference = true;
							}
						}
					}
				}
			}

			/// <summary>
			/// Overrides an existing size only; an unknown size is ignored, though an empty entry
			/// is still created for an unknown connect name.
			/// </summary>
			public void SetCustomData(string connectName, double size, double length)
			{
				Dictionary<double, InsertLengthItem> value;
				if (!connects.ContainsKey(connectName))
				{
					value = new Dictionary<double, InsertLengthItem>();
					connects[connectName] = value;
				}
				else
				{
					value = connects[connectName];
				}
				if (value.ContainsKey(size))
				{
					InsertLengthItem insertLengthItem = value[size];
					insertLengthItem.CustomLength = length;
					// Customized stays false when the value equals the default, e.g. default 20
					// and length 20 leave Length at 20 with no override.
					insertLengthItem.Customized = (insertLengthItem.DefaultLength != length);
					insertLengthItem.Difference = false;
				}
			}

			/// <summary>
			/// Returns null for an unknown connect and otherwise a new list sorted by size through
			/// InsertLengthItem.CompareTo.
			/// </summary>
			public List<InsertLengthItem> GetOutputList(string connectName)
			{
				if (!connects.ContainsKey(connectName))
				{
					return null;
				}
				List<InsertLengthItem> list = new List<InsertLengthItem>();
				foreach (InsertLengthItem value in connects[connectName].Values)
				{
					list.Add(value);
				}
				list.Sort();
				return list;
			}

			/// <summary>
			/// Drops overrides by clearing Customized only; CustomLength keeps its old value.
			/// </summary>
			public void ClearCustoms()
			{
				foreach (Dictionary<double, InsertLengthItem> value in connects.Values)
				{
					foreach (InsertLengthItem value2 in value.Values)
					{
						if (value2 != null)
						{
							value2.Customized = false;
						}
					}
				}
			}

			/// <summary>
			/// Merges another set into this one. Sizes present in both are kept from this side and
			/// get Difference when either side already differed or their lengths differ. New sizes
			/// are added as the same item objects, not copies.
			/// </summary>
			public void Join(InsertLengthItems value)
			{
				foreach (string key in value.connects.Keys)
				{
					if (!connects.ContainsKey(key))
					{
						connects[key] = new Dictionary<double, InsertLengthItem>();
					}
					foreach (double key2 in value.connects[key].Keys)
					{
						if (connects[key].ContainsKey(key2))
						{
							// Example: this side 20, other side 25 at the same size gives
							// Difference true, and SetList shows a blank cell.
							if (value.connects[key][key2].Difference || connects[key][key2].Length != value.connects[key][key2].Length)
							{
								connects[key][key2].Difference = true;
							}
						}
						else
						{
							connects[key][key2] = value.connects[key][key2];
						}
					}
				}
			}

			/// <summary>
			/// Deep copy of both dictionary levels and every item; only the parts sheets reference
			/// is shared.
			/// </summary>
			public InsertLengthItems Clone()
			{
				InsertLengthItems insertLengthItems = new InsertLengthItems(partsSheets);
				foreach (string key in connects.Keys)
				{
					Dictionary<double, InsertLengthItem> dictionary = new Dictionary<double, InsertLengthItem>();
					Dictionary<double, InsertLengthItem> dictionary2 = connects[key];
					foreach (double key2 in dictionary2.Keys)
					{
						dictionary[key2] = dictionary2[key2].Clone();
					}
					insertLengthItems.connects[key] = dictionary;
				}
				return insertLengthItems;
			}
		}

		/// <summary>
		/// Position of a selected cell plus the size from its row and its column Name, which is the
		/// connect key with "()" removed.
		/// </summary>
		private class CellData
		{
			public int RowIndex;

			public int ColIndex;

			public double Size;

			public string ConnectName;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Opens the dialog with nothing checked or expanded in the pipe tree (the insert length panel's buttons).
		/// </summary>
		public OptionPipeInsertLengthForMaterialSettingsDialog(Databases.PartsSheets partsSheets, PipeInsertLengthSettings settings, string insertTypeName, string insertTypeNameMultiLang, string otherImageKey)
			: this(partsSheets, settings, insertTypeName, insertTypeNameMultiLang, otherImageKey, new List<string>(), new List<string>(), new Dictionary<string, bool>(), null)
		{
		}

		/// <summary>
		/// Builds the dialog around caller-owned lists; the order matters because SetList, run
		/// through CheckBoxMul_CheckedChanged, needs the spec list and value lists loaded first. If
		/// the check box is unchecked at that point, that call empties checkedPipes and rebuilds
		/// the grid. Any exception disposes the half-built form through the finally block before it
		/// propagates.
		/// </summary>
		public OptionPipeInsertLengthForMaterialSettingsDialog(Databases.PartsSheets partsSheets, PipeInsertLengthSettings settings, string insertTypeName, string insertTypeNameMultiLang, string otherImageKey, List<string> checkedJointList, List<string> checkedPipeList, Dictionary<string, bool> expandNodePath, string topnodePath)
		{
			// Stays false until every step succeeds, which tells the finally block whether to
			// dispose.
			bool constructed = false;
			try
			{
				InitializeComponent();
				FormBorderStyle = FormBorderStyle.Sizable;
				// Captures the designer size as the smallest size allowed once the border is made
				// sizable.
				this.MinimumSize = this.Size;
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.settings = settings;
				this.partsSheets = partsSheets;
				expandNodePathList = expandNodePath;
				checkedPipes = checkedPipeList;
				checkedJoints = checkedJointList;
				editRows = new List<int>();
				editCells = new List<CellData>();
				connectTypeNameValueList = ValleLia.Application.PartAttributeJudgeTable.GetPipeConnectTypeList();
				string name = "ChainedInsertTypeName";
				connectInsertTypeValueList = ValleLia.Application.ValueLists[name];
				pictureBox1.Image = ValleLia.Application.OtherImages.get_LanguageImage(otherImageKey);
				this.insertTypeName = insertTypeName;
				LoadSpecList(insertTypeName);
				this.Text = "管材ごとの設定";
				InitializeLanguageComboBox();
				SetPartsTree();
				// Runs the single-select handler once so the tree and grid start out consistent
				// with the check box.
				CheckBoxMul_CheckedChanged(null, null);
				// Stored after construction and applied in OnShown once the tree is on screen.
				treeViewPipeTopNodePath = topnodePath;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Designer layout: the tree gets its own expand, collapse and uncheck-all buttons, and the
		/// grid, tree and combo box events are hooked here; the constructor later overrides the
		/// borderless style set at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionPipeInsertLengthForMaterialSettingsDialog));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.languageComboBox = new ValueBox();
			this.splitContainer2 = new ValleLia.Forms.Controls.SplitContainer();
			this.minusButton = new FlatButton();
			this.plusButton = new FlatButton();
			this.treeViewPipe = new ThreeStateCheckTreeView();
			this.uncheckallButton = new FlatButton();
			this.checkBoxMul = new CheckBox();
			this.checkallButton = new FlatButton();
			this.flatButtonReset = new FlatButton();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new DataGridViewTextBoxColumn();
			this.pictureBox1 = new PictureBox();
			this.cancelButton = new Button();
			this.okButton = new Button();
			((ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((ISupportInitialize)(this.dataGridView1)).BeginInit();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.FixedPanel = FixedPanel.Panel1;
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.Controls.Add(this.languageComboBox);
			// 
			// splitContainer1.Panel2
			// 
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			// 
			// languageComboBox
			// 
			resources.ApplyResources(this.languageComboBox, "languageComboBox");
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.Style = ValueBoxStyle.DropDownList;
			this.languageComboBox.SelectedIndexChanged += new EventHandler(this.LanguageComboBox_SelectedIndexChenged);
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
			this.splitContainer2.Panel1.Controls.Add(this.minusButton);
			this.splitContainer2.Panel1.Controls.Add(this.plusButton);
			this.splitContainer2.Panel1.Controls.Add(this.treeViewPipe);
			this.splitContainer2.Panel1.Controls.Add(this.uncheckallButton);
			this.splitContainer2.Panel1.Controls.Add(this.checkBoxMul);
			this.splitContainer2.Panel1.Controls.Add(this.checkallButton);
			// 
			// splitContainer2.Panel2
			// 
			resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
			this.splitContainer2.Panel2.Controls.Add(this.flatButtonReset);
			this.splitContainer2.Panel2.Controls.Add(this.dataGridView1);
			this.splitContainer2.Panel2.Controls.Add(this.pictureBox1);
			// 
			// minusButton
			// 
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// plusButton
			// 
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// treeViewPipe
			// 
			resources.ApplyResources(this.treeViewPipe, "treeViewPipe");
			this.treeViewPipe.CollapseAllButton = this.minusButton;
			this.treeViewPipe.ExpandAllButton = this.plusButton;
			this.treeViewPipe.Name = "treeViewPipe";
			this.treeViewPipe.UncheckAllButton = this.uncheckallButton;
			this.treeViewPipe.CheckBoxClick += new TreeNodeMouseClickEventHandler(this.TreeViewPipe_CheckBoxClick);
			this.treeViewPipe.BeforeCheck += new TreeViewCancelEventHandler(this.TreeViewPipe_BeforeCheck);
			this.treeViewPipe.AfterCheck += new TreeViewEventHandler(this.TreeViewPipe_AfterCheck);
			this.treeViewPipe.BeforeCollapse += new TreeViewCancelEventHandler(this.TreeViewPipe_BeforeCollapse);
			this.treeViewPipe.AfterCollapse += new TreeViewEventHandler(this.TreeViewPipe_AfterCollapse);
			this.treeViewPipe.BeforeExpand += new TreeViewCancelEventHandler(this.TreeViewPipe_BeforeExpand);
			this.treeViewPipe.AfterSelect += new TreeViewEventHandler(this.TreeViewPipe_AfterCollapse);
			this.treeViewPipe.MouseClick += new MouseEventHandler(this.TreeViewPipe_MouseClick);
			// 
			// uncheckallButton
			// 
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			this.uncheckallButton.ButtonClick += new EventHandler(this.UncheckallButton_ButtonClick);
			// 
			// checkBoxMul
			// 
			resources.ApplyResources(this.checkBoxMul, "checkBoxMul");
			this.checkBoxMul.Name = "checkBoxMul";
			this.checkBoxMul.UseVisualStyleBackColor = true;
			this.checkBoxMul.CheckedChanged += new EventHandler(this.CheckBoxMul_CheckedChanged);
			// 
			// checkallButton
			// 
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			this.checkallButton.ButtonClick += new EventHandler(this.CheckallButton_ButtonClick);
			// 
			// flatButtonReset
			// 
			resources.ApplyResources(this.flatButtonReset, "flatButtonReset");
			this.flatButtonReset.FlatStyle = false;
			this.flatButtonReset.Name = "flatButtonReset";
			this.flatButtonReset.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.flatButtonReset.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			this.flatButtonReset.ButtonClick += new EventHandler(this.FlatButtonReset_ButtonClick);
			// 
			// dataGridView1
			// 
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = SystemColors.Control;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
				this.Column1});
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.DataGridView1_CellBeginEdit);
			this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.DataGridView1_CellEndEdit);
			this.dataGridView1.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.DataGridView_EditingControlShowing);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BackColor = SystemColors.Window;
			this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// OptionPipeInsertLengthForMaterialSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionPipeInsertLengthForMaterialSettingsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			((ISupportInitialize)(this.dataGridView1)).EndInit();
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Strips the two parenthesized insert-type suffixes before looking up the spec list; a key
		/// ending in "()" is looked up with "()" still attached.
		/// </summary>
		public bool IsShowConnect(string connectName)
		{
			return insertTypeNames.ContainsKey(connectName.Replace("(オス)", "").Replace("(メス)", ""));
		}

		/// <summary>
		/// True when the name starts with either of the two literal prefixes.
		/// </summary>
		public bool IsFlare(string connectName)
		{
			return ((connectName.StartsWith("フレア") || connectName.StartsWith("管端つば出し")) ? 1 : 0) != 0;
		}

		public PipeInsertLengthSettings Settings
		{
			get
			{
				return settings;
			}
		}

		/// <summary>
		/// Maps the combo value to a language; any other selected value falls back to JP, and no
		/// selection uses the application's default.
		/// </summary>
		public SpotPartsTreeLanguage LanguageType
		{
			get
			{
				if (languageComboBox.SelectedIndex >= 0)
				{
					if (languageComboBox.Value == "CN")
					{
						return SpotPartsTreeLanguage.CN;
					}
					if (languageComboBox.Value == "EN")
					{
						return SpotPartsTreeLanguage.EN;
					}
					return SpotPartsTreeLanguage.JP;
				}
				return ValleLia.Application.SpotPartsTreeDefaultLanguage;
			}
			// Searches the combo items for a matching value; when none matches it selects index 0
			// and resets the application's language to the default, otherwise it also stores the
			// new language globally.
			set
			{
				if (languageComboBox.Value != value.ToString())
				{
					int i;
					for (i = 0; i < languageComboBox.Items.Count && (!(languageComboBox.Items[i] is ValueListItem) || ((ValueListItem)languageComboBox.Items[i]).Value != value.ToString()); i++)
					{
					}
					if (i <= -1 || i >= languageComboBox.Items.Count)
					{
						languageComboBox.SelectedIndex = 0;
						ValleLia.Application.SpotPartsTreeLanguage = ValleLia.Application.SpotPartsTreeDefaultLanguage;
					}
					else
					{
						languageComboBox.SelectedIndex = i;
						ValleLia.Application.SpotPartsTreeLanguage = value;
					}
				}
			}
		}

		private void SetPartsTree()
		{
			// Rebuilds the whole tree from a root path made from a fixed literal plus the
			// localized pipe material category; levels {0} makes every folder its own node, and
			// the empty selection path matches no node, so SelectedNode ends up null.
			string partsTreeItemClassName = ValleLia.Application.get_ValueLists(LanguageType)["PartsSubSetTreeCategory"].get_NameOfValue("PipeMaterial");
			int[] levels = new int[1];
			treeViewPipe.Nodes.Clear();
			string path = "材料" + "\\" + partsTreeItemClassName;
			string pathSel = "";
			treeViewPipe.SelectedNode = SetTreeNodes(path, pathSel, 1, levels, pathSel, treeViewPipe.Nodes);
		}

		/// <summary>
		/// Recursively copies one folder of the parts tree into TreeNodes and returns the last node
		/// whose path starts with pathSel. Folders not turned into nodes pass their name on as a
		/// prefix to their children's text.
		/// </summary>
		private TreeNode SetTreeNodes(string path, string pathSel, int level, int[] levels, string topname, TreeNodeCollection nodes)
		{
			ValleLia.Tools.SpotPartsTree spotPartsTree = ValleLia.Application.get_SpotPartsTreeSystem(LanguageType).FindTreeByFullName(path);
			if (spotPartsTree == null)
			{
				return null;
			}
			string name = "LinguisticAnotherPart";
			string nameOfValue = ValleLia.Application.get_ValueLists(LanguageType)[name].get_NameOfValue("FittingRefrigerant");
			string name2 = "RefrigerantPipeCategory";
			ValleLia.Tools.ValueList valueList = ValleLia.Application.get_ValueLists(LanguageType)[name2];
			string nameOfValue2 = valueList.get_NameOfValue("RefrigerantPipe2Tube");
			string nameOfValue3 = valueList.get_NameOfValue("RefrigerantPipe3Tube");
			string nameOfValue4 = valueList.get_NameOfValue("RefrigerantPipe20mm2Tube");
			string nameOfValue5 = valueList.get_NameOfValue("RefrigerantPipe20mm3Tube");
			string nameOfValue6 = valueList.get_NameOfValue("RefrigerantAluminumPipe2Tube");
			string nameOfValue7 = valueList.get_NameOfValue("RefrigerantAluminumPipe3Tube");
			string nameOfValue8 = valueList.get_NameOfValue("RefrigerantAluminumPipe20mm2Tube");
			string nameOfValue9 = valueList.get_NameOfValue("RefrigerantAluminumPipe20mm3Tube");
			TreeNode result = null;
			foreach (ValleLia.Tools.SpotPartsTree item in spotPartsTree)
			{
				// A refrigerant fitting folder with children is skipped, and the eight refrigerant
				// pipe categories below are skipped whatever their contents; the names are
				// resolved in the current language.
				if (item.Count != 0 && item.Name == nameOfValue)
				{
					continue;
				}
				if (item.Name == nameOfValue2 || item.Name == nameOfValue3 || item.Name == nameOfValue4 || item.Name == nameOfValue5 || item.Name == nameOfValue6 || item.Name == nameOfValue7 || item.Name == nameOfValue8 || item.Name == nameOfValue9)
				{
					continue;
				}
				bool makesNode = false;
				if (item.Count > 0)
				{
					int levelCount = levels.Length;
					// With levels other than {0}, a folder makes a node only when the running sum
					// of levels hits its depth; for example {1,2} gives sums 1 and 3, so folders
					// at levels 1 and 3 become nodes.
					if ((levelCount != 1 || levels[0] != 0) )
					{
						int i = 0;
						int levelIndex = 0;
						for (; levelIndex < levelCount && levels[levelIndex] != 0; levelIndex++)
						{
							i += levels[levelIndex];
							if (i == level)
							{
								makesNode = true;
								break;
							}
						}
					}
					else
					{
						makesNode = true;
					}
				}
				else
				{
					makesNode = true;
				}
				TreeNodeCollection treeNodeCollection = nodes;
				string text = item.Name;
				if (!string.IsNullOrEmpty(topname))
				{
					text = topname + " " + text;
				}
				if (makesNode)
				{
					TreeNode treeNode = new TreeNode();
					string name3 = item.Name;
					// The name holds the full source path, which SetChildNodesPipe uses to rebuild
					// children.
					treeNode.Name = path + "\\" + name3;
					treeNode.Text = text;
					if (item.Count > 0)
					{
						treeNode.ImageKey = "Folder";
						treeNode.SelectedImageKey = "Folder";
					}
					else
					{
						treeNode.ImageKey = "File";
						treeNode.SelectedImageKey = "File";
						// Leaves carry cloned parts tree items; their FolderFullID values are what
						// goes into checkedPipes.
						List<ValleLia.Tools.SpotPartsTreeItem> list = new List<ValleLia.Tools.SpotPartsTreeItem>();
						for (int j = 0; j < item.TreeItemCount; j++)
						{
							list.Add(item.get_TreeItem(j).Clone());
						}
						treeNode.Tag = list;
					}
					nodes.Add(treeNode);
					// Only non-root nodes get an explicit state, which matches BeforeCheck
					// refusing to check roots.
					if (treeNode.Level > 0)
					{
						treeViewPipe.SetCheckBoxState(treeNode, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
					}
					treeNodeCollection = treeNode.Nodes;
					// Once a node is made, its children get no inherited prefix.
					text = "";
					string name4 = item.Name;
					if (pathSel.StartsWith(path + "\\" + name4))
					{
						result = treeNode;
					}
				}
				if (item.Count > 0)
				{
					string name5 = item.Name;
					TreeNode treeNode2 = SetTreeNodes(path + "\\" + name5, pathSel, level + 1, levels, text, treeNodeCollection);
					if (treeNode2 != null)
					{
						result = treeNode2;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the grid from scratch and disables it unless at least one joint and one pipe
		/// are checked. For each visible joint it loads defaults and joint overrides, then merges
		/// per-pipe overrides so that sizes where checked pipes disagree show blank.
		/// </summary>
		private void SetList()
		{
			dataGridView1.Rows.Clear();
			if (checkedJoints.Count != 0 && checkedPipes.Count != 0)
			{
				Color backgroundColor = SystemColors.Window;
				dataGridView1.BackgroundColor = backgroundColor;
				((Control)dataGridView1).Enabled = true;
				Cursor cursor = this.Cursor;
				string name = "WaitCursor";
				this.Cursor = ValleLia.Application.Cursors[name];
				items = new InsertLengthItems(partsSheets);
				foreach (string checkedJoint in checkedJoints)
				{
					InsertLengthItems insertLengthItems = new InsertLengthItems(partsSheets);
					Databases.PartsFolder partsFolder = partsSheets.GetPartsFolder(checkedJoint);
					// Joint folders and parts items whose hide property reads TRUE contribute
					// nothing.
					if (partsFolder != null && !(partsFolder.GetPropertyValue("部材配置の非表示", "FALSE") == "TRUE"))
					{
						foreach (string itemID in partsFolder.ItemIDs)
						{
							Databases.PartsItem partsItem = partsSheets.GetPartsItem(checkedJoint + "\\" + itemID);
							if (partsItem == null || !(partsItem.GetPropertyValue("部材配置の非表示", "FALSE") == "TRUE"))
							{
								insertLengthItems.Add(checkedJoint + "\\" + itemID);
							}
						}
						// The alternate getters are used only when the insert type equals that
						// literal and OtherMachine is set; the same choice is repeated for pipes
						// below.
						PipeInsertLengthJointSettings pipeInsertLengthJointSettings = ((!(insertTypeName == "フレア加工代") || !settings.OtherMachine) ? settings.GetJoint(checkedJoint) : settings.GetJoint2(checkedJoint));
						if (pipeInsertLengthJointSettings != null)
						{
							PipeInsertLengthPipeSettings defaultSettings = pipeInsertLengthJointSettings.DefaultSettings;
							if (defaultSettings != null)
							{
								connectNames = defaultSettings.ConnectNames;
								foreach (string connectName in connectNames)
								{
									foreach (double key in defaultSettings[connectName].Keys)
									{
										insertLengthItems.SetCustomData(connectName, key, defaultSettings[connectName][key]);
									}
								}
							}
						}
						// Collects, per connect key, every size that any checked pipe overrides,
						// so only those cells need a per-pipe merge.
						Dictionary<string, List<double>> dictionary = new Dictionary<string, List<double>>();
						foreach (string checkedPipe in checkedPipes)
						{
							PipeInsertLengthPipeSettings pipeInsertLengthPipeSettings = ((!(insertTypeName == "フレア加工代") || !settings.OtherMachine) ? settings.GetPipe(checkedJoint, checkedPipe) : settings.GetPipe2(checkedJoint, checkedPipe));
							if (pipeInsertLengthPipeSettings == null)
							{
								continue;
							}
							connectNames = pipeInsertLengthPipeSettings.ConnectNames;
							foreach (string item in connectNames)
							{
								foreach (double key2 in pipeInsertLengthPipeSettings[item].Keys)
								{
									if (dictionary.ContainsKey(item))
									{
										List<double> list = dictionary[item];
										if (!list.Contains(key2))
										{
											list.Add(key2);
										}
										continue;
									}
									List<double> newSizes = new List<double>();
									newSizes.Add(key2);
									dictionary[item] = newSizes;
								}
							}
						}
						// No pipe overrides means the joint-level values are merged as they are.
						if (dictionary.Count == 0)
						{
							items.Join(insertLengthItems);
							continue;
						}
						// Baseline for pipes with no override at a given size, so each per-pipe
						// copy starts from the joint values.
						InsertLengthItems insertLengthItems2 = insertLengthItems.Clone();
						foreach (string checkedPipe2 in checkedPipes)
						{
							InsertLengthItems insertLengthItems3 = insertLengthItems.Clone();
							PipeInsertLengthPipeSettings pipeInsertLengthPipeSettings2 = ((!(insertTypeName == "フレア加工代") || !settings.OtherMachine) ? settings.GetPipe(checkedJoint, checkedPipe2) : settings.GetPipe2(checkedJoint, checkedPipe2));
							if (pipeInsertLengthPipeSettings2 == null)
							{
								// A pipe with no settings contributes the baseline, which marks
								// Difference wherever another pipe overrode that size.
								items.Join(insertLengthItems2);
								continue;
							}
							foreach (string key3 in dictionary.Keys)
							{
								List<double> sizes = dictionary[key3];
								for (int i = 0; i < sizes.Count; i++)
								{
									double size = sizes[i];
									Dictionary<double, double> dictionary2 = pipeInsertLengthPipeSettings2[key3];
									if (dictionary2 != null && dictionary2.ContainsKey(sizes[i]))
									{
										insertLengthItems3.SetCustomData(key3, size, (dictionary2)[size]);
									}
									else
									{
										// Example: pipe A overrides size 15 to 25 while pipe B has
										// no value there; B takes the baseline 20, and the Join
										// marks the cell different.
										InsertLengthItem insertLengthItem = insertLengthItems2[key3, size];
										if (insertLengthItem != null)
										{
											insertLengthItems3.SetCustomData(key3, size, (insertLengthItem).Length);
										}
									}
								}
							}
							items.Join(insertLengthItems3);
						}
					}
				}
				// Column 0 is the designer's size column and is kept; connect columns are
				// recreated.
				while (dataGridView1.Columns.Count > 1)
				{
					dataGridView1.Columns.RemoveAt(1);
				}
				connectNames = items.ConnectNames;
				// Size to row values; the array has a slot per connect key plus the size,
				// pre-filled with "-" for sizes a connection does not have.
				Dictionary<double, string[]> dictionary3 = new Dictionary<double, string[]>();
				// j advances only for shown connects, so array slot j matches grid column j.
				int j = 1;
				foreach (string connectName2 in connectNames)
				{
					if (IsShowConnect(connectName2))
					{
						// The column Name and header drop "()"; CellBeginEdit later uses the Name
						// as the connect key.
						int columnIndex = dataGridView1.Columns.Add(connectName2.Replace("()", ""), GetDisplayConnectName(connectName2).Replace("()", ""));
						dataGridView1.Columns[columnIndex].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
						dataGridView1.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
						foreach (InsertLengthItem outputList in items.GetOutputList(connectName2))
						{
							if (!dictionary3.ContainsKey(outputList.Size))
							{
								dictionary3[outputList.Size] = new string[connectNames.Count + 1];
								dictionary3[outputList.Size][0] = "";
								for (int k = 1; k < connectNames.Count + 1; k++)
								{
									dictionary3[outputList.Size][k] = "-";
								}
							}
							dictionary3[outputList.Size][0] = (outputList.Size).ToString();
							// A single space marks disagreeing sources, so the cell looks empty
							// instead of showing one pipe's value.
							string text = (outputList.Difference ? " " : (outputList.Length).ToString());
							dictionary3[outputList.Size][j] = text;
						}
						j++;
					}
				}
				foreach (double key4 in dictionary3.Keys)
				{
					int rowIndex = dataGridView1.Rows.Add(dictionary3[key4]);
					// Only cell indexes 1 through 4 are checked, and a "-" cell among them becomes
					// read-only.
					for (int l = 1; l < 5; l++)
					{
						if (l < dataGridView1.Rows[rowIndex].Cells.Count && dataGridView1.Rows[rowIndex].Cells[l].Value != null)
						{
							string noValueMark = "-";
							if (dataGridView1.Rows[rowIndex].Cells[l].Value.ToString() == noValueMark)
							{
								dataGridView1.Rows[rowIndex].Cells[l].ReadOnly = true;
							}
						}
					}
				}
				if (dataGridView1.Rows.Count == 0)
				{
					Color backgroundColor2 = SystemColors.Control;
					dataGridView1.BackgroundColor = backgroundColor2;
					((Control)dataGridView1).Enabled = false;
				}
				// Rows are added in dictionary order, so the numeric sort puts sizes in order.
				dataGridView1.Sort(new Sorter());
				this.Cursor = cursor;
			}
			else
			{
				Color backgroundColor3 = SystemColors.Control;
				dataGridView1.BackgroundColor = backgroundColor3;
				((Control)dataGridView1).Enabled = false;
			}
		}

		/// <summary>
		/// Depth-first collection of checked nodes' FullPath with basePath prepended.
		/// </summary>
		private void GetTreeNodes(string basePath, TreeNodeCollection nodes, List<string> list)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked)
				{
					list.Add(basePath + node.FullPath);
				}
				if (node.Nodes != null && node.Nodes.Count > 0)
				{
					GetTreeNodes(basePath, node.Nodes, list);
				}
			}
		}

		/// <summary>
		/// Forces every non-root node to the given state, both in the three-state box and in
		/// Checked. Setting Checked raises AfterCheck unless noCheckEvent is set; under multiSel
		/// that handler records or removes the leaf's pipes without a grid rebuild.
		/// </summary>
		private void CheckTreeNodes(TreeNodeCollection nodes, bool check)
		{
			foreach (TreeNode node in nodes)
			{
				if (node != ignoreNode)
				{
					if (node.Level > 0)
					{
						ThreeStateCheckTreeView.CheckBoxState checkBoxState = treeViewPipe.GetCheckBoxState(node);
						if (check)
						{
							if (checkBoxState != ThreeStateCheckTreeView.CheckBoxState.Checked)
							{
								treeViewPipe.SetCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Checked);
								node.Checked = check;
							}
						}
						else if (checkBoxState != ThreeStateCheckTreeView.CheckBoxState.Unchecked)
						{
							treeViewPipe.SetCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
							node.Checked = false;
						}
					}
				}
				// When checking, placeholder children are expanded into real nodes first, so they
				// get checked as well.
				if (node.Nodes != null && node.Nodes.Count > 0)
				{
					if (check)
					{
						SetChildNodesPipe(node);
					}
					CheckTreeNodes(node.Nodes, check);
				}
			}
		}

		/// <summary>
		/// Shorthand for unchecking every node below the roots.
		/// </summary>
		private void CheckTreeNodes(TreeNodeCollection nodes)
		{
			CheckTreeNodes(nodes, false);
		}

		/// <summary>
		/// Replaces a single placeholder child with real children built by SetTreeNodes from the
		/// node's stored source path.
		/// </summary>
		private void SetChildNodesPipe(TreeNode node)
		{
			if (node.Nodes.Count == 1)
			{
				string pathSel = "dummy_node";
				if (node.Nodes[0].Name == pathSel)
				{
					int[] array = new int[1];
					int depth = node.Level + 1;
					if (array.Length != 1 || array[0] != 0)
					{
						int levelSum = 0;
						for (int i = 0; i < depth && i < array.Length; i++)
						{
							levelSum += array[i];
						}
						depth = levelSum;
					}
					node.Nodes.Clear();
					if (!string.IsNullOrEmpty(node.Name))
					{
						string topname = "";
						SetTreeNodes(node.Name, topname, depth + 1, array, topname, node.Nodes);
					}
				}
			}
		}

		/// <summary>
		/// Unchecks the whole tree with handlers suppressed and empties checkedPipes; callers must
		/// call SetList themselves.
		/// </summary>
		private void CheckClearPipe()
		{
			noCheckEvent = true;
			CheckTreeNodes(treeViewPipe.Nodes);
			checkedPipes.Clear();
			noCheckEvent = false;
		}

		/// <summary>
		/// Reads the spec list XML and keeps the texts of the child elements under the piping
		/// Construction node whose type attribute equals the insert type; comments and elements
		/// without a type attribute are skipped.
		/// </summary>
		private void LoadSpecList(string insertTypeName)
		{
			insertTypeNames = new Dictionary<string, string>();
			XmlLoader xmlLoader = new XmlLoader("SpecList.xml");
			XmlNode node = xmlLoader.GetNode("//root:Construction[attribute::Kind=\"配管用\"]");
			if (node != null && node.ChildNodes != null)
			{
				foreach (XmlNode childNode in node.ChildNodes)
				{
					if (childNode.NodeType != XmlNodeType.Comment && childNode.Attributes["type"] != null && childNode.Attributes["type"].InnerText == insertTypeName)
					{
						insertTypeNames[childNode.InnerText] = childNode.InnerText;
					}
				}
			}
		}

		/// <summary>
		/// Translates the base connect name and the two insert-type suffixes for a header; a name
		/// with no translation comes back unchanged.
		/// </summary>
		private string GetDisplayConnectName(string connectName)
		{
			string text = connectName.Replace("(オス)", "").Replace("(メス)", "").Replace("()", "");
			string translatedName = connectTypeNameValueList.get_NameOfValue(text);
			if (translatedName != null)
			{
				return connectName.Replace(text, translatedName).Replace("(オス)", "(" + connectInsertTypeValueList.get_NameOfValue("オス") + ")").Replace("(メス)", "(" + connectInsertTypeValueList.get_NameOfValue("メス") + ")");
			}
			return connectName;
		}

		/// <summary>
		/// Inverse of GetDisplayConnectName, turning header text back into a settings key; because
		/// headers had "()" removed, the key it returns also lacks "()".
		/// </summary>
		private string GetReverseDisplayConnectName(string connectName)
		{
			if (string.IsNullOrEmpty(connectName))
			{
				return connectName;
			}
			string text = connectName.Replace("(" + connectInsertTypeValueList.get_NameOfValue("オス") + ")", "").Replace("(" + connectInsertTypeValueList.get_NameOfValue("メス") + ")", "").Replace("()", "");
			string baseName = connectTypeNameValueList.get_ValueOfName(text);
			if (baseName != null)
			{
				return connectName.Replace(text, baseName).Replace("(" + connectInsertTypeValueList.get_NameOfValue("オス") + ")", "(オス)").Replace("(" + connectInsertTypeValueList.get_NameOfValue("メス") + ")", "(メス)");
			}
			return connectName;
		}

		/// <summary>
		/// Shows the combo only when the language pack is on and more than one language is enabled;
		/// items follow the value list order and the current language is preselected, otherwise
		/// index 0.
		/// </summary>
		private void InitializeLanguageComboBox()
		{
			if (ValleLia.Application.SpotPartsTreeLanguagePack.Enabled)
			{
				List<string> list = new List<string>();
				foreach (SpotPartsTreeLanguage item in ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
				{
					list.Add(item.ToString());
				}
				if (list.Count > 1)
				{
					int selectIndex = 0;
					ValleLia.Tools.ValueList valueList = ValleLia.Application.ValueLists["LaunguageType"];
					for (int i = 0; i < valueList.Count; i++)
					{
						if (list.Contains(valueList[i].Value))
						{
							if (valueList[i].Value == ValleLia.Application.SpotPartsTreeLanguage.ToString())
							{
								selectIndex = languageComboBox.Items.Count;
							}
							languageComboBox.Items.Add(valueList[i]);
						}
					}
					if (selectIndex >= 0 && selectIndex < languageComboBox.Items.Count)
					{
						languageComboBox.SelectedIndex = selectIndex;
					}
				}
				else
				{
					languageComboBox.Visible = false;
					splitContainer1.Panel1Collapsed = true;
				}
			}
			else
			{
				languageComboBox.Visible = false;
				splitContainer1.Panel1Collapsed = true;
			}
		}

		/// <summary>
		/// Depth-first list of checked leaf nodes; unchecked leaves are recursed into and add
		/// nothing, and null gives an empty list.
		/// </summary>
		private List<TreeNode> GetCheckedFileKeyTreeNode(TreeNode node)
		{
			List<TreeNode> list = new List<TreeNode>();
			if (node == null)
			{
				return list;
			}
			for (int i = 0; i < node.Nodes.Count; i++)
			{
				TreeNode treeNode = node.Nodes[i];
				if (treeNode.ImageKey == "File" && treeViewPipe.IsCheckBoxChecked(treeNode))
				{
					list.Add(treeNode);
				}
				else
				{
					list.AddRange(GetCheckedFileKeyTreeNode(treeNode));
				}
			}
			return list;
		}

		/// <summary>
		/// Sets one node's state and then re-derives each ancestor above the roots. For example 2
		/// of 3 children checked gives Indeterminate; an Indeterminate child counts as neither, so
		/// its parent also becomes Indeterminate.
		/// </summary>
		private void ChangeCheckBoxState(TreeNode node, ThreeStateCheckTreeView.CheckBoxState state)
		{
			noCheckEvent = true;
			treeViewPipe.SetCheckBoxState(node, state);
			TreeNode treeNode = node;
			while (treeNode.Parent != null && treeNode.Parent.Level > 0)
			{
				int checkedCount = 0;
				int uncheckedCount = 0;
				foreach (TreeNode node2 in treeNode.Parent.Nodes)
				{
					ThreeStateCheckTreeView.CheckBoxState checkBoxState = treeViewPipe.GetCheckBoxState(node2);
					if (checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked)
					{
						checkedCount++;
					}
					else if (checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Unchecked)
					{
						uncheckedCount++;
					}
				}
				if (uncheckedCount == treeNode.Parent.Nodes.Count)
				{
					treeViewPipe.SetCheckBoxState(treeNode.Parent, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
				}
				else if (checkedCount == treeNode.Parent.Nodes.Count)
				{
					treeViewPipe.SetCheckBoxState(treeNode.Parent, ThreeStateCheckTreeView.CheckBoxState.Checked);
				}
				else
				{
					treeViewPipe.SetCheckBoxState(treeNode.Parent, ThreeStateCheckTreeView.CheckBoxState.Indeterminate);
				}
				treeNode = treeNode.Parent;
			}
			noCheckEvent = false;
		}

		/// <summary>
		/// Central reaction to a user check change. A folder cascades to its subtree, a leaf
		/// updates its ancestors and its pipe IDs, and afterwards the grid is rebuilt unless a
		/// cascade is running.
		/// </summary>
		private void ChangeCheckBoxState(TreeNode node, TreeNodeCollection nodes)
		{
			bool isChecked = treeViewPipe.IsCheckBoxChecked(node);
			ThreeStateCheckTreeView.CheckBoxState checkBoxState = treeViewPipe.GetCheckBoxState(node);
			if (node.ImageKey == "Folder")
			{
				// Nested folder events during a cascade are ignored; the outer cascade already
				// covers them.
				if (multiSel)
				{
					return;
				}
				if (!checkBoxMul.Checked)
				{
					CheckClearPipe();
					noCheckEvent = true;
					// CheckClearPipe reset this folder too, so its clicked state is put back
					// before cascading.
					treeViewPipe.SetCheckBoxState(node, checkBoxState);
					noCheckEvent = false;
				}
				multiSel = true;
				if (isChecked)
				{
					SetChildNodesPipe(node);
				}
				CheckTreeNodes(nodes, isChecked);
				if (isChecked)
				{
					// Only direct leaf children are handled here; deeper leaves add their pipes
					// through AfterCheck raised by CheckTreeNodes.
					foreach (TreeNode node2 in nodes)
					{
						if (node2.Tag is List<ValleLia.Tools.SpotPartsTreeItem> && ((List<ValleLia.Tools.SpotPartsTreeItem>)node2.Tag).Count > 0)
						{
							for (int j = 0; j < ((List<ValleLia.Tools.SpotPartsTreeItem>)node2.Tag).Count; j++)
							{
								if (!checkedPipes.Contains(((List<ValleLia.Tools.SpotPartsTreeItem>)node2.Tag)[j].FolderFullID))
								{
									checkedPipes.Add(((List<ValleLia.Tools.SpotPartsTreeItem>)node2.Tag)[j].FolderFullID);
								}
							}
						}
					}
				}
				else
				{
					foreach (TreeNode node3 in nodes)
					{
						if (node3.Tag is List<ValleLia.Tools.SpotPartsTreeItem> && ((List<ValleLia.Tools.SpotPartsTreeItem>)node3.Tag).Count > 0)
						{
							for (int k = 0; k < ((List<ValleLia.Tools.SpotPartsTreeItem>)node3.Tag).Count; k++)
							{
								checkedPipes.Remove(((List<ValleLia.Tools.SpotPartsTreeItem>)node3.Tag)[k].FolderFullID);
							}
						}
					}
				}
				multiSel = false;
			}
			else if (isChecked)
			{
				noCheckEvent = true;
				// In single-select mode checking a leaf first clears every other check.
				if (!multiSel && !checkBoxMul.Checked)
				{
					CheckClearPipe();
				}
				ChangeCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Checked);
				noCheckEvent = false;
				List<ValleLia.Tools.SpotPartsTreeItem> list = node.Tag as List<ValleLia.Tools.SpotPartsTreeItem>;
				if (list != null && list.Count > 0)
				{
					for (int l = 0; l < list.Count; l++)
					{
						if (!checkedPipes.Contains(list[l].FolderFullID))
						{
							checkedPipes.Add(list[l].FolderFullID);
						}
					}
				}
			}
			else
			{
				// In single-select mode unchecking a leaf clears the whole tree, which also
				// unchecks this one; otherwise only its ancestors are re-derived.
				if (!multiSel && !checkBoxMul.Checked)
				{
					CheckClearPipe();
				}
				else
				{
					ChangeCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
				}
				List<ValleLia.Tools.SpotPartsTreeItem> treeItems = node.Tag as List<ValleLia.Tools.SpotPartsTreeItem>;
				if (treeItems != null && treeItems.Count > 0)
				{
					for (int m = 0; m < treeItems.Count; m++)
					{
						checkedPipes.Remove(treeItems[m].FolderFullID);
					}
				}
			}
			if (!multiSel)
			{
				SetList();
			}
			// Check-all only makes sense while some pipe is checked.
			if (checkedPipes.Count > 0)
			{
				checkallButton.Enabled = true;
			}
			else
			{
				checkallButton.Enabled = false;
			}
		}

		/// <summary>
		/// Restores expansions, leaf ticks, parent states and the scroll position, all with
		/// handlers suppressed; nothing happens when no pipe is checked.
		/// </summary>
		private void ReNewTreeViewPipeInit(string fullPath)
		{
			noCheckEvent = true;
			if (checkedPipes.Count > 0)
			{
				TreeNode treeNode = null;
				foreach (TreeNode node in treeViewPipe.Nodes)
				{
					TreeNode treeNode2 = ReNewTreeViewPipe(node, fullPath);
					if (treeNode2 != null)
					{
						treeNode = treeNode2;
					}
				}
				CheckParentNodeForCheckedChildNode();
				if (treeNode != null)
				{
					treeViewPipe.TopNode = treeNode;
				}
			}
			noCheckEvent = false;
		}

		/// <summary>
		/// Recursively expands saved nodes, ticks non-root leaves holding any checked pipe, and
		/// returns the node whose path equals fullPath (the last match wins).
		/// </summary>
		private TreeNode ReNewTreeViewPipe(TreeNode node, string fullPath)
		{
			TreeNode result = null;
			if (expandNodePathList.ContainsKey(node.FullPath))
			{
				node.Expand();
			}
			if (node.Nodes.Count > 0)
			{
				foreach (TreeNode node2 in node.Nodes)
				{
					TreeNode treeNode = ReNewTreeViewPipe(node2, fullPath);
					if (treeNode != null)
					{
						result = treeNode;
					}
				}
			}
			else if (node.Level >= 1)
			{
				List<ValleLia.Tools.SpotPartsTreeItem> list = node.Tag as List<ValleLia.Tools.SpotPartsTreeItem>;
				if (list != null && list.Count > 0)
				{
					for (int i = 0; i < list.Count; i++)
					{
						if (checkedPipes.Contains(list[i].FolderFullID))
						{
							treeViewPipe.SetCheckBox(node, true);
						}
					}
				}
				if (node.FullPath == fullPath)
				{
					result = node;
				}
			}
			if (node.FullPath == fullPath)
			{
				result = node;
			}
			return result;
		}

		/// <summary>
		/// Only the immediate parent of each ticked leaf is set, to Checked when all its children
		/// are Checked and otherwise Indeterminate; higher ancestors are left as they are.
		/// </summary>
		private void CheckParentNodeForCheckedChildNode()
		{
			foreach (TreeNode node in treeViewPipe.Nodes)
			{
				List<TreeNode> checkedFileKeyTreeNode = GetCheckedFileKeyTreeNode(node);
				for (int i = 0; i < checkedFileKeyTreeNode.Count; i++)
				{
					TreeNode treeNode = checkedFileKeyTreeNode[i];
					List<ValleLia.Tools.SpotPartsTreeItem> list = treeNode.Tag as List<ValleLia.Tools.SpotPartsTreeItem>;
					if (list == null || list.Count <= 0)
					{
						continue;
					}
					for (int j = 0; j < list.Count; j++)
					{
						if (!checkedPipes.Contains(list[j].FolderFullID) || treeNode.Parent == null)
						{
							continue;
						}
						bool allSiblingsChecked = true;
						foreach (TreeNode node2 in treeNode.Parent.Nodes)
						{
							if (treeViewPipe.GetCheckBoxState(node2) != ThreeStateCheckTreeView.CheckBoxState.Checked)
							{
								allSiblingsChecked = false;
								break;
							}
						}
						if (allSiblingsChecked)
						{
							treeViewPipe.SetCheckBoxState(treeNode.Parent, ThreeStateCheckTreeView.CheckBoxState.Checked);
						}
						else
						{
							treeViewPipe.SetCheckBoxState(treeNode.Parent, ThreeStateCheckTreeView.CheckBoxState.Indeterminate);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the pipes of checked leaves below level 1 to checkedPipes without duplicates.
		/// </summary>
		private void ReNewcheckedPipes(TreeNode node)
		{
			if (node.Nodes.Count > 0)
			{
				foreach (TreeNode childNode in node.Nodes)
				{
					ReNewcheckedPipes(childNode);
				}
				return;
			}
			if (node.Level > 1 && treeViewPipe.GetCheckBoxState(node) == ThreeStateCheckTreeView.CheckBoxState.Checked)
			{
				List<ValleLia.Tools.SpotPartsTreeItem> list = node.Tag as List<ValleLia.Tools.SpotPartsTreeItem>;
				if (list != null && list.Count > 0)
				{
					for (int i = 0; i < list.Count; i++)
					{
						if (!checkedPipes.Contains(list[i].FolderFullID))
						{
							checkedPipes.Add(list[i].FolderFullID);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds checkedPipes from the tree's current check states.
		/// </summary>
		private void ReNewcheckedPipes()
		{
			checkedPipes.Clear();
			foreach (TreeNode node in treeViewPipe.Nodes)
			{
				ReNewcheckedPipes(node);
			}
		}

		/// <summary>
		/// Records expanded paths in the whole subtree; children of collapsed nodes are still
		/// visited.
		/// </summary>
		private void ExpandChildNodeCheck(TreeNode node)
		{
			if (node.IsExpanded)
			{
				expandNodePathList[node.FullPath] = true;
			}
			if (node.Nodes.Count <= 0)
			{
				return;
			}
			foreach (TreeNode childNode in node.Nodes)
			{
				ExpandChildNodeCheck(childNode);
			}
		}

		/// <summary>
		/// Path of the top visible node saved at close, for the caller to pass back as topnodePath
		/// next time.
		/// </summary>
		public string GetTopNode()
		{
			return treeViewPipeTopNodePath;
		}

		/// UI のパラメータを設定から読み込む
		public void AcquireParameters()
		{
			// Settings key under which the single or multi-select choice is saved.
			string name = "CmdPanel.Drawing.OptionPipeInsertLengthForMaterialSettingsDialog.SelectMulti2";
			// Loading true changes nothing else, since the change handler only acts when the box
			// becomes unchecked.
			checkBoxMul.Checked = ValleLia.Application.Parameters.GetBoolean(name, false);
		}

		/// UI のパラメータを設定に書き込む
		public void UpdateParameters()
		{
			// Same key as AcquireParameters.
			string name = "CmdPanel.Drawing.OptionPipeInsertLengthForMaterialSettingsDialog.SelectMulti2";
			ValleLia.Application.Parameters.set_Boolean(name, checkBoxMul.Checked);
		}

		/// <summary>
		/// Tree restore must come before SetList so that the grid reflects the restored checks.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			ReNewTreeViewPipeInit(treeViewPipeTopNodePath);
			SetList();
			if (checkedPipes.Count > 0)
			{
				checkallButton.Enabled = true;
			}
			else
			{
				checkallButton.Enabled = false;
			}
			// Cleared so that only OnClosed decides what GetTopNode returns.
			treeViewPipeTopNodePath = "";
		}

		/// <summary>
		/// Overwrites the caller's expanded-path map with the current expansion state; if the map
		/// was null, a new one is made, and the caller does not see it.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (expandNodePathList == null)
			{
				expandNodePathList = new Dictionary<string, bool>();
			}
			expandNodePathList.Clear();
			foreach (TreeNode node in treeViewPipe.Nodes)
			{
				if (node.IsExpanded)
				{
					expandNodePathList[node.FullPath] = true;
				}
				if (node.Nodes.Count <= 0)
				{
					continue;
				}
				foreach (TreeNode node2 in node.Nodes)
				{
					ExpandChildNodeCheck(node2);
				}
			}
			if (treeViewPipe.TopNode != null)
			{
				treeViewPipeTopNodePath = treeViewPipe.TopNode.FullPath;
			}
		}

		/// <summary>
		/// When the whole cell text is selected, Home or End first drops the selection, so the key
		/// moves the caret.
		/// </summary>
		private void DataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
			{
				if (dataGridView1.EditingControl is DataGridViewTextBoxEditingControl dataGridViewTextBoxEditingControl && dataGridViewTextBoxEditingControl.SelectionLength == dataGridViewTextBoxEditingControl.TextLength)
				{
					dataGridViewTextBoxEditingControl.DeselectAll();
				}
			}
		}

		/// <summary>
		/// Clears overrides for the selected cells in the settings for every checked joint and pipe
		/// pair, rebuilds the grid, and restores the selection and scroll position by index.
		/// </summary>
		private void FlatButtonReset_ButtonClick(object sender, EventArgs e)
		{
			foreach (DataGridViewCell selectedCell in dataGridView1.SelectedCells)
			{
				if (selectedCell.RowIndex < 0 || selectedCell.ColumnIndex < 0)
				{
					continue;
				}
				// A size cell clears that size for every connection, once per connect column, with
				// the flare flag taken from that column's header.
				if (selectedCell.ColumnIndex == 0)
				{
					// The size is read as a double for the settings call.
					double size = StringConvert.ToDouble(selectedCell.Value.ToString());
					for (int j = 1; j < dataGridView1.ColumnCount; j++)
					{
						string text = dataGridView1.Columns[j].HeaderText;
						text = GetReverseDisplayConnectName(text);
						// Flare handling applies only when the settings judge the key a flare and
						// OtherMachine is set.
						int flareValue = ((!string.IsNullOrEmpty(text) && Settings.IsFlare(text) && Settings.OtherMachine) ? 1 : 0);
						bool isFlare = flareValue != 0;
						foreach (string checkedJoint in checkedJoints)
						{
							foreach (string checkedPipe in checkedPipes)
							{
								Settings.ClearInsertLength(checkedJoint, checkedPipe, size, isFlare);
							}
						}
					}
					continue;
				}
				DataGridViewRow dataGridViewRow = dataGridView1.Rows[selectedCell.RowIndex];
				if (dataGridViewRow.Cells.Count > 0)
				{
					double rowSize = StringConvert.ToDouble(dataGridViewRow.Cells[0].Value.ToString());
					string connectName = dataGridView1.Columns[selectedCell.ColumnIndex].HeaderText;
					connectName = GetReverseDisplayConnectName(connectName);
					foreach (string checkedJoint2 in checkedJoints)
					{
						foreach (string checkedPipe2 in checkedPipes)
						{
							Settings.ClearInsertLength(checkedJoint2, checkedPipe2, connectName, rowSize);
						}
					}
				}
			}
			// Selections are saved as row and column indexes, since SetList recreates every cell;
			// negative indexes are filtered first, so the uint casts cannot wrap.
			ArrayList arrayList = new ArrayList();
			foreach (DataGridViewCell selectedCell2 in dataGridView1.SelectedCells)
			{
				if (selectedCell2.RowIndex != -1 && selectedCell2.ColumnIndex != -1)
				{
					Tuple<uint, uint> value = new Tuple<uint, uint>((uint)selectedCell2.RowIndex, (uint)selectedCell2.ColumnIndex);
					arrayList.Add(value);
				}
			}
			int firstRowIndex = -1;
			if (dataGridView1.FirstDisplayedCell != null)
			{
				firstRowIndex = dataGridView1.FirstDisplayedCell.RowIndex;
			}
			SetList();
			foreach (DataGridViewCell selectedCell3 in dataGridView1.SelectedCells)
			{
				selectedCell3.Selected = false;
			}
			for (int k = 0; k < arrayList.Count; k++)
			{
				int rowIndex = (int)((Tuple<uint, uint>)arrayList[k]).Item1;
				// After the rebuild, indexes that no longer exist are skipped.
				if (rowIndex < dataGridView1.RowCount)
				{
					DataGridViewRow dataGridViewRow2 = dataGridView1.Rows[rowIndex];
					int columnIndex = (int)((Tuple<uint, uint>)arrayList[k]).Item2;
					if (columnIndex < dataGridViewRow2.Cells.Count)
					{
						dataGridViewRow2.Cells[columnIndex].Selected = true;
					}
				}
			}
			if (firstRowIndex != -1 && firstRowIndex < dataGridView1.RowCount && dataGridView1.Rows[firstRowIndex].Cells.Count > 0)
			{
				dataGridView1.FirstDisplayedCell = dataGridView1.Rows[firstRowIndex].Cells[0];
			}
		}

		/// <summary>
		/// For each ticked leaf that holds a checked pipe, climbs to its level-1 ancestor and
		/// checks that whole subtree, then rebuilds the grid once.
		/// </summary>
		private void CheckallButton_ButtonClick(object sender, EventArgs e)
		{
			for (int rootIndex = 0; rootIndex < treeViewPipe.Nodes.Count; rootIndex++)
			{
				TreeNode treeNode = treeViewPipe.Nodes[rootIndex];
				List<TreeNode> checkedFileKeyTreeNode = GetCheckedFileKeyTreeNode(treeNode);
				for (int leafIndex = 0; leafIndex < checkedFileKeyTreeNode.Count; leafIndex++)
				{
					List<ValleLia.Tools.SpotPartsTreeItem> list = checkedFileKeyTreeNode[leafIndex].Tag as List<ValleLia.Tools.SpotPartsTreeItem>;
					if (list == null || list.Count <= 0)
					{
						continue;
					}
					bool found = false;
					for (int itemIndex = 0; itemIndex < list.Count; itemIndex++)
					{
						if (checkedPipes.Contains(list[itemIndex].FolderFullID))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						continue;
					}
					TreeNode treeNode2 = checkedFileKeyTreeNode[leafIndex];
					if (treeNode2.Parent != null)
					{
						// Stops at level 1 or at a root, whichever comes first.
						while (treeNode2.Level != 1)
						{
							treeNode2 = treeNode2.Parent;
							if (treeNode2.Parent == null)
							{
								break;
							}
						}
					}
					if (treeNode2 != null)
					{
						// multiSel keeps the cascaded AfterCheck events to recording pipes, with
						// no grid rebuild for each node.
						multiSel = true;
						treeNode2.Checked = true;
						CheckTreeNodes(treeNode2.Nodes, check: true);
						multiSel = false;
					}
				}
			}
			SetList();
		}

		private void UncheckallButton_ButtonClick(object sender, EventArgs e)
		{
			// Runs without suppression, so each change still reaches ChangeCheckBoxState before
			// CheckClearPipe empties the list.
			CheckTreeNodes(treeViewPipe.Nodes, check: false);
			CheckClearPipe();
			SetList();
			((Control)dataGridView1).Enabled = false;
			checkallButton.Enabled = false;
		}

		private void CheckBoxMul_CheckedChanged(object sender, EventArgs e)
		{
			// Switching to single select clears every check and empties the grid.
			if (!checkBoxMul.Checked)
			{
				CheckClearPipe();
				SetList();
			}
		}

		private void LanguageComboBox_SelectedIndexChenged(object sender, EventArgs e)
		{
			// Rebuilding the tree drops its ticks, but checkedPipes is left untouched.
			ValleLia.Application.SpotPartsTreeLanguage = LanguageType;
			SetPartsTree();
		}

		/// <summary>
		/// The grid can reuse its editing control, so the handler is removed before it is added to
		/// avoid duplicate subscriptions.
		/// </summary>
		private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control == null)
			{
				return;
			}
			if (previewKeyDownDelegate == null)
			{
				previewKeyDownDelegate = DataGridViewEditing_PreviewKeyDown;
			}
			e.Control.PreviewKeyDown -= previewKeyDownDelegate;
			e.Control.PreviewKeyDown += previewKeyDownDelegate;
		}

		/// <summary>
		/// Records every selected cell outside the size column so that one typed value can be
		/// applied to all of them; a row with no size gets size 0.
		/// </summary>
		private void DataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			editRows.Clear();
			editCells.Clear();
			foreach (DataGridViewCell selectedCell in dataGridView1.SelectedCells)
			{
				if (selectedCell.ColumnIndex != 0)
				{
					CellData cellData = new CellData();
					cellData.RowIndex = selectedCell.RowIndex;
					cellData.ColIndex = selectedCell.ColumnIndex;
					if (dataGridView1[0, selectedCell.RowIndex].Value != null)
					{
						cellData.Size = StringConvert.ToDouble(dataGridView1[0, selectedCell.RowIndex].Value.ToString());
					}
					cellData.ConnectName = dataGridView1.Columns[selectedCell.ColumnIndex].Name;
					editCells.Add(cellData);
				}
			}
		}

		/// <summary>
		/// Applies the typed value, or 0 when the cell is empty, to every snapshot cell and writes
		/// it to the items and the settings. Cells showing "-" are skipped entirely. For example
		/// three selected cells set to 30 give three SetInsertLength calls per joint and pipe pair.
		/// </summary>
		private void DataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			double length = 0.0;
			if (dataGridView1[e.ColumnIndex, e.RowIndex].Value != null)
			{
				length = StringConvert.ToDouble(dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString());
			}
			foreach (CellData editCell in editCells)
			{
				if (editCell.RowIndex != e.RowIndex || editCell.ColIndex != e.ColumnIndex)
				{
					if (dataGridView1[editCell.ColIndex, editCell.RowIndex].Value != null)
					{
						string text = "-";
						if (dataGridView1[editCell.ColIndex, editCell.RowIndex].Value.ToString() == text)
						{
							continue;
						}
					}
					dataGridView1[editCell.ColIndex, editCell.RowIndex].Value = length;
				}
				// Updating the items keeps the in-memory grid data in line with the settings until
				// the next SetList.
				items.SetCustomData(editCell.ConnectName, editCell.Size, length);
				InsertLengthItem insertLengthItem = items[editCell.ConnectName, editCell.Size];
				if (insertLengthItem != null)
				{
					insertLengthItem.Difference = false;
				}
				foreach (string checkedJoint in checkedJoints)
				{
					foreach (string checkedPipe in checkedPipes)
					{
						settings.SetInsertLength(checkedJoint, checkedPipe, editCell.ConnectName, editCell.Size, length);
					}
				}
			}
		}

		/// <summary>
		/// User-driven checks only; code-driven changes set noCheckEvent first.
		/// </summary>
		private void TreeViewPipe_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (!noCheckEvent)
			{
				ChangeCheckBoxState(e.Node, e.Node.Nodes);
			}
		}

		private void TreeViewPipe_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			collapsed = false;
		}

		/// <summary>
		/// In single-select mode, selecting a node toggles its check unless the selection comes
		/// from a collapse.
		/// </summary>
		private void TreeViewPipe_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (!checkBoxMul.Checked && !collapsed)
			{
				e.Node.Checked = !e.Node.Checked;
			}
		}

		/// <summary>
		/// Root nodes never take a check.
		/// </summary>
		private void TreeViewPipe_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Level <= 0)
			{
				e.Cancel = true;
			}
		}

		private void TreeViewPipe_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			collapsed = true;
		}

		private void TreeViewPipe_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
		}

		/// <summary>
		/// Same path as AfterCheck, for clicks reported by the three-state tree.
		/// </summary>
		private void TreeViewPipe_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (!noCheckEvent)
			{
				ChangeCheckBoxState(e.Node, e.Node.Nodes);
			}
		}

		/// <summary>
		/// A left click on a non-root label toggles it: Unchecked becomes Checked, and Checked or
		/// Indeterminate becomes Unchecked. It then runs the same handler as a checkbox click.
		/// </summary>
		private void TreeViewPipe_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			if (sender is ThreeStateCheckTreeView threeStateCheckTreeView)
			{
				Point location = e.Location;
				TreeViewHitTestInfo treeViewHitTestInfo = ((TreeView)threeStateCheckTreeView).HitTest(location.X, location.Y);
				if (treeViewHitTestInfo.Location == TreeViewHitTestLocations.Label && treeViewHitTestInfo.Node.Level > 0)
				{
					if (treeViewPipe.GetCheckBoxState(treeViewHitTestInfo.Node) == ThreeStateCheckTreeView.CheckBoxState.Unchecked)
					{
						treeViewPipe.SetCheckBoxState(treeViewHitTestInfo.Node, ThreeStateCheckTreeView.CheckBoxState.Checked);
					}
					else
					{
						treeViewPipe.SetCheckBoxState(treeViewHitTestInfo.Node, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
					}
					ChangeCheckBoxState(treeViewHitTestInfo.Node, treeViewHitTestInfo.Node.Nodes);
				}
			}
		}
	}
}
