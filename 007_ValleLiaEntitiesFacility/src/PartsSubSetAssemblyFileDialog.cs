/*
 * Modal tree dialog for picking a part folder from the spot parts tree and reporting it as an ID
 * path looked up in the parts sheets passed in. Callers construct it, may collapse the second
 * panel, call SetRootNodes to fill the tree under a root path, then Expand to preselect an
 * existing part, and read FolderFullID after OK. Selection changes refresh the note label, the OK
 * button and the second panel through treeView_AfterSelect. Double-clicking a file node closes the
 * dialog with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Math =System.Math;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Rectangle = ValleLia.Math.Rectangle;
using ComboBox = ValleLia.Forms.Controls.ComboBox;
using SplitContainer = ValleLia.Forms.Controls.SplitContainer;


namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ツリー選択ダイアログ
	/// </summary>
	public partial class PartsSubSetAssemblyFileDialog : Form
	{
		/// <summary>
		/// PartsSheets
		/// </summary>
		public PartsSheets partsSheets;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="partsSheets">複合部材</param>
		public PartsSubSetAssemblyFileDialog(PartsSheets partsSheets)
		{
			// If initialisation throws, the finally block disposes the half-built form before the
			// exception propagates; on success nothing is disposed.
			bool isSuccess = false;

			try
			{
				InitializeComponent();
				InitializePriorityControls();
				Application.DpiHelper.SetupDefaultFont(this);

				this.partsSheets = partsSheets;

				isSuccess = true;
			}
			finally
			{
				if (!isSuccess)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubSetAssemblyFileDialog));
			this.splitContainer1 = new SplitContainer();
			this.label1 = new System.Windows.Forms.Label();
			this.treeView = new SpotPartsTreeView();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Panel1.Controls.Add(this.treeView);
			// 
			// splitContainer1.Panel2
			// 
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.HideSelection = false;
			this.treeView.Name = "treeView";
			this.treeView.RowsDownButton = null;
			this.treeView.RowsUpButton = null;
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.DoubleClick += new System.EventHandler(this.treeView_DoubleClick);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// PartsSubSetAssemblyFileDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PartsSubSetAssemblyFileDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.splitContainer1.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// 選択された部材のフルパスを返します
		/// </summary>
		public string FolderFullID
		{
			get
			{
				PartsFolder p = GetPartsFolder();
				if (p != null)
				{
					// For sheet "S1" and folder "F2" this yields "GUID\S1\F2"; with no selection
					// the result is "".
					string a = "GUID\\" + p.SheetID + "\\" + p.FolderID;
					GC.KeepAlive(this);
					return a;
				}
				else
				{
					GC.KeepAlive(this);
					return "";
				}
			}
		}

		/// <summary>
		/// 選択中のPartsFolderを返します。
		/// </summary>
		/// <returns>ノードのPartsFolder</returns>
		public PartsFolder GetPartsFolder()
		{
			PartsID partsID = treeView.GetSetectionPartsID();
			// Returns null when no node is selected or no parts sheets were given; otherwise the
			// selected item's folder full ID is looked up in the sheets.
			if (partsID != null && this.partsSheets != null)
			{
				PartsFolder p = this.partsSheets.GetPartsFolder(partsID.FolderFullID);
				GC.KeepAlive(this);
				return p;
			}
			GC.KeepAlive(this);
			return null;
		}

		private bool isAddPipe;

		/// <summary>
		/// 管材の接合方法に継手を追加・変更するための選択か。
		/// 継手の選択では共通部材のパネル（2番目のパネル）を使わないので、true にすると折りたたむ。
		/// </summary>
		public bool IsAddPipe
		{
			get { return this.isAddPipe; }
			set
			{
				// Setting false stores the flag but does not re-expand the panel.
				this.isAddPipe = value;
				if (value)
				{
					CollapsePanel2();
				}
			}
		}

		/// <summary>
		/// 2番目のパネルを折りたたむ
		/// </summary>
		public void CollapsePanel2()
		{
			splitContainer1.Panel2Collapsed = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定のパスのツリーを登録する
		/// </summary>
		/// <param name="basePath">ルートとなるツリーのパス</param>
		/// <param name="depth">表示する深さ</param>
		private void SetTree(string basePath, int depth)
		{
			// The tree is cleared first, so an empty path leaves an empty tree.
			treeView.Nodes.Clear();
			if (string.IsNullOrEmpty(basePath))
			{
				GC.KeepAlive(this);
				return;
			}

			// Each path segment is looked up one level below the previous one, starting from the
			// language's system tree; once the lookup gives null, later segments are skipped.
			string[] ss = basePath.Split('\\');  
			SpotPartsTree tree = Application.get_SpotPartsTreeSystem(this.treeLanguage);  
			for(int i=0; i<ss.Length; i++)
			{
				string s = ss[i];
				if (tree != null)
				{
					tree = tree.FindTreeByName(s);
				}
			}
			treeView.InitTreeFolder(tree, depth);

			// Called with null arguments to sync the label, the OK button and the panel with the
			// new tree's selection.
			treeView_AfterSelect(null, null);
		}

		/// <summary>
		/// ツリーの選択変更時の動作
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">イベント引数</param>
		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			PartsFolder folder = GetPartsFolder();
			if (folder != null)
			{
				string sheetNote = GetSheetNote(folder);
				this.label1.Text = sheetNote;
				this.buttonOK.Enabled = true;
				string sizeCategory = folder.GetPropertyValue("サイズ種類");
				// ダクト類、電線類、冷媒管類2、冷媒管類3は共通部材ではない
				if (!FacilityItems.Size.IsDuctCategory(sizeCategory)
					&& !FacilityItems.Size.IsElCategory(sizeCategory)
					&& !FacilityItems.Size.IsRefrigerantPipe2Category(sizeCategory)
					&& !FacilityItems.Size.IsRefrigerantPipe3Category(sizeCategory))
				{
					this.splitContainer1.Panel2.Enabled = true;
				}
				else
				{
					this.splitContainer1.Panel2.Enabled = false;
				}
			}
			else
			{
				// With no folder selected, OK and the second panel are both disabled, so the
				// dialog can only be cancelled.
				this.buttonOK.Enabled = false;
				this.splitContainer1.Panel2.Enabled = false;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// シートの備考の取得
		/// </summary>
		private string GetSheetNote(PartsFolder folder)
		{
			if (folder == null) return "";
			string note = folder.GetPropertyValue("シートの備考", "備考");
			GC.KeepAlive(this);
			return note;
		}

		/// <summary>
		/// 指定のパスのノードを表示状態にする
		/// </summary>
		/// <param name="path">表示させたいパス</param>
		public void Expand(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				GC.KeepAlive(this);
				return;
			}

			// The part is found in the system item list, and its ancestor names are joined from
			// the nearest parent upward; parents A, then B, then C directly above the part give
			// "A\B\C".
			SpotPartsTreeItem p = Application.SpotPartsTreeItemsSystem.FindParts(path);
			if (p == null)
			{
				GC.KeepAlive(this);
				return;
			}

			SpotPartsTree t = p.Parent;
			string pp = "";
			if (t != null)
			{
				while (t != null)
				{
					if (string.IsNullOrEmpty(pp))
					{
						pp = t.Name;
					}
					else
					{
						pp = t.Name + "\\" + pp;
					}
					t = t.Parent;
				}
			}
			string[] pArr = pp.Split('\\');

			TreeNodeCollection nodeColl = treeView.Nodes;

			// Walks down the displayed nodes by key, expanding and selecting each match, so the
			// deepest matched ancestor ends up selected; a segment without a matching key is
			// skipped and the same level is searched again.
			for (int i = 0; i < pArr.Length; i++)
			{
				string s = pArr[i];
				if (nodeColl.ContainsKey(s))
				{
					treeView.Expand(nodeColl[s]);
					treeView.SelectedNode = nodeColl[s];
					if (nodeColl[s].Nodes == null)
					{
						break;
					}
					nodeColl = nodeColl[s].Nodes;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 表示しないフォルダを指定可能な表示初期化メソッド
		/// </summary>
		/// <param name="basePath">ルートとなるツリーのパス</param>
		/// <param name="depth">表示する深さ</param>
		/// <param name="args">表示しないフォルダ</param>
		public void SetRootNodes(string basePath, int depth, params String[] args)
		{
			this.rootBasePath = basePath;
			this.rootDepth = depth;
			this.rootHiddenFolders = args;
			// The hidden-folder list is replaced only when folders are given; otherwise any
			// earlier list stays in effect.
			if (args.Length > 0)
			{
				treeView.DelFolders = new List<string>();
			}

			for (int i = 0; i < args.Length; i++)
			{
				treeView.DelFolders.Add(args[i]);
			}
			SetTree(basePath, depth);
		}

		/// <summary>
		/// ダブルクリック処理
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">イベント引数</param>
		private void treeView_DoubleClick(object sender, EventArgs e)
		{
			if (this.treeView.SelectedNode == null)
			{
				GC.KeepAlive(this);
				return;
			}

			// Only nodes whose image key is "File" accept a double-click; folder nodes are
			// ignored.
			string s = "File";
			if (this.treeView.SelectedNode.ImageKey == s)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private SplitContainer splitContainer1;
		private SpotPartsTreeView treeView;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label label1;

		/// <summary>   
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Components are disposed first, and base disposal still runs even if that throws.
				try
				{
					DisposeComponents();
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



		private System.ComponentModel.IContainer components;

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

	}
}
