/*
 * Shows a modal dialog where the user picks a folder of STEM index files and a layer filter. The
 * constructor fills a tree with the drives and the layer list. Folder levels are loaded one level
 * ahead through AddChildNodes whenever a node expands. A folder whose name the StemTable maps to a
 * maker becomes a leaf "StemMaker" node holding its sorted .idx paths, and only such a node
 * enables OK. On load the last tree path and layer index are restored from Parameters, and they
 * are written back only when the dialog closes with OK.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 差し込みコードを作成するためのSTEMの変換テーブルを選択するダイアログ クラス
    /// </summary>
    public class ConvertStemToUserPartsDialog : Form
    {
        private ValleLia.Forms.Controls.TreeView directoryTreeView;
        private Button buttonCancel;
        private Button buttonOK;
        private ComboBox layerComboBox;
        private Container components;
        private StemTable table;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConvertStemToUserPartsDialog(StemTable table)
        {
            // If any setup step throws, the partly built form is disposed before the exception is
            // rethrown to the caller.
            try
            {
                // デザイナ サポートに必要です。
                this.InitializeComponent();

                this.table = table;

                // This must run after table is assigned, because AddChildNodes calls
                // table.GetMakerName for every folder it lists.
                InitTreeView();

                InitComboBox();
            }
            catch
            {
                base.Dispose(true);

                throw;
            }
        }

        /// <summary>
        /// Visual Studio .NET Designer サポートに必要です。コードを表示したり、編集したりして、
        /// 変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertStemToUserPartsDialog));
			this.directoryTreeView = new ValleLia.Forms.Controls.TreeView();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.layerComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// directoryTreeView
			// 
			resources.ApplyResources(this.directoryTreeView, "directoryTreeView");
			this.directoryTreeView.Name = "directoryTreeView";
			this.directoryTreeView.RowsDownButton = null;
			this.directoryTreeView.RowsUpButton = null;
			this.directoryTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.directoryTreeView_BeforeExpand);
			this.directoryTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.directoryTreeView_AfterSelect);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// layerComboBox
			// 
			resources.ApplyResources(this.layerComboBox, "layerComboBox");
			this.layerComboBox.DisplayMember = "Item1";
			this.layerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.layerComboBox.FormattingEnabled = true;
			this.layerComboBox.Name = "layerComboBox";
			this.layerComboBox.ValueMember = "Item2";
			// 
			// ConvertStemToUserPartsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.layerComboBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.directoryTreeView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConvertStemToUserPartsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

        }

        /// <summary>
        /// 使われているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// 選択されたタグを返す。
        /// </summary>
        public string Layers
        {
            get
            {
                int n = this.layerComboBox.SelectedIndex;
                if (n >= 0)
                {
                    // ValueMember is Item2 of the bound tuple, so the first entry returns null,
                    // which means all layers, just as having no selection does.
                    return (string)this.layerComboBox.SelectedValue;
                }
                return null;
            }
        }

        /// <summary>
        /// 選択された項目の一覧を返す。
        /// </summary>
        public StemIndex [] GetSelectedItems()
        {
            var selectedNode = this.directoryTreeView.SelectedNode;
            // Drive and folder nodes hold a DirectoryInfo in Tag, and only maker nodes hold the
            // string[] of .idx paths that is read below.
            if (selectedNode == null || selectedNode.ImageKey != "StemMaker")
            {
                return new StemIndex[0];
            }

            var paths = selectedNode.Tag as string[];
            {
                if (paths == null) return new StemIndex[0];
            }

            var count = paths.Length;
            var stems = new StemIndex[count];
            // Files are loaded in the sorted order set in AddChildNodes, and an exception from
            // Load reaches the caller.
            for (var i = 0; i < paths.Length; i++)
            {
                var index = new StemIndex();
                index.Load(paths[i]);
                stems[i] = index;
            }

            return stems;
        }

        /// <summary>
        /// ロード時イベント
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            LoadParameters();
        }

        /// <summary>
        /// アンロード時イベント
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // Cancel or closing the window leaves the stored path and layer unchanged.
            if (this.DialogResult == DialogResult.OK)
            {
                SaveParameters();
            }
        }

        /// <summary>
        /// ツリービューを初期化します。
        /// </summary>
        private void InitTreeView()
        {
            this.directoryTreeView.ImageList = SmallImages.CreateImageList(
				16, 16,
                "Folder",
                "CDRom",
                "Fixed",
                "Network",
                "Ram",
                "Removable",
                "StemMaker");

            foreach (var drive in System.IO.DriveInfo.GetDrives())
            {
                var childNode = new TreeNode();
                // The trailing backslash is removed so that "C:\" becomes "C:". This matches the
                // backslash-joined path that SaveParameters builds and LoadParameters splits.
                childNode.Name = drive.Name.TrimEnd('\\');
                childNode.Text = drive.Name.TrimEnd('\\');
				// The DriveType name is used as the image key. Types not in the list above have no
				// matching image.
				childNode.ImageKey = drive.DriveType.ToString();
				childNode.SelectedImageKey = drive.DriveType.ToString();
                childNode.Tag = drive.RootDirectory;
                this.directoryTreeView.Nodes.Add(childNode);

                // A drive that is not ready still gets a node, but no children are read from it.
                if (drive.IsReady)
                {
                    this.AddChildNodes(childNode);
                }
            }
        }

        /// <summary>
        /// ツリービューに子ノードを追加します。
        /// </summary>
        private void AddChildNodes(TreeNode parentNode)
        {
            var baseDirectory = parentNode.Tag as DirectoryInfo;
            if (baseDirectory == null) return;

            // An access error skips the rest of this level. If GetFiles fails partway through, the
            // siblings added before it stay in the tree.
            try
            {
                var childDirectories = baseDirectory.GetDirectories();
                foreach (var directory in childDirectories)
                {
                    var maker = this.table.GetMakerName(directory.Name);

                    var childNode = new TreeNode();
                    if (string.IsNullOrEmpty(maker))
                    {
                        childNode.Name = directory.Name;
                        childNode.Text = directory.Name;
                        childNode.ImageKey = "Folder";
                        childNode.SelectedImageKey = "Folder";
                        childNode.Tag = directory;
                    }
                    else
                    {
                        // The search is recursive, so .idx files in subfolders of the maker folder
                        // are included too.
                        var stemFiles = System.IO.Directory.GetFiles(directory.FullName, "*.idx", System.IO.SearchOption.AllDirectories);
                        Array.Sort(stemFiles);

                        childNode.Name = directory.Name;
                        childNode.Text = maker;
                        // Maker nodes get no child nodes, and directoryTreeView_BeforeExpand
                        // returns early for them.
                        childNode.ImageKey = "StemMaker";
                        childNode.SelectedImageKey = "StemMaker";
                        childNode.Tag = stemFiles;
                    }

                    parentNode.Nodes.Add(childNode);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void InitComboBox()
        {
            // SaveParameters stores the position in this array, not the value, so the order of
            // these entries fixes what a saved layer number means.
            this.layerComboBox.DataSource = new[]
            {
				// LayerID = null の場合はすべてのレイヤーが対象となる。
                Tuple.Create<string, string>("通常 (全てのレイヤーを読み込む)", null),

				/// LayerID="0" 又は "DETAIL"に対応した 展開形状ファイル
				Tuple.Create<string, string>("LIXIL (\"DETAIL\"のレイヤーのみ読み込む)", "DETAIL"),
                Tuple.Create<string, string>("LIXIL (\"0\"のレイヤーのみ読み込む)", "0"),
            };
        }

        /// <summary>
        /// パラメータ保存
        /// </summary>
        private void SaveParameters()
        {
            TreeNode focusNode;
            var path = "";
            var layers = 0;

            if (this.directoryTreeView.SelectedNode != null)
            {
                focusNode = this.directoryTreeView.SelectedNode;
                path = focusNode.Name;
                if (focusNode.Parent != null)
                {
                    // The path is built by prefixing ancestor names. For example, node "Stems"
                    // under "Data" under "C:" gives "C:\Data\Stems".
                    while (focusNode.Parent != null)
                    {
                        path = focusNode.Parent.Name + "\\" + path;
                        focusNode = focusNode.Parent;
                    }
                }
            }

            var n = this.layerComboBox.SelectedIndex;
            if (n >= 0)
            {
                // With no selection, the default 0 (all layers) is saved.
                layers = n;
            }

			Parameters.set_String("Cmd.Facility.ConvertStemToUserParts.Path", path);
            Parameters.set_Int32("Cmd.Facility.ConvertStemToUserParts.Layer", layers);
        }

        /// <summary>
        /// パラメータ読込
        /// </summary>
        private void LoadParameters()
        {
            var path = Parameters.GetString("Cmd.Facility.ConvertStemToUserParts.Path", "");
            var layer = Parameters.GetInt32("Cmd.Facility.ConvertStemToUserParts.Layer", 0);

            // An empty saved path splits into one empty segment, which matches no node, so nothing
            // is selected.
            var parents = path.Split('\\');

            TreeNode focusNode = null;
            var childNodes = this.directoryTreeView.Nodes;

            foreach (var parent in parents)
            {
                foreach (TreeNode childNode in childNodes)
                {
                    // If a segment is not found, childNodes stays as it is, and the next segment
                    // is searched at the same level.
                    if (childNode.Name == parent)
                    {
                        if (childNode.Parent != null)
                        {
                            // Expanding the parent raises BeforeExpand, which loads this node's
                            // children. The next segment can then match one of them.
                            childNode.Parent.Expand();
                        }
                        focusNode = childNode;
                        childNodes = childNode.Nodes;
                        break;
                    }
                }
            }

            this.directoryTreeView.SelectedNode = focusNode;
            // The stored index has to be one of the three combo entries.
            this.layerComboBox.SelectedIndex = layer;
        }

        /// <summary>
        /// ノードの展開ボタンを押したときのイベント ハンドラ : ルーチン
        /// </summary>
        private void directoryTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Maker nodes hold file lists, not DirectoryInfo, so nothing is loaded below them.
            if (e.Node.ImageKey == "StemMaker") return;
            foreach (TreeNode childNode in e.Node.Nodes)
            {
                // A child that already has children means this level was loaded on an earlier
                // expand, so loading stops here.
                if (childNode.Nodes.Count > 0)
                {
                    return;
                }

                // Loading the children of each child one level ahead means that expand glyphs
                // appear on folders that have subfolders.
                this.AddChildNodes(childNode);
            }
        }

        /// <summary>
        /// ノード選択時のイベント ハンドラ : ルーチン
        /// </summary>
        private void directoryTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // This matches GetSelectedItems, which returns an empty array for any node that is not
            // a maker node.
            this.buttonOK.Enabled = (e.Node.ImageKey == "StemMaker");
        }
	}
}
