using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands
{
    /// <summary>
    /// Drop-down list of a layer combo box. The layers are shown in the order given, grouped
    /// under a header for each file they come from (the drawing itself first unless ReverseFolder
    /// turns the order of the files round). Picking a layer reports its index in the given list
    /// and closes the list; Escape or losing focus closes it without a choice.
    /// </summary>
    public class DropDownLayerComboBox2 : Form
    {
        public delegate void SelectedEventHandler(int index);

        public event SelectedEventHandler Selected;

        public Colors Colors;
        public bool ReverseFolder;

        /// <summary>A row: a layer (its index in the given list) or, with index -1, a file header.</summary>
        protected struct Row
        {
            public int Index;
            public string Folder;
        }

        protected readonly ListBox listBox = new ListBox();
        protected readonly List<Layer> layers = new List<Layer>();
        protected readonly List<Row> rows = new List<Row>();
        private bool decided;

        public DropDownLayerComboBox2()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = System.Drawing.SystemColors.Window;
            listBox.Dock = DockStyle.Fill;
            listBox.BorderStyle = BorderStyle.None;
            listBox.DrawMode = DrawMode.OwnerDrawFixed;
            listBox.ItemHeight = Application.DpiHelper.ToDevice(18);
            listBox.DrawItem += ListBox_DrawItem;
            listBox.MouseClick += ListBox_MouseClick;
            Controls.Add(listBox);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        public void SetDropDownItems(List<Layer> layers)
        {
            this.layers.Clear();
            this.layers.AddRange(layers);

            List<string> folders = new List<string>();
            foreach (Layer layer in layers)
            {
                string folder = layer.Filename ?? string.Empty;
                if (!folders.Contains(folder))
                {
                    folders.Add(folder);
                }
            }
            if (ReverseFolder)
            {
                folders.Reverse();
            }
            rows.Clear();
            foreach (string folder in folders)
            {
                if (folders.Count > 1)
                {
                    rows.Add(new Row { Index = -1, Folder = folder });
                }
                for (int i = 0; i < layers.Count; i++)
                {
                    if ((layers[i].Filename ?? string.Empty) == folder)
                    {
                        rows.Add(new Row { Index = i, Folder = folder });
                    }
                }
            }
            listBox.Items.Clear();
            foreach (Row row in rows)
            {
                listBox.Items.Add(row.Index < 0 ? row.Folder : layers[row.Index].Name);
            }
        }

        /// <summary>Index in the given list of the highlighted layer; -1 for none.</summary>
        public int SelectedIndex
        {
            get
            {
                int r = listBox.SelectedIndex;
                return r < 0 ? -1 : rows[r].Index;
            }
            set
            {
                listBox.SelectedIndex = rows.FindIndex(row => row.Index >= 0 && row.Index == value);
            }
        }

        /// <summary>
        /// Opens below the given screen rectangle (above it when there is no room), as wide as it
        /// and at most 20 rows high.
        /// </summary>
        public void CalcBounds(Rectangle bounds)
        {
            int count = System.Math.Min(System.Math.Max(rows.Count, 1), 20);
            Size size = new Size(bounds.Width, count * listBox.ItemHeight + SystemInformation.BorderSize.Height * 2);
            Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(bounds, size);
        }

        /// <summary>Left edge of the layer name in a row; the derived list puts icons before it.</summary>
        protected virtual int NameLeft { get { return 0; } }

        protected virtual void DrawRowIcons(DrawItemEventArgs e, Row row)
        {
        }

        /// <summary>A click left of the name; true when it was handled and the list stays open.</summary>
        protected virtual bool ClickIcons(Row row, int x)
        {
            return false;
        }

        protected virtual bool IsGrayed(Layer layer)
        {
            return false;
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= rows.Count)
            {
                return;
            }
            e.DrawBackground();
            Row row = rows[e.Index];
            DrawRowIcons(e, row);
            Rectangle nameRect = new Rectangle(e.Bounds.X + NameLeft, e.Bounds.Y, e.Bounds.Width - NameLeft, e.Bounds.Height);
            if (row.Index < 0)
            {
                string text = string.IsNullOrEmpty(row.Folder) ? "現在の図面" : System.IO.Path.GetFileName(row.Folder);
                TextRenderer.DrawText(e.Graphics, text, new Font(e.Font, FontStyle.Bold), nameRect, e.ForeColor, TextFormatFlags.VerticalCenter);
            }
            else
            {
                Layer layer = layers[row.Index];
                Color color = (Colors != null && Colors.IsEnableIndex(layer.PenColor)) ? Colors[layer.PenColor].Color : Color.Empty;
                Color foreColor = IsGrayed(layer) ? System.Drawing.SystemColors.GrayText : e.ForeColor;
                ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, color, layer.Name, color.IsEmpty, e.Font, nameRect, foreColor, e.BackColor);
            }
            e.DrawFocusRectangle();
        }

        private void ListBox_MouseClick(object sender, MouseEventArgs e)
        {
            int r = listBox.IndexFromPoint(e.Location);
            if (r < 0)
            {
                return;
            }
            if (e.X < NameLeft && ClickIcons(rows[r], e.X))
            {
                listBox.Invalidate();
                return;
            }
            Decide(rows[r].Index);
        }

        private void Decide(int index)
        {
            if (index < 0 || decided)
            {
                return;
            }
            decided = true;
            Selected?.Invoke(index);
            Close();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Decide(SelectedIndex);
                return true;
            }
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }
    }
}
