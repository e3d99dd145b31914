/*
 * Lists drawing line patterns in an owner-drawn combo box whose items are boxed short pattern
 * numbers, with an optional leading 0 entry that stands for the by-layer choice. Setting Patterns
 * or toggling ByLayer rebuilds the item list through SetComboBoxItem, and PatternNo maps between a
 * pattern number and the selected index. OnMeasureItem and OnDrawItem read each item back as a
 * short and hand it to ControlPaint helpers. Item 0 is rendered from ByLayerText and
 * LayerPatternNo when ByLayer is on and the text is non-empty, and every other item is rendered
 * from the patterns collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
    [Designer(typeof(PatternComboBoxDesigner))]
    public class PatternComboBox : ValueBox
    {
        /// <summary>
        /// Source of the listed pattern numbers; while it is null the list holds at most the
        /// by-layer entry.
        /// </summary>
        private PatternsEx patterns;

        private bool byLayer;

        private string byLayerText;

        /// <summary>
        /// Pattern shown beside the by-layer text when greater than zero; it is also passed when
        /// drawing and measuring every ordinary item.
        /// </summary>
        private short layerPatternNo;

        /// <summary>
        /// Configures the control as a box-only list combo; if any step throws, the partly built
        /// control is disposed before the exception propagates.
        /// </summary>
        public PatternComboBox()
        {
            try
            {
                this.BoxOnly = true;
                base.Size = new System.Drawing.Size(120, 20);
                base.Style = ValueBoxStyle.ListComboBox;
                this.byLayer = true;
                this.byLayerText = "";
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        [Browsable(false)]
        public PatternsEx Patterns
        {
            get => this.patterns;
            set
            {
                // Each assignment clears and refills Items, which also drops the current
                // selection, so PatternNo must be set again afterwards.
                this.patterns = value;
                this.SetComboBoxItem();
            }
        }

        [Browsable(false)]
        public short PatternNo
        {
            // Items hold boxed shorts, so the selected item unboxes straight to a pattern number;
            // no selection or an out-of-range index yields -1.
            get
            {
                int selectedIndex = this.SelectedIndex;
                short result;
                if (selectedIndex >= 0 && selectedIndex < this.Items.Count)
                {
                    short patternNo = (short)this.Items[selectedIndex];
                    result = patternNo;
                }
                else
                {
                    result = -1;
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Linear search by value, so if the same number was added twice (for example a
                // custom ID equal to a standard number) the first occurrence wins.
                int selectedIndex = -1;
                for (int i = 0; i < this.Items.Count; i++)
                {
                    short patternNo = (short)this.Items[i];
                    if (patternNo == value)
                    {
                        selectedIndex = i;
                        break;
                    }
                }
                // An unknown positive number falls back to the first item (the by-layer entry when
                // ByLayer is true); an unknown zero or negative value leaves index -1, clearing
                // the selection.
                if (selectedIndex < 0 && value > 0)
                {
                    if (this.Items.Count > 0)
                    {
                        selectedIndex = 0;
                    }
                }
                this.SelectedIndex = selectedIndex;
            }
        }

        [Category("7.レイヤー")]
        [Browsable(true)]
        [Description("trueでコンボにバイレイヤーを追加します。")]
        [DefaultValue(true)]
        public bool ByLayer
        {
            get => this.byLayer;
            set
            {
                // Rebuilds only on an actual change, since rebuilding clears the selection.
                if (this.byLayer != value)
                {
                    this.byLayer = value;
                    this.SetComboBoxItem();
                }
            }
        }

        [Category("7.レイヤー")]
        [Browsable(true)]
        [Description("バイレイヤーの文字列")]
        [Localizable(true)]
        [DefaultValue("")]
        public string ByLayerText
        {
            get => this.byLayerText;
            // Only stores the text; nothing is repainted or rebuilt here, so a change shows on the
            // next measure or draw.
            set => this.byLayerText = value;
        }

        [Description("バイレイヤーの線種番号を設定します。")]
        [Category("7.レイヤー")]
        [Browsable(true)]
        [DefaultValue((short)0)]
        public short LayerPatternNo
        {
            get => this.layerPatternNo;
            set
            {
                this.layerPatternNo = value;
                // Repaint is needed because the stored number affects how every item is drawn.
                this.Invalidate();
            }
        }

        [Category("2.スタイル")]
        [Description("Boxのみスタイルに取得または設定します。")]
        [Browsable(true)]
        [DefaultValue(true)]
        public new bool BoxOnly
        {
            // Re-declared only to attach designer attributes; the default of true matches the
            // constructor.
            get => base.BoxOnly;
            set => base.BoxOnly = value;
        }

        /// <summary>
        /// Sets only the item width; an index outside Items leaves the event arguments untouched.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                short patternNo = (short)this.Items[e.Index];
                // Any item whose value is 0 is treated as the by-layer entry, but only while
                // ByLayer is on and ByLayerText is non-empty; otherwise 0 is measured like an
                // ordinary pattern number.
                if (patternNo == 0 && this.byLayer && !string.IsNullOrEmpty(this.byLayerText))
                {
                    // With a layer pattern the width covers the pattern sample plus the text; with
                    // none it covers the text alone.
                    if (this.layerPatternNo > 0)
                    {
                        string byLayerText = this.byLayerText;
                        short layerPattern = this.layerPatternNo;
                        System.Drawing.Size size = ControlPaint.MeasurePatternItem(this.patterns, 0, layerPattern, base.Font, byLayerText);
                        e.ItemWidth = size.Width;
                    }
                    else
                    {
                        System.Drawing.Size size = ControlPaint.MeasurePatternItem(this.byLayerText, base.Font);
                        e.ItemWidth = size.Width;
                    }
                }
                else
                {
                    short itemLayerPattern = this.layerPatternNo;
                    System.Drawing.Size size = ControlPaint.MeasurePatternItem(this.patterns, patternNo, itemLayerPattern, base.Font);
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
        /// Mirrors OnMeasureItem's three cases so drawn items match their measured widths.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                short patternNo = (short)this.Items[e.Index];
                if (patternNo == 0 && this.byLayer && !string.IsNullOrEmpty(this.byLayerText))
                {
                    if (this.layerPatternNo > 0)
                    {
                        PatternsEx patterns = this.patterns;
                        short layerPattern = this.layerPatternNo;
                        string text = this.byLayerText;
                        System.Drawing.Rectangle bounds = e.Bounds;
                        System.Drawing.Color foreColor = e.ForeColor;
                        System.Drawing.Color backColor = e.BackColor;
                        ControlPaint.DrawPatternItem(e.Graphics, patterns, 0, layerPattern, e.Font, bounds, foreColor, backColor, text);
                    }
                    else
                    {
                        System.Drawing.Color backColor2 = e.BackColor;
                        System.Drawing.Color foreColor2 = e.ForeColor;
                        System.Drawing.Rectangle bounds2 = e.Bounds;
                        string byLayerLabel = this.byLayerText;
                        // The null dash array together with the true flag draws the by-layer label
                        // without a pattern sample.
                        ControlPaint.DrawPatternItem(e.Graphics, (float[])null, byLayerLabel, true, e.Font, bounds2, foreColor2, backColor2);
                    }
                }
                else
                {
                    System.Drawing.Color backColor3 = e.BackColor;
                    System.Drawing.Color foreColor3 = e.ForeColor;
                    System.Drawing.Rectangle bounds3 = e.Bounds;
                    short itemLayerPattern = this.layerPatternNo;
                    PatternsEx patterns2 = this.patterns;
                    ControlPaint.DrawPatternItem(e.Graphics, patterns2, patternNo, itemLayerPattern, e.Font, bounds3, foreColor3, backColor3);
                }
            }
            else
            {
                // An invalid index, such as while the list is empty, paints only the background.
                e.DrawBackground();
            }
            // The focus rectangle is drawn only for the edit portion of the combo, not for items
            // in the open list.
            if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
            {
                e.DrawFocusRectangle();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Order of entries: optional 0 for by-layer, then enabled standard patterns in sorted
        /// order, then custom pattern IDs in the dictionary's enumeration order.
        /// </summary>
        private void SetComboBoxItem()
        {
            this.Items.Clear();
            if (this.byLayer)
            {
                this.Items.Add((short)0);
            }
            PatternsEx patternsEx = this.patterns;
            if (patternsEx != null)
            {
                short[] sortedNumbers = patternsEx.Patterns.GetSortedNumbers();
                for (int i = 0; i < sortedNumbers.Length; i++)
                {
                    short patternNo = sortedNumbers[i];
                    // Standard numbers that are not enabled are skipped, so item positions do not
                    // equal pattern numbers.
                    if (this.patterns.Patterns.IsEnableIndex(patternNo))
                    {
                        this.Items.Add(patternNo);
                    }
                }
                // Custom IDs are added without the enabled check applied to standard patterns.
                Dictionary<short, CustomPatterns.Item>.ValueCollection.Enumerator enumerator = this.patterns.CustomPatterns.Values.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        short iD = enumerator.Current.ID;
                        this.Items.Add(iD);
                    }
                    while (enumerator.MoveNext());
                }
            }
            GC.KeepAlive(this);
        }
    }
}
