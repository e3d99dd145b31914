/*
 * Shows pen widths in an owner-drawn combo box whose items are display strings rather than
 * numbers, so width numbers are derived from item positions. The list may start with a barb entry
 * (ByBarb) and then a by-layer entry (ByLayer), followed by one name per width, numbered from 1.
 * The Widths setter builds the list from the current flags; the two flag setters then insert or
 * remove their entry in place only once widths exist. WidthNo, OnMeasureItem and OnDrawItem all
 * convert between index and width number by subtracting one per enabled leading entry. The
 * accompanying designer hides most inherited ValueBox members from the property grid and event
 * list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Design-time designer that prunes what the property grid offers for WidthComboBox.
    /// </summary>
    public class WidthComboBoxDesigner : ValueBoxDesigner
    {
        /// <summary>
        /// Runs after the base designer's filtering, so the entries removed here are dropped from
        /// whatever the base left, and names not present are simply not found.
        /// </summary>
        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            properties.Remove("Widths");
            properties.Remove("WidthNo");
            properties.Remove("ByBarb");
            properties.Remove("LabelText");
            properties.Remove("HeadlineWidth");
            properties.Remove("EmptyText");
            properties.Remove("SubTexts");
            properties.Remove("DropDownStyle");
            properties.Remove("AutoUpdateDropDownWidth");
            properties.Remove("FormattingEnabled");
            properties.Remove("Style");
            properties.Remove("TextAlign");
            properties.Remove("Value");
            properties.Remove("Text");
            properties.Remove("ValueType");
            properties.Remove("FormatString");
            properties.Remove("EmptyValueDispleyText");
            properties.Remove("EmptyValueDispleyGrayText");
            properties.Remove("SelectedIndex");
            properties.Remove("OwnerDropDown");
            properties.Remove("Items");
            properties.Remove("DispleyTexts");
            properties.Remove("SuffixTexts");
            properties.Remove("ItemHeight");
            properties.Remove("OwnerDrawItem");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hides the inherited value, drop-down, item and text events so the designer offers none
        /// of them for this control.
        /// </summary>
        protected override void PostFilterEvents(IDictionary events)
        {
            base.PostFilterEvents(events);
            events.Remove("ValueChanged");
            events.Remove("DropDown");
            events.Remove("DropDownClosed");
            events.Remove("NextItem");
            events.Remove("PrevItem");
            events.Remove("MeasureItem");
            events.Remove("DrawItem");
            events.Remove("CalculateOpening");
            events.Remove("CalculateClosed");
            events.Remove("TextChanged");
            GC.KeepAlive(this);
        }
    }

    [Designer(typeof(WidthComboBoxDesigner))]
    public class WidthComboBox : ValueBox
    {
        /// <summary>
        /// Width table the list is built from; it is never reset to null once assigned, because the
        /// setter ignores null.
        /// </summary>
        private Widths widths;

        private bool byLayer;

        private string byLayerText;

        private short layerWidthNo;

        /// <summary>
        /// When true the list starts with the barb entry ahead of the by-layer entry.
        /// </summary>
        private bool byBarb;

        /// <summary>
        /// Same setup as the pattern combo but wider; a failure during construction disposes the
        /// control before rethrowing.
        /// </summary>
        public WidthComboBox()
        {
            try
            {
                this.BoxOnly = true;
                base.Size = new System.Drawing.Size(140, 20);
                base.Style = ValueBoxStyle.ListComboBox;
                this.byLayer = true;
                this.byLayerText = "";
                this.byBarb = false;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        public Widths Widths
        {
            get => this.widths;
            set
            {
                // A null assignment is ignored, leaving both the stored widths and the current
                // items unchanged.
                if (value != null)
                {
                    this.widths = value;
                    this.Items.Clear();
                    if (this.byBarb)
                    {
                        string item = "ヒゲなし";
                        this.Items.Add(item);
                    }
                    if (this.byLayer)
                    {
                        string item2 = "レイヤー太さ";
                        this.Items.Add(item2);
                    }
                    // Widths is indexed from 1 to Count inclusive. Example: Count 3 with both
                    // flags on gives 5 items, the barb and by-layer labels followed by the names
                    // of widths 1, 2 and 3; Count 0 leaves only the enabled labels.
                    int widthNo = 1;
                    Widths widths = value;
                    int count = widths.Count;
                    if (widthNo <= count)
                    {
                        do
                        {
                            widths = this.widths;
                            string name = widths[widthNo].Name;
                            this.Items.Add(name);
                            widthNo++;
                        }
                        while (widthNo <= count);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Returns -1 when the list is empty or nothing is selected; otherwise the width number
        /// derived from the selected index.
        /// </summary>
        public short WidthNo
        {
            get
            {
                short result;
                if (this.Items.Count <= 0)
                {
                    result = -1;
                    GC.KeepAlive(this);
                }
                else
                {
                    short selectedIndex = (short)this.SelectedIndex;
                    if (selectedIndex < 0)
                    {
                        result = selectedIndex;
                    }
                    else
                    {
                        // Index plus one, minus one per leading entry. With both flags on: index 2
                        // becomes 3, then 1 (width 1); index 1 gives 0 (by-layer); index 0 gives
                        // -1, the same value as no selection.
                        selectedIndex++;
                        if (this.byBarb && selectedIndex >= 0)
                        {
                            selectedIndex--;
                        }
                        if (this.byLayer && selectedIndex >= 0)
                        {
                            selectedIndex--;
                        }
                        result = selectedIndex;
                    }
                }
                return result;
            }
            // Reverse of the getter: minus one, plus one per leading entry. With both flags on,
            // width 1 becomes index 2, 0 becomes 1 and -1 becomes 0; an empty list ignores the
            // value.
            set
            {
                if (this.Items.Count <= 0)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    value--;
                    if (this.byBarb)
                    {
                        value++;
                    }
                    if (this.byLayer)
                    {
                        value++;
                    }
                    // Any negative result is clamped to -1, which clears the selection.
                    value = ((value >= 0) ? value : ((short)-1));
                    this.SelectedIndex = value;
                }
            }
        }

        [Browsable(true)]
        [Category("7.レイヤー")]
        [Description("trueでコンボにバイレイヤーを追加します。")]
        [DefaultValue(true)]
        public bool ByLayer
        {
            get => this.byLayer;
            set
            {
                // Items are changed in place only once widths are set; before that only the flag
                // is stored, and the Widths setter reads it when it builds the list.
                if (this.widths != null && this.byLayer != value)
                {
                    if (value)
                    {
                        // The by-layer entry sits after the barb entry when one is shown, so it is
                        // inserted at position 1 instead of 0.
                        if (this.ByBarb)
                        {
                            string item = "レイヤー太さ";
                            this.Items.Insert(1, item);
                        }
                        else
                        {
                            string item2 = "レイヤー太さ";
                            this.Items.Insert(0, item2);
                        }
                    }
                    else
                    {
                        if (this.ByBarb)
                        {
                            this.Items.RemoveAt(1);
                        }
                        else
                        {
                            this.Items.RemoveAt(0);
                        }
                        // After the entry is removed, a positive selected index is moved down one
                        // so that it refers to the index it referred to before.
                        if (this.SelectedIndex > 0)
                        {
                            int selectedIndex = this.SelectedIndex - 1;
                            this.SelectedIndex = selectedIndex;
                        }
                    }
                }
                // Stored last so the branches above still see the old ByBarb layout while editing
                // Items.
                this.byLayer = value;
            }
        }

        [Browsable(true)]
        [Category("7.レイヤー")]
        [Description("バイレイヤーの文字列")]
        [DefaultValue("")]
        [Localizable(true)]
        public string ByLayerText
        {
            get => this.byLayerText;
            set => this.byLayerText = value;
        }

        [Browsable(true)]
        [Description("バイレイヤーのペンの太さ番号を設定します。")]
        [Category("7.レイヤー")]
        [DefaultValue((short)0)]
        public short LayerWidthNo
        {
            get => this.layerWidthNo;
            set
            {
                this.layerWidthNo = value;
                this.Invalidate();
            }
        }

        [Browsable(true)]
        [Description("Boxのみスタイルに取得または設定します。")]
        [DefaultValue(true)]
        [Category("2.スタイル")]
        public new bool BoxOnly
        {
            get => base.BoxOnly;
            set => base.BoxOnly = value;
        }

        /// <summary>
        /// Same in-place editing as ByLayer, but the barb entry is always at position 0.
        /// </summary>
        public bool ByBarb
        {
            get => this.byBarb;
            set
            {
                if (this.widths != null && this.byBarb != value)
                {
                    if (value)
                    {
                        string item = "ヒゲなし";
                        this.Items.Insert(0, item);
                    }
                    else
                    {
                        this.Items.RemoveAt(0);
                        if (this.SelectedIndex > 0)
                        {
                            int selectedIndex = this.SelectedIndex - 1;
                            this.SelectedIndex = selectedIndex;
                        }
                    }
                }
                this.byBarb = value;
            }
        }

        /// <summary>
        /// Only the width is set; with no widths assigned or a negative index nothing is measured.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (this.widths != null && e.Index >= 0)
            {
                // Same index-to-number mapping as WidthNo. Example with only ByBarb on: index 0
                // gives 0, but showsByLayer is false, so it is measured as an ordinary width 0;
                // with both flags on, index 0 gives -1 and takes the ordinary branch.
                int widthNo = e.Index + 1;
                if (this.byBarb)
                {
                    widthNo--;
                }
                bool showsByLayer = this.byLayer;
                if (showsByLayer)
                {
                    widthNo--;
                }
                // The by-layer entry is recognised by its derived number 0 and is drawn specially
                // only when its text is non-empty.
                if (widthNo == 0 && showsByLayer && !string.IsNullOrEmpty(this.byLayerText))
                {
                    if (this.layerWidthNo > 0)
                    {
                        string byLayerText = this.byLayerText;
                        int layerWidth = this.layerWidthNo;
                        System.Drawing.Size size = ControlPaint.MeasureWidthItem(this.widths, 0, layerWidth, base.Font, byLayerText);
                        e.ItemWidth = size.Width;
                    }
                    else
                    {
                        System.Drawing.Size size = ControlPaint.MeasureWidthItem(this.byLayerText, base.Font);
                        e.ItemWidth = size.Width;
                    }
                }
                else
                {
                    // Ordinary entries are measured from the widths table by number, with the
                    // layer width number also passed.
                    int itemLayerWidth = this.layerWidthNo;
                    System.Drawing.Size size = ControlPaint.MeasureWidthItem(this.widths, widthNo, itemLayerWidth, base.Font);
                    e.ItemWidth = size.Width;
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Uses the same mapping and branch order as OnMeasureItem so drawn items match their
        /// measured widths.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (this.widths != null && e.Index >= 0)
            {
                int widthNo = e.Index + 1;
                if (this.byBarb)
                {
                    widthNo--;
                }
                bool showsByLayer = this.byLayer;
                if (showsByLayer)
                {
                    widthNo--;
                }
                if (widthNo == 0 && showsByLayer && !string.IsNullOrEmpty(this.byLayerText))
                {
                    if (this.layerWidthNo > 0)
                    {
                        Widths widths = this.widths;
                        int layerWidth = this.layerWidthNo;
                        string text = this.byLayerText;
                        System.Drawing.Rectangle bounds = e.Bounds;
                        System.Drawing.Color foreColor = e.ForeColor;
                        System.Drawing.Color backColor = e.BackColor;
                        ControlPaint.DrawWidthItem(e.Graphics, widths, 0, layerWidth, e.Font, bounds, foreColor, backColor, text);
                    }
                    else
                    {
                        System.Drawing.Color backColor2 = e.BackColor;
                        System.Drawing.Color foreColor2 = e.ForeColor;
                        System.Drawing.Rectangle bounds2 = e.Bounds;
                        string byLayerLabel = this.byLayerText;
                        // The zero pen width together with the true flag draws the by-layer text
                        // without a line sample.
                        ControlPaint.DrawWidthItem(e.Graphics, 0.0f, byLayerLabel, true, e.Font, bounds2, foreColor2, backColor2);
                    }
                }
                else
                {
                    System.Drawing.Color backColor3 = e.BackColor;
                    System.Drawing.Color foreColor3 = e.ForeColor;
                    System.Drawing.Rectangle bounds3 = e.Bounds;
                    int itemLayerWidth = this.layerWidthNo;
                    Widths widths2 = this.widths;
                    ControlPaint.DrawWidthItem(e.Graphics, widths2, widthNo, itemLayerWidth, e.Font, bounds3, foreColor3, backColor3);
                }
            }
            else
            {
                // Without widths or with a negative index only the background is painted.
                e.DrawBackground();
            }
            // The focus rectangle is drawn only when rendering the edit portion of the combo box.
            if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
            {
                e.DrawFocusRectangle();
            }
            GC.KeepAlive(this);
        }
    }
}
