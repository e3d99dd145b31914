/*
 * Stacks a label above an embedded PartsSearchTargetGeneral and passes that control's tree view,
 * draw mode and DrawNode event straight through. The constructor builds the inner control, runs
 * the designer setup, adds the control, sets the font and then places it under the label. After
 * that, its four-side anchor and the SizeChanged handler keep it filling the width and the space
 * below the label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls.PartsSearchTarget
{
    /// <summary>
    /// パーツサーチの対象を指定するコントロール
    /// ラベルが付属する
    /// </summary>
    public partial class PartsSearchTargetWithLabel : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsSearchTargetWithLabel()
        {
            try
            {
                // Created before InitializeComponent wires the SizeChanged handler, so the handler
                // never finds this field null if a resize happens later in the constructor.
                this.partsSearchTargetGeneral = new PartsSearchTargetGeneral();
                InitializeComponent();

                this.Controls.Add(this.partsSearchTargetGeneral);

                Application.DpiHelper.SetupDefaultFont(this);

                // Runs last, so the placement reads the label height after the font setup.
                InitPartsSerchTargetGeneral();
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// ラベルのテキスト
        /// </summary>
        public string LabelText
        {
            set
            {
                this.label.Text = value;
            }
        }

        /// <summary>
        /// ツリービュー
        /// </summary>
        public ThreeStateCheckTreeView TreeView { get => this.partsSearchTargetGeneral.TreeView; }

        /// <summary>
        /// ツリービューの描画方法
        /// 初期値：TreeViewDrawMode.Normal
        /// </summary>
        public TreeViewDrawMode DrawMode
        {
            get
            {
                return this.partsSearchTargetGeneral.DrawMode;
            }

            set
            {
                this.partsSearchTargetGeneral.DrawMode = value;
            }
        }

        /// <summary>
        /// ノードの描画時に発生するイベント
        /// </summary>
        public event DrawTreeNodeEventHandler DrawNode
        {
            add
            {
                this.partsSearchTargetGeneral.DrawNode += value;
            }

            remove
            {
                this.partsSearchTargetGeneral.DrawNode -= value;
            }
        }

        /// <summary>
        /// パーツサーチ汎用コントールを初期化する
        /// </summary>
        private void InitPartsSerchTargetGeneral()
        {
            // The inner control starts right under the label and takes the rest of the height. For
            // example, with the designer's 350×400 size and the label at Y 11 with height 12, it
            // lands at (0, 23) sized 350×377.
            int y = this.label.Location.Y + this.label.Height;
            this.partsSearchTargetGeneral.Location = new Point(0, y);

            int height = this.Height - y;
            this.partsSearchTargetGeneral.Size = new Size(this.Width, height);

            this.partsSearchTargetGeneral.Anchor =
                AnchorStyles.Top | AnchorStyles.Bottom |
                AnchorStyles.Left | AnchorStyles.Right;
        }

        private void PartsSearchTargetWithLabel_SizeChanged(object sender, EventArgs e)
        {
            // Recomputes only the size from the label's current bottom edge; the location set at
            // construction is kept.
            int y = this.label.Location.Y + this.label.Height;
            int height = this.Height - y;
            this.partsSearchTargetGeneral.Size = new Size(this.Width, height);
        }
    }
}
