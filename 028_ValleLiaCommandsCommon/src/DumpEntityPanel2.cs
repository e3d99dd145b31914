using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Search panel of the dump entity command: an entity ID to open in a new window (Find) or to
    /// delete (Del).
    /// </summary>
    public class DumpEntityPanel2 : UserControl
    {
        public event EventHandler FindClicked;
        public event EventHandler DelClicked;

        private TextBox idTextBox;

        public DumpEntityPanel2()
        {
            this.SuspendLayout();
            this.idTextBox = new TextBox();
            this.idTextBox.SetBounds(4, 4, 90, 21);
            Button findButton = new Button();
            findButton.Text = "検索";
            findButton.SetBounds(98, 3, 60, 23);
            findButton.Click += (s, e) => FindClicked?.Invoke(this, e);
            Button delButton = new Button();
            delButton.Text = "削除";
            delButton.SetBounds(162, 3, 60, 23);
            delButton.Click += (s, e) => DelClicked?.Invoke(this, e);
            this.Controls.Add(this.idTextBox);
            this.Controls.Add(findButton);
            this.Controls.Add(delButton);
            this.Name = "DumpEntityPanel2";
            this.Text = "要素検索";
            this.Size = new System.Drawing.Size(226, 30);
            this.ResumeLayout(false);
        }

        /// <summary>The typed ID; 0 when the text is no number.</summary>
        public uint ID
        {
            get
            {
                uint id;
                return uint.TryParse(this.idTextBox.Text.Trim(), out id) ? id : 0;
            }
            set { this.idTextBox.Text = value.ToString(); }
        }
    }
}
