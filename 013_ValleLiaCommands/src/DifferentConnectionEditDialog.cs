/*
 * Lays out three header text boxes above a three-column grid (material, ';'-joined paths,
 * read-only names) and an OK/Cancel row. It copies a DifferentConnection into these controls
 * whenever Connection or ConnectCount is set; either order works, since each setter redraws
 * everything. OK parses the size, commits the cell being edited and builds a fresh
 * DifferentConnection from the controls. That new connection replaces the stored one only when the
 * size parses. Cancel leaves the stored connection as it was.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using Size = System.Drawing.Size;
using SizeType = System.Windows.Forms.SizeType;
using ValleLia.Math;
using Application = ValleLia.Application;

namespace ValleLia.Commands
{
    /// <summary>
    /// Edits one connection of different materials of a parts subset: the joint type, the
    /// catalogue path of its standard joint and its size, and for each connected end (ConnectCount
    /// of them) the material and the catalogue paths of its joints (separated by ';'). The paths
    /// of an end are shown by their joint names too. Connection is read back only after OK.
    /// </summary>
    public class DifferentConnectionEditDialog : Form
    {
        /// <summary>
        /// May be null; the names column then stays empty.
        /// </summary>
        private readonly PartsSheets partsSheets;
        private readonly TextBox jointTypeTextBox = new TextBox();
        private readonly TextBox jointPathTextBox = new TextBox();
        private readonly TextBox sizeTextBox = new TextBox();
        private readonly DataGridView grid = new DataGridView();
        /// <summary>
        /// Starts empty, so the getter never returns null. The constructor does not draw it, so the
        /// grid has no rows until Connection or ConnectCount is set.
        /// </summary>
        private DifferentConnection connection = new DifferentConnection();
        /// <summary>
        /// Two rows are shown unless ConnectCount says otherwise.
        /// </summary>
        private int connectCount = 2;

        public DifferentConnectionEditDialog(PartsSheets partsSheets)
        {
            this.partsSheets = partsSheets;
            Text = "異種接続の編集";
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(Application.DpiHelper.ToDevice(520), Application.DpiHelper.ToDevice(300));

            TableLayoutPanel head = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
            head.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // The first column fits the labels and the second takes all remaining width.
            head.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(head, "継手種類", jointTypeTextBox);
            AddRow(head, "標準継手", jointPathTextBox);
            AddRow(head, "寸法", sizeTextBox);

            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.Columns.Add("Material", "材料");
            grid.Columns.Add("Paths", "継手");
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Names", HeaderText = "継手名", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own, so its handler can keep the dialog open on a bad
            // size.
            Button okButton = new Button { Text = "OK" };
            okButton.Click += OkButton_Click;
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // The Fill grid is added first. Docking lays out the later-added Top and Bottom panels
            // before it, so the grid gets the space left between them.
            Controls.Add(grid);
            Controls.Add(head);
            Controls.Add(buttons);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        private static void AddRow(TableLayoutPanel panel, string title, Control control)
        {
            control.Dock = DockStyle.Fill;
            panel.Controls.Add(new Label { Text = title, AutoSize = true, Anchor = AnchorStyles.Left });
            panel.Controls.Add(control);
        }

        /// <summary>The number of connected ends (rows) offered.</summary>
        public int ConnectCount
        {
            get { return connectCount; }
            set
            {
                // Values below 1 become 1; for example 0 or -3 gives one row. The redraw drops any
                // unsaved edits in the grid.
                connectCount = System.Math.Max(value, 1);
                ShowConnection();
            }
        }

        /// <summary>The connection shown; after OK, the one edited.</summary>
        public DifferentConnection Connection
        {
            get { return connection; }
            set
            {
                // Null is replaced by an empty connection.
                connection = value ?? new DifferentConnection();
                ShowConnection();
            }
        }

        private void ShowConnection()
        {
            jointTypeTextBox.Text = connection.JointType;
            jointPathTextBox.Text = connection.JointPath;
            // A size of 0 shows as a blank box, and OK turns a blank box back into 0, so both mean
            // the same.
            sizeTextBox.Text = connection.Size != 0 ? StringConvert.ToString(connection.Size) : string.Empty;
            grid.Rows.Clear();
            // The row count is always connectCount. Ends past that count are not shown and are not
            // part of the connection built on OK.
            for (int i = 0; i < connectCount; i++)
            {
                // A missing end gives a null node and therefore a row of empty cells.
                ConnectionNode node = connection[i];
                List<string> paths = new List<string>();
                if (node != null)
                {
                    // The node enumerates its path strings; two paths "a" and "b" become the cell
                    // text "a;b".
                    foreach (string path in node)
                    {
                        paths.Add(path);
                    }
                }
                string names = node != null && partsSheets != null ? node.GetDisplayText(partsSheets) : string.Empty;
                grid.Rows.Add(node != null ? node.Material : string.Empty, string.Join(";", paths), names);
            }
        }

        /// <summary>
        /// Builds the connection from the fields; a size that is not a number keeps the dialog
        /// open on the size box.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            double size = 0;
            // A blank size is accepted as 0. Otherwise the text must parse in the current culture:
            // "12.5" gives 12.5, while "abc" keeps the dialog open with the text selected.
            if (!string.IsNullOrWhiteSpace(sizeTextBox.Text) && !double.TryParse(sizeTextBox.Text, out size))
            {
                sizeTextBox.Focus();
                sizeTextBox.SelectAll();
                return;
            }
            // Commits the cell still in edit mode so its text is read below.
            grid.EndEdit();
            DifferentConnection edited = new DifferentConnection();
            edited.JointType = jointTypeTextBox.Text;
            edited.JointPath = jointPathTextBox.Text;
            edited.Size = size;
            foreach (DataGridViewRow row in grid.Rows)
            {
                string material = Convert.ToString(row.Cells[0].Value) ?? string.Empty;
                // Empty pieces are dropped ("a;;b;" gives "a" and "b"), but pieces are not
                // trimmed, so " a" keeps its space.
                string[] paths = (Convert.ToString(row.Cells[1].Value) ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // One end per row in row order, so each end keeps the index it was shown at.
                edited.Add(material, paths);
            }
            // The stored connection changes only here; setting DialogResult then closes the
            // dialog.
            connection = edited;
            DialogResult = DialogResult.OK;
        }
    }
}
