using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the parameter link command: the parameters of the entity, grouped under category
    /// rows, each with the entity and parameter it is linked to. The add, change and delete
    /// buttons raise their events with the index of the chosen parameter (header rows not
    /// counted) as sender.
    /// </summary>
    public class ParameterLinkPanel : UserControl
    {
        public event EventHandler ClickAdd;
        public event EventHandler ClickChange;
        public event EventHandler ClickDelete;

        private DataGridView dataGridView;
        private List<bool> headers = new List<bool>();

        public ParameterLinkPanel()
        {
            this.SuspendLayout();
            this.dataGridView = new DataGridView();
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Columns.Add("Parameter", "パラメータ");
            this.dataGridView.Columns.Add("Link", "リンク先");
            this.dataGridView.Columns[0].Width = 140;
            this.dataGridView.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridView.SetBounds(4, 4, 320, 200);
            this.dataGridView.SelectionChanged += (s, e) => UpdateButtons();
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(NewButton("追加", 4, (s, e) => Raise(ClickAdd, e)));
            this.Controls.Add(NewButton("変更", 84, (s, e) => Raise(ClickChange, e)));
            this.Controls.Add(NewButton("削除", 164, (s, e) => Raise(ClickDelete, e)));
            this.Name = "ParameterLinkPanel";
            this.Text = "パラメータリンク";
            this.Size = new Size(328, 240);
            this.ResumeLayout(false);
        }

        private Button NewButton(string text, int left, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(left, 210, 76, 24);
            button.Click += click;
            return button;
        }

        /// <summary>Index of the selected parameter, header rows not counted; -1 for none or a header.</summary>
        private int SelectedParameterIndex
        {
            get
            {
                if (this.dataGridView.CurrentRow == null)
                {
                    return -1;
                }
                int row = this.dataGridView.CurrentRow.Index;
                if (row < 0 || row >= this.headers.Count || this.headers[row])
                {
                    return -1;
                }
                int index = 0;
                for (int i = 0; i < row; i++)
                {
                    if (!this.headers[i])
                    {
                        index++;
                    }
                }
                return index;
            }
        }

        private void Raise(EventHandler handler, EventArgs e)
        {
            int index = SelectedParameterIndex;
            if (index >= 0)
            {
                handler?.Invoke(index, e);
            }
        }

        private void UpdateButtons()
        {
            bool enabled = SelectedParameterIndex >= 0;
            foreach (Control control in this.Controls)
            {
                if (control is Button)
                {
                    control.Enabled = enabled;
                }
            }
        }

        /// <summary>
        /// Fills the grid: headers marks the category rows, names the parameter or category names,
        /// links the linked entity and parameter of each row. The parameter at rowIndex is
        /// selected again.
        /// </summary>
        public void DataGridInit(int rowIndex, List<bool> headers, StringCollection names, StringCollection links)
        {
            this.headers = new List<bool>(headers);
            this.dataGridView.Rows.Clear();
            int parameterIndex = 0;
            int selectRow = -1;
            for (int i = 0; i < headers.Count; i++)
            {
                int row = this.dataGridView.Rows.Add(names[i], links[i]);
                if (headers[i])
                {
                    this.dataGridView.Rows[row].DefaultCellStyle.BackColor = SystemColors.Control;
                    this.dataGridView.Rows[row].DefaultCellStyle.Font = new Font(this.dataGridView.Font, FontStyle.Bold);
                }
                else
                {
                    if (parameterIndex == rowIndex)
                    {
                        selectRow = row;
                    }
                    parameterIndex++;
                }
            }
            if (selectRow >= 0)
            {
                this.dataGridView.CurrentCell = this.dataGridView.Rows[selectRow].Cells[0];
            }
            UpdateButtons();
        }
    }
}
