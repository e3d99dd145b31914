using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	public class PipeInsertLengthForMaterialSettingsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBoxMul;
		private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeViewPipe;
		private ValleLia.Forms.Controls.ValueBox languageComboBox;
		private System.Windows.Forms.PictureBox pictureBox1;
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.FlatButton checkallButton;
		private ValleLia.Forms.Controls.FlatButton uncheckallButton;
		private ValleLia.Forms.Controls.FlatButton flatButtonReset;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		private ValleLia.Forms.Controls.SplitContainer splitContainer2;
		private ValleLia.Forms.Controls.FlatButton minusButton;
		private ValleLia.Forms.Controls.FlatButton plusButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		private const int TreeDisableCheckLevel		= 1;

		// 配管情報の階層表示レベル(ツリーの左に＋表示されるレベル=0)
		private const int PipeTreeDisableCheckLevel	= 0;

		private PipeInsertLengthSettings settings;
		private PartsSheets partsSheets;

		private class Sorter : System.Collections.IComparer
		{
			public int Compare( Object x, Object y )
			{
				DataGridViewRow dgrx = (DataGridViewRow)x;
				DataGridViewRow dgry = (DataGridViewRow)y;
				var valueX = StringConvert.ToDouble(dgrx.Cells[0].Value.ToString());
				var valueY = StringConvert.ToDouble(dgry.Cells[0].Value.ToString());
				return valueX.CompareTo(valueY);
			}
		}

		private class InsertLengthItem : IComparable
		{
			public double Size;
			public double DefaultLength;
			public double CustomLength;
			public bool Customized;

			public bool Difference;

			public double Length
			{
				get
				{
					if (this.Customized) {
						return this.CustomLength;
					}
					return this.DefaultLength;
				}
			}

			public int CompareTo(object obj)
			{
				if (obj.GetType() == typeof(InsertLengthItem)) {
					InsertLengthItem item = obj as InsertLengthItem;
					return this.Size.CompareTo(item.Size);
				}
				throw new ArgumentException("object is not a InsertLengthItem");
			}

			public InsertLengthItem Clone()
			{
				InsertLengthItem item = new InsertLengthItem();
				item.Size = this.Size;
				item.DefaultLength = this.DefaultLength;
				item.CustomLength = this.CustomLength;
				item.Customized = this.Customized;
				item.Difference = this.Difference;
				return item;
			}
		}

		private class InsertLengthItems
		{
			private Dictionary<string, Dictionary<double, InsertLengthItem>> connects;
			private PartsSheets partsSheets;

			public InsertLengthItems(PartsSheets partsSheets)
			{
				this.partsSheets = partsSheets;
				this.connects = new Dictionary<string, Dictionary<double, InsertLengthItem>>();
			}

			public InsertLengthItem this[string connect, double size]
			{
				get {
					if (this.connects.ContainsKey(connect) && this.connects[connect].ContainsKey(size)) {
						return this.connects[connect][size];
					}
					return null;
				}
			}

			public List<string> ConnectNames
			{
				get {
					var keys = new List<string>();
					foreach (var connect in this.connects.Keys) {
						keys.Add(connect);
					}
					return keys;
				}
			}

			public void Add(string jointName)
			{
				if (string.IsNullOrEmpty(jointName)) {
					return;
				}
				var jointItem = this.partsSheets.GetPartsItem(jointName);
				if (jointItem != null && jointItem.ChainedItems != null) {
					foreach (var chained in jointItem.ChainedItems) {
						if (!string.IsNullOrEmpty(chained.ConnectTypeName) && chained.ConnectTypeName.Contains("フランジ") == false) {
							var connectName = chained.ConnectTypeName + "(" + chained.InsertTypeName + ")";
							if (!this.connects.ContainsKey(connectName)) {
								var dictSize = new Dictionary<double, InsertLengthItem>();
								this.connects[connectName] = dictSize;
							}
							var dict = this.connects[connectName];
							var item = new InsertLengthItem();
							item.Size = 0;
							var list = chained.SizeList;
							if (list != null && list.Count > 0) {
								item.Size = chained.SizeList[0];
							}
							item.DefaultLength = chained.InsertLength;
							if (!dict.ContainsKey(item.Size)) {
								dict[item.Size] = item;
							} else {
								if (dict[item.Size].Length != item.Length) {
									dict[item.Size].Difference = true;
								}
							}
						}
					}
				}
			}

			public void SetCustomData(string connectName, double size, double length)
			{
				if (!this.connects.ContainsKey(connectName)) {
					var dictSize = new Dictionary<double, InsertLengthItem>();
					this.connects[connectName] = dictSize;
				}
				var dict = this.connects[connectName];

				if (dict.ContainsKey(size)) {
					var item = dict[size];
					item.CustomLength = length;
					item.Customized = item.DefaultLength != length ? true : false;
					item.Difference = false;
				}
			}

			public List<InsertLengthItem> GetOutputList(string connectName)
			{
				if (!this.connects.ContainsKey(connectName)) {
					return null;
				}
				var outputs = new List<InsertLengthItem>();
				foreach (InsertLengthItem item in this.connects[connectName].Values) {
					outputs.Add(item);
				}
				outputs.Sort();
				return outputs;
			}

			public void ClearCustoms()
			{
				foreach (Dictionary<double, InsertLengthItem> sizes in this.connects.Values)
				{
					foreach (InsertLengthItem item in sizes.Values)
					{
						if (item != null)
						{
							item.Customized = false;
						}
					}
				}
			}

			public void Join(InsertLengthItems value)
			{
				foreach (var connectName in value.connects.Keys) {
					if (!this.connects.ContainsKey(connectName)) {
						this.connects[connectName] = new Dictionary<double, InsertLengthItem>();
					}
					foreach (var size in value.connects[connectName].Keys) {
						if (this.connects[connectName].ContainsKey(size)) {
							if (value.connects[connectName][size].Difference ||
							    this.connects[connectName][size].Length != value.connects[connectName][size].Length) {
								this.connects[connectName][size].Difference = true;
							}
						} else {
							this.connects[connectName][size] = value.connects[connectName][size];
						}
					}
				}
			}

			public InsertLengthItems Clone() {
				var value = new InsertLengthItems(this.partsSheets);
				foreach (var connectName in this.connects.Keys) {
					var layout = new Dictionary<double, InsertLengthItem>();
					var sizes = this.connects[connectName];
					foreach (var size in sizes.Keys) {
						layout[size] = sizes[size].Clone();
					}
					value.connects[connectName] = layout;
				}
				return value;
			}
		}

		private PipeInsertLengthForMaterialSettingsDialog.InsertLengthItems items;
		private List<string> checkedPipes;
		private List<string> checkedJoints;

		private Dictionary<string, string> insertTypeNames;
		private TreeNode ignoreNode;
		private List<string> connectNames;
		private List<int> editRows;

		private class CellData
		{
			public int			RowIndex;
			public int			ColIndex;
			public double		Size;
			public string		ConnectName;
		}

		private List<CellData> editCells;
		private bool multiSel;
		private bool noCheckEvent;
		private bool collapsed;
		private PreviewKeyDownEventHandler previewKeyDownDelegate;
		private string insertTypeName;
		private ValleLia.Tools.ValueList connectTypeNameValueList;
		private ValleLia.Tools.ValueList connectInsertTypeValueList;

		private Dictionary<string, bool>	expandNodePathList;

		private string treeViewPipeTopNodePath;

		public PipeInsertLengthForMaterialSettingsDialog(PartsSheets partsSheets,
		                                                 PipeInsertLengthSettings settings,
		                                                 string insertTypeName,
		                                                 string insertTypeNameMultiLang,
		                                                 string otherImageKey,
		                                                 List<string> checkedJointList,
		                                                 List<string> checkedPipeList,
		                                                 Dictionary<string, bool> expandNodePath,
		                                                 string topnodePath
		                                                )
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			this.settings = settings;
			this.partsSheets = partsSheets;

			this.expandNodePathList = expandNodePath;

			this.checkedPipes = checkedPipeList;
			this.checkedJoints = checkedJointList;

			this.editRows = new List<int>();
			this.editCells = new List<CellData>();

			this.connectTypeNameValueList = Application.PartAttributeJudgeTable.GetPipeConnectTypeList();
			this.connectInsertTypeValueList = Application.ValueLists["ChainedInsertTypeName"];
			this.pictureBox1.Image = Application.OtherImages.get_LanguageImage(otherImageKey);

			this.insertTypeName = insertTypeName;
			LoadSpecList(insertTypeName);

			this.Text = "每个管材的设置";
			InitializeLanguageComboBox();
			SetPartsTree();

			CheckBoxMul_CheckedChanged(null, null);

			this.treeViewPipeTopNodePath = topnodePath;
		}

		public System.Boolean IsShowConnect(System.String connectName)
		{
			var remove = "";
			var key = connectName.Replace("(オス)", remove).Replace("(メス)", remove);
			return this.insertTypeNames.ContainsKey(key);
		}

		public System.Boolean IsFlare(System.String connectName)
		{
			return connectName.StartsWith("フレア") || connectName.StartsWith("管端つば出し");
		}

		/// <summary>
		/// 配管長さ設定値
		/// </summary>
		public PipeInsertLengthSettings Settings
		{
			get { return this.settings; }
		}

		/// <summary>
		/// 展開言語種別
		/// </summary>
		public SpotPartsTreeLanguage LanguageType
		{
			get {
				if (0 <= this.languageComboBox.SelectedIndex) {
					if (this.languageComboBox.Value == SpotPartsTreeLanguage.CN.ToString()) {
						return SpotPartsTreeLanguage.CN;
					}
					if (this.languageComboBox.Value == SpotPartsTreeLanguage.EN.ToString()) {
						return SpotPartsTreeLanguage.EN;
					}
					return SpotPartsTreeLanguage.JP;
				}
				return Application.SpotPartsTreeDefaultLanguage;
			}
			set
			{
				if (this.languageComboBox.Value != value.ToString()) {
					int index = 0;
					if (0 < this.languageComboBox.Items.Count) {
						do {
							var item = this.languageComboBox.Items[index] as ValueListItem;
							if (item != null) {
								if (item.Value == value.ToString()) {
									break;
								}
							}
							index = index + 1;
						} while (index < this.languageComboBox.Items.Count);
						if (index < this.languageComboBox.Items.Count) {
							this.languageComboBox.SelectedIndex = index;
							Application.SpotPartsTreeLanguage = value;
							return;
						}
					}
					this.languageComboBox.SelectedIndex = 0;
					Application.SpotPartsTreeLanguage = Application.SpotPartsTreeDefaultLanguage;
				}
			}
		}

		private void SetPartsTree()
		{
			string path = Application.get_ValueLists(this.LanguageType)["PartsSubSetTreeCategory"].get_NameOfValue("PipeMaterial");//配管部材
			var levels = new int[] { PipeTreeDisableCheckLevel };

			this.treeViewPipe.Nodes.Clear();
			var tryPath = @"材料" + @"\" + path;
			var treeNode = SetTreeNodes(tryPath, "", TreeDisableCheckLevel, levels, "", this.treeViewPipe.Nodes);

			this.treeViewPipe.SelectedNode = treeNode;
		}

		// check:
		//   true = check all;
		//   false = uncheck all.
		private void CheckTreeNodes(TreeNodeCollection nodes, bool check)
		{
			foreach (TreeNode node in nodes)
			{
				if (node != this.ignoreNode && node.Level > 0)
				{
					var state = this.treeViewPipe.GetCheckBoxState(node);
					if (check)
					{
						if (state != ThreeStateCheckTreeView.CheckBoxState.Checked)
						{
							this.treeViewPipe.SetCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Checked);
							node.Checked = check;
						}
					}
					else
					{
						if (state != ThreeStateCheckTreeView.CheckBoxState.Unchecked)
						{
							this.treeViewPipe.SetCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
							node.Checked = false;
						}
					}
				}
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

		private void CheckTreeNodes(TreeNodeCollection nodes)
		{
			CheckTreeNodes(nodes, false);
		}

		private void SetChildNodesPipe(TreeNode node)
		{
			if (node.Nodes.Count != 1) {
				return;
			}
			if (node.Nodes[0].Name == "dummy_node")
			{
				var levels = new int[]{ PipeTreeDisableCheckLevel };
				var disableCheckLevel = node.Level + 1;
				var length = levels.Length;
				if (length != 1 || levels[0] != PipeTreeDisableCheckLevel)
				{
					int index = 0;
					int levelSum = 0;
					var size = levels.Length;
					if (0 < size)
					{
						do {
							levelSum = levelSum + levels[index];
							index = index + 1;
							if (size <= index) {
								break;
							}
						} while (index < disableCheckLevel);
						disableCheckLevel = levelSum;
					}
				}
				node.Nodes.Clear();
				if (!String.IsNullOrEmpty(node.Name))
				{
					var topName = "";
					this.SetTreeNodes(node.Name, topName, disableCheckLevel+1, levels, topName, node.Nodes);
				}
			}
		}

		private TreeNode SetTreeNodes(string path, string pathSel, int level, int[] levels, string topname, TreeNodeCollection nodes)
		{
			TreeNode newNode;
			SpotPartsTree tree = Application.get_SpotPartsTreeSystem(this.LanguageType).FindTreeByFullName(path);
			if (tree == null) {
				return null;
			}
			ValueList vl = Application.get_ValueLists(this.LanguageType)["LinguisticAnotherPart"];
			var fittingRefrigerant = vl.get_NameOfValue("FittingRefrigerant");
			vl = Application.get_ValueLists(this.LanguageType)["RefrigerantPipeCategory"];
			var refrigerantPipe2Tube = vl.get_NameOfValue("RefrigerantPipe2Tube");
			var refrigerantPipe3Tube = vl.get_NameOfValue("RefrigerantPipe3Tube");
			var refrigerantPipe20mm2Tube = vl.get_NameOfValue("RefrigerantPipe20mm2Tube");
			var refrigerantPipe20mm3Tube = vl.get_NameOfValue("RefrigerantPipe20mm3Tube");
			TreeNode sel = null;
			foreach (SpotPartsTree item in tree) {
				if (0 < item.Count) {
					if (item.Name == fittingRefrigerant) {
						continue;
					}
				}
				if (item.Name == refrigerantPipe2Tube ||
					item.Name == refrigerantPipe3Tube ||
					item.Name == refrigerantPipe20mm2Tube ||
					item.Name == refrigerantPipe20mm3Tube) {
					continue;
				}
				var levelView = false;
				if (item.Count != 0) {
					var levelLength = levels.Length;
					if (levelLength != 1 || levels[0] != 0)
					{
						var levelSum = 0;
						for (var index = 0; index < levelLength; ++index)
						{
							if (levels[index] == 0) {
								break;
							}
							levelSum = levelSum + levels[index];
							if (levelSum == level) {
								levelView = true;
								break;
							}
						}
					}
					else {
						levelView = true;
					}
				}
				else {
					levelView = true;
				}
				var parentNodes = nodes;
				var nextTopName = item.Name;
				if (!String.IsNullOrEmpty(topname)) {
					nextTopName = topname + " " + item.Name;
				}
				newNode = null;
				if (levelView) {
					newNode = new TreeNode();
					newNode.Name = path + @"\" + item.Name;
					newNode.Text = nextTopName;
					if (0 < item.Count) {
						newNode.ImageKey = "Folder";
						newNode.SelectedImageKey = newNode.ImageKey;
					} else {
						newNode.ImageKey = "File";
						newNode.SelectedImageKey = newNode.ImageKey;
						var treeItems = new List<SpotPartsTreeItem>();
						for (var treeIndex = 0; treeIndex < item.TreeItemCount; ++treeIndex) {
							treeItems.Add(item.get_TreeItem(treeIndex).Clone());
						}
						newNode.Tag = treeItems;
					}
					nodes.Add(newNode);
					if (0 < newNode.Level) {
						this.treeViewPipe.SetCheckBoxState(newNode, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
					}
					parentNodes = newNode.Nodes;
					nextTopName = "";
					if (pathSel.StartsWith(path + @"\" + item.Name)) {
						sel = (newNode);
					}
				}
				if (0 < item.Count)
				{
					TreeNode tmpSel = SetTreeNodes(path + @"\" + item.Name, pathSel, level+1, levels, nextTopName, parentNodes);
					if (tmpSel != null) {
						sel = tmpSel;
					}
				}
			}
			return sel;
		}

		private void SetList()
		{
			this.dataGridView1.Rows.Clear();
			if (this.checkedJoints.Count != 0 &&
			    this.checkedPipes.Count != 0) {
				this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
				this.dataGridView1.Enabled = true;
				Cursor currentCursor = this.Cursor;
				this.Cursor = Application.Cursors["WaitCursor"];
				var items = new InsertLengthItems(this.partsSheets);
				this.items = items;
				foreach (var jointName in this.checkedJoints) {
					var jointItem = new InsertLengthItems(this.partsSheets);
					// 継手が展開されている部材配置フォルダを取得
					// 部材配置フォルダに登録されている配置の中で、非表示以外をリストに追加して、
					//			部材フォルダに登録されている配置の中で、非表示以外をリストに追加する
					var partsFolder = this.partsSheets.GetPartsFolder(jointName);
					if (partsFolder != null && partsFolder.GetPropertyValue("部材配置の非表示", "FALSE") != "TRUE") {
						foreach (var itemID in partsFolder.ItemIDs) {
							var itemName = jointName + @"\" + itemID;
							var partsItem = this.partsSheets.GetPartsItem(itemName);
							if (partsItem == null || partsItem.GetPropertyValue("部材配置の非表示", "FALSE") != "TRUE") {
								jointItem.Add(itemName);
							}
						}
						PipeInsertLengthJointSettings joint;
						if (this.insertTypeName == "フレア加工代" && settings.OtherMachine) {
							joint = settings.GetJoint2(jointName);
						}
						else {
							joint = settings.GetJoint(jointName);
						}
						if (joint != null) {
							var jointSettings = joint.DefaultSettings;
							if (jointSettings != null) {
								var connectNames = jointSettings.ConnectNames;
								this.connectNames = connectNames;
								foreach (var connectName in connectNames) {
									foreach (var size in jointSettings[connectName].Keys) {
										jointItem.SetCustomData(connectName, size, jointSettings[connectName][size]);
									}
								}
							}
						}
					}
					else {
						continue;
					}

					// 配管が展開されている部材配置フォルダを取得
					// 部材配置フォルダに登録されている配置の中で、
					// ・配管情報が含まれているもので、一つに接続名に対して２つ以上寸法が登録されていたら、寸法差分フラグを立てる。
					// ・配管情報が含まれているもので、寸法がひとつだけなら、寸法だけ登録して、寸法差分フラグはOFFに設定する。
					// 部材配置フォルダに登録されている配置の中で、配管情報が含まれていないものは、上記継手と統合する。
					var tmpItems = new Dictionary<string, List<double>>();
					foreach (var pipeName in this.checkedPipes) {
						PipeInsertLengthPipeSettings pipe;
						if (this.insertTypeName == "フレア加工代" && settings.OtherMachine) {
							pipe = settings.GetPipe2(jointName, pipeName);
						}
						else {
							pipe = settings.GetPipe(jointName, pipeName);
						}
						if (pipe != null) {
							var connectNames = pipe.ConnectNames;
							this.connectNames = connectNames;
							foreach (var connectName in connectNames) {
								foreach (var size in pipe[connectName].Keys) {
									if (tmpItems.ContainsKey(connectName)) {
										var sizeItem = tmpItems[connectName];
										if (!sizeItem.Contains(size)) {
											sizeItem.Add(size);
										}
									} else {
										var item = new List<double>();
										item.Add(size);
										tmpItems[connectName] = item;
									}
								}
							}
						}
					}
					if (tmpItems.Count == 0) {
						this.items.Join(jointItem);
						continue;
					}
					// 配管情報がある場合に展開する。
					// 各配管毎に処理を進めていくと、既に配管Aで登録した継ぎ手長さの情報を
					// 配管Bで処理するとき、そのまま処理する配管が登録されていないので、
					// データが消えてしまう。
					// デフォルト値をクローンしたデータを作って置いて、このデータをベースに登録した
					// 配管の情報を使用して登録を行うようにする。
					var cloneJointItem = jointItem.Clone();
					foreach (var pipeName in this.checkedPipes) {
						PipeInsertLengthPipeSettings pipe;
						if (this.insertTypeName == "フレア加工代" && settings.OtherMachine) {
							pipe = settings.GetPipe2(jointName, pipeName);
						}
						else {
							pipe = settings.GetPipe(jointName, pipeName);
						}
						var thisJointItem = jointItem.Clone();
						if (pipe != null) {
							foreach (var connectName in tmpItems.Keys) {
								var sizeValues = tmpItems[connectName];
								for (var sizeIndex = 0; sizeIndex < sizeValues.Count; ++sizeIndex) {
									var customLengths = pipe[connectName];
									if (customLengths != null && customLengths.ContainsKey(sizeValues[sizeIndex])) {
										thisJointItem.SetCustomData(connectName, sizeValues[sizeIndex], customLengths[sizeValues[sizeIndex]]);
									} else {
										var sizeValue = cloneJointItem[connectName, sizeValues[sizeIndex]];
										if (sizeValue != null) {
											thisJointItem.SetCustomData(connectName, sizeValues[sizeIndex], sizeValue.Length);
										}
									}
								}
							}
							this.items.Join(thisJointItem);
						}
						else {
							this.items.Join(cloneJointItem);
						}
					}
				}

				while (1 < this.dataGridView1.Columns.Count) {
					this.dataGridView1.Columns.RemoveAt(1);
				}

				// 接続名をキーにして寸法ラインを出力する
				this.connectNames = this.items.ConnectNames;
				var keys = new Dictionary<double, string[]>();

				var index = 1;
				foreach (var connectName in this.connectNames) {

					if (IsShowConnect(connectName) == false) {
						continue;
					}

					var headerText = GetDisplayConnectName(connectName);
					var col = this.dataGridView1.Columns.Add(connectName.Replace("()", ""), headerText.Replace("()", ""));
					this.dataGridView1.Columns[col].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
					this.dataGridView1.Columns[col].SortMode = DataGridViewColumnSortMode.NotSortable;

					foreach (var sizeItem in this.items.GetOutputList(connectName)) {
						if (!keys.ContainsKey(sizeItem.Size)) {
							string[] data = new string[this.connectNames.Count + 1];
							data[0] = "";
							for (var i = 1; i < this.connectNames.Count + 1; ++i) {
								data[i] = "-";
							}
							keys[sizeItem.Size] = data;
						}
						keys[sizeItem.Size][0] = sizeItem.Size.ToString();
						keys[sizeItem.Size][index] = sizeItem.Difference ? " " : sizeItem.Length.ToString();
					}
					index++;
				}

				foreach (double key in keys.Keys) {
					int row = this.dataGridView1.Rows.Add(keys[key]);
					for (int col = 1; col < 5; col++) {
						if (col < this.dataGridView1.Rows[row].Cells.Count &&
						    this.dataGridView1.Rows[row].Cells[col].Value != null &&
						    this.dataGridView1.Rows[row].Cells[col].Value.ToString() == "-") {
							this.dataGridView1.Rows[row].Cells[col].ReadOnly = true;
						}
					}
				}

				if (this.dataGridView1.Rows.Count == 0) {
					this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
					this.dataGridView1.Enabled = false;
				}

				this.dataGridView1.Sort(new Sorter());

				this.Cursor = currentCursor;
			} else {
				this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
				this.dataGridView1.Enabled = false;
			}
		}

		private void GetTreeNodes(string basePath, System.Windows.Forms.TreeNodeCollection nodes, List<string> list)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked == true)
				{
					list.Add(basePath + node.FullPath);
				}
				if (node.Nodes != null && node.Nodes.Count > 0)
				{
					GetTreeNodes(basePath, node.Nodes, list);
				}
			}
		}

		private void CheckClearPipe()
		{
			this.noCheckEvent = true;
			CheckTreeNodes(this.treeViewPipe.Nodes);
			this.checkedPipes.Clear();
			this.noCheckEvent = false;
		}

		private void LoadSpecList(string insertTypeName) {
			this.insertTypeNames = new Dictionary<string, string>();
			var loader = new XmlLoader("SpecList_CN.xml");
			var specListNode = loader.GetNode("//root:Construction[attribute::Kind=\"配管用\"]");
			if (specListNode != null && specListNode.ChildNodes != null) {
				foreach (XmlNode node in specListNode.ChildNodes) {
					if (node.NodeType == XmlNodeType.Comment) {
						continue;
					}
					if (node.Attributes["type"] != null && node.Attributes["type"].InnerText == insertTypeName) {
						this.insertTypeNames[node.InnerText] = node.InnerText;
					}
				}
			}
		}

		private string GetDisplayConnectName(string connectName)
		{
			var empty = "";
			var connectionName = connectName.Replace("(オス)", empty).Replace("(メス)", empty).Replace("()", empty);
			string connectTypeName = this.connectTypeNameValueList.get_NameOfValue(connectionName);
			if (connectTypeName != null) {
				return connectName.Replace(connectionName, connectTypeName).Replace("(オス)", "(" + connectInsertTypeValueList.get_NameOfValue("オス") + ")").Replace("(メス)", "(" + connectInsertTypeValueList.get_NameOfValue("メス") + ")");
			}
			return connectName;
		}

		private string GetReverseDisplayConnectName(string connectName)
		{
			if (string.IsNullOrEmpty(connectName)) {
				return connectName;
			}
			var empty = "";
			var connectionName = connectName.Replace("(" + connectInsertTypeValueList.get_NameOfValue("オス") + ")", "").Replace("(" + connectInsertTypeValueList.get_NameOfValue("メス") + ")", empty).Replace("()", empty);
			string connectTypeValue = this.connectTypeNameValueList.get_ValueOfName(connectionName);
			if (connectTypeValue != null) {
				return connectName.Replace(connectionName, connectTypeValue).Replace("(" + connectInsertTypeValueList.get_NameOfValue("オス") + ")", "(オス)").Replace("(" + connectInsertTypeValueList.get_NameOfValue("メス") + ")", "(メス)");
			}
			return connectName;
		}

		private void InitializeLanguageComboBox()
		{
			if (Application.SpotPartsTreeLanguagePack.Enabled)
			{
				var tmpList = new List<string>();
				foreach ( var languagePack in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack()) {
					tmpList.Add(languagePack.ToString());
				}

				if (1 < tmpList.Count)
				{
					var selectedIndex = 0;
					var vl = Application.ValueLists["LaunguageType"];
					for (var index = 0; index < vl.Count; ++index)
					{
						if ( tmpList.Contains(vl[index].Value) ) {
							if (vl[index].Value == Application.SpotPartsTreeLanguage.ToString()) {
								selectedIndex = this.languageComboBox.Items.Count;
							}
							this.languageComboBox.Items.Add(vl[index]);
						}
					}
					if (0 <= selectedIndex && selectedIndex < this.languageComboBox.Items.Count)
					{
						this.languageComboBox.SelectedIndex = selectedIndex;
					}
					return;
				}
			}
			this.languageComboBox.Visible = false;
			this.splitContainer1.Panel1Collapsed = true;
		}

		private List<TreeNode> GetCheckedFileKeyTreeNode(TreeNode node)
		{
			var checkedNodes	= new List<TreeNode>();
			if (node == null) return checkedNodes;
			for (var index = 0; index < node.Nodes.Count; ++index)
			{
				var n = node.Nodes[index];
				if (n.ImageKey == "File" && this.treeViewPipe.IsCheckBoxChecked(n) == true)
				{
					checkedNodes.Add(n);
				}
				else
				{
					checkedNodes.AddRange(GetCheckedFileKeyTreeNode(n));
				}
			}
			return checkedNodes;
		}

		private void ChangeCheckBoxState(TreeNode node, ThreeStateCheckTreeView.CheckBoxState state)
		{
			this.noCheckEvent = true;
			this.treeViewPipe.SetCheckBoxState(node, state);
			var parent = node;
			while (parent.Parent != null && 0 < parent.Parent.Level) {
				var unCheckedCount = 0;
				var checkedCount = 0;
				var parentNodes = parent.Parent.Nodes;
				foreach (TreeNode item in parentNodes)
				{
					var chk = this.treeViewPipe.GetCheckBoxState(item);
					if (chk == ThreeStateCheckTreeView.CheckBoxState.Checked) {
						checkedCount++;
					} else if (chk == ThreeStateCheckTreeView.CheckBoxState.Unchecked) {
						unCheckedCount++;
					}
				}
				if (parentNodes.Count == unCheckedCount) {
					this.treeViewPipe.SetCheckBoxState(parent.Parent, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
				} else if (parentNodes.Count == checkedCount) {
					this.treeViewPipe.SetCheckBoxState(parent.Parent, ThreeStateCheckTreeView.CheckBoxState.Checked);
				} else {
					this.treeViewPipe.SetCheckBoxState(parent.Parent, ThreeStateCheckTreeView.CheckBoxState.Indeterminate);
				}
				parent = parent.Parent;
			}
			this.noCheckEvent = false;
		}

		private void ChangeCheckBoxState(TreeNode node, TreeNodeCollection nodes)
		{
			var chk = this.treeViewPipe.IsCheckBoxChecked(node);
			var state = this.treeViewPipe.GetCheckBoxState(node);
			if (node.ImageKey == "Folder") {
				// フォルダがクリックされた、すべての配下を対象にする
				if (this.multiSel == false) {
					if (this.checkBoxMul.Checked == false) {
						CheckClearPipe();
						this.noCheckEvent = true;
						this.treeViewPipe.SetCheckBoxState(node, state);
						this.noCheckEvent = false;
					}
					this.multiSel = true;
					if (chk)
					{
						SetChildNodesPipe(node);	//子要素の追加
					}
					CheckTreeNodes(nodes, chk);
					if (chk)
					{
						foreach (TreeNode n in nodes)
						{
							var tag = n.Tag as List<SpotPartsTreeItem>;
							if (tag != null && 0 < tag.Count) {
								for (var index = 0; index < tag.Count; ++index)
								{
									if (this.checkedPipes.Contains(tag[index].FolderFullID) == false)
									{
										this.checkedPipes.Add(tag[index].FolderFullID);
									}
								}
							}
						}
					}
					else
					{
						foreach (TreeNode n in nodes)
						{
							var tag = n.Tag as List<SpotPartsTreeItem>;
							if (tag != null && 0 < tag.Count) {
								for (var index = 0; index < tag.Count; ++index)
								{
									this.checkedPipes.Remove(tag[index].FolderFullID);
								}
							}
						}
					}
					this.multiSel = false;
				}
				else {
					return;
				}
			}
			else {
				if (chk) {
					this.noCheckEvent = true;
					if (this.multiSel == false) {
						if (this.checkBoxMul.Checked == false)
					    {
					        CheckClearPipe();
					    }
					}
					this.ChangeCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Checked);
					this.noCheckEvent = false;
					var tag = node.Tag as List<SpotPartsTreeItem>;
					if (tag != null && 0 < tag.Count) {
						for (var index = 0; index < tag.Count; ++index) {
							if (!this.checkedPipes.Contains(tag[index].FolderFullID)) {
								this.checkedPipes.Add(tag[index].FolderFullID);
							}
						}
					}
				}
				else {
					if (this.multiSel == false && this.checkBoxMul.Checked == false) {
						CheckClearPipe();
					}
					else {
						ChangeCheckBoxState(node, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
					}
					var tag = node.Tag as List<SpotPartsTreeItem>;
					if (tag != null && 0 < tag.Count) {
						for (var index = 0; index < tag.Count; ++index) {
							this.checkedPipes.Remove(tag[index].FolderFullID);
						}
					}
				}
			}
			if (this.multiSel == false) {
				SetList();
			}
			if (0 < this.checkedPipes.Count) {
				this.checkallButton.Enabled = true;
			} else {
				this.checkallButton.Enabled = false;
			}
		}

		private void ReNewTreeViewPipeInit(string fullPath)
		{
			this.noCheckEvent = true;
			if (0 < this.checkedPipes.Count) {
				TreeNode sel = null;
				foreach (TreeNode node in this.treeViewPipe.Nodes) {
					var tmpSel = ReNewTreeViewPipe(node, fullPath);
					if (tmpSel != null) {
						sel = tmpSel;
					}
				}

				CheckParentNodeForCheckedChildNode();

				if (sel != null) {
					this.treeViewPipe.TopNode = sel;
				}
			}
			this.noCheckEvent = false;
		}
		private TreeNode ReNewTreeViewPipe(TreeNode node, string fullPath)
		{
			TreeNode sel = null;
			if (this.expandNodePathList.ContainsKey(node.FullPath)) {
				node.Expand();
			}
			if (node.Nodes.Count > 0) {
				foreach (TreeNode n in node.Nodes) {
					var tmpSel = ReNewTreeViewPipe(n, fullPath);
					if (tmpSel != null) {
						sel = tmpSel;
					}
				}
			} else if (1 <= node.Level) {
				var tag = node.Tag as List<SpotPartsTreeItem>;
				if (tag != null && 0 < tag.Count) {
					for (var index = 0; index < tag.Count; ++index) {
						if (this.checkedPipes.Contains(tag[index].FolderFullID)) {
							this.treeViewPipe.SetCheckBox(node, true);
						}
					}
				}
				if (node.FullPath == fullPath) {
					sel = node;
				}
			}
			if (node.FullPath == fullPath) {
				sel = node;
			}
			return sel;
		}

		private void CheckParentNodeForCheckedChildNode()
		{
			foreach (TreeNode rootNode in this.treeViewPipe.Nodes)
			{
				foreach (var node in GetCheckedFileKeyTreeNode(rootNode))
				{
					var tag = node.Tag as List<SpotPartsTreeItem>;
					if (tag != null && 0 < tag.Count) {
						for (var index = 0; index < tag.Count; ++index) {
							if (this.checkedPipes.Contains(tag[index].FolderFullID) && node.Parent != null) {
								var oneTimeChecked = true;
								foreach (TreeNode chkNode in node.Parent.Nodes) {
									if (this.treeViewPipe.GetCheckBoxState(chkNode) != ThreeStateCheckTreeView.CheckBoxState.Checked) {
										oneTimeChecked = false;
										break;
									}
								}
								if (oneTimeChecked == true) {
									this.treeViewPipe.SetCheckBoxState(node.Parent, ThreeStateCheckTreeView.CheckBoxState.Checked);
								} else {
									this.treeViewPipe.SetCheckBoxState(node.Parent, ThreeStateCheckTreeView.CheckBoxState.Indeterminate);
								}
							}
						}
					}
				}
			}
		}

		private void ReNewcheckedPipes(TreeNode node)
		{
			if (0 < node.Nodes.Count) {
				foreach (TreeNode n in node.Nodes) {
					ReNewcheckedPipes(n);
				}
			}
			else if (node.Level > 1) {
				if ( ThreeStateCheckTreeView.CheckBoxState.Checked == this.treeViewPipe.GetCheckBoxState(node)) {
					var tag = node.Tag as List<SpotPartsTreeItem>;
					if (tag != null && 0 < tag.Count) {
						for (var index = 0; index < tag.Count; ++index) {
							if (this.checkedPipes.Contains(tag[index].FolderFullID) == false) {
								this.checkedPipes.Add(tag[index].FolderFullID);
							}
						}
					}
				}
			}
		}

		private void ReNewcheckedPipes()
		{
			this.checkedPipes.Clear();
			foreach (TreeNode node in this.treeViewPipe.Nodes) {
				ReNewcheckedPipes(node);
			}
		}

		private void ExpandChildNodeCheck(TreeNode node) {
			if (node.IsExpanded == true) {
				expandNodePathList[node.FullPath] = true;
			}
			if (node.Nodes.Count > 0) {
				foreach (TreeNode n in node.Nodes) {
					ExpandChildNodeCheck(n);
				}
			}
		}

		public string GetTopNode()
		{
			return this.treeViewPipeTopNodePath;
		}

		public void AcquireParameters()
		{
			this.checkBoxMul.Checked = Application.Parameters.GetBoolean("CmdPanel.Drawing.PipeInsertLengthForMaterialSettingsDialog.SelectMulti2", false);
		}

		public void UpdateParameters()
		{
			Application.Parameters.set_Boolean("CmdPanel.Drawing.PipeInsertLengthForMaterialSettingsDialog.SelectMulti2", this.checkBoxMul.Checked);
		}

		protected override void OnShown(EventArgs e)
		{
			ReNewTreeViewPipeInit(this.treeViewPipeTopNodePath);
			SetList();
			if (0 < this.checkedPipes.Count) {
				this.checkallButton.Enabled = true;
			} else {
				this.checkallButton.Enabled = false;
			}
			this.treeViewPipeTopNodePath = "";
		}

		protected override void OnClosed(EventArgs e)
		{
			if (null == this.expandNodePathList) {
				this.expandNodePathList = new Dictionary<string, bool>();
			}
			this.expandNodePathList.Clear();
			foreach(TreeNode node in this.treeViewPipe.Nodes) {
				if (node.IsExpanded == true) {
					expandNodePathList[node.FullPath] = true;
				}
				if (node.Nodes.Count > 0) {
					foreach (TreeNode n in node.Nodes) {
						ExpandChildNodeCheck(n);
					}
				}
			}

			if (this.treeViewPipe.TopNode != null) {
				this.treeViewPipeTopNodePath = this.treeViewPipe.TopNode.FullPath;
			}
		}

		private void DataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End) {
				var txtBox = this.dataGridView1.EditingControl as DataGridViewTextBoxEditingControl;
				if (txtBox != null) {
					if (txtBox.SelectionLength == txtBox.TextLength) {    
						txtBox.DeselectAll();
					}
				}
			}
		}

		private void FlatButtonReset_ButtonClick(object sender, EventArgs e)
		{
			var listSelectedCell = new List<Tuple<uint,uint>>();
			foreach (DataGridViewCell cell in this.dataGridView1.SelectedCells) {
				if (cell.RowIndex >= 0 && cell.ColumnIndex >=0)
				{
					if (cell.ColumnIndex == 0)
					{
						// 左側なので、リセットすると言うか、削除処理を実行する。
						var size = StringConvert.ToDouble(cell.Value.ToString());
						for (var i = 1; i < this.dataGridView1.ColumnCount; ++i)
						{
							var jointName = this.dataGridView1.Columns[i].HeaderText;
							jointName = GetReverseDisplayConnectName(jointName);
							var isFlare = !string.IsNullOrEmpty(jointName)
												&& this.settings.IsFlare(jointName)
												&& this.settings.OtherMachine == true;
							foreach (var parent in this.checkedJoints)
							{
								foreach (var pipe in this.checkedPipes)
								{
									this.settings.ClearInsertLength(parent, pipe, size, isFlare);
								}
							}
						}
					}
					else
					{
						var row = this.dataGridView1.Rows[cell.RowIndex];
						if (row.Cells.Count > 0)
						{
							var size = StringConvert.ToDouble(row.Cells[0].Value.ToString());
							// 取得したインデックスを使用して継手長さのみを消去する。
							var jointName = this.dataGridView1.Columns[cell.ColumnIndex].HeaderText;
							jointName = GetReverseDisplayConnectName(jointName);
							foreach (var parent in this.checkedJoints)
							{
								foreach (var pipe in this.checkedPipes)
								{
									this.settings.ClearInsertLength(parent, pipe, jointName, size);
								}
							}
						}
					}
				}
			}

			foreach (DataGridViewCell cell in this.dataGridView1.SelectedCells) {
				if (cell.RowIndex != -1 && cell.ColumnIndex != -1) {
					var item = new Tuple<uint, uint>((uint)cell.RowIndex, (uint)cell.ColumnIndex);
					listSelectedCell.Add(item);
				}
			}

			var colIndex = -1;
			if (this.dataGridView1.FirstDisplayedCell != null)
			{
				colIndex = this.dataGridView1.FirstDisplayedCell.RowIndex;
			}
			SetList();
			foreach (DataGridViewCell selCell in this.dataGridView1.SelectedCells) {
				selCell.Selected = false;
			}
			for (var index = 0; index < listSelectedCell.Count; ++index) {
				if (listSelectedCell[index].Item1 < this.dataGridView1.RowCount) {
					var r1 = this.dataGridView1.Rows[(int)listSelectedCell[index].Item1];
					var cellIndex = (int)listSelectedCell[index].Item2;
					if (cellIndex < r1.Cells.Count) {
						var cell1 = r1.Cells[cellIndex];
						cell1.Selected = true;
					}
				}
			}
			if (0 <= colIndex) {
				if (colIndex < this.dataGridView1.RowCount && 0 < this.dataGridView1.Rows[colIndex].Cells.Count) {
					this.dataGridView1.FirstDisplayedCell = this.dataGridView1.Rows[colIndex].Cells[0];
				}
			}
		}

		private void CheckallButton_ButtonClick(object sender, EventArgs e)
		{
			for (var index = 0; index < this.treeViewPipe.Nodes.Count; ++index) {
				var node = this.treeViewPipe.Nodes[index];
				var nodeList = GetCheckedFileKeyTreeNode(node);
				for (var index2 = 0; index2 < nodeList.Count; ++index2) {
					var n = nodeList[index2];
					var tag = n.Tag as List<SpotPartsTreeItem>;
					if (tag != null && 0 < tag.Count) {
						for (var index3 = 0; index3 < tag.Count; ++index3) {
							if (this.checkedPipes.Contains(tag[index3].FolderFullID)) {
								var tmpNode = n;
								if (tmpNode.Parent != null) {
									while (tmpNode.Level != 1) {
										tmpNode = tmpNode.Parent;
										if (tmpNode.Parent == null) {
											break;
										}
									}
								}
								if (tmpNode != null) {
									this.multiSel = true;
									tmpNode.Checked = true;
									CheckTreeNodes(tmpNode.Nodes, true);
									this.multiSel = false;
								}
								break;
							}
						}
					}
				}
			}
			SetList();
		}

		private void UncheckallButton_ButtonClick(object sender, EventArgs e)
		{
			CheckTreeNodes(this.treeViewPipe.Nodes, false);
			CheckClearPipe();
			SetList();
			this.dataGridView1.Enabled = false;
			this.checkallButton.Enabled = false;
		}

		private void CheckBoxMul_CheckedChanged(object sender, EventArgs e) {
			if (this.checkBoxMul.Checked == false) {
				CheckClearPipe();
				SetList();
			}
		}

		private void LanguageComboBox_SelectedIndexChenged(object sender, EventArgs e)
		{
			Application.SpotPartsTreeLanguage = this.LanguageType;
			SetPartsTree();
		}

		private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control != null) {
				if (null == this.previewKeyDownDelegate) {
					this.previewKeyDownDelegate = new System.Windows.Forms.PreviewKeyDownEventHandler(DataGridViewEditing_PreviewKeyDown);
				}
				e.Control.PreviewKeyDown -= this.previewKeyDownDelegate;
				e.Control.PreviewKeyDown += this.previewKeyDownDelegate;
			}
		}

		private void DataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			this.editRows.Clear();
			this.editCells.Clear();
			// 変更前の値取得
			foreach (DataGridViewCell cell in this.dataGridView1.SelectedCells) {
				if (cell.ColumnIndex == 0) continue;
				var cellData = new CellData();
				cellData.RowIndex = cell.RowIndex;
				cellData.ColIndex = cell.ColumnIndex;
				if (this.dataGridView1[0, cell.RowIndex].Value != null) cellData.Size = StringConvert.ToDouble(this.dataGridView1[0, cell.RowIndex].Value.ToString());
				cellData.ConnectName = this.dataGridView1.Columns[cell.ColumnIndex].Name;
				this.editCells.Add(cellData);
			}
		}

		private void DataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			double size = 0; if (this.dataGridView1[0, e.RowIndex].Value != null) {
				StringConvert.ToDouble(this.dataGridView1[0, e.RowIndex].Value.ToString());
			}
			double length = 0; if (this.dataGridView1[e.ColumnIndex, e.RowIndex].Value != null) {
				length = StringConvert.ToDouble(this.dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString());
			}
			// Item情報更新
			foreach (var cellData in this.editCells) {
				if (cellData.RowIndex != e.RowIndex || cellData.ColIndex != e.ColumnIndex) {
					if (this.dataGridView1[cellData.ColIndex, cellData.RowIndex].Value != null && this.dataGridView1[cellData.ColIndex, cellData.RowIndex].Value.ToString() == "-") {
						continue;
					}
					this.dataGridView1[cellData.ColIndex, cellData.RowIndex].Value = length;
				}
				this.items.SetCustomData(cellData.ConnectName, cellData.Size, length);
				var item = this.items[cellData.ConnectName, cellData.Size];
				if (item != null) {
					item.Difference = false;
				}

				// 保持
				foreach (var joint in this.checkedJoints) {
					foreach (var pipe in this.checkedPipes) {
						this.settings.SetInsertLength(joint, pipe, cellData.ConnectName, cellData.Size, length);
					}
				}
			}
		}

		/// <summary>
		/// ツリー選択前チェック
		/// </summary>
		private void TreeViewPipe_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Level <= 0) {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// ツリー選択後チェック
		/// </summary>
		private void TreeViewPipe_AfterCheck(object sender, TreeViewEventArgs e) {
			if (this.noCheckEvent == false) {
				ChangeCheckBoxState(e.Node, e.Node.Nodes);
			}
		}

		/// <summary>
		/// ツリー選択後選択処理
		/// </summary>
		private void TreeViewPipe_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			this.collapsed = false;
		}
		private void TreeViewPipe_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (this.checkBoxMul.Checked == false) {
				if (this.collapsed == false) {
					e.Node.Checked = !e.Node.Checked;
				}
			}
		}
		/// <summary>
		/// ツリー選択前処理
		/// </summary>
		private void TreeViewPipe_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			this.collapsed = true;
		}
		private void TreeViewPipe_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
		}
		/// <summary>
		/// ツリー選択後クリック処理
		/// </summary>
		private void TreeViewPipe_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (this.noCheckEvent == false) {
				ChangeCheckBoxState(e.Node, e.Node.Nodes);
			}
		}

		private void TreeViewPipe_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				var targetTreeView = sender as ThreeStateCheckTreeView;
				if (targetTreeView != null) {
					var hitTestInfo = targetTreeView.HitTest(e.Location.X, e.Location.Y);
					if (hitTestInfo.Location == TreeViewHitTestLocations.Label && 0 < hitTestInfo.Node.Level) {
						if (this.treeViewPipe.GetCheckBoxState(hitTestInfo.Node) == ThreeStateCheckTreeView.CheckBoxState.Unchecked) {
							this.treeViewPipe.SetCheckBoxState(hitTestInfo.Node, ThreeStateCheckTreeView.CheckBoxState.Checked);
						} else {
							this.treeViewPipe.SetCheckBoxState(hitTestInfo.Node, ThreeStateCheckTreeView.CheckBoxState.Unchecked);
						}
						ChangeCheckBoxState(hitTestInfo.Node, hitTestInfo.Node.Nodes);
					}
				}
			}
		}
		/// <summary>
		/// 使用しているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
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
			else
			{
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(PipeInsertLengthForMaterialSettingsDialog));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.languageComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.splitContainer2 = new ValleLia.Forms.Controls.SplitContainer();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.treeViewPipe = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxMul = new System.Windows.Forms.CheckBox();
			this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonReset = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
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
			this.languageComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChenged);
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
			this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// plusButton
			// 
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// treeViewPipe
			// 
			resources.ApplyResources(this.treeViewPipe, "treeViewPipe");
			this.treeViewPipe.CollapseAllButton = this.minusButton;
			this.treeViewPipe.ExpandAllButton = this.plusButton;
			this.treeViewPipe.Name = "treeViewPipe";
			this.treeViewPipe.UncheckAllButton = this.uncheckallButton;
			this.treeViewPipe.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeViewPipe_CheckBoxClick);
			this.treeViewPipe.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewPipe_BeforeCheck);
			this.treeViewPipe.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewPipe_AfterCheck);
			this.treeViewPipe.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewPipe_BeforeCollapse);
			this.treeViewPipe.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewPipe_AfterCollapse);
			this.treeViewPipe.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewPipe_BeforeExpand);
			this.treeViewPipe.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewPipe_AfterCollapse);
			this.treeViewPipe.MouseClick += new MouseEventHandler(this.TreeViewPipe_MouseClick);
			// 
			// uncheckallButton
			// 
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckallButton.ButtonClick += new System.EventHandler(this.UncheckallButton_ButtonClick);
			// 
			// checkBoxMul
			// 
			resources.ApplyResources(this.checkBoxMul, "checkBoxMul");
			this.checkBoxMul.Name = "checkBoxMul";
			this.checkBoxMul.UseVisualStyleBackColor = true;
			this.checkBoxMul.CheckedChanged += new System.EventHandler(this.CheckBoxMul_CheckedChanged);
			// 
			// checkallButton
			// 
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkallButton.ButtonClick += new System.EventHandler(this.CheckallButton_ButtonClick);
			// 
			// flatButtonReset
			// 
			resources.ApplyResources(this.flatButtonReset, "flatButtonReset");
			this.flatButtonReset.FlatStyle = false;
			this.flatButtonReset.Name = "flatButtonReset";
			this.flatButtonReset.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonReset.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonReset.ButtonClick += new System.EventHandler(this.FlatButtonReset_ButtonClick);
			// 
			// dataGridView1
			// 
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1});
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView1_CellBeginEdit);
			this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView1_CellEndEdit);
			this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(DataGridView_EditingControlShowing);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// PipeInsertLengthForMaterialSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PipeInsertLengthForMaterialSettingsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}

		private void DisposeComponents()
		{
			if (this.components != null) {
				this.components.Dispose();
			}
		}
		#endregion
	}
}
