/*
 * Hosts a tree view with four buttons that the designer code hands to it as its check-all,
 * uncheck-all, collapse-all and expand-all buttons. It exposes the tree view, its draw mode and
 * its DrawNode event, so containing controls can reach them without touching the inner field.
 */
using System.Windows.Forms;

namespace ValleLia.Forms.Controls.PartsSearchTarget
{
    /// <summary>
    /// パーツサーチの対象を指定するコントロール
    /// </summary>
    public partial class PartsSearchTargetGeneral : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsSearchTargetGeneral()
        {
            // If building the child controls throws, Dispose(true) releases the designer container
            // and base resources before the exception is rethrown unchanged.
            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// ツリービュー
        /// </summary>
        public ThreeStateCheckTreeView TreeView { get => this.treeView; }

        /// <summary>
        /// ツリービューの描画方法
        /// 初期値：TreeViewDrawMode.Normal
        /// </summary>
        public TreeViewDrawMode DrawMode
        {
            get
            {
                return this.treeView.DrawMode;
            }

            set
            {
                this.treeView.DrawMode = value;
            }
        }

        /// <summary>
        /// ノードの描画時に発生するイベント
        /// </summary>
        public event DrawTreeNodeEventHandler DrawNode
        {
            add
            {
                this.treeView.DrawNode += value;
            }

            remove
            {
                this.treeView.DrawNode -= value;
            }
        }
    }
}
