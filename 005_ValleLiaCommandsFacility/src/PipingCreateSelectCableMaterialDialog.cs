/*
 * Shows a picker for a cable material as a tree, plus a circuit-number text box, and reports the
 * choice through MaterialID, MaterialInfo and CircuitNo. The constructor fills the tree through
 * SetTree. It preselects either the caller's item or the group and material names that
 * buttonOK_Click last stored in Parameters, so a confirmed choice is remembered the next time the
 * dialog opens without an item. OK is refused while the selected node carries no
 * WiringMaterialInfo, and the dialog then stays open.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ケーブル材料選択ダイアログ
    /// </summary>
    public class PipingCreateSelectCableMaterialDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.TreeView treeView1;
        private ValleLia.Forms.Controls.ValueBox valueBox1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Supplies MaterialCandidate, which builds the tree and resolves saved names; the
        /// constructor dereferences it without a null check.
        /// </summary>
        private ArticleMarkSetting articleMarkSetting = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="articleMarkSetting"></param>
        /// <param name="selectedItem"></param>
        public PipingCreateSelectCableMaterialDialog(ArticleMarkSetting articleMarkSetting, Tuple<WiringMaterialInfo, string> selectedItem)
        {
            // Becomes true only after setup finishes; if anything throws before that, the finally
            // block disposes the half-built form before the exception leaves the constructor.
            bool disposeForm = false;
            try
            {
                this.InitializeComponent();
                // Must come after InitializeComponent, which sets the border style to None.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.articleMarkSetting = articleMarkSetting;

                // ケーブル情報で選択状態を設定
                if (selectedItem != null)
                {
                    // Item1 is dereferenced without a check, so a non-null tuple must carry a
                    // material.
                    this.SetTree(selectedItem.Item1.ID);
                    this.valueBox1.Value = selectedItem.Item2;
                    disposeForm = true;
                    return;
                }

                // グループ名と材料名でケーブル情報を取得して選択状態を設定
                {
                    // These keys match the ones buttonOK_Click writes; an empty string is returned
                    // when nothing has been saved yet.
                    string key1 = "PipingCreateSelectCableMaterialDialog.GroupName";
                    string groupName = Parameters.GetString(key1, "");
                    string key2 = "PipingCreateSelectCableMaterialDialog.MaterialName";
                    string materialName = Parameters.GetString(key2, "");
                    var info = this.articleMarkSetting.MaterialCandidate.FindInfo(0, groupName, materialName);
                    if (info != null)
                    {
                        this.SetTree(info.ID);
                        disposeForm = true;
                        return;
                    }
                }

                // 選択なしでツリーを設定
                SetTree(0);
                disposeForm = true;
            }
            finally
            {
                if (!disposeForm)
                {
                    // Calls Form's Dispose(bool) directly rather than through this class's
                    // override, so DisposeManaged does not run on this path.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 廃棄処理を行う
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose( bool disposing )
        {
            try
            {
                // Components are released only on an explicit Dispose, not when called from the
                // finalizer.
                if( disposing )
                {
                    this.DisposeManaged();
                }
            }
            finally
            {
                // Sits in finally so the base form is still disposed if DisposeManaged throws.
                base.Dispose( disposing );
            }
        }

        /// <summary>
        /// 廃棄処理のプロックの定義
        /// </summary>
        private void DisposeManaged()
        {
            if( this.components != null )
            {
                this.components.Dispose();
            }

            GC.KeepAlive( this );
        }

        /// <summary>
        /// 初期化処理の実装
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreateSelectCableMaterialDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.valueBox1 = new ValleLia.Forms.Controls.ValueBox();
            this.treeView1 = new ValleLia.Forms.Controls.TreeView();
            this.SuspendLayout();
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
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // valueBox1
            // 
            resources.ApplyResources(this.valueBox1, "valueBox1");
            this.valueBox1.Name = "valueBox1";
            // 
            // treeView1
            // 
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.HideSelection = false;
            this.treeView1.Name = "treeView1";
            this.treeView1.RowsDownButton = null;
            this.treeView1.RowsUpButton = null;
            // 
            // PipingCreateSelectCableMaterialDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.valueBox1);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PipingCreateSelectCableMaterialDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 選択されている材料IDを取得する
        /// </summary>
        public uint MaterialID
        {
            get
            {
                var node = this.treeView1.SelectedNode;
                if (node != null)
                {
                    // The node's name is parsed as the material ID; with no selected node the
                    // getter returns 0.
                    uint result = ValleLia.Math.StringConvert.ToUInt32(node.Name);
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return 0u;
            }
        }

        /// <summary>
        /// 選択されている材料情報を取得する
        /// </summary>
        public WiringMaterialInfo MaterialInfo
        {
            get
            {
                var node = this.treeView1.SelectedNode;
                if (node != null)
                {
                    // The as-cast yields null when the Tag holds anything other than a
                    // WiringMaterialInfo, which buttonOK_Click treats as no selection.
                    WiringMaterialInfo result = node.Tag as WiringMaterialInfo;
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// 設定されている回路名称を取得する
        /// </summary>
        public string CircuitNo
        {
            get
            {
                // Reads and writes the value box directly; the constructor presets it from the
                // caller's item.
                string result = this.valueBox1.Value;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.valueBox1.Value = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Enterキー押下時のフォーカス移動方法の設定
        /// </summary>
        /// <param name="list"></param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
        }

        /// <summary>
        /// 材料ツリーを設定する
        /// </summary>
        /// <param name="selectedMaterialID"></param>
        private void SetTree(uint selectedMaterialID)
        {
            // SetTreeViewNodes fills treeView1.Nodes and returns the node to select, which
            // MaterialID and MaterialInfo then read.
            this.treeView1.SelectedNode = this.articleMarkSetting.MaterialCandidate.SetTreeViewNodes(true, this.treeView1.Nodes, selectedMaterialID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// OKボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            var info = this.MaterialInfo;
            if (info != null)
            {
                // The constructor reads these names back when the next dialog is opened without a
                // selected item.
                string key1 = "PipingCreateSelectCableMaterialDialog.GroupName";
                Parameters.set_String(key1, info.GroupName);
                string key2 = "PipingCreateSelectCableMaterialDialog.MaterialName";
                Parameters.set_String(key2, info.MaterialName);
            }
            else
            {
                // buttonOK has DialogResult OK, which would close the modal form; resetting it to
                // None keeps the dialog open so the user can choose again after the error.
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                ValleLia.Application.MessageBox.ShowError("ケーブル材料が選択されていません。", this.Text);
            }
            GC.KeepAlive(this);
        }
    }
}
