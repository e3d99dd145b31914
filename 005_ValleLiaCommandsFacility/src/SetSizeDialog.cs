/*
 * Modal form that collects one positive real size, or two sizes for rectangular duct. It refuses
 * to close with OK until the visible values are above zero, and callers read Size1 and Size2 after
 * an OK result.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    public partial class SetSizeDialog : Form, IMoveFocusByEnterKey
    {
        public SetSizeDialog(bool rectDuct)
        {
            // この呼び出しは、Windows フォーム デザイナで必要です。
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);

            // Without rectangular duct only the first value is needed, so the second box and swap
            // button are hidden; FormClosing then skips the second box.
            if (!rectDuct)
            {
                textBoxWithHeadline2.Visible = false;
                this.flatButtonSwap.Visible = false;
            }
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxWithHeadline1, 0);
            list.Add(this.textBoxWithHeadline2, 0);
        }

        public double Size1
        {
            get { return this.textBoxWithHeadline1.ValueDouble; }
            set { this.textBoxWithHeadline1.ValueDouble = value; }
        }

        public double Size2
        {
            get { return this.textBoxWithHeadline2.ValueDouble; }
            set { this.textBoxWithHeadline2.ValueDouble = value; }
        }

        private void SetSizeDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is checked, and Cancel closes unvalidated. Size1 is checked last,
            // so when both values are zero or below, focus ends on the first box, and a single
            // error message covers either failure.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (textBoxWithHeadline2.Visible && this.Size2 <=0.0)
                {
                    e.Cancel = true;
                    textBoxWithHeadline2.Focus();
                }
                if (this.Size1<=0.0)
                {
                    e.Cancel = true;
                    textBoxWithHeadline1.Focus();
                }
                if (e.Cancel)
                {
                    ValleLia.Application.MessageBox.ShowError("サイズが正しくありません。", this.Text);
                }
            }
        }

        private void flatButtonSwap_ButtonClick(object sender, EventArgs e)
        {
            // Swaps the raw text rather than parsed values, so unparsed input moves with it.
            string temp = this.textBoxWithHeadline1.Text;
            string temp2 = this.textBoxWithHeadline2.Text;

            this.textBoxWithHeadline2.Text = temp;
            this.textBoxWithHeadline1.Text = temp2;
        }
    }
}
