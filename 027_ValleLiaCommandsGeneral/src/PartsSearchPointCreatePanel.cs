/*
 * A user control with two check boxes, auto-create and base point, which the command reads through
 * the read-only properties. Only a change to auto-create raises BtnChanged. Both parameter methods
 * are empty, so neither choice is saved between uses.
 */
using static ValleLia.Application;
using System;

namespace ValleLia.Commands.General
{
    public partial class PartsSearchPointCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        public PartsSearchPointCreatePanel()
            : base()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "？？？？？";
        }

        // 自動作成ボタン □
        public event EventHandler BtnChanged;

        //　自動生成で追加する かどうか
        public bool IsAutoCreate
        {
            get
            {
                return checkBoxAutoCreate.Checked;
            }
        }

        public bool IsBasePoint
        {
            get
            {
                return checkBoxBasePoint.Checked;
            }
        }

        // コントロールの初期化処理を行う関数
        public virtual void AcquireParameters()
        {
        }

        /// <summary>
        /// Nothing is written back, so the check boxes start from their designer defaults each
        /// time.
        /// </summary>
        public virtual void UpdateParameters()
        {
        }

        // 自動作成ボタン □
        private void checkBoxAutoCreate_CheckedChanged(object sender, EventArgs e)
        {
            // The event is raised with a null sender and null args, so handlers must read the
            // properties instead.
            BtnChanged?.Invoke(null, null);
        }

    }
}
