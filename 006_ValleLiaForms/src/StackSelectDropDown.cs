/*
 * Shows a list of undo or redo steps in a small pop-up form with no caption and lets the user pick
 * how many to take at once. Moving the mouse selects every item from the top down to the one under
 * the pointer and updates the counter. A click stores that item's index, closes the form and
 * raises Selected. Clicking elsewhere, pressing Escape or clicking the counter closes the form
 * without a choice, so SelectedIndex keeps its old value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms
{
    /// <summary>
    /// 元に戻す・やり直しの操作一覧のドロップダウン。マウスの下の項目までの操作をまとめて選び、
    /// クリックで Selected を起こします（SelectedIndex はその最後の操作の 0 基準の位置、Name はコマンド）。
    /// </summary>
    public class StackSelectDropDown : Form
    {
        private readonly ListBox listBox;
        private readonly LinkLabel counterLabel;
        /// <summary>
        /// {0:d} formats the count as a plain integer.
        /// </summary>
        private string counterFormat = "{0:d}";
        /// <summary>
        /// Stays at -1 until a click picks an item.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>操作が選ばれた時に起きます。</summary>
        public event EventHandler Selected;

        public StackSelectDropDown()
        {
            this.SuspendLayout();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.Text = string.Empty;
            this.ShowInTaskbar = false;
            // The manual start position lets Show(x, y) place the form exactly at Location.
            this.StartPosition = FormStartPosition.Manual;
            // KeyPreview lets the form see Escape even while the list box has focus.
            this.KeyPreview = true;

            this.listBox = new ListBox();
            this.listBox.Dock = DockStyle.Fill;
            // MultiSimple lets the code mark a run of items; the selection is set by MouseMove,
            // not by the user's own clicks.
            this.listBox.SelectionMode = SelectionMode.MultiSimple;
            this.listBox.IntegralHeight = false;
            this.listBox.MouseMove += this.ListBox_MouseMove;
            this.listBox.MouseClick += this.ListBox_MouseClick;
            this.Controls.Add(this.listBox);

            this.counterLabel = new LinkLabel();
            this.counterLabel.Dock = DockStyle.Bottom;
            this.counterLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.counterLabel.Height = DpiHelper.ToDevice(20);
            this.counterLabel.Visible = false;
            // The counter doubles as a cancel link: clicking it closes the list without a choice.
            this.counterLabel.LinkClicked += (sender, e) => this.Close();
            this.Controls.Add(this.counterLabel);

            this.ClientSize = new Size(DpiHelper.ToDevice(220), DpiHelper.ToDevice(200));
            this.ResumeLayout(false);
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>選んだ操作の数の表示書式（{0:d} が数）。</summary>
        public string CounterFormat
        {
            get { return this.counterFormat; }
            // A new format is shown at once with a count of zero.
            set { this.counterFormat = value; this.UpdateCounter(0); }
        }

        /// <summary>数の表示（取り消しのリンク）を見せるか。</summary>
        public bool VisibleLinkLabel
        {
            get { return this.counterLabel.Visible; }
            set { this.counterLabel.Visible = value; }
        }

        /// <summary>操作の一覧（新しいものが先頭）。</summary>
        public string[] List
        {
            set
            {
                this.listBox.Items.Clear();
                if (value != null)
                {
                    this.listBox.Items.AddRange(value);
                }
            }
        }

        /// <summary>選ばれた最後の操作の 0 基準の位置（選ばれていなければ -1）。</summary>
        public int SelectedIndex
        {
            get { return this.selectedIndex; }
        }

        /// <summary>画面の点 (x, y) を左上にして見せます。</summary>
        public void Show(int x, int y)
        {
            this.Location = new Point(x, y);
            this.Show();
            this.Activate();
        }

        private void UpdateCounter(int count)
        {
            this.counterLabel.Text = string.Format(this.counterFormat, count);
        }

        private void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            int index = this.listBox.IndexFromPoint(e.Location);
            // When the pointer is over empty space below the items, the last selection is kept.
            if (index < 0)
            {
                return;
            }
            // Every step from the newest down to the one under the mouse is taken together.
            this.listBox.BeginUpdate();
            for (int i = 0; i < this.listBox.Items.Count; i++)
            {
                // Items 0 to index are selected: pointing at item 2 selects items 0, 1 and 2, and
                // the counter shows 3.
                this.listBox.SetSelected(i, i <= index);
            }
            this.listBox.EndUpdate();
            this.UpdateCounter(index + 1);
        }

        private void ListBox_MouseClick(object sender, MouseEventArgs e)
        {
            int index = this.listBox.IndexFromPoint(e.Location);
            if (index < 0)
            {
                return;
            }
            this.selectedIndex = index;
            // The form is closed before Selected is raised, so handlers run with the pop-up
            // already gone and can read SelectedIndex.
            this.Close();
            this.Selected?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Losing activation, for example by clicking another window, closes the list.
            this.Close();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }
    }
}
