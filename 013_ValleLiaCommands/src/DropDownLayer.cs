/*
 * Builds an owner-drawn list of layers in SetDropDownItems, sizes it in CalcBounds and reports the
 * choice through its own events. The list box always holds one more item than the layers field:
 * indexes below layers.Count are layers, and the extra last index is the create row. Comparer is
 * read in SetDropDownItems and Colors only when drawing, so Comparer must be set first. CalcBounds
 * must follow SetDropDownItems, because the height depends on the item count. Closed fires on
 * every close, after Selected or CreateLayer when a row was chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands
{
    /// <summary>
    /// Drop-down list of layers for a property cell: each row shows the layer's pen colour and
    /// name; the last row creates a new layer. Picking a row reports it and closes the list;
    /// Escape or losing focus closes it without a choice.
    /// </summary>
    public class DropDownLayer : Form
    {
        public delegate void DropDownLayerSelectedEventHandler(Layer layer);
        public delegate void DropDownLayerCreateEventHandler();
        public delegate void DropDownLayerClosedEventHandler();

        public event DropDownLayerSelectedEventHandler Selected;
        public event DropDownLayerCreateEventHandler CreateLayer;
        /// <summary>
        /// Hides Form.Closed. Code subscribing through a Form reference gets the base event, not
        /// this one.
        /// </summary>
        public new event DropDownLayerClosedEventHandler Closed;

        /// <summary>
        /// Read at draw time; when null, rows are drawn with an empty colour.
        /// </summary>
        public Colors Colors;
        public LayerComparer Comparer;

        private readonly ListBox listBox = new ListBox();
        /// <summary>
        /// Same order as the first listBox items.
        /// </summary>
        private readonly List<Layer> layers = new List<Layer>();
        /// <summary>
        /// May be set before the items exist; SetDropDownItems applies it again.
        /// </summary>
        private Layer selectedLayer;
        private bool decided;

        public DropDownLayer()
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
            listBox.MouseClick += (s, e) => Decide(listBox.IndexFromPoint(e.Location));
            Controls.Add(listBox);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        public Layer SelectedLayer
        {
            get { return selectedLayer; }
            set
            {
                selectedLayer = value;
                // A layer not listed, or null, gives -1, which clears the selection.
                listBox.SelectedIndex = layers.IndexOf(value);
            }
        }

        /// <summary>
        /// Lists the layers whose group is not hidden, in the comparer's order when one is set.
        /// </summary>
        public void SetDropDownItems(Layers layers, LayerGroups layerGroups)
        {
            this.layers.Clear();
            foreach (Layer layer in layers.LayerCollection)
            {
                // The layer with ID 0 is never listed, nor a layer whose group is hidden.
                if (layer.ID != 0 && IsVisibleGroup(layer, layerGroups))
                {
                    this.layers.Add(layer);
                }
            }
            if (Comparer != null)
            {
                // Without a comparer the LayerCollection order is kept.
                this.layers.Sort(Comparer);
            }
            listBox.Items.Clear();
            foreach (Layer layer in this.layers)
            {
                listBox.Items.Add(layer.LayerNameWithFileName);
            }
            // The create row is added after sorting, so it is always last.
            listBox.Items.Add("新しいレイヤー");
            listBox.SelectedIndex = this.layers.IndexOf(selectedLayer);
        }

        private static bool IsVisibleGroup(Layer layer, LayerGroups layerGroups)
        {
            // With no groups, or no group of the layer's name, the layer counts as visible.
            // Otherwise the first group with that name decides.
            if (layerGroups != null)
            {
                foreach (LayerGroup group in layerGroups)
                {
                    if (group.Name == layer.GroupName)
                    {
                        return group.Visible;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Opens below the given screen rectangle (above it when there is no room), at least as
        /// wide as it and at most 20 rows high.
        /// </summary>
        public void CalcBounds(Rectangle bounds)
        {
            // Between 1 and 20 rows: 3 layers plus the create row give 4 rows, while 25 layers
            // give 20 rows and a scrolling list.
            int rows = System.Math.Min(System.Math.Max(listBox.Items.Count, 1), 20);
            Size size = new Size(System.Math.Max(bounds.Width, Application.DpiHelper.ToDevice(200)),
                rows * listBox.ItemHeight + SystemInformation.BorderSize.Height * 2);
            Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(bounds, size);
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }
            e.DrawBackground();
            if (e.Index < layers.Count)
            {
                Layer layer = layers[e.Index];
                // No Colors or an invalid pen colour index yields Color.Empty, which is passed on
                // together with its IsEmpty flag.
                Color color = (Colors != null && Colors.IsEnableIndex(layer.PenColor)) ? Colors[layer.PenColor].Color : Color.Empty;
                ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, color, layer.LayerNameWithFileName, color.IsEmpty, e.Font, e.Bounds, e.ForeColor, e.BackColor);
            }
            else
            {
                // Only the create row reaches this branch; it is drawn as plain text.
                TextRenderer.DrawText(e.Graphics, (string)listBox.Items[e.Index], e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
        }

        private void Decide(int index)
        {
            // -1 (Enter with nothing selected) is ignored and the list stays open. A second choice
            // is ignored too.
            if (index < 0 || decided)
            {
                return;
            }
            decided = true;
            // Any index at or past layers.Count is taken as the create row.
            if (index < layers.Count)
            {
                // Stored before raising Selected, so handlers reading SelectedLayer see the new
                // layer.
                selectedLayer = layers[index];
                Selected?.Invoke(selectedLayer);
            }
            else
            {
                CreateLayer?.Invoke();
            }
            Close();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Decide(listBox.SelectedIndex);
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
            // Raised after deregistration, on every close: a choice, Escape or deactivation.
            Closed?.Invoke();
        }
    }
}
