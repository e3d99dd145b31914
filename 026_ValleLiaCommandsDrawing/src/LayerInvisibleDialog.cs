/*
 * Shows a dialog that lists layers as a read-only, owner-drawn list, grouped under the current
 * drawing and external reference drawings, and asks the user to choose between the current layout
 * and the current view. The caller builds LayerItemsList collections with GetLayerItems and
 * LayerItems.Add, which keep groups and layers sorted by name, then calls Initialize before
 * showing the form. Initialize flattens groups and layers into the list box and sets an indent
 * level on each row. ListBox_DrawItem uses that level to place icons, colour swatches and text.
 * After the dialog closes, Layout reports the radio choice, and the OK and Cancel buttons set
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using static ValleLia.Application;
using ControlPaint = ValleLia.Forms.ControlPaint;

namespace ValleLia.Commands.Drawing
{
    public class LayerInvisibleDialog : Form
    {
        private Label label1;
        private Label label2;
        private RadioButton layoutRadioButton;
        private RadioButton viewportRadioButton;
        private Button okButton;
        private Button cancelButton;
        private GroupBox groupBox1;
        private ListBox listBox;
        private System.ComponentModel.Container components;

        public LayerInvisibleDialog()
        {
            //
            // 必要なデザイン サポートです。
            //
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                // InitializeComponent never assigns components, so this null check is what keeps
                // Dispose from dereferencing null.
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        #region Windows フォーム デザイナさんが生成したコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerInvisibleDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.layoutRadioButton = new System.Windows.Forms.RadioButton();
            this.viewportRadioButton = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.listBox = new System.Windows.Forms.ListBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // layoutRadioButton
            //
            resources.ApplyResources(this.layoutRadioButton, "layoutRadioButton");
            this.layoutRadioButton.Checked = true;
            this.layoutRadioButton.Name = "layoutRadioButton";
            this.layoutRadioButton.TabStop = true;
            this.layoutRadioButton.UseVisualStyleBackColor = true;
            //
            // viewportRadioButton
            //
            resources.ApplyResources(this.viewportRadioButton, "viewportRadioButton");
            this.viewportRadioButton.Name = "viewportRadioButton";
            this.viewportRadioButton.UseVisualStyleBackColor = true;
            //
            // okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            //
            // cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // groupBox1
            //
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.layoutRadioButton);
            this.groupBox1.Controls.Add(this.viewportRadioButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // listBox
            //
            resources.ApplyResources(this.listBox, "listBox");
            this.listBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBox.Name = "listBox";
            this.listBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
            this.listBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBox_MeasureItem);
            //
            // LayerInvisibleDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayerInvisibleDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// 非表示にするときに'レイアウト'を選んだかどうか
        /// </summary>
        public bool Layout
        {
            // layoutRadioButton starts checked, so this is true unless the user picks the view
            // option; disabling the button in Initialize does not uncheck it.
            get { return this.layoutRadioButton.Checked; }
        }

        /// <summary>
        /// Both lists must be non-null because their Count is read. The list box is cleared first,
        /// so calling this again rebuilds the rows instead of appending.
        /// </summary>
        public void Initialize(LayerItemsList layerItemsList, LayerItemsList externalLayerItemsList, string layoutName, string viewportName)
        {
            this.listBox.Items.Clear();

            int indent = 0;

            // The "current drawing" heading appears only when both lists have entries; it then
            // pushes the current-drawing groups one level in.
            if (layerItemsList.Count > 0 && externalLayerItemsList.Count > 0) {
                LayerItems layerItems = new LayerItems();
                layerItems.Name = "現在の図面";
                layerItems.ImageKey = "file_reb";
                this.listBox.Items.Add(layerItems);
                indent++;
            }

            foreach (LayerItems layerItems in layerItemsList) {
                int indent3 = indent;

                // A group with an empty name gets no heading row, and its layers stay at the
                // group's level; for example, a single unnamed group with no external lists puts
                // its layers at indent 0. GetLayerItems turns a null file name into this empty
                // name.
                if (!string.IsNullOrEmpty(layerItems.Name)) {
                    layerItems.Indent = indent;
                    this.listBox.Items.Add(layerItems);
                    indent3++;
                }

                foreach (LayerItem layerItem in layerItems) {
                    layerItem.Indent = indent3;
                    this.listBox.Items.Add(layerItem);
                }
            }

            // External rows use fixed levels: the new heading keeps the default level 0, each file
            // group is at 1 and each layer is at 2.
            if (externalLayerItemsList.Count > 0) {
                LayerItems layerItems = new LayerItems();
                layerItems.Name = "外部参照図面";
                layerItems.ImageKey = "External";
                this.listBox.Items.Add(layerItems);

                foreach (LayerItems layerItems3 in externalLayerItemsList) {
                    this.listBox.Items.Add(layerItems3);
                    layerItems3.Indent = 1;

                    foreach (LayerItem layerItem in layerItems3) {
                        layerItem.Indent = 2;
                        this.listBox.Items.Add(layerItem);
                    }
                }
            }

            // A null layout name disables the layout option, while a null view name hides the view
            // option entirely.
            if (layoutName != null) {
                this.layoutRadioButton.Text = string.Format("現在のレイアウト（{0}）", layoutName);
            } else {
                this.layoutRadioButton.Enabled = false;
            }

            if (viewportName != null) {
                this.viewportRadioButton.Text = string.Format("現在のビュー（{0}）", viewportName);
            } else {
                this.viewportRadioButton.Visible = false;
            }
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            Color backColor = this.listBox.BackColor;
            ControlPaint.FillRectangle(e.Graphics, e.Bounds, backColor);

            if ((0 <= e.Index) && (e.Index < this.listBox.Items.Count)) {
                // A LayerItems is a List<LayerItem>, not a LayerItem, so the two as-casts tell
                // group rows from layer rows.
                LayerItems layerItems = this.listBox.Items[e.Index] as LayerItems;

                if (layerItems != null) {
                    Color menuColor = Color.AliceBlue;
                    ControlPaint.FillRectangle(e.Graphics, e.Bounds, menuColor);

                    // Each indent level is 20 pixels. The icon is centred in a 20-pixel column,
                    // and subtracting 8 centres an image 16 pixels tall; for example, a 16-pixel
                    // icon in a 20-pixel row gives dx 2 and dy 2.
                    int indent = layerItems.Indent * 20;

                    string imageKey = layerItems.ImageKey;
                    Image image = Images.SmallImages[imageKey];
                    if (image != null) {
                        int dx = (20 - image.Width) / 2;
                        int dy = e.Bounds.Height / 2 - 8;
                        int x = dx;
                        int y = e.Bounds.Y + dy;
                        e.Graphics.DrawImage(image, indent + x, y, image.Width, image.Height);
                    }

                    indent += 20;

                    Rectangle rect = new Rectangle();
                    rect.X = indent;
                    rect.Y = e.Bounds.Y;
                    rect.Width = e.Bounds.Width - indent;
                    rect.Height = e.Bounds.Height;

                    Color foreColor2 = this.listBox.ForeColor;
                    string text = layerItems.Name;
                    ControlPaint.DrawTextItem(e.Graphics, text, e.Font, rect, foreColor2, menuColor);
                } else {
                    LayerItem layerItem = this.listBox.Items[e.Index] as LayerItem;

                    if (layerItem != null) {
                        // Draws a layer row as a 20-pixel swatch column at the indent, followed by
                        // the name.
                        int indent = layerItem.Indent * 20;

                        Rectangle rect = new Rectangle();
                        rect.X = indent;
                        rect.Y = e.Bounds.Y;
                        rect.Width = 20;
                        rect.Height = e.Bounds.Height;

                        ControlPaint.FillRectangle(e.Graphics, rect, backColor);

                        // The swatch is inset 2 pixels on each side and is 2 pixels shorter than
                        // the font. With a row height of 20 and a font height of 15, the height is
                        // 13, dy is -12 and y is 4, so the box spans offsets 4 to 16 within the
                        // row.
                        rect.X += 2;
                        rect.Width -= 4;
                        rect.Height = e.Font.Height - 2;

                        int dy = 1 - rect.Height;
                        int y = (e.Bounds.Height + dy) / 2;
                        rect.Y += y;

                        Color color = this.listBox.ForeColor;
                        ControlPaint.DrawRectangleInner(e.Graphics, rect, color);

                        // The layer colour fills the inside of the 1-pixel outline.
                        rect.X += 1;
                        rect.Y += 1;
                        rect.Width -= 2;
                        rect.Height -= 2;

                        ControlPaint.FillRectangle(e.Graphics, rect, layerItem.Color);

                        indent += 20;

                        rect.X = indent;
                        rect.Y = e.Bounds.Y;
                        rect.Width = e.Bounds.Width - indent;
                        rect.Height = e.Bounds.Height;

                        // At deep indents in a narrow list, the text area can be empty or
                        // negative, so the name is skipped.
                        if (rect.Width > 0) {
                            Color menuColor2 = this.listBox.BackColor;
                            Color foreColor2 = this.listBox.ForeColor;
                            string text = layerItem.Name;
                            ControlPaint.DrawTextItem(e.Graphics, text, e.Font, rect, foreColor2, menuColor2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One layer row; Indent is set by Initialize, not by the caller.
        /// </summary>
        public class LayerItem
        {
            public string Name = null;
            public Color Color;
            public int Indent = 0;
        }

        /// <summary>
        /// The layers of one drawing. Name is the heading text, and an empty Name suppresses the
        /// heading row.
        /// </summary>
        public class LayerItems : List<LayerItem>
        {
            public string Name = null;
            public string ImageKey = null;
            public int Indent = 0;

            /// <summary>
            /// Inserts before the first existing name that string.Compare ranks greater, so the
            /// list stays sorted and duplicates are kept after their equals. The final
            /// this.Add(newItem) call resolves to the base List.Add and appends the item.
            /// </summary>
            public void Add(string layerName, Color color)
            {
                LayerItem newItem = new LayerItem();

                newItem.Name = layerName;
                newItem.Color = color;

                for (int i = 0; i < this.Count; i++) {
                    string s = newItem.Name;
                    
                    if (string.Compare(this[i].Name, s) > 0) {
                        this.Insert(i, newItem);
                        return;
                    }
                }

                this.Add(newItem);
            }
        }
        
        public class LayerItemsList : List<LayerItems> {
            /// <summary>
            /// Finds a group by exact name with ==, otherwise creates one, icons it from the file
            /// name and inserts it in the same sorted way as LayerItems.Add. The search is linear,
            /// so repeated names reuse one group.
            /// </summary>
            public LayerItems GetLayerItems(string filename)
            {
                if (filename == null) {
                    filename = string.Empty;
                }

                foreach (LayerItems layerItems3 in this) {
                    if (layerItems3.Name == filename) {
                        return layerItems3;
                    }
                }

                LayerItems mynewItem = new LayerItems();

                mynewItem.Name = filename;
                mynewItem.ImageKey = Images.GetFileIconKey(filename);

                for (int i = 0; i < this.Count; i++) {
                    string s = mynewItem.Name;
                    
                    if (string.Compare(this[i].Name, s) > 0) {
                        this.Insert(i, mynewItem);
                        return mynewItem;
                    }
                }

                this.Add(mynewItem);
                return mynewItem;
            }
        }

        /// <summary>
        /// Scales the default row height by DpiY/96; for example, at 144 dpi a 13-pixel height
        /// becomes 19 after truncation. At 96 dpi the height is left unchanged.
        /// </summary>
        private void listBox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            if (e.Graphics.DpiY != 96) {
                double scale = e.Graphics.DpiY;
                e.ItemHeight = (int)(e.ItemHeight * scale / 96);
            }
        }
    }
}
