using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands
{
    /// <summary>
    /// Drop-down list of the layer combo box with the layer masks: a selector at the top picks the
    /// mask that is edited (the whole drawing, the current layout or one of its views), and each
    /// row shows the layer's display and search state in that mask. Clicking an icon turns the
    /// state over (on a file header, for every layer of that file); clicking a name picks the layer.
    /// Layers with no visible entity in the current layout are drawn grey.
    /// </summary>
    public class DropDownLayerComboBox : DropDownLayerComboBox2
    {
        /// <summary>One layer mask the list can show: the whole drawing, a layout or a view.</summary>
        public class MaskItem
        {
            public uint ID;
            public string Name = string.Empty;
            public Color BackColor = System.Drawing.SystemColors.Window;
            public Mask Mask = new Mask();
            /// <summary>The layout of a view's mask; null for the others.</summary>
            public MaskItem Parent;

            public override string ToString()
            {
                return Name;
            }
        }

        public delegate void LayerEventHandler(Layer layer);
        public delegate void MaskIDEventHandler(uint maskID);
        public delegate void NotifyEventHandler();

        public event LayerEventHandler MaskStateChanged;
        public event NotifyEventHandler MaskChangedFlagClear;
        public event NotifyEventHandler MaskAllChanged;
        public event NotifyEventHandler MaskCurrentLayoutChanged;
        public event MaskIDEventHandler MaskChanged;
        public event LayerEventHandler GroupMaskChanged;

        /// <summary>IDs of the layers that have entities shown in the current layout.</summary>
        public UInt32Collection LayerIDsInVisibleEntity;

        private readonly string valueType;
        private readonly ComboBox maskComboBox = new ComboBox();
        private MaskItem allMask;
        private MaskItem mask;

        public DropDownLayerComboBox(string valueType)
        {
            this.valueType = valueType;
            maskComboBox.Dock = DockStyle.Top;
            maskComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            maskComboBox.SelectedIndexChanged += MaskComboBox_SelectedIndexChanged;
            Controls.Add(maskComboBox);
        }

        /// <summary>The mask shown and edited.</summary>
        public MaskItem Mask
        {
            get { return mask; }
            set
            {
                mask = value;
                if (value != null && maskComboBox.Items.Contains(value))
                {
                    maskComboBox.SelectedItem = value;
                }
                listBox.Invalidate();
            }
        }

        /// <summary>
        /// The masks offered: the whole drawing, the current layout and the views of that layout.
        /// </summary>
        public void SetMask(MaskItem allMask, List<MaskItem> layoutMasks, List<MaskItem> viewMasks, MaskItem currentLayoutMask)
        {
            this.allMask = allMask;
            maskComboBox.Items.Clear();
            maskComboBox.Items.Add(allMask);
            if (currentLayoutMask != null && (layoutMasks == null || layoutMasks.Contains(currentLayoutMask)))
            {
                maskComboBox.Items.Add(currentLayoutMask);
            }
            if (viewMasks != null)
            {
                foreach (MaskItem item in viewMasks)
                {
                    if (item.Parent == currentLayoutMask)
                    {
                        maskComboBox.Items.Add(item);
                    }
                }
            }
        }

        public new void Show(IWin32Window owner)
        {
            MaskChangedFlagClear?.Invoke();
            Height += maskComboBox.Height;
            base.Show(owner);
        }

        private void MaskComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MaskItem item = maskComboBox.SelectedItem as MaskItem;
            if (item != null && item != mask)
            {
                mask = item;
                MaskChanged?.Invoke(item.ID);
                listBox.Invalidate();
            }
        }

        private int IconSize { get { return Application.DpiHelper.ToDevice(16); } }

        protected override int NameLeft { get { return IconSize * 2 + Application.DpiHelper.ToDevice(2); } }

        protected override bool IsGrayed(Layer layer)
        {
            return LayerIDsInVisibleEntity != null && !LayerIDsInVisibleEntity.Contains(layer.ID);
        }

        protected override void DrawRowIcons(DrawItemEventArgs e, Row row)
        {
            if (mask == null || row.Index < 0)
            {
                return;
            }
            uint id = layers[row.Index].ID;
            int top = e.Bounds.Y + (e.Bounds.Height - IconSize) / 2;
            using (Brush brush = new SolidBrush(mask.BackColor))
            {
                e.Graphics.FillRectangle(brush, e.Bounds.X, e.Bounds.Y, NameLeft, e.Bounds.Height);
            }
            Image display = Application.Images.GetSmallIcon(mask.Mask.get_Display(id) ? "DisplayOn" : "DisplayOff");
            Image search = Application.Images.GetSmallIcon(mask.Mask.get_Search(id) ? "Search2" : "Search0");
            e.Graphics.DrawImage(display, e.Bounds.X, top, IconSize, IconSize);
            e.Graphics.DrawImage(search, e.Bounds.X + IconSize, top, IconSize, IconSize);
        }

        /// <summary>
        /// The first icon turns the display over, the second the search; the layer with ID 0 is
        /// not changed. On a header the state of the file's first layer is turned over and set on
        /// every layer of the file.
        /// </summary>
        protected override bool ClickIcons(Row row, int x)
        {
            if (mask == null)
            {
                return false;
            }
            bool isDisplay = x < IconSize;
            List<Layer> targets = new List<Layer>();
            if (row.Index >= 0)
            {
                targets.Add(layers[row.Index]);
            }
            else
            {
                foreach (Row r in rows)
                {
                    if (r.Index >= 0 && r.Folder == row.Folder)
                    {
                        targets.Add(layers[r.Index]);
                    }
                }
            }
            targets.RemoveAll(layer => layer.ID == 0);
            if (targets.Count == 0)
            {
                return true;
            }
            bool value = isDisplay ? !mask.Mask.get_Display(targets[0].ID) : !mask.Mask.get_Search(targets[0].ID);
            foreach (Layer layer in targets)
            {
                if (isDisplay)
                {
                    mask.Mask.set_Display(layer.ID, value);
                }
                else
                {
                    mask.Mask.set_Search(layer.ID, value);
                }
                MaskStateChanged?.Invoke(layer);
            }
            if (mask == allMask)
            {
                MaskAllChanged?.Invoke();
            }
            else
            {
                MaskCurrentLayoutChanged?.Invoke();
            }
            if (row.Index < 0)
            {
                GroupMaskChanged?.Invoke(targets[0]);
            }
            return true;
        }
    }
}
