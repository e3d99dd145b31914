/*
 * A borderless pop-up form of three flat buttons stacked from top to bottom. A click closes the
 * form and then raises the matching event with the form as sender. Losing activation closes the
 * form too.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 文字入力パネルのリンクボタンの下に開く選択肢(スポイト、リンクの挿入、図面のプロパティ)。
    /// 選ばれた項目のイベントを起こして閉じ、外をクリックしても閉じる。
    /// </summary>
    public class TextCreatePanelTextBoxDropDown : Form
    {
        public event EventHandler SpoitClick;
        public event EventHandler LinkClick;
        public event EventHandler LinkDrawingPropertyClick;

        public TextCreatePanelTextBoxDropDown()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.ControlBox = false;
            this.Width = 120;
            this.AddItem("スポイト", (s, e) => this.SpoitClick?.Invoke(this, e));
            this.AddItem("リンクの挿入", (s, e) => this.LinkClick?.Invoke(this, e));
            this.AddItem("図面のプロパティ", (s, e) => this.LinkDrawingPropertyClick?.Invoke(this, e));
            // One 24-pixel row per button gives 3 * 24 = 72 pixels of height.
            this.ClientSize = new Size(this.ClientSize.Width, this.Controls.Count * 24);
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
        }

        private void AddItem(string text, EventHandler handler)
        {
            Button button = new Button();
            button.Text = text;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.TextAlign = ContentAlignment.MiddleLeft;
            button.Height = 24;
            button.Dock = DockStyle.Top;
            button.Click += (s, e) =>
            {
                // The form is closed first, so the handlers run after the pop-up is gone.
                this.Close();
                handler(s, e);
            };
            this.Controls.Add(button);
            // Docked controls take the edge in reverse z-order; bringing each new button to the
            // front puts the first one added at the top.
            button.BringToFront();
        }

        /// <summary>
        /// 外をクリックしてフォーカスが移ったら閉じる。
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Skips a form that is already disposed or hidden, so a close in progress is not
            // repeated.
            if (!this.IsDisposed && this.Visible)
            {
                this.Close();
            }
        }
    }
}
