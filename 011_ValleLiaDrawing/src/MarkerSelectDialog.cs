/*
 * Presents markers as a three-level checkable tree: classification folders, tab nodes under them,
 * and file nodes that each carry an EntityKey in Tag. The constructor builds the tree through
 * SetTree. Callers may then preselect tabs with SetTabChecked or SetCheckAll before showing the
 * form. On show, the title and labels are set by the operation mode. OK is refused while no file
 * node is checked, and GetOutputMarkers returns the checked keys afterwards. Only in SaveExcel
 * mode is the "open file after output" choice stored when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 図面マーカーの保存/読み込み/出力 ダイアログ
	/// </summary>
	public class MarkerSelectDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// 表示モード
		/// </summary>
		public enum OperationType
		{
			/// <summary>
			/// 図面マーカーの保存
			/// </summary>
			SaveRebroMarker = 0,
			/// <summary>
			/// Excelファイル保存
			/// </summary>
			SaveExcel = 1,
			/// <summary>
			/// 図面マーカーの読み込み
			/// </summary>
			LoadRebroMarker = 2,
			PartialImport = 3,
		}

		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBoxMarker;
		private System.Windows.Forms.CheckBox checkBoxOpenFile;
		private System.Windows.Forms.Panel panelOpenFile;
		private FlatButton buttonExpand;
		private FlatButton buttonCollapse;
		private ThreeStateCheckTreeView treeView;
		private FlatButton buttonSelectAll;
		private FlatButton buttonClearAll;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// This holds a tab that SetTabChecked wanted scrolled to the top while the tree was
		/// hidden. TreeView_VisibleChanged applies it once the tree is visible, then clears it.
		/// </summary>
		private TreeNode setTopNode;
		/// <summary>
		/// This mode is fixed at construction and read on show, on OK and on close.
		/// </summary>
		private OperationType operationMode;

		/// <summary>
		/// MarkerSelectDialog コンストラクタ
		/// </summary>
		/// <param name="infos">図面マーカー管理情報</param>
		/// <param name="mode">表示モード</param>
		public MarkerSelectDialog(MarkerManagementInfos infos, OperationType mode)
		{
			bool initSuccessful = false;
			
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// The designer sets no border; it is made resizable here, and the current size
				// becomes the minimum so the dialog can grow but never shrink below its initial
				// layout.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.MinimumSize=this.Size;
				
				this.operationMode = mode;
				
				// The stored value is loaded in every mode, defaulting to true, though the
				// checkbox is shown only for SaveExcel.
				OpenOutputFile = Application.Parameters.GetBoolean("MarkerSelectDialog.OpenOutputFile",true);
				treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] {"Folder", "Tab", "File"});
				
				setTopNode = null;
				SetTree(infos);
				initSuccessful = true;
			} finally {
				if (initSuccessful == false)
					Dispose();
			}
		}

		/// <summary>
		/// 使用中のリソースを解放する
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerSelectDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBoxMarker = new System.Windows.Forms.GroupBox();
			this.buttonClearAll = new FlatButton();
			this.buttonSelectAll = new FlatButton();
			this.buttonExpand = new FlatButton();
			this.buttonCollapse = new FlatButton();
			this.treeView = new ThreeStateCheckTreeView();
			this.checkBoxOpenFile = new System.Windows.Forms.CheckBox();
			this.panelOpenFile = new System.Windows.Forms.Panel();
			this.groupBoxMarker.SuspendLayout();
			this.panelOpenFile.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// groupBoxMarker
			// 
			resources.ApplyResources(this.groupBoxMarker, "groupBoxMarker");
			this.groupBoxMarker.Controls.Add(this.buttonClearAll);
			this.groupBoxMarker.Controls.Add(this.buttonSelectAll);
			this.groupBoxMarker.Controls.Add(this.buttonExpand);
			this.groupBoxMarker.Controls.Add(this.buttonCollapse);
			this.groupBoxMarker.Controls.Add(this.treeView);
			this.groupBoxMarker.Name = "groupBoxMarker";
			this.groupBoxMarker.TabStop = false;
			// 
			// buttonClearAll
			// 
			resources.ApplyResources(this.buttonClearAll, "buttonClearAll");
			this.buttonClearAll.FlatStyle = false;
			this.buttonClearAll.Name = "buttonClearAll";
			this.buttonClearAll.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonClearAll.TextSingleLine = true;
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.FlatStyle = false;
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonSelectAll.TextSingleLine = true;
			// 
			// buttonExpand
			// 
			resources.ApplyResources(this.buttonExpand, "buttonExpand");
			this.buttonExpand.ButtonImageKey = "FolderPlus";
			this.buttonExpand.FlatStyle = false;
			this.buttonExpand.Name = "buttonExpand";
			this.buttonExpand.ShowImage = true;
			this.buttonExpand.ShowText = false;
			// 
			// buttonCollapse
			// 
			resources.ApplyResources(this.buttonCollapse, "buttonCollapse");
			this.buttonCollapse.ButtonImageKey = "FolderMinus";
			this.buttonCollapse.FlatStyle = false;
			this.buttonCollapse.Name = "buttonCollapse";
			this.buttonCollapse.ShowImage = true;
			this.buttonCollapse.ShowText = false;
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.buttonSelectAll;
			this.treeView.CollapseAllButton = this.buttonCollapse;
			this.treeView.ExpandAllButton = this.buttonExpand;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.buttonClearAll;
			this.treeView.VisibleChanged += new System.EventHandler(this.TreeView_VisibleChanged);
			// 
			// checkBoxOpenFile
			// 
			resources.ApplyResources(this.checkBoxOpenFile, "checkBoxOpenFile");
			this.checkBoxOpenFile.Name = "checkBoxOpenFile";
			this.checkBoxOpenFile.UseVisualStyleBackColor = true;
			// 
			// panelOpenFile
			// 
			resources.ApplyResources(this.panelOpenFile, "panelOpenFile");
			this.panelOpenFile.Controls.Add(this.checkBoxOpenFile);
			this.panelOpenFile.Name = "panelOpenFile";
			// 
			// MarkerSelectDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBoxMarker);
			this.Controls.Add(this.panelOpenFile);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarkerSelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MarkerSelectDialog_FormClosed);
			this.groupBoxMarker.ResumeLayout(false);
			this.panelOpenFile.ResumeLayout(false);
			this.panelOpenFile.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Excelファイルを作成後開くか指定
		/// </summary>
		public bool OpenOutputFile
		{
			get {
				return checkBoxOpenFile.Checked;
			}
			set {
				checkBoxOpenFile.Checked=value;
			}
		}

		
		/// <summary>
		/// 出力用の図面マーカーを返す。
		/// </summary>
		/// <returns>EntityKeysで、図面マーカーを返す。</returns>
		public EntityKeys GetOutputMarkers()
		{
			// Only third-level nodes are inspected. Classification and tab check states matter
			// only through the file nodes under them. Each key is read from the Tag set in
			// SetTree, in tree order.
			EntityKeys keys = new EntityKeys();
			foreach (TreeNode classificatioNode in treeView.Nodes) {
				foreach (TreeNode tabNode in classificatioNode.Nodes) {
					foreach (TreeNode fileNode in tabNode.Nodes) {
						if(treeView.IsCheckBoxChecked(fileNode)){
							keys.Add((EntityKey)fileNode.Tag);
						}
					}
				}
			}
			return keys;
		}
		
		/// <summary>
		/// 図面マーカーの分類名、タブ名を指定して、そのタブをチェックON状態にする
		/// </summary>
		///
		/// <param name="classificationName">分類名</param>
		/// <param name="tabName">タブ名</param>
		public void SetTabChecked(string classificationName, string tabName)
		{
			// Nodes are looked up by key, which SetTree sets to the classification or tab name. An
			// unknown name returns quietly without changing any state.
			if (!treeView.Nodes.ContainsKey(classificationName)) {
				return;
			}
			TreeNode classificationNode = treeView.Nodes[classificationName];
			if (classificationNode == null) {
				return;
			}
			if (!classificationNode.Nodes.ContainsKey(tabName)) {
				return;
			}
			TreeNode tabNode = classificationNode.Nodes[tabName];
			if (tabNode == null) {
				return;
			}
			//チェック状態にする
			treeView.SetCheckBox(tabNode, true);
			treeView.UpdateCheckBoxOfChildNode(tabNode);
			treeView.UpdateCheckBoxOfParentNode(tabNode);
			
			// Scrolling is deferred while the tree is hidden, for example when this is called
			// before the dialog is shown; the last call before showing wins.
			if (treeView.Visible) {
				treeView.TopNode = tabNode;
			} else {
				setTopNode = tabNode;
			}
			
		}

		/// <summary>
		/// 全ての図面マーカーのチェック状態を設定する
		/// </summary>
		///
		/// <param name="checked">true:全てチェックON</param>
		public void SetCheckAll(bool @checked)
		{
			treeView.SetCheckBoxOfAll(@checked);
			
		}

		protected override void OnShown (EventArgs e)
		{
			ChangeDisplayByOperationType();
		}
		
		/// <summary>
		/// 表示モードによって色々変更する
		/// </summary>
		///
		
		private void ChangeDisplayByOperationType()
		{
			// Modes other than the three listed, such as PartialImport, keep the texts and panel
			// visibility from the resources.
			switch (operationMode) {
				case OperationType.SaveRebroMarker:
					Text="図面マーカーの保存";
					groupBoxMarker.Text="保存する図面マーカー";
					panelOpenFile.Visible=false;
					break;
				case OperationType.SaveExcel:
					Text="Excelファイルに保存";
					groupBoxMarker.Text="保存する図面マーカー";
					panelOpenFile.Visible=true;
					checkBoxOpenFile.Text="出力後、Excelファイルを表示する";
					break;
				case OperationType.LoadRebroMarker:
					Text="図面マーカーの読み込み";
					groupBoxMarker.Text="読み込む図面マーカー";
					panelOpenFile.Visible=false;
					break;
			}
		}

		
		/// <summary>
		/// TreeViewに表示データを流し込む。
		/// </summary>
		///
		/// <param name="infos">図面マーカー管理情報</param>
		private void SetTree(MarkerManagementInfos infos)
		{
			if (infos != null)
			{
				treeView.Nodes.Clear();
				TreeNode treeNode;
				foreach (MarkerManagementClassification classification in infos) {
					// Classifications or tabs that share a name are merged into one existing node,
					// so their keys end up under the same parent.
					if (!treeView.Nodes.ContainsKey(classification.Name)) {
						treeNode = treeView.Nodes.Add(classification.Name, classification.Name, "Folder", "Folder"); //ファイルリストへ登録
					
						treeView.SetCheckBox(treeNode, false);
					} else {
						treeNode=treeView.Nodes[classification.Name];
					}

					if (treeNode != null)
					{
						foreach (MarkerManagementTab tab in classification) {
							TreeNode tabNode = null;
							if (!treeNode.Nodes.ContainsKey(tab.Name)) {

								tabNode = treeNode.Nodes.Add(tab.Name, tab.Name, "Tab", "Tab"); ;//ファイルリストへ登録
								
								treeView.SetCheckBox(tabNode, false);
							} else {
								tabNode=treeNode.Nodes[tab.Name];
							}
							
							if (tabNode != null)
							{
								// This is a 1-based running number per tab object. The third key
								// with EntityID 42 is labelled "3(42)" and keyed "42".
								int index = 1;
								foreach (EntityKey ek in tab) {
									TreeNode fileNode;
									fileNode = tabNode.Nodes.Add(ek.EntityID.ToString(),index.ToString()+"("+ek.EntityID+")", "File", "File"); //ファイルリストへ登録
									
									if(fileNode!=null){
										fileNode.Tag=ek;
										treeView.SetCheckBox(fileNode, false);
										index++;
									}
									
								}
							}
						}
					}
				}
				//末端までデータを拾い出したら一旦TreeViewを展開しておく。
				treeView.ExpandAll();
			}
		}

		#endregion // Implementation
		
		private void MarkerSelectDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// 出力モードの場合には出力後開くかを記憶
			if(operationMode == OperationType.SaveExcel){
				// The checkbox is stored whether the dialog closed by OK or Cancel.
				Application.Parameters.set_Boolean("MarkerSelectDialog.OpenOutputFile", OpenOutputFile);
			}
		}

		private void ButtonOK_Click(object sender, System.EventArgs e)
		{
			// The OK button's result is already OK when this runs. Resetting it to None keeps the
			// form open until at least one file node is checked. The "save" message is used for
			// every mode except LoadRebroMarker.
			if(GetOutputMarkers().Count==0){
				this.DialogResult=DialogResult.None;
				string message="保存する図面マーカーが選択されていません。";
				if(operationMode==OperationType.LoadRebroMarker){
					message="読み込む図面マーカーが選択されていません。";
				}
				ValleLia.Application.MessageBox.ShowError(message, this.Text);
			}
			
		}
		
		/// <summary>
		/// TreeView の Visible が変更された時に呼ばれる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		///
		///
		private void TreeView_VisibleChanged(object sender, EventArgs e)
		{
			if (treeView.Visible) {
				if (setTopNode != null) {
					// This applies the scroll that SetTabChecked deferred, once only.
					treeView.TopNode = setTopNode;
					setTopNode = null;
				}
			}
			
		}
	}
}
