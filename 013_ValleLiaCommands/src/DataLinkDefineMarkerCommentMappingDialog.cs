/*
 * A Windows Forms table, built in code, that edits how each marker state value is written out as
 * text. The constructor builds a two-column grid and fills it with CreateDefaultMapping; callers
 * replace that with SetValueMappingList and read the edited rows back with GetValueMappingList
 * after OK. Rows can be neither added nor removed, so the list read back has the same rows, in the
 * same order, as the list last set; only the output text can change. OK closes the form only when
 * no two states share a non-empty output text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    /// <summary>
    /// The value conversion table of a marker's state: each state value of the drawing (left
    /// column) is put out into Excel as the text of the right column. Built in code; it has no
    /// designer resources.
    /// </summary>
    public class DataLinkDefineMarkerCommentMappingDialog : Form
    {
        private readonly DataGridView dataGridView = new DataGridView();
        /// <summary>
        /// Left column: the state value, read-only.
        /// </summary>
        private readonly DataGridViewTextBoxColumn columnRebro = new DataGridViewTextBoxColumn();
        /// <summary>
        /// Right column: the output text, the only editable cell.
        /// </summary>
        private readonly DataGridViewTextBoxColumn columnExcel = new DataGridViewTextBoxColumn();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public DataLinkDefineMarkerCommentMappingDialog()
        {
            this.Text = "値の変換";
            this.ClientSize = new Size(360, 260);
            this.MinimumSize = new Size(280, 200);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;

            this.columnRebro.HeaderText = "状態";
            this.columnRebro.ReadOnly = true;
            this.columnRebro.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.columnExcel.HeaderText = "Excel";
            this.columnExcel.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.columnRebro, this.columnExcel });
            // With no row adding or deleting, the row count is fixed by SetValueMappingList.
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.SetBounds(8, 8, 344, 206);
            this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.buttonOK.Text = "OK";
            this.buttonOK.SetBounds(196, 224, 75, 26);
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Click += this.ButtonOK_Click;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.SetBounds(277, 224, 75, 26);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { this.dataGridView, this.buttonOK, this.buttonCancel });
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;

            // The default table is shown until a caller sets another.
            this.SetValueMappingList(CreateDefaultMapping());
        }

        /// <summary>The heading of the drawing's values.</summary>
        public string RebroColumnName
        {
            get { return this.columnRebro.HeaderText; }
            set { this.columnRebro.HeaderText = value; }
        }

        /// <summary>The default table: each state (none, ○, ×, ！) put out as its mark.</summary>
        public static List<DataLinkValueMapping> CreateDefaultMapping()
        {
            List<DataLinkValueMapping> list = new List<DataLinkValueMapping>();
            // marks and conditions are parallel arrays, so index i pairs a state with its mark;
            // the None state maps to the empty text.
            string[] marks = { "", "○", "×", "！" };
            MarkerComment.ConditionTypes[] conditions = { MarkerComment.ConditionTypes.None, MarkerComment.ConditionTypes.OK, MarkerComment.ConditionTypes.NG, MarkerComment.ConditionTypes.Confirmed };
            for (int i = 0; i < conditions.Length; i++)
            {
                DataLinkValueMapping mapping = new DataLinkValueMapping();
                // The state is stored as its enum name, e.g. ConditionTypes.OK becomes "OK" paired
                // with "○".
                mapping.RebroValue = conditions[i].ToString();
                mapping.ExcelValueList = new string[] { marks[i] };
                list.Add(mapping);
            }
            return list;
        }

        /// <summary>Shows a copy of the table.</summary>
        public void SetValueMappingList(List<DataLinkValueMapping> list)
        {
            this.dataGridView.Rows.Clear();
            foreach (DataLinkValueMapping mapping in list)
            {
                // Only the first output text of a mapping is shown; a null or empty ExcelValueList
                // shows an empty cell.
                string excel = mapping.ExcelValueList != null && mapping.ExcelValueList.Length > 0 ? mapping.ExcelValueList[0] : "";
                this.dataGridView.Rows.Add(mapping.RebroValue, excel);
            }
        }

        /// <summary>The table as edited.</summary>
        public List<DataLinkValueMapping> GetValueMappingList()
        {
            // Every row becomes a new mapping with exactly one output text, so further texts that
            // a mapping passed to SetValueMappingList had are not returned.
            List<DataLinkValueMapping> list = new List<DataLinkValueMapping>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                DataLinkValueMapping mapping = new DataLinkValueMapping();
                // Convert.ToString turns a null cell value into an empty string.
                mapping.RebroValue = Convert.ToString(row.Cells[0].Value);
                mapping.ExcelValueList = new string[] { Convert.ToString(row.Cells[1].Value) };
                list.Add(mapping);
            }
            return list;
        }

        /// <summary>Two states may not be put out as the same text.</summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // EndEdit commits a cell still being edited so its text is part of the check.
            this.dataGridView.EndEdit();
            HashSet<string> values = new HashSet<string>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                string value = Convert.ToString(row.Cells[1].Value);
                // Empty texts may repeat; the second row with a non-empty text already seen, e.g.
                // two rows of "○", shows the error and leaves the dialog open.
                if (value.Length != 0 && !values.Add(value))
                {
                    Application.MessageBox.ShowError(LanguageText.DataLinkDefineMarkerCommentMappingDialog.Error01, this.Text);
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
