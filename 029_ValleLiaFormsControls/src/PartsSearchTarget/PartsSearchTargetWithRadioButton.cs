/*
 * Places a panel holding two radio buttons above an embedded PartsSearchTargetGeneral and forwards
 * that inner control's tree view, draw mode and DrawNode event. The left and right radio buttons'
 * text, checked state and CheckedChanged event are mapped to public members. Construction builds
 * the inner control, runs the designer setup, adds the control, sets the font and then positions
 * it under the panel. After that, the four-side anchor and the SizeChanged handler keep it filling
 * the width and the height below the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls.PartsSearchTarget
{
    /// <summary>
    /// パーツサーチの対象を指定するコントロール
    /// ラジオボタンが付属する
    /// </summary>
    public partial class PartsSearchTargetWithRadioButton : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsSearchTargetWithRadioButton()
        {
            try
            {
                // Must exist before InitializeComponent wires the SizeChanged handler, because
                // that handler resizes this field.
                this.partsSearchTargetGeneral = new PartsSearchTargetGeneral();
                InitializeComponent();

                this.Controls.Add(this.partsSearchTargetGeneral);

                Application.DpiHelper.SetupDefaultFont(this);

                InitPartsSerchTargetGeneral();
            }
            catch
            {
                // Releases whatever was built before the failure, then rethrows the original
                // exception.
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 左のラジオボタンのテキスト
        /// </summary>
        public string LeftRadioButtonText
        {
            set
            {
                this.radioButtonKubun.Text = value;
            }
        }

        /// <summary>
        /// 右のラジオボタンのテキスト
        /// </summary>
        public string RightRadioButtonText
        {
            set
            {
                this.radioButtonGroup.Text = value;
            }
        }

        /// <summary>
        /// 左のラジオボタンの指定状態
        /// </summary>
        public bool LeftRadioButtonChecked
        {
            get
            {
                return this.radioButtonKubun.Checked;
            }

            // Both buttons share panel1, so checking this one clears the right one. Setting false
            // does not check the right one, which can leave neither button checked.
            set
            {
                this.radioButtonKubun.Checked = value;
            }
        }

        /// <summary>
        /// 右のラジオボタンの指定状態
        /// </summary>
        public bool RightRadioButtonChecked
        {
            get
            {
                return this.radioButtonGroup.Checked;
            }

            set
            {
                this.radioButtonGroup.Checked = value;
            }
        }

        /// <summary>
        /// 左のラジオボタンの指定状態が変化したときに発生する
        /// </summary>
        public event EventHandler LeftRadioButtonCheckedChanged
        {
            add
            {
                // Subscribers see the inner radio button as sender, not this control. Moving the
                // selection raises both the left and right events, once for the button that clears
                // and once for the button that gets checked.
                this.radioButtonKubun.CheckedChanged += value;
            }

            remove
            {
                this.radioButtonKubun.CheckedChanged -= value;
            }
        }

        /// <summary>
        /// 右のラジオボタンの指定状態が変化したときに発生する
        /// </summary>
        public event EventHandler RightRadioButtonCheckedChanged
        {
            add
            {
                this.radioButtonGroup.CheckedChanged += value;
            }

            remove
            {
                this.radioButtonGroup.CheckedChanged -= value;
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
            // The tree area begins at panel1's bottom edge and gets the rest of the height. For
            // example, a panel at Y 0 with height 30 in a 400-high control gives Location (0, 30)
            // and height 370.
            int y = this.panel1.Location.Y + this.panel1.Height;
            this.partsSearchTargetGeneral.Location = new Point(0, y);

            int height = this.Height - y;
            this.partsSearchTargetGeneral.Size = new Size(this.Width, height);

            this.partsSearchTargetGeneral.Anchor =
                AnchorStyles.Top | AnchorStyles.Bottom |
                AnchorStyles.Left | AnchorStyles.Right;
        }

        private void PartsSearchTargetWithRadioButton_SizeChanged(object sender, EventArgs e)
        {
            // Recomputes the height from panel1's current bottom edge; the location fixed at
            // construction is left as it is.
            int y = this.panel1.Location.Y + this.panel1.Height;
            int height = this.Height - y;
            this.partsSearchTargetGeneral.Size = new Size(this.Width, height);
        }
    }
}
