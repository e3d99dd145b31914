/*
 * Edits a marker pin's tip coordinates. PointX, PointY and PointZ read and write the three numeric
 * boxes directly, so a value set before the dialog is shown appears in its box, and edits are read
 * back through the same properties. MoveFocusByEnterKey registers the boxes for Enter-key focus
 * movement.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    /// <summary>
    /// マーカーピンのプロパティダイアログ
    /// </summary>
    public partial class MarkerPinEditDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MarkerPinEditDialog()
        {
            InitializeComponent();

            // The designer sets the border to None. Here it becomes a fixed single border, so the
            // dialog cannot be resized.
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Application.DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// 先端座標値のX
        /// </summary>
        public double PointX
        {
            get { return pointXValueBox.ValueDouble; }
            set { pointXValueBox.ValueDouble = value; }
        }

        /// <summary>
        /// 先端座標値のY
        /// </summary>
        public double PointY
        {
            get { return pointYValueBox.ValueDouble; }
            set { pointYValueBox.ValueDouble = value; }
        }

        /// <summary>
        /// 先端座標値のZ
        /// </summary>
        public double PointZ
        {
            get { return pointZValueBox.ValueDouble; }
            set { pointZValueBox.ValueDouble = value; }
        }

        /// <summary>
        /// Enter キー押下時のフォーカス移動処理権限を登録する
        /// </summary>
        /// <param name="list">フォーカス移動処理権限</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // The boxes are added in X, Y, Z order, each with 0 as the second argument.
            list.Add(pointXValueBox, 0);
            list.Add(pointYValueBox, 0);
            list.Add(pointZValueBox, 0);
        }
    }
}
